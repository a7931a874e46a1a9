// Stand-in for Xamarin.Forms items views (ItemsView, ItemsView<TVisual>, ListView, StructuredItemsView, SelectableItemsView,
// CollectionView, CarouselView), items layouts and their event args. Items come from ItemsSource (followed through
// INotifyCollectionChanged); RealizeItems() makes each item's content from the template with the item as BindingContext,
// so the phone host can show item N and tap inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    // Keeps the realized content of an items view, parented to the view, until the items or the template change.
    internal sealed class ItemRealizer
    {
        readonly Element owner;
        readonly Func<object, View> fallback;
        readonly HashSet<object> seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
        List<object> items;
        List<View> views;
        List<Element> roots = new List<Element>();
        INotifyCollectionChanged observed;
        public event Action<object, int> ItemAppeared;
        public event Action Changed;

        public ItemRealizer(Element owner, Func<object, View> fallback) { this.owner = owner; this.fallback = fallback; }

        public void SetSource(IEnumerable source)
        {
            if (observed != null) observed.CollectionChanged -= OnCollectionChanged;
            observed = source as INotifyCollectionChanged;
            if (observed != null) observed.CollectionChanged += OnCollectionChanged;
            seen.Clear();
            Invalidate();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Invalidate();

        public void Invalidate()
        {
            foreach (var r in roots) owner.RemoveLogicalChild(r);
            roots.Clear();
            items = null; views = null;
            Changed?.Invoke();
        }

        public static List<object> Flatten(IEnumerable source, bool grouped)
        {
            var list = new List<object>();
            if (source == null) return list;
            foreach (var o in source)
            {
                if (grouped && o is IEnumerable g && !(o is string)) foreach (var x in g) list.Add(x);
                else list.Add(o);
            }
            return list;
        }

        public IReadOnlyList<object> Items(IEnumerable source, bool grouped) => items ??= Flatten(source, grouped);

        public IReadOnlyList<View> Realize(IEnumerable source, bool grouped, DataTemplate template)
        {
            if (views != null) return views;
            var its = Items(source, grouped);
            views = new List<View>();
            for (int i = 0; i < its.Count; i++)
            {
                var item = its[i];
                var t = template is DataTemplateSelector sel ? sel.SelectTemplate(item, owner) : template;
                object content = t != null ? t.CreateContent() : fallback(item);
                View view;
                switch (content)
                {
                    case ViewCell cell: Root(cell, item); view = cell.View; break;
                    case TextCell tc: Root(tc, item); view = new Label { Text = tc.Text }; Root(view, item); break;
                    case View v: Root(v, item); view = v; break;
                    default: view = fallback(item); Root(view, item); break;
                }
                views.Add(view);
                if (item != null && seen.Add(item)) ItemAppeared?.Invoke(item, i);
            }
            return views;
        }

        void Root(Element e, object item)
        {
            e.BindingContext = item;
            owner.AddLogicalChild(e);
            roots.Add(e);
        }
    }

    public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Create<ItemsView<TVisual>, IEnumerable>(nameof(ItemsSource), null, BindingMode.OneWay,
            (v, o, n) => v.Realizer.SetSource(n));
        public static readonly BindableProperty ItemTemplateProperty = BP.Create<ItemsView<TVisual>, DataTemplate>(nameof(ItemTemplate), null, BindingMode.OneWay,
            (v, o, n) => v.Realizer.Invalidate());

        ItemRealizer realizer;
        internal ItemRealizer Realizer => realizer ??= CreateRealizer();
        internal virtual ItemRealizer CreateRealizer() => new ItemRealizer(this, item => new Label { Text = item?.ToString() });
        internal virtual bool Grouped => false;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        public IReadOnlyList<object> Items => Realizer.Items(ItemsSource, Grouped);
        public IReadOnlyList<View> RealizeItems() => Realizer.Realize(ItemsSource, Grouped, ItemTemplate);
    }

    public enum ListViewCachingStrategy { RetainElement = 0, RecycleElement = 1, RecycleElementAndDataTemplate = 3 }

    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty SelectionModeProperty = BP.Create<ListView, ListViewSelectionMode>(nameof(SelectionMode), ListViewSelectionMode.Single);
        public static readonly BindableProperty SeparatorVisibilityProperty = BP.Create<ListView, SeparatorVisibility>(nameof(SeparatorVisibility));
        public static readonly BindableProperty SeparatorColorProperty = BP.Create<ListView, Color>(nameof(SeparatorColor), Color.Default);
        public static readonly BindableProperty RowHeightProperty = BP.Create<ListView, int>(nameof(RowHeight), -1);
        public static readonly BindableProperty HasUnevenRowsProperty = BP.Create<ListView, bool>(nameof(HasUnevenRows));
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BP.Create<ListView, bool>(nameof(IsPullToRefreshEnabled));
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BP.Create<ListView, ICommand>(nameof(RefreshCommand));
        public static readonly BindableProperty RefreshControlColorProperty = BP.Create<ListView, Color>(nameof(RefreshControlColor), Color.Default);
        public static readonly BindableProperty IsGroupingEnabledProperty = BP.Create<ListView, bool>(nameof(IsGroupingEnabled), false, BindingMode.OneWay, (l, o, n) => l.Realizer.Invalidate());
        public static readonly BindableProperty HeaderProperty = BP.Create<ListView, object>(nameof(Header), null, BindingMode.OneWay, (l, o, n) => l.Reparent(o, n));
        public static readonly BindableProperty FooterProperty = BP.Create<ListView, object>(nameof(Footer), null, BindingMode.OneWay, (l, o, n) => l.Reparent(o, n));
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BP.Create<ListView, ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BP.Create<ListView, ScrollBarVisibility>(nameof(HorizontalScrollBarVisibility));

        public ListView() { }
        public ListView(ListViewCachingStrategy strategy) { CachingStrategy = strategy; }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public Color RefreshControlColor { get => (Color)GetValue(RefreshControlColorProperty); set => SetValue(RefreshControlColorProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ListViewCachingStrategy CachingStrategy { get; private set; }
        /// <summary>
        /// HeaderTemplate, FooterTemplate and GroupHeaderTemplate are plain properties in this
        /// stub, so they can't be bound or styled. In Xamarin.Forms they are bindable properties.
        /// </summary>
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate FooterTemplate { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public BindingBase GroupDisplayBinding { get; set; }
        internal override bool Grouped => IsGroupingEnabled;

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler<ItemVisibilityEventArgs> ItemDisappearing;
        public event EventHandler<ScrolledEventArgs> Scrolled;
        public event EventHandler<ScrollToRequestedEventArgs> ScrollToRequested;
        public event EventHandler Refreshing;

        internal override ItemRealizer CreateRealizer()
        {
            var r = base.CreateRealizer();
            // ItemAppearing here fires from RealizeItems, not from rows coming on screen as in the
            // Xamarin.Forms ListView. It fires once per item object (compared by reference) until
            // a new ItemsSource clears the realizer's seen set. The index is the item's position
            // in the flattened list.
            r.ItemAppeared += (item, index) => ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item, index));
            return r;
        }

        void Reparent(object o, object n)
        {
            if (o is Element oe) RemoveLogicalChild(oe);
            if (n is Element ne) AddLogicalChild(ne);
        }

        void OnSelectedItemChanged(object item)
        {
            int index = item == null ? -1 : Items.ToList().IndexOf(item);
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, index));
        }

        /// <summary>
        /// BeginRefresh only sets IsRefreshing in this stub. The Xamarin.Forms ListView also raises
        /// Refreshing and runs RefreshCommand when a refresh is allowed. Here SendRefresh is the
        /// only path that does those steps.
        /// </summary>
        public void BeginRefresh() => IsRefreshing = true;
        public void EndRefresh() => IsRefreshing = false;

        public void ScrollTo(object item, ScrollToPosition position, bool animated)
            => ScrollToRequested?.Invoke(this, new ScrollToRequestedEventArgs(item, null, position, animated));
        public void ScrollTo(object item, object group, ScrollToPosition position, bool animated)
            => ScrollToRequested?.Invoke(this, new ScrollToRequestedEventArgs(item, group, position, animated));

        // Phone host: tap item N (ItemTapped, then selection as the SelectionMode allows).
        public void SendItemTapped(int index)
        {
            var item = Items[index];
            if (!IsEnabled) return;
            if (SelectionMode != ListViewSelectionMode.None) SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        // Phone host: pull to refresh.
        public void SendRefresh()
        {
            if (!IsEnabled || !IsPullToRefreshEnabled || IsRefreshing) return;
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            var cmd = RefreshCommand;
            if (cmd != null && cmd.CanExecute(null)) cmd.Execute(null);
        }

        public void SendScrolled(double x, double y) => Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
        public void SendItemDisappearing(int index) => ItemDisappearing?.Invoke(this, new ItemVisibilityEventArgs(Items[index], index));
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Create<ItemsView, IEnumerable>(nameof(ItemsSource), null, BindingMode.OneWay,
            (v, o, n) => v.Realizer.SetSource(n));
        public static readonly BindableProperty ItemTemplateProperty = BP.Create<ItemsView, DataTemplate>(nameof(ItemTemplate), null, BindingMode.OneWay,
            (v, o, n) => v.Realizer.Invalidate());
        public static readonly BindableProperty EmptyViewProperty = BP.Create<ItemsView, object>(nameof(EmptyView), null, BindingMode.OneWay, (v, o, n) => v.Reparent(o, n));
        public static readonly BindableProperty EmptyViewTemplateProperty = BP.Create<ItemsView, DataTemplate>(nameof(EmptyViewTemplate));
        public static readonly BindableProperty RemainingItemsThresholdProperty = BP.Create<ItemsView, int>(nameof(RemainingItemsThreshold), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BP.Create<ItemsView, ICommand>(nameof(RemainingItemsThresholdReachedCommand));
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandParameterProperty = BP.Create<ItemsView, object>(nameof(RemainingItemsThresholdReachedCommandParameter));
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BP.Create<ItemsView, ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BP.Create<ItemsView, ScrollBarVisibility>(nameof(HorizontalScrollBarVisibility));
        public static readonly BindableProperty ItemsUpdatingScrollModeProperty = BP.Create<ItemsView, ItemsUpdatingScrollMode>(nameof(ItemsUpdatingScrollMode));

        ItemRealizer realizer;
        internal ItemRealizer Realizer => realizer ??= new ItemRealizer(this, item => new Label { Text = item?.ToString() });
        internal virtual bool Grouped => false;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public DataTemplate EmptyViewTemplate { get => (DataTemplate)GetValue(EmptyViewTemplateProperty); set => SetValue(EmptyViewTemplateProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
        public object RemainingItemsThresholdReachedCommandParameter { get => GetValue(RemainingItemsThresholdReachedCommandParameterProperty); set => SetValue(RemainingItemsThresholdReachedCommandParameterProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ItemsUpdatingScrollMode ItemsUpdatingScrollMode { get => (ItemsUpdatingScrollMode)GetValue(ItemsUpdatingScrollModeProperty); set => SetValue(ItemsUpdatingScrollModeProperty, value); }

        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;
        public event EventHandler<ScrollToRequestEventArgs> ScrollToRequested;
        public event EventHandler RemainingItemsThresholdReached;

        public IReadOnlyList<object> Items => Realizer.Items(ItemsSource, Grouped);
        public IReadOnlyList<View> RealizeItems() => Realizer.Realize(ItemsSource, Grouped, ItemTemplate);

        void Reparent(object o, object n)
        {
            if (o is Element oe) RemoveLogicalChild(oe);
            if (n is Element ne) AddLogicalChild(ne);
        }

        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
            ScrollToRequested?.Invoke(this, new ScrollToRequestEventArgs(index, groupIndex, position, animate));
            // Besides ScrollToRequested, this stub calls SendScrolled with the target index as
            // both the first and last visible item. That raises Scrolled, and possibly
            // RemainingItemsThresholdReached, at once, while in Xamarin.Forms both come only from
            // the platform's scrolling. An index outside Items skips this step.
            if (index >= 0 && index < Items.Count) SendScrolled(index, index);
        }

        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
            ScrollToRequested?.Invoke(this, new ScrollToRequestEventArgs(item, group, position, animate));
            int index = Items.ToList().IndexOf(item);
            if (index >= 0) SendScrolled(index, index);
        }

        // Phone host: the items first..last are on screen; reaching the threshold raises RemainingItemsThresholdReached.
        public void SendScrolled(int firstVisibleItemIndex, int lastVisibleItemIndex)
        {
            // Only the item indices are filled here. HorizontalDelta, VerticalDelta and both
            // offsets stay 0, unlike Xamarin.Forms, where the platform reports them.
            // CenterItemIndex is the integer midpoint, so items 3 to 6 give 4.
            Scrolled?.Invoke(this, new ItemsViewScrolledEventArgs
            {
                FirstVisibleItemIndex = firstVisibleItemIndex,
                LastVisibleItemIndex = lastVisibleItemIndex,
                CenterItemIndex = (firstVisibleItemIndex + lastVisibleItemIndex) / 2,
            });
            int threshold = RemainingItemsThreshold;
            if (threshold >= 0 && Items.Count - 1 - lastVisibleItemIndex <= threshold) SendRemainingItemsThresholdReached();
        }

        public void SendRemainingItemsThresholdReached()
        {
            RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);
            var cmd = RemainingItemsThresholdReachedCommand;
            if (cmd != null && cmd.CanExecute(RemainingItemsThresholdReachedCommandParameter)) cmd.Execute(RemainingItemsThresholdReachedCommandParameter);
        }
    }

    public class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(StructuredItemsView), null,
            defaultValueCreator: b => LinearItemsLayout.Vertical);
        public static readonly BindableProperty HeaderProperty = BP.Create<StructuredItemsView, object>(nameof(Header));
        public static readonly BindableProperty FooterProperty = BP.Create<StructuredItemsView, object>(nameof(Footer));
        public static readonly BindableProperty ItemSizingStrategyProperty = BP.Create<StructuredItemsView, ItemSizingStrategy>(nameof(ItemSizingStrategy));

        [TypeConverter(typeof(ItemsLayoutTypeConverter))]
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        /// <summary>
        /// HeaderTemplate and FooterTemplate are plain properties in this stub, unlike the bindable
        /// ones on the Xamarin.Forms StructuredItemsView.
        /// </summary>
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate FooterTemplate { get; set; }
        public ItemSizingStrategy ItemSizingStrategy { get => (ItemSizingStrategy)GetValue(ItemSizingStrategyProperty); set => SetValue(ItemSizingStrategyProperty, value); }
    }

    public class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BP.Create<SelectableItemsView, SelectionMode>(nameof(SelectionMode), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SelectableItemsView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableItemsView)b).OnSelectedItemChanged(o, n));
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(IList<object>), typeof(SelectableItemsView), null, BindingMode.OneWay,
            propertyChanged: (b, o, n) => ((SelectableItemsView)b).OnSelectedItemsReplaced((IList<object>)o, (IList<object>)n),
            coerceValue: (b, v) => v is INotifyCollectionChanged ? v : ((SelectableItemsView)b).NewSelectionList((IList<object>)v),
            defaultValueCreator: b => ((SelectableItemsView)b).NewSelectionList());
        public static readonly BindableProperty SelectionChangedCommandProperty = BP.Create<SelectableItemsView, ICommand>(nameof(SelectionChangedCommand));
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BP.Create<SelectableItemsView, object>(nameof(SelectionChangedCommandParameter));

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList<object> SelectedItems { get => (IList<object>)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        List<object> lastItems = new List<object>();

        // A list that isn't observed (null, or a plain list the app sets) becomes a selection list holding its items.
        ObservableCollection<object> NewSelectionList(IList<object> items = null)
        {
            var list = new ObservableCollection<object>(items ?? new List<object>());
            list.CollectionChanged += OnSelectedItemsCollectionChanged;
            return list;
        }

        void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!ReferenceEquals(sender, SelectedItems)) return;
            var previous = lastItems;
            lastItems = SelectedItems.ToList();
            Raise(previous, lastItems);
        }

        void OnSelectedItemsReplaced(IList<object> o, IList<object> n)
        {
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= OnSelectedItemsCollectionChanged;
            if (n is INotifyCollectionChanged nc) { nc.CollectionChanged -= OnSelectedItemsCollectionChanged; nc.CollectionChanged += OnSelectedItemsCollectionChanged; }
            var previous = lastItems;
            lastItems = n?.ToList() ?? new List<object>();
            Raise(previous, lastItems);
        }

        void OnSelectedItemChanged(object o, object n)
        {
            Raise(o == null ? new List<object>() : new List<object> { o }, n == null ? new List<object>() : new List<object> { n });
        }

        void Raise(IReadOnlyList<object> previous, IReadOnlyList<object> current)
        {
            var cmd = SelectionChangedCommand;
            if (cmd != null && cmd.CanExecute(SelectionChangedCommandParameter)) cmd.Execute(SelectionChangedCommandParameter);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(previous, current));
        }

        // Phone host: tap item N; it is selected (Single), toggled in SelectedItems (Multiple) or only tapped (None).
        public void SendItemTapped(int index)
        {
            if (!IsEnabled) return;
            var item = Items[index];
            switch (SelectionMode)
            {
                case SelectionMode.Single: SelectedItem = item; break;
                case SelectionMode.Multiple:
                    var list = SelectedItems;
                    if (list.Contains(item)) list.Remove(item); else list.Add(item);
                    break;
            }
        }
    }

    public class GroupableItemsView : SelectableItemsView
    {
        public static readonly BindableProperty IsGroupedProperty = BP.Create<GroupableItemsView, bool>(nameof(IsGrouped), false, BindingMode.OneWay, (v, o, n) => v.Realizer.Invalidate());
        public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
        /// <summary>
        /// GroupHeaderTemplate and GroupFooterTemplate are plain properties in this stub, unlike
        /// the bindable ones on the Xamarin.Forms GroupableItemsView.
        /// </summary>
        public DataTemplate GroupHeaderTemplate { get; set; }
        public DataTemplate GroupFooterTemplate { get; set; }
        internal override bool Grouped => IsGrouped;
    }

    public class CollectionView : GroupableItemsView { }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PeekAreaInsetsProperty = BP.Create<CarouselView, Thickness>(nameof(PeekAreaInsets));
        public static readonly BindableProperty IsSwipeEnabledProperty = BP.Create<CarouselView, bool>(nameof(IsSwipeEnabled), true);
        public static readonly BindableProperty IsBounceEnabledProperty = BP.Create<CarouselView, bool>(nameof(IsBounceEnabled), true);
        public static readonly BindableProperty IsScrollAnimatedProperty = BP.Create<CarouselView, bool>(nameof(IsScrollAnimated), true);
        public static readonly BindableProperty LoopProperty = BP.Create<CarouselView, bool>(nameof(Loop), true);
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(LinearItemsLayout), typeof(CarouselView), null,
            defaultValueCreator: b => LinearItemsLayout.CarouselDefault);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnPositionChanged((int)o, (int)n));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnCurrentItemChanged(o, n));

        public Thickness PeekAreaInsets { get => (Thickness)GetValue(PeekAreaInsetsProperty); set => SetValue(PeekAreaInsetsProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }
        public bool IsBounceEnabled { get => (bool)GetValue(IsBounceEnabledProperty); set => SetValue(IsBounceEnabledProperty, value); }
        public bool IsScrollAnimated { get => (bool)GetValue(IsScrollAnimatedProperty); set => SetValue(IsScrollAnimatedProperty, value); }
        public bool Loop { get => (bool)GetValue(LoopProperty); set => SetValue(LoopProperty, value); }
        [TypeConverter(typeof(ItemsLayoutTypeConverter))]
        public LinearItemsLayout ItemsLayout { get => (LinearItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }

        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        bool syncing;

        void OnPositionChanged(int o, int n)
        {
            if (!syncing && n >= 0 && n < Items.Count) { syncing = true; try { CurrentItem = Items[n]; } finally { syncing = false; } }
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(o, n));
        }

        void OnCurrentItemChanged(object o, object n)
        {
            if (!syncing) { int i = Items.ToList().IndexOf(n); if (i >= 0) { syncing = true; try { Position = i; } finally { syncing = false; } } }
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(o, n));
        }

        // Phone host: swipe to item N.
        public void SendSwipedTo(int index)
        {
            if (!IsEnabled || !IsSwipeEnabled || index < 0 || index >= Items.Count) return;
            Position = index;
            SendScrolled(index, index);
        }
    }

    public interface IItemsLayout : INotifyPropertyChanged { }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        public static readonly BindableProperty SnapPointsAlignmentProperty = BP.Create<ItemsLayout, SnapPointsAlignment>(nameof(SnapPointsAlignment));
        public static readonly BindableProperty SnapPointsTypeProperty = BP.Create<ItemsLayout, SnapPointsType>(nameof(SnapPointsType));
        protected ItemsLayout(ItemsLayoutOrientation orientation) { Orientation = orientation; }
        public ItemsLayoutOrientation Orientation { get; set; }
        public SnapPointsAlignment SnapPointsAlignment { get => (SnapPointsAlignment)GetValue(SnapPointsAlignmentProperty); set => SetValue(SnapPointsAlignmentProperty, value); }
        public SnapPointsType SnapPointsType { get => (SnapPointsType)GetValue(SnapPointsTypeProperty); set => SetValue(SnapPointsTypeProperty, value); }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly BindableProperty ItemSpacingProperty = BP.Create<LinearItemsLayout, double>(nameof(ItemSpacing));
        public LinearItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public double ItemSpacing { get => (double)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public static readonly IItemsLayout CarouselVertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { SnapPointsType = SnapPointsType.MandatorySingle };
        internal static LinearItemsLayout CarouselDefault => new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { SnapPointsType = SnapPointsType.MandatorySingle };
    }

    public class GridItemsLayout : ItemsLayout
    {
        public static readonly BindableProperty SpanProperty = BindableProperty.Create(nameof(Span), typeof(int), typeof(GridItemsLayout), 1, validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty VerticalItemSpacingProperty = BP.Create<GridItemsLayout, double>(nameof(VerticalItemSpacing));
        public static readonly BindableProperty HorizontalItemSpacingProperty = BP.Create<GridItemsLayout, double>(nameof(HorizontalItemSpacing));
        public GridItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation) { Span = span; }
        public int Span { get => (int)GetValue(SpanProperty); set => SetValue(SpanProperty, value); }
        public double VerticalItemSpacing { get => (double)GetValue(VerticalItemSpacingProperty); set => SetValue(VerticalItemSpacingProperty, value); }
        public double HorizontalItemSpacing { get => (double)GetValue(HorizontalItemSpacingProperty); set => SetValue(HorizontalItemSpacingProperty, value); }
    }

    public class ItemsLayoutTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
        {
            var v = value.Trim();
            int span = 1;
            int comma = v.IndexOf(',');
            if (comma >= 0) { span = int.Parse(v.Substring(comma + 1).Trim()); v = v.Substring(0, comma).Trim(); }
            switch (v)
            {
                case "VerticalList": return new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
                case "HorizontalList": return new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
                case "VerticalGrid": return new GridItemsLayout(span, ItemsLayoutOrientation.Vertical);
                case "HorizontalGrid": return new GridItemsLayout(span, ItemsLayoutOrientation.Horizontal);
            }
            throw Bad(value, typeof(IItemsLayout));
        }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public sealed class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex) { Item = item; ItemIndex = itemIndex; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection)
        { PreviousSelection = previousSelection; CurrentSelection = currentSelection; }
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public class ItemsViewScrolledEventArgs : EventArgs
    {
        public double HorizontalDelta { get; set; }
        public double VerticalDelta { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public int FirstVisibleItemIndex { get; set; }
        public int CenterItemIndex { get; set; }
        public int LastVisibleItemIndex { get; set; }
    }

    public class ScrollToRequestEventArgs : EventArgs
    {
        public ScrollToRequestEventArgs(int index, int groupIndex, ScrollToPosition scrollToPosition, bool isAnimated)
        { Index = index; GroupIndex = groupIndex; ScrollToPosition = scrollToPosition; IsAnimated = isAnimated; Mode = ScrollToMode.Position; }
        public ScrollToRequestEventArgs(object item, object group, ScrollToPosition scrollToPosition, bool isAnimated)
        { Item = item; Group = group; ScrollToPosition = scrollToPosition; IsAnimated = isAnimated; Mode = ScrollToMode.Element; }
        public ScrollToMode Mode { get; }
        public ScrollToPosition ScrollToPosition { get; }
        public bool IsAnimated { get; }
        public int Index { get; }
        public int GroupIndex { get; }
        public object Item { get; }
        public object Group { get; }
    }

    public class ScrollToRequestedEventArgs : EventArgs
    {
        public ScrollToRequestedEventArgs(object item, object group, ScrollToPosition position, bool shouldAnimate)
        { Item = item; Group = group; Position = position; ShouldAnimate = shouldAnimate; }
        public object Item { get; }
        public object Group { get; }
        public ScrollToPosition Position { get; }
        public bool ShouldAnimate { get; }
    }

    public class CurrentItemChangedEventArgs : EventArgs
    {
        public CurrentItemChangedEventArgs(object previousItem, object currentItem) { PreviousItem = previousItem; CurrentItem = currentItem; }
        public object PreviousItem { get; }
        public object CurrentItem { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(int previousPosition, int currentPosition) { PreviousPosition = previousPosition; CurrentPosition = currentPosition; }
        public int PreviousPosition { get; }
        public int CurrentPosition { get; }
    }
}

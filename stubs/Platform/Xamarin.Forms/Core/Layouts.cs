// Stand-in for Xamarin.Forms layouts (Layout, Layout<T>, ContentView, Frame, ScrollView, RefreshView, StackLayout, Grid with its
// definitions and attached properties, AbsoluteLayout, RelativeLayout, CompressedLayout): they keep their children and parent them
// so BindingContext, resources and names flow down. There is no layout pass.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BP.Create<Layout, Thickness>(nameof(Padding));
        public static readonly BindableProperty IsClippedToBoundsProperty = BP.Create<Layout, bool>(nameof(IsClippedToBounds));
        public static readonly BindableProperty CascadeInputTransparentProperty = BP.Create<Layout, bool>(nameof(CascadeInputTransparent), true);

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
        public bool CascadeInputTransparent { get => (bool)GetValue(CascadeInputTransparentProperty); set => SetValue(CascadeInputTransparentProperty, value); }

        public event EventHandler LayoutChanged;
        /// <summary>
        /// Raises LayoutChanged at once and measures or arranges nothing in this stub; in
        /// Xamarin.Forms, ForceLayout first runs a layout pass over the children, and LayoutChanged
        /// comes from that pass.
        /// </summary>
        public void ForceLayout() => LayoutChanged?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// Does nothing in this stub, so the order of the children is left unchanged; in
        /// Xamarin.Forms, RaiseChild moves the view to the top of the z-order, and LowerChild (next
        /// line, also empty here) moves it to the bottom.
        /// </summary>
        public void RaiseChild(View view) { }
        public void LowerChild(View view) { }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        readonly ObservableCollection<T> children = new ObservableCollection<T>();

        protected Layout()
        {
            children.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    foreach (var c in LogicalChildren.OfType<T>().ToList()) { RemoveLogicalChild(c); OnRemoved(c); }
                    return;
                }
                if (e.OldItems != null) foreach (T c in e.OldItems) { RemoveLogicalChild(c); OnRemoved(c); }
                if (e.NewItems != null) foreach (T c in e.NewItems) { AddLogicalChild(c); OnAdded(c); }
            };
        }

        // Each concrete layout exposes Children with its own list type (Grid.IGridList<View>, ...); one property per type keeps reflection unambiguous.
        internal ObservableCollection<T> InternalChildren => children;

        protected virtual void OnAdded(T view) { }
        protected virtual void OnRemoved(T view) { }
    }

    internal class ChildList : IList<View>
    {
        protected readonly IList<View> Inner;
        public ChildList(IList<View> inner) { Inner = inner; }
        public View this[int index] { get => Inner[index]; set => Inner[index] = value; }
        public int Count => Inner.Count;
        public bool IsReadOnly => false;
        public void Add(View item) => Inner.Add(item);
        public void Clear() => Inner.Clear();
        public bool Contains(View item) => Inner.Contains(item);
        public void CopyTo(View[] array, int arrayIndex) => Inner.CopyTo(array, arrayIndex);
        public IEnumerator<View> GetEnumerator() => Inner.GetEnumerator();
        public int IndexOf(View item) => Inner.IndexOf(item);
        public void Insert(int index, View item) => Inner.Insert(index, item);
        public bool Remove(View item) => Inner.Remove(item);
        public void RemoveAt(int index) => Inner.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Create<ContentView, View>(nameof(Content), null, BindingMode.OneWay, (c, o, n) =>
        {
            if (o != null) c.RemoveLogicalChild(o);
            if (n != null) c.AddLogicalChild(n);
        });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<Frame, float>(nameof(CornerRadius), -1f);
        public static readonly BindableProperty HasShadowProperty = BP.Create<Frame, bool>(nameof(HasShadow), true);
        public static readonly BindableProperty BorderColorProperty = BP.Create<Frame, Color>(nameof(BorderColor), Color.Default);
        public Frame() { Padding = new Thickness(20); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Create<ScrollView, View>(nameof(Content), null, BindingMode.OneWay, (c, o, n) =>
        {
            if (o != null) c.RemoveLogicalChild(o);
            if (n != null) c.AddLogicalChild(n);
        });
        public static readonly BindableProperty OrientationProperty = BP.Create<ScrollView, ScrollOrientation>(nameof(Orientation));
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BP.Create<ScrollView, ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BP.Create<ScrollView, ScrollBarVisibility>(nameof(HorizontalScrollBarVisibility));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }

        public event EventHandler<ScrolledEventArgs> Scrolled;

        /// <summary>
        /// Stores the offsets and raises Scrolled synchronously with exactly the requested x and y,
        /// and the returned task has already completed; in Xamarin.Forms, the platform view
        /// performs the scroll (animated if asked), and the task completes when it finishes.
        /// </summary>
        public Task ScrollToAsync(double x, double y, bool animated)
        {
            ScrollX = x; ScrollY = y;
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Does not locate the element, so ScrollX and ScrollY stay as they are and Scrolled is
        /// raised again with the current offsets, for example 0 and 0 if nothing has scrolled yet;
        /// in Xamarin.Forms, this overload scrolls so that the element is shown at the given
        /// position.
        /// </summary>
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) => ScrollToAsync(ScrollX, ScrollY, animated);
    }

    public class RefreshView : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(RefreshView), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RefreshView)b).OnIsRefreshingChanged((bool)n));
        public static readonly BindableProperty CommandProperty = BP.Create<RefreshView, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<RefreshView, object>(nameof(CommandParameter));
        public static readonly BindableProperty RefreshColorProperty = BP.Create<RefreshView, Color>(nameof(RefreshColor), Color.Default);

        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color RefreshColor { get => (Color)GetValue(RefreshColorProperty); set => SetValue(RefreshColorProperty, value); }

        public event EventHandler Refreshing;

        void OnIsRefreshingChanged(bool on)
        {
            if (!on) return;
            Refreshing?.Invoke(this, EventArgs.Empty);
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
        }

        // The phone host pulls to refresh.
        public void SendRefresh()
        {
            if (!IsEnabled || IsRefreshing) return;
            IsRefreshing = true;
        }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BP.Create<StackLayout, StackOrientation>(nameof(Orientation));
        public static readonly BindableProperty SpacingProperty = BP.Create<StackLayout, double>(nameof(Spacing), 6d);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
        public IList<View> Children => InternalChildren;
    }

    public interface IDefinition
    {
        event EventHandler SizeChanged;
    }

    public sealed class RowDefinition : BindableObject, IDefinition
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star,
            propertyChanged: (b, o, n) => ((RowDefinition)b).SizeChanged?.Invoke(b, EventArgs.Empty));
        public RowDefinition() { }
        public RowDefinition(GridLength height) { Height = height; }
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
        public event EventHandler SizeChanged;
    }

    public sealed class ColumnDefinition : BindableObject, IDefinition
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star,
            propertyChanged: (b, o, n) => ((ColumnDefinition)b).SizeChanged?.Invoke(b, EventArgs.Empty));
        public ColumnDefinition() { }
        public ColumnDefinition(GridLength width) { Width = width; }
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public event EventHandler SizeChanged;
    }

    public class DefinitionCollection<T> : IList<T>, ICollection where T : IDefinition
    {
        readonly List<T> items = new List<T>();
        internal DefinitionCollection() { }
        public event EventHandler ItemSizeChanged;
        public T this[int index] { get => items[index]; set => items[index] = value; }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) { items.Add(item); item.SizeChanged += (s, e) => ItemSizeChanged?.Invoke(this, e); }
        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        public int IndexOf(T item) => items.IndexOf(item);
        public void Insert(int index, T item) => items.Insert(index, item);
        public bool Remove(T item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => items;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }

    [TypeConverter(typeof(RowDefinitionCollectionTypeConverter))]
    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
    {
        public RowDefinitionCollection() { }
        public RowDefinitionCollection(params RowDefinition[] definitions) { foreach (var d in definitions) Add(d); }
    }

    [TypeConverter(typeof(ColumnDefinitionCollectionTypeConverter))]
    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
    {
        public ColumnDefinitionCollection() { }
        public ColumnDefinitionCollection(params ColumnDefinition[] definitions) { foreach (var d in definitions) Add(d); }
    }

    public class RowDefinitionCollectionTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
            => new RowDefinitionCollection(value.Split(',').Select(s => new RowDefinition(GridLengthTypeConverter.Parse(s))).ToArray());
    }

    public class ColumnDefinitionCollectionTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
            => new ColumnDefinitionCollection(value.Split(',').Select(s => new ColumnDefinition(GridLengthTypeConverter.Parse(s))).ToArray());
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty RowSpacingProperty = BP.Create<Grid, double>(nameof(RowSpacing), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BP.Create<Grid, double>(nameof(ColumnSpacing), 6d);
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new RowDefinitionCollection());
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new ColumnDefinitionCollection());

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
        [TypeConverter(typeof(RowDefinitionCollectionTypeConverter))]
        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        [TypeConverter(typeof(ColumnDefinitionCollectionTypeConverter))]
        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }

        readonly GridList gridChildren;
        public Grid() { gridChildren = new GridList(this); }
        public IGridList<View> Children => gridChildren;

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
            void AddHorizontal(IEnumerable<View> views);
            void AddHorizontal(View view);
            void AddVertical(IEnumerable<View> views);
            void AddVertical(View view);
        }

        sealed class GridList : ChildList, IGridList<View>
        {
            public GridList(Grid grid) : base(grid.InternalChildren) { }

            public void Add(View view, int left, int top)
            {
                SetRow(view, top); SetColumn(view, left);
                Inner.Add(view);
            }

            public void Add(View view, int left, int right, int top, int bottom)
            {
                if (right <= left || bottom <= top) throw new ArgumentOutOfRangeException(nameof(right), "right must be greater than left and bottom greater than top");
                SetRow(view, top); SetColumn(view, left); SetRowSpan(view, bottom - top); SetColumnSpan(view, right - left);
                Inner.Add(view);
            }

            int NextColumn() => Inner.Count == 0 ? 0 : Inner.Max(v => GetColumn(v) + GetColumnSpan(v));
            int NextRow() => Inner.Count == 0 ? 0 : Inner.Max(v => GetRow(v) + GetRowSpan(v));
            public void AddHorizontal(View view) => Add(view, NextColumn(), 0);
            public void AddHorizontal(IEnumerable<View> views) { foreach (var v in views.ToList()) AddHorizontal(v); }
            public void AddVertical(View view) => Add(view, 0, NextRow());
            public void AddVertical(IEnumerable<View> views) { foreach (var v in views.ToList()) AddVertical(v); }
        }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, -1, -1));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
        public static Rectangle GetLayoutBounds(BindableObject bindable) => (Rectangle)bindable.GetValue(LayoutBoundsProperty);
        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable) => (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty);
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.SetValue(LayoutFlagsProperty, flags);
        public static double AutoSize => -1;

        readonly AbsoluteList list;
        public AbsoluteLayout() { list = new AbsoluteList(this); }
        public IAbsoluteList<View> Children => list;

        public interface IAbsoluteList<T> : IList<T> where T : View
        {
            void Add(View view, Rectangle bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None);
            void Add(View view, Point position);
        }

        sealed class AbsoluteList : ChildList, IAbsoluteList<View>
        {
            public AbsoluteList(AbsoluteLayout owner) : base(owner.InternalChildren) { }
            public void Add(View view, Rectangle bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None)
            {
                SetLayoutBounds(view, bounds); SetLayoutFlags(view, flags);
                Inner.Add(view);
            }
            public void Add(View view, Point position) => Add(view, new Rectangle(position.X, position.Y, AutoSize, AutoSize));
        }
    }

    public sealed class Constraint
    {
        Func<RelativeLayout, double> measure;
        public IEnumerable<View> RelativeTo { get; private set; } = Array.Empty<View>();
        public static Constraint Constant(double size) => new Constraint { measure = p => size };
        public static Constraint FromExpression(System.Linq.Expressions.Expression<Func<double>> expression) { var f = expression.Compile(); return new Constraint { measure = p => f() }; }
        public static Constraint RelativeToParent(Func<RelativeLayout, double> measure) => new Constraint { measure = measure };
        public static Constraint RelativeToView(View view, Func<RelativeLayout, View, double> measure) => new Constraint { measure = p => measure(p, view), RelativeTo = new[] { view } };
        public double Compute(RelativeLayout parent) => measure(parent);
    }

    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty XConstraintProperty = BindableProperty.CreateAttached("XConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty YConstraintProperty = BindableProperty.CreateAttached("YConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty BoundsConstraintProperty = BindableProperty.CreateAttached("BoundsConstraint", typeof(object), typeof(RelativeLayout), null);
        public static Constraint GetXConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(XConstraintProperty);
        public static Constraint GetYConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(YConstraintProperty);
        public static Constraint GetWidthConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(WidthConstraintProperty);
        public static Constraint GetHeightConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(HeightConstraintProperty);
        public static void SetXConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(XConstraintProperty, value);
        public static void SetYConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(YConstraintProperty, value);
        public static void SetWidthConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(WidthConstraintProperty, value);
        public static void SetHeightConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(HeightConstraintProperty, value);

        readonly RelativeList list;
        public RelativeLayout() { list = new RelativeList(this); }
        public IRelativeList<View> Children => list;

        public interface IRelativeList<T> : IList<T> where T : View
        {
            void Add(T view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null);
        }

        sealed class RelativeList : ChildList, IRelativeList<View>
        {
            public RelativeList(RelativeLayout owner) : base(owner.InternalChildren) { }
            public void Add(View view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null)
            {
                SetXConstraint(view, xConstraint); SetYConstraint(view, yConstraint);
                SetWidthConstraint(view, widthConstraint); SetHeightConstraint(view, heightConstraint);
                Inner.Add(view);
            }
        }
    }

    public static class CompressedLayout
    {
        public static readonly BindableProperty IsHeadlessProperty = BindableProperty.CreateAttached("IsHeadless", typeof(bool), typeof(CompressedLayout), false);
        public static bool GetIsHeadless(BindableObject bindable) => (bool)bindable.GetValue(IsHeadlessProperty);
        public static void SetIsHeadless(BindableObject bindable, bool value) => bindable.SetValue(IsHeadlessProperty, value);
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }
}

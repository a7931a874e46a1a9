// Stand-in for Xamarin.Forms (BaseShellItem, ShellItem, ShellSection, ShellContent, FlyoutItem, TabBar, Tab): the Shell's
// tree of items, sections and contents (pages made on demand from ContentTemplate) and each section's page stack.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Headless;

namespace Xamarin.Forms
{
    /// <summary>
    /// Builds the tree the Shell navigates: every item, section and content has a generated default
    /// route until one is set, and only a set route that lacks the implicit prefix counts as
    /// explicit. ShellCollection parents each child and forgets a parent's remembered current child
    /// once that child is removed, so CurrentItem falls back to the first visible child, then the
    /// first child. Each section keeps its pushed pages apart from its root page, which its content
    /// makes from ContentTemplate at first use; quiet push and pop let a navigation report once,
    /// while push, pop and pop-to-root report each change themselves.
    /// </summary>
    public class BaseShellItem : NavigableElement
    {
        static int counter;
        readonly string defaultRoute;

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(BaseShellItem), null);
        public static readonly BindableProperty RouteProperty = BindableProperty.Create(nameof(Route), typeof(string), typeof(BaseShellItem), null);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(BaseShellItem), null);
        public static readonly BindableProperty FlyoutIconProperty = BindableProperty.Create(nameof(FlyoutIcon), typeof(ImageSource), typeof(BaseShellItem), null);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BaseShellItem), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(BaseShellItem), true);

        public BaseShellItem() { defaultRoute = "D_FAULT_" + GetType().Name + ++counter; }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string Route { get => (string)GetValue(RouteProperty) ?? defaultRoute; set => SetValue(RouteProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public ImageSource FlyoutIcon { get => (ImageSource)GetValue(FlyoutIconProperty); set => SetValue(FlyoutIconProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }

        // Routes given in XAML/code; generated ones are left out of locations, as in Xamarin.Forms.
        internal bool HasExplicitRoute => !string.IsNullOrEmpty((string)GetValue(RouteProperty)) && !((string)GetValue(RouteProperty)).StartsWith("IMPL_");

        internal Shell Shell
        {
            get
            {
                for (Element e = Parent; e != null; e = e.Parent) if (e is Shell s) return s;
                return null;
            }
        }
    }

    // Children of a shell element: sets their parent, and accepts the implicit forms XAML writes (ShellContent in an item...).
    internal sealed class ShellCollection<T> : IList<T>, IList where T : Element
    {
        readonly List<T> items = new List<T>();
        readonly Element owner;
        readonly Func<object, T> convert;
        readonly Action changed;

        public ShellCollection(Element owner, Func<object, T> convert, Action changed) { this.owner = owner; this.convert = convert; this.changed = changed; }

        public T this[int index] { get => items[index]; set { RemoveAt(index); Insert(index, value); } }
        object IList.this[int index] { get => items[index]; set => this[index] = convert(value); }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => items;

        public void Add(T item) => Insert(items.Count, item);
        int IList.Add(object value) { Add(convert(value)); return items.Count - 1; }

        public void Insert(int index, T item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            items.Insert(index, item);
            owner.AddLogicalChild(item);
            changed?.Invoke();
        }

        void IList.Insert(int index, object value) => Insert(index, convert(value));

        public bool Remove(T item)
        {
            if (!items.Remove(item)) return false;
            owner.RemoveLogicalChild(item);
            changed?.Invoke();
            return true;
        }

        void IList.Remove(object value) { if (value is T t) Remove(t); }
        public void RemoveAt(int index) => Remove(items[index]);

        public void Clear()
        {
            foreach (var i in items.ToList()) owner.RemoveLogicalChild(i);
            items.Clear();
            changed?.Invoke();
        }

        public bool Contains(T item) => items.Contains(item);
        bool IList.Contains(object value) => value is T t && Contains(t);
        public int IndexOf(T item) => items.IndexOf(item);
        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    [ContentProperty("Items")]
    public class ShellItem : BaseShellItem
    {
        ShellSection currentItem;

        public ShellItem()
        {
            Items = new ShellCollection<ShellSection>(this, o => o is ShellContent c ? (ShellSection)c : (ShellSection)o, () =>
            {
                if (currentItem != null && !Items.Contains(currentItem)) currentItem = null;
            });
        }

        public IList<ShellSection> Items { get; }

        public ShellSection CurrentItem
        {
            get => currentItem ?? Items.FirstOrDefault(s => s.IsVisible) ?? Items.FirstOrDefault();
            set
            {
                if (ReferenceEquals(currentItem, value)) return;
                if (value != null && !Items.Contains(value)) throw new ArgumentException("CurrentItem must be one of Items");
                currentItem = value;
                OnPropertyChanged();
                Shell?.OnCurrentChanged(this);
            }
        }

        internal void SetCurrentQuiet(ShellSection section) { currentItem = section; OnPropertyChanged(nameof(CurrentItem)); }

        public static implicit operator ShellItem(ShellSection section)
        {
            var item = new ShellItem { Route = "IMPL_" + section.Route, Title = section.Title, Icon = section.Icon };
            item.Items.Add(section);
            return item;
        }

        public static implicit operator ShellItem(ShellContent content) => (ShellSection)content;
    }

    public class FlyoutItem : ShellItem { }

    public class TabBar : ShellItem { }

    [ContentProperty("Items")]
    public class ShellSection : BaseShellItem, INavigationHost
    {
        ShellContent currentItem;
        readonly List<Page> pushed = new List<Page>();

        public ShellSection()
        {
            Items = new ShellCollection<ShellContent>(this, o => (ShellContent)o, () =>
            {
                if (currentItem != null && !Items.Contains(currentItem)) currentItem = null;
            });
        }

        public IList<ShellContent> Items { get; }

        public ShellContent CurrentItem
        {
            get => currentItem ?? Items.FirstOrDefault(c => c.IsVisible) ?? Items.FirstOrDefault();
            set
            {
                if (ReferenceEquals(currentItem, value)) return;
                if (value != null && !Items.Contains(value)) throw new ArgumentException("CurrentItem must be one of Items");
                currentItem = value;
                OnPropertyChanged();
                Shell?.OnCurrentChanged(this);
            }
        }

        internal void SetCurrentQuiet(ShellContent content) { currentItem = content; OnPropertyChanged(nameof(CurrentItem)); }

        public IReadOnlyList<Page> Stack
        {
            get
            {
                var list = new List<Page>();
                var root = CurrentItem?.GetOrCreatePage();
                if (root != null) list.Add(root);
                list.AddRange(pushed);
                return list;
            }
        }

        internal IReadOnlyList<Page> Pushed => pushed;

        internal Page TopPage => Stack.LastOrDefault();

        public static implicit operator ShellSection(ShellContent content)
        {
            var section = new ShellSection { Route = "IMPL_" + content.Route, Title = content.Title, Icon = content.Icon };
            section.Items.Add(content);
            return section;
        }

        // Quiet changes used by GoToAsync, which prints and moves the page cycle once at the end.
        internal void PushQuiet(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            pushed.Add(page);
            AddLogicalChild(page);
        }

        internal Page PopQuiet()
        {
            if (pushed.Count == 0) return null;
            var page = pushed[pushed.Count - 1];
            pushed.RemoveAt(pushed.Count - 1);
            return page;
        }

        void Changed(IEnumerable<Page> removed)
        {
            var shell = Shell;
            if (shell != null) shell.ShowLocation();
            else Screen.Refresh();
            foreach (var p in removed) RemoveLogicalChild(p);
        }

        Task INavigationHost.PushAsync(Page page)
        {
            PushQuiet(page);
            Changed(Array.Empty<Page>());
            return Task.CompletedTask;
        }

        Task<Page> INavigationHost.PopAsync()
        {
            var page = PopQuiet();
            if (page != null) Changed(new[] { page });
            return Task.FromResult(page);
        }

        Task INavigationHost.PopToRootAsync()
        {
            if (pushed.Count == 0) return Task.CompletedTask;
            var removed = pushed.ToList();
            pushed.Clear();
            Changed(removed);
            return Task.CompletedTask;
        }

        void INavigationHost.InsertPageBefore(Page page, Page before)
        {
            int i = pushed.IndexOf(before);
            if (i < 0) throw new ArgumentException("before must be in the navigation stack");
            pushed.Insert(i, page);
            AddLogicalChild(page);
        }

        // The root page of a section stays (removing it is ignored, as Shell does).
        void INavigationHost.RemovePage(Page page)
        {
            int i = pushed.IndexOf(page);
            if (i < 0) return;
            pushed.RemoveAt(i);
            if (i == pushed.Count) Changed(new[] { page });
            else RemoveLogicalChild(page);
        }
    }

    public class Tab : ShellSection { }

    /// <summary>
    /// Only a ShellContent converts implicitly to a section or item here; Xamarin.Forms also
    /// converts a TemplatedPage to a ShellContent, ShellSection or ShellItem, so a page added to
    /// these collections through IList fails the cast in this stub.
    /// </summary>
    [ContentProperty("Content")]
    public class ShellContent : BaseShellItem
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(object), typeof(ShellContent), null);
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(ShellContent), null);

        Page created;

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        internal Page Page => Content as Page ?? created;

        // The page of this content, made from ContentTemplate the first time it is shown.
        internal Page GetOrCreatePage()
        {
            var page = Content as Page;
            if (page == null && created == null && ContentTemplate != null)
            {
                var made = ContentTemplate.CreateContent();
                created = made as Page ?? throw new InvalidOperationException($"ShellContent template made {made?.GetType().Name ?? "null"}, not a Page");
            }
            page = page ?? created;
            if (page != null && !ReferenceEquals(page.Parent, this)) AddLogicalChild(page);
            return page;
        }
    }
}

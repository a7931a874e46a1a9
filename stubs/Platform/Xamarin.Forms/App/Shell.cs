// Stand-in for Xamarin.Forms (Shell): flyout items and tab bars, the current item/section/content, GoToAsync with
// `//absolute` routes over the items' routes, relative global routes (Routing.RegisterRoute), `..` back and query
// parameters; each section keeps its own page stack; every change is printed with the new location.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Headless;

namespace Xamarin.Forms
{
    /// <summary>
    /// Keeps the Shell's items and current item, and runs GoToAsync by splitting off the query and
    /// then either matching a `//` path against item, section and content routes, pushing the
    /// remaining global routes on the chosen section, or walking relative segments, where `..`
    /// pops, a registered route pushes and anything else falls back to absolute matching. Stack
    /// changes within one navigation are quiet, so the location is printed once, and popped pages
    /// are detached from their section only after that. A change of a current item, section or
    /// content prints only when the changed element and every ancestor below the Shell is itself
    /// current.
    /// </summary>
    public enum FlyoutBehavior { Disabled, Flyout, Locked }

    [ContentProperty("Items")]
    public class Shell : Page
    {
        static BindableProperty Attached<T>(string name, object def) => BindableProperty.CreateAttached(name, typeof(T), typeof(Shell), def);

        public static readonly BindableProperty NavBarIsVisibleProperty = Attached<bool>("NavBarIsVisible", true);
        public static readonly BindableProperty TabBarIsVisibleProperty = Attached<bool>("TabBarIsVisible", true);
        public static readonly BindableProperty TitleViewProperty = Attached<View>("TitleView", null);
        public static new readonly BindableProperty BackgroundColorProperty = Attached<Color>("BackgroundColor", Color.Default);
        public static readonly BindableProperty ForegroundColorProperty = Attached<Color>("ForegroundColor", Color.Default);
        public static readonly BindableProperty TitleColorProperty = Attached<Color>("TitleColor", Color.Default);
        public static readonly BindableProperty DisabledColorProperty = Attached<Color>("DisabledColor", Color.Default);
        public static readonly BindableProperty UnselectedColorProperty = Attached<Color>("UnselectedColor", Color.Default);
        public static readonly BindableProperty TabBarBackgroundColorProperty = Attached<Color>("TabBarBackgroundColor", Color.Default);
        public static readonly BindableProperty TabBarForegroundColorProperty = Attached<Color>("TabBarForegroundColor", Color.Default);
        public static readonly BindableProperty TabBarTitleColorProperty = Attached<Color>("TabBarTitleColor", Color.Default);
        public static readonly BindableProperty TabBarUnselectedColorProperty = Attached<Color>("TabBarUnselectedColor", Color.Default);
        public static readonly BindableProperty FlyoutBehaviorProperty = Attached<FlyoutBehavior>("FlyoutBehavior", FlyoutBehavior.Flyout);

        public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);
        public static View GetTitleView(BindableObject obj) => (View)obj.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject obj, View value) => obj.SetValue(TitleViewProperty, value);
        public static Color GetBackgroundColor(BindableObject obj) => (Color)obj.GetValue(BackgroundColorProperty);
        public static void SetBackgroundColor(BindableObject obj, Color value) => obj.SetValue(BackgroundColorProperty, value);
        public static Color GetForegroundColor(BindableObject obj) => (Color)obj.GetValue(ForegroundColorProperty);
        public static void SetForegroundColor(BindableObject obj, Color value) => obj.SetValue(ForegroundColorProperty, value);
        public static Color GetTitleColor(BindableObject obj) => (Color)obj.GetValue(TitleColorProperty);
        public static void SetTitleColor(BindableObject obj, Color value) => obj.SetValue(TitleColorProperty, value);
        public static Color GetDisabledColor(BindableObject obj) => (Color)obj.GetValue(DisabledColorProperty);
        public static void SetDisabledColor(BindableObject obj, Color value) => obj.SetValue(DisabledColorProperty, value);
        public static Color GetUnselectedColor(BindableObject obj) => (Color)obj.GetValue(UnselectedColorProperty);
        public static void SetUnselectedColor(BindableObject obj, Color value) => obj.SetValue(UnselectedColorProperty, value);
        public static Color GetTabBarBackgroundColor(BindableObject obj) => (Color)obj.GetValue(TabBarBackgroundColorProperty);
        public static void SetTabBarBackgroundColor(BindableObject obj, Color value) => obj.SetValue(TabBarBackgroundColorProperty, value);
        public static Color GetTabBarForegroundColor(BindableObject obj) => (Color)obj.GetValue(TabBarForegroundColorProperty);
        public static void SetTabBarForegroundColor(BindableObject obj, Color value) => obj.SetValue(TabBarForegroundColorProperty, value);
        public static Color GetTabBarTitleColor(BindableObject obj) => (Color)obj.GetValue(TabBarTitleColorProperty);
        public static void SetTabBarTitleColor(BindableObject obj, Color value) => obj.SetValue(TabBarTitleColorProperty, value);
        public static Color GetTabBarUnselectedColor(BindableObject obj) => (Color)obj.GetValue(TabBarUnselectedColorProperty);
        public static void SetTabBarUnselectedColor(BindableObject obj, Color value) => obj.SetValue(TabBarUnselectedColorProperty, value);
        public static FlyoutBehavior GetFlyoutBehavior(BindableObject obj) => (FlyoutBehavior)obj.GetValue(FlyoutBehaviorProperty);
        public static void SetFlyoutBehavior(BindableObject obj, FlyoutBehavior value) => obj.SetValue(FlyoutBehaviorProperty, value);

        /// <summary>
        /// These flyout and template values are only stored, and nothing in this class reads them,
        /// whereas Xamarin.Forms uses them to draw the flyout and its items.
        /// </summary>
        public static readonly BindableProperty FlyoutIsPresentedProperty = BindableProperty.Create(nameof(FlyoutIsPresented), typeof(bool), typeof(Shell), false, BindingMode.TwoWay);
        public static readonly BindableProperty FlyoutHeaderProperty = BindableProperty.Create(nameof(FlyoutHeader), typeof(object), typeof(Shell), null);
        public static readonly BindableProperty FlyoutHeaderTemplateProperty = BindableProperty.Create(nameof(FlyoutHeaderTemplate), typeof(DataTemplate), typeof(Shell), null);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Shell), null);
        public static readonly BindableProperty MenuItemTemplateProperty = BindableProperty.Create(nameof(MenuItemTemplate), typeof(DataTemplate), typeof(Shell), null);
        public static readonly BindableProperty FlyoutBackgroundColorProperty = BindableProperty.Create(nameof(FlyoutBackgroundColor), typeof(Color), typeof(Shell), Color.Default);

        public bool FlyoutIsPresented { get => (bool)GetValue(FlyoutIsPresentedProperty); set => SetValue(FlyoutIsPresentedProperty, value); }
        public object FlyoutHeader { get => GetValue(FlyoutHeaderProperty); set => SetValue(FlyoutHeaderProperty, value); }
        public DataTemplate FlyoutHeaderTemplate { get => (DataTemplate)GetValue(FlyoutHeaderTemplateProperty); set => SetValue(FlyoutHeaderTemplateProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate MenuItemTemplate { get => (DataTemplate)GetValue(MenuItemTemplateProperty); set => SetValue(MenuItemTemplateProperty, value); }
        public Color FlyoutBackgroundColor { get => (Color)GetValue(FlyoutBackgroundColorProperty); set => SetValue(FlyoutBackgroundColorProperty, value); }
        public FlyoutBehavior FlyoutBehavior { get => GetFlyoutBehavior(this); set => SetFlyoutBehavior(this, value); }

        ShellItem currentItem;

        public Shell()
        {
            Items = new ShellCollection<ShellItem>(this, o => o is ShellContent c ? c : o is ShellSection s ? s : (ShellItem)o, () =>
            {
                if (currentItem != null && !Items.Contains(currentItem)) currentItem = null;
            });
        }

        public static Shell Current => Application.Current?.MainPage as Shell;

        public IList<ShellItem> Items { get; }

        public ShellItem CurrentItem
        {
            get => currentItem ?? Items.FirstOrDefault(i => i.IsVisible) ?? Items.FirstOrDefault();
            set
            {
                if (ReferenceEquals(currentItem, value)) return;
                if (value != null && !Items.Contains(value)) throw new ArgumentException("CurrentItem must be one of Items");
                currentItem = value;
                OnPropertyChanged();
                OnCurrentChanged(this);
            }
        }

        public Page CurrentPage => CurrentItem?.CurrentItem?.TopPage;

        public ShellNavigationState CurrentState => new ShellNavigationState(Location());

        internal override IEnumerable<Page> ShownChildren
        {
            get { var p = CurrentPage; return p != null ? new[] { p } : Array.Empty<Page>(); }
        }

        internal string Location()
        {
            var item = CurrentItem;
            var section = item?.CurrentItem;
            var content = section?.CurrentItem;
            var parts = new List<string>();
            foreach (BaseShellItem e in new BaseShellItem[] { item, section, content })
                if (e != null && e.HasExplicitRoute) parts.Add(e.Route);
            if (parts.Count == 0 && content != null) parts.Add(content.Route);
            if (section != null) parts.AddRange(section.Pushed.Select(Routing.RouteOf));
            return "//" + string.Join("/", parts);
        }

        // After a change of the current item, section, content or stack: print where the Shell is and move the page cycle.
        internal void ShowLocation()
        {
            if (ReferenceEquals(Current, this)) Screen.Print("[shell] " + Location() + " " + Screen.Describe(CurrentPage));
            Screen.Refresh();
        }

        internal void OnCurrentChanged(Element changed)
        {
            for (Element e = changed; e != null && !(e is Shell); e = e.Parent)
            {
                if (e is ShellSection s && !ReferenceEquals((s.Parent as ShellItem)?.CurrentItem, s)) return;
                if (e is ShellItem i && !ReferenceEquals(CurrentItem, i)) return;
            }
            ShowLocation();
        }

        public Task GoToAsync(ShellNavigationState state) => GoToAsync(state, true);

        /// <summary>
        /// The animate flag is ignored and navigation has finished before the task is returned,
        /// unlike Xamarin.Forms, where animate chooses whether the change is animated.
        /// </summary>
        public Task GoToAsync(ShellNavigationState state, bool animate)
        {
            try
            {
                Navigate(state?.Text ?? "");
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                Screen.Print($"[shell] GoToAsync(\"{state}\") failed: {e.Message}");
                return Task.FromException(e);
            }
        }

        void Navigate(string location)
        {
            string path = location, queryText = null;
            int q = location.IndexOf('?');
            if (q >= 0) { path = location.Substring(0, q); queryText = location.Substring(q + 1); }
            var query = ShellQuery.Parse(queryText);
            var removed = new List<Page>();
            Page created = null;

            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Where(s => s != ".").ToArray();
            if (path.StartsWith("//")) created = NavigateAbsolute(segments, location, removed);
            else
            {
                var section = CurrentItem?.CurrentItem ?? throw new InvalidOperationException("Shell has no items");
                for (int i = 0; i < segments.Length; i++)
                {
                    var seg = segments[i];
                    if (seg == "..")
                    {
                        var p = section.PopQuiet();
                        if (p != null) removed.Add(p);
                        created = null;
                    }
                    else if (Routing.IsRegistered(seg))
                    {
                        created = Routing.Create(seg);
                        section.PushQuiet(created);
                    }
                    else
                    {
                        created = NavigateAbsolute(segments.Skip(i).ToArray(), location, removed);
                        break;
                    }
                }
            }
            ShellQuery.Apply(created ?? CurrentPage, query);
            ShowLocation();
            foreach (var p in removed) if (p.Parent is ShellSection s) s.RemoveLogicalChild(p);
        }

        // `//a/b/c`: the item, section and content whose given routes are a, b, c (generated routes are skipped),
        // then the remaining segments are global routes pushed on that section. Returns the last page created.
        Page NavigateAbsolute(string[] segments, string location, List<Page> removed)
        {
            ShellItem bestItem = null; ShellSection bestSection = null; ShellContent bestContent = null;
            int bestScore = -1, bestUsed = 0;
            foreach (var item in Items)
                foreach (var section in item.Items)
                    foreach (var content in section.Items)
                    {
                        int used = 0;
                        bool ok = true;
                        foreach (var e in new BaseShellItem[] { item, section, content })
                        {
                            if (used < segments.Length && string.Equals(segments[used], e.Route, StringComparison.OrdinalIgnoreCase)) used++;
                            else if (e.HasExplicitRoute && used < segments.Length) { ok = false; break; }
                        }
                        if (!ok || used == 0) continue;
                        int score = used * 4 + (ReferenceEquals(item.CurrentItem, section) ? 2 : 0) + (ReferenceEquals(section.CurrentItem, content) ? 1 : 0);
                        if (score > bestScore) { bestScore = score; bestUsed = used; bestItem = item; bestSection = section; bestContent = content; }
                    }
            if (bestItem == null) throw new ArgumentException($"unable to figure out route for: {location}");

            while (bestSection.PopQuiet() is Page p) removed.Add(p);
            currentItem = bestItem;
            bestItem.SetCurrentQuiet(bestSection);
            bestSection.SetCurrentQuiet(bestContent);
            Page created = null;
            foreach (var seg in segments.Skip(bestUsed))
            {
                if (seg == "..") { if (bestSection.PopQuiet() is Page p) removed.Add(p); created = null; continue; }
                created = Routing.Create(seg);
                bestSection.PushQuiet(created);
            }
            return created;
        }

        protected override bool OnBackButtonPressed()
        {
            var page = CurrentPage;
            if (page != null && page.SendBackButtonPressed()) return true;
            var section = CurrentItem?.CurrentItem;
            if (section == null || section.Pushed.Count == 0) return false;
            ((INavigationHost)section).PopAsync();
            return true;
        }
    }
}

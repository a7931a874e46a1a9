// Part of the phone stand-in (the Android host): what the user sees and touches on the page on top — the `show` printout,
// finding an element by its x:Name (StyleId), a field of a page built in code, or its shown text, and tapping it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace PhoneHost
{
    static class Ui
    {
        static void Print(string line) => Screen.Print(line);
        static void Note(string text) => Screen.Print("[phone] " + text);

        // ---- command words ----
        public static string NextToken(ref string rest)
        {
            rest = rest.TrimStart();
            if (rest.Length == 0) return "";
            string token;
            if (rest[0] == '"')
            {
                int end = rest.IndexOf('"', 1);
                if (end < 0) end = rest.Length;
                token = rest.Substring(1, end - 1);
                rest = end + 1 < rest.Length ? rest.Substring(end + 1) : "";
            }
            else
            {
                int end = rest.IndexOfAny(new[] { ' ', '\t' });
                if (end < 0) end = rest.Length;
                token = rest.Substring(0, end);
                rest = rest.Substring(end);
            }
            rest = rest.TrimStart();
            return token;
        }

        public static string Unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        // ---- the tree ----
        public static bool IsItemsView(Element e) => e is ListView || e is ItemsView;
        public static IReadOnlyList<object> ItemsOf(View v) => v is ListView l ? l.Items : ((ItemsView)v).Items;
        public static IReadOnlyList<View> Realize(View v) => v is ListView l ? l.RealizeItems() : ((ItemsView)v).RealizeItems();

        // The views under an element; an items view gives its header, footer and empty view (its items are realized apart).
        static IEnumerable<Element> Children(Element e)
        {
            if (IsItemsView(e))
            {
                var names = ItemsOf((View)e).Count == 0 ? new[] { "Header", "Footer", "EmptyView" } : new[] { "Header", "Footer" };
                foreach (var n in names)
                    if (e.GetType().GetProperty(n)?.GetValue(e) is View v) yield return v;
                yield break;
            }
            foreach (var c in e.LogicalChildren.ToList())
                if (c is View) yield return c;
        }

        static IEnumerable<Element> Under(Element e)
        {
            foreach (var c in Children(e))
            {
                yield return c;
                foreach (var d in Under(c)) yield return d;
            }
        }

        public static IEnumerable<Element> All(Page page) => page == null ? Enumerable.Empty<Element>() : Under(page);

        // Fields of the page's own classes that hold elements: the names of a page built in code (and XamlG's fields).
        static Dictionary<Element, string> FieldNames(Page page)
        {
            var map = new Dictionary<Element, string>(ReferenceEqualityComparer.Instance);
            for (var t = page?.GetType(); t != null && t.Assembly != typeof(Page).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.Name.StartsWith("<") && typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(page) is Element el && !map.ContainsKey(el))
                        map[el] = f.Name;
            return map;
        }

        sealed class Names
        {
            readonly Dictionary<Element, string> fields;
            readonly Dictionary<Element, string> lists = new Dictionary<Element, string>(ReferenceEqualityComparer.Instance);
            public Names(Page page)
            {
                fields = FieldNames(page);
                foreach (var e in All(page))
                    if ((IsItemsView(e) || IsBareControl(e)) && Own(e) == null) lists[e] = "@" + (lists.Count + 1);
            }
            // Lists and the controls a user taps that have neither a name nor a text to find them by.
            static bool IsBareControl(Element e) => e is ImageButton || e is CheckBox || e is Switch || (e is Button b && string.IsNullOrEmpty(b.Text));
            string Own(Element e) => !string.IsNullOrEmpty(e.StyleId) ? e.StyleId : fields.TryGetValue(e, out var n) ? n : null;
            public string Of(Element e) => Own(e) ?? (lists.TryGetValue(e, out var n) ? n : null);
            public IEnumerable<KeyValuePair<Element, string>> Fields => fields;
        }

        public static Element Find(Page page, string name, bool byText = true)
        {
            if (page == null || string.IsNullOrEmpty(name)) return null;
            var names = new Names(page);
            var all = All(page).ToList();
            foreach (var cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                var hit = all.FirstOrDefault(e => string.Equals(names.Of(e), name, cmp))
                    ?? names.Fields.Where(kv => string.Equals(kv.Value, name, cmp)).Select(kv => kv.Key).FirstOrDefault();
                if (hit != null) return hit;
            }
            return byText ? ByText(all, name) : null;
        }

        // An element inside a realized list item, by its x:Name or its shown text.
        public static Element FindIn(View root, string name)
        {
            var all = new[] { (Element)root }.Concat(Under(root)).ToList();
            return all.FirstOrDefault(e => e.StyleId == name) ?? all.FirstOrDefault(e => string.Equals(e.StyleId, name, StringComparison.OrdinalIgnoreCase))
                ?? ByText(all, name) ?? all.FirstOrDefault(e => e.GetType().Name == name);
        }

        static Element ByText(List<Element> all, string text)
        {
            var hits = all.Where(e => string.Equals(ShownText(e), text, StringComparison.OrdinalIgnoreCase)).ToList();
            return hits.FirstOrDefault(IsShown) ?? hits.FirstOrDefault();
        }

        public static ToolbarItem FindToolbarItem(Page page, string name)
        {
            if (page == null) return null;
            var fields = FieldNames(page);
            return page.ToolbarItems.FirstOrDefault(t => t.StyleId == name || (fields.TryGetValue(t, out var f) && f == name))
                ?? page.ToolbarItems.FirstOrDefault(t => string.Equals(t.Text, name, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsShown(Element e)
        {
            for (; e != null && !(e is Page); e = e.Parent)
                if (e is VisualElement v && !v.IsVisible) return false;
            return true;
        }

        public static bool IsEnabledChain(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsEnabled) return false;
            return true;
        }

        public static List<TapGestureRecognizer> Recognizers(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();

        // A tap lands on the element, or on the nearest element around it that handles taps (up to `boundary`, a list item).
        public static void TapElement(Element el, string name, Element boundary)
        {
            if (!IsShown(el)) { Note($"{name} is hidden"); return; }
            if (!IsEnabledChain(el)) { Note($"{name} is disabled"); return; }
            // Unlike touch on a device, this walk never checks InputTransparent, so an element
            // that a device would let touches pass through still takes the tap here.
            for (var e = el; e != null; e = e.Parent)
            {
                switch (e)
                {
                    case Button b: b.SendClicked(); return;
                    case ImageButton ib: ib.SendClicked(); return;
                    case MenuItem m: m.Activate(); return;
                    case Switch s: s.IsToggled = !s.IsToggled; return;
                    case CheckBox c: c.IsChecked = !c.IsChecked; return;
                    case RadioButton r: r.IsChecked = true; return;
                    case InputView _: case Picker _: case DatePicker _: case TimePicker _:
                        ((VisualElement)e).Focus();
                        foreach (var t in Recognizers((View)e)) t.SendTapped((View)e);
                        return;
                }
                if (e is View v)
                {
                    var taps = Recognizers(v);
                    if (taps.Count > 0) { foreach (var t in taps) t.SendTapped(v); return; }
                }
                if (ReferenceEquals(e, boundary) || e is Page) break;
            }
            Note($"{name} ({el.GetType().Name}) does not respond to taps");
        }

        // The Shell's flyout: an item by its title becomes the current item; a tab of the current item, the current section.
        public static bool TapFlyout(string title)
        {
            var shell = Shell.Current;
            if (shell == null) return false;
            // A flyout item is chosen even while the flyout is closed; on a device the user must
            // open the flyout first.
            var item = shell.Items.FirstOrDefault(i => i.IsVisible && !(i is TabBar) && string.Equals(i.Title, title, StringComparison.OrdinalIgnoreCase));
            if (item != null)
            {
                if (!item.IsEnabled) { Note($"flyout item {title} is disabled"); return true; }
                shell.FlyoutIsPresented = false;
                if (ReferenceEquals(shell.CurrentItem, item)) Note($"{item.Title} is already shown");
                else shell.CurrentItem = item;
                return true;
            }
            foreach (var tabbed in Screen.ShownPages().OfType<TabbedPage>())
            {
                var child = tabbed.Children.FirstOrDefault(c => string.Equals(c.Title, title, StringComparison.OrdinalIgnoreCase));
                if (child == null) continue;
                if (ReferenceEquals(tabbed.CurrentPage, child)) Note($"{child.Title} is already shown");
                else tabbed.CurrentPage = child;
                return true;
            }
            var current = shell.CurrentItem;
            var section = current?.Items.FirstOrDefault(s => s.IsVisible && string.Equals(s.Title, title, StringComparison.OrdinalIgnoreCase));
            if (section == null) return false;
            if (ReferenceEquals(current.CurrentItem, section)) Note($"{section.Title} is already shown");
            else current.CurrentItem = section;
            return true;
        }

        // ---- show ----
        static string Q(string s) => s == null ? "null" : "\"" + s.Replace("\n", "\\n") + "\"";

        static string ShownText(Element e) => e switch
        {
            Label l => l.Text ?? l.FormattedText?.ToString(),
            Button b => b.Text,
            RadioButton r => r.Content as string,
            _ => null,
        };

        static string Source(Element e)
        {
            var p = e.GetType().GetProperty("Source");
            if (p == null || !typeof(ImageSource).IsAssignableFrom(p.PropertyType)) return null;
            var s = (ImageSource)p.GetValue(e);
            return s == null ? "no image" : s.ToString();
        }

        static string Details(Element e)
        {
            var parts = new List<string> { e.GetType().Name };
            switch (e)
            {
                case Label l: parts.Add(Q(ShownText(l))); break;
                case Button b: parts.Add(Q(b.Text)); break;
                case InputView i:
                    parts.Add(Q(i.Text ?? ""));
                    if (!string.IsNullOrEmpty(i.Placeholder)) parts.Add("placeholder " + Q(i.Placeholder));
                    if (i is Entry en && en.IsPassword) parts.Add("password");
                    if (i.IsReadOnly) parts.Add("read-only");
                    break;
                case Switch s: parts.Add(s.IsToggled ? "on" : "off"); break;
                case CheckBox c: parts.Add(c.IsChecked ? "checked" : "unchecked"); break;
                case RadioButton r: parts.Add(Q(r.Content?.ToString())); parts.Add(r.IsChecked ? "checked" : "unchecked"); break;
                case Picker p:
                    if (!string.IsNullOrEmpty(p.Title)) parts.Add("title " + Q(p.Title));
                    parts.Add("selected " + (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? Q(p.Items[p.SelectedIndex]) : "none"));
                    parts.Add($"({p.Items.Count} items)");
                    break;
                case DatePicker d: parts.Add(d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
                case TimePicker t: parts.Add(t.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture)); break;
                case ActivityIndicator a: parts.Add(a.IsRunning ? "running" : "stopped"); break;
                case ProgressBar pb: parts.Add(pb.Progress.ToString("0.##", CultureInfo.InvariantCulture)); break;
                case RatingBarControl.RatingBar rb: parts.Add(rb.SelectedStarValue + " stars"); break;
                case WebView w: parts.Add("at " + (w.CurrentUrl ?? "nothing")); break;
                default:
                    var src = Source(e);
                    if (src != null) parts.Add(src);
                    break;
            }
            if (e is VisualElement ve && !ve.IsEnabled) parts.Add("disabled");
            if (e is View v && !(e is Button) && Recognizers(v).Count > 0) parts.Add("tappable");
            return string.Join(" ", parts);
        }

        static bool Worth(Element e) => e is Button || e is ImageButton || e is InputView || e is Picker || e is Switch || e is CheckBox
            || e is RadioButton || e is DatePicker || e is TimePicker || (e is Label l && !string.IsNullOrEmpty(ShownText(l)))
            || (e is View v && Recognizers(v).Count > 0);

        public static void Show()
        {
            var app = Application.Current;
            var page = Screen.TopPage();
            if (page == null) { Print("[screen] nothing shown"); return; }
            var shownPages = Screen.ShownPages();
            var where = new List<string>();
            if (!shownPages.Contains(page)) where.Add("popup");
            if (app != null && app.ModalStack.Count > 0) where.Add("modal");
            Print($"[screen] {Screen.Describe(page)}" + (where.Count > 0 ? " (" + string.Join(", ", where) + ")" : "")
                + "  on " + string.Join(" > ", shownPages.Select(p => p.GetType().Name)));
            if (app?.MainPage is Shell shell)
            {
                Print("  shell: " + Screen.Describe(shell));
                var flyout = shell.Items.Where(i => i.IsVisible && !(i is TabBar))
                    .Select(i => (ReferenceEquals(i, shell.CurrentItem) ? "*" : "") + i.Title + " " + RouteOf(i));
                Print("  flyout: " + string.Join(" | ", flyout));
                var tabs = shell.CurrentItem?.Items.Where(s => s.IsVisible).ToList();
                if (tabs != null && tabs.Count > 1)
                    Print("  tabs: " + string.Join(" | ", tabs.Select(s => (ReferenceEquals(s, shell.CurrentItem.CurrentItem) ? "*" : "") + s.Title)));
            }
            foreach (var tabbed in shownPages.OfType<TabbedPage>())
                Print($"  {tabbed.GetType().Name} tabs: " + string.Join(" | ", tabbed.Children.Select(c => (ReferenceEquals(c, tabbed.CurrentPage) ? "*" : "") + c.Title)));
            var names = new Names(page);
            if (page.ToolbarItems.Count > 0)
                Print("  toolbar: " + string.Join(" | ", page.ToolbarItems.Select(t => (names.Of(t) is string n ? n + "=" : "") + Q(t.Text) + (t.IsEnabled ? "" : " disabled"))));
            if (page.IsBusy) Print("  (busy)");
            Walk(page, names);
        }

        static string RouteOf(ShellItem item)
        {
            var section = item.Items.FirstOrDefault();
            var parts = new BaseShellItem[] { item, section, section?.Items.FirstOrDefault() }
                .Where(e => e != null && !e.Route.StartsWith("D_FAULT_") && !e.Route.StartsWith("IMPL_")).Select(e => e.Route).ToList();
            return parts.Count == 0 ? "" : "//" + string.Join("/", parts);
        }

        static void Walk(Element parent, Names names)
        {
            foreach (var e in Children(parent))
            {
                var name = names.Of(e);
                if (e is VisualElement ve && !ve.IsVisible)
                {
                    var inside = Under(e).Select(names.Of).Where(n => n != null).ToList();
                    if (name != null || inside.Count > 0)
                        Print($"  {name ?? "-"} {e.GetType().Name} hidden" + (inside.Count > 0 ? " (holds " + string.Join(", ", inside) + ")" : ""));
                    continue;
                }
                if (IsItemsView(e)) ShowList((View)e, name);
                else if (name != null || Worth(e)) Print($"  {name ?? "-"} {Details(e)}");
                Walk(e, names);
            }
        }

        static void ShowList(View list, string name)
        {
            IReadOnlyList<object> items;
            IReadOnlyList<View> views;
            try { items = ItemsOf(list); views = Realize(list); }
            catch (Exception e) { Print($"  {name} {list.GetType().Name} [error] {e.GetType().Name}: {e.Message}"); return; }
            var selected = new HashSet<object>(ReferenceEqualityComparer.Instance);
            switch (list)
            {
                case ListView l when l.SelectedItem != null: selected.Add(l.SelectedItem); break;
                case SelectableItemsView s:
                    if (s.SelectedItem != null) selected.Add(s.SelectedItem);
                    if (s.SelectionMode == SelectionMode.Multiple) foreach (var o in s.SelectedItems) selected.Add(o);
                    break;
                case CarouselView c when c.Position >= 0 && c.Position < items.Count: selected.Add(items[c.Position]); break;
            }
            var extra = list.IsEnabled ? "" : " disabled";
            Print($"  {name} {list.GetType().Name} {items.Count} item(s){extra}" + (items.Count == 0 && list is ItemsView iv && iv.EmptyView is string empty ? " " + Q(empty) : ""));
            for (int i = 0; i < views.Count; i++)
                Print($"    {(items[i] != null && selected.Contains(items[i]) ? "*" : " ")}[{i}] {ItemLine(views[i])}");
        }

        // An item as its template shows it: the texts of its visible labels, buttons and fields, named ones as name=text.
        static string ItemLine(View root)
        {
            var parts = new List<string>();
            void Add(Element e)
            {
                if (e is VisualElement ve && !ve.IsVisible) return;
                string text = e switch
                {
                    InputView i => Q(i.Text ?? ""),
                    Switch s => s.IsToggled ? "on" : "off",
                    CheckBox c => c.IsChecked ? "checked" : "unchecked",
                    _ => ShownText(e),
                };
                if (!string.IsNullOrEmpty(e.StyleId)) parts.Add(e.StyleId + (string.IsNullOrEmpty(text) ? "" : "=" + text));
                else if (!string.IsNullOrEmpty(text)) parts.Add(text);
                if (IsItemsView(e))
                {
                    try { foreach (var v in Realize((View)e)) Add(v); }
                    catch (Exception ex) { parts.Add($"[error] {ex.Message}"); }
                    return;
                }
                foreach (var c in e.LogicalChildren.ToList()) if (c is View) Add(c);
            }
            Add(root);
            var line = parts.Count == 0 ? "(no text)" : string.Join(" | ", parts);
            return Recognizers(root).Count > 0 ? line + "  (tappable)" : line;
        }
    }
}

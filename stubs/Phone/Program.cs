// Stands in for the phone (the Android host of the app): it does what Android does for a Xamarin.Forms app — runs one UI
// thread (Xamarin.Forms.Headless.UiLoop), creates FenleRen.App, starts it (OnStart, the first page appears), and passes
// the user's taps and typing on to the page on top. The user's actions come one per line on standard input (see Help);
// the screen is printed as text (the stand-ins print every page change and dialog; `show` prints the page on top).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace PhoneHost
{
    static class Program
    {
        const string Help = @"usage: dotnet run --project stubs/Phone [-- --api http://127.0.0.1:5000/ --wait SECONDS] < commands
commands (one per line; NAME or TEXT with spaces in ""quotes"" or as the rest of the line):
  show                      print the page on top, its named elements and lists
  tap NAME                  tap a button, image button, tappable view, toolbar item or flyout item (NAME or its text)
  tap LIST N [NAME]         tap item N (from 0) of a list, or the element NAME inside item N
  type NAME TEXT            type TEXT into an entry, editor or search bar (then Completed / search)
  pick NAME VALUE           choose VALUE in a picker (text or index), date picker, time picker, rating bar or carousel
  toggle NAME               flip a switch or check box (a radio button gets checked)
  pick/toggle LIST N NAME   the same for the element NAME inside item N of a list
  refresh NAME              pull a list or refresh view to refresh
  go ROUTE                  Shell.Current.GoToAsync(ROUTE)
  back                      the back button (popup, modal, then navigation)
  answer TEXT               the answer to the next dialog (button text, yes/ok, or the prompt's text)
  photo PATH                the file the next photo pick returns
  wait SECONDS              let the app run (timers, live messages) for a while
  quit";

        static UiLoop loop;
        static TimeSpan drain = TimeSpan.FromSeconds(20);

        static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            // Every thread formats and parses with the invariant culture, unlike a device, where
            // the app follows the user's locale for numbers, dates and times.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--wait" && i + 1 < args.Length) drain = TimeSpan.FromSeconds(double.Parse(args[++i], CultureInfo.InvariantCulture));
                else if (args[i] == "--api" && i + 1 < args.Length) FenleRen.AppSettings.ApiUrl = args[++i].TrimEnd('/') + "/";
                else if (args[i] == "--help") { Console.WriteLine(Help); return 0; }
            }
            loop = UiLoop.Install();
            loop.UnhandledException += Error;

            Application app = null;
            Run(() =>
            {
                app = new FenleRen.App();
                app.SendStart();
            });
            if (app == null) { Screen.Print("[phone] the app did not start"); return 1; }

            // Standard input is read on its own thread, so work the app posts (timers, live chat) runs while the user is idle.
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string l;
                while ((l = Console.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            bool echo = Console.IsInputRedirected;
            while (true)
            {
                if (!lines.TryTake(out var line, 100))
                {
                    if (lines.IsCompleted) break;
                    loop.RunUntilIdle(TimeSpan.Zero);
                    continue;
                }
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (echo) Screen.Print("> " + line);
                if (line == "quit" || line == "exit") break;
                Run(() => Execute(line));
            }
            return 0;
        }

        // Runs an action on the UI loop, then drains the loop until the handlers it started (async ones awaiting the
        // backend) are done, up to the bound; handlers still running from earlier commands do not hold it up.
        static void Run(Action action)
        {
            int before = loop.PendingOperations;
            loop.Post(() =>
            {
                try { action(); }
                catch (Exception e) { Error(e); }
            });
            var limit = DateTime.UtcNow + drain;
            // On a device the next touch does not wait for async handlers. Here the next command
            // waits until the handlers this one started have finished, or until the --wait bound
            // (20 s by default) has passed.
            while (!loop.RunUntilIdle(TimeSpan.FromMilliseconds(50)))
            {
                if (loop.PendingOperations <= before) { loop.RunUntilIdle(TimeSpan.Zero); return; }
                if (DateTime.UtcNow >= limit)
                {
                    Note($"still busy after {drain.TotalSeconds:0}s ({loop.PendingOperations - before} handler(s) running); their effects show later");
                    return;
                }
            }
        }

        static void Error(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
            var at = e.StackTrace?.Split('\n').Select(s => s.Trim()).FirstOrDefault(s => s.StartsWith("at ") && !s.StartsWith("at System."));
            Screen.Print($"[error] {e.GetType().Name}: {e.Message}" + (at != null ? $" ({at})" : ""));
        }

        static void Note(string text) => Screen.Print("[phone] " + text);

        static void Execute(string line)
        {
            var rest = line;
            var cmd = Ui.NextToken(ref rest).ToLowerInvariant();
            switch (cmd)
            {
                case "help": Screen.Print(Help); break;
                case "show": Ui.Show(); break;
                case "tap": Tap(rest); break;
                case "type":
                    {
                        var name = Ui.NextToken(ref rest);
                        Type(name, Ui.Unquote(rest));
                        break;
                    }
                case "pick":
                    {
                        var el = FindTarget(ref rest, out var name);
                        if (el != null) Pick(el, name, Ui.Unquote(rest));
                        break;
                    }
                case "toggle":
                    {
                        var el = FindTarget(ref rest, out var name);
                        if (el != null) Toggle(el, name);
                        break;
                    }
                case "refresh": Refresh(Ui.Unquote(rest)); break;
                case "go":
                    {
                        var shell = Shell.Current;
                        if (shell == null) { Note("the main page is not a Shell"); break; }
                        shell.GoToAsync(Ui.Unquote(rest));
                        break;
                    }
                case "back": Screen.Back(); break;
                case "answer":
                    lock (Screen.Answers) Screen.Answers.Enqueue(Ui.Unquote(rest));
                    Note($"next dialog answer: \"{Ui.Unquote(rest)}\"");
                    break;
                case "photo":
                    {
                        var path = Path.GetFullPath(Ui.Unquote(rest));
                        if (!File.Exists(path)) Note("no such file (the pick will fail to open it): " + path);
                        Plugin.Media.CrossMedia.NextPhotoPath = path;
                        Note("next photo pick: " + path);
                        break;
                    }
                case "wait":
                    {
                        var seconds = double.TryParse(Ui.Unquote(rest), NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 1;
                        var until = DateTime.UtcNow + TimeSpan.FromSeconds(seconds);
                        while (DateTime.UtcNow < until) { loop.RunUntilIdle(TimeSpan.Zero); Thread.Sleep(50); }
                        break;
                    }
                default: Note($"unknown command \"{cmd}\" (help lists them)"); break;
            }
        }

        static void Tap(string rest)
        {
            var page = Screen.TopPage();
            var probe = rest;
            var list = Ui.NextToken(ref probe);
            var index = Ui.NextToken(ref probe);
            if (int.TryParse(index, out var n) && Ui.Find(page, list) is View lv && Ui.IsItemsView(lv))
            {
                TapItem(lv, list, n, Ui.Unquote(probe));
                return;
            }
            var name = Ui.Unquote(rest);
            if (string.IsNullOrEmpty(name)) { Note("tap what?"); return; }
            // By x:Name or field, then a toolbar item, then a flyout item or tab, then an element by its shown text.
            var el = Ui.Find(page, name, byText: false);
            if (el != null) { Ui.TapElement(el, name, null); return; }
            if (Ui.FindToolbarItem(page, name) is ToolbarItem ti)
            {
                if (!ti.IsEnabled) Note($"{name} is disabled");
                else ti.SendClicked();
                return;
            }
            if (Ui.TapFlyout(name)) return;
            el = Ui.Find(page, name);
            if (el != null) { Ui.TapElement(el, name, null); return; }
            Note($"nothing called \"{name}\" on {Screen.Describe(page)}");
        }

        static void TapItem(View list, string listName, int n, string name)
        {
            var items = Ui.ItemsOf(list);
            if (n < 0 || n >= items.Count) { Note($"{listName} has {items.Count} item(s); no item {n}"); return; }
            if (!Ui.IsShown(list)) { Note($"{listName} is hidden"); return; }
            var root = Ui.Realize(list)[n];
            if (!string.IsNullOrEmpty(name))
            {
                var el = Ui.FindIn(root, name);
                if (el == null) { Note($"nothing called \"{name}\" in item {n} of {listName}"); return; }
                Ui.TapElement(el, name, root);
                return;
            }
            if (!Ui.IsEnabledChain(list)) { Note($"{listName} is disabled"); return; }
            // A tap recognizer on the item's own view takes the tap; otherwise the list handles it (selection, ItemTapped).
            var taps = Ui.Recognizers(root);
            if (taps.Count > 0) { foreach (var t in taps) t.SendTapped(root); return; }
            switch (list)
            {
                case ListView l: l.SendItemTapped(n); break;
                case SelectableItemsView s: s.SendItemTapped(n); break;
                case CarouselView c: c.SendSwipedTo(n); break;
            }
        }

        static InputView FindInput(Page page, string name)
        {
            var el = Ui.Find(page, name) ?? Ui.All(page).OfType<InputView>().FirstOrDefault(i => string.Equals(i.Placeholder, name, StringComparison.OrdinalIgnoreCase));
            if (el == null) { Note($"nothing called \"{name}\" on {Screen.Describe(page)}"); return null; }
            if (!(el is InputView input)) { Note($"{name} is a {el.GetType().Name}, not a text field"); return null; }
            return input;
        }

        static void Type(string name, string text)
        {
            var page = Screen.TopPage();
            var input = FindInput(page, name);
            if (input == null) return;
            if (!Ui.IsShown(input)) { Note($"{name} is hidden"); return; }
            if (!Ui.IsEnabledChain(input) || input.IsReadOnly) { Note($"{name} does not take typing (disabled or read-only)"); return; }
            input.SendTyped(text);
            // Completed, or the search, fires right after every typing. On a device an entry or
            // editor raises it only when the user finishes editing, and a search bar searches only
            // when its search button is pressed.
            switch (input)
            {
                case Entry e: e.SendCompleted(); break;
                case Editor ed: ed.SendCompleted(); break;
                case SearchBar sb: sb.OnSearchButtonPressed(); break;
            }
        }

        static Element FindShown(string name, out Page page)
        {
            page = Screen.TopPage();
            var el = Ui.Find(page, name);
            if (el == null) Note($"nothing called \"{name}\" on {Screen.Describe(page)}");
            else if (!Ui.IsShown(el)) { Note($"{name} is hidden"); return null; }
            else if (!Ui.IsEnabledChain(el)) { Note($"{name} is disabled"); return null; }
            return el;
        }

        // NAME, or LIST N NAME: the element NAME inside item N of a list.
        static Element FindTarget(ref string rest, out string name)
        {
            name = Ui.NextToken(ref rest);
            var probe = rest;
            if (int.TryParse(Ui.NextToken(ref probe), out var n) && Ui.Find(Screen.TopPage(), name) is View list && Ui.IsItemsView(list))
            {
                var listName = name;
                name = Ui.NextToken(ref probe);
                rest = probe;
                var items = Ui.ItemsOf(list);
                if (n < 0 || n >= items.Count) { Note($"{listName} has {items.Count} item(s); no item {n}"); return null; }
                // An element found inside a list item is returned without the hidden and disabled
                // checks that FindShown makes. Pick and toggle can therefore reach a control that
                // a device would not let the user touch.
                var found = Ui.FindIn(Ui.Realize(list)[n], name);
                if (found == null) Note($"nothing called \"{name}\" in item {n} of {listName}");
                return found;
            }
            return FindShown(name, out _);
        }

        static void Pick(Element el, string name, string value)
        {
            switch (el)
            {
                case null: return;
                case Picker p:
                    if (!p.SendPicked(value)) Note($"{name} has no item \"{value}\"; items: {string.Join(" | ", p.Items)}");
                    break;
                // The picker's dialog: the picker is focused while it is open and unfocused when it closes.
                case DatePicker d:
                    if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) { d.Focus(); d.Date = date; d.Unfocus(); }
                    else Note($"not a date: \"{value}\" (use yyyy-MM-dd)");
                    break;
                case TimePicker t:
                    if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out var time) && time < TimeSpan.FromDays(1)) { t.Focus(); t.Time = time; t.Unfocus(); }
                    else if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt)) { t.Focus(); t.Time = dt.TimeOfDay; t.Unfocus(); }
                    else Note($"not a time: \"{value}\" (use HH:mm)");
                    break;
                case RatingBarControl.RatingBar r:
                    if (int.TryParse(value, out var stars)) r.SelectedStarValue = stars;
                    else Note($"not a number of stars: \"{value}\"");
                    break;
                case CarouselView c:
                    if (int.TryParse(value, out var pos) && pos >= 0 && pos < c.Items.Count) c.SendSwipedTo(pos);
                    else Note($"{name} has {c.Items.Count} item(s); no item {value}");
                    break;
                default: Note($"{name} is a {el.GetType().Name}; pick works on pickers, date/time pickers, rating bars and carousels"); break;
            }
        }

        static void Toggle(Element el, string name)
        {
            switch (el)
            {
                case null: return;
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox c: c.IsChecked = !c.IsChecked; break;
                case RadioButton r: r.IsChecked = true; break;
                default: Note($"{name} is a {el.GetType().Name}; toggle works on switches, check boxes and radio buttons"); break;
            }
        }

        static void Refresh(string name)
        {
            var el = FindShown(name, out _);
            switch (el)
            {
                case null: return;
                case ListView l:
                    if (!l.IsPullToRefreshEnabled) Note($"{name} has pull-to-refresh off");
                    else l.SendRefresh();
                    break;
                case RefreshView r: r.SendRefresh(); break;
                default: Note($"{name} is a {el.GetType().Name}; refresh works on list views and refresh views"); break;
            }
        }
    }
}

// Stand-in for the phone's screen under Xamarin.Forms: every page change and dialog is printed as one line; dialogs take
// their answers from a queue (the phone's `answer` command); the page on top and the back button are found here, and
// pages get OnAppearing/OnDisappearing when they come to the top or leave it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Forms.Headless
{
    public static class Screen
    {
        static TextWriter output;
        static List<Page> shown = new List<Page>();
        static bool refreshing;

        public static TextWriter Out { get => output ?? Console.Out; set => output = value; }
        public static Queue<string> Answers { get; } = new Queue<string>();

        // Set by the popup stand-in (Rg.Plugins.Popup): the popup on top, or null; and the back button on a popup
        // (true when a popup took it).
        public static Func<Page> PopupTop { get; set; }
        public static Func<bool> PopupBack { get; set; }

        public static void Print(string line)
        {
            lock (Answers) Out.WriteLine(line);
        }

        public static string Describe(Page page)
        {
            if (page == null) return "(none)";
            var name = page.GetType().Name;
            if (page is NavigationPage np) return name + "(" + Describe(np.CurrentPage) + ")";
            if (page is Shell shell) return name + " " + shell.Location();
            return string.IsNullOrEmpty(page.Title) ? name : $"{name} \"{page.Title}\"";
        }

        // The pages on screen, outermost first: top modal or MainPage, then the current page of each container.
        public static IReadOnlyList<Page> ShownPages()
        {
            var list = new List<Page>();
            var app = Application.Current;
            if (app == null) return list;
            var page = app.ModalStack.Count > 0 ? app.ModalStack[app.ModalStack.Count - 1] : app.MainPage;
            while (page != null && !list.Contains(page))
            {
                list.Add(page);
                page = page.ShownChildren.FirstOrDefault();
            }
            return list;
        }

        // The page the user sees: a popup, else the innermost page on screen.
        public static Page TopPage() => PopupTop?.Invoke() ?? ShownPages().LastOrDefault();

        // The Android back button: popup, then the page (OnBackButtonPressed; containers pop their stack), then the modal.
        public static void Back()
        {
            if (PopupBack != null && PopupBack()) return;
            var app = Application.Current;
            if (app == null) return;
            if (app.ModalStack.Count > 0)
            {
                var modal = app.ModalStack[app.ModalStack.Count - 1];
                if (!modal.SendBackButtonPressed()) app.PopModalAsync();
                return;
            }
            if (app.MainPage == null || !app.MainPage.SendBackButtonPressed()) Print("[back] nothing to go back to: the app would close");
        }

        // Dialogs. A one-button alert only shows; the other dialogs take the next queued answer.
        internal static bool Alert(string title, string message, string accept, string cancel)
        {
            if (accept == null)
            {
                Print($"[alert] {title}: {message} ({cancel})");
                return false;
            }
            bool result = false;
            string answer = null;
            lock (Answers) if (Answers.Count > 0) answer = Answers.Dequeue();
            if (answer != null)
                result = string.Equals(answer, accept, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(answer, "yes", StringComparison.OrdinalIgnoreCase) || string.Equals(answer, "ok", StringComparison.OrdinalIgnoreCase);
            Print($"[alert] {title}: {message} ({accept}/{cancel}) -> {(result ? accept : cancel)}");
            return result;
        }

        internal static string ActionSheet(string title, string cancel, string destruction, string[] buttons)
        {
            var choices = new List<string>();
            if (destruction != null) choices.Add(destruction);
            choices.AddRange(buttons ?? Array.Empty<string>());
            if (cancel != null) choices.Add(cancel);
            string answer = null;
            lock (Answers) if (Answers.Count > 0) answer = Answers.Dequeue();
            var chosen = answer == null ? cancel : choices.FirstOrDefault(c => string.Equals(c, answer, StringComparison.OrdinalIgnoreCase)) ?? cancel;
            Print($"[action sheet] {title}: {string.Join(" | ", choices)} -> {chosen ?? "(dismissed)"}");
            return chosen;
        }

        internal static string Prompt(string title, string message, string accept, string cancel, int maxLength)
        {
            string answer = null;
            lock (Answers) if (Answers.Count > 0) answer = Answers.Dequeue();
            if (answer != null && maxLength >= 0 && answer.Length > maxLength) answer = answer.Substring(0, maxLength);
            Print($"[prompt] {title}: {message} ({accept}/{cancel}) -> {(answer == null ? cancel : "\"" + answer + "\"")}");
            return answer;
        }

        internal static void Reset()
        {
            shown = new List<Page>();
        }

        // Compares the pages on screen with those shown before: those gone get OnDisappearing (innermost first), the new
        // ones OnAppearing (outermost first), one at a time, so that navigation done inside a handler is followed.
        internal static void Refresh()
        {
            var app = Application.Current;
            if (app == null || !app.IsStarted || refreshing) return;
            refreshing = true;
            try
            {
                while (true)
                {
                    var now = ShownPages();
                    var gone = shown.LastOrDefault(p => !now.Contains(p));
                    if (gone != null)
                    {
                        shown.Remove(gone);
                        gone.SendDisappearing();
                        continue;
                    }
                    var coming = now.FirstOrDefault(p => !shown.Contains(p));
                    if (coming == null) break;
                    shown.Add(coming);
                    coming.SendAppearing();
                }
            }
            finally { refreshing = false; }
        }
    }
}

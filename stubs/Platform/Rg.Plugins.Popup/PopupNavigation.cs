// Stand-in for Rg.Plugins.Popup (PopupPage, PopupNavigation, NavigationExtension): a popup stack shown above the
// page on screen. Push/pop print the change on the phone's screen and move OnAppearing/OnDisappearing of the popup;
// the phone's back button removes the top popup unless its OnBackButtonPressed returns true.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        static PopupPage() => PopupNavigation.Install();

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public IPopupAnimation Animation { get; set; } = new Animations.ScaleAnimation();
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        /// <summary>
        /// Here animate is ignored and the returned task is already complete, whereas the library
        /// plays the page's Animation and completes the task only when it ends.
        /// </summary>
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly PopupStackNavigation instance = new PopupStackNavigation();

        static PopupNavigation() => Install();

        public static IPopupNavigation Instance => instance;

        // Hooks the popup stack into the phone's screen (top page and back button). Idempotent.
        public static void Install()
        {
            Screen.PopupTop = instance.Top;
            Screen.PopupBack = instance.Back;
        }
    }

    internal sealed class PopupStackNavigation : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();
        Application owner;

        public IReadOnlyList<PopupPage> PopupStack { get { Sync(); return stack.ToList(); } }

        // A new Application (a new phone session) starts with no popups.
        void Sync()
        {
            // The stack is emptied whenever Application.Current changes, so popups left from an
            // earlier Application are dropped; the library's popup stack does not follow the
            // application.
            if (ReferenceEquals(owner, Application.Current)) return;
            stack.Clear();
            owner = Application.Current;
        }

        internal Page Top()
        {
            Sync();
            return stack.Count == 0 ? null : stack[stack.Count - 1];
        }

        internal bool Back()
        {
            var top = Top() as PopupPage;
            if (top == null) return false;
            if (!top.SendBackButtonPressed()) Remove(top, "[popup back] ");
            return true;
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            PopupNavigation.Install();
            Sync();
            if (stack.Contains(page)) throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            stack.Add(page);
            Screen.Print("[popup] " + Screen.Describe(page));
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            Sync();
            if (stack.Count == 0) throw new IndexOutOfRangeException("No Page in PopupStack");
            Remove(stack[stack.Count - 1], "[popup pop] ");
            return Task.CompletedTask;
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            Sync();
            if (!stack.Contains(page)) throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            Remove(page, "[popup remove] ");
            return Task.CompletedTask;
        }

        void Remove(PopupPage page, string label)
        {
            stack.Remove(page);
            Screen.Print(label + Screen.Describe(page) + " -> " + Screen.Describe(Screen.TopPage()));
            page.SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true)
            => PopupNavigation.Instance.PopAsync(animate);

        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.RemovePageAsync(page, animate);
    }
}

// Stand-in for Xamarin.Forms (NavigationPage): a real page stack (push, pop, pop to root, insert, remove), its bar
// colours and the attached HasNavigationBar/HasBackButton/TitleView/BackButtonTitle; the back button pops.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Headless;

namespace Xamarin.Forms
{
    /// <summary>
    /// Xamarin.Forms' NavigationPage raises Pushed, Popped and PoppedToRoot events; this stub has
    /// none of them, so stack changes show only through the CurrentPage property change and the
    /// printed line.
    /// </summary>
    public class NavigationPage : Page, INavigationHost
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage), null);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);
        public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);

        readonly List<Page> stack = new List<Page>();

        public NavigationPage() { }

        public NavigationPage(Page root)
        {
            if (root == null) throw new ArgumentNullException(nameof(root));
            stack.Add(root);
            AddLogicalChild(root);
        }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Page CurrentPage => stack.LastOrDefault();
        public Page RootPage => stack.FirstOrDefault();
        IReadOnlyList<Page> INavigationHost.Stack => stack.ToList();

        internal override IEnumerable<Page> ShownChildren => stack.Count > 0 ? new[] { CurrentPage } : Array.Empty<Page>();

        public Task PushAsync(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (stack.Contains(page)) throw new InvalidOperationException("Page must not already be on the navigation stack");
            stack.Add(page);
            AddLogicalChild(page);
            OnPropertyChanged(nameof(CurrentPage));
            Screen.Print("[push] " + Screen.Describe(page));
            Screen.Refresh();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The animated flag is ignored here and in the other overloads below. The returned task is
        /// already complete, whereas in Xamarin.Forms it finishes when the transition does.
        /// </summary>
        public Task PushAsync(Page page, bool animated) => PushAsync(page);

        public Task<Page> PopAsync()
        {
            if (stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            OnPropertyChanged(nameof(CurrentPage));
            Screen.Print("[pop] " + Screen.Describe(page) + " -> " + Screen.Describe(CurrentPage));
            Screen.Refresh();
            RemoveLogicalChild(page);
            return Task.FromResult(page);
        }

        public Task<Page> PopAsync(bool animated) => PopAsync();

        public Task PopToRootAsync()
        {
            if (stack.Count <= 1) return Task.CompletedTask;
            var removed = stack.Skip(1).ToList();
            stack.RemoveRange(1, stack.Count - 1);
            OnPropertyChanged(nameof(CurrentPage));
            Screen.Print("[pop to root] " + Screen.Describe(CurrentPage));
            Screen.Refresh();
            foreach (var p in removed) RemoveLogicalChild(p);
            return Task.CompletedTask;
        }

        public Task PopToRootAsync(bool animated) => PopToRootAsync();

        void INavigationHost.InsertPageBefore(Page page, Page before)
        {
            int i = stack.IndexOf(before);
            if (i < 0) throw new ArgumentException("before must be in the navigation stack");
            stack.Insert(i, page);
            AddLogicalChild(page);
        }

        // Removing the root page while it is shown throws, as Xamarin.Forms does.
        void INavigationHost.RemovePage(Page page)
        {
            int i = stack.IndexOf(page);
            if (i == 0 && stack.Count == 1) throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
            if (i < 0) return;
            stack.RemoveAt(i);
            if (i == stack.Count)
            {
                OnPropertyChanged(nameof(CurrentPage));
                Screen.Print("[remove] " + Screen.Describe(page) + " -> " + Screen.Describe(CurrentPage));
                Screen.Refresh();
            }
            RemoveLogicalChild(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (stack.Count <= 1) return false;
            PopAsync();
            return true;
        }
    }
}

// Stand-in for Xamarin.Forms (NavigableElement, INavigation): every element's Navigation finds, along its parents, the
// navigation stack it lives in (a NavigationPage or the Shell section) and the application's modal stack, as on Android.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Headless;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    // A navigation stack: NavigationPage and ShellSection.
    internal interface INavigationHost
    {
        IReadOnlyList<Page> Stack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PopToRootAsync();
        void InsertPageBefore(Page page, Page before);
        void RemovePage(Page page);
    }

    public class NavigableElement : Element
    {
        INavigation navigation;
        public INavigation Navigation => navigation ??= new ElementNavigation(this);
    }

    internal sealed class ElementNavigation : INavigation
    {
        readonly Element owner;
        public ElementNavigation(Element owner) { this.owner = owner; }

        internal static INavigationHost FindHost(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                switch (e)
                {
                    case NavigationPage np: return np;
                    case ShellSection section: return section;
                    case ShellContent content: return content.Parent as ShellSection;
                    case Shell shell: return shell.CurrentItem?.CurrentItem;
                    case Application _: return null;
                }
            }
            // Detached (a popup or a page already popped): the stack on screen.
            var main = Application.Current?.MainPage;
            if (element == main || main == null) return null;
            return main is NavigationPage || main is Shell ? FindHost(main) : null;
        }

        INavigationHost Host(string operation)
            => FindHost(owner) ?? throw new InvalidOperationException(operation + " is not supported globally on Android, please use a NavigationPage.");

        static Application App => Application.Current ?? throw new InvalidOperationException("No Application is running");

        public IReadOnlyList<Page> NavigationStack => FindHost(owner)?.Stack ?? (owner is Page p ? new[] { p } : Array.Empty<Page>());
        public IReadOnlyList<Page> ModalStack => App.ModalStack;
        public void InsertPageBefore(Page page, Page before) => Host("InsertPageBefore").InsertPageBefore(page, before);
        public Task<Page> PopAsync() => Host("PopAsync").PopAsync();
        /// <summary>
        /// The animated flag is ignored here and below. Every call behaves as if it were false,
        /// whereas Xamarin.Forms animates the change when it is true.
        /// </summary>
        public Task<Page> PopAsync(bool animated) => PopAsync();
        public Task<Page> PopModalAsync() => App.PopModalAsync();
        public Task<Page> PopModalAsync(bool animated) => PopModalAsync();
        public Task PopToRootAsync() => Host("PopToRootAsync").PopToRootAsync();
        public Task PopToRootAsync(bool animated) => PopToRootAsync();
        public Task PushAsync(Page page) => Host("PushAsync").PushAsync(page);
        public Task PushAsync(Page page, bool animated) => PushAsync(page);
        public Task PushModalAsync(Page page) => App.PushModalAsync(page);
        public Task PushModalAsync(Page page, bool animated) => PushModalAsync(page);
        public void RemovePage(Page page) => FindHost(owner)?.RemovePage(page);
    }
}

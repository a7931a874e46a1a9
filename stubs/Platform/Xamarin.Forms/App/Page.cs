// Stand-in for Xamarin.Forms (Page, ContentPage): title, toolbar items, busy flag, the Appearing/Disappearing cycle,
// the back button and the dialogs, which are printed on the phone's screen and answered from its queue of answers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Xamarin.Forms.Headless;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);

        readonly ObservableCollection<ToolbarItem> toolbarItems = new ObservableCollection<ToolbarItem>();
        bool hasAppeared;

        public Page()
        {
            toolbarItems.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (ToolbarItem t in e.OldItems) RemoveLogicalChild(t);
                if (e.NewItems != null) foreach (ToolbarItem t in e.NewItems) AddLogicalChild(t);
            };
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public IList<ToolbarItem> ToolbarItems => toolbarItems;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        public bool HasAppeared => hasAppeared;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        // Called when the page comes to the top of the screen / leaves it (also by the popup stand-in for its pages).
        public void SendAppearing()
        {
            if (hasAppeared) return;
            hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisappearing()
        {
            if (!hasAppeared) return;
            hasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// In Xamarin.Forms this task completes only when the user dismisses the alert; here it is
        /// complete at once, and the alert is only printed.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Screen.Alert(title, message, null, cancel);
            return Task.CompletedTask;
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => Task.FromResult(Screen.Alert(title, message, accept, cancel));

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
            => Task.FromResult(Screen.ActionSheet(title, cancel, destruction, buttons));

        /// <summary>
        /// The placeholder, keyboard and initialValue arguments are ignored here. Xamarin.Forms
        /// shows the placeholder and pre-fills the entry with initialValue, which is returned if
        /// the user accepts without typing. This stub instead returns the next queued answer, or
        /// null when the queue is empty.
        /// </summary>
        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel",
            string placeholder = null, int maxLength = -1, Keyboard keyboard = default(Keyboard), string initialValue = "")
            => Task.FromResult(Screen.Prompt(title, message, accept, cancel, maxLength));

        internal virtual IEnumerable<Page> ShownChildren => Array.Empty<Page>();
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) =>
            {
                var page = (ContentPage)b;
                if (o is View old) page.RemoveLogicalChild(old);
                if (n is View now) page.AddLogicalChild(now);
            });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }
}

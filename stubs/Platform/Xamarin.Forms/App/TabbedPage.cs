// Stand-in for Xamarin.Forms (MultiPage<T>, TabbedPage): children kept in order, the current tab (the first child
// until another is chosen), tab switches printed and moving OnAppearing/OnDisappearing; bar colours.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Headless;

namespace Xamarin.Forms
{
    /// <summary>
    /// Tracks children and the current tab: the first child added becomes current, removing the
    /// current one selects the new first child, and a switch after the page has appeared is
    /// printed.
    /// </summary>
    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page where T : Page
    {
        readonly ObservableCollection<T> children = new ObservableCollection<T>();
        T currentPage;

        protected MultiPage()
        {
            children.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                    foreach (T p in e.OldItems)
                    {
                        RemoveLogicalChild(p);
                        if (ReferenceEquals(p, currentPage)) CurrentPage = children.Count > 0 ? children[0] : null;
                    }
                if (e.NewItems != null)
                    foreach (T p in e.NewItems)
                    {
                        AddLogicalChild(p);
                        if (currentPage == null) CurrentPage = p;
                    }
            };
        }

        /// <summary>
        /// Children are filled only directly, as this stub has no ItemsSource or ItemTemplate,
        /// which Xamarin.Forms MultiPage uses to build children from data.
        /// </summary>
        public IList<T> Children => children;

        public event EventHandler CurrentPageChanged;

        public T CurrentPage
        {
            get => currentPage;
            set
            {
                if (ReferenceEquals(currentPage, value)) return;
                if (value != null && !children.Contains(value)) throw new ArgumentException("CurrentPage must be one of the Children");
                OnPropertyChanging();
                currentPage = value;
                OnPropertyChanged();
                OnCurrentPageChanged();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
                if (value != null && HasAppeared)
                {
                    Screen.Print("[tab] " + Screen.Describe(this) + ": " + Screen.Describe(value));
                    Screen.Refresh();
                }
            }
        }

        protected virtual void OnCurrentPageChanged() { }

        internal override IEnumerable<Page> ShownChildren => currentPage != null ? new Page[] { currentPage } : Array.Empty<Page>();

        protected override bool OnBackButtonPressed() => currentPage != null && currentPage.SendBackButtonPressed();
    }

    public class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
    }
}

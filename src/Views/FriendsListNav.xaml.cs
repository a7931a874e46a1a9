/*
 * Shows the friends list from the app-wide App._friendslistviewModel in a collection view, loads
 * it when the page first appears, fetches more as the user scrolls near the end, and filters it by
 * name as the search text changes. The constructor binds the page and the list to that shared view
 * model. It also subscribes to two messages that clear the selection and rebind the list.
 * OnAppearing starts a load only when the collection is empty and shows either the list or the
 * not-found label. Clearing the search box calls OnAppearing again to reset that state.
 */
using FFImageLoading.Transformations;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendsListNav : ContentPage
    {
        public FriendsListViewModel _friendslistviewModel;
        public Command LoadFriendsListCommand;
        public CollectionFriendsList singlefriend;
        public Guid friendid;
        public string friendpic;
        public List<Guid> FriendsId1;
        public string listfriendsidstr;

        ObservableCollection<CollectionFriendsList> _selectedFriend;
        /// <summary>
        /// The setter assigns only when the reference differs and raises no change notification.
        /// </summary>
        public ObservableCollection<CollectionFriendsList> SelectedFriend
        {
            get { return _selectedFriend; }
            set
            {
                if (_selectedFriend != value)
                {
                    _selectedFriend = value;
                }
            }
        }

        public FriendsListNav()
        {
            InitializeComponent();
            BindingContext = App._friendslistviewModel;

            friend = new CollectionFriendsList();

            SelectedFriend = new ObservableCollection<CollectionFriendsList>();
            
            CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends;

            LabelNotFound.Text = "Oops! No friends found." + "\n" + "You can search for users by userID in the Search tab.";

            // On tablet, desktop and TV idioms the list and its frame are centred horizontally;
            // phones keep the XAML layout.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                CVFriendsList.HorizontalOptions = LayoutOptions.Center;
                SharpnadoFrame.HorizontalOptions = LayoutOptions.Center;
            }

            // Both subscriptions use this page as subscriber and expect a string sender.
            // ReloadCvFriends always rebinds, while FriendsListChanged rebinds only when the
            // payload is "true".
            MessagingCenter.Subscribe<string>(this, "ReloadCvFriends", (value) =>
            {
                App._friendslistviewModel.SelectedFriendProfile = null;
                CVFriendsList.SelectedItem = null;

                // Nulling ItemsSource first makes the reassignment of the same collection a real
                // change of source for the view.
                CVFriendsList.ItemsSource = null;
                CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends;
            });
            MessagingCenter.Subscribe<string>(this, "FriendsListChanged", (value) =>
            {
                if(value == "true")
                {
                    App._friendslistviewModel.SelectedFriendProfile = null;
                    CVFriendsList.SelectedItem = null;

                    CVFriendsList.ItemsSource = null;
                    CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends;
                }
            });
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ActivIndic.IsVisible = true;
            ActivIndic.IsRunning = true;

            CVFriendsList.IsVisible = true;
            LabelNotFound.IsVisible = false;
            CVFriendsList.SelectedItem = null;

            // The load runs only when nothing is loaded yet, so coming back to the page keeps
            // items already fetched and paged in.
            if (App._friendslistviewModel.AllFriends.Count == 0)
            {
                await App._friendslistviewModel.ExecuteLoadFriendsListCommand();

                if (App._friendslistviewModel.AllFriends != null)
                {
                    if (App._friendslistviewModel.AllFriends.Count > 0)
                    {
                        CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends;
                    }
                    else
                    {
                        LabelNotFound.IsVisible = true;
                        CVFriendsList.IsVisible = false;
                    }
                }
                else
                {
                    LabelNotFound.IsVisible = true;
                    CVFriendsList.IsVisible = false;
                }
            }

            // This handler is attached again on every call of OnAppearing.
            CVFriendsList.ItemAppearing += async delegate (object sender, ItemVisibilityEventArgs e)
            {
                if (App._friendslistviewModel.AllFriends.Count == 0)
                {
                    return;
                }
                // Paging triggers when the fifth-from-last item appears, compared by reference.
                // For example, with 20 friends loaded, showing the item at index 15 requests more.
                // Lists under 5 items never page.
                if (App._friendslistviewModel.AllFriends.Count >= 5 && e.Item as CollectionFriendsList == App._friendslistviewModel.AllFriends[App._friendslistviewModel.AllFriends.Count - 5])
                {
                    await App._friendslistviewModel.ExecuteLoadMoreFriendsListCommand();
                }
            };
            ActivIndic.IsVisible = false;
            ActivIndic.IsRunning = false;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void EntSearch_Changed(object sender, TextChangedEventArgs e)
        {
            ActivIndic.IsVisible = true;
            ActivIndic.IsRunning = true;
            LabelNotFound.IsVisible = false;
            CVFriendsList.IsVisible = true;

            // The match is a case-insensitive substring test, done by lowering both sides. The
            // filter is a deferred query and is evaluated again for the count below.
            CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends.Where(u => u.Friendname.ToLower().Contains(EntSearch.Text.ToLower()));

            if (App._friendslistviewModel.AllFriends.Where(u => u.Friendname.ToLower().Contains(EntSearch.Text.ToLower())).Count() == 0)
            {
                LabelNotFound.IsVisible = true;
                CVFriendsList.IsVisible = false;
            }

            ActivIndic.IsVisible = false;
            ActivIndic.IsRunning = false;

            // Null or empty text restores the normal state through OnAppearing. Empty text already
            // matches every name, so the list shows all friends.
            if (EntSearch.Text == null)
            {
                OnAppearing();
            }
            if (EntSearch.Text == string.Empty)
            {
                OnAppearing();
            }
        }
        public ViewCell lastcell;
        public CollectionFriendsList friend;
        /// <summary>
        /// Remembers the last tapped cell in lastcell and clears its background before handling the
        /// new cell. A cell whose View is null is not recorded.
        /// </summary>
        public void SetTappedColor(object sender, EventArgs e)
        {
            if (lastcell != null)
            {
                lastcell.View.BackgroundColor = Color.Transparent;
            }
            var vc = (ViewCell)sender;
            if (vc.View != null)
            {
                vc.View.BackgroundColor = Color.Transparent;
                lastcell = vc;
            }
        }
    }
}

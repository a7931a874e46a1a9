/*
 * Shows the members from the page's ItemDetailViewModel in the CvMembers collection view, leaving
 * out the signed-in user. The constructor reads that user's id from stored preferences and uses
 * Guid.Empty as the signed-out marker, which GuestTapped checks before opening a member's profile.
 * A "StopLoadingIntUsers" message turns off incremental loading, and the flag button offers the
 * shown members' names in action sheets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

using Xamarin.Essentials;
using FenleRen.Models;
using FenleRen.ViewModels;


namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntUsersGrid : ContentPage
    {
        public ImageSource _eventPicSource;
        public string _name;
        public List<PublicGroupMembers> _listIntUsers;
        public Guid userId;
        private List<PublicGroupMembers> _selectedUser;

        public ImageSource EventPicSource
        {
            get { return _eventPicSource; }
            set { _eventPicSource = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public List<PublicGroupMembers> ListIntUsers { get; set; }

        public List<PublicGroupMembers> SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                if (_selectedUser != value)
                {
                    _selectedUser = value;
                }
            }
        }

        public IntUsersGrid()
        {
            InitializeComponent();
            SelectedUser = new List<PublicGroupMembers>();
            _selectedUser = new List<PublicGroupMembers>();
            ListIntUsers = new List<PublicGroupMembers>();

            try
            {
                // With no stored id, the default empty string makes Guid.Parse throw, so the catch
                // leaves userId as Guid.Empty.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            // Larger screens get a centred, inset list rather than the full-width phone layout.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                CvMembers.HorizontalOptions = LayoutOptions.Center;
                CvMembers.Margin = new Thickness(100, 50, 100, 50);
            }

            MessagingCenter.Subscribe<string>(this, "StopLoadingIntUsers", (value) =>
            {
                // Clearing the threshold command means scrolling near the end no longer asks for
                // more members.
                CvMembers.RemainingItemsThresholdReachedCommand = null;
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            CvMembers.SelectedItem = null;
            // The BindingContext must already be an ItemDetailViewModel, or this cast throws.
            ItemDetailViewModel _vm = (ItemDetailViewModel)BindingContext;
            await _vm.ExecuteLoadMoreIntUsersCommand();
            // Where is lazy, so the view re-reads _vm.ListIntUsers each time it enumerates its
            // items, with the current user filtered out every time.
            CvMembers.ItemsSource = _vm.ListIntUsers.Where(u => u.memberId != userId);
        }

        public void ClearSelection()
        {
            SelectedUser.Clear();
            CvMembers.ClearValue(SelectableItemsView.SelectedItemProperty);
        }

        public async void GuestTapped(object s, SelectionChangedEventArgs e)
        {
            if (userId != Guid.Empty)
            {
                if (e.CurrentSelection == null)
                {
                    return;
                }

                // Only the first selected item is used; a selection with no member items does
                // nothing.
                PublicGroupMembers member = e.CurrentSelection.Cast<PublicGroupMembers>().FirstOrDefault();
                if (member != null)
                {
                    Guid guestid = member.memberId;
                    string guestpic = member.memberPic;
                    // Takes a snapshot of the currently shown members as a list.
                    ListIntUsers = CvMembers.ItemsSource.Cast<PublicGroupMembers>().ToList();

                    // The profile page is pushed only when loading that member's profile returns
                    // true.
                    if (await App._friendprofileviewModel.LoadUserProfile(guestid))
                    {
                        ProfilePageUserGroup taggedprofile = new ProfilePageUserGroup(guestpic, guestid, new List<PublicGroupMembers>(), Guid.Empty);
                        await Navigation.PushAsync(taggedprofile);
                    }
                }
            }
            else
            {
                await DisplayAlert("Oops!", "Please sign up or login to see other user profiles", "Go back");
            }
        }

        public async void FlagUser_Clicked(object s, EventArgs e)
        {
            // The action sheet's buttons are the shown members' names, and its result is the
            // chosen name string.
            ListIntUsers = CvMembers.ItemsSource.Cast<PublicGroupMembers>().ToList();
            string flaggedname = await DisplayActionSheet("Select the user you want to flag:", "Cancel", null, ListIntUsers.Select(u => u.memberName).ToArray());
            if (flaggedname == "Cancel")
            {
                return;
            }

            await DisplayActionSheet("Are you sure you wish to flag " + flaggedname + "?", "Cancel", null, "Confirm");
        }
    }
}

/*
 * Shows a popup listing either invited friends or interested people, picked by the
 * "OwnerFriendsGuests" setting, with both lists read from the app property
 * "InvitedFriendsCollection". Picking a friend stores its id in the friendid field and in the
 * "ReplaceOwnerBy" app property. The back button then broadcasts that id under "PopUpFriendsInt"
 * and closes the popup.
 */
using FenleRen.Models;
using Plugin.Media;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpOwnerFriendsGuests : Rg.Plugins.Popup.Pages.PopupPage
    {
        ObservableCollection<FriendInfoClass> _selectedFriend;
        public ObservableCollection<FriendInfoClass> SelectedFriend
        {
            get { return _selectedFriend; }
            set { if (_selectedFriend != value) { _selectedFriend = value; } }
        }
        public ObservableCollection<FriendInfoClass> invited_friends;
        public ObservableCollection<InterestedPeopleClass> interested_people;

        public Guid friendid;
        public List<FriendInfoClass> friend = new List<FriendInfoClass>();

        public PopUpOwnerFriendsGuests()
        {
            InitializeComponent();
            //-------> Role: 1; The CollectionView is centered horizontally;
            if (Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.TV)
            {
                CVFriendsList.HorizontalOptions = LayoutOptions.Center;
            }
            SelectedFriend = new ObservableCollection<FriendInfoClass>();
            // Setting "SeeFriends" hides the guests row and binds the friends list. If the setting
            // matches neither value or the property is absent, no list gets a source and both rows
            // stay visible.
            if ((Plugin.Settings.CrossSettings.Current.GetValueOrDefault("OwnerFriendsGuests", string.Empty) == "SeeFriends") & Application.Current.Properties.ContainsKey("InvitedFriendsCollection"))
            {
                RowGuests.Height = 0;
                // The as cast leaves the field null if the stored object is not a FriendInfoClass
                // collection.
                invited_friends = Application.Current.Properties["InvitedFriendsCollection"] as ObservableCollection<FriendInfoClass>;
                CVFriendsList.ItemsSource = invited_friends;
            }
            if ((Plugin.Settings.CrossSettings.Current.GetValueOrDefault("OwnerFriendsGuests", string.Empty) == "SeeGuests") & Application.Current.Properties.ContainsKey("InvitedFriendsCollection"))
            {
                RowFriends.Height = 0;
                // This reads the same property key as the friends branch, cast to the
                // interested-people type instead.
                interested_people = Application.Current.Properties["InvitedFriendsCollection"] as ObservableCollection<InterestedPeopleClass>;
                CVGuestsList.ItemsSource = interested_people;
            }

        }


        void SelectionFriendChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection == null)
                return;
            var items = e.CurrentSelection;
            // Cast throws if any selected item is not a FriendInfoClass.
            friend = items.Cast<FriendInfoClass>().ToList();
            if (friend != null && friend.Count > 0)
            {
                // Only the first selected item counts, so with two selected the second is ignored.
                friendid = friend[0].friendid;
                Application.Current.Properties["ReplaceOwnerBy"] = friendid;
            }
        }



        private async void btnGoBack_clicked(object sender, EventArgs e)
        {
            // If no friend was ever selected, friendid still holds its default value when it is
            // sent.
            MessagingCenter.Send<FriendInfoClass>(new FriendInfoClass() { friendid = friendid }, "PopUpFriendsInt");
            try { await Navigation.PopPopupAsync(true); } catch { /* Requries try catch, otherwise the app will crash */ }
        }

    }
}

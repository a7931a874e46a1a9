/*
 * Shows the details of one event, public or private depending on the stored "PublicPrivate"
 * setting. On each appearance it asks the shared view model to load the event if it is not already
 * loaded, then copies the loaded values into the named controls and hides rows and sections for
 * that mode or for empty lists. Inviting friends opens a friend list page. When that page
 * disappears, selections stored in Application.Current.Properties are merged into the view model's
 * ListFriends, leaving out the event owner and duplicates. The other handlers report the event by
 * email, open the owner's profile, or open a grid of interested users that uses the same view
 * model.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using FenleRen.ViewModels;
using FenleRen.Models;
using System.Linq;
using Rg.Plugins.Popup.Extensions;

namespace FenleRen.Views
{
    public partial class ItemDetailPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and used by every handler, so loaded event data and
        /// ListFriends persist while this page instance lives, including across repeated
        /// OnAppearing calls.
        /// </summary>
        public ItemDetailViewModel _itemdetailviewModel;

        public Dictionary<Guid, CollectionFriendsList> FriendDict1 = new Dictionary<Guid, CollectionFriendsList>();
        public Dictionary<Guid, CollectionFriendsList> FriendDict2 = new Dictionary<Guid, CollectionFriendsList>();
        public Dictionary<Guid, CollectionFriendsList> FriendDict1Glyph = new Dictionary<Guid, CollectionFriendsList>();
        public Dictionary<Guid, CollectionFriendsList> FriendDict2Glyph = new Dictionary<Guid, CollectionFriendsList>();

        /// <summary>
        /// Guid.Empty here means no stored user id or one that could not be parsed. That case hides
        /// the friends row and the invite controls.
        /// </summary>
        public Guid userId;

        public ItemDetailPage()
        {
            InitializeComponent();

            // Uses the non-short-circuit '|', so all three idiom comparisons are evaluated; any of
            // them centers the description frame.
            if (Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.TV)
            {
                FrameDescription.HorizontalOptions = LayoutOptions.Center;
            }

            _itemdetailviewModel = new ItemDetailViewModel();

            try
            {
                // Guid.Parse throws on the empty default or on malformed text, and the catch maps
                // both to Guid.Empty.
                userId = Guid.Parse(Xamarin.Essentials.Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            if (userId == Guid.Empty)
            {
                // A zero-height grid row collapses the friends section.
                RowFriends.Height = new GridLength(0);
            }
        }

        /// <summary>
        /// Async void override: code after each await runs once the load completes, after the page
        /// has already started appearing. A mode value other than "Public" or "Private" leaves the
        /// controls unpopulated.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            _itemdetailviewModel.OnAppearing();

            if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Public")
            {
                InviteFriends.IsVisible = true;
                InviteFriends.IsEnabled = true;
                InviteFriendsButton.IsVisible = true;
                InviteFriendsButton.IsEnabled = true;

                // Public events show no name, age, size or gender rows, so those rows are
                // collapsed to zero height.
                RowName.Height = new GridLength(0);
                RowAgeRange.Height = new GridLength(0);
                RowSizeRange.Height = new GridLength(0);
                RowGenderList.Height = new GridLength(0);

                // After this line InviteFriends is hidden in public mode even though it was shown
                // just above; the button stays visible unless userId is empty.
                InviteFriends.IsVisible = false;
                SharpnadoFrameCv.IsVisible = false;
                OwnerPic.IsVisible = false;

                if (userId == Guid.Empty)
                {
                    InviteFriends.IsVisible = false;
                    InviteFriends.IsEnabled = false;
                    InviteFriendsButton.IsEnabled = false;
                    InviteFriendsButton.IsVisible = false;
                }

                // Loads only when the view model reports no loaded event, so returning from a
                // pushed page does not reload.
                if (!_itemdetailviewModel.CheckEventLoaded())
                {
                    await _itemdetailviewModel.LoadPublicEventId();
                }

                // A stored ResponseCode of "Login again" shows the login popup. The method
                // continues filling in the page after the popup is pushed and does not wait for a
                // login.
                if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin());
                }

                // Set after loading so bindings resolve against the loaded values.
                BindingContext = _itemdetailviewModel;

                EventPic.Source = _itemdetailviewModel.EventPicSource;

                PublicEventTitle.Text = _itemdetailviewModel.Name;
                EventDay.Text = _itemdetailviewModel.day;
                EventTime.Text = _itemdetailviewModel.time;
                EventAddress.Text = _itemdetailviewModel.address;
                // For example, city "Austin" and state "TX" give "Austin, TX".
                EventCityState.Text = _itemdetailviewModel.city + ", " + _itemdetailviewModel.state;
                EventDescription.Text = _itemdetailviewModel.description;
                EventPrice.Text = "$" + _itemdetailviewModel.price.ToString();

                // With no friends, the message is shown and the picture strip is hidden instead of
                // being bound to an empty list.
                if (_itemdetailviewModel.ListFriends.Count > 0)
                {
                    CvFriendsPic.ItemsSource = _itemdetailviewModel.ListFriends;
                    EventNoFriends.IsVisible = false;
                }
                else
                {
                    EventNoFriends.IsVisible = true;
                    EventNoFriends.Text = "None of your friends have signaled their interest to this event yet.";
                    ScrollFriendsPic.IsVisible = false;                   
                }

                if (_itemdetailviewModel.ListIntUsers.Count > 0)
                {
                    CvIntUsersPic.ItemsSource = _itemdetailviewModel.ListIntUsers;
                    EventNoUsers.IsVisible = false;
                }
                else
                {
                    ScrollUsersPic.IsVisible = false;
                    // Setting the height request to zero as well as hiding the view keeps it from
                    // taking space.
                    ScrollUsersPic.HeightRequest = 0;
                    EventNoUsers.IsVisible = true;
                }
            }
            else if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Private")
            {
                if (!_itemdetailviewModel.CheckEventLoaded())
                {
                    await _itemdetailviewModel.LoadPrivateEventId();
                }

                if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin());
                }

                if (_itemdetailviewModel.Id == Guid.Empty)  //event not loaded: deleted by its host, or login needed
                {
                    return;
                }

                BindingContext = _itemdetailviewModel;

                EventPic.Source = _itemdetailviewModel.EventPicSource;

                OwnerPic.Source = _itemdetailviewModel.OwnerPicSource;

                PrivateEventTitle.Text = _itemdetailviewModel.Name;
                // Upper-cases only the first character, for example "alex" becomes "Hosted by
                // Alex".
                PrivateEventOwner.Text = "Hosted by " + char.ToUpper(_itemdetailviewModel.OwnerName[0]) + _itemdetailviewModel.OwnerName.Substring(1);
                EventDay.Text = _itemdetailviewModel.day;
                EventTime.Text = _itemdetailviewModel.time;
                EventAddress.Text = _itemdetailviewModel.address;
                EventCityState.Text = _itemdetailviewModel.city + ", " + _itemdetailviewModel.state;
                EventDescription.Text = _itemdetailviewModel.description;
                EventPrice.Text = "$" + _itemdetailviewModel.price.ToString();

                MaxAge.Text = _itemdetailviewModel.agemax.ToString();
                MinAge.Text = _itemdetailviewModel.agemin.ToString();

                MaxSize.Text = _itemdetailviewModel.groupmax.ToString();
                MinSize.Text = _itemdetailviewModel.groupmin.ToString();

                EventGenderList.Text = _itemdetailviewModel.genderlist;

                // Unlike the public branch, both lists are bound unconditionally here; the empty
                // interested-users case is handled below.
                CvFriendsPic.ItemsSource = _itemdetailviewModel.ListFriends;
                CvIntUsersPic.ItemsSource = _itemdetailviewModel.ListIntUsers;

                // Persists the group maximum as a string under "eventmaxsize".
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("eventmaxsize", _itemdetailviewModel.groupmax.ToString());

                // A groupallowed value of 0 hides and disables both invite controls; any other
                // value shows them.
                if (_itemdetailviewModel.groupallowed == 0)
                {
                    InviteFriends.IsVisible = false;
                    InviteFriends.IsEnabled = false;
                    InviteFriendsButton.IsVisible = false;
                    InviteFriendsButton.IsEnabled = false;
                }
                else
                {
                    InviteFriends.IsVisible = true;
                    InviteFriends.IsEnabled = true;
                    InviteFriendsButton.IsVisible = true;
                    InviteFriendsButton.IsEnabled = true;
                }

                if (_itemdetailviewModel.ListIntUsers.Count > 0)
                {
                    CvIntUsersPic.ItemsSource = _itemdetailviewModel.ListIntUsers;
                    EventNoUsers.IsVisible = false;
                }
                else
                {
                    ScrollUsersPic.IsVisible = false;
                    ScrollUsersPic.HeightRequest = 0;
                    EventNoUsers.IsVisible = true;
                }

                EventGenderList.Text = _itemdetailviewModel.genderlist;
            }

        }

        /// <summary>
        /// Reporting requires a loaded event id. Each option opens an email draft to the contact
        /// address with subject "Ticket &lt;id&gt;: ..." and an empty body. Cancel, or dismissing
        /// the sheet, matches no option and sends nothing.
        /// </summary>
        private async void FlagEvent_Clicked(object sender, EventArgs e)
        {
            if (_itemdetailviewModel.Id != Guid.Empty)
            {
                string action = await DisplayActionSheet("What do you want to report:", "Cancel", null, "Event picture", "Event description", "This event is offensive");

                if (action == "Event picture")
                {
                    await Xamarin.Essentials.Email.ComposeAsync("Ticket " + _itemdetailviewModel.Id.ToString() + ": FlagEventPicture", string.Empty, new string[] { AppSettings.InfoCallevioContact });
                }

                if (action == "Event description")
                {
                    await Xamarin.Essentials.Email.ComposeAsync("Ticket " + _itemdetailviewModel.Id.ToString() + ": Flag EventDescription", string.Empty, new string[] { AppSettings.InfoCallevioContact });
                }

                if (action == "This event is offensive")
                {
                    await Xamarin.Essentials.Email.ComposeAsync("Ticket " + _itemdetailviewModel.Id.ToString() + ": FlagEvent", string.Empty, new string[] { AppSettings.InfoCallevioContact });
                }

            }
            else
            {
                await DisplayAlert("Oops!", "Something went wrong", "Go back");
            }
        }

        private async void InviteFriendsClicked(object sender, EventArgs e)
        {
            PopUpPageFriendsList2 PopUpPageFriendsList2 = new PopUpPageFriendsList2();
            // Subscribed before the push so the merge runs when the user leaves the friend list
            // page.
            PopUpPageFriendsList2.Disappearing += (sender2, e2) =>
            {
                ChangeCvFriendsPic();
            };
            await Navigation.PushAsync(PopUpPageFriendsList2);
        }

        /// <summary>
        /// Rebuilds the invited-friends display from the dictionaries the friend list page left in
        /// application properties, keyed by friend id. If either key exists, entries from both
        /// sources are appended to ListFriends, skipping the owner's key. Duplicates are then
        /// collapsed and the label and icon switch to the "change" state.
        /// </summary>
        private async void ChangeCvFriendsPic()
        {
            // Only one key needs to exist. Indexing an absent key throws, and so does iterating a
            // value that is not the expected dictionary type, since 'as' yields null. The empty
            // catches skip that source, so each source is read independently.
            if (Application.Current.Properties.ContainsKey("FriendListDict") | Application.Current.Properties.ContainsKey("FriendDict"))
            {
                try
                {
                    foreach (var item in (Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>)
                        .Where(u => u.Key != _itemdetailviewModel.ownerId))
                        {
                        _itemdetailviewModel.ListFriends.Add(new FriendInfoClass { friendid = item.Value.Friendid, friendname = item.Value.Friendname, friendpic = item.Value.FriendPic });
                    }
                }
                catch { }

                try
                {
                    foreach (var item in (Application.Current.Properties["FriendDict"] as Dictionary<Guid, CollectionFriendsList>)
                        .Where(u => u.Key != _itemdetailviewModel.ownerId))
                    {
                        _itemdetailviewModel.ListFriends.Add(new FriendInfoClass { friendid = item.Value.Friendid, friendname = item.Value.Friendname, friendpic = item.Value.FriendPic });
                    }
                }
                catch { }             

                // The loops filter by dictionary key, but ListFriends may already hold the owner
                // from earlier contents. Only the first matching entry is removed.
                if (_itemdetailviewModel.ListFriends.Where(u => u.friendid == _itemdetailviewModel.ownerId).Any())
                {
                    await DisplayAlert("Warning!", "The event owner will be removed from your friend group", "Go back");
                    _itemdetailviewModel.ListFriends.Remove(_itemdetailviewModel.ListFriends.Where(u => u.friendid == _itemdetailviewModel.ownerId).First());
                }

                EventNoFriends.Text = string.Empty;
                EventNoFriends.IsVisible = false;
                // Keeps the first entry per friendid and replaces the collection instance. For
                // example, ids A, B, A become A, B.
                _itemdetailviewModel.ListFriends = new System.Collections.ObjectModel.ObservableCollection<FriendInfoClass>(_itemdetailviewModel.ListFriends.GroupBy(u => u.friendid).Select(u => u.First()));
                CvFriendsPic.IsVisible = true;
                CvFriendsPic.ItemsSource = _itemdetailviewModel.ListFriends.Distinct();
                ScrollFriendsPic.IsVisible = true;

                // The label and glyph signal that a friend group now exists.
                LblInviteFriends.Text = "Change friends";
                InviteFriendsButtonSource.Glyph = "\uF4FF";
            }
            else
            {
                // Neither key exists, so the section returns to its empty state with no bound
                // items.
                EventNoFriends.IsVisible = true;
                EventNoFriends.Text = "None of your friends have signaled their interest to this event yet.";
                CvFriendsPic.ItemsSource = null;
                ScrollFriendsPic.IsVisible = false;

                LblInviteFriends.Text = "Invite friends";
                InviteFriendsButtonSource.Glyph = "\uF234";
            }
        }

        /// <summary>
        /// Does nothing when the owner id is empty or when the app-level profile view model reports
        /// a failed load. Otherwise it pushes the profile page with the owner's picture URL, an
        /// empty member list and Guid.Empty.
        /// </summary>
        public async void OpenOwnerProfile(object sender, EventArgs e)
        {
            if (_itemdetailviewModel.OwnerId != Guid.Empty)
            {
                bool profileload = await App._friendprofileviewModel.LoadUserProfile(_itemdetailviewModel.OwnerId);

                if (profileload == true)
                {
                    ProfilePageUserGroup profilePageUserGroup = new ProfilePageUserGroup(
                        _itemdetailviewModel.OwnerPicURL,
                        _itemdetailviewModel.OwnerId,
                        new List<PublicGroupMembers>(),
                        Guid.Empty);
             
                    await Navigation.PushAsync(profilePageUserGroup);
                }
            }
        }

        public async void IntListTapped(object sender, EventArgs e)
        {
            // The grid is pushed only when there is at least one interested user. It shares this
            // view model as its binding context, so it shows the same loaded list.
            if (_itemdetailviewModel.ListIntUsers.ToList().Count() > 0)
            {
                var intUsersGrid = new IntUsersGrid();
                intUsersGrid.BindingContext = _itemdetailviewModel;
                await Navigation.PushAsync(intUsersGrid);
            }
        }
    }
}

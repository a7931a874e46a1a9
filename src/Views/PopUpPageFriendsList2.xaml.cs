/*
 * Lets the user pick active friends from the app-wide friends view model, restores an earlier pick
 * from Application.Current.Properties, and stores the new pick back there when the button is
 * pressed. The constructor fills the collection view and reselects saved friends.
 * SelectionChangedEvent rebuilds FriendListDict, FriendsNameList and listfriendsidstr from the
 * current selection. When the "BrowseToEvent" setting holds a Guid, it asks APIService about each
 * friend and unselects friends reported as already interested. Button_Clicked saves or clears the
 * dictionary and removes the page, while search text and a "ReloadCvFriends" message refresh the
 * listed items.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageFriendsList2 : ContentPage
    {
        public FriendsListViewModel _friendslistviewModel;
        public Command LoadFriendsListCommand;
        public CollectionFriendsList singlefriend;

        public List<Guid> listfriendsid;
        public List<Guid> FriendsId1;

        public string listfriendsidstr;

        private ObservableCollection<CollectionFriendsList> _selectedFriend;

        public ObservableCollection<CollectionFriendsList> SelectedFriend
        {
            get
            {
                return _selectedFriend;
            }
            set
            {
                if (_selectedFriend != value)
                {
                    _selectedFriend = value;
                }


            }
        }
        public List<string> RemoveFriendsName = new List<string>();
        public List<string> FriendsNameList = new List<string>();
        public List<CollectionFriendsList> friend = new List<CollectionFriendsList>();
        /// <summary>
        /// Maps each Friendid to a copy holding only id, name and picture fields; Button_Clicked
        /// saves it under the "FriendListDict" key.
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendListDict = new Dictionary<Guid, CollectionFriendsList>();
        public PopUpPageFriendsList2()
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            // Only friends whose FriendStatus is "Active" are listed; Where is deferred, so
            // AllFriends is filtered when the view enumerates it.
            CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends.Where(u => u.FriendStatus == "Active");
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                CVFriendsList.HorizontalOptions = LayoutOptions.Center;
            }
            BindingContext = App._friendslistviewModel;
            SelectedFriend = new ObservableCollection<CollectionFriendsList>();

            // Saved entries are matched by Friendid to the objects now in AllFriends, so the
            // selection holds the same instances the view displays.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("FriendListDict"))
            {
                var SaveDict = Xamarin.Forms.Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>;
                // This is the same dictionary instance as the stored one, so clearing
                // FriendListDict later also empties the saved entry.
                FriendListDict = SaveDict;
                foreach (var entry in SaveDict)
                {
                    var sameFriendFromBackend = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == entry.Value.Friendid);
                    var index = App._friendslistviewModel.AllFriends.IndexOf(sameFriendFromBackend.FirstOrDefault());
                    // A saved friend no longer in AllFriends gives FirstOrDefault null, IndexOf
                    // -1, and is skipped.
                    if (index < 0)
                        continue;
                    SelectedFriend.Add(App._friendslistviewModel.AllFriends[index]);
                }
                CVFriendsList.SelectedItems = SelectedFriend.Cast<object>().ToList();
                CVFriendsList.SetBinding(SelectableItemsView.SelectedItemsProperty, "SelectedFriend");
            }


            // Rebuilds the active-only list whenever a "ReloadCvFriends" string message is sent;
            // the sent value is ignored.
            MessagingCenter.Subscribe<string>(this, "ReloadCvFriends", (value) =>
            {
                CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends.Where(u => u.FriendStatus == "Active");
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
        }

        async void SelectionChangedEvent(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection is null)
                return;

            var currentSeletion = e.CurrentSelection;
            friend = currentSeletion.Cast<CollectionFriendsList>().ToList();
            if (friend != null)
            {
                // This local list hides the field of the same name; only its joined text reaches
                // listfriendsidstr.
                List<Guid> listfriendsid = new List<Guid>();
                List<CollectionFriendsList> listremove = new List<CollectionFriendsList>();
                listfriendsid.Clear();
                if (FriendListDict != null)
                {
                    // The dictionary is rebuilt on every change so it mirrors the current
                    // selection, while FriendsNameList is not cleared and keeps appending names.
                    FriendListDict.Clear();
                }
                bool removefriends = false;
                bool response = false;
                Guid eventId = Guid.Empty;
                try
                {
                    // Parse throws on an empty or malformed setting; the empty catch leaves
                    // eventId as Guid.Empty, which selects the no-event branch.
                    eventId = Guid.Parse(CrossSettings.Current.GetValueOrDefault("BrowseToEvent", string.Empty));
                }
                catch { }
                if (eventId == Guid.Empty)
                {
                    // Without an event every selected friend is accepted; Dictionary.Add throws on
                    // a repeated Friendid, and the catch keeps the first entry.
                    foreach (var item in friend)
                    {
                        try
                        {
                            listfriendsid.Add(item.Friendid);
                        }
                        catch { }
                        try
                        {
                            FriendsNameList.Add(item.Friendname);
                        }
                        catch { }
                        try
                        {
                            FriendListDict.Add(item.Friendid, new CollectionFriendsList() { Friendid = item.Friendid, Friendname = item.Friendname, FriendPicURL = item.FriendPicURL, FriendPicSource = item.FriendPicSource });
                        }
                        catch { }
                    }
                }
                else
                {
                    foreach (var item in friend)
                    {
                        // A friend missing from AllFriends gets an alert and is queued for
                        // removal, but still goes through the interest check below.
                        if (!App._friendslistviewModel.AllFriends.Where(u => u.Friendid == item.Friendid).Any())
                        {
                            await DisplayAlert("Error", "You can only invite friends to events", "Go back");
                            listremove.Add(item);
                        }
                        Guid fromUserId = item.Friendid;
                        // The "PublicPrivate" setting picks which check runs; with neither value
                        // no call is made and response keeps its prior value, false for the first
                        // friend.
                        if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Public")
                        {
                            response = await APIService.CheckPublicInterest(fromUserId, eventId);
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Private")
                        {
                            response = await APIService.CheckPrivateInterest(fromUserId, eventId);
                        }
                        // A friend already interested in the event is alerted, queued for removal
                        // and left out of the ids, names and dictionary.
                        if (response)
                        {
                            removefriends = true;
                            await DisplayAlert("Oops!", item.Friendname + " already signaled their interest to this event", "Go back");
                            listremove.Add(item);
                            continue;
                        }
                        else
                        {
                            try
                            {
                                listfriendsid.Add(item.Friendid);
                            }
                            catch { }
                            try
                            {
                                 FriendsNameList.Add(item.Friendname);
                            }
                            catch { }
                            try
                            {
                                FriendListDict.Add(item.Friendid, new CollectionFriendsList() { Friendid = item.Friendid, Friendname = item.Friendname, FriendPicURL = item.FriendPicURL, FriendPicSource= item.FriendPicSource });
                            }
                            catch { }
                        }
                    }
                    // Only an interest hit sets removefriends, so the view's selection is reset to
                    // the remaining friends just in that case.
                    if (removefriends == true)
                    {
                        friend = friend.Except(listremove).ToList();
                        CVFriendsList.SelectedItems = friend.Cast<object>().ToList();
                    }
                }
                // Repeated ids appear once, for example ids a, b, a give "a,b".
                listfriendsidstr = String.Join(",", listfriendsid.Distinct());
            }
        }

        private void EntSearch_Changed(object sender, TextChangedEventArgs e)
        {
            // Lowercasing both sides makes the match case-insensitive, so "an" finds "Anna".
            CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends.Where(u => u.FriendStatus == "Active" && u.Friendname.ToLower().Contains(EntSearch.Text.ToLower()));
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // An empty pick removes the key, so the next page opens with nothing preselected.
            if (FriendListDict.Count != 0)
            {
                Xamarin.Forms.Application.Current.Properties["FriendListDict"] = FriendListDict;
            }
            else
            {
                Xamarin.Forms.Application.Current.Properties.Remove("FriendListDict");
            }
            // The page is taken out of the navigation stack directly instead of being popped.
            Navigation.RemovePage(this);
        }
    }
}

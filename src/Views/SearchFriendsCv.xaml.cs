/*
 * Popup page that looks up a person by the ID typed into FriendUniqueID, checks whether they have
 * already signaled interest in the event stored under the BrowseToEvent setting, and adds accepted
 * people to the list shown in CVSearchFriends. Two collections hold the picks: _selectedFriendList
 * feeds the view, and FriendDict, keyed by friend id, is saved in Application.Current.Properties
 * under "FriendDict". The constructor of a later instance reads that key back into its list.
 * Tapping an entry removes it from both collections, and OnDisappearing writes the dictionary
 * back, or deletes the key when the dictionary is empty.
 */
using FFImageLoading.Transformations;
using FenleRen.Models;
using FenleRen.Services;
using Plugin.Settings;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchFriendsCv : PopupPage
    {
        public CollectionFriendsList friend;
        public List<Guid> FriendsIdList = new List<Guid>();
        public List<string> FriendsName = new List<string>();
        public List<string> FriendsPic = new List<string>();
        public List<Guid> listfriendsid;
        public string listfriendsidstr;
        public ObservableCollection<CollectionFriendsList> SelectedFriend;

        /// <summary>
        /// Displayed picks, in the order they were added; RemoveFriend_Clicked relies on its
        /// positions matching the tapped item index.
        /// </summary>
        public ObservableCollection<CollectionFriendsList> _selectedFriendList { get; set; } =
            new ObservableCollection<CollectionFriendsList>();

        public List<string> RemoveFriendsName = new List<string>();
        /// <summary>
        /// Friend id to entry map that is shared across page instances through
        /// Application.Current.Properties; because ids are keys, adding the same id again
        /// overwrites the entry instead of duplicating it.
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendDict = new Dictionary<Guid, CollectionFriendsList>();

        public SearchFriendsCv()
        {
            InitializeComponent();
            // The page binds to itself, so the XAML reads IsBusy and the public collections from
            // this instance.
            BindingContext = this;
            IsBusy = false;

            // Desktop, tablet and TV layouts center the friends grid; phones keep the layout's
            // default alignment.
            if (Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.TV)
                GridFriends.HorizontalOptions = LayoutOptions.Center;

            _selectedFriendList = new ObservableCollection<CollectionFriendsList>();

            // Only the displayed list is restored from the saved dictionary; this instance's
            // FriendDict still starts empty.
            if (Application.Current.Properties.ContainsKey("FriendDict"))
            {
                foreach (var f in Application.Current.Properties["FriendDict"] as Dictionary<Guid, CollectionFriendsList>)
                    _selectedFriendList.Add(f.Value);
                _selectedFriendList.Distinct();
                IsBusy = false;
            }
        }

        private async void FindFriendAPI(object sender, EventArgs e)
        {
            FriendWarning.Text = "";
            IsBusy = true;
            var uniqueid = FriendUniqueID.Text;
            var responsecheck = false;
            var UserID = Guid.Empty;

            // The limit is checked once, against the list size before the search, so a search that
            // returns several matches adds all of them.
            if (_selectedFriendList.Count < 10)
            {
                try
                {
                    // If no user_id is stored, the empty default makes Guid.Parse throw, and the
                    // search still runs with Guid.Empty.
                    UserID = Guid.Parse(Preferences.Get("user_id", string.Empty));
                }
                catch
                {
                    UserID = Guid.Empty;
                }

                if (uniqueid != null)
                {
                    var response = await APIService.FindFriend(UserID, uniqueid);

                    // The API call records its outcome in the ResponseCode setting, which is read
                    // here to decide whether to show the login popup before the response is looked
                    // at.
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response != null)
                    {
                        if (response.friendfound.Count > 0)
                        {
                            foreach (var element in response.friendfound)
                            {
                                // Without a BrowseToEvent setting, each match takes the else
                                // branch below and gets the alert, and nothing is added.
                                if (CrossSettings.Current.Contains("BrowseToEvent"))
                                {
                                    var EventID =
                                        Guid.Parse(CrossSettings.Current.GetValueOrDefault("BrowseToEvent",
                                            string.Empty));


                                    // responsecheck keeps its earlier value when PublicPrivate is
                                    // neither "Public" nor "Private"; starting from false, that
                                    // means the friend is added without a check.
                                    if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) ==
                                        "Public")
                                        responsecheck =
                                            await APIService.CheckPublicInterest(element.friend_id, EventID);
                                    else if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) ==
                                             "Private")
                                        responsecheck =
                                            await APIService.CheckPrivateInterest(element.friend_id, EventID);

                                    if (responsecheck)
                                    {
                                        await DisplayAlert("Error",
                                            "This person already signaled their interest to this event",
                                            "Go back");
                                    }
                                    else
                                    {
                                        // The list entry and the dictionary entry are separate
                                        // objects with the same values.
                                        _selectedFriendList.Add(new CollectionFriendsList
                                        {
                                            Friendid = element.friend_id,
                                            Friendname = element.friend_Name,
                                            FriendPicURL = element.friend_Pic,
                                            FriendPicSource = ImageSource.FromStream(() =>
                                            {
                                                // The picture is downloaded only when the image
                                                // source asks for its stream, and each such request
                                                // downloads it again.
                                                return new MemoryStream(new WebClient().DownloadData(element.friend_Pic));
                                            })
                                        });
                                        FriendDict[element.friend_id] = new CollectionFriendsList
                                        {
                                            Friendid = element.friend_id,
                                            Friendname = element.friend_Name,
                                            FriendPicURL = element.friend_Pic,
                                            FriendPicSource = ImageSource.FromStream(() =>
                                            {
                                                return new MemoryStream(new WebClient().DownloadData(element.friend_Pic));
                                            })
                                        };
                                        // The dictionary is saved after each add, so a new page
                                        // instance sees the pick even if OnDisappearing is never
                                        // called.
                                        Application.Current.Properties["FriendDict"] = FriendDict;
                                        _selectedFriendList.Distinct();
                                        IsBusy = false;
                                        CVSearchFriends.ItemsSource = _selectedFriendList.Distinct();
                                        // Each row gets 85 units of height; three selected friends
                                        // give a height request of 255.
                                        CVSearchFriends.HeightRequest = _selectedFriendList.Count * 85;
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("Error",
                                        "This person already signaled their interest to this event",
                                        "Go back");
                                }
                            }
                        }
                        else
                        {
                            FriendWarning.Text = "Oops! No profile found";
                            IsBusy = false;
                        }
                    }
                    else
                    {
                        FriendWarning.Text = "Oops! No profile found";
                        IsBusy = false;
                    }
                }
                else
                {
                    FriendWarning.Text = "Oops! No profile found";
                    IsBusy = false;
                }
            }
            else
            {
                FriendWarning.Text = "You can only add 10 friends max";
                IsBusy = false;
            }
        }

        /// <summary>
        /// Keeps the shared "FriendDict" key in step with this page: it saves a non-empty
        /// dictionary and removes the key when nothing is selected.
        /// </summary>
        public async void OnDisappearing()
        {
            if (FriendDict.Count() > 0)
            {
                Application.Current.Properties["FriendDict"] = FriendDict;
            }
            else if (Application.Current.Properties.ContainsKey("FriendDict"))
            {
                Application.Current.Properties.Remove("FriendDict");
            }
        }

        private void RemoveFriend_Clicked(object sender, ItemTappedEventArgs e)
        {
            // ItemIndex is the tapped row's position, used directly as an index into
            // _selectedFriendList, so the view's rows must be in the same order as that
            // collection.
            var id = e.ItemIndex;
            var friendid = _selectedFriendList.ElementAt(id).Friendid;

            // The dictionary is cleared by id before the list entry is removed by position,
            // because the id is read from the list entry.
            FriendDict.Remove(friendid);
            _selectedFriendList.RemoveAt(id);
        }
    }
}

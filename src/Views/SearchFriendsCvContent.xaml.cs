/*
 * A page for building a list of up to ten friends to invite to an event, with each friend looked
 * up by an ID typed into a text field. The constructor restores an earlier selection from the
 * "FriendDict" entry in the application properties. FindFriendAPI queries the API, keeps only
 * matches already in the app-wide friends list, and checks whether each one has already shown
 * interest in the event named in settings. Accepted friends go both into the bound collection and
 * into FriendDict, and FriendDict is written back to the application properties.
 * RemoveFriend_Clicked removes a friend from both, and OnDisappearing either saves or clears the
 * stored entry.
 */
using FenleRen.Models;
using FenleRen.Services;
using Rg.Plugins.Popup.Extensions;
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
    public partial class SearchFriendsCvContent : ContentPage
    {
        public List<Guid> FriendsIdList = new List<Guid>();
        public List<string> FriendsName = new List<string>();
        public List<string> FriendsPic = new List<string>();
        /// <summary>
        /// The collection shown on screen, holding the chosen friends. The ten-friend cap is
        /// checked against its Count before each search.
        /// </summary>
        public ObservableCollection<CollectionFriendsList> _selectedFriendList { get; set; } = new ObservableCollection<CollectionFriendsList>();
        public List<string> RemoveFriendsName = new List<string>();
        public CollectionFriendsList friend;
        /// <summary>
        /// Keyed by friend id, so the same person cannot be added twice. This dictionary, not the
        /// bound list, is what gets stored under "FriendDict" in the application properties.
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendDict = new Dictionary<Guid, CollectionFriendsList>();
        public List<Guid> listfriendsid;
        public string listfriendsidstr;
        public ObservableCollection<CollectionFriendsList> SelectedFriend;
        public SearchFriendsCvContent()
        {
            InitializeComponent();
            // Binding to the page itself lets the XAML resolve the page's public properties, such
            // as IsBusy and _selectedFriendList.
            BindingContext = this;
            IsBusy = false;
            // On tablet, desktop and TV layouts the grid is centered instead of keeping the layout
            // set in the XAML.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                GridFriends.HorizontalOptions = LayoutOptions.Center;
            }
            _selectedFriendList = new ObservableCollection<CollectionFriendsList>();
            // Restores friends saved by an earlier visit, adding them to the list in the
            // dictionary's enumeration order.
            if (Application.Current.Properties.ContainsKey("FriendDict"))
            {
                foreach (KeyValuePair<Guid, CollectionFriendsList> m in Application.Current.Properties["FriendDict"] as Dictionary<Guid, CollectionFriendsList>)
                {
                    _selectedFriendList.Add(m.Value);
                }
                _selectedFriendList.Distinct();
                IsBusy = false;
            }
        }
        private async void FindFriendAPI(object sender, EventArgs e)
        {
            FriendWarning.Text = "";
            IsBusy = true;
            string UserFriendID = FriendUniqueID.Text;
            bool responsecheck = false;
            Guid UserID;
            // The cap is checked before searching. With 9 friends selected a search runs; with 10,
            // only the warning is shown.
            if (_selectedFriendList.Count < 10)
            {
                try
                {
                    // If the "user_id" preference is missing or malformed, the parse throws and
                    // the search goes ahead with Guid.Empty.
                    UserID = Guid.Parse(Preferences.Get("user_id", string.Empty));
                }
                catch
                {
                    UserID = Guid.Empty;
                }

                if (UserFriendID != null)
                {
                    RootObjectFriend find = await APIService.FindFriend(UserID, UserFriendID);
                    // The service reports an expired session through the "ResponseCode" setting.
                    // In that case the login popup is pushed and the search result is ignored.
                    if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else
                    {
                        if (find != null)
                        {
                            if (find.friendfound.Count > 0)
                            {
                                foreach (var element in find.friendfound)
                                {
                                    // Only people already in the user's friends list may be
                                    // invited. Any other match raises an alert and the loop moves
                                    // on to the next match.
                                    if (!App._friendslistviewModel.AllFriends.Where(u => u.Friendid == element.friend_id).Any())
                                    {
                                        await DisplayAlert("Error", "You can only invite friends to events", "Go back");
                                        IsBusy = false;
                                        continue;
                                    }
                                    if (Plugin.Settings.CrossSettings.Current.Contains("BrowseToEvent"))
                                    {
                                        // The event id comes from settings. "PublicPrivate"
                                        // decides which interest check runs; for any other value
                                        // responsecheck stays false.
                                        Guid eventid = Guid.Parse(Plugin.Settings.CrossSettings.Current.GetValueOrDefault("BrowseToEvent", string.Empty));
                                        if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Public") { responsecheck = await APIService.CheckPublicInterest(element.friend_id, eventid); }
                                        else if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Private") { responsecheck = await APIService.CheckPrivateInterest(element.friend_id, eventid); }
                                        // The interest check runs before the duplicate check, so
                                        // someone already interested gets the alert even if they
                                        // are in FriendDict.
                                        if (responsecheck)
                                        {
                                            await DisplayAlert("Error", "This person already signaled their interest to this event", "Go back");
                                        }
                                        else if (FriendDict.ContainsKey(element.friend_id))
                                        {
                                            FriendWarning.Text = "This friend already exists";
                                            IsBusy = false;
                                        }
                                        else
                                        {
                                            // Two separate CollectionFriendsList objects are
                                            // built, one for the list and one for the dictionary.
                                            // Each picture is downloaded only when its stream
                                            // factory is invoked.
                                            _selectedFriendList.Add(new CollectionFriendsList()
                                            {
                                                Friendid = element.friend_id,
                                                Friendname = element.friend_Name,
                                                FriendPicURL = element.friend_Pic,
                                                FriendPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.friend_Pic))),
                                            });
                                            FriendDict.Add(element.friend_id, new CollectionFriendsList()
                                            {
                                                Friendid = element.friend_id,
                                                Friendname = element.friend_Name,
                                                FriendPicURL = element.friend_Pic,
                                                FriendPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.friend_Pic))),
                                            });
                                            // The dictionary is stored at once, so the selection
                                            // is available from the application properties before
                                            // the page goes away.
                                            Application.Current.Properties["FriendDict"] = FriendDict;
                                            _selectedFriendList.Distinct();
                                            IsBusy = false;
                                            // ItemsSource is reassigned and the view is sized at
                                            // 85 units per row; for example, 3 friends give a
                                            // height of 255.
                                            CVSearchFriends.ItemsSource = _selectedFriendList.Distinct();
                                            CVSearchFriends.HeightRequest = _selectedFriendList.Count * 85;
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert("Error", "This person already signaled their interest to this event", "Go back");
                                    }
                                }
                            }
                            else { FriendWarning.Text = "Oops! No profile found"; IsBusy = false; }
                        }
                        else { FriendWarning.Text = "Oops! No profile found"; IsBusy = false; }
                    }
                }
                else { FriendWarning.Text = "Oops! No profile found"; IsBusy = false; }
            }
            else
            {
                FriendWarning.Text = "You can only add 10 friends max"; IsBusy = false;
            }

        }
        public void OnDisappearing()
        {
            // A non-empty selection is saved. An empty one removes the key so that the constructor
            // restores nothing next time.
            if (FriendDict.Count() > 0)
            {
                Application.Current.Properties["FriendDict"] = FriendDict;
            }
            else
            {
                if (Application.Current.Properties.ContainsKey("FriendDict"))
                {
                    Application.Current.Properties.Remove("FriendDict");
                }
            }
        }
        private void RemoveFriend_Clicked(object sender, ItemTappedEventArgs e)
        {
            // ItemIndex is treated as a position in _selectedFriendList. The id is read at that
            // position before RemoveAt, so the dictionary entry and the list row for the same
            // friend are removed together.
            int ob = e.ItemIndex;
            Guid removeguid = _selectedFriendList.ElementAt(ob).Friendid;
            FriendDict.Remove(removeguid);
            _selectedFriendList.RemoveAt(ob);
        }
    }
}

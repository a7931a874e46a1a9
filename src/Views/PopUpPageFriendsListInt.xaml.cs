/*
 * Shows a popup where the user picks friends from the app-wide friends view model, remembers the
 * picks in Application.Current.Properties under "FriendListDict", and when closed may check newly
 * added friends against the event's interest API. The constructor restores an earlier stored
 * selection, SelectionChangedEvent rebuilds FriendListDict from the current selection on every
 * change, and btnGoBack_clicked stores that dictionary and diffs its keys against og_friendlist.
 * After the user confirms, the kept friends are sent as an UpdateFriendsListInt message under
 * "PopUpFriendsInt", and every path ends by popping the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenleRen.Models;
using FenleRen.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Plugin.Settings;
using MagicGradients;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageFriendsListInt : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ViewModels.FriendsListViewModel _friendslistviewModel;
        public Command LoadFriendsListCommand;
        public CollectionFriendsList singlefriend;
        public List<Guid> listfriendsid = new List<Guid>();
        public List<Guid> FriendsId1 = new List<Guid>();
        public string listfriendsidstr;
        /// <summary>
        /// Filled in btnGoBack_clicked from the stored property; since that property was set to
        /// FriendListDict just before, it refers to the same dictionary.
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendDict2 = new Dictionary<Guid, CollectionFriendsList>();
        public Dictionary<Guid, CollectionFriendsList> FriendDictComplete = new Dictionary<Guid, CollectionFriendsList>(); //dictionary with the people that are left after remove and that are added
        public List<Guid> og_friendlist = new List<Guid>(); //list of friend ids that are already in this connectedevent
        public List<string> RemoveFriendsName = new List<string>();
        public List<string> FriendsNameList = new List<string>();
        /// <summary>
        /// The current selection cast to CollectionFriendsList, replaced on each selection change.
        /// </summary>
        public List<CollectionFriendsList> friend = new List<CollectionFriendsList>();

        ObservableCollection<CollectionFriendsList> _selectedFriend;
        /// <summary>
        /// The setter only swaps the reference when it differs and raises no change notification.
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
        public Guid eventId;
        /// <summary>
        /// Keyed by Friendid and rebuilt from scratch on each selection change, so it holds copies
        /// of exactly the currently selected friends.
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendListDict = new Dictionary<Guid, CollectionFriendsList>();
        /// <summary>
        /// og_friendlistsent holds the ids already attached to the event; eventIdsent is the event
        /// checked for existing interest.
        /// </summary>
        public PopUpPageFriendsListInt(List<Guid> og_friendlistsent, System.Guid eventIdsent)
        {
            InitializeComponent();
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                CVFriendsList.HorizontalOptions = LayoutOptions.Center;
            }
            // The list shows the same AllFriends instances as the shared view model, which the
            // restore loop below depends on.
            CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends;

            BindingContext = App._friendslistviewModel;
            SelectedFriend = new ObservableCollection<CollectionFriendsList>();
            og_friendlist = og_friendlistsent;
            eventId = eventIdsent;
            // Restoring only happens when a selection was stored by an earlier close of this
            // popup.
            if (Application.Current.Properties.ContainsKey("FriendListDict"))
            {
                foreach (var element in (Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>))
                {

                    // The stored values are copies, so the matching item in AllFriends is looked
                    // up by Friendid. If no match exists, IndexOf gets null and returns -1, and
                    // the indexer throws.
                    var storedFriend = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == element.Value.Friendid);
                    var index = App._friendslistviewModel.AllFriends.IndexOf(storedFriend.FirstOrDefault());
                    SelectedFriend.Add(App._friendslistviewModel.AllFriends[index]);
                }
                  
                // SelectedItems is set first, then bound to the path "SelectedFriend", which
                // resolves against BindingContext, the app view model.
                CVFriendsList.SelectedItems = SelectedFriend.Cast<object>().ToList();
                CVFriendsList.SetBinding(SelectableItemsView.SelectedItemsProperty, "SelectedFriend");
                
                // Reloading puts back the full AllFriends list, dropping any search filter that
                // was active.
                MessagingCenter.Subscribe<string>(this, "ReloadCvFriends", (value) => {
                    CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends;
         
                    }
                );
            }
        }
        private void EntSearch_Changed(object sender, TextChangedEventArgs e)
        {
            // Case-insensitive substring match, so typing "an" keeps "Anna" and "Dan". The result
            // is a lazy query over AllFriends.
            CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends.Where(u => u.Friendname.ToLower().Contains(EntSearch.Text.ToLower()));
    
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The back button is switched back on every time the page appears.
            btnGoBack.IsEnabled = true;
            btnGoBack.IsVisible = true;
        }
        private void SelectionChangedEvent(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection == null)
            {
                return;
            }
            IReadOnlyList<object> selection = e.CurrentSelection;
            friend = selection.Cast<CollectionFriendsList>().ToList();
            List<Guid> keepingList = new List<Guid>();
            if (friend != null)
            {
                keepingList.Clear();
                if (FriendListDict != null)
                {
                    // Clearing before the loop keeps the dictionary equal to the whole current
                    // selection instead of adding to it; a repeated Friendid within one selection
                    // would make Add throw.
                    FriendListDict.Clear();
                }
                
                foreach (var element in friend)
                {
                    keepingList.Add(element.Friendid);
                    FriendsNameList.Add(element.Friendname);
                    FriendListDict.Add(element.Friendid, new CollectionFriendsList { Friendid = element.Friendid, Friendname = element.Friendname, FriendPicURL = element.FriendPicURL });
                }
                // Comma-joined distinct ids of the current selection.
                listfriendsidstr = string.Join(",", keepingList.Distinct());

            }

        }
        private async void btnGoBack_clicked(object sender, EventArgs e)
        {
            // The interest check runs only when something is selected and the "BrowseToInterest"
            // setting is non-empty; otherwise the else branch just saves and closes.
            if(FriendListDict.Count != 0 && CrossSettings.Current.GetValueOrDefault("BrowseToInterest", string.Empty) != "" )
            {
                Application.Current.Properties["FriendListDict"] = FriendListDict;
                List<Guid> FriendsId2 = new List<Guid>(); //takes a list of friendss id
                // Guid.Parse throws a FormatException if "user_id" is missing, because the default
                // is an empty string.
                Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                if (Application.Current.Properties.ContainsKey("FriendListDict"))
                {
                    FriendDict2 = (Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>);
                    FriendsId2 = FriendDict2.Keys.ToList();
                }
                if (FriendsId2.Count() > 0)
                {
                    var FriendsId3 = FriendsId2.Distinct().ToList();
                    // The current user's id is added so the sent id list includes them; the user
                    // is then excluded from the "new friend" tests below.
                    FriendsId3.Add(userId);
                    FriendsId3.Distinct();
                    IEnumerable<Guid> addDict = FriendsId3.Except(og_friendlist); //takes users that were not in the list for the conected event and are newly added
                    // Example: og_friendlist {A, U}, selection {A, B}, user U gives FriendsId3 {A,
                    // B, U} and addDict {B}, so one new friend continues. Selecting only friends
                    // already in the event skips straight to closing.
                    if (addDict.Where(u => u != userId).Count() > 0)
                    {
                        FriendDictComplete = FriendDict2.Where(u => addDict.Contains(u.Key)).Distinct().ToDictionary(u => u.Key, u => u.Value);
                        var FriendDictComplete_values = FriendDictComplete.Values.ToList();
                        List<string> addNames = new List<string>();
                        foreach (var element in FriendDictComplete_values)
                        {
                            addNames.Add(element.Friendname);
                        }

                        List<string> removenames = new List<string>(); //list of users that cause a conflict because they already have interest for this event
                        List<string> keepnames = new List<string>(); // list of users that don't cause a conflict and can therefore been saved
                        List<Guid> keepid = new List<Guid>(); // same as above but with id instead of names
                        // Each new friend is checked with its own awaited API call, one after
                        // another. Indexing FriendDictComplete is safe here because every id from
                        // addDict other than the user came from FriendDict2's keys.
                        foreach(var element in addDict.Where(u => u != userId))
                        {
                            bool alreadyInterested = false;
                            // With any value other than "Public" or "Private", alreadyInterested
                            // stays false and the friend is kept.
                            if(CrossSettings.Current.GetValueOrDefault("PublicPrivate",string.Empty) == "Public")
                            {
                                alreadyInterested = await APIService.CheckPublicInterest(element, eventId);
                            }
                            else if(CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Private")
                            {
                                alreadyInterested = await APIService.CheckPublicInterest(element, eventId);
                            }
                            if(alreadyInterested)
                            {
                                removenames.Add(FriendDictComplete[element].Friendname);
                            }
                            else
                            {
                                keepnames.Add(FriendDictComplete[element].Friendname);
                                keepid.Add(FriendDictComplete[element].Friendid);
                            }
                        }
                        var result = false;
                        // Three outcomes: all new friends already interested shows a notice and
                        // leaves result false; a mix asks whether to add the rest; none interested
                        // asks to confirm every new name.
                        if (removenames.Count() > 0 && keepnames.Count() == 0) // only removed people were selected
                        {
                            result = false;
                            await DisplayAlert("Warning", string.Join(",", removenames) + " already signaled their interest and were removed", "Go back");

                        }
                        else if (removenames.Count() > 0 && keepnames.Count() > 0) // people can still be added and user is asked if that seems right
                        {
                            result = await DisplayAlert(string.Join(",", removenames) + " already signaled their interest and were removed", "Do you still want to add " + string.Join(",", keepnames.Distinct()) + " ?", "Yes", "No");

                        }
                        else if (removenames.Count() == 0) // no one was removed
                        {
                            result = await DisplayAlert("Adding your friends to this event:", string.Join(",", addNames), "Confirm", "Cancel");
                        }
                        if (result)
                        {
                            // Only friends that passed the check go into the message. FriendsId3
                            // still carries every selected id plus the user.
                            Dictionary<Guid, CollectionFriendsList> newDict = FriendDictComplete.Where(u => keepid.Contains(u.Key)).ToDictionary(u => u.Key, u => u.Value);
                            MessagingCenter.Send(new UpdateFriendsListInt { keepidsent = keepid, FriendsId3sent = FriendsId3, FriendDictCompletesent = newDict }, "PopUpFriendsInt");
                            // Errors from closing the popup are swallowed so the async void
                            // handler cannot crash the app; each branch closes the popup this way.
                            try
                            {
                                await Navigation.PopPopupAsync(true);
                            }
                            catch
                            {

                            }
                        }
                        else
                        {
                            try
                            {
                                await Navigation.PopPopupAsync(true);
                            }
                            catch
                            {

                            }

                        }
                    }
                    else
                    {
                        try
                        {
                            await Navigation.PopPopupAsync(true);
                        }
                        catch
                        {

                        }
                    }


                }
                else
                {
                    try
                    {
                        await Navigation.PopPopupAsync(true);
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                // An empty selection is not stored, so an earlier stored selection stays in place.
                if (FriendListDict.Count != 0)
                {
                    Application.Current.Properties["FriendListDict"] = FriendListDict;
                }
                try
                {
                    await Navigation.PopPopupAsync(true);
                }
                catch
                {

                }
            }
        

            
        }
        private async void SearchButton_clicked(object sender, EventArgs e)
        {
            // Opens the friend search popup on top of this one.
            await Navigation.PushPopupAsync(new SearchFriendsCv(), true);
        }
        
    }

}

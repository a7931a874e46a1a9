/*
 * Lets the user pick active friends to add to an event and hands the confirmed picks back to the
 * page underneath. The constructor lists active friends not already on the event and restores any
 * earlier selection from Application.Current.Properties. Each selection change rebuilds
 * FriendListDict. The back button stores that dictionary and works out which friends are new. It
 * asks APIService whether each one has already signaled interest, confirms with the user, and
 * publishes an UpdateFriendsListInt message on "PopUpFriendsInt" before popping the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using FenleRen.ViewModels;
using Newtonsoft.Json;
using FenleRen.Models;
using System.Collections.ObjectModel;
using FenleRen.Services;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Contracts;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Extensions;
using Plugin.Settings;

namespace FenleRen.Views
{    
    public partial class InterestInviteFriendsList : ContentPage
    {

        public FriendsListViewModel _friendslistviewModel;
        public Command LoadFriendsListCommand;
        public CollectionFriendsList singlefriend;
        public List<Guid> listfriendsid;
        public List<Guid> FriendsId1;
        public string listfriendsidstr;
        private ObservableCollection<CollectionFriendsList> _selectedFriend;
        /// <summary>
        /// Friends restored from an earlier visit to this page; the setter replaces the collection
        /// only when given a different instance and raises no change notification.
        /// </summary>
        public ObservableCollection<CollectionFriendsList> SelectedFriend
        {
            get
            {
                return _selectedFriend;
            }
            set
            {
                if(_selectedFriend != value)
                {
                    _selectedFriend = value;
                    
                }
            }
           
        }

        /// <summary>
        /// Event id passed to every interest and credit check in btnGoBack_clicked.
        /// </summary>
        public Guid eventId;
        /// <summary>
        /// Dictionary read back from application properties in btnGoBack_clicked; because
        /// FriendListDict is stored there just before the read, it ends up being the same instance
        /// as FriendListDict.
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendDict2 = new Dictionary<Guid, CollectionFriendsList>();
        /// <summary>
        /// Subset of FriendDict2 limited to ids that are not in og_friendlist, so it holds only the
        /// newly added friends.
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendDictComplete = new Dictionary<Guid, CollectionFriendsList>();

        /// <summary>
        /// Ids already attached to the event; they are hidden from the list and subtracted when
        /// computing who is new.
        /// </summary>
        public List<Guid> og_friendlist = new List<Guid>();

        /// <summary>
        /// Only "Public" or "Private" trigger API checks; any other value leaves each check result
        /// at false, so every new friend counts as kept and the credit warning is shown.
        /// </summary>
        public string EventType = string.Empty;
        public List<string> RemoveFriendsName = new List<string>();

        /// <summary>
        /// Names are appended on every selection change and never cleared, so repeated changes
        /// leave repeated names here.
        /// </summary>
        public List<string> FriendsNameList = new List<string>();
        /// <summary>
        /// Latest selection from the CollectionView, replaced wholesale on each
        /// SelectionChangedEvent.
        /// </summary>
        public List<CollectionFriendsList> friend = new List<CollectionFriendsList>();

        /// <summary>
        /// Current selection keyed by friend id, holding copies with only id, name and picture URL;
        /// btnGoBack_clicked saves it to application properties so the next instance of this page
        /// can restore it.
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendListDict = new Dictionary<Guid, CollectionFriendsList>();

        /// <summary>
        /// Needs App._friendslistviewModel.AllFriends to be populated and og_friendlistsent to be
        /// non-null, since the filter lambdas call Contains on it.
        /// </summary>
        public InterestInviteFriendsList(List<Guid> og_friendlistsent, Guid eventIdsent, string EventTypeReceived)
        {
            InitializeComponent();
            // ItemsSource is a deferred LINQ query, so AllFriends is filtered when the view
            // enumerates it, not once here.
            CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends.Where(u => (!og_friendlistsent.Contains(u.Friendid)) & u.FriendStatus == "Active");
            BindingContext = App._friendslistviewModel;

            //if it is tablet
            if ((Device.Idiom == TargetIdiom.Tablet) | (Device.Idiom == TargetIdiom.Desktop) | ((Device.Idiom == TargetIdiom.TV)) )
            {
                // On larger idioms the list is centred instead of using the default stretch.
                CVFriendsList.HorizontalOptions = LayoutOptions.Center;
            }

            SelectedFriend = new ObservableCollection<CollectionFriendsList>();

            og_friendlist = og_friendlistsent;

            eventId = eventIdsent;

            EventType = EventTypeReceived;



            // The stored entries are copies, so each one is matched back by id to the instance in
            // AllFriends; the view only recognises selected items that are the same objects it
            // displays. Stored friends no longer in AllFriends are silently dropped.
            if (Application.Current.Properties.ContainsKey("FriendListDict"))
            {
                var storedFriendListDict = (Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>);

                foreach (var element in storedFriendListDict)
                {
                    if (App._friendslistviewModel.AllFriends.Where(u => u.Friendid == element.Value.Friendid).FirstOrDefault() != null)
                    {
                        var singlefriend1 = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == element.Value.Friendid);
                        // IndexOf returns the position of the element FirstOrDefault already
                        // found, so the indexer yields that same instance.
                        int positionofindex = App._friendslistviewModel.AllFriends.IndexOf(singlefriend1.FirstOrDefault());
                        SelectedFriend.Add((App._friendslistviewModel.AllFriends[positionofindex]));
                    }
                }
              

                // The selection is set directly, then bound to the path "SelectedFriend", which
                // resolves against BindingContext, the shared view model, not against this page's
                // property.
                CVFriendsList.SelectedItems = (SelectedFriend).Cast<object>().ToList();
                CVFriendsList.SetBinding(SelectableItemsView.SelectedItemsProperty, "SelectedFriend");
            }

           
            // Resets the list to the unfiltered query when another part of the app sends
            // "ReloadCvFriends". Any text in the search box is ignored. The lambda captures the
            // constructor's og_friendlistsent.
            MessagingCenter.Subscribe<string>(this, "ReloadCvFriends", (value) =>
            {
                CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends.Where(u => (!og_friendlistsent.Contains(u.Friendid)) & u.FriendStatus == "Active");
            });
        }


        //reset isenabled button
        protected override void OnAppearing()
        {
            // Runs on every appearance, so the back button is enabled and visible again even if it
            // was changed while the page was hidden.
            base.OnAppearing();
            btnGoBack.IsEnabled = true;
            btnGoBack.IsVisible = true;
        }

       
        //handle friends selected
        private async void SelectionChangedEvent(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds FriendListDict from the full current selection each time, so deselecting a
            // friend removes them on the next change.
            if (e.CurrentSelection != null)
            {
                var selectedItem = e.CurrentSelection;

                this.friend = selectedItem.Cast<CollectionFriendsList>().ToList();

                if (friend != null)
                {
                    // This local list shadows the public field of the same name; only the local is
                    // filled and joined.
                    List<Guid> listfriendsid = new List<Guid>();
                    listfriendsid.Clear();

                    if (FriendListDict != null)
                    {
                        FriendListDict.Clear();
                    }

                    foreach (var element in friend)
                    {
                        // Shows an alert for a selected friend missing from AllFriends, but the
                        // loop continues and that friend is still recorded below.
                        if (App._friendslistviewModel.AllFriends.Where(u => u.Friendid == element.Friendid).Any() == false)
                        {
                            await DisplayAlert("Error", 
                                "You can only invite friends to events", "Go back");
                        }


                        listfriendsid.Add(element.Friendid);
                        FriendsNameList.Add(element.Friendname);

                        FriendListDict.Add(element.Friendid, new CollectionFriendsList { Friendid = element.Friendid, Friendname = element.Friendname, FriendPicURL = element.FriendPicURL });

                    }



                    // Joins the distinct ids into one string, for example ids A and B give "A,B".
                    listfriendsidstr = String.Join(",", listfriendsid.Distinct());
                   
                }
            }
        }


        //Search friends
        void EntSearch_Changed(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            //filter the item after every key stroke
            CVFriendsList.ItemsSource = App._friendslistviewModel.AllFriends.Where(u => (!og_friendlist.Contains(u.Friendid) & u.FriendStatus == "Active" &  u.Friendname.ToLower().Contains(EntSearch.Text.ToLower())));
        }


        //send back friend list to previoud page
        private async void btnGoBack_clicked(object sender, EventArgs e)
        {

            // Three paths: a non-empty selection with the BrowseToInterest setting present runs
            // interest checks, confirmation and a credit check. A non-empty selection without that
            // setting does the same minus the credit check. An empty selection just pops the page
            // and stores nothing.
            if(FriendListDict.Count != 0 & CrossSettings.Current.GetValueOrDefault("BrowseToInterest",string.Empty) != "")
            {

                // Saving here lets a later instance of this page restore the selection in its
                // constructor.
                Application.Current.Properties["FriendListDict"] = FriendListDict;



                var FriendDictList2 = new List<Guid>();

                // Guid.Parse throws FormatException if the stored user id is missing or malformed,
                // so a signed-in user id is assumed.
                var userId = 
                    Guid.Parse(Preferences.Get("user_id", string.Empty));



                if (Application.Current.Properties.ContainsKey("FriendListDict"))
                {
                    FriendDict2 =
                        (Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>);

                    FriendDictList2 = FriendDict2.Keys.ToList();
                }

                if (FriendDictList2.Count() > 0)
                {
                    // Example: selected {A,B}, user U, og_friendlist {C}. FriendsId3 becomes
                    // {A,B,U,C}, addDict is {A,B,U}, and the new friends after excluding U are A
                    // and B.
                    List<Guid> FriendsId3 = FriendDictList2.Distinct().ToList();
                    FriendsId3.Add(userId);

                    if (og_friendlist != null)
                    {
                        FriendsId3.AddRange(og_friendlist);
                    }
                    

                    FriendsId3 = FriendsId3.Distinct().ToList();

                    var addDict = FriendsId3.Except(og_friendlist);

                    // When nobody new was picked beyond the user, the page simply pops without any
                    // message.
                    if (addDict.Where(u => u != userId).Count() > 0)
                    {
                        // Keys of FriendDict2 that survive the Except are exactly the new friend
                        // ids, so indexing FriendDictComplete by them below finds an entry.
                        FriendDictComplete = FriendDict2.Where(u => addDict.Contains(u.Key)).Distinct().ToDictionary(d => d.Key, d => d.Value);

                        var FriendListAdd = FriendDictComplete.Values.ToList();

                        var addNames2 = new List<string>();
                        foreach (var frienddict in FriendListAdd)
                        {
                            addNames2.Add(frienddict.Friendname);
                        }

                        var removenames = new List<string>();
                        var keepnames = new List<string>();
                        var keepid = new List<Guid>();

                        // Each new friend is checked one after another against the server. True
                        // means they have already signaled interest in the event, so they are
                        // dropped; false keeps them for the invitation.
                        foreach (var element in addDict.Where(u => u != userId))
                        {

                            var check1 = false;

                            if (EventType == "Public")
                            {
                                check1 = await APIService.CheckPublicInterest(element, eventId);
                            } else if (EventType == "Private")
                            {
                                check1 = await APIService.CheckPrivateInterest(element, eventId);
                            }

                            if (check1)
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

                        // If everyone was dropped, a warning is shown and nothing is sent. If some
                        // were dropped, the user confirms the rest with Yes or No. If none were
                        // dropped, the user confirms the full list of names.
                        if ((removenames.Count() > 0) & (keepnames.Count() == 0))
                        {
                            result = false;
                            await DisplayAlert("Warning", String.Join(", ", removenames) + " already signaled their interest and were removed", "Go back");
                        }
                        else if ((removenames.Count() > 0) & (keepnames.Count() > 0))
                        {
                            result = await DisplayAlert(String.Join(", ", removenames) + " already signaled their interest and were removed", "Do you still want to add " + String.Join(",", keepnames.Distinct()) + " ?", "Yes", "No");
                        }
                        else if (removenames.Count() == 0)
                        {
                            result = await DisplayAlert("Adding your friend(s) to this event:", String.Join(", ", addNames2), "Confirm", "Cancel");
                        }


                        if (result == true)
                        {

                           // Limits the dictionary sent back to the friends who passed the
                           // interest check.
                           var keepfrienddict = FriendDictComplete.Where(u => keepid.Contains(u.Key)).ToDictionary(d => d.Key, d => d.Value);

                            var check2 = false;

                            if (EventType == "Public")
                            {
                                // The credit check receives the kept ids as one comma-joined
                                // string; a false result only warns, and the invitation is still
                                // sent.
                                check2 = await APIService.
                                    CheckEnoughFriendsCreditsPublic(userId, String.Join(",", keepid))
                                    ;
                            }
                            else if (EventType == "Private")
                            {
                                check2 = await APIService.CheckEnoughFriendsCreditsPrivate(userId, String.Join(",", keepid))
                                    ;
                            }

                            if (!check2)
                            {
                                await DisplayAlert("Warning!", 
                                    "Some of your friend(s) don't have enough matching credits to participate in matching. They can purchase additional credits on their profile page", "Continue")
                                    ;
                            }


                            // The receiver subscribed to "PopUpFriendsInt" gets the kept ids,
                            // FriendsId3 (which also holds the user, the earlier attendees and any
                            // dropped friends) and the kept dictionary.
                            MessagingCenter.Send(
                                  new UpdateFriendsListInt { keepidsent = keepid,
                                      FriendsId3sent = FriendsId3, FriendDictCompletesent = keepfrienddict }, "PopUpFriendsInt"
                                  );

                            
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            
                            // Declining or the all-dropped case returns without sending anything,
                            // but FriendListDict stays stored in application properties.
                            await Navigation.PopAsync();
                        }




                    }
                    else
                    {
                        await Navigation.PopAsync();
                        
                    }

                }
                else
                {
      
                    await Navigation.PopAsync();
                   
                }
            }
             else if (FriendListDict.Count != 0 & CrossSettings.Current.GetValueOrDefault("BrowseToInterest", string.Empty) == "")
            {
                // Parsed before storing the dictionary, so a bad user id throws before
                // FriendListDict is saved, unlike the first branch.
                var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

                Application.Current.Properties["FriendListDict"] = FriendListDict;


                var FriendDictList2 = new List<Guid>();

                if (Application.Current.Properties.ContainsKey("FriendListDict"))
                {
                    FriendDict2 =
                        (Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>);

                    FriendDictList2 = FriendDict2.Keys.ToList();
                }

                if (FriendDictList2.Count() > 0)
                {
                    // Unlike the first branch, FriendsId3 is not passed through Distinct again
                    // after og_friendlist is appended.
                    List<Guid> FriendsId3 = FriendDictList2.Distinct().ToList();
                    FriendsId3.Add(userId);

                    if (og_friendlist != null)
                    {
                        FriendsId3.AddRange(og_friendlist);
                    }
                  


                    // addDict contains the new friend ids plus the user's own id, which the
                    // filters below exclude.
                    var addDict = FriendsId3.Except(og_friendlist);

                    if (addDict.Where(u => u != userId).Count() > 0)
                    {
                        FriendDictComplete = FriendDict2.Where(u => addDict.Contains(u.Key)).Distinct().ToDictionary(d => d.Key, d => d.Value);

                        var FriendListAdd = FriendDictComplete.Values.ToList();

                        var addNames = new List<string>();
                        foreach (var frienddict in FriendListAdd)
                        {
                            addNames.Add(frienddict.Friendname);
                        }

                        var removenames = new List<string>();
                        var addNames2 = new List<string>();
                        var keepid = new List<Guid>();

                        // Same per-friend interest check as the first branch: true drops the
                        // friend, false keeps their name and id.
                        foreach (var element in addDict.Where(u => u != userId))
                        {

                            var check1 = false;

                            if (EventType == "Public")
                            {
                                check1 = await APIService.CheckPublicInterest(element, eventId);
                            }
                            else if (EventType == "Private")
                            {
                                check1 = await APIService.CheckPrivateInterest(element, eventId);
                            }

                            if (check1)
                            {
                                removenames.Add(FriendDictComplete[element].Friendname);
                            }
                            else
                            {
                                addNames2.Add(FriendDictComplete[element].Friendname);
                                keepid.Add(FriendDictComplete[element].Friendid);
                            }



                        }

                        var result = false;

                        if ((removenames.Count() > 0) & (addNames2.Count() == 0))
                        {
                            result = false;
                            await DisplayAlert("Warning", String.Join(", ", removenames) + " already signaled their interest and were removed", "Go back");
                        }
                        else if ((removenames.Count() > 0) & (addNames2.Count() > 0))
                        {
                            result = await DisplayAlert(String.Join(", ", removenames) + " already signaled their interest and were removed", "Do you still want to add " + String.Join(",", addNames2.Distinct()) + " ?", "Yes", "No");
                        }
                        else if (removenames.Count() == 0)
                        {
                            // With nobody dropped, addNames and addNames2 list the same friends,
                            // so the full set of new names is confirmed.
                            result = await DisplayAlert("Adding your friend(s) to this event:", String.Join(", ", addNames), "Confirm", "Cancel");
                        }

                        if (result == true)
                        {
                            var keepfrienddict = FriendDictComplete.Where(u => keepid.Contains(u.Key)).ToDictionary(d => d.Key, d => d.Value);

                           
                            // No credit check in this branch; the kept friends are published
                            // straight away.
                            MessagingCenter.Send(
                                   new UpdateFriendsListInt { keepidsent = keepid,
                                       FriendsId3sent = FriendsId3, FriendDictCompletesent = keepfrienddict }, "PopUpFriendsInt");
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            await Navigation.PopAsync();
                        }

                    }
                    else
                    {
                       
                        await Navigation.PopAsync();
                    }

                }
                else
                {
               
                    await Navigation.PopAsync();
                   
                }
            }
             else
            {
                
                 // With nothing selected, the page closes without touching application properties,
                 // so any earlier stored selection remains.
                 await Navigation.PopAsync();
            }
        }





        private async void SearchButton_clicked(object sender, EventArgs e)
        {
            // Opens SearchFriendsCv as a popup over this page, leaving this page on the navigation
            // stack.
            await Navigation.PushPopupAsync(new SearchFriendsCv());
        }



    }
}

/*
 * Drives the owner's view of an event after matching. On the first appearance it loads friends and
 * interested guests through the shared view model, fills the friend and guest collection views,
 * and copies the original friend and guest ids into og_friendlist and og_guestlist. Inviting
 * pushes a picker page whose Disappearing handler calls InviteFriendsConfirm with keepid and
 * FriendsId3, the fields the "PopUpFriendsInt" subscription fills; that method posts the merged
 * list to the API and appends the new friends locally. Other handlers report the event by email,
 * let a guest leave, and check the age and size entries as they change by writing WarningAge and
 * WarningSize, which the confirm handler reads before saving.
 */
using FenleRen.Models;
using FenleRen.Services;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Sharpnado.Presentation.Forms.Effects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace FenleRen.Views
{
    public partial class OwnerDetailPagePostMatch : ContentPage
    {
        protected async override void OnAppearing()
        {
            base.OnAppearing(); // this function is triggered every time this page appears
            //load the details.
            if (!_ownerdetailvm.detailsLoaded)
            {
                
                // Guarded by detailsLoaded so that everything down to the flag assignments runs
                // once per view model; without the guard, og_friendlist and og_guestlist would
                // gain duplicate ids each time the page reappears.
                _ownerdetailvm.OnAppearing();

                // Needs a stored user_id: the empty default makes Guid.Parse throw a
                // FormatException.
                var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

                if (!_ownerdetailvm.CheckFriendsGuestsLoaded())
                {
                    await _ownerdetailvm.LoadFriendsGuests(); //load friends and guests.

                    // Read right after the load; when the setting holds "Login again", a login
                    // popup is pushed over this page and the rest of the setup still runs.
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty) == "Login again") // if the refresh token has expired
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin()); // pop up the login page
                    }
                }
                

                // Only a viewer who is not the owner gets the host row. The star height opens
                // RowOwnerName, and the picture and name are looked up in invited_friends by
                // ownerId. If the owner isn't in that list, FirstOrDefault yields null and the
                // label reads "Hosted by " with no name.
                if (userId != _ownerdetailvm.ownerId) // if the user viewing this page is NOT the owner
                {
                    OwnerPic.IsVisible = true;
                    SharpnadoFrameCv.IsVisible = true;
                    RowOwnerName.Height = new GridLength(1, GridUnitType.Star);
                    //set the ownerpic and ownername
                    OwnerPic.Source = _ownerdetailvm.invited_friends.Where(u => u.friendid == _ownerdetailvm.ownerId).Select(u => u.friendpicsource).FirstOrDefault();

                    OwnerName.Text = ("Hosted by ") + _ownerdetailvm.invited_friends.Where(u => u.friendid == _ownerdetailvm.ownerId).Select(u => u.friendname).FirstOrDefault();

                }

                // These snapshots are what InviteFriendsClicked hands to the picker and what
                // InviteFriendsConfirm merges with the newly picked ids.
                foreach (var i in _ownerdetailvm.invited_friends) // add the invited friends to the local list from the viewmodel's list
                {
                    og_friendlist.Add(i.friendid);
                }

                foreach (var i in _ownerdetailvm.interested_people) // add everyone interested in the event to local list
                {
                    og_guestlist.Add(i.person_id);
                }

                // Only a non-empty dictionary is published, so a value stored earlier in the
                // application properties survives an empty load.
                if (_ownerdetailvm.FriendListDict.Count != 0)
                {
                    Xamarin.Forms.Application.Current.Properties["FriendListDict"] = _ownerdetailvm.FriendListDict; //set the FriendListDict to the elements of the one in the VM
                }


              

                // The owner is left out of the friend strip. If the owner is the only entry in
                // invited_friends, the filtered count is 0 and the empty-state label is shown
                // instead.
                if ((_ownerdetailvm.invited_friends.Where(u => u.friendid != _ownerdetailvm.ownerId )).Count() > 0) // if the count of all the invited friends is 0, don't even try it
                {
                    CvFriendsPic.ItemsSource = (_ownerdetailvm.invited_friends.Where(u => u.friendid != _ownerdetailvm.ownerId));
                }
                else
                {
                    ScrollFriends.IsVisible = false;
                    NoFriendsLbl.IsVisible = true;
                }




                //this is for the non groupmembers
                if ((_ownerdetailvm.interested_people_nongroupmembers).Count() > 0 )
                {
                    // Guests who are not group members. With none, the guest opener stack is
                    // disabled as well as hidden, so it can't be tapped.
                    CvGuestsPic.ItemsSource = (_ownerdetailvm.interested_people_nongroupmembers);
                }
                else
                {
                    ScrollGuests.IsVisible = false;
                    NoInterestedLbl.IsVisible = true;
                    OpenIntUsersStack.IsEnabled = false;
                    OpenIntUsersStack.IsVisible = false;
                }

                doneLoading = true;
                // Set only after both lists and labels are filled; detailsLoaded is what stops
                // this block from running again on the next appearance.
                _ownerdetailvm.detailsLoaded = true;
                EventPic.Source = _ownerdetailvm.EventPicSource; //update the source of the event picture

            }


            // Runs on every appearance, outside the guard.
            eventId = _ownerdetailvm.eventId;
            // The view model's time must be a 12-hour string in the exact form hh:mm:ss followed
            // by AM or PM. For example, "07:30:00 PM" gives a TimeOfDay of 19:30; any other shape
            // makes ParseExact throw.
            EventTime.Time = DateTime.ParseExact(_ownerdetailvm.time, "hh:mm:ss tt", new System.Globalization.CultureInfo("en-US")).TimeOfDay;
            BindingContext = _ownerdetailvm; //this page's binding context is the Owner DetailViewModel's

            // Subscribed on each appearance. The handler reloads friends and guests and repeats
            // only the guest branch above; the friend strip stays as it was.
            MessagingCenter.Subscribe<string>(this, "ExpandedGroup", async (value) =>
            {
                await _ownerdetailvm.LoadFriendsGuests();
                if ((_ownerdetailvm.interested_people_nongroupmembers).Count() > 0)
                {
                    CvGuestsPic.ItemsSource = (_ownerdetailvm.interested_people_nongroupmembers);
                }
                else
                {
                    ScrollGuests.IsVisible = false;
                    NoInterestedLbl.IsVisible = true;
                    OpenIntUsersStack.IsEnabled = false;
                    OpenIntUsersStack.IsVisible = false;
                }
            });
        }

        /// <summary>
        /// Reporting needs a loaded event id. Each choice opens a mail draft addressed to the
        /// contact in AppSettings, with a subject holding the event id and a label for the reported
        /// part. Cancel, or dismissing the sheet, matches none of the three strings, so no draft is
        /// opened.
        /// </summary>
        private async void FlagEvent_Clicked(object sender, EventArgs e)
        {
            if (_ownerdetailvm.EventId != Guid.Empty)
            {
                string pickaction = await this.DisplayActionSheet("What do you want to report:", "Cancel", null, new string[] { "Event picture", "Event description", "This event is offensive" });
                if (pickaction == "Event picture")
                {
                    await Email.ComposeAsync($"Ticket {_ownerdetailvm.EventId}: FlagEventPicture", String.Empty, new string[] { AppSettings.InfoCallevioContact });
                }
                if (pickaction == "Event description")
                {
                    await Email.ComposeAsync($"Ticket {_ownerdetailvm.EventId}: Flag EventDescription", String.Empty, new string[] { AppSettings.InfoCallevioContact });
                }
                if (pickaction == "This event is offensive")
                {
                    await Email.ComposeAsync($"Ticket {_ownerdetailvm.EventId}: FlagEvent", String.Empty, new string[] { AppSettings.InfoCallevioContact });
                }

            }
            else
            {
                await this.DisplayAlert("Oops!", "Something went wrong", "Go back");
            }

        }

        /// <summary>
        /// keepid and FriendsId3 are read from the fields when the picker disappears, not when it
        /// is pushed, so the values a "PopUpFriendsInt" message delivers in the meantime are the
        /// ones used.
        /// </summary>
        private async void InviteFriendsClicked(object sender, EventArgs e) // upon tapping the invitefriends button
        {
            var FriendsPage = new InterestInviteFriendsList(og_friendlist,
                _ownerdetailvm.EventId, "Private");

            FriendsPage.Disappearing += async (sender2, e2) => //when the page disappears (i.e. back button is pressed)
            {
                await InviteFriendsConfirm(this.keepid, this.FriendsId3); //on disappearing, trigger InviteFriendsConfirm passing in the list of friends keepid as a param
            };

            await Navigation.PushAsync(FriendsPage);

        }

        /// <summary>
        /// The guest page gets a copy of the non-member list. When it closes, the view model's list
        /// is replaced with a copy of the page's guestlist, so guests removed there also vanish
        /// from CvGuestsPic. With no such guests, tapping does nothing.
        /// </summary>
        public async void GuestListTapped(object sender, EventArgs e)
        {
            PrivateEventInterestedUsers IntUsersPage;
            //only do the following is if the count of interested peilple is more than 0
            if ((_ownerdetailvm.interested_people_nongroupmembers.ToList()).Count() > 0)
            {
                IntUsersPage = new PrivateEventInterestedUsers(_ownerdetailvm.interested_people_nongroupmembers.ToList(), _ownerdetailvm.EventPicSource, _ownerdetailvm.Name);

                IntUsersPage.Disappearing += (object sender2, EventArgs e2) => { // note: in the intuserspage, when someone is tapped, it is removed from the intuserspage collectionview's itemssource
                    _ownerdetailvm.interested_people_nongroupmembers = new List<InterestedPeopleClass>(IntUsersPage.guestlist);
                    CvGuestsPic.ItemsSource = _ownerdetailvm.interested_people_nongroupmembers;
                };

                await Navigation.PushAsync(IntUsersPage);

            }
            
        }

        public async void LeaveEventFriendClicked(object sender, EventArgs e)
        {
            bool answer = await this.DisplayAlert("Wait!", "Are you sure you want to leave this event?", "Yes, I'm sure", "No, Go back");

            if (answer == true)
            {
                // A false result shows the error alert and keeps the page open. On success, a
                // "RemoveOwnerEvent" message carrying only the event id is sent, and the page is
                // then removed from the navigation stack.
                if (await APIService.FriendLeaveEvent(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.eventId) == false)
                {
                    await this.DisplayAlert("Oops!", "Something went wrong", "Go back");
                }

                else
                {
                    var privateEvent = new FenleRen.Models.Private_Event()
                    {
                        id = _ownerdetailvm.eventId,

                    };
                    //remove the event 
                    MessagingCenter.Send<Private_Event>(privateEvent, "RemoveOwnerEvent");
                    //send a notification to other pages saying that an event has been left
                    await this.DisplayAlert("Sorry to see you go!", "You have been removed from this event", "Go back");

                    //also get back to the eventspage
                    Navigation.RemovePage(this);
                }
            }
        }
        /// <summary>
        /// Returns true only after the API accepts the merged friend list. Both keepid and
        /// FriendsId3 must hold someone other than the current user, or it returns false with no
        /// alert or popup. Each exit that shows an alert clears both lists, so a later call starts
        /// from whatever the next message delivers.
        /// </summary>
        public async Task<bool> InviteFriendsConfirm(List<Guid> keepid, List<Guid> FriendsId3)
        {
            var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            //do a check to see if anything's even there lol
            if (keepid.Count() > 0 & FriendsId3.Where(u => u != userId).Count() > 0) //if anything's there (comparing the guid of the owner with FriendsId3)
            {
                // The loading text is singular or plural depending only on how many ids keepid
                // holds.
                if (keepid.Count() == 1)
                {
                    await Navigation.PushPopupAsync(new LoadingEventCreation("Adding your friend to your group..."));
                }
                else
                {
                    await Navigation.PushPopupAsync(new LoadingEventCreation("Adding your friends to your group..."));
                }

                //first, modify the friendsid3 list and take out the owner's guid
                if (keepid.Where(u => u != userId).Count() > 0) //if you're inviting at least one friend
                {
                    // The user's own id is removed from FriendsId3 and from the merged list of
                    // og_friendlist plus keepid. For example, og {A,B} and keepid {B,C} give
                    // A,B,B,C, and Distinct turns that into the string "A,B,C". List.Remove drops
                    // only the first match.
                    FriendsId3.Remove(Guid.Parse(Preferences.Get("user_id", string.Empty)));
                    var UpdatedList_with_user = og_friendlist.Concat(keepid).ToList();
                    UpdatedList_with_user.Remove(Guid.Parse(Preferences.Get("user_id", string.Empty)));

                    //Setup the friend string to add
                    var FriendToAdd2 = string.Join(",", UpdatedList_with_user.Distinct());


                    //Create the new friendgroupId
                    var newfriendgroupId = Guid.Empty;
                    // Group id choice: empty when nobody remains in the list, a fresh Guid when
                    // the owner has no group yet, and otherwise the owner's existing group id is
                    // reused.
                    if (UpdatedList_with_user.Count == 0)
                    {
                        newfriendgroupId = Guid.Empty;
                    }
                    else if (UpdatedList_with_user.Count > 0 & _ownerdetailvm.ownerFriendGroupId == Guid.Empty)
                    {
                        newfriendgroupId = Guid.NewGuid();
                    }
                    else if (UpdatedList_with_user.Count > 0 & _ownerdetailvm.ownerFriendGroupId != Guid.Empty)
                    {
                        newfriendgroupId = _ownerdetailvm.ownerFriendGroupId;
                    }

                    //send the invitation request with the guids. 
                    if (await APIService.UpdateOwnerFriends(userId, _ownerdetailvm.eventId, FriendToAdd2, newfriendgroupId) == false)
                    {
                        // On an API failure the loading popup is closed; the empty catch tolerates
                        // there being no popup left to pop.
                        await this.DisplayAlert("Oops!", "Something went wrong", "Go back");
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch { }
                        keepid.Clear();
                        FriendsId3.Clear();
                        return false;
                    }
                    


                    // Stored before sending, so receivers of "CreateFriendsChatPage" get the group
                    // id that was just posted.
                    _ownerdetailvm.ownerFriendGroupId = newfriendgroupId; //update the ownerfriendgroupid
                    MessagingCenter.Send<Private_Event>(new Private_Event() { id = _ownerdetailvm.eventId, OwnerFriendGroupId = _ownerdetailvm.ownerFriendGroupId }, "CreateFriendsChatPage"); 

                    foreach (var i in keepid.Where(u => u != userId))
                    {
                        // Each new id must be a key in FriendDictComplete, the dictionary
                        // delivered with the picker message, or the indexer throws
                        // KeyNotFoundException. FriendListDict.Add also throws if the id is
                        // already a key.
                        _ownerdetailvm.invited_friends.Add(new Models.FriendInfoClass() { friendid = i, friendpic = (FriendDictComplete[i].FriendPicURL) });
                        _ownerdetailvm.FriendListDict.Add(i, new CollectionFriendsList()
                                                             {
                                                                 Friendid = (FriendDictComplete[i].Friendid),
                                                                 Friendname = (FriendDictComplete[i].Friendname),
                                                                 FriendPicURL = (FriendDictComplete[i].FriendPicURL)
                                                             });

                              //add the new people invited to the itemssource of the collectionview.
                              //get their guids as well as their source and their names from the FriendDictComplete dictionary. 
                              //add guids to og_friendlist as well.
                              //og_friendlist needs to be updated to match what the owner has
                        og_friendlist.Add(i);

                    }

                    // Rebinds to the whole invited_friends list, without the owner filter that
                    // OnAppearing applies.
                    CvFriendsPic.ItemsSource = _ownerdetailvm.invited_friends;
                    ScrollFriends.IsVisible = true;
                    NoFriendsLbl.IsVisible = false;



                    //Reset everything
                    await this.DisplayAlert("Success!", "Your event was updated", "Continue");
                    try
                    {
                        await Navigation.PopPopupAsync();
                    }
                    catch { }
                    if (_ownerdetailvm.FriendListDict.Count != 0)
                    {
                        // Republished so other readers of the application property see the newly
                        // added friends.
                        Xamarin.Forms.Application.Current.Properties["FriendListDict"] = _ownerdetailvm.FriendListDict; //set the FriendListDict to the elements of the one in the VM
                    }

                    // The picker fields and the friend dictionary are emptied so the next invite
                    // round uses only fresh message data.
                    keepid.Clear();
                    FriendsId3.Clear();
                    FriendDictComplete.Clear();
                    //update the existing chat page to match the new group members
                    MessagingCenter.Send<string>("update", "UpdateGroupMembers");

                    return true;


                }

                // Reached when every id in keepid is the current user's own.
                await this.DisplayAlert("Oops!", "Something went wrong", "Go back");

                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch { }
                keepid.Clear();
                FriendsId3.Clear();
                return false;

            }
            return false;
           


        }

        /// <summary>
        /// Opens the preferences editor: acrylic frame style, Update button hidden, input stack and
        /// grid enabled. btnCancelUpdateClicked and both outcomes of the confirm handler reverse
        /// exactly these settings.
        /// </summary>
        void btnUpdatePrefClicked(object sender, EventArgs e)
        {
            SharpnadoFrame.Style = ((Style)App.Current.Resources["AcrylicFrame"]);
            btnUpdatePref.IsEnabled = false;
            btnUpdatePref.IsVisible = false;
            StackUpdateInterest.IsEnabled = true;
            StackUpdateInterest.IsVisible = true;
            GridPref.IsEnabled = true;
        }

        private async void btnUpdateGenderClicked(object sender, EventArgs e)
        {
            var popup = new PopUpPageGender();
            // The label is refreshed from the "SelectedGender" setting when the popup closes; the
            // popup returns nothing directly.
            popup.Disappearing += (object sender2, EventArgs e2) => //when the page disappears (i.e. back button is pressed)
           {
               UpdateGenderLabel();
           };

            await Navigation.PushPopupAsync(popup);

        }

        private void UpdateGenderLabel()
        {
            string savedCollection = CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty);

            // Turns the stored array text into one item per line: ["A","B"] becomes "A\nB". An
            // empty setting leaves the label empty.
            savedCollection = savedCollection.Replace("[", "").Replace("]", "").Replace("\"", "").Replace(",", "\n");
            EventGenderList.Text = savedCollection;
        }

        private void MinAgeChanged(object sender, EventArgs e)
        {
            // Live check of MinAge. Null, empty or non-numeric text, and values under 18, each
            // write a warning; a number of 18 or more clears WarningAge. With "17", TryParse
            // succeeds, the under-18 warning is set and the clearing branch is skipped. Because
            // MinAge and MaxAge share WarningAge, a valid value in one clears a warning set by the
            // other.
            var result = 0; // check if the min age is an integer

            if (MinAge.Text != null)
            {

                if (MinAge.Text.Length > 0)
                {
                    if (int.TryParse(MinAge.Text, out result))
                    {
                        var MinAgetmp = Int32.Parse(MinAge.Text);
                        WarningAge.Text = "";
                        if (MinAge.Text == string.Empty)
                        {
                            WarningAge.Text = "Please enter a minimum age";
                        }

                        if (MinAgetmp < 18)
                        {

                            WarningAge.Text = "Guests must be at least 18!";
                        }

                        if (MinAge.Text != string.Empty && MinAgetmp > 17)
                        {
                            WarningAge.Text = "";

                        }
                    }
                    else
                    {
                        //if its not an int
                        WarningAge.Text = "Please enter a minimum age";
                    }
                }
                else
                {
                    WarningAge.Text = "Please enter a minimum age";
                }
            }
            else
            {
                WarningAge.Text = "Please enter your age preferences";
            }
        }
        private void MaxAgeChanged(object sender, EventArgs e)
        {
            // Same checks as for MinAge, but the error branches also make WarningAge visible.
            // There is no upper bound and no comparison with MinAge here; the confirm handler
            // checks that max is at least min.
            var result = 0; // check if the max is an integer

            if (MaxAge.Text != null)
            {
                if (MaxAge.Text.Length > 0)
                {
                    if (int.TryParse(MaxAge.Text, out result))
                    {
                        var MaxAgetemp = Int32.Parse(MaxAge.Text);

                        if (MaxAgetemp < 18)
                        {
                            WarningAge.Text = "Guests must be at least 18!";
                        }

                        if (MaxAge.Text != string.Empty && MaxAgetemp > 17)
                        {
                            WarningAge.Text = "";

                        }
                    }
                    else
                    {
                        // if maxage is not an int
                        WarningAge.IsVisible = true;

                        WarningAge.Text = "Please enter a maximum age";
                    }
                }
                else
                {
                    // if maxage is empty
                    WarningAge.IsVisible = true;

                    WarningAge.Text = "Please enter a maximum age";
                }
            }
            else
            {
                WarningAge.IsVisible = true;
                WarningAge.Text = "Please enter your age preferences";
            }
        }

        private void MinSizeChanged(object sender, EventArgs e)
        {
            // Values below 2 set a warning and make it visible. Any parsed value of 2 or more
            // clears WarningSize, so "11" clears the warning here; the upper limit of 10 is
            // enforced only in the confirm handler.
            var result = 0; // check if the min size is an integer

            if (MinSize.Text != null)
            {

                if (MinSize.Text.Length > 0)
                {
                    if (int.TryParse(MinSize.Text, out result))
                    {

                        var MinSizetmp = Int32.Parse(MinSize.Text);

                        if (MinSizetmp < 2)
                        {
                            WarningSize.IsVisible = true;
                            WarningSize.Text = "Number of people to meet must be between 2 and 10!";
                        }

                        if (MinSize.Text != string.Empty && MinSizetmp > 1)
                        {
                            WarningSize.Text = "";

                        }
                    }
                    else
                    {
                        //if its not an int
                        WarningSize.IsVisible = true;
                        WarningSize.Text = "Please enter group size preferences";
                    }
                }
                else
                {
                    WarningSize.IsVisible = true;
                    WarningSize.Text = "Please enter group size preferences";

                }
            }
            else
            {
                WarningSize.IsVisible = true;
                WarningSize.Text = "Please enter group size preferences";
            }
        }
        private void MaxSizeChanged(object sender, EventArgs e)
        {
            // Warns for values below 1 or above 10, and clears WarningSize only for 2 through 10.
            // For example, "15" gets the range warning, while "1" neither warns nor clears, so
            // WarningSize keeps whatever text it held.
            var result = 0; // check if the max is an integer

            if (MaxSize.Text != null)
            {
                if (MaxSize.Text.Length > 0)
                {
                    if (int.TryParse(MaxSize.Text, out result))
                    {
                        var MaxSizetmp = Int32.Parse(MaxSize.Text);

                        if (MaxSizetmp < 1)
                        {

                            WarningSize.Text = "Please enter a maximum number of people to meet";


                        }
                        if (MaxSizetmp > 10)
                        {
                            WarningSize.Text = "Number of people must be between 2 and 10 people";
                        }





                        if (MaxSize.Text != string.Empty && MaxSizetmp > 1 && MaxSizetmp < 11)
                        {
                            WarningSize.Text = "";
                        }
                    }
                    else
                    {
                        // if maxsize is not an int

                        WarningSize.Text = "Please enter group size preferences";
                    }
                }
                else
                {
                    // if maxsize is empty

                    WarningSize.Text = "Please enter group size preferences";
                }
            }
            else
            {

                WarningSize.Text = "Please enter group size preferences";
            }
        }
    }
}

/*
 * Drives a private event's detail screen. On first appearance it loads the invited friends and
 * interested guests through the view model, fills the friend and guest strips and sets up the
 * owner-friend group chat. The detailsLoaded flag and the id snapshots og_friendlist and
 * og_guestlist let later appearances skip that work. Inviting goes through an invite page whose
 * disappearance hands the chosen ids to InviteFriendsConfirm, which saves the merged friend list
 * through APIService and announces it with MessagingCenter. Other handlers report the event by
 * email, let a friend leave, open the guest list and check typed age and group-size values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using FenleRen.ViewModels;
using Microsoft.AspNetCore.SignalR.Client;
using FenleRen.Services;
using FenleRen.Models;

using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.UI.Views;

namespace FenleRen.Views
{
    public partial class OwnerDetailPage : ContentPage
    {
        /// <summary>
        /// Runs on every appearance, but the loading block runs only until detailsLoaded is set.
        /// Returning from the chat, guest or invite pages therefore does not reload data or append
        /// the ids to the snapshot lists a second time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_ownerdetailvm.detailsLoaded == false)
            {
                _ownerdetailvm.OnAppearing();

                // Expects a stored user_id, because Guid.Parse throws on an empty or malformed
                // string.
                Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));


                // Friends and guests are fetched only if the view model does not already hold
                // them. After the fetch, a stored ResponseCode of "Login again" sends the user to
                // the login popup.
                if(_ownerdetailvm.CheckFriendsGuestsLoaded() == false)
                {
                    // Load friends and guests
                    await _ownerdetailvm.LoadFriendsGuests();

                    // Check for banned user
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                    }
                }

                // Only a viewer who is not the owner sees the host block. The owner's picture and
                // name come from the invited_friends entry whose friendid is the owner.
                // FirstOrDefault yields null if there is no such entry, so the label then reads
                // just "Hosted by ".
                if (userId != _ownerdetailvm.ownerId)
                {
                    SharpnadoFrameCv.IsVisible = true;
                    OwnerPic.IsVisible = true;
                    RowOwnerName.Height = new GridLength(1, GridUnitType.Star);
                    OwnerPic.Source = (from u in _ownerdetailvm.invited_friends where u.friendid==_ownerdetailvm.ownerId select u.friendpicsource).FirstOrDefault();
                    OwnerName.Text = "Hosted by " + (from u in _ownerdetailvm.invited_friends where u.friendid == _ownerdetailvm.ownerId select u.friendname).FirstOrDefault();

                }

                // These snapshots hold the ids present when the page first loaded.
                // InviteFriendsClicked and InviteFriendsConfirm then treat them as the
                // already-invited set.
                foreach(FriendInfoClass x in this._ownerdetailvm.invited_friends)
                {
                    this.og_friendlist.Add(x.friendid);
                }

                foreach(InterestedPeopleClass x in this._ownerdetailvm.interested_people)
                {
                    this.og_guestlist.Add(x.person_id);
                }

                // The friend dictionary is shared through the application properties only when it
                // has entries, so an empty result does not overwrite an earlier value.
                if(this._ownerdetailvm.FriendListDict.Count != 0)
                {
                    Application.Current.Properties["FriendListDict"] = _ownerdetailvm.FriendListDict;

                }
                // Set properties here 
                if (((from u in _ownerdetailvm.invited_friends where u.friendid != _ownerdetailvm.ownerId select u).Count()) > 0)
                {
                    CvFriendsPic.ItemsSource = (from u in _ownerdetailvm.invited_friends where u.friendid != _ownerdetailvm.ownerId select u);
                }
                else
                {
                    ScrollFriends.IsVisible = false;
                    NoFriendsLbl.IsVisible = true;
                }

                // Without interested people, the strip and the entry point to the full guest list
                // are both hidden and disabled, so GuestListTapped cannot be reached from here.
                if ((_ownerdetailvm.interested_people).Count() > 0)
                {
                    CvGuestsPic.ItemsSource = _ownerdetailvm.interested_people;
                }
                else
                {

                    ScrollGuests.IsVisible = false;
                    NoInterestedLbl.IsVisible = true;
                    OpenIntUsersStack.IsEnabled = false;
                    OpenIntUsersStack.IsVisible = false;
                }

                // The flags are set before the chat decision, so the chat setup below runs once
                // per page instance.
                doneLoading = true;
                _ownerdetailvm.detailsLoaded = true;


                // This count includes the owner's own entry, so any invited entry is enough to
                // show and connect the group chat.
                if((_ownerdetailvm.invited_friends).Count() == 0)
                {
                    FriendsChatStack.IsVisible = false;
                    FriendsChatStack.IsEnabled = false;
                }
                else
                {
                    UpdateChatRoom();
                }

            }
            // The event id and binding context are set on every appearance, including those that
            // skip the loading block.
            eventId = _ownerdetailvm.eventId;
            BindingContext = _ownerdetailvm;
        }

        private async void FlagEvent_Clicked(object sender, EventArgs e)
        {
            // Reporting needs a real event id; an empty id only shows an error. Each choice opens
            // a mail draft to the contact address, with the event id in the subject. Cancel or
            // dismissing the sheet matches none of the three options and sends nothing.
            if (_ownerdetailvm.EventId != Guid.Empty)
            {
                var result = await DisplayActionSheet("What do you want to report:", "Cancel", null, "Event picture", "Event description", "This event is offensive");
                if (result=="Event picture")
                {
                    await Email.ComposeAsync("Ticket " + this._ownerdetailvm.EventId.ToString() + ": FlagEventPicture", string.Empty, AppSettings.InfoCallevioContact);
                }
                if (result == "Event description")
                {
                    await Email.ComposeAsync("Ticket " + this._ownerdetailvm.EventId.ToString() + ": Flag EventDescription", string.Empty, AppSettings.InfoCallevioContact);
                }
                if (result == "This event is offensive")
                {
                    await Email.ComposeAsync("Ticket " + this._ownerdetailvm.EventId.ToString() + ": FlagEvent", string.Empty, AppSettings.InfoCallevioContact);
                                        
                }
            }
            else
            {
                await DisplayAlert("Oops!", "Something went wrong", "Go back");
            }
        }
         
        
        
        /// <summary>
        /// Fills the chat view model of the page's FriendChatPage with the current user's id, first
        /// name and picture, using the default picture when no URL is stored. The room is the
        /// event's owner-friend group id. The service properties must be updated before the connect
        /// command runs, because the connection reads them. ICommand.Execute does not wait, so
        /// connecting and fetching earlier messages are only started here.
        /// </summary>
        void UpdateChatRoom()
        {
            Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            string userName = Preferences.Get("user_FirstName", string.Empty);

            // Chat vm 
            this.FriendChatPage.ChatVm.UserId = userId;
            this.FriendChatPage.ChatVm.UserName = userName;

            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
            {
                this.FriendChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
            }
            else
            {
                this.FriendChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
            }

            this.FriendChatPage.ChatVm.TypeChat = "OwnerFriendGroupChatRoom";
            this.FriendChatPage.ChatVm.ChatRoomId = _ownerdetailvm.OwnerFriendGroupId;
            this.FriendChatPage.ChatVm.EventId = _ownerdetailvm.EventId;
            this.FriendChatPage.ChatVm.UpdateChatServiceProperties();
            this.FriendChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
            this.FriendChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null); 

        }


        /// <summary>
        /// Pushes the same FriendChatPage instance that UpdateChatRoom or InviteFriendsConfirm
        /// already configured, so the room and user settings carry over.
        /// </summary>
        private async void FriendsChatClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(FriendChatPage);


        }

        /// <summary>
        /// Needs a stored user_id, since Guid.Parse throws otherwise. Declining the prompt or a
        /// failed API call leaves the page as it is. On success, the event id is broadcast as
        /// "RemoveOwnerEvent" so listeners can drop the event. The page then takes itself off the
        /// navigation stack.
        /// </summary>
        public async void LeaveEventFriendClicked(object sender, EventArgs e)
        {
            Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

            bool answer = await DisplayAlert("Wait!", "Are you sure you want to leave this event?", "Yes, I'm sure", "No, Go back");
            if (answer == true)
            {
                bool result = await APIService.FriendLeaveEvent(userId, _ownerdetailvm.eventId);

                if (result == false)
                {
                    await DisplayAlert("Oops!", "Something went wrong", "Go back");
                    return;
                }
                else
                {
                    MessagingCenter.Send<Private_Event>(new Private_Event { id = _ownerdetailvm.eventId }, "RemoveOwnerEvent");

                    await DisplayAlert("Sorry to see you go!", "You have been removed from this event", "Go back");

                    this.Navigation.RemovePage(this);
                }
            }
            else
            {
                return;
            }

        }




        /// <summary>
        /// Opens the full guest page only when there are guests, passing it a copy of the list.
        /// When that page disappears, its guestlist replaces interested_people in a new
        /// ObservableCollection and is rebound to the strip, so removals made there show here.
        /// </summary>
        public async void GuestListTapped(object sender, EventArgs e)
        {
            if(_ownerdetailvm.interested_people.ToList().Count() > 0)
            {
                PrivateEventInterestedUsers IntUsersPage = new PrivateEventInterestedUsers(_ownerdetailvm.interested_people.ToList(),_ownerdetailvm.EventPicSource, _ownerdetailvm.Name);

                IntUsersPage.Disappearing += (sender2, e2) =>
                {
                    this._ownerdetailvm.interested_people = new ObservableCollection<InterestedPeopleClass>(IntUsersPage.guestlist);
                    CvGuestsPic.ItemsSource = _ownerdetailvm.interested_people;

                };


                await Navigation.PushAsync(IntUsersPage);
            }
        }







        /// <summary>
        /// The invite page gets the current invited-id snapshot, the event id and the type
        /// "Private". When it disappears, the keepid and FriendsId3 fields are read as they are at
        /// that moment and passed to InviteFriendsConfirm.
        /// </summary>
        private async void InviteFriendsClicked(object sender, EventArgs e)
        {
            InterestInviteFriendsList InviteFriendsPage = new InterestInviteFriendsList(this.og_friendlist, _ownerdetailvm.EventId,"Private");
            InviteFriendsPage.Disappearing += async (sender2, e2) =>
            {
                // Update interest invited people
                await InviteFriendsConfirm(keepid, FriendsId3);
            };
            await Navigation.PushAsync(InviteFriendsPage);
        }


        /// <summary>
        /// Disables the page content while it works; every return path enables it again. Nothing
        /// happens unless keepid is non-empty and FriendsId3 holds someone other than the user. The
        /// non-short-circuit &amp; evaluates both counts. The loading text is singular when keepid
        /// has exactly one id, counting the user if present.
        /// </summary>
        public async Task<bool> InviteFriendsConfirm(List<Guid> keepid, List<Guid> FriendsId3)
        {
            Content.IsEnabled = false;
            Guid user_id = Guid.Parse(Preferences.Get("user_id", string.Empty));


            if((keepid.Count() > 0) & ((from u in FriendsId3 where u != user_id select u).Count() > 0))
            {
                if (keepid.Count() == 1)
                {
                    await Navigation.PushPopupAsync(new LoadingEventCreation("Adding your friend to the event..."), true);
                }
                else
                {
                    await Navigation.PushPopupAsync(new LoadingEventCreation("Adding your friends to the event..."), true);
                }

                // Counts the chosen ids other than the current user. If keepid holds only the
                // user, the else branch reports an error and clears both lists.
                int count = keepid.Where(u=>u!=user_id).Count();

                if (count > 0)
                {

                    // List.Remove drops only the first occurrence of the user's id.
                    FriendsId3.Remove(user_id);


                    // Update owner_friends table for this event
                    List<Guid> concatlist;
                    // Merges the earlier invited ids with the new choice and removes the user's
                    // first occurrence. Distinct then yields the comma list. Example:
                    // og_friendlist [A,B], keepid [B,C,U] gives [A,B,B,C,U], then [A,B,B,C], then
                    // "A,B,C". In this branch keepid has an id other than the user, so the list is
                    // never empty here. An existing group id is kept, and an empty one is replaced
                    // by a new Guid.
                    concatlist = og_friendlist.Concat(keepid).ToList();
                    concatlist.Remove(user_id);
                    string allfriends = String.Join(",", concatlist.Distinct());
                    Guid newgroupid = _ownerdetailvm.OwnerFriendGroupId;
                    if(concatlist.Count == 0)
                    {
                        newgroupid = Guid.Empty;
                    }
                    else if (concatlist.Count > 0 && newgroupid == Guid.Empty) { newgroupid = Guid.NewGuid(); }

                    bool result = await APIService.UpdateOwnerFriends(user_id, _ownerdetailvm.eventId, allfriends, newgroupid);

                    // On failure, the loading popup is closed inside a try because popping with no
                    // popup on the stack can throw. Nothing is cleared here, so the same selection
                    // is still present.
                    if (result == false)
                    {
                        Content.IsEnabled = true;
                        await DisplayAlert("Oops!", "Something went wrong", "Go back");
                        try
                        {
                            await Navigation.PopPopupAsync(true);
                        }
                        catch
                        {

                        }
                        return false;
                    }
                    else
                    {
                        // Each new id must be a key of FriendDictComplete, because the indexer
                        // throws for a missing key. It must not already be a key of
                        // FriendListDict, because Dictionary.Add throws on a duplicate.
                        _ownerdetailvm.OwnerFriendGroupId = newgroupid;

                        foreach (Guid x in keepid.Where(u => u != user_id))
                        {
                            // Add to viewmodel list of invited friends
                            this._ownerdetailvm.invited_friends.Add(new FriendInfoClass {friendid=x,friendpic = this.FriendDictComplete[x].FriendPicURL});

                            this._ownerdetailvm.FriendListDict.Add(x, new CollectionFriendsList { Friendid = FriendDictComplete[x].Friendid, Friendname = FriendDictComplete[x].Friendname, FriendPicURL = FriendDictComplete[x].FriendPicURL });
                            // foreach new friend invited, add to og_friendlist
                            og_friendlist.Add(x);
                        }

                        // Removes duplicate friendid entries and keeps the first of each. Setting
                        // ItemsSource to null first makes the view drop its old items before the
                        // new collection is bound.
                        _ownerdetailvm.invited_friends = new ObservableCollection<FriendInfoClass>(_ownerdetailvm.invited_friends.GroupBy(u => u.friendid).Select(u => u.First()));
                        CvFriendsPic.ItemsSource = null;
                        CvFriendsPic.ItemsSource = _ownerdetailvm.invited_friends;

                        // A hidden chat stack means there were no invited friends on load, so the
                        // chat was never set up. It is configured and connected now, the same way
                        // as in UpdateChatRoom but without fetching earlier messages.
                        if (FriendsChatStack.IsVisible == false)
                        {
                            FriendsChatStack.IsVisible = true;
                            FriendsChatStack.IsEnabled = true;

                            string userName = Preferences.Get("user_FirstName", string.Empty);

                            this.FriendChatPage.ChatVm.UserId = user_id;
                            this.FriendChatPage.ChatVm.UserName = userName;

                            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
                            {
                                this.FriendChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
                            }
                            else
                            {
                                this.FriendChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
                            }

                            this.FriendChatPage.ChatVm.TypeChat = "OwnerFriendGroupChatRoom";
                            this.FriendChatPage.ChatVm.ChatRoomId = _ownerdetailvm.OwnerFriendGroupId;
                            this.FriendChatPage.ChatVm.EventId = _ownerdetailvm.EventId;
                            this.FriendChatPage.ChatVm.UpdateChatServiceProperties();
                            this.FriendChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);

                        }

                        ScrollFriends.IsVisible = true;
                        NoFriendsLbl.IsVisible = false;

                        Content.IsEnabled = true;
                        await DisplayAlert("Success!", "Your event was updated", "Continue");
                        try
                        {
                            await Navigation.PopPopupAsync(true);
                        }
                        catch
                        {

                        }

                        // The shared copy of the friend dictionary is refreshed so other pages see
                        // the new friends.
                        if (this._ownerdetailvm.FriendListDict.Count != 0)
                        {
                            Application.Current.Properties["FriendListDict"] = _ownerdetailvm.FriendListDict;

                        }

                        // Clearing the selection and lookup means a later disappearance of the
                        // invite page with no new choice goes to the early false return. The
                        // message carries the event id and the possibly new group id so listeners
                        // can update their copy.
                        keepid.Clear();
                        FriendsId3.Clear();
                        FriendDictComplete.Clear();

                        // Send a message to Reorder Event Pages on the Events Page
                        MessagingCenter.Send<Private_Event>(new Private_Event { id = _ownerdetailvm.eventId, OwnerFriendGroupId = newgroupid }, "EditOwnerEventFriends");



                        return true;

                    }
                }
                else
                {
                    Content.IsEnabled = true;

                    await DisplayAlert("Oops!", "Something went wrong", "Go back");

                    try
                    {
                        await Navigation.PopPopupAsync(true);
                    }
                    catch
                    {

                    }

                    keepid.Clear();
                    FriendsId3.Clear();
                    return false;
                }
            }
            
            // This path was reached without a loading popup, so only the content is enabled again.
            Content.IsEnabled = true;
            return false;


            
        }

        /// <summary>
        /// Switches the preferences frame to the AcrylicFrame resource style and swaps the update
        /// button for the editing stack and enabled grid. Nothing is saved here.
        /// </summary>
        private void btnUpdatePrefClicked(object sender, EventArgs e)
        {
            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrame"];
            btnUpdatePref.IsEnabled = false;
            btnUpdatePref.IsVisible = false;
            StackUpdateInterest.IsEnabled = true;
            StackUpdateInterest.IsVisible = true;
            GridPref.IsEnabled = true;

        }

        /// <summary>
        /// The label is refreshed when the gender popup closes, since the popup's choice is read
        /// back from settings.
        /// </summary>
        private async void btnUpdateGenderClicked(object sender, EventArgs e)
        {
            PopUpPageGender genderpop = new PopUpPageGender();
            genderpop.Disappearing += (sender2, e2) =>
            {
                UpdateGenderLabel();
            };
            await PopupNavigation.Instance.PushAsync(genderpop);
        }


        /// <summary>
        /// Turns the stored selection into one item per line by removing brackets and quotes and
        /// replacing commas with line breaks. Example: ["Female","Male"] becomes Female, a line
        /// break, then Male.
        /// </summary>
        void UpdateGenderLabel()
        {
            string gender_pref = CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty);
            gender_pref = (gender_pref).Replace("[", "").Replace("]", "").Replace("\"","").Replace(",", "\n");
            EventGenderList.Text = gender_pref;
        }

        /// <summary>
        /// Checks run in order: no text, empty text, text that is not an int, then the numeric
        /// value. Example: "17" shows the age warning and "18" clears it. A number too large for
        /// int fails TryParse and asks for a minimum age. The maximum-age handler writes to the
        /// same WarningAge label, so the field edited last sets the message.
        /// </summary>
        void MinAgeChanged(System.Object sender, System.EventArgs e)
                {
                    int n = 0;
                    if(MinAge.Text != null)
                {
                    if (MinAge.Text.Length > 0)
                {
                    if (int.TryParse(MinAge.Text, out n))
                    {
                        int age = int.Parse(MinAge.Text);
                        WarningAge.Text = "";
                        if (MinAge.Text == string.Empty)
                        {
                            WarningAge.Text = "Please enter a minimum age";
                        }
                        if (age < 18)
                        {

                            WarningAge.Text = "Guests must be at least 18!";
                        }

                        if (((MinAge.Text != string.Empty) & (age > 17)))
                        {
                            WarningAge.Text ="";


                        }
                    }
                    else
                        WarningAge.Text = "Please enter a minimum age";
            }
                else
                    WarningAge.Text = "Please enter a minimum age";
            }
            else
            WarningAge.Text = "Please enter your age preferences";

                }

        /// <summary>
        /// Mirrors the minimum check: a value under 18 warns and 18 or more clears the warning. On
        /// the non-numeric paths it also makes the label visible. It has no upper limit and no
        /// comparison with the minimum.
        /// </summary>
        void MaxAgeChanged(System.Object sender, System.EventArgs e)
        {
            int n = 0;
            if (MaxAge.Text != null)
            {
                if (MaxAge.Text.Length > 0)
                {
                    if (int.TryParse(MaxAge.Text, out n))
                    {
                        int age = int.Parse(MaxAge.Text);
                        if (age < 18)
                        {

                            WarningAge.Text = "Guests must be at least 18!";
                        }

                        if (((MaxAge.Text != string.Empty) & (age > 17)))
                        {
                            WarningAge.Text = "";


                        }
                    }
                    else
                    {
                        WarningAge.IsVisible = true;
                        WarningAge.Text = "Please enter a maximum age";
                    }
                }
                else
                {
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


        /// <summary>
        /// A minimum under 2 shows the 2-to-10 range message and makes the label visible. Any value
        /// of 2 or more clears it, because only the lower bound is checked here.
        /// </summary>
        void MinSizeChanged(System.Object sender, System.EventArgs e)
        {
            int n = 0;
            if (MinSize.Text != null)
            {
                if (MinSize.Text.Length > 0)
                {
                    if (int.TryParse(MinSize.Text, out n))
                    {
                        int age = int.Parse(MinSize.Text);
                        if (age < 2)
                        {
                            WarningSize.IsVisible = true;
                            WarningSize.Text = "Number of people to meet must be between 2 and 10!";
                        }

                        if (((MinSize.Text != string.Empty) & (age > 1)))
                        {
                            WarningSize.Text = "";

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
            else
            {
                WarningSize.IsVisible = true;

                WarningSize.Text = "Please enter group size preferences";
            }

        }

        /// <summary>
        /// Example: "0" asks for a maximum, "11" shows the range message and 2 to 10 clears it. A
        /// value of exactly 1 matches none of these branches, so whatever WarningSize already shows
        /// stays.
        /// </summary>
        void MaxSizeChanged(System.Object sender, System.EventArgs e)
        {
            int n = 0;
            if (MaxSize.Text != null)
            {
                if (MaxSize.Text.Length > 0)
                {
                    if (int.TryParse(MaxSize.Text, out n))
                    {
                        int age = int.Parse(MaxSize.Text);
                        if (age < 1)
                        {
                            WarningSize.Text = "Please enter a maximum number of people to meet";

                        }
                        if (age > 10)
                        {
                            WarningSize.Text = "Number of people must be between 2 and 10 people";
                        }

                        if (((MaxSize.Text != string.Empty) & (age > 1) & (age < 11)))
                        {

                            WarningSize.Text = "";

                        }
                    }
                    else
                        WarningSize.Text = "Please enter group size preferences";
                }
                else
                    WarningSize.Text = "Please enter group size preferences";
            }
            else
                WarningSize.Text = "Please enter group size preferences";

        }


    }
}

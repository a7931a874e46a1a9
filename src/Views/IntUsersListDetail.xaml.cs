/*
 * Shows the members of another user or group interested in an event, and lets the signed-in user
 * chat with them, invite them to pre-match, or answer an invite they sent. The constructor takes
 * the member list, the other entity's id and type, and a pre-match flag. Everything else comes
 * from the InterestsDetailViewModel set as BindingContext, which must be in place before the page
 * appears. Pending state lives on the view model as strings: received invites are comma-separated
 * entity ids, and temporary chats are semicolon-separated "entityId:chatRoomId" pairs. One
 * FriendGroupChatPage per page is configured in OnAppearing, pushed by ChatClicked, and recorded
 * when a "FirstMessageSent" message arrives.
 */
using FFImageLoading;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntUsersListDetail : ContentPage
    {
        public ImageSource _eventPicSource;
        /// <summary>
        /// Created once in the constructor and reused: UpdateTempPreMatchedChatRoom configures it
        /// on each appearance, and ChatClicked pushes this same instance.
        /// </summary>
        public FriendGroupChatPage PreMatchChatPage;
        public string _name;
        /// <summary>
        /// Id of the other user or group. It is the key used in the blocked lists, the flagged ids,
        /// both pending-invite strings and ListIntUserGroupsImage.
        /// </summary>
        public Guid EntityId;
        /// <summary>
        /// Copied from the view model's User_Type in OnAppearing and sent to the invite and
        /// temp-chat API calls as the local side's type.
        /// </summary>
        public string LocalUserType;
        /// <summary>
        /// Type of the other entity. The value "user" selects the user wording in messages, and any
        /// other value gets the group wording.
        /// </summary>
        public string GroupUserType;
        public bool AllowPreMatch;
        public List<PublicGroupMembers> _listIntUsers;
        /// <summary>
        /// Member ids built in the constructor. OnAppearing hides the chat and pre-match buttons if
        /// any of them is blocked in either direction. It stays null when the constructor receives
        /// a null list.
        /// </summary>
        public List<Guid> _listIntUsersIds;
        /// <summary>
        /// Guid.Empty means no valid id was stored, and GuestTapped and PreMatchClicked then ask
        /// the user to sign up instead.
        /// </summary>
        public Guid userId;
        /// <summary>
        /// Room id for the temporary chat. It comes from PendingInvit_TempChat when a chat with
        /// EntityId exists, otherwise UpdateTempPreMatchedChatRoom generates a new one.
        /// </summary>
        public Guid NewPreMatchId;
        /// <summary>
        /// Decides whether ChatClicked loads earlier messages. It is set when a stored temp chat is
        /// found or when the first message is recorded.
        /// </summary>
        public bool TempChatAlreadyExists = false;
        /// <summary>
        /// Set when the received-invite action sheet is shown, so OnAppearing does not show it
        /// again when the user returns to the page. It also switches PreMatchClicked from sending
        /// an invite to answering the received one.
        /// </summary>
        public bool InviteMessageShown = false;
        public ImageSource EventPicSource
        {
            get => _eventPicSource;
            set
            {
                _eventPicSource = value;
            }
        }
        public String Name
        {
            get => _name;
            set
            {
                _name = value;
            }
        }

        public List<PublicGroupMembers> ListIntUsers { get; set; }
        public List<Guid> ListIntUsersIds { get; set; }
        List<PublicGroupMembers> _selectedUser;
        /// <summary>
        /// Only ClearSelection touches this list. Member taps are handled from the event arguments
        /// in GuestTapped instead.
        /// </summary>
        public List<PublicGroupMembers> SelectedUser
        {
            get => _selectedUser;
            set
            {
                if (_selectedUser != value)
                {
                    _selectedUser = value;
                }
            }
        }

        /// <summary>
        /// The list argument may be null. In that case ListIntUsersIds is not built and the member
        /// block check in OnAppearing is skipped.
        /// </summary>
        public IntUsersListDetail(List<PublicGroupMembers> listgroupreceived, Guid EntityIdReceived, string UserTypeReceived, bool AllowPreMatchReceived)
        {
            InitializeComponent();

            SelectedUser = new List<PublicGroupMembers>();
            _selectedUser = new List<PublicGroupMembers>();
            ListIntUsers = new List<PublicGroupMembers>();
            PreMatchChatPage = new FriendGroupChatPage();
            try
            {
                // With no stored id the default is an empty string, which Guid.Parse rejects. The
                // catch turns that into Guid.Empty, the signed-out marker.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }
            // On larger screens the member list is centred and given wide margins.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                CvMembers.HorizontalOptions = LayoutOptions.Center;
                CvMembers.Margin = new Thickness(100, 50, 100, 50);
            }

            // Replaces the empty list created above with the caller's list, which may be null.
            ListIntUsers = listgroupreceived;
            EntityId = EntityIdReceived;
            GroupUserType = UserTypeReceived;
            AllowPreMatch = AllowPreMatchReceived;
            if(ListIntUsers != null)
            {
                ListIntUsersIds = ListIntUsers.Select(u => { return u.memberId; }).ToList();
            }
            
        }

        /// <summary>
        /// Fills the header and member list from the view model and decides whether chatting and
        /// pre-matching are offered. It then prepares the temp chat, may ask the user to answer a
        /// received invite, and finally subscribes to "FirstMessageSent". Some early returns in the
        /// invite dialog skip that subscription for this appearance. Because the method is async
        /// void, exceptions from the awaited calls are not returned to any caller.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();


            // This is a direct cast, so any other BindingContext type throws here.
            var _vm = (InterestsDetailViewModel)BindingContext;

            // Clearing the selection lets a tap on the same member raise SelectionChanged again
            // after coming back from a profile page.
            CvMembers.SelectedItem = null;

            EventPic.Source = _vm.EventPicSource;
            PublicEventTitle.Text = _vm.Name;
            CvMembers.ItemsSource = ListIntUsers;
            LocalUserType = _vm.User_Type;

            // The single | operators evaluate every condition. Both buttons are hidden if either
            // side disallows pre-match, the entity is flagged, or it is blocked in either
            // direction. Nothing in this page shows the buttons again.
            if (!_vm.AllowPreMatch | !AllowPreMatch | _vm.FlaggedIds.Contains(EntityId.ToString()) | App.HasBlocked.Contains(EntityId) | App.IsBlockedBy.Contains(EntityId))
            {
                ChatBtn.IsEnabled = false;
                ChatBtn.IsVisible = false;
                PreMatchBtn.IsEnabled = false;
                PreMatchBtn.IsVisible = false;
            }

            // Hides the same buttons when any member of the group is blocked by, or has blocked,
            // the local user.
            if (ListIntUsersIds != null && (ListIntUsersIds.Intersect(App.HasBlocked).Any() || 
                ListIntUsersIds.Intersect(App.IsBlockedBy).Any()))
            {
                ChatBtn.IsEnabled = false;
                ChatBtn.IsVisible = false;
                PreMatchBtn.IsEnabled = false;
                PreMatchBtn.IsVisible = false;
            }

            if (_vm.PendingInvit_TempChat != null && _vm.PendingInvit_TempChat != string.Empty)
            {
                // Parses the temp-chat string into a map. For example, "E1:C1;E2:C2" becomes
                // {E1→C1, E2→C2}. Every pair needs a colon and keys must be unique, otherwise the
                // indexing or ToDictionary throws.
                Dictionary<string, string> keydic_PendingTempChat = _vm.PendingInvit_TempChat.Split(';')
                                                                    .ToDictionary(item => item.Split(':')[0],
                                                                                  item => item.Split(':')[1]);

                if(keydic_PendingTempChat != null)
                {
                    TempChatAlreadyExists = keydic_PendingTempChat.ContainsKey(EntityId.ToString());
                    if (TempChatAlreadyExists)
                    {
                        // Reuses the existing chat room id so the chat page reconnects to the same
                        // room instead of creating a new one.
                        NewPreMatchId = Guid.Parse(keydic_PendingTempChat[EntityId.ToString()]);
                    }
                }
            }

            // Must run after the lookup above, because it reuses NewPreMatchId when this entity
            // already has a temp chat.
            UpdateTempPreMatchedChatRoom();

            // Contains is a substring test on the comma-separated id list. InviteMessageShown
            // keeps the sheet to one showing per page instance.
            if (_vm.PendingInvit_Received != null && _vm.PendingInvit_Received != string.Empty && _vm.PendingInvit_Received.Contains(EntityId.ToString()) && InviteMessageShown == false)
            {
                InviteMessageShown = true;
                // The result is the tapped button's text. "Cancel", "Ask me later" or dismissing
                // the sheet reach the final else, which returns before the subscription below is
                // made.
                string action = await DisplayActionSheet("This group has invited you to pre-match. Do you want to:", "Cancel", null, new string[] { "Accept", "Decline", "Ask me later" });

                if (action == "Accept")
                {
                    if (await DisplayAlert("Pre-Match", "This action will merge your two groups together for this event matching", "Confirm", "Cancel"))
                    {
                        // Checks the inviting entity's credits, using its id and type, before any
                        // merge is attempted.
                        bool canJoinEvent = await APIService.PublicIntInvitePreMatchCheckCredits(_vm.EventId, EntityId, GroupUserType);
                        if (!canJoinEvent)
                        {
                            await DisplayAlert("Oops!", "This group does not have enough credits to confirm this pre-match. Please try again later.", "Go back");
                        }
                        else
                        {
                            // Shows a loading popup during the create call. It is popped only
                            // after the success alert.
                            await this.Navigation.PushPopupAsync(new LoadingEventCreation("Updating interests..."));
                            // A result with a non-empty prematchedid counts as success. A null
                            // result or Guid.Empty shows a generic error.
                            var storepreMatchedData = await APIService.PublicIntCreatePreMatch(_vm.InterestId, EntityId);
                            if (storepreMatchedData != null)
                            {
                                var pre_matchedid = storepreMatchedData.prematchedid;
                                if (pre_matchedid != Guid.Empty)
                                {
                                    if (_vm.PendingInvit_Received != null && _vm.PendingInvit_Received != string.Empty)
                                    {
                                        // Removes this entity from the received-invite list. For
                                        // example, "A,B,C" without B becomes "A,C". List.Remove
                                        // drops only the first match.
                                        List<string> pendinginviteslist = _vm.PendingInvit_Received.Split(',').ToList();
                                        pendinginviteslist.Remove(EntityId.ToString());

                                        _vm.PendingInvit_Received = string.Join(",", pendinginviteslist);
                                    }

                                    // The local side is now a pre-matched group identified by the
                                    // new id, so later screens act as that group.
                                    _vm.User_Type = "pre-matched group";
                                    _vm.LocalEntityId = storepreMatchedData.prematchedid;

                                    await DisplayAlert("Yay!", "Pre-match successful! Please follow our rules of behavior", "Continue");

                                    // PopPopupAsync can throw when no popup is open. The error is
                                    // ignored so navigation still continues.
                                    try
                                    {
                                        await Navigation.PopPopupAsync();
                                    }
                                    catch
                                    {
                                    }

                                    // Returns to the root and opens the interest detail route for
                                    // the same interest, so it reloads with the new pre-matched
                                    // state.
                                    await Navigation.PopToRootAsync();
                                    await Shell.Current.GoToAsync(string.Format($"{nameof(InterestDetailPage)}?interestId={_vm.InterestId}"));
                                }
                                else
                                {
                                    await DisplayAlert("Oops!", "Something went wrong", "Go back");
                                }


                            }
                            else
                            {
                                await DisplayAlert("Oops!", "Something went wrong", "Go back");
                            }
                        }
                    }
                    else
                    {
                        // Cancelling the merge confirmation also returns before the
                        // "FirstMessageSent" subscription is made.
                        return;
                    }
                }
                else if (action == "Decline")
                {
                    string userormsg = string.Empty;
                    if (GroupUserType == "user")
                    {
                        userormsg = $"Flag this user to prevent being matched with them?";
                    }
                    else
                    {
                        userormsg = $"Flag this group to prevent being matched with them?";
                    }
                    // The user's answer to the flag prompt is passed as the last argument of the
                    // decline call.
                    bool flagpendinginvitercheck = await DisplayAlert("Flag", userormsg, "No", "Yes, flag them");
                    bool declinedinvitedata = await APIService.PublicIntDeclinePreMatch(_vm.EventId, EntityId, GroupUserType, _vm.LocalEntityId, _vm.User_Type, flagpendinginvitercheck);

                    // Safe to split because the enclosing condition ensured PendingInvit_Received
                    // is not empty. The entity's id is removed the same way as on accept.
                    List<string> pendinginviteslist = _vm.PendingInvit_Received.Split(',').ToList();
                    pendinginviteslist.Remove(EntityId.ToString());

                    _vm.PendingInvit_Received = string.Join(",", pendinginviteslist);
                    // After a decline the buttons are hidden, so no further chat or invite is
                    // offered on this page.
                    ChatBtn.IsEnabled = false;
                    ChatBtn.IsVisible = false;
                    PreMatchBtn.IsEnabled = false;
                    PreMatchBtn.IsVisible = false;
                }
                else
                {
                    return;
                }
            }

            // When a "FirstMessageSent" message arrives, this records the temp chat with this
            // entity. It stores the pair locally, marks the entity's row as messaged and
            // interacted, and registers the chat on the server. The server call at the end runs in
            // every branch, including when the entity was already listed.
            MessagingCenter.Subscribe<string>(this, "FirstMessageSent", async (value) =>
            {
                if (_vm.PendingInvit_TempChat != string.Empty)
                {
                    // Another substring test. When the entity id already appears, the local string
                    // and row flags are left unchanged.
                    if (!_vm.PendingInvit_TempChat.Contains(EntityId.ToString()))
                    {
                        Dictionary<string, string> keydic_PendingTempChat = _vm.PendingInvit_TempChat.Split(';')
                                                                            .ToDictionary(item => item.Split(':')[0],
                                                                                      item => item.Split(':')[1]);
                        if (keydic_PendingTempChat != null)
                        {
                            if (!keydic_PendingTempChat.ContainsKey(EntityId.ToString()))
                            {
                                keydic_PendingTempChat.Add(EntityId.ToString(), NewPreMatchId.ToString());
                            }

                            // Rebuilds the string from the map. For example, the existing "E1:C1"
                            // plus EntityId E2 and NewPreMatchId C2 gives "E1:C1;E2:C2".
                            var keyValuePair_combined = keydic_PendingTempChat.Select(kvp => kvp.Key + ":" + kvp.Value);
                            _vm.PendingInvit_TempChat = string.Join(";", keyValuePair_combined);
                            TempChatAlreadyExists = true;
                            // First throws if ListIntUserGroupsImage has no row for EntityId, so
                            // that list must contain this entity.
                            _vm.ListIntUserGroupsImage.First(u => u.entityId == EntityId).MessageBool = 1;
                            _vm.ListIntUserGroupsImage.First(u => u.entityId == EntityId).InteractionBool = 1;
                        }
                    }
                }
                else
                {
                    // With no stored temp chats, the string starts with this single pair.
                    _vm.PendingInvit_TempChat = EntityId.ToString() + ":" + NewPreMatchId.ToString();
                    TempChatAlreadyExists = true;
                    _vm.ListIntUserGroupsImage.First(u => u.entityId == EntityId).MessageBool = 1;
                    _vm.ListIntUserGroupsImage.First(u => u.entityId == EntityId).InteractionBool = 1;
                }

                await APIService.PublicIntAddTempChatPreMatch(_vm.EventId, NewPreMatchId, _vm.LocalEntityId, LocalUserType, EntityId, GroupUserType);
            });
        }

        /// <summary>
        /// Disappearing also fires when the chat or profile page is pushed on top. The stack check
        /// keeps the subscription alive then and removes it only once this page has left the stack.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (!Navigation.NavigationStack.Contains(this))
                MessagingCenter.Unsubscribe<string>(this, "FirstMessageSent");
        }

        /// <summary>
        /// Fills the shared chat page's view model for a temporary pre-match chat with this entity:
        /// context ids, the local user's name and picture, and the room id. It connects and loads
        /// history only when a temp chat with this entity is already stored. Otherwise it only
        /// assigns a fresh room id and leaves connecting to ChatClicked.
        /// </summary>
        void UpdateTempPreMatchedChatRoom()
        {
            var _vm = (InterestsDetailViewModel)BindingContext;

            Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

            string UserName = Preferences.Get("user_FirstName", string.Empty);

            PreMatchChatPage.ChatVm.TempPreMatched_UserType = _vm.User_Type;
            PreMatchChatPage.ChatVm.TempPreMatched_InvitedUserType = GroupUserType;
            PreMatchChatPage.ChatVm.TempPreMatched_InterestId = _vm.InterestId;
            PreMatchChatPage.ChatVm.TempPreMatched_OtherEntityId = EntityId;

            PreMatchChatPage.ChatVm.UserId = userId;
            PreMatchChatPage.ChatVm.UserName = UserName;

            // Falls back to the app's default picture when no profile picture URL is stored.
            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
            {
                PreMatchChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
            }
            else
            {
                PreMatchChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
            }

            PreMatchChatPage.ChatVm.TypeChat = "TempPreMatchedGroupPublicChatRoom";
            PreMatchChatPage.ChatVm.EventId = _vm.EventId;



            if(_vm.PendingInvit_TempChat != string.Empty)
            {
                // Substring test on the stored pairs. NewPreMatchId was already set from the
                // matching pair in OnAppearing before this method was called.
                if (_vm.PendingInvit_TempChat.Contains(EntityId.ToString()))
                {
                    PreMatchChatPage.PreMatchedId = NewPreMatchId;
                    PreMatchChatPage.ChatVm.ChatRoomId = NewPreMatchId;

                    PreMatchChatPage.ChatVm.UpdateChatServiceProperties();
                    PreMatchChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);

                    PreMatchChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);
                }
                else
                {
                    // No stored chat with this entity, so a new random room id is made on every
                    // appearance until a first message is recorded.
                    NewPreMatchId = Guid.NewGuid();
                    PreMatchChatPage.PreMatchedId = NewPreMatchId;
                    PreMatchChatPage.ChatVm.ChatRoomId = NewPreMatchId;
                } 
            }
            else
            {
                NewPreMatchId = Guid.NewGuid();
                PreMatchChatPage.PreMatchedId = NewPreMatchId;
                PreMatchChatPage.ChatVm.ChatRoomId = NewPreMatchId;
            }
        }
        /// <summary>
        /// Connects the chat view model and loads history only for an existing temp chat, then
        /// pushes the shared chat page. Each click connects again and adds one more empty
        /// Disappearing handler to the same page instance.
        /// </summary>
        public async void ChatClicked(object s, EventArgs e)
        {
            var _vm = (InterestsDetailViewModel)BindingContext;

            PreMatchChatPage.ChatVm.UpdateChatServiceProperties();
            PreMatchChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);

            if (TempChatAlreadyExists)
            {
                PreMatchChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);
            }

            PreMatchChatPage.Disappearing += (sender2, e2) =>
            {
            };
            await this.Navigation.PushAsync(PreMatchChatPage);
        }
        /// <summary>
        /// Configures the shared chat page for the permanent pre-matched group room. It uses
        /// PreMatched_Group_Id when set, otherwise a new random id. Unlike the temp-chat setup, it
        /// always connects and loads previous messages immediately.
        /// </summary>
        void UpdatePreMatchedChatRoom()
        {
            var _vm = (InterestsDetailViewModel)BindingContext;

            Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

            string UserName = Preferences.Get("user_FirstName", string.Empty);

            if (_vm.PreMatched_Group_Id != Guid.Empty)
            {
                PreMatchChatPage.PreMatchedId = _vm.PreMatched_Group_Id;
                PreMatchChatPage.ChatVm.ChatRoomId = _vm.PreMatched_Group_Id;
            }
            else
            {
                NewPreMatchId = Guid.NewGuid();
                PreMatchChatPage.PreMatchedId = NewPreMatchId;
                PreMatchChatPage.ChatVm.ChatRoomId = NewPreMatchId;
            }

            PreMatchChatPage.ChatVm.UserId = userId;
            PreMatchChatPage.ChatVm.UserName = UserName;

            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
            {
                PreMatchChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
            }
            else
            {
                PreMatchChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
            }

            PreMatchChatPage.ChatVm.TypeChat = "PreMatchedGroupPublicChatRoom";
            PreMatchChatPage.ChatVm.EventId = _vm.EventId;            
            PreMatchChatPage.ChatVm.UpdateChatServiceProperties();
            PreMatchChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
            PreMatchChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);
        }

        /// <summary>
        /// Empties SelectedUser and resets the collection view's selected item to its default.
        /// </summary>
        public void ClearSelection()
        {
            SelectedUser.Clear();
            CvMembers.ClearValue(SelectableItemsView.SelectedItemProperty);
        }

        /// <summary>
        /// For signed-in users, opens the profile of the first selected member. It first loads that
        /// profile into the shared App._friendprofileviewModel and pushes the profile page only
        /// when loading succeeds. Signed-out users get a sign-up prompt instead.
        /// </summary>
        public async void GuestTapped(object s, SelectionChangedEventArgs e)
        {
            if (userId != Guid.Empty)
            {
                var selection = e.CurrentSelection;
                if (selection == null)
                {
                    return;
                }
                var member = (selection).Cast<PublicGroupMembers>().FirstOrDefault();

                if (member != null)
                {
                    Guid guestid = member.memberId;
                    string guestpic = member.memberPic;
                    // Refreshes ListIntUsers from what the collection view is actually displaying.
                    ListIntUsers = CvMembers.ItemsSource.Cast<PublicGroupMembers>().ToList();

                    var tempuser = App._friendprofileviewModel;

                    if (await tempuser.LoadUserProfile(guestid))
                    {
                        // Opens the profile with the member's picture and id, an empty member list
                        // and Guid.Empty.
                        ProfilePageUserGroup taggedprofile = new ProfilePageUserGroup(guestpic, guestid, new List<PublicGroupMembers>(), Guid.Empty);

                        await this.Navigation.PushAsync(taggedprofile);
                    }
                }
            }
            else
            {
                await DisplayAlert("Oops!", "Please sign up or login to see other user profiles", "Go back");
            }
        }

        /// <summary>
        /// Has two modes. Before the received-invite sheet was shown, it sends this entity a
        /// pre-match invite. After it was shown, it offers the accept or decline choice again while
        /// the entity's invite is still pending. If the sheet was shown and the invite is no longer
        /// pending, the tap does nothing.
        /// </summary>
        public async void PreMatchClicked(object s, EventArgs e)
        {
            var _vm = (InterestsDetailViewModel)BindingContext;

            if (userId != Guid.Empty)
            { 

                if (InviteMessageShown == false)
                {
                    string invitemsg = string.Empty;
                    if (GroupUserType == "user")
                    {
                        invitemsg = $"Invite user to pre-match with you. You will be debited 1 matching credit if they accept.";
                    }
                    else
                    {
                        invitemsg = $"Invite group to pre-match with you. You will be debited 1 matching credit if they accept.";
                    }
                    if (await DisplayAlert("Pre-Match", invitemsg, "Confirm", "Cancel"))
                    {
                        await this.Navigation.PushPopupAsync(new LoadingEventCreation("Inviting user(s)..."));

                        // Picks which local identity sends the invite from User_Type. For example,
                        // a "friend group" with a non-empty Group_Id uses Group_Id. Other types,
                        // or an empty group id, leave Guid.Empty.
                        Guid InviterId = Guid.Empty;
                        if(_vm.User_Type == "user")
                        {
                            InviterId = userId;
                        }
                        else if(_vm.User_Type == "friend group" & _vm.Group_Id != Guid.Empty)
                        {
                            InviterId = _vm.Group_Id;
                        }
                        else if(_vm.User_Type == "pre-matched group" & _vm.PreMatched_Group_Id != Guid.Empty)
                        {
                            InviterId = _vm.PreMatched_Group_Id;
                        }

                        // The service answers with a string: "true", "Already Invited" and "false"
                        // have their own handling. Any other value shows the same generic error as
                        // "false".
                        string Invited = await APIService.PublicIntInvitePreMatch(_vm.EventId, InviterId, LocalUserType, EntityId, GroupUserType);
                        if (Invited == "true")
                        {
                            try
                            {
                                await this.Navigation.PopPopupAsync();
                            }
                            catch
                            {
                            }
                            if (GroupUserType == "user")
                            {
                                await DisplayAlert("Success!", $"This user has been invited to pre-match", "Go back");
                            }
                            else if (GroupUserType != "user")
                            {
                                await DisplayAlert("Success!", $"This group has been invited to pre-match", "Go back");
                            }

                            // The invite stands either way. Here the inviter's own credits are
                            // checked only to warn that confirming will need a credit.
                            bool canJoinEvent = await APIService.PublicIntInvitePreMatchCheckCredits(_vm.EventId, InviterId, LocalUserType);
                            if (!canJoinEvent)
                            {
                                if (LocalUserType == "user")
                                {
                                    await DisplayAlert("Warning!", $"You don't have enough matching credits to confirm this pre-match. You can purchase additional credits on your profile page", "Continue");
                                }

                                if (LocalUserType != "user")
                                {
                                    await DisplayAlert("Warning!", $"Your group doesn't have enough matching credits to confirm this pre-match. You can purchase additional credits on your profile page", "Continue");
                                }
                            }

                            // Marks this entity's row as invited and interacted with. First throws
                            // if the row is missing.
                            _vm.ListIntUserGroupsImage.First(u => u.entityId == EntityId).PendingInviteBool = 1;
                            _vm.ListIntUserGroupsImage.First(u => u.entityId == EntityId).InteractionBool = 1;


                        }
                        else if (Invited == "Already Invited")
                        {
                            try
                            {
                                await this.Navigation.PopPopupAsync();
                            }
                            catch
                            {
                            }
                            if (GroupUserType == "user")
                            {
                                await DisplayAlert("Oops!", $"You already invited this user to pre-match. Please wait for them to respond.", "Go back");
                            }
                            else if (GroupUserType != "user")
                            {
                                await DisplayAlert("Oops!", $"You already invited this group to pre-match. Please wait for them to respond.", "Go back");
                            }
                        }
                        else if (Invited == "false")
                        {
                            try
                            {
                                await this.Navigation.PopPopupAsync();
                            }
                            catch
                            {
                            }
                            await DisplayAlert("Oops!", $"Something went wrong", "Go back");
                        }
                        else
                        {
                            try
                            {
                                await this.Navigation.PopPopupAsync();
                            }
                            catch
                            {
                            }
                            await DisplayAlert("Oops!", $"Something went wrong", "Go back");
                        }
                    }

                    else
                    {
                        return;
                    }
                }
                else if (_vm.PendingInvit_Received != null && _vm.PendingInvit_Received != string.Empty && _vm.PendingInvit_Received.Contains(EntityId.ToString()))
                {
                    // Same accept or decline flow as in OnAppearing, reached when the user taps
                    // the pre-match button again after seeing the sheet.
                    InviteMessageShown = true;
                    string action = await DisplayActionSheet("This group has invited you to pre-match. Do you want to:", "Cancel", null, new string[] { "Accept", "Decline", "Ask me later" });

                    if (action == "Accept")
                    {
                        if (await DisplayAlert("Pre-Match", "This action will merge your two groups together for this event matching", "Confirm", "Cancel"))
                        {
                            // Unlike OnAppearing, this path returns right after the low-credit
                            // alert, before any popup is shown.
                            bool canJoinEvent = await APIService.PublicIntInvitePreMatchCheckCredits(_vm.EventId, EntityId, GroupUserType);
                            if (!canJoinEvent)
                            {
                                await DisplayAlert("Oops!", "This group does not have enough credits to confirm this pre-match. Please try again later.", "Go back");
                                return;
                            }
                            await this.Navigation.PushPopupAsync(new LoadingEventCreation("Updating interests..."));
                            var storepreMatchedData = await APIService.PublicIntCreatePreMatch(_vm.InterestId, EntityId);
                            if (storepreMatchedData != null)
                            {
                                var pre_matchedid = storepreMatchedData.prematchedid;
                                if (pre_matchedid != Guid.Empty)
                                {
                                    if (_vm.PendingInvit_Received != null && _vm.PendingInvit_Received != string.Empty)
                                    {
                                        List<string> pendinginviteslist = _vm.PendingInvit_Received.Split(',').ToList();
                                        pendinginviteslist.Remove(EntityId.ToString());

                                        _vm.PendingInvit_Received = string.Join(",", pendinginviteslist);
                                    }

                                    _vm.User_Type = "pre-matched group";
                                    _vm.LocalEntityId = storepreMatchedData.prematchedid;

                                    await DisplayAlert("Yay!", "Pre-match successful! Please follow our rules of behavior", "Continue");

                                    try
                                    {
                                        await Navigation.PopPopupAsync();
                                    }
                                    catch
                                    {
                                    }

                                    // After a successful merge, the page leaves for the interest
                                    // detail route, as in OnAppearing.
                                    await Navigation.PopToRootAsync();
                                    await Shell.Current.GoToAsync(string.Format($"{nameof(InterestDetailPage)}?interestId={_vm.InterestId}"));
                                }
                                else
                                {
                                    await DisplayAlert("Oops!", "Something went wrong", "Go back");
                                }


                            }
                            else
                            {
                                await DisplayAlert("Oops!", "Something went wrong", "Go back");
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (action == "Decline")
                    {
                        string userormsg = string.Empty;
                        if (GroupUserType == "user")
                        {
                            userormsg = $"Flag this user to prevent being matched with them?";
                        }
                        else
                        {
                            userormsg = $"Flag this group to prevent being matched with them?";
                        }
                        bool flagpendinginvitercheck = await DisplayAlert("Flag", userormsg, "No", "Yes, flag them");
                        bool declinedinvitedata = await APIService.PublicIntDeclinePreMatch(_vm.EventId, EntityId, GroupUserType, _vm.LocalEntityId, _vm.User_Type, flagpendinginvitercheck);

                        // PendingInvit_Received is known to be non-empty from the enclosing
                        // condition, so the split and removal work as on accept.
                        List<string> pendinginviteslist = _vm.PendingInvit_Received.Split(',').ToList();
                        pendinginviteslist.Remove(EntityId.ToString());

                        _vm.PendingInvit_Received = string.Join(",", pendinginviteslist);

                        ChatBtn.IsEnabled = false;
                        ChatBtn.IsVisible = false;
                        PreMatchBtn.IsEnabled = false;
                        PreMatchBtn.IsVisible = false;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                // Shown when no valid user id was stored at construction time.
                await DisplayAlert("Oops!", "Please sign up or login to see other user profiles", "Go back");
            }
        }
    }

}

/*
 * Shows the details of a public interest event and connects the user's friend-group and
 * pre-matched group chats to it. The constructor hides the pre-match buttons, creates the view
 * model and the chats tab page, and subscribes to three MessagingCenter messages. One message
 * stores the friend selection sent back by the invite popup. The other two set or clear the
 * pre-matched group id and then rerun OnAppearing. OnAppearing reloads the view model, sets the
 * buttons, starts the chat rooms, fills the labels and lists, and calls InviteFriendsConfirm when
 * a friend selection is waiting; the tap handlers then navigate or open an email report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.ViewModels;
using Xamarin.Essentials;
using FenleRen.Models;
using FenleRen.Services;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterestDetailPage : ContentPage
    {
        public ChatRoomViewModel ChatVm; 
        public FriendGroupChatPage FriendChatPage;
        /// <summary>
        /// A single instance is kept for the page's lifetime: UpdateChatRoom and
        /// UpdatePreMatchedChatRoom configure its two chat view models, and FriendsChatClicked
        /// pushes this same instance.
        /// </summary>
        public InterestDetailPageChatsTab ChatTabPage; 
        public InterestsDetailViewModel _interestsdetailviewModel;
        /// <summary>
        /// Replaced by the PopUpFriendsInt message together with FriendsId3; OnAppearing reads both
        /// lists to decide whether InviteFriendsConfirm runs.
        /// </summary>
        public List<Guid> keepid;
        public List<Guid> keepidlist;
        public List<Guid> FriendsId3;
        /// <summary>
        /// Copied from the view model at the end of every OnAppearing.
        /// </summary>
        public Guid eventId;
        public bool deletetask;


        public InterestDetailPage()
        {
            InitializeComponent();
            keepid = new List<Guid>();
            FriendsId3 = new List<Guid>();
            keepidlist = new List<Guid>();
            FriendDictComplete = new Dictionary<Guid, CollectionFriendsList>();
            // On tablet, desktop and TV idioms the description frame is centred instead of keeping
            // its XAML layout.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                FrameDescription.HorizontalOptions = LayoutOptions.Center;
            }

            //Let's hide the prematch options initially 

            AllowPreMatchBtn.IsVisible = false;
            AllowPreMatchBtn.IsEnabled = false;
            PreventPreMatchBtn.IsVisible = false;
            PreventPreMatchBtn.IsEnabled = false;
            LeavePreMatchBtn.IsVisible = false;
            LeavePreMatchBtn.IsEnabled = false;

            _interestsdetailviewModel = new InterestsDetailViewModel() { };
           
            ChatTabPage = new InterestDetailPageChatsTab();
            FriendChatPage = new FriendGroupChatPage(); 

            //Subscribe to the Pop Up for Friends Invite 
            MessagingCenter.Subscribe<UpdateFriendsListInt>(this, "PopUpFriendsInt", (value) =>
            {
                // The popup's selected ids, friend ids and full friend dictionary replace the
                // current values, so the next OnAppearing acts on them.
                keepid = value.keepidsent;
                FriendsId3 = value.FriendsId3sent;
                FriendDictComplete = value.FriendDictCompletesent; 
            });

            // The message value must be a Guid string, because Guid.Parse throws on anything else.
            // OnAppearing is called directly so the Leave button and the pre-matched chat pick up
            // the new id without the page having to reappear.
            MessagingCenter.Subscribe<string>(this, "AddedPreMatchId", value =>
            {
                _interestsdetailviewModel.PreMatched_Group_Id = Guid.Parse(value);
                OnAppearing();
            });
            MessagingCenter.Subscribe<string>(this, "DeletePreMatchId", value =>
            {
                // With the id set to Guid.Empty, the rerun hides the Leave button and skips
                // UpdatePreMatchedChatRoom.
                _interestsdetailviewModel.PreMatched_Group_Id = Guid.Empty;
                OnAppearing();
            });
        }
        public Dictionary<Guid, CollectionFriendsList> FriendDict2 = new Dictionary<Guid, CollectionFriendsList>();
        /// <summary>
        /// Filled with friend ids in OnAppearing and handed to InterestInviteFriendsList by
        /// InviteFriendsClicked.
        /// </summary>
        public List<Guid> og_friendlist = new List<Guid>();
        /// <summary>
        /// Also assigned in the constructor and replaced whenever the PopUpFriendsInt message
        /// arrives.
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendDictComplete = new Dictionary<Guid, CollectionFriendsList>();
        public Dictionary<Guid, CollectionFriendsList> FriendListDict = new Dictionary<Guid, CollectionFriendsList>();

        /// <summary>
        /// Because this is async void, the message handlers that call it do not wait for it. Every
        /// UI update below runs only after LoadPublicInterestId has completed.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The friends collection is cleared while the view model reloads and is assigned again
            // after the invite step.
            CvFriendsPic.ItemsSource = null; 

            _interestsdetailviewModel.OnAppearing();
            //Get the Id of the Public Group 
            await _interestsdetailviewModel.LoadPublicInterestId(); 

            // The login popup is pushed when the stored response code asks for a new login, but
            // the rest of this method still runs.
            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
            {
                await Navigation.PushPopupAsync(new PopUpPageLogin());
            }


            //We check if AllowPreMatch first. If false, show the AllowPreMatch button 
            if(_interestsdetailviewModel.AllowPreMatch == false)
            {
                AllowPreMatchBtn.IsVisible = true;
                AllowPreMatchBtn.IsEnabled = true; 
                PreventPreMatchBtn.IsVisible = false;
                PreventPreMatchBtn.IsEnabled = false;
            }else if(_interestsdetailviewModel.AllowPreMatch == true)
            {
                AllowPreMatchBtn.IsVisible = false;
                AllowPreMatchBtn.IsEnabled = false;
                PreventPreMatchBtn.IsVisible = true;
                PreventPreMatchBtn.IsEnabled = true;
            }
            if(_interestsdetailviewModel.PreMatched_Group_Id != Guid.Empty)
            {
                LeavePreMatchBtn.IsVisible = true;
                LeavePreMatchBtn.IsEnabled = true;
            }
            else
            {
                LeavePreMatchBtn.IsVisible = false;
                LeavePreMatchBtn.IsEnabled = false; 
            }
            

            // The non-short-circuit | evaluates both comparisons. The chat stack appears when
            // either id is set, and each non-empty id starts its own room, so both rooms can be
            // started together.
            if(_interestsdetailviewModel.Group_Id!=Guid.Empty | _interestsdetailviewModel.PreMatched_Group_Id != Guid.Empty)
            {
                FriendsChatStack.IsEnabled = true;
                FriendsChatStack.IsVisible = true;
                //Start/Refresh the chatService
                if(_interestsdetailviewModel.Group_Id != Guid.Empty)
                {
                    UpdateChatRoom();
                }
                if (_interestsdetailviewModel.PreMatched_Group_Id != Guid.Empty)
                {
                    UpdatePreMatchedChatRoom();
                }
            }
            else
            {
                FriendsChatStack.IsVisible = false;
                FriendsChatStack.IsEnabled = false;
            }
            EventPic.Source = _interestsdetailviewModel.EventPicSource;
            EventPrice.Text = _interestsdetailviewModel.Price;
            PublicEventTitle.Text = _interestsdetailviewModel.Name;
            EventDay.Text = _interestsdetailviewModel.Day;
            EventTime.Text = _interestsdetailviewModel.Time;
            EventAddress.Text = _interestsdetailviewModel.Address;
            EventCityState.Text = _interestsdetailviewModel.CityState;
            EventDescription.Text = _interestsdetailviewModel.Description;
            MinAge.Text = _interestsdetailviewModel.AgeMin.ToString();
            MaxAge.Text = _interestsdetailviewModel.AgeMax.ToString();
            MinSize.Text = _interestsdetailviewModel.GroupMin.ToString();
            MaxSize.Text = _interestsdetailviewModel.GroupMax.ToString();
            EventGenderList.Text = _interestsdetailviewModel.GenderList;

            WarningSize.Text = string.Empty;
            WarningAge.Text = string.Empty;

            // At 10 or more distinct friends the invite button is hidden. Distinct compares items
            // with the item type's default equality.
            if(_interestsdetailviewModel.ListFriends.Distinct().Count()>=10)
            {
                InviteFriends.IsVisible = false;
                InviteFriends.IsEnabled = false; 
            }
            // Each distinct friend's friendid is appended to og_friendlist for use by the invite
            // page.
            foreach (var friend in _interestsdetailviewModel.ListFriends.Distinct())
            {
                og_friendlist.Add(friend.friendid);
            }
    
            if (_interestsdetailviewModel.ListIntUsers.Count > 0)
            {
                // Only the first 10 interested users are shown here; IntListTapped loads and opens
                // the full list.
                CvIntUsersPic.ItemsSource = _interestsdetailviewModel.ListIntUsers.Take(10);
                EventNoUsers.IsVisible = false; 
            }
            else
            {
                // With no interested users, the scroll area is collapsed to zero height and the
                // no-users label is shown instead.
                ScrollUsersPic.IsVisible = false; 
                ScrollUsersPic.HeightRequest = 0;
                EventNoUsers.IsVisible = true;
                OpenIntUsersStack.IsVisible = false;
                OpenIntUsersStack.IsVisible = false; 
            }

            //If a new user is added, the InviteFriendsConfirm is used to add the new users along with the friend
            var userid = Guid.Parse(Preferences.Get("user_id", string.Empty));

            // Preferences must hold user_id as a Guid string, because Guid.Parse throws on the
            // empty default. The invite runs only when something was selected and FriendsId3 holds
            // someone other than the current user. For example, keepid {A} with FriendsId3
            // {current user} skips the invite, while FriendsId3 {current user, B} runs it.
            if (keepid.Count() > 0 & FriendsId3.Where(u => u != userid).Count()>0)
            {
                // The loading text uses the singular form for exactly one selected id and the
                // plural form otherwise.
                if (keepid.Count() == 1)
                {
                    await Navigation.PushPopupAsync(new LoadingEventCreation("Creating a new interest for your friend"));
                }
                else
                {
                    await Navigation.PushPopupAsync(new LoadingEventCreation("Creating a new interest for your friends"));
                }
                await InviteFriendsConfirm(keepid, FriendsId3);
            }

            //This is where we do our prematch here 
            CvFriendsPic.ItemsSource = _interestsdetailviewModel.ListFriendsPreMatched;
            

            eventId = _interestsdetailviewModel.EventId;
            // A zero credit value only raises this alert; the page stays open and remains usable.
            if (_interestsdetailviewModel.EnoughFriendGroupCredit == 0)
            {
                await DisplayAlert("Warning!", "Your friend group doesn't have enough credits to get matched", "Go back");
            }


        }
        /// <summary>
        /// Each choice opens an email draft to the contact address from AppSettings. The subject is
        /// built from the event id plus a label for that choice, and the body is empty. Cancel, or
        /// dismissing the sheet, matches no branch and sends nothing.
        /// </summary>
        private async void FlagEvent_Clicked(object sender, EventArgs e)
        {
            if (_interestsdetailviewModel.EventId != Guid.Empty)
            {
                string action = await DisplayActionSheet("What do you want to report:", "Cancel", null, "Event picture", "Event description", "This event is offensive");
                if (action == "Event picture")
                {
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModel.EventId.ToString() + ": FlagEventPicture", string.Empty, new String[] { AppSettings.InfoCallevioContact });
                }
                if (action == "Event description")
                {
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModel.EventId.ToString() + ": Flag EventDescription", string.Empty, new String[] { AppSettings.InfoCallevioContact });
                }
                if (action == "This event is offensive")
                {
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModel.EventId.ToString() + ": FlagEvent", string.Empty, new String[] { AppSettings.InfoCallevioContact });
                }
            }
            else
            {
                // An empty EventId gives no id to put in the subject, so a generic alert is shown
                // instead.
                await DisplayAlert("Oops!", "Something went wrong", "Go back");
            }
        }

        /// <summary>
        /// Sets the current user's id, name and picture, plus the group and event ids, on the
        /// friend chat view model. It then applies them with UpdateChatServiceProperties before
        /// connecting and fetching earlier messages, so the properties are already set when the
        /// commands run.
        /// </summary>
        private void UpdateChatRoom()
        {
            var userid = Guid.Parse(Preferences.Get("user_id", string.Empty));
            var username = Preferences.Get("user_FirstName", string.Empty);

            ChatTabPage.FriendGroupId = _interestsdetailviewModel.Group_Id;
            ChatTabPage.FriendChatPage.ChatVm.UserId = userid;
            ChatTabPage.FriendChatPage.ChatVm.UserName = username;
            // Falls back to the default profile picture when no user_PicURL is stored.
            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
            {
                ChatTabPage.FriendChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
            }
            else
            {
                ChatTabPage.FriendChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
            }
            ChatTabPage.FriendChatPage.ChatVm.TypeChat = "FriendGroupPublicChatRoom";
            ChatTabPage.FriendChatPage.ChatVm.ChatRoomId = _interestsdetailviewModel.Group_Id;
            ChatTabPage.FriendChatPage.ChatVm.EventId = _interestsdetailviewModel.EventId;
            ChatTabPage.FriendChatPage.ChatVm.UpdateChatServiceProperties();
            ChatTabPage.FriendChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
            ChatTabPage.FriendChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);
        }
        /// <summary>
        /// Follows the same steps as UpdateChatRoom, but for the pre-matched chat page, whose
        /// TypeChat value tells the two room kinds apart.
        /// </summary>
        private void UpdatePreMatchedChatRoom()
        {
            var userid = Guid.Parse(Preferences.Get("user_id", string.Empty));
            var username = Preferences.Get("user_FirstName", string.Empty);

            ChatTabPage.PreMatchedId = _interestsdetailviewModel.PreMatched_Group_Id;
            ChatTabPage.PreMatchedChatPage.ChatVm.ChatRoomId= _interestsdetailviewModel.PreMatched_Group_Id;
            ChatTabPage.PreMatchedChatPage.ChatVm.TypeChat = "PreMatchedGroupPublicChatRoom";
            ChatTabPage.PreMatchedChatPage.ChatVm.UserId = userid;
            ChatTabPage.PreMatchedChatPage.ChatVm.UserName = username;
            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
            {
                ChatTabPage.PreMatchedChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
            }
            else
            {
                ChatTabPage.PreMatchedChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
            }
            ChatTabPage.PreMatchedChatPage.ChatVm.EventId = _interestsdetailviewModel.EventId;
            ChatTabPage.PreMatchedChatPage.ChatVm.UpdateChatServiceProperties();
            ChatTabPage.PreMatchedChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
            ChatTabPage.PreMatchedChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);
        }


        /// <summary>
        /// Shows a loading popup, then loads the full user list only when the check command returns
        /// false, so a list already loaded is reused.
        /// </summary>
        public async void IntListTapped( System.Object sender, System.EventArgs e)
        {
            await Navigation.PushPopupAsync(new LoadingEventCreation("Fetching info..."));
            #region Load Int Users

            if (_interestsdetailviewModel.ListIntUsers.ToList().Count() > 0)
            {
                //Check if we already loaded the contacts 
                if (!_interestsdetailviewModel.ExecuteCheckListIntUserGroupsCommand())
                {  
                   await _interestsdetailviewModel.ExecuteLoadIntUsersListCommand();    
                }
                var newintpage = new IntUsersList();
                // The list page shares this view model, so it sees the users that were just
                // loaded.
                newintpage.BindingContext = _interestsdetailviewModel;
                try
                {
                    // Any exception from closing the loading popup is swallowed so that navigation
                    // to the list still happens.
                    await Navigation.PopPopupAsync();
                }
                catch { }
                await Navigation.PushAsync(newintpage);
            }


            #endregion
        }
        private async void FriendsChatClicked(System.Object sender, System.EventArgs e)
        {
            // Pushes the shared ChatTabPage, whose chats were configured during OnAppearing.
            await Navigation.PushAsync(ChatTabPage);
        }

        private async void InviteFriendsClicked(System.Object sender, System.EventArgs e)
        {
            // Passes the collected friend ids, the event id and the "Public" label to the invite
            // list.
            var openpage = new InterestInviteFriendsList(og_friendlist, _interestsdetailviewModel.EventId, "Public");
            await Navigation.PushAsync(openpage);
        }
    }
}

/*
 * Shows a paused public interest: each time the page appears it reloads the view model, copies its
 * values into the labels, and shows or hides the chat and leave-pre-match controls depending on
 * which group ids are set. For each non-empty group id it also wires the matching chat on the
 * shared chat tab. The invite flow reports back through a MessagingCenter subscription that
 * replaces keepid, FriendsId3 and FriendDictComplete. The next OnAppearing reads those fields and,
 * when another user was picked, shows a loading popup and awaits InviteFriendsConfirm.
 * og_friendlist collects the current friends' ids for the invite page.
 */
using System;
using System.Linq;
using Sharpnado.Presentation.Forms.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.ViewModels;
using FenleRen.Models;
using Plugin.Settings;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using System.Collections.Generic;
using Sharpnado.Presentation.Forms;
using FenleRen.Services;
using Rg.Plugins.Popup.Extensions;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterestDetailPagePaused : ContentPage
    {
        public ChatRoomViewModel ChatVm;
        public FriendGroupChatPage FriendChatPage;
        /// <summary>
        /// Pushed by FriendsChatClicked. Its friend and pre-matched chat view models are configured
        /// by UpdateChatRoom and UpdatePreMatchedChatRoom, and the pre-matched one is reset by
        /// LeavePreMatchClicked.
        /// </summary>
        public InterestDetailPageChatsTab ChatTabPage;
        /// <summary>
        /// Created once in the constructor and reloaded on every appearance. It supplies every
        /// label value and every id sent to the API.
        /// </summary>
        public InterestsDetailViewModel _interestsdetailviewModel;
        /// <summary>
        /// Comes from the invite message. A non-empty list starts friend interest creation on the
        /// next OnAppearing, and a count of exactly 1 selects the singular loading text.
        /// </summary>
        public List<Guid> keepid;
        public List<Guid> keepidlist;
        /// <summary>
        /// Also comes from the invite message. Creation runs only when at least one of these ids
        /// differs from the stored user id.
        /// </summary>
        public List<Guid> FriendsId3;
        /// <summary>
        /// Copied from the view model at the end of each OnAppearing.
        /// </summary>
        public Guid eventId;
        public bool deletetask;

        public Dictionary<Guid, CollectionFriendsList> FriendDict2 = new Dictionary<Guid, CollectionFriendsList>();
        /// <summary>
        /// Receives each distinct friend's id on every appearance and is passed to
        /// InterestInviteFriendsList.
        /// </summary>
        public List<Guid> og_friendlist = new List<Guid>();
        public Dictionary<Guid, CollectionFriendsList> FriendDictComplete = new Dictionary<Guid, CollectionFriendsList>();
        public Dictionary<Guid, CollectionFriendsList> FriendListDict = new Dictionary<Guid, CollectionFriendsList>();


        /// <summary>
        /// Creates the view model and chat pages once per page instance, so later appearances reuse
        /// them and keep their chat state.
        /// </summary>
        public InterestDetailPagePaused()
        {
            InitializeComponent();

            // On desktop, tablet and TV idioms the description frame is centred; on phones it
            // keeps its XAML layout.
            if(Device.Idiom == TargetIdiom.Desktop | 
               Device.Idiom == TargetIdiom.Tablet | 
               Device.Idiom == TargetIdiom.TV)
            {
                FrameDescription.HorizontalOptions = LayoutOptions.Center;
            }


            keepid = new List<Guid>();
            FriendsId3 = new List<Guid>();
            keepidlist = new List<Guid>();
            FriendDictComplete = new Dictionary<Guid, CollectionFriendsList>();
            _interestsdetailviewModel = new InterestsDetailViewModel();
            ChatTabPage = new InterestDetailPageChatsTab();
            FriendChatPage = new FriendGroupChatPage();

            // Each message assigns the three fields outright rather than merging, so the latest
            // selection wins. They are only read on the next OnAppearing.
            MessagingCenter.Subscribe<UpdateFriendsListInt>(this, "PopUpFriendsInt", (value) =>
            {
                this.keepid = value.keepidsent;
                this.FriendsId3 = value.FriendsId3sent;
                this.FriendDictComplete = value.FriendDictCompletesent;
            });

        }

        /// <summary>
        /// The order of steps matters: data must load before any property is read, chats are wired
        /// only for non-empty ids, and the pending-invite step runs before the pre-matched friends
        /// are bound.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Cleared first so the previous pre-matched friends are not shown while the view model
            // reloads. It is set again near the end.
            CvFriendsPic.ItemsSource = null;

            _interestsdetailviewModel.OnAppearing();

            // Must complete before any view-model property below is read.
            await _interestsdetailviewModel.LoadPublicInterestId();

            // A "Login again" response code stored in settings pushes a login popup, but the
            // method continues afterwards.
            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
            {
                await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
            }



            // The chat stack shows when either group id is set. For example, Group_Id set with
            // PreMatched_Group_Id empty shows it and wires only the friend chat.
            if (_interestsdetailviewModel.Group_Id != Guid.Empty |
                _interestsdetailviewModel.PreMatched_Group_Id != Guid.Empty)
            {
                FriendsChatStack.IsEnabled = true;
                FriendsChatStack.IsVisible = true;

                if (_interestsdetailviewModel.Group_Id != Guid.Empty)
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

            // Depends only on the pre-matched id, so the button hides again once
            // LeavePreMatchClicked clears that id.
            if (_interestsdetailviewModel.PreMatched_Group_Id != Guid.Empty)
            {
                LeavePreMatchBtn.IsVisible = true;
                LeavePreMatchBtn.IsEnabled = true;
            }
            else
            {
                LeavePreMatchBtn.IsVisible = false;
                LeavePreMatchBtn.IsEnabled = false;
            }
            EventPic.Source = _interestsdetailviewModel.EventPicSource;
            EventPrice.Text = this._interestsdetailviewModel.Price;
            PublicEventTitle.Text = this._interestsdetailviewModel.Name;
            EventDay.Text = this._interestsdetailviewModel.Day;
            EventTime.Text = this._interestsdetailviewModel.Time;
            EventAddress.Text = this._interestsdetailviewModel.Address;
            EventCityState.Text = this._interestsdetailviewModel.CityState;
            EventDescription.Text = this._interestsdetailviewModel.Description;
            MinAge.Text = _interestsdetailviewModel.AgeMin.ToString();
            MaxAge.Text = _interestsdetailviewModel.AgeMax.ToString();
            MinSize.Text = _interestsdetailviewModel.GroupMin.ToString();
            MaxSize.Text = _interestsdetailviewModel.GroupMax.ToString();
            EventGenderList.Text = _interestsdetailviewModel.GenderList;

            // Age and size warnings from an earlier visit are cleared.
            WarningSize.Text = string.Empty;
            WarningAge.Text = string.Empty;

            // The invite controls are hidden at 10 or more distinct friends; with 9 they stay.
            if(_interestsdetailviewModel.ListFriends.Distinct().Count() >= 10)
            {
                InviteFriends.IsVisible = false;
                InviteFriends.IsEnabled = false;
            }


            foreach (FriendInfoClass friend in _interestsdetailviewModel.ListFriends.Distinct())
            {
                og_friendlist.Add(friend.friendid);
            }

            // Guid.Parse throws if the stored user id is empty or not a Guid, which ends this
            // method.
            var user_id = Guid.Parse(Preferences.Get("user_id", string.Empty));
            // Runs only after the invite flow sent ids. For example, keepid = {a} with FriendsId3
            // = {self} skips creation, while FriendsId3 = {self, b} runs it.
            if (keepid.Count() > 0 & FriendsId3.Where(u => u != user_id).Count() > 0)
            {
                if (keepid.Count() == 1)
                {
                    await Navigation.PushPopupAsync(new LoadingEventCreation("Creating a new interest for your friend"), true);
                }
                else
                {
                    await Navigation.PushPopupAsync(new LoadingEventCreation("Creating a new interest for your friends"), true);
                }
                // Awaited before the pre-matched list is bound and eventId is copied below.
                await InviteFriendsConfirm(keepid, FriendsId3);
            }
            CvFriendsPic.ItemsSource = _interestsdetailviewModel.ListFriendsPreMatched.Distinct();
            eventId = _interestsdetailviewModel.EventId;

            // A credit value of exactly 0 only shows a warning; the page stays open.
            if(_interestsdetailviewModel.EnoughFriendGroupCredit == 0)
            {
                await DisplayAlert("Warning!", "Your friend group doesn't have enough credits to get matched", "Go back");
            }
        }

        /// <summary>
        /// Lets the user report the event by email. Each of the three choices opens a compose
        /// window to the app's contact address with the event id and a category in the subject, and
        /// any other result does nothing. An empty EventId shows an error instead.
        /// </summary>
        async void FlagEvent_Clicked(System.Object sender, System.EventArgs e)
        {
            if (_interestsdetailviewModel.EventId != Guid.Empty)
            {
                string action = await DisplayActionSheet(
                        "What do you want to report:",
                        "Cancel",
                        null,
                        "Event picture",
                        "Event description",
                        "This event is offensive");
                if (action == "Event picture")
                {
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModel.EventId.ToString() + ": FlagEventPicture", string.Empty, AppSettings.InfoCallevioContact);
                }
                if (action == "Event description")
                {
                    await Email.ComposeAsync("Ticket "+ _interestsdetailviewModel.EventId.ToString() +": Flag EventDescription", string.Empty, AppSettings.InfoCallevioContact);
                }
                if (action == "This event is offensive")
                {
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModel.EventId.ToString() + ": FlagEvent", string.Empty, AppSettings.InfoCallevioContact);
                }
            }
            else
            {
                await DisplayAlert("Oops!", "Something went wrong", "Go back");
            }
            return;
        }

        /// <summary>
        /// Points the chat tab's friend chat view model at Group_Id, with the current user's id,
        /// first name and picture (or the default picture). It then refreshes the chat service
        /// properties, connects and loads earlier messages. All assignments come before those
        /// calls.
        /// </summary>
        void UpdateChatRoom()
        {
            var user_id = Guid.Parse(Preferences.Get("user_id", string.Empty));
            var user_name = Preferences.Get("user_FirstName", string.Empty);

            ChatTabPage.FriendGroupId = _interestsdetailviewModel.Group_Id;
            ChatTabPage.FriendChatPage.ChatVm.UserId = user_id;
            ChatTabPage.FriendChatPage.ChatVm.UserName = user_name;
            ChatTabPage.FriendChatPage.ChatVm.TypeChat = "FriendGroupPublicChatRoom";
            ChatTabPage.FriendChatPage.ChatVm.ChatRoomId = _interestsdetailviewModel.Group_Id;
            ChatTabPage.FriendChatPage.ChatVm.EventId = _interestsdetailviewModel.EventId;
            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
            {
                ChatTabPage.FriendChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
            }
            else
            {
                ChatTabPage.FriendChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
            }
            ChatTabPage.FriendChatPage.ChatVm.UpdateChatServiceProperties();
            // Both commands are run with a null parameter and are not awaited. Connecting and
            // loading history may therefore still be in progress when OnAppearing continues.
            ChatTabPage.FriendChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
            ChatTabPage.FriendChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);//get previous messages
        }

        /// <summary>
        /// Same wiring as UpdateChatRoom, but for the pre-matched chat: it is keyed by
        /// PreMatched_Group_Id and uses the pre-matched room type string.
        /// </summary>
        void UpdatePreMatchedChatRoom()
        {
            var user_id = Guid.Parse(Preferences.Get("user_id", string.Empty));
            var user_name = Preferences.Get("user_FirstName", string.Empty);

            ChatTabPage.PreMatchedId = _interestsdetailviewModel.PreMatched_Group_Id;
            ChatTabPage.PreMatchedChatPage.ChatVm.UserId = user_id;
            ChatTabPage.PreMatchedChatPage.ChatVm.UserName = user_name;
            ChatTabPage.PreMatchedChatPage.ChatVm.TypeChat = "PreMatchedGroupPublicChatRoom";
            ChatTabPage.PreMatchedChatPage.ChatVm.ChatRoomId = _interestsdetailviewModel.PreMatched_Group_Id;
            ChatTabPage.PreMatchedChatPage.ChatVm.EventId = _interestsdetailviewModel.EventId;
            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
            {
                ChatTabPage.PreMatchedChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
            }
            else
            {
                ChatTabPage.PreMatchedChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
            }
            ChatTabPage.PreMatchedChatPage.ChatVm.UpdateChatServiceProperties();
            ChatTabPage.PreMatchedChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
            ChatTabPage.PreMatchedChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);//get previous messages
        }

        /// <summary>
        /// Pushes the same ChatTabPage instance every time, so the chat state wired in OnAppearing
        /// is kept.
        /// </summary>
        async void FriendsChatClicked(System.Object sender, System.EventArgs e)
        {
            await this.Navigation.PushAsync(ChatTabPage);
        }

        /// <summary>
        /// Builds a fresh invite page from og_friendlist, the event id and the "Public" kind. Its
        /// selection comes back through the "PopUpFriendsInt" message.
        /// </summary>
        async void InviteFriendsClicked(System.Object sender, System.EventArgs e)
        {
            InterestInviteFriendsList inviteFriendsPage = new InterestInviteFriendsList(og_friendlist, _interestsdetailviewModel.EventId, "Public");
            await this.Navigation.PushAsync(inviteFriendsPage);
        }
    }
}

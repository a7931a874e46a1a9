/*
 * Fills a private-interest detail page from its view model each time it appears and handles the
 * page's actions. OnAppearing binds the view model, awaits the friend list from
 * LoadPrivateInterestId, then copies pictures, status, event id and the friends' ids into the
 * views and fields. The other handlers read that state: flagging and friend chat use the view
 * model's EventId and Group_Id, inviting passes the saved friend ids, and deleting sends a message
 * and then removes the page. A login popup is pushed whenever the stored ResponseCode setting
 * reads "Login again" after a service call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Sharpnado.MaterialFrame;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.Views
{
    [QueryProperty(nameof(interestId), nameof(interestId))]
    public partial class InterestDetailPagePrivate
    {
        Label EventPrice, PrivateEventTitle, OwnerName, EventDay, EventTime, EventAddress, EventCityState, EventFriends, EventDescription,
            InterestStatus, MinAge, MaxAge, WarningAge, MinSize, MaxSize, WarningSize, EventGenderTitle, EventGenderList;
        RowDefinition RowName, RowDayTime, RowAddress, RowFriends, RowDescription, RowOwnerPref;
        Grid Header, ScrollViewGrid, GridPref;
        ImageButton DeleteInterestPrivate, FriendsChatBtn, InviteFriendsButton;
        CachedImage EventPic, OwnerPic;
        ColumnDefinition PrefMinColumn, PrefMaxColumn;
        MaterialFrame SharpnadoFrameCv, SharpnadoFrame;
        StackLayout StackFriends, FriendsChatStack;
        CollectionView CvFriendsPic;
        Frame FrameDescription;

        /// <summary>
        /// Filled from the navigation query parameter of the same name through the QueryProperty
        /// attribute.
        /// </summary>
        public string interestId { get; set; }
        public Guid eventId;
        /// <summary>
        /// Set to true only after the server confirms the delete in DeleteInterestClicked.
        /// </summary>
        public bool deletetask;
        public InterestsDetailViewModelPrivate _interestsdetailviewModelPrivate = new InterestsDetailViewModelPrivate();
        /// <summary>
        /// Ids of friends already on this interest, refreshed on each appearance and handed to the
        /// invite page.
        /// </summary>
        public List<Guid> og_friendlist = new List<Guid>();

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            BindingContext = _interestsdetailviewModelPrivate;
            _interestsdetailviewModelPrivate.OnAppearing();
            var friends = await _interestsdetailviewModelPrivate.LoadPrivateInterestId();

            // The ResponseCode setting is read after the load; on "Login again" a login popup is
            // pushed, and the views below are still filled.
            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
            {
                await Navigation.PushPopupAsync(new PopUpPageLogin());
            }

            EventPic.Source = _interestsdetailviewModelPrivate.EventPicSource;
            OwnerPic.Source = _interestsdetailviewModelPrivate.OwnerPicSource;
            CvFriendsPic.ItemsSource = friends;
            // Keeps only the friend ids, e.g. three friends give a list of three Guids for
            // InviteFriendsClicked.
            og_friendlist = friends.Select(u => u.friendid).ToList();
            // The chat entry is shown only when the interest has a group; Guid.Empty means none.
            FriendsChatStack.IsVisible = _interestsdetailviewModelPrivate.Group_Id != Guid.Empty;
            InterestStatus.Text = _interestsdetailviewModelPrivate.MatchingSatus;
            eventId = _interestsdetailviewModelPrivate.EventId;
        }

        private async void FlagEvent_Clicked(object sender, EventArgs e)
        {
            // An empty EventId means no event was loaded, so an error alert replaces the report
            // menu.
            if (_interestsdetailviewModelPrivate.EventId != Guid.Empty)
            {
                // Cancel or dismissing the sheet matches none of the three branches, so no email
                // is composed.
                string action = await DisplayActionSheet("What do you want to report:", "Cancel", null, "Event picture", "Event description", "This event is offensive");
                if (action == "Event picture")
                {
                    // Each report opens a mail draft to the contact address, with a subject
                    // carrying the event id and the chosen category and an empty body.
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModelPrivate.EventId.ToString() + ": FlagEventPicture", string.Empty, new String[] { AppSettings.InfoCallevioContact });
                }
                if (action == "Event description")
                {
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModelPrivate.EventId.ToString() + ": Flag EventDescription", string.Empty, new String[] { AppSettings.InfoCallevioContact });
                }
                if (action == "This event is offensive")
                {
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModelPrivate.EventId.ToString() + ": FlagEvent", string.Empty, new String[] { AppSettings.InfoCallevioContact });
                }
            }
            else
            {
                await DisplayAlert("Oops!", "Something went wrong", "Go back");
            }
        }

        private async void DeleteInterestClicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Delete Interest", "Are you sure you wish to delete your interest to this event?", "Yes", "Cancel");
            if (!answer)
            {
                return;
            }
            // The delete is keyed by the view model's Id, not by EventId.
            var response = await APIService.DeleteInterestPrivate(_interestsdetailviewModelPrivate.Id);
            // A login request wins over the response, so a forced re-login never reaches the
            // success path.
            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
            {
                await Navigation.PushPopupAsync(new PopUpPageLogin());
            }
            else if (response)
            {
                deletetask = true;
                await DisplayAlert("Success!", "Interest deleted!", "Continue");
                // Subscribers listen for "DeletePrivateInt" with a string sender, which here is
                // the event id as text.
                MessagingCenter.Send(_interestsdetailviewModelPrivate.EventId.ToString(), "DeletePrivateInt");
                Navigation.RemovePage(this);
            }
            else
            {
                await DisplayAlert("Oops!", "Something went wrong!", "Go back");
            }
        }

        private async void FriendsChatClicked(object sender, EventArgs e)
        {
            var chatPage = new FriendGroupChatPage { Title = "Friends" };
            // Expects user_id in Preferences as a Guid string; Guid.Parse throws FormatException
            // on an empty or malformed value.
            chatPage.ChatVm.UserId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            chatPage.ChatVm.UserName = Preferences.Get("user_FirstName", string.Empty);
            // Falls back to the default profile picture when no picture URL is stored.
            chatPage.ChatVm.UserPic = !string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)) ? Preferences.Get("user_PicURL", string.Empty) : AppSettings.DefaultProfilePicURL;
            chatPage.ChatVm.TypeChat = "FriendGroupPrivateChatRoom";
            chatPage.ChatVm.ChatRoomId = _interestsdetailviewModelPrivate.Group_Id;
            chatPage.ChatVm.EventId = _interestsdetailviewModelPrivate.EventId;
            // Runs after every ChatVm property is set and before connecting, so the connect and
            // history commands see the room, event and user.
            chatPage.ChatVm.UpdateChatServiceProperties();
            chatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
            chatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);
            await Navigation.PushAsync(chatPage);
        }

        private async void InviteFriendsClicked(object sender, EventArgs e)
        {
            // Passes the friend ids captured at the last appearance, so the invite page knows who
            // is already in the interest.
            var openpage = new InterestInviteFriendsList(og_friendlist, _interestsdetailviewModelPrivate.EventId, "Private");
            await Navigation.PushAsync(openpage);
        }

        /// <summary>
        /// Builds one friend avatar: a 70 by 70 circular image bound to each item's
        /// friendpicsource, cached for 30 days and downsampled to its view size, inside a stack
        /// with 2 units of padding.
        /// </summary>
        private object LoadFriendPicTemplate()
        {
            var picture = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 70,
                WidthRequest = 70,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true
            };
            picture.SetBinding(CachedImage.SourceProperty, "friendpicsource");
            picture.Transformations.Add(new CircleTransformation());
            return new StackLayout { Padding = new Thickness(2), Children = { picture } };
        }
    }
}

/*
 * Runs a private chat screen on top of the shared chat view model taken from App.ChatVm. The
 * constructor connects, copies user details and a profile picture into the view model, and
 * subscribes to two MessagingCenter messages that show a new-message indicator or rebind the list.
 * OnAppearing loads earlier messages, binds the page and scrolls to the newest item. Scroll and
 * focus handlers then fetch older messages and resize the message row on iOS.
 */
using FenleRen.Models;
using FenleRen.ViewModels;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateChatPage : ContentPage
    {
        /// <summary>
        /// Refers to the view model held in App.ChatVm rather than creating a new one.
        /// </summary>
        public ChatRoomViewModel ChatVm;
        public Guid user_Id { get; set; }
        public string user_Name { get; set; }
        public Guid GroupFriendshipId { get; set; }
        public string typechat { get; set; }

        /// <summary>
        /// Starts false and is set true only by HideNewMessIndic; the new-message handler reads it
        /// to decide whether to show the indicator.
        /// </summary>
        public bool LastMessageInView;

      

        public PrivateChatPage()
        {
            InitializeComponent();

            ChatVm = App.ChatVm;
            // The connection is started before the user fields below are copied into the view
            // model.
            ChatVm.ConnectCommand.Execute(null);

            ChatVm.UserId = user_Id;
            ChatVm.UserName = user_Name;

            //condition -> user_PicURL is not null / empty
            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
            {
                ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
            }
            else
            {
                ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
            }

            // Runs after UserId, UserName and UserPic are assigned, so it sees those values.
            ChatVm.UpdateChatServiceProperties();

            EntryMessage.Focused += (s, e) =>
            {
                SetLayoutPosition(true);
            };

            EntryMessage.Unfocused += (s, e) =>
            {
                SetLayoutPosition(false);
            };

            //NEW MESSAGE RECIEVED
            MessagingCenter.Subscribe<string>(this, "NewMessReceivedTitle", (value) =>
            {
                //indicator is visible if the user has scrolled up and is not watching last message
                if(LastMessageInView == false)
                {
                    NewMessageIndic.IsVisible = true;
                    LastMessageInView = false;
                }

            });
            // Reassigns ItemsSource so the list shows the view model's current MessageList.
            MessagingCenter.Subscribe<string>(this, "UpdateMessList", (value) =>
            {
                //update message list
                LVMessage.ItemsSource = ChatVm.MessageList;
            });

        }

        protected override void OnAppearing()
        {

            base.OnAppearing();

            ChatVm.OnConnectedAsyncCommand.Execute(null);
            ChatVm.GetPreviousMessagesCommand.Execute(null);

            this.BindingContext = ChatVm;

            // Skips scrolling when the list is null or empty; otherwise scrolls to the index of
            // the last message.
            if (ChatVm.MessageList != null)
            {
                if (ChatVm.MessageList.Count > 0)
                {
                    LVMessage.ScrollTo(ChatVm.MessageList.IndexOf(ChatVm.MessageList.Last()));
                }
            }

        }

        protected override void OnDisappearing()
        {

            base.OnDisappearing();


        }

        public void HideNewMessIndic(object sender, EventArgs e)
        {
            //when user has scrolled to the last message, the indicator disappears
            LastMessageInView = true;
            NewMessageIndic.IsVisible = false;
        }

        //load previous messages when scrolling reaches the given item
        public async void GetFocusedMessageScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (e != null)
            {
                // Fires only when the first visible item is exactly index 10, not for any index
                // below it.
                if (e.FirstVisibleItemIndex == 10)
                {
                    await ChatVm.GetPreviousMessages();
                }
            }

        }


        //move page to right position when editor focus / unfocus
        private void SetLayoutPosition(bool onFocus)
        {
            if (onFocus)
            {
                // On iOS the message row is fixed at 200 units while the entry has focus and set
                // back to fill the remaining space when focus is lost; other platforms are
                // unchanged.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    RowMessages.Height = new GridLength(200);
                }

            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    RowMessages.Height = new GridLength(1, GridUnitType.Star);
                }
            }
        }

    }
}

/*
 * Chat page code-behind that creates its own ChatRoomViewModel, connects it when constructed, and
 * binds it when the page appears, scrolling to the last message. A MessagingCenter subscription
 * shows a new-message indicator unless LastMessageInView is true, and HideNewMessIndic sets that
 * flag and hides the indicator. Scrolling back toward the start loads earlier messages, and on iOS
 * the message row shrinks while the entry has focus.
 */
using System;
using System.Linq;
using FenleRen.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Transformations;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendGroupChatPage : ContentPage
    {
        public ChatRoomViewModel ChatVm;
        /// <summary>
        /// Starts false, so every received message shows the indicator until HideNewMessIndic runs.
        /// </summary>
        public bool LastMessageInView;
        public Guid user_Id { get; set; }
        public string user_Name { get; set; }        
        public Guid eventId { get; set; }
        public Guid GroupFriendshipId { get; set; }
        public Guid PreMatchedId { get; set; }
        public Guid TempPreMatched_InterestId { get; set; }
        public Guid TempPreMatched_OtherEntityId { get; set; }
        public string TempPreMatched_UserType { get; set; }
        public string TempPreMatched_InvitedUserType { get; set; }

        public string typechat { get; set; }


        public FriendGroupChatPage()
        {
            InitializeComponent();            
            ChatVm = new ChatRoomViewModel();
            ChatVm.ConnectCommand.Execute(null);
            EntryMessage.Focused += (s, e) => {
                SetLayoutPosition(true);
            };
            EntryMessage.Unfocused += (s, e) => {
                SetLayoutPosition(false);
            };

            MessagingCenter.Subscribe<string>(this, "NewMessReceivedTitle", (value) => {
                if (!LastMessageInView)
                {
                    NewMessageIndic.IsVisible = true;
                    LastMessageInView = false;
                }
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BindingContext = ChatVm;

            if (ChatVm.MessageList != null && ChatVm.MessageList.Count > 0)
            {
                // The group index of -1 means no item group, and MakeVisible scrolls only as far
                // as needed to show the item.
                LVMessage.ScrollTo(ChatVm.MessageList.IndexOf(ChatVm.MessageList.Last()), -1, ScrollToPosition.MakeVisible);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }


        public void HideNewMessIndic(object sender, EventArgs e)
        {
            LastMessageInView = true;
            NewMessageIndic.IsVisible = false;
        }


        public async void GetFocusedMessageScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Loads earlier messages only when the first visible index is exactly 10, which
            // happens while scrolling back toward the start.
            if (e != null && e.FirstVisibleItemIndex == 10)
            {
                await ChatVm.GetPreviousMessages();
            }
        }

        private void SetLayoutPosition(bool onFocus)
        {
            if (onFocus)
            {
                // On iOS the message row gets a fixed 200-unit height while typing, and losing
                // focus restores it to one star share; other platforms keep the row unchanged.
                if (Device.RuntimePlatform == Device.iOS) RowMessages.Height = new GridLength(200f);                
            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS) RowMessages.Height = new GridLength(1f, GridUnitType.Star);
            }
        }
    }    
}

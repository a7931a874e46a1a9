/*
 * Code-behind for a group chat page. It creates a ChatRoomViewModel and starts its connection,
 * then binds it as the page context each time the page appears and scrolls to the newest message.
 * A "NewMessReceivedTitle" message shows a new-message indicator unless LastMessageInView is set.
 * On iOS, the message row shrinks while the entry has focus.
 */
using FenleRen.Models;
using FenleRen.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateGroupChatPage : ContentPage
    {
        public Guid user_Id { get; set; }
        public string user_Name { get; set; }
        public Guid eventId { get; set; }
        public Guid ChatRoomId { get; set; }
        public string typechat { get; set; }

        public ChatRoomViewModel ChatVm;

        public bool LastMessageInView = false;
        public PrivateGroupChatPage()
        {
            InitializeComponent();

            this.ChatVm = new ChatRoomViewModel();

            // The connection starts here, before OnAppearing assigns the view model as
            // BindingContext.
            this.ChatVm.ConnectCommand.Execute(null);

            EntryMessage.Focused += (s, e) =>
            {
                SetLayoutPosition(true);
            };

            EntryMessage.Unfocused += (s, e) =>
            {
                SetLayoutPosition(false);
            };

            MessagingCenter.Subscribe<string>(this, "NewMessReceivedTitle", value =>
            {
                if(!LastMessageInView)
                {
                    // Show an indicator for new message received
                    NewMessageIndic.IsVisible = true;
                    LastMessageInView = false;
                }
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BindingContext = ChatVm;

            // Scroll to the last message if message list isn't empty
            if (this.ChatVm.MessageList != null && this.ChatVm.MessageList.Count > 0)
            {
                // IndexOf of Last() gives the final item's position; for 25 distinct messages that
                // is 24.
                this.LVMessage.ScrollTo(this.ChatVm.MessageList.IndexOf(this.ChatVm.MessageList.Last()), position: ScrollToPosition.MakeVisible, animate: true);
            }
        }

        public async void GetFocusedMessageScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if(e != null)
            {
                // Only an event whose first visible index is exactly 10 loads older messages. A
                // fast scroll that skips past 10 loads nothing.
                if(e.FirstVisibleItemIndex == 10)
                {
                    await ChatVm.GetPreviousMessages(); 
                }
            }
        }

        /// <summary>
        /// Setting the flag makes later "NewMessReceivedTitle" notifications leave the indicator
        /// hidden.
        /// </summary>
        public void HideNewMessIndic(object sender, EventArgs e)
        {
            // Set the last message in the view = true
            LastMessageInView = true;
            // Hide the new message indic
            NewMessageIndic.IsVisible = false;
        }

        void SetLayoutPosition(bool onFocus)
        {
            if (onFocus)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    // A fixed height of 200 keeps the message list from filling the screen while
                    // the keyboard is up.
                    this.RowMessages.Height = new GridLength(200);
                }
            }
            else
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    // Returns the row to star sizing so it again takes the remaining space.
                    this.RowMessages.Height = new GridLength(1, GridUnitType.Star);
                }
            }
        }
    }
}

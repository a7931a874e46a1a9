/*
 * Chat page that creates its view model and starts the connection at construction, but binds it
 * only when the page appears, then scrolls to the newest message. Scrolling back to item 10 loads
 * earlier messages. A messaging-center notification shows a new-message indicator unless
 * HideNewMessIndic has set LastMessageInView. On iOS the message row shrinks while the entry is
 * focused.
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
    public partial class PublicGroupChatPage : ContentPage
    {
        public ChatRoomViewModel ChatVm;
        public bool LastMessageInView = false;
        public PublicGroupChatPage()
        {
            InitializeComponent();
            ChatVm = new ChatRoomViewModel();
            // The connection starts before OnAppearing sets BindingContext, so it runs while the
            // page is not yet bound.
            ChatVm.ConnectCommand.Execute(null);
            EntryMessage.Focused += (s, e) =>
            {
                SetLayoutPosition(true);
            };
            EntryMessage.Unfocused += (s, e) =>
            {
                SetLayoutPosition(false);
            };
            // The subscription is tied to this page instance, and the string payload is ignored.
            MessagingCenter.Subscribe<string>(this, "NewMessReceivedTitle", (value) =>
            {
                if (!LastMessageInView)
                {
                    NewMessageIndic.IsVisible = true;
                    LastMessageInView = false;
                }
            });
        }

        public Guid user_Id { get; set; }

        public string user_Name { get; set; }

        public Guid eventId { get; set; }

        public Guid ChatRoomId { get; set; }

        public string typechat { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = ChatVm;
            if (ChatVm.MessageList != null)
                if (ChatVm.MessageList.Count > 0)
                {
                    // Scrolls with animation so the final item becomes visible; it is skipped when
                    // the list is null or empty.
                    LVMessage.ScrollTo(ChatVm.MessageList.IndexOf(ChatVm.MessageList.Last()), -1, ScrollToPosition.MakeVisible, true);
                }
        }

        public async void GetFocusedMessageScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (e != null)
                if (e.FirstVisibleItemIndex == 10)
                {
                    await ChatVm.GetPreviousMessages();
                }
        }

        public void HideNewMessIndic(object sender, EventArgs e)
        {
            LastMessageInView = true;
            NewMessageIndic.IsVisible = false;
        }

        private void SetLayoutPosition(bool onFocus)
        {

            if (onFocus)
            {
                if (Device.RuntimePlatform == Device.iOS)
                    RowMessages.Height = new GridLength(200);
            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS)
                    RowMessages.Height = new GridLength(1, GridUnitType.Star);
            }
        }

    }
}

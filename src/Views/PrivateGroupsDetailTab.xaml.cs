/*
 * Shows one private group as a tabbed page and wires its chat tabs to live chat rooms.
 * ApplyQueryAttributes decodes the group and event values from Shell navigation into fields and
 * into a shared GroupDetailViewModel. OnAppearing then loads event and group details if neither is
 * loaded yet, and configures the group chat tab's view model. When a friend group id is present,
 * it also adds a "Friends" chat tab. OnAppearing relies on ApplyQueryAttributes having set
 * groupId, _friendgroupId and eventId, because those become the chat room ids. FlagEvent_Clicked
 * lets the user report the event by composing an email.
 */
using FenleRen.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Web;

namespace FenleRen.Views
{
    /// <summary>
    /// The private group's tab that contain 4 tabs- event detail, group member, group chat and friends chat.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateGroupsDetailTab : TabbedPage, IQueryAttributable
    {
        //Declare variables
        public Guid eventId;
        public string eventType;
        public string eventDay;
        /// <summary>
        /// Guid.Empty here means there is no friend group, so OnAppearing adds no Friends tab.
        /// </summary>
        public Guid _friendgroupId;
        public int groupSize;
        public string groupStatus;
        /// <summary>
        /// Copied from the view model in OnAppearing, after any loading has finished.
        /// </summary>
        public Guid ownerId { get; set; }
        public Guid userId;
        public Guid groupId;
        public GroupDetailViewModel groupDetailVM;
        public ChatRoomViewModel ChatVm;
        //set and get the guid group id
        public Guid GroupId
        {
            get { return groupId; }
            // These property setters only update the backing field and never push to
            // groupDetailVM; only ApplyQueryAttributes does that.
            set
            {
                try
                {
                    // The Guid is turned into a string, unescaped and parsed back, so it comes out
                    // as the same value. If parsing failed, the exception is swallowed and the
                    // field keeps its previous value.
                    groupId = Guid.Parse(Uri.UnescapeDataString(value.ToString()));
                }
                catch (Exception) { }
            }
        }
        public Guid FriendGroupId
        {
            get { return _friendgroupId; }
            set
            {
                try
                {
                    _friendgroupId = Guid.Parse(Uri.UnescapeDataString(value.ToString()));
                }
                catch (Exception) { }
            }
        }
        //set and get the  numeric group size
        public int GroupSize
        {
            get { return groupSize; }
            set
            {
                try
                {
                    // For example, 4 becomes "4" and then 4 again; a failure would leave groupSize
                    // unchanged.
                    groupSize = int.Parse(Uri.UnescapeDataString(value.ToString()));
                }
                catch (Exception) { }
            }
        }
        //set and get the string group status
        public string GroupStatus
        {
            get { return groupStatus; }
            set
            {
                try
                {
                    groupStatus = Uri.UnescapeDataString(value.ToString());
                }
                catch (Exception) { }
            }
        }
        //set and get the guid event id
        public Guid EventId
        {
            get { return eventId; }
            set
            {
                try
                {
                    eventId = Guid.Parse(Uri.UnescapeDataString(value.ToString()));
                }
                catch (Exception) { }
            }
        }
        //set and get the string event day
        public string EventDay
        {
            get { return eventDay; }
            set
            {
                try
                {
                    eventDay = Uri.UnescapeDataString(value.ToString());
                }
                catch (Exception) { }
            }
        }
        public PrivateGroupsDetailTab()
        {
            //Initialisation component and needed parameters
            InitializeComponent();
            // Registers the route so Shell navigation to "PrivateGroupMembersView" builds that
            // page.
            Routing.RegisterRoute("PrivateGroupMembersView", typeof(PrivateGroupMembersView));
            try
            {
                // Guid.Parse throws on the empty default when no user is stored, and the catch
                // turns that into Guid.Empty.
                userId = Guid.Parse(Preferences.Get("user_id", String.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }
            groupDetailVM = new GroupDetailViewModel();
            ChatVm = App.ChatVm;
        }

        protected async override void OnAppearing()
        {
            //Get the event detail, group detail and chat member
            groupDetailVM.OnAppearing();
            var user_Name = Preferences.Get("user_FirstName", String.Empty);
            //check if friend group id exists and the tab count is below 4, then add friend page to tab page
            if ((Children.Count < 4) && _friendgroupId != Guid.Empty)
            {
                // The count check keeps a second Friends tab from being added on later
                // appearances, once the page has reached four tabs.
                FriendGroupChatPage FriendGroupChatPage = new FriendGroupChatPage();
                FriendGroupChatPage.Title = "Friends";
                FriendGroupChatPage.IconImageSource = new FontImageSource
                {
                    FontFamily = "FontAwesome5Solid",
                    Glyph = "\uf5bc",
                    Size = 15
                };
                // The chat view model gets its user, room and event before
                // UpdateChatServiceProperties, then connects, then requests earlier messages; the
                // room id is the friend group id.
                FriendGroupChatPage.ChatVm.UserId = userId;
                FriendGroupChatPage.ChatVm.UserName = user_Name;
                // An empty stored picture URL falls back to the app's default profile picture.
                if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", String.Empty)))
                {
                    FriendGroupChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", String.Empty);
                }
                else
                {
                    FriendGroupChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
                }
                FriendGroupChatPage.ChatVm.TypeChat = "FriendGroupPrivateChatRoom";
                FriendGroupChatPage.ChatVm.ChatRoomId = _friendgroupId;
                FriendGroupChatPage.ChatVm.EventId = EventId;
                FriendGroupChatPage.ChatVm.UpdateChatServiceProperties();
                FriendGroupChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
                FriendGroupChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);
                Children.Add(FriendGroupChatPage);

            }

            // The non-short-circuit & evaluates both checks, and loading runs only when neither is
            // loaded. For example, if the group is loaded but the event is not, the condition is
            // false and nothing is reloaded.
            if (!groupDetailVM.CheckPrivateGroupLoaded() & !groupDetailVM.CheckPrivateEventLoaded())
            {
                await groupDetailVM.LoadPrivateEventDetails();
                await groupDetailVM.LoadPrivateGroupDetails();
                // After loading, a stored ResponseCode of "Login again" opens the login popup over
                // this page.
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin());
                }
            }
            ownerId = groupDetailVM.OwnerId;
            // The members tab binds to the same view model instance that was just loaded.
            GroupMembersPage.BindingContext = groupDetailVM;
            GroupChatPage.ChatVm.UserId = userId;
            GroupChatPage.ChatVm.UserName = user_Name;
            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", String.Empty)))
            {
                GroupChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", String.Empty);
            }
            else
            {
                GroupChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
            }
            // This block runs on every appearance, so the group chat reconnects and fetches
            // earlier messages each time the page shows. It uses groupId as the room id.
            GroupChatPage.ChatVm.TypeChat = "PrivateGroupChatRoom";
            GroupChatPage.ChatVm.ChatRoomId = groupId;
            GroupChatPage.ChatVm.EventId = EventId;
            GroupChatPage.ChatVm.UpdateChatServiceProperties();
            GroupChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
            GroupChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            // These lines write the fields directly without try blocks. A missing key throws
            // KeyNotFoundException and a malformed value throws FormatException, so friendgroupId
            // must always be supplied, even when no friend group exists.
            groupId = Guid.Parse(HttpUtility.UrlDecode(query["groupId"]));
            _friendgroupId= Guid.Parse(HttpUtility.UrlDecode(query["friendgroupId"]));
            groupSize = int.Parse(HttpUtility.UrlDecode(query["groupSize"]));
            groupStatus = HttpUtility.UrlDecode(query["groupStatus"]);
            eventId = Guid.Parse(HttpUtility.UrlDecode(query["eventId"]));
            eventDay = HttpUtility.UrlDecode(query["eventDay"]);
            //assign group info to view model
            groupDetailVM.GroupId = groupId;
            // The view model receives the decoded values so that its loads in OnAppearing target
            // this group and event.
            groupDetailVM.GroupSize = groupSize;
            groupDetailVM.GroupStatus = groupStatus;
            groupDetailVM.EventId = eventId;
            groupDetailVM.EventDay = eventDay;
        }

        private async void FlagEvent_Clicked(object sender, EventArgs e)
        {
            // Guid.Empty means no event id arrived through navigation, so there is nothing to
            // report.
            if (EventId != Guid.Empty)
            {
                // The action sheet returns the chosen button text. Cancel or dismissal matches
                // none of the three options, so nothing is sent.
                string action = await DisplayActionSheet("What do you want to report:", "Cancel", null, "Event picture", "Event description", "This event is offensive");
                if (action == "Event picture")
                {
                    // The subject carries the event id and the kind of flag, the body is empty,
                    // and the recipient is the configured contact address.
                    await Email.ComposeAsync("Ticket " + EventId.ToString() + ": FlagEventPicture", string.Empty, AppSettings.InfoCallevioContact);
                }
                if (action == "Event description")
                {
                    await Email.ComposeAsync("Ticket " + EventId.ToString() + ": Flag EventDescription", string.Empty, AppSettings.InfoCallevioContact);
                }
                if (action == "This event is offensive")
                {
                    await Email.ComposeAsync("Ticket " + EventId.ToString() + ": FlagEvent", string.Empty, AppSettings.InfoCallevioContact);
                }
            }
            else
            {
                // Shown instead of the report options when the event id is missing.
                await DisplayAlert("Oops!", "Something went wrong", "Go back");
            }
        }
    }
}

/*
 * Hosts a tabbed page for one public group of an event, with a group chat tab, a members page and
 * an optional friends chat tab. Navigation query values are decoded in ApplyQueryAttributes,
 * stored in the fields and copied to the members page. OnAppearing then points the chat view
 * models at the right rooms and starts them. A "GroupUpdated" message swaps in a new group id and
 * runs OnAppearing again. The page also lets the user report the event by email.
 */
namespace FenleRen.Views
{
    using FenleRen.Models;
    using FenleRen.Services;
    using ProfanityFilter.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Web;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PublicGroupsDetailTab : TabbedPage, IQueryAttributable
    {
        public Guid eventId;
        public string eventType;
        public string eventDay;

        public int groupSize;
        public string groupStatus;
        public Guid groupId;
        /// <summary>
        /// Guid.Empty here means there is no friend group, and the friends chat tab is not added.
        /// </summary>
        public Guid _friendgroupId;

        /// <summary>
        /// Falls back to Guid.Empty when the stored user id is missing or is not a valid Guid.
        /// </summary>
        public Guid userId;

        public Guid GroupId
        {
            get { return groupId; }
            set
            {
                // A value that fails to parse is swallowed, so the field keeps its previous value
                // instead of throwing.
                try
                {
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

        public int GroupSize
        {
            get { return groupSize; }
            set
            {
                try
                {
                    groupSize = int.Parse(Uri.UnescapeDataString(value.ToString()));
                }
                catch (Exception) { }
            }
        }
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

        public PublicGroupsDetailTab()
        {
            InitializeComponent();

            Routing.RegisterRoute("PublicGroupMembersView", typeof(PublicGroupMembersView));

            try
            {
                // An empty preference makes Guid.Parse throw, which the catch turns into
                // Guid.Empty.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            // The message must be a Guid string. An empty Guid is ignored. Any other Guid replaces
            // the group id and re-runs OnAppearing, so the group chat is set up again for the new
            // room.
            MessagingCenter.Subscribe<string>(this, "GroupUpdated", (value) =>
            {
                var mess = value;
                if (Guid.Parse(mess) != Guid.Empty)
                {
                    this.groupId = Guid.Parse(mess);
                    this.OnAppearing();
                }
            });
        }

        protected override void OnAppearing()
        {
            // Is read once here and used as the display name for both chat tabs.
            var user = Preferences.Get("user_FirstName", string.Empty);
            // Tabs are added only while fewer than four exist, so once the friends tab brings the
            // count to four, later appearances do not add it again.
            if (this.Children.Count < 4 && _friendgroupId != Guid.Empty)
            {
                var FriendChatTab = new FriendGroupChatPage
                {
                    Title = "Friends",
                    IconImageSource = new FontImageSource { FontFamily = "FontAwesome5Solid", Glyph = "\uF5BC", Size = 15 }
                };


                FriendChatTab.ChatVm.UserId = userId;
                FriendChatTab.ChatVm.UserName = user;

                // Falls back to the app's default picture when no profile picture URL is stored.
                if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
                {
                    FriendChatTab.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
                }
                else
                {
                    FriendChatTab.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
                }


                // The room type and ids are set before UpdateChatServiceProperties, the connect
                // command and the history command run, so those calls use the current room and
                // user.
                FriendChatTab.ChatVm.TypeChat = "FriendGroupPublicChatRoom";
                FriendChatTab.ChatVm.ChatRoomId = _friendgroupId;
                FriendChatTab.ChatVm.EventId = EventId;
                FriendChatTab.ChatVm.UpdateChatServiceProperties();
                FriendChatTab.ChatVm.OnConnectedAsyncCommand.Execute(null);
                FriendChatTab.ChatVm.GetPreviousMessagesCommand.Execute(null);
                this.Children.Add(FriendChatTab);
            }

            // Runs on every appearance, so the group chat is reconfigured and reconnected each
            // time the page is shown or a group update arrives.
            GroupChatPage.ChatVm.UserId = userId;
            GroupChatPage.ChatVm.UserName = user;

            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
            {
                GroupChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
            }
            else
            {
                GroupChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
            }


            GroupChatPage.ChatVm.TypeChat = "PublicGroupChatRoom";
            GroupChatPage.ChatVm.ChatRoomId = groupId;
            GroupChatPage.ChatVm.EventId = EventId;
            GroupChatPage.ChatVm.UpdateChatServiceProperties();
            GroupChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
            GroupChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);

            EventDetailPage.EventFriendsText = "Friend group";
        }

        /// <summary>
        /// Writes the backing fields directly rather than going through the lenient property
        /// setters. A missing key throws KeyNotFoundException, and a malformed Guid or number
        /// throws a FormatException. HttpUtility.UrlDecode also turns '+' into a space, so
        /// "Sat%2C+12" becomes "Sat, 12".
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            this.groupId = Guid.Parse(HttpUtility.UrlDecode(query["groupId"]));
            this._friendgroupId = Guid.Parse(HttpUtility.UrlDecode(query["friendgroupId"]));
            this.groupSize = int.Parse(HttpUtility.UrlDecode(query["groupSize"]));
            this.groupStatus = HttpUtility.UrlDecode(query["groupStatus"]);
            this.eventId = Guid.Parse(HttpUtility.UrlDecode(query["eventId"]));
            this.eventDay = HttpUtility.UrlDecode(query["eventDay"]);
            // The decoded values are copied to the members page only after all six have parsed, so
            // a failure leaves that page untouched.
            GroupMembersPage.GroupId = groupId;
            GroupMembersPage.GroupSize = groupSize;
            GroupMembersPage.GroupStatus = groupStatus;
            GroupMembersPage.EventId = eventId;
            GroupMembersPage.EventDay = eventDay;
        }
        async void FlagEvent_Clicked(object sender, EventArgs e)
        {
            // Without an event id there is nothing to report, so only an error alert is shown.
            if (EventId != Guid.Empty)
            {
                // Cancel or dismissing the sheet returns a value that matches none of the options
                // below, so no email is composed.
                string action = await DisplayActionSheet("What do you want to report:", "Cancel", null, "Event picture", "Event description", "This event is offensive");

                if (action == "Event picture")
                {
                    // The subject carries the event id and the chosen report type, and the body is
                    // left empty for the user to fill in.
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
                else
                {
                    return;
                }
            }
            else
            {
                await DisplayAlert("Oops!", "Something went wrong", "Go back");
            }
        }
    }
}

/*
 * Shows an event owner's private group as a set of tabs. Shell navigation passes the group id,
 * size, status, event id and friend-group id as query values. ApplyQueryAttributes decodes these
 * into fields and copies them into a GroupDetailViewModel. OnAppearing then loads event and group
 * details through that view model when neither is loaded yet, binds the members tab and wires the
 * group chat tab. A fourth "Friends" chat tab is added when a friend-group id is known.
 * MessagingCenter messages can refresh the page, update the event name and picture, add the
 * Friends tab, or remove the page when a RemoveOwnerEvent message names its event.
 */
using FenleRen.Services;
using FenleRen.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using ProfanityFilter.Interfaces;
using ProfanityFilter;
using FenleRen.Models;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerGroupsDetailTab : TabbedPage, IQueryAttributable
    {

        /// <summary>
        /// Created in the constructor, so it already exists when Shell calls ApplyQueryAttributes,
        /// and it is shared by OnAppearing and the message handlers.
        /// </summary>
        public GroupDetailViewModel groupDetailVM;

        public Guid ownerId { get; set; }
        public Guid eventId;

        public Guid ownerFriendGroupId { get; set; }

        public string eventType;

        /// <summary>
        /// The setter turns the value into a string, unescapes it and parses it back. If parsing
        /// throws, the exception is swallowed and the backing field keeps its previous value.
        /// </summary>
        public Guid OwnerFriendGroupId
        {
            get { return ownerFriendGroupId; }
            set {
                try
                {
                    ownerFriendGroupId = Guid.Parse(Uri.UnescapeDataString(value.ToString())); }
                catch (Exception) { }
                
            }
        }


       public int groupSize; 
        public string groupStatus; 

        public Guid userId;
        public Guid groupId;
        /// <summary>
        /// Uses the same unescape-and-parse pattern as OwnerFriendGroupId; a failed parse leaves
        /// groupId unchanged.
        /// </summary>
        public Guid GroupId
        {
            get { return groupId; }
            set
            {
                try
                {
                    groupId = Guid.Parse(Uri.UnescapeDataString(value.ToString()));
                }
                catch (Exception) { }

            }
        }

       

        /// <summary>
        /// Parses the unescaped text as an int, so a value of 4 round-trips through "4" back to 4;
        /// a failed parse keeps the old size.
        /// </summary>
        public int GroupSize
        {
            get { return groupSize; }
            set {
                try
                {
                    groupSize = int.Parse(Uri.UnescapeDataString(value.ToString())); }
                catch (Exception) { }
                
            }
        }
        /// <summary>
        /// No parsing is needed here, so only the unescape step can fail.
        /// </summary>
        public string GroupStatus
        {
            get { return groupStatus; }
            set {
                try
                {
                    groupStatus = Uri.UnescapeDataString(value.ToString());
                }
                catch (Exception) { }
                
            }
        }
        
        /// <summary>
        /// Same pattern as GroupId; on failure eventId stays Guid.Empty or its last value.
        /// </summary>
        public Guid EventId
        {

            get
            {
                return eventId;
            }
            set
            {
                
                try
                {
                    eventId = Guid.Parse(Uri.UnescapeDataString(value.ToString()));
                }
                catch (Exception) { }
               
            }

        }
        
        public OwnerGroupsDetailTab()
        {
            InitializeComponent();

            // Lets Shell navigate to PrivateGroupMembersView by the route name
            // "PrivateGroupMembersView".
            Routing.RegisterRoute("PrivateGroupMembersView", typeof(PrivateGroupMembersView));

            try
            {
                // A missing "user_id" preference yields an empty string, which Guid.Parse rejects,
                // so userId falls back to Guid.Empty.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            } catch {
                userId = Guid.Empty;
            }
            
            groupDetailVM = new GroupDetailViewModel();
            
            // The string payload is ignored; the message just re-runs the whole OnAppearing
            // refresh.
            MessagingCenter.Subscribe<string>(this, "UpdateGroupMembers", (value) =>
            {
                this.OnAppearing();
            });

            MessagingCenter.Subscribe< Private_Event >(this, "CreateFriendsChatPage", (value) =>
            {
                try
                {


                    // The id is stored even when no tab is added, so a later OnAppearing can still
                    // build the Friends tab from it.
                    ownerFriendGroupId = value.OwnerFriendGroupId;

                    // This uses the same guard as OnAppearing, so whichever path runs first adds
                    // the single Friends tab and the other path skips it.
                    if (Children.Count < 4 && ownerFriendGroupId != Guid.Empty)
                    {
                        FriendGroupChatPage chatPage = new FriendGroupChatPage();
                        chatPage.Title = "Friends";
                        chatPage.IconImageSource = new FontImageSource
                        {
                            FontFamily = "FontAwesome5Solid",
                            Glyph = "\uF5BC",
                            Size = 15
                        };
                        var userName = Preferences.Get("user_FirstName", string.Empty);

                        chatPage.ChatVm.UserId = userId;
                        chatPage.ChatVm.UserName = userName;
                        if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
                        {
                            chatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
                        }
                        else
                        {
                            chatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
                        }
                        chatPage.ChatVm.TypeChat = "OwnerFriendGroupChatRoom";
                        chatPage.ChatVm.ChatRoomId = ownerFriendGroupId;
                        chatPage.ChatVm.EventId = EventId;
                        chatPage.ChatVm.UpdateChatServiceProperties();

                        // This path connects the chat but does not run GetPreviousMessagesCommand,
                        // unlike the OnAppearing path.
                        chatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);

                        Children.Add(chatPage);
                    }
                }
                catch { }


            });

            MessagingCenter.Subscribe < Private_Event >(this, "EditOwnerEvent", (value) =>
            {
                try
                {
                    // Only the name and picture are taken from the edited event; the other view
                    // model values stay as loaded.
                    groupDetailVM.EventName = value.private_event_Name;
                    groupDetailVM.PicURL = value.private_event_picURL;
                    GroupMembersPage.BindingContext = groupDetailVM;
                }
                catch { }
        

            });

            MessagingCenter.Subscribe<Private_Event>(this, "RemoveOwnerEvent", (value) =>
            {
               
                // Only the page showing the removed event takes itself off the navigation stack.
                if(value.id == EventId)
                {
                    Navigation.RemovePage(this);
                }

            });
        }
        
        protected async override void OnAppearing()
        {
            var user_Name = Preferences.Get("user_FirstName", string.Empty);

            // The view model's own appearing logic runs before the load checks below.
            groupDetailVM.OnAppearing();

            // Loading runs only when both checks report not loaded. The non-short-circuit &
            // evaluates both checks, and event details are loaded before group details.
            if (!groupDetailVM.CheckPrivateGroupLoaded() & !groupDetailVM.CheckPrivateEventLoaded())
            {

                await groupDetailVM.LoadPrivateEventDetails();

                await groupDetailVM.LoadPrivateGroupDetails();

                // The "ResponseCode" setting is checked only after the loads have run; the value
                // "Login again" opens the login popup.
                var LoginAgain = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);

                if (LoginAgain == "Login again")
                {
                    await this.Navigation.PushPopupAsync(new PopUpPageLogin());
                }


            }

                // These values are read after any load above, so the members tab binds to fresh
                // data.
                ownerId = groupDetailVM.OwnerId;
                groupDetailVM.EventId = EventId;
                GroupMembersPage.BindingContext = groupDetailVM;
                GroupMembersPage.EventDay = groupDetailVM.EventDay;

                // The status comes from the query string, not from the view model.
                EventGroupPage.MatchingStatus = GroupStatus;



                //4 tabs means that a friends chat exist so there is no need to add a tab

                if (Children.Count < 4 && ownerFriendGroupId != Guid.Empty)
                {
                    FriendGroupChatPage chatPage = new FriendGroupChatPage();
                    chatPage.Title = "Friends";
                    chatPage.IconImageSource = new FontImageSource
                    {
                        FontFamily = "FontAwesome5Solid",
                        Glyph = "\uF5BC",
                        Size = 15
                    };

                    chatPage.ChatVm.UserId = userId;
                    chatPage.ChatVm.UserName = user_Name;
                    chatPage.ChatVm.TypeChat = "OwnerFriendGroupChatRoom";
                    chatPage.ChatVm.ChatRoomId = ownerFriendGroupId;
                    chatPage.ChatVm.EventId = EventId;
                    if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
                    {
                        chatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
                    }
                    else
                    {
                        chatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
                    }
                    chatPage.ChatVm.UpdateChatServiceProperties();

                    chatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
                    chatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);

                    Children.Add(chatPage);

                }


                // The group chat tab is reconfigured on every appearance, using groupId as the
                // room and "PrivateGroupChatRoom" as the type. All fields are set before
                // UpdateChatServiceProperties and the connect and history commands run.
                GroupChatPage.ChatVm.UserId = userId;
                GroupChatPage.ChatVm.UserName = user_Name;
                if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
                {
                    GroupChatPage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
                }
                else
                {
                    GroupChatPage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
                }
                GroupChatPage.ChatVm.TypeChat = "PrivateGroupChatRoom";
                GroupChatPage.ChatVm.ChatRoomId = groupId;
                GroupChatPage.ChatVm.EventId = EventId;
                GroupChatPage.ChatVm.UpdateChatServiceProperties();


                GroupChatPage.ChatVm.OnConnectedAsyncCommand.Execute(null);
                GroupChatPage.ChatVm.GetPreviousMessagesCommand.Execute(null);
            
            
        }

        protected override void OnDisappearing()
        {
            // Clears the "PublicPrivate" setting each time this page is hidden.
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", string.Empty);
        }
       
        /// <summary>
        /// Shell passes URL-encoded strings. Each one is decoded and written straight into the
        /// backing fields, bypassing the property setters. Nothing here catches a missing key or a
        /// value that Guid.Parse or int.Parse rejects, so such input throws from this method.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            
            
            groupId = Guid.Parse(HttpUtility.UrlDecode(query["groupId"]));
            groupSize = int.Parse(HttpUtility.UrlDecode(query["groupSize"]));
            groupStatus = HttpUtility.UrlDecode(query["groupStatus"]);
            eventId = Guid.Parse(HttpUtility.UrlDecode(query["eventId"]));
            ownerFriendGroupId = Guid.Parse(HttpUtility.UrlDecode(query["ownerFriendGroupId"]));

            // The view model receives the same values, so its later loads target this group and
            // event.
            groupDetailVM.GroupId = groupId;
            groupDetailVM.GroupSize = groupSize;
            groupDetailVM.GroupStatus = groupStatus;
            groupDetailVM.EventId = eventId;
            groupDetailVM.ownerFriendGroupId = ownerFriendGroupId;

        }
        /// <summary>
        /// The report menu composes an email to AppSettings.InfoCallevioContact with an empty body.
        /// The subject is the event id plus a label for the chosen report type.
        /// </summary>
        async void FlagEvent_Clicked(System.Object sender, System.EventArgs e)
        {

            // Guid.Empty means no usable event id arrived, so an alert is shown instead of the
            // menu.
            if (EventId != Guid.Empty)
            {
                // Cancel or dismissing the sheet returns a value that matches none of the options,
                // so no email is composed.
                string action = await this.DisplayActionSheet("What do you want to report:", "Cancel", null, "Event picture","Event description", "This event is offensive");

                if (action == "Event picture")
                {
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

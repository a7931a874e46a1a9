/*
 * Holds the state of one chat room screen and passes user actions to a ChatService and to
 * APIService. The constructor creates the service, hooks its message and connection-closed events
 * to append to MessageList, and wraps the async operations in Commands. Callers set the identity
 * properties (UserId, ChatRoomId, EventId, typeChat, pre-match fields) and then call
 * UpdateChatServiceProperties to copy them into the service before connecting. History is paged
 * backwards: GetPreviousMessages fetches messages older than LastMessageDate, puts them at the
 * front of the list, and moves LastMessageDate to the earliest shown message. ClearProp resets the
 * backing fields without raising change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using System.Net.Http;
using System.IO;

using Xamarin.Forms;

using Newtonsoft.Json;
using Microsoft.AspNetCore.SignalR.Client;
using FenleRen.Services;
using FenleRen.Models;
using System.Net;
using System.Net.Sockets;

namespace FenleRen.ViewModels
{
    public class ChatRoomViewModel : BaseViewModel
    {
        private ChatService chatService;
        private HubConnection hubConnection = null;
        private MessageModel _selectedMessage;

        /// <summary>
        /// Fills every field with empty defaults and starts the history cursor at the current UTC
        /// time, so the first history request asks for everything sent before now. The service is
        /// initialised before its events are subscribed.
        /// </summary>
        public ChatRoomViewModel()
        {
            this.chatService = new ChatService();

            message = new MessageModel();

            UserId = Guid.Empty;
            UserName = "";
            SendingMessageContent = "";
            MessageContent = "";
            GroupId = Guid.Empty;
            SenderId = Guid.Empty;
            SenderName = "";
            EventId = Guid.Empty;

            MessageList = new ObservableRangeCollection<MessageModel>();
            PreviousMessages = new ObservableRangeCollection<MessageModel>();
            IsBusy = false;

            // The "s" format gives a sortable yyyy-MM-ddTHH:mm:ss string with no zone suffix, and
            // history lookups compare and parse this exact text.
            LastMessageDate = DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture);

            ConnectCommand = new Command(async () => await Connect());
            DisconnectCommand = new Command(async () => await Disconnect());
            SendMessageCommand = new Command(async () => await SendMessage());
            TypingCommand = new Command(async () => await Typing());
            OnConnectedAsyncCommand = new Command(async () => await OnConnectedAsync());
            // This lambda starts GetPreviousMessages without awaiting it, so the command finishes
            // before the fetch does.
            GetPreviousMessagesCommand = new Command(async () => GetPreviousMessages());

            chatService.Init();

            // Live messages and the connection-closed notice both go to the end of MessageList,
            // while history is inserted at index 0.
            chatService.OnReceivedMessage += (sender, args) =>
            {
                MessageList.Add(args.Message);

            };

            chatService.OnConnectionClosed += (sender, args) =>
            {
                MessageList.Add(args.Message);

            };


        }

        /// <summary>
        /// Created once and never replaced; Typing reads its senderName.
        /// </summary>
        public MessageModel message { get; }

        public Command FocusMessageCommand { get; }

        public ObservableRangeCollection<MessageModel> MessageList { get; set; }

        public ObservableRangeCollection<MessageModel> PreviousMessages { get; }

        private Guid _tempPreMatched_InterestId;
        public Guid TempPreMatched_InterestId
        {
            get => _tempPreMatched_InterestId;
            set => SetProperty(ref _tempPreMatched_InterestId, value);
        }

        private Guid _tempPreMatched_OtherEntityId;
        public Guid TempPreMatched_OtherEntityId
        {
            get => _tempPreMatched_OtherEntityId;
            set => SetProperty(ref _tempPreMatched_OtherEntityId, value);
        }

        private string _tempPreMatched_UserType;
        public string TempPreMatched_UserType
        {
            get => _tempPreMatched_UserType;
            set => SetProperty(ref _tempPreMatched_UserType, value);
        }

        private string _tempPreMatched_InvitedUserType;
        public string TempPreMatched_InvitedUserType
        {
            get => _tempPreMatched_InvitedUserType;
            set => SetProperty(ref _tempPreMatched_InvitedUserType, value);
        }

        string chatType;
        public string ChatType { get => chatType; set => SetProperty(ref chatType, value); }

        /// <summary>
        /// The paging cursor for history; a plain property, so changing it raises no
        /// PropertyChanged.
        /// </summary>
        public string LastMessageDate { get; set; }



        Guid messageId;
        public Guid MessageId { get => messageId; set => SetProperty(ref messageId, value); }

        Guid userId;
        public Guid UserId { get => userId; set => SetProperty(ref userId, value); }

        string userName;
        public string UserName { get => userName; set => SetProperty(ref userName, value); }

        string userPic;
        public string UserPic { get => userPic; set => SetProperty(ref userPic, value); }

        Guid senderId;
        public Guid SenderId { get => senderId; set => SetProperty(ref senderId, value); }

        string senderName;
        public string SenderName { get => senderName; set => SetProperty(ref senderName, value); }

        string sendingMessageContent;
        public string SendingMessageContent { get => sendingMessageContent; set => SetProperty(ref sendingMessageContent, value); }

        Guid chatRoomId;
        public Guid ChatRoomId { get => chatRoomId; set => SetProperty(ref chatRoomId, value); }

        string messageContent;
        public string MessageContent { get => messageContent; set => SetProperty(ref messageContent, value); }

        bool isOwnerMessage;
        public bool IsOwnerMessage { get => isOwnerMessage; set => SetProperty(ref isOwnerMessage, value); }

        Guid eventId;
        public Guid EventId { get => eventId; set => SetProperty(ref eventId, value); }

        Guid groupId;
        public Guid GroupId { get => groupId; set => SetProperty(ref groupId, value); }

        /// <summary>
        /// Uses the friendshipId and groupfriendshipId fields declared further down.
        /// </summary>
        public Guid FriendshipId { get => friendshipId; set => SetProperty(ref friendshipId, value); }

        public Guid GroupFriendshipId { get => groupfriendshipId; set => SetProperty(ref groupfriendshipId, value); }

        string typeChat;
        public string TypeChat { get => typeChat; set => SetProperty(ref typeChat, value); }

        Guid ownerId;
        public Guid OwnerId { get => ownerId; set => SetProperty(ref ownerId, value); }


        Guid friendshipId;
        Guid groupfriendshipId;


        public Command ConnectCommand { get; }
        public Command DisconnectCommand { get; }
        public Command SendMessageCommand { get; }
        public Command TypingCommand { get; }
        public Command OnConnectedAsyncCommand { get; }
        public Command GetPreviousMessagesCommand { get; }

        bool isConnected;
        /// <summary>
        /// The setter posts the change to the main thread, so a read right after assigning can
        /// still return the old value until the main thread runs the update.
        /// </summary>
        public bool IsConnected
        {
            get => isConnected;
            set
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetProperty(ref isConnected, value);
                });
            }
        }


        public Random random { get; }

        bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetProperty(ref isBusy, value);
                });
            }
        }

        /// <summary>
        /// Copies the current room identity into the service, clears the list and resets the cursor
        /// to now, so the next history page starts from the latest messages. The four pre-match
        /// values are copied only when TempPreMatched_InterestId is set; otherwise the service
        /// keeps whatever it held before.
        /// </summary>
        public void UpdateChatServiceProperties()
        {
            chatService.UserId = UserId;
            chatService.ChatRoomId = ChatRoomId;
            chatService.typeChat = typeChat;
            chatService.EventId = EventId;

            if (TempPreMatched_InterestId != Guid.Empty)
            {
                chatService.TempPreMatched_InterestId = TempPreMatched_InterestId;
                chatService.TempPreMatched_OtherEntityId = TempPreMatched_OtherEntityId;
                chatService.TempPreMatched_UserType = TempPreMatched_UserType;
                chatService.TempPreMatched_InvitedUserType = TempPreMatched_InvitedUserType;
            }


            MessageList.Clear();

            LastMessageDate = DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Fetches one page of history before LastMessageDate and returns true whether or not
        /// anything came back; a null response, null list or empty list leaves MessageList and the
        /// cursor unchanged.
        /// </summary>
        public async Task<bool> GetPreviousMessages()
        {
            RootObjectGroupMessages Rmessages = await APIService.GetAllMessage(UserId, ChatRoomId, LastMessageDate);

            if (Rmessages != null)
            {
                if (Rmessages.allmessages != null)
                {
                    if (Rmessages.allmessages.Count > 0)
                    {
                        foreach (var v in Rmessages.allmessages)
                        {
                            // The image is lazy: WebClient downloads senderPic only when the image
                            // source opens the stream, not during this loop.
                            v.senderPicSource = ImageSource.FromStream(() =>
                            {
                                return new MemoryStream(new WebClient().DownloadData(v.senderPic));
                            });
                        }

                        // Only messages strictly older than the cursor are kept, sorted oldest
                        // first, then put ahead of what is shown. Example: cursor 10:00:05 and a
                        // page of 10:00:05, 10:00:01 and 09:59:58 puts 09:59:58 then 10:00:01 at
                        // the front and drops 10:00:05.
                        MessageList.InsertRange(0, Rmessages.allmessages.Where(u => u.MessageDateTime < DateTime.Parse(LastMessageDate)).OrderBy(u => u.MessageDateTime));

                        // The first item is now the oldest shown, so the cursor moves back to it;
                        // in the example above it becomes 09:59:58.
                        LastMessageDate = MessageList.First().MessageDateTime.ToString("s", CultureInfo.InvariantCulture);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false for a null or empty timestamp. Otherwise it looks for a message whose
        /// second-precision "s" timestamp equals the argument, and on a match resets the cursor to
        /// the oldest shown message and starts another history page without awaiting it. It returns
        /// true even when nothing matched.
        /// </summary>
        public async Task<bool> OnMessageSelected(string DateMessageReceived)
        {
            if (DateMessageReceived == null)
                return false;

            if (DateMessageReceived == String.Empty)
                return false;

            var SelectedMessageList = MessageList.Where(u => u.MessageDateTime.ToString("s", CultureInfo.InvariantCulture) == DateMessageReceived).ToList();

            if (SelectedMessageList != null)
            {
                var SelectedMessage = SelectedMessageList.FirstOrDefault();

                if (SelectedMessage != null)
                {
                    var value = SelectedMessage.MessageDateTime;

                    LastMessageDate = MessageList.First().MessageDateTime.ToString("s", CultureInfo.InvariantCulture);

                    GetPreviousMessages();
                }
            }

            return true;
        }

        /// <summary>
        /// Returns at once if already connected. Any exception from ConnectAsync becomes an
        /// automatic message and leaves IsConnected false; IsBusy is cleared on every path.
        /// </summary>
        async Task Connect()
        {
            IsBusy = true;

            if (IsConnected)
            {
                IsBusy = false;
                return;
            }

            try
            {
                await chatService.ConnectAsync();

                IsConnected = true;

                IsBusy = false;
            }
            catch
            {
                IsBusy = false;
                AutomaticMessage("Oop! We ran into an error");
            }
        }

        /// <summary>
        /// Failures from the service's connected handler are shown as an automatic message rather
        /// than thrown.
        /// </summary>
        async Task OnConnectedAsync()
        {
            try
            {
                await chatService.OnConnectedAsync();
            }
            catch (Exception)
            {
                AutomaticMessage("Oop! We ran into an error");
            }
        }

        /// <summary>
        /// No catch here: an exception from DisconnectAsync reaches the caller and IsConnected
        /// stays true.
        /// </summary>
        async Task Disconnect()
        {
            if (!IsConnected)
                return;

            await chatService.DisconnectAsync();

            IsConnected = false;
        }

        /// <summary>
        /// Calls the hub method "Typing" with the sender name and group id; any exception from the
        /// call becomes an automatic message.
        /// </summary>
        public async Task Typing()
        {
            if (!IsConnected)
                return;

            try
            {
                await hubConnection.InvokeAsync("Typing", message.senderName, groupId);
            }
            catch (Exception)
            {
                AutomaticMessage("Oop! We ran into an error");
            }

        }

        /// <summary>
        /// Shows a message and stops when not connected. The sent text is not added to MessageList
        /// here; the list grows only through the service events, history and automatic messages.
        /// </summary>
        async Task SendMessage()
        {
            if (!IsConnected)
            {
                AutomaticMessage("Not connected. Please connect to the server and try again.");
                return;
            }

            try
            {
                IsBusy = true;

                if (SendingMessageContent != String.Empty)
                {
                    // An empty list at send time marks this as the room's first message, which is
                    // announced through MessagingCenter before the send.
                    if (MessageList.Count == 0)
                    {
                        MessagingCenter.Send("true", "FirstMessageSent");
                    }

                    // Each send gets a fresh message id, the owner flag true and the current UTC
                    // time.
                    await chatService.SendMessageAsync(Guid.NewGuid(),
                                                       UserId,
                                                       UserName,
                                                       UserPic,
                                                       ChatRoomId,
                                                       SendingMessageContent,
                                                       true,
                                                       EventId,
                                                       DateTime.UtcNow);
                }

                // Reached only when the send did not throw, so on failure the typed text stays in
                // the box; finally still clears IsBusy.
                SendingMessageContent = String.Empty;
            }
            catch (Exception)
            {
                AutomaticMessage("Oops! We ran into an error");
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Adds a local-only entry with just the content set, posted to the main thread so it can
        /// be called from background continuations.
        /// </summary>
        void AutomaticMessage(string content)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                MessageList.Add(new Models.MessageModel { messageContent = content });
            });
        }


        /// <summary>
        /// Writes backing fields directly, so bound views get no change notifications and keep
        /// showing old values until the properties are set again. new Guid() equals Guid.Empty.
        /// isConnected, isBusy and chatService are left as they are, and an empty LastMessageDate
        /// stays the cursor until UpdateChatServiceProperties resets it.
        /// </summary>
        public void ClearProp()
        {
            _selectedMessage = new Models.MessageModel();
            MessageList.Clear();
            PreviousMessages.Clear();
            isOwnerMessage = false;
            LastMessageDate = String.Empty;
            _tempPreMatched_UserType = String.Empty;
            _tempPreMatched_InvitedUserType = String.Empty;
            chatType = String.Empty;
            userName = String.Empty;
            userPic = String.Empty;
            senderName = String.Empty;
            sendingMessageContent = String.Empty;
            messageContent = String.Empty;
            typeChat = String.Empty;
            _tempPreMatched_InterestId = new Guid();
            _tempPreMatched_OtherEntityId = new Guid();
            messageId = new Guid();
            userId = new Guid();
            senderId = new Guid();
            chatRoomId = new Guid();
            eventId = new Guid();
            groupId = new Guid();
            friendshipId = new Guid();
            groupfriendshipId = new Guid();
            ownerId = new Guid();
        }
    }
}

/*
 * Keeps one SignalR connection to the server's chathub and passes chat messages between it and the
 * app. Init must run first. It builds the connection with a bearer token from Preferences
 * "access_token", and it registers handlers that pass on two things to subscribers on the main
 * thread: messages for the current ChatRoomId, and closes caused by an error. ConnectAsync,
 * OnConnectedAsync and SendMessageAsync all go through StartAsync, which shares one start task.
 * OnConnectedAsync then joins a room using the properties set beforehand. DisconnectAsync stops
 * the connection and clears the start task.
 */
using System;
using System.Threading.Tasks;
using FenleRen.Models;
using Microsoft.AspNetCore.SignalR.Client;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.Services
{
    public class MessageEventArgs : EventArgs
    {
        public MessageModel Message { get; private set; }

        public MessageEventArgs(MessageModel message)
        {
            Message = message;
        }
    }

    public class ChatService
    {
        HubConnection hubConnection;
        Task startTask;

        public Guid UserId { get; set; }
        public Guid ChatRoomId { get; set; }
        public Guid EventId { get; set; }
        public string typeChat { get; set; }
        public Guid TempPreMatched_InterestId { get; set; }
        public Guid TempPreMatched_OtherEntityId { get; set; }
        public string TempPreMatched_UserType { get; set; }
        public string TempPreMatched_InvitedUserType { get; set; }

        public event EventHandler<MessageEventArgs> OnReceivedMessage;
        public event EventHandler<MessageEventArgs> OnConnectionClosed;

        public void Init()
        {
            hubConnection = new HubConnectionBuilder()
                .WithUrl(AppSettings.ApiUrl + "chathub", options =>
                {
                    // The provider is a delegate, so the token is read from Preferences each time
                    // the connection asks for it, not once at Init.
                    options.AccessTokenProvider = () => Task.FromResult(Preferences.Get("access_token", string.Empty));
                })
                .Build();

            hubConnection.On<MessageModel>("ReceiveMessage", message =>
            {
                // Messages for other rooms are dropped, so ChatRoomId must be set before messages
                // arrive.
                if (message.chatRoomId != ChatRoomId)
                    return;

                // new Uri needs an absolute address here; a relative or malformed senderPic throws
                // a UriFormatException inside the handler.
                if (!string.IsNullOrEmpty(message.senderPic))
                    message.senderPicSource = ImageSource.FromUri(new Uri(message.senderPic));

                Device.BeginInvokeOnMainThread(() => OnReceivedMessage?.Invoke(this, new MessageEventArgs(message)));
            });

            // A null error means the connection was stopped through StopAsync, as DisconnectAsync
            // does, so subscribers hear only of a connection lost to an error.
            hubConnection.Closed += error =>
            {
                if (error != null)
                {
                    Device.BeginInvokeOnMainThread(() => OnConnectionClosed?.Invoke(this, new MessageEventArgs(new MessageModel
                    {
                        messageContent = "Connection lost. Please open the chat again.",
                        MessageDateTime = DateTime.UtcNow
                    })));
                }
                return Task.CompletedTask;
            };
        }

        Task StartAsync()
        {
            // A new start is made when there is none, when the last one failed or was canceled, or
            // when it finished but the connection has since dropped. Otherwise every caller awaits
            // the same task, so two sends made while connecting start the connection only once.
            if (startTask == null || startTask.IsFaulted || startTask.IsCanceled
                || (startTask.IsCompleted && hubConnection.State == HubConnectionState.Disconnected))
            {
                startTask = hubConnection.StartAsync();
            }
            return startTask;
        }

        public async Task ConnectAsync()
        {
            await StartAsync();
        }

        public async Task DisconnectAsync()
        {
            await hubConnection.StopAsync();
            // Cleared so that the next StartAsync begins a new start instead of returning the
            // finished one.
            startTask = null;
        }

        public async Task OnConnectedAsync()
        {
            await StartAsync();

            // The hub receives these arguments by position, and null strings are sent as empty
            // strings.
            await hubConnection.InvokeCoreAsync("JoinChatRoom", new object[]
            {
                UserId, ChatRoomId, typeChat ?? string.Empty, EventId,
                TempPreMatched_InterestId, TempPreMatched_OtherEntityId,
                TempPreMatched_UserType ?? string.Empty, TempPreMatched_InvitedUserType ?? string.Empty
            });
        }

        public async Task SendMessageAsync(Guid id, Guid senderId, string senderName, string senderPic, Guid chatRoomId,
                                           string messageContent, bool isOwnerMessage, Guid eventId, DateTime messageDateTime)
        {
            await StartAsync();

            await hubConnection.InvokeCoreAsync("SendMessage", new object[]
            {
                id, senderId, senderName, senderPic, chatRoomId, messageContent, isOwnerMessage, eventId, messageDateTime
            });
        }
    }
}

// Stand-in for the FenleRen backend (chat hub, /chathub): the SignalR hub of src/Services/ChatService.cs. The Bearer
// token comes in the Authorization header or the access_token query string. JoinChatRoom puts the connection in the
// room; SendMessage stores the message (GetAllMessage returns it) and sends "ReceiveMessage" to the whole room,
// the sender included.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace FenleRen.Server
{
    [Authorize]
    public class ChatHub : Hub
    {
        readonly Store store;

        public ChatHub(Store store)
        {
            this.store = store;
        }

        Guid Caller => Guid.Parse(Context.UserIdentifier);

        // A friendship's room takes only the two friends; a group's room takes whoever the app sends there.
        public async Task JoinChatRoom(Guid userId, Guid chatRoomId, string typeChat, Guid eventId, Guid tempPreMatchedInterestId,
            Guid tempPreMatchedOtherEntityId, string tempPreMatchedUserType, string tempPreMatchedInvitedUserType)
        {
            if (userId != Caller) throw new HubException("You can only join as yourself.");
            if (chatRoomId == Guid.Empty) throw new HubException("No chat room.");
            lock (store.Gate)
            {
                var friendRoom = typeChat == Store.FriendChatRoom || store.Friendships.Exists(f => f.Id == chatRoomId);
                if (friendRoom && !store.MayChatIn(userId, chatRoomId)) throw new HubException("You are not friends with this user.");
                var room = store.EnsureChatRoom(chatRoomId, friendRoom ? Store.FriendChatRoom : typeChat, eventId);
                if (!friendRoom) room.Members.Add(userId);
            }
            await Groups.AddToGroupAsync(Context.ConnectionId, chatRoomId.ToString());
        }

        public async Task SendMessage(Guid id, Guid senderId, string senderName, string senderPic, Guid chatRoomId,
            string messageContent, bool isOwnerMessage, Guid eventId, DateTime messageDateTime)
        {
            if (senderId != Caller) throw new HubException("You can only send as yourself.");
            if (string.IsNullOrWhiteSpace(messageContent)) throw new HubException("Empty message.");
            ChatMessageRecord message;
            lock (store.Gate)
            {
                if (!store.MayChatIn(senderId, chatRoomId)) throw new HubException("You are not in this chat room.");
                var room = store.EnsureChatRoom(chatRoomId, null, eventId);
                var user = store.FindUser(senderId);
                message = new ChatMessageRecord
                {
                    id = id == Guid.Empty || room.Messages.Exists(m => m.id == id) ? Guid.NewGuid() : id,
                    senderId = senderId,
                    senderName = user?.user_FirstName ?? senderName,
                    senderPic = string.IsNullOrEmpty(senderPic) ? user?.user_picURL : senderPic,
                    chatRoomId = chatRoomId,
                    messageContent = messageContent,
                    isOwnerMessage = isOwnerMessage,
                    EventId = eventId == Guid.Empty ? room.EventId : eventId,
                    MessageDateTime = DateTime.UtcNow,
                };
                room.Messages.Add(message);
            }
            await Clients.Group(chatRoomId.ToString()).SendAsync("ReceiveMessage", message);
        }
    }
}

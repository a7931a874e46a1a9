// Stand-in for the FenleRen backend (chat, api/message/... and the chat hub): chat rooms (a group's, a pre-matched
// group's, a friend group's or a friendship's, keyed by that id) with their members and messages, in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleRen.Server
{
    public partial class Store
    {
        public const string FriendChatRoom = "FriendChatRoom";
        public readonly Dictionary<Guid, ChatRoomRecord> ChatRooms = new Dictionary<Guid, ChatRoomRecord>();

        // Callers hold Gate. A friendship's room is the two friends' (while they are friends and neither blocked the
        // other); any other room is its members'.
        public bool MayChatIn(Guid userId, Guid roomId)
        {
            var friendship = Friendships.FirstOrDefault(f => f.Id == roomId);
            if (friendship != null)
                return friendship.Accepted && (friendship.InviteeId == userId || friendship.InvitedId == userId)
                    && !EitherBlocked(friendship.InviteeId, friendship.InvitedId);
            return ChatRooms.TryGetValue(roomId, out var room) && room.Members.Contains(userId);
        }

        public ChatRoomRecord EnsureChatRoom(Guid roomId, string type, Guid eventId)
        {
            if (!ChatRooms.TryGetValue(roomId, out var room))
            {
                room = new ChatRoomRecord { Id = roomId, Type = type, EventId = eventId };
                ChatRooms[roomId] = room;
            }
            if (string.IsNullOrEmpty(room.Type)) room.Type = type;
            if (room.EventId == Guid.Empty) room.EventId = eventId;
            return room;
        }
    }

    public class ChatRoomRecord
    {
        public Guid Id, EventId;
        public string Type;
        public readonly HashSet<Guid> Members = new HashSet<Guid>();
        public readonly List<ChatMessageRecord> Messages = new List<ChatMessageRecord>();
    }

    // Member names are those of the app's MessageModel.
    public class ChatMessageRecord
    {
        public Guid id { get; set; }
        public Guid senderId { get; set; }
        public string senderName { get; set; }
        public string senderPic { get; set; }
        public Guid chatRoomId { get; set; }
        public string messageContent { get; set; }
        public bool isOwnerMessage { get; set; }
        public Guid EventId { get; set; }
        public DateTime MessageDateTime { get; set; }
    }
}

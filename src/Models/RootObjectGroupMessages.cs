/*
 * Message shapes for chat: MessageModeldB is one message with sender, room, event and text, and
 * RootObjectGroupMessages wraps a list of a separate MessageModel type.
 */
using System;
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class MessageModeldB
    {
        public Guid id { get; set; }
        public Guid senderId { get; set; }
        public string senderName { get; set; }
        public string senderPic { get; set; }
        public Guid chatRoomId { get; set; }
        public string messageContent { get; set; }
        public bool isOwnerMessage { get; set; }
        public Guid EventId { get; set; }
        /// <summary>
        /// Kept as text, so any sorting or comparison needs parsing first.
        /// </summary>
        public string MessageDateTime { get; set; }

    }

    public class RootObjectGroupMessages
    {
        public List<MessageModel> allmessages { get; set; }
    }
}

/*
 * One chat message: sender, room, text and time. isOwnerMessage is a stored flag, separate from
 * ChatSender.IsOwn, which compares a sender id with the stored user id.
 */
using System;
using Xamarin.Forms;

namespace FenleRen.Models
{
    public class MessageModel
    {
        public Guid id { get; set; }
        public Guid senderId { get; set; }
        public string senderName { get; set; }
        public string senderPic { get; set; }
        public ImageSource senderPicSource { get; set; }
        public Guid chatRoomId { get; set; }
        public string messageContent { get; set; }
        public bool isOwnerMessage { get; set; }
        public Guid EventId { get; set; }
        public DateTime MessageDateTime { get; set; }
    }
}

// Stand-in for the FenleRen backend (chat, api/message/...): creating the chat rooms of groups, friend groups and
// pre-matched groups, the membership check (answered in the reason phrase, as the app reads it) and the stored
// messages of a room older than a date (the live side is ChatHub).
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    [Route("api/message")]
    public class ChatController : Controller
    {
        const int PageSize = 20;
        readonly Store store;

        public ChatController(Store store)
        {
            this.store = store;
        }

        // Creates the room if needed and puts the user in it: 201 Created.
        IActionResult Open(Guid userId, Guid roomId, string type, Guid eventId)
        {
            if (roomId == Guid.Empty || store.FindUser(userId) == null) return NotFound();
            lock (store.Gate)
                store.EnsureChatRoom(roomId, type, eventId).Members.Add(userId);
            return StatusCode(201);
        }

        [HttpPost("AddToPreMatchedPublicChatRoom/UserId={userId}&PreMatchedId={preMatchedId}")]
        public IActionResult AddToPreMatchedPublicChatRoom(Guid userId, Guid preMatchedId) =>
            Open(userId, preMatchedId, "PreMatchedGroupPublicChatRoom", Guid.Empty);

        [HttpPost("CreateOwnerFriendGroupChatRoom/userId={userId}&OwnerFriendGroupId={groupId}")]
        public IActionResult CreateOwnerFriendGroupChatRoom(Guid userId, Guid groupId) =>
            Open(userId, groupId, "OwnerFriendGroupChatRoom", Guid.Empty);

        [HttpPost("CreateFriendGroupPrivateChatRoom/userId={userId}&FriendGroupId={groupId}")]
        public IActionResult CreateFriendGroupPrivateChatRoom(Guid userId, Guid groupId) =>
            Open(userId, groupId, "FriendGroupPrivateChatRoom", Guid.Empty);

        [HttpPost("CreatePublicGroupChatRoom/userId={userId}&GroupId={groupId}&EventId={eventId}")]
        public IActionResult CreatePublicGroupChatRoom(Guid userId, Guid groupId, Guid eventId) =>
            Open(userId, groupId, "PublicGroupChatRoom", eventId);

        [HttpPost("CreatePrivateGroupChatRoom/userId={userId}&GroupId={groupId}&EventId={eventId}")]
        public IActionResult CreatePrivateGroupChatRoom(Guid userId, Guid groupId, Guid eventId) =>
            Open(userId, groupId, "PrivateGroupChatRoom", eventId);

        [HttpGet("CheckUserInChatRoom/userId={userId}&GroupId={groupId}")]
        public IActionResult CheckUserInChatRoom(Guid userId, Guid groupId)
        {
            string answer;
            lock (store.Gate)
                answer = !store.ChatRooms.ContainsKey(groupId) && !store.Friendships.Any(f => f.Id == groupId) ? "Room does not exist"
                    : store.MayChatIn(userId, groupId) ? "User in room" : "User not in room";
            HttpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase = answer;
            return Ok();
        }

        // The latest messages older than lastMessageDate ("s" format, UTC; " " sent as "_"), oldest first.
        [HttpGet("GetAllMessage/userId={userId}&chatRoomId={chatRoomId}&lastMessageDate={lastMessageDate}")]
        public IActionResult GetAllMessage(Guid userId, Guid chatRoomId, string lastMessageDate)
        {
            if (userId != User.UserId()) return Forbid();
            if (!DateTime.TryParse((lastMessageDate ?? "").Replace("_", " "), CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var before))
                return BadRequest();
            lock (store.Gate)
            {
                // a group's members read its room even before their page joined it through the hub
                if (!store.MayChatIn(userId, chatRoomId) && store.FindGroup(chatRoomId)?.Has(userId) != true) return Forbid();
                var messages = store.ChatRooms.TryGetValue(chatRoomId, out var room)
                    ? room.Messages.Where(m => m.MessageDateTime < before).OrderByDescending(m => m.MessageDateTime).Take(PageSize).Reverse().ToList()
                    : new System.Collections.Generic.List<ChatMessageRecord>();
                return Json(new { allmessages = messages });
            }
        }
    }
}

// Stand-in for the FenleRen backend (ratings, api/rating/...): after a public or private event, the people of the
// user's group (and the host) still to be rated, and recording the user's ratings (1 to 5, once per person and event).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    [Route("api/rating")]
    public class RatingsController : Controller
    {
        readonly Store store;
        public RatingsController(Store store) { this.store = store; }

        public class RatedUser
        {
            public Guid id { get; set; }
            public int Rating { get; set; }
        }

        public class RatingBody
        {
            public Guid eventId { get; set; }
            public string eventType { get; set; }
            public Guid userId { get; set; }
            public List<RatedUser> RatedUsers { get; set; }
        }

        [HttpGet("PublicEventRatingInvitation/userId={userId}")]
        public IActionResult PublicEventRatingInvitation(Guid userId) => Invitations(userId, true);

        [HttpGet("PrivateEventRatingInvitation/userId={userId}")]
        public IActionResult PrivateEventRatingInvitation(Guid userId) => Invitations(userId, false);

        IActionResult Invitations(Guid userId, bool isPublic)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                var list = store.ToRate(userId, isPublic).Select(x =>
                {
                    var u = store.Users.TryGetValue(x.ratedId, out var a) ? a : null;
                    return new
                    {
                        eventId = x.group.EventId,
                        eventName = isPublic ? store.PublicEvents[x.group.EventId].public_event_Name : store.PrivateEvents[x.group.EventId].private_event_Name,
                        eventType = isPublic ? "Public" : "Private",
                        groupmemberId = x.ratedId,
                        groupmemberName = u?.user_FirstName,
                        friendgroupId = x.group.Member(x.ratedId)?.FriendGroupId ?? Guid.Empty,
                        groupmemberPic = u?.user_picURL,
                        groupmemberRating = 0,
                    };
                }).ToList();
                return Json(new { list2 = list });
            }
        }

        [HttpPost("PublicEventRatingProcess")]
        public IActionResult PublicEventRatingProcess([FromBody] RatingBody b) => Rate(b, true);

        [HttpPost("PrivateEventRatingProcess")]
        public IActionResult PrivateEventRatingProcess([FromBody] RatingBody b) => Rate(b, false);

        // Every rated person must be one the user may still rate for that event; all or nothing.
        IActionResult Rate(RatingBody b, bool isPublic)
        {
            if (b == null || b.RatedUsers == null || b.RatedUsers.Count == 0) return BadRequest();
            if (b.userId != User.UserId()) return Forbid();
            if (b.RatedUsers.Any(r => r.Rating < 1 || r.Rating > 5) || b.RatedUsers.Select(r => r.id).Distinct().Count() != b.RatedUsers.Count)
                return BadRequest();
            lock (store.Gate)
            {
                var open = store.ToRate(b.userId, isPublic).Where(x => x.group.EventId == b.eventId).Select(x => x.ratedId).ToHashSet();
                if (b.RatedUsers.Any(r => !open.Contains(r.id))) return Conflict();
                foreach (var r in b.RatedUsers)
                    store.Ratings.Add(new RatingRecord { RaterId = b.userId, RatedId = r.id, EventId = b.eventId, EventType = isPublic ? "Public" : "Private", Value = r.Rating });
                return Ok();
            }
        }
    }
}

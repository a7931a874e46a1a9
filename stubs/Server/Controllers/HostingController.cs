// Stand-in for the FenleRen backend (hosting, api/private_event/... owner routes): the private events a user hosts
// (upcoming and past, in pages), their guests and interested users, editing details, guest preferences and co-host
// friends, handing the event to a co-host, deleting it, a co-host leaving it, and the host's matching attempt date.
// Parameters come in the path as the app builds them ("a=1&b=2"); bool results are plain text.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    [Route("api/private_event")]
    public class HostingController : Controller
    {
        public const int PageSize = 10;
        public static readonly TimeSpan MatchingPause = TimeSpan.FromHours(24);
        readonly Store store;
        public HostingController(Store store) { this.store = store; }

        public class NewOwnerBody
        {
            public Guid id { get; set; }
            public Guid oldownerid { get; set; }
            public Guid newownerid { get; set; }
            public string private_event_ownerfriends { get; set; }
        }

        IEnumerable<PrivateEventRecord> Hosted(Guid userId) => store.PrivateEvents.Values.Where(e => e.IsHostedBy(userId));

        // Upcoming hosted events from the date on, in date order, the page after event `eventId`.
        [HttpGet("GetAllOwnerEvents/userId={userId}&Date={date}&eventId={eventId}")]
        public IActionResult GetAllOwnerEvents(Guid userId, string date, Guid eventId)
        {
            if (userId != User.UserId()) return Forbid();
            var from = Store.ParseAppDate(date) ?? DateTime.Now;
            lock (store.Gate)
            {
                var all = Hosted(userId).Where(e => e.When >= DateTime.Now.Date).OrderBy(e => e.When).ThenBy(e => e.id).ToList();
                var after = eventId == Guid.Empty ? -1 : all.FindIndex(e => e.id == eventId);
                var page = all.Where((e, i) => i > after && (after >= 0 || e.When >= from.Date)).Take(PageSize).Select(e => e.ToJson()).ToList();
                return Json(new { ownerevents = page, itemcount = all.Count });
            }
        }

        // Past hosted events before the date, latest first, the page after event `eventId`.
        [HttpGet("GetPastOwnerEvents/userId={userId}&Date={date}&eventId={eventId}")]
        public IActionResult GetPastOwnerEvents(Guid userId, string date, Guid eventId)
        {
            if (userId != User.UserId()) return Forbid();
            var before = Store.ParseAppDate(date) ?? DateTime.Now;
            lock (store.Gate)
            {
                var all = Hosted(userId).Where(e => e.When < DateTime.Now.Date).OrderByDescending(e => e.When).ThenBy(e => e.id).ToList();
                var after = eventId == Guid.Empty ? -1 : all.FindIndex(e => e.id == eventId);
                var page = all.Where((e, i) => i > after && (after >= 0 || e.When < before)).Take(PageSize).Select(e => e.ToJson()).ToList();
                return Json(new { ownerevents = page, itemcount = all.Count });
            }
        }

        // The host's view of an event: the co-host friends, the host, the interested users and who is in a group.
        [HttpGet("GetOwnerEventGuests/userId={userId}&eventId={eventId}")]
        public IActionResult GetOwnerEventGuests(Guid userId, Guid eventId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateEvents.TryGetValue(eventId, out var e)) return NotFound();
                if (!e.IsHostedBy(userId)) return Forbid();
                var groups = store.PrivateGroups.Values.Where(g => g.EventId == eventId).ToList();
                var interested = store.PrivateInterestsIn(eventId).Where(i => store.Users.ContainsKey(i.user_id)).Select(i =>
                {
                    var u = store.Users[i.user_id];
                    return new
                    {
                        interest_id = i.id, person_id = u.id, person_name = u.user_FirstName, person_age = u.user_age,
                        person_gender = u.user_gender, person_pic = u.user_picURL, group_id = i.group_id, userType = i.user_type,
                        event_group_id = groups.FirstOrDefault(g => g.Has(u.id))?.id ?? Guid.Empty,
                    };
                }).ToList();
                return Json(new
                {
                    interested_people = interested,
                    invited_friends = e.InvitedFriends.Select(id => EventQuery.UserOf(store, id)).Where(u => u != null).ToList(),
                    groupMembersID = string.Join(",", groups.SelectMany(g => g.Members).Select(m => m.UserId).Distinct()),
                    owner_info = EventQuery.UserOf(store, e.ownerid),
                });
            }
        }

        [HttpPost("UpdateOwnerDetails/userId={userId}&eventId={eventId}")]
        public IActionResult UpdateOwnerDetails(Guid userId, Guid eventId, [FromBody] PrivateEventJson b)
        {
            return Edit(userId, eventId, b, e =>
            {
                if (string.IsNullOrWhiteSpace(b.private_event_Name) || Store.ParseAppDate(b.private_event_Day) == null) return false;
                e.private_event_Name = b.private_event_Name; e.private_event_startprice = b.private_event_startprice;
                e.private_event_Type = b.private_event_Type; e.private_event_StreetAddress = b.private_event_StreetAddress;
                e.private_event_City = b.private_event_City; e.private_event_State = b.private_event_State;
                e.private_event_Time = b.private_event_Time; e.private_event_Day = b.private_event_Day;
                e.private_event_picURL = b.private_event_picURL ?? e.private_event_picURL;
                e.private_event_Description = b.private_event_Description;
                e.When = Store.EventMoment(e.private_event_Day, e.private_event_Time);
                return true;
            });
        }

        [HttpPost("UpdateOwnerPref/userId={userId}&eventId={eventId}")]
        public IActionResult UpdateOwnerPref(Guid userId, Guid eventId, [FromBody] PrivateEventJson b)
        {
            return Edit(userId, eventId, b, e =>
            {
                if (b.private_event_agemin > b.private_event_agemax || b.private_event_sizemin > b.private_event_sizemax) return false;
                e.private_event_agemin = b.private_event_agemin; e.private_event_agemax = b.private_event_agemax;
                e.private_event_sizemin = b.private_event_sizemin; e.private_event_sizemax = b.private_event_sizemax;
                e.Genders = PrivateEventRecord.ParseGenders(b.private_event_gender);
                e.private_event_groupallowed = b.private_event_groupallowed;
                return true;
            });
        }

        // The co-host friends: each must be the host's friend (or already invited).
        [HttpPost("UpdateOwnerFriends/userId={userId}&eventId={eventId}")]
        public IActionResult UpdateOwnerFriends(Guid userId, Guid eventId, [FromBody] PrivateEventJson b)
        {
            return Edit(userId, eventId, b, e =>
            {
                var friends = PrivateEventRecord.ParseFriends(b.private_event_ownerfriends).Where(f => f != e.ownerid).ToList();
                if (friends.Any(f => !e.InvitedFriends.Contains(f) && !store.AreFriends(e.ownerid, f))) return false;
                e.InvitedFriends = friends;
                e.OwnerFriendGroupId = friends.Count == 0 ? Guid.Empty : b.OwnerFriendGroupId != Guid.Empty ? b.OwnerFriendGroupId
                    : e.OwnerFriendGroupId != Guid.Empty ? e.OwnerFriendGroupId : Guid.NewGuid();
                return true;
            });
        }

        IActionResult Edit(Guid userId, Guid eventId, PrivateEventJson b, Func<PrivateEventRecord, bool> apply)
        {
            if (userId != User.UserId()) return Forbid();
            if (b == null) return BadRequest();
            lock (store.Gate)
            {
                if (!store.PrivateEvents.TryGetValue(eventId, out var e)) return NotFound();
                if (!e.IsHostedBy(userId)) return Forbid();
                return apply(e) ? Ok() : BadRequest();
            }
        }

        // The host hands the event to one of its co-host friends and leaves it; the other friends stay invited.
        [HttpPost("UpdateOwnerName/userId={userId}&eventId={eventId}")]
        public IActionResult UpdateOwnerName(Guid userId, Guid eventId, [FromBody] NewOwnerBody b)
        {
            if (userId != User.UserId()) return Forbid();
            if (b == null) return BadRequest();
            lock (store.Gate)
            {
                if (!store.PrivateEvents.TryGetValue(eventId, out var e)) return NotFound();
                if (e.ownerid != userId) return Forbid();
                if (!e.InvitedFriends.Contains(b.newownerid)) return BadRequest();
                var rest = PrivateEventRecord.ParseFriends(b.private_event_ownerfriends)
                    .Where(f => f != b.newownerid && f != userId && e.InvitedFriends.Contains(f)).ToList();
                e.ownerid = b.newownerid;
                e.InvitedFriends = rest;
                if (rest.Count == 0) e.OwnerFriendGroupId = Guid.Empty;
                foreach (var g in store.PrivateGroups.Values.Where(g => g.EventId == eventId)) g.OwnerId = b.newownerid;
                return Ok();
            }
        }

        // The host deletes the event with its groups and the interests in it.
        [HttpDelete("DeleteOwnerEvent/userId={userId}&eventId={eventId}")]
        public IActionResult DeleteOwnerEvent(Guid userId, Guid eventId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateEvents.TryGetValue(eventId, out var e)) return NotFound();
                if (e.ownerid != userId) return Forbid();
                foreach (var g in store.PrivateGroups.Values.Where(g => g.EventId == eventId).ToList()) store.PrivateGroups.Remove(g.id);
                foreach (var i in store.PrivateInterestsIn(eventId)) store.PrivateInterests.Remove(i.id);
                store.PrivateEvents.Remove(eventId);
                return Ok();
            }
        }

        // A co-host friend leaves the event.
        [HttpPost("FriendLeaveEvent/userId={userId}&eventId={eventId}")]
        public IActionResult FriendLeaveEvent(Guid userId, Guid eventId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateEvents.TryGetValue(eventId, out var e)) return NotFound();
                if (!e.InvitedFriends.Remove(userId)) return BadRequest();
                if (e.InvitedFriends.Count == 0) e.OwnerFriendGroupId = Guid.Empty;
                return Ok();
            }
        }

        [HttpPost("UpdateMatchingAttemptDateOwner/userId={userId}&eventId={eventId}")]
        public IActionResult UpdateMatchingAttemptDateOwner(Guid userId, Guid eventId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateEvents.TryGetValue(eventId, out var e)) return NotFound();
                if (!e.IsHostedBy(userId)) return Forbid();
                e.LastOwnerMatchingAttempt = DateTime.UtcNow;
                return Ok();
            }
        }

        // "true" while the host's last matching attempt of the event is less than a day old.
        [HttpGet("CheckLastMatchDateOwner/userId={userId}&eventId={eventId}")]
        public IActionResult CheckLastMatchDateOwner(Guid userId, Guid eventId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateEvents.TryGetValue(eventId, out var e)) return NotFound();
                if (!e.IsHostedBy(userId)) return Forbid();
                var recent = e.LastOwnerMatchingAttempt is DateTime t && DateTime.UtcNow - t < MatchingPause;
                return Content(recent ? "true" : "false", "text/plain");
            }
        }
    }
}

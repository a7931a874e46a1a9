// Stand-in for the FenleRen backend (groups, api/public_group/... and api/private_group/...): the groups a user was
// matched into (public events) or a host matched guests into (private events), their members with flags, removing a
// flagged member, the vote to close a public group, leaving a group (keeping or deleting the interest) and the host
// deleting a group or members. Parameters come in the path as the app builds them ("a=1&b=2"); text results are plain.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    public class GroupCardJson
    {
        public Guid GroupID { get; set; }
        public int Groupsize { get; set; }
        public string Groupstatus { get; set; }
        public Guid FriendGroupId { get; set; }
        public Guid OwnerFriendGroupId { get; set; }
        public Guid EventId { get; set; }
        public string Eventname { get; set; }
        public string Eventday { get; set; }
        public string Eventtime { get; set; }
        public string Eventaddress { get; set; }
        public string Eventcity { get; set; }
        public string Eventstate { get; set; }
        public int Eventprice { get; set; }
        public string Eventtype { get; set; }
        public string Eventpic { get; set; }
        public string EventCategory { get; set; }
        public Guid interestId { get; set; }
    }

    public class GroupPageJson
    {
        public List<GroupCardJson> selectedevent { get; set; }
        public int itemcount { get; set; }
    }

    public class GroupMemberJson
    {
        public Guid memberId { get; set; }
        public Guid UserId { get; set; }
        public string memberName { get; set; }
        public int memberAge { get; set; }
        public string memberGender { get; set; }
        public string memberPic { get; set; }
        public Guid memberFriendGroupId { get; set; }
        public string memberFlagged { get; set; }
        public Guid GroupId { get; set; }
        public string GroupStatus { get; set; }
        public int VotedCloseGroup { get; set; }
        public int Flagged { get; set; }
    }

    public static class GroupViews
    {
        public const int PageSize = 10;

        // The user's groups in event order, the page after group `lastId` (Guid.Empty = the first page).
        public static GroupPageJson Page(Store store, IEnumerable<GroupRecord> groups, bool publicEvents, Guid userId, Guid lastId)
        {
            var cards = groups.Select(g => Card(store, g, publicEvents, userId)).Where(c => c != null)
                .OrderBy(c => Store.EventMoment(c.Eventday, c.Eventtime)).ThenBy(c => c.GroupID).ToList();
            var start = lastId == Guid.Empty ? 0 : cards.FindIndex(c => c.GroupID == lastId) + 1;
            return new GroupPageJson { selectedevent = cards.Skip(start).Take(PageSize).ToList(), itemcount = cards.Count };
        }

        static GroupCardJson Card(Store store, GroupRecord g, bool publicEvent, Guid userId)
        {
            var m = g.Member(userId);
            var c = new GroupCardJson
            {
                GroupID = g.id, Groupsize = g.Members.Count, Groupstatus = g.Status, EventId = g.EventId,
                FriendGroupId = m?.FriendGroupId ?? Guid.Empty, interestId = m?.InterestId ?? Guid.Empty,
                EventCategory = publicEvent ? "Public" : "Private",
            };
            if (publicEvent)
            {
                if (!store.PublicEvents.TryGetValue(g.EventId, out var e)) return null;
                (c.Eventname, c.Eventday, c.Eventtime, c.Eventaddress, c.Eventcity, c.Eventstate, c.Eventprice, c.Eventtype, c.Eventpic) =
                    (e.public_event_Name, e.public_event_Day, e.public_event_Time, e.public_event_StreetAddress, e.public_event_City,
                     e.public_event_State, e.public_event_startprice, e.public_event_Type, e.public_event_picURL);
            }
            else
            {
                if (!store.PrivateEvents.TryGetValue(g.EventId, out var e)) return null;
                (c.Eventname, c.Eventday, c.Eventtime, c.Eventaddress, c.Eventcity, c.Eventstate, c.Eventprice, c.Eventtype, c.Eventpic) =
                    (e.private_event_Name, e.private_event_Day, e.private_event_Time, e.private_event_StreetAddress, e.private_event_City,
                     e.private_event_State, e.private_event_startprice, e.private_event_Type, e.private_event_picURL);
                c.OwnerFriendGroupId = e.OwnerFriendGroupId;
            }
            return c;
        }

        public static GroupMemberJson Member(Store store, GroupRecord g, GroupMember m, Guid viewer)
        {
            var u = store.Users.TryGetValue(m.UserId, out var a) ? a : null;
            return new GroupMemberJson
            {
                memberId = m.UserId, UserId = m.UserId, memberName = u?.user_FirstName, memberAge = u?.user_age ?? 0,
                memberGender = u?.user_gender, memberPic = u?.user_picURL, memberFriendGroupId = m.FriendGroupId,
                memberFlagged = string.Join(",", m.FlaggedBy), GroupId = g.id, GroupStatus = g.Status,
                VotedCloseGroup = g.CloseVotes.Contains(m.UserId) ? 1 : 0, Flagged = m.FlaggedBy.Count,
            };
        }

        // Who leaves with the user: the user alone, or with the friends they came with (applyFriends "True").
        public static List<Guid> Leaving(GroupRecord g, Guid userId, string applyFriends)
        {
            var m = g.Member(userId);
            if (m == null) return new List<Guid>();
            if (!string.Equals(applyFriends, "True", StringComparison.OrdinalIgnoreCase) || m.FriendGroupId == Guid.Empty)
                return new List<Guid> { userId };
            return g.Members.Where(x => x.FriendGroupId == m.FriendGroupId).Select(x => x.UserId).ToList();
        }

        public static bool IsHost(Store store, GroupRecord g, Guid userId) =>
            g.OwnerId == userId || (store.PrivateEvents.TryGetValue(g.EventId, out var e) && (e.ownerid == userId || e.InvitedFriends.Contains(userId)));
    }

    [Route("api/public_group")]
    public class PublicGroupController : Controller
    {
        readonly Store store;
        public PublicGroupController(Store store) { this.store = store; }

        [HttpGet("GetAllPublicGroupsChunks/userId={userId}&lastId={lastId}")]
        public IActionResult GetAllPublicGroupsChunks(Guid userId, Guid lastId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
                return Json(GroupViews.Page(store, store.PublicGroupsOf(userId), true, userId, lastId));
        }

        [HttpGet("GetPublicGroupMembers/userId={userId}&groupId={groupId}")]
        public IActionResult GetPublicGroupMembers(Guid userId, Guid groupId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PublicGroups.TryGetValue(groupId, out var g)) return NotFound();
                if (!g.Has(userId)) return Forbid();
                return Json(new { groupmembers = g.Members.Select(m => GroupViews.Member(store, g, m, userId)).ToList() });
            }
        }

        // A member who came with friends leaves with them.
        static List<GroupMember> WithFriends(GroupRecord g, GroupMember m) =>
            m.FriendGroupId == Guid.Empty ? new List<GroupMember> { m } : g.Members.Where(x => x.FriendGroupId == m.FriendGroupId).ToList();

        // The one rule of flagging and removing: most of the other members flagged them (the caller's flag counted).
        static bool MostFlagged(GroupRecord g, List<GroupMember> friends, Guid caller) =>
            friends.SelectMany(x => x.FlaggedBy).Append(caller).Distinct().Count() * 2 > g.Members.Count - friends.Count;

        // A member flags another: removed (with their friends) once most of the other members flagged them.
        [HttpPost("FlagPublicGroupMember/userId={userId}&groupId={groupId}&memberId={memberId}")]
        public IActionResult FlagPublicGroupMember(Guid userId, Guid groupId, Guid memberId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PublicGroups.TryGetValue(groupId, out var g)) return NotFound();
                var m = g.Member(memberId);
                if (!g.Has(userId) || m == null || memberId == userId) return BadRequest();
                if (!m.FlaggedBy.Add(userId)) return Content("user already flagged", "text/plain");
                var friends = WithFriends(g, m);
                if (MostFlagged(g, friends, userId))
                {
                    store.RemoveFromGroup(g, friends.Select(x => x.UserId).ToList(), deleteInterest: false, flagged: true);
                    return Content("flagged and deleted", "text/plain");
                }
                return Content("flagged but not deleted", "text/plain");
            }
        }

        // The app removes a member itself when its own count says the flags are enough; the server checks it too.
        [HttpPost("DeletePublicGroupMember/memberId={memberId}&groupId={groupId}")]
        public IActionResult DeletePublicGroupMember(Guid memberId, Guid groupId)
        {
            var caller = User.UserId();
            lock (store.Gate)
            {
                if (!store.PublicGroups.TryGetValue(groupId, out var g)) return NotFound();
                var m = g.Member(memberId);
                if (m == null && g.Removed.Contains(memberId) && g.Has(caller)) return Ok();   // already removed with their friends
                if (!g.Has(caller) || m == null || memberId == caller) return BadRequest();
                // a member who came with friends leaves with them (the app calls this once per friend)
                var friends = WithFriends(g, m);
                if (friends.Any(x => x.UserId == caller)) return BadRequest();
                if (!MostFlagged(g, friends, caller)) return StatusCode(403);
                store.RemoveFromGroup(g, friends.Select(x => x.UserId).ToList(), deleteInterest: false, flagged: true);
                return Ok();
            }
        }

        [HttpPost("VoteClosePublicGroup/userId={userId}&groupId={groupId}")]
        public IActionResult VoteClosePublicGroup(Guid userId, Guid groupId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PublicGroups.TryGetValue(groupId, out var g)) return NotFound();
                if (!g.Has(userId)) return Forbid();
                if (!g.CloseVotes.Add(userId)) return Content("Already Voted", "text/plain");
                if (g.Members.All(m => g.CloseVotes.Contains(m.UserId)))
                {
                    g.ClosedByVote = true;
                    g.Status = g.Status != null && g.Status.Contains("Extended") ? Store.GroupExtendedComplete : Store.GroupComplete;
                    return Content("Group Closed", "text/plain");
                }
                return Content("Vote Recorded", "text/plain");
            }
        }

        // Leave the group and keep the interest in the event (it may be matched again).
        [HttpPost("RemoveMemberGroupOnly/userId={userId}&groupId={groupId}&applyFriends={applyFriends}")]
        public IActionResult RemoveMemberGroupOnly(Guid userId, Guid groupId, string applyFriends) => Leave(userId, groupId, applyFriends, false);

        // Leave the group and delete the interest in the event.
        [HttpPost("RemoveMemberGroupInt/userId={userId}&groupId={groupId}&applyFriends={applyFriends}")]
        public IActionResult RemoveMemberGroupInt(Guid userId, Guid groupId, string applyFriends) => Leave(userId, groupId, applyFriends, true);

        IActionResult Leave(Guid userId, Guid groupId, string applyFriends, bool deleteInterest)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PublicGroups.TryGetValue(groupId, out var g)) return NotFound();
                if (!g.Has(userId)) return Forbid();
                store.RemoveFromGroup(g, GroupViews.Leaving(g, userId, applyFriends), deleteInterest, flagged: false);
                return Ok();
            }
        }
    }

    [Route("api/private_group")]
    public class PrivateGroupController : Controller
    {
        readonly Store store;
        public PrivateGroupController(Store store) { this.store = store; }

        // The private groups the user was matched into as a guest.
        [HttpGet("GetAllPrivateGroupsChunks/userId={userId}&lastId={lastId}")]
        public IActionResult GetAllPrivateGroupsChunks(Guid userId, Guid lastId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
                return Json(GroupViews.Page(store, store.PrivateGroupsOf(userId), false, userId, lastId));
        }

        // The groups of the private events the user hosts (as host or invited co-host friend).
        [HttpGet("GetAllOwnerGroupsChunks/userId={userId}&lastId={lastId}")]
        public IActionResult GetAllOwnerGroupsChunks(Guid userId, Guid lastId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
                return Json(GroupViews.Page(store, store.PrivateGroups.Values.Where(g => GroupViews.IsHost(store, g, userId)), false, userId, lastId));
        }

        [HttpGet("GetPrivateGroupMembers/userId={userId}&eventId={eventId}&groupId={groupId}")]
        public IActionResult GetPrivateGroupMembers(Guid userId, Guid eventId, Guid groupId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateGroups.TryGetValue(groupId, out var g) || g.EventId != eventId) return NotFound();
                var host = GroupViews.IsHost(store, g, userId);
                if (!host && !g.Has(userId)) return Forbid();
                // The host sees who flagged whom: "memberId:flagger,flagger;memberId:flagger".
                var flagged = host ? string.Join(";", g.Members.Where(m => m.FlaggedBy.Count > 0)
                    .Select(m => m.UserId + ":" + string.Join(",", m.FlaggedBy))) : "";
                return Json(new
                {
                    groupmembers = g.Members.Select(m => GroupViews.Member(store, g, m, userId)).ToList(),
                    memberFlagged = flagged,
                });
            }
        }

        // The host's invited co-host friends of the group's event.
        [HttpGet("GetPrivateGroupFriends/userId={userId}&eventId={eventId}&groupId={groupId}")]
        public IActionResult GetPrivateGroupFriends(Guid userId, Guid eventId, Guid groupId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateGroups.TryGetValue(groupId, out var g) || g.EventId != eventId) return NotFound();
                if (!store.PrivateEvents.TryGetValue(eventId, out var e)) return NotFound();
                if (!GroupViews.IsHost(store, g, userId) && !g.Has(userId)) return Forbid();
                var friends = e.InvitedFriends.Where(store.Users.ContainsKey).Select(id => store.Users[id])
                    .Select(u => new { friendId = u.id, friendName = u.user_FirstName, friendPic = u.user_picURL }).ToList();
                return Json(new { ownerFriendsInfo = friends });
            }
        }

        // A guest flags another guest; the host sees the flags and decides.
        [HttpPost("FlagPrivateGroupMember/userId={userId}&memberId={memberId}&groupId={groupId}")]
        public IActionResult FlagPrivateGroupMember(Guid userId, Guid memberId, Guid groupId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateGroups.TryGetValue(groupId, out var g)) return NotFound();
                var m = g.Member(memberId);
                if ((!g.Has(userId) && !GroupViews.IsHost(store, g, userId)) || m == null || memberId == userId) return BadRequest();
                return Content(m.FlaggedBy.Add(userId) ? "flagged" : "user already flagged", "text/plain");
            }
        }

        // The host removes one or more guests (comma list).
        [HttpPost("DeletePrivateGroupMember/ownerId={ownerId}&groupId={groupId}&memberIds={memberIds}")]
        public IActionResult DeletePrivateGroupMember(Guid ownerId, Guid groupId, string memberIds)
        {
            if (ownerId != User.UserId()) return Forbid();
            var ids = (memberIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(s => Guid.TryParse(s.Trim(), out var id) ? id : Guid.Empty).ToList();
            lock (store.Gate)
            {
                if (!store.PrivateGroups.TryGetValue(groupId, out var g)) return NotFound();
                if (!GroupViews.IsHost(store, g, ownerId)) return Forbid();
                if (ids.Count == 0 || ids.Any(id => !g.Has(id))) return BadRequest();
                store.RemoveFromGroup(g, ids, deleteInterest: false, flagged: true);
                return Content("user deleted", "text/plain");
            }
        }

        // A guest leaves the group; their interest in the event is deleted.
        [HttpPost("RemoveMemberGroupInt/userId={userId}&groupId={groupId}&applyFriends={applyFriends}")]
        public IActionResult RemoveMemberGroupInt(Guid userId, Guid groupId, string applyFriends)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateGroups.TryGetValue(groupId, out var g)) return NotFound();
                if (!g.Has(userId)) return Forbid();
                store.RemoveFromGroup(g, GroupViews.Leaving(g, userId, applyFriends), deleteInterest: true, flagged: false);
                return Ok();
            }
        }

        // The host deletes the whole group; its guests' interests stay (they may be matched again).
        [HttpPost("DeletePrivateGroup/userId={userId}&groupId={groupId}")]
        public IActionResult DeletePrivateGroup(Guid userId, Guid groupId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateGroups.TryGetValue(groupId, out var g)) return NotFound();
                if (!GroupViews.IsHost(store, g, userId)) return Forbid();
                store.RemoveFromGroup(g, g.Members.Select(m => m.UserId).ToList(), deleteInterest: false, flagged: false);
                store.PrivateGroups.Remove(groupId);
                return Ok();
            }
        }
    }
}

// Stand-in for the FenleRen backend (interests, api/interest_publicevent/... and api/interest_privateevent/...): say
// you're interested in a public or private event (preferences, friends coming along), my interests (active, paused,
// past; details), pause/restart, delete, the preference and friend updates, the interested users and groups of an
// event and the pre-match invitations between them. Matching itself is in MatchingController.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    public class InterestBase : Controller
    {
        protected const string AlreadyInterested = "You already signaled your interest for this event";
        protected const int PageSize = 10, UsersPageSize = 6, GroupsPageSize = 5;
        protected readonly Store store;

        public InterestBase(Store store)
        {
            this.store = store;
        }

        protected IActionResult Text(string text, int status = 200) => new ContentResult { Content = text, ContentType = "text/plain", StatusCode = status };
        protected IActionResult Bool(bool b) => Text(b ? "true" : "false");

        protected static List<Guid> Ids(string text) => PrivateEventRecord.ParseFriends(text);

        // Call under Gate: the interested-user card of a user.
        protected object IntUser(Guid id)
        {
            var u = store.Users.TryGetValue(id, out var a) ? a : null;
            return new { id, user_FirstName = u?.user_FirstName, user_age = u?.user_age ?? 0, user_gender = u?.user_gender, user_picURL = u?.user_picURL };
        }

        protected object FriendInfo(Guid id)
        {
            var u = store.Users.TryGetValue(id, out var a) ? a : null;
            return new { friendid = id, friendname = u?.user_FirstName, friendpic = u?.user_picURL };
        }

        // Call under Gate: a page of the users interested in an event (not the caller), after lastUserId.
        protected (List<object> listInterested, int itemcount) InterestedPage(Guid caller, Guid eventId, Guid lastUserId)
        {
            var all = store.InterestedUsers(eventId).Where(u => u != caller).ToList();
            var start = lastUserId == Guid.Empty ? 0 : all.IndexOf(lastUserId) + 1;
            return (all.Skip(start).Take(UsersPageSize).Select(IntUser).ToList(), all.Count);
        }

        // Pages of a user's interests ordered by event time (past: newest first), after the item of event lastId.
        protected static List<T> Page<T>(List<(T item, Guid eventId)> ordered, Guid lastId)
        {
            var start = lastId == Guid.Empty ? 0 : ordered.FindIndex(x => x.eventId == lastId) + 1;
            return ordered.Skip(start).Take(PageSize).Select(x => x.item).ToList();
        }

        protected static DateTime Cutoff(string date, Guid lastId) =>
            lastId == Guid.Empty ? (Store.ParseAppDate(date) ?? DateTime.Now) : DateTime.Now;
    }

    [Route("api/interest_publicevent")]
    public class InterestsController : InterestBase
    {
        public InterestsController(Store store) : base(store) { }

        public class NotifBody : PublicInterestRecord
        {
            public Guid senderId { get; set; }
        }

        public class PrefBody
        {
            public Guid user_id { get; set; }
            public Guid public_event_id { get; set; }
            public int age_min { get; set; }
            public int age_max { get; set; }
            public int group_min { get; set; }
            public int group_max { get; set; }
            public string gender { get; set; }
        }

        public class FriendsBody
        {
            public Guid user_id { get; set; }
            public Guid public_event_id { get; set; }
            public string Friends_id { get; set; }
            public Guid FriendGroupId { get; set; }
            public string UserType { get; set; }
            public int NbFriends { get; set; }
        }

        // Call under Gate: stores an interest of b.user_id; null when that user already has one in the event.
        IActionResult Create(PublicInterestRecord b)
        {
            if (b == null || b.user_id == Guid.Empty || !store.Users.ContainsKey(b.user_id)) return BadRequest();
            if (!store.PublicEvents.TryGetValue(b.public_event_id, out var ev)) return NotFound();
            if (store.PublicInterestOf(b.user_id, b.public_event_id) != null) return Text(AlreadyInterested, 409);
            if (b.age_min > 0 && b.age_max > 0 && b.age_min > b.age_max || b.group_min > 0 && b.group_max > 0 && b.group_min > b.group_max)
                return BadRequest();
            var i = new PublicInterestRecord
            {
                id = Guid.NewGuid(), user_id = b.user_id, public_event_id = ev.id, FriendGroupId = b.FriendGroupId, PreMatched_Id = b.PreMatched_Id,
                NbFriends = b.NbFriends, Friends_id = b.Friends_id, UserType = b.UserType ?? "user", gender = b.gender,
                age_min = b.age_min, age_max = b.age_max, group_min = b.group_min, group_max = b.group_max, interest_date = b.interest_date,
                MatchingStatus = Store.Unmatched, EventCategory = "Public", PendingInvit_Received = b.PendingInvit_Received ?? "",
                PendingInvit_Sent = b.PendingInvit_Sent ?? "", PendingInvit_TempChat = b.PendingInvit_TempChat ?? "", permFlaggedId = b.permFlaggedId ?? "",
                AllowPreMatch = b.AllowPreMatch,
            };
            store.PublicInterests[i.id] = i;
            return Text(i.id.ToString());
        }

        [HttpPost("createinterestpublic")]
        public IActionResult CreateInterestPublic([FromBody] PublicInterestRecord b)
        {
            lock (store.Gate)
            {
                // the caller's own interest, or that of a friend they bring along
                if (b != null && b.user_id != User.UserId() && !store.AreFriends(User.UserId(), b.user_id)) return Forbid();
                return Create(b);
            }
        }

        // A friend's interest posted by the user who brings them along (same friend group and preferences).
        [HttpPost("createinterestpublicnotif")]
        public IActionResult CreateInterestPublicNotif([FromBody] NotifBody b)
        {
            if (b != null && b.senderId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (b != null && b.FriendGroupId != Guid.Empty && !store.PublicInterests.Values.Any(i => i.user_id == b.senderId && i.FriendGroupId == b.FriendGroupId))
                    return Forbid();
                return Create(b);
            }
        }

        [HttpGet("CheckPublicInterest/userId={userId}&eventId={eventId}")]
        public IActionResult CheckPublicInterest(Guid userId, Guid eventId)
        {
            lock (store.Gate) return Bool(store.PublicInterestOf(userId, eventId) != null);
        }

        IActionResult List(Guid userId, string date, Guid lastId, bool paused, bool past)
        {
            if (userId != User.UserId()) return Forbid();
            var cutoff = Cutoff(date, lastId);
            lock (store.Gate)
            {
                var rows = store.PublicInterests.Values.Where(i => i.user_id == userId && (past || i.Paused == paused))
                    .Select(i => (i, ev: store.PublicEvents.TryGetValue(i.public_event_id, out var e) ? e : null))
                    .Where(x => x.ev != null && (past ? x.ev.When < cutoff : x.ev.When >= cutoff));
                rows = past ? rows.OrderByDescending(x => x.ev.When).ThenBy(x => x.ev.id) : rows.OrderBy(x => x.ev.When).ThenBy(x => x.ev.id);
                var ordered = rows.Select(x => ((object)new
                {
                    Id = x.i.id, Eventid = x.ev.id, EventType = x.ev.public_event_Type, EventName = x.ev.public_event_Name, EventPic = x.ev.public_event_picURL,
                    x.i.interest_date, x.i.MatchingStatus, x.i.EventCategory, EventDate = x.ev.public_event_Day, EventTime = x.ev.public_event_Time,
                    EventCity = x.ev.public_event_City, EventState = x.ev.public_event_State,
                }, x.ev.id)).ToList();
                return Json(new { interests = Page(ordered, lastId), itemcount = ordered.Count });
            }
        }

        [HttpGet("getpublicinterests/userId={userId}&Date={date}&eventId={eventId}")]
        public IActionResult GetPublicInterests(Guid userId, string date, Guid eventId) => List(userId, date, eventId, false, false);

        [HttpGet("GetPausedPublicInterests/userId={userId}&Date={date}&eventId={eventId}")]
        public IActionResult GetPausedPublicInterests(Guid userId, string date, Guid eventId) => List(userId, date, eventId, true, false);

        [HttpGet("GetPastPublicInterests/userId={userId}&Date={date}&eventId={eventId}")]
        public IActionResult GetPastPublicInterests(Guid userId, string date, Guid eventId) => List(userId, date, eventId, false, true);

        [HttpGet("GetPublicInterestDetail/userId={userId}&interestId={interestId}")]
        public IActionResult GetPublicInterestDetail(Guid userId, Guid interestId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PublicInterests.TryGetValue(interestId, out var i) || i.user_id != userId) return NotFound();
                if (!store.PublicEvents.TryGetValue(i.public_event_id, out var ev)) return NotFound();
                i.EnoughFriendGroupCredit = Matching.EntityInterests(store, i).All(x => Matching.HasCredit(store, x)) ? 1 : 0;
                var prematched = i.PreMatched_Id == Guid.Empty ? null
                    : store.PublicInterestsIn(ev.id).Where(x => x.PreMatched_Id == i.PreMatched_Id && x.user_id != userId).Select(x => FriendInfo(x.user_id)).ToList();
                var page = InterestedPage(userId, ev.id, Guid.Empty);
                return Json(new
                {
                    SelectedPublicInterest = i,
                    SelectedPublicEvent = ev.ToJson(),
                    invitedFriends = Ids(i.Friends_id).Where(f => f != userId).Select(FriendInfo).ToList(),
                    PreMatchedUsers = prematched,
                    page.listInterested,
                    page.itemcount,
                });
            }
        }

        // Removes interests (and their place in a group of the event, which is then no longer complete).
        void Remove(IEnumerable<PublicInterestRecord> interests)
        {
            foreach (var i in interests.ToList())
            {
                store.PublicInterests.Remove(i.id);
                foreach (var g in store.PublicGroups.Values.Where(g => g.EventId == i.public_event_id && g.Has(i.user_id)))
                {
                    g.Members.RemoveAll(m => m.UserId == i.user_id);
                    g.Status = Matching.Status(g.Members.Count >= g.Size, g.Status.StartsWith("Extended"));
                }
            }
        }

        [HttpDelete("DeleteInterestPublic/interestId={interestId}")]
        public IActionResult DeleteInterestPublic(Guid interestId)
        {
            lock (store.Gate)
            {
                if (!store.PublicInterests.TryGetValue(interestId, out var i)) return NotFound();
                if (i.user_id != User.UserId()) return Forbid();
                Remove(new[] { i });
                return Ok();
            }
        }

        // Deletes the interests of a whole friend group (the caller must be in it).
        [HttpDelete("DeleteInterestPublicGroup/groupId={groupId}")]
        public IActionResult DeleteInterestPublicGroup(Guid groupId)
        {
            lock (store.Gate)
            {
                var all = store.PublicInterests.Values.Where(i => i.FriendGroupId == groupId).ToList();
                if (all.Count == 0) return NotFound();
                if (!all.Any(i => i.user_id == User.UserId())) return Forbid();
                Remove(all);
                return Ok();
            }
        }

        // Toggles paused/active; for a friend or pre-matched group, every interest of the group follows the caller's.
        IActionResult Toggle(Func<PublicInterestRecord, bool> of)
        {
            lock (store.Gate)
            {
                var all = store.PublicInterests.Values.Where(of).ToList();
                var mine = all.FirstOrDefault(i => i.user_id == User.UserId());
                if (all.Count == 0) return NotFound();
                if (mine == null) return Forbid();
                var paused = !mine.Paused;
                foreach (var i in all) i.Paused = paused;
                return Ok();
            }
        }

        [HttpPost("PauseStartInterestPublic/interestId={interestId}")]
        public IActionResult PauseStartInterestPublic(Guid interestId) => Toggle(i => i.id == interestId);

        [HttpPost("PauseStartInterestPublicFriends/friendGroupId={friendGroupId}")]
        public IActionResult PauseStartInterestPublicFriends(Guid friendGroupId) => Toggle(i => i.FriendGroupId == friendGroupId);

        [HttpPost("PauseStartInterestPublicPreMatched/preMatchedGroupId={preMatchedGroupId}")]
        public IActionResult PauseStartInterestPublicPreMatched(Guid preMatchedGroupId) => Toggle(i => i.PreMatched_Id == preMatchedGroupId);

        IActionResult UpdatePref(PrefBody b, bool preMatched)
        {
            if (b == null) return BadRequest();
            if (b.age_min > 0 && b.age_max > 0 && b.age_min > b.age_max || b.group_min > 0 && b.group_max > 0 && b.group_min > b.group_max) return BadRequest();
            lock (store.Gate)
            {
                // the caller's own preferences, or those of a friend (the app updates each one of a friend group)
                if (b.user_id != User.UserId() && !store.AreFriends(User.UserId(), b.user_id)) return Forbid();
                var mine = store.PublicInterestOf(b.user_id, b.public_event_id);
                if (mine == null) return NotFound();
                var all = preMatched && mine.PreMatched_Id != Guid.Empty
                    ? store.PublicInterestsIn(b.public_event_id).Where(i => i.PreMatched_Id == mine.PreMatched_Id).ToList() : new List<PublicInterestRecord> { mine };
                foreach (var i in all)
                {
                    i.age_min = b.age_min; i.age_max = b.age_max; i.group_min = b.group_min; i.group_max = b.group_max;
                    if (!string.IsNullOrEmpty(b.gender)) i.gender = b.gender;
                }
                return Ok();
            }
        }

        [HttpPost("UpdatePublicIntPref")]
        public IActionResult UpdatePublicIntPref([FromBody] PrefBody b) => UpdatePref(b, false);

        [HttpPost("UpdatePublicIntPrefPreMatched")]
        public IActionResult UpdatePublicIntPrefPreMatched([FromBody] PrefBody b) => UpdatePref(b, true);

        [HttpPost("UpdatePublicIntFriends")]
        public IActionResult UpdatePublicIntFriends([FromBody] FriendsBody b)
        {
            if (b == null) return BadRequest();
            lock (store.Gate)
            {
                var i = store.PublicInterestOf(b.user_id, b.public_event_id);
                if (i == null) return NotFound();
                if (b.user_id != User.UserId() && !Ids(i.Friends_id).Contains(User.UserId())) return Forbid();
                i.Friends_id = b.Friends_id; i.FriendGroupId = b.FriendGroupId; i.UserType = b.UserType ?? i.UserType; i.NbFriends = b.NbFriends;
                return Ok();
            }
        }

        [HttpGet("LoadMorePublicIntUsers/userId={userId}&eventId={eventId}&lastUserId={lastUserId}")]
        public IActionResult LoadMorePublicIntUsers(Guid userId, Guid eventId, Guid lastUserId)
        {
            lock (store.Gate)
            {
                var page = InterestedPage(userId, eventId, lastUserId);
                return Json(new { page.listInterested, page.itemcount });
            }
        }

        // The users and groups (friend groups, pre-matched groups) still unmatched in the event, but the caller's own.
        [HttpGet("LoadPublicIntUserGroups/userId={userId}&eventId={eventId}&lastGroupId={lastGroupId}")]
        public IActionResult LoadPublicIntUserGroups(Guid userId, Guid eventId, Guid lastGroupId)
        {
            lock (store.Gate)
            {
                var mine = store.PublicInterestOf(userId, eventId);
                var entities = store.PublicInterestsIn(eventId).Where(i => i.MatchingStatus != Store.Matched && !i.Paused)
                    .GroupBy(i => i.EntityId).Where(g => mine == null || g.Key != mine.EntityId).ToList();
                var start = lastGroupId == Guid.Empty ? 0 : entities.FindIndex(g => g.Key == lastGroupId) + 1;
                var page = entities.Skip(start).Take(GroupsPageSize).Select(g =>
                {
                    var users = g.Select(i => store.Users.TryGetValue(i.user_id, out var u) ? u : null).Where(u => u != null).ToList();
                    return new
                    {
                        entityId = g.Key,
                        UserType = g.First().EntityType.Replace('_', ' ').Replace("pre matched", "pre-matched"),
                        groupMember = users.ToDictionary(u => u.id, u => new List<string> { u.user_picURL, u.user_FirstName, u.user_gender, u.user_age.ToString() }),
                        groupSize = users.Count,
                        groupMinAge = users.Count == 0 ? 0 : users.Min(u => u.user_age),
                        groupMaxAge = users.Count == 0 ? 0 : users.Max(u => u.user_age),
                        AllowPreMatch = g.All(i => i.AllowPreMatch),
                    };
                }).ToList();
                return Json(new { listGroupUsers = page, useritemcount = entities.Count });
            }
        }

        // ---- pre-match: invitations between users/groups interested in the same event ----

        static string Add(string list, string item, char sep = ',')
        {
            var items = (list ?? "").Split(sep, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (!items.Contains(item)) items.Add(item);
            return string.Join(sep, items);
        }

        static string Drop(string list, Func<string, bool> which, char sep = ',') =>
            string.Join(sep, (list ?? "").Split(sep, StringSplitOptions.RemoveEmptyEntries).Where(x => !which(x)));

        List<PublicInterestRecord> Entity(Guid eventId, Guid entityId) =>
            store.PublicInterestsIn(eventId).Where(i => i.EntityId == entityId).ToList();

        bool CallerIn(List<PublicInterestRecord> entity) => entity.Any(i => i.user_id == User.UserId());

        [HttpPost("inviteprematch/EventId={eventId}&InviterId={inviterId}&InviterUserType={inviterType}&InvitedId={invitedId}&InvitedUserType={invitedType}")]
        public IActionResult InvitePreMatch(Guid eventId, Guid inviterId, string inviterType, Guid invitedId, string invitedType)
        {
            lock (store.Gate)
            {
                var inviter = Entity(eventId, inviterId);
                var invited = Entity(eventId, invitedId);
                if (inviter.Count == 0 || invited.Count == 0) return NotFound();
                if (!CallerIn(inviter)) return Forbid();
                if (inviter.Any(i => (i.PendingInvit_Sent ?? "").Contains(invitedId.ToString())) || inviter.Any(i => (i.PendingInvit_Received ?? "").Contains(invitedId.ToString())))
                    return StatusCode(403);
                if (!invited.All(i => i.AllowPreMatch) || invited.Any(i => Ids(i.permFlaggedId).Intersect(inviter.Select(x => x.user_id)).Any()))
                    return Conflict();
                foreach (var i in inviter) i.PendingInvit_Sent = Add(i.PendingInvit_Sent, invitedId.ToString());
                foreach (var i in invited) i.PendingInvit_Received = Add(i.PendingInvit_Received, inviterId.ToString());
                return Ok();
            }
        }

        // "true" when every member of the inviting entity can pay the matching credit the pre-match costs.
        [HttpPost("inviteprematchcheckcredits/EventId={eventId}&InviterId={inviterId}&InviterUserType={inviterType}")]
        public IActionResult InvitePreMatchCheckCredits(Guid eventId, Guid inviterId, string inviterType)
        {
            lock (store.Gate)
            {
                var inviter = Entity(eventId, inviterId);
                return Bool(inviter.Count > 0 && inviter.All(i => Matching.HasCredit(store, i)));
            }
        }

        // The invited entity (caller's) declines; Flag=False (the app's "Yes, flag them") also flags the inviters.
        [HttpPost("declineprematch/EventId={eventId}&InviterId={inviterId}&InviterUserType={inviterType}&InvitedId={invitedId}&InvitedUserType={invitedType}&Flag={flag}")]
        public IActionResult DeclinePreMatch(Guid eventId, Guid inviterId, string inviterType, Guid invitedId, string invitedType, bool flag)
        {
            lock (store.Gate)
            {
                var inviter = Entity(eventId, inviterId);
                var invited = Entity(eventId, invitedId);
                if (invited.Count == 0) return NotFound();
                if (!CallerIn(invited)) return Forbid();
                foreach (var i in inviter) i.PendingInvit_Sent = Drop(i.PendingInvit_Sent, x => x == invitedId.ToString());
                foreach (var i in invited)
                {
                    i.PendingInvit_Received = Drop(i.PendingInvit_Received, x => x == inviterId.ToString());
                    if (!flag)
                        foreach (var u in inviter.Select(x => x.user_id).Append(inviterId)) i.permFlaggedId = Add(i.permFlaggedId, u.ToString());
                }
                return Ok();
            }
        }

        IActionResult SetAllow(Guid eventId, Guid entityId, bool allow)
        {
            lock (store.Gate)
            {
                var entity = Entity(eventId, entityId);
                if (entity.Count == 0) return NotFound();
                if (!CallerIn(entity)) return Forbid();
                foreach (var i in entity) i.AllowPreMatch = allow;
                return Ok();
            }
        }

        [HttpPost("preventprematch/EventId={eventId}&EntityId={entityId}&UserType={userType}")]
        public IActionResult PreventPreMatch(Guid eventId, Guid entityId, string userType) => SetAllow(eventId, entityId, false);

        [HttpPost("allowprematch/EventId={eventId}&EntityId={entityId}&UserType={userType}")]
        public IActionResult AllowPreMatch(Guid eventId, Guid entityId, string userType) => SetAllow(eventId, entityId, true);

        // The caller (interest InterestId) accepts the invitation of InvitedBy: both entities become one pre-matched
        // group; the inviters pay their matching credit now (the invite says so), which matching won't take again.
        [HttpPost("createprematch/InterestId={interestId}&InvitedBy={invitedBy}")]
        public IActionResult CreatePreMatch(Guid interestId, Guid invitedBy)
        {
            lock (store.Gate)
            {
                if (!store.PublicInterests.TryGetValue(interestId, out var mine)) return NotFound();
                if (mine.user_id != User.UserId()) return Forbid();
                var accepter = Entity(mine.public_event_id, mine.EntityId);
                var inviter = Entity(mine.public_event_id, invitedBy);
                if (inviter.Count == 0 || inviter.Any(i => i.MatchingStatus == Store.Matched) || accepter.Any(i => i.MatchingStatus == Store.Matched)) return NotFound();
                if (!accepter.Any(i => (i.PendingInvit_Received ?? "").Contains(invitedBy.ToString()))) return Forbid();
                if (!inviter.All(i => Matching.HasCredit(store, i))) return StatusCode(402);
                var id = Guid.NewGuid();
                var oldIds = new[] { mine.EntityId.ToString(), invitedBy.ToString() };
                foreach (var i in inviter.Where(i => !i.CreditPaid))
                {
                    store.Users[i.user_id].Credits -= 1;
                    i.CreditPaid = true;
                }
                foreach (var i in accepter.Concat(inviter))
                {
                    i.PreMatched_Id = id;
                    i.UserType = "pre-matched group";
                    i.PendingInvit_Received = Drop(i.PendingInvit_Received, x => oldIds.Contains(x));
                    i.PendingInvit_Sent = Drop(i.PendingInvit_Sent, x => oldIds.Contains(x));
                    i.PendingInvit_TempChat = Drop(i.PendingInvit_TempChat, x => oldIds.Contains(x.Split(':')[0]), ';');
                }
                return Json(new { prematchedid = id });
            }
        }

        // The caller's entity leaves the pre-matched group; Flag=True also flags the others so they are never matched again.
        [HttpPost("deleteprematch/InterestId={interestId}&PreMatchedId={preMatchedId}&Flag={flag}")]
        public IActionResult DeletePreMatch(Guid interestId, Guid preMatchedId, bool flag)
        {
            lock (store.Gate)
            {
                if (!store.PublicInterests.TryGetValue(interestId, out var mine) || mine.PreMatched_Id != preMatchedId) return NotFound();
                if (mine.user_id != User.UserId()) return Forbid();
                var all = store.PublicInterestsIn(mine.public_event_id).Where(i => i.PreMatched_Id == preMatchedId).ToList();
                var leaving = all.Where(i => mine.FriendGroupId != Guid.Empty ? i.FriendGroupId == mine.FriendGroupId : i.id == mine.id).ToList();
                var staying = all.Except(leaving).ToList();
                foreach (var i in leaving)
                {
                    i.PreMatched_Id = Guid.Empty;
                    i.UserType = i.FriendGroupId != Guid.Empty ? "friend group" : "user";
                    if (flag) foreach (var o in staying) i.permFlaggedId = Add(i.permFlaggedId, o.user_id.ToString());
                }
                // one entity left alone is no longer a pre-matched group
                if (staying.Select(i => i.FriendGroupId == Guid.Empty ? i.user_id : i.FriendGroupId).Distinct().Count() < 2)
                    foreach (var i in staying)
                    {
                        i.PreMatched_Id = Guid.Empty;
                        i.UserType = i.FriendGroupId != Guid.Empty ? "friend group" : "user";
                    }
                return Ok();
            }
        }

        // A temp chat (before pre-matching) between two entities: each one's interests remember "otherEntity:chatId".
        [HttpPost("AddToTempChat/EventId={eventId}&TempChatId={tempChatId}&InviterId={inviterId}&InviterUserType={inviterType}&InvitedId={invitedId}&InvitedUserType={invitedType}")]
        public IActionResult AddToTempChat(Guid eventId, Guid tempChatId, Guid inviterId, string inviterType, Guid invitedId, string invitedType)
        {
            lock (store.Gate)
            {
                var inviter = Entity(eventId, inviterId);
                var invited = Entity(eventId, invitedId);
                if (inviter.Count == 0 || invited.Count == 0) return NotFound();
                if (!CallerIn(inviter)) return Forbid();
                if (inviter.Any(i => (i.PendingInvit_TempChat ?? "").Split(';').Any(x => x.StartsWith(invitedId + ":")))) return StatusCode(403);
                foreach (var i in inviter) i.PendingInvit_TempChat = Add(i.PendingInvit_TempChat, invitedId + ":" + tempChatId, ';');
                foreach (var i in invited) i.PendingInvit_TempChat = Add(i.PendingInvit_TempChat, inviterId + ":" + tempChatId, ';');
                return Ok();
            }
        }

        // A user became a friend group (or back): pending invitations and temp chats of the event follow the new entity id.
        [HttpPost("UpdatePastPreMatchInviteChat/oldEntityId={oldEntityId}&eventId={eventId}&newEntityId={newEntityId}")]
        public IActionResult UpdatePastPreMatchInviteChat(Guid oldEntityId, Guid eventId, Guid newEntityId)
        {
            string o = oldEntityId.ToString(), n = newEntityId.ToString();
            lock (store.Gate)
            {
                foreach (var i in store.PublicInterestsIn(eventId))
                {
                    i.PendingInvit_Received = i.PendingInvit_Received?.Replace(o, n);
                    i.PendingInvit_Sent = i.PendingInvit_Sent?.Replace(o, n);
                    i.PendingInvit_TempChat = i.PendingInvit_TempChat?.Replace(o, n);
                }
                return Ok();
            }
        }
    }

    [Route("api/interest_privateevent")]
    public class PrivateInterestsController : InterestBase
    {
        public PrivateInterestsController(Store store) : base(store) { }

        public class NotifBody : PrivateInterestRecord
        {
            public Guid senderId { get; set; }
        }

        // Call under Gate.
        IActionResult Create(PrivateInterestRecord b)
        {
            if (b == null || !store.Users.TryGetValue(b.user_id, out var user)) return BadRequest();
            if (!store.PrivateEvents.TryGetValue(b.private_event_id, out var ev)) return NotFound();
            if (ev.ownerid == b.user_id) return Forbid();
            if (store.PrivateInterestOf(b.user_id, ev.id) != null) return Text(AlreadyInterested, 409);
            var i = new PrivateInterestRecord
            {
                id = Guid.NewGuid(), user_id = b.user_id, private_event_id = ev.id, group_id = b.group_id, NbFriends = b.NbFriends,
                Friends_id = b.Friends_id, user_type = b.user_type ?? "user", interest_date = b.interest_date, MatchingStatus = Store.Unmatched,
                EventCategory = "Private",
            };
            store.PrivateInterests[i.id] = i;
            return Ok();
        }

        [HttpPost("createinterestprivate")]
        public IActionResult CreateInterestPrivate([FromBody] PrivateInterestRecord b)
        {
            if (b != null && b.user_id != User.UserId()) return Forbid();
            lock (store.Gate) return Create(b);
        }

        [HttpPost("createinterestprivatenotif")]
        public IActionResult CreateInterestPrivateNotif([FromBody] NotifBody b)
        {
            if (b != null && b.senderId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (b != null && b.group_id != Guid.Empty && !store.PrivateInterests.Values.Any(i => i.user_id == b.senderId && i.group_id == b.group_id))
                    return Forbid();
                return Create(b);
            }
        }

        [HttpGet("CheckPrivateInterest/userId={userId}&eventId={eventId}")]
        public IActionResult CheckPrivateInterest(Guid userId, Guid eventId)
        {
            lock (store.Gate) return Bool(store.PrivateInterestOf(userId, eventId) != null);
        }

        IActionResult List(Guid userId, string date, Guid lastId, bool past)
        {
            if (userId != User.UserId()) return Forbid();
            var cutoff = Cutoff(date, lastId);
            lock (store.Gate)
            {
                var rows = store.PrivateInterests.Values.Where(i => i.user_id == userId)
                    .Select(i => (i, ev: store.PrivateEvents.TryGetValue(i.private_event_id, out var e) ? e : null))
                    .Where(x => x.ev != null && (past ? x.ev.When < cutoff : x.ev.When >= cutoff));
                rows = past ? rows.OrderByDescending(x => x.ev.When).ThenBy(x => x.ev.id) : rows.OrderBy(x => x.ev.When).ThenBy(x => x.ev.id);
                var ordered = rows.Select(x => ((object)new
                {
                    Id = x.i.id, Eventid = x.ev.id, EventType = x.ev.private_event_Type, EventName = x.ev.private_event_Name, EventPic = x.ev.private_event_picURL,
                    x.i.interest_date, x.i.MatchingStatus, x.i.EventCategory, EventDate = x.ev.private_event_Day, EventTime = x.ev.private_event_Time,
                    EventCity = x.ev.private_event_City, EventState = x.ev.private_event_State,
                }, x.ev.id)).ToList();
                return Json(new { interests = Page(ordered, lastId), itemcount = ordered.Count });
            }
        }

        [HttpGet("GetAllPrivateInterests/userId={userId}&Date={date}&eventId={eventId}")]
        public IActionResult GetAllPrivateInterests(Guid userId, string date, Guid eventId) => List(userId, date, eventId, false);

        [HttpGet("GetPastPrivateInterests/userId={userId}&Date={date}&eventId={eventId}")]
        public IActionResult GetPastPrivateInterests(Guid userId, string date, Guid eventId) => List(userId, date, eventId, true);

        [HttpGet("GetPrivateInterestDetail/userId={userId}&interestId={interestId}")]
        public IActionResult GetPrivateInterestDetail(Guid userId, Guid interestId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateInterests.TryGetValue(interestId, out var i) || i.user_id != userId) return NotFound();
                if (!store.PrivateEvents.TryGetValue(i.private_event_id, out var ev)) return NotFound();
                i.EnoughFriendGroupCredit = store.PrivateInterestsIn(ev.id).Where(x => x.id == i.id || i.group_id != Guid.Empty && x.group_id == i.group_id)
                    .All(x => store.Users.TryGetValue(x.user_id, out var u) && u.Credits >= Matching.Cost) ? 1 : 0;
                var owner = store.Users.TryGetValue(ev.ownerid, out var o) ? o : null;
                return Json(new
                {
                    SelectedPrivateInterest = i,
                    SelectedPrivateEvent = ev.ToJson(),
                    OwnerInfo = new { id = ev.ownerid, user_FirstName = owner?.user_FirstName, user_picURL = owner?.user_picURL, Rating = 0 },
                    invitedFriends = Ids(i.Friends_id).Where(f => f != userId).Select(FriendInfo).ToList(),
                });
            }
        }

        [HttpDelete("DeleteInterestPrivate/interestId={interestId}")]
        public IActionResult DeleteInterestPrivate(Guid interestId)
        {
            lock (store.Gate)
            {
                if (!store.PrivateInterests.TryGetValue(interestId, out var i)) return NotFound();
                if (i.user_id != User.UserId()) return Forbid();
                store.PrivateInterests.Remove(i.id);
                foreach (var g in store.PrivateGroups.Values.Where(g => g.EventId == i.private_event_id && g.Has(i.user_id)))
                {
                    g.Members.RemoveAll(m => m.UserId == i.user_id);
                    g.Status = Matching.Status(g.Members.Count >= g.Size, false);
                }
                return Ok();
            }
        }

        [HttpGet("LoadMorePrivateIntUsers/userId={userId}&eventId={eventId}&lastUserId={lastUserId}")]
        public IActionResult LoadMorePrivateIntUsers(Guid userId, Guid eventId, Guid lastUserId)
        {
            lock (store.Gate)
            {
                var page = InterestedPage(userId, eventId, lastUserId);
                return Json(new { page.listInterested, page.itemcount });
            }
        }
    }
}

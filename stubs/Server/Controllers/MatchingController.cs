// Stand-in for the FenleRen backend (matching, api/interest_publicevent/PublicMatching... and
// api/interest_privateevent/PrivateMatching...): puts users interested in the same event into one group by their
// preferences. Public events: users (with the friends they bring, or their pre-matched group, as one unit) who fit each
// other's preferences (each one's gender in the other's gender list, each one's age in the other's age range, not
// flagged or blocked by the other, test users only with test users) form a group once it reaches the largest minimum size any of
// them asked for, and take more units up to the smallest maximum; a group already made for the event takes units that
// fit all its members, unless its members voted it closed. When nothing fits strictly, a looser pass widens the age ranges by LooseYears and the sizes to
// the widest range ("extended matched", an "Extended" group). Private events: the host matches the users interested in
// the event who fit the host's guest preferences (age, gender, friend groups allowed) into the event's one group, up to
// the event's maximum size, created once the minimum size is reached. Each matched user pays one matching credit
// (AppSettings texts: "debited 1 matching credit"); users without credits are not matched.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    public static class Matching
    {
        public const int Cost = 1;
        public const int LooseYears = 5;
        public static readonly TimeSpan HoldTime = TimeSpan.FromMinutes(5);

        public static string Status(bool complete, bool extended) =>
            extended ? (complete ? Store.GroupExtendedComplete : Store.GroupExtendedIncomplete) : (complete ? Store.GroupComplete : Store.GroupIncomplete);

        // Call under Gate: the interests that match together with this one (its pre-matched group, friend group, or itself).
        public static List<PublicInterestRecord> EntityInterests(Store store, PublicInterestRecord i) =>
            store.PublicInterestsIn(i.public_event_id).Where(x => x.EntityId == i.EntityId).ToList();

        public static bool HasCredit(Store store, PublicInterestRecord i) =>
            i.CreditPaid || store.Users.TryGetValue(i.user_id, out var u) && u.Credits >= Cost;

        static bool IsTest(UserAccount u) => string.Equals(u.role, "test", StringComparison.OrdinalIgnoreCase);

        static bool SameGender(string a, string b) =>
            string.Equals(a?.Trim().Replace('-', ' '), b?.Trim().Replace('-', ' '), StringComparison.OrdinalIgnoreCase);

        // Whether interest a's owner accepts user b (gender, age, not flagged), strictly or loosely.
        static bool Accepts(PublicInterestRecord a, UserAccount b, bool loose)
        {
            var genders = a.Genders;
            var slack = loose ? LooseYears : 0;
            return (genders.Count == 0 || genders.Any(g => SameGender(g, b.user_gender)))
                && (a.age_min <= 0 || b.user_age >= a.age_min - slack)
                && (a.age_max <= 0 || b.user_age <= a.age_max + slack)
                && !PrivateEventRecord.ParseFriends(a.permFlaggedId).Contains(b.id);
        }

        // The size range every unit accepts: strict = [largest min, smallest max]; loose = [smallest min, largest max].
        static (int min, int max) SizeRange(IEnumerable<PublicInterestRecord> all, bool loose)
        {
            var mins = all.Select(i => Math.Max(i.group_min, 2)).ToList();
            var maxs = all.Select(i => i.group_max <= 0 ? int.MaxValue : i.group_max).ToList();
            return loose ? (mins.Min(), maxs.Max()) : (mins.Max(), maxs.Min());
        }

        static bool Fits(Store store, List<PublicInterestRecord> group, List<PublicInterestRecord> unit, bool loose)
        {
            foreach (var a in group)
                foreach (var b in unit)
                {
                    var ua = store.Users[a.user_id];
                    var ub = store.Users[b.user_id];
                    if (IsTest(ua) != IsTest(ub) || store.EitherBlocked(ua.id, ub.id) || !Accepts(a, ub, loose) || !Accepts(b, ua, loose)) return false;
                }
            var all = group.Concat(unit).ToList();
            var (min, max) = SizeRange(all, loose);
            return min <= max && all.Count <= max;
        }

        // Call under Gate: public matching for the caller's interest in the event.
        public static (string res, GroupRecord group) Public(Store store, Guid userId, Guid eventId)
        {
            var mine = store.PublicInterestOf(userId, eventId);
            if (mine == null || mine.Paused || !store.PublicEvents.TryGetValue(eventId, out var ev) || ev.When < DateTime.Now) return ("no match", null);
            var all = store.PublicInterestsIn(eventId).Where(i => store.Users.ContainsKey(i.user_id)).ToList();
            // units still to be matched: not paused, not in a group, every member able to pay
            var units = all.Where(i => i.MatchingStatus != Store.Matched && !i.Paused).GroupBy(i => i.EntityId)
                .Select(g => g.ToList()).Where(u => u.All(i => HasCredit(store, i))).ToList();
            var groups = store.PublicGroups.Values.Where(g => g.EventId == eventId).OrderBy(g => g.Created).ToList();
            var myGroup = groups.FirstOrDefault(g => g.Has(userId));
            List<PublicInterestRecord> Members(GroupRecord g) => g.Members.Select(m => all.FirstOrDefault(i => i.user_id == m.UserId)).Where(i => i != null).ToList();

            foreach (var loose in new[] { false, true })
            {
                if (myGroup != null)
                {
                    // keep matching: bring more units into the caller's group
                    if (Grow(store, myGroup, Members(myGroup), units, loose)) return (loose ? "extended matched" : "matched", myGroup);
                    continue;
                }
                var myUnit = units.FirstOrDefault(u => u.Any(i => i.user_id == userId));
                if (myUnit == null) return ("no match", null);
                // join a group already made for the event
                foreach (var g in groups.Where(g => g.Members.Count < g.Size && !g.ClosedByVote))
                {
                    var members = Members(g);
                    if (members.Count > 0 && Fits(store, members, myUnit, loose))
                    {
                        Join(store, g, myUnit);
                        Grow(store, g, Members(g), units.Where(u => u != myUnit).ToList(), loose);
                        g.Status = Status(g.Members.Count >= g.Size, loose || g.Status.StartsWith("Extended"));
                        return (loose ? "extended matched" : "matched", g);
                    }
                }
                // make a new group once enough units fit each other
                var picked = new List<PublicInterestRecord>(myUnit);
                foreach (var u in units.Where(u => u != myUnit))
                    if (Fits(store, picked, u, loose)) picked.AddRange(u);
                var (min, max) = SizeRange(picked, loose);
                if (picked.Count > myUnit.Count && picked.Count >= min)
                {
                    var g = store.AddPublicGroup(eventId, max == int.MaxValue ? picked.Count : max);
                    Join(store, g, picked);
                    g.Status = Status(g.Members.Count >= g.Size, loose);
                    return (loose ? "extended matched" : "matched", g);
                }
            }
            return ("no match", null);
        }

        static bool Grow(Store store, GroupRecord g, List<PublicInterestRecord> members, List<List<PublicInterestRecord>> units, bool loose)
        {
            var added = false;
            foreach (var u in units)
            {
                if (g.ClosedByVote || g.Members.Count + u.Count > g.Size || !Fits(store, members, u, loose)) continue;
                Join(store, g, u);
                members.AddRange(u);
                added = true;
            }
            if (added) g.Status = Status(g.Members.Count >= g.Size, loose || g.Status.StartsWith("Extended"));
            return added;
        }

        static void Join(Store store, GroupRecord g, List<PublicInterestRecord> unit)
        {
            foreach (var i in unit)
            {
                if (!i.CreditPaid) store.Users[i.user_id].Credits -= Cost;
                i.CreditPaid = true;
                i.MatchingStatus = Store.Matched;
                g.AddMember(i.user_id, i.id, i.PreMatched_Id != Guid.Empty ? i.PreMatched_Id : i.FriendGroupId);
            }
        }

        // Call under Gate: the host matches the interested users of the private event.
        public static (string message, GroupRecord group) Private(Store store, PrivateEventRecord ev)
        {
            var interests = store.PrivateInterestsIn(ev.id).Where(i => store.Users.ContainsKey(i.user_id)).ToList();
            var group = store.PrivateGroups.Values.FirstOrDefault(g => g.EventId == ev.id);
            var max = ev.private_event_sizemax <= 0 ? int.MaxValue : ev.private_event_sizemax;
            if (group != null && group.Members.Count >= max) return ("Group already full", group);
            if (interests.Count == 0) return ("No interest", group);
            var fresh = interests.Where(i => i.MatchingStatus != Store.Matched).ToList();
            if (fresh.Count == 0) return ("No new interest", group);
            var host = store.Users.TryGetValue(ev.ownerid, out var h) ? h : null;
            var units = fresh.GroupBy(i => i.group_id == Guid.Empty ? i.user_id : i.group_id).Select(g => g.ToList())
                .Where(u => (u.Count == 1 && u[0].group_id == Guid.Empty || ev.private_event_groupallowed != 0)
                    && u.All(i => store.Users[i.user_id] is var a && ev.Accepts(a.user_age, a.user_gender) && a.Credits >= Cost
                        && (host == null || IsTest(a) == IsTest(host))))
                .ToList();
            var count = group?.Members.Count ?? 0;
            var picked = new List<PrivateInterestRecord>();
            foreach (var u in units)
                if (count + picked.Count + u.Count <= max) picked.AddRange(u);
            if (picked.Count == 0 || group == null && picked.Count < Math.Max(ev.private_event_sizemin, 1)) return ("no match found", group);
            group ??= store.AddPrivateGroup(ev.id, ev.ownerid, max == int.MaxValue ? picked.Count : max);
            foreach (var i in picked)
            {
                store.Users[i.user_id].Credits -= Cost;
                i.MatchingStatus = Store.Matched;
                group.AddMember(i.user_id, i.id, i.group_id);
            }
            group.Status = Status(group.Members.Count >= group.Size, false);
            return ("matched", group);
        }
    }

    [Route("api/interest_publicevent")]
    public class PublicMatchingController : InterestBase
    {
        public PublicMatchingController(Store store) : base(store) { }

        [HttpPost("PublicMatching/userId={userId}&eventId={eventId}&testUser={testUser}")]
        public IActionResult PublicMatching(Guid userId, Guid eventId, bool testUser)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                var (res, g) = Matching.Public(store, userId, eventId);
                if (g == null) return Json(new { APIres = res, Group = (object)null });
                var members = g.Members.Select(m =>
                {
                    var u = store.Users.TryGetValue(m.UserId, out var a) ? a : null;
                    return new
                    {
                        memberId = m.UserId, UserId = m.UserId, memberName = u?.user_FirstName, memberAge = u?.user_age ?? 0, memberGender = u?.user_gender,
                        memberPic = u?.user_picURL, memberFriendGroupId = m.FriendGroupId, memberFlagged = m.FlaggedBy.Count > 0 ? "flagged" : "",
                        GroupId = g.id, GroupStatus = g.Status, VotedCloseGroup = g.CloseVotes.Contains(m.UserId) ? 1 : 0,
                    };
                }).ToList();
                return Json(new { APIres = res, Group = new { groupmembers = members } });
            }
        }

        [HttpGet("CheckIsMatchedPublicInterest/userId={userId}&eventId={eventId}")]
        public IActionResult CheckIsMatchedPublicInterest(Guid userId, Guid eventId)
        {
            lock (store.Gate) return Bool(store.PublicGroups.Values.Any(g => g.EventId == eventId && g.Has(userId)));
        }

        // A hold lets one user's matching run alone on the event; it lapses after Matching.HoldTime.
        bool HeldByOther(Guid eventId) =>
            store.PublicMatchingHolds.TryGetValue(eventId, out var h) && h.until > DateTime.UtcNow && h.userId != User.UserId();

        [HttpGet("CheckPublicMatchingHold/eventId={eventId}")]
        public IActionResult CheckPublicMatchingHold(Guid eventId)
        {
            lock (store.Gate) return Bool(HeldByOther(eventId));
        }

        [HttpPost("SetPublicMatchingHold/eventId={eventId}")]
        public IActionResult SetPublicMatchingHold(Guid eventId)
        {
            lock (store.Gate)
            {
                if (!store.PublicEvents.ContainsKey(eventId)) return NotFound();
                if (HeldByOther(eventId)) return Conflict();
                store.PublicMatchingHolds[eventId] = (User.UserId(), DateTime.UtcNow + Matching.HoldTime);
                return Ok();
            }
        }

        [HttpPost("RemovePublicMatchingHold/eventId={eventId}")]
        public IActionResult RemovePublicMatchingHold(Guid eventId)
        {
            lock (store.Gate)
            {
                if (HeldByOther(eventId)) return Forbid();
                store.PublicMatchingHolds.Remove(eventId);
                return Ok();
            }
        }

        IActionResult Attempt(Guid interestId, DateTime? when)
        {
            lock (store.Gate)
            {
                if (!store.PublicInterests.TryGetValue(interestId, out var i)) return NotFound();
                if (i.user_id != User.UserId()) return Forbid();
                i.LastMatchingAttempt = when;
                return Ok();
            }
        }

        [HttpPost("UpdateMatchingAttemptDatePublic/interestId={interestId}")]
        public IActionResult UpdateMatchingAttemptDatePublic(Guid interestId) => Attempt(interestId, DateTime.UtcNow);

        [HttpPost("ResetMatchingAttemptDatePublic/interestId={interestId}")]
        public IActionResult ResetMatchingAttemptDatePublic(Guid interestId) => Attempt(interestId, null);
    }

    [Route("api/interest_privateevent")]
    public class PrivateMatchingController : InterestBase
    {
        public PrivateMatchingController(Store store) : base(store) { }

        [HttpPost("PrivateMatching/userId={userId}&eventId={eventId}&testUser={testUser}")]
        public IActionResult PrivateMatching(Guid userId, Guid eventId, bool testUser)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
            {
                if (!store.PrivateEvents.TryGetValue(eventId, out var ev)) return NotFound();
                if (ev.ownerid != userId) return Forbid();
                var (message, g) = Matching.Private(store, ev);
                return Json(new { message, MatchingStatus = g?.Status ?? Store.GroupIncomplete, groupId = g?.id ?? Guid.Empty });
            }
        }

        // For the host: whether the event's group is full; for a guest: whether the guest was matched.
        [HttpGet("CheckIsMatchedPrivateInterest/userId={userId}&eventId={eventId}")]
        public IActionResult CheckIsMatchedPrivateInterest(Guid userId, Guid eventId)
        {
            lock (store.Gate)
            {
                var groups = store.PrivateGroups.Values.Where(g => g.EventId == eventId).ToList();
                if (store.PrivateEvents.TryGetValue(eventId, out var ev) && ev.ownerid == userId)
                    return Bool(groups.Any(g => g.Status == Store.GroupComplete));
                return Bool(groups.Any(g => g.Has(userId)));
            }
        }
    }
}

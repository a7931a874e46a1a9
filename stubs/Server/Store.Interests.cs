// Stand-in for the FenleRen backend (interests data, api/interest_publicevent/... and api/interest_privateevent/...):
// the interests users post to public and private events, with their matching preferences (genders, ages, group
// sizes), the friends coming along (a friend group shares one FriendGroupId), pre-matched groups, pending pre-match
// invitations and temp chats, and the public matching holds. Other areas read these records under store.Gate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace FenleRen.Server
{
    public partial class Store
    {
        public const string Unmatched = "Unmatched";
        public const string Matched = "Matched";

        public readonly Dictionary<Guid, PublicInterestRecord> PublicInterests = new Dictionary<Guid, PublicInterestRecord>();
        public readonly Dictionary<Guid, PrivateInterestRecord> PrivateInterests = new Dictionary<Guid, PrivateInterestRecord>();
        // eventId -> the user whose matching holds the event, and until when.
        public readonly Dictionary<Guid, (Guid userId, DateTime until)> PublicMatchingHolds = new Dictionary<Guid, (Guid, DateTime)>();

        // Call under Gate: a user's interest in an event (null when none).
        public PublicInterestRecord PublicInterestOf(Guid userId, Guid eventId) =>
            PublicInterests.Values.FirstOrDefault(i => i.user_id == userId && i.public_event_id == eventId);
        public PrivateInterestRecord PrivateInterestOf(Guid userId, Guid eventId) =>
            PrivateInterests.Values.FirstOrDefault(i => i.user_id == userId && i.private_event_id == eventId);

        // Call under Gate: every interest in an event, oldest first.
        public List<PublicInterestRecord> PublicInterestsIn(Guid eventId) =>
            PublicInterests.Values.Where(i => i.public_event_id == eventId).OrderBy(i => i.Created).ToList();
        public List<PrivateInterestRecord> PrivateInterestsIn(Guid eventId) =>
            PrivateInterests.Values.Where(i => i.private_event_id == eventId).OrderBy(i => i.Created).ToList();

        // Call under Gate: the users interested in an event (the event detail's "interested users"), oldest first.
        public List<Guid> InterestedUsers(Guid eventId) =>
            PublicInterestsIn(eventId).Select(i => i.user_id).Concat(PrivateInterestsIn(eventId).Select(i => i.user_id)).Distinct().ToList();

        // Call under Gate: back to "Unmatched" when a user leaves a group but keeps the interest (groups area).
        public void UnmatchInterest(Guid userId, Guid eventId)
        {
            var p = PublicInterestOf(userId, eventId);
            if (p != null) p.MatchingStatus = Unmatched;
            var q = PrivateInterestOf(userId, eventId);
            if (q != null) q.MatchingStatus = Unmatched;
        }

        // Call under Gate: removes a user's interest in an event (public or private).
        public void RemoveInterest(Guid userId, Guid eventId)
        {
            foreach (var i in PublicInterests.Values.Where(i => i.user_id == userId && i.public_event_id == eventId).ToList()) PublicInterests.Remove(i.id);
            foreach (var i in PrivateInterests.Values.Where(i => i.user_id == userId && i.private_event_id == eventId).ToList()) PrivateInterests.Remove(i.id);
        }
    }

    // JSON shape of the app's UserInterest_PublicEvent (properties); matching state in fields (not serialised).
    public class PublicInterestRecord
    {
        public Guid id { get; set; }
        public Guid user_id { get; set; }
        public Guid public_event_id { get; set; }
        public Guid FriendGroupId { get; set; }
        public Guid PreMatched_Id { get; set; }
        public int NbFriends { get; set; }
        public string Friends_id { get; set; }
        public string UserType { get; set; }
        public string gender { get; set; }
        public int age_min { get; set; }
        public int age_max { get; set; }
        public int group_min { get; set; }
        public int group_max { get; set; }
        public string interest_date { get; set; }
        public string MatchingStatus { get; set; }
        public string EventCategory { get; set; }
        public string PendingInvit_Received { get; set; }
        public string PendingInvit_Sent { get; set; }
        public string PendingInvit_TempChat { get; set; }
        public string permFlaggedId { get; set; }
        public int EnoughFriendGroupCredit { get; set; }
        public bool AllowPreMatch { get; set; }

        [JsonIgnore] public bool Paused;
        [JsonIgnore] public bool CreditPaid;              // the matching credit was already taken (pre-match)
        [JsonIgnore] public DateTime? LastMatchingAttempt;
        [JsonIgnore] public DateTime Created = DateTime.UtcNow;

        [JsonIgnore] public List<string> Genders => PrivateEventRecord.ParseGenders(gender);

        // The entity this interest matches as: its pre-matched group, else its friend group, else the user.
        [JsonIgnore] public Guid EntityId => PreMatched_Id != Guid.Empty ? PreMatched_Id : FriendGroupId != Guid.Empty ? FriendGroupId : user_id;
        [JsonIgnore] public string EntityType => PreMatched_Id != Guid.Empty ? "pre_matched_group" : FriendGroupId != Guid.Empty ? "friend_group" : "user";
    }

    // JSON shape of the app's UserInterest_PrivateEvent.
    public class PrivateInterestRecord
    {
        public Guid id { get; set; }
        public Guid user_id { get; set; }
        public Guid private_event_id { get; set; }
        public Guid group_id { get; set; }
        public int NbFriends { get; set; }
        public string Friends_id { get; set; }
        public string user_type { get; set; }
        public string interest_date { get; set; }
        public string MatchingStatus { get; set; }
        public string EventCategory { get; set; }
        public int EnoughFriendGroupCredit { get; set; }

        [JsonIgnore] public DateTime Created = DateTime.UtcNow;
    }
}

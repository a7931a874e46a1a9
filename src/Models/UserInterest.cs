/*
 * Records of a user's interest in a public or private event, with the group, friends, matching
 * status and credit fields attached. The _Notif subclasses add only senderId, so code taking the
 * base type also accepts them. The public record carries more than the private one: a prematch id,
 * gender, age and group limits, allowPreMatch, pending invitation strings and a flagged id.
 */
using System;

namespace FenleRen.Models
{
    public class UserInterest_PublicEvent
    {
        public Guid id { get; set; }
        public Guid user_id { get; set; }
        public Guid public_event_id { get; set; }
        public Guid FriendGroupId { get; set; }
        public Guid PreMatched_Id { get; set; }
        public int NbFriends { get; set; }
        /// <summary>
        /// Friends_id is one string, while NbFriends is stored on its own rather than counted from
        /// it.
        /// </summary>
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
        /// <summary>
        /// An int, unlike the bool AllowPreMatch beside it.
        /// </summary>
        public int EnoughFriendGroupCredit { get; set; }
        public bool AllowPreMatch { get; set; }
    }

    public class UserInterest_PublicEvent_Notif : UserInterest_PublicEvent
    {
        public Guid senderId { get; set; }
    }

    public class UserInterest_PrivateEvent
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
        /// <summary>
        /// Same int field as on the public record, so both kinds of interest carry the credit
        /// value.
        /// </summary>
        public int EnoughFriendGroupCredit { get; set; }
    }

    public class UserInterest_PrivateEvent_Notif : UserInterest_PrivateEvent
    {
        public Guid senderId { get; set; }
    }
}

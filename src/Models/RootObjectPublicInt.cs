/*
 * Shapes for a user's interests in public events: RootObjectPublicInt lists AllPublicInts
 * summaries with a count, RootObjectPublicIntDetail bundles one interest with its event, invited
 * friends, pre-matched users and interested users, and RootObjectPublicMatchingRes returns a
 * message and group id.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleRen.Models
{
    /// <summary>
    /// Field for field the same as AllPrivateInts with no shared base type, so a field added to one
    /// has to be added to the other by hand.
    /// </summary>
    public class AllPublicInts
    {
        public Guid Id { get; set; }
        public Guid Eventid { get; set; }
        public string EventType { get; set; }
        public string EventName { get; set; }
        public string EventPic { get; set; }
        public string interest_date { get; set; }
        public string MatchingStatus { get; set; }
        public string EventCategory { get; set; }
        public string EventDate { get; set; }
        public string EventTime { get; set; }
        public string EventCity { get; set; }
        public string EventState { get; set; }
    }

    public class RootObjectPublicInt
    {
        public List<AllPublicInts> interests { get; set; }
        public int itemcount { get; set; }
    }

    public class RootObjectPublicIntDetail
    {
        public UserInterest_PublicEvent SelectedPublicInterest { get; set; }
        public Public_Event SelectedPublicEvent { get; set; }

        public List<FriendInfoClass> invitedFriends { get; set; }

        public List<FriendInfoClass> PreMatchedUsers { get; set; }
        public List<PublicEventInt> listInterested { get; set; }
        public int itemcount { get; set; }
    }

    public class RootObjectPublicMatchingRes
    {
       public string message { get; set; }
       public Guid groupId { get; set; }
    }
}

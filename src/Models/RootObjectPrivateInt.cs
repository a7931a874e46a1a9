/*
 * Shapes for a user's interests in private events: RootObjectPrivateInt lists AllPrivateInts
 * summaries with a count, RootObjectPrivateIntDetail bundles one interest with its event, owner
 * and invited friends, and RootObjectPrivateMatchingRes returns a matching message, status and
 * group id.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleRen.Models
{
    public class AllPrivateInts
    {
        public Guid Id { get; set; }
        public Guid Eventid { get; set; }
        public string EventType { get; set; }
        public string EventName { get; set; }
        public string EventPic { get; set; }
        public string interest_date { get; set; }
        /// <summary>
        /// Status kept as free text; the set of valid values is not fixed by this class.
        /// </summary>
        public string MatchingStatus { get; set; }
        public string EventCategory { get; set; }
        public string EventDate { get; set; }
        public string EventTime { get; set; }
        public string EventCity { get; set; }
        public string EventState { get; set; }
    }

    public class RootObjectPrivateInt
    {
        public List<AllPrivateInts> interests { get; set; }
        public int itemcount { get; set; }
    }

    public class RootObjectPrivateIntDetail
    {
        public UserInterest_PrivateEvent SelectedPrivateInterest { get; set; }
        public Private_Event SelectedPrivateEvent { get; set; }

        public User OwnerInfo { get; set; }
        public List<FriendInfoClass> invitedFriends { get; set; }

    }

    public class RootObjectPrivateMatchingRes
    {
        public string message { get; set; }
        public string MatchingStatus { get; set; }
        public Guid groupId { get; set; }
    }
}

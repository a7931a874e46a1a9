/*
 * Shapes for public groups: PublicGroupMembers describes one member with both a member id and a
 * user id, their friend group, flag, group status and close-group vote, and AllPublicGroups joins
 * a group's size and status with its event's details; each has a Root wrapper list.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;


namespace FenleRen.Models
{
    public class PublicGroupMembers
    {
        public Guid memberId { get; set; }
        public Guid UserId { get; set; }
        public string memberName { get; set; }
        public int memberAge { get; set; }
        public string memberGender { get; set; }
        public string memberPic { get; set; }
        public Guid memberFriendGroupId { get; set; }
        /// <summary>
        /// Here the flag is a string, while PrivateGroupMembers.Flagged is an int.
        /// </summary>
        public string memberFlagged { get; set; }
        public ImageSource guestpicsource { get; set; }
        public Guid GroupId { get; set; }
        public string GroupStatus { get; set; }
        /// <summary>
        /// An int per member rather than a bool, so readers compare it to a number.
        /// </summary>
        public int VotedCloseGroup { get; set; }
    }

    public class RootObjectPublicGroupMembers
    {
        public List<PublicGroupMembers> groupmembers { get; set; }

    }

    public class AllPublicGroups
    {
        public Guid GroupID { get; set; }
        public int Groupsize { get; set; }
        public string Groupstatus { get; set; }
        public Guid FriendGroupId { get; set; }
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
        /// <summary>
        /// Reads as Guid.Empty if never set.
        /// </summary>
        public Guid interestId { get; set; }

    }

    public class RootObjectPublicGroups
    {
        public List<AllPublicGroups> selectedevent { get; set; }
        public int itemcount { get; set; }

    }
}

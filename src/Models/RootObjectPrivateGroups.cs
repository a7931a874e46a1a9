/*
 * Shapes for private events and their groups: AllPrivateEvents and RootObjectPrivateEvents list
 * events, RootObjectPrivateEventDetail bundles one event with its owner, friends and interested
 * users, and PrivateGroupFriends, PrivateGroupMembers and AllPrivateGroups back friend, member and
 * group lists, each inside its own Root wrapper. Several carry both a picture URL string and a
 * Xamarin.Forms ImageSource, which nothing here links.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleRen.Models
{
    public class AllPrivateEvents
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string address { get; set; }
        public string description { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        /// <summary>
        /// Time and date are separate strings, so combining or comparing them needs parsing first.
        /// </summary>
        public string time { get; set; }
        public string date { get; set; }
        public string picURL { get; set; }
        public int price { get; set; }
        public string PublicPrivate { get; set; }
        public int groupAllowed { get; set; }
        /// <summary>
        /// Entries are full User objects, so each carries every User field, not just an id and
        /// name.
        /// </summary>
        public List<User> eventfriends { get; set; }

    }

    public class RootObjectPrivateEvents
    {
        public List<AllPrivateEvents> selectedevent2 { get; set; }
        public int itemcount { get; set; }

    }

    public class FriendInfoClass
    {
        public Guid friendid { get; set; }
        public string friendname { get; set; }
        public string friendpic { get; set; }
        public ImageSource friendpicsource { get; set; }
    }

    public class RootObjectPrivateEventDetail
    {
        public User ownerInfo { get; set; }
        public List<FriendInfoClass> friendInfo { get; set; }
        public List<PublicEventInt> listInterested { get; set; }
        public Private_Event selectedevent { get; set; }
       
        /// <summary>
        /// A count sent beside the lists; nothing here ties it to any one list's Count.
        /// </summary>
        public int itemcount { get; set; }


    }

    public class PrivateGroupFriends
    {
        public Guid friendId { get; set; }
        public string friendName { get; set; }
        public string friendPic { get; set; }


    }

    public class RootObjectPrivateGroupFriends
    {
        public List<PrivateGroupFriends> ownerFriendsInfo { get; set; }
    }

    public class PrivateGroupMembers
    {
        public Guid memberId { get; set; }
        public string memberName { get; set; }
        public int memberAge { get; set; }
        public string memberGender { get; set; }
        public string memberPic { get; set; }
        public Guid memberFriendGroupId { get; set; }
        public ImageSource guestpicsource { get; set; }
        /// <summary>
        /// Flagged is an int per member, while RootObjectPrivateGroupMembers.memberFlagged is a
        /// string, so the two are read separately.
        /// </summary>
        public int Flagged { get; set; }
    }

    public class RootObjectPrivateGroupMembers
    {
        public List<PrivateGroupMembers> groupmembers { get; set; }
        public string memberFlagged { get; set; }
    }

    public class AllPrivateGroups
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
        /// Links the row to an interest record by Guid; reads as Guid.Empty if never set.
        /// </summary>
        public Guid interestId { get;set;}


    }

    public class RootObjectPrivateGroups
    {
        public List<AllPrivateGroups> selectedevent { get; set; }
        public int itemcount { get; set; }

    }


}

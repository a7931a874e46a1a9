/*
 * Row models for the app's lists: each class is a flat set of settable properties, one instance
 * per row. A row holds display text such as dates, times, city and state and prices, next to the
 * ids needed to act on it, and an ImageSource for the row picture. The public and private variants
 * of events, of the Int rows and of groups match property for property. They are still separate
 * types, so code written for one does not accept the other.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleRen.Models
{
    /// <summary>
    /// One row of the friends list; App.AllFriends holds a collection of these.
    /// </summary>
    public class CollectionFriendsList
    {
        public Guid Friendid { get; set; }
        public string Friendname { get; set; }
        public string FriendPicURL { get; set; }
        public string FriendPic { get; set; }
        public ImageSource FriendPicSource { get; set; }
        /// <summary>
        /// The id of the friendship link itself, separate from Friendid, the other user's id, as in
        /// FriendShip.
        /// </summary>
        public Guid Friendshipid { get; set; }
        public string FriendStatus { get; set; }
        public string Gender { get; set; }
        public bool ProfilePictureBool { get; set; }
    }

    /// <summary>
    /// Each date and time appears twice, as date/time and fullDate/fullTime; all are plain strings,
    /// so sorting or comparing them works on text, not on dates.
    /// </summary>
    public class CollectionPublicEvents
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string address { get; set; }
        public string description { get; set; }
        public string CityState { get; set; }
        public string date { get; set; }
        public string fullDate { get; set; }
        public string time { get; set; }
        public string fullTime { get; set; }
        public string picURL { get; set; }
        /// <summary>
        /// The price as text, unlike Public_Event, which keeps public_event_startprice as an int.
        /// </summary>
        public string PriceString { get; set; }
        public string PublicPrivate { get; set; }
        /// <summary>
        /// An int, not a bool; NullToVisibilityConverter treats any non-zero int as visible.
        /// </summary>
        public int groupAllowed { get; set; }
        public ImageSource EventPicSource { get; set; }
    }

    public class CollectionPrivateEvents
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string address { get; set; }
        public string description { get; set; }
        public string CityState { get; set; }
        public string date { get; set; }
        public string fullDate { get; set; }
        public string time { get; set; }
        public string fullTime { get; set; }
        public string picURL { get; set; }
        public string PriceString { get; set; }
        public string PublicPrivate { get; set; }
        public int groupAllowed { get; set; }
        public ImageSource EventPicSource { get; set; }
    }

    /// <summary>
    /// Carries two separate ids, Id and Eventid, beside the event's display text; MatchingStatus is
    /// free text, not an enum.
    /// </summary>
    public class CollectionPublicInt
    {
        public Guid Id { get; set; }
        public Guid Eventid { get; set; }
        public string EventName { get; set; }
        public string EventType { get; set; }
        public string EventCategory { get; set; }
        public string EventDate { get; set; }
        public string EventTime { get; set; }
        public string EventPic { get; set; }
        public string CityState { get; set; }
        public string fullDate { get; set; }
        public string fullTime { get; set; }
        public string MatchingStatus { get; set; }
        public ImageSource EventPicSource { get; set; }
    }

    public class CollectionPrivateInt
    {
        public Guid Id { get; set; }
        public Guid Eventid { get; set; }
        public string EventName { get; set; }
        public string EventType { get; set; }
        public string EventCategory { get; set; }
        public string EventDate { get; set; }
        public string EventTime { get; set; }
        public string EventPic { get; set; }
        public string CityState { get; set; }
        public string fullDate { get; set; }
        public string fullTime { get; set; }
        public string MatchingStatus { get; set; }
        public ImageSource EventPicSource { get; set; }
    }

    /// <summary>
    /// FriendGroupId may hold Guid.Empty, which NullToVisibilityConverterFriendGroup turns into
    /// false, and NullToVisibilityConverterGroupSize shows only for a Groupsize above 0.
    /// </summary>
    public class CollectionPublicGroups
    {
        public Guid GroupID { get; set; }
        public Guid EventId { get; set; }
        public Guid FriendGroupId { get; set; }
        public Guid interestId { get; set; }
        public int Groupsize { get; set; }
        public string Groupstatus { get; set; }
        public string Eventname { get; set; }
        public string Eventday { get; set; }
        public string Eventtime { get; set; }
        public string Eventtype { get; set; }
        public string EventCategory { get; set; }
        public string EventPicUrl { get; set; }
        public string CityState { get; set; }
        public ImageSource EventPicSource { get; set; }
    }

    /// <summary>
    /// Same properties as CollectionPublicGroups, with the same Guid.Empty and zero-size cases.
    /// </summary>
    public class CollectionPrivateGroups
    {
        public Guid GroupID { get; set; }
        public Guid EventId { get; set; }
        public Guid FriendGroupId { get; set; }
        public Guid interestId { get; set; }
        public int Groupsize { get; set; }
        public string Groupstatus { get; set; }
        public string Eventname { get; set; }
        public string Eventday { get; set; }
        public string Eventtime { get; set; }
        public string Eventtype { get; set; }
        public string EventCategory { get; set; }
        public string EventPicUrl { get; set; }
        public string CityState { get; set; }
        public ImageSource EventPicSource { get; set; }
    }

    /// <summary>
    /// Unlike the other group rows, it keeps the address, city and state separately as well as
    /// CityState, and the price as an int in Eventprice.
    /// </summary>
    public class CollectionOwnerGroups
    {
        public Guid GroupID { get; set; }
        public Guid EventId { get; set; }
        public Guid OwnerFriendGroupId { get; set; }
        public int Groupsize { get; set; }
        public string Groupstatus { get; set; }
        public string Eventname { get; set; }
        public string Eventday { get; set; }
        public string Eventtime { get; set; }
        public string Eventtype { get; set; }
        public string Eventaddress { get; set; }
        public string Eventcity { get; set; }
        public string Eventstate { get; set; }
        public string Eventpic { get; set; }
        public string EventCategory { get; set; }
        public string CityState { get; set; }
        public int Eventprice { get; set; }
        public ImageSource EventPicSource { get; set; }
    }

    /// <summary>
    /// Private event fields under their private_event_ names, plus OwnerFriendGroupId and the
    /// fullDate/fullTime text; startprice and groupallowed stay ints, as in Private_Event.
    /// </summary>
    public class CollectionOwnerEvents
    {
        public Guid id { get; set; }
        public Guid OwnerFriendGroupId { get; set; }
        public string private_event_Name { get; set; }
        public string private_event_Type { get; set; }
        public string private_event_Day { get; set; }
        public string private_event_Time { get; set; }
        public string private_event_CityState { get; set; }
        public string fullDate { get; set; }
        public string fullTime { get; set; }
        public string EventPicURL { get; set; }
        public int private_event_startprice { get; set; }
        public int private_event_groupallowed { get; set; }
        public ImageSource EventPicSource { get; set; }
    }

    /// <summary>
    /// groupMember and groupMemberPic are both keyed by member Guid, so a member's strings and
    /// picture are looked up with the same id.
    /// </summary>
    public class ListIntUserGroupsImage
    {
        public Guid entityId { get; set; }
        public string UserType { get; set; }
        public bool AllowPreMatch { get; set; }
        public int groupSize { get; set; }
        public int groupMinAge { get; set; }
        public int groupMaxAge { get; set; }
        /// <summary>
        /// Stored as text beside groupMinAge and groupMaxAge and not computed from them here, so
        /// setting the ints does not change it.
        /// </summary>
        public string groupAgeRange { get; set; }
        public Dictionary<Guid, List<string>> groupMember { get; set; }
        public Dictionary<Guid, ImageSource> groupMemberPic { get; set; }
        /// <summary>
        /// MessageBool, InteractionBool and PendingInviteBool are ints;
        /// NullToVisibilityFlagConverter treats only values above 0 as true.
        /// </summary>
        public int MessageBool { get; set; }
        public int InteractionBool { get; set; }
        public int PendingInviteBool { get; set; }
    }

    public class FriendPref
    {
        public List<string> FriendPrefList { get; set; }
        public ImageSource PrefPic { get; set; }
    }

    /// <summary>
    /// Pairs a text with a checked flag.
    /// </summary>
    public class Model
    {
        public string Text { get; set; }
        public bool IsChecked { get; set; }
    }
}

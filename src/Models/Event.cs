/*
 * Event shapes: Event is an empty base that Public_Event and Private_Event derive from, so either
 * can be passed where an Event is taken. Private events add an owner, age and group-size limits, a
 * gender string, an owner-friends string and a group flag. Both keep the start price as an int,
 * while the row models keep a PriceString. Private_Group ties a group id and size to a private
 * event id, and created_event_id holds one event id.
 */
using System;

namespace FenleRen.Models
{
    public class Event
    {
    }

    public class Public_Event : Event
    {
        public Guid id { get; set; }
        public string public_event_Name { get; set; }
        public string public_event_Type { get; set; }
        public string public_event_StreetAddress { get; set; }
        public string public_event_City { get; set; }
        public string public_event_State { get; set; }
        public string public_event_Time { get; set; }
        public string public_event_Day { get; set; }
        public string public_event_Description { get; set; }
        public string public_event_picURL { get; set; }
        public int public_event_startprice { get; set; }
        public string PublicPrivate { get; set; }
    }

    public class Private_Event : Event
    {
        public Guid id { get; set; }
        public Guid ownerid { get; set; }
        public Guid OwnerFriendGroupId { get; set; }
        public string private_event_Name { get; set; }
        public string private_event_Type { get; set; }
        public string private_event_StreetAddress { get; set; }
        public string private_event_City { get; set; }
        public string private_event_State { get; set; }
        public string private_event_Time { get; set; }
        public string private_event_Day { get; set; }
        public string private_event_Description { get; set; }
        public string private_event_picURL { get; set; }
        public string private_event_gender { get; set; }
        /// <summary>
        /// A single string, not a list, as is Friends_id in the interest records.
        /// </summary>
        public string private_event_ownerfriends { get; set; }
        public int private_event_startprice { get; set; }
        /// <summary>
        /// Age and group-size limits are stored as separate min/max int pairs.
        /// </summary>
        public int private_event_agemin { get; set; }
        public int private_event_agemax { get; set; }
        public int private_event_sizemin { get; set; }
        public int private_event_sizemax { get; set; }
        public int private_event_groupallowed { get; set; }
        public string PublicPrivate { get; set; }
    }

    public class Private_Group
    {
        public Guid id { get; set; }
        public Guid private_event_id { get; set; }
        public int group_size { get; set; }
    }

    public class created_event_id
    {
        public Guid event_id { get; set; }
    }
}

/*
 * Shapes for an event owner's view: RootObjectOwnerEventInfo bundles interested people, invited
 * friends, a member-id string and owner details for one event; RootObjectOwnerEvents lists owned
 * private events; RootObjectOwnerGroups lists AllOwnerGroups rows, each joining a group's size and
 * status with its event's details.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleRen.Models
{
    public class InterestedPeopleClass
    {
        public Guid interest_id { get; set; }
        public Guid person_id { get; set; }
        public string person_name { get; set; }
        public int person_age { get; set; }
        public string person_gender { get; set; }
        public string person_pic { get; set; }
        public Guid group_id { get; set; }
        public string userType { get; set; }
        public Guid event_group_id { get; set; }
        /// <summary>
        /// A Xamarin.Forms image held next to the person_pic URL; nothing here fills it from that
        /// URL.
        /// </summary>
        public ImageSource guestpicsource { get; set; }
    }

    public class RootObjectOwnerEventInfo
    {
        public List<InterestedPeopleClass> interested_people { get; set; }
        public List<User> invited_friends { get; set; }
        /// <summary>
        /// All member ids held in one string rather than a list; how they are separated is not set
        /// here.
        /// </summary>
        public string groupMembersID { get; set; }
        public User owner_info { get; set; }
    }

    public class RootObjectOwnerEvents
    {
        public List<Private_Event> ownerevents { get; set; }
        public int itemcount { get; set; }
    }

    public class AllOwnerGroups
    {
        public Guid GroupID { get; set; }
        public int Groupsize { get; set; }
        public string Groupstatus { get; set; }
        public Guid EventId { get; set; }
        public string Eventname { get; set; }
        public string Eventday { get; set; }
        public string Eventtime { get; set; }
        public string Eventaddress { get; set; }
        public string Eventcity { get; set; }
        public string Eventstate { get; set; }
        /// <summary>
        /// Price as an int, so fractional amounts cannot be held.
        /// </summary>
        public int Eventprice { get; set; }
        public string Eventtype { get; set; }
        public string Eventpic { get; set; }
        public string EventCategory { get; set; }
        public Guid OwnerFriendGroupId { get; set; }

    }
  
    public class RootObjectOwnerGroups
    {
        public List<AllOwnerGroups> selectedevent { get; set; }
        public int itemcount { get; set; }

    }
}

/*
 * Shapes for public events: PublicEventInt is one interested user with a picture URL and
 * ImageSource, RootObjectPublicEventAnonym and RootObjectPublicEventDetail bundle one event with
 * its interested users (the detail adding friend info and a count), and RootObjectPublicEvents
 * lists AllPublicEvents summaries.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleRen.Models
{
    public class PublicEventInt
    {
        public Guid id { get; set; }
        public string user_FirstName { get; set; }
        public int user_age { get; set; }
        public string user_gender { get; set; }
        public string user_picURL { get; set; }
        public ImageSource guestpicsource { get; set; }
    }

    public class RootObjectPublicEventAnonym
    {
        public Public_Event selectedevent { get; set; }
        public List<PublicEventInt> listInterested { get; set; }

    }

    public class RootObjectPublicEventDetail
    {
        public Public_Event selectedevent { get; set; }
        public List<FriendInfoClass> FriendInfo { get; set; }
        public List<PublicEventInt> listInterested { get; set; }
        public int itemcount { get; set; }
    }

    /// <summary>
    /// Same fields as AllPrivateEvents minus groupAllowed; the two classes share no base type, so a
    /// change to one is not carried to the other.
    /// </summary>
    public class AllPublicEvents
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string address { get; set; }
        public string description { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string time { get; set; }
        public string date { get; set; }
        public string picURL { get; set; }
        /// <summary>
        /// Price as an int, so fractional amounts cannot be held.
        /// </summary>
        public int price { get; set; }
        public string PublicPrivate { get; set; }
        public List<User> eventfriends { get; set; }

    }

    public class RootObjectPublicEvents
    {
        public List<AllPublicEvents> selectedevent2 { get; set; }
        public int itemcount { get; set; }

    }

}

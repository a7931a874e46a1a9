/*
 * Models for rating users of an event: RatingProcess ties an event and a user to a list of rated
 * users, and RatingUsersClass groups EventUsersClass rows under one event.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleRen.Models
{
    public class RatingProcess
    {
        public Guid eventId { get; set; }
        public string eventType { get; set; }
        public Guid userId { get; set; }

        public List<User> RatedUsers { get; set; }
    }

    public class EventUsersClass
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public Guid UserFriendGroupId { get; set; }
        public string UserPicURL { get; set; }
        /// <summary>
        /// A Xamarin.Forms image held next to the UserPicURL string; nothing in this class builds
        /// one from the other.
        /// </summary>
        public ImageSource UserPicSource { get; set; }
        public int UserRating { get; set; }
    }

    public class RatingUsersClass
    {
        public List<EventUsersClass> EventUsers { get; set; }
        public string EventName { get; set; }
        public Guid EventId { get; set; }
        public string EventType { get; set; }

    }

}

/*
 * Display models: InterestPastTemplate gathers one event's text fields, owner, pictures and
 * friends, with age and group limits kept as strings. AccountTemplate and PaginatedMutualUser have
 * no members. EventInfo holds two nullable floats, X and Y.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleRen.Models
{
    public class InterestPastTemplate
    {
        public Guid EventId { get; set; }
        public Guid OwnerId { get; set; }
        public string OwnerName { get; set; }
        public string Name { get; set; }
        public string Day { get; set; }
        public string Time { get; set; }
        public string Address { get; set; }
        public string Description { get; set; }
        public string CityState { get; set; }
        /// <summary>
        /// Strings here, unlike the int limits on Private_Event, so the numbers must be formatted
        /// as text when copied over.
        /// </summary>
        public string AgeMin { get; set; }
        public string AgeMax { get; set; }
        public string GroupMin { get; set; }
        public string GroupMax { get; set; }
        public string GenderList { get; set; }
        public ImageSource OwnerPicSource { get; set; }
        public ImageSource EventPicSource { get; set; }
        public List<FriendInfoClass> Friends { get; set; }
    }

    public class AccountTemplate
    {
    }

    public class PaginatedMutualUser
    {
    }

    public class EventInfo
    {
        public float? X { get; set; }
        public float? Y { get; set; }
    }
}

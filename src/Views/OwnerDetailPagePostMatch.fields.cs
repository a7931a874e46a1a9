/*
 * Holds the page's shared state. _ownerdetailvm carries the event values that the time and address
 * handlers read and replace after a save, doneLoading gates the time handler, and updateaddress
 * holds the pending address text until UpdateAddress uses it and clears it.
 */
using System;
using System.Collections.Generic;
using FenleRen.Models;
using FenleRen.ViewModels;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace FenleRen.Views
{
    public partial class OwnerDetailPagePostMatch
    {
        public OwnerDetailViewModel _ownerdetailvm = new OwnerDetailViewModel();
        public string MatchingStatus { get; set; }
        public Guid eventId;
        public bool changeownertask;
        public bool doneLoading;
        public string updateaddress;
        public List<Guid> og_friendlist = new List<Guid>();
        public List<Guid> og_guestlist = new List<Guid>();
        public List<Guid> keepid = new List<Guid>();
        public List<Guid> FriendsId3 = new List<Guid>();
        public Dictionary<Guid, CollectionFriendsList> FriendDictComplete = new Dictionary<Guid, CollectionFriendsList>();
        public MediaFile photo;
        public PermissionStatus photostatus;
        public double originalHeight;
        public double originalWidth;
    }
}

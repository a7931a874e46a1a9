/*
 * Carries two Guid lists and a map from Guid to CollectionFriendsList, sent together as one
 * update.
 */
using System;
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class UpdateFriendsListInt
    {
        public List<Guid> keepidsent { get; set; }
        public List<Guid> FriendsId3sent { get; set; }
        public Dictionary<Guid, CollectionFriendsList> FriendDictCompletesent { get; set; }
    }
}

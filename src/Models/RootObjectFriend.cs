/*
 * Shapes for friend lookups and lists: RootObjectFriend wraps found users with two friendship ids,
 * RootObjectFriendship carries a single friendship id, and RootObjectFriendsList wraps AllFriends
 * rows with a count.
 */
using System;
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class FriendFound
    {
        public Guid friend_id { get; set; }
        public string friend_Name { get; set; }
        public string friend_Pic { get; set; }
    }


    public class RootObjectFriend
    {
        public List<FriendFound> friendfound { get; set; }
        public Guid frienship1 { get; set; }
        public Guid frienship2 { get; set; }
    }

    public class RootObjectFriendship
    {
        public Guid FriendshipId { get; set; }

    }
    public class AllFriends
    {
        public Guid friendshipId1 { get; set; }
        public Guid friendshipId2 { get; set; }
        public Guid Friendid { get; set; }
        public string Friendname { get; set; }
        public string FriendPic { get; set; }
        public string FriendStatus { get; set; }

    }

    public class RootObjectFriendsList
    {
        public List<AllFriends> friendslistinfo { get; set; }
        /// <summary>
        /// Sent alongside the list rather than computed from it, so it can differ from
        /// friendslistinfo.Count.
        /// </summary>
        public int itemcount { get; set; }

    }
}

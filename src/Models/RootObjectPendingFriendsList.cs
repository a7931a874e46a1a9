/*
 * Wraps pending friend requests, each with a request id and the other user's id, name and picture,
 * plus a count sent beside the list.
 */
using System;
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class AllFriendsPending
    {
        public Guid RequestId { get; set; }
        public Guid Friendid { get; set; }
        public string Friendname { get; set; }
        public string FriendPic { get; set; }
    }

    public class RootObjectPendingFriendsList
    {
        public List<AllFriendsPending> friendslistinfo { get; set; }
        public int itemcount { get; set; }
    }
}

using System;

namespace FenleRen.Models
{
    public class FriendsList
    {
        public Guid invitee_id { get; set; }
        public Guid invited_id { get; set; }
    }

    public class FindFriendsModel
    {
        public string user_UniqueId { get; set; }
    }
}

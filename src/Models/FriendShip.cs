/*
 * Links a user to a friend, with the friendship's own id.
 */
using System;

namespace FenleRen.Models
{
    public class FriendShip
    {
        public Guid Userid { get; set; }
        public Guid Friendid { get; set; }
        public Guid Friendshipid { get; set; }
    }
}

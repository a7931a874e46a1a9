/*
 * Updates one user's public-event interest with friends: ids, user type, friend ids joined in one
 * string and a separate friend count.
 */
using System;

namespace FenleRen.Models
{
    public class UpdatePublicIntFriends
    {
        public Guid user_id { get; set; }
        public Guid public_event_id { get; set; }
        public string Friends_id { get; set; }
        public Guid FriendGroupId { get; set; }
        public string UserType { get; set; }
        public int NbFriends { get; set; }
    }
}

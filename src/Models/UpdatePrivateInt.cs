/*
 * Updates one user's private-event interest: ids, user type, friend ids as one string and a friend
 * count.
 */
using System;

namespace FenleRen.Models
{
    public class UpdatePrivateInt
    {
        public Guid user_id { get; set; }
        public Guid private_event_id { get; set; }
        public string Friends_id { get; set; }
        public Guid group_id { get; set; }
        public string user_type { get; set; }
        public int NbFriends { get; set; }
    }
}

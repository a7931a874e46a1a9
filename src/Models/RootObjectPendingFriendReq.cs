/*
 * Holds pending friend requests in two lists: received entries carry invitee_id and sent entries
 * carry invited_id, each entry type being a class nested in the wrapper.
 */
using System;
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class RootObjectPendingFriendReq
    {
        public List<reqreceivedinfo> reqreceived { get; set; }
        public List<reqsentinfo> reqsent { get; set; }

        public class reqreceivedinfo
        {
            public Guid invitee_id { get; set; }
        }
        public class reqsentinfo
        {
            public Guid invited_id { get; set; }
        }

    }
}

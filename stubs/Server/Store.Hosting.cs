// Stand-in for the FenleRen backend (hosting, api/private_event/... owner routes): what the host's side adds to a
// private event record — when the host last tried to match its interested users into groups.
using System;

namespace FenleRen.Server
{
    public partial class PrivateEventRecord
    {
        public DateTime? LastOwnerMatchingAttempt;

        // The host or one of the co-host friends the host invited.
        public bool IsHostedBy(Guid userId) => ownerid == userId || InvitedFriends.Contains(userId);
    }
}

// Stand-in for the FenleRen backend (friends, api/user/...): friendships (a request from the invitee to the invited,
// pending until accepted) and blocks, kept in memory under the Store's one lock.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleRen.Server
{
    public partial class Store
    {
        public readonly List<FriendshipRecord> Friendships = new List<FriendshipRecord>();
        public readonly List<BlockRecord> Blocks = new List<BlockRecord>();

        // Callers hold Gate.
        public FriendshipRecord FriendshipBetween(Guid a, Guid b) =>
            Friendships.FirstOrDefault(f => (f.InviteeId == a && f.InvitedId == b) || (f.InviteeId == b && f.InvitedId == a));

        public bool AreFriends(Guid a, Guid b) => FriendshipBetween(a, b)?.Accepted == true;

        public BlockRecord BlockOf(Guid blocker, Guid blocked) =>
            Blocks.FirstOrDefault(x => x.BlockerId == blocker && x.BlockedId == blocked);

        public bool EitherBlocked(Guid a, Guid b) => BlockOf(a, b) != null || BlockOf(b, a) != null;
    }

    public class FriendshipRecord
    {
        public Guid Id = Guid.NewGuid();
        public Guid InviteeId;   // who sent the request
        public Guid InvitedId;   // who received it
        public bool Accepted;
        public DateTime Created = DateTime.UtcNow;

        public Guid Other(Guid me) => me == InviteeId ? InvitedId : InviteeId;
    }

    public class BlockRecord
    {
        public Guid Id = Guid.NewGuid();
        public Guid BlockerId, BlockedId;
    }
}

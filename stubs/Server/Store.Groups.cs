// Stand-in for the FenleRen backend (groups, api/public_group/... and api/private_group/...): the group records.
// A public group holds users matched for one public event; a private group holds users the host of one private event
// matched. Matching (interests area) ADDS groups with AddPublicGroup/AddPrivateGroup and members with AddMember;
// the groups area lists them, flags and removes members, records votes to close and lets members leave.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleRen.Server
{
    public partial class Store
    {
        public const string GroupIncomplete = "Incomplete";
        public const string GroupComplete = "Complete";
        public const string GroupExtendedIncomplete = "Extended Incomplete";
        public const string GroupExtendedComplete = "Extended Complete";

        public readonly Dictionary<Guid, GroupRecord> PublicGroups = new Dictionary<Guid, GroupRecord>();
        public readonly Dictionary<Guid, GroupRecord> PrivateGroups = new Dictionary<Guid, GroupRecord>();

        // Call under Gate. size = how many members the group is meant to hold.
        public GroupRecord AddPublicGroup(Guid eventId, int size, string status = GroupIncomplete)
        {
            var g = new GroupRecord { id = Guid.NewGuid(), EventId = eventId, Size = size, Status = status, Created = DateTime.UtcNow };
            PublicGroups[g.id] = g;
            return g;
        }

        // Call under Gate. ownerId = the host of the private event.
        public GroupRecord AddPrivateGroup(Guid eventId, Guid ownerId, int size, string status = GroupIncomplete)
        {
            var g = new GroupRecord { id = Guid.NewGuid(), EventId = eventId, OwnerId = ownerId, Size = size, Status = status, Created = DateTime.UtcNow };
            PrivateGroups[g.id] = g;
            return g;
        }

        // Call under Gate: the public/private groups the user is a member of.
        public IEnumerable<GroupRecord> PublicGroupsOf(Guid userId) => PublicGroups.Values.Where(g => g.Has(userId));
        public IEnumerable<GroupRecord> PrivateGroupsOf(Guid userId) => PrivateGroups.Values.Where(g => g.Has(userId));
        public GroupRecord FindGroup(Guid groupId) =>
            PublicGroups.TryGetValue(groupId, out var g) ? g : PrivateGroups.TryGetValue(groupId, out g) ? g : null;

        // Call under Gate: users leave a group (or are removed from it: flagged = true keeps them out of it). Their
        // interest in the event is deleted (deleteInterest) or goes back to unmatched; an empty public group goes away.
        public void RemoveFromGroup(GroupRecord g, IEnumerable<Guid> userIds, bool deleteInterest, bool flagged)
        {
            foreach (var userId in userIds.ToList())
            {
                var m = g.Member(userId);
                if (m == null) continue;
                g.Members.Remove(m);
                g.CloseVotes.Remove(userId);
                foreach (var other in g.Members) other.FlaggedBy.Remove(userId);
                if (flagged)
                {
                    // flagged out: matching keeps them apart from the members who stay (interests area's permFlaggedId)
                    g.Removed.Add(userId);
                    foreach (var other in g.Members.Select(o => PublicInterestOf(o.UserId, g.EventId)).Where(i => i != null))
                        other.permFlaggedId = string.Join(",", PrivateEventRecord.ParseFriends(other.permFlaggedId).Append(userId).Distinct());
                }
                if (deleteInterest) RemoveInterest(userId, g.EventId);
                else UnmatchInterest(userId, g.EventId);
            }
            // a group that was complete because it was full is open again; one its members voted closed stays closed
            if (!g.ClosedByVote && g.Members.Count < g.Size)
                g.Status = g.Status != null && g.Status.StartsWith("Extended") ? GroupExtendedIncomplete : GroupIncomplete;
            if (g.Members.Count == 0 && PublicGroups.ContainsKey(g.id)) PublicGroups.Remove(g.id);
        }
    }

    public class GroupRecord
    {
        public Guid id;
        public Guid EventId;
        public Guid OwnerId;                 // private groups: the event's host; Guid.Empty for public groups
        public int Size;
        public string Status;                // Store.GroupIncomplete / GroupComplete / GroupExtended...
        public DateTime Created;
        public readonly List<GroupMember> Members = new List<GroupMember>();
        public readonly HashSet<Guid> CloseVotes = new HashSet<Guid>();   // members who voted to close the group
        public bool ClosedByVote;                                          // every member voted: closed to new members
        public readonly List<Guid> Removed = new List<Guid>();             // users removed (flagged out or deleted by the host)

        public bool Has(Guid userId) => Members.Any(m => m.UserId == userId);
        public GroupMember Member(Guid userId) => Members.FirstOrDefault(m => m.UserId == userId);

        // friendGroupId: the friend group the user came with (Guid.Empty alone); interestId: the user's interest in the event.
        public GroupMember AddMember(Guid userId, Guid interestId, Guid friendGroupId = default)
        {
            var m = Member(userId);
            if (m != null) return m;
            m = new GroupMember { UserId = userId, InterestId = interestId, FriendGroupId = friendGroupId, Joined = DateTime.UtcNow };
            Members.Add(m);
            return m;
        }
    }

    public class GroupMember
    {
        public Guid UserId;
        public Guid InterestId;
        public Guid FriendGroupId;
        public DateTime Joined;
        public readonly HashSet<Guid> FlaggedBy = new HashSet<Guid>();   // members who flagged this one
    }
}

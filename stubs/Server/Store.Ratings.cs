// Stand-in for the FenleRen backend (ratings, api/rating/...): the ratings users give each other after an event they
// were grouped for, and who is still to be rated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleRen.Server
{
    public partial class Store
    {
        public readonly List<RatingRecord> Ratings = new List<RatingRecord>();

        // Call under Gate: the people the user may rate for each past event, not rated yet: the other members of the
        // user's public groups; for private events also the host (for a guest) or every guest (for the host).
        public List<(GroupRecord group, bool isPublic, Guid ratedId)> ToRate(Guid userId, bool publicEvents)
        {
            var now = DateTime.Now;
            var list = new List<(GroupRecord, bool, Guid)>();
            if (publicEvents)
            {
                foreach (var g in PublicGroupsOf(userId))
                    if (PublicEvents.TryGetValue(g.EventId, out var e) && e.When < now)
                        list.AddRange(g.Members.Where(m => m.UserId != userId).Select(m => (g, true, m.UserId)));
            }
            else
            {
                foreach (var g in PrivateGroups.Values)
                {
                    if (!PrivateEvents.TryGetValue(g.EventId, out var e) || e.When >= now) continue;
                    if (g.Has(userId))
                        list.AddRange(g.Members.Select(m => m.UserId).Append(e.ownerid).Where(id => id != userId).Select(id => (g, false, id)));
                    else if (e.ownerid == userId)
                        list.AddRange(g.Members.Select(m => (g, false, m.UserId)));
                }
            }
            return list.Where(x => !Ratings.Any(r => r.RaterId == userId && r.RatedId == x.Item3 && r.EventId == x.Item1.EventId))
                .GroupBy(x => (x.Item1.EventId, x.Item3)).Select(x => x.First()).ToList();
        }

        public double? AverageRating(Guid userId)
        {
            var mine = Ratings.Where(r => r.RatedId == userId).ToList();
            return mine.Count == 0 ? (double?)null : mine.Average(r => r.Value);
        }
    }

    public class RatingRecord
    {
        public Guid RaterId, RatedId, EventId;
        public string EventType;
        public int Value;
        public DateTime Given = DateTime.UtcNow;
    }
}

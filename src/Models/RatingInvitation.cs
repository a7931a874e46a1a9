/*
 * Carries rating requests: each RatingInvitation names an event and one group member to rate, and
 * RootObjectRatingInvitation wraps a list of them under list2.
 */
using System;
using System.Collections.Generic;


namespace FenleRen.Models
{
    public class RatingInvitation
    {
        public Guid eventId { get; set; }
        public string eventName { get; set; }
        public string eventType { get; set; }
        public Guid groupmemberId { get; set; }
        public string groupmemberName { get; set; }
        public Guid friendgroupId { get; set; }
        public string groupmemberPic { get; set; }
        public int groupmemberRating { get; set; }
    }


    public class RootObjectRatingInvitation
    {

        public List<RatingInvitation> list2 { get; set; }
    }

}

/*
 * Holds one group for a public event: member ids, per-member names and pictures keyed by member
 * Guid, and navigation collections.
 */
using System;
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class Public_Group
    {
        public Guid id { get; set; }
        public Guid public_event_id { get; set; }
        /// <summary>
        /// Stored apart from membersID; nothing here keeps it equal to membersID.Count.
        /// </summary>
        public int group_size { get; set; }
        public List<Guid> membersID { get; set; }
        public Dictionary<Guid, string> membersName { get; set; }
        public Dictionary<Guid, string> membersPic { get; set; }
        public virtual ICollection<Public_Event> Public_Events { get; set; }
        public virtual ICollection<User> Users { get; set; }

    }
}

/*
 * Sets one user's preferences for a public event: age and group size ranges and a gender text;
 * nothing here checks that each min is at most its max.
 */
using System;

namespace FenleRen.Models
{
    public class UpdatePublicIntPref
    {
        public Guid user_id { get; set; }
        public Guid public_event_id { get; set; }
        public int age_min { get; set; }
        public int age_max { get; set; }
        public int group_min { get; set; }
        public int group_max { get; set; }
        public string gender { get; set; }
    }
}

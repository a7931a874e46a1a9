/*
 * Wraps a counted list of interested entries, each with an id, type, member map, group size, age
 * range and pre-match flag.
 */
using System;
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class ListIntUserGroups
    {
        public Guid entityId { get; set; }
        public string UserType { get; set; }
        /// <summary>
        /// Keyed by member Guid, so a member can appear only once.
        /// </summary>
        public Dictionary<Guid, List<string>> groupMember { get; set; }
        public int groupSize { get; set; }
        public int groupMinAge { get; set; }
        public int groupMaxAge { get; set; }
        public bool AllowPreMatch { get; set; }
    }

    public class RootObjectIntUserGroups
    {
        public List<ListIntUserGroups> listGroupUsers { get; set; }
        public int useritemcount { get; set; }
    }
}

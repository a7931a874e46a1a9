/*
 * Names an event, its old and new owner, and the owner's friends as one string.
 */
using System;

namespace FenleRen.Models
{
    public class RootObjectUpdateOwner
    {
        public Guid id { get; set; }
        public Guid oldownerid { get; set; }
        public Guid newownerid { get; set; }
        public string private_event_ownerfriends { get; set; }
    }
}

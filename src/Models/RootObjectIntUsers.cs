/*
 * Wraps interested users as PublicEventInt entries with a separately sent count.
 */
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class RootObjectIntUsers
    {
        public List<PublicEventInt> listInterested { get; set; }
        public int itemcount { get; set; }
    }
}

/*
 * created_prematch_id holds one id; PublicMatchingAPIres pairs result text, which ToString
 * returns, with a Group object.
 */
using System;

namespace FenleRen.Models
{
    public class created_prematch_id
    {
        public Guid prematchedid { get; set; }
    }

    public class PublicMatchingAPIres
    {
        public string APIres { get; set; }
        public RootObjectPublicGroupMembers Group { get; set; }

        public override string ToString() => APIres;
    }
}

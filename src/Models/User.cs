/*
 * A user's id, first name, picture URL and an int Rating.
 */
using System;

namespace FenleRen.Models
{
    public class User
    {
        public Guid id { get; set; }
        public string user_FirstName { get; set; }
        public string user_picURL { get; set; }
        public int Rating { get; set; }
    }
}

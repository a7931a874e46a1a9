/*
 * Holds one user's profile, wrapped by RootObjectUserProfile: contact, age, gender, location,
 * description and preference strings.
 */
using System;

namespace FenleRen.Models
{
    /// <summary>
    /// Lacks Register's password, picture, politics, religion and security fields, so a profile
    /// read into it never carries them.
    /// </summary>
    public class UserFound
    {
        public Guid id { get; set; }
        public string user_FirstName { get; set; }
        public string email { get; set; }
        public string phonenb { get; set; }
        /// <summary>
        /// An int, so an absent age reads as 0.
        /// </summary>
        public int user_age { get; set; }
        public string user_gender { get; set; }

        public string user_City { get; set; }
        public string user_State { get; set; }
        public string userPrefMovies { get; set; }
        public string userPrefTV { get; set; }
        public string userPrefBooks { get; set; }
        public string userPrefMusic { get; set; }
        public string userPrefSports { get; set; }
        public string userPrefWork { get; set; }
        public string userPrefHobbies { get; set; }
        public string userPrefActivities { get; set; }
        public string userPrefComm { get; set; }
        public string userPrefFamily { get; set; }
        public string UserPrefConversation { get; set; }
        public string user_Description { get; set; }

    }

    public class RootObjectUserProfile
    {
        public UserFound user_profile { get; set; }
    }
}

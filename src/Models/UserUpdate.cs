/*
 * Data-only classes, each holding the fields for one kind of account change: profile and contact
 * details, free-text preferences, a password change, security questions, and a password reset that
 * proves identity with security answers instead of the old password.
 */
using System;

namespace FenleRen.Models
{
    /// <summary>
    /// All profile fields travel together in one object. user_age is an int, so it is 0 whenever
    /// the caller does not set it, and Guid id is Guid.Empty when unset.
    /// </summary>
    public class UserUpdateContact
    {
        public Guid id { get; set; }
        public string user_FirstName { get; set; }
        public string user_UniqueId { get; set; }
        public string email { get; set; }
        public int user_age { get; set; }
        public string user_gender { get; set; }
        public string user_City { get; set; }
        public string user_State { get; set; }
        public string user_picURL { get; set; }
        public string user_Description { get; set; }
    }

    /// <summary>
    /// Each preference category is held as a single string, and this class imposes no structure on
    /// its contents.
    /// </summary>
    public class UserUpdatePref
    {
        public Guid id { get; set; }
        public string UserPrefMovies { get; set; }
        public string UserPrefTV { get; set; }
        public string UserPrefBooks { get; set; }
        public string UserPrefMusic { get; set; }
        public string UserPrefSports { get; set; }
        public string UserPrefWork { get; set; }
        public string UserPrefHobbies { get; set; }
        public string UserPrefActivities { get; set; }
        public string UserPrefComm { get; set; }
        public string UserPrefFamily { get; set; }
        public string UserPrefConversation { get; set; }
    }

    public class UserUpdatePassword
    {
        public Guid id { get; set; }
        public string oldpassword { get; set; }
        public string newpassword { get; set; }
    }

    public class UserUpdateSecQ
    {
        public Guid id { get; set; }
        public string SecQ1 { get; set; }
        public string AnswSecQ1 { get; set; }
        public string SecQ2 { get; set; }
        public string AnswSecQ2 { get; set; }
    }

    /// <summary>
    /// Unlike the other update types, this one names the account by the string UniqUserID rather
    /// than a Guid id. It carries both security answers and the new password in the same object.
    /// </summary>
    public class UserResetPassword
    {
        public string UniqUserID { get; set; }
        public string AnswSecQ1 { get; set; }
        public string AnswSecQ2 { get; set; }
        public string newpassword { get; set; }
    }
}

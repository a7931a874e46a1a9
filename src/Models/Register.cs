/*
 * Holds the fields of a user sign-up: identity, login, age and gender, location, description,
 * free-text preference strings, security questions and answers, and terms acceptance.
 * RootObjectBlockedUsers, in the same file, holds two lists of user ids, one for each direction of
 * blocking.
 */
using System;
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class Register
    {
        public Guid id { get; set; }

        public string user_FirstName { get; set; }

        /// <summary>
        /// DataAnnotations Required fails on null, empty or whitespace-only strings, but only when
        /// a validator such as Validator.TryValidateObject is run on the object; setting the
        /// property never checks it.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute(ErrorMessage = "Please enter a name")]
        public string user_UniqueId { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string role { get; set; }
        /// <summary>
        /// An int, so an unset age reads as 0; it is not marked Required.
        /// </summary>
        public int user_age { get; set; }

        [System.ComponentModel.DataAnnotations.RequiredAttribute(ErrorMessage = "Please enter a whole number")]
        public string user_gender { get; set; }

        [System.ComponentModel.DataAnnotations.RequiredAttribute(ErrorMessage = "Please make a selection")]
        public string user_City { get; set; }
        [System.ComponentModel.DataAnnotations.RequiredAttribute(ErrorMessage = "Please enter a valid city")]
        public string user_zipcode { get; set; }
        [System.ComponentModel.DataAnnotations.RequiredAttribute(ErrorMessage = "Please enter a valid zip code")]
        public string user_State { get; set; }
        [System.ComponentModel.DataAnnotations.RequiredAttribute(ErrorMessage = "Please make a selection")]
        public string user_Description { get; set; }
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
        public string UserPrefPolitic { get; set; }
        public string UserPrefReligion { get; set; }
        public string user_picURL { get; set; }
        public string SecQ1 { get; set; }
        public string AnswSecQ1 { get; set; }
        public string SecQ2 { get; set; }
        public string AnswSecQ2 { get; set; }
        /// <summary>
        /// Kept as an int, so the stored value is whatever number the sender writes; nothing here
        /// limits it to 0 or 1.
        /// </summary>
        public int AgreedTerms { get; set; }
        /// <summary>
        /// A date kept as text in whatever format the sender uses; no parsing happens here.
        /// </summary>
        public string ProfileCreationDate { get; set; }
    }

    public class RootObjectBlockedUsers
    {
        /// <summary>
        /// Two independent lists; nothing here keeps them free of duplicates or disjoint.
        /// </summary>
        public List<Guid> IsBlockedBy { get; set; }
        public List<Guid> HasBlocked { get; set; }
    }
}

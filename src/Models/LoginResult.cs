using System;

namespace FenleRen.Models
{
    // Answer of api/user/Login: the Bearer token and the user's fields the app keeps in Preferences.
    public class LoginResult
    {
        public string access_token { get; set; }
        public string TokenExpirationTime { get; set; }
        public Guid id { get; set; }
        public string user_FirstName { get; set; }
        public string user_UniqueId { get; set; }
        public string user_picURL { get; set; }
        public string user_City { get; set; }
        public string user_State { get; set; }
        public int user_age { get; set; }
        public string user_gender { get; set; }
        public int credits { get; set; }
        public string ProfileStatus { get; set; }
    }
}

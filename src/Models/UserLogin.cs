namespace FenleRen.Models
{
    // Body of APIService.Login (api/user/Login).
    public class UserLogin
    {
        public string user_UniqueId { get; set; }
        public string password { get; set; }
    }
}

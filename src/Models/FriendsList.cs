/*
 * Carries one user_UniqueId string, the same field LoginResult has.
 */
namespace FenleRen.Models
{
    public class FindFriendsModel
    {
        public string user_UniqueId { get; set; }
    }
}

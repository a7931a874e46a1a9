/*
 * Plain data for a friend request: user, friend and friendship ids, request type, both names and
 * both device tokens, with no logic.
 */
using System;

namespace FenleRen.ViewModels
{
    public class FriendRequestViewModel
    {
        public Guid userid { get; set; }
        public Guid friendid { get; set; }
        public Guid friendshipid { get; set; }
        public string requesttype { get; set; }
        public string username { get; set; }
        public string friendname { get; set; }
        public string deviceToken { get; set; }
        public string friendDeviceToken { get; set; }
    }
}

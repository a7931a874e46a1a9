// Stand-in for the FenleRen backend (friends, api/user/...): friends list and its pages, friend requests (send, cancel,
// accept, decline), removal, blocks, the lists of pending requests and blocked users, and the search by unique id.
// The same rules answer both generations of routes the app calls (RootObject results, int-coded and plain-text ones).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    [Route("api/user")]
    public class FriendsController : Controller
    {
        const int PageSize = 10;
        readonly Store store;

        public FriendsController(Store store)
        {
            this.store = store;
        }

        enum Outcome { Done, NotFound, Blocked, AlreadyFriends, AlreadyRequested, AlreadyBlocked, NotFriends }

        // ---- the rules (callers hold store.Gate) ----

        Outcome Send(Guid me, Guid other, out FriendshipRecord f)
        {
            f = store.FriendshipBetween(me, other);
            if (other == me || store.FindUser(other) == null) return Outcome.NotFound;
            if (store.EitherBlocked(me, other)) return Outcome.Blocked;
            if (f != null) return f.Accepted ? Outcome.AlreadyFriends : Outcome.AlreadyRequested;
            f = new FriendshipRecord { InviteeId = me, InvitedId = other };
            store.Friendships.Add(f);
            return Outcome.Done;
        }

        // me answers the request that requester sent.
        Outcome Answer(Guid me, Guid requester, bool accept, bool block, out FriendshipRecord f)
        {
            f = store.FriendshipBetween(me, requester);
            if (f == null) return Outcome.NotFound;
            if (f.Accepted) return Outcome.AlreadyFriends;
            if (f.InviteeId == me) return Outcome.AlreadyRequested;
            if (accept) f.Accepted = true;
            else store.Friendships.Remove(f);
            if (block && store.BlockOf(me, requester) == null)
                store.Blocks.Add(new BlockRecord { BlockerId = me, BlockedId = requester });
            return Outcome.Done;
        }

        Outcome Cancel(Guid me, Guid other)
        {
            var f = store.FriendshipBetween(me, other);
            if (f == null || f.InviteeId != me) return Outcome.NotFound;
            if (f.Accepted) return Outcome.AlreadyFriends;
            store.Friendships.Remove(f);
            return Outcome.Done;
        }

        Outcome Remove(Guid me, Guid other)
        {
            var f = store.FriendshipBetween(me, other);
            if (f == null || !f.Accepted) return Outcome.NotFriends;
            store.Friendships.Remove(f);
            return Outcome.Done;
        }

        // Blocking ends the friendship or pending request between the two.
        Outcome Block(Guid me, Guid other, out BlockRecord b)
        {
            b = store.BlockOf(me, other);
            if (b != null) return Outcome.AlreadyBlocked;
            if (other == me || store.FindUser(other) == null) return Outcome.NotFound;
            store.Friendships.RemoveAll(f => (f.InviteeId == me && f.InvitedId == other) || (f.InviteeId == other && f.InvitedId == me));
            b = new BlockRecord { BlockerId = me, BlockedId = other };
            store.Blocks.Add(b);
            return Outcome.Done;
        }

        Outcome Unblock(Guid me, Guid other)
        {
            var b = store.BlockOf(me, other);
            if (b == null)
            {
                var f = store.FriendshipBetween(me, other);
                return f != null && !f.Accepted && f.InviteeId == me ? Outcome.AlreadyRequested : Outcome.NotFound;
            }
            store.Blocks.Remove(b);
            return Outcome.Done;
        }

        string PicOf(UserAccount u) =>
            string.IsNullOrEmpty(u.user_picURL) ? $"{Request.Scheme}://{Request.Host}/pictures/default_profile.png" : u.user_picURL;

        IActionResult Status(int code) => StatusCode(code);
        IActionResult Text(string text) => Content(text, "text/plain");
        bool NotMe(Guid userId) => userId != User.UserId();

        // ---- lists ----

        List<(Guid Friendid, object Item)> FriendsOf(Guid me)
        {
            return store.Friendships
                .Where(f => f.Accepted && (f.InviteeId == me || f.InvitedId == me))
                .OrderBy(f => f.Created)
                .Select(f => (f, u: store.FindUser(f.Other(me))))
                .Where(x => x.u != null)
                .Select(x => (x.u.id, (object)new
                {
                    friendshipId1 = x.f.InviteeId == me ? x.f.Id : Guid.Empty,
                    friendshipId2 = x.f.InvitedId == me ? x.f.Id : Guid.Empty,
                    Friendid = x.u.id,
                    Friendname = x.u.user_FirstName,
                    FriendPic = PicOf(x.u),
                    FriendStatus = x.u.ProfileStatus,
                }))
                .ToList();
        }

        static List<T> PageAfter<T>(List<T> all, Func<T, bool> isLast)
        {
            var i = all.FindIndex(x => isLast(x));
            return all.Skip(i + 1).Take(PageSize).ToList();
        }

        [HttpGet("loadfriendslist/userId={userId}")]
        public IActionResult LoadFriendsList(Guid userId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
            {
                var all = FriendsOf(userId);
                return Json(new { friendslistinfo = all.Take(PageSize).Select(x => x.Item).ToList(), itemcount = all.Count });
            }
        }

        [HttpGet("loadmorefriendslist/userId={userId}&lastId={lastId}")]
        public IActionResult LoadMoreFriendsList(Guid userId, Guid lastId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
            {
                var all = FriendsOf(userId);
                return Json(new { friendslistinfo = PageAfter(all, x => x.Friendid == lastId).Select(x => x.Item).ToList(), itemcount = all.Count });
            }
        }

        List<(Guid RequestId, object Item)> ReceivedOf(Guid me)
        {
            return store.Friendships
                .Where(f => !f.Accepted && f.InvitedId == me)
                .OrderBy(f => f.Created)
                .Select(f => (f, u: store.FindUser(f.InviteeId)))
                .Where(x => x.u != null)
                .Select(x => (x.f.Id, (object)new { RequestId = x.f.Id, Friendid = x.u.id, Friendname = x.u.user_FirstName, FriendPic = PicOf(x.u) }))
                .ToList();
        }

        [HttpGet("LoadPendingFriendReqList/userId={userId}")]
        public IActionResult LoadPendingFriendReqList(Guid userId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
            {
                var all = ReceivedOf(userId);
                return Json(new { friendslistinfo = all.Take(PageSize).Select(x => x.Item).ToList(), itemcount = all.Count });
            }
        }

        [HttpGet("LoadMorePendingFriendReqList/userId={userId}&lastId={lastId}")]
        public IActionResult LoadMorePendingFriendReqList(Guid userId, Guid lastId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
            {
                var all = ReceivedOf(userId);
                return Json(new { friendslistinfo = PageAfter(all, x => x.RequestId == lastId).Select(x => x.Item).ToList(), itemcount = all.Count });
            }
        }

        [HttpGet("LoadPendingFriendReqId/userId={userId}")]
        public IActionResult LoadPendingFriendReqId(Guid userId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
            {
                var pending = store.Friendships.Where(f => !f.Accepted && store.FindUser(f.Other(userId)) != null).ToList();
                return Json(new
                {
                    reqreceived = pending.Where(f => f.InvitedId == userId).Select(f => new { invitee_id = f.InviteeId }).ToList(),
                    reqsent = pending.Where(f => f.InviteeId == userId).Select(f => new { invited_id = f.InvitedId }).ToList(),
                });
            }
        }

        [HttpGet("LoadBlockedUsers/userId={userId}")]
        public IActionResult LoadBlockedUsers(Guid userId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                return Json(new
                {
                    IsBlockedBy = store.Blocks.Where(b => b.BlockedId == userId).Select(b => b.BlockerId).ToList(),
                    HasBlocked = store.Blocks.Where(b => b.BlockerId == userId).Select(b => b.BlockedId).ToList(),
                });
        }

        // Search by unique id: empty body when nobody has it or that person has blocked the caller.
        [HttpGet("findfriends/userId={userId}&friend_UniqID={uniqueId}")]
        public IActionResult FindFriends(Guid userId, string uniqueId)
        {
            if (NotMe(userId)) return Forbid();
            var u = store.FindByUniqueId(uniqueId);
            lock (store.Gate)
            {
                if (u == null || store.BlockOf(u.id, userId) != null) return Ok();
                var f = store.FriendshipBetween(userId, u.id);
                var accepted = f != null && f.Accepted;
                return Json(new
                {
                    friendfound = new[] { new { friend_id = u.id, friend_Name = u.user_FirstName, friend_Pic = PicOf(u) } },
                    frienship1 = accepted && f.InviteeId == userId ? f.Id : Guid.Empty,
                    frienship2 = accepted && f.InvitedId == userId ? f.Id : Guid.Empty,
                });
            }
        }

        // ---- first-commit routes (RootObjectFriendship / bool) ----

        [HttpPost("SendFriendRequest/userId={userId}&FriendId={friendId}")]
        public IActionResult SendFriendRequest(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                switch (Send(userId, friendId, out var f))
                {
                    case Outcome.Done: return Json(new { FriendshipId = f.Id });
                    case Outcome.AlreadyRequested: return Status(304);
                    case Outcome.AlreadyFriends: return Status(409);
                    case Outcome.Blocked: return Status(403);
                    default: return NotFound();
                }
        }

        [HttpPost("ConfirmFriendRequest/invitedId={invitedId}&inviteeId={inviteeId}")]
        public IActionResult ConfirmFriendRequest(Guid invitedId, Guid inviteeId)
        {
            if (NotMe(invitedId)) return Forbid();
            lock (store.Gate)
                switch (Answer(invitedId, inviteeId, true, false, out var f))
                {
                    case Outcome.Done: return Json(new { FriendshipId = f.Id });
                    case Outcome.AlreadyRequested: return Status(304);
                    case Outcome.AlreadyFriends: return Status(409);
                    default: return NotFound();
                }
        }

        [HttpPost("DeclineFriendRequest/invitedId={invitedId}&inviteeId={inviteeId}&Block={block}")]
        public IActionResult DeclineFriendRequest(Guid invitedId, Guid inviteeId, bool block)
        {
            if (NotMe(invitedId)) return Forbid();
            lock (store.Gate)
                switch (Answer(invitedId, inviteeId, false, block, out _))
                {
                    case Outcome.Done: return Status(201);
                    // The page that declines and blocks reads 304 ("You are already friends with this user"), the one
                    // that only declines reads 409 ("This person is already in your friends list").
                    case Outcome.AlreadyFriends: return Status(block ? 304 : 409);
                    default: return NotFound();
                }
        }

        [HttpDelete("removefriends/userId={userId}&friendId={friendId}")]
        public IActionResult RemoveFriends(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                return Remove(userId, friendId) == Outcome.Done ? Text("true") : Status(304);
        }

        [HttpPost("BlockUser/userId={userId}&FriendId={friendId}")]
        public IActionResult BlockUser(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                switch (Block(userId, friendId, out var b))
                {
                    case Outcome.Done: return Json(new { FriendshipId = b.Id });
                    case Outcome.AlreadyBlocked: return Status(304);
                    default: return NotFound();
                }
        }

        [HttpPost("UnblockUser/userId={userId}&FriendId={friendId}")]
        public IActionResult UnblockUser(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                switch (Unblock(userId, friendId))
                {
                    case Outcome.Done: return Ok();
                    case Outcome.AlreadyRequested: return Status(304);
                    default: return NotFound();
                }
        }

        // ---- int-coded routes ----

        [HttpPost("PostAddFriend/userId={userId}&friendId={friendId}")]
        public IActionResult PostAddFriend(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                switch (Send(userId, friendId, out _))
                {
                    case Outcome.Done: return Ok();
                    case Outcome.AlreadyRequested: return Status(304);
                    case Outcome.AlreadyFriends: return Status(409);
                    case Outcome.Blocked: return Status(403);
                    default: return NotFound();
                }
        }

        [HttpPost("PostBlockUser/userId={userId}&friendId={friendId}")]
        public IActionResult PostBlockUser(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                switch (Block(userId, friendId, out _))
                {
                    case Outcome.Done: return Ok();
                    case Outcome.AlreadyBlocked: return Status(304);
                    default: return NotFound();
                }
        }

        [HttpPost("PostUnblockUser/userId={userId}&friendId={friendId}")]
        public IActionResult PostUnblockUser(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                return Unblock(userId, friendId) == Outcome.Done ? Ok() : NotFound();
        }

        [HttpPost("PostFriendReqResp/userId={userId}&friendId={friendId}&accept={accept}")]
        public IActionResult PostFriendReqResp(Guid userId, Guid friendId, int accept)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                switch (Answer(userId, friendId, accept == 1, false, out _))
                {
                    case Outcome.Done: return Ok();
                    case Outcome.AlreadyFriends: return Status(409);
                    default: return NotFound();
                }
        }

        [HttpPost("PostUpdateRemoveFriend/userId={userId}&friendId={friendId}")]
        public IActionResult PostUpdateRemoveFriend(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                return Remove(userId, friendId) == Outcome.Done ? Ok() : Status(304);
        }

        // ---- plain-text routes (the text is shown to the user) ----

        [HttpPost("BlockHandler/userId={userId}&friendId={friendId}")]
        public IActionResult BlockHandler(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
            {
                if (Unblock(userId, friendId) == Outcome.Done) return Text("You have unblocked this person.");
                return Block(userId, friendId, out _) == Outcome.Done ? Text("You have blocked this person.") : Text("This person could not be found.");
            }
        }

        [HttpPost("friendremoval/userId={userId}&friendId={friendId}")]
        public IActionResult FriendRemoval(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                return Text(Remove(userId, friendId) == Outcome.Done ? "Friend removed from your friends list." : "This person is not in your friends list");
        }

        [HttpPost("friendrequest/userId={userId}&friendId={friendId}")]
        public IActionResult FriendRequest(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                switch (Send(userId, friendId, out _))
                {
                    case Outcome.Done: return Text("Friend Request Sent! You can view all sent requests and manage in Friendslist");
                    case Outcome.AlreadyRequested: return Text("A friend request has already been sent");
                    case Outcome.AlreadyFriends: return Text("This person is already in your friends list");
                    case Outcome.Blocked: return Text("You can't send a friend request to this person.");
                    default: return Text("This person could not be found.");
                }
        }

        [HttpPost("friendrequestcancel/userId={userId}&friendId={friendId}")]
        public IActionResult FriendRequestCancel(Guid userId, Guid friendId)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                switch (Cancel(userId, friendId))
                {
                    case Outcome.Done: return Text("You have cancelled this friend request.");
                    case Outcome.AlreadyFriends: return Text("You are already friends with this user");
                    default: return Text("There is no friend request to cancel.");
                }
        }

        [HttpPost("friendrequestresponse/userId={userId}&friendId={friendId}&accept={accept}")]
        public IActionResult FriendRequestResponse(Guid userId, Guid friendId, int accept)
        {
            if (NotMe(userId)) return Forbid();
            lock (store.Gate)
                switch (Answer(userId, friendId, accept == 1, false, out _))
                {
                    case Outcome.Done: return Text(accept == 1 ? "You have accepted this friend request." : "You have denied this friend request.");
                    case Outcome.AlreadyFriends: return Text("This person is already in your friends list");
                    default: return Text("There is no friend request from this person.");
                }
        }
    }
}

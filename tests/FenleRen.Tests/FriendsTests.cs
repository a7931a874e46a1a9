/*
 * Tests the friend features against the shared backend: search by unique id, requests and their
 * acceptance, the friends and pending lists with their pages of ten, blocking, and the refusal
 * texts the app keeps in the "ResponseCode" setting. Most steps call APIService directly; the
 * view-model steps check what the screens would load for whoever logged in last. So each test logs
 * in as a user before acting for them, and TwoUsers leaves the first user logged in. The UI tests
 * drive real pages headlessly on a UiLoop, posting taps and running the loop until idle before
 * asserting.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using FenleRen.Views;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace FenleRen.Tests
{
    /// <summary>
    /// xUnit runs test classes of one named collection one at a time and shares the collection's
    /// fixture among them, so these tests never overlap with other tests that log in against the
    /// same server.
    /// </summary>
    [Collection("server")]
    public class FriendsTests
    {
        /// <summary>
        /// Refused calls leave their text in this setting, so the tests read it right after the
        /// call they check; it is an empty string if nothing was ever stored.
        /// </summary>
        static string ResponseCode => CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);

        // Two registered users; the first one is logged in.
        internal static async Task<(Guid a, string aUid, Guid b, string bUid)> TwoUsers()
        {
            var (a, aUid) = await AccountTests.RegisterUser("pw");
            var (b, bUid) = await AccountTests.RegisterUser("pw");
            // The login comes after both registrations, so a is the current user when the caller
            // goes on.
            Assert.True(await APIService.Login(aUid, "pw"));
            return (a, aUid, b, bUid);
        }

        // A finds B by unique id and sends a request; B sees it among the requests and accepts; both lists then hold
        // the other with the same friendship id; blocking hides the blocker from the search and ends the friendship.
        [Fact]
        public async Task Friends_found_by_unique_id_requested_accepted_listed_and_blocked()
        {
            var (a, aUid, b, bUid) = await TwoUsers();

            var found = await APIService.FindFriend(a, bUid);
            Assert.Equal(b, found.friendfound.Single().friend_id);
            // Before any request the friendship id of the search is Guid.Empty; the same search at
            // the end of the friendship steps returns the request's id instead.
            Assert.Equal(Guid.Empty, found.frienship1);
            // The FriendshipId made here follows the pair through the pending list, the acceptance
            // and both friends lists, which the later equalities check.
            var request = await APIService.AddFriendList(a, b);
            Assert.NotEqual(Guid.Empty, request.FriendshipId);

            Assert.True(await APIService.Login(bUid, "pw"));
            // The pending view model loads for the logged-in user, b, so a shows up as the sender
            // of the one request.
            var pending = new FriendsListPendingViewModel();
            await pending.ExecuteLoadFriendsListCommand();
            Assert.Equal(a, pending.AllFriends.Single().Friendid);
            Assert.Equal(request.FriendshipId, pending.AllFriends.Single().Friendshipid);
            Assert.Equal(a, (await APIService.LoadPendingFriendReq(b)).reqreceived.Single().invitee_id);

            var accepted = await APIService.ConfirmFriendRequest(b, a);
            Assert.Equal(request.FriendshipId, accepted.FriendshipId);
            var bList = new FriendsListViewModel();
            await bList.ExecuteLoadFriendsListCommand();
            Assert.Equal((a, request.FriendshipId, "Active"), (bList.AllFriends.Single().Friendid, bList.AllFriends.Single().Friendshipid, bList.AllFriends.Single().FriendStatus));
            // After acceptance the request has left b's pending list.
            Assert.Empty((await APIService.LoadPendingFriendsList(b)).friendslistinfo);

            Assert.True(await APIService.Login(aUid, "pw"));
            var aList = new FriendsListViewModel();
            await aList.ExecuteLoadFriendsListCommand();
            Assert.Equal(b, aList.AllFriends.Single().Friendid);
            Assert.Equal(request.FriendshipId, (await APIService.FindFriend(a, bUid)).frienship1);

            Assert.NotNull(await APIService.BlockUser(a, b));
            Assert.Equal(b, (await APIService.LoadBlockedUsers(a)).HasBlocked.Single());
            // With b, a's only friend, blocked, loading the friends list returns null rather than
            // an empty result.
            Assert.Null(await aList.ExecuteLoadFriendsListCommand());
            Assert.True(await APIService.Login(bUid, "pw"));
            // The blocked user gets null when searching for the blocker.
            Assert.Null(await APIService.FindFriend(b, aUid));
            Assert.Equal(a, (await APIService.LoadBlockedUsers(b)).IsBlockedBy.Single());

            Assert.True(await APIService.Login(aUid, "pw"));
            // Unblocking empties a's HasBlocked list again, leaving both users as they were apart
            // from the ended friendship.
            Assert.True(await APIService.UnblockUser(a, b));
            Assert.Empty((await APIService.LoadBlockedUsers(a)).HasBlocked);
        }

        // Search by unique id: a person found after a friend is shown without the friend's friendship (and chat room).
        [Fact]
        public async Task A_stranger_found_after_a_friend_is_not_shown_as_a_friend()
        {
            var (a, aUid, b, bUid) = await TwoUsers();
            var (c, cUid) = await AccountTests.RegisterUser("pw");
            var request = await APIService.AddFriendList(a, b);
            Assert.True(await APIService.Login(bUid, "pw"));
            Assert.NotNull(await APIService.ConfirmFriendRequest(b, a));
            Assert.True(await APIService.Login(aUid, "pw"));

            // One view model serves both searches, so the second search must overwrite the
            // friendshipId that the first one set.
            var search = new FriendProfileViewModel();
            Assert.True(await search.FindFriendApi(a, bUid));
            Assert.Equal(request.FriendshipId, search.friendshipId);
            Assert.True(await search.FindFriendApi(a, cUid));
            // The stranger's search result resets friendshipId to Guid.Empty, so the friend's id
            // does not carry over.
            Assert.Equal((c, Guid.Empty), (search.FriendId, search.friendshipId));
        }

        // Create event -> Invite friends lists the friends as soon as the app starts (it loads them at start and login); reopened
        // with a friend chosen before, a tap takes them off; once My Friends has been opened (it clears its selection), a tap chooses one;
        // a friend chosen before and removed since is left out.
        [Fact]
        public void Invite_friends_lists_the_friends_from_the_start_and_a_tap_chooses_one()
        {
            // Installs the loop that the UI steps post to and run until idle.
            var loop = UiLoop.Install();
            ChatTests.Friends(loop, out var a, out _, out var b, out _);
            // Starting the app loads the friends list, so a popup built right after already lists
            // b without any tab being opened.
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var friend = (CollectionFriendsList)new PopUpPageFriendsList2().FindByName<CollectionView>("CVFriendsList").Items.Single();
            Assert.Equal(b, friend.Friendid);

            // FriendListDict holds the friends chosen before; with b in it, the popup opens with b
            // selected and the tap deselects b, leaving the id string empty.
            Application.Current.Properties["FriendListDict"] = new System.Collections.Generic.Dictionary<Guid, CollectionFriendsList> { [b] = friend };
            var popup = new PopUpPageFriendsList2();
            popup.FindByName<CollectionView>("CVFriendsList").SendItemTapped(0);
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            Assert.Equal("", popup.listfriendsidstr);
            // The dictionary is removed so the next popup starts with nothing chosen.
            Application.Current.Properties.Remove("FriendListDict");

            loop.Run(() => Shell.Current.GoToAsync("//FriendsListTab"));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            popup = new PopUpPageFriendsList2();
            popup.FindByName<CollectionView>("CVFriendsList").SendItemTapped(0);
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            // With nothing chosen before, the tap selects b, and listfriendsidstr then holds b's
            // id as text.
            Assert.Equal(b.ToString(), popup.listfriendsidstr);

            Assert.True(loop.Run(() => APIService.RemoveFriend(a, b)));
            // The shared friends view model is reloaded after the removal, so the popup no longer
            // has b to select from the stale dictionary.
            loop.Run(() => App._friendslistviewModel.ExecuteLoadFriendsListCommand());
            Application.Current.Properties["FriendListDict"] = new System.Collections.Generic.Dictionary<Guid, CollectionFriendsList> { [b] = friend };
            Assert.Empty(new PopUpPageFriendsList2().FindByName<CollectionView>("CVFriendsList").SelectedItems);
            Application.Current.Properties.Remove("FriendListDict");
        }

        /// <summary>
        /// After each refused call ResponseCode holds the text the pages test for. PostAddFriend
        /// returns 1 for a new request, 2 for a repeat and 0 between friends. PostBlockUser takes
        /// the blocked user first, as the refusal of BlockUser(b, a) right after it shows.
        /// BlockHandler toggles, answering "unblocked" and then "blocked".
        /// </summary>
        [Fact]
        public async Task Friend_request_refusals_carry_the_texts_the_pages_test()
        {
            var (a, _, b, bUid) = await TwoUsers();

            Assert.Equal(1, await APIService.PostAddFriend(b, a));
            Assert.Equal(2, await APIService.PostAddFriend(b, a));
            Assert.Equal("A friend request has already been sent", ResponseCode);
            // A request in the other direction is refused while b's request to a is pending.
            Assert.Null(await APIService.AddFriendList(a, b));
            Assert.Equal("There is already an existing request for this user", ResponseCode);
            Assert.False(await APIService.UnblockUser(a, b));
            Assert.Equal("A friend request has already been sent", ResponseCode);

            Assert.True(await APIService.Login(bUid, "pw"));
            Assert.NotNull(await APIService.ConfirmFriendRequest(b, a));
            Assert.Null(await APIService.ConfirmFriendRequest(b, a));
            Assert.Equal("This person is already in your friends list", ResponseCode);
            Assert.False(await APIService.DeclineFriendRequest(b, a, true));
            Assert.Equal("You are already friends with this user", ResponseCode);
            Assert.Equal(0, await APIService.PostAddFriend(a, b));
            Assert.Equal("This person is already in your friends list", ResponseCode);

            Assert.True(await APIService.RemoveFriend(b, a));
            Assert.False(await APIService.RemoveFriend(b, a));
            Assert.Equal("This person is not in your friends list", ResponseCode);
            // friendremoval returns the refusal text itself instead of a flag.
            Assert.Equal("This person is not in your friends list", await APIService.friendremoval(b, a));

            Assert.Equal(1, await APIService.PostBlockUser(a, b));
            Assert.Null(await APIService.BlockUser(b, a));
            Assert.Equal("You have already blocked this user", ResponseCode);
            Assert.Equal("You have unblocked this person.", await APIService.BlockHandler(b, a));
            Assert.Equal("You have blocked this person.", await APIService.BlockHandler(b, a));
        }

        // The Requests tab: scrolling down its list of twelve requests shows the two after the first ten.
        [Fact]
        public void The_requests_list_shows_more_when_scrolled_down()
        {
            var loop = UiLoop.Install();
            // TwoUsers is awaited through the loop because this test is synchronous.
            var (a, aUid, _, _) = loop.Run(() => TwoUsers());
            for (int i = 0; i < 12; i++)
                loop.Run(async () =>
                {
                    var (f, fUid) = await AccountTests.RegisterUser("pw");
                    Assert.True(await APIService.Login(fUid, "pw"));
                    // Each of the twelve new users logs in and sends a request to a, so a has
                    // twelve pending requests.
                    await APIService.friendrequest(f, a);
                });
            Assert.True(loop.Run(() => APIService.Login(aUid, "pw")));
            // The App is constructed so that Application.Current exists for the page, without
            // being started.
            new App();
            var page = new FriendsListPendingNav();
            loop.Run(() => page._friendslistPendingVM.ExecuteLoadFriendsListCommand());
            var list = page.FindByName<CollectionView>("CVFriendsList");
            // The list is bound to the view model's collection here so that its items can be
            // counted after the more-items load.
            list.ItemsSource = page._friendslistPendingVM.AllFriends;
            // Reaching the threshold asks for the next page; 10 loaded first plus 2 more gives the
            // 12 counted below.
            list.SendRemainingItemsThresholdReached();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Equal(12, list.ItemsSource.Cast<CollectionFriendsList>().Count());
        }

        [Fact]
        public async Task Friends_list_comes_in_pages_of_ten()
        {
            var (a, aUid, _, _) = await TwoUsers();
            for (int i = 0; i < 12; i++)
            {
                var (f, fUid) = await AccountTests.RegisterUser("pw");
                Assert.True(await APIService.Login(fUid, "pw"));
                // Each sender sees this confirmation text for a request sent.
                Assert.Equal("Friend Request Sent! You can view all sent requests and manage in Friendslist", await APIService.friendrequest(f, a));
            }
            Assert.True(await APIService.Login(aUid, "pw"));
            var pending = await APIService.LoadPendingFriendsList(a);
            // The first page holds ten requests, while itemcount reports all twelve.
            Assert.Equal((10, 12), (pending.friendslistinfo.Count, pending.itemcount));
            // The last request's RequestId is the cursor for the next page, which brings the
            // remaining two; all twelve are accepted with response 1.
            foreach (var r in pending.friendslistinfo.Concat((await APIService.LoadMorePendingFriendReqList(a, pending.friendslistinfo.Last().RequestId)).friendslistinfo))
                Assert.Equal("You have accepted this friend request.", await APIService.friendrequestresponse(a, r.Friendid, 1));

            var list = new FriendsListViewModel();
            await list.ExecuteLoadFriendsListCommand();
            // The friends list pages in the same way: ten loaded out of an itemcount of twelve.
            Assert.Equal((10, 12), (list.AllFriends.Count, list.itemcount));
            await list.ExecuteLoadMoreFriendsListCommand();
            // Distinct ids make sure the second page added the two missing friends and did not
            // repeat any of the first ten.
            Assert.Equal(12, list.AllFriends.Select(f => f.Friendid).Distinct().Count());
        }
    }
}

/*
 * Tests chat end to end against the shared test server by driving ChatRoomViewModel the way the
 * chat pages do. Friends sets up a confirmed friendship whose id serves as the private room.
 * OpenChat wires a view model to one user and room and loads its history. WaitFor pumps the UI
 * loop until live messages land. Each APIService call acts for whoever logged in last, so a test
 * logs in as a user before opening that user's chat.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenleRen.Services;
using FenleRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace FenleRen.Tests
{
    /// <summary>
    /// Tests in the server collection don't run in parallel with each other, and they share one
    /// ServerFixture instance that xUnit passes in.
    /// </summary>
    [Collection("server")]
    public class ChatTests
    {
        readonly ServerFixture fixture;
        public ChatTests(ServerFixture fixture) { this.fixture = fixture; }

        // Two friends (A logged in last); returns the friendship id, which is their private chat room.
        internal static Guid Friends(UiLoop loop, out Guid a, out string aUid, out Guid b, out string bUid)
        {
            var (ia, ua, ib, ub) = loop.Run(() => FriendsTests.TwoUsers());
            (a, aUid, b, bUid) = (ia, ua, ib, ub);
            return loop.Run(async () =>
            {
                // The request goes out for A. B then logs in to confirm it, and A logs in again so
                // that callers start as A. The id is read from the request itself, before it is
                // confirmed.
                var request = await APIService.AddFriendList(ia, ib);
                Assert.True(await APIService.Login(ub, "pw"));
                Assert.NotNull(await APIService.ConfirmFriendRequest(ib, ia));
                Assert.True(await APIService.Login(ua, "pw"));
                return request.FriendshipId;
            });
        }

        // What ProfilePageFriendTab and PrivateChatPage do when the friend's chat tab opens, for the logged-in user.
        static ChatRoomViewModel OpenChat(UiLoop loop, Guid user, string name, Guid room, string type = "FriendChatRoom")
        {
            var vm = new ChatRoomViewModel();
            // Connect runs before any user or room is set. UpdateChatServiceProperties comes only
            // after UserId, UserName, UserPic, TypeChat and ChatRoomId are filled in, so it sees
            // all of them.
            vm.ConnectCommand.Execute(null);
            vm.UserId = user;
            vm.UserName = name;
            vm.UserPic = AppSettings.DefaultProfilePicURL;
            vm.TypeChat = type;
            vm.ChatRoomId = room;
            vm.UpdateChatServiceProperties();
            vm.OnConnectedAsyncCommand.Execute(null);
            vm.GetPreviousMessagesCommand.Execute(null);
            // Up to ten seconds of loop time lets the connect, join and history commands finish
            // before the view model is handed back.
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            return vm;
        }

        /// <summary>
        /// Checks the condition before each 100 ms slice and stops after ten seconds without
        /// failing, so the caller's asserts report a timeout.
        /// </summary>
        static void WaitFor(UiLoop loop, Func<bool> condition)
        {
            var limit = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < limit)
                loop.RunUntilIdle(TimeSpan.FromMilliseconds(100));
        }

        [Fact]
        public void A_message_sent_by_one_friend_arrives_live_at_the_other_and_is_stored()
        {
            var loop = UiLoop.Install();
            var room = Friends(loop, out var a, out var aUid, out var b, out var bUid);
            var chatA = OpenChat(loop, a, "Ada", room);
            // B has to be the logged-in user before B's chat opens.
            Assert.True(loop.Run(() => APIService.Login(bUid, "pw")));
            var chatB = OpenChat(loop, b, "Bea", room);
            Assert.True(chatA.IsConnected && chatB.IsConnected);

            chatA.SendingMessageContent = "See you at eight";
            chatA.SendMessageCommand.Execute(null);
            // Both lists are awaited because the sender's own list also receives the message,
            // which is checked below.
            WaitFor(loop, () => chatB.MessageList.Any() && chatA.MessageList.Any());

            var live = chatB.MessageList.Single();
            Assert.Equal(("See you at eight", a, room), (live.messageContent, live.senderId, live.chatRoomId));
            Assert.Equal("See you at eight", chatA.MessageList.Single().messageContent);

            // A chat page bound to B's chat shows the message in its bubble.
            var page = new Views.PublicGroupChatPage { BindingContext = chatB };
            // RealizeItems builds the item views, so a single realized bubble means exactly one
            // message is shown.
            var bubble = page.FindByName<CollectionView>("LVMessage").RealizeItems().Single();
            Assert.Contains("See you at eight", bubble.Descendants().OfType<Label>().Select(l => l.Text));
            page.ChatVm.DisconnectCommand.Execute(null);

            // B opens the chat again a moment later: the stored message comes back from GetAllMessage.
            Thread.Sleep(1100);
            // Resetting the service properties empties the list, so the message seen next can only
            // come from the server.
            chatB.UpdateChatServiceProperties();
            Assert.Empty(chatB.MessageList);
            loop.Run(() => chatB.GetPreviousMessages());
            var stored = chatB.MessageList.Single();
            // Matching ids show that the stored record is the same one that was delivered live.
            Assert.Equal((live.id, "See you at eight", a), (stored.id, stored.messageContent, stored.senderId));

            chatA.DisconnectCommand.Execute(null);
            chatB.DisconnectCommand.Execute(null);
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
        }

        // As PublicGroupsDetailTab opens the group's chat: it joins the room and loads the history at once.
        [Fact]
        public void A_member_opening_the_group_chat_the_first_time_sees_the_earlier_messages()
        {
            var loop = UiLoop.Install();
            var u = loop.Run(() => GroupsTests.Users(2));
            Assert.True(loop.Run(() => APIService.Login(u[0].uid, "pw")));
            var group = new GroupsTests(fixture).PublicGroup(loop.Run(() => GroupsTests.PublicEvent("Trivia night", 3)), u);
            var chatA = OpenChat(loop, u[0].id, "Ada", group, "PublicGroupChatRoom");
            chatA.SendingMessageContent = "Table by the window";
            chatA.SendMessageCommand.Execute(null);
            // Waiting for A's own copy makes sure the message reached the server before B joins.
            WaitFor(loop, () => chatA.MessageList.Any());

            Thread.Sleep(1100);
            Assert.True(loop.Run(() => APIService.Login(u[1].uid, "pw")));
            var chatB = OpenChat(loop, u[1].id, "Bea", group, "PublicGroupChatRoom");
            // B sent nothing and joined after the message, so its one entry comes from the history
            // that OpenChat loads.
            Assert.Equal("Table by the window", Assert.Single(chatB.MessageList).messageContent);

            chatA.DisconnectCommand.Execute(null);
            chatB.DisconnectCommand.Execute(null);
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
        }

        [Fact]
        public void Chat_rooms_take_only_their_members()
        {
            var loop = UiLoop.Install();
            var room = Friends(loop, out var a, out _, out _, out _);
            var (c, cUid) = loop.Run(() => AccountTests.RegisterUser("pw"));
            // GetAllMessage is given a time one minute ahead, written in the invariant sortable
            // "s" pattern.
            var now = DateTime.UtcNow.AddMinutes(1).ToString("s", CultureInfo.InvariantCulture);

            // CheckUserInChatRoom answers with one of three strings: one for member A, one for
            // non-member C, and one for a random id that names no room.
            Assert.Equal("User in room", loop.Run(() => APIService.CheckUserInChatRoom(a, room)));
            Assert.Equal("User not in room", loop.Run(() => APIService.CheckUserInChatRoom(c, room)));
            Assert.Equal("Room does not exist", loop.Run(() => APIService.CheckUserInChatRoom(a, Guid.NewGuid())));

            var group = Guid.NewGuid();
            // Creating a group room for A with fresh ids makes A a member, as the next check
            // confirms.
            Assert.True(loop.Run(() => APIService.CreatePublicGroupChatRoom(a, group, Guid.NewGuid())));
            Assert.Equal("User in room", loop.Run(() => APIService.CheckUserInChatRoom(a, group)));
            Assert.NotNull(loop.Run(() => APIService.GetAllMessage(a, group, now)));

            // A stranger can neither read the friends' room nor join it live.
            Assert.True(loop.Run(() => APIService.Login(cUid, "pw")));
            // Logged in as C, reading the friends' room gives null rather than a message list.
            Assert.Null(loop.Run(() => APIService.GetAllMessage(c, room, now)));
            var chatC = OpenChat(loop, c, "Cy", room);
            // Joining live fails as well: instead of history, the view model puts its error text
            // into the message list.
            Assert.Contains(chatC.MessageList, m => m.messageContent == "Oop! We ran into an error");
            chatC.DisconnectCommand.Execute(null);
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
        }
    }
}

/*
 * Tests the groups area: public and private groups, their member lists, flags, votes, leaving,
 * removal of friends, matching and the screens that show them. The groups are put straight into
 * the backend's in-process Store under its Gate lock, because the tests do not run matching. The
 * rest is reached through APIService, the view models and headless pages on a UiLoop. Users,
 * PublicEvent and PublicGroup build these setups and are reused, and OpenMemberProfile brings the
 * UI tests to a member's profile. Culture changes and captured output are restored in finally
 * blocks so that they do not leak into other tests.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FenleRen.Services;
using FenleRen.ViewModels;
using FenleRen.Views;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace FenleRen.Tests
{
    // Groups come from matching (interests area); these tests put the matched users into a group in the backend's
    // store as matching does (Store.AddPublicGroup/AddPrivateGroup), then walk the groups area through the app.
    [Collection("server")]
    public class GroupsTests
    {
        /// <summary>
        /// The server fixture shared by the "server" collection; its Store is the backend's data,
        /// which the tests write to directly.
        /// </summary>
        readonly ServerFixture fixture;
        public GroupsTests(ServerFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// Registers n users one after another, all with password "pw". They come back in
        /// registration order, which the tests rely on when they index u[0], u[1] and so on.
        /// </summary>
        internal static async Task<(Guid id, string uid)[]> Users(int n)
        {
            var users = new (Guid, string)[n];
            for (var i = 0; i < n; i++) users[i] = await AccountTests.RegisterUser("pw");
            return users;
        }

        /// <summary>
        /// Creates a public Music event through the API, always in Austin, TX at "08:00:00 PM",
        /// daysFromNow days ahead, and returns its id. The cards later show this event as "Austin,
        /// TX" and "08:00 PM".
        /// </summary>
        internal static async Task<Guid> PublicEvent(string name, int daysFromNow)
        {
            var created = await APIService.CreatePublicEvent(Guid.NewGuid(), name, "Music", "5 Congress Ave", "Austin", "TX", "08:00:00 PM",
                HostingTests.Day(daysFromNow), "Live jazz downtown.", 15, "Public", AppSettings.DefaultPublicEventPicURL);
            return created.event_id;
        }

        /// <summary>
        /// Builds a public group for the event with the store's own methods, sizing it to the
        /// number of members and adding every member. It returns the new group's id. It is
        /// synchronous, so the UI tests can call it between runs of the loop.
        /// </summary>
        internal Guid PublicGroup(Guid eventId, params (Guid id, string uid)[] members)
        {
            var store = fixture.Server.Store;
            // Writes to the store go under its Gate, the lock that every direct store change in
            // these tests takes.
            lock (store.Gate)
            {
                var g = store.AddPublicGroup(eventId, members.Length);
                foreach (var m in members) g.AddMember(m.id, Guid.Empty);
                return g.id;
            }
        }

        [Fact]
        public async Task Members_see_their_public_group_and_who_is_in_it()
        {
            var u = await Users(3);
            Assert.True(await APIService.Login(u[0].uid, "pw"));
            var eventId = await PublicEvent("Jazz at the park", 4);
            var groupId = PublicGroup(eventId, u);

            Assert.True(await APIService.Login(u[1].uid, "pw"));
            var card = Assert.Single(await new GroupsViewModel().ExecuteLoadPublicGroupsCommand());
            // With three members, the card shows a group size of 3 and the event's place and time
            // in the app's formats.
            Assert.Equal(("Jazz at the park", "Austin, TX", "08:00 PM", groupId, 3), (card.Eventname, card.CityState, card.Eventtime, card.GroupID, card.Groupsize));

            var detail = new GroupDetailViewModel { GroupId = groupId, EventId = eventId };
            var members = await detail.LoadPublicGroupDetails();
            Assert.Equal(u.Select(x => x.id).OrderBy(x => x), members.Select(m => m.memberId).OrderBy(x => x));
            // A newly built group lists every member with the status "Incomplete".
            Assert.All(members, m => Assert.Equal("Incomplete", m.GroupStatus));

            // Someone outside the group sees nothing of it.
            var outsider = (await Users(1))[0];
            Assert.True(await APIService.Login(outsider.uid, "pw"));
            // GetPublicGroupMembers returns null for a user who is not in the group.
            Assert.Null(await APIService.GetPublicGroupMembers(outsider.id, groupId));
        }

        [Fact]
        public async Task Flags_votes_and_leaving_a_public_group()
        {
            var u = await Users(4);
            Assert.True(await APIService.Login(u[0].uid, "pw"));
            var groupId = PublicGroup(await PublicEvent("Salsa class", 2), u);

            // Flags: removed once most of the other members flagged them.
            Assert.Equal("flagged but not deleted", await APIService.FlagPublicGroupMember(u[0].id, groupId, u[3].id));
            // A second flag from the same member is refused and does not count again.
            Assert.Equal("user already flagged", await APIService.FlagPublicGroupMember(u[0].id, groupId, u[3].id));
            Assert.True(await APIService.Login(u[1].uid, "pw"));
            // Of the three members other than u[3], two have now flagged u[3], which is most of
            // them, so u[3] is removed and three members remain.
            Assert.Equal("flagged and deleted", await APIService.FlagPublicGroupMember(u[1].id, groupId, u[3].id));
            Assert.Equal(3, (await APIService.GetPublicGroupMembers(u[1].id, groupId)).groupmembers.Count);

            // Votes: the group closes when every member voted.
            Assert.Equal("Vote Recorded", await APIService.VoteClosePublicGroup(u[1].id, groupId));
            // A repeat vote is refused with "Already Voted" and is not counted twice.
            Assert.Equal("Already Voted", await APIService.VoteClosePublicGroup(u[1].id, groupId));
            Assert.True(await APIService.Login(u[2].uid, "pw"));
            Assert.Equal("Vote Recorded", await APIService.VoteClosePublicGroup(u[2].id, groupId));
            Assert.True(await APIService.Login(u[0].uid, "pw"));
            // The third vote comes from the last of the three remaining members, so the group
            // closes and its status becomes "Complete".
            Assert.Equal("Group Closed", await APIService.VoteClosePublicGroup(u[0].id, groupId));
            Assert.Equal("Complete", (await APIService.GetPublicGroupMembers(u[0].id, groupId)).groupmembers[0].GroupStatus);

            // Leaving: the group is gone from the user's list.
            Assert.True(await APIService.RemoveGroupOnly(u[0].id, groupId, "False"));
            // The user's public groups, paged from Guid.Empty, no longer include the group.
            Assert.Empty((await APIService.GetAllPublicGroupsChunks(u[0].id, Guid.Empty)).selectedevent);
            // Leaving a second time returns false.
            Assert.False(await APIService.RemoveGroupOnly(u[0].id, groupId, "False"));
        }

        // Two members came as friends: they leave together, once most of the two others flagged them.
        [Fact]
        public async Task Flagging_and_removing_a_member_follow_one_rule()
        {
            var u = await Users(4);
            Assert.True(await APIService.Login(u[0].uid, "pw"));
            var groupId = PublicGroup(await PublicEvent("Bowling", 2), u);
            var friendGroup = Guid.NewGuid();
            // Giving u[2] and u[3] the same FriendGroupId makes them one pair: the flags on either
            // count for both, and they leave together.
            lock (fixture.Server.Store.Gate)
                foreach (var m in u.Skip(2)) fixture.Server.Store.PublicGroups[groupId].Member(m.id).FriendGroupId = friendGroup;

            Assert.False(await APIService.DeletePublicGroupMember(u[2].id, groupId));      // one flag is not most: refused, no flag kept
            // u[0]'s flag on u[2] is one of the two needed.
            Assert.Equal("flagged but not deleted", await APIService.FlagPublicGroupMember(u[0].id, groupId, u[2].id));
            Assert.True(await APIService.Login(u[1].uid, "pw"));
            // u[1]'s flag on u[3], the friend of u[2], makes two flags from the two others, so
            // both friends are removed and only u[0] and u[1] remain.
            Assert.Equal("flagged and deleted", await APIService.FlagPublicGroupMember(u[1].id, groupId, u[3].id));
            Assert.Equal(new[] { u[0].id, u[1].id }.OrderBy(x => x), (await APIService.GetPublicGroupMembers(u[1].id, groupId)).groupmembers.Select(m => m.memberId).OrderBy(x => x));
        }

        [Fact]
        public async Task The_host_sees_flags_and_removes_guests_of_a_private_group()
        {
            var u = await Users(3);
            var (host, guests) = (u[0], u.Skip(1).ToArray());
            Assert.True(await APIService.Login(host.uid, "pw"));
            var eventId = await HostingTests.HostPrivateEvent(host.id, "Wine tasting", 8);
            Guid groupId;
            var store = fixture.Server.Store;
            lock (store.Gate)
            {
                // A private group of size 4 hosted by host, holding the two guests.
                var g = store.AddPrivateGroup(eventId, host.id, 4);
                foreach (var m in guests) g.AddMember(m.id, Guid.Empty);
                groupId = g.id;
            }

            Assert.True(await APIService.Login(guests[0].uid, "pw"));
            Assert.Single((await APIService.GetAllPrivateGroupsChunks(guests[0].id, Guid.Empty)).selectedevent);
            // In a private group a flag is only recorded, and a repeat from the same guest is
            // refused.
            Assert.Equal("flagged", await APIService.FlagPrivateGroupMember(guests[0].id, guests[1].id, groupId));
            Assert.Equal("user already flagged", await APIService.FlagPrivateGroupMember(guests[0].id, guests[1].id, groupId));
            // A guest may not remove a member; the call answers "error".
            Assert.Equal("error", await APIService.DeletePrivateGroupMember(guests[0].id, groupId, guests[1].id.ToString()));

            Assert.True(await APIService.Login(host.uid, "pw"));
            Assert.Equal(groupId, Assert.Single((await APIService.GetAllOwnerGroupsChunks(host.id, Guid.Empty)).selectedevent).GroupID);
            var detail = new GroupDetailViewModel { GroupId = groupId, EventId = eventId, OwnerId = host.id };
            var members = await detail.LoadPrivateGroupDetails();
            // The host's detail view counts the flags per member: the flagged guest has one and
            // the guest who flagged has none.
            Assert.Equal(1, members.Single(m => m.memberId == guests[1].id).Flagged);
            Assert.Equal(0, members.Single(m => m.memberId == guests[0].id).Flagged);

            // DeletePrivateGroupMember takes the member's id as a string. The host's removal
            // leaves only guests[0].
            Assert.Equal("user deleted", await APIService.DeletePrivateGroupMember(host.id, groupId, guests[1].id.ToString()));
            Assert.Equal(guests[0].id, Assert.Single((await APIService.GetPrivateGroupMembers(host.id, eventId, groupId)).groupmembers).memberId);
            // Deleting the whole group empties the host's hosted-group list.
            Assert.True(await APIService.DeletePrivateGroup(host.id, groupId));
            Assert.Empty((await APIService.GetAllOwnerGroupsChunks(host.id, Guid.Empty)).selectedevent);
        }

        // A member opens another's profile from the member list (as PublicGroupMembersView.GuestTapped does): their tastes
        // are listed by name, and the first flag in a group of four is recorded without removing them.
        [Fact]
        public void A_members_profile_lists_their_tastes_and_a_first_flag_is_recorded()
        {
            var loop = UiLoop.Install();
            var u = loop.Run(() => Users(4));
            Assert.True(loop.Run(() => APIService.Login(u[0].uid, "pw")));
            var eventId = loop.Run(() => PublicEvent("Board game night", 3));
            var groupId = PublicGroup(eventId, u);
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // others holds every member except the viewer u[0]; the profile page is given this
            // list of group members.
            var others = loop.Run(() => new GroupDetailViewModel { GroupId = groupId, EventId = eventId }.LoadPublicGroupDetails()).Where(m => m.memberId != u[0].id).ToList();
            loop.Run(() => App._friendprofileviewModel.LoadUserProfile(u[1].id));   // the tastes; the pictures are in blob storage (none here)
            var page = new ProfilePageUserGroup(AppSettings.DefaultProfilePicURL, u[1].id, others, groupId);
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            // The first page of the taste carousel holds one list whose only entry is "Comedy".
            Assert.Equal("Comedy", page.FindByName<CarouselView>("CVPref").RealizeItems()[0].Descendants().OfType<ListView>().Single().Items.Single());

            // Screen.Answers answers the app's dialogs in the order they are queued; here the flag
            // confirmation.
            Screen.Answers.Enqueue("Confirm");
            // Post queues the click on the loop without waiting, and RunUntilIdle then runs it
            // together with its dialog.
            loop.Post(() => page.FlagUser_Clicked(page, EventArgs.Empty));
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            var members = loop.Run(() => APIService.GetPublicGroupMembers(u[0].id, groupId)).groupmembers;
            // One flag out of the three other members is not most, so all four stay and the flag
            // is stored under the flagger's id.
            Assert.Equal(4, members.Count);
            Assert.Equal(u[0].id.ToString(), members.Single(m => m.memberId == u[1].id).memberFlagged);
        }

        // My Groups lists a member's twelve groups in pages: opened a second time, it still asks for the next page once (the
        // groups list is reloaded once per page that came); its date filter shows the group of the day picked.
        [Fact]
        public void My_groups_filters_by_day_and_asks_for_the_next_page_once_however_often_it_was_opened()
        {
            var loop = UiLoop.Install();
            var u = loop.Run(() => Users(2));
            Assert.True(loop.Run(() => APIService.Login(u[0].uid, "pw")));
            for (var i = 0; i < 12; i++)
                PublicGroup(loop.Run(() => PublicEvent("Quiz night " + i, 3 + i)), u);
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // Groups, then My Friends, then Groups again: the groups page is opened twice before
            // its paging is checked.
            foreach (var route in new[] { "//GroupsTab", "//FriendsListTab", "//GroupsTab" })
            {
                loop.Run(() => Shell.Current.GoToAsync(route));
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            }
            var page = Assert.IsType<GroupsPage>(Screen.TopPage());

            // On a phone set to German dates, a date picked shows the group of that day.
            var culture = CultureInfo.CurrentCulture;
            // German short dates put the day first, which the date filter has to read correctly.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Today plus 4 days matches only group 1, whose event is 3 + 1 = 4 days ahead.
                page.Descendants().OfType<DatePicker>().Single().Date = DateTime.Today.AddDays(4);
                Assert.Equal("Quiz night 1", ((Models.CollectionPublicGroups)Assert.Single(page.Descendants().OfType<ListView>().First().Items)).Eventname);
            }
            finally { CultureInfo.CurrentCulture = culture; }
            var clearFilters = page.Descendants().OfType<Frame>().Single(f => (f.Content as Label)?.Text == "Clear filters");
            // Clearing the filters brings back the full first page before the paging is checked.
            clearFilters.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(clearFilters);

            var pages = 0;
            // Counts the reloads that the groups list is sent while its items are realized.
            MessagingCenter.Subscribe<string>(this, "ReloadCvPublic", _ => pages++);
            page.Descendants().OfType<ListView>().First().RealizeItems();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            MessagingCenter.Unsubscribe<string>(this, "ReloadCvPublic");
            // Although the page was opened twice, realizing the items asks for the next page only
            // once.
            Assert.Equal(1, pages);
        }

        // The app started, the group's member list open, and the profile of the member tapped in it.
        static ProfilePageUserGroup OpenMemberProfile(UiLoop loop, Guid groupId, Guid eventId, int days, Guid memberId, out PublicGroupMembersView page)
        {
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // The member list of a four-member "Incomplete" group whose event is days ahead.
            page = new PublicGroupMembersView { GroupId = groupId, EventId = eventId, GroupSize = 4, GroupStatus = "Incomplete", EventDay = HostingTests.Day(days) };
            // shown copies page, because a C# lambda cannot use an out parameter.
            var shown = page;
            loop.Run(() => Shell.Current.Navigation.PushAsync(shown));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var list = page.FindByName<CollectionView>("CvMembers");
            // Selecting a member in the list opens their profile, which is on top once the loop is
            // idle.
            list.SelectedItem = list.Items.Cast<Models.PublicGroupMembers>().Single(m => m.memberId == memberId);
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            return Assert.IsType<ProfilePageUserGroup>(Screen.TopPage());
        }

        // A member removes another from the member list, through their profile (the second flag removes them); the list and
        // the group's size follow; Keep Matching reads the day; and the member can then leave the group.
        [Fact]
        public void A_member_removed_from_the_list_and_then_leaving_the_group()
        {
            var loop = UiLoop.Install();
            var u = loop.Run(() => Users(4));
            Assert.True(loop.Run(() => APIService.Login(u[0].uid, "pw")));
            var eventId = loop.Run(() => PublicEvent("Pottery class", 5));
            var groupId = PublicGroup(eventId, u);
            loop.Run(() => UserBlobStorageService.UploadUserBlob(new System.IO.MemoryStream(new byte[] { 1 }), ".png", u[1].id, null, "profilepic"));   // a profile opens with its picture
            Assert.True(loop.Run(() => APIService.Login(u[2].uid, "pw")));
            // u[2]'s earlier flag on u[1] is the first of the two needed out of three others.
            Assert.Equal("flagged but not deleted", loop.Run(() => APIService.FlagPublicGroupMember(u[2].id, groupId, u[1].id)));
            Assert.True(loop.Run(() => APIService.Login(u[0].uid, "pw")));
            var profile = OpenMemberProfile(loop, groupId, eventId, 5, u[1].id, out var page);
            var list = page.FindByName<CollectionView>("CvMembers");
            var groupSize = 0;   // what the groups list is told
            // Records the size that the groups list is sent after a removal.
            MessagingCenter.Subscribe<Models.Public_Group>(this, "EditGroupMembers", g => groupSize = g.group_size);
            // Two confirmations are queued for the flag that removes the member.
            Screen.Answers.Enqueue("Confirm");
            Screen.Answers.Enqueue("Confirm");
            // u[0]'s flag is the second of three others flagging u[1], which is most, so u[1] is
            // removed.
            loop.Post(() => profile.FlagUser_Clicked(profile, EventArgs.Empty));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // After the removal the app returns to the member list. The list leaves out the viewer
            // u[0], so u[2] and u[3] remain.
            Assert.Same(page, Screen.TopPage());
            Assert.Equal(new[] { u[2].id, u[3].id }.OrderBy(x => x), list.Items.Cast<Models.PublicGroupMembers>().Select(m => m.memberId).OrderBy(x => x));
            // Four members less the one removed gives a group size of 3.
            Assert.Equal(3, groupSize);
            MessagingCenter.Unsubscribe<Models.Public_Group>(this, "EditGroupMembers");

            // On a phone set to German dates, Keep Matching looks for new members (nobody else is interested).
            var (culture, screen) = (CultureInfo.CurrentCulture, Screen.Out);
            var shown = new System.IO.StringWriter();
            (CultureInfo.CurrentCulture, Screen.Out) = (new CultureInfo("de-DE"), shown);
            try
            {
                // Keep Matching runs under a German culture, which the day it reads must survive
                // without errors.
                loop.Post(() => page.FindByName<ImageButton>("MatchBtn").SendClicked());
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            }
            finally { (CultureInfo.CurrentCulture, Screen.Out) = (culture, screen); }
            Assert.Empty(loop.Errors);
            // The message appears in the captured screen output.
            Assert.Contains("No new match found", shown.ToString());

            // The answer picks leaving the group while keeping the interest in the event, after
            // which u[0]'s public groups list is empty.
            Screen.Answers.Enqueue("Leave this group but keep my interest to this event active");
            loop.Post(() => page.FindByName<ImageButton>("LeaveGroupBtn").SendClicked());
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Empty(loop.Errors);
            Assert.Empty(loop.Run(() => APIService.GetAllPublicGroupsChunks(u[0].id, Guid.Empty)).selectedevent);
        }

        // Two members came as friends; one was flagged before. The flag that removes the other removes both from the member list.
        [Fact]
        public void Members_flagged_out_with_their_friend_leave_the_list_together()
        {
            var loop = UiLoop.Install();
            var u = loop.Run(() => Users(4));
            Assert.True(loop.Run(() => APIService.Login(u[0].uid, "pw")));
            var eventId = loop.Run(() => PublicEvent("Karaoke", 6));
            var groupId = PublicGroup(eventId, u);
            var friendGroup = Guid.NewGuid();
            lock (fixture.Server.Store.Gate)
                foreach (var m in u.Skip(2)) fixture.Server.Store.PublicGroups[groupId].Member(m.id).FriendGroupId = friendGroup;
            loop.Run(() => UserBlobStorageService.UploadUserBlob(new System.IO.MemoryStream(new byte[] { 1 }), ".png", u[3].id, null, "profilepic"));   // a profile opens with its picture
            // u[0]'s earlier flag on u[2] is one of the two needed from the two other members.
            Assert.Equal("flagged but not deleted", loop.Run(() => APIService.FlagPublicGroupMember(u[0].id, groupId, u[2].id)));
            Assert.True(loop.Run(() => APIService.Login(u[1].uid, "pw")));
            var profile = OpenMemberProfile(loop, groupId, eventId, 6, u[3].id, out var page);
            var list = page.FindByName<CollectionView>("CvMembers");
            Screen.Answers.Enqueue("Confirm");
            // u[1]'s flag on u[3] is the second flag on the friend pair, so both go at once.
            loop.Post(() => profile.FlagUser_Clicked(profile, EventArgs.Empty));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Same(page, Screen.TopPage());
            // The viewer u[1] is not listed, so u[0] is the only member left in the list.
            Assert.Equal(u[0].id, Assert.Single(list.Items.Cast<Models.PublicGroupMembers>()).memberId);
        }

        // A member removes a friend from the friend's profile in their group: My Friends no longer lists them.
        [Fact]
        public void A_friend_removed_from_their_group_profile_leaves_my_friends()
        {
            var loop = UiLoop.Install();
            ChatTests.Friends(loop, out _, out _, out var b, out _);
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // Starting the app loaded b into the shared friends view model.
            Assert.Contains(App._friendslistviewModel.AllFriends, f => f.Friendid == b);
            loop.Run(() => App._friendprofileviewModel.LoadUserProfile(b));
            var page = new ProfilePageUserGroup(AppSettings.DefaultProfilePicURL, b, new System.Collections.Generic.List<Models.PublicGroupMembers>(), Guid.Empty);
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            var label = page.FindByName<Label>("RemoveAddFriendLabel");
            // Since b is a friend, the profile offers "Remove friend".
            Assert.Equal("Remove friend", label.Text);
            Screen.Answers.Enqueue("Confirm");
            // The tap recognizer sits on the label's parent view, so the tap is sent there.
            loop.Post(() => ((View)label.Parent).GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped((View)label.Parent));
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            Assert.Empty(loop.Errors);
            // The removal shows in the same shared view model that My Friends uses.
            Assert.DoesNotContain(App._friendslistviewModel.AllFriends, f => f.Friendid == b);
        }

        // A member reports someone they blocked, from their profile: the report mail carries the whole name, '&' and all.
        [Fact]
        public void Reporting_a_blocked_member_mails_their_whole_name()
        {
            var loop = UiLoop.Install();
            // The name contains '&', which must survive being put into the report mail.
            var (tom, _) = loop.Run(() => AccountTests.RegisterUser("pw", "Tom & Jerry"));
            var (me, myUid) = loop.Run(() => AccountTests.RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(myUid, "pw")));
            // PostBlockUser takes the blocked user first: me blocks tom.
            Assert.Equal(1, loop.Run(() => APIService.PostBlockUser(tom, me)));
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            loop.Run(() => App._friendprofileviewModel.LoadUserProfile(tom));
            var page = new ProfilePageUserGroup(AppSettings.DefaultProfilePicURL, tom, new System.Collections.Generic.List<Models.PublicGroupMembers>(), Guid.Empty);
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            var console = Console.Out;
            var shown = new System.IO.StringWriter();
            // Opening the mail is written to the console as a "[browser] " line, so console output
            // is captured for it.
            Console.SetOut(shown);
            try
            {
                // The two answers pick Report and then the reason.
                Screen.Answers.Enqueue("Report");
                Screen.Answers.Enqueue("Harassment");
                loop.Post(() => page.ToolbarItems.Single().Activate());
                loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            }
            finally { Console.SetOut(console); }
            // Substring(10) drops the 10-character "[browser] " prefix and leaves the mail URI.
            var mail = new Uri(shown.ToString().Split('\n').Single(l => l.StartsWith("[browser] ")).Substring(10).Trim());
            // ParseQueryString decodes the body parameter; an '&' left unencoded in the name would
            // cut the body short and fail this check.
            Assert.Contains("reported Tom & Jerry for Harassment", System.Web.HttpUtility.ParseQueryString(mail.Query)["body"]);
        }

        // The host opens a matched private group from the hosted groups (OwnerGroupsDetailTab): its Event tab shows
        // the event and Match on its Group tab looks for guests; from a guest's profile, a friend request sent can be cancelled, and
        // blocking a guest who is not a friend gives no error, and unblocking them offers to block again.
        [Fact]
        public void The_host_sees_the_matched_event_and_blocks_a_guest_who_is_not_a_friend()
        {
            var loop = UiLoop.Install();
            var u = loop.Run(() => Users(3));
            Assert.True(loop.Run(() => APIService.Login(u[0].uid, "pw")));
            var eventId = loop.Run(() => HostingTests.HostPrivateEvent(u[0].id, "Wine tasting", 8));
            Guid groupId;
            var store = fixture.Server.Store;
            lock (store.Gate)
            {
                // A private group of size 4 hosted by u[0], holding the two other users.
                var g = store.AddPrivateGroup(eventId, u[0].id, 4);
                foreach (var m in u.Skip(1)) g.AddMember(m.id, Guid.Empty);
                groupId = g.id;
            }
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var hosted = new OwnerGroupsViewModel();
            var card = Assert.Single(loop.Run(() => hosted.ExecuteLoadOwnerGroupsCommand()));
            // Selecting the hosted group's card opens its detail tabs, with the Event tab on top.
            loop.Post(() => hosted.OnOwnerGroupSelected(card));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var tab = Assert.IsType<OwnerDetailPagePostMatch>(Screen.TopPage());
            Assert.Equal(("Wine tasting", "1 Main St", "An evening of board games with new people."),
                (tab.FindByName<Editor>("PrivateEventTitleEditor").Text, tab.FindByName<Label>("EventAddress").Text, tab.FindByName<Editor>("EventDescription").Text));
            // Eight days ahead plus 19.5 hours is 7:30 PM on that day, the event's time.
            Assert.Equal(DateTime.Today.AddDays(8).AddHours(19.5), tab.FindByName<DatePicker>("EventDay").Date + tab.FindByName<TimePicker>("EventTime").Time);
            // Preferences: a min age mistyped as "25." and then a max age typed; confirming warns about the age.
            void Tap(string name) { var frame = tab.FindByName<Frame>(name); ((TapGestureRecognizer)frame.GestureRecognizers[0]).SendTapped(frame); }
            // Opens the preferences, types the min age "25." and a max age, then confirms them.
            Tap("btnUpdatePref");
            tab.FindByName<Entry>("MinAge").SendTyped("25.");
            tab.FindByName<Entry>("MaxAge").SendTyped("40");
            Tap("btnConfirmUpdate");
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // "25." is taken as an age below 18, so confirming shows the warning.
            Assert.Equal("Guests must be at least 18!", tab.FindByName<Label>("WarningAge").Text);
            // On a phone set to Swedish the new time (after midnight) goes to the backend in the app's format; the hosted
            // groups' day filter finds the group, their afternoon filter doesn't.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Swedish uses a 24-hour clock, and the saved time must still reach the backend in the
            // app's format.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("sv-SE");
            var time = tab.FindByName<TimePicker>("EventTime");
            // The time is changed between Focus and Unfocus, as it would be while the picker is
            // being edited.
            time.Focus();
            // 00:15 is after midnight; it comes back from the backend below as "12:15:00 AM".
            time.Time = new TimeSpan(0, 15, 0);
            time.Unfocus();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var groups = new OwnerGroups();
            loop.Run(() => Shell.Current.Navigation.PushAsync(groups));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            groups.Descendants().OfType<DatePicker>().Single().Date = DateTime.Today.AddDays(8);
            // Filtering on the event's day finds the one hosted group.
            var onTheDay = groups.Descendants().OfType<ListView>().Single().ItemsSource.Cast<object>().Count();
            groups.Descendants().OfType<Picker>().Single(p => p.Title == "Time").SelectedItem = "Afternoon";
            // With the time at 00:15, the afternoon filter finds nothing.
            var inTheAfternoon = groups.Descendants().OfType<ListView>().Single().ItemsSource.Cast<object>().Count();
            loop.Run(() => Shell.Current.Navigation.PopAsync());
            System.Globalization.CultureInfo.CurrentCulture = culture;
            Assert.Equal((1, 0), (onTheDay, inTheAfternoon));
            // Reads the hosted events from today on to see the time as saved.
            var saved = loop.Run(() => APIService.GetAllOwnerEvents(u[0].id, HostingTests.Day(0), Guid.Empty)).ownerevents.Single();
            Assert.Equal("12:15:00 AM", saved.private_event_Time);

            // On a phone set to German dates, Match on the Group tab looks for guests (nobody else is interested yet).
            var membersTab = ((TabbedPage)tab.Parent).Children.OfType<PrivateGroupMembersView>().Single();
            ((TabbedPage)tab.Parent).CurrentPage = membersTab;
            // Lets the Group tab appear before Match is clicked.
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            var screen = Screen.Out;
            var shown = new System.IO.StringWriter();
            (CultureInfo.CurrentCulture, Screen.Out) = (new CultureInfo("de-DE"), shown);
            try
            {
                loop.Post(() => membersTab.MatchClicked(membersTab, EventArgs.Empty));
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            }
            finally { (CultureInfo.CurrentCulture, Screen.Out) = (culture, screen); }
            Assert.Empty(loop.Errors);
            // With no other users interested, matching reports that no match was found yet.
            Assert.Contains("No match found yet", shown.ToString());

            var members = loop.Run(() => new GroupDetailViewModel { GroupId = groupId, EventId = eventId, OwnerId = u[0].id }.LoadPrivateGroupDetails());
            // The host opens the profile of guest u[2] from the private group's members.
            var profile = new ProfilePageUserGroupPrivate(AppSettings.DefaultProfilePicURL, u[2].id, members, groupId, u[0].id);
            loop.Run(() => Shell.Current.Navigation.PushAsync(profile));

            var friendLabel = profile.Descendants().OfType<Label>().Single(l => l.Text == "Add friend");
            var friendButton = ((View)friendLabel.Parent).GestureRecognizers.OfType<TapGestureRecognizer>().Single();
            Screen.Answers.Enqueue("Send Friend Request");
            loop.Post(() => friendButton.SendTapped((View)friendLabel.Parent));
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            // After the request is sent, the label offers to cancel it.
            Assert.Equal("Cancel\nFriend Request", friendLabel.Text);
            Screen.Answers.Enqueue("Cancel friend Request");
            loop.Post(() => friendButton.SendTapped((View)friendLabel.Parent));
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            Assert.Equal("Add friend", friendLabel.Text);
            // Cancelling removes the request, so the host's sent requests are empty again.
            Assert.Empty(loop.Run(() => APIService.LoadPendingFriendReq(u[0].id)).reqsent);

            Screen.Answers.Enqueue("Block");
            loop.Post(() => profile.ToolbarItems.Single().Activate());
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            Assert.Empty(loop.Errors);
            // Blocking a guest who is not a friend runs without errors and adds them to
            // App.HasBlocked.
            Assert.Contains(u[2].id, App.HasBlocked);
            // The toolbar item now offers unblocking; after the unblock it offers blocking again.
            Assert.Equal("Unblock/Report", profile.ToolbarItems.Single().Text);
            Screen.Answers.Enqueue("Unblock");
            loop.Post(() => profile.ToolbarItems.Single().Activate());
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            Assert.DoesNotContain(u[2].id, App.HasBlocked);
            Assert.Equal("Block/Report", profile.ToolbarItems.Single().Text);
        }
    }
}

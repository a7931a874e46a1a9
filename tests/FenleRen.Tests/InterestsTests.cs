/*
 * Tests interests and matching against the test server. Helpers register users with a chosen age
 * and credit count by writing into the server's store under its Gate lock, create public events
 * and post public interests. The tests then either call APIService directly or drive the interest
 * view models and pages through the UI loop. Users switch by logging in: As keeps each user's
 * unique id for that, and the helpers' comments say who is logged in afterwards, so call order
 * decides who acts. The nested Pages class reuses Login through an outer instance and runs in its
 * own "pages" collection.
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
    /// Being in the "server" collection gives this class the ServerFixture that its constructor
    /// receives.
    /// </summary>
    [Collection("server")]
    public class InterestsTests
    {
        const string Pw = "pw";
        /// <summary>
        /// A JSON array of genders used as the default preference. The invite test checks that it
        /// lands in the store as the single gender "Female".
        /// </summary>
        const string Women = "[\"Female\"]";
        readonly ServerFixture fixture;

        public InterestsTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Today's date plus a fixed midnight time: Day(3) is three days ahead at "12:00:00 AM".
        /// </summary>
        static string Day(int days) => DateTime.Now.AddDays(days).ToString("MM/dd/yyyy") + " 12:00:00 AM";

        /// <summary>
        /// Reads a user's credits straight from the server's store, under the same Gate lock that
        /// the writers in Login take.
        /// </summary>
        int Credits(Guid id)
        {
            lock (fixture.Server.Store.Gate) return fixture.Server.Store.Users[id].Credits;
        }

        /// <summary>
        /// Maps each user id to the unique id that login needs. It is static and concurrent because
        /// the static helpers read it, and xUnit creates a new test-class instance for each test.
        /// </summary>
        static readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, string> ids = new System.Collections.Concurrent.ConcurrentDictionary<Guid, string>();
        /// <summary>
        /// Logs in as a user made by Login and fails the test if the login is refused.
        /// </summary>
        static async Task As(Guid id) => Assert.True(await APIService.Login(ids[id], Pw));

        // A registered user (Ada, Female) of this age with these credits, logged in.
        async Task<Guid> Login(int age = 30, int credits = 5)
        {
            // Age and credits are written into the store after registration, 30 and 5 by default,
            // so matching sees those values. The new user is logged in when this returns.
            var (id, uniqueId) = await AccountTests.RegisterUser(Pw);
            ids[id] = uniqueId;
            lock (fixture.Server.Store.Gate)
            {
                fixture.Server.Store.Users[id].user_age = age;
                fixture.Server.Store.Users[id].Credits = credits;
            }
            await As(id);
            return id;
        }

        // a sends b a friend request and b accepts; a is logged in after.
        static async Task Befriend(Guid a, Guid b)
        {
            // a must be logged in to send the request, and b logs in to confirm it.
            Assert.NotNull(await APIService.AddFriendList(a, b));
            await As(b);
            Assert.NotNull(await APIService.ConfirmFriendRequest(b, a));
            await As(a);
        }

        /// <summary>
        /// Creates a public "Jazz night" at 08:00:00 PM on Day(days), of the given type, and
        /// returns its event id. A negative days value makes a past event.
        /// </summary>
        static async Task<Guid> PublicEvent(int days = 3, string type = "Music") =>
            (await APIService.CreatePublicEvent(Guid.NewGuid(), "Jazz night", type, "1 Main St", "Austin", "TX", "08:00:00 PM", Day(days),
                "Live jazz", 0, "Public", AppSettings.DefaultPublicEventPicURL)).event_id;

        /// <summary>
        /// Posts a public interest by user in ev with the given age and group-size ranges, dated
        /// today. Returns the API's string: an interest id that parses as a Guid on success, or
        /// "false" when the interest is refused.
        /// </summary>
        static Task<string> Interest(Guid user, Guid ev, int ageMin, int ageMax, int sizeMin = 2, int sizeMax = 4, string gender = Women) =>
            APIService.InterestPublic(user, ev, 0, null, Guid.Empty, "user", gender, ageMin, ageMax, sizeMin, sizeMax, Day(0), Guid.Empty, "", "", "", true);

        [Fact]
        public async Task Users_who_fit_each_others_preferences_are_matched_into_one_group_and_pay_a_credit()
        {
            // bea, aged 32, wants ages 25 to 35. Alone, she has no one to match with.
            var bea = await Login(age: 32);
            var ev = await PublicEvent();
            Assert.True(Guid.TryParse(await Interest(bea, ev, 25, 35), out _));
            Assert.Equal("no match", (await APIService.PublicMatching(bea, ev, false)).APIres);

            // ada, aged 30, wants ages 30 to 40. Each age lies in the other's range: 30 is in
            // 25-35 and 32 is in 30-40.
            var ada = await Login(age: 30);
            Assert.True(Guid.TryParse(await Interest(ada, ev, 30, 40), out _));
            // The hold is checked free, set around the matching run and removed after it.
            Assert.False(await APIService.CheckPublicMatchingHold(ev));
            Assert.True(await APIService.SetPublicMatchingHold(ev));
            var res = await APIService.PublicMatching(ada, ev, false);
            Assert.True(await APIService.RemovePublicMatchingHold(ev));

            Assert.Equal("matched", res.APIres);
            Assert.Equal(new[] { ada, bea }.OrderBy(x => x), res.Group.groupmembers.Select(m => m.UserId).OrderBy(x => x));
            Assert.Equal("Incomplete", res.Group.groupmembers.First().GroupStatus);   // 2 of at most 4
            Assert.True(await APIService.CheckIsMatchedPublicInterest(ada, ev));
            // Both users started with 5 credits, so 4 each shows one credit paid for the match.
            Assert.Equal(4, Credits(ada));
            Assert.Equal(4, Credits(bea));

            // once both voted to close it, the group takes no one new, whoever runs the matching
            var groupId = res.Group.groupmembers[0].GroupId;
            // The first vote is recorded and the second closes the group.
            Assert.Equal("Vote Recorded", await APIService.VoteClosePublicGroup(ada, groupId));
            await As(bea);
            Assert.Equal("Group Closed", await APIService.VoteClosePublicGroup(bea, groupId));
            // cleo, aged 31, fits bea's range, yet neither cleo's matching run nor bea's adds
            // anyone to the closed group.
            var cleo = await Login(age: 31);
            await Interest(cleo, ev, 25, 35);
            Assert.Equal("no match", (await APIService.PublicMatching(cleo, ev, false)).APIres);
            await As(bea);
            Assert.Equal("no match", (await APIService.PublicMatching(bea, ev, false)).APIres);
        }

        [Fact]
        public async Task My_interests_are_listed_active_paused_and_past_with_details_until_deleted()
        {
            var ada = await Login();
            var ev = await PublicEvent();
            // The returned string parses to the interest id used below for the detail, pause and
            // delete calls.
            var id = Guid.Parse(await Interest(ada, ev, 25, 45, 3, 5));
            // now is local time in the app's format and is the reference time the list calls take.
            var now = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");

            var active = await APIService.GetAllPublicInterests(ada, now, Guid.Empty);
            Assert.Equal(ev, Assert.Single(active.interests).Eventid);
            Assert.Equal("Unmatched", active.interests[0].MatchingStatus);
            var detail = await APIService.GetPublicInterestDetail(ada, id);
            Assert.Equal((25, 45, 3, 5), (detail.SelectedPublicInterest.age_min, detail.SelectedPublicInterest.age_max,
                detail.SelectedPublicInterest.group_min, detail.SelectedPublicInterest.group_max));
            Assert.Equal("Jazz night", detail.SelectedPublicEvent.public_event_Name);

            // Pausing moves the interest from the active list to the paused list.
            Assert.True(await APIService.PauseStartInterestPublic(id));
            Assert.Empty((await APIService.GetAllPublicInterests(ada, now, Guid.Empty)).interests);
            Assert.Single((await APIService.GetPausedPublicInterests(ada, now, Guid.Empty)).interests);
            // Five days from now, the event three days ahead is in the past, so the past list
            // holds it.
            Assert.Single((await APIService.GetPastPublicInterests(ada, DateTime.Now.AddDays(5).ToString("MM/dd/yyyy hh:mm:ss tt"), Guid.Empty)).interests);

            Assert.True(await APIService.DeleteInterestPublic(id));
            Assert.False(await APIService.CheckPublicInterest(ada, ev));
        }

        // My Interests: after more interests were loaded, blocking a friend reloads the list from the first interest.
        [Fact]
        public void My_interests_reload_from_the_first_after_loading_more()
        {
            var loop = UiLoop.Install();
            var ada = loop.Run(() => Login());
            // Creates twelve interests, in events 1 to 12 days ahead.
            for (var days = 1; days <= 12; days++) loop.Run(async () => await Interest(ada, await PublicEvent(days), 25, 45));
            var interests = new InterestsViewModel();
            var first = loop.Run(() => interests.ExecuteLoadPublicInterestsCommand()).Select(i => i.Eventid).ToList();
            // Loading more returns a list of 12 here.
            Assert.Equal(12, loop.Run(() => interests.ExecuteLoadMorePublicInterestsCommand()).Count);
            // The message is posted to the loop with a random string as its sender. Once the loop
            // drains, the list must again start with the first page's events, in order.
            loop.Post(() => MessagingCenter.Send(Guid.NewGuid().ToString(), "ReloadPublicInt"));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Equal(first, interests.PublicInterests.Select(i => i.Eventid));
        }

        // My Interests, paused: an interest deleted on its details page leaves the paused list.
        [Fact]
        public void A_paused_interest_deleted_leaves_the_paused_list()
        {
            var loop = UiLoop.Install();
            var ada = loop.Run(() => Login());
            var ev = loop.Run(() => PublicEvent());
            // The interest is created and paused at once, so the paused list holds exactly one
            // item.
            loop.Run(async () => Assert.True(await APIService.PauseStartInterestPublic(Guid.Parse(await Interest(ada, ev, 25, 45)))));
            var interests = new InterestsViewModel();
            Assert.Single(loop.Run(() => interests.ExecuteLoadPausedPublicInterestsCommand()));
            // DeletePublicInt is sent with the event id as its sender, after which the paused list
            // must be empty.
            loop.Post(() => MessagingCenter.Send(ev.ToString(), "DeletePublicInt"));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Empty(interests.PausedPublicInterests);
        }

        // The interested users page: with six other people interested, scrolling down shows the sixth after the first five.
        [Fact]
        public async Task The_interested_users_page_loads_more_after_the_first_five()
        {
            var ada = await Login();
            var ev = await PublicEvent();
            // Six more users, each logged in by Login, signal interest in the same event, and ada
            // then logs back in.
            for (var i = 0; i < 6; i++) await Interest(await Login(), ev, 25, 45);
            await As(ada);
            var id = await Interest(ada, ev, 25, 45);
            // BrowseToInterest holds ada's interest id for the detail view model. The calls below
            // run in order: OnAppearing, loading the id, then the list.
            CrossSettings.Current.AddOrUpdateValue("BrowseToInterest", id);
            var detail = new InterestsDetailViewModel();
            detail.OnAppearing();
            await detail.LoadPublicInterestId();
            await detail.ExecuteLoadIntUsersListCommand();
            // The first load gives five users and loading more gives six.
            Assert.Equal(5, detail.ListIntUserGroupsImage.Count);
            await detail.ExecuteLoadMoreIntUsersListCommand();
            Assert.Equal(6, detail.ListIntUserGroupsImage.Count);
        }

        // PopUpPagePublicPref refuses with its own text when Max age is left empty, or typed and cleared again.
        [Fact]
        public void Saying_interested_without_a_max_age_is_refused_by_the_page()
        {
            var loop = UiLoop.Install();
            loop.Run(() => Login());
            var page = new PopUpPagePublicPref();
            page.FindByName<Entry>("MinAgePicker").Text = "25";
            page.FindByName<Picker>("MinSizePicker").SelectedIndex = 0;
            page.FindByName<Picker>("MaxSizePicker").SelectedIndex = 2;
            // null and "" stand for a max age never typed and one typed and then cleared. Each
            // must show the page's own text and raise no error.
            foreach (var maxAge in new[] { null, "" })
            {
                page.FindByName<Entry>("MaxAgePicker").Text = maxAge;
                page.FindByName<Button>("btnCreatePublicInterest").SendClicked();
                loop.RunUntilIdle(TimeSpan.FromSeconds(5));
                Assert.Empty(loop.Errors);
                Assert.Equal("Please complete all fields", page.FindByName<Label>("InterestStatus").Text);
            }
        }

        [Fact]
        public async Task Matching_follows_preferences_credits_and_the_one_interest_rule()
        {
            // old, aged 50, wants ages 25 to 60.
            var old = await Login(age: 50);
            var ev = await PublicEvent();
            await Interest(old, ev, 25, 60);
            var ada = await Login(age: 30);
            await Interest(ada, ev, 25, 35);
            // a second interest in the same event is refused with the text the page shows
            Assert.Equal("false", await Interest(ada, ev, 25, 35));
            // The refusal text is read back from the ResponseCode setting.
            Assert.Equal("You already signaled your interest for this event", CrossSettings.Current.GetValueOrDefault("ResponseCode", ""));
            // 50 is outside 25-35 even loosened by 5 years: no match
            Assert.Equal("no match", (await APIService.PublicMatching(ada, ev, false)).APIres);

            // 38 is outside 25-35 but within the loosened range: a group that loosely fits
            var near = await Login(age: 38);
            // Loosened by 5, ada's range 25-35 becomes 20-40, which holds 38, and near's own range
            // 25-35 holds ada's 30.
            await Interest(near, ev, 25, 35);
            var res = await APIService.PublicMatching(near, ev, false);
            // old stays out of the group because 50 exceeds even the loosened upper bound of 40.
            Assert.Equal("extended matched", res.APIres);
            Assert.Equal(new[] { ada, near }.OrderBy(x => x), res.Group.groupmembers.Select(m => m.UserId).OrderBy(x => x));

            // a user without credits is not matched
            var ev2 = await PublicEvent();
            // broke has 0 credits. rich has the default 5 and a range that fits, yet no match
            // comes of it.
            var broke = await Login(age: 30, credits: 0);
            await Interest(broke, ev2, 25, 35);
            var rich = await Login(age: 30);
            await Interest(rich, ev2, 25, 35);
            Assert.Equal("no match", (await APIService.PublicMatching(rich, ev2, false)).APIres);
        }

        [Fact]
        public async Task The_host_matches_guests_who_fit_the_private_events_preferences()
        {
            var guest = await Login(age: 30);
            var young = await Login(age: 19);
            var host = await Login(age: 40);
            // A private event for women. The 21 among the arguments is the host's minimum age that
            // the check on the 19-year-old refers to.
            var ev = await APIService.CreatePrivateEvent(Guid.NewGuid(), host, "Board games", "Games", "2 Oak St", "Austin", "TX", "07:00:00 PM", Day(4),
                "Bring snacks", 0, AppSettings.DefaultPrivateEventPicURL, "Private", Women, 3, 1, 35, 21, 0, "", Guid.Empty);
            // Before anyone signals interest, matching answers "No interest".
            Assert.Equal("No interest", (await APIService.PrivateMatching(host, ev.id, false)).message);

            await As(guest);
            Assert.True(await APIService.InterestPrivate2(guest, ev.id, 0, null, Guid.Empty, "user", Day(0)));
            await As(young);
            Assert.True(await APIService.InterestPrivate2(young, ev.id, 0, null, Guid.Empty, "user", Day(0)));

            await As(host);
            // As the host, the 30-year-old guest is matched into a group whose status is
            // "Incomplete".
            var res = await APIService.PrivateMatching(host, ev.id, false);
            Assert.Equal("matched", res.message);
            Assert.Equal("Incomplete", res.MatchingStatus);
            Assert.True(await APIService.CheckIsMatchedPrivateInterest(guest, ev.id));
            Assert.False(await APIService.CheckIsMatchedPrivateInterest(young, ev.id));   // 19 is under the host's 21
            // A second matching run finds no one left to match.
            Assert.Equal("no match found", (await APIService.PrivateMatching(host, ev.id, false)).message);
        }

        // As ItemDetailPage checks after a private interest: no list when the user comes alone, else the friends and the user.
        [Fact]
        public async Task Friends_credits_are_checked_for_the_friends_who_come_along()
        {
            // friend starts with no credits.
            var friend = await Login(credits: 0);
            var ada = await Login();
            // A null list, meaning the user comes alone, passes the check.
            Assert.True(await APIService.CheckEnoughFriendsCreditsPrivate(ada, null));
            await Befriend(ada, friend);
            // The list holds comma-separated ids, friend then ada. friend's 0 credits make the
            // check fail.
            Assert.False(await APIService.CheckEnoughFriendsCreditsPrivate(ada, friend + "," + ada));
            // One credit written into the store is enough for the check to pass.
            lock (fixture.Server.Store.Gate) fixture.Server.Store.Users[friend].Credits = 1;
            Assert.True(await APIService.CheckEnoughFriendsCreditsPrivate(ada, friend + "," + ada));
        }

        // As InterestDetailPage does: the user posts the invited friend's interest, then updates each one's preferences.
        [Fact]
        public async Task A_user_brings_a_friend_into_an_interest_and_updates_the_friend_groups_preferences()
        {
            var friend = await Login();
            var ada = await Login();
            await Befriend(ada, friend);
            var ev = await PublicEvent();
            await Interest(ada, ev, 25, 35);
            // Still logged in as ada after Befriend, the interest is posted for friend with a
            // comma-separated member list, a new friend-group id and the "friend group" type.
            var id = Guid.Parse(await APIService.InterestPublic(friend, ev, 2, friend + "," + ada, Guid.NewGuid(), "friend group", Women, 25, 35, 2, 4,
                Day(0), Guid.Empty, "", "", "", true));
            // Each member's preferences are changed to ages 28 to 40 and group sizes 3 to 5.
            foreach (var user in new[] { ada, friend })
                Assert.True(await APIService.UpdatePublicIntPref(user, ev, 28, 40, 3, 5, Women));

            // friend logs in to read that interest back.
            await As(friend);
            var mine = (await APIService.GetPublicInterestDetail(friend, id)).SelectedPublicInterest;
            Assert.Equal((28, 40, 3, 5), (mine.age_min, mine.age_max, mine.group_min, mine.group_max));
        }

        // My Interests' pages go on working after their test: they run with the pages test, last.
        [Collection("pages")]
        public class Pages
        {
            /// <summary>
            /// The outer instance gives these tests the instance method Login, which needs the
            /// fixture.
            /// </summary>
            readonly InterestsTests outer;
            readonly ServerFixture fixture;

            public Pages(ServerFixture fixture)
            {
                this.fixture = fixture;
                outer = new InterestsTests(fixture);
            }

            // My Interests: the type filter names the types as the events carry them and shows the interests of that type.
            [Fact]
            public void My_interests_filtered_by_type_show_the_interests_of_that_type()
            {
                var loop = UiLoop.Install();
                var ada = loop.Run(() => outer.Login());
                // Creates one interest in a "Sporting events" event and one in a "Music" event.
                foreach (var type in new[] { "Sporting events", "Music" })
                    loop.Run(async () => await Interest(ada, await PublicEvent(type: type), 25, 45));
                new App().SendStart();
                // After navigating to the interests tab, the current page is a TabbedPage whose
                // InterestsPage child holds the lists.
                loop.Run(() => Shell.Current.GoToAsync("//InterestsTab"));
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                var page = ((TabbedPage)Shell.Current.CurrentPage).Children.OfType<InterestsPage>().Single();
                // Choosing the type on the "Event type" picker must narrow the first list to the
                // single sporting interest.
                page.Descendants().OfType<Picker>().Single(p => p.Title == "Event type").SelectedItem = "Sporting events";
                var shown = page.Descendants().OfType<ListView>().First().ItemsSource.Cast<CollectionPublicInt>();
                Assert.Equal("Sporting events", Assert.Single(shown).EventType);
            }

            // My Interests, paused and past: however often a tab has appeared, reaching the end of its list loads the next page once.
            [Fact]
            public void The_paused_and_past_tabs_load_their_next_page_once_however_often_they_appeared()
            {
                var loop = UiLoop.Install();
                var ada = loop.Run(() => outer.Login());
                // Creates eleven paused interests, 3 to 13 days ahead, and eleven past ones, 3 to
                // 13 days back: one more than the ten items the first page shows.
                for (int i = 0; i < 11; i++)
                    loop.Run(async () =>
                    {
                        Assert.True(await APIService.PauseStartInterestPublic(Guid.Parse(await Interest(ada, await PublicEvent(days: 3 + i), 25, 45))));
                        await Interest(ada, await PublicEvent(days: -3 - i), 25, 45);
                    });
                new App().SendStart();
                loop.Run(() => Shell.Current.GoToAsync("//InterestsTab"));
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                var tabs = (TabbedPage)Shell.Current.CurrentPage;
                // Each pair gives a tab's title and the message counted as one load of that tab's
                // next page.
                foreach (var (tab, loaded) in new[] { ("Paused", "ReloadCvPausedPublic"), ("Past", "ReloadCvPastPublic") })
                {
                    var page = tabs.Children.Single(p => p.Title == tab);
                    // The tab is shown and left twice before being shown a third time, so it has
                    // appeared three times.
                    for (int i = 0; i < 2; i++)
                    {
                        tabs.CurrentPage = page;
                        loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                        tabs.CurrentPage = tabs.Children[0];
                    }
                    tabs.CurrentPage = page;
                    loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                    // loads counts the tab's message from here on. The subscriber object is
                    // unsubscribed afterwards so that later tests' messages are not counted.
                    int loads = 0;
                    var counter = new object();
                    MessagingCenter.Subscribe<string>(counter, loaded, _ => loads++);
                    // Realizing the ten items of the first page reaches the end of the list, and
                    // draining the loop lets any next-page load run.
                    Assert.Equal(10, page.Descendants().OfType<ListView>().First().RealizeItems().Count);
                    loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                    MessagingCenter.Unsubscribe<string>(counter, loaded);
                    // There must be exactly one load, however many times the tab appeared.
                    Assert.Equal(1, loads);
                }
            }

            // Interest details, active or paused -> Invite friends: two friends chosen at once join the user's friend group, with the
            // interest's genders.
            [Fact]
            public void Friends_invited_from_an_interest_join_its_friend_group_with_its_preferences()
            {
                var loop = UiLoop.Install();
                // Both friends are registered before ada, so ada is the one logged in for the
                // befriending and the interests.
                var friends = new[] { loop.Run(() => outer.Login()), loop.Run(() => outer.Login()) };
                var ada = loop.Run(() => outer.Login());
                foreach (var friend in friends) loop.Run(() => Befriend(ada, friend));
                var events = new[] { loop.Run(() => PublicEvent()), loop.Run(() => PublicEvent()) };
                loop.Run(() => Interest(ada, events[0], 25, 45));
                // The second event's interest is paused, so the invite is tried from both an
                // active interest and a paused one.
                Assert.True(loop.Run(async () => await APIService.PauseStartInterestPublic(Guid.Parse(await Interest(ada, events[1], 25, 45)))));
                new App().SendStart();
                // Each pair holds an event and the load that lists its interest: the active list
                // for the first event, the paused list for the second.
                foreach (var (ev, load) in new (Guid, Func<InterestsViewModel, Task<System.Collections.Generic.List<CollectionPublicInt>>>)[]
                    { (events[0], vm => vm.ExecuteLoadPublicInterestsCommand()), (events[1], vm => vm.ExecuteLoadPausedPublicInterestsCommand()) })
                {
                    var interests = new InterestsViewModel();
                    interests.OnPublicInterestSelected(loop.Run(() => load(interests)).Single());
                    loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                    Shell.Current.CurrentPage.FindByName<Button>("InviteFriends").SendClicked();
                    loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                    var invite = (InterestInviteFriendsList)Shell.Current.CurrentPage;
                    // Both friends are tapped, and the queued "Confirm" answers the question asked
                    // when going back.
                    foreach (var i in new[] { 0, 1 }) invite.FindByName<CollectionView>("CVFriendsList").SendItemTapped(i);
                    Screen.Answers.Enqueue("Confirm");
                    invite.FindByName<Button>("btnGoBack").SendClicked();
                    loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                    // The store must hold three interests in the event, ada's and the two
                    // friends', all under one FriendGroupId and with "Female" as the only gender.
                    lock (fixture.Server.Store.Gate)
                    {
                        var group = fixture.Server.Store.PublicInterests.Values.Where(i => i.public_event_id == ev).ToList();
                        Assert.Equal(3, group.Count);
                        Assert.Single(group.Select(i => i.FriendGroupId).Distinct());
                        Assert.All(group, i => Assert.Equal(new[] { "Female" }, i.Genders));
                    }
                }
            }

            // The browse page: its first type list names the types as the events carry them, and the filter lists that type.
            [Fact]
            public void Browsing_filtered_by_type_from_the_first_type_list_shows_events_of_that_type()
            {
                var loop = UiLoop.Install();
                loop.Run(() => outer.Login());
                foreach (var type in new[] { "Sporting events", "Music" })
                    loop.Run(() => PublicEvent(days: 1, type: type));
                new App().SendStart();
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                // After start, Shell's current page is the browse page.
                var page = (ContentPage)Shell.Current.CurrentPage;
                page.FindByName<Picker>("TypePicker").SelectedItem = "Sporting events";
                var apply = page.FindByName<Frame>("ButtonApplyFilters");
                // The tap is posted to the loop so that the filter runs there.
                loop.Post(() => ((TapGestureRecognizer)apply.GestureRecognizers[0]).SendTapped(apply));
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                var shown = page.FindByName<ListView>("CollectionPublicEvents").ItemsSource.Cast<CollectionPublicEvents>().ToList();
                // NotEmpty keeps the All check from passing on an empty list.
                Assert.NotEmpty(shown);
                Assert.All(shown, e => Assert.Equal("Sporting events", e.type));
            }

            // A past private interest shows the event's price, as its view model loads it.
            [Fact]
            public void A_past_private_interest_shows_the_event_price()
            {
                var loop = UiLoop.Install();
                var host = loop.Run(() => outer.Login(age: 40));
                // Creates a private event five days back with a price of 25.
                var ev = loop.Run(() => APIService.CreatePrivateEvent(Guid.NewGuid(), host, "Wine tasting", "Bars", "2 Oak St", "Austin", "TX", "07:00:00 PM", Day(-5),
                    "Texan wines", 25, AppSettings.DefaultPrivateEventPicURL, "Private", Women, 3, 1, 35, 21, 0, "", Guid.Empty));
                var guest = loop.Run(() => outer.Login());
                // The guest's interest is dated six days back, the day before the event.
                Assert.True(loop.Run(() => APIService.InterestPrivate2(guest, ev.id, 0, null, Guid.Empty, "user", Day(-6))));
                new App().SendStart();
                var interests = new InterestsViewModel();
                // Selecting the single past private interest opens its page, where the price label
                // must read "$25".
                interests.OnPrivateInterestSelected(loop.Run(() => interests.ExecuteLoadPastPrivateInterestsCommand()).Single());
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                Assert.Equal("$25", Shell.Current.CurrentPage.FindByName<Label>("EventPrice").Text);
            }

            // IntUsersListDetail: after the group page of another interest was opened and left, the first message of a pre-match chat
            // runs the handler of the page open only, which records the temporary chat.
            [Fact]
            public void A_first_pre_match_message_records_the_chat_of_the_group_page_open()
            {
                var loop = UiLoop.Install();
                // bea, aged 50 and wanting 45 to 60, signals interest in both events. ada, aged
                // 30, wants 25 to 35, so no match forms and each group list holds a single item.
                var bea = loop.Run(() => outer.Login(age: 50));
                var events = new[] { loop.Run(() => PublicEvent()), loop.Run(() => PublicEvent()) };
                foreach (var ev in events) loop.Run(() => Interest(bea, ev, 45, 60));
                var ada = loop.Run(() => outer.Login());
                foreach (var ev in events) loop.Run(() => Interest(ada, ev, 25, 35));
                new App().SendStart();
                var interests = new InterestsViewModel();
                loop.Run(() => interests.ExecuteLoadPublicInterestsCommand());
                // Selects ada's interest in ev, opens its interested-users list through
                // IntListTapped, selects its only group and returns the page this leads to.
                IntUsersListDetail OpenGroup(Guid ev)
                {
                    interests.OnPublicInterestSelected(interests.PublicInterests.Single(i => i.Eventid == ev));
                    loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                    ((InterestDetailPage)Shell.Current.CurrentPage).IntListTapped(null, EventArgs.Empty);
                    loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                    var groups = Shell.Current.CurrentPage.FindByName<CollectionView>("CvMembers");
                    groups.SelectedItem = groups.ItemsSource.Cast<object>().Single();
                    loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                    return (IntUsersListDetail)Shell.Current.CurrentPage;
                }
                OpenGroup(events[0]);
                // Three pops undo the three pages that OpenGroup pushed.
                for (int i = 0; i < 3; i++)
                {
                    loop.Run(() => Shell.Current.Navigation.PopAsync());
                    loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                }
                var open = OpenGroup(events[1]);
                // ChatClicked opens the pre-match chat, which must be connected before the first
                // message is sent.
                open.ChatClicked(open, EventArgs.Empty);
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                Assert.True(open.PreMatchChatPage.ChatVm.IsConnected);
                open.PreMatchChatPage.ChatVm.SendingMessageContent = "Hi!";
                open.PreMatchChatPage.ChatVm.SendMessageCommand.Execute(null);
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                Assert.Empty(loop.Errors);
                // Only ada's interest in the second event records the temporary chat, as bea's id
                // and the page's NewPreMatchId joined by a colon. The first event's interest stays
                // empty.
                lock (fixture.Server.Store.Gate)
                    Assert.Equal(new[] { "", bea + ":" + open.NewPreMatchId }, events.Select(ev =>
                        fixture.Server.Store.PublicInterests.Values.Single(i => i.user_id == ada && i.public_event_id == ev).PendingInvit_TempChat));
            }
        }
    }
}

/*
 * Checks event creation, browsing, filters, keyword search and detail loading against the shared
 * test server, through APIService and the browse and detail view models. SignedIn registers a
 * fresh user and logs in, so whichever call ran last decides whose view the next request gets; the
 * tests use this to switch between host and guest. Each test makes up a city with a random suffix
 * so that events from other tests can't appear, and Public and Private create events there with
 * dates formatted by When. The nested Pages class starts the whole App under a UiLoop and edits
 * the server's store directly to set up its cases.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace FenleRen.Tests
{
    [Collection("server")]
    public class EventsTests
    {
        static async Task<Guid> SignedIn(int age = 30, string gender = "Female")
        {
            var id = Guid.NewGuid();
            // The login name is "ev" plus ten hex digits of a fresh id and also prefixes the
            // e-mail, so every registration is unique. Age and gender are the values the
            // private-event tests vary.
            var uniqueId = "ev" + id.ToString("N").Substring(0, 10);
            Assert.True(await APIService.Register(id, "Host" + age, uniqueId, uniqueId + "@example.org", "pw", "user", age, gender, "Austin", "78701", "TX",
                "I like long walks, board games and going to concerts with new people around town.",
                "Comedy", "Drama", "Fiction", "Jazz", "Tennis", "Engineer", "Chess", "Hiking", "Calm", "Single", "Deep",
                "", "Your first pet?", "Rex", "Your first city?", "Paris", 1, DateTime.Now.ToString()));
            // Logging in makes this new user the one that later calls act for.
            Assert.True(await APIService.Login(uniqueId, "pw"));
            return id;
        }

        // As CreateEvent formats them: "MM/dd/yyyy hh:mm:ss tt" and "hh:mm:ss tt".
        static (string day, string time) When(int days, int hour)
        {
            // For example, When(2, 20) gives the day two days from today at 08:00:00 PM and the
            // time "08:00:00 PM". Because hh is a 12-hour clock, the tt designator is required.
            var d = DateTime.Today.AddDays(days).AddHours(hour);
            return (d.ToString("MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture), d.ToString("hh:mm:ss tt", CultureInfo.InvariantCulture));
        }

        static Task<created_event_id> Public(string name, string type, string city, int days, int hour, string address = "1 Main St")
        {
            var (day, time) = When(days, hour);
            // Each call creates a new event id. The address has a default so that the
            // similar-event test can fix it.
            return APIService.CreatePublicEvent(Guid.NewGuid(), name, type, address, city, "TX", time, day,
                "A long enough description of the event so that the page accepts it as written.", 15, "Public", AppSettings.DefaultPublicEventPicURL);
        }

        static Task<Private_Event> Private(Guid host, string name, string city, string genders, int agemin, int agemax)
        {
            var (day, time) = When(3, 19);
            // Always three days ahead at 19:00, which the detail page shows as "07:00 PM". The API
            // takes the age bounds maximum first, then minimum.
            return APIService.CreatePrivateEvent(Guid.NewGuid(), host, name, "Bars", "5 Oak Ave", city, "TX", time, day,
                "A long enough description of the private event so that the page accepts it.", 0, AppSettings.DefaultPrivateEventPicURL,
                "Private", genders, 6, 2, agemax, agemin, 1, "", Guid.Empty);
        }

        /// <summary>
        /// The city is lowercased and the state given as "tx"; the tests show these still match
        /// events created in mixed case.
        /// </summary>
        static ItemsViewModel Browser(string city) => new ItemsViewModel { user_City = city.ToLower(), user_State = "tx" };

        [Fact]
        public async Task Browsing_public_events_lists_the_city_from_today_by_date_with_filters_and_keywords()
        {
            var city = "Elgin" + Guid.NewGuid().ToString("N").Substring(0, 6);
            await SignedIn();
            // Of the four events, only the first two are in the browsed city from today on: one is
            // dated yesterday, and one is in a city whose name merely starts with this one.
            Assert.NotNull(await Public("Jazz night", "Music", city, 2, 20));
            Assert.NotNull(await Public("Stand-up comedy", "Comedy", city, 1, 10));
            Assert.NotNull(await Public("Yesterday's fair", "Festivals", city, -1, 10));
            Assert.NotNull(await Public("Jazz elsewhere", "Music", city + "x", 1, 20));

            await SignedIn(25, "Male");
            var vm = Browser(city);
            var all = await vm.ExecuteLoadPublicEventsCommand(false);
            // Results come back in date order: the comedy tomorrow comes before the jazz night in
            // two days.
            Assert.Equal(new[] { "Stand-up comedy", "Jazz night" }, all.Select(e => e.name));
            Assert.Equal(city + ", TX", all[0].CityState);
            // The stored "10:00:00 AM" comes back shortened to hours and minutes.
            Assert.Equal("10:00 AM", all[0].time);

            // The filter arguments are time of day and type, with "none" as no filter. The 20:00
            // event counts as night and the comedy is the only Comedy. No Music event is in the
            // morning, and that empty result comes back as null.
            Assert.Equal(new[] { "Jazz night" }, (await vm.ExecuteLoadPublicEventsCommand(true, "Night", "none")).Select(e => e.name));
            Assert.Equal(new[] { "Stand-up comedy" }, (await vm.ExecuteLoadPublicEventsCommand(true, "none", "Comedy")).Select(e => e.name));
            Assert.Null(await vm.ExecuteLoadPublicEventsCommand(true, "Morning", "Music"));
            // Keyword search ignores case. "Jazz elsewhere" is left out because of its city.
            Assert.Equal(new[] { "Jazz night" }, (await vm.ExecuteLoadPublicEventsKeywordsCommand("JAZZ")).Select(e => e.name));

            // the detail page's view model
            CrossSettings.Current.AddOrUpdateValue("BrowseToEvent", all[1].id.ToString());
            // The id travels through the BrowseToEvent setting, which LoadPublicEventId reads.
            // all[1] is the jazz night.
            var detail = new ItemDetailViewModel();
            await detail.LoadPublicEventId();
            Assert.Equal(("Jazz night", "Music", city, "1 Main St"), (detail.Name, detail.Type, detail.City, detail.Address));
        }

        // Keywords are sent as typed: "C#" finds the event that names it, not every event holding a "c".
        [Fact]
        public async Task Keywords_with_a_hash_are_searched_whole()
        {
            var city = "Elgin" + Guid.NewGuid().ToString("N").Substring(0, 6);
            await SignedIn();
            Assert.NotNull(await Public("C# meetup", "Community", city, 1, 18));
            Assert.NotNull(await Public("Comedy club", "Comedy", city, 1, 20));

            Assert.Equal(new[] { "C# meetup" }, (await Browser(city).ExecuteLoadPublicEventsKeywordsCommand("C#")).Select(e => e.name));
        }

        [Fact]
        public async Task Private_events_are_listed_to_guests_who_fit_the_hosts_age_and_gender()
        {
            var city = "Taylor" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var host = await SignedIn(40, "Male");
            // The host is a 40-year-old man, and the event admits female and non-binary guests
            // aged 25 to 35, with the genders given as a JSON array.
            var created = await Private(host, "Rooftop drinks", city, "[\"Female\",\"Non-binary\"]", 25, 35);
            Assert.Equal(host, created.ownerid);
            Assert.Null(await Browser(city).ExecuteLoadPrivateEventsCommand(false));                // not to its host

            await SignedIn(45, "Female");
            Assert.Null(await Browser(city).ExecuteLoadPrivateEventsCommand(false));               // too old

            await SignedIn(30, "Female");
            var seen = await Browser(city).ExecuteLoadPrivateEventsCommand(false);
            Assert.Equal("Rooftop drinks", Assert.Single(seen).name);
            Assert.Equal(new[] { "Rooftop drinks" }, (await Browser(city).ExecuteLoadPrivateEventsKeywordsCommand("rooftop")).Select(e => e.name));
            // The event is at 19:00, so the morning filter leaves nothing and yields null.
            Assert.Null(await Browser(city).ExecuteLoadPrivateEventsCommand(true, "Morning", "none"));

            CrossSettings.Current.AddOrUpdateValue("BrowseToEvent", created.id.ToString());
            var detail = new ItemDetailViewModel();
            await detail.LoadPrivateEventId();
            Assert.Equal(("Rooftop drinks", "Host40", host, 25, 35, "07:00 PM"), (detail.Name, detail.OwnerName, detail.OwnerId, detail.AgeMin, detail.AgeMax, detail.Time));
            // The JSON gender list is shown one gender per line.
            Assert.Equal("Female\nNon-binary", detail.GenderList);
        }

        // Browsing private events, loading more, then reloading the list (a friend blocked, a filter applied) starts from the first.
        [Fact]
        public async Task Private_events_reload_from_the_first_after_loading_more()
        {
            var city = "Manor" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var host = await SignedIn(40, "Male");
            for (var i = 0; i < 12; i++) Assert.NotNull(await Private(host, "Party " + i, city, "[\"Female\"]", 25, 35));

            await SignedIn(30, "Female");
            var vm = Browser(city);
            var first = (await vm.ExecuteLoadPrivateEventsCommand(false)).Select(e => e.id).ToList();
            // Loading more returns the whole list so far, all twelve events.
            Assert.Equal(12, (await vm.ExecuteLoadMorePrivateEventsCommand(false, "none", "none")).Count);
            // A plain reload must return the first page's ids again, in the same order.
            Assert.Equal(first, (await vm.ExecuteLoadPrivateEventsCommand(false)).Select(e => e.id));
        }

        [Fact]
        public async Task Creating_a_public_event_warns_of_a_similar_one_the_same_day()
        {
            var city = "Round Rock" + Guid.NewGuid().ToString("N").Substring(0, 6);
            await SignedIn();
            var (day, time) = When(4, 18);
            // Before the event exists, nothing matches that place and time.
            Assert.Null(await APIService.CheckSimilarPublicEvent("Chess club", "9 Elm St", city, "TX", time, day));
            var created = await Public("Chess club", "Community", city, 4, 18, "9 Elm St");

            // A different name at the same address, city and day still counts as similar and
            // returns the existing event.
            var similar = await APIService.CheckSimilarPublicEvent("Chess meetup", "9 Elm St", city, "TX", time, day);
            Assert.Equal((created.event_id, "Chess club"), (similar.id, similar.public_event_Name));
            var (nextDay, _) = When(5, 18);
            Assert.Null(await APIService.CheckSimilarPublicEvent("Chess club", "9 Elm St", city, "TX", time, nextDay));
        }

        [Fact]
        public async Task Event_routes_page_by_ten_and_refuse_bad_input_and_missing_tokens()
        {
            var city = "Hutto" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var host = await SignedIn();
            // Run i is dated i+1 days ahead at 08:00, so date order is the same as Run 0 through
            // Run 11.
            for (var i = 0; i < 12; i++) Assert.NotNull(await Public("Run " + i, "Sports", city, 1 + i, 8));

            var vm = Browser(city);
            // A page holds ten events, while pubitemcount reports the full total of twelve.
            Assert.Equal(10, (await vm.ExecuteLoadPublicEventsCommand(false)).Count);
            Assert.Equal(12, vm.pubitemcount);
            var more = await vm.ExecuteLoadMorePublicEventsCommand(false, "none", "none");
            Assert.Equal(Enumerable.Range(0, 12).Select(i => "Run " + i), more.Select(e => e.name));

            // A maximum age of 30 below a minimum of 40 makes creation return null.
            Assert.Null(await Private(host, "Too young", city, "[]", 40, 30));                       // max age below min age
            Assert.Null(await APIService.GetPrivateEventDetail(host, Guid.NewGuid()));               // no such event

            // A malformed token is refused for private events, which return null and set
            // ResponseCode to "Login again". Public browsing with an empty user id still reports
            // all twelve.
            Preferences.Set("access_token", "not-a-token");
            Assert.Null(await APIService.GetAllPrivateEvents(host, city, "tx", "30", "Female", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"), Guid.Empty));
            Assert.Equal("Login again", CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty));
            Assert.Equal(12, (await APIService.GetAllPublicEvents(Guid.Empty, city, "tx", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"), Guid.Empty)).itemcount);   // browsing public events needs no login

            // logged out: the keyword search finds the event and its details open
            Preferences.Remove("access_token");
            Preferences.Remove("user_id");
            // The keyword "11" matches only "Run 11", because no other name holds two ones in a
            // row.
            var found = Assert.Single(await vm.ExecuteLoadPublicEventsKeywordsCommand("11"));
            CrossSettings.Current.AddOrUpdateValue("BrowseToEvent", found.id.ToString());
            var detail = new ItemDetailViewModel();
            await detail.LoadPublicEventId();
            Assert.Equal(("Run 11", city), (detail.Name, detail.City));
        }

        // The browse pages go on working after their test: they run with the pages test, last.
        [Collection("pages")]
        public class Pages
        {
            readonly ServerFixture fixture;
            public Pages(ServerFixture fixture) { this.fixture = fixture; }

            // A private event that its host deleted after it was listed opens on its (empty) details page, with no error.
            [Fact]
            public void A_listed_private_event_deleted_since_opens_without_error()
            {
                var loop = UiLoop.Install();
                var city = "Manor" + Guid.NewGuid().ToString("N").Substring(0, 6);
                var host = loop.Run(() => SignedIn(40, "Male"));
                var created = loop.Run(() => Private(host, "Rooftop drinks", city, "[\"Female\"]", 25, 35));
                loop.Run(() => SignedIn(30, "Female"));
                // Starting the app with the guest logged in brings up the Shell that the
                // navigation below relies on.
                new App().SendStart();
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                var browse = Browser(city);
                var listed = Assert.Single(loop.Run(() => browse.ExecuteLoadPrivateEventsCommand(false)));
                // The deletion is made while holding the store's Gate lock, so it doesn't overlap
                // a request the server is handling.
                lock (fixture.Server.Store.Gate)
                    fixture.Server.Store.PrivateEvents.Remove(created.id);

                // The item was loaded before the deletion, so selecting it navigates to an event
                // the server no longer has.
                browse.OnPrivateEventSelected(listed);
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                Assert.IsType<Views.ItemDetailPage>(Shell.Current.CurrentPage);
                // loop.Errors collects failures raised on the UI loop, and none may occur.
                Assert.Empty(loop.Errors);
            }

            // Logged out, private events ask to log in; after that popup is closed, public events don't ask again:
            // a city without events says so, its spinner stopped.
            [Fact]
            public void Logged_out_after_private_events_asked_to_log_in_public_events_do_not_ask_again()
            {
                var loop = UiLoop.Install();
                // Clearing both stores logs the app out, and the random city set next has no
                // events.
                Preferences.Clear();
                CrossSettings.Current.Clear();
                Preferences.Set("user_City", "Nowhere" + Guid.NewGuid().ToString("N").Substring(0, 6));
                Preferences.Set("user_State", "TX");
                new App().SendStart();
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                var page = (ContentPage)Shell.Current.CurrentPage;
                var privateEvents = page.FindByName<Switch>("PrivateEventsToggled");
                // Turning on private events while logged out opens exactly one login popup.
                privateEvents.IsToggled = true;
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                Assert.IsType<Views.PopUpPageLogin>(Assert.Single(PopupNavigation.Instance.PopupStack));
                loop.Run(() => PopupNavigation.Instance.PopAsync());
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));

                // Switching back to public events after the popup has closed must not reopen it.
                // The empty-city message shows, and the spinner is stopped.
                privateEvents.IsToggled = false;
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                Assert.Empty(PopupNavigation.Instance.PopupStack);
                Assert.Equal("Oops! No public events found!", page.FindByName<Label>("NoEventFound1").Text);
                Assert.False(page.FindByName<ActivityIndicator>("ActivIndic").IsRunning);
                Assert.Empty(loop.Errors);
            }

            // A suspended account on the browse page is told so and logged out into the running app, which offers to log in.
            [Fact]
            public void A_suspended_account_is_logged_out_into_the_running_app()
            {
                var loop = UiLoop.Install();
                var id = loop.Run(() => SignedIn());
                lock (fixture.Server.Store.Gate)
                    fixture.Server.Store.Users[id].ProfileStatus = FenleRen.Server.Store.StatusSuspended;
                var app = new App();
                app.SendStart();
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                // The same App instance stays current after the logout.
                Assert.Same(app, Application.Current);
                Assert.False(Preferences.ContainsKey("user_id"));
                Assert.IsType<Views.PopUpPageLogin>(PopupNavigation.Instance.PopupStack.Last());
            }
        }
    }
}

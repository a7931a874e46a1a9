/*
 * Drives the hosting side of the app against the test server. Events are created through
 * APIService, then the app is started and the host view models and pages are driven through the
 * headless UI loop: OwnerViewModel, OwnerDetailViewModel, OwnerPage, OwnerPagePast,
 * OwnerDetailPage and CreateEvent. Day and HostPrivateEvent are the shared helpers, and Day's
 * invariant format is what the assertions compare stored values against. Most tests log in as each
 * actor before that actor acts, so the order of Login calls decides whose data later calls see.
 * Several tests switch CurrentCulture to German, Swedish or British English around a UI action and
 * restore it, to check that the app still sends and filters in its own format.
 */
using System;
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
    /// <summary>
    /// Being in the "server" collection keeps these tests from running in parallel with the other
    /// tests in that collection, since xUnit runs one collection's tests one at a time.
    /// </summary>
    [Collection("server")]
    public class HostingTests
    {
        /// <summary>
        /// Starts from DateTime.Today, so the time part is always midnight, "12:00:00 AM". The
        /// invariant culture keeps the '/' separators and the AM/PM designator fixed even while a
        /// test has switched CurrentCulture. A negative value gives a past day: Day(-7) is a week
        /// ago at midnight.
        /// </summary>
        internal static string Day(int daysFromNow) => DateTime.Today.AddDays(daysFromNow).ToString("MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Creates a private event hosted by hostId on the day daysFromNow away, starting at
        /// 07:30:00 PM with a price of 10, and returns its id. A null result fails the test at
        /// once. Without picURL the private-event default picture is used, and sizemax defaults to
        /// 4.
        /// </summary>
        internal static async Task<Guid> HostPrivateEvent(Guid hostId, string name, int daysFromNow, int sizemax = 4, string picURL = null)
        {
            var created = await APIService.CreatePrivateEvent(Guid.NewGuid(), hostId, name, "Games", "1 Main St", "Austin", "TX", "07:30:00 PM",
                Day(daysFromNow), "An evening of board games with new people.", 10, picURL ?? AppSettings.DefaultPrivateEventPicURL, "Private",
                "[\"Female\",\"Male\"]", sizemax, 2, 60, 18, 1, "", Guid.Empty);
            Assert.NotNull(created);
            return created.id;
        }

        /// <summary>
        /// One event five days ahead and one a week back. The test checks the upcoming and past
        /// split, the interested guest on the detail view model, the hosting card, the day and time
        /// filters under de-DE, that moving the event's day keeps its time, and that edits reach
        /// the hosted list.
        /// </summary>
        [Fact]
        public void Host_sees_upcoming_and_past_events_the_interested_guests_and_edits_an_event()
        {
            var loop = UiLoop.Install();
            var (guestId, guestUid) = loop.Run(() => AccountTests.RegisterUser("pw"));
            var (hostId, hostUid) = loop.Run(() => AccountTests.RegisterUser("pw"));
            // Both users are registered first, and the host's login here is the one the two events
            // below are created under.
            Assert.True(loop.Run(() => APIService.Login(hostUid, "pw")));
            var upcoming = loop.Run(() => HostPrivateEvent(hostId, "Chess night", 5));
            var quiz = loop.Run(() => HostPrivateEvent(hostId, "Last week's quiz", -7));
            // The guest logs in to signal interest in the upcoming event only, dated today. The
            // host then logs in again before the app starts, and the rest of the test relies on
            // that to see the host's lists.
            Assert.True(loop.Run(() => APIService.Login(guestUid, "pw")));
            Assert.True(loop.Run(() => APIService.InterestPrivate2(guestId, upcoming, 0, "", Guid.Empty, "user", Day(0))));
            Assert.True(loop.Run(() => APIService.Login(hostUid, "pw")));
            var app = new App();
            // The app is started and the loop drained before any page is pushed, because the
            // pushes below go through Shell.Current.
            app.SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));

            var owner = new OwnerViewModel();
            var events = loop.Run(() => owner.ExecuteLoadOwnerEventsCommand());
            // The event five days ahead is the only upcoming one and the event seven days back the
            // only past one, so each list holds exactly one name.
            Assert.Equal(new[] { "Chess night" }, events.Select(e => e.private_event_Name));
            var past = loop.Run(() => owner.ExecuteLoadPastOwnerEventsCommand());
            Assert.Equal(new[] { "Last week's quiz" }, past.Select(e => e.private_event_Name));

            // The host opens the event: the guest who signalled interest is listed, not yet in a group.
            app.Properties["OwnerEventDetail"] = owner.ListOwnerEvents.Single(e => e.id == upcoming);
            // The selected event was put in app.Properties under "OwnerEventDetail" before this
            // view model is created. LoadFriendsGuests must succeed before its interested lists
            // are read.
            var detail = new OwnerDetailViewModel();
            Assert.True(loop.Run(() => detail.LoadFriendsGuests()));
            var guest = Assert.Single(detail.interested_people);
            Assert.Equal(guestId, guest.person_id);
            Assert.Equal(30, guest.person_age);
            // The guest also appears among the non-group members, since no matching has run yet.
            Assert.Single(detail.interested_people_nongroupmembers);
            // The interested users page opens on them with no error.
            loop.Run(() => Shell.Current.Navigation.PushAsync(new Views.PrivateEventInterestedUsers(detail.interested_people.ToList(), null, "Chess night")));
            loop.RunUntilIdle(TimeSpan.FromSeconds(5));
            Assert.Empty(loop.Errors);

            // Hosting lists it on its card; its page shows its time, which a change of day keeps.
            var hosting = new Views.OwnerPage();
            loop.Run(() => Shell.Current.Navigation.PushAsync(hosting));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // RealizeItems builds the list's cells so that their named labels can be read. Single
            // holds because the quiz is in the past and so is not on this page.
            var card = hosting.FindByName<ListView>("CollectionOwnerEvents").RealizeItems().Single();
            // The stored "07:30:00 PM" is expected on the card without seconds. The
            // null-conditional reads make a missing label fail the comparison instead of throwing.
            Assert.Equal(("Chess night", "07:30 PM"), (card.FindByName<Label>("EventLabelName")?.Text, card.FindByName<Label>("EventLabelTime")?.Text));
            // On a phone set to German (dots in dates) the day filters of the upcoming and past lists find the events.
            var pastHosting = new Views.OwnerPagePast();
            loop.Run(() => Shell.Current.Navigation.PushAsync(pastHosting));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // The culture is captured here and put back before the assertion, so a wrong count
            // doesn't leave de-DE set for the tests that follow.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // Five days ahead is the chess night's day on the upcoming page and seven days back is
            // the quiz's day on the past page, so each filter should keep one item.
            hosting.FindByName<DatePicker>("DatePicker").Date = DateTime.Today.AddDays(5);
            pastHosting.Descendants().OfType<DatePicker>().Single().Date = DateTime.Today.AddDays(-7);
            // Both counts are read right after the dates change, while de-DE is still the current
            // culture.
            var found = (hosting.FindByName<ListView>("CollectionOwnerEvents").ItemsSource.Cast<object>().Count(), pastHosting.Descendants().OfType<ListView>().Single().ItemsSource.Cast<object>().Count());
            System.Globalization.CultureInfo.CurrentCulture = culture;
            Assert.Equal((1, 1), found);
            // The past quiz, moved to half past midnight, is not an afternoon event.
            Assert.True(loop.Run(() => APIService.UpdateOwnerDetails(hostId, quiz, "Last week's quiz", 10, "Games", "1 Main St", "Austin", "TX",
                "12:30:00 AM", Day(-7), AppSettings.DefaultPrivateEventPicURL, "An evening of board games with new people.")));
            // The past list is reloaded so that the quiz's new 12:30 AM start is in the view model
            // before the Time picker filters it. 00:30 is not in the afternoon, so the filtered
            // list must be empty.
            loop.Run(() => ((OwnerViewModel)pastHosting.BindingContext).ExecuteLoadPastOwnerEventsCommand());
            pastHosting.Descendants().OfType<Picker>().Single(p => p.Title == "Time").SelectedItem = "Afternoon";
            Assert.Empty(pastHosting.Descendants().OfType<ListView>().Single().ItemsSource.Cast<object>());
            // This pops the past page, which was pushed last, so the detail page goes on top of
            // the hosting page.
            loop.Run(() => Shell.Current.Navigation.PopAsync());
            // app.Properties still holds the chess night at this point.
            var page = new Views.OwnerDetailPage();
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // Moving the day to seven days ahead must leave the start at 07:30 PM. A fresh
            // OwnerViewModel reads the value back from the backend rather than from the page.
            page.FindByName<DatePicker>("EventDay").Date = DateTime.Today.AddDays(7);
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Equal("07:30 PM", loop.Run(() => new OwnerViewModel().ExecuteLoadOwnerEventsCommand()).Single().private_event_Time);

            // Editing the details changes what the hosted list shows.
            Assert.True(loop.Run(() => APIService.UpdateOwnerDetails(hostId, upcoming, "Go night", 12, "Games", "2 Main St", "Austin", "TX",
                "08:00:00 PM", Day(6), AppSettings.DefaultPrivateEventPicURL, "Go instead of chess.")));
            // The name, the start price of 12 and 08:00 PM come back from a fresh load, with the
            // time again shown without seconds.
            var edited = loop.Run(() => new OwnerViewModel().ExecuteLoadOwnerEventsCommand()).Single();
            Assert.Equal(("Go night", 12, "08:00 PM"), (edited.private_event_Name, edited.private_event_startprice, edited.private_event_Time));
        }

        // A host with more than a page of past events comes back to the past list and scrolls on: each event is
        // listed once.
        [Fact]
        public void Past_events_past_the_first_page_are_listed_once_after_coming_back_to_the_list()
        {
            var loop = UiLoop.Install();
            var (hostId, hostUid) = loop.Run(() => AccountTests.RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(hostUid, "pw")));
            // Twelve past events are created: "Quiz 1" one day back through "Quiz 12" twelve days
            // back.
            foreach (var days in Enumerable.Range(1, 12))
                loop.Run(() => HostPrivateEvent(hostId, "Quiz " + days, -days));
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var past = new Views.OwnerPagePast();
            loop.Run(() => Shell.Current.Navigation.PushAsync(past));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // Pushing a blank page and popping it makes the past page appear a second time.
            loop.Run(() => Shell.Current.Navigation.PushAsync(new ContentPage()));
            loop.Run(() => Shell.Current.Navigation.PopAsync());
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // Realizing the items plays the part of scrolling to the end of the list.
            past.Descendants().OfType<ListView>().Single().RealizeItems();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // The expected sequence is the most recent first, "Quiz 1" through "Quiz 12", each
            // exactly once, so a missing event, a repeated event or a different order all fail.
            Assert.Equal(Enumerable.Range(1, 12).Select(d => "Quiz " + d), ((OwnerViewModel)past.BindingContext).PastOwnerEvents.Select(e => e.private_event_Name));
        }

        /// <summary>
        /// Walks the create form through its refusals: a missing min age, then also a missing min
        /// group size, then a missing max age, then a max age under the min age, then no gender
        /// preference where the user goes back. It then creates the event under sv-SE with no min
        /// group size and checks what was stored.
        /// </summary>
        [Fact]
        public void A_private_event_without_min_group_size_is_refused_without_ages_or_gender_answer_and_takes_the_smallest()
        {
            var loop = UiLoop.Install();
            var (hostId, hostUid) = loop.Run(() => AccountTests.RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(hostUid, "pw")));
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var page = new Views.CreateEvent { EventDateFired = "true", EventTimeFired = "true" };
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            // The form filled in, with what the type, address and gender popups leave behind.
            foreach (var (key, value) in new[] { ("EventType", "Games"), ("EventAddress", "1 Main St"), ("EventCity", "Austin"), ("EventState", "TX"), ("SelectedGender", "[\"Female\"]") })
                CrossSettings.Current.AddOrUpdateValue(key, value);
            page.FindByName<Label>("EntCitySearch").Text = "1 Main St, Austin, TX";
            page.FindByName<DatePicker>("DatePicker").Date = DateTime.Today.AddDays(3);
            page.FindByName<Entry>("EventTitle").Text = "Board games";
            page.FindByName<Editor>("Description").Text = "An evening of board games and snacks with new people from town.";
            page.FindByName<Entry>("EventPrice").Text = "10";
            // Both pickers are set by position. The min size is later cleared to -1, meaning no
            // selection.
            page.FindByName<Picker>("MaxSizePicker").SelectedIndex = 2;
            page.FindByName<Picker>("MinSizePicker").SelectedIndex = 0;
            var warning = page.FindByName<Label>("FinalWarning");
            // The create button is reached as the first child of the StackLayout that holds
            // FinalWarning, so this depends on that layout's order.
            var create = (Button)((StackLayout)warning.Parent).Children[0];

            create.SendClicked();                                            // no min age
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Equal("Some information is missing", warning.Text);
            // The warning is cleared between clicks so that each assertion proves the latest click
            // set it again.
            warning.Text = null;
            page.FindByName<Picker>("MinSizePicker").SelectedIndex = -1;
            create.SendClicked();                                            // no min age nor min group size
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Equal("Some information is missing", warning.Text);
            page.FindByName<Entry>("MinAgePicker").Text = "25";
            warning.Text = null;
            create.SendClicked();                                            // no min group size nor max age
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Equal("Some information is missing", warning.Text);
            page.FindByName<Entry>("MaxAgePicker").Text = "20";
            // The warning is not reset here because this case is checked on MaxAgeWarning instead:
            // 20 is under the min age of 25.
            create.SendClicked();                                            // max age under min age
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Equal("Max age must be larger than Min age!", page.FindByName<Label>("MaxAgeWarning").Text);
            // This refusal opens no popup.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            page.FindByName<Entry>("MaxAgePicker").Text = "60";
            CrossSettings.Current.AddOrUpdateValue("SelectedGender", "");
            // The queued "Go back" answers the question the flow asks when no gender is selected,
            // and the check two lines on finds no event created.
            Screen.Answers.Enqueue("Go back");
            create.SendClicked();                                            // no gender preferences: go back
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Empty(loop.Run(() => APIService.GetAllOwnerEvents(hostId, Day(0), Guid.Empty)).ownerevents);
            CrossSettings.Current.AddOrUpdateValue("SelectedGender", "[\"Female\"]");
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The event is created under sv-SE with the min group size still unset. The stored
            // event must take the smallest size, 2, and keep the app's formats.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("sv-SE");
            create.SendClicked();                                            // no min group size, on a phone set to Swedish
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // The culture is restored before the lookup and the assertion.
            System.Globalization.CultureInfo.CurrentCulture = culture;
            var created = loop.Run(() => APIService.GetAllOwnerEvents(hostId, Day(0), Guid.Empty)).ownerevents.Single();
            // The time picker is never set in this test and the event stores midnight, "12:00:00
            // AM". The day must equal Day(3) in the invariant MM/dd/yyyy format.
            Assert.Equal(("Board games", 2, "12:00:00 AM", Day(3)), (created.private_event_Name, created.private_event_sizemin, created.private_event_Time, created.private_event_Day));
        }

        // A public event created on a phone set to Swedish ("fm"/"em") goes to the backend in the app's own format.
        [Fact]
        public void A_public_event_created_in_another_culture_keeps_the_apps_time_format()
        {
            var loop = UiLoop.Install();
            var (hostId, hostUid) = loop.Run(() => AccountTests.RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(hostUid, "pw")));
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // A six-character suffix from a new Guid gives a city that no other event uses, so the
            // city query below returns only this event.
            var city = "Taylor" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var page = new Views.CreateEvent { EventDateFired = "true", EventTimeFired = "true" };
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            foreach (var (key, value) in new[] { ("EventType", "Music"), ("EventAddress", "1 Main St"), ("EventCity", city), ("EventState", "TX") })
                CrossSettings.Current.AddOrUpdateValue(key, value);
            page.FindByName<Label>("EntCitySearch").Text = "1 Main St, " + city + ", TX";
            page.FindByName<DatePicker>("DatePicker").Date = DateTime.Today.AddDays(2);
            // 20:30 picked while sv-SE is current must reach the backend as "08:30:00 PM".
            page.FindByName<TimePicker>("TimePicker").Time = new TimeSpan(20, 30, 0);
            page.FindByName<Entry>("EventTitle").Text = "Jazz in the square";
            page.FindByName<Editor>("Description").Text = "Live jazz in the square with a few new people from town, all welcome.";
            page.FindByName<Entry>("EventPrice").Text = "5";
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("sv-SE");
            // Clicking PublicButton creates the event. The culture is restored before the backend
            // is queried.
            page.FindByName<Button>("PublicButton").SendClicked();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            System.Globalization.CultureInfo.CurrentCulture = culture;
            var created = Assert.Single(loop.Run(() => APIService.GetAllPublicEvents(hostId, city, "TX", Day(0), Guid.Empty)).selectedevent2);
            Assert.Equal(("Jazz in the square", "08:30:00 PM"), (created.name, created.time));
        }

        // The host's event page on a phone set to Swedish (date separator '-', "fm"/"em") or British English (day first):
        // the time and day go to the backend in the app's own format, the day's change is seen, matching works; a
        // picture that can't be uploaded (the picked file is gone) leaves the event's picture as it was.
        [Fact]
        public void The_hosts_event_page_keeps_the_apps_formats_in_other_cultures_and_a_failed_upload_keeps_the_picture()
        {
            var loop = UiLoop.Install();
            var (hostId, hostUid) = loop.Run(() => AccountTests.RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(hostUid, "pw")));
            // May 12, two years ahead, is always in the future. The event's days-from-today value
            // is derived from this date.
            var may12 = new DateTime(DateTime.Today.Year + 2, 5, 12);
            // The public-event default picture is used so that the picture expected after the
            // failed upload is a known value.
            loop.Run(() => HostPrivateEvent(hostId, "Salsa class", (may12 - DateTime.Today).Days, picURL: AppSettings.DefaultPublicEventPicURL));
            var app = new App();
            app.SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var owner = new OwnerViewModel();
            loop.Run(() => owner.ExecuteLoadOwnerEventsCommand());
            app.Properties["OwnerEventDetail"] = owner.ListOwnerEvents.Single();
            var page = new Views.OwnerDetailPage();
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // Reads the host's single event back from the backend on every call, so each check
            // sees the stored values rather than the page's values.
            Private_Event Saved() => loop.Run(() => APIService.GetAllOwnerEvents(hostId, Day(0), Guid.Empty)).ownerevents.Single();

            // Bytes are written under a unique temp name, and that path is set as the next picked
            // photo before the change-picture button is tapped.
            var photo = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".png");
            System.IO.File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
            Plugin.Media.CrossMedia.NextPhotoPath = photo;
            page.FindByName<Button>("btnChangePic").SendClicked();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // The file is deleted between picking and confirming, which is what makes the upload
            // fail.
            System.IO.File.Delete(photo);
            page.FindByName<Button>("btnConfirmPic").SendClicked();                 // the upload fails
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Equal(AppSettings.DefaultPublicEventPicURL, Saved().private_event_picURL);

            // Preferences: a min age mistyped as "25." and then a max age typed; confirming warns about the age.
            void Tap(string name) { var frame = page.FindByName<Frame>(name); ((TapGestureRecognizer)frame.GestureRecognizers[0]).SendTapped(frame); }
            // Tap fires the first TapGestureRecognizer of the named Frame, as a touch would.
            Tap("btnUpdatePref");
            // The min age "25." has a trailing dot. With a max age typed as well, confirming must
            // show the 18-and-over warning and raise no error.
            page.FindByName<Entry>("MinAge").SendTyped("25.");
            page.FindByName<Entry>("MaxAge").SendTyped("40");
            Tap("btnConfirmUpdate");
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Equal("Guests must be at least 18!", page.FindByName<Label>("WarningAge").Text);
            Assert.Empty(loop.Errors);

            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The finally block brings the culture back even if an assertion inside fails.
            try
            {
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
                // December 5 displays as "05/12" in en-GB. The backend must still get "12/05/"
                // plus the year, month first, with the event's 07:30:00 PM kept on the day field.
                page.FindByName<DatePicker>("EventDay").Date = new DateTime(may12.Year, 12, 5);    // "05/12" there
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                Assert.Equal("12/05/" + may12.Year + " 07:30:00 PM", Saved().private_event_Day);

                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("sv-SE");
                var time = page.FindByName<TimePicker>("EventTime");
                // The time is set between Focus and Unfocus, as a user edit would be. 21:15 under
                // sv-SE must be stored as "09:15:00 PM" on both the time field and the day field.
                time.Focus();
                time.Time = new TimeSpan(21, 15, 0);
                time.Unfocus();
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                Assert.Equal(("09:15:00 PM", "12/05/" + may12.Year + " 09:15:00 PM"), (Saved().private_event_Time, Saved().private_event_Day));
                page.FindByName<ImageButton>("MatchBtn").SendClicked();             // no one interested yet
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                Assert.Empty(loop.Errors);
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        // Hosting lists of twelve events: after loading more, a reload (the host logged out and in again) starts from the first.
        [Fact]
        public async Task Hosted_events_reload_from_the_first_after_loading_more()
        {
            // Runs without the UI loop and awaits the view model's commands directly.
            var (hostId, hostUid) = await AccountTests.RegisterUser("pw");
            Assert.True(await APIService.Login(hostUid, "pw"));
            // Creates twelve upcoming events, 1 to 12 days ahead, and twelve past ones, 1 to 12
            // days back.
            for (var i = 1; i <= 12; i++)
            {
                await HostPrivateEvent(hostId, "Upcoming " + i, i);
                await HostPrivateEvent(hostId, "Past " + i, -i);
            }

            var owner = new OwnerViewModel();
            var first = (await owner.ExecuteLoadOwnerEventsCommand()).Select(e => e.id).ToList();
            // After loading more the list holds 12. A fresh load must then give the same ids, in
            // the same order, as the first load.
            Assert.Equal(12, (await owner.ExecuteLoadMoreOwnerEventsCommand()).Count);
            Assert.Equal(first, (await owner.ExecuteLoadOwnerEventsCommand()).Select(e => e.id));
            var past = (await owner.ExecuteLoadPastOwnerEventsCommand()).Select(e => e.id).ToList();
            Assert.Equal(12, (await owner.ExecuteLoadMorePastOwnerEventsCommand()).Count);
            Assert.Equal(past, (await owner.ExecuteLoadPastOwnerEventsCommand()).Select(e => e.id));
        }

        [Fact]
        public async Task Only_the_host_edits_hands_over_or_deletes_an_event()
        {
            var (otherId, otherUid) = await AccountTests.RegisterUser("pw");
            // The other user is registered first and the host second. The host's login below is
            // the session the first three refusals run under.
            var (hostId, hostUid) = await AccountTests.RegisterUser("pw");
            Assert.True(await APIService.Login(hostUid, "pw"));
            var eventId = await HostPrivateEvent(hostId, "Pottery", 3);

            Assert.False(await APIService.UpdateOwnerPref(hostId, eventId, 20, 40, 2, 6, "[\"Female\"]", 0));   // min above max
            Assert.False(await APIService.UpdateOwnerName(hostId, otherId, eventId, ""));                       // not a co-host
            Assert.False(await APIService.UpdateOwnerFriends(hostId, eventId, otherId.ToString(), Guid.Empty)); // not a friend

            // The other user, now logged in, is refused deleting the event and leaving it, and
            // gets null when asking for its guests.
            Assert.True(await APIService.Login(otherUid, "pw"));
            Assert.False(await APIService.DeleteOwnerEvent(otherId, eventId));
            Assert.False(await APIService.FriendLeaveEvent(otherId, eventId));
            Assert.Null(await APIService.GetOwnerEventGuests(otherId, eventId));

            // Back as the host, deleting succeeds and the host's event list from now on is empty.
            Assert.True(await APIService.Login(hostUid, "pw"));
            Assert.True(await APIService.DeleteOwnerEvent(hostId, eventId));
            Assert.Empty((await APIService.GetAllOwnerEvents(hostId, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"), Guid.Empty)).ownerevents);
        }
    }
}

/*
 * Drives the app and APIService against the shared server fixture: rating the other members after
 * a public event, the home page's rating popup with pictures, buying credits through the profile
 * page, and referral codes. Each test registers fresh users through the AccountTests and
 * GroupsTests helpers and acts through APIService or the UI. It then checks the fixture's store
 * while holding its Gate lock. The UI tests run on a UiLoop synchronously, and the rest are async.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using FenleRen.Views;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace FenleRen.Tests
{
    [Collection("server")]
    public class RatingsCreditsTests
    {
        readonly ServerFixture fixture;
        public RatingsCreditsTests(ServerFixture fixture) { this.fixture = fixture; }

        [Fact]
        public async Task After_a_public_event_a_member_rates_the_others_once()
        {
            var u = await GroupsTests.Users(3);
            Assert.True(await APIService.Login(u[0].uid, "pw"));
            var eventId = await GroupsTests.PublicEvent("Karaoke", -1);
            // The three users become the group of the public event that u[0] created.
            new GroupsTests(fixture).PublicGroup(eventId, u);
            Assert.Empty((await APIService.PrivateEventRatingInvitation(u[0].id)).list2);

            // As the start page does: the invitations become one rating page per event.
            var invitations = (await APIService.PublicEventRatingInvitation(u[0].id)).list2;
            // Both sides are sorted because invitation order isn't fixed, and u[0] is never
            // invited to rate themself.
            Assert.Equal(new[] { u[1].id, u[2].id }.OrderBy(x => x), invitations.Select(i => i.groupmemberId).OrderBy(x => x));
            var vm = new RatingUsersViewModel
            {
                ListUserRating = new List<RatingUsersClass> { new RatingUsersClass { EventId = eventId, EventName = "Karaoke", EventType = invitations[0].eventType } },
                EventId = eventId, EventType = invitations[0].eventType,
                EventUsers = invitations.Select(i => new EventUsersClass { UserId = i.groupmemberId, UserName = i.groupmemberName, UserRating = 0 }).ToList(),
            };
            // Any member still at rating 0 makes the whole submission fail, so nothing is saved
            // yet.
            Assert.False(await vm.CreateEventRating());            // everyone must be rated
            vm.EventUsers[0].UserRating = 5;
            vm.EventUsers[1].UserRating = 3;
            Assert.True(await vm.CreateEventRating());

            Assert.Empty((await APIService.PublicEventRatingInvitation(u[0].id)).list2);
            // invitations[0]'s member was rated 5 and has no other ratings, so the average is
            // exactly 5.
            lock (fixture.Server.Store.Gate)
                Assert.Equal(5, fixture.Server.Store.AverageRating(invitations[0].groupmemberId));
            // A second rating of the same people, a rating out of 1..5, or someone not in the group is refused.
            var again = new RatingProcess { eventId = eventId, eventType = "Public", userId = u[0].id, RatedUsers = new List<User> { new User { id = u[1].id, Rating = 4 } } };
            // u[0] has already rated this event, so the same submission is refused.
            Assert.False(await APIService.PublicEventRatingProcess(again));
            Assert.True(await APIService.Login(u[1].uid, "pw"));
            again.userId = u[1].id;
            again.RatedUsers[0] = new User { id = u[2].id, Rating = 6 };
            // u[1] hasn't rated yet, so this refusal comes only from the out-of-range 6.
            Assert.False(await APIService.PublicEventRatingProcess(again));
            // A random id belongs to no member of the group.
            again.RatedUsers[0] = new User { id = Guid.NewGuid(), Rating = 4 };
            Assert.False(await APIService.PublicEventRatingProcess(again));
        }

        // At start the home page (ItemsPage) asks to rate the members of a past event's group, with their pictures.
        [Fact]
        public void After_a_public_event_the_home_page_asks_to_rate_the_others_with_their_pictures()
        {
            var loop = UiLoop.Install();
            var u = loop.Run(() => GroupsTests.Users(2));
            Assert.True(loop.Run(() => APIService.Login(u[0].uid, "pw")));
            new GroupsTests(fixture).PublicGroup(loop.Run(() => GroupsTests.PublicEvent("Trivia", -1)), u);
            lock (fixture.Server.Store.Gate)
                fixture.Server.Store.Users[u[1].id].user_picURL = AppSettings.DefaultProfilePicURL;
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // Last picks the most recent rating popup in case several are on the stack.
            var rating = PopupNavigation.Instance.PopupStack.OfType<PopUpPageRating>().Last();
            // u[0] is the viewer, so u[1] is the only member to rate.
            var pic = (StreamImageSource)((RatingUsersViewModel)rating.BindingContext).EventUsers.Single().UserPicSource;
            Assert.True(loop.Run(() => pic.Stream(System.Threading.CancellationToken.None)).Length > 0);
        }

        [Fact]
        public void Buying_credits_adds_them_only_when_the_store_says_paid()
        {
            var loop = UiLoop.Install();
            var (id, uid) = loop.Run(() => AccountTests.RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(uid, "pw")));
            var app = new App();
            app.SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var page = new ProfilePage();                // its pictures load from blob storage meanwhile (none here)
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            Assert.False(loop.Run(() => APIService.CheckEnoughCredits(id)));

            void Buy()
            {
                // The queued answers are consumed in order: first the credit pack from the action
                // sheet, then the confirmation.
                Screen.Answers.Enqueue("3 matching credits for $4.99");
                Screen.Answers.Enqueue("Confirm");
                // The click is posted, and the loop then runs until idle for up to 4 seconds so
                // the purchase and the server call can finish.
                loop.Post(() => page.BuyCreditsClicked(page, EventArgs.Empty));
                loop.RunUntilIdle(TimeSpan.FromSeconds(4));
            }
            Buy();                                       // the billing stand-in answers unpaid
            Assert.False(loop.Run(() => APIService.CheckEnoughCredits(id)));
            // From here on the purchase of PurchaseIdTwo reports paid.
            CrossInAppBilling.SetPaid(AppSettings.PurchaseIdTwo);
            Buy();
            Assert.True(loop.Run(() => APIService.CheckEnoughCredits(id)));
            // A successful purchase also updates the app's profile view model.
            Assert.Equal("3", App._userprofileviewModel.Credits);
            Server.TransactionRecord t;
            lock (fixture.Server.Store.Gate)
            {
                Assert.Equal(3, fixture.Server.Store.Users[id].Credits);
                t = Assert.Single(fixture.Server.Store.Transactions, x => x.user_id == id);
                Assert.Equal((3f, AppSettings.PurchaseIdTwo, "Purchased"), (t.CreditsReceived, t.ProductId, t.PurchaseState));
            }
            // The same purchase again, an unknown product or an unpaid state adds nothing.
            var again = new Transactions { user_id = id, ProductId = t.ProductId, PurchaseId = t.PurchaseId, PurchaseToken = t.PurchaseToken, PurchaseState = "Purchased" };
            // The same purchase and token cannot be redeemed twice.
            Assert.False(loop.Run(() => APIService.BuyCredits(again)));
            again.PurchaseId = again.PurchaseToken = Guid.NewGuid().ToString();
            // Fresh purchase ids rule out a duplicate, so this refusal comes from the product id
            // alone.
            again.ProductId = "kadwi.credits.free";
            Assert.False(loop.Run(() => APIService.BuyCredits(again)));
            again.ProductId = AppSettings.PurchaseIdOne;
            // A known product still adds nothing until its state is Purchased.
            again.PurchaseState = "PaymentPending";
            Assert.False(loop.Run(() => APIService.BuyCredits(again)));
            lock (fixture.Server.Store.Gate)
                Assert.Equal(3, fixture.Server.Store.Users[id].Credits);
        }

        [Fact]
        public async Task Referral_codes_are_unique_one_per_user_and_used_once()
        {
            var (ownerId, _) = await AccountTests.RegisterUser("pw");
            var (newId, _) = await AccountTests.RegisterUser("pw");
            // The code is unique for each run, and it is lower case so the upper-case lookup below
            // tests case-insensitive matching.
            var code = "ada" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Without an access token, these calls behave as they do straight after sign-up.
            Preferences.Remove("access_token");                 // asked right after sign-up, before login

            Assert.False(await APIService.CheckRefCode(ownerId, code));
            // As these asserts show, 3 means the code was created, 1 means the owner already has a
            // code, and 2 means the code belongs to someone else.
            Assert.Equal(3, await APIService.CreateRefCode(ownerId, code));
            Assert.True(await APIService.CheckRefCode(newId, code.ToUpperInvariant()));
            Assert.Equal(1, await APIService.CreateRefCode(ownerId, code + "x"));
            Assert.Equal(2, await APIService.CreateRefCode(newId, code));

            // An owner using their own code is refused.
            Assert.False(await APIService.UseRefCode(ownerId, code));    // not one's own
            Assert.True(await APIService.UseRefCode(newId, code));
            Assert.False(await APIService.UseRefCode(newId, code));      // once
            Assert.False(await APIService.UseRefCode(newId, "nosuchcode"));
            lock (fixture.Server.Store.Gate)
                Assert.Equal((1, 1), (fixture.Server.Store.Users[ownerId].Credits, fixture.Server.Store.Users[newId].Credits));

            // the code earns its owner at most 5 credits: a sixth new user still gets theirs, the owner no sixth
            for (var i = 0; i < 5; i++)
                Assert.True(await APIService.UseRefCode((await AccountTests.RegisterUser("pw")).id, code));
            // The owner had 1 credit and earned 4 more from these five uses before reaching the
            // cap, so the total is 5.
            lock (fixture.Server.Store.Gate)
                Assert.Equal(5, fixture.Server.Store.Users[ownerId].Credits);
        }
    }
}

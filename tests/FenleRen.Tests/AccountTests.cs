using System;
using System.Linq;
using System.Threading.Tasks;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace FenleRen.Tests
{
    [Collection("server")]
    public class AccountTests
    {
        readonly ServerFixture fixture;

        public AccountTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        internal static async Task<(Guid id, string uniqueId)> RegisterUser(string password, string firstName = "Ada")
        {
            var id = Guid.NewGuid();
            var uniqueId = "user" + id.ToString("N").Substring(0, 8);
            Assert.True(await APIService.Register(id, firstName, uniqueId, "ada@example.org", password, "user", 30, "Female", "Austin", "placeholder", "TX",
                "I like long walks, board games and going to concerts with new people around town.",
                "[\"Comedy\"]", "[\"Drama\"]", "[\"Fiction\"]", "[\"Jazz\"]", "[\"Tennis\"]", "[\"Engineer\"]", "[\"Chess\"]",
                "[\"Hiking\"]", "[\"Calm\"]", "[\"Single\"]", "[\"Deep\"]", "", "Your first pet?", "Rex", "Your first city?", "Paris", 1, DateTime.Now.ToString()));
            return (id, uniqueId);
        }

        [Fact]
        public async Task Login_succeeds_with_the_registered_password_only()
        {
            var (id, uniqueId) = await RegisterUser("s3cret!");

            Preferences.Remove("user_id");
            Preferences.Remove("access_token");
            Assert.False(await APIService.Login(uniqueId, "wrong-password"));
            Assert.False(Preferences.ContainsKey("access_token"));

            Assert.True(await APIService.Login(uniqueId, "s3cret!"));
            Assert.Equal(id.ToString(), Preferences.Get("user_id", string.Empty));
            Assert.False(string.IsNullOrEmpty(Preferences.Get("access_token", string.Empty)));
            Assert.Equal("Austin", Preferences.Get("user_City", string.Empty));
            Assert.Equal("true", await APIService.CheckProfileStatusActive(id));
        }

        [Fact]
        public async Task CheckUniqID_reports_taken_ids()
        {
            var (_, uniqueId) = await RegisterUser("pw");

            Assert.True(await APIService.CheckUniqID(uniqueId));
            Assert.False(await APIService.CheckUniqID("free" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public async Task Calls_without_a_valid_token_are_refused()
        {
            var (id, _) = await RegisterUser("pw");

            Preferences.Set("access_token", "not-a-token");
            Assert.Equal("login again", await APIService.CheckProfileStatusActive(id));
            Assert.Equal("Login again", Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty));
        }

        // Sign up as SignUp3 sends it (tastes as the popups store them); the profile page then reads it back.
        [Fact]
        public void Sign_up_stores_the_profile_and_refuses_a_taken_user_id()
        {
            var loop = UiLoop.Install();
            var id = Guid.NewGuid();
            var uniqueId = "sign" + id.ToString("N").Substring(0, 8);
            Task<bool> SignUp(Guid userId) => APIService.Register(userId, "Maria", uniqueId, "maria@example.org", "Tango-42", "user", 29,
                "Self-identified female", "San Francisco", "placeholder", "CA", "I love hiking, board games, live jazz and long talks over coffee.",
                "[\"Adventure\",\"Biography\"]", "[\"Anime\"]", "[\"Biography\"]", "[\"Jazz\"]", "[\"Cycling\"]", "[\"Banking & Finance\"]",
                "[\"Museum & Recitals\"]", "[\"Escape game\"]", "[\"Facebook\"]", "[\"Attached\"]", "Reading,Science", AppSettings.DefaultProfilePicURL,
                "What was your childhood nickname?", "Mimi", "What street did you live on in third grade?", "Elm Street", 1, DateTime.Now.ToString());
            Assert.True(loop.Run(() => SignUp(id)));
            Assert.False(loop.Run(() => SignUp(Guid.NewGuid())));

            Assert.True(loop.Run(() => APIService.Login(uniqueId, "Tango-42")));
            var profile = new UserProfileViewModel();
            loop.Run(() => profile.LoadUserProfile());
            Assert.Equal("San Francisco, CA", profile.CityState);
            Assert.Equal("29", profile.UserAge);
            Assert.Equal("[\"Adventure\",\"Biography\"]", profile.UserPrefMovies);
            Assert.Equal("What was your childhood nickname?", profile.SecQ1);
        }

        // PopUpPageForgotPassword: the questions of a user id, then the reset that only right answers (any case) carry out.
        [Fact]
        public async Task Forgot_password_resets_only_with_the_right_answers()
        {
            var (_, uniqueId) = await RegisterUser("old-pw");

            Assert.Equal("User Not Found", (await APIService.UserGetSecQ("nobody" + Guid.NewGuid().ToString("N"))).SecQ1);
            var questions = await APIService.UserGetSecQ(uniqueId);
            Assert.Equal(("Your first pet?", "Your first city?"), (questions.SecQ1, questions.SecQ2));

            Assert.False(await APIService.UserResetPassword(uniqueId, "Rex", "London", "new-pw"));
            Assert.False(await APIService.Login(uniqueId, "new-pw"));
            Assert.True(await APIService.UserResetPassword(uniqueId, "rex", " PARIS ", "new-pw"));
            Assert.True(await APIService.Login(uniqueId, "new-pw"));
            Assert.False(await APIService.Login(uniqueId, "old-pw"));
        }

        // The flyout's Logout opens the login page, which logs the user out: the flyout then offers to log in.
        [Fact]
        public void Log_out_turns_the_flyout_item_into_login()
        {
            var loop = UiLoop.Install();
            var (_, uniqueId) = loop.Run(() => RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "pw")));
            new App().SendStart();
            Assert.Contains(Shell.Current.Items, i => i.Title == "Logout");
            loop.Run(() => Shell.Current.GoToAsync("//LoginPage"));
            Assert.Contains(Shell.Current.Items, i => i.Title == "Login");
            Assert.DoesNotContain(Shell.Current.Items, i => i.Title == "Logout");
        }

        // After a sign-up the LoginPage is shown in a NavigationPage of its own; logging in there opens the shell.
        [Fact]
        public void Login_on_the_page_shown_after_sign_up_opens_the_shell()
        {
            var loop = UiLoop.Install();
            var (_, uniqueId) = loop.Run(() => RegisterUser("pw"));
            new App().SendStart();
            var login = new Views.LoginPage();
            loop.Run(() => Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(login)));
            login.FindByName<Entry>("EntUniqueID").Text = uniqueId;
            login.FindByName<Entry>("EntPassword").Text = "pw";
            var button = login.FindByName<Frame>("btnLogin");
            loop.Post(() => ((TapGestureRecognizer)button.GestureRecognizers[0]).SendTapped(button));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Empty(loop.Errors);
            Assert.Contains(((Shell)Application.Current.MainPage).Items, i => i.Title == "Logout");
        }

        // ProfilePage: contact details (city from the city search), tastes, password and security questions.
        [Fact]
        public void Profile_updates_contact_tastes_password_and_security_questions()
        {
            var loop = UiLoop.Install();
            var (id, uniqueId) = loop.Run(() => RegisterUser("pw"));
            var (_, otherUniqueId) = loop.Run(() => RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "pw")));

            Assert.True(loop.Run(() => APIService.UpdateUserContact(id, "Ada", uniqueId, "ada.new@example.org", "user", 31, "Female", "Chicago",
                "placeholder", "IL", AppSettings.DefaultProfilePicURL, "I like long walks, board games and going to concerts with new people.")));
            Assert.False(loop.Run(() => APIService.UpdateUserContact(id, "Ada", otherUniqueId, "ada.new@example.org", "user", 31, "Female", "Chicago",
                "placeholder", "IL", AppSettings.DefaultProfilePicURL, "I like long walks, board games and going to concerts with new people.")));
            Assert.True(loop.Run(() => APIService.UpdateUserPref(id, "[\"Comedy\"]", "Drama", "Fiction", "Jazz", "Tennis", "Engineer", "Chess",
                "Hiking", "Calm", "Single", "Deep")));
            Assert.True(loop.Run(() => APIService.UpdateUserSecQ(id, "Your first car?", "Beetle", "Your first pet?", "Rex")));

            var profile = new UserProfileViewModel();
            loop.Run(() => profile.LoadUserProfile());
            Assert.Equal("Chicago, IL", profile.CityState);
            Assert.Equal("31", profile.UserAge);
            Assert.Equal("ada.new@example.org", profile.UserEmail);
            Assert.Equal(uniqueId, profile.UserUniqueID);
            Assert.Equal("[\"Comedy\"]", profile.UserPrefMovies);
            Assert.Equal("Your first car?", profile.SecQ1);

            // A wrong current password is refused the way PopUpPageChangePassword reads it ("Invalid current password").
            Assert.False(loop.Run(() => APIService.UpdateUserPassword(id, "wrong", "pw2")));
            Assert.Equal("Login again", CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty));
            Assert.True(loop.Run(() => APIService.UpdateUserPassword(id, "pw", "pw2")));
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "pw2")));
        }

        [Fact]
        public async Task Delete_profile_removes_the_account()
        {
            var (id, uniqueId) = await RegisterUser("pw");
            var (otherId, _) = await RegisterUser("pw");
            Assert.True(await APIService.Login(uniqueId, "pw"));

            Assert.False(await APIService.CheckOwnsPrivateEvents(id));
            Assert.False(await APIService.DeleteProfile(otherId));
            Assert.True(await APIService.DeleteProfile(id));
            Assert.False(await APIService.CheckUniqID(uniqueId));
            Assert.False(await APIService.Login(uniqueId, "pw"));
        }

        // LoginPage registers the phone for push notifications once logged in, tagged with the user.
        [Fact]
        public async Task Login_registers_the_phone_for_push_notifications()
        {
            var (id, uniqueId) = await RegisterUser("pw");
            Assert.True(await APIService.Login(uniqueId, "pw"));
            Preferences.Set("device_token", "fcm-token-1");

            await new NotificationRegistrationService().RegisterDeviceAsync();

            var store = fixture.Server.Store;
            lock (store.Gate)
            {
                var installation = Assert.Single(store.Installations.Values, i => i.UserId == id);
                Assert.Equal(("fcm", "fcm-token-1"), (installation.Platform, installation.PushChannel));
                Assert.Contains("user:" + id, installation.Tags);
            }
        }

        // The Google subset: city search (sign-up, profile, browse), address search (events), and the city of a position.
        [Fact]
        public async Task Places_autocomplete_and_geocoding_answer_from_the_table()
        {
            Assert.Equal(new[] { "San Antonio, TX, USA", "San Francisco, CA, USA", "San Diego, CA, USA" },
                (await APIService.GoogleLocationCity("san")).predictions.Select(p => p.description));
            Assert.Equal(new[] { "Austin, TX, USA" }, (await APIService.GoogleLocation("AUS")).predictions.Select(p => p.description));
            Assert.Equal(new[] { "12 Congress Avenue, Austin, TX, USA", "12 Congress Street, Portland, ME, USA" },
                (await APIService.GoogleLocationAddress("12 cong")).predictions.Select(p => p.description));
            var none = await APIService.GoogleLocation("Zzyzx");
            Assert.Equal(("ZERO_RESULTS", 0), (none.status, none.predictions.Count));

            var near = await APIService.GoogleLatLongCity("30.30", "-97.70");
            Assert.Equal("Austin, TX, USA", near.results[0].formatted_address);
            Assert.Equal("TX", near.results[0].address_components.Single(c => c.types.Contains("administrative_area_level_1")).short_name);
            Assert.Null(await APIService.GoogleLatLongCity("0", "0"));
        }
    }
}

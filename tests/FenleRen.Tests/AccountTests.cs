/*
 * Account tests that share one running server through the "server" collection fixture, covering
 * registration, login and tokens, user-id checks, profile editing, pictures in blob storage,
 * password reset, deletion, push registration and place lookup. Some tests call APIService
 * directly. Others start the app and drive its pages through a UiLoop: they post taps or clicks
 * and then run the loop until it is idle, so async handlers finish before anything is asserted.
 * Most tests first create a fresh account with RegisterUser and log in, which puts user_id and
 * access_token into Preferences for the calls that follow. A few read the server's Store directly.
 */
using System;
using System.IO;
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
    /// <summary>
    /// xUnit runs the classes of one collection one after another and gives each of them the
    /// collection's single ServerFixture, so these tests never overlap with the others that read
    /// and write the app-wide Preferences.
    /// </summary>
    [Collection("server")]
    public class AccountTests
    {
        /// <summary>
        /// Kept so tests can look at backend state directly through fixture.Server.Store, rather
        /// than only through the client's API.
        /// </summary>
        readonly ServerFixture fixture;

        public AccountTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Registers a new account with fixed profile data and the given password, and asserts that
        /// this succeeded, so a refused registration fails the calling test. It does not log in.
        /// </summary>
        internal static async Task<(Guid id, string uniqueId)> RegisterUser(string password, string firstName = "Ada")
        {
            var id = Guid.NewGuid();
            // Each call builds a new id from "user" plus the first 8 hex digits of a new Guid (for
            // example "user3f2a9c1b"). Tests that share the server therefore never collide on the
            // taken-id refusal checked in the sign-up tests.
            var uniqueId = "user" + id.ToString("N").Substring(0, 8);
            // The tastes are JSON-array strings and one taste field is empty. The security answers
            // given here are the ones the forgot-password test later sends in other casing.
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

            // Both keys are cleared first, so the check after the wrong password proves that a
            // failed login writes no token, instead of finding one left behind by an earlier test.
            Preferences.Remove("user_id");
            Preferences.Remove("access_token");
            Assert.False(await APIService.Login(uniqueId, "wrong-password"));
            Assert.False(Preferences.ContainsKey("access_token"));

            Assert.True(await APIService.Login(uniqueId, "s3cret!"));
            Assert.Equal(id.ToString(), Preferences.Get("user_id", string.Empty));
            Assert.False(string.IsNullOrEmpty(Preferences.Get("access_token", string.Empty)));
            // A successful login also copies profile fields into Preferences, not just the id and
            // token.
            Assert.Equal("Austin", Preferences.Get("user_City", string.Empty));
            // The status check answers with the string "true" for an active account. Compare this
            // with "login again" when the token is refused.
            Assert.Equal("true", await APIService.CheckProfileStatusActive(id));
        }

        [Fact]
        public async Task CheckUniqID_reports_taken_ids()
        {
            var (_, uniqueId) = await RegisterUser("pw");

            // CheckUniqID is true when the id is already taken.
            Assert.True(await APIService.CheckUniqID(uniqueId));
            // "free" plus 32 hex digits of a new Guid, which no test registers.
            Assert.False(await APIService.CheckUniqID("free" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public async Task Calls_without_a_valid_token_are_refused()
        {
            var (id, _) = await RegisterUser("pw");

            // The server never issued this token, so the server's token lookup finds nothing and
            // the request is refused.
            Preferences.Set("access_token", "not-a-token");
            // The client reports a refused token in two ways: as the return value "login again"
            // and, capitalised, as "Login again" under ResponseCode in CrossSettings.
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
            // The local function always sends the same uniqueId. The second call uses a new
            // account Guid, so only the user id clashes.
            Task<bool> SignUp(Guid userId) => APIService.Register(userId, "Maria", uniqueId, "maria@example.org", "Tango-42", "user", 29,
                "Self-identified female", "San Francisco", "placeholder", "CA", "I love hiking, board games, live jazz and long talks over coffee.",
                "[\"Adventure\",\"Biography\"]", "[\"Anime\"]", "[\"Biography\"]", "[\"Jazz\"]", "[\"Cycling\"]", "[\"Banking & Finance\"]",
                "[\"Museum & Recitals\"]", "[\"Escape game\"]", "[\"Facebook\"]", "[\"Attached\"]", "Reading,Science", AppSettings.DefaultProfilePicURL,
                "What was your childhood nickname?", "Mimi", "What street did you live on in third grade?", "Elm Street", 1, DateTime.Now.ToString());
            Assert.True(loop.Run(() => SignUp(id)));
            // The same user id under a different account id is refused.
            Assert.False(loop.Run(() => SignUp(Guid.NewGuid())));

            // Logs in first so the profile view model loads this account.
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "Tango-42")));
            var profile = new UserProfileViewModel();
            loop.Run(() => profile.LoadUserProfile());
            // The view model joins city and state as "City, ST".
            Assert.Equal("San Francisco, CA", profile.CityState);
            Assert.Equal("29", profile.UserAge);
            // Tastes come back exactly as the JSON-array string that was sent.
            Assert.Equal("[\"Adventure\",\"Biography\"]", profile.UserPrefMovies);
            Assert.Equal("What was your childhood nickname?", profile.SecQ1);
        }

        // A picture file as the gallery hands it over, told apart by its last byte.
        internal static string PictureFile(char mark)
        {
            // A new Guid in the file name gives each call its own temp file.
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "kadwi-" + Guid.NewGuid().ToString("N") + ".png");
            // The mark is appended as one extra byte after a fixed payload, so the files differ
            // only in their last byte. OtherPictures reads that byte back, for example 'a' as 97.
            System.IO.File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==").Append((byte)mark).ToArray());
            return path;
        }

        // The marks of a user's other pictures in blob storage (Azurite), in their order on the profile.
        internal static string OtherPictures(UiLoop loop, Guid id) => new string(loop.Run(() => UserBlobStorageService.GetSingleUserBlob(id, "other"))
            .Select(p => (char)loop.Run(() => new System.Net.Http.HttpClient().GetByteArrayAsync(p.ImageURL)).Last()).ToArray());

        // SignUp3 (pictures in Azurite): a user ID taken meanwhile stops the sign-up; the account gets the pictures shown, not a deleted one.
        [Fact]
        public void Sign_up_stops_at_a_taken_user_id_and_uploads_the_pictures_shown()
        {
            var loop = UiLoop.Install();
            // Registers an account only to make its user id taken for the first sign-up attempt.
            var (_, takenId) = loop.Run(() => RegisterUser("pw"));
            // Starts the app so that Application.Current.MainPage exists to push the sign-up tabs
            // onto.
            new App().SendStart();
            var tabs = new Views.SignUpTab();
            loop.Run(() => Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(tabs)));
            // The fourth tab is SignUp3. The cast throws if the tab order changes.
            var page = (Views.SignUp3)tabs.Children[3];
            tabs.CurrentPage = page;
            // What the first three tabs store.
            foreach (var (key, value) in new[] { ("username", "Ada"), ("uniqID", takenId), ("email", "ada@example.org"), ("password", "pw"), ("Confirmpassword", "pw"),
                ("UserIdInUse", "false"), ("SelectedQ1", "Your first pet?"), ("AnswerSecQ1", "Rex"), ("SelectedQ2", "Your first city?"), ("AnswerSecQ2", "Paris"),
                ("gender", "Other"), ("city", "Austin"), ("state", "TX"), ("user_Description", "I like long walks, board games and going to concerts with new people around town.") })
                Preferences.Set(key, value);
            // Age is stored as an int, separately from the string pairs above.
            Preferences.Set("age", 30);
            // Tastes go into CrossSettings under their bare names, not into Preferences.
            foreach (var taste in new[] { "Movies", "TV", "Books", "Music", "Sports", "Work", "Hobbies", "Activities", "Comm", "Family", "Conversation" })
                CrossSettings.Current.AddOrUpdateValue(taste, "[\"Other\"]");
            // Posts a tap from the view's first gesture recognizer, which is assumed to be a
            // TapGestureRecognizer, then runs the loop until idle for up to 10 seconds.
            void Tap(string name) { var v = page.FindByName<View>(name); loop.Post(() => ((TapGestureRecognizer)v.GestureRecognizers[0]).SendTapped(v)); loop.RunUntilIdle(TimeSpan.FromSeconds(10)); }
            foreach (var (slot, mark) in new[] { (1, 'a'), (2, 'b'), (3, 'c') })
            {
                // Each tap picks the file set just before it, so slot 1 gets 'a', slot 2 'b' and
                // slot 3 'c'.
                Plugin.Media.CrossMedia.NextPhotoPath = PictureFile(mark);
                Tap("OtherPic" + slot);
            }
            page.FindByName<ImageButton>("DeletePic2Button").SendClicked();      // c moves into b's place
            page.FindByName<CheckBox>("CheckTerms").IsChecked = true;
            // Captures the messages the app shows as text. The finally block resets Screen.Out to
            // null so that later tests do not write into this writer.
            var screen = new System.IO.StringWriter();
            Screen.Out = screen;
            try
            {
                Tap("btnSignUp3");
                Assert.Contains("This user ID is already in use", screen.ToString());
                Assert.DoesNotContain("registered with these credentials", screen.ToString());
                // The refused sign-up goes back to the first tab.
                Assert.Same(tabs.Children[0], tabs.CurrentPage);

                // A fresh user id for the retry. The pictures picked earlier stay on the page and
                // are uploaded by this second tap.
                var uniqueId = "pics" + Guid.NewGuid().ToString("N").Substring(0, 8);
                Preferences.Set("uniqID", uniqueId);
                Tap("btnSignUp3");
                Assert.Contains("Your account has been created", screen.ToString());
                // Finds the new account through the server store, then lists its pictures. "ac"
                // means the deleted 'b' was not uploaded and the order on the page was kept.
                Assert.Equal("ac", OtherPictures(loop, fixture.Server.Store.FindByUniqueId(uniqueId).id));
            }
            finally
            {
                Screen.Out = null;
            }
        }

        // SignUp2: with no city picked, "About you" stays and asks for all fields instead of taking its "City, State" label as the city.
        [Fact]
        public void Sign_up_about_you_needs_a_city()
        {
            var loop = UiLoop.Install();
            new App().SendStart();
            var tabs = new Views.SignUpTab();
            loop.Run(() => Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(tabs)));
            // The second tab is SignUp2. Age, gender and description are filled in, but the city
            // is not.
            var page = (Views.SignUp2)tabs.Children[1];
            tabs.CurrentPage = page;
            page.FindByName<Entry>("EntAge").Text = "30";
            page.FindByName<Picker>("EntGender").SelectedIndex = 2;
            page.FindByName<Editor>("EntDescription").Text = "I like long walks, board games and going to concerts with new people around town.";
            loop.Post(() => page.FindByName<Button>("btnSignUp2").SendClicked());
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // The page stays current and does not move on to the next tab.
            Assert.Same(page, tabs.CurrentPage);
            Assert.Equal("Please complete all fields", page.FindByName<Label>("MissingInfoWarning").Text);
        }

        // ProfilePage: an age that is no whole number ("31.") gets the age warning, rather than failing when the edit is confirmed.
        [Fact]
        public void Profile_edit_warns_of_an_age_that_is_no_whole_number()
        {
            var loop = UiLoop.Install();
            var (_, uniqueId) = loop.Run(() => RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "pw")));
            // The app is started after logging in, and the loop runs until idle so start-up work
            // ends before navigating through Shell.Current.
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var page = new Views.ProfilePage();
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            page.FindByName<ImageButton>("EditProfileInfo").SendClicked();
            // "31." fails a whole-number parse such as int.Parse, although it starts with digits.
            page.FindByName<Entry>("ChangeUserAge").Text = "31.";
            loop.Post(() => page.FindByName<ImageButton>("ConfirmEditProfile").SendClicked());
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // No errors on the loop shows that the confirm handler did not throw on that input.
            Assert.Empty(loop.Errors);
            Assert.Equal("Please enter your age", page.FindByName<Label>("AgeWarning").Text);
        }

        // ProfilePage (pictures in Azurite): deleting the second of four pictures moves the third and the fourth down.
        [Fact]
        public void Profile_picture_deleted_moves_the_later_ones_down()
        {
            var loop = UiLoop.Install();
            var (id, uniqueId) = loop.Run(() => RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "pw")));
            new App().SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var page = new Views.ProfilePage();
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            // Fills all four picture slots with 'a' to 'd', waiting after each tap so that its
            // upload ends before the next one.
            foreach (var (slot, mark) in new[] { (1, 'a'), (2, 'b'), (3, 'c'), (4, 'd') })
            {
                Plugin.Media.CrossMedia.NextPhotoPath = PictureFile(mark);
                var picture = page.FindByName<View>("OtherPic" + slot);
                loop.Post(() => ((TapGestureRecognizer)picture.GestureRecognizers[0]).SendTapped(picture));
                loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            }
            Assert.Equal("abcd", OtherPictures(loop, id));

            loop.Post(() => page.FindByName<ImageButton>("DeletePic2Button").SendClicked());
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // After slot 2 is deleted, 'c' and 'd' move down one slot each, leaving three pictures
            // with no gap.
            Assert.Equal("acd", OtherPictures(loop, id));
        }

        // PopUpPageForgotPassword: the questions of a user id, then the reset that only right answers (any case) carry out.
        [Fact]
        public async Task Forgot_password_resets_only_with_the_right_answers()
        {
            var (_, uniqueId) = await RegisterUser("old-pw");

            // An unknown user id gives the text "User Not Found" in SecQ1, not a null result.
            Assert.Equal("User Not Found", (await APIService.UserGetSecQ("nobody" + Guid.NewGuid().ToString("N"))).SecQ1);
            var questions = await APIService.UserGetSecQ(uniqueId);
            Assert.Equal(("Your first pet?", "Your first city?"), (questions.SecQ1, questions.SecQ2));

            // The first answer is right and the second is wrong, so nothing is reset, as the next
            // login confirms.
            Assert.False(await APIService.UserResetPassword(uniqueId, "Rex", "London", "new-pw"));
            Assert.False(await APIService.Login(uniqueId, "new-pw"));
            // "rex" and " PARIS " still match the registered answers, so case and surrounding
            // spaces are ignored.
            Assert.True(await APIService.UserResetPassword(uniqueId, "rex", " PARIS ", "new-pw"));
            Assert.True(await APIService.Login(uniqueId, "new-pw"));
            // After the reset the old password no longer logs in.
            Assert.False(await APIService.Login(uniqueId, "old-pw"));
        }

        // A user id holding '#' reaches the server whole: Forgot password asks its own questions and the friend search finds
        // that user, not the one whose id is the part before the '#'.
        [Fact]
        public async Task A_user_id_with_a_hash_is_sent_whole()
        {
            var (_, uniqueId) = await RegisterUser("pw");
            var id = Guid.NewGuid();
            // The second account's user id is the first one's plus "#2". If the id were cut at the
            // '#', as a URL fragment would be, requests would reach the first account instead.
            Assert.True(await APIService.Register(id, "Bea", uniqueId + "#2", "bea@example.org", "pw", "user", 28, "Female", "Austin", "placeholder", "TX",
                "I like long walks, board games and going to concerts with new people around town.", "", "", "", "", "", "", "", "", "", "", "",
                "", "Your first school?", "Elm", "Your first car?", "Beetle", 1, DateTime.Now.ToString()));

            Assert.Equal("Your first school?", (await APIService.UserGetSecQ(uniqueId + "#2")).SecQ1);
            Assert.True(await APIService.Login(uniqueId, "pw"));
            // The search runs as the logged-in first user and must find exactly one account, the
            // second one.
            Assert.Equal(id, (await APIService.FindFriend(Guid.Parse(Preferences.Get("user_id", string.Empty)), uniqueId + "#2")).friendfound.Single().friend_id);
        }

        // The flyout's Logout opens the login page, which logs the user out: the flyout then offers to log in.
        [Fact]
        public void Log_out_turns_the_flyout_item_into_login()
        {
            var loop = UiLoop.Install();
            var (_, uniqueId) = loop.Run(() => RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "pw")));
            new App().SendStart();
            // While logged in, the flyout shows a "Logout" item.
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
            // The login page is shown modally inside its own NavigationPage, not inside the shell.
            loop.Run(() => Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(login)));
            login.FindByName<Entry>("EntUniqueID").Text = uniqueId;
            login.FindByName<Entry>("EntPassword").Text = "pw";
            // The login button is a Frame with a tap gesture, so it is tapped through its
            // recognizer rather than clicked.
            var button = login.FindByName<Frame>("btnLogin");
            loop.Post(() => ((TapGestureRecognizer)button.GestureRecognizers[0]).SendTapped(button));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.Empty(loop.Errors);
            // The cast throws unless logging in has replaced MainPage with the shell.
            Assert.Contains(((Shell)Application.Current.MainPage).Items, i => i.Title == "Logout");
        }

        // ProfilePage: contact details (city from the city search), tastes, password and security questions.
        [Fact]
        public void Profile_updates_contact_tastes_password_and_security_questions()
        {
            var loop = UiLoop.Install();
            var (id, uniqueId) = loop.Run(() => RegisterUser("pw"));
            // A second account, used only so that its user id is a taken one.
            var (_, otherUniqueId) = loop.Run(() => RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "pw")));

            Assert.True(loop.Run(() => APIService.UpdateUserContact(id, "Ada", uniqueId, "ada.new@example.org", "user", 31, "Female", "Chicago",
                "placeholder", "IL", AppSettings.DefaultProfilePicURL, "I like long walks, board games and going to concerts with new people.")));
            // The same update is refused when it tries to take the other account's user id.
            Assert.False(loop.Run(() => APIService.UpdateUserContact(id, "Ada", otherUniqueId, "ada.new@example.org", "user", 31, "Female", "Chicago",
                "placeholder", "IL", AppSettings.DefaultProfilePicURL, "I like long walks, board games and going to concerts with new people.")));
            // The first taste is a JSON-array string and the others are plain words. Only the
            // first is read back below.
            Assert.True(loop.Run(() => APIService.UpdateUserPref(id, "[\"Comedy\"]", "Drama", "Fiction", "Jazz", "Tennis", "Engineer", "Chess",
                "Hiking", "Calm", "Single", "Deep")));
            // The questions are sent in the opposite order to registration, so SecQ1 reading "Your
            // first car?" shows they were replaced.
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
            // With the right current password the change succeeds, and the new password then logs
            // in.
            Assert.True(loop.Run(() => APIService.UpdateUserPassword(id, "pw", "pw2")));
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "pw2")));
        }

        // ProfilePage: a picture replaced by one of another file type (a PNG for a JPEG) is shown once, the new one.
        [Fact]
        public async Task A_profile_picture_replaced_by_another_file_type_shows_once()
        {
            // The id is never registered. These blob uploads work for any id without an account.
            var id = Guid.NewGuid();
            await UserBlobStorageService.UploadUserBlob(new MemoryStream(new byte[] { 1 }), ".jpg", id, string.Empty, "other/pic1");
            await UserBlobStorageService.UploadUserBlob(new MemoryStream(new byte[] { 2 }), ".jpg", id, string.Empty, "other/pic2");
            // Slot pic2 is written a second time, now as a PNG over the earlier JPEG.
            await UserBlobStorageService.UploadUserBlob(new MemoryStream(new byte[] { 3 }), ".png", id, string.Empty, "other/pic2");

            // The URL prefix of the user's folder is removed so that only the path inside it is
            // compared. Slot pic2 appears once, with the .png name.
            Assert.Equal(new[] { "other/pic1/pic_v1.jpg", "other/pic2/pic_v1.png" },
                (await UserBlobStorageService.GetSingleUserBlob(id, "other")).Select(p => p.ImageURL.Replace(AppSettings.StorageUrlUsers + id + "/", "")));
        }

        [Fact]
        public async Task Delete_profile_removes_the_account()
        {
            var (id, uniqueId) = await RegisterUser("pw");
            var (otherId, _) = await RegisterUser("pw");
            Assert.True(await APIService.Login(uniqueId, "pw"));

            // A freshly registered account owns no private events.
            Assert.False(await APIService.CheckOwnsPrivateEvents(id));
            // The token belongs to the first account, so deleting the other account is refused.
            Assert.False(await APIService.DeleteProfile(otherId));
            Assert.True(await APIService.DeleteProfile(id));
            // After deletion the user id counts as free again and login fails.
            Assert.False(await APIService.CheckUniqID(uniqueId));
            Assert.False(await APIService.Login(uniqueId, "pw"));
        }

        // ProfilePage (pictures in Azurite): deleting the profile keeps the running app the current one and offers to log in.
        [Fact]
        public void Delete_profile_on_the_profile_page_keeps_the_app_and_offers_login()
        {
            var loop = UiLoop.Install();
            var (_, uniqueId) = loop.Run(() => RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "pw")));
            var app = new App();
            app.SendStart();
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            var page = new Views.ProfilePage();
            loop.Run(() => Shell.Current.Navigation.PushAsync(page));
            // Queues the answer to the confirmation prompt before the click that asks for it.
            Screen.Answers.Enqueue("Confirm");
            // The click handler is called directly with the page as sender.
            loop.Post(() => page.DeleteProfile_Clicked(page, EventArgs.Empty));
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            Assert.False(loop.Run(() => APIService.CheckUniqID(uniqueId)));
            // Deleting the profile keeps the same App instance as Application.Current.
            Assert.Same(app, Application.Current);
            // The login popup is on top of the popup stack.
            Assert.IsType<Views.PopUpPageLogin>(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last());
        }

        // LoginPage registers the phone for push notifications once logged in, tagged with the user.
        [Fact]
        public async Task Login_registers_the_phone_for_push_notifications()
        {
            var (id, uniqueId) = await RegisterUser("pw");
            Assert.True(await APIService.Login(uniqueId, "pw"));
            // The device token is set after login, because registration takes it from Preferences.
            Preferences.Set("device_token", "fcm-token-1");

            await new NotificationRegistrationService().RegisterDeviceAsync();

            var store = fixture.Server.Store;
            // The store's collections are plain dictionaries guarded by Gate, so the test takes
            // that lock to read them.
            lock (store.Gate)
            {
                // Exactly one installation belongs to this user.
                var installation = Assert.Single(store.Installations.Values, i => i.UserId == id);
                Assert.Equal(("fcm", "fcm-token-1"), (installation.Platform, installation.PushChannel));
                // The installation is tagged "user:" plus the account id, so pushes can target
                // this user.
                Assert.Contains("user:" + id, installation.Tags);
            }
        }

        // The Google subset: city search (sign-up, profile, browse), address search (events), and the city of a position.
        [Fact]
        public async Task Places_autocomplete_and_geocoding_answer_from_the_table()
        {
            // Several matches come back in this fixed order.
            Assert.Equal(new[] { "San Antonio, TX, USA", "San Francisco, CA, USA", "San Diego, CA, USA" },
                (await APIService.GoogleLocationCity("san")).predictions.Select(p => p.description));
            // Matching ignores case: "AUS" finds Austin.
            Assert.Equal(new[] { "Austin, TX, USA" }, (await APIService.GoogleLocation("AUS")).predictions.Select(p => p.description));
            // A partial street, "12 cong", matches both addresses.
            Assert.Equal(new[] { "12 Congress Avenue, Austin, TX, USA", "12 Congress Street, Portland, ME, USA" },
                (await APIService.GoogleLocationAddress("12 cong")).predictions.Select(p => p.description));
            // an address with a '#' (a suite) is searched as typed, with the key that follows it
            Assert.Equal("ZERO_RESULTS", (await APIService.GoogleLocationAddress("12 Congress Avenue #4")).status);
            var none = await APIService.GoogleLocation("Zzyzx");
            // No match gives the status ZERO_RESULTS with an empty predictions list, not a null
            // one.
            Assert.Equal(("ZERO_RESULTS", 0), (none.status, none.predictions.Count));

            // Coordinates are passed as strings.
            var near = await APIService.GoogleLatLongCity("30.30", "-97.70");
            Assert.Equal("Austin, TX, USA", near.results[0].formatted_address);
            // The state's short name is taken from the component of type
            // administrative_area_level_1.
            Assert.Equal("TX", near.results[0].address_components.Single(c => c.types.Contains("administrative_area_level_1")).short_name);
            // A position with no known city gives a null result.
            Assert.Null(await APIService.GoogleLatLongCity("0", "0"));
        }
    }
}

/*
 * Sets up the app's Shell. It registers a named route for each view, shows a profile picture from
 * a URL stored in Preferences or a default one, and titles the login/logout item by whether a
 * stored user id parses to a non-empty Guid. The constructor does this once at startup, and the
 * "NewLogin" and "ProfileDeleted" messages repeat the same reads through ChangePic. The
 * constructor and ChangePic both write PicURL, ProfilePicture and userId, and the picture is bound
 * through the shell itself as BindingContext.
 */
using FenleRen.ViewModels;
using FenleRen.Views;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen
{
    public partial class AppShell : Shell
    {
        public string PicURL;
        public Xamarin.Forms.ImageSource ProfilePicture { get; set; }
        public Guid userId;
        public AppShell()
        {
            InitializeComponent();
            // The context stays null until ProfilePicture has a value, and is set to this only
            // afterwards.
            BindingContext = null;
            // Only the exact string "true" triggers a refresh; any other payload is ignored.
            MessagingCenter.Subscribe<string>(this, "NewLogin", (value) =>
            {
                if (value == "true")
                {
                    ChangePic();
                }
            });
            MessagingCenter.Subscribe<string>(this, "ProfileDeleted", (value) =>
            {
                if (value == "true")
                {
                    ChangePic();
                }
            });
            // Each view gets a route name, so these pages can be reached by that name through
            // GoToAsync.
            Routing.RegisterRoute("ItemsPage", typeof(FenleRen.Views.ItemsPage));
            Routing.RegisterRoute("ProfilePage", typeof(FenleRen.Views.ProfilePage));
            Routing.RegisterRoute("CreateEvent", typeof(FenleRen.Views.CreateEvent));
            Routing.RegisterRoute("ItemDetailPage", typeof(FenleRen.Views.ItemDetailPage));
            Routing.RegisterRoute("InterestDetailPage", typeof(FenleRen.Views.InterestDetailPage));
            Routing.RegisterRoute("InterestDetailPagePrivate", typeof(FenleRen.Views.InterestDetailPagePrivate));
            Routing.RegisterRoute("InterestDetailPagePaused", typeof(FenleRen.Views.InterestDetailPagePaused));
            Routing.RegisterRoute("InterestDetailPagePast", typeof(FenleRen.Views.InterestDetailPagePast));
            Routing.RegisterRoute("InterestDetailPagePrivatePast", typeof(FenleRen.Views.InterestDetailPagePrivatePast));
            Routing.RegisterRoute("PopUpPagePublicPref", typeof(FenleRen.Views.PopUpPagePublicPref));
            Routing.RegisterRoute("InterestsPage", typeof(FenleRen.Views.InterestsPage));
            Routing.RegisterRoute("InterestsPagePaused", typeof(FenleRen.Views.InterestsPagePaused));
            Routing.RegisterRoute("InterestsPagePast", typeof(FenleRen.Views.InterestsPagePast));
            Routing.RegisterRoute("ProfilePageFriendTab", typeof(FenleRen.Views.ProfilePageFriendTab));
            Routing.RegisterRoute("ProfilePageFriend", typeof(FenleRen.Views.ProfilePageFriend));
            Routing.RegisterRoute("FriendsListTab", typeof(FenleRen.Views.FriendsListTab));
            Routing.RegisterRoute("FriendsListNav", typeof(FenleRen.Views.FriendsListNav));
            Routing.RegisterRoute("FriendsListSearchNav", typeof(FenleRen.Views.FriendsListSearchNav));
            Routing.RegisterRoute("InterestsTab", typeof(FenleRen.Views.InterestsTab));
            Routing.RegisterRoute("OwnerEventsTab", typeof(FenleRen.Views.OwnerEventsTab));
            Routing.RegisterRoute("OwnerPage", typeof(FenleRen.Views.OwnerPage));
            Routing.RegisterRoute("OwnerDetailPage", typeof(FenleRen.Views.OwnerDetailPage));
            Routing.RegisterRoute("OwnerDetailPagePast", typeof(FenleRen.Views.OwnerDetailPagePast));
            Routing.RegisterRoute("PrivateEventInterestedUsers", typeof(FenleRen.Views.PrivateEventInterestedUsers));
            Routing.RegisterRoute("GroupsTab", typeof(FenleRen.Views.GroupsTab));
            Routing.RegisterRoute("GroupsPage", typeof(FenleRen.Views.GroupsPage));
            Routing.RegisterRoute("OwnerGroups", typeof(FenleRen.Views.OwnerGroups));
            Routing.RegisterRoute("PublicGroupsDetailTab", typeof(FenleRen.Views.PublicGroupsDetailTab));
            Routing.RegisterRoute("PrivateGroupsDetailTab", typeof(FenleRen.Views.PrivateGroupsDetailTab));
            Routing.RegisterRoute("OwnerGroupsDetailTab", typeof(FenleRen.Views.OwnerGroupsDetailTab));
            Routing.RegisterRoute("LoginPage", typeof(FenleRen.Views.LoginPage));

            // A missing key returns the String.Empty default, so an absent or empty stored URL
            // both fall back to the default picture.
            if (!String.IsNullOrEmpty(Preferences.Get("user_PicURL", String.Empty)))
            {
                PicURL = Preferences.Get("user_PicURL", String.Empty);
            }
            else
            {
                PicURL = AppSettings.DefaultProfilePicURL;
            }

            // The string converts implicitly to an ImageSource here, so the constructor loads the
            // URL through Xamarin.Forms' own image source, while ChangePic downloads the bytes
            // itself.
            ProfilePicture = PicURL;
            BindingContext = this;
            try
            {
                // A missing id comes back as an empty string, which makes Guid.Parse throw. Both a
                // missing and a malformed id therefore end up as Guid.Empty, which counts as
                // logged out.
                userId = Guid.Parse(Preferences.Get("user_id", String.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }
            if (userId != Guid.Empty)
            {
                LoginLogout.Title = "Logout";
            }
            else
            {
                // At startup a logged-out user sees "Login or Sign Up", while ChangePic sets just
                // "Login".
                LoginLogout.Title = "Login or Sign Up";
            }
        }
        private async void OnLogoutClicked(object sender, EventArgs e)
        {
            // The "//" prefix makes this an absolute route within the Shell.
            await Shell.Current.GoToAsync("//LoginPage");
        }

        /// <summary>
        /// Runs on a focus event, not a tap, and opens the profile page by absolute route.
        /// </summary>
        async void OpenProfile(System.Object sender, FocusEventArgs e)
        {
            await Shell.Current.GoToAsync("//ProfilePage");
        }

        public void ChangePic()
        {
            // Re-reads the id, because the message may follow a login or a profile deletion that
            // changed it.
            try
            {
                userId = Guid.Parse(Preferences.Get("user_id", String.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }
            try
            {
                PicURL = Preferences.Get("user_PicURL", String.Empty);
                if (String.IsNullOrEmpty(PicURL))
                {
                    PicURL = AppSettings.DefaultProfilePicURL;
                }
            }
            catch
            {
                PicURL = AppSettings.DefaultProfilePicURL;
            }

            // The factory downloads the whole image synchronously with WebClient each time the
            // stream is requested. A failed download is not caught inside this method.
            ProfilePicture = ImageSource.FromStream(() =>
            {
                var client = new System.Net.WebClient();
                var imageBytes = client.DownloadData(PicURL);
                return new System.IO.MemoryStream(imageBytes);
            });
            // This uses the same Guid.Empty rule as the constructor, so the menu title follows the
            // id re-read above.
            if (userId != Guid.Empty)
            {
                LoginLogout.Title = "Logout";
            }
            else
            {
                LoginLogout.Title = "Login";
            }
            BindingContext = this;
        }
    }
}

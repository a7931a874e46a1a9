/*
 * Lets the user look up another user by the ID typed into FriendUniqueID and, when found, shows a
 * result card with that user's name and picture. FindFriendAPI asks the shared
 * App._friendprofileviewModel to run the search, then copies its results into this page's public
 * fields. ViewProfile_Clicked reads those fields to build the navigation route, so it only carries
 * real values after a search has succeeded.
 */
using FenleRen.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendsListSearchNav : ContentPage

    {
        /// <summary>
        /// Until a search succeeds these stay at Guid.Empty and null; a failed search hides the
        /// card but keeps the previous values.
        /// </summary>
        public Guid FriendId;
        public Guid FriendshipId;
        public string friendpic;
        public FriendsListSearchNav()
        {
            InitializeComponent();
            // The result card stays hidden and disabled until a search finds someone.
            SharpnadoFrameFriend.IsVisible = false; SharpnadoFrameFriend.IsEnabled = false;
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                SharpnadoFrameFriend.HorizontalOptions = LayoutOptions.Center;
                SharpnadoFrame.HorizontalOptions = LayoutOptions.Center;
            }
            BindingContext = this;
            // Any stored FriendProfileId is removed each time the page is constructed.
            if (Application.Current.Properties.ContainsKey("FriendProfileId"))
            {
                Application.Current.Properties.Remove("FriendProfileId");
            }
        }
        private async void FindFriendAPI(object sender, EventArgs e)
        {
            FriendWarning.Text = "";
            Guid UserId = Guid.Empty; 
            try
            {
                // Guid.Parse throws on a missing or malformed stored ID, so the catch falls back
                // to Guid.Empty and the search still runs.
                UserId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                UserId = Guid.Empty;
            }
            if (!string.IsNullOrWhiteSpace(FriendUniqueID.Text))
            {
                if (await App._friendprofileviewModel.FindFriendApi(UserId, FriendUniqueID.Text))
                {
                    SharpnadoFrameFriend.IsVisible = true; SharpnadoFrameFriend.IsEnabled = true;
                    FriendNameLabel.Text = App._friendprofileviewModel.userName;
                    FriendId = App._friendprofileviewModel.FriendId;
                    FriendshipId = App._friendprofileviewModel.friendshipId;
                    FriendPic.Source = App._friendprofileviewModel.UserPicSource;
                    friendpic = App._friendprofileviewModel.UserPic;
                }
                else
                {
                    SharpnadoFrameFriend.IsVisible = false; SharpnadoFrameFriend.IsEnabled = false;         //friend not found; hide control
                    FriendWarning.Text = "Oops! No profile found";
                    IsBusy = false;
                    return;
                }
            }
            else
            {
                FriendWarning.Text = "Please enter a user ID";
                return;
            }

        }
        async void ViewProfile_Clicked(System.Object sender, System.EventArgs e)
        {
             // Each Guid is written into the query string in its default hyphenated form.
             await Shell.Current.GoToAsync($"ProfilePageFriendTab?friendpic={friendpic}&friendid={FriendId}&friendshipid={FriendshipId}");
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {

            base.OnDisappearing();
        }
    }
}

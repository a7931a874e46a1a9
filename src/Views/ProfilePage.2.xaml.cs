/*
 * Handles the profile page's buttons and resets its edit modes. Preference and security-question
 * buttons open Rg.Plugins.Popup pages, and the feedback tap opens an email draft. When the page
 * disappears, it returns any open profile or preference edit to its read-only look, unless
 * ChangingPic is set. The two reset methods read App._userprofileviewModel, which is shared
 * application-wide, to refill the profile fields and to write the preference values back to
 * CrossSettings.
 */
using FenleRen.Renderers;
using FenleRen.ViewModels;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Hands the two stored questions and their answers from the shared view model to the
        /// popup's constructor, in the order question 1, answer 1, question 2, answer 2.
        /// </summary>
        async void ChangeSecQButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageChangeSecQ(App._userprofileviewModel.SecQ1, App._userprofileviewModel.AnswSecQ1,
                App._userprofileviewModel.SecQ2, App._userprofileviewModel.AnswSecQ2));
        }

        /// <summary>
        /// Each category handler below pushes a newly built popup page of its own type and awaits
        /// only the push, not the popup's closing.
        /// </summary>
        async void ClickedMovies(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPage());
        }
        async void ClickedTV(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageTV());
        }
        async void ClickedBooks(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageBooks());
        }
        async void ClickedMusic(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageMusic());
        }
        async void ClickedSports(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageSports());
        }
        async void ClickedWork(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageWork());
        }
        async void ClickedHobbies(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageHobbies());
        }
        async void ClickedActiv(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageActiv());
        }
        async void ClickedComm(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageComm());
        }
        async void ClickedFamily(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageFamily());
        }
        async void ClickedConversation(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageConversation());
        }
        /// <summary>
        /// Returns the profile card to view mode: greys out and disables every input, restores the
        /// frame style and glow from application resources, and swaps button sizes so Edit is 50
        /// and Confirm and Cancel shrink to 25 and are disabled.
        /// </summary>
        void ClickedCancelEditProfileDisap()
        {
            // Both resource lookups are cast directly, so the keys must exist in
            // Application.Current.Resources with matching types.
            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameBlurDark"];
            SharpnadoFrame.AcrylicGlowColor = (Color)Application.Current.Resources["CommonBackgroundColor"];
            ActivityIndicatorContact.IsVisible = false;
            IsBusy = false;
            ChangeUserName.PlaceholderColor = Color.DarkGray;
            ChangeUserName.TextColor = Color.DarkGray;
            ChangeCityState.TextColor = Color.DarkGray;
            ChangeUserAge.PlaceholderColor = Color.DarkGray;
            ChangeUserAge.TextColor = Color.DarkGray;
            ChangeUserGender.TitleColor = Color.DarkGray;
            ChangeUserGender.TextColor = Color.DarkGray;
            ChangeUserUniqueID.PlaceholderColor = Color.DarkGray;
            ChangeUserUniqueID.TextColor = Color.DarkGray;
            ChangeUserEmail.PlaceholderColor = Color.DarkGray;
            ChangeUserEmail.TextColor = Color.DarkGray;
            ChangePassword.TextColor = Color.DarkGray;
            Column1Title.TextColor = Color.DarkGray;
            ChangeProfilePic.IsEnabled = false;
            ChangeUserName.IsEnabled = false;
            ChangeCityState.IsEnabled = false;
            ChangeUserAge.IsEnabled = false;
            ChangeUserGender.IsEnabled = false;
            ChangeUserUniqueID.IsEnabled = false;
            ChangeUserEmail.IsEnabled = false;
            ChangePassword.IsEnabled = false;
            EditProfileInfo.IsEnabled = true;
            EditProfileInfo.HeightRequest = 50;
            EditProfileInfo.WidthRequest = 50;
            ConfirmEditProfile.IsEnabled = false;
            ConfirmEditProfile.HeightRequest = 25;
            ConfirmEditProfile.WidthRequest = 25;
            CancelEditProfile.IsEnabled = false;
            CancelEditProfile.HeightRequest = 25;
            CancelEditProfile.WidthRequest = 25;
            // Name, age, ID and email show their saved values as placeholders, city uses Text and
            // gender uses the picker Title, so any unconfirmed typed text is not swapped for the
            // saved value here.
            ChangeUserName.Placeholder = App._userprofileviewModel.UserName;
            ChangeUserName.HorizontalOptions = LayoutOptions.Start;
            ChangeCityState.Text = App._userprofileviewModel.CityState;
            ChangeCityState.HorizontalOptions = LayoutOptions.Start;
            ChangeUserAge.Placeholder = App._userprofileviewModel.UserAge;
            ChangeUserAge.HorizontalOptions = LayoutOptions.Start;
            ChangeUserGender.Title = App._userprofileviewModel.UserGender;
            ChangeUserGender.HorizontalOptions = LayoutOptions.Start;
            ChangeUserUniqueID.Placeholder = App._userprofileviewModel.UserUniqueID;
            // Unique ID and email are aligned to the end, while the fields above are aligned to
            // the start.
            ChangeUserUniqueID.HorizontalOptions = LayoutOptions.End;
            ChangeUserEmail.Placeholder = App._userprofileviewModel.UserEmail;
            ChangeUserEmail.HorizontalOptions = LayoutOptions.End;
        }

        /// <summary>
        /// Returns the preferences section to view mode by collapsing the confirm row to zero
        /// height, hiding the confirm and cancel buttons through opacity and disabling them, and
        /// locking all eleven category grids.
        /// </summary>
        void ClickedCancelEditPrefDisap()
        {
            ActivityIndicatorPref.IsVisible = false;
            IsBusy = false;
            // Auto sizes the edit row to its button, and Star gives the remaining height to the
            // activity indicator row.
            RowEditPref.Height = GridLength.Auto;
            RowActivityIndicPref.Height = GridLength.Star;
            RowConfirmPref.Height = new GridLength(0);
            StackButtonsPref.Opacity = 0;
            StackButtonsPref.IsEnabled = false;
            btnConfirmPref.Opacity = 0;
            btnConfirmPref.IsEnabled = false;
            btnCancelPref.Opacity = 0;
            btnCancelPref.IsEnabled = false;
            btnEditPref.Opacity = 1;
            btnEditPref.IsEnabled = true;
            GridPrefMovies.IsEnabled = false;
            GridPrefTV.IsEnabled = false;
            GridPrefBooks.IsEnabled = false;
            GridPrefMusic.IsEnabled = false;
            GridPrefSports.IsEnabled = false;
            GridPrefWork.IsEnabled = false;
            GridPrefHobbies.IsEnabled = false;
            GridPrefActiv.IsEnabled = false;
            GridPrefComm.IsEnabled = false;
            GridPrefFamily.IsEnabled = false;
            GridPrefConversation.IsEnabled = false;
            // Writes the view model's current preference values into local settings under fixed
            // keys. The "Activities" key is taken from UserPrefActivities, and the other keys
            // match their property suffixes.
            CrossSettings.Current.AddOrUpdateValue("Movies", App._userprofileviewModel.UserPrefMovies);
            CrossSettings.Current.AddOrUpdateValue("TV", App._userprofileviewModel.UserPrefTV);
            CrossSettings.Current.AddOrUpdateValue("Books", App._userprofileviewModel.UserPrefBooks);
            CrossSettings.Current.AddOrUpdateValue("Music", App._userprofileviewModel.UserPrefMusic);
            CrossSettings.Current.AddOrUpdateValue("Sports", App._userprofileviewModel.UserPrefSports);
            CrossSettings.Current.AddOrUpdateValue("Work", App._userprofileviewModel.UserPrefWork);
            CrossSettings.Current.AddOrUpdateValue("Hobbies", App._userprofileviewModel.UserPrefHobbies);
            CrossSettings.Current.AddOrUpdateValue("Activities", App._userprofileviewModel.UserPrefActivities);
            CrossSettings.Current.AddOrUpdateValue("Comm", App._userprofileviewModel.UserPrefComm);
            CrossSettings.Current.AddOrUpdateValue("Family", App._userprofileviewModel.UserPrefFamily);
            CrossSettings.Current.AddOrUpdateValue("Conversation", App._userprofileviewModel.UserPrefConversation);
        }

        async void FeedbackTapped(object sender, EventArgs e)
        {
            // Xamarin.Essentials opens the platform mail composer with the subject "Feedback "
            // plus the user id, an empty body, and the recipient from AppSettings.
            await Email.ComposeAsync("Feedback " + userId.ToString(), string.Empty, AppSettings.FeedbackCallevioContact);
        }

        /// <summary>
        /// Running async void in a lifecycle override means the base call and the resets run
        /// synchronously, since nothing here is awaited.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // While ChangingPic is true, neither reset runs, so any edit controls keep their
            // current state.
            if (!ChangingPic)
            {
                // The two checks are independent, so if both edit modes are showing, both are
                // reset, preferences first.
                if (StackButtonsPref.IsVisible)
                {
                    ClickedCancelEditPrefDisap();
                }
                if (CancelEditProfile.IsVisible)
                {
                    ClickedCancelEditProfileDisap();
                }
            }
        }
    }
}

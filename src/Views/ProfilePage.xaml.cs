/*
 * Handles the edit, confirm and cancel actions for two sections of the profile page: the user's
 * contact profile and the user's interest preferences. It also opens a password-change popup.
 * Profile editing checks the warning labels, the email format, the description length and a
 * profanity filter. It then picks each value to send and calls APIService.UpdateUserContact,
 * writing the results to Preferences and rebuilding the shell on success. Preference editing
 * toggles grid rows and enabled state, then sends eleven category strings read from CrossSettings
 * through APIService.UpdateUserPref. App._userprofileviewModel holds the current values that
 * cancel restores and confirm falls back to, and the ResponseCode setting decides whether a login
 * popup replaces the normal result.
 */
using FFImageLoading.Forms;
using FenleRen.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Puts the profile section back into its read-only state and discards any edit in
        /// progress. The frame style, picture, entry texts, colours, enabled flags and button sizes
        /// are reset from stored values, not from what the user typed. It touches the same controls
        /// as the confirm path below, so a control added there should be reset here too.
        /// </summary>
        private void ClickedCancelEditProfile(object sender, EventArgs e)
        {
            // The frame style is chosen by platform; on any other platform the style is left as it
            // was and only the glow colour below changes.
            if (Device.RuntimePlatform == Device.Android)
            {
                SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameBlur"];

            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameBlurDark"];
            }

            SharpnadoFrame.AcrylicGlowColor = (Color)Application.Current.Resources["CommonBackgroundColor"];

            // Hides the spinner and clears the busy state in case a confirm left them showing.
            ActivityIndicatorContact.IsVisible = false;
            IsBusy = false;

            // Only these two warnings are cleared on cancel; the other warning labels keep
            // whatever text they hold.
            UserUniqueIDWarning.Text = string.Empty;
            UserEmailWarning.Text = string.Empty;

            // A stored "user_PicURL" wins; an empty or missing value falls back to
            // AppSettings.DefaultProfilePicURL. The confirm path uses the same rule when no new
            // photo is uploaded.
            if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
                PicURL = Preferences.Get("user_PicURL", string.Empty);
            else
                PicURL = AppSettings.DefaultProfilePicURL;

            // originalPicture records the URL the page was reset to.
            originalPicture = PicURL;

            // The lambda runs when the image source asks for its stream, so WebClient.DownloadData
            // fetches the whole image at that moment and holds it in a MemoryStream.
            ProfilePic.Source = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(PicURL)));
            // Clearing photo stops a picture picked during the cancelled edit from being uploaded
            // later, because confirm uploads only when photo is non-null.
            photo = null;

            // Cancel paints the fields dark grey, whereas the confirm path paints them white once
            // it starts saving.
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

            ChangeUserDescription.PlaceholderColor = Color.DarkGray;
            ChangeUserDescription.TextColor = Color.DarkGray;

            ChangePassword.TextColor = Color.DarkGray;
            ChangeSecQ.TextColor = Color.DarkGray;
            Column1Title.TextColor = Color.DarkGray;

            // Opacity, enabled state and font size together mark which button is live: the edit
            // button at full opacity and size 50, confirm and cancel dimmed to 0.5 and size 25.
            EditProfileInfo.Opacity = 1;
            ConfirmEditProfile.Opacity = 0.5;
            CancelEditProfile.Opacity = 0.5;

            // Entry texts are refilled from the shared view model, so anything typed since editing
            // began is lost. Gender sets both Title and SelectedItem because the confirm path
            // reads the Title.
            ChangeUserName.Text = App._userprofileviewModel.UserName;
            ChangeUserName.HorizontalOptions = LayoutOptions.Start;

            ChangeCityState.Text = App._userprofileviewModel.CityState;
            ChangeCityState.HorizontalOptions = LayoutOptions.Start;

            ChangeUserAge.Text = App._userprofileviewModel.UserAge;
            ChangeUserAge.HorizontalOptions = LayoutOptions.Start;

            ChangeUserGender.Title = App._userprofileviewModel.UserGender;
            ChangeUserGender.HorizontalOptions = LayoutOptions.Start;
            ChangeUserGender.SelectedItem = App._userprofileviewModel.UserGender;

            ChangeUserUniqueID.Text = App._userprofileviewModel.UserUniqueID;
            // Unique ID, email and description align to the end, while name, city/state, age and
            // gender align to the start.
            ChangeUserUniqueID.HorizontalOptions = LayoutOptions.End;

            ChangeUserEmail.Text = App._userprofileviewModel.UserEmail;
            ChangeUserEmail.HorizontalOptions = LayoutOptions.End;

            ChangeUserDescription.Text = App._userprofileviewModel.User_Description;
            ChangeUserDescription.HorizontalOptions = LayoutOptions.End;

            // Every input, including the picture, password and security-question controls, is
            // disabled until the edit button turns them on again.
            ChangeProfilePic.IsEnabled = false;
            ChangeUserName.IsEnabled = false;
            ChangeCityState.IsEnabled = false;
            ChangeUserAge.IsEnabled = false;
            ChangeUserGender.IsEnabled = false;
            ChangeUserUniqueID.IsEnabled = false;
            ChangeUserEmail.IsEnabled = false;
            ChangePassword.IsEnabled = false;
            ChangeUserDescription.IsEnabled = false;
            ChangeSecQ.IsEnabled = false;

            EditProfileInfo.IsEnabled = true;
            EditProfileFont.Size = 50;

            ConfirmEditProfile.IsEnabled = false;
            ConfirmEditProfileFont.Size = 25;

            CancelEditProfile.IsEnabled = false;
            CancelEditProfileFont.Size = 25;

        }

        /// <summary>
        /// Validates the edited profile, sends it to the server and, on success, stores the new
        /// values locally and rebuilds the shell. Each failed check returns early with a warning or
        /// an alert and leaves the controls editable.
        /// </summary>
        private async void ClickedConfirmEditProfile(object sender, EventArgs e)
        {
            // One EmailAddressAttribute instance serves both the early check and the later choice
            // of which email to send.
            EmailAddressAttribute emailattribute = new EmailAddressAttribute();

            // The update goes ahead only when all seven warning labels are empty, and each of
            // name, age, unique ID, email and description has text or a placeholder. The gender
            // picker must also have a title. The single & and | operators evaluate every operand,
            // which does no harm here because each is a plain property read. If any part fails,
            // the method ends with no message.
            if ((string.IsNullOrEmpty(NameWarning.Text)) & (string.IsNullOrEmpty(CityStateWarning.Text)) & (string.IsNullOrEmpty(AgeWarning.Text)) & (string.IsNullOrEmpty(GenderWarning.Text)) & (string.IsNullOrEmpty(UserDescriptionWarning.Text)) & (string.IsNullOrEmpty(UserUniqueIDWarning.Text)) & (string.IsNullOrEmpty(UserEmailWarning.Text))
                & ((!string.IsNullOrEmpty(ChangeUserDescription.Text)) | (!string.IsNullOrEmpty(ChangeUserDescription.Placeholder))) & ((!string.IsNullOrEmpty(ChangeUserName.Text)) | (!string.IsNullOrEmpty(ChangeUserName.Placeholder))) & ((!string.IsNullOrEmpty(ChangeUserUniqueID.Text)) | (!string.IsNullOrEmpty(ChangeUserUniqueID.Placeholder))) & ((!string.IsNullOrEmpty(ChangeUserEmail.Text)) | (!string.IsNullOrEmpty(ChangeUserEmail.Placeholder))) & (!string.IsNullOrEmpty(ChangeUserGender.Title)) & ((!string.IsNullOrEmpty(ChangeUserAge.Text)) | (!string.IsNullOrEmpty(ChangeUserAge.Placeholder))))
            {

                // A failed email check sets a warning and stops before the busy indicator or any
                // control changes.
                if (!emailattribute.IsValid(ChangeUserEmail.Text))
                {
                    //InvalidEmailWarning
                    UserEmailWarning.Text = "Please enter a valid email address";
                    return;
                }

                // A new filter is built on every confirm, and the extra terms are added in both
                // lower-case and capitalised forms.
                ProfanityFilter.Interfaces.IProfanityFilter profanityfilter = new ProfanityFilter.ProfanityFilter();

                profanityfilter.AddProfanity("dick");
                profanityfilter.AddProfanity("Dick");
                profanityfilter.AddProfanity("shit");
                profanityfilter.AddProfanity("Shit");
                profanityfilter.AddProfanity("fuck");
                profanityfilter.AddProfanity("Fuck");

                // Length counts UTF-16 characters: a 49-character description is rejected and a
                // 50-character one passes. This check runs before the profanity scan, so a short
                // text that also contains flagged terms gets the length warning first.
                if (ChangeUserDescription.Text.Length < 50)
                {
                    UserDescriptionWarning.Text = "Your profile description must be at least 50 characters";
                    return;
                }

                // Only a description with zero detected terms goes on to the save; otherwise the
                // final else branch censors the text and asks the user to edit it.
                if (profanityfilter.DetectAllProfanities(ChangeUserDescription.Text).Count() == 0)
                {
                    // From here the controls are locked and restyled before the network call, so
                    // values cannot change while the request is pending.
                    ActivityIndicatorContact.IsVisible = true;
                    IsBusy = true;

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameBlur"];

                    }
                    else if (Device.RuntimePlatform == Device.iOS)
                    {
                        SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameBlurDark"];
                    }

                    SharpnadoFrame.AcrylicGlowColor = (Color)Application.Current.Resources["CommonBackgroundColor"];

                    ChangeUserName.PlaceholderColor = Color.White;
                    ChangeUserName.TextColor = Color.White;

                    ChangeCityState.TextColor = Color.White;

                    ChangeUserAge.PlaceholderColor = Color.White;
                    ChangeUserAge.TextColor = Color.White;

                    ChangeUserGender.TitleColor = Color.White;
                    ChangeUserGender.TextColor = Color.White;

                    ChangeUserUniqueID.PlaceholderColor = Color.White;
                    ChangeUserUniqueID.TextColor = Color.White;

                    ChangeUserEmail.PlaceholderColor = Color.White;
                    ChangeUserEmail.TextColor = Color.White;

                    ChangeUserDescription.PlaceholderColor = Color.White;
                    ChangeUserDescription.TextColor = Color.White;

                    ChangePassword.TextColor = Color.White;
                    ChangeSecQ.TextColor = Color.White;
                    Column1Title.TextColor = Color.White;

                    ChangeProfilePic.IsEnabled = false;
                    ChangeUserName.IsEnabled = false;
                    ChangeCityState.IsEnabled = false;
                    ChangeUserAge.IsEnabled = false;
                    ChangeUserGender.IsEnabled = false;
                    ChangeUserUniqueID.IsEnabled = false;
                    ChangeUserEmail.IsEnabled = false;
                    ChangeUserDescription.IsEnabled = false;
                    ChangePassword.IsEnabled = false;
                    ChangeSecQ.IsEnabled = false;

                    EditProfileInfo.IsEnabled = true;
                    EditProfileFont.Size = 50;

                    ConfirmEditProfile.IsEnabled = false;
                    ConfirmEditProfileFont.Size = 25;

                    CancelEditProfile.IsEnabled = false;
                    CancelEditProfileFont.Size = 25;

                    EditProfileInfo.Opacity = 1;
                    ConfirmEditProfile.Opacity = 0.5;
                    CancelEditProfile.Opacity = 0.5;

                    // Each field below falls back to the view model value when its entry is empty
                    // or unchanged. Name, age, unique ID and email count as unchanged when the
                    // text equals the entry's placeholder, while city/state and description
                    // compare with the view model value. For example, a name entry holding only
                    // its placeholder text sends the stored name.
                    if (!string.IsNullOrEmpty(ChangeUserName.Text))
                    {
                        if (ChangeUserName.Text != ChangeUserName.Placeholder)
                        {
                            UserName = ChangeUserName.Text;
                        }
                        else
                            UserName = App._userprofileviewModel.UserName;
                    }
                    else
                        UserName = App._userprofileviewModel.UserName;

                    if (!string.IsNullOrEmpty(ChangeCityState.Text))
                    {
                        if (ChangeCityState.Text != App._userprofileviewModel.CityState)
                        {
                            CityState = ChangeCityState.Text;
                        }
                        else
                            CityState = App._userprofileviewModel.CityState;
                    }
                    else
                        CityState = App._userprofileviewModel.CityState;

                    if (!string.IsNullOrEmpty(ChangeUserDescription.Text))
                    {
                        if ((ChangeUserDescription.Text.Length > 0) & (ChangeUserDescription.Text != App._userprofileviewModel.User_Description))
                        {
                            user_Description = ChangeUserDescription.Text;
                        }
                        else
                            user_Description = App._userprofileviewModel.User_Description;
                    }
                    else
                        user_Description = App._userprofileviewModel.User_Description;

                    // Age is parsed with int.Parse, from the entry or from the view model's
                    // string. A value such as "27" becomes 27, while text that is not a plain
                    // integer makes int.Parse throw a FormatException.
                    if (!string.IsNullOrEmpty(ChangeUserAge.Text))
                    {
                        if (ChangeUserAge.Text != ChangeUserAge.Placeholder)
                        {
                            UserAge = int.Parse(ChangeUserAge.Text);
                        }
                        else
                            UserAge = int.Parse(App._userprofileviewModel.UserAge);

                    }
                    else
                        UserAge = int.Parse(App._userprofileviewModel.UserAge);

                    if (!string.IsNullOrEmpty(ChangeUserUniqueID.Text))
                    {
                        if ((ChangeUserUniqueID.Text != ChangeUserUniqueID.Placeholder))
                        {
                            UserUniqueID = ChangeUserUniqueID.Text;
                        }
                        else
                            UserUniqueID = App._userprofileviewModel.UserUniqueID;
                    }
                    else
                        UserUniqueID = App._userprofileviewModel.UserUniqueID;

                    if (!string.IsNullOrEmpty(ChangeUserEmail.Text))
                    {
                        // The validity test repeats the early-return check on the same text, so
                        // the email sent depends on whether the text equals the placeholder.
                        if (emailattribute.IsValid(ChangeUserEmail.Text) & (ChangeUserEmail.Text != ChangeUserEmail.Placeholder))
                        {
                            UserEmail = ChangeUserEmail.Text;
                        }
                        else
                            UserEmail = App._userprofileviewModel.UserEmail;
                    }
                    else
                        UserEmail = App._userprofileviewModel.UserEmail;

                    // Gender comes from the picker's Title, which cancel sets from the view model.
                    UserGender = ChangeUserGender.Title;

                    // A new picture is uploaded only when a photo is held and profilepicdone is 1.
                    // The extension from the photo's path, the current PicURL, userId and the
                    // "profilepic" tag go to UploadUserBlob. If the upload throws, the empty catch
                    // leaves PicURL and UserPicURL as they were and the save continues.
                    if (photo != null && profilepicdone == 1)
                    {
                        try
                        {
                            string extension = Path.GetExtension(photo.Path);
                            string UserProfilePicURL = await UserBlobStorageService.UploadUserBlob(photo.GetStream(), extension, userId, PicURL, "profilepic");

                            UserPicURL = UserProfilePicURL;
                            PicURL = UserProfilePicURL;
                        }
                        catch
                        {
                        }

                    }
                    else if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
                    {
                        // Without a new upload, the stored URL or else the default is sent, the
                        // same rule the cancel path uses.
                        PicURL = Preferences.Get("user_PicURL", string.Empty);
                        UserPicURL = Preferences.Get("user_PicURL", string.Empty);
                    }
                    else
                    {
                        PicURL = AppSettings.DefaultProfilePicURL;
                        UserPicURL = AppSettings.DefaultProfilePicURL;
                    }

                    // role and zipcode are fixed values sent with every update.
                    string role = "user";
                    string zipcode = "placeholder";

                    // City and state come from splitting on commas and trimming, so "Austin, TX"
                    // gives "Austin" and "TX". With no comma, index 1 throws, the catch swallows
                    // it and the state stays at the view model's userState. With "A, B, C" only
                    // the first two parts are used.
                    string[] CityStateArray = CityState.Split(',');
                    string user_City = App._userprofileviewModel.userCity;

                    try
                    {
                        user_City = CityStateArray[0].Trim();
                    }
                    catch
                    {
                    }

                    string user_State = App._userprofileviewModel.userState;
                    try
                    {
                        user_State = CityStateArray[1].Trim();
                    }
                    catch
                    {
                    }


                    // The user id is read from Preferences and parsed with Guid.Parse, which
                    // throws on an empty or malformed string.
                    bool isUpdateSuccess = await APIService.UpdateUserContact(Guid.Parse(Preferences.Get("user_id", string.Empty)), UserName, UserUniqueID, UserEmail, role, UserAge, UserGender, user_City, zipcode, user_State, UserPicURL, user_Description);

                    // The ResponseCode setting is read after the call. "Login again" takes
                    // priority over isUpdateSuccess and opens the login popup instead of either
                    // alert.
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        ActivityIndicatorContact.IsVisible = false;
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else
                    if (isUpdateSuccess)
                    {
                        //Invalidates the main profile pic if changed
                        await CachedImage.InvalidateCache(ProfilePic.Source, FFImageLoading.Cache.CacheType.All, true);

                        // Local copies are written only after a successful update. The picture key
                        // is removed and then set to UserPicURL, which is either the upload result
                        // or the previous URL.
                        Preferences.Set("user_FirstName", UserName);
                        if (Preferences.ContainsKey("user_PicURL"))
                        {
                            Preferences.Remove("user_PicURL");
                        }
                        Preferences.Set("user_PicURL", UserPicURL);

                        Preferences.Set("user_City", user_City);
                        Preferences.Set("user_State", user_State);
                        Preferences.Set("user_Age", UserAge);
                        Preferences.Set("user_Gender", UserGender);

                        // The temporary picture reference is cleared once the new URL is stored.
                        UserTempPic = string.Empty;

                        IsBusy = false;
                        ActivityIndicatorContact.IsVisible = false;

                        await DisplayAlert("Success!", "Information updated", "Continue");

                        // The profile reload is awaited before MainPage is replaced with a new
                        // AppShell. The "NewLogin" message with sender "true" is sent only after
                        // that replacement.
                        await App._userprofileviewModel.LoadUserProfile();

                        Application.Current.MainPage = new AppShell();
                        MessagingCenter.Send<string>("true", "NewLogin");
                    }
                    else
                    {
                        IsBusy = false;
                        ActivityIndicatorContact.IsVisible = false;

                        // On failure nothing is written locally; the controls stay locked with the
                        // values the user entered.
                        await DisplayAlert("Error", "Oops! Something went wrong!", "Go back");
                    }

                }
                else
                {
                    // The description is replaced by the filter's censored version so the user can
                    // see which terms to change. The controls stay editable because the locking
                    // steps above run only on the clean path.
                    ChangeUserDescription.Text = profanityfilter.CensorString(ChangeUserDescription.Text);
                    IsBusy = false;
                    ActivityIndicatorContact.IsVisible = false;

                    await DisplayAlert("Oops!", "Please replace all censored terms in your profile description", "Go back");
                }
            }
        }



        /// <summary>
        /// Opens the preference grids for editing only when userId is set; Guid.Empty gets a prompt
        /// instead. Collapsing RowEditPref to height 0 and sizing RowConfirmPref to Auto swaps the
        /// edit button row for the confirm and cancel row.
        /// </summary>
        private async void ClickedEditPref(object sender, EventArgs e)
        {
            if (userId != Guid.Empty)
            {
                RowEditPref.Height = new GridLength(0);
                RowConfirmPref.Height = GridLength.Auto;
                StackButtonsPref.Opacity = 1;
                StackButtonsPref.IsEnabled = true;
                btnConfirmPref.IsEnabled = true;
                btnCancelPref.IsEnabled = true;

                RowActivityIndicPref.Height = new GridLength(0);

                GridPrefMovies.IsEnabled = true;
                GridPrefTV.IsEnabled = true;

                GridPrefBooks.IsEnabled = true;
                GridPrefMusic.IsEnabled = true;
                GridPrefSports.IsEnabled = true;
                GridPrefWork.IsEnabled = true;

                GridPrefHobbies.IsEnabled = true;
                GridPrefActiv.IsEnabled = true;
                GridPrefComm.IsEnabled = true;
                GridPrefFamily.IsEnabled = true;
                GridPrefConversation.IsEnabled = true;
            }
            else
            {
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
            }
        }


        /// <summary>
        /// Locks the preference grids and restores the edit row first, then sends whatever each of
        /// the eleven categories holds in CrossSettings. The grids are not read here, so those
        /// settings must already hold the user's choices.
        /// </summary>
        private async void ClickedConfirmEditPref(object sender, EventArgs e)
        {

            ActivityIndicatorPref.IsVisible = true;
            IsBusy = true;

            RowEditPref.Height = GridLength.Auto;
            // RowActivityIndicPref takes Star height so the spinner fills the space left by the
            // collapsed confirm row.
            RowActivityIndicPref.Height = GridLength.Star;
            RowConfirmPref.Height = new GridLength(0);
            StackButtonsPref.Opacity = 0;
            StackButtonsPref.IsEnabled = false;
            btnConfirmPref.IsEnabled = false;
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

            // Each category string defaults to empty when its key is missing, and is sent as-is.
            string UserPrefMovies = CrossSettings.Current.GetValueOrDefault("Movies", string.Empty);
            string UserPrefTV = CrossSettings.Current.GetValueOrDefault("TV", string.Empty);

            string UserPrefBooks = CrossSettings.Current.GetValueOrDefault("Books", string.Empty);
            string UserPrefMusic = CrossSettings.Current.GetValueOrDefault("Music", string.Empty);
            string UserPrefSports = CrossSettings.Current.GetValueOrDefault("Sports", string.Empty);
            string UserPrefWork = CrossSettings.Current.GetValueOrDefault("Work", string.Empty);

            string UserPrefHobbies = CrossSettings.Current.GetValueOrDefault("Hobbies", string.Empty);
            string UserPrefActivities = CrossSettings.Current.GetValueOrDefault("Activities", string.Empty);
            string UserPrefComm = CrossSettings.Current.GetValueOrDefault("Comm", string.Empty);
            string UserPrefFamily = CrossSettings.Current.GetValueOrDefault("Family", string.Empty);
            string UserPrefConversation = CrossSettings.Current.GetValueOrDefault("Conversation", string.Empty);

            // IsBusy and the spinner are cleared on each of the three outcomes below, and "Login
            // again" in ResponseCode takes priority over isUpdateSuccess.
            bool isUpdateSuccess = await APIService.UpdateUserPref(Guid.Parse(Preferences.Get("user_id", string.Empty)), UserPrefMovies, UserPrefTV, UserPrefBooks, UserPrefMusic, UserPrefSports, UserPrefWork, UserPrefHobbies, UserPrefActivities, UserPrefComm, UserPrefFamily, UserPrefConversation);

            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
            {
                ActivityIndicatorPref.IsVisible = false;
                IsBusy = false;

                await Navigation.PushPopupAsync(new PopUpPageLogin());
            }
            else
            if (isUpdateSuccess)
            {
                ActivityIndicatorPref.IsVisible = false;
                IsBusy = false;

                await DisplayAlert("Success!", "Preferences updated", "Continue");
            }
            else
            {
                ActivityIndicatorPref.IsVisible = false;
                IsBusy = false;
                await DisplayAlert("Error", "Oops! Something went wrong!", "Go back");
            }
        }




        /// <summary>
        /// Restores the same locked layout as a confirm without calling the server. It then
        /// overwrites the eleven CrossSettings keys with the view model's values, so a later
        /// confirm sends the stored preferences rather than choices from the abandoned edit.
        /// </summary>
        private void ClickedCancelEditPref(object sender, EventArgs e)
        {
            ActivityIndicatorPref.IsVisible = false;
            IsBusy = false;

            RowEditPref.Height = GridLength.Auto;
            RowActivityIndicPref.Height = GridLength.Star;
            RowConfirmPref.Height = new GridLength(0);
            StackButtonsPref.Opacity = 0;
            StackButtonsPref.IsEnabled = false;
            btnConfirmPref.IsEnabled = false;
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

            //re-assigns the default strings so that they don't interfere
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

        /// <summary>
        /// Password changes happen in a separate popup pushed onto the navigation stack; this
        /// handler does nothing further once the push completes.
        /// </summary>
        private async void ChangePasswordButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageChangePassword());
        }
    }
}

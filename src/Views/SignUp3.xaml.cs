/*
 * Handles the picture and final steps of a multi-tab sign-up page. After a gallery or camera pick,
 * PicGallery_clickedNext scales the chosen slot's image to JPEG and sends it to ContentModerator,
 * then either keeps it (setting that slot's done flag to 1) or resets the slot. The delete
 * handlers close gaps among slots 2–4 by shifting later pictures down. btnSignUp3_clicked needs at
 * least two done flags and uploads each kept picture through UserBlobStorageService under a fresh
 * Guid. It then checks the values stored in Preferences and CrossSettings, sends them to
 * APIService.Register, and on success clears the stored preferences and ends on the login page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FFImageLoading.Forms;
using FenleRen.Services;
using Microsoft.WindowsAzure.Storage.Blob;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using System.Net.NetworkInformation;
using ImageCircle.Forms.Plugin.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Core;
using System.ComponentModel.DataAnnotations;
using Xamarin.Essentials;
using System.Net;
using Plugin.Settings;

namespace FenleRen.Views
{
    public partial class SignUp3 : ContentPage
    {
        /// <summary>
        /// Works on the slot chosen by gallery_pic_nb (0 is the profile picture, 1–4 are
        /// OtherPic1–4), which must already hold the picked image and its size. A loading popup
        /// stays on screen until one of the branches below pops it. Every exit resets
        /// gallery_pic_nb to 0. Every exit except the success path also clears the slot's picture
        /// and done flag, so a rejected or failed picture is never counted by btnSignUp3_clicked.
        /// </summary>
        private async void PicGallery_clickedNext()
        {
            await Navigation.PushPopupAsync(new LoadingSignUp("Image loading..."));

            // The 1000×1000 defaults are always replaced by one of the three branches below.
            int desiredWidth = 1000;
            int desiredHeight = 1000;

            //Resize according to desired dimension
            if (originalWidth < 1000d | originalHeight < 1000d)
            {
                // When either side is under 1000, the image is scaled up so the shorter side
                // reaches 1000 and the aspect ratio is kept. For example, 500×800 gives factors 2
                // and 1.25; Max picks 2, so the result is 1000×1600.
                double diffWidth = 1000d / originalWidth;
                double diffHeight = 1000d / originalHeight;
                double diff = Math.Max(diffWidth, diffHeight);
                desiredWidth = (int)(originalWidth * diff);
                desiredHeight = (int)(originalHeight * diff);
            }
            else if (originalWidth > 1000d & originalHeight > 1000d)
            {
                // When both sides exceed 1000, the image is scaled down so the shorter side lands
                // on 1000. For example, 2000×3000 gives divisors 2 and 3; Min picks 2, so the
                // result is 1000×1500.
                double diffWidth = originalWidth / 1000d;
                double diffHeight = originalHeight / 1000d;
                double diff = Math.Min(diffWidth, diffHeight);
                desiredWidth = (int)(originalWidth / diff);
                desiredHeight = (int)(originalHeight / diff);
            }
            else
            {
                // This branch is reached only when neither side is below 1000 and at least one
                // side is exactly 1000, for example 1000×1500. The size is kept as it is.
                desiredWidth = (int)(originalWidth);
                desiredHeight = (int)(originalHeight);
            }

            //Process Images
            byte[] data = new byte[0];
            // Each slot's control renders its current image as JPEG at quality 90, at the size
            // computed above.
            if (gallery_pic_nb == 0)
            {
                data = await ProfilePic.GetImageAsJpgAsync(90, desiredWidth, desiredHeight);
            }
            else if (gallery_pic_nb == 1)
            {
                data = await OtherPic1.GetImageAsJpgAsync(90, desiredWidth, desiredHeight);
            }
            else if (gallery_pic_nb == 2)
            {
                data = await OtherPic2.GetImageAsJpgAsync(90, desiredWidth, desiredHeight);
            }
            else if (gallery_pic_nb == 3)
            {
                data = await OtherPic3.GetImageAsJpgAsync(90, desiredWidth, desiredHeight);
            }
            else if (gallery_pic_nb == 4)
            {
                data = await OtherPic4.GetImageAsJpgAsync(90, desiredWidth, desiredHeight);
            }

            // A null result means the image could not be produced. It falls through to the last
            // else branch, which shows the "trouble with that pic" alert.
            if (data != null)
            {
                // Turns the bytes into hyphen-separated hex text and parses each pair back with
                // base 16. The images array ends up holding the same byte values as data, in a new
                // array.
                string[] hexValuesSplit = BitConverter.ToString(data).Split('-');
                byte[] images = new byte[hexValuesSplit.Length];
                for (int i = 0; i < hexValuesSplit.Length; i++)
                {
                    images[i] = Convert.ToByte(hexValuesSplit[i], 16);
                }

                // The moderation result can come back null, or with a null ImageModeration. Both
                // cases are handled below as a server-side failure.
                ContentModerator.EvaluationData sign_up_pic_analysis = await ContentModerator.ModerateImages(new MemoryStream(images));

                if (sign_up_pic_analysis != null)
                {
                    if (sign_up_pic_analysis.ImageModeration != null)
                    {
                        // A picture is accepted only when both scores are under 0.8. For example,
                        // adult 0.3 with racy 0.85 is rejected, because the single & requires both
                        // comparisons to hold.
                        if (sign_up_pic_analysis.ImageModeration.AdultClassificationScore < 0.8 & sign_up_pic_analysis.ImageModeration.RacyClassificationScore < 0.8)
                        {
                            // On acceptance, the slot's Source becomes a stream factory over the
                            // matching photo field, so the displayed image comes from the picked
                            // file rather than from the moderated JPEG. The done flag set here is
                            // what btnSignUp3_clicked counts and checks before uploading.
                            if (gallery_pic_nb == 0)
                            {
                                ProfilePic.Source = ImageSource.FromStream(() =>
                                {
                                    return photo.GetStream();
                                });
                                profilepicdone = 1;
                            }
                            else if (gallery_pic_nb == 1)
                            {
                                OtherPic1.Source = ImageSource.FromStream(() =>
                                {
                                    return photo1.GetStream();
                                });
                                otherpic1done = 1;
                            }
                            else if (gallery_pic_nb == 2)
                            {
                                // Only slots 2–4 have delete buttons. Slots 0 and 1 can only be
                                // replaced by picking again.
                                DeletePic2Button.IsVisible = true;
                                OtherPic2.Source = ImageSource.FromStream(() =>
                                {
                                    return photo2.GetStream();
                                });
                                otherpic2done = 1;
                            }
                            else if (gallery_pic_nb == 3)
                            {
                                DeletePic3Button.IsVisible = true;
                                OtherPic3.Source = ImageSource.FromStream(() =>
                                {
                                    return photo3.GetStream();
                                });
                                otherpic3done = 1;
                            }
                            else if (gallery_pic_nb == 4)
                            {
                                DeletePic4Button.IsVisible = true;
                                OtherPic4.Source = ImageSource.FromStream(() =>
                                {
                                    return photo4.GetStream();
                                });
                                otherpic4done = 1;
                            }

                            // Resets the selector so the next pick defaults to the profile slot
                            // unless the caller sets it again.
                            gallery_pic_nb = 0;

                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }

                        }
                        else
                        {
                            // A rejected picture: the loading popup is popped first (wrapped in
                            // try/catch in case popping throws), then the slot is cleared and the
                            // user is told why.
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }

                            // The profile slot is never left empty. It goes back to the picture
                            // downloaded from AppSettings.DefaultProfilePicURL, while slots 1–4
                            // get a null Source.
                            if (gallery_pic_nb == 0)
                            {
                                ProfilePic.Source = ImageSource.FromStream(() =>
                                {
                                    return new MemoryStream(new WebClient().DownloadData(AppSettings.DefaultProfilePicURL));
                                });
                                profilepicdone = 0;
                            }
                            else if (gallery_pic_nb == 1)
                            {
                                OtherPic1.Source = null;
                                otherpic1done = 0;
                            }
                            else if (gallery_pic_nb == 2)
                            {

                                OtherPic2.Source = null;
                                otherpic2done = 0;
                            }
                            else if (gallery_pic_nb == 3)
                            {
                                OtherPic3.Source = null;
                                otherpic3done = 0;
                            }
                            else if (gallery_pic_nb == 4)
                            {
                                OtherPic4.Source = null;
                                otherpic4done = 0;
                            }

                            // This alert is for a picture that failed the score test. The two
                            // branches below use a different alert for a missing moderation
                            // result.
                            await DisplayAlert("Oops!", "This picture does not fit our terms of use. Please select another one", "Go back");
                            gallery_pic_nb = 0;
                            return;
                        }
                    }
                    else
                    {
                        // No ImageModeration in the result: the slot is reset the same way as a
                        // rejection, but the alert reports a server-side problem instead of a
                        // terms-of-use problem.
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch { }

                        if (gallery_pic_nb == 0)
                        {
                            ProfilePic.Source = ImageSource.FromStream(() =>
                            {
                                return new MemoryStream(new WebClient().DownloadData(AppSettings.DefaultProfilePicURL));
                            });
                            profilepicdone = 0;
                        }
                        else if (gallery_pic_nb == 1)
                        {
                            OtherPic1.Source = null;
                            otherpic1done = 0;
                        }
                        else if (gallery_pic_nb == 2)
                        {

                            OtherPic2.Source = null;
                            otherpic2done = 0;
                        }
                        else if (gallery_pic_nb == 3)
                        {
                            OtherPic3.Source = null;
                            otherpic3done = 0;
                        }
                        else if (gallery_pic_nb == 4)
                        {
                            OtherPic4.Source = null;
                            otherpic4done = 0;
                        }

                        await DisplayAlert("Oops!", "Something went wrong on our end!", "Go back");
                        gallery_pic_nb = 0;
                        return;
                    }

                }
                else
                {
                    // The whole moderation result is null: the slot is reset the same way as a
                    // rejection and the server-side alert is shown.
                    try
                    {
                        await Navigation.PopPopupAsync();
                    }
                    catch { }

                    if (gallery_pic_nb == 0)
                    {
                        ProfilePic.Source = ImageSource.FromStream(() =>
                        {
                            return new MemoryStream(new WebClient().DownloadData(AppSettings.DefaultProfilePicURL));
                        });
                        profilepicdone = 0;
                    }
                    else if (gallery_pic_nb == 1)
                    {
                        OtherPic1.Source = null;
                        otherpic1done = 0;
                    }
                    else if (gallery_pic_nb == 2)
                    {

                        OtherPic2.Source = null;
                        otherpic2done = 0;
                    }
                    else if (gallery_pic_nb == 3)
                    {
                        OtherPic3.Source = null;
                        otherpic3done = 0;
                    }
                    else if (gallery_pic_nb == 4)
                    {
                        OtherPic4.Source = null;
                        otherpic4done = 0;
                    }

                    await DisplayAlert("Oops!", "Something went wrong on our end!", "Go back");
                    gallery_pic_nb = 0;
                    return;
                }

            }
            else
            {
                // No JPEG data could be produced: the slot is reset and the user is asked to pick
                // another picture.
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch { }

                if (gallery_pic_nb == 0)
                {
                    ProfilePic.Source = ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(new WebClient().DownloadData(AppSettings.DefaultProfilePicURL));
                    });
                    profilepicdone = 0;
                }
                else if (gallery_pic_nb == 1)
                {
                    OtherPic1.Source = null;
                    otherpic1done = 0;
                }
                else if (gallery_pic_nb == 2)
                {

                    OtherPic2.Source = null;
                    otherpic2done = 0;
                }
                else if (gallery_pic_nb == 3)
                {
                    OtherPic3.Source = null;
                    otherpic3done = 0;
                }
                else if (gallery_pic_nb == 4)
                {
                    OtherPic4.Source = null;
                    otherpic4done = 0;
                }

                await DisplayAlert("Oops!", "We're having trouble with that pic. Please pick another one", "Go back");
                gallery_pic_nb = 0;
            }

        }

        /// <summary>
        /// Keeps pictures 2–4 packed from slot 2 upward. The next filled slot's Source, photo and
        /// done flag move into slot 2, then that slot's own delete handler runs to continue the
        /// shift. For example, with 2, 3 and 4 all filled, deleting 2 leaves old 3 in slot 2, old 4
        /// in slot 3, and slot 4 empty.
        /// </summary>
        private void DeletePic2Clicked(object sender, EventArgs e)
        {
            OtherPic2.Source = null;
            otherpic2done = 0;
            DeletePic2Button.IsVisible = false;
            // Slot 3 is checked before slot 4, so the nearest picture fills the gap. If only slots
            // 2 and 4 hold pictures, picture 4 moves straight into slot 2.
            if (OtherPic3.Source != null)
            {
                OtherPic2.Source = OtherPic3.Source;
                photo2 = photo3;
                otherpic2done = otherpic3done;
                DeletePic2Button.IsVisible = true;
                // This call clears slot 3 and pulls slot 4 into it, so a single press can shift
                // two pictures.
                DeletePic3Clicked(sender, e);
            }
            else if (OtherPic4.Source != null)
            {
                OtherPic2.Source = OtherPic4.Source;
                photo2 = photo4;
                otherpic2done = otherpic4done;
                DeletePic2Button.IsVisible = true;
                DeletePic4Clicked(sender, e);
            }

        }

        /// <summary>
        /// Clears slot 3 and, if slot 4 holds a picture, moves it down and clears slot 4. The
        /// cleared slot's photo field is not reset; only the done flag set to 0 keeps the old file
        /// out of the upload in btnSignUp3_clicked.
        /// </summary>
        private void DeletePic3Clicked(object sender, EventArgs e)
        {
            OtherPic3.Source = null;
            otherpic3done = 0;
            DeletePic3Button.IsVisible = false;
            if (OtherPic4.Source != null)
            {
                OtherPic3.Source = OtherPic4.Source;
                photo3 = photo4;
                otherpic3done = otherpic4done;
                DeletePic3Button.IsVisible = true;
                DeletePic4Clicked(sender, e);
            }
        }

        /// <summary>
        /// Last link in the shift chain: it only clears slot 4 and hides its button.
        /// </summary>
        private void DeletePic4Clicked(object sender, EventArgs e)
        {
            OtherPic4.Source = null;
            otherpic4done = 0;
            DeletePic4Button.IsVisible = false;
        }

        /// <summary>
        /// Runs in a fixed order: the terms checkbox, the count of at least two pictures, the
        /// uploads, reading the stored values, the uniqID availability check, three validation
        /// groups, and then registration. Each early failure hides the activity indicator, and the
        /// validation failures also switch the parent tab to the page holding the bad field.
        /// </summary>
        private async void btnSignUp3_clicked(object sender, EventArgs e)
        {

            // This is checked before the indicator is shown, so it is the only failure that needs
            // no UI reset.
            if (!CheckTerms.IsChecked)
            {
                await DisplayAlert("Error", "You need to read and accept our terms of service, privacy policy, and EULA to create an account", "Go back");
                return;
            }

            EmailAddressAttribute emailChecker = new EmailAddressAttribute();

            
            ActivityIndicator.IsVisible = true;
            ActivityIndicator.IsRunning = true;

            // A new id is made on every press, so each attempt uploads its pictures and registers
            // under a different NewUserId.
            Guid NewUserId = Guid.NewGuid();

            // Each done flag is 0 or 1 in this code, so the sum counts the kept pictures. For
            // example, a profile picture plus OtherPic3 gives 2 and passes.
            if(profilepicdone + otherpic1done + otherpic2done + otherpic3done + otherpic4done < 2)
            {

                await DisplayAlert("Error", "Please upload at least two profile pictures", "Go back");
                btnSignUp3Lbl.Text = "Sign up!";
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
                return;


            }

            // A kept profile picture with a file path is uploaded, and the returned URL is stored
            // as user_picURL. Every other case stores the default URL, so user_picURL always has a
            // value before registration reads it.
            if(photo != null && profilepicdone == 1)
            {

                // The extension is taken from the path, so a photo without a Path cannot be
                // uploaded. It falls back to the default picture.
                if(photo.Path != null)
                {
                    string extension_photo = Path.GetExtension(photo.Path);

                    // The string after string.Empty names the location for each picture:
                    // "profilepic" here, and "other/pic1" to "other/pic4" below. These calls run
                    // before the field checks, so pictures are already stored when a later check
                    // fails.
                    string profile_pic_url = await UserBlobStorageService.UploadUserBlob(photo.GetStream(), extension_photo, NewUserId, string.Empty, "profilepic");
                    Preferences.Set("user_picURL", profile_pic_url);
                }
                else
                {
                    Preferences.Set("user_picURL", AppSettings.DefaultProfilePicURL);
                }
                
            }
            else
            {
                Preferences.Set("user_picURL", AppSettings.DefaultProfilePicURL);
            }

            // Extra pictures are uploaded only when their done flag is 1. The returned URLs are
            // not kept, and a missing Path silently skips that picture.
            if(photo1 != null && otherpic1done == 1)
            {
                if(photo1.Path != null)
                {
                    string extension_photo1 = Path.GetExtension(photo1.Path);
                    await UserBlobStorageService.UploadUserBlob(photo1.GetStream(), extension_photo1, NewUserId, string.Empty, "other/pic1");
                }         
            }

            if (photo2 != null && otherpic2done == 1)
            {
                if (photo2.Path != null)
                {
                    string extension_photo2 = Path.GetExtension(photo2.Path);
                    await UserBlobStorageService.UploadUserBlob(photo2.GetStream(), extension_photo2, NewUserId, string.Empty, "other/pic2");
                }              
            }

            if (photo3 != null && otherpic3done == 1)
            {
                if (photo3.Path != null)
                {
                    string extension_photo3 = Path.GetExtension(photo3.Path);
                    await UserBlobStorageService.UploadUserBlob(photo3.GetStream(), extension_photo3, NewUserId, string.Empty, "other/pic3");
                }
              
            }

            if (photo4 != null && otherpic4done == 1)
            {
                if (photo4.Path != null)
                {
                    string extension_photo4 = Path.GetExtension(photo4.Path);
                    await UserBlobStorageService.UploadUserBlob(photo4.GetStream(), extension_photo4, NewUserId, string.Empty, "other/pic4");
                }
                
            }

            //Data Collection
            //Account infos
            string user_FirstName = Preferences.Get("username", string.Empty);
            // Account values come from Preferences. Missing keys read as an empty string, or as 0
            // for age, and the checks below treat those as missing fields.
            string uniqID = Preferences.Get("uniqID", string.Empty);
            string email = Preferences.Get("email", string.Empty);
            string UserIdInUser = Preferences.Get("UserIdInUse", string.Empty);
            string password = Preferences.Get("password", string.Empty);
            string Confirmpassword = Preferences.Get("Confirmpassword", string.Empty);

            string SecQ1 = Preferences.Get("SelectedQ1", string.Empty);
            string AnswSecQ1 = Preferences.Get("AnswerSecQ1", string.Empty);
            string SecQ2 = Preferences.Get("SelectedQ2", string.Empty);
            string AnswSecQ2 = Preferences.Get("AnswerSecQ2", string.Empty);

            int AgreedTerms = 1;
            DateTime ProfileCreationDate = DateTime.Now;

            string role = "user";

            //Personal infos
            int user_age = Preferences.Get("age", 0);
            string user_gender = Preferences.Get("gender", string.Empty);
            string user_City = Preferences.Get("city", string.Empty);
            string user_zipcode = "placeholder";
            string user_State = Preferences.Get("state", string.Empty);
            string user_Description = Preferences.Get("user_Description", string.Empty);

            //Preferences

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

            //Picture for db only
            string user_picURL = Preferences.Get("user_picURL", string.Empty);

            #region Check_Contact
            // The server is asked about uniqID only when one was entered. A true result means the
            // id is already taken, and the user is sent back to the first tab.
            if (uniqID.Length > 0)
            {
                bool CheckUniqID = await APIService.CheckUniqID(uniqID);

                if (CheckUniqID)
                {
                    await DisplayAlert("Error", "This user ID is already in use. Please enter another one", "Go back");
                    btnSignUp3Lbl.Text = "Sign up!";
                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;
                    // The parent is read as a SignUpTab and used as a TabbedPage. Children[0], [1]
                    // and [2] are the tabs holding the contact, personal and preference fields.
                    TabbedPage tabs = (TabbedPage)(this.Parent as SignUpTab);
                    tabs.CurrentPage = tabs.Children[0];
                    return;
                }

            }



            // Fails on any of these: the UserIdInUse flag set to "true", a missing name, uniqID,
            // email or password, an email rejected by EmailAddressAttribute, a confirmation that
            // differs from the password, a missing security question or answer, or the same
            // question chosen twice. The single | evaluates every operand before deciding.
            if (UserIdInUser == "true" | user_FirstName.Length == 0 | user_FirstName == string.Empty | uniqID.Length == 0 | uniqID == string.Empty | email.Length == 0 | email == string.Empty | !emailChecker.IsValid(email) | password.Length == 0 | password == string.Empty | Confirmpassword != password | SecQ1 == string.Empty | AnswSecQ1.Length == 0 | AnswSecQ1 == string.Empty | SecQ2 == string.Empty | AnswSecQ2.Length == 0 | AnswSecQ2 == string.Empty | SecQ1 == SecQ2)
            {
                await DisplayAlert("Error", "Some contact information missing", "Go back");
                btnSignUp3Lbl.Text = "Sign up!";
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
                TabbedPage tabs = (TabbedPage)(this.Parent as SignUpTab);
                tabs.CurrentPage = tabs.Children[0];

            }
            else if (user_age < 18 | user_gender.Length == 0 | user_City.Length == 0 | user_City == string.Empty | user_State.Length == 0 | user_State == string.Empty | user_Description.Length < 50 | user_Description == string.Empty)
            {
                // Personal check: age must be at least 18, gender, city and state must be present,
                // and the description must have at least 50 characters. Any failure sends the user
                // to the second tab.
                await DisplayAlert("Error", "Age, gender or location information missing", "Go back");
                btnSignUp3Lbl.Text = "Sign up!";
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
                TabbedPage tabs = (TabbedPage)(this.Parent as SignUpTab);
                tabs.CurrentPage = tabs.Children[1];

            }
            else if (CrossSettings.Current.GetValueOrDefault("Movies", string.Empty) == "" | CrossSettings.Current.GetValueOrDefault("TV", string.Empty) == "" | CrossSettings.Current.GetValueOrDefault("Books", string.Empty) == "" | CrossSettings.Current.GetValueOrDefault("Music", string.Empty) == "" | CrossSettings.Current.GetValueOrDefault("Sports", string.Empty) == "" | CrossSettings.Current.GetValueOrDefault("Work", string.Empty) == "" | CrossSettings.Current.GetValueOrDefault("Hobbies", string.Empty) == "" | CrossSettings.Current.GetValueOrDefault("Activities", string.Empty) == "" | CrossSettings.Current.GetValueOrDefault("Comm", string.Empty) == "" | CrossSettings.Current.GetValueOrDefault("Family", string.Empty) == "" | CrossSettings.Current.GetValueOrDefault("Conversation", string.Empty) == "")
            {
                // Preference check: each of the eleven categories read above must be non-empty, or
                // the user is sent to the third tab.
                await DisplayAlert("Error", "Please enter at least one answer for each preference category!", "Go back");
                btnSignUp3Lbl.Text = "Sign up!";
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
                TabbedPage tabs = (TabbedPage)(this.Parent as SignUpTab);
                tabs.CurrentPage = tabs.Children[2];
            }
            #endregion
            else
            {
                #region signup

                // This loading popup stays on the popup stack through the success alerts below. It
                // is removed later by the Disappearing handler or by the failure branch.
                await Navigation.PushPopupAsync(new LoadingSignUp("Creating your profile"));

                // Register returns true on success. The creation time is sent as DateTime.Now
                // converted to a string with the current culture's format.
                if (await APIService.Register(NewUserId, user_FirstName, uniqID, email, password, role, user_age, user_gender, user_City, user_zipcode, user_State, user_Description, UserPrefMovies, UserPrefTV, UserPrefBooks, UserPrefMusic, UserPrefSports, UserPrefWork, UserPrefHobbies, UserPrefActivities, UserPrefComm, UserPrefFamily, UserPrefConversation, user_picURL, SecQ1, AnswSecQ1, SecQ2, AnswSecQ2, AgreedTerms, ProfileCreationDate.ToString()))
                {
                    (this.Parent as SignUpTab).iconColor4 = Color.White;

                    // On success the stored email is removed. The other Preferences values read
                    // above are left in place.
                    if (Preferences.ContainsKey("email"))
                    {
                        Preferences.Remove("email");
                    }

                    // Every preference category is cleared so a later sign-up starts empty.
                    // Politic and Religion are also reset even though this method does not read
                    // them.
                    CrossSettings.Current.AddOrUpdateValue("Movies", "", null);
                    CrossSettings.Current.AddOrUpdateValue("TV", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Books", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Music", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Sports", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Work", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Hobbies", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Activities", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Comm", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Family", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Conversation", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Politic", "", null);
                    CrossSettings.Current.AddOrUpdateValue("Religion", "", null);

                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;

                    await DisplayAlert("Success!", "Your account has been created", "Continue");

                    //Notif request
                    if (Device.RuntimePlatform == "Android")
                    {
                        // This notice is shown only when Device.RuntimePlatform is "Android".
                        await DisplayAlert("Notifications", "Please change your phone settings to allow Callevio to send you notifications", "Go back");
                    }

                    //Referral code input
                    if (Preferences.ContainsKey("FriendRefCode"))
                    {
                        // A stored referral code is sent with the new id and then removed, so it
                        // is used only once.
                        await APIService.UseRefCode(NewUserId, Xamarin.Essentials.Preferences.Get("FriendRefCode", string.Empty));
                        Preferences.Remove("FriendRefCode");
                    }


                    // The referral popup is the last step. Leaving the app's sign-up flow is
                    // driven by its Disappearing event rather than by this method.
                    PopUpPageRefCode popUp = new PopUpPageRefCode(NewUserId);

                    popUp.TranslationX = 0.5f;
                    popUp.TranslationY = 0.5f;

                    // Runs once the referral popup has left the screen. It pops the remaining
                    // loading popup, closes the modal sign-up, pops again, and opens the login
                    // page as a new modal. Each popup pop and the push are wrapped in try/catch so
                    // one failing call does not stop the sequence.
                    popUp.Disappearing += async (sender2, e2) =>
                    {

                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch
                        {
                        }

                        // This call is not wrapped, so an exception here skips the login-page push
                        // that follows.
                        await Navigation.PopModalAsync();

                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch
                        {
                        }

                        try
                        {
                            await Navigation.PushModalAsync(new NavigationPage(new LoginPage()));
                        }
                        catch
                        {
                        }

                    };

                    await Navigation.PushPopupAsync(popUp);

                }
                else
                {

                    // Registration returned false: the loading popup is removed and the form is
                    // reset, while the user stays on this tab to retry.
                    try
                    {
                        await Navigation.PopPopupAsync();
                    }
                    catch
                    {
                    }


                    await DisplayAlert("Error", "Oops! A user is already registered with these credentials", "Go back");
                    btnSignUp3Lbl.Text = "Sign up!";
                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;
                }

                #endregion

            }

        }



    }


}

/*
 * Handles the fourth extra gallery picture and the shared pipeline that every gallery slot passes
 * through: pick a photo, show it, resize and compress it to JPEG, screen it with ContentModerator,
 * then keep and upload it or roll the slot back. The slot being processed is held in
 * gallery_pic_nb, where 0 is the profile picture and 1 to 4 the extra pictures. The photo fields
 * hold the picked files, and the otherpicNdone flags mark filled slots. Delete handlers shift
 * later pictures down so slots stay contiguous, and mirror each move in user blob storage. Two
 * methods switch the profile card into edit mode.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Security.Cryptography;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using FenleRen.Services;
using FenleRen.Models;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.Net;
using Sharpnado.Presentation.Forms;
using System.Timers;
using FFImageLoading.Forms;
using static FFImageLoading.Transformations.CircleTransformation;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace FenleRen.Views
{
    public partial class ProfilePage : ContentPage
    {
        //Edit Profile or Other Pictures Methods
        private async void ChangeOtherPic4Clicked(object sender, EventArgs e)
        {
            // Guid.Empty means no signed-in user; in that case only the sign-up alert in the else
            // branch runs.
            if (userId != Guid.Empty)
            {
                //Redirect task to the lower empty space
                if (OtherPic1.Source == null) { ChangeOtherPic1Clicked(sender, e); return; }
                // Each redirect returns immediately, so this handler picks into slot 4 only when
                // slots 1 to 3 all have a source, and pictures fill in order without gaps.
                if (OtherPic2.Source == null) { ChangeOtherPic2Clicked(sender, e); return; }
                if (OtherPic3.Source == null) { ChangeOtherPic3Clicked(sender, e); return; }

                //Perform photo picking task
                if (photostatus.ToString() == "Granted")
                {
                    //Say a loading spinner is loading now
                    ChangingPic = true;
                    //Allow user to pick a photo from its gallery
                    photo4 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions() { PhotoSize = PhotoSize.Small });
                    //Stop if user cancelled their pic selection in gallery
                    if (photo4 == null) { ChangingPic = false; return; }
                    // Exceptions from reading or displaying the picked photo are swallowed, and
                    // the slot is not processed further.
                    try
                    {
                        //Get photo picked
                        Stream stream = photo4.GetStream();
                        //Upload picture in app view
                        OtherPic4.Source = ImageSource.FromStream(() => { return stream; });
                        //When loading completes, get its original height/width
                        OtherPic4.Success += (senderpic, epic) => { originalHeight = epic.ImageInformation.OriginalHeight; originalWidth = epic.ImageInformation.OriginalWidth; };
                        //Cancel loading spinner
                        gallery_pic_nb = 4;
                        // gallery_pic_nb must be set before this call, since
                        // PicGallery_clickedNext uses it to choose the control to compress and the
                        // slot to fill. That method is async void and returns at its first await,
                        // so ChangingPic is cleared while loading and moderation continue.
                        PicGallery_clickedNext();
                        ChangingPic = false;
                    }
                    catch
                    {
                        //Just continue and not upload the selected photo
                    }
                }
                else
                {
                    // Photo permission is requested only when the stored status is not Granted.
                    // The result replaces photostatus, so a later tap can skip the request.
                    photostatus = await Xamarin.Essentials.Permissions.RequestAsync<Photos>();
                    if (photostatus.ToString() == "Granted")
                    {
                        //Say a loading spinner is loading now
                        ChangingPic = true;
                        //Allow user to pick a photo from its gallery
                        photo4 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions() { PhotoSize = PhotoSize.Small });
                        //Stop if user cancelled their pic selection in gallery
                        if (photo4 == null) { ChangingPic = false; return; }
                        // Same sequence as the Granted branch above, run right after permission
                        // has been granted.
                        try
                        {
                            //Get photo picked
                            Stream stream = photo4.GetStream();
                            //Upload picture in app view
                            OtherPic4.Source = ImageSource.FromStream(() => { return stream; });
                            //When loading completes, get its original height/width
                            OtherPic4.Success += (senderpic, epic) => { originalHeight = epic.ImageInformation.OriginalHeight; originalWidth = epic.ImageInformation.OriginalWidth; };
                            //Cancel loading spinner
                            gallery_pic_nb = 4;
                            PicGallery_clickedNext();
                            ChangingPic = false;
                        }
                        catch
                        {
                            //Just continue and not upload the selected photo
                        }
                    }
                    else
                    {
                        //Launch alert to say to user that pick photo operation has been cancelled
                        await DisplayAlert("Oops!", "Please allow access to your gallery", "Go back");
                        // A refused permission leaves the slot untouched and only clears the
                        // loading flag.
                        ChangingPic = false;
                    }
                }
            }
            else
            {
                // Without a signed-in user nothing is picked, and the slot checks above are never
                // reached.
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
                ChangingPic = false;
            }
        }
        /// <summary>
        /// Compresses the image shown in the gallery_pic_nb slot, screens it, and then finalizes or
        /// rolls back that slot. Image size comes from originalWidth and originalHeight, which the
        /// Success handlers set. Each of the four outcomes closes the loading popup and resets
        /// gallery_pic_nb to 0.
        /// </summary>
        private async void PicGallery_clickedNext()
        {
            // The popup pushed here is popped in every outcome below. Each pop is wrapped in
            // try/catch, so a failed pop does not stop the rollback or the alert that follows it.
            await Navigation.PushPopupAsync(new LoadingSignUp("Image loading..."));
            //Define optimal width/height
            int optimal_width = 1000;
            int optimal_height = 1000;
            //If photo has a bad quality, we scale it up to 1000x1000
            if (originalWidth < 1000 || originalHeight < 1000)
            {
                double ratiow = 1000 / originalWidth;
                double ratioh = 1000 / originalHeight;
                double finalratio = Math.Max(ratiow, ratioh);
                optimal_width = (int)(originalWidth * finalratio);
                optimal_height = (int)(originalHeight * finalratio);
            }
            else if (originalWidth > 1000 && originalHeight > 1000)
            {
                double ratiow = originalWidth / 1000;
                double ratioh = originalHeight / 1000;
                double finalratio = Math.Min(ratiow, ratioh);
                optimal_width = (int)(originalWidth / finalratio);
                optimal_height = (int)(originalHeight / finalratio);
            }
            else
            {
                optimal_width = (int)originalWidth;
                optimal_height = (int)originalHeight;
            }
            byte[] imagetosend = new byte[0];
            // Each slot compresses its own control at JPEG quality 90 to the computed size. A
            // gallery_pic_nb outside 0 to 4 leaves the initial empty array.
            if (gallery_pic_nb == 0)
            { 
                //Compress photo to ultimate photo size acceptable (minimum size with good quality) while keeping it in "Jpeg" format
                imagetosend = await ProfilePic.GetImageAsJpgAsync(90, optimal_width, optimal_height);
            }
            else if (gallery_pic_nb == 1)
            {
                //Compress photo to ultimate photo size acceptable (minimum size with good quality) while keeping it in "Jpeg" format
                imagetosend = await OtherPic1.GetImageAsJpgAsync(90, optimal_width, optimal_height);
            }
            else if (gallery_pic_nb == 2)
            {
                //Compress photo to ultimate photo size acceptable (minimum size with good quality) while keeping it in "Jpeg" format
                imagetosend = await OtherPic2.GetImageAsJpgAsync(90, optimal_width, optimal_height);
            }
            else if (gallery_pic_nb == 3)
            {
                //Compress photo to ultimate photo size acceptable (minimum size with good quality) while keeping it in "Jpeg" format
                imagetosend = await OtherPic3.GetImageAsJpgAsync(90, optimal_width, optimal_height);
            }
            else if (gallery_pic_nb == 4)
            {
                //Compress photo to ultimate photo size acceptable (minimum size with good quality) while keeping it in "Jpeg" format
                imagetosend = await OtherPic4.GetImageAsJpgAsync(90, optimal_width, optimal_height);
            }
            // A null JPEG result skips moderation and takes the "trouble with that pic" rollback
            // at the end.
            if (imagetosend != null)
            {
                //Convert jpg bytes to byte array
                string[] hexValuesSplit = BitConverter.ToString(imagetosend).Split('-');
                // BitConverter writes each byte as a hex pair joined by dashes. Splitting on '-'
                // and parsing each pair back rebuilds the same bytes in a new array, which feeds
                // the moderation stream.
                byte[] bytestream = new byte[hexValuesSplit.Length];
                for (int i = 0; i < hexValuesSplit.Length; i++) { bytestream[i] = Convert.ToByte(hexValuesSplit[i], 16); }
                //Check if the photo is adult or hot/racy
                var EvaluationResult = await ContentModerator.ModerateImages(new MemoryStream(bytestream));
                // The nested checks give three ways to reject: no result, no ImageModeration data,
                // or a score that is too high. The first two show "Something went wrong on our
                // end!", the last the terms-of-use alert.
                if (EvaluationResult != null)
                {
                    if (EvaluationResult.ImageModeration != null)
                    {
                        // Both scores must be strictly below 0.8 to accept. Adult 0.2 with racy
                        // 0.85 is rejected, and a score of exactly 0.8 is rejected too.
                        if (EvaluationResult.ImageModeration.AdultClassificationScore < 0.8 && EvaluationResult.ImageModeration.RacyClassificationScore < 0.8)
                        {
                            // On acceptance, each control is re-pointed at a new stream from its
                            // picked file. Slot 0 then enters edit mode through
                            // ClickedEditProfileMethod, and slots 1 to 4 are uploaded by
                            // UploadOtherPiC.
                            if (gallery_pic_nb == 0)
                            {
                                ProfilePic.Source = ImageSource.FromStream(() => { return photo.GetStream(); });
                                profilepicdone = 1;
                                ClickedEditProfileMethod();
                            }
                            else if (gallery_pic_nb == 1)
                            {
                                OtherPic1.Source = ImageSource.FromStream(() => { return photo1.GetStream(); });
                                otherpic1done = 1;
                                // UploadOtherPiC reads gallery_pic_nb before its first await, so
                                // the reset to 0 further down does not change which slot it
                                // uploads.
                                UploadOtherPiC();
                            }
                            else if (gallery_pic_nb == 2)
                            {
                                // Slots 2 to 4 also reveal their delete button once their picture
                                // is accepted.
                                DeletePic2Button.IsVisible = true;
                                OtherPic2.Source = ImageSource.FromStream(() => { return photo2.GetStream(); });
                                otherpic2done = 1;
                                UploadOtherPiC();
                            }
                            else if (gallery_pic_nb == 3)
                            {
                                DeletePic3Button.IsVisible = true;
                                OtherPic3.Source = ImageSource.FromStream(() => { return photo3.GetStream(); });
                                otherpic3done = 1;
                                UploadOtherPiC();
                            }
                            else if (gallery_pic_nb == 4)
                            {
                                DeletePic4Button.IsVisible = true;
                                OtherPic4.Source = ImageSource.FromStream(() => { return photo4.GetStream(); });
                                otherpic4done = 1;
                                UploadOtherPiC();
                            }
                            // Every outcome ends with gallery_pic_nb at 0, the value that selects
                            // the profile picture slot.
                            gallery_pic_nb = 0;
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }
                        }
                        else
                        {
                            // Rejected by score: the popup is closed first, then the slot is
                            // rolled back before the terms-of-use alert.
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }
                            // Slot 0 is restored from PicURL with a synchronous WebClient download
                            // inside the stream factory. Slots 1 to 4 are cleared, and their done
                            // flag goes back to 0.
                            if (gallery_pic_nb == 0)
                            {
                                //If user has an original picture, return to it
                                ProfilePic.Source = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(PicURL)); });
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
                            gallery_pic_nb = 0;
                            await DisplayAlert("Oops!", "This picture does not fit our terms of use. Please select another one", "Go back");
                        }
                    }
                    else
                    {
                        // No ImageModeration data: same rollback as a rejection, but with the
                        // generic error message.
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch { }
                        if (gallery_pic_nb == 0)
                        {
                            //If user has an original picture, return to it
                            ProfilePic.Source = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(PicURL)); });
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
                        gallery_pic_nb = 0;
                        await DisplayAlert("Oops!", "Something went wrong on our end!", "Go back");
                    }
                }
                else
                {
                    // ModerateImages returned null: same rollback and the same generic error.
                    try
                    {
                        await Navigation.PopPopupAsync();
                    }
                    catch { }
                    if (gallery_pic_nb == 0)
                    {
                        //If user has an original picture, return to it
                        ProfilePic.Source = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(PicURL)); });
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
                    gallery_pic_nb = 0;
                    await DisplayAlert("Oops!", "Something went wrong on our end!", "Go back");
                }
            }
            else
            {
                // Compression returned null: same rollback, with a prompt to pick another picture.
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch { }
                if (gallery_pic_nb == 0)
                {
                    //If user has an original picture, return to it
                    ProfilePic.Source = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(PicURL)); });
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
                gallery_pic_nb = 0;
                await DisplayAlert("Oops!", "We're having trouble with that pic. Please pick another one", "Go back");
            }
        }
        /// <summary>
        /// Removes slot 2 and shifts later pictures down so the filled slots stay contiguous. The
        /// on-screen sources move first; then the pic2 blob is deleted and RenameAsync is called on
        /// the slot paths so storage follows the new layout.
        /// </summary>
        private async void DeletePic2Clicked(object sender, EventArgs e)
        {
            // Slots 3 and 4 are both filled: 3 moves to 2, 4 moves to 3, and slot 4 empties. Only
            // the slot 4 delete button and done flag are cleared.
            if (OtherPic3.Source != null && OtherPic4.Source != null)
            {
                OtherPic2.Source = OtherPic3.Source;
                OtherPic3.Source = OtherPic4.Source;
                OtherPic4.Source = null;
                //Delete pic and rename it
                await UserBlobStorageService.DeleteUserBlobExtension(userId, "/other/pic2");
                await UserBlobStorageService.RenameAsync(userId, "/other/pic2", "/other/pic3");
                await UserBlobStorageService.RenameAsync(userId, "/other/pic3", "/other/pic4");
                DeletePic2Button.IsVisible = true;
                DeletePic3Button.IsVisible = true;
                DeletePic4Button.IsVisible = false;
                otherpic4done = 0;
            }
            else if (OtherPic3.Source != null && OtherPic4.Source == null)
            {
                // Only slot 3 is filled: it moves to 2 and slot 3 empties. Both later done flags
                // drop to 0.
                OtherPic2.Source = OtherPic3.Source;
                OtherPic3.Source = null;
                //Delete pic and rename it
                await UserBlobStorageService.DeleteUserBlobExtension(userId, "/other/pic2");
                await UserBlobStorageService.RenameAsync(userId, "/other/pic2", "/other/pic3");
                DeletePic2Button.IsVisible = true;
                DeletePic3Button.IsVisible = false;
                otherpic3done = 0;
                otherpic4done = 0;
            }
            else if (OtherPic3.Source == null && OtherPic4.Source != null)
            {
                // Only slot 4 is filled, leaving a gap at 3: it moves to 2. DeletePic4Clicked then
                // also clears slot 4 and deletes the pic4 blob.
                OtherPic2.Source = OtherPic4.Source;
                OtherPic4.Source = null;
                //Delete pic and rename it
                await UserBlobStorageService.DeleteUserBlobExtension(userId, "/other/pic2");
                await UserBlobStorageService.RenameAsync(userId, "/other/pic2", "/other/pic4");
                DeletePic4Clicked(sender, e);
                DeletePic2Button.IsVisible = true;
                otherpic3done = 0;
                DeletePic3Button.IsVisible = false;
                otherpic4done = 0;
                DeletePic4Button.IsVisible = false;
            }
            else
            {
                //Delete pic
                await UserBlobStorageService.DeleteUserBlobExtension(userId, "/other/pic2");
                OtherPic2.Source = null;
                otherpic2done = 0;
                DeletePic2Button.IsVisible = false;
            }
        }
        /// <summary>
        /// Applies the same shifting rule to slot 3: a filled slot 4 moves down into 3; otherwise
        /// slot 3 is just deleted.
        /// </summary>
        private async void DeletePic3Clicked(object sender, EventArgs e)
        {
            if (OtherPic4.Source != null)
            {
                OtherPic3.Source = OtherPic4.Source;
                OtherPic4.Source = null;
                //Delete pic and rename it
                await UserBlobStorageService.DeleteUserBlobExtension(userId, "/other/pic3");
                await UserBlobStorageService.RenameAsync(userId, "/other/pic3", "/other/pic4");
                otherpic4done = 0;
                DeletePic4Button.IsVisible = false;
                DeletePic3Button.IsVisible = true;
            }
            else
            {
                //Delete pic
                await UserBlobStorageService.DeleteUserBlobExtension(userId, "/other/pic3");
                OtherPic3.Source = null;
                otherpic3done = 0;
                DeletePic3Button.IsVisible = false;
            }
        }
        /// <summary>
        /// The last slot has nothing to shift. It is cleared on screen before the blob deletion is
        /// awaited.
        /// </summary>
        private async void DeletePic4Clicked(object sender, EventArgs e)
        {
            OtherPic4.Source = null;
            otherpic4done = 0;
            DeletePic4Button.IsVisible = false;
            //Delete pic
            await UserBlobStorageService.DeleteUserBlobExtension(userId, "/other/pic4");
        }
        /// <summary>
        /// Uploads the picked file for slot 1 to 4 under other/picN, using the extension from the
        /// file's path. Slot 0, a null photo or a null path uploads nothing.
        /// </summary>
        private async void UploadOtherPiC()
        {
            if (gallery_pic_nb == 1)
            {
                //Get file name of Other Pic 1 picture
                if (photo1 != null)
                {
                    if (photo1.Path != null)
                    {
                        // GetExtension keeps the leading dot, so a path ending in .jpg gives
                        // ".jpg". This is passed to UploadUserBlob together with the slot path and
                        // a fresh stream from the picked file.
                        string fileExtension = System.IO.Path.GetExtension(photo1.Path);
                        //Upload picture to user's blob storage
                        await UserBlobStorageService.UploadUserBlob(photo1.GetStream(), fileExtension, userId, string.Empty, "other/pic1");
                    }
                }
            }
            else if (gallery_pic_nb == 2)
            {
                //Get file name of Other Pic 2 picture
                if (photo2 != null)
                {
                    if (photo2.Path != null)
                    {
                        string fileExtension = System.IO.Path.GetExtension(photo2.Path);
                        //Upload picture to user's blob storage
                        await UserBlobStorageService.UploadUserBlob(photo2.GetStream(), fileExtension, userId, string.Empty, "other/pic2");
                    }
                }
            }
            else if (gallery_pic_nb == 3)
            {
                //Get file name of Other Pic 3 picture
                if (photo3 != null)
                {
                    if (photo3.Path != null)
                    {
                        string fileExtension = System.IO.Path.GetExtension(photo3.Path);
                        //Upload picture to user's blob storage
                        await UserBlobStorageService.UploadUserBlob(photo3.GetStream(), fileExtension, userId, string.Empty, "other/pic3");
                    }
                }
            }
            else if (gallery_pic_nb == 4)
            {
                //Get file name of Other Pic 4 picture
                if (photo4 != null)
                {
                    if (photo4.Path != null)
                    {
                        string fileExtension = System.IO.Path.GetExtension(photo4.Path);
                        //Upload picture to user's blob storage
                        await UserBlobStorageService.UploadUserBlob(photo4.GetStream(), fileExtension, userId, string.Empty, "other/pic4");
                    }
                }
            }
        }
        /// <summary>
        /// Puts the profile card into edit mode without the sign-in check that ClickedEditProfile
        /// makes. It is called after an accepted profile picture.
        /// </summary>
        private void ClickedEditProfileMethod()
        {
            //Activate Sharpnado MagicGradient Acrylic Frame
            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrame"];
            //Change fonts accordingly to light background
            ChangeUserName.PlaceholderColor = Color.DarkSlateGray;
            ChangeUserName.TextColor = Color.DarkSlateGray;
            ChangeCityState.TextColor = Color.DarkSlateGray;
            ChangeUserAge.PlaceholderColor = Color.DarkSlateGray;
            ChangeUserAge.TextColor = Color.DarkSlateGray;
            ChangeUserGender.TitleColor = Color.DarkSlateGray;
            ChangeUserGender.TextColor = Color.DarkSlateGray;
            ChangeUserUniqueID.PlaceholderColor = Color.DarkSlateGray;
            ChangeUserUniqueID.TextColor = Color.DarkSlateGray;
            ChangeUserEmail.PlaceholderColor = Color.DarkSlateGray;
            ChangeUserEmail.TextColor = Color.DarkSlateGray;
            ChangeUserDescription.PlaceholderColor = Color.DarkSlateGray;
            ChangeUserDescription.TextColor = Color.DarkSlateGray;
            ChangePassword.TextColor = Color.DarkSlateGray;
            ChangeSecQ.TextColor = Color.DarkSlateGray;
            Column1Title.TextColor = Color.DarkSlateGray;
            //Enabling fields to change
            ChangeProfilePic.IsEnabled = true;
            ChangeUserName.IsEnabled = true;
            ChangeCityState.IsEnabled = true;
            ChangeUserAge.IsEnabled = true;
            ChangeUserGender.IsEnabled = true;
            ChangeUserUniqueID.IsEnabled = true;
            ChangeUserEmail.IsEnabled = true;
            ChangePassword.IsEnabled = true;
            ChangeSecQ.IsEnabled = true;
            ChangeUserDescription.IsEnabled = true;
            //Disabling edit button
            EditProfileInfo.IsEnabled = false;
            // Edit mode shows by dimming the edit button to 0.5 opacity and shrinking its icon to
            // 25, while the confirm and cancel icons grow to 50 at full opacity.
            EditProfileFont.Size = 25;
            //Showing edit confirmation button
            ConfirmEditProfile.IsEnabled = true;
            ConfirmEditProfileFont.Size = 50;
            CancelEditProfile.IsEnabled = true;
            CancelEditProfileFont.Size = 50;
            EditProfileInfo.Opacity = 0.5;
            ConfirmEditProfile.Opacity = 1;
            CancelEditProfile.Opacity = 1;
        }
        /// <summary>
        /// Edit button handler: makes the same UI changes as ClickedEditProfileMethod, but only for
        /// a signed-in user; otherwise it shows the sign-up alert.
        /// </summary>
        private async void ClickedEditProfile(object sender, EventArgs e)
        {
            if (userId != Guid.Empty)
            {
                //Activate Sharpnado MagicGradient Acrylic Frame
                SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrame"];
                //Change fonts accordingly to light background
                ChangeUserName.PlaceholderColor = Color.DarkSlateGray;
                ChangeUserName.TextColor = Color.DarkSlateGray;
                ChangeCityState.TextColor = Color.DarkSlateGray;
                ChangeUserAge.PlaceholderColor = Color.DarkSlateGray;
                ChangeUserAge.TextColor = Color.DarkSlateGray;
                ChangeUserGender.TitleColor = Color.DarkSlateGray;
                ChangeUserGender.TextColor = Color.DarkSlateGray;
                ChangeUserUniqueID.PlaceholderColor = Color.DarkSlateGray;
                ChangeUserUniqueID.TextColor = Color.DarkSlateGray;
                ChangeUserEmail.PlaceholderColor = Color.DarkSlateGray;
                ChangeUserEmail.TextColor = Color.DarkSlateGray;
                ChangeUserDescription.PlaceholderColor = Color.DarkSlateGray;
                ChangeUserDescription.TextColor = Color.DarkSlateGray;
                ChangePassword.TextColor = Color.DarkSlateGray;
                ChangeSecQ.TextColor = Color.DarkSlateGray;
                Column1Title.TextColor = Color.DarkSlateGray;
                //Enabling fields to change
                ChangeProfilePic.IsEnabled = true;
                ChangeUserName.IsEnabled = true;
                ChangeCityState.IsEnabled = true;
                ChangeUserAge.IsEnabled = true;
                ChangeUserGender.IsEnabled = true;
                ChangeUserUniqueID.IsEnabled = true;
                ChangeUserEmail.IsEnabled = true;
                ChangePassword.IsEnabled = true;
                ChangeSecQ.IsEnabled = true;
                ChangeUserDescription.IsEnabled = true;
                //Disabling edit button
                EditProfileInfo.IsEnabled = false;
                EditProfileFont.Size = 25;
                //Showing edit confirmation button
                ConfirmEditProfile.IsEnabled = true;
                ConfirmEditProfileFont.Size = 50;
                CancelEditProfile.IsEnabled = true;
                CancelEditProfileFont.Size = 50;
                EditProfileInfo.Opacity = 0.5;
                ConfirmEditProfile.Opacity = 1;
                CancelEditProfile.Opacity = 1;
            }
            else
            {
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
            }
        }
    }
}

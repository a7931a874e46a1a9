/*
 * Event handlers for a profile page: buying match credits, deleting the profile, checking
 * edit-profile fields as the user types, and picking gallery photos into four image slots. The
 * field userId gates every purchase, delete and photo action; Guid.Empty means nobody is signed
 * in, and the handler shows a login prompt instead. Purchase and delete work disables Content
 * while store and server calls are awaited, pushes a loading popup, and then pops it and
 * re-enables Content on each outcome. The photo handlers share a cached photostatus permission,
 * the ChangingPic flag and gallery_pic_nb, which tells PicGallery_clickedNext which slot was just
 * filled. Slots fill in order, so a tap on slot 2 or 3 goes to the first empty earlier slot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using MagicGradients;
using Microsoft.WindowsAzure.Storage.Blob;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Models;
using FenleRen.Services;
using FFImageLoading.Transformations;

namespace FenleRen.Views
{
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Offers three credit packages and then runs one flow for the chosen package: confirm,
        /// obtain a store transaction from BuyCreditsProcess, register it with
        /// APIService.BuyCredits, then add the package's credit count to the local balance. The
        /// three branches differ only in their purchase id and credit count from AppSettings. The
        /// action sheet returns the tapped button text, so a package is recognised by comparing
        /// that text with the titles built here.
        /// </summary>
        public async void BuyCreditsClicked(object s, EventArgs e)
        {
            // Guid.Empty stands for no signed-in user; that case skips the whole purchase and
            // shows the sign-up prompt at the end.
            if (userId != Guid.Empty)
            {
                double creditsPrice = AppSettings.CreditsPackageOne;

                // The title serves as both the button label and the value compared against the
                // action sheet result, so the two must be built the same way. The price is
                // appended with double's default formatting, so a price of 0.99 gives "1 matching
                // credit for $0.99".
                string CreditsPackageOneTitle = "1 matching credit for $" + creditsPrice;
                double creditspricetwo = AppSettings.CreditsPackageTwo;

                string CreditsPackageTwoTitle = "3 matching credits for $" + creditspricetwo;
                double creditspricethree = AppSettings.CreditsPackageThree;

                string CreditsPackageThreeTitle = "5 matching credits for $" + creditspricethree;
                // Cancel or a dismissal returns text that matches none of the three titles, so no
                // branch runs and the method only re-enables Content at its end.
                var action5 = await DisplayActionSheet("How many credits do you want to buy?", "Cancel", null, 
                                                      CreditsPackageOneTitle,
                                                      CreditsPackageTwoTitle,
                                                      CreditsPackageThreeTitle);
                // Holds the transaction that BuyCreditsProcess returns for the chosen product.
                // Null is treated as a failed store purchase, and nothing is sent to the server.
                Transactions purch;

                if (action5 == CreditsPackageOneTitle)
                {
                    string action5_1 = await DisplayActionSheet(CreditsPackageOneTitle, "Cancel", null, "Confirm");

                    // Leaving before Content is disabled means a declined confirmation needs no
                    // cleanup.
                    if (action5_1 != "Confirm") { return; }
                    // Disabling the page stops a second purchase from starting while the store and
                    // server calls are awaited. Each later path of this branch sets it back to
                    // true.
                    Content.IsEnabled = false;

                    // The purchase id passed here is the same one stamped onto the transaction
                    // below, so the store product and the server record name the same package.
                    purch = await BuyCreditsProcess(AppSettings.PurchaseIdOne);

                    if (purch != null)
                    {
                        // The loading popup is pushed only once a transaction exists, and it is
                        // popped on both the success path and the failure path that follow.
                        var LoadingPage = new LoadingEventCreation("Adding credits to account...");
                        await Navigation.PushPopupAsync(LoadingPage);
                        // The transaction is tied to the signed-in user and the package's product
                        // id before it goes to the server.
                        purch.user_id = userId;
                        purch.ProductId = AppSettings.PurchaseIdOne;

                        // The credits count locally only when the server reports success; on
                        // false, the balance and Preferences stay unchanged.
                        bool success = await APIService.BuyCredits(purch);

                        if (success)
                        {
                            // The new balance is computed locally rather than fetched. The stored
                            // Credits string is parsed and the package's credit count is added.
                            // For example, "2" plus a package count of 1 gives 3. The float result
                            // of float.Parse is widened to double before the addition.
                            double toGetTotal = float.Parse(App._userprofileviewModel.Credits) + (AppSettings.NbMatchCreditsPackageOne * 1.0);

                            // Rounding to two places removes digits picked up when the float is
                            // widened. For example, "2.1" parses to a float that widens to
                            // 2.0999999046; adding 1 gives 3.0999999046, which rounds to 3.1.
                            toGetTotal = Math.Round(toGetTotal, 2);

                            // The view model and the "Credits" preference get the same string, so
                            // the displayed balance and the stored balance agree.
                            App._userprofileviewModel.Credits = toGetTotal.ToString();
                            // Preferences holds the balance as a string, and the new value
                            // replaces any previous one under the same key.
                            if (Preferences.ContainsKey("Credits")) { Preferences.Remove("Credits"); }
                            Preferences.Set("Credits", toGetTotal.ToString());
                            // The pop is wrapped so that any exception from the popup library is
                            // absorbed, and the alert and re-enable still run.
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }
                            // The alert is awaited, so Content is re-enabled only after the user
                            // dismisses it.
                            await DisplayAlert("Thank you!", "Credits Updated!", "Go Back");
                            Content.IsEnabled = true;

                        }
                        else
                        {
                            // Server rejection: the loading popup is removed before the error
                            // alert so the alert is not hidden behind it.
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }
                            await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                        }

                        // Reached after either server outcome, so the page is interactive again
                        // even after the error alert.
                        Content.IsEnabled = true;
                    }
                    else
                    {
                        // Store step returned null: no loading popup was pushed in this branch, so
                        // any exception from the pop attempt is absorbed by the empty catch.
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch { }
                        await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                    }

                    // Covers both the transaction and no-transaction paths of this package.
                    Content.IsEnabled = true;

                }
                else if (action5 == CreditsPackageTwoTitle)
                {
                    // Package two repeats the package-one flow with PurchaseIdTwo and
                    // NbMatchCreditsPackageTwo.
                    string action5_2 = await DisplayActionSheet(CreditsPackageTwoTitle, "Cancel", null, "Confirm");

                    if (action5_2 != "Confirm") { return; }
                    Content.IsEnabled = false;

                    purch = await BuyCreditsProcess(AppSettings.PurchaseIdTwo);

                    if (purch != null)
                    {
                        var LoadingPage = new LoadingEventCreation("Adding credits to account...");
                        await Navigation.PushPopupAsync(LoadingPage);
                        purch.user_id = userId;
                        purch.ProductId = AppSettings.PurchaseIdTwo;

                        bool success = await APIService.BuyCredits(purch);

                        if (success)
                        {
                            // Same local update as package one. For example, a stored "4" plus a
                            // package count of 3 gives 7.
                            double toGetTotal = float.Parse(App._userprofileviewModel.Credits) + (AppSettings.NbMatchCreditsPackageTwo * 1.0);
                            toGetTotal = Math.Round(toGetTotal, 2);

                            App._userprofileviewModel.Credits = toGetTotal.ToString();
                            if (Preferences.ContainsKey("Credits")) { Preferences.Remove("Credits"); }
                            Preferences.Set("Credits", toGetTotal.ToString());
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }
                            await DisplayAlert("Thank you!", "Credits Updated!", "Go Back");
                            Content.IsEnabled = true;

                        }
                        else
                        {
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }
                            await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                        }

                        Content.IsEnabled = true;
                    }
                    else
                    {
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch { }
                        await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                    }

                    Content.IsEnabled = true;

                }
                else if (action5 == CreditsPackageThreeTitle)
                {
                    // Package three repeats the same flow with PurchaseIdThree and
                    // NbMatchCreditsPackageThree.
                    string action5_3 = await DisplayActionSheet(CreditsPackageThreeTitle, "Cancel", null, "Confirm");

                    if (action5_3 != "Confirm") { return; }
                    Content.IsEnabled = false;

                    purch = await BuyCreditsProcess(AppSettings.PurchaseIdThree);

                    if (purch != null)
                    {
                        var LoadingPage = new LoadingEventCreation("Adding credits to account...");
                        await Navigation.PushPopupAsync(LoadingPage);
                        purch.user_id = userId;
                        purch.ProductId = AppSettings.PurchaseIdThree;

                        bool success = await APIService.BuyCredits(purch);

                        if (success)
                        {
                            // For example, a stored "0" plus a package count of 5 gives 5, and
                            // rounding leaves it at 5.
                            double toGetTotal = float.Parse(App._userprofileviewModel.Credits) + (AppSettings.NbMatchCreditsPackageThree * 1.0);
                            toGetTotal = Math.Round(toGetTotal, 2);

                            App._userprofileviewModel.Credits = toGetTotal.ToString();
                            if (Preferences.ContainsKey("Credits")) { Preferences.Remove("Credits"); }
                            Preferences.Set("Credits", toGetTotal.ToString());
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }
                            await DisplayAlert("Thank you!", "Credits Updated!", "Go Back");
                            Content.IsEnabled = true;

                        }
                        else
                        {
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }
                            await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                        }

                        Content.IsEnabled = true;
                    }
                    else
                    {
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch { }
                        await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                    }

                    Content.IsEnabled = true;
                }
            }
            else
            {
                // Signed-out path: no store or server call is made.
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
            }
            // Reached on every path that does not return early, including a cancelled package
            // choice, so the page never stays disabled.
            Content.IsEnabled = true;
        }

        /// <summary>
        /// Deletes the signed-in user's profile after confirmation. A server check first decides
        /// whether the user must also agree to losing their private events. On successful server
        /// deletion, the order is: delete the user's stored blobs, broadcast "ProfileDeleted", call
        /// the app's post-delete hook, then return to the root page and open the login popup. A
        /// failed server deletion only shows an error, and no blobs are touched.
        /// </summary>
        public async void DeleteProfile_Clicked(object s, EventArgs e)
        {
            // The gate uses the userId field, but the id sent to the server is read again from
            // Preferences below.
            if (this.userId != Guid.Empty)
            {
                string action6 = await DisplayActionSheet("Are you sure you want to delete your profile?", "Cancel", null, "Confirm");

                if (action6 == "Confirm")
                {
                    // This local userId shadows the field. Guid.Parse throws FormatException if
                    // the "user_id" preference is absent (the empty-string default) or not a valid
                    // Guid string.
                    Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                    // A true result adds an extra question before deletion; false goes straight to
                    // deletion.
                    bool ownsPrivateEvents = await APIService.CheckOwnsPrivateEvents(userId);

                    if (ownsPrivateEvents)
                    {
                        // "Yes, go back" is the cancel button, so dismissing the sheet also
                        // returns that text. Only the explicit "No, also delete my events" answer
                        // proceeds.
                        string action7 = await DisplayActionSheet("Transfer events ownership to your friends?", "Yes, go back", null, "No, also delete my events");

                        if (action7 == "No, also delete my events")
                        {
                            // Content is disabled before the loading popup so no other control can
                            // act during the deletion calls.
                            Content.IsEnabled = false;

                            var LoadingPage = new LoadingEventCreation("Hang tight! Deleting profile...");
                            await Navigation.PushPopupAsync(LoadingPage);

                            // Blob deletion waits for the server's answer, so a rejected profile
                            // deletion leaves the user's stored files in place.
                            if (await APIService.DeleteProfile(userId) == true)
                            {
                                await UserBlobStorageService.DeleteUserBlob(userId, "all");
                                // The sender is the string "true". Only subscribers registered for
                                // "ProfileDeleted" with a string sender receive the message.
                                MessagingCenter.Send("true", "ProfileDeleted");
                                ((App)Application.Current).PostDeleteProfile();
                                try
                                {
                                    await Navigation.PopPopupAsync();
                                }
                                catch { }
                                // Re-enabled before the alert, because the navigation that follows
                                // replaces the page anyway.
                                Content.IsEnabled = true;

                                await DisplayAlert("Sorry to see you go!", "Profile deleted", "Go back");

                                // Popping to the root first and then pushing the login popup puts
                                // the login prompt on top of the app's first page.
                                await Navigation.PopToRootAsync();
                                await Navigation.PushPopupAsync(new PopUpPageLogin());

                            }
                            else
                            {
                                try
                                {
                                    await Navigation.PopPopupAsync();
                                }
                                catch { }
                                Content.IsEnabled = true;
                                await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            }

                        }
                        else if (action7 == "Yes, go back")
                        {
                            // Content was never disabled on this path, so returning without
                            // restoring it is harmless.
                            return;
                        }
                    }
                    else if (ownsPrivateEvents == false)
                    {
                        // No owned private events: deletion proceeds straight away with the same
                        // steps as the branch above.
                        Content.IsEnabled = false;

                        var LoadingPage = new LoadingEventCreation("Hang tight! Deleting profile...");
                        await Navigation.PushPopupAsync(LoadingPage);

                        // Same order as above: server deletion, then blobs "all", the message, the
                        // app hook, and finally navigation.
                        if (await APIService.DeleteProfile(userId) == true)
                        {
                            await UserBlobStorageService.DeleteUserBlob(userId, "all");
                            MessagingCenter.Send("true", "ProfileDeleted");
                            ((App)Application.Current).PostDeleteProfile();
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }
                            // As in the branch above, Content is restored before the farewell
                            // alert and the navigation away.
                            Content.IsEnabled = true;

                            await DisplayAlert("Sorry to see you go!", "Profile deleted", "Go back");

                            await Navigation.PopToRootAsync();
                            await Navigation.PushPopupAsync(new PopUpPageLogin());

                        }
                        else
                        {
                            try
                            {
                                await Navigation.PopPopupAsync();
                            }
                            catch { }
                            Content.IsEnabled = true;
                            // Failure leaves the user signed in and on this page.
                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                        }


                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    }

                }
                else { return; }
            }
            else
            {
                // Signed-out path: no server call is made.
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
            }
            // Reached after the alert on the signed-out path and after each deletion path falls
            // through, so the page ends enabled.
            Content.IsEnabled = true;
        }


        /// <summary>
        /// Sets the "GenderEditProfileFired" setting to "true" on every index change, including
        /// changes made from code, then mirrors the selection in the picker's Title.
        /// </summary>
        private void OnGenderSelectedIndexChanged(object sender, System.EventArgs e)
        {
            CrossSettings.Current.AddOrUpdateValue("GenderEditProfileFired", "true");
            int selectedIndex = ChangeUserGender.SelectedIndex;

            // An index of -1 means nothing is selected. The title then falls back to the saved
            // "ChangeUserGender" setting, or to an empty string if that setting is absent.
            if (selectedIndex != -1)
            {
                // The cast requires ItemsSource to hold strings. Any other item type throws
                // InvalidCastException here.
                ChangeUserGender.Title = ((string)ChangeUserGender.ItemsSource[selectedIndex]);
            }
            else if (selectedIndex == -1)
            {
                ChangeUserGender.Title = CrossSettings.Current.GetValueOrDefault("ChangeUserGender", string.Empty);
            }

        }

        /// <summary>
        /// Reads the control's Text instead of the event arguments. Null or empty text asks for a
        /// description, 1 to 49 characters asks for at least 50, and 50 or more clears the warning.
        /// For example, 49 characters still warns and 50 clears it.
        /// </summary>
        private void UserDescriptionChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ChangeUserDescription.Text))
            {
                if (ChangeUserDescription.Text.Length < 50)
                {
                    UserDescriptionWarning.Text = "Your profile description must be at least 50 characters";
                }
                else
                {
                    UserDescriptionWarning.Text = "";
                }
            }
            else
            {
                UserDescriptionWarning.Text = "Please enter a public description";
            }
        }

        /// <summary>
        /// Any non-empty text clears the warning, including text made only of spaces.
        /// </summary>
        private void UserNameChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ChangeUserName.Text))
            {
                NameWarning.Text = "";
            }
            else
                NameWarning.Text = "Please enter your name";
        }

        /// <summary>
        /// Validates the age text on each change. Text that int.TryParse rejects, such as "abc" or
        /// a number beyond int range like "99999999999", gets "Please enter your age".
        /// </summary>
        private void UserAgeChanged(object sender, TextChangedEventArgs e)
        {
            int answer = 0;
            if (!string.IsNullOrEmpty(ChangeUserAge.Text))
            {
                if (int.TryParse(ChangeUserAge.Text, out answer))
                {
                    AgeWarning.Text = "";
                    // Parsed numbers below 18 warn, and this includes negative values. For
                    // example, "17" and "-5" show the guest-age message, while "18" clears it.
                    if (int.Parse(ChangeUserAge.Text) < 18)
                    {
                        AgeWarning.Text = "Guests must be at least 18!";
                    }
                    else
                    {
                        AgeWarning.Text = "";
                    }
                }
                else
                    AgeWarning.Text = "Please enter your age";
            }
            else
            {
                AgeWarning.Text = "Please enter your age";
            }
        }

        /// <summary>
        /// Only opens the city search popup. This handler does not read any result from it.
        /// </summary>
        private async void StartCitySearch(object sender, EventArgs eventArgs)
        {

            await Navigation.PushPopupAsync(new PopUpPageCitySearch());
        }

        /// <summary>
        /// Checks the typed unique id with the server on every change. Empty text gets a prompt.
        /// </summary>
        private async void UserUniqueIDChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ChangeUserUniqueID.Text))
            {
                // Text equal to the current stored id is not sent to the server, so the user's own
                // id is never reported as taken. In that case the warning keeps whatever text it
                // had.
                if (ChangeUserUniqueID.Text != App._userprofileviewModel.UserUniqueID)
                {
                    // CheckUniqID returning true means the id is already in use.
                    bool result = await APIService.CheckUniqID(ChangeUserUniqueID.Text);
                    if (result == true)
                    {
                        UserUniqueIDWarning.Text = "User ID already taken";
                    }

                    else if (result == false || string.IsNullOrEmpty(UserUniqueIDWarning.Text))
                    {
                        UserUniqueIDWarning.Text = "";
                    }
                }

            }
            else
            {
                UserUniqueIDWarning.Text = "Please enter a unique user ID";
            }
        }

        /// <summary>
        /// Empty text and malformed text share one message. EmailAddressAttribute checks the format
        /// only; it does not show that the address exists.
        /// </summary>
        private void UserEmailChanged(object sender, TextChangedEventArgs e)
        {
            var emailAddress = new EmailAddressAttribute();
            if (!string.IsNullOrEmpty(ChangeUserEmail.Text))
            {
                if (emailAddress.IsValid(ChangeUserEmail.Text))
                {
                    UserEmailWarning.Text = "";
                }
                else
                {
                    UserEmailWarning.Text = "Please enter a valid email address";
                }
            }
            else
            {
                UserEmailWarning.Text = "Please enter a valid email address";
            }
        }

        /// <summary>
        /// Sets slot 0, the main profile picture, from the gallery. If the cached permission is not
        /// "Granted", the permission is requested and the result is stored in photostatus, so later
        /// taps skip the request. A null pick means the user backed out, and ChangingPic is reset.
        /// Otherwise the image is shown, its original size is recorded on load, and
        /// PicGallery_clickedNext runs with gallery_pic_nb set to 0.
        /// </summary>
        private async void ChangeProfilePicClicked(object sender, EventArgs e)
        {
            if (userId != Guid.Empty)
            {
                // PermissionStatus is compared by its enum name, so only the Granted value passes.
                if (photostatus.ToString() == "Granted")
                {
                    ChangingPic = true;

                    // The picked file is kept in the photo field, so it stays reachable after this
                    // handler returns.
                    photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });

                    if (photo == null)
                    { 
                            ChangingPic = false;
                            return; 
                    }
                    else
                    {
                        try{
                                var stream = photo.GetStream();
                                // The factory lambda returns the same stream object on every call;
                                // it does not open a new stream.
                                ProfilePic.Source = ImageSource.FromStream(() => { return stream; });
                                // When the image loads, the shared originalHeight and
                                // originalWidth fields take this image's original size,
                                // overwriting the values from any slot picked earlier.
                                ProfilePic.Success += (senderpic, epic) =>
                                    {
                                        this.originalHeight = epic.ImageInformation.OriginalHeight;
                                        this.originalWidth = epic.ImageInformation.OriginalWidth;
                                    };
                                
                                // gallery_pic_nb must be set before PicGallery_clickedNext runs,
                                // because it names the slot that was just filled.
                                gallery_pic_nb = 0;
                                PicGallery_clickedNext();

                                ChangingPic = false;

                                }
                    catch { }
            }}
                else
                {
                    // Asked only when the cached status is not Granted. The result is cached, so a
                    // refusal here sends the next tap back through this request.
                    photostatus = await Permissions.RequestAsync<Permissions.Photos>();
                    if (photostatus.ToString() == "Granted")
                    {
                        ChangingPic = true;

                        photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });

                        if (photo == null)
                        {
                            ChangingPic = false;
                            return;
                        }
                        else
                        {
                            try
                            {
                                var stream = photo.GetStream();
                                ProfilePic.Source = ImageSource.FromStream(() => { return stream; });
                                ProfilePic.Success += (senderpic, epic) =>
                                {
                                    this.originalHeight = epic.ImageInformation.OriginalHeight;
                                    this.originalWidth = epic.ImageInformation.OriginalWidth;
                                };
                                
                                gallery_pic_nb = 0;
                                PicGallery_clickedNext();

                                ChangingPic = false;
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        // Permission refused: the picker never opens and ChangingPic is cleared.
                        await DisplayAlert("Oops!", "Please allow access to your gallery", "Go back");
                        ChangingPic = false;
                    }
                }
            }
            else
            {
                // Signed-out path: no permission request and no picker.
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
                ChangingPic = false;
            }
        }

        /// <summary>
        /// Same flow as the main picture, but for slot 1. It uses the photo1 field and the
        /// OtherPic1 image, with gallery_pic_nb set to 1.
        /// </summary>
        private async void ChangeOtherPic1Clicked(object sender, EventArgs e)
        {
            if (userId != Guid.Empty)
            {
                if (photostatus.ToString() == "Granted")
                {
                    ChangingPic = true;

                    photo1 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });

                    if (photo1 == null)
                    {
                        ChangingPic = false;
                        return;
                    }
                    else
                    {
                        try {           
                                var stream = photo1.GetStream();
                                OtherPic1.Source = ImageSource.FromStream(() => { return stream; });
                                OtherPic1.Success += (senderpic, epic) =>
                                {
                                    this.originalHeight = epic.ImageInformation.OriginalHeight;
                                    this.originalWidth = epic.ImageInformation.OriginalWidth;
                                };
                                
                                // Slot index 1 tells PicGallery_clickedNext that the first extra
                                // picture changed.
                                gallery_pic_nb = 1;
                                PicGallery_clickedNext();

                                ChangingPic = false;

                            }
                    catch { }
                }}
                else
                {
                    // Shares the photostatus cache with the other picture handlers, so a grant
                    // here also opens the picker directly in those handlers.
                    photostatus = await Permissions.RequestAsync<Permissions.Photos>();
                    if (photostatus.ToString() == "Granted")
                    {
                        ChangingPic = true;

                        photo1 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });

                        if (photo1 == null)
                        {
                            ChangingPic = false;
                            return;
                        }
                        else
                        {
                            try
                            {
                                var stream = photo1.GetStream();
                                OtherPic1.Source = ImageSource.FromStream(() => { return stream; });
                                OtherPic1.Success += (senderpic, epic) =>
                                {
                                    this.originalHeight = epic.ImageInformation.OriginalHeight;
                                    this.originalWidth = epic.ImageInformation.OriginalWidth;
                                };
                                
                                gallery_pic_nb = 1;
                                PicGallery_clickedNext();

                                ChangingPic = false;

                            }
                            catch { }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Please allow access to your gallery", "Go back");
                        ChangingPic = false;
                    }
                }
            }
            else
            {
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
                ChangingPic = false;
            }

        }

        /// <summary>
        /// Slot 2 handler. It fills slot 2 only once slot 1 has an image; otherwise the tap is
        /// passed to the slot-1 handler. Apart from that, it follows the same flow with the photo2
        /// field, the OtherPic2 image and gallery_pic_nb set to 2.
        /// </summary>
        private async void ChangeOtherPic2Clicked(object sender, EventArgs e)
        {
            if (userId != Guid.Empty)
            {
                // Redirecting keeps the extra pictures contiguous. For example, tapping slot 2
                // while slot 1 is empty puts the chosen picture in slot 1. The redirected call is
                // not awaited and returns at its first await.
                if (OtherPic1.Source == null) { ChangeOtherPic1Clicked(sender, e); return; }

                if (photostatus.ToString() == "Granted")
                {
                    ChangingPic = true;

                    photo2 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });

                    if (photo2 == null)
                    {
                        ChangingPic = false;
                        return;
                    }
                    else
                    {
                        try {
            
                                var stream = photo2.GetStream();
                                OtherPic2.Source = ImageSource.FromStream(() => { return stream; });
                                OtherPic2.Success += (senderpic, epic) =>
                                {
                                    this.originalHeight = epic.ImageInformation.OriginalHeight;
                                    this.originalWidth = epic.ImageInformation.OriginalWidth;
                                };
                                
                                // Slot index 2 tells PicGallery_clickedNext that the second extra
                                // picture changed.
                                gallery_pic_nb = 2;
                                PicGallery_clickedNext();

                                ChangingPic = false;

                            }
                    catch { }
                }}
                else
                {
                    // The permission request result is cached in photostatus, as in the other
                    // picture handlers.
                    photostatus = await Permissions.RequestAsync<Permissions.Photos>();
                    if (photostatus.ToString() == "Granted")
                    {
                        ChangingPic = true;

                        photo2 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });

                        if (photo2 == null)
                        {
                            ChangingPic = false;
                            return;
                        }
                        else
                        {
                            try
                            {
                                var stream = photo2.GetStream();
                                OtherPic2.Source = ImageSource.FromStream(() => { return stream; });
                                OtherPic2.Success += (senderpic, epic) =>
                                {
                                    this.originalHeight = epic.ImageInformation.OriginalHeight;
                                    this.originalWidth = epic.ImageInformation.OriginalWidth;
                                };
                                
                                gallery_pic_nb = 2;
                                PicGallery_clickedNext();

                                ChangingPic = false;

                            }
                            catch { }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Please allow access to your gallery", "Go back");
                        ChangingPic = false;
                    }
                }
            }
            else
            {
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
                ChangingPic = false;
            }
        }

        /// <summary>
        /// Slot 3 handler. It checks for empty earlier slots in order and sends the tap to the
        /// first empty one. Only when slots 1 and 2 both have images does it pick into the photo3
        /// field and the OtherPic3 image, with gallery_pic_nb set to 3.
        /// </summary>
        private async void ChangeOtherPic3Clicked(object sender, EventArgs e)
        {
            if (userId != Guid.Empty)
            {
                // Slot 1 is checked first. For example, with slots 1 and 2 both empty, the picture
                // goes to slot 1; with only slot 2 empty, the next check sends it to slot 2.
                if (OtherPic1.Source == null) { ChangeOtherPic1Clicked(sender, e); return; }
                if (OtherPic2.Source == null) { ChangeOtherPic2Clicked(sender, e); return; }

                if (photostatus.ToString() == "Granted")
                {
                    ChangingPic = true;

                    photo3 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });

                    if (photo3 == null)
                    {
                        ChangingPic = false;
                        return;
                    }
                    else
                    {
                        try {
            
                                var stream = photo3.GetStream();
                                OtherPic3.Source = ImageSource.FromStream(() => { return stream; });
                                OtherPic3.Success += (senderpic, epic) =>
                                {
                                    this.originalHeight = epic.ImageInformation.OriginalHeight;
                                    this.originalWidth = epic.ImageInformation.OriginalWidth;
                                };
                                
                                // Slot index 3 tells PicGallery_clickedNext that the third extra
                                // picture changed.
                                gallery_pic_nb = 3;
                                PicGallery_clickedNext();

                                ChangingPic = false;

                            }
                    catch { }
                }
                }
                else
                {
                    // Only reached when the cached status is not Granted, and the new status is
                    // stored for later taps.
                    photostatus = await Permissions.RequestAsync<Permissions.Photos>();
                    if (photostatus.ToString() == "Granted")
                    {
                        ChangingPic = true;

                        photo3 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });

                        if (photo3 == null)
                        {
                            ChangingPic = false;
                            return;
                        }
                        else
                        {
                            try
                            {
                                var stream = photo3.GetStream();
                                OtherPic3.Source = ImageSource.FromStream(() => { return stream; });
                                OtherPic3.Success += (senderpic, epic) =>
                                {
                                    this.originalHeight = epic.ImageInformation.OriginalHeight;
                                    this.originalWidth = epic.ImageInformation.OriginalWidth;
                                };
                                
                                gallery_pic_nb = 3;
                                PicGallery_clickedNext();

                                ChangingPic = false;

                            }
                            catch { }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Please allow access to your gallery", "Go back");
                        ChangingPic = false;
                    }
                }
            }
            else
            {
                // Signed-out path, as in the other picture handlers.
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
                ChangingPic = false;
            }
        }
    }
}

/*
 * Handles an event owner's edits to a private event. It validates and saves guest age, group size,
 * gender and group-allowed preferences, cancels those edits, deletes the event or hands it to an
 * invited friend, and replaces its picture after content moderation. Server actions read the user
 * id from Preferences, call APIService, and on success update _ownerdetailvm and broadcast a
 * Private_Event through MessagingCenter so subscribers can refresh. A picture change runs in two
 * steps: ChangePic_clicked picks a photo and swaps the buttons, then PicGallery_clickedNext
 * renders and moderates it. Page fields such as photo, originalWidth, originalHeight and
 * changeownertask carry state between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class OwnerDetailPage : ContentPage
    {
        /// <summary>
        /// Runs only when both warning labels are empty strings and all four entries have text. A
        /// warning set below therefore blocks later taps until its label is emptied again. Checks
        /// stop at the first failure in this order: min age, max age, age order, min group, max
        /// group, group order. Each failure stops the spinner and returns.
        /// </summary>
        private async void btnConfirmUpdateClicked(object sender, EventArgs e)
        {
            if (WarningAge.Text == "" && WarningSize.Text == "" && MinAge.Text != null && MaxAge.Text != null && MinSize.Text != null && MaxSize.Text != null)
            {
                ActivIndic.IsRunning = true;

                //getting user
                var user_id_string = Preferences.Get("user_id", string.Empty);
                // Requires the stored "user_id" preference to hold a GUID; Guid.Parse throws on
                // anything else, including the empty default.
                Guid user_id = Guid.Parse(user_id_string);
                Guid eventID = _ownerdetailvm.EventId;
                int age_min = 0;
                int age_max = 0;
                int group_min = 0;
                int group_max = 0;

                // A failed TryParse leaves the value at 0. Non-numeric text such as "abc"
                // therefore fails the check below as if the age were under 18.
                if (MinAge.Text.Length > 0)
                {
                    int.TryParse(MinAge.Text, out age_min);
                }

                if (age_min < 18)
                {
                    WarningAge.Text = "Guests must be at least 18!";
                    ActivIndic.IsRunning = false;
                    return;
                }

                if (MaxAge.Text.Length > 0)
                {
                    int.TryParse(MaxAge.Text, out age_max);
                }

                if (age_max < 18)
                {
                    WarningAge.Text = "Guests must be at least 18!";
                    ActivIndic.IsRunning = false;
                    return;
                }

                // Equal ages pass. For example, min 25 with max 25 is accepted, while min 30 with
                // max 25 is rejected.
                if (age_max < age_min)
                {
                    WarningAge.Text = "Max age must be larger than Min age!";
                    ActivIndic.IsRunning = false;
                    return;
                }

                if (MinSize.Text.Length > 0)
                {
                    int.TryParse(MinSize.Text, out group_min);
                }

                // Group sizes must lie in 2..10 inclusive. Both 1 and 11 show the same range
                // warning.
                if (group_min < 2)
                {
                    WarningSize.Text = "Number of people must be between 2 and 10 people";
                    ActivIndic.IsRunning = false;
                    return;
                }

                if (group_min > 10)
                {
                    WarningSize.Text = "Number of people must be between 2 and 10 people";
                    ActivIndic.IsRunning = false;
                    return;
                }
                if (MaxSize.Text.Length > 0)
                {
                    int.TryParse(MaxSize.Text, out group_max);
                }

                if (group_max < 2)
                {
                    WarningSize.Text = "Number of people must be between 2 and 10 people";
                    ActivIndic.IsRunning = false;
                    return;
                }

                if (group_max > 10)
                {
                    WarningSize.Text = "Number of people must be between 2 and 10 people";
                    ActivIndic.IsRunning = false;
                    return;
                }

                // Equal sizes pass, so min 4 with max 4 is accepted.
                if (group_max < group_min)
                {
                    WarningSize.Text = "Min group size must be smaller than max size";
                    ActivIndic.IsRunning = false;
                    return;
                }

                // An empty saved "SelectedGender" means no preference was chosen. The owner must
                // confirm before the full list below is sent instead.
                var gender = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty);
                if (string.IsNullOrEmpty(gender))
                {
                    var response = await DisplayAlert("Wait!", "Are you sure you don't have gender preferences?", "Yes, I'm sure", "No, Go back");
                    if (response)
                    {
                        // Array text listing all values. Sending it after confirmation means no
                        // gender is filtered out.
                        gender = "[\"Non-binary\",\"Pangender\",\"Other\",\"Self-identified female\",\"Self-identified male\",\"Gender neutral\"]";
                        // Maps the checkbox to the 1 or 0 flag the API takes.
                        int group_allowed = 0;
                        if(GroupAllowedCheck.IsChecked == true)
                        {
                            group_allowed = 1;
                        }
                        if (GroupAllowedCheck.IsChecked == false)
                        {
                            group_allowed = 0;
                        }
                        var response2 = await APIService.UpdateOwnerPref(user_id, eventID, age_max, age_min, group_max, group_min, gender, group_allowed);
                        // The login popup is pushed when the service flags an expired session, but
                        // the result below is still handled in either case.
                        if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
                        }
                        // Success and failure both leave edit mode the same way: spinner off,
                        // frame style reset, update button shown, edit stack hidden and the
                        // preference grid disabled. Only success stores the new values.
                        if (response2)
                        {
                            await DisplayAlert("Success!", "Event updated!", "Continue");
                            ActivIndic.IsRunning = false;
                            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"];
                            btnUpdatePref.IsEnabled = true;
                            btnUpdatePref.IsVisible = true;
                            StackUpdateInterest.IsEnabled = false;
                            StackUpdateInterest.IsVisible = false;
                            GridPref.IsEnabled = false;
                            // Turns the array text into one value per line. For example, ["A","B"]
                            // becomes A and B on separate lines.
                            _ownerdetailvm.genderlist = gender.Replace("[", "").Replace("]", "").Replace("\"", "").Replace(",", "\n");
                            _ownerdetailvm.agemax = age_max;
                            _ownerdetailvm.agemin = age_min;
                            _ownerdetailvm.groupmin = group_min;
                            _ownerdetailvm.groupmax = group_max;
                            _ownerdetailvm.GroupAllowed = group_allowed;
                            // Subscribers to "EditOwnerEventPrefs" with sender type Private_Event
                            // receive the saved values keyed by the event id.
                            MessagingCenter.Send(new Private_Event { id = _ownerdetailvm.eventId, private_event_agemax = age_max, private_event_agemin = age_min, private_event_sizemax = group_max, private_event_sizemin = group_min, private_event_groupallowed = group_allowed, private_event_gender = gender }, "EditOwnerEventPrefs");
                        }
                        else
                        {
                            await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                            ActivIndic.IsRunning = false;
                            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"];
                            btnUpdatePref.IsEnabled = true;
                            btnUpdatePref.IsVisible = true;
                            StackUpdateInterest.IsEnabled = false;
                            StackUpdateInterest.IsVisible = false;
                            GridPref.IsEnabled = false;
                        }
                    }
                    else
                    {
                        // Choosing to go back sends nothing and leaves the page in edit mode with
                        // the entries as typed.
                        ActivIndic.IsRunning = false;
                        return;
                    }
                }
                else
                {
                    // A saved gender list is sent as stored, with no confirmation. The remaining
                    // steps match the confirmed branch above.
                    int group_allowed = 0;
                    if (GroupAllowedCheck.IsChecked == true)
                    {
                        group_allowed = 1;
                    }
                    if (GroupAllowedCheck.IsChecked == false)
                    {
                        group_allowed = 0;
                    }
                    var response2 = await APIService.UpdateOwnerPref(user_id, eventID, age_max, age_min, group_max, group_min, gender, group_allowed);
                    if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    if (response2)
                    {
                        await DisplayAlert("Success!", "Event updated!", "Continue");
                        ActivIndic.IsRunning = false;
                        SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"];
                        btnUpdatePref.IsEnabled = true;
                        btnUpdatePref.IsVisible = true;
                        StackUpdateInterest.IsEnabled = false;
                        StackUpdateInterest.IsVisible = false;
                        GridPref.IsEnabled = false;
                        _ownerdetailvm.genderlist = gender.Replace("[", "").Replace("]", "").Replace("\"", "").Replace(",", "\n");
                        _ownerdetailvm.agemax = age_max;
                        _ownerdetailvm.agemin = age_min;
                        _ownerdetailvm.groupmin = group_min;
                        _ownerdetailvm.groupmax = group_max;
                        _ownerdetailvm.GroupAllowed = group_allowed;
                        MessagingCenter.Send(new Private_Event { id = _ownerdetailvm.eventId, private_event_agemax = age_max, private_event_agemin = age_min, private_event_sizemax = group_max, private_event_sizemin = group_min, private_event_groupallowed = group_allowed, private_event_gender = gender }, "EditOwnerEventPrefs");
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                        ActivIndic.IsRunning = false;
                        SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"];
                        btnUpdatePref.IsEnabled = true;
                        btnUpdatePref.IsVisible = true;
                        StackUpdateInterest.IsEnabled = false;
                        StackUpdateInterest.IsVisible = false;
                        GridPref.IsEnabled = false;
                    }
                }


            }
        }

        /// <summary>
        /// Leaves edit mode and resets every entry from the view model, discarding unsaved text.
        /// The gender text is flattened to one value per line, as on save.
        /// </summary>
        private void btnCancelUpdateClicked(object sender, EventArgs e)
        {
            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"];
            btnUpdatePref.IsEnabled = true;
            btnUpdatePref.IsVisible = true;
            StackUpdateInterest.IsEnabled = false;
            StackUpdateInterest.IsVisible = false;
            GridPref.IsEnabled = false;
            MinAge.Text = _ownerdetailvm.agemin.ToString();
            MaxAge.Text = _ownerdetailvm.agemax.ToString();
            MinSize.Text = _ownerdetailvm.groupmin.ToString();
            MaxSize.Text = _ownerdetailvm.groupmax.ToString();
            EventGenderList.Text = _ownerdetailvm.GenderList.Replace("[", "").Replace("]", "").Replace("\"", "").Replace(",", "\n");
            // Only 1 and 0 are mapped; any other GroupAllowed value leaves the checkbox as it was.
            if (_ownerdetailvm.GroupAllowed == 1)
            {
                GroupAllowedCheck.IsChecked = true;
            }
            if (_ownerdetailvm.GroupAllowed == 0)
            {
                GroupAllowedCheck.IsChecked = false;
            }
        }

        /// <summary>
        /// With invited friends, the owner chooses between deleting for everyone and transferring
        /// ownership. With none, the only option is deletion after a confirmation.
        /// </summary>
        private async void DeleteInterestClicked(object sender, EventArgs e)
        {
            //if there are already friends or guests invited
            if (_ownerdetailvm.invited_friends.Count > 0)
            {
                // The returned string is compared with the button texts, so these literals must
                // stay identical to the ones tested below.
                string action = await DisplayActionSheet("Do you want to:", "Cancel", null, "Assign a new owner but don't delete event", "Delete event for everyone");
                if (action == "Delete event for everyone")
                {
                    ActivIndic.IsRunning = true;

                    //Getting user
                    var user_id_string = Preferences.Get("user_id", string.Empty);
                    var user_id = Guid.Parse(user_id_string);
                    var eventId = _ownerdetailvm.EventId;

                    var response = await APIService.DeleteOwnerEvent(user_id, eventId);
                    // Unlike the update path, an expired session skips both the success and the
                    // failure handling.
                    if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Event deleted!", "Continue");
                        ActivIndic.IsRunning = false;

                        // Clears the local lists, sets changeownertask and notifies
                        // "RemoveOwnerEvent" subscribers before the page removes itself from the
                        // navigation stack.
                        _ownerdetailvm.invited_friends.Clear();
                        _ownerdetailvm.interested_people.Clear();
                        changeownertask = true;
                        MessagingCenter.Send(new Private_Event { id = eventId }, "RemoveOwnerEvent");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                        ActivIndic.IsRunning = false;
                    }
                }
                else if (action == "Assign a new owner but don't delete event")
                {
                    // Passes the invited friends to the popup through application properties and
                    // the "OwnerFriendsGuests" setting. Both must be set before the popup is
                    // pushed.
                    Application.Current.Properties["InvitedFriendsCollection"] = _ownerdetailvm.invited_friends;
                    Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("OwnerFriendsGuests", "SeeFriends");

                    var popup = new PopUpOwnerFriendsGuests();
                    // When the popup closes, its friendid is passed to ChangeOwner, which then
                    // runs the transfer.
                    popup.Disappearing += (sender2, e2) =>
                    {
                        ChangeOwner(popup.friendid);
                    };
                    await Navigation.PushPopupAsync(popup);
                }
                else if (action == "Cancel")
                {
                    return;
                }
            }
            else //if not, then check first
            {
                // "Cancel" is the accept button here, so DisplayAlert returns false when the owner
                // taps "Confirm". The delete therefore runs on !response.
                var response = await DisplayAlert("Wait!", "Are you sure you want to delete this event?", "Cancel", "Confirm");
                if (!response)
                {
                    ActivIndic.IsRunning = true;

                    //Getting user
                    var user_id_string = Preferences.Get("user_id", string.Empty);
                    var user_id = Guid.Parse(user_id_string);
                    var eventId = _ownerdetailvm.EventId;

                    var response2 = await APIService.DeleteOwnerEvent(user_id, eventId);
                    if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response2)
                    {
                        await DisplayAlert("Success!", "Event deleted!", "Continue");
                        ActivIndic.IsRunning = false;
                        _ownerdetailvm.invited_friends.Clear();
                        _ownerdetailvm.interested_people.Clear();
                        changeownertask = true;
                        MessagingCenter.Send(new Private_Event { id = eventId }, "RemoveOwnerEvent");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                        ActivIndic.IsRunning = false;
                    }
                }
            }
        }

        /// <summary>
        /// Transfers ownership to friendid. It removes that friend from the comma-separated
        /// owner-friends list and sends the shortened list along with the new owner. On success it
        /// removes the event from this page as a delete does. This path does not check the "Login
        /// again" response code.
        /// </summary>
        public async void ChangeOwner(Guid friendid)
        {
            //getting user
            var user_id_string = Preferences.Get("user_id", string.Empty);
            Guid user_id = Guid.Parse(user_id_string);
            // Assigns the page-level eventId field, which this method then uses for the API call
            // and the message.
            eventId = _ownerdetailvm.EventId;

            //getting list of friends invited as strings to edit it
            List<string> friendslist = _ownerdetailvm.private_event_ownerfriends.Split(',').ToList();
            //removing the friend selected to be new owner from the list of friends
            friendslist.Remove(friendid.ToString());
            //joining list into one string again to put back in database
            string str = string.Join(",", friendslist);

            //Edit event owner in db
            var response = await APIService.UpdateOwnerName(user_id, friendid, eventId, str);
            if (response)
            {
                await DisplayAlert("Success!", "Event Owner Updated!", "Continue");
                ActivIndic.IsRunning = false;
                changeownertask = true;
                MessagingCenter.Send(new Private_Event { id = eventId }, "RemoveOwnerEvent");
                Navigation.RemovePage(this);
            }
            else
            {
                await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                ActivIndic.IsRunning = false;
                // A failed transfer sets changeownertask back to false and keeps this page open.
                changeownertask = false;
            }
        }

        private async void ChangePic_clicked(object sender, EventArgs e)
        {
            // Compares the permission status by its enum name. If the status is not "Granted", the
            // photo permission is requested and the same pick steps run.
            if (photostatus.ToString() == "Granted")
            {
                photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });
                // A cancelled pick returns null and leaves the current picture and buttons
                // untouched.
                if (photo == null)
                {
                    return;
                }
                var stream = photo.GetStream();
                EventPic.Source = ImageSource.FromStream(() => stream);
                // Records the decoded size once the preview loads. PicGallery_clickedNext reads
                // these fields to choose its render size.
                EventPic.Success += (senderpic, epic) =>
                {
                    originalHeight = epic.ImageInformation.OriginalHeight;
                    originalWidth = epic.ImageInformation.OriginalWidth;
                };

                // This call is not awaited, so the button swap below happens immediately. Each
                // failure path in that method swaps the buttons back.
                PicGallery_clickedNext();

                //make buttons invisible
                btnChangePic.IsVisible = false;
                btnChangePic.IsEnabled = false;
                FrameChangePic.IsVisible = false;
                FrameChangePic.IsEnabled = false;

                //make buttons visible
                btnConfirmPic.IsEnabled = true;
                btnConfirmPic.IsVisible = true;
                btnConfirmPic.BackgroundColor = Color.Transparent;
                FrameConfirmPic.IsVisible = true;
                FrameConfirmPic.IsEnabled = true;
                btnCancelPic.IsEnabled = true;
                btnCancelPic.IsVisible = true;
                btnCancelPic.BackgroundColor = Color.Transparent;
                FrameCancelPic.IsVisible = true;
                FrameCancelPic.IsEnabled = true;
            }
            else
            {
                // The permission is requested only on this path. If it is still not granted, the
                // user is told to change it in settings.
                photostatus = await Permissions.RequestAsync<Permissions.Photos>();
                if (photostatus.ToString() == "Granted")
                {
                    photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });
                    if (photo == null)
                    {
                        return;
                    }
                    var stream = photo.GetStream();
                    EventPic.Source = ImageSource.FromStream(() => stream);
                    EventPic.Success += (senderpic, epic) =>
                {
                    originalHeight = epic.ImageInformation.OriginalHeight;
                    originalWidth = epic.ImageInformation.OriginalWidth;
                };

                    PicGallery_clickedNext();

                    //make buttons invisible
                    btnChangePic.IsVisible = false;
                    btnChangePic.IsEnabled = false;
                    FrameChangePic.IsVisible = false;
                    FrameChangePic.IsEnabled = false;

                    //make buttons visible
                    btnConfirmPic.IsEnabled = true;
                    btnConfirmPic.IsVisible = true;
                    btnConfirmPic.BackgroundColor = Color.Transparent;
                    FrameConfirmPic.IsVisible = true;
                    FrameConfirmPic.IsEnabled = true;
                    btnCancelPic.IsEnabled = true;
                    btnCancelPic.IsVisible = true;
                    btnCancelPic.BackgroundColor = Color.Transparent;
                    FrameCancelPic.IsVisible = true;
                    FrameCancelPic.IsEnabled = true;
                }
                else
                {
                    await DisplayAlert("Oops!", "Please allow access to your gallery in your phone settings", "Go back");
                }
            }
        }

        /// <summary>
        /// Shows a loading popup, renders EventPic as a JPEG and sends it to ContentModerator. The
        /// pick is kept only if both the adult and racy scores are below 0.8. Every other outcome
        /// closes the popup, restores the view model's picture, clears photo and returns the
        /// buttons to the Change state.
        /// </summary>
        private async void PicGallery_clickedNext()
        {
            await Navigation.PushPopupAsync(new LoadingSignUp("Image loading..."));
            int imagex = 200;
            int imagey = 200;

            // Pictures under 200 on either side are scaled up, keeping their aspect ratio, until
            // the shorter side reaches 200. For example, width 100 and height 400 give factors 2
            // and 0.5; the max is 2, so the render is 200 by 800. Larger pictures are rendered at
            // 200 by 200.
            if (originalWidth < 200 || originalHeight < 200)
            {
                double x = 200 / originalWidth;
                double y = 200 / originalHeight;
                double maxconstraint = Math.Max(x, y);
                imagex = (int)(originalWidth * maxconstraint);
                imagey = (int)(originalHeight * maxconstraint);
            }

            //converting imagesource to byte[]
            string[] hexArray = BitConverter.ToString(await this.EventPic.GetImageAsJpgAsync(90, imagex, imagey)).Split('-');
            byte[] byteArray = new byte[hexArray.Length];
            for (int i = 0; i < hexArray.Length; i++)
            {
                byteArray[i] = Convert.ToByte(hexArray[i], 16);
            }

            //send pic for validation - CONTENT MODERATION
            var EvaluateImage = await ContentModerator.ModerateImages(new System.IO.MemoryStream(byteArray));

            // A null result or a null ImageModeration is handled like a rejection, except that it
            // shows a generic error message.
            if (EvaluateImage != null)
            {
                if (EvaluateImage.ImageModeration != null)
                {
                    if (EvaluateImage.ImageModeration.AdultClassificationScore < 0.8 && EvaluateImage.ImageModeration.RacyClassificationScore < 0.8)
                    {
                        // After approval, the displayed picture is switched to a fresh stream from
                        // photo.
                        EventPic.Source = ImageSource.FromStream(() => photo.GetStream());
                        // Errors from closing the loading popup are ignored so the rest of the
                        // handling still runs.
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch
                        {

                        }
                        // Restores the previous picture and clears photo so the rejected pick is
                        // not kept.
                        EventPic.Source = _ownerdetailvm.EventPicSource;
                        await DisplayAlert("Oops!", "This picture does not fit our terms of use. Please select another one", "Go back");
                        photo = null;

                        //make buttons visible
                        btnChangePic.IsVisible = true;
                        btnChangePic.IsEnabled = true;
                        btnChangePic.BackgroundColor = Color.Transparent;
                        FrameChangePic.IsVisible = true;
                        FrameChangePic.IsEnabled = true;

                        btnConfirmPic.IsEnabled = false;
                        btnConfirmPic.IsVisible = false;
                        FrameConfirmPic.IsVisible = false;
                        FrameConfirmPic.IsEnabled = false;
                        btnCancelPic.IsEnabled = false;
                        btnCancelPic.IsVisible = false;
                        FrameCancelPic.IsVisible = false;
                        FrameCancelPic.IsEnabled = false;
                        return;
                    }
                }
                else
                {
                    try
                    {
                        await Navigation.PopPopupAsync();
                    }
                    catch
                    {

                    }
                    EventPic.Source = _ownerdetailvm.EventPicSource;
                    await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    photo = null;

                    //make buttons visible
                    btnChangePic.IsVisible = true;
                    btnChangePic.IsEnabled = true;
                    btnChangePic.BackgroundColor = Color.Transparent;
                    FrameChangePic.IsVisible = true;
                    FrameChangePic.IsEnabled = true;

                    btnConfirmPic.IsEnabled = false;
                    btnConfirmPic.IsVisible = false;
                    FrameConfirmPic.IsVisible = false;
                    FrameConfirmPic.IsEnabled = false;
                    btnCancelPic.IsEnabled = false;
                    btnCancelPic.IsVisible = false;
                    FrameCancelPic.IsVisible = false;
                    FrameCancelPic.IsEnabled = false;
                    return;
                }
            }
            else
            {
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {

                }
                EventPic.Source = _ownerdetailvm.EventPicSource;
                await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                photo = null;

                //make buttons visible
                btnChangePic.IsVisible = true;
                btnChangePic.IsEnabled = true;
                btnChangePic.BackgroundColor = Color.Transparent;
                FrameChangePic.IsVisible = true;
                FrameChangePic.IsEnabled = true;

                btnConfirmPic.IsEnabled = false;
                btnConfirmPic.IsVisible = false;
                FrameConfirmPic.IsVisible = false;
                FrameConfirmPic.IsEnabled = false;
                btnCancelPic.IsEnabled = false;
                btnCancelPic.IsVisible = false;
                FrameCancelPic.IsVisible = false;
                FrameCancelPic.IsEnabled = false;
                return;
            }
        }

    }
}

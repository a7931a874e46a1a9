/*
 * Handles the owner's edits to a private event: saving age, group-size, gender and group-allowed
 * preferences; deleting the event or handing it to another invitee; and replacing the event
 * picture after a moderation check. Server calls go through APIService, and after preference and
 * delete calls a "Login again" ResponseCode setting brings up a login popup. A successful save,
 * delete or owner change is announced with a MessagingCenter message carrying a Private_Event, and
 * delete and owner change then remove this page. ChangePic_clicked loads the picked photo into
 * EventPic and starts PicGallery_clickedNext to moderate it; if the check fails, the old picture
 * comes back and the confirm and cancel buttons are hidden again.
 */
using FFImageLoading.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sharpnado.MaterialFrame;
using FenleRen.Models;
using FenleRen.ViewModels;
using FenleRen.Services;
using Rg.Plugins.Popup.Extensions;

namespace FenleRen.Views
{
    public partial class OwnerDetailPagePostMatch : ContentPage
    {
        //Update Preferences
        private async void btnConfirmUpdateClicked(object sender, EventArgs e)
        {
            // Runs only when neither warning label holds text and all four entries are non-null;
            // otherwise the tap is silently ignored. The checks below repeat the live validation,
            // because the live handlers let some values through, such as a group size of 11 or a
            // max age below the min.
            if(WarningAge.Text == "" &
                WarningSize.Text == "" &
                MinAge.Text != null &
                MaxAge.Text != null &
                MinSize.Text != null &
                MaxSize.Text != null)
            {
                // The spinner starts here, and each early return below stops it before leaving.
                ActivIndic.IsRunning = true;
                Guid userId = System.Guid.Parse(Preferences.Get("user_id", string.Empty));
                Guid eventId = _ownerdetailvm.EventId;
                int age_min = 0;
                int age_max = 0;
                int group_min = 0;
                int group_max = 0;
                

                //Verifications of the updated values
                if (MinAge.Text.Length > 0)
                {
                    // TryParse leaves 0 for text that isn't a number, and 0 fails the 18 check, so
                    // bad text ends here as well.
                    Int32.TryParse(MinAge.Text, out age_min);
                }
                if (age_min < 18)
                {
                    WarningAge.Text = "Guests must be at least 18!";
                    ActivIndic.IsRunning = false;
                    return;
                }

                if (MaxAge.Text.Length > 0)
                {
                    Int32.TryParse(MaxAge.Text, out age_max);
                }
                if (age_max < 18)
                {
                    WarningAge.Text = "Guests must be at least 18!";
                    ActivIndic.IsRunning = false;
                    return;
                }

                // Equal ages pass: min 25 and max 25 are accepted, while min 30 with max 25 is
                // rejected.
                if(age_max < age_min)
                {
                    WarningAge.Text = "Max age must be larger than Min age!";
                    ActivIndic.IsRunning = false;
                    return;
                }
                if (MinSize.Text.Length > 0)
                {
                    Int32.TryParse(MinSize.Text, out group_min);
                }
                // Both group sizes must fall in 2 through 10.
                if(group_min<2)
                {
                    WarningSize.Text = "Number of people must be between 2 and 10 people";
                    ActivIndic.IsRunning = false;
                    return;
                }
                if(group_min>10)
                {
                    WarningSize.Text = "Number of people must be between 2 and 10 people";
                    ActivIndic.IsRunning = false;
                    return;
                }

                if (MaxSize.Text.Length > 0)
                {
                    Int32.TryParse(MaxSize.Text, out group_max);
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
                // Equal sizes pass: min 4 and max 4 are accepted.
                if (group_max <group_min)
                {
                    WarningSize.Text = "Min group size must be smaller than max size";
                    ActivIndic.IsRunning = false;
                    return;
                }

                // The array string written by the gender popup; it is sent to the API as is.
                string gender = CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty);
                int group_allowed;
                bool response;


                // An empty setting asks for confirmation. On yes, the gender value sent is the
                // full list of six options, so having no preference means accepting every listed
                // option.
                if (string.IsNullOrEmpty(gender))
                {
                    var answer = await this.DisplayAlert("Wait!", "Are you sure you don't have gender preferences?", "Yes, I'm sure", "No, Go back");
                    if (answer)
                    {
                        gender = "[\"Non-binary\",\"Pangender\",\"Other\",\"Self-identified female\",\"Self-identified male\",\"Gender neutral\"]";
                        group_allowed = 0;
                        // group_allowed is 1 when the box is checked and 0 otherwise.
                        if (GroupAllowedCheck.IsChecked)
                        {
                            group_allowed = 1;
                        }
                        if (!GroupAllowedCheck.IsChecked)
                        {
                            group_allowed = 0;
                        }
                        response = await APIService.UpdateOwnerPref(userId, eventId, age_max, age_min, group_max, group_min, gender, group_allowed);
                        // The login popup is pushed regardless of response; the success or error
                        // branch below still runs after it.
                        if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                        }
                        if (response)
                        {

                            // On success the editor closes, mirroring btnUpdatePrefClicked. The
                            // view model takes the new values, with the gender list reformatted
                            // one per line, and "EditOwnerEventPrefs" carries the raw gender
                            // string to its subscribers.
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
                            _ownerdetailvm.groupallowed = group_allowed;
                            Private_Event pvt_event = new Private_Event
                            {
                                id = _ownerdetailvm.eventId,
                                private_event_agemax = age_max,
                                private_event_agemin = age_min,
                                private_event_sizemax = group_max,
                                private_event_sizemin = group_min,
                                private_event_groupallowed = group_allowed,
                                private_event_gender = gender
                            };
                            MessagingCenter.Send(pvt_event, "EditOwnerEventPrefs");
                        }
                        else
                        {
                            // On failure the editor closes too. The view model keeps its old
                            // values while the entries keep what was typed until
                            // btnCancelUpdateClicked restores them.
                            await this.DisplayAlert("Oops!", "Something went wrong!", "Go Back");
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
                        // Choosing to go back leaves the editor open with the spinner stopped.
                        ActivIndic.IsRunning = false;
                        return;
                    }
                        

                }
                else
                {
                    // Same save path as the branch above, with the stored gender string sent
                    // unchanged.
                    group_allowed = 0;
                    if (GroupAllowedCheck.IsChecked)
                    {
                        group_allowed = 1;
                    }
                    if(!GroupAllowedCheck.IsChecked)
                    {
                        group_allowed = 0;
                    }
                    response = await APIService.UpdateOwnerPref(userId, eventId, age_max, age_min, group_max, group_min, gender, group_allowed);
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                    }
                    if (response)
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
                        Private_Event pvt_event = new Private_Event
                        {
                            id = _ownerdetailvm.eventId,
                            private_event_agemax = age_max,
                            private_event_agemin = age_min,
                            private_event_sizemax = group_max,
                            private_event_sizemin = group_min,
                            private_event_groupallowed = group_allowed,
                            private_event_gender = gender
                        };
                        MessagingCenter.Send(pvt_event, "EditOwnerEventPrefs");
                    }
                    else
                    {
                        await this.DisplayAlert("Oops!", "Something went wrong!", "Go Back");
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

        private void btnCancelUpdateClicked(object sender, EventArgs e)
        {
            // Closes the editor and refills the entries from the view model, dropping typed values
            // that were not saved. The gender label is rebuilt from GenderList with the same
            // stripping as UpdateGenderLabel; the "SelectedGender" setting itself is left
            // unchanged.
            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"];
            btnUpdatePref.IsEnabled = true;
            btnUpdatePref.IsVisible = true;
            StackUpdateInterest.IsEnabled = false;
            StackUpdateInterest.IsVisible = false;
            GridPref.IsEnabled = false;

            //Clear previous inputs
            MinAge.Text = _ownerdetailvm.agemin.ToString();
            MaxAge.Text = _ownerdetailvm.agemax.ToString();
            MinSize.Text = _ownerdetailvm.groupmin.ToString();
            MaxSize.Text = _ownerdetailvm.groupmax.ToString();
            EventGenderList.Text = _ownerdetailvm.GenderList.Replace("[", "").Replace("]", "").Replace("\"", "").Replace(",", "\n");
            // A GroupAllowed value other than 0 or 1 leaves the checkbox as it was.
            if (_ownerdetailvm.GroupAllowed == 1)
            {
                GroupAllowedCheck.IsChecked = true;
            }
            if (_ownerdetailvm.GroupAllowed == 0)
            {
                GroupAllowedCheck.IsChecked = false;
            }


        }

        private async void DeleteInterestClicked(object sender, EventArgs e)
        {
            // With invitees, the owner chooses between deleting the event for everyone and handing
            // ownership to an invitee; with none, a plain confirmation alert is shown.
            if(_ownerdetailvm.invited_friends.Count > 0)
            {
                var action = await this.DisplayActionSheet("Do you want to:", "Cancel", null, "Assign a new owner but don't delete event", "Delete event for everyone");

                if(action == "Delete event for everyone")
                {
                    //Owner decides to delete an event to which he invited some friends
                    ActivIndic.IsRunning = true;
                    Guid userId = System.Guid.Parse(Preferences.Get("user_id", string.Empty));
                    Guid eventId = _ownerdetailvm.EventId;

                    var result = await APIService.DeleteOwnerEvent(userId, eventId);
                    // When the setting holds "Login again", only the login popup is shown and
                    // result is not checked.
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                    }
                    else
                    {
                        if (result)
                        {

                            await DisplayAlert("Success!", "Event deleted!", "Continue");
                            ActivIndic.IsRunning = false;

                            // The local lists are emptied and changeownertask is set before the
                            // "RemoveOwnerEvent" message goes out; the page then leaves the
                            // navigation stack.
                            _ownerdetailvm.invited_friends.Clear();
                            _ownerdetailvm.interested_people.Clear();
                            _ownerdetailvm.interested_people_nongroupmembers.Clear();
                            changeownertask = true;

                            //Send a message back to the calendar pages
                            Private_Event deletedevent = new Private_Event
                            {
                                id = eventId
                            };
                            MessagingCenter.Send(deletedevent, "RemoveOwnerEvent");
                            Navigation.RemovePage(this);

                        }
                        else
                        {
                            await this.DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            ActivIndic.IsRunning = false;
                        }
                    }
                }
                else if(action == "Assign a new owner but don't delete event")
                    {
                        // Invitees are shared through the application properties, and a mode
                        // string is stored in settings, before the popup opens. The popup's
                        // friendid is read when it disappears and passed to ChangeOwner.
                        Application.Current.Properties["InvitedFriendsCollection"] = _ownerdetailvm.invited_friends;
                        CrossSettings.Current.AddOrUpdateValue("OwnerFriendsGuests", "SeeFriends");
                        var popup = new PopUpOwnerFriendsGuests();
                        popup.Disappearing += (sender2, e2) =>
                        {
                            ChangeOwner(popup.friendid);
                        };
                        await Navigation.PushPopupAsync(popup, true);
                    }
                    else if(action == "Cancel")
                    {
                        return;
                    }
            }
            else
            {
                // "Cancel" is the accept button here, so answer is false when the user taps
                // "Confirm", and the delete runs on !answer.
                var answer = await this.DisplayAlert("Wait!", "Are you sure you want to delete this event?", "Cancel", "Confirm");
                if (!answer)
                {
                    ActivIndic.IsRunning = true;
                    Guid userId = System.Guid.Parse(Preferences.Get("user_id", string.Empty));
                    Guid eventId = _ownerdetailvm.EventId;

                    var result = await APIService.DeleteOwnerEvent(userId, eventId);
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                    }
                    else
                    {
                        if (result)
                        {

                            await DisplayAlert("Success!", "Event deleted!", "Continue");
                            ActivIndic.IsRunning = false;

                            _ownerdetailvm.invited_friends.Clear();
                            _ownerdetailvm.interested_people.Clear();
                            _ownerdetailvm.interested_people_nongroupmembers.Clear();
                            changeownertask = true;

                            //Send a message back to the calendar pages
                            Private_Event deletedevent = new Private_Event
                            {
                                id = eventId
                            };
                            MessagingCenter.Send(deletedevent, "RemoveOwnerEvent");
                            Navigation.RemovePage(this);

                        }
                        else
                        {
                            await this.DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            ActivIndic.IsRunning = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// private_event_ownerfriends is a comma-separated list of ids. The new owner's id is
        /// removed and the rest rejoined, so "A,B,C" with B chosen becomes "A,C", which is sent as
        /// ownername together with friendid. Matching is by exact string against Guid.ToString's
        /// lowercase hyphenated form, and an id not in the list leaves the string unchanged. On
        /// success the event is dropped locally with the same "RemoveOwnerEvent" message a delete
        /// uses, and the page closes.
        /// </summary>
        public async void ChangeOwner(Guid friendid)
        {
            Guid userId = System.Guid.Parse(Preferences.Get("user_id", string.Empty));
            eventId = _ownerdetailvm.EventId;
            List<string> arrayOwners = _ownerdetailvm.private_event_ownerfriends.Split(',').ToList();
            arrayOwners.Remove(friendid.ToString());
            string ownername = string.Join(",", arrayOwners);
            var response = await APIService.UpdateOwnerName(userId, friendid, eventId, ownername);
            if (response)
            {
                await DisplayAlert("Success!", "Event Owner Updated!", "Continue");
                ActivIndic.IsRunning = false;
                changeownertask = true;
                //Send a message back to the calendar pages
                Private_Event deletedevent = new Private_Event
                {
                    id = eventId
                };
                MessagingCenter.Send(deletedevent, "RemoveOwnerEvent");
                Navigation.RemovePage(this);
            }
            else
            {
                await this.DisplayAlert("Oops!", "Something went wrong!", "Go back");
                ActivIndic.IsRunning = false;
                changeownertask = false;
            }
        }

        //2)method that triggers when Change Pics is clicked
        private async void ChangePic_clicked(object sender, EventArgs e)
        {

            // photostatus holds the last permission status. If it isn't Granted, the permission is
            // requested in the else branch and, once granted, the same pick flow runs.
            if (photostatus.ToString() == "Granted")
            {

                var mediaoptions = new PickMediaOptions()
                {
                    PhotoSize = PhotoSize.Small
                };

                photo = await CrossMedia.Current.PickPhotoAsync(mediaoptions);
                // Cancelling the picker returns with the picture and buttons unchanged.
                if (photo == null)
                {
                    return;
                }
                Stream stream = photo.GetStream();

                //Perform the changes to Stream
                EventPic.Source = ImageSource.FromStream(() => { return stream; });
                // Records the decoded image's original size in the fields PicGallery_clickedNext
                // uses for scaling.
                EventPic.Success += (senderpic, epic) =>
                {
                    originalHeight = epic.ImageInformation.OriginalHeight;
                    originalWidth = epic.ImageInformation.OriginalWidth;
                };
                // Called without await, so the button changes below happen at once;
                // PicGallery_clickedNext hides them again if moderation rejects the picture or
                // fails.
                PicGallery_clickedNext();

                //hide gallery button
                btnChangePic.IsVisible = false;
                btnChangePic.IsEnabled = false;
                FrameChangePic.IsEnabled = false;
                FrameChangePic.IsVisible = false;

                //Show the 2 action buttons

                btnConfirmPic.IsEnabled = true;
                btnConfirmPic.IsVisible = true;
                btnConfirmPic.BackgroundColor = Color.Transparent;
                FrameConfirmPic.IsEnabled = true;
                FrameConfirmPic.IsVisible = true;
                btnCancelPic.IsEnabled = true;
                btnCancelPic.IsVisible = true;
                btnCancelPic.BackgroundColor = Color.Transparent;
                FrameCancelPic.IsEnabled = true;
                FrameCancelPic.IsVisible = true;
            }
            else
            {
                // The result is stored, so later taps skip the request once access is granted.
                photostatus = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Photos>();
                if (photostatus.ToString() == "Granted")
                {
                    var mediaoptions = new PickMediaOptions()
                    {
                        PhotoSize = PhotoSize.Small
                    };

                    photo = await CrossMedia.Current.PickPhotoAsync(mediaoptions);
                    if (photo == null)
                    {
                        return;
                    }
                    Stream stream = photo.GetStream();

                    //Perform the changes to Stream
                    EventPic.Source = ImageSource.FromStream(() => { return stream; });
                    EventPic.Success += (senderpic, epic) =>
                    {
                        originalHeight = epic.ImageInformation.OriginalHeight;
                        originalWidth = epic.ImageInformation.OriginalWidth;
                    };
                    PicGallery_clickedNext();

                    //hide gallery button
                    btnChangePic.IsVisible = false;
                    btnChangePic.IsEnabled = false;
                    FrameChangePic.IsEnabled = false;
                    FrameChangePic.IsVisible = false;

                    //Show the 2 action buttons

                    btnConfirmPic.IsEnabled = true;
                    btnConfirmPic.IsVisible = true;
                    btnConfirmPic.BackgroundColor = Color.Transparent;
                    FrameConfirmPic.IsEnabled = true;
                    FrameConfirmPic.IsVisible = true;
                    btnCancelPic.IsEnabled = true;
                    btnCancelPic.IsVisible = true;
                    btnCancelPic.BackgroundColor = Color.Transparent;
                    FrameCancelPic.IsEnabled = true;
                    FrameCancelPic.IsVisible = true;
                }
                else
                {
                    await this.DisplayAlert("Oops!", "Please allow access to your gallery in your phone settings", "Go back");
                }
            }
        }

        /// <summary>
        /// Moderates the picture now shown in EventPic. It exports it as JPEG at quality 90, sends
        /// the bytes to ContentModerator, and either keeps the picked photo or restores the view
        /// model's picture and resets the buttons.
        /// </summary>
        private async void PicGallery_clickedNext()
        {

            await Navigation.PushPopupAsync(new LoadingSignUp("Image loading..."), true);

            // The export size defaults to 200x200. If either original side is under 200, both
            // sides are scaled by the larger of 200/width and 200/height: a 100x160 original gets
            // factor 2 and is exported at 200x320.
            var resizewidth = 200;
            var resizeheight = 200;
            if ((originalWidth < 200) | (originalHeight < 200))
            {
                double resize_width = 200 / originalWidth;
                double resize_height = 200 / originalHeight;
                double resize_scale = Math.Max(resize_width, resize_height);
                resizewidth = (int)(originalWidth * resize_scale);
                resizeheight = (int)(originalHeight * resize_scale);
            }

            // BitConverter turns the JPEG bytes into dash-separated hex pairs, and the loop parses
            // each pair back, so fileStream ends up holding the same bytes that were exported.
            var fileBytes = BitConverter.ToString(await EventPic.GetImageAsJpgAsync(90,resizewidth,resizeheight)).Split('-');

            var fileStream = new byte[fileBytes.Length];

            for (int i = 0; i < fileBytes.Length; i++)
            {
                fileStream[i] = Convert.ToByte(fileBytes[i], 16);

            }

            var resultanswer = await ContentModerator.ModerateImages(new MemoryStream(fileStream));

            // A null result, or a result without ImageModeration, is treated as a failure further
            // down.
            if (resultanswer != null)
            {
                // Both the adult and the racy score must be below 0.8: 0.5 and 0.79 pass, while
                // 0.8 on either one fails.
                if (resultanswer.ImageModeration != null)
                { if (resultanswer.ImageModeration.AdultClassificationScore < 0.8 & resultanswer.ImageModeration.RacyClassificationScore < 0.8)
                    {
                        // On a pass, EventPic gets a new stream from photo, the loading popup
                        // closes, and the confirm and cancel buttons stay visible.
                        EventPic.Source = ImageSource.FromStream(() => { return photo.GetStream(); });
                        try
                        {
                            await Navigation.PopPopupAsync(true);
                        }
                        catch
                        { }

                    }
                    else
                    {
                        try
                        {
                            await Navigation.PopPopupAsync(true);
                        }
                        catch
                        { }
                        // A rejection restores the view model's picture, clears photo and puts the
                        // buttons back in their state before the pick.
                        EventPic.Source = _ownerdetailvm.EventPicSource;
                        await this.DisplayAlert("Oops!", "This picture does not fit our terms of use. Please select another one", "Go back");
                        photo = null;

                        btnChangePic.IsVisible = true;
                        btnChangePic.IsEnabled = true;
                        FrameChangePic.IsEnabled = true;
                        FrameChangePic.IsVisible = true;
                        btnConfirmPic.IsEnabled = false;
                        btnConfirmPic.IsVisible = false;
                        FrameConfirmPic.IsEnabled = false;
                        FrameConfirmPic.IsVisible = false;
                        btnCancelPic.IsEnabled = false;
                        btnCancelPic.IsVisible = false;
                        FrameCancelPic.IsEnabled = false;
                        FrameCancelPic.IsVisible = false;
                    }

                }
                else
                {
                    try
                    {
                        await Navigation.PopPopupAsync(true);
                    }
                    catch
                    { }
                    // Missing moderation data is handled like a rejection, but with a generic
                    // error message.
                    EventPic.Source = _ownerdetailvm.EventPicSource;
                    await this.DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    photo = null;

                    btnChangePic.IsVisible = true;
                    btnChangePic.IsEnabled = true;
                    FrameChangePic.IsEnabled = true;
                    FrameChangePic.IsVisible = true;
                    btnConfirmPic.IsEnabled = false;
                    btnConfirmPic.IsVisible = false;
                    FrameConfirmPic.IsEnabled = false;
                    FrameConfirmPic.IsVisible = false;
                    btnCancelPic.IsEnabled = false;
                    btnCancelPic.IsVisible = false;
                    FrameCancelPic.IsEnabled = false;
                    FrameCancelPic.IsVisible = false;
                }
            }
            else
            {
                try
                {
                    await Navigation.PopPopupAsync(true);
                }
                catch
                { }
                // A null moderator result gets the same reset and generic error as missing
                // moderation data.
                EventPic.Source = _ownerdetailvm.EventPicSource;
                await this.DisplayAlert("Oops!", "Something went wrong!", "Go back");
                photo = null;

                btnChangePic.IsVisible = true;
                btnChangePic.IsEnabled = true;
                FrameChangePic.IsEnabled = true;
                FrameChangePic.IsVisible = true;
                btnConfirmPic.IsEnabled = false;
                btnConfirmPic.IsVisible = false;
                FrameConfirmPic.IsEnabled = false;
                FrameConfirmPic.IsVisible = false;
                btnCancelPic.IsEnabled = false;
                btnCancelPic.IsVisible = false;
                FrameCancelPic.IsEnabled = false;
                FrameCancelPic.IsVisible = false;
            }

        }
    }
}

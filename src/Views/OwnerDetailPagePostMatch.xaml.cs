/*
 * Code-behind handlers let an event owner edit one field of a private event at a time from this
 * detail page: picture, price, title, description or date. Each edit resends the whole record
 * through APIService.UpdateOwnerDetails. The unchanged values come from the _ownerdetailvm view
 * model, and only the edited value is replaced. On success the view model is updated and a
 * Private_Event is broadcast over MessagingCenter so listening pages can refresh. On failure, a
 * stored "ResponseCode" of "Login again" opens a login popup; otherwise an error alert is shown.
 * The view model is the shared state that the Cancel handlers restore from, and it only changes
 * after the server accepts an update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using FenleRen.Models;
using FenleRen.Services;
using Xamarin.Essentials;
using Plugin.Settings;
using ProfanityFilter.Interfaces;
using ProfanityFilter;

namespace FenleRen.Views
{
    public partial class OwnerDetailPagePostMatch : ContentPage
    {
        /// <summary>
        /// Uploads the chosen photo, then saves the resulting URL as the event picture. The upload
        /// result feeds the update call, so the two awaits must stay in this order.
        /// </summary>
        private async void ConfirmPic_clicked(object sender, EventArgs e)
        {
            ActivIndic.IsRunning = true;
            // Starts with the default picture URL. If the upload throws, the update below still
            // sends a usable address rather than nothing.
            string uri = AppSettings.DefaultPrivateEventPicURL;
            try
            {
                // GetExtension keeps the leading dot, so a path ending in ".jpg" gives ".jpg". The
                // upload receives it so the stored blob keeps its file type.
                string fileExtension = System.IO.Path.GetExtension(photo.Path);

                // Any exception from here is swallowed by the empty catch, including one from a
                // null photo field, and uri keeps the default value. The current PicURL is passed
                // to the upload as well.
                uri = await PrivateBlobStorageService.UploadPrivateBlob(
            photo.GetStream(),
            fileExtension,
            _ownerdetailvm.EventId, 
            _ownerdetailvm.PicURL);
            }
            catch
            {
                
            }
            // Resends every field from the view model with only the picture URL replaced. The user
            // id is read from Preferences; if none is stored, the empty default makes the Guid
            // constructor throw.
            bool success = await APIService.UpdateOwnerDetails(
                new Guid(Preferences.Get("user_id", string.Empty)),
                _ownerdetailvm.EventId,
                _ownerdetailvm.name,
                _ownerdetailvm.price,
                _ownerdetailvm.type,
                _ownerdetailvm.address,
                _ownerdetailvm.city,
                _ownerdetailvm.state,
                _ownerdetailvm.time,
                _ownerdetailvm.day,
                uri,
                _ownerdetailvm.description);

            if (success)
            {
                // The alert is awaited before the spinner stops, so the indicator keeps running
                // until the user dismisses the alert. The same order is used in every handler
                // below.
                await DisplayAlert("Success!", "Picture updated", "Continue");
                ActivIndic.IsRunning = false;
                // The view model is changed only after the server accepted the update, so the
                // Cancel handlers restore saved values, never attempted ones.
                _ownerdetailvm.picURL = uri;
                // The lambda is a stream factory, so the download from uri happens when the image
                // source asks for a stream, not at this line.
                _ownerdetailvm.EventPicSource = ImageSource.FromStream(() => { return (new System.IO.MemoryStream(new WebClient().DownloadData(uri))); });
                // Returns the picture controls to their resting state: Change is shown, and
                // Confirm and Cancel are hidden and disabled, each button together with its Frame.
                btnChangePic.IsVisible = true;
                btnChangePic.IsEnabled = true;
                btnChangePic.BackgroundColor = Color.Transparent;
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
                // Broadcasts the updated summary under "EditOwnerEvent". The object carries only
                // the fields set here, and address and description are not among them.
                MessagingCenter.Send<Private_Event>(new Private_Event
                {
                    id = _ownerdetailvm.EventId,
                    private_event_Name = _ownerdetailvm.name,
                    private_event_startprice = _ownerdetailvm.price,
                    private_event_Type = _ownerdetailvm.type,
                    private_event_City = _ownerdetailvm.city,
                    private_event_State = _ownerdetailvm.state,
                    private_event_Time = _ownerdetailvm.time,
                    private_event_Day = _ownerdetailvm.day,
                    private_event_picURL = uri
                }, "EditOwnerEvent");
            }
            else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
            {
                // A failed update with "Login again" stored as ResponseCode means the session has
                // to be renewed, so a login popup is pushed instead of the error alert.
                await Navigation.PushPopupAsync(new PopUpPageLogin());
            }
            else
            {
                await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                ActivIndic.IsRunning = false;
            }


        }

        /// <summary>
        /// Discards the picture edit: the image goes back to the view model's saved source and the
        /// controls return to the state ConfirmPic sets on success. Nothing is sent to the server.
        /// </summary>
        private void CancelPic_clicked(object sender, EventArgs e)
        {
            EventPic.Source = _ownerdetailvm.EventPicSource;

            btnChangePic.IsVisible = true;
            btnChangePic.IsEnabled = true;
            FrameChangePic.IsEnabled = true;
            FrameChangePic.IsVisible = true;
            btnChangePic.BackgroundColor = Color.Transparent;
            btnConfirmPic.IsEnabled = false;
            btnConfirmPic.IsVisible = false;
            FrameConfirmPic.IsEnabled = false;
            FrameConfirmPic.IsVisible = false;
            btnCancelPic.IsEnabled = false;
            btnCancelPic.IsVisible = false;
            FrameCancelPic.IsEnabled = false;
            FrameCancelPic.IsVisible = false;
        }

        /// <summary>
        /// Saves the price typed in EventPrice. Null text does nothing, empty text shows an alert,
        /// and any text that int.Parse cannot read is saved as 0.
        /// </summary>
        private async void ChangePrice_clicked(object sender, EventArgs e)
        {
            if (EventPrice.Text != null)
            {
                if (EventPrice.Text.Length > 0)
                {
                    ActivIndic.IsRunning = true;
                    int price;
                    try
                    {
                        // Worked cases: "25" gives 25, while "25.50", "$25", "abc" or an
                        // overflowing "99999999999" throw and fall back to 0. Such input is saved
                        // as a price of 0, not rejected.
                        price = int.Parse(EventPrice.Text);
                    }
                    catch
                    {
                        price = 0;
                    }
                    // Only the price differs from the stored record; every other argument comes
                    // from the view model.
                    bool success = await APIService.UpdateOwnerDetails(
                new Guid(Preferences.Get("user_id", string.Empty)),
                _ownerdetailvm.EventId,
                _ownerdetailvm.name,
                price,
                _ownerdetailvm.type,
                _ownerdetailvm.address,
                _ownerdetailvm.city,
                _ownerdetailvm.state,
                _ownerdetailvm.time,
                _ownerdetailvm.day,
                _ownerdetailvm.picURL,
                _ownerdetailvm.description);
                    if (success)
                    {
                        await DisplayAlert("Success!", "Price updated", "Continue");
                        ActivIndic.IsRunning = false;
                        try
                        {
                            // Parsed again with the same fallback, so the view model ends up
                            // holding the same value that was sent.
                            _ownerdetailvm.price = int.Parse(EventPrice.Text);
                        }
                        catch
                        {
                            _ownerdetailvm.price = 0;
                        }
                        // Publishes the new price together with the rest of the summary under the
                        // same "EditOwnerEvent" message the picture and date edits use.
                        MessagingCenter.Send<Private_Event>(new Private_Event
                        {
                            id = eventId,
                            private_event_Name = _ownerdetailvm.name,
                            private_event_startprice = _ownerdetailvm.price,
                            private_event_Type = _ownerdetailvm.type,
                            private_event_City = _ownerdetailvm.city,
                            private_event_State = _ownerdetailvm.state,
                            private_event_Time = _ownerdetailvm.time,
                            private_event_Day = _ownerdetailvm.day,
                            private_event_picURL = _ownerdetailvm.picURL
                        }, "EditOwnerEvent");
                    }
                    else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                        ActivIndic.IsRunning = false;
                    }
                }
                else
                {
                    // Reached only when the field is empty, because text of length zero skips the
                    // request entirely.
                    await DisplayAlert("Oops!", "Please enter a price or $0", "Go back");
                    ActivIndic.IsRunning = false;
                }
            }
        }

        /// <summary>
        /// Puts the title into edit mode: enables the editor, hides the Change button and its
        /// frame, and shows Confirm and Cancel with transparent backgrounds.
        /// </summary>
        private void ChangeTitle_clicked(object sender, EventArgs e)
        {
            PrivateEventTitleEditor.IsEnabled = true;
            btnChangeTitle.IsVisible = false;
            btnChangeTitle.IsEnabled = false;
            FrameEditTitle.IsVisible = false;
            FrameEditTitle.IsEnabled = false;
            btnConfirmTitle.IsEnabled = true;
            btnConfirmTitle.IsVisible = true;
            btnConfirmTitle.BackgroundColor = Color.Transparent;
            FrameConfirmTitle.IsEnabled = true;
            FrameConfirmTitle.IsVisible = true;
            btnCancelTitle.IsEnabled = true;
            btnCancelTitle.IsVisible = true;
            btnCancelTitle.BackgroundColor = Color.Transparent;
            FrameCancelTitle.IsEnabled = true;
            FrameCancelTitle.IsVisible = true;
        }

        /// <summary>
        /// Validates the edited title, then saves it. The title must be non-null, longer than four
        /// characters, different from the text "Event Name", and free of any term the profanity
        /// filter detects.
        /// </summary>
        private async void ConfirmTitle_clicked(object sender, EventArgs e)
        {
            if (PrivateEventTitleEditor.Text != null)
            {
                // The non-short-circuit & evaluates both sides, which is harmless because Text is
                // already known to be non-null. Worked: "Party" has length 5 and passes; "Fest"
                // has length 4 and gets the five-character alert.
                if (PrivateEventTitleEditor.Text.Length > 4 & PrivateEventTitleEditor.Text != "Event Name")
                {
                    // A new filter is built on every confirm, and six entries are added to its
                    // list before checking: three words, each in lowercase and capitalized form.
                    IProfanityFilter pf = new ProfanityFilter.ProfanityFilter();
                    pf.AddProfanity("dick");
                    pf.AddProfanity("Dick");
                    pf.AddProfanity("shit");
                    pf.AddProfanity("Shit");
                    pf.AddProfanity("fuck");
                    pf.AddProfanity("Fuck");

                    // A Count() of zero means nothing was detected. Any hit sends control to the
                    // censor branch instead of the server.
                    IEnumerable<string> characterResult = pf.DetectAllProfanities(PrivateEventTitleEditor.Text);
                    if (characterResult.Count() == 0)
                    {
                        ActivIndic.IsRunning = true;
                        // Sends the editor text as the new name; every other argument comes from
                        // the view model.
                        bool success = await APIService.UpdateOwnerDetails(
                new Guid(Preferences.Get("user_id", string.Empty)),
                _ownerdetailvm.EventId,
                PrivateEventTitleEditor.Text,
                _ownerdetailvm.price,
                _ownerdetailvm.type,
                _ownerdetailvm.address,
                _ownerdetailvm.city,
                _ownerdetailvm.state,
                _ownerdetailvm.time,
                _ownerdetailvm.day,
                _ownerdetailvm.picURL,
                _ownerdetailvm.description);
                        if (success)
                        {
                            await DisplayAlert("Success!", "Title updated", "Continue");
                            ActivIndic.IsRunning = false;
                            // Stored only after success, so CancelTitle later restores this saved
                            // title rather than a rejected attempt.
                            _ownerdetailvm.name = PrivateEventTitleEditor.Text;
                            btnChangeTitle.IsVisible = true;
                            btnChangeTitle.IsEnabled = true;
                            btnChangeTitle.BackgroundColor = Color.Transparent;
                            FrameEditTitle.IsVisible = true;
                            FrameEditTitle.IsEnabled = true;
                            btnConfirmTitle.IsEnabled = false;
                            btnConfirmTitle.IsVisible = false;
                            FrameConfirmTitle.IsEnabled = false;
                            FrameConfirmTitle.IsVisible = false;
                            btnCancelTitle.IsEnabled = false;
                            btnCancelTitle.IsVisible = false;
                            FrameCancelTitle.IsEnabled = false;
                            FrameCancelTitle.IsVisible = false;
                            // Publishes the new name with the rest of the summary so listeners for
                            // "EditOwnerEvent" can refresh.
                            MessagingCenter.Send<Private_Event>(new Private_Event
                            {
                                id = eventId,
                                private_event_Name = _ownerdetailvm.name,
                                private_event_startprice = _ownerdetailvm.price,
                                private_event_Type = _ownerdetailvm.type,
                                private_event_City = _ownerdetailvm.city,
                                private_event_State = _ownerdetailvm.state,
                                private_event_Time = _ownerdetailvm.time,
                                private_event_Day = _ownerdetailvm.day,
                                private_event_picURL = _ownerdetailvm.picURL
                            }, "EditOwnerEvent");
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
                        }
                        else
                        {
                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            ActivIndic.IsRunning = false;
                        }
                    }
                    else
                    {
                        // Replaces the editor text with the filter's censored version so the user
                        // can see which terms to change. No request is sent, and the Confirm and
                        // Cancel buttons stay shown.
                        PrivateEventTitleEditor.Text = pf.CensorString(PrivateEventTitleEditor.Text);
                        await DisplayAlert("Oops!", "Please replace all censored terms in your event title", "Go back");
                    }
                }    
                else
                {
                    // The same message covers text that is too short and text equal to "Event
                    // Name"; the controls stay in edit mode.
                    await DisplayAlert("Oops!", "Event name must be at least 5 characters", "Go back");
                    ActivIndic.IsRunning = false;
                }
            }
            else
            {
                // Null editor text gets the same alert as a short title.
                await DisplayAlert("Oops!", "Event name must be at least 5 characters", "Go back");
                ActivIndic.IsRunning = false;
            }
        }

        /// <summary>
        /// Abandons the title edit: restores the last saved name from the view model, locks the
        /// editor and brings back the Change button.
        /// </summary>
        private void CancelTitle_clicked(object sender, EventArgs e)
        {
            PrivateEventTitleEditor.Text = _ownerdetailvm.name;
            PrivateEventTitleEditor.IsEnabled = false;
            btnChangeTitle.IsVisible = true;
            btnChangeTitle.IsEnabled = true;
            btnChangeTitle.BackgroundColor = Color.Transparent;
            FrameEditTitle.IsVisible = true;
            FrameEditTitle.IsEnabled = true;
            btnConfirmTitle.IsEnabled = false;
            btnConfirmTitle.IsVisible = false;
            FrameConfirmTitle.IsEnabled = false;
            FrameConfirmTitle.IsVisible = false;
            btnCancelTitle.IsEnabled = false;
            btnCancelTitle.IsVisible = false;
            FrameCancelTitle.IsEnabled = false;
            FrameCancelTitle.IsVisible = false;
        }

        /// <summary>
        /// Unlike the title, the description's buttons have no frames, so only the editor and its
        /// three buttons are toggled.
        /// </summary>
        private void ChangeDescrip_clicked(object sender, EventArgs e)
        {
            EventDescription.IsEnabled = true;
            btnChangeDescrip.IsVisible = false;
            btnChangeDescrip.IsEnabled = false;
            btnConfirmDescrip.IsEnabled = true;
            btnConfirmDescrip.IsVisible = true;
            btnConfirmDescrip.BackgroundColor = Color.Transparent;
            btnCancelDescrip.IsEnabled = true;
            btnCancelDescrip.IsVisible = true;
            btnCancelDescrip.BackgroundColor = Color.Transparent;

        }

        /// <summary>
        /// Saves the description after checking that it is non-null, at least 50 characters long
        /// and free of detected profanity. Every outcome except the profanity branch returns the
        /// controls to read-only mode with the pink Change button.
        /// </summary>
        private async void ConfirmDescrip_clicked(object sender, EventArgs e)
        {
            if (EventDescription.Text != null)
            {
                // A length above 49 means at least 50 characters: 50 passes, 49 fails.
                if (EventDescription.Text.Length > 49)
                {
                    IProfanityFilter pf = new ProfanityFilter.ProfanityFilter();
                    pf.AddProfanity("dick");
                    pf.AddProfanity("Dick");
                    pf.AddProfanity("shit");
                    pf.AddProfanity("Shit");
                    pf.AddProfanity("fuck");
                    pf.AddProfanity("Fuck");
                    IEnumerable<string> characterResult = pf.DetectAllProfanities(EventDescription.Text);
                    if (characterResult.Count() == 0)
                    {
                        ActivIndic.IsRunning = true;
                        // The name argument is the title editor's current text and the last
                        // argument is the new description; the other fields come from the view
                        // model.
                        bool success = await APIService.UpdateOwnerDetails(
                    new Guid(Preferences.Get("user_id", string.Empty)),
                    _ownerdetailvm.EventId,
                    PrivateEventTitleEditor.Text,
                    _ownerdetailvm.price,
                    _ownerdetailvm.type,
                    _ownerdetailvm.address,
                    _ownerdetailvm.city,
                    _ownerdetailvm.state,
                    _ownerdetailvm.time,
                    _ownerdetailvm.day,
                    _ownerdetailvm.picURL,
                    EventDescription.Text
                    );
                        if (success)
                        {
                            await DisplayAlert("Success!", "Description updated", "Continue");
                            ActivIndic.IsRunning = false;
                            // Saved after success, so CancelDescrip restores this text from now
                            // on.
                            _ownerdetailvm.description = EventDescription.Text;
                            btnChangeDescrip.IsVisible = true;
                            btnChangeDescrip.IsEnabled = true;
                            btnChangeDescrip.BackgroundColor = Xamarin.Forms.Color.FromHex("#FF416C");
                            btnConfirmDescrip.IsEnabled = false;
                            btnConfirmDescrip.IsVisible = false;
                            btnCancelDescrip.IsEnabled = false;
                            btnCancelDescrip.IsVisible = false;
                            EventDescription.IsEnabled = false;
                            // Sends only the id and the description, under a separate
                            // "EditOwnerEventDescription" message.
                            MessagingCenter.Send<Private_Event>(new Private_Event
                            {
                                id = eventId,
                                private_event_Description = EventDescription.Text
                            }, "EditOwnerEventDescription");
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
                        }
                        else
                        {
                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            ActivIndic.IsRunning = false;
                            // On a server failure the typed text stays in the editor. The saved
                            // description goes into the placeholder, which only shows while the
                            // text is empty.
                            EventDescription.Placeholder = _ownerdetailvm.description;
                            btnChangeDescrip.IsVisible = true;
                            btnChangeDescrip.IsEnabled = true;
                            btnChangeDescrip.BackgroundColor = Xamarin.Forms.Color.FromHex("#FF416C");
                            btnConfirmDescrip.IsEnabled = false;
                            btnConfirmDescrip.IsVisible = false;
                            btnCancelDescrip.IsEnabled = false;
                            btnCancelDescrip.IsVisible = false;
                            EventDescription.IsEnabled = false;
                        }
                    }
                    else
                    {
                        // As with the title, the text is censored in place and the editor stays
                        // editable so the user can rewrite the flagged words.
                        EventDescription.Text = pf.CensorString(EventDescription.Text);
                        await DisplayAlert("Oops!", "Please replace all censored terms in your event description", "Go back");
                    }
                }    
                else
                {
                    // Too short: editing is closed without resetting Text, so the rejected text
                    // stays visible but read-only.
                    await DisplayAlert("Oops!", "Event description must be at least 50 characters", "Go back");
                    EventDescription.Placeholder = _ownerdetailvm.description;
                    btnChangeDescrip.IsVisible = true;
                    btnChangeDescrip.IsEnabled = true;
                    btnChangeDescrip.BackgroundColor = Xamarin.Forms.Color.FromHex("#FF416C");
                    btnConfirmDescrip.IsEnabled = false;
                    btnConfirmDescrip.IsVisible = false;
                    btnCancelDescrip.IsEnabled = false;
                    btnCancelDescrip.IsVisible = false;
                    EventDescription.IsEnabled = false;
                }
            }
            else
            {
                // Null text gets the same alert and the same return to read-only mode as a short
                // description.
                await DisplayAlert("Oops!", "Event description must be at least 50 characters", "Go back");
                EventDescription.Placeholder = _ownerdetailvm.description;
                btnChangeDescrip.IsVisible = true;
                btnChangeDescrip.IsEnabled = true;
                btnChangeDescrip.BackgroundColor = Xamarin.Forms.Color.FromHex("#FF416C");
                btnConfirmDescrip.IsEnabled = false;
                btnConfirmDescrip.IsVisible = false;
                btnCancelDescrip.IsEnabled = false;
                btnCancelDescrip.IsVisible = false;
                EventDescription.IsEnabled = false;
            }
        }

        /// <summary>
        /// Restores the saved description text and leaves edit mode without contacting the server.
        /// </summary>
        private void CancelDescrip_clicked(object sender, EventArgs e)
        {
            EventDescription.Text = _ownerdetailvm.description;
            EventDescription.IsEnabled = false;
            btnChangeDescrip.IsVisible = true;
            btnChangeDescrip.IsEnabled = true;
            btnChangeDescrip.BackgroundColor = Xamarin.Forms.Color.FromHex("#FF416C");
            btnConfirmDescrip.IsEnabled = false;
            btnConfirmDescrip.IsVisible = false;
            btnCancelDescrip.IsEnabled = false;
            btnCancelDescrip.IsVisible = false;

        }
        /// <summary>
        /// Saves a new date from EventDay together with the time from EventTime. While doneLoading
        /// is false the handler does nothing, and it also sends nothing when the picked date
        /// matches the stored day.
        /// </summary>
        private async void ChangeDay_clicked(object sender, EventArgs e)
        {
            // A fixed en-US culture gives the same month/day order and AM/PM designator on every
            // device, both for comparing and for building strings.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            if (doneLoading & EventDay.Date.Date.ToString() != null)
            {
                // When both the stored day and the picker text contain a space, only the text
                // before the first space (the date part) is compared. Otherwise the else branch
                // compares the whole strings.
                if (_ownerdetailvm.day.Contains(" ") & EventDay.Date.Date.ToString(culture).Contains(" "))
                {
                    // Matching date parts mean no change, and the handler ends without a request
                    // or an alert.
                    if ((EventDay.Date.Date.ToString(culture)).Split(' ')[0] != (_ownerdetailvm.day).Split(' ')[0])
                    {
                        ActivIndic.IsRunning = true;
                        // Builds "MM/dd/yyyy hh:mm:ss tt": zero-padded month and day, a four-digit
                        // year, then the picker time. Worked time: a TimeSpan of 14:30:00 prints
                        // as "14:30:00", Convert.ToDateTime reads it as that time today, and the
                        // format gives "02:30:00 PM".
                        string event_Date = EventDay.Date.ToString("MM", culture) + "/" + EventDay.Date.ToString("dd", culture) + "/" + EventDay.Date.ToString("yyyy", culture) + " " + Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture);
                        // The same time text is sent on its own as the time field, so day and time
                        // always agree.
                        string time = Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture);
                        bool success = await APIService.UpdateOwnerDetails(
                            new Guid(Preferences.Get("user_id", string.Empty)),
                            _ownerdetailvm.EventId,
                            _ownerdetailvm.name,
                            _ownerdetailvm.price,
                            _ownerdetailvm.type,
                            _ownerdetailvm.address,
                            _ownerdetailvm.city,
                            _ownerdetailvm.state,
                            time,
                            event_Date,
                            _ownerdetailvm.picURL,
                            _ownerdetailvm.description);
                        if (success)
                        {
                            await DisplayAlert("Success!", "Date updated", "Continue");
                            ActivIndic.IsRunning = false;
                            // Day and time are both replaced only after success, and later
                            // comparisons use this stored text.
                            _ownerdetailvm.day = event_Date;
                            _ownerdetailvm.time = time;
                            // Publishes the new day and time with the rest of the summary under
                            // "EditOwnerEvent".
                            MessagingCenter.Send<Private_Event>(new Private_Event
                            {
                                id = _ownerdetailvm.eventId,
                                private_event_Name = _ownerdetailvm.name,
                                private_event_startprice = _ownerdetailvm.price,
                                private_event_Type = _ownerdetailvm.type,
                                private_event_City = _ownerdetailvm.city,
                                private_event_State = _ownerdetailvm.state,
                                private_event_Time = _ownerdetailvm.time,
                                private_event_Day = _ownerdetailvm.day,
                                private_event_picURL = _ownerdetailvm.picURL
                            }, "EditOwnerEvent");
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
                        }
                        else
                        {
                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            ActivIndic.IsRunning = false;
                        }
                    }
                }
                else
                {
                    // Fallback for when either string lacks a space: the full en-US date text is
                    // compared with the stored day, and any difference triggers the same update as
                    // above.
                    if (EventDay.Date.Date.ToString(culture) != _ownerdetailvm.day)
                    {
                        ActivIndic.IsRunning = true;
                        // This string is built exactly as in the branch above, so a format change
                        // must be made in both places to keep stored days consistent.
                        string event_Date = EventDay.Date.ToString("MM", culture) + "/" + EventDay.Date.ToString("dd", culture) + "/" + EventDay.Date.ToString("yyyy", culture) + " " + Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture);
                        string time = Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture);
                        bool success = await APIService.UpdateOwnerDetails(
                new Guid(Preferences.Get("user_id", string.Empty)),
                _ownerdetailvm.EventId,
                _ownerdetailvm.name,
                _ownerdetailvm.price,
                _ownerdetailvm.type,
                _ownerdetailvm.address,
                _ownerdetailvm.city,
                _ownerdetailvm.state,
                time,
                event_Date,
                _ownerdetailvm.picURL,
                _ownerdetailvm.description);
                        if (success)
                        {
                            await DisplayAlert("Success!", "Date updated", "Continue");
                            ActivIndic.IsRunning = false;
                            _ownerdetailvm.day = event_Date;
                            _ownerdetailvm.time = time;
                            // Publishes the updated day and time exactly as the first branch does.
                            MessagingCenter.Send<Private_Event>(new Private_Event
                            {
                                id = _ownerdetailvm.eventId,
                                private_event_Name = _ownerdetailvm.name,
                                private_event_startprice = _ownerdetailvm.price,
                                private_event_Type = _ownerdetailvm.type,
                                private_event_City = _ownerdetailvm.city,
                                private_event_State = _ownerdetailvm.state,
                                private_event_Time = _ownerdetailvm.time,
                                private_event_Day = _ownerdetailvm.day,
                                private_event_picURL = _ownerdetailvm.picURL
                            }, "EditOwnerEvent");
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
                        }
                        else
                        {
                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            ActivIndic.IsRunning = false;
                        }
                    }
                }
                
            }
        }
    }
}

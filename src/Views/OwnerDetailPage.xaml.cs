/*
 * Code-behind handlers that let the event owner edit one field at a time: the picture, price,
 * title, description or date of the event held in _ownerdetailvm. Every save path calls
 * APIService.UpdateOwnerDetails with the full set of current view-model fields and swaps in only
 * the edited value, so any field not yet written back to _ownerdetailvm is sent as its old value.
 * On success a handler copies the new value into _ownerdetailvm and broadcasts a Private_Event
 * through MessagingCenter so subscribers can refresh. On failure it reads the stored ResponseCode
 * setting to choose between a login popup and a generic alert. Change buttons enter edit mode by
 * showing Confirm and Cancel, and a successful Confirm or any Cancel swaps them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Xamarin.CommunityToolkit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Services;
using Plugin.Settings;
using FenleRen.Models;
using FenleRen.ViewModels;
using Xamarin.Essentials;
using System.Net;
using System.ComponentModel;
using ProfanityFilter.Interfaces;
using Plugin.Media;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace FenleRen.Views
{
    public partial class OwnerDetailPage : ContentPage
    {
        /// <summary>
        /// Uploads the picked photo, then saves the event with the returned blob URI as its
        /// picture. The upload is given the file extension of photo.Path, the event id and the
        /// current picURL. Any exception during the upload shows an alert, stops the spinner and
        /// returns before the API is called, so uri is read only after it has been assigned.
        /// </summary>
        private async void ConfirmPic_clicked(object sender, System.EventArgs e)
        {
            // The spinner covers both the upload and the save. Every exit path below stops it
            // except the login-popup path.
            ActivIndic.IsRunning = true;
            string uri;
            try {
                // GetExtension keeps the leading dot, so a path ending in 'img.jpg' yields '.jpg'.
                var mediaExtension = System.IO.Path.GetExtension(photo.Path);
                uri = await PrivateBlobStorageService.UploadPrivateBlob(photo.GetStream(), mediaExtension, _ownerdetailvm.EventId, _ownerdetailvm.PicURL);
            } catch {
                await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                ActivIndic.IsRunning = false;
                return;
            }
            // The user id is read from Preferences and parsed as a Guid, and the empty default
            // makes Guid.Parse throw if the key is absent. All other arguments come unchanged from
            // the view model, so only the picture URL differs from the stored event.
            if (await APIService.UpdateOwnerDetails(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.EventId, _ownerdetailvm.name, _ownerdetailvm.price, _ownerdetailvm.type, _ownerdetailvm.address, _ownerdetailvm.city, _ownerdetailvm.state, _ownerdetailvm.time, _ownerdetailvm.day, uri, _ownerdetailvm.description))
            {
                await DisplayAlert("Success!", "Picture updated", "Continue");
                ActivIndic.IsRunning = false;
                // The view model takes the new URL only after the server accepted the change, so a
                // failed save leaves picURL pointing at the previous image.
                _ownerdetailvm.picURL = uri;
                // The factory runs whenever the image source asks for a stream. Each time, it
                // downloads the bytes from uri synchronously with WebClient and wraps them in a
                // MemoryStream.
                _ownerdetailvm.EventPicSource = ImageSource.FromStream(() =>
                {
                    return new MemoryStream(new WebClient().DownloadData(uri));
                });
                // Leaves picture edit mode by showing Change and hiding Confirm and Cancel with
                // their frames. CancelPic_clicked applies the same set of toggles.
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
                // Broadcasts the summary fields under 'EditOwnerEvent' so Private_Event
                // subscribers can refresh their copy. Address and description are not part of this
                // payload.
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
                // Reached when the save failed and the ResponseCode setting equals 'Login again'.
                // A login popup is pushed in place of an error alert.
                PopUpPageLogin pop = new PopUpPageLogin();
                await Navigation.PushPopupAsync(pop);
            }
            else
            {
                // Any other failure keeps the previous picture in the view model and leaves the
                // Confirm and Cancel buttons visible.
                await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                ActivIndic.IsRunning = false;
            }
        }
    
        /// <summary>
        /// Discards the previewed photo by putting the view model's current EventPicSource back on
        /// EventPic, then restores the non-editing button layout. Nothing is uploaded or sent.
        /// </summary>
        private void CancelPic_clicked(object sender, System.EventArgs e)
        {
            EventPic.Source = _ownerdetailvm.EventPicSource;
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
        }

        /// <summary>
        /// Saves the price typed into EventPrice. A null Text does nothing at all, and an empty one
        /// shows an alert. Text that Int32.Parse rejects, such as '12.50' or '$5', is saved as 0
        /// without warning. A number above Int32.MaxValue also throws and becomes 0.
        /// </summary>
        private async void ChangePrice_clicked(object sender, System.EventArgs e)
        {
            if (EventPrice.Text != null)
            {
                if (EventPrice.Text.Length>0)
                {
                    ActivIndic.IsRunning = true;
                    int price = 0;
                    try
                    {
                        price = Int32.Parse(EventPrice.Text);
                    }
                    catch { price = 0; }
                    // The parsed local price is sent, and every other field comes from the view
                    // model.
                    if (await APIService.UpdateOwnerDetails(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.EventId, _ownerdetailvm.name, price, _ownerdetailvm.type, _ownerdetailvm.address, _ownerdetailvm.city, _ownerdetailvm.state, _ownerdetailvm.time, _ownerdetailvm.day, _ownerdetailvm.picURL, _ownerdetailvm.description))
                    {
                        await DisplayAlert("Success!", "Price updated", "Continue");
                        ActivIndic.IsRunning = false;
                        try
                        {
                            // The text is parsed a second time instead of reusing price. Both
                            // parses fall back to 0 the same way, so the view model gets the value
                            // that was sent unless EventPrice.Text changed while the save and the
                            // alert were awaited.
                            _ownerdetailvm.price = Int32.Parse(EventPrice.Text);
                        }
                        catch { _ownerdetailvm.price = 0; }
                        // Notifies subscribers of the new start price under the same
                        // 'EditOwnerEvent' message used by the other summary edits.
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
                        // The session-expired case pushes the login popup and leaves the spinner
                        // running.
                        PopUpPageLogin pop = new PopUpPageLogin();
                        await Navigation.PushPopupAsync(pop);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                        ActivIndic.IsRunning = false;
                    }
                    
                }
                else { await DisplayAlert("Oops!", "Please enter a price or $0", "Go back"); ActivIndic.IsRunning = false; }
                
            }
        }

        #region Change Title

        /// <summary>
        /// Enters title edit mode. It enables the editor, hides the Change button and its frame,
        /// and shows Confirm and Cancel with their frames. Their backgrounds are set to transparent
        /// each time they are shown.
        /// </summary>
        private void ChangeTitle_clicked(object sender, System.EventArgs e)
        {
            PrivateEventTitleEditor.IsEnabled = true;
            btnChangeTitle.IsVisible = false;
            btnChangeTitle.IsEnabled = false;
            FrameEditTitle.IsVisible = false;
            FrameEditTitle.IsEnabled = false;

            FrameConfirmTitle.IsVisible = true;
            FrameConfirmTitle.IsEnabled = true;
            FrameCancelTitle.IsVisible = true;
            FrameCancelTitle.IsEnabled = true;

            btnConfirmTitle.IsEnabled = true;
            btnConfirmTitle.IsVisible = true;
            btnConfirmTitle.BackgroundColor = Color.Transparent;
            btnCancelTitle.IsEnabled = true;
            btnCancelTitle.IsVisible = true;
            btnCancelTitle.BackgroundColor = Color.Transparent;

        }

        /// <summary>
        /// Validates and saves the edited title. Text must be non-null, longer than 4 characters
        /// and not equal to the literal 'Event Name'. For example, 'Party' (5) passes and 'Fest'
        /// (4) fails. The text must then contain no entry from a small profanity list, and only
        /// after that is the API called with the editor text as the new name.
        /// </summary>
        private async void ConfirmTitle_clicked(object sender, System.EventArgs e)
        {

            if (PrivateEventTitleEditor.Text != null)
            {
                // & is the non-short-circuiting AND, so both sides are evaluated. That is harmless
                // here because Text was checked for null just above.
                if (PrivateEventTitleEditor.Text.Length > 4 & PrivateEventTitleEditor.Text != "Event Name")
                {
                    // A new filter is built on each click, and lower-case and capitalised forms
                    // are added as separate entries.
                    IProfanityFilter filter = new ProfanityFilter.ProfanityFilter();
                    filter.AddProfanity("dick");
                    filter.AddProfanity("Dick");
                    filter.AddProfanity("shit");
                    filter.AddProfanity("Shit");
                    filter.AddProfanity("fuck");
                    filter.AddProfanity("Fuck");
                    var profaneWords = filter.DetectAllProfanities(PrivateEventTitleEditor.Text);

                    // An empty detection result is the only way to reach the save.
                    if (profaneWords.Count() == 0)
                    {
                        ActivIndic.IsRunning = true;
                        if (await APIService.UpdateOwnerDetails(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.EventId, PrivateEventTitleEditor.Text, _ownerdetailvm.price, _ownerdetailvm.type, _ownerdetailvm.address, _ownerdetailvm.city, _ownerdetailvm.state, _ownerdetailvm.time, _ownerdetailvm.day, _ownerdetailvm.picURL, _ownerdetailvm.description))
                        {
                            await DisplayAlert("Success!", "Title updated", "Continue");
                            ActivIndic.IsRunning = false;
                            // The name is written to the view model only after success, so Cancel
                            // after a failed save restores the previous title.
                            _ownerdetailvm.name = PrivateEventTitleEditor.Text;
                            btnChangeTitle.IsVisible = true;
                            btnChangeTitle.IsEnabled = true;
                            btnChangeTitle.BackgroundColor = Color.Transparent;
                            FrameEditTitle.IsVisible = true;
                            FrameEditTitle.IsEnabled = true;

                            FrameConfirmTitle.IsVisible = false;
                            FrameConfirmTitle.IsEnabled = false;
                            FrameCancelTitle.IsVisible = false;
                            FrameCancelTitle.IsEnabled = false;
                            btnConfirmTitle.IsEnabled = false;
                            btnConfirmTitle.IsVisible = false;
                            btnCancelTitle.IsEnabled = false;
                            btnCancelTitle.IsVisible = false;
                            // Broadcasts the updated summary, including the new name, under
                            // 'EditOwnerEvent'.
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
                            // On this path and the generic failure below, the editor stays enabled
                            // and Confirm and Cancel remain visible, so the user can retry or
                            // cancel.
                            PopUpPageLogin pop = new PopUpPageLogin();
                            await Navigation.PushPopupAsync(pop);
                        }
                        else
                        {
                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            ActivIndic.IsRunning = false;
                        }
                    }
                    else
                    {
                        // Replaces the detected words in the editor with the filter's censored
                        // form and keeps edit mode open. The user has to rewrite those words
                        // before confirming again.
                        PrivateEventTitleEditor.Text = filter.CensorString(PrivateEventTitleEditor.Text);
                        await DisplayAlert("Oops!", "Please replace all censored terms in your event title", "Go back");
                    }
                }
                else { await DisplayAlert("Oops!", "Event name must be at least 5 characters", "Go back"); ActivIndic.IsRunning = false; }
            }
            else { await DisplayAlert("Oops!", "Event name must be at least 5 characters", "Go back"); ActivIndic.IsRunning = false; }
        }

        /// <summary>
        /// Reverts the editor to the last saved name from the view model, disables it and restores
        /// the non-editing layout.
        /// </summary>
        private void CancelTitle_clicked(object sender, System.EventArgs e)
        {
            PrivateEventTitleEditor.Text = _ownerdetailvm.name;
            PrivateEventTitleEditor.IsEnabled = false;
            btnChangeTitle.IsVisible = true;
            btnChangeTitle.IsEnabled = true;
            btnChangeTitle.BackgroundColor = Color.Transparent;
            FrameEditTitle.IsVisible = true;
            FrameEditTitle.IsEnabled = true;

            FrameConfirmTitle.IsVisible = false;
            FrameConfirmTitle.IsEnabled = false;
            FrameCancelTitle.IsVisible = false;
            FrameCancelTitle.IsEnabled = false;
            btnConfirmTitle.IsEnabled = false;
            btnConfirmTitle.IsVisible = false;
            btnCancelTitle.IsEnabled = false;
            btnCancelTitle.IsVisible = false;
        }

        #endregion

        #region Change Description

        /// <summary>
        /// Enters description edit mode. Unlike the title section, only buttons are toggled here,
        /// with no surrounding frames.
        /// </summary>
        private void ChangeDescrip_clicked(object sender, System.EventArgs e)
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
        /// Saves the description after the same profanity check used for titles, requiring more
        /// than 49 characters (at least 50). Success, generic failure and too-short or null text
        /// all return to view mode. The 'Login again' path and the censored path leave the editor
        /// open.
        /// </summary>
        private async void ConfirmDescrip_clicked(object sender, System.EventArgs e)
        {
            if (EventDescription.Text != null)
            {
                if (EventDescription.Text.Length>49)
                {
                    IProfanityFilter filter = new ProfanityFilter.ProfanityFilter();
                    filter.AddProfanity("dick");
                    filter.AddProfanity("Dick");
                    filter.AddProfanity("shit");
                    filter.AddProfanity("Shit");
                    filter.AddProfanity("fuck");
                    filter.AddProfanity("Fuck");
                    // The same six entries as the title filter are registered, and the whole
                    // description is scanned.
                    var profaneWords = filter.DetectAllProfanities(EventDescription.Text);

                    if (profaneWords.Count() == 0)
                    {
                        ActivIndic.IsRunning = true;
                        if (await APIService.UpdateOwnerDetails(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.EventId, _ownerdetailvm.name, _ownerdetailvm.price, _ownerdetailvm.type, _ownerdetailvm.address, _ownerdetailvm.city, _ownerdetailvm.state, _ownerdetailvm.time, _ownerdetailvm.day, _ownerdetailvm.picURL, EventDescription.Text))
                        {
                            await DisplayAlert("Success!", "Description updated", "Continue");
                            ActivIndic.IsRunning = false;
                            // The description is stored in the view model only after the server
                            // accepted it.
                            _ownerdetailvm.description = EventDescription.Text;
                            btnChangeDescrip.IsVisible = true;
                            btnChangeDescrip.IsEnabled = true;
                            // Every branch that leaves edit mode gives the Change button this same
                            // hex background colour.
                            btnChangeDescrip.BackgroundColor = Color.FromHex("#FF416C");
                            btnConfirmDescrip.IsEnabled = false;
                            btnConfirmDescrip.IsVisible = false;
                            btnCancelDescrip.IsEnabled = false;
                            btnCancelDescrip.IsVisible = false;
                            EventDescription.IsEnabled = false;
                            // Only id and the new description are sent, under a separate
                            // 'EditOwnerEventDescription' message, because the 'EditOwnerEvent'
                            // payload carries no description.
                            MessagingCenter.Send<Private_Event>(new Private_Event
                            {
                                id = eventId,
                                private_event_Description = EventDescription.Text
                            }, "EditOwnerEventDescription");
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            // The spinner is already running here. The login popup is pushed and
                            // edit mode stays open.
                            ActivIndic.IsRunning = true;
                            PopUpPageLogin pop = new PopUpPageLogin();
                            await Navigation.PushPopupAsync(pop);
                        }
                        else
                        {
                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            ActivIndic.IsRunning = false;
                            // On failure the saved description is copied into Placeholder, while
                            // Text keeps what the user typed. The editor is then disabled.
                            EventDescription.Placeholder = _ownerdetailvm.description;
                            btnChangeDescrip.IsVisible = true;
                            btnChangeDescrip.IsEnabled = true;
                            btnChangeDescrip.BackgroundColor = Color.FromHex("#FF416C");
                            btnConfirmDescrip.IsEnabled = false;
                            btnConfirmDescrip.IsVisible = false;
                            btnCancelDescrip.IsEnabled = false;
                            btnCancelDescrip.IsVisible = false;
                            EventDescription.IsEnabled = false;
                        }
                    }
                    else
                    {
                        // Censors the matches in place and keeps edit mode open for the user to
                        // reword them.
                        EventDescription.Text = filter.CensorString(EventDescription.Text);
                        await DisplayAlert("Oops!", "Please replace all censored terms in your event description", "Go back");
                    }
                    
                }
                else
                {
                    // Leaves edit mode without saving. As in the failure branch, Placeholder shows
                    // the saved description and the typed text stays in Text.
                    await DisplayAlert("Oops!", "Event description must be at least 50 characters", "Go back"); 
                    EventDescription.Placeholder = _ownerdetailvm.description;
                    btnChangeDescrip.IsVisible = true;
                    btnChangeDescrip.IsEnabled = true;
                    btnChangeDescrip.BackgroundColor = Color.FromHex("#FF416C");
                    btnConfirmDescrip.IsEnabled = false;
                    btnConfirmDescrip.IsVisible = false;
                    btnCancelDescrip.IsEnabled = false;
                    btnCancelDescrip.IsVisible = false;
                    EventDescription.IsEnabled = false;
                }
            }
            else { await DisplayAlert("Oops!", "Event description must be at least 50 characters", "Go back");
                // Null text is treated as too short and handled exactly like the under-50 branch.
                EventDescription.Placeholder = _ownerdetailvm.description;
                btnChangeDescrip.IsVisible = true;
                btnChangeDescrip.IsEnabled = true;
                btnChangeDescrip.BackgroundColor = Color.FromHex("#FF416C");
                btnConfirmDescrip.IsEnabled = false;
                btnConfirmDescrip.IsVisible = false;
                btnCancelDescrip.IsEnabled = false;
                btnCancelDescrip.IsVisible = false;
                EventDescription.IsEnabled = false;
            }
        }

        /// <summary>
        /// Unlike the other exits from edit mode, Cancel puts the saved description back into Text,
        /// not just into Placeholder.
        /// </summary>
        private void CancelDescrip_clicked(object sender, System.EventArgs e)
        {
            EventDescription.Text = _ownerdetailvm.description;
            EventDescription.IsEnabled = false;
            btnChangeDescrip.IsVisible = true;
            btnChangeDescrip.IsEnabled = true;
            btnChangeDescrip.BackgroundColor = Color.FromHex("#FF416C");
            btnConfirmDescrip.IsEnabled = false;
            btnConfirmDescrip.IsVisible = false;
            btnCancelDescrip.IsEnabled = false;
            btnCancelDescrip.IsVisible = false;
        }

        #endregion

        #region Change Timestamp

        /// <summary>
        /// Saves a new event day chosen in EventDay, combined with the time currently set in
        /// EventTime. Nothing happens while doneLoading is not true.
        /// </summary>
        private async void ChangeDay_clicked(object sender, System.EventArgs e)
        {
            // A fixed en-US culture makes DateTime.ToString produce a month/day/year date followed
            // by an AM/PM time. That is the form compared with and stored in _ownerdetailvm.day.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            if (doneLoading == true)
            {
                if (EventDay.Date.Date.ToString() != null)
                {

                    // When both the stored day and the picker's string contain a space, only the
                    // part before the first space (the date) is compared, so picking an unchanged
                    // date sends nothing. If either string lacks a space, the else-if branch
                    // compares the whole strings instead.
                    if (_ownerdetailvm.day.Contains(" ") && EventDay.Date.Date.ToString(culture).Contains(" "))
                    {
                        if (EventDay.Date.Date.ToString(culture).Split(' ')[0] != _ownerdetailvm.day.Split(' ')[0])
                        {
                            ActivIndic.IsRunning = true;
                            // event_Date is built as zero-padded 'MM/dd/yyyy hh:mm:ss tt'.
                            // EventTime.Time is a TimeSpan whose ToString gives a value such as
                            // '14:30:00'. Convert.ToDateTime reads that as today at 14:30, and the
                            // format then yields '02:30:00 PM', which is appended after a space.
                            string event_Date = EventDay.Date.ToString("MM", culture) + "/" + EventDay.Date.ToString("dd", culture) + "/" + EventDay.Date.ToString("yyyy", culture) + " " + Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture);
                            // The same formatted time is also sent on its own as the time
                            // argument.
                            string time = Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture);
                            // Both the new time and the combined date-and-time string replace the
                            // stored values in this call. Name, price, place and picture are
                            // passed unchanged.
                            if (await APIService.UpdateOwnerDetails(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.EventId, _ownerdetailvm.name, _ownerdetailvm.price, _ownerdetailvm.type, _ownerdetailvm.address, _ownerdetailvm.city, _ownerdetailvm.state, time, event_Date, _ownerdetailvm.picURL, _ownerdetailvm.description))
                            {
                                await DisplayAlert("Success!", "Date updated", "Continue");
                                ActivIndic.IsRunning = false;
                                // Both day and time are written back, so day now holds the
                                // combined string built above, including its time part.
                                _ownerdetailvm.day = event_Date;
                                _ownerdetailvm.time = time;
                                // Broadcasts the new day and time under 'EditOwnerEvent' with the
                                // rest of the summary fields.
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
                                // The session-expired case pushes the login popup without stopping
                                // the spinner.
                                PopUpPageLogin pop = new PopUpPageLogin();
                                await Navigation.PushPopupAsync(pop);
                            }
                            else
                            {
                                // On other failures the view model keeps its old day and time,
                                // while the picker still shows the new date.
                                await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                                ActivIndic.IsRunning = false;
                            }
                        }
                    }
                    else if (EventDay.Date.Date.ToString(culture) != _ownerdetailvm.day)
                    {
                        // Runs the same save sequence as the branch above. It is used when the
                        // split comparison could not be made and the full strings differ.
                        ActivIndic.IsRunning = true;
                        string event_Date = EventDay.Date.ToString("MM", culture) + "/" + EventDay.Date.ToString("dd", culture) + "/" + EventDay.Date.ToString("yyyy", culture) + " " + Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture);
                        // Same 12-hour formatting of EventTime as in the first branch.
                        string time = Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture);
                        if (await APIService.UpdateOwnerDetails(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.EventId, _ownerdetailvm.name, _ownerdetailvm.price, _ownerdetailvm.type, _ownerdetailvm.address, _ownerdetailvm.city, _ownerdetailvm.state, time, event_Date, _ownerdetailvm.picURL, _ownerdetailvm.description))
                        {
                            await DisplayAlert("Success!", "Date updated", "Continue");
                            ActivIndic.IsRunning = false;
                            // The view model takes the combined date-and-time string and the
                            // separate time only after the save succeeded.
                            _ownerdetailvm.day = event_Date;
                            _ownerdetailvm.time = time;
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
                            // The session-expired case pushes the login popup.
                            PopUpPageLogin pop = new PopUpPageLogin();
                            await Navigation.PushPopupAsync(pop);
                        }
                        else
                        {
                            // Any other failure shows the generic alert and stops the spinner.
                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            ActivIndic.IsRunning = false;
                        }
                    }
                }

            }
        }

        #endregion
    }
}

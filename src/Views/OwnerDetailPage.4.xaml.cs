/*
 * Handles edits and group matching for an event owner's detail page. The time and address edits
 * resend the whole event record through APIService.UpdateOwnerDetails, built from _ownerdetailvm
 * with only the edited fields replaced. After the server accepts, they copy the new values back
 * into the view model and broadcast them with MessagingCenter. The address edit takes two steps:
 * ChangeAddress_clicked opens a search popup, and when that popup disappears, UpdateAddress reads
 * the updateaddress field. MatchClicked checks the event day and the interested people, asks the
 * server to match, then either resets its controls or navigates to the new group.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class OwnerDetailPage : ContentPage
    {
        /// <summary>
        /// Saves a new event time when the time picker loses focus, but only after the page has
        /// finished loading (doneLoading) and only if the formatted time differs from the stored
        /// one, so refocusing without a change sends nothing. Times are formatted in en-US as
        /// hh:mm:ss tt, so 14:30 becomes "02:30:00 PM".
        /// </summary>
        private async void ChangeTime_clicked(object sender, FocusEventArgs e)
        {
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            if (doneLoading & EventTime.Time.ToString() != null & Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture) != _ownerdetailvm.time)
            {
                ActivIndic.IsRunning = true;
                // The day string joins the picker date as MM/dd/yyyy with the same formatted time,
                // giving the "MM/dd/yyyy hh:mm:ss tt" layout that MatchClicked parses from the
                // view model's Day.
                string event_Date = EventDay.Date.ToString("MM", culture) + "/" + EventDay.Date.ToString("dd", culture) + "/" + EventDay.Date.ToString("yyyy", culture) + " " + Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture);
                string time = Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", culture);
                // Every other field is resent unchanged from the view model, and the view model
                // itself changes only after the server reports success, so a failed call keeps the
                // old time.
                if (await APIService.UpdateOwnerDetails(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.EventId, _ownerdetailvm.name, _ownerdetailvm.price, _ownerdetailvm.type, _ownerdetailvm.address, _ownerdetailvm.city, _ownerdetailvm.state, time, event_Date, _ownerdetailvm.picURL, _ownerdetailvm.description))
                {
                    await DisplayAlert("Success!", "Time updated", "Continue");
                    _ownerdetailvm.time = time;
                    _ownerdetailvm.day = event_Date;
                    ActivIndic.IsRunning = false;
                    // The broadcast carries the whole refreshed event under "EditOwnerEvent", not
                    // just the new time.
                    MessagingCenter.Send<Private_Event>(new Private_Event { id = _ownerdetailvm.eventId, private_event_Name = _ownerdetailvm.name, private_event_startprice = _ownerdetailvm.price, private_event_Type = _ownerdetailvm.type, private_event_City = _ownerdetailvm.city, private_event_State = _ownerdetailvm.state, private_event_Time = _ownerdetailvm.time, private_event_Day = _ownerdetailvm.day, private_event_picURL = _ownerdetailvm.picURL }, "EditOwnerEvent");
                }
                else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    // A failed update with this stored response code means the session must be
                    // renewed, so the login popup replaces the error alert.
                    await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                }
                else
                {
                    await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    ActivIndic.IsRunning = false;
                }
            }
        }

        /// <summary>
        /// The safety warning is awaited first, so the search popup opens only after the user
        /// dismisses it.
        /// </summary>
        private async void ChangeAddress_clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Warning", "For your safety, do not share your private address on this app and with other users", "Go back");
            var popuppage = new PopUpPageAddressSearch();
            // Hooking Disappearing applies the address however the popup closes; UpdateAddress
            // does nothing unless updateaddress holds a non-empty value by then.
            popuppage.Disappearing += (sender2, e2) =>
            {
                this.UpdateAddress();
            };
            await Navigation.PushPopupAsync(popuppage, true);
        }

        /// <summary>
        /// Splits the chosen address on commas: the last part is dropped, the two before it become
        /// state and city, and all earlier parts are joined with spaces as the street. For example
        /// "12 Main St, Springfield, IL, USA" gives street "12 Main St", city "Springfield" and
        /// state "IL".
        /// </summary>
        private async void UpdateAddress()
        {
            if (updateaddress != null & updateaddress != String.Empty)
            {
                ActivIndic.IsRunning = true;
                string[] addressarr = updateaddress.Split(',');
                string[] strlist = addressarr.Take(addressarr.Length - 3).ToArray();
                var city = addressarr[addressarr.Length - 3].Trim();
                var state = addressarr[addressarr.Length - 2].Trim();

                // With exactly three comma parts the street list is empty, so the method returns
                // without calling the server.
                if (strlist != null && city != null && state != null && strlist.Count() > 0)
                {
                    var address = String.Join(" ", strlist);
                    // The labels show the new address before the server has answered.
                    this.EventAddress.Text = address;
                    this.EventCityState.Text = city + ", " + state;
                    if (address != null)
                    {
                        // Time and day are resent unchanged; only address, city and state differ
                        // from the stored event.
                        if (await APIService.UpdateOwnerDetails(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.EventId, _ownerdetailvm.name, _ownerdetailvm.price, _ownerdetailvm.type, address, city, state, _ownerdetailvm.time, _ownerdetailvm.day, _ownerdetailvm.picURL, _ownerdetailvm.description))
                        {
                            await DisplayAlert("Success!", "Address updated", "Continue");
                            ActivIndic.IsRunning = false;
                            _ownerdetailvm.address = address;
                            _ownerdetailvm.city = city;
                            _ownerdetailvm.state = state;
                            // Clearing updateaddress after each outcome stops a later popup close
                            // without a new pick from resending the same address.
                            updateaddress = string.Empty;
                            // Unlike the time edit, this broadcast carries only the id and the
                            // three address fields, under its own "EditOwnerEventAddress" message.
                            MessagingCenter.Send<Private_Event>(new Private_Event { id = this.eventId, private_event_StreetAddress = address, private_event_City = city, private_event_State = state }, "EditOwnerEventAddress");
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                            updateaddress = string.Empty;
                        }
                        else
                        {
                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                            updateaddress = string.Empty;
                            ActivIndic.IsRunning = false;
                        }
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Please select a valid address", "Go back");
                        updateaddress = string.Empty;
                        ActivIndic.IsRunning = false;
                    }
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Creates a group from the users interested in this event. The whole page content is
        /// disabled first and re-enabled in each outcome, so the button can't be pressed again
        /// while the requests run.
        /// </summary>
        public async void MatchClicked(object s, EventArgs e)
        {
            this.Content.IsEnabled = false;
            Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            // Formatting the current time and parsing it back in the same format drops sub-second
            // precision, so both sides of the comparison have the same resolution as the stored
            // day.
            string ds = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt", culture);
            // Copying the event id into the page field matters because the member and friend
            // lookups after a match use this.eventId.
            this.eventId = _ownerdetailvm.eventId;
            // An event whose day equals the current second still counts as upcoming; only a
            // strictly earlier day is refused.
            if (DateTime.ParseExact(_ownerdetailvm.Day, "MM/dd/yyyy hh:mm:ss tt", culture, System.Globalization.DateTimeStyles.None) >=
                  DateTime.ParseExact(ds, "MM/dd/yyyy hh:mm:ss tt", culture, System.Globalization.DateTimeStyles.None))
            {
                if (Enumerable.Count(_ownerdetailvm.interested_people) > 0)
                {
                    // A true result is treated as a full group, and the matching request is
                    // skipped.
                    if (await APIService.CheckIsMatchedPrivateInterest(userId, _ownerdetailvm.eventId) == false)
                    {
                        MatchBtn.IsEnabled = false;
                        MatchBtn.IsVisible = false;
                        MatchActivIndic.IsVisible = true;
                        MatchActivIndic.IsRunning = true;
                        ProgressBarMatching.IsVisible = true;
                        ProgressBarMatching.IsEnabled = true;
                        MatchText.Text = "Hang tight! Creating Group...";
                        // The progress bar moves in stages: 0.5 before matching, 0.75 after a
                        // match while group info loads, and 1 when any branch ends.
                        await ProgressBarMatching.ProgressTo(0.5, 500, Easing.Linear);
                        // The matching attempt is recorded before the matcher runs, so it is
                        // logged even when no match is found.
                        await APIService.UpdateMatchingAttemptDateOwner(userId, _ownerdetailvm.eventId);
                        bool testuserset = await APIService.CheckTestUser(userId.ToString());
                        var matchres = await APIService.PrivateMatching(userId, _ownerdetailvm.eventId, testuserset);

                        // These three server messages all mean nobody new can be matched, so the
                        // controls are simply reset for another try.
                        if (matchres.message == "no match found" | matchres.message == "No new interest" | matchres.message == "No interest")
                        {
                            this.Content.IsEnabled = true;
                            await DisplayAlert("Oops!", "No match found yet. Other users might signal their interest to your event later", "Continue");
                            await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                            ProgressBarMatching.IsEnabled = false;
                            ProgressBarMatching.IsVisible = false;
                            MatchBtn.IsEnabled = true;
                            MatchBtn.IsVisible = true;
                            MatchActivIndic.IsVisible = false;
                            MatchActivIndic.IsRunning = false;
                            MatchText.Text = "Create Group with Interested Users";
                        }
                        else if (matchres.message == "matched")
                        {
                            this.Content.IsEnabled = true;
                            await DisplayAlert("Yay!", "Group created! Please follow our rules of behavior", "Continue");
                            await ProgressBarMatching.ProgressTo(0.75, 500, Easing.Linear);
                            MatchText.Text = "Getting group info...";
                            var newgroup = matchres;
                            var groupmembers = await APIService.GetPrivateGroupMembers(userId, eventId, newgroup.groupId);
                            var groupfriends = await APIService.GetPrivateGroupFriends(userId, eventId, newgroup.groupId);

                            int groupsize = 0;
                            if (groupmembers != null & groupfriends != null)
                            {
                                // Group size counts members plus the owner's friends, so 3 members
                                // and 2 friends give 5; a null result adds nothing, and if both
                                // are null the size stays 0.
                                groupsize = Enumerable.Count(groupmembers.groupmembers) + Enumerable.Count(groupfriends.ownerFriendsInfo);
                            }
                            else if (groupmembers == null & groupfriends != null)
                            {
                                groupsize = Enumerable.Count(groupfriends.ownerFriendsInfo);
                            }
                            else if (groupmembers != null & groupfriends == null)
                            {
                                groupsize = Enumerable.Count(groupmembers.groupmembers);
                            }

                            // Navigation happens only when at least one member came back;
                            // otherwise the group is treated as failed and the controls are reset.
                            if (groupmembers != null && Enumerable.Count(groupmembers.groupmembers) > 0)
                            {
                                await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                                ProgressBarMatching.IsEnabled = false;
                                ProgressBarMatching.IsVisible = false;
                                MatchBtn.IsEnabled = true;
                                MatchBtn.IsVisible = true;
                                MatchActivIndic.IsVisible = false;
                                MatchActivIndic.IsRunning = false;
                                MatchText.Text = "Create Group with Interested Users";
                                MessagingCenter.Send<Private_Event>(new Private_Event { id = _ownerdetailvm.eventId }, "MatchedEvent");
                                // The detail page is popped before routing, so the group tab
                                // replaces it rather than stacking over it. The query passes the
                                // group id, the computed size, the matching status, the event id
                                // and the owner friend group id.
                                await Navigation.PopAsync();
                                await Shell.Current.GoToAsync($"OwnerGroupsDetailTab?groupId={newgroup.groupId.ToString()}&groupSize={groupsize.ToString()}&groupStatus={newgroup.MatchingStatus.ToString()}&eventId={eventId.ToString()}&ownerFriendGroupId={_ownerdetailvm.OwnerFriendGroupId}");
                            }
                            else
                            {
                                this.Content.IsEnabled = true;
                                await DisplayAlert("Oops!", "Something went wrong", "Go back");
                                await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                                ProgressBarMatching.IsEnabled = false;
                                ProgressBarMatching.IsVisible = false;
                                MatchBtn.IsEnabled = true;
                                MatchBtn.IsVisible = true;
                                MatchActivIndic.IsVisible = false;
                                MatchActivIndic.IsRunning = false;
                                MatchText.Text = "Create Group with Interested Users";
                            }
                        }
                        else if (matchres.message == "Group already full")
                        {
                            // A full group hides the button and its label for the rest of the
                            // page's life, whereas the other outcomes restore them.
                            this.Content.IsEnabled = true;
                            await DisplayAlert("Oops!", "Your group is already full. Change your preferences to keep adding guests", "Continue");
                            await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                            ProgressBarMatching.IsEnabled = false;
                            ProgressBarMatching.IsVisible = false;
                            MatchBtn.IsEnabled = false;
                            MatchBtn.IsVisible = false;
                            MatchActivIndic.IsVisible = false;
                            MatchActivIndic.IsRunning = false;
                            MatchText.IsVisible = false;
                            MatchText.IsEnabled = false;
                        }
                        else
                        {
                            this.Content.IsEnabled = true;
                            await DisplayAlert("Oops!", "Something went wrong", "Go back");
                            await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                            ProgressBarMatching.IsEnabled = false;
                            ProgressBarMatching.IsVisible = false;
                            MatchBtn.IsEnabled = true;
                            MatchBtn.IsVisible = true;
                            MatchActivIndic.IsVisible = false;
                            MatchActivIndic.IsRunning = false;
                            MatchText.Text = "Create Group with Interested Users";
                        }
                    }
                    else
                    {
                        this.Content.IsEnabled = true;
                        await DisplayAlert("Oops!", "Your group is already full. You can change your group size preferences", "Go back");
                    }
                }
                else
                {
                    this.Content.IsEnabled = true;
                    await DisplayAlert("Oops!", "No one signaled their interest yet", "Go back");
                }
            }
            else
            {
                this.Content.IsEnabled = true;
                await DisplayAlert("Oops!", "This event has already passed. Please change the event day to a later date to keep matching", "Go back");
            }
        }
    }
}

/*
 * Lets an event owner change an event's time and address. Each change goes through
 * APIService.UpdateOwnerDetails, with every other field copied unchanged from _ownerdetailvm. Both
 * paths follow the same order: start the activity indicator, call the server, and only on success
 * copy the new values into _ownerdetailvm and broadcast a Private_Event through MessagingCenter. A
 * failed call opens a login popup when the ResponseCode setting reads "Login again", and otherwise
 * shows a generic error. The address path starts when the search popup closes and reads its input
 * from updateaddress.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class OwnerDetailPagePostMatch : ContentPage
    {
        /// <summary>
        /// Nothing is sent until doneLoading is true and the picked time differs from
        /// _ownerdetailvm.time once formatted the same way, so picking the stored time again makes
        /// no server call.
        /// </summary>
        private async void ChangeTime_clicked(object sender, EventArgs e)
        {
            var enUSCulture = new CultureInfo("en-US");
            if (doneLoading & EventTime.Time.ToString() != null & Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", enUSCulture) != _ownerdetailvm.time)
            {
                ActivIndic.IsRunning = true;
                // Formats the date and time as "MM/dd/yyyy hh:mm:ss tt" with en-US so the text
                // does not follow the device culture; a picked 14:30 gives a time part of
                // "02:30:00 PM".
                string event_Date = EventDay.Date.ToString("MM", enUSCulture) + "/" + EventDay.Date.ToString("dd", enUSCulture) + "/" + EventDay.Date.ToString("yyyy", enUSCulture) + " " + Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", enUSCulture);
                string time = Convert.ToDateTime(EventTime.Time.ToString()).ToString("hh:mm:ss tt", enUSCulture);
                //UPDATE API
                if (await APIService.UpdateOwnerDetails(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.EventId, _ownerdetailvm.name, _ownerdetailvm.price, _ownerdetailvm.type, _ownerdetailvm.address, _ownerdetailvm.city, _ownerdetailvm.state, time, event_Date, _ownerdetailvm.picURL, _ownerdetailvm.description))
                {
                    await DisplayAlert("Success!", "Time updated", "Continue");
                    // The new values are copied only after the server accepts them, so a failed
                    // save leaves the old time as the baseline for the next comparison.
                    _ownerdetailvm.time = time;
                    _ownerdetailvm.day = event_Date;
                    ActivIndic.IsRunning = false;
                    // Broadcasts the whole event, with its new time and day, under
                    // "EditOwnerEvent" so subscribers can refresh their copy.
                    MessagingCenter.Send(new Models.Private_Event() { id = _ownerdetailvm.eventId, private_event_Name = _ownerdetailvm.name, private_event_startprice = _ownerdetailvm.price, private_event_Type = _ownerdetailvm.type, private_event_City = _ownerdetailvm.city, private_event_State = _ownerdetailvm.state, private_event_Time = _ownerdetailvm.time, private_event_Day = _ownerdetailvm.day, private_event_picURL = _ownerdetailvm.picURL }, "EditOwnerEvent");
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

        private async void ChangeAddress_clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Warning", "For your safety, do not share your private address on this app and with other users","Go back");
            PopUpPageAddressSearch popUpPageAddressSearch = new PopUpPageAddressSearch();
            // Hooking Disappearing runs UpdateAddress whenever the popup closes, whether or not an
            // address was chosen; an empty updateaddress then makes it do nothing.
            popUpPageAddressSearch.Disappearing += (sender2, e2) =>
            {
                UpdateAddress();
            };
            await Navigation.PushPopupAsync(popUpPageAddressSearch);
        }
        private async void UpdateAddress()
        {
            if (updateaddress != null && updateaddress != string.Empty)
            {
                ActivIndic.IsRunning = true;
                // Splits on commas and treats the last three parts as city, state and country: "12
                // Main St, Springfield, IL, USA" gives street "12 Main St", city "Springfield" and
                // state "IL". Only text with four or more parts leaves a street for the check
                // below.
                string[] array = updateaddress.Split(',');
                //Take street address out of updateaddress, cut out city, state and Country
                string[] addressParts = array.Take(array.Length - 3).ToArray();
                string city = array[array.Length - 3].Trim();
                string state = array[array.Length - 2].Trim();

                if (addressParts != null && city != null && state != null && addressParts.Count() > 0)
                {
                    
                    // Street parts are rejoined with spaces, not commas, and the labels are set
                    // before the server call is made.
                    string address = string.Join(" ", addressParts);
                    EventAddress.Text = address;
                    EventCityState.Text = city + ", " + state;
                    //UPDATE API
                    if (address != null)
                    {
                        if (await APIService.UpdateOwnerDetails(Guid.Parse(Preferences.Get("user_id", string.Empty)), _ownerdetailvm.EventId, _ownerdetailvm.name, _ownerdetailvm.price, _ownerdetailvm.type, address, city, state, _ownerdetailvm.time, _ownerdetailvm.day, _ownerdetailvm.picURL, _ownerdetailvm.description))
                        {
                            await DisplayAlert("Success!", "Address updated", "Continue");
                            ActivIndic.IsRunning = false;

                            _ownerdetailvm.address = address;
                            _ownerdetailvm.city = city;
                            _ownerdetailvm.state = state;
                            
                            // Clearing updateaddress on every outcome stops a later popup close
                            // that has no new choice from sending the same address again.
                            updateaddress = string.Empty;
                            
                            // Carries only the id and the new location fields under
                            // "EditOwnerEventAddress", a narrower message than the one sent for a
                            // time change.
                            MessagingCenter.Send(new Models.Private_Event() { id = eventId, private_event_StreetAddress = address, private_event_City = city, private_event_State = state }, "EditOwnerEventAddress");
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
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
            }
        }
    }
}

/*
 * Drives the event-creation form's friend preview, its switch between public and private layouts,
 * the public submit path, and the live validators for group size, guest ages and description
 * length. ChangeInviteFriendsGlyph rebuilds the friend avatar strip from the FriendDict and
 * FriendListDict entries kept in Application.Current.Properties. PublicButton_clicked checks the
 * title, description and profanity, reads the draft type and location from CrossSettings, asks the
 * API for a similar event, then uploads the picture and creates the event, clearing the draft
 * settings on success. The text and picker handlers only set warning labels and groupchecked. The
 * private submit handler in the same partial class reads those labels and that field before it
 * sends anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Services;
using FenleRen.Renderers;
using Rg.Plugins.Popup.Services;
using ProfanityFilter;
using ProfanityFilter.Interfaces;
using FenleRen.Models;
using Plugin.Settings;
using Xamarin.Essentials;
using FFImageLoading.Transformations;
using System.Net;

namespace FenleRen.Views
{
    public partial class CreateEvent : ContentPage
    {
        /// <summary>
        /// Switches the invite control between two states depending on whether either friend
        /// dictionary exists in Application.Current.Properties. With a dictionary present, it shows
        /// 'Change friends', rebuilds ListFriends from both dictionaries and shows the avatar strip
        /// at a fixed 80-unit height. With neither present, it shows 'Invite friends' and collapses
        /// the strip.
        /// </summary>
        void ChangeInviteFriendsGlyph()
        {
            // The single | evaluates both ContainsKey calls, and either key alone is enough to
            // enter the populated branch, even when the other key is absent.
            if ((Application.Current.Properties.ContainsKey("FriendDict") | Application.Current.Properties.ContainsKey("FriendListDict")))
            {
                // The view is detached before ListFriends is cleared and refilled. It is rebound
                // at the end to the deduplicated collection.
                CvFriendsPic.ItemsSource = null;
                ListFriends.Clear();
                LblInviteFriends.Text = "Change friends";
                InviteFriendsButtonSource.Glyph = "\uF4FF";
                if (Application.Current.Properties.ContainsKey("FriendListDict"))
                {
                    // FriendListDict entries are added first, which decides what the deduplication
                    // below keeps: for an id found in both dictionaries, this entry wins. The
                    // stored value is expected to be a Dictionary<Guid, CollectionFriendsList>.
                    foreach (KeyValuePair<Guid, CollectionFriendsList> element in (Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>))
                    {
                        // friendpicsource wraps a lambda, so the WebClient download runs whenever
                        // the image source invokes it, not while the list is built. Each lambda
                        // captures its own element, because a foreach variable is scoped per
                        // iteration.
                        ListFriends.Add(new FriendInfoClass
                        {
                            friendid = element.Value.Friendid,
                            friendname = element.Value.Friendname,
                            friendpic = element.Value.FriendPicURL,
                            friendpicsource = ImageSource.FromStream(() =>
                                    new MemoryStream(new WebClient().DownloadData(element.Value.FriendPicURL)))
                        });
                    }
                }
                if (Application.Current.Properties.ContainsKey("FriendDict"))
                {
                    // Directly chosen friends are appended after the list-derived ones, so they
                    // only survive deduplication for ids that FriendListDict did not already
                    // supply.
                    foreach (KeyValuePair<Guid, CollectionFriendsList> element in (Application.Current.Properties["FriendDict"] as Dictionary<Guid, CollectionFriendsList>))
                    {
                        ListFriends.Add(new FriendInfoClass
                        {
                            friendid = element.Value.Friendid,
                            friendname = element.Value.Friendname,
                            friendpic = element.Value.FriendPicURL,
                            friendpicsource = ImageSource.FromStream(() =>
                                    new MemoryStream(new WebClient().DownloadData(element.Value.FriendPicURL)))
                        });
                    }
                }

                // remove repeated friends from list
                ListFriends = new ObservableCollection<FriendInfoClass>(
                    ListFriends.GroupBy(u => u.friendid)
                        .Select(u => u.First()));

                // ListFriends now refers to a new collection built by grouping on friendid and
                // keeping the first of each group. For example, ids A and B from FriendListDict
                // plus B and C from FriendDict give A, B (the FriendListDict entry) and C. The
                // view must therefore be pointed at this new object.
                CvFriendsPic.ItemsSource = null;
                CvFriendsPic.ItemsSource = ListFriends;
                // The strip is enabled, shown and given a fixed 80-unit height. The else branch
                // reverses all three, so the strip takes no space when no friends are chosen.
                ScrollFriends.IsEnabled = true;
                ScrollFriends.IsVisible = true;
                ScrollFriends.HeightRequest = 80;
            }
            else
            {
                // With neither dictionary present, the list is emptied and the label and glyph
                // return to the invite state.
                ListFriends.Clear();
                LblInviteFriends.Text = "Invite friends";
                InviteFriendsButtonSource.Glyph = "\uF234";
                ScrollFriends.IsEnabled = false;
                ScrollFriends.IsVisible = false;
                ScrollFriends.HeightRequest = 0;
            }
        }
        /// <summary>
        /// Public submit handler. Validation runs in order: signed-in user, non-empty title and
        /// description, length limits, profanity, then the remaining form fields, and each failure
        /// re-enables the page and writes to PublicEventWarning. The loading popup is pushed only
        /// after the profanity check passes, and every exit path after that pops it.
        /// </summary>
        private async void PublicButton_clicked(object sender, EventArgs e)
        {
            // A fixed en-US culture keeps the date and time strings sent to the API in
            // month/day/year and 12-hour AM/PM form, whatever the device language.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            // Blocks input for the whole asynchronous flow so a second tap cannot start a parallel
            // submission. The last line of the method restores input, and the early return for a
            // duplicate event restores it itself.
            Content.IsEnabled = false;

            try
            {
                // A missing user_id preference yields an empty string, Guid.Parse throws, and
                // userId falls back to Guid.Empty, which leads to the sign-in alert at the end.
                userId = Guid.Parse(Xamarin.Essentials.Preferences.Get("user_id", String.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }
            if (userId != Guid.Empty)
            {
                // Selecting public collapses the guest-preference and private-create rows to zero
                // height and fixes the description row at 250, the reverse of what
                // PrivateButton_clicked does to those rows.
                PublicButton.BackgroundColor = Color.FromHex("#FFA72F");
                PrivateButton.BackgroundColor = Color.Transparent;
                GuestPref.Height = new GridLength(0, GridUnitType.Absolute);
                GridGuestPref.IsVisible = false;
                GridGuestPref.IsEnabled = false;
                RowCreatePrivateEvent.Height = new GridLength(0, GridUnitType.Absolute);
                RowDescription.Height = new GridLength(250, GridUnitType.Absolute);
                // The popup is created here but pushed only after the profanity check. In the
                // length and profanity failure branches no popup has been pushed yet, and the
                // empty catch around PopAsync absorbs whatever that call throws there.
                var indicatorPage = new LoadingEventCreation("Creating Event!");

                // The non-short-circuit & still works here, because String.IsNullOrEmpty accepts
                // null for either field.
                if (!String.IsNullOrEmpty(Description.Text) & !String.IsNullOrEmpty(EventTitle.Text))
                {
                    // Description must be at least 50 characters and the title at least 5, so a
                    // 49-character description or a 4-character title fails. The placeholder text
                    // 'Event Name' also fails, even though it is long enough.
                    if (Description.Text.Length > 49 & EventTitle.Text.Length > 4 & EventTitle.Text != "Event Name")
                    {
                        // A fresh filter is built on each click, with six extra terms: three
                        // words, each in lower-case and capitalised form. The event passes only
                        // when neither field yields any match.
                        IProfanityFilter filter = new ProfanityFilter.ProfanityFilter();
                        filter.AddProfanity("dick");
                        filter.AddProfanity("Dick");
                        filter.AddProfanity("shit");
                        filter.AddProfanity("Shit");
                        filter.AddProfanity("fuck");
                        filter.AddProfanity("Fuck");
                        IEnumerable<string> list = filter.DetectAllProfanities(Description.Text);
                        IEnumerable<string> list_title = filter.DetectAllProfanities(EventTitle.Text);
                        int i = list.Count();
                        int j = list_title.Count();

                        if (i == 0 & j == 0)
                        {
                            PublicEventWarning.Text = "";

                            // From here on, every exit path pops this loading popup, including the
                            // failure branches of the field check below.
                            await PopupNavigation.Instance.PushAsync(indicatorPage);

                            // Second-stage check of the remaining fields: a city search text, a
                            // stored non-empty EventType, both EventDateFired and EventTimeFired
                            // equal to the string 'true', a date no earlier than today, and a
                            // non-null price text. The address, city and state settings are not
                            // tested here and fall back to empty strings below.
                            if (!String.IsNullOrEmpty(EntCitySearch.Text) & !String.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault("EventType", String.Empty)) & EventDateFired == "true" & DateTime.Today <= DatePicker.Date.Date &
                                EventTimeFired == "true" & !String.IsNullOrEmpty(Description.Text) & !String.IsNullOrEmpty(EventTitle.Text) & EventTitle.Text != "Event Name" & EventPrice.Text != null)
                            {
                                //Get & format data. No need to be in inputfields.

                                string public_event_Name = EventTitle.Text;
                                string public_event_Type = CrossSettings.Current.GetValueOrDefault("EventType", String.Empty);
                                string public_event_StreetAddress = CrossSettings.Current.GetValueOrDefault("EventAddress", String.Empty);
                                string public_event_City = CrossSettings.Current.GetValueOrDefault("EventCity", String.Empty);
                                string public_event_State = CrossSettings.Current.GetValueOrDefault("EventState", String.Empty);
                                // TimePicker.Time is a TimeSpan. Its string form is parsed back
                                // into a DateTime on today's date and formatted as 12-hour time,
                                // so 14:30 becomes '02:30:00 PM'.
                                string public_event_Time = Convert.ToDateTime(TimePicker.Time.ToString()).ToString("hh:mm:ss tt", culture);
                                // The date part is assembled as MM/dd/yyyy and the same 12-hour
                                // time is appended after a space. The API therefore receives one
                                // combined date-time string as well as the separate time string.
                                string public_event_Date = DatePicker.Date.ToString("MM", culture) + "/" + DatePicker.Date.ToString("dd", culture) + "/" + DatePicker.Date.ToString("yyyy", culture)
                                    + " " + Convert.ToDateTime(TimePicker.Time.ToString()).ToString("hh:mm:ss tt", culture);
                                string public_event_Description = Description.Text;
                                try
                                {
                                    // Any price that is not a whole number makes int.Parse throw,
                                    // so the start price becomes 0. Examples are '12.50', an empty
                                    // string, or a value beyond int range.
                                    public_event_startprice = int.Parse(EventPrice.Text);
                                }
                                catch
                                {
                                    public_event_startprice = 0;
                                }
                                var PublicPrivate = "Public";
                                // The event id is generated on the client and passed both to the
                                // picture upload and to the create request.
                                Guid NewEventId = Guid.NewGuid();
                                var extension = string.Empty;
                                string uri = string.Empty;

                                // If photo is null, reading its Path throws and the empty catch
                                // leaves extension empty. A path with no extension also yields an
                                // empty string. Either way the default public picture URL is used
                                // instead of an upload.
                                try
                                {
                                    extension = Path.GetExtension(photo.Path);
                                }
                                catch
                                {
                                }

                                if (extension != string.Empty)
                                {
                                    uri = await Services.PublicBlobStorageService.UploadPublicBlob(photo.GetStream(), extension, NewEventId, String.Empty);
                                }
                                else
                                {
                                    uri = AppSettings.DefaultPublicEventPicURL;
                                }

                                // The duplicate check runs after the upload and uses the same
                                // name, location, time and date strings that the create request
                                // will send. Any non-null result is treated as a match.
                                Public_Event u = await APIService.CheckSimilarPublicEvent(public_event_Name, public_event_StreetAddress, public_event_City, public_event_State, public_event_Time, public_event_Date);

                                if (u != null)
                                {
                                    string Action = "A similar event has been found at the same day: " + u.public_event_Name + " at " + u.public_event_StreetAddress;
                                    // Input is re-enabled so the action sheet can be answered, and
                                    // the create branch disables it again.
                                    Content.IsEnabled = true;

                                    var answer = await DisplayActionSheet(Action, "No, I want to create a new event", null, new string[] { "Yes, it's the same event" });

                                    // Choosing the existing event pops the loading popup, removes
                                    // the stored EventType and returns without creating anything,
                                    // leaving the form open. Any other answer, including the
                                    // cancel text, goes on to create a new event.
                                    if (answer == "Yes, it's the same event")
                                    {
                                        try
                                        {
                                            await PopupNavigation.Instance.PopAsync(true);
                                        }
                                        catch
                                        {
                                        }
                                        if (CrossSettings.Current.Contains("EventType", String.Empty))
                                        {
                                            CrossSettings.Current.Remove("EventType", String.Empty);
                                        }
                                        Content.IsEnabled = true;
                                        return;
                                    }
                                    else
                                    {
                                        //post new event
                                        Content.IsEnabled = false;
                                        // This create-and-clean-up block is repeated word for word
                                        // in the branch for the case where no similar event
                                        // exists, so a change to one must be made to both.
                                        created_event_id createevent = await APIService.CreatePublicEvent(NewEventId, public_event_Name,
                                        public_event_Type, public_event_StreetAddress, public_event_City, public_event_State,
                                        public_event_Time, public_event_Date, public_event_Description, public_event_startprice, PublicPrivate, uri);

                                        // A null reply is taken as failure. The form keeps its
                                        // contents so the user can try again.
                                        if (createevent != null)
                                        {
                                            Guid new_event_id = createevent.event_id;
                                            // The client-generated NewEventId is stored under
                                            // created_public_event_id. The draft keys are then set
                                            // to empty strings rather than removed, so later
                                            // GetValueOrDefault reads return empty values.
                                            CrossSettings.Current.AddOrUpdateValue("created_public_event_id", NewEventId);
                                            CrossSettings.Current.Remove("BrowseToEvent");
                                            CrossSettings.Current.AddOrUpdateValue("SelectedGender", "");
                                            CrossSettings.Current.AddOrUpdateValue("event_picURL", "");
                                            CrossSettings.Current.AddOrUpdateValue("EventType", "");
                                            CrossSettings.Current.AddOrUpdateValue("EventAddress", "");
                                            CrossSettings.Current.AddOrUpdateValue("EventCity", "");
                                            CrossSettings.Current.AddOrUpdateValue("EventState", "");
                                            CrossSettings.Current.AddOrUpdateValue("FriendsList", "");
                                            CrossSettings.Current.AddOrUpdateValue("FriendsName", "");
                                            CrossSettings.Current.AddOrUpdateValue("FriendsPic", "");
                                            stream = null;
                                            Content.IsEnabled = true;
                                            // The success alert is awaited while the loading popup
                                            // is still open. The popup is closed only after the
                                            // user dismisses the alert, and then the page itself
                                            // is popped.
                                            await DisplayAlert("Success!", "Event created", "Continue");

                                            try
                                            {
                                                await PopupNavigation.Instance.PopAsync(true);
                                            }
                                            catch
                                            {
                                            }

                                            // After the page is popped, EventType is removed
                                            // outright and both friend dictionaries are dropped
                                            // from Application.Current.Properties. A later
                                            // ChangeInviteFriendsGlyph call therefore finds
                                            // neither key and shows the invite state.
                                            await Navigation.PopAsync();

                                            if (CrossSettings.Current.Contains("EventType", String.Empty))
                                            {
                                                CrossSettings.Current.Remove("EventType", String.Empty);
                                            }

                                            if (Application.Current.Properties.ContainsKey("FriendDict"))
                                            {
                                                Application.Current.Properties.Remove("FriendDict");
                                            }
                                            if (Application.Current.Properties.ContainsKey("FriendListDict"))
                                            {
                                                Application.Current.Properties.Remove("FriendListDict");
                                            }

                                            // Shell then navigates to the relative route
                                            // PopUpPagePublicPref.
                                            await Shell.Current.GoToAsync("PopUpPagePublicPref");
                                        }
                                        else
                                        {
                                            Content.IsEnabled = true;
                                            // On failure the alert is shown over the still-open
                                            // loading popup, which is popped only after the user
                                            // dismisses it.
                                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                                            try
                                            {
                                                await PopupNavigation.Instance.PopAsync(true);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //post new event
                                    Content.IsEnabled = false;
                                    // Same create-and-clean-up sequence as for the 'create new'
                                    // answer above, used when the API reports no similar event.
                                    created_event_id createevent = await APIService.CreatePublicEvent(NewEventId, public_event_Name,
                                    public_event_Type, public_event_StreetAddress, public_event_City, public_event_State,
                                    public_event_Time, public_event_Date, public_event_Description, public_event_startprice, PublicPrivate, uri);

                                    if (createevent != null)
                                    {
                                        Guid new_event_id = createevent.event_id;
                                        CrossSettings.Current.AddOrUpdateValue("created_public_event_id", NewEventId);
                                        CrossSettings.Current.Remove("BrowseToEvent");
                                        CrossSettings.Current.AddOrUpdateValue("SelectedGender", "");
                                        CrossSettings.Current.AddOrUpdateValue("event_picURL", "");
                                        CrossSettings.Current.AddOrUpdateValue("EventType", "");
                                        CrossSettings.Current.AddOrUpdateValue("EventAddress", "");
                                        CrossSettings.Current.AddOrUpdateValue("EventCity", "");
                                        CrossSettings.Current.AddOrUpdateValue("EventState", "");
                                        CrossSettings.Current.AddOrUpdateValue("FriendsList", "");
                                        CrossSettings.Current.AddOrUpdateValue("FriendsName", "");
                                        CrossSettings.Current.AddOrUpdateValue("FriendsPic", "");
                                        stream = null;
                                        Content.IsEnabled = true;
                                        await DisplayAlert("Success!", "Event created", "Continue");

                                        try
                                        {
                                            await PopupNavigation.Instance.PopAsync(true);
                                        }
                                        catch
                                        {
                                        }

                                        await Navigation.PopAsync();

                                        if (CrossSettings.Current.Contains("EventType", String.Empty))
                                        {
                                            CrossSettings.Current.Remove("EventType", String.Empty);
                                        }

                                        if (Application.Current.Properties.ContainsKey("FriendDict"))
                                        {
                                            Application.Current.Properties.Remove("FriendDict");
                                        }
                                        if (Application.Current.Properties.ContainsKey("FriendListDict"))
                                        {
                                            Application.Current.Properties.Remove("FriendListDict");
                                        }

                                        await Shell.Current.GoToAsync("PopUpPagePublicPref");
                                    }
                                    else
                                    {
                                        Content.IsEnabled = true;
                                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                                        try
                                        {
                                            await PopupNavigation.Instance.PopAsync(true);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // This path is reached with the popup open. A past date gets its
                                // own message, while every other unmet condition from the check
                                // above shares the generic one. The public button's highlight is
                                // cleared in both cases.
                                if (EventDateFired == "true" & DateTime.Today > DatePicker.Date.Date)
                                {
                                    Content.IsEnabled = true;
                                    try
                                    {
                                        await PopupNavigation.Instance.PopAsync(true);
                                    }
                                    catch
                                    {
                                    }

                                    PublicButton.BackgroundColor = Color.Transparent;
                                    PublicEventWarning.Text = "Date must be today or later";
                                }
                                else
                                {
                                    Content.IsEnabled = true;
                                    try
                                    {
                                        await PopupNavigation.Instance.PopAsync(true);
                                    }
                                    catch
                                    {
                                    }

                                    PublicButton.BackgroundColor = Color.Transparent;
                                    PublicEventWarning.Text = "Some information is missing";
                                }
                            }
                        }
                        else
                        {
                            Content.IsEnabled = true;
                            // Detected terms are masked in place in both fields so the user can
                            // see what to replace. Nothing is submitted.
                            Description.Text = filter.CensorString(Description.Text);
                            EventTitle.Text = filter.CensorString(EventTitle.Text);
                            try
                            {
                                await PopupNavigation.Instance.PopAsync(true);
                            }
                            catch
                            {
                            }

                            PublicEventWarning.Text = "Please replace all censored terms in your event description and/or title";
                        }
                    }
                    else
                    {
                        // Length failure. The popup has not been pushed on this path, but the pop
                        // is still attempted inside the empty catch.
                        Content.IsEnabled = true;
                        try
                        {
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        catch
                        {
                        }
                        PublicEventWarning.Text = "Event description must be at least 50 characters and event name must be at least 5 characters";
                    }
                }
                else
                {
                    // This branch runs before any popup is pushed, so it only re-enables the page
                    // and sets the warning.
                    Content.IsEnabled = true;
                    PublicEventWarning.Text = "Please enter a description and/or name for the event";
                }
            }
            else
            {
                // Signed-out path: no validation runs, and the user is only told to sign up or log
                // in.
                Content.IsEnabled = true;
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
            }
            // Final re-enable for every path that reaches the end of the method.
            Content.IsEnabled = true;
        }
        /// <summary>
        /// Switches the form to private mode: it clears the public warning, shows the
        /// guest-preference grid with an Auto-height row and reveals the private create row. It
        /// only rearranges the layout; submission goes through CreatePrivateEvent_clicked.
        /// </summary>
        private void PrivateButton_clicked(object sender, EventArgs e)
        {
            PublicEventWarning.Text = "";
            PrivateButton.BackgroundColor = Color.FromHex("#FFA72F");
            PublicButton.BackgroundColor = Color.Transparent;
            GridGuestPref.IsVisible = true;
            GridGuestPref.IsEnabled = true;
            GuestPref.Height = new GridLength(1, GridUnitType.Auto);
            RowDescription.Height = new GridLength(250, GridUnitType.Absolute);
            RowCreatePrivateEvent.Height = new GridLength(1, GridUnitType.Auto);
        }
        /// <summary>
        /// Mirrors the checkbox into groupchecked as 1 or 0. The private submit handler sends that
        /// value as the group-allowed flag.
        /// </summary>
        private void CheckBoxGroups(object sender, EventArgs e)
        {
            if (GroupsAllowed.IsChecked)
            {
                groupchecked = 1;
            }
            if (GroupsAllowed.IsChecked == false)
            {
                groupchecked = 0;
            }
        }
        /// <summary>
        /// Shares its body with SelectedMaxSize, so a change to either picker re-checks the current
        /// pair. For example, min 4 with max 3 shows the warning, and min 3 with max 3 clears it.
        /// Until both pickers have a selection (index -1), the warning stays cleared. The private
        /// submit requires GroupSizeWarning to be empty.
        /// </summary>
        void SelectedMinSize(object sender, EventArgs e)
        {
            int indexMax = MaxSizePicker.SelectedIndex;
            int indexMin = MinSizePicker.SelectedIndex;

            if (indexMax != -1 & indexMin != -1)
            {
                // ItemsSource entries are unboxed as ints, so the list bound to each picker must
                // hold int values.
                int minSize = (int)MinSizePicker.ItemsSource[indexMin];
                int maxSize = (int)MaxSizePicker.ItemsSource[indexMax];

                if (maxSize < minSize)
                {
                    GroupSizeWarning.Text = "Max number of people to meet must be at least equal to min size";
                }
                else
                {
                    GroupSizeWarning.Text = "";
                }
            }
            else
            {
                GroupSizeWarning.Text = "";
            }
        }
        /// <summary>
        /// Same pair check as SelectedMinSize, wired to the max picker, so whichever picker changes
        /// last updates the warning.
        /// </summary>
        void SelectedMaxSize(object sender, EventArgs e)
        {
            int indexMax = MaxSizePicker.SelectedIndex;
            int indexMin = MinSizePicker.SelectedIndex;

            if (indexMax != -1 & indexMin != -1)
            {
                int minSize = (int)MinSizePicker.ItemsSource[indexMin];
                int maxSize = (int)MaxSizePicker.ItemsSource[indexMax];

                if (maxSize < minSize)
                {
                    GroupSizeWarning.Text = "Max number of people to meet must be at least equal to min size";
                }
                else
                {
                    GroupSizeWarning.Text = "";
                }
            }
            else
            {
                GroupSizeWarning.Text = "";
            }
        }
        /// <summary>
        /// Validates the minimum-age text on each change and leaves MinAgeWarning empty only for a
        /// whole number of 18 or more. The private submit will not proceed while that label has
        /// text. Examples: null gives the 'age preferences' message; an empty string, 'abc' or a
        /// number beyond int range gives 'enter a minimum age'; '17' gives the 18-or-older message;
        /// '18' clears the label.
        /// </summary>
        void OnTextChangedMinAge(object sender, EventArgs e)
        {
            int NumConverter = 0;

            if (MinAgePicker.Text != null)
            {
                if (MinAgePicker.Text.Length > 0)
                {
                    bool isnum = int.TryParse(MinAgePicker.Text, out NumConverter);

                    if (isnum == true)
                    {
                        int minGuestAge = int.Parse(MinAgePicker.Text);

                        MinAgeWarning.Text = "";
                        if (MinAgePicker.Text == string.Empty)
                        {
                            MinAgeWarning.Text = "Please enter a minimum age";
                        }
                        if (minGuestAge < 18)
                        {
                            MinAgeWarning.Text = "Guests must be at least 18!";
                        }
                        if (MinAgePicker.Text != string.Empty & minGuestAge > 17)
                        {
                            MinAgeWarning.Text = "";
                        }
                    }
                    else
                    {
                        MinAgeWarning.Text = "Please enter a minimum age";
                    }
                }
                else
                {
                    MinAgeWarning.Text = "Please enter a minimum age";
                }
            }
            else
            {
                MinAgeWarning.Text = "Please enter your age preferences";
            }
        }
        /// <summary>
        /// Applies the same rule to the maximum age: only a whole number of 18 or more clears
        /// MaxAgeWarning. Whether the maximum is at least the minimum is checked only at submit
        /// time. The failure branches also set the label visible, while the success branches change
        /// only its text.
        /// </summary>
        void OnTextChangedMaxAge(object sender, EventArgs e)
        {
            var numConverter = 0;

            if (MaxAgePicker.Text != null)
            {
                if (MaxAgePicker.Text.Length > 0)
                {
                    bool isnum = int.TryParse(MaxAgePicker.Text, out numConverter);

                    if (isnum)
                    {
                        int minGuestAge = int.Parse(MaxAgePicker.Text);

                        if (minGuestAge < 18)
                        {
                            MaxAgeWarning.Text = "Guests must be at least 18!";
                        }
                        if (MaxAgePicker.Text != string.Empty & minGuestAge > 17)
                        {
                            MaxAgeWarning.Text = "";
                        }
                    }
                    else
                    {
                        MaxAgeWarning.IsVisible = true;
                        MaxAgeWarning.Text = "Please enter a maximum age";
                    }
                }
                else
                {
                    MaxAgeWarning.IsVisible = true;
                    MaxAgeWarning.Text = "Please enter a maximum age";
                }
            }
            else
            {
                MaxAgeWarning.IsVisible = true;
                MaxAgeWarning.Text = "Please enter your age preferences";
            }
        }
        /// <summary>
        /// Live length hint: fewer than 50 characters shows the warning, matching the more-than-49
        /// check in both submit handlers.
        /// </summary>
        void DescripChanged(object sender, EventArgs e)
        {
            if (Description != null)
            {
                if (Description.Text.Length < 50)
                {
                    DescripWarning.Text = "Event Description must be at least 50 characters";
                }
                else
                {
                    DescripWarning.Text = "";
                }                
            }
        }
    }
}

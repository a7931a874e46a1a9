/*
 * Validates and submits a private event, sending owner, location, schedule, price, picture,
 * gender, group-size and age preferences, and the invited friend ids to
 * APIService.CreatePrivateEvent. The loading popup is pushed first. Then come checks on title,
 * description, profanity, the group-size pickers, the four type and location settings, and the
 * warning labels set by the live validators; every failure pops the popup and re-enables the page.
 * When no minimum group size is chosen, the first entry of MinSizePicker.ItemsSource is used as
 * the minimum. Each of the four build-and-send blocks blanks the draft settings and navigates to
 * the FlyoutTab route on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.IO;
using Xamarin.Essentials;
using FenleRen.Services;
using Plugin.Settings;
using FenleRen.Models;
using Rg.Plugins.Popup.Extensions;
using ProfanityFilter.Interfaces;
using RatingBarControl;

namespace FenleRen.Views
{
    public partial class CreateEvent : ContentPage
    {
        /// <summary>
        /// The nesting order matters. A max size must be chosen first, otherwise the flow ends with
        /// 'missing'. Then comes either the chosen-minimum path or the default-minimum region, then
        /// the settings check and the combined field check, and finally the gender question. Within
        /// each path, ages are parsed and compared again before anything is uploaded.
        /// </summary>
        async void CreatePrivateEvent_clicked(System.Object sender, System.EventArgs e)
        {
            // en-US keeps the date and time strings in MM/dd/yyyy and 12-hour AM/PM form
            // regardless of device language, the same format the public handler sends.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            // Input stays disabled for the whole flow. Branches re-enable it before dialogs the
            // user must answer, and the final line restores it.
            Content.IsEnabled = false;
            // An empty or malformed user_id makes the Guid constructor throw, so userId becomes
            // Guid.Empty and only the sign-in alert is shown. No popup is pushed on that path.
            try { userId = new Guid(Preferences.Get("user_id", String.Empty)); } catch { userId = System.Guid.Empty; }
            if (userId != Guid.Empty)
            {
                #region PRIVATE EVENT CASE
                //PRIVATE EVENT CASE
                await Navigation.PushPopupAsync(new LoadingEventCreation("Creating Event!"));

                // Uses the same six extra terms as the public handler. The filter is created
                // before the empty and length checks and is reused by the censoring branch.
                IProfanityFilter filter = new ProfanityFilter.ProfanityFilter();

                filter.AddProfanity("dick");
                filter.AddProfanity("Dick");
                filter.AddProfanity("shit");
                filter.AddProfanity("Shit");
                filter.AddProfanity("fuck");
                filter.AddProfanity("Fuck");

                // An empty title or description ends with an alert rather than a label message.
                if (!String.IsNullOrEmpty(Description.Text) & !String.IsNullOrEmpty(EventTitle.Text))
                {
                    //check for word censoring
                    if (Description.Text.Length > 49 & EventTitle.Text.Length > 4 & (EventTitle.Text != "Event Name"))
                    {
                        // Both texts are scanned, and a single match in either one sends the user
                        // to the censoring branch.
                        var profanitiesDescription = filter.DetectAllProfanities(Description.Text);
                        var profanitiesTitle = filter.DetectAllProfanities(EventTitle.Text);

                        if (profanitiesDescription.Count() == 0 & profanitiesTitle.Count() == 0)
                        {
                            // A max group size is required. Without one, the flow ends with 'Some
                            // information is missing'.
                            if (MaxSizePicker.SelectedIndex != -1)
                            {
                                int selectedindex = MaxSizePicker.SelectedIndex;
                                // selectedvalue is the chosen max size, unboxed from ItemsSource.
                                // selectedvalue1 below is the chosen min size, and the combined
                                // check needs max >= min.
                                int selectedvalue = (Int32)MaxSizePicker.ItemsSource[selectedindex];

                                // With a min size chosen, the pair is compared directly. With
                                // none, the region further down uses the first list entry as the
                                // minimum.
                                if (MinSizePicker.SelectedIndex != -1)
                                {
                                    int selectedindex1 = MinSizePicker.SelectedIndex;
                                    int selectedvalue1 = (Int32)MinSizePicker.ItemsSource[selectedindex1];

                                    // Contains only tests that a key exists, so a key blanked to
                                    // an empty string by an earlier successful submit still
                                    // passes. For EventType, the next condition also requires a
                                    // non-empty value.
                                    if (CrossSettings.Current.Contains("EventType") & CrossSettings.Current.Contains("EventAddress") & CrossSettings.Current.Contains("EventCity") & CrossSettings.Current.Contains("EventState"))
                                    {
                                        // Every condition must hold: city text longer than one
                                        // character, a non-empty EventType, both flags equal to
                                        // 'true', no group-size or age warning text, both age
                                        // fields non-null, description, title and price present,
                                        // title not the placeholder, max size >= min size, and min
                                        // age over 17. The & operators evaluate every operand, but
                                        // the final && parses MinAgePicker.Text only when all the
                                        // others hold.
                                        if (EntCitySearch.Text.Length > 1 & !String.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault("EventType", String.Empty)) & EventDateFired == "true" & EventTimeFired == "true" & String.IsNullOrEmpty(GroupSizeWarning.Text) & MinAgePicker.Text != null & MaxAgePicker.Text != null & String.IsNullOrEmpty(MinAgeWarning.Text) & String.IsNullOrEmpty(MaxAgeWarning.Text) & !String.IsNullOrEmpty(Description.Text) & EventPrice.Text != null & !String.IsNullOrEmpty(EventTitle.Text) & (EventTitle.Text != "Event Name") & selectedvalue >= selectedvalue1 && Int32.Parse(MinAgePicker.Text) > 17)
                                        {
                                            // The ages are parsed again into these locals. The
                                            // stored-gender branch below assigns to the same two
                                            // locals and repeats the parse.
                                            int private_event_agemin = 0;
                                            int private_event_agemax = 0;
                                            if (MinAgePicker.Text.Length > 0)
                                            {
                                                private_event_agemin = Int32.Parse(MinAgePicker.Text);
                                            }
                                            // Repeats the 18-or-older rule. On failure the warning
                                            // is set, the popup closed and the page re-enabled
                                            // before returning.
                                            if (private_event_agemin < 18)
                                            {
                                                MinAgeWarning.Text = "Guests must be at least 18!";
                                                try { await Navigation.PopPopupAsync(); } catch { };
                                                Content.IsEnabled = true;

                                                return;
                                            }
                                            if (MaxAgePicker.Text.Length > 0)
                                            {
                                                private_event_agemax = Int32.Parse(MaxAgePicker.Text);
                                            }
                                            // Equal ages pass: min 21 with max 21 continues, while
                                            // min 25 with max 21 stops with the warning.
                                            if (private_event_agemax < private_event_agemin)
                                            {
                                                MaxAgeWarning.Text = "Max age must be larger than Min age!";
                                                try { await Navigation.PopPopupAsync(); } catch { };
                                                Content.IsEnabled = true;

                                                return;
                                            }

                                            // An empty stored gender preference triggers a
                                            // confirmation. A stored preference skips straight to
                                            // the build-and-send block in the else branch.
                                            if (String.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault("SelectedGender", String.Empty)))
                                            {
                                                // Input is re-enabled so the dialog can be answered,
                                                // and disabled again once the user confirms.
                                                Content.IsEnabled = true;
                                                var ans = await DisplayAlert("Wait!", "Are you sure you don't have gender preferences?", "Yes, I'm sure", "No, Go back");
                                                if (ans == true)
                                                {
                                                    Content.IsEnabled = false;
                                                    // The owner id is parsed again from the same user_id
                                                    // preference that was validated at the top.
                                                    var ownerid = new Guid(Preferences.Get("user_id", String.Empty));
                                                    var private_event_Name = EventTitle.Text;
                                                    var private_event_Type = CrossSettings.Current.GetValueOrDefault("EventType", String.Empty);
                                                    var private_event_StreetAddress = CrossSettings.Current.GetValueOrDefault("EventAddress", String.Empty);
                                                    var private_event_City = CrossSettings.Current.GetValueOrDefault("EventCity", String.Empty);
                                                    var private_event_State = CrossSettings.Current.GetValueOrDefault("EventState", String.Empty);
                                                    var private_event_Time = Convert.ToDateTime(TimePicker.Time.ToString()).ToString("hh:mm:ss tt", culture); //Time
                                                    var private_event_Date = DatePicker.Date.ToString("MM", culture) + "/" + DatePicker.Date.ToString("dd", culture) + "/" + DatePicker.Date.ToString("yyyy", culture) + " " + Convert.ToDateTime(TimePicker.Time.ToString()).ToString("hh:mm:ss tt", culture); //Date
                                                    var private_event_Description = Description.Text;
                                                    try
                                                    {
                                                        private_event_startprice = Int32.Parse(EventPrice.Text);
                                                    }
                                                    catch
                                                    {
                                                        private_event_startprice = 0;
                                                    }
                                                    // With no preference and the user's confirmation,
                                                    // the gender field is sent as a fixed JSON-style
                                                    // array of six labels instead of the empty setting.
                                                    var private_event_gender = "[\"Non-binary\",\"Pangender\",\"Other\",\"Self-identified female\",\"Self-identified male\",\"Gender neutral\"]";
                                                    // Sizes are re-read through ToString and
                                                    // Int32.Parse, which gives the same numbers as the
                                                    // casts used in the checks above.
                                                    var private_event_sizemax = Int32.Parse(MaxSizePicker.ItemsSource[MaxSizePicker.SelectedIndex].ToString());
                                                    var private_event_sizemin = Int32.Parse(MinSizePicker.ItemsSource[MinSizePicker.SelectedIndex].ToString());
                                                    // groupchecked holds the 1 or 0 written by
                                                    // CheckBoxGroups.
                                                    var private_event_groupallowed = groupchecked;//true false, yes no

                                                    // Friend ids are collected from the keys of both
                                                    // dictionaries, and a missing key leaves that list
                                                    // empty. For example, FriendDict holding A and B and
                                                    // FriendListDict holding B and C give A, B, C after
                                                    // Distinct, sent as 'A,B,C'.
                                                    List<Guid> directfriends = new List<Guid>();
                                                    List<Guid> listfriends = new List<Guid>();
                                                    if (Application.Current.Properties.ContainsKey("FriendDict"))
                                                    {
                                                        Dictionary<Guid, CollectionFriendsList> CollectionFriendsList_Dictionary = new Dictionary<Guid, CollectionFriendsList>();
                                                        CollectionFriendsList_Dictionary = Application.Current.Properties["FriendDict"] as Dictionary<Guid, CollectionFriendsList>;
                                                        directfriends = CollectionFriendsList_Dictionary.Keys.Select(kvp => kvp).ToList();
                                                    }
                                                    if (Application.Current.Properties.ContainsKey("FriendListDict"))
                                                    {
                                                        Dictionary<Guid, CollectionFriendsList> CollectionFriendsList_Dictionary = new Dictionary<Guid, CollectionFriendsList>();
                                                        CollectionFriendsList_Dictionary = Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>;
                                                        listfriends = CollectionFriendsList_Dictionary.Keys.Select(kvp => kvp).ToList();
                                                    }
                                                    var allfriends = directfriends.Concat(listfriends).Distinct().ToList();
                                                    var OwnerFriendGroupId = System.Guid.Empty;
                                                    var private_event_ownerfriends = String.Empty;
                                                    // A new friend-group id is generated only when at
                                                    // least one friend is invited. With none, Guid.Empty
                                                    // and an empty friend string are sent.
                                                    if (allfriends.Count > 0)
                                                    {
                                                        OwnerFriendGroupId = System.Guid.NewGuid();
                                                        private_event_ownerfriends = String.Join(",", allfriends.Distinct());
                                                    }
                                                    var PublicPrivate = "Private";//public private
                                                    var NewEventId = System.Guid.NewGuid();//neweventid
                                                    // If photo is null, reading its Path throws and
                                                    // extension stays empty. An empty extension selects
                                                    // the default private picture URL instead of an
                                                    // upload.
                                                    string extension = string.Empty;
                                                    try
                                                    {
                                                        extension = Path.GetExtension(photo.Path);
                                                    }
                                                    catch { }

                                                    string PictureURL = string.Empty;
                                                    if (extension != string.Empty)
                                                    {
                                                        // Private pictures go through
                                                        // PrivateBlobStorageService, separate from the
                                                        // public upload service. NewEventId is passed to it
                                                        // as well as to the create call.
                                                        PictureURL = await PrivateBlobStorageService.UploadPrivateBlob(photo.GetStream(), extension, NewEventId, String.Empty);
                                                    }
                                                    else
                                                    {
                                                        PictureURL = AppSettings.DefaultPrivateEventPicURL; //if picture not selected, use default
                                                    }

                                                    // The is Event test treats a null result, or any
                                                    // object that is not an Event, as failure.
                                                    if (await APIService.CreatePrivateEvent(NewEventId, ownerid, private_event_Name, private_event_Type, private_event_StreetAddress, private_event_City, private_event_State, private_event_Time, private_event_Date, private_event_Description, private_event_startprice, PictureURL, PublicPrivate, private_event_gender, private_event_sizemax, private_event_sizemin, private_event_agemax, private_event_agemin, private_event_groupallowed, private_event_ownerfriends, OwnerFriendGroupId) is Event)
                                                    {
                                                        // The same draft keys as in the public handler are
                                                        // blanked, so the next form opens without the
                                                        // previous type, address or friend selections stored
                                                        // in CrossSettings.
                                                        CrossSettings.Current.AddOrUpdateValue("SelectedGender", ""); //delete settings to avoid conflicts
                                                        CrossSettings.Current.AddOrUpdateValue("event_picURL", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("EventType", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("EventAddress", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("EventCity", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("EventState", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("FriendsList", ""); //delete settings to avoid conflicts
                                                        CrossSettings.Current.AddOrUpdateValue("FriendsName", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("FriendsPic", ""); //--
                                                        stream = null;
                                                        // Input is re-enabled before the awaited success
                                                        // alert. The popup and the page are closed only
                                                        // after the alert is dismissed.
                                                        Content.IsEnabled = true;
                                                        await DisplayAlert("Success!", "Event created", "Continue");
                                                        try { await Navigation.PopPopupAsync(); } catch { };
                                                        await Navigation.PopAsync();
                                                        // The leading // makes this an absolute Shell route,
                                                        // which replaces the navigation stack instead of
                                                        // pushing onto it.
                                                        await Shell.Current.GoToAsync("//FlyoutTab");
                                                    }
                                                    else
                                                    {
                                                        // On failure the form keeps its contents, and the
                                                        // alert is shown before the popup is popped.
                                                        Content.IsEnabled = true;
                                                        {
                                                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                                                            try { await Navigation.PopPopupAsync(); } catch { };
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Declining the confirmation leaves the page
                                                    // entirely: the popup is popped, then this page.
                                                    Content.IsEnabled = true;
                                                    {
                                                        try { await Navigation.PopPopupAsync(); } catch { };
                                                        await Navigation.PopAsync();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // With a gender preference already stored, the same
                                                // build-and-send steps run without a question, and
                                                // the stored SelectedGender value is sent as is.
                                                Content.IsEnabled = false;
                                                var ownerid = new Guid(Preferences.Get("user_id", String.Empty));
                                                var private_event_Name = EventTitle.Text;
                                                var private_event_Type = CrossSettings.Current.GetValueOrDefault("EventType", String.Empty);
                                                var private_event_StreetAddress = CrossSettings.Current.GetValueOrDefault("EventAddress", String.Empty);
                                                var private_event_City = CrossSettings.Current.GetValueOrDefault("EventCity", String.Empty);
                                                var private_event_State = CrossSettings.Current.GetValueOrDefault("EventState", String.Empty);
                                                var private_event_Time = Convert.ToDateTime(TimePicker.Time.ToString()).ToString("hh:mm:ss tt", culture); //Time
                                                var private_event_Date = DatePicker.Date.ToString("MM", culture) + "/" + DatePicker.Date.ToString("dd", culture) + "/" + DatePicker.Date.ToString("yyyy", culture) + " " + Convert.ToDateTime(TimePicker.Time.ToString()).ToString("hh:mm:ss tt", culture); //Date
                                                var private_event_Description = Description.Text;
                                                try
                                                {
                                                    private_event_startprice = Int32.Parse(EventPrice.Text);
                                                }
                                                catch
                                                {
                                                    private_event_startprice = 0;
                                                }
                                                var private_event_gender = CrossSettings.Current.GetValueOrDefault("SelectedGender", String.Empty);

                                                // These assign to the locals declared before the
                                                // gender question, repeating that parse and both of
                                                // its checks.
                                                if (MinAgePicker.Text.Length > 0)
                                                {
                                                    private_event_agemin = Int32.Parse(MinAgePicker.Text);
                                                }
                                                if (private_event_agemin < 18)
                                                {
                                                    MinAgeWarning.Text = "Guests must be at least 18!";
                                                    try { await Navigation.PopPopupAsync(); } catch { };
                                                    Content.IsEnabled = true;

                                                    return;
                                                }
                                                if (MaxAgePicker.Text.Length > 0)
                                                {
                                                    private_event_agemax = Int32.Parse(MaxAgePicker.Text);
                                                }
                                                if (private_event_agemax < private_event_agemin)
                                                {
                                                    MaxAgeWarning.Text = "Max age must be larger than Min age!";
                                                    try { await Navigation.PopPopupAsync(); } catch { };
                                                    Content.IsEnabled = true;

                                                    return;
                                                }

                                                // The chosen min size is read from its picker here,
                                                // while the default-minimum region uses its
                                                // list-derived value instead.
                                                var private_event_sizemax = Int32.Parse(MaxSizePicker.ItemsSource[MaxSizePicker.SelectedIndex].ToString());
                                                var private_event_sizemin = Int32.Parse(MinSizePicker.ItemsSource[MinSizePicker.SelectedIndex].ToString());
                                                var private_event_groupallowed = groupchecked;//true false, yes no

                                                List<Guid> directfriends = new List<Guid>();
                                                List<Guid> listfriends = new List<Guid>();
                                                if (Application.Current.Properties.ContainsKey("FriendDict"))
                                                {
                                                    Dictionary<Guid, CollectionFriendsList> CollectionFriendsList_Dictionary = new Dictionary<Guid, CollectionFriendsList>();
                                                    CollectionFriendsList_Dictionary = Application.Current.Properties["FriendDict"] as Dictionary<Guid, CollectionFriendsList>;
                                                    directfriends = CollectionFriendsList_Dictionary.Keys.Select(kvp => kvp).ToList();
                                                }
                                                if (Application.Current.Properties.ContainsKey("FriendListDict"))
                                                {
                                                    Dictionary<Guid, CollectionFriendsList> CollectionFriendsList_Dictionary = new Dictionary<Guid, CollectionFriendsList>();
                                                    CollectionFriendsList_Dictionary = Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>;
                                                    listfriends = CollectionFriendsList_Dictionary.Keys.Select(kvp => kvp).ToList();
                                                }
                                                // Here the friend string is joined even when the
                                                // list is empty. String.Join over no items gives an
                                                // empty string, so the result matches the confirmed
                                                // branch.
                                                var allfriends = directfriends.Concat(listfriends).Distinct().ToList();
                                                var private_event_ownerfriends = String.Join(",", allfriends.Distinct());
                                                var OwnerFriendGroupId = System.Guid.Empty;//guid empty if no people, else return the guid to passvalue
                                                if (allfriends.Count > 0)
                                                {
                                                    OwnerFriendGroupId = System.Guid.NewGuid();
                                                }
                                                var PublicPrivate = "Private";//public private
                                                var NewEventId = System.Guid.NewGuid();//neweventid

                                                string extension = string.Empty;
                                                try
                                                {
                                                    extension = Path.GetExtension(photo.Path);
                                                }
                                                catch { }

                                                string PictureURL = string.Empty;
                                                if (extension != string.Empty)
                                                {
                                                    PictureURL = await PrivateBlobStorageService.UploadPrivateBlob(photo.GetStream(), extension, NewEventId, String.Empty);
                                                }
                                                else
                                                {
                                                    PictureURL = AppSettings.DefaultPrivateEventPicURL; //if picture not selected, use default
                                                }

                                                // The request and its success and failure handling
                                                // match the confirmed branch above.
                                                if (await APIService.CreatePrivateEvent(NewEventId, ownerid, private_event_Name, private_event_Type, private_event_StreetAddress, private_event_City, private_event_State, private_event_Time, private_event_Date, private_event_Description, private_event_startprice, PictureURL, PublicPrivate, private_event_gender, private_event_sizemax, private_event_sizemin, private_event_agemax, private_event_agemin, private_event_groupallowed, private_event_ownerfriends, OwnerFriendGroupId) is Event)
                                                {
                                                    CrossSettings.Current.AddOrUpdateValue("SelectedGender", ""); //delete settings to avoid conflicts
                                                    CrossSettings.Current.AddOrUpdateValue("event_picURL", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("EventType", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("EventAddress", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("EventCity", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("EventState", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("FriendsList", ""); //delete settings to avoid conflicts
                                                    CrossSettings.Current.AddOrUpdateValue("FriendsName", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("FriendsPic", ""); //--
                                                    Content.IsEnabled = true;
                                                    await DisplayAlert("Success!", "Event created", "Continue");
                                                    stream = null;
                                                    try { await Navigation.PopPopupAsync(); } catch { };
                                                    await Navigation.PopAsync();
                                                    await Shell.Current.GoToAsync("//FlyoutTab");
                                                }
                                                else
                                                {
                                                    Content.IsEnabled = true;
                                                    {
                                                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                                                        try { await Navigation.PopPopupAsync(); } catch { };
                                                    }
                                                }

                                            }

                                        }
                                        else
                                        {
                                            // Any failed condition in the combined check ends here
                                            // with the generic message in FinalWarning. The
                                            // specific warnings set by the live validators keep
                                            // whatever text they already had.
                                            Content.IsEnabled = true;
                                            try { await Navigation.PopPopupAsync(); } catch { };
                                            FinalWarning.Text = "Some information is missing";
                                        }
                                    }
                                    else
                                    {
                                        // Reached when any of EventType, EventAddress, EventCity
                                        // or EventState was never stored in settings.
                                        Content.IsEnabled = true;
                                        try { await Navigation.PopPopupAsync(); } catch { };
                                        FinalWarning.Text = "Some information is missing";
                                    }
                                }
                                else
                                {
                                    #region if groupsize is null
                                    //if groupsize is null
                                    Content.IsEnabled = false;
                                    // Region used when no min group size was picked.
                                    // MinSizePicker.ItemsSource must have at least one entry, and
                                    // its first entry becomes the minimum. For example, a list
                                    // starting at 2 makes the minimum 2, so a chosen max of 1
                                    // fails the check below and a max of 2 passes.
                                    var defaultfriendgroupsize = 0;
                                    var prompted_min_value = (Int32)MinSizePicker.ItemsSource[defaultfriendgroupsize];
                                    if (CrossSettings.Current.Contains("EventType") & CrossSettings.Current.Contains("EventAddress") & CrossSettings.Current.Contains("EventCity") & CrossSettings.Current.Contains("EventState"))
                                    {
                                        // Same combined check as in the chosen-minimum path, with
                                        // the default minimum in place of the chosen one. The
                                        // final && again guards the MinAgePicker parse.
                                        if (EntCitySearch.Text.Length > 1 & !String.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault("EventType", String.Empty)) & EventDateFired == "true" & EventTimeFired == "true" & String.IsNullOrEmpty(GroupSizeWarning.Text) & String.IsNullOrEmpty(MinAgeWarning.Text) & String.IsNullOrEmpty(MaxAgeWarning.Text) & !String.IsNullOrEmpty(Description.Text) & !String.IsNullOrEmpty(EventTitle.Text) & (EventTitle.Text != "Event Name") & EventPrice.Text != null & selectedvalue >= prompted_min_value & MinAgePicker.Text != null & MaxAgePicker.Text != null && Int32.Parse(MinAgePicker.Text) > 17)
                                        {
                                            // Either an empty or a null stored gender triggers the
                                            // confirmation.
                                            if (CrossSettings.Current.GetValueOrDefault("SelectedGender", String.Empty) == "" | CrossSettings.Current.GetValueOrDefault("SelectedGender", String.Empty) == null)
                                            {
                                                Content.IsEnabled = true;
                                                // The button texts differ from the chosen-minimum
                                                // path, but true still means proceed and false still
                                                // closes the popup and the page.
                                                var ans = await DisplayAlert("Wait!", "Are you sure you don't have gender preferences?", "Confirm", "Go back");
                                                if (ans == true)
                                                {
                                                    Content.IsEnabled = false;
                                                    var ownerid = new Guid(Preferences.Get("user_id", String.Empty));
                                                    var private_event_Name = EventTitle.Text;
                                                    var private_event_Type = CrossSettings.Current.GetValueOrDefault("EventType", String.Empty);
                                                    var private_event_StreetAddress = CrossSettings.Current.GetValueOrDefault("EventAddress", String.Empty);
                                                    var private_event_City = CrossSettings.Current.GetValueOrDefault("EventCity", String.Empty);
                                                    var private_event_State = CrossSettings.Current.GetValueOrDefault("EventState", String.Empty);
                                                    var private_event_Time = Convert.ToDateTime(TimePicker.Time.ToString()).ToString("hh:mm:ss tt", culture); //Time
                                                    var private_event_Date = DatePicker.Date.ToString("MM", culture) + "/" + DatePicker.Date.ToString("dd", culture) + "/" + DatePicker.Date.ToString("yyyy", culture) + " " + Convert.ToDateTime(TimePicker.Time.ToString()).ToString("hh:mm:ss tt", culture); //Date
                                                    var private_event_Description = Description.Text;

                                                    try
                                                    {
                                                        private_event_startprice = Int32.Parse(EventPrice.Text);
                                                    }
                                                    catch
                                                    {
                                                        private_event_startprice = 0;
                                                    }

                                                    var private_event_gender = CrossSettings.Current.GetValueOrDefault("SelectedGender", String.Empty);
                                                    // Ages are declared fresh in this region, because
                                                    // the earlier locals belong to the chosen-minimum
                                                    // path.
                                                    var private_event_agemax = 0;
                                                    var private_event_agemin = 0;

                                                    if (MinAgePicker.Text.Length > 0)
                                                    {
                                                        private_event_agemin = Int32.Parse(MinAgePicker.Text);
                                                    }
                                                    if (private_event_agemin < 18)
                                                    {
                                                        MinAgeWarning.Text = "Guests must be at least 18!";
                                                        try { await Navigation.PopPopupAsync(); } catch { };
                                                        Content.IsEnabled = true;

                                                        return;
                                                    }
                                                    if (MaxAgePicker.Text.Length > 0)
                                                    {
                                                        private_event_agemax = Int32.Parse(MaxAgePicker.Text);
                                                    }
                                                    if (private_event_agemax < private_event_agemin)
                                                    {
                                                        MaxAgeWarning.Text = "Max age must be larger than Min age!";
                                                        try { await Navigation.PopPopupAsync(); } catch { };
                                                        Content.IsEnabled = true;

                                                        return;
                                                    }

                                                    var private_event_sizemax = Int32.Parse(MaxSizePicker.ItemsSource[MaxSizePicker.SelectedIndex].ToString());
                                                    // The default minimum replaces a picker lookup,
                                                    // since MinSizePicker has no selection on this path.
                                                    var private_event_sizemin = prompted_min_value;
                                                    var private_event_groupallowed = groupchecked;//true false, yes no

                                                    List<Guid> directfriends = new List<Guid>();
                                                    List<Guid> listfriends = new List<Guid>();
                                                    if (Application.Current.Properties.ContainsKey("FriendDict"))
                                                    {
                                                        Dictionary<Guid, CollectionFriendsList> CollectionFriendsList_Dictionary = new Dictionary<Guid, CollectionFriendsList>();
                                                        CollectionFriendsList_Dictionary = Application.Current.Properties["FriendDict"] as Dictionary<Guid, CollectionFriendsList>;
                                                        directfriends = CollectionFriendsList_Dictionary.Keys.Select(kvp => kvp).ToList();
                                                    }
                                                    if (Application.Current.Properties.ContainsKey("FriendListDict"))
                                                    {
                                                        Dictionary<Guid, CollectionFriendsList> CollectionFriendsList_Dictionary = new Dictionary<Guid, CollectionFriendsList>();
                                                        CollectionFriendsList_Dictionary = Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>;
                                                        listfriends = CollectionFriendsList_Dictionary.Keys.Select(kvp => kvp).ToList();
                                                    }
                                                    // Friend merging works the same way as in the
                                                    // chosen-minimum path: the keys of both dictionaries
                                                    // are combined and deduplicated, then joined with
                                                    // commas.
                                                    var allfriends = directfriends.Concat(listfriends).Distinct().ToList();
                                                    var private_event_ownerfriends = String.Join(",", allfriends.Distinct());

                                                    var OwnerFriendGroupId = System.Guid.Empty;//guid empty if no people, else return the guid to passvalue
                                                    if (allfriends.Count > 0)
                                                    {
                                                        OwnerFriendGroupId = System.Guid.NewGuid();
                                                    }
                                                    var PublicPrivate = "Private";//public private
                                                    var NewEventId = System.Guid.NewGuid();//neweventid

                                                    string extension = string.Empty;
                                                    try
                                                    {
                                                        extension = Path.GetExtension(photo.Path);
                                                    }
                                                    catch { }

                                                    string PictureURL = string.Empty;
                                                    if (extension != string.Empty)
                                                    {
                                                        PictureURL = await PrivateBlobStorageService.UploadPrivateBlob(photo.GetStream(), extension, NewEventId, String.Empty);
                                                    }
                                                    else
                                                    {
                                                        PictureURL = AppSettings.DefaultPrivateEventPicURL; //if picture not selected, use default
                                                    }

                                                    // Same request and result handling as in the
                                                    // chosen-minimum path, and on success the same
                                                    // absolute navigation to FlyoutTab.
                                                    if (await APIService.CreatePrivateEvent(NewEventId, ownerid, private_event_Name, private_event_Type, private_event_StreetAddress, private_event_City, private_event_State, private_event_Time, private_event_Date, private_event_Description, private_event_startprice, PictureURL, PublicPrivate, private_event_gender, private_event_sizemax, private_event_sizemin, private_event_agemax, private_event_agemin, private_event_groupallowed, private_event_ownerfriends, OwnerFriendGroupId) is Event)
                                                    {
                                                        CrossSettings.Current.AddOrUpdateValue("SelectedGender", ""); //delete settings to avoid conflicts
                                                        CrossSettings.Current.AddOrUpdateValue("event_picURL", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("EventType", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("EventAddress", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("EventCity", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("EventState", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("FriendsList", ""); //delete settings to avoid conflicts
                                                        CrossSettings.Current.AddOrUpdateValue("FriendsName", ""); //--
                                                        CrossSettings.Current.AddOrUpdateValue("FriendsPic", ""); //--
                                                        stream = null;
                                                        Content.IsEnabled = true;
                                                        await DisplayAlert("Success!", "Event created", "Continue");
                                                        try { await Navigation.PopPopupAsync(); } catch { };
                                                        await Navigation.PopAsync();
                                                        await Shell.Current.GoToAsync("//FlyoutTab");
                                                    }
                                                    else
                                                    {
                                                        Content.IsEnabled = true;
                                                        {
                                                            await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                                                            try { await Navigation.PopPopupAsync(); } catch { };
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Declining here also pops both the popup and this
                                                    // page.
                                                    Content.IsEnabled = true;
                                                    {
                                                        try { await Navigation.PopPopupAsync(); } catch { };
                                                        await Navigation.PopAsync();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Stored-gender path for the default-minimum region,
                                                // mirroring the stored-gender block of the
                                                // chosen-minimum path except that the minimum comes
                                                // from the first list entry.
                                                Content.IsEnabled = false;
                                                var ownerid = new Guid(Preferences.Get("user_id", String.Empty));
                                                var private_event_Name = EventTitle.Text;
                                                var private_event_Type = CrossSettings.Current.GetValueOrDefault("EventType", String.Empty);
                                                var private_event_StreetAddress = CrossSettings.Current.GetValueOrDefault("EventAddress", String.Empty);
                                                var private_event_City = CrossSettings.Current.GetValueOrDefault("EventCity", String.Empty);
                                                var private_event_State = CrossSettings.Current.GetValueOrDefault("EventState", String.Empty);
                                                var private_event_Time = Convert.ToDateTime(TimePicker.Time.ToString()).ToString("hh:mm:ss tt", culture); //Time
                                                var private_event_Date = DatePicker.Date.ToString("MM", culture) + "/" + DatePicker.Date.ToString("dd", culture) + "/" + DatePicker.Date.ToString("yyyy", culture) + " " + Convert.ToDateTime(TimePicker.Time.ToString()).ToString("hh:mm:ss tt", culture); //Date
                                                var private_event_Description = Description.Text;

                                                try
                                                {
                                                    private_event_startprice = Int32.Parse(EventPrice.Text);
                                                }
                                                catch
                                                {
                                                    private_event_startprice = 0;
                                                }

                                                var private_event_gender = CrossSettings.Current.GetValueOrDefault("SelectedGender", String.Empty);
                                                var private_event_agemin = 0;
                                                var private_event_agemax = 0;

                                                if (MinAgePicker.Text.Length > 0)
                                                {
                                                    private_event_agemin = Int32.Parse(MinAgePicker.Text);
                                                }
                                                // The same 18-or-older and max-at-least-min rules
                                                // are enforced before any upload happens.
                                                if (private_event_agemin < 18)
                                                {
                                                    MinAgeWarning.Text = "Guests must be at least 18!";
                                                    try { await Navigation.PopPopupAsync(); } catch { };
                                                    Content.IsEnabled = true;

                                                    return;
                                                }
                                                if (MaxAgePicker.Text.Length > 0)
                                                {
                                                    private_event_agemax = Int32.Parse(MaxAgePicker.Text);
                                                }
                                                if (private_event_agemax < private_event_agemin)
                                                {
                                                    MaxAgeWarning.Text = "Max age must be larger than Min age!";
                                                    try { await Navigation.PopPopupAsync(); } catch { };
                                                    Content.IsEnabled = true;

                                                    return;
                                                }

                                                var private_event_sizemax = Int32.Parse(MaxSizePicker.ItemsSource[MaxSizePicker.SelectedIndex].ToString());
                                                // The list-derived default minimum is sent as the
                                                // minimum group size.
                                                var private_event_sizemin = prompted_min_value;
                                                var private_event_groupallowed = groupchecked;//true false, yes no

                                                List<Guid> directfriends = new List<Guid>();
                                                List<Guid> listfriends = new List<Guid>();
                                                if (Application.Current.Properties.ContainsKey("FriendDict"))
                                                {
                                                    Dictionary<Guid, CollectionFriendsList> CollectionFriendsList_Dictionary = new Dictionary<Guid, CollectionFriendsList>();
                                                    CollectionFriendsList_Dictionary = Application.Current.Properties["FriendDict"] as Dictionary<Guid, CollectionFriendsList>;
                                                    directfriends = CollectionFriendsList_Dictionary.Keys.Select(kvp => kvp).ToList();
                                                }
                                                if (Application.Current.Properties.ContainsKey("FriendListDict"))
                                                {
                                                    Dictionary<Guid, CollectionFriendsList> CollectionFriendsList_Dictionary = new Dictionary<Guid, CollectionFriendsList>();
                                                    CollectionFriendsList_Dictionary = Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>;
                                                    listfriends = CollectionFriendsList_Dictionary.Keys.Select(kvp => kvp).ToList();
                                                }
                                                var allfriends = directfriends.Concat(listfriends).Distinct().ToList();
                                                var private_event_ownerfriends = String.Join(",", allfriends.Distinct());

                                                var OwnerFriendGroupId = System.Guid.Empty;//guid empty if no people, else return the guid to passvalue
                                                if (allfriends.Count > 0)
                                                {
                                                    OwnerFriendGroupId = System.Guid.NewGuid();
                                                }
                                                var PublicPrivate = "Private";//public private
                                                var NewEventId = System.Guid.NewGuid();//neweventid

                                                string extension = string.Empty;
                                                try
                                                {
                                                    extension = Path.GetExtension(photo.Path);
                                                }
                                                catch { }

                                                string PictureURL = string.Empty;
                                                if (extension != string.Empty)
                                                {
                                                    PictureURL = await PrivateBlobStorageService.UploadPrivateBlob(photo.GetStream(), extension, NewEventId, String.Empty);
                                                }
                                                else
                                                {
                                                    PictureURL = AppSettings.DefaultPrivateEventPicURL; //if picture not selected, use default
                                                }

                                                // A successful result blanks the draft keys and
                                                // navigates to FlyoutTab, while a failed one keeps
                                                // the form and shows the alert.
                                                if (await APIService.CreatePrivateEvent(NewEventId, ownerid, private_event_Name, private_event_Type, private_event_StreetAddress, private_event_City, private_event_State, private_event_Time, private_event_Date, private_event_Description, private_event_startprice, PictureURL, PublicPrivate, private_event_gender, private_event_sizemax, private_event_sizemin, private_event_agemax, private_event_agemin, private_event_groupallowed, private_event_ownerfriends, OwnerFriendGroupId) is Event)
                                                {
                                                    CrossSettings.Current.AddOrUpdateValue("SelectedGender", ""); //delete settings to avoid conflicts
                                                    CrossSettings.Current.AddOrUpdateValue("event_picURL", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("EventType", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("EventAddress", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("EventCity", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("EventState", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("FriendsList", ""); //delete settings to avoid conflicts
                                                    CrossSettings.Current.AddOrUpdateValue("FriendsName", ""); //--
                                                    CrossSettings.Current.AddOrUpdateValue("FriendsPic", ""); //--
                                                    stream = null;
                                                    Content.IsEnabled = true;
                                                    await DisplayAlert("Success!", "Event created", "Continue");
                                                    try { await Navigation.PopPopupAsync(); } catch { };
                                                    await Navigation.PopAsync();
                                                    await Shell.Current.GoToAsync("//FlyoutTab");
                                                }
                                                else
                                                {
                                                    Content.IsEnabled = true;
                                                    {
                                                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                                                        try { await Navigation.PopPopupAsync(); } catch { };
                                                    }
                                                }
                                            }


                                        }
                                        else
                                        {
                                            // Generic message when the combined check fails in the
                                            // default-minimum region.
                                            Content.IsEnabled = true;
                                            try { await Navigation.PopPopupAsync(); } catch { };
                                            FinalWarning.Text = "Some information is missing";
                                        }
                                    }
                                    else
                                    {
                                        // Reached in the default-minimum region when one of the
                                        // four type and location keys was never stored.
                                        Content.IsEnabled = true;
                                        try { await Navigation.PopPopupAsync(); } catch { };
                                        FinalWarning.Text = "Some information is missing";
                                    }
                                    #endregion
                                }
                            }
                            else
                            {
                                // Reached when no max group size was selected.
                                Content.IsEnabled = true;
                                try { await Navigation.PopPopupAsync(); } catch { };
                                FinalWarning.Text = "Some information is missing";
                            }
                        }
                        else
                        {
                            Content.IsEnabled = true;
                            // Detected terms are masked in both fields for the user to replace.
                            // The message goes to PublicEventWarning, the same label the public
                            // handler uses.
                            Description.Text = filter.CensorString(Description.Text);
                            EventTitle.Text = filter.CensorString(EventTitle.Text);
                            try { await Navigation.PopPopupAsync(); } catch { };
                            PublicEventWarning.Text = "Please replace all censored terms in your event description and/or title";
                        }
                    }
                    else
                    {
                        // Length failure: the popup is popped first, then an alert states both
                        // minimums.
                        try { await Navigation.PopPopupAsync(); } catch { };
                        Content.IsEnabled = true;
                        await DisplayAlert("Oops!", "Event Description must be at least 50 characters and event name must be at least 5 characters", "Go back");
                    }
                }
                else
                {
                    // Empty title or description: the popup is popped before the alert is shown.
                    try { await Navigation.PopPopupAsync(); } catch { };
                    Content.IsEnabled = true;
                    await DisplayAlert("Oops!", "Please enter an event description and/or event name", "Go back");
                }
                #endregion
            }
            else
            {
                // No popup was pushed on the signed-out path, so nothing is popped.
                Content.IsEnabled = true;
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
            }
            // Final re-enable for paths that fall through. The early returns re-enable the page
            // before leaving.
            Content.IsEnabled = true;
        }
    }
}

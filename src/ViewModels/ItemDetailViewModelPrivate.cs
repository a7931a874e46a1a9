/*
 * Loads one private event's details and exposes them to a Xamarin.Forms page as bindable
 * properties. The constructor wires LoadEventDetailCommand to LoadPrivateEventId. That method
 * reads the user id from Preferences and the event id from the "BrowseToEvent" setting, then calls
 * APIService.GetPrivateEventDetail. It copies the event and owner fields into properties whose
 * setters raise change notifications through SetProperty, shortening the day and time text for
 * display along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.Views;
using Xamarin.Essentials;
using Plugin.Settings;

namespace FenleRen.ViewModels
{
    /// <summary>
    /// Shell navigation copies a query parameter named EventId into the EventId property.
    /// </summary>
    [QueryProperty(nameof(EventId), nameof(EventId))]
    public class ItemDetailViewModelPrivate : BaseViewModel
    {
        public Guid eventId;
        /// <summary>
        /// These are backing fields for the bindable properties below; writing a field directly
        /// skips the change notification that its property setter raises.
        /// </summary>
        public string name, type, address, city, state, citystate, time, day, daytime, description;
        public int price;
        public string PublicPrivate;

        public List<User> eventfriends;

        public string picURL, ownerpicURL;

        public ImageSource EventPicSource;

        public int groupallowed, agemin, agemax, groupmin, groupmax;

        public string genderlist;

        public ImageSource OwnerPicSource;

        public string ownername;

        public int itemcount { get; set; }

        public ItemDetailViewModelPrivate()
        {
            Title = "Event details";
            // The command wraps the async loader so a bound view can start a load without awaiting
            // it itself.
            LoadEventDetailCommand = new Command(async () => await LoadPrivateEventId());
        }

        public Guid Id { get; set; }

        public Command LoadEventDetailCommand { get; }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string Type
        {
            get => type;
            set => SetProperty(ref type, value);
        }

        public string Address
        {
            get => address;
            set => SetProperty(ref address, value);
        }

        public string City
        {
            get => city;
            set => SetProperty(ref city, value);
        }

        public string State
        {
            get => state;
            set => SetProperty(ref state, value);
        }

        public string CityState
        {
            get => citystate;
            set => SetProperty(ref citystate, value);
        }

        public string Time
        {
            get => time;
            set => SetProperty(ref time, value);
        }

        public string Day
        {
            get => day;
            set => SetProperty(ref day, value);
        }

        public string DayTime
        {
            get => daytime;
            set => SetProperty(ref daytime, value);
        }

        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        public int Price
        {
            get => price;
            set => SetProperty(ref price, value);
        }

        public string PicURL
        {
            get => picURL;
            set => SetProperty(ref picURL, value);
        }

        public int GroupAllowed
        {
            get => groupallowed;
            set => SetProperty(ref groupallowed, value);
        }

        public int AgeMin
        {
            get => agemin;
            set => SetProperty(ref agemin, value);
        }

        public int AgeMax
        {
            get => agemax;
            set => SetProperty(ref agemax, value);
        }

        public int GroupMin
        {
            get => groupmin;
            set => SetProperty(ref groupmin, value);
        }

        public int GroupMax
        {
            get => groupmax;
            set => SetProperty(ref groupmax, value);
        }

        public string GenderList
        {
            get => genderlist;
            set => SetProperty(ref genderlist, value);
        }

        public string OwnerName
        {
            get => ownername;
            set => SetProperty(ref ownername, value);
        }

        public string OwnerPicURL
        {
            get => ownerpicURL;
            set => SetProperty(ref ownerpicURL, value);
        }

        /// <summary>
        /// The setter stores the value without SetProperty, so no change notification is raised
        /// when Shell assigns it.
        /// </summary>
        public Guid EventId
        {
            get
            {
                return eventId;
            }
            set
            {
                eventId = value;
            }

        }

        /// <summary>
        /// Only sets IsBusy to true; nothing in this class sets it back to false.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
        }

        public async Task LoadPrivateEventId()
        {
            // A missing or malformed stored id makes Guid.Parse throw here, outside the try block,
            // so that exception reaches the command instead of the catch below.
            Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            // The event id is read from the "BrowseToEvent" setting, not from the EventId
            // property.
            Guid id = Guid.Parse(CrossSettings.Current.GetValueOrDefault("BrowseToEvent", string.Empty));

            // Properties are assigned one at a time. Any exception partway through is swallowed by
            // the empty catch, leaving earlier properties updated and later ones holding their old
            // values.
            try
            {
                // A null response leaves every property unchanged.
                RootObjectPrivateEventDetail response = await APIService.GetPrivateEventDetail(userId, id);
                if (response != null)
                {
                    Id = response.selectedevent.id;
                    Name = response.selectedevent.private_event_Name;
                    Type = response.selectedevent.private_event_Type;
                    Address = response.selectedevent.private_event_StreetAddress;
                    City = response.selectedevent.private_event_City;
                    State = response.selectedevent.private_event_State;
                    // For example, the city "Austin" and the state "TX" give "Austin, TX".
                    CityState = response.selectedevent.private_event_City + ", " + response.selectedevent.private_event_State;
                    // Time keeps at most its first five characters, so "18:30:00" becomes "18:30",
                    // while "9:00" is kept as it is.
                    if (response.selectedevent.private_event_Time.Length > 5)
                        Time = response.selectedevent.private_event_Time.Substring(0, 5);
                    else
                        Time = response.selectedevent.private_event_Time;
                    // Day keeps only the text before the first space, so "Sat 12am" becomes "Sat".
                    if (response.selectedevent.private_event_Day.Contains(" "))
                        Day = response.selectedevent.private_event_Day.Split(' ')[0];
                    else
                        Day = response.selectedevent.private_event_Day;
                    // Both parts are trimmed only when both need it; otherwise the raw values are
                    // joined, so day "Sat" with time "18:30:00" gives "Sat 18:30:00".
                    if (response.selectedevent.private_event_Time.Length > 5 && response.selectedevent.private_event_Day.Contains(" "))
                        DayTime = response.selectedevent.private_event_Day.Split(' ')[0] + " " + response.selectedevent.private_event_Time.Substring(0, 5);
                    else
                        DayTime = response.selectedevent.private_event_Day + " " + response.selectedevent.private_event_Time;
                    Description = response.selectedevent.private_event_Description;
                    // Price takes the event's start price.
                    Price = response.selectedevent.private_event_startprice;
                    PicURL = response.selectedevent.private_event_picURL;
                    GroupAllowed = response.selectedevent.private_event_groupallowed;
                    AgeMin = response.selectedevent.private_event_agemin;
                    AgeMax = response.selectedevent.private_event_agemax;
                    // GroupMin and GroupMax come from the event's size bounds.
                    GroupMin = response.selectedevent.private_event_sizemin;
                    GroupMax = response.selectedevent.private_event_sizemax;
                    GenderList = response.selectedevent.private_event_gender;
                    // The owner's first name and picture come from ownerInfo, not from
                    // selectedevent.
                    OwnerName = response.ownerInfo.user_FirstName;
                    OwnerPicURL = response.ownerInfo.user_picURL;
                    // PublicPrivate is a plain field, so this assignment raises no change
                    // notification.
                    PublicPrivate = response.selectedevent.PublicPrivate;
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}

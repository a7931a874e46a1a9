/*
 * Backs the owner's event screens by paging current and past events from APIService into two
 * bindable collections. It also keeps the full Private_Event records in ListOwnerEvents for the
 * detail pages. The load methods reset the lastDate/lastId cursor and fetch the first page. The
 * load-more methods pass the last shown item's date and id as the next cursor and stop once the
 * server's reported item count is reached. Handlers registered in the constructor keep the display
 * items and raw records in step with removals and edits sent from the detail pages. Selecting an
 * item stores its raw record in Application.Current.Properties and navigates to the current or
 * past detail page, whose Disappearing hook can drop the event from the lists.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.IO;

namespace FenleRen.ViewModels
{
    public class OwnerViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for SelectedOwnerEvent; ClearLists writes it directly, so resetting it
        /// there bypasses the setter and its navigation call.
        /// </summary>
        private CollectionOwnerEvents _selectedOwnerEvent;
        /// <summary>
        /// Total count of current events reported by the server with the first page;
        /// ExecuteLoadMoreOwnerEventsCommand stops fetching once OwnerEvents.Count equals it.
        /// </summary>
        public int itemcount { get; set; }
        /// <summary>
        /// Total count of past events reported with the first past page; more past pages are
        /// fetched only while it is greater than PastOwnerEvents.Count.
        /// </summary>
        public int pastitemcount { get; set; }

        /// <summary>
        /// Display items for current events, rebuilt from the server records with shortened day and
        /// time strings.
        /// </summary>
        public ObservableCollection<CollectionOwnerEvents> OwnerEvents { get; }
        public ObservableCollection<CollectionOwnerEvents> PastOwnerEvents { get; }
        public Command LoadOwnerEventsCommand { get; }
        public Command LoadMoreOwnerEventsCommand { get; }
        public Command LoadPastOwnerEventsCommand { get; }
        public Command LoadMorePastOwnerEventsCommand { get; }
        public Command AddEventCommand { get; }
        public Command<CollectionOwnerEvents> OwnerEventTapped { get; }

        /// <summary>
        /// Paging cursor sent to the API as a string: "now" for a first page, otherwise the last
        /// display item's fullDate. Current and past loads both write it, just before their own
        /// request.
        /// </summary>
        public string lastDate { get; set; }
        /// <summary>
        /// Id half of the paging cursor, paired with lastDate; Guid.Empty when requesting a first
        /// page.
        /// </summary>
        public Guid lastId { get; set; }
        /// <summary>
        /// Raw server records for both current and past events, used for detail-page lookups and
        /// updated by the edit handlers; ClearLists is the only place it is emptied.
        /// </summary>
        public List<Private_Event> ListOwnerEvents = new List<Private_Event>();

        public OwnerViewModel()
        {
            Title = "Browse events";
            // "hh" and "tt" give a 12-hour clock with an AM/PM designator; the date separator and
            // designator come from the current culture.
            lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
            lastId = Guid.Empty;
            OwnerEvents = new ObservableCollection<CollectionOwnerEvents>();
            PastOwnerEvents = new ObservableCollection<CollectionOwnerEvents>();
            // Each command wraps an async loader; when run through the command, the returned
            // collection is discarded and only the bound collections change.
            LoadOwnerEventsCommand = new Command(async () => await ExecuteLoadOwnerEventsCommand());
            LoadMoreOwnerEventsCommand = new Command(async () => await ExecuteLoadMoreOwnerEventsCommand());
            LoadPastOwnerEventsCommand = new Command(async () => await ExecuteLoadPastOwnerEventsCommand());
            LoadMorePastOwnerEventsCommand = new Command(async () => await ExecuteLoadMorePastOwnerEventsCommand());
            OwnerEventTapped = new Command<CollectionOwnerEvents>(OnOwnerEventSelected);
            AddEventCommand = new Command(OnAddEvent);

            //used if an event is deleted from event detail
            MessagingCenter.Subscribe<Private_Event>(this, "RemoveOwnerEvent", (value) =>
            {
                // If no display item has the sent id, FirstOrDefault yields null and Remove(null)
                // just returns false. ListOwnerEvents and PastOwnerEvents are left as they are.
                Guid removeid = value.id;
                var removeitem2 = OwnerEvents.Where(u => u.id == removeid).FirstOrDefault();
                OwnerEvents.Remove(removeitem2);
            });

            //used if an event is approved from event detail
            MessagingCenter.Subscribe<Private_Event>(this, "MatchedEvent", (value) =>
            {
                // Same removal as for a deleted event, applied when the detail page reports the
                // event as matched.
                Guid removeid = value.id;
                var removeitem2 = OwnerEvents.Where(u => u.id == removeid).FirstOrDefault();
                OwnerEvents.Remove(removeitem2);
            });

            //edit event from event detail page
            MessagingCenter.Subscribe<Private_Event>(this, "EditOwnerEvent", (value) =>
            {
                try
                {
                    // Every line repeats the lookup by id. If the id is not in OwnerEvents, this
                    // first dereference throws, and the empty catch ends the handler, so neither
                    // the ListOwnerEvents updates nor the reload message run.
                    OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Name = value.private_event_Name;
                    OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_startprice = value.private_event_startprice;
                    OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Type = value.private_event_Type;

                    // Keeps only the text before the first space, so a day sent as a date plus a
                    // time shows just the date part, matching the load methods.
                    if (value.private_event_Day.Contains(" "))
                    {
                        OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Day = value.private_event_Day.Split(' ')[0];
                    }
                    else
                    {
                        OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Day = value.private_event_Day;
                    }
                    // Strings longer than 10 characters are sliced as "hh:mm:ss tt". For example,
                    // "07:30:00 PM" becomes "07:30" + ' ' + "PM" = "07:30 PM". Shorter strings are
                    // kept unchanged.
                    if (value.private_event_Time.Length > 10)
                    {
                        OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Time = value.private_event_Time.Substring(0, 5) + ' ' + value.private_event_Time.Substring(9, 2);
                    }
                    else
                    {
                        OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Time = value.private_event_Time;
                    }
                    // fullDate and fullTime keep the unshortened values; fullDate is read back as
                    // the paging cursor, so it must stay in the server's format.
                    OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().fullDate = value.private_event_Day;
                    OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().fullTime = value.private_event_Time;

                    // Rebuilt as "City, State" in the same way as the load methods, because the
                    // display item holds only the joined string.
                    OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_CityState = value.private_event_City + ", " + value.private_event_State;
                    OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().EventPicURL = value.private_event_picURL;
                    // The lambda is a stream factory, so the WebClient download runs when the
                    // image source opens the stream, not during this assignment.
                    OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().EventPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(value.private_event_picURL)));

                    // The raw record is updated too, so the next selection hands the edited values
                    // to the detail page; City and State stay separate fields here.
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Name = value.private_event_Name;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_startprice = value.private_event_startprice;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Type = value.private_event_Type;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Day = value.private_event_Day;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Time = value.private_event_Time;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_City = value.private_event_City;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_State = value.private_event_State;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_picURL = value.private_event_picURL;
                    // Notifies subscribers of "ReloadOwnerPage"; it is reached only when every
                    // lookup above found the event.
                    MessagingCenter.Send<string>("True", "ReloadOwnerPage");
                }
                catch { }
            });

            //edit event prefs from event detail page
            MessagingCenter.Subscribe<Private_Event>(this, "EditOwnerEventPrefs", (value) =>
            {
                try
                {
                    // Of these preferences, only groupallowed is copied to the display item. The
                    // raw lookups come first, so a missing raw record throws before any display
                    // change.
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_agemin = value.private_event_agemin;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_agemax = value.private_event_agemax;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_sizemin = value.private_event_sizemin;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_sizemax = value.private_event_sizemax;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_gender = value.private_event_gender;
                    // If the event is in ListOwnerEvents but not in OwnerEvents, for example a
                    // past event, this throws and the groupallowed raw update and the reload
                    // message are skipped.
                    OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_groupallowed = value.private_event_groupallowed;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_groupallowed = value.private_event_groupallowed;
                    MessagingCenter.Send<string>("True", "ReloadOwnerPage");
                }
                catch { }
            });

            MessagingCenter.Subscribe<Private_Event>(this, "EditOwnerEventFriends", (value) =>
            {
                try
                {
                    // Updates the raw record, then the display item; no reload message is sent for
                    // a friend-group change.
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().OwnerFriendGroupId = value.OwnerFriendGroupId;
                    OwnerEvents.Where(u => u.id == value.id).FirstOrDefault().OwnerFriendGroupId = value.OwnerFriendGroupId;
                }
                catch { }
            });

            //edit event description from event detail page
            MessagingCenter.Subscribe<Private_Event>(this, "EditOwnerEventDescription", (value) =>
            {
                try
                {
                    // The description lives only in the raw record, so no display item is touched.
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_Description = value.private_event_Description;
                    MessagingCenter.Send<string>("True", "ReloadOwnerPage");
                }
                catch { }
            });

            //edit event address from event detail page
            MessagingCenter.Subscribe<Private_Event>(this, "EditOwnerEventAddress", (value) =>
            {
                try
                {
                    // Only the raw record changes; the display item's joined CityState is not
                    // rebuilt by this handler.
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_StreetAddress = value.private_event_StreetAddress;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_City = value.private_event_City;
                    ListOwnerEvents.Where(u => u.id == value.id).FirstOrDefault().private_event_State = value.private_event_State;
                    MessagingCenter.Send<string>("True", "ReloadOwnerPage");
                }
                catch { }
            });
        }

        /// <summary>
        /// True when at least one current event is loaded.
        /// </summary>
        public bool ExecuteCheckOwnerEventsCommand()
        {
            if (OwnerEvents.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when at least one past event is loaded.
        /// </summary>
        public bool ExecuteCheckPastOwnerEventsCommand()
        {
            if (PastOwnerEvents.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Empties all three lists and clears the selection field without going through the setter,
        /// so no navigation check runs. The cursor and item counts are left alone because each
        /// first-page load resets the cursor itself.
        /// </summary>
        public void ClearLists()
        {
            OwnerEvents.Clear();
            PastOwnerEvents.Clear();
            ListOwnerEvents.Clear();
            _selectedOwnerEvent = null;
        }


        //Gets events that user has created
        public async Task<ObservableCollection<CollectionOwnerEvents>> ExecuteLoadOwnerEventsCommand()
        {
            // IsBusy stays set for the whole request and is reset in finally on every path,
            // including errors and early null returns.
            IsBusy = true;

            try
            {
                // The display list is emptied before the request, so a failed or empty response
                // leaves it empty; ListOwnerEvents is not cleared here and keeps appending.
                OwnerEvents.Clear();
                lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                lastId = Guid.Empty;

                // If the stored user id is missing or not a Guid, Guid.Parse throws and the catch
                // below returns null.
                RootObjectOwnerEvents ownerevents = await APIService.GetAllOwnerEvents(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastDate, lastId);
                // A null response or an empty page returns null and leaves itemcount at its
                // previous value.
                if (ownerevents != null && ownerevents.ownerevents.Count() != 0)
                {
                    // The total is taken only from the first page and later bounds
                    // ExecuteLoadMoreOwnerEventsCommand.
                    itemcount = ownerevents.itemcount;

                    // Each record goes into both lists: unchanged into ListOwnerEvents, and
                    // reshaped into a display item.
                    foreach (Private_Event element in ownerevents.ownerevents)
                    {
                        ListOwnerEvents.Add(element);

                        string day = element.private_event_Day;
                        if (element.private_event_Day.Contains(" "))
                        {
                            day = element.private_event_Day.Split(' ')[0];
                        }
                        string time = element.private_event_Time;
                        if (element.private_event_Time.Length > 10)
                        {
                            time = element.private_event_Time.Substring(0, 5) + ' ' + element.private_event_Time.Substring(9, 2);
                        }

                        // Current display items carry OwnerFriendGroupId, which the friend-group
                        // handler later updates; the past loaders do not copy it.
                        OwnerEvents.Add(new CollectionOwnerEvents
                        {
                            id = element.id,
                            OwnerFriendGroupId = element.OwnerFriendGroupId,
                            private_event_Name = element.private_event_Name,
                            private_event_Type = element.private_event_Type,
                            private_event_CityState = element.private_event_City + ", " + element.private_event_State,
                            fullDate = element.private_event_Day,
                            fullTime = element.private_event_Time,
                            private_event_Time = time,
                            private_event_Day = day,
                            private_event_startprice = element.private_event_startprice,
                            private_event_groupallowed = element.private_event_groupallowed,
                            EventPicURL = element.private_event_picURL,
                            EventPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(element.private_event_picURL)))
                        });
                    }

                    OwnerEvents.Distinct();
                    // Returns the same bound collection instance that the view already observes.
                    return OwnerEvents;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The exception only goes to debug output; callers get null, the same as for an
                // empty result.
                Debug.WriteLine(ex);
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<ObservableCollection<CollectionOwnerEvents>> ExecuteLoadMoreOwnerEventsCommand()
        {
            // Stops when the loaded count equals the server total. For example, itemcount 25 with
            // 25 items shown returns null at once. If the list is empty while itemcount is
            // nonzero, Last() throws and the catch returns null.
            if (itemcount == OwnerEvents.Count())
            {
                return null;
            }
            IsBusy = true;

            try
            {
                // The cursor comes from the last display item: its raw fullDate string and its id
                // are sent back to the same endpoint used for the first page.
                lastDate = OwnerEvents.Last().fullDate;
                lastId = OwnerEvents.Last().id;
                RootObjectOwnerEvents ownerevents = await APIService.GetAllOwnerEvents(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastDate, lastId);
                if (ownerevents != null && ownerevents.ownerevents.Count() != 0)
                {
                    // The new page is appended after the existing items, so the list order follows
                    // the order in which the server returns pages.
                    foreach (Private_Event element in ownerevents.ownerevents)
                    {
                        ListOwnerEvents.Add(element);

                        string day = element.private_event_Day;
                        if (element.private_event_Day.Contains(" "))
                        {
                            day = element.private_event_Day.Split(' ')[0];
                        }

                        string time = element.private_event_Time;
                        if (element.private_event_Time.Length > 10)
                        {
                            time = element.private_event_Time.Substring(0, 5) + ' ' + element.private_event_Time.Substring(9, 2);
                        }

                        OwnerEvents.Add(new CollectionOwnerEvents
                        {
                            id = element.id,
                            OwnerFriendGroupId = element.OwnerFriendGroupId,
                            private_event_Name = element.private_event_Name,
                            private_event_Type = element.private_event_Type,
                            private_event_CityState = element.private_event_City + ", " + element.private_event_State,
                            fullDate = element.private_event_Day,
                            fullTime = element.private_event_Time,
                            private_event_Time = time,
                            private_event_Day = day,
                            private_event_startprice = element.private_event_startprice,
                            private_event_groupallowed = element.private_event_groupallowed,
                            EventPicURL = element.private_event_picURL,
                            EventPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(element.private_event_picURL)))
                        });
                    }

                    OwnerEvents.Distinct();
                    // Subscribers of "ReloadCvOwner" are notified only after a non-empty page has
                    // been appended.
                    MessagingCenter.Send<string>("True", "ReloadCvOwner");
                    return OwnerEvents;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        //Gets past events that user has created
        public async Task<ObservableCollection<CollectionOwnerEvents>> ExecuteLoadPastOwnerEventsCommand()
        {
            // IsBusy is reset in finally whatever the outcome.
            IsBusy = true;

            try
            {
                // Overwriting the shared cursor does not disturb current-event paging, because
                // each load-more recomputes the cursor from its own list's last item.
                PastOwnerEvents.Clear();
                lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                lastId = Guid.Empty;

                // Same cursor arguments as the current-event request, sent to the past-events
                // endpoint.
                RootObjectOwnerEvents ownerevents = await APIService.GetPastOwnerEvents(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastDate, lastId);
                if (ownerevents != null && ownerevents.ownerevents.Count() != 0)
                {
                    // Past total, checked later by ExecuteLoadMorePastOwnerEventsCommand.
                    pastitemcount = ownerevents.itemcount;
                    foreach (Private_Event element in ownerevents.ownerevents)
                    {
                        // Past records go into the same ListOwnerEvents as current ones, so
                        // selection and edits find them there.
                        ListOwnerEvents.Add(element);

                        string day = element.private_event_Day;
                        if (element.private_event_Day.Contains(" "))
                        {
                            day = element.private_event_Day.Split(' ')[0];
                        }

                        string time = element.private_event_Time;
                        if (element.private_event_Time.Length > 10)
                        {
                            time = element.private_event_Time.Substring(0, 5) + ' ' + element.private_event_Time.Substring(9, 2);
                        }

                        // Past display items omit OwnerFriendGroupId, which is therefore left at
                        // its default.
                        PastOwnerEvents.Add(new CollectionOwnerEvents
                        {
                            id = element.id,
                            private_event_Name = element.private_event_Name,
                            private_event_Type = element.private_event_Type,
                            private_event_CityState = element.private_event_City + ", " + element.private_event_State,
                            fullDate = element.private_event_Day,
                            fullTime = element.private_event_Time,
                            private_event_Time = time,
                            private_event_Day = day,
                            private_event_startprice = element.private_event_startprice,
                            private_event_groupallowed = element.private_event_groupallowed,
                            EventPicURL = element.private_event_picURL,
                            EventPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(element.private_event_picURL)))
                        });
                    }

                    PastOwnerEvents.Distinct();
                    return PastOwnerEvents;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<ObservableCollection<CollectionOwnerEvents>> ExecuteLoadMorePastOwnerEventsCommand()
        {
            // Fetches only while the server total exceeds the loaded count. For example,
            // pastitemcount 40 with 20 shown fetches the next page, while 40 with 40 returns null.
            if (pastitemcount > PastOwnerEvents.Count())
            {
                IsBusy = true;

                try
                {
                    // The next-page cursor is the last past item's raw date string and id.
                    lastDate = PastOwnerEvents.Last().fullDate;
                    lastId = PastOwnerEvents.Last().id;
                    RootObjectOwnerEvents ownerevents = await APIService.GetPastOwnerEvents(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastDate, lastId);
                    if (ownerevents != null && ownerevents.ownerevents.Count() != 0)
                    {
                        foreach (Private_Event element in ownerevents.ownerevents)
                        {
                            ListOwnerEvents.Add(element);

                            string day = element.private_event_Day;
                            if (element.private_event_Day.Contains(" "))
                            {
                                day = element.private_event_Day.Split(' ')[0];
                            }

                            string time = element.private_event_Time;
                            if (element.private_event_Time.Length > 10)
                            {
                                time = element.private_event_Time.Substring(0, 5) + ' ' + element.private_event_Time.Substring(9, 2);
                            }

                            PastOwnerEvents.Add(new CollectionOwnerEvents
                            {
                                id = element.id,
                                private_event_Name = element.private_event_Name,
                                private_event_Type = element.private_event_Type,
                                private_event_CityState = element.private_event_City + ", " + element.private_event_State,
                                fullDate = element.private_event_Day,
                                fullTime = element.private_event_Time,
                                private_event_Time = time,
                                private_event_Day = day,
                                private_event_startprice = element.private_event_startprice,
                                private_event_groupallowed = element.private_event_groupallowed,
                                EventPicURL = element.private_event_picURL,
                                EventPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(element.private_event_picURL)))
                            });
                        }

                        PastOwnerEvents.Distinct();
                        // Subscribers of "ReloadCvPastOwner" are notified after a non-empty page
                        // is appended.
                        MessagingCenter.Send<string>("True", "ReloadCvPastOwner");
                        return PastOwnerEvents;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }
            else
            {
                // Returned when every reported past event is already loaded.
                return null;
            }
        }
        /// <summary>
        /// Clearing the selection goes through the setter, and OnOwnerEventSelected returns at once
        /// on null, so this never navigates.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
            SelectedOwnerEvent = null;
        }

        /// <summary>
        /// The setter stores the value and then calls OnOwnerEventSelected, so assigning a row
        /// navigates to its detail page; the call is made even when the value is unchanged.
        /// </summary>
        public CollectionOwnerEvents SelectedOwnerEvent
        {
            get => _selectedOwnerEvent;
            set
            {
                SetProperty(ref _selectedOwnerEvent, value);
                OnOwnerEventSelected(value);
            }
        }

        private async void OnAddEvent(object obj)
        {
            // Navigates to the Shell route "CreateEvent".
            await Shell.Current.GoToAsync("CreateEvent");
        }

        public async void OnOwnerEventSelected(CollectionOwnerEvents ownerevent)
        {
            // A null item, as when the selection is cleared, does nothing.
            if (ownerevent == null)
                return;
            // Finds the raw server record for the tapped item; if none exists, null is still
            // stored for the detail page.
            var viewmodel = ListOwnerEvents.Where(u => u.id == ownerevent.id).FirstOrDefault();
            // The detail pages get the record through the "OwnerEventDetail" entry in
            // Application.Current.Properties.
            Application.Current.Properties["OwnerEventDetail"] = viewmodel;
            // Removes the friend dictionaries left from an earlier detail visit before opening a
            // new one.
            if (Application.Current.Properties.ContainsKey("FriendDict"))
                Application.Current.Properties.Remove("FriendDict");
            if (Application.Current.Properties.ContainsKey("FriendListDict"))
                Application.Current.Properties.Remove("FriendListDict");

            // The current list is checked first; an id found in neither list stores the record but
            // does not navigate.
            if (OwnerEvents.Where(u => u.id == ownerevent.id).Any())
            {
                // The Disappearing handler reads eventId and changeownertask from this page
                // instance at the moment it disappears.
                OwnerDetailPage ownerdetailpage = new OwnerDetailPage();
                ownerdetailpage.Disappearing += (sender2, e2) =>
                {
                    CheckEventDeleted(ownerdetailpage.eventId, ownerdetailpage.changeownertask);
                };
                // The query value is the record's ToString() result interpolated into the route.
                await Shell.Current.GoToAsync($"{nameof(OwnerDetailPage)}?{"privateevent"}={viewmodel}");
            }
            else if (PastOwnerEvents.Where(u => u.id == ownerevent.id).Any())
            {
                // Past events open the past detail page, with the same deletion check on
                // Disappearing.
                OwnerDetailPagePast ownerdetailpage = new OwnerDetailPagePast();
                ownerdetailpage.Disappearing += (sender2, e2) =>
                {
                    CheckEventDeleted(ownerdetailpage.eventId, ownerdetailpage.changeownertask);
                };
                await Shell.Current.GoToAsync($"{nameof(OwnerDetailPagePast)}?{"privateevent"}={viewmodel}");
            }
        }

        /// <summary>
        /// Does nothing unless check is true. Otherwise it removes the event from ListOwnerEvents,
        /// then from whichever display list holds it, checking the current list first. Removing a
        /// null raw item when the id is unknown just returns false.
        /// </summary>
        private void CheckEventDeleted(Guid eventid, bool check)
        {
            if (check)
            {
                var removeditem = ListOwnerEvents.Where(u => u.id == eventid).FirstOrDefault();
                ListOwnerEvents.Remove(removeditem);

                if (OwnerEvents.Where(u => u.id == eventid).Any())
                {
                    var removeitem2 = OwnerEvents.Where(u => u.id == eventid).FirstOrDefault();
                    OwnerEvents.Remove(removeitem2);
                }
                else if (PastOwnerEvents.Where(u => u.id == eventid).Any())
                {
                    var removeitem2 = PastOwnerEvents.Where(u => u.id == eventid).FirstOrDefault();
                    PastOwnerEvents.Remove(removeitem2);
                }
                
            }
        }
    }
}

/*
 * Backs the event browsing screen with two lists, public and private events. Each list has four
 * loaders that call APIService: a full load, a load-more page, a keyword search and a keyword
 * load-more. On success, every loader maps server rows into display items, shortens their dates
 * and times, collapses duplicates by id and replaces the list, and most then send a ReloadCv
 * message so listeners can rebind. Paging state is shared across all loaders: lastDate and lastId
 * form the cursor sent to the server, and pubitemcount and privitemcount hold the server's totals
 * that gate further pages. The user id, city and state come from Preferences in the constructor
 * and again in OnAppearing, and choosing an event stores its id in settings and navigates to the
 * detail page.
 */
using FenleRen.Models;
using FenleRen.Services;
using System;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using FenleRen.Views;
using Xamarin.Forms;
using System.Windows.Input;
using Xamarin.Essentials;
using FFImageLoading;
using FFImageLoading.Transformations;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.CommunityToolkit.Extensions;
using System.IO;
using System.Net.Sockets;

namespace FenleRen.ViewModels
{
    /// <summary>
    /// IsBusy, Title, SetProperty and OnPropertyChanged are used here without being declared in
    /// this class, so they come from BaseViewModel or its bases.
    /// </summary>
    public class ItemsViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for SelectedPublicEvent, written through SetProperty so the setter can
        /// also start navigation.
        /// </summary>
        private CollectionPublicEvents _selectedPublicEvent;
        private CollectionPrivateEvents _selectedPrivateEvent;

        /// <summary>
        /// Total number of matching public events reported by the server on the last full or
        /// keyword load. The public load-more methods run only while this exceeds
        /// PublicEvents.Count.
        /// </summary>
        public int pubitemcount { get; set; }
        /// <summary>
        /// Private counterpart of pubitemcount, set only by the private full and keyword loads and
        /// read by the private load-more methods.
        /// </summary>
        public int privitemcount { get; set; }

        /// <summary>
        /// Sent with every request after being trimmed and lowercased. It is refilled from
        /// Preferences only while empty or null, so a cached value is kept across later refreshes.
        /// </summary>
        public string user_City;
        public string user_State;
        /// <summary>
        /// Guid.Empty when no valid user_id is stored; that value also decides whether the city and
        /// state lookup runs at all.
        /// </summary>
        public Guid userId;

        /// <summary>
        /// Reassigned to a new list by every successful load and by the dedupe step. As a plain
        /// auto-property it raises no change notification, which is why the loaders send
        /// ReloadCvPublic.
        /// </summary>
        public List<CollectionPublicEvents> PublicEvents { get; set; }
        public Command LoadPublicEventsCommand { get; }
        public Command LoadMorePublicEventsCommand { get; }
        public Command LoadPublicEventsKeywordsCommand { get; }
        public Command LoadMorePublicEventsKeywordsCommand { get; }
        public Command AddEventCommand { get; }
        public Command<CollectionPublicEvents> PublicEventTapped { get; }

        public List<CollectionPrivateEvents> PrivateEvents { get; set; }
        public Command LoadPrivateEventsCommand { get; }
        public Command LoadMorePrivateEventsCommand { get; }
        public Command LoadPrivateEventsKeywordsCommand { get; }
        public Command LoadMorePrivateEventsKeywordsCommand { get; }
        public Command<CollectionPrivateEvents> PrivateEventTapped { get; }
        public ICommand PublicRefreshCommand { get; }
        public ICommand PrivateRefreshCommand { get; }

        /// <summary>
        /// Date half of the paging cursor: the raw fullDate of the last shown item before a
        /// load-more, or the current time for a first page. An empty or null value makes the next
        /// full load substitute the current time.
        /// </summary>
        public string lastDate { get; set; }
        /// <summary>
        /// Id half of the paging cursor, taken from the same last item as lastDate; Guid.Empty for
        /// a first page.
        /// </summary>
        public Guid lastId { get; set; }

        /// <summary>
        /// Filter values passed to the filtered endpoints when filters is true. Both start as
        /// "none", which is also the default the full loaders use when called without them.
        /// </summary>
        public string event_type { get; set; }
        public string event_time { get; set; }
        public bool filters { get; set; }

        /// <summary>
        /// Search text read by the keyword commands at the moment they run.
        /// </summary>
        public string keywords { get; set; }

        public List<string> listFilters = new List<string>();

        public ItemsViewModel()
		{
			Title = "Browse events";

            PublicEvents = new List<CollectionPublicEvents>();

            // The initial cursor is now, formatted month first with a 12-hour clock and an AM/PM
            // designator from the current culture, so five past seven in the evening gives a time
            // part of 07:05:00 PM.
            lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
            lastId = Guid.Empty;

            // Each lambda reads filters, event_time and event_type when the command executes, not
            // when it is built, so setting those properties first changes the request. The
            // returned list is discarded; the view learns of new data through MessagingCenter.
            LoadPublicEventsCommand = new Command(async () => await ExecuteLoadPublicEventsCommand(filters, event_time, event_type));
            LoadMorePublicEventsCommand = new Command(async () => await ExecuteLoadMorePublicEventsCommand(filters, event_time, event_type));
            LoadPublicEventsKeywordsCommand = new Command(async () => await ExecuteLoadPublicEventsKeywordsCommand(keywords));
            LoadMorePublicEventsKeywordsCommand = new Command(async () => await ExecuteLoadMorePublicEventsKeywordsCommand(keywords));
            // Runs the same handler as the SelectedPublicEvent setter, with the tapped event as
            // the command parameter.
            PublicEventTapped = new Command<CollectionPublicEvents>(OnPublicEventSelected);

            AddEventCommand = new Command(OnAddEvent);

            // These are assigned after the commands are built. That still works because the
            // command lambdas read the fields only at execution time.
            event_time = "none";
            event_type = "none";

            PrivateEvents = new List<CollectionPrivateEvents>();
            LoadPrivateEventsCommand = new Command(async () => await ExecuteLoadPrivateEventsCommand(filters, event_time, event_type));
            LoadMorePrivateEventsCommand = new Command(async () => await ExecuteLoadMorePrivateEventsCommand(filters, event_time, event_type));
            LoadPrivateEventsKeywordsCommand = new Command(async () => await ExecuteLoadPrivateEventsKeywordsCommand(keywords));
            LoadMorePrivateEventsKeywordsCommand = new Command(async () => await ExecuteLoadMorePrivateEventsKeywordsCommand(keywords));
            PrivateEventTapped = new Command<CollectionPrivateEvents>(OnPrivateEventSelected);

            // Pull-to-refresh reruns the full load; its finally block sets IsRefreshing back to
            // false, which stops the refresh indicator bound to it.
            PublicRefreshCommand = new Command(async () => await ExecuteLoadPublicEventsCommand(filters, event_time, event_type));
            PrivateRefreshCommand = new Command(async () => await ExecuteLoadPrivateEventsCommand(filters, event_time, event_type));

            try
            {
                // When no id is stored or the stored id is malformed, Guid.Parse throws and the
                // catch falls back to Guid.Empty, so a logged-out user never stops construction.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            //MASK user_City & user_State user profile city and state saved in preferences
            //NOT NULL IF USER DETAILS EXIST(ONLY IF USER DETAILS EXIST)
            if (userId != Guid.Empty) // IF USER LOGGED IN
            {
                // The non-short-circuit | evaluates both comparisons, which is harmless because ==
                // on a null string does not throw. The Preferences default is an empty string, so
                // the Trim below always has a non-null value once this branch has run.
                if (user_City == string.Empty | user_City == null) {
                    user_City = Preferences.Get("user_City", string.Empty);
                }

                // Normalizes for the server, for example " Springfield " becomes "springfield".
                // When no user is logged in this block is skipped and the field stays null.
                user_City = user_City.Trim().ToLower();

                if (user_State == string.Empty | user_State == null)
                {
                    user_State = Preferences.Get("user_State", string.Empty);
                }

                user_State = user_State.Trim().ToLower();
            }

            // The message carries an event id as a string, which must parse as a Guid or
            // Guid.Parse throws inside the handler. After dedupe there is at most one item with
            // that id; it is removed and ReloadCvPublic is sent. An unknown id changes nothing and
            // sends no message.
            MessagingCenter.Subscribe<string>(this, "UpdateItemsPagePublic", (value) =>
            {
                if (PublicEvents.Where(u => u.id == Guid.Parse(value)).Any())
                {
                    CollectionPublicEvents ps = PublicEvents.Where((CollectionPublicEvents u) => u.id == Guid.Parse(value)).FirstOrDefault();
                    PublicEvents.Remove(ps);
                    MessagingCenter.Send("true", "ReloadCvPublic");
                }
            });

            // Same removal for the private list, answered with ReloadCvPrivate.
            MessagingCenter.Subscribe<string>(this, "UpdateItemsPagePrivate", (value) =>
            {
                if (PrivateEvents.Where(u => u.id == Guid.Parse(value)).Any())
                {
                    CollectionPrivateEvents ps = PrivateEvents.Where((CollectionPrivateEvents u) => u.id == Guid.Parse(value)).FirstOrDefault();
                    PrivateEvents.Remove(ps);
                    MessagingCenter.Send("true", "ReloadCvPrivate");
                }
            });

            // Reloads private events with no filters, whatever the current filters, event_time and
            // event_type are. The full load already sends ReloadCvPrivate when it succeeds, so on
            // success listeners receive it twice.
            MessagingCenter.Subscribe<string>(this, "ReloadItemsPagePrivate", async (value) =>
            {
                await ExecuteLoadPrivateEventsCommand(false, "none", "none");

                MessagingCenter.Send("true", "ReloadCvPrivate");
            });
        }

        /// <summary>
        /// Clears both selections so that selecting the same event again still fires navigation. It
        /// also re-reads the user id, so logging in or out after construction is picked up.
        /// </summary>
        public void OnAppearing()
        {
            // IsBusy is only raised here; the loaders' finally blocks are what set it back to
            // false.
            IsBusy = true;

            // These assignments go through the setters, whose handlers return at once on null, so
            // no navigation starts.
            SelectedPublicEvent = null;
            SelectedPrivateEvent = null;

            try
            {
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            //MASK user_City & user_State user profile city and state saved in preferences
            //NOT NULL IF USER DETAILS EXIST(ONLY IF USER DETAILS EXIST)
            if (userId != Guid.Empty) // IF USER LOGGED IN
            {
                // Because the field is refilled only while empty, a city cached by an earlier call
                // is kept even if the stored preference has since changed.
                if (user_City == string.Empty | user_City == null)
                {
                    user_City = Preferences.Get("user_City", string.Empty);
                }

                user_City = user_City.Trim().ToLower();

                if (user_State == string.Empty | user_State == null)
                {
                    user_State = Preferences.Get("user_State", string.Empty);
                }

                user_State = user_State.Trim().ToLower();
            }
        }

        bool isRefreshing;
        /// <summary>
        /// Bound refresh flag. It raises a change notification on every set, even when the value
        /// does not change.
        /// </summary>
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// True when at least one public event is loaded; it reads only the current list and makes
        /// no request.
        /// </summary>
        public bool ExecuteCheckPublicEventsCommand()
        {


            if (PublicEvents.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when at least one private event is loaded; it makes no request.
        /// </summary>
        public bool ExecuteCheckPrivateEventsCommand()
        {
            if (PrivateEvents.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Starts a fresh public list. It clears PublicEvents, asks the plain or filtered endpoint
        /// for a page from the cursor, maps and dedupes the rows, records the server total, clears
        /// the cursor and returns the list. It returns null for a null or empty response or any
        /// exception, and in those cases PublicEvents stays the new empty list.
        /// </summary>
        public async Task<List<CollectionPublicEvents>> ExecuteLoadPublicEventsCommand(bool filterTF, string event_time = "none", string event_type = "none")
        {
            IsBusy = true;

            try
            {

	            // Cleared before the request, so a failed or empty response leaves no public
	            // events shown rather than the previous ones.
	            PublicEvents = new List<CollectionPublicEvents>();
                RootObjectPublicEvents allevents2 = new RootObjectPublicEvents();

                if (!filterTF)
                {
                    // A cursor cleared by an earlier load is replaced with the current time. A
                    // lastDate that is still set, for example after a failed load-more, is sent
                    // unchanged.
                    if (lastDate == string.Empty | lastDate == null)
                    {
                        lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    }

                    allevents2 = await APIService.GetAllPublicEvents(userId, user_City, user_State, lastDate, lastId);
                }
                else
                {
                    if(lastDate == string.Empty | lastDate == null){
                        lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    }

                    allevents2 = await APIService.GetAllPublicEventsFilter(userId, user_City, user_State, lastDate, lastId, event_time, event_type);
                }

                // A null response and an empty page both return null without touching
                // pubitemcount.
                if (allevents2 != null && allevents2.selectedevent2.Count != 0)
                {
                    // Only the full and keyword loads record the server total; the load-more
                    // methods compare against the value set here.
                    pubitemcount = allevents2.itemcount;

                    foreach (var element in allevents2.selectedevent2)
                    {
                        // Keeps only the text before the first space, so a date followed by a time
                        // of day loses the time. A value without a space is kept whole.
                        string fixDate = element.date;
                        if (element.date.Contains(" "))
                        {
                            fixDate = element.date.Split(' ')[0];
                        }

                        // Longer values are cut to hours and minutes plus the AM/PM suffix:
                        // "07:30:00 PM" has 11 characters and gives "07:30" + " " + "PM" = "07:30
                        // PM". Values of 10 characters or fewer pass through unchanged.
                        string fixTime = element.time;
                        if(element.time.Length > 10)
                        {
                            fixTime = element.time.Substring(0, 5) + " " + element.time.Substring(9, 2);
                        }
                        

                        // fullDate and fullTime keep the raw server strings, because load-more
                        // reads the last item's fullDate as its cursor; date and time are the
                        // shortened display forms. groupAllowed is always 0 for public items. The
                        // image factory captures this iteration's element and downloads picURL
                        // only when the image source opens the stream, not while the list is
                        // built.
                        PublicEvents.Add(new CollectionPublicEvents
                        {
                            name = element.name,
                            PriceString = "$" + element.price,
                            CityState = element.city + ", " + element.state,
                            type = element.type,
                            address = element.address,
                            description = element.description,
                            fullDate = element.date,
                            fullTime = element.time,
                            date = fixDate,
                            time = fixTime,
                            picURL = element.picURL,
                            groupAllowed = 0,
                            id = element.id,
                            PublicPrivate = element.PublicPrivate,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.picURL)))
                        });
                    }

                    PublicEvents.Distinct();
                    // GroupBy keeps groups in order of first appearance and First takes the
                    // earliest item, so duplicate ids collapse to their first copy with list order
                    // kept: ids A, B, A become A, B.
                    PublicEvents = PublicEvents.GroupBy(x => x.id).Select(x => x.First()).ToList();

                    // Clearing the cursor makes the next full load start from the current time
                    // again; load-more sets its own cursor from the last item.
                    lastDate = string.Empty;
                    lastId = Guid.Empty;

                    // Sent only after the list has been replaced, so listeners see the final
                    // deduped list.
                    MessagingCenter.Send("True", "ReloadCvPublic");

                    return PublicEvents;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including network or parsing failures and a null selectedevent2,
                // is caught and reported as null.
                return null;
            }
            finally
            {
                // Runs on every path, including the null returns, so the busy and refreshing flags
                // are always reset.
                IsBusy = false;
                IsRefreshing = false;
            }
        }
        /// <summary>
        /// Appends the next page of public events after the last one loaded, using that item's
        /// fullDate and id as the cursor. It runs only while pubitemcount exceeds
        /// PublicEvents.Count: with a total of 45 and 20 loaded it requests more, and with 45
        /// loaded it returns null without a request.
        /// </summary>
        public async Task<List<CollectionPublicEvents>> ExecuteLoadMorePublicEventsCommand(bool filterTF, string event_time, string event_type)
        {
            if (this.pubitemcount > this.PublicEvents.Count)
            {
                IsBusy = true;

                try
                {
                    // Last() throws on an empty list, for example after a failed full load cleared
                    // it while pubitemcount was still positive. The catch then returns null.
                    lastDate = PublicEvents.Last().fullDate;
                    lastId = PublicEvents.Last().id;

                    RootObjectPublicEvents allevents2 = new RootObjectPublicEvents();

                    if (!filterTF)
                    {
                        allevents2 = await APIService.GetAllPublicEvents(userId, user_City, user_State, lastDate, lastId);
                    }
                    else
                    {
                        allevents2 = await APIService.GetAllPublicEventsFilter(userId, user_City, user_State, lastDate, lastId, event_time, event_type);
                    }

                    // Unlike in the full load, an empty page passes this check. The loop then adds
                    // nothing, but the list is still rebuilt and ReloadCvPublic is still sent.
                    if (allevents2 != null)
                    {
                        foreach (var element in allevents2.selectedevent2)
                        {
                            string fixDate = element.date;
                            if (element.date.Contains(" "))
                            {
                                fixDate = element.date.Split(' ')[0];
                            }

                            string fixTime = element.time;
                            if (element.time.Length > 10)
                            {
                                fixTime = element.time.Substring(0, 5) + " " + element.time.Substring(9, 2);
                            }

                            PublicEvents.Add(new CollectionPublicEvents
                            {
                                name = element.name,
                                PriceString = "$" + element.price,
                                CityState = element.city + ", " + element.state,
                                type = element.type,
                                address = element.address,
                                description = element.description,
                                fullDate = element.date,
                                fullTime = element.time,
                                date = fixDate,
                                time = fixTime,
                                picURL = element.picURL,
                                groupAllowed = 0,
                                id = element.id,
                                PublicPrivate = element.PublicPrivate,
                                EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.picURL)))
                            });
                        }

                        // Consecutive pages can overlap at the cursor, and collapsing by id keeps
                        // the copy that was already shown.
                        PublicEvents = PublicEvents.GroupBy(x => x.id).Select(x => x.First()).ToList();

                        // Cleared only on success; when the request throws, the cursor copied from
                        // the last item stays set.
                        lastDate = string.Empty;
                        lastId = Guid.Empty;

                        MessagingCenter.Send("True", "ReloadCvPublic");

                        return PublicEvents;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                    IsRefreshing = false;
                }
            }

            // Reached when every event the server reported is already loaded.
            return null;
        }
        /// <summary>
        /// Starts a fresh keyword search over public events and records the server total that
        /// keyword load-more compares against. Null, empty and failing responses behave as in the
        /// full load and leave PublicEvents empty.
        /// </summary>
        public async Task<List<CollectionPublicEvents>> ExecuteLoadPublicEventsKeywordsCommand(string keywords)
        {
            IsBusy = true;

            try
            {
                PublicEvents = new List<CollectionPublicEvents>();

                RootObjectPublicEvents allevents2 = new RootObjectPublicEvents();

                // Unlike in the full load, the cursor date is reset to the current time
                // unconditionally, so a search never starts from an older cursor. lastId is sent
                // as it currently stands.
                lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"); 
                allevents2 = await APIService.GetKeywordsPublicEvents(userId, user_City, user_State, lastDate, lastId, keywords);

                if (allevents2 != null && allevents2.selectedevent2.Count != 0)
                {
                    pubitemcount = allevents2.itemcount;

                    foreach (var element in allevents2.selectedevent2)
                    {
                        string fixDate = element.date;
                        if (element.date.Contains(" "))
                        {
                            fixDate = element.date.Split(' ')[0];
                        }

                        string fixTime = element.time;
                        if (element.time.Length > 10)
                        {
                            fixTime = element.time.Substring(0, 5) + " " + element.time.Substring(9, 2);
                        }

                        PublicEvents.Add(new CollectionPublicEvents
                        {
                            name = element.name,
                            PriceString = "$" + element.price,
                            CityState = element.city + ", " + element.state,
                            type = element.type,
                            address = element.address,
                            description = element.description,
                            fullDate = element.date,
                            fullTime = element.time,
                            date = fixDate,
                            time = fixTime,
                            picURL = element.picURL,
                            groupAllowed = 0,
                            id = element.id,
                            PublicPrivate = element.PublicPrivate,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.picURL)))
                        });
                    }

                    PublicEvents.Distinct();
                    PublicEvents = PublicEvents.GroupBy(x => x.id).Select(x => x.First()).ToList();

                    lastDate = string.Empty;
                    lastId = Guid.Empty;

                    MessagingCenter.Send("True", "ReloadCvPublic");

                    return PublicEvents;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
                IsRefreshing = false;
            }
        }
        /// <summary>
        /// Next page of the keyword search, gated by pubitemcount in the same way as the unfiltered
        /// load-more. The full and keyword loads share that counter, so it reflects whichever of
        /// them ran last.
        /// </summary>
        public async Task<List<CollectionPublicEvents>> ExecuteLoadMorePublicEventsKeywordsCommand(string keywords)
        {
            if (this.pubitemcount > this.PublicEvents.Count)
            {
                IsBusy = true;

                try
                {
                    // Same cursor as the unfiltered load-more: the raw date and id of the last
                    // item, which throws and returns null on an empty list.
                    lastDate = PublicEvents.Last().fullDate;
                    lastId = PublicEvents.Last().id;

                    RootObjectPublicEvents allevents2 = new RootObjectPublicEvents();

                    allevents2 = await APIService.GetKeywordsPublicEvents(userId, user_City, user_State, lastDate, lastId, keywords);

                    // An empty page passes this check as well, so ReloadCvPublic is still sent
                    // with an unchanged list.
                    if (allevents2 != null)
                    {
                        foreach (var element in allevents2.selectedevent2)
                        {
                            string fixDate = element.date;
                            if (element.date.Contains(" "))
                            {
                                fixDate = element.date.Split(' ')[0];
                            }

                            string fixTime = element.time;
                            if (element.time.Length > 10)
                            {
                                fixTime = element.time.Substring(0, 5) + " " + element.time.Substring(9, 2);
                            }

                            PublicEvents.Add(new CollectionPublicEvents
                            {
                                name = element.name,
                                PriceString = "$" + element.price,
                                CityState = element.city + ", " + element.state,
                                type = element.type,
                                address = element.address,
                                description = element.description,
                                fullDate = element.date,
                                fullTime = element.time,
                                date = fixDate,
                                time = fixTime,
                                picURL = element.picURL,
                                groupAllowed = 0,
                                id = element.id,
                                PublicPrivate = element.PublicPrivate,
                                EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.picURL)))
                            });
                        }

                        PublicEvents = PublicEvents.GroupBy(x => x.id).Select(x => x.First()).ToList();

                        lastDate = string.Empty;
                        lastId = Guid.Empty;

                        MessagingCenter.Send("True", "ReloadCvPublic");

                        return PublicEvents;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                    IsRefreshing = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Private counterpart of the full load. It also sends the user's stored age and gender,
        /// copies groupAllowed from the server instead of setting 0, and leaves lastDate and lastId
        /// at the values used for this request rather than clearing them.
        /// </summary>
        public async Task<List<CollectionPrivateEvents>> ExecuteLoadPrivateEventsCommand(bool filterTF, string event_time = "none", string event_type = "none")
        {
            IsBusy = true;
            try
            {
                PrivateEvents = new List<CollectionPrivateEvents>();

                // Read from Preferences on each call rather than cached, so a profile change
                // affects the next request; missing keys fall back to the empty default.
                string user_Age = Preferences.Get("user_Age", string.Empty);
                string user_Gender = Preferences.Get("user_Gender", string.Empty);
                // Spaces become underscores before sending, so "Prefer not to say" becomes
                // "Prefer_not_to_say".
                user_Gender = user_Gender.Replace(" ", "_");

                RootObjectPrivateEvents allevents2 = new RootObjectPrivateEvents();

                if (!filterTF)
                {
                    if (lastDate == string.Empty | lastDate == null)
                    {
                        lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    }

                    allevents2 = await APIService.GetAllPrivateEvents(userId, user_City, user_State, user_Age, user_Gender, lastDate, lastId);
                }
                else
                {
                    if (lastDate == string.Empty | lastDate == null){
                        lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    }

                    allevents2 = await APIService.GetAllPrivateEventsFilter(userId, user_City, user_State, user_Age, user_Gender, lastDate, lastId, event_time, event_type);
                }

                // A null response or an empty page returns null and leaves PrivateEvents as the
                // new empty list.
                if (allevents2 != null && allevents2.selectedevent2.Count != 0)
                {
                    // Recorded here and in the keyword load only; private load-more compares
                    // against it.
                    privitemcount = allevents2.itemcount;

                    foreach (var element in allevents2.selectedevent2)
                    {
                        string fixDate = element.date;
                        if (element.date.Contains(" "))
                        {
                            fixDate = element.date.Split(' ')[0];
                        }

                        string fixTime = element.time;
                        if (element.time.Length > 10)
                        {
                            fixTime = element.time.Substring(0, 5) + " " + element.time.Substring(9, 2);
                        }

                        // groupAllowed comes from the server here, whereas public items always get
                        // 0.
                        PrivateEvents.Add(new CollectionPrivateEvents
                        {
                            name = element.name,
                            PriceString = "$" + element.price,
                            address = element.address,
                            description = element.description,
                            CityState = element.city + ", " + element.state,
                            type = element.type,
                            fullDate = element.date,
                            fullTime = element.time,
                            date = fixDate,
                            time = fixTime,
                            picURL = element.picURL,
                            groupAllowed = element.groupAllowed,
                            id = element.id,
                            PublicPrivate = element.PublicPrivate,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.picURL)))
                        });
                    }

                    PrivateEvents.Distinct();
                    // Collapses duplicate ids to their first copy, keeping order, as in the public
                    // loaders.
                    PrivateEvents = PrivateEvents.GroupBy(x => x.id).Select(x => x.First()).ToList();

                    MessagingCenter.Send("True", "ReloadCvPrivate");

                    return PrivateEvents;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
	            return null;
            }
            finally
            {
                IsBusy = false;
                IsRefreshing = false;
            }
        }
        /// <summary>
        /// Appends the next page of private events after the last loaded one, gated by
        /// privitemcount. Unlike the public load-more, an empty page returns null without sending
        /// ReloadCvPrivate.
        /// </summary>
        public async Task<List<CollectionPrivateEvents>> ExecuteLoadMorePrivateEventsCommand(bool filterTF, string event_time, string event_type)
        {
            if (this.privitemcount > this.PrivateEvents.Count)
            {
                IsBusy = true;

                try
                {
                    string user_Age = Preferences.Get("user_Age", string.Empty);
                    string user_Gender = Preferences.Get("user_Gender", string.Empty);
                    user_Gender = user_Gender.Replace(" ", "_");

                    // The cursor comes from the raw date and id of the last item; on an empty list
                    // Last() throws and the catch returns null.
                    lastDate = PrivateEvents.Last().fullDate;
                    lastId = PrivateEvents.Last().id;

                    RootObjectPrivateEvents allevents2 = new RootObjectPrivateEvents();

                    if (!filterTF)
                    {
                        allevents2 = await APIService.GetAllPrivateEvents(userId, user_City, user_State, user_Age, user_Gender, lastDate, lastId);
                    }
                    else
                    {
                        allevents2 = await APIService.GetAllPrivateEventsFilter(userId, user_City, user_State, user_Age, user_Gender, lastDate, lastId, event_time, event_type);
                    }

                    if (allevents2 != null  && allevents2.selectedevent2.Count != 0)
                    {
                        foreach (var element in allevents2.selectedevent2)
                        {
                            string fixDate = element.date;
                            if (element.date.Contains(" "))
                            {
                                fixDate = element.date.Split(' ')[0];
                            }

                            string fixTime = element.time;
                            if (element.time.Length > 10)
                            {
                                fixTime = element.time.Substring(0, 5) + " " + element.time.Substring(9, 2);
                            }

                            PrivateEvents.Add(new CollectionPrivateEvents
                            {
                                name = element.name,
                                PriceString = "$" + element.price,
                                address = element.address,
                                description = element.description,
                                CityState = element.city + ", " + element.state,
                                type = element.type,
                                fullDate = element.date,
                                fullTime = element.time,
                                date = fixDate,
                                time = fixTime,
                                picURL = element.picURL,
                                groupAllowed = element.groupAllowed,
                                id = element.id,
                                PublicPrivate = element.PublicPrivate,
                                EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.picURL)))
                            });
                        }

                        PrivateEvents = PrivateEvents.GroupBy(x => x.id).Select(x => x.First()).ToList();

                        MessagingCenter.Send("True", "ReloadCvPrivate");

                        return PrivateEvents;
                    }

                    // Reached for a null response or an empty page.
                    return null;
                }
                catch (Exception ex)
                {
                    return null;
                }
                finally
                {
                    // Cleared in finally, so the cursor is reset whether the page loaded, came
                    // back empty or threw, and also on the null return for an empty page.
                    lastDate = string.Empty;
                    lastId = Guid.Empty;

                    IsBusy = false;
                    IsRefreshing = false;
                }
            }

            return null;
        }
        /// <summary>
        /// Fresh keyword search over private events, sending age and gender like the other private
        /// loaders. As in the private full load, the cursor is not cleared afterwards.
        /// </summary>
        public async Task<List<CollectionPrivateEvents>> ExecuteLoadPrivateEventsKeywordsCommand(string keywords)
        {
            IsBusy = true;
            try
            {
                PrivateEvents = new List<CollectionPrivateEvents>();

                string user_Age = Preferences.Get("user_Age", string.Empty);
                string user_Gender = Preferences.Get("user_Gender", string.Empty);
                user_Gender = user_Gender.Replace(" ", "_");

                // Reset unconditionally, so a search starts from the current time with whatever
                // lastId currently holds.
                lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");

                RootObjectPrivateEvents allevents2 = new RootObjectPrivateEvents();

                allevents2 = await APIService.GetKeywordsPrivateEvents(userId, user_City, user_State, user_Age, user_Gender, lastDate, lastId, keywords);

                if (allevents2 != null && allevents2.selectedevent2.Count != 0)
                {
                    // The keyword total overwrites any total from the plain private load, so the
                    // next load-more is gated by the search results.
                    privitemcount = allevents2.itemcount;

                    foreach (var element in allevents2.selectedevent2)
                    {
                        string fixDate = element.date;
                        if (element.date.Contains(" "))
                        {
                            fixDate = element.date.Split(' ')[0];
                        }

                        string fixTime = element.time;
                        if (element.time.Length > 10)
                        {
                            fixTime = element.time.Substring(0, 5) + " " + element.time.Substring(9, 2);
                        }

                        PrivateEvents.Add(new CollectionPrivateEvents
                        {
                            name = element.name,
                            PriceString = "$" + element.price,
                            address = element.address,
                            description = element.description,
                            CityState = element.city + ", " + element.state,
                            type = element.type,
                            fullDate = element.date,
                            fullTime = element.time,
                            date = fixDate,
                            time = fixTime,
                            picURL = element.picURL,
                            groupAllowed = element.groupAllowed,
                            id = element.id,
                            PublicPrivate = element.PublicPrivate,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.picURL)))
                        });
                    }

                    PrivateEvents.Distinct();
                    PrivateEvents = PrivateEvents.GroupBy(x => x.id).Select(x => x.First()).ToList();

                    MessagingCenter.Send("True", "ReloadCvPrivate");

                    return PrivateEvents;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
                IsRefreshing = false;
            }
        }
        /// <summary>
        /// Keyword load-more for private events. It is gated by privitemcount and clears the cursor
        /// in finally, like the private load-more.
        /// </summary>
        public async Task<List<CollectionPrivateEvents>> ExecuteLoadMorePrivateEventsKeywordsCommand(string keywords)
        {
            if (this.privitemcount > this.PrivateEvents.Count)
            {
                IsBusy = true;

                try
                {
                    string user_Age = Preferences.Get("user_Age", string.Empty);
                    string user_Gender = Preferences.Get("user_Gender", string.Empty);
                    user_Gender = user_Gender.Replace(" ", "_");

                    lastDate = PrivateEvents.Last().fullDate;
                    lastId = PrivateEvents.Last().id;

                    RootObjectPrivateEvents allevents2 = new RootObjectPrivateEvents();

                    allevents2 = await APIService.GetKeywordsPrivateEvents(userId, user_City, user_State, user_Age, user_Gender, lastDate, lastId, keywords);

                    // An empty page skips the rebuild and the ReloadCvPrivate message and falls
                    // through to the null return.
                    if (allevents2 != null && allevents2.selectedevent2.Count != 0)
                    {
                        foreach (var element in allevents2.selectedevent2)
                        {
                            string fixDate = element.date;
                            if (element.date.Contains(" "))
                            {
                                fixDate = element.date.Split(' ')[0];
                            }

                            string fixTime = element.time;
                            if (element.time.Length > 10)
                            {
                                fixTime = element.time.Substring(0, 5) + " " + element.time.Substring(9, 2);
                            }

                            PrivateEvents.Add(new CollectionPrivateEvents
                            {
                                name = element.name,
                                PriceString = "$" + element.price,
                                address = element.address,
                                description = element.description,
                                CityState = element.city + ", " + element.state,
                                type = element.type,
                                fullDate = element.date,
                                fullTime = element.time,
                                date = fixDate,
                                time = fixTime,
                                picURL = element.picURL,
                                groupAllowed = element.groupAllowed,
                                id = element.id,
                                PublicPrivate = element.PublicPrivate,
                                EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.picURL)))
                            });
                        }

                        PrivateEvents = PrivateEvents.GroupBy(x => x.id).Select(x => x.First()).ToList();

                        MessagingCenter.Send("True", "ReloadCvPrivate");

                        return PrivateEvents;
                    }

                    return null;
                }
                catch (Exception ex)
                {
                    return null;
                }
                finally
                {
                    lastDate = string.Empty;
                    lastId = Guid.Empty;

                    IsBusy = false;
                    IsRefreshing = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Assigning an event, for example from a bound list selection, stores it and then starts
        /// navigation to its details. SetProperty runs first, so the stored selection is already
        /// updated when the handler runs.
        /// </summary>
        public CollectionPublicEvents SelectedPublicEvent
        {
            get => _selectedPublicEvent;
            set
            {
                SetProperty(ref _selectedPublicEvent, value);
                OnPublicEventSelected(value);
            }
        }

        public CollectionPrivateEvents SelectedPrivateEvent
        {
            get => _selectedPrivateEvent;
            set
            {
                SetProperty(ref _selectedPrivateEvent, value);
                OnPrivateEventSelected(value);
            }
        }

        /// <summary>
        /// Navigates to the route named after the CreateEvent type.
        /// </summary>
        private async void OnAddEvent(object obj)
        {
            await Shell.Current.GoToAsync(nameof(CreateEvent));
        }

        /// <summary>
        /// Shared by the tap command and the SelectedPublicEvent setter. Because it is async void,
        /// callers do not wait for navigation to finish.
        /// </summary>
        public async void OnPublicEventSelected(CollectionPublicEvents publicevent)
        {
            if (publicevent == null)
                return;

            // Removes the two friend entries from Application properties before opening the event;
            // the ContainsKey checks skip keys that were never set.
            if (Application.Current.Properties.ContainsKey("FriendDict"))
            {
                Application.Current.Properties.Remove("FriendDict"); 
            }

            if (Application.Current.Properties.ContainsKey("FriendListDict"))
            {
                Application.Current.Properties.Remove("FriendListDict");
            }

            // The id and a "Public" marker are saved in settings as well as passed in the route
            // query, so a reader of either source gets the event.
            CrossSettings.Current.AddOrUpdateValue("BrowseToEvent", publicevent.id.ToString());
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");

            // This will push the ItemDetailPage onto the navigation stack
            await Shell.Current.GoToAsync($"{nameof(ItemDetailPage)}?{nameof(ItemDetailViewModel.eventId)}={publicevent.id}");
        }

        /// <summary>
        /// Private counterpart of OnPublicEventSelected, differing only in the "Private" marker it
        /// stores.
        /// </summary>
        public async void OnPrivateEventSelected(CollectionPrivateEvents privateevent)
        {
            if (privateevent == null)
                return;

            if (Application.Current.Properties.ContainsKey("FriendDict"))
            {
                Application.Current.Properties.Remove("FriendDict");
            }

            if (Application.Current.Properties.ContainsKey("FriendListDict"))
            {
                Application.Current.Properties.Remove("FriendListDict");
            }

            // The id is saved both in settings and in the route query; "Private" tells readers of
            // the setting which kind of event was opened.
            CrossSettings.Current.AddOrUpdateValue("BrowseToEvent", privateevent.id.ToString());
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Private");

            // This will push the ItemDetailPage onto the navigation stack
            await Shell.Current.GoToAsync($"{nameof(ItemDetailPage)}?{nameof(ItemDetailViewModel.eventId)}={privateevent.id}");
        }
    }
}

/*
 * Keeps the signed-in user's interest lists for a browse screen: active, paused and past public
 * ones, and current and past private ones. Each list is filled a page at a time from APIService,
 * using the user id stored in Preferences. A first-page load clears its list and records the
 * server's total count. The matching load-more call uses the last item's fullDate and Eventid as
 * the cursor and stops once the list holds that total. MessagingCenter messages delete,
 * pause/resume or reload entries and are answered with ReloadCv messages. Selecting an entry
 * stores its id in settings and navigates through Shell to the detail page for the list that holds
 * it.
 */
using FenleRen.Models;
using FenleRen.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using FenleRen.Views;
using Plugin.Settings;
using Plugin.InAppBilling;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using System.Globalization;

namespace FenleRen.ViewModels
{
    /// <summary>
    /// Derives from BaseViewModel, which supplies the Title, IsBusy and SetProperty members used
    /// below. The lists are plain List&lt;T&gt; and are often replaced by new list objects, so
    /// changes are announced by the ReloadCv messages sent here rather than by collection events.
    /// </summary>
    public class InterestsViewModel : BaseViewModel
    {

        #region Vars
        /// <summary>
        /// Backing field for SelectedPublicInterest. ClearLists sets it to null directly, and
        /// OnAppearing sets it to null through the property.
        /// </summary>
        private CollectionPublicInt _selectedPublicInterest;
        /// <summary>
        /// Backing field for SelectedPrivateInterest, handled the same way as the public one.
        /// </summary>
        private CollectionPrivateInt _selectedPrivateInterest;
        public bool AlreadyCheckCredits { get; set; }

        public bool EnoughCredits { get; set; }
        /// <summary>
        /// pubitemcount through pastprivitemcount each hold the total the server reported on the
        /// last successful first-page load of one list. The matching load-more method stops
        /// fetching once that list's Count equals it. An empty or failed first-page load leaves the
        /// old total in place.
        /// </summary>
        public int pubitemcount { get; set; }
        public int privitemcount { get; set; }
        public int pausedpubitemcount { get; set; }
        public int pastpubitemcount { get; set; }
        public int pastprivitemcount { get; set; }
        /// <summary>
        /// Active public interests, kept in server order after de-duplication by Eventid. Only the
        /// PauseStartPublicInt handler re-sorts this list, by date, when it moves an item back in.
        /// </summary>
        public List<CollectionPublicInt> PublicInterests { get; set; }
        /// <summary>
        /// Public interests from the paused endpoint, plus items moved here by PauseStartPublicInt.
        /// </summary>
        public List<CollectionPublicInt> PausedPublicInterests { get; set; }
        /// <summary>
        /// Public interests from the past endpoint; PauseStartPublicInt never adds to or removes
        /// from this list.
        /// </summary>
        public List<CollectionPublicInt> PastPublicInterests { get; set; }
        /// <summary>
        /// Each bound command wraps one of the async Execute methods below, and the list that
        /// method returns is discarded by the command.
        /// </summary>
        public Command LoadPublicInterestsCommand { get; }
        public Command LoadMorePublicInterestsCommand { get; }
        public Command LoadPausedPublicInterestsCommand { get; }
        public Command LoadMorePausedPublicInterestsCommand { get; }
        public Command LoadPastPublicInterestsCommand { get; }
        public Command LoadMorePastPublicInterestsCommand { get; }
        public Command AddInterestCommand { get; }
        /// <summary>
        /// Built from a method group, so a tapped item goes straight to OnPublicInterestSelected
        /// without passing through SelectedPublicInterest.
        /// </summary>
        public Command<CollectionPublicInt> PublicInterestTapped { get; }
        
        
        /// <summary>
        /// Current private interests; the private side has no paused list.
        /// </summary>
        public List<CollectionPrivateInt> PrivateInterests { get; set; }
        public List<CollectionPrivateInt> PastPrivateInterests { get; set; }
        public Command LoadPrivateInterestsCommand { get; }
        public Command LoadPastPrivateInterestsCommand { get; }
        public Command LoadMorePrivateInterestsCommand { get; }
        public Command LoadMorePastPrivateInterestsCommand { get; }
        public Command<CollectionPrivateInt> PrivateInterestTapped { get; }
        /// <summary>
        /// Paging cursor sent with every API fetch, in MM/dd/yyyy hh:mm:ss tt form at start. All
        /// five lists share lastDate and lastId. A load-more on one list therefore leaves the
        /// cursor at that list's last item for the next first-page load of any list. Only the
        /// constructor and the ReloadPublicInt and ReloadPrivateInt handlers reset it.
        /// </summary>
        public string lastDate { get; set; }
        /// <summary>
        /// Eventid of the last item used as the cursor; Guid.Empty is the value paired with the
        /// current time for a fresh start.
        /// </summary>
        public Guid lastId { get; set; }

        #endregion

        /// <summary>
        /// Sets the cursor, creates the empty lists and commands, and subscribes this instance to
        /// five MessagingCenter messages whose handlers edit or reload the lists.
        /// </summary>
        public InterestsViewModel()
        {
            // Captured by the PauseStartPublicInt handler so that fullDate strings are parsed with
            // en-US AM/PM designators, whatever the device culture.
            var enUS = new CultureInfo("en-US");
            var utcNow = DateTime.Now;
            Title = "Browse Interests";
            // The cursor starts at the current local time, formatted with the current culture. hh
            // is the 12-hour hour and tt the AM/PM designator, the same pattern ParseExact expects
            // in the pause handler.
            lastDate = utcNow.ToString("MM/dd/yyyy hh:mm:ss tt");
            lastId = Guid.Empty;
            AlreadyCheckCredits = false;
            EnoughCredits = false;


            //Public Int
            PublicInterests = new List<CollectionPublicInt>();
            PausedPublicInterests = new List<CollectionPublicInt>();
            PastPublicInterests = new List<CollectionPublicInt>();
            // An async lambda makes the command fire-and-forget: Execute returns at the first
            // await. The load methods catch their own exceptions inside try blocks, so none
            // surfaces through the command.
            LoadPublicInterestsCommand = new Command( async () => await ExecuteLoadPublicInterestsCommand() );
            LoadPausedPublicInterestsCommand = new Command( async () => await ExecuteLoadPausedPublicInterestsCommand() );
            LoadPastPublicInterestsCommand = new Command(async () => await ExecuteLoadPastPublicInterestsCommand());
            LoadMorePublicInterestsCommand = new Command(async () => await ExecuteLoadMorePublicInterestsCommand());
            LoadMorePausedPublicInterestsCommand = new Command(async () => await ExecuteLoadMorePausedPublicInterestsCommand());
            LoadMorePastPublicInterestsCommand = new Command(async () => await ExecuteLoadMorePastPublicInterestsCommand());
            PublicInterestTapped = new Command<CollectionPublicInt>(OnPublicInterestSelected);

            //Private Int
            PrivateInterests = new List<CollectionPrivateInt>();
            PastPrivateInterests = new List<CollectionPrivateInt>();
            LoadPrivateInterestsCommand = new Command(async () => await ExecuteLoadPrivateInterestsCommand());
            LoadPastPrivateInterestsCommand = new Command(async () => await ExecuteLoadPastPrivateInterestsCommand());
            LoadMorePrivateInterestsCommand = new Command(async () => await ExecuteLoadMorePrivateInterestsCommand());
            LoadMorePastPrivateInterestsCommand = new Command(async () => await ExecuteLoadMorePastPrivateInterestsCommand());
            PrivateInterestTapped = new Command<CollectionPrivateInt>(OnPrivateInterestSelected);

            // The payload must be an event id in Guid form, since Guid.Parse runs inside each
            // predicate. The event is removed from the first list that holds it, checked in the
            // order active, past, paused. Only the first matching item in that list is removed.
            MessagingCenter.Subscribe<string>(this, "DeletePublicInt", (value) =>
            {
                if(PublicInterests.Any(u => u.Eventid == Guid.Parse(value)))
                {
                    // Where plus FirstOrDefault finds the first item with this Eventid, and Remove
                    // then deletes that same object by reference.
                    var deleteitem = PublicInterests.Where(u => u.Eventid == Guid.Parse(value)).FirstOrDefault();
                    PublicInterests.Remove(deleteitem);
                }else if(PastPublicInterests.Any(u => u.Eventid == Guid.Parse(value)))
                {
                    var deleteitem = PastPublicInterests.Where(u => u.Eventid == Guid.Parse(value)).FirstOrDefault();
                    PastPublicInterests.Remove(deleteitem);
                }
                else if (PausedPublicInterests.Any(u => u.Eventid == Guid.Parse(value)))
                {
                    var deleteitem = PausedPublicInterests.Where(u => u.Eventid == Guid.Parse(value)).FirstOrDefault();
                    PausedPublicInterests.Remove(deleteitem);
                    // ReloadCvPausedPublic goes out only when a paused item was removed.
                    // ReloadCvPublic below is sent in every case, even when no list held the id.
                    MessagingCenter.Send<string>("true", "ReloadCvPausedPublic");
                }
                MessagingCenter.Send<string>("true", "ReloadCvPublic");
                
            });

            // Toggles an event between active and paused. If the event is found in PublicInterests
            // it moves to PausedPublicInterests; otherwise, if found in PausedPublicInterests, it
            // moves back. Both reload messages are sent even when neither list held it.
            MessagingCenter.Subscribe<string>(this, "PauseStartPublicInt", (value) => 
            {
                if (PublicInterests.Any(u => u.Eventid == Guid.Parse(value)))
                {
                    // The item moves as the same object, so every field keeps the value it was
                    // loaded with.
                    var deleteitem = PublicInterests.Where(u => u.Eventid == Guid.Parse(value)).FirstOrDefault();
                    // Added before de-duplication, so if the paused list already held this
                    // Eventid, the earlier entry is the one kept.
                    PausedPublicInterests.Add(deleteitem);
                    // GroupBy keeps groups in order of first appearance, so First() picks the
                    // earliest entry for each Eventid. The property then points at a new list
                    // object.
                    PausedPublicInterests = PausedPublicInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    // Sorted by fullDate parsed as MM/dd/yyyy hh:mm:ss tt in en-US, then by
                    // EventName, then by Eventid. Parsing matters: on the same day, 09:00:00 AM
                    // sorts before 02:00:00 PM even though "02" is less than "09" as text. A
                    // fullDate in any other form makes ParseExact throw FormatException.
                    PausedPublicInterests = PausedPublicInterests.OrderBy(u => DateTime.ParseExact(u.fullDate, "MM/dd/yyyy hh:mm:ss tt", enUS, DateTimeStyles.None)).ThenBy(u => u.EventName).ThenBy(u => u.Eventid).ToList();
                    // Removed from the source list only after the move is done, using the same
                    // instance that was added.
                    PublicInterests.Remove(deleteitem);
                }
                else if (PausedPublicInterests.Any(u => u.Eventid == Guid.Parse(value)))
                {
                    var deleteitem = PausedPublicInterests.Where(u => u.Eventid == Guid.Parse(value)).FirstOrDefault();
                    PublicInterests.Add(deleteitem);
                    PublicInterests = PublicInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    // Same de-duplication and sort as above, so a resumed event lands among the
                    // active ones by date rather than at the end.
                    PublicInterests = PublicInterests.OrderBy(u => DateTime.ParseExact(u.fullDate, "MM/dd/yyyy hh:mm:ss tt", enUS, DateTimeStyles.None)).ThenBy(u => u.EventName).ThenBy(u => u.Eventid).ToList();
                    PausedPublicInterests.Remove(deleteitem);
                }
                MessagingCenter.Send<string>("true", "ReloadCvPublic");
                MessagingCenter.Send<string>("true", "ReloadCvPausedPublic");

            });

            // Private counterpart of DeletePublicInt: checks current, then past private interests,
            // and always answers with ReloadCvPrivate.
            MessagingCenter.Subscribe<string>(this, "DeletePrivateInt", (value) =>
            {
                if (PrivateInterests.Any(u => u.Eventid == Guid.Parse(value)))
                {
                    var deleteitem = PrivateInterests.Where(u => u.Eventid == Guid.Parse(value)).FirstOrDefault();
                    PrivateInterests.Remove(deleteitem);
                }
                else if (PastPrivateInterests.Any(u => u.Eventid == Guid.Parse(value)))
                {
                    var deleteitem = PastPrivateInterests.Where(u => u.Eventid == Guid.Parse(value)).FirstOrDefault();
                    PastPrivateInterests.Remove(deleteitem);
                }
                MessagingCenter.Send<string>("true", "ReloadCvPrivate");
            });

            // Resets the shared cursor to now and Guid.Empty before reloading the first public
            // page. The fetch then starts fresh instead of after whichever item a load-more last
            // reached.
            MessagingCenter.Subscribe<string>(this, "ReloadPublicInt", async (value) =>
            {
                lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                lastId = Guid.Empty;
                // Awaited, so the ReloadCvPrivate message below goes out only after the first page
                // has loaded or failed.
                await ExecuteLoadPublicInterestsCommand();
                MessagingCenter.Send<string>("true", "ReloadCvPrivate");
            });
            // Same cursor reset as above, followed by the first private page and then
            // ReloadCvPrivate.
            MessagingCenter.Subscribe<string>(this, "ReloadPrivateInt", async (value) =>
            {
                lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                lastId = Guid.Empty;
                await ExecuteLoadPrivateInterestsCommand();
                MessagingCenter.Send<string>("true", "ReloadCvPrivate");
            });

        }
        /// <summary>
        /// Empties PublicInterests, PastPublicInterests, PrivateInterests and PastPrivateInterests.
        /// PausedPublicInterests and the item totals keep their values.
        /// </summary>
        public void ClearLists()
        {
            PublicInterests.Clear();
            PastPublicInterests.Clear();
            PrivateInterests.Clear();
            PastPrivateInterests.Clear();
            // Cleared through the backing fields rather than the properties, so neither selection
            // handler runs.
            _selectedPrivateInterest = null;
            _selectedPublicInterest = null;
        }

        /// <summary>
        /// Returns true when PublicInterests holds at least one item. The four methods below do the
        /// same for the paused, past, private and past private lists.
        /// </summary>
        public bool ExecuteCheckPublicInterestsCommand()
        {

            if (PublicInterests.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool ExecuteCheckPausedPublicInterestsCommand()
        {

            if (PausedPublicInterests.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool ExecuteCheckPastPublicInterestsCommand()
        {

            if (PastPublicInterests.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool ExecuteCheckPrivateInterestsCommand()
        {

            if (PrivateInterests.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool ExecuteCheckPastPrivateInterestsCommand()
        {

            if (PastPrivateInterests.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Retrieve Public Interests by User.
        public async Task<List<CollectionPublicInt>> ExecuteLoadPublicInterestsCommand()
        {

            // Set before the try, so the finally block clears it on every path, including null
            // results and exceptions.
            IsBusy = true;

            try
            {
                // Emptied before the fetch, so an empty response leaves the list empty rather than
                // stale.
                PublicInterests.Clear();
                // The user id comes from the Preferences key user_id. If the key is missing, the
                // empty default makes Guid.Parse throw, and the catch turns that into a null
                // result. lastDate and lastId are whatever the shared cursor holds at call time.
                var GetAllPublicInts = await APIService.GetAllPublicInterests(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastDate, lastId);
                // A null response or an empty interests list returns null without touching
                // pubitemcount.
                if (GetAllPublicInts != null && GetAllPublicInts.interests.Count != 0)
                {
                    // This is the server's total, not the size of this page;
                    // ExecuteLoadMorePublicInterestsCommand compares the list Count against it.
                    pubitemcount = GetAllPublicInts.itemcount;
                    // Items keep the order the server sent them in; only de-duplication follows,
                    // with no sort.
                    foreach (var i in GetAllPublicInts.interests)
                    {
                        string eventDate = string.Empty;
                        // EventDate may carry a time after a space, and only the text before the
                        // first space is shown. fullDate keeps the whole string for sorting and
                        // for the cursor.
                        if (i.EventDate.Contains(' '))
                        {
                            eventDate = i.EventDate.Split(' ')[0];
                        }
                        else
                        {
                            eventDate = i.EventDate;
                        }
                        string eventTime = string.Empty;
                        // Times longer than ten characters are cut to hours:minutes plus the
                        // designator. For example, 07:30:00 PM (11 characters) becomes 07:30, a
                        // space and PM, giving 07:30 PM. Length 11 or more keeps Substring(9, 2)
                        // in range.
                        if(i.EventTime.Length > 10)
                        {
                            eventTime = i.EventTime.Substring(0,5) + " " + i.EventTime.Substring(9,2);
                        }
                        else
                        {
                            eventTime = i.EventTime;
                        }
                        // Each server item becomes a display item, and CityState joins city and
                        // state with a comma. EventPicSource downloads EventPic through WebClient
                        // only when the image source opens its stream, not during this loop.
                        PublicInterests.Add(new CollectionPublicInt
                        {
                            EventName = i.EventName,
                            EventType = i.EventType,
                            CityState = i.EventCity + ", " + i.EventState,
                            EventDate = eventDate,
                            EventTime = eventTime,
                            fullDate = i.EventDate,
                            fullTime = i.EventTime,
                            EventPic = i.EventPic,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(i.EventPic))),
                            Eventid = i.Eventid,
                            Id = i.Id,
                            EventCategory = i.EventCategory,
                            MatchingStatus = i.MatchingStatus
                        });
                    }

                    // Drops repeated Eventids, keeping the first, and rebinds PublicInterests to
                    // the new list that is returned.
                    PublicInterests = PublicInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    return PublicInterests;
                }
                else
                {
                    // Empty result: returns null and the list stays cleared.
                    return null;
                }

            }
            catch (Exception)
            {
                // Any failure, such as a bad user id, a network error or a mapping error, returns
                // null. The list keeps only what was added before the failure.
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<List<CollectionPublicInt>> ExecuteLoadMorePublicInterestsCommand()
        {
            // Stops when the list already holds the server total, returning null before IsBusy is
            // touched. For example, with a total of 25 and 20 loaded it fetches again; at 25 it
            // returns here. A total of 0 with an empty list also returns here.
            if(pubitemcount == PublicInterests.Count)
            {
                return null;
            }
            IsBusy = true;

            try
            {
                // Parsed first, so a missing user id fails before the cursor moves.
                var userid = Guid.Parse(Preferences.Get("user_id", string.Empty));
                // The cursor moves to the last item in the list, which also changes the cursor
                // used by every other list's next first-page load. On an empty list with a nonzero
                // total, Last() throws and the catch returns null.
                lastDate = PublicInterests.Last().fullDate;
                lastId = PublicInterests.Last().Eventid;
                // Unlike the first-page load, the list is not cleared and pubitemcount is not
                // updated; the new page is appended to what is already held.
                var GetAllPublicInts = await APIService.GetAllPublicInterests(userid, lastDate, lastId);
                if (GetAllPublicInts != null && GetAllPublicInts.interests.Count != 0)
                {
                    foreach (var i in GetAllPublicInts.interests)
                    {
                        string eventDate = string.Empty;
                        if (i.EventDate.Contains(' '))
                        {
                            eventDate = i.EventDate.Split(' ')[0];
                        }
                        else
                        {
                            eventDate = i.EventDate;
                        }
                        string eventTime = string.Empty;
                        if (i.EventTime.Length > 10)
                        {
                            eventTime = i.EventTime.Substring(0, 5) + " " + i.EventTime.Substring(9, 2);
                        }
                        else
                        {
                            eventTime = i.EventTime;
                        }
                        PublicInterests.Add(new CollectionPublicInt
                        {
                            EventName = i.EventName,
                            EventType = i.EventType,
                            CityState = i.EventCity + ", " + i.EventState,
                            EventDate = eventDate,
                            EventTime = eventTime,
                            fullDate = i.EventDate,
                            fullTime = i.EventTime,
                            EventPic = i.EventPic,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(i.EventPic))),
                            Eventid = i.Eventid,
                            Id = i.Id,
                            EventCategory = i.EventCategory,
                            MatchingStatus = i.MatchingStatus
                        });
                    }
                    // A page that repeats an Eventid already held adds nothing for it. For
                    // example, 10 items held plus a page of 10 with one repeat leaves 19.
                    PublicInterests = PublicInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    // Only the load-more path sends ReloadCvPublic itself; the first-page load
                    // sends no message.
                    MessagingCenter.Send<string>("True", "ReloadCvPublic");
                    // Returns the whole list, not just the new page.
                    return PublicInterests;
                }
                else
                {
                    // An empty page returns null and leaves the cursor on the last item, so the
                    // next call asks from the same position.
                    return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        //Retrieve paused public Interests by User.
        public async Task<List<CollectionPublicInt>> ExecuteLoadPausedPublicInterestsCommand()
        {

            // Paused counterpart of ExecuteLoadPublicInterestsCommand. It clears
            // PausedPublicInterests, fetches with GetPausedPublicInterests and records
            // pausedpubitemcount, using the same date and time trimming and de-duplication.
            IsBusy = true;

            try
            {
                PausedPublicInterests.Clear();
                var GetAllPublicInts = await APIService.GetPausedPublicInterests(Guid.Parse(Preferences.Get("user_id", string.Empty)),lastDate,lastId);

                if (GetAllPublicInts != null && GetAllPublicInts.interests.Count != 0)
                {
                    pausedpubitemcount = GetAllPublicInts.itemcount;
                    foreach (var i in GetAllPublicInts.interests)
                    {
                        string eventDate = string.Empty;
                        if (i.EventDate.Contains(' '))
                        {
                            eventDate = i.EventDate.Split(' ')[0];
                        }
                        else
                        {
                            eventDate = i.EventDate;
                        }
                        string eventTime = string.Empty;
                        if (i.EventTime.Length > 10)
                        {
                            eventTime = i.EventTime.Substring(0, 5) + " " + i.EventTime.Substring(9, 2);
                        }
                        else
                        {
                            eventTime = i.EventTime;
                        }
                        PausedPublicInterests.Add(new CollectionPublicInt
                        {
                            EventName = i.EventName,
                            EventType = i.EventType,
                            CityState = i.EventCity + ", " + i.EventState,
                            EventDate = eventDate,
                            EventTime = eventTime,
                            fullDate = i.EventDate,
                            fullTime = i.EventTime,
                            EventPic = i.EventPic,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(i.EventPic))),
                            Eventid = i.Eventid,
                            Id = i.Id,
                            EventCategory = i.EventCategory,
                            MatchingStatus = i.MatchingStatus
                        });
                    }
                    // The de-duplicated list replaces the property, and the PauseStartPublicInt
                    // handler then adds to this new object.
                    PausedPublicInterests = PausedPublicInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    return PausedPublicInterests;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<List<CollectionPublicInt>> ExecuteLoadMorePausedPublicInterestsCommand()
        {
            // Guard and cursor work as in ExecuteLoadMorePublicInterestsCommand, here against
            // pausedpubitemcount and the last paused item.
            if (pausedpubitemcount == PausedPublicInterests.Count)
            {
                return null;
            }
            IsBusy = true;

            try
            {
                var userid = Guid.Parse(Preferences.Get("user_id", string.Empty));
                lastDate = PausedPublicInterests.Last().fullDate;
                lastId = PausedPublicInterests.Last().Eventid;
                var GetAllPublicInts = await APIService.GetPausedPublicInterests(userid, lastDate, lastId);

                if (GetAllPublicInts != null && GetAllPublicInts.interests.Count != 0)
                {
                    foreach (var i in GetAllPublicInts.interests)
                    {
                        string eventDate = string.Empty;
                        if (i.EventDate.Contains(' '))
                        {
                            eventDate = i.EventDate.Split(' ')[0];
                        }
                        else
                        {
                            eventDate = i.EventDate;
                        }
                        string eventTime = string.Empty;
                        if (i.EventTime.Length > 10)
                        {
                            eventTime = i.EventTime.Substring(0, 5) + " " + i.EventTime.Substring(9, 2);
                        }
                        else
                        {
                            eventTime = i.EventTime;
                        }
                        PausedPublicInterests.Add(new CollectionPublicInt
                        {
                            EventName = i.EventName,
                            EventType = i.EventType,
                            CityState = i.EventCity + ", " + i.EventState,
                            EventDate = eventDate,
                            EventTime = eventTime,
                            fullDate = i.EventDate,
                            fullTime = i.EventTime,
                            EventPic = i.EventPic,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(i.EventPic))),
                            Eventid = i.Eventid,
                            Id = i.Id,
                            EventCategory = i.EventCategory,
                            MatchingStatus = i.MatchingStatus
                        });
                    }
                    PausedPublicInterests = PausedPublicInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    // Announces the appended page with ReloadCvPausedPublic.
                    MessagingCenter.Send<string>("True", "ReloadCvPausedPublic");
                    return PausedPublicInterests;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        //Retrieve Past public Interests by User.
        public async Task<List<CollectionPublicInt>> ExecuteLoadPastPublicInterestsCommand()
        {

            // Past public counterpart, using GetPastPublicInterests and recording
            // pastpubitemcount.
            IsBusy = true;

            try
            {
                PastPublicInterests.Clear();
                var GetAllPublicInts = await APIService.GetPastPublicInterests(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastDate, lastId);
                if (GetAllPublicInts != null && GetAllPublicInts.interests.Count != 0)
                {
                    pastpubitemcount = GetAllPublicInts.itemcount;
                    foreach (var i in GetAllPublicInts.interests)
                    {
                        string eventDate = string.Empty;
                        if (i.EventDate.Contains(' '))
                        {
                            eventDate = i.EventDate.Split(' ')[0];
                        }
                        else
                        {
                            eventDate = i.EventDate;
                        }
                        string eventTime = string.Empty;
                        if (i.EventTime.Length > 10)
                        {
                            eventTime = i.EventTime.Substring(0, 5) + " " + i.EventTime.Substring(9, 2);
                        }
                        else
                        {
                            eventTime = i.EventTime;
                        }
                        PastPublicInterests.Add(new CollectionPublicInt
                        {
                            EventName = i.EventName,
                            EventType = i.EventType,
                            CityState = i.EventCity + ", " + i.EventState,
                            EventDate = eventDate,
                            EventTime = eventTime,
                            fullDate = i.EventDate,
                            fullTime = i.EventTime,
                            EventPic = i.EventPic,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(i.EventPic))),
                            Eventid = i.Eventid,
                            Id = i.Id,
                            EventCategory = i.EventCategory,
                            MatchingStatus = i.MatchingStatus
                        });
                    }

                    PastPublicInterests = PastPublicInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    return PastPublicInterests;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<List<CollectionPublicInt>> ExecuteLoadMorePastPublicInterestsCommand()
        {
            // Stops once PastPublicInterests holds pastpubitemcount items; the cursor then comes
            // from its last item.
            if (pastpubitemcount == PastPublicInterests.Count)
            {
                return null;
            }
            IsBusy = true;

            try
            {
                var userid = Guid.Parse(Preferences.Get("user_id", string.Empty));
                lastDate = PastPublicInterests.Last().fullDate;
                lastId = PastPublicInterests.Last().Eventid;
                var GetAllPublicInts = await APIService.GetPastPublicInterests(userid, lastDate, lastId);
                if (GetAllPublicInts != null && GetAllPublicInts.interests.Count != 0)
                {
                    foreach (var i in GetAllPublicInts.interests)
                    {
                        string eventDate = string.Empty;
                        if (i.EventDate.Contains(' '))
                        {
                            eventDate = i.EventDate.Split(' ')[0];
                        }
                        else
                        {
                            eventDate = i.EventDate;
                        }
                        string eventTime = string.Empty;
                        if (i.EventTime.Length > 10)
                        {
                            eventTime = i.EventTime.Substring(0, 5) + " " + i.EventTime.Substring(9, 2);
                        }
                        else
                        {
                            eventTime = i.EventTime;
                        }
                        PastPublicInterests.Add(new CollectionPublicInt
                        {
                            EventName = i.EventName,
                            EventType = i.EventType,
                            CityState = i.EventCity + ", " + i.EventState,
                            EventDate = eventDate,
                            EventTime = eventTime,
                            fullDate = i.EventDate,
                            fullTime = i.EventTime,
                            EventPic = i.EventPic,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(i.EventPic))),
                            Eventid = i.Eventid,
                            Id = i.Id,
                            EventCategory = i.EventCategory,
                            MatchingStatus = i.MatchingStatus
                        });
                    }
                    PastPublicInterests = PastPublicInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    // ReloadCvPastPublic is sent only from this method.
                    MessagingCenter.Send<string>("True", "ReloadCvPastPublic");
                    return PastPublicInterests;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }
        //Retrieve Private Interests by User.
        public async Task<List<CollectionPrivateInt>> ExecuteLoadPrivateInterestsCommand()
        {

            // Private counterpart, using GetAllPrivateInterests. It builds CollectionPrivateInt
            // items with the same trimming and records privitemcount.
            IsBusy = true;

            try
            {
                PrivateInterests.Clear();
                var GetAllPrivateInts = await APIService.GetAllPrivateInterests(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastDate, lastId);
                if (GetAllPrivateInts != null && GetAllPrivateInts.interests.Count != 0)
                {
                    privitemcount = GetAllPrivateInts.itemcount;
                    foreach (var i in GetAllPrivateInts.interests)
                    {
                        string eventDate = string.Empty;
                        if (i.EventDate.Contains(' '))
                        {
                            eventDate = i.EventDate.Split(' ')[0];
                        }
                        else
                        {
                            eventDate = i.EventDate;
                        }
                        string eventTime = string.Empty;
                        if (i.EventTime.Length > 10)
                        {
                            eventTime = i.EventTime.Substring(0, 5) + " " + i.EventTime.Substring(9, 2);
                        }
                        else
                        {
                            eventTime = i.EventTime;
                        }
                        PrivateInterests.Add(new CollectionPrivateInt
                        {
                            EventName = i.EventName,
                            EventType = i.EventType,
                            CityState = i.EventCity + ", " + i.EventState,
                            EventDate = eventDate,
                            EventTime = eventTime,
                            fullDate = i.EventDate,
                            fullTime = i.EventTime,
                            EventPic = i.EventPic,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(i.EventPic))),
                            Eventid = i.Eventid,
                            Id = i.Id,
                            EventCategory = i.EventCategory,
                            MatchingStatus = i.MatchingStatus
                            
                        });
                    }
                    PrivateInterests = PrivateInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    return PrivateInterests;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<List<CollectionPrivateInt>> ExecuteLoadMorePrivateInterestsCommand()
        {
            // Stops once PrivateInterests holds privitemcount items.
            if (privitemcount == PrivateInterests.Count)
            {
                return null;
            }
            IsBusy = true;

            try
            {
                var userid = Guid.Parse(Preferences.Get("user_id", string.Empty));
                lastDate = PrivateInterests.Last().fullDate;
                lastId = PrivateInterests.Last().Eventid;
                var GetAllPrivateInts = await APIService.GetAllPrivateInterests(userid, lastDate, lastId);
                if (GetAllPrivateInts != null && GetAllPrivateInts.interests.Count != 0)
                {
                    foreach (var i in GetAllPrivateInts.interests)
                    {
                        string eventDate = string.Empty;
                        if (i.EventDate.Contains(' '))
                        {
                            eventDate = i.EventDate.Split(' ')[0];
                        }
                        else
                        {
                            eventDate = i.EventDate;
                        }
                        string eventTime = string.Empty;
                        if (i.EventTime.Length > 10)
                        {
                            eventTime = i.EventTime.Substring(0, 5) + " " + i.EventTime.Substring(9, 2);
                        }
                        else
                        {
                            eventTime = i.EventTime;
                        }
                        PrivateInterests.Add(new CollectionPrivateInt
                        {
                            EventName = i.EventName,
                            EventType = i.EventType,
                            CityState = i.EventCity + ", " + i.EventState,
                            EventDate = eventDate,
                            EventTime = eventTime,
                            fullDate = i.EventDate,
                            fullTime = i.EventTime,
                            EventPic = i.EventPic,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(i.EventPic))),
                            Eventid = i.Eventid,
                            Id = i.Id,
                            EventCategory = i.EventCategory,
                            MatchingStatus = i.MatchingStatus
                        });
                    }
                    PrivateInterests = PrivateInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    // ReloadCvPrivate is the same message the delete and reload handlers send.
                    MessagingCenter.Send<string>("True", "ReloadCvPrivate");
                    return PrivateInterests;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        //Retrieve Past Private Interests by User.
        public async Task<List<CollectionPrivateInt>> ExecuteLoadPastPrivateInterestsCommand()
         {

            // Past private counterpart, using GetPastPrivateInterests and recording
            // pastprivitemcount.
            IsBusy = true;

            try
            {
                PastPrivateInterests.Clear();
                var GetAllPrivateInts = await APIService.GetPastPrivateInterests(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastDate, lastId);
                if (GetAllPrivateInts != null && GetAllPrivateInts.interests.Count != 0)
                {
                    pastprivitemcount = GetAllPrivateInts.itemcount;
                    foreach (var i in GetAllPrivateInts.interests)
                    {
                        string eventDate = string.Empty;
                        if (i.EventDate.Contains(' '))
                        {
                            eventDate = i.EventDate.Split(' ')[0];
                        }
                        else
                        {
                            eventDate = i.EventDate;
                        }
                        string eventTime = string.Empty;
                        if (i.EventTime.Length > 10)
                        {
                            eventTime = i.EventTime.Substring(0, 5) + " " + i.EventTime.Substring(9, 2);
                        }
                        else
                        {
                            eventTime = i.EventTime;
                        }
                        PastPrivateInterests.Add(new CollectionPrivateInt
                        {
                            EventName = i.EventName,
                            EventType = i.EventType,
                            CityState = i.EventCity + ", " + i.EventState,
                            EventDate = eventDate,
                            EventTime = eventTime,
                            fullDate = i.EventDate,
                            fullTime = i.EventTime,
                            EventPic = i.EventPic,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(i.EventPic))),
                            Eventid = i.Eventid,
                            Id = i.Id,
                            EventCategory = i.EventCategory,
                            MatchingStatus = i.MatchingStatus
                        });
                    }

                    PastPrivateInterests = PastPrivateInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    return PastPrivateInterests;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<List<CollectionPrivateInt>> ExecuteLoadMorePastPrivateInterestsCommand()
        {
            // Stops once PastPrivateInterests holds pastprivitemcount items.
            if (pastprivitemcount == PastPrivateInterests.Count)
            {
                return null;
            }
            IsBusy = true;

            try
            {
                var userid = Guid.Parse(Preferences.Get("user_id", string.Empty));
                lastDate = PastPrivateInterests.Last().fullDate;
                lastId = PastPrivateInterests.Last().Eventid;
                var GetAllPrivateInts = await APIService.GetPastPrivateInterests(userid, lastDate, lastId);
                if (GetAllPrivateInts != null && GetAllPrivateInts.interests.Count != 0)
                {
                    foreach (var i in GetAllPrivateInts.interests)
                    {
                        string eventDate = string.Empty;
                        if (i.EventDate.Contains(' '))
                        {
                            eventDate = i.EventDate.Split(' ')[0];
                        }
                        else
                        {
                            eventDate = i.EventDate;
                        }
                        string eventTime = string.Empty;
                        if (i.EventTime.Length > 10)
                        {
                            eventTime = i.EventTime.Substring(0, 5) + " " + i.EventTime.Substring(9, 2);
                        }
                        else
                        {
                            eventTime = i.EventTime;
                        }
                        PastPrivateInterests.Add(new CollectionPrivateInt
                        {
                            EventName = i.EventName,
                            EventType = i.EventType,
                            CityState = i.EventCity + ", " + i.EventState,
                            EventDate = eventDate,
                            EventTime = eventTime,
                            fullDate = i.EventDate,
                            fullTime = i.EventTime,
                            EventPic = i.EventPic,
                            EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(i.EventPic))),
                            Eventid = i.Eventid,
                            Id = i.Id,
                            EventCategory = i.EventCategory,
                            MatchingStatus = i.MatchingStatus
                        });
                    }
                    PastPrivateInterests = PastPrivateInterests.GroupBy(x => x.Eventid).ToList().Select(x => x.First()).ToList();
                    // ReloadCvPastPrivate is sent only from this method.
                    MessagingCenter.Send<string>("True", "ReloadCvPastPrivate");
                    return PastPrivateInterests;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clears both selections through their setters. Those setters call the selection handlers
        /// with null, which return at once, so nothing navigates. IsBusy stays true until a load
        /// method's finally block resets it.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
            SelectedPublicInterest = null;
            SelectedPrivateInterest = null;
        }

        #region Events
        /// <summary>
        /// Setting a non-null item stores it and starts navigation to its detail page. The handler
        /// is called after SetProperty whatever SetProperty decides, so setting the same item again
        /// navigates again.
        /// </summary>
        public CollectionPublicInt SelectedPublicInterest
        {
            get => _selectedPublicInterest;
            set
            {
                SetProperty(ref _selectedPublicInterest, value);
                OnPublicInterestSelected(value);
            }
        }
        public CollectionPrivateInt SelectedPrivateInterest
        {
            get => _selectedPrivateInterest;
            set
            {
                SetProperty(ref _selectedPrivateInterest, value);
                OnPrivateInterestSelected(value);
            }
        }
        #endregion

        /// <summary>
        /// async void, so callers cannot await the navigation.
        /// </summary>
        public async void OnPublicInterestSelected(CollectionPublicInt publicInterest)
        {
            if (publicInterest == null)
            {
                return;
            }
            
            // Stores the selected item's Id, not its Eventid, and the Public marker in settings
            // before navigating.
            CrossSettings.Current.AddOrUpdateValue("BrowseToInterest", publicInterest.Id.ToString());
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");
            // Removes cached friend data held in Application.Properties under FriendDict and
            // FriendListDict.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("FriendDict"))
            {
                Xamarin.Forms.Application.Current.Properties.Remove("FriendDict");
            }
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("FriendListDict"))
            {
                Xamarin.Forms.Application.Current.Properties.Remove("FriendListDict");
            }

            // The owning list is found by Id, checking active, then paused, then past. An item in
            // none of them leaves the settings written but navigates nowhere.
            if (PublicInterests.Where(u => u.Id == publicInterest.Id).FirstOrDefault() != null)
            {
                // A page instance is created and its Disappearing event wired to
                // CheckEventDeletedPublic with the page's eventId and deletetask. Navigation
                // itself goes through the Shell route named after the page type, with interestId
                // in the query string.
                InterestDetailPage InterestDetailPage = new InterestDetailPage();
                InterestDetailPage.Disappearing += (sender2, e2) =>
                {
                    CheckEventDeletedPublic(InterestDetailPage.eventId, InterestDetailPage.deletetask);
                };
                await Shell.Current.GoToAsync($"{nameof(InterestDetailPage)}?{nameof(InterestDetailPage.interestId)}={publicInterest.Id}");
            }
            else if(PausedPublicInterests.Where(u => u.Id == publicInterest.Id).FirstOrDefault() != null)
            {
                // Paused items use the paused detail page route, with the same Disappearing
                // wiring.
                InterestDetailPagePaused InterestDetailPage = new InterestDetailPagePaused();
                InterestDetailPage.Disappearing += (sender2, e2) =>
                {
                    CheckEventDeletedPublic(InterestDetailPage.eventId, InterestDetailPage.deletetask);
                };
                await Shell.Current.GoToAsync($"{nameof(InterestDetailPagePaused)}?{nameof(InterestDetailPagePaused.interestId)}={publicInterest.Id}");

            }
            else if(PastPublicInterests.Where(u => u.Id == publicInterest.Id).FirstOrDefault() != null)
            {
                // Past items use the past detail page route, with the same wiring.
                InterestDetailPagePast InterestDetailPage = new InterestDetailPagePast();
                InterestDetailPage.Disappearing += (sender2, e2) =>
                {
                    CheckEventDeletedPublic(InterestDetailPage.eventId, InterestDetailPage.deletetask);
                };
                await Shell.Current.GoToAsync($"{nameof(InterestDetailPagePast)}?{nameof(InterestDetailPagePast.interestId)}={publicInterest.Id}");
            }

        }
        /// <summary>
        /// Private counterpart: writes Private as the marker and chooses between the current and
        /// past private detail pages, again matching by Id.
        /// </summary>
        public async void OnPrivateInterestSelected(CollectionPrivateInt privateInterest)
        {
            if (privateInterest == null)
            {
                return;
            }
            
            CrossSettings.Current.AddOrUpdateValue("BrowseToInterest", privateInterest.Id.ToString());
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Private");
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("FriendDict"))
            {
                Xamarin.Forms.Application.Current.Properties.Remove("FriendDict");
            }
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("FriendListDict"))
            {
                Xamarin.Forms.Application.Current.Properties.Remove("FriendListDict");
            }

            if (PrivateInterests.Where(u => u.Id == privateInterest.Id).FirstOrDefault() != null)
            {
                InterestDetailPagePrivate InterestDetailPagePrivate = new InterestDetailPagePrivate();
                InterestDetailPagePrivate.Disappearing += (sender2, e2) =>
                {
                    CheckEventDeletedPrivate(InterestDetailPagePrivate.eventId, InterestDetailPagePrivate.deletetask);
                };
                await Shell.Current.GoToAsync($"{nameof(InterestDetailPagePrivate)}?{nameof(InterestDetailPagePrivate.interestId)}={privateInterest.Id}");
            }
            else if(PastPrivateInterests.Where(u => u.Id == privateInterest.Id).FirstOrDefault() != null)
            {
                InterestDetailPagePrivatePast InterestDetailPage = new InterestDetailPagePrivatePast();
                InterestDetailPage.Disappearing += (sender2, e2) =>
                {
                    CheckEventDeletedPrivate(InterestDetailPage.eventId, InterestDetailPage.deletetask);
                };
                await Shell.Current.GoToAsync($"{nameof(InterestDetailPagePrivatePast)}?{nameof(InterestDetailPagePrivatePast.interestId)}={privateInterest.Id}");
            }
            
        }
        /// <summary>
        /// When check is true, removes the first item with this Eventid from PublicInterests, or
        /// else from PastPublicInterests. PausedPublicInterests is not searched, and no reload
        /// message is sent.
        /// </summary>
        private void CheckEventDeletedPublic(Guid eventid, bool check)
        {
            if (check) {
                if (PublicInterests.Any(u => u.Eventid == eventid))
                {
                    var delitem = PublicInterests.Where(u => u.Eventid == eventid).FirstOrDefault();
                    PublicInterests.Remove(delitem);
                }
                else if (PastPublicInterests.Any(u => u.Eventid == eventid))
                {
                    var delitem = PastPublicInterests.Where(u => u.Eventid == eventid).FirstOrDefault();
                    PastPublicInterests.Remove(delitem);
                }
            }
        }
        /// <summary>
        /// Private counterpart: when check is true, removes the event from PrivateInterests, or
        /// else from PastPrivateInterests, without sending a message.
        /// </summary>
        private void CheckEventDeletedPrivate(Guid eventid, bool check)
        {
            if (check)     
            {
                if (PrivateInterests.Any(u => u.Eventid == eventid))
                {
                    var delitem = PrivateInterests.Where(u => u.Eventid == eventid).FirstOrDefault();
                    PrivateInterests.Remove(delitem);
                }
                else if (PastPrivateInterests.Any(u => u.Eventid == eventid))
                {
                    var delitem = PastPrivateInterests.Where(u => u.Eventid == eventid).FirstOrDefault();
                    PastPrivateInterests.Remove(delitem);
                }
            }
        }
    }
}

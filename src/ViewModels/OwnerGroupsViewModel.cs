/*
 * Keeps a paged list of the signed-in user's hosted groups and keeps it in step with edits made on
 * other pages. ExecuteLoadOwnerGroupsCommand resets the list and fetches the first chunk from
 * APIService, using the "user_id" preference and an empty cursor.
 * ExecuteLoadMoreOwnerGroupsCommand passes the last item's EventId as the cursor and appends
 * results until the count reaches itemcount. MessagingCenter handlers registered in the
 * constructor patch or remove matching items in place, and some send "ReloadOwnerPage" afterwards.
 * Selecting a group fetches its event detail, stores it in app properties and settings, then
 * navigates to the detail tab with query parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using FenleRen.Models;
using FenleRen.Services;
using System.Linq;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.UI;
using FenleRen.Views;
using Rg.Plugins.Popup.Services;
using Plugin.Settings;

namespace FenleRen.ViewModels
{
    public class OwnerGroupsViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for SelectedOwnerGroup; ClearLists resets it without going through the
        /// property setter.
        /// </summary>
        private CollectionOwnerGroups _selectedOwnerGroup;

        /// <summary>
        /// Total number of groups reported by the first chunk; load-more stops once
        /// OwnerGroups.Count equals it.
        /// </summary>
        public int itemcount { get; set; }
        public ObservableCollection<CollectionOwnerGroups> OwnerGroups { get; }
        public Command LoadOwnerGroupsCommand { get; }
        public Command LoadMoreOwnerGroupsCommand { get; }
        public Command AddGroupCommand { get; }

        public Command<CollectionOwnerGroups> OwnerGroupTapped { get; }

        /// <summary>
        /// Paging cursor sent to GetAllOwnerGroupsChunks: Guid.Empty asks for the first chunk,
        /// otherwise it holds the EventId of the last loaded item.
        /// </summary>
        public Guid lastId { get; set; }

        public OwnerGroupsViewModel()
        {
            Title = "Browse Groups";
            lastId = Guid.Empty;
            OwnerGroups = new ObservableCollection<CollectionOwnerGroups>();
            LoadOwnerGroupsCommand = new Command(async () => await ExecuteLoadOwnerGroupsCommand());

            LoadMoreOwnerGroupsCommand = new Command(async () => await ExecuteLoadMoreOwnerGroupsCommand());

            OwnerGroupTapped = new Command<CollectionOwnerGroups>(OnOwnerGroupSelected);

            // Each handler looks the item up by EventId and overwrites its fields; if no item
            // matches, FirstOrDefault yields null, the assignment throws and the empty catch
            // ignores the edit.
            MessagingCenter.Subscribe<Private_Event>(this, "EditOwnerEvent", (value) =>
            {
                try
                {
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventname = value.private_event_Name;
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventprice = value.private_event_startprice;
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventtype = value.private_event_Type;

                    // Keeps only the text before the first space, the same rule the load methods
                    // apply, so "a b" becomes "a".
                    if (value.private_event_Day.Contains(" "))
                    {
                        OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventday = value.private_event_Day.Split(' ')[0];
                    }
                    else
                    {
                        OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventday = value.private_event_Day;
                    }

                    // Strings longer than 10 characters become the first five characters plus
                    // characters 9–10, so "07:30:00 PM" becomes "07:30 PM"; shorter values are
                    // kept unchanged.
                    if (value.private_event_Time.Length > 10)
                    {
                        OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventtime = value.private_event_Time.Substring(0, 5) + " " + value.private_event_Time.Substring(9, 2);
                    }
                    else
                    {
                        OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventtime = value.private_event_Time;
                    }

                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventcity = value.private_event_City;
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventstate = value.private_event_State;
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().CityState = value.private_event_City + ", " + value.private_event_State;

                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventpic = value.private_event_picURL;
                    // The stream factory downloads the picture bytes from the URL when the image
                    // source is read, not when this line runs.
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().EventPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(value.private_event_picURL)));
                    MessagingCenter.Send("True", "ReloadOwnerPage");
                }
                catch
                {
                }
            });

            MessagingCenter.Subscribe<Private_Event>(this, "EditOwnerEventAddress", (value) =>
            {
                try
                {
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventaddress = value.private_event_StreetAddress;
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventcity = value.private_event_City;
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().Eventstate = value.private_event_State;
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().CityState = value.private_event_City + ", " + value.private_event_State;
                    MessagingCenter.Send("True", "ReloadOwnerPage");
                }
                catch
                {
                }
            });

            // Matches on the group's private_event_id against EventId, not on GroupID.
            MessagingCenter.Subscribe<Private_Group>(this, "EditGroupMembers", (value) =>
            {
                try
                {
                    OwnerGroups.Where(u => u.EventId == value.private_event_id).FirstOrDefault().Groupsize = value.group_size;
                    MessagingCenter.Send("True", "ReloadOwnerPage");
                }
                catch
                {
                }
            });

            // Only records the friend chat group id; no reload message is sent for this change.
            MessagingCenter.Subscribe<Private_Event>(this, "CreateFriendsChatPage", (value) =>
            {
                try
                {
                    OwnerGroups.Where(u => u.EventId == value.id).FirstOrDefault().OwnerFriendGroupId = value.OwnerFriendGroupId;
                }
                catch
                {
                }
            });

            // Checks the lookup for null, so an id that is not in the list is simply ignored.
            MessagingCenter.Subscribe<Private_Event>(this, "RemoveOwnerEvent", (value) =>
            {
                Guid removeEventId = value.id;

                var m = OwnerGroups.Where(u => u.EventId == removeEventId).FirstOrDefault();
                if (m != null)
                {
                    OwnerGroups.Remove(m);
                }
            });

            // Matched by GroupID rather than EventId, and unlike the other handlers it has no
            // try/catch around the lookup.
            MessagingCenter.Subscribe<RootObjectPrivateMatchingRes>(this, "EditOwnerGroupStatus", (value) =>
            {
                OwnerGroups.Where(u => u.GroupID == value.groupId).FirstOrDefault().Groupstatus = value.MatchingStatus;
            });
        }


        public void ClearLists()
        {
            OwnerGroups.Clear();
            _selectedOwnerGroup = null;
        }

        /// <summary>
        /// Reports whether at least one group is currently loaded.
        /// </summary>
        public bool ExecuteCheckOwnerGroupsCommand()
        {
            if (OwnerGroups.Count == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Full reload that replaces the list with the first chunk; returns the collection, or null
        /// when nothing came back or the call failed.
        /// </summary>
        public async Task<ObservableCollection<CollectionOwnerGroups>> ExecuteLoadOwnerGroupsCommand()
        {
            IsBusy = true;

            try
            {
                // Clearing and resetting the cursor together makes the request start from the
                // first chunk.
                OwnerGroups.Clear();
                lastId = Guid.Empty;
                // If "user_id" is absent, the empty default fails Guid.Parse and the catch below
                // returns null.
                var owner_groups = await APIService.GetAllOwnerGroupsChunks(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastId);

                // An empty or null response returns null, leaving the list empty and itemcount
                // unchanged.
                if (owner_groups != null && owner_groups.selectedevent.Count != 0)
                {
                    itemcount = owner_groups.itemcount;
                    foreach (var item in owner_groups.selectedevent)
                    {
                        var getOwnerDay = item.Eventday;
                        if (item.Eventday.Contains(" "))
                        {
                            getOwnerDay = item.Eventday.Split(' ')[0];
                        }

                        var getOwnerTime = item.Eventtime;
                        if (item.Eventtime.Length > 10)
                        {
                            getOwnerTime = item.Eventtime.Substring(0, 5) + " " + item.Eventtime.Substring(9, 2);
                        }

                        // Builds a display item from the server item, with the trimmed day and
                        // time and city and state joined as "city, state".
                        OwnerGroups.Add(new CollectionOwnerGroups() { Eventname = item.Eventname, Eventtype = item.Eventtype, CityState = item.Eventcity + ", " + item.Eventstate, Eventday = getOwnerDay, Eventtime = getOwnerTime, Eventpic = item.Eventpic, EventPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(item.Eventpic))), EventId = item.EventId, EventCategory = item.EventCategory, GroupID = item.GroupID, Groupsize = item.Groupsize, Groupstatus = item.Groupstatus, OwnerFriendGroupId = item.OwnerFriendGroupId });
                    }
                    var distinctOwnerEventItems = OwnerGroups.Distinct();

                    return OwnerGroups;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                // IsBusy is cleared in every path, including the early null returns and
                // exceptions.
                IsBusy = false;
            }
        }

        public async Task<ObservableCollection<CollectionOwnerGroups>> ExecuteLoadMoreOwnerGroupsCommand()
        {
            // Nothing more to fetch: with itemcount 25 and 25 items loaded, this returns null
            // without a request.
            if (itemcount == OwnerGroups.Count())
            {
                return null;
            }
            IsBusy = true;
            try
            {
                // Uses the EventId of the last appended item as the cursor, so the order of the
                // list must match the server's paging order; Last() throws on an empty list and
                // the catch returns null.
                lastId = OwnerGroups.Last().EventId;
                var owner_group = await APIService.GetAllOwnerGroupsChunks(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastId);

                if (owner_group != null && owner_group.selectedevent.Count != 0)
                {
                    foreach (var item in owner_group.selectedevent)
                    {
                        var getOwnerDay = item.Eventday;
                        if (item.Eventday.Contains(" "))
                        {
                            getOwnerDay = item.Eventday.Split(' ')[0];
                        }

                        var getOwnerTime = item.Eventtime;
                        if (item.Eventtime.Length > 10)
                        {
                            getOwnerTime = item.Eventtime.Substring(0, 5) + " " + item.Eventtime.Substring(9, 2);
                        }

                        OwnerGroups.Add(new CollectionOwnerGroups() { Eventname = item.Eventname, Eventtype = item.Eventtype, CityState = item.Eventcity + ", " + item.Eventstate, Eventday = getOwnerDay, Eventtime = getOwnerTime, Eventpic = item.Eventpic, EventPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(item.Eventpic))), EventId = item.EventId, EventCategory = item.EventCategory, GroupID = item.GroupID, Groupsize = item.Groupsize, Groupstatus = item.Groupstatus, OwnerFriendGroupId = item.OwnerFriendGroupId });
                    }
                    var distinctOwnerEventItems = OwnerGroups.Distinct();

                    // Sent only after items were appended, so listeners can refresh their view of
                    // the longer list.
                    MessagingCenter.Send("True", "ReloadCvOwner");

                    return OwnerGroups;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clearing the selection runs the setter, which calls OnOwnerGroupSelected with null, and
        /// that returns at once.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
            SelectedOwnerGroup = null;
        }

        /// <summary>
        /// The setter calls OnOwnerGroupSelected on every assignment, even when SetProperty finds
        /// the value unchanged, so any non-null selection starts navigation.
        /// </summary>
        public CollectionOwnerGroups SelectedOwnerGroup
        {
            get => _selectedOwnerGroup;
            set
            {
                SetProperty(ref _selectedOwnerGroup, value);
                OnOwnerGroupSelected(value);
            }
        }

        /// <summary>
        /// async void, so callers cannot await it and failures from the API call or navigation are
        /// not returned to them.
        /// </summary>
        public async void OnOwnerGroupSelected(CollectionOwnerGroups ownerGroup)
        {
            if (ownerGroup == null)
                return;

            var owner_id = Guid.Empty;

            try
            {
                // Falls back to Guid.Empty when the preference is missing or not a valid GUID, and
                // the detail request is still made.
                owner_id = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                owner_id = Guid.Empty;
            }
            var eventDetailBrowseToGroup = await APIService.GetPrivateEventDetail(owner_id, ownerGroup.EventId);

            // Navigation happens only when the detail request returned an event; otherwise the tap
            // has no visible effect.
            if(eventDetailBrowseToGroup != null && eventDetailBrowseToGroup.selectedevent != null)
            {
                // Stored under "OwnerEventDetail" in app-wide properties, replacing any earlier
                // value.
                Application.Current.Properties["OwnerEventDetail"] = eventDetailBrowseToGroup.selectedevent;

                // Persists the selected group id and the "Hosting" mode in settings before
                // navigating.
                CrossSettings.Current.AddOrUpdateValue("BrowseToGroup", ownerGroup.GroupID.ToString());
                CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Hosting");


                // Any cached FriendDict and FriendListDict entries are removed before the detail
                // page opens.
                if (Application.Current.Properties.ContainsKey("FriendDict"))
                {
                    Application.Current.Properties.Remove("FriendDict");
                }
                if (Application.Current.Properties.ContainsKey("FriendListDict"))
                {
                    Application.Current.Properties.Remove("FriendListDict");
                }

                // Passes group id, size, status, event id and friend chat group id as query
                // parameters on the OwnerGroupsDetailTab route.
                await Shell.Current.GoToAsync($"OwnerGroupsDetailTab?groupId={ownerGroup.GroupID.ToString()}&groupSize={ownerGroup.Groupsize.ToString()}&groupStatus={ownerGroup.Groupstatus}&eventId={ownerGroup.EventId.ToString()}&ownerFriendGroupId={ownerGroup.OwnerFriendGroupId.ToString()}");
            }
        }
    }
}

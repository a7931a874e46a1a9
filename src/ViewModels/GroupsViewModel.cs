/*
 * Loads a user's public and private event groups from APIService in pages and reformats each
 * record's day and time for display. It exposes both lists as ObservableCollections, with commands
 * for the first load, for loading more, and for tapping an item. The first-load methods clear a
 * list and fetch with an empty cursor. The load-more methods pass the last item's EventId as the
 * cursor and stop once the list reaches the item count saved by the first load. MessagingCenter
 * subscriptions made in the constructor patch or remove items in place when other screens report
 * group changes. Selecting an item stores its ids in CrossSettings and navigates through Shell to
 * a detail tab, with the group data in the query string.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.Views;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.ViewModels
{
    /// <summary>
    /// The public and private halves mirror each other member for member, so a change to one half's
    /// loading, formatting or messaging usually needs the same change in the other half.
    /// </summary>
    public class GroupsViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the selection properties. ClearLists resets them directly to null
        /// without going through the setters, unlike OnAppearing.
        /// </summary>
        private CollectionPublicGroups _selectedPublicGroup;
        private CollectionPrivateGroups _selectedPrivateGroup;

        /// <summary>
        /// Item count taken from the first page of the public or private load. The load-more
        /// methods treat a list as complete once its Count equals this value, and only the
        /// first-load methods set it.
        /// </summary>
        public int pubitemcount { get; set; }
        public int privitemcount { get; set; }

        public ObservableCollection<CollectionPublicGroups> PublicGroups { get; }
        public Command LoadPublicGroupsCommand { get; }
        public Command LoadMorePublicGroupsCommand { get; }
        public Command AddGroupCommand { get; }
        public Command<CollectionPublicGroups> PublicGroupTapped { get; }

        /// <summary>
        /// Paging cursor for public groups. Guid.Empty requests the first page; otherwise it holds
        /// the EventId of the last item already in the list.
        /// </summary>
        public Guid lastPublicId { get; set; }


        public ObservableCollection<CollectionPrivateGroups> PrivateGroups { get; }
        public Command LoadPrivateGroupsCommand { get; }
        public Command LoadMorePrivateGroupsCommand { get; }
        public Command<CollectionPrivateGroups> PrivateGroupTapped { get; }

        /// <summary>
        /// Paging cursor for private groups, following the same rule as lastPublicId.
        /// </summary>
        public Guid lastPrivateId { get; set; }


        public GroupsViewModel()
        {
            Title = "Browse Groups";

            // Both cursors start empty, so the first fetch is made with Guid.Empty, just as a
            // first-load call does after its reset.
            lastPublicId = Guid.Empty;
            lastPrivateId = Guid.Empty;

            PublicGroups = new ObservableCollection<CollectionPublicGroups>();
            LoadPublicGroupsCommand = new Command(async () => await ExecuteLoadPublicGroupsCommand());
            LoadMorePublicGroupsCommand = new Command(async () => await ExecuteLoadMorePublicGroupsCommand());

            PublicGroupTapped = new Command<CollectionPublicGroups>(OnPublicGroupSelected);


            PrivateGroups = new ObservableCollection<CollectionPrivateGroups>();
            LoadPrivateGroupsCommand = new Command(async () => await ExecuteLoadPrivateGroupsCommand());
            LoadMorePrivateGroupsCommand = new Command(async () => await ExecuteLoadMorePrivateGroupsCommand());

            PrivateGroupTapped = new Command<CollectionPrivateGroups>(OnPrivateGroupSelected);

            //public group updated
            MessagingCenter.Subscribe<string>
            (
                this,
                "PublicGroupUpdatedGroupsVM",
                (value) =>
                {
                    // The message needs at least three underscore-separated parts: group id, event
                    // id and group size. Fewer parts make the indexing throw, and a part that
                    // isn't a Guid or int makes a parse throw, because this handler has no catch.
                    var message = value;
                    var id = message.Split('_')[0];
                    var eventIdstr = message.Split('_')[1];
                    var size = message.Split('_')[2];

                    if (id != null && eventIdstr != null)
                    {
                        //check to make sure it is in the models that we are binding
                        if (Guid.Parse(id) != Guid.Empty && Guid.Parse(eventIdstr) != Guid.Empty && size != null && PublicGroups.Where(u => u.EventId == Guid.Parse(eventIdstr)).Any())
                        {
                            // Items are matched by EventId, since the message carries the event,
                            // and only the first match is updated. For example, a message of group
                            // id g, event id e and size 4 sets GroupID to g and Groupsize to 4 on
                            // the first public item whose EventId is e.
                            PublicGroups.Where(u => u.EventId == Guid.Parse(eventIdstr)).FirstOrDefault().GroupID = Guid.Parse(id);
                            PublicGroups.Where(u => u.EventId == Guid.Parse(eventIdstr)).FirstOrDefault().Groupsize = int.Parse(size);
                        }
                    }
                }
            );

            //private group updated
            MessagingCenter.Subscribe<string>
            (
                this,
                "PrivateGroupUpdatedGroupsVM",
                (value) =>
                {
                    // Same message format, checks and in-place update as the public handler,
                    // applied to PrivateGroups.
                    var message = value;
                    var id = message.Split('_')[0];
                    var eventIdstr = message.Split('_')[1];
                    var size = message.Split('_')[2];

                    if (id != null && eventIdstr != null)
                    {
                        //check to make sure it is in the models that we are binding
                        if (Guid.Parse(id) != Guid.Empty && Guid.Parse(eventIdstr) != Guid.Empty && size != null && PrivateGroups.Where(u => u.EventId == Guid.Parse(eventIdstr)).Any())
                        {
                            PrivateGroups.Where(u => u.EventId == Guid.Parse(eventIdstr)).FirstOrDefault().GroupID = Guid.Parse(id);
                            PrivateGroups.Where(u => u.EventId == Guid.Parse(eventIdstr)).FirstOrDefault().Groupsize = int.Parse(size);
                        }
                    }
                }
            );

            //edit group members
            MessagingCenter.Subscribe<Public_Group>
            (
                this, "EditGroupMembers", (value) =>
                {
                    // Matches on public_event_id. When no public item matches, FirstOrDefault
                    // yields null and the assignment throws; the empty catch then swallows the
                    // error, so no ReloadCvPublic is sent in that case.
                    try
                    {
                        PublicGroups.Where(u => u.EventId == value.public_event_id).FirstOrDefault().Groupsize = value.group_size;
                        MessagingCenter.Send<string>("True", "ReloadCvPublic");
                    }
                    catch
                    {

                    }
                }
            );

            //remove public group
            MessagingCenter.Subscribe<string>
            (
                this, "RemovePublicGroup", (value) =>
                {
                    // The message is a GroupID string, and a value that isn't a Guid throws here
                    // before anything is removed.
                    Guid removeGroupId = Guid.Parse(value);

                    // Only the first item with that GroupID is removed. A missing id leaves the
                    // list unchanged, but ReloadCvPublic is still sent below.
                    var model = PublicGroups.Where(u => u.GroupID == removeGroupId).FirstOrDefault();

                    if (model != null)
                    {
                        PublicGroups.Remove(model);
                    }

                    MessagingCenter.Send<string>("True", "ReloadCvPublic");
                }
            );

            //remove private group
            MessagingCenter.Subscribe<string>
            (
                this, "RemovePrivateGroup", (value) =>
                {
                    // Private counterpart of the public removal: the first PrivateGroups item with
                    // this GroupID is removed, and ReloadCvPrivate is sent whether or not anything
                    // matched.
                    Guid removeGroupId = Guid.Parse(value);

                    var model = PrivateGroups.Where(u => u.GroupID == removeGroupId).FirstOrDefault();

                    if (model != null)
                    {
                        PrivateGroups.Remove(model);
                    }

                    MessagingCenter.Send<string>("True", "ReloadCvPrivate");
                }
            );

        }

        /// <summary>
        /// Empties both lists and selections but leaves the cursors and item counts as they are. A
        /// later first-load call resets the cursor itself before fetching.
        /// </summary>
        public void ClearLists()
        {
            PublicGroups.Clear();
            PrivateGroups.Clear();

            _selectedPrivateGroup = null;
            _selectedPublicGroup = null;
        }

        /// <summary>
        /// Reports whether any public groups are loaded, returning false only for an empty list.
        /// </summary>
        public bool ExecuteCheckPublicGroupsCommand()
        {
            if (PublicGroups.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports whether any private groups are loaded, returning false only for an empty list.
        /// </summary>
        public bool ExecuteCheckPrivateGroupsCommand()
        {
            if (PrivateGroups.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the public list with the first page. It returns the same collection instance
        /// the view binds to on success. It returns null when the service gives null or an empty
        /// page, or when anything inside the try throws.
        /// </summary>
        public async Task<ObservableCollection<CollectionPublicGroups>> ExecuteLoadPublicGroupsCommand()
        {
            IsBusy = true;

            try
            {
                // Clearing before the fetch means a failed or empty response leaves the list empty
                // rather than showing the earlier contents.
                PublicGroups.Clear();
                lastPublicId = Guid.Empty;



                // The user id comes from Preferences; if the stored value isn't a valid Guid,
                // Guid.Parse throws and the catch returns null.
                var models = await APIService.GetAllPublicGroupsChunks(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastPublicId);



                if (models != null && models.selectedevent.Count != 0)
                {
                    // The count is taken only when the page is non-empty, so an empty first page
                    // keeps whatever value pubitemcount already had.
                    pubitemcount = models.itemcount;
                    foreach (var item in models.selectedevent)
                    {
                        var ed = string.Empty;

                        // Eventday keeps only the text before the first space, which drops any
                        // time part appended to the day; a value without spaces is used unchanged.
                        if (item.Eventday.Contains(' '))
                        {
                            ed = item.Eventday.Split(' ')[0];
                        }
                        else
                        {
                            ed = item.Eventday;
                        }


                        var et = string.Empty;

                        // A time longer than 10 characters keeps characters 0–4 and 9–10. For
                        // example, "07:30:00 PM" (11 characters) becomes "07:30" + " " + "PM" =
                        // "07:30 PM". Shorter values pass through untouched.
                        if (item.Eventtime.Length > 10)
                        {
                            et = item.Eventtime.Substring(0, 5) + " " + item.Eventtime.Substring(9, 2);

                        }
                        else
                        {
                            et = item.Eventtime;

                        }


                        // ImageSource.FromStream only stores the delegate, so each picture is
                        // downloaded from Eventpic by a new WebClient when the image is requested,
                        // not during this loop.
                        PublicGroups.Add(
                            new CollectionPublicGroups
                            {

                                Eventname = item.Eventname,
                                Eventtype = item.Eventtype,
                                CityState = item.Eventcity + ", " + item.Eventstate,
                                Eventday = ed,

                                Eventtime = et,

                                EventPicUrl = item.Eventpic,
                                EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(item.Eventpic))),

                                EventId = item.EventId,
                                EventCategory = item.EventCategory,
                                GroupID = item.GroupID,
                                Groupsize = item.Groupsize,
                                Groupstatus = item.Groupstatus,
                                interestId = item.interestId,
                                FriendGroupId = item.FriendGroupId
                            }
                        );


                    }
                    PublicGroups.Distinct();
                    // Returns the bound collection itself, so callers see exactly what the view
                    // shows.
                    return PublicGroups;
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
        /// Appends the next public page after the current last item. It returns null without
        /// fetching when the list already holds pubitemcount items. It also returns null when the
        /// service gives nothing, or on any exception.
        /// </summary>
        public async Task<ObservableCollection<CollectionPublicGroups>> ExecuteLoadMorePublicGroupsCommand()
        {


            //update select id for more items
            if (pubitemcount == PublicGroups.Count)
            {
                return null;
            }

            IsBusy = true;
            try
            {

                // If the list is empty while pubitemcount is nonzero, Last() throws and the catch
                // returns null. Otherwise, with 10 items loaded, the request passes the EventId of
                // item 10 and new items are appended after it.
                lastPublicId = PublicGroups.Last().EventId;



                var models = await APIService.GetAllPublicGroupsChunks(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastPublicId);



                // A null or empty page returns null without sending ReloadCvPublic.
                if (models != null && models.selectedevent.Count != 0)
                {
                    foreach (var item in models.selectedevent)
                    {
                        var ed = string.Empty;

                        if (item.Eventday.Contains(' '))
                        {
                            ed = item.Eventday.Split(' ')[0];
                        }
                        else
                        {
                            ed = item.Eventday;
                        }


                        var et = string.Empty;

                        // Same time trimming as the first public load, so appended items display
                        // alongside earlier ones in the same format.
                        if (item.Eventtime.Length > 10)
                        {
                            et = item.Eventtime.Substring(0, 5) + " " + item.Eventtime.Substring(9, 2);

                        }
                        else
                        {
                            et = item.Eventtime;

                        }


                        PublicGroups.Add(
                            new CollectionPublicGroups
                            {

                                Eventname = item.Eventname,
                                Eventtype = item.Eventtype,
                                CityState = item.Eventcity + ", " + item.Eventstate,
                                Eventday = ed,

                                Eventtime = et,

                                EventPicUrl = item.Eventpic,
                                EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(item.Eventpic))),

                                EventId = item.EventId,
                                EventCategory = item.EventCategory,
                                GroupID = item.GroupID,
                                Groupsize = item.Groupsize,
                                Groupstatus = item.Groupstatus,
                                interestId = item.interestId,
                                FriendGroupId = item.FriendGroupId
                            }
                        );

                    }
                    PublicGroups.Distinct();
                    // Unlike the first load, a successful append notifies ReloadCvPublic
                    // subscribers, and only after all new items are added.
                    MessagingCenter.Send<string>("True", "ReloadCvPublic");
                    return PublicGroups;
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
        /// Private counterpart of ExecuteLoadPublicGroupsCommand, using GetAllPrivateGroupsChunks,
        /// lastPrivateId and privitemcount, with the same clearing, formatting and null-return
        /// rules.
        /// </summary>
        public async Task<ObservableCollection<CollectionPrivateGroups>> ExecuteLoadPrivateGroupsCommand()
        {
            IsBusy = true;

            try
            {
                PrivateGroups.Clear();
                lastPrivateId = Guid.Empty;



                var models = await APIService.GetAllPrivateGroupsChunks(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastPrivateId);



                if (models != null && models.selectedevent.Count != 0)
                {
                    // As on the public side, privitemcount changes only when the first page has
                    // items.
                    privitemcount = models.itemcount;
                    foreach (var item in models.selectedevent)
                    {
                        var ed = string.Empty;

                        if (item.Eventday.Contains(' '))
                        {
                            ed = item.Eventday.Split(' ')[0];
                        }
                        else
                        {
                            ed = item.Eventday;
                        }


                        var et = string.Empty;

                        // A value such as "07:30:00 PM" becomes "07:30 PM"; values of 10
                        // characters or fewer are kept as they are.
                        if (item.Eventtime.Length > 10)
                        {
                            et = item.Eventtime.Substring(0, 5) + " " + item.Eventtime.Substring(9, 2);
                        }
                        else
                        {
                            et = item.Eventtime;
                        }




                        PrivateGroups.Add(
                            new CollectionPrivateGroups
                            {

                                Eventname = item.Eventname,
                                Eventtype = item.Eventtype,
                                CityState = item.Eventcity + ", " + item.Eventstate,
                                Eventday = ed,

                                Eventtime = et,

                                EventPicUrl = item.Eventpic,
                                EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(item.Eventpic))),

                                EventId = item.EventId,
                                EventCategory = item.EventCategory,
                                GroupID = item.GroupID,
                                Groupsize = item.Groupsize,
                                Groupstatus = item.Groupstatus,
                                interestId = item.interestId,
                                FriendGroupId = item.FriendGroupId
                            }
                        );

                    }
                    PrivateGroups.Distinct();
                    return PrivateGroups;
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
        /// Private counterpart of the public load-more. It stops early when PrivateGroups.Count
        /// equals privitemcount, and returns null on an empty page or on any exception.
        /// </summary>
        public async Task<ObservableCollection<CollectionPrivateGroups>> ExecuteLoadMorePrivateGroupsCommand()
        {
            //update select id for more items
            if (privitemcount == PrivateGroups.Count)
            {
                return null;
            }

            IsBusy = true;
            try
            {

                // The cursor is the EventId of the last private item; an empty list throws here,
                // and the catch returns null.
                lastPrivateId = PrivateGroups.Last().EventId;



                var models = await APIService.GetAllPrivateGroupsChunks(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastPrivateId);



                if (models != null && models.selectedevent.Count != 0)
                {
                    foreach (var item in models.selectedevent)
                    {
                        var ed = string.Empty;

                        if (item.Eventday.Contains(' '))
                        {
                            ed = item.Eventday.Split(' ')[0];
                        }
                        else
                        {
                            ed = item.Eventday;
                        }


                        var et = string.Empty;

                        if (item.Eventtime.Length > 10)
                        {
                            et = item.Eventtime.Substring(0, 5) + " " + item.Eventtime.Substring(9, 2);

                        }
                        else
                        {
                            et = item.Eventtime;

                        }


                        PrivateGroups.Add(
                            new CollectionPrivateGroups
                            {

                                Eventname = item.Eventname,
                                Eventtype = item.Eventtype,
                                CityState = item.Eventcity + ", " + item.Eventstate,
                                Eventday = ed,

                                Eventtime = et,

                                EventPicUrl = item.Eventpic,
                                EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(item.Eventpic))),

                                EventId = item.EventId,
                                EventCategory = item.EventCategory,
                                GroupID = item.GroupID,
                                Groupsize = item.Groupsize,
                                Groupstatus = item.Groupstatus,
                                interestId = item.interestId,
                                FriendGroupId = item.FriendGroupId
                            }
                        );

                    }
                    PrivateGroups.Distinct();
                    // ReloadCvPrivate is sent only after a non-empty page has been appended.
                    MessagingCenter.Send<string>("True", "ReloadCvPrivate");
                    return PrivateGroups;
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
        /// Clears both selections through the property setters. The setters pass null on to the
        /// selection handlers, which return at once, so no navigation happens here.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
            SelectedPublicGroup = null;
            SelectedPrivateGroup = null;
        }

        /// <summary>
        /// Every assignment, even one equal to the current value, calls OnPublicGroupSelected after
        /// SetProperty, so assigning any non-null item triggers navigation.
        /// </summary>
        public CollectionPublicGroups SelectedPublicGroup
        {
            get => _selectedPublicGroup;
            set
            {
                SetProperty(ref _selectedPublicGroup, value);
                OnPublicGroupSelected(value);
            }
        }
        public CollectionPrivateGroups SelectedPrivateGroup
        {
            get => _selectedPrivateGroup;
            set
            {
                SetProperty(ref _selectedPrivateGroup, value);
                OnPrivateGroupSelected(value);
            }
        }

        /// <summary>
        /// Stores GroupID, interestId and "Public" in CrossSettings before navigating, so they are
        /// written even if navigation fails. As an async void method, its callers cannot await it
        /// or observe its errors.
        /// </summary>
        public async void OnPublicGroupSelected(CollectionPublicGroups publicGroup)
        {
            if (publicGroup == null)
                return;

            CrossSettings.Current.AddOrUpdateValue("BrowseToGroup", publicGroup.GroupID.ToString());
            CrossSettings.Current.AddOrUpdateValue("BrowseToInterest", publicGroup.interestId.ToString());
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");

            string datetoShow = string.Empty;

            // Puts seconds back into the trimmed display time: "07:30 PM" becomes "07:30:00 PM". A
            // time without a space is passed as is.
            if (publicGroup.Eventtime.Contains(' '))
            {
                datetoShow = publicGroup.Eventtime.Split(' ')[0] + ":00 " + publicGroup.Eventtime.Split(' ')[1];
            }
            else
            {
                datetoShow = publicGroup.Eventtime;
            }

            // Joins the displayed day and the rebuilt time with a single space to form the
            // eventDay query value.
            var date_db = publicGroup.Eventday.ToString() + " " + datetoShow;

            // The route carries group id, friend group id, size, status, event id and the combined
            // day and time as query parameters.
            await Shell.Current.GoToAsync($"PublicGroupsDetailTab?groupId={publicGroup.GroupID.ToString()}&friendgroupId={publicGroup.FriendGroupId}&groupSize={publicGroup.Groupsize.ToString()}&groupStatus={publicGroup.Groupstatus}&eventId={publicGroup.EventId.ToString()}&eventDay={date_db}");
        }

        /// <summary>
        /// Private counterpart of OnPublicGroupSelected: it writes "Private" to PublicPrivate and
        /// navigates to PrivateGroupsDetailTab with the same query parameters and time rebuilding.
        /// </summary>
        public async void OnPrivateGroupSelected(CollectionPrivateGroups privateGroup)
        {
            if (privateGroup == null)
                return;

            CrossSettings.Current.AddOrUpdateValue("BrowseToGroup", privateGroup.GroupID.ToString());
            CrossSettings.Current.AddOrUpdateValue("BrowseToInterest", privateGroup.interestId.ToString());
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Private");

            string datetoShow = string.Empty;

            if (privateGroup.Eventtime.Contains(' '))
            {
                datetoShow = privateGroup.Eventtime.Split(' ')[0] + ":00 " + privateGroup.Eventtime.Split(' ')[1];
            }
            else
            {
                datetoShow = privateGroup.Eventtime;
            }

            var date_db = privateGroup.Eventday.ToString() + " " + datetoShow;

            await Shell.Current.GoToAsync($"PrivateGroupsDetailTab?groupId={privateGroup.GroupID.ToString()}&friendgroupId={privateGroup.FriendGroupId}&groupSize={privateGroup.Groupsize.ToString()}&groupStatus={privateGroup.Groupstatus}&eventId={privateGroup.EventId.ToString()}&eventDay={date_db}");
        }

        /// <summary>
        /// When check is true, removes the first public item with that EventId. If none matches,
        /// model is null and Remove finds nothing, so the list is unchanged; when check is false,
        /// nothing happens.
        /// </summary>
        private void CheckEventDeletedPublic(Guid eventid, bool check)
        {
            if (check)
            {
                var model = PublicGroups.Where(u => u.EventId == eventid).FirstOrDefault();

                PublicGroups.Remove(model);

            }
        }

        /// <summary>
        /// Private counterpart: when check is true, removes the first PrivateGroups item whose
        /// EventId matches, and leaves the list unchanged if none does.
        /// </summary>
        private void CheckEventDeletedPrivate(Guid eventid, bool check)
        {
            if (check)
            {
                var model = PrivateGroups.Where(u => u.EventId == eventid).FirstOrDefault();

                PrivateGroups.Remove(model);

            }
        }



    }
}

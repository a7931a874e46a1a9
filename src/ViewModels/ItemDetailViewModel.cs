/*
 * Loads the detail of one event and exposes it as bindable properties for a detail view.
 * LoadPublicEventId or LoadPrivateEventId reads the user id from Preferences and the event id from
 * the BrowseToEvent setting, calls APIService, and copies the event, a friend list and a first
 * page of interested users into the properties and collections. ExecuteLoadMoreIntUsersCommand
 * then pages further interested users using PublicPrivate, itemcount and the current ListIntUsers
 * that a loader left behind, so a loader must run first. Each async method yields null when it
 * completes; results arrive only through the properties and collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.Views;
using System.Net;
using System.IO;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using Plugin.Settings;

namespace FenleRen.ViewModels
{
    /// <summary>
    /// Shell navigation can fill EventId from a query parameter of the same name, but the loaders
    /// read the event id from the BrowseToEvent setting instead.
    /// </summary>
    [QueryProperty(nameof(EventId), nameof(EventId))]
    public class ItemDetailViewModel : BaseViewModel
    {
        public Guid eventId;
        public string name, type, address, city, state, time, day, daytime, description;
        public int price;
        /// <summary>
        /// Either loader sets this from the event's PublicPrivate value;
        /// ExecuteLoadMoreIntUsersCommand compares it with "Public" or "Private" to choose the
        /// paging API.
        /// </summary>
        public string PublicPrivate;

        public List<User> eventfriends;

        public string picURL, ownerpicURL;

        public string[] tempAryPublicEvent;

        public Byte[] decBytesPublicEvent;

        public MemoryStream msPublicEvent;

        public ImageSource _eventPicSource;

        /// <summary>
        /// A plain field rather than a notifying property; only LoadPrivateEventId assigns it.
        /// </summary>
        public ImageSource OwnerPicSource;

        public string ownername;

        public Guid ownerId;

        public int groupallowed, agemin, agemax, groupmin, groupmax;

        public List<PublicGroupMembers> _listIntUsers = new List<PublicGroupMembers>();

        public string genderlist;

        public Guid userId;

        /// <summary>
        /// The server's total of interested users; paging stops once ListIntUsers.Count equals it.
        /// </summary>
        public int itemcount {get; set; }

        /// <summary>
        /// Friend pictures for the event. Being an ObservableCollection, it notifies bound views of
        /// Clear and Add itself, and the loaders mutate this single instance.
        /// </summary>
        public ObservableCollection<FriendInfoClass> ListFriends = new ObservableCollection<FriendInfoClass>();

        public ItemDetailViewModel()
        {
            ListFriends = new ObservableCollection<FriendInfoClass>();
            ListIntUsers = new List<PublicGroupMembers>();
            // The command wraps the paging method and discards its null result; new members reach
            // the view through ListIntUsers.
            LoadMoreIntUsersCommand = new Command(async () => await ExecuteLoadMoreIntUsersCommand());
        }

        public Guid Id { get; set; }

        public Command LoadEventDetailCommand { get; }

        public Command LoadMoreIntUsersCommand { get; }

        /// <summary>
        /// Adding to this List raises no notification by itself; the paths that deduplicate assign
        /// a new list through this setter, handing SetProperty a fresh instance.
        /// </summary>
        public List<PublicGroupMembers> ListIntUsers
        {
            get => _listIntUsers;
            set => SetProperty(ref _listIntUsers, value);
        }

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

        public string Time
        {
            get => time;
            set => SetProperty(ref time, value);
        }

        public string DayTime
        {
            get => daytime;
            set => SetProperty(ref daytime, value);
        }

        public string Day
        {
            get => day;
            set => SetProperty(ref day, value);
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
        public string OwnerPicURL
        {
            get => ownerpicURL;
            set => SetProperty(ref ownerpicURL, value);
        }

        public string OwnerName
        {
            get => ownername;
            set => SetProperty(ref ownername, value);
        }

        public Guid OwnerId
        {
            get => ownerId;
            set => SetProperty(ref ownerId, value);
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

        /// <summary>
        /// Plain backing-field accessors: unlike most properties here, setting EventId does not go
        /// through SetProperty.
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
        /// Also bypasses SetProperty, so assigning a new image source sends no property-change
        /// notification from this setter.
        /// </summary>
        public ImageSource EventPicSource
        {
            get
            {
                return _eventPicSource;
            }
            set
            {
                _eventPicSource = value;
            }
        }

        /// <summary>
        /// Sets IsBusy and starts no loading itself.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
        }

        /// <summary>
        /// True only when every text property and PicURL hold non-null values, which happens once a
        /// loader has got through the PicURL assignment with non-null data.
        /// </summary>
        public bool CheckEventLoaded()
        {
            if (Id != null && Name != null && Type != null && Address != null && City != null && State != null && Time != null && Day != null && DayTime != null && Description != null &&
                PicURL != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public async Task<ObservableCollection<FriendInfoClass>> LoadPublicEventId()
        {
            try
            {
                // A missing or malformed user_id makes Guid.Parse throw; the catch falls back to
                // Guid.Empty and the request still goes out with it.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            // These defaults stop the later code from reading null when the response omits a part:
            // a missing FriendInfo or listInterested leaves an empty list, and a missing
            // selectedevent leaves a blank Public_Event.
            RootObjectPublicEventDetail response = new RootObjectPublicEventDetail();
            RootObjectPublicEventAnonym response2 = new RootObjectPublicEventAnonym();
            Public_Event selectedevent = new Public_Event();
            List<FriendInfoClass> newlist = new List<FriendInfoClass>();
            List<PublicEventInt> intlist = new List<PublicEventInt>();
            // This parse is outside any try, so a missing or malformed BrowseToEvent value throws
            // to the caller; only a stored all-zero Guid takes the else branch.
            Guid id = Guid.Parse(CrossSettings.Current.GetValueOrDefault("BrowseToEvent", string.Empty));
            // Clearing first keeps a reload from appending to the previous event's friends and
            // members.
            ListFriends.Clear();
            ListIntUsers.Clear();

            if (id != Guid.Empty)
            {
                response = await APIService.GetPublicEventDetail(userId, id);
                if (response != null)
                {
                    if (response.selectedevent != null)
                        selectedevent = response.selectedevent;
                    if (response.FriendInfo != null)
                        newlist = response.FriendInfo;
                    if (response.listInterested != null)
                        intlist = response.listInterested;
                    // itemcount is overwritten only when the server reports a nonzero total, so a
                    // zero keeps the value from an earlier load.
                    if (response.itemcount != 0)
                        itemcount = response.itemcount;

                }
                else
                {
                    return null;
                }

                // Any exception while copying fields or building lists is caught and ends the
                // method with null, leaving the properties assigned up to the failing step.
                try
                {
                    if (selectedevent != null)
                    {
                        Id = selectedevent.id;
                        Name = selectedevent.public_event_Name;
                        Type = selectedevent.public_event_Type;
                        Address = selectedevent.public_event_StreetAddress;
                        City = selectedevent.public_event_City;
                        State = selectedevent.public_event_State;

                        // Example: "07:30:00 PM" is longer than 6 characters and contains a space,
                        // so Time becomes "07:30" + " " + "PM" = "07:30 PM". A value without a
                        // space is kept whole.
                        if (selectedevent.public_event_Time.Length > 6 && selectedevent.public_event_Time.Contains(" "))
                            Time = selectedevent.public_event_Time.Substring(0, 5) + " " + selectedevent.public_event_Time.Split(' ')[1];
                        else
                            Time = selectedevent.public_event_Time;

                        // Keeps only the first space-separated token, e.g. "Saturday 00:00:00"
                        // gives "Saturday".
                        if (selectedevent.public_event_Day.Contains(" "))
                            Day = selectedevent.public_event_Day.Split(' ')[0];
                        else
                            Day = selectedevent.public_event_Day;

                        // Here the time only needs to be longer than 6 characters, not to contain
                        // a space: "Saturday 00:00:00" with "07:30:00 PM" gives "Saturday 07:30".
                        // If either test fails, the raw day and time are joined with a space.
                        if (selectedevent.public_event_Day.Contains(" ") && selectedevent.public_event_Time.Length > 6)
                            DayTime = selectedevent.public_event_Day.Split(' ')[0] + " " + selectedevent.public_event_Time.Substring(0, 5);
                        else
                            DayTime = selectedevent.public_event_Day + " " + selectedevent.public_event_Time;

                        Description = selectedevent.public_event_Description;
                        Price = selectedevent.public_event_startprice;
                        PicURL = selectedevent.public_event_picURL;
                        // FromStream defers the download: the lambda runs when the image is
                        // loaded, fetching the URL synchronously into a MemoryStream.
                        EventPicSource = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(selectedevent.public_event_picURL)); });
                        PublicPrivate = selectedevent.PublicPrivate;

                        if (newlist != null && newlist.Count > 0)
                        {
                            foreach (var item in newlist)
                            {
                                // foreach variables are per iteration, so each lambda captures its
                                // own item and downloads that friend's picture URL.
                                ListFriends.Add(new FriendInfoClass
                                {
                                    friendpic = item.friendpic,
                                    friendpicsource = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(item.friendpic)); })
                                });
                            }
                            ListFriends.Distinct();
                        }

                        if (intlist != null && intlist.Count > 0)
                        {

                            foreach (var item in intlist)
                            {

                                ListIntUsers.Add(new PublicGroupMembers
                                {
                                    memberId = item.id,
                                    memberName = item.user_FirstName,
                                    memberAge = item.user_age,
                                    memberGender = item.user_gender,
                                    memberPic = item.user_picURL,
                                    guestpicsource = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(item.user_picURL)); })
                                });
                            }

                            ListFriends.Distinct();
                            ListIntUsers.Distinct();
                        }
                    }

                    // Callers see the event only through the properties just set; the task result
                    // is null even on success.
                    return null;
                }
                catch (Exception e)
                {
                    return null;
                }

            }
            else
            {
                // Reached only when BrowseToEvent holds an all-zero Guid; nothing is loaded and
                // the previous event's properties remain, though both lists were already cleared.
                return null;
            }
        }

        public async Task<ObservableCollection<FriendInfoClass>> LoadPrivateEventId()
        {
            List<PublicEventInt> intlist = new List<PublicEventInt>();
            // Only ListFriends is cleared here; ListIntUsers keeps earlier entries, and the
            // GroupBy below collapses any repeated memberId.
            ListFriends.Clear();


            // Unlike in the public loader, both parses sit outside the try, so a missing or
            // malformed user_id or BrowseToEvent throws to the caller instead of yielding null.
            Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            Guid id = Guid.Parse(CrossSettings.Current.GetValueOrDefault("BrowseToEvent", string.Empty));

            try
            {
                RootObjectPrivateEventDetail response = await APIService.GetPrivateEventDetail(userId, id);
                // A null response skips every assignment and yields null; a response whose
                // selectedevent or ownerInfo is null throws inside the try and also ends in null.
                if (response != null)
                {
                    Id = response.selectedevent.id;
                    Name = response.selectedevent.private_event_Name;
                    Type = response.selectedevent.private_event_Type;
                    Address = response.selectedevent.private_event_StreetAddress;
                    City = response.selectedevent.private_event_City;
                    State = response.selectedevent.private_event_State;
                    // Same Time, Day and DayTime formatting as in LoadPublicEventId, applied to
                    // the private_event_ fields.
                    if (response.selectedevent.private_event_Time.Length > 6 && response.selectedevent.private_event_Time.Contains(" "))
                        Time = response.selectedevent.private_event_Time.Substring(0, 5) + " " + response.selectedevent.private_event_Time.Split(' ')[1];
                    else
                        Time = response.selectedevent.private_event_Time;
                    if (response.selectedevent.private_event_Day.Contains(" "))
                        Day = response.selectedevent.private_event_Day.Split(' ')[0];
                    else
                        Day = response.selectedevent.private_event_Day;
                    if (response.selectedevent.private_event_Day.Contains(" ") && response.selectedevent.private_event_Time.Length > 6)
                        DayTime = response.selectedevent.private_event_Day.Split(' ')[0] + " " + response.selectedevent.private_event_Time.Substring(0, 5);
                    else
                        DayTime = response.selectedevent.private_event_Day + " " + response.selectedevent.private_event_Time;
                    Description = response.selectedevent.private_event_Description;
                    Price = response.selectedevent.private_event_startprice;
                    PicURL = response.selectedevent.private_event_picURL;

                    EventPicSource = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(response.selectedevent.private_event_picURL)); });

                    // Group size, age and gender limits are set only for private events; the
                    // public loader leaves these properties as they were.
                    GroupAllowed = response.selectedevent.private_event_groupallowed;
                    AgeMin = response.selectedevent.private_event_agemin;
                    AgeMax = response.selectedevent.private_event_agemax;
                    GroupMin = response.selectedevent.private_event_sizemin;
                    GroupMax = response.selectedevent.private_event_sizemax;
                    // Strips brackets and quotes and turns commas into line breaks, e.g.
                    // ["Male","Female"] becomes Male and Female on separate lines.
                    GenderList = response.selectedevent.private_event_gender.Replace("[", "").Replace("]", "").Replace("\"", "").Replace(",", "\n");
                    PublicPrivate = response.selectedevent.PublicPrivate;

                    // Owner details come only from the private response; a null ownerInfo throws
                    // and the catch below returns null.
                    OwnerPicURL = response.ownerInfo.user_picURL;
                    OwnerPicSource = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(response.ownerInfo.user_picURL)); });

                    OwnerName = response.ownerInfo.user_FirstName;
                    OwnerId = response.ownerInfo.id;

                    // At most the first 10 friends are shown: with 14 friends GetRange(0, 10)
                    // takes ten, and with 4 it takes all four.
                    if (response.friendInfo != null && response.friendInfo.Count > 0)
                    {
                        int friendcount = response.friendInfo.Count;
                        List<FriendInfoClass> myfriendlist = new List<FriendInfoClass>();
                        if (friendcount > 10)
                            myfriendlist = response.friendInfo.GetRange(0, 10);
                        else
                            myfriendlist = response.friendInfo.GetRange(0, friendcount);



                        foreach (var item in myfriendlist)
                        {
                            ListFriends.Add(new FriendInfoClass
                            {
                                friendpic = item.friendpic,
                                friendpicsource = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(item.friendpic)); })
                            });
                        }
                        ListFriends.Distinct();
                    }

                    if (response.listInterested != null)
                    {
                        // itemcount is set whenever a list came back, even when the total is zero.
                        itemcount = response.itemcount;


                        foreach (var item in response.listInterested)
                        {

                            ListIntUsers.Add(new PublicGroupMembers
                            {
                                memberId = item.id,
                                memberName = item.user_FirstName,
                                memberAge = item.user_age,
                                memberGender = item.user_gender,
                                memberPic = item.user_picURL,
                                guestpicsource = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(item.user_picURL)); })
                            });
                        }
                        // Keeps the first member per memberId in first-seen order, so ids A, B, A
                        // become A, B. The result is a new list assigned through the setter.
                        ListIntUsers = ListIntUsers.GroupBy(x => x.memberId).Select(group => group.First()).ToList();
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public async Task<ObservableCollection<FriendInfoClass>> ExecuteLoadMoreIntUsersCommand()
        {
            // Stops once every member the server counted is loaded; when both counts are zero,
            // this also keeps Last() below from running on an empty list.
            if (itemcount == ListIntUsers.Count())
                return null;

            List<PublicEventInt> intlist = new List<PublicEventInt>();

            try
            {
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }
            // Outside the try, so a missing or malformed BrowseToEvent throws to the caller.
            Guid id = Guid.Parse(CrossSettings.Current.GetValueOrDefault("BrowseToEvent", string.Empty));
            // The id of the last loaded member is passed to the API as the paging cursor. Last()
            // throws if the list is empty while itemcount is nonzero.
            Guid lastMemberId = ListIntUsers.Last().memberId;

            // Any other value, including null before any load, falls through to the final return
            // without a request.
            if (PublicPrivate == "Public")
            {
                try
                {
                    RootObjectIntUsers response = await APIService.LoadMorePublicIntUsers(userId, id, lastMemberId);
                    if (response != null)
                    {
                        if (response.listInterested != null)
                        {
                            // A page with fewer than 6 members is treated as the last one: a
                            // StopLoadingIntUsers message, sent with the string sender
                            // "StopLoading", tells its subscribers to stop asking for more.
                            if (response.listInterested.Count < 6)
                            {
                                MessagingCenter.Send<string>("StopLoading", "StopLoadingIntUsers");
                            }
                            foreach (var item in response.listInterested)
                            {

                                ListIntUsers.Add(new PublicGroupMembers
                                {
                                    memberId = item.id,
                                    memberName = item.user_FirstName,
                                    memberAge = item.user_age,
                                    memberGender = item.user_gender,
                                    memberPic = item.user_picURL,
                                    guestpicsource = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(item.user_picURL)); })
                                });
                            }
                            // Appending and then regrouping by memberId drops members already
                            // loaded from an earlier page, keeping the first copy.
                            ListIntUsers = ListIntUsers.GroupBy(x => x.memberId).Select(group => group.First()).ToList();
                        };
                    }

                    return null;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            else if (PublicPrivate == "Private")
            {
                // This branch sends no StopLoadingIntUsers message; only the itemcount check at
                // the top ends its paging.
                try
                {
                    RootObjectIntUsers response = await APIService.LoadMorePrivateIntUsers(userId, id, lastMemberId);


                    if (response != null)
                    {
                        if (response.listInterested != null)
                        {
                            foreach (var item in response.listInterested)
                            {

                                ListIntUsers.Add(new PublicGroupMembers
                                {
                                    memberId = item.id,
                                    memberName = item.user_FirstName,
                                    memberAge = item.user_age,
                                    memberGender = item.user_gender,
                                    memberPic = item.user_picURL,
                                    guestpicsource = ImageSource.FromStream(() => { return new MemoryStream(new WebClient().DownloadData(item.user_picURL)); })
                                });
                            }
                            ListIntUsers = ListIntUsers.GroupBy(x => x.memberId).Select(group => group.First()).ToList();
                        };
                    }

                    return null;

                }
                catch (Exception e)
                {
                    return null;
                }
            }

            // Reached when PublicPrivate is neither "Public" nor "Private".
            return null;

        }
    }
}

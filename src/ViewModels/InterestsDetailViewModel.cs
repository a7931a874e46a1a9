/*
 * Loads one public interest and its event from APIService and turns them into bindable display
 * fields. It also builds the friend and pre-matched user lists and pages through interested users
 * and interested user groups. OnAppearing must run first, because it creates the lists and
 * commands that every loader reads. LoadPublicInterestId takes the interest id from the
 * "BrowseToInterest" setting and sets EventId, which the paging methods send as the event id. The
 * paging methods send the last loaded item's id as a cursor and compare useritemcount with the
 * loaded count. They signal subscribers through the MessagingCenter messages "StopLoadingIntUsers"
 * and "ReloadIntUsersGroups".
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.ViewModels
{
    /// <summary>
    /// Lets Shell navigation fill InterestId from a query parameter of the same name, but
    /// LoadPublicInterestId overwrites InterestId with the id stored under "BrowseToInterest".
    /// </summary>
    [QueryProperty(nameof(InterestId), nameof(InterestId))]
    public class InterestsDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Set from the detail response only when the response carries a nonzero count, so a zero
        /// in the response leaves the earlier value in place.
        /// </summary>
        public int itemcount { get; set; }

        /// <summary>
        /// Total number of interested groups as reported by the server. Both group loaders set it,
        /// and both compare it with ListIntUserGroupsImage.Count to decide whether paging is
        /// finished. ExecuteLoadMoreIntUsersCommand compares it with ListIntUsers.Count instead. It
        /// starts at 0.
        /// </summary>
        public int useritemcount { get; set; }

        /// <summary>
        /// Backing field for InterestId. Its setter assigns the field directly, so changes raise no
        /// property notification.
        /// </summary>
        public Guid interestId;

        /// <summary>
        /// Holds the id of the selected interest record from the detail response.
        /// </summary>
        public Guid Id { get; set; }

        public Guid eventId;

        /// <summary>
        /// Backing fields for the display properties. PublicPrivate has no wrapping property and is
        /// set directly from the event.
        /// </summary>
        public string name, intdate, type, address, city, state, citystate, time, day, daytime, description, price, PublicPrivate, flaggedIds;

        public List<User> eventfriends;

        public string picURL;

        public string[] tempAryPublicEvent;

        public byte[] decBytesPublicEvent;

        public MemoryStream msPublicEvent;

        /// <summary>
        /// Built from PicURL by a stream factory, so the picture is only downloaded when the image
        /// is loaded. As a plain field, assigning it raises no property notification.
        /// </summary>
        public ImageSource EventPicSource;

        public ImageSource FriendPicSource;

        public int agemin, agemax, groupmin, groupmax;

        public string genderlist;

        public string friendsIds;

        /// <summary>
        /// ListFriends holds invited friends and ListPreMatchedUsers holds pre-matched users who
        /// are not friends. ListFriendsPreMatched is their concatenation, built at the end of
        /// LoadPublicInterestId.
        /// </summary>
        public List<FriendInfoClass> ListFriends, ListPreMatchedUsers, ListFriendsPreMatched;

        /// <summary>
        /// Ids of the user's friend group and pre-matched group. When an id is not empty, it takes
        /// part in choosing LocalEntityId.
        /// </summary>
        public Guid group_id, prematched_group_id;

        /// <summary>
        /// Pending-invitation and temporary-chat strings. The group loaders search them with a
        /// substring test for each group's entity id. LoadPublicInterestId sets null values to
        /// empty strings.
        /// </summary>
        public string pendinginvit_received, pendinginvit_sent, pendinginvit_tempchat;

        public bool allowprematch;

        public int nbfriends;

        public string user_type;

        /// <summary>
        /// Entity the user acts as for this interest: the pre-matched group if set, otherwise the
        /// friend group, otherwise the user's own id.
        /// </summary>
        public Guid LocalEntityId;

        public string matchingstatus;

        public int enoughfriendgroupcredit;

        public Command LoadEventDetailCommand { get; }

        public Command UpdateInterestCommand { get;}

        /// <summary>
        /// OnAppearing creates these three paging commands again on every call. Their setters
        /// assign directly and raise no property notification.
        /// </summary>
        public Command LoadMoreIntUsersCommand { get; set; }

        public Command LoadIntUsersListCommand { get; set; }

        public Command LoadMoreIntUsersListCommand { get; set; }

        /// <summary>
        /// Plain setter with no change notification, unlike most properties below.
        /// </summary>
        public Guid InterestId
        {
            get { return interestId; }
            set
            {
                interestId = value;
            }
        }

        #region get_set_variable
        /// <summary>
        /// Properties in this region raise change notification through SetProperty, except
        /// InterestId and EventId, which assign their fields directly.
        /// </summary>
        public int NbFriends
        {
            get { return nbfriends; }
            set { SetProperty(ref nbfriends, value); }
        }

        public string IntDate
        {
            get { return intdate; }
            set { SetProperty(ref intdate, value); }
        }

        public string FlaggedIds
        {
            get { return flaggedIds; }
            set { SetProperty(ref flaggedIds, value); }
        }

        public string FriendsIds
        {
            get { return friendsIds; }
            set { SetProperty(ref friendsIds, value); }
        }

        public int EnoughFriendGroupCredit
        {
            get { return enoughfriendgroupcredit; }
            set { SetProperty(ref enoughfriendgroupcredit, value); }
        }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        public string Type
        {
            get { return type; }
            set { SetProperty(ref type, value); }
        }

        public string Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }

        public string City
        {
            get { return city; }
            set { SetProperty(ref city, value); }
        }

        public string State
        {
            get { return state; }
            set { SetProperty(ref state, value); }
        }

        public string CityState
        {
            get { return citystate; }
            set { SetProperty(ref citystate, value); }
        }

        public string Time
        {
            get { return time; }
            set { SetProperty(ref time, value); }
        }

        public string DayTime
        {
            get { return daytime; }
            set { SetProperty(ref daytime, value); }
        }

        public string Day
        {
            get { return day; }
            set { SetProperty(ref day, value); }
        }

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        public string Price
        {
            get { return price; }
            set { SetProperty(ref price, value); }
        }

        public string PicURL
        {
            get { return picURL; }
            set { SetProperty(ref picURL, value); }
        }

        public int AgeMin
        {
            get { return agemin; }
            set { SetProperty(ref agemin, value); }
        }

        public int AgeMax
        {
            get { return agemax; }
            set { SetProperty(ref agemax, value); }
        }

        public int GroupMin
        {
            get { return groupmin; }
            set { SetProperty(ref groupmin, value); }
        }

        public int GroupMax
        {
            get { return groupmax; }
            set { SetProperty(ref groupmax, value); }
        }

        public string GenderList
        {
            get { return genderlist; }
            set { SetProperty(ref genderlist, value); }
        }

        /// <summary>
        /// Assigned without notification. The paging methods read it as the public event id they
        /// send to the API.
        /// </summary>
        public Guid EventId
        {
            get { return eventId; }
            set
            {
                eventId = value;
            }
        }

        public Guid Group_Id
        {
            get { return group_id; }
            set { SetProperty(ref group_id, value); }
        }

        public Guid PreMatched_Group_Id
        {
            get { return prematched_group_id; }
            set { SetProperty(ref prematched_group_id, value); }
        }

        public string PendingInvit_Received
        {
            get { return pendinginvit_received; }
            set { SetProperty(ref pendinginvit_received, value); }
        }

        public string PendingInvit_Sent
        {
            get { return pendinginvit_sent; }
            set { SetProperty(ref pendinginvit_sent, value); }
        }

        public string PendingInvit_TempChat
        {
            get { return pendinginvit_tempchat; }
            set { SetProperty(ref pendinginvit_tempchat, value); }
        }

        public string User_Type
        {
            get { return user_type; }
            set { SetProperty(ref user_type, value); }
        }

        public string MatchingSatus
        {
            get { return matchingstatus; }
            set { SetProperty(ref matchingstatus, value); }
        }

        public bool AllowPreMatch
        {
            get { return allowprematch; }
            set { SetProperty(ref allowprematch, value); }
        }

        /// <summary>
        /// List&lt;T&gt; raises no change events itself, so Add calls do not update bindings. Only
        /// replacing the list through the setter goes through SetProperty.
        /// </summary>
        public List<PublicGroupMembers> _listIntUsers;
        public List<PublicGroupMembers> ListIntUsers
        {
            get { return _listIntUsers; }
            set { SetProperty(ref _listIntUsers, value); }
        }

        public List<ListIntUserGroupsImage> _ListIntUserGroupsImage;
        /// <summary>
        /// Holds the interested user groups. Both group loaders append to it, and its last entry's
        /// entityId serves as the paging cursor.
        /// </summary>
        public List<ListIntUserGroupsImage> ListIntUserGroupsImage
        {
            get { return _ListIntUserGroupsImage; }
            set { SetProperty(ref _ListIntUserGroupsImage, value); }
        }

        #endregion

        /// <summary>
        /// Called when the view appears
        /// </summary>
        public void OnAppearing()
        {
            // Resets every list to empty and rebuilds the paging commands. The loaders call Clear,
            // Count and Last on these lists, so calling a loader before this runs throws on null.
            IsBusy = true;

            ListFriends = new List<FriendInfoClass>();

            ListPreMatchedUsers = new List<FriendInfoClass>();

            ListFriendsPreMatched = new List<FriendInfoClass>();

            ListIntUsers = new List<PublicGroupMembers>();

            ListIntUserGroupsImage = new List<ListIntUserGroupsImage>();

            // Each command wraps an async loader and discards its returned value. Results reach
            // the view through the list properties and MessagingCenter messages instead.
            LoadMoreIntUsersCommand = new Command(async () => await ExecuteLoadMoreIntUsersCommand());

            LoadIntUsersListCommand = new Command(async () => await ExecuteLoadIntUsersListCommand());

            LoadMoreIntUsersListCommand = new Command(async () => await ExecuteLoadMoreIntUsersListCommand());
        }

        #region GroupState

        /// <summary>
        /// true when the list of interested user groups is not empty
        /// </summary>
        /// <returns></returns>
        public bool ExecuteCheckListIntUserGroupsCommand()
        {
            // Returns false for an empty group list and true otherwise. It throws if OnAppearing
            // has not yet created the list.
            if(ListIntUserGroupsImage.Count == 0)
            {
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Load a specific selected event:
        /// 1. call API service - Output: selectedPublicEvent
        /// 2. Load the pics as ImageSource
        /// </summary>
        /// <returns></returns>
        public async Task<List<FriendInfoClass>> LoadPublicInterestId()
        {
            // Interested users are rebuilt from scratch on every load. The friend lists are not
            // cleared here, but the later GroupBy steps collapse repeated ids.
            ListIntUsers.Clear();

            List<PublicEventInt> intlist = new List<PublicEventInt>();

            Guid userId = Guid.Empty;

            try
            {
                // A missing or malformed stored id makes Guid.Parse throw, and the catch falls
                // back to Guid.Empty. The request is still sent with that empty id.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            Guid browsedInterestId = Guid.Empty;

            try
            {
                // A missing or malformed value leaves browsedInterestId as Guid.Empty, and the
                // detail request is still made with it.
                browsedInterestId = Guid.Parse(Plugin.Settings.CrossSettings.Current.GetValueOrDefault("BrowseToInterest", string.Empty));
            }
            catch
            {
                
            }

            try
            {
                // InterestId always comes from the stored setting here, whatever value navigation
                // passed in.
                InterestId = browsedInterestId;
                // A null response returns null below. Any exception while copying fields, for
                // example a null SelectedPublicEvent or a malformed friend id, also returns null,
                // keeping the fields already set.
                RootObjectPublicIntDetail p = await APIService.GetPublicInterestDetail(userId, browsedInterestId);

                if (p != null)
                {
                    #region all_details_variable

                    Id = p.SelectedPublicInterest.id;

                    EventId = p.SelectedPublicInterest.public_event_id;

                    IntDate = p.SelectedPublicInterest.interest_date;

                    Name = p.SelectedPublicEvent.public_event_Name;

                    Type = p.SelectedPublicEvent.public_event_Type;

                    // ToTitleCase uses the current culture's casing rules, for example "12 main
                    // street" becomes "12 Main Street".
                    TextInfo myTI = CultureInfo.CurrentCulture.TextInfo;

                    Address = myTI.ToTitleCase(p.SelectedPublicEvent.public_event_StreetAddress);

                    City = p.SelectedPublicEvent.public_event_City;

                    State = p.SelectedPublicEvent.public_event_State;

                    CityState = City + ", " + State;

                    // The length check guarantees at least 11 characters, which Substring(9, 2)
                    // needs. For example "07:30:00 PM" becomes "07:30" + " " + "PM", giving "07:30
                    // PM". Shorter values are kept unchanged.
                    if (p.SelectedPublicEvent.public_event_Time.Length > 10)
                    {
                        Time = p.SelectedPublicEvent.public_event_Time.Substring(0, 5) + " " + p.SelectedPublicEvent.public_event_Time.Substring(9, 2);
                    }

                    else
                    {
                        Time = p.SelectedPublicEvent.public_event_Time;
                    }

                    // Keeps only the first space-separated word, so "Friday night" becomes
                    // "Friday". A value without a space is kept whole.
                    if (p.SelectedPublicEvent.public_event_Day.Contains(' '))
                    {
                        Day = p.SelectedPublicEvent.public_event_Day.Split(' ')[0];
                    }
                    else
                    {
                        Day = p.SelectedPublicEvent.public_event_Day;
                    }

                    // The single & evaluates both tests. With "Friday night" and "07:30:00 PM" the
                    // result is "Friday 07:30". If the day has no space or the time has 6
                    // characters or fewer, the raw day and raw time are joined with a space.
                    if ((p.SelectedPublicEvent.public_event_Day.Contains(' ')) & (p.SelectedPublicEvent.public_event_Time.Length > 6))
                    {
                        DayTime = p.SelectedPublicEvent.public_event_Day.Split(' ')[0] + " " + p.SelectedPublicEvent.public_event_Time.Substring(0, 5);
                    }
                    else
                    {
                        DayTime = p.SelectedPublicEvent.public_event_Day + " " + p.SelectedPublicEvent.public_event_Time;
                    }

                    Description = p.SelectedPublicEvent.public_event_Description;

                    // Prefixes the start price's default string form with "$", so 25 becomes
                    // "$25".
                    Price = "$" + p.SelectedPublicEvent.public_event_startprice.ToString();

                    PublicPrivate = p.SelectedPublicEvent.PublicPrivate;

                    AgeMax = p.SelectedPublicInterest.age_max;

                    AgeMin = p.SelectedPublicInterest.age_min;

                    GroupMax = p.SelectedPublicInterest.group_max;

                    GroupMin = p.SelectedPublicInterest.group_min;

                    // The raw gender string is stored in settings before being reformatted for
                    // display below.
                    Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("SelectedGender", p.SelectedPublicInterest.gender);

                    // Strips brackets and quotes and puts each comma-separated entry on its own
                    // line, so ["Male","Female"] becomes "Male" and "Female" on two lines. A null
                    // gender throws and ends in the catch.
                    GenderList = p.SelectedPublicInterest.gender.Replace("[", "")
                                        .Replace("]", "")
                                        .Replace("\"", "")
                                        .Replace(",", "\n");

                    Group_Id = p.SelectedPublicInterest.FriendGroupId;

                    PreMatched_Group_Id = p.SelectedPublicInterest.PreMatched_Id;

                    NbFriends = p.SelectedPublicInterest.NbFriends;

                    // FriendsIds is only overwritten when the response has a value. A null value
                    // keeps whatever FriendsIds held before.
                    if (p.SelectedPublicInterest.Friends_id != null)
                        FriendsIds = p.SelectedPublicInterest.Friends_id;

                    List<Guid> FriendsIdsList = new List<Guid>();

                    // Needs more than one character before splitting on commas. Each piece goes
                    // through Guid.Parse, so one malformed piece throws and makes the whole method
                    // return null.
                    if ((FriendsIds != null) && (FriendsIds.Length > 1))
                    {
                        FriendsIdsList = FriendsIds.Split(',').ToList().Select(u => Guid.Parse(u)).ToList();
                    }

                    // Null pending strings become empty strings, so later Contains calls on them
                    // cannot throw.
                    if (p.SelectedPublicInterest.PendingInvit_Received != null)

                        PendingInvit_Received = p.SelectedPublicInterest.PendingInvit_Received;

                    else PendingInvit_Received = string.Empty;

                    if (p.SelectedPublicInterest.PendingInvit_Sent != null)

                        PendingInvit_Sent = p.SelectedPublicInterest.PendingInvit_Sent;

                    else PendingInvit_Sent = string.Empty;

                    if (p.SelectedPublicInterest.PendingInvit_TempChat != null)

                        PendingInvit_TempChat = p.SelectedPublicInterest.PendingInvit_TempChat;

                    else PendingInvit_TempChat = string.Empty;

                    User_Type = p.SelectedPublicInterest.UserType;

                    MatchingSatus = p.SelectedPublicInterest.MatchingStatus;

                    EnoughFriendGroupCredit = p.SelectedPublicInterest.EnoughFriendGroupCredit;

                    AllowPreMatch = p.SelectedPublicInterest.AllowPreMatch;

                    // A null flagged-id value becomes an empty string rather than keeping the
                    // earlier value.
                    if (p.SelectedPublicInterest.permFlaggedId != null)
                        FlaggedIds = p.SelectedPublicInterest.permFlaggedId;

                    else FlaggedIds = string.Empty;

                    PicURL = p.SelectedPublicEvent.public_event_picURL;

                    // FromStream takes a factory, so the download runs when the image is loaded.
                    // An error in it therefore happens outside this try block.
                    EventPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(PicURL)));

                    #endregion

                    #region Interested_users

                    // intlist stays the empty list created above when the response has no list.
                    // itemcount changes only for a nonzero count.
                    if (p.listInterested != null)
                        intlist = p.listInterested;
                    if (p.itemcount != 0)
                        itemcount = p.itemcount;

                    if ((intlist != null) && (intlist.Count != 0))
                    {

                        foreach (PublicEventInt element in intlist)
                        {
                            // Each iteration of foreach has its own element variable, so each
                            // image factory downloads its own user's picture URL.
                            ListIntUsers.Add(new PublicGroupMembers
                            {
                                memberId = element.id,

                                memberName = element.user_FirstName,

                                memberAge = element.user_age,

                                memberGender = element.user_gender,

                                memberPic = element.user_picURL,

                                guestpicsource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.user_picURL)))

                            }); ;
                        }
                    }

                    #endregion

                    #region Friends

                    // Precedence is pre-matched group, then friend group, then user id. For
                    // example, when both group ids are set, the pre-matched group wins.
                    if (PreMatched_Group_Id != Guid.Empty)
                    {
                        LocalEntityId = PreMatched_Group_Id;
                    }
                    else if (Group_Id != Guid.Empty)
                    {
                        LocalEntityId = Group_Id;
                    }
                    else
                    {
                        LocalEntityId = userId;
                    }

                    List<FriendInfoClass> m_listInvFriends = new List<FriendInfoClass>();

                    // With pre-matched users present and a nonzero friend count, invited friends
                    // are the pre-matched users whose id is in FriendsIdsList. Without pre-matched
                    // users, invitedFriends is used, and a null value throws into the catch. A
                    // friend count of 0 leaves the list empty.
                    if ((p.PreMatchedUsers != null) && (p.SelectedPublicInterest.NbFriends != 0))
                    {
                        m_listInvFriends = p.PreMatchedUsers.Where(u => FriendsIdsList.Contains(u.friendid)).ToList();
                    }
                    else if ((p.PreMatchedUsers == null) && (p.SelectedPublicInterest.NbFriends != 0))
                    {
                        m_listInvFriends = p.invitedFriends.ToList();
                    }

                    foreach (FriendInfoClass element in m_listInvFriends)
                    {
                        ListFriends.Add(new FriendInfoClass
                        {
                            friendid = element.friendid,
                            friendpic = element.friendpic,
                            friendpicsource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.friendpic)))

                        });

                    }

                    // Keeps the first entry for each friendid. For example, [A, B, A] becomes [A,
                    // B].
                    ListFriends = ListFriends
                        .GroupBy(u => u.friendid)
                        .Select(u => u.First())
                        .ToList();

                    // The dictionary is created at declaration, so this is a reset before
                    // refilling. Because the same instance may already be stored in
                    // Application.Current.Properties, clearing it here also empties that stored
                    // entry.
                    if (FriendListDict != null)
                    {
                        FriendListDict.Clear();
                    }

                    foreach (FriendInfoClass element in m_listInvFriends)
                    {
                        // Indexer assignment means a repeated friendid overwrites the earlier
                        // entry, so the last one wins here, while ListFriends keeps the first.
                        FriendListDict[element.friendid] = new CollectionFriendsList
                        {
                            Friendid = element.friendid,
                            Friendname = element.friendname,
                            FriendPicURL = element.friendpic,
                            FriendPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.friendpic)))
                        };

                    }

                    // The dictionary is published only when it has entries, and what is stored is
                    // a reference to this same instance.
                    if (FriendListDict.Count != 0)
                    {
                        Application.Current.Properties["FriendListDict"] = this.FriendListDict;
                    }
                    #endregion

                    #region PreMatches

                    // Pre-matched users are only processed when the response includes them.
                    // Otherwise ListPreMatchedUsers stays as it was.
                    if (p.PreMatchedUsers != null)
                    {
                        List<FriendInfoClass> prematchedfriends = new List<FriendInfoClass>();

                        if (FriendsIds != null)
                        {
                            // A user is excluded when the text of their id appears anywhere in the
                            // comma-separated FriendsIds string. This is a substring test, not a
                            // parsed comparison.
                            prematchedfriends = p.PreMatchedUsers.Where(u => !(FriendsIds.Contains(u.friendid.ToString()))).ToList();
                        }
                        else
                        {
                            prematchedfriends = p.PreMatchedUsers;
                        }

                        foreach (FriendInfoClass element in prematchedfriends)
                        {
                            ListPreMatchedUsers.Add(new FriendInfoClass
                            {
                                friendid = element.friendid,
                                friendpic = element.friendpic,
                                friendpicsource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.friendpic)))

                            });

                        }



                        // As with ListFriends, repeated friendid entries keep their first
                        // occurrence.
                        ListPreMatchedUsers = ListPreMatchedUsers
                            .GroupBy(u => u.friendid)
                            .Select(u => u.First())
                            .ToList();
                    }

                    #endregion

                    #region Return final list of friends for the friends list

                    //Concatenate lists if not empty

                    if ((ListFriends.Count > 0) & (ListPreMatchedUsers.Count > 0))
                    {
                        // Friends come first in the joined list. When only one list has entries,
                        // ListFriendsPreMatched refers to that same list rather than a copy.
                        ListFriendsPreMatched = ListFriends.Concat(ListPreMatchedUsers).ToList();
                    }
                    else if ((ListFriends.Count == 0) & (ListPreMatchedUsers.Count > 0))
                    {
                        ListFriendsPreMatched = ListPreMatchedUsers;
                    }
                    else if ((ListFriends.Count > 0) & (ListPreMatchedUsers.Count == 0))
                    {
                        ListFriendsPreMatched = ListFriends;
                    }
                    else
                    {
                        ListFriendsPreMatched = new List<FriendInfoClass>();
                    }

                    // The returned list is a new, de-duplicated list, while ListFriendsPreMatched
                    // keeps any duplicates. For example, friends [A, B] and pre-matched [B, C]
                    // give [A, B, C], with B taken from the friends list.
                    return ListFriendsPreMatched
                        .GroupBy(x => x.friendid)
                        .Select(x => x.First())
                        .ToList();

                    #endregion
                }

                // Reached only when the API returned null, and in that case no fields are changed.
                return null;

            }
            catch (Exception)
            {
                // Any failure returns null, the same result as a null response, so callers cannot
                // tell the two apart.
                return null;
            }

        }

        public async Task<ObservableCollection<PublicGroupMembers>> ExecuteLoadMoreIntUsersCommand()
        {
            // Paging ends once the loaded user count equals useritemcount. That count is set by
            // the group loaders, not by this method. With useritemcount 0 and no users loaded,
            // nothing is fetched.
            if (useritemcount == ListIntUsers.Count)
            {
                return null;
            }

            Guid userId = Guid.Empty;

            try
            {
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            Guid publicevent_id = EventId;

            // Last() needs at least one loaded user, and because this line is outside the try, an
            // empty list throws to the caller.
            Guid last_item_user_id = ListIntUsers.Last().memberId;

            try
            {
                // Requests the next batch after the last loaded member, using that member's id as
                // the cursor.
                RootObjectIntUsers p = await APIService.LoadMorePublicIntUsers(userId, publicevent_id, last_item_user_id);

                if (p != null)
                {
                    if (p.listInterested != null)
                    {

                        // A batch of fewer than six users tells subscribers to stop loading, but
                        // the batch is still appended.
                        if (p.listInterested.Count < 6)
                        {
                            MessagingCenter.Send("StopLoading", "StopLoadingIntUsers");
                        }

                        foreach (PublicEventInt element in p.listInterested)
                        {
                            ListIntUsers.Add(new PublicGroupMembers
                            {
                                memberId = element.id,

                                memberName = element.user_FirstName,

                                memberAge = element.user_age,

                                memberGender = element.user_gender,

                                memberPic = element.user_picURL,

                                guestpicsource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element.user_picURL)))

                            });
                        }

                        // Removes repeated memberIds, keeping the first occurrence. Reassigning
                        // through the setter is the step that goes through SetProperty.
                        ListIntUsers = ListIntUsers
                            .GroupBy(x => x.memberId, (key, group) => group.First())
                            .ToList();
                    }

                    // Every path returns null. The loaded users reach the view only through
                    // ListIntUsers.
                    return null;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the interested user groups with their members and pics together
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<ListIntUserGroupsImage>> ExecuteLoadIntUsersListCommand()
        {
            // Skips only when groups are already loaded and their count equals the total. On a
            // first load with an empty list it always fetches, even when useritemcount is 0.
            if ((ListIntUserGroupsImage.Count > 0) & (useritemcount == ListIntUserGroupsImage.Count))
            {
                return null;
            }

            Guid userId = Guid.Empty;

            try
            {
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            Guid publicevent_id = EventId;

            // An empty cursor asks for the first page. Once groups are loaded, the last group's
            // entityId is sent instead.
            Guid last_item_group_id = Guid.Empty;

            if (ListIntUserGroupsImage.Count > 0)
            {
                last_item_group_id = ListIntUserGroupsImage.Last().entityId;
            }

            try
            {
                RootObjectIntUserGroups p = await APIService.LoadPublicIntUserGroups(userId, publicevent_id, last_item_group_id);

                if (p != null)
                {
                    // The total is refreshed from each response before the new groups are counted
                    // against it.
                    useritemcount = p.useritemcount;

                    if (p.listGroupUsers != null)
                    {
                        // A batch of fewer than five groups tells subscribers to stop loading.
                        if (p.listGroupUsers.Count < 5)
                        {
                            MessagingCenter.Send("StopLoading", "StopLoadingIntUsers");
                        }

                        foreach (ListIntUserGroups element in p.listGroupUsers)
                        {
                            #region loading pics of all groups
                            Dictionary<Guid, ImageSource> grouppic = new Dictionary<Guid, ImageSource>();

                            // Each member's first string is used as the picture URL. Value[0] is
                            // read inside the factory, so an empty list fails only when the image
                            // loads.
                            foreach (KeyValuePair<Guid, List<string>> element2 in element.groupMember)
                            {
                                grouppic.Add(element2.Key, ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element2.Value[0]))));
                            }
                            #endregion

                            #region groupage and different visibility options
                            string groupage = string.Empty;
                            // Fewer than two member pictures shows a single age such as "23 yo".
                            // Otherwise the range is shown, such as "21-27 yo".
                            if (grouppic.Count < 2)
                            {
                                groupage = element.groupMinAge.ToString() + " yo";
                            }
                            else
                            {
                                groupage = element.groupMinAge.ToString() + "-" + element.groupMaxAge.ToString() + " yo";
                            }

                            // Set to 1 when this group's id text appears anywhere in the
                            // temporary-chat string, otherwise 0.
                            int GroupChat = 0;
                            if (PendingInvit_TempChat != null)
                            {
                                if (PendingInvit_TempChat.Contains(element.entityId.ToString()))
                                {
                                    GroupChat = 1;
                                }
                            }

                            // Set to 1 when the group's id appears in either the received or the
                            // sent invitation string.
                            int GroupInvit = 0;
                            if ((PendingInvit_Received != null))
                            {
                                if (PendingInvit_Received.Contains(element.entityId.ToString()))
                                {
                                    GroupInvit = 1;
                                }
                            }
                            if (PendingInvit_Sent != null)
                            {
                                if (PendingInvit_Sent.Contains(element.entityId.ToString()))
                                {
                                    GroupInvit = 1;
                                }
                            }
                            #endregion

                            // Appends to the existing list in place, so later pages keep adding
                            // after the current cursor.
                            ListIntUserGroupsImage.Add(new ListIntUserGroupsImage
                            {
                                entityId = element.entityId,

                                UserType = element.UserType,

                                groupMemberPic = grouppic,

                                groupMember = element.groupMember,

                                groupSize = element.groupSize,

                                groupMinAge = element.groupMinAge,

                                groupMaxAge = element.groupMaxAge,

                                groupAgeRange = groupage,

                                AllowPreMatch = element.AllowPreMatch,

                                MessageBool = GroupChat,

                                PendingInviteBool = GroupInvit,

                            });

                        }

                        // Also sends the stop message once the loaded count reaches the reported
                        // total. A small final batch can therefore send it twice.
                        if (useritemcount == ListIntUserGroupsImage.Count)
                        {
                            MessagingCenter.Send("StopLoading", "StopLoadingIntUsers");
                        }
                    }

                    // Every path returns null. The groups are delivered through
                    // ListIntUserGroupsImage.
                    return null;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<ListIntUserGroupsImage>> ExecuteLoadMoreIntUsersListCommand()
        {
            // Unlike the first-page loader, this guard does not need a non-empty list. With no
            // groups and a total of 0 it returns at once.
            if (useritemcount == ListIntUserGroupsImage.Count)
            {
                return null;
            }

            Guid userId = Guid.Empty;

            try
            {
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            Guid publicevent_id = EventId;

            Guid last_item_group_id = Guid.Empty;

            if (ListIntUserGroupsImage.Count > 0)
            {
                last_item_group_id = ListIntUserGroupsImage.Last().entityId;
            }

            try
            {
                RootObjectIntUserGroups p = await APIService.LoadPublicIntUserGroups(userId, publicevent_id, last_item_group_id);

                if (p != null)
                {
                    useritemcount = p.useritemcount;

                    if (p.listGroupUsers != null)
                    {
                        if (p.listGroupUsers.Count < 5)
                        {
                            MessagingCenter.Send("StopLoading", "StopLoadingIntUsers");
                        }

                        foreach (ListIntUserGroups element in p.listGroupUsers)
                        {
                            #region loading pics of all groups
                            Dictionary<Guid, ImageSource> grouppic = new Dictionary<Guid, ImageSource>();

                            foreach (KeyValuePair<Guid, List<string>> element2 in element.groupMember)
                            {
                                grouppic.Add(element2.Key, ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(element2.Value[0]))));
                            }
                            #endregion loading pics of all groups

                            #region groupage and different visibility options
                            string groupage = string.Empty;
                            if (grouppic.Count < 2)
                            {
                                groupage = element.groupMinAge.ToString() + " yo";
                            }
                            else
                            {
                                groupage = element.groupMinAge.ToString() + "-" + element.groupMaxAge.ToString() + " yo";
                            }

                            int GroupChat = 0;
                            if (PendingInvit_TempChat != null)
                            {
                                if (PendingInvit_TempChat.Contains(element.entityId.ToString()))
                                {
                                    GroupChat = 1;
                                }
                            }

                            int GroupInvit = 0;
                            if ((PendingInvit_Received != null))
                            {
                                if (PendingInvit_Received.Contains(element.entityId.ToString()))
                                {
                                    GroupInvit = 1;
                                }
                            }
                            if (PendingInvit_Sent != null)
                            {
                                if (PendingInvit_Sent.Contains(element.entityId.ToString()))
                                {
                                    GroupInvit = 1;
                                }
                            }
                            #endregion groupage and different visibility options

                            #region this is for other option to add new itesm
                            ListIntUserGroupsImage.Add(new ListIntUserGroupsImage
                            {
                                entityId = element.entityId,

                                UserType = element.UserType,

                                groupMemberPic = grouppic,

                                groupMember = element.groupMember,

                                groupSize = element.groupSize,

                                groupMinAge = element.groupMinAge,

                                groupMaxAge = element.groupMaxAge,

                                groupAgeRange = groupage,

                                AllowPreMatch = element.AllowPreMatch,

                                MessageBool = GroupChat,

                                PendingInviteBool = GroupInvit,

                            });
                            #endregion this is for other option to add new itesm
                        }

                        // Captured before the reload message is sent, so the stop decision
                        // reflects the count right after this batch.
                        bool allGroupsLoaded = useritemcount == ListIntUserGroupsImage.Count;

                        // Sent after every successful batch, including an empty one, so
                        // subscribers can refresh the group view.
                        MessagingCenter.Send<string>("ReloadUsersGroups", "ReloadIntUsersGroups");

                        if (allGroupsLoaded)
                        {
                            MessagingCenter.Send("StopLoading", "StopLoadingIntUsers");
                        }

                        // Returns the view model's own list instance, not a copy.
                        return ListIntUserGroupsImage;
                    }

                    return null;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Keyed by friendid and created once at construction. LoadPublicInterestId clears and
        /// refills it, then stores it in Application.Current.Properties under "FriendListDict".
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendListDict = new Dictionary<Guid, CollectionFriendsList>();

    }
}

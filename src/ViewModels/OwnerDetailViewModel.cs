/*
 * Presents a single private event: the constructor copies the Private_Event stored in application
 * properties into bindable fields and sets up an image source for the event picture, and
 * LoadFriendsGuests later fills the invited-friends and interested-people collections from one API
 * call. The current user id, read from stored preferences, decides which friend is skipped and
 * whether the owner is listed among invited friends. Friend entries go both into an observable
 * collection, emptied on every load, and into a dictionary keyed by id that keeps entries across
 * loads. Each picture is fetched lazily from its URL through a stream factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Xamarin.Forms;

using FenleRen.Models;
using FenleRen.Services;

using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using System.IO;
using FFImageLoading.Work;

namespace FenleRen.ViewModels
{
    /// <summary>
    /// Shell navigation can set PrivateEvent from a query parameter of the same name; the
    /// constructor separately reads the event from application properties.
    /// </summary>
    [QueryProperty(nameof(PrivateEvent), nameof(PrivateEvent))]
    public class OwnerDetailViewModel : BaseViewModel
    {
        public Private_Event privateevent;
        public Guid eventId;
        public Guid ownerId;
        public string name;
        public string type;
        public string address;
        public string city;
        public string state;
        public string citystate;
        public string time;
        public string day;
        public string daytime;
        public string description;
        public int price;
        public string PublicPrivate;
        public List<User> eventfriends;
        public string picURL;
        public int itemcount { get; set; }
        public int groupallowed;
        public int agemin;
        public int agemax;
        public int groupmin;
        public int groupmax;
        public string genderlist;
        public string private_event_ownerfriends;
        public Guid group_id;
        public string user_type;
        public Guid event_group_id;
        public Guid ownerFriendGroupId;
        public string matchingstatus;
        public bool detailsLoaded;
        /// <summary>
        /// Filled by LoadFriendsGuests; OnAppearing swaps in new empty instances rather than
        /// clearing these.
        /// </summary>
        public ObservableCollection<FriendInfoClass> invited_friends = new ObservableCollection<FriendInfoClass>();
        public ObservableCollection<InterestedPeopleClass> interested_people = new ObservableCollection<InterestedPeopleClass>();
        /// <summary>
        /// Interested people whose id does not occur in the response's group member id string.
        /// </summary>
        public List<InterestedPeopleClass> interested_people_nongroupmembers = new List<InterestedPeopleClass>();

        /// <summary>
        /// Keyed by friend id and never cleared in this class, so entries gathered by earlier loads
        /// remain.
        /// </summary>
        public Dictionary<Guid, CollectionFriendsList> FriendListDict = new Dictionary<Guid, CollectionFriendsList>();
        public Dictionary<Guid, CollectionFriendsList> GuestListDict = new Dictionary<Guid, CollectionFriendsList>();
        public bool DetailsLoaded
        {
            get => detailsLoaded;
            set => SetProperty(ref detailsLoaded, value);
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
        public ImageSource _eventPicSource;
        public ImageSource EventPicSource
        {
            get { return _eventPicSource; }
            // Unlike most properties here, this setter raises no change notification.
            set { _eventPicSource = value; }
        }
        public string Private_Event_Ownerfriends
        {
            get => private_event_ownerfriends;
            set => SetProperty(ref private_event_ownerfriends, value);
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
        /// A public field rather than a property, set by LoadFriendsGuests from the owner's picture
        /// URL when the viewer is not the owner.
        /// </summary>
        public ImageSource OwnerPicSource;
        public Private_Event PrivateEvent
        {
            get
            {
                return privateevent;
            }
            set
            {
                privateevent = value;
            }
        }
        /// <summary>
        /// EventId and OwnerId write their fields without SetProperty, so changes to them raise no
        /// notification.
        /// </summary>
        public Guid EventId
        {
            get => eventId;
            set => eventId = value;
        }
        public Guid OwnerId
        {
            get => ownerId;
            set =>  ownerId = value;
        }
        public Guid Group_Id
        {
            get => group_id;
            set => SetProperty(ref group_id, value);
        }
        public string User_Type
        {
            get => user_type;
            set => SetProperty(ref user_type, value);
        }
        public Guid Event_Group_Id
        {
            get => event_group_id;
            set => SetProperty(ref event_group_id, value);
        }

        public Guid OwnerFriendGroupId
        {
            get => ownerFriendGroupId;
            set => SetProperty(ref ownerFriendGroupId, value);
        }

        public string MatchingSatus
        {
            get => matchingstatus;
            set => SetProperty(ref matchingstatus, value);
        }
        public OwnerDetailViewModel()
        {
            // Precondition: a Private_Event must be stored under this key before construction; a
            // missing key throws from the indexer, and a value of another type becomes null and
            // makes the next line throw.
            PrivateEvent = Application.Current.Properties["OwnerEventDetail"] as Private_Event;
            // Fields are assigned directly, bypassing SetProperty, so no PropertyChanged fires
            // while the model is being built.
            eventId = PrivateEvent.id;
            EventId = PrivateEvent.id;
            ownerId = PrivateEvent.ownerid;
            OwnerId = PrivateEvent.ownerid;
            ownerFriendGroupId = PrivateEvent.OwnerFriendGroupId;
            name = PrivateEvent.private_event_Name;
            type = PrivateEvent.private_event_Type;
            address = PrivateEvent.private_event_StreetAddress;
            city = PrivateEvent.private_event_City;
            state = PrivateEvent.private_event_State;
            time = PrivateEvent.private_event_Time;
            day = PrivateEvent.private_event_Day;
            description = PrivateEvent.private_event_Description;
            price = PrivateEvent.private_event_startprice;
            genderlist = PrivateEvent.private_event_gender;
            agemax = PrivateEvent.private_event_agemax;
            agemin = PrivateEvent.private_event_agemin;
            groupmax = PrivateEvent.private_event_sizemax;
            groupmin = PrivateEvent.private_event_sizemin;
            groupallowed = PrivateEvent.private_event_groupallowed;

            PicURL = PrivateEvent.private_event_picURL;
            // The factory runs when the image is loaded, downloading the whole picture
            // synchronously with WebClient into a memory stream; nothing is fetched during
            // construction.
            EventPicSource = ImageSource.FromStream(
                                    () =>  new System.IO.MemoryStream(
                                                new WebClient().DownloadData(PrivateEvent.private_event_picURL)));
            private_event_ownerfriends = PrivateEvent.private_event_ownerfriends;
            PublicPrivate = PrivateEvent.PublicPrivate;
            detailsLoaded = false;
        }

        public void OnAppearing()
        {
            // Replacing rather than clearing leaves anything holding the old instances with their
            // old items; the check below then sees empty collections.
            invited_friends = new ObservableCollection<FriendInfoClass>();
            interested_people = new ObservableCollection<InterestedPeopleClass>();
            CheckFriendsGuestsLoaded();
        }

        public bool CheckFriendsGuestsLoaded()
        {
            // True when either collection has at least one entry; the non-short-circuit |
            // evaluates both counts.
            if (invited_friends.Count > 0 | interested_people.Count > 0)
            {
                return true;
            }
            else { return false; }
        }

        public async Task<bool> LoadFriendsGuests()
        {
            // Clearing first means a reload starts from empty lists, while FriendListDict keeps
            // its earlier entries.
            invited_friends.Clear();
            interested_people.Clear();
            interested_people_nongroupmembers.Clear();
            // The user id is parsed before the try, so a missing or malformed stored id throws
            // FormatException to the caller instead of producing false.
            var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            try
            {
                // One call returns invited friends, owner info, interested people and the group
                // member id string for this user and event.
                RootObjectOwnerEventInfo response = await APIService.GetOwnerEventGuests(userId, eventId);
                if (response != null)
                {
                    if (response.invited_friends.Count != 0)
                    {
                        // The current user is filtered out so they never appear as their own
                        // invited friend.
                        var unduplicateFriends = response.invited_friends.Where(u => u.id != userId);
                        foreach (var element in unduplicateFriends)
                        {
                            // Skips ids already added, so a friend repeated in the response
                            // appears once.
                            if (!invited_friends.Where(u => u.friendid == element.id).Any())
                            {
                                // The picture source downloads user_picURL only when displayed, so
                                // an unreachable URL fails at that point rather than during this
                                // load.
                                invited_friends.Add(new FriendInfoClass
                                {
                                    friendid = element.id,
                                    friendname = element.user_FirstName,
                                    friendpic = element.user_picURL,
                                    friendpicsource = ImageSource.FromStream(
                                        () => new MemoryStream(new WebClient().DownloadData(element.user_picURL)))
                                });
                            }
                            // The guard avoids the ArgumentException that Dictionary.Add throws on
                            // a duplicate key, which would otherwise occur on every reload because
                            // the dictionary is not cleared.
                            if (!FriendListDict.ContainsKey(element.id))
                            {
                                FriendListDict.Add(element.id, new CollectionFriendsList
                                {
                                    Friendid = element.id,
                                    Friendname = element.user_FirstName,
                                    FriendPicURL = element.user_picURL,
                                    FriendPicSource = ImageSource.FromStream(
                                    () => new MemoryStream(new WebClient().DownloadData(element.user_picURL)))
                                });

                            }
                        }
                        invited_friends.Distinct();

                    };

                    // The owner is added only when owner info exists and the current user is
                    // someone else; an owner viewing their own event is not listed among invited
                    // friends.
                    if (response.owner_info != null & userId != ownerId)
                    {
                        if (!invited_friends.Where(u => u.friendid == response.owner_info.id).Any())
                        {
                            invited_friends.Add(new FriendInfoClass
                            {
                                friendid = response.owner_info.id,
                                friendname = response.owner_info.user_FirstName,
                                friendpic = response.owner_info.user_picURL,
                                friendpicsource = ImageSource.FromStream(
                               () => new MemoryStream(new WebClient().DownloadData(response.owner_info.user_picURL)))
                            });
                        }
                        OwnerPicSource = ImageSource.FromStream(
                            () => new MemoryStream(new WebClient().DownloadData(response.owner_info.user_picURL)));
                    }

                    if (response.interested_people.Count != 0)
                    {
                        foreach (var element in response.interested_people)
                        {
                            // Deduplicated by person_id, keeping the first occurrence from the
                            // response.
                            if (!interested_people.Where(u => u.person_id == element.person_id).Any())
                            {
                                interested_people.Add(new InterestedPeopleClass
                                {
                                    person_pic = element.person_pic,
                                    guestpicsource = ImageSource.FromStream(
                                   () => new MemoryStream(new WebClient().DownloadData(element.person_pic))),
                                    interest_id = element.interest_id,
                                    person_id = element.person_id,
                                    person_name = element.person_name,
                                    person_age = element.person_age,
                                    person_gender = element.person_gender,
                                    group_id = element.group_id,
                                    userType = element.userType,
                                    event_group_id = element.event_group_id
                                });
                            }
                        }
                        interested_people.Distinct();
                        // Copied into a List so the filtering below leaves interested_people
                        // unchanged.
                        interested_people_nongroupmembers = interested_people.ToList();
                        if (response.groupMembersID != string.Empty)
                        {
                            // A person is excluded when their id text occurs anywhere inside
                            // groupMembersID, a substring match on one string; if it holds two
                            // GUIDs separated by a comma, both of those people are dropped.
                            interested_people_nongroupmembers = interested_people_nongroupmembers.Where(u => !response.groupMembersID.Contains(u.person_id.ToString())).ToList();

                        }

                    }
                    // A null response also returns true, leaving all three lists empty.
                    return true;
                }
                else { return true; }


            }
            catch (Exception ex)
            {
                // Any exception inside the try, such as a failed API call, is caught and reported
                // as false, keeping whatever entries were added before the failure.
                return false;
            }
        }

    }
}

/*
 * Loads and exposes the details of one private interest and its event for a detail page, and
 * builds the list of friends shown with it. OnAppearing has to run before LoadPrivateInterestId,
 * because it creates the ListFriends list that the load clears and refills. LoadPrivateInterestId
 * takes the user id from Preferences and the interest id from the "BrowseToInterest" setting,
 * fetches one RootObjectPrivateIntDetail through APIService and copies its fields into the
 * bindable properties, reshaping time, day, price and gender text on the way. Every path of the
 * load returns the shared ListFriends instance, so callers and the view model hold the same list.
 */
using FenleRen.Models;
using FenleRen.Services;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.ViewModels
{

    /// <summary>
    /// Shell navigation copies the "InterestId" query parameter into the InterestId property when
    /// this view model is the target of a route.
    /// </summary>
    [QueryProperty(nameof(InterestId), nameof(InterestId))]
    public class InterestsDetailViewModelPrivate : BaseViewModel
    {
        //native var
        public Guid interestId, eventId;
        public string name;
        public Guid ownerid;
        public string ownername;
        public string ownerpic;
        public string intdate;
        public string type;
        public string address;
        public string city;
        public string state;
        public string citystate;
        public string time;
        public string day;
        public string daytime;
        public string description;
        public string price;
        public string PublicPrivate;
        public List<User> eventfriends;
        public string picURL;
        public string[] tempAryPublicEvent;
        public byte[] decBytesPublicEvent;
        public System.IO.MemoryStream msPublicEvent;
        public ImageSource EventPicSource;
        public ImageSource OwnerPicSource;
        public int groupallowed;
        public int agemin;
        public int agemax;
        public int groupmin;
        public int groupmax;
        public string genderlist;
        /// <summary>
        /// One list instance shared by OnAppearing and LoadPrivateInterestId; a caller that keeps
        /// the returned list sees it cleared and refilled by the next load.
        /// </summary>
        public List<FriendInfoClass> ListFriends;

        public Guid group_id;
        public string user_type;
        public string matchingstatus;
        public int enoughfriendgroupcredit;

        public int itemcount { get; set; }
        public Guid Id { get; set; }

        public Command LoadEventDetailCommand { get; }
        public Command UpdateInterestCommand { get; }

        /// <summary>
        /// The setter writes the field directly instead of going through SetProperty, unlike most
        /// properties here.
        /// </summary>
        public Guid InterestId
        {
            get => interestId;
            set
            {
                interestId = value;
            }
        }

        public string Name
        {
            get => name;
            set { SetProperty(ref name, value); }
        }

        public int EnoughFriendGroupCredit
        {
            get => enoughfriendgroupcredit;
            set { SetProperty(ref enoughfriendgroupcredit, value); }
        }

        public string IntDate
        {
            get => intdate;
            set { SetProperty(ref intdate, value); }
        }

        public string Type
        {
            get => type;
            set { SetProperty(ref type, value); }
        }

        public string Address
        {
            get => address;
            set { SetProperty(ref address, value); }
        }

        public string City
        {
            get => city;
            set { SetProperty(ref city, value); }
        }

        public string State
        {
            get => state;
            set { SetProperty(ref state, value); }
        }

        public string CityState
        {
            get => citystate;
            set { SetProperty(ref citystate, value); }
        }

        public string Time
        {
            get => time;
            set { SetProperty(ref time, value); }
        }

        public string DayTime
        {
            get => daytime;
            set { SetProperty(ref daytime, value); }
        }

        public string Day
        {
            get => day;
            set { SetProperty(ref day, value); }
        }

        public string Description
        {
            get => description;
            set { SetProperty(ref description, value); }
        }

        public string Price
        {
            get => price;
            set { SetProperty(ref price, value); }
        }

        public string PicURL
        {
            get => picURL;
            set { SetProperty(ref picURL, value); }
        }

        public Guid OwnerId
        {
            get => ownerid;
            set { SetProperty(ref ownerid, value); }
        }

        public string OwnerName
        {
            get => ownername;
            set { SetProperty(ref ownername, value); }
        }

        public string OwnerPic
        {
            get => ownerpic;
            set { SetProperty(ref ownerpic, value); }
        }
        public int GroupAllowed
        {
            get => groupallowed;
            set { SetProperty(ref groupallowed, value); }
        }
        public int AgeMin
        {
            get => agemin;
            set { SetProperty(ref agemin, value); }
        }
        public int AgeMax
        {
            get => agemax;
            set { SetProperty(ref agemax, value); }
        }
        public int GroupMin
        {
            get => groupmin;
            set { SetProperty(ref groupmin, value); }
        }
        public int GroupMax
        {
            get => groupmax;
            set { SetProperty(ref groupmax, value); }
        }
        public string GenderList
        {
            get => genderlist;
            set { SetProperty(ref genderlist, value); }
        }

        /// <summary>
        /// Assigned straight to the field, like InterestId, rather than through SetProperty.
        /// </summary>
        public Guid EventId
        {
            get => eventId;
            set
            {
                eventId = value;
            }
        }


        public Guid Group_Id
        {
            get => group_id;
            set { SetProperty(ref group_id, value); }
        }

        public string User_Type
        {
            get => user_type;
            set { SetProperty(ref user_type, value); }
        }

        public string MatchingSatus
        {
            get => matchingstatus;
            set { SetProperty(ref matchingstatus, value); }
        }

        /// <summary>
        /// Replaces ListFriends with a new empty list; LoadPrivateInterestId calls Clear on it
        /// before its try block, so a null list there would throw to the caller.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
            ListFriends = new List<FriendInfoClass>();
        }



        public async Task<List<FriendInfoClass>> LoadPrivateInterestId()
        {

            ListFriends.Clear();

            // Both ids are parsed outside the try block, so a missing or malformed stored value
            // throws FormatException to the caller instead of returning an empty list. The
            // interest id comes from the "BrowseToInterest" setting, not from InterestId.
            Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            Guid interestIdx = Guid.Parse(CrossSettings.Current.GetValueOrDefault("BrowseToInterest", string.Empty));

            try
            {
                // Anything thrown by the request or by the mapping below lands in the catch;
                // properties already assigned before the failure keep their new values.
                RootObjectPrivateIntDetail item = await APIService.GetPrivateInterestDetail(userId, interestIdx);

                if (item != null)
                {
                    Id = item.SelectedPrivateInterest.id;
                    EventId = item.SelectedPrivateInterest.private_event_id;
                    IntDate = item.SelectedPrivateInterest.interest_date;
                    Name = item.SelectedPrivateEvent.private_event_Name;

                    OwnerId = item.SelectedPrivateEvent.ownerid;
                    OwnerName = item.OwnerInfo.user_FirstName;
                    Type = item.SelectedPrivateEvent.private_event_Type;
                    Address = item.SelectedPrivateEvent.private_event_StreetAddress;
                    City = item.SelectedPrivateEvent.private_event_City;
                    State = item.SelectedPrivateEvent.private_event_State;
                    // Joins the two parts with a comma, e.g. City "Springfield" and State "IL"
                    // give "Springfield, IL".
                    CityState = City + ", " + State;

                    // Values of 11 or more characters are cut to hour:minute plus the two
                    // characters at index 9, e.g. "07:30:00 PM" gives "07:30" + " " + "PM" =
                    // "07:30 PM"; the length check keeps Substring(9, 2) in range, and shorter
                    // values are copied unchanged.
                    if (item.SelectedPrivateEvent.private_event_Time.Length > 10)
                    {
                        Time = item.SelectedPrivateEvent.private_event_Time.Substring(0, 5) + " " + item.SelectedPrivateEvent.private_event_Time.Substring(9, 2);

                    }
                    else
                    {
                        Time = item.SelectedPrivateEvent.private_event_Time;
                    }

                    // Keeps only the text before the first space, e.g. "Friday evening" gives
                    // "Friday"; a value without a space is used whole.
                    if (item.SelectedPrivateEvent.private_event_Day.Contains(' '))
                    {
                        Day = item.SelectedPrivateEvent.private_event_Day.Split(' ')[0];
                    }
                    else
                    {
                        Day = item.SelectedPrivateEvent.private_event_Day;
                    }

                    // The single & evaluates both conditions. With a space in the day and a time
                    // longer than 6 characters, e.g. "Friday evening" and "07:30:00 PM", the
                    // result is "Friday 07:30" with the AM/PM suffix dropped; otherwise the raw
                    // day and time are joined by one space.
                    if (item.SelectedPrivateEvent.private_event_Day.Contains(' ') & item.SelectedPrivateEvent.private_event_Time.Length > 6)
                    {
                        DayTime = item.SelectedPrivateEvent.private_event_Day.Split(' ')[0] + " " + item.SelectedPrivateEvent.private_event_Time.Substring(0, 5);
                    }
                    else
                    {
                        DayTime = item.SelectedPrivateEvent.private_event_Day + " " + item.SelectedPrivateEvent.private_event_Time;
                    }

                    Description = item.SelectedPrivateEvent.private_event_Description;
                    // Prefixes the start price's ToString text with a dollar sign, e.g. 25 gives
                    // "$25".
                    Price = "$" + item.SelectedPrivateEvent.private_event_startprice.ToString();

                    PublicPrivate = item.SelectedPrivateEvent.PublicPrivate;

                    GroupAllowed = item.SelectedPrivateEvent.private_event_groupallowed;
                    AgeMax = item.SelectedPrivateEvent.private_event_agemax;
                    AgeMin = item.SelectedPrivateEvent.private_event_agemin;
                    GroupMax = item.SelectedPrivateEvent.private_event_sizemax;
                    GroupMin = item.SelectedPrivateEvent.private_event_sizemin;
                    // Removes brackets and double quotes and turns each comma into a newline, e.g.
                    // ["Male","Female"] becomes "Male" and "Female" on separate lines; a space
                    // after a comma stays at the start of the next line.
                    GenderList = item.SelectedPrivateEvent.private_event_gender.Replace("[", "")
                                      .Replace("]", "").Replace("\"", "").Replace(",", "\n");

                    Group_Id = item.SelectedPrivateInterest.group_id;
                    User_Type = item.SelectedPrivateInterest.user_type;
                    MatchingSatus = item.SelectedPrivateInterest.MatchingStatus;
                    EnoughFriendGroupCredit = item.SelectedPrivateInterest.EnoughFriendGroupCredit;

                    PicURL = item.SelectedPrivateEvent.private_event_picURL;

                    // FromStream takes a factory, so the picture is downloaded only when the image
                    // source opens its stream, and again on every open; WebClient.DownloadData
                    // blocks the thread that runs the factory. The lambda reads PicURL at that
                    // moment, not at this line.
                    EventPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(PicURL)));
                    OwnerPic = item.OwnerInfo.user_picURL;
                    // The owner's picture gets the same deferred, blocking download, keyed by the
                    // OwnerPic value current when the stream is opened.
                    OwnerPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(OwnerPic)));

                    // The owner is placed first in the friend list only when the event's
                    // owner-friends value contains the current user's id in Guid string form.
                    if (item.SelectedPrivateEvent.private_event_ownerfriends.Contains(userId.ToString()))
                    {

                        ListFriends.Add(new FriendInfoClass()
                        {
                            friendid = OwnerId,
                            friendpic = OwnerPic,
                            friendpicsource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(OwnerPic)))
                        });

                    }

                    // Each invited friend is appended after the owner, with its own deferred
                    // picture download; the foreach variable is a fresh capture per iteration, so
                    // each lambda downloads its own friend's picture.
                    if (item.invitedFriends.Count != 0)
                    {
                        foreach (var element in item.invitedFriends)
                        {

                            ListFriends.Add(new FriendInfoClass()
                            {
                                friendid = element.friendid,
                                friendpic = element.friendpic,
                                friendpicsource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(element.friendpic)))
                            });

                        }
                    }

                    // Returns the shared list holding the owner (if matched) followed by the
                    // invited friends.
                    return ListFriends;

                }

                // Reached when the service returns null; the list is empty because it was cleared
                // at the start.
                return ListFriends;

            }
            catch (Exception)
            {
                // On any exception the list is returned as it stood, so it may be empty or hold
                // only the friends added before the failure.
                return ListFriends;
            }
        }



        //friendslist
        public Dictionary<Guid, CollectionFriendsList> FriendListDict = new Dictionary<Guid, CollectionFriendsList> { };
    }
}

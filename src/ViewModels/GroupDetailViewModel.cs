/*
 * Holds the details of one event and its group for detail pages. A caller sets EventId and GroupId
 * and then calls the loaders, which query APIService with the user id from Preferences. The event
 * loaders fill the name, picture URL and image sources, which download only when a stream is
 * opened. The group loaders fill member lists sorted by memberFriendGroupId. Flag counts for
 * private members are computed only when the current user matches OwnerId, so
 * LoadPrivateEventDetails must run before LoadPrivateGroupDetails for owners to see them.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace FenleRen.ViewModels
{
    public class GroupDetailViewModel : BaseViewModel
    {
        public Guid eventId;
        public string eventType;
        /// <summary>
        /// Raw flag string returned with the private group members.
        /// </summary>
        public string flaggedID;
        /// <summary>
        /// Parsed from flaggedID. Each key is a member id as text and each value is the list of
        /// Guids attached to it. For example, "m1:g1,g2;m2:g3" gives m1 two Guids and m2 one.
        /// </summary>
        public Dictionary<string, List<Guid>> flaggedIDdict;
        public Guid groupId;
        public Guid ownerFriendGroupId;
        public int groupSize;
        public string groupStatus;

        public List<PublicGroupMembers> _publicGroupMembers;
        public List<PrivateGroupMembers> _privateGroupMembers;
        public PrivateGroupMembers _selectedMember;
        public String picURL;
        public String ownerpicURL;
        public string[] tempAryPublicEvent;
        public byte[] decBytesPublicEvent;
        public MemoryStream msPublicEvent;
        public ImageSource eventPicSource;
        public ImageSource ownerPicSource;
        public String ownername;
        public Guid ownerId;
        public String eventName;
        public string eventOwnerFriends;
        public string eventDay;

        public int itemcount { get; set; }

        /// <summary>
        /// These setters raise no change notification, unlike the ones below. Callers set them
        /// before loading.
        /// </summary>
        public string EventDay
        {
            get => eventDay;
            set => eventDay = value;
        }

        public Guid EventId
        {
            get => eventId;
            set => eventId = value;
        }

        public string EventType
        {
            get => eventType;
            set => eventType = value;
        }

        public Guid OwnerFriendGroupId
        {
            get => ownerFriendGroupId;
            set => ownerFriendGroupId = value;
        }

        public Guid GroupId
        {
            get => groupId;
            set => groupId = value;
        }

        public int GroupSize
        {
            get => groupSize;
            set => groupSize = value;
        }

        public string GroupStatus
        {
            get => groupStatus;
            set => groupStatus = value;
        }

        public String OwnerPicURL
        {
            get => ownerpicURL;
            set => SetProperty(ref ownerpicURL, value);
        }

        public String PicURL
        {
            get => picURL;
            set => SetProperty(ref picURL, value);
        }

        public ImageSource EventPicSource
        {
            get => eventPicSource;
            set => SetProperty(ref eventPicSource, value);
        }

        public ImageSource OwnerPicSource
        {
            get => ownerPicSource;
            set => SetProperty(ref ownerPicSource, value);
        }

        public List<PublicGroupMembers> PublicGroupMembers
        {
            get => _publicGroupMembers;
            set => SetProperty(ref _publicGroupMembers, value);
        }

        public List<PrivateGroupMembers> PrivateGroupMembers
        {
            get => _privateGroupMembers;
            set => SetProperty(ref _privateGroupMembers, value);
        }
        /// <summary>
        ///     This class property stores the selected member from the group
        /// </summary>
        public PrivateGroupMembers SelectedMember
        {
            get => _selectedMember;
            set => SetProperty(ref _selectedMember, value);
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

        public string EventName
        {
            get => eventName;
            set => SetProperty(ref eventName, value);
            
        }

        public string EventOwnerFriends
        {
            get => eventOwnerFriends;
            set => SetProperty(ref eventOwnerFriends, value);
        }

        public string FlaggedID
        {
            get => flaggedID;
            set => SetProperty(ref flaggedID, value);
        }


        public Dictionary<string, List<Guid>> FlaggedIDdict
        {
            get => flaggedIDdict;
            set => SetProperty(ref flaggedIDdict, value);
        }



        /// <summary>
        /// Lists start empty, never null, so the Check and Load methods can call Count and Clear
        /// before any data arrives.
        /// </summary>
        public GroupDetailViewModel()
        {
            _publicGroupMembers = new List<PublicGroupMembers>();
            _privateGroupMembers = new List<PrivateGroupMembers>();
            _selectedMember = new PrivateGroupMembers();
        }

        /// <summary>
        /// Marks the page busy. Nothing here clears the flag again.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
        }

        /// <summary>
        /// True once LoadPublicGroupDetails has added at least one member.
        /// </summary>
        public bool CheckPublicGroupLoaded()
        {
            if (PublicGroupMembers.Count() > 0)
                return true;
            return false;
        }

        public bool CheckPublicEventLoaded()
        {
            // True when a picture source is set and the name is not the empty string. Both
            // operands are evaluated because the non-short-circuit & is used.
            if (EventPicSource != null & EventName != string.Empty)
                return true;
            return false;
        }

        public bool CheckPrivateGroupLoaded()
        {
            if (PrivateGroupMembers.Count() > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Uses the same test as the public event check.
        /// </summary>
        public bool CheckPrivateEventLoaded()
        {
            if (EventPicSource != null & EventName != string.Empty)
                return true;
            return false;
        }

        /// <summary>
        /// Guid.Parse sits outside the try, so a missing user_id throws to the caller. Failures
        /// inside the try, including a null response, return false.
        /// </summary>
        public async Task<bool> LoadPublicEventDetails()
        {
            var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

            try
            {
                var response = await APIService.GetPublicEventDetail(userId, eventId);
                if (response.selectedevent != null)
                {
                    PicURL = response.selectedevent.public_event_picURL;

                    // The event picture is fetched only when the image stream is opened.
                    EventPicSource = ImageSource.FromStream(() =>
                    {
                        var imageBytes = new WebClient().DownloadData(response.selectedevent.public_event_picURL);
                        var ms = new MemoryStream(imageBytes);

                        return ms;
                    });

                    EventName = response.selectedevent.public_event_Name;
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Also fills the owner fields. LoadPrivateGroupDetails compares the current user with
        /// OwnerId to decide whether to show flag counts.
        /// </summary>
        public async Task<bool> LoadPrivateEventDetails()
        {
            var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

            try
            {
                var response = await APIService.GetPrivateEventDetail(userId, eventId);
                if (response.selectedevent != null)
                {
                    PicURL = response.selectedevent.private_event_picURL;

                    EventName = response.selectedevent.private_event_Name;

                    EventPicSource = ImageSource.FromStream(() =>
                    {
                        var imageBytes = new WebClient().DownloadData(response.selectedevent.private_event_picURL);
                        var ms = new MemoryStream(imageBytes);

                        return ms;
                    });

                    EventOwnerFriends = response.selectedevent.private_event_ownerfriends;

                    EventDay = response.selectedevent.private_event_Day;

                    OwnerId = response.ownerInfo.id;

                    // The stored name includes the "Hosted by " prefix, so OwnerName is display
                    // text rather than a bare name.
                    OwnerName = "Hosted by " + response.ownerInfo.user_FirstName;

                    OwnerPicURL = response.ownerInfo.user_picURL;

                    OwnerPicSource = ImageSource.FromStream(() =>
                    {
                        var imageBytes = new WebClient().DownloadData(response.ownerInfo.user_picURL);
                        var ms = new MemoryStream(imageBytes);

                        return ms;
                    });
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The list is cleared before anything can fail, so a failed load leaves it empty. Returns
        /// null for a null result or any exception inside the try.
        /// </summary>
        public async Task<List<PublicGroupMembers>> LoadPublicGroupDetails()
        {
            PublicGroupMembers.Clear();
            var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

            try
            {
                var result = await APIService.GetPublicGroupMembers(userId, groupId);
                if (result != null)
                {
                    foreach (var m in result.groupmembers)
                    {
                        m.guestpicsource = ImageSource.FromStream(() =>
                        {
                            var imageBytes = new WebClient().DownloadData(m.memberPic);
                            var ms = new MemoryStream(imageBytes);

                            return ms;
                        });

                        PublicGroupMembers.Add(m);
                    }


                    // Sorts in place, ascending by memberFriendGroupId.
                    PublicGroupMembers.Sort((p, q) => p.memberFriendGroupId.CompareTo(q.memberFriendGroupId));
                    PublicGroupMembers.Distinct();
                    return PublicGroupMembers;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Follows the same pattern as the public loader and also sets each member's Flagged count
        /// from flaggedIDdict.
        /// </summary>
        public async Task<List<PrivateGroupMembers>> LoadPrivateGroupDetails()
        {
            PrivateGroupMembers.Clear();
            var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

            try
            {

                var result = await APIService.GetPrivateGroupMembers(userId, eventId, groupId);

                if (result != null)
                {

                    flaggedID = result.memberFlagged;

                    // Parsing is skipped only for the empty string. Any other value goes to the
                    // parser.
                    if (flaggedID != string.Empty)
                    {
                        try
                        {
                            // Splits entries on ';', then splits each entry on ':' into a key and
                            // a comma-separated Guid list. If parsing fails, through a missing
                            // colon, a bad Guid or a repeated key, the error is swallowed and
                            // flaggedIDdict keeps its previous value.
                            flaggedIDdict = flaggedID.Split(';').ToDictionary(item => item.Split(':')[0],
                                item => item.Split(':')[1].ToString().Split(',').Select(Guid.Parse).ToList());
                        }
                        catch
                        {
                        }
                    }

                    foreach (var m in result.groupmembers)
                    {
                        m.guestpicsource = ImageSource.FromStream(() =>
                        {
                            var imageBytes = new WebClient().DownloadData(m.memberPic);
                            var msw = new MemoryStream(imageBytes);

                            return msw;
                        });

                        // Only the event owner sees counts, and every other user gets 0. OwnerId
                        // is set by LoadPrivateEventDetails.
                        if (userId == OwnerId)
                        {
                            try
                            {
                                // If no dictionary has been built, this access throws and the
                                // catch sets the count to 0. A member listed with two Guids gets
                                // Flagged = 2.
                                if (FlaggedIDdict.ContainsKey(m.memberId.ToString()))
                                    m.Flagged = FlaggedIDdict[m.memberId.ToString()].Count();
                                else
                                    m.Flagged = 0;
                            }
                            catch
                            {
                                m.Flagged = 0;
                            }
                        }
                        else
                        {
                            m.Flagged = 0;
                        }

                        PrivateGroupMembers.Add(m);
                    }


                    // Sorts in place by memberFriendGroupId, the same order as the public list.
                    PrivateGroupMembers.Sort((p, q) => p.memberFriendGroupId.CompareTo(q.memberFriendGroupId));
                    PrivateGroupMembers.Distinct();
                    return PrivateGroupMembers;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

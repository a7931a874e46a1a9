/*
 * Loads the signed-in user's friends and pending friend requests from APIService, using the user
 * id stored in Preferences, and exposes the friends through AllFriends for binding. Each API row
 * becomes a CollectionFriendsList whose picture is downloaded only when its image stream is
 * opened. _selectedFriendList holds the full loaded set, deduplicated by Friendid, and AllFriends
 * is rebuilt from it after a load, a load-more or a search. ExecuteLoadFriendsListCommand is
 * expected to run before ExecuteLoadMoreFriendsListCommand, which pages from the last loaded
 * friend and stops at the reported itemcount. Choosing a profile loads it into the shared App view
 * model and then navigates with Shell.
 */
using FFImageLoading;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.Views;
using Microsoft.AspNetCore.SignalR.Client;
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
    public class FriendsListViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field shared by SelectedFriend and SelectedFriendProfile, so setting either
        /// property changes what the other returns.
        /// </summary>
        private CollectionFriendsList _selectedFriend;
        /// <summary>
        /// Full deduplicated set of loaded friends. It is the source for AllFriends, for search
        /// filtering and for the load-more cursor, and its count is compared with itemcount.
        /// </summary>
        public List<CollectionFriendsList> _selectedFriendList;
        /// <summary>
        /// Friend ids gathered while loading, deduplicated after each batch.
        /// </summary>
        public List<Guid> AllFriendsGuid;
        /// <summary>
        /// Loads and search replace this collection with a new instance through AllFriends, so
        /// SetProperty notifies bindings of the swap.
        /// </summary>
        public ObservableRangeCollection<CollectionFriendsList> allfriends;


        /// <summary>
        /// LoadMore skips BatchSize * currentFriendIndex items. On the first call that is 10 * 10 =
        /// 100 items, it takes the next 10, and currentFriendIndex then becomes 20.
        /// </summary>
        private int BatchSize = 10;
        private int currentFriendIndex = 10;
        /// <summary>
        /// Friend ids recorded by OnFriendSelected and persisted as one comma-joined string under
        /// the "FriendsList" setting.
        /// </summary>
        public List<string> FriendsList;
        /// <summary>
        /// Pending requests mapped with the request id as Friendshipid. It becomes an empty list
        /// when the response or its list is null.
        /// </summary>
        public List<CollectionFriendsList> FriendsListReceived = new List<CollectionFriendsList>();

        public ObservableRangeCollection<CollectionFriendsList> AllFriends
        {
            get => allfriends;
            set => SetProperty(ref allfriends, value);
        }

        public Command LoadFriendsListCommand { get; }
        public Command LoadMoreFriendsCommand { get; set; }
        public Command SearchFriendsCommand { get; set; }

        /// <summary>
        /// Total count reported by the API on the initial load. Load-more makes no request once
        /// _selectedFriendList reaches this count.
        /// </summary>
        public int itemcount { get; set; }

        public Command<CollectionFriendsList> FriendTapped { get; }

        public CollectionFriendsList SelectedFriend
        {
            get => _selectedFriend;
            // Writes the field without raising change notification.
            set
            {
                if (_selectedFriend != value)
                    _selectedFriend = value;
            }
        }

        public Command<CollectionFriendsList> SelectFriendProfileTapped { get; }

        /// <summary>
        /// The IsBusy guard makes overlapping calls return at once. After a one-second wait the
        /// next slice is appended to AllFriends in place.
        /// </summary>
        private async void LoadMore()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            await Task.Delay(1000);

            AllFriends.AddRange(_selectedFriendList.Skip(BatchSize * currentFriendIndex).Take(BatchSize));

            currentFriendIndex += BatchSize;

            IsBusy = false;
        }


        /// <summary>
        /// Setting this raises change notification and then starts navigation to that friend's
        /// profile. NavFriendProfile ignores null.
        /// </summary>
        public CollectionFriendsList SelectedFriendProfile
        {
            get => _selectedFriend;
            set
            {
                SetProperty(ref _selectedFriend, value);
                NavFriendProfile(value);
            }
        }

        /// <summary>
        /// Collections are created before the commands so a command can run at once. SelectedFriend
        /// starts as an empty instance rather than null.
        /// </summary>
        public FriendsListViewModel()
        {
            AllFriends = new ObservableRangeCollection<CollectionFriendsList>();
            AllFriendsGuid = new List<Guid>();
            _selectedFriendList = new List<CollectionFriendsList>();

            LoadFriendsListCommand = new Command(async () => await ExecuteLoadFriendsListCommand());
            LoadMoreFriendsCommand = new Command(async () => await ExecuteLoadMoreFriendsListCommand());
            SearchFriendsCommand = new Command<string>(SearchFriends);
            IsBusy = false;

            FriendTapped = new Command<CollectionFriendsList>(OnFriendSelected);
            SelectFriendProfileTapped = new Command<CollectionFriendsList>(NavFriendProfile);
            FriendsList = new List<string>();

            SelectedFriend = new CollectionFriendsList();
        }

        /// <summary>
        /// Does a case-insensitive substring match on Friendname over the full loaded set, not over
        /// the current AllFriends, so every search starts from all loaded friends. An empty string
        /// matches everyone, and "an" matches both "Anna" and "Dan".
        /// </summary>
        private void SearchFriends(string s)
        {
            AllFriends = new ObservableRangeCollection<CollectionFriendsList>(_selectedFriendList.Where(u =>
                u.Friendname.ToLower().Contains(s.ToLower())).ToList());
        }

        /// <summary>
        /// Returns AllFriends when it holds any item and null when it is empty.
        /// </summary>
        public ObservableRangeCollection<CollectionFriendsList> CheckFriendsListCommand()
        {
            if (AllFriends.Count() != 0)
            {
                AllFriends.Distinct();
                return AllFriends;
            }

            return null;
        }

        /// <summary>
        ///     This method loads the friends list information from the API service
        /// </summary>
        public async Task<ObservableRangeCollection<CollectionFriendsList>> ExecuteLoadFriendsListCommand()
        {
            try
            {
                // Clears the lists first so a reload replaces the previous results instead of
                // appending to them.
                AllFriends.Clear();
                AllFriendsGuid.Clear();
                _selectedFriendList.Clear();

                // Guid.Parse throws when "user_id" is missing. The catch then returns null and
                // leaves the lists cleared.
                var result = await APIService.LoadFriendsList(Guid.Parse(Preferences.Get("user_id", string.Empty)));
                var received = await APIService.LoadPendingFriendsList(Guid.Parse(Preferences.Get("user_id", string.Empty)));
                FriendsListReceived = received?.friendslistinfo?.Select(f => new CollectionFriendsList { Friendshipid = f.RequestId, Friendid = f.Friendid, Friendname = f.Friendname, FriendPicURL = f.FriendPic, FriendPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new WebClient().DownloadData(f.FriendPic))) }).ToList() ?? new List<CollectionFriendsList>();

                if (result != null)
                {
                    if (result.friendslistinfo.Count != 0)
                    {
                        itemcount = result.itemcount;

                        foreach (var f in result.friendslistinfo)
                        {
                            // Picks whichever friendship id is set. When both are set
                            // friendshipId2 wins, and when neither is set the value stays
                            // Guid.Empty.
                            var fid = Guid.Empty;

                            if (f.friendshipId1 != Guid.Empty)
                            {
                                fid = f.friendshipId1;
                            }

                            if (f.friendshipId2 != Guid.Empty)
                            {
                                fid = f.friendshipId2;
                            }

                            _selectedFriendList.Add(new CollectionFriendsList
                            {
                                Friendshipid = fid,
                                Friendid = f.Friendid,
                                Friendname = f.Friendname,
                                FriendPicURL = f.FriendPic,
                                FriendStatus = f.FriendStatus,
                                FriendPicSource = ImageSource.FromStream(() =>
                                {
                                    // This runs only when the image source opens its stream, not
                                    // during the load.
                                    var imageBytes = new WebClient().DownloadData(f.FriendPic);
                                    var ms = new System.IO.MemoryStream(imageBytes);
                                    return ms;
                                })
                            });

                            AllFriendsGuid.Add(f.Friendid);
                        }


                        // Keeps the first entry per Friendid. For example, two rows for the same
                        // friend collapse to the first one received.
                        _selectedFriendList = _selectedFriendList.GroupBy(x => x.Friendid).Select(x => x.First()).ToList();
                        AllFriendsGuid = AllFriendsGuid.GroupBy(x => x).Select(x => x.First()).ToList();

                        // Assigns through the property so bindings see the new collection.
                        AllFriends = new ObservableRangeCollection<CollectionFriendsList>
                            (_selectedFriendList.GroupBy(x => x.Friendid).Select(x => x.First()).ToList());
                        return AllFriends;
                    }

                    // Null covers both an empty friend list and a null response.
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
        ///     This method loads more friendslist information from the API service
        /// </summary>
        public async Task<ObservableRangeCollection<CollectionFriendsList>> ExecuteLoadMoreFriendsListCommand()
        {
            // Makes no request once every reported friend is loaded. Before any load both counts
            // are 0, so this also returns null.
            if (itemcount == _selectedFriendList.Count)
                return null;

            try
            {

                // The paging cursor is the last loaded friend's id, or Guid.Empty when nothing is
                // loaded yet.
                var lastFriendId = Guid.Empty;
                if (_selectedFriendList.Count > 0)
                {
                    lastFriendId = _selectedFriendList.Last().Friendid;
                }

                var result = await APIService.LoadMoreFriendsList(Guid.Parse(Preferences.Get("user_id", string.Empty)), lastFriendId);
                if (result != null)
                {
                    if (result.friendslistinfo.Count != 0)
                    {
                        foreach (var f in result.friendslistinfo)
                        {
                            var fid = Guid.Empty;

                            if (f.friendshipId1 != Guid.Empty)
                            {
                                fid = f.friendshipId1;
                            }

                            if (f.friendshipId2 != Guid.Empty)
                            {
                                fid = f.friendshipId2;
                            }

                            _selectedFriendList.Add(new CollectionFriendsList
                            {
                                Friendshipid = fid,
                                Friendid = f.Friendid,
                                Friendname = f.Friendname,
                                FriendPicURL = f.FriendPic,
                                FriendStatus = f.FriendStatus,
                                FriendPicSource = ImageSource.FromStream(() =>
                                {
                                    var imageBytes = new WebClient().DownloadData(f.FriendPic);
                                    var ms = new System.IO.MemoryStream(imageBytes);

                                    return ms;
                                })
                            });

                            AllFriendsGuid.Add(f.Friendid);
                        }


                        // Merges the new batch with earlier ones and drops repeats, keeping the
                        // first copy of each friend.
                        _selectedFriendList = _selectedFriendList.GroupBy(x => x.Friendid).Select(x => x.First()).ToList();
                        AllFriendsGuid = AllFriendsGuid.GroupBy(x => x).Select(x => x.First()).ToList();

                        AllFriends = new ObservableRangeCollection<CollectionFriendsList>
                            (_selectedFriendList.GroupBy(x => x.Friendid).Select(x => x.First()).ToList());

                        // Publishes "ReloadCvFriends" so subscribers can refresh their views.
                        MessagingCenter.Send("True", "ReloadCvFriends");
                        return AllFriends;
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
        /// If the "FriendsList" setting exists, the in-memory list is replaced by its comma-split
        /// values. The tapped friend's id is then appended and the list is saved back comma-joined.
        /// </summary>
        public void OnFriendSelected(CollectionFriendsList _selectedFriend)
        {
            if (_selectedFriend == null)
                return;

            if (CrossSettings.Current.Contains("FriendsList"))
            {
                FriendsList = CrossSettings.Current.GetValueOrDefault("FriendsList", string.Empty).Split(',').ToList();
                FriendsList.Add(_selectedFriend.Friendid.ToString());
            }

            FriendsList.Add(_selectedFriend.Friendid.ToString());
            CrossSettings.Current.AddOrUpdateValue("FriendsList", string.Join(",", FriendsList));

        }

        /// <summary>
        ///     This async method let the user selected the friend profile from friends list
        ///     and redirect to the friend profile page
        /// </summary>
        public async void NavFriendProfile(CollectionFriendsList _selectedFriend)
        {

            // Returns without doing anything for null input or an empty Friendid.
            if (_selectedFriend == null)
                return;

            var friendidsend = _selectedFriend.Friendid;
            if (_selectedFriend.Friendid == Guid.Empty)
                return;

            var friendpicsend = _selectedFriend.FriendPicURL;
            var friendshipIdsend = _selectedFriend.Friendshipid;

            // Loads the profile into the shared App view model first. Navigation happens only when
            // that load returns true.
            var result = await App._friendprofileviewModel.LoadUserProfile(friendidsend);

            if (result == true)
                await Shell.Current.GoToAsync(
                    $"ProfilePageFriendTab?friendpic={friendpicsend}" +
                    $"&friendid={friendidsend}" +
                    $"&friendshipid={friendshipIdsend}");
        }

        /// <summary>
        /// Empties the lists in place, keeping the same instances, and restores the paging counters
        /// to their starting values.
        /// </summary>
        public void ClearProp()
        {
            FriendsList.Clear();
            _selectedFriend = null;
            _selectedFriendList.Clear();
            AllFriendsGuid.Clear();
            allfriends.Clear();

            BatchSize = 10;
            currentFriendIndex = 10;
        }
    }
}

/*
 * Holds a user's pending friend requests for the UI, fetched from the API in pages and exposed
 * through the observable AllFriends collection. _selectedFriendList is the master list: each load
 * appends to it, removes repeats by Friendid and rebuilds AllFriends from it, while AllFriendsGuid
 * keeps the matching set of ids. Search filters the master list into a new AllFriends without
 * changing the master list. A "ReloadFriendReq" message removes one request from all three
 * collections, then announces either a refresh or that the page can go. Taps either save the
 * friend id into settings or load the friend's profile and then navigate to it.
 */
using FenleRen.Models;
using FenleRen.Services;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.ViewModels
{
    public class FriendsListPendingViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field shared by SelectedFriend and SelectedFriendProfile, so setting either one
        /// changes both.
        /// </summary>
        private CollectionFriendsList _selectedFriend;
        /// <summary>
        /// Master list of loaded requests, one per Friendid; paging, search and the reload message
        /// all read or change it.
        /// </summary>
        public List<CollectionFriendsList> _selectedFriendList;
        public List<Guid> AllFriendsGuid;
        public ObservableRangeCollection<CollectionFriendsList> allfriends;
        public ObservableRangeCollection<CollectionFriendsList> AllFriends { get => allfriends; set => SetProperty(ref allfriends, value); }
        public Command LoadFriendsListCommand { get; }
        public Command LoadMoreFriendsCommand { get; set; }
        public Command SearchFriendsCommand { get; set; }
        public Command<CollectionFriendsList> SelectFriendProfileTapped { get; }
        public List<string> FriendsList;
        /// <summary>
        /// Total reported by the server on the first load; load-more stops once the master list
        /// holds this many entries.
        /// </summary>
        public int itemcount { get; set; }
        public Command<CollectionFriendsList> FriendTapped { get; }
        /// <summary>
        /// Paging values read by LoadMore; ClearProp sets both back to 10.
        /// </summary>
        private int BatchSize = 10;
        private int currentFriendIndex = 10;
        public FriendsListPendingViewModel()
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
            // The message payload is a friend id string, and Guid.Parse throws FormatException on
            // text that is not a GUID. The entry is removed from all three collections so they
            // stay in step. If rows remain, listeners are told to refresh; otherwise they are told
            // the pending page is empty.
            MessagingCenter.Subscribe<string>(this, "ReloadFriendReq", (value) =>
            {
                if (AllFriends.Where(u => u.Friendid == Guid.Parse(value)).Any())
                {
                    CollectionFriendsList member = AllFriends.Where(u => u.Friendid == Guid.Parse(value)).FirstOrDefault();
                    if (member != null & Guid.Parse(value) != null)
                    {
                        AllFriends.Remove(member);
                        _selectedFriendList.Remove(member);
                        AllFriendsGuid.Remove(Guid.Parse(value));
                        
                        if (AllFriends.Count > 0)
                        {
                            MessagingCenter.Send("true", "ReloadCvPendingFriends");
                        }
                        else
                        {                           
                            MessagingCenter.Send("true", "RemovePendingPage");
                        }
                    }
                }
            });
        }
        /// <summary>
        /// IsBusy stops a second call from adding a batch while one is in progress. With the
        /// starting values, the call skips 10 × 10 = 100 master-list items and takes the next 10,
        /// then currentFriendIndex becomes 20.
        /// </summary>
        private async void LoadMore()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            await Task.Delay(1000);
            AllFriends.AddRange(_selectedFriendList.Skip(BatchSize * currentFriendIndex).Take(BatchSize));
            currentFriendIndex += BatchSize;
            IsBusy = false;
        }
        /// <summary>
        /// Matches case-insensitive substrings of Friendname against the master list. An empty
        /// string matches every row, and a null string throws. Assigning a new collection goes
        /// through SetProperty, so bindings get the filtered list.
        /// </summary>
        private void SearchFriends(string s)
        {
            AllFriends = new ObservableRangeCollection<CollectionFriendsList>(_selectedFriendList.Where(u => u.Friendname.ToLower().Contains(s.ToLower())).ToList());
        }
        /// <summary>
        /// Returns null instead of an empty collection when nothing is loaded, so callers must
        /// check for null.
        /// </summary>
        public ObservableRangeCollection<CollectionFriendsList> CheckFriendsListCommand()
        {
            if (AllFriends.Count() != 0)
            {
                return AllFriends;
            }
            return null;
        }
        /// <summary>
        /// Clears all state before the fetch, so a failed reload leaves the lists empty rather than
        /// stale. A missing "user_id" preference makes Guid.Parse throw. That exception, like any
        /// other, is caught and turns into a null result.
        /// </summary>
        public async Task<ObservableRangeCollection<CollectionFriendsList>> ExecuteLoadFriendsListCommand()
        {
            try
            {
                AllFriends.Clear();
                AllFriendsGuid.Clear();
                _selectedFriendList.Clear();
                RootObjectPendingFriendsList noti = await APIService.LoadPendingFriendsList(Guid.Parse(Preferences.Get("user_id", string.Empty)));
                if (noti != null & noti.friendslistinfo.Count != 0)
                {
                    itemcount = noti.itemcount;
                    // The server's page is copied into the master list, and the request id is
                    // stored as Friendshipid. This is the value that later serves as the paging
                    // cursor.
                    foreach (AllFriendsPending element in noti.friendslistinfo)
                    {
                        var friendreq = Guid.Empty;
                        if (element.RequestId != Guid.Empty)
                        {
                            friendreq = element.RequestId;
                        }
                        _selectedFriendList.Add((new CollectionFriendsList
                        {
                            Friendshipid = friendreq,
                            Friendid = element.Friendid,
                            Friendname = element.Friendname,
                            FriendPicURL = element.FriendPic,
                            FriendPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new System.Net.WebClient().DownloadData(element.FriendPic)))
                        }));
                        AllFriendsGuid.Add(element.Friendid);
                    }
                    // Keeps the first entry for each Friendid. For example, ids A, B, A become A,
                    // B, so a request the server repeats shows only once.
                    _selectedFriendList = _selectedFriendList.GroupBy(x => x.Friendid).Select(x => x.First()).ToList();
                    AllFriendsGuid = AllFriendsGuid.GroupBy(x => x).Select(x => x.First()).ToList();
                    AllFriends = new ObservableRangeCollection<CollectionFriendsList>(_selectedFriendList.GroupBy(x => x.Friendid).Select(x => x.First()).ToList());
                    return AllFriends;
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
        }
        public async Task<ObservableRangeCollection<CollectionFriendsList>> ExecuteLoadMoreFriendsListCommand()
        {
            // Once every request counted by the server is loaded, no further request is made.
            if (itemcount == _selectedFriendList.Count)
            {
                return null;
            }
            try
            {
                Guid FriendshipIdFriend = Guid.Empty;
                // Uses the last loaded request id as the cursor so the server returns the requests
                // that follow it. With an empty list, Guid.Empty is sent.
                if (_selectedFriendList.Count > 0)
                {
                    FriendshipIdFriend = _selectedFriendList.Last().Friendshipid;
                }
                RootObjectPendingFriendsList noti = await APIService.LoadMorePendingFriendReqList(Guid.Parse(Preferences.Get("user_id", string.Empty)), FriendshipIdFriend);
                if (noti != null & noti.friendslistinfo.Count != 0)
                {
                    foreach (AllFriendsPending element in noti.friendslistinfo)
                    {
                        var friendreq = Guid.Empty;
                        if (element.RequestId != Guid.Empty)
                        {
                            friendreq = element.RequestId;
                        }
                        _selectedFriendList.Add((new CollectionFriendsList
                        {
                            Friendshipid = friendreq,
                            Friendid = element.Friendid,
                            Friendname = element.Friendname,
                            FriendPicURL = element.FriendPic,
                            FriendPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new System.Net.WebClient().DownloadData(element.FriendPic)))
                        }));
                        AllFriendsGuid.Add(element.Friendid);
                    }
                    _selectedFriendList = _selectedFriendList.GroupBy(x => x.Friendid).Select(x => x.First()).ToList();
                    AllFriendsGuid = AllFriendsGuid.GroupBy(x => x).Select(x => x.First()).ToList();
                    AllFriends = new ObservableRangeCollection<CollectionFriendsList>(_selectedFriendList.GroupBy(x => x.Friendid).Select(x => x.First()).ToList());
                    // Sent after AllFriends is rebuilt, so any listener that refreshes reads the
                    // merged list.
                    MessagingCenter.Send<string>("True", "ReloadCvPendingFriends");
                    return AllFriends;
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
        }
        /// <summary>
        /// Saves friend ids into the comma-separated "FriendsList" setting. When the setting
        /// already exists, it is read back first so earlier ids are kept in the saved string.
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
        /// Assigns without raising property change, unlike SelectedFriendProfile.
        /// </summary>
        public CollectionFriendsList SelectedFriend
        {
            get => _selectedFriend;
            set
            {
                if (_selectedFriend != value)
                {
                    _selectedFriend = value;
                }
            }
        }
        /// <summary>
        /// Setting this raises property change and then starts navigation to the profile of the
        /// value.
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
        /// Loads the profile through the app-wide friend profile view model and navigates only if
        /// that load reports success. The picture URL, friend id and request id travel as query
        /// parameters to the profile route. Because the method is async void, callers cannot await
        /// it or catch its exceptions.
        /// </summary>
        public async void NavFriendProfile(CollectionFriendsList _selectedFriend)
        {
            if (_selectedFriend == null)
                return;
            var friendidsend = _selectedFriend.Friendid;
            if (_selectedFriend.Friendid != Guid.Empty)
            {
                var friendPic = _selectedFriend.FriendPicURL;
                Guid FriendshipIdFriend = _selectedFriend.Friendshipid;
                if (await App._friendprofileviewModel.LoadUserProfile(friendidsend))
                {
                    await Shell.Current.GoToAsync($"ProfilePageFriendTab?friendpic={friendPic}&friendid={friendidsend}&friendshipid={FriendshipIdFriend}");
                }
            }
        }
        /// <summary>
        /// Uses reflection to set every public property of the instance to null. It then empties
        /// the field collections and resets paging to the constructor's values.
        /// </summary>
        public void ClearProp()
        {
            foreach (var prop in this.GetType().GetProperties())
                prop.SetValue(this, null);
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

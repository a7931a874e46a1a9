/*
 * Sets up the app at launch: it registers the notification services in ServiceContainer, then
 * creates the shared view models. It keeps those view models in static fields, along with the
 * user's blocked, pending-request and friend lists, and pages read them from there. LoadUserLists
 * fills those lists from APIService for the user id stored in Preferences. It runs on OnStart and
 * again whenever a "NewLogin" message carries "true". PostDeleteProfile undoes the login state: it
 * removes the stored user keys and empties the lists.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen
{
    public partial class App : Application
    {
        /// <summary>
        /// One shared instance of each view model, created in the constructor before MainPage is
        /// set, so anything the shell builds sees them already assigned.
        /// </summary>
        public static UserProfileViewModel _userprofileviewModel;
        public static FriendProfileViewModel _friendprofileviewModel;
        public static FriendsListViewModel _friendslistviewModel;
        public static ChatRoomViewModel ChatVm;
        /// <summary>
        /// LoadUserLists and PostDeleteProfile replace these lists rather than changing them, so
        /// code holding an older list reference keeps the old contents.
        /// </summary>
        public static List<Guid> HasBlocked = new List<Guid>();
        public static List<Guid> IsBlockedBy = new List<Guid>();
        /// <summary>
        /// Filled from the invitee_id of each received request; PendingReqSent below takes the
        /// invited_id of each sent request.
        /// </summary>
        public static List<Guid> PendingReqReceived = new List<Guid>();
        public static List<Guid> PendingReqSent = new List<Guid>();
        /// <summary>
        /// Emptied by PostDeleteProfile along with the other id lists.
        /// </summary>
        public static List<Guid> list_friendsid = new List<Guid>();
        public static int count_pendingreqsent;
        public static int count_pendingreqreceived;
        /// <summary>
        /// Cleared in place, never replaced, so bindings already attached to this collection stay
        /// attached and see the removal.
        /// </summary>
        public static ObservableCollection<CollectionFriendsList> AllFriends = new ObservableCollection<CollectionFriendsList>();
        /// <summary>
        /// Created when the type is initialized, unlike the other view models, which the
        /// constructor creates.
        /// </summary>
        public static ChatListViewModel chatviewModel = new ChatListViewModel();

        public App()
        {
            InitializeComponent();

            ServiceContainer.Register<IPushNotificationActionService>(() => new PushNotificationActionService());
            // Registered as a lookup of the IPushNotificationActionService registration, so both
            // interfaces are served by that one factory.
            ServiceContainer.Register<INotificationActionService>(() => ServiceContainer.Resolve<IPushNotificationActionService>());
            ServiceContainer.Register<INotificationRegistrationService>(() => new NotificationRegistrationService());

            _userprofileviewModel = new UserProfileViewModel();
            _friendprofileviewModel = new FriendProfileViewModel();
            _friendslistviewModel = new FriendsListViewModel();
            ChatVm = new ChatRoomViewModel();

            // Only the exact string "true" triggers a reload for the newly stored user id; any
            // other value is ignored.
            MessagingCenter.Subscribe<string>(this, "NewLogin", async (value) =>
            {
                if (value == "true")
                    await LoadUserLists();
            });

            MainPage = new AppShell();
        }

        /// <summary>
        /// If no user id is stored yet, LoadUserLists returns at once, and the NewLogin
        /// subscription loads the lists after login.
        /// </summary>
        protected override async void OnStart()
        {
            await LoadUserLists();
        }

        // The blocked users, the pending friend requests and the friends list of the logged-in user, which the pages check.
        async Task LoadUserLists()
        {
            // A missing id, or one that does not parse as a Guid, means no logged-in user, and
            // every list keeps its current contents.
            if (!Guid.TryParse(Preferences.Get("user_id", string.Empty), out Guid userId))
                return;

            RootObjectBlockedUsers blocked = await APIService.LoadBlockedUsers(userId);
            // A null reply leaves both block lists unchanged; a null field inside a reply becomes
            // an empty list, so callers can use Contains without a null check.
            if (blocked != null)
            {
                HasBlocked = blocked.HasBlocked ?? new List<Guid>();
                IsBlockedBy = blocked.IsBlockedBy ?? new List<Guid>();
            }

            RootObjectPendingFriendReq pending = await APIService.LoadPendingFriendReq(userId);
            if (pending != null)
            {
                // Each request record contributes one id, so two received requests give a two-item
                // PendingReqReceived; a null reply keeps both lists as they were.
                PendingReqReceived = pending.reqreceived?.Select(r => r.invitee_id).ToList() ?? new List<Guid>();
                PendingReqSent = pending.reqsent?.Select(r => r.invited_id).ToList() ?? new List<Guid>();
            }

            // Friends are loaded last, through the shared FriendsListViewModel, after the block
            // and pending lists are set.
            await _friendslistviewModel.ExecuteLoadFriendsListCommand();
        }

        public void PostDeleteProfile()
        {
            // Removes each login key that Preferences holds; ProfileStatus is stored in
            // CrossSettings instead, so it is removed separately below.
            foreach (var key in new[] { "access_token", "user_id", "user_FirstName", "user_PicURL", "user_City", "user_State", "user_Age", "user_Gender", "Credits", "TokenExpirationTime" })
            {
                if (Preferences.ContainsKey(key))
                    Preferences.Remove(key);
            }
            if (CrossSettings.Current.Contains("ProfileStatus"))
                CrossSettings.Current.Remove("ProfileStatus");
            HasBlocked = new List<Guid>();
            IsBlockedBy = new List<Guid>();
            PendingReqReceived = new List<Guid>();
            PendingReqSent = new List<Guid>();
            list_friendsid = new List<Guid>();
            AllFriends.Clear();
        }
    }
}

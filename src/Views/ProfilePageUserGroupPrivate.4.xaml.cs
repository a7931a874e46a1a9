/*
 * Shows a private group member's profile and the actions the viewer may take on them. The
 * constructor stores the member, group and owner ids and binds to the shared
 * App._friendprofileviewModel. It then chooses which action stacks are visible by comparing the
 * viewer's id with the member and the group owner. It also sets the friend button from App's
 * friends, pending and blocked collections and builds preference cards from the view model's
 * preference fields. The handlers open picture popups, block, unblock or report the member, run
 * the friend-request actions by matching exact result strings from APIService, and flag a member
 * to the group host. RemoveAddFriendLabel's text carries the friend state shared by the
 * constructor and the handlers.
 */
using FenleRen.Models;

using FenleRen.Services;
using FenleRen.ViewModels;
using Rg.Plugins.Popup.Extensions;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.IO;
using Plugin.Settings;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePageUserGroupPrivate : ContentPage
    {
        /// <summary>
        /// Replaced with a new collection in the constructor and then assigned to
        /// CVPref.ItemsSource, so items added after construction appear in the card view.
        /// </summary>
        public ObservableCollection<FriendPref> _friendPref { get; set; } = new ObservableCollection<FriendPref>();
        public Guid friendid;
        /// <summary>
        /// The group the member belongs to, passed to FlagPrivateGroupMember.
        /// </summary>
        public Guid groupid;
        /// <summary>
        /// Compared with the viewer's id to decide whether owner-only controls ("Remove User" and
        /// the flag counter) are shown.
        /// </summary>
        public Guid OwnerId;
        public ImageSource ProfilePicSource;
        /// <summary>
        /// Overwritten with the caller's list in the constructor.
        /// </summary>
        public List <PrivateGroupMembers> GroupMembers = new List<PrivateGroupMembers>();
        public List<PrivateGroupMembers> DeleteMembers = new List<PrivateGroupMembers>();
        /// <summary>
        /// When the viewer is the group owner, GroupMembersReceived must contain an entry whose
        /// memberId equals friendidReceived, because First() throws InvalidOperationException
        /// otherwise. The friendpic argument must be an address WebClient can download.
        /// </summary>
        public ProfilePageUserGroupPrivate(string friendpic, Guid friendidReceived, List<PrivateGroupMembers> GroupMembersReceived, Guid GroupIdReceived, Guid OwnerIdReceived)
        {
            InitializeComponent();
       


            // Only these idioms center the picture. Desktop, TV and watch keep the alignment from
            // the XAML.
            if (Device.Idiom == TargetIdiom.Phone | Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.Unsupported)
            {
                GridProfilePic.HorizontalOptions = LayoutOptions.Center;

            }

            NavigationPage.SetHasBackButton(this, true);
            GroupMembers = GroupMembersReceived;
            friendid = friendidReceived;
            groupid = GroupIdReceived;
            OwnerId = OwnerIdReceived;
            // The page reads all profile data from this shared view model, so it must already hold
            // this member's data before the page is constructed.
            BindingContext = App._friendprofileviewModel;
            IsBusy = false;

            Guid UserId;

            try
            {
                UserId = Guid.Parse(Preferences.Get("user_id", string.Empty));

            }

            catch
            {
                UserId = Guid.Empty;
            }

            // An unknown viewer, or a viewer looking at their own entry, loses all actions. The
            // owner checks below can still re-show the flag stack, so this block is not the final
            // say.
            if (UserId == Guid.Empty | UserId == friendidReceived)
            {
                StackRemoveAddFriend.IsVisible = false;
                StackRemoveAddFriend.IsEnabled = false;
                StackFlagUser.IsVisible = false;
                StackFlagUser.IsEnabled = false;
                LabelRemoveUser.Text = string.Empty;
                StackRemoveUser.IsVisible = false;
                StackRemoveUser.IsEnabled = false;
            }

            // Non-owners may flag the member but cannot remove them from the group.
            if (OwnerId != UserId)
            {
                StackFlagUser.IsVisible = true;
                StackFlagUser.IsEnabled = true;
                LabelRemoveUser.Text = string.Empty;
                StackRemoveUser.IsVisible = false;
                StackRemoveUser.IsEnabled = false;
            }

            else if (OwnerId == UserId)
            {
                LabelRemoveUser.Text = "Remove User";
                 StackRemoveUser.IsEnabled = true;
                StackRemoveUser.IsVisible = true;

                // For the owner, the flag stack becomes a read-only counter. It is hidden at 0,
                // shows "Flagged once" at 1, and for 3 shows "Flagged 3 times". A negative count
                // matches no branch and leaves the XAML defaults.
                if (GroupMembers.Where(u => u.memberId == friendidReceived).First().Flagged == 0)
                {
                    StackFlagUser.IsVisible = false;
                    StackFlagUser.IsEnabled = false;
                }

                else if (GroupMembers.Where(u => u.memberId == friendidReceived).First().Flagged == 1)
                {
                    StackFlagUser.IsVisible = true;
                    StackFlagUser.IsEnabled = false;
                    FlagUserLabel.Text = "Flagged once";
                }

                else if (GroupMembers.Where(u => u.memberId == friendidReceived).First().Flagged > 1)
                {
                    StackFlagUser.IsVisible = true;
                    StackFlagUser.IsEnabled = false;
                    FlagUserLabel.Text = "Flagged " + GroupMembers.Where(u => u.memberId == friendidReceived).First().Flagged.ToString() + " times";
                }

            }





            // This repeats the self check after the owner logic, so an owner viewing their own
            // member entry does not get "Remove User" or the flag counter.
            if (UserId == friendid)
            {
                StackFlagUser.IsVisible = false;
                StackFlagUser.IsEnabled = false;
                LabelRemoveUser.Text = string.Empty;
                StackRemoveUser.IsEnabled = false;
                StackRemoveUser.IsVisible = false;
                StackRemoveAddFriend.IsVisible = false;
                StackRemoveAddFriend.IsEnabled = false;
            }

            // The checks run in precedence order: an existing friendship beats a received request,
            // which beats a sent request. Only when none apply does the button offer "Add friend".
            if (App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).Any())
            {
                RemoveAddFriendLabel.Text = "Remove friend";
                RemoveAddFriendButton.Glyph = "\uF503";

            }
            else if (App.PendingReqReceived.Where(u => u == friendid).Any())
            {
                RemoveAddFriendLabel.Text = "Respond to\nRequest";
                RemoveAddFriendButton.Glyph = "\uF0F3";
            }
            else if (App.PendingReqSent.Where(u => u == friendid).Any())
            {
                RemoveAddFriendLabel.Text = "Friend Request\nSent";
                RemoveAddFriendButton.Glyph = "\uF017";
                StackRemoveAddFriend.IsEnabled = false;
            }
            else
            {
                RemoveAddFriendLabel.Text = "Add friend";
                RemoveAddFriendButton.Glyph = "\uF234";
            }

            // Being blocked by the member hides the friend button whatever state was chosen above.
            // Having blocked them does the same and also relabels the block menu item.
            if (App.IsBlockedBy.Where(u => u == friendid).Any())
            {
                StackRemoveAddFriend.IsEnabled = false;
                StackRemoveAddFriend.IsVisible = false;
            }

            if (App.HasBlocked.Where(u => u == friendid).Any())
            {
                Block_Report_Item.Text = "Unblock/Report";
                StackRemoveAddFriend.IsEnabled = false;
                StackRemoveAddFriend.IsVisible = false;
            }

            // Clears any code left by an earlier API call, so the failure checks in the click
            // handler only see codes written after this page opened.
            CrossSettings.Current.Remove("ResponseCode");

            _friendPref = new ObservableCollection<FriendPref>();

            // Each non-null preference value is turned into a list by taking its text, stripping
            // brackets and double quotes, and splitting on commas. For example, ["Drama",
            // "Comedy"] becomes "Drama, Comedy" and then the items "Drama" and " Comedy", keeping
            // the leading space. "[]" yields one empty item. Null values produce no card, so cards
            // keep this fixed category order.
            if (App._friendprofileviewModel.UserPrefMovies != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefMovies.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Moviegradient.png")

                });
            }

            if (App._friendprofileviewModel.UserPrefTV != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefTV.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("TVgradient.png")

                });
            }

            if (App._friendprofileviewModel.UserPrefBooks != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefBooks.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Bookgradient2.png")

                });
            }

            if (App._friendprofileviewModel.UserPrefMusic != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefMusic.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Musicgradient2.png")

                });
            }

            if (App._friendprofileviewModel.UserPrefSports != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefSports.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Sportsgradient2.png")

                });
            }

            if (App._friendprofileviewModel.UserPrefWork != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefWork.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Workgradient.png")

                });
            }

            if (App._friendprofileviewModel.UserPrefHobbies != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefHobbies.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Hobbiesgradient1.png")

                });
            }
            if (App._friendprofileviewModel.UserPrefActivities != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefActivities.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Groupgradient4.png")

                });
            }

            if (App._friendprofileviewModel.UserPrefComm != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefComm.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Commgradient1.png")

                });
            }

            if (App._friendprofileviewModel.UserPrefFamily != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefFamily.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Familygradient.png")

                });
            }

            if (App._friendprofileviewModel.UserPrefConversation != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefConversation.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Politicgradient1.png")

                });
            }

            CVPref.ItemsSource = _friendPref;

            // The lambda runs whenever the image source opens its stream. At that point it
            // downloads the whole picture into memory from the friendpic address.
            ProfilePicSource = ImageSource.FromStream(
                () => new MemoryStream(new WebClient().DownloadData(friendpic)));

            ProfilePic.Source = ProfilePicSource;

            // A null source leaves whatever the XAML set for that slot.
            if (App._friendprofileviewModel.OtherPic1Source != null)
            {
                OtherPic1.Source = App._friendprofileviewModel.OtherPic1Source;
            }

            if (App._friendprofileviewModel.OtherPic2Source != null)
            {
                OtherPic2.Source = App._friendprofileviewModel.OtherPic2Source;
            }

            if (App._friendprofileviewModel.OtherPic3Source != null)
            {
                OtherPic3.Source = App._friendprofileviewModel.OtherPic3Source;
            }

            if (App._friendprofileviewModel.OtherPic4Source != null)
            {
                OtherPic4.Source = App._friendprofileviewModel.OtherPic4Source;
            }
        }


        /// <summary>
        /// Only an exact empty string skips the popup. Any exception while creating or pushing the
        /// popup is swallowed, so a failed tap simply does nothing.
        /// </summary>
        private async void ShowPic1(object sender, EventArgs e)
        {
            if (App._friendprofileviewModel.otherPic1 != string.Empty)
            {
                try
                {

                    await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic1));
                }

                catch
                {

                }

            }
        }

        /// <summary>
        /// Same pattern as ShowPic1 for the second extra picture.
        /// </summary>
        private async void ShowPic2(object sender, EventArgs e)
        {
            if (App._friendprofileviewModel.otherPic2 != string.Empty)
            {
                try
                {
                    await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic2));

                }
                catch
                {

                }

            }
        }

        /// <summary>
        /// Same pattern as ShowPic1 for the third extra picture.
        /// </summary>
        private async void ShowPic3(object sender, EventArgs e)
        {
            if (App._friendprofileviewModel.otherPic3 != string.Empty)
            {
                try
                {
                    await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic3));
                }


                catch
                {

                }
            }
        }

        /// <summary>
        /// Same pattern as ShowPic1 for the fourth extra picture.
        /// </summary>
        private async void ShowPic4(object sender, EventArgs e)
        {
            if (App._friendprofileviewModel.otherPic4 != string.Empty)
            {
                try
                {

                    await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic4));
                }

                catch
                {

                }

            }
        }

        private async void BlockReportClicked(System.Object sender, System.EventArgs e)
        {

            string blockorunblock;

            // The first sheet option reflects the current local block state, so the same menu
            // offers either Block or Unblock.
            if (App.HasBlocked.Where(u => u == friendid).Any())
            {
                blockorunblock = "Unblock";
            }
            else
            {
                blockorunblock = "Block";
            }

            string BlockReport = await DisplayActionSheet(null, "Cancel", null, new string[] {blockorunblock, "Report" });

            if (BlockReport == blockorunblock)
            {
               // The user id here comes from the local SQLite store rather than from preferences,
               // as the other handler does.
               string result = await APIService.BlockHandler(MobileData.SQLiteDb.Get_UserId(), friendid);

                // The server's message is shown whatever it says. Local state changes only when it
                // equals one of the two exact texts below.
                await DisplayAlert("", result, "Continue");

               if (result == "You have blocked this person.")
                {
                    App.HasBlocked.Add(friendid);
                    Block_Report_Item.Text = "Unblock/Report";
                    StackRemoveAddFriend.IsEnabled = false;
                    StackRemoveAddFriend.IsVisible = false;

                    // A successful block also drops the member from the shared friends list, and
                    // the friend button is hidden.
                    App._friendslistviewModel.AllFriends.Remove(App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault());
                }

                // This is a separate if rather than an else. The two texts are distinct, so at
                // most one branch applies.
                if (result == "You have unblocked this person.")
                {
                    App.HasBlocked.Remove(friendid);
                    Block_Report_Item.Text = "Block/Report";
                    StackRemoveAddFriend.IsEnabled = true;
                    StackRemoveAddFriend.IsVisible = true;
                }

            }


            // "Report" opens a modal ReportPage for this member. A cancelled or dismissed sheet
            // matches neither option.
            if (BlockReport == "Report")
            {
                await Navigation.PushModalAsync(new ReportPage(friendid, 1));
            }
        }

        /// <summary>
        /// A second friend-button state machine on the same label. Unlike
        /// RemoveAddFriendButton_Clicked, it confirms each action in an action sheet, uses string
        /// results from APIService, and changes local state only on exact success messages.
        /// </summary>
        private async void AddRemoveFriend_Clicked(System.Object sender, System.EventArgs e)
        {
            if (RemoveAddFriendLabel.Text == "Remove friend")
            {
                // Removal needs explicit confirmation through the "Remove friend" option. "Cancel"
                // or dismissing returns without calling the API.
                string removefriendaccept = await DisplayActionSheet("NOTICE: Removing a friend from your list is permanent and irreversible. If you wish to remove this friend click 'Remove friend'?", "Cancel", null, new string[] { "Remove friend" });

                if (removefriendaccept == "Remove friend")
                {
                    string result = await APIService.friendremoval(MobileData.SQLiteDb.Get_UserId(), friendid);

                    await DisplayAlert("", result, "Continue");

                    if (result == "Friend removed from your friends list.")
                    {
                        App._friendslistviewModel.AllFriends.Remove(App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault());
                        RemoveAddFriendLabel.Text = "Add friend";
                        RemoveAddFriendButton.Glyph = "\uF234";
                    }
                }

            }

            else if (RemoveAddFriendLabel.Text == "Respond to\nRequest")
            {
                string friendrequestaccept = await DisplayActionSheet(null, "Cancel", null, new string[] { "Accept Friend Request", "Deny Friend Request" });


                if (friendrequestaccept == "Deny Friend Request")
                {
                    // The trailing 0 or 1 selects deny or accept for the same
                    // friendrequestresponse call.
                    string result = await APIService.friendrequestresponse(MobileData.SQLiteDb.Get_UserId(), friendid, 0);

                    await DisplayAlert("", result, "Continue");

                    if (result == "You have denied this friend request.")
                    {
                        App.PendingReqReceived.Remove(friendid);
                        RemoveAddFriendLabel.Text = "Add friend";
                        RemoveAddFriendButton.Glyph = "\uF234";
                    }
                }

                if (friendrequestaccept == "Accept Friend Request")
                {

                    string result = await APIService.friendrequestresponse(MobileData.SQLiteDb.Get_UserId(), friendid, 1);

                    await DisplayAlert("", result, "Continue");

                    if (result == "You have accepted this friend request.")
                    {
                        // First() requires the member to be present in FriendsListReceived,
                        // otherwise it throws InvalidOperationException. The entry is copied into
                        // AllFriends so the friends list shows the new friend.
                        App._friendslistviewModel.AllFriends.Add(App._friendslistviewModel.FriendsListReceived.Where(u => u.Friendid == friendid).First());
                        App.PendingReqReceived.Remove(friendid);
                        RemoveAddFriendLabel.Text = "Remove friend";
                        RemoveAddFriendButton.Glyph = "\uF503";
                    }
                }
            }

            else if (RemoveAddFriendLabel.Text == "Friend Request\nSent" || RemoveAddFriendLabel.Text == "Cancel\nFriend Request")
            {
                string cancelfriendreq = await DisplayActionSheet("", "No", null, new string[] { "Cancel friend Request" });

                if (cancelfriendreq == "Cancel friend Request")
                {
                    string result = await APIService.friendrequestcancel(MobileData.SQLiteDb.Get_UserId(), friendid);

                    await DisplayAlert("", result, "Continue");

                    if (result == "You have cancelled this friend request.")
                    {
                        App.PendingReqSent.Remove(friendid);
                        RemoveAddFriendLabel.Text = "Add friend";
                        RemoveAddFriendButton.Glyph = "\uF234";
                    }
                }
            }

            else if (RemoveAddFriendLabel.Text == "Add friend")
            {
                string addfriendaccept = await DisplayActionSheet("", "Cancel", null, new string[] { "Send Friend Request" });

                if (addfriendaccept == "Send Friend Request")
                {

                    string result = await APIService.friendrequest(MobileData.SQLiteDb.Get_UserId(), friendid);

                    await DisplayAlert("", result, "Continue");

                    // Only this exact server text counts as success. Any other message is shown in
                    // the alert but changes nothing locally.
                    if (result == "Friend Request Sent! You can view all sent requests and manage in Friendslist")
                    {
                        App.PendingReqSent.Add(friendid);
                        // After sending, the label invites cancellation, and the button stays
                        // enabled so the cancel branch above is reachable.
                        RemoveAddFriendLabel.Text = "Cancel\nFriend Request";
                        RemoveAddFriendButton.Glyph = "\uF017";
                    }
                }
            }


        }

        /// <summary>
        /// The viewer id comes from the "user_id" preference. Flagging is reported to the group
        /// host through FlagPrivateGroupMember using the stored groupid.
        /// </summary>
        public async void FlagUser_Clicked(System.Object s, System.EventArgs e)
        {
            Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            var dohost = await DisplayActionSheet("Are you sure you wish to flag " + LabelFriendName.Text + "?", "Cancel", null, "Confirm");

            // "Cancel" or a dismissed sheet lands in this empty branch and does nothing.
            if (dohost != "Confirm")
            {

            }

            else
            {
                var result = await APIService.FlagPrivateGroupMember(userId, friendid, groupid);



                // The API result is matched against two known texts. Any other value, including
                // null, shows the generic error alert.
                if (result == "flagged")
                {
                    await DisplayAlert("Success!", "This user was flagged to the event host", "Continue");
                }

                else if (result == "user already flagged")
                {
                    await DisplayAlert("Oops!", "You already flagged this user!", "Go back");
                }

                else
                {
                    await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                }

            }
        }


    }
}

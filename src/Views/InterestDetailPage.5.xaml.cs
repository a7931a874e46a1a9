/*
 * Handles friend invitations and preference editing on the interest detail page.
 * InviteFriendsConfirm registers the interest for each newly picked friend through APIService and
 * records friends the server reports as already registered. When friends join, it turns a solo
 * user into a friend group with a shared group id and syncs the friend list for every member. It
 * then updates the view model's friend collections, shows the result and empties the selection
 * lists. The edit button unlocks the preference grid, the gender button opens a popup whose
 * closing refreshes the gender label, and four change handlers check the age and size entries and
 * set a warning.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Services;
using FenleRen.ViewModels;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Settings;
using FenleRen.Models;
using Sharpnado.MaterialFrame;
using Xamarin.CommunityToolkit.UI.Views;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Image = FFImageLoading.Forms.CachedImage;

namespace FenleRen.Views
{
    public partial class InterestDetailPage : ContentPage
    {
        /// <summary>
        /// Returns true once invitations were attempted and the UI was updated, and false when
        /// keepid holds no one except the current user. keepid is deduplicated into a new list, so
        /// the Clear calls at the end empty that copy. FriendsId3 and the page fields keepidlist,
        /// og_friendlist and FriendDictComplete are changed in place.
        /// </summary>
        public async Task<bool> InviteFriendsConfirm(List<Guid> keepid, List<Guid> FriendsId3)
        {
            // Guid.Parse throws if user_id is missing from preferences, because the fallback is an
            // empty string.
            var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            // Two copies of the same value: userType may be promoted below, while prevuserType
            // keeps the original so a change from user to friend group can be detected afterwards.
            var prevuserType = _interestsdetailviewModel.user_type;
            var userType = _interestsdetailviewModel.user_type;
            var groupId = _interestsdetailviewModel.group_id;
            List<string> drop_names = new List<string>();
            keepid = keepid.Distinct().ToList();

            // Starts as everyone except the current user. Anyone whose interest call returns
            // "false" is removed, which leaves only the people to add to chat rooms.
            List<Guid> updatetempchatroom = keepid.Where(u => u != userId).ToList();

            if (keepid.Where(u => u != userId).Count() > 0)
            {
                foreach (var person in keepid.Where(u => u != userId))
                {
                    // keepidlist remembers people already sent in earlier calls, so each friend
                    // gets at most one InterestPublic request until that list is cleared.
                    if (keepidlist.Contains(person) == false)
                    {
                        keepidlist.Add(person);
                        var intEventId = _interestsdetailviewModel.eventId;
                        var intDate = _interestsdetailviewModel.intdate;
                        var intAgeMin = _interestsdetailviewModel.agemin;
                        var intAgeMax = _interestsdetailviewModel.agemax;
                        var intSizeMin = _interestsdetailviewModel.groupmin;
                        var intSizemax = _interestsdetailviewModel.groupmax;
                        var intGenderList = string.Empty;
                        // Builds the gender list in JSON array form. When the second character is
                        // not '[', each line becomes a quoted entry, so "Male\nFemale" becomes
                        // ["Male","Female"]; otherwise newlines just become commas. A list shorter
                        // than two characters makes the index throw.
                        if (_interestsdetailviewModel.genderlist[1].ToString() != "[")
                        {
                            intGenderList = "[\"" + _interestsdetailviewModel.genderlist.Replace("\n", "\",\"") + "\"]";
                        }
                        else
                        {
                            intGenderList = _interestsdetailviewModel.genderlist.Replace("\n", ",");
                        }

                        var PreMatched_Group_Id = _interestsdetailviewModel.PreMatched_Group_Id;
                        var PendingInvit_Received = _interestsdetailviewModel.PendingInvit_Received;
                        var PendingInvit_Sent = _interestsdetailviewModel.PendingInvit_Sent;
                        var PendingInvit_TempChat = _interestsdetailviewModel.PendingInvit_TempChat;
                        var AllowPreMatch = _interestsdetailviewModel.AllowPreMatch;

                        var intFriendnNmb = 0;

                        // When there is at least one friend besides the user, the friend count is
                        // the full count of FriendsId3, duplicates included, and a plain user
                        // becomes a friend group. The first friend to reach this point creates the
                        // group id if none exists, so every later friend in the loop shares it.
                        if (FriendsId3.Where(u => u != userId).Count() > 0)
                        {
                            intFriendnNmb = FriendsId3.Count();

                            if (userType == "user")
                            {
                                userType = "friend group";
                            }
                            if (groupId == System.Guid.Empty)
                            {
                                groupId = Guid.NewGuid();
                            }
                        }

                        // Comma-joined distinct friend ids; for example, two friends give
                        // "id1,id2".
                        var friendlist = string.Join(",", FriendsId3.Distinct());

                        var response = "";

                        response = await APIService.InterestPublic(person, intEventId, intFriendnNmb, friendlist, groupId, userType, intGenderList, intAgeMin, intAgeMax, intSizeMin, intSizemax, intDate, PreMatched_Group_Id, PendingInvit_Received, PendingInvit_Sent, PendingInvit_TempChat, AllowPreMatch);
                        // The API signals failure with the string "false", and the reason is read
                        // back from the ResponseCode setting. Only the already-signaled message
                        // adds the friend's name to drop_names, and that name comes from
                        // FriendDictComplete, which must contain the id.
                        if (response == "false")
                        {
                            updatetempchatroom.Remove(person);

                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "You already signaled your interest for this event")
                            {
                                var name = FriendDictComplete[person].Friendname;
                                drop_names.Add(name);
                            }
                        }
                    }
                }

                // The new user type and group id reach the view model only if at least one friend
                // succeeded.
                if (updatetempchatroom.Count > 0)
                {
                    _interestsdetailviewModel.user_type = userType;
                    _interestsdetailviewModel.group_id = groupId;
                    _interestsdetailviewModel.LocalEntityId = groupId;

                    // Runs only when this call turned a solo user into a friend group.
                    if (prevuserType == "user" & userType == "friend group")
                    {
                        await APIService.UpdatePastPreMatchInviteChat(userId, _interestsdetailviewModel.EventId, groupId);
                    }

                    // When a pre-matched chat room exists, each friend who succeeded is added to
                    // it, one awaited call at a time.
                    if (_interestsdetailviewModel.PreMatched_Group_Id != System.Guid.Empty)
                    {
                        foreach (var friendid in updatetempchatroom)
                        {
                            await APIService.AddToPreMatchedPublicChatRoom(friendid, _interestsdetailviewModel.PreMatched_Group_Id);
                        }
                    }
                }

                // Both result branches below pop twice after this push.
                await PopupNavigation.Instance.PushAsync(new LoadingEventCreation("Updating interest..."), true);

                // Syncs the user plus every selected friend already in og_friendlist. For example,
                // FriendsId3 {A,B} with og_friendlist {A} gives {A, user}.
                var list3 = FriendsId3.Intersect(og_friendlist).ToList();
                list3.Add(userId);
                list3 = list3.Distinct().ToList();
                foreach (var person in list3)
                {
                    var intFriendnNmb = 0;

                    if (FriendsId3.Where(u => u != userId).Count() > 0)
                    {
                        intFriendnNmb = FriendsId3.Count();

                        if (userType == "user")
                        {
                            userType = "friend group";
                        }
                        // An empty id falls back to the view model's group_id, which the block
                        // above has already updated if any friend succeeded.
                        if (groupId == System.Guid.Empty)
                        {
                            groupId = _interestsdetailviewModel.group_id;

                        }
                    }

                    var friendlist = string.Join(",", FriendsId3.Distinct());

                    // One awaited call per member, each sent the same friend list, group id, type
                    // and count.
                    await APIService.UpdatePublicIntFriends(person, _interestsdetailviewModel.EventId, friendlist, groupId, userType, intFriendnNmb);
                }

                // Some friends were dropped. Every keepid entry is still added to the three
                // view-model collections, skipping entries already present, and the alert lists
                // the dropped names. On this path keepidlist is not cleared and og_friendlist is
                // not extended.
                if (drop_names.Count() > 0)
                {
                    foreach (var personid in keepid)
                    {
                        if (!_interestsdetailviewModel.ListFriendsPreMatched.Any(u => u.friendid == personid))
                        {
                            _interestsdetailviewModel.ListFriendsPreMatched.Add(new FriendInfoClass { friendid = personid, friendpicsource = FriendDictComplete[personid].FriendPicSource });
                        }
                        if (!_interestsdetailviewModel.ListFriends.Any(u => u.friendid == personid))
                        {
                            _interestsdetailviewModel.ListFriends.Add(new FriendInfoClass { friendid = personid, friendpicsource = FriendDictComplete[personid].FriendPicSource });
                        }
                        if (! _interestsdetailviewModel.FriendListDict.ContainsKey(personid))
                        {
                            _interestsdetailviewModel.FriendListDict.Add(personid, new CollectionFriendsList { Friendid = FriendDictComplete[personid].Friendid, Friendname = FriendDictComplete[personid].Friendname, FriendPicSource = FriendDictComplete[personid].FriendPicSource });
                        }
                    }

                    
                    CvFriendsPic.ItemsSource = _interestsdetailviewModel.ListFriendsPreMatched.Distinct();
                
                    // The chat area is shown and the chat room refreshed only when the area is
                    // hidden; if it is already visible, neither happens.
                    if (FriendsChatStack.IsVisible == false)
                    {
                        FriendsChatStack.IsVisible = true;
                        FriendsChatStack.IsEnabled = true;

                        UpdateChatRoom();   
                    }

                    await DisplayAlert("The following friends are already registered for this event and were dropped:", String.Join(",", drop_names.Distinct()), "Continue");
                    // Each pop is wrapped so that any exception is swallowed and the cleanup below
                    // still runs.
                    try
                    {
                        await PopupNavigation.Instance.PopAsync();
                    }
                    catch (Exception e)
                    {

                    }
                    try
                    {
                        await PopupNavigation.Instance.PopAsync();
                    }
                    catch (Exception e)
                    {

                    }


                    // The dictionary is stored in the application properties only when it is
                    // non-empty, so an empty one never replaces a stored one.
                    if(_interestsdetailviewModel.FriendListDict.Count != 0)
                    {
                        Application.Current.Properties["FriendListDict"] = _interestsdetailviewModel.FriendListDict;
                    }

                    // This keepid is the local deduplicated copy, while FriendsId3 and
                    // FriendDictComplete are the caller's list and the page's dictionary.
                    keepid.Clear();
                    FriendsId3.Clear();
                    FriendDictComplete.Clear();
                    
                    return true;
                }
                else
                {
                    // No friend was dropped. The collections are filled as above, and each id also
                    // joins og_friendlist, which is rebuilt as distinct after every add, so later
                    // calls include these friends in the friend-list sync.
                    foreach (var personid in keepid)
                    {
                        if (!_interestsdetailviewModel.ListFriendsPreMatched.Any(u => u.friendid == personid))
                        {
                            _interestsdetailviewModel.ListFriendsPreMatched.Add(new FriendInfoClass { friendid = personid, friendpicsource = FriendDictComplete[personid].FriendPicSource });
                        }
                        if (!_interestsdetailviewModel.ListFriends.Any(u => u.friendid == personid))
                        {
                            _interestsdetailviewModel.ListFriends.Add(new FriendInfoClass { friendid = personid , friendpicsource = FriendDictComplete[personid].FriendPicSource });
                        }
                        if (!_interestsdetailviewModel.FriendListDict.ContainsKey(personid))
                        {
                            _interestsdetailviewModel.FriendListDict.Add(personid, new CollectionFriendsList { Friendid = FriendDictComplete[personid].Friendid, Friendname = FriendDictComplete[personid].Friendname, FriendPicSource = FriendDictComplete[personid].FriendPicSource});
                        }

                        og_friendlist.Add(personid);
                        og_friendlist = og_friendlist.Distinct().ToList();
                    }

                    CvFriendsPic.ItemsSource = _interestsdetailviewModel.ListFriendsPreMatched.Distinct();
                    await DisplayAlert("Success!", "An interest was created for your friends", "Continue");

                    if (FriendsChatStack.IsVisible == false)
                    {
                        FriendsChatStack.IsVisible = true;
                        FriendsChatStack.IsEnabled = true;

                        UpdateChatRoom();
                    }

                    try
                    {
                        await PopupNavigation.Instance.PopAsync();
                    }
                    catch (Exception e)
                    {

                    }
                    try
                    {
                        await PopupNavigation.Instance.PopAsync();
                    }
                    catch (Exception e)
                    {

                    }

                    if (_interestsdetailviewModel.FriendListDict.Count != 0)
                    {
                        Application.Current.Properties["FriendListDict"] = _interestsdetailviewModel.FriendListDict;
                    }

                    keepid.Clear();
                    FriendsId3.Clear();
                    FriendDictComplete.Clear();
                    // Clearing keepidlist lets the same friends be sent again in a later call.
                    keepidlist.Clear();
                    return true;
                }
            }
            else
            {
                // Reached when keepid contains no one besides the current user. No loading popup
                // was pushed on this path, so only one pop is attempted.
                await DisplayAlert("Oops!", "Something went wrong", "Go back");
                try
                {
                    await PopupNavigation.Instance.PopAsync();
                }
                catch (Exception e)
                {

                }

                keepid.Clear();
                FriendsId3.Clear();
                keepidlist.Clear();
                return false;
            }
        }

        /// <summary>
        /// Switches the preference card into edit mode. It applies AcrylicFrame from the
        /// application resources, where the indexer throws if the key is missing, swaps the update
        /// button for the update stack and enables the preference grid.
        /// </summary>
        private void btnUpdatePrefClicked(Object sender, EventArgs e)
        {
            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrame"];
            btnUpdateInterest.IsEnabled = false;
            btnUpdateInterest.IsVisible = false;
            StackUpdateInterest.IsEnabled = true;
            StackUpdateInterest.IsVisible = true;
            GridPref.IsEnabled = true;

        }

        private async void btnUpdateGenderClicked(object sender, EventArgs e)
        {
            // A new popup is created for each click, and the handler is attached only to that
            // instance, so the label refreshes once each time this popup closes.
            PopUpPageGender PopUp = new PopUpPageGender();

            PopUp.Disappearing += (sender2, e2) =>
            {
                UpdateGenderLabel();
            };
            await PopupNavigation.Instance.PushAsync(PopUp, true);
        }

        private void UpdateGenderLabel()
        {
            // Turns the stored array text back into one name per line, the reverse of the wrapping
            // in InviteFriendsConfirm: ["Male","Female"] becomes "Male\nFemale". A missing setting
            // gives an empty label.
            var GenderList = CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty);
            GenderList = GenderList.Replace("[", "").Replace("]", "").Replace("\"", "").Replace(",", "\n");
            EventGenderList.Text = GenderList;
        }

        /// <summary>
        /// Checks the minimum age and writes to WarningAge, which MaxAgeChanged also writes, so the
        /// message from the last edited field wins. Unlike the maximum handler, it never changes
        /// WarningAge.IsVisible.
        /// </summary>
        private void MinAgeChanged(object sender, EventArgs e)
        {
            int i = 0;

            if (MinAge.Text != null)
            {
                if (MinAge.Text.Length > 0)
                {
                    // TryParse fails for non-numeric text and for values outside the int range,
                    // such as "99999999999"; both get the same prompt as an empty box.
                    if (int.TryParse(MinAge.Text, out i))
                    {
                        int a = int.Parse(MinAge.Text);

                        WarningAge.Text = "";

                        if (MinAge.Text == string.Empty)
                        {
                            WarningAge.Text = "Please enter a minimum age";
                        }
                        // For example, "16" leaves the 18-or-older warning in place, while "25"
                        // clears the label.
                        if (a < 18)
                        {
                            WarningAge.Text = "Guests must be at least 18!";
                        }
                        if (MinAge.Text != string.Empty & a > 17)
                        {
                            WarningAge.Text = "";
                        }
                    }
                    else
                    {
                        WarningAge.Text = "Please enter a minimum age";
                        return;
                    }
                }
                else
                {
                    WarningAge.Text = "Please enter a minimum age";
                    return;
                }
            }
            else
            {
                WarningAge.Text = "Please enter your age preferences";
            }
        }

        /// <summary>
        /// Applies the same 18 floor to the maximum age; its error paths also force WarningAge to
        /// be visible.
        /// </summary>
        private void MaxAgeChanged(object sender, EventArgs e)
        {
            int i = 0;

            if (MaxAge.Text != null)
            {
                if (MaxAge.Text.Length > 0)
                {
                    if (int.TryParse(MaxAge.Text, out i))
                    {
                        int a = int.Parse(MaxAge.Text);

                        if (a < 18)
                        {
                            WarningAge.Text = "Guests must be at least 18!";
                        }
                        if (MaxAge.Text != string.Empty & a > 17)
                        {
                            WarningAge.Text = "";
                        }
                    }
                    else
                    {
                        WarningAge.IsVisible = true;
                        WarningAge.Text = "Please enter a maximum age";
                        return;
                    }
                }
                else
                {
                    WarningAge.IsVisible = true;
                    WarningAge.Text = "Please enter a maximum age";
                    return;
                }
            }
            else
            {
                WarningAge.IsVisible = true;
                WarningAge.Text = "Please enter your age preferences";
            }
        }

        /// <summary>
        /// The minimum group size must be at least 2: "1", "0" or "-3" parse and show the range
        /// warning, while "2" or more clears the shared WarningSize. This handler checks no upper
        /// limit.
        /// </summary>
        private void MinSizeChanged(object sender, EventArgs e)
        {
            int i = 0;

            if (MinSize.Text != null)
            {
                if (MinSize.Text.Length > 0)
                {
                    if (int.TryParse(MinSize.Text, out i))
                    {
                        int a = int.Parse(MinSize.Text);

                        if (a < 2)
                        {
                            WarningSize.IsVisible = true;
                            WarningSize.Text = "Number of people to meet must be between 2 and 10!";
                        }
                        if (MinSize.Text != string.Empty & a > 1)
                        {
                            WarningSize.Text = "";
                        }
                    }
                    else
                    {
                        WarningSize.IsVisible = true;
                        WarningSize.Text = "Please enter group size preferences";
                        return;
                    }
                }
                else
                {
                    WarningSize.IsVisible = true;
                    WarningSize.Text = "Please enter group size preferences";
                    return;
                }
            }
            else
            {
                WarningSize.IsVisible = true;
                WarningSize.Text = "Please enter group size preferences";
            }
        }

        /// <summary>
        /// The maximum group size must be between 2 and 10: "0" asks for a maximum, "11" shows the
        /// range message, and "2" through "10" clear the label. A value of exactly 1 matches none
        /// of the branches, so whatever WarningSize already shows stays.
        /// </summary>
        private void MaxSizeChanged(object sender, EventArgs e)
        {
            int i = 0;

            if (MaxSize.Text != null)
            {
                if (MaxSize.Text.Length > 0)
                {
                    if (int.TryParse(MaxSize.Text, out i))
                    {
                        int a = int.Parse(MaxSize.Text);

                        if (a < 1)
                        {
                            WarningSize.Text = "Please enter a maximum number of people to meet";
                        }

                        if (a > 10)
                        {
                            WarningSize.Text = "Number of people must be between 2 and 10 people";
                        }

                        if (MaxSize.Text != string.Empty & a > 1 & a < 11)
                        {
                            WarningSize.Text = "";
                        }
                    }
                    else
                    {
                        WarningSize.Text = "Please enter group size preferences";
                        return;
                    }
                }
                else
                {
                    WarningSize.Text = "Please enter group size preferences";
                    return;
                }
            }
            else
            {
                WarningSize.Text = "Please enter group size preferences";
            }
        }


    }
}

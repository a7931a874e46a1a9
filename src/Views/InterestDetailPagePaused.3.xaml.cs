/*
 * Lets the user add friends to their interest in an event and edit its age, group-size and gender
 * preferences. InviteFriendsConfirm registers each new invitee through APIService.InterestPublic,
 * sends the merged friend list to existing members through UpdatePublicIntFriends, then mirrors
 * the invitees into the view model's friend collections and the app-wide FriendListDict property.
 * Editing goes from btnUpdatePrefClicked unlocking the form, through the four Changed handlers
 * writing live warnings into the shared WarningAge and WarningSize labels, to
 * btnConfirmUpdateClicked re-checking every field before sending. Both flows share view model
 * fields such as agemin, groupmax and genderlist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FenleRen.Models;
using FenleRen.Services;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class InterestDetailPagePaused : ContentPage
    {
        /// <summary>
        /// keepid holds the people to invite and FriendsId3 the whole friend-group membership that
        /// becomes friendlist and group_size. Returns true whenever keepid names someone other than
        /// the current user, even if some InterestPublic calls failed. Otherwise it returns false
        /// after showing an error.
        /// </summary>
        public async Task<bool> InviteFriendsConfirm(List<Guid> keepid, List<Guid> FriendsId3)
        {
            // Guid.Parse throws FormatException when no user_id is stored (the empty default) or
            // it is malformed, so this precondition fails before any network call.
            Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

            List<string> drop_names = new List<string>();
            // Reassigning to a deduplicated copy means the keepid.Clear() calls below empty this
            // copy, not the caller's list; FriendsId3 is not copied, so its Clear() does empty the
            // caller's list.
            keepid = keepid.Distinct().ToList();

            // The current user is filtered out throughout; a keepid that is empty or holds only
            // the user falls to the else branch and returns false.
            if (keepid.Where(u => u != userId).Count() > 0)
            {
                foreach (Guid invitee in keepid.Where(u => u != userId))
                {
                    // keepidlist remembers invitees already sent to InterestPublic, so a repeated
                    // call skips them; it is cleared on the full-success and failure paths but
                    // kept when some names were dropped.
                    if (!(keepidlist.Contains(invitee))) {
                        keepidlist.Add(invitee);
                        Guid eventId = _interestsdetailviewModel.eventId;
                        string intdate = _interestsdetailviewModel.intdate;
                        int agemin = _interestsdetailviewModel.agemin;
                        int agemax = _interestsdetailviewModel.agemax;
                        int groupmin = _interestsdetailviewModel.groupmin;
                        int groupmax = _interestsdetailviewModel.groupmax;
                        string gender = string.Empty;
                        // Checks the second character of genderlist to tell a plain
                        // newline-separated list from one already in bracket form, so genderlist
                        // must be at least two characters long or the index throws. Example:
                        // Other\nPangender has t at index 1, so it becomes ["Other","Pangender"],
                        // the bracketed form btnConfirmUpdateClicked also sends.
                        if (_interestsdetailviewModel.genderlist[1].ToString() != "[")
                        {
                            gender = "[\"" + _interestsdetailviewModel.genderlist.Replace("\n", "\",\"") + "\"]";
                        }
                        else
                        {
                            gender = _interestsdetailviewModel.genderlist.Replace("\n", ",");
                        }

                        string user_type = _interestsdetailviewModel.user_type;
                        Guid group_id = _interestsdetailviewModel.group_id;
                        Guid PreMatched_Group_Id = _interestsdetailviewModel.PreMatched_Group_Id;
                        string PendingInvit_Received = _interestsdetailviewModel.PendingInvit_Received;
                        string PendingInvit_Sent = _interestsdetailviewModel.PendingInvit_Sent;
                        string PendingInvit_TempChat = _interestsdetailviewModel.PendingInvit_TempChat;
                        bool AllowPreMatch = _interestsdetailviewModel.AllowPreMatch;

                        // A group is formed only when FriendsId3 names someone besides the user.
                        // group_size then counts every entry, duplicates and the user included,
                        // while friendlist is deduplicated. Example: FriendsId3 = [me, A, A] gives
                        // group_size 3 and friendlist me,A.
                        int group_size = 0;
                        if (FriendsId3.Where(u => u != userId).Count() > 0)
                        {
                            group_size = FriendsId3.Count();
                            // The promoted user_type and the new group_id are written back to the
                            // view model. Later invitees in this loop, the member updates below
                            // and later calls therefore reuse them.
                            if (user_type == "user")
                            {
                                user_type = "friend group";
                                _interestsdetailviewModel.user_type = user_type;
                            }
                            if (group_id == Guid.Empty)
                            {
                                group_id = Guid.NewGuid();
                                _interestsdetailviewModel.group_id = group_id;
                            }
                        }
                        string friendlist = string.Join(",", FriendsId3.Distinct());
                        var response = await APIService.InterestPublic(invitee, eventId, group_size, friendlist, group_id, user_type, gender, agemin, agemax, groupmin, groupmax, intdate, PreMatched_Group_Id, PendingInvit_Received, PendingInvit_Sent, PendingInvit_TempChat, AllowPreMatch);

                        // Only a false response whose ResponseCode setting is the already-signaled
                        // message marks the invitee as dropped; other failures are not reported.
                        // FriendDictComplete must contain every invitee, or the lookup throws
                        // KeyNotFoundException.
                        if (response == "false")
                        {
                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "You already signaled your interest for this event")
                            {
                                string drop_name = FriendDictComplete[invitee].Friendname;
                                drop_names.Add(drop_name);
                            }
                        }
                    }

                }

                // The loading popup stays up through the member updates and is closed by the first
                // PopPopupAsync in either success path.
                await Navigation.PushPopupAsync(new LoadingEventCreation("Updating interest..."));


                // Only members already in og_friendlist, plus the current user, get the new friend
                // list; newly invited ids are left out. Example: og_friendlist [A] and FriendsId3
                // [A, B] give [A, me].
                List<Guid> notififylist = FriendsId3.Intersect(og_friendlist).ToList();
                notififylist.Add(userId);
                notififylist = notififylist.Distinct().ToList();
                foreach (Guid user_id in notififylist)
                {
                    // Re-read from the view model, which the invite loop above may already have
                    // promoted to a friend group with a stored group_id.
                    string user_type = _interestsdetailviewModel.user_type;
                    Guid group_id = _interestsdetailviewModel.group_id;
                    int group_size = 0;
                    if (FriendsId3.Where(u => u != userId).Count() > 0)
                    {
                        group_size = FriendsId3.Count();
                        if (user_type == "user")
                        {
                            user_type = "friend group";
                        }
                        if (group_id == Guid.Empty)
                        {
                            group_id = Guid.NewGuid();
                        }
                    }

                    string friendlist = string.Join(",", FriendsId3.Distinct());
                    await APIService.UpdatePublicIntFriends(user_id, _interestsdetailviewModel.EventId, friendlist, group_id, user_type, group_size);
                }


                // Any dropped name takes this early-return path. It still adds every keepid entry,
                // dropped ones included, to the local collections, but unlike the path below it
                // neither extends og_friendlist nor clears keepidlist.
                if (drop_names.Count() > 0)
                {
                    foreach (Guid id in keepid)
                    {
                        // Each of the three collections gets an id only if absent, so repeated
                        // invites do not duplicate friends; FriendDictComplete supplies the
                        // picture and name for every id.
                        if (!_interestsdetailviewModel.ListFriendsPreMatched.Any(u => u.friendid == id))
                        {
                            _interestsdetailviewModel.ListFriendsPreMatched.Add(new FriendInfoClass()
                            {
                                friendid = id,
                                friendpicsource = FriendDictComplete[id].FriendPicSource
                            });
                        }

                        if (!_interestsdetailviewModel.ListFriends.Any(u => u.friendid == id))
                        {
                            _interestsdetailviewModel.ListFriends.Add(new FriendInfoClass()
                            {
                                friendid = id,
                                friendpicsource = FriendDictComplete[id].FriendPicSource
                            });
                        }

                        if (!_interestsdetailviewModel.FriendListDict.ContainsKey(id))
                            _interestsdetailviewModel.FriendListDict.Add(id, new CollectionFriendsList()
                            {
                                Friendid = FriendDictComplete[id].Friendid,
                                Friendname = FriendDictComplete[id].Friendname,
                                FriendPicSource = FriendDictComplete[id].FriendPicSource
                            });

                    }

                    // Rebinding the ItemsSource makes the picture strip show the friends just
                    // added.
                    CvFriendsPic.ItemsSource = _interestsdetailviewModel.ListFriendsPreMatched.Distinct();

                    // The friends chat area is revealed once; UpdateChatRoom runs only when it was
                    // hidden before this call.
                    if (FriendsChatStack.IsVisible == false)
                    {
                        FriendsChatStack.IsVisible = true;
                        FriendsChatStack.IsEnabled = true;
                        UpdateChatRoom();
                    }
                    await DisplayAlert("The following friends are already registered for this event and were dropped:", String.Join(",", drop_names.Distinct()), "Continue");

                    // Each pop closes the topmost popup, starting with the loading popup; the
                    // empty catch blocks let a pop that throws pass silently.
                    try
                    {
                        await Navigation.PopPopupAsync();
                    }
                    catch { }
                    try
                    {
                        await Navigation.PopPopupAsync();
                    }
                    catch { }

                    // Saved to Application.Current.Properties only when it has entries, so an
                    // empty dictionary never replaces a stored one.
                    if (_interestsdetailviewModel.FriendListDict.Count != 0)
                    {
                        Xamarin.Forms.Application.Current.Properties["FriendListDict"] = _interestsdetailviewModel.FriendListDict;
                    }
                    keepid.Clear();
                    FriendsId3.Clear();
                    FriendDictComplete.Clear();
                    return true;
                }


                // Full-success path: the same collection updates as the dropped branch, plus
                // og_friendlist, so these ids receive friend-list updates in the member loop of a
                // later call.
                foreach (Guid id in keepid)
                {
                    if (!_interestsdetailviewModel.ListFriendsPreMatched.Any(u => u.friendid == id))
                    {
                        _interestsdetailviewModel.ListFriendsPreMatched.Add(new FriendInfoClass()
                        {
                            friendid = id,
                            friendpicsource = FriendDictComplete[id].FriendPicSource
                        });
                    }

                    if (!_interestsdetailviewModel.ListFriends.Any(u => u.friendid == id))
                    {
                        _interestsdetailviewModel.ListFriends.Add(new FriendInfoClass()
                        {
                            friendid = id,
                            friendpicsource = FriendDictComplete[id].FriendPicSource
                        });
                    }

                    if (!_interestsdetailviewModel.FriendListDict.ContainsKey(id))
                        _interestsdetailviewModel.FriendListDict.Add(id, new CollectionFriendsList()
                        {
                            Friendid = FriendDictComplete[id].Friendid,
                            Friendname = FriendDictComplete[id].Friendname,
                            FriendPicSource = FriendDictComplete[id].FriendPicSource
                        });

                    og_friendlist.Add(id);
                    // Distinct after each add keeps og_friendlist free of duplicates across calls.
                    og_friendlist = og_friendlist.Distinct().ToList();
                }


                CvFriendsPic.ItemsSource = _interestsdetailviewModel.ListFriendsPreMatched.Distinct();
                // Unlike the dropped branch, the success alert is shown before the chat area is
                // revealed.
                await DisplayAlert("Success!", "An interest was created for your friends", "Continue");
                if (FriendsChatStack.IsVisible == false)
                {
                    FriendsChatStack.IsVisible = true;
                    FriendsChatStack.IsEnabled = true;
                    UpdateChatRoom();
                }

                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch { }              
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch { }
                if (_interestsdetailviewModel.FriendListDict.Count != 0)
                {
                    Xamarin.Forms.Application.Current.Properties["FriendListDict"] = _interestsdetailviewModel.FriendListDict;
                }
                // keepidlist is cleared here as well, so after full success the same people could
                // be sent to InterestPublic again on a later call.
                keepid.Clear();
                FriendsId3.Clear();
                FriendDictComplete.Clear();
                keepidlist.Clear();
                return true;
            }
            else
            {
                // Only one popup is popped on this path because no loading popup was pushed;
                // FriendDictComplete is kept here, unlike in the success paths.
                await DisplayAlert("Oops!", "Something went wrong", "Go back");

                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch { }
                keepid.Clear();
                FriendsId3.Clear();
                keepidlist.Clear();
            }
            return false;
        }

        /// <summary>
        /// Unlocks the preference grid and swaps the update button for the confirm area;
        /// btnConfirmUpdateClicked reverses each of these settings after a fully successful update.
        /// </summary>
        private void btnUpdatePrefClicked(object sender, EventArgs e)
        {
            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrame"];
            btnUpdateInterest.IsEnabled = false;
            btnUpdateInterest.IsVisible = false;
            StackUpdateInterest.IsEnabled = true;
            StackUpdateInterest.IsVisible = true;
            GridPref.IsEnabled = true;
        }
        /// <summary>
        /// The gender label is refreshed from the SelectedGender setting when the popup disappears,
        /// so it shows whatever that setting holds when the popup closes.
        /// </summary>
        private async void btnUpdateGenderClicked(object sender, EventArgs e)
        {
            var p = new PopUpPageGender();
            p.Disappearing += (sender2, e2) =>
            {
                UpdateGenderLabel();
            };
            await Navigation.PushPopupAsync(p);
        }

        /// <summary>
        /// Strips brackets and quotes and puts one option per line. Example: ["Other","Pangender"]
        /// becomes Other and Pangender on two lines; an empty setting leaves the label empty.
        /// </summary>
        private void UpdateGenderLabel()
        {
            string choseng = CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty);
            choseng = choseng.Replace("[", "")
                .Replace("]", "")
                .Replace("\"", "")
                .Replace(",", "\n");
            EventGenderList.Text = choseng;
        }


        /// <summary>
        /// Live check of the minimum age. WarningAge is shared with MaxAgeChanged, so the last
        /// edited field decides the text, and btnConfirmUpdateClicked validates everything again
        /// before sending. Null text asks for age preferences; empty or non-numeric text, including
        /// values too large for int, asks for a minimum age.
        /// </summary>
        private void MinAgeChanged(object sender, EventArgs e)
        {
            int i = 0;

            if (MinAge.Text != null)
            {
                if (MinAge.Text.Length > 0)
                {
                    if (Int32.TryParse(MinAge.Text, out i))
                    {
                        int age_min = int.Parse(MinAge.Text);

                        WarningAge.Text = "";
                        if (MinAge.Text == string.Empty) { WarningAge.Text = "Please enter a minimum age"; }
                        // Example: 17 sets the under-18 warning and the next check leaves it; 25
                        // skips this one and the text stays empty.
                        if (age_min < 18)
                        {
                            WarningAge.Text = "Guests must be at least 18!";
                        }
                        if (MinAge.Text != string.Empty & age_min > 17)
                        {
                            WarningAge.Text = "";
                        }


                    }
                    else
                    {
                        WarningAge.Text = "Please enter a minimum age";
                    }
                }
                else
                {
                    WarningAge.Text = "Please enter a minimum age";
                }
            }
            else
            {
                WarningAge.Text = "Please enter your age preferences";
            }

        }

        /// <summary>
        /// Same checks as MinAgeChanged for the maximum; whether max is at least min is checked
        /// only on confirm. The failure paths also force WarningAge visible.
        /// </summary>
        private void MaxAgeChanged(object sender, EventArgs e)
        {
            int i = 0;

            if (MaxAge.Text != null)
            {
                if (MaxAge.Text.Length > 0)
                {
                    if (Int32.TryParse(MaxAge.Text, out i))
                    {
                        int age_max = int.Parse(MaxAge.Text);
                        if (age_max < 18)
                        {
                            WarningAge.Text = "Guests must be at least 18!";

                        }
                        if (MaxAge.Text != string.Empty & age_max > 17)
                        {
                            WarningAge.Text = "";
                        }

                    }
                    else
                    {
                        WarningAge.IsVisible = true;
                        WarningAge.Text = "Please enter a maximum age";
                    }
                }
                else
                {
                    WarningAge.IsVisible = true;
                    WarningAge.Text = "Please enter a maximum age";
                }
            }
            else
            {
                WarningAge.IsVisible = true;
                WarningAge.Text = "Please enter your age preferences";
            }
        }

        /// <summary>
        /// Only the lower bound is checked here: 1 shows the 2-to-10 warning, while 15 clears
        /// WarningSize and is rejected only by btnConfirmUpdateClicked.
        /// </summary>
        private void MinSizeChanged(object sender, EventArgs e)
        {
            int i = 0;

            if (MinSize.Text != null)
            {
                if (MinSize.Text.Length > 0)
                {
                    if (Int32.TryParse(MinSize.Text, out i))
                    {
                        int group_min = int.Parse(MinSize.Text);
                        if (group_min < 2)
                        {
                            WarningSize.IsVisible = true;
                            WarningSize.Text = "Number of people to meet must be between 2 and 10!";
                        }
                        if (MinSize.Text != string.Empty & group_min > 1)
                        {
                            WarningSize.Text = "";
                        }
                    }
                    else
                    {
                        WarningSize.IsVisible = true;
                        WarningSize.Text = "Please enter group size preferences";
                    }
                }
                else
                {
                    WarningSize.IsVisible = true;
                    WarningSize.Text = "Please enter group size preferences";
                }
            }
            else
            {
                WarningSize.IsVisible = true;
                WarningSize.Text = "Please enter group size preferences";
            }

        }

        /// <summary>
        /// Shares WarningSize with MinSizeChanged. Example: 0 asks for a maximum, 11 shows the
        /// range message, and 2 to 10 clear it. 1 matches no branch, so the previous warning text
        /// stays.
        /// </summary>
        private void MaxSizeChanged(object sender, EventArgs e)
        {
            int i = 0;

            if (MaxSize.Text != null)
            {
                if (MaxSize.Text.Length > 0)
                {
                    if (Int32.TryParse(MaxSize.Text, out i))
                    {
                        int group_max = int.Parse(MaxSize.Text);
                        if (group_max < 1)
                        {
                            WarningSize.Text = "Please enter a maximum number of people to meet";
                        }
                        if (group_max > 10)
                        {
                            WarningSize.Text = "Number of people must be between 2 and 10 people";
                        }
                        if (MaxSize.Text != string.Empty & group_max > 1 & group_max < 11)
                        {
                            WarningSize.Text = "";
                        }
                    }
                    else
                    {
                        WarningSize.Text = "Please enter group size preferences";
                    }
                }
                else
                {
                    WarningSize.Text = "Please enter group size preferences";
                }
            }
            else
            {
                WarningSize.Text = "Please enter group size preferences";
            }
        }



        /// <summary>
        /// Content is disabled for the whole update to block input and re-enabled on each return
        /// path, including the final line for the case where the opening checks fail.
        /// </summary>
        private async void btnConfirmUpdateClicked(object sender, EventArgs e)
        {
            Content.IsEnabled = false;
            // Nothing is sent unless both warning labels are empty and all four fields are
            // non-null; otherwise the method only re-enables Content at the end.
            if (WarningAge.Text == "" && WarningSize.Text == "" && MinAge.Text != null && MaxAge.Text != null & MinSize.Text != null & MaxSize.Text != null)
            {
                Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                Guid eventId = _interestsdetailviewModel.EventId;
                int age_min = 0;
                int age_max = 0;
                int group_min = 0;
                int group_max = 0;
                // An empty field leaves the value at 0, which the range checks reject; for
                // example, an empty MinAge gives 0 and the under-18 warning.
                if (MinAge.Text.Length > 0)
                {
                    age_min = int.Parse(MinAge.Text);
                }
                if (age_min < 18)
                {
                    Content.IsEnabled = true;
                    WarningAge.Text = "Guests must be at least 18!";
                    return;
                }
                // agemin is stored before agemax and the group sizes are checked, so the view
                // model keeps it even if a later check returns early; groupmin and groupmax are
                // likewise stored before their own range checks.
                _interestsdetailviewModel.agemin = age_min;
                if (MaxAge.Text.Length > 0)
                {
                    age_max = int.Parse(MaxAge.Text);
                }
                if (age_max < 18)
                {
                    Content.IsEnabled = true;
                    WarningAge.Text = "Guests must be at least 18!";
                    return;
                }
                // Equal ages pass; only a max below the min is rejected.
                if (age_max < age_min)
                {
                    Content.IsEnabled = true;
                    WarningAge.Text = "Max age must be larger than Min age!";
                    return;
                }
                _interestsdetailviewModel.agemax = age_max;
                if (MinSize.Text.Length > 0)
                {
                    group_min = int.Parse(MinSize.Text);
                }
                _interestsdetailviewModel.groupmin = group_min;
                if (group_min < 2)
                {
                    Content.IsEnabled = true;
                    WarningSize.Text = "Number of people must be between 2 and 10 people";
                    return;
                }
                if (group_min > 10)
                {
                    Content.IsEnabled = true;
                    WarningSize.Text = "Number of people must be between 2 and 10 people";
                    return;
                }
                if (MaxSize.Text.Length > 0)
                {
                    group_max = int.Parse(MaxSize.Text);
                }
                _interestsdetailviewModel.groupmax = group_max;
                if (group_max > 10)
                {
                    Content.IsEnabled = true;
                    WarningSize.Text = "Number of people must be between 2 and 10 people";
                    return;
                }
                if (group_max < 2)
                {
                    Content.IsEnabled = true;
                    WarningSize.Text = "Number of people must be between 2 and 10 people";
                    return;
                }
                // Equal sizes pass, such as 4 and 4.
                if (group_max < group_min)
                {
                    Content.IsEnabled = true;
                    WarningSize.Text = "Min group size must be smaller than max size";
                    return;
                }

                // An empty SelectedGender setting triggers a confirmation and, if accepted, is
                // replaced by all six options.
                string gender = CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty);
                if (string.IsNullOrEmpty(gender))
                {
                    Content.IsEnabled = true;
                    // Content is re-enabled while the question is shown, so answering No returns
                    // with the page usable.
                    var answer = await DisplayAlert("Wait!", "Are you sure you don't have gender preferences?", "Yes, I'm sure", "No, Go back");
                    if (answer == true)
                    {
                        Content.IsEnabled = false;
                        // genderlist keeps the newline form, which InviteFriendsConfirm turns back
                        // into a bracketed list before calling InterestPublic.
                        gender = "[\"Non-binary\",\"Pangender\",\"Other\",\"Self-identified female\",\"Self-identified male\",\"Gender neutral\"]";
                            _interestsdetailviewModel.genderlist = gender.Replace("[", "")
                            .Replace("]", "")
                            .Replace("\"", "")
                            .Replace(",", "\n");
                        // Preferences go to the user and every friend in ListFriends, deduplicated
                        // so nobody is updated twice.
                        List<Guid> updateid = new List<Guid>();
                        updateid.Add(userId);
                        if (_interestsdetailviewModel.ListFriends != null && _interestsdetailviewModel.ListFriends.Count>0) {
                            foreach (FriendInfoClass friend in _interestsdetailviewModel.ListFriends)
                            {
                                updateid.Add(friend.friendid);
                            }
                        }
                        updateid = updateid.Distinct().ToList();
                        int nbresponse = 0;
                        foreach (Guid id in updateid)
                        {
                            var response = await APIService.UpdatePublicIntPref(id, eventId, age_min, age_max, group_min, group_max, gender);
                            // A Login again response code pushes the login popup but does not stop
                            // the loop, so the remaining ids are still sent.
                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                            {
                                Content.IsEnabled = true;
                                await Navigation.PushPopupAsync(new PopUpPageLogin());
                            }
                            if (response == true)
                            {
                                nbresponse++;
                            }
                        }

                        // The pre-matched update is sent for the current user only, and its result
                        // does not count toward success.
                        if (_interestsdetailviewModel.PreMatched_Group_Id != Guid.Empty)
                        {
                            await APIService.UpdatePublicIntPrefPreMatched(userId,eventId, age_min, age_max, group_min, group_max, gender);
                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                            {
                                Content.IsEnabled = true;
                                await Navigation.PushPopupAsync(new PopUpPageLogin());
                            }
                        }
                        // Success needs a true response for every id. Example: the user plus two
                        // friends means 3 calls; if only 2 return true, the error alert is shown
                        // and the form stays editable.
                        if (nbresponse == updateid.Count())
                        {
                            Content.IsEnabled = true;
                            await DisplayAlert("Success!", "Interest updated!", "Continue");
                            // The matching attempt date is reset only after every update
                            // succeeded; then the controls changed by btnUpdatePrefClicked are
                            // switched back.
                            await APIService.ResetMatchingAttemptDatePublic(_interestsdetailviewModel.InterestId);
                            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"];
                            btnUpdateInterest.IsEnabled = true;
                            btnUpdateInterest.IsVisible = true;
                            StackUpdateInterest.IsEnabled = false;
                            StackUpdateInterest.IsVisible = false;
                            GridPref.IsEnabled = false;
                        }
                        else
                        {
                            Content.IsEnabled = true;
                            await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                        }
                    }
                    else
                    {
                        return;
                    }

                }
                else
                {
                    // Same sequence as the confirmed-empty case above, using the stored gender
                    // setting as it is sent.
                    _interestsdetailviewModel.genderlist = gender.Replace("[", "")
                        .Replace("]", "")
                        .Replace("\"", "")
                        .Replace(",", "\n");
                    List<Guid> updateid = new List<Guid>();
                    updateid.Add(userId);
                    if (_interestsdetailviewModel.ListFriends != null && _interestsdetailviewModel.ListFriends.Count > 0)
                    {
                        foreach (FriendInfoClass friend in _interestsdetailviewModel.ListFriends)
                        {
                            updateid.Add(friend.friendid);
                        }
                    }
                    updateid = updateid.Distinct().ToList();
                    int nbresponse = 0;
                    foreach (Guid id in updateid)
                    {
                        var response = await APIService.UpdatePublicIntPref(id, eventId, age_min, age_max, group_min, group_max, gender);
                        if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            Content.IsEnabled = true;
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
                        }
                        if (response == true)
                        {
                            nbresponse++;
                        }
                    }

                    if (_interestsdetailviewModel.PreMatched_Group_Id != Guid.Empty)
                    {
                        await APIService.UpdatePublicIntPrefPreMatched(userId, eventId, age_min, age_max, group_min, group_max, gender);
                        if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            Content.IsEnabled = true;
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
                        }
                    }
                    if (nbresponse == updateid.Count())
                    {
                        Content.IsEnabled = true;
                        await DisplayAlert("Success!", "Interest updated!", "Continue");
                        await APIService.ResetMatchingAttemptDatePublic(_interestsdetailviewModel.InterestId);
                        SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"];
                        btnUpdateInterest.IsEnabled = true;
                        btnUpdateInterest.IsVisible = true;
                        StackUpdateInterest.IsEnabled = false;
                        StackUpdateInterest.IsVisible = false;
                        GridPref.IsEnabled = false;
                    }
                    else
                    {
                        Content.IsEnabled = true;
                        await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                    }
                }
            }
            // Covers the path where the opening checks failed and the branches that reach here
            // after their alerts.
            Content.IsEnabled = true;
        }
    }
}

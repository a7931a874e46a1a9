/*
 * Runs the owner's "expand group" action for a private event. It first checks that the event day
 * has not passed and that the group is not already full. It then asks APIService to run private
 * matching and branches on the message that comes back. Each branch drives the same controls: the
 * match button is swapped for a spinner and a progress bar, which is advanced in steps to 1. The
 * branch then either restores the button for another attempt or hides the matching area once the
 * group is complete. On a successful match it reloads group details through the
 * GroupDetailViewModel, sends MessagingCenter notifications so other views can refresh, and
 * rebinds the member list.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class PrivateGroupMembersView : ContentPage
    {
        public async void MatchClicked(object s, EventArgs e)
        {
            // Preferences returns an empty string when no user_id is stored, and Guid.Parse throws
            // on that, so a stored user id is a precondition for this handler.
            var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

            // Awaited before the date check below, so this server call is made even when the event
            // turns out to have passed.
            await APIService.CheckLastMatchDateOwner(userId, EventId);
            // The "as" cast yields null for any other BindingContext type, and the next line reads
            // _vm.EventId, so the page must be bound to a GroupDetailViewModel.
            var _vm = BindingContext as GroupDetailViewModel;
            EventId = _vm.EventId;
            var EnUS = new CultureInfo("en-US");
            // The current time is formatted and parsed back with the same pattern used for
            // EventDay. Both sides are therefore compared at whole-second resolution in the same
            // 12-hour en-US form.
            var timenow = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt", EnUS);

            // EventDay must be month/day/year followed by a 12-hour time with seconds and AM or
            // PM; ParseExact throws on any other shape.
            var Eday = DateTime.ParseExact(EventDay, "MM/dd/yyyy hh:mm:ss tt", EnUS);
            var Today = DateTime.ParseExact(timenow, "MM/dd/yyyy hh:mm:ss tt", EnUS);
            // An event day equal to the current second still counts as upcoming; only a strictly
            // earlier day reaches the "already passed" alert.
            if (Eday >= Today)
            {
                // A true result means the group is already full, so matching is skipped and the
                // alert near the end is shown instead.
                var verifyFullGroup = await APIService.CheckIsMatchedPrivateInterest(userId, EventId);
                if (verifyFullGroup == false)
                {
                    // Swaps the match button for a spinner and a progress bar while the request
                    // runs; every outcome branch below either undoes or finalizes these same
                    // controls.
                    MatchBtn.IsVisible = false;
                    MatchBtn.IsEnabled = false;
                    MatchActivIndic.IsVisible = true;
                    MatchActivIndic.IsRunning = true;
                    ProgressBarMatching.IsVisible = true;
                    ProgressBarMatching.IsEnabled = true;
                    MatchText.Text = "Hang tight! Expanding group...";
                    // Progress moves in fixed steps: 0.5 here, 0.75 after a match, then 1 in each
                    // result branch just before the bar is hidden.
                    await ProgressBarMatching.ProgressTo(0.5, 500, Easing.Linear);

                    // The attempt date is updated before matching runs, so it is recorded even
                    // when no match is found.
                    await APIService.UpdateMatchingAttemptDateOwner(userId, EventId);

                    //check if user is a test user
                    var testuser = await APIService.CheckTestUser(userId.ToString());

                    // The flag returned by CheckTestUser is passed through to the matching call
                    // unchanged.
                    var matchres = await APIService.PrivateMatching(userId, EventId, testuser);

                    // All three messages mean nobody was added. The UI returns to its idle state
                    // with the button visible and labelled "Create Group!" for another attempt.
                    if (matchres.message == "no match found" | matchres.message == "No new interest" | matchres.message == "No interest")
                    {
                        await DisplayAlert("Oops!", "No match found yet or interested users don't have enough credits. Other users might signal their interest to your event later", "Continue");
                        await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                        ProgressBarMatching.IsVisible = false;
                        ProgressBarMatching.IsEnabled = false;
                        StackMatchBase.IsVisible = true;
                        StackMatchBase.IsEnabled = true;
                        SharpnadoFrameMatch.IsVisible = true;
                        SharpnadoFrameMatch.IsEnabled = true;
                        MatchBtn.IsVisible = true;
                        MatchBtn.IsEnabled = true;
                        MatchActivIndic.IsVisible = false;
                        MatchActivIndic.IsRunning = false;
                        MatchText.Text = "Create Group!";
                    }
                    else if (matchres.message == "matched")
                    {

                        // The alert is awaited before progress continues, so the member refresh
                        // below starts only after the user dismisses it.
                        await DisplayAlert("Yay!", "New group members have been added! Please follow our rules of behavior", "Continue");
                        await ProgressBarMatching.ProgressTo(0.75, 500, Easing.Linear);
                        MatchText.Text = "Updating group info...";
                        var newgroup = matchres;
                        //Get members of the group
                        var groupmembers = await APIService.GetPrivateGroupMembers(userId, eventId, newgroup.groupId);
                        // Members and owner friends are fetched separately for the new groupId;
                        // either result may be null, which the size calculation below allows for.
                        var groupfriends = await APIService.GetPrivateGroupFriends(userId, eventId, newgroup.groupId);
                        // The view model and the page both take the group id from the match result
                        // before LoadPrivateGroupDetails reloads from it.
                        _vm.groupId = newgroup.groupId;
                        GroupId = newgroup.groupId;
                        await _vm.LoadPrivateGroupDetails();

                        // A "Login again" response code stored in CrossSettings opens the login
                        // popup; the rest of this branch still runs afterwards.
                        if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
                        }
                        // groupsize adds members to owner friends using whichever lists came back.
                        // For example, 3 members and 2 friends give 5; no members list and 2
                        // friends give 2; both null leaves 0.
                        var groupsize = 0;
                        if (groupmembers != null & groupfriends != null)
                        {
                            groupsize = groupmembers.groupmembers.Count() + groupfriends.ownerFriendsInfo.Count();
                        }
                        else if (groupmembers == null & groupfriends != null)
                        {
                            groupsize = groupfriends.ownerFriendsInfo.Count();
                        }
                        else if (groupmembers != null & groupfriends == null)
                        {
                            groupsize = groupmembers.groupmembers.Count();
                        }
                        // Only a non-null, non-empty member list counts as a successful update;
                        // otherwise the "Something went wrong" branch restores the idle UI.
                        if (groupmembers != null && groupmembers.groupmembers.Count() > 0)
                        {
                            // A Complete status is sent to listeners through EditOwnerGroupStatus,
                            // and the whole matching area is hidden so no further expansion is
                            // offered. Any other status restores the button instead.
                            if (matchres.MatchingStatus == "Complete")
                            {
                                _vm.GroupStatus = "Complete";
                                var newResGroup = new RootObjectPrivateMatchingRes()
                                {
                                    groupId = _vm.GroupId,
                                    MatchingStatus = _vm.GroupStatus,

                                };

                                MessagingCenter.Send(newResGroup, "EditOwnerGroupStatus");
                                await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                                ProgressBarMatching.IsVisible = false;
                                ProgressBarMatching.IsEnabled = false;
                                StackMatchBase.IsVisible = false;
                                StackMatchBase.IsEnabled = false;
                                SharpnadoFrameMatch.IsVisible = false;
                                SharpnadoFrameMatch.IsEnabled = false;
                                StackMatch.IsVisible = false;
                                StackMatch.IsEnabled = false;
                                MatchActivIndic.IsVisible = false;
                                MatchActivIndic.IsRunning = false;
                            }

                            else
                            {
                                await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                                ProgressBarMatching.IsVisible = false;
                                ProgressBarMatching.IsEnabled = false;
                                StackMatchBase.IsEnabled = true;
                                StackMatchBase.IsVisible = true;
                                SharpnadoFrameMatch.IsEnabled = true;
                                SharpnadoFrameMatch.IsVisible = true;
                                MatchBtn.IsEnabled = true;
                                MatchBtn.IsVisible = true;
                                MatchActivIndic.IsVisible = false;
                                MatchActivIndic.IsRunning = false;
                                MatchText.Text = "Create Group!";
                            }
                            // These broadcasts go out for both statuses. The last one carries
                            // groupId, EventId and groupsize joined by underscores in one string,
                            // so a size of 5 ends in "_5".
                            MessagingCenter.Send<string>("UpdateGroupMembers", "UpdateGroupMembers");
                            MessagingCenter.Send<string>("ExpandedGroup", "ExpandedGroup");
                            MessagingCenter.Send(newgroup.groupId.ToString() + "_" + EventId.ToString() + "_" + groupsize.ToString(), "PrivateGroupUpdatedGroupsVM");
                            BindingContext = _vm;
                            // ItemsSource is cleared before the new sequence is assigned. The
                            // filter drops the current user, so only other members are listed.
                            // Where is lazy and is evaluated against PrivateGroupMembers when the
                            // view enumerates it.
                            CvMembers.ItemsSource = null;
                            CvMembers.ItemsSource =
                            _vm.PrivateGroupMembers.Where(u => u.memberId != userId);

                        }
                        else
                        {
                            await DisplayAlert("Oops!", "Something went wrong", "Go back");
                            await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                            ProgressBarMatching.IsVisible = false;
                            ProgressBarMatching.IsEnabled = false;
                            StackMatchBase.IsEnabled = true;
                            StackMatchBase.IsVisible = true;
                            SharpnadoFrameMatch.IsEnabled = true;
                            SharpnadoFrameMatch.IsVisible = true;
                            MatchBtn.IsEnabled = true;
                            MatchBtn.IsVisible = true;
                            MatchActivIndic.IsVisible = false;
                            MatchActivIndic.IsRunning = false;
                            MatchText.Text = "Create Group!";
                        }
                    }
                    else if (matchres.message == "Group already full")
                    {
                        // A full group is treated like a Complete match: the status goes to
                        // listeners and the matching controls are hidden, but members are not
                        // reloaded.
                        _vm.GroupStatus = "Complete";
                        var newResGroup = new RootObjectPrivateMatchingRes()
                        {
                            groupId = _vm.GroupId,
                            MatchingStatus = _vm.GroupStatus,

                        };

                        MessagingCenter.Send(newResGroup, "EditOwnerGroupStatus");
                        await DisplayAlert("Oops!", "Your group is already full. Change your preferences to keep adding guests", "Continue");
                        await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                        ProgressBarMatching.IsVisible = false;
                        ProgressBarMatching.IsEnabled = false;
                        StackMatchBase.IsVisible = false;
                        StackMatchBase.IsEnabled = false;
                        SharpnadoFrameMatch.IsVisible = false;
                        SharpnadoFrameMatch.IsEnabled = false;
                        StackMatch.IsVisible = false;
                        StackMatch.IsEnabled = false;
                        MatchActivIndic.IsVisible = false;
                        MatchActivIndic.IsRunning = false;
                    }
                    else
                    {
                        // Any unrecognised message resets the UI to idle, the same way a failed
                        // match does.
                        await DisplayAlert("Oops!", "Something went wrong", "Go back");
                        await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                        ProgressBarMatching.IsVisible = false;
                        ProgressBarMatching.IsEnabled = false;
                        StackMatchBase.IsEnabled = true;
                        StackMatchBase.IsVisible = true;
                        SharpnadoFrameMatch.IsEnabled = true;
                        SharpnadoFrameMatch.IsVisible = true;
                        MatchBtn.IsEnabled = true;
                        MatchBtn.IsVisible = true;
                        MatchActivIndic.IsVisible = false;
                        MatchActivIndic.IsRunning = false;
                        MatchText.Text = "Create Group!";
                    }
                }
                else if (verifyFullGroup == true)
                {
                    // No controls were changed on this path, so only the alert is needed.
                    await DisplayAlert("Oops!", "Your group is already full. You can change your group size preferences", "Go back");
                }

            }
            else
            {
                // Reached when the event day is earlier than now; no matching request is made.
                await DisplayAlert("Oops!", "This event has already passed. Please change the event day to a later date to keep matching", "Go back");
            }

        }
    }
}

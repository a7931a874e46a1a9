/*
 * Code-behind handlers for the interest detail page, which edit matching preferences and pause,
 * pre-match, leave or delete an interest. Each handler confirms with the user through DisplayAlert
 * or DisplayActionSheet, then calls one or more APIService methods. After each call it reads the
 * "ResponseCode" setting: the value "Login again" opens PopUpPageLogin, and otherwise the boolean
 * result picks a success or failure alert. Successful calls update _interestsdetailviewModel and
 * show or hide buttons. Pause and delete also broadcast the event id through MessagingCenter and
 * remove this page from the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Models;
using FenleRen.Services;
using Xamarin.Essentials;
using FenleRen.ViewModels;
using Sharpnado.Presentation.Forms.RenderedViews;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;

namespace FenleRen.Views
{
    public partial class InterestDetailPage : ContentPage
    {
        /// <summary>
        /// Validates the four age and size entries, writes accepted values into the view model,
        /// then sends the preferences once for the current user and once for each friend. A
        /// pre-matched group gets one extra update. The edit panel closes only if every per-user
        /// call returned true.
        /// </summary>
        private async void btnConfirmUpdateClicked(object sender, EventArgs e)
        {
            // Every early return below sets Content.IsEnabled back to true before leaving, so the
            // page is never left disabled after a rejected value.
            Content.IsEnabled = false; // désactiver la page pour pas que le user envoie 2 fois la requête

            // Validation runs only when both warning labels are empty and all four entries have
            // text objects. While a warning is showing, a new click skips straight to re-enabling
            // the page. btnCancelUpdateClicked is what clears both labels.
            if (WarningAge.Text == "" & WarningSize.Text == "" & MinAge.Text != null & MaxAge.Text != null & MinSize.Text != null & MaxSize.Text != null)
            {
                // The user id comes from Preferences. Guid.Parse needs a stored, well-formed id
                // here.
                var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));

                Guid eventId = _interestsdetailviewModel.EventId;
                // Each bound starts at 0, so an empty entry keeps 0 and then fails its range
                // check. For example, an empty MinAge gives age_min 0, which is below 18 and shows
                // the age warning.
                int age_min = 0;
                int age_max = 0;
                int group_min = 0;
                int group_max = 0;

                if (MinAge.Text.Length > 0)
                {
                    // int.Parse accepts only whole-number text. Nothing in this method catches a
                    // parse exception.
                    age_min = int.Parse(MinAge.Text);
                }
                if (age_min < 18)
                {
                    Content.IsEnabled = true;
                    WarningAge.Text = "Guests must be at least 18!";
                    return;
                }
                // Accepted values go into the view model as each check passes, in the order
                // agemin, agemax, groupmin, groupmax. An early return can therefore leave some
                // fields updated and others not.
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
                // Equal ages pass. For example, min 25 with max 25 is accepted, while min 30 with
                // max 25 shows "Max age must be larger than Min age!".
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
                // groupmin is stored before its 2 to 10 range is checked, unlike the ages, which
                // are checked before they are stored.
                _interestsdetailviewModel.groupmin = group_min;

                // The valid group size is 2 through 10 inclusive. A min of 1 or 11 is rejected
                // here, and the max gets the same bounds below.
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

                // Equal sizes pass. For example, min 4 with max 4 is accepted, while min 6 with
                // max 4 is rejected.
                if (group_max < group_min)
                {
                    Content.IsEnabled = true;
                    WarningSize.Text = "Min group size must be smaller than max size";
                    return;
                }

                // The selected genders are kept in settings as a single string, not a list. An
                // empty string means no preference was chosen.
                string gender = CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty);

                if (string.IsNullOrEmpty(gender))
                {
                    // The page is re-enabled so the user can answer the prompt. If they choose
                    // "No, Go back", the method returns with the page already usable.
                    Content.IsEnabled = true;

                    var answer = await DisplayAlert("Wait!", "Are you sure you don't have gender preferences?", "Yes, I'm sure", "No, Go back");

                    if (answer)
                    {
                        // The page is disabled again because it was re-enabled before the prompt
                        // and the API calls are about to start.
                        Content.IsEnabled = false;

                        // With no preference chosen, all six gender values are sent, written in
                        // the same bracketed, quoted, comma-separated form as a saved selection.
                        gender = "[\"Non-binary\",\"Pangender\",\"Other\",\"Self-identified female\",\"Self-identified male\",\"Gender neutral\"]";
                        // Brackets and quotes are stripped and commas become newlines, giving one
                        // gender per line for display. For example, ["Other","Gender neutral"]
                        // becomes "Other" newline "Gender neutral". The unstripped gender string
                        // is what gets sent to the API.
                        _interestsdetailviewModel.genderlist = gender.Replace("[", "").Replace("]", "").Replace("\"", "").Replace(",", "\n");

                        // build the list of user to update the preferences
                        var updateid = new List<Guid>();
                        // The current user is always first in the list, so at least one update
                        // call is made.
                        updateid.Add(userId);

                        if (_interestsdetailviewModel.ListFriends != null && _interestsdetailviewModel.ListFriends.Count > 0) // Add the list of friends if they exist
                        {
                            foreach (FriendInfoClass friend in _interestsdetailviewModel.ListFriends)
                            {
                                updateid.Add(friend.friendid);
                            }
                        };
                        updateid.Distinct();

                        var nbresponse = 0;
                        // Calls run one after another, each awaited. nbresponse counts only the
                        // calls that returned true.
                        foreach (var x in updateid)
                        {
                            var response = await APIService.UpdatePublicIntPref(x, eventId, age_min, age_max, group_min, group_max, gender);

                            // The "ResponseCode" setting is read after each call. On "Login again"
                            // the login popup is pushed and the loop continues with the next id.
                            var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                            if (responsecode == "Login again")
                            {
                                Content.IsEnabled = true;
                                await Navigation.PushPopupAsync(new PopUpPageLogin());
                            }

                            if (response)
                            {
                                nbresponse++;
                            }
                        }
                        // The pre-matched group update is sent only for the current user. Its
                        // result does not count toward nbresponse.
                        if (_interestsdetailviewModel.PreMatched_Group_Id != Guid.Empty)
                        {
                            await APIService.UpdatePublicIntPrefPreMatched(userId, eventId, age_min, age_max, group_min, group_max, gender);

                            var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                            if (responsecode == "Login again")
                            {
                                Content.IsEnabled = true;
                                await Navigation.PushPopupAsync(new PopUpPageLogin());
                            }
                        }
                        // Success requires every per-user call to return true. For example, the
                        // user plus two friends makes three calls, and all three must succeed.
                        // With 3 ids and 2 successes, the "Oops!" alert is shown instead.
                        if (nbresponse == updateid.Count())
                        {
                            Content.IsEnabled = true;
                            await DisplayAlert("Success!", "Interest updated!", "Continue");
                            // The matching-attempt date is reset only after the preferences were
                            // saved for every id, and after the user dismisses the success alert.
                            await APIService.ResetMatchingAttemptDatePublic(_interestsdetailviewModel.InterestId);

                            // This switches the card back to read-only, the same way
                            // btnCancelUpdateClicked does: the update button returns and the edit
                            // stack and preference grid are disabled.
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
                    // A saved gender selection is used as is. The steps below repeat the
                    // no-preference path, without the prompt.
                    _interestsdetailviewModel.genderlist = gender.Replace("[", "").Replace("]", "").Replace("\"", "").Replace(",", "\n");

                    // build the list of user to update the preferences
                    List<Guid> updateid = new List<Guid>();
                    updateid.Add(userId);

                    if (_interestsdetailviewModel.ListFriends != null && _interestsdetailviewModel.ListFriends.Count > 0) // Add the list of friends if they exist
                    {
                        foreach (FriendInfoClass friend in _interestsdetailviewModel.ListFriends)
                        {
                            updateid.Add(friend.friendid);
                        }
                    };
                    // The steps from here on match the no-preference branch: one call per id, the
                    // pre-matched group update, then the all-succeeded check.
                    updateid.Distinct();

                    int nbresponse = 0;
                    foreach (var x in updateid)
                    {
                        var response = await APIService.UpdatePublicIntPref(x, eventId, age_min, age_max, group_min, group_max, gender);

                        var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                        if (responsecode == "Login again")
                        {
                            Content.IsEnabled = true;
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
                        }

                        if (response)
                        {
                            nbresponse++;
                        }
                    }
                    if (_interestsdetailviewModel.PreMatched_Group_Id != Guid.Empty)
                    {
                        await APIService.UpdatePublicIntPrefPreMatched(userId, eventId, age_min, age_max, group_min, group_max, gender);

                        var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                        if (responsecode == "Login again")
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
            // This final re-enable covers the case where the guard condition failed and no
            // validation ran.
            Content.IsEnabled = true;
        }

        /// <summary>
        /// Discards the edits. It restores the entries from the values last stored in the view
        /// model, switches the card back to read-only and clears both warnings, which lets
        /// btnConfirmUpdateClicked validate again.
        /// </summary>
        private void btnCancelUpdateClicked(object sender, EventArgs e)
        {
            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"];
            btnUpdateInterest.IsEnabled = true;
            btnUpdateInterest.IsVisible = true;
            StackUpdateInterest.IsEnabled = false;
            StackUpdateInterest.IsVisible = false; GridPref.IsEnabled = false;
            MinAge.Text = _interestsdetailviewModel.agemin.ToString();
            MaxAge.Text = _interestsdetailviewModel.agemax.ToString();
            MinSize.Text = _interestsdetailviewModel.groupmin.ToString();
            MaxSize.Text = _interestsdetailviewModel.groupmax.ToString();
            // The gender text comes from GenderList, a different member from the genderlist that
            // btnConfirmUpdateClicked writes.
            EventGenderList.Text = _interestsdetailviewModel.GenderList;

            WarningSize.Text = string.Empty;
            WarningAge.Text = ""; ;
        }

        /// <summary>
        /// Pauses matching at one of three scopes. Friends with no pre-matched group pause by
        /// group_id, a pre-matched group pauses by PreMatched_Group_Id, and a user on their own
        /// pauses by Id. Every success path follows the same order: alert, send the event id as
        /// "PauseStartPublicInt", then remove this page.
        /// </summary>
        private async void PauseStartInterestClicked(object sender, EventArgs e)
        {
            // A pre-matched group takes priority. When friends exist and PreMatched_Group_Id is
            // set, the first test fails and the second branch handles it.
            if (_interestsdetailviewModel.ListFriends.Count > 0 & _interestsdetailviewModel.PreMatched_Group_Id == Guid.Empty)
            {
                var answer = await DisplayAlert("Pause interest", "This action will remove you and your friends from matching. You can resume your interest later.", "Confirm", "Cancel");

                if (answer)
                {
                    var response = await APIService.PauseStartInterestPublicFriends(_interestsdetailviewModel.group_id);
                    // "Login again" is checked before the result, so no success or failure alert
                    // appears when the session has expired.
                    var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                    if (responsecode == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest paused!", "Continue");
                        // The event id string is the MessagingCenter sender. Any subscriber to
                        // "PauseStartPublicInt" receives it after the user dismisses the success
                        // alert.
                        MessagingCenter.Send(_interestsdetailviewModel.EventId.ToString(), "PauseStartPublicInt");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    }
                }
                else
                {
                    return;
                }
            }
            else if (_interestsdetailviewModel.PreMatched_Group_Id != Guid.Empty)
            {
                var answer = await DisplayAlert("Pause interest", "This action will remove you and your group from matching. You can resume your interest later.", "Confirm", "Cancel");

                if (answer)
                {
                    var response = await APIService.PauseStartInterestPublicPreMatched(_interestsdetailviewModel.PreMatched_Group_Id);
                    var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                    if (responsecode == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest paused!", "Continue");
                        MessagingCenter.Send(_interestsdetailviewModel.EventId.ToString(), "PauseStartPublicInt");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                // A user who is neither in a friend group nor pre-matched lands here, and only
                // their own interest is paused.
                var answer = await DisplayAlert("Pause interest", "This action will remove you from matching. You can resume your interest later.", "Confirm", "Cancel");

                if (answer)
                {
                    var response = await APIService.PauseStartInterestPublic(_interestsdetailviewModel.Id);
                    var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                    if (responsecode == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest paused!", "Continue");
                        MessagingCenter.Send(_interestsdetailviewModel.EventId.ToString(), "PauseStartPublicInt");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    }
                }
            }
        }

        /// <summary>
        /// Turns pre-matching on for whichever entity the user currently acts as. That entity is
        /// chosen from User_Type, and AllowPreMatchBtn and PreventPreMatchBtn are swapped on
        /// success.
        /// </summary>
        private async void AllowPreMatchClicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Allow Pre-Matching", "This action will let other users contact and invite you to pre-match.", "Confirm", "Cancel");

            if (answer)
            {
                var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                // User_Type selects the entity id: "user" gives the stored user id, "friend group"
                // gives Group_Id and "pre-matched group" gives PreMatched_Group_Id. Any other
                // value leaves Guid.Empty, which is sent with that type.
                var UserType = _interestsdetailviewModel.User_Type;
                var LocalEntityId = Guid.Empty;
                if (UserType == "user")
                {
                    LocalEntityId = userId;
                }
                else if (UserType == "friend group")
                {
                    LocalEntityId = _interestsdetailviewModel.Group_Id;
                }
                else if (UserType == "pre-matched group")
                {
                    LocalEntityId = _interestsdetailviewModel.PreMatched_Group_Id;
                }

                var response = await APIService.PublicIntAllowPreMatch(_interestsdetailviewModel.EventId, LocalEntityId, UserType);
                var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                if (responsecode == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin());
                }
                else if (response)
                {
                    await DisplayAlert("Success!", "Pre-matching is now allowed!", "Continue");
                    AllowPreMatchBtn.IsVisible = false;
                    AllowPreMatchBtn.IsEnabled = false;
                    PreventPreMatchBtn.IsVisible = true;
                    PreventPreMatchBtn.IsEnabled = true;
                    // The buttons and AllowPreMatch change only after a successful call. On
                    // failure both keep their previous state.
                    _interestsdetailviewModel.AllowPreMatch = true;
                }
                else
                {
                    await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                }
            }
        }

        /// <summary>
        /// Leaves the pre-matched group, optionally flagging the remaining members. On success the
        /// view model falls back to friend-group or single-user identity, the pre-match chat ids
        /// are cleared, and OnAppearing is run again to refresh the page.
        /// </summary>
        private async void LeavePreMatchClicked(object sender, EventArgs e)
        {
            var message = string.Empty;
            // A non-empty Group_Id means the user came with friends, so the prompt and the later
            // state reset cover the whole friend group.
            if (_interestsdetailviewModel.Group_Id != Guid.Empty)
            {
                message = "Confirm that you and your friend(s) want to leave the pre-matched group?";
            }
            else
            {
                message = "Confirm that want to leave the pre-matched group?";
            }
            var answer = await DisplayAlert("Leave Pre-Match", message, "Confirm", "Cancel");

            if (answer)
            {
                // A second prompt asks whether to flag the others. Its yes/no answer is passed
                // straight to the delete call as flagbool.
                var flagbool = await DisplayAlert("Flag", "Flag remaining pre-matched user(s) to prevent being matched with them?", "Yes", "No");
                var response = await APIService.PublicIntDeletePreMatch(_interestsdetailviewModel.InterestId, _interestsdetailviewModel.PreMatched_Group_Id, flagbool);

                var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                if (responsecode == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin());
                }
                else if (response)
                {
                    var text = string.Empty;
                    if (_interestsdetailviewModel.Group_Id != Guid.Empty)
                    {
                        text = "You and your friends left the pre-matched group";
                        // After leaving, a friend group acts again as "friend group" with group_id
                        // as its entity id. The Group_Id test above and this group_id are separate
                        // members of the view model.
                        _interestsdetailviewModel.User_Type = "friend group";
                        _interestsdetailviewModel.LocalEntityId = _interestsdetailviewModel.group_id;
                    }
                    else
                    {
                        text = "You left the pre-matched group";
                        _interestsdetailviewModel.User_Type = "user";
                        var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                        _interestsdetailviewModel.LocalEntityId = userId;
                    }
                    // PreMatched_Group_Id is cleared first so that the next two lines copy
                    // Guid.Empty into ChatTabPage's static PreMatchedId and into the pre-match
                    // chat room id. TypeChat is emptied alongside them.
                    _interestsdetailviewModel.PreMatched_Group_Id = Guid.Empty;
                    ChatTabPage.PreMatchedId = _interestsdetailviewModel.PreMatched_Group_Id;
                    ChatTabPage.PreMatchedChatPage.ChatVm.ChatRoomId = _interestsdetailviewModel.PreMatched_Group_Id;
                    ChatTabPage.PreMatchedChatPage.ChatVm.TypeChat = string.Empty;
                    await DisplayAlert("Success!", text, "Continue");
                    LeavePreMatchBtn.IsVisible = false;
                    LeavePreMatchBtn.IsEnabled = false;
                    // OnAppearing is called directly so the page reloads its state as if it had
                    // just been shown.
                    OnAppearing();
                }
                else
                {
                    await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                }
            }
        }

        /// <summary>
        /// Mirror of AllowPreMatchClicked. It uses the same User_Type-to-entity mapping, calls
        /// PublicIntPreventPreMatch, and on success sets AllowPreMatch to false and swaps the
        /// buttons back.
        /// </summary>
        private async void PreventPreMatchClicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Block Pre-Matching", "This action will prevent other users from contacting and inviting you to pre-match.", "Confirm", "Cancel");

            if (answer)
            {
                var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                var UserType = _interestsdetailviewModel.User_Type;
                var LocalEntityId = Guid.Empty;
                if (UserType == "user")
                {
                    LocalEntityId = userId;
                }
                else if (UserType == "friend group")
                {
                    LocalEntityId = _interestsdetailviewModel.Group_Id;
                }
                else if (UserType == "pre-matched group")
                {
                    LocalEntityId = _interestsdetailviewModel.PreMatched_Group_Id;
                }

                var response = await APIService.PublicIntPreventPreMatch(_interestsdetailviewModel.EventId, LocalEntityId, UserType);
                var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                if (responsecode == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin());
                }
                else if (response)
                {
                    await DisplayAlert("Success!", "Pre-matching is now blocked!", "Continue");
                    _interestsdetailviewModel.AllowPreMatch = false;
                    AllowPreMatchBtn.IsVisible = true;
                    AllowPreMatchBtn.IsEnabled = true;
                    PreventPreMatchBtn.IsVisible = false;
                    PreventPreMatchBtn.IsEnabled = false;
                }
                else
                {
                    await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                }
            }
        }

        /// <summary>
        /// Deletes the interest. With friends, an action sheet chooses between deleting for the
        /// whole group by group_id or only for this user by Id. Without friends, a yes/no alert
        /// deletes by Id. Each success sends the event id as "DeletePublicInt" and removes this
        /// page.
        /// </summary>
        private async void DeleteInterestClicked(object sender, EventArgs e)
        {
            if (_interestsdetailviewModel.ListFriends.Count > 0)
            {
                // DisplayActionSheet returns the text of the button pressed, so each choice below
                // is matched by comparing exact strings. Any answer other than the two delete
                // options ends the method without a call.
                var answer = await DisplayActionSheet("Do you want to delete this event for your friends as well?", "Cancel", null, "No, for me only", "Yes, also delete for my friends");

                if (answer == "Yes, also delete for my friends")
                {
                    var response = await APIService.DeleteInterestPublicGroup(_interestsdetailviewModel.group_id);

                    var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                    if (responsecode == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest deleted!", "Continue");
                        MessagingCenter.Send(_interestsdetailviewModel.EventId.ToString(), "DeletePublicInt");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    }
                }
                else if (answer == "No, for me only")
                {
                    var response = await APIService.DeleteInterestPublic(_interestsdetailviewModel.Id);

                    var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                    if (responsecode == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest deleted!", "Continue");
                        // if there is no more group, past_pre_match chat is turned to normal group chat room.
                        if (_interestsdetailviewModel.ListFriends.Count < 2)
                        {
                            await APIService.UpdatePastPreMatchInviteChat(_interestsdetailviewModel.group_id, eventId, _interestsdetailviewModel.ListFriends.FirstOrDefault().friendid);
                        }

                        // The broadcast and page removal happen whether or not the one-friend chat
                        // update above ran.
                        MessagingCenter.Send(_interestsdetailviewModel.EventId.ToString(), "DeletePublicInt");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    }
                }
                else if (answer == "Cancel")
                {
                    return;
                }
            }
            else
            {
                // With no friends, a simple yes/no alert replaces the action sheet, and only this
                // user's interest is deleted.
                var answer = await DisplayAlert("Delete Interest", "Are you sure you wish to delete your interest to this event?", "Yes", "Cancel");

                if (answer)
                {
                    var response = await APIService.DeleteInterestPublic(_interestsdetailviewModel.Id);

                    var responsecode = CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty);
                    if (responsecode == "Login again")
                    {
                        await Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest deleted!", "Continue");
                        MessagingCenter.Send(_interestsdetailviewModel.EventId.ToString(), "DeletePublicInt");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    }
                }
            }
        }
    }
}

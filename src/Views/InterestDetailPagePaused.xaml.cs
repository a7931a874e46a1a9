/*
 * Handles the paused page's edit-cancel, resume, leave-pre-match and delete actions. The three
 * server actions confirm with the user, then choose an API call based on the user's kind in the
 * interest or on the friend list. Each one checks the stored "Login again" response code before
 * the boolean result. On success, resume and delete broadcast the event id over MessagingCenter
 * and remove this page from the navigation stack. Leaving a pre-match instead updates the shared
 * view model and chat tab state and re-runs OnAppearing.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.InAppBilling;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Sharpnado.MaterialFrame;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class InterestDetailPagePaused : ContentPage
    {
        /// <summary>
        /// Leaves edit mode: restores the frame style, shows the update button and hides the edit
        /// controls. It writes the age, size and gender values from the view model's lowercase
        /// fields back over anything typed.
        /// </summary>
        void btnCancelUpdateClicked(object sender, System.EventArgs e)
        {
            SharpnadoFrame.Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"];
            btnUpdateInterest.IsEnabled = true;
            btnUpdateInterest.IsVisible = true;
            StackUpdateInterest.IsEnabled = false;
            StackUpdateInterest.IsVisible = false;
            GridPref.IsEnabled = false;
            MinAge.Text = _interestsdetailviewModel.agemin.ToString();
            MaxAge.Text = _interestsdetailviewModel.agemax.ToString();
            MinSize.Text = _interestsdetailviewModel.groupmin.ToString();
            MaxSize.Text = _interestsdetailviewModel.groupmax.ToString();
            EventGenderList.Text = _interestsdetailviewModel.GenderList;
            WarningSize.Text = string.Empty;
            WarningAge.Text = string.Empty;
        }
        /// <summary>
        /// Resumes matching for this interest, and User_Type chooses the call and id. "pre-matched
        /// group" sends PreMatched_Group_Id, "friend group" sends group_id, and any other value
        /// sends Id. Answering Cancel returns without any call.
        /// </summary>
        private async void PauseStartInterestClicked(object sender, System.EventArgs e)
        {
            
            if (_interestsdetailviewModel.User_Type == "pre-matched group")
            {
                var confirm = await DisplayAlert("Resume interest", "This action will put your group back in matching. You can pause your interest later.", "Confirm", "Cancel");

                if (confirm)
                {
                    var response = await APIService.PauseStartInterestPublicPreMatched(_interestsdetailviewModel.PreMatched_Group_Id);

                    // The login check comes first, so a "Login again" code shows the login popup
                    // even when response is true, and the page stays.
                    if (CrossSettings.Current.GetValueOrDefault<string>("ResponseCode", string.Empty) == "Login again")
                    {
                        await this.Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest resumed!", "Continue");

                        // The event id string is the message sender under "PauseStartPublicInt".
                        // Subscribers receive it before this page is removed.
                        MessagingCenter.Send<string>(_interestsdetailviewModel.EventId.ToString(), "PauseStartPublicInt");

                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        // On failure the page stays open, so the user can try again.
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    }
                }
                else
                {
                    return;
                }
            }
            else if (_interestsdetailviewModel.User_Type == "friend group")
            {
                var confirm = await DisplayAlert("Resume interest", "This action will put you and your friends back in matching. You can pause your interest later.", "Confirm", "Cancel");

                if (confirm)
                {
                    var response = await APIService.PauseStartInterestPublicFriends(_interestsdetailviewModel.group_id);

                    if (CrossSettings.Current.GetValueOrDefault<string>("ResponseCode", string.Empty) == "Login again")
                    {
                        await this.Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest resumed!", "Continue");

                        MessagingCenter.Send<string>(_interestsdetailviewModel.EventId.ToString(), "PauseStartPublicInt");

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
                var confirm = await DisplayAlert("Resume interest", "This action will put you back in matching. You can pause your interest later.", "Confirm", "Cancel");

                if (confirm)
                {
                    var response = await APIService.PauseStartInterestPublic(_interestsdetailviewModel.Id);

                    if (CrossSettings.Current.GetValueOrDefault<string>("ResponseCode", string.Empty) == "Login again")
                    {
                        await this.Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest resumed!", "Continue");

                        MessagingCenter.Send<string>(_interestsdetailviewModel.EventId.ToString(), "PauseStartPublicInt");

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
        /// Leaves the pre-matched group after two prompts. The first confirms, worded for a friend
        /// group when Group_Id is set. The second asks whether to flag the remaining users, and its
        /// yes/no answer is sent as flag.
        /// </summary>
        private async void LeavePreMatchClicked(object sender, System.EventArgs e)
        {
            string messageconfimation = string.Empty;

            if(_interestsdetailviewModel.Group_Id != Guid.Empty)
            {
                messageconfimation = "Confirm that you and your friend(s) want to leave the pre-matched group?";
            }
            else
            {
                messageconfimation = "Confirm that you want to leave the pre-matched group?";
            }

            var confirm = await DisplayAlert("Wait!", messageconfimation, "Confirm", "Cancel");

            if (confirm)
            {
                var flag = await DisplayAlert("Flag", "Flag remaining pre-matched user(s) to prevent being matched with them?", "Yes", "No");

                // Uses InterestId together with the pre-matched group id. No call is made unless
                // the first prompt was confirmed.
                var response = await APIService.PublicIntDeletePreMatch(_interestsdetailviewModel.InterestId, _interestsdetailviewModel.PreMatched_Group_Id, flag);

                if (CrossSettings.Current.GetValueOrDefault<string>("ResponseCode", string.Empty) == "Login again")
                {
                    await this.Navigation.PushPopupAsync(new PopUpPageLogin());
                }
                else if (response)
                {
                    string messageconfimation2 = string.Empty;

                    // After leaving, a set Group_Id makes the user a "friend group" keyed by
                    // group_id. Otherwise the user becomes a single "user" keyed by the stored
                    // user id.
                    if (_interestsdetailviewModel.Group_Id != Guid.Empty)
                    {
                        messageconfimation2 = "You and your friends left the pre-matched group";
                        _interestsdetailviewModel.User_Type = "friend group";
                        _interestsdetailviewModel.LocalEntityId = _interestsdetailviewModel.group_id;
                    }
                    else
                    {
                        messageconfimation2 = "You left the pre-matched group";
                        _interestsdetailviewModel.User_Type = "user";

                        var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                        _interestsdetailviewModel.LocalEntityId = userId;
                    }

                    // Clearing the pre-matched id and the chat tab's room id and type keeps the
                    // reload from wiring that chat or showing the leave button again.
                    _interestsdetailviewModel.PreMatched_Group_Id = Guid.Empty;
                    ChatTabPage.PreMatchedId = _interestsdetailviewModel.PreMatched_Group_Id;
                    ChatTabPage.PreMatchedChatPage.ChatVm.ChatRoomId = _interestsdetailviewModel.PreMatched_Group_Id;
                    ChatTabPage.PreMatchedChatPage.ChatVm.TypeChat = string.Empty;

                    await DisplayAlert("Success!", messageconfimation2, "Continue");

                    LeavePreMatchBtn.IsVisible = false;
                    LeavePreMatchBtn.IsEnabled = false;

                    // Reloads the page by calling OnAppearing directly. Because it is async void,
                    // this handler returns before the reload finishes.
                    this.OnAppearing();
                }
                else
                {
                    await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                }
            }
        }

        /// <summary>
        /// Deletes this interest. When friends exist, the action sheet offers deleting for the
        /// whole group by group_id or only the user's own entry by Id, and any other result does
        /// nothing. With no friends, a yes/cancel alert leads to the single delete.
        /// </summary>
        private async void DeleteInterestClicked(object sender, System.EventArgs e)
        {
            if (_interestsdetailviewModel.ListFriends.Count > 0)
            {
                var result = await DisplayActionSheet("Do you want to delete this event for your friends as well?", "Cancel", null, "No, for me only", "Yes, also delete for my friends");

                if (result == "Yes, also delete for my friends")
                {
                    var response = await APIService.DeleteInterestPublicGroup(_interestsdetailviewModel.group_id);

                    if (CrossSettings.Current.GetValueOrDefault<string>("ResponseCode", string.Empty) == "Login again")
                    {
                        await this.Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest deleted!", "Continue");

                        // Every successful delete path broadcasts the event id under
                        // "DeletePublicInt" before removing the page.
                        MessagingCenter.Send<string>(_interestsdetailviewModel.EventId.ToString(), "DeletePublicInt");

                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    }
                }
                else if (result == "No, for me only")
                {
                    // Deletes only this user's interest by Id, leaving the friends' entries in
                    // place.
                    var response = await APIService.DeleteInterestPublic(_interestsdetailviewModel.Id);

                    if (CrossSettings.Current.GetValueOrDefault<string>("ResponseCode", string.Empty) == "Login again")
                    {
                        await this.Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest deleted!", "Continue");

                        MessagingCenter.Send<string>(_interestsdetailviewModel.EventId.ToString(), "DeletePublicInt");

                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                    }
                }
                else if (result == "Cancel")
                {
                    return;
                }
            }
            else
            {
                // Reached only when ListFriends is empty. Answering Cancel skips the API call
                // entirely.
                var result = await DisplayAlert("Wait!", "Are you sure you wish to delete your interest to this event?", "Yes", "Cancel");

                if (result)
                {
                    var response = await APIService.DeleteInterestPublic(_interestsdetailviewModel.Id);

                    if (CrossSettings.Current.GetValueOrDefault<string>("ResponseCode", string.Empty) == "Login again")
                    {
                        await this.Navigation.PushPopupAsync(new PopUpPageLogin());
                    }
                    else if (response)
                    {
                        await DisplayAlert("Success!", "Interest deleted!", "Continue");

                        MessagingCenter.Send<string>(_interestsdetailviewModel.EventId.ToString(), "DeletePublicInt");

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

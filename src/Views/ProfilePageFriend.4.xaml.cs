/*
 * Handles taps on the friend action button of another user's profile. It chooses what to do from
 * the exact text of RemoveAddFriendLabel: send a request, answer a received one, or remove an
 * existing friend. Each action calls APIService, then updates App.PendingReqSent,
 * App.PendingReqReceived, App.HasBlocked or the shared friends list, and broadcasts
 * MessagingCenter messages so other pages reload. When an API call reports failure, the
 * "ResponseCode" setting decides between a specific alert and a generic one. Accepting or
 * declining ends by removing this page and switching to the friends list tab, while the other
 * outcomes stay here and restore the button.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Microsoft.AspNetCore.SignalR.Client;
using Xamarin.Essentials;
using FFImageLoading.Transformations;
using ImageCircle.Forms.Plugin.Abstractions;

namespace FenleRen.Views
{
    public partial class ProfilePageFriend : ContentPage
    {

        /// <summary>
        /// As async void, any exception from the awaited calls is not caught in this method and
        /// goes to the synchronization context.
        /// </summary>
        public async void FriendAddRemove_Tapped(object sender, EventArgs e)
        {
            Guid UserID = Guid.Empty;
            try
            {
                // Guid.Parse throws on an absent or malformed stored id; the catch falls back to
                // Guid.Empty, which is then passed to the API calls unchanged.
                UserID = Guid.Parse(Preferences.Get("user_id", String.Empty));
            }
            catch
            {
                UserID = Guid.Empty;
            }
            // Swaps the button image for the running spinner before the first await; each branch
            // that keeps this page open reverses these five settings.
            RemoveAddFriendButtonImage.IsVisible = false;
            RemoveAddFriendButtonImage.IsEnabled = false;
            AddingFriendIndic.IsVisible = true;
            AddingFriendIndic.IsEnabled = true;
            AddingFriendIndic.IsRunning = true;


            // Compared by exact text, so the strings set here and in OnAppearing must stay
            // identical, including the line break in the two-line labels.
            if (RemoveAddFriendLabel.Text == "Add friend")
            {


                // A null result and a result with an empty FriendshipId are both treated as
                // failure below.
                var RootObjectFriendshipTemp = await APIService.AddFriendList(UserID, friendid);
                if (RootObjectFriendshipTemp != null)
                {
                    Guid FriendshipIdTemp = RootObjectFriendshipTemp.FriendshipId;
                    if (FriendshipIdTemp != Guid.Empty)
                    {
                        RemoveAddFriendLabel.Text = "Friend Request\nSent";
                        // Adding the friend id here makes OnAppearing show the sent state again on
                        // later visits to this profile.
                        App.PendingReqSent.Add(this.friendid);
                        RemoveAddFriendButton.Glyph = "\uF017";
                        // The whole stack stays disabled after success, even though the image is
                        // re-enabled below, so no second request can start from this page.
                        StackRemoveAddFriend.IsEnabled = false;
                        await DisplayAlert("Success!", "Friend request sent", "Go back");
                        AddingFriendIndic.IsVisible = false;
                        AddingFriendIndic.IsEnabled = false;
                        AddingFriendIndic.IsRunning = false;
                        RemoveAddFriendButtonImage.IsVisible = true;
                        RemoveAddFriendButtonImage.IsEnabled = true;
                        
                    }
                    else
                    {
                        await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                        AddingFriendIndic.IsVisible = false;
                        AddingFriendIndic.IsEnabled = false;
                        AddingFriendIndic.IsRunning = false;
                        RemoveAddFriendButtonImage.IsVisible = true;
                        RemoveAddFriendButtonImage.IsEnabled = true;
                        
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                    AddingFriendIndic.IsVisible = false;
                    AddingFriendIndic.IsEnabled = false;
                    AddingFriendIndic.IsRunning = false;
                    RemoveAddFriendButtonImage.IsVisible = true;
                    RemoveAddFriendButtonImage.IsEnabled = true;
                    
                }
            }
            else if (RemoveAddFriendLabel.Text == "Respond to\nRequest")
            {

                // Only the three exact option texts are acted on; Cancel or any other result falls
                // to the final else, which only restores the button.
                string action = await DisplayActionSheet("Do you want to:", "Cancel",
                    null, //Delete
                      "Accept friend request", "Decline friend request but don't block user", "Decline friend request and block user");

                if (action == "Accept friend request")
                {

                    var RootObjectFriendshipTemp = await APIService.ConfirmFriendRequest(UserID, friendid);
                    if (RootObjectFriendshipTemp != null)
                    {
                        Guid FriendshipIdTemp = RootObjectFriendshipTemp.FriendshipId;
                        if (FriendshipIdTemp != Guid.Empty)
                        {
                            // Stores the returned id on the page so later requests that use
                            // friendshipid refer to the new friendship.
                            this.friendshipid = RootObjectFriendshipTemp.FriendshipId;
                            RemoveAddFriendLabel.Text = "Remove friend";
                            App.PendingReqReceived.Remove(this.friendid);
                            RemoveAddFriendButton.Glyph = "\uF503";

                            // Awaited before FriendsListChanged is sent, so listeners that react
                            // to the message find the reloaded list.
                            await App._friendslistviewModel.ExecuteLoadFriendsListCommand();
                            MessagingCenter.Send("true", "FriendsListChanged");
                            // ReloadFriendReq carries the friend id as text; by this point
                            // App.PendingReqReceived no longer holds that id.
                            MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");

                            string T = LabelFriendName.Text + " was added to your friends list";

                            await DisplayAlert("Success!", T, "Go back");
                            // Sent after the alert is dismissed, carrying the new friendship id as
                            // text for the pages that subscribe to AddChatPage.
                            MessagingCenter.Send(RootObjectFriendshipTemp.FriendshipId.ToString(), "AddChatPage");
                            // The page is removed from the stack before the tab switch, so back
                            // navigation does not return to this profile.
                            Navigation.RemovePage(this);
                            await Shell.Current.GoToAsync("//FriendsListTab");
                        }
                        else
                        {
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                            AddingFriendIndic.IsRunning = false;
                            RemoveAddFriendButtonImage.IsVisible = true;
                            RemoveAddFriendButtonImage.IsEnabled = true;

                        }
                    }
                    else
                    {
                        // A null result carries no reason, so the "ResponseCode" setting is
                        // checked; only this exact message gets its own alert plus an AddChatPage
                        // message with Guid.Empty, and any other value gets the generic error.
                        if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty, null) == "This person is already in your friends list")
                        {
                            await DisplayAlert("Oops!", "This person is already in your friends list", "Go back");

                            MessagingCenter.Send(Guid.Empty.ToString(), "AddChatPage");
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                            AddingFriendIndic.IsRunning = false;
                            RemoveAddFriendButtonImage.IsVisible = true;
                            RemoveAddFriendButtonImage.IsEnabled = true;
                        }
                        else
                        {
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                            AddingFriendIndic.IsRunning = false;
                            RemoveAddFriendButtonImage.IsVisible = true;
                            RemoveAddFriendButtonImage.IsEnabled = true;

                        }
                    }

                }
                else if (action == "Decline friend request but don't block user")
                {

                    // The third argument is false here and true in the blocking branch below; it
                    // is the only difference between the two API calls.
                    bool response = await APIService.DeclineFriendRequest(UserID, friendid, false);

           
                    if (response == true)
                    {
                        // The label and glyph are reset even though the page is removed right
                        // after.
                        RemoveAddFriendLabel.Text = "Add friend";
                        RemoveAddFriendButton.Glyph = "\uF234";
                        await DisplayAlert("Success!", "Request declined", "Go back");
                        App.PendingReqReceived.Remove(this.friendid);
                        MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");

                        Navigation.RemovePage(this);
                        await Shell.Current.GoToAsync("//FriendsListTab");

                    }
                    else
                    {
                        // Same fallback as the accept branch, reading the same setting and the
                        // same message text.
                        if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty, null) == "This person is already in your friends list")
                        {
                            await DisplayAlert("Oops!", "This person is already in your friends list", "Go back");

                            MessagingCenter.Send(Guid.Empty.ToString(), "AddChatPage");
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                            AddingFriendIndic.IsRunning = false;
                            RemoveAddFriendButtonImage.IsVisible = true;
                            RemoveAddFriendButtonImage.IsEnabled = true;
                        }
                        else
                        {
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                            AddingFriendIndic.IsRunning = false;
                            RemoveAddFriendButtonImage.IsVisible = true;
                            RemoveAddFriendButtonImage.IsEnabled = true;

                        }
                    }
                }
                else if (action == "Decline friend request and block user")
                {

                    bool response = await APIService.DeclineFriendRequest(UserID, friendid, true);

          
                    if (response == true)
                    {
                        RemoveAddFriendLabel.Text = "Add friend";
                        RemoveAddFriendButton.Glyph = "\uF234";
                        await DisplayAlert("Success!", "Request declined and user blocked", "Go back");
                        App.PendingReqReceived.Remove(this.friendid);
                        // Entering the id in App.HasBlocked makes OnAppearing hide the add or
                        // remove stack and label the block button "Unblock/Report" for this user.
                        App.HasBlocked.Add(this.friendid);
                        MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");
                        // Each reload message carries the blocked user's id as text, for the pages
                        // that subscribe to these names.
                        MessagingCenter.Send(friendid.ToString(), "ReloadItemsPagePrivate");
                        MessagingCenter.Send(friendid.ToString(), "ReloadPublicInt");
                        MessagingCenter.Send(friendid.ToString(), "ReloadPrivateInt");

                        Navigation.RemovePage(this);
                        await Shell.Current.GoToAsync("//FriendsListTab");

                    }
                    else
                    {
                        if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty, null) == "This person is already in your friends list")
                        {
                            await DisplayAlert("Oops!", "This person is already in your friends list", "Go back");

                            MessagingCenter.Send(Guid.Empty.ToString(), "AddChatPage");
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                            AddingFriendIndic.IsRunning = false;
                            RemoveAddFriendButtonImage.IsVisible = true;
                            RemoveAddFriendButtonImage.IsEnabled = true;
                        }
                        else
                        {
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                            AddingFriendIndic.IsRunning = false;
                            RemoveAddFriendButtonImage.IsVisible = true;
                            RemoveAddFriendButtonImage.IsEnabled = true;

                        }
                    }
                }
                else
                {
                    // The action sheet was cancelled or dismissed, so only the button is restored.
                    AddingFriendIndic.IsVisible = false;
                    AddingFriendIndic.IsEnabled = false;
                    AddingFriendIndic.IsRunning = false;
                    RemoveAddFriendButtonImage.IsVisible = true;
                    RemoveAddFriendButtonImage.IsEnabled = true;
                }
            }
            else if (RemoveAddFriendLabel.Text == "Remove friend")
            {

                // The two-button alert returns true only when Confirm is chosen; Cancel goes to
                // the final else.
                bool answer = await this.DisplayAlert("Remove Friend", "Please confirm that you want to remove this friend from your friends list", "Confirm", "Cancel");
                if (answer == true)
                {
                    bool response = await APIService.RemoveFriend(UserID, friendid);

                    if (response == true)
                    {
                        RemoveAddFriendLabel.Text = "Add friend";
                        RemoveAddFriendButton.Glyph = "\uF234";
                        // FirstOrDefault gives null when the friend is not in the local list;
                        // Remove(null) then finds nothing and leaves the collection unchanged.
                        CollectionFriendsList friendtoremove = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                        App._friendslistviewModel.AllFriends.Remove(friendtoremove);

                        // Sent after the local removal, so listeners see the list without this
                        // friend.
                        MessagingCenter.Send("true", "FriendsListChanged");
                        string T = LabelFriendName.Text + " was removed from your friends list";

                        await DisplayAlert("Success!", T, "Go back");
                        // RemoveChatPage carries only the text "true", with no friend id.
                        MessagingCenter.Send("true", "RemoveChatPage");
                        AddingFriendIndic.IsVisible = false;
                        AddingFriendIndic.IsEnabled = false;
                        AddingFriendIndic.IsRunning = false;
                        RemoveAddFriendButtonImage.IsVisible = true;
                        RemoveAddFriendButtonImage.IsEnabled = true;

                    }
                    else
                    {
                        // Here the checked message says the person is not in the list, and
                        // RemoveChatPage is still sent, as on success.
                        if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty, null) == "This person is not in your friends list")
                        {
                            await DisplayAlert("Oops!", "This person is not in your friends list", "Go back");

                            MessagingCenter.Send("true", "RemoveChatPage");
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                            AddingFriendIndic.IsRunning = false;
                            RemoveAddFriendButtonImage.IsVisible = true;
                            RemoveAddFriendButtonImage.IsEnabled = true;
                        }
                        else
                        {
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                            AddingFriendIndic.IsRunning = false;
                            RemoveAddFriendButtonImage.IsVisible = true;
                            RemoveAddFriendButtonImage.IsEnabled = true;

                        }
                    }
                }
                else
                {
                    // Cancel restores the button and changes nothing else.
                    AddingFriendIndic.IsVisible = false;
                    AddingFriendIndic.IsEnabled = false;
                    AddingFriendIndic.IsRunning = false;
                    RemoveAddFriendButtonImage.IsVisible = true;
                    RemoveAddFriendButtonImage.IsEnabled = true;
                }
            }
        }
    }
}

/*
 * Runs the friend action button on a group member's profile as a small state machine keyed on the
 * exact text of RemoveAddFriendLabel. "Add friend" sends a request, "Respond to\nRequest" offers
 * accept, decline, or decline-and-block, and "Remove friend" removes the friendship. Each branch
 * calls an APIService method and, on success, updates the label and glyph, the App-wide pending
 * and blocked collections and the shared friends list, then broadcasts MessagingCenter messages so
 * other pages reload. On failure the branch reads the "ResponseCode" setting, which the
 * constructor clears, so that specific server answers get their own alert.
 */
using FenleRen.Models;
using FenleRen.Services;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace FenleRen.Views
{
    public partial class ProfilePageUserGroupPrivate : ContentPage
    {
        private async void RemoveAddFriendButton_Clicked(object sender, EventArgs e)
        {
            // A missing or malformed "user_id" preference makes Guid.Parse throw. The catch turns
            // that into Guid.Empty, which is then passed to the API unchanged.
            Guid parsedUserId = Guid.Empty;

            try
            {
                parsedUserId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                parsedUserId = Guid.Empty;
            }

            // The label text is the only state consulted. These literals, including the embedded
            // "\n", must match the texts the constructor and the other handlers set, or a tap
            // falls through every branch and does nothing.
            if (RemoveAddFriendLabel.Text == "Add friend")
            {
                RootObjectFriendship AddFriend = await APIService.AddFriendList(parsedUserId, friendid);

                if (AddFriend != null)
                {
                    // A response object with an empty FriendshipId is treated as a failure, the
                    // same as a null response.
                    if (AddFriend.FriendshipId != Guid.Empty)
                    {
                        RemoveAddFriendLabel.Text = "Friend Request\nSent";

                        // Recording the id in App.PendingReqSent makes the constructor show the
                        // "Friend Request\nSent" state on later visits to this profile.
                        App.PendingReqSent.Add(friendid);

                        RemoveAddFriendButton.Glyph = "\uf017";
                        // The stack is disabled because this handler has no branch for the
                        // sent-request label, so further taps would have nothing to do.
                        StackRemoveAddFriend.IsEnabled = false;

                        await DisplayAlert("Success!", "Friend request sent", "Go back");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                }
            }

            else if (RemoveAddFriendLabel.Text == "Respond to\nRequest")
            {
                // DisplayActionSheet returns the chosen button text, "Cancel", or null when
                // dismissed. Only the three option texts below are matched, so cancelling or
                // dismissing leaves everything unchanged.
                var action = await DisplayActionSheet("Do you want to:", "Cancel", null, "Accept friend request", "Decline friend request but don't block user", "Decline friend request and block user");

                if (action == "Accept friend request")
                {
                    RootObjectFriendship AddFriend = await APIService.ConfirmFriendRequest(parsedUserId, friendid);

                    if (AddFriend != null)
                    {
                        if (AddFriend.FriendshipId != Guid.Empty)
                        {
                            RemoveAddFriendLabel.Text = "Remove friend";

                            App.PendingReqReceived.Remove(friendid);

                            RemoveAddFriendButton.Glyph = "\uf503";

                            // The friends list is reloaded and awaited before FriendsListChanged
                            // is sent, so the shared list already contains the new friend when
                            // listeners react.
                            await App._friendslistviewModel.ExecuteLoadFriendsListCommand();
                            MessagingCenter.Send("true", "FriendsListChanged");
                            // The friend id string is passed as the sender argument, giving
                            // ReloadFriendReq subscribers the id of the request that was handled.
                            MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");

                            await DisplayAlert("Success!", $"{LabelFriendName.Text} was added to your friends list", "Go back");
                        }
                        else
                        {
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                        }
                    }
                    else
                    {
                        // A null response may still carry a known reason. The setting is cleared
                        // in the constructor, so only a code written since this page opened can
                        // match here.
                        if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "This person is already in your friends list")
                        {
                            await DisplayAlert("Oops!", "This person is already in your friends list", "Go back");
                        }
                        else
                        {
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                        }
                    }
                }

                else if (action == "Decline friend request but don't block user")
                {
                    // The third argument false declines without blocking. The block variant below
                    // passes true.
                    if (await APIService.DeclineFriendRequest(parsedUserId, friendid, false) == true)
                    {
                        RemoveAddFriendLabel.Text = "Add friend";
                        RemoveAddFriendButton.Glyph = "\uf234";

                        await DisplayAlert("Success!", "Request declined", "Go back");

                        // The pending entry is removed only after the user dismisses the success
                        // alert.
                        App.PendingReqReceived.Remove(friendid);
                        MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");

                    }
                    else
                    {
                        if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "This person is already in your friends list")
                        {
                            await DisplayAlert("Oops!", "This person is already in your friends list", "Go back");
                        }
                        else
                        {
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                        }
                    }
                }

                else if (action == "Decline friend request and block user")
                {
                    if (await APIService.DeclineFriendRequest(parsedUserId, friendid, true) == true)
                    {
                        RemoveAddFriendLabel.Text = "Add friend";

                        RemoveAddFriendButton.Glyph = "\uf234";

                        await DisplayAlert("Success!", "Request declined and user blocked", "Go back");

                        App.PendingReqReceived.Remove(friendid);

                        // Adding to App.HasBlocked makes the constructor hide the friend button
                        // and show "Unblock/Report" when this profile is opened again.
                        App.HasBlocked.Add(friendid);

                        MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");
                        // Three further pages are told about the block, in addition to the friend
                        // request page, so each can refresh its own content for this id.
                        MessagingCenter.Send(friendid.ToString(), "ReloadItemsPagePrivate");
                        MessagingCenter.Send(friendid.ToString(), "ReloadPublicInt");
                        MessagingCenter.Send(friendid.ToString(), "ReloadPrivateInt");
                    }
                    else
                    {
                        // This branch compares against a different server text than the other
                        // branches, but it shows the same "already in your friends list" alert.
                        if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "You are already friends with this user")
                        {
                            await DisplayAlert("Oops!", "This person is already in your friends list", "Go back");
                        }
                        else
                        {
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                        }
                    }
                }
            }

            else if (RemoveAddFriendLabel.Text == "Remove friend")
            {
                if (await APIService.RemoveFriend(parsedUserId, friendid) == true)
                {
                    RemoveAddFriendLabel.Text = "Add friend";
                    RemoveAddFriendButton.Glyph = "\uf234";

                    // FirstOrDefault yields null when the friend is not in the local list, and
                    // that null is then passed to Remove.
                    var targetuser = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                    App._friendslistviewModel.AllFriends.Remove(targetuser);
                    MessagingCenter.Send("true", "FriendsListChanged");

                    string removedString = $"{LabelFriendName.Text} was removed from your friends list";

                    await DisplayAlert("Success!", removedString, "Go back");
                }
                else
                {
                    // Failure text is again taken from the "ResponseCode" setting written during
                    // the API call.
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "This person is not in your friends list")
                    {
                        await DisplayAlert("Oops!", "This person is not in your friends list", "Go back");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                    }
                }
            }
        }
    }
}

/*
 * Handles taps on the block/report control of a friend's profile page, using the text of
 * BlockReportLabel as the page's record of whether this user is blocked. A block or unblock is
 * confirmed first, then sent through APIService with the signed-in user's id and friendid. On
 * success or a recognised failure, the code updates the label, the add/remove-friend controls, the
 * shared friends list on App and App.HasBlocked. Failures are told apart by a "ResponseCode"
 * string read from CrossSettings after the call. MessagingCenter messages then tell other pages to
 * refresh for this friend, while reporting opens an email draft instead.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FenleRen.Models;
using FenleRen.Views;
using FenleRen.Services;
using FenleRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;
using FFImageLoading;
using Microsoft.AspNetCore.SignalR.Client;
using System.Net.Http;
using System.Net.Http.Headers;
using FFImageLoading.Transformations;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
namespace FenleRen.Views
{
    public partial class ProfilePageFriend
    {
        private async void formclicked(object sender, EventArgs e)
        {
            Guid my_uid = Guid.Empty;
            try
            {
                // If "user_id" is missing, the default empty string makes Guid.Parse throw, as
                // does a malformed value, and the catch falls back to Guid.Empty, so the API calls
                // below still run with that id.
                my_uid = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                my_uid = Guid.Empty;
            }
            // Only the two exact label texts are handled, and any other text makes the tap do
            // nothing.
            if (BlockReportLabel.Text == "Block/Report")
            {
                // DisplayActionSheet returns the text of the chosen button, so only the two exact
                // option strings lead anywhere, and "Cancel" or a dismissal falls through
                // silently.
                var answer = await DisplayActionSheet("Do you want to:", "Cancel", null, "Block user", "Report user");

                if (answer == "Block user")
                {
                    var confirm = await DisplayAlert("Block User", "Please confirm that you want to block this user", "Confirm", "Cancel");
                    if (confirm)
                    {
                        // A non-null response is treated as a recorded block.
                        var response = await APIService.BlockUser(my_uid, friendid);
                        if (response != null)
                        {
                            var friendshipid = response.FriendshipId;
                            // Flipping the label makes the next tap offer unblock, and the friend
                            // stack is hidden and disabled while the user is blocked.
                            BlockReportLabel.Text = "Unblock/Report";
                            StackRemoveAddFriend.IsEnabled = false;
                            StackRemoveAddFriend.IsVisible = false;
                            // The friend is taken out of the shared friends collection, then
                            // "FriendsListChanged" is sent so listeners can refresh.
                            var itemToRemove = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();

                            if (itemToRemove != null)
                                App._friendslistviewModel.AllFriends.Remove(itemToRemove);
                            MessagingCenter.Send("true", "FriendsListChanged");

                            var message = LabelFriendName.Text + " was blocked and will no longer be able to contact you.";
                            // The alert is awaited, so the HasBlocked update and the broadcasts
                            // below happen only after the user dismisses it.
                            await DisplayAlert($"Success!", message, "Go back");

                            // App.HasBlocked gains the friend's id only on a successful block, and
                            // the unblock branch removes it again.
                            App.HasBlocked.Add(friendid);
                            // Each reload message carries the friend's id as a string, while
                            // "RemoveChatPage" carries "true".
                            MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");
                            MessagingCenter.Send(friendid.ToString(), "ReloadItemsPagePrivate");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPublicInt");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPrivateInt");
                            MessagingCenter.Send("true", "RemoveChatPage");
                        }
                        else
                        {
                            // When the response is null and the stored code says the user is
                            // already blocked, the page is put into the same blocked layout as on
                            // success. The friend is still removed from the list, but HasBlocked
                            // is not changed and the reload messages are not sent.
                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty, null) == "You have already blocked this user")
                            {
                                await DisplayAlert("Oops!", "You have already blocked this user", "Go back");
                                BlockReportLabel.Text = "Unblock/Report";
                                StackRemoveAddFriend.IsEnabled = false;
                                StackRemoveAddFriend.IsVisible = false;
                                var itemToRemove = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                                if (itemToRemove != null)
                                    App._friendslistviewModel.AllFriends.Remove(itemToRemove);
                                MessagingCenter.Send("true", "FriendsListChanged");
                                MessagingCenter.Send("true", "RemoveChatPage");
                            }
                            else
                            {
                                // Any other failure leaves the label and the controls as they
                                // were.
                                await DisplayAlert("Error", $"Oops! Something went wrong", "Go back");
                            }
                        }
                    }
                }
                else if (answer == "Report user")
                {
                    // Reporting makes no API call. It opens the device email composer with a
                    // subject built from friendid and "ReportUser", an empty body, and
                    // AppSettings.InfoKadwiContact as the recipient.
                    await Email.ComposeAsync("Ticket " + friendid.ToString() + ": " + "ReportUser", string.Empty, AppSettings.InfoKadwiContact);
                }
            }
            else if (BlockReportLabel.Text == "Unblock/Report")
            {
                var answer = await DisplayActionSheet("Do you want to:", "Cancel", null, "Unblock user", "Report user");
                if (answer == "Unblock user")
                {
                    var confirm = await DisplayAlert("Unblock User", "Please confirm that you want to unblock this user", "Confirm", "Cancel");
                    if (confirm)
                    {
                        // UnblockUser returns a bool, so a true result is the only success signal
                        // here.
                        var response = await APIService.UnblockUser(my_uid, friendid);
                        if (response)
                        {
                            BlockReportLabel.Text = "Block/Report";
                            // After an unblock the control is reset to offer "Add friend", and the
                            // friend is also removed from the friends list.
                            RemoveAddFriendLabel.Text = "Add friend";
                            RemoveAddFriendButton.Glyph = "\uF234";

                            var itemToRemove = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();

                            if (itemToRemove != null)
                                App._friendslistviewModel.AllFriends.Remove(itemToRemove);
                            MessagingCenter.Send("true", "FriendsListChanged");

                            var message = LabelFriendName.Text + " was unblocked and can now contact you";
                            await DisplayAlert($"Success!", message, "Go back");
                            MessagingCenter.Send("true", "RemoveChatPage");

                            // The Contains check guards the Remove, so an id that was never
                            // recorded is simply skipped.
                            if (App.HasBlocked.Contains(friendid))
                            {
                                App.HasBlocked.Remove(friendid);
                            }

                            MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");
                            MessagingCenter.Send(friendid.ToString(), "ReloadItemsPagePrivate");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPublicInt");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPrivateInt");
                            // These lines show and enable again the add-friend controls that
                            // blocking had hidden.
                            RemoveAddFriendButtonImage.IsVisible = true;
                            RemoveAddFriendButtonImage.IsEnabled = true;
                            StackRemoveAddFriend.IsEnabled = true;
                            StackRemoveAddFriend.IsVisible = true;
                        }
                        else
                        {
                            // A false result with this stored code means a friend request is
                            // already pending. The control then shows the request-sent text and
                            // glyph, visible but disabled, so it cannot be tapped again.
                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty, null) == "A friend request has already been sent")
                            {
                                await DisplayAlert("Oops!", "A friend request has already been sent", "Go back");
                                var itemToRemove = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();

                                if (itemToRemove != null)
                                    App._friendslistviewModel.AllFriends.Remove(itemToRemove);
                                MessagingCenter.Send("true", "FriendsListChanged");
                                MessagingCenter.Send("true", "RemoveChatPage");

                                RemoveAddFriendLabel.Text = "Friend Request\nSent";
                                RemoveAddFriendButton.Glyph = "\uF017";
                                StackRemoveAddFriend.IsVisible = true;
                                StackRemoveAddFriend.IsEnabled = false;
                                RemoveAddFriendButtonImage.IsVisible = true;
                                RemoveAddFriendButtonImage.IsEnabled = false;
                            }
                            else
                            {
                                // On other failures the label stays "Unblock/Report" and the
                                // friend stack is hidden.
                                await DisplayAlert("Error", $"Oops! Something went wrong", "Go back");
                                StackRemoveAddFriend.IsEnabled = false;
                                StackRemoveAddFriend.IsVisible = false;
                            }
                        }
                    }
                    else
                    {
                        // Cancelling the unblock confirmation also hides and disables the friend
                        // stack.
                        StackRemoveAddFriend.IsEnabled = false;
                        StackRemoveAddFriend.IsVisible = false;
                    }
                }
                else if (answer == "Report user")
                {
                    // This is the same report path as in the block branch: an email draft only,
                    // with no change to the page.
                    await Email.ComposeAsync("Ticket " + friendid.ToString() + ": " + "ReportUser", string.Empty, AppSettings.InfoKadwiContact);
                }
            }
            return;
        }
    }
}

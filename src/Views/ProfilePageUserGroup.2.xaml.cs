/*
 * Handles the block/report menu item on a user profile opened from a group. The item's Text acts
 * as page state: "Block/Report" offers blocking, "Unblock/Report" offers unblocking, and each
 * successful change rewrites that text so the next tap takes the other branch. Blocking and
 * unblocking call APIService with the signed-in user id read from preferences. They then update
 * App's shared friends list, the HasBlocked list and the friend button, and send MessagingCenter
 * messages so other pages reload. When the API reports a failure, the ResponseCode setting decides
 * between a known-case message and a generic error, and reporting opens an email draft.
 */
using FenleRen.Models;
using FenleRen.Services;
using MagicGradients;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class ProfilePageUserGroup : ContentPage
    {
        private async void Block_Report_Handler(object sender, EventArgs e)
        {
            // A missing or malformed user_id makes Guid.Parse throw; the catch then falls back to
            // Guid.Empty instead of failing the handler.
            Guid userguid = Guid.Empty;
            try
            {
                userguid = Guid.Parse(Preferences.Get("user_id", String.Empty));
            }
            catch
            {
                userguid = Guid.Empty;
            }
            // Only these two exact texts are handled and any other Text makes the tap do nothing,
            // so the strings set here and in the constructor must stay identical.
            if (Block_Report_Item.Text == "Block/Report")
            {
                // DisplayActionSheet returns the text of the chosen button, so the comparisons
                // below must match these labels exactly; Cancel or a dismissal matches neither
                // branch.
                string response = await DisplayActionSheet("Do you want to:", "Cancel", null, "Block user", "Report user");
                if(response == "Block user")
                {
                    bool blockanswer = await DisplayAlert("Block User", "Please confirm that you want to block this user", "Confirm", "Cancel");
                    if(blockanswer)
                    {
                        var requestResult = await APIService.BlockUser(userguid, friendid);
                        // A null result means the block failed; the reason is then read from the
                        // ResponseCode setting, which the constructor clears when the page opens.
                        if (requestResult != null)
                        {
                            Guid idreq = requestResult.FriendshipId;
                            Block_Report_Item.Text = "Unblock/Report";
                            // Blocking hides and disables the add/remove friend button, the same
                            // state the constructor sets for ids in HasBlocked.
                            StackRemoveAddFriend.IsEnabled = false;
                            StackRemoveAddFriend.IsVisible = false;
                            // The friend is dropped from the shared list before FriendsListChanged
                            // is sent, so listeners see the updated collection.
                            var itemFRemove = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                            if (itemFRemove != null)
                            {
                                App._friendslistviewModel.AllFriends.Remove(itemFRemove);
                            }
                            MessagingCenter.Send("true", "FriendsListChanged");
                            string mystring = LabelFriendName.Text + " was blocked and will no longer be able to contact you.";
                            await DisplayAlert("Success!", mystring, "Go back");
                            // The messages after the alert fire only once the user dismisses it,
                            // and each reload message carries the friend id as a string.
                            MessagingCenter.Send("true", "RemoveChatPage");
                            App.HasBlocked.Add(friendid);
                            MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");
                            MessagingCenter.Send(friendid.ToString(), "ReloadItemsPagePrivate");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPublicInt");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPrivateInt");
                        }
                        else
                        {
                            // This failure is handled like a success: the page is put into the
                            // blocked state, but HasBlocked is not updated and only
                            // FriendsListChanged and RemoveChatPage are sent.
                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty) == "You have already blocked this user")
                            {
                                await DisplayAlert("Oops!", "You have already blocked this user", "Go back");
                                Block_Report_Item.Text = "Unblock/Report";
                                StackRemoveAddFriend.IsEnabled = false;
                                StackRemoveAddFriend.IsVisible = false;
                                var itemFRemove = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                                if (itemFRemove != null)
                                {
                                    App._friendslistviewModel.AllFriends.Remove(itemFRemove);
                                }
                                MessagingCenter.Send("true", "FriendsListChanged");
                                MessagingCenter.Send("true", "RemoveChatPage");
                            }
                            else
                            {
                                await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                            }
                        }
                    }
                }
                else if (response == "Report user")
                {
                    // Reporting opens an email draft with an empty body and a subject made of a
                    // fixed prefix and the friend id.
                    await Email.ComposeAsync("Ticket " + friendid.ToString() + ": ReportUser", String.Empty, AppSettings.InfoCallevioContact);
                }
            }
            else if(Block_Report_Item.Text == "Unblock/Report")
            {
                string response = await DisplayActionSheet("Do you want to:", "Cancel", null, "Unblock user", "Report user");
                if (response == "Unblock user")
                {
                    bool unblockanswer = await DisplayAlert("Unblock User", "Please confirm that you want to unblock this user", "Confirm", "Cancel");
                    if (unblockanswer)
                    {
                        var requestResult = await APIService.UnblockUser(userguid, friendid);
                        // UnblockUser returns a bool rather than an object, so success is tested
                        // directly.
                        if (requestResult)
                        {
                            Block_Report_Item.Text = "Block/Report";
                            // Unblocking resets the friend button to the add state;
                            // AddRemoveFriend_Clicked dispatches on this exact label.
                            RemoveAddFriendLabel.Text = "Add friend";
                            RemoveAddFriendButton.Glyph = "\uf234";
                            // As in blocking, any matching entry is removed from AllFriends before
                            // the change is broadcast.
                            var itemFRemove = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                            if (itemFRemove != null)
                            {
                                App._friendslistviewModel.AllFriends.Remove(itemFRemove);
                            }
                            MessagingCenter.Send("true", "FriendsListChanged");
                            string mystring = LabelFriendName.Text + " was unblocked and can now contact you";
                            await DisplayAlert("Success!", mystring, "Go back");
                            MessagingCenter.Send("true", "RemoveChatPage");
                            if(App.HasBlocked.Contains(friendid))
                            {
                                App.HasBlocked.Remove(friendid);
                            }
                            MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");
                            MessagingCenter.Send(friendid.ToString(), "ReloadItemsPagePrivate");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPublicInt");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPrivateInt");
                            // The friend button is shown again only at the end, after all the
                            // reload messages are sent.
                            StackRemoveAddFriend.IsEnabled = true;
                            StackRemoveAddFriend.IsVisible = true;
                        }
                        else
                        {
                            // A pending friend request is the only failure reason recognised here;
                            // the button then shows the sent state but stays disabled, matching
                            // the constructor's pending-sent case.
                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty) == "A friend request has already been sent")
                            {
                                await DisplayAlert("Oops!", "A friend request has already been sent", "Go back");
                                var itemFRemove = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                                if (itemFRemove != null)
                                {
                                    App._friendslistviewModel.AllFriends.Remove(itemFRemove);
                                }
                                MessagingCenter.Send("true", "FriendsListChanged");
                                MessagingCenter.Send("true", "RemoveChatPage");
                                RemoveAddFriendLabel.Text = "Friend Request\nSent";
                                RemoveAddFriendButton.Glyph = "\uf017";
                                StackRemoveAddFriend.IsVisible = true;
                                StackRemoveAddFriend.IsEnabled = false;
                            }
                            else
                            {
                                // For any other failure the friend button stays hidden and
                                // disabled.
                                await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                                StackRemoveAddFriend.IsEnabled = false;
                                StackRemoveAddFriend.IsVisible = false;
                            }
                        }
                    }
                    else
                    {
                        // Declining the unblock confirmation also hides and disables the friend
                        // button.
                        StackRemoveAddFriend.IsEnabled = false;
                        StackRemoveAddFriend.IsVisible = false;
                    }
                }
                else if (response == "Report user")
                {
                    await Email.ComposeAsync("Ticket " + friendid.ToString() + ": ReportUser", String.Empty, AppSettings.InfoCallevioContact);
                }
            }
        }
    }
}

/*
 * Handles the block/report toolbar item on one friend's profile page, and the item's own text
 * records whether that friend is blocked. With "Block/Report" a tap offers blocking, with
 * "Unblock/Report" it offers unblocking, and any other text makes the tap do nothing. A confirmed
 * choice is sent through APIService with the current user's id from preferences. On success or a
 * recognised failure message, the handler flips the item text and shows or hides the add-friend
 * stack. It also drops the friend from the shared list on App, updates App.HasBlocked and
 * broadcasts MessagingCenter messages so other pages reload.
 */
using System;
using System.Linq;
using FenleRen.Services;
using Plugin.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class ProfilePageUserGroupPrivate : ContentPage
    {

        /// <summary>
        /// Being async void, nothing awaits this handler, so the code that raised the event cannot
        /// tell when the dialogs and API calls have finished.
        /// </summary>
        async void OnBlockReportItemClicked(object sender, EventArgs e)
        {
            Guid userid;
            try
            {
                // If no id is stored or the stored text is not a GUID, parsing throws and the
                // catch supplies Guid.Empty. The API calls below then still run with that id.
                userid = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userid = Guid.Empty;
            }

            // The item text acts as the block state, and each successful branch rewrites it so the
            // next tap opens the opposite menu.
            if(Block_Report_Item.Text == "Block/Report")
            {
                // The sheet returns the tapped button's text. Any result other than the two option
                // strings, such as Cancel, matches neither branch and the handler ends.
                string action = await DisplayActionSheet("Do you want to:",
                                            "Cancel", null, "Block user", "Report user");

                if (action == "Block user")
                {
                    var confirmblockuser = await DisplayAlert("Block User", "Please confirm that you want to block this user", "Confirm", "Cancel");

                    if (confirmblockuser == true)
                    {
                        // A non-null result means the block was accepted. Null covers every
                        // failure, and the failures are told apart below by the ResponseCode
                        // setting.
                        var blocked = await APIService.BlockUser(userid, friendid);

                        if (blocked != null)
                        {

                            var blockrequestid = blocked.FriendshipId;
                            Block_Report_Item.Text = "Unblock/Report";
                            StackRemoveAddFriend.IsEnabled = false;
                            StackRemoveAddFriend.IsVisible = false;
                            // Removes the first entry whose Friendid matches, if there is one.
                            // FriendsListChanged then tells listeners that the shared collection
                            // changed.
                            var blockeduser = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                            if (blockeduser != null)
                                App._friendslistviewModel.AllFriends.Remove(blockeduser);

                            MessagingCenter.Send("true", "FriendsListChanged");

                            var mybody = LabelFriendName.Text + " was blocked and will no longer be able to contact you.";
                            await DisplayAlert("Success!", mybody, "Go back");
                            // Because the success alert is awaited, this message is sent only
                            // after the user dismisses it.
                            MessagingCenter.Send("true", "RemoveChatPage");
                            App.HasBlocked.Add(friendid);

                            // The friend id is sent as text with each of these four reload
                            // messages, here and again after unblocking, so pages showing this
                            // user can refresh.
                            MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");
                            MessagingCenter.Send(friendid.ToString(), "ReloadItemsPagePrivate");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPublicInt");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPrivateInt");

                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "You have already blocked this user")
                        {
                            // Reached when BlockUser returned null and the setting holds this
                            // exact text. The page switches to the blocked state but leaves
                            // HasBlocked alone and sends no reload messages.
                            await DisplayAlert("Oops!", "You have already blocked this user", "Go back");
                            Block_Report_Item.Text = "Unblock/Report";
                            StackRemoveAddFriend.IsEnabled = false;
                            StackRemoveAddFriend.IsVisible = false;
                            var blockeduser = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                            if (blockeduser != null)
                                App._friendslistviewModel.AllFriends.Remove(blockeduser);

                            MessagingCenter.Send("true", "FriendsListChanged");
                            MessagingCenter.Send("true", "RemoveChatPage");
                        }
                        else
                        {
                            // Any other failure leaves the item text and the add-friend stack
                            // unchanged, so the user can try again.
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                        }
                    }
                }
                else if (action == "Report user")
                {
                    // Reporting makes no API call. It opens a mail draft with the friend id in the
                    // subject and an empty body, addressed to the contact held in AppSettings.
                    await Xamarin.Essentials.Email.ComposeAsync("Ticket " + friendid + ": ReportUser", string.Empty, AppSettings.InfoCallevioContact);

                }
            }
            else if (Block_Report_Item.Text == "Unblock/Report")
            {

                string action = await DisplayActionSheet("Do you want to:",
                                            "Cancel", null, "Unblock user", "Report user");

                if (action == "Unblock user")
                {

                    var confirmunblockuser = await DisplayAlert("Unblock User", "Please confirm that you want to unblock this user", "Confirm", "Cancel");

                    if (confirmunblockuser == true)
                    {
                        // UnblockUser returns a bool, and a false result is split by the
                        // ResponseCode setting in the branches below.
                        var unblock = await APIService.UnblockUser(userid, friendid);

                        if (unblock)
                        {
                            Block_Report_Item.Text = "Block/Report";
                            // The stack is relabelled for adding a friend here but is only enabled
                            // and shown again at the end, after the messages and the HasBlocked
                            // update.
                            RemoveAddFriendLabel.Text = "Add friend";
                            RemoveAddFriendButton.Glyph = "\uF234";
                            var unblocked = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                            if (unblocked != null)
                                App._friendslistviewModel.AllFriends.Remove(unblocked);

                            MessagingCenter.Send("true", "FriendsListChanged");

                            var mybody = LabelFriendName.Text + " was unblocked and can now contact you";
                            await DisplayAlert("Success!", mybody, "Go back");

                            MessagingCenter.Send("true", "RemoveChatPage");

                            if (App.HasBlocked.Contains(friendid))
                                App.HasBlocked.Remove(friendid);

                            MessagingCenter.Send(friendid.ToString(), "ReloadFriendReq");
                            MessagingCenter.Send(friendid.ToString(), "ReloadItemsPagePrivate");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPublicInt");
                            MessagingCenter.Send(friendid.ToString(), "ReloadPrivateInt");
                            StackRemoveAddFriend.IsEnabled = true;
                            StackRemoveAddFriend.IsVisible = true;
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "A friend request has already been sent")
                        {
                            // When unblocking fails with this stored text, the stack is shown but
                            // disabled with a request-sent label and glyph, so it cannot be
                            // pressed again.
                            await DisplayAlert("Oops!", "A friend request has already been sent", "Go back");
                            var previousrequest = App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault();
                            if (previousrequest != null)
                                App._friendslistviewModel.AllFriends.Remove(previousrequest);

                            MessagingCenter.Send("true", "FriendsListChanged");
                            MessagingCenter.Send("true", "RemoveChatPage");

                            RemoveAddFriendLabel.Text = "Friend Request\nSent";
                            RemoveAddFriendButton.Glyph = "\uF017";
                            StackRemoveAddFriend.IsVisible = true;
                            StackRemoveAddFriend.IsEnabled = false;
                        }
                        else
                        {
                            // In this branch, and when confirmation is declined below, the
                            // add-friend stack is hidden and disabled while the item text still
                            // reads Unblock/Report.
                            await DisplayAlert("Error", "Oops! Something went wrong", "Go back");
                            StackRemoveAddFriend.IsEnabled = false;
                            StackRemoveAddFriend.IsVisible = false;
                        }
                    }
                    else
                    {
                        StackRemoveAddFriend.IsEnabled = false;
                        StackRemoveAddFriend.IsVisible = false;
                    }
                }
                else if (action == "Report user")
                {
                    await Xamarin.Essentials.Email.ComposeAsync("Ticket " + friendid + ": ReportUser", string.Empty, AppSettings.InfoCallevioContact);
                }
            }       
        }
    }
}

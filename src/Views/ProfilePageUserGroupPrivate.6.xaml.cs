/*
 * Handles the remove-member button of a private group page. After confirmation it asks the backend
 * to delete one of two things: the single member shown, or, when that member belongs to a friend
 * group, every member of that friend group together with the friend group's own id. When the
 * backend replies "user deleted", the removed member objects are added to DeleteMembers and the
 * page takes itself off the navigation stack.
 */
using FenleRen.Models;
using FenleRen.Services;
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

        /********************************Click EventHandlers**********************************************/

        //Remove user from Group Page User//
        public async void RemoveUser_Clicked(object s, EventArgs e)
        {
            var userprofileid = Guid.Parse(Preferences.Get("user_id", string.Empty));

            var RemoveMyGroupUser = await DisplayActionSheet("Are you sure you wish to remove " + LabelFriendName.Text + " from the group?", "Cancel", null, "Confirm");

            // Any other answer, such as Cancel, leaves the group unchanged.
            if (RemoveMyGroupUser != "Confirm")
                return;

            var FriendGroupId = GroupMembers.Where(u => u.memberId == friendid).FirstOrDefault().memberFriendGroupId;

            if (FriendGroupId == Guid.Empty)
            {
                //User is not in a friends group that was imported, therefore single user object//

                var singleUserDelete = await APIService.DeletePrivateGroupMember(OwnerId, groupid, friendid.ToString());

                // Only the exact reply "user deleted" counts as success. Any other reply shows an
                // error and keeps the page.
                if (singleUserDelete == "user deleted")
                {
                    DeleteMembers.Add(GroupMembers.Where(u => u.memberId == friendid).FirstOrDefault());
                    await DisplayAlert("Success!", "User removed from group", "Continue");
                    Navigation.RemovePage(this);
                }

                else
                {
                    await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                }

            }
            
            else
            {
                //User is in a friends group that needs to be iterated through//

                var FriendGroupMembers = string.Join(", ", GroupMembers.Where(u => u.memberFriendGroupId == FriendGroupId).Select(u => u.memberName).ToList());
                // A second confirmation lists the names of all members who would go with this one.
                var removeFriendGroup = await DisplayActionSheet("This friend group will be removed:\n" + FriendGroupMembers, "Cancel", null, "Confirm");

                if (removeFriendGroup != "Confirm")
                    return;

                var FriendGroupMemberIDs = GroupMembers.Where(u => u.memberFriendGroupId == FriendGroupId).Select(u => u.memberId).ToList();

                if (FriendGroupMemberIDs != null)
                {
                    FriendGroupMemberIDs.Add(FriendGroupId);
                    // The ids are joined with commas in Guid's default format, with the friend
                    // group's id last: members A and B of group G give "A,B,G", all sent in one
                    // request.
                    var friendIdStrings = string.Join(",",FriendGroupMemberIDs);

                    var deleteFriendGroupGroup = await APIService.DeletePrivateGroupMember(OwnerId, groupid, friendIdStrings);

                    if (deleteFriendGroupGroup == "user deleted")
                    {
                        // Every member sharing the friend group id is recorded, which matches the
                        // member ids just sent.
                        DeleteMembers.AddRange(GroupMembers.Where(u => u.memberFriendGroupId == FriendGroupId).ToList());
                        await DisplayAlert("Success!", "Users removed from group", "Continue");
                        Navigation.RemovePage(this);
                    }
                }

            }

        }


    }

}

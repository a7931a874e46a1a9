/*
 * Shows a private group's members and offers actions that depend on the current user's role.
 * OnAppearing reads the bound GroupDetailViewModel, copies its group, event and owner ids into
 * fields, and shows the owner's delete and match controls or everyone else's leave control.
 * Tapping a member loads their profile and opens a profile page. Members removed there are dropped
 * from the list, the view model and the group size. Leave and delete go through confirmation
 * sheets, call APIService, and broadcast success over MessagingCenter with the group id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleRen.Models;
using FenleRen.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.ViewModels;
using Xamarin.Essentials;
using FFImageLoading.Forms;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateGroupMembersView : ContentPage
    {
        public PrivateGroupMembers guest = new PrivateGroupMembers();
        public string guestliststr;
        public List<Guid> flagId = new List<Guid>();
        public List<PrivateGroupMembers> guestlist = new List<PrivateGroupMembers>();
        public Guid _groupId;
        public Guid userId;
        public string eventDay;
        public List<string> listcolors = new List<string>();
        public List<PrivateGroupMembers> GroupMembers = new List<PrivateGroupMembers>();
        public List<PrivateGroupMembers> FlagUsersList = new List<PrivateGroupMembers>();
        public Guid _ownerId;
        public Guid eventId;
        public string EventDay { get => eventDay; set => eventDay = value; }
        public Guid GroupId { get => _groupId; set => _groupId = value; }
        public Guid OwnerId { get => _ownerId; set => _ownerId = value; }

        public PrivateGroupMembersView()
        {
            InitializeComponent();

            // On tablet, desktop and TV the member list is centred with wide margins. Phones keep
            // the default options.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                CvMembers.HorizontalOptions = LayoutOptions.Center;
                CvMembers.Margin = new Thickness(100, 50, 100, 50);
            }

            listcolors.Add("#ffa72f"); //Темно Желтый
            listcolors.Add("#2f87ff"); //Синий
            listcolors.Add("#ff2f87"); //Розовый
            listcolors.Add("#a72fff"); //Фиолетовый
            listcolors.Add("#2fefff"); //Голубй
            listcolors.Add("#ff3f2f"); //Красный
            listcolors.Add("#ffa4ad");  //Розовый
            listcolors.Add("#ffc9a4");  //Оранжевый
            listcolors.Add("#a4adff");  //Световий
            listcolors.Add("#00b065");   //Зеленый

            // SelectedUser starts as an empty list, so ClearSelection can call Clear on it.
            SelectedUser = new List<PrivateGroupMembers>();

            guest = new PrivateGroupMembers();
            // Preferences.Get returns an empty string when "user_id" is missing, and Guid.Parse
            // rejects that. A missing or malformed id therefore falls back to Guid.Empty instead
            // of throwing.
            try
            {
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Resetting the selection on each appearance lets the same member be tapped again
            // after returning from their profile. SelectionChanged fires only when the selection
            // actually changes.
            CvMembers.SelectedItem = null;
            // Every value used below comes from this view model, including the owner id, group
            // status and eventOwnerFriends.
            var _vm = BindingContext as GroupDetailViewModel;

            var user_Id = Guid.Parse(Preferences.Get("user_id", string.Empty));
            var owner_Id = _vm.OwnerId;
            OwnerId = _vm.OwnerId;

            // The role cases are checked in order. The owner of a group whose status isn't
            // "Complete" gets delete and match. The owner of a "Complete" group gets delete only.
            // A user whose id string is in eventOwnerFriends, and any other user, get leave only.
            // Each branch sets IsVisible and IsEnabled together.
            if (OwnerId == user_Id && _vm.GroupStatus != "Complete")
            {
                StackLeaveGroup.IsVisible = false;
                StackLeaveGroup.IsEnabled = false;

                StackDeleteGroup.IsVisible = true;
                StackDeleteGroup.IsEnabled = true;

                StackMatchBase.IsVisible = true;
                StackMatchBase.IsEnabled = true;

                SharpnadoFrameMatch.IsVisible = true;
                SharpnadoFrameMatch.IsEnabled = true;
                StackMatch.IsVisible = true;
                StackMatch.IsEnabled = true;
            }
            else if (OwnerId == user_Id && _vm.GroupStatus == "Complete")
            {
                StackLeaveGroup.IsVisible = false;
                StackLeaveGroup.IsEnabled = false;

                StackDeleteGroup.IsVisible = true;
                StackDeleteGroup.IsEnabled = true;

                StackMatchBase.IsVisible = false;
                StackMatchBase.IsEnabled = false;

                SharpnadoFrameMatch.IsVisible = false;
                SharpnadoFrameMatch.IsEnabled = false;
                StackMatch.IsVisible = false;
                StackMatch.IsEnabled = false;
            }
            else if (_vm.eventOwnerFriends.Contains(user_Id.ToString()))
            {
                StackLeaveGroup.IsVisible = true;
                StackLeaveGroup.IsEnabled = true;

                StackDeleteGroup.IsVisible = false;
                StackDeleteGroup.IsEnabled = false;

                StackMatchBase.IsVisible = false;
                StackMatchBase.IsEnabled = false;

                SharpnadoFrameMatch.IsVisible = false;
                SharpnadoFrameMatch.IsEnabled = false;
                StackMatch.IsVisible = false;
                StackMatch.IsEnabled = false;
            }
            else
            {
                StackLeaveGroup.IsVisible = true;
                StackLeaveGroup.IsEnabled = true;

                StackDeleteGroup.IsVisible = false;
                StackDeleteGroup.IsEnabled = false;

                StackMatchBase.IsVisible = false;
                StackMatchBase.IsEnabled = false;

                SharpnadoFrameMatch.IsVisible = false;
                SharpnadoFrameMatch.IsEnabled = false;
                StackMatch.IsVisible = false;
                StackMatch.IsEnabled = false;
            }
            // GroupId and OwnerId are read later by GuestTapped and the leave and delete handlers.
            // Those handlers therefore act on the group bound at the latest appearance.
            GroupId = _vm.GroupId;
            EventDay = _vm.EventDay;
            EventId = _vm.EventId;
            ActivIndic.IsRunning = false;
            ActivIndic.IsVisible = false;

        }

        public List<PrivateGroupMembers> SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                // The backing list is replaced only when a different list reference is assigned.
                // Assigning the same list again does nothing.
                if (_selectedUser != value)
                {
                    _selectedUser = value;
                }
            }
        }

        List<PrivateGroupMembers> _selectedUser;

        public Guid EventId { get => eventId; set => eventId = value; }

        /// <summary>
        /// Empties the selected-member list and resets CvMembers.SelectedItem to its default, so no
        /// member stays highlighted.
        /// </summary>
        public void ClearSelection()
        {
            SelectedUser.Clear();
            this.CvMembers.ClearValue(SelectableItemsView.SelectedItemProperty);
        }

        public async void GuestTapped(object s, SelectionChangedEventArgs e)
        {
            // A null or empty selection returns at once. This includes the SelectionChanged raised
            // when OnAppearing resets SelectedItem to null. Only the first selected item is used.
            if (e.CurrentSelection == null)
            {
                return;
            }
            var guestinfo = e.CurrentSelection.Cast<PrivateGroupMembers>().FirstOrDefault();
            if (guestinfo == null)
                return;

            var guestid = guestinfo.memberId;
            var guestpicsource = guestinfo.memberPic;
            // GroupMembers is re-read from the list's current items, so removals made in the
            // profile page are applied to what is on screen.
            GroupMembers = CvMembers.ItemsSource.Cast<PrivateGroupMembers>().ToList();

            // The profile page opens only when LoadUserProfile reports success. Otherwise the tap
            // has no effect.
            if (await App._friendprofileviewModel.LoadUserProfile(guestid))
            {
                var _vm = (GroupDetailViewModel)BindingContext;
                ProfilePageUserGroupPrivate userprofile = new ProfilePageUserGroupPrivate(guestpicsource, guestid, GroupMembers, GroupId, OwnerId);
                // When the profile page disappears, any members it removed are dropped. Except
                // builds a list without them, and fresh copies go to CvMembers and the view model.
                // GroupSize falls by the removed count: a size of 6 with 2 removed becomes 4. The
                // event id and new size are then broadcast as "EditGroupMembers".
                userprofile.Disappearing += (sender2, e2) =>
                {
                    if (userprofile.DeleteMembers.Count > 0)
                    {
                        GroupMembers = GroupMembers.Except(userprofile.DeleteMembers).ToList();
                        CvMembers.ItemsSource = GroupMembers.ToList();
                        _vm.PrivateGroupMembers = GroupMembers.ToList();
                        var i = _vm.GroupSize - userprofile.DeleteMembers.Count;
                        _vm.GroupSize = i;
                        MessagingCenter.Send<Private_Group>(new Private_Group
                        {
                            private_event_id = _vm.eventId,
                            group_size = i
                        }, "EditGroupMembers");
                    }
                };
                await Navigation.PushAsync(userprofile);
            }
        }

        async void LeaveGroupClicked(object sender, System.EventArgs e)
        {
            // Only "Confirm" proceeds. Cancel or dismissing the sheet leaves the switch with
            // nothing changed.
            string action = await DisplayActionSheet("Are you sure you want to leave this group?", "Cancel", null, "Confirm");
            
            switch (action)
            {
                case "Confirm":

                    var _ViewModel = (GroupDetailViewModel)BindingContext;
                    var user_Id = Guid.Parse(Preferences.Get("user_id", string.Empty));
                    
                    // If the user's member entry has a non-empty memberFriendGroupId, they are
                    // asked whether their friends should be removed too. Otherwise they are
                    // removed alone.
                    if (_ViewModel.PrivateGroupMembers.Where(u => u.memberId == user_Id && u.memberFriendGroupId != Guid.Empty).Any())
                    {

                        if (_ViewModel.PrivateGroupMembers.Where(u => u.memberId == user_Id).FirstOrDefault().memberFriendGroupId != Guid.Empty
                           )
                        {

                            // The chosen option decides whether "True" or "False" goes to
                            // RemovePrivateGroupInt. Cancel or dismissing breaks out without
                            // removing anything.
                            var ActionSheetOption = await DisplayActionSheet("Also remove your friends from this group?", "Cancel", null, "Yes, remove me and my friends from the group", "No, leave my friends in the group");

                            if (ActionSheetOption == "Yes, remove me and my friends from the group")
                            {
                                if(await APIService.RemovePrivateGroupInt(user_Id, GroupId, "True"))
                                {
                                    // On success the group id is broadcast as "RemovePrivateGroup"
                                    // before the alert, and the page is popped once the alert is
                                    // closed. On failure the page stays open so the user can try
                                    // again.
                                    MessagingCenter.Send<string>(GroupId.ToString(), "RemovePrivateGroup");
                                    await DisplayAlert("Sorry to see you go", "You and your friends have been removed from this group and your interests to this event have been deleted", "Continue");
                                    await Navigation.PopAsync();
                                }
                                else
                                {
                                    await DisplayAlert("Oops!", "Something went wrong, please try again", "Go back");
                                }
                            }
                            else if (ActionSheetOption == "No, leave my friends in the group")
                            {
                                if(await APIService.RemovePrivateGroupInt(user_Id, GroupId, "False"))
                                {
                                    MessagingCenter.Send<string>(GroupId.ToString(), "RemovePrivateGroup");
                                    await DisplayAlert("Sorry to see you go", "You have been removed from this group and your interest to this event has been deleted", "Continue");
                                    await Navigation.PopAsync();
                                }
                                else
                                {
                                    await DisplayAlert("Oops!", "Something went wrong, please try again", "Go back");
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                        
                    }
                    else
                    {
                        if(await APIService.RemovePrivateGroupInt(user_Id, GroupId, "False"))
                        {
                            MessagingCenter.Send<string>(GroupId.ToString(), "RemovePrivateGroup");
                            await DisplayAlert("Sorry to see you go", "You have been removed from this group and your interest to this event has been deleted", "Continue");
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            await DisplayAlert("Oops!", "Something went wrong, please try again", "Go back");
                        }

                    }

                    break;
            }
        }

        async void DeleteGroupClicked(object sender, System.EventArgs e)
        {
            string action = await DisplayActionSheet("Are you sure you want to delete this group?", "Cancel", null, "Confirm");

            switch (action)
            {
                case "Confirm":
                    
    
                    // The user id is read from Preferences again here, not from the userId field.
                    if(await APIService.DeletePrivateGroup(Guid.Parse(Preferences.Get("user_id", string.Empty)), GroupId))
                    {
                        // Success broadcasts the group id as "DeletePrivateGroup" and shows an
                        // alert. Unlike the leave path, this handler doesn't navigate away.
                        MessagingCenter.Send<string>(GroupId.ToString(), "DeletePrivateGroup");
                        await DisplayAlert("Sorry to see you go", "The group has been successfully deleted!", "Continue");
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong, please try again", "Go back");
                    }

                    break;
            }
        }
    }
}

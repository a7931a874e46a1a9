/*
 * Code-behind for a page that shows the other members of a public group for an event. From it the
 * current user can open members' profiles, vote to close the group, leave it, or ask for more
 * members to be matched in. The caller sets the group, event, size, status and day values, and
 * OnAppearing copies them into one GroupDetailViewModel, loads group and event details once, and
 * binds the member list without the current user. The tap, close, leave and match handlers call
 * APIService and then adjust that view model and the button stacks, several of them broadcasting
 * MessagingCenter messages. Matching is wrapped in a per-event hold set through APIService before
 * an attempt and removed after it.
 */
using FFImageLoading.Forms;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Pages;
using FenleRen.Models;
using Xamarin.CommunityToolkit.Extensions;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PublicGroupMembersView : ContentPage
    {
        public PublicGroupMembers guest;
        public String guestliststr;
        public Guid _groupId;
        /// <summary>
        /// Current user's id, read from the user_id preference, or Guid.Empty when that is missing
        /// or unparseable. It hides the user from the shown list and identifies them in the vote
        /// and leave calls.
        /// </summary>
        public Guid userId;
        /// <summary>
        /// One view model per page instance, created in the constructor. Members loaded on a first
        /// appearance are still there when the page reappears after a profile page is popped, and
        /// OnAppearing relies on that to skip reloading.
        /// </summary>
        public GroupDetailViewModel groupDetailVM;

        /// <summary>
        /// Both the property and its backing field are public, so callers may set either. The value
        /// reaches the view model only when OnAppearing copies it, and MatchClicked reads the field
        /// directly.
        /// </summary>
        public Guid EventId
        {
            get { return eventId; }
            set { eventId = value; }
        }

        public Guid eventId;

        public string EventDay
        {
            get { return eventDay; }
            set { eventDay = value; }
        }

        public string eventDay;

        public Guid GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        public Guid groupId;

        /// <summary>
        /// Handlers later update groupDetailVM.GroupSize, not this field, and OnAppearing copies
        /// this field over the view model's size each time the page appears.
        /// </summary>
        public int GroupSize
        {
            get { return groupSize; }
            set { groupSize = value; }
        }

        public int groupSize;

        /// <summary>
        /// Compared against "Complete" and "Extended Complete" to decide whether the match and
        /// close controls show. CloseGroupClicked rewrites it when the final vote closes the group.
        /// </summary>
        public string GroupStatus
        {
            get { return groupStatus; }
            set { groupStatus = value; }
        }

        public string groupStatus;

        private List<PublicGroupMembers> _selectedUser;

        /// <summary>
        /// Assigns only when a different list reference is given. No change notification is raised,
        /// so bindings are not told of a new list.
        /// </summary>
        public List<PublicGroupMembers> SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                if (_selectedUser != value)
                {
                    _selectedUser = value;
                }
            }
        }

        public List<Guid> flagId = new List<Guid>();
        public List<PublicGroupMembers> guestlist = new List<PublicGroupMembers>();
        public List<string> listcolors = new List<string>() { "#ffa72f", "#2f87ff", "#ff2f87", "#a72fff", "#2fefff", "#ff3f2f", "#ffa4ad", "#ffc9a4", "#a4adff", "#00b065" };
        public List<PublicGroupMembers> GroupMembers = new List<PublicGroupMembers>();
        public List<PublicGroupMembers> FlagUsersList = new List<PublicGroupMembers>();

        public PublicGroupMembersView()
        {
            InitializeComponent();
            // On tablet, desktop and TV idioms the member list is centred with 100-unit side
            // margins and 50-unit top and bottom margins. The `|` on bools evaluates all three
            // comparisons and gives the same result as `||`.
            if (Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.TV)
            {
                CvMembers.HorizontalOptions = LayoutOptions.Center;
                CvMembers.Margin = new Thickness(100,50,100,50);
            }
            SelectedUser = new List<PublicGroupMembers>();
            guest = new PublicGroupMembers();
            // Preferences.Get returns the empty default when no user_id is stored, and Guid.Parse
            // throws on that or on any malformed value. The catch falls back to Guid.Empty so page
            // construction still completes.
            try { userId = Guid.Parse(Preferences.Get("user_id", string.Empty)); }
            catch { userId = Guid.Empty; }
            groupDetailVM = new GroupDetailViewModel();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection lets the same member be tapped again after returning from
            // their profile, because SelectionChanged fires only when the selection actually
            // changes.
            CvMembers.SelectedItem = null;
            // The spinner shows and the match controls stay hidden until the member list is bound
            // below.
            ActivIndic.IsEnabled = true;
            ActivIndic.IsVisible = true;
            ActivIndic.IsRunning = true;
            StackMatch.IsEnabled = false;
            StackMatch.IsVisible = false;
            // The caller-supplied values are pushed into the view model on every appearance,
            // before the loaded checks and any load.
            groupDetailVM.GroupId = groupId;
            groupDetailVM.GroupSize = groupSize;
            groupDetailVM.GroupStatus = groupStatus;
            groupDetailVM.EventId = eventId;
            groupDetailVM.EventDay = eventDay;
            // A closed group, plain or extended, cannot be matched into or voted closed, so both
            // stacks are hidden. The match stack is decided again below, but nothing in this class
            // shows the close stack again.
            if (groupStatus == "Extended Complete" | groupStatus == "Complete")
            {
                StackMatch.IsEnabled = false;
                StackMatch.IsVisible = false;
                StackCloseGroup.IsEnabled = false;
                StackCloseGroup.IsVisible = false;
            }
            // Loads only when neither the group nor the event is marked loaded, and the
            // non-short-circuit `&` evaluates both checks. If either is already loaded, the else
            // branch reuses the view model's current members without fetching.
            if (groupDetailVM.CheckPublicGroupLoaded() == false & groupDetailVM.CheckPublicEventLoaded()== false)
            {
                await groupDetailVM.LoadPublicGroupDetails();
                await groupDetailVM.LoadPublicEventDetails();
                // A stored ResponseCode of "Login again" after the loads pushes the login popup,
                // but the page still goes on to bind whatever was loaded.
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin());
                }
                // The view model becomes the binding context only on this loading path. On the
                // else path the page keeps whatever context it already had.
                this.BindingContext = groupDetailVM;
                // Where is deferred, so the collection view enumerates the view model's list
                // through the filter. The current user never appears among the shown members but
                // stays in PublicGroupMembers.
                CvMembers.ItemsSource = groupDetailVM.PublicGroupMembers.Where(u => u.memberId != userId);
                ActivIndic.IsEnabled = false;
                ActivIndic.IsVisible = false;
                ActivIndic.IsRunning = false;
                // Matching is offered for any status other than the two complete ones.
                if (groupStatus == "Extended Complete" | groupStatus == "Complete")
                {
                    StackMatch.IsEnabled = false;
                    StackMatch.IsVisible = false;
                }
                else
                {
                    StackMatch.IsEnabled = true;
                    StackMatch.IsVisible = true;
                }
            }
            else
            {
                // Already loaded members are rebound with the same filter that leaves out the
                // current user.
                CvMembers.ItemsSource = groupDetailVM.PublicGroupMembers.Where(u => u.memberId != userId);
                ActivIndic.IsEnabled = false;
                ActivIndic.IsVisible = false;
                ActivIndic.IsRunning = false;
                if (groupStatus == "Extended Complete" | groupStatus == "Complete")
                {
                    StackMatch.IsEnabled = false;
                    StackMatch.IsVisible = false;
                }
                else
                {
                    StackMatch.IsEnabled = true;
                    StackMatch.IsVisible = true;
                }
            }
            // Leaving is offered whatever the group status is.
            StackLeaveGroup.IsEnabled = true;
            StackLeaveGroup.IsVisible = true;
        }

        /// <summary>
        /// Empties SelectedUser and resets the collection view's SelectedItem to its default. The
        /// resulting selection change reaches GuestTapped with nothing selected, and GuestTapped
        /// returns early.
        /// </summary>
        public void ClearSelection()
        {
            SelectedUser.Clear();
            CvMembers.ClearValue(CollectionView.SelectedItemProperty);
        }
        /// <summary>
        /// After confirmation, records the user's vote through VoteClosePublicGroup and reacts to
        /// the result string. "Vote Recorded" and "Already Voted" only inform, "Group Closed" means
        /// this vote completed the closing, and any other result is reported as an error. Declining
        /// the prompt makes no call.
        /// </summary>
        public async void CloseGroupClicked(object s, EventArgs e)
        {
            bool answer = await DisplayAlert("Close this group to new members?",
            "All members must vote to close this group",
            "Yes, vote", "No, go back");
            if (answer == true)
            {
                string result = await APIService.VoteClosePublicGroup(userId, GroupId);
                if (result == "Vote Recorded") { await DisplayAlert("Success!", "Your vote to close the group to new members has been recorded", "Go back"); }
                else if (result == "Already Voted") { await DisplayAlert("Oops!", "You have already voted to close the group to new members", "Go back"); }
                else if (result == "Group Closed")
                {
                    await DisplayAlert("Success!", "Your vote to close the group to new members has been recorded", "Go back");
                    await DisplayAlert("Success!", "All users have voted and the group is now closed to new members", "Go back");
                    // The closed status keeps its extended flavour: any status containing
                    // "Extended" becomes "Extended Complete", and any other becomes "Complete".
                    // Both the field and the view model are set, so the next OnAppearing, which
                    // copies the field, keeps the closed state.
                    if (groupStatus.Contains("Extended")) { groupStatus = "Extended Complete"; groupDetailVM.GroupStatus = "Extended Complete"; }
                    else { groupStatus = "Complete"; groupDetailVM.GroupStatus = "Complete"; }
                    // A closed group takes no more matching or votes, so both stacks are hidden at
                    // once without a reload.
                    StackMatch.IsEnabled = false;
                    StackMatch.IsVisible = false;
                    StackCloseGroup.IsEnabled = false; 
                    StackCloseGroup.IsVisible = false;
                }
                else { await DisplayAlert("Oops!", "Something went wrong", "Go back"); }
            }
        }
        
        /// <summary>
        /// Opens the profile of the tapped member, using the first item in CurrentSelection. An
        /// empty selection, such as after the selection is cleared, returns early.
        /// </summary>
        public async void GuestTapped(object s, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection == null) { return; }
            PublicGroupMembers item = e.CurrentSelection.Cast<PublicGroupMembers>().FirstOrDefault();
            if(item == null) { return; }
            Guid guestid = item.memberId;
            String guestpicsource = item.memberPic;
            // Snapshot of the members currently shown, without the current user. It is passed to
            // the profile page and is the base list that later removals are applied to.
            GroupMembers = CvMembers.ItemsSource.Cast<PublicGroupMembers>().ToList();
            // The shared friend-profile view model must load the member's profile and return true
            // before the profile page is pushed. On false nothing opens.
            var checkpopupguest = await App._friendprofileviewModel.LoadUserProfile(guestid);
            if(checkpopupguest == true)
            {
                GroupId = groupDetailVM.GroupId;
                ProfilePageUserGroup userprofile = new ProfilePageUserGroup(guestpicsource, guestid, GroupMembers, GroupId);
                // The handler is attached to this new profile page only, so handlers do not pile
                // up across taps. When that page closes, the members in its DeleteMembers are
                // removed from both the shown list and the view model's full list, and removal
                // relies on PublicGroupMembers equality.
                userprofile.Disappearing += (sender2, e2) =>
                {
                    if (userprofile.DeleteMembers.Count > 0)
                    {
                        GroupMembers = GroupMembers.Except(userprofile.DeleteMembers).ToList();
                        CvMembers.ItemsSource = GroupMembers.ToList();
                        groupDetailVM.PublicGroupMembers = groupDetailVM.PublicGroupMembers.Except(userprofile.DeleteMembers).ToList();
                        // The size is counted from the view model's list, which still includes the
                        // current user. For example, 5 members with 1 removed gives a size of 4,
                        // while the visible list shows 3.
                        groupDetailVM.GroupSize = groupDetailVM.PublicGroupMembers.Count;
                        // Tells subscribers that the event's group size changed, carrying the
                        // event id and the new size in a Public_Group.
                        MessagingCenter.Send<Public_Group>(new Public_Group() { public_event_id = groupDetailVM.eventId, group_size = groupDetailVM.GroupSize }, "EditGroupMembers");
                    }
                };
                await Navigation.PushAsync(userprofile);
            }
        }

        /// <summary>
        /// Lets the user leave the group, either keeping their interest in the event through
        /// RemoveGroupOnly or deleting it through RemoveGroupInt. The third argument, "True" or
        /// "False" as a string, says whether the user's friends leave too. Cancel or any other
        /// choice does nothing.
        /// </summary>
        private async void LeaveGroupClicked(object sender, System.EventArgs e)
        {
            string action = await DisplayActionSheet("Do you want to:", "Cancel", null, "Leave this group but keep my interest to this event active", "", "Leave this group and delete my interest to this event");
            if(action == "Leave this group but keep my interest to this event active")
            {
                // Looks up the current user in the view model's unfiltered member list, since the
                // shown list omits them. The friend question is asked only when that entry has a
                // non-empty memberFriendGroupId.
                if(groupDetailVM.PublicGroupMembers.Where(u => u.memberId == userId).FirstOrDefault().memberFriendGroupId != Guid.Empty)
                {
                    string friendaction = await DisplayActionSheet("Also remove your friends from this group?", "Cancel", null, "Yes, remove me and my friends from the group", "No, leave my friends in the group");
                    if(friendaction == ("Yes, remove me and my friends from the group"))
                    {
                        var response = await APIService.RemoveGroupOnly(userId, groupDetailVM.GroupId, "True");
                        if (response == true)
                        {
                            // On success other screens are told through "RemovePublicGroup" with
                            // the group id as a string, and then this page is popped. On failure
                            // the page stays open so the user can retry.
                            MessagingCenter.Send<string>(groupDetailVM.GroupId.ToString(), "RemovePublicGroup");
                            await DisplayAlert("Sorry to see you go!", "You and your friends have been removed from this group", "Continue");
                            await Navigation.PopAsync();
                        }
                        else { await DisplayAlert("Oops!", "Something went wrong, please try again", "Go back"); }
                    }
                    else if(friendaction == ("No, leave my friends in the group"))
                    {
                        var response = await APIService.RemoveGroupOnly(userId, groupDetailVM.GroupId, "False");
                        if (response == true)
                        {
                            MessagingCenter.Send<string>(groupDetailVM.GroupId.ToString(), "RemovePublicGroup");
                            await DisplayAlert("Sorry to see you go!", "You have been removed from this group", "Continue");
                            await Navigation.PopAsync();
                        }
                        else { await DisplayAlert("Oops!", "Something went wrong, please try again", "Go back"); }
                    }
                }
                else
                {
                    // Without a friend group there is no one else to remove, so the friends flag
                    // is "False".
                    var response = await APIService.RemoveGroupOnly(userId, groupDetailVM.GroupId, "False");
                    if (response == true)
                    {
                        MessagingCenter.Send<string>(groupDetailVM.GroupId.ToString(), "RemovePublicGroup");
                        await DisplayAlert("Sorry to see you go!", "You have been removed from this group", "Continue");
                        await Navigation.PopAsync();
                    }
                    else { await DisplayAlert("Oops!", "Something went wrong, please try again", "Go back"); }
                }
            }
            else if(action == ("Leave this group and delete my interest to this event"))
            {
                // Same friend check as the keep-interest branch, paired here with RemoveGroupInt,
                // which also drops the event interest.
                if (groupDetailVM.PublicGroupMembers.Where(u => u.memberId == userId).FirstOrDefault().memberFriendGroupId != Guid.Empty)
                {
                    string friendaction = await DisplayActionSheet("Also remove your friends from this group?", "Cancel", null, "Yes, remove me and my friends from the group", "No, leave my friends in the group");
                    if (friendaction == ("Yes, remove me and my friends from the group"))
                    {
                        var response = await APIService.RemoveGroupInt(userId, groupDetailVM.GroupId, "True");
                        if (response == true)
                        {
                            MessagingCenter.Send<string>(groupDetailVM.GroupId.ToString(), "RemovePublicGroup");
                            await DisplayAlert("Sorry to see you go", "You and your friends have been removed from this group and your interests to this event have been deleted", "Continue");
                            await Navigation.PopAsync();
                        }
                        else { await DisplayAlert("Oops!", "Something went wrong, please try again", "Go back"); }
                    }
                    else if (friendaction == ("No, leave my friends in the group"))
                    {
                        var response = await APIService.RemoveGroupInt(userId, groupDetailVM.GroupId, "False");
                        if (response == true)
                        {
                            MessagingCenter.Send<string>(groupDetailVM.GroupId.ToString(), "RemovePublicGroup");
                            await DisplayAlert("Sorry to see you go", "You have been removed from this group and your interest to this event has been deleted", "Continue");
                            await Navigation.PopAsync();
                        }
                        else { await DisplayAlert("Oops!", "Something went wrong, please try again", "Go back"); }
                    }
                }
                else
                {
                    // No friend group, so only the user leaves and their event interest is
                    // deleted.
                    var response = await APIService.RemoveGroupInt(userId, groupDetailVM.GroupId, "False");
                    if (response == true)
                    {
                        MessagingCenter.Send<string>(groupDetailVM.GroupId.ToString(), "RemovePublicGroup");
                        await DisplayAlert("Sorry to see you go", "You have been removed from this group and your interest to this event has been deleted", "Continue");
                        await Navigation.PopAsync();
                    }
                    else { await DisplayAlert("Oops!", "Something went wrong, please try again", "Go back"); }
                }
            }

        }

        /// <summary>
        /// Asks for more members to be matched into this event's group, with the page content
        /// disabled while it runs. Order: reject past events, stop if a hold already exists, set
        /// the hold, animate, call PublicMatching, show the outcome, restore the controls, then
        /// remove the hold.
        /// </summary>
        private async void MatchClicked(object sender, System.EventArgs e)
        {
            this.Content.IsEnabled = false;
            CultureInfo provider = new CultureInfo("en-US");
            // Formatting now and parsing it back with the same en-US pattern drops fractions of a
            // second, so the comparison runs at whole seconds. EventDay must match "MM/dd/yyyy
            // hh:mm:ss tt" exactly, with AM or PM, or ParseExact throws.
            var timestamp = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt", provider);
            // An event day equal to or later than the current time proceeds to matching, and an
            // earlier one goes to the past-event branch.
            if (DateTime.ParseExact(groupDetailVM.EventDay, "MM/dd/yyyy hh:mm:ss tt", provider) >= DateTime.ParseExact(timestamp, "MM/dd/yyyy hh:mm:ss tt", provider))
            {
                //already matching
                if (await APIService.CheckPublicMatchingHold(eventId) == true)
                {
                    // The hold found here was not set by this run, so it is left in place and the
                    // method returns before the final removal.
                    this.Content.IsEnabled = true;
                    await DisplayAlert("Oops!", "This event is already in matching. Please wait a few minutes", "Go back");
                    // Filling the bar to 1, hiding it, showing the match button again and setting
                    // the "Keep Matching!" title is the reset that each exit path below repeats.
                    await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                    ProgressBarMatching.IsEnabled = false;
                    ProgressBarMatching.IsVisible = false;
                    ProgressBarTitle.IsEnabled = true;
                    ProgressBarTitle.IsVisible = true;
                    MatchBtn.IsEnabled = true;
                    MatchBtn.IsVisible = true;
                    MatchActivIndic.IsVisible = false;
                    MatchActivIndic.IsRunning = false;
                    ProgressBarTitle.Text = "Keep Matching!";
                    return;
                }
                else
                {
                    // The hold is set before any matching starts. If setting it fails, the page
                    // resets and returns without calling the removal.
                    var check = await APIService.SetPublicMatchingHold(eventId);
                    if(check == false)
                    {
                        this.Content.IsEnabled = true;
                        await DisplayAlert("Oops!", "Something went wrong", "Go back");
                        await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                        ProgressBarMatching.IsEnabled = false;
                        ProgressBarMatching.IsVisible = false;
                        ProgressBarTitle.IsEnabled = true;
                        ProgressBarTitle.IsVisible = true;
                        MatchBtn.IsEnabled = true;
                        MatchBtn.IsVisible = true;
                        MatchActivIndic.IsVisible = false;
                        MatchActivIndic.IsRunning = false;
                        ProgressBarTitle.Text = "Keep Matching!";
                        return;
                    }
                    else
                    {
                        // A local userId, freshly parsed from the user_id preference, shadows the
                        // field for the rest of this branch, including the member filter after a
                        // match.
                        Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                        ProgressBarMatching.IsEnabled = true;
                        ProgressBarMatching.IsVisible = true;
                        ProgressBarTitle.IsEnabled = true;
                        ProgressBarTitle.IsVisible = true;
                        MatchBtn.IsEnabled = false;
                        MatchBtn.IsVisible = false;
                        MatchActivIndic.IsVisible = true;
                        MatchActivIndic.IsRunning = true;
                        // The bar steps to 0.25 and then 0.75, over 500 ms each, before the server
                        // call. It is a fixed animation, not a measure of real progress.
                        await ProgressBarMatching.ProgressTo(.25, 500, Easing.Linear);
                        ProgressBarTitle.Text = "Looking for a match";
                        await ProgressBarMatching.ProgressTo(.75, 500, Easing.Linear);
                        // The test-user flag is fetched first and passed into PublicMatching.
                        bool isTestUser = await APIService.CheckTestUser(userId.ToString());
                        var matchingres = await APIService.PublicMatching(userId, eventId, isTestUser);
                        // APIres decides the outcome: "no match", "matched" or "extended matched",
                        // with anything else handled as an error. Each of these outcomes resets
                        // the controls and removes the hold.
                        if (matchingres.APIres == "no match")
                        {
                            this.Content.IsEnabled = true;
                            await DisplayAlert("Oops!", "No new match found. We will send a notification if new group members are added", "Continue");
                            await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                            ProgressBarMatching.IsEnabled = false;
                            ProgressBarMatching.IsVisible = false;
                            ProgressBarTitle.IsEnabled = true;
                            ProgressBarTitle.IsVisible = true;
                            MatchBtn.IsEnabled = true;
                            MatchBtn.IsVisible = true;
                            MatchActivIndic.IsVisible = false;
                            MatchActivIndic.IsRunning = false;
                            ProgressBarTitle.Text = "Keep Matching!";
                            await APIService.RemovePublicMatchingHold(eventId);
                        }
                        else if (matchingres.APIres == "matched" | matchingres.APIres == "extended matched")
                        {
                            this.Content.IsEnabled = true;
                            if (matchingres.ToString() == "matched")
                            {
                                await DisplayAlert("Yay!", "New group members have been added!", "Continue");
                            }
                            if (matchingres.ToString() == "extended matched")
                            {
                                await DisplayAlert("Yay!", "New group members that loosely fit your preferences have been added!", "Continue");
                            }

                            await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                            ProgressBarMatching.IsEnabled = false;
                            ProgressBarMatching.IsVisible = false;
                            ProgressBarTitle.IsEnabled = true;
                            ProgressBarTitle.IsVisible = true;
                            MatchBtn.IsEnabled = true;
                            MatchBtn.IsVisible = true;
                            MatchActivIndic.IsVisible = false;
                            MatchActivIndic.IsRunning = false;
                            ProgressBarTitle.Text = "Keep Matching!";
                            await APIService.RemovePublicMatchingHold(eventId);

                            // The first member of the returned group supplies the new group id and
                            // status, and the member count gives the size, so the result must hold
                            // at least one member.
                            RootObjectPublicGroupMembers newgroup = matchingres.Group;
                            groupDetailVM.GroupId = newgroup.groupmembers.First().GroupId;
                            // Two broadcasts follow. "GroupUpdated" carries the group id, and
                            // "PublicGroupUpdatedGroupsVM" carries the group id, event id and
                            // count joined by underscores, so a group of 4 yields
                            // "<groupId>_<eventId>_4".
                            MessagingCenter.Send<string>(newgroup.groupmembers.First().GroupId.ToString(), "GroupUpdated");
                            MessagingCenter.Send<string>(newgroup.groupmembers.First().GroupId.ToString() + '_' + EventId.ToString() + '_' + newgroup.groupmembers.Count().ToString(), "PublicGroupUpdatedGroupsVM");
                            groupDetailVM.GroupSize = newgroup.groupmembers.Count();
                            groupDetailVM.GroupStatus = newgroup.groupmembers.First().GroupStatus;
                            groupDetailVM.OnAppearing();
                            // The shown members come from reloading the view model's group details
                            // for the new id, not from the match result itself.
                            await groupDetailVM.LoadPublicGroupDetails();
                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                            {
                                await Navigation.PushPopupAsync(new PopUpPageLogin());
                            }
                            this.BindingContext = groupDetailVM;
                            // Clearing ItemsSource before reassigning makes the collection view
                            // drop its old items before it binds the refreshed, self-excluding
                            // list.
                            CvMembers.ItemsSource = null;
                            CvMembers.ItemsSource = groupDetailVM.PublicGroupMembers.Where(u => u.memberId != userId);
                            // If the match filled the group to a complete status, matching is no
                            // longer offered.
                            if (groupDetailVM.GroupStatus == "Extended Complete" | groupDetailVM.GroupStatus == "Complete")
                            {
                                StackMatch.IsEnabled = false;
                                StackMatch.IsVisible = false;
                            }
                        }
                        else
                        {
                            this.Content.IsEnabled = true;
                            await DisplayAlert("Oops!", "Something went wrong! Please try again later", "Go back");
                            await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                            ProgressBarMatching.IsEnabled = false;
                            ProgressBarMatching.IsVisible = false;
                            ProgressBarTitle.IsEnabled = true;
                            ProgressBarTitle.IsVisible = true;
                            MatchBtn.IsEnabled = true;
                            MatchBtn.IsVisible = true;
                            MatchActivIndic.IsVisible = false;
                            MatchActivIndic.IsRunning = false;
                            ProgressBarTitle.Text = "Keep Matching!";
                            await APIService.RemovePublicMatchingHold(eventId);
                        }
                    }
                }
                // Reached after the no-match, matched and error outcomes. It re-enables the
                // content and calls the hold removal again, so removal runs twice on those paths.
                this.Content.IsEnabled = true;
                await APIService.RemovePublicMatchingHold(eventId);
            }
            else //Event time already passed for user
            {
                // A past event ends here without checking, setting or removing any hold.
                this.Content.IsEnabled = true;
                await DisplayAlert("Oops!", "This event has already passed", "Go back");
            }
        }
    }
}

/*
 * A Xamarin.Forms page lists the people interested in a private event and lets the host either
 * open one person's profile or remove the interest of several people at once. The page starts in
 * single-selection mode, where a tap loads the profile and navigates to it. DeleteGuestsClicked
 * switches the list to multiple selection and swaps the SelectionChanged handler.
 * ConfirmDeleteGuestsClicked then turns the selection into a removal list, asks for confirmation
 * through chained action sheets, and calls APIService for each interest. Every confirm path ends
 * in postdelete, and CancelDeleteGuests does the same reset without deleting; both clear the
 * shared delete lists and restore single-selection mode.
 */
namespace FenleRen.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FenleRen.Models;
    using FenleRen.Services;
    using FFImageLoading.Forms;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PrivateEventInterestedUsers : ContentPage {
        /// <summary>
        /// Set to an empty InterestedPeopleClass in the constructor and not read anywhere on this
        /// page.
        /// </summary>
        public InterestedPeopleClass guest;
        private List<InterestedPeopleClass> _selectedUser;
        public string guestliststr;
        public ImageSource EventPicSource;
        /// <summary>
        /// The setter assigns only when a different reference is given and raises no change
        /// notification. ClearSelection, CancelDeleteGuests and postdelete empty this list in place
        /// rather than replacing it.
        /// </summary>
        public List<InterestedPeopleClass> SelectedUser {
            get {
                return _selectedUser;
            }
            set {
                if ((_selectedUser != value)) {
                    _selectedUser = value;
                }
            }
        }
        /// <summary>
        /// Both recognizers get their Tapped handlers in the constructor, so a view using them
        /// enters delete mode or confirms the deletion.
        /// </summary>
        public TapGestureRecognizer tapGestureRecognizerDelete = new TapGestureRecognizer();
        public TapGestureRecognizer tapGestureRecognizerConfirm = new TapGestureRecognizer();
        public List<Guid> deleteid = new List<Guid>();
        public List<InterestedPeopleClass> guestlist = new List<InterestedPeopleClass>();
        public List<InterestedPeopleClass> clearselection = new List<InterestedPeopleClass>();
        public VisualStateGroup newselected = new VisualStateGroup();
        public List<string> listcolors = new List<string>()
        {
                    "#ffa72f", // Orange
                    "#2f87ff", // Blue
                    "#ff2f87", // Pink
                    "#a72fff", // Purple
                    "#2fefff", // Cyan
                    "#ff3f2f", // Red
                    "#ffa4ad", // Pink2
                    "#ffc9a4", // Orange2
                    "#a4adff", // Blue2
                    "#00b065" // Green
                };
        public string EventName = string.Empty;

        /// <summary>
        /// The received list becomes the page's guestlist without being copied, so the in-place
        /// sort below also reorders the caller's list.
        /// </summary>
        public PrivateEventInterestedUsers(List<InterestedPeopleClass> guestlistreceived, ImageSource EventPicSourceReceived, string EventNameReceived) {
            InitializeComponent();

            BindingContext = this;

            // On larger idioms (tablet, desktop or TV), the list is centered with 100-unit side
            // margins and 50-unit top and bottom margins instead of filling the width.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV) {
                CvInterestedUsers.HorizontalOptions = LayoutOptions.Center;
                CvInterestedUsers.Margin = new Thickness(100, 50, 100, 50);
            }

            guestlist = guestlistreceived;
            EventPicSource = EventPicSourceReceived;
            EventPic.Source = EventPicSource;
            EventName = EventNameReceived;
            PrivateEventTitle.Text = EventName;

            // Sorting by group_id puts members of the same friend group next to each other.
            // List.Sort is not stable, so the order within one group_id is not guaranteed.
            guestlist.Sort((p, q) => { return p.group_id.CompareTo(q.group_id); });


            // Only the selection property that matches the current mode is cleared, so that no
            // stale selection shows when the list first binds.
            if (CvInterestedUsers.SelectionMode == SelectionMode.Single) {
                CvInterestedUsers.SelectedItem = null;
            } else if (CvInterestedUsers.SelectionMode == SelectionMode.Multiple) {
                CvInterestedUsers.SelectedItems = null;
            }

            // ItemsSource is a plain List, which raises no change events. Later code therefore
            // reassigns ItemsSource after every change so the view rebuilds.
            CvInterestedUsers.ItemsSource = guestlist;

            // The delete lists are reallocated here even though their field initializers already
            // created them, so every instance starts with empty lists.
            SelectedUser = new List<InterestedPeopleClass>();
            deleteusers = new List<InterestedPeopleClass>();
            deleteusersfriends = new List<InterestedPeopleClass>();
            deleteusersgroup = new List<InterestedPeopleClass>();

            guest = new InterestedPeopleClass();
            tapGestureRecognizerDelete.Tapped += DeleteGuestsClicked;
            tapGestureRecognizerConfirm.Tapped += ConfirmDeleteGuestsClicked;
        }

        /// <summary>
        /// Each time the page reappears, for example after returning from a profile, the previous
        /// selection is cleared. Without this, the same row would stay highlighted and tapping it
        /// again would not raise a new selection change.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();

            if (CvInterestedUsers.SelectionMode == SelectionMode.Single) {
                CvInterestedUsers.SelectedItem = null;
            } else if (CvInterestedUsers.SelectionMode == SelectionMode.Multiple) {
                CvInterestedUsers.SelectedItems = null;
            }
        }

        /// <summary>
        /// ClearValue resets SelectedItem to the property's default value rather than to an
        /// explicit null, and SelectedUser is emptied in place.
        /// </summary>
        public void ClearSelection() {
            if (SelectedUser != null) {
                SelectedUser.Clear();
            }

            CvInterestedUsers.ClearValue(SelectableItemsView.SelectedItemProperty);
        }

        /// <summary>
        /// This handler also runs when the selection is cleared, as in postdelete. It copes with
        /// that because FirstOrDefault yields null for an empty selection, so nothing happens.
        /// </summary>
        public async void GuestTapped(object s, SelectionChangedEventArgs e) {
            //Get the id of currently clicked user

            if (e.CurrentSelection == null) {
                return;
            }

            var currentguest = e.CurrentSelection.Cast<InterestedPeopleClass>().FirstOrDefault();

            if (currentguest != null) {
                Guid guestid = currentguest.person_id;
                string userpicURL = currentguest.person_pic;

                //Route and open details page
                var success = await App._friendprofileviewModel.LoadUserProfile(guestid);
                if (success) {
                    // The route query carries the picture URL and person id of the tapped guest,
                    // with Guid.Empty as the friendship id.
                    await Shell.Current.GoToAsync($"ProfilePageFriendTab?friendpic={userpicURL}&friendid={guestid}&friendshipid={Guid.Empty}");
                }
            }
        }

        /// <summary>
        /// Does the same reset as postdelete, but leaves deleteid and SelectedItem alone.
        /// SelectedItems is cleared while DeleteGuests is still attached and before the mode
        /// changes, so the multiple-selection state is emptied first.
        /// </summary>
        public void CancelDeleteGuests(object s, EventArgs e) {

            CvInterestedUsers.SelectedItems.Clear();
            CvInterestedUsers.SelectionChanged -= DeleteGuests;
            CvInterestedUsers.SelectionMode = SelectionMode.Single;
            CvInterestedUsers.SelectionChanged += GuestTapped;

            DeleteGuestsFrame.IsEnabled = true;
            DeleteGuestsFrame.IsVisible = true;

            ConfirmDeleteGuestsFrame.IsEnabled = false;
            ConfirmDeleteGuestsFrame.IsVisible = false;

            CancelDeleteText.IsEnabled = false;
            CancelDeleteText.IsVisible = false;

            if (SelectedUser != null) {
                SelectedUser.Clear();
            }

            if (deleteusers != null) {
                deleteusers.Clear();
            }

            if (deleteusersfriends != null) {
                deleteusersfriends.Clear();
            }

            if (deleteusersgroup != null) {
                deleteusersgroup.Clear();
            }
        }

        /// <summary>
        /// GuestTapped is detached before the mode change, so taps made while choosing users for
        /// deletion never open a profile. The delete button is hidden, and the confirm button and
        /// cancel text are shown.
        /// </summary>
        public void DeleteGuestsClicked(object s, EventArgs e) {
            CvInterestedUsers.SelectionChanged -= GuestTapped;
            CvInterestedUsers.SelectionMode = SelectionMode.Multiple;

            CvInterestedUsers.SelectionChanged += DeleteGuests;

            DeleteGuestsFrame.IsEnabled = false;
            DeleteGuestsFrame.IsVisible = false;

            ConfirmDeleteGuestsFrame.IsEnabled = true;
            ConfirmDeleteGuestsFrame.IsVisible = true;

            CancelDeleteText.IsEnabled = true;
            CancelDeleteText.IsVisible = true;
        }

        public void DeleteGuests(object s, SelectionChangedEventArgs e) {
        }
        /// <summary>
        /// deleteusers collects every selected item on confirm. deleteusersfriends holds the
        /// selected items that have a friend group_id, and deleteusersgroup holds those with an
        /// event_group_id. All three are emptied by postdelete and CancelDeleteGuests.
        /// </summary>
        public List<InterestedPeopleClass> deleteusersfriends = new List<InterestedPeopleClass>();
        public List<InterestedPeopleClass> deleteusersgroup = new List<InterestedPeopleClass>();
        public List<InterestedPeopleClass> deleteusers = new List<InterestedPeopleClass>();


        /// <summary>
        /// Each guard that fails falls through to an else that reassigns ItemsSource and calls
        /// postdelete, so every path leaves the page back in single-selection mode.
        /// </summary>
        public async void ConfirmDeleteGuestsClicked(object s, EventArgs e) {

            if (CvInterestedUsers.SelectedItems != null) {
                var selecteditems = CvInterestedUsers.SelectedItems.Cast<InterestedPeopleClass>();

                if (selecteditems != null) {
                    var selecteditemscount = selecteditems.Count();
                    if (selecteditemscount > 0) {
                        // Every selected item goes into deleteusers. The same item can also be
                        // placed in the friend list, the event-group list, or both.
                        foreach (var p in selecteditems) {
                            deleteusers.Add(p);

                            if (p.group_id != Guid.Empty) {
                                deleteusersfriends.Add(p);
                            }

                            if (p.event_group_id != Guid.Empty) {
                                deleteusersgroup.Add(p);
                            }
                        }

                        if (deleteusers.Distinct().Count() > 0) {
                            List<Guid> removingid = deleteusers.Distinct().Select(u => u.person_id).ToList();
                            var idlist = String.Join(",", removingid);
                            var message = "Are you sure you want to delete this user's interest to your event?";

                            // Only the wording changes with the count. For example, two distinct
                            // person ids produce the plural message.
                            if (removingid.Count() > 1) {
                                message = "Are you sure you want to delete these users' interest to your event?";
                            }

                            // DisplayActionSheet returns the text of the chosen button. Any result
                            // other than "Yes", such as "Cancel", falls to the else branch and
                            // only resets the page.
                            var userchoice = await DisplayActionSheet(message, "Cancel", null, "Yes");
                            if (userchoice == "Yes") {
                                List<InterestedPeopleClass> removelist;

                                // If any selected user has a friend group, removing that user also
                                // removes everyone else in guestlist who shares the group_id. The
                                // host must accept this with "Continue" first.
                                if (deleteusers.Where(u => u.group_id != Guid.Empty).ToList().Count > 0) {
                                    var userchoiceforfriend = await DisplayActionSheet("Friend groups of these users will also be removed", "Cancel", null, "Continue");
                                    if (userchoiceforfriend == "Continue") {
                                        if (deleteusers.Where(u => u.event_group_id != Guid.Empty).ToList().Count > 0) {
                                            // "No" is the destruction button and "Yes" is an extra
                                            // button. "No" keeps users who already have an
                                            // event_group_id, "Yes" removes them too, and "Cancel"
                                            // removes nobody.
                                            var userchoiceforfriendingroup = await DisplayActionSheet("Some of the selected users are already in your event group. Are you sure you want to remove them?", "Cancel", "No", "Yes");
                                            if (userchoiceforfriendingroup == "No") {

                                                // Only the groups of selected users who are outside
                                                // the event group are expanded. Guestlist members
                                                // sharing those group ids are added even if they
                                                // themselves have an event_group_id. Example:
                                                // selecting A (group G, no event group) and C (event
                                                // group set) yields A plus every guest with group_id
                                                // G, and C is kept.
                                                List<Guid> removefriendlist = deleteusers.Where(u => u.event_group_id == Guid.Empty && u.group_id != Guid.Empty).Select(u => u.group_id).ToList();

                                                removelist = deleteusers.Where(u => u.event_group_id == Guid.Empty)
                                                    .Concat(guestlist.Where(u => removefriendlist.Contains(u.group_id)).ToList()).Distinct().ToList(); //Remove those without event groups and those filtered set in event group singly

                                                if (removelist.Count > 0) {
                                                    foreach (var p in removelist.Distinct()) {
                                                        // The deletes are awaited one after another, and
                                                        // guestlist changes only after all of them finish.
                                                        // If a call throws, the remaining deletes, the list
                                                        // update and postdelete are all skipped.
                                                        await APIService.DeleteInterestPrivate(p.interest_id);
                                                    }

                                                    // Except returns a new list without the removed
                                                    // items, compared by their default equality, and
                                                    // also drops any duplicates in guestlist. The result
                                                    // is then rebound to the view.
                                                    guestlist = guestlist.Except(removelist).ToList();
                                                    CvInterestedUsers.ItemsSource = guestlist;

                                                    postdelete();
                                                } else {
                                                    CvInterestedUsers.ItemsSource = guestlist;
                                                    postdelete();
                                                }
                                            } else if (userchoiceforfriendingroup == "Yes") {
                                                // Here every selected user with a friend group pulls
                                                // in their whole group, whatever their event-group
                                                // status. Example: selecting A in group G removes A
                                                // and every other guest with group_id G.
                                                List<Guid> removefriendlist = deleteusers.Where(u => u.group_id != Guid.Empty).Select(u => u.group_id).ToList();
                                                removelist = deleteusers.Concat(guestlist.Where(u => removefriendlist.Contains(u.group_id)).ToList()).Distinct().ToList();

                                                foreach (var p in removelist.Distinct()) {
                                                    await APIService.DeleteInterestPrivate(p.interest_id);
                                                }

                                                guestlist = guestlist.Except(removelist).ToList();
                                                CvInterestedUsers.ItemsSource = guestlist;

                                                postdelete();
                                            } else {
                                                CvInterestedUsers.ItemsSource = guestlist;
                                                postdelete();
                                            }
                                        } else {
                                            // No selected user has an event_group_id, so the full
                                            // selection plus all guests sharing its friend groups
                                            // are removed without asking a third question.
                                            List<Guid> removefriendlist = deleteusers.Where(u => u.group_id != Guid.Empty).Select(u => u.group_id).ToList();

                                            removelist = deleteusers.Concat(guestlist.Where(u => removefriendlist.Contains(u.group_id)).ToList()).Distinct().ToList();

                                            foreach (var p in removelist.Distinct()) {
                                                await APIService.DeleteInterestPrivate(p.interest_id);
                                            }

                                            guestlist = guestlist.Except(removelist).ToList();
                                            CvInterestedUsers.ItemsSource = guestlist;

                                            postdelete();
                                        }
                                    } else {
                                        CvInterestedUsers.ItemsSource = guestlist;
                                        postdelete();
                                    }
                                } else {
                                    // None of the selected users has a friend group, so only the
                                    // selected users themselves can be removed. The only remaining
                                    // question is whether to include those already in the event
                                    // group.
                                    if (deleteusers.Where(u => u.event_group_id != Guid.Empty).ToList().Count > 0) {
                                        var userchoiceforfriendingroup = await DisplayActionSheet("Some of the selected users are already in your event group. Are you sure you want to remove them?", "Cancel", "No", "Yes");
                                        if (userchoiceforfriendingroup == "No") {
                                            // With "No", the selection is filtered to users
                                            // without an event_group_id. If all selected users are
                                            // in the event group, removelist is empty, nothing is
                                            // deleted, and the page just resets.
                                            removelist = deleteusers.Distinct().Where(u => u.event_group_id == Guid.Empty).ToList();
                                            if (removelist.Count > 0) {
                                                foreach (var p in removelist.Distinct()) {
                                                    await APIService.DeleteInterestPrivate(p.interest_id);
                                                }

                                                guestlist = guestlist.Except(removelist).ToList();
                                                CvInterestedUsers.ItemsSource = guestlist;
                                                postdelete();
                                            } else {
                                                CvInterestedUsers.ItemsSource = guestlist;
                                                postdelete();
                                            }
                                        } else if (userchoiceforfriendingroup == "Yes") {
                                            foreach (var p in deleteusers.Distinct()) {
                                                await APIService.DeleteInterestPrivate(p.interest_id);
                                            }

                                            // Except is applied to deleteusers directly, so
                                            // duplicates in the selection make no difference to
                                            // which guests are removed.
                                            guestlist = guestlist.Except(deleteusers).ToList();
                                            CvInterestedUsers.ItemsSource = guestlist;
                                            postdelete();
                                        } else {
                                            CvInterestedUsers.ItemsSource = guestlist;
                                            postdelete();
                                        }
                                    } else {
                                        // With no friend groups and no event-group members
                                        // selected, exactly the selected interests are deleted,
                                        // with no prompt beyond the first confirmation.
                                        foreach (var p in deleteusers.Distinct()) {
                                            await APIService.DeleteInterestPrivate(p.interest_id);
                                        }

                                        guestlist = guestlist.Except(deleteusers).ToList();
                                        CvInterestedUsers.ItemsSource = guestlist;
                                        postdelete();
                                    }
                                }
                            } else {
                                CvInterestedUsers.ItemsSource = guestlist;
                                postdelete();
                            }
                        } else {
                            CvInterestedUsers.ItemsSource = guestlist;
                            postdelete();
                        }
                    } else {
                        CvInterestedUsers.ItemsSource = guestlist;
                        postdelete();
                    }
                } else {
                    CvInterestedUsers.ItemsSource = guestlist;
                    postdelete();
                }
            } else {
                CvInterestedUsers.ItemsSource = guestlist;
                postdelete();
            }
        }

        /// <summary>
        /// Resets all delete state and restores the default interaction after any confirm outcome.
        /// The lists are emptied in place, so other references to them stay valid.
        /// </summary>
        public void postdelete() {
            if (deleteid != null) {
                deleteid.Clear();
            }

            if (deleteusers != null) {
                deleteusers.Clear();
            }

            if (deleteusersfriends != null) {
                deleteusersfriends.Clear();
            }

            if (deleteusersgroup != null) {
                deleteusersgroup.Clear();
            }

            // SelectedItems is cleared before the mode returns to Single, while DeleteGuests is
            // still attached, so clearing it cannot trigger a profile navigation.
            CvInterestedUsers.SelectedItems.Clear();
            CvInterestedUsers.SelectionChanged -= DeleteGuests;
            CvInterestedUsers.SelectionMode = SelectionMode.Single;

            // GuestTapped is reattached before SelectedItem is set to null. Any resulting
            // selection change reaches GuestTapped with an empty selection and does nothing.
            CvInterestedUsers.SelectionChanged += GuestTapped;
            CvInterestedUsers.SelectedItem = null;

            DeleteGuestsFrame.IsEnabled = true;
            DeleteGuestsFrame.IsVisible = true;

            ConfirmDeleteGuestsFrame.IsEnabled = false;
            ConfirmDeleteGuestsFrame.IsVisible = false;

            CancelDeleteText.IsEnabled = false;
            CancelDeleteText.IsVisible = false;

            if (SelectedUser != null) {
                SelectedUser.Clear();
            }
        }
    }
}

/*
 * Handles the match button on an interest detail page: it checks that the preference warnings are
 * clear, then runs a server-side matching sequence for the current user and event, showing its
 * progress through an activity indicator, a progress bar and the bar's title label. The calls go
 * in a fixed order: the already-matched check, the hold check, setting the event hold, recording
 * the attempt date, the test-user check, then the matching call itself. Each of the three matching
 * outcomes removes the event hold again. Failure paths reset the label to "Get Matched!", while a
 * match navigates to the group page.
 */
namespace FenleRen.Views {
    using System;
    using FenleRen.Services;
    using FenleRen.Models;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Essentials;
    using System.Linq;
    using ImageCircle.Forms.Plugin.Abstractions;
    
    
    public partial class InterestDetailPage : ContentPage {
        
        /// <summary>
        /// Event handler declared async void, so the button does not await it and the UI stays
        /// responsive while each awaited API call runs.
        /// </summary>
        private async void MatchClicked(object sender, EventArgs e)
        {
            // Disabling the whole content blocks repeat taps and preference edits while the
            // sequence runs; each exit path turns it back on before showing its alert.
            this.Content.IsEnabled = false;
            bool CheckIsmatched;
            bool CheckTestUser;
            //WarningAge.Text is empty if age selection is correct, if there is a warning it contains a string.
            if ((this.StackUpdateInterest.IsVisible == false && (WarningAge.Text.Length == 0 && WarningSize.Text.Length == 0)) || (WarningAge.Text == "" && WarningSize.Text == "") || (WarningAge.Text == string.Empty && WarningSize.Text == string.Empty))
            {
                // Reached only when both warning texts are empty: all three ORed alternatives
                // require that, so the visibility of StackUpdateInterest does not change the
                // outcome, and any non-empty warning goes to the else branch.
                ActivIndicMatching.IsVisible = true;
                ActivIndicMatching.IsRunning = true;
                // Guid.Parse throws a FormatException when the stored "user_id" preference is not
                // a well-formed Guid.
                Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                ProgressBarMatching.IsEnabled = true;
                ProgressBarMatching.IsVisible = true;
                ProgressBarTitle.IsEnabled = true;
                ProgressBarTitle.IsVisible = true;
                // ProgressTo animates linearly over 500 ms, so the bar steps 0.25, then 0.75, then
                // 1 as the stages pass.
                await ProgressBarMatching.ProgressTo(0.25, 500, Easing.Linear);
                ProgressBarTitle.Text = "Start matching";

                // The already-matched check runs before any hold is touched, so a matched user
                // never blocks the event for others.
                CheckIsmatched = await APIService.CheckIsMatchedPublicInterest(userId, eventId);
                if (CheckIsmatched == true)
                {
                    this.Content.IsEnabled = true;
                    await DisplayAlert("Oops!", "You have already been matched for this event", "Go back");
                    ActivIndicMatching.IsVisible = false;
                    ActivIndicMatching.IsRunning = false;
                    ProgressBarMatching.IsEnabled = false;
                    ProgressBarMatching.IsVisible = false;
                    ProgressBarTitle.Text = "Get Matched!";
                    ProgressBarTitle.IsEnabled = true;
                    ProgressBarTitle.IsVisible = true;
                    return;
                }
                // CheckIsmatched is a bool and the true case returned above, so this block always
                // runs at this point.
                if (CheckIsmatched == false)
                {
                    // When another run holds the event, this user leaves without setting or
                    // removing the hold, leaving the other run's hold in place.
                    bool holdEvent = await APIService.CheckPublicMatchingHold(eventId);
                    if (holdEvent == true)
                    {
                        this.Content.IsEnabled = true;
                        await DisplayAlert("Oops!", "This event is already in matching. Please wait a few minutes", "Go back");
                        ActivIndicMatching.IsVisible = false;
                        ActivIndicMatching.IsRunning = false;
                        ProgressBarMatching.IsEnabled = false;
                        ProgressBarMatching.IsVisible = false;
                        ProgressBarTitle.Text = "Get Matched!";
                        ProgressBarTitle.IsEnabled = true;
                        ProgressBarTitle.IsVisible = true;
                        return;
                    }
                    //Hold and release event for everyone
                    //Hold event before matching begins to make sure people are not matched when someone is already in a match for the same event
                    bool setMatchingHold = await APIService.SetPublicMatchingHold(eventId);
                    // A failed hold stops the run before any matching call, so there is nothing to
                    // release here.
                    if (setMatchingHold == false)
                    {
                        this.Content.IsEnabled = true;
                        await DisplayAlert("Oops!", "Something went wrong", "Go back");
                        ActivIndicMatching.IsVisible = false;
                        ActivIndicMatching.IsRunning = false;
                        ProgressBarMatching.IsEnabled = false;
                        ProgressBarMatching.IsVisible = false;
                        ProgressBarTitle.Text = "Get Matched!";
                        ProgressBarTitle.IsEnabled = true;
                        ProgressBarTitle.IsVisible = true;
                        return;
                    }
                    ProgressBarTitle.Text = "Looking for a match";
                    await ProgressBarMatching.ProgressTo(0.75, 500, Easing.Linear);

                    // Records the matching attempt against the interest id held by the view model,
                    // before the matching call.
                    await APIService.UpdateMatchingAttemptDatePublic(_interestsdetailviewModel.InterestId);

                    // The test-user flag is only passed on to PublicMatching and is not used
                    // anywhere else here.
                    CheckTestUser = await APIService.CheckTestUser(userId.ToString());

                    //Get Matching result
                    PublicMatchingAPIres matchingres = await APIService.PublicMatching(userId, eventId, CheckTestUser);
                    //Display result
                    //If no match
                    if (matchingres.APIres == "no match")
                    {
                        this.Content.IsEnabled = true;
                        await DisplayAlert("Oops!", "No match found yet. You will get a notification if you get matched", "Continue");
                        // The bar is completed only after the alert is dismissed; the hold is
                        // released last, after the UI has been reset.
                        await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                        ActivIndicMatching.IsVisible = false;
                        ActivIndicMatching.IsRunning = false;
                        ProgressBarMatching.IsEnabled = false;
                        ProgressBarMatching.IsVisible = false;
                        ProgressBarTitle.Text = "Get Matched!";
                        ProgressBarTitle.IsEnabled = true;
                        ProgressBarTitle.IsVisible = true;
                        await APIService.RemovePublicMatchingHold(eventId);
                        return;
                    }
                    //if matched with someone or extended matched too far away
                    if (matchingres.APIres == "matched" || matchingres.APIres == "extended matched")
                    {
                        // Only the exact lowercase strings "matched" and "extended matched" reach
                        // this branch; they differ only in the alert text shown.
                        this.Content.IsEnabled = true;
                        if (matchingres.APIres == "matched")
                        {
                            await DisplayAlert("Yay!", "You have been matched! Please follow our rules of behavior", "Continue");
                        }
                        if (matchingres.APIres == "extended matched")
                        {
                            await DisplayAlert("Yay!", "You have been matched to a group that loosely fits your preferences! Please follow our rule of behavior", "Continue");
                        }
                        await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                        ProgressBarMatching.IsEnabled = false;
                        ProgressBarMatching.IsVisible = false;
                        // On success the title is cleared and hidden instead of being reset,
                        // because this page is about to leave the navigation stack.
                        ProgressBarTitle.Text = string.Empty;
                        ProgressBarTitle.IsEnabled = false;
                        ProgressBarTitle.IsVisible = false;
                        ActivIndicMatching.IsVisible = false;
                        ActivIndicMatching.IsRunning = false;

                        //Release event for everyone
                        await APIService.RemovePublicMatchingHold(eventId);
                        //Move to group page
                        RootObjectPublicGroupMembers newgroup = matchingres.Group;
                        //Get the friend group ID for the current user
                        Guid friendgroupid = newgroup.groupmembers.Where(u => u.memberId == userId).FirstOrDefault().memberFriendGroupId;
                        //Remove the public interest, so it does not get removed when going back to the group
                        MessagingCenter.Send<string>(_interestsdetailviewModel.EventId.ToString(), "DeletePublicInt");
                        // Awaited so the user profile is reloaded before this page is removed and
                        // the route changes.
                        await App._userprofileviewModel.LoadUserProfile();
                        // Removing this page first means going back from the group page skips this
                        // detail page.
                        Navigation.RemovePage(this);
                        // Group id and status come from the first member, and the size is the
                        // member count, so three members give groupSize=3. The friend group id
                        // comes from the current user's own entry.
                        await Shell.Current.GoToAsync($"PublicGroupsDetailTab?groupId={newgroup.groupmembers.First().GroupId}&groupSize={newgroup.groupmembers.Count()}&groupStatus={newgroup.groupmembers.First().GroupStatus}&eventId={eventId}&eventDay={_interestsdetailviewModel.DayTime}&friendgroupId={friendgroupid}");
                    }
                    else
                    {
                        // Any APIres other than the three known strings lands here; like the other
                        // outcomes, it releases the event hold.
                        this.Content.IsEnabled = true;
                        await DisplayAlert("Oops!", "Something went wrong! Please try again later", "Go back");
                        await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                        ProgressBarMatching.IsEnabled = false;
                        ProgressBarMatching.IsVisible = false;
                        ProgressBarTitle.Text = "Get Matched!";
                        ProgressBarTitle.IsEnabled = true;
                        ProgressBarTitle.IsVisible = true;
                        ActivIndicMatching.IsVisible = false;
                        ActivIndicMatching.IsRunning = false;
                        await APIService.RemovePublicMatchingHold(eventId);
                        return;
                    }
                }
            }
            else
            {
                // With a warning still showing, no API call is made and no hold is set.
                this.Content.IsEnabled = true;
                await DisplayAlert("Oops!", "Please finish updating your preferences first", "Go back");
                return;
            }

            // Reached only after the matched branch, because every other path returns before this
            // line.
            this.Content.IsEnabled = true;

        }
    }
}

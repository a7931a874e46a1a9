/*
 * Posts the user's interest in a public event and, when credits allow, runs public matching for it
 * at once. The handler checks the cached credits and the form, then builds a group id list from
 * two friend dictionaries in Application.Properties plus the user's id. It takes the event id from
 * settings and calls APIService in order: post, notify friends, check credits, check and set a
 * matching hold, then match. Content.IsEnabled locks the page while requests run, and a progress
 * bar advances by stage. Results flow on through CrossSettings keys, MessagingCenter messages and
 * Shell navigation.
 */
using FenleRen.Models;
using FenleRen.Services;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class PopUpPagePublicPref : ContentPage
    {
        /// <summary>
        /// One tap runs the whole sequence. The page stays locked between steps and is unlocked
        /// briefly for each alert, and the final unlock at the end covers the paths that fall
        /// through.
        /// </summary>
        private async void PostPublicInterest(object sender, EventArgs e)
        {
            // new Guid() is Guid.Empty. It stays empty unless a stored event id parses, and in
            // that case the empty check further down aborts the post.
            Guid eventId = new Guid(); //Used to re-initialise eventID

            //Disable enterting interest while waiting for server response
            Content.IsEnabled = false;

            //Check that user has enough credits to post an interest
            float UserCredits = 0;
            // The threshold is the credit cost of one matching package; multiplying by 1 leaves
            // that value unchanged, so the user needs at least that many credits to continue.
            float NbCreditsNeededPackageOne = (float)(AppSettings.NbMatchCreditsPackageOne * 1);

            try
            {
                // A missing Credits preference yields an empty string, which float.Parse rejects
                // with an exception. The catch then sets 0 credits, so the check below fails and
                // the user is sent to buy credits. Parsing follows the current culture's number
                // format.
                UserCredits = float.Parse(Preferences.Get("Credits", string.Empty));
            }
            catch
            {
                UserCredits = 0;
            }

            // This only checks the cached balance; the server-side credit checks come after the
            // interest is posted.
            if (UserCredits < NbCreditsNeededPackageOne)
            {
                Content.IsEnabled = true;
                // The page is unlocked before the alert because this path returns without reaching
                // the final unlock.
                await DisplayAlert("Warning!", "You must first purchase some matching credits on your profile page to post an interest to this event", "Go back");
                return;
            }

            //Reset interest
            InterestStatus.Text = "";
            
            //Get user gender(s)
            string gender = CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty);
            
            //If they haven't specified any, select all gender types
            if (gender == string.Empty)
            {
                // With no stored gender selection, the field is filled with a JSON array of six
                // gender labels. The value sent to the API is therefore never empty, and the
                // gender clause of the form check always holds.
                gender = "[" + "\"" + "Non-binary" + "\"" + "," + "\"" + "Pangender" + "\"" + "," + "\"" + "Other" + "\"" + "," 
                            + "\"" + "Self-identified female" + "\"" + "," + "\"" + "Self-identified male" + "\"" + "," + "\"" + "Gender neutral" + "\"" + "]";
            }

            //Check form has been completed
            if (GroupSizeWarning.Text == "" & MinAgeWarning.Text == "" & MaxAgeWarning.Text == ""
                & int.TryParse(MinAgePicker.Text, out int agemin) & int.TryParse(MaxAgePicker.Text, out int agemax)
                & MaxSizePicker.SelectedIndex != -1 & MinSizePicker.SelectedIndex != -1
                & gender != string.Empty)
            {
                // Reached only when all three warning labels are empty, both age texts parse as
                // integers and both size pickers have a selection. The single & operators evaluate
                // every clause, so both TryParse calls always assign agemin and agemax. userId is
                // replaced by the stored id before use.
                var userId = new Guid();

                // Hide the post button and show the activity indicator, progress bar and title
                // while the requests run; the exit paths below undo these settings.
                btnCreatePublicInterest.IsVisible = false;
                btnCreatePublicInterest.IsEnabled = false;
                ActivIndicProgressBar.IsRunning = true;
                ActivIndicProgressBar.IsEnabled = true;
                ActivIndicProgressBar.IsVisible = true;
                ProgressBarMatching.IsEnabled = true;
                ProgressBarMatching.IsVisible = true;
                ProgressBarTitle.IsEnabled = true;
                ProgressBarTitle.IsVisible = true;
                ProgressBarTitle.Text = "Posting interest";

                // Progress stages: 0.25 while posting, 0.50 for the credit checks, 0.75 before the
                // matching checks, 0.85 while matching, and 1 when a branch finishes.
                await ProgressBarMatching.ProgressTo(0.25, 500, Easing.Linear);
                //Save interest to database

                //Non gender specific preferences
                int sizemax = int.Parse(MaxSizePicker.ItemsSource[MaxSizePicker.SelectedIndex].ToString());
                // Each size picker holds numeric item strings; the selected item's text is parsed,
                // and the form check above ensures SelectedIndex is not -1.
                int sizemin = int.Parse(MinSizePicker.ItemsSource[MinSizePicker.SelectedIndex].ToString());
                
                
                //Get id of friends to save as part of the interest
                // dictionaries with the ID and names of friends
                List<Guid> FriendIdListDict = new List<Guid>();
                // Both id lists start empty, so a missing Application property simply contributes
                // no friend ids.
                List<Guid> FriendListDict = new List<Guid>();

                // Friend ids are the keys of the dictionary stored under FriendDict; the
                // dictionary itself is kept in FriendDict1 for looking up a friend's name later.
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("FriendDict"))
                {
                    FriendDict1 = Xamarin.Forms.Application.Current.Properties["FriendDict"] as Dictionary<Guid, CollectionFriendsList>;
                    FriendIdListDict = FriendDict1.Keys.ToList();
                }

                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("FriendListDict"))
                {
                    // The dictionary under FriendListDict feeds FriendDict2 and its keys in the
                    // same way.
                    FriendDict2 = Xamarin.Forms.Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>;
                    FriendListDict = FriendDict2.Keys.ToList();
                }

                // Merge both id lists without repeats, e.g. [A, B] and [B, C] give [A, B, C].
                List<Guid> FriendsId3 = FriendIdListDict.Concat(FriendListDict).Distinct().ToList();

                // The user_id preference must hold a valid Guid string; Guid.Parse throws on an
                // empty or malformed value.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                // Adding the user makes the count friends plus one: with two friends the list
                // holds 3 ids.
                FriendsId3.Add(userId);

                // FriendsList is the comma-separated id list sent to the API, and it includes the
                // user's own id.
                var FriendsList = string.Join(",", FriendsId3.Distinct());
                // Concat throws if either FriendDict1 or FriendDict2 is null here. The combined
                // sequence is deferred and is enumerated only when a dropped friend's name is
                // looked up; Distinct compares whole key/value pairs.
                var FriendDictComplete = FriendDict1.Concat(FriendDict2).Distinct();

                //If parameter friends has been filled in, interest is transformed to friend group interest
                //additional parameters need to be added to API call
                string user_type = "user";
                // group_id stays Guid.Empty for a solo interest and gets a fresh random id when
                // friends join.
                Guid group_id = new Guid();

                // Public interests carry no prematch id and empty pending-invite fields; these
                // fixed values go unchanged to the interest call and to every friend notification.
                Guid prematched_id = new Guid();
                prematched_id = Guid.Empty;
                string pendinginvit_received = String.Empty;
                string pendinginvit_sent  = String.Empty;
                string pendinginvit_tempchat = String.Empty;

                // NbFriends stays 0 for a solo interest.
                int NbFriends = 0;

                // More than one id means the user has friends in the group. For example, 3 ids
                // give a new group_id, the type "friend group" and NbFriends 3, a count that
                // includes the user.
                if (FriendsId3.Count() - 1 > 0)
                {
                    group_id = Guid.NewGuid();
                    user_type = "friend group";
                    NbFriends = FriendsId3.Count();
                }

                // A solo interest sends a null friend list, and that null also skips the friends'
                // credit check later.
                if (FriendsId3.Count() - 1 == 0)
                {
                    FriendsList = null;
                }

                //Get eventID
                if (CrossSettings.Current.Contains("BrowseToEvent"))
                {
                    // BrowseToEvent takes priority over created_public_event_id. If it is present
                    // but does not parse as a Guid, the error is swallowed and eventId stays empty
                    // without the other key being tried.
                    if (CrossSettings.Current.GetValueOrDefault("BrowseToEvent", string.Empty) != null)
                    {
                        try
                        {
                            //Corresponds to public event Id
                            eventId = Guid.Parse(CrossSettings.Current.GetValueOrDefault("BrowseToEvent", string.Empty));
                        }
                        catch
                        { }
                    }
                }
                else if (CrossSettings.Current.Contains("created_public_event_id"))
                {
                    if (CrossSettings.Current.GetValueOrDefault("created_public_event_id", string.Empty) != null)
                    {
                        try
                        {
                            // Used only when BrowseToEvent is absent; a parse failure again leaves
                            // eventId empty.
                            eventId = Guid.Parse(CrossSettings.Current.GetValueOrDefault("created_public_event_id", string.Empty));
                        }
                        catch
                        { }
                    }
                }

                // With no usable event id, restore the UI, drop created_public_event_id and return
                // to the interests tab before anything is posted.
                if (eventId == Guid.Empty)
                {
                    Content.IsEnabled = true;
                    await DisplayAlert("Oops!", "Something went wrong! Please try again later", "Go back");
                    await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                    ProgressBarMatching.IsEnabled = false;
                    ProgressBarMatching.IsVisible = false;
                    btnCreatePublicInterest.IsVisible = true;
                    btnCreatePublicInterest.IsEnabled = true;
                    ProgressBarTitle.Text = string.Empty;
                    ProgressBarTitle.IsEnabled = false;
                    ProgressBarTitle.IsVisible = false;
                    ActivIndicProgressBar.IsRunning = false;
                    ActivIndicProgressBar.IsEnabled = false;
                    ActivIndicProgressBar.IsVisible = false;
                    if (CrossSettings.Current.Contains("created_public_event_id"))
                    {
                        CrossSettings.Current.Remove("created_public_event_id");
                    }
                    // Pop this page's stack to the root first, then switch to the InterestsTab
                    // route; the same pair ends every path that leaves the page.
                    await Navigation.PopToRootAsync();
                    await Shell.Current.GoToAsync($"InterestsTab");
                    return;
                }

                // Local time as month/day/year on a 12-hour clock with an AM/PM designator; the
                // '/' and ':' follow the current culture's separators. The same string goes with
                // every friend notification, so all of them share one timestamp.
                string InterestDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");

                // Post the interest; the same group, preference and timestamp values are then
                // repeated for each friend's notification.
                string res = await APIService.InterestPublic(userId, 
                                                             eventId,
                                                             NbFriends,
                                                             FriendsList,
                                                             group_id,
                                                             user_type,
                                                             gender,
                                                             agemin, 
                                                             agemax,
                                                             sizemin, 
                                                             sizemax,
                                                             InterestDate,
                                                             prematched_id,
                                                             pendinginvit_received,
                                                             pendinginvit_sent,
                                                             pendinginvit_tempchat,
                                                             true);

                // Any result other than the string "false" is taken as the new interest id and
                // saved under BrowseToInterest.
                if (res != "false")
                {
                    //Save interest id in settings on sucessful API validation
                    CrossSettings.Current.AddOrUpdateValue("BrowseToInterest", res);
                    // Defaults to true, so a solo interest skips the friends' check and passes on
                    // the user's credits alone.
                    bool EnoughFriendsCredits = true;//Used to check if friends have enough matching credits

                    //Send only if there are additional friends in the group
                    if (FriendsId3.Count() - 1 > 0)
                    {
                        //Drop any friends that have already registered for this event
                        List<String> drop_names = new List<String>();

                        //Send interest to all friends only if there are additional friends
                        foreach (var element in FriendsId3.Where(element => element != userId))
                        {
                            //Send interest to user with a notification asking the user
                            //to fill in his personal preferences and join public matching
                            await APIService.InterestPublicNotif(userId,
                                                                 element,
                                                                 eventId,
                                                                 NbFriends,
                                                                 FriendsList,
                                                                 group_id,
                                                                 user_type,
                                                                 gender,
                                                                 agemin,
                                                                 agemax,
                                                                 sizemin,
                                                                 sizemax,
                                                                 InterestDate,
                                                                 prematched_id,
                                                                 pendinginvit_received,
                                                                 pendinginvit_sent,
                                                                 pendinginvit_tempchat,
                                                                 true);

                            //Check if user has already signaled interest for this event
                            //Drop name if he has and notify friend
                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "You already signaled your interest for this event")
                            {
                                // The reply to each notification is read from the ResponseCode
                                // setting. Every id in this loop came from a key of FriendDict1 or
                                // FriendDict2, so the lookup finds the friend's name.
                                var droppedfriend = FriendDictComplete.Where(x => x.Key == element).FirstOrDefault().Value.Friendname;
                                // The name is only collected for the alert; the id stays in
                                // FriendsList and NbFriends, which the friends' credit check still
                                // uses.
                                drop_names.Add(droppedfriend);
                            }
                        }

                        if (drop_names.Count > 0)
                        {
                            // Content is unlocked only while the alert is shown and is locked
                            // again because the sequence continues afterwards.
                            Content.IsEnabled = true;
                            await DisplayAlert("The following friends are already registered for this event and were dropped:", string.Join(", ", drop_names), "Continue");
                            Content.IsEnabled = false;
                        }
                    } 
                    
                    Content.IsEnabled = true;
                    await DisplayAlert("Success!", "Interest posted!", "Continue");
                    Content.IsEnabled = false;

                    //Update interests page
                    if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Public")
                    {
                        // The sender string is the payload: the interests page is told to refresh
                        // its public list, and the event id goes to the public items listener.
                        // Neither message is sent when PublicPrivate is missing or holds another
                        // value.
                        MessagingCenter.Send<string>("UpdateInterestsPublic", "UpdateInterestsPage");
                        MessagingCenter.Send<string>(eventId.ToString(), "UpdateItemsPagePublic");
                    }
                    else if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Private")
                    {
                        // Private counterparts of the two messages above, chosen by the same
                        // PublicPrivate setting.
                        MessagingCenter.Send<string>("UpdateInterestsPrivate", "UpdateInterestsPage");
                        MessagingCenter.Send<string>(eventId.ToString(), "UpdateItemsPagePrivate");
                    }

                    //Clear friend and gender selection
                    CrossSettings.Current.Remove("FriendsName");
                    // Once posted, the stored friend and gender selection is cleared, so the next
                    // interest starts with no friends and falls back to all six gender labels.
                    CrossSettings.Current.Remove("FriendsPic");
                    CrossSettings.Current.Remove("FriendsList");
                    CrossSettings.Current.Remove("SelectedGender");

                    //Check if user and friends have enough credits to enter matching
                    ProgressBarTitle.Text = "Checking matching credits";
                    // Credit check stage: the server is asked about the user's balance and, for a
                    // group, the friends' balances.
                    await ProgressBarMatching.ProgressTo(0.50, 500, Easing.Linear);
                    // Server-side check of the user's credits, separate from the cached balance
                    // checked at the start.
                    bool EnoughUserCredits = await APIService.CheckEnoughCredits(userId);

                    // Runs only for a group, because FriendsList was set to null for a solo
                    // interest.
                    if (FriendsList != null) { EnoughFriendsCredits = await APIService.CheckEnoughFriendsCreditsPublic(userId, FriendsList); }
                    
                    // Each of the four credit outcomes is handled separately, and only both true
                    // starts matching. Each failing case resets the UI, shows its own warning and
                    // leaves for the interests tab; no call here withdraws the interest already
                    // posted.
                    if (EnoughUserCredits == false & EnoughFriendsCredits == false)
                    {
                        Content.IsEnabled = true;
                        ProgressBarTitle.Text = "";

                        //Reset progress bar
                        await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                        ProgressBarMatching.IsEnabled = false;
                        ProgressBarMatching.IsVisible = false;
                        btnCreatePublicInterest.IsVisible = true;
                        btnCreatePublicInterest.IsEnabled = true;
                        ProgressBarTitle.Text = string.Empty;
                        ProgressBarTitle.IsEnabled = false;
                        ProgressBarTitle.IsVisible = false;
                        ActivIndicProgressBar.IsRunning = false;
                        ActivIndicProgressBar.IsEnabled = false;
                        ActivIndicProgressBar.IsVisible = false;

                        await DisplayAlert("Warning!", "You and some of your friends don't have enough matching credits for all your interests. You can purchase additional credits on your profile page", "Return");

                        if (CrossSettings.Current.Contains("created_public_event_id"))
                        {
                            CrossSettings.Current.Remove("created_public_event_id");
                        }
                        await Navigation.PopToRootAsync();
                        await Shell.Current.GoToAsync($"InterestsTab");
                        return;
                    }
                    else if (EnoughUserCredits == false & EnoughFriendsCredits == true)
                    {
                        // The user is short of credits while the friends pass. A solo user who is
                        // short of credits also lands here, because the friends' flag stayed true.
                        Content.IsEnabled = true;
                        ProgressBarTitle.Text = "";

                        //Reset progress bar
                        await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                        ProgressBarMatching.IsEnabled = false;
                        ProgressBarMatching.IsVisible = false;
                        btnCreatePublicInterest.IsVisible = true;
                        btnCreatePublicInterest.IsEnabled = true;
                        ProgressBarTitle.Text = string.Empty;
                        ProgressBarTitle.IsEnabled = false;
                        ProgressBarTitle.IsVisible = false;
                        ActivIndicProgressBar.IsRunning = false;
                        ActivIndicProgressBar.IsEnabled = false;
                        ActivIndicProgressBar.IsVisible = false;

                        await DisplayAlert("Warning!", "You don't have enough matching credits for all your interests. You can purchase additional credits on your profile page", "Return");

                        if (CrossSettings.Current.Contains("created_public_event_id"))
                        {
                            CrossSettings.Current.Remove("created_public_event_id");
                        }
                        await Navigation.PopToRootAsync();
                        await Shell.Current.GoToAsync($"InterestsTab");
                        return;
                    }
                    else if (EnoughUserCredits == true & EnoughFriendsCredits == false)
                    {
                        // Only a group reaches this case, because a solo interest never sets the
                        // friends' flag to false.
                        Content.IsEnabled = true;
                        ProgressBarTitle.Text = "";

                        //Reset progress bar
                        await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                        ProgressBarMatching.IsEnabled = false;
                        ProgressBarMatching.IsVisible = false;
                        btnCreatePublicInterest.IsVisible = true;
                        btnCreatePublicInterest.IsEnabled = true;
                        ProgressBarTitle.Text = string.Empty;
                        ProgressBarTitle.IsEnabled = false;
                        ProgressBarTitle.IsVisible = false;
                        ActivIndicProgressBar.IsRunning = false;
                        ActivIndicProgressBar.IsEnabled = false;
                        ActivIndicProgressBar.IsVisible = false;

                        await DisplayAlert("Warning!", "Some of your friends don't have enough matching credits to participate in matching. They can purchase additional credits on their profile page", "Return");

                        if (CrossSettings.Current.Contains("created_public_event_id"))
                        {
                            CrossSettings.Current.Remove("created_public_event_id");
                        }
                        await Navigation.PopToRootAsync();
                        await Shell.Current.GoToAsync($"InterestsTab");
                        return;
                    }
                    else
                    {
                        //Start looking for matches
                        ProgressBarTitle.Text = "Start matching";
                        // Matching stage: first make sure the user isn't already matched and that
                        // no one else holds the event.
                        await ProgressBarMatching.ProgressTo(0.75, 500, Easing.Linear);
                        //Check that user isn't already matched for this event
                        bool CheckIfMatched = await APIService.CheckIsMatchedPublicInterest(userId, eventId);

                        // Already matched: only the post button is restored before leaving; no
                        // hold was taken, so none is released.
                        if (CheckIfMatched == true)
                        {
                            Content.IsEnabled = true;
                            await DisplayAlert("Oops!", "You have already been matched for this event", "Go back");
                            btnCreatePublicInterest.IsVisible = true;
                            btnCreatePublicInterest.IsEnabled = true;
                            if (CrossSettings.Current.Contains("created_public_event_id"))
                            {
                                CrossSettings.Current.Remove("created_public_event_id");
                            }
                            await Navigation.PopToRootAsync();
                            await Shell.Current.GoToAsync($"InterestsTab");
                            return;
                        }

                        // Reached only when the user is not matched, since the true case has
                        // already returned.
                        if (CheckIfMatched == false)
                        {
                            //Check if someone else is already in matching for this event
                            bool CheckMatchingHold = await APIService.CheckPublicMatchingHold(eventId);
                            // A hold set by another matching run blocks this one; that hold is not
                            // ours, so it is left in place.
                            if (CheckMatchingHold == true)
                            {
                                Content.IsEnabled = true;
                                await DisplayAlert("Oops!", "This event is already in matching. Please wait a few minutes", "Go back");
                                btnCreatePublicInterest.IsVisible = true;
                                btnCreatePublicInterest.IsEnabled = true;
                                if (CrossSettings.Current.Contains("created_public_event_id"))
                                {
                                    CrossSettings.Current.Remove("created_public_event_id");
                                }
                                await Navigation.PopToRootAsync();
                                await Shell.Current.GoToAsync($"InterestsTab");
                                return;
                            }

                            //Set a matching hold on event till user finished matching entirely
                            //to make sure only once user is matchning in an event at a time
                            //Will be removed once matching is done with API call RemovePublicMatchingHold
                            bool SetMatchingHold = await APIService.SetPublicMatchingHold(eventId);

                            // If the hold cannot be set, matching is not attempted and there is
                            // nothing to release.
                            if (SetMatchingHold == false)
                            {
                                Content.IsEnabled = true;
                                await DisplayAlert("Oops!", "Something went wrong", "Go back");
                                btnCreatePublicInterest.IsVisible = true;
                                btnCreatePublicInterest.IsEnabled = true;
                                if (CrossSettings.Current.Contains("created_public_event_id"))
                                {
                                    CrossSettings.Current.Remove("created_public_event_id");
                                }
                                await Navigation.PopToRootAsync();
                                await Shell.Current.GoToAsync($"InterestsTab");
                                return;
                            }

                            // ****** EXECUTE MATCHING ******
                            ProgressBarTitle.Text = "Looking for a match";
                            // Every branch after this point releases the hold, and it is released
                            // once more after the branches.
                            await ProgressBarMatching.ProgressTo(0.85, 500, Easing.Linear);

                            // The test-user flag is passed to matching unchanged.
                            bool testUser = await APIService.CheckTestUser(userId.ToString());

                            // APIres selects the outcome: "no match", "matched" or "extended
                            // matched", and any other value is handled as an error. Group carries
                            // the member list used for navigation after a match.
                            PublicMatchingAPIres matchingres = await APIService.PublicMatching(
                                                                                               userId, 
                                                                                               eventId,
                                                                                               testUser
                                                                                              );

                            if (matchingres.APIres == "no match")
                            {
                                //No match found
                                Content.IsEnabled = true;
                                await DisplayAlert("Oops!", "No match found yet. We will send a notification when you get matched", "Continue");
                                // Progress completes and the hold is released before leaving, so
                                // other users can enter matching for this event.
                                await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                                btnCreatePublicInterest.IsVisible = true;
                                btnCreatePublicInterest.IsEnabled = true;
                                ProgressBarMatching.IsEnabled = false;
                                ProgressBarMatching.IsVisible = false;
                                ProgressBarTitle.Text = string.Empty;
                                ProgressBarTitle.IsEnabled = false;
                                ProgressBarTitle.IsVisible = false;
                                ActivIndicProgressBar.IsRunning = false;
                                ActivIndicProgressBar.IsEnabled = false;
                                ActivIndicProgressBar.IsVisible = false;

                                //Remove matching hold for others to participate in matching
                                await APIService.RemovePublicMatchingHold(eventId);

                                //Back to interest tab
                                if (CrossSettings.Current.Contains("created_public_event_id"))
                                {
                                    CrossSettings.Current.Remove("created_public_event_id");
                                }
                                await Navigation.PopToRootAsync();
                                await Shell.Current.GoToAsync($"InterestsTab");
                            }
                            else if (matchingres.APIres == "matched" | matchingres.APIres == "extended matched")
                            {
                                Content.IsEnabled = true;
                                // Ask the profile listener to refresh the user's credits after a
                                // match.
                                MessagingCenter.Send<string>("UpdateCredits", "UpdateUserProfile");
                                // A plain match and an extended match differ only in the alert
                                // text.
                                if (matchingres.APIres == "matched")
                                {
                                    await DisplayAlert("Yay!", "You have been matched! Please follow our rules of behavior", "Continue");
                                }
                                if (matchingres.APIres == "extended matched")
                                {
                                    await DisplayAlert("Yay!", "You have been matched to a group that loosely fits your preferences! Please follow our rules of behavior", "Continue");
                                }
                                await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                                ProgressBarMatching.IsEnabled = false;
                                ProgressBarMatching.IsVisible = false;
                                btnCreatePublicInterest.IsVisible = true;
                                btnCreatePublicInterest.IsEnabled = true;
                                ProgressBarTitle.Text = string.Empty;
                                ProgressBarTitle.IsEnabled = false;
                                ProgressBarTitle.IsVisible = false;
                                ActivIndicProgressBar.IsRunning = false;
                                ActivIndicProgressBar.IsEnabled = false;
                                ActivIndicProgressBar.IsVisible = false;

                                //Remove matching hold for others to participate in matching
                                await APIService.RemovePublicMatchingHold(eventId);

                                //Move straight to new chat if matched
                                RootObjectPublicGroupMembers newgroup = matchingres.Group;
                                // The current user's member entry supplies the friend group id.
                                // The returned group must list the user, otherwise FirstOrDefault
                                // yields null and this line throws.
                                var friendgroupid = newgroup.groupmembers.Where(x => x.UserId == userId).FirstOrDefault().memberFriendGroupId;
                                // Empty string when no event day was stored.
                                var eventDay = CrossSettings.Current.GetValueOrDefault("BrowseToEventDay", string.Empty);

                                if (CrossSettings.Current.Contains("created_public_event_id"))
                                {
                                    CrossSettings.Current.Remove("created_public_event_id");
                                }
                                await Navigation.PopToRootAsync();
                                // Group id and status come from the first member and the group
                                // size from the member count, e.g. four members give groupSize=4.
                                await Shell.Current.GoToAsync($"PublicGroupsDetailTab?" +
                                    $"groupId={newgroup.groupmembers.First().GroupId}&" +
                                    $"groupSize={newgroup.groupmembers.Count()}&" +
                                    $"groupStatus={newgroup.groupmembers.First().GroupStatus}&" +
                                    $"eventId={eventId}&" +
                                    $"eventDay={eventDay}&" +
                                    $"friendgroupId={friendgroupid}");
                            }
                            else
                            {
                                // Any other APIres value is treated as a failure; the hold is
                                // still released before leaving.
                                Content.IsEnabled = true;
                                await DisplayAlert("Oops!", "Something went wrong! Please try again later", "Go back");
                                await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                                ProgressBarMatching.IsEnabled = false;
                                ProgressBarMatching.IsVisible = false;
                                btnCreatePublicInterest.IsVisible = true;
                                btnCreatePublicInterest.IsEnabled = true;
                                ProgressBarTitle.Text = string.Empty;
                                ProgressBarTitle.IsEnabled = false;
                                ProgressBarTitle.IsVisible = false;
                                ActivIndicProgressBar.IsRunning = false;
                                ActivIndicProgressBar.IsEnabled = false;
                                ActivIndicProgressBar.IsVisible = false;

                                //Remove matching hold for others to participate in matching
                                await APIService.RemovePublicMatchingHold(eventId);

                                //Back to interest tab
                                if (CrossSettings.Current.Contains("created_public_event_id"))
                                {
                                    CrossSettings.Current.Remove("created_public_event_id");
                                }
                                await Navigation.PopToRootAsync();
                                await Shell.Current.GoToAsync($"InterestsTab");
                            }

                            //Remove matching hold for others to participate in matching
                            await APIService.RemovePublicMatchingHold(eventId);
                        }
                    }
                }
                else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "You already signaled your interest for this event")
                {
                    // When posting failed, the ResponseCode setting tells a duplicate interest
                    // apart from other failures; in this case the user already has an interest in
                    // this event.
                    Content.IsEnabled = true;
                    btnCreatePublicInterest.IsVisible = true;
                    btnCreatePublicInterest.IsEnabled = true;
                    InterestStatus.Text = "You've already posted your interest to this event!";
                    await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                    ProgressBarMatching.IsEnabled = false;
                    ProgressBarMatching.IsVisible = false;
                    ProgressBarTitle.Text = string.Empty;
                    ProgressBarTitle.IsEnabled = false;
                    ProgressBarTitle.IsVisible = false;
                    ActivIndicProgressBar.IsRunning = false;
                    ActivIndicProgressBar.IsEnabled = false;
                    ActivIndicProgressBar.IsVisible = false;

                    if (CrossSettings.Current.Contains("created_public_event_id"))
                    {
                        CrossSettings.Current.Remove("created_public_event_id");
                    }
                    await Navigation.PopToRootAsync();
                    await Shell.Current.GoToAsync($"InterestsTab");

                    // These removals run after navigation has been awaited. Clearing ResponseCode
                    // keeps this duplicate message from being read by the next post or by a later
                    // friend-drop check.
                    CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.Remove("created_public_event_id");
                    CrossSettings.Current.Remove("BrowseToEvent");
                    //Clear friend and gender selection
                    CrossSettings.Current.Remove("FriendsName");
                    CrossSettings.Current.Remove("FriendsPic");
                    CrossSettings.Current.Remove("FriendsList");
                    CrossSettings.Current.Remove("SelectedGender");
                }
                else
                {
                    // Any other posting failure keeps the user on the page with settings untouched
                    // and the button back, so posting can be tried again.
                    Content.IsEnabled = true;
                    InterestStatus.Text = "Oops, something went wrong! Please try again";
                    btnCreatePublicInterest.IsVisible = true;
                    btnCreatePublicInterest.IsEnabled = true;
                    await ProgressBarMatching.ProgressTo(1, 500, Easing.Linear);
                    ProgressBarMatching.IsEnabled = false;
                    ProgressBarMatching.IsVisible = false;
                    ProgressBarTitle.Text = string.Empty;
                    ProgressBarTitle.IsEnabled = false;
                    ProgressBarTitle.IsVisible = false;
                    ActivIndicProgressBar.IsRunning = false;
                    ActivIndicProgressBar.IsEnabled = false;
                    ActivIndicProgressBar.IsVisible = false;
                }
            }
            else
            {
                // Incomplete form: nothing is sent and the button stays available.
                Content.IsEnabled = true;
                InterestStatus.Text = "Please complete all fields";
                btnCreatePublicInterest.IsVisible = true;
                btnCreatePublicInterest.IsEnabled = true;
            }
            // Final unlock for every path that reaches the end, including those that navigated
            // away.
            Content.IsEnabled = true;
        }

    }
}

/*
 * Handles the detail page's interest button. It first checks that the device holds a user id and
 * enough stored credits. For a public interest it opens a preference popup. For a private interest
 * it merges two friend dictionaries kept in application properties, asks for confirmation and
 * posts the participants through APIService. After a successful post it notifies each friend,
 * drops friends the server reports as already registered, sends MessagingCenter refresh messages,
 * warns about credits and replaces the page with a new ItemsPage. State is shared through
 * CrossSettings keys (PublicPrivate, BrowseToEvent, ResponseCode) and the
 * FriendDict/FriendListDict properties, which ClearCrossSettings and OnDisappearing reset.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using FenleRen.ViewModels;
using System.Linq;
using Plugin.Settings;
using FenleRen.Services;
using FenleRen.Models;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;

namespace FenleRen.Views
{
    public partial class ItemDetailPage : ContentPage
    {
        /// <summary>
        /// Async void event handler, so nothing awaits it and the UI stays live between awaits. The
        /// button is swapped for the spinner at the start and swapped back by the common tail at
        /// the end of the method, or before the early return when credits are short.
        /// </summary>
        private async void PostInterestClicked(object sender, EventArgs e)
        {
            //disable interest button
            Content.IsEnabled = false;
            // Disabling Content and hiding the button blocks repeated taps while the calls below
            // are in flight.
            PostInterestPrivate.IsEnabled = false;
            PostInterestPrivate.IsVisible = false;
            //enable and start interest activity indicator
            PostIntActiv.IsEnabled = true;
            PostIntActiv.IsVisible = true;
            PostIntActiv.IsRunning = true;

            // Collects ids of friends the server reports as already registered, so they can later
            // be taken out of the id string and out of the view model's ListFriends.
            List<Guid> dropIds = new List<Guid>();


            //check device to see if logged in
            if (userId != Guid.Empty)
            {
                //check amount credits of participant
                float val = 0;
                // The required minimum is one package's worth of credits. For example, a package
                // of 10 gives val1 = 10.0, and a stored value of "8" then fails the check below.
                float val1 = (float)(AppSettings.NbMatchCreditsPackageOne * 1);
                // Credits are stored as a string in Preferences. A missing or unparsable value
                // falls to 0, which fails the check whenever the required amount is above zero.
                try { val = float.Parse(Preferences.Get("Credits", string.Empty)); }
                catch { val = 0; }

                if (val < val1)
                {
                    // The page is re-enabled before the alert, but the spinner and button are
                    // restored only after it is dismissed; the method then returns before any
                    // setting is read.
                    Content.IsEnabled = true;
                    await DisplayAlert("Warning!", "You must first purchase some matching credits on your profile page to post an interest to this event", "Go back");
                    PostIntActiv.IsEnabled = false;
                    PostIntActiv.IsVisible = false;
                    PostIntActiv.IsRunning = false;
                    PostInterestPrivate.IsEnabled = true;
                    PostInterestPrivate.IsVisible = true;
                    return;
                }

                //check if Interest is public or private
                if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Public")
                {
                    // Both friend dictionaries are removed before the public popup opens, so no
                    // friend selection from an earlier private flow stays in the application
                    // properties.
                    Content.IsEnabled = true;
                    if (Application.Current.Properties.ContainsKey("FriendDict"))
                    {
                        Application.Current.Properties.Remove("FriendDict");
                    }
                    if (Application.Current.Properties.ContainsKey("FriendListDict"))
                    {
                        Application.Current.Properties.Remove("FriendListDict");
                    }
                    //create popup public page for caller to decide wether to include friends to public interest
                    await Shell.Current.GoToAsync("PopUpPagePublicPref");
                }
                else if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Private")
                {

                    //Join friends from FriendDict and FriendlistDict and remove the match Ownerid

                    //Create list of friends accepted as match and group ids
                    List<Guid> FriendsId1 = new List<Guid>();
                    List<Guid> FriendsId2 = new List<Guid>();

                    // The `as` cast yields null for a missing or wrong-typed entry. The following
                    // ContainsKey call then throws, the empty catch absorbs it, and FriendsId1
                    // stays empty. The owner is removed from the stored dictionary object itself,
                    // because the cast returns the same reference that Properties holds.
                    if (Application.Current.Properties.ContainsKey("FriendDict"))
                    {
                        try
                        {
                            FriendDict1 = Application.Current.Properties["FriendDict"] as Dictionary<Guid, CollectionFriendsList>;
                            if (FriendDict1.ContainsKey(_itemdetailviewModel.ownerId))
                            {
                                FriendDict1.Remove(_itemdetailviewModel.ownerId);
                            }
                            FriendsId1 = FriendDict1.Keys.ToList();
                        }
                        catch { }
                    }
                    if (Application.Current.Properties.ContainsKey("FriendListDict"))
                    {
                        try
                        {
                            FriendDict2 = Application.Current.Properties["FriendListDict"] as Dictionary<Guid, CollectionFriendsList>;
                            if (FriendDict2.ContainsKey(_itemdetailviewModel.ownerId))
                            {
                                FriendDict2.Remove(_itemdetailviewModel.ownerId);
                            }
                            FriendsId2 = FriendDict2.Keys.ToList();
                        }
                        catch { }
                    }

                    //Check if friend list > 0
                    List<Guid> FriendsId3 = FriendsId1.Concat(FriendsId2).Distinct().ToList();
                    // Concat then Distinct merges both key lists, e.g. {A,B} and {B,C} give
                    // {A,B,C}; any friend at all switches the prompt to the plural wording.
                    string alerttext = "Please confirm that you want to signal your interest in this event";
                    if (FriendsId3.Count() > 0)
                    {
                        alerttext = "Please confirm that you and your friend(s) want to signal your interest in this event";
                    }
                    var answer = await DisplayAlert("Signal interest", alerttext, "Confirm", "Cancel");


                    //invite friends via API and server post user and friend ids
                    if (answer == true)
                    {
                        //Add caller as participant
                        FriendsId3.Add(userId);
                        //Create Guid friend list
                        string FriendsId = string.Join(",", FriendsId3.Distinct());
                        // Keeps the merged dictionary entries so the display names of dropped
                        // friends can be looked up by id in the notification loop.
                        IEnumerable<KeyValuePair<Guid, CollectionFriendsList>> FriendDictComplete = FriendDict1.Concat(FriendDict2).Distinct();

                        //Post to API
                        string user_type = "user";
                        // These are the defaults for a solo post: user_type "user", a default Guid
                        // as group_id and NbFriends 0.
                        Guid group_id = new Guid();
                        int NbFriends = 0;
                        // The caller was added to FriendsId3, so Count - 1 is the number of
                        // friends. For example, the caller plus two friends gives Count 3, which
                        // yields a new group id, "friend group" and NbFriends 3 (the caller
                        // included). With only the caller, FriendsId is set to null below.
                        if (FriendsId3.Count() - 1 > 0)
                        {
                            group_id = Guid.NewGuid();
                            user_type = "friend group";
                            NbFriends = FriendsId3.Count();
                        }
                        if (FriendsId3.Count() - 1 == 0)
                        {
                            FriendsId = null;
                        }

                        // Guid.Parse needs BrowseToEvent to hold a Guid string; an empty or
                        // malformed value throws FormatException. The interest date that follows
                        // is local time in 12-hour form with AM/PM.
                        Guid eventId = Guid.Parse(CrossSettings.Current.GetValueOrDefault("BrowseToEvent", string.Empty));

                        //Add date of interest post
                        string InterestDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");

                        //post interest
                        if (await APIService.InterestPrivate2(userId, eventId, NbFriends, FriendsId, group_id, user_type, InterestDate))
                        {
                            //send notifications to friend group if you posted your interest with matching friends
                            if (FriendsId3.Count() - 1 > 0)
                            {
                                // One notification is sent per friend, excluding the caller. After
                                // each call the ResponseCode setting is read, and the
                                // already-signaled text marks that friend for dropping.
                                List<string> drop_names = new List<string>();
                                foreach (Guid element in FriendsId3.Where(u => u != userId))
                                {
                                    // FriendsId is rebuilt from FriendsId3 on each pass, so every
                                    // notification carries the full list, caller included, and
                                    // drops are applied only after the loop.
                                    FriendsId = string.Join(",", FriendsId3.Distinct());
                                    await APIService.InterestPrivateNotif(userId, element, eventId, NbFriends, FriendsId, group_id, user_type, InterestDate);
                                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "You already signaled your interest for this event")
                                    {
                                        var drop_name = FriendDictComplete.FirstOrDefault(u => u.Key == element).Value.Friendname;
                                        drop_names.Add(drop_name);
                                        dropIds.Add(element);
                                    }
                                }
                                if (drop_names.Count > 0)
                                {
                                    // Content is enabled only for the duration of the alert, then
                                    // disabled again while post-processing continues.
                                    Content.IsEnabled = true;
                                    await DisplayAlert("The following friends are already registered for this event and were dropped:", string.Join(",", drop_names), "Continue");
                                    Content.IsEnabled = false;

                                    // Removal matches each dropped id by Guid.ToString(), the same
                                    // form string.Join produced. For example, "u,a,b" with b
                                    // dropped becomes "u,a", and that string is what the friends'
                                    // credit check receives.
                                    List<string> newList = FriendsId.Split(',').ToList();
                                    foreach (var removeid in dropIds)
                                    {
                                        newList.Remove(removeid.ToString());
                                        _itemdetailviewModel.ListFriends.Remove(_itemdetailviewModel.ListFriends.Where(u => u.friendid == removeid).First());
                                    }
                                    FriendsId = string.Join(",", newList);
                                }
                            }


                            // Success path: confirm to the user, broadcast refresh messages,
                            // restore the controls, check credits, clear settings and leave the
                            // page.
                            Content.IsEnabled = true;
                            await DisplayAlert("Success!", "Interest posted!", "Continue");
                            //Update ItemsPage and InterestsPage
                            MessagingCenter.Send<string>(eventId.ToString(), "UpdateItemsPagePrivate");


                            // The controls are restored here before the credit warnings, so the
                            // button is usable while those alerts are shown.
                            PostIntActiv.IsEnabled = false;
                            PostIntActiv.IsVisible = false;
                            PostIntActiv.IsRunning = false;
                            PostInterestPrivate.IsEnabled = true;
                            PostInterestPrivate.IsVisible = true;

                            //decide to refresh public or private interests collection
                            if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Public")
                            {
                                MessagingCenter.Send<string>("UpdateInterestsPublic", "UpdateInterestsPage");
                                MessagingCenter.Send<string>(eventId.ToString(), "UpdateItemsPagePublic");
                            }
                            else if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "Private")
                            {
                                // With Send<string>(sender, message), the first argument is the
                                // sender. Listeners on "UpdateInterestsPage" therefore receive
                                // "UpdateInterestsPrivate" or "UpdateInterestsPublic" as the
                                // sender, and ItemsPage listeners receive the event id.
                                MessagingCenter.Send<string>("UpdateInterestsPrivate", "UpdateInterestsPage");
                                MessagingCenter.Send<string>(eventId.ToString(), "UpdateItemsPagePrivate");
                            }

                            //check user and friends credits
                            var enoughcredits = await APIService.CheckEnoughCredits(userId);
                            // FriendsId here is null for a solo post, or the comma list with
                            // dropped friends removed.
                            var FriendshaveCredits = await APIService.CheckEnoughFriendsCreditsPrivate(userId, FriendsId);
                            // Both flags are already awaited, so the non-short-circuit & only
                            // selects among the four combinations. Each of three shortfall cases
                            // gets its own warning, and when both checks pass no alert is shown.
                            if (!enoughcredits & !FriendshaveCredits)
                            {
                                await DisplayAlert("Warning!", "You and some of your friends don't have enough matching credits for all your interests. You can purchase additional credits on your profile page", "Continue");
                            }
                            else if (!enoughcredits & FriendshaveCredits)
                            {
                                await DisplayAlert("Warning!", "You don't have enough matching credits for all your interests. You can purchase additional credits on your profile page", "Continue");
                            }
                            else if (enoughcredits & !FriendshaveCredits)
                            {
                                await DisplayAlert("Warning!", "Some of your friends don't have enough matching credits to participate in matching. They can purchase additional credits on their profile page", "Continue");
                            }

                            // Empties ResponseCode and the friend settings before leaving, so the
                            // next post does not read values left by this one.
                            ClearCrossSettings();

                            //navigate back to ItemsPage by creating a new ItemsPage
                            Navigation.RemovePage(this);
                            // This page is taken off the navigation stack and a new ItemsPage is
                            // pushed modally in a NavigationPage. Execution then still falls
                            // through to the common reset at the end of the method.
                            await Navigation.PushModalAsync(new NavigationPage(new ItemsPage()));
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "You already signaled your interest for this event")
                        {
                            // Already registered: a status message is shown in place of an alert,
                            // the controls are restored and the settings are cleared so
                            // ResponseCode does not persist.
                            Content.IsEnabled = true;
                            InterestStatus.Text = "You've already posted your interest to this event!";
                            PostIntActiv.IsEnabled = false;
                            PostIntActiv.IsVisible = false;
                            PostIntActiv.IsRunning = false;
                            PostInterestPrivate.IsEnabled = true;
                            PostInterestPrivate.IsVisible = true;
                            ClearCrossSettings();
                        }
                        else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            // Expired login: only the login popup is opened here; the spinner and
                            // button are restored by the common tail below.
                            Content.IsEnabled = true;
                            await Navigation.PushPopupAsync(new PopUpPageLogin());
                        }
                        else
                        {
                            // Any other failure reports through the status label and leaves the
                            // settings as they are.
                            Content.IsEnabled = true;
                            InterestStatus.Text = "Oops, something went wrong! Please try again";
                            PostIntActiv.IsEnabled = false;
                            PostIntActiv.IsVisible = false;
                            PostIntActiv.IsRunning = false;
                            PostInterestPrivate.IsEnabled = true;
                            PostInterestPrivate.IsVisible = true;
                        }
                    }
                    else
                    {
                        // The user cancelled the confirmation, so the controls are restored
                        // without any call to the API.
                        Content.IsEnabled = true;
                        PostIntActiv.IsEnabled = false;
                        PostIntActiv.IsVisible = false;
                        PostIntActiv.IsRunning = false;
                        PostInterestPrivate.IsEnabled = true;
                        PostInterestPrivate.IsVisible = true;
                    }
                }
            }
            else
            {
            // No user id is stored on the device, so the user is asked to sign up or log in and
            // nothing is posted.
            Content.IsEnabled = true;

                await DisplayAlert("Oops!", "Please sign up or login to signal your interest", "Go back");
                PostIntActiv.IsEnabled = false;
                PostIntActiv.IsVisible = false;
                PostIntActiv.IsRunning = false;
                PostInterestPrivate.IsEnabled = true;
                PostInterestPrivate.IsVisible = true;

            }

            // Common tail reached by every branch that does not return early, the public popup
            // branch included. In most branches it repeats a reset already done, and it is the
            // only reset for the login-popup case.
            Content.IsEnabled = true;
            PostIntActiv.IsEnabled = false;
            PostIntActiv.IsVisible = false;
            PostIntActiv.IsRunning = false;
            PostInterestPrivate.IsEnabled = true;
            PostInterestPrivate.IsVisible = true;

        }

        /// <summary>
        /// Writes empty strings rather than removing the keys; readers in this class use
        /// GetValueOrDefault with string.Empty, so both look the same to them. It is called only on
        /// the success and already-signaled paths.
        /// </summary>
        public void ClearCrossSettings()
        {
            //delete cross settings properties
            CrossSettings.Current.AddOrUpdateValue("FriendsName", string.Empty);
            CrossSettings.Current.AddOrUpdateValue("FriendsPic", string.Empty);
            CrossSettings.Current.AddOrUpdateValue("FriendsList", string.Empty);
            CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty);
        }

        /// <summary>
        /// Leaving the page discards both friend dictionaries and the selected gender. Removing an
        /// absent key from Properties just returns false, so no ContainsKey guard is needed here.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            //delete pairing info of user and match caller
            Application.Current.Properties.Remove("FriendListDict");
            Application.Current.Properties.Remove("FriendDict");

            //reset selected gender
            CrossSettings.Current.AddOrUpdateValue("SelectedGender", string.Empty);
        }
    }
}

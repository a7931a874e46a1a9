/*
 * Loads the signed-in user's profile from the API into bindable properties, caches part of it in
 * CrossSettings, then settles pending in-app credit purchases. LoadUserProfile reads the "user_id"
 * preference, fills the properties, rounds Credits and stores each preference category that is
 * present. Only then does it call CheckPendingTransac, so Credits already holds a number when
 * purchased credits are added. CheckPendingTransac consumes purchases of three credit packages
 * with the store and reports each one through APIService.BuyCredits. It then adds the package's
 * credit count to the Credits of the shared App._userprofileviewModel and to the "Credits"
 * preference. ClearProp blanks the backing fields.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.Views;
using Plugin.InAppBilling;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace FenleRen.ViewModels
{
    public class UserProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields are public. Writing one directly, as ClearProp does, changes the value
        /// without the change notification that the matching property raises through SetProperty.
        /// </summary>
        public User userprofile;
        /// <summary>
        /// Reset by ClearProp but never set by the loading code here, which reads the id from
        /// Preferences each time.
        /// </summary>
        public Guid userId;
        public string userName;
        public string userGender;
        public string userAge;
        public string user_Description;
        public string cityState;
        public string userUniqueID;
        public string userEmail;
        public string userCity;
        public string userState;
        public string userPrefMovies;
        public string userPrefTV;
        public string userPrefBooks;
        public string userPrefMusic;
        public string userPrefSports;
        public string userPrefWork;
        public string userPrefHobbies;
        public string userPrefActivities;
        public string userPrefComm;
        public string userPrefFamily;
        public string userPrefConversation;
        public string credits;
        public string secQ1;
        public string secQ2;
        public string answSecQ1;
        public string answSecQ2;

        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }
        public string UserEmail
        {
            get { return userEmail; }
            set { SetProperty(ref userEmail, value); }
        }
        public string UserAge
        {
            get { return userAge; }
            set { SetProperty(ref userAge, value); }
        }
        public string UserGender
        {
            get { return userGender; }
            set { SetProperty(ref userGender, value); }
        }
        public string CityState
        {
            get { return cityState; }
            set { SetProperty(ref cityState, value); }
        }
        public string User_Description
        {
            get { return user_Description; }
            set { SetProperty(ref user_Description, value); }
        }
        public string UserUniqueID
        {
            get { return userUniqueID; }
            set { SetProperty(ref userUniqueID, value); }
        }
        public string UserPrefMovies
        {
            get { return userPrefMovies; }
            set { SetProperty(ref userPrefMovies, value); }
        }
        public string UserPrefTV
        {
            get { return userPrefTV; }
            set { SetProperty(ref userPrefTV, value); }
        }
        public string UserPrefBooks
        {
            get { return userPrefBooks; }
            set { SetProperty(ref userPrefBooks, value); }
        }
        public string UserPrefMusic
        {
            get { return userPrefMusic; }
            set { SetProperty(ref userPrefMusic, value); }
        }
        public string UserPrefSports
        {
            get { return userPrefSports; }
            set { SetProperty(ref userPrefSports, value); }
        }
        public string UserPrefWork
        {
            get { return userPrefWork; }
            set { SetProperty(ref userPrefWork, value); }
        }
        public string UserPrefHobbies
        {
            get { return userPrefHobbies; }
            set { SetProperty(ref userPrefHobbies, value); }
        }
        public string UserPrefActivities
        {
            get { return userPrefActivities; }
            set { SetProperty(ref userPrefActivities, value); }
        }
        public string UserPrefComm
        {
            get { return userPrefComm; }
            set { SetProperty(ref userPrefComm, value); }
        }
        public string UserPrefFamily
        {
            get { return userPrefFamily; }
            set { SetProperty(ref userPrefFamily, value); }
        }
        public string UserPrefConversation
        {
            get { return userPrefConversation; }
            set { SetProperty(ref userPrefConversation, value); }
        }
        public string Credits
        {
            get { return credits; }
            set { SetProperty(ref credits, value); }
        }
        public string SecQ1
        {
            get { return secQ1; }
            set { SetProperty(ref secQ1, value); }
        }
        public string SecQ2
        {
            get { return secQ2; }
            set { SetProperty(ref secQ2, value); }
        }
        public string AnswSecQ1
        {
            get { return answSecQ1; }
            set { SetProperty(ref answSecQ1, value); }
        }
        public string AnswSecQ2
        {
            get { return answSecQ2; }
            set { SetProperty(ref answSecQ2, value); }
        }

        public UserProfileViewModel()
        {
            userprofile = new User();

        }

        /// <summary>
        /// Any failure lands in the empty catch at the end, such as a missing or malformed
        /// "user_id" preference making Guid.Parse throw, a missing key, or a non-numeric Credits
        /// value. Properties already set stay set, and the purchase check is skipped.
        /// </summary>
        public async Task LoadUserProfile()
        {
            IsBusy = true;
            try
            {
                // The stored id defaults to an empty string, which Guid.Parse rejects, so without
                // a saved id the method stops here with nothing updated.
                var user_profile = await APIService.GetUserProfile(Guid.Parse(Preferences.Get("user_id", string.Empty)));

                /// Save user name 
                if (user_profile != null)
                {
                    /// Update the Stored User info
                    CrossSettings.Current.AddOrUpdateValue("UserProfileName", user_profile["user_FirstName"], null);
                    // The cached settings hold name, age, gender, the combined city and state, and
                    // the unique id in local storage, apart from the bound properties.
                    CrossSettings.Current.AddOrUpdateValue("UserProfileAge", user_profile["user_age"].ToString(), null);
                    CrossSettings.Current.AddOrUpdateValue("UserProfileGender", user_profile["user_gender"], null);
                    // City "Springfield" and state "IL" give "Springfield, IL"; CityState is built
                    // from the same text again below.
                    CrossSettings.Current.AddOrUpdateValue("UserProfileCityState", user_profile["user_City"] + ", " + user_profile["user_State"], null);
                    CrossSettings.Current.AddOrUpdateValue("UserProfileUniqueID", user_profile["user_uniqueID"], null);

                    /// Update the UI
                    UserName = user_profile["user_FirstName"];
                    UserAge = user_profile["user_age"];
                    UserGender = user_profile["user_gender"];
                    User_Description = user_profile["user_Description"];
                    CityState = user_profile["user_City"] + ", " + user_profile["user_State"];
                    UserUniqueID = user_profile["user_uniqueID"];
                    // Email, description, security questions and their answers go only to
                    // properties, not to the cached settings.
                    UserEmail = user_profile["user_Email"];
                    SecQ1 = user_profile["SecQ1"];
                    SecQ2 = user_profile["SecQ2"];
                    AnswSecQ1 = user_profile["AnswSecQ1"];
                    AnswSecQ2 = user_profile["AnswSecQ2"];
                    // Credits is reparsed right away with double.Parse under the current culture
                    // and rounded to two decimals, so "7.126" becomes 7.13. Text that does not
                    // parse throws and ends the load here.
                    Credits = user_profile["Credits"];
                    /// Round the Credits amount
                    var creditsRound = Math.Round(double.Parse(Credits), 2);
                    Credits = creditsRound.ToString();

                    ///Preferences
                    if (user_profile["userPrefMovies"] != null)
                    {
                        // Each category is copied only when present. A null value leaves both the
                        // property and the cached setting at their earlier contents rather than
                        // clearing them.
                        UserPrefMovies = user_profile["userPrefMovies"].ToString();

                        // Settings keys are short category names, unlike the "userPref"-prefixed
                        // API keys.
                        CrossSettings.Current.AddOrUpdateValue("Movies", user_profile["userPrefMovies"].ToString(), null);
                    }
                    if (user_profile["userPrefTV"] != null)
                    {
                        UserPrefTV = user_profile["userPrefTV"].ToString();
                        CrossSettings.Current.AddOrUpdateValue("TV", user_profile["userPrefTV"].ToString(), null);
                    }
                    if (user_profile["userPrefBooks"] != null)
                    {
                        UserPrefBooks = user_profile["userPrefBooks"].ToString();
                        CrossSettings.Current.AddOrUpdateValue("Books", user_profile["userPrefBooks"].ToString(), null);
                    }
                    if (user_profile["userPrefMusic"] != null)
                    {
                        UserPrefMusic = user_profile["userPrefMusic"].ToString();
                        CrossSettings.Current.AddOrUpdateValue("Music", user_profile["userPrefMusic"].ToString(), null);
                    }
                    if (user_profile["userPrefSports"] != null)
                    {
                        UserPrefSports = user_profile["userPrefSports"].ToString();
                        CrossSettings.Current.AddOrUpdateValue("Sports", user_profile["userPrefSports"].ToString(), null);
                    }
                    if (user_profile["userPrefWork"] != null)
                    {
                        UserPrefWork = user_profile["userPrefWork"].ToString();
                        CrossSettings.Current.AddOrUpdateValue("Work", user_profile["userPrefWork"].ToString(), null);
                    }
                    if (user_profile["userPrefHobbies"] != null)
                    {
                        UserPrefHobbies = user_profile["userPrefHobbies"].ToString();
                        CrossSettings.Current.AddOrUpdateValue("Hobbies", user_profile["userPrefHobbies"].ToString(), null);
                    }
                    if (user_profile["userPrefActivities"] != null)
                    {
                        UserPrefActivities = user_profile["userPrefActivities"].ToString();
                        CrossSettings.Current.AddOrUpdateValue("Activities", user_profile["userPrefActivities"].ToString(), null);
                    }
                    if (user_profile["userPrefComm"] != null)
                    {
                        UserPrefComm = user_profile["userPrefComm"].ToString();
                        CrossSettings.Current.AddOrUpdateValue("Comm", user_profile["userPrefComm"].ToString(), null);
                    }
                    if (user_profile["userPrefFamily"] != null)
                    {
                        UserPrefFamily = user_profile["userPrefFamily"].ToString();
                        CrossSettings.Current.AddOrUpdateValue("Family", user_profile["userPrefFamily"].ToString(), null);
                    }
                    if (user_profile["userPrefConversation"] != null)
                    {
                        UserPrefConversation = user_profile["userPrefConversation"].ToString();
                        // The purchase check follows and runs only when the profile came back
                        // non-null. Otherwise, if the stored "ResponseCode" setting reads "Login
                        // again", a PopUpPageLogin is constructed.
                        CrossSettings.Current.AddOrUpdateValue("Conversation", user_profile["userPrefConversation"].ToString(), null);
                    }

                    /// Check if IAP to be verified
                    await CheckPendingTransac();

                }
                else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    /// Invalid Token so Login again
                    new PopUpPageLogin();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Settles in-app purchases that the store still reports. It does nothing without a
        /// parseable "user_id" preference. After connecting, it proceeds only when at least one
        /// purchase is in the Purchased state, then handles packages one, two and three in that
        /// order. Exceptions go to the empty catch, so a failure part way through leaves the later
        /// purchases for a later call.
        /// </summary>
        public async Task CheckPendingTransac()
        {
            Guid userId = Guid.Empty;
            try
            {
                // Same parse as in LoadUserProfile: an empty or malformed stored id becomes
                // Guid.Empty instead of an exception.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            if (userId !=Guid.Empty)
            {
                /// Connect to the IAP service
                await CrossInAppBilling.Current.ConnectAsync();

                // ConnectAsync sits before this try, so a connection failure propagates to the
                // caller instead of being caught here. When the caller is LoadUserProfile, its own
                // catch absorbs it.
                try
                {
                    // Only the in-app item type is requested, not subscriptions.
                    var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);
                    if (purchases != null)
                    {
                        // This state test gates the whole block. The package filters below match
                        // by product id alone and do not check each item's own state.
                        if (purchases.Where(p => (p.State == PurchaseState.Purchased)).Any())
                        {
                            ///Package One
                            var packageone = purchases.Where(p => p.ProductId == AppSettings.PurchaseIdOne | p.ProductId == AppSettings.PurchaseIdOne_iOS);
                            // A package matches either of its two configured product ids. The
                            // non-short-circuit | gives the same result as || here because both
                            // operands are plain comparisons.
                            if (packageone != null)
                            {
                                foreach (var item in packageone)
                                {
                                    var purchase = item;
                                    if (purchase != null)
                                    {
                                        // The store consumption comes first. The backend is told
                                        // only when the store confirms it, and local credits
                                        // change only when the backend also returns true.
                                        var isConsumed = await CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, purchase.TransactionIdentifier);
                                        if (isConsumed)
                                        {
                                            // ProductId always carries the first of the package's
                                            // two configured ids, whichever one the purchase
                                            // matched.
                                            var response = await APIService.BuyCredits(new Transactions
                                            {
                                                user_id = userId,
                                                PurchaseId = purchase.Id,
                                                PurchaseToken = purchase.PurchaseToken,
                                                PurchaseState = purchase.State.ToString(),
                                                ProductId = AppSettings.PurchaseIdOne
                                            });
                                            if (response)
                                            {
                                                // Set Credits
                                                var credits = float.Parse(App._userprofileviewModel.Credits) + AppSettings.NbMatchCreditsPackageOne;
                                                // Credits are added to the app-wide profile view
                                                // model rather than to this instance. float.Parse
                                                // needs Credits to hold a number, so an empty value,
                                                // as after ClearProp, throws and ends all remaining
                                                // processing. Credits "2.5" plus a package count of
                                                // 10 gives 12.5, which rounds to 12.5.
                                                var creditsRound = Math.Round(credits, 2);
                                                App._userprofileviewModel.Credits = creditsRound.ToString();

                                                //Persist credit 

                                                if (Preferences.ContainsKey("Credits"))
                                                    Preferences.Remove("Credits");

                                                // The rounded total is also written to the "Credits"
                                                // preference, so the new balance sits in local
                                                // storage as well as in the bound property.
                                                Preferences.Set("Credits", creditsRound.ToString());

                                            }
                                        }
                                    }
                                }
                            }



                            ///Package Two
                            var packagetwo = purchases.Where(p => p.ProductId == AppSettings.PurchaseIdTwo | p.ProductId == AppSettings.PurchaseIdTwo_iOS);
                            // Package two repeats the package one steps with its own product ids
                            // and credit count.
                            if (packagetwo != null)
                            {
                                foreach (var item in packagetwo)
                                {
                                    var purchase = item;
                                    if (purchase != null)
                                    {
                                        var isConsumed = await CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, purchase.TransactionIdentifier);
                                        if (isConsumed)
                                        {
                                            var response = await APIService.BuyCredits(new Transactions
                                            {
                                                user_id = userId,
                                                PurchaseId = purchase.Id,
                                                PurchaseToken = purchase.PurchaseToken,
                                                PurchaseState = purchase.State.ToString(),
                                                ProductId = AppSettings.PurchaseIdTwo
                                            });
                                            if (response)
                                            {
                                                // Set Credits
                                                var credits = float.Parse(App._userprofileviewModel.Credits) + AppSettings.NbMatchCreditsPackageTwo;
                                                var creditsRound = Math.Round(credits, 2);
                                                App._userprofileviewModel.Credits = creditsRound.ToString();

                                                //Persist credit 

                                                if (Preferences.ContainsKey("Credits"))
                                                    Preferences.Remove("Credits");

                                                Preferences.Set("Credits", creditsRound.ToString());
                                            }
                                        }
                                    }
                                }
                            }


                            ///Package Three
                            var packagethree = purchases.Where(p => p.ProductId == AppSettings.PurchaseIdThree | p.ProductId == AppSettings.PurchaseIdThree_iOS);
                            // Package three repeats the same steps with its own product ids and
                            // credit count.
                            if (packagethree != null)
                            {
                                foreach (var item in packagethree)
                                {
                                    var purchase = item;
                                    if (purchase != null)
                                    {
                                        var isConsumed = await CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, purchase.TransactionIdentifier);
                                        if (isConsumed)
                                        {
                                            var response = await APIService.BuyCredits(new Transactions
                                            {
                                                user_id = userId,
                                                PurchaseId = purchase.Id,
                                                PurchaseToken = purchase.PurchaseToken,
                                                PurchaseState = purchase.State.ToString(),
                                                ProductId = AppSettings.PurchaseIdThree
                                            });
                                            if (response)
                                            {
                                                // Set Credits
                                                var credits = float.Parse(App._userprofileviewModel.Credits) + AppSettings.NbMatchCreditsPackageThree;
                                                var creditsRound = Math.Round(credits, 2);
                                                App._userprofileviewModel.Credits = creditsRound.ToString();

                                                //Persist credit 

                                                if (Preferences.ContainsKey("Credits"))
                                                    Preferences.Remove("Credits");

                                                Preferences.Set("Credits", creditsRound.ToString());
                                            }
                                        }
                                    }
                                }
                            }

                            // Every path that completes normally disconnects from the billing
                            // service. An exception after connecting skips the disconnect.
                            await CrossInAppBilling.Current.DisconnectAsync();
                        }
                        else
                        {
                            await CrossInAppBilling.Current.DisconnectAsync();
                        }
                    }
                    else
                    {
                        await CrossInAppBilling.Current.DisconnectAsync();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Blanks every backing field and replaces userprofile with a new User, bypassing the
        /// property setters, so bound views are not notified. Credits ends up empty, and when this
        /// instance is App._userprofileviewModel, CheckPendingTransac cannot add package credits
        /// until LoadUserProfile has filled Credits again.
        /// </summary>
        public void ClearProp()
        {
            ///// Profile
            userId = Guid.Empty;
            // A new User object replaces the old one, so any other holder of the previous object
            // still sees its data.
            userprofile = new User();
            userName = string.Empty;
            userEmail = string.Empty;
            userGender = string.Empty;
            userAge = string.Empty;
            user_Description = string.Empty;
            cityState = string.Empty;
            userUniqueID = string.Empty;
            userCity = string.Empty;
            userState = string.Empty;
            userPrefMovies = string.Empty;
            userPrefTV = string.Empty;
            userPrefBooks = string.Empty;
            userPrefMusic = string.Empty;
            userPrefSports = string.Empty;
            userPrefWork = string.Empty;
            userPrefHobbies = string.Empty;
            userPrefActivities = string.Empty;
            userPrefComm = string.Empty;
            userPrefFamily = string.Empty;
            userPrefConversation = string.Empty;
            credits = string.Empty;
            secQ1 = string.Empty;
            secQ2 = string.Empty;
            answSecQ1 = string.Empty;
            answSecQ2 = string.Empty;
        }
    }
}

/*
 * Shows the signed-in user's event interests as two switchable lists, public and private, each
 * with an event-type picker, a city filter and paging as the user scrolls. The constructor sets
 * the initial layout, binds both lists to the view model's collections and subscribes to app-wide
 * messages that set the city text, reload, clear or rebind the lists. OnAppearing and the toggle
 * and button handlers share one pattern: resize grid rows to show the chosen list, reuse the view
 * model's collection when allowed, or else reset lastDate and lastId, await a load, offer a login
 * popup if the "ResponseCode" setting says so, and show a not-found message when nothing came
 * back. The view model and the "SessionUserId", "PublicPrivate" and "ResponseCode" settings are
 * the state these paths share.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using FenleRen.Renderers;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

using Rg.Plugins.Popup.Extensions;

namespace FenleRen.Views
{
    public partial class InterestsPage : ContentPage
    {
        public Command LoadPublicInterestsCommand;
        public Command EventTapped;
        private InterestsViewModel _interestsviewModel;

        ObservableCollection<CityPrediction> AddressCollection = new ObservableCollection<CityPrediction>();

        public int countswitch = 1;
        /// <summary>
        /// The two arrays hold different sets of event types, 11 entries each; TypePicker is given
        /// whichever one matches the private toggle every time the page appears or the toggle
        /// changes.
        /// </summary>
        public string[] PublicEventTypeArray = { "Music", "Comedy", "Outdoors", "Movies", "Arts", "Community", "Group classes", "Sporting events", "Book clubs", "Festivals", "Other" };
        public string[] PrivateEventTypeArray = { "Music", "Bars", "Clubbing", "Movies", "Arts", "Outdoors", "Restaurants", "Book Clubs", "Sports", "Parks", "Other" };

        /// <summary>
        /// Set the first time OnAppearing reaches its end, so the ItemAppearing handlers are
        /// attached only once even though OnAppearing runs on every appearance and also from the
        /// reload messages.
        /// </summary>
        private bool itemAppearingHooked;

        public InterestsPage()
        {
            InitializeComponent();

            // A single view model instance lives as long as the page, so its collections and its
            // AlreadyCheckCredits flag carry over between appearances.
            _interestsviewModel = new InterestsViewModel();
            // The spinner row starts at Auto height and the spinner runs until the first load in
            // OnAppearing finishes and collapses the row to 0.
            RowActivityIndic.Height = GridLength.Auto;
            ActivIndic.IsRunning = true;
            DatePicker.MinimumDate = DateTime.Today;

            //To disable it until the user search for events
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;

            //--------
            RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);
            RowCollectionPrivate.Height = 0;
            CollectionPrivateEvents.IsEnabled = false;
            CollectionPrivateEvents.IsVisible = false;

            CollectionPrivateEvents.ItemsSource = null;

            // On larger idioms the lists are centered horizontally instead of using their default
            // layout options.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV) //Provisional fix for oversize cell issue
            {
                CollectionPublicEvents.HorizontalOptions = LayoutOptions.Center;
                CollectionPrivateEvents.HorizontalOptions = LayoutOptions.Center;
            }
            // The mode setting is stored as "Public" or "Private" and is rewritten whenever the
            // visible list changes; ResponseCode is cleared so the "Login again" check after each
            // load sees only a value written after this page was built.
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");
            CrossSettings.Current.AddOrUpdateValue("ResponseCode", String.Empty);

            // Both lists are bound to the view model's collections at once, so later loads into
            // those collections can show without rebinding, though the private list stays hidden
            // for now.
            CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests;   //Bind public events upon loading page
            CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests; //Bind private events upon loading page

            //Clean up city chips component
            AddressCollection = new ObservableCollection<CityPrediction>();

            NavigationPage.SetHasBackButton(this, false);

            // Each subscription uses this page as subscriber and is keyed by its message name;
            // PopUpCity carries a SelectedCity whose Myvalue becomes the city entry's text, which
            // FilterCity reads once the city popup closes.
            MessagingCenter.Subscribe<SelectedCity>(this, "PopUpCity", (value) =>
            {
                string newvalue = value.Myvalue;
                EntCitySearch.Text = newvalue;
            }); //When user selects a new city

            //Clean up search field
            MessagingCenter.Subscribe<string>(this, "ResetEntCitySearch", (value) => 
            { 
                EntCitySearch.Text = "City, State"; 
            });

            //When some events includes the user, load their page again to include that event
            MessagingCenter.Subscribe<string>(this, "UpdateInterestsPage", async (value) =>
            {
                // Only the two exact values below start a reload; any other string still resets
                // lastDate and lastId but loads nothing.
                string updateint = value;

                // The current time, formatted with a 12-hour clock and an AM/PM marker, plus an
                // empty Guid are set before every first-page load in this file, while the
                // load-more calls in the ItemAppearing handlers leave these two values unchanged.
                _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"); //Clean up the variables
                _interestsviewModel.lastId = Guid.Empty;

                if (updateint == "UpdateInterestsPublic")
                {
                    await _interestsviewModel.ExecuteLoadPublicInterestsCommand();
                }
                if (updateint == "UpdateInterestsPrivate")
                {
                    await _interestsviewModel.ExecuteLoadPrivateInterestsCommand();
                }
            });

            //When creates a new account or signs in
            MessagingCenter.Subscribe<string>(this, "NewLogin", (value) =>
            {
                // A sign-in or a deleted profile only calls ClearLists here; the lists are
                // reloaded when a later appearance or toggle finds no interests to reuse.
                _interestsviewModel.ClearLists();
            });

            //No user profile
            MessagingCenter.Subscribe<string>(this, "ProfileDeleted", (value) =>
            {
                _interestsviewModel.ClearLists();
            });

            //When user save changes on Profile page, reloads the events for the new city
            MessagingCenter.Subscribe<string>(this, "ReloadCvPublic", (value) =>
            {
                // The view model's OnAppearing runs, the list is unbound, then the page's own
                // OnAppearing is called directly, which runs the whole appearance flow again,
                // including the view model's OnAppearing a second time and the credits check if it
                // hasn't run yet.
                _interestsviewModel.OnAppearing();
                CollectionPublicEvents.ItemsSource = null;
                OnAppearing();
            });
            MessagingCenter.Subscribe<string>(this, "ReloadCvPrivate", (value) =>
            {
                _interestsviewModel.OnAppearing();
                CollectionPrivateEvents.ItemsSource = null;
                OnAppearing();
            });

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance; the rest of the method picks the list from the toggle,
            // reuses or reloads it, checks credits once, sets the binding context and hooks paging
            // once.
            _interestsviewModel.OnAppearing();

            //if you take me off selected item, it will don't activate events on cell tap (it was a provisional patch)
            CollectionPublicEvents.SelectedItem = null;
            CollectionPrivateEvents.SelectedItem = null;

            // The toggle's state, not the "PublicPrivate" setting, decides which list is prepared
            // here.
            if (PrivateEventsToggled.IsToggled == false)//public
            {
                TypePicker.ItemsSource = PublicEventTypeArray;

                //If you have events on the public collection (save on memory too)
                if (_interestsviewModel.ExecuteCheckPublicInterestsCommand() && (CrossSettings.Current.GetValueOrDefault("SessionUserId", String.Empty) == Preferences.Get("user_id", String.Empty)))
                {
                    //Finish the loading stuff
                    RowActivityIndic.Height = new GridLength(0);
                    RowCollectionPrivate.Height = 0;
                    ActivIndic.IsRunning = false;

                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests;
                }
                else //if the public collection is empty
                {
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", String.Empty));

                    _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"); //Clean variables
                    _interestsviewModel.lastId = Guid.Empty;

                    await _interestsviewModel.ExecuteLoadPublicInterestsCommand();
                    // When the load leaves "Login again" in ResponseCode, the login popup is
                    // awaited and then the rest of the branch still runs, hiding the spinner and
                    // binding whatever was loaded.
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty) == "Login again") { await Navigation.PushPopupAsync(new PopUpPageLogin(), true); }

                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowCollectionPrivate.Height = 0;

                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests;

                    if (_interestsviewModel.PublicInterests.Count == 0)
                    {
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowCollectionPrivate.Height = 0;

                        // A 100-unit row reveals the two not-found labels; GetEvents,
                        // LoadPrivateInterests and FilterCity reset it to 0 and blank the labels
                        // before showing a list again.
                        RowNotFound.Height = 100;
                        NoEventFound1.Text = "Oops! No interests found!";
                        NoEventFound2.Text = "Browse events here!";
                    }
                }
            }

            else if (PrivateEventsToggled.IsToggled) //Private
            {
                TypePicker.ItemsSource = PrivateEventTypeArray;

                //If you have events on the private collection
                if (_interestsviewModel.ExecuteCheckPrivateInterestsCommand() && (CrossSettings.Current.GetValueOrDefault("SessionUserId", String.Empty) == Preferences.Get("user_id", String.Empty)))
                {
                    //Finish the loading stuff
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowCollectionPublic.Height = 0;

                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests;
                }
                else //if the private collection is empty
                {
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", String.Empty));

                    _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    _interestsviewModel.lastId = Guid.Empty;

                    await _interestsviewModel.ExecuteLoadPrivateInterestsCommand();
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty) == "Login again") { await Navigation.PushPopupAsync(new PopUpPageLogin(), true); }

                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowCollectionPublic.Height = 0;

                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests;

                    if (_interestsviewModel.PrivateInterests.Count == 0)
                    {
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowCollectionPublic.Height = 0;
                        RowNotFound.Height = 100;
                        NoEventFound1.Text = "Oops! No interests found!";
                        NoEventFound2.Text = "Browse events here!";
                    }
                }
            }
            // The credits check happens once per view model: the flag is set true after the first
            // attempt, even when no valid user id exists and no API call is made.
            if (_interestsviewModel.AlreadyCheckCredits == false)
            {
                Guid userId = Guid.Empty;
                try
                {
                    // Guid.Parse throws on an empty or malformed preference, which the catch turns
                    // into Guid.Empty so the API call is skipped instead of failing the
                    // appearance.
                    userId = Guid.Parse(Preferences.Get("user_id", String.Empty));
                }
                catch
                {
                    userId = Guid.Empty;
                }

                if (userId != Guid.Empty)
                {
                    var enoughCredits = await APIService.CheckEnoughCredits(userId);

                    if (enoughCredits == false)
                    {
                        await DisplayAlert("Warning!", "You don't have enough matching credits for all your interests. You can purchase additional credits on your profile page", "Continue");
                    }
                }


                _interestsviewModel.AlreadyCheckCredits = true;
            }

            // The binding context is set only after the lists are loaded and the credits check is
            // done.
            BindingContext = _interestsviewModel;

            // Returning here keeps the handlers below from being added again on later appearances;
            // without it, each appearance would add another handler and a single scroll could
            // start several load-more calls.
            if (itemAppearingHooked) { return; }
            itemAppearingHooked = true;

            //Load public events when reach the end

            CollectionPublicEvents.ItemAppearing += async (sender, e) => //Load 5 more public events when reach the end of the list
            {
                if (_interestsviewModel.PublicInterests.Count == 0) { return; }

                // Loading starts when the item fifth from the end appears: with 20 items, the one
                // at index 15 triggers it. The count guard keeps the index from going negative, so
                // a list of fewer than 5 items never loads more.
                if (_interestsviewModel.PublicInterests.Count >= 5 && (e.Item as CollectionPublicInt) == _interestsviewModel.PublicInterests[_interestsviewModel.PublicInterests.Count - 5])
                {
                    await _interestsviewModel.ExecuteLoadMorePublicInterestsCommand();
                }
            };

            //Load 5 more private events when reach the end
            CollectionPrivateEvents.ItemAppearing += async (sender, e) =>
            {
                if (_interestsviewModel.PrivateInterests.Count == 0) { return; }

                // Same trigger for the private list: the item at index Count - 5, for example
                // index 5 of 10.
                if (_interestsviewModel.PrivateInterests.Count >= 5 && (e.Item as CollectionPrivateInt) == _interestsviewModel.PrivateInterests[_interestsviewModel.PrivateInterests.Count - 5])
                {
                    await _interestsviewModel.ExecuteLoadMorePrivateInterestsCommand();
                }
            };

        }

        //Showing public events from inside the interests page
        public async void GetEvents(object sender, EventArgs e)
        {
            //Cleaning noevent found
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = 0;

            //Start the loading
            RowCollectionPrivate.Height = 0;
            RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);
            CollectionPrivateEvents.IsEnabled = false;
            CollectionPrivateEvents.IsVisible = false;
            CollectionPublicEvents.IsEnabled = true;
            CollectionPublicEvents.IsVisible = true;
            RowActivityIndic.Height = GridLength.Auto;
            ActivIndic.IsRunning = true;
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");

            if (_interestsviewModel.PublicInterests.Count != 0) //if the public collection was already loaded
            {
                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;
                CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests;
                TypePicker.ItemsSource = PublicEventTypeArray;
            }
            else //if the public collection is empty
            {
                // Both lists are unbound during the load so neither shows stale items while the
                // spinner runs.
                CollectionPublicEvents.ItemsSource = null; //Cleaning up view
                CollectionPrivateEvents.ItemsSource = null;

                _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                _interestsviewModel.lastId = Guid.Empty;

                await _interestsviewModel.ExecuteLoadPublicInterestsCommand(); //public method to render public events
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty) == "Login again") { await Navigation.PushPopupAsync(new PopUpPageLogin(), true); }

                //Stop the loading 
                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;

                //Bind the collection
                CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests;
                TypePicker.ItemsSource = PublicEventTypeArray;

                if (_interestsviewModel.PublicInterests.Count == 0) //if there is no events
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowNotFound.Height = 100;
                    NoEventFound1.Text = "Oops! No interests found!";
                    NoEventFound2.Text = "Browse events here!";
                }
            }
        }


        //When the toggle changes it will came from here and load the public or private collection
        public async void LoadPrivateInterests(object sender, EventArgs e)
        {
            // The toggle's new state picks the branch; each branch clears the not-found row, swaps
            // which list row has height and visibility, and stores the mode before reusing or
            // loading.
            if (PrivateEventsToggled.IsToggled == false) //public
            {
                TypePicker.ItemsSource = PublicEventTypeArray; //fix helper event types

                //Cleaning noevent found
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = 0;

                RowCollectionPrivate.Height = 0;
                RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);
                CollectionPrivateEvents.IsEnabled = false;
                CollectionPrivateEvents.IsVisible = false;
                CollectionPublicEvents.IsEnabled = true;
                CollectionPublicEvents.IsVisible = true;

                RowActivityIndic.Height = GridLength.Auto;
                ActivIndic.IsRunning = true;
                CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");

                //If you already have events on the public collection
                if (_interestsviewModel.ExecuteCheckPublicInterestsCommand())
                {
                    //Finish the loading stuff
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;

                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests;
                }
                else //if the public collection is empty
                {
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", String.Empty));

                    CollectionPublicEvents.ItemsSource = null; //Clean up view
                    CollectionPrivateEvents.ItemsSource = null;

                    _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    _interestsviewModel.lastId = Guid.Empty;

                    await _interestsviewModel.ExecuteLoadPublicInterestsCommand();
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty) == "Login again") { await Navigation.PushPopupAsync(new PopUpPageLogin(), true); }

                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;

                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests;


                    if (_interestsviewModel.PublicInterests.Count == 0)
                    {
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowNotFound.Height = 100;
                        NoEventFound1.Text = "Oops! No interests found!";
                        NoEventFound2.Text = "Browse events here!";
                    }
                }
            }

            else if (PrivateEventsToggled.IsToggled) //if private toggle is on
            {
                // The private branch does not show or stop the spinner; only the row sizes,
                // visibility and binding change.
                TypePicker.ItemsSource = PrivateEventTypeArray; //fix helper main event types

                //Cleaning noevent found
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = 0;

                RowCollectionPublic.Height = 0;
                RowCollectionPrivate.Height = new GridLength(1, GridUnitType.Star);
                CollectionPrivateEvents.IsEnabled = true;
                CollectionPrivateEvents.IsVisible = true;
                CollectionPrivateEvents.IsEnabled = true;
                CollectionPublicEvents.IsEnabled = false;
                CollectionPublicEvents.IsVisible = false;

                CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Private");

                //If you already have events on the private collection
                if (_interestsviewModel.ExecuteCheckPrivateInterestsCommand())
                {
                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests;
                }
                else //if the private collection is empty
                {
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", String.Empty));

                    CollectionPublicEvents.ItemsSource = null; //Clean up view
                    CollectionPrivateEvents.ItemsSource = null;

                    _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    _interestsviewModel.lastId = Guid.Empty;

                    await _interestsviewModel.ExecuteLoadPrivateInterestsCommand();
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty) == "Login again") { await Navigation.PushPopupAsync(new PopUpPageLogin(), true); }

                    // The loaded private collection is bound even if it came back empty, then the
                    // not-found row explains the empty list.
                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests;


                    if (_interestsviewModel.PrivateInterests.Count == 0)
                    {
                        RowNotFound.Height = 100;
                        NoEventFound1.Text = "Oops! No interests found!";
                        NoEventFound2.Text = "Browse events here!";
                    }

                }
            }
        }


        public async void CreateEvent(object sender, EventArgs eventArgs)
        {
            // The create page is wrapped in its own NavigationPage and pushed modally, giving it a
            // navigation stack separate from this page's.
            await Navigation.PushModalAsync(
                    new NavigationPage(new CreateEvent()));
        }



        async void StartCitySearch(object sender, EventArgs eventArgs)
        {
            var page = new PopUpPageCitySearch();
            // FilterCity runs when the popup disappears, by which point a chosen city may have
            // reached EntCitySearch through the PopUpCity message.
            page.Disappearing += (sender2, e2) =>
            {
                FilterCity();
            };
            //pop up page of city servise
            await Navigation.PushPopupAsync(page, true);
        }
        /// <summary>
        /// Filters the visible list by the city entry's text and shows the clear-filters button;
        /// when the text is null nothing changes.
        /// </summary>
        void FilterCity()
        {
            if (EntCitySearch.Text != null)
            {
                //Cleaning noevent found
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = 0;

                //To enable button clear this filter option
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                //Filter by city for public and private
                if (PrivateEventsToggled.IsToggled == false)//public
                {
                    // An item is kept when the entry's text contains its CityState: text "Austin,
                    // TX" keeps an item whose CityState is "Austin, TX". The Where query is
                    // deferred, so it reads EntCitySearch.Text again whenever the list enumerates
                    // it.
                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests.Where(u => EntCitySearch.Text.Contains(u.CityState));
                    // Counting enumerates the filtered query once to decide whether the not-found
                    // message is needed.
                    var i = CollectionPublicEvents.ItemsSource.Cast<Object>().Count();
                    if (i == 0)
                    {
                        RowNotFound.Height = 100;
                        NoEventFound1.Text = "Oops! No public events found!";
                        NoEventFound2.Text = "What about creating one?";
                    }
                }
                else if (PrivateEventsToggled.IsToggled == true)//private
                {
                    // The same containment filter applied to the private collection, with its own
                    // not-found wording.
                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests.Where(u => EntCitySearch.Text.Contains(u.CityState));
                    var k = CollectionPrivateEvents.ItemsSource.Cast<Object>().Count();
                    if (k == 0)
                    {
                        RowNotFound.Height = 100;
                        NoEventFound1.Text = "Oops! No private events found!";
                        NoEventFound2.Text = "What about creating one?";
                    }
                }
            }
        }
    }
}

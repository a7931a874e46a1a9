/*
 * Loads and filters ItemsPage's event lists, showing public or private events as
 * PrivateEventsToggled says. A list the view model already holds is reused. Otherwise lastDate and
 * lastId are reset and a backend load runs, and a ResponseCode of "Login again" opens a login
 * popup whose closing repeats the load. Filters work in two steps: picking a city, date, time or
 * type sets filters on the view model and swaps the clear button for the apply button, and
 * ApplyFiltersClicked loads with them and swaps back. ClearFiltersClicked undoes every filter and
 * reloads through LoadPrivateEvents, while a keyword search loads at once.
 */
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class ItemsPage : ContentPage
    {
        /// <summary>
        /// Public-mode handler. It hides the not-found labels through Opacity, gives the public row
        /// auto height and starts the indicator, then reuses or loads the list.
        /// </summary>
        public async void GetEvents(object sender, EventArgs e)
        {
            NoEventFound1.Opacity = 0;
            NoEventFound2.Opacity = 0;
            RowNotFound.Height = new GridLength(0);
            RowCollectionPrivate.Height = new GridLength(0);
            RowCollectionPublic.Height = new GridLength(1, GridUnitType.Auto);
            RowActivityIndic.Height = GridLength.Auto;
            ActivIndic.IsRunning = true;

            //update settings so other pages that support private and public modes can know what user view is selected by user
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");

            if (_viewModel.PublicEvents.Count != 0)   //Local cached data
            {
                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;
                CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
            }
            else   //No local cached data
            {
                // Both lists are unbound while the load runs, so neither shows old entries.
                CollectionPublicEvents.ItemsSource = null;
                CollectionPrivateEvents.ItemsSource = null;
                
                // The load starts from now and Guid.Empty. false with "none" and "none" means no
                // filter, the same values ClearFiltersClicked restores.
                _viewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                _viewModel.lastId = Guid.Empty;
                await _viewModel.ExecuteLoadPublicEventsCommand(false, "none", "none");  //Load public events from backend
                
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    PopUpPageLogin popUpPageLogin = new PopUpPageLogin();
                    // When the popup closes, LoginPageIsShown is cleared and the unfiltered load
                    // is repeated.
                    popUpPageLogin.Disappearing += async (sender2, e2) =>
                    {
                        LoginPageIsShown = false;
                        await _viewModel.ExecuteLoadPublicEventsCommand(false, "none", "none");  //Load public events from backend
                    };
                    await Navigation.PushPopupAsync(popUpPageLogin);  //Go to login page
                }

                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;
                CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
                // The labels were hidden by zero opacity, so they are made opaque again along with
                // their text.
                if (_viewModel.PublicEvents.Count == 0)
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Opacity = 1;
                    NoEventFound2.Opacity = 1;
                    NoEventFound1.Text = "Oops! No public events found!";
                    NoEventFound2.Text = "What about creating one?";

                }
            }
        }
        
        /// <summary>
        /// Picks public or private mode from the toggle and fills the matching list, deciding first
        /// whether the user counts as a guest.
        /// </summary>
        public async void LoadPrivateEvents(object sender, EventArgs e)
        {
            NoEventFound1.Opacity = 0;
            NoEventFound2.Opacity = 0;
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = new GridLength(0);
            CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty);  //the login checks below answer this load only
            try
            {
                // A missing or malformed user_id makes Guid.Parse throw, which leaves userId at
                // Guid.Empty. Later checks in this method and in the keyword search compare
                // against that.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;  //User is not signed up or logged in
            }

            if (PrivateEventsToggled.IsToggled == false)  //Load public events
            {
                TypePicker.ItemsSource = PublicEventTypeArray;
                NoEventFound1.Opacity = 0;
                NoEventFound2.Opacity = 0;
                RowNotFound.Height = new GridLength(0);
                RowCollectionPrivate.Height = new GridLength(0);
                RowCollectionPublic.Height = new GridLength(1, GridUnitType.Auto);
                RowActivityIndic.Height = GridLength.Auto;
                ActivIndic.IsRunning = true;

                //update settings so other pages that support private and public modes can know what user view is selected by user
                CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");

                if (_viewModel.ExecuteCheckPublicEventsCommand())  //Load public events from local cache
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
                }
                else  //No local cached data
                {
                    // SessionUserId records whose data the coming load is for.
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty));
                    CollectionPublicEvents.ItemsSource = null;
                    CollectionPrivateEvents.ItemsSource = null;
                    
                    // A guest gets a public load only when the view model's city and state are
                    // both non-null. After ClearFiltersClicked with no stored preferences both are
                    // empty strings, not null, so the load still runs.
                    if (userId == Guid.Empty)
                    {
                        //load public events near the user
                        if (_viewModel.user_City != null && _viewModel.user_State != null)
                        {
                            _viewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                            _viewModel.lastId = Guid.Empty;
                            await _viewModel.ExecuteLoadPublicEventsCommand(false, "none", "none");  //Load public events from backend
                           
                            // On "Login again" only the popup is shown here. The list is bound in
                            // the else branch, and only when the load returned events.
                            if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                            {
                                PopUpPageLogin popUpPageLogin = new PopUpPageLogin();
                                popUpPageLogin.Disappearing += async (sender2, e2) =>
                                {
                                    LoginPageIsShown = false;
                                    await _viewModel.ExecuteLoadPublicEventsCommand(false, "none", "none");  //Load public events from backend
                                };
                                await Navigation.PushPopupAsync(popUpPageLogin);  //Go to login page
                            }
                            else
                            {
                                if (_viewModel.PublicEvents.Count > 0)
                                {
                                    RowActivityIndic.Height = new GridLength(0);
                                    ActivIndic.IsRunning = false;
                                    CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
                                }
                                else //no public events found (near user)
                                {
                                    NoPublicEventsFound();
                                }
                            }
                        }
                        else //no public events found (near user)
                        {
                            NoPublicEventsFound();
                        }
                    }
                    else //logged user
                    {
                        // A logged-in user loads without the city check, and the steps after the
                        // load match the guest branch.
                        _viewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                        _viewModel.lastId = Guid.Empty;
                        await _viewModel.ExecuteLoadPublicEventsCommand(false, "none", "none");  //Load public events from backend

                        if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        {
                            PopUpPageLogin popUpPageLogin = new PopUpPageLogin();
                            popUpPageLogin.Disappearing += async (sender2, e2) =>
                            {
                                LoginPageIsShown = false;
                                await _viewModel.ExecuteLoadPublicEventsCommand(false, "none", "none");  //Load public events from backend
                            };
                            await Navigation.PushPopupAsync(popUpPageLogin);  //Go to login page
                        }
                        else
                        {
                            if (_viewModel.PublicEvents.Count > 0)
                            {
                                RowActivityIndic.Height = new GridLength(0);
                                ActivIndic.IsRunning = false;
                                CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
                            }
                            else //no public events found
                            {
                                NoPublicEventsFound();
                            }
                        }
                    }
                }
            }
            else if (PrivateEventsToggled.IsToggled)  //Load private events
            {
                // Private mode collapses the public row and gives the private row all remaining
                // height.
                ActivIndic.IsRunning = true;
                TypePicker.ItemsSource = PrivateEventTypeArray;
                NoEventFound1.Opacity = 0;
                NoEventFound2.Opacity = 0;
                RowNotFound.Height = new GridLength(0);
                RowCollectionPublic.Height = new GridLength(0);
                RowCollectionPrivate.Height = new GridLength(1, GridUnitType.Star);
                CollectionPrivateEvents.IsEnabled = true;

                //update settings so other pages that support private and public modes can know what user view is selected by user
                CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Private");

                if (_viewModel.ExecuteCheckPrivateEventsCommand())  //Load private events from local cache
                {

                    CollectionPrivateEvents.ItemsSource = _viewModel.PrivateEvents;
                    ActivIndic.IsRunning = false;
                }
                else  //No local cached data
                {
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty));
                    CollectionPublicEvents.ItemsSource = null;
                    CollectionPrivateEvents.ItemsSource = null;

                    _viewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    _viewModel.lastId = Guid.Empty;
                    await _viewModel.ExecuteLoadPrivateEventsCommand(false, "none", "none");  //Load private events from backend

                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    {
                        PopUpPageLogin popUpPageLogin = new PopUpPageLogin();
                        popUpPageLogin.Disappearing += async (sender2, e2) =>
                        {
                            LoginPageIsShown = false;
                            await _viewModel.ExecuteLoadPrivateEventsCommand(false, "none", "none");  //Load private events from backend
                        };
                        await Navigation.PushPopupAsync(popUpPageLogin);  //Go to login page
                    }

                    CollectionPrivateEvents.ItemsSource = _viewModel.PrivateEvents;
               
                    // The message for an empty private list depends on userId. A guest sees only
                    // the first label, asking them to sign up or log in. A known user sees both
                    // labels, inviting them to create an event.
                    if (_viewModel.PrivateEvents.Count == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        if (userId != Guid.Empty)
                        {
                            NoEventFound1.Opacity = 1;
                            NoEventFound2.Opacity = 1;
                            NoEventFound1.Text = "Oops! No private events found!";
                            NoEventFound2.Text = "What about creating one?";

                        }
                        else
                        {
                            NoEventFound1.Opacity = 1;
                            NoEventFound1.Text = "Please sign up or login to see private events";
                        }

                    }
                    // The indicator stops on every reload path of the private branch, including
                    // after the login popup is pushed.
                    ActivIndic.IsRunning = false;
                }
            }
        }
        
        /// <summary>
        /// Navigates to the Shell route named CreateEvent, which must be registered with Shell for
        /// GoToAsync to succeed.
        /// </summary>
        public async void CreateEvent(object sender, EventArgs eventArgs)
        {
                await Shell.Current.GoToAsync($"CreateEvent");
        }

        /// <summary>
        /// FilterCity runs once the city popup disappears, reading whatever text EntCitySearch
        /// holds at that point.
        /// </summary>
        private async void StartCitySearch(object sender, EventArgs eventArgs)
        {
            PopUpPageCitySearch popUpPageCitySearch = new PopUpPageCitySearch();
            popUpPageCitySearch.Disappearing += (sender2, e2) =>
            {
                FilterCity();
            };
            await Navigation.PushPopupAsync(popUpPageCitySearch);
        }

        /// <summary>
        /// Stages a city filter without loading, skipping null text and the placeholder. The text
        /// is split on commas and needs at least two parts. It is staged only when the trimmed city
        /// or state differs from the view model's. "Denver, CO" gives "Denver" and "CO", "Denver,
        /// CO, USA" uses its first two parts, and "Denver" alone is ignored.
        /// </summary>
        private async void FilterCity()
        {
            if (EntCitySearch.Text != null && EntCitySearch.Text !="City, State")
            {
                string[] CityState = EntCitySearch.Text.Split(',');
                if (CityState != null && CityState.Length > 1 && (CityState[0].Trim() != _viewModel.user_City || CityState[1].Trim() != _viewModel.user_State))
                {
                    // The clear button is collapsed to zero opacity and width, and the apply
                    // button is shown at 75 units, so nothing loads until apply is pressed.
                    ButtonClearFilters.IsEnabled = false;
                    ButtonClearFilters.Opacity = 0;
                    ButtonClearFilters.WidthRequest = 0;

                    ButtonApplyFilters.IsEnabled = true;
                    ButtonApplyFilters.Opacity = 1;
                    ButtonApplyFilters.WidthRequest = 75;

                    _viewModel.user_City = CityState[0].Trim();
                    _viewModel.user_State = CityState[1].Trim();
                    // lastDate and lastId are reset as before a fresh load, and filters is set for
                    // ApplyFiltersClicked to pass on.
                    _viewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    _viewModel.lastId = Guid.Empty;
                    _viewModel.filters = true;
                }
            }
        }

        /// <summary>
        /// Loads the current mode with the staged filter flag, time and type. lastId is reset but
        /// lastDate is kept, so a date chosen in SelectedDate is what the load receives. On success
        /// the matching row takes all the space. With no results both rows collapse and the
        /// not-found row shows.
        /// </summary>
        private async void ApplyFiltersClicked(System.Object sender, System.EventArgs e)
        {
            ActivIndic.IsRunning = true;
            NoEventFound1.Opacity = 0;
            NoEventFound2.Opacity = 0;
            RowNotFound.Height = new GridLength(0);

            if (PrivateEventsToggled.IsToggled == false)  //Public Filters
            {
                _viewModel.lastId = Guid.Empty;
                await _viewModel.ExecuteLoadPublicEventsCommand(_viewModel.filters, _viewModel.event_time, _viewModel.event_type);
                if (_viewModel.PublicEvents.Count > 0)
                {
                    CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
                    RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);
                    RowCollectionPrivate.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowActivityIndic.Height = new GridLength(0);
                }
                else
                {
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Opacity = 1;
                    NoEventFound2.Opacity = 1;
                    NoEventFound1.Text = "Oops! No public events found!";
                    NoEventFound2.Text = "What about creating one?";
                    ActivIndic.IsRunning = false;
                    RowActivityIndic.Height = new GridLength(0);
                    RowCollectionPublic.Height = new GridLength(0);
                    RowCollectionPrivate.Height = new GridLength(0);
                }
            }
            else if (PrivateEventsToggled.IsToggled)  //Private Filters
            {
                _viewModel.lastId = Guid.Empty;
                await _viewModel.ExecuteLoadPrivateEventsCommand(_viewModel.filters, _viewModel.event_time, _viewModel.event_type);
                if (_viewModel.PrivateEvents.Count > 0)
                {
                    CollectionPrivateEvents.ItemsSource = _viewModel.PrivateEvents;
                    RowCollectionPrivate.Height = new GridLength(1, GridUnitType.Star);
                    RowCollectionPublic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowActivityIndic.Height = new GridLength(0);
                }
                else
                {
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Opacity = 1;
                    NoEventFound2.Opacity = 1;
                    NoEventFound1.Text = "Oops! No private events found!";
                    NoEventFound2.Text = "What about creating one?";
                    ActivIndic.IsRunning = false;
                    RowActivityIndic.Height = new GridLength(0);
                    RowCollectionPublic.Height = new GridLength(0);
                    RowCollectionPrivate.Height = new GridLength(0);
                }
            }
           
            // After any apply, with or without results, the clear button returns at 100 units and
            // apply stays hidden until another filter is staged.
            ButtonClearFilters.IsEnabled = true;
            ButtonClearFilters.Opacity = 1;
            ButtonClearFilters.WidthRequest = 100;

            ButtonApplyFilters.IsEnabled = false;
            ButtonApplyFilters.Opacity = 0;
            ButtonApplyFilters.WidthRequest = 0;

        }

        /// <summary>
        /// Restores every filter to its default and reloads. Controls are reset first. Then the
        /// view model's lists, filters flag and the "none" time and type used by unfiltered loads
        /// are reset. Finally city and state are read back from the user_City and user_State
        /// preferences, or stay empty strings when those keys are absent.
        /// </summary>
        private void ClearFiltersClicked(System.Object sender, System.EventArgs e)
        {
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.Opacity = 0;
            ButtonClearFilters.WidthRequest = 0;

            ButtonApplyFilters.IsEnabled = false;
            ButtonApplyFilters.Opacity = 0;
            ButtonApplyFilters.WidthRequest = 0;

            EntCitySearch.Text = "City, State";
            TimePicker.SelectedIndex = -1;
            TypePicker.SelectedIndex = -1;
            DatePicker.Date = DatePicker.MinimumDate;
            _viewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
            SearchKeywords.Text = string.Empty;
            _viewModel.keywords = string.Empty;
            NoEventFound1.Opacity = 0;
            NoEventFound2.Opacity = 0;
            RowNotFound.Height = new GridLength(0);
            PrivateEventsToggled.IsToggled = false;

            CollectionPublicEvents.ItemsSource = null;
            CollectionPrivateEvents.ItemsSource = null;
            _viewModel.PublicEvents.Clear();
            _viewModel.PrivateEvents.Clear();
            _viewModel.filters = false;
            _viewModel.event_type = "none";
            _viewModel.event_time = "none";

            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.Opacity = 0;
            ButtonClearFilters.WidthRequest = 0;

            ButtonApplyFilters.IsEnabled = false;
            ButtonApplyFilters.Opacity = 0;
            ButtonApplyFilters.WidthRequest = 0;

            _viewModel.user_City = string.Empty;
            _viewModel.user_State = string.Empty;
            if (Xamarin.Essentials.Preferences.ContainsKey("user_City"))
            {
                _viewModel.user_City = Xamarin.Essentials.Preferences.Get("user_City", string.Empty);
            }
            if (Xamarin.Essentials.Preferences.ContainsKey("user_State"))
            {
                _viewModel.user_State= Xamarin.Essentials.Preferences.Get("user_State", string.Empty);
            }
            // Calls the toggle handler directly with this click's sender and arguments, and with
            // the toggle now off it takes the public branch.
            LoadPrivateEvents(sender, e);
        }

        /// <summary>
        /// Stages the picked date without loading. Date drops the time of day, so lastDate holds
        /// that day at 12:00:00 AM in the page's format.
        /// </summary>
        private void SelectedDate(System.Object sender, System.EventArgs e)
        {
            NoEventFound1.Opacity = 0;
            NoEventFound2.Opacity = 0;
            RowNotFound.Height = new GridLength(0);

            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.Opacity = 0;
            ButtonClearFilters.WidthRequest = 0;

            ButtonApplyFilters.IsEnabled = true;
            ButtonApplyFilters.Opacity = 1;
            ButtonApplyFilters.WidthRequest = 75;

            _viewModel.filters = true;
            _viewModel.lastDate = DatePicker.Date.Date.ToString("MM/dd/yyyy hh:mm:ss tt");
        }

        private void TimePickerClicked(System.Object sender, System.EventArgs e)
        {
            // Index -1 means nothing is selected, as after ClearFiltersClicked sets it. The guard
            // keeps SelectedItem.ToString from running when there is no selection.
            if (TimePicker.SelectedIndex != -1)
            {
                NoEventFound1.Opacity = 0;
                NoEventFound2.Opacity = 0;
                RowNotFound.Height = new GridLength(0);

                ButtonClearFilters.IsEnabled = false;
                ButtonClearFilters.Opacity = 0;
                ButtonClearFilters.WidthRequest = 0;

                ButtonApplyFilters.IsEnabled = true;
                ButtonApplyFilters.Opacity = 1;
                ButtonApplyFilters.WidthRequest = 75;

                _viewModel.filters = true;
                _viewModel.event_time = TimePicker.SelectedItem.ToString();
            }
        }

        private void TypePickerClicked(System.Object sender, System.EventArgs e)
        {
            // Same staging for the type. The picker holds PublicEventTypeArray or
            // PrivateEventTypeArray, depending on the mode LoadPrivateEvents set.
            if (TypePicker.SelectedIndex != -1)
            {
                NoEventFound1.Opacity = 0;
                NoEventFound2.Opacity = 0;
                RowNotFound.Height = new GridLength(0);

                ButtonClearFilters.IsEnabled = false;
                ButtonClearFilters.Opacity = 0;
                ButtonClearFilters.WidthRequest = 0;

                ButtonApplyFilters.IsEnabled = true;
                ButtonApplyFilters.Opacity = 1;
                ButtonApplyFilters.WidthRequest = 75;

                _viewModel.filters = true;
                _viewModel.event_type = TypePicker.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// A keyword search loads immediately instead of staging. The clear button is shown and
        /// apply hidden before the load, and null text stops there.
        /// </summary>
        private async void StartSearchKeywords(System.Object sender, System.EventArgs e)
        {
            NoEventFound1.Opacity = 0;
            NoEventFound2.Opacity = 0;
            RowNotFound.Height = new GridLength(0);

            ButtonClearFilters.IsEnabled = true;
            ButtonClearFilters.Opacity = 1;
            ButtonClearFilters.WidthRequest = 100;

            ButtonApplyFilters.IsEnabled = false;
            ButtonApplyFilters.Opacity = 0;
            ButtonApplyFilters.WidthRequest = 0;

            if (SearchKeywords.Text != null)
            {
                if (PrivateEventsToggled.IsToggled == false)  //Public search by keywords
                {
                    _viewModel.lastId = Guid.Empty;
                    await _viewModel.ExecuteLoadPublicEventsKeywordsCommand(SearchKeywords.Text);
                    if (_viewModel.PublicEvents.Count > 0)
                    {
                        CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
                        RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);
                        RowCollectionPrivate.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowActivityIndic.Height = new GridLength(0);
                        // City and state are emptied after a successful search, so any later city
                        // pick differs from them and FilterCity stages it.
                        _viewModel.user_City = string.Empty;
                        _viewModel.user_State = string.Empty;

                    }
                    else
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Opacity = 1;
                        NoEventFound2.Opacity = 1;
                        NoEventFound1.Text = "Oops! No public events found!";
                        NoEventFound2.Text = "What about creating one?";
                        RowCollectionPublic.Height = new GridLength(0);
                        RowCollectionPrivate.Height = new GridLength(0);

                    }
                }
                else if (PrivateEventsToggled.IsToggled)  //Private search by keywords
                {
                    _viewModel.lastId = Guid.Empty;
                    await _viewModel.ExecuteLoadPrivateEventsKeywordsCommand(SearchKeywords.Text);  //Load private events from backend
                    if (_viewModel.PrivateEvents.Count > 0)
                    {
                        CollectionPrivateEvents.ItemsSource = _viewModel.PrivateEvents;
                        RowCollectionPrivate.Height = new GridLength(1, GridUnitType.Star);
                        RowCollectionPublic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowActivityIndic.Height = new GridLength(0);
                        _viewModel.user_City = string.Empty;
                        _viewModel.user_State = string.Empty;
                    }
                    else
                    {
                        RowNotFound.Height = new GridLength(100);
                        // As in LoadPrivateEvents, a guest with no results is asked to sign up or
                        // log in instead of being invited to create an event.
                        if (userId != Guid.Empty)
                        {
                            NoEventFound1.Opacity = 1;
                            NoEventFound2.Opacity = 1;
                            NoEventFound1.Text = "Oops! No private events found!";
                            NoEventFound2.Text = "What about creating one?";
                            RowCollectionPublic.Height = new GridLength(0);
                            RowCollectionPrivate.Height = new GridLength(0);

                        }
                        else
                        {
                            NoEventFound1.Opacity = 1;
                            NoEventFound1.Text = "Please sign up or login to see private events";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Goes to the same CreateEvent Shell route, for the tap gesture.
        /// </summary>
        private async void TapCreateEvent(System.Object sender, System.EventArgs e)
        {
            await Shell.Current.GoToAsync("CreateEvent");
        }
    }
}

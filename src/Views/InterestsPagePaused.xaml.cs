/*
 * Shows the signed-in user's paused public interests in a collection view, loaded through
 * InterestsViewModel, and lets the user narrow the shown list by city, time of day, date or event
 * type. OnAppearing and GetEvents either reuse the view model's PausedPublicInterests or reset its
 * paging cursor (lastDate, lastId) and fetch a first page. After that, an ItemAppearing handler
 * fetches more pages as the user nears the end of the list. Each filter replaces
 * CollectionPublicEvents.ItemsSource with a LINQ query over that same list, shows the not-found
 * row when the query is empty and reveals the clear button; ClearFiltersClicked binds the
 * unfiltered list again. MessagingCenter messages from elsewhere clear the lists, set or reset the
 * city entry, or force a reload, while the settings keys PublicPrivate, ResponseCode and
 * SessionUserId hold state across loads.
 */
using FenleRen.Services;
using FenleRen.Models;
using FenleRen.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.UI.Views;
using Plugin.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class InterestsPagePaused : ContentPage
    {
        ObservableCollection<CityPrediction> AddressCollection = new ObservableCollection<CityPrediction>();
        public int countswitch = 1;
        /// <summary>
        /// Given to TypePicker on each appearance and in GetEvents; TypePickerClicked compares the
        /// chosen string exactly with each item's EventType, so spelling and case here must match
        /// the stored types.
        /// </summary>
        public string[] PublicEventTypeArray = { "Music", "Comedy", "Outdoors", "Movies", "Arts", "Community", "Group classes", "Sporting events", "Book clubs", "Festivals", "Other" };
        public string[] PrivateEventTypeArray = { "Music", "Bars", "Clubbing", "Movies", "Arts", "Outdoors", "Restaurants", "Book Clubs", "Sports", "Parks", "Other" };
        public Command LoadPublicInterestsCommand;
        public Command EventTapped;
        /// <summary>
        /// One view model for the page's whole lifetime; it is the BindingContext and owns
        /// PausedPublicInterests together with the lastDate/lastId cursor that paged loads start
        /// from.
        /// </summary>
        InterestsViewModel _interestsviewModel;
        /// <summary>
        /// OnAppearing runs every time the page is shown, so this flag attaches the infinite-scroll
        /// handler only once; without it, each appearance would add another handler and one scroll
        /// could start several page loads.
        /// </summary>
        bool itemAppearingHooked;

        public InterestsPagePaused()
        {
            InitializeComponent();
            _interestsviewModel = new InterestsViewModel();
            DatePicker.MinimumDate = DateTime.Today;                                        //set celendar to min. date = today
            ButtonClearFilters.IsEnabled = false;                                           //reset button for filters
            ButtonClearFilters.IsVisible = false;
            RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);              //remove low collectionview height

            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)  //adjust collection width for tablet/desktop/TV
            {
                CollectionPublicEvents.HorizontalOptions = LayoutOptions.Center;
            }

                // Starts ResponseCode empty, so the 'Login again' check after a load cannot fire
                // on a value left from before this page was created.
                CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public", null);
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty, null);
                BindingContext = _interestsviewModel;
            CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;
            AddressCollection = new ObservableCollection<CityPrediction>();

            NavigationPage.SetHasBackButton(this, false);                              //back button disable

            //subscribe to messages
            MessagingCenter.Subscribe<SelectedCity>(this, "PopUpCity", (value) =>        //subscribing to the "City Selected" message from PopPageCitySearch
            {
                var CityChosen = value.Myvalue;
                EntCitySearch.Text = CityChosen;
            });

            // ClearFiltersClicked sends this message itself, so on a clear the placeholder is
            // written here a second time.
            MessagingCenter.Subscribe<string>(this, "ResetEntCitySearch", (value) =>   // reset City filter if must
            {
                EntCitySearch.Text = "City, State";
            });

            MessagingCenter.Subscribe<string>(this, "NewLogin", (value) =>    //clear lists for new login
            {
                _interestsviewModel.ClearLists();
            });

            MessagingCenter.Subscribe<string>(this, "ProfileDeleted", (value) =>   //clear lists after profile deletion
            {
                _interestsviewModel.ClearLists();
            });

            MessagingCenter.Subscribe<string>(this, "ReloadCvPausedPublic", (value) => //reload public interests after pause/resume
            {
                // Resets the view model and detaches the list so the view drops its old items. It
                // then calls the page's OnAppearing directly to go through the same check-or-load
                // path as a normal appearance, which calls the view model's OnAppearing once more.
                _interestsviewModel.OnAppearing();                    //OnAppearing within the viewmodel resets lastdate and lastID
                CollectionPublicEvents.ItemsSource = null;
                OnAppearing();
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            _interestsviewModel.OnAppearing();
            // Clears any earlier selection so a previously tapped item is not still shown as
            // selected on return.
            CollectionPublicEvents.SelectedItem = null;
            TypePicker.ItemsSource = PublicEventTypeArray;

            // The loaded list is reused only when the view model's check passes and the
            // SessionUserId setting equals the current user_id preference; when another user has
            // signed in, the load branch runs instead and the previous user's list is not shown.
            if (_interestsviewModel.ExecuteCheckPausedPublicInterestsCommand() & CrossSettings.Current.GetValueOrDefault("SessionUserId", string.Empty) == Preferences.Get("user_id", string.Empty))
            {

                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;
                
            }
            else
            {
                // Records the current user so the next appearance can take the reuse branch above.
                CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty), null);
                // Resets the paging cursor before the first page is requested: the current time in
                // 12-hour MM/dd/yyyy hh:mm:ss tt form and an empty Guid.
                _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                _interestsviewModel.lastId = Guid.Empty;
                await _interestsviewModel.ExecuteLoadPausedPublicInterestsCommand();
                // The load leaves its outcome in the ResponseCode setting; 'Login again' opens the
                // login popup over this page, and the list is still bound below whatever the
                // outcome.
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                }

                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;

                CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;

                // A height of 100 makes the not-found row visible; the filters and GetEvents set
                // it back to 0.
                if (_interestsviewModel.PausedPublicInterests.Count == 0)                                            //if no results show no event found
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Text = $"Oops! No interests found!";
                    NoEventFound2.Text = $"Browse events here!";
                }
            }

            if (itemAppearingHooked)
            {
                return;
            }
            itemAppearingHooked = true;

            CollectionPublicEvents.ItemAppearing += async (sender, e) =>
            {
                // Guards the index below, since an empty list has no fifth-from-last item.
                if (_interestsviewModel.PausedPublicInterests.Count == 0)
                {
                    return;
                }
                //take the current item and see if it's 5 items from bottom and if so load more
                if (_interestsviewModel.PausedPublicInterests.Count >= 5 && e.Item as CollectionPublicInt == _interestsviewModel.PausedPublicInterests[_interestsviewModel.PausedPublicInterests.Count - 5])     //Infinity Scroll
                {
                    await _interestsviewModel.ExecuteLoadMorePausedPublicInterestsCommand();
                }
            };
        }

        /// <summary>
        /// Makes the collection and spinner visible, then either binds the list already held or,
        /// when it is empty, resets the cursor and loads the first page, with the same login and
        /// not-found handling as OnAppearing. Unlike OnAppearing, it decides on the list's count
        /// alone, without the session-user check.
        /// </summary>
        public async void GetEvents(object sender, EventArgs e)                                        //Switch to Public Events
        {
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = new GridLength(0);
            RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);
            CollectionPublicEvents.IsEnabled = true;
            CollectionPublicEvents.IsVisible = true;
            RowActivityIndic.Height = GridLength.Auto;                          //activate activity indicator
            ActivIndic.IsRunning = true;
            
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public", null);

            if (_interestsviewModel.PausedPublicInterests.Count != 0)
            {
                RowActivityIndic.Height = new GridLength(0);                    //remove activ indicator
                ActivIndic.IsRunning = false;
                CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;
                TypePicker.ItemsSource = PublicEventTypeArray;
            }
            else
            {
                // Detached during the await so the view shows nothing stale while loading.
                CollectionPublicEvents.ItemsSource = null;
                _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                _interestsviewModel.lastId = Guid.Empty;
                await _interestsviewModel.ExecuteLoadPausedPublicInterestsCommand();
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                }

                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;

                CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;
                TypePicker.ItemsSource = PublicEventTypeArray;

                if (_interestsviewModel.PausedPublicInterests.Count == 0)                                            //if no results show no event found
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Text = $"Oops! No interests found!";
                    NoEventFound2.Text = $"Browse events here!";
                }
            }
        }

        public async void CreateEvent(object sender, EventArgs eventArgs)
        {
            await Navigation.PushModalAsync(new NavigationPage(new CreateEvent()));      //open the create event page
        }

        async void StartCitySearch(object sender, EventArgs eventArgs)
        {
            PopUpPageCitySearch popUpCity = new PopUpPageCitySearch();                        //assigning the popup page class to a variable

            // Filtering waits until the popup closes and reads whatever EntCitySearch holds then,
            // whether a chosen city or the 'City, State' placeholder.
            popUpCity.Disappearing += (sender2, e2) =>                                    //filter cities after done
            {
                FilterCity();
            };

            await Navigation.PushPopupAsync(popUpCity, true);                        //open the city seratch popup
        }

        void FilterCity()                                                              //filter results by city
        {
            // Only null text skips filtering; the 'City, State' placeholder is not null, so it is
            // filtered on like any other text.
            if (EntCitySearch.Text != null)
            {
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = new GridLength(0);                            //reset filters
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                // Keeps items whose CityState occurs inside the entry text, not the other way
                // round: entry 'Austin, TX' matches an item with CityState 'Austin' or 'Austin,
                // TX'. The Where is deferred, so it runs against PausedPublicInterests and the
                // entry text each time it is enumerated.
                CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests.Where(u => EntCitySearch.Text.Contains(u.CityState));

                // ItemsSource is a non-generic IEnumerable, so Cast<object>() is needed before
                // Count(); this enumerates the query once more to decide whether to show the
                // not-found row.
                if (CollectionPublicEvents.ItemsSource.Cast<object>().Count() == 0)         //if count of result = 0 then display none found
                {
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Text = $"Oops! No public events found!";
                    NoEventFound2.Text = $"What about creating one?";
                }
            }
        }

        /// <summary>
        /// Reads each item's fullTime as hour, colon, the rest, a space, then AM or PM. For '03:30
        /// PM', Split(':')[0] is '03', which parses to 3, and Split(' ')[1] is 'PM', so the item
        /// falls in Afternoon. A deselected picker (index -1, as set by ClearFiltersClicked) leaves
        /// the list untouched.
        /// </summary>
        void TimePickerClicked(object sender, EventArgs e)
        {
            if (TimePicker.SelectedIndex != -1)
            {
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = new GridLength(0);
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                if (TimePicker.SelectedItem.ToString() == "Morning")
                {
                    try
                    {
                        // Hours below 12 with AM, so 12 AM fails the below-12 test and is not a
                        // Morning item.
                        CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests.Where(u => int.Parse(u.fullTime.Split(':')[0].ToString()) < 12 & u.fullTime.Split(' ')[1] == "AM");
                    }
                    catch
                    {
                        CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;
                    }

                    if (CollectionPublicEvents.ItemsSource.Cast<object>().Count() == 0)         //if count of result = 0 then display none found
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = $"Oops! No public events found!";
                        NoEventFound2.Text = $"What about creating one?";
                    }
                }
                else if (TimePicker.SelectedItem.ToString() == "Afternoon")
                {
                    try
                    {
                        // & binds tighter than |, so this reads as hour 12 with either suffix, or
                        // hour below 5 with PM; 12 AM therefore matches Afternoon.
                        CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests.Where(u => int.Parse(u.fullTime.Split(':')[0].ToString()) == 12 | int.Parse(u.fullTime.Split(':')[0].ToString()) < 5 & u.fullTime.Split(' ')[1] == "PM");
                    }
                    catch
                    {
                        CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;
                    }

                    if (CollectionPublicEvents.ItemsSource.Cast<object>().Count() == 0)         //if count of result = 0 then display none found
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = $"Oops! No public events found!";
                        NoEventFound2.Text = $"What about creating one?";
                    }
                }
                else if (TimePicker.SelectedItem.ToString() == "Evening")
                {
                    try
                    {
                        // The strict bounds 4 < h < 8 keep 5, 6 and 7 PM.
                        CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests.Where(u => 4 < int.Parse(u.fullTime.Split(':')[0].ToString()) & int.Parse(u.fullTime.Split(':')[0].ToString()) < 8 & u.fullTime.Split(' ')[1] == "PM");
                    }
                    catch
                    {
                        CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;
                    }

                    if (CollectionPublicEvents.ItemsSource.Cast<object>().Count() == 0)         //if count of result = 0 then display none found
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = $"Oops! No public events found!";
                        NoEventFound2.Text = $"What about creating one?";
                    }

                }
                else if (TimePicker.SelectedItem.ToString() == "Night")
                {
                    try
                    {
                        // The strict bounds 7 < h < 12 keep 8 through 11 PM.
                        CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests.Where(u => 7 < int.Parse(u.fullTime.Split(':')[0].ToString()) & int.Parse(u.fullTime.Split(':')[0].ToString()) < 12 & u.fullTime.Split(' ')[1] == "PM");
                    }
                    catch
                    {
                        CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;
                    }

                    if (CollectionPublicEvents.ItemsSource.Cast<object>().Count() == 0)         //if count of result = 0 then display none found
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = $"Oops! No public events found!";
                        NoEventFound2.Text = $"What about creating one?";
                    }
                }
            }
            else return;
        }

        void SelectedDate(object sender, EventArgs e)                   //filter by date
        {
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = new GridLength(0);                            //reset filters
            ButtonClearFilters.IsEnabled = true;
            ButtonClearFilters.IsVisible = true;

            try
            {
                // Formats the picked day with the same pattern as lastDate and keeps the part
                // before the first space, MM/dd/yyyy, which must equal EventDate exactly,
                // including leading zeros. The '/' in that pattern is the current culture's date
                // separator, so a match also depends on EventDate using the same separator.
                CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests.Where(u => u.EventDate == DatePicker.Date.Date.ToString("MM/dd/yyyy hh:mm:ss tt").Split(' ')[0]);

            }
            catch
            {
                CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;
            }

            if (CollectionPublicEvents.ItemsSource.Cast<object>().Count() == 0)         //if count of result = 0 then display none found
            {
                RowNotFound.Height = new GridLength(100);
                NoEventFound1.Text = $"Oops! No public events found!";
                NoEventFound2.Text = $"What about creating one?";
            }
        }

        void TypePickerClicked(object sender, EventArgs e)              //handle Event Type Selection
        {
            if (TypePicker.SelectedIndex != -1)
            {
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = new GridLength(0);                            //reset filters
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                // Exact, case-sensitive comparison of EventType with the picked entry; a picker
                // reset to index -1 exits above without filtering.
                CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests.Where(u => u.EventType == TypePicker.SelectedItem.ToString());

                if (CollectionPublicEvents.ItemsSource.Cast<object>().Count() == 0)         //if count of result = 0 then display none found
                {
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Text = $"Oops! No public events found!";
                    NoEventFound2.Text = $"What about creating one?";
                }
            }
            else return;
        }

        void ClearFiltersClicked(object sender, EventArgs e)         //clear all filters
        {
            // Restores the placeholder, then broadcasts the reset so every subscriber to
            // ResetEntCitySearch, this page included, sets it as well.
            EntCitySearch.Text = "City, State";
            MessagingCenter.Send<string>("true", "ResetEntCitySearch");       //reset the city filter
            // Resetting the pickers may raise their change handlers; the time and type handlers
            // return at index -1, and the full list is bound again below after the date reset, so
            // no filter stays applied.
            TimePicker.SelectedIndex = -1;
            TypePicker.SelectedIndex = -1;
            DatePicker.Date = DatePicker.MinimumDate;  //reset celendar to min. date = today
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = new GridLength(0);                         //reset filters
            // Binds the unfiltered list again in place of whichever filter query was shown.
            CollectionPublicEvents.ItemsSource = _interestsviewModel.PausedPublicInterests;
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;
        }

        async void TapBrowseEvent(object sender, EventArgs e)           //tap the text to get events
        {
            // The leading '//' makes this an absolute Shell route, replacing the navigation stack
            // with the FlyoutTab route.
            await Shell.Current.GoToAsync("//FlyoutTab");
        }
    }
}

/*
 * Shows the user's past interests as a public list and a private list, switched by
 * PrivateEventsToggled through row heights and visibility. The data comes from InterestsViewModel.
 * OnAppearing, GetEvents and LoadPrivateInterests each either rebind a list the view model already
 * holds, or reset lastDate and lastId and await a fresh load. After a load, each shows a login
 * popup when the ResponseCode setting reads "Login again", and a not-found message when the list
 * is empty. OnAppearing reuses a held list only while the saved SessionUserId matches the user_id
 * preference. MessagingCenter messages from elsewhere set the city text, clear the lists or force
 * a list to rebind, and a city popup narrows the shown list by CityState.
 */
using Xamarin.Forms;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Plugin.Settings;
using System.Collections.ObjectModel;
using System;
using Xamarin.Essentials;
using FenleRen.Models;
using FenleRen.ViewModels;

namespace FenleRen.Views
{
    public partial class InterestsPagePast : ContentPage
    {
        /// <summary>
        /// Puts the page in public mode before any data arrives. The public row takes all the
        /// space, the private list is hidden with no source, and the settings read Public with an
        /// empty ResponseCode. The messaging subscriptions are made here, once per page instance,
        /// with the page as subscriber.
        /// </summary>
        public InterestsPagePast()
        {
            InitializeComponent();

            _interestsviewModel = new InterestsViewModel();
            // Only today or later can be picked, with today taken at the moment the page is built.
            DatePicker.MinimumDate = DateTime.Today;

            // In this file the clear button is shown again only by FilterCity.
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;

            RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);
            RowCollectionPrivate.Height = new GridLength(0);

            CollectionPrivateEvents.IsEnabled = false;
            CollectionPrivateEvents.IsVisible = false;
            CollectionPrivateEvents.ItemsSource = null;

            // On tablet, desktop and TV both lists are centered horizontally.
            if ((Device.Idiom == TargetIdiom.Tablet) || (Device.Idiom == TargetIdiom.Desktop) || (Device.Idiom == TargetIdiom.TV))
            {
                CollectionPublicEvents.HorizontalOptions = (LayoutOptions.Center);
                CollectionPrivateEvents.HorizontalOptions = (LayoutOptions.Center);
            }

            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");
            // Empties any earlier ResponseCode before this page's loads are checked against "Login
            // again".
            CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty);

            BindingContext = _interestsviewModel;

            CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;
            CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;

            AddressCollection = new ObservableCollection<CityPrediction>();

            NavigationPage.SetHasBackButton(this, false);

            // The chosen city arrives as a SelectedCity, and its Myvalue becomes the label text.
            // FilterCity reads that text when the city popup disappears.
            MessagingCenter.Subscribe<SelectedCity>(this, "PopUpCity", value =>
            {
                string myValue = value.Myvalue;
                EntCitySearch.Text = myValue;
            });

            MessagingCenter.Subscribe<string>(this, "ResetEntCitySearch", value =>
            {
                EntCitySearch.Text = "City, State";
            });

            // NewLogin and ProfileDeleted both call ClearLists. Separately, the SessionUserId
            // comparison in OnAppearing keeps a list loaded for another user_id from being reused.
            MessagingCenter.Subscribe<string>(this, "NewLogin", value =>
            {
                _interestsviewModel.ClearLists();
            });

            MessagingCenter.Subscribe<string>(this, "ProfileDeleted", value =>
            {
                _interestsviewModel.ClearLists();
            });

            // Clears the selection, then sets ItemsSource to null and back, so the ListView
            // rebuilds its rows from PastPublicInterests even though the collection object is the
            // same.
            MessagingCenter.Subscribe<string>(this, "ReloadCvPastPublic", value =>
            {
                _interestsviewModel.SelectedPublicInterest = null;
                CollectionPublicEvents.ItemsSource = null;
                CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;
            });

            // Same rebinding for the private list.
            MessagingCenter.Subscribe<string>(this, "ReloadCvPastPrivate", value =>
            {
                _interestsviewModel.SelectedPrivateInterest = null;
                CollectionPrivateEvents.ItemsSource = null;
                CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;
            });
        }
        ObservableCollection<CityPrediction> AddressCollection = new ObservableCollection<CityPrediction>();

        public Command LoadPublicInterestsCommand;
        public Command EventTapped;

        public int countswitch = 1;

        /// <summary>
        /// TypePicker shows this array in public mode and PrivateEventTypeArray in private mode.
        /// Several names appear in both, but entries such as Bars and Restaurants exist only in the
        /// private one.
        /// </summary>
        public string[] PublicEventTypeArray =
        { "Music", "Comedy", "Outdoors", "Movies", "Arts", "Community", "Group classes", "Sporting events", "Book clubs", "Festivals", "Other" };

        public string[] PrivateEventTypeArray =
        { "Music", "Bars", "Clubbing", "Movies", "Arts", "Outdoors", "Restaurants", "Book Clubs", "Sports", "Parks", "Other" };

        InterestsViewModel _interestsviewModel;

        /// <summary>
        /// Set on the first OnAppearing so the ItemAppearing handlers are attached once.
        /// OnAppearing runs on every visit, and without this flag each visit would add another pair
        /// of handlers and fire another load-more per matching item.
        /// </summary>
        bool itemAppearingHooked;

        /// <summary>
        /// Runs each time the page is shown. The view model's OnAppearing runs first and leftover
        /// selections are cleared. Then the list for the current toggle state is either reused or
        /// reloaded.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _interestsviewModel.OnAppearing();

            CollectionPublicEvents.SelectedItem = null;
            CollectionPrivateEvents.SelectedItem = null;

            if (PrivateEventsToggled.IsToggled == false)
            {
                TypePicker.ItemsSource = PublicEventTypeArray;

                // A held list is reused only when the view model's check passes and SessionUserId
                // still equals the user_id preference. If user_id has changed since the last load,
                // the else branch reloads.
                if (_interestsviewModel.ExecuteCheckPastPublicInterestsCommand() && CrossSettings.Current.GetValueOrDefault("SessionUserId", string.Empty) == Preferences.Get("user_id", string.Empty))
                {
                    RowActivityIndic.Height = new GridLength(0);
                    RowCollectionPrivate.Height = new GridLength(0);

                    ActivIndic.IsRunning = false;
                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;
                }
                else
                {
                    // Records whose data is about to be loaded, for the comparison above on the
                    // next visit.
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty));

                    // The load starts from the current time and Guid.Empty. The time uses a
                    // 12-hour clock with an AM/PM designator, and the "/" separator and designator
                    // follow the current culture.
                    _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    _interestsviewModel.lastId = Guid.Empty;

                    await _interestsviewModel.ExecuteLoadPastPublicInterestsCommand();

                    // If ResponseCode reads "Login again" after the load, the login popup is
                    // pushed. The lines below still hide the indicator and bind whatever the list
                    // holds.
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        await Navigation.PushPopupAsync(new PopUpPageLogin());

                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowCollectionPrivate.Height = new GridLength(0);
                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;

                    // An empty result opens the not-found row at 100 units, with text pointing the
                    // user to browse events.
                    if (_interestsviewModel.PastPublicInterests.Count == 0)
                    {
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowCollectionPrivate.Height = new GridLength(0);
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! No interests found!";
                        NoEventFound2.Text = "Browse events here!";
                    }
                }
            }
            else if (PrivateEventsToggled.IsToggled == true)
            {
                // Private mode mirrors the public branch, using the private list and type names
                // and collapsing RowCollectionPublic.
                TypePicker.ItemsSource = PrivateEventTypeArray;

                if (_interestsviewModel.ExecuteCheckPastPrivateInterestsCommand() && CrossSettings.Current.GetValueOrDefault("SessionUserId", string.Empty) == Preferences.Get("user_id", string.Empty))
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowCollectionPublic.Height = new GridLength(0);
                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;
                }
                else
                {
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty));
                    _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    _interestsviewModel.lastId = Guid.Empty;

                    await _interestsviewModel.ExecuteLoadPastPrivateInterestsCommand();

                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        await Navigation.PushPopupAsync(new PopUpPageLogin());

                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowCollectionPublic.Height = new GridLength(0);
                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;

                    if (_interestsviewModel.PastPrivateInterests.Count == 0)
                    {
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowCollectionPublic.Height = new GridLength(0);
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! No interests found!";
                        NoEventFound2.Text = "Browse events here!";
                    }
                }
            }

            if (itemAppearingHooked)
                return;
            itemAppearingHooked = true;

            // Infinite scroll. When the item fifth from the end of PastPublicInterests comes into
            // view, the next batch is requested. With 20 items that is the item at index 15. With
            // fewer than 5 items, this handler never triggers a load.
            CollectionPublicEvents.ItemAppearing += async (sender, e) =>
            {
                if(_interestsviewModel.PastPublicInterests.Count == 0)
                    return;

                if (_interestsviewModel.PastPublicInterests.Count >= 5 && e.Item as CollectionPublicInt == _interestsviewModel.PastPublicInterests[_interestsviewModel.PastPublicInterests.Count - 5])
                {
                    await _interestsviewModel.ExecuteLoadMorePastPublicInterestsCommand();
                }
            };

            // Same trigger for the private list, calling
            // ExecuteLoadMorePastPrivateInterestsCommand.
            CollectionPrivateEvents.ItemAppearing += async (sender, e) =>
            {
                if (_interestsviewModel.PastPrivateInterests.Count == 0)
                    return;

                if (_interestsviewModel.PastPrivateInterests.Count >= 5 && e.Item as CollectionPrivateInt == _interestsviewModel.PastPrivateInterests[_interestsviewModel.PastPrivateInterests.Count - 5])
                {
                    await _interestsviewModel.ExecuteLoadMorePastPrivateInterestsCommand();
                }
            };
        }

        /// <summary>
        /// Switches to the public list. It reuses any non-empty PastPublicInterests without the
        /// SessionUserId comparison OnAppearing makes. Only an empty list leads to a reload with
        /// lastDate and lastId reset.
        /// </summary>
        public async void GetEvents(object sender, EventArgs e)
        {
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = new GridLength(0);
            RowCollectionPrivate.Height = new GridLength(0);
            RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);

            CollectionPrivateEvents.IsEnabled = false;
            CollectionPrivateEvents.IsVisible = false;

            CollectionPublicEvents.IsEnabled = true;
            CollectionPublicEvents.IsVisible = true;

            // The indicator row gets auto height and the spinner starts, and each path below
            // collapses it again.
            RowActivityIndic.Height = GridLength.Auto;
            ActivIndic.IsRunning = true;

            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");

            if (_interestsviewModel.PastPublicInterests.Count != 0)
            {
                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;

                CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;

                TypePicker.ItemsSource = PublicEventTypeArray;
            }
            else
            {
                CollectionPublicEvents.ItemsSource = null;
                CollectionPrivateEvents.ItemsSource = null;

                _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                _interestsviewModel.lastId = Guid.Empty;

                await _interestsviewModel.ExecuteLoadPastPublicInterestsCommand();

                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    await Navigation.PushPopupAsync(new PopUpPageLogin());

                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;

                CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;

                TypePicker.ItemsSource = PublicEventTypeArray;

                if (_interestsviewModel.PastPublicInterests.Count == 0)
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;

                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Text = "Oops! No interests found!";
                    NoEventFound2.Text = "Browse events here!";
                }
            }
        }

        /// <summary>
        /// Responds to the mode switch by reading PrivateEventsToggled. It sets up the matching
        /// list, type names, rows and PublicPrivate setting, then reuses or loads data.
        /// </summary>
        public async void LoadPrivateInterests(object sender, EventArgs e)
        {
            if (PrivateEventsToggled.IsToggled == false)
            {
                TypePicker.ItemsSource = PublicEventTypeArray;

                NoEventFound1.Text = "";
                NoEventFound2.Text = "";

                RowNotFound.Height = new GridLength(0);
                RowCollectionPrivate.Height = new GridLength(0);
                RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);

                CollectionPrivateEvents.IsEnabled = false;
                CollectionPrivateEvents.IsVisible = false;

                CollectionPublicEvents.IsEnabled = true;
                CollectionPublicEvents.IsVisible = true;

                RowActivityIndic.Height = GridLength.Auto;
                ActivIndic.IsRunning = true;

                CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");

                // Here the held list is reused on the view model's check alone, without comparing
                // SessionUserId.
                if (_interestsviewModel.ExecuteCheckPastPublicInterestsCommand())
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;
                }
                else
                {
                    // Saving SessionUserId here lets the next OnAppearing reuse the list this load
                    // fills.
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty));
                    CollectionPublicEvents.ItemsSource = null;
                    CollectionPrivateEvents.ItemsSource = null;

                    _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    _interestsviewModel.lastId = Guid.Empty;

                    await _interestsviewModel.ExecuteLoadPastPublicInterestsCommand();

                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        await Navigation.PushPopupAsync(new PopUpPageLogin());

                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;

                    if (_interestsviewModel.PastPublicInterests.Count == 0)
                    {
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! No interests found!";
                        NoEventFound2.Text = "Browse events here!";
                    }
                }
            }
            else if (PrivateEventsToggled.IsToggled == true)
            {
                TypePicker.ItemsSource = PrivateEventTypeArray;

                NoEventFound1.Text = "";
                NoEventFound2.Text = "";

                RowNotFound.Height = new GridLength(0);
                RowCollectionPublic.Height = new GridLength(0);
                RowCollectionPrivate.Height = new GridLength(1, GridUnitType.Star);

                CollectionPrivateEvents.IsEnabled = true;
                CollectionPrivateEvents.IsVisible = true;

                CollectionPrivateEvents.IsEnabled = true;
                CollectionPublicEvents.IsEnabled = false;
                CollectionPublicEvents.IsVisible = false;

                CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Private");

                // After a reload, the private list is bound even when the login popup was pushed.
                // The not-found row shows only if PastPrivateInterests is still empty.
                if (_interestsviewModel.ExecuteCheckPastPrivateInterestsCommand())
                {
                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;
                }
                else
                {
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty));
                    CollectionPublicEvents.ItemsSource = null;
                    CollectionPrivateEvents.ItemsSource = null;
                    _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    _interestsviewModel.lastId = Guid.Empty;

                    await _interestsviewModel.ExecuteLoadPastPrivateInterestsCommand();

                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        await Navigation.PushPopupAsync(new PopUpPageLogin());

                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;

                    if (_interestsviewModel.PastPrivateInterests.Count == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! No interests found!";
                        NoEventFound2.Text = "Browse events here!";
                    }
                }
            }
        }

        /// <summary>
        /// Opens event creation modally, wrapped in its own NavigationPage so it has a navigation
        /// bar of its own.
        /// </summary>
        public async void CreateEvent(object sender, EventArgs eventArgs)
        {
            await Navigation.PushModalAsync(new NavigationPage(new CreateEvent()));
        }

        /// <summary>
        /// FilterCity runs when the popup disappears, by which time the popup's PopUpCity message
        /// may have set EntCitySearch.Text.
        /// </summary>
        async void StartCitySearch(object sender, EventArgs eventArgs)
        {
            var pageCity = new PopUpPageCitySearch();

            pageCity.Disappearing += (sender2, e2) =>
            {
                FilterCity();
            };

            await Navigation.PushPopupAsync(pageCity);
        }

        /// <summary>
        /// Narrows the current mode's list in memory, with no backend call, and reveals the clear
        /// button. An item stays when its CityState occurs inside the search text. With "Denver,
        /// CO", an item whose CityState is "Denver, CO" stays, and so would one whose CityState
        /// were just "CO".
        /// </summary>
        void FilterCity()
        {
            if (EntCitySearch.Text != null)
            {
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";

                RowNotFound.Height = new GridLength(0);
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                if (PrivateEventsToggled.IsToggled == false)
                {
                    // Where is lazy, so the filter runs whenever the ListView or the count below
                    // enumerates it, each time re-reading EntCitySearch.Text.
                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests.Where(u => (EntCitySearch.Text).Contains(u.CityState));

                    // ItemsSource is typed as IEnumerable, so Cast<object>().Count() counts the
                    // filtered items, and zero opens the not-found row.
                    if (CollectionPublicEvents.ItemsSource.Cast<object>().Count() == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! No public events found!";
                        NoEventFound2.Text = "What about creating one?";
                    }
                    return;
                }
                else if (PrivateEventsToggled.IsToggled == true)
                {
                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests.Where(u => (EntCitySearch.Text).Contains(u.CityState));

                    if (CollectionPrivateEvents.ItemsSource.Cast<object>().Count() == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! No private events found!";
                        NoEventFound2.Text = "What about creating one?";
                    }
                }
            }
        }
    }
}

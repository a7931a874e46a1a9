/*
 * Shows groups in two collection views, one public and one private, with a toggle choosing which
 * one is visible and a GroupsViewModel supplying both lists as the binding context. Grid row
 * heights drive most of the layout: a row set to 0 hides the activity indicator, a collection or
 * the not-found message, and the visible collection's row takes star height. When the page appears
 * or the toggle changes, it reuses groups already loaded if the view model's check passes;
 * otherwise it awaits a load and then shows a login popup if the "ResponseCode" setting reads
 * "Login again". MessagingCenter messages and a city search popup let other pages rebind the
 * lists, clear them or narrow them to one city.
 */
using FenleRen.Models;
using FenleRen.ViewModels;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsPage : ContentPage
    {

        public Command LoadPublicGroupsCommand;
        public Command GroupTapped;

        ObservableCollection<CityPrediction> AddressCollection = new ObservableCollection<CityPrediction>();
        public int countswitch = 1;
        /// <summary>
        /// TypePicker.ItemsSource is switched between these two arrays whenever the page changes
        /// between public and private mode, so each mode offers its own set of event types.
        /// </summary>
        public string[] PublicEventtypeArray = { "Music", "Comedy", "Outdoors", "Movies", "Arts", "Community", "Group classes", "Sporting events", "Book clubs", "Festivals", "Other" };
        public string[] PrivateEventtypeArray = { "Music", "Bars", "Clubbing", "Movies", "Arts", "Outdoors", "Restaurants", "Book Clubs", "Sports", "Parks", "Other" };

        public GroupsViewModel vmGroups = new GroupsViewModel();
        public GroupsPage()
        {
            InitializeComponent();
            // The page starts in public mode with a loading state: the indicator row is sized to
            // its content, the public row fills the space, and the private row is collapsed to
            // zero.
            RowActivityIndic.Height = GridLength.Auto;
            ActivIndic.IsRunning = true;
            DatePicker.Date = DateTime.Today;
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;
            RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);
            RowCollectionPrivate.Height = new GridLength(0);
            // On tablets, desktops and TVs the collections are centred rather than stretched. The
            // single | evaluates every comparison, which gives the same result as || here.
            if (Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.TV)
            {
                CollectionPublicGroups.HorizontalOptions = LayoutOptions.Center;
                CollectionPrivateGroups.HorizontalOptions = LayoutOptions.Center;
            }

            CollectionPrivateGroups.IsEnabled = false;
            CollectionPrivateGroups.IsVisible = false;
            CollectionPrivateGroups.ItemsSource = null;

            // The settings are reset to match the initial public view. Clearing "ResponseCode"
            // keeps a stale "Login again" value from an earlier session from opening the login
            // popup after the first load.
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");
            CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty);

            BindingContext = vmGroups;
            CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
            CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;

            AddressCollection = new ObservableCollection<CityPrediction>();

            NavigationPage.SetHasBackButton(this, false);

            // The city popup sends its choice here. FilterCity reads EntCitySearch.Text, so the
            // message must arrive before the popup disappears, or the filter runs on the previous
            // text.
            MessagingCenter.Subscribe<SelectedCity>(this, "PopUpCity", (value) =>
            {
                string subscribeValue = value.Myvalue;

                EntCitySearch.Text = subscribeValue;
                
            });

            // Setting ItemsSource to null and then back to the same collection makes the view
            // rebind from scratch. This also drops any city filter that FilterCity applied,
            // because that filter replaced ItemsSource with a query.
            MessagingCenter.Subscribe<string>(this, "ReloadCvPublic", (value) =>
            {
                vmGroups.SelectedPublicGroup = null;
                CollectionPublicGroups.ItemsSource = null;
                CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;

            });

            MessagingCenter.Subscribe<string>(this, "ReloadCvPrivate", (value) =>
            {
                vmGroups.SelectedPrivateGroup = null;
                CollectionPrivateGroups.ItemsSource = null;
                CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;

            });

            // After the profile is deleted, both lists are cleared. The next OnAppearing then
            // finds nothing cached and loads again, unless the view model's check says otherwise.
            MessagingCenter.Subscribe<string>(this, "ProfileDeleted", (value) =>
            {
                vmGroups.ClearLists();

            });

            CollectionPublicGroups.ItemAppearing += async (sender, e) =>
            {
                if (vmGroups.PublicGroups.Count == 0)
                    return;
                    // The Count >= 5 test runs first and short-circuits, so the index Count - 5 is
                    // never negative. For example, with 3 groups the index would be -2.
                    if (vmGroups.PublicGroups.Count >= 5 && (e.Item as CollectionPublicGroups) == vmGroups.PublicGroups[vmGroups.PublicGroups.Count - 5])
                    {
                        
                        await vmGroups.ExecuteLoadMorePublicGroupsCommand();
                        
                }
            };

            CollectionPrivateGroups.ItemAppearing += async (sender, e) =>
            {
                if (vmGroups.PrivateGroups.Count == 0)
                    return;
                if (vmGroups.PrivateGroups.Count >= 5 && (e.Item as CollectionPrivateGroups) == vmGroups.PrivateGroups[vmGroups.PrivateGroups.Count - 5])
                {
                    
                    await vmGroups.ExecuteLoadMorePrivateGroupsCommand();
                    
                }
            };

        }

        /// <summary>
        /// The page picks a mode from the toggle's current state and either shows the groups it
        /// already holds or loads them, collapsing the indicator row once either path ends.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            vmGroups.OnAppearing();

            CollectionPublicGroups.SelectedItem = null;
            CollectionPrivateGroups.SelectedItem = null;

            if (PrivateEventsToggled.IsToggled == false)
            {
                TypePicker.ItemsSource = PublicEventtypeArray;

                // Cached groups are reused only when both conditions hold. The check must pass,
                // and the stored "SessionUserId" must equal the current "user_id" preference. With
                // & instead of &&, the check command runs even when the ids differ. If a different
                // user has signed in since the last visit, the ids differ and the list is
                // reloaded.
                if (vmGroups.ExecuteCheckPublicGroupsCommand() == true & CrossSettings.Current.GetValueOrDefault("SessionUserId", string.Empty) == Preferences.Get("user_id", string.Empty))
                {
                    RowActivityIndic.Height = new GridLength(0);
                    RowCollectionPrivate.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                }
                else
                {
                    // The current user id is recorded before loading, so the next visit by the
                    // same user takes the cached path.
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty));

                    await vmGroups.ExecuteLoadPublicGroupsCommand();
                    // "ResponseCode" is read only after the load has finished, so it reflects that
                    // load.
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        await this.Navigation.PushPopupAsync(new PopUpPageLogin(), true);

                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowCollectionPrivate.Height = new GridLength(0);
                    CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                    // An empty result leaves the collection bound but opens the not-found row at
                    // 100 units with a message in its place.
                    if (vmGroups.PublicGroups.Count == 0)
                    {
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowCollectionPrivate.Height = new GridLength(0);
                        RowNotFound.Height = new GridLength(100);
                        NoGroupFound1.Text = "Oops! No groups found!";
                        NoGroupFound2.Text = "Browse events here!";
                    }
                }
            }
            else if (PrivateEventsToggled.IsToggled == true)
            {
                TypePicker.ItemsSource = PrivateEventtypeArray;

                // This is the same choice as in public mode, but made against the private list,
                // with the public row collapsed instead.
                if (vmGroups.ExecuteCheckPrivateGroupsCommand() == true & CrossSettings.Current.GetValueOrDefault("SessionUserId", string.Empty) == Preferences.Get("user_id", string.Empty))
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowCollectionPublic.Height = new GridLength(0);
                    CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;
                }
                else
                {
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty));

                    await vmGroups.ExecuteLoadPrivateGroupsCommand();
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        await this.Navigation.PushPopupAsync(new PopUpPageLogin(), true);

                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowCollectionPublic.Height = new GridLength(0);
                    CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;
                    if (vmGroups.PrivateGroups.Count == 0)
                    {
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowCollectionPublic.Height = new GridLength(0);
                        RowNotFound.Height = new GridLength(100);
                        NoGroupFound1.Text = "Oops! No groups found!";
                        NoGroupFound2.Text = "Browse events here!";
                    }
                }
            }
        }

        /// <summary>
        /// The page is forced into public mode whatever the toggle shows, and "PublicPrivate" is
        /// set to "Public". Only the count of the public list decides whether to reload; the stored
        /// session user id is not compared.
        /// </summary>
        public async void GetEvents(object sender, EventArgs e)
        {
            NoGroupFound1.Text = "";
            NoGroupFound2.Text = "";
            RowNotFound.Height = new GridLength(0);
            RowCollectionPrivate.Height = new GridLength(0);
            RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);
            CollectionPrivateGroups.IsEnabled = false;
            CollectionPrivateGroups.IsVisible = false;
            CollectionPublicGroups.IsEnabled = true;
            CollectionPublicGroups.IsVisible = true;
            RowActivityIndic.Height = GridLength.Auto;
            ActivIndic.IsRunning = true;
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");

            // Any public groups already held are shown at once, and the indicator is hidden
            // without a network call.
            if (vmGroups.PublicGroups.Count != 0)
            {
                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;
                CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                TypePicker.ItemsSource = PublicEventtypeArray;
            }
            else
            {
                // Both collections are detached before the load, so neither shows old items while
                // the view model refills its lists.
                CollectionPublicGroups.ItemsSource = null;
                CollectionPrivateGroups.ItemsSource = null;
                await vmGroups.ExecuteLoadPublicGroupsCommand();
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                    await this.Navigation.PushPopupAsync(new PopUpPageLogin(), true);

                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;
                CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                TypePicker.ItemsSource = PublicEventtypeArray;
                if (vmGroups.PublicGroups.Count == 0)
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowNotFound.Height = new GridLength(100);
                    NoGroupFound1.Text = "Oops! No groups found!";
                    NoGroupFound2.Text = "Browse events here!";
                }
            }
        }

        /// <summary>
        /// This is the toggle handler. Each branch resets the not-found row and messages, swaps the
        /// picker's event types, sizes the rows so only the chosen collection shows, and records
        /// the mode in "PublicPrivate" before deciding whether to load.
        /// </summary>
        public async void LoadPrivateGroups(object sender, EventArgs e)
        {
            if (PrivateEventsToggled.IsToggled == false)
            {
                TypePicker.ItemsSource = PublicEventtypeArray;
                NoGroupFound1.Text = "";
                NoGroupFound2.Text = "";
                RowNotFound.Height = new GridLength(0);
                RowCollectionPrivate.Height = new GridLength(0);
                RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);
                CollectionPrivateGroups.IsEnabled = false;
                CollectionPrivateGroups.IsVisible = false;
                CollectionPublicGroups.IsEnabled = true;
                CollectionPublicGroups.IsVisible = true;
                RowActivityIndic.Height = GridLength.Auto;
                ActivIndic.IsRunning = true;
                CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public");

                // Unlike OnAppearing, this test looks only at the view model's check and not at
                // the session user id. After a sign-in as someone else, a toggle can therefore
                // show the list already held.
                if (vmGroups.ExecuteCheckPublicGroupsCommand() == true)
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                }
                else
                {
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty));

                    CollectionPublicGroups.ItemsSource = null;
                    CollectionPrivateGroups.ItemsSource = null;
                    await vmGroups.ExecuteLoadPublicGroupsCommand();
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        await this.Navigation.PushPopupAsync(new PopUpPageLogin(), true);

                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                    if (vmGroups.PublicGroups.Count == 0)
                    {
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowNotFound.Height = new GridLength(100);
                        NoGroupFound1.Text = "Oops! No groups found!";
                        NoGroupFound2.Text = "Browse events here!";
                    }
                }
            }
            else if (PrivateEventsToggled.IsToggled == true)
            {
                TypePicker.ItemsSource = PrivateEventtypeArray;
                NoGroupFound1.Text = "";
                NoGroupFound2.Text = "";
                RowNotFound.Height = new GridLength(0);
                RowCollectionPublic.Height = new GridLength(0);
                RowCollectionPrivate.Height = new GridLength(1, GridUnitType.Star);
                CollectionPrivateGroups.IsEnabled = true;
                CollectionPrivateGroups.IsVisible = true;
                CollectionPrivateGroups.IsEnabled = true;
                CollectionPublicGroups.IsEnabled = false;
                CollectionPublicGroups.IsVisible = false;
                CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Private");

                // The private branch leaves the indicator row and ActivIndic unchanged, so
                // whatever state they had before the toggle stays in place during this load.
                if (vmGroups.ExecuteCheckPrivateGroupsCommand() == true)
                {
                    CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;
                }
                else
                {
                    CrossSettings.Current.AddOrUpdateValue("SessionUserId", Preferences.Get("user_id", string.Empty));

                    CollectionPublicGroups.ItemsSource = null;
                    CollectionPrivateGroups.ItemsSource = null;
                    await vmGroups.ExecuteLoadPrivateGroupsCommand();
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                        await this.Navigation.PushPopupAsync(new PopUpPageLogin(), true);

                    CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;
                    if (vmGroups.PrivateGroups.Count == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoGroupFound1.Text = "Oops! No groups found!";
                        NoGroupFound2.Text = "Browse events here!";
                    }
                }
            }
        }

        public async void CreateEvent(object sender, EventArgs eventArgs)
        {
            // The CreateEvent page is wrapped in its own NavigationPage so the modal has a
            // navigation bar and stack apart from this page.
            await this.Navigation.PushModalAsync(new NavigationPage(new CreateEvent()));
        }

        private async void StartCitySearch(object sender, EventArgs eventArgs)
        {
            var PopUpPageCitySearch = new PopUpPageCitySearch();

            // The filter is hooked to Disappearing, so it runs every time the popup closes,
            // including when the user dismisses it without choosing a city.
            PopUpPageCitySearch.Disappearing += (sender2, e2) =>
            {
                FilterCity();
            };

            await this.Navigation.PushPopupAsync(PopUpPageCitySearch, true);
        }

        /// <summary>
        /// The chosen list is narrowed to groups whose city matches EntCitySearch.Text. The
        /// clear-filters button is revealed because ItemsSource no longer points at the full
        /// collection.
        /// </summary>
        private void FilterCity()
        {
            NoGroupFound1.Text = "";
            NoGroupFound2.Text = "";
            RowNotFound.Height = new GridLength(0);

            ButtonClearFilters.IsEnabled = true;
            ButtonClearFilters.IsVisible = true;

            if (PrivateEventsToggled.IsToggled == false)
            {
                // A group matches when the search text contains its CityState, not the other way
                // round. For example, text "Austin, TX, USA" matches CityState "Austin, TX". Any
                // string contains an empty string, so a group with an empty CityState always
                // matches. The query is a plain IEnumerable with no change notifications, so
                // groups loaded later do not appear until ItemsSource is reset.
                CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups.Where(u => EntCitySearch.Text.Contains(u.CityState));
                // Counting enumerates the lazy query once, only to decide whether to show the
                // not-found row. The collection view enumerates it again when it displays the
                // items.
                if (CollectionPublicGroups.ItemsSource.Cast<object>().Count() == 0)
                {
                    RowNotFound.Height = new GridLength(100);
                    NoGroupFound1.Text = "Oops! No public groups found!";
                    NoGroupFound2.Text = "Browse events here!";
                }
            }
            else if (PrivateEventsToggled.IsToggled == true)
            {
                CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups.Where(u => EntCitySearch.Text.Contains(u.CityState));
                if (CollectionPrivateGroups.ItemsSource.Cast<object>().Count() == 0)
                {
                    RowNotFound.Height = new GridLength(100);
                    NoGroupFound1.Text = "Oops! No private groups found!";
                    NoGroupFound2.Text = "Browse events here!";
                }
            }
        }
    }
}

/*
 * Runs the event list page, which shows a public list and a private list. The constructor starts
 * with the public list and the filter buttons hidden, resets shared settings, and subscribes to
 * messages that fill the city box, toggle the login flag or reload the lists. Each time the page
 * appears, it checks account status and then, unless the login flag is set, binds events the view
 * model already has or loads a first page for a guest city or a signed-in user. Scrolling near the
 * end of a list loads more events, and signed-in loads also check for pending rating invitations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Models;
using FenleRen.Views;
using FenleRen.ViewModels;
using FenleRen.Services;
using FenleRen.Renderers;
using Plugin.Settings;
using Xamarin.Essentials;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Collections.ObjectModel;
using ProfanityFilter.Interfaces;
using ProfanityFilter;
using FFImageLoading;
using FFImageLoading.Transformations;
using Xamarin.CommunityToolkit.Extensions;
using Rg.Plugins.Popup.Extensions;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemsPage : ContentPage
    {
        private ObservableCollection<Models.CityPrediction> AddressCollection = new ObservableCollection<Models.CityPrediction>();
        public int count = 0;
        private ItemsViewModel _viewModel;
        public Command LoadPublicEventsCommand;
        public Command EventTapped;
        /// <summary>
        /// Public event category names, eleven entries ending with Other.
        /// </summary>
        public string[] PublicEventTypeArray = new string[]
        {
            "Music",
            "Comedy",
            "Outdoors",
            "Movies",
            "Arts",
            "Community",
            "Group classes",
            "Sporting events",
            "Book clubs",
            "Festivals",
            "Other"
        };

        /// <summary>
        /// Private event category names, also eleven entries ending with Other; several overlap
        /// with the public list.
        /// </summary>
        public string[] PrivateEventTypeArray = new string[]
        {
            "Music",
            "Bars",
            "Clubbing",
            "Movies",
            "Arts",
            "Outdoors",
            "Restaurants",
            "Book Clubs",
            "Sports",
            "Parks",
            "Other"
        };
        public int countswitch = 1;
        public List<string> listFilters = new List<string>();

        public INotificationRegistrationService _notificationRegistrationService;
        public Guid userId;
        /// <summary>
        /// Set to false only when the server reports the account suspended; set to true at
        /// construction and when a relogin popup is shown.
        /// </summary>
        public bool StatusVerified;
        /// <summary>
        /// While true, OnAppearing skips all list loading. The LoginPageBool message sets or clears
        /// it, and the closing handlers of the login popups clear it.
        /// </summary>
        public bool LoginPageIsShown;

        public ItemsPage()
        {
            InitializeComponent();

            _viewModel = new ItemsViewModel();

            StatusVerified = true;
            LoginPageIsShown = false;

            BindingContext = _viewModel;

            // Both filter buttons start disabled, invisible and zero-width, so they take no layout
            // space.
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.Opacity = 0;
            ButtonClearFilters.WidthRequest = 0;

            ButtonApplyFilters.IsEnabled = false;
            ButtonApplyFilters.Opacity = 0;
            ButtonApplyFilters.WidthRequest = 0;

            // Dates before today cannot be picked.
            DatePicker.MinimumDate = DateTime.Today;

            // The public row takes all remaining height and the private row collapses, which
            // matches the Public mode stored in settings below.
            RowCollectionPrivate.Height = new GridLength(0);
            RowCollectionPublic.Height = new GridLength(1, GridUnitType.Star);

            // On tablet, desktop and TV the lists are centered rather than stretched across the
            // width.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                CollectionPublicEvents.HorizontalOptions = LayoutOptions.Center;
                CollectionPrivateEvents.HorizontalOptions = LayoutOptions.Center;
            }

            CollectionPrivateEvents.ItemsSource = null;
            // Resets shared settings: Public mode, no pending ResponseCode and no pending
            // BrowseToEvent.
            CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "Public", null);
            CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty, null);
            CrossSettings.Current.Remove("BrowseToEvent", null);

            AddressCollection = new ObservableCollection<Models.CityPrediction>();

            NavigationPage.SetHasBackButton(this, false);

            // Copies the city chosen in the city popup into the search entry.
            MessagingCenter.Subscribe<SelectedCity>(this, "PopUpCity", (value) =>
            {
                var item = value.Myvalue;
                EntCitySearch.Text = item;
            });

            // Any value other than "true" clears the flag, including an empty string.
            MessagingCenter.Subscribe<string>(this, "LoginPageBool", (value) =>
            {
                if (value == "true")
                {
                    LoginPageIsShown = true;
                }
                else
                {
                    LoginPageIsShown = false;
                }
            });

            // Setting ItemsSource to null before assigning the same collection again makes the
            // view rebind, and clearing the selected event first drops the highlight.
            MessagingCenter.Subscribe<string>(this, "ReloadCvPublic", (value) =>
            {
                _viewModel.SelectedPublicEvent = null;
                CollectionPublicEvents.ItemsSource = null;
                CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
            });

            MessagingCenter.Subscribe<string>(this, "ReloadCvPrivate", (value) =>
            {
                _viewModel.SelectedPrivateEvent = null;
                CollectionPrivateEvents.ItemsSource = null;
                CollectionPrivateEvents.ItemsSource = _viewModel.PrivateEvents;
            });

            // Reloads both lists from the start after a deletion message. As before every
            // first-page load in this class, lastDate is set to now in 12-hour format with AM/PM
            // and lastId to Guid.Empty.
            MessagingCenter.Subscribe<string>(this, "DeletePublicInt", async (value) =>
            {
                _viewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                _viewModel.lastId = Guid.Empty;
                await _viewModel.ExecuteLoadPublicEventsCommand(false);
                await _viewModel.ExecuteLoadPrivateEventsCommand(false);

                // If ResponseCode reads Login again after the loads, nothing is bound now. A login
                // popup is shown instead, and both lists reload when it closes.
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty, null) == "Login again")
                {
                    var popup = new PopUpPageLogin();

                    popup.Disappearing += async (sender2, e2) =>
                    {
                        LoginPageIsShown = false;
                        await _viewModel.ExecuteLoadPublicEventsCommand(false);
                        await _viewModel.ExecuteLoadPrivateEventsCommand(false);
                    };

                    await Navigation.PushPopupAsync(popup, true);
                }
                else
                {
                    // A non-empty public result collapses the spinner row and binds the list; an
                    // empty result shows the not-found message.
                    if (_viewModel.PublicEvents.Count > 0)
                    {
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
                    }
                    else
                    {
                        NoPublicEventsFound();
                    }
                }
            });
        }

        protected override async void OnAppearing()
        {
            // The spinner runs while the status check and the loads below are in progress; each
            // outcome path stops it.
            ActivIndic.IsRunning = true;

            var userId = Guid.Empty;

            try
            {
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            if (userId != Guid.Empty)
            {
                // Handles the status reply like CheckUserStatus does, but without requiring an
                // access token, and it records StatusVerified. Closing this relogin popup reloads
                // only the public list; it does not rerun this method.
                var statusActive = await APIService.CheckProfileStatusActive(userId);

                if (statusActive == "login again" && CrossSettings.Current.Contains("ResponseCode", string.Empty))
                {
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty, null) == "Login again")
                    {
                        StatusVerified = true;
                        var popup = new PopUpPageLogin();

                        popup.Disappearing += async (sender2, e2) =>
                        {
                            LoginPageIsShown = false;
                            await _viewModel.ExecuteLoadPublicEventsCommand(false);
                        };

                        await Navigation.PushPopupAsync(popup, true);
                        // The setting is cleared after the popup is pushed, so the next check does
                        // not open another popup for the same value.
                        CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty, null);
                    }
                }
                else if (statusActive == "false")
                {
                    StatusVerified = false;
                    await DisplayAlert("Oops!", "Your account has been suspended for violating our terms of service", "Go back");

                    MessagingCenter.Send("true", "ProfileDeleted");
                    ((App)Application.Current).PostDeleteProfile();
                    await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                }
            }

            // Pushing a popup above does not set this flag by itself. The flag changes only
            // through the LoginPageBool message and the popups' closing handlers, so loading can
            // continue here right after a relogin popup opens.
            if (!LoginPageIsShown)
            {
                _viewModel.OnAppearing();
                CollectionPublicEvents.SelectedItem = null;
                CollectionPrivateEvents.SelectedItem = null;

                NoEventFound1.Opacity = 0;
                NoEventFound2.Opacity = 0;
                RowNotFound.Height = new GridLength(0);

                // When ExecuteCheckPublicEventsCommand returns true, the current PublicEvents are
                // bound without a request; otherwise a first page is loaded below.
                if (_viewModel.ExecuteCheckPublicEventsCommand())
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
                }
                else
                {
                    try
                    {
                        // The id is read again from preferences instead of reusing the value
                        // parsed above.
                        userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                    }
                    catch
                    {
                        userId = Guid.Empty;
                    }

                    string user_City = string.Empty;

                    if (Preferences.ContainsKey("user_City"))
                    {
                        user_City = Preferences.Get("user_City", string.Empty);
                    }

                    // Guest path: without a saved city, the user must pick one in a popup before
                    // anything loads; with a saved city, the stored city and state feed the load.
                    if (userId == Guid.Empty)
                    {
                        if (user_City == string.Empty)
                        {
                            var popup = new PopUpPageCitySearch();
                            popup.PageTitleLabel = "Welcome to Kadwi!";
                            popup.PageSubtitleLabel = "Please enter your preferred city to get started";

                            popup.TranslationX = 0.5;
                            popup.TranslationY = 0.5;

                            // Loads only when both the city and the state are non-null and
                            // non-empty. Closing the popup with either one missing or empty just
                            // shows the not-found message, and a later appearance asks again.
                            popup.Disappearing += async (sender2, e2) =>
                            {
                                if (popup.SelectedCityStr != null && popup.SelectedStateStr != null)
                                {
                                    if (popup.SelectedCityStr != string.Empty && popup.SelectedStateStr != string.Empty)
                                    {
                                        ActivIndic.IsRunning = true;
                                        _viewModel.user_City = popup.SelectedCityStr;
                                        _viewModel.user_State = popup.SelectedStateStr;

                                        // Saving city and state lets the next guest appearance
                                        // skip the popup, since that path checks the user_City
                                        // key.
                                        if (Preferences.ContainsKey("user_City"))
                                        {
                                            Preferences.Remove("user_City");
                                        }

                                        Preferences.Set("user_City", popup.SelectedCityStr);

                                        if (Preferences.ContainsKey("user_State"))
                                        {
                                            Preferences.Remove("user_State");
                                        }

                                        Preferences.Set("user_State", popup.SelectedStateStr);

                                        _viewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                                        _viewModel.lastId = Guid.Empty;
                                        await _viewModel.ExecuteLoadPublicEventsCommand(false);

                                        if (_viewModel.PublicEvents.Count > 0)
                                        {
                                            RowActivityIndic.Height = new GridLength(0);
                                            ActivIndic.IsRunning = false;
                                            CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
                                        }
                                        else
                                        {
                                            NoPublicEventsFound();
                                        }
                                    }
                                    else
                                    {
                                        NoPublicEventsFound();
                                    }
                                }
                                else
                                {
                                    NoPublicEventsFound();
                                }
                            };

                            await Navigation.PushPopupAsync(popup);
                        }
                        else
                        {
                            ActivIndic.IsRunning = true;
                            _viewModel.user_City = Preferences.Get("user_City", string.Empty);
                            _viewModel.user_State = Preferences.Get("user_State", string.Empty);

                            _viewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                            _viewModel.lastId = Guid.Empty;
                            await _viewModel.ExecuteLoadPublicEventsCommand(false);

                            if (_viewModel.PublicEvents.Count > 0)
                            {
                                RowActivityIndic.Height = new GridLength(0);
                                ActivIndic.IsRunning = false;
                                CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;
                            }
                            else
                            {
                                NoPublicEventsFound();
                            }
                        }
                    }
                    else
                    {
                        // Signed-in path: loads the first public page, then checks whether
                        // ResponseCode now asks for a new login before showing anything.
                        ActivIndic.IsRunning = true;
                        _viewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                        _viewModel.lastId = Guid.Empty;
                        await _viewModel.ExecuteLoadPublicEventsCommand(false);

                        // When a new login is needed, the list is not bound here; the public list
                        // reloads when the popup closes, and rating invitations are not checked.
                        if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty, null) == "Login again")
                        {
                            PopUpPageLogin popup = new PopUpPageLogin();

                            popup.Disappearing += async (sender2, e2) =>
                            {
                                LoginPageIsShown = false;
                                await _viewModel.ExecuteLoadPublicEventsCommand(false);
                            };

                            await Navigation.PushPopupAsync(popup, true);
                        }
                        else
                        {
                            if (_viewModel.PublicEvents.Count > 0)
                            {
                                RowActivityIndic.Height = new GridLength(0);
                                ActivIndic.IsRunning = false;
                                CollectionPublicEvents.ItemsSource = _viewModel.PublicEvents;

                                // Rating invitations are checked whether or not events were found.
                                RatingUsers(userId);
                            }
                            else
                            {
                                NoPublicEventsFound();
                                RatingUsers(userId);
                            }
                        }
                    }
                }

                BindingContext = _viewModel;

                // Loads more events when the item fifth from the end appears. With 12 events,
                // showing index 7 triggers the load. With fewer than 5 events, this never loads
                // more. Search text picks the keyword loader; without it, the current filters,
                // time and type are used.
                CollectionPublicEvents.ItemAppearing += async (sender, e) =>
                {
                    if (_viewModel.PublicEvents.Count == 0)
                        return;

                    if (_viewModel.PublicEvents.Count >= 5)
                    {
                        // Empty or whitespace-only search text counts as no search.
                        if (e.Item as Models.CollectionPublicEvents == _viewModel.PublicEvents[_viewModel.PublicEvents.Count - 5] && (String.IsNullOrEmpty(SearchKeywords.Text) || String.IsNullOrWhiteSpace(SearchKeywords.Text)))
                        {
                            await _viewModel.ExecuteLoadMorePublicEventsCommand(_viewModel.filters, _viewModel.event_time, _viewModel.event_type);
                        }
                        else if (e.Item as Models.CollectionPublicEvents == _viewModel.PublicEvents[_viewModel.PublicEvents.Count - 5] && (!String.IsNullOrEmpty(SearchKeywords.Text) && !String.IsNullOrWhiteSpace(SearchKeywords.Text)))
                        {
                            await _viewModel.ExecuteLoadMorePublicEventsKeywordsCommand(SearchKeywords.Text);
                        }
                    }
                };

                // The same fifth-from-end rule applies to the private list, using the private
                // loaders.
                CollectionPrivateEvents.ItemAppearing += async (sender, e) =>
                {
                    if (_viewModel.PrivateEvents.Count == 0)
                        return;

                    if (_viewModel.PrivateEvents.Count >= 5)
                    {
                        if (e.Item as Models.CollectionPrivateEvents == _viewModel.PrivateEvents[_viewModel.PrivateEvents.Count - 5] && (String.IsNullOrEmpty(SearchKeywords.Text) || String.IsNullOrWhiteSpace(SearchKeywords.Text)))
                        {
                            await _viewModel.ExecuteLoadMorePrivateEventsCommand(_viewModel.filters, _viewModel.event_time, _viewModel.event_type);
                        }
                        else if (e.Item as Models.CollectionPrivateEvents == _viewModel.PrivateEvents[_viewModel.PrivateEvents.Count - 5] && (!String.IsNullOrEmpty(SearchKeywords.Text) && !String.IsNullOrWhiteSpace(SearchKeywords.Text)))
                        {
                            await _viewModel.ExecuteLoadMorePrivateEventsKeywordsCommand(SearchKeywords.Text);
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Refreshes account status without loading events, and calls the server only when both a
        /// user id and an access token are stored. If a relogin popup is shown, closing it reruns
        /// the whole appearing logic.
        /// </summary>
        public async void CheckUserStatus()
        {
            var userId = Guid.Empty;

            try
            {
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            if (userId != Guid.Empty)
            {
                if (!String.IsNullOrEmpty(Preferences.Get("access_token", string.Empty)))
                {
                    var statusActive = await APIService.CheckProfileStatusActive(userId);

                    if (statusActive == "login again" && CrossSettings.Current.Contains("ResponseCode", string.Empty))
                    {
                        if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty, null) == "Login again")
                        {
                            var popup = new PopUpPageLogin();

                            popup.Disappearing += (sender2, e2) =>
                            {
                                LoginPageIsShown = false;
                                OnAppearing();
                            };

                            await Navigation.PushPopupAsync(popup, true);
                            CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty, null);
                        }
                    }
                    else if (statusActive == "false")
                    {
                        await DisplayAlert("Oops!", "Your account has been suspended for violating our terms of service", "Go back");

                        MessagingCenter.Send("true", "ProfileDeleted");
                        ((App)Application.Current).PostDeleteProfile();
                        await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers pending rating invitations and groups them by event for the rating popup; an
        /// empty user id does nothing.
        /// </summary>
        public async void RatingUsers(Guid userId)
        {
            if(userId != Guid.Empty)
            {
                // The two invitation lists are fetched one after the other. A null reply is left
                // out, and if both are null, the combined list stays empty and no popup appears.
                var listPublicRate = await APIService.PublicEventRatingInvitation(userId);
                var listPrivateRate = await APIService.PrivateEventRatingInvitation(userId);

                List<RatingInvitation> ratingInvitations = new List<RatingInvitation>();

                if(listPublicRate != null && listPrivateRate != null)
                {
                    ratingInvitations = listPublicRate.list2.Concat(listPrivateRate.list2).ToList();
                }
                else if (listPublicRate != null && listPrivateRate == null)
                {
                    ratingInvitations = listPublicRate.list2.ToList();
                }
                else if (listPublicRate == null && listPrivateRate != null)
                {
                    ratingInvitations = listPrivateRate.list2.ToList();
                }

                List<Guid> eventUsersId = new List<Guid>();
                List<RatingUsersClass> ratingUsersClasses = new List<RatingUsersClass>();

                if (ratingInvitations.Count() > 0)
                {
                    // Collects distinct event ids in first-seen order; invitations for events A,
                    // B, A give [A, B].
                    foreach (var item in ratingInvitations)
                    {
                        if (!eventUsersId.Contains(item.eventId))
                        {
                            eventUsersId.Add(item.eventId);
                        }
                    }

                    // Each event group takes its name and type from its first invitation, then
                    // gets one user entry per invitation of that event. For example, with
                    // invitations A, B, A, group A holds two users and group B holds one.
                    foreach (var eventid in eventUsersId)
                    {
                        ratingUsersClasses.Add(new RatingUsersClass()
                        {
                            EventId = eventid,
                            EventName = ratingInvitations.Where(x => x.eventId == eventid).FirstOrDefault().eventName,
                            EventType = ratingInvitations.Where(x => x.eventId == eventid).FirstOrDefault().eventType,
                            EventUsers = new List<EventUsersClass>()
                        });

                        foreach (var user in ratingInvitations.Where(x => x.eventId == eventid).ToList())
                        {
                            // The picture is downloaded inside the stream factory, so the download
                            // happens when the image source opens the stream, not while the list
                            // is built.
                            ratingUsersClasses.Where(x => x.EventId == eventid).FirstOrDefault().EventUsers.Add(new EventUsersClass()
                            {
                                UserFriendGroupId = user.friendgroupId,
                                UserId = user.groupmemberId,
                                UserName = user.groupmemberName,
                                UserRating = user.groupmemberRating,
                                UserPicURL = user.groupmemberPic,
                                UserPicSource = ImageSource.FromStream(() => new System.IO.MemoryStream(new System.Net.WebClient().DownloadData(user.groupmemberPic)))
                            });
                        }
                    }

                    // True whenever any invitation exists, since every distinct event id produces
                    // one group.
                    if(ratingUsersClasses.Count > 0)
                    {
                        await Navigation.PushPopupAsync(new PopUpPageRating(ratingUsersClasses), true);
                    }
                }
            }
        }
        
        /// <summary>
        /// Shows the not-found row at 100 units high with its two messages, and stops and collapses
        /// the spinner row. It is used for empty results and for an abandoned city choice.
        /// </summary>
        private void NoPublicEventsFound()
        {
            RowNotFound.Height = new GridLength(100);
            NoEventFound1.Opacity = 1;
            NoEventFound2.Opacity = 1;
            NoEventFound1.Text = "Oops! No public events found!";
            NoEventFound2.Text = "You can create one or edit the filters";
            ActivIndic.IsRunning = false;
            RowActivityIndic.Height = new GridLength(0);
        }

        // PUSH NOTIFICATIONS

        private void ShowAlert(string message)
        {
            // The alert is run on the main thread. If the alert task faults, the continuation
            // rethrows its exception.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Push", message, "OK").ContinueWith((task) =>
                {
                    if (task.IsFaulted)
                    {
                        throw task.Exception;
                    }
                });
            });
        }
    }
}

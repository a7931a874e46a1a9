/*
 * Runs the page that lists the events the signed-in user hosts. The constructor sets up the item
 * template, the view model and the messaging subscriptions. OnAppearing either reuses the view
 * model's cached events or reloads them, then shows either the list or an empty-state message.
 * Scrolling near the end of the list asks the view model for more events. The time, date and type
 * pickers each replace the list's ItemsSource with a subset of the full OwnerEvents collection, so
 * filters do not stack, and clearing restores the full collection and hides the clear button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleRen.ViewModels;
using Xamarin.Forms;
using FenleRen.Models;
using Plugin.Settings;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;




namespace FenleRen.Views
{
    public partial class OwnerPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and also used as the BindingContext, so every handler
        /// reads and writes the same OwnerEvents and SelectedOwnerEvent.
        /// </summary>
        public OwnerViewModel _ownervm;
        public bool nbeventschanged = false;
        partial class lg { internal object[] parentValues; }

        public OwnerPage()
        {
            InitializeComponent();
            // Item cells come from LoadDataTemplate on an lg instance whose parentValues hold this
            // list view and this page; it is assigned right after InitializeComponent has created
            // the controls.
            CollectionOwnerEvents.ItemTemplate = new DataTemplate(new lg { parentValues = new object[] { CollectionOwnerEvents, this } }.LoadDataTemplate);
            _ownervm = new OwnerViewModel();
            DatePicker.Date = DateTime.Today;
            RowCollectionOwner.Height = new GridLength(1, GridUnitType.Star);
            // Resetting ResponseCode to empty means the "Login again" check in OnAppearing only
            // reacts to a value stored after this page was built.
            CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty);
            BindingContext = _ownervm;
            NavigationPage.SetHasBackButton(this, false);
            // The clear-filters button stays hidden until one of the filter handlers shows it.
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;
            // Days before today cannot be picked, and ClearFiltersClicked moves the picker back to
            // this minimum.
            DatePicker.MinimumDate = DateTime.Today;

            // Any sender posting "ReloadOwnerPage" reruns the whole OnAppearing path; the string
            // payload is ignored.
            MessagingCenter.Subscribe<string>(this, "ReloadOwnerPage", (value) =>
            {
                OnAppearing(); 
            });

            MessagingCenter.Subscribe<string>(this, "ReloadCvOwner", (value) =>
            {
                _ownervm.SelectedOwnerEvent = null;
                // Nulling ItemsSource before reassigning the same collection is needed because
                // setting the same instance again raises no property change, so the rows would not
                // refresh.
                CollectionOwnerEvents.ItemsSource = null;
                CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents;

            });

            MessagingCenter.Subscribe<string>(this, "ProfileDeleted", (value) =>
            {
                _ownervm.ClearLists();
            });
        }


        /// <summary>
        /// Runs on every appearance and also from the "ReloadOwnerPage" message, choosing between
        /// the cached list and a fresh load.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            CollectionOwnerEvents.SelectedItem = null;

            // On tablet, desktop and TV the list is centered instead of stretched.
            if (Device.Idiom == TargetIdiom.Tablet ||
             Device.Idiom == TargetIdiom.Desktop ||
              Device.Idiom == TargetIdiom.TV)
            {
                CollectionOwnerEvents.HorizontalOptions = LayoutOptions.Center;
            }


            _ownervm.OnAppearing();

            // The cached list is reused only when the view model's check returns true and the
            // session user saved in settings equals the user_id preference. The single & evaluates
            // both sides, so the check command always runs. After a different account signs in the
            // ids differ, and the else branch reloads.
            if (_ownervm.ExecuteCheckOwnerEventsCommand() & CrossSettings.Current.GetValueOrDefault("SessionUserId", string.Empty) == Xamarin.Essentials.Preferences.Get("user_id", string.Empty)) 
            {
                CollectionOwnerEvents.ItemsSource = null;
                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;

                CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents;
                CollectionOwnerEvents.IsEnabled = true;
                CollectionOwnerEvents.IsVisible = true;
                
            }
            else
            {
                // Recording the current user before loading lets the next appearance for the same
                // user take the cached branch.
                CrossSettings.Current.AddOrUpdateValue("SessionUserId", Xamarin.Essentials.Preferences.Get("user_id", string.Empty));

                await _ownervm.ExecuteLoadOwnerEventsCommand();

                // A "Login again" response code left after the load opens the login popup, and the
                // list handling below still runs afterwards.
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    await PopupNavigation.Instance.PushAsync(new PopUpPageLogin());
                }


                // A non-empty result collapses the spinner row and shows the list; an empty one
                // hides the list and grows the empty-state row to 100 with a prompt to create an
                // event.
                if (_ownervm.OwnerEvents.Count() > 0)
                {
                    ActivIndic.IsRunning = false;
                    RowActivityIndic.Height = new GridLength(0);
                    CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents;
                    CollectionOwnerEvents.IsEnabled = true;
                    CollectionOwnerEvents.IsVisible = true;

                }
                else if (_ownervm.OwnerEvents.Count() == 0)
                {
                        CollectionOwnerEvents.IsEnabled = false;
                        CollectionOwnerEvents.IsVisible = false;
                        RowActivityIndic.Height = new GridLength(0);
                        ActivIndic.IsRunning = false;
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! You are not hosting any event";
                        NoEventFound2.Text = "Create one here!";

                }

            }

            // Removing the handler before adding it keeps exactly one subscription, however many
            // times OnAppearing runs.
            CollectionOwnerEvents.ItemAppearing -= OwnerEventAppearing;
            CollectionOwnerEvents.ItemAppearing += OwnerEventAppearing;

        }


        /// <summary>
        /// Infinite scroll: when the item fifth from the end becomes visible, more events are
        /// requested. For example, with 20 events loaded, the item at index 15 appearing triggers
        /// ExecuteLoadMoreOwnerEventsCommand; a list with fewer than 5 events never pages.
        /// </summary>
        private async void OwnerEventAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (_ownervm.OwnerEvents.Count == 0)
                return; //nothing was loaded, do not go further

            if (_ownervm.OwnerEvents.Count >= 5)
            {
                if (e.Item as CollectionOwnerEvents == _ownervm.OwnerEvents[_ownervm.OwnerEvents.Count - 5]) //check if current item has appeared is X item from the end.
                {
                    await _ownervm.ExecuteLoadMoreOwnerEventsCommand(); // if so, you request more data
                }
            }
        }





        public async void CreateEvent(object sender, EventArgs eventArgs)
        {

            
            // Navigates through the Shell route registered as "CreateEvent".
            await Shell.Current.GoToAsync("CreateEvent");
            

        }



        private void TimePickerClicked(object sender, EventArgs e)
        {
                // SelectedIndex becomes -1 when ClearFiltersClicked resets the picker, so that
                // change is ignored here.
                if (TimePicker.SelectedIndex != -1)
                {
                    NoEventFound1.Text = "";
                    NoEventFound2.Text = "";
                    RowNotFound.Height = new GridLength(0);
                    ButtonClearFilters.IsEnabled = true;
                    ButtonClearFilters.IsVisible = true;

                    // The time buckets read fullTime as an hour, a colon, the minutes, a space and
                    // AM or PM. The hour is the text before the first ':' and the period is the
                    // second space-separated word, so "9:30 AM" gives hour 9 and "AM".
                    if (TimePicker.SelectedItem.ToString() == "Morning")
                    {
                        try
                        {
                            // Morning keeps AM hours below 12, so a time such as "12:10 AM" is
                            // left out.
                            CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents.Where(u => int.Parse(u.fullTime.Split(':')[0].ToString()) < 12 & u.fullTime.Split(' ')[1] == "AM");
                        }
                        catch
                        {
                            CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents;
                        }
                        // ItemsSource is a non-generic sequence, so it is cast to objects before
                        // counting; a count of zero shows the empty-state message.
                        if (CollectionOwnerEvents.ItemsSource.Cast<Object>().Count() == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No events found!";
                            NoEventFound2.Text = "Create an event here";
                        }
                    }
                    else if (TimePicker.SelectedItem.ToString() == "Afternoon")
                    {
                        try
                        {
                            // Afternoon keeps PM times whose hour is 12 or below 5: "12:15 PM" and
                            // "3:00 PM" match, while "5:00 PM" does not.
                            CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents.Where(u => (int.Parse(u.fullTime.Split(':')[0].ToString()) == 12 | int.Parse(u.fullTime.Split(':')[0].ToString()) < 5) & u.fullTime.Split(' ')[1] == "PM");
                        }
                        catch
                        {
                            CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents;
                        }
                        if (CollectionOwnerEvents.ItemsSource.Cast<Object>().Count() == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No events found!";
                            NoEventFound2.Text = "Create an event here";
                        }
                    }
                    else if (TimePicker.SelectedItem.ToString() == "Evening")
                    {
                        try
                        {
                            // Evening keeps PM hours 5 through 7, e.g. "6:45 PM".
                            CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents.Where(u => 4 < int.Parse(u.fullTime.Split(':')[0].ToString()) & int.Parse(u.fullTime.Split(':')[0].ToString()) < 8 & u.fullTime.Split(' ')[1] == "PM");
                        }
                        catch
                        {
                            CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents;
                        }
                        if (CollectionOwnerEvents.ItemsSource.Cast<Object>().Count() == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No events found!";
                            NoEventFound2.Text = "Create an event here";
                        }
                    }
                    else if (TimePicker.SelectedItem.ToString() == "Night")
                    {
                        try
                        {
                            // Night keeps PM hours 8 through 11; "12:xx PM" belongs to Afternoon
                            // instead.
                            CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents.Where(u => 7 < int.Parse(u.fullTime.Split(':')[0].ToString()) & int.Parse(u.fullTime.Split(':')[0].ToString()) < 12 & u.fullTime.Split(' ')[1] == "PM");
                        }
                        catch
                        {
                            CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents;
                        }
                        if (CollectionOwnerEvents.ItemsSource.Cast<Object>().Count() == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No events found!";
                            NoEventFound2.Text = "Create an event here";
                        }
                    }

                }
                else
                {
                    return;
                }
        }




        private void SelectedDate(object sender, EventArgs e)
        {
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = new GridLength(0);
            ButtonClearFilters.IsEnabled = true;
            ButtonClearFilters.IsVisible = true;
            try
            {
                // The invariant-culture format renders the picked day as "MM/dd/yyyy hh:mm:ss tt",
                // and the part before the first space is just the zero-padded month/day/year text,
                // which must equal private_event_Day exactly.
                CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents.Where(u => u.private_event_Day == DatePicker.Date.Date.ToString("MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture).Split(' ')[0]);
            }
            catch
            {
                CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents;
            }

            if (CollectionOwnerEvents.ItemsSource.Cast<Object>().Count() == 0)
            {
                RowNotFound.Height = new GridLength(100);
                NoEventFound1.Text = "Oops! No events found!";
                NoEventFound2.Text = "Create an event here";
            }

        }


        private void TypePickerClicked(object sender, EventArgs e)
        {
            if (TypePicker.SelectedIndex != -1)
            {
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = new GridLength(0);
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;
                // Only this handler also sets the button's opacity back to 1.
                ButtonClearFilters.Opacity = 1;

                // The type must equal the picker's item text exactly, case included.
                CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents.Where(u => u.private_event_Type == TypePicker.SelectedItem.ToString());

                if (CollectionOwnerEvents.ItemsSource.Cast<Object>().Count() == 0)
                {
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Text = "Oops! No events found!";
                    NoEventFound2.Text = "Create an event here";
                }

            }
            else
            {
                return;
            }
        }



        /// <summary>
        /// Resets every filter and shows the full collection again; resetting the two pickers to -1
        /// fires their handlers, which return at once on -1.
        /// </summary>
        private void ClearFiltersClicked(object sender, EventArgs e)
        {
            TimePicker.SelectedIndex = -1;
            TypePicker.SelectedIndex = -1;
            // MinimumDate is today, so the date picker returns to today.
            DatePicker.Date = DatePicker.MinimumDate;
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = new GridLength(0);
            CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents;
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;
        }

    }
}

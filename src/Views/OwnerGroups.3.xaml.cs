/*
 * Shows the groups the current user hosts in a list. It loads them through OwnerGroupsViewModel
 * when the page appears and lets the user narrow the list by time of day, date or event type. The
 * view model owns the OwnerGroups collection, and each filter assigns a new sequence over that
 * whole collection to the list's ItemsSource, so filters replace one another rather than combine.
 * MessagingCenter subscriptions made in the constructor let other pages remove a group, rebind the
 * list or clear the view model's data. The handlers show and hide the empty-result message row and
 * the clear-filters button as the list changes.
 */
using FenleRen.Models;
using FenleRen.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerGroups : ContentPage
    {
        /// <summary>
        /// The page's binding context; the message handlers, OnAppearing and all filters read its
        /// OwnerGroups collection.
        /// </summary>
        public OwnerGroupsViewModel _ownervm;
        public bool nbeventschanged;
        public OwnerGroups()
        {
            // Builds the layout and assigns every control field used below, so it must run before
            // any of them is touched.
            InitializeComponent();

            _ownervm = new OwnerGroupsViewModel();

            DatePicker.Date = DateTime.Today;

            RowCollectionOwner.Height = new GridLength(1, GridUnitType.Star);

            // Clears the stored response code so the "Login again" check in OnAppearing does not
            // act on a value left from before this page was created.
            CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty);

            
            BindingContext = _ownervm;

            this.BackgroundColor = (Color)Application.Current.Resources["White"];

            NavigationPage.SetHasBackButton(this, false);

            // The clear-filters button stays hidden until a picker handler applies a filter.
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;

            // Both status rows start collapsed; OnAppearing and the filter handlers reopen the
            // not-found row when a list comes out empty.
            RowActivityIndic.Height = new GridLength(0);
            RowNotFound.Height = new GridLength(0);
            // On tablets, desktops and TVs the list is centred instead of filling the wide screen.
            if (Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.TV)
            {
                CollectionOwnerGroups.HorizontalOptions = LayoutOptions.Center;
            }

            // Removes the first group whose GroupID matches the sent string; Guid.Parse throws if
            // the string is not a GUID.
            MessagingCenter.Subscribe<String>(this, "DeletePrivateGroup", (value) =>
            {
                Guid removeGroupId = Guid.Parse(value);
                var CollectionownerGroups = _ownervm.OwnerGroups.Where(u => u.GroupID == removeGroupId).FirstOrDefault();
                _ownervm.OwnerGroups.Remove(CollectionownerGroups);
            });

            // Only the string "True" reloads. OnAppearing is async void and not awaited here, so
            // the lines below run as soon as it reaches its first await, possibly before a load
            // finishes. ItemsSource is set to null first because assigning the same collection
            // again would not count as a change, and the list would not rebuild its rows.
            MessagingCenter.Subscribe<String>(this, "ReloadOwnerPage", (value) =>
            {
                if (value == "True")
                {
                    Console.WriteLine(value);
                    OnAppearing();
                    _ownervm.SelectedOwnerGroup = null;
                    CollectionOwnerGroups.ItemsSource = null;
                    CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups;
                    
                }
            });

            // Rebinds the list to the full collection and drops the selection without reloading;
            // the pickers and clear button keep their state even though the list is no longer
            // filtered.
            MessagingCenter.Subscribe<String>(this, "ReloadCvOwner", (value) =>
            {
                _ownervm.SelectedOwnerGroup = null;
                CollectionOwnerGroups.ItemsSource = null;
                CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups;
            });

            MessagingCenter.Subscribe<String>(this, "ProfileDeleted", (value) =>
            {
                _ownervm.ClearLists();
            });

            // Calls the load-more command when the item fifth from the end comes into view. With
            // 20 groups, the item at index 15 triggers it; with fewer than 5 groups nothing is
            // loaded.
            CollectionOwnerGroups.ItemAppearing += async (sender, e) =>
            {
                
                if (_ownervm.OwnerGroups.Count == 0) { return; }
                if (_ownervm.OwnerGroups.Count >= 5 && e.Item as CollectionOwnerGroups == _ownervm.OwnerGroups[(_ownervm.OwnerGroups.Count - 5)])
                    await _ownervm.ExecuteLoadMoreOwnerGroupsCommand();
            };

        }


        /// <summary>
        /// Runs on each display of the page and also directly from the ReloadOwnerPage message.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Clears the highlighted row so the same group can be chosen again after returning to
            // the page.
            CollectionOwnerGroups.SelectedItem = null;

            // When the check command returns true, the existing collection is shown without
            // calling the load command; otherwise the load is awaited first.
            if (_ownervm.ExecuteCheckOwnerGroupsCommand())
            {
                RowActivityIndic.Height = new GridLength(0);
                ActivIndic.IsRunning = false;
                CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups;
                CollectionOwnerGroups.IsEnabled = true;
                CollectionOwnerGroups.IsVisible = true;
            }
            else
            {
                await _ownervm.ExecuteLoadOwnerGroupsCommand();
                // Read after the load: "Login again" opens the login popup, and the count checks
                // below still run afterwards.
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin());
                }
                // A non-empty result shows the list; an empty one leaves the list as it was and
                // opens the not-found row, 100 units high, with the hosting prompt.
                if (_ownervm.OwnerGroups.Count() > 0)
                {
                    ActivIndic.IsRunning = false;
                    RowActivityIndic.Height = new GridLength(0);
                    CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups;
                    CollectionOwnerGroups.IsEnabled = true;
                    CollectionOwnerGroups.IsVisible = true;
                } else if (_ownervm.OwnerGroups.Count() == 0)
                {
                    RowActivityIndic.Height = new GridLength(0);
                    ActivIndic.IsRunning = false;
                    RowNotFound.Height = new GridLength(100);
                    NoGroupFound1.Text = "Oops! You are not yet hosting a group";
                    NoGroupFound2.Text = "Create an event here";
                    NoGroupFound2.IsEnabled = true;
                    NoGroupFound3.Text = " or change preferences of the events you're hosting";
                    NoGroupFound3.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Tap handler of the NoGroupFound2 link; the relative Shell route pushes the create page
        /// on top of this one.
        /// </summary>
        public async void CreateEvent(object sender, EventArgs eventArgs)
        {
            await Shell.Current.GoToAsync("CreateEvent");
        }

        /// <summary>
        /// Tap handler of the NoGroupFound3 link; the leading // makes the Shell route absolute, so
        /// it switches to OwnerEventsTab instead of pushing a page.
        /// </summary>
        public async void GoToInterests(object sender, EventArgs eventArgs)
        {
            await Shell.Current.GoToAsync("//OwnerEventsTab");
        }

        /// <summary>
        /// ClearFiltersClicked sets SelectedIndex to -1, which raises this handler again; the guard
        /// keeps that reset from filtering.
        /// </summary>
        private void TimePickerClicked(object sender, EventArgs e)
        {
            if (TimePicker.SelectedIndex != -1)
            {
                NoGroupFound1.Text = "";
                NoGroupFound2.Text = "";
                NoGroupFound3.Text = "";
                RowNotFound.Height = new GridLength(0);
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                // Eventtime is read as text like "3:30 PM": the part before ':' is the hour and
                // the part after the space is the AM/PM marker. Hour 3 with PM passes only the
                // Afternoon test.
                if (TimePicker.SelectedItem.ToString() == "Morning")
                {
                    try
                    {
                        // Morning keeps AM times with an hour below 12, such as "9:15 AM".
                        CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups.Where(u =>

                        Int32.Parse(u.Eventtime.Split(':')[0].ToString()) < 12 & u.Eventtime.Split(' ')[1] == "AM");
                    }
                    catch { CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups; }

                    // Where is lazy, so Count() here runs the predicate over the groups, and the
                    // list runs it again when it draws.
                    if (CollectionOwnerGroups.ItemsSource.Cast<object>().Count() == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoGroupFound1.Text = "Oops! No groups found!";
                        NoGroupFound2.Text = "Create an event here";
                        NoGroupFound2.IsEnabled = true;
                        NoGroupFound3.Text = " or change preferences of the events you're hosting";
                        NoGroupFound3.IsEnabled = true;
                    }

                }
                else if (TimePicker.SelectedItem.ToString() == "Afternoon")
                {
                    try
                    {
                        // Afternoon is 12 PM plus 1 to 4 PM.
                        CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups.Where(u =>

                            (Int32.Parse(u.Eventtime.Split(':')[0].ToString()) == 12 | Int32.Parse(u.Eventtime.Split(':')[0].ToString()) < 5) & u.Eventtime.Split(' ')[1] == "PM");
                    }
                    catch { CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups; }

                    if (CollectionOwnerGroups.ItemsSource.Cast<object>().Count() == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoGroupFound1.Text = "Oops! No groups found!";
                        NoGroupFound2.Text = "Create an event here";
                        NoGroupFound2.IsEnabled = true;
                        NoGroupFound3.Text = " or change preferences of the events you're hosting";
                        NoGroupFound3.IsEnabled = true;
                    }

                }
                else if (TimePicker.SelectedItem.ToString() == "Evening")
                {
                    try
                    {
                        // Evening is 5 to 7 PM: the hour must be above 4 and below 8.
                        CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups.Where(u =>

                            4 < Int32.Parse(u.Eventtime.Split(':')[0].ToString()) & Int32.Parse(u.Eventtime.Split(':')[0].ToString()) < 8 & u.Eventtime.Split(' ')[1] == "PM");
                    }
                    catch { CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups; }

                    if (CollectionOwnerGroups.ItemsSource.Cast<object>().Count() == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoGroupFound1.Text = "Oops! No groups found!";
                        NoGroupFound2.Text = "Create an event here";
                        NoGroupFound2.IsEnabled = true;
                        NoGroupFound3.Text = " or change preferences of the events you're hosting";
                        NoGroupFound3.IsEnabled = true;
                    }

                }
                else if (TimePicker.SelectedItem.ToString() == "Night")
                {
                    try
                    {
                        // Night is 8 to 11 PM.
                        CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups.Where(u =>

                            7 < Int32.Parse(u.Eventtime.Split(':')[0].ToString()) & Int32.Parse(u.Eventtime.Split(':')[0].ToString()) < 12 & u.Eventtime.Split(' ')[1] == "PM");
                    }
                    catch { CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups; }

                    if (CollectionOwnerGroups.ItemsSource.Cast<object>().Count() == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoGroupFound1.Text = "Oops! No groups found!";
                        NoGroupFound2.Text = "Create an event here";
                        NoGroupFound2.IsEnabled = true;
                        NoGroupFound3.Text = " or change preferences of the events you're hosting";
                        NoGroupFound3.IsEnabled = true;
                    }

                }
            }
        }
        /// <summary>
        /// Keeps groups whose Eventday text equals the picked date written as MM/dd/yyyy with the
        /// invariant culture. For a match, the stored day must use a two-digit month and day and a
        /// four-digit year, separated by slashes, whatever the device culture.
        /// </summary>
        private void SelectedDate(object sender, EventArgs e)
        {
            NoGroupFound1.Text = "";
            NoGroupFound2.Text = "";
            NoGroupFound3.Text = "";
            RowNotFound.Height = new GridLength(0);
            ButtonClearFilters.IsEnabled = true;
            ButtonClearFilters.IsVisible = true;
            try
            {
                CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups.Where(u => u.Eventday == DatePicker.Date.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture)
                );
            }
            catch { CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups; }

            if (CollectionOwnerGroups.ItemsSource.Cast<object>().Count() == 0)
            {
                RowNotFound.Height = new GridLength(100);
                NoGroupFound1.Text = "Oops! No public groups found!";
                NoGroupFound2.Text = "Create an event here";
                NoGroupFound2.IsEnabled = true;
                NoGroupFound3.Text = " or change preferences of the events you're hosting";
                NoGroupFound3.IsEnabled = true;
            }
        }


        /// <summary>
        /// Keeps groups whose Eventtype equals the chosen picker string exactly, including case.
        /// </summary>
        private void TypePickerClicked(object sender, EventArgs e)
        {
            if (TypePicker.SelectedIndex != -1)
            {
                NoGroupFound1.Text = "";
                NoGroupFound2.Text = "";
                NoGroupFound3.Text = "";
                RowNotFound.Height = new GridLength(0);
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups.Where(u => u.Eventtype == TypePicker.SelectedItem.ToString());

                if (CollectionOwnerGroups.ItemsSource.Cast<object>().Count() == 0)
                {
                    RowNotFound.Height = new GridLength(100);
                    NoGroupFound1.Text = "Oops! No public groups found!";
                    NoGroupFound2.Text = "Create an event here";
                    NoGroupFound2.IsEnabled = true;
                    NoGroupFound3.Text = " or change preferences of the events you're hosting";
                    NoGroupFound3.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Setting both pickers to -1 raises their handlers, which return early. If the date change
        /// raises DateSelected, SelectedDate filters and shows the button during that assignment,
        /// and the lines below then overwrite both.
        /// </summary>
        private void ClearFiltersClicked(object sender, EventArgs e)
        {
            TimePicker.SelectedIndex = -1;
            TypePicker.SelectedIndex = -1;
            DatePicker.Date = DateTime.Now;

            NoGroupFound1.Text = "";
            NoGroupFound2.Text = "";
            NoGroupFound3.Text = "";
            RowNotFound.Height = new GridLength(0);

            CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups;

            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;
        }

    }
}

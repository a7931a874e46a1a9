/*
 * Filters the past public and private interest lists held by _interestsviewModel by time of day,
 * date or event type, and shows the result in the page's two collection views. The
 * PrivateEventsToggled switch decides which list and which view each handler touches. The other
 * view keeps whatever source it already had. Each filter handler first hides the not-found row and
 * shows the clear-filters button. It then rebuilds ItemsSource from the full list, counts the
 * result and, if nothing matched, opens the not-found row with a message. ClearFiltersClicked
 * resets the pickers, date and city entry, restores the unfiltered list and hides the button,
 * while TapBrowseEvent navigates to the FlyoutTab route.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Models;
using FFImageLoading;
using FFImageLoading.Transformations;
using FenleRen.Services;
using FenleRen.ViewModels;
using FenleRen.Renderers;
using System.Data;

namespace FenleRen.Views
{
    public partial class InterestsPagePast : ContentPage
    {
        /// <summary>
        /// Handles a time-of-day choice. The text before the first ':' in fullTime is parsed as the
        /// hour, and the second space-separated token is taken as the marker, so "9:30 AM" gives
        /// hour 9 and "AM". The buckets are Morning (hour below 12, AM), Afternoon (12 or below 5,
        /// PM), Evening (5 to 7, PM) and Night (8 to 11, PM). An item at 12:xx AM fits none of
        /// them.
        /// </summary>
        private void TimePickerClicked(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no item is selected, which is what ClearFiltersClicked
            // sets; in that case the handler changes nothing.
            if (TimePicker.SelectedIndex != -1)
            {
                // Clears any message left by an earlier empty result and collapses its row before
                // filtering, so a stale "not found" does not stay visible when this filter finds
                // items.
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = new GridLength(0);
                // A filter is now applied, so the clear-filters button is made usable and visible.
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                // Every branch starts from the full view-model list rather than the current
                // ItemsSource, so a time filter replaces any date or type filter chosen before
                // instead of narrowing it.
                if (TimePicker.SelectedItem.ToString() == "Morning")
                {
                    //Public Events
                    if (PrivateEventsToggled.IsToggled == false)
                    {
                        try
                        {
                            // For "11:45 AM", Split(':')[0] is "11", which is below 12, and
                            // Split(' ')[1] is "AM", so the item is kept. The & operator does not
                            // short-circuit, so both sides are evaluated for each item. The query
                            // is deferred and runs when it is enumerated.
                            CollectionPublicEvents.ItemsSource = (from u in _interestsviewModel.PastPublicInterests where (int.Parse(u.fullTime.Split(':')[0].ToString()) < 12 & (u.fullTime.Split(' ')[1] == "AM")) select u);
                        }
                        catch {
                            // If an exception is caught here, the full unfiltered public list is
                            // shown instead.
                            CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;
                        }

                        // Cast<Object>() lets the untyped ItemsSource be counted; counting
                        // enumerates the query and so runs the filter.
                        int counting = CollectionPublicEvents.ItemsSource.Cast<Object>().Count();

                        // Zero matches gives the not-found row a height of 100 and fills both
                        // labels; the collection view itself simply shows no items.
                        if (counting == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No public events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                    //Private Events
                    else if (PrivateEventsToggled.IsToggled == true)
                    {
                        // Same Morning test applied to the private list; only
                        // CollectionPrivateEvents is changed.
                        try
                        {
                            CollectionPrivateEvents.ItemsSource = (from u in _interestsviewModel.PastPrivateInterests where (int.Parse(u.fullTime.Split(':')[0].ToString()) < 12 & (u.fullTime.Split(' ')[1] == "AM")) select u);
                        }
                        catch
                        {
                            CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;
                        }

                        int counting = CollectionPrivateEvents.ItemsSource.Cast<Object>().Count();

                        if (counting == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No private events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                }
                else if (TimePicker.SelectedItem.ToString() == "Afternoon")
                {
                    if (PrivateEventsToggled.IsToggled == false)
                    {
                        //Public Events
                        try
                        {
                            // Afternoon covers 12 PM and 1 to 4 PM. "12:10 PM" passes through the
                            // == 12 test and "4:59 PM" through the < 5 test. "5:00 PM" fails both
                            // and belongs to Evening.
                            CollectionPublicEvents.ItemsSource = (from u in _interestsviewModel.PastPublicInterests
                                                                  where ((int.Parse(u.fullTime.Split(':')[0].ToString()) == 12 |
                                                                          (int.Parse(u.fullTime.Split(':')[0].ToString()) < 5)) &
                                                                          (u.fullTime.Split(' ')[1] == "PM"))
                                                                  select u);
                        }
                        catch
                        {
                            CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;
                        }

                        int counting = CollectionPublicEvents.ItemsSource.Cast<Object>().Count();

                        if (counting == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No public events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                    else if (PrivateEventsToggled.IsToggled == true)
                    {
                        //Private Events
                        try
                        {
                            CollectionPrivateEvents.ItemsSource = (from u in _interestsviewModel.PastPrivateInterests
                                                                   where ((int.Parse(u.fullTime.Split(':')[0].ToString()) == 12 |
                                                                          (int.Parse(u.fullTime.Split(':')[0].ToString()) < 5)) &
                                                                          (u.fullTime.Split(' ')[1] == "PM"))
                                                                   select u);
                        }
                        catch
                        {
                            CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;
                        }

                        int counting = CollectionPrivateEvents.ItemsSource.Cast<Object>().Count();

                        if (counting == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No private events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                }
                else if (TimePicker.SelectedItem.ToString() == "Evening")
                {
                    // Evening and Night follow the same public/private split as the two branches
                    // above.
                    if (PrivateEventsToggled.IsToggled == false)
                    {
                        //Public evening events
                        try
                        {
                            // Evening keeps hours above 4 and below 8 with a PM marker, so "7:30
                            // PM" is kept and "8:00 PM" is not.
                            CollectionPublicEvents.ItemsSource = (from u in _interestsviewModel.PastPublicInterests
                                                                  where (int.Parse(u.fullTime.Split(':')[0].ToString()) > 4 &
                                                                          int.Parse(u.fullTime.Split(':')[0].ToString()) < 8 &
                                                                          (u.fullTime.Split(' ')[1] == "PM"))
                                                                  select u);
                        }
                        catch
                        {
                            CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;
                        }

                        int counting = CollectionPublicEvents.ItemsSource.Cast<Object>().Count();

                        if (counting == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No public events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                    else if (PrivateEventsToggled.IsToggled == true)
                    {
                        //Private evening events
                        try
                        {
                            CollectionPrivateEvents.ItemsSource = (from u in _interestsviewModel.PastPrivateInterests
                                                                   where (int.Parse(u.fullTime.Split(':')[0].ToString()) > 4 &
                                                                          int.Parse(u.fullTime.Split(':')[0].ToString()) < 8 &
                                                                          (u.fullTime.Split(' ')[1] == "PM"))
                                                                   select u);
                        }
                        catch
                        {
                            CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;
                        }

                        int counting = CollectionPrivateEvents.ItemsSource.Cast<Object>().Count();

                        if (counting == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No private events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                }
                else if (TimePicker.SelectedItem.ToString() == "Night")
                {
                    if (PrivateEventsToggled.IsToggled == false)
                    {
                        //Public night events
                        try
                        {
                            // Night keeps hours 8 to 11 PM. "12:30 PM" is excluded because 12 is
                            // not below 12; the Afternoon test catches it instead.
                            CollectionPublicEvents.ItemsSource = (from u in _interestsviewModel.PastPublicInterests
                                                                  where (int.Parse(u.fullTime.Split(':')[0].ToString()) > 7 &
                                                                          int.Parse(u.fullTime.Split(':')[0].ToString()) < 12 &
                                                                          (u.fullTime.Split(' ')[1] == "PM"))
                                                                  select u);
                        }
                        catch
                        {
                            CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;
                        }

                        int counting = CollectionPublicEvents.ItemsSource.Cast<Object>().Count();

                        if (counting == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No public events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                    else if (PrivateEventsToggled.IsToggled == true)
                    {
                        //Private night events
                        try
                        {
                            CollectionPrivateEvents.ItemsSource = (from u in _interestsviewModel.PastPrivateInterests
                                                                   where (int.Parse(u.fullTime.Split(':')[0].ToString()) > 7 &
                                                                          int.Parse(u.fullTime.Split(':')[0].ToString()) < 12 &
                                                                          (u.fullTime.Split(' ')[1] == "PM"))
                                                                   select u);
                        }
                        catch
                        {
                            CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;
                        }

                        int counting = CollectionPrivateEvents.ItemsSource.Cast<Object>().Count();

                        if (counting == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No private events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filters the active list to items whose EventDate string equals the picked date. There is
        /// no -1 style guard here, so it filters on whatever date the picker holds. Like the other
        /// handlers, it replaces any earlier time or type filter.
        /// </summary>
        private void SelectedDate(object sender, EventArgs e)
        {
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = new GridLength(0);
            ButtonClearFilters.IsEnabled = true;
            ButtonClearFilters.IsVisible = true;

            if (PrivateEventsToggled.IsToggled == false)
            {
                //Public
                try
                {
                    // The date is formatted with a time part and then cut at the first space,
                    // leaving only the "MM/dd/yyyy" part; 3 July 2021 becomes "07/03/2021". The
                    // match is exact string equality, so EventDate must use the same zero-padded
                    // layout. A '/' in a custom format is replaced by the current culture's date
                    // separator.
                    CollectionPublicEvents.ItemsSource = (from u in _interestsviewModel.PastPublicInterests where (u.EventDate == DatePicker.Date.Date.ToString("MM/dd/yyyy hh:mm:ss tt").Split(' ')[0]) select u);
                }
                catch {
                    CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;
                }

                // Counting runs the date query; an empty result opens the not-found row with the
                // public message.
                int counting = CollectionPublicEvents.ItemsSource.Cast<Object>().Count();

                if (counting == 0)
                {
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Text = "Oops! No public events found!";
                    NoEventFound2.Text = "What about creating one?";
                }
            }
            else if (PrivateEventsToggled.IsToggled == true)
            {
                //Private
                try
                {
                    // Same date comparison against the private list, updating only
                    // CollectionPrivateEvents.
                    CollectionPrivateEvents.ItemsSource = (from u in _interestsviewModel.PastPrivateInterests where (u.EventDate == DatePicker.Date.Date.ToString("MM/dd/yyyy hh:mm:ss tt").Split(' ')[0]) select u);
                }
                catch
                {
                    CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;
                }

                int counting = CollectionPrivateEvents.ItemsSource.Cast<Object>().Count();

                if (counting == 0)
                {
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Text = "Oops! No private events found!";
                    NoEventFound2.Text = "What about creating one?";
                }
            }
        }

        /// <summary>
        /// Filters the active list to items whose EventType equals the selected item's text. String
        /// == is an ordinal, case-sensitive comparison, so "Sports" does not match "sports".
        /// </summary>
        private void TypePickerClicked(object sender, EventArgs e)
        {
            // Returns without filtering when the type picker has been reset to -1 by
            // ClearFiltersClicked.
            if (TypePicker.SelectedIndex != -1)
            {
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = new GridLength(0);
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                if (PrivateEventsToggled.IsToggled == false)
                {
                    //Public
                    CollectionPublicEvents.ItemsSource = (from u in _interestsviewModel.PastPublicInterests where (u.EventType == TypePicker.SelectedItem.ToString()) select u);

                    int counting = CollectionPublicEvents.ItemsSource.Cast<Object>().Count();

                    if (counting == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! No public events found!";
                        NoEventFound2.Text = "What about creating one?";
                    }
                }
                else if (PrivateEventsToggled.IsToggled == true)
                {
                    //Private
                    CollectionPrivateEvents.ItemsSource = (from u in _interestsviewModel.PastPrivateInterests where (u.EventType == TypePicker.SelectedItem.ToString()) select u);

                    // Counting runs the type query on the private list; no matches shows the
                    // private not-found message.
                    int counting = CollectionPrivateEvents.ItemsSource.Cast<Object>().Count();

                    if (counting == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! No private events found!";
                        NoEventFound2.Text = "What about creating one?";
                    }
                }
            }
        }

        /// <summary>
        /// Resets the search inputs and restores the unfiltered list, but only for the collection
        /// chosen by the toggle. The other collection keeps whatever source a filter last gave it.
        /// </summary>
        void ClearFiltersClicked(object sender, EventArgs e)
        {
            // Writes "City, State" into the entry's Text.
            EntCitySearch.Text = "City, State";
            // Sends the "ResetEntCitySearch" message with the string "true" as sender, so any
            // subscriber to that message with a string sender can reset its own city-search state.
            MessagingCenter.Send("true", "ResetEntCitySearch");
            // Setting -1 clears both picker selections. If their handlers run on this change,
            // their -1 guards make them return without re-filtering.
            TimePicker.SelectedIndex = -1;
            TypePicker.SelectedIndex = -1;
            // Moves the date picker back to its MinimumDate.
            DatePicker.Date = DatePicker.MinimumDate;
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            // Collapses the not-found row, since the restored full list replaces any empty result.
            RowNotFound.Height = new GridLength(0);

            if (PrivateEventsToggled.IsToggled == false)
            {
                CollectionPublicEvents.ItemsSource = _interestsviewModel.PastPublicInterests;
            }
            else if (PrivateEventsToggled.IsToggled == true)
            {
                CollectionPrivateEvents.ItemsSource = _interestsviewModel.PastPrivateInterests;
            }
            // The button stays hidden until one of the filter handlers shows it again.
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;
        }

        /// <summary>
        /// Event handlers must be async void to await; this one navigates without touching the
        /// lists.
        /// </summary>
        private async void TapBrowseEvent(object sender, EventArgs e)
        {
            // The leading "//" makes this an absolute Shell route, so navigation goes to the
            // FlyoutTab route rather than being pushed relative to this page.
            await Shell.Current.GoToAsync("//FlyoutTab");
        }
    }
}

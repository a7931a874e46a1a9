/*
 * Filters the public or private event lists on the interests page by time of day, date or event
 * type, and clears those filters again. Each filter handler hides the not-found row, shows the
 * clear-filters button, and then, depending on the private-events toggle, replaces the ItemsSource
 * of just one of the two collection views with a query over the full list held by
 * _interestsviewModel. Because every query starts from the full list, choosing a second filter
 * replaces the first one rather than narrowing it further. When a query yields nothing, the
 * not-found row is given height and its two labels get text. ClearFiltersClicked restores the
 * controls and the unfiltered list.
 */
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class InterestsPage : ContentPage
    {
        /// <summary>
        /// Picks a time-of-day bucket from the selected picker text and keeps events whose fullTime
        /// string falls in it. Hour and meridiem are read straight from the text, so fullTime is
        /// expected in a form like "7:30 PM".
        /// </summary>
        private void TimePickerClicked(object sender, EventArgs e)
        {
            // A cleared selection (index -1, as ClearFiltersClicked sets) makes the handler return
            // without touching the lists.
            if (TimePicker.SelectedIndex != -1)
            {
                // Resets the not-found message before filtering, so a message from an earlier
                // empty result does not linger when the new result has items.
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = new GridLength(0);
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                // Only these four picker texts are handled; any other text leaves the lists as
                // they were, though the clear button is still shown.
                if (TimePicker.SelectedItem.ToString() == "Morning")
                {
                    if (!PrivateEventsToggled.IsToggled)
                    {
                        // The text before the first ':' gives the hour and the second
                        // space-separated token gives the meridiem. For "9:15 AM" that is 9 and
                        // "AM", so the event is kept. "12:30 AM" has hour 12 and is not kept. The
                        // non-short-circuit & evaluates both sides for every item.
                        try { CollectionPublicEvents.ItemsSource = (from u in _interestsviewModel.PublicInterests where ((int.Parse(u.fullTime.Split(':')[0].ToString()) < 12) & (u.fullTime.Split(' ')[1] == "AM")) select u); }
                        catch { CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests; }
                        // ItemsSource is typed as a non-generic IEnumerable, so it is cast to
                        // object to get a LINQ Count. This also enumerates the query and runs the
                        // predicate over every item.
                        if ((CollectionPublicEvents.ItemsSource.Cast<object>().Count()) == 0)
                        {
                            // Height 100 makes the hidden message row visible; height 0 elsewhere
                            // collapses it again.
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No public events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                    else if (PrivateEventsToggled.IsToggled)
                    {
                        // Same Morning rule as for public events, applied to the private list and
                        // its collection view.
                        try { CollectionPrivateEvents.ItemsSource = (from u in _interestsviewModel.PrivateInterests where ((int.Parse(u.fullTime.Split(':')[0].ToString()) < 12) & (u.fullTime.Split(' ')[1] == "AM")) select u); }
                        catch { CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests; }
                        if ((CollectionPrivateEvents.ItemsSource.Cast<object>().Count()) == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No private events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                }

                else if (TimePicker.SelectedItem.ToString() == "Afternoon")
                {
                    if (!PrivateEventsToggled.IsToggled)
                    {
                        // Keeps an item when its hour is 12 whatever the meridiem, or when the
                        // hour is below 5 and the meridiem is PM. For example, "12:10 PM" and
                        // "3:00 PM" pass, while "5:00 PM" fails. With |, both sides are evaluated
                        // even when the first is true.
                        try { CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests.Where(u => (int.Parse(u.fullTime.Split(':')[0].ToString()) == 12) | ((int.Parse(u.fullTime.Split(':')[0].ToString()) < 5) & (u.fullTime.Split(' ')[1] == "PM"))); }
                        catch { CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests; }
                        if ((CollectionPublicEvents.ItemsSource.Cast<object>().Count()) == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No public events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                    else if (PrivateEventsToggled.IsToggled)
                    {
                        // Same Afternoon rule as above, run against the private list.
                        try { CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests.Where(u => (int.Parse(u.fullTime.Split(':')[0].ToString()) == 12) | ((int.Parse(u.fullTime.Split(':')[0].ToString()) < 5) & (u.fullTime.Split(' ')[1] == "PM"))); }
                        catch { CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests; }
                        if ((CollectionPrivateEvents.ItemsSource.Cast<object>().Count()) == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No private events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                }
                else if (TimePicker.SelectedItem.ToString() == "Evening")
                {
                    if (!PrivateEventsToggled.IsToggled)
                    {
                        // Evening keeps PM hours strictly between 4 and 8, so 5, 6 and 7 PM. For
                        // example, "4:45 PM" fails and "7:59 PM" passes.
                        try { CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests.Where(u => (4 < int.Parse(u.fullTime.Split(':')[0].ToString()) & (int.Parse(u.fullTime.Split(':')[0].ToString()) < 8) & u.fullTime.Split(' ')[1] == "PM")); }
                        catch { CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests; }
                        if ((CollectionPublicEvents.ItemsSource.Cast<object>().Count()) == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No public events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                    else if (PrivateEventsToggled.IsToggled)
                    {
                        // Same Evening rule as above, applied to the private list.
                        try { CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests.Where(u => (4 < int.Parse(u.fullTime.Split(':')[0].ToString()) & (int.Parse(u.fullTime.Split(':')[0].ToString()) < 8) & u.fullTime.Split(' ')[1] == "PM")); }
                        catch { CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests; }
                        if ((CollectionPrivateEvents.ItemsSource.Cast<object>().Count()) == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No private events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                }
                else if (TimePicker.SelectedItem.ToString() == "Night")
                {
                    if (!PrivateEventsToggled.IsToggled)
                    {
                        // Night keeps PM hours strictly between 7 and 12, so 8 through 11 PM.
                        // "12:00 PM" is not kept here, because the Afternoon rule's hour-12 test
                        // covers it.
                        try { CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests.Where(u => (7 < int.Parse(u.fullTime.Split(':')[0].ToString()) & (int.Parse(u.fullTime.Split(':')[0].ToString()) < 12) & u.fullTime.Split(' ')[1] == "PM")); }
                        catch { CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests; }
                        if ((CollectionPublicEvents.ItemsSource.Cast<object>().Count()) == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No public events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                    else if (PrivateEventsToggled.IsToggled)
                    {
                        // Same Night rule as above, applied to the private list.
                        try { CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests.Where(u => (7 < int.Parse(u.fullTime.Split(':')[0].ToString()) & (int.Parse(u.fullTime.Split(':')[0].ToString()) < 12) & u.fullTime.Split(' ')[1] == "PM")); }
                        catch { CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests; }
                        if ((CollectionPrivateEvents.ItemsSource.Cast<object>().Count()) == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoEventFound1.Text = "Oops! No private events found!";
                            NoEventFound2.Text = "What about creating one?";
                        }
                    }
                }
            }
            else
                return;
        }

        /// <summary>
        /// Keeps events whose EventDate string equals the picked date rendered as text. The
        /// comparison is an exact string match, so EventDate must use the same zero-padded
        /// month/day/year form.
        /// </summary>
        private void SelectedDate(object sender, EventArgs e)
        {
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = new GridLength(0);
            ButtonClearFilters.IsEnabled = true;
            ButtonClearFilters.IsVisible = true;

            if (!PrivateEventsToggled.IsToggled)
            {
                // Formatting with "MM/dd/yyyy hh:mm:ss tt" and taking the part before the first
                // space leaves only the zero-padded month/day/year text. The time part is dropped
                // because Date.Date is midnight anyway.
                try { CollectionPublicEvents.ItemsSource = (from u in _interestsviewModel.PublicInterests where (u.EventDate == DatePicker.Date.Date.ToString("MM/dd/yyyy hh:mm:ss tt").Split(' ')[0]) select u); }
                catch { CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests; }
                if ((CollectionPublicEvents.ItemsSource.Cast<object>().Count()) == 0)
                {
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Text = "Oops! No public events found!";
                    NoEventFound2.Text = "What about creating one?";
                }
            }
            else if (PrivateEventsToggled.IsToggled)
            {
                try { CollectionPrivateEvents.ItemsSource = (from u in _interestsviewModel.PrivateInterests where (u.EventDate == DatePicker.Date.Date.ToString("MM/dd/yyyy hh:mm:ss tt").Split(' ')[0]) select u); }
                catch { CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests; }
                // The message row is shown exactly as in the public branch, but with private
                // wording.
                if ((CollectionPrivateEvents.ItemsSource.Cast<object>().Count()) == 0)
                {
                    RowNotFound.Height = new GridLength(100);
                    NoEventFound1.Text = "Oops! No private events found!";
                    NoEventFound2.Text = "What about creating one?";
                }
            }
        }

        /// <summary>
        /// Keeps events whose EventType matches the picked type text exactly. String == is ordinal
        /// and case-sensitive, so spelling and case must match the picker items.
        /// </summary>
        private void TypePickerClicked(object sender, EventArgs e)
        {
            if (TypePicker.SelectedIndex != -1)
            {
                NoEventFound1.Text = "";
                NoEventFound2.Text = "";
                RowNotFound.Height = new GridLength(0);
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                if (!PrivateEventsToggled.IsToggled)
                {
                    // The picker text is read inside the predicate, so it is re-read on each
                    // enumeration of the query, including the Count below.
                    CollectionPublicEvents.ItemsSource = (from u in _interestsviewModel.PublicInterests where (u.EventType == TypePicker.SelectedItem.ToString()) select u);
                    if ((CollectionPublicEvents.ItemsSource.Cast<object>().Count()) == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! No public events found!";
                        NoEventFound2.Text = "What about creating one?";
                    }
                }
                else if (PrivateEventsToggled.IsToggled)
                {
                    // Same exact type match as above, applied to the private list.
                    CollectionPrivateEvents.ItemsSource = (from u in _interestsviewModel.PrivateInterests where (u.EventType == TypePicker.SelectedItem.ToString()) select u);
                    if ((CollectionPrivateEvents.ItemsSource.Cast<object>().Count()) == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoEventFound1.Text = "Oops! No private events found!";
                        NoEventFound2.Text = "What about creating one?";
                    }
                }
            }
            else
                return;
        }

        /// <summary>
        /// Restores the search entry text, both pickers, the date and the message row, then puts
        /// the unfiltered list back into the active collection view.
        /// </summary>
        private void ClearFiltersClicked(object sender, EventArgs e)
        {
            EntCitySearch.Text = "City, State";
            // Notifies any subscriber to the "ResetEntCitySearch" message, with the string "true"
            // as the sender.
            MessagingCenter.Send("true", "ResetEntCitySearch");
            TimePicker.SelectedIndex = -1;
            TypePicker.SelectedIndex = -1;
            // Setting the date back to MinimumDate makes that value act as the "no date chosen"
            // state.
            DatePicker.Date = DatePicker.MinimumDate;
            NoEventFound1.Text = "";
            NoEventFound2.Text = "";
            RowNotFound.Height = new GridLength(0);

            // Only the collection view matching the current toggle is reset, so the other view
            // keeps whatever ItemsSource it was last given.
            if (!PrivateEventsToggled.IsToggled)
                CollectionPublicEvents.ItemsSource = _interestsviewModel.PublicInterests;
            else if (PrivateEventsToggled.IsToggled)
                CollectionPrivateEvents.ItemsSource = _interestsviewModel.PrivateInterests;

            // The button is both disabled and hidden until one of the filter handlers shows it
            // again.
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;
        }

        private async void TapBrowseEvent(object sender, EventArgs e)
        {
            // The route starts with "//", so Shell navigates to the absolute FlyoutTab route
            // rather than pushing a page onto the current stack.
            await Shell.Current.GoToAsync("//FlyoutTab");
        }
    }
}

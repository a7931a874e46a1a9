/*
 * Filters the page's public or private group lists, shown in two collection views, by time of day,
 * date or event type, and restores them on clear. The toggle picks which list a handler touches,
 * and the other view keeps its current source. Each filter starts again from the full vmGroups
 * list, so picking a second filter replaces the first rather than narrowing it. When a result is
 * empty, the handlers expand a message row; every filter handler first collapses that row and
 * shows the clear button. Tapping the browse link leaves the page for the FlyoutTab route.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.ViewModels;
using FenleRen.Models;

namespace FenleRen.Views
{
    public partial class GroupsPage : ContentPage
    {
        /// <summary>
        /// Sorts groups into four buckets by reading the hour before the first ':' and the AM/PM
        /// text after the first space of Eventtime.
        /// </summary>
        void TimePickerClicked(System.Object sender, System.EventArgs e)
        {
            // Index -1 means nothing is selected, for example after ClearFiltersClicked resets the
            // picker, so the handler then does nothing.
            if (TimePicker.SelectedIndex != -1) 
            {
                // Clears the previous filter's empty-result message before the new result decides
                // whether to show it again.
                NoGroupFound1.Text = "";
                NoGroupFound2.Text = "";
                RowNotFound.Height = new GridLength(0);

                // Any applied filter makes the clear button available; only ClearFiltersClicked
                // hides it again.
                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                if (TimePicker.SelectedItem.ToString() == "Morning") 
                {
                    if (PrivateEventsToggled.IsToggled == false) 
                    {
                        try
                        {
                            // Morning keeps AM hours below 12. For example, "9:30 AM" gives hour 9
                            // and suffix "AM" and is kept, while "12:15 AM" is dropped by the hour
                            // test. ToList forces the parsing to run inside the try, so a
                            // malformed Eventtime is caught here.
                            CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups.Where(u => int.Parse(u.Eventtime.Split(':')[0].ToString()) < 12 & u.Eventtime.Split(' ')[1] == "AM").ToList();
                        }
                        catch
                        {
                            // If any entry fails to parse, the filter is abandoned and the whole
                            // unfiltered list is shown.
                            CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                        }
                        
                        // Cast<object>() lets Count work on whatever ItemsSource holds, either a
                        // list or a lazy query. After the fallback this is empty only when the
                        // full list is.
                        if (CollectionPublicGroups.ItemsSource.Cast<object>().Count() == 0)
                        {
                            // A height of 100 reveals the message row; the reset above set it to 0
                            // to hide it.
                            RowNotFound.Height = new GridLength(100);
                            NoGroupFound1.Text = "Oops! No public groups found!";
                            NoGroupFound2.Text = "Browse events here!";
                        }
                    }

                    else if (PrivateEventsToggled.IsToggled == true) 
                    {
                        try 
                        {
                            // Same Morning rule and fallback as the public branch, applied to the
                            // private list.
                            CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups.Where(u => int.Parse(u.Eventtime.Split(':')[0].ToString()) < 12 & u.Eventtime.Split(' ')[1] == "AM").ToList();
                        }

                        catch 
                        {
                            CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;
                        }

                        if (CollectionPrivateGroups.ItemsSource.Cast<object>().Count() == 0)
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoGroupFound1.Text = "Oops! No private groups found!";
                            NoGroupFound2.Text = "Browse events here!";
                        }
                    }
                }

                else if (TimePicker.SelectedItem.ToString() == "Afternoon") 
                {
                    if (PrivateEventsToggled.IsToggled == false) 
                    {
                        try 
                        {
                            // Afternoon keeps hour 12 whatever the suffix, or PM hours below 5.
                            // For example, "3:45 PM" gives hour 3 with "PM" and is kept, while
                            // "5:00 PM" is not. The single & and | evaluate every operand, so each
                            // entry is fully parsed.
                            CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups.Where(u => (int.Parse(u.Eventtime.Split(':')[0].ToString()) == 12) | (int.Parse(u.Eventtime.Split(':')[0].ToString()) < 5 & u.Eventtime.Split(' ')[1] == "PM")).ToList();
                        }

                        catch 
                        {
                            CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                        }

                        if (CollectionPublicGroups.ItemsSource.Cast<object>().Count() == 0) 
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoGroupFound1.Text = "Oops! No public groups found!";
                            NoGroupFound2.Text = "Browse events here!";
                        }
                    }

                    else if (PrivateEventsToggled.IsToggled == true) 
                    {
                        try 
                        {
                            CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups.Where(u => (int.Parse(u.Eventtime.Split(':')[0].ToString()) == 12) | (int.Parse(u.Eventtime.Split(':')[0].ToString()) < 5 & u.Eventtime.Split(' ')[1] == "PM")).ToList();
                        }

                        catch 
                        {
                            CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;
                        }

                        if (CollectionPrivateGroups.ItemsSource.Cast<object>().Count() == 0) 
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoGroupFound1.Text = "Oops! No private groups found!";
                            NoGroupFound2.Text = "Browse events here!";
                        }
                    }
                }

                else if (TimePicker.SelectedItem.ToString() == "Evening") 
                {
                    if (PrivateEventsToggled.IsToggled == false) 
                    {
                        try 
                        {
                            // Evening keeps PM hours 5 through 7 (greater than 4 and less than 8).
                            CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups.Where(u => (4 < int.Parse(u.Eventtime.Split(':')[0].ToString()) & int.Parse(u.Eventtime.Split(':')[0].ToString()) < 8 & u.Eventtime.Split(' ')[1] == "PM")).ToList();
                        }

                        catch 
                        {
                            CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                        }

                        if (CollectionPublicGroups.ItemsSource.Cast<object>().Count() == 0) 
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoGroupFound1.Text = "Oops! No public groups found!";
                            NoGroupFound2.Text = "Browse events here!";
                        }
                    }

                    else if (PrivateEventsToggled.IsToggled == true) 
                    {
                        try 
                        {
                            CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups.Where(u => (4 < int.Parse(u.Eventtime.Split(':')[0].ToString()) & int.Parse(u.Eventtime.Split(':')[0].ToString()) < 8 & u.Eventtime.Split(' ')[1] == "PM")).ToList();
                        }

                        catch 
                        {
                            CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;
                        }

                        if (CollectionPrivateGroups.ItemsSource.Cast<object>().Count() == 0) 
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoGroupFound1.Text = "Oops! No private groups found!";
                            NoGroupFound2.Text = "Browse events here!";
                        }
                    }
                }

                else if (TimePicker.SelectedItem.ToString() == "Night") 
                {
                    if (PrivateEventsToggled.IsToggled == false) 
                    {
                        try 
                        {
                            // Night keeps PM hours 8 through 11 (greater than 7 and less than 12).
                            CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups.Where(u => (7 < int.Parse(u.Eventtime.Split(':')[0].ToString()) & int.Parse(u.Eventtime.Split(':')[0].ToString()) < 12 & u.Eventtime.Split(' ')[1] == "PM")).ToList();
                        }

                        catch 
                        {
                            CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                        }

                        if (CollectionPublicGroups.ItemsSource.Cast<object>().Count() == 0) 
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoGroupFound1.Text = "Oops! No public groups found!";
                            NoGroupFound2.Text = "Browse events here!";
                        }
                    }

                    else if (PrivateEventsToggled.IsToggled == true) 
                    {
                        try 
                        {
                            CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups.Where(u => (7 < int.Parse(u.Eventtime.Split(':')[0].ToString()) & int.Parse(u.Eventtime.Split(':')[0].ToString()) < 12 & u.Eventtime.Split(' ')[1] == "PM")).ToList();
                        }

                        catch 
                        {
                            CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;
                        }

                        if (CollectionPrivateGroups.ItemsSource.Cast<object>().Count() == 0) 
                        {
                            RowNotFound.Height = new GridLength(100);
                            NoGroupFound1.Text = "Oops! No private groups found!";
                            NoGroupFound2.Text = "Browse events here!";
                        }
                    }
                }
                else {
                    // Any other picker item leaves both lists as they were, though the message has
                    // been cleared and the clear button shown.
                    return;
                }
            }
            else {
                return;
            }
        }

        /// <summary>
        /// Keeps groups whose Eventday text equals the picked date as a string; no ToList is used,
        /// so matching happens whenever the query is enumerated.
        /// </summary>
        void SelectedDate(System.Object sender, System.EventArgs e)
        {
            NoGroupFound1.Text = "";
            NoGroupFound2.Text = "";
            RowNotFound.Height = new GridLength(0);

            ButtonClearFilters.IsEnabled = true;
            ButtonClearFilters.IsVisible = true;

            if (PrivateEventsToggled.IsToggled == false) 
            {
                try 
                {
                    // The invariant-culture format puts the date first, so splitting at the space
                    // leaves the zero-padded month/day/year part; Eventday must be stored in
                    // exactly that form to match. DatePicker.Date is read afresh on each
                    // enumeration, including the Count check below.
                    CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups.Where(u => u.Eventday == DatePicker.Date.Date.ToString("MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture).Split(' ')[0]);
                }

                catch 
                {
                    CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
                }

                if (CollectionPublicGroups.ItemsSource.Cast<object>().Count() == 0)
                {
                    RowNotFound.Height = new GridLength(100);
                    NoGroupFound1.Text = "Oops! No public groups found!";
                    NoGroupFound2.Text = "Browse events here!";
                }
            }

            else if (PrivateEventsToggled.IsToggled == true) 
            {
                try 
                {
                    CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups.Where(u => u.Eventday == DatePicker.Date.Date.ToString("MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture).Split(' ')[0]);
                }

                catch 
                {
                    CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;
                }

                if (CollectionPrivateGroups.ItemsSource.Cast<object>().Count() == 0)
                {
                    RowNotFound.Height = new GridLength(100);
                    NoGroupFound1.Text = "Oops! No private groups found!";
                    NoGroupFound2.Text = "Browse events here!";
                }
            }
        }

        /// <summary>
        /// Keeps groups whose Eventtype equals the picked item's text, an exact and case-sensitive
        /// string comparison.
        /// </summary>
        void TypePickerClicked(System.Object sender, System.EventArgs e)
        {
            if (TypePicker.SelectedIndex != -1) 
            {
                NoGroupFound1.Text = "";
                NoGroupFound2.Text = "";
                RowNotFound.Height = new GridLength(0);

                ButtonClearFilters.IsEnabled = true;
                ButtonClearFilters.IsVisible = true;

                if (PrivateEventsToggled.IsToggled == false) 
                {
                    // There is no try here; the query stays lazy and is first run by the Count
                    // check below.
                    CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups.Where(u => u.Eventtype == TypePicker.SelectedItem.ToString());
                
                    if (CollectionPublicGroups.ItemsSource.Cast<object>().Count() == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoGroupFound1.Text = "Oops! No public groups found!";
                        NoGroupFound2.Text = "Browse events here!";
                    }
                }

                else if (PrivateEventsToggled.IsToggled == true) 
                {
                    CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups.Where(u => u.Eventtype == TypePicker.SelectedItem.ToString());
                
                    if (CollectionPrivateGroups.ItemsSource.Cast<object>().Count() == 0)
                    {
                        RowNotFound.Height = new GridLength(100);
                        NoGroupFound1.Text = "Oops! No private groups found!";
                        NoGroupFound2.Text = "Browse events here!";
                    }
                }
            }

            else {
                return;
            }
        }

        /// <summary>
        /// Resets every filter control and restores the full list for the side the toggle selects,
        /// then hides the clear button.
        /// </summary>
        void ClearFiltersClicked(System.Object sender, System.EventArgs e)
        {
            EntCitySearch.Text = "City, State";
            // Setting -1 makes TimePickerClicked and TypePickerClicked return early if they fire,
            // so they do not refilter.
            TimePicker.SelectedIndex = -1;
            TypePicker.SelectedIndex = -1;
            DatePicker.Date = DateTime.Now;

            NoGroupFound1.Text = "";
            NoGroupFound2.Text = "";
            RowNotFound.Height = new GridLength(0);

            if (PrivateEventsToggled.IsToggled == false) 
            {
                // Only the list the toggle selects is restored; the other view keeps whatever
                // filtered source it last had.
                CollectionPublicGroups.ItemsSource = vmGroups.PublicGroups;
            }
            else if (PrivateEventsToggled.IsToggled == true) 
            {
                CollectionPrivateGroups.ItemsSource = vmGroups.PrivateGroups;
            }

            // Runs last so the clear button stays hidden until the next filter handler shows it.
            ButtonClearFilters.IsEnabled = false;
            ButtonClearFilters.IsVisible = false;
        }

        async void TapBrowseEvent(System.Object sender, System.EventArgs e)
        {
            // The leading // makes this an absolute Shell route, so navigation goes to the
            // FlyoutTab route rather than pushing onto this page's stack.
            await Shell.Current.GoToAsync("//FlyoutTab");
        }
    }
}

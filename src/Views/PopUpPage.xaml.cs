/*
 * Shows a movie-genre checklist in a popup, restores earlier picks from the "Movies" setting, and
 * saves the checked genre names back to it as a JSON string array. The constructor fills a shared
 * list of Model items and binds it to listView. ItemTapped marks tapped entries as checked in that
 * same list. Button_Clicked reads the checked entries, stores them, announces the change through
 * MessagingCenter and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;


namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPage : PopupPage
    {
        public Model _selection;
        /// <summary>
        /// Backs listView directly, so an index from the list view maps to the same item here. Its
        /// order is also the order in which names are written to settings.
        /// </summary>
        List<Model> list = new List<Model>();

        public PopUpPage()
        {
            InitializeComponent();
            // Tapping outside does not dismiss the popup; the button handled in Button_Clicked is
            // the path that saves and closes it.
            CloseWhenBackgroundIsClicked = false;

            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }

            list.Add(new Model { Text = "I do not watch movies" });
            list.Add(new Model { Text = "Action" });
            list.Add(new Model { Text = "Adventure" });
            list.Add(new Model { Text = "Animation" });
            list.Add(new Model { Text = "Author" });
            list.Add(new Model { Text = "Biography" });
            list.Add(new Model { Text = "Bollywood" });
            list.Add(new Model { Text = "Chinese" });
            list.Add(new Model { Text = "Comedy" });
            list.Add(new Model { Text = "Crime" });
            list.Add(new Model { Text = "Documentary" });
            list.Add(new Model { Text = "Drama" });
            list.Add(new Model { Text = "Family" });
            list.Add(new Model { Text = "Fantasy" });
            list.Add(new Model { Text = "Film noir" });
            list.Add(new Model { Text = "French" });
            list.Add(new Model { Text = "Game shows" });
            list.Add(new Model { Text = "History" });
            list.Add(new Model { Text = "Horror" });
            list.Add(new Model { Text = "Independent" });
            list.Add(new Model { Text = "International" });
            list.Add(new Model { Text = "Korean" });
            list.Add(new Model { Text = "Latin" });
            list.Add(new Model { Text = "Music" });
            list.Add(new Model { Text = "Musical" });
            list.Add(new Model { Text = "Mystery" });
            list.Add(new Model { Text = "News" });
            list.Add(new Model { Text = "Nigerian" });
            list.Add(new Model { Text = "Reality shows" });
            list.Add(new Model { Text = "Romance" });
            list.Add(new Model { Text = "Science-fiction" });
            list.Add(new Model { Text = "Sport" });
            list.Add(new Model { Text = "Talk shows" });
            list.Add(new Model { Text = "Thriller" });
            list.Add(new Model { Text = "War" });
            list.Add(new Model { Text = "Western" });

            _selection = new Model();

            // An empty or missing setting means nothing was saved before, so the list is shown
            // with no item checked.
            if (CrossSettings.Current.GetValueOrDefault("Movies", string.Empty) == "")
            {
                listView.ItemsSource = list;
            }

            else
            {
                // The stored value is the JSON array written by Button_Clicked, e.g.
                // ["Action","Drama"]. Each name checks every item whose Text matches exactly, so
                // here Action and Drama start checked, and names with no matching item are
                // ignored.
                var moviesList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("Movies", string.Empty));

                foreach (var element in moviesList)
                {
                    var elFilteredFirst = list.Where(m => m.Text == element).ToList();
                    elFilteredFirst.ForEach(w => w.IsChecked = true);

                    listView.ItemsSource = list;
                }
            }
        }

        void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem;
            // With no selected item there is nothing to mark.
            if (item == null)
            {
                return;
            }
            // Uses the index rather than the selected object, which works because list itself is
            // the ItemsSource. Tapping only sets IsChecked to true; nothing in this page clears
            // it.
            list.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // Names keep list order, so checking Comedy and then Action saves ["Action","Comedy"].
            var filteredItem = list.Where(kvp => kvp.IsChecked).Select(kvp => kvp.Text).ToList();

            if (filteredItem.Count > 0)
            {
                string fItemsValue = Newtonsoft.Json.JsonConvert.SerializeObject(filteredItem);

                CrossSettings.Current.AddOrUpdateValue("Movies", fItemsValue);
                // Subscribers to the "Movies" message with a string sender learn that the setting
                // changed. The setting is written first, so they can read the new value.
                MessagingCenter.Send<string>("true", "Movies");

                try
                {
                    // Any failure while closing the popup is swallowed, after the choice has
                    // already been saved.
                    await Navigation.PopPopupAsync(true);
                }

                catch
                {

                }
            }

            else
            {
                // With nothing checked, nothing is saved and the popup stays open.
                await DisplayAlert("Oops!", "Please select at least one option", "Go back");
            }
        }
    }
}

/*
 * Shows a popup list of sports that the user can mark, and saves the marked names to app settings
 * as a JSON array of strings under the key "Sports". The constructor builds the fixed list and
 * re-marks any items whose text contains a previously saved name. Tapping an item marks it. The
 * button handler collects the marked texts and saves them, and then sends a "Sports" message and
 * closes the popup, or it shows an alert if nothing is marked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageSports
    {
        List<Model> listSports = new List<Model>();
        public Model _selection;
        public PopUpPageSports()
        {
            InitializeComponent();

            // Tapping outside the popup does not dismiss it.
            CloseWhenBackgroundIsClicked = false;

            // On larger screens the list is centered horizontally instead of using its default
            // layout.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }

            listSports.Add(new Model() { Text = "I am not into sports" });
            listSports.Add(new Model() { Text = "Baseball" });
            listSports.Add(new Model() { Text = "Basketball" });
            listSports.Add(new Model() { Text = "Bowling" });
            listSports.Add(new Model() { Text = "Cricket" });
            listSports.Add(new Model() { Text = "Cycling" });
            listSports.Add(new Model() { Text = "Dance" });
            listSports.Add(new Model() { Text = "Football" });
            listSports.Add(new Model() { Text = "Golf" });
            listSports.Add(new Model() { Text = "Gymnastics" });
            listSports.Add(new Model() { Text = "Hiking" });
            listSports.Add(new Model() { Text = "Horseback riding" });
            listSports.Add(new Model() { Text = "Lacrosse" });
            listSports.Add(new Model() { Text = "Other" });
            listSports.Add(new Model() { Text = "Rock climbing" });
            listSports.Add(new Model() { Text = "Running" });
            listSports.Add(new Model() { Text = "Skiing & snowboarding" });
            listSports.Add(new Model() { Text = "Soccer" });
            listSports.Add(new Model() { Text = "Swimming" });
            listSports.Add(new Model() { Text = "Tennis" });
            listSports.Add(new Model() { Text = "Volleyball" });
            listSports.Add(new Model() { Text = "Water skiing & surfing" });

            _selection = new Model();

            // An empty stored value means no earlier choice, so the list is shown with nothing
            // marked.
            if (CrossSettings.Current.GetValueOrDefault("Sports", string.Empty, null) == "")
            {
                listView.ItemsSource = listSports;
            }
            else
            {
                List<string> savedSports = JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("Sports", string.Empty, null));
                foreach (var element in savedSports)
                {
                    // This uses substring matching, so a saved "Tennis" marks the "Tennis" item,
                    // and any item whose text contains a saved entry is marked too.
                    listSports.Where(m => m.Text.Contains(element)).ToList().ForEach(w => w.IsChecked = true);
                    listView.ItemsSource = listSports;
                }
            }

        }

        private void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            // The selected index is used directly on listSports, so the list's order must match
            // its item source. A tap only ever marks an item and never clears its mark.
            listSports.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        private async void Button_ClickedSports(object sender, EventArgs e)
        {
            // The names are saved in list order, which may differ from the order in which they
            // were tapped.
            List<string> list = listSports.Where(kvp => kvp.IsChecked).Select(kvp => kvp.Text).ToList();

            //Adding them to CrossSettings:
            if (list.Count > 0)
            {
                // The JSON array replaces any earlier value. Other pages subscribed to "Sports"
                // are then notified, with the string "true" as the sender.
                string serialized = JsonConvert.SerializeObject(list); CrossSettings.Current.AddOrUpdateValue("Sports", serialized); Xamarin.Forms.MessagingCenter.Send("true", "Sports");
                // Any exception while closing the popup is ignored.
                try { await Navigation.PopPopupAsync(); } catch { }

            }

            else
            {
                await DisplayAlert("Oops!", "Please select at least one option", "Go back");
            }

        }
    }
}

/*
 * Shows a popup of twelve fixed activities the user can check, stored in the "Activities" setting
 * as a JSON array of strings. The constructor builds the list and re-checks items matching saved
 * entries; tapping an item checks it; the button saves the checked texts, sends an "Activities"
 * message and closes the popup, or shows an alert when nothing is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Newtonsoft.Json;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageActiv : PopupPage
    {

        public Model _selection;
        /// <summary>
        /// Backs the list view; each item's IsChecked decides what the button saves.
        /// </summary>
        List<Model> listActiv = new List<Model>();

        public PopUpPageActiv()
        {
            InitializeComponent();
            // Stops a tap outside the popup from closing it without saving.
            CloseWhenBackgroundIsClicked = false;
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }
            listActiv.Add(new Model { Text = "Attending a performance" });
            listActiv.Add(new Model { Text = "Boardgames" });
            listActiv.Add(new Model { Text = "Chilling & Talking" });
            listActiv.Add(new Model { Text = "Clubbing" });
            listActiv.Add(new Model { Text = "Eating out" });
            listActiv.Add(new Model { Text = "Escape game"});
            listActiv.Add(new Model { Text = "Gaming" });
            listActiv.Add(new Model { Text = "Going to a bar" });
            listActiv.Add(new Model { Text = "Hiking & Outdoor activities" });
            listActiv.Add(new Model { Text = "Karaoke" });
            listActiv.Add(new Model { Text = "Sports" });
            listActiv.Add(new Model { Text = "Taking a group class"});
            _selection = new Model();


            // An empty stored value means nothing was saved yet, so every item starts unchecked.
            if (CrossSettings.Current.GetValueOrDefault("Activities", string.Empty) == "")
            {
                listView.ItemsSource = listActiv;
            }
            else
            {
                List<string> activities = JsonConvert.DeserializeObject<List<string>> 
                    (CrossSettings.Current.GetValueOrDefault("Activities", string.Empty));
                foreach (var  element in activities)
                {
                    // Matching is by substring, so a saved "Gaming" checks "Gaming", and any item
                    // whose text contains a saved string is checked.
                    listActiv.Where(m => m.Text.Contains(element)).ToList().ForEach(w => w.IsChecked = true);
                    listView.ItemsSource = listActiv;
                }


            }
        }

        void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }
            // Only sets IsChecked to true, so tapping an item that is already checked leaves it
            // checked.
            listActiv.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        private async void Button_ClickedActiv(object sender, EventArgs e)
        {

            // Collects checked texts in list order, for example ["Boardgames","Karaoke"].
            var filterList = listActiv.Where(kvp => kvp.IsChecked).Select(kvp => kvp.Text).ToList();
            if (filterList.Count > 0)
            {
                string serialized = JsonConvert.SerializeObject(filterList);
                CrossSettings.Current.AddOrUpdateValue("Activities", serialized);
                // The sender is the string "true", and the message name is "Activities".
                MessagingCenter.Send("true", "Activities");
                try
                {
                    // Any exception while closing is swallowed; the selection is already stored by
                    // then.
                    await Navigation.PopPopupAsync();
                }
                catch
                {

                }
            }
            else
            {
                await DisplayAlert("Oops!", "Please select at least one option", "Go back");

            }


        }
    }
}

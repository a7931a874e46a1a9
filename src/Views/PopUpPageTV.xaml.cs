/*
 * Shows a popup of TV genres as checkable rows and saves the user's choices in app settings under
 * the key "TV" as a JSON array of the row texts. On opening, any stored array is read back and
 * matching rows are pre-checked. Selecting a row marks it checked. The button persists the checked
 * texts, sends a "TV" message and closes the popup, or shows an alert when nothing is checked.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Forms.PancakeView;
using Plugin.Settings;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class PopUpPageTV : PopupPage
    {
        List<Model> listTV = new List<Model>();
        public Model _selection;


        public PopUpPageTV()
        {
            InitializeComponent();
            // Tapping outside the popup does not dismiss it, so the button is the way to close it
            // from the page itself.
            CloseWhenBackgroundIsClicked = false;

            if ((Device.Idiom == TargetIdiom.Desktop) || (Device.Idiom == TargetIdiom.Tablet) || (Device.Idiom == TargetIdiom.TV))
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }

            // The order of these rows is also the index order that ItemTapped relies on.
            listTV.Add(new Model() { Text = "I do not watch TV" });
            listTV.Add(new Model() { Text = "Animation" });
            listTV.Add(new Model() { Text = "Anime" });
            listTV.Add(new Model() { Text = "Crime" });
            listTV.Add(new Model() { Text = "Drama (all)" });
            listTV.Add(new Model() { Text = "Drama - Comedy" });
            listTV.Add(new Model() { Text = "Drama - Family" });
            listTV.Add(new Model() { Text = "K-drama" });
            listTV.Add(new Model() { Text = "Drama - Medical" });
            listTV.Add(new Model() { Text = "Drama - Romantic" });
            listTV.Add(new Model() { Text = "Drama - Teen" });
            listTV.Add(new Model() { Text = "Fantastic" });
            listTV.Add(new Model() { Text = "Game shows" });
            listTV.Add(new Model() { Text = "Historical" });
            listTV.Add(new Model() { Text = "Horror" });
            listTV.Add(new Model() { Text = "Mokumentary" });
            listTV.Add(new Model() { Text = "Musical" });
            listTV.Add(new Model() { Text = "Political" });
            listTV.Add(new Model() { Text = "Reality TV" });
            listTV.Add(new Model() { Text = "Science-Fiction" });
            listTV.Add(new Model() { Text = "Sitcom" });
            listTV.Add(new Model() { Text = "Soap opera" });
            listTV.Add(new Model() { Text = "Space" });
            listTV.Add(new Model() { Text = "Telenovela" });
            listTV.Add(new Model() { Text = "Thriller" });
            listTV.Add(new Model() { Text = "TV documentary" });


            _selection = new Model();

            // An empty string, the default when the key has never been written, means there are no
            // saved choices.
            if (CrossSettings.Current.GetValueOrDefault("TV", "") == "")
            {

                listView.ItemsSource = listTV;

            }
            else
            {
                var savedTV = JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("TV", ""));
                foreach (var element in savedTV)
                {


                    // Matching uses Contains, so a stored text also checks any longer row text
                    // that contains it, not only an exact match.
                    listTV.Where(m => m.Text.Contains(element)).ToList().ForEach(w =>
                    {
                        w.IsChecked = true;
                    });
                    // The source is assigned inside the loop, so an empty stored array would leave
                    // it unset; saving below never writes an empty array.
                    listView.ItemsSource = listTV;
                }
            }

        }

        /// <summary>
        /// SelectedItemIndex maps directly into listTV because the list view displays that list
        /// unchanged.
        /// </summary>
        void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {

            if (e.SelectedItem == null) return; //ItemSelected is called on deselection, which results in SelectedItem being set to null

            //My selected logic
            listTV.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        private async void Button_ClickedTV(object sender, EventArgs e)
        {
            // The row texts themselves are stored, and the constructor matches against them when
            // the popup is reopened.
            var selectedTV = listTV.Where(kvp => kvp.IsChecked == true).Select(kvp => kvp.Text).ToList();

            if (selectedTV.Count > 0)
            {
                var serializedlist = JsonConvert.SerializeObject(selectedTV);
                CrossSettings.Current.AddOrUpdateValue("TV", serializedlist);

                // Subscribers to the "TV" message receive the string "true" as the sender,
                // signalling that new choices were saved.
                MessagingCenter.Send("true", "TV");
                try
                {
                    // Any exception from closing the popup is ignored, so the settings written
                    // above are kept either way.
                    await Navigation.PopPopupAsync(true); // pop the page off the navigation stack
                }
                catch (Exception) { }
            }
            else
            {
                await DisplayAlert("Oops!", "Please select at least one option", "Go back");
            }
        }
    }
}

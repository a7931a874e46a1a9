/*
 * Shows a popup list of fixed political-view choices, checks the ones saved earlier under the
 * "Politic" setting, and on the button press closes itself and saves every checked choice to that
 * setting as a JSON array of strings. The constructor builds the list and restores checks, the tap
 * handler sets checks, and the button handler saves them.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;

using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPagePolitic : PopupPage
    {
        public Model _selection;
        List<Model> listPolitic = new List<Model>();
        public PopUpPagePolitic()
        {
            InitializeComponent();
            this.CloseWhenBackgroundIsClicked = false;

            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }
            listPolitic.Add(new Model() { Text = "I'd rather not say" });
            listPolitic.Add(new Model() { Text = "Liberal" });
            listPolitic.Add(new Model() { Text = "Progressive" });
            listPolitic.Add(new Model() { Text = "Centrist" });
            listPolitic.Add(new Model() { Text = "Moderate" });
            listPolitic.Add(new Model() { Text = "Conservative" });
            listPolitic.Add(new Model() { Text = "Independent" });
            listPolitic.Add(new Model() { Text = "I don't follow politics" });

            _selection = new Model();
            // A missing or empty setting means nothing was saved yet, so every item starts
            // unchecked.
            if (CrossSettings.Current.GetValueOrDefault("Politic", string.Empty) == "")
            {
                listView.ItemsSource = listPolitic;
            }
            else
            {
                List<string> userPolitic = JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("Politic", string.Empty));
                foreach (var element in userPolitic)
                {
                    // Matching uses Contains, so a saved string checks every option whose text
                    // includes it, not only an exact match.
                    listPolitic.Where(m => m.Text.Contains(element)).ToList().ForEach(w => { w.IsChecked = true; });
                }
                listView.ItemsSource = listPolitic;

            }
        }

        void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }
            // The index lines up with listPolitic because that same list is the ItemsSource.
            // Nothing here unchecks an item, so a tapped choice stays checked.
            listPolitic.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        async void Button_ClickedPolitic(object sender, EventArgs e)
        {
            try
            {
                // Any error while closing the popup is swallowed so that saving still runs.
                await Navigation.PopPopupAsync(true);
            }
            catch
            {
            }
            // Only the texts of checked items are kept, in list order. With none checked the saved
            // value is "[]", which is not empty, so the next open takes the restore branch and
            // checks nothing.
            List<string> checkedStr = listPolitic.Where(kvp => kvp.IsChecked == true).Select(kvp => kvp.Text).ToList();

            string pols = JsonConvert.SerializeObject(checkedStr);

            CrossSettings.Current.AddOrUpdateValue("Politic", pols);
        }
    }
}

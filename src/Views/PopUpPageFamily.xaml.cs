/*
 * Shows a popup list of family-status options, ticks the ones saved earlier under the "Family"
 * setting, and saves the ticked texts back as a JSON string list. The constructor builds the
 * options and restores saved ticks. Tapping a row ticks the matching option. The button stores the
 * result, sends a "Family" message and closes the popup.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageFamily : PopupPage
    {
        public Model _selection;
        private List<Model> listFamily = new List<Model>();

        public PopUpPageFamily()
        {
            InitializeComponent();
            // Tapping outside the popup does not close it, so it closes only through the button
            // handler.
            CloseWhenBackgroundIsClicked = false;
            if (Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.TV)
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }
            listFamily.Add(new Model { Text = "I'd rather not say" });
            listFamily.Add(new Model { Text = "Single" });
            listFamily.Add(new Model { Text = "Attached" });
            listFamily.Add(new Model { Text = "In an open relationship" });
            listFamily.Add(new Model { Text = "Parent" });
            _selection = new Model();
            // A missing or empty setting means nothing was saved, so the list is shown with no
            // options ticked.
            if (CrossSettings.Current.GetValueOrDefault("Family", string.Empty) == "")
            {
                listView.ItemsSource = listFamily;
            }
            else
            {
                foreach (var element in JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("Family", string.Empty)))
                {
                    // The match is by substring, so a saved text ticks every option whose text
                    // contains it.
                    listFamily.Where(m => m.Text.Contains(element)).ToList().ForEach(w => w.IsChecked = true);
                    listView.ItemsSource = listFamily;
                }
            }
        }

        void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            // The row index is used directly on listFamily, which relies on the ListView showing
            // listFamily in its original order.
            listFamily.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        private async void Button_ClickedFamily(object sender, EventArgs e)
        {
            var result = listFamily.Where(kvp => kvp.IsChecked).Select(kvp => kvp.Text).ToList();
            // With nothing ticked, nothing is saved and the popup stays open behind the alert.
            if (result.Count > 0)
            {
                string json = JsonConvert.SerializeObject(result);
                CrossSettings.Current.AddOrUpdateValue("Family", json);
                MessagingCenter.Send("true", "Family");
                try
                {
                    // Any exception from closing the popup is caught and ignored.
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

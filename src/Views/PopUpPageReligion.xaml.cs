/*
 * Shows a popup where the user checks religion options and saves them as a JSON array of strings
 * under the "Religion" setting. The constructor builds a fixed list of options, reads any saved
 * array and marks matching options checked before binding the list. Tapping a row marks its option
 * checked. The button closes the popup and then writes the texts of all checked options back under
 * the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageReligion : Rg.Plugins.Popup.Pages.PopupPage
    {
        public Model _selection;
        private List<Model> listReligion = new List<Model>();

        public PopUpPageReligion()
        {


            InitializeComponent();
            // Background taps do not close the popup, so the button handler is the path that saves
            // choices.
            CloseWhenBackgroundIsClicked = false;

            if (Device.Idiom == TargetIdiom.Tablet  | Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.TV)
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }
            listReligion.Add(new Model { Text = "I'd rather not say" });
            listReligion.Add(new Model { Text = "Agnostic" });
            listReligion.Add(new Model { Text = "Atheist" });
            listReligion.Add(new Model { Text = "Buddhist" });
            listReligion.Add(new Model { Text = "Catholic" });
            listReligion.Add(new Model { Text = "Christian" });
            listReligion.Add(new Model { Text = "Jewish" });
            listReligion.Add(new Model { Text = "Hindu" });
            listReligion.Add(new Model { Text = "Muslim" });
            listReligion.Add(new Model { Text = "Spiritual" });
            listReligion.Add(new Model { Text = "Other" });
            listReligion.Add(new Model { Text = "I'm not religious" });

            _selection = new Model();

            // An empty stored value means nothing has been saved yet, so every option starts
            // unchecked.
            if (CrossSettings.Current.GetValueOrDefault("Religion", string.Empty) =="")
            {
                listView.ItemsSource = listReligion;
            }
            else
            {
                List<string> words = JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("Religion", string.Empty));

                foreach (var element in words)
                {
                    // Matching is by substring, so a saved "Hindu" checks the option whose text
                    // contains "Hindu"; a saved string found inside several texts checks all of
                    // them.
                    listReligion.Where(m => m.Text.Contains(element)).ToList().ForEach(w => w.IsChecked = true);
                }
                listView.ItemsSource = listReligion;

            }


            }


        void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;
            // The row index maps to listReligion because that list is the ItemsSource in the same
            // order; a tap only ever sets IsChecked to true.
            listReligion.ElementAt(e.SelectedItemIndex).IsChecked = true;

        }

        async void Button_ClickedReligion(object sender, EventArgs e)
        {

            try
            {
                // Any error from closing the popup is swallowed, so the selection is still saved.
                await Navigation.PopPopupAsync();
            }
            catch { }


            List<string> ReligionList = listReligion.Where(kvp => kvp.IsChecked).Select(kvp => kvp.Text).ToList<string>();

            var json = JsonConvert.SerializeObject(ReligionList);
            CrossSettings.Current.AddOrUpdateValue("Religion", json);
            Console.WriteLine(json);
            Console.WriteLine(CrossSettings.Current.GetValueOrDefault("Religion", string.Empty));
        }
    }
}

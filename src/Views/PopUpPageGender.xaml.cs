/*
 * A popup that shows six fixed gender options as a checkable list, restores which ones are ticked
 * from the "SelectedGender" setting when it is built, and saves the ticked ones back to that
 * setting when it disappears. The constructor reads the setting, OnDisappearing writes it, and the
 * button closes the popup, which leads to that save.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Converters.TypeConverters;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageGender : Rg.Plugins.Popup.Pages.PopupPage
    {
        List<Model> listGender = new List<Model>();
        public PopUpPageGender()
        {
            InitializeComponent();
            // Taps outside the popup do not dismiss it, so the button shown here is the way to
            // close it.
            CloseWhenBackgroundIsClicked = false;
            #region Xtab
            // On tablet, desktop and TV the list is centered rather than stretched across the wide
            // screen.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }
            #endregion
            listGender.Add(new Model { Text = "Gender neutral" });
            listGender.Add(new Model { Text = "Non-binary" });
            listGender.Add(new Model { Text = "Other" });
            listGender.Add(new Model { Text = "Pangender" });
            listGender.Add(new Model { Text = "Self-identified female" });
            listGender.Add(new Model { Text = "Self-identified male" });

            // An empty setting means nothing has been saved yet, so the list is bound with each
            // item's default IsChecked.
            if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty) == "")
            {
                listView.ItemsSource = listGender;
            }
            else
            {
                foreach (var add in listGender)
                {
                    add.IsChecked = false;
                }
                // The stored value is a JSON array; removing brackets and quotes and splitting on
                // commas turns ["Other","Pangender"] into Other and Pangender, and any piece that
                // matches no item text is ignored.
                foreach (string element in Plugin.Settings.CrossSettings.Current.GetValueOrDefault("SelectedGender", string.Empty).Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList())
                {
                    listGender.Where(m => m.Text == element).ToList().ForEach(w => w.IsChecked = true);
                    listView.ItemsSource = listGender;
                }
            }
        }
        /// <summary>
        /// fires when popup page closed
        /// </summary>
        protected override void OnDisappearing()
        {
            // Ticked option texts are collected in list order, not in the order they were ticked.
            List<string> selectedGenders = listGender.Where(kvp => kvp.IsChecked).Select(kvp => kvp.Text).ToList();

            string selectedGendersz = JsonConvert.SerializeObject(selectedGenders);

            // When nothing is ticked, all six options are stored, so an empty choice is saved as
            // every gender instead of an empty array.
            if (selectedGenders.Count == 0)
            {
                selectedGendersz = "[\"Non-binary\",\"Pangender\",\"Other\",\"Self-identified female\",\"Self-identified male\",\"Gender neutral\"]";

            }

            if (selectedGendersz.Contains("Self-identified female"))
            {
                selectedGendersz.Replace("Self-identified female", "Self-identified-female");
            }
            if (selectedGendersz.Contains("Self-identified male"))
            {
                selectedGendersz.Replace("Self-identified male", "Self-identified-female");
            }
            if (selectedGendersz.Contains("Gender neutral"))
            {
                selectedGendersz.Replace("Gender neutral", "Gender-neutral");
            }
            // The next time this popup is built, its constructor reads this value.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("SelectedGender", selectedGendersz);
            base.OnDisappearing();
        }
        /// <summary>
        /// Close popup page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public async void Button_ClickedGender(object sender, EventArgs e)
        {
            try
            {
                // Any exception raised while closing the popup is caught and ignored.
                await Navigation.PopPopupAsync();
            }
            catch { }
        }
    }
}

/*
 * Lets the user pick music genres from a fixed list and keeps the picks in the "Music" setting as
 * a JSON array of genre names. The constructor builds the list, checks any names already stored,
 * and binds it to the ListView. Taps only set the checked flag on items. The button handler saves
 * every checked name, sends a "Music" message and closes the popup, or shows an alert when nothing
 * is checked.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageMusic : PopupPage
    {
        public Model _selection;

        /// <summary>
        /// Backs the ListView; the IsChecked flags on these items are the state the button handler
        /// reads.
        /// </summary>
        List<Model> listMusic = new List<Model>();

        public PopUpPageMusic()
        {
            InitializeComponent();

            // Tapping outside the popup does not dismiss it.
            CloseWhenBackgroundIsClicked = false;

            // On tablet, desktop and TV the list is centred horizontally.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }

            listMusic.Add(new Model { Text = "Classical" });
            listMusic.Add(new Model { Text = "EDM" });
            listMusic.Add(new Model { Text = "Electropop " });
            listMusic.Add(new Model { Text = "Gospel" });
            listMusic.Add(new Model { Text = "Hip-Hop - 80s & 90s" });
            listMusic.Add(new Model { Text = "Hip-Hop - American" });
            listMusic.Add(new Model { Text = "Hip-Hop - Jazz & Lo-fi" });
            listMusic.Add(new Model { Text = "Hip-Hop - Other" });
            listMusic.Add(new Model { Text = "Indie" });
            listMusic.Add(new Model { Text = "Instrumental" });
            listMusic.Add(new Model { Text = "International" });
            listMusic.Add(new Model { Text = "Jazz" });
            listMusic.Add(new Model { Text = "Latin - Cuban" });
            listMusic.Add(new Model { Text = "Latin - Bachata" });
            listMusic.Add(new Model { Text = "Latin - Reggaeton" });
            listMusic.Add(new Model { Text = "Latin - Salsa" });
            listMusic.Add(new Model { Text = "Metal" });
            listMusic.Add(new Model { Text = "Pop - 80s and 90s" });
            listMusic.Add(new Model { Text = "Pop - American" });
            listMusic.Add(new Model { Text = "Pop - Korean" });
            listMusic.Add(new Model { Text = "Pop - Latin" });
            listMusic.Add(new Model { Text = "Pop - Other" });
            listMusic.Add(new Model { Text = "Pop-Rock" });
            listMusic.Add(new Model { Text = "R&B" });
            listMusic.Add(new Model { Text = "Rap & Reggae" });
            listMusic.Add(new Model { Text = "Rock - Alt" });
            listMusic.Add(new Model { Text = "Rock - Classics" });

            _selection = new Model();

            // A missing key yields an empty string, so the list is shown with nothing checked.
            if (CrossSettings.Current.GetValueOrDefault("Music", string.Empty) == "")
            {
                listView.ItemsSource = listMusic;
            }
            else
            {
                // The stored array must match item Text exactly; for example ["Jazz","Metal"]
                // checks those two rows, and names not in the list match nothing.
                foreach (var element in JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("Music", string.Empty)))
                {
                    listMusic.Where(m => m.Text == element).ToList().ForEach(w => { w.IsChecked = true; });

                    listView.ItemsSource = listMusic;
                }
            }
        }

        void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            // The index into listMusic lines up with the tapped row because ItemsSource is this
            // same list in the same order; a tap only ever sets the flag to true.
            listMusic.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        async void Button_ClickedMusic(object sender, EventArgs e)
        {
            // Checked names keep list order, so checking Metal and then EDM saves ["EDM","Metal"].
            List<string> newMusicList = listMusic.Where(kvp => kvp.IsChecked == true).Select(kvp => kvp.Text).ToList();

            if (newMusicList.Count > 0)
            {
                String list = Newtonsoft.Json.JsonConvert.SerializeObject(newMusicList);
                CrossSettings.Current.AddOrUpdateValue("Music", list);

                // Subscribers to "Music" receive the string "true" as the sender.
                MessagingCenter.Send("true", "Music");

                try
                {
                    // Exceptions while closing are ignored; the setting has already been saved by
                    // then.
                    await Navigation.PopPopupAsync(true);
                }
                catch { }
            }
            else
            {
                await DisplayAlert("Oops!", "Please select at least one option", "Go back");
            }
        }
    }
}

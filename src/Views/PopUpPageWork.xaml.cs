/*
 * A popup lists fixed work categories as checkable items and restores earlier checks from a JSON
 * string list saved under the "Work" setting. On confirm it saves the checked texts back to that
 * setting and notifies listeners. The constructor builds the list and marks restored entries, and
 * tapping an item checks it. The button handler stores the checked texts, sends a "Work" message
 * and closes the popup, or alerts if nothing is checked.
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
    public partial class PopUpPageWork : PopupPage
    {
        public Model _selection;
        private List<Model> listWork = new List<Model>();
        public PopUpPageWork()
        {
            InitializeComponent();
            // A background tap does not dismiss the popup, so closing it goes through the confirm
            // button handler.
            CloseWhenBackgroundIsClicked = false;

            // On large-screen idioms the list is centred rather than stretched across the width.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV )
            {
                // modify listview style
                listView.HorizontalOptions = LayoutOptions.Center;
            }


            listWork.Add(new Model { Text = "I'd rather not say" });
            listWork.Add(new Model { Text = "In between two jobs" });
            listWork.Add(new Model { Text = "I don't work" });
            listWork.Add(new Model { Text = "Student" });
            listWork.Add(new Model { Text = "Accounting" });
            listWork.Add(new Model { Text = "Banking & Finance" });
            listWork.Add(new Model { Text = "Agriculture" });
            listWork.Add(new Model { Text = "Architecture & Design" });
            listWork.Add(new Model { Text = "Arts" });
            listWork.Add(new Model { Text = "Business management & Consulting" });
            listWork.Add(new Model { Text = "Charity & Foundation" });
            listWork.Add(new Model { Text = "Civil service" });
            listWork.Add(new Model { Text = "Public sector & Politics" });
            listWork.Add(new Model { Text = "Construction" });
            listWork.Add(new Model { Text = "Distribution" });
            listWork.Add(new Model { Text = "Educational institution & Teaching" });
            listWork.Add(new Model { Text = "Healthcare" });
            listWork.Add(new Model { Text = "Hospitality" });
            listWork.Add(new Model { Text = "Leisure & Tourism" });
            listWork.Add(new Model { Text = "Human resources" });
            listWork.Add(new Model { Text = "International development" });
            listWork.Add(new Model { Text = "IT" });
            listWork.Add(new Model { Text = "Energy & Tech" });
            listWork.Add(new Model { Text = "Law" });
            listWork.Add(new Model { Text = "Logistics & Transport" });
            listWork.Add(new Model { Text = "Manufacturing" });
            listWork.Add(new Model { Text = "Marketing" });
            listWork.Add(new Model { Text = "Research" });
            listWork.Add(new Model { Text = "Retail & Sales" });
            listWork.Add(new Model { Text = "Social services" });

            // _selection gets an empty Model here, and nothing else in this code reads or changes
            // it.
            _selection = new Model();
            // An empty setting means nothing was saved before, so every option is shown unchecked.
            if (CrossSettings.Current.GetValueOrDefault("Work", string.Empty) == "")
            {
                listView.ItemsSource = listWork;
            }
            else
            {
                // The stored value is the JSON array of option texts written by
                // Button_ClickedWork.
                var details = JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("Work", string.Empty));
                foreach (var element in details)
                {
                    // Matching uses Contains, so a saved text checks every option whose text
                    // contains it, not just an exact match.
                    listWork.Where(m => m.Text.Contains(element)).ToList().ForEach(w =>
                    {
                        w.IsChecked = true;
                    });
                    // ItemsSource is assigned inside the loop, so the list is bound only when the
                    // saved array has at least one element.
                    listView.ItemsSource = listWork;
                }
            }
        }


        void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and then nothing is checked.
            if (e.SelectedItem == null)
            {
                return;
            }
            // SelectedItemIndex points into listWork because listWork is the ItemsSource. Tapping
            // only sets the flag to true and never clears it.
            listWork.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        async void Button_ClickedWork(System.Object sender, System.EventArgs e)
        {
            // Texts are collected in list order, not in the order the user tapped them.
            var selectedItemsList = listWork.Where(kvp => kvp.IsChecked)
                                                          .Select(kvp => kvp.Text).ToList();
            if (selectedItemsList.Count > 0)
            {
                var stringList = JsonConvert.SerializeObject(selectedItemsList);
                CrossSettings.Current.AddOrUpdateValue("Work", stringList);
                // Subscribers to "Work" get the string "true" once the new selection is saved.
                MessagingCenter.Send<string>("true", "Work");
                // Any exception from closing the popup is discarded, and the setting has already
                // been written by then.
                try
                {
                    await Navigation.PopPopupAsync(true);
                }
                catch
                {
                }
            }
            else
            {
                // Nothing is saved or sent when no option is checked.
                await DisplayAlert("Oops!", "Please select at least one option", "Go back");
            }
        }
    }
}

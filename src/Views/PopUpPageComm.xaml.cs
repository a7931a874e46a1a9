/*
 * Shows communication channels as a checkable list in a popup, restores earlier choices from the
 * "Comm" setting, and saves the checked names back to it as a JSON list of strings. The
 * constructor fills listComm and marks saved entries, taps mark items checked, and the Done
 * handler reads listComm to save, notify and close. listComm is the ListView's item source, so
 * both handlers change the objects on screen.
 */
using FenleRen.Services;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageComm : Rg.Plugins.Popup.Pages.PopupPage
    {
        public Model _selection;
        List<Model> listComm = new List<Model>();
        public PopUpPageComm()
        {
            InitializeComponent();
            // The popup stays open when the background is tapped, so Done is the only way to close
            // it.
            CloseWhenBackgroundIsClicked = false;

            if (Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.TV)
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }

            //Social Media communication type
            listComm.Add(new Model {  Text = "Calls" });
            listComm.Add(new Model { Text = "Text messages" });
            listComm.Add(new Model { Text = "Facebook" });
            listComm.Add(new Model { Text = "Instagram" });
            listComm.Add(new Model { Text = "KakaoTalk" });
            listComm.Add(new Model { Text = "Snapchat" });
            listComm.Add(new Model { Text = "Telegram" });
            listComm.Add(new Model { Text = "TikTok" });
            listComm.Add(new Model { Text = "Twitter" });
            listComm.Add(new Model { Text = "WeChat" });
            listComm.Add(new Model { Text = "Whatsapp" });
            listComm.Add(new Model { Text = "Other" });
            _selection = new Model();

            // An empty value means nothing was saved yet, so every item shows unchecked.
            if (CrossSettings.Current.GetValueOrDefault("Comm", string.Empty) == "")
            {
                listView.ItemsSource = listComm;
            }
            else
            {
                var deserializedList = JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("Comm", string.Empty));
                foreach (var element in deserializedList)
                {
                    // Matching uses Contains, so a saved name checks every item whose text
                    // includes it, for example "Calls" checks "Calls".
                    listComm.Where(m => m.Text.Contains(element)).ToList().ForEach(w => w.IsChecked = true);
                    listView.ItemsSource = listComm;
                }
            }
        }

        void ItemTapped(Object sender, SelectedItemChangedEventArgs e)
        {
            // Selection events with a null item are ignored.
            if (e.SelectedItem == null) return;
            // The selected index points into listComm because it is the ListView's item source; a
            // tap only ever sets an item to checked.
            listComm.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        // Close the page when you tap Done and save the contact options that are checked to the settings
        private async void Button_ClickedComm(object sender, EventArgs e)
        {
            var checkedInfo = listComm.Where(kvp => kvp.IsChecked == true).Select(kvp => kvp.Text).ToList();
            // Settings are only overwritten when at least one item is checked.
            if (checkedInfo.Count > 0)
            {
                //Storing the  selection to user settings.
                var data = JsonConvert.SerializeObject(checkedInfo);
                CrossSettings.Current.AddOrUpdateValue("Comm", data);

                // Subscribers to "Comm" receive the string "true" after the new list is stored.
                MessagingCenter.Send("true", "Comm");
                try
                {
                    // Any exception from closing the popup is swallowed.
                    await Navigation.PopPopupAsync(true);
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

/*
 * Shows a popup of fixed conversation topics that the user can mark, and stores the marked topics
 * in app settings under the key "Conversation" as a JSON array of strings. The constructor builds
 * the topic list and re-checks topics from any saved array. Tapping an item marks it. The button
 * saves the marked topics, broadcasts a message and closes the popup.
 */
using FenleRen.Models;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class PopUpPageConversation : PopupPage
    {
        /// <summary>
        /// Backs the list view, so list indexes match row indexes.
        /// </summary>
        List<Model> ListConversation = new List<Model>();
        public Model _selection;
        public PopUpPageConversation()
        {
            InitializeComponent();
            // Background taps do nothing, so the popup is closed through the button.
            CloseWhenBackgroundIsClicked = false;
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                listView.HorizontalOptions = LayoutOptions.Center;
            }
            ListConversation.Add(new Model { Text = "Travels" });
            ListConversation.Add(new Model { Text = "Music" });
            ListConversation.Add(new Model { Text = "Reading" });
            ListConversation.Add(new Model { Text = "Movies" });
            ListConversation.Add(new Model { Text = "Politics" });
            ListConversation.Add(new Model { Text = "Science" });
            ListConversation.Add(new Model { Text = "Theater" });
            ListConversation.Add(new Model { Text = "Sports" });
            ListConversation.Add(new Model { Text = "TV Shows" });
            ListConversation.Add(new Model { Text = "Parenting" });
            ListConversation.Add(new Model { Text = "Philosophy" });
            ListConversation.Add(new Model { Text = "Self-Help" });
            ListConversation.Add(new Model { Text = "Cooking" });
            ListConversation.Add(new Model { Text = "History" });
            ListConversation.Add(new Model { Text = "People" });
            _selection = new Model();
            // An empty stored value means no topics have been saved yet, so every topic starts
            // unchecked.
            if(CrossSettings.Current.GetValueOrDefault("Conversation", string.Empty) == "")
            {
                listView.ItemsSource = ListConversation;
            }
            else
            {
                var list = JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("Conversation", string.Empty));
                foreach (var element in list)
                {
                    // A topic is checked when its text contains a saved string, so one saved
                    // string could check more than one topic.
                    ListConversation.Where(m => m.Text.Contains(element)).ToList().ForEach(w => w.IsChecked = true);

                    listView.ItemsSource = ListConversation;

                }
            }
        }

        void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            // Tapping only ever sets a topic to checked; this handler never unchecks one.
            ListConversation.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        async void Button_ClickedConversation(object sender, EventArgs e)
        {
            // Keeps topics in their list order, for example ["Music","Science"].
            List<string> selectedTopics = ListConversation.Where(kvp => kvp.IsChecked).Select(kvp => kvp.Text).ToList();
            if (selectedTopics.Count > 0)
            {
                var ListConv = JsonConvert.SerializeObject(selectedTopics);
                CrossSettings.Current.AddOrUpdateValue("Conversation", ListConv);
                // Sends the string "true" as the sender with the message "Conversation" to any
                // subscribers.
                MessagingCenter.Send("true", "Conversation");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch { }
            }
            else
            {
                // Nothing is saved and the popup stays open.
                await DisplayAlert("Oops!", "Please select at least one option", "Go back");
            }
        }
    }
}

/*
 * Shows a fixed list of twenty hobby options in a popup that ignores background taps, and
 * pre-checks the ones saved under the Hobbies setting as a JSON string array. Tapping an item
 * checks it. The save button writes the checked texts back to the same setting, sends a Hobbies
 * message and closes the popup, or shows an alert when nothing is checked.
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
    public partial class PopUpPageHobbies : PopupPage
    {
        #region Поля
        public Model _selection;

        /// <summary>
        /// Backing list for the ListView; the IsChecked flags on its items are the selection state
        /// that the save handler reads.
        /// </summary>
        private List<Model> listHobbies = new List<Model>();
        #endregion Поля

        #region Конструктор
        public PopUpPageHobbies()
        {
        InitializeComponent();
        // Tapping outside the popup does not close it; the save handler pops it.
        CloseWhenBackgroundIsClicked = false;
        
            // Tablet, desktop and TV idioms centre the list horizontally; phones keep the layout
            // as declared.
            if (Device.Idiom == TargetIdiom.Tablet| Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.TV)
        {
                listView.HorizontalOptions = LayoutOptions.Center;
        }

            // These texts are the values stored in the Hobbies setting, so renaming one stops a
            // previously saved choice from matching it when the popup reopens.
            listHobbies.Add(new Model { Text = "Arts & Culture – Music & Dancing" });
            listHobbies.Add(new Model { Text = "Arts & Culture – Painting"});
            listHobbies.Add(new Model { Text = "Sculpting & Design" });
            listHobbies.Add(new Model { Text = "Arts & Culture – Reading"});
            listHobbies.Add(new Model { Text = "Arts & Culture – Theater"});
            listHobbies.Add(new Model { Text = "Museum & Recitals" });
            listHobbies.Add(new Model { Text = "Blogging & Social media" });
            listHobbies.Add(new Model { Text = "Childcare" });
            listHobbies.Add(new Model { Text = "Foodies – Cooking & Baking"});
            listHobbies.Add(new Model { Text = "Foodies – Eating out"});
            listHobbies.Add(new Model { Text = "Gaming" });
            listHobbies.Add(new Model { Text = "Outdoor – Lake & Ocean"});
            listHobbies.Add(new Model { Text = "Outdoor – Mountains"});
            listHobbies.Add(new Model { Text = "Outdoor – Snow"});
            listHobbies.Add(new Model { Text = "Pets"});
            listHobbies.Add(new Model { Text = "Politics" });
            listHobbies.Add(new Model { Text = "Sports" });
            listHobbies.Add(new Model { Text = "Traveling" });
            listHobbies.Add(new Model { Text = "Volunteer work"});
            listHobbies.Add(new Model { Text = "Other" });

            _selection = new Model();

            // A missing or empty Hobbies setting shows the list with nothing checked.
            if (CrossSettings.Current.GetValueOrDefault("Hobbies", string.Empty) == "")
            {
            listView.ItemsSource = listHobbies;
            }
            else
            {
                // The setting holds a JSON array of the item texts, as written by the save
                // handler.
                List<string> listHobby = JsonConvert.DeserializeObject<List<string>>(CrossSettings.Current.GetValueOrDefault("Hobbies", string.Empty));
                foreach (var item in listHobby)
                {
                    // Matching is by substring, so a stored text checks every item whose text
                    // contains it, and each stored text is compared against all twenty items.
                    // ItemsSource is assigned inside the loop, so it is set once the first stored
                    // text is handled.
                    listHobbies.Where(m => m.Text.Contains(item)).ToList().ForEach(w => w.IsChecked = true);
                    listView.ItemsSource = listHobbies;
                }

            }

        }
        #endregion

        #region Методы
        /// <summary>
        /// Tapping only ever checks an item; nothing here unchecks it. The index is applied to
        /// listHobbies directly, which relies on that list being the ItemsSource in the same order.
        /// A null selection, raised when the selection is cleared, is ignored.
        /// </summary>
        void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;

            listHobbies.ElementAt(e.SelectedItemIndex).IsChecked = true;
        }

        async void Button_ClickedHobbies(System.Object sender, System.EventArgs e)
        {
            // Вытаскиваем тексты, которые пользователь отметил галочками
            List<string> checkedOptions = listHobbies
                                        .Where(kvp => kvp.IsChecked == true)
                                        .Select(kvp => kvp.Text)
                                        .ToList();

            // At least one checked hobby is required before anything is saved.
            if (checkedOptions.Count > 0)
            {
            string jsonStrHobby = JsonConvert.SerializeObject(checkedOptions);
            // Saved under the same key the constructor reads, so the choices are restored the next
            // time the popup opens.
            CrossSettings.Current.AddOrUpdateValue("Hobbies", jsonStrHobby);
            
        // The sender string "true" is the payload and "Hobbies" is the message name that
        // subscribers listen for.
        MessagingCenter.Send<string>("true", "Hobbies");

                // Errors while closing are swallowed, because the choices are already saved and
                // broadcast at this point.
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch { }
            }
            else
            {
                await DisplayAlert("Oops!", "Please select at least one option", "Go back");
            }
        }

        #endregion
    }
}

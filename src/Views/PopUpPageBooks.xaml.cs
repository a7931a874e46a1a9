/*
 * Shows a popup of fixed book genres as checkable items, pre-checking those saved as a JSON string
 * list under the "Books" setting. The button saves the checked texts back to that setting. With at
 * least one genre checked, it then sends a "Books" message and closes. With none checked, it shows
 * an alert and stays open.
 */
using Newtonsoft.Json;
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
    public partial class PopUpPageBooks : PopupPage
	{
		public Model _selection;
		List<Model> listBooks = new List<Model>();
		public PopUpPageBooks()
		{
			InitializeComponent();
			
			// Background taps don't dismiss the popup, so the button is the normal way to close
			// it.
			CloseWhenBackgroundIsClicked = false;

			if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
			{
				listView.HorizontalOptions = LayoutOptions.Center;
			}

			listBooks.Add(new Model() { Text = "I don't like reading" });
			listBooks.Add(new Model() { Text = "American fiction" });
			listBooks.Add(new Model() { Text = "Biography" });
			listBooks.Add(new Model() { Text = "Business" });
			listBooks.Add(new Model() { Text = "Mythology & Folklore" });
			listBooks.Add(new Model() { Text = "Contemporary" });
			listBooks.Add(new Model() { Text = "Current Affairs & Politics" });
			listBooks.Add(new Model() { Text = "Drama" });
			listBooks.Add(new Model() { Text = "Epistolary & Letters" });
			listBooks.Add(new Model() { Text = "Essays" });
			listBooks.Add(new Model() { Text = "Fantasy" });
			listBooks.Add(new Model() { Text = "Graphic novels & Comics" });
			listBooks.Add(new Model() { Text = "Literary criticism" });
			listBooks.Add(new Model() { Text = "Manga" });
			listBooks.Add(new Model() { Text = "Mystery & Crime " });
			listBooks.Add(new Model() { Text = "Philosophy" });
			listBooks.Add(new Model() { Text = "Poetry" });
			listBooks.Add(new Model() { Text = "Romance" });
			listBooks.Add(new Model() { Text = "Russian classics" });
			listBooks.Add(new Model() { Text = "Science-Fiction" });
			listBooks.Add(new Model() { Text = "Self-development" });
			listBooks.Add(new Model() { Text = "Social sciences" });
			listBooks.Add(new Model() { Text = "Thriller" });
			listBooks.Add(new Model() { Text = "Western" });


			_selection = new Model();
			// An absent or empty "Books" setting shows every genre unchecked.
			if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("Books", string.Empty) == "")
			{
				listView.ItemsSource = listBooks;
			}
			else
			{
				var savedBooks = JsonConvert.DeserializeObject<List<string>>(Plugin.Settings.CrossSettings.Current.GetValueOrDefault("Books", string.Empty));
				foreach (var element in savedBooks)
				{
					// Matching uses Contains rather than equality, so a saved text checks every
					// genre whose text includes it; e.g. saved "Fiction" would not match "American
					// fiction" because Contains is case-sensitive.
					listBooks
				 .Where(m => m.Text.Contains(element))
				 .ToList()
				 .ForEach(w => { w.IsChecked = true; });
					listView.ItemsSource = listBooks;
				}
			}
		}

		void ItemTapped(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
			{
				return;
			}

			// Selection only ever sets IsChecked to true, never false; the index lines up with
			// listBooks because that same list is the ItemsSource.
			listBooks.ElementAt(e.SelectedItemIndex).IsChecked = true;
		}

		private async void Button_ClickedBooks(object sender, EventArgs e)
		{
			// Checked texts are taken in list order, e.g. Drama and Poetry checked gives
			// ["Drama","Poetry"].
			List<string> selected = listBooks.Where(kvp => kvp.IsChecked).Select(kvp => kvp.Text).ToList();

			if (selected.Count > 0)
			{
				string json = JsonConvert.SerializeObject(selected);
				Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("Books", json);

				// The setting is already saved and the message sent before closing, and the empty
				// catch ignores any failure to pop the popup.
				MessagingCenter.Send<string>("true", "Books");
				try
				{
					await Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else
			{
				// The stored setting is left unchanged when nothing is checked.
				await DisplayAlert("Oops!", "Please select at least one option", "Go back");
			}
		}
	}
}

/*
 * Shows a popup where the user picks one event type from a radio-button list whose labels depend
 * on a public or private mode. The constructor reads the saved "PublicPrivate" and "EventType"
 * settings, fills the ListofTypes layout with the reused radio buttons and pre-checks the one
 * whose label matches the saved type. The Public and Private handlers relabel and re-add the same
 * buttons and store the new mode. The confirm handler saves the first checked label as
 * "EventType", broadcasts it through MessagingCenter and closes the popup, while the back handler
 * only closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using FenleRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Xamarin.Essentials;
using Color = Xamarin.Forms.Color;

namespace FenleRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)] 
	public partial class PopUpPageEventType : PopupPage
	{
		List<Model> listType = new List<Model>();
		/// <summary>
		/// The radio buttons are created once with the page and reused on every rebuild. Rebuilding
		/// only changes Content and re-adds them, so a button's IsChecked survives a mode switch:
		/// rbtn2 checked as "Comedy" stays checked when relabelled "Bars".
		/// </summary>
		RadioButton rbtn1 = new RadioButton();
		RadioButton rbtn2 = new RadioButton();
		RadioButton rbtn3 = new RadioButton();
		RadioButton rbtn4 = new RadioButton();
		RadioButton rbtn5 = new RadioButton();
		RadioButton rbtn6 = new RadioButton();
		RadioButton rbtn7 = new RadioButton();
		RadioButton rbtn8 = new RadioButton();
		RadioButton rbtn9 = new RadioButton();
		RadioButton rbtn10 = new RadioButton();
		RadioButton rbtn11 = new RadioButton();
		RadioButton rbtn12 = new RadioButton();

		/// <summary>
		/// Builds the initial list before the page is shown; all state comes from the settings
		/// store, not from parameters.
		/// </summary>
		public PopUpPageEventType ()
		{	
			// Must run first so the XAML-named elements (ListofTypes, PublicButton, PrivateButton,
			// TypeWarning) exist before the code below uses them.
			InitializeComponent ();
			// Tapping outside the popup does not dismiss it, so it closes only through the confirm
			// or back handlers.
			CloseWhenBackgroundIsClicked = false;
			
			// The list is centred only on tablet, TV and desktop idioms; on phones its XAML layout
			// is kept. The single | evaluates all three comparisons, with the same outcome as ||
			// here.
			if(Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.TV | Device.Idiom == TargetIdiom.Desktop)
            {
				ListofTypes.HorizontalOptions = LayoutOptions.Center;
			}

			// Emptied so the Add calls below start from no children and each button is added once.
			ListofTypes.Children.Clear();
			// Public is highlighted by default; the mode branches below can flip this.
			PublicButton.BackgroundColor = Color.FromHex("#FFA72F");
			PrivateButton.BackgroundColor = Color.Transparent;
			

			// This default list uses the public labels and stays in place when "PublicPrivate" is
			// unset or holds anything other than "public" or "private". A button is pre-checked
			// only when the saved "EventType" equals its label exactly, so a saved private label
			// such as "Bars" checks nothing here.
			rbtn1.Content = "Music";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Music") { rbtn1.IsChecked = true; }
			ListofTypes.Children.Add(rbtn1);

			rbtn2.IsVisible = true;
			rbtn2.Content = "Comedy";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Comedy") { rbtn2.IsChecked = true; }
			ListofTypes.Children.Add(rbtn2);

			rbtn3.IsVisible = true;
			rbtn3.Content = "Outdoors";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Outdoors") { rbtn3.IsChecked = true; }
			ListofTypes.Children.Add(rbtn3);

			rbtn4.IsVisible = true;
			rbtn4.Content = "Movies";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Movies") { rbtn4.IsChecked = true; }
			ListofTypes.Children.Add(rbtn4);

			rbtn5.IsVisible = true;
			rbtn5.Content = "Arts";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Arts") { rbtn5.IsChecked = true; }
			ListofTypes.Children.Add(rbtn5);

			rbtn6.IsVisible = true;
			rbtn6.Content = "Community";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Community") { rbtn6.IsChecked = true; }
			ListofTypes.Children.Add(rbtn6);

			rbtn7.IsVisible = true;
			rbtn7.Content = "Group classes";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Group classes") { rbtn7.IsChecked = true; }
			ListofTypes.Children.Add(rbtn7);

			rbtn8.IsVisible = true;
			rbtn8.Content = "Sporting events";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Sporting events") { rbtn8.IsChecked = true; }
			ListofTypes.Children.Add(rbtn8);

			rbtn9.IsVisible = true;
			rbtn9.Content = "Book clubs";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Book clubs") { rbtn9.IsChecked = true; }
			ListofTypes.Children.Add(rbtn9);

			rbtn10.IsVisible = true;
			rbtn10.Content = "Festivals";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Festivals") { rbtn10.IsChecked = true; }
			ListofTypes.Children.Add(rbtn10);

			rbtn11.IsVisible = true;
			rbtn11.Content = "Other";
			if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Other") { rbtn11.IsChecked = true; }
			ListofTypes.Children.Add(rbtn11);

			// A saved mode rebuilds the list: Clear drops the default children before the same
			// buttons are re-added, so none appears twice. The "public" branch repeats the default
			// labels and pre-check rule.
			if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "public")
            {
				ListofTypes.IsVisible = true;
				ListofTypes.Children.Clear();
				PublicButton.BackgroundColor = Color.FromHex("#FFA72F");
				PrivateButton.BackgroundColor = Color.Transparent;

				rbtn1.IsVisible = true;
				rbtn1.Content = "Music";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Music") { rbtn1.IsChecked = true; }
				ListofTypes.Children.Add(rbtn1);

				rbtn2.IsVisible = true;
				rbtn2.Content = "Comedy";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Comedy") { rbtn2.IsChecked = true; }
				ListofTypes.Children.Add(rbtn2);

				rbtn3.IsVisible = true;
				rbtn3.Content = "Outdoors";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Outdoors") { rbtn3.IsChecked = true; }
				ListofTypes.Children.Add(rbtn3);

				rbtn4.IsVisible = true;
				rbtn4.Content = "Movies";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Movies") { rbtn4.IsChecked = true; }
				ListofTypes.Children.Add(rbtn4);

				rbtn5.IsVisible = true;
				rbtn5.Content = "Arts";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Arts") { rbtn5.IsChecked = true; }
				ListofTypes.Children.Add(rbtn5);

				rbtn6.IsVisible = true;
				rbtn6.Content = "Community";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Community") { rbtn6.IsChecked = true; }
				ListofTypes.Children.Add(rbtn6);

				rbtn7.IsVisible = true;
				rbtn7.Content = "Group classes";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Group classes") { rbtn7.IsChecked = true; }
				ListofTypes.Children.Add(rbtn7);

				rbtn8.IsVisible = true;
				rbtn8.Content = "Sporting events";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Sporting events") { rbtn8.IsChecked = true; }
				ListofTypes.Children.Add(rbtn8);

				rbtn9.IsVisible = true;
				rbtn9.Content = "Book clubs";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Book clubs") { rbtn9.IsChecked = true; }
				ListofTypes.Children.Add(rbtn9);

				rbtn10.IsVisible = true;
				rbtn10.Content = "Festivals";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Festivals") { rbtn10.IsChecked = true; }
				ListofTypes.Children.Add(rbtn10);

				rbtn11.IsVisible = true;
				rbtn11.Content = "Other";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Other") { rbtn11.IsChecked = true; }
				ListofTypes.Children.Add(rbtn11);
			}
			else if (CrossSettings.Current.GetValueOrDefault("PublicPrivate", string.Empty) == "private")
			{
				// Private mode swaps the highlight and relabels several buttons, e.g. rbtn2
				// becomes "Bars" and rbtn3 "Clubbing", so a saved "Bars" checks rbtn2.
				ListofTypes.IsVisible = true;
				ListofTypes.Children.Clear();
				PrivateButton.BackgroundColor = Color.FromHex("#FFA72F");
				PublicButton.BackgroundColor = Color.Transparent;

				rbtn1.IsVisible = true;
				rbtn1.Content = "Music";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Music") { rbtn1.IsChecked = true; }
				ListofTypes.Children.Add(rbtn1);

				rbtn2.IsVisible = true;
				rbtn2.Content = "Bars";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Bars") { rbtn2.IsChecked = true; }
				ListofTypes.Children.Add(rbtn2);

				rbtn3.IsVisible = true;
				rbtn3.Content = "Clubbing";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Clubbing") { rbtn3.IsChecked = true; }
				ListofTypes.Children.Add(rbtn3);

				rbtn4.IsVisible = true;
				rbtn4.Content = "Movies";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Movies") { rbtn4.IsChecked = true; }
				ListofTypes.Children.Add(rbtn4);

				rbtn5.IsVisible = true;
				rbtn5.Content = "Arts";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Arts") { rbtn5.IsChecked = true; }
				ListofTypes.Children.Add(rbtn5);

				rbtn6.IsVisible = true;
				rbtn6.Content = "Outdoors";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Outdoors") { rbtn6.IsChecked = true; }
				ListofTypes.Children.Add(rbtn6);

				rbtn7.IsVisible = true;
				rbtn7.Content = "Restaurants";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Restaurants") { rbtn7.IsChecked = true; }
				ListofTypes.Children.Add(rbtn7);

				rbtn8.IsVisible = true;
				// The comparison is case-sensitive, so this button is pre-checked only for a saved
				// "Book Clubs" with a capital C.
				rbtn8.Content = "Book Clubs";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Book Clubs") { rbtn8.IsChecked = true; }
				ListofTypes.Children.Add(rbtn8);

				rbtn9.IsVisible = true;
				rbtn9.Content = "Sports";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Sports") { rbtn9.IsChecked = true; }
				ListofTypes.Children.Add(rbtn9);

				rbtn10.IsVisible = true;
				rbtn10.Content = "Parks";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Parks") { rbtn10.IsChecked = true; }
				ListofTypes.Children.Add(rbtn10);

				rbtn11.IsVisible = true;
				rbtn11.Content = "Other";
				if (CrossSettings.Current.GetValueOrDefault("EventType", string.Empty) == "Other") { rbtn11.IsChecked = true; }
				ListofTypes.Children.Add(rbtn11);
			}

		}

        /// <summary>
        /// Switches the open popup to public mode: relabels rbtn1 to rbtn11, re-adds them to the
        /// cleared list and saves "public" so the next popup opens in this mode. It does not
        /// re-apply the saved "EventType", so checked state comes only from the buttons' current
        /// IsChecked.
        /// </summary>
        private void PublicButton_clicked(object sender, EventArgs e)
        {
			PublicButton.BackgroundColor = Color.FromHex("#FFA72F");
			PrivateButton.BackgroundColor = Color.Transparent;
			ListofTypes.IsVisible = true;
			// Clearing first removes every previous child, including rbtn12 if the Private handler
			// added it, before the public buttons are re-added.
			ListofTypes.Children.Clear();

			rbtn1.IsVisible = true;
			rbtn1.Content = "Music";
			ListofTypes.Children.Add(rbtn1);

			rbtn2.IsVisible = true;
			rbtn2.Content = "Comedy";
			ListofTypes.Children.Add(rbtn2);

			rbtn3.IsVisible = true;
			rbtn3.Content = "Outdoors";
			ListofTypes.Children.Add(rbtn3);

			rbtn4.IsVisible = true;
			rbtn4.Content = "Movies";
			ListofTypes.Children.Add(rbtn4);

			rbtn5.IsVisible = true;
			rbtn5.Content = "Arts";
			ListofTypes.Children.Add(rbtn5);

			rbtn6.IsVisible = true;
			rbtn6.Content = "Community";
			ListofTypes.Children.Add(rbtn6);

			rbtn7.IsVisible = true;
			rbtn7.Content = "Group classes";
			ListofTypes.Children.Add(rbtn7);

			rbtn8.IsVisible = true;
			rbtn8.Content = "Sporting events";
			ListofTypes.Children.Add(rbtn8);

			rbtn9.IsVisible = true;
			rbtn9.Content = "Book clubs";
			ListofTypes.Children.Add(rbtn9);

			rbtn10.IsVisible = true;
			rbtn10.Content = "Festivals";
			ListofTypes.Children.Add(rbtn10);

			rbtn11.IsVisible = true;
			rbtn11.Content = "Other";
			ListofTypes.Children.Add(rbtn11);

			// Stored after the list is rebuilt; "EventType" is left unchanged until the confirm
			// button is pressed.
			CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "public");

		}

        /// <summary>
        /// Switches to private mode: twelve buttons are relabelled and added, with rbtn12 added
        /// only in this handler, then "private" is saved for the next opening of the popup.
        /// </summary>
        private void PrivateButton_clicked(object sender, EventArgs e)
        {
			PrivateButton.BackgroundColor = Color.FromHex("#FFA72F");
			PublicButton.BackgroundColor = Color.Transparent;
			ListofTypes.IsVisible = true;
			ListofTypes.Children.Clear();

			rbtn1.IsVisible = true;
			rbtn1.Content = "Music";
			ListofTypes.Children.Add(rbtn1);

			rbtn2.IsVisible = true;
			rbtn2.Content = "Bars";
			ListofTypes.Children.Add(rbtn2);

			rbtn3.IsVisible = true;
			rbtn3.Content = "Clubbing";
			ListofTypes.Children.Add(rbtn3);

			rbtn4.IsVisible = true;
			rbtn4.Content = "Movies";
			ListofTypes.Children.Add(rbtn4);

			rbtn5.IsVisible = true;
			rbtn5.Content = "Arts";
			ListofTypes.Children.Add(rbtn5);

			rbtn6.IsVisible = true;
			rbtn6.Content = "Outdoors";
			ListofTypes.Children.Add(rbtn6);

			rbtn7.IsVisible = true;
			rbtn7.Content = "Arts";
			ListofTypes.Children.Add(rbtn7);

			rbtn8.IsVisible = true;
			rbtn8.Content = "Restaurants";
			ListofTypes.Children.Add(rbtn8);

			rbtn9.IsVisible = true;
			rbtn9.Content = "Book clubs";
			ListofTypes.Children.Add(rbtn9);

			rbtn10.IsVisible = true;
			rbtn10.Content = "Sports";
			ListofTypes.Children.Add(rbtn10);

			rbtn11.IsVisible = true;
			rbtn11.Content = "Parks";
			ListofTypes.Children.Add(rbtn11);

			rbtn12.IsVisible = true;
			rbtn12.Content = "Other";
			ListofTypes.Children.Add(rbtn12);

			CrossSettings.Current.AddOrUpdateValue("PublicPrivate", "private");
		}

		

        /// <summary>
        /// Confirms the choice by testing rbtn1 through rbtn12 in order and acting on the first one
        /// checked. Its Content text is saved as "EventType", sent through MessagingCenter with
        /// that string as sender and "EventType" as the message, and the popup is popped. Example:
        /// rbtn3 checked in private mode saves and sends "Clubbing".
        /// </summary>
        async void Button_ClickedType(object sender, EventArgs e)
		{
			if (rbtn1.IsChecked == true)
			{
				// Stored before popping, so the value persists even if closing fails below.
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn1.Content.ToString());
				// Subscribers must register for message "EventType" with string as the sender type
				// to receive the chosen label.
				MessagingCenter.Send(rbtn1.Content.ToString(), "EventType");
				// Any exception from closing is caught and ignored; the setting and message have
				// already gone out by then.
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
                catch
                {
                }

			}
			else if (rbtn2.IsChecked == true)
			{
				// Same steps as the rbtn1 branch, using this button's current label.
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn2.Content.ToString());
				MessagingCenter.Send(rbtn2.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else if (rbtn3.IsChecked == true)
			{
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn3.Content.ToString());
				MessagingCenter.Send(rbtn3.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else if (rbtn4.IsChecked == true)
			{
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn4.Content.ToString());
				MessagingCenter.Send(rbtn4.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else if (rbtn5.IsChecked == true)
			{
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn5.Content.ToString());
				MessagingCenter.Send(rbtn5.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else if (rbtn6.IsChecked == true)
			{
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn6.Content.ToString());
				MessagingCenter.Send(rbtn6.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else if (rbtn7.IsChecked == true)
			{
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn7.Content.ToString());
				MessagingCenter.Send(rbtn7.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else if (rbtn8.IsChecked == true)
			{
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn8.Content.ToString());
				MessagingCenter.Send(rbtn8.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else if (rbtn9.IsChecked == true)
			{
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn9.Content.ToString());
				MessagingCenter.Send(rbtn9.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else if (rbtn10.IsChecked == true)
			{
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn10.Content.ToString());
				MessagingCenter.Send(rbtn10.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else if (rbtn11.IsChecked == true)
			{
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn11.Content.ToString());
				MessagingCenter.Send(rbtn11.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}
			}
			else if (rbtn12.IsChecked == true)
			{
				// Reached only when none of rbtn1 to rbtn11 is checked; rbtn12 sits in the list
				// only after the Private handler has run.
				CrossSettings.Current.AddOrUpdateValue("EventType", rbtn12.Content.ToString());
				MessagingCenter.Send(rbtn12.Content.ToString(), "EventType");
				try
				{  // pops the popup page from the page stack
					await this.Navigation.PopPopupAsync();
				}
				catch
				{
				}


			}
			else
			{
				// With nothing checked, nothing is saved or sent and the popup stays open showing
				// this message.
				TypeWarning.Text = "Select an event type";
			}


		}

        /// <summary>
        /// Closes without touching "EventType"; a mode already saved by the Public or Private
        /// handler stays saved.
        /// </summary>
        async void GoBackButtonClicked(System.Object sender, System.EventArgs e)
                {
                    // Errors from popping are ignored, which leaves the popup open.
                    try
                    {  // pops the popup page from the page stack
                        await this.Navigation.PopPopupAsync();
				}
                    catch
                    {
                    }
                }
    }
}

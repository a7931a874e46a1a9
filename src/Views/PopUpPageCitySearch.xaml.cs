/*
 * Shows a popup where the user types a city name and picks from suggestions returned by
 * APIService.GoogleLocationCity. A chosen entry ending in "USA" is split into city and state. Its
 * full text is broadcast through MessagingCenter under "PopUpCity", and the city and state are
 * saved in settings as "EventCity" and "EventState" before the popup closes. PageTitleLabel and
 * PageSubtitleLabel take effect only if set before the page appears.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Models;
using FenleRen.Services;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using Plugin.Settings;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageCitySearch : PopupPage
    {


        public string PageTitleLabel { get; set; }
        public string PageSubtitleLabel { get; set; }

        public string SelectedCityStr { get; set; }

        public string SelectedStateStr { get; set; }

        public string SelectedCityStateStr { get; set; }

        /// <summary>
        /// Replaced with a new collection on each text change rather than cleared.
        /// </summary>
        ObservableCollection<CityPrediction> AddressCollection = new ObservableCollection<CityPrediction>();



        public PopUpPageCitySearch()
        {
            InitializeComponent();



            CloseWhenBackgroundIsClicked = false;


            AddressCollection = new ObservableCollection<CityPrediction>();

            // The suggestion list starts collapsed and is resized once results arrive.
            CvCity.HeightRequest = 0;

        }

        protected override void OnAppearing()
        {
            if (PageTitleLabel != null && PageTitleLabel != string.Empty) { PageTitle.Text = PageTitleLabel; }
            if (PageSubtitleLabel != null && PageSubtitleLabel != string.Empty) { PageSubtitle.Text = PageSubtitleLabel; }
            // The title frame is hidden only when the label is null; an empty string keeps the
            // frame with its XAML text.
            if (PageTitleLabel == null) { SharpnadoFrameTitle.IsVisible = false; }
        }




        /// <summary>
        /// Each change first empties the list, so blank input leaves no suggestions.
        /// </summary>
        private async void OnTextChanged(object sender, TextChangedEventArgs eventArgs)
        {

            CvCity.ItemsSource = null;

            AddressCollection = new ObservableCollection<CityPrediction>();

            if (!string.IsNullOrWhiteSpace(eventArgs.NewTextValue))
            {
                var NewLocations = await APIService.GoogleLocationCity(eventArgs.NewTextValue);

                if (NewLocations != null)
                {
                    foreach (var i in NewLocations.predictions)
                    {
                        AddressCollection.Add(new CityPrediction { CityPred = i.description });
                    }

                    // Duplicates are dropped according to CityPrediction's own equality.
                    AddressCollection = new ObservableCollection<CityPrediction>(AddressCollection.Distinct());


                    // Each row gets 20 units, so four suggestions give a list 80 tall.
                    CvCity.HeightRequest = AddressCollection.Count * 20;
                    CvCity.ItemsSource = AddressCollection.Distinct();
                }

            }

        }


        private async void SelectedCity(object sender, SelectionChangedEventArgs e)
        {


            // This is null if the selection was cleared; Split then throws, the outer catch
            // swallows it, and the popup still closes.
            var item = (e.CurrentSelection.FirstOrDefault() as CityPrediction)?.CityPred;

            try
            {

                var location = item.Split(',');
                try
                {
                    // Accepts only entries ending in "USA" with at least three comma parts, e.g.
                    // "Austin, TX, USA" gives city "Austin" and state "TX".
                    if (location.Last().Trim() == "USA" & location.Length > 2)
                    {
                        try
                        {
                            // Keeps the last three parts, so "Downtown, Austin, TX, USA" still
                            // yields Austin and TX.
                            location = location.Skip(location.Length - 3).ToArray();
                        }
                        catch
                        {
                        }
                        SelectedCityStr = location[0].Trim();
                        SelectedStateStr = location[1].Trim();
                    }
                    else
                    {
                        // Returning here leaves the popup open and sends nothing.
                        await DisplayAlert("Oops!", "Please select a valid city", "Go back");
                        return;
                    }

                }
                catch
                {
                    SelectedCityStr = location[0].Trim();
                    SelectedStateStr = location[1].Trim();
                }

                MessagingCenter.Send(new SelectedCity { Myvalue = item }, "PopUpCity");
                CrossSettings.Current.AddOrUpdateValue("EventCity", SelectedCityStr);
                CrossSettings.Current.AddOrUpdateValue("EventState", SelectedStateStr);

            }
            catch (Exception)
            {

            }

            try
            {
                // Reached after success or a swallowed error, but not after the invalid-city
                // alert.
                await Navigation.PopPopupAsync();
            }
            catch { }

        }


        /// <summary>
        /// Closes without sending or saving any selection.
        /// </summary>
        private async void GoBackButtonClicked(object sender, EventArgs e)
        {


            try
            {
                await Navigation.PopPopupAsync();
            }
            catch { }
        }


    }
}

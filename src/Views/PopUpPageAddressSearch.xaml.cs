/*
 * A popup that fetches address predictions as the user types and lists them in a collection view
 * sized to fit them. Picking one broadcasts its text under "PopUpData", splits it on commas into
 * address, city and state settings, then closes the popup. Taps on the background do not close it;
 * only a selection or the back button does.
 */
namespace FenleRen.Views {
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Pages;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PopUpPageAddressSearch : Rg.Plugins.Popup.Pages.PopupPage {

        private ObservableCollection<Models.CityPrediction> AddressCollection = new ObservableCollection<Models.CityPrediction>();

        public PopUpPageAddressSearch() {
            this.InitializeComponent();
            this.CloseWhenBackgroundIsClicked = false;
            AddressCollection = new ObservableCollection<Models.CityPrediction>();
            // The list starts collapsed and only gains height once predictions arrive.
            CvCity.HeightRequest = 0;
        }

        private async void OnTextChanged(object sender, TextChangedEventArgs eventArgs)
        {
            CvCity.ItemsSource = null;
            AddressCollection = new ObservableCollection<Models.CityPrediction>();
            if (!String.IsNullOrWhiteSpace(eventArgs.NewTextValue))
            {
                var result = await Services.APIService.GoogleLocationAddress(eventArgs.NewTextValue);
                if (result != null)
                {
                    foreach (var Prediction in result.predictions)
                    {
                        AddressCollection.Add(new Models.CityPrediction { CityPred = Prediction.description });
                    }
                    // Duplicates are removed by CityPrediction's own equality.
                    AddressCollection = new ObservableCollection<Models.CityPrediction>(AddressCollection.Distinct());
                    // Each row gets 50 units, so four predictions give a height of 200.
                    CvCity.HeightRequest = AddressCollection.Count * 50;
                    CvCity.ItemsSource = AddressCollection.Distinct();
                }
            }
        }

        private async void SelectedCity(object sender, SelectionChangedEventArgs e)
        {
            var CityCollection = (e.CurrentSelection.FirstOrDefault() as Models.CityPrediction)?.CityPred;
            // The message goes out before parsing, so listeners get the text even when parsing
            // fails below.
            MessagingCenter.Send(new Models.SelectedCity { Myvalue = CityCollection }, "PopUpData");
            try
            {
                string[] words = CityCollection.Split(',');
                // For "12 Main St, Springfield, IL, USA" there are four parts: one address part,
                // then city at index 1 and state at index 2.
                var listwords = words.Take(words.Length - 3).ToArray();

                //Saving user data to global settings
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("EventAddress", string.Join(" ", listwords), null);
                // With fewer than three parts the index is negative and throws, as does a null
                // selection at the split, and both land in the catch.
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("EventCity", words[words.Length - 3].Trim(), null);
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("EventState", words[words.Length - 2].Trim(), null);
            }
            catch (Exception)
            {
                SearchWarning.Text = "Please enter a valid address";
            }

            try
            {
                // The popup closes even after the warning is shown.
                await this.Navigation.PopPopupAsync(true);
            }
            catch
            {

            }
        }

        private async void GoBack_clicked(object sender, EventArgs e)
        {
            try
            {
                await this.Navigation.PopPopupAsync(true);
            }
            catch
            {

            }
        }
    }
}

/*
 * Page handlers copy a selected city into the search entry or reset it to placeholder text, and
 * reload public or private interests after resetting the view model's paging markers. They also
 * clear the view model's lists and rerun the appearing logic while detaching a collection's items.
 */
using FenleRen.Models;
using FenleRen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class InterestsPage : ContentPage
    {
        void selectecity(SelectedCity item)
        {
            var myval = item.Myvalue;
            EntCitySearch.Text = myval;
        }
        void selectecityclear(string item)
        {
            EntCitySearch.Text = "City, State";
        }
        async void UpdateInterests(string p)
        {
            var updateint = p;
            // Both markers are set before a load is awaited, so that load sees the current time
            // and an empty id.
            _interestsviewModel.lastDate = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
            _interestsviewModel.lastId = Guid.Empty;
            // A string other than the two checked values still resets the markers but loads
            // nothing.
            if (updateint == "UpdateInterestsPublic")
            {
                await _interestsviewModel.ExecuteLoadPublicInterestsCommand();
            }
            if (updateint == "UpdateInterestsPrivate")
            {
                await _interestsviewModel.ExecuteLoadPrivateInterestsCommand();
            }

        }

        void ClearInterests(string p)
        {
            _interestsviewModel.ClearLists();
        }
        void ClearInterestsclr(string p)
        {
            _interestsviewModel.ClearLists();
        }
        void OnAppearingRd(string p)
        {
            _interestsviewModel.OnAppearing();
            // The collection is detached only after the view model's OnAppearing has run.
            CollectionPublicEvents.ItemsSource = null;
            base.OnAppearing();
        }
        void OnAppearingRdPvt(string p)
        {
            _interestsviewModel.OnAppearing();
            CollectionPrivateEvents.ItemsSource = null;
            base.OnAppearing();
        }
    }
}

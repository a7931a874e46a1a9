/*
 * Sends the public-matching request for a user and event, flagging whether the user is a test
 * user. It then closes the popup and opens ItemsPage inside a new modal navigation stack.
 */
using System;

using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Services;
using FenleRen.Models;

namespace FenleRen.Views
{
    public partial class PopUpPagePublicPref : ContentPage
    {
        public async void PublicMatching(Guid userId, Guid eventId)
        {
            bool isTestUser = await APIService.CheckTestUser(userId.ToString());
            await APIService.PublicMatching(userId, eventId, isTestUser);
            // Any error from closing the popup is swallowed, so the ItemsPage push still runs.
            try
            {
                await Navigation.PopPopupAsync();
            }
            catch { }
            await Navigation.PushModalAsync(new NavigationPage(new ItemsPage()));
        }
    }
}

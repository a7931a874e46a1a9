/*
 * Checks whether the server still treats the stored user's profile as active, and reacts to its
 * reply. A "login again" reply shows a login popup, but only while the saved ResponseCode setting
 * also reads Login again; closing that popup reruns the page's appearing logic. A "false" reply
 * announces suspension, broadcasts ProfileDeleted, runs the app's profile deletion step and shows
 * a login popup.
 */
using FenleRen.Services;
using Plugin.Settings;
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;

namespace FenleRen.Views
{
    public partial class ItemsPage : ContentPage
    {
        /// <summary>
        /// Clears the flag before calling OnAppearing, because OnAppearing skips all list loading
        /// while LoginPageIsShown is true.
        /// </summary>
        private void OnLoginPopupDisappearing(object sender2, EventArgs e2)
        {
            LoginPageIsShown = false;
            this.OnAppearing();
        }
        async void PopIfLoggedOffAsync()
        {
            //Check Profile Status - Logout
            Guid userId = Guid.Empty;
            // A missing preference yields an empty string, which Guid.Parse rejects by throwing;
            // the catch turns that, or any malformed id, into Guid.Empty.
            try
            {
                userId = Guid.Parse(Xamarin.Essentials.Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            // The server is asked only when both a user id and an access token are stored.
            if(userId != Guid.Empty && !string.IsNullOrEmpty(Xamarin.Essentials.Preferences.Get("access_token", string.Empty)))
            {
                var response = await APIService.CheckProfileStatusActive(userId);

                if (response == "login again" && CrossSettings.Current.Contains("ResponseCode", string.Empty))
                {
                    // ResponseCode is reset only after the popup is pushed, so the next check does
                    // not act on the same value again.
                    if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty, null) == "Login again")
                    {
                        var PopToLogin = new PopUpPageLogin();
                        PopToLogin.Disappearing += OnLoginPopupDisappearing;

                        await Navigation.PushPopupAsync(PopToLogin);

                        //Reset Setting Responses
                        CrossSettings.Current.AddOrUpdateValue("ResponseCode", string.Empty, null);
                        return;
                    }
                }
                else if (response == "false")
                {
                    await DisplayAlert("Oops!", "Your account has been suspended for violating our terms of service", "Go back");

                    MessagingCenter.Send<string>("true", "ProfileDeleted");
                    ((App)Application.Current).PostDeleteProfile();

                    await Navigation.PushPopupAsync(new PopUpPageLogin());
                }
            }
        }
    }
}

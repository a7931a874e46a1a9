/*
 * Presents a login popup that discards any stored session data when built, checks the entered
 * credentials through APIService.Login and, on success, swaps the app's root page for the shell.
 * The constructor removes the saved token, user profile, credits and expiry keys, so a page that
 * fails to log in leaves no previous session behind. The Unique ID warning label doubles as the
 * validation flag: the login handler only proceeds while that label is empty, and the text-changed
 * handler is what empties it. After a successful login the root page is replaced, the popup is
 * dismissed, and on Android the device is registered for push notifications. Push action events
 * are then shown as alerts on the main thread.
 */
using FenleRen;
using FenleRen.Models;
using FenleRen.Services;
using Plugin.InAppBilling;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Sharpnado.MaterialFrame;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageLogin : PopupPage
    {

        /// <summary>
        /// Assigned only after a successful Android login, when it is resolved from
        /// ServiceContainer; until then it stays null.
        /// </summary>
        public INotificationRegistrationService _notificationRegistrationService;
        public PopUpPageLogin()
        {
            InitializeComponent();
            // The popup cannot be dismissed by tapping outside it, so the user must log in or move
            // to sign-up.
            CloseWhenBackgroundIsClicked = false;
            // Broadcasts the string "true" under the "LoginPageBool" message so subscribers
            // elsewhere know the login popup is showing.
            MessagingCenter.Send("true", "LoginPageBool");
            NavigationPage.SetHasBackButton(this, false);
            BindingContext = this;
            IsBusy = false;
            // Focus handlers are attached only on Android, to both the ID and password entries.
            if (Device.RuntimePlatform == "Android")
            {
                EntUniqueID.Focused += (s, e) =>
                {
                    SetLayoutPosition(true);
                };

                EntUniqueID.Unfocused += (s, e) =>
                {
                    SetLayoutPosition(false);
                };
            }

            if (Device.RuntimePlatform == "Android")
            {
                EntPassword.Focused += (s, e) =>
                {
                    SetLayoutPosition(true);
                };

                EntPassword.Unfocused += (s, e) =>
                {
                    SetLayoutPosition(false);
                };
            }
            #region Reset endpoint
            // Each key is removed only when present, so opening this page on a fresh install
            // leaves Preferences untouched.
            if (Preferences.ContainsKey("access_token"))
            {
                Preferences.Remove("access_token");
            }
            if (Preferences.ContainsKey("user_id"))
            {
                Preferences.Remove("user_id");
            }
            if (Preferences.ContainsKey("user_FirstName"))
            {
                Preferences.Remove("user_FirstName");
            }
            if (Preferences.ContainsKey("user_PicURL"))
            {
                Preferences.Remove("user_PicURL");
            }
            if (Preferences.ContainsKey("user_City"))
            {
                Preferences.Remove("user_City");
            }
            if (Preferences.ContainsKey("user_State"))
            {
                Preferences.Remove("user_State");
            }
            if (Preferences.ContainsKey("user_Age"))
            {
                Preferences.Remove("user_Age");
            }
            if (Preferences.ContainsKey("user_Gender"))
            {
                Preferences.Remove("user_Gender");
            }
            if (Preferences.ContainsKey("Credits"))
            {
                Preferences.Remove("Credits");
            }
            if (Preferences.ContainsKey("TokenExpirationTime"))
            {
                Preferences.Remove("TokenExpirationTime");
            }

            #endregion
        }

        #region UNIQUE ID

        //Lower UniqueID field warning label if user ID text field changed
        private void EntUniqueID_Changed(object sender, TextChangedEventArgs e)
        {
            // Only a null Text shows the warning; clearing a typed ID gives an empty string, which
            // still empties the label.
            if (EntUniqueID.Text == null)
            {
                UniqueIDWarning.Text = "Please enter your unique user ID";
            }
            else
            {
                UniqueIDWarning.Text = "";
            }
        }
        #endregion


        /// <summary>
        /// The sign-up flow is pushed modally inside its own NavigationPage before this popup is
        /// removed.
        /// </summary>
        private async void TapSignUp(object sender, EventArgs e)
        {
             await Navigation.PushModalAsync(new NavigationPage(new SignUpTab()));
             await Navigation.RemovePopupPageAsync(this);
        }

        private async void TapForgotPassword(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageForgotPassword());

        }
        private async void btnLogin_clicked(object sender, EventArgs e)
        {
            IsBusy = true;
            // The non-short-circuit & evaluates both operands. Login proceeds only when a password
            // was typed and the ID warning is empty, which happens once the ID field has raised
            // TextChanged.
            if (EntPassword.Text != null & UniqueIDWarning.Text == "")
            {
                string uniqueID = EntUniqueID.Text;
                string password = EntPassword.Text;
                ActivityIndicator.IsVisible = true;
                ActivityIndicator.IsRunning = true;
                #region Login 
                // APIService.Login reports success as a bool. A false result is then split by the
                // ProfileStatus setting into a suspended-account case or a generic credentials
                // error.
                if (await APIService.Login(uniqueID, password) == true)
                {
                    await DisplayAlert("Success!", "You're logged in", "Continue");
                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;
                    btnLogin.IsVisible = true;
                    btnLogin.IsEnabled = true;
                    #region To Profile
                    // The root is replaced with AppShell before the popup is popped. The empty
                    // catch lets a failing pop pass, so the later steps (ResponseCode reset, push
                    // registration, NewLogin message) still run.
                    Application.Current.MainPage = new AppShell();
                    try
                    {
                        await Navigation.PopPopupAsync(true);
                    }
                    catch
                    {

                    }
                    #endregion
                    #region Profile Status ResponseCode
                    // Stores an empty ResponseCode after login.
                    Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("ResponseCode", "", null);
                    #endregion
                    IsBusy = false;
                    // Push registration runs only on Android. ActionTriggered is subscribed before
                    // RegisterDeviceAsync is awaited.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        ServiceContainer.Resolve<IPushNotificationActionService>().ActionTriggered += App_ActionTriggered;
                        _notificationRegistrationService = ServiceContainer.Resolve<INotificationRegistrationService>();
                        await _notificationRegistrationService.RegisterDeviceAsync();
                    }
                    // Tells subscribers a new login completed. It is sent after the root page
                    // change and push registration.
                    MessagingCenter.Send("true", "NewLogin");
                }
                #region Bad Profile Status exceptions
                else if (CrossSettings.Current.GetValueOrDefault("ProfileStatus", String.Empty) == "Account Suspended")
                {
                    await DisplayAlert("Oops!", "Your account has been suspended for violating our terms of service", "Go back");
                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;
                    IsBusy = false;
                    btnLogin.IsVisible = true;
                    btnLogin.IsEnabled = true;
                    // ProfileStatus is reset after the alert, so a later failed attempt with other
                    // credentials is not reported as suspended.
                    CrossSettings.Current.AddOrUpdateValue("ProfileStatus", String.Empty);
                }
                #endregion
                else
                {
                    // Any failed login whose ProfileStatus is not "Account Suspended" ends here,
                    // including cases where the setting was never written.
                    await DisplayAlert("Error", "Oops! We couldn't find anyone with these credentials", "Go back");
                    IsBusy = false;
                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;

                } 
                #endregion
            }

        }

        // Policy:

        async private void TermsOfUseTapped(object sender, EventArgs e)
        {
            // The three policy handlers open their AppSettings URL in the system-preferred
            // browser.
            await Browser.OpenAsync(AppSettings.TOS_URL, BrowserLaunchMode.SystemPreferred);
        }

        async private void PrivacyPolicyTapped(object sender, EventArgs e)
        {
            await Browser.OpenAsync(AppSettings.PrivacyPolicy_URL, BrowserLaunchMode.SystemPreferred);
        }

        async private void EULATapped(object sender, EventArgs e)
        {
            await Browser.OpenAsync(AppSettings.EULA_URL, BrowserLaunchMode.SystemPreferred);
        }


        /// <summary>
        /// Subscribed to IPushNotificationActionService after an Android login; it forwards each
        /// push action to an alert.
        /// </summary>
        void App_ActionTriggered(object sender, PushAction e)
        {
            ShowActionAlert(e);
        }

        void ShowActionAlert(PushAction action)
        {
            // DisplayAlert is a UI call, so it is dispatched to the main thread because push
            // actions may arrive from another thread. The continuation rethrows the alert task's
            // exception when that task faulted.
            MainThread.BeginInvokeOnMainThread(() =>
                DisplayAlert("Push", $"{action} action received", "OK")
                    .ContinueWith(task =>
                    {
                        if (task.IsFaulted)
                        {
                            throw task.Exception;
                        }
                    }));
        }

        #region onFocus layout settings (Android)
        /// <summary>
        /// The iOS margin has no top inset while an entry has focus and a top inset of 80
        /// otherwise; left and right stay at 15.
        /// </summary>
        void SetLayoutPosition(bool onFocus)
        {
            if (onFocus)
            {
                if(Device.RuntimePlatform == Device.iOS)
                {
                    LoginFrame.Margin = new Thickness(15, 0, 15, 0);
                }
            }
            else { 
                if (Device.RuntimePlatform == Device.iOS)
                {
                    LoginFrame.Margin = new Thickness(15, 80, 15, 0);
                }
            }
        } 
        #endregion

    }
}

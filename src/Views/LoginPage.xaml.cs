/*
 * Runs the login screen. Building the page clears any stored session and profile preferences and
 * sends "ProfileDeleted". Pressing login checks the inputs and awaits APIService.Login. On success
 * it makes AppShell the main page, clears the stored response code, registers for push
 * notifications on Android and sends "NewLogin". On failure it shows either a suspended-account
 * alert or a credentials alert, chosen by the stored ProfileStatus setting.
 */
using FenleRen.Renderers;
using FenleRen.Services;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Assigned only after a successful login on Android, so it stays null on other platforms
        /// and before login.
        /// </summary>
        public INotificationRegistrationService _notificationRegistrationService;
        public LoginPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            // The page is its own binding context, so XAML bindings resolve against this page's
            // properties, such as IsBusy.
            this.BindingContext = this;
            IsBusy = false;
            // Each key is removed only if present, so a token, expiration time, credits or profile
            // fields from an earlier session do not survive once the login page is shown.
            if (Preferences.ContainsKey("access_token"))
                Preferences.Remove("access_token");
            if (Preferences.ContainsKey("user_id"))
                Preferences.Remove("user_id");
            if (Preferences.ContainsKey("user_FirstName"))
                Preferences.Remove("user_FirstName");
            if (Preferences.ContainsKey("user_PicURL"))
                Preferences.Remove("user_PicURL");
            if (Preferences.ContainsKey("user_City"))
                Preferences.Remove("user_City");
            if (Preferences.ContainsKey("user_State"))
                Preferences.Remove("user_State");
            if (Preferences.ContainsKey("user_Age"))
                Preferences.Remove("user_Age");
            if (Preferences.ContainsKey("user_Gender"))
                Preferences.Remove("user_Gender");
            if (Preferences.ContainsKey("Credits"))
                Preferences.Remove("Credits");
            if (Preferences.ContainsKey("TokenExpirationTime"))
                Preferences.Remove("TokenExpirationTime");
            // Tells subscribers that the stored profile was cleared, with the string "true" as
            // payload.
            MessagingCenter.Send("true", "ProfileDeleted");
        }

        /// <summary>
        /// btnLogin_clicked treats an empty warning label as a valid ID, so this handler is what
        /// lets the ID field gate login.
        /// </summary>
        private void EntUniqueID_Changed(object sender, TextChangedEventArgs e)
        {       
            if (string.IsNullOrEmpty(EntUniqueID.Text))
            {      
                UniqueIDWarning.Text = "Please enter your unique user ID";
            }
            else
            {
                UniqueIDWarning.Text = "";
            }
        }
        /// <summary>
        /// This page is popped first and sign-up is then shown modally in its own NavigationPage,
        /// so sign-up does not sit above login on the same stack.
        /// </summary>
        private async void TapSignUp(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
            await Navigation.PushModalAsync(new NavigationPage(new SignUpTab()));
        }
        private async void TapForgotPassword(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageForgotPassword());
        }
        private async void btnLogin_clicked(object sender, EventArgs e)
        {
            // The password is checked only against null, so an empty string passes. The ID check
            // relies on the warning text set in EntUniqueID_Changed.
            if (EntPassword.Text != null & UniqueIDWarning.Text == "")
            {
                // The button is hidden and disabled and the indicator shown while the request
                // runs, so the login cannot be sent twice.
                btnLogin.IsVisible = false;
                btnLogin.IsEnabled = false;
                ActivityIndicator.IsVisible = true;
                ActivityIndicator.IsRunning = true;
                IsBusy = true;
                
                var UserID = EntUniqueID.Text;
                var password = EntPassword.Text;
                
                if (await APIService.Login(UserID, password))
                {
                    await DisplayAlert("Success!", "You're logged in", "Continue");
                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;
                    btnLogin.IsVisible = true;
                    btnLogin.IsEnabled = true;
                    
                    // Replacing MainPage makes AppShell the root. Any exception from removing this
                    // page afterwards is ignored.
                    App.Current.MainPage = new AppShell();
                    try { Navigation.RemovePage(this); } catch { };
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "", null);
                    IsBusy = false;

                    if (Device.RuntimePlatform == "Android")
                    {
                        //Registers the device so it can receive push notifications
                        ServiceContainer.Resolve<IPushNotificationActionService>().ActionTriggered += App_ActionTriggered;
                        // Push registration runs only on Android. The action handler is attached
                        // before the device is registered.
                        _notificationRegistrationService = ServiceContainer.Resolve<INotificationRegistrationService>();
                        await _notificationRegistrationService.RegisterDeviceAsync();
                    }

                    var message = "true";
                    MessagingCenter.Send(message, "NewLogin");

                    

                }
                else if (CrossSettings.Current.GetValueOrDefault("ProfileStatus", string.Empty, null) == "Account Suspended")
                {
                    // This branch is reached when login fails and the stored ProfileStatus reads
                    // "Account Suspended". The status is reset afterwards, so a later failure
                    // shows the credentials message instead.
                    await DisplayAlert("Oops!", "Your account has been suspended for violating our terms of service", "Go back");
                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;
                    IsBusy = false;
                    btnLogin.IsVisible = true;
                    btnLogin.IsEnabled = true;
                    CrossSettings.Current.AddOrUpdateValue("ProfileStatus", string.Empty, null);
                }
                else
                {
                    // Any other failed login lands here and restores the button so the user can
                    // retry.
                    await DisplayAlert("Error", "Oops! We couldn't find anyone with these credentials", "Go back");
                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;
                    IsBusy = false;
                    btnLogin.IsVisible = true;
                    btnLogin.IsEnabled = true;
                }

            };
        }

        async void TermsOfUseTapped(object sender, EventArgs e)
        {
            // Navigate to the specified URL in the system browser.
            await Browser.OpenAsync(AppSettings.TOS_URL, BrowserLaunchMode.SystemPreferred);
        }
        async void PrivacyPolicyTapped(object sender, EventArgs e)
        {
            // Navigate to the specified URL in the system browser.
            await Browser.OpenAsync(AppSettings.PrivacyPolicy_URL, BrowserLaunchMode.SystemPreferred);
        }
        async void EULATapped(object sender, EventArgs e)
        {
            // Navigate to the specified URL in the system browser.
            await Browser.OpenAsync(AppSettings.EULA_URL, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// Forwards each push action raised by the push service to an alert.
        /// </summary>
        private void App_ActionTriggered(object sender, Models.PushAction e)
        {
            ShowActionAlert(e);
        }

        private void ShowActionAlert(Models.PushAction action)
        {
            // The alert is shown on the main thread. If showing it faults, the continuation
            // rethrows the task's AggregateException.
            MainThread.BeginInvokeOnMainThread(() => DisplayAlert("Push", $"{action} action received", "OK").ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    throw task.Exception;
                }
            }));
        }
    }
}

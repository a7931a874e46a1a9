/*
 * Runs a password-change popup with entries for the current, new and confirmed password, each
 * paired with a warning label. Text-change handlers clear warnings as the user types and flag a
 * mismatch between the new and confirmed entries. The submit handler uses those warning labels as
 * its gate, so a warning left by a handler blocks submission. On submit, the stored user id and
 * both passwords go to APIService.UpdateUserPassword, and the popup closes on success or shows a
 * warning or alert on failure.
 */
using FenleRen.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Plugin.Settings;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageChangePassword : PopupPage
    {
        public PopUpPageChangePassword()
        {
            InitializeComponent();
            // Tapping outside does not dismiss the popup; this code pops it from the go-back
            // handler and after a successful update.
            this.CloseWhenBackgroundIsClicked = false;
        }

        async void ButtonClicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(OldPassword.Text))
            {
                OldPasswordWarning.Text = "Please enter your current password";
            }

            if (string.IsNullOrEmpty(NewPassword.Text))
            {
                NewPasswordWarning.Text = "Please enter your new password";
            }

            if (string.IsNullOrEmpty(ConfirmNewPassword.Text))
            {
                ConfirmNewPasswordWarning.Text = "Please enter your new password";
            }

            // Besides non-empty, matching entries, every warning label must be empty, so a
            // "different passwords" warning set by NewPasswordConfirmed blocks submission until a
            // later edit clears it.
            if (!string.IsNullOrEmpty(ConfirmNewPassword.Text) && !string.IsNullOrEmpty(NewPassword.Text) && !string.IsNullOrEmpty(OldPassword.Text)
                && NewPassword.Text == ConfirmNewPassword.Text  && string.IsNullOrEmpty(OldPasswordWarning.Text) && string.IsNullOrEmpty(NewPasswordWarning.Text) && string.IsNullOrEmpty(ConfirmNewPasswordWarning.Text))
            {
                var userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
                var old_password = OldPassword.Text;
                // The confirmed value is sent as the new password; the condition above guarantees
                // it equals NewPassword.
                var new_password = ConfirmNewPassword.Text;

                var updated = await APIService.UpdateUserPassword(userId, old_password, new_password);

                // A failed update whose stored response code is "Login again" is read as a wrong
                // current password; any other failure falls to the generic alert.
                if (!updated && CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    OldPasswordWarning.Text = "Invalid current password";
                    return;
                }
                else if (updated)
                {
                    await this.DisplayAlert("Success!", "Password updated", "Continue");

                    try
                    {
                        await Navigation.PopPopupAsync(true);
                    }
                    catch
                    {

                    }
                    return;
                }

                else
                {
                    await this.DisplayAlert("Error", "Oops! Something went wrong!", "Go back");
                    return;
                }
            }

            else
            {
                // Setting the row to Auto lets the final warning row size to its text; the typing
                // handlers clear that text but leave the row height as set here.
                RowFinalWarning.Height = GridLength.Auto;
                FinalWarning.Text = "Oops, something went wrong!";
            }
        }

        private void NewPasswordConfirmed(object sender, TextChangedEventArgs e)
        {
            FinalWarning.Text = "";
            if (!string.IsNullOrEmpty(ConfirmNewPassword.Text))
            {
                ConfirmNewPasswordWarning.Text = "";
            }

            // Runs on each change to the confirm entry; a mismatch overwrites NewPasswordWarning
            // and a match clears it, whatever message it held before.
            if (NewPassword.Text != ConfirmNewPassword.Text)
            {
                NewPasswordWarning.Text = "Warning: different passwords!";
                return;
            }

            if (NewPassword.Text == ConfirmNewPassword.Text)
            {
                NewPasswordWarning.Text = "";
                return;
            }
        }

        private void OldPasswordEntered(object sender, TextChangedEventArgs e)
        {
            FinalWarning.Text = "";
            if (!string.IsNullOrEmpty(OldPassword.Text))
            {
                OldPasswordWarning.Text = "";
                return;
            }
        }

        private void NewPasswordEntered(object sender, TextChangedEventArgs e)
        {
            FinalWarning.Text = "";
            if (!string.IsNullOrEmpty(NewPassword.Text))
            {
                NewPasswordWarning.Text = "";
                return;
            }
        }

        async void GoBackButtonClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopPopupAsync(true);
            }
            catch
            {

            }
        }

    }
}

/*
 * A two-step password reset popup. The user first enters a user ID, and the confirm handler
 * fetches that user's two security questions through APIService. When both questions come back, it
 * hides the ID section, stores the ID in UniqUserId and reveals the question section. The submit
 * handler then sends the stored ID, both answers and a new password to
 * APIService.UserResetPassword, and closes the popup after a thank-you alert. Text-changed
 * handlers keep each warning label in step with its entry, and the user ID warning label in turn
 * gates the lookup.
 */
using FenleRen.Models;
using FenleRen.Renderers;
using FenleRen.Services;
using FenleRen.Views;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageForgotPassword : Rg.Plugins.Popup.Pages.PopupPage
    {
        public Guid UserId { get; set; }
        /// <summary>
        /// Set only after a successful question lookup. The reset request sends this value rather
        /// than the entry text, so ButtonClicked relies on UserIDConfirm_Clicked having succeeded
        /// first.
        /// </summary>
        public string UniqUserId { get; set; }
        public PopUpPageForgotPassword()
        {
            InitializeComponent();
            // Tapping outside does not dismiss the popup, so it closes only through
            // GoBackButtonClicked or after a reset request.
            CloseWhenBackgroundIsClicked = false;

            // The question section stays hidden and disabled until a user ID lookup succeeds.
            StackSecQ.IsVisible = false;
            StackSecQ.IsEnabled = false;


        }
        private void EntUniqueID_Changed(object sender, TextChangedEventArgs e)
        {
            // Only null text shows the warning, while an empty string clears it. Clearing matters
            // because UserIDConfirm_Clicked runs the lookup only when this label is empty.
            if (EntUserID.Text == null)
            {
                UserIDWarning.Text = "Please enter your unique user ID";
            }
            else
            {
                UserIDWarning.Text = string.Empty;
            }

        }

        private void RespSecurityQ1_Changed(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(RespSecurityQ1.Text))
            {
                RespSecurityQ1Warning.Text = "Please answer security question 1";
            }
            else
            {
                RespSecurityQ1Warning.Text = "";
            }
        }
        private void RespSecurityQ2_Changed(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(RespSecurityQ2.Text))
            {
                RespSecurityQ2Warning.Text = "Please answer security question 2";
            }
            else
            {
                RespSecurityQ2Warning.Text = "";
            }
        }
        private void EntNewPassword_Changed(object sender, TextChangedEventArgs e)
        {
            if (EntNewPassword.Text == null)
            {
                EntNewPasswordWarning.Text = "Please enter your unique user ID";
            }
            else
            {
                EntNewPasswordWarning.Text = string.Empty;
            }
        }


        private async void UserIDConfirm_Clicked(object sender, EventArgs e)
        {
            // Swaps the button for the activity indicator while the lookup runs, and each path
            // below restores the button and hides the indicator.
            UserIDConfirm.IsVisible = false;
            UserIDConfirm.IsEnabled = false;
            UserIDConfirmActiv.IsRunning = true;
            UserIDConfirmActiv.IsVisible = true;
            if (String.IsNullOrEmpty(EntUserID.Text))
            {
                
                UserIDWarning.Text = "Please enter your user ID";
                UserIDConfirm.IsVisible = true;
                UserIDConfirm.IsEnabled = true;
                UserIDConfirmActiv.IsRunning = false;
                UserIDConfirmActiv.IsVisible = false;
            }


            // Both non-empty text and an empty warning label are required. So after "User ID not
            // found", clicking again with the same text falls to the else branch until an edit to
            // the entry lets EntUniqueID_Changed clear the label.
            if (!String.IsNullOrEmpty(EntUserID.Text) &
                (String.IsNullOrEmpty(UserIDWarning.Text)))
            {

                UserUpdateSecQ m = await APIService.UserGetSecQ(EntUserID.Text);

                // A null result is handled as a service failure with a generic alert, separate
                // from a lookup that finds no user.
                if (m != null)
                {
                    // The not-found branch is taken if SecQ1 is empty or equals "User Not Found",
                    // or if SecQ2 is empty.
                    if (m.SecQ1 != string.Empty & m.SecQ1 != "User Not Found" & m.SecQ2 != string.Empty)
                    {
                        UserIDConfirm.IsVisible = true;
                        UserIDConfirm.IsEnabled = true;
                        UserIDConfirmActiv.IsRunning = false;
                        UserIDConfirmActiv.IsVisible = false;
                        StackUniqUserID.IsVisible = false;
                        StackUniqUserID.IsEnabled = false;
                        // Kept for the reset request, since the ID entry is hidden from this point
                        // on.
                        UniqUserId = EntUserID.Text;

                        StackSecQ.IsEnabled = true;
                        StackSecQ.IsVisible = true;
                        SecurityQ1.Text = "Security Question 1: " + m.SecQ1;
                        SecurityQ2.Text = "Security Question 2: " + m.SecQ2;
                    }
                    else
                    {
                        UserIDWarning.Text = "User ID not found";
                        UserIDConfirm.IsVisible = true;
                        UserIDConfirm.IsEnabled = true;
                        UserIDConfirmActiv.IsRunning = false;
                        UserIDConfirmActiv.IsVisible = false;
                    }

                }
                else
                {

                    await DisplayAlert("Error", "Oops! Something went wrong!", "Go back");
                    UserIDConfirm.IsVisible = true;
                    UserIDConfirm.IsEnabled = true;
                    UserIDConfirmActiv.IsRunning = false;
                    UserIDConfirmActiv.IsVisible = false;
                }
            }
            else
            {
                //Something is wrong with the input 

                UserIDWarning.Text = "Please enter your User ID";
                UserIDConfirm.IsVisible = true;
                UserIDConfirm.IsEnabled = true;
                UserIDConfirmActiv.IsRunning = false;
                UserIDConfirmActiv.IsVisible = false;
            }
        }
        private async void ButtonClicked(object sender, EventArgs e)
        {

            // Each empty field gets its own warning before the combined check, so every gap is
            // shown in one click.
            if (String.IsNullOrEmpty(RespSecurityQ1.Text))
            {
                RespSecurityQ1Warning.Text = "Please answer security question 1";
            }
            if (String.IsNullOrEmpty(RespSecurityQ2.Text))
            {
                RespSecurityQ2Warning.Text = "Please answer security question 2";
            }
            if (String.IsNullOrEmpty(EntNewPassword.Text))
            {
                EntNewPasswordWarning.Text = "Please enter a new password";
            }
            if (!String.IsNullOrEmpty(RespSecurityQ1.Text) & !String.IsNullOrEmpty(RespSecurityQ2.Text) & !String.IsNullOrEmpty(EntNewPassword.Text))
            {
                string RespSecurityQ1_ = RespSecurityQ1.Text;
                string RespSecurityQ2_ = RespSecurityQ2.Text;
                string NewPassword_ = EntNewPassword.Text;
                // The outcome of the reset call is not examined, so the same alert follows whether
                // or not the answers matched.
                await APIService.UserResetPassword(UniqUserId, RespSecurityQ1_, RespSecurityQ2_, NewPassword_);

                await DisplayAlert(
                       "Thanks!", "Your password was updated if your security question answers are correct", "Go back");
                // An exception from closing the popup is caught and ignored, so it does not escape
                // this async void handler.
                try
                {
                    await Navigation.PopPopupAsync(true);
                }
                catch
                {

                }

            }
            else
            {
                // Lets the warning row size to its content so the message below can be seen.
                RowFinalWarning.Height = GridLength.Auto;
                FinalWarning.Text = "Please complete all fields!";
            }


        }

        /// <summary>
        /// Closes the popup without sending anything, ignoring any error from the close as
        /// ButtonClicked does.
        /// </summary>
        private async void GoBackButtonClicked(object sender, EventArgs e)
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

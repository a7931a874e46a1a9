/*
 * Shows a popup for changing the user's two security questions and answers. Question choices
 * arrive as MessagingCenter messages named SecQ1 and SecQ2, and the two choices must differ.
 * Answer fields are checked live as the user types. On submit, every field is checked, the saved
 * user id is read from Preferences, and the four values go to APIService.UpdateUserSecQ. A true
 * result shows a success alert and closes the popup.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using FenleRen.Services;
using Xamarin.Essentials;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageChangeSecQ : PopupPage
    {
        public string SelectedQ1 { get; set; }
        public string SelectedQ2 { get; set; }
        public PopUpPageChangeSecQ(string PrevQ1, string AnswerSecQ1, string PrevQ2, string AnswerSecQ2)
        {
            InitializeComponent();
            // The popup cannot be closed by tapping outside it, so only the submit and go-back
            // handlers close it.
            CloseWhenBackgroundIsClicked = false;

            // A null previous question leaves the property null, which the submit check treats as
            // no selection.
            if (PrevQ1 != null)
            {
                SelectedQ1 = PrevQ1;
            }

            if(PrevQ2 != null)
            {
                SelectedQ2 = PrevQ2;
            }

            // Runs each time a SecQ1 message arrives. For example, if SelectedQ2 is "X" and "X"
            // arrives here, the warning is shown and SelectedQ1 becomes empty, which fails the
            // submit check. The next valid choice clears the warning.
            MessagingCenter.Subscribe<string>(this, "SecQ1", (value) =>
            {
                if(value != null)
                {
                    SelectedQ1 = value;
                    SecurityQ1Warning.Text = string.Empty;
                    if (SelectedQ1 != null && SelectedQ2 != null)
                    {
                        if(SelectedQ1 == SelectedQ2)
                        {
                            SecurityQ1Warning.Text = "Please pick different security questions";
                            SelectedQ1 = string.Empty;
                        }
                    }

                }
            });

            // Mirrors the SecQ1 handler, but a duplicate here clears SelectedQ2 instead of
            // SelectedQ1.
            MessagingCenter.Subscribe<string>(this, "SecQ2", (value) =>
            {
                if(value != null)
                {
                    SelectedQ2 = value;
                    SecurityQ2Warning.Text = string.Empty;

                    if (SelectedQ1 != null && SelectedQ2 != null)
                    {
                        if (SelectedQ1 == SelectedQ2)
                        {
                            SecurityQ2Warning.Text = "Please pick different security questions";
                            SelectedQ2 = string.Empty;
                        }
                    }
                }
            });
        }

        async void Q1Clicked(object sender, EventArgs e)
        {
            // Passes in the current choice so the picker popup can start from it.
            await Navigation.PushPopupAsync(new PopUpPageSecurityQ1(SelectedQ1));
        }

        /// <summary>
        /// Updates the answer warning on every keystroke, so it clears as soon as text is entered.
        /// </summary>
        void RespSecurityQ1_Changed(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(RespSecurityQ1.Text))
            {
                RespSecurityQ1Warning.Text = "Please answer security question 1";
            }
            else
            {
                RespSecurityQ1Warning.Text = "";
            }
        }

        async void Q2Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageSecurityQ2(SelectedQ2));
        }

        void RespSecurityQ2_Changed(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(RespSecurityQ2.Text))
            {
                RespSecurityQ2Warning.Text = "Please answer security question 2";
            }
            else
            {
                RespSecurityQ2Warning.Text = "";
            }
        }

        /// <summary>
        /// Sets every missing-field warning before deciding, so the user sees all gaps at once.
        /// </summary>
        async void ButtonClicked(object sender, EventArgs e)
        {

            if (string.IsNullOrEmpty(SelectedQ1))
            {
                SecurityQ1Warning.Text = "Please select security question 1";
            }

            if (string.IsNullOrEmpty(RespSecurityQ1.Text))
            {
                RespSecurityQ1Warning.Text = "Please answer security question 1";
            }

            if (string.IsNullOrEmpty(SelectedQ2))
            {
                SecurityQ2Warning.Text = "Please select security question 2";
            }

            if (string.IsNullOrEmpty(RespSecurityQ2.Text))
            {
                RespSecurityQ2Warning.Text = "Please answer security question 2";
            }

            // The selection warnings are also checked, so a duplicate warning still showing blocks
            // submit. That warning stays until a new SecQ message clears it.
            if (!string.IsNullOrEmpty(SelectedQ1) && !string.IsNullOrEmpty(RespSecurityQ1.Text) &&
                !string.IsNullOrEmpty(SelectedQ2) && !string.IsNullOrEmpty(RespSecurityQ2.Text) && string.IsNullOrEmpty(SecurityQ1Warning.Text) &&
                string.IsNullOrEmpty(SecurityQ2Warning.Text) && SelectedQ1 != SelectedQ2)
            {

                // Needs a GUID stored under user_id, because the empty default would make
                // Guid.Parse throw.
                var identifier = Guid.Parse(Preferences.Get("user_id", string.Empty));
                string q1 = SelectedQ1;
                string ans1 = RespSecurityQ1.Text;
                string q2 = SelectedQ2;
                string ans2 = RespSecurityQ2.Text;

                // On false, the popup stays open with the inputs kept, so the user can try again.
                if (await APIService.UpdateUserSecQ(identifier, q1, ans1, q2, ans2))
                {
                    await DisplayAlert("Success!", "Security questions updated", "Continue");

                    // Any exception from closing the popup is discarded, so the handler ends
                    // quietly.
                    try
                    {
                        await Navigation.PopPopupAsync();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Oops! Something went wrong!", "Go back");
                }
            }
            else
            {
                // The warning row is set to size to its content, so the message takes up space.
                RowFinalWarning.Height = GridLength.Auto;
                FinalWarning.Text = "Please complete all fields!";
            }
        }


        /// <summary>
        /// Closes without saving, and any exception from closing is discarded.
        /// </summary>
        async void GoBackButtonClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopPopupAsync();
            }
            catch
            {
            }
        }
    }
}

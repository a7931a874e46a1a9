/*
 * Shows a popup after account creation where the user picks a referral code for the account
 * identified by UserId. Each edit of the entry asks APIService.CheckRefCode whether the code is
 * taken, then writes or clears a warning. ConfirmCode treats an empty warning label as the signal
 * that the code may be submitted. CreateRefCode returns a status number that selects the message
 * shown, and statuses 1 and 3 also close the popup.
 */
namespace FenleRen.Views
{
    using Microsoft.AspNetCore.SignalR.Client;
    using Newtonsoft.Json;
    using Rg.Plugins.Popup.Extensions;
    using System;
    using Rg.Plugins.Popup.Pages;
    using System.Net.Http;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using FenleRen.Services;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageRefCode : Rg.Plugins.Popup.Pages.PopupPage
    {
        public string RefCode { get; set; }
        public Guid UserId { get; set; }
        public PopUpPageRefCode(Guid UserIdreceived)
        {
            InitializeComponent();

            // Tapping outside does not close the popup, so it leaves only through the back button
            // or a closing response.
            CloseWhenBackgroundIsClicked = false;
            UserId = UserIdreceived;
        }

        protected override void OnAppearing()
        {
            PageTitle.Text = "Thank you for creating an account!";
            PageParag.Text = "You can create a referral code and share it with your friends to receive free matching credits.\n1 credit per account created (max 5 credits)";
        }

        private async void OnTextChanged(object sender, TextChangedEventArgs eventArgs)

        {
            // Only a null Text is skipped; an empty string is still sent to the check.
            if (EntRefCode.Text != null)
            {
                if (await APIService.CheckRefCode(UserId, EntRefCode.Text))
                {
                    RefCodeWarning.Text = "This code already exists. Please enter a different code";
                }
                else
                {
                    RefCodeWarning.Text = string.Empty;
                }
            }
        }

        private async void ConfirmCode(object sender, EventArgs e)
        {
            // The warning label acts as validation state: while it holds any text, including an
            // earlier error message, tapping confirm does nothing until a text change clears it.
            if (String.IsNullOrEmpty(RefCodeWarning.Text))
            {
                if (EntRefCode.Text != null)
                {

                    var response = await APIService.CreateRefCode(UserId, EntRefCode.Text);
                    
                    // Status 0 shows a failure, 1 and 3 close the popup, and 2 reports a
                    // duplicate; any other value leaves the label unchanged.
                    if (response == 0)
                    {
                        RefCodeWarning.Text = "Oops! We ran into an error. Please try again later";
                    }
                    else if (response == 1)
                    {
                        RefCodeWarning.Text = "You have already created a referral code";
                        // Exceptions from closing the popup are swallowed, so this handler does
                        // not throw here.
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch
                        {

                        }
                    }
                    else if (response == 2)
                    {
                        RefCodeWarning.Text = "This code already exists. Please enter a different code";
                    }
                    else if (response == 3)
                    {
                        RefCodeWarning.Text = "Code created!";
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch
                        {

                        }
                    }
                }
                else
                {
                    RefCodeWarning.Text = "Please enter a referral code";
                }
            }
            
        }

        /// <summary>
        /// Closes the popup without submitting a code; a failure while closing is ignored.
        /// </summary>
        async void GoBackButtonClicked(System.Object sender, System.EventArgs e)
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

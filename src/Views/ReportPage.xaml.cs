/*
 * A modal page that sends a typed reason as an email about one user to the AppSettings contact
 * address, then closes itself whether the user sends or cancels.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportPage : ContentPage
    {
        Guid friendid;

        public ReportPage(Guid friendId, int reportType)
        {
            InitializeComponent();
            friendid = friendId;
        }

        async void SendReportClicked(object sender, EventArgs e)
        {
            // The subject carries the reported user's id, as in "Ticket <id>: ReportUser". A null
            // reason is sent as an empty body.
            await Email.ComposeAsync("Ticket " + friendid.ToString() + ": " + "ReportUser", ReportReason.Text ?? string.Empty, AppSettings.InfoKadwiContact);
            await Navigation.PopModalAsync();
        }

        async void CancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}

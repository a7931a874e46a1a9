/*
 * Lets the user flag an event by opening an email draft that carries the event and owner IDs given
 * to the constructor, then broadcasting "Event_Flagged" and closing the popup, while cancel just
 * closes it.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlagEventPopupPage : PopupPage
    {
        Guid ownerId;
        Guid eventId;

        public FlagEventPopupPage(Guid ownerId, Guid eventId)
        {
            InitializeComponent();
            this.ownerId = ownerId;
            this.eventId = eventId;
        }

        private async void ReportClicked(object sender, EventArgs e)
        {
            await Email.ComposeAsync("Ticket " + eventId.ToString() + ": Flag event (" + ((Button)sender).Text + ")", "Event owner: " + ownerId.ToString(), new string[] { AppSettings.InfoCallevioContact });
            // Runs only after ComposeAsync returns; subscribers must listen with type argument
            // object and this exact message name.
            MessagingCenter.Send<object>(this, "Event_Flagged");
            await PopupNavigation.Instance.PopAsync();
        }

        private async void CancelClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}

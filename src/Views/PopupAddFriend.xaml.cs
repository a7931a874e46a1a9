/*
 * A popup whose choice buttons each report their own label. ChoiceClicked saves the button text
 * under the "ResponseCode" setting and raises closing with that text, but doesn't pop the popup.
 * Cancel only pops it, storing and raising nothing.
 */
using System;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAddFriend : PopupPage
    {
        public event EventHandler<string> closing;

        public PopupAddFriend()
        {
            InitializeComponent();
        }

        void ChoiceClicked(object sender, EventArgs e)
        {
            var chosen = ((Button)sender).Text;
            CrossSettings.Current.AddOrUpdateValue("ResponseCode", chosen);
            closing?.Invoke(this, chosen);
        }

        async void CancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}

/*
 * Shows a popup page whose title is the given message, or a default text when the message is null,
 * and marks the page busy.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingSignUp : PopupPage
    {

        public LoadingSignUp(string message)
        {
            InitializeComponent();

            BindingContext = this;

            // An empty string is not null, so it is shown as given.
            if (message != null)
            {
                LoadingTitle.Text = message;
            } else
            {
                LoadingTitle.Text = "Please wait";
            }


            IsBusy = true;
        }
    }
}

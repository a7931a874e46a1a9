/*
 * Popup page that shows the caller's text as its title and marks itself busy.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingEventCreation : PopupPage
    {
        public LoadingEventCreation(string newtitle)
        {
            InitializeComponent();
            // LoadingTitle is created by InitializeComponent, so this assignment must come after
            // that call.
            LoadingTitle.Text = newtitle;
            BindingContext = this;
            IsBusy = true;
        }
    }
}

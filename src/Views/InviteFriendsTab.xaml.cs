/*
 * Tabbed page whose constructor hides the navigation back button, then loads its tabs from the
 * compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InviteFriendsTab : TabbedPage
    {
        public InviteFriendsTab()
        {
            // This setting only takes effect when the page is shown inside a NavigationPage.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
        }
    }
}

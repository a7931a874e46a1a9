/*
 * Tabbed page whose constructor only loads the pages and layout declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsTab : TabbedPage
    {
        public GroupsTab()
        {
            InitializeComponent();
        }
    }
}

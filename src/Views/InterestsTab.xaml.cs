/*
 * Tabbed page built entirely by InitializeComponent from its XAML.
 */
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class InterestsTab : TabbedPage
    {
        public InterestsTab()
        {
            InitializeComponent();
        }
    }
}

/*
 * A tabbed sign-up page whose four colour properties read and write the Color of the elements
 * Icon1 to Icon4 directly, so the properties hold no state of their own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpTab : TabbedPage
    {
        public Color iconColor1 { get => Icon1.Color; set => Icon1.Color = value; }
        public Color iconColor2 { get => Icon2.Color; set => Icon2.Color = value; }
        public Color iconColor3 { get => Icon3.Color; set => Icon3.Color = value; }
        public Color iconColor4 { get => Icon4.Color; set => Icon4.Color = value; }

        public SignUpTab()
        {
            InitializeComponent();
        }
    }
}

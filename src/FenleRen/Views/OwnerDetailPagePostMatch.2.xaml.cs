using FenleRen.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class OwnerDetailPagePostMatch : ContentPage
    {
        public OwnerDetailPagePostMatch()
        {
            InitializeComponent();
        }
    }
}

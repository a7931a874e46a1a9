using FenleRen.Models;
using FenleRen.ViewModels;
using FenleRen.Views.CreateEvent;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class InterestsPagePaused : ContentPage
    {
        public InterestsPagePaused()
        {
            InitializeComponent();
            BindingContext = new InterestsPagePausedViewModel();
        }
    }
}

namespace FenleRen.Views 
{
    using FenleRen.Models;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.CommunityToolkit.Behaviors;

    /// <summary>
    /// This page is for owners to see the events they created and tap on them to see the interrested users lists
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerPage : ContentPage
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="OwnerPage"/> class.
        /// </summary>
        public OwnerPage()
        {
            this.InitializeComponent();
        }
    }
}

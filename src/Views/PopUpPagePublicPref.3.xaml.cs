/*
 * Builds, in code, the item template for the CvFriendsPic collection. Each item becomes a circular
 * image bound to the item's friendpicsource property, sized by platform and wrapped in a padded
 * horizontal stack.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using FenleRen.Models;
using FenleRen.ViewModels;
using Plugin.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPagePublicPref : ContentPage
    {
        public PopUpPagePublicPref()
        {
            InitializeComponent();
            // The template can only be set after InitializeComponent has created CvFriendsPic.
            CvFriendsPic.ItemTemplate = new DataTemplate(CreateFriendPicView);
        }

        private static object CreateFriendPicView()
        {
            var friendPic = new CircleImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                Aspect = Aspect.AspectFill,
                ScaleX = 1,
                ScaleY = 1
            };
            friendPic.SetBinding(Image.SourceProperty, "friendpicsource");

            // Android gets 70 by 70 and iOS gets 80 by 80. Any other platform leaves the size
            // requests at their defaults.
            if (Device.RuntimePlatform == Device.Android)
            {
                friendPic.HeightRequest = 70;
                friendPic.WidthRequest = 70;
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                friendPic.HeightRequest = 80;
                friendPic.WidthRequest = 80;
            }

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0,
                Padding = new Thickness(2)
            };
            layout.Children.Add(friendPic);
            return layout;
        }
    }
}

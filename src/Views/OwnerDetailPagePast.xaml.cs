/*
 * Builds the page's two image strips in code once the page is constructed. After the
 * markup-generated controls exist, each of the two collection views gets a DataTemplate that makes
 * one round, cached 70x70 picture per item. The picture's source is bound to a property of that
 * item, and the two templates are the same except for which property they bind.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FenleRen.CustomRenderer;
using FenleRen.Services;
using FenleRen.ViewModels;
using FenleRen.Views.SignalRPages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerDetailPagePast : ContentPage
    {
        public OwnerDetailPagePast()
        {
            // This must run first because it creates CvFriendsPic and CvGuestsPic; assigning
            // ItemTemplate before it would touch unset fields.
            InitializeComponent();

            // load collection views dynamically here
            CvFriendsPic.ItemTemplate = new DataTemplate(() =>
            {
                // The factory runs each time the collection view needs a new item view, so every
                // item gets its own image and layout.
                var friendPic = new CachedImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    CacheDuration = new TimeSpan(30, 0, 0, 0), // cache for month
                    DownsampleToViewSize = true,
                    BitmapOptimizations = false,
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 70,
                    WidthRequest = 70,
                    ScaleX = 1,
                    ScaleY = 1,
                };
                // AspectFill fills the 70x70 box and then the circle crop is applied, so every
                // avatar shows as a 70-unit disc.
                friendPic.Transformations.Add(new CircleTransformation());
                // The path is resolved against each item's BindingContext, so items need a
                // friendpicsource property; if it is missing the image stays blank and nothing is
                // thrown.
                friendPic.SetBinding(CachedImage.SourceProperty, new Binding("friendpicsource"));

                // Padding of 2 on every side makes each cell 74x74 around the 70x70 image.
                var stackView = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    Padding = 2,
                    Children = { friendPic },
                };
                return stackView;
            });

            // load collection views dynamically here
            CvGuestsPic.ItemTemplate = new DataTemplate(() =>
            {
                // This matches the friend template and differs only in its binding path.
                var guestpic = new CachedImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    CacheDuration = new TimeSpan(30, 0, 0, 0), // cache for month
                    DownsampleToViewSize = true,
                    BitmapOptimizations = false,
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 70,
                    WidthRequest = 70,
                    ScaleX = 1,
                    ScaleY = 1,
                };
                guestpic.Transformations.Add(new CircleTransformation());
                // Guest items must expose guestpicsource for the picture to load.
                guestpic.SetBinding(CachedImage.SourceProperty, new Binding("guestpicsource"));

                var stackView = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    Padding = 2,
                    Children = { guestpic },
                };
                return stackView;
            });
        }
    }
}

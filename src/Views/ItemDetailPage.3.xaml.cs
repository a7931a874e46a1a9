/*
 * Builds the item templates for the friend and guest picture lists, which differ only in the
 * binding path they pass to one shared factory. Each template returns a 70×70 circular cached
 * image inside a padded horizontal stack.
 */
using System;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class ItemDetailPage
    {
        private static DataTemplate CreateFriendPicTemplate()
        {
            // The lambda runs each time the template is instantiated, so every list item gets its
            // own new view.
            return new DataTemplate(() => CreatePicItem("friendpicsource"));
        }

        private static DataTemplate CreateGuestPicTemplate()
        {
            return new DataTemplate(() => CreatePicItem("guestpicsource"));
        }

        private static View CreatePicItem(string sourcePath)
        {
            // AspectFill crops the picture to fill the square. DownsampleToViewSize decodes it at
            // the requested 70×70 size.
            var picture = new CachedImage
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0),
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false,
                Aspect = Aspect.AspectFill,
                HeightRequest = 70,
                WidthRequest = 70,
                ScaleX = 1,
                ScaleY = 1
            };
            // The path is resolved against each item's BindingContext.
            picture.SetBinding(CachedImage.SourceProperty, sourcePath);
            // Crops the loaded image to a circle.
            picture.Transformations.Add(new CircleTransformation());

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0,
                Padding = new Thickness(2)
            };
            stack.Children.Add(picture);
            return stack;
        }
    }
}

/*
 * Builds, in code, a row layout that holds one round image whose source comes from data binding.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class CreateEvent : ContentPage
    {
        /// <summary>
        /// Returns a new layout on each call, so every bound item gets its own view; the result is
        /// typed object.
        /// </summary>
        private object LoadDataTemplate()
        {
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0.0,
                Padding = new Thickness(2.0)
            };
            // The fixed 70 by 70 size with AspectFill crops the picture to fill the circle without
            // stretching.
            var circleImage = new CircleImage
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 70.0,
                WidthRequest = 70.0,
                ScaleX = 1.0,
                ScaleY = 1.0
            };
            // The path resolves against the item's BindingContext; a mismatched name leaves the
            // image empty rather than throwing.
            circleImage.SetBinding(Image.SourceProperty, "friendpicsource");
            stackLayout.Children.Add(circleImage);
            return stackLayout;
        }
    }
}

/*
 * Builds in code the item template for a profile's preference cards. Each item shows a 60x60 image
 * bound to PrefPic above a list bound to FriendPrefList, both inside an acrylic MaterialFrame.
 * FindResource looks for the styling resources in the page's own dictionary first and falls back
 * to the application's, so a key can be defined in either place.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Rg.Plugins.Popup.Services;
using Sharpnado.MaterialFrame;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class ProfilePageUserGroup : ContentPage
    {
        private DataTemplate CreateFriendPrefTemplate()
        {
            // The factory lambda runs once for each item the template is applied to, so every card
            // gets its own controls, and FindResource is evaluated when a card is built rather
            // than when the template is created.
            return new DataTemplate(() =>
            {
                var prefImage = new Image
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center,
                    ScaleX = 1d,
                    ScaleY = 1d,
                    HeightRequest = 60d,
                    WidthRequest = 60d
                };
                // Binding paths are plain strings resolved against each item's binding context.
                // Renaming PrefPic or FriendPrefList on the item type leaves the card empty
                // without any error.
                prefImage.SetBinding(Image.SourceProperty, "PrefPic");

                var prefList = new ListView
                {
                    BackgroundColor = Color.Transparent
                };
                prefList.SetBinding(ListView.ItemsSourceProperty, "FriendPrefList");

                var frameContent = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Children = { prefImage, prefList }
                };

                // The casts require "CommonBackgroundColor" to hold a Color and "AcrylicFrame" to
                // hold a Style. A resource of another type throws InvalidCastException while the
                // card is being built.
                var sharpnadoFrame = new MaterialFrame
                {
                    StyleId = "SharpnadoFrame",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0d, 0d, 0d, 0d),
                    HasShadow = true,
                    AcrylicGlowColor = (Color)FindResource("CommonBackgroundColor"),
                    HeightRequest = 200d,
                    WidthRequest = 175d,
                    Style = (Style)FindResource("AcrylicFrame"),
                    Content = frameContent
                };

                return new StackLayout
                {
                    Children = { sharpnadoFrame }
                };
            });
        }

        /// <summary>
        /// Page-level resources win over application-level ones when both define the same key. A
        /// key missing from both dictionaries is not caught here.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}

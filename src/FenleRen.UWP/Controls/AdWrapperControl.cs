/*
 * Renders the shared ad wrapper control on UWP by taking the ad panel held on App, centring it,
 * giving it a solid background and setting it as the native control. No ad is requested here, and
 * nothing happens when the element is detached.
 */
using FenleRen.Controls;
using FenleRen.Services;
using FenleRen.UWP.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.UWP;

[assembly: ExportRenderer(typeof(AdWrapperControl), typeof(AdWrapperControlRenderer))]
namespace FenleRen.UWP.Controls
{
    public class AdWrapperControlRenderer : ViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var adPanel = App.AdPanel;
                adPanel.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                adPanel.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center;
                // The alpha of 0xff makes the background fully opaque.
                adPanel.Background = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(0xff, 0xa2, 0x00, 0x24));

                SetNativeControl(adPanel);
            }
        }
    }
}

/*
 * Renders the shared ad wrapper control on Android as a banner ad. When an element is attached, it
 * builds a full-banner view with the production unit ID, starts an ad load and hands the view over
 * as the native control. When the element is detached, it shrinks the renderer's own layout to
 * zero size.
 */
using Android.Gms.Ads;
using Android.Widget;

using FenleRen.Controls;
using FenleRen.Constants;
using FenleRen.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdWrapperControl), typeof(MyAdWrapper))]
namespace FenleRen.Droid.Renderers
{
    public class MyAdWrapper : ViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var ad = new AdView(MainActivity.Instance)
                {
                    AdSize = AdSize.FullBanner,
                    AdUnitId = ADIDs.BannerProduction,
                    LayoutParameters = new LinearLayout.LayoutParams(
                        Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent)
                };

                var adRequestBuilder = new AdRequest.Builder();

                var adRequest = adRequestBuilder.Build();
                // The request is built with no options set, and the load starts before the view is
                // handed over as the native control.
                ad.LoadAd(adRequest);

                SetNativeControl(ad);
            }
            else if (e.OldElement != null)
            {
                // This branch runs only on detach; a zero-by-zero layout leaves the renderer
                // taking no room.
                LayoutParameters = new LinearLayout.LayoutParams(0, 0);
            }
        }
    }
}

/*
 * Renders the shared ad wrapper control on iOS as a Google Mobile Ads banner. The banner's frame
 * spans the full screen width, and its height comes from MyShell.GetSize(). It loads a default
 * request and reports its events to an AdListener.
 */
using System;
using UIKit;

using Google.MobileAds;


using CoreGraphics;
using Foundation;
using ObjCRuntime;

using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

using FenleRen.iOS.Renderers;
using FenleRen.Models;
using FenleRen.Controls;
using FenleRen.Constants;
using FenleRen;

namespace FenleRen.iOS.Renderers
{
    public class MyAdWrapper : ViewRenderer<AdWrapperControl, UIView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<AdWrapperControl> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var width = Convert.ToSingle(UIScreen.MainScreen.Bounds.Width);
                var rect = new CGRect(0, 0, width, MyShell.GetSize());
                var ad = new BannerView(rect)
                {
                    AdUnitId = ADIDs.BannerProduction,
                    RootViewController = App.RootViewController,
                    Delegate = new AdListener(),
                };
                ad.LoadRequest(Request.GetDefaultRequest());

                // The container shares the banner's frame, so the banner sits at the container's
                // origin.
                var uiView = new UIView(rect);
                uiView.AddSubview(ad);

                SetNativeControl(uiView);
            }
        }
    }
}

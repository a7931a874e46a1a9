/*
 * Buys credits from the profile page as a consumable in-app purchase through the cross-platform
 * billing plugin, showing a loading popup and alerts along the way. The method maps the product id
 * to its iOS variant if needed, connects to the store, purchases, then consumes the item before
 * building a Transactions record. Failures end in a null result, usually after an alert. The store
 * connection is closed in the finally block once the try has been entered.
 */
using FFImageLoading;
using FFImageLoading.Transformations;
using ImageCircle.Forms.Plugin.Abstractions;
using FenleRen.Models;
using FenleRen.Services;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Extensions;
using Sharpnado.Presentation.Forms.RenderedViews;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PancakeView;
using Rg.Plugins.Popup.Pages;

using Microsoft.Azure.CognitiveServices.ContentModerator;
using Microsoft.Azure.CognitiveServices.ContentModerator.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Collections.Concurrent;
using FFImageLoading.Cache;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.SignalR.Client;

namespace FenleRen.Views
{
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Returns a Transactions record only when the store reports Purchased or Restored and
        /// consuming the item succeeds; every other outcome returns null, so callers should treat
        /// null as no credits granted.
        /// </summary>
        public async Task<Transactions> BuyCreditsProcess(string productIdReceived)
        {
            // This return comes before the try, so no popup has been pushed and DisconnectAsync in
            // the finally block does not run.
            if (!CrossInAppBilling.IsSupported) return null;
            //try to connect, if failure then dont continue
            try
            {
                // Once pushed, this popup is popped on each exit path that calls PopPopupAsync,
                // and each pop is wrapped in an empty catch so a popup that is already gone cannot
                // replace the result with an exception.
                LoadingEventCreation loadingEvent = new LoadingEventCreation("Hang tight!\nProcessing purchase");
                await Navigation.PushPopupAsync(loadingEvent);

                //puchase
                var billing = CrossInAppBilling.Current;
                var productId = productIdReceived;
                // Only on iOS are the three shared ids swapped for their _iOS counterparts; for
                // example, PurchaseIdTwo becomes PurchaseIdTwo_iOS, and any other id passes
                // through unchanged.
                string devicePlatform = Device.RuntimePlatform;

                //change ids with _ios
                if (devicePlatform == "iOS" && productId == AppSettings.PurchaseIdOne)
                {
                    productId = AppSettings.PurchaseIdOne_iOS;
                }
                if (devicePlatform == "iOS" && productId == AppSettings.PurchaseIdTwo)
                {
                    productId = AppSettings.PurchaseIdTwo_iOS;
                }
                if (devicePlatform == "iOS" && productId == AppSettings.PurchaseIdThree)
                {
                    productId = AppSettings.PurchaseIdThree_iOS;
                }

                var connected = false;
                //try to connect
                connected = await billing.ConnectAsync(true);
                //check if connected
                if (!connected)
                {
                    try { await Navigation.PopPopupAsync(true); } catch { }

                    await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                    return null;
                }

                // ItemType.InAppPurchase requests a one-time product rather than a subscription,
                // which matches consuming it below.
                var result = await billing.PurchaseAsync(productId, ItemType.InAppPurchase);

                //possibility that a null came through.
                if (result == null)
                {
                    try { await Navigation.PopPopupAsync(true); } catch { }

                    await DisplayAlert("Oops!", "Something went wrong!", "Go Back");
                    return null;
                }

                else if (result.State == PurchaseState.PaymentPending || result.State == PurchaseState.Deferred)
                {
                    try { await Navigation.PopPopupAsync(true); } catch { }

                    // A pending or deferred purchase is neither consumed nor recorded here, so the
                    // caller gets null even though payment may still complete.
                    await DisplayAlert("Oops!", "This transaction is taking longer than expected.\nPlease restart the app now to finalize purchase.", "Go Back");
                    return null;
                }
                else if (result.State == PurchaseState.Purchased || result.State == PurchaseState.Restored)
                {
                    //Consume the purchase of a consumable product (Don't consume the purchase if it has failed or was previously purchased).
                    bool InAppPurchaseResult = await billing.ConsumePurchaseAsync(result.ProductId, result.TransactionIdentifier);

                    // If consumption fails, null is returned without an alert, so the user sees
                    // only the popup disappear.
                    if (InAppPurchaseResult)
                    {
                        // PurchaseState holds the enum name as text, so it is either "Purchased"
                        // or "Restored" here.
                        Transactions finalResult = new Transactions
                        {
                            PurchaseId = result.Id,
                            PurchaseToken = result.PurchaseToken,
                            PurchaseState = result.State.ToString()
                        };

                        try { await Navigation.PopPopupAsync(true); } catch { }

                        return finalResult;
                    }

                    else
                    {
                        try { await Navigation.PopPopupAsync(true); } catch { }

                        return null;
                    }
                }
                else
                {
                    // Any other purchase state returns null without an alert.
                    try { await Navigation.PopPopupAsync(true); } catch { }

                    return null;
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                //Billing Exception handle this based on the type
                switch (purchaseEx.PurchaseError)
                {
                    // Only these four error kinds pop the popup and show a message; any other
                    // PurchaseError skips the switch and goes straight to returning null.
                    case PurchaseError.AppStoreUnavailable:
                        //remove the popup and say so.
                        try { await Navigation.PopPopupAsync(true); } catch { }

                        await DisplayAlert("Oops!", "The app store seems to be unavailable. Please try again later", "Go Back");
                        break;
                    case PurchaseError.BillingUnavailable:
                        //remove popup
                        try { await Navigation.PopPopupAsync(true); } catch { }

                        await DisplayAlert("Oops!", "There was a billing problem. Please try again later", "Go Back");
                        break;
                    case PurchaseError.PaymentInvalid:
                        //remove popup
                        try { await Navigation.PopPopupAsync(true); } catch { }

                        await DisplayAlert("Oops!", "Payment seems to be invalid. Please try again", "Go Back");
                        break;
                    case PurchaseError.PaymentNotAllowed:
                        //remove popup
                        try { await Navigation.PopPopupAsync(true); } catch { }

                        await DisplayAlert("Oops!", "Payment does not seem to be enabled/allowed. Please try again", "Go Back");
                        break;
                }

                // Every billing exception ends with a null result, whichever case was matched.
                return null;
            }
            catch (Exception ex)
            {
                //remove popup
                try { await Navigation.PopPopupAsync(true); } catch { }

                // Any other exception gets a generic alert; the finally block still disconnects
                // after this return value is set.
                await DisplayAlert("Oops!", "Something went wrong. Please try again later", "Go Back");

                return null;
            }
            finally
            {
                //always disconnect
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }
    }
}

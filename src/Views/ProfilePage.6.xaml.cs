/*
 * Buys an in-app product through the platform billing service for the profile page. It connects,
 * reads the product's details into a Transactions record, runs the purchase, attaches the purchase
 * token as the receipt and disconnects. It returns null when the purchase yields nothing or
 * throws.
 */
using FFImageLoading.Forms;
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using static FenleRen.Models.Enums;
using static FenleRen.Services.Helpers;
using Xamarin.Essentials;
using System.Net.Http;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms.Xaml;
using FenleRen.Services;
using RatingBarControl;
using FenleRen.Models;
using FenleRen.ViewModels;
using FenleRen.Renderers;
using System.Net.Http.Headers;

using static System.Net.WebRequestMethods;
using Plugin.InAppBilling;

namespace FenleRen.Views
{
    public partial class ProfilePage : ContentPage
    {
        private async Task<Transactions> purchaseProcedure(string productIdReceived)
        {
            var connected = await CrossInAppBilling.Current.ConnectAsync();
            var results = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.InAppPurchase, productIdReceived);

            Transactions requestedProduct = null;

            // Each product overwrites the record, so with several results the last one wins; with
            // none the record stays null.
            foreach (var product in results)
            {
                requestedProduct = new Transactions
                {
                    idTransactions = product.ProductId,
                    TransactionProductName = product.Name,
                    TransactionPrice = product.LocalizedPrice
                };
            }

            var myinApp = CrossInAppBilling.Current;

            try
            {
                var purchase = await myinApp.PurchaseAsync(productIdReceived, ItemType.InAppPurchase);

                if (purchase == null)
                {
                    requestedProduct = null;
                }

                else
                {
                    // With no product info, requestedProduct is null here, and the exception this
                    // raises is caught below, so the method returns null.
                    requestedProduct.TransactionReceipt = purchase.PurchaseToken;
                }
            }
            catch (InAppBillingPurchaseException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Runs on success and after either caught exception, so the billing connection
                // closes before the method returns.
                await myinApp.DisconnectAsync();

            }

            return requestedProduct;
        }
    }
}

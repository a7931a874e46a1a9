// Stand-in for Plugin.InAppBilling (the store's billing service): it connects, and every purchase comes back unpaid
// (null). Only a test's own call to SetPaid makes the next purchase of a product come back as purchased.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase, Subscription }
    public enum PurchaseState { Unknown, Purchased, Canceled, Refunded, Purchasing, Failed, Restored, Deferred, FreeTrial, PaymentPending, Pending }
    public enum PurchaseError { BillingUnavailable, DeveloperError, ItemUnavailable, GeneralError, UserCancelled, AppStoreUnavailable, PaymentNotAllowed, PaymentInvalid, InvalidProduct, ProductRequestFailed, RestoreFailed, ServiceUnavailable, AlreadyOwned, NotOwned }

    public class InAppBillingProduct
    {
        public string Name { get; set; }
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string TransactionIdentifier { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
        public static bool operator ==(InAppBillingPurchase left, InAppBillingPurchase right) => ReferenceEquals(left, right) || (left is object && right is object && left.Id == right.Id);
        public static bool operator !=(InAppBillingPurchase left, InAppBillingPurchase right) => !(left == right);
        public override bool Equals(object obj) => obj is InAppBillingPurchase p && this == p;
        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) { PurchaseError = error; }
        public PurchaseError PurchaseError { get; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null);
        Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier);
    }

    public static class CrossInAppBilling
    {
        static readonly UnpaidBilling billing = new UnpaidBilling();
        /// <summary>
        /// True on every platform in this stub.
        /// </summary>
        public static bool IsSupported => true;
        public static IInAppBilling Current => billing;
        // For tests only: the next purchase of this product is answered as paid.
        public static void SetPaid(string productId) => billing.Paid.Add(productId);
    }

    class UnpaidBilling : IInAppBilling
    {
        internal readonly HashSet<string> Paid = new HashSet<string>();
        readonly List<InAppBillingPurchase> owned = new List<InAppBillingPurchase>();

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);
        public Task DisconnectAsync() => Task.CompletedTask;
        /// <summary>
        /// Always empty, whatever ids are asked for, while the plugin returns the store's name and
        /// price for each product it finds.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult(Enumerable.Empty<InAppBillingProduct>());
        /// <summary>
        /// itemType is ignored: every purchase made through PurchaseAsync and not yet consumed is
        /// listed under both item types, while the plugin lists only purchases of the asked type.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(owned.ToList());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null)
        {
            // No InAppBillingPurchaseException is ever thrown here, for a cancel or anything else,
            // unlike the plugin; Remove clears the SetPaid mark, so a second purchase of that
            // product comes back null.
            if (!Paid.Remove(productId))
            {
                Console.WriteLine("[billing] " + productId + ": not paid");
                return Task.FromResult<InAppBillingPurchase>(null);
            }
            var id = Guid.NewGuid().ToString();
            var purchase = new InAppBillingPurchase { Id = id, TransactionIdentifier = id, PurchaseToken = id, ProductId = productId, State = PurchaseState.Purchased };
            owned.Add(purchase);
            return Task.FromResult(purchase);
        }

        public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier) =>
            Task.FromResult(owned.RemoveAll(p => p.ProductId == productId && p.TransactionIdentifier == transactionIdentifier) > 0);
    }
}

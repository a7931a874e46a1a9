/*
 * Records one purchase for a user: product, amount paid, credits received, status, and purchase
 * id, token and state.
 */
using System;


namespace FenleRen.Models
{
    public class Transactions
    {
        public Guid id { get; set; }
        /// <summary>
        /// Date kept as text; no format is enforced here.
        /// </summary>
        public string Date { get; set; }
        public Guid user_id { get; set; }
        public string ProductId { get; set; }
        public float AmountPaid { get; set; }
        public float CreditsReceived { get; set; }
        public string TransactionStatus { get; set; }
        public string PurchaseId { get; set; }
        public string PurchaseToken { get; set; }
        public string PurchaseState { get; set; }
    }
}

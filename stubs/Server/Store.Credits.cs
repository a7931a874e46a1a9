// Stand-in for the FenleRen backend (credits and referral codes, api/credits/... and api/refcode/...): the recorded
// purchases of matching credits (the store's products and what each adds), and the users' referral codes.
using System;
using System.Collections.Generic;

namespace FenleRen.Server
{
    public partial class Store
    {
        // The store's products: id -> (matching credits added, price paid), as the app sells them ("3 matching credits for $4.99").
        public static readonly Dictionary<string, (int credits, float price)> CreditProducts = new Dictionary<string, (int, float)>(StringComparer.OrdinalIgnoreCase)
        {
            ["kadwi.credits.one"] = (1, 1.99f), ["kadwi.credits.one.ios"] = (1, 1.99f),
            ["kadwi.credits.two"] = (3, 4.99f), ["kadwi.credits.two.ios"] = (3, 4.99f),
            ["kadwi.credits.three"] = (5, 8.99f), ["kadwi.credits.three.ios"] = (5, 8.99f),
        };
        public const int RefCodeCredits = 1;   // what the code's owner and the new user each get when a code is used
        public const int RefCodeMaxCredits = 5;   // the most a code's owner gets from it ("1 credit per account created (max 5 credits)")

        public readonly List<TransactionRecord> Transactions = new List<TransactionRecord>();
        public readonly Dictionary<string, Guid> RefCodes = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<Guid, string> RefCodeUsedBy = new Dictionary<Guid, string>();
    }

    public class TransactionRecord
    {
        public Guid id { get; set; }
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

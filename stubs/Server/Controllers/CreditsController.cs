// Stand-in for the FenleRen backend (credits, api/credits/..., and referral codes, api/refcode/...): recording a paid
// purchase of matching credits (the product says how many), checking that a user or friends have a matching credit,
// and the referral codes a new user creates or uses. Bool results are plain text "true"/"false".
using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    [Route("api/credits")]
    public class CreditsController : Controller
    {
        readonly Store store;
        public CreditsController(Store store) { this.store = store; }

        static IActionResult Bool(bool b) => new ContentResult { Content = b ? "true" : "false", ContentType = "text/plain" };

        // A paid (purchased or restored) purchase of a known product, recorded once, adds the product's credits.
        [HttpPost("BuyCredits")]
        public IActionResult BuyCredits([FromBody] TransactionRecord t)
        {
            if (t == null) return BadRequest();
            if (t.user_id != User.UserId()) return Forbid();
            if (t.ProductId == null || !Store.CreditProducts.TryGetValue(t.ProductId, out var product)) return BadRequest();
            if (t.PurchaseState != "Purchased" && t.PurchaseState != "Restored") return StatusCode(402);
            if (string.IsNullOrEmpty(t.PurchaseId) || string.IsNullOrEmpty(t.PurchaseToken)) return BadRequest();
            lock (store.Gate)
            {
                if (!store.Users.TryGetValue(t.user_id, out var u)) return NotFound();
                if (store.Transactions.Any(x => x.PurchaseId == t.PurchaseId || x.PurchaseToken == t.PurchaseToken)) return Conflict();
                t.id = Guid.NewGuid();
                t.Date = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);
                t.CreditsReceived = product.credits;
                t.AmountPaid = product.price;
                t.TransactionStatus = "Completed";
                store.Transactions.Add(t);
                u.Credits += product.credits;
                return Ok();
            }
        }

        [HttpGet("CheckEnoughCredits/userId={userId}")]
        public IActionResult CheckEnoughCredits(Guid userId)
        {
            if (userId != User.UserId()) return Forbid();
            lock (store.Gate)
                return store.Users.TryGetValue(userId, out var u) ? Bool(u.Credits >= 1) : NotFound();
        }

        [HttpGet("CheckEnoughFriendsCreditsPublic/userId={userId}&friendsId={friendsId}")]
        [HttpGet("CheckEnoughFriendsCreditsPublic/userId={userId}&friendsId=")]
        public IActionResult CheckEnoughFriendsCreditsPublic(Guid userId, string friendsId) => FriendsCredits(userId, friendsId);

        [HttpGet("CheckEnoughFriendsCreditsPrivate/userId={userId}&friendsId={friendsId}")]
        [HttpGet("CheckEnoughFriendsCreditsPrivate/userId={userId}&friendsId=")]
        public IActionResult CheckEnoughFriendsCreditsPrivate(Guid userId, string friendsId) => FriendsCredits(userId, friendsId);

        // "true" when every listed friend (comma list, which may hold the user too, or be empty) of the user has at least one matching credit.
        IActionResult FriendsCredits(Guid userId, string friendsId)
        {
            if (userId != User.UserId()) return Forbid();
            var ids = PrivateEventRecord.ParseFriends(friendsId);
            lock (store.Gate)
                return Bool(ids.All(id => (id == userId || store.AreFriends(userId, id)) && store.Users.TryGetValue(id, out var f) && f.Credits >= 1));
        }
    }

    // The app asks these right after sign-up, before the new user logs in: no token needed; the user must exist.
    [Route("api/refcode")]
    public class RefCodeController : Controller
    {
        readonly Store store;
        public RefCodeController(Store store) { this.store = store; }

        // "true" when the code is already taken.
        [AllowAnonymous, HttpGet("CheckRefCode/userId={userId}&refCode={refCode}")]
        public IActionResult CheckRefCode(Guid userId, string refCode)
        {
            lock (store.Gate)
                return new ContentResult { Content = store.RefCodes.ContainsKey((refCode ?? "").Trim()) ? "true" : "false", ContentType = "text/plain" };
        }

        // 201 created; 304 the user already has a code; 409 the code is taken.
        [AllowAnonymous, HttpPost("CreateRefCode/userId={userId}&refCode={refCode}")]
        public IActionResult CreateRefCode(Guid userId, string refCode)
        {
            var code = (refCode ?? "").Trim();
            if (code.Length < 3 || code.Length > 20 || !code.All(char.IsLetterOrDigit)) return BadRequest();
            lock (store.Gate)
            {
                if (!store.Users.ContainsKey(userId)) return NotFound();
                if (store.RefCodes.ContainsValue(userId)) return StatusCode(304);
                if (store.RefCodes.ContainsKey(code)) return Conflict();
                store.RefCodes[code] = userId;
                return StatusCode(201);
            }
        }

        // A new user names a friend's code once: both get a matching credit, the code's owner up to RefCodeMaxCredits.
        [AllowAnonymous, HttpPost("UseRefCode/userId={userId}&refCode={refCode}")]
        public IActionResult UseRefCode(Guid userId, string refCode)
        {
            lock (store.Gate)
            {
                if (!store.Users.TryGetValue(userId, out var u)) return NotFound();
                if (!store.RefCodes.TryGetValue((refCode ?? "").Trim(), out var ownerId) || !store.Users.TryGetValue(ownerId, out var owner)) return NotFound();
                if (ownerId == userId) return BadRequest();
                if (store.RefCodeUsedBy.ContainsKey(userId)) return Conflict();
                var earned = store.RefCodeUsedBy.Values.Count(c => store.RefCodes.TryGetValue(c, out var o) && o == ownerId) * Store.RefCodeCredits;
                store.RefCodeUsedBy[userId] = refCode.Trim();
                u.Credits += Store.RefCodeCredits;
                if (earned < Store.RefCodeMaxCredits) owner.Credits += Store.RefCodeCredits;
                return Ok();
            }
        }
    }
}

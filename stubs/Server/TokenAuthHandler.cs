// Stand-in for the FenleRen backend (authentication): `Authorization: Bearer <token>` must name a token that Login
// issued and that has not expired (the chat hub also takes it from the access_token query string, as SignalR clients
// send it on WebSockets); every route without [AllowAnonymous] answers 401 Unauthorized otherwise.
using System;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenleRen.Server
{
    public class TokenAuthHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public const string SchemeName = "Bearer";
        readonly Store store;

        public TokenAuthHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, Store store)
            : base(options, logger, encoder)
        {
            this.store = store;
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            string header = Request.Headers.Authorization;
            string token = null;
            if (!string.IsNullOrEmpty(header) && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                token = header.Substring("Bearer ".Length).Trim();
            else if (Request.Path.StartsWithSegments("/chathub"))
                token = Request.Query["access_token"];
            if (string.IsNullOrEmpty(token))
                return Task.FromResult(AuthenticateResult.NoResult());
            var userId = store.UserOfToken(token);
            if (userId == null)
                return Task.FromResult(AuthenticateResult.Fail("unknown or expired token"));
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, userId.Value.ToString()) }, SchemeName);
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
        }
    }

    public static class ClaimsPrincipalExtensions
    {
        // The user the request's token belongs to.
        public static Guid UserId(this ClaimsPrincipal user) => Guid.Parse(user.FindFirstValue(ClaimTypes.NameIdentifier));
    }
}

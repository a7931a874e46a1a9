// Stand-in for the FenleRen backend (hosting): builds the ASP.NET Core app on a loopback port, with the in-memory
// Store, the Bearer token check, every controller of this assembly (one file per area under Controllers/) and the
// chat hub (/chathub).
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenleRen.Server
{
    public static class ServerHost
    {
        // port 0 picks a free loopback port; the returned handle says which (BaseUrl ends with '/').
        public static async Task<ServerHandle> StartAsync(int port)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(ServerHost).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole().SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));

            var store = new Store();
            builder.Services.AddSingleton(store);
            builder.Services.AddDataProtection().UseEphemeralDataProtectionProvider();
            builder.Services.AddAuthentication(TokenAuthHandler.SchemeName)
                .AddScheme<AuthenticationSchemeOptions, TokenAuthHandler>(TokenAuthHandler.SchemeName, null);
            builder.Services.AddAuthorization();
            builder.Services.AddSignalR().AddJsonProtocol(o => o.PayloadSerializerOptions.PropertyNamingPolicy = null);
            builder.Services.AddControllers(o => o.Filters.Add(new AuthorizeFilter()))
                .AddApplicationPart(typeof(ServerHost).Assembly)
                .AddJsonOptions(o => o.JsonSerializerOptions.PropertyNamingPolicy = null);

            var app = builder.Build();
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            app.MapHub<ChatHub>("/chathub");
            await app.StartAsync();
            var url = app.Urls.First().Replace("[::1]", "127.0.0.1");
            return new ServerHandle(app, store, url.TrimEnd('/') + "/");
        }
    }

    public sealed class ServerHandle : IAsyncDisposable, IDisposable
    {
        readonly WebApplication app;

        internal ServerHandle(WebApplication app, Store store, string baseUrl)
        {
            this.app = app;
            Store = store;
            BaseUrl = baseUrl;
        }

        public string BaseUrl { get; }
        public Store Store { get; }

        public Task WaitForShutdownAsync() => app.WaitForShutdownAsync();
        public async Task StopAsync() => await app.StopAsync();
        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
        public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();
    }
}

using System;
using System.Threading.Tasks;
using FenleRen.Server;
using Xunit;

namespace FenleRen.Tests
{
    // Starts the backend stand-in in-process on a free loopback port and points the app at it.
    public sealed class ServerFixture : IAsyncLifetime
    {
        public ServerHandle Server { get; private set; }

        public async Task InitializeAsync()
        {
            Server = await ServerHost.StartAsync(0);
            AppSettings.ApiUrl = Server.BaseUrl;
        }

        public async Task DisposeAsync() => await Server.DisposeAsync();
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}

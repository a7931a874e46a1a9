using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenleRen.Server;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("FenleRen.Tests.PagesLast", "FenleRen.Tests")]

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

    [CollectionDefinition("pages")]
    public class PagesCollection : ICollectionFixture<ServerFixture> { }

    // The pages test runs the whole app, whose pages go on working after it: it runs last, so that no other test meets them.
    public class PagesLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            testCollections.OrderBy(c => c.DisplayName.Contains("pages") ? 1 : 0);
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using FenleRen.Server;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("FenleRen.Tests.PagesLast", "FenleRen.Tests")]

namespace FenleRen.Tests
{
    // Starts the backend stand-in in-process on a free loopback port and points the app at it, and Azurite for the pictures.
    public sealed class ServerFixture : IAsyncLifetime
    {
        public ServerHandle Server { get; private set; }
        Process azurite;

        public async Task InitializeAsync()
        {
            Server = await ServerHost.StartAsync(0);
            AppSettings.ApiUrl = Server.BaseUrl;
            azurite = Azurite();
        }

        public async Task DisposeAsync()
        {
            azurite?.Kill(true);
            await Server.DisposeAsync();
        }

        // Azurite, the blob storage of the pictures (AppSettings.StorageUrl, 127.0.0.1:10000), started from stubs/ when it isn't
        // running; the process started is returned, to be stopped.
        static Process Azurite()
        {
            static bool Up() { try { using var c = new TcpClient("127.0.0.1", 10000); return true; } catch (SocketException) { return false; } }
            if (Up()) return null;
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "FenleRen.sln"))) root = Path.GetDirectoryName(root);
            var azurite = Process.Start(new ProcessStartInfo(Path.Combine(root, "stubs", "node_modules", ".bin", "azurite-blob"),
                "--blobHost 127.0.0.1 --location " + Path.Combine(Path.GetTempPath(), "azurite-tests") + " --disableTelemetry") { RedirectStandardOutput = true });
            for (var i = 0; i < 300 && !Up(); i++) System.Threading.Thread.Sleep(100);
            return azurite;
        }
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

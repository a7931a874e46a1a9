// Stand-in for the FenleRen backend (the app's ASP.NET API, not in the first commit): `dotnet run --project stubs/Server`
// serves every api/... route on http://127.0.0.1:5000 with its data in memory. Tests start it in-process with
// ServerHost.StartAsync(0).
using System;
using System.Threading.Tasks;

namespace FenleRen.Server
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var port = 5000;
            if (args.Length > 0 && int.TryParse(args[0], out var p)) port = p;
            await using var server = await ServerHost.StartAsync(port);
            Console.WriteLine("FenleRen backend stand-in listening on " + server.BaseUrl + " (Ctrl+C stops it)");
            await server.WaitForShutdownAsync();
        }
    }
}

/*
 * Shares one StandInServer among all test classes marked with the collection name. The assembly
 * attribute turns off parallel test runs, so tests that change the static
 * GetMonitoringJsonOperation.BaseUrl or the shared folders don't overlap. The constructor makes a
 * unique temporary root with dist and storage folders, picks a free port, starts the server with
 * fixed device settings and a login, and points BaseUrl at its api/v2 path. Dispose stops the
 * server and deletes the root.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ApiEngine.Operations;
using VmsServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VmsInstaller.Tests
{
    [CollectionDefinition(Name)]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
        public const string Name = "stand-in server";
    }

    /// <summary>
    /// Starts the stand-in agent and distribution server once for the tests of the collection, on
    /// a free port, with its own dist and storage folders, and points the camera API operations
    /// at it.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        public const string User = "operator";
        public const string Password = "secret";

        private readonly StandInServer _server;

        public StandInFixture()
        {
            // A new Guid per fixture keeps this folder apart from other runs' folders in the temp
            // directory.
            Root = Path.Combine(Path.GetTempPath(), "vms-tests-" + Guid.NewGuid());
            // DistPath and StoragePath are computed from Root, so Root must be set before these
            // calls.
            Directory.CreateDirectory(DistPath);
            Directory.CreateDirectory(StoragePath);
            // HttpListener prefixes must end in a slash, and the tests append paths such as dist/
            // and api/v2 to this Url.
            Url = $"http://localhost:{FreePort()}/";

            _server = new StandInServer(new NameValueCollection
            {
                ["Prefix"] = Url,
                ["DistPath"] = DistPath,
                ["StoragePath"] = StoragePath,
                ["User"] = User,
                ["Password"] = Password,
                ["AgentVersion"] = "v2.5.13-b117",
                ["FirmwareVersion"] = "4.1",
                ["SerialNumber"] = "SN42",
                ["Vendor"] = "vms",
                ["Model"] = "M1",
                ["MacAddress"] = "00:11:22:33:44:55",
            });
            _server.Start();
            GetMonitoringJsonOperation.BaseUrl = Url + "api/v2";
        }

        public string Root { get; }
        public string Url { get; }
        public string DistPath => Path.Combine(Root, "dist");
        public string StoragePath => Path.Combine(Root, "storage");

        public static int FreePort()
        {
            // Port 0 makes the OS choose a free port; the listener is stopped at once and only the
            // number is kept.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _server.Dispose();
            // The recursive delete removes every file the tests left in dist, storage or the root
            // itself.
            Directory.Delete(Root, true);
        }
    }
}

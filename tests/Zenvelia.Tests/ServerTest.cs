/*
 * Gives each server test a fresh loopback URL and a temporary root folder. It starts a server on
 * demand with options a test may change, and removes both when xUnit disposes the test instance.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ZenveliaServer;

namespace Zenvelia.Tests
{
    /// <summary>
    /// Starts the stand-in Zenvelia server in-process on a free loopback port, with its files in a
    /// new temporary folder.
    /// </summary>
    public abstract class ServerTest : RegistryTest, IDisposable
    {
        protected const string User = "alice";
        protected const string UserPassword = "s3cret!";
        protected const string WebDavRoot = "remote.php/webdav";

        protected readonly string Url;
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "zenvelia-" + Guid.NewGuid().ToString("N"));
        private Server _server;

        protected ServerTest()
        {
            // Binding port 0 lets the system pick a free port. Stopping the probe releases that
            // port for the server, which reuses the number kept in Url.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        protected Server StartServer(Action<ServerOptions> configure = null)
        {
            var options = new ServerOptions { Prefix = Url + "/", User = User, Password = UserPassword, Root = Root };
            // The callback runs after the defaults are set, so a test can override any option,
            // including the credentials.
            configure?.Invoke(options);
            _server = new Server(options);
            _server.Start();
            return _server;
        }

        public void Dispose()
        {
            _server?.Dispose();
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }
    }
}

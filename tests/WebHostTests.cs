using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WebHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuameTia.Tests
{
    /// <summary>
    /// Both tests rewrite the same app.config and append to the same daily log in the startup
    /// folder, so parallel test runs are disabled.
    /// </summary>
    public class WebHostTests
    {
        /// <summary>Reaches the service's own start and stop, as the service host calls them.</summary>
        private class TestServer : WebServer
        {
            public TestServer() : base(new string[0]) { }
            public void Start() { OnStart(new string[0]); }
            public void End() { OnStop(); }
        }

        private static string LogFile
        {
            get { return Path.Combine(Application.StartupPath, "webhostlog", DateTime.Now.ToString("yyyy-MM-dd") + ".Log"); }
        }

        private static string ReadLog()
        {
            return File.Exists(LogFile) ? File.ReadAllText(LogFile) : "";
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port, which is released again for the
        /// server to take.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WriteConfig(string port, string site)
        {
            // A null port leaves out the Port element entirely, producing the empty-port case.
            File.WriteAllText(Path.Combine(Application.StartupPath, "app.config"),
                "<config><WebServer>" + (port == null ? "" : "<Port>" + port + "</Port>") + "<VirtualPath>/</VirtualPath><Path>" + site + "</Path></WebServer></config>");
        }

        [Fact]
        public void ServesTheSiteOfAppConfigAndLogsStartAndStop()
        {
            string site = Path.Combine(Path.GetTempPath(), "webhost-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(site);
            File.WriteAllText(Path.Combine(site, "page.htm"), "<html>网页</html>", Encoding.UTF8);
            int port = FreePort();
            WriteConfig(port.ToString(), site);
            // The log is appended across runs on the same day, so only the text after this length
            // belongs to this test.
            int logged = ReadLog().Length;

            TestServer service = new TestServer();
            service.Start();
            // The page was written as UTF-8, so decoding as UTF-8 is needed for the Chinese text
            // to match.
            string page = new WebClient { Encoding = Encoding.UTF8 }.DownloadString("http://127.0.0.1:" + port + "/page.htm");
            service.End();

            Assert.Equal("<html>网页</html>", page);
            string log = ReadLog().Substring(logged);
            Assert.Contains("开始服务。", log);
            Assert.Contains("结束服务。", log);
            // After stopping, the port refuses connections, so the request throws.
            Assert.Throws<WebException>(() => new WebClient().DownloadString("http://127.0.0.1:" + port + "/page.htm"));
        }

        [Fact]
        public void AnEmptyPortIsLoggedAndTriedAgain()
        {
            WriteConfig(null, Path.GetTempPath());
            int logged = ReadLog().Length;
            TestServer service = new TestServer();
            // Background, so a start that never returns cannot keep the test process alive.
            Thread start = new Thread(service.Start) { IsBackground = true };
            start.Start();
            try
            {
                DateTime until = DateTime.Now.AddSeconds(25);
                // Polls every 200 ms for up to 25 seconds until two failures are logged.
                while (CountErrors(ReadLog().Substring(logged)) < 2 && DateTime.Now < until)
                {
                    Thread.Sleep(200);
                }
                Assert.Equal(2, CountErrors(ReadLog().Substring(logged)));
                Assert.False(start.IsAlive);
            }
            finally
            {
                start.Abort();
                service.End();
            }
        }

        private static int CountErrors(string log)
        {
            int count = 0;
            // Searching from at + 1 moves past the previous match.
            for (int at = log.IndexOf("InvalidCastException"); at >= 0; at = log.IndexOf("InvalidCastException", at + 1))
            {
                count++;
            }
            return count;
        }
    }
}

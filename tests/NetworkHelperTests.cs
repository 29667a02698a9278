extern alias NetHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio.WebHost;
using Microsoft.Win32;
using NetHelper::NetworkHelper;
using Update = NetHelper::SignIn.Update;
using Xunit;

namespace QuameTia.Tests
{
    /// <summary>
    /// NetHelper: the update check at start, the diagnosis scan, the LAN settings and the timed TCP
    /// connect.
    /// </summary>
    public class NetworkHelperTests
    {
        /// <summary>The update server on port 3366 (URLs of the code): a copy of the stand-in's NetHelper pages with a newest version of the test's own.</summary>
        private static Server ServeStandIn(string newest)
        {
            // Each call gets a fresh folder, so servers started by different tests never share
            // pages.
            string site = Path.Combine(Path.GetTempPath(), "nethelper-site-" + Guid.NewGuid().ToString("N"));
            foreach (string page in new[] { "NetHelper1.0/Verify.aspx", "webapi/myip.aspx" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(site, page)));
                File.Copy(Helpers.Stubs("UpdateServer", page), Path.Combine(site, page));
            }
            // The version here decides the start. With "1.000" the window stays open; with
            // "99.000" Update appears and the main window is disposed.
            File.WriteAllText(Path.Combine(site, "NetHelper1.0", "newest.txt"), newest);
            // The port is fixed, so only one such server runs at a time. Every caller stops it in
            // finally.
            Server server = new Server(3366, "/", site);
            server.Start();
            return server;
        }

        /// <summary>An installed QuadaNex as RegistryInfo finds it: the registry entry and the bin\app.config naming its port.</summary>
        private static string Install(int port)
        {
            // Eight hex characters of a new Guid keep the names apart, as in QuadaNexTest3f2a9c1d.
            string name = "QuadaNexTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string folder = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(Path.Combine(folder, "bin"));
            File.WriteAllText(Path.Combine(folder, "bin", "app.config"), "<config><WebServer><Port>" + port + "</Port><VirtualPath>/</VirtualPath></WebServer></config>");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\" + name))
            {
                // Un.xml is never created; only its path, inside the folder that holds bin, is
                // stored.
                key.SetValue("UnXmlPath", Path.Combine(folder, "Un.xml"));
                key.SetValue("Version", "7.1");
            }
            return name;
        }

        /// <summary>NetHelper's window, its diagnosis pane on the browser-engine stand-in (stubs/mono-webkit).</summary>
        private static Default Open()
        {
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            // The wait window's user32 calls take the stand-in beside NetHelper.exe, also where the test host loads it from (a shadow copy).
            string user32 = Path.Combine(Path.GetDirectoryName(typeof(Default).Assembly.Location), "libuser32.so");
            // Copied only when absent, so later windows reuse the file already beside
            // NetHelper.exe.
            if (!File.Exists(user32)) File.Copy(Path.Combine(AppContext.BaseDirectory, "libuser32.so"), user32);
            Default form = new Default();
            form.Show();
            return form;
        }

        /// <summary>The page the scan leaves once its thread is done (it writes the page on the window's thread, kept running meanwhile).</summary>
        private static string Page(Default form)
        {
            // A plain Join would never return, because the scan hands the page to this thread.
            // Messages are therefore handled every 50 ms until the scan ends.
            Thread scan = Helpers.Get<Thread>(form, "t");
            while (!scan.Join(50))
            {
                Application.DoEvents();
            }
            return Helpers.Get<WebBrowser>(form, "webBrowser1").Document.Body.InnerHtml;
        }

        /// <summary>Starts NetHelper with the sites installed; the start's scan and 重新扫描's give their pages.</summary>
        private static string[] Scan(params string[] names)
        {
            Server server = ServeStandIn("1.000");
            try
            {
                using (Default form = Open())
                {
                    string start = Page(form);
                    ((Button)form.Controls["btnMyIP"]).PerformClick();
                    return new[] { start, Page(form) };
                }
            }
            finally
            {
                server.Stop();
                // The sites are removed even if the scan throws, so no entries are left for the
                // next test's scan.
                foreach (string name in names) Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + name);
            }
        }

        private static List<string> LanAddresses()
        {
            // Only networks without DHCP count as the LAN addresses the page must list.
            return Networks.GetNetworks().Where(n => !n.DHCPEnabled).SelectMany(n => n.Ip).ToList();
        }

        [Fact]
        public void WithAnUpdateDueTheStartShowsTheForcedUpdateWindow()
        {
            Server server = ServeStandIn("99.000");
            Form shown = null;
            try
            {
                // Closing Update at once lets Open return; the main window is by then disposed.
                using (new OpenWindows(form => { if (form is Update) { shown = form; form.Close(); } }))
                using (Default main = Open())
                {
                    Assert.True(main.IsDisposed);
                }
            }
            finally
            {
                server.Stop();
            }
            Assert.IsType<Update>(shown);
            Assert.True(((Update)shown).Exit);
        }

        [Fact]
        public void ScanFindsLocalLanAndPublicAccessOfTheInstalledSite()
        {
            // Port 0 lets the system pick a free port, which is then read back from LocalEndpoint.
            TcpListener site = new TcpListener(IPAddress.Any, 0);
            site.Start();
            int port = ((IPEndPoint)site.LocalEndpoint).Port;
            string[] pages = Scan(Install(port));
            // Stopped only after both scans have connected to it.
            site.Stop();

            // The start's scan and the rescan must produce the same page.
            Assert.Equal(pages[0], pages[1]);
            string html = pages[0];
            Assert.Contains("<b>您的当前互联网IP为：127.0.0.1</b>", html);
            Assert.Contains("本机访问地址：<a href=\"http://127.0.0.1:" + port + "\" target=\"_blank\">http://127.0.0.1:" + port + "</a> <span style='color:green'>正常</span>", html);
            Assert.NotEmpty(LanAddresses());
            foreach (string ip in LanAddresses())
            {
                Assert.Contains("局域网访问地址：<a href=\"http://" + ip + ":" + port + "\" target=\"_blank\">http://" + ip + ":" + port + "</a> <span style='color:green'>正常</span>", html);
            }
            Assert.Contains("广域网访问地址：<a href=\"http://127.0.0.1:" + port + "\" target=\"_blank\">http://127.0.0.1:" + port + "</a> <span style='color:green'>正常</span>", html);
            Assert.Contains("扫描完成，没发现任何故障。", html);
        }

        [Fact]
        public void ASiteOnlyThisMachineReachesIsDiagnosedAsALanFaultThoughASoundSiteFollows()
        {
            TcpListener[] sites = { new TcpListener(IPAddress.Any, 0), new TcpListener(IPAddress.Any, 0) };
            Array.ForEach(sites, s => s.Start());
            string[] names = sites.Select(s => Install(((IPEndPoint)s.LocalEndpoint).Port)).ToArray();
            // The scan takes the sites in the registry's order: the first one it takes listens on this machine only.
            int port = (int)RegistryInfo.GetSoftInfo(string.Join(";", names)).Rows[0]["Port"];
            // The listener on any address is swapped for one on loopback, so only this machine
            // reaches that port.
            sites.Single(s => ((IPEndPoint)s.LocalEndpoint).Port == port).Stop();
            TcpListener local = new TcpListener(IPAddress.Loopback, port);
            local.Start();
            string html = Scan(names)[0];
            Array.ForEach(sites, s => s.Stop());
            local.Stop();

            string ip = Networks.GetNetworks().SelectMany(n => n.Ip).First();
            Assert.Contains("http://" + ip + ":" + port + "</a> <span style='color:red'>异常</span>", html);
            Assert.Contains("将第一行黄色背景的IP地址设置为：" + ip.Substring(0, ip.LastIndexOf('.')) + ".8，确定即可。", html);
        }

        [Fact]
        public void LanSettingsListTheConnectionsAndAskForAChoice()
        {
            IpTransferTool tool = new IpTransferTool();
            tool.Show();
            ListBox list = (ListBox)tool.Controls["lbxNetwork"];
            List<string> names = list.Items.Cast<string>().ToList();
            // With no connection chosen, 设置 only shows the message.
            list.SelectedIndex = -1;
            using (OpenWindows boxes = new OpenWindows())
            {
                ((Button)tool.Controls["btnSet"]).PerformClick();
                tool.Close();
                Assert.Equal(new[] { "请选择网络连接！" }, boxes.Texts);
            }

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Every non-loopback interface with an IPv4 address must be listed by its name.
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && ni.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                {
                    Assert.Contains(ni.Name, names);
                }
            }
        }

        /// <summary>设置静态IP on the chosen connection with the address typed in; gives the address shown first and the message.</summary>
        private static string[] SetStaticIp(Network lan, string ip)
        {
            IpTransferTool tool = new IpTransferTool();
            tool.Show();
            ((ListBox)tool.Controls["lbxNetwork"]).SelectedItem = lan.Name;
            string shownIp = null;
            // The dialog opened by 设置 is filled in and confirmed from this callback. shownIp keeps
            // the address it offered first.
            using (OpenWindows windows = new OpenWindows(form =>
            {
                shownIp = form.Controls["txtIp"].Text;
                form.Controls["txtIp"].Text = ip;
                ((Button)form.Controls["btnOK"]).PerformClick();
                form.Close();
            }))
            {
                ((Button)tool.Controls["btnSet"]).PerformClick();
                tool.Close();
                return new[] { shownIp, windows.Texts.Single() };
            }
        }

        [Fact]
        public void SetNetworkAppliesTheChosenConnectionsAddressWithNetshAndShowsWhatFails()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            // The netsh script from Stubs goes first on the colon-separated PATH, so it is the
            // netsh found. PATH is restored in finally.
            Environment.SetEnvironmentVariable("PATH", Helpers.Stubs("netsh") + ":" + path);
            Network lan = Networks.GetNetworks().First(n => n.Ip.Length > 0);
            string good = lan.Ip[0].Substring(0, lan.Ip[0].LastIndexOf('.')) + ".8";
            try
            {
                Assert.Equal(new[] { lan.Ip[0], "设置成功！" }, SetStaticIp(lan, good));
                Assert.Equal(new[] { lan.Ip[0], "设置失败：addr=" + good + "00 is not a valid IPv4 address." }, SetStaticIp(lan, good + "00"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void TcpClientWithTimeoutThrowsWhenTheTimeRunsOut()
        {
            // A listener that accepts nothing: once its queue is full the next connection is left waiting.
            Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            // Backlog 0 and no Accept mean connections beyond the small queue the system allows
            // are left pending.
            listener.Listen(0);
            int port = ((IPEndPoint)listener.LocalEndPoint).Port;
            List<TcpClient> queued = new List<TcpClient>();
            Exception timedOut = null;
            DateTime start = DateTime.Now;
            // Stops at the first timeout. start is reset on every attempt, so waited covers only
            // the last one.
            for (int i = 0; i < 8 && timedOut == null; i++)
            {
                start = DateTime.Now;
                try
                {
                    queued.Add(new TcpClientWithTimeout("127.0.0.1", port, 500).Connect());
                }
                catch (Exception ex)
                {
                    timedOut = ex;
                }
            }
            TimeSpan waited = DateTime.Now - start;
            queued.ForEach(c => c.Close());
            listener.Close();

            Assert.IsType<TimeoutException>(timedOut);
            // The timeout is 500 ms; the range 400 to 3000 allows for timer granularity and a slow
            // machine.
            Assert.InRange(waited.TotalMilliseconds, 400, 3000);
            // At least one connection was queued before the one that timed out.
            Assert.NotEmpty(queued);
        }
    }
}

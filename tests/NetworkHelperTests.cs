extern alias NetHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Microsoft.VisualStudio.WebHost;
using Microsoft.Win32;
using NetHelper::NetworkHelper;
using Xunit;

namespace QuameTia.Tests
{
    public class NetworkHelperTests
    {
        private static readonly BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>The update server on port 3366 (URLs of the code): a copy of the stand-in's NetHelper pages with a newest version of the test's own.</summary>
        private static Server ServeStandIn(string newest)
        {
            string stubs = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(stubs, "stubs", "UpdateServer")))
            {
                stubs = Path.GetDirectoryName(stubs);
            }
            stubs = Path.Combine(stubs, "stubs", "UpdateServer");
            string site = Path.Combine(Path.GetTempPath(), "nethelper-site-" + Guid.NewGuid().ToString("N"));
            foreach (string page in new[] { "NetHelper1.0/Verify.aspx", "webapi/myip.aspx" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(site, page)));
                File.Copy(Path.Combine(stubs, page), Path.Combine(site, page));
            }
            File.WriteAllText(Path.Combine(site, "NetHelper1.0", "newest.txt"), newest);
            Server server = new Server(3366, "/", site);
            server.Start();
            return server;
        }

        /// <summary>An installed QuadaNex as RegistryInfo finds it: the registry entry and the bin\app.config naming its port.</summary>
        private static string Install(int port)
        {
            string name = "QuadaNexTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string folder = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(Path.Combine(folder, "bin"));
            File.WriteAllText(Path.Combine(folder, "bin", "app.config"), "<config><WebServer><Port>" + port + "</Port><VirtualPath>/</VirtualPath></WebServer></config>");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\" + name))
            {
                key.SetValue("UnXmlPath", Path.Combine(folder, "Un.xml"));
                key.SetValue("Version", "7.1");
            }
            return name;
        }

        /// <summary>The browser pane's page: Mono's WebBrowser has no engine, so the test gives the scan a document that keeps what it writes.</summary>
        private class Page : RealProxy
        {
            public List<string> Html = new List<string>();
            private object body;

            public Page(Type type) : base(type) { }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                MethodInfo method = (MethodInfo)call.MethodBase;
                object result = null;
                if (method.Name == "get_Body")
                {
                    result = body ?? (body = new Page(method.ReturnType) { Html = Html }.GetTransparentProxy());
                }
                else if (method.Name == "set_InnerHTML")
                {
                    Html.Add((string)call.Args[0]);
                }
                else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                {
                    result = Activator.CreateInstance(method.ReturnType);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }

            public HtmlDocument Document()
            {
                return (HtmlDocument)Activator.CreateInstance(typeof(HtmlDocument), Private, null, new[] { null, null, GetTransparentProxy() }, null);
            }
        }

        private static string Scan(int port)
        {
            string name = Install(port);
            Page page = new Page(typeof(HtmlDocument).GetField("document", Private).FieldType);
            Server server = ServeStandIn("1.000");
            try
            {
                new Default.TestPortClass { webBrowser = page.Document() }.Down();
            }
            finally
            {
                server.Stop();
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + name);
            }
            return page.Html.Last();
        }

        private static List<string> LanAddresses()
        {
            return Networks.GetNetworks().Where(n => !n.DHCPEnabled).SelectMany(n => n.Ip).ToList();
        }

        /// <summary>Closes the next message box shown on this thread and returns its text; first hands a modal window of NetHelper to <paramref name="modal"/> (outside the tick: Mono fires no tick while one runs).</summary>
        private static Func<string> OnNextMessageBox(Action<Form> modal = null)
        {
            string text = null;
            // A box some earlier window left open is not one of this action's.
            List<Form> before = Application.OpenForms.Cast<Form>().ToList();
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Except(before).ToList())
                {
                    // Only a box that is up: one closed before its modal loop runs would stay open.
                    if (form.GetType().Name == "MessageBoxForm" && form.Visible)
                    {
                        timer.Stop();
                        text = (string)form.GetType().GetField("msgbox_text", Private).GetValue(form);
                        form.BeginInvoke(new Action(form.Close));
                        return;
                    }
                    if (modal != null && form.Modal && form.Visible && form.GetType().Namespace == "NetworkHelper")
                    {
                        Action<Form> run = modal;
                        modal = null;
                        form.BeginInvoke(new Action(() => run(form)));
                    }
                }
            };
            timer.Start();
            return () => text;
        }

        [Fact]
        public void StartAsksTheUpdateServerWhetherThisVersionMustBeUpdated()
        {
            Server server = ServeStandIn("99.000");
            int older = VerifySoft.Verify();
            server.Stop();
            server = ServeStandIn("1.000");
            int current = VerifySoft.Verify();
            server.Stop();

            Assert.Equal(1, older);
            Assert.Equal(0, current);
        }

        [Fact]
        public void ScanFindsLocalLanAndPublicAccessOfTheInstalledSite()
        {
            TcpListener site = new TcpListener(IPAddress.Any, 0);
            site.Start();
            int port = ((IPEndPoint)site.LocalEndpoint).Port;
            string html = Scan(port);
            site.Stop();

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
        public void ASiteOnlyThisMachineReachesIsDiagnosedAsALanFault()
        {
            TcpListener site = new TcpListener(IPAddress.Loopback, 0);
            site.Start();
            int port = ((IPEndPoint)site.LocalEndpoint).Port;
            string html = Scan(port);
            site.Stop();

            string ip = Networks.GetNetworks().SelectMany(n => n.Ip).Last();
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
            list.SelectedIndex = -1;
            Func<string> message = OnNextMessageBox();
            ((Button)tool.Controls["btnSet"]).PerformClick();
            tool.Close();

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && ni.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                {
                    Assert.Contains(ni.Name, names);
                }
            }
            Assert.Equal("请选择网络连接！", message());
        }

        [Fact]
        public void SetNetworkAppliesTheChosenConnectionsAddressWithNetshAndShowsWhatFails()
        {
            Network lan = Networks.GetNetworks().First(n => n.Ip.Length > 0);
            IpTransferTool tool = new IpTransferTool();
            tool.Show();
            ((ListBox)tool.Controls["lbxNetwork"]).SelectedItem = lan.Name;
            string shownIp = null;
            Func<string> message = OnNextMessageBox(form =>
            {
                shownIp = form.Controls["txtIp"].Text;
                form.Controls["txtIp"].Text = lan.Ip[0].Substring(0, lan.Ip[0].LastIndexOf('.')) + ".8";
                ((Button)form.Controls["btnOK"]).PerformClick();
                form.Close();
            });
            ((Button)tool.Controls["btnSet"]).PerformClick();
            tool.Close();

            Assert.Equal(lan.Ip[0], shownIp);
            Assert.StartsWith("设置失败：", message());
            Assert.Contains("netsh", message());
            Assert.Contains("interface ip set address name=\"" + lan.Name + "\" source=static addr=" + lan.Ip[0].Substring(0, lan.Ip[0].LastIndexOf('.')) + ".8 mask=" + lan.Submask[0], message());
        }

        [Fact]
        public void TcpClientWithTimeoutThrowsWhenTheTimeRunsOut()
        {
            // A listener that accepts nothing: once its queue is full the next connection is left waiting.
            Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            listener.Listen(0);
            int port = ((IPEndPoint)listener.LocalEndPoint).Port;
            List<TcpClient> queued = new List<TcpClient>();
            Exception timedOut = null;
            DateTime start = DateTime.Now;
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
            Assert.InRange(waited.TotalMilliseconds, 400, 3000);
            Assert.NotEmpty(queued);
        }
    }
}

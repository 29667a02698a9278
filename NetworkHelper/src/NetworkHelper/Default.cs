/*
 * Checks whether the installed web software answers on this computer, on the local network and
 * from the internet, and shows the results as HTML in the form's browser control. On load, the
 * form shows a waiting window on its own thread and may run an update dialog. It then starts
 * TestPortClass.Scan on a background thread, and the scan button does the same. Scan reads product
 * names and ports through RegistryInfo, fetches the public IP and calls ShowSoft for each product.
 * ShowSoft probes every address of every network and redraws the page after each line through
 * ShowPage. Scan keeps the earliest-failing result and turns it into a diagnosis with a suggested
 * fix.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using NetworkHelper;
using Update = SignIn.Update;

namespace NetworkHelper
{
    public partial class Default : System.Windows.Forms.Form
    {
        public const int WS_SHOWNORMAL = 1;
        [System.Runtime.InteropServices.DllImport("User32.DLL")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [System.Runtime.InteropServices.DllImport("User32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        public Default()
        {
            InitializeComponent();

            // Turns off the exception for touching controls from another thread. ShowPage and
            // CloseMsg still marshal their own updates to the owning thread.
            Control.CheckForIllegalCrossThreadCalls = false; 
        }

        /// <summary>
        /// Holds the most recently started scan thread. Each start replaces it without stopping or
        /// waiting for an earlier scan.
        /// </summary>
        Thread t;

        private void btnSetIP_Click(object sender, EventArgs e)
        {
            IpTransferTool ipTool = new IpTransferTool();
            ipTool.ShowDialog();
        }


        private void btnOpenPort_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs one diagnosis. document and form must be set before Scan, because ShowPage writes
        /// to document and marshals through form. A second Scan on the same instance would call Add
        /// with names already in softports, which throws.
        /// </summary>
        public class TestPortClass
        {
            private Dictionary<string, int> softports = new Dictionary<string, int>();
            public HtmlDocument document;
            public Control form;

            public void Scan()
            {
                //检查局域网端口是否开放
                DataTable sw = RegistryInfo.GetSoftInfo("QuadaNex;SWTraining");

                foreach (DataRow row in sw.Rows)
                {
                    // Port comes from RegistryInfo, which stores 0 when app.config is missing or
                    // unreadable, so such a product is probed on port 0.
                    softports.Add((string)row["Name"], Convert.ToInt32(row["Port"]));
                }

                // Checked after the loop, so an empty table simply leaves softports empty before
                // the early return.
                if (sw.Rows.Count == 0)
                {
                    MessageBox.Show("软件检测到当前计算机没有安装远帆软件！");
                    return;
                }

                List<Network> networks = Networks.GetNetworks();

                // The whole response body is taken as the IP text. GetIP returns null on any
                // failure or on a non-200 status.
                string myip = GetIP("http://service.quametia.example:3366/webapi/myip.aspx", "utf-8");//获得公网IP               

                if (string.IsNullOrEmpty(myip))
                {
                    // This exact text is the marker that TestPort checks to skip internet probes,
                    // and that the diagnosis below checks.
                    myip = "未知";
                }

                StringBuilder sb = new StringBuilder();

                sb.AppendLine("<span style='font-size:10pt'>");

                sb.AppendLine("<b>您的当前互联网IP为：" + WebUtility.HtmlEncode(myip) + "</b><br />");

                sb.AppendLine("<br />");

                // The first render shows the public IP before the slower probes start.
                ShowPage(sb.ToString());

                string[] softstate = null;
                foreach (string item in softports.Keys) 
                {
                    string[] state = ShowSoft(networks, sb, item, myip);
                    //保留最先出错的软件：本机、局域网、互联网依次（"0"在"1"前）
                    if (softstate == null || string.CompareOrdinal(state[0] + state[1] + state[2], softstate[0] + softstate[1] + softstate[2]) < 0)
                    {
                        softstate = state;
                    }
                    sb.AppendLine("<br />");
                }
                sb.AppendLine("<br />");

                // softstate is set here because at least one row exists. If no network has an
                // address, ShowSoft leaves its slots null and their concatenation is "". That
                // sorts first, so the scan reports plain completion and none of the diagnoses
                // below.
                if (softstate[0] == "1" && softstate[1] == "1" && softstate[2] == "1")
                {
                    sb.AppendLine("扫描完成，没发现任何故障。");
                }
                else
                {
                    sb.AppendLine("扫描完成。");
                }

                sb.AppendLine("<br />");
                sb.AppendLine("<br />");

                if (softstate[0] == "0") //本机访问不能
                {
                    sb.AppendLine("<b>发现异常：</b>");

                    sb.AppendLine("<br />");

                    sb.AppendLine("本地不能访问，很可能服务器上的web服务停止了，开始菜单-程序-远帆培训学校管理软件v2.x-Web服务器，点击运行。");

                    sb.AppendLine("<br />");
                }
                else if (softstate[1] == "0")//局域网
                {
                    //检查网关
                    sb.AppendLine("<b>异常诊断：</b>");

                    sb.AppendLine("<br />");

                    string gateway = softstate[3];

                    gateway = gateway.Substring(0,gateway.LastIndexOf(".")) + ".8";

                    sb.AppendLine("局域网不能访问，请在软件右侧点击“设置局域网IP”，然后选择一个连接名称，点击“设置静态IP”，将第一行黄色背景的IP地址设置为：" + gateway + "，确定即可。");

                    sb.AppendLine("更多信息请参考<a href='http://www.quametia.example/help/swt2/11.html' target='_blank'>技术文档</a>。");

                    sb.AppendLine("<br />");
                }
                else if (softstate[2] == "0")//互联网
                {
                    sb.AppendLine("<b>异常诊断：</b>");

                    sb.AppendLine("<br />");

                    if (myip == "未知")
                    {
                        sb.AppendLine("暂时无法获得公网IP，请稍候再试！");
                    }
                    else
                    {
                        string gateway = softstate[3];

                        gateway = gateway.Substring(0, gateway.LastIndexOf(".")) + ".1";

                        // softstate[4] is the product's port and softstate[3] is its LAN address,
                        // which become the port-mapping values to enter in the router.
                        sb.Append("外网无法访问，问题可能出在路由器设置上，请点击<a href='http://" + gateway + "' target='_blank'>http://" + gateway + "</a>登录路由器(默认帐号、密码通常都是admin)，" +
                            "然后在路由器的栏目中寻找“虚拟服务器”字样的栏目，接着增加端口映射即可（服务端口输入" + softstate[4] + "，IP：" + softstate[3] + "，协议ALL/TCP，启用）。更多信息请参考<a href='http://www.quametia.example/help/swt2/12.html' target='_blank'>技术文档</a>。");
                    }

                    sb.AppendLine("<br />");
                }

                sb.AppendLine("</span>");

                // The final render adds the summary and diagnosis to everything already shown.
                ShowPage(sb.ToString());

            }

            /// <summary>
            /// Returns five slots: local, LAN and internet flags ("1" or "0"), then a LAN address
            /// and the port. Each flag stays "0" once any address fails, and every probe result is
            /// appended to sb and shown at once.
            /// </summary>
            public string[] ShowSoft(List<Network> networks, StringBuilder sb, string softname, string ip)
            {
                string[] res = new string[5];
                int port = softports[softname];
                foreach (Network nw in networks)
                {
                    foreach (string IP in nw.Ip)
                    {
                        string swname = softname.Replace("SWTraining", "远帆");

                        // The local probe does not depend on the address, yet it repeats for every
                        // address of every network.
                        bool isconnected = TestPort("127.0.0.1", port);

                        //保留先发现的故障
                        res[0] = isconnected && res[0] != "0" ? "1" : "0";
                        sb.AppendLine(string.Format("{0}本机访问地址：<a href=\"http://{1}{2}\" target=\"_blank\">http://{1}{2}</a> {3}<br />", swname, "127.0.0.1", port == 80 ? "" : ":" + port, GetState(isconnected)));
                        ShowPage(sb.ToString());

                        // A network with DHCP enabled is counted as a LAN failure without probing,
                        // which leads Scan to suggest a static IP.
                        if (nw.DHCPEnabled)
                        {
                            isconnected = false;
                        }
                        else
                        {
                            isconnected = TestPort(IP, port);
                        }

                        // res[3] updates only while no LAN failure has been seen. It ends up as
                        // the first failing address, or as the last address if none failed.
                        if (res[1] != "0")
                        {
                            res[3] = IP;
                        }
                        res[1] = isconnected && res[1] != "0" ? "1" : "0";
                        res[4] = port.ToString();
                        sb.AppendLine(string.Format("{0}局域网访问地址：<a href=\"http://{1}{2}\" target=\"_blank\">http://{1}{2}</a> {3}<br />", swname, IP, port == 80 ? "" : ":" + port, GetState(isconnected)));
                        ShowPage(sb.ToString());

                        //创建例外
                        try
                        {
                            // Adds a firewall exception for this port before the internet probe.
                            // Any error is ignored so the scan goes on.
                            OpenPort.GloballyOpenPort("远帆WEB服务" + port + "端口", port, NetFwTypeLib.NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, NetFwTypeLib.NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY);
                        }
                        catch { }

                        // ip is the public address, and the marker for an unknown IP makes
                        // TestPort return false without connecting.
                        isconnected = TestPort(ip, port);

                        res[2] = isconnected && res[2] != "0" ? "1" : "0";

                        string wanipmsg = string.Format("{0}广域网访问地址：<a href=\"http://{1}{2}\" target=\"_blank\">http://{1}{2}</a> ", swname, WebUtility.HtmlEncode(ip), port == 80 ? "" : ":" + port);
                        sb.AppendLine(string.Format("{0}{1}<br />", wanipmsg, GetState(isconnected)));

                        ShowPage(sb.ToString());
                    }

                }

                return res;
            }

            /// <summary>
            /// Returns the whole file as bytes, or an empty array if opening or reading fails. The
            /// stream is closed in every case.
            /// </summary>
            private Byte[] ReadFile(string fileName)
            {
                FileStream fs = null;
                Byte[] bytesInStream = new Byte[0];

                try
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                    BinaryReader br = new BinaryReader(fs);

                    //将指针重定位到文件首
                    br.BaseStream.Seek(0, SeekOrigin.Begin);

                    //定义字节流
                    bytesInStream = br.ReadBytes((int)br.BaseStream.Length);
                    return bytesInStream;
                }
                catch
                {
                    return bytesInStream;
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }

            //页面只在窗口的线程上改写
            private void ShowPage(string html)
            {
                // Invoke blocks, so the scan thread waits until the page has been rewritten on the
                // form's thread.
                if (form.InvokeRequired)
                {
                    form.Invoke(new Action<string>(ShowPage), html);
                    return;
                }
                // Replaces the whole body each time, which is why callers pass the full
                // accumulated text.
                document.Body.InnerHtml = html;
            }

            public string GetState(bool state)
            {
                return state ? "<span style='color:green'>正常</span>" : "<span style='color:red'>异常</span>";
            }

            /// <summary>
            /// Fetches a URL with a 10 s timeout and returns the body decoded in the named
            /// encoding. It returns null for an empty URL, a non-200 status or any exception.
            /// </summary>
            public string GetIP(string url, string encoding)
            {
                try
                {
                    if (!String.IsNullOrEmpty(url))
                    {
                        HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);

                        CookieContainer cookieContainer = new CookieContainer();
                        request.CookieContainer = cookieContainer;

                        request.UserAgent = "quametia";
                        request.Timeout = 10000;
                        // GetResponse throws WebException for error statuses, and the catch below
                        // turns that into null.
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())//读取内容
                        {
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                // An unknown encoding name makes GetEncoding throw, which also
                                // ends in null.
                                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding(encoding));
                                string htmlContent = sr.ReadToEnd();
                                sr.Close();
                                response.Close();

                                return htmlContent;
                            }

                            return null;
                        }
                    }

                    return null;
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Same request as GetIP but with a 3 s timeout. It only reports whether the status was
            /// 200, and any exception gives false.
            /// </summary>
            public bool TestWebState(string url, string encoding)
            {
                try
                {
                    if (!String.IsNullOrEmpty(url))
                    {
                        HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);

                        CookieContainer cookieContainer = new CookieContainer();
                        request.CookieContainer = cookieContainer;

                        request.UserAgent = "quametia";
                        request.Timeout = 3000;
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())//读取内容
                        {
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                return true;
                            }

                            return false;
                        }
                    }

                    return false;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Tries a TCP connection first, with a 3 s timeout, then falls back to an HTTP check
            /// of a known page on the same port.
            /// </summary>
            private bool TestPort(string ip, int port)
            {
                if (ip == "未知")
                    return false;

                bool isconnected = false;
                try
                {
                    TcpClient tc = new TcpClientWithTimeout(ip, port, 3000).Connect();
                    tc.Close();
                    isconnected = true;
                }
                catch
                {
                }

                if (!isconnected)
                {
                    //检查文件
                    string url = string.Format("http://{0}{1}/tools/ping.htm", ip, port == 80 ? "" : ":" + port);
                    isconnected = TestWebState(url, "utf-8");
                }

                return isconnected;
            }
        }


        private void btnMyIP_Click(object sender, EventArgs e)
        {
            // Clears the previous results before the new scan starts filling the page.
            webBrowser1.Document.Body.InnerHtml = "请稍候...";

            TestPortClass test = new TestPortClass();
            test.document = webBrowser1.Document;
            test.form = this;
            // A background thread, so an unfinished scan does not keep the process alive when the
            // form closes.
            t = new Thread(new ThreadStart(test.Scan));
            t.IsBackground = true;
            t.Start();
        }

        private void Default_Load(object sender, EventArgs e)
        {
            // The waiting window runs on its own thread so it can stay responsive while the checks
            // below run here.
            ShowMsg();

            try
            {
                // Removes a leftover ~NetHelper.exe from the startup folder. Failures such as a
                // locked file are ignored.
                if (File.Exists(Application.StartupPath + @"\~NetHelper.exe"))
                {
                    File.Delete(Application.StartupPath + @"\~NetHelper.exe");
                }
            }
            catch { }

            int flag = VerifySoft.Verify();

            // When Verify returns 1, the update dialog is shown. Cancel closes this form and skips
            // the scan entirely.
            if (flag == 1)
            {
                CloseMsg();

                Update updaterform = new Update();
                updaterform.Exit = true;
                updaterform.StartPosition = FormStartPosition.CenterScreen;
                updaterform.WindowState = FormWindowState.Normal;
                updaterform.Activate();
                if (updaterform.ShowDialog() == DialogResult.Cancel)
                {
                    this.Close();
                    return;
                }
            }

            // When flag is 1 this is the second call, after the one before the update dialog.
            CloseMsg();

            // Write is used here while the button handler sets InnerHtml. Scan later replaces the
            // body through ShowPage.
            webBrowser1.Document.Write("请稍候...");

            TestPortClass test = new TestPortClass();
            test.document = webBrowser1.Document;
            test.form = this;
            t = new Thread(new ThreadStart(test.Scan));//实例化线程函数
            t.IsBackground = true;
            t.Start();
        }

        private void ShowMsg()
        {
            // m is started as a foreground thread, so it keeps the process alive until the waiting
            // window closes.
            m = new Thread(new ThreadStart(_ShowMsg));
            m.Start();
        }

        private void _ShowMsg()
        {
            msg.WindowState = FormWindowState.Normal;
            msg.Shown += new EventHandler(msg_Shown);
            // ShowDialog blocks this extra thread until the window closes. Activate then runs on
            // the same thread, which the disabled cross-thread check allows.
            msg.ShowDialog();

            this.Activate();
        }

        private void msg_Shown(object sender, EventArgs e)
        {
            // Restores the window and brings it to the front once it has been shown.
            ShowWindowAsync(msg.Handle, WS_SHOWNORMAL);//显示
            SetForegroundWindow(msg.Handle);//当到最前端
        }

        private void CloseMsg()
        {
            if (msg != null)
            {
                msg.IsClose = true;
                //在提示窗口自己的线程上关闭
                if (msg.IsHandleCreated)
                {
                    // Invoke waits until Close has run on the waiting window's thread.
                    msg.Invoke(new MethodInvoker(msg.Close));
                }
                else
                {
                    msg.Close();
                }
            }
        }

        //测试端口是否开放
        private bool TestPort(string ip, int port)
        {
            bool isconnected = false;

            try
            {
                // Unlike TestPortClass.TestPort, it uses a 2 s timeout and has no HTTP fallback.
                TcpClient tc = new TcpClientWithTimeout(ip, port, 2000).Connect();
                tc.Close();
                isconnected = true;
            }
            catch
            {
            }

            return isconnected;
        }

        /// <summary>
        /// Runs netstat -an through a hidden cmd.exe and collects the raw output and the
        /// local-address column. Both are kept only in locals.
        /// </summary>
        private void TestPortLocal()
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();

            // Commands go to cmd's input. exit ends the shell, so the output stream can reach its
            // end.
            p.StandardInput.WriteLine(" netstat -an ");
            p.StandardInput.WriteLine("exit");
            StreamReader sr = p.StandardOutput;

            string proList = "";
            string localAddresses = "";

            string readline = sr.ReadLine();

            int i = 0;
            while (sr.EndOfStream != true)
            {
                proList = proList + readline + "\r\n";

                i++;
                // Each pass handles the line read before it. The first eight lines are only
                // appended to proList and never split.
                if (i < 9)
                {
                    readline = sr.ReadLine();
                    continue;
                }

                //检查是否有空行
                if (readline.Trim().Length > 0)
                {
                    readline = readline.Trim();
                    //用正则表达式将字符串中连续空格用作一个符号分割
                    Regex reg = new Regex(@"\s+");
                    //分割一条记录到数组
                    string[] arrayStr = reg.Split(readline);

                    // The second whitespace-separated column of a netstat -an row is the local
                    // address, and each entry ends with "|" and a line break.
                    localAddresses = localAddresses + arrayStr[1] + "|\r\n";


                }

                //读取下一行
                readline = sr.ReadLine();
            }

            // Waits for exit only after the output has been read, so cmd is not left blocked on a
            // full output buffer.
            p.WaitForExit();
            p.Close();
            sr.Close();
        }

    }
}

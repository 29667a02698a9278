extern alias SignIn;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SignIn::SignIn;
using Xunit;
using static QuameTia.Tests.Helpers;

namespace QuameTia.Tests
{
    /// <summary>
    /// SignIn: the -r start, the load of the Config row, and the Update window.
    /// </summary>
    public class SignInTests
    {
        [Fact]
        public void StartWithMinusRRunsTheDefaultWindowWithAutoRun()
        {
            // Under Mono the window's load reaches OleDb (db.Config.GetConfig), whose finalizer ends the
            // process: when Mono's Form.OnLoad announces the form (Application.FormAdded), the test takes
            // the load handler off and closes the window, so Program.Main runs to its end.
            Form shown = null;
            EventHandler added = (sender, e) =>
            {
                Form form = (Form)sender;
                shown = form;
                form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, form.GetType().GetMethod("Default_Load", Any));
                // BeginInvoke closes the window once the message loop runs, not in the middle of
                // OnLoad.
                form.BeginInvoke(new MethodInvoker(form.Close));
            };
            // FormAdded is not public, so its add and remove methods are called by reflection.
            EventInfo formAdded = typeof(Application).GetEvent("FormAdded", Any);
            formAdded.GetAddMethod(true).Invoke(null, new object[] { added });
            // Reset first, so a true value afterwards can only come from -r.
            Config.AutoRun = false;
            try
            {
                // Main runs its own message loop and returns once the window has closed.
                typeof(Config).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-r" } });
            }
            finally
            {
                // Always removed; otherwise forms opened by later tests would be closed as well.
                formAdded.GetRemoveMethod(true).Invoke(null, new object[] { added });
            }

            Assert.IsType<Default>(shown);
            Assert.True(Config.AutoRun);
        }

        /// <summary>The result of db.Config.GetConfig: the Config row as App_Data\db.sql makes it.</summary>
        private static DataTable ConfigRow()
        {
            DataTable dt = new DataTable("Config");
            foreach (string column in new[] { "ConfigID", "RePwd", "AutoLogin", "BaudRate", "ShowPhoto" })
            {
                // The flags are ints in the row and become bools in Config: AutoLogin 1 gives
                // true, ShowPhoto 0 gives false.
                dt.Columns.Add(column, typeof(int));
            }
            foreach (string column in new[] { "ServiceUrl", "UserName", "Password", "PortName" })
            {
                dt.Columns.Add(column, typeof(string));
            }
            DataRow dr = dt.NewRow();
            dr["ConfigID"] = 1;
            dr["ServiceUrl"] = "http://service.quametia.example:3366/webapi/SignIn.asmx";
            dr["UserName"] = "张三";
            dr["Password"] = "pw";
            dr["RePwd"] = 1;
            dr["AutoLogin"] = 1;
            dr["PortName"] = "COM3";
            dr["BaudRate"] = 19200;
            dr["ShowPhoto"] = 0;
            dt.Rows.Add(dr);
            return dt;
        }

        [Fact]
        public void LoadFillsConfigFromTheConfigRowAndShowsIt()
        {
            // Jet cannot be had here, so the row db.Config.GetConfig(1) returns is given to what the load does with it.
            Config.ShowPhoto = true;
            using (Default form = new Default())
            {
                Call(form, "ShowConfig", ConfigRow());

                Assert.Equal("http://service.quametia.example:3366/webapi/SignIn.asmx", Config.ServiceUrl);
                Assert.Equal("张三", Config.UserName);
                Assert.Equal("pw", Config.Password);
                Assert.True(Config.AutoLogin);
                Assert.Equal("COM3", Config.PortName);
                Assert.Equal(19200, Config.BaudRate);
                Assert.False(Config.ShowPhoto);
                Assert.Equal("张三", Get<TextBox>(form, "txtUserName").Text);
                Assert.Equal("19200", Get<TextBox>(form, "txtBaudRate").Text);
                Assert.True(Get<CheckBox>(form, "chkRePwd").Checked);
                Assert.True(Get<CheckBox>(form, "chkAutoLogin").Checked);
                Assert.False(Get<CheckBox>(form, "chkShowPhoto").Checked);
            }
        }

        [Fact]
        public void WithoutASettingsRowTheWindowShowsConfigAsItIs()
        {
            // Default_Load shows Config as it is when db.mdb cannot be read.
            Config.PortName = "COM1";
            Config.BaudRate = 9600;
            using (Default form = new Default())
            {
                // Wrapped in an array, so the single argument is null rather than the argument
                // list itself.
                Call(form, "ShowConfig", new object[] { null });

                Assert.Equal("COM1", Get<TextBox>(form, "txtPortName").Text);
                Assert.Equal("9600", Get<TextBox>(form, "txtBaudRate").Text);
            }
        }

        /// <summary>A copy of the stand-in site's SignIn2.0/list.aspx serving the given files.</summary>
        private static string Site(params string[] pathAndText)
        {
            string site = Path.Combine(Path.GetTempPath(), "signin-site-" + Guid.NewGuid().ToString("N"));
            string sign = Path.Combine(site, "SignIn2.0");
            Directory.CreateDirectory(Path.Combine(sign, "files"));
            File.Copy(Stubs("UpdateServer", "SignIn2.0", "list.aspx"), Path.Combine(sign, "list.aspx"));
            // Arguments come in pairs, a path then its text, so the count must be even.
            for (int i = 0; i < pathAndText.Length; i += 2)
            {
                string file = Path.Combine(sign, "files", pathAndText[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, pathAndText[i + 1]);
            }
            return site;
        }

        private static Update OpenUpdate(string serviceUrl)
        {
            Update form = new Update();
            // Set before Show, so the list is fetched from this server.
            typeof(Update).GetField("serviceUrl", Any).SetValue(form, serviceUrl);
            form.Show();
            ListBox list = Get<ListBox>(form, "lbxFileList");
            // Only waits for a result; each test checks the list itself.
            WaitFor(() => list.Items.Cast<string>().Any(item => item != "正在连接服务器……"), 30);
            return form;
        }

        [Fact]
        public void UpdateListsTheChangedFilesDownloadsThemAndPutsThemInPlace()
        {
            string dir = "SignInUpd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string local = Path.Combine(Application.StartupPath, dir);
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "changed.txt"), "old");
            File.WriteAllText(Path.Combine(local, "same.txt"), "same");
            // changed.txt.up on the server becomes changed.txt locally. same.txt matches and is
            // not listed; empty.txt shows a zero-length file is still fetched.
            string site = Site(dir + "/changed.txt.up", "new", dir + "/added.txt", "added", dir + "/same.txt", "same", dir + "/empty.txt", "");
            // A longer file of the same name left in update\ by an earlier run.
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "update", dir));
            File.WriteAllText(Path.Combine(Application.StartupPath, "update", dir, "changed.txt"), "left over");
            int port = WebHostTests.FreePort();
            var server = new Microsoft.VisualStudio.WebHost.Server(port, "/", site);
            server.Start();
            try
            {
                using (Update form = OpenUpdate("http://127.0.0.1:" + port))
                {
                    string[] items = Get<ListBox>(form, "lbxFileList").Items.Cast<string>().ToArray();
                    Assert.Equal("需要更新的文件：", items[0]);
                    // Sorted because the server's order is not asserted. same.txt is absent
                    // because it already matches.
                    Assert.Equal(new[] { dir + "\\added.txt", dir + "\\changed.txt", dir + "\\empty.txt" }, items.Skip(1).OrderBy(s => s).ToArray());
                    Assert.True(form.btnStartUpdate.Enabled);

                    // Start ends in the message 升级成功！ and then Application.Restart: the test stops it at the message.
                    Thread start = new Thread(() => Call(form, "Start"));
                    start.Start();
                    // MessageBoxForm is the window Mono uses for a message box; here it shows
                    // 升级成功！.
                    bool told = WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm"), 30);
                    start.Abort();
                    // The wait is bounded to 10 s, so a thread that does not end cannot hold the
                    // test.
                    start.Join(10000);

                    Assert.True(told);
                    Assert.Equal("new", File.ReadAllText(Path.Combine(local, "changed.txt")));
                    Assert.Equal("added", File.ReadAllText(Path.Combine(local, "added.txt")));
                    Assert.Equal("", File.ReadAllText(Path.Combine(local, "empty.txt")));
                    // The longer leftover is gone, and changed.txt reads exactly "new" with none
                    // of the leftover's tail.
                    Assert.False(File.Exists(Path.Combine(Application.StartupPath, "update", dir, "changed.txt")));
                    // Three files updated: added, changed and empty.
                    Assert.Equal(3, Get<ProgressBar>(form, "totalBar").Value);
                }
            }
            finally
            {
                server.Stop();
                Directory.Delete(local, true);
                Directory.Delete(Path.Combine(Application.StartupPath, "update", dir), true);
                // update\ is removed only when no other test's folder remains in it.
                if (Directory.GetFileSystemEntries(Path.Combine(Application.StartupPath, "update")).Length == 0)
                {
                    Directory.Delete(Path.Combine(Application.StartupPath, "update"));
                }
            }
        }

        [Fact]
        public void WithNothingNewerUpdateSaysTheVersionIsNewest()
        {
            string dir = "SignInUpd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string local = Path.Combine(Application.StartupPath, dir);
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "same.txt"), "same");
            string site = Site(dir + "/same.txt", "same");
            int port = WebHostTests.FreePort();
            var server = new Microsoft.VisualStudio.WebHost.Server(port, "/", site);
            server.Start();
            try
            {
                using (Update form = OpenUpdate("http://127.0.0.1:" + port))
                {
                    Assert.Equal(new object[] { "您的版本已最新！" }, Get<ListBox>(form, "lbxFileList").Items.Cast<object>().ToArray());
                    Assert.False(form.btnStartUpdate.Enabled);
                }
            }
            finally
            {
                server.Stop();
                Directory.Delete(local, true);
            }
        }

        [Fact]
        public void WithTheServerDownUpdateShowsTheErrorInItsList()
        {
            // Nothing listens on the free port, so the connection fails.
            using (Update form = OpenUpdate("http://127.0.0.1:" + WebHostTests.FreePort()))
            {
                Assert.StartsWith("出错：", Get<ListBox>(form, "lbxFileList").Items.Cast<string>().Last());
                Assert.False(form.btnStartUpdate.Enabled);
            }
        }
    }
}

extern alias RunUpdate;

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.VisualStudio.WebHost;
using Microsoft.Win32;
using RunUpdate::UpdateQuadaNex;
using Xunit;
using static QuameTia.Tests.Helpers;
using UpdateForm = RunUpdate::CyvaTor.UpdateForm;

namespace QuameTia.Tests
{
    /// <summary>
    /// RunUpdate.exe in an application folder made in the test's own folder (Application.StartupPath),
    /// against the update server stand-in stubs/UpdateServer served on port 3366.
    /// </summary>
    public class CyvaTorTests : IDisposable
    {
        private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        private const string RunValue = "QuadaNex3.1Update";
        private const string UserKey = @"Software\QuadaNex3.1";
        /// <summary>
        /// The tests run in the test host's own folder. The constructor and Dispose create and
        /// remove bin, Update, Scripts, web.config and services.ini there.
        /// </summary>
        private static readonly string App = Application.StartupPath;
        /// <summary>
        /// Static, so one site on port 3366 serves every test that calls Site(true) until Dispose
        /// stops it.
        /// </summary>
        private static Server server;
        private readonly List<Form> forms = new List<Form>();

        public CyvaTorTests()
        {
            // Cleaning first means leftovers from a run that stopped mid-test cannot change what
            // the form finds.
            Clean();
            Directory.CreateDirectory(Path.Combine(App, "bin"));
            MakeDll(Path.Combine(App, "bin", "QuadaNex.dll"), "3.1.0.5");
            File.WriteAllText(Path.Combine(App, "web.config"), "<configuration><appSettings><add key=\"SoftName\" value=\"QuadaNex\" />"
                + "<add key=\"VersionType\" value=\"2\" /><add key=\"SN\" value=\"\" /><add key=\"Session\" value=\"\" /><add key=\"RegType\" value=\"0\" />"
                + "<add key=\"LastVersionDate\" value=\"\" /></appSettings></configuration>");
            // No server in these tests listens on 3367. Only Host2, on the stub site's port 3366,
            // can answer.
            File.WriteAllText(Path.Combine(App, "services.ini"), "[Services]\r\nHost1=service.quametia.example:3367/webapi\r\nHost2=update.quametia.example:3366/webapi\r\n");
            // Each test starts with no stored UpdateMinute and no Run value.
            Registry.CurrentUser.DeleteSubKeyTree(UserKey, false);
            using (RegistryKey run = Registry.LocalMachine.CreateSubKey(RunKey)) run.DeleteValue(RunValue, false);
        }

        public void Dispose()
        {
            foreach (Form form in forms) form.Dispose();
            Site(false);
            Registry.CurrentUser.DeleteSubKeyTree(UserKey, false);
            Clean();
        }

        /// <summary>The application folder is the test host's own: leave nothing of it behind.</summary>
        private static void Clean()
        {
            foreach (string dir in new[] { "bin", "Update", "Scripts" })
            {
                if (Directory.Exists(Path.Combine(App, dir))) Directory.Delete(Path.Combine(App, dir), true);
            }
            File.Delete(Path.Combine(App, "web.config"));
            File.Delete(Path.Combine(App, "services.ini"));
        }

        private static void MakeDll(string path, string version)
        {
            CompilerParameters options = new CompilerParameters { OutputAssembly = path };
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "[assembly: System.Reflection.AssemblyFileVersion(\"" + version + "\")] public class QuadaNexInfo { }");
            Assert.Empty(built.Errors);
        }

        private static void Site(bool up)
        {
            if (up && server == null)
            {
                server = new Server(3366, "/", Helpers.Stubs("UpdateServer"));
                server.Start();
            }
            else if (!up && server != null)
            {
                server.Stop();
                server = null;
            }
        }

        private Default Start()
        {
            Default form = new Default();
            forms.Add(form);
            form.Show();
            // DoEvents lets Load and any pending messages run before the test looks at the form.
            Application.DoEvents();
            return form;
        }

        private UpdateForm OpenUpdateWindow(Default main)
        {
            Call(main, "btnExplore_Click", null, EventArgs.Empty);
            Application.DoEvents();
            UpdateForm update = (UpdateForm)Array.Find(main.OwnedForms, f => f.Name == "UpdateForm");
            forms.Add(update);
            return update;
        }

        [Fact]
        public void StartReadsTheFolderAndRestoresTheAssemblyFromTheUpdateCopy()
        {
            Directory.CreateDirectory(Path.Combine(App, "Update"));
            // With only the Update copy present, starting must put QuadaNex.dll back into bin.
            File.Move(Path.Combine(App, "bin", "QuadaNex.dll"), Path.Combine(App, "Update", "~QuadaNex.dll"));
            using (RegistryKey user = Registry.CurrentUser.CreateSubKey(UserKey)) user.SetValue("UpdateMinute", 30);

            Default form = Start();

            Assert.Equal("QuadaNex 更新程序", form.Text);
            Assert.True(File.Exists(Path.Combine(App, "bin", "QuadaNex.dll")));
            Assert.Equal("当前版本：3.105", Get<Label>(form, "label1").Text);
            Assert.Equal("30", Get<TextBox>(form, "tbxMin").Text);
            // With 30 stored minutes, the first interval is still 300000 ms, which is five
            // minutes.
            Assert.Equal(300000, form.timer1.Interval);
            Assert.False(Get<CheckBox>(form, "cbxAutoStart").Checked);
        }

        [Fact]
        public void TheCheckIntervalIsClampedStoredAndTimed()
        {
            Default form = Start();
            TextBox minutes = Get<TextBox>(form, "tbxMin");

            // Below the range the value is raised to 1: 1 × 60000 = 60000 ms.
            minutes.Text = "0";
            Assert.Equal("1", minutes.Text);
            Assert.Equal(60000, form.timer1.Interval);
            using (RegistryKey user = Registry.CurrentUser.OpenSubKey(UserKey)) Assert.Equal(1, user.GetValue("UpdateMinute"));

            // Full-width digits count as well: 12001 is above the range and is cut to 12000.
            minutes.Text = "１２００１分钟";
            Assert.Equal("12000", minutes.Text);
            using (RegistryKey user = Registry.CurrentUser.OpenSubKey(UserKey)) Assert.Equal(12000, user.GetValue("UpdateMinute"));

            // A number among other text counts as that number.
            minutes.Text = "5分钟";
            Assert.Equal(300000, form.timer1.Interval);
            using (RegistryKey user = Registry.CurrentUser.OpenSubKey(UserKey)) Assert.Equal(5, user.GetValue("UpdateMinute"));

            // An emptied box holds no number: back to 1.
            minutes.Text = "";
            Assert.Equal("1", minutes.Text);
            Assert.Equal(60000, form.timer1.Interval);
            using (RegistryKey user = Registry.CurrentUser.OpenSubKey(UserKey)) Assert.Equal(1, user.GetValue("UpdateMinute"));
        }

        [Fact]
        public void TheAutoStartBoxWritesAndDeletesTheRunValue()
        {
            CheckBox box = Get<CheckBox>(Start(), "cbxAutoStart");

            box.Checked = true;
            using (RegistryKey run = Registry.LocalMachine.OpenSubKey(RunKey)) Assert.Equal(App + @"\RunUpdate.exe -h", run.GetValue(RunValue));
            box.Checked = false;
            using (RegistryKey run = Registry.LocalMachine.OpenSubKey(RunKey)) Assert.Null(run.GetValue(RunValue));
        }

        [Fact]
        public void TheTimerAsksTheFastestAnsweringHostForTheNewVersion()
        {
            Site(true);
            Default form = Start();

            // After a tick, the interval becomes 120 minutes: 120 × 60000 = 7200000 ms.
            Call(form, "timer1_Tick", null, EventArgs.Empty);

            Assert.Equal("最新版本：3.107", Get<Label>(form, "label2").Text);
            Assert.Equal(120 * 60000, form.timer1.Interval);
            SelectServer select = new SelectServer(RunUpdate::CyvaTor.UpdateSettings.DefaultUrl, Path.Combine(App, "services.ini"));
            Assert.True(select.Found);
            Assert.DoesNotContain(":3367", select.FastHostUrl);
        }

        [Fact]
        public void TheUpdateWindowListsTheNewerPacksOfAnUnregisteredCopy()
        {
            Site(true);
            Default main = Start();

            UpdateForm update = OpenUpdateWindow(main);

            Assert.True(main.UpdateWindow);
            Assert.EndsWith("(未注册用户)", update.Text);
            DataGridView grid = Get<DataGridView>(update, "dataGridView1");
            // Two packs are newer than 3.105, and 3.106 comes first.
            Assert.Equal(2, grid.Rows.Count);
            Assert.Equal("3.106", grid.Rows[0].Cells["Version"].Value.ToString());
            Assert.Equal("最新版本：3.107", Get<Label>(update, "labNewVersion").Text);
            Assert.Equal("最新版本：3.107", Get<Label>(main, "label2").Text);
        }

        [Fact]
        public void DownloadUnpacksTheSwzAndRarPacksAndWritesWebConfig()
        {
            Site(true);
            Default main = Start();
            UpdateForm update = OpenUpdateWindow(main);
            // A larger earlier file of the same name in Update/ is replaced, not overwritten in part.
            Directory.CreateDirectory(Path.Combine(App, "Update"));
            // This file is longer than the real pack. If the download only wrote over it, its tail
            // would remain, and the byte comparison below would fail.
            File.WriteAllText(Path.Combine(App, "Update", "QuadaNex_3.106.swz"), new string('x', 10000));
            // The grid's table changes only on the window's thread, where the grid reads it.
            Thread window = Thread.CurrentThread;
            List<object> elsewhere = new List<object>();
            ((DataTable)Get<DataGridView>(update, "dataGridView1").DataSource).ColumnChanged += (s, e) =>
            {
                if (Thread.CurrentThread != window) lock (elsewhere) elsewhere.Add(e.ProposedValue);
            };

            using (OpenWindows boxes = new OpenWindows())
            {
                Call(update, "btnDownload_Click", null, EventArgs.Empty);
                // Done means the second row reads 更新成功 and the download thread has ended.
                Assert.True(WaitFor(() => Get<DataGridView>(update, "dataGridView1").Rows[1].Cells["State"].Value.ToString() == "更新成功"
                    && Get<Thread>(update, "down") != null && !Get<Thread>(update, "down").IsAlive, 60));
                Assert.Equal(new[] { "提示：", "提示：" }, boxes.Captions);
            }
            Assert.Empty(elsewhere);
            Assert.Equal(File.ReadAllBytes(Helpers.Stubs("UpdateServer", "webapi", "QuadaNex_3.106.swz")), File.ReadAllBytes(Path.Combine(App, "Update", "QuadaNex_3.106.swz")));
            Assert.Equal("// QuadaNex 3.106\n", File.ReadAllText(Path.Combine(App, "Scripts", "sp3106.js")));
            Assert.Equal("// QuadaNex 3.107\n", File.ReadAllText(Path.Combine(App, "Scripts", "sp3107.js")));
            Assert.Equal("3.1.0.7", FileVersionInfo.GetVersionInfo(Path.Combine(App, "bin", "QuadaNex.dll")).FileVersion);
            // The Update copy is kept, so a later start can restore bin from it.
            Assert.True(File.Exists(Path.Combine(App, "Update", "~QuadaNex.dll")));
            string config = File.ReadAllText(Path.Combine(App, "web.config"));
            Assert.Contains("key=\"VersionType\" value=\"0\"", config);
            Assert.Contains("key=\"SN\" value=\"0000-0000-0000-0000\"", config);
            Assert.Contains("key=\"LastVersionDate\" value=\"2026-11-20 10:00:00\"", config);
            Assert.Equal("当前版本：3.107", Get<Label>(main, "label1").Text);
        }

        /// <summary>Showing the window again from the tray (设置, double click) is left out: under Mono,
        /// ShowInTaskbar's handle recreation leaves the form hidden or disposed.</summary>
        [Fact]
        public void StartedWithHTheWindowSitsInTheTrayWhoseSettingsWaitForTheUpdateWindow()
        {
            // MinWindow is static and shared by all tests. It is reset in finally, so a failing
            // Start does not leave later tests starting hidden.
            RunUpdate::CyvaTor.UpdateSettings.MinWindow = true;
            Default form;
            try
            {
                form = Start();
            }
            finally
            {
                RunUpdate::CyvaTor.UpdateSettings.MinWindow = false;
            }
            Assert.False(form.Visible);
            Assert.True(Get<NotifyIcon>(form, "notifyIcon1").Visible);

            ToolStripMenuItem settings = Get<ToolStripMenuItem>(form, "设置ToolStripMenuItem");
            // While an update window is open, opening the tray menu disables 设置.
            form.UpdateWindow = true;
            Call(form, "contextMenuStrip1_Opening", null, new CancelEventArgs());
            Assert.False(settings.Enabled);
            form.UpdateWindow = false;
            Call(form, "contextMenuStrip1_Opening", null, new CancelEventArgs());
            Assert.True(settings.Enabled);
        }

        [Fact]
        public void WithTheServerDownTheUpdateWindowCannotConnectAndNoHostIsFound()
        {
            Site(false);
            Start();

            // With nothing on 3366, the UpdateForm constructor itself throws.
            Exception error = Assert.Throws<Exception>(() => forms.Add(new UpdateForm()));
            Assert.Equal("连接官方网站失败，请检查网络连接或稍候再试。", error.Message);
            Assert.False(new SelectServer(RunUpdate::CyvaTor.UpdateSettings.DefaultUrl, Path.Combine(App, "services.ini")).Found);
        }

        [Fact]
        public void WithoutTheAssemblyOrItsUpdateCopyTheStartStops()
        {
            File.Delete(Path.Combine(App, "bin", "QuadaNex.dll"));
            // The form is never shown, and Default_Load is invoked directly, so the exception
            // reaches the test wrapped in a TargetInvocationException.
            Default form = new Default();
            forms.Add(form);

            TargetInvocationException error = Assert.Throws<TargetInvocationException>(() => Call(form, "Default_Load", form, EventArgs.Empty));
            Assert.Equal("没有找到程序集QuadaNex.dll。", error.InnerException.Message);
        }
    }
}

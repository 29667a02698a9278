extern alias Install;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Install::Install;
using Microsoft.Win32;
using Xunit;
using static QuameTia.Tests.Helpers;
using ShortcutType = Install::IxtaRex.ShortcutType;
using Shortcuts = Install::IxtaRex.Shortcut;

namespace QuameTia.Tests
{
    /// <summary>Install.exe: the earlier-version check, the drive list and the install. They write the Mono registry.</summary>
    public class InstallTests
    {
        /// <summary>
        /// SearchVersion reports an earlier version only while this key exists in CurrentUser, so
        /// tests that need none delete it first.
        /// </summary>
        private const string EarlierVersion = "Software\\EvlaLix5.0";
        /// <summary>
        /// WriteRegistryKey writes this key under LocalMachine, with UninstallString naming
        /// UnInstall.exe in the target folder.
        /// </summary>
        private const string Uninstall = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\QuameTia_IEBHO5.0";
        /// <summary>
        /// WriteRegistryKey adds the value LANTEBEX 5.0 under both keys. Cleanup deletes only that
        /// value, because the keys hold other values.
        /// </summary>
        private static readonly string[] PostPlatform = {
            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\User Agent\\Post Platform",
            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\5.0\\User Agent\\Post Platform" };

        /// <summary>The installer's window, without its FormClosed handler, which ends the whole process.</summary>
        private static Default NewForm()
        {
            Default form = new Default();
            // The delegate is built on this form and Default_FormClosed, so it equals the one
            // subscribed and -= detaches it. Built on any other target, it would detach nothing,
            // and closing the form would end the test host.
            form.FormClosed -= (FormClosedEventHandler)Delegate.CreateDelegate(typeof(FormClosedEventHandler), form, typeof(Default).GetMethod("Default_FormClosed", Any));
            return form;
        }

        private static string Hex(byte[] bytes)
        {
            // Hyphen-separated pairs: {0x4C, 0x00} gives "4C-00". A substring match can then only
            // start on a byte boundary, never half a byte in.
            return BitConverter.ToString(bytes);
        }

        [Fact]
        public void StartListsTheDrivesThatAreNotCdDrives()
        {
            // Any earlier-version key left by another test is removed before the window starts.
            Registry.CurrentUser.DeleteSubKeyTree(EarlierVersion, false);
            using (Default form = NewForm())
            {
                form.Show();
                // Messages queued by Show are handled before the combo box is read.
                Application.DoEvents();

                ComboBox drives = Get<ComboBox>(form, "cbxDrivers");
                // The name is cut after its colon: for "C:\" IndexOf gives 1, so 2 characters,
                // "C:". A name without a colon gives -1 and an empty string.
                string[] expected = DriveInfo.GetDrives().Where(d => d.DriveType != DriveType.CDRom)
                    .Select(d => d.Name.Substring(0, d.Name.IndexOf(":") + 1)).ToArray();
                Assert.True(form.Visible);
                Assert.NotEmpty(expected);
                Assert.Equal(expected, drives.Items.Cast<string>().ToArray());
                Assert.Equal(0, drives.SelectedIndex);
            }
        }

        [Fact]
        public void AnEarlierVersionIsFoundByItsKeyInCurrentUser()
        {
            using (Default form = NewForm())
            {
                try
                {
                    // Closed at once, since only the key's existence matters.
                    Registry.CurrentUser.CreateSubKey(EarlierVersion).Close();
                    Assert.Equal(true, Call(form, "SearchVersion"));
                    // Without the false argument this overload throws when the key is missing.
                    Registry.CurrentUser.DeleteSubKeyTree(EarlierVersion);
                    Assert.Equal(false, Call(form, "SearchVersion"));
                }
                finally
                {
                    Registry.CurrentUser.DeleteSubKeyTree(EarlierVersion, false);
                }
            }
        }

        [Fact]
        public void InstallCopiesOnceStopsWithoutRegAsmAndItsShortcutsAreRemovedAgain()
        {
            Registry.CurrentUser.DeleteSubKeyTree(EarlierVersion, false);
            // Cleared so that the Null check below sees only what this install writes.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\QuameTia_IEBHO5.0", false);
            // SourceFiles beside the running program: under the test host, Application.StartupPath is the host's folder.
            string source = Path.Combine(Application.StartupPath, "SourceFiles");
            string target = null;
            try
            {
                // One nested folder and two files, so InstallFiles counts 2 and InstallDirs holds
                // the Images folder.
                Directory.CreateDirectory(Path.Combine(source, "InstallTest", "Images"));
                File.WriteAllText(Path.Combine(source, "InstallTest.txt"), "控件");
                File.WriteAllText(Path.Combine(source, "InstallTest", "Images", "a.ico"), "ico");
                string[] links = { Shortcuts.GetPath(ShortcutType.ProgramsText), Shortcuts.GetPath(ShortcutType.ProgramsNetwork), Shortcuts.GetPath(ShortcutType.ProgramsUnInstall) };
                // Shortcuts from an earlier run are removed so the checks below see only what this
                // run creates.
                foreach (string link in links)
                    if (File.Exists(link)) File.Delete(link);
                List<string> texts;
                using (OpenWindows boxes = new OpenWindows())
                using (Default form = NewForm())
                {
                    form.Show();
                    Application.DoEvents();
                    // 一键安装, clicked again while the install runs on its own thread: one install only.
                    Button setup = Get<Button>(form, "btnSetup");
                    setup.PerformClick();
                    setup.PerformClick();
                    Assert.True(WaitFor(() => form.IsDisposed, 60));
                    texts = boxes.Texts;
                }
                // TargetPath ends with a backslash, so file names are appended without a
                // separator.
                target = Run.TargetPath;

                Assert.EndsWith("\\Program Files\\QuameTia\\QuameTia_IEBHO5.0\\", target);
                Assert.Equal("控件", File.ReadAllText(target + "InstallTest.txt"));
                Assert.Equal("ico", File.ReadAllText(target + "InstallTest\\Images\\a.ico"));
                Assert.Contains(target + "InstallTest\\Images", Run.InstallDirs);

                // The two files, copied once despite the two clicks.
                Assert.Equal(2, Run.InstallFiles.Count);

                // RegAsm is missing here: the first registration reports its error, and the install stops
                // unregistered, with no shortcut, no registry entry and no 安装成功。
                Assert.Single(texts);
                Assert.DoesNotContain("安装成功。", texts);
                Assert.Empty(Run.ProgramsShortcuts);
                Assert.Null(Registry.CurrentUser.OpenSubKey("Software\\QuameTia_IEBHO5.0"));

                // The steps that follow a registration where RegAsm runs.
                Shortcuts.CreateProgramsShortcut();
                InstallerTools.WriteRegistryKey();
                Assert.Equal(links, Run.ProgramsShortcuts);
                string[] targets = { "Master.exe", "NetHelper.exe", "UnInstall.exe" };
                for (int i = 0; i < links.Length; i++)
                {
                    byte[] lnk = File.ReadAllBytes(links[i]);
                    // A shell link file starts with its header size, 0x4C, as a little-endian
                    // Int32.
                    Assert.Equal(0x4C, BitConverter.ToInt32(lnk, 0));
                    // The link stores its target path in UTF-16, so those bytes are searched for
                    // in the file.
                    Assert.Contains(Hex(Encoding.Unicode.GetBytes(target + targets[i])), Hex(lnk));
                }

                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\QuameTia_IEBHO5.0"))
                    Assert.Equal(target, key.GetValue("InstallerPath"));
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Uninstall))
                    Assert.Equal(target + "UnInstall.exe", key.GetValue("UninstallString"));
                foreach (string path in PostPlatform)
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                        Assert.Contains("LANTEBEX 5.0", key.GetValueNames());

                // Uninstalling removes every shortcut made, 网络诊断 included, then the emptied folder.
                Shortcuts.DeleteProgramsShortcut();
                Assert.All(links, link => Assert.False(File.Exists(link)));
                Assert.False(Directory.Exists(Run.ProgramsPath));
            }
            finally
            {
                if (Directory.Exists(source)) Directory.Delete(source, true);
                // target stays null if the test fails before the install ends. Only the test's own
                // items are removed from the install folder.
                if (target != null && Directory.Exists(target + "InstallTest"))
                {
                    File.Delete(target + "InstallTest.txt");
                    Directory.Delete(target + "InstallTest", true);
                }
                Registry.CurrentUser.DeleteSubKeyTree("Software\\QuameTia_IEBHO5.0", false);
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall, false);
                // Only the value is removed; the Post Platform keys themselves stay.
                foreach (string path in PostPlatform)
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path, true))
                        if (key != null) key.DeleteValue("LANTEBEX 5.0", false);
            }
        }

        [Fact]
        public void SourceFilesAreListedFolderBeforeContentsRelativeToTheRoot()
        {
            string root = Path.Combine(Path.GetTempPath(), "install-src-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "a", "b"));
            File.WriteAllText(Path.Combine(root, "y.txt"), "");
            File.WriteAllText(Path.Combine(root, "a", "b", "x.txt"), "");
            try
            {
                List<string> dirs = new List<string>(), files = new List<string>();
                // The root is given with a trailing separator, and entries come back relative to
                // it: the folder b inside a comes back as a\b.
                InstallerTools.GetFileSys(root + "\\", null, dirs, files);
                // Folders keep their order, each parent before its child.
                Assert.Equal(new[] { "a", "a\\b" }, dirs);
                // File order is not asserted, so the files are sorted first; Ordinal puts
                // a\b\x.txt before y.txt.
                Assert.Equal(new[] { "a\\b\\x.txt", "y.txt" }, files.OrderBy(f => f, StringComparer.Ordinal));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void AFileThatCannotBeDeletedAsksAgainOnRetryAndGivesUpOnCancel()
        {
            // A folder where the file should be: File.Delete cannot remove it.
            string blocked = Path.Combine(Path.GetTempPath(), "install-held-" + Guid.NewGuid().ToString("N") + ".dll");
            Directory.CreateDirectory(blocked);
            try
            {
                using (Default form = NewForm())
                {
                    // The first box is answered Retry and the second Cancel.
                    using (OpenWindows boxes = new OpenWindows(null, DialogResult.Retry, DialogResult.Cancel))
                    {
                        Assert.False(form.DeleteFile(blocked));
                        // Retry asks again and Cancel gives up with false, so exactly two boxes
                        // appear.
                        Assert.Equal(2, boxes.Texts.Count);
                        Assert.All(boxes.Texts, t => Assert.Equal("无法删除文件" + Path.GetFileName(blocked) + "，请关闭所有浏览器窗口。", t));
                    }
                }
            }
            finally
            {
                Directory.Delete(blocked);
            }
        }
    }
}

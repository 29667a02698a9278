using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Threading;
using Microsoft.Win32;
using Shortcut = IxtaRex.Shortcut;

namespace Install
{
    public partial class Default : Form
    {
        public Default()
        {
            // Start runs on a worker thread and sets progressBar1 directly. Turning off the
            // cross-thread check lets those calls run without an InvalidOperationException; hiding
            // and closing the form go back to the window's thread (Finish).
            Control.CheckForIllegalCrossThreadCalls = false;
            InitializeComponent();
        }

        void Start()
        {
            // The combo box holds names like "C:". The trailing backslash matters because relative
            // file paths and the DLL name are appended to TargetPath with no separator.
            Run.TargetPath = this.cbxDrivers.Text + "\\Program Files\\QuameTia\\QuameTia_IEBHO5.0\\";
            if (!Directory.Exists(Run.TargetPath))
            {
                Directory.CreateDirectory(Run.TargetPath);
            }

            List<string> dirs = new List<string>();
            List<string> files = new List<string>();

            // A null Recursion starts at the root. Both lists come back relative to SourceFiles,
            // and each folder comes before its contents.
            InstallerTools.GetFileSys(Application.StartupPath + "\\SourceFiles\\", null, dirs, files);

            // Every folder is created before any copy, so that File.Copy into a subfolder finds
            // its target directory.
            for (int i = 0; i < dirs.Count; i++)
            {
                string dir = Run.TargetPath + dirs[i];
                Directory.CreateDirectory(dir);
                Run.InstallDirs.Add(dir);
            }

            this.progressBar1.Maximum = files.Count;
            this.progressBar1.Minimum = 0;
            this.progressBar1.Value = 0;

            for (int i = 0; i < files.Count; i++)
            {
                // The short pause and DoEvents let the progress bar repaint between copies.
                Thread.Sleep(5);
                Application.DoEvents();
                this.progressBar1.Value = i + 1;

                string fileSaveName = Run.TargetPath + files[i];

                // An existing file is deleted first, so that a file held open is caught here with
                // a retry prompt. Cancel ends the whole process at once.
                if (!DeleteFile(fileSaveName))
                    Environment.Exit(0);

                File.Copy(Application.StartupPath + "\\SourceFiles\\" + files[i], fileSaveName, true);
                Run.InstallFiles.Add(fileSaveName);
            }

            // IntPtr.Size is 8 only in a 64-bit process. In that case the component is registered
            // with both the 32-bit and the 64-bit RegAsm.
            bool registered;
            if (IntPtr.Size == 8)
            {
                registered = RegAsm(32) && RegAsm(64);
            }
            else
            {
                registered = RegAsm(32);
            }

            // A RegAsm that cannot be started leaves the component unregistered: the install stops
            // and the window closes, which ends the program.
            if (!registered)
            {
                this.Invoke(new MethodInvoker(this.Close));
                return;
            }

            Shortcut.CreateProgramsShortcut();

            InstallerTools.WriteRegistryKey();

            this.Invoke(new MethodInvoker(this.Finish));
        }

        void Finish()
        {
            this.Hide();
            MessageBox.Show("安装成功。");
            this.Close();
        }

        /// <summary>
        /// A target of 64 selects the Framework64 folder, and any other value selects Framework.
        /// The base is the parent of the system directory, so C:\Windows\System32 gives C:\Windows.
        /// Returns false when RegAsm cannot be started, after showing why.
        /// </summary>
        private bool RegAsm(int target)
        {
            try
            {
                Process pr = new Process();
                
                DirectoryInfo
                    di = new DirectoryInfo(Environment.SystemDirectory);

                string cd = di.Parent.FullName;
                pr.StartInfo.FileName = cd + string.Format("\\Microsoft.NET\\Framework{0}\\v2.0.50727\\RegAsm.exe",
                    (target == 64) ? "64" : "");

                // /codebase records the DLL's file location, so the registration points into
                // TargetPath.
                pr.StartInfo.Arguments = string.Format("/codebase \"{0}QuameTia_IEBHO.dll\"", Run.TargetPath);
                pr.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                pr.ErrorDataReceived += new DataReceivedEventHandler(pr_ErrorDataReceived);
                pr.StartInfo.UseShellExecute = false;
                pr.StartInfo.RedirectStandardInput = true;
                pr.StartInfo.RedirectStandardOutput = true;
                pr.StartInfo.RedirectStandardError = true;
                pr.StartInfo.CreateNoWindow = true;

                pr.Start();
                // Output and error are both read asynchronously so that RegAsm cannot stall on a
                // full pipe. Only error lines are acted on.
                pr.BeginOutputReadLine();
                pr.BeginErrorReadLine();

                pr.WaitForExit();

                pr.Close();
                return true;
            }
            catch (Exception oe)
            {
                MessageBox.Show(oe.Message);
                return false;
            }
        }
        /// <summary>
        /// 注册错误时，直接退出，停止安装
        /// </summary>
        private void pr_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Any non-empty error line counts as a failed registration. A null Data only marks the
            // end of the stream.
            if (!String.IsNullOrEmpty(e.Data))
            {
                MessageBox.Show("注册控件失败：" + e.Data);
                Application.Exit();
            }
        }

        /// <summary>
        /// Retries for as long as the user picks Retry, and returns false only on Cancel.
        /// File.Delete does not throw for a missing file, so a fresh install passes straight
        /// through.
        /// </summary>
        public bool DeleteFile(string fileName)
        {
            try
            {
                File.Delete(fileName);
                return true;
            }
            catch
            {
                if (MessageBox.Show("无法删除文件" + Path.GetFileName(fileName) + "，请关闭所有浏览器窗口。", "", MessageBoxButtons.RetryCancel) == DialogResult.Retry)
                {
                    return DeleteFile(fileName);
                }
                else
                {
                    return false;
                }
            }
        }

        private void Default_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Exit also ends the worker thread and any dialog it has open.
            Environment.Exit(0);
        }

        private void Default_Load(object sender, EventArgs e)
        {
            try
            {
                this.TestVersion();

                this.InitListData();
                // Index 0 needs at least one drive that is not a CD. With none, this throws, and
                // the catch reports the error and exits.
                this.cbxDrivers.SelectedIndex = 0;
            }
            catch (Exception oe)
            {
                MessageBox.Show(oe.Message, "出错：", MessageBoxButtons.OK, MessageBoxIcon.Error);
                System.Environment.Exit(0);
            }
        }
        private void TestVersion()
        {
            // The form stays hidden during the check, so nothing flashes on screen before an exit.
            this.Hide();
            
            object obj_Search_Result = this.SearchVersion();

            if (obj_Search_Result != null)
            {
                if (((bool)obj_Search_Result) == true)
                {
                    MessageBox.Show("当前计算机上已安装了早期版本(苏网打印插件5.0)，请先卸载后再继续。", "提示：", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    System.Environment.Exit(0);
                }
                else
                {
                    this.Show();
                }
            }
            else
            {
                this.Show();
            }
        }
        /// <summary>
        /// Returns a boxed bool that is true when the HKCU key exists. It never returns null.
        /// </summary>
        private object SearchVersion()
        {
            string path = string.Format("Software\\{0}{1}", "EvlaLix", "5.0");

            RegistryKey hkcu = Registry.CurrentUser;

            RegistryKey root = hkcu.OpenSubKey(path);

            object oSearch_result = false;

            if (root != null)
            {
                oSearch_result = true;
                root.Close();
                hkcu.Close();
            }

            return oSearch_result;
        }

        /// <summary>
        /// Returns the first character of InstallerPath, or a single space when the key or the
        /// value is absent.
        /// </summary>
        private object GetDriverName()
        {
            string path = string.Format("Software\\{0}{1}", "QuameTia_IEBHO5.0", "");

            RegistryKey hkcu = Registry.CurrentUser;

            RegistryKey root = hkcu.OpenSubKey(path);

            object oValues = null;
            string sValues = " ";
            if (root != null)
            {
                oValues = root.GetValue("InstallerPath", null);
                root.Close();
                hkcu.Close();
            }

            if (oValues != null)
            {
                sValues = oValues.ToString();
                sValues = sValues.Substring(0, 1);
            }

            return sValues;
        }

        private void InitListData()
        {
            DriveInfo[] driveInfos = DriveInfo.GetDrives();
            foreach (DriveInfo driveInfo in driveInfos)
            {
                // Drive names look like "C:\". Cutting after the colon gives "C:".
                string name = driveInfo.Name.Substring(0, driveInfo.Name.IndexOf(":") + 1);
                if (driveInfo.DriveType != DriveType.CDRom)
                {
                    this.cbxDrivers.Items.Add(name);
                }
            }
        }

        private void btnSetup_Click(object sender, EventArgs e)
        {
            // Start runs on its own thread so the form keeps responding during the copy. The button
            // stays disabled, so that a second click cannot start a second install alongside it.
            this.btnSetup.Enabled = false;
            Thread t = new Thread(new ThreadStart(this.Start));
            t.Start();
        }
    }
}

/*
 * Runs a tray application that checks a web service at a fixed interval for a newer version of the
 * configured program and offers to open an update window. Loading reads SoftName from web.config,
 * restores the bin assembly if it is missing, shows the current version, restores the interval
 * from the per-user registry and starts the timer. It also makes the HKLM Run entry match the
 * autostart checkbox. Each tick picks a server, probes it, compares the service's version with
 * UpdateSettings.Version and may show a balloon. While the balloon is up, FoundNew lets a tray
 * click open the update window through UpdateShow. UpdateWindow then blocks restoring the form,
 * the settings menu and timer restarts.
 */
namespace UpdateQuadaNex
{
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Windows.Forms;
    using CyvaTor;

    public class Default : Form
    {
        private Button btnExplore;
        private CheckBox cbxAutoStart;
        private CheckBox cbxRegType;
        private IContainer components = null;
        private ContextMenuStrip contextMenuStrip1;
        private FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// True from BalloonTipShown until the balloon closes or a tray click consumes it.
        /// </summary>
        private bool FoundNew = false;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        /// <summary>
        /// When true, tbxMin_TextChanged applies the interval to the timer but does not write it to
        /// the registry.
        /// </summary>
        private bool IsNoPath = false;
        /// <summary>
        /// True until the first tick completes its check without an exception; that tick then moves
        /// the timer from StartInterval to the user's minute interval.
        /// </summary>
        private bool IsStart = true;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private NotifyIcon notifyIcon1;
        public System.Threading.Mutex mutex;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TextBox tbxMin;
        private TextBox textBox1;
        private TextBox textBox2;
        private TextBox textBox3;
        private TextBox textBox4;
        private ToolStripMenuItem 退出ToolStripMenuItem;
        private ToolStripMenuItem 设置ToolStripMenuItem;
        public Timer timer1;
        private ToolStripMenuItem toolStripMenuItem1;
        /// <summary>
        /// Set by UpdateShow and cleared in the shown code only when creating the update form
        /// fails.
        /// </summary>
        public bool UpdateWindow = false;

        public Default()
        {
            // Turns off the check that throws when a control is used from a thread other than the
            // one that created it.
            Control.CheckForIllegalCrossThreadCalls = false;
            this.InitializeComponent();
            // Starting minimized also hides the taskbar button, so the app begins as a tray icon.
            if (UpdateSettings.MinWindow)
            {
                base.WindowState = FormWindowState.Minimized;
                base.ShowInTaskbar = false;
            }
        }

        private void btnExplore_Click(object sender, EventArgs e)
        {
            // Minimizing first passes through Default_SizeChanged, which hides the form to the
            // tray before the update window opens.
            base.WindowState = FormWindowState.Minimized;
            this.UpdateShow();
        }

        private void cbxAutoStart_CheckedChanged(object sender, EventArgs e)
        {
            if (this.cbxAutoStart.Checked)
            {
                // The checkbox writes or removes the machine-wide Run value directly, so
                // unchecking needs write access to that key whenever the value exists.
                this.RegRun();
            }
            else
            {
                this.DeleteRun();
            }
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Settings stay disabled while the update window is open.
            if (!this.UpdateWindow)
            {
                this.设置ToolStripMenuItem.Enabled = true;
            }
            else
            {
                this.设置ToolStripMenuItem.Enabled = false;
            }
        }

        private void RegRun()
        {
            RegistryKey localMachine = Registry.LocalMachine;
            // This Run key is under HKLM, so opening it for writing needs rights to that key, or
            // the call throws. It is opened for writing only when the value is absent and is
            // written, so a start that changes nothing needs no such rights.
            RegistryKey runKey = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", !this.GetRun());
            if (runKey == null)
            {
                // If the Run key is missing, CreateSubKey creates it and returns it open for
                // writing.
                runKey = localMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            }
            // The value is written only when it is absent, so an existing entry keeps its command.
            // The name is SoftName + GetMostlyVersion + "Update", which GetRun and DeleteRun use
            // too.
            if (runKey.GetValue(UpdateSettings.SoftName + UpdateSettings.GetMostlyVersion + "Update") == null)
            {
                // The command points at RunUpdate.exe in the application's own folder, not at this
                // executable.
                string command = Application.StartupPath + @"\RunUpdate.exe -h";
                runKey.SetValue(UpdateSettings.SoftName + UpdateSettings.GetMostlyVersion + "Update", command);
            }
            runKey.Close();
            localMachine.Close();
        }

        private void DeleteRun()
        {
            RegistryKey localMachine = Registry.LocalMachine;
            // Opened for writing only when there is a value to delete (see RegRun).
            RegistryKey runKey = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", this.GetRun());
            if (runKey == null)
            {
                runKey = localMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            }
            if (runKey.GetValue(UpdateSettings.SoftName + UpdateSettings.GetMostlyVersion + "Update") != null)
            {
                // Passing false means DeleteValue does not throw if the value has disappeared
                // since the check above.
                runKey.DeleteValue(UpdateSettings.SoftName + UpdateSettings.GetMostlyVersion + "Update", false);
            }
            runKey.Close();
            localMachine.Close();
        }

        private void Default_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void Default_Load(object sender, EventArgs e)
        {
            // Removing index 1 twice drops tabPage2 and then tabPage3, which moves up to index 1
            // after the first removal. Only tabPage1 stays.
            this.tabControl1.TabPages.RemoveAt(1);
            this.tabControl1.TabPages.RemoveAt(1);
            // The configuration file must sit beside the executable. Without it, loading stops at
            // the throw below.
            string filename = Application.StartupPath + @"\web.config";
            if (!File.Exists(filename))
            {
                throw new Exception("没有找到配置文件：" + filename);
            }
            WebConfig config = new WebConfig(filename);
            string softName = config.GetAppSettings("SoftName");
            // An empty or missing SoftName setting keeps the UpdateSettings default. Every
            // registry name in this class is built from it, so it must be set before SetVersion,
            // SearchUpdateMinute and GetRun run.
            if (!string.IsNullOrEmpty(softName))
            {
                UpdateSettings.SoftName = softName;
            }
            this.Text = string.Format("{0} 更新程序", UpdateSettings.SoftName);
            this.notifyIcon1.Text = string.Format("{0} 更新程序", UpdateSettings.SoftName);
            this.toolStripMenuItem1.Text = UpdateSettings.SoftName;
            // A missing assembly in bin is restored from the Update folder copy with the '~'
            // prefix. With neither present, loading stops with an exception.
            if (!File.Exists(Application.StartupPath + @"\bin\" + UpdateSettings.DllName))
            {
                if (File.Exists(Application.StartupPath + @"\Update\~" + UpdateSettings.DllName))
                {
                    File.Copy(Application.StartupPath + @"\Update\~" + UpdateSettings.DllName, Application.StartupPath + @"\bin\" + UpdateSettings.DllName);
                }
                else
                {
                    throw new Exception(string.Format("没有找到程序集{0}。", UpdateSettings.DllName));
                }
            }
            // Shows UpdateSettings.Version in label1. The timer compares this same value with the
            // server's version.
            this.SetVersion();
            // SearchUpdateMinute returns 120 when nothing is stored, so a first run shows the
            // designer default.
            int minutes = this.SearchUpdateMinute();
            // Setting the text fires tbxMin_TextChanged, which stores the minutes and sets the
            // timer interval. The next line must run after it, so the first check uses
            // StartInterval.
            this.tbxMin.Text = minutes.ToString();
            this.timer1.Interval = UpdateSettings.StartInterval;
            this.timer1.Start();
            // Setting Checked raises CheckedChanged only when the value differs from the designer
            // default of true. The explicit RegRun/DeleteRun below makes the registry match in
            // both cases.
            if (this.GetRun())
            {
                this.cbxAutoStart.Checked = true;
            }
            else
            {
                this.cbxAutoStart.Checked = false;
            }
            if (this.cbxAutoStart.Checked)
            {
                this.RegRun();
            }
            else
            {
                this.DeleteRun();
            }
        }

        private void Default_SizeChanged(object sender, EventArgs e)
        {
            if (base.WindowState == FormWindowState.Minimized)
            {
                // Minimizing hides the form and leaves only the tray icon.
                base.Hide();
                this.notifyIcon1.Visible = true;
            }
        }

        private void 设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!this.UpdateWindow)
            {
                base.Visible = true;
                base.WindowState = FormWindowState.Normal;
                base.ShowInTaskbar = true;
                this.notifyIcon1.Visible = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Opens the Run key read-only, so checking needs no write rights unless the key is missing
        /// and CreateSubKey runs. RegRun and DeleteRun use the result to decide whether to open the
        /// key writable.
        /// </summary>
        private bool GetRun()
        {
            bool exists = false;
            RegistryKey localMachine = Registry.LocalMachine;
            RegistryKey runKey = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            if (runKey == null)
            {
                runKey = localMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            }
            if (runKey.GetValue(UpdateSettings.SoftName + UpdateSettings.GetMostlyVersion + "Update") == null)
            {
                exists = false;
            }
            else
            {
                exists = true;
            }
            runKey.Close();
            localMachine.Close();
            return exists;
        }

        /// <summary>
        /// Normalizes full-width characters, then keeps only digits through FindNumber. For
        /// example, "１２０分" becomes "120分" and then 120. An empty text box gives FindNumber's -1,
        /// which tbxMin_TextChanged resets to 1. Null and DBNull give 0.
        /// </summary>
        public int GetInt(object ob)
        {
            if (ob != null)
            {
                if (ob == DBNull.Value)
                {
                    return 0;
                }
                string input = this.ToDBC(ob.ToString());
                input = this.FindNumber(input).ToString();
                if (input.Trim() == "")
                {
                    input = "0";
                }
                return Convert.ToInt32(input);
            }
            return 0;
        }

        private int FindNumber(string Str)
        {
            // Keeps only the digit characters, plus a leading '-'. For example, "12分钟" gives 12
            // and "-3x5" gives -35. Null, blank or digitless input, or a lone '-', gives -1.
            // Digits beyond the Int32 range give int.MaxValue (or -1 after a '-').
            string number = null;
            if ((Str != null) && (Str.Trim() != ""))
            {
                Str = Str.Trim();
                if (Str.Length != 0)
                {
                    // A '-' counts as a sign only at the first position after trimming. Anywhere
                    // else it is dropped like any other non-digit.
                    if (Str.Substring(0, 1) == "-")
                    {
                        for (int i = 1; i < Str.Length; i++)
                        {
                            // char.IsNumber also accepts numerals that are not decimal digits,
                            // such as '½'. A string that keeps one fails TryParse and takes the
                            // fallback at the end.
                            if (char.IsNumber(Str, i))
                            {
                                number = number + Str.Substring(i, 1);
                            }
                        }
                        number = "-" + number;
                    }
                    else
                    {
                        for (int i = 0; i < Str.Length; i++)
                        {
                            if (char.IsNumber(Str, i))
                            {
                                number = number + Str.Substring(i, 1);
                            }
                        }
                    }
                }
            }
            else
            {
                number = "-1";
            }
            if (number == null)
            {
                number = "-1";
            }
            int value;
            if (int.TryParse(number, out value))
            {
                return value;
            }
            return number.StartsWith("-") ? -1 : int.MaxValue;
        }

        /// <summary>
        /// Builds the controls and wires the events. cbxAutoStart.Checked and tbxMin.Text are set
        /// before their change handlers are attached, so neither handler runs during construction.
        /// tabPage2 and tabPage3 are built here but removed again in Default_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Default));
            this.btnExplore = new Button();
            this.cbxAutoStart = new CheckBox();
            this.groupBox1 = new GroupBox();
            this.label4 = new Label();
            this.tbxMin = new TextBox();
            this.label3 = new Label();
            this.label1 = new Label();
            this.notifyIcon1 = new NotifyIcon(this.components);
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new ToolStripMenuItem();
            this.设置ToolStripMenuItem = new ToolStripMenuItem();
            this.退出ToolStripMenuItem = new ToolStripMenuItem();
            this.timer1 = new Timer(this.components);
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.groupBox3 = new GroupBox();
            this.textBox3 = new TextBox();
            this.label7 = new Label();
            this.textBox2 = new TextBox();
            this.label6 = new Label();
            this.groupBox2 = new GroupBox();
            this.textBox1 = new TextBox();
            this.cbxRegType = new CheckBox();
            this.label5 = new Label();
            this.tabPage3 = new TabPage();
            this.label8 = new Label();
            this.textBox4 = new TextBox();
            this.label2 = new Label();
            this.groupBox1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            base.SuspendLayout();
            this.btnExplore.Font = new Font("Tahoma", 8.25f);
            this.btnExplore.Location = new Point(0x9f, 0x53);
            this.btnExplore.Name = "btnExplore";
            this.btnExplore.Size = new Size(0x56, 0x17);
            this.btnExplore.TabIndex = 0;
            this.btnExplore.Text = "检测新版本";
            this.btnExplore.UseVisualStyleBackColor = true;
            this.btnExplore.Click += new EventHandler(this.btnExplore_Click);
            this.cbxAutoStart.AutoSize = true;
            this.cbxAutoStart.Checked = true;
            this.cbxAutoStart.CheckState = CheckState.Checked;
            this.cbxAutoStart.Font = new Font("Tahoma", 8.25f);
            this.cbxAutoStart.Location = new Point(20, 0x57);
            this.cbxAutoStart.Name = "cbxAutoStart";
            this.cbxAutoStart.Size = new Size(0x4a, 0x11);
            this.cbxAutoStart.TabIndex = 1;
            this.cbxAutoStart.Text = "开机运行";
            this.cbxAutoStart.UseVisualStyleBackColor = true;
            this.cbxAutoStart.CheckedChanged += new EventHandler(this.cbxAutoStart_CheckedChanged);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbxMin);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.cbxAutoStart);
            this.groupBox1.Controls.Add(this.btnExplore);
            this.groupBox1.Location = new Point(0x11, 0x11);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(0x12e, 180);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "控制面板";
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Tahoma", 8.25f);
            this.label4.Location = new Point(0x94, 0x39);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x1f, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "分钟";
            this.tbxMin.Font = new Font("Tahoma", 8.25f);
            this.tbxMin.Location = new Point(0x53, 0x31);
            this.tbxMin.Name = "tbxMin";
            this.tbxMin.Size = new Size(0x41, 0x15);
            this.tbxMin.TabIndex = 2;
            this.tbxMin.Text = "120";
            this.tbxMin.TextChanged += new EventHandler(this.tbxMin_TextChanged);
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Tahoma", 8.25f);
            this.label3.Location = new Point(0x12, 0x39);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x43, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "检测间隔：";
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Tahoma", 8.25f);
            this.label1.Location = new Point(0x13, 0x18);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0, 13);
            this.label1.TabIndex = 3;
            this.notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = (Icon) resources.GetObject("notifyIcon1.Icon");
            this.notifyIcon1.Text = "QuadaNex 更新程序";
            this.notifyIcon1.BalloonTipClosed += new EventHandler(this.notifyIcon1_BalloonTipClosed);
            this.notifyIcon1.Click += new EventHandler(this.notifyIcon1_Click);
            this.notifyIcon1.BalloonTipShown += new EventHandler(this.notifyIcon1_BalloonTipShown);
            this.notifyIcon1.MouseClick += new MouseEventHandler(this.notifyIcon1_MouseClick);
            this.notifyIcon1.MouseDoubleClick += new MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripMenuItem1, this.设置ToolStripMenuItem, this.退出ToolStripMenuItem });
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(0x8a, 70);
            this.contextMenuStrip1.Opening += new CancelEventHandler(this.contextMenuStrip1_Opening);
            this.toolStripMenuItem1.BackColor = SystemColors.ButtonFace;
            this.toolStripMenuItem1.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Italic, GraphicsUnit.Point, 0x86);
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(0x89, 0x16);
            this.toolStripMenuItem1.Text = "QuadaNex";
            this.设置ToolStripMenuItem.Name = "设置ToolStripMenuItem";
            this.设置ToolStripMenuItem.Size = new Size(0x89, 0x16);
            this.设置ToolStripMenuItem.Text = "设置(&S)";
            this.设置ToolStripMenuItem.Click += new EventHandler(this.设置ToolStripMenuItem_Click);
            this.退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.退出ToolStripMenuItem.Size = new Size(0x89, 0x16);
            this.退出ToolStripMenuItem.Text = "退出(&X)";
            this.退出ToolStripMenuItem.Click += new EventHandler(this.退出ToolStripMenuItem_Click);
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(340, 0xef);
            this.tabControl1.TabIndex = 5;
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Location = new Point(4, 0x15);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(0x14c, 0xd6);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "升级设置";
            this.tabPage1.UseVisualStyleBackColor = true;
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Location = new Point(4, 0x15);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(0x14c, 0xd6);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "注册信息";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.groupBox3.Controls.Add(this.textBox3);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.textBox2);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Location = new Point(15, 0x68);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(0x12e, 0x5c);
            this.groupBox3.TabIndex = 6;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "注册信息";
            this.textBox3.Location = new Point(0x4d, 0x35);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new Size(210, 0x15);
            this.textBox3.TabIndex = 6;
            this.label7.AutoSize = true;
            this.label7.Location = new Point(30, 0x3b);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x35, 12);
            this.label7.TabIndex = 5;
            this.label7.Text = "授权码：";
            this.textBox2.Location = new Point(0x4d, 0x15);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new Size(210, 0x15);
            this.textBox2.TabIndex = 3;
            this.label6.AutoSize = true;
            this.label6.Location = new Point(30, 0x19);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0x35, 12);
            this.label6.TabIndex = 4;
            this.label6.Text = "机器码：";
            this.groupBox2.Controls.Add(this.textBox1);
            this.groupBox2.Controls.Add(this.cbxRegType);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Location = new Point(15, 15);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(0x12e, 0x4a);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "域名授权";
            this.textBox1.Location = new Point(0x4d, 0x25);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(210, 0x15);
            this.textBox1.TabIndex = 0;
            this.cbxRegType.AutoSize = true;
            this.cbxRegType.Location = new Point(0x1b, 0x15);
            this.cbxRegType.Name = "cbxRegType";
            this.cbxRegType.Size = new Size(0x30, 0x10);
            this.cbxRegType.TabIndex = 1;
            this.cbxRegType.Text = "启用";
            this.cbxRegType.UseVisualStyleBackColor = true;
            this.label5.AutoSize = true;
            this.label5.Location = new Point(30, 40);
            this.label5.Name = "label5";
            this.label5.Size = new Size(0x35, 12);
            this.label5.TabIndex = 2;
            this.label5.Text = "域  名：";
            this.tabPage3.Controls.Add(this.label8);
            this.tabPage3.Controls.Add(this.textBox4);
            this.tabPage3.Location = new Point(4, 0x15);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new Size(0x180, 0xd6);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "自动备份";
            this.tabPage3.UseVisualStyleBackColor = true;
            this.label8.AutoSize = true;
            this.label8.Location = new Point(0x20, 0x1c);
            this.label8.Name = "label8";
            this.label8.Size = new Size(0x41, 12);
            this.label8.TabIndex = 1;
            this.label8.Text = "备份路径：";
            this.textBox4.Location = new Point(0x67, 0x19);
            this.textBox4.Name = "textBox4";
            this.textBox4.Size = new Size(0xec, 0x15);
            this.textBox4.TabIndex = 0;
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Tahoma", 8.25f);
            this.label2.Location = new Point(0x95, 0x18);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0, 13);
            this.label2.TabIndex = 4;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x16b, 0x108);
            base.Controls.Add(this.tabControl1);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.Name = "Default";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "更新程序";
            base.Load += new EventHandler(this.Default_Load);
            base.SizeChanged += new EventHandler(this.Default_SizeChanged);
            base.FormClosing += new FormClosingEventHandler(this.Default_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            base.ResumeLayout(false);
        }

        public string ToDBC(string input)
        {
            if ((input != null) && (input.Trim() != ""))
            {
                char[] chArray = input.ToCharArray();
                for (int i = 0; i < chArray.Length; i++)
                {
                    // Full-width forms become ASCII. U+3000 becomes a space, and U+FF01 to U+FF5E
                    // shift down by 0xFEE0, so '１' (U+FF11) becomes '1' (U+0031).
                    if (chArray[i] == 0x3000)
                    {
                        chArray[i] = ' ';
                    }
                    else if ((chArray[i] > 0xff00) && (chArray[i] < 0xff5f))
                    {
                        chArray[i] -= (char) 0xfee0;
                    }
                }
                return new string(chArray);
            }
            // Null, empty and all-whitespace input are returned as given.
            return input;
        }

        private void tbxMin_TextChanged(object sender, EventArgs e)
        {
            // Example: typing "0" sets the text to "1". The nested call stores 1 and sets a 60000
            // ms interval, then the outer call does the same again. Typing "15000" settles at
            // "12000", which is 720,000,000 ms.
            if (this.GetInt(this.tbxMin.Text) <= 0)
            {
                // Setting Text here raises this handler again with the corrected value, so the
                // clamp settles to 1..12000.
                this.tbxMin.Text = "1";
            }
            if (this.GetInt(this.tbxMin.Text) > 12000)
            {
                this.tbxMin.Text = "12000";
            }
            if (!this.IsNoPath)
            {
                // Per-user settings key, e.g. Software\{SoftName}{GetMostlyVersion}. CreateSubKey
                // opens the key if it already exists.
                RegistryKey key = Registry.CurrentUser.CreateSubKey(string.Format("Software\\{0}{1}", UpdateSettings.SoftName, UpdateSettings.GetMostlyVersion));
                key.SetValue("UpdateMinute", this.GetInt(this.tbxMin.Text));
                key.Close();
            }
            // 12000 minutes * 60000 = 720,000,000 ms, which fits in an int. The default 120 gives
            // 7,200,000 ms.
            this.timer1.Interval = this.GetInt(this.tbxMin.Text) * 60000;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            UpdateQuadaNex.Update.UpdateService2009 service2009;
            // Any exception in this block is caught and ignored. If it happens on the first tick,
            // IsStart stays true and the interval stays StartInterval, so the next attempt also
            // comes after StartInterval.
            try
            {
                decimal newVersion;
                // Only FastHostUrl is used from the selection, and only when Found is true.
                SelectServer server = new SelectServer(UpdateSettings.DefaultUrl, Application.StartupPath + @"\services.ini");
                string fastHostUrl = server.FastHostUrl;
                // The reachability probe and the service call both wait up to 20 seconds: WebState
                // takes seconds, and 0x4e20 is 20000 ms.
                if (server.Found && this.WebState(fastHostUrl, 20))
                {
                    service2009 = new UpdateQuadaNex.Update.UpdateService2009();
                    service2009.Url = fastHostUrl;
                    service2009.Timeout = 0x4e20;
                    newVersion = service2009.GetNewVersion(UpdateSettings.SoftName, UpdateSettings.GetMostlyVersion);
                    // Versions are decimals, so for example 2.10 and 2.1 compare equal, and 2.2 is
                    // newer than 2.1.
                    if (newVersion > UpdateSettings.Version)
                    {
                        // The balloon shows only while the form sits in the tray. The version
                        // label updates in either case.
                        if (this.notifyIcon1.Visible && ((base.WindowState == FormWindowState.Minimized) || !this.Visible))
                        {
                            this.notifyIcon1.BalloonTipTitle = string.Format("{0} 发现新版本。", UpdateSettings.SoftName);
                            this.notifyIcon1.BalloonTipText = "您现在就想升级吗?(确定请单击)";
                            // 0xea60 ms is 60 seconds.
                            this.notifyIcon1.ShowBalloonTip(0xea60);
                        }
                        this.label2.Text = "最新版本：" + newVersion.ToString();
                    }
                }
                // The first tick runs after UpdateSettings.StartInterval. From then on the interval is the
                // user's minute value.
                if (this.IsStart)
                {
                    this.IsStart = false;
                    this.timer1.Interval = this.GetInt(this.tbxMin.Text) * 60000;
                }
            }
            catch
            {
            }
        }

        private void 退出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Ends the process at once, and FormClosing does not run.
            Environment.Exit(0);
        }

        private void notifyIcon1_BalloonTipClosed(object sender, EventArgs e)
        {
            this.FoundNew = false;
            if (!this.UpdateWindow)
            {
                // Start after Stop counts the full interval from now, so the next check waits a
                // whole period after the balloon closes.
                this.timer1.Start();
            }
        }

        private void notifyIcon1_BalloonTipShown(object sender, EventArgs e)
        {
            // The timer stops while the balloon is up, so no second notice stacks on it.
            // BalloonTipClosed restarts it unless the update window is open.
            this.FoundNew = true;
            this.timer1.Stop();
        }

        /// <summary>
        /// A tray click opens the update window only while a new-version balloon has been shown and
        /// not yet closed.
        /// </summary>
        private void notifyIcon1_Click(object sender, EventArgs e)
        {
            if (this.FoundNew)
            {
                // Click and MouseClick both fire for one click. Clearing FoundNew first means
                // UpdateShow runs once.
                this.FoundNew = false;
                this.UpdateShow();
            }
        }

        /// <summary>
        /// Same rule as notifyIcon1_Click. Whichever of the two events runs first consumes
        /// FoundNew.
        /// </summary>
        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.FoundNew)
            {
                this.FoundNew = false;
                this.UpdateShow();
            }
        }

        /// <summary>
        /// A double-click also raises the click events first. If a balloon is pending, those open
        /// the update window and set UpdateWindow, so this handler then does nothing.
        /// </summary>
        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (!this.UpdateWindow)
            {
                base.ShowInTaskbar = true;
                this.notifyIcon1.Visible = false;
                // Show comes before the state change so the form is visible when it is restored.
                // Default_SizeChanged hides it only when the state is Minimized.
                base.Show();
                base.WindowState = FormWindowState.Normal;
            }
        }

        public int SearchUpdateMinute()
        {
            string name = string.Format("Software\\{0}{1}", UpdateSettings.SoftName, UpdateSettings.GetMostlyVersion);
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey key = currentUser.OpenSubKey(name);
            // Without the key or the UpdateMinute value, the interval is 120 minutes. Stored
            // values of zero or less become 1. The upper bound is applied only when the value
            // reaches tbxMin.
            int minutes = 120;
            if (key != null)
            {
                // Convert.ToInt32 accepts the integer that tbxMin_TextChanged stores, and also a
                // numeric string. A stored string that is not numeric throws, and the exception
                // leaves Default_Load.
                minutes = Convert.ToInt32(key.GetValue("UpdateMinute", 120));
                key.Close();
                currentUser.Close();
            }
            if (minutes <= 0)
            {
                minutes = 1;
            }
            return minutes;
        }

        /// <summary>
        /// Shows the given version in label2, the same label the timer fills when it finds a newer
        /// version.
        /// </summary>
        public void SetNewVersion(decimal Version)
        {
            this.label2.Text = string.Format("最新版本：{0}", Version);
        }

        public void SetVersion()
        {
            this.label1.Text = string.Format("当前版本：{0}", UpdateSettings.Version);
        }

        /// <summary>
        /// Shows an explicit version in label1 instead of UpdateSettings.Version.
        /// </summary>
        public void SetVersion(decimal Version)
        {
            this.label1.Text = string.Format("当前版本：{0}", Version);
        }

        private void UpdateShow()
        {
            // The timer stops and UpdateWindow is set before the form exists. No tick, balloon
            // restart or restore of this form can interleave while the update form opens.
            this.timer1.Stop();
            this.UpdateWindow = true;
            bool found = false;
            // An UpdateForm already owned by this form is reused, so only one exists at a time.
            foreach (Form form in base.OwnedForms)
            {
                // The match is on the form's Name property, so the update form must keep the name
                // "UpdateForm" to be reused instead of duplicated.
                if (form.Name == "UpdateForm")
                {
                    if (!form.Visible)
                    {
                        form.Show();
                    }
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                try
                {
                    CyvaTor.UpdateForm updateForm = new CyvaTor.UpdateForm();
                    base.AddOwnedForm(updateForm);
                    updateForm.Show();
                }
                catch (Exception exception)
                {
                    // On failure, the error is shown, the version label is refreshed and both the
                    // flag and the timer are restored, so the tray goes back to checking as
                    // before.
                    MessageBox.Show(exception.Message, "出错：", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    this.SetVersion();
                    this.UpdateWindow = false;
                    this.timer1.Start();
                }
            }
        }

        /// <summary>
        /// Timeout is in seconds and is multiplied by 1000 for HttpWebRequest. The result is true
        /// only when the response is HTTP 200.
        /// </summary>
        public bool WebState(string Url, int Timeout)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(Url);
                request.Timeout = Timeout * 0x3e8;
                // GetResponse throws a WebException for error statuses such as 404 or 500 and for
                // timeouts. The catch below turns all of these into false.
                HttpWebResponse response = (HttpWebResponse) request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    response.Close();
                    return true;
                }
                // A success status other than 200, such as 204, also counts as unreachable.
                response.Close();
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}

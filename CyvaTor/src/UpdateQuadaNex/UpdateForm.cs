/*
 * Shows a Windows Forms dialog that gets a list of update packages from a web service, lists them
 * in a grid, downloads each one on a background thread, unpacks it into the application folder and
 * writes registration values into web.config. The constructor does all of the network work before
 * the form is shown. It restores a backed-up DLL if needed, picks a service URL and checks that it
 * answers. It then asks for the registered-user package list and falls back to the unregistered
 * list when that returns null. Load binds the first table of dsUpdates to the grid with an added
 * State column. The download button runs DownFiles on a thread, which calls DownFile for each row
 * and reports per-row status through SetState, while a Msg dialog on its own thread covers the
 * slow constructor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Net;
using System.IO;
using System.Threading;
using SWZ;
using CyvaTor;
using UpdateQuadaNex.Update;

namespace UpdateQuadaNex
{
	/// <summary>
	/// UpdateForm 的摘要说明
	/// </summary>
    public class UpdateForm : Form
    {
        private ProgressBar progressBar1;
        private Button btnDownload;
        #region VS生成的代码
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateForm));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btnDownload = new System.Windows.Forms.Button();
            this.FileSize = new System.Windows.Forms.Label();
            this.labCurrentVersion = new System.Windows.Forms.Label();
            this.labNewVersion = new System.Windows.Forms.Label();
            this.downfilename = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.SPackID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Version = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Grade = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DateAndTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Remark = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Path = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Session = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.VersionTypeID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SN = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.State = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 239);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(454, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // btnDownload
            // 
            this.btnDownload.Location = new System.Drawing.Point(472, 239);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(75, 23);
            this.btnDownload.TabIndex = 1;
            this.btnDownload.Text = "下载更新";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // FileSize
            // 
            this.FileSize.AutoSize = true;
            this.FileSize.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FileSize.Location = new System.Drawing.Point(378, 222);
            this.FileSize.Name = "FileSize";
            this.FileSize.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.FileSize.Size = new System.Drawing.Size(0, 13);
            this.FileSize.TabIndex = 3;
            // 
            // labCurrentVersion
            // 
            this.labCurrentVersion.AutoSize = true;
            this.labCurrentVersion.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.labCurrentVersion.Location = new System.Drawing.Point(17, 9);
            this.labCurrentVersion.Name = "labCurrentVersion";
            this.labCurrentVersion.Size = new System.Drawing.Size(11, 13);
            this.labCurrentVersion.TabIndex = 5;
            this.labCurrentVersion.Text = "-";
            // 
            // labNewVersion
            // 
            this.labNewVersion.AutoSize = true;
            this.labNewVersion.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.labNewVersion.Location = new System.Drawing.Point(169, 9);
            this.labNewVersion.Name = "labNewVersion";
            this.labNewVersion.Size = new System.Drawing.Size(11, 13);
            this.labNewVersion.TabIndex = 6;
            this.labNewVersion.Text = "-";
            // 
            // downfilename
            // 
            this.downfilename.AutoSize = true;
            this.downfilename.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.downfilename.Location = new System.Drawing.Point(12, 222);
            this.downfilename.Name = "downfilename";
            this.downfilename.Size = new System.Drawing.Size(0, 13);
            this.downfilename.TabIndex = 7;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SPackID,
            this.Version,
            this.Grade,
            this.DateAndTime,
            this.Remark,
            this.Path,
            this.Type,
            this.Session,
            this.VersionTypeID,
            this.SN,
            this.State});
            this.dataGridView1.Location = new System.Drawing.Point(12, 24);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidth = 20;
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new System.Drawing.Size(533, 191);
            this.dataGridView1.TabIndex = 8;
            this.dataGridView1.RowHeightChanged += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridView1_RowHeightChanged);
            // 
            // SPackID
            // 
            this.SPackID.DataPropertyName = "SPackID";
            this.SPackID.HeaderText = "编号";
            this.SPackID.Name = "SPackID";
            this.SPackID.Visible = false;
            // 
            // Version
            // 
            this.Version.DataPropertyName = "Version";
            this.Version.HeaderText = "版本";
            this.Version.Name = "Version";
            this.Version.Width = 60;
            // 
            // Grade
            // 
            this.Grade.DataPropertyName = "Grade";
            this.Grade.HeaderText = "警示等级";
            this.Grade.Name = "Grade";
            this.Grade.Width = 80;
            // 
            // DateAndTime
            // 
            this.DateAndTime.DataPropertyName = "DateAndTime";
            this.DateAndTime.HeaderText = "发布时间";
            this.DateAndTime.Name = "DateAndTime";
            this.DateAndTime.Width = 85;
            // 
            // Remark
            // 
            this.Remark.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Remark.DataPropertyName = "Remark";
            this.Remark.HeaderText = "说明";
            this.Remark.Name = "Remark";
            // 
            // Path
            // 
            this.Path.DataPropertyName = "Path";
            this.Path.HeaderText = "下载地址";
            this.Path.Name = "Path";
            this.Path.Visible = false;
            // 
            // Type
            // 
            this.Type.DataPropertyName = "MostlyVersion";
            this.Type.HeaderText = "版键";
            this.Type.Name = "Type";
            this.Type.Visible = false;
            // 
            // Session
            // 
            this.Session.DataPropertyName = "Session";
            this.Session.HeaderText = "变量";
            this.Session.Name = "Session";
            this.Session.Visible = false;
            // 
            // VersionTypeID
            // 
            this.VersionTypeID.DataPropertyName = "VersionTypeID";
            this.VersionTypeID.HeaderText = "版本类型";
            this.VersionTypeID.Name = "VersionTypeID";
            this.VersionTypeID.Visible = false;
            // 
            // SN
            // 
            this.SN.DataPropertyName = "SN";
            this.SN.HeaderText = "授权码";
            this.SN.Name = "SN";
            this.SN.Visible = false;
            // 
            // State
            // 
            this.State.DataPropertyName = "State";
            this.State.HeaderText = "状态";
            this.State.Name = "State";
            this.State.Width = 55;
            // 
            // UpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(559, 279);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.downfilename);
            this.Controls.Add(this.labNewVersion);
            this.Controls.Add(this.labCurrentVersion);
            this.Controls.Add(this.FileSize);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "UpdateForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "更新程序";
            this.Load += new System.EventHandler(this.UpdateForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdateForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Passed to ShowWindowAsync in _ShowMsg to bring the message window back to its normal,
        /// non-minimised state.
        /// </summary>
        public const int WS_SHOWNORMAL = 1;
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(
          IntPtr hWnd,    // 窗口句柄
          int cmdShow        // 如何显示窗口
        );

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(
              IntPtr hWnd     // 窗口句柄
        );

        /// <summary>
        /// Set up in the constructor with fastUrl and used later by DownFiles for
        /// GetCurrentRegInfo; btnDownload_Click declares a local of the same name, which hides this
        /// field inside that method.
        /// </summary>
        UpdateService2009 ud = null;
        private GetSysInfo sys;
        /// <summary>
        /// Only Tables[0] is used: Load adds the State column and binds it to the grid, DownFiles
        /// walks its rows, and SetState writes into it by row index.
        /// </summary>
        private DataSet dsUpdates = null;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private Thread msgThread = null;
        private Thread down = null;
        private Label FileSize;
        private Label labCurrentVersion;
        private Label labNewVersion;
        /// <summary>
        /// Set to false in the constructor when the registered-user query returns null; it chooses
        /// the title suffix, the trial message and how DownFiles treats an empty list.
        /// </summary>
        private bool IsRegUser = true;
        private Msg msg = new Msg();
        private Label downfilename;
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn SPackID;
        private DataGridViewTextBoxColumn Version;
        private DataGridViewTextBoxColumn Grade;
        private DataGridViewTextBoxColumn DateAndTime;
        private DataGridViewTextBoxColumn Remark;
        private DataGridViewTextBoxColumn Path;
        private DataGridViewTextBoxColumn Type;
        private DataGridViewTextBoxColumn Session;
        private DataGridViewTextBoxColumn VersionTypeID;
        private DataGridViewTextBoxColumn SN;
        private DataGridViewTextBoxColumn State;
        /// <summary>
        /// Taken from Owner in Load; DownFile and the closing handler call into it to report
        /// version changes.
        /// </summary>
        private Default mainForm = null;
        /// <summary>
        /// The service URL chosen in the constructor; DownFiles also builds each download address
        /// from it through GetDownPath.
        /// </summary>
        private string fastUrl = "";
        /// <summary>
        /// Both paths end in a backslash, so file names are appended to them directly.
        /// </summary>
        private string binPath = "";
        private string updatePath = "";

        #region 构造函数=====================================================
        public UpdateForm()
        {
            // DownFile runs on the down thread and sets progressBar1, FileSize and
            // labCurrentVersion directly; only the grid's State cells go through SetState and
            // Invoke.
            CheckForIllegalCrossThreadCalls = false;   // 跨线程调用显示
            InitializeComponent();
            Text = string.Format("{0} 更新程序", UpdateSettings.SoftName);
            // Started before the slow network calls so the Msg dialog is visible while the
            // constructor blocks; the finally block below closes it on success and on failure.
            ShowMsg();
            binPath = Application.StartupPath + @"\bin\";
            updatePath = Application.StartupPath + @"\Update\";
            // 以下是服务器操作
            {
                // The "~"-prefixed copy in the Update folder is the one btnDownload_Click writes
                // before each download, so a DLL missing from bin can be restored from it; with
                // neither copy present, construction fails.
                if (!(File.Exists(binPath + UpdateSettings.DllName)))
                {
                    if (File.Exists(updatePath + "~" + UpdateSettings.DllName))
                    {
                        File.Copy(updatePath + "~" + UpdateSettings.DllName, binPath + UpdateSettings.DllName);
                    }
                    else
                    {
                        throw new Exception(string.Format("没有找到程序集{0}。",UpdateSettings.DllName));
                    }
                }
                // Required up front because DownFile and DownFiles both read and rewrite this
                // file.
                if (!(File.Exists(Application.StartupPath + @"\web.config")))
                {
                    throw new Exception("没有找到配置文件web.config。");
                }
                sys = new GetSysInfo();
                try
                {
                    // If services.ini yields a host, its FastHostUrl is used; otherwise the
                    // default URL from UpdateSettings is used.
                    SelectServer server = new SelectServer(UpdateSettings.DefaultUrl, Application.StartupPath + @"\services.ini");                    
                    if (server.Found)
                    {
                        fastUrl = server.FastHostUrl;
                    }
                    else
                    {
                        fastUrl = UpdateSettings.DefaultUrl;
                    }
                    // Timeout is in seconds, so 30 allows the check 30000 ms; a failed check
                    // throws out of the constructor, so the form is never built.
                    if (!WebState(fastUrl, 30)) { throw new Exception("连接官方网站失败，请检查网络连接或稍候再试。"); }
                    ud = new UpdateService2009();
                    ud.Url = fastUrl;
                    decimal ver = UpdateSettings.Version;
                    string mac = sys.Adapter.MacAddress.GetHashCode().ToString();
                    // The MAC address's hash code identifies the machine; a null result is taken
                    // to mean the machine is not registered and triggers the unregistered query.
                    dsUpdates = ud.GetTrueUserServicePack(UpdateSettings.SoftName, UpdateSettings.GetMostlyVersion, sys.VersionTypeID, ver, sys.Adapter.MacAddress.GetHashCode());
                    if (dsUpdates == null)
                    {
                        dsUpdates = ud.GetFalseUserServicePack(UpdateSettings.SoftName, UpdateSettings.GetMostlyVersion, ver);
                        IsRegUser = false;
                    }
                    else IsRegUser = true;
                    Text += (IsRegUser ? @"(已注册用户)" : @"(未注册用户)");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Runs whether the service calls succeed or throw, so the Msg dialog never
                    // outlives the constructor.
                    CloseMsg();
                }
            }
        }

        #endregion
        private void UpdateForm_Load(object sender, EventArgs e)
        {
            mainForm = (Default)Owner;
            // With no data the version labels keep their "-" text and the grid stays empty.
            if (dsUpdates == null) return;
            // 更新当前版本
            labCurrentVersion.Text = @"当前版本：" + UpdateSettings.Version.ToString();
            if (dsUpdates != null)
            {
                if (dsUpdates.Tables[0].Rows.Count > 0)
                {
                    // The DataTable expression keeps the rows whose Version equals the largest
                    // Version; with rows 1.1, 1.3 and 1.2, the label and the owner both get 1.3.
                    decimal MaxVer = decimal.Parse(dsUpdates.Tables[0].Select("Version = max(Version)")[0]["Version"].ToString());
                    labNewVersion.Text = @"最新版本：" + MaxVer;
                    if (mainForm != null)
                    {
                        mainForm.SetNewVersion(MaxVer);
                    }
                }
                else
                {
                    // An empty list means the newest version is the current one.
                    labNewVersion.Text = @"最新版本：" + UpdateSettings.Version.ToString();
                    mainForm.SetNewVersion(UpdateSettings.Version);
                }
            }
            if (dsUpdates != null)
            {
                DataTable dstUpdates = dsUpdates.Tables[0];
                // Each row starts with the same initial state; SetState later overwrites it
                // through the binding, so the State column must exist before any download starts.
                dstUpdates.Columns.Add("State");
                for (int i = 0; i < dstUpdates.Rows.Count; i++)
                {
                    dstUpdates.Rows[i]["State"] = "准备";
                }
                // Binding the table itself means each value SetState writes shows up in the grid
                // without a refresh.
                dataGridView1.DataSource = dstUpdates;
                Activate();
            }
        }

        /// <summary>
        /// Runs on the down thread and handles rows one at a time in table order; each DownFile
        /// call blocks until that row succeeds, is skipped, or has gone through its retries.
        /// </summary>
        private void DownFiles()
        {
            if (dsUpdates == null) return;
            DataTable dstUpdates = dsUpdates.Tables[0];
            for (int i = 0; i < dstUpdates.Rows.Count; i++)
            {
                Application.DoEvents();
                downfilename.Text = @"正在下载："+System.IO.Path.GetFileName(dstUpdates.Rows[i]["Path"].ToString());
                string path = null;
                // A DBNull or empty Path leaves path null; otherwise only the file name is kept,
                // so a Path of "a/b/pack.swz" becomes GetDownPath(fastUrl) + "pack.swz".
                if (dstUpdates.Rows[i]["Path"] is string)
                {
                    if (!string.IsNullOrEmpty((string)dstUpdates.Rows[i]["Path"]))
                        path = UpdateSettings.GetDownPath(fastUrl) + System.IO.Path.GetFileName(dstUpdates.Rows[i]["Path"].ToString());
                }
                DownFile(path, dstUpdates.Rows[i]["Version"].ToString(), dstUpdates.Rows[i]["Session"].ToString(), Convert.ToInt16(dstUpdates.Rows[i]["VersionTypeID"]), dstUpdates.Rows[i]["SN"].ToString(), i);
            }
            // The completion message depends only on whether rows exist, not on the State each row
            // ended with.
            if (dstUpdates.Rows.Count > 0)
            {
                MessageBox.Show(@"成功完成更新。", @"提示：", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                progressBar1.Visible = false;
                downfilename.Visible = false;
                FileSize.Visible = false;
            }
            else
            {
                // With no packages, an unregistered user is simply told the version is current,
                // while a registered user's server record is compared with web.config.
                if (IsRegUser == false)
                {
                    MessageBox.Show(@"您的版本已是最新版本。", @"提示：", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    DataSet dsReg = ud.GetCurrentRegInfo(UpdateSettings.SoftName, UpdateSettings.GetMostlyVersion, UpdateSettings.Version, sys.Adapter.MacAddress.GetHashCode());
                    if (dsReg != null && dsReg.Tables[0] != null && dsReg.Tables[0].Rows.Count > 0)
                    {
                        DataTable dtReg = dsReg.Tables[0];
                        WebConfig wc = new WebConfig(Application.StartupPath + @"\web.config");                      
                        // An empty SN or Session gets the same defaults DownFile writes, so values
                        // stored by an earlier update compare equal here.
                        string RegSN = string.IsNullOrEmpty(dtReg.Rows[0]["SN"].ToString()) ? @"0000-0000-0000-0000" : dtReg.Rows[0]["SN"].ToString().Trim();
                        string RegVersionTypeID = dtReg.Rows[0]["VersionTypeID"].ToString().Trim();
                        string RegSession = string.IsNullOrEmpty(dtReg.Rows[0]["Session"].ToString()) ? @"" : dtReg.Rows[0]["Session"].ToString().Trim();
                        string AppSettingsSN = wc.GetAppSettings("SN").Trim();
                        string AppSettingsVersionTypeID = wc.GetAppSettings("VersionType").Trim();
                        string AppSettingsSession = wc.GetAppSettings("Session").Trim();
                        // All three trimmed values must match; any difference leads to the offer
                        // to write the server's values.
                        if (RegSN == AppSettingsSN && RegVersionTypeID == AppSettingsVersionTypeID && RegSession == AppSettingsSession)
                        {
                            MessageBox.Show(@"您的版本已是最新版本。", @"提示：", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); 
                        }
                        else
                        {
                            if (MessageBox.Show(@"您是正式用户，但并没有配置注册信息，是否现在配置？", @"提示：", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                            {
                                // Writes the same three keys as DownFile, and nothing reaches the
                                // file until Save.
                                wc.SetAppSettingsNode(@"Session", RegSession);
                                wc.SetAppSettingsNode(@"VersionType", RegVersionTypeID);
                                wc.SetAppSettingsNode(@"SN", RegSN);
                                wc.Save();
                                MessageBox.Show(@"配置完成。", @"提示：", MessageBoxButtons.OK);
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Makes two requests per file: one only to read ContentLength, then a second through
        /// WebClient to fetch the body into a buffer of exactly that size.
        /// </summary>
        private void DownFile(string Url, string ver, string Session, int VersionTypeID, string SN, int Index)
        {
            string updatepath = Application.StartupPath + @"\Update";
            Directory.CreateDirectory(updatepath);
            WebClient wclient = new WebClient();
            // A missing address marks the row and returns before any request is made.
            if (string.IsNullOrEmpty(Url))
            {
                SetState(Index, "未提供");
                return;
            }
            WebRequest req = WebRequest.Create(Url);
            long fileSize;
            using (WebResponse wr = req.GetResponse())
            {
                // ContentLength is -1 when the server does not send a length, so both an unknown
                // and a zero length end here.
                fileSize = wr.ContentLength;
                if (fileSize <= 0)
                {
                    SetState(Index, "文件不可用…");
                    wr.Close();
                    return;
                }
            }
            progressBar1.Minimum = 0;
            // The progress bar counts bytes, so Value can track downSize directly.
            progressBar1.Maximum = (int)fileSize;
            progressBar1.Step = 1;
            int downSize = 0;
            SetState(Index, "下载中…");
            Stream st = wclient.OpenRead(Url);
            // The loop reads until the buffer is full or the stream ends; with fileSize 3000 and
            // reads of 1024, 1024 and 952, iBytesSize reaches 0 and IsDown stays true.
            byte[] bytes = new byte[fileSize];
            int iBytesSize = bytes.Length;
            int offset = 0;
            bool IsDown = true;
            do
            {
                // Asking for only the remaining count keeps each read inside the buffer.
                int n = st.Read(bytes, offset, iBytesSize);
                // A stream that ends before the reported length was filled counts as a failed
                // download.
                if (n == 0) { IsDown = false; break; }
                offset += n;
                iBytesSize -= n;
                downSize += n;
                if (downSize <= fileSize)
                {
                    progressBar1.Value = downSize;
                }
                // Integer division gives whole kilobytes; 2500 of 5000 bytes shows as "2/4Kb".
                FileSize.Text = @"" + (offset / 1024) + @"/" + (fileSize / 1024) + @"Kb";
            } while (iBytesSize > 0);
            if(IsDown)
            {
                // The package is kept in the Update folder under its URL file name; .swz and .rar
                // files are then unpacked into the startup folder, and any other extension is only
                // saved.
                FileStream filestream = new FileStream(updatepath + "\\" + System.IO.Path.GetFileName(Url), FileMode.Create, FileAccess.Write);
                filestream.Write(bytes, 0, offset);
                st.Close();
                filestream.Close();
                if (System.IO.Path.GetExtension(Url).ToLower() == ".swz")
                {
                    SWZCompress.DeCompress(updatepath + @"\" + System.IO.Path.GetFileName(Url), Application.StartupPath);
                }
                else if (System.IO.Path.GetExtension(Url).ToLower() == ".rar")
                {
                    RAR.WinRAR(updatepath + @"\" + System.IO.Path.GetFileName(Url), Application.StartupPath);
                }
                // After install, the row's Session, VersionTypeID and SN are stored, with empty
                // values replaced by the defaults DownFiles compares against.
                WebConfig wc = new WebConfig(Application.StartupPath + @"\web.config");
                wc.SetAppSettingsNode(@"Session", string.IsNullOrEmpty(Session) ? @"" : Session);
                wc.SetAppSettingsNode(@"VersionType", VersionTypeID.ToString());
                wc.SetAppSettingsNode(@"SN", string.IsNullOrEmpty(SN) ? @"0000-0000-0000-0000" : SN);
                wc.Save();
                progressBar1.Value = progressBar1.Maximum;
                SetState(Index, "更新成功");
                // The label and the owner take this row's version, so after several rows both show
                // the last one installed.
                labCurrentVersion.Text = @"当前版本：" + ver;
                mainForm.SetVersion(decimal.Parse(ver));                
            }
            else
            {
                // After a short read the row shows the failure, then the retry notice, and the
                // whole download, both requests included, starts again with the same arguments.
                st.Close();
                SetState(Index, "下载失败");
                Thread.Sleep(1000);
                SetState(Index, "准备重试");
                Thread.Sleep(2000);
                DownFile(Url, ver, Session, VersionTypeID, SN, Index);
            }
        }

        private delegate void SetStateHandler(int Index, string state);

        /// <summary>
        /// 表格绑定在此表上：下载线程在窗口的线程上改行的状态。
        /// </summary>
        private void SetState(int Index, string state)
        {
            // Invoke blocks the download thread until the UI thread has written the cell.
            if (InvokeRequired)
            {
                Invoke(new SetStateHandler(SetState), Index, state);
            }
            else
            {
                // Index is the table row index passed in from the DownFiles loop.
                dsUpdates.Tables[0].Rows[Index]["State"] = state;
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            btnDownload.Enabled = false;
            Directory.CreateDirectory(updatePath);
            // This copy is the one the constructor restores from when the bin copy is missing.
            File.Copy(binPath + UpdateSettings.DllName, updatePath + "~" + UpdateSettings.DllName, true);     // 回传用户程序集
            try
            {
                UpdateService2009 ud = new UpdateService2009();
                ud.Url = fastUrl;
                // Logging errors are swallowed so they never stop the download.
                ud.InsertUpdateLog(sys.SystemName, sys.Adapter.Name, @"" + sys.Adapter.MacAddress + @"{" + sys.Adapter.Physical + @"}",
                    sys.Adapter.MacAddress.GetHashCode(), sys.Adapter.PNPDeviceID, sys.Adapter.NetConnectionID, sys.Adapter.Index,
                    sys.SoftName, sys.VersionID, sys.VersionTypeID.ToString(), sys.CpuID, sys.CpuName, IsRegUser ? 1 : 0);
            }
            catch { }
            // When the adapter is not physical, only a message is shown and no download thread
            // starts.
            if (!sys.Adapter.Physical)
            {
                MessageBox.Show(string.Format(@"发现不合法的配置，请与{0}官方联系！", UpdateSettings.SoftName), @"提示：", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                if (IsRegUser == false)
                {
                    MessageBox.Show(@"亲爱的未注册用户，欢迎您试用我们的共享软件！", @"提示：", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                try
                {
                    // This try only covers creating and starting the thread; exceptions thrown
                    // inside DownFiles are not caught here.
                    down = new Thread(new ThreadStart(DownFiles));
                    down.Start();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, @"出错：", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void UpdateForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The download is paused while the question is open, so no row changes state during
            // the prompt.
            if (down != null && down.IsAlive)
            {
                down.Suspend();
                if (MessageBox.Show(@"正在下载更新，确定关闭？", @"提示：", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {
                        // 挂起的线程不能 Abort（出错且仍挂起），先恢复它。
                        down.Resume();
                        down.Abort();
                    }
                    catch { }
                    // On every accepted close the owner's version is refreshed, its UpdateWindow
                    // flag is cleared and its timer1 restarts.
                    mainForm.SetVersion();
                    mainForm.UpdateWindow = false;
                    mainForm.timer1.Start();
                }
                else
                {
                    down.Resume();
                    // Refusing to close resumes the paused download and cancels the close.
                    e.Cancel = true;
                }
            }
            else
            {
                mainForm.SetVersion();
                mainForm.UpdateWindow = false;
                mainForm.timer1.Start();
            }
        }

        private void dataGridView1_RowHeightChanged(object sender, DataGridViewRowEventArgs e)
        {
            // Rows taller than the template's 23 pixels wrap their Remark text, and rows back at
            // the template height stop wrapping.
            DataGridViewCell cell = dataGridView1.Rows[e.Row.Index].Cells["Remark"];
            if (dataGridView1.Rows[e.Row.Index].Height > dataGridView1.RowTemplate.Height)
            {
                cell.Style.WrapMode = DataGridViewTriState.True; 
            }
            else
            {
                cell.Style.WrapMode = DataGridViewTriState.False; 
            }
        }

        /// <summary>
        /// Returns true only for a 200 status; exceptions such as timeouts or error statuses thrown
        /// as WebException return false.
        /// </summary>
        public bool WebState(string Url, int Timeout)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(Url);
                httpWebRequest.Timeout = Timeout * 1000;
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    httpWebResponse.Close();
                    return true;
                }
                else
                {
                    httpWebResponse.Close();
                    return false;

                }
            }
            catch
            {
                return false;
            }
        }

        #region 消息窗口
        /// <summary>
        /// 显示消息窗体
        /// </summary>

        private void ShowMsg()
        {
            // ShowDialog blocks, so it runs on its own thread to let the constructor go on
            // working.
            msgThread = new Thread(new ThreadStart(_ShowMsg));
            msgThread.Start();
        }

        /// <summary>
        /// 显示消息窗体
        /// </summary>

        private void _ShowMsg()
        {
            // The lines below run only after ShowDialog returns.
            msg.ShowDialog();
            msg.WindowState = FormWindowState.Normal;
            ShowWindowAsync(msg.Handle, WS_SHOWNORMAL);
            SetForegroundWindow(msg.Handle);
            Activate();
        }

        private void CloseMsg()
        {
            // Called from the constructor's finally on the thread building the form, while the
            // dialog itself runs on msgThread.
            if(msg != null)
            {
                msg.IsClose = true;
                msg.Close();
            }
        }
        #endregion
    }
}

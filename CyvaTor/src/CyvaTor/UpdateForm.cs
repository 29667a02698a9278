/*
 * Checks for, downloads and applies update packages for the installed program, and keeps its
 * registration settings in web.config in step. The constructor makes sure the bin assembly and
 * web.config exist, probes the update site, then asks the UpdateService2012 web service for
 * license data and for the service packs newer than the current version. Load binds that pack list
 * to the grid and reports the newest version to the owning Default form. The download button backs
 * up the assembly, logs machine details and starts a worker thread running DownFiles, which calls
 * DownFile once per row to fetch, save, unpack and record each pack, changing row state through
 * SetState. Closing the form clears the owner's UpdateWindow flag and restarts its timer, after a
 * confirmation if a download is still running.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Net;
using CyvaTor.softreg;
using UpdateQuadaNex;
using NetworkHelper;
using SignIn;

namespace CyvaTor
{
    /// <summary>
    /// UpdateForm 的摘要说明。
    /// </summary>
    public class UpdateForm : System.Windows.Forms.Form
    {
        //用来挂起或者激活某hand指示的窗体或控件，nCmdShow=1
        public const int WS_SHOWNORMAL = 1;//激活并显示一个窗口，其它的有最小化，隐藏，正常等。
        //用来设置窗体成为当前窗体。
        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        /// <summary>
        /// Paired with ShowWindowAsync in _ShowMsg to raise the waiting window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);


        //主要功能变量
        private CyvaTor.softreg.UpdateService2012 ud;
        /// <summary>
        /// Pack list from GetServicePack2; rows of table 0 carry Path, Version, Session,
        /// VersionTypeID, SN and DateAndTime, plus the State column that Load adds and SetState
        /// rewrites.
        /// </summary>
        private DataSet dsUpdates;
        /// <summary>
        /// Machine information; the adapter MAC address, hashed by UpdateSettings.GetHashCode, goes
        /// with every service call, and the other fields fill the update log.
        /// </summary>
        private GetSysInfo sys;
        private System.Threading.Thread msgThread;
        /// <summary>
        /// Worker thread running DownFiles; FormClosing checks whether it is alive before deciding
        /// how to close.
        /// </summary>
        private System.Threading.Thread down;
        /// <summary>
        /// Set in the constructor by whether GetLicenseInfo returned any row; it picks the title
        /// suffix, the end-of-download messages and the trial notice.
        /// </summary>
        private bool IsRegUser = true;

        /// <summary>
        /// Waiting window shown on its own thread by ShowMsg while the constructor makes its
        /// network calls, and closed by CloseMsg.
        /// </summary>
        Msg msg = new Msg();
        /// <summary>
        /// Set from Owner in Load; receives the new and current versions and is restarted on close.
        /// </summary>
        Default mainForm;
        string binPath = "";
        /// <summary>
        /// Holds the "~"-prefixed backup of the assembly made before each download, which the
        /// constructor restores from.
        /// </summary>
        string updatePath = "";
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.Label FileSize;
        private System.Windows.Forms.Label labCurrentVersion;
        private System.Windows.Forms.Label labNewVersion;
        private System.Windows.Forms.Label downfilename;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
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

        public UpdateForm()
        {
            // Lets DownFiles, running on the worker thread, write the labels and the progress bar
            // directly; only the bound row state goes through SetState.
            CheckForIllegalCrossThreadCalls = false;
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();

            // Columns bind by the DataPropertyName set in InitializeComponent, so extra columns in
            // the returned table don't appear.
            dataGridView1.AutoGenerateColumns = false;

            string product = UpdateSettings.SoftName;
            // A SoftName starting with "SWTraining", in any case, picks the first product label;
            // any other name gets the second.
            if (product.StartsWith("SWTraining", StringComparison.CurrentCultureIgnoreCase))
                product = "QuameTia Training";
            else
                product = "QuameTia School";
            Text = string.Format("{0} 更新程序", product);

            // The waiting window goes up before the blocking checks and web calls below; the
            // finally block closes it whether they succeed or throw.
            ShowMsg();

            binPath = Application.StartupPath + @"\bin\";
            updatePath = Application.StartupPath + @"\Update\";
            // A missing bin assembly is restored from the backup that btnDownload_Click leaves in
            // Update; with neither copy present the form can't be constructed.
            if (!File.Exists(binPath + UpdateSettings.DllName))
            {
                if (File.Exists(updatePath + "~" + UpdateSettings.DllName))
                    File.Copy(updatePath + "~" + UpdateSettings.DllName, binPath + UpdateSettings.DllName);
                else
                    throw new Exception(string.Format("没有找到程序集{0}。", UpdateSettings.DllName));
            }
            // web.config is needed because the registration type, LastVersionDate, Session and SN
            // are read and written there throughout this form.
            if (!File.Exists(Application.StartupPath + @"\web.config"))
                throw new Exception("没有找到配置文件web.config。");

            sys = new GetSysInfo();

            try
            {
                //检查是否可以连接到网站
                if (!WebState(UpdateSettings.DefaultUrl, 30))
                {
                    CloseMsg();
                    throw new Exception("连接官方网站失败，请检查网络连接或稍候再试。");
                }
                //创建更新服务的实例
                ud = new CyvaTor.softreg.UpdateService2012();
                ud.Url = UpdateSettings.DefaultUrl;
                // Any row in the first returned table counts as a registered user; a null set or
                // an empty table means unregistered.
                DataSet ds = ud.GetLicenseInfo(UpdateSettings.SoftName, UpdateSettings.GetMostlyVersion, UpdateSettings.Version, UpdateSettings.GetHashCode(sys.Adapter.MacAddress));
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                    IsRegUser = true;
                else
                    IsRegUser = false;


                //获取更新列表
                decimal version = UpdateSettings.Version;
                string SN = UpdateSettings.GetHashCode(sys.Adapter.MacAddress).ToString();
                // If web.config can't be read, the error is swallowed and the date stays at its
                // initial value, which is sent as is.
                string LastVersionDate = "";
                try
                {
                    WebConfig wc = new WebConfig(Application.StartupPath + @"\web.config");
                    LastVersionDate = wc.GetAppSettings("LastVersionDate");
                }
                catch { }
                // The query carries product, major version, version type, current version, machine
                // hash and last applied date; a null result is tolerated by Load and DownFiles,
                // which then do nothing.
                dsUpdates = ud.GetServicePack2(UpdateSettings.SoftName, UpdateSettings.GetMostlyVersion, sys.VersionTypeID, version, UpdateSettings.GetHashCode(sys.Adapter.MacAddress), LastVersionDate);

                //是否已注册
                int regType = 0;
                try
                {
                    WebConfig wc = new WebConfig(Application.StartupPath + @"\web.config");
                    string stype = wc.GetAppSettings("RegType");
                    if (!string.IsNullOrEmpty(stype))
                        regType = int.Parse(stype.Trim());
                }
                catch { }
                // With RegType 0 the title gets "(registered user)" or "(unregistered user)" from
                // IsRegUser, otherwise "(domain license)".
                if (regType == 0)
                    Text += IsRegUser ? "(已注册用户)" : "(未注册用户)";
                else
                    Text += "(域名授权)";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseMsg();
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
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
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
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
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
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
            this.dataGridView1.EnableHeadersVisualStyles = false;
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
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdateForm_FormClosing);
            this.Load += new System.EventHandler(this.UpdateForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        /// <summary>
        /// Runs after the constructor has filled dsUpdates; it fills the version labels, binds the
        /// grid and may show the modal Update dialog.
        /// </summary>
        private void UpdateForm_Load(object sender, EventArgs e)
        {
            // Owner must be a Default form for this cast; a form shown without an owner leaves
            // mainForm null.
            mainForm = (Default)Owner;

            // With no pack list both version labels keep their "-" text and the grid stays empty.
            if (dsUpdates == null) return;
            labCurrentVersion.Text = "当前版本：" + UpdateSettings.Version.ToString();
            if (dsUpdates != null)
            {
                if (dsUpdates.Tables[0].Rows.Count > 0)
                {
                    // The filter returns the rows holding the highest Version; e.g. versions 3.1,
                    // 3.2 and 3.2 yield two rows, and the first gives 3.2.
                    decimal newVersion = decimal.Parse(dsUpdates.Tables[0].Select("Version = max(Version)")[0]["Version"].ToString());
                    labNewVersion.Text = "最新版本：" + newVersion;
                    if (mainForm != null)
                        mainForm.SetNewVersion(newVersion);
                }
                else
                {
                    // With an empty list the newest version shown equals the current one.
                    labNewVersion.Text = "最新版本：" + UpdateSettings.Version.ToString();

                    mainForm.SetNewVersion(UpdateSettings.Version);

                }
            }

            if (dsUpdates != null)
            {
                DataTable dt = dsUpdates.Tables[0];
                // State isn't part of the service result; it is added here and set to "ready" for
                // every row, and SetState later replaces it.
                dt.Columns.Add("State");
                for (int i = 0; i < dt.Rows.Count; i++)
                    dt.Rows[i]["State"] = "准备";
                // Binding happens after the State column exists so the grid's State column has
                // data to show.
                dataGridView1.DataSource = dt;

                this.Activate();
            }

            // A result of 1 shows the Update dialog modally; Cancel closes this form, OK
            // continues, and other results skip the dialog.
            int vstate = VerifySoft.Verify();
            if (vstate == 1)
            {
                CloseMsg();
                Update frm = new Update();
                frm.Exit = true;
                frm.StartPosition = FormStartPosition.CenterScreen;
                frm.WindowState = FormWindowState.Normal;
                frm.Activate();
                DialogResult result = frm.ShowDialog();
                switch (result)
                {
                    case System.Windows.Forms.DialogResult.OK:
                        break;
                    case System.Windows.Forms.DialogResult.Cancel:
                        Close();
                        break;
                }

            }
            // Closes the waiting window again in case it is still open when Load ends.
            CloseMsg();
        }
        /// <summary>
        /// Runs on the worker thread and handles rows in table order, one at a time, passing each
        /// row index so DownFile and SetState work on the same row.
        /// </summary>
        private void DownFiles()
        {


            if (dsUpdates == null) return;
            DataTable dt = dsUpdates.Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Application.DoEvents();
                downfilename.Text = "正在下载：" + System.IO.Path.GetFileName(dt.Rows[i]["Path"].ToString());

                string downloadUrl = null;
                // Only a string Path is used; a DBNull path leaves the URL null, so DownFile marks
                // that row "not provided".
                if (dt.Rows[i]["Path"] is string)
                    downloadUrl = dt.Rows[i]["Path"].ToString();
                DownFile(downloadUrl, dt.Rows[i]["Version"].ToString(), dt.Rows[i]["Session"].ToString(), Convert.ToInt16(dt.Rows[i]["VersionTypeID"]), dt.Rows[i]["SN"].ToString(), i);
            }

            // After a non-empty list, the success message hides the progress controls and
            // autoSet(false) writes the license data silently; an empty list tells unregistered
            // users they are current and lets registered users compare settings through
            // autoSet(true).
            if (dt.Rows.Count > 0)
            {
                MessageBox.Show("成功完成更新。", "提示：", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                progressBar1.Visible = false;
                downfilename.Visible = false;
                FileSize.Visible = false;
                autoSet(false);
            }
            else
                if (!IsRegUser)
                    MessageBox.Show("您的版本已是最新版本。", "提示：", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                else
                    autoSet(true);
        }
        /// <summary>
        /// Asks for the file length first, reads the whole body into one buffer of that size, saves
        /// it in the Update folder under the URL's file name, unpacks .swz or .rar packs into the
        /// startup folder, then records Session, SN, version and pack date.
        /// </summary>
        private void DownFile(string Url, string ver, string Session, int VersionTypeID, string SN, int Index)
        {
            string UpdateFolder = Application.StartupPath + "\\Update";
            //1.创建下载路径
            Directory.CreateDirectory(UpdateFolder);

            //2.创建WebClient实例


            WebClient client = new WebClient();

            //3.发送请求获取要下载的文件
            if (string.IsNullOrEmpty(Url))
            {
                SetState(Index, "未提供");
                return;
            }
            long fileSize;
            WebRequest myreq = WebRequest.Create(Url);
            using (var webRes = myreq.GetResponse())
            {
                // ContentLength is -1 when the server doesn't send a length; any value of 0 or
                // below marks the row unavailable and skips the file without retrying.
                fileSize = webRes.ContentLength;
                if (fileSize <= 0)
                {
                    SetState(Index, "文件不可用…");
                    webRes.Close();
                    return;
                }
            }

            progressBar1.Minimum = 0;
            // The bar's range is the byte count, cast to int, so each read moves it by its own
            // size.
            progressBar1.Maximum = (int)fileSize;
            progressBar1.Step = 1;

            int total = 0;
            SetState(Index, "下载中…");

            Stream _stream = client.OpenRead(Url);
            // The buffer is sized exactly to ContentLength; the loop stops when it is full or when
            // the stream ends early, which clears getData.
            byte[] buffer = new byte[fileSize];

            int toread = buffer.Length;
            int bytesread = 0;
            bool getData = true;

            while (toread > 0)
            {
                // Read can return fewer bytes than asked; e.g. a 10,000-byte file read as 4096,
                // 4096 and 1808 leaves toread at 5904, 1808 and 0.
                int size = _stream.Read(buffer, bytesread, toread);
                if (size == 0)
                {
                    getData = false;
                    break;
                }
                bytesread += size;
                toread -= size;

                //计算已下载大小
                total += size;
                // Keeps Value within Maximum, since assigning a larger value to a ProgressBar
                // throws.
                if (total <= progressBar1.Maximum)
                    progressBar1.Value = total;
                // Whole-kilobyte integer division: 5000 of 10,000 bytes shows "4/9Kb".
                FileSize.Text = bytesread / 1024 + "/" + fileSize / 1024 + "Kb";
            }

            if (getData)
            {
                // FileMode.Create overwrites a pack of the same name left by an earlier run.
                FileStream fs = new FileStream(
                UpdateFolder + "\\" +
                System.IO.Path.GetFileName(Url)
                , FileMode.Create
                , FileAccess.Write);
                fs.Write(buffer, 0, bytesread);
                _stream.Close();
                fs.Close();

                //文件解压
                if (System.IO.Path.GetExtension(Url).ToLower() == ".swz")
                {
                    // The extension test is case-insensitive through ToLower; a pack with any
                    // other extension is only saved in the Update folder.
                    SWZ.SWZCompress.DeCompress(UpdateFolder + "\\" + System.IO.Path.GetFileName(Url), Application.StartupPath);
                }
                else if (System.IO.Path.GetExtension(Url).ToLower() == ".rar")
                {
                    RAR.WinRAR(UpdateFolder + "\\" + System.IO.Path.GetFileName(Url), Application.StartupPath);
                }

                //自动写入 Session 和 SN
                WebConfig wcReg = new WebConfig(Application.StartupPath + @"\web.config");
                int regType = 0;
                string stype = wcReg.GetAppSettings("RegType");
                if (!string.IsNullOrEmpty(stype))
                    regType = int.Parse(stype.Trim());
                // Only RegType 0 takes Session, VersionType and SN from the pack row; a blank SN
                // is replaced by the fixed default string.
                if (regType == 0)
                {
                    wcReg.SetAppSettingsNode("Session", string.IsNullOrEmpty(Session) ? "" : Session);
                    wcReg.SetAppSettingsNode("VersionType", VersionTypeID.ToString());
                    wcReg.SetAppSettingsNode("SN", string.IsNullOrEmpty(SN) ? "0000-0000-0000-0000" : SN);
                    wcReg.Save();
                }
                // The bar is forced full so it ends complete even if the last reads were skipped
                // by the range guard.
                progressBar1.Value = progressBar1.Maximum;
                SetState(Index, "更新成功");
                labCurrentVersion.Text = "当前版本：" + ver;
                // Each successful row reports its version, so after several packs the owner holds
                // the version of the last row handled.
                mainForm.SetVersion(Decimal.Parse(ver));
                try//写入配置版本
                {
                    WebConfig wc = new WebConfig(Application.StartupPath + @"\web.config");
                    // Stores this row's DateAndTime as LastVersionDate in yyyy-MM-dd HH:mm:ss
                    // form; the constructor sends it with the next GetServicePack2 query, and
                    // failures here are ignored.
                    wc.SetAppSettingsNode("LastVersionDate", Convert.ToDateTime(dsUpdates.Tables[0].Rows[Index]["DateAndTime"]).ToString("yyyy-MM-dd HH:mm:ss"));
                    wc.Save();
                }
                catch { }

            }
            else
            {
                // When the stream ends short the row shows "failed", then after a second
                // "retrying", and after two more seconds the whole file is requested again with
                // the same arguments.
                _stream.Close();
                SetState(Index, "下载失败");
                Thread.Sleep(1000);
                SetState(Index, "准备重试");
                Thread.Sleep(2000);
                DownFile(Url, ver, Session, VersionTypeID, SN, Index);
            }
        }
        /// <summary>
        /// Delegate used to re-run SetState on the form's thread through Invoke.
        /// </summary>
        private delegate void SetStateHandler(int Index, string state);

        /// <summary>
        /// 表格绑定在此表上：下载线程在窗口的线程上改行的状态。
        /// </summary>
        private void SetState(int Index, string state)
        {
            // Invoke is synchronous, so the worker waits until the row has changed; on the form's
            // thread the row is written directly and the bound grid shows it.
            if (InvokeRequired)
                Invoke(new SetStateHandler(SetState), Index, state);
            else
                dsUpdates.Tables[0].Rows[Index]["State"] = state;
        }
        /// <summary>
        /// Re-queries the license and acts only when a row comes back; Tip true compares the
        /// service values with web.config and either reports "already latest" or offers to write
        /// them, Tip false writes them silently; any exception is shown in a message box.
        /// </summary>
        private void autoSet(bool Tip)
        {
            try
            {

                DataSet ds = ud.GetLicenseInfo(UpdateSettings.SoftName, UpdateSettings.GetMostlyVersion, UpdateSettings.Version, UpdateSettings.GetHashCode(sys.Adapter.MacAddress));
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    WebConfig wc = new WebConfig(Application.StartupPath + @"\web.config");
                    int regType = 0;
                    string stype = wc.GetAppSettings("RegType");
                    if (!string.IsNullOrEmpty(stype))
                        regType = int.Parse(stype.Trim());

                    // A blank SN becomes the fixed default string and a blank Session stays empty;
                    // SN, VersionTypeID and Session from the service are trimmed.
                    string SN = (string.IsNullOrEmpty(dt.Rows[0]["SN"].ToString()) ? "0000-0000-0000-0000" : dt.Rows[0]["SN"].ToString().Trim());
                    string VersionTypeID = (dt.Rows[0]["VersionTypeID"].ToString().Trim());
                    string Session = (string.IsNullOrEmpty(dt.Rows[0]["Session"].ToString()) ? "" : dt.Rows[0]["Session"].ToString().Trim());
                    // A DBNull SchoolCount becomes "0".
                    string SchoolCount = (dt.Rows[0]["SchoolCount"] == Convert.DBNull ? "0" : dt.Rows[0]["SchoolCount"].ToString());

                    string CfgSN = wc.GetAppSettings("SN").Trim();
                    string CfgType = wc.GetAppSettings("VersionType").Trim();
                    // Config Session and SchoolCount are compared untrimmed, so whitespace around
                    // them counts as a difference.
                    string CfgSession = wc.GetAppSettings("Session");
                    string CfgSchoolCount = wc.GetAppSettings("SchoolCount");

                    if (Tip)
                    {

                        // All four values must match exactly to count as current; any difference
                        // leads to the prompt, which only RegType 0 shows.
                        if (SN == CfgSN
                            && VersionTypeID == CfgType
                            && Session == CfgSession
                            && SchoolCount == CfgSchoolCount)
                        {
                            MessageBox.Show("您的版本已是最新版本。", "提示：", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            if (regType == 0)
                            {
                                // Yes writes the service values into web.config; SchoolCount is
                                // written only when not empty.
                                if (MessageBox.Show("您是正式用户，但并没有配置注册信息，是否现在配置？", "提示：", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                                {

                                    wc.SetAppSettingsNode("Session", Session);
                                    wc.SetAppSettingsNode("VersionType", VersionTypeID);
                                    wc.SetAppSettingsNode("SN", SN);
                                    if (!string.IsNullOrEmpty(SchoolCount))
                                        wc.SetAppSettingsNode("SchoolCount", SchoolCount);
                                    wc.Save();
                                    MessageBox.Show("配置完成。", "提示：", MessageBoxButtons.OK);
                                }
                            }

                        }
                    }
                    else
                    {
                        // Without Tip, RegType 0 gets the same values written with no prompt.
                        if (regType == 0)
                        {
                            //自动写入
                            wc.SetAppSettingsNode("Session", Session);
                            wc.SetAppSettingsNode("VersionType", VersionTypeID);
                            wc.SetAppSettingsNode("SN", SN);
                            if (!string.IsNullOrEmpty(SchoolCount))
                                wc.SetAppSettingsNode("SchoolCount", SchoolCount);
                            wc.Save();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Backs up the assembly, logs the machine, checks the adapter and registration, then
        /// starts the download thread.
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            // The button stays disabled for the rest of the form's life, even when the check below
            // returns early.
            btnDownload.Enabled = false;

            Directory.CreateDirectory(updatePath);
            // Overwrites any earlier backup; the constructor restores from this copy if the bin
            // assembly goes missing.
            File.Copy(binPath + UpdateSettings.DllName, updatePath + "~" + UpdateSettings.DllName, true);
            try
            {
                CyvaTor.softreg.UpdateService2012 service = new CyvaTor.softreg.UpdateService2012();
                service.Url = UpdateSettings.DefaultUrl;
                // Sends machine, adapter, CPU and registration details to the update log; any
                // failure is ignored so the download still proceeds.
                service.InsertUpdateLog(sys.SystemName, sys.Adapter.Name, sys.Adapter.MacAddress + "{" + sys.Adapter.Physical + "}", UpdateSettings.GetHashCode(sys.Adapter.MacAddress), sys.Adapter.PNPDeviceID, sys.Adapter.NetConnectionID, sys.Adapter.Index, sys.SoftName, sys.VersionID, sys.VersionTypeID.ToString(), sys.CpuID, sys.CpuName, IsRegUser ? 1 : 0);
            }
            catch { }

            int regType = 0;
            WebConfig wc = new WebConfig(Application.StartupPath + @"\web.config");
            string stype = wc.GetAppSettings("RegType");
            if (!string.IsNullOrEmpty(stype))
                regType = int.Parse(stype.Trim());
            // With RegType 0, an adapter whose Physical flag is false stops the download before
            // the thread starts.
            if (regType == 0 && !sys.Adapter.Physical)
            {
                MessageBox.Show(string.Format("发现不合法的配置，请与{0}官方联系！", UpdateSettings.SoftName), "提示：", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Trial users get a notice, but the download goes ahead.
            if (regType == 0 && !IsRegUser)
                MessageBox.Show("亲爱的试用用户，感谢您关注我们的共享软件！", "提示：", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            try
            {
                // The catch only covers creating and starting the thread; exceptions thrown inside
                // DownFiles are not caught here.
                down = new Thread(new ThreadStart(DownFiles));
                down.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "出错：", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


        }

        /// <summary>
        /// If the worker is alive, pauses it while asking; Yes ends it and lets the form close, No
        /// resumes it and cancels the close.
        /// </summary>
        private void UpdateForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (down != null && down.IsAlive)
            {
                down.Suspend();
                if (MessageBox.Show("正在下载更新，确定关闭？", "提示：", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {
                        // 挂起的线程不能 Abort（出错且仍挂起），先恢复它。
                        down.Resume();
                        down.Abort();
                    }
                    catch { }
                    // On every path where the form closes, the owner resets its version display,
                    // clears UpdateWindow and restarts timer1.
                    mainForm.SetVersion();
                    mainForm.UpdateWindow = false;
                    mainForm.timer1.Start();
                }
                else
                {
                    down.Resume();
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

        /// <summary>
        /// The Remark cell wraps only while its row is taller than the template height of 23, so a
        /// user-enlarged row shows the full text.
        /// </summary>
        private void dataGridView1_RowHeightChanged(object sender, DataGridViewRowEventArgs e)
        {
            DataGridViewCell changeCell = dataGridView1.Rows[e.Row.Index].Cells["Remark"];
            if (dataGridView1.Rows[e.Row.Index].Height > dataGridView1.RowTemplate.Height)
                changeCell.Style.WrapMode = DataGridViewTriState.True;
            else
                changeCell.Style.WrapMode = DataGridViewTriState.False;
        }

        /// <summary>
        /// Returns true only for an HTTP 200 answer; other statuses, errors and timeouts give
        /// false, e.g. Timeout 30 waits up to 30,000 ms.
        /// </summary>
        public bool WebState(string Url, int Timeout)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(Url);
                webRequest.Timeout = Timeout * 1000;
                webRequest.CookieContainer = new CookieContainer();
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                if (webResponse.StatusCode == HttpStatusCode.OK)
                {
                    webResponse.Close();
                    return true;
                }
                else
                {
                    webResponse.Close();
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The waiting window is shown modally on its own thread, so the constructor keeps running
        /// while it is up.
        /// </summary>
        private void ShowMsg()
        {
            msgThread = new Thread(new ThreadStart(_ShowMsg));
            msgThread.Start();
        }

        private void _ShowMsg()
        {
            msg.ShowDialog();
            msg.WindowState = FormWindowState.Normal;
            ShowWindowAsync(msg.Handle, WS_SHOWNORMAL);
            SetForegroundWindow(msg.Handle);
            this.Activate();
        }

        /// <summary>
        /// Called from the constructor's failure path and its finally block, and twice in Load, so
        /// it can run on a window that is already closed; IsClose is set before Close.
        /// </summary>
        private void CloseMsg()
        {
            if (msg != null)
            {
                msg.IsClose = true;
                msg.Close();
            }
        }
    }
}

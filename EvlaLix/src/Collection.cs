using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace EvlaLix
{
    /// <summary>
    /// 采集：collects the client's settings that BrowserPlugins.GetConfig reads (UserName,
    /// Password, AreaCode, Mode) and saves them to config.config beside the assembly.
    /// </summary>
    public class Collection : Form
    {
        /// <summary>
        /// Read once when the form is built. save_Click replaces its rows and writes this same
        /// table back, so the file keeps its column order.
        /// </summary>
        private DataTable config = BrowserPlugins.GetConfig();
        private TableLayoutPanel panel;
        private Label lblUserName;
        private TextBox userName;
        private Label lblPassword;
        private TextBox password;
        private Label lblAreaCode;
        private TextBox areaCode;
        private Label lblMode;
        private NumericUpDown mode;
        private Button btnSave;

        public Collection(SHDocVw.WebBrowser webBrowser)
        {
            InitializeComponent();
            mshtml.HTMLDocument doc = webBrowser == null ? null : webBrowser.Document as mshtml.HTMLDocument;
            this.Text = "采集" + (doc == null ? "" : " - " + doc.location.host);
            // Only the first row is used. With no rows, every field keeps its empty default.
            DataRow row = config.Rows.Count > 0 ? config.Rows[0] : null;
            if (row != null)
            {
                this.userName.Text = row["UserName"] as string;
                this.password.Text = row["Password"] as string;
                this.areaCode.Text = row["AreaCode"] as string;
                // Mode must hold an int, or the cast throws. The value must also lie within the
                // control's default range of 0 to 100, or setting Value throws.
                this.mode.Value = row["Mode"] == DBNull.Value ? 0 : (int)row["Mode"];
            }
        }

        private void InitializeComponent()
        {
            this.panel = new TableLayoutPanel();
            this.lblUserName = new Label();
            this.userName = new TextBox();
            this.lblPassword = new Label();
            this.password = new TextBox();
            this.lblAreaCode = new Label();
            this.areaCode = new TextBox();
            this.lblMode = new Label();
            this.mode = new NumericUpDown();
            this.btnSave = new Button();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            this.panel.ColumnCount = 2;
            this.panel.Dock = DockStyle.Fill;
            this.panel.Name = "panel";
            this.panel.Controls.Add(this.lblUserName);
            this.panel.Controls.Add(this.userName);
            this.panel.Controls.Add(this.lblPassword);
            this.panel.Controls.Add(this.password);
            this.panel.Controls.Add(this.lblAreaCode);
            this.panel.Controls.Add(this.areaCode);
            this.panel.Controls.Add(this.lblMode);
            this.panel.Controls.Add(this.mode);
            this.lblUserName.Text = "用户名";
            this.lblUserName.AutoSize = true;
            this.lblUserName.Name = "lblUserName";
            this.userName.Dock = DockStyle.Fill;
            this.userName.Name = "userName";
            this.lblPassword.Text = "密码";
            this.lblPassword.AutoSize = true;
            this.lblPassword.Name = "lblPassword";
            this.password.PasswordChar = '*';
            this.password.Dock = DockStyle.Fill;
            this.password.Name = "password";
            this.lblAreaCode.Text = "地区代码";
            this.lblAreaCode.AutoSize = true;
            this.lblAreaCode.Name = "lblAreaCode";
            this.areaCode.Dock = DockStyle.Fill;
            this.areaCode.Name = "areaCode";
            this.lblMode.Text = "模式";
            this.lblMode.AutoSize = true;
            this.lblMode.Name = "lblMode";
            this.mode.Dock = DockStyle.Fill;
            this.mode.Name = "mode";
            this.btnSave.Text = "保存";
            this.btnSave.Dock = DockStyle.Bottom;
            this.btnSave.Name = "btnSave";
            this.btnSave.Click += new EventHandler(this.save_Click);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.btnSave);
            this.AcceptButton = this.btnSave;
            this.ClientSize = new Size(300, 160);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "Collection";
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void save_Click(object sender, EventArgs e)
        {
            // Clearing first keeps the file at exactly one row, the row the constructor reads
            // back. Values go in by position: UserName, Password, AreaCode, Mode.
            config.Rows.Clear();
            config.Rows.Add(userName.Text, password.Text, areaCode.Text, (int)mode.Value);
            string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            config.WriteXml(Path.Combine(filePath, "config.config"));
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }
    }
}

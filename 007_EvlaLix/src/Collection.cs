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
        private DataTable config = BrowserPlugins.GetConfig();
        private TextBox userName = new TextBox();
        private TextBox password = new TextBox();
        private TextBox areaCode = new TextBox();
        private NumericUpDown mode = new NumericUpDown();

        public Collection(SHDocVw.WebBrowser webBrowser)
        {
            mshtml.HTMLDocument doc = webBrowser == null ? null : webBrowser.Document as mshtml.HTMLDocument;
            Text = "采集" + (doc == null ? "" : " - " + doc.location.host);
            password.PasswordChar = '*';
            DataRow row = config.Rows.Count > 0 ? config.Rows[0] : null;
            if (row != null)
            {
                userName.Text = row["UserName"] as string;
                password.Text = row["Password"] as string;
                areaCode.Text = row["AreaCode"] as string;
                mode.Value = row["Mode"] is int ? (int)row["Mode"] : 0;
            }
            TableLayoutPanel panel = new TableLayoutPanel();
            panel.ColumnCount = 2;
            panel.Dock = DockStyle.Fill;
            AddRow(panel, "用户名", userName);
            AddRow(panel, "密码", password);
            AddRow(panel, "地区代码", areaCode);
            AddRow(panel, "模式", mode);
            Button save = new Button();
            save.Text = "保存";
            save.Dock = DockStyle.Bottom;
            save.Click += new EventHandler(save_Click);
            Controls.Add(panel);
            Controls.Add(save);
            AcceptButton = save;
            ClientSize = new Size(300, 160);
            StartPosition = FormStartPosition.CenterScreen;
        }

        private static void AddRow(TableLayoutPanel panel, string label, Control box)
        {
            Label l = new Label();
            l.Text = label;
            l.AutoSize = true;
            box.Dock = DockStyle.Fill;
            panel.Controls.Add(l);
            panel.Controls.Add(box);
        }

        private void save_Click(object sender, EventArgs e)
        {
            config.Rows.Clear();
            config.Rows.Add(userName.Text, password.Text, areaCode.Text, (int)mode.Value);
            string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            config.WriteXml(Path.Combine(filePath, "config.config"));
            DialogResult = DialogResult.OK;
        }
    }
}

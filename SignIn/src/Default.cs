/*
 * Loads the settings row from the database into the shared static Config, then fills the form's
 * controls from Config. Saving runs the other way: controls go into Config first, then two update
 * calls write them to the database. A third button opens the update form as a modal dialog.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace SignIn
{
    /// <summary>
    /// 主窗体：签到设置（App_Data\db.mdb 的 Config 表）与更新升级
    /// </summary>
    public partial class Default : Form
    {
        public Default()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 窗体载入时读取设置；读不出时报错并显示 Config 的默认值
        /// </summary>
        private void Default_Load(object sender, EventArgs e)
        {
            try
            {
                // The argument 1 matches the last argument of both update calls in btnSave_Click,
                // so the same row is read and written.
                ShowConfig(db.Config.GetConfig(1));
            }
            catch (Exception ex)
            {
                // If ShowConfig failed partway, Config keeps the fields already copied, and those
                // are shown with its earlier values.
                ShowConfig(null);
                MessageBox.Show("出错：" + ex.Message);
            }
        }

        /// <summary>
        /// 把设置行填入 Config 并显示；读不到设置时显示 Config 的默认值
        /// </summary>
        /// <param name="dt">db.Config.GetConfig 的结果</param>
        private void ShowConfig(DataTable dt)
        {
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                Config.ServiceUrl = dr["ServiceUrl"].ToString();
                Config.UserName = dr["UserName"].ToString();
                Config.Password = dr["Password"].ToString();
                // Flags are stored as integers, and any nonzero value counts as true.
                Config.AutoLogin = Convert.ToInt32(dr["AutoLogin"]) != 0;
                Config.PortName = dr["PortName"].ToString();
                Config.BaudRate = Convert.ToInt32(dr["BaudRate"]);
                Config.ShowPhoto = Convert.ToInt32(dr["ShowPhoto"]) != 0;
                chkRePwd.Checked = Convert.ToInt32(dr["RePwd"]) != 0;
            }
            // This runs even when there is no row, so the controls always show whatever Config
            // holds.
            txtServiceUrl.Text = Config.ServiceUrl;
            txtUserName.Text = Config.UserName;
            txtPassword.Text = Config.Password;
            chkAutoLogin.Checked = Config.AutoLogin;
            txtPortName.Text = Config.PortName;
            txtBaudRate.Text = Config.BaudRate.ToString();
            chkShowPhoto.Checked = Config.ShowPhoto;
        }

        /// <summary>
        /// “保存”按钮：设置放入 Config 并写入 db.mdb（不记住密码时不保存密码）
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                Config.ServiceUrl = txtServiceUrl.Text;
                Config.UserName = txtUserName.Text;
                Config.Password = txtPassword.Text;
                Config.AutoLogin = chkAutoLogin.Checked;
                Config.PortName = txtPortName.Text;
                // Non-numeric text makes int.Parse throw. The fields above are already in Config,
                // but nothing is written to the database.
                Config.BaudRate = int.Parse(txtBaudRate.Text);
                Config.ShowPhoto = chkShowPhoto.Checked;
                // With RePwd unchecked, an empty password is stored, while Config.Password keeps
                // the typed one in memory.
                db.Config.UpdateConfigTran(Config.ServiceUrl, Config.UserName, chkRePwd.Checked ? Config.Password : "", chkRePwd.Checked ? 1 : 0, Config.AutoLogin ? 1 : 0, 1);
                db.Config.UpdateConfigTran(Config.PortName, Config.BaudRate, Config.ShowPhoto ? 1 : 0, 1);
                MessageBox.Show("保存成功！");
            }
            catch (Exception ex)
            {
                MessageBox.Show("出错：" + ex.Message);
            }
        }

        /// <summary>
        /// “检查更新”按钮：打开更新升级窗体
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            Update frm = new Update();
            frm.Exit = true;
            // ShowDialog blocks until the update form closes.
            frm.ShowDialog(this);
        }
    }
}

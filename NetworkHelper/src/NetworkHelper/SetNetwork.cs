using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace NetworkHelper
{
    /// <summary>
    /// 设置一个网络连接的静态 IP：地址、子网掩码、网关和 DNS，用 netsh 应用到该连接。
    /// </summary>
    public partial class SetNetwork : Form
    {
        /// <summary>
        /// Must be set before the form is shown: Load uses it to find the connection and both netsh
        /// commands use it as the connection name.
        /// </summary>
        public string NetworkName;

        public SetNetwork()
        {
            InitializeComponent();
        }

        private void SetNetwork_Load(object sender, EventArgs e)
        {
            this.Text = "设置静态IP - " + NetworkName;
            foreach (Network network in Networks.GetNetworks())
            {
                // Only the first IPv4 address, mask, gateway and DNS are shown. If no connection
                // matches, the boxes stay empty.
                if (network.Name == NetworkName)
                {
                    txtIp.Text = network.Ip.Length > 0 ? network.Ip[0] : "";
                    txtSubmask.Text = network.Submask.Length > 0 ? network.Submask[0] : "";
                    txtGateway.Text = network.Gateway.Length > 0 ? network.Gateway[0] : "";
                    txtDns.Text = network.Dns.Length > 0 ? network.Dns[0] : "";
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty box becomes "none", which clears the gateway or static DNS; otherwise
                // the gateway gets metric 1 and the DNS registers as primary.
                string gateway = txtGateway.Text.Trim() == "" ? "none" : txtGateway.Text.Trim() + " gwmetric=1";
                string dns = txtDns.Text.Trim() == "" ? "none" : txtDns.Text.Trim() + " register=primary";
                string result = Netsh(string.Format("interface ip set address name=\"{0}\" source=static addr={1} mask={2} gateway={3}", NetworkName, txtIp.Text.Trim(), txtSubmask.Text.Trim(), gateway));
                // DNS is set only after the address step succeeds; the first non-null result is
                // the one reported.
                if (result == null)
                {
                    result = Netsh(string.Format("interface ip set dns name=\"{0}\" source=static addr={1}", NetworkName, dns));
                }
                if (result != null)
                {
                    MessageBox.Show("设置失败：" + result);
                    return;
                }
                MessageBox.Show("设置成功！");
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("设置失败：" + ex.Message);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 运行 netsh，成功返回 null，否则返回它的输出。
        /// </summary>
        private string Netsh(string arguments)
        {
            Process p = new Process();
            p.StartInfo.FileName = "netsh";
            p.StartInfo.Arguments = arguments;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            // Output is read to the end before WaitForExit, since waiting first can block once the
            // redirected pipe fills.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            int code = p.ExitCode;
            p.Close();
            // Only stdout is captured. Any non-zero exit counts as failure, even when the trimmed
            // output is empty.
            return code == 0 ? null : output.Trim();
        }
    }
}

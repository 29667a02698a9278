/*
 * Fills a list box with the names of the connections returned by Networks.GetNetworks when the
 * form loads, and opens a SetNetwork dialog for the chosen name when the set button is clicked.
 * For each connection, the load handler takes the first IP, subnet mask, gateway and DNS entry. It
 * uses an empty string when an array is null or empty, and collects these values with the name in
 * a fresh StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace NetworkHelper
{
    public partial class IpTransferTool : Form
    {
        public IpTransferTool()
        {
            InitializeComponent();
        }

        private void IpTransferTool_Load(object sender, EventArgs e)
        {
            StringBuilder networkinfo = new StringBuilder();

            List<Network> networks = Networks.GetNetworks();

            foreach (Network network in networks)
            {
                networkinfo = new StringBuilder();
                string ip = "";
                string submask = "";
                string gateway = "";
                string dns = "";
                if (network.Ip == null)
                    ip = "";
                else if (network.Ip.Length > 0)
                    ip = network.Ip[0];

                if (network.Submask == null)
                    submask = "";
                else if (network.Submask.Length > 0)
                    submask = network.Submask[0];

                if (network.Gateway == null)
                    gateway = "";
                else if (network.Gateway.Length > 0)
                    gateway = network.Gateway[0];

                if (network.Dns == null)
                    dns = "";
                else if (network.Dns.Length > 0)
                    dns = network.Dns[0];

                lbxNetwork.Items.Add(network.Name);

                networkinfo.AppendLine(network.Name);
                networkinfo.AppendLine(ip);
                networkinfo.AppendLine(submask);
                networkinfo.AppendLine(gateway);
                networkinfo.AppendLine(dns);
            }
        }
        private void btnSet_Click(object sender, EventArgs e)
        {
            // Text gives the selected item's text, so an empty or whitespace-only value counts as
            // no selection and shows the prompt instead of the dialog.
            object lbSel = lbxNetwork.Text;
            if (lbSel != null && lbSel.ToString().Trim() != "")
            {
                SetNetwork setform = new SetNetwork();
                setform.NetworkName = lbSel.ToString();
                setform.ShowDialog();
            }
            else
            {
                MessageBox.Show("请选择网络连接！");
            }
        }

        private void btnPort_Click(object sender, EventArgs e)
        {
        }
    }
}

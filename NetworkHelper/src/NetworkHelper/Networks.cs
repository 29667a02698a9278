using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NetworkHelper
{
    /// <summary>
    /// 一个网络连接：名称、IPv4 地址、子网掩码、网关、DNS 及是否自动获取（DHCP）。
    /// </summary>
    public class Network
    {
        public string Name;
        public string[] Ip;
        public string[] Submask;
        public string[] Gateway;
        public string[] Dns;
        public bool DHCPEnabled;
    }

    /// <summary>
    /// Snapshot of the machine's adapters, IPv4 only; each call queries the system again, so
    /// results reflect the moment of the call.
    /// </summary>
    public class Networks
    {
        /// <summary>
        /// 本机的网络连接（不含回环与隧道）。
        /// </summary>
        public static List<Network> GetNetworks()
        {
            List<Network> networks = new List<Network>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Loopback and tunnel adapters are excluded, so every returned entry is a
                // connection that netsh can be pointed at by name.
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback || ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                {
                    continue;
                }
                IPInterfaceProperties properties = ni.GetIPProperties();
                List<string> ip = new List<string>();
                List<string> submask = new List<string>();
                List<string> gateway = new List<string>();
                List<string> dns = new List<string>();
                // Ip and Submask are filled in the same pass, so Submask[i] is the mask of Ip[i]
                // and both arrays always have equal length.
                foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
                {
                    // IPv6 entries are dropped; any array may be empty when the adapter has no
                    // IPv4 value of that kind.
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip.Add(address.Address.ToString());
                        submask.Add(address.IPv4Mask.ToString());
                    }
                }
                foreach (GatewayIPAddressInformation address in properties.GatewayAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        gateway.Add(address.Address.ToString());
                    }
                }
                foreach (System.Net.IPAddress address in properties.DnsAddresses)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        dns.Add(address.ToString());
                    }
                }
                Network network = new Network();
                network.Name = ni.Name;
                network.Ip = ip.ToArray();
                network.Submask = submask.ToArray();
                network.Gateway = gateway.ToArray();
                network.Dns = dns.ToArray();
                // Supports is checked first because GetIPv4Properties throws on an interface
                // without IPv4; && skips the call there and reports false.
                network.DHCPEnabled = ni.Supports(NetworkInterfaceComponent.IPv4) && properties.GetIPv4Properties().IsDhcpEnabled;
                networks.Add(network);
            }
            return networks;
        }
    }
}

using System.Net.NetworkInformation;

namespace UpdateQuadaNex
{
    /// <summary>
    /// 取得本机网卡信息
    /// </summary>
    class AdapterInfo
    {
        /// <summary>
        /// Plain data filled by LocalAdapter. Physical only classifies the interface type.
        /// </summary>
        public class Adapter
        {
            public string MacAddress;
            public string Name;
            public bool Physical;
            public string PNPDeviceID;
            public string NetConnectionID;
            public int Index;
        }

        /// <summary>
        /// 第一块已连接、有物理地址的非回环网卡。
        /// </summary>
        public Adapter LocalAdapter
        {
            get
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
                    // Skips loopback interfaces, interfaces that are not Up, and those with an
                    // empty physical address.
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback || ni.OperationalStatus != OperationalStatus.Up || mac.Length == 0)
                    {
                        continue;
                    }
                    Adapter adapter = new Adapter();
                    string[] hex = new string[mac.Length];
                    for (int i = 0; i < mac.Length; i++)
                    {
                        // Two uppercase hex digits per byte, joined by ':', e.g.
                        // 00:1A:2B:3C:4D:5E.
                        hex[i] = mac[i].ToString("X2");
                    }
                    adapter.MacAddress = string.Join(":", hex);
                    adapter.Name = ni.Description;
                    // Only Ethernet, GigabitEthernet and Wireless80211 count. Any other type that
                    // passes the filter is returned with Physical false.
                    adapter.Physical = ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet || ni.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet || ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211;
                    adapter.PNPDeviceID = ni.Id;
                    adapter.NetConnectionID = ni.Name;
                    IPv4InterfaceProperties ipv4 = ni.GetIPProperties().GetIPv4Properties();
                    // Index is 0 when the interface has no IPv4 properties.
                    adapter.Index = ipv4 == null ? 0 : ipv4.Index;
                    return adapter;
                }
                // Returns null when no interface qualifies.
                return null;
            }
        }
    }
}

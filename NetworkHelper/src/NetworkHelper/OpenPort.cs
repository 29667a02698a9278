using System;
using NetFwTypeLib;

namespace NetworkHelper
{
    /// <summary>
    /// Windows 防火墙：为所有程序打开一个端口（例外），通过 HNetCfg.FwMgr。
    /// </summary>
    public class OpenPort
    {
        public static void GloballyOpenPort(string name, int port, NET_FW_SCOPE_ scope, NET_FW_IP_PROTOCOL_ protocol, NET_FW_IP_VERSION_ ipVersion)
        {
            // The rule is only applied by the final Add to the current profile, so every property
            // must be set before that line.
            INetFwMgr mgr = (INetFwMgr)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr"));
            INetFwOpenPort openPort = (INetFwOpenPort)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWOpenPort"));
            openPort.Name = name;
            openPort.Port = port;
            openPort.Scope = scope;
            openPort.Protocol = protocol;
            openPort.IpVersion = ipVersion;
            openPort.Enabled = true;
            mgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(openPort);
        }
    }
}

// Stand-in for the Windows Firewall interop types (Interop.NetFwTypeLib.dll, made from hnetcfg.dll's type
// library): only the types and members that NetHelper's OpenPort uses. The firewall objects themselves are
// COM classes (HNetCfg.FwMgr, HNetCfg.FWOpenPort) that only Windows provides.
namespace NetFwTypeLib
{
    public enum NET_FW_SCOPE_
    {
        NET_FW_SCOPE_ALL = 0
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6
    }

    public enum NET_FW_IP_VERSION_
    {
        NET_FW_IP_VERSION_ANY = 2
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwProfile
    {
        INetFwOpenPorts GloballyOpenPorts { get; }
    }

    public interface INetFwOpenPorts
    {
        void Add(INetFwOpenPort port);
    }

    public interface INetFwOpenPort
    {
        string Name { get; set; }
        int Port { get; set; }
        NET_FW_SCOPE_ Scope { get; set; }
        NET_FW_IP_PROTOCOL_ Protocol { get; set; }
        NET_FW_IP_VERSION_ IpVersion { get; set; }
        bool Enabled { get; set; }
    }
}

using System;
using System.Data;
using System.DirectoryServices;

namespace TelveTor
{
    /// <summary>
    /// One virtual directory as IIS 6 keeps it in its metabase (an IIsWebVirtualDir under a site's root).
    /// </summary>
    class VirtualDirectory
    {
        public string Name;
        public string Path;
        public string DefaultDoc;
        public bool AccessRead;
        public bool AccessScript;
        public bool AccessWrite;
        public string AnonymousUserName;
        public string AnonymousUserPass;
        public string AppFriendlyName;
    }

    /// <summary>
    /// IIS 6 virtual directories of one site, through the metabase's ADSI paths IIS://host/W3SVC/siteId/root.
    /// </summary>
    class IISManager
    {
        private string _Host;
        private long _SiteID;
        private DirectoryEntry _Root;

        public IISManager(string host, long siteId)
        {
            _Host = host;
            _SiteID = siteId;
        }

        public void Connect()
        {
            _Root = new DirectoryEntry(string.Format("IIS://{0}/W3SVC/{1}/root", _Host, _SiteID));
        }

        public void Close()
        {
            _Root.Close();
        }

        /// <summary>
        /// Adds the directory under the site root as its own application, with the given rights and account.
        /// </summary>
        public void Create(VirtualDirectory vd)
        {
            DirectoryEntry entry = _Root.Children.Add(vd.Name, "IIsWebVirtualDir");
            entry.Properties["Path"][0] = vd.Path;
            entry.Properties["DefaultDoc"][0] = vd.DefaultDoc;
            entry.Properties["AccessRead"][0] = vd.AccessRead;
            entry.Properties["AccessScript"][0] = vd.AccessScript;
            entry.Properties["AccessWrite"][0] = vd.AccessWrite;
            entry.Properties["AnonymousUserName"][0] = vd.AnonymousUserName;
            entry.Properties["AnonymousUserPass"][0] = vd.AnonymousUserPass;
            entry.Invoke("AppCreate", true);
            entry.Properties["AppFriendlyName"][0] = vd.AppFriendlyName;
            entry.CommitChanges();
            _Root.CommitChanges();
        }

        public void Delete(string name)
        {
            DirectoryEntry entry = _Root.Children.Find(name, "IIsWebVirtualDir");
            entry.Invoke("AppDelete", null);
            _Root.Children.Remove(entry);
            _Root.CommitChanges();
        }

        public bool Exists(string name)
        {
            return DirectoryEntry.Exists(_Root.Path + "/" + name);
        }

        /// <summary>
        /// The sites of the local IIS: Name is the site's description, Value its ID.
        /// </summary>
        public static DataTable GetWebSite()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Value");
            DirectoryEntry root = new DirectoryEntry("IIS://localhost/W3SVC");
            foreach (DirectoryEntry site in root.Children)
            {
                if (site.SchemaClassName == "IIsWebServer")
                    dt.Rows.Add(site.Properties["ServerComment"][0].ToString(), site.Name);
            }
            root.Close();
            return dt;
        }
    }
}

/*
 * Binds to one IIS web site and manages its root path and virtual directories. The constructor
 * reads the IIS major version from the registry and keeps it in _iismajor, which every instance
 * method checks. At 7 or above they use the Microsoft.Web.Administration API, keyed by the site
 * name the constructor resolved. Below 7 they use the ADSI metabase through DirectoryEntry and the
 * IISManager helper, keyed by the numeric site id. The constructor also reads the site's port and
 * protocol. GetSites is static and lists the sites on the server without an instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.Web.Administration;
using System.DirectoryServices;
using Microsoft.Win32;

namespace TelveTor
{
    class ServerManager
    {
        #region 参数

        /// <summary>
        /// Port of the site's first binding, read once in the constructor.
        /// </summary>
        private int _Port;

        public int Port
        {
            get { return _Port; }
        }

        private string _Protocol;

        public string Protocol
        {
            get { return _Protocol; }
        }

        //IIS版本号
        private decimal _iismajor;

        //站点名字
        private string _SiteName;

        //站点ID(iis6.0)
        private long _SiteID;

        //IIS6.0操作类
        private IISManager iis;

        #endregion

        /// <summary>
        /// SiteID is the numeric IIS site id, as given in the Value column of GetSites on IIS 7 and
        /// later. On that path the id is turned into a name, because the later Sites[...] lookups
        /// use the name.
        /// </summary>
        public ServerManager(long SiteID)
        {
            _iismajor = GetIISMajor();
            if (_iismajor >= 7)
            {
                Microsoft.Web.Administration.ServerManager Servermanager = new Microsoft.Web.Administration.ServerManager();

                // Sites is searched by Id one site at a time, and the search stops at the first
                // match.
                for (int i = 0; i < Servermanager.Sites.Count; i++)
                    if (Servermanager.Sites[i].Id == SiteID)
                    {
                        _SiteName = Servermanager.Sites[i].Name;
                        break;
                    }

                // Only the first binding is read, so a site with several bindings reports the port
                // and protocol of Bindings[0].
                Binding binding = Servermanager.Sites[_SiteName].Bindings[0];
                // BindingInformation has the form "ip:port:host". The port sits between the last two
                // colons (an IPv6 address has colons of its own), so "*:8080:" and
                // "192.168.0.5:8080:www.example" both give 8080.
                string[] parts = binding.BindingInformation.Split(':');
                _Port = GetInt(parts[parts.Length - 2]);
                _Protocol = binding.Protocol;
                _SiteID = SiteID;
            }
            else
            {
                // The children of W3SVC whose schema class is IIsWebServer are sites. Their Name
                // is the numeric id, and ServerComment holds the display name.
                DirectoryEntry root = new DirectoryEntry("IIS://localhost/W3SVC");
                foreach (DirectoryEntry  site  in root.Children)
                {
                    if (site.SchemaClassName == "IIsWebServer")
                    {
                        if (site.Name != null && site.Name.Trim() != "")
                        {
                            if (site.Name.Trim() == SiteID.ToString())
                            {
                                PropertyCollection propertyCol = site.Properties;
                                _SiteName = propertyCol["ServerComment"][0].ToString();
                                // The matched entry is closed here because break skips the Close
                                // call at the end of the loop.
                                site.Close();
                                break;
                            }
                        }
                    }
                    site.Close();
                }
                root.Close();

                // iis is set only on this branch, and the IIS 6 paths of the other methods use it.
                iis = new IISManager("127.0.0.1", SiteID);
                root = new DirectoryEntry("IIS://localhost/W3SVC/" + SiteID);
                PropertyCollection propertyCol2 = root.Properties;

                // ServerBindings entries have the form "ip:port:host", so element [1] is the port:
                // ":80:" gives 80. int.Parse throws if that part is not numeric. The protocol is
                // fixed to http.
                this._Port = int.Parse(propertyCol2["ServerBindings"][0].ToString().Split(':')[1]);
                root.Close();
                _Protocol = "http";
                _SiteID = SiteID;
            }
        }

        //获取服务器中IIS站点列表
        public static System.Data.DataTable GetSites()
        {
            // On IIS 7 and later, each row holds a site's name in Name and its numeric Id in
            // Value. Older versions return whatever table IISManager.GetWebSite builds.
            System.Data.DataTable dt = new System.Data.DataTable();

            // A static method has no _iismajor, so it reads the version with the static twin of
            // GetIISMajor.
            if (GetIISMajorVersion() >= 7)
            {
                dt.Columns.Add("Name");
                dt.Columns.Add("Value");

                Microsoft.Web.Administration.ServerManager Servermanager = new Microsoft.Web.Administration.ServerManager();
                System.Data.DataRow dr;
                for (int i = 0; i < Servermanager.Sites.Count; i++)
                {
                    dr = dt.NewRow();

                    dr["Name"] = Servermanager.Sites[i].Name;
                    dr["Value"] = Servermanager.Sites[i].Id;
                    dt.Rows.Add(dr);
                }
            }
            else
            {
                dt = IISManager.GetWebSite();
            }
            return dt;
        }

        //创建虚拟目录
        public void CreateVirtualDir(string VirtualName, string TargetDirPath)
        {
            if (_iismajor >= 7)
            {
                // Adds an application at "/"+VirtualName that points at TargetDirPath. The new
                // application is written to the IIS configuration only when CommitChanges runs.
                Microsoft.Web.Administration.ServerManager Servermanager = new Microsoft.Web.Administration.ServerManager();
                Servermanager.Sites[_SiteName].Applications.Add("/" + VirtualName, TargetDirPath);
                Servermanager.CommitChanges();
            }
            else
            {
                // The anonymous account name and password are copied from the site's root node, so
                // the new directory runs under the same anonymous identity. It gets read and
                // script access but no write access, and Default.aspx as its default document.
                iis.Connect();
                //获取根目录中的User和password
                DirectoryEntry root = new DirectoryEntry("IIS://127.0.0.1/W3SVC/" + _SiteID + "/root");

                PropertyCollection propertyCol = root.Properties;
                string UserName = propertyCol["AnonymousUserName"].Value.ToString();
                string Password = propertyCol["AnonymousUserPass"].Value.ToString();
                root.Close();
                root.Dispose();

                VirtualDirectory vd = new VirtualDirectory();
                vd.Name = VirtualName;
                vd.Path = TargetDirPath;
                vd.DefaultDoc = "Default.aspx";
                vd.AccessRead = true;
                vd.AccessScript = true;
                vd.AccessWrite = false;
                vd.AnonymousUserName = UserName;
                vd.AnonymousUserPass = Password;
                vd.AppFriendlyName = string.Format("{0}{1}{2}",UnXml.ChineseName,UnXml.VersionYear,UnXml.TypeName);
                iis.Create(vd);
                iis.Close();
            }
        }

        //删除指定虚拟目录
        public void DeleteVirtualDir(string VirtualName)
        {
            if (_iismajor >= 7)
            {
                Microsoft.Web.Administration.ServerManager Servermanager = new Microsoft.Web.Administration.ServerManager();
                // The application is looked up by path, and it is removed and committed only when
                // the lookup returns something. A missing name therefore changes nothing.
                Application app = Servermanager.Sites[_SiteName].Applications["/" + VirtualName];
                if (app != null)
                { Servermanager.Sites[_SiteName].Applications.Remove(app); Servermanager.CommitChanges(); }
            }
            else
            {
                iis.Connect();
                iis.Delete(VirtualName);
                iis.Close();
            }
        }

        //修改站点根目录
        public void ChangesSiteRoot(string TargetDirPath)
        {
            if (_iismajor >= 7)
            {
                Microsoft.Web.Administration.ServerManager Servermanager = new Microsoft.Web.Administration.ServerManager();
                // The first application's first virtual directory is treated as the site root,
                // which is the same pair GetSiteRootPath reads.
                Servermanager.Sites[_SiteName].Applications[0].VirtualDirectories[0].PhysicalPath = TargetDirPath;
                Servermanager.CommitChanges();
            }
            else
            {
                //获取根目录中的User和password
                DirectoryEntry root = new DirectoryEntry("IIS://127.0.0.1/W3SVC/" + _SiteID + "/root");
                PropertyCollection propertyCol = root.Properties;
                string UserName = propertyCol["AnonymousUserName"].Value.ToString();
                string Password = propertyCol["AnonymousUserPass"].Value.ToString();
                // On IIS 6 the site root is the "path" property of the W3SVC/<id>/root node. It is
                // saved by CommitChanges.
                propertyCol["path"].Value = TargetDirPath;
                root.CommitChanges();
                root.Close();
                root.Dispose();
            }
        }

        //检测是否是子目录
        public bool IsVirtualDir(string VirtualName)
        {
            if (_iismajor >= 7)
            {
                Microsoft.Web.Administration.ServerManager Servermanager = new Microsoft.Web.Administration.ServerManager();
                // VirtualName is given without a leading slash: "bbs" is looked up as "/bbs".
                Application app = Servermanager.Sites[_SiteName].Applications["/" + VirtualName];
                if (app != null)
                {
                    return true;
                }
                else return false;
            }
            else
            {
                #region  检查目录是否存在

                // The existence check runs between Connect and Close on iis, following the pattern
                // of CreateVirtualDir and DeleteVirtualDir.
                iis.Connect();
                //是否存在
                bool isEx = iis.Exists(VirtualName);
                iis.Close();

                if (isEx)
                {
                    return true;
                }
                else
                {
                    return false;
                }

                #endregion
            }
        }

        //获取站点根目录
        public string GetSiteRootPath()
        {
            string path = "";
            if (_iismajor >= 7)
            {
                Microsoft.Web.Administration.ServerManager Servermanager = new Microsoft.Web.Administration.ServerManager();
                path = Servermanager.Sites[_SiteName].Applications[0].VirtualDirectories[0].PhysicalPath;
            }
            else
            {

                DirectoryEntry root = new DirectoryEntry("IIS://127.0.0.1/W3SVC/" + _SiteID + "/root");

                PropertyCollection propertyCol = root.Properties;

                // Reads the same root node property that ChangesSiteRoot writes.
                path = propertyCol["path"].Value.ToString();

                root.Close();
                root.Dispose();
            }

            return path;
        }

        //获取IIS主版本
        private decimal GetIISMajor()
        {
            string path = @"SYSTEM\CurrentControlSet\Services\W3SVC\Parameters";

            RegistryKey Key = Registry.LocalMachine;
            RegistryKey subkey = Key.OpenSubKey(path);
            // MajorVersion defaults to 0 when the value is absent, which sends every method down
            // the IIS 6 branches.
            object result = subkey.GetValue("MajorVersion", 0);
            subkey.Close();
            Key.Close();
            return Convert.ToDecimal(result);
        }

        //返回IIS端口号
        private int GetInt(string Str)
        {  //获取字符串数字   
            // FindNumber returns -1 when it finds no digits, and that is mapped to 0, so "8080"
            // gives 8080 and "" gives 0.
            Str = FindNumber(Str).ToString();
            if (Str.Trim() == "") Str = "0";
            if (Str == "-1") Str = "0";
            return Convert.ToInt32(Str);
        }

        //- 数字转化
        private int FindNumber(string Str)
        {
            // Keeps every numeric character and drops the rest. A leading '-' is kept as the sign.
            // Examples: "a8b0" gives 80, "-1x2" gives -12, and null or blank input gives -1.
            string num = null;
            if (Str != null && Str.Trim() != "")
            {
                Str = Str.Trim();
                if (Str.Length != 0)
                {
                    if (Str.Substring(0, 1) == "-")
                    {
                        for (int i = 1; i < Str.Length; i++)
                        {
                            if (Char.IsNumber(Str, i))
                            {
                                num += Str.Substring(i, 1);
                            }
                        }
                        // The sign is put back in front of the digits collected after it.
                        num = "-" + num;
                    }
                    else
                    {
                        for (int i = 0; i < Str.Length; i++)
                        {
                            if (Char.IsNumber(Str, i))
                            {
                                num += Str.Substring(i, 1);
                            }
                        }
                    }
                }
            }
            else
            {
                num = "-1";
            }
            if (num == null)
            {
                num = "-1";
            }
            return Convert.ToInt32(num);
        }

        //获取IIS主版本
        public static decimal GetIISMajorVersion()
        {
            // Reads the same registry value as GetIISMajor, and is callable without an instance.
            string path = @"SYSTEM\CurrentControlSet\Services\W3SVC\Parameters";

            RegistryKey Key = Registry.LocalMachine;
            RegistryKey subkey = Key.OpenSubKey(path);
            object result = subkey.GetValue("MajorVersion", 0);
            subkey.Close();
            Key.Close();
            return Convert.ToDecimal(result);
        }
    }
}

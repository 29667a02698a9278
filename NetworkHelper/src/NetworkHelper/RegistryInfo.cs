/*
 * Builds a table of installed programs by scanning the current user's Software registry key for
 * subkeys whose names start with any of the given prefixes. For each match it reads the UnXmlPath
 * and Version values and, if an app.config exists in a bin folder beside that path, the Port and
 * ServiceName stored there. Each row also gets a type code (2 for SWTraining names, 1 otherwise)
 * and an Access flag from IsAccess. GetServiceName maps a type code and version string, such as
 * the Type and Version columns built here, to a fixed service name.
 */
using System;
using System.Text;// 注意自己添加此命名空间
using Microsoft.Win32;
using System.IO;
using System.Data;
using System.Xml;

namespace NetworkHelper
{
    public class RegistryInfo
    {
        /// <summary> 查询某个软件的注册表的UninstallString </summary>
        /// <param name="name">软件名称</param>
        /// <returns></returns>
        public static DataTable GetSoftInfo(string name)
        {
            // Column names here are the keys every row assignment below uses, so renaming one
            // means changing the matching dr[...] lines too.
            DataTable dt = new DataTable("db");
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Path", typeof(string));
            dt.Columns.Add("Type", typeof(int));
            dt.Columns.Add("Version", typeof(string));
            dt.Columns.Add("Port", typeof(int));
            dt.Columns.Add("ServiceName", typeof(string));
            dt.Columns.Add("IsAccess", typeof(bool));

            RegistryKey regKey = Registry.CurrentUser;
            // The second argument opens the key for writing; OpenSubKey returns null when Software
            // does not exist, which the check below guards against.
            RegistryKey softwareKey = regKey.OpenSubKey("Software", true);
            if (softwareKey != null)
            { //能成功获取。
                //获取所有子项
                string[] subKeys = softwareKey.GetSubKeyNames();

                // Name is a semicolon-separated list of prefixes, matched case-insensitively. For
                // example, "QuadaNex;SWTraining" matches "QuadaNex7.1" and "SWTraining2.0". An
                // empty segment, as from a trailing ";", matches every subkey.
                string[] nameArr = name.Split(';');
                foreach (string keyName in subKeys)
                { //得到所有的项名，通过项名获取里面的卸载子项名
                    // Set when any prefix matches; the inner loop stops at the first match, so a
                    // subkey that matches several prefixes still yields only one row.
                    bool IsFind = false;
                    foreach (string n in nameArr)
                    {
                        if (keyName.StartsWith(n, StringComparison.CurrentCultureIgnoreCase))
                        {
                            IsFind = true;
                            break;
                        }
                    }
                    if (IsFind)
                    {
                        // Opened read-only and closed right after both values are read, so the
                        // open handle does not outlive this iteration.
                        RegistryKey key = softwareKey.OpenSubKey(keyName);
                        object unXmlPath = key.GetValue("UnXmlPath");
                        object version = key.GetValue("Version");
                        key.Close();

                        DataRow dr = dt.NewRow();
                        dr["Name"] = keyName;
                        // Keeps only the folder of UnXmlPath and adds a trailing backslash, for
                        // example "D:\Soft\Un.xml" becomes "D:\Soft\"; a missing value gives "",
                        // which the app.config lookup below relies on.
                        dr["Path"] = unXmlPath == null ? "" : Path.GetDirectoryName(unXmlPath.ToString()) + "\\";
                        // The 2/1 codes are the same type values GetServiceName switches on.
                        dr["Type"] = keyName.StartsWith("SWTraining", StringComparison.CurrentCultureIgnoreCase) ? 2 : 1;
                        // A missing Version becomes "0", which matches no case in GetServiceName
                        // and so maps to an empty service name.
                        dr["Version"] = version == null ? "0" : version.ToString();
                        // The name is trimmed and lower-cased because IsAccess compares exact
                        // lower-case strings, for example "QuadaNex7.1" becomes "quadanex7.1" and
                        // returns false.
                        dr["IsAccess"] = IsAccess(keyName.Trim().ToLower());

                        //查找端口和ServiceName
                        int port = 0;
                        string serviceName = "";
                        try
                        {
                            string path = dr["Path"].ToString();
                            // When Path is "", this becomes the relative "bin\app.config",
                            // resolved against the process's current directory.
                            string appConfig = path + "bin\\app.config";
                            if (System.IO.File.Exists(appConfig))
                            {
                                DataSet ds = new DataSet();
                                // DTDs are ignored and no resolver is set, so reading the file
                                // fetches nothing outside it.
                                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                                using (XmlReader reader = XmlReader.Create(appConfig, readerSettings)) ds.ReadXml(reader);
                                // ReadXml infers tables from the XML layout; the first inferred
                                // table must have Port and ServiceName columns. Any exception
                                // here, including a missing table or column, lands in the empty
                                // catch and leaves the values already set.
                                DataTable d = ds.Tables[0];
                                if (d != null && d.Rows.Count > 0)
                                {
                                    // Convert.ToInt32 parses the text value; if it is not a number
                                    // the catch leaves port at 0 and serviceName at "".
                                    port = Convert.ToInt32(d.Rows[0]["Port"]);
                                    serviceName = d.Rows[0]["ServiceName"].ToString();
                                }
                            }
                            else
                            {
                                port = 0;
                            }
                        }
                        catch { }
                        // Port and ServiceName are set after the try, so every matched subkey
                        // still gets a row even when app.config is absent or unreadable.
                        dr["Port"] = port;
                        dr["ServiceName"] = serviceName;

                        dt.Rows.Add(dr);
                    }
                }
            }
            softwareKey.Close();
            regKey.Close();
            return dt;
        }

        /// <summary>
        /// Only the listed pairs return a name: type 1 covers versions 6.0 through 7.1 and type 2
        /// covers 1.0 through 2.2. For example, type 2 with "2.1" gives "forSWT2Sql", while any
        /// other type or version gives "".
        /// </summary>
        public static string GetServiceName(int type, string version)
        {
            string serviceName = "";

            // Versions are compared as exact strings, so "7.10" or " 7.1" do not match "7.1".
            if (type == 1)
            { //学校
                switch (version)
                {
                    case "6.0":
                        serviceName = "for2007";
                        break;
                    case "6.1":
                        serviceName = "for2008Course";
                        break;
                    case "6.2":
                        serviceName = "forCS";
                        break;
                    case "6.3":
                        serviceName = "for2008Ac";
                        break;
                    case "7.0":
                        serviceName = "for2009Ac";
                        break;
                    case "7.1":
                        serviceName = "for2009Sql";
                        break;
                }
            }
            else if (type == 2)
            { //培训软件
                switch (version)
                {
                    case "1.0":
                        serviceName = "forSWTraining1.0Ac";
                        break;
                    case "1.1":
                        serviceName = "forSWTraining1.0Sql";
                        break;
                    case "1.2":
                        serviceName = "forSWTraining_Major1.0Sql";
                        break;
                    case "2.0":
                        serviceName = "forSWT2Ac";
                        break;
                    case "2.1":
                        serviceName = "forSWT2Sql";
                        break;
                    case "2.2":
                        serviceName = "forSWT2_2Ac";
                        break;
                }
            }
            return serviceName;
        }
        /// <summary>
        /// 是否是Access数据库
        /// </summary>
        /// <param name="softName"></param>
        /// <returns></returns>
        public static bool IsAccess(string softName)
        {
            // Defaults to true, so only the six exact lower-case names below return false; any
            // other name, including unknown programs, counts as Access.
            bool IsAccess = true;
            switch (softName)
            {
                case "quadanex6.0":
                    IsAccess = false;
                    break;
                case "quadanex6.1":
                    IsAccess = false;
                    break;
                case "quadanex6.2":
                    IsAccess = false;
                    break;
                case "quadanex7.1":
                    IsAccess = false;
                    break;
                case "swtraining1.1":
                    IsAccess = false;
                    break;
                case "swtraining2.1":
                    IsAccess = false;
                    break;
            }
            return IsAccess;
        }
    }
}

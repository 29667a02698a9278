using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using TelveTor;

namespace Install
{
    /// <summary>
    /// Writes the install log as XML. It lists every file, folder, shortcut and registry entry
    /// recorded in Run's lists.
    /// </summary>
    class UnInstallData
    {
        public static void Save()
        {
            DataSet ds = GetDataSet();
            DataTable dt = ds.Tables["Base"];
            DataRow row = dt.NewRow();
            // Base gets exactly one row, and its ProgramsPath is left unset.
            dt.Rows.Add(row);
            dt = ds.Tables["Files"];
            for (int i = 0; i < Run.InstallFiles.Count; i++)
            {
                row = dt.NewRow();
                row["Path"] = Run.InstallFiles[i];
                dt.Rows.Add(row);
            }
            dt = ds.Tables["Dirs"];
            for (int i = 0; i < Run.InstallDirs.Count; i++)
            {
                row = dt.NewRow();
                row["Path"] = Run.InstallDirs[i];
                dt.Rows.Add(row);
            }
            dt = ds.Tables["DesktopShortcuts"];
            for (int i = 0; i < Run.DesktopShortcuts.Count; i++)
            {
                row = dt.NewRow();
                row["Path"] = Run.DesktopShortcuts[i];
                dt.Rows.Add(row);
            }
            dt = ds.Tables["ProgramsShortcuts"];
            for (int i = 0; i < Run.ProgramsShortcuts.Count; i++)
            {
                row = dt.NewRow();
                row["Path"] = Run.ProgramsShortcuts[i];
                dt.Rows.Add(row);
            }
            dt = ds.Tables["RegistryKeys"];
            for (int i = 0; i < Run.RegistryKeys.Count; i++)
            {
                RegistryKeyInfo rki = Run.RegistryKeys[i];
                row = dt.NewRow();
                row["Type"] = GetRegistryTypeString(rki.Type);
                row["ParentPath"] = rki.ParentPath;
                row["Key"] = rki.Key;
                // True marks a registry value and false marks a key.
                row["Value"] = rki.KeyOrValue == KeyOrValue.Value ? true : false;
                dt.Rows.Add(row);
            }
            // TargetPath ends with a backslash, so the log is written inside the install folder.
            // Any earlier log there is overwritten.
            ds.WriteXml(Run.TargetPath + "Install_Log.config");
        }

        /// <summary>
        /// Unknown types fall back to HKEY_CURRENT_USER, the same string as the explicit case.
        /// </summary>
        static string GetRegistryTypeString(RegistryType rt)
        {
            switch (rt)
            {
                case RegistryType.HKEY_CLASSES_ROOT:
                    return "HKEY_CLASSES_ROOT";
                case RegistryType.HKEY_CURRENT_CONFIG:
                    return "HKEY_CURRENT_CONFIG";
                case RegistryType.HKEY_CURRENT_USER:
                    return "HKEY_CURRENT_USER";
                case RegistryType.HKEY_LOCAL_MACHINE:
                    return "HKEY_LOCAL_MACHINE";
                case RegistryType.HKEY_USERS:
                    return "HKEY_USERS";
                default:
                    return "HKEY_CURRENT_USER";
            }
        }

        /// <summary>
        /// Table and column names become the element names in the written XML, so renaming one
        /// changes the log's layout.
        /// </summary>
        static DataSet GetDataSet()
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();

            dt.TableName = "Base";
            dt.Columns.Add("ProgramsPath", typeof(string));
            ds.Tables.Add(dt);

            dt = new DataTable();
            dt.TableName = "Files";
            dt.Columns.Add("Path", typeof(string));
            ds.Tables.Add(dt);

            dt = new DataTable();
            dt.TableName = "Dirs";
            dt.Columns.Add("Path", typeof(string));
            ds.Tables.Add(dt);

            dt = new DataTable();
            dt.TableName = "DesktopShortcuts";
            dt.Columns.Add("Path", typeof(string));
            ds.Tables.Add(dt);

            dt = new DataTable();
            dt.TableName = "ProgramsShortcuts";
            dt.Columns.Add("Path", typeof(string));
            ds.Tables.Add(dt);

            dt = new DataTable();
            dt.TableName = "RegistryKeys";
            dt.Columns.Add("Type", typeof(string));
            dt.Columns.Add("ParentPath", typeof(string));
            dt.Columns.Add("Key", typeof(string));
            dt.Columns.Add("Value", typeof(bool));
            ds.Tables.Add(dt);

            return ds;
        }
    }

    class InstallerTools
    {
        /// <summary>
        /// Walks DirName recursively. Recursion is null on the first call and afterwards holds the
        /// path relative to DirName, such as "a\b". A file x.dll found there is added as
        /// "a\b\x.dll". Each folder is added to dirs before its contents are walked, so parents
        /// always come before children.
        /// </summary>
        public static void GetFileSys(string DirName, string Recursion, List<string> dirs, List<string> files)
        {
            string tempRecursion = "";
            DirectoryInfo dirInfo = null;
            if (Recursion == null)
            {
                dirInfo = new DirectoryInfo(DirName);
            }
            else
            {
                // With an empty DirName, Recursion is used as a path of its own, relative to the
                // current directory.
                if (DirName != "")
                {
                    tempRecursion = Recursion;
                    dirInfo = new DirectoryInfo(DirName + "\\" + Recursion);
                }
                else
                {
                    tempRecursion = Recursion;
                    dirInfo = new DirectoryInfo(Recursion);
                }
            }

            // Throws if the folder does not exist, and nothing in this method catches the
            // exception.
            FileSystemInfo[] fileInfo = dirInfo.GetFileSystemInfos();

            foreach (FileSystemInfo temInfo in fileInfo)
            {
                if (temInfo is FileInfo)
                {
                    FileInfo tempFileInfo = (FileInfo)temInfo;
                    if (tempRecursion != "")
                    {
                        files.Add(tempRecursion + "\\" + tempFileInfo.Name);
                    }
                    else
                    {
                        files.Add(tempFileInfo.Name);
                    }
                }
                else
                {
                    DirectoryInfo tempDirInfo = (DirectoryInfo)temInfo;
                    if (tempRecursion != "")
                    {
                        dirs.Add(tempRecursion + "\\" + tempDirInfo.Name);
                        GetFileSys(DirName, tempRecursion + "\\" + tempDirInfo.Name, dirs, files);
                    }
                    else
                    {
                        dirs.Add(tempDirInfo.Name);
                        GetFileSys(DirName, tempDirInfo.Name, dirs, files);
                    }
                }
            }
        }

        /// <summary>
        /// InstallerPath stores the full TargetPath, and GetDriverName later reads its first
        /// character.
        /// </summary>
        public static void WriteRegistryKey()
        {
            RegistryKey Key = Registry.CurrentUser.CreateSubKey("software\\QuameTia_IEBHO5.0");
            Key.SetValue("InstallerPath", Run.TargetPath);
            Key.Close();

            {
                // Value names under User Agent\Post Platform are added to the browser's user-agent
                // string, so only the name matters and the data is empty. Both the plain path and
                // the 5.0 Internet Settings path are written. HKLM writes need administrator
                // rights, and without them CreateSubKey throws.
                Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\User Agent\\Post Platform");
                Key.SetValue("LANTEBEX 5.0", "");
                Key.Close();
                Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\5.0\\User Agent\\Post Platform");
                Key.SetValue("LANTEBEX 5.0", "");
                Key.Close();
            }

            {
                // This key lists the program among the installed programs in Windows. DisplayIcon
                // and UninstallString both point to files inside TargetPath.
                Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\QuameTia_IEBHO5.0");
                Key.SetValue("DisplayIcon", Run.TargetPath + "Master.exe");
                Key.SetValue("DisplayName", "麦田客户端控件v5.0");
                Key.SetValue("UninstallString", Run.TargetPath + "UnInstall.exe");
                Key.Close();
            }
        }
    }
}

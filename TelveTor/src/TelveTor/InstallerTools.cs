/*
 * Static uninstall helpers that run SQL, drop the installed database, end a running program by its
 * executable path, and remove registry entries. DeleteDatabase first runs KillDatabaseProcesses to
 * end the database's sessions, then drops the database through ExecuteSql against master.
 * DeleteRegistryKey and DeleteRun both read names from the static UnXml members, so those members
 * must be loaded before either is called.
 */
using System;
using System.Data.SqlClient;
using System.Threading;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using Gui.Wizard;

using TelveTor;

namespace TelveTor
{
    /// <summary>
    /// 安装工具的静态类
    /// </summary>
    class InstallerTools
    {
        /// <summary>
        /// 执行Sql
        /// </summary>
        /// <param name="ConnString">连接字符串</param>
        /// <param name="DatabaseName">数据库名称</param>
        /// <param name="Sql">Sql语句</param>
        static public void ExecuteSql(String ConnString, String DatabaseName, String Sql)
        {
            // The using block disposes the connection even if Open or ChangeDatabase throws before
            // the try is reached.
            using (SqlConnection Connection = new SqlConnection(ConnString))
            {
                SqlCommand sqlCommand = new SqlCommand(Sql, Connection);
                sqlCommand.Connection.Open();
                // The SQL runs in DatabaseName, not in the database named by the connection
                // string.
                sqlCommand.Connection.ChangeDatabase(DatabaseName);
                try
                {
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception Ex)
                {
                    throw (Ex);
                }
                finally
                {
                    sqlCommand.Connection.Close();
                }
            }
        }

        /// <summary>
        /// 删除完成后的清理工作  ///清理LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run中的值
        /// </summary>
        static private void DeleteRun()
        {
            // Removes the "{SoftName}{VersionID}Update" value from the machine-wide Run key, so
            // the updater no longer starts at logon.
            RegistryKey rLM = Registry.LocalMachine;
            RegistryKey r = rLM.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

            if (r.GetValue(String.Format("{0}{1}Update", UnXml.SoftName, UnXml.VersionID)) != null)
            {
                r.DeleteValue(String.Format("{0}{1}Update", UnXml.SoftName, UnXml.VersionID), false);
            }

            r.Close();
            rLM.Close();
        }

        /// <summary>
        /// 杀进程
        /// </summary>
        /// <param name="path">进程路径</param>
        static public void KillProcess(String path)
        {
            // Paths are compared case-insensitively, and only the first matching process is ended.
            Process[] ps = Process.GetProcesses();
            foreach (Process p in ps)
            {
                try
                {
                    // Reading MainModule throws for processes this one can't inspect; the catch
                    // skips those processes.
                    if (p.MainModule.FileName.ToLower() == path.ToLower())
                    {
                        p.Kill();
                        p.WaitForExit();
                        p.Close();
                        // Waits two seconds after the process exits, then returns without checking
                        // any further processes.
                        Thread.Sleep(2000);
                        return;
                    }
                }
                catch { continue; }
            }
        }

        /// <summary>
        /// 删除注册表
        /// </summary>
        static public void DeleteRegistryKey()
        {
            List<RegistryKeyInfo> rkis = UnXml.RegistryKeys;
            for (int i = 0; i < rkis.Count; i++)
            {
                RegistryKeyInfo rki = rkis[i];
                // Each entry names a hive, a parent path and a key. CreateSubKey opens the parent,
                // or creates it if it is missing, with write access so that the delete can run.
                RegistryKey registryKey = GetRegistryType(rki.Type);
                registryKey = registryKey.CreateSubKey(rki.ParentPath);
                if (rki.KeyOrValue == KeyOrValue.SubKey)
                {
                    // Passing false means a missing subkey is ignored instead of throwing.
                    registryKey.DeleteSubKey(rki.Key, false);
                }
                else
                {
                    // The value is deleted only when present, because DeleteValue without a flag
                    // throws on a missing name.
                    if (registryKey.GetValue(rki.Key) != null) registryKey.DeleteValue(rki.Key);
                }
                registryKey.Close();
            }
        }

        /// <summary>
        /// 获得注册表类型
        /// </summary>
        /// <param name="rt">注册表类型</param>
        /// <returns>注册表类型</returns>
        static public RegistryKey GetRegistryType(RegistryType rt)
        {
            switch (rt)
            {
                case RegistryType.HKEY_CLASSES_ROOT: return Registry.ClassesRoot;
                case RegistryType.HKEY_CURRENT_USER: return Registry.CurrentUser;
                case RegistryType.HKEY_LOCAL_MACHINE: return Registry.LocalMachine;
                case RegistryType.HKEY_USERS: return Registry.Users;
                case RegistryType.HKEY_CURRENT_CONFIG: return Registry.CurrentConfig;
                // An unrecognised hive falls back to HKEY_LOCAL_MACHINE.
                default: return Registry.LocalMachine;
            }
        }

        /// <summary>
        /// 删除数据库
        /// </summary>
        /// <param name="ConnString">连接字符串</param>
        static public void DeleteDatabase(String ConnString)
        {
            try
            {
                KillDatabaseProcesses(ConnString);
                SqlConnection sqlCn = new SqlConnection(ConnString);
                // The target is the database named in the connection string. It is escaped twice:
                // a'b]c becomes N'a''b]c' as a string literal and [a'b]]c] as an identifier. The
                // drop runs from master because a database can't be dropped while connected to it.
                String Sql = String.Format("IF  EXISTS (SELECT name FROM dbo.sysdatabases WHERE name = N'{0}') DROP DATABASE [{1}]", sqlCn.Database.Replace("'", "''"), sqlCn.Database.Replace("]", "]]"));
                ExecuteSql(ConnString, "master", Sql);
            }
            catch
            {

            }

        }
        // why do i need to kill processes...
        // in case:
        // Server: Msg 3702, Level 16, State 4, Line 1
        // Cannot drop database "TransactionDB_TEST" because it is currently in use.
        // Server: Msg 3013, Level 16, State 1, Line 1
        // DROP DATABASE is terminating abnormally.
        static bool KillDatabaseProcesses(String ConnString)
        {
            using (SqlConnection sqlCn = new SqlConnection(ConnString))
            {
                sqlCn.Open();
                string dbName = sqlCn.Database;
                // The batch switches to master and runs KillSPid only if that procedure exists
                // there. Otherwise it does nothing and still returns true.
                using (SqlCommand cmd = new SqlCommand("use master; if exists(select 1 from sysobjects where name='KillSPid' and type='p') exec KillSPid @dbname", sqlCn))
                {
                    cmd.Parameters.AddWithValue("@dbname", dbName);
                    try
                    {
                        cmd.ExecuteNonQuery();
                        return true;
                    }
                    catch
                    {
                        // A failed call returns false, but DeleteDatabase ignores the result and
                        // attempts the drop anyway.
                        return false;
                    }
                }
            }
        }
    }
}

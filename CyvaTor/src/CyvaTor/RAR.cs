/*
 * Extracts a RAR archive by running a Rar.exe written out of the program's resources into an
 * Update folder beside the executable. It also reads the uninstall command recorded for an
 * installed WinRAR from the machine registry.
 */
using System.IO;
using CyvaTor.Properties;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CyvaTor
{
    public class RAR
    {
        public static void WinRAR(string RarPath, string ToPath)
        {
            string dir = Application.StartupPath + @"\Update";
            DirectoryInfo di = new DirectoryInfo(dir);
            di.Create();
            // The resource is written only when Rar.exe is absent, so an existing copy in the
            // folder is reused as is.
            if (!File.Exists(dir + @"\Rar.exe"))
            {
                byte[] rar = Properties.Resources.Rar;
                FileStream fs = new FileStream(dir + @"\Rar.exe", FileMode.OpenOrCreate, FileAccess.Write);
                fs.Write(rar, 0, rar.Length);
                fs.Close();

            }
            DirectoryInfo di2 = new DirectoryInfo(ToPath);
            di2.Create();
            Process unrar = new Process();
            unrar.StartInfo.FileName = dir + @"\Rar.exe";
            // Both paths are wrapped in quotes so paths with spaces stay single arguments; the
            // call blocks until the process exits.
            unrar.StartInfo.Arguments = string.Format("x -inul -y {0} {1}", "\"" + RarPath + "\"", "\"" + ToPath + "\"");
            unrar.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            unrar.Start();
            unrar.WaitForExit();
            unrar.Close();
        }

        public static object GetInstallPath()
        {
            string keyRoute = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\WinRAR archiver";
            RegistryKey localMachine = Registry.LocalMachine;
            RegistryKey key = localMachine.OpenSubKey(keyRoute);
            object value = null;
            if (key != null)
            {
                // Returns null both when the uninstall key is missing and when it lacks an
                // UninstallString value.
                value = key.GetValue("UninstallString", null);
                key.Close();
                localMachine.Close();
            }
            return value;
        }
    }
}

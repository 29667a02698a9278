/*
 * Builds shortcut paths from the names in Config, creates the shortcuts that point either into
 * Run.TargetPath or at a local web address, and deletes them again. GetPath gives each entry's
 * .lnk location, either on the desktop or in a start-menu folder named by Config.ProgramsText.
 * CreateProgramsShortcut and CreateDesktopShortcut choose targets. The one-argument CreateShortcut
 * works out the main target from Config.DesktopShortcutType and Run.RunEnvionment. Every path ends
 * at the four-argument overload, which writes the file. The delete methods recompute paths through
 * GetPath, and DeleteProgramsShortcut relies on Run.ProgramsPath, which CreateProgramsShortcut
 * sets.
 */
using System;
using System.Data;
using System.IO;
using Install;
using TelveTor;

namespace IxtaRex
{
    /// <summary>
    /// Creates and removes the shortcuts made during install. Each created path is recorded in
    /// Run.DesktopShortcuts or Run.ProgramsShortcuts.
    /// </summary>
    internal class Shortcut
    {
        /// <summary>
        /// Returns null when the configured name for that entry is empty, and every caller skips
        /// null. The main start-menu entry reuses the desktop shortcut name, and the ProgramsManger
        /// entry takes its name from Config.ProgramsCassini.
        /// </summary>
        public static string GetPath(ShortcutType ps)
        {
            string path = null;
            // Read once and used as the folder name in every start-menu case; it is not checked
            // for emptiness the way the entry names are.
            string ProgramsText = Config.ProgramsText;
            switch (ps)
            {
                // For example, a DeskTopText of "Client" gives "<Desktop>\Client.lnk".
                case ShortcutType.DesktopText:
                    if (!string.IsNullOrEmpty(Config.DeskTopText))
                        path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + "\\" + Config.DeskTopText + ".lnk";
                    break;
                case ShortcutType.ProgramsText:
                    // With ProgramsText "Tools" and DeskTopText "Client", this gives
                    // "<Programs>\Tools\Client.lnk".
                    if (!string.IsNullOrEmpty(Config.DeskTopText))
                        path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs) + "\\" + ProgramsText + "\\" + Config.DeskTopText + ".lnk";
                    break;
                case ShortcutType.ProgramsUpdate:
                    if (!string.IsNullOrEmpty(Config.ProgramsUpdate))
                        path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs) + "\\" + ProgramsText + "\\" + Config.ProgramsUpdate + ".lnk";
                    break;
                case ShortcutType.ProgramsNetwork:
                    if (!string.IsNullOrEmpty(Config.ProgramsNetwork))
                        path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs) + "\\" + ProgramsText + "\\" + Config.ProgramsNetwork + ".lnk";
                    break;
                case ShortcutType.ProgramsManger:
                    if (!string.IsNullOrEmpty(Config.ProgramsCassini))
                        path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs) + "\\" + ProgramsText + "\\" + Config.ProgramsCassini + ".lnk";
                    break;
                case ShortcutType.ProgramsHelp:
                    if (!string.IsNullOrEmpty(Config.ProgramsHelp))
                        path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs) + "\\" + ProgramsText + "\\" + Config.ProgramsHelp + ".lnk";
                    break;
                case ShortcutType.ProgramsUnInstall:
                    if (!string.IsNullOrEmpty(Config.ProgramsUnInstall))
                        path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs) + "\\" + ProgramsText + "\\" + Config.ProgramsUnInstall + ".lnk";
                    break;


            }
            // A ShortcutType without a case above leaves path null, which callers treat like an
            // unconfigured name.
            return path;
        }

        /// <summary>
        /// Declares the WebServer table up front so that ReadXml with IgnoreSchema fills only the
        /// Port, VirtualPath and Path columns and ignores every other element in app.config.
        /// </summary>
        private static DataSet AppConfig()
        {
            DataSet ds = new DataSet();

            DataTable dt = new DataTable("WebServer");
            // Port is typed as an integer, so an app.config value of 80 reads back through
            // ToString as "80", the string the Cassini address compares against.
            dt.Columns.Add("Port", System.Type.GetType("System.Int32"));
            dt.Columns.Add("VirtualPath", System.Type.GetType("System.String"));
            dt.Columns.Add("Path", System.Type.GetType("System.String"));
            ds.Tables.Add(dt);
            return ds;
        }

        public static void CreateProgramsShortcut()
        {
            string ProgramsText = Config.ProgramsText;
            // The start-menu folder is created before any shortcut is saved into it. Its path is
            // kept in Run.ProgramsPath so DeleteProgramsShortcut can remove it later.
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs) + "\\" + ProgramsText;
            // CreateDirectory does nothing when the folder already exists, so a repeat install
            // does not fail here.
            System.IO.Directory.CreateDirectory(path);
            Run.ProgramsPath = path;

            string FilePath = "";
            // A DesktopShortcutType of 0 makes the main entry open the local site address; any
            // other value makes it open Config.DesktopShortcutFileName. With 0 under Cassini, the
            // only main entry is the manager program.
            if (Config.DesktopShortcutType == 0)
            {
                // With type 0 and an environment that is neither Cassini nor IIS, no main entry is
                // created at all.
                if (Run.RunEnvionment == RunEnvionment.Cassini)
                {
                    FilePath = Shortcut.GetPath(ShortcutType.ProgramsManger);
                    if (!string.IsNullOrEmpty(FilePath))
                    {
                        // Target and icon are the same executable, so the shortcut shows that
                        // program's own icon.
                        Shortcut.CreateShortcut(FilePath, Run.TargetPath + "bin\\MTSManger.exe", Run.TargetPath + "bin\\MTSManger.exe", "");
                        Run.ProgramsShortcuts.Add(FilePath);
                    }
                }
                else if (Run.RunEnvionment == RunEnvionment.IIS)
                {
                    // The one-argument overload is used so that the IIS entry opens the site
                    // address built from ServerManager.
                    FilePath = Shortcut.GetPath(ShortcutType.ProgramsText);
                    if (!string.IsNullOrEmpty(FilePath))
                    {
                        Shortcut.CreateShortcut(FilePath);
                        Run.ProgramsShortcuts.Add(FilePath);
                    }
                }
            }
            else
            {
                if (Run.RunEnvionment == RunEnvionment.Cassini)
                {
                    // Cassini with a nonzero type gets two main entries, the configured file and
                    // the manager program.
                    FilePath = Shortcut.GetPath(ShortcutType.ProgramsText);
                    if (!string.IsNullOrEmpty(FilePath))
                    {
                        Shortcut.CreateShortcut(FilePath, Run.TargetPath + Config.DesktopShortcutFileName, Run.TargetPath + Config.DesktopShortcutFileName, "");
                        Run.ProgramsShortcuts.Add(FilePath);
                    }

                    FilePath = Shortcut.GetPath(ShortcutType.ProgramsManger);
                    if (!string.IsNullOrEmpty(FilePath))
                    {
                        Shortcut.CreateShortcut(FilePath, Run.TargetPath + "bin\\MTSManger.exe", Run.TargetPath + "bin\\MTSManger.exe", "");
                        Run.ProgramsShortcuts.Add(FilePath);
                    }
                }
                else
                {
                    // Every environment other than Cassini, IIS included, gets only the configured
                    // file here.
                    FilePath = Shortcut.GetPath(ShortcutType.ProgramsText);
                    if (!string.IsNullOrEmpty(FilePath))
                    {
                        Shortcut.CreateShortcut(FilePath, Run.TargetPath + Config.DesktopShortcutFileName, Run.TargetPath + Config.DesktopShortcutFileName, "");
                        Run.ProgramsShortcuts.Add(FilePath);
                    }
                }
            }
            // The remaining four entries do not depend on the type or environment; each is made
            // only when its name is configured.
            FilePath = Shortcut.GetPath(ShortcutType.ProgramsUpdate);
            if (!string.IsNullOrEmpty(FilePath))
            {
                Shortcut.CreateShortcut(FilePath, Run.TargetPath + "update.exe", Run.TargetPath + "update.exe", "");
                Run.ProgramsShortcuts.Add(FilePath);
            }

            FilePath = Shortcut.GetPath(ShortcutType.ProgramsNetwork);
            if (!string.IsNullOrEmpty(FilePath))
            {
                Shortcut.CreateShortcut(FilePath, Run.TargetPath + "NetHelper.exe", Run.TargetPath + "NetHelper.exe", "");
                Run.ProgramsShortcuts.Add(FilePath);
            }

            FilePath = Shortcut.GetPath(ShortcutType.ProgramsHelp);
            if (!string.IsNullOrEmpty(FilePath))
            {
                // The help file gets its icon from Images\Help.ico rather than from the target.
                Shortcut.CreateShortcut(FilePath, Run.TargetPath + "Help.chm", Run.TargetPath + "Images\\Help.ico", "");
                Run.ProgramsShortcuts.Add(FilePath);
            }

            FilePath = Shortcut.GetPath(ShortcutType.ProgramsUnInstall);
            if (!string.IsNullOrEmpty(FilePath))
            {
                Shortcut.CreateShortcut(FilePath, Run.TargetPath + "UnInstall.exe", Run.TargetPath + "UnInstall.exe", "");
                Run.ProgramsShortcuts.Add(FilePath);
            }
        }

        public static void CreateDesktopShortcut()
        {
            // Uses the same one-argument overload as the IIS main entry, so the desktop link
            // follows the same type and environment rules.
            string FilePath = Shortcut.GetPath(ShortcutType.DesktopText);
            if (!string.IsNullOrEmpty(FilePath))
            {
                Shortcut.CreateShortcut(FilePath);
                // The path is recorded without checking the file, since CreateShortcut reports no
                // outcome.
                Run.DesktopShortcuts.Add(FilePath);
            }
        }

        public static void DeleteProgramsShortcut()
        {
            // Paths are recomputed from the current Config rather than read from
            // Run.ProgramsShortcuts, so names changed since install are not matched.
            string FilePath = Shortcut.GetPath(ShortcutType.ProgramsText);
            // File.Exists returns false for a null path, so entries with no configured name are
            // skipped.
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            FilePath = Shortcut.GetPath(ShortcutType.ProgramsManger);
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            FilePath = Shortcut.GetPath(ShortcutType.ProgramsUpdate);
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            FilePath = Shortcut.GetPath(ShortcutType.ProgramsNetwork);
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            FilePath = Shortcut.GetPath(ShortcutType.ProgramsHelp);
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            FilePath = Shortcut.GetPath(ShortcutType.ProgramsUnInstall);
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            
            // When Run.ProgramsPath is null, Directory.Exists returns false and the folder is left
            // alone.
            string ProgramsPath = Run.ProgramsPath;
            if (System.IO.Directory.Exists(ProgramsPath))
            {
                // The folder is removed only when it holds no files and no subfolders.
                if (System.IO.Directory.GetFiles(ProgramsPath).Length == 0 && System.IO.Directory.GetDirectories(ProgramsPath).Length == 0)
                {
                    // The folder was just checked to be empty, so the recursive flag removes
                    // nothing more than the folder itself.
                    System.IO.Directory.Delete(ProgramsPath, true);
                }
            }
        }

        public static void DeleteDesktopShortcut()
        {
            string FilePath = Shortcut.GetPath(ShortcutType.DesktopText);
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }

        /// <summary>
        /// Any failure is swallowed, so callers cannot tell whether the shortcut was written.
        /// </summary>
        public static void CreateShortcut(string SavePath)
        {
            try
            {
                // Type 0 points the shortcut at a local web address, and any other value points it
                // at a file inside TargetPath.
                if (Config.DesktopShortcutType == 0)
                {
                    if (Run.RunEnvionment == RunEnvionment.Cassini)
                    {
                        DataSet ds = AppConfig();
                        // A missing or unreadable bin\app.config throws here, and the catch at the
                        // end leaves no shortcut.
                        ds.ReadXml(Run.TargetPath + "bin\\app.config", XmlReadMode.IgnoreSchema);
                        // These defaults are always replaced before use, because a missing row
                        // throws before the address is built.
                        string Port = "80";
                        string VirtualPath = "/";
                        DataTable dt = ds.Tables["WebServer"];
                        // Reads the first WebServer row. If there is no such row, this throws, the
                        // catch below handles it, and no shortcut is made.
                        Port = dt.Rows[0]["Port"].ToString();
                        VirtualPath = dt.Rows[0]["VirtualPath"].ToString();

                        CreateShortcut(SavePath, string.Format("{0}://127.0.0.1{1}{2}", "http", (Port == "80" ? "" : ":" + Port), (string.IsNullOrEmpty(VirtualPath) ? "/Default.aspx" : VirtualPath + "Default.aspx")), Run.TargetPath + "Images\\ICO.ico", "");
                    }
                    else if (Run.RunEnvionment == RunEnvionment.IIS)
                    {
                        // Run.SiteID selects the site, and only the Protocol and Port of the
                        // result are used.
                        ServerManager si = new ServerManager(Run.SiteID);

                        CreateShortcut(SavePath, string.Format("{0}://127.0.0.1{1}/{2}", si.Protocol, si.Port == 80 ? "" : ":" + si.Port, Run.VirtualPath), Run.TargetPath + "Images\\ICO.ico", "");
                    }
                }
                else
                {
                    // The icon comes from the target file itself.
                    CreateShortcut(SavePath, Run.TargetPath + Config.DesktopShortcutFileName, Run.TargetPath + Config.DesktopShortcutFileName, "");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes a .lnk file with no arguments, and the working directory is the target's folder.
        /// Any failure is swallowed.
        /// </summary>
        public static void CreateShortcut(string SavePath, string Target, string IcoPath, string Description)
        {
            try
            {
                WindowsShortcut.Shortcut sl = new WindowsShortcut.Shortcut();
                sl.Path = Target;
                sl.Arguments = "";
                sl.WorkingDirectory = System.IO.Path.GetDirectoryName(Target);
                sl.IconLocation = IcoPath;
                sl.Description = Description;
                // For start-menu entries the folder already exists, because CreateProgramsShortcut
                // creates it before any save.
                sl.Save(SavePath);
            }
            catch
            {
            }
        }
    }
}

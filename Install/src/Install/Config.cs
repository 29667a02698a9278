using System;
using System.Data;
using System.IO;

namespace Install
{
    /// <summary>
    /// The installer's own settings, the names of the shortcuts it makes: the Shortcut element of
    /// Install.config beside Install.exe, read the way Shortcut.AppConfig reads app.config. An
    /// element left out reads as null, and its shortcut is not made.
    /// </summary>
    class Config
    {
        private static DataRow _Shortcut;

        private static DataRow Shortcut
        {
            get
            {
                // Read once and kept for the process; later edits to Install.config are not seen.
                if (_Shortcut == null)
                {
                    DataSet ds = new DataSet();
                    DataTable dt = new DataTable("Shortcut");
                    // Columns are declared first so that ReadXml with IgnoreSchema fills only
                    // these; other elements are discarded.
                    foreach (string name in new string[] { "ProgramsText", "DeskTopText", "ProgramsUpdate", "ProgramsNetwork", "ProgramsCassini", "ProgramsHelp", "ProgramsUnInstall", "DesktopShortcutFileName" })
                        dt.Columns.Add(name, typeof(string));
                    dt.Columns.Add("DesktopShortcutType", typeof(int));
                    ds.Tables.Add(dt);
                    ds.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Install.config"), XmlReadMode.IgnoreSchema);
                    // Only the first Shortcut element is used; a file without one fails here.
                    _Shortcut = dt.Rows[0];
                }
                return _Shortcut;
            }
        }

        public static string ProgramsText { get { return Shortcut["ProgramsText"] as string; } }
        public static string DeskTopText { get { return Shortcut["DeskTopText"] as string; } }
        public static string ProgramsUpdate { get { return Shortcut["ProgramsUpdate"] as string; } }
        public static string ProgramsNetwork { get { return Shortcut["ProgramsNetwork"] as string; } }
        public static string ProgramsCassini { get { return Shortcut["ProgramsCassini"] as string; } }
        public static string ProgramsHelp { get { return Shortcut["ProgramsHelp"] as string; } }
        public static string ProgramsUnInstall { get { return Shortcut["ProgramsUnInstall"] as string; } }
        /// <summary>
        /// Unlike the strings, a missing value here is DBNull, and the cast throws.
        /// </summary>
        public static int DesktopShortcutType { get { return (int)Shortcut["DesktopShortcutType"]; } }
        public static string DesktopShortcutFileName { get { return Shortcut["DesktopShortcutFileName"] as string; } }
    }
}

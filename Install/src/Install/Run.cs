using System;
using System.Collections.Generic;
using TelveTor;

namespace Install
{
    /// <summary>
    /// The state of this install: where it goes, what it made (the lists the install log records),
    /// and the web site a shortcut may open.
    /// </summary>
    class Run
    {
        public static string TargetPath;
        public static List<string> InstallDirs = new List<string>();
        public static List<string> InstallFiles = new List<string>();
        public static List<string> DesktopShortcuts = new List<string>();
        public static List<string> ProgramsShortcuts = new List<string>();
        public static List<RegistryKeyInfo> RegistryKeys = new List<RegistryKeyInfo>();
        public static string ProgramsPath;
        public static RunEnvionment RunEnvionment;
        public static long SiteID;
        public static string VirtualPath;
    }
}

// Stand-in for Rar.exe, WinRAR's command-line tool (no registry serves it). RunUpdate writes it out
// and runs it as `Rar.exe x -inul -y <archive> <folder>`; this one hands the extraction of the RAR
// archive on to Debian's unar, keeping the paths stored in the archive.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Rar
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2 || args[0] != "x")
            {
                Console.Error.WriteLine("usage: Rar x [-inul] [-y] <archive> [<folder>]");
                return 7;
            }
            List<string> names = new List<string>();
            string options = "";
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "-inul") options += " -q";
                else if (args[i] == "-y") options += " -f";
                else if (!args[i].StartsWith("-")) names.Add(LocalPath(args[i]));
            }
            string folder = names.Count > 1 ? names[1] : Directory.GetCurrentDirectory();
            ProcessStartInfo start = new ProcessStartInfo("unar", string.Format("{0} -D -o \"{1}\" \"{2}\"", options, folder, names[0]));
            start.UseShellExecute = false;
            using (Process unar = Process.Start(start))
            {
                unar.WaitForExit();
                return unar.ExitCode == 0 ? 0 : 2;
            }
        }

        // The caller passes Windows paths; here '\' is the separator only on Windows.
        static string LocalPath(string path)
        {
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }
    }
}

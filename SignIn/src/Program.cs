/*
 * Starts the Windows Forms application on an STA thread. An exact, case-sensitive "-r" argument
 * sets Config.AutoRun before the Default form runs.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using SignIn.Properties;

namespace SignIn
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            ArrayList argList = new ArrayList();
            foreach (String s in args)
                argList.Add(s);
            if (argList.Contains("-r"))
            {
                Config.AutoRun = true;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Default());
        }
    }
}

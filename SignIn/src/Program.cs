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
            ArrayList al = new ArrayList();
            foreach (String s in args)
                al.Add(s);
            if (al.Contains("-r"))
            {
                Config.AutoRun = true;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Default());
        }
    }
}

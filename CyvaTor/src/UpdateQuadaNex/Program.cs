using System;
using System.Threading;
using System.Windows.Forms;
using CyvaTor;

namespace UpdateQuadaNex
{
    static class Program
    {
        /// <summary>
        /// RunUpdate.exe [-h]：-h 时只在托盘启动；同一时间只运行一个。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Only the first argument is checked, and the check is case-insensitive.
            UpdateSettings.MinWindow = args.Length > 0 && args[0].ToLower() == "-h";
            bool createdNew;
            // The named mutex allows one instance; a second start exits silently.
            Mutex mutex = new Mutex(true, "RunUpdate", out createdNew);
            if (!createdNew)
            {
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Default form = new Default();
            // The form holds the mutex so it stays referenced while the program runs.
            form.mutex = mutex;
            Application.Run(form);
        }
    }
}

using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.VisualStudio.WebHost;
using System.ComponentModel;


namespace WebHost
{
    public class WebServer : ServiceBase
    {
        private IContainer components = null;

        private int Port=80;
        private string VirtualPath = "/";
        private string Path = "";

        private Server server;

        private System.Threading.Timer retry;

        private string ConfigPath = Application.StartupPath + @"\app.config";

        DataSet appConfig = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "CaptureService";
        }

        public WebServer(string[] args)
        {
            InitializeComponent();
            // The typed schema must exist before ReadXml so that Port loads as Int32; otherwise
            // the int cast in Run would meet a string.
            appConfig = AppConfig();
            // Settings are read only here, so edits take effect after a restart. IgnoreSchema
            // keeps only elements matching the WebServer table and its columns. A missing file
            // throws here, outside the retry loop.
            appConfig.ReadXml(ConfigPath,XmlReadMode.IgnoreSchema);
        }

        //初始化
        private DataSet AppConfig()
        {
             
            DataSet ds = new DataSet();

            DataTable dt = new DataTable("WebServer");

            dt.Columns.Add("Port", typeof(int));

            dt.Columns.Add("VirtualPath", typeof(string));

            dt.Columns.Add("Path", typeof(string));

            dt.Columns.Add("ServiceName", typeof(string));


           

            ds.Tables.Add(dt);

            return ds;
        }

        protected override void OnStart(string[] args)
        {
            WriteLog("开始服务。");
            Run(null);
        }

        /// <summary>
        /// OnStart makes the first attempt. Each failed attempt is logged and a timer runs Run
        /// again ten seconds later, so OnStart returns and the stack does not grow.
        /// </summary>
        private void Run(object state)
        {
            try
            {
               
                DataTable tb=appConfig.Tables["WebServer"];

                if (tb != null && tb.Rows.Count>0)
                {

                    // Only the first row counts. An empty Port cell makes this cast throw on every
                    // retry.
                    Port = (int)tb.Rows[0]["Port"];
                
                    VirtualPath = tb.Rows[0]["VirtualPath"].ToString();
                    Path = tb.Rows[0]["Path"].ToString();
                }


                server = new Server(Port, VirtualPath, Path);

                server.Start();


            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString());

                retry = new System.Threading.Timer(Run, null, 10000, System.Threading.Timeout.Infinite);
            }
        }

        protected override void OnStop()
        {
            WriteLog("结束服务。");
            if (retry != null) retry.Dispose();
            if (server != null) server.Stop();
        }

        /// <summary>
        /// 写日志
        /// </summary>
        private void WriteLog(string msg)
        {
            // Write errors are swallowed so logging never stops the service. Entries go to one
            // file per day.
            try
            {
                if (!Directory.Exists(Application.StartupPath + @"\webhostlog\"))
                {
                    Directory.CreateDirectory(Application.StartupPath + @"\webhostlog\");
                }
                StreamWriter FileWriter = new StreamWriter(Application.StartupPath + @"\webhostlog\" + System.DateTime.Now.ToString("yyyy-MM-dd") + ".Log", true);
                FileWriter.Write(System.DateTime.Now.ToString() + "\r\n" + msg + "\r\n\r\n");
                FileWriter.Close();
            }
            catch { }
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            ServiceBase.Run(new WebServer(args));
        }
    }
}

/*
 * Checks for and applies updates. On load, a worker thread MD5-hashes local files under the
 * startup folder, downloads the server's XML file list, and queues each listed file that is
 * missing or differs. The button then runs Start on another thread, which downloads each queued
 * file into the update subfolder and moves it over the installed copy under its Filter name before
 * restarting the application. testServer fills the files list and Start reads it; the button stays
 * disabled until at least one file is queued.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Web.Security;
using System.Data;
using System.Security.Cryptography;

namespace SignIn
{
    public partial class Update : System.Windows.Forms.Form
    {
        System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 按钮：开始更新
        /// </summary>
        public System.Windows.Forms.Button btnStartUpdate;
        /// <summary>
        /// 列表框：显示客户端需要升级的文件列表
        /// </summary>
        private System.Windows.Forms.ListBox lbxFileList;

        private System.Windows.Forms.ProgressBar totalBar;
        private System.Windows.Forms.ProgressBar fileBar;
        private System.Windows.Forms.Label labFileSize;
        private System.Windows.Forms.Label labTotalBar;
        private System.Windows.Forms.Label labCBar;
        private System.Windows.Forms.Label labFileName;

        /// <summary>
        /// 要升级文件集合
        /// </summary>
        private List<String> files = new List<String>();
        /// <summary>
        /// 服务器地址
        /// </summary>
        private string serviceUrl = "http://update.example";

        private System.Windows.Forms.LinkLabel linkDownload;

        /// <summary>
        /// Checked after Application.Restart in Start; when true, the process ends with exit code
        /// 0.
        /// </summary>
        public bool Exit = false;
        /// <summary>
        /// When true, closing the form ends the whole process. Start clears it before restarting.
        /// </summary>
        public bool CloseExit = false;

        public Update()
        {
            // Disables the exception for control access from non-UI threads, which Start, DownFile
            // and testServer rely on when updating controls from worker threads.
            Control.CheckForIllegalCrossThreadCalls = false;
            InitializeComponent();
        }

        /// <summary>
        /// 窗体载入时的初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Update_Load(object sender, EventArgs e)
        {
            this.Text = "更新升级";
            this.labTotalBar.Text = "总进度：";
            this.labCBar.Text = "当前：";
            this.btnStartUpdate.Text = "开始升级(&S)";
            // Runs on a worker thread so the form can show while hashing and the list request
            // proceed.
            System.Threading.Thread TestSer = new System.Threading.Thread(new System.Threading.ThreadStart(testServer));
            TestSer.Start();
        }

        /// <summary>
        /// “开始更新”按钮的单击处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStartUpdate_Click(object sender, EventArgs e)
        {
            // Disabled first so a second click cannot start a parallel run over the same list.
            this.btnStartUpdate.Enabled = false;
            System.Threading.Thread Start = new System.Threading.Thread(new System.Threading.ThreadStart(this.Start));
            Start.Start();
        }

        /// <summary>
        /// 测试服务器是否能否连接
        /// </summary>
        private void testServer()
        {
            // Placeholder at index 0, removed once the comparison finishes.
            lbxFileList.Items.Insert(0, "正在连接服务器……");
            try
            {
                string dirPath = Application.StartupPath + "\\";
                // Local rows are keyed on relative path so Rows.Find can look up each server
                // entry.
                DataTable dtLocal = FileMd5();
                SetFileInfo(dtLocal, dirPath, null);
                string ServerUrl = string.Format("{0}/SignIn2.0/list.aspx", this.serviceUrl);
                string Xml = GetXML(ServerUrl, "utf-8");
                Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(Xml));
                DataTable dt = new DataTable();
                dt.ReadXml(stream);
                // Invoke runs the comparison on the UI thread and waits, so files is complete
                // before this method returns.
                Invoke((MethodInvoker)delegate {
                // Column 0 is read as the server path, possibly with a suffix that Filter strips.
                // Column 1 is read as a hash compared with MD5GenerateHash's Base64 text.
                foreach (DataRow dr in dt.Rows)
                {
                    // Skips entries whose raw path resolves outside update\ or whose filtered path
                    // resolves outside the startup folder; for example, "..\x.dll" fails.
                    if (!IsInsideFolder(dirPath + "update\\", (String)dr[0]) || !IsInsideFolder(dirPath, Filter((String)dr[0])))
                    {
                        continue;
                    }
                    // Lookup uses the installed, filtered name, while files keeps the raw server
                    // path needed for the download URL.
                    if (dtLocal.Rows.Find(Filter((String)dr[0])) == null)
                    {
                        lbxFileList.Items.Add(Filter((String)dr[0]));
                        files.Add((String)dr[0]);
                    }
                    else
                    {
                        // Present locally: queued only when the hashes differ.
                        if ((String)(dtLocal.Rows.Find(Filter((String)dr[0]))[1]) != ((String)dr[1]))
                        {
                            lbxFileList.Items.Add(Filter((String)dr[0]));
                            files.Add((String)dr[0]);
                        }
                    }
                }
                // Removes the placeholder; the header is then inserted at index 0 above the queued
                // names.
                lbxFileList.Items.RemoveAt(0);
                if (files.Count > 0)
                {
                    lbxFileList.Items.Insert(0, "需要更新的文件：");
                    btnStartUpdate.Enabled = true;
                }
                else
                {
                    lbxFileList.Items.Add("您的版本已最新！");
                }
                });
            }
            catch (Exception ex)
            {
                // Any failure becomes one error line, including a null reply from GetXML, which
                // makes GetBytes throw.
                lbxFileList.Items.Add("出错：" + ex.Message);
            }

        }

        /// <summary>
        /// 开始升级窗体界面
        /// </summary>
        private void Start()
        {
            //设置总进度条初始化
            totalBar.Minimum = 0;
            // One step per file, so Value = i + 1 reaches Maximum after the last file.
            totalBar.Maximum = files.Count;
            totalBar.Step = 1;

            string localPath = Application.StartupPath + "\\update\\";

            //启动更新，将要更新文件的名称传入DownFile方法，进行下载
            for (int i = 0; i < files.Count; i++)
            {
                string upPath = files[i];
                string upDir = Path.GetDirectoryName(localPath + upPath);
                if (!Directory.Exists(upDir))
                {
                    Directory.CreateDirectory(upDir);
                }
                labFileName.Text = "下载文件：" + Filter(upPath);
                // Backslashes become slashes for the URL. DownFile saves under the filtered name,
                // so the move below reads localPath + Filter(upPath).
                DownFile(string.Format("{0}/SignIn2.0/files/", serviceUrl) + upPath.Replace("\\", "/"), localPath + upPath);
                //从更新服务器下载过来的文件保存在运行目录Update文件夹里，将文件保存到客户端运行目录
                upPath = Filter(upPath);
                string path = Application.StartupPath + "\\" + upPath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The running executable is renamed to ~SignIn.exe so the new one can take its
                // name, after deleting any leftover copy.
                if (Path.GetFileName(path).ToLower() == "signin.exe")
                {
                    if (File.Exists(Application.StartupPath + "\\~signin.exe"))
                    {
                        File.Delete(Application.StartupPath + "\\~signin.exe");
                    }
                    File.Move(Application.StartupPath + "\\SignIn.exe", Application.StartupPath + "\\~SignIn.exe");
                }
                // File.Move fails if the destination exists, so the old copy goes first.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                File.Move(localPath + upPath, Application.StartupPath + "\\" + upPath);
                totalBar.Value = i + 1;
            }


            MessageBox.Show("升级成功！");
            // Cleared so the form closing during Restart does not trigger Environment.Exit in
            // Update_FormClosed.
            CloseExit = false;
            Application.Restart();
            if (Exit)
            {
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="Url">文件网络地址路径</param>
        /// <param name="savePath">客户端保存路径</param>
        private void DownFile(string Url, string savePath)
        {
            System.Net.WebClient Client = new System.Net.WebClient();

            //初始化文件下载进度条
            WebRequest request = WebRequest.Create(Url);
            // This first response only supplies ContentLength; the body is fetched again through
            // OpenRead.
            WebResponse response = request.GetResponse();
            long totalBytes;
            try
            {
                totalBytes = response.ContentLength;
                // -1 means no length was sent and 0 an empty file; both use DownloadFile with no
                // progress display.
                if (totalBytes <= 0)
                {
                    response.Close();
                    //空文件或未给出长度（分块传输）时整个下载
                    Client.DownloadFile(Url, Filter(savePath));
                    return;
                }
            }
            finally
            {
                if (response != null) response.Dispose();
            }

            //设置文件下载进度条初始值
            fileBar.Minimum = 0;
            fileBar.Maximum = (int)totalBytes;
            fileBar.Step = 1;

            //定义一个新文件流对象，客户端要下载的文件写入这个流
            int startPosition = 0;
            Stream sr = Client.OpenRead(Url);
            // The whole file is held in memory and written only after the last byte arrives.
            byte[] buffer = new byte[totalBytes];
            int allByte = buffer.Length;
            int startByte = 0;
            bool isSuccess = true;
            while (allByte > 0)
            {
                int downByte = sr.Read(buffer, startByte, allByte);
                // Stream ended early; the partial buffer is discarded.
                if (downByte == 0) { isSuccess = false; break; };
                startByte += downByte;
                allByte -= downByte;
                startPosition += downByte;
                //下载文件可能会大于要升级文件，其他文件覆盖下载要升级文件，所以此处进行判断，如果下载文件大于要升级文件，进度条值不再增加
                if (startPosition <= totalBytes)
                {
                    fileBar.Value = startPosition;
                }
                // Integer kilobytes; for example, 5000 of 20000 bytes shows "4/19Kb".
                labFileSize.Text = startByte / 1024 + "/" + totalBytes / 1024 + "Kb";
            }

            if (isSuccess)
            {
                FileStream fsWriter = new FileStream(Filter(savePath), FileMode.Create, FileAccess.Write);
                fsWriter.Write(buffer, 0, startByte);
                sr.Close();
                fsWriter.Close();
            }
            else
            {
                sr.Close();
                // Retries the whole file from the first request, with no attempt limit.
                DownFile(Url, savePath);
            }
        }

        /// <summary>
        /// 判断相对路径是否位于指定目录内
        /// </summary>
        /// <param name="baseDir">目录</param>
        /// <param name="relativePath">相对路径</param>
        /// <returns></returns>
        private static bool IsInsideFolder(string baseDir, string relativePath)
        {
            // A trailing separator makes the prefix test match whole folder names. For example,
            // base C:\app with "..\app2\x" gives C:\app2\x, which fails against "C:\app\".
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, relativePath));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 格式化文件名称
        /// </summary>
        /// <param name="fileName">截取fileName最后的.up</param>
        /// <returns></returns>
        private string Filter(string fileName)
        {
            // Suffixes are stripped in this order, each at most once and case-sensitively. For
            // example, "a.dll.up" gives "a.dll" and "c.sw.zip.up" gives "c".
            if (fileName.EndsWith(".up"))
            {
                fileName = fileName.Substring(0, fileName.Length - 3);
            }
            if (fileName.EndsWith(".sw.zip"))
            {
                fileName = fileName.Substring(0, fileName.Length - 7);
            }
            if (fileName.EndsWith(".sw.txt"))
            {
                fileName = fileName.Substring(0, fileName.Length - 7);
            }
            return fileName;
        }

        /// <summary>
        /// MD5获取到客户端所有文件
        /// </summary>
        /// <param name="dirpath">目录路径</param>
        /// <param name="subPath">另外加一个路径的判断</param>
        private void SetFileInfo(DataTable dt, string dirpath, string subPath)
        {
            // Relative to dirpath; null means the top folder, otherwise "bin" becomes "bin\".
            subPath = string.IsNullOrEmpty(subPath) ? "" : subPath + "\\";
            DirectoryInfo dirInfo = new DirectoryInfo(dirpath + subPath);
            foreach (FileSystemInfo fsi in dirInfo.GetFileSystemInfos())
            {
                if (fsi is FileInfo)
                {
                    //把要更新过滤掉的文件类型填入这个字符串，每个类型前面要加一个|
                    string str = "|.cs|.csproj|.user|.sln|.suo|.disco|.wsdl|.map|.log|.pdb|";
                    // Pipe delimiters make ".cs" match only the whole token, not ".csproj"; an
                    // extensionless file yields "||" and is kept.
                    if (str.Contains(string.Format("|{0}|", fsi.Extension.ToLower())))
                    {
                        continue;
                    }
                    string PathStr = subPath + fsi.Name;
                    string HashCode = MD5GenerateHash(dirpath + PathStr);
                    DataRow row = dt.NewRow();
                    row[0] = PathStr;
                    row[1] = HashCode;
                    dt.Rows.Add(row);
                }
                else if (fsi is DirectoryInfo)
                {
                    //把要更新过滤掉的文件目录填入这个字符串，每个目录前面要加一个|
                    string str = "|obj|properties|resources|aspnet_client|app_class|app_data|silver|";
                    // Skipped folders are not descended into.
                    if (str.Contains(string.Format("|{0}|", fsi.Name.ToLower())))
                    {
                        continue;
                    }
                    string PathStr = subPath + fsi.Name;
                    // dirpath stays the root, so every row's path stays relative to it.
                    SetFileInfo(dt, dirpath, PathStr);
                }
            }
        }

        /// <summary>
        /// MD5值
        /// MD5单独加密一个字符串的结果与MD5加密这个文件返回的结果决定于MD5加密数组的成员。 
        /// 如果是直接加密一个字符串而不是先转成byte数组的话，是不可能解出来的。 
        /// </summary>
        /// <param name="Str">字符串</param> 
        /// <returns></returns>
        public static string Md5(string Str)
        {
            if (Str != null && Str != "")
            {
                // Yields 32 uppercase hex characters; characters 8 to 23 are kept and lowercased,
                // giving 16.
                Str = FormsAuthentication.HashPasswordForStoringInConfigFile(Str.Trim(), "MD5");
                Str = Str.Substring(8, 16).ToLower();
            }
            return Str;
        }

        /// <summary>
        /// 获取该文件的MD5
        /// </summary>
        /// <param name="FileName">文件名称</param>
        /// <returns>MD5值</returns>
        public static string MD5GenerateHash(string FileName)
        {
            FileStream File = System.IO.File.OpenRead(FileName);
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            // The 16-byte digest becomes a 24-character Base64 string.
            byte[] Result = md5.ComputeHash(File);
            File.Close();
            return Convert.ToBase64String(Result);
        }

        /// <summary>
        /// 初始化要更新的文件的存储结构
        /// </summary>
        public DataTable FileMd5()
        {
            DataTable MyDT = new DataTable();
            MyDT.TableName = "filemd5";
            MyDT.Columns.Add("Path", Type.GetType("System.String"));
            MyDT.Columns.Add("Md5", Type.GetType("System.String"));
            // Enables Rows.Find in testServer.
            MyDT.PrimaryKey = new DataColumn[] { MyDT.Columns[0] };
            return MyDT;
        }

        /// <summary>
        /// 访问服务器获取文件更新列表
        /// </summary>
        /// <param name="url"></param>
        /// <returns>RXML</returns>
        public string GetXML(string url, string encoding)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                    CookieContainer cookieContainer = new CookieContainer();
                    httpWebRequest.CookieContainer = cookieContainer;
                    httpWebRequest.UserAgent = "Seldavel";
                    // Milliseconds, so the request waits up to 20 seconds.
                    httpWebRequest.Timeout = 20000;
                    HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    // Returns null for a non-OK status or an empty url.
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.GetEncoding(encoding));
                        string Xml = streamReader.ReadToEnd();
                        streamReader.Close();
                        httpWebResponse.Close();
                        return Xml;
                    }
                    return null;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void linkDownload_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
        }

        // 窗体关闭时
        private void Update_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Ends the whole process, not just this form.
            if (CloseExit)
            {
                System.Environment.Exit(0);
            }
        }

    }
}

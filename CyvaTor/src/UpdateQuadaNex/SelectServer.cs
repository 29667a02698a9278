using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using CyvaTor;

namespace UpdateQuadaNex
{
    /// <summary>
    /// 选择最快的更新服务器。services.ini 每行一个主机（可写作 名称=主机，[节] 与 ; 注释行略过），
    /// 主机经 UpdateSettings.UrlFormat 变成服务地址；默认地址也参加测速。
    /// </summary>
    class SelectServer
    {
        private bool found = false;
        private string fastHostUrl;

        public SelectServer(string defaultUrl, string iniPath)
        {
            // The default URL is the fallback and is measured first.
            fastHostUrl = defaultUrl;
            List<string> urls = new List<string>();
            urls.Add(defaultUrl);
            if (File.Exists(iniPath))
            {
                foreach (string line in File.ReadAllLines(iniPath))
                {
                    string host = line.Trim();
                    if (host == "" || host.StartsWith(";") || host.StartsWith("["))
                    {
                        continue;
                    }
                    if (host.Contains("="))
                    {
                        // The host is the text after the first '='.
                        host = host.Substring(host.IndexOf('=') + 1).Trim();
                    }
                    string url = string.Format(UpdateSettings.UrlFormat, host);
                    // Duplicates are compared after formatting, so a host listed twice, or equal
                    // to the default, is measured once.
                    if (host != "" && !urls.Contains(url))
                    {
                        urls.Add(url);
                    }
                }
            }
            long fastest = long.MaxValue;
            foreach (string url in urls)
            {
                // Hosts are measured one after another, each taking up to 5 seconds. The
                // constructor can block about 5 s per unreachable host. The strict < keeps the
                // earlier URL on a tie.
                long time = Measure(url);
                if (time >= 0 && time < fastest)
                {
                    fastest = time;
                    fastHostUrl = url;
                    found = true;
                }
            }
        }

        /// <summary>
        /// 找到可以连接的服务器
        /// </summary>
        public bool Found
        {
            get { return found; }
        }

        /// <summary>
        /// 响应最快的服务地址；都连不上时是默认地址。
        /// </summary>
        public string FastHostUrl
        {
            get { return fastHostUrl; }
        }

        /// <summary>
        /// 请求一次服务地址所用的毫秒数，连不上时为 -1。
        /// </summary>
        private static long Measure(string url)
        {
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 5000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Any status other than OK counts as unreachable. The time covers connecting
                    // and the response headers.
                    return response.StatusCode == HttpStatusCode.OK ? watch.ElapsedMilliseconds : -1;
                }
            }
            catch
            {
                return -1;
            }
        }
    }
}

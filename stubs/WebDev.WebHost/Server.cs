// Stand-in for Visual Studio's development web server, Microsoft.VisualStudio.WebHost.Server
// (WebDev.WebHost.dll), which no registry serves. It really serves one site, static files and
// .aspx/.asmx pages alike: an HttpListener hands each request to System.Web.HttpRuntime inside
// the ASP.NET application domain that System.Web.Hosting.ApplicationHost makes for the site.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Microsoft.VisualStudio.WebHost
{
    /// <summary>
    /// The real class also has further constructors and members such as Port and RootUrl. Only the
    /// three-argument constructor, Start and Stop are imitated here.
    /// </summary>
    public class Server
    {
        /// <summary>Serves a folder on one or more ports until the process is ended: WebDev.WebHost.exe PORT [PORT ...] FOLDER [VIRTUALPATH]</summary>
        public static void Main(string[] args)
        {
            int ports = 0;
            int port;
            while (int.TryParse(args[ports], out port))
            {
                ports++;
            }
            string virtualPath = args.Length > ports + 1 ? args[ports + 1] : "/";
            for (int i = 0; i < ports; i++)
            {
                new Server(int.Parse(args[i]), virtualPath, args[ports]).Start();
            }
            Console.WriteLine("Serving " + args[ports] + " at " + virtualPath + " on port " + string.Join(", ", args, 0, ports));
            Thread.Sleep(Timeout.Infinite);
        }

        private readonly int port;
        private readonly string virtualPath;
        private readonly string physicalPath;
        private Host host;

        public Server(int port, string virtualPath, string physicalPath)
        {
            this.port = port;
            this.virtualPath = virtualPath;
            this.physicalPath = physicalPath;
        }

        public void Start()
        {
            // The host type is loaded in the site's own domain, which looks for it in the site's bin folder.
            string bin = Path.Combine(Path.GetFullPath(physicalPath), "bin");
            string self = typeof(Host).Assembly.Location;
            string copy = Path.Combine(bin, Path.GetFileName(self));
            Directory.CreateDirectory(bin);
            if (!File.Exists(copy) || File.GetLastWriteTimeUtc(copy) != File.GetLastWriteTimeUtc(self))
            {
                File.Copy(self, copy, true);
            }
            host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), virtualPath, physicalPath);
            host.Start(port, virtualPath);
        }

        public void Stop()
        {
            if (host != null)
            {
                host.Stop();
                host = null;
            }
        }
    }

    /// <summary>Lives in the site's application domain and answers its port there.</summary>
    public class Host : MarshalByRefObject
    {
        private HttpListener listener;
        private string virtualPath;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(int port, string virtualPath)
        {
            this.virtualPath = "/" + virtualPath.Trim('/');
            listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { Serve(context); });
            }
        }

        private void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.LocalPath;
            string inside = virtualPath == "/" ? path : path.StartsWith(virtualPath + "/", StringComparison.OrdinalIgnoreCase) ? path.Substring(virtualPath.Length) : null;
            if (inside == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            try
            {
                HttpRuntime.ProcessRequest(new Request(context, inside));
            }
            catch (Exception)
            {
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        }
    }

    /// <summary>One HTTP request: verb, headers and body in, status, headers and body out.</summary>
    internal class Request : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly byte[] body;
        private readonly MemoryStream output = new MemoryStream();
        private readonly string filePath;
        private readonly string pathInfo = "";

        public Request(HttpListenerContext context, string page)
            : base(page, context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.context = context;
            // "/a/b.asmx/Method": the file path ends at the first existing file, the rest is path info.
            string path = context.Request.Url.LocalPath;
            filePath = path;
            for (int slash = path.IndexOf('/', 1); slash > 0; slash = path.IndexOf('/', slash + 1))
            {
                if (File.Exists(MapPath(path.Substring(0, slash))))
                {
                    filePath = path.Substring(0, slash);
                    pathInfo = path.Substring(slash);
                    break;
                }
            }
            MemoryStream input = new MemoryStream();
            context.Request.InputStream.CopyTo(input);
            body = input.ToArray();
        }

        public override string GetUriPath() { return context.Request.Url.LocalPath; }
        public override string GetFilePath() { return filePath; }
        public override string GetPathInfo() { return pathInfo; }
        public override string GetFilePathTranslated() { return MapPath(filePath); }
        public override string GetRawUrl() { return context.Request.RawUrl; }
        public override string GetHttpVerbName() { return context.Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + context.Request.ProtocolVersion; }
        public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return context.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return context.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return context.Request.Url.Host; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override int GetPreloadedEntityBodyLength() { return body.Length; }
        public override int GetTotalEntityBodyLength() { return body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override string GetKnownRequestHeader(int index)
        {
            return context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return context.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> headers = new List<string[]>();
            foreach (string name in context.Request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0)
                {
                    headers.Add(new[] { name, context.Request.Headers[name] });
                }
            }
            return headers.ToArray();
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.ContentType = value;
            }
            else if (!name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) && !name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.AddHeader(name, value);
            }
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            output.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
            {
                if (length < 0)
                {
                    length = file.Length - offset;
                }
                file.Position = offset;
                byte[] data = new byte[length];
                int read = file.Read(data, 0, data.Length);
                output.Write(data, 0, read);
            }
        }

        /// <summary>
        /// A flush sends nothing here, unlike the real server, which writes out what it has so far.
        /// The whole response stays in memory and goes out once in EndOfRequest, with its
        /// Content-Length.
        /// </summary>
        public override void FlushResponse(bool finalFlush) { }

        public override void EndOfRequest()
        {
            context.Response.ContentLength64 = output.Length;
            output.WriteTo(context.Response.OutputStream);
            context.Response.Close();
        }
    }
}

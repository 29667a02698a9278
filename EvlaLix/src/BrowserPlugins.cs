using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;

using System.Net;
using System.IO;
using mshtml;
using SHDocVw;

using System.Windows.Forms;
using Microsoft.Win32;
using System.Data;

namespace EvlaLix
{
    /// <summary>
    /// The Guid given here is what type.GUID returns in RegisterBHO, so it becomes the registry
    /// subkey name that makes the browser load this object.
    /// </summary>
    [
        ComVisible(true),
        ClassInterface(ClassInterfaceType.None),
        Guid("A3B20723-1199-8812-131E-C1122D09108E")
    ]

    // 实现浏览器辅助对象。这个对象必须是ComVisible
    // 为了IE能用它。MSDN解释BHOs更多细节
    // there:
    // http://msdn.microsoft.com/workshop/browser/ext/overview/browser_ext.asp
    public class BrowserPlugins : IObjectWithSite
    {
        /// <summary>
        /// Null until SetSite receives a site, and set back to null when SetSite is called with
        /// null.
        /// </summary>
        public SHDocVw.WebBrowser webBrowser;
        private string Version = "5.02";
        void webBrowser_BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel)
        {
            // The URL arrives boxed as an object and is read as a string.
            string url = URL as string;

            // The three-slash form is tested first because it also starts with the two-slash
            // prefix checked below; it shows the welcome message and cancels the navigation.
            if (url.StartsWith("cytania:///"))
            {
                MessageBox.Show(string.Format("欢迎访问苏网客户端控件v{0}，祝您工作愉快！",Version));
                Cancel = true;
                return;
            }

            // Every other URL is left alone, with Cancel still false, so ordinary browsing is
            // unaffected.
            if (!url.StartsWith("cytania://"))
            {
                return;
            }

            url = url.Substring(10, url.Length - 10);

            // Removes one trailing slash: "type=1&xmlurl=a/" becomes "type=1&xmlurl=a".
            if (url.EndsWith("/"))
                url = url.Substring(0, url.Length - 1);

            // Each '&' piece is split on '='. Names are lower-cased and trimmed, and a later
            // duplicate overwrites an earlier one. A piece without exactly one '=' is stored with
            // an empty value, so "a=b=c" yields a → "". Values are not URL-decoded here.
            string[] urlAll = url.Split('&');
            Dictionary<string, string> urlparms = new Dictionary<string, string>();
            foreach (string u in urlAll)
            {
                string[] parm = u.Split('=');
                if (parm.Length == 2)
                {
                    string name = parm[0].ToLower().Trim();
                    string value = parm[1].Trim();
                    if (urlparms.ContainsKey(name))
                    {
                        urlparms[name] = value;
                    }
                    else
                        urlparms.Add(name, value);
                }
                else
                {
                    string name = parm[0].ToLower().Trim();
                    if (urlparms.ContainsKey(name))
                    {
                        urlparms[name] = "";
                    }
                    else
                        urlparms.Add(name, "");
                }
            }

            // "type" takes precedence; "mode" is consulted only when type is missing, blank or
            // "0". A non-numeric value makes int.Parse throw, outside any try block.
            int mode = int.Parse(GetParm(urlparms, "type", "0"));

            if (mode == 0)
            {
                mode = int.Parse(GetParm(urlparms, "mode", "0"));
            }

            // Modes other than 0 to 3 leave Cancel false, so the navigation goes ahead.
            if (mode == 0)
            {
                MessageBox.Show("欢迎访问苏网客户端控件v5.01，祝您工作愉快！");
                Cancel = true;
            }

            if (mode == 1)
            {
                // Cancel is set before the try block, so the navigation stays cancelled even if
                // printing fails.
                Cancel = true;
                // 打印
                #region
                try
                {
                    
                    Print print = new Print();
                    int doctype = int.Parse(GetParm(urlparms, "doctype", "3"));
                    string xmlurl = GetParm(urlparms, "xmlurl", "");
                    string geturl = GetParm(urlparms, "geturl", "");
                    string baseaddress = GetParm(urlparms, "baseaddress", "");
                    string encoding = GetParm(urlparms, "encoding", "utf-8");
                    string lowestversion = GetParm(urlparms, "lowestversion", "0");
                    int printmode = int.Parse(GetParm(urlparms, "printmode", "0"));
                    // The version is parsed with the invariant culture so "5.02" reads the same
                    // under any locale. A version that is too low only triggers a warning;
                    // printing still continues.
                    if (decimal.Parse(lowestversion, CultureInfo.InvariantCulture) > 0)
                    {
                        if (decimal.Parse(lowestversion, CultureInfo.InvariantCulture) > print.GetVersion)
                        {
                            MessageBox.Show(string.Format("客户端控件版本过低，请下载 {0}及以上版本。", decimal.Parse(lowestversion, CultureInfo.InvariantCulture)));
                        }
                    }
                    baseaddress = HttpUtility.UrlDecode(baseaddress);
                    xmlurl = HttpUtility.UrlDecode(xmlurl);
                    // A relative xmlurl is joined to baseaddress by plain concatenation with no
                    // slash added, so "x/" and "p.aspx" give "x/p.aspx".
                    xmlurl = (xmlurl.StartsWith("http://") || xmlurl.StartsWith("https://")) ? xmlurl : (baseaddress + xmlurl);
                    print.Coding = false;
                    print.BaseAddress = baseaddress;
                    print.Encoding = encoding;
                    print.DocType = doctype;
                    // GetXML has already shown its own message when it returns null, so this path
                    // just stops.
                    string getxml = GetXML(xmlurl, encoding);

                    if (getxml == null)
                    {
                        return;
                    }
                    // A response starting with the "<error/>" marker has the marker stripped, and
                    // the rest goes to the XSLError dialog, or to a plain message box if that
                    // dialog throws.
                    if (getxml.StartsWith("<error/>"))
                    {
                        getxml = getxml.Replace("<error/>", "");
                        try
                        {
                            XSLError showMsg = new XSLError(getxml);
                            showMsg.ShowDialog();
                        }
                        catch
                        {
                            MessageBox.Show(getxml);
                        }
                        return;
                    }
                    // The check is case-sensitive, and only content starting with "<html" is
                    // handed to the printer; anything else is shown as text.
                    if (!getxml.StartsWith("<html"))
                    {
                        MessageBox.Show(getxml);
                        return;
                    }
                    print.LoadXml = getxml;
                    print.ExecPrint(printmode);
                    // After printing, an optional geturl is resolved like xmlurl and loaded into
                    // the page's "PrintWeb" element.
                    if (!string.IsNullOrEmpty(geturl))
                    {
                        geturl = HttpUtility.UrlDecode(geturl);
                        geturl = (geturl.StartsWith("http://") || geturl.StartsWith("https://")) ? geturl : (baseaddress + geturl);
                        mshtml.HTMLDocument doc = (mshtml.HTMLDocument)webBrowser.Document;
                        bool found = FoundPrintWeb(doc, geturl);
                        if (!found)
                        {
                            MessageBox.Show("没找到来路页面。");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the print path, including parse errors in the parameters
                    // above, is shown with its full exception text.
                    MessageBox.Show(ex.ToString());
                }
                #endregion
            }

            if (mode == 2)
            {
                // A sized Player is used only when both dimensions are positive; a zero or missing
                // value falls back to the default constructor.
                int picwidth = int.Parse(GetParm(urlparms, "picwidth", "0"));
                int picheight = int.Parse(GetParm(urlparms, "picheight", "0"));
                Cancel = true;
                if (picwidth > 0 && picheight > 0)
                {
                    Player player = new Player(webBrowser, picwidth, picheight);
                    player.Show();
                }
                else
                {
                    Player player = new Player(webBrowser);
                    player.Show();
                }
            }

            if (mode == 3)
            {
                Cancel = true;
                // 采集
                Collection collection = new Collection(webBrowser);
                // ShowDialog is modal, so the navigation event does not return until the dialog
                // closes.
                collection.ShowDialog();
            }
        }

        /// <summary>
        /// Depth-first search through the frames of doc, but not doc itself. In each frame
        /// document, an element with id "PrintWeb" gets its src set and ends the search; otherwise
        /// the frame's own frames are searched recursively. Returns whether the element was found.
        /// </summary>
        bool FoundPrintWeb(HTMLDocument doc, string geturl)
        {
            bool found = false;
            for (int i = 0; i < doc.frames.length; i++)
            {
                if (found)
                    break;
                // frames.item takes its index by ref as an object, so the loop counter is boxed
                // first.
                object index = i;
                mshtml.HTMLWindow2 window = (mshtml.HTMLWindow2)doc.frames.item(ref index);

                if (window != null)
                {
                    mshtml.HTMLDocument frameDoc = (mshtml.HTMLDocument)window.document;
                    if (frameDoc != null)
                    {
                        if (frameDoc.getElementById("PrintWeb") != null)
                        {
                            found = true;
                            frameDoc.getElementById("PrintWeb").setAttribute("src", geturl);
                            break;
                        }
                        else if (frameDoc.frames.length > 0)
                        {
                            found = FoundPrintWeb(frameDoc, geturl);
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Empty handler, attached and detached in SetSite alongside the others.
        /// </summary>
        void webBrowser_NavigateComplete2(object pDisp, ref object URL)
        {
        }

        /// <summary>
        /// Returns defaultValue when the key is missing or its value is blank, so "type=" gives
        /// "0". Keys must already be lower-case because names are lowered at parse time.
        /// </summary>
        string GetParm(Dictionary<string, string> parms, string key, string defaultValue)
        {
            if (parms.ContainsKey(key))
            {
                string p = parms[key];
                if (p.Trim() == "")
                {
                    return defaultValue;
                }
                return p;
            }
            return defaultValue;
        }

        /// <summary>
        /// Fetches url with the current page's cookies and returns the body decoded with the given
        /// encoding name. Returns null when url is empty or no document is loaded, on a non-200
        /// status (after showing its description), and on any exception, including an unknown
        /// encoding name (after showing the error and the URL).
        /// </summary>
        public string GetXML(string url, string encoding)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    HTMLDocument doc = (HTMLDocument)webBrowser.Document;
                    if (doc != null)
                    {
                        CookieContainer cookies = new CookieContainer();
                        {
                            string docCookie = doc.cookie;
                            if (!string.IsNullOrEmpty(docCookie))
                            {
                                // Each "name=value" cookie pair becomes a Cookie scoped to the
                                // page's host; a pair whose value contains '=' splits into more
                                // than two parts and is skipped.
                                string[] pairs = docCookie.Split(';');
                                foreach (string c in pairs)
                                {
                                    string[] pair = c.Split('=');
                                    if (pair.Length == 2)
                                    {
                                        Cookie cookie = new Cookie(pair[0].Trim(), pair[1].Trim());

                                        cookie.Domain = doc.location.host;
                                        cookies.Add(cookie);
                                    }
                                }
                            }

                        }
                        request.CookieContainer = cookies;
                        request.UserAgent = "Suwangsoft";
                        // The timeout is in milliseconds, so this is 20 seconds.
                        request.Timeout = 20000;
                        using (HttpWebResponse response = (HttpWebResponse)(request.GetResponse()))
                        {
                            // HttpWebRequest throws a WebException for error statuses, which lands
                            // in the catch; this else branch only sees other non-200 responses
                            // that do not throw.
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                using (StreamReader responseReader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding(encoding)))
                                {
                                    string str = responseReader.ReadToEnd();
                                    responseReader.Close();
                                    response.Close();
                                    return str;
                                }
                            }
                            else
                            {
                                MessageBox.Show(response.StatusDescription);
                                return null;
                            }
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                MessageBox.Show("获取XML时出错：" + e.ToString() + "\n\rURL:" + url);
                return null;
            }
        }

        /// <summary>
        /// Returns the config.config file from the assembly's directory, read into the schema built
        /// by GetDataTable, or an empty table with that schema when the file is absent.
        /// </summary>
        public static DataTable GetConfig()
        {
            string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string fileUrl = filePath + "\\config.config";
            DataTable dt = GetDataTable();
            if (File.Exists(fileUrl))
            {
                dt.ReadXml(fileUrl);
            }
            return dt;
        }

        /// <summary>
        /// Builds the table that the config file is read into. Its name is "Config", it has four
        /// columns, and UserName is the primary key, so rows need distinct user names.
        /// </summary>
        static DataTable GetDataTable()
        {
            DataTable dt = new DataTable();
            dt.TableName = "Config";
            dt.Columns.Add("UserName", System.Type.GetType("System.String"));
            dt.Columns.Add("Password", System.Type.GetType("System.String"));
            dt.Columns.Add("AreaCode", System.Type.GetType("System.String"));
            dt.Columns.Add("Mode", System.Type.GetType("System.Int32"));
            dt.PrimaryKey = new DataColumn[] { dt.Columns[0] };
            return dt;
        }

        private void webBrowser_DocumentComplete(object pDisp, ref object URL)
        {
        }

        private void webBrowser_OnQuit()
        {
        }

        // 实现IObjectWithSite接口SetSite函数
        public int SetSite(object site)
        {
            // The browser calls this with its site when it loads the object and with null when it
            // unloads it. A non-null site is cast to WebBrowser and four handlers are attached;
            // null detaches those same handlers and clears the field. It always returns 0.
            if (site != null)
            {
                webBrowser = (SHDocVw.WebBrowser)site;
                webBrowser.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(this.webBrowser_BeforeNavigate2);
                webBrowser.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(this.webBrowser_NavigateComplete2);
                webBrowser.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(this.webBrowser_DocumentComplete);
                webBrowser.OnQuit += new DWebBrowserEvents2_OnQuitEventHandler(this.webBrowser_OnQuit);
            }
            else if (webBrowser != null)
            {
                webBrowser.BeforeNavigate2 -= new DWebBrowserEvents2_BeforeNavigate2EventHandler(this.webBrowser_BeforeNavigate2);
                webBrowser.NavigateComplete2 -= new DWebBrowserEvents2_NavigateComplete2EventHandler(this.webBrowser_NavigateComplete2);
                webBrowser.DocumentComplete -= new DWebBrowserEvents2_DocumentCompleteEventHandler(this.webBrowser_DocumentComplete);
                webBrowser.OnQuit -= new DWebBrowserEvents2_OnQuitEventHandler(this.webBrowser_OnQuit);
                webBrowser = null;
            }
            return 0;
        }

        // 实现IObjectWithSite接口GetSite函数
        public int GetSite(ref Guid guid, out IntPtr ppvSite)
        {
            // Takes a temporary IUnknown for the stored browser, queries it for the requested
            // interface, releases the temporary reference, and returns the QueryInterface HRESULT.
            IntPtr punk = Marshal.GetIUnknownForObject(webBrowser);
            int hr = Marshal.QueryInterface(punk, ref guid, out ppvSite);
            Marshal.Release(punk);
            return hr;
        }


        /// <summary>
        /// Runs during COM registration and needs write access to HKEY_LOCAL_MACHINE. It opens or
        /// creates the Browser Helper Objects key, then a subkey named by the GUID in braced
        /// upper-case form. It sets a description and NoExplorer = 1, which keeps Windows Explorer
        /// from loading the object.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterBHO(Type type)
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(BHO_KEY_NAME, true);
            if (registryKey == null)
                registryKey = Registry.LocalMachine.CreateSubKey(BHO_KEY_NAME);

            string guid = type.GUID.ToString("B").ToUpper();
            RegistryKey ourKey = registryKey.OpenSubKey(guid, true);

            if (ourKey == null)
                ourKey = registryKey.CreateSubKey(guid);

            ourKey.SetValue("", "EvlaLix Objects");
            ourKey.SetValue("NoExplorer", 1);
            ourKey.Close();        // 记得关重启，否则看不到效果
            registryKey.Close();
        }

        /// <summary>
        /// Passing false to DeleteSubKey means a missing subkey is not treated as an error.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterBHO(Type type)
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(BHO_KEY_NAME, true);
            string guid = type.GUID.ToString("B").ToUpper();

            if (registryKey != null)
                registryKey.DeleteSubKey(guid, false);
        }

        /// <summary>
        /// Path relative to HKEY_LOCAL_MACHINE, used by both registration functions.
        /// </summary>
        public static string BHO_KEY_NAME = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Browser Helper Objects";
    }
}

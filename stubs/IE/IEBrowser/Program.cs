// Stand-in for Internet Explorer as the host of the helper object: it loads BrowserPlugins, hands it
// the browser through SetSite and navigates to the URL on its command line, for a page whose cookie and
// host it is given (the page holds one frame with the element PrintWeb). No page is fetched or shown.
//   IEBrowser.exe URL [COOKIE [HOST]]
using System;
using System.Windows.Forms;
using mshtml;
using SHDocVw;

namespace IEBrowser
{
    class Browser : SHDocVw.WebBrowser
    {
        public object Document { get; set; }
        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
        public event DWebBrowserEvents2_OnQuitEventHandler OnQuit;

        /// <summary>Returns false when a handler cancels the navigation.</summary>
        public bool Navigate(string url)
        {
            object u = url, flags = 0, frame = "", post = null, headers = "";
            bool cancel = false;
            if (BeforeNavigate2 != null) BeforeNavigate2(this, ref u, ref flags, ref frame, ref post, ref headers, ref cancel);
            if (cancel) return false;
            if (NavigateComplete2 != null) NavigateComplete2(this, ref u);
            if (DocumentComplete != null) DocumentComplete(this, ref u);
            return true;
        }

        public void Quit()
        {
            if (OnQuit != null) OnQuit();
        }
    }

    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: IEBrowser.exe URL [COOKIE [HOST]]");
                return 2;
            }
            IHTMLElement printWeb = new IHTMLElement("PrintWeb");
            HTMLDocument page = new HTMLDocument();
            page.cookie = args.Length > 1 ? args[1] : "";
            page.location.host = args.Length > 2 ? args[2] : "localhost";
            page.frames.Add(new HTMLWindow2(new HTMLDocument(printWeb)));

            Browser browser = new Browser();
            browser.Document = page;
            EvlaLix.BrowserPlugins plugin = new EvlaLix.BrowserPlugins();
            plugin.SetSite(browser);
            bool done = browser.Navigate(args[0]);
            Console.WriteLine(done ? "navigated: " + args[0] : "cancelled: " + args[0]);
            if (printWeb.getAttribute("src") != null)
                Console.WriteLine("PrintWeb src: " + printWeb.getAttribute("src"));
            if (Application.OpenForms.Count > 0)
                Application.Run(Application.OpenForms[0]);
            browser.Quit();
            plugin.SetSite(null);
            return 0;
        }
    }
}

// Part of the browser-engine stand-in (see WebBrowser.cs): going to an address opens it as a new page.
using System;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class Navigation : INavigation
    {
        private WebBrowser browser;

        public Navigation(WebBrowser browser)
        {
            this.browser = browser;
        }

        public void Go(string url)
        {
            // An empty address is the blank page, as in a browser.
            url = url == "" ? "about:blank" : url;
            browser.Open(url, new Document(url));
        }

        /// <summary>The page is kept in memory only, with nothing to fetch again: reloading loads it as it is.</summary>
        public void Reload(ReloadOption option)
        {
            Document page = (Document)browser.Document;
            if (page != null)
                browser.Open(page.Url, page);
        }

        public bool Back() { throw new NotSupportedException(); }
        public bool Forward() { throw new NotSupportedException(); }
        public void Go(int index) { throw new NotSupportedException(); }
        public void Go(int index, bool relative) { throw new NotSupportedException(); }
        public void Go(string url, LoadFlags flags) { throw new NotSupportedException(); }
        public void Home() { throw new NotSupportedException(); }
        public void Reload() { throw new NotSupportedException(); }
        public void Stop() { throw new NotSupportedException(); }

        public bool CanGoBack { get { throw new NotSupportedException(); } }
        public bool CanGoForward { get { throw new NotSupportedException(); } }
        public int HistoryCount { get { throw new NotSupportedException(); } }
    }
}

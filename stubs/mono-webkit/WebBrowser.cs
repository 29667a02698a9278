// Stand-in for the browser engine behind Mono's WebBrowser control: mono-webkit.dll, whose
// Mono.WebKit.WebBrowser Mono.WebBrowser.Manager loads when MONO_BROWSER_ENGINE=webkit. No browser engine
// can be had here. This one draws nothing: it keeps the page's HTML and, each time the page changes, writes
// the page's text to standard output. Only what the control calls; the other members throw NotSupportedException.
using System;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser
    {
        private Navigation navigation;
        private Document document;
        private bool initialized;

        public WebBrowser()
        {
            navigation = new Navigation(this);
        }

        public bool Load(IntPtr handle, int width, int height)
        {
            initialized = true;
            return true;
        }

        /// <summary>Loads page from url: a new page, or the one shown when it is loaded again.</summary>
        internal void Open(string url, Document page)
        {
            LoadStartedEventArgs started = new LoadStartedEventArgs(url, null);
            if (LoadStarted != null)
                LoadStarted(this, started);
            if (started.Cancel)
                return;
            document = page;
            if (LoadFinished != null)
                LoadFinished(this, new LoadFinishedEventArgs(url));
        }

        // Nothing is drawn: showing, sizing and focusing the control change nothing here.
        public void Activate() { }
        public void Deactivate() { }
        public void Resize(int width, int height) { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Shutdown() { initialized = false; }
        public void ExecuteScript(string script) { throw new NotSupportedException(); }
        public void Render(byte[] data) { throw new NotSupportedException(); }
        public void Render(string html) { throw new NotSupportedException(); }
        public void Render(string html, string uri, string contentType) { throw new NotSupportedException(); }

        public IDocument Document { get { return document; } }
        public bool Initialized { get { return initialized; } }
        public INavigation Navigation { get { return navigation; } }
        public bool Offline { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public IWindow Window { get { throw new NotSupportedException(); } }

        public event AlertEventHandler Alert;
        public event ContextMenuEventHandler ContextMenuShown;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event EventHandler Focus;
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;
        public event LoadStartedEventHandler LoadStarted;
        public event NodeEventHandler MouseClick;
        public event NodeEventHandler MouseDoubleClick;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseUp;
        public event NavigationRequestedEventHandler NavigationRequested;
        public event ProgressChangedEventHandler ProgressChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event StatusChangedEventHandler StatusChanged;
    }
}

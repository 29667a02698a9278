// Part of the browser-engine stand-in (see WebBrowser.cs): the page, an address and a body.
using System;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    /// <summary>
    /// Only Url, Body and Write do anything here. Every other member throws NotSupportedException
    /// and LoadStopped is never raised, where a real engine's document answers them.
    /// </summary>
    public class Document : Node, IDocument
    {
        private string url;
        private Element body = new Element();

        public Document(string url)
        {
            this.url = url;
        }

        /// <summary>Writing to a page that has finished loading starts it anew with the text.</summary>
        public void Write(string text)
        {
            body.InnerHTML = text;
        }

        public IElement Body { get { return body; } }
        public string Url { get { return url; } }

        public IAttribute CreateAttribute(string name) { throw new NotSupportedException(); }
        public IElement CreateElement(string tagName) { throw new NotSupportedException(); }
        public IElement GetElement(int x, int y) { throw new NotSupportedException(); }
        public IElement GetElementById(string id) { throw new NotSupportedException(); }
        public IElementCollection GetElementsByTagName(string id) { throw new NotSupportedException(); }
        public string InvokeScript(string script) { throw new NotSupportedException(); }

        public IElement Active { get { throw new NotSupportedException(); } }
        public string ActiveLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public IElementCollection Anchors { get { throw new NotSupportedException(); } }
        public IElementCollection Applets { get { throw new NotSupportedException(); } }
        public string BackColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public string Background { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public string Charset { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public string Cookie { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public IDocumentType DocType { get { throw new NotSupportedException(); } }
        public IElement DocumentElement { get { throw new NotSupportedException(); } }
        public string Domain { get { throw new NotSupportedException(); } }
        public string ForeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public IElementCollection Forms { get { throw new NotSupportedException(); } }
        public IElementCollection Images { get { throw new NotSupportedException(); } }
        public IDOMImplementation Implementation { get { throw new NotSupportedException(); } }
        public string LinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public IElementCollection Links { get { throw new NotSupportedException(); } }
        public IStylesheetList Stylesheets { get { throw new NotSupportedException(); } }
        public string Title { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public string VisitedLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public IWindow Window { get { throw new NotSupportedException(); } }

        public event EventHandler LoadStopped;
    }
}

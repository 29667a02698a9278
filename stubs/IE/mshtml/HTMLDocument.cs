// Stand-in for Internet Explorer's mshtml interop (Microsoft.mshtml.dll): a page held in memory with the
// members the helper object uses (cookie, location.host, frames, getElementById, setAttribute,
// HTMLWindow2.document).
using System.Collections.Generic;

namespace mshtml
{
    public class HTMLDocument
    {
        readonly List<IHTMLElement> elements = new List<IHTMLElement>();

        public HTMLDocument(params IHTMLElement[] elements)
        {
            this.elements.AddRange(elements);
        }

        public string cookie { get; set; }
        public HTMLLocation location { get; } = new HTMLLocation();
        public FramesCollection frames { get; } = new FramesCollection();

        public IHTMLElement getElementById(string v)
        {
            return elements.Find(e => e.id == v);
        }
    }

    public class HTMLLocation
    {
        public string host { get; set; }
    }

    public class HTMLWindow2
    {
        public HTMLWindow2(HTMLDocument document)
        {
            this.document = document;
        }

        public HTMLDocument document { get; }
    }

    public class FramesCollection
    {
        readonly List<HTMLWindow2> windows = new List<HTMLWindow2>();

        public int length
        {
            get { return windows.Count; }
        }

        /// <summary>
        /// Only an integer index works in this stub; the real frames collection also accepts a
        /// frame name.
        /// </summary>
        public object item(ref object pvarIndex)
        {
            return windows[(int)pvarIndex];
        }

        public void Add(HTMLWindow2 window)
        {
            windows.Add(window);
        }
    }

    public class IHTMLElement
    {
        readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public IHTMLElement(string id)
        {
            this.id = id;
        }

        public string id { get; }

        public void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1)
        {
            attributes[strAttributeName] = AttributeValue;
        }

        public object getAttribute(string strAttributeName, int lFlags = 0)
        {
            object v;
            return attributes.TryGetValue(strAttributeName, out v) ? v : null;
        }
    }
}

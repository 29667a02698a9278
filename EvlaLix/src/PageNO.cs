using System;
using System.Drawing;
using System.Xml;

namespace EvlaLix
{
    /// <summary>
    /// 页码：the text of pagesetting/pageno with {0} the page and {1} the pages ("{0}/{1}" when
    /// empty), in the node's style. Drawn at x, y (from the margins' top left) when the node gives
    /// them, else centred in the bottom margin.
    /// </summary>
    public class PageNO
    {
        private XmlNode node;
        private int page;
        private int pages;

        public PageNO(XmlNode node, int page, int pages)
        {
            this.node = node;
            this.page = page;
            this.pages = pages;
        }

        public void Draw(Graphics g, Margins margins, bool originAtMargins)
        {
            Element e = new Element(node);
            string text = node.InnerText.Trim();
            if (text == "") text = "{0}/{1}";
            text = text.Replace("{0}", page.ToString()).Replace("{1}", pages.ToString());
            float ox = originAtMargins ? 0 : margins.Left;
            float oy = originAtMargins ? 0 : margins.Top;
            using (Font font = e.Font)
            using (Brush brush = new SolidBrush(e.Style.color))
            {
                if (XmlHelper.isAtt(node, "x") || XmlHelper.isAtt(node, "y"))
                {
                    g.DrawString(text, font, brush, ox + e.X, oy + e.Y);
                    return;
                }
                float h = Math.Max(margins.Bottom, font.GetHeight(g));
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                g.DrawString(text, font, brush, new RectangleF(ox, oy + margins.Height + margins.Bottom - h, margins.Width, h), format);
            }
        }
    }
}

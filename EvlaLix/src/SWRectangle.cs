using System.Drawing;
using System.Xml;

namespace EvlaLix
{
    /// <summary>
    /// 矩形 (div, rectangle)：a box with its background and border, holding child elements placed
    /// from its padding box. Draw is true while a child (a paged table) has more pages.
    /// </summary>
    public class SWRectangle : Element
    {
        private XmlNode rectNode = null;

        public SWRectangle(XmlNode node, Element parent)
            : base(node, parent)
        {
            Style.Add(string.Format("border:{0};border-width:{0};border-color:{0};border-style:{0};background-color:{0};padding:{0}", "null"));
            accSelf();
            rectNode = node;
        }

        public override bool Draw(Graphics g)
        {
            g.FillRectangle(new SolidBrush(Style.background_color), OriginalRegion);
            if (Style.border > 0)
            {
                Tools.DrawRectangleF(g, Pen, OriginalRegion);
            }
            bool more = false;
            foreach (XmlNode node in rectNode.ChildNodes)
            {
                if (Parser.CreateElement(node, this).Draw(g))
                    more = true;
            }
            return more;
        }
    }
}

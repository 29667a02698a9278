using System.Drawing;
using System.Xml;

namespace EvlaLix
{
    /// <summary>
    /// 线：from x, y to x2, y2 (both from the parent's padding box), drawn with the element's pen
    /// (border width, border-color, border-style; a hairline when no border is given) and the caps
    /// of the startcap and endcap attributes.
    /// </summary>
    public class Line : Element
    {
        private XmlNode lineNode = null;
        private Element parent;

        public Line(XmlNode node, Element parent)
            : base(node, parent)
        {
            Style.Add("border:null;border-color:null;border-style:null");
            accSelf();
            lineNode = node;
            this.parent = parent;
        }

        public override bool Draw(Graphics g)
        {
            using (Pen pen = Pen)
            {
                pen.StartCap = XmlHelper.GetLineCap(lineNode, "startcap");
                pen.EndCap = XmlHelper.GetLineCap(lineNode, "endcap");
                g.DrawLine(pen, CurrentX, CurrentY, parent.PaddingX + XmlHelper.GetDot(lineNode, "x2"), parent.PaddingY + XmlHelper.GetDot(lineNode, "y2"));
            }
            return false;
        }
    }
}

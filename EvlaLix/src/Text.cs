/*
 * Element that draws the inner XML of its node as a single string. Draw uses the element's
 * original region when it is part of a Line or UL and its padding region otherwise. When both
 * width and height styles are set, it fills the background and wraps and clips the text to that
 * region; otherwise it draws the text unclipped at the region's top-left. A border is drawn only
 * for standalone text.
 */
using System;
using System.Xml;
using System.Drawing;

namespace EvlaLix
{
    /// <summary>
    /// 文字
    /// </summary>
    public class Text : Element
    {
        private bool _partOf = false;
        XmlNode textNode = null;
        /// <summary>
        /// 文字
        /// </summary>
        /// <param name="node"></param>
        /// <param name="parent"></param>
        public Text(XmlNode node, Element parent)
            : base(node, parent)
        {
            // The default styles are added after the base constructor has read the node; how they
            // combine with the node's own styles depends on Style.Add.
            Style.Add("border:0;text-align:left;text-valign:top;padding:null;background-color:null");
            accSelf();
            this.textNode = node;
        }

        /// <summary>
        /// 文字
        /// </summary>
        /// <param name="node"></param>
        /// <param name="parent"></param>
        /// <param name="self">是否使用自己的坐标</param>
        /// <param name="partOf">是否Line或UL的一部分</param>
        public Text(XmlNode node, Element parent, bool self, bool partOf)
            : base(node, parent)
        {
            Style.Add("border:0;text-align:left;text-valign:top;padding:null;background-color:null");
            // Unlike the first constructor, this one calls accSelf only when asked.
            if (self)
                accSelf();
            this.textNode = node;
            this._partOf = partOf;
        }

        public override bool Draw(Graphics g)
        {
            RectangleF region = new RectangleF();

            if (_partOf)
            {
                region = OriginalRegion;
            }
            else
            {
                region = PaddingRegion;
            }
            // InnerXml is used, so any markup inside the node reaches formatSingleText as text.
            String text = formatSingleText(textNode.InnerXml);

            if (Style.Contains(StyleType.width) && Style.Contains(StyleType.height))
            {
                // The current clip is saved, replaced by the text region for the fill and string,
                // then restored so later elements are not clipped.
                using (Region rg = g.Clip)
                using (Region clip = new Region(region))
                using (Brush b = new SolidBrush(Style.background_color))
                using (Brush fore = new SolidBrush(Style.color))
                {
                    g.Clip = clip;
                    g.FillRectangle(b, region);
                    g.DrawString(text, Font, fore, region, StringFormat);
                    g.Clip = rg;
                }

            }
            else
            {
                // The point overload does no wrapping and no clipping, and no background is
                // filled.
                using (Brush fore = new SolidBrush(Style.color)) g.DrawString(text, Font, fore, region.X, region.Y);
            }
            if (!_partOf)
            {
                if (Style.border > 0)
                {
                    Tools.DrawRectangleF(g, Pen, OriginalRegion);
                }
            }
            // Returns false on every path.
            return false;
        }


    }
}

using System;
using System.Drawing;
using System.Xml;

namespace EvlaLix
{
    /// <summary>
    /// 段落：text and inline children (span, text, strong, em, br) flowing from left to right,
    /// each run in its own style, wrapping at the paragraph's width and clipped to its height.
    /// </summary>
    public class Paragraph : Element
    {
        private XmlNode pNode = null;
        private bool _partOf = false;

        public Paragraph(XmlNode node, Element parent)
            : base(node, parent)
        {
            Style.Add("border:0;text-align:left;text-valign:top;padding:null;background-color:null");
            accSelf();
            pNode = node;
        }

        /// <summary>partOf: the paragraph is a cell or list item's content, drawn in its region with its style.</summary>
        public Paragraph(XmlNode node, Element parent, bool partOf)
            : base(node, parent)
        {
            Style.Add("border:0;text-align:left;text-valign:top;padding:null;background-color:null");
            pNode = node;
            _partOf = partOf;
        }

        public override bool Draw(Graphics g)
        {
            // A contained paragraph uses OriginalRegion and draws no border of its own. A
            // standalone paragraph uses its padded region.
            RectangleF region = _partOf ? OriginalRegion : PaddingRegion;
            // Clipping and the background fill happen only when both width and height are given.
            // Otherwise text may run past the region.
            bool boxed = Style.Contains(StyleType.width) && Style.Contains(StyleType.height);
            // The previous clip is restored after drawing, so later elements are not clipped to
            // this paragraph.
            Region rg = g.Clip;
            if (boxed)
            {
                g.Clip = new Region(region);
                g.FillRectangle(new SolidBrush(Style.background_color), region);
            }
            // Without a width the right edge is unbounded, and lines break only at line feeds and
            // br.
            float right = Style.Contains(StyleType.width) ? region.Right : float.MaxValue;
            float x = region.X;
            float y = region.Y;
            float lineHeight = 0;
            foreach (XmlNode child in pNode.ChildNodes)
            {
                // Text nodes draw in the paragraph's own style. Element children each get an
                // Element of their own, parented here, so their style can override the
                // paragraph's.
                Element run = this;
                string text;
                if (child.NodeType == XmlNodeType.Text)
                {
                    text = formatSingleText(child.Value);
                }
                else if (child.NodeType == XmlNodeType.Element)
                {
                    if (child.Name.ToLower() == "br")
                    {
                        // A br on a line with no text still advances by the paragraph's font
                        // height.
                        y += lineHeight > 0 ? lineHeight : Font.GetHeight(g);
                        x = region.X;
                        lineHeight = 0;
                        continue;
                    }
                    run = new Element(child, this);
                    run.accSelf();
                    text = formatSingleText(child.InnerText);
                }
                else continue;

                // run.Font is disposed when this run ends, so each access must yield a font not
                // used elsewhere.
                using (Font font = run.Font)
                using (Brush brush = new SolidBrush(run.Style.color))
                {
                    lineHeight = Math.Max(lineHeight, font.GetHeight(g));
                    string piece = "";
                    foreach (char c in text)
                    {
                        if (c == '\r') continue;
                        // A character joins the pending piece when it fits. It also joins when it
                        // is the first on a line at the left edge, so every line holds at least
                        // one character even when that character is wider than the region.
                        if (c != '\n' && ((piece == "" && x <= region.X) || x + Measure(g, piece + c, font) <= right))
                        {
                            piece += c;
                            continue;
                        }
                        // A line ends after its last space when it has one, else before this character.
                        int cut = c == '\n' ? piece.Length : piece.LastIndexOf(' ') + 1;
                        // When the piece has no space, the line breaks before this character.
                        if (cut == 0) cut = piece.Length;
                        g.DrawString(piece.Substring(0, cut), font, brush, x, y, Flow);
                        y += lineHeight;
                        x = region.X;
                        lineHeight = font.GetHeight(g);
                        piece = piece.Substring(cut);
                        // Line feeds are consumed, and a space that would begin a new line is
                        // dropped.
                        if (c != '\n' && (c != ' ' || piece != "")) piece += c;
                    }
                    // The remainder stays on the line, and x moves past it so the next run
                    // continues there.
                    g.DrawString(piece, font, brush, x, y, Flow);
                    x += Measure(g, piece, font);
                }
            }
            if (boxed)
            {
                g.Clip = rg;
            }
            if (!_partOf && Style.border > 0)
            {
                Tools.DrawRectangleF(g, Pen, OriginalRegion);
            }
            return false;
        }

        /// <summary>
        /// This is the typographic format, which adds no padding, with trailing spaces counted.
        /// Widths therefore add up run by run, and a space at the end of a run is not lost.
        /// </summary>
        private static readonly StringFormat Flow = TrailingSpaces();

        private static StringFormat TrailingSpaces()
        {
            // Cloned so the flag is set on a copy and not on the shared format.
            StringFormat f = (StringFormat)StringFormat.GenericTypographic.Clone();
            f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return f;
        }

        private static float Measure(Graphics g, string text, Font font)
        {
            return g.MeasureString(text, font, PointF.Empty, Flow).Width;
        }
    }
}

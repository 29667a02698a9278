/*
 * Builds a printable element from an XML node, working out its type, position and Style, and holds
 * static helpers for units, text and page margins. The one-argument constructor builds Style from
 * every element on the ancestor-or-self path. The constructor that takes a parent starts from a
 * copy of the parent's Style and leaves the node's own width, height, class and style attributes
 * to accSelf. x and y are offsets read from the node through Getmm. CurrentX and CurrentY are
 * absolute, and a child's position is measured from its parent's padding corner. Pen, Font and
 * StringFormat are rebuilt from Style on every read, and the static helpers turn printer
 * hundredths of an inch into millimetres and back.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Drawing;
using System.Drawing.Printing;

namespace EvlaLix
{
    //最底层元素类型
    public class Element
    {
        /// <summary>
        /// Set from the node's tag name by accElementType.
        /// </summary>
        private ElementType elementType;
        private Style style;
        /// <summary>
        /// Stays null after the default constructor, and StyleString, ClassString and accSelf then
        /// throw NullReferenceException because they read its attributes.
        /// </summary>
        XmlNode currentNode = null;


        /// <summary>
        /// Absolute position. Only the constructor that takes a parent computes it; otherwise it
        /// stays 0 until the setter is used.
        /// </summary>
        private float currentX = 0;
        private float currentY = 0;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public Element()
        {
            // No node is attached here, so this element's type, offsets and Style come only from
            // what callers set afterwards.
            Style = new Style();
        }
        /// <summary>
        /// 构造元素
        /// </summary>
        /// <param name="node">元素节点</param>
        public Element(XmlNode node)
        {
            currentNode = node;
            // Unknown tag names fall back to Text, so any XML element can be turned into an
            // Element.
            this.accElementType(node.Name);
            Style = new Style();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute item in node.Attributes)
                {
                    switch (item.Name)
                    {
                        case "x":
                            // Getmm throws on a value it cannot parse, such as "abc", so one bad x
                            // or y attribute stops construction.
                            this.X = Getmm(item.Value);
                            break;
                        case "y":
                            this.Y = Getmm(item.Value);
                            break;
                    }
                }
                // ancestor-or-self::* selects every element from the document's root element down
                // to this node, so width, height, class and style attributes on enclosing elements
                // also feed this element's Style.
                this.accStyle(node, "ancestor-or-self::*");
            }
        }

        /// <summary>
        /// Offsets from the node's x and y attributes, in millimetres once Getmm has converted
        /// them, measured from the parent's padding corner.
        /// </summary>
        private float x = 0;
        private float y = 0;
        public Element(XmlNode node, Element parent)
        {
            currentNode = node;
            this.accElementType(node.Name);
            // Ancestors are not walked again here; the parent's Style is the starting point. The
            // node's own sizing and styling attributes are applied only if accSelf is called
            // afterwards.
            style = parent.Style.Copy();
            foreach (XmlAttribute item in node.Attributes)
            {
                switch (item.Name)
                {
                    case "x":
                        this.x = Getmm(item.Value);
                        break;
                    case "y":
                        this.y = Getmm(item.Value);
                        break;
                }
            }

            // Example: parent CurrentX 10 with padding_left 5 and x="2cm" gives x = 20 and
            // currentX = 10 + 5 + 20 = 35.
            currentX = parent.PaddingX + x;
            currentY = parent.PaddingY + y;
        }

        /// <summary>
        /// Nothing clamps the result, so padding larger than the width gives a negative inner
        /// width, which PaddingRegion then uses as is.
        /// </summary>
        public float PaddingWidth
        {
            get
            {
                return (Style.width - Style.padding_left - Style.padding_right);
            }
        }
        public float PaddingHeight
        {
            get
            {
                return (Style.height - Style.padding_top - Style.padding_bottom);
            }
        }
        public float CurrentX
        {
            get { return currentX; }
            set { currentX = value; }
        }
        public float CurrentY
        {
            get { return currentY; }
            set { currentY = value; }
        }
        /// <summary>
        /// Left edge of the content box; children built with the parent constructor add their x to
        /// this.
        /// </summary>
        public float PaddingX
        {
            get
            {
                return currentX + style.padding_left;
            }
        }
        public float PaddingY
        {
            get
            {
                return currentY + style.padding_top;
            }
        }
        public float X
        {
            get { return x; }
            set { x = value; }
        }
        public float Y
        {
            get { return y; }
            set { y = value; }
        }
        /// <summary>
        /// A new Pen is made on every read, so the caller owns it and must dispose it.
        /// </summary>
        public Pen Pen
        {
            get
            {
                Pen p = new Pen(Style.border_color, Style.border);
                p.DashStyle = Style.border_style;
                return p;
            }
        }

        public ElementType ElementType
        {
            get { return elementType; }
            set { elementType = value; }
        }


        public Style Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
            }
        }

        /// <summary>
        /// Each read makes a new Font from the Style's family, size and style, and the caller must
        /// dispose it.
        /// </summary>
        public Font Font
        {
            get
            {
                return new Font(Style.font_family, Style.font_size, Style.font_style);
            }
        }

        /// <summary>
        /// Outer box: the absolute position with the Style's full width and height, padding not
        /// subtracted.
        /// </summary>
        public RectangleF OriginalRegion
        {
            get
            {
                return new RectangleF(CurrentX, CurrentY, Style.width, Style.height);
            }
        }

        /// <summary>
        /// Inner box, moved in by left and top padding and shrunk by padding on both sides,
        /// matching PaddingX, PaddingY, PaddingWidth and PaddingHeight.
        /// </summary>
        public RectangleF PaddingRegion
        {
            get
            {
                return new RectangleF(CurrentX + Style.padding_left, CurrentY + Style.padding_top, PaddingWidth, PaddingHeight);
            }
        }
        /// <summary>
        /// Built fresh on each read from the Style's horizontal and vertical text alignment; the
        /// caller disposes it.
        /// </summary>
        public StringFormat StringFormat
        {
            get
            {
                StringFormat format = new StringFormat();
                format.Alignment = Style.text_align;
                format.LineAlignment = Style.text_valign;
                return format;
            }
        }

        /// <summary>
        /// The base type draws nothing and returns false; element kinds that draw override this.
        /// </summary>
        public virtual bool Draw(Graphics g)
        {
            return false;
        }
        public XmlNode CurrentNode
        {
            get { return currentNode; }
        }

        /// <summary>
        /// Returns the raw style attribute text, or null when the node has none.
        /// </summary>
        public string StyleString
        {
            get
            {
                if (currentNode.Attributes["style"] != null)
                {
                    return currentNode.Attributes["style"].Value;
                }
                else
                {
                    return null;
                }
            }
        }
        public string ClassString
        {
            get
            {
                if (currentNode.Attributes["class"] != null)
                {
                    return currentNode.Attributes["class"].Value;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Applies only this node's attributes, in the same order as one pass of accStyle: width,
        /// height, strong/em, class names, then inline style. It is meant for elements created from
        /// a parent.
        /// </summary>
        public void accSelf()
        {
            XmlNode node = currentNode;
            if (node.Attributes["width"] != null)
            {
                Style.Add(string.Format("width:{0};", node.Attributes["width"].Value));
            }
            if (node.Attributes["height"] != null)
            {
                Style.Add(string.Format("height:{0};", node.Attributes["height"].Value));
            }
            this.accSingle(node);

            //取得Class
            if (node.Attributes["class"] != null)
            {
                this.accClass(node.Attributes["class"].Value);

            }
            //取得Style
            if (node.Attributes["style"] != null)
            {
                Style.Add(node.Attributes["style"].Value);
            }
        }

        /// <summary>
        /// Tag names are trimmed and matched case-insensitively; strong adds bold and em adds
        /// italic, and any other tag adds nothing.
        /// </summary>
        private void accSingle(XmlNode node)
        {
            switch (node.Name.Trim().ToLower())
            {
                case "strong":
                    Style.Add("font-weight:bold;");
                    break;
                case "em":
                    Style.Add("font-style:italic;");
                    break;
            }
        }
        /// <summary>
        /// For each node the XPath selects, adds width and height as style text, tag-derived
        /// styles, named classes and inline style, in that order, to the same Style.
        /// </summary>
        private void accStyle(XmlNode node, string parentWhere)
        {
            XmlNodeList parents = node.SelectNodes(parentWhere);
            foreach (XmlNode item in parents)
            {
                if (item.Attributes["width"] != null)
                {
                    Style.Add(string.Format("width:{0};", item.Attributes["width"].Value));
                }
                if (item.Attributes["height"] != null)
                {
                    Style.Add(string.Format("height:{0};", item.Attributes["height"].Value));
                }
                this.accSingle(item);

                //取得Class
                if (item.Attributes["class"] != null)
                {
                    this.accClass(item.Attributes["class"].Value);

                }
                //取得Style
                if (item.Attributes["style"] != null)
                {
                    Style.Add(item.Attributes["style"].Value);
                }
            }
        }

        /// <summary>
        /// Class names are split on commas and spaces, so "Title, Bold" gives "title", "" and
        /// "bold". Empty entries are skipped, and names missing from the shared StyleClass.Styles
        /// table are ignored. If the table is null, no classes are applied.
        /// </summary>
        private void accClass(string classValue)
        {
            if (StyleClass.Styles != null)
            {
                StyleClass sc = StyleClass.Styles;
                string[] s = classValue.Trim().ToLower().Split(',', ' ');
                foreach (string item in s)
                {
                    if (item.Trim() != "")
                    {
                        if (sc.Items.Contains(item.Trim()))
                        {
                            Style.Add(sc.Items[item.Trim()]);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Matching ignores case and surrounding spaces.
        /// </summary>
        private void accElementType(string name)
        {
            switch (name.ToLower().Trim())
            {
                case "text":
                    this.ElementType = EvlaLix.ElementType.Text;
                    break;
                case "table":
                    this.ElementType = EvlaLix.ElementType.Table;
                    break;
                case "image":
                    this.ElementType = EvlaLix.ElementType.Image;
                    break;
                case "line":
                    this.ElementType = EvlaLix.ElementType.Line;
                    break;
                case "caky":
                    this.ElementType = EvlaLix.ElementType.Caky;
                    break;
                case "pole":
                    this.ElementType = EvlaLix.ElementType.Pole;
                    break;
                case "linechart":
                    this.ElementType = EvlaLix.ElementType.Linechart;
                    break;
                case "rectangle":
                    this.ElementType = EvlaLix.ElementType.Rectangle;
                    break;
                default:
                    this.ElementType = EvlaLix.ElementType.Text;
                    break;


            }
        }

        /// <summary>
        /// Turns a length into millimetres: "2.5 cm" becomes 25 and "12mm" or "12" becomes 12.
        /// Spaces are stripped first, a plain number counts as millimetres, and float.Parse uses
        /// the current culture and throws on text it cannot parse.
        /// </summary>
        public static float Getmm(string valueUnit)
        {
            float r = 0;
            valueUnit = valueUnit.Replace(" ", "").ToLower();
            if (valueUnit.Contains("cm"))
            {
                valueUnit = valueUnit.Replace("cm", "");
                r = float.Parse(valueUnit) * 10;
            }
            else if (valueUnit.Contains("mm"))
            {
                valueUnit = valueUnit.Replace("mm", "");
                r = float.Parse(valueUnit);
            }
            else
            {
                r = float.Parse(valueUnit);
            }
            return r;
        }

        /// <summary>
        /// 格式化字符，用于显示时
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string formatSingleText(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Drops each line break with the indentation after it, so wrapped source lines
                // join with no space between them; CRLF is handled before a lone LF.
                value = Regex.Replace(value, "\r\n *", "", RegexOptions.Singleline);
                value = Regex.Replace(value, "\n *", "", RegexOptions.Singleline);
                // Removes spaces between two CJK ideographs, so a space used only to wrap between
                // them does not show.
                value = Regex.Replace(value, "([\u4E00-\u9fa5]) +([\u4E00-\u9fa5])", "$1$2");
                // Runs of two or more spaces are removed entirely, not shortened to one. &nbsp; is
                // decoded afterwards, so spaces written that way are kept. &amp; is decoded after
                // &lt; and &gt;, so "&amp;lt;" shows as "&lt;".
                value = Regex.Replace(value, "  +", "");
                value = value.Replace("&lt;", "<");
                value = value.Replace("&gt;", ">");
                value = value.Replace("&amp;", "&");
                value = value.Replace("&nbsp;", " ");
                // Runs after entity decoding, so "&lt;br/&gt;" in the source also becomes a line
                // break.
                value = value.Replace("<br/>", "\r\n");
                value = value.Replace("<br />", "\r\n");
            }
            return value;

        }



        /// <summary>
        /// 格式化包含多行的字符
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string formatMultilineText(string value)
        {
            // Keeps line breaks and spacing as written; only &nbsp; becomes a space.
            if (!string.IsNullOrEmpty(value))
            {
                value = value.Replace("&nbsp;", " ");
            }
            return value;
        }

        /// <summary>
        /// Millimetres times 10 gives tenths of a millimetre, then converts to display units
        /// (hundredths of an inch): 25.4 mm becomes 254, then 100.
        /// </summary>
        public static float Getin(float mm)
        {
            mm = mm * 10;
            return (float)PrinterUnitConvert.Convert(mm, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
        }



        /// <summary>
        /// 获取相对于纸张物理边界的边距
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public static Margins GetPhysicalMargins(PrintPageEventArgs ev)
        {
            Margins _physicalRegion = new Margins();
            // Page bounds are in hundredths of an inch, and multiplying by 0.254 gives
            // millimetres, so every value below is in mm.
            float pageWidth = ev.PageBounds.Width * 0.254f;
            float pageHeight = ev.PageBounds.Height * 0.254f;
            float marginsLeft = ev.PageSettings.PrintableArea.Left * 0.254f;
            float marginsTop = ev.PageSettings.PrintableArea.Top * 0.254f;
            float marginsWidth = ev.PageSettings.PrintableArea.Width * 0.254f;
            float marginsHeight = ev.PageSettings.PrintableArea.Height * 0.254f;

            // The code treats PrintableArea as portrait, so in landscape its width and height
            // swap, and so do its left and top.
            if (ev.PageSettings.Landscape)
            {
                _physicalRegion.Width = marginsHeight;
                _physicalRegion.Height = marginsWidth;
                _physicalRegion.Left = marginsTop;
                _physicalRegion.Top = marginsLeft;
                _physicalRegion.Right = pageWidth - marginsHeight - marginsTop;
                _physicalRegion.Bottom = pageHeight - marginsWidth - marginsLeft;
            }
            else
            {
                _physicalRegion.Width = marginsWidth;
                _physicalRegion.Height = marginsHeight;
                _physicalRegion.Left = marginsLeft;
                _physicalRegion.Top = marginsTop;
                // Right margin is whatever the page width leaves after the printable width and
                // left offset. Example: 850, 800 and 25 hundredths give 215.9 - 203.2 - 6.35 =
                // 6.35 mm.
                _physicalRegion.Right = pageWidth - marginsWidth - marginsLeft;
                _physicalRegion.Bottom = pageHeight - marginsHeight - marginsTop;
            }
            // Negative results, such as a printable area reported wider than the page, are raised
            // to 0.
            _physicalRegion.Width = _physicalRegion.Width < 0 ? 0 : _physicalRegion.Width;
            _physicalRegion.Height = _physicalRegion.Height < 0 ? 0 : _physicalRegion.Height;
            _physicalRegion.Left = _physicalRegion.Left < 0 ? 0 : _physicalRegion.Left;
            _physicalRegion.Top = _physicalRegion.Top < 0 ? 0 : _physicalRegion.Top;
            _physicalRegion.Right = _physicalRegion.Right < 0 ? 0 : _physicalRegion.Right;
            _physicalRegion.Bottom = _physicalRegion.Bottom < 0 ? 0 : _physicalRegion.Bottom;


            return _physicalRegion;
        }

        /// <summary>
        /// 获取相对于打印页边距的边距
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public static Margins GetPageMargins(PrintPageEventArgs ev)
        {
            // Describes the area inside the page settings' margins in millimetres, with no
            // landscape swap and no clamping of Width or Height.
            float pageWidth = ev.PageBounds.Width * 0.254f;
            float pageHeight = ev.PageBounds.Height * 0.254f;
            // Margins too are in hundredths of an inch.
            float marginsLeft = ev.PageSettings.Margins.Left * 0.254f;
            float marginsTop = ev.PageSettings.Margins.Top * 0.254f;
            float marginsRight = ev.PageSettings.Margins.Right * 0.254f;
            float marginsBottom = ev.PageSettings.Margins.Bottom * 0.254f;
            Margins m = new Margins();
            m.Width = pageWidth - marginsLeft - marginsRight;
            m.Height = pageHeight - marginsTop - marginsBottom;
            m.Left = marginsLeft;
            m.Top = marginsTop;
            m.Right = marginsRight;
            m.Bottom = marginsBottom;
            return m;
        }
    }
}

/*
 * Maps an XML node to the Element subclass that draws it, choosing by tag name after lower-casing
 * and trimming, so "P " and "p" match. Several tags share a class: span/text, ui/ul, img/image and
 * div/rectangle. Unknown tags get a plain Element. If a constructor throws, the error is shown and
 * application exit is requested, but the method still returns, with null. The static base address
 * is shared by every call and copied into each Image it creates.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace EvlaLix
{
    /// <summary>
    /// 解析器，原型
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Static and shared by all callers; it must be set before CreateElement runs to affect the
        /// images created.
        /// </summary>
        private static String baseAddress;

        public static String BaseAddress
        {
            get { return Parser.baseAddress; }
            set { Parser.baseAddress = value; }
        }
        public Parser()
        {
        }

        /// <summary>
        /// 这里主要是进行xml标签适配工作
        /// </summary>
        /// <returns></returns>
        public static Element CreateElement(XmlNode node, Element parent)
        {
            Element element = null;
            try
            {
                switch (node.Name.ToLower().Trim())
                {
                    #region 标签分发
                    case "p":
                        {
                            element = new Paragraph(node, parent);
                            break;
                        }
                    case "table":
                        {
                            element = new Table(node, parent);
                            break;
                        }
                    case "line":
                        {
                            element = new Line(node, parent);
                            break;
                        }
                    case "span":
                    case "text":
                        {
                            element = new Text(node, parent);
                            break;
                        }
                    case "ui":
                    case "ul":
                        {
                            element = new UnorderedList(node, parent);
                            break;
                        }
                    case "img":
                    case "image":
                        {
                            Image img = new Image(node, parent);
                            // Copied at creation, so changing BaseAddress later does not affect
                            // images already built.
                            img.BaseAddress = baseAddress;
                            element = img;
                            break;
                        }
                    case "div":
                    case "rectangle":
                        {
                            element = new SWRectangle(node, parent);
                            break;
                        }
                    #endregion
                    // Unrecognised tags become a bare Element rather than null.
                    default: element = new Element(); break;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                Application.Exit();
            }
            return element;
        }
    }
}

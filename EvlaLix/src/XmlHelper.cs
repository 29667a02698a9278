/*
 * Reads typed values out of XML elements for drawing settings: attribute text, child nodes, the
 * document root, and conversions to colors, integers, line caps and Element.Getmm values. Every
 * lookup lowercases and trims the node or attribute name and compares it to the name argument
 * unchanged, so callers must pass names already in lowercase. The typed getters all go through
 * GetAttText, which also lowercases the value, and each one puts a default in place of a missing
 * attribute before converting. The three font properties are static settings shared by the whole
 * process.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace EvlaLix
{
    /// <summary>
    /// 基本设置
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// Static font defaults; setting one changes the value every later reader sees.
        /// </summary>
        private static string _FontName = "微软雅黑";
        private static int _FontSize = 12;
        private static string _FontColor = "Black";

        public static string FontName
        {
            get { return _FontName; }
            set { _FontName = value; }
        }

        public static int FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }

        public static string FontColor
        {
            get { return _FontColor; }
            set { _FontColor = value; }
        }
        /// <summary>
        /// 判断XmlNode是否有该属性
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool isAtt(XmlNode xn, string name)
        {
            bool isAtt = false;
            // Checks every attribute without stopping early. With width="2", only the argument
            // "width" matches, not "Width". xn must be an element, because Attributes is null for
            // other node kinds.
            foreach (XmlAttribute item in xn.Attributes)
            {
                if (item.Name.ToLower().Trim() == name) { isAtt = true; }
            }
            return isAtt;
        }

        /// <summary>
        /// 判断XmlNode是否有该子节点
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool isChildNode(XmlNode xn, string name)
        {
            bool isChildNode = false;
            // Same scan as isAtt, but over the direct children, so deeper descendants are never
            // found.
            foreach (XmlNode item in xn.ChildNodes)
            {
                if (item.Name.ToLower().Trim() == name) { isChildNode = true; }
            }
            return isChildNode;
        }
        /// <summary>
        /// 从参数节点中获取节点属性的文本值
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetAttText(XmlNode xn, string name)
        {
            string att = null;
            foreach (XmlAttribute item in xn.Attributes)
            {
                // When several attributes match, the loop never breaks and the last one wins. With
                // no match it returns null, which the typed getters below check for.
                if (item.Name.ToLower().Trim() == name)
                {
                    // The value is lowercased and trimmed too, so " Red " comes back as "red".
                    // GetLineCap's lowercase case labels rely on this.
                    att = item.InnerText.ToLower().Trim();
                }
            }
            return att;
        }
        /// <summary>
        /// 获得边的颜色
        /// </summary>
        /// <param name="xn"></param>
        /// <returns></returns>
        public static System.Drawing.Color GetBorderColor(XmlNode xn, string name)
        {
            // A missing attribute becomes "Black"; otherwise the lowercased text goes to
            // Color.FromName.
            string color = GetAttText(xn, name);
            if (color == null)
            { color = "Black"; }
            return System.Drawing.Color.FromName(color);
        }
        /// <summary>
        /// 获取点阵数
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static float GetDot(XmlNode xn, string name)
        {
            // A missing attribute is passed on as the string "0"; Element.Getmm does the
            // conversion.
            string value = GetAttText(xn, name);
            if (value == null)
                value = "0";
            return Element.Getmm(value);
        }
        /// <summary>
        /// 获取int数
        /// </summary>
        /// <returns></returns>
        public static int GetInt(XmlNode xn, string name)
        {
            // A missing attribute gives 0, but text that is not an integer, such as "2.5", makes
            // int.Parse throw a FormatException.
            string value = GetAttText(xn, name);
            if (value == null)
                value = "0";
            return int.Parse(value);
        }
        /// <summary>
        /// 获取边线端点类型
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static System.Drawing.Drawing2D.LineCap GetLineCap(XmlNode xn, string name, System.Drawing.Drawing2D.LineCap Default)
        {
            string cap = XmlHelper.GetAttText(xn, name);
            // Null or blank text falls back to the caller's Default, and so does text that matches
            // no label, such as "arrow".
            if (cap == null || cap.Trim() == "")
                return Default;
            // The labels are lowercase enum names that match GetAttText's lowercased output, so
            // "ArrowAnchor" in the XML gives LineCap.ArrowAnchor.
            switch (cap.Trim())
            {
                case "anchormask":
                    return System.Drawing.Drawing2D.LineCap.AnchorMask;
                case "arrowanchor":
                    return System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                case "custom":
                    return System.Drawing.Drawing2D.LineCap.Custom;
                case "diamondanchor":
                    return System.Drawing.Drawing2D.LineCap.DiamondAnchor;
                case "flat":
                    return System.Drawing.Drawing2D.LineCap.Flat;
                case "noanchor":
                    return System.Drawing.Drawing2D.LineCap.NoAnchor;
                case "round":
                    return System.Drawing.Drawing2D.LineCap.Round;
                case "roundanchor":
                    return System.Drawing.Drawing2D.LineCap.RoundAnchor;
                case "square":
                    return System.Drawing.Drawing2D.LineCap.Square;
                case "squareanchor":
                    return System.Drawing.Drawing2D.LineCap.SquareAnchor;
                case "triangle":
                    return System.Drawing.Drawing2D.LineCap.Triangle;
            }

            return Default;
        }

        public static System.Drawing.Drawing2D.LineCap GetLineCap(XmlNode xn, string name)
        {
            string cap = XmlHelper.GetAttText(xn, name);
            // Same mapping as the overload above, but with Square fixed as the fallback for
            // missing, blank or unknown values.
            if (cap == null || cap.Trim() == "")
                return System.Drawing.Drawing2D.LineCap.Square;
            switch (cap.Trim())
            {
                case "anchormask":
                    return System.Drawing.Drawing2D.LineCap.AnchorMask;
                case "arrowanchor":
                    return System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                case "custom":
                    return System.Drawing.Drawing2D.LineCap.Custom;
                case "diamondanchor":
                    return System.Drawing.Drawing2D.LineCap.DiamondAnchor;
                case "flat":
                    return System.Drawing.Drawing2D.LineCap.Flat;
                case "noanchor":
                    return System.Drawing.Drawing2D.LineCap.NoAnchor;
                case "round":
                    return System.Drawing.Drawing2D.LineCap.Round;
                case "roundanchor":
                    return System.Drawing.Drawing2D.LineCap.RoundAnchor;
                case "square":
                    return System.Drawing.Drawing2D.LineCap.Square;
                case "squareanchor":
                    return System.Drawing.Drawing2D.LineCap.SquareAnchor;
                case "triangle":
                    return System.Drawing.Drawing2D.LineCap.Triangle;
            }
            return System.Drawing.Drawing2D.LineCap.Square;
        }

        public static XmlNode GetRootNode(XmlDocument xdoc, string name)
        {
            XmlNode root = null;
            // Walks only the document's top-level nodes. Non-element nodes such as the XML
            // declaration or comments are skipped, but a root element with a different name
            // throws. The result is the matching root, or null if the document has no element.
            foreach (XmlNode item in xdoc.ChildNodes)
            {
                if (item.Name.ToLower().Trim() == name)
                {
                    root = item;
                }
                else if (item.NodeType == XmlNodeType.Element)
                {
                    throw new Exception("找不到根节点" + name + "，请检查语法！");
                }
            }
            return root;
        }
        /// <summary>
        /// 获取该XmlNode下指定名称的字节白
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static XmlNode GetChildNode(XmlNode xn, string name)
        {
            XmlNode cn = null;
            // Returns the last matching direct child, or null if none matches.
            foreach (XmlNode item in xn.ChildNodes)
            {
                if (item.Name.ToLower().Trim() == name)
                {
                    cn = item;
                }
            }
            return cn;
        }
        /// <summary>
        /// 获取该XmlNode下指定名称的字节白
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static List<XmlNode> GetChildNodes(XmlNode xn, string name)
        {
            List<XmlNode> xnlist = new List<XmlNode>();
            // Collects matching direct children in document order. When none match, the list is
            // empty but never null.
            foreach (XmlNode item in xn.ChildNodes)
            {
                if (item.Name.ToLower().Trim() == name)
                {
                    xnlist.Add(item);
                }
            }
            return xnlist;
        }
        /// <summary>
        /// 获取该XmlNode下指定名称的字节白
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetChildNodeText(XmlNode xn, string name)
        {
            string nodeText = null;
            // Returns the InnerText of the last matching child, keeping its case. It is null when
            // no child matches.
            foreach (XmlNode item in xn.ChildNodes)
            {
                if (item.Name.ToLower().Trim() == name)
                {
                    nodeText = item.InnerText;
                }
            }
            return nodeText;
        }
    }
}

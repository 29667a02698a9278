using System.Drawing;
using System.IO;
using System.Net;
using System.Xml;

namespace EvlaLix
{
    /// <summary>
    /// 图片：the picture at src (http(s), a path, or relative to BaseAddress) drawn at x, y in the
    /// element's width and height, or in its own size when they are not given.
    /// </summary>
    public class Image : Element
    {
        private XmlNode imageNode = null;
        private string baseAddress;

        public Image(XmlNode node, Element parent)
            : base(node, parent)
        {
            Style.Add("border:null;padding:null;background-color:null");
            accSelf();
            imageNode = node;
        }

        public string BaseAddress
        {
            get { return baseAddress; }
            set { baseAddress = value; }
        }

        public override bool Draw(Graphics g)
        {
            if (imageNode.Attributes["src"] == null)
                return false;
            string src = imageNode.Attributes["src"].Value.Trim();
            // A src that is neither a web address nor an existing file is joined to baseAddress by
            // plain concatenation, so baseAddress needs its trailing separator.
            if (!src.StartsWith("http://") && !src.StartsWith("https://") && !File.Exists(src) && !string.IsNullOrEmpty(baseAddress))
                src = baseAddress + src;
            // Anything that is not a local file is downloaded, and a failed download throws to the
            // caller.
            byte[] data = File.Exists(src) ? File.ReadAllBytes(src) : new WebClient().DownloadData(src);
            using (System.Drawing.Image img = System.Drawing.Image.FromStream(new MemoryStream(data)))
            {
                // Without a set size, the picture takes its physical size in millimetres. For
                // example, 300 px at 96 dpi is 300 / 96 × 25.4 = 79.375 mm.
                float w = Style.width > 0 ? Style.width : img.Width / img.HorizontalResolution * 25.4f;
                float h = Style.height > 0 ? Style.height : img.Height / img.VerticalResolution * 25.4f;
                RectangleF region = new RectangleF(CurrentX, CurrentY, w, h);
                g.DrawImage(img, region);
                if (Style.border > 0)
                {
                    Tools.DrawRectangleF(g, Pen, region);
                }
            }
            // A picture never asks for another page.
            return false;
        }
    }
}

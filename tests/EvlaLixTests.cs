using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using EvlaLix;
using IEBrowser;
using Microsoft.VisualStudio.WebHost;
using Xunit;

namespace QuameTia.Tests
{
    public class EvlaLixTests
    {
        // 25 rows paged by the maxlines the page's cookie gives; without the cookie an <error/> reply.
        private const string ReportPage = @"<%@ Page Language=""C#"" ContentType=""text/xml"" %><% if (Request.Cookies[""lines""] == null) { Response.Write(""<error/>请先登录""); return; } %><html>
<head><style>.grid{border:0.2;border-color:black}</style>
<pagesetting><landscape>false</landscape><paperkind>A4</paperkind><pageleft>10</pageleft><pageright>10</pageright><pagetop>10</pagetop><pagebottom>10</pagebottom><pageno>{0}/{1}</pageno></pagesetting></head>
<body><text x=""0"" y=""0"">Report</text><line x=""0"" y=""8"" x2=""90"" y2=""8""/>
<table x=""0"" y=""10"" class=""grid"" maxlines=""<%= Request.Cookies[""lines""].Value %>""><tbody><% for (int i = 1; i <= 25; i++) { %><tr height=""7""><td width=""30""><%= i %></td><td width=""60"">row</td></tr><% } %></tbody></table></body></html>";

        private static string PdfFolder
        {
            // The test looks for the printed PDF in this folder.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PDF"); }
        }

        /// <summary>Serves ReportPage, navigates the helper object to a print link from a page with the given cookie.</summary>
        private static bool PrintFrom(string cookie, string link, mshtml.IHTMLElement printWeb, List<object> dialogs)
        {
            // A new folder on every call means runs never share a site. Server.Start also copies
            // the host assembly into the site's bin folder.
            string site = Path.Combine(Path.GetTempPath(), "evlalix-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(site);
            File.WriteAllText(Path.Combine(site, "report.aspx"), ReportPage, Encoding.UTF8);
            int port = WebHostTests.FreePort();
            Server server = new Server(port, "/", site);
            server.Start();
            try
            {
                mshtml.HTMLDocument page = new mshtml.HTMLDocument();
                page.cookie = cookie;
                page.location.host = "localhost";
                // The print job writes the geturl address into this element's src (checked after
                // navigating).
                page.frames.Add(new mshtml.HTMLWindow2(new mshtml.HTMLDocument(printWeb)));
                Browser browser = new Browser { Document = page };
                new BrowserPlugins().SetSite(browser);
                // BASE sits inside the link's query, so the base address is URL-encoded.
                return Navigate(browser, link.Replace("BASE", HttpUtility.UrlEncode("http://localhost:" + port + "/")), dialogs);
            }
            finally
            {
                // Stopping in finally frees the port even when navigation throws.
                server.Stop();
            }
        }

        /// <summary>Navigates, closing (and listing) every dialog that opens meanwhile; a message box is listed by its text.</summary>
        private static bool Navigate(Browser browser, string link, List<object> dialogs)
        {
            // Modal forms are closed as they open, so navigation never waits on one. Message boxes
            // are added afterwards by their text.
            using (OpenWindows windows = new OpenWindows(f => { if (f.Modal) { dialogs.Add(f); f.Close(); } }))
            {
                bool navigated = browser.Navigate(link);
                dialogs.AddRange(windows.Texts);
                return navigated;
            }
        }

        [Fact]
        public void APrintLinkFetchesTheReportWithThePageCookieAndPrintsItsPagesToThePrinter()
        {
            Directory.CreateDirectory(PdfFolder);
            // PDFs already in the folder are left out of the search.
            string[] before = Directory.GetFiles(PdfFolder, "*.pdf");
            mshtml.IHTMLElement printWeb = new mshtml.IHTMLElement("PrintWeb");
            List<object> dialogs = new List<object>();

            bool navigated = PrintFrom("lines=10; user=test", "cytania://type=1&xmlurl=report.aspx&baseaddress=BASE&printmode=1&geturl=done.htm&lowestversion=5.02", printWeb, dialogs);

            // False means the plugin took the cytania link and the browser did not navigate
            // (compare SetSite(null) below).
            Assert.False(navigated);
            Assert.Empty(dialogs);
            Assert.Matches(@"^http://localhost:\d+/done\.htm$", (string)printWeb.getAttribute("src"));
            string pdf = null;
            // Printing finishes asynchronously. The test polls every 500 ms for up to 60 s, and a
            // PDF counts only once it is non-empty and has %%EOF, that is, fully written.
            for (DateTime until = DateTime.Now.AddSeconds(60); pdf == null && DateTime.Now < until; Thread.Sleep(500))
            {
                // Code page 28591 (Latin-1) maps each byte to one character, so the binary PDF can
                // be searched as text.
                pdf = Directory.GetFiles(PdfFolder, "*.pdf").Except(before).FirstOrDefault(f => new FileInfo(f).Length > 0 && File.ReadAllText(f, Encoding.GetEncoding(28591)).Contains("%%EOF"));
            }
            Assert.NotNull(pdf);
            // 25 rows at 10 a page: three pages.
            Assert.Equal(3, Regex.Matches(File.ReadAllText(pdf, Encoding.GetEncoding(28591)), @"/Type\s*/Page(?!s)").Count);
        }

        [Fact]
        public void AnErrorReplyOpensXSLErrorWithItsTextAndPrintsNothing()
        {
            mshtml.IHTMLElement printWeb = new mshtml.IHTMLElement("PrintWeb");
            List<object> dialogs = new List<object>();

            // An empty cookie makes the page answer <error/>请先登录.
            PrintFrom("", "cytania://type=1&xmlurl=report.aspx&baseaddress=BASE&printmode=1&geturl=done.htm", printWeb, dialogs);

            XSLError shown = Assert.IsType<XSLError>(Assert.Single(dialogs));
            Assert.Contains(shown.Controls.Cast<Control>(), c => c.Text == "请先登录");
            // No src means geturl was never followed and nothing was printed.
            Assert.Null(printWeb.getAttribute("src"));
        }

        [Fact]
        public void ALinkWhoseFirstParameterIsTypeReachesItsJob()
        {
            Browser browser = new Browser { Document = new mshtml.HTMLDocument() };
            BrowserPlugins plugin = new BrowserPlugins();
            plugin.SetSite(browser);
            List<object> dialogs = new List<object>();

            Assert.False(Navigate(browser, "cytania://type=2&picwidth=200&picheight=100", dialogs));

            Assert.Empty(dialogs);
            Player player = Assert.Single(Application.OpenForms.OfType<Player>());
            player.Close();
            // picwidth=200 gives the player a client width of 200.
            Assert.Equal(200, player.ClientSize.Width);
            plugin.SetSite(null);
            Assert.True(browser.Navigate("cytania://type=2"));
        }

        [Fact]
        public void ExecPrintStopsAtTheMessageWhenNoDocumentLoads()
        {
            // An empty source and an unclosed document fail with two different messages.
            foreach (string xml in new string[] { "", "<html><body>" })
            {
                Print print = new Print();
                print.LoadXml = xml;
                using (OpenWindows windows = new OpenWindows())
                {
                    print.ExecPrint(1);

                    Assert.StartsWith(xml == "" ? "请指定报表数据源。" : "载入文档时出错", Assert.Single(windows.Texts));
                }
                // Nothing after the load ran: the document type is still unread.
                Assert.Equal(0, print.DocType);
                // The failed load called Application.Exit, whose quit message would end the next modal loop.
                Application.DoEvents();
            }
        }

        [Fact]
        public void PageMarginsComeInMillimetresLikeThePage()
        {
            PageSettings settings = new PageSettings();
            // Margins are in hundredths of an inch: 100 is 25.4 mm and 50 is 12.7 mm. The width is
            // 827 × 0.254 = 210.058 mm less 25.4 + 12.7 = 38.1.
            settings.Margins = new System.Drawing.Printing.Margins(100, 50, 100, 50);
            using (Bitmap bmp = new Bitmap(10, 10))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // 100 + 677 + 50 = 827 and 100 + 1019 + 50 = 1169, so the margin bounds agree with
                // the margins set above.
                EvlaLix.Margins m = Element.GetPageMargins(new PrintPageEventArgs(g, new Rectangle(100, 100, 677, 1019), new Rectangle(0, 0, 827, 1169), settings));

                Assert.Equal(25.4, m.Left, 3);
                Assert.Equal(12.7, m.Right, 3);
                Assert.Equal(827 * 0.254 - 38.1, m.Width, 3);
            }
        }

        /// <summary>
        /// A BaseObject with a list and a dictionary, used to check that Clone copies both
        /// collections and their items.
        /// </summary>
        public class Node : BaseObject
        {
            public string Name;
            public List<Node> Children = new List<Node>();
            public Dictionary<string, Node> Named = new Dictionary<string, Node>();
        }

        [Fact]
        public void CloneGivesTheCopyItsOwnListAndDictionaryOfClonedItems()
        {
            Node child = new Node { Name = "a" };
            Node source = new Node();
            source.Children.Add(child);
            source.Named.Add("a", child);

            Node copy = (Node)source.Clone();

            Assert.Same(child, Assert.Single(source.Children));
            Assert.Same(child, source.Named["a"]);
            Assert.NotSame(child, Assert.Single(copy.Children));
            Assert.Equal("a", copy.Children[0].Name);
            Assert.NotSame(child, copy.Named["a"]);
            Assert.Equal("a", copy.Named["a"].Name);
        }

        private static XmlNode Body(string body)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<html><body>" + body + "</body></html>");
            return doc.SelectSingleNode("/html/body");
        }

        [Fact]
        public void APagedTableDrawsMaxlinesRowsAPageAndPrintCountsItsPages()
        {
            // Seven rows at maxlines 5 make two pages: 5 + 2.
            string rows = string.Concat(Enumerable.Repeat("<tr height=\"5\"><td width=\"20\">x</td></tr>", 7));
            string xml = "<html><head><pagesetting><landscape>false</landscape></pagesetting></head><body><table maxlines=\"5\"><tbody>" + rows + "</tbody></table></body></html>";
            Print print = new Print();
            print.LoadXml = xml;
            print.LoadDoc();
            // BeginPrint is private. It is invoked with a null sender and null arguments to make
            // it count the pages.
            typeof(Print).GetMethod("printDocument1_BeginPrint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(print, new object[] { null, null });
            Assert.Equal(2, typeof(Print).GetField("pages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(print));

            XmlNode body = ((XmlDocument)typeof(Print).GetField("doc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(print)).SelectSingleNode("/html/body");
            Element report = new Element(body);
            using (Bitmap bmp = new Bitmap(100, 100))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Table.countForPage is static and shared by every Table. The two draws are
                // expected to leave it at 5 and then at 0.
                Assert.True(Parser.CreateElement(body.FirstChild, report).Draw(g));
                Assert.Equal(5, Table.countForPage);
                Assert.False(Parser.CreateElement(body.FirstChild, report).Draw(g));
                Assert.Equal(0, Table.countForPage);
            }
        }

        [Fact]
        public void TextTakesItsClassInAnyCaseAndDropsTheInheritedPadding()
        {
            StyleClass sc = new StyleClass();
            // The key is "Big" and the text asks for "BIG", so the lookup must ignore case.
            sc.Items.Add("Big", "font-size:20;color:#ff0000");
            StyleClass.Styles = sc;
            try
            {
                XmlNode body = Body("<text x=\"5\" y=\"3\" class=\"BIG\">t</text>");
                Element report = new Element(body);
                report.Style.Add("padding-left:20;padding-top:10;");

                Text text = (Text)Parser.CreateElement(body.FirstChild, report);

                // The report's padding plus the text's position: 20 + 5 = 25 and 10 + 3 = 13. The
                // text adds no padding of its own.
                Assert.Equal(new PointF(25, 13), text.PaddingRegion.Location);
                Assert.Equal(20f, text.Font.Size);
                Assert.Equal(Color.Red.ToArgb(), text.Style.color.ToArgb());
            }
            finally
            {
                // Styles is static. Clearing it in finally keeps this class out of other tests.
                StyleClass.Styles = null;
            }
        }

        /// <summary>
        /// Looks at the 3×3 pixels around the point, so a line drawn one pixel off still counts.
        /// </summary>
        private static bool Dark(Bitmap bmp, int x, int y)
        {
            for (int i = -1; i <= 1; i++)
                for (int j = -1; j <= 1; j++)
                    if (bmp.GetPixel(x + i, y + j).GetBrightness() < 0.5) return true;
            return false;
        }

        [Fact]
        public void BorderWidthGivesTheTableItsFrameAndRowLinesButNoColumnLines()
        {
            XmlNode body = Body("<table style=\"border-width:1\"><tbody><tr height=\"20\"><td width=\"40\"/><td width=\"40\"/></tr><tr height=\"20\"><td width=\"40\"/><td width=\"40\"/></tr></tbody></table>");
            Element report = new Element(body);
            // The table starts at (10,10). Two 40-wide cells and two 20-high rows put the frame at
            // x 10 and 90 and at y 10 and 50, the row line at y 30, and a column line, if drawn,
            // at x 50.
            report.Style.Add("padding-left:10;padding-top:10;");
            using (Bitmap bmp = new Bitmap(120, 80))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                Parser.CreateElement(body.FirstChild, report).Draw(g);

                Assert.True(Dark(bmp, 30, 10), "top");
                Assert.True(Dark(bmp, 10, 40), "left");
                Assert.True(Dark(bmp, 90, 40), "right");
                Assert.True(Dark(bmp, 30, 50), "bottom");
                Assert.True(Dark(bmp, 30, 30), "between the rows");
                Assert.False(Dark(bmp, 50, 20), "between the cells");
            }
        }
    }
}

/*
 * Hosts a COM-visible Windows Forms control that loads an HTML-like XML report and sends it to a
 * PrintDocument. The report comes either from the LoadXml string (optionally Base64-decoded) or
 * from an HTTP GET of LoadXmlUrl. ExecPrint is the entry point: it calls LoadDoc, settles the doc
 * type and print mode (ClientPrintSet may override the mode), parses the head style block into
 * StyleClass.Styles, applies the pagesetting node and runs Exec. During a print job, BeginPrint
 * gathers the body nodes into Reports and counts pages. Each PrintPage call then draws the first
 * remaining body and drops it once none of its elements asks for another page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace EvlaLix {

    /// <summary>
    /// The host sets the public properties before calling ExecPrint; every property is read afresh
    /// by LoadDoc on each call.
    /// </summary>
    [ComVisible(true)]
    [Guid("A3B20723-1199-8812-131E-C1122D09102E")]
    public class Print : UserControl, IObjectSafety {
        string loadXmlUrl;
        string loadXml;
        /// <summary>
        /// Static, so one page counter is shared by every instance in the process. BeginPrint and
        /// EndPrint reset it, and PrintPage resets it when it reaches pages.
        /// </summary>
        static int pageIndex;
        XmlDocument doc = null;
        string baseAddress;
        string encoding;
        bool coding;
        /// <summary>
        /// Zero means "not chosen"; ExecPrint then reads the value from the document and stores it
        /// here, so later calls keep that first value.
        /// </summary>
        int docType;
        /// <summary>
        /// Body nodes still to be printed in the current job; PrintPage removes each one after it
        /// finishes drawing.
        /// </summary>
        List<XmlNode> Reports;
        /// <summary>
        /// Total page count from GetPagesCount, set in BeginPrint; it is used for page numbers and
        /// to detect a restart in PrintPage.
        /// </summary>
        int pages = 0;
        bool isReport = true;
        /// <summary>
        /// When true, PrintPage draws coloured guide rectangles for the three margin sets.
        /// </summary>
        bool lineShow = false;
        /// <summary>
        /// These three margin sets are filled on the first PrintPage of this instance and never
        /// cleared, so later jobs reuse the same values.
        /// </summary>
        Margins SettingMargins = null;
        Margins PhysicalMargins = null;
        Margins AdapterMargins = null;

        private PageSetupDialog pageSetupDialog1;
        private System.Drawing.Printing.PrintDocument printDocument1;
        private PrintDialog printDialog1;
        private PrintPreviewDialog printPreviewDialog1;
        private Panel panelPreview;

        /// <summary>
        /// Defaults: UTF-8 text, no Base64 decoding, and docType 0 so that the document's own
        /// doctype is used.
        /// </summary>
        public Print() {
            this.InitializeComponent();
            loadXmlUrl = "";
            loadXml = "";
            encoding = "utf-8";
            coding = false;
            docType = 0;
        }

        #region IObjectSafety 成员
        /// <summary>
        /// Returns the same fixed option values whatever riid is asked for;
        /// SetInterfaceSafetyOptions below ignores its arguments.
        /// </summary>
        public void GetInterfaceSafetyOptions(int riid, out int pdwSupportedOptions, out int pdwEnabledOptions) {
            pdwSupportedOptions = 1;
            pdwEnabledOptions = 2;
        }

        public void SetInterfaceSafetyOptions(int riid, int dwOptionsSetMask, int dwEnabledOptions) {
        }
        #endregion

        private void Print_Load(object sender, EventArgs e) {

        }

        /// <summary>
        /// 得到活动版本号
        /// </summary>
        public decimal GetVersion {
            get {
                string[] vlist = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.');
                return Convert.ToDecimal(vlist[0] + "." + vlist[1] + vlist[2] + vlist[3], System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// 返回是否安装客户端程序
        /// </summary>
        public bool IsInstaller {
            // Constant true; nothing is checked.
            get {
                return true;
            }
        }

        /// <summary>
        /// 设置绝对路径（Uri.BaseAddress属性）
        /// </summary>
        public string BaseAddress {
            // Copied into the static Parser.BaseAddress at the start of every PrintPage call.
            get {
                return baseAddress;
            }
            set {
                baseAddress = value;
            }
        }

        /// <summary>
        /// 设置打印数据地址
        /// </summary>
        public string LoadXmlUrl {
            // Fetched only when LoadXml is empty.
            get {
                return loadXmlUrl;
            }
            set {
                loadXmlUrl = value;
            }
        }

        /// <summary>
        /// 设置打印数据
        /// </summary>
        public string LoadXml {
            // Takes precedence over LoadXmlUrl whenever it is non-empty.
            get {
                return loadXml;
            }
            set {
                loadXml = value;
            }
        }

        /// <summary>
        /// 编码名称
        /// </summary>
        public string Encoding {
            // The name is passed to System.Text.Encoding.GetEncoding, both for the HTTP response
            // body and for the Base64 decode. An unknown name throws inside LoadDoc's try block.
            get {
                return encoding;
            }
            set {
                encoding = value;
            }
        }

        /// <summary>
        /// 是否解码
        /// </summary>
        public bool Coding {
            // When true, LoadXml is Base64-decoded with Encoding before it is parsed.
            get {
                return coding;
            }
            set {
                coding = value;
            }
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int DocType {
            // A non-zero value overrides the document's doctype and selects the ClientPrintSet
            // used by ExecPrint.
            get {
                return docType;
            }
            set {
                this.docType = value;
            }
        }

        /// <summary>
        /// 获取打印页数
        /// </summary>
        /// <returns></returns>
        private int GetPagesCount() {
            // Sums pages over every body node. A body with no table, or with no table carrying
            // maxlines or pagelines, counts as one page. Each paged table adds ceil(rows /
            // maxLines) on its own, with at least one page for an empty tbody.
            int pc = 0;
            foreach (XmlNode aNode in Reports) {
                if (XmlHelper.isChildNode(aNode, "table")) {
                    List<XmlNode> tables = XmlHelper.GetChildNodes(aNode, "table");
                    bool paged = false;
                    foreach (XmlNode table in tables) {
                        if (XmlHelper.isAtt(table, "maxlines") || XmlHelper.isAtt(table, "pagelines")) {
                            int maxLines = XmlHelper.GetInt(table, "maxlines");
                            // maxlines wins; pagelines is used only when maxlines reads as 0.
                            if (maxLines == 0) maxLines = XmlHelper.GetInt(table, "pagelines");
                            // Example: maxLines 10 with 25 rows adds 2 + 1 = 3, with 20 rows adds
                            // 2, and with 0 rows adds 1. A non-positive maxLines adds nothing but
                            // still marks the body as paged.
                            if (maxLines > 0) {
                                XmlNode body = XmlHelper.GetChildNode(table, "tbody");
                                int trLen = XmlHelper.GetChildNodes(body, "tr").Count;
                                if (trLen % maxLines == 0) {
                                    if (trLen == 0) {
                                        pc++;
                                    } else {
                                        pc += (trLen / maxLines);
                                    }
                                } else {
                                    if (trLen == 0) {
                                        pc++;
                                    } else {
                                        pc += (trLen / maxLines) + 1;
                                    }
                                }
                            }
                            paged = true;
                        }
                    }
                    if (!paged) {
                        pc++;
                    }
                } else {
                    pc++;
                }
            }
            // An empty Reports list still reports one page.
            return pc == 0 ? 1 : pc;
        }

        /// <summary>
        /// 获得单据类型
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        private int GetDocType(XmlNode ps) {
            // Missing pagesetting node or empty doctype text gives 3. Non-numeric text makes
            // int.Parse throw, and ExecPrint calls this outside its try block.
            if (ps == null) {
                return 3;
            } else {
                string dt = XmlHelper.GetChildNodeText(ps, "doctype");
                if (string.IsNullOrEmpty(dt)) {
                    return 3;
                } else return int.Parse(dt);
            }
        }

        /// <summary>
        /// 设置打印机
        /// </summary>
        /// <param name="ps"></param>
        private void SettingPrinter(XmlNode ps) {
            // A null node leaves the page settings and the static font defaults exactly as they
            // were.
            if (ps != null) {
                string landscape = XmlHelper.GetChildNodeText(ps, "landscape");
                if (!string.IsNullOrEmpty(landscape)) {
                    // bool.Parse accepts "true" or "false" in any case and throws on other text.
                    this.printDocument1.DefaultPageSettings.Landscape = bool.Parse(landscape);
                }

                string PaperKind = XmlHelper.GetChildNodeText(ps, "paperkind");
                string PaperName = XmlHelper.GetChildNodeText(ps, "papername");
                string resolutionKind = XmlHelper.GetChildNodeText(ps, "resolutionkind");

                // "custom" is cleared so that the branch below builds a size from paperwidth and
                // paperheight instead of searching the printer's sizes.
                if (!string.IsNullOrEmpty(PaperKind) && PaperKind.Trim().ToLower() == "custom") {
                    PaperKind = "";
                }

                string lines = XmlHelper.GetChildNodeText(ps, "lineshow");
                if (!string.IsNullOrEmpty(lines)) {
                    lineShow = bool.Parse(XmlHelper.GetChildNodeText(ps, "lineshow"));
                }

                // Accepts either names or the digits 0–4 (custom, high, medium, low, draft), with
                // medium when the node is missing. Any other value leaves the current resolution
                // kind unchanged.
                resolutionKind = string.IsNullOrEmpty(resolutionKind) ? "medium" : resolutionKind.Trim().ToLower();
                switch (resolutionKind) {
                    case "custom": { this.printDocument1.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.Custom; break; }
                    case "high": { this.printDocument1.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High; break; }
                    case "medium": { this.printDocument1.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.Medium; break; }
                    case "low": { this.printDocument1.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.Low; break; }
                    case "draft": { this.printDocument1.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.Draft; break; }

                    case "0": { this.printDocument1.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.Custom; break; }
                    case "1": { this.printDocument1.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High; break; }
                    case "2": { this.printDocument1.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.Medium; break; }
                    case "3": { this.printDocument1.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.Low; break; }
                    case "4": { this.printDocument1.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.Draft; break; }
                }

                string IsLine = XmlHelper.GetChildNodeText(ps, "lineshow");
                if (!string.IsNullOrEmpty(IsLine)) {
                    this.lineShow = bool.Parse(IsLine);
                }

                string width = XmlHelper.GetChildNodeText(ps, "paperwidth");
                string height = XmlHelper.GetChildNodeText(ps, "paperheight");
                // Each margin text goes through Element.Getmm and is truncated by the int cast. It
                // is then converted with Element.Getin and Tools.MarginValue before being stored
                // in Margins.
                float sl = (int)Element.Getmm(XmlHelper.GetChildNodeText(ps, "pageleft"));
                float sr = (int)Element.Getmm(XmlHelper.GetChildNodeText(ps, "pageright"));
                float st = (int)Element.Getmm(XmlHelper.GetChildNodeText(ps, "pagetop"));
                float sb = (int)Element.Getmm(XmlHelper.GetChildNodeText(ps, "pagebottom"));

                this.printDocument1.DefaultPageSettings.Margins.Top = Tools.MarginValue(Element.Getin(st));/*上边距*/
                this.printDocument1.DefaultPageSettings.Margins.Bottom = Tools.MarginValue(Element.Getin(sb));/*下边距*/
                this.printDocument1.DefaultPageSettings.Margins.Left = Tools.MarginValue(Element.Getin(sl));/*左边距*/
                this.printDocument1.DefaultPageSettings.Margins.Right = Tools.MarginValue(Element.Getin(sr));/*右边距*/

                PaperSize customSize;
                // Matches the PaperKind enum name case-insensitively against the printer's sizes.
                // If nothing matches, the paper size stays as it was.
                if (!string.IsNullOrEmpty(PaperKind)) {
                    foreach (PaperSize size in this.printDocument1.PrinterSettings.PaperSizes) {
                        if (PaperKind.Trim().ToLower() == size.Kind.ToString().ToLower()) {
                            PaperName = size.Kind.ToString();
                            this.printDocument1.DefaultPageSettings.PaperSize = size;
                            break;
                        }
                    }
                } else {
                    // Width and height use the same Getmm-then-Getin conversion as the margins and
                    // are truncated to int for PaperSize.
                    customSize = new PaperSize("Custom", (int)Element.Getin(Element.Getmm(width)), (int)Element.Getin(Element.Getmm(height)));
                    this.printDocument1.DefaultPageSettings.PaperSize = customSize;
                    this.printDocument1.DefaultPageSettings.PaperSize.RawKind = 256;
                }

                // Reattaches the document so the preview dialog uses the settings just applied.
                this.printPreviewDialog1.Document = this.printDocument1;

                /*设置默认字体属性*/
                if (XmlHelper.GetChildNode(ps, "fontname") != null) { XmlHelper.FontName = XmlHelper.GetChildNodeText(ps, "fontname"); } else { XmlHelper.FontName = "宋体"; }
                // Font defaults live in static XmlHelper fields, so they affect every later
                // element drawn by any instance. A missing node falls back to 宋体, 10 and Black,
                // and fontsize must be an integer.
                if (XmlHelper.GetChildNode(ps, "fontsize") != null) { XmlHelper.FontSize = int.Parse(XmlHelper.GetChildNodeText(ps, "fontsize")); } else { XmlHelper.FontSize = 10; }
                if (XmlHelper.GetChildNode(ps, "fontcolor") != null) { XmlHelper.FontColor = XmlHelper.GetChildNodeText(ps, "fontcolor"); } else { XmlHelper.FontColor = "Black"; }
            }
        }

        /// <summary>
        /// 从指定URL地址获取XML数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        private string GetXML(string url, System.Text.Encoding encoding) {
            // An empty url returns null, and LoadXmlUrl is never empty when LoadDoc gets here. A
            // fresh cookie container means no earlier cookies are sent. The 5-second timeout and
            // any error status make GetResponse throw, which LoadDoc's catch handles.
            if (!string.IsNullOrEmpty(url)) {
                HttpWebRequest hwr = (HttpWebRequest)WebRequest.Create(url);
                CookieContainer cookies = new CookieContainer();
                hwr.CookieContainer = cookies;
                hwr.UserAgent = "Seldavel";
                hwr.Timeout = 5000;
                using (HttpWebResponse hwrp = (HttpWebResponse)hwr.GetResponse())
                using (System.IO.StreamReader sr = new System.IO.StreamReader(hwrp.GetResponseStream(), encoding)) {
                    string xml = sr.ReadToEnd();
                    sr.Close();
                    hwrp.Close();
                    return xml;
                }
            } else
                return null;
        }

        /// <summary>
        /// 加载打印文档
        /// </summary>
        public void LoadDoc() {
            // doc stays null when no document loads, so ExecPrint stops.
            doc = null;
            try {
                if (string.IsNullOrEmpty(this.loadXml)) {
                    if (string.IsNullOrEmpty(this.loadXmlUrl)) {
                        MessageBox.Show("请指定报表数据源。");
                        return;
                    }
                    string strXml = GetXML(loadXmlUrl, System.Text.Encoding.GetEncoding(this.encoding));
                    doc = new XmlDocument();
                    // With no resolver, parsing fetches no external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.LoadXml(strXml);
                } else {
                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    string xml = "";
                    if (this.coding) {
                        xml = EvlaLix.Code64.DecodeBase64(this.encoding, this.loadXml);
                    } else {
                        xml = this.loadXml;
                    }
                    doc.LoadXml(xml);
                }
            } catch (Exception ex) {
                // Any load or parse failure shows the exception, asks the application to exit and
                // leaves doc null.
                MessageBox.Show("载入文档时出错：" + ex.ToString());
                System.Windows.Forms.Application.Exit();
                doc = null;
            }
        }

        /// <summary>
        /// 根据指定方式预览或打印报表
        /// </summary>
        public void ExecPrint(int PrintMode) {

            // The document is reloaded on every call, so property changes made between calls take
            // effect.
            LoadDoc();
            if (doc == null) {
                return;
            }
            /*在客户端文档里读取单据类型 用于获得客户端打印到默认打印机*/
            if (this.docType == 0) {
                // Looked up only while docType is 0; the result is stored in the field.
                this.docType = GetDocType(doc.SelectSingleNode(".//html/head/pagesetting"));
            }

            ClientPrintSet printSet = new ClientPrintSet(this.docType);

            if (printSet != null) {
                // A configured printer is checked before use; an invalid one shows a message and
                // exits the application. A PrintModeID of 0 keeps the mode the caller passed.
                if (printSet.PrinterName != "") {
                    this.printDialog1.Document = this.printDocument1;
                    this.printDialog1.PrinterSettings.PrinterName = printSet.PrinterName;
                    if (this.printDialog1.PrinterSettings.IsValid) {
                        if (printSet.PrintModeID != 0) PrintMode = printSet.PrintModeID;
                    } else {
                        MessageBox.Show(string.Format("打印机“{0}”无效。", printSet.PrinterName));
                        Application.Exit();
                        return;
                    }
                } else {
                    if (printSet.PrintModeID != 0) {
                        PrintMode = printSet.PrintModeID;
                    }
                }
            }
            /*结束*/

            try {
                //获得样式文件
                XmlNode style = this.doc.SelectSingleNode(".//html/head/style");
                //读取样式文件,存储到style文件
                if (style != null) {
                    StyleClass styles = new StyleClass();
                    string styleTxt = style.InnerText;
                    // Every space and line break is removed before matching, so values also lose
                    // inner spaces. Example: ".title { color: red; }" becomes key "title" with
                    // value "color:red;".
                    styleTxt = styleTxt.Replace(" ", "");
                    styleTxt = styleTxt.Replace("\n", "");
                    styleTxt = styleTxt.Replace("\r", "");
                    // Only class selectors with ASCII letters and digits are captured; other rules
                    // are skipped.
                    MatchCollection ms = Regex.Matches(styleTxt, @"\.(?<key>[a-zA-Z0-9]+)\{(?<value>[^\}]+)\}");
                    foreach (Match m in ms) {
                        string key = m.Groups["key"].Value;
                        string value = m.Groups["value"].Value;
                        styles.Items.Add(key, value);
                    }
                    // Replaced only when a style node exists; otherwise the static styles from a
                    // previous run stay in effect.
                    StyleClass.Styles = styles;
                }

                // Page settings must be applied before Exec so that printing or preview uses them.
                SettingPrinter(doc.SelectSingleNode(".//html/head/pagesetting"));
                Exec(PrintMode);
                this.printDialog1.Reset();
            } catch (Exception ex) {
                // Errors from styles, settings or printing are shown in full, and the application
                // is asked to exit.
                MessageBox.Show(ex.ToString());
                System.Windows.Forms.Application.Exit();
            }
        }

        /// <summary>
        /// 输出打印方式
        /// </summary>
        /// <param name="PrintMode"></param>
        private void Exec(int PrintMode) {
            // Modes: 1 prints directly, 2 previews, 3 shows page setup and then prints, 4 shows
            // the printer dialog and then prints. Any other value does nothing.
            switch (PrintMode) {
                case 1: {//直接打印
                    this.printDocument1.Print();
                    break;
                }
                case 2: {//打印预览
                    this.printPreviewDialog1.TopLevel = true;
                    this.printPreviewDialog1.Activate();
                    this.printPreviewDialog1.ShowDialog();
                    break;
                }
                case 3: {//弹出打印设置窗口
                    if (this.pageSetupDialog1.ShowDialog() != DialogResult.Cancel) {
                        // The settings chosen in page setup replace the document defaults,
                        // including those set by SettingPrinter.
                        this.printDocument1.DefaultPageSettings = this.pageSetupDialog1.PageSettings;
                        this.printDocument1.Print();
                    }
                    break;
                }
                case 4: {//弹出打印设备
                    // Network and print-to-file options are hidden before the dialog is shown.
                    this.printDialog1.ShowNetwork = false;
                    this.printDialog1.PrintToFile = false;
                    this.printDialog1.Document = printDocument1;
                    if (this.printDialog1.ShowDialog() != DialogResult.Cancel) {
                        this.printDialog1.Reset();
                        this.printDocument1.Print();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 获得安装路径
        /// </summary>
        /// <returns></returns>
        private string GetInstallerPath() {
            // Reads InstallerPath from the current user's hive. A missing key or value throws a
            // NullReferenceException.
            string appname = "Software\\\\EvlaLix5.0";
            RegistryKey currentUser = Registry.CurrentUser;//HKCU
            RegistryKey key = currentUser.OpenSubKey(appname);

            string installpath = key.GetValue("InstallerPath").ToString();
            key.Close();
            currentUser.Close();

            return installpath;
        }

        #region
        /// <summary>
        /// Draws one page per call. Returning HasMorePages = true makes PrintDocument call this
        /// again for the next page.
        /// </summary>
        private void printDocument1_PrintPage(object sender, PrintPageEventArgs ev) {
            // When the counter has reached the page total, Reports and the counter are rebuilt, so
            // drawing restarts from the first body.
            if (pageIndex >= pages) {
                this.Reports = XmlHelper.GetChildNodes(XmlHelper.GetRootNode(doc, "html"), "body");
                pageIndex = 0;
            }
            Graphics g = ev.Graphics;
            // All drawing coordinates below are in millimetres.
            g.PageUnit = GraphicsUnit.Millimeter;
            XmlNode pageSetting = doc.SelectSingleNode(".//html/head/pagesetting");
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            bool hasMorePages = false;
            Element element = null;

            Parser.BaseAddress = this.baseAddress;

            // Captured on the first page only, before the printable-area adjustment below changes
            // ev.PageSettings.
            if (SettingMargins == null) {
                SettingMargins = Element.GetPageMargins(ev);
            }

            if (PhysicalMargins == null) {
                PhysicalMargins = Element.GetPhysicalMargins(ev);

                Margins adjusted = new Margins();

                // Margins are in hundredths of an inch, and 0.254 converts them to millimetres.
                // Example: 100 gives 25.4 mm, and a physical left offset of 4.2 mm then leaves
                // 21.2 mm.
                float left = ev.PageSettings.Margins.Left * 0.254f;
                float top = ev.PageSettings.Margins.Top * 0.254f;
                float right = ev.PageSettings.Margins.Right * 0.254f;
                float bottom = ev.PageSettings.Margins.Bottom * 0.254f;

                // Left and top shrink by the printer's hard offset, floored at 0; right and bottom
                // grow by it. The results are written back into the page settings only on the
                // first page of this instance.
                adjusted.Left = (left - PhysicalMargins.Left) < 0 ? 0 : (left - PhysicalMargins.Left);
                adjusted.Top = (top - PhysicalMargins.Top) < 0 ? 0 : (top - PhysicalMargins.Top);
                adjusted.Right = (right + PhysicalMargins.Right);
                adjusted.Bottom = (bottom + PhysicalMargins.Bottom);

                ev.PageSettings.Margins.Left = Tools.MarginValue(Element.Getin(adjusted.Left));/*左边距*/
                ev.PageSettings.Margins.Top = Tools.MarginValue(Element.Getin(adjusted.Top));/*上边距*/
                ev.PageSettings.Margins.Right = Tools.MarginValue(Element.Getin(adjusted.Right));/*右边距*/
                ev.PageSettings.Margins.Bottom = Tools.MarginValue(Element.Getin(adjusted.Bottom));/*下边距*/
            }
            // Read after the adjustment, so it reflects the corrected margins.
            if (AdapterMargins == null) {
                AdapterMargins = Element.GetPageMargins(ev);
            }
            if (lineShow) {
                // With OriginAtMargins the graphics origin already sits at the margin, so the
                // rectangles start at 0,0 and carry no label.
                if (printDocument1.OriginAtMargins) {
                    using (Pen p = new Pen(Color.Red, 0)) g.DrawRectangle(p, 0, 0, SettingMargins.Width, SettingMargins.Height);/*参考线-设置边距 -上边距0是去掉边距线的*/
                } else {
                    using (Pen p = new Pen(Color.Red, 0)) g.DrawRectangle(p, SettingMargins.Left, SettingMargins.Top, SettingMargins.Width, SettingMargins.Height);/*参考线-设置边距 -上边距0是去掉边距线的*/
                    using (Font f = new Font("宋体", 9)) using (Brush b = new SolidBrush(Color.Red)) g.DrawString("设置的边距", f, b, SettingMargins.Left, SettingMargins.Top);
                }

                if (!printDocument1.OriginAtMargins) {
                    if (lineShow) {
                        using (Pen p = new Pen(Color.Blue, 0)) g.DrawRectangle(p, PhysicalMargins.Left, PhysicalMargins.Top, PhysicalMargins.Width, PhysicalMargins.Height);/*参考线-物理边距 上边距0是去掉边距线的*/
                        using (Font f = new Font("宋体", 9)) using (Brush b = new SolidBrush(Color.Blue)) g.DrawString("物理边距", f, b, PhysicalMargins.Left, PhysicalMargins.Top);
                    }
                }

                if (printDocument1.OriginAtMargins) {
                    using (Pen p = new Pen(Color.DarkGreen, 0)) g.DrawRectangle(p, 0, 0, AdapterMargins.Width, AdapterMargins.Height);/*参考线-修正后的边距上边距0是去掉边距线的*/
                } else {
                    using (Pen p = new Pen(Color.DarkGreen, 0)) g.DrawRectangle(p, AdapterMargins.Left, AdapterMargins.Top, AdapterMargins.Width, AdapterMargins.Height);/*参考线-修正后的边距上边距0是去掉边距线的*/
                    using (Font f = new Font("宋体", 9)) using (Brush b = new SolidBrush(Color.DarkGreen)) g.DrawString("修正后的边距", f, b, AdapterMargins.Left, AdapterMargins.Top);
                }
            }

            bool bShowPageNo = true;
            // Only the first remaining body is drawn on each page.
            if (Reports.Count > 0) {
                XmlNode rpt = Reports[0];
                Element report = new Element(rpt);

                string txt = XmlHelper.GetAttText(rpt, "showpageno");
                if (!string.IsNullOrEmpty(txt)) {
                    txt = txt.ToLower().Trim();
                    if (txt == "false") bShowPageNo = false;
                }
                // The corrected left and top margins are handed to the report element as padding.
                report.Style.Add(string.Format("padding-left:{0};padding-top:{1};", Tools.MarginValue(AdapterMargins.Left), Tools.MarginValue(AdapterMargins.Top)));

                foreach (XmlNode node in rpt.ChildNodes) {
                    // Each child node becomes an element through Parser.CreateElement. A Draw
                    // result of true means that element needs another page, and one such child is
                    // enough to request one.
                    element = Parser.CreateElement(node, report);
                    try {
                        if (element.Draw(g)) {
                            hasMorePages = true;
                        } else {
                            continue;
                        }
                    } catch (Exception e) {
                        throw e;
                    }
                }
                if (hasMorePages) {
                    this.isReport = false;
                } else {
                    this.isReport = true;
                }
                // When no child needs more room, the body is finished and removed, and another
                // page is requested only while other bodies remain.
                if (isReport) {
                    Reports.Remove(rpt);
                    if (Reports.Count > 0) {
                        hasMorePages = true;
                    }
                }
            }

            // Incremented before the page number is drawn, so the first page is numbered 1.
            pageIndex++;

            /*添加页码*/
            if (bShowPageNo) {
                if (pageSetting != null) {
                    XmlNode pagenode = XmlHelper.GetChildNode(pageSetting, "pageno");
                    if (pagenode != null) {
                        // The page number uses the total from GetPagesCount, which can differ from
                        // the pages actually drawn.
                        PageNO pageno = new PageNO(pagenode, pageIndex, pages);
                        Margins margins = EvlaLix.Element.GetPageMargins(ev);
                        pageno.Draw(g, margins, printDocument1.OriginAtMargins);
                    }
                }
            }

            ev.HasMorePages = hasMorePages;
        }

        /// <summary>
        /// Runs at the start of every job, including preview rendering, so each job starts from all
        /// bodies and a zero counter.
        /// </summary>
        private void printDocument1_BeginPrint(object sender, PrintEventArgs e) {
            this.Reports = XmlHelper.GetChildNodes(XmlHelper.GetRootNode(doc, "html"), "body");
            pageIndex = 0;
            pages = GetPagesCount();
        }

        private void printDocument1_EndPrint(object sender, PrintEventArgs e) {
            pageIndex = 0;
        }
        #endregion

        /// <summary>
        /// 释放使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            // Disposes the designer container when one exists, then lets the base control release
            // itself.
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 代码
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Every dialog points at the same printDocument1, so settings changed through one are seen
        /// by the others and by the PrintPage handler wired here.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Print));
            this.pageSetupDialog1 = new System.Windows.Forms.PageSetupDialog();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
            this.panelPreview = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pageSetupDialog1
            // 
            this.pageSetupDialog1.Document = this.printDocument1;
            this.pageSetupDialog1.EnableMetric = true;
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            this.printDocument1.EndPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument1_EndPrint);
            this.printDocument1.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument1_BeginPrint);
            // 
            // printDialog1
            // 
            this.printDialog1.Document = this.printDocument1;
            // 
            // printPreviewDialog1
            // 
            this.printPreviewDialog1.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.printPreviewDialog1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.printPreviewDialog1.ClientSize = new System.Drawing.Size(400, 300);
            this.printPreviewDialog1.Document = printDocument1;
            this.printPreviewDialog1.Enabled = true;
            this.printPreviewDialog1.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog1.Icon")));
            this.printPreviewDialog1.Name = "printPreviewDialog1";
            this.printPreviewDialog1.ShowIcon = false;
            this.printPreviewDialog1.Visible = false;
            // 
            // panelPreview
            // 
            this.panelPreview.Location = new System.Drawing.Point(0, 0);
            this.panelPreview.Name = "panelPreview";
            this.panelPreview.Size = new System.Drawing.Size(236, 74);
            this.panelPreview.TabIndex = 0;
            // 
            // Print
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelPreview);
            this.Name = "Print";
            this.Size = new System.Drawing.Size(228, 43);
            this.Load += new System.EventHandler(this.Print_Load);
            this.ResumeLayout(false);
        }
        #endregion

    }
}

/*
 * Draws a table described by an XML node onto a Graphics surface, one page per Draw call when
 * paging is on. Draw takes the thead, tbody and tfoot children in that order and builds a styled
 * Element for each section. It passes every row to DrawTR, which passes every cell to DrawTD, and
 * each call adds its returned size to the running position. Rows and cells get their border edges
 * from a SWDraw.Record position (First, Middle, Last, One). The Record helper chooses that
 * position for plain lists, and paged or minlines bodies choose it with modulo arithmetic on a row
 * counter. The static countForPage cursor carries the paged body position between calls, and the
 * return value tells the caller whether paged rows remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SWDraw;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EvlaLix
{
    /// <summary>
    /// Table element whose Draw lays out thead rows, then tbody rows, then tfoot rows, stacking
    /// each row's height down from the current position.
    /// </summary>
    public class Table : Element
    {
        /// <summary>
        /// The table's own XML node, kept so each Draw call can look up its thead, tbody and tfoot
        /// sections again.
        /// </summary>
        XmlNode tableNode;
        /// <summary>
        /// Shared by every Table instance: index of the next tbody row to draw across successive
        /// Draw calls, so paging state carries from one page to the next and is reset to 0 only
        /// when the body is exhausted or empty.
        /// </summary>
        public static int countForPage = 0;
        /// <summary>
        /// Set from the "maxlines" attribute, falling back to "pagelines"; 0 means the body is not
        /// paged.
        /// </summary>
        public int PageMaxLines = 0;

        /// <summary>
        /// Builds the table element from its node and parent through the Element base, then fills
        /// in the placeholder style keys before the element's own processing runs.
        /// </summary>
        public Table(XmlNode node, Element parent)
            : base(node, parent)
        {
            // Every border, background and padding key is added with the value "null" before
            // accSelf.
            Style.Add(string.Format("border:{0};border-width:{0};border-color:{0};border-style:{0};background-color:{0};padding:{0};background-color:{0}", "null"));

            // Runs after the placeholder keys are added; tableNode is assigned only after this
            // call, so it is still null while accSelf runs.
            accSelf();

            // Kept for Draw, which searches this node for its sections on every call rather than
            // caching them.
            tableNode = node;
        }

        /// <summary>
        /// Draws header, body and footer downward from CurrentX/CurrentY, adding each row's height
        /// to y. When paging is on, each call draws one page of body rows between the header and
        /// footer, so both repeat on every page. The return value reports whether body rows are
        /// left for another call.
        /// </summary>
        public override bool Draw(Graphics g)
        {
            #region 记录位置
            // The start point is saved so x can be put back before the footer; DrawTR takes x and
            // y by value, so rows advance only through the returned heights added to y.
            float ox = CurrentX;
            float oy = CurrentY;

            float x = ox;
            float y = oy;
            #endregion
            // Count of tbody tr rows; it stays 0 when there is no tbody or the body has only
            // filltr rows, and the end-of-Draw check then resets the page cursor.
            int allLine = 0;
            #region 绘制样式
            Pen pen = Pen;
            #endregion

            #region 绘制表头
            // Looks for the header section; it is drawn in full on every call, ahead of any paged
            // body rows.
            XmlNode thead = XmlHelper.GetChildNode(tableNode, "thead");
            // An absent or childless thead draws nothing and leaves y unchanged.
            if (thead != null && thead.HasChildNodes)
            {
                // The header Element is parented to this table, and DrawTR reads each header row's
                // outer edges from this head element's style.
                Element head = new Element(thead, this);
                // The section style is processed before any row reads its border values through
                // DrawTR.
                head.accSelf();

                int i = 0;
                // Every child node of thead is treated as a row, whatever its name, and counts
                // toward the row positions.
                foreach (XmlNode trNode in thead.ChildNodes)
                {
                    // Edge choice by index, e.g. three header rows give First, Middle, Last, and a
                    // single row gives One.
                    Record record = this.Record(i, thead.ChildNodes.Count);
                    // DrawTR returns the row's style height, which moves the next row down.
                    y += DrawTR(g, head, x, y, trNode,record);
                    i++;
                }
            }
            #endregion

            #region 内容
            // The body holds tr content rows and optional filltr filler templates, and is drawn in
            // one of several modes chosen by maxlines/pagelines and minlines.
            XmlNode tbody = XmlHelper.GetChildNode(tableNode, "tbody");
            if (tbody != null)
            {
                // The body Element is built from the node alone, with no parent passed, unlike the
                // header and footer, which are parented to this table.
                Element trs = new Element(tbody);
                trs.accSelf();
                // Selects only direct tr children of tbody; filltr nodes are collected separately
                // below.
                XmlNodeList trl = tbody.SelectNodes("tr");//内容列表tr
                XmlNodeList fillList = tbody.SelectNodes("filltr");//填充表格tr

                // Filler templates switch each mode to the branch that pads the rest of a page or
                // of minlines with filltr rows.
                bool hasfilltr = fillList.Count > 0;

                // Saved for the end-of-Draw check that compares it with the shared cursor.
                allLine = trl.Count;

                // Read again on every call; maxlines wins, and pagelines is consulted only when
                // maxlines yields 0.
                PageMaxLines = XmlHelper.GetInt(tableNode, "maxlines");
                if (PageMaxLines == 0)
                    PageMaxLines = XmlHelper.GetInt(tableNode, "pagelines");

                // Read here but used only by the non-paged branch below.
                int minLines = XmlHelper.GetInt(tableNode, "minlines");

                // Paged mode: each call draws at most PageMaxLines body rows, taken from where the
                // shared cursor stopped.
                if (this.PageMaxLines > 0)
                {
                    // Default position for rows whose index is not at a page edge.
                    Record Rd = SWDraw.Record.Middle;
                    // i counts rows drawn on this page only, while countForPage counts rows across
                    // all pages; the filler count below uses i.
                    for (int i = 0; i < this.PageMaxLines; i++)
                    {
                        //全都一样
                        if (!hasfilltr)
                        {
                            // With no tr and no filltr, nothing is drawn; the check below sees 0
                            // equal to 0 and leaves the loop on the first pass.
                            if (trl.Count > 0)
                            {
                                // Reset for each row so an edge chosen for the previous row does
                                // not carry over.
                                Rd = SWDraw.Record.Middle;
                                // Reads from the shared page cursor, not from i, so each page
                                // continues where the previous Draw stopped.
                                XmlNode node = trl[countForPage];
                                // Advanced before the edge tests, so the tests see the 1-based
                                // number of the row just taken, e.g. the first row overall tests
                                // as 1.
                                countForPage++;

                                    // Adding PageMaxLines before the modulo keeps the remainder
                                    // non-negative; with PageMaxLines 5, cursor values 1, 6, 11
                                    // give 1 (page start) and 5, 10 give 0 (page end).
                                    if ((countForPage + this.PageMaxLines) % this.PageMaxLines == 1)
                                    {
                                        Rd = SWDraw.Record.First;
                                    }
                                    if ((countForPage + this.PageMaxLines) % this.PageMaxLines == 0)
                                    {
                                        Rd = SWDraw.Record.Last;
                                    }
                                    // The body's final row closes the table even mid-page, e.g. 7
                                    // rows at 5 per page makes row 7 Last on page two.
                                    if (countForPage == trl.Count)
                                    {
                                        Rd = SWDraw.Record.Last;
                                    }

                                // A page holding only the body's final row, e.g. row 6 of 6 at 5
                                // per page, gets both edges as One.
                                if ((countForPage + this.PageMaxLines) % this.PageMaxLines == 1 && countForPage == trl.Count)
                                {
                                    Rd = SWDraw.Record.One;
                                }
                                if (trl.Count == 1)
                                {
                                    // A body with one tr is a complete one-row table, so it gets
                                    // all four outer edges whatever the page size.
                                    Rd = SWDraw.Record.One;
                                }

                                // Draws the content row with the chosen edges and moves y down by
                                // its height.
                                y += DrawTR(g, trs, x, y, node, Rd);
                            }
                            // Stops the page early once all rows are drawn; the cursor stays equal
                            // to trl.Count so the end-of-Draw check resets it.
                            if (countForPage == trl.Count)
                            {
                                break;
                            }

                        }
                        else
                        {
                            // Filler branch: content rows are drawn until the body runs out, and
                            // the remaining slots on that page are then filled from filltr
                            // templates.
                            if (trl.Count > 0)
                            {
                                // Reset per row as in the no-filler branch.
                                Rd = SWDraw.Record.Middle;
                                // Taken from the shared cursor, so a later call resumes at the
                                // next unread row.
                                XmlNode node = trl[countForPage];
                                countForPage++;
                                // Same First/Last rule as the no-filler branch, but the body's
                                // final row is not forced to Last because filler rows follow it on
                                // the page.
                                if ((countForPage + this.PageMaxLines) % this.PageMaxLines == 1)
                                {
                                    Rd = SWDraw.Record.First;
                                }
                                if ((countForPage + this.PageMaxLines) % this.PageMaxLines == 0)
                                {
                                    Rd = SWDraw.Record.Last;
                                }
                                // With one line per page, every content row is a whole page and
                                // gets all four outer edges.
                                if (this.PageMaxLines == 1)
                                {
                                    Rd = SWDraw.Record.One;
                                }
                                // Draws the content row, then checks whether it was the body's
                                // last one.
                                y += DrawTR(g, trs, x, y, node, Rd);


                                // Filler rows default to Middle, so only the final pad row closes
                                // the table with Last.
                                Rd = SWDraw.Record.Middle;
                                // Padding starts only once the final content row is drawn; pages
                                // filled before that end with the loop and no filler.
                                if (countForPage == trl.Count)
                                {
                                    // mod picks which of two filler templates starts the padding
                                    // so alternation continues across the boundary; an odd count
                                    // of drawn rows sets mod 1, making the first filler
                                    // fillList[1].
                                    int mod = 0;
                                    // A count of 1 is already odd, so this case gives the same mod
                                    // as the odd test below it.
                                    if (countForPage == 1)
                                    {
                                        mod = 1;
                                    }
                                    else if (countForPage % 2 != 0)
                                    {
                                        mod = 1;
                                    }
                                    // Pads the rest of the page; after row i, PageMaxLines - (i +
                                    // 1) fillers remain, e.g. 3 of 5 drawn leaves 2, the last of
                                    // which gets Last.
                                    for (int j = 0; j < this.PageMaxLines - (i + 1); j++)
                                    {
                                        // Sequence for two templates: j 0 takes fillList[mod], j 1
                                        // takes fillList[1 - mod], and they alternate from there,
                                        // e.g. mod 1 gives fillList[1], fillList[0], fillList[1].
                                        XmlNode curNode = null;
                                        // A single filler template is reused for every pad row;
                                        // with two or more, only indexes 0 and 1 are used.
                                        if (fillList.Count == 1)
                                            curNode = fillList[0];
                                        else
                                        {
                                            if (j == 0)
                                                curNode = fillList[Math.Abs(0 - mod)];
                                            else
                                            {
                                                if ((j + 1) % 2 == 0)
                                                    curNode = fillList[Math.Abs(1 - mod)];
                                                else
                                                    curNode = fillList[Math.Abs(0 - mod)];
                                            }
                                        }
                                        // When the content exactly fills the page, the pad count
                                        // is 0 and no filler is drawn; the last content row has
                                        // already taken Last from the modulo test.
                                        if (j == (this.PageMaxLines - (i + 1) - 1))
                                        {
                                            Rd = SWDraw.Record.Last;
                                        }
                                        y += DrawTR(g, trs, x, y, curNode, Rd);

                                    }

                                    // Ends the page after padding; the cursor equals trl.Count, so
                                    // the end-of-Draw check resets it and returns false.
                                    break;
                                }
                            }
                            else
                            {
                                // Body with no tr rows: the whole page is filler, alternating
                                // fillList[0] and fillList[1] from the first row, with
                                // First/Last/One set by position.
                                for (int j = 0; j < this.PageMaxLines; j++)
                                {
                                    // One template is reused for every row; with two or more, only
                                    // the first two alternate.
                                    XmlNode curNode = null;
                                    if (fillList.Count == 1)
                                        curNode = fillList[0];
                                    else
                                    {
                                        if (j == 0)
                                            curNode = fillList[0];
                                        else
                                        {
                                            if ((j + 1) % 2 == 0)
                                                curNode = fillList[1];
                                            else
                                                curNode = fillList[0];
                                        }
                                    }
                                    // Position by index across the full page, e.g. five filler
                                    // rows give First, Middle, Middle, Middle, Last.
                                    Rd = Record(j, this.PageMaxLines);
                                    y += DrawTR(g, trs, x, y, curNode, Rd);
                                }

                                // The inner loop has drawn a whole page, so the outer loop stops
                                // after one pass; allLine is 0, so the cursor is reset and Draw
                                // returns false.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Non-paged mode: the whole body is drawn in this one call, so the shared
                    // cursor is not read or moved.
                    Record Rd = SWDraw.Record.Middle;
                    // Wraps all non-paged body drawing, including indexing into trl and fillList.
                    try
                    {
                        // minlines applies only when paging is off; it sets how many rows the body
                        // shows and pads any shortfall with filler rows.
                        if (minLines > 0)//如果设置了minlines，只要不是为0的情况下，实现轮循，一个空行一个有内容的行，以此类推
                        {
                            // At most minLines rows come from this loop, so content rows beyond
                            // minLines are not drawn.
                            for (int i = 0; i < minLines; i++)
                            {
                                // u is a local copy of the row index, so unlike paging no cursor
                                // survives between Draw calls.
                                int u = i;
                                if (!hasfilltr)//所有行数据来自同一个SHIT数据(来判断是否有空白行填充)
                                {
                                    // With no tr and no filltr, every pass draws nothing.
                                    if (trl.Count > 0)
                                    {
                                        Rd = SWDraw.Record.Middle;
                                        // Indexed by the loop position; the break below leaves the
                                        // loop before u can pass the end of trl.
                                        XmlNode node = trl[u];
                                        // Made 1-based so the modulo edge tests match the paged
                                        // branch, e.g. minLines 4 with 2 rows gives row 1 First
                                        // and row 2 Last.
                                        u++;
                                        #region 设置边框
                                        // Same modulo edge rule as paging, with minLines as the
                                        // page size.
                                        if ((u + minLines) % minLines == 1)
                                        {
                                            Rd = SWDraw.Record.First;
                                        }
                                        if ((u + minLines) % minLines == 0)
                                        {
                                            Rd = SWDraw.Record.Last;
                                        }
                                        // The body's final row closes the table even when fewer
                                        // rows than minLines exist.
                                        if (u == trl.Count)
                                        {
                                            Rd = SWDraw.Record.Last;
                                        }
                                        
                                        // Case for a single-row body, where the first row of the
                                        // block is also the last one.
                                        if ((u + minLines) % minLines == 1 && u == trl.Count)
                                        {
                                            Rd = SWDraw.Record.One;
                                        }
                                        if (trl.Count == 1)
                                        {
                                            Rd = SWDraw.Record.One;
                                        }
                                        #endregion


                                        // Draws the content row at the current y and moves y down
                                        // by its height.
                                        y += DrawTR(g, trs, x, y, node, Rd);

                                        if (u == trl.Count)
                                        {
                                            // Fewer content rows than minlines and no filler:
                                            // drawing stops at the last row with no padding.
                                            break;
                                        }
                                    }
                                }
                                else//填充空白行和有内容的行(来自同一个SHIT数据)
                                {
                                   
                                    // Content followed by filler: content rows are drawn first and
                                    // filler rows pad the body up to minLines.
                                    if (trl.Count > 0)
                                    {
                                        #region 所有行数据来自不同的SHIT数据

                                        Rd = SWDraw.Record.Middle;
                                        // Same 1-based indexing as the no-filler branch.
                                        XmlNode node = trl[u];
                                        u++;
                                        #region 设置边框
                                        // Unlike the no-filler branch, reaching the last content
                                        // row alone does not force Last, because filler rows still
                                        // follow it.
                                        if ((u + minLines) % minLines == 1)
                                        {
                                            Rd = SWDraw.Record.First;
                                        }
                                        if ((u + minLines) % minLines == 0)
                                        {
                                            Rd = SWDraw.Record.Last;
                                        }

                                        if ((u + minLines) % minLines == 1 && u == trl.Count)
                                        {
                                            Rd = SWDraw.Record.One;
                                        }
                                        // With minLines 1, the single row drawn gets all four
                                        // outer edges.
                                        if (minLines == 1)
                                        {
                                            Rd = SWDraw.Record.One;
                                        }
                                        #endregion


                                        // Draws the content row before checking whether padding is
                                        // due.
                                        y += DrawTR(g, trs, x, y, node, Rd);


                                        // Filler rows default to Middle, so only the final pad row
                                        // gets Last.
                                        Rd = SWDraw.Record.Middle;
                                        // Rows drawn so far equal u, which is i + 1, so minLines -
                                        // (i + 1) filler rows remain, e.g. minLines 5 with 3
                                        // content rows leaves 2.
                                        if (u == trl.Count)
                                        {
                                            // Parity of the content count picks the starting
                                            // template, e.g. 3 content rows set mod 1, so the
                                            // first filler is fillList[1] and the second,
                                            // fillList[0], gets Last.
                                            int mod = 0;
                                            if (u == 1)
                                            {
                                                mod = 1;
                                            }
                                            else if (u % 2 != 0)
                                            {
                                                mod = 1;
                                            }
                                            // Pads after content up to minLines rows, alternating
                                            // filler templates from the parity held in mod.
                                            for (int j = 0; j < minLines - (i + 1); j++)
                                            {
                                                // Same template choice as the paged filler loop,
                                                // offset by mod.
                                                XmlNode curNode = null;
                                                if (fillList.Count == 1)
                                                    curNode = fillList[0];
                                                else
                                                {
                                                    if (j == 0)
                                                        curNode = fillList[Math.Abs(0 - mod)];
                                                    else
                                                    {
                                                        if ((j + 1) % 2 == 0)
                                                            curNode = fillList[Math.Abs(1 - mod)];
                                                        else
                                                            curNode = fillList[Math.Abs(0 - mod)];
                                                    }
                                                }
                                                // The last pad row takes Last so the table's bottom
                                                // edge closes after the padding.
                                                if (j == (minLines - (i + 1) - 1))
                                                {
                                                    Rd = SWDraw.Record.Last;
                                                }
                                                // Draws the pad row and moves y down by its height.
                                                y += DrawTR(g, trs, x, y, curNode, Rd);

                                            }

                                            // The body is complete once padding is drawn, so the
                                            // outer minLines loop ends here.
                                            break;
                                        }

                                        #endregion
                                    }
                                    else//如果只有空行数据，就会进入这个分支，每行数据都有边框
                                    {
                                        // Filler-only body: minLines filler rows, each with full
                                        // edges by position.
                                        for (int j = 0; j < minLines; j++)
                                        {
                                            // Template choice restarts at fillList[0] because no
                                            // content rows come before it.
                                            XmlNode curNode = null;
                                            if (fillList.Count == 1)
                                                curNode = fillList[0];
                                            else
                                            {
                                                if (j == 0)
                                                    curNode = fillList[0];
                                                else
                                                {
                                                    if ((j + 1) % 2 == 0)
                                                        curNode = fillList[1];
                                                    else
                                                        curNode = fillList[0];
                                                }
                                            }
                                            // Position by index over minLines, so the first filler
                                            // row gets First and the last gets Last.
                                            Rd = Record(j, minLines);
                                            y += DrawTR(g, trs, x, y, curNode, Rd);
                                        }

                                        // The inner loop has drawn all minLines rows, so the outer
                                        // loop stops after one pass.
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No maxlines or minlines: every tr is drawn once, first and last rows
                            // getting the outer edges.
                            int i = 0;
                            // On this path filltr rows are never drawn, only tr rows.
                            foreach (XmlNode trNode in trl)
                            {
                                #region 设置边框
                                // Position by index over all content rows, e.g. 4 rows give First,
                                // Middle, Middle, Last.
                                Rd = Record(i, trl.Count);
                                #endregion
                                // Draws the row and moves y down by its height.
                                y += DrawTR(g, trs, x, y, trNode, Rd);
                                i++;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception while drawing the body is shown in a message box and
                        // drawing goes on to the footer.
                        MessageBox.Show(e.ToString());
                    }
                }
            }
            #endregion
            #region 绘制表尾
            // Footer rows start back at the table's left edge.
            x = ox;
            // The footer is drawn after the body on every call, so a paged table repeats it on
            // each page.
            XmlNode tfoot = XmlHelper.GetChildNode(tableNode, "tfoot");
            // An absent or childless tfoot draws nothing.
            if (tfoot != null && tfoot.HasChildNodes)
            {
                // Parented to this table like the header, so footer rows take their outer edges
                // from this foot element's style.
                Element foot = new Element(tfoot, this);
                foot.accSelf();
                int i = 0;
                // Every child node of tfoot is drawn as a row and counted toward the row
                // positions.
                foreach (XmlNode trNode in tfoot.ChildNodes)
                {
                    // Position by index among footer children, e.g. a single footer row gets One.
                    Record record = this.Record(i, tfoot.ChildNodes.Count);
                    y += DrawTR(g, foot, x, y, trNode,record);
                    i++;
                }
            }
            #endregion

            // Returns true when paged rows remain so the caller draws another page; otherwise the
            // shared cursor is reset for the next table.
            bool isNext = false;
            // Without paging the cursor is not touched and Draw returns false.
            if (this.PageMaxLines > 0)
            {
                // A paged body with tr rows decides from the cursor; an empty or filler-only body
                // resets it below.
                if (allLine > 0)
                {
                    // countForPage is static, so a second paged table drawn before this one
                    // finishes would share and disturb the cursor.
                    if (Table.countForPage < allLine)
                    {
                        // Rows remain past the cursor, so the cursor is kept for the next page.
                        isNext = true;
                    }
                    else
                    {
                        // The cursor has reached the row count, so it is cleared for the next
                        // paged table.
                        Table.countForPage = 0;
                        isNext = false;
                    }
                }
                else
                {
                    // No content rows, so no page could follow; the cursor is cleared.
                    Table.countForPage = 0;
                    isNext = false;
                }
            }

            return isNext;
        }
        /// <summary>
        /// 绘制一行
        /// </summary>
        /// <param name="g"></param>
        /// <param name="parent"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="trNode"></param>
        private float DrawTR(Graphics g, Element parent, float x, float y, XmlNode trNode, SWDraw.Record Rd)
        {
            // Filled from the row style after accSelf and returned as the vertical advance for the
            // next row.
            float height;
            // Every child node of the row counts as a cell when choosing cell positions below.
            int count = trNode.ChildNodes.Count;
            int i = 0;
            // The row is parented to its section element, and the border values copied below are
            // read from that section's style.
            Element tr = new Element(trNode, parent);

            #region 去掉边框
            // All row border values are cleared first so only the edges chosen below for this row
            // position apply.
            tr.Style.SetValue(StyleType.border_top_color, null);
            tr.Style.SetValue(StyleType.border_top_style, null);
            tr.Style.SetValue(StyleType.border_top_width, null);
            tr.Style.SetValue(StyleType.border_right_color, null);
            tr.Style.SetValue(StyleType.border_right_style, null);
            tr.Style.SetValue(StyleType.border_right_width, null);
            tr.Style.SetValue(StyleType.border_bottom_color, null);
            tr.Style.SetValue(StyleType.border_bottom_style, null);
            tr.Style.SetValue(StyleType.border_bottom_width, null);
            tr.Style.SetValue(StyleType.border_left_color, null);
            tr.Style.SetValue(StyleType.border_left_style, null);
            tr.Style.SetValue(StyleType.border_left_width, null);
            #endregion
            // x and y are offset by the row's own X and Y for drawing its cells; the returned
            // height leaves this offset out.
            x += tr.X;
            y += tr.Y;


            // First takes the parent's top, left and right edges and uses the general border for
            // the bottom, giving inner lines between rows.
            if (Rd == SWDraw.Record.First)
            {
                tr.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", parent.Style.GetValue(StyleType.border_top_width), parent.Style.GetValue(StyleType.border_top_color), parent.Style.GetValue(StyleType.border_top_style)));
                tr.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", parent.Style.GetValue(StyleType.border_left_width), parent.Style.GetValue(StyleType.border_left_color), parent.Style.GetValue(StyleType.border_left_style)));
                tr.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", parent.Style.GetValue(StyleType.border_right_width), parent.Style.GetValue(StyleType.border_right_color), parent.Style.GetValue(StyleType.border_right_style)));
                tr.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", parent.Style.GetValue(StyleType.border_width), parent.Style.GetValue(StyleType.border_color), parent.Style.GetValue(StyleType.border_style)));
            }
            else if (Rd == SWDraw.Record.Last)
            {
                // Last row: outer left, right and bottom edges from the parent, with the general
                // border on top as the line shared with the row above.
                tr.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", parent.Style.GetValue(StyleType.border_right_width), parent.Style.GetValue(StyleType.border_right_color), parent.Style.GetValue(StyleType.border_right_style)));
                tr.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", parent.Style.GetValue(StyleType.border_bottom_width), parent.Style.GetValue(StyleType.border_bottom_color), parent.Style.GetValue(StyleType.border_bottom_style)));
                tr.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", parent.Style.GetValue(StyleType.border_left_width), parent.Style.GetValue(StyleType.border_left_color), parent.Style.GetValue(StyleType.border_left_style)));
                tr.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", parent.Style.GetValue(StyleType.border_width), parent.Style.GetValue(StyleType.border_color), parent.Style.GetValue(StyleType.border_style)));
            }
            else if (Rd == SWDraw.Record.Middle)
            {
                // Middle row: outer left and right edges, with the general border on top and
                // bottom, so inner lines sit between adjacent rows.
                tr.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", parent.Style.GetValue(StyleType.border_right_width), parent.Style.GetValue(StyleType.border_right_color), parent.Style.GetValue(StyleType.border_right_style)));
                tr.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", parent.Style.GetValue(StyleType.border_left_width), parent.Style.GetValue(StyleType.border_left_color), parent.Style.GetValue(StyleType.border_left_style)));
                tr.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", parent.Style.GetValue(StyleType.border_width), parent.Style.GetValue(StyleType.border_color), parent.Style.GetValue(StyleType.border_style)));
                tr.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", parent.Style.GetValue(StyleType.border_width), parent.Style.GetValue(StyleType.border_color), parent.Style.GetValue(StyleType.border_style)));
            }
            else
            {
                // One, a row that is the only row, takes all four outer edges from the parent.
                tr.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", parent.Style.GetValue(StyleType.border_top_width), parent.Style.GetValue(StyleType.border_top_color), parent.Style.GetValue(StyleType.border_top_style)));
                tr.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", parent.Style.GetValue(StyleType.border_bottom_width), parent.Style.GetValue(StyleType.border_bottom_color), parent.Style.GetValue(StyleType.border_bottom_style)));
                tr.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", parent.Style.GetValue(StyleType.border_right_width), parent.Style.GetValue(StyleType.border_right_color), parent.Style.GetValue(StyleType.border_right_style)));
                tr.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", parent.Style.GetValue(StyleType.border_left_width), parent.Style.GetValue(StyleType.border_left_color), parent.Style.GetValue(StyleType.border_left_style)));
            }
            // accSelf runs once the edge keys for this position are set, before the height is read
            // and before the cell loop copies these keys.
            tr.accSelf();

            // Row height is read from the row style, so the advance is the same whatever the cells
            // draw.
            height = tr.Style.height;

            // Each cell's position among the row's cells is held here for DrawTD.
            Record rec;
            // x is local to this row, so the cell widths accumulated here do not move the caller's
            // x.
            foreach (XmlNode td in trNode.ChildNodes)
            {
                // Cell position within the row decides which vertical edges come from the row's
                // outer border.
                rec = Record(i, count);
                // Each cell returns its style width, which places the next cell to its right.
                x += DrawTD(g, tr, x, y, td,rec);
                i++;
            }

            // Only the row style height is returned, whatever height the cells report.
            return height;
        }
        /// <summary>
        /// 绘制一列
        /// </summary>
        /// <param name="g"></param>
        /// <param name="tr"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="tdNode"></param>
        private float DrawTD(Graphics g, Element tr, float x, float y, XmlNode tdNode, SWDraw.Record Rd)
        {
            // The row pen is cloned so square caps and per-side settings do not alter the row's
            // own pen.
            Pen cellPen = (Pen)tr.Pen.Clone();
            // Square caps extend each side line half a pen width past its endpoints, so adjacent
            // edges meet at the corners.
            cellPen.StartCap = LineCap.Square;
            cellPen.EndCap = LineCap.Square;
            
            // The four side pens are built from the cloned pen; cellPen is disposed right after,
            // while the side pens are disposed separately after drawing.
            SWDraw.Pens pens = new SWDraw.Pens(cellPen);
            cellPen.Dispose();
            // The cell is parented to the row, and its edges are copied from the row style below.
            Element td = new Element(tdNode, tr);

            #region 是否显示边框
            // The cell's drawing origin is set to its slot in the row before its style is
            // processed.
            td.CurrentX = x;
            td.CurrentY = y;
            // As in DrawTR, all cell border values are cleared so only the edges chosen for this
            // cell position remain.
            td.Style.SetValue(StyleType.border_top_color, null);
            td.Style.SetValue(StyleType.border_top_style, null);
            td.Style.SetValue(StyleType.border_top_width, null);
            td.Style.SetValue(StyleType.border_right_color, null);
            td.Style.SetValue(StyleType.border_right_style, null);
            td.Style.SetValue(StyleType.border_right_width, null);
            td.Style.SetValue(StyleType.border_bottom_color, null);
            td.Style.SetValue(StyleType.border_bottom_style, null);
            td.Style.SetValue(StyleType.border_bottom_width, null);
            td.Style.SetValue(StyleType.border_left_color, null);
            td.Style.SetValue(StyleType.border_left_style, null);
            td.Style.SetValue(StyleType.border_left_width, null);

            #endregion

            if (Rd == SWDraw.Record.First)
            {
                // First cell: top, left and bottom come from the row, so a First row's First cell
                // ends up with the table's outer top and left edges.
                td.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", tr.Style.GetValue(StyleType.border_top_width), tr.Style.GetValue(StyleType.border_top_color), tr.Style.GetValue(StyleType.border_top_style)));
                td.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", tr.Style.GetValue(StyleType.border_left_width), tr.Style.GetValue(StyleType.border_left_color), tr.Style.GetValue(StyleType.border_left_style)));
                td.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", tr.Style.GetValue(StyleType.border_bottom_width), tr.Style.GetValue(StyleType.border_bottom_color), tr.Style.GetValue(StyleType.border_bottom_style)));
                // First cell's right edge uses the general border between cells; its value comes
                // from StyleType.border, not border_right_width.
                td.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", tr.Style.GetValue(StyleType.border), tr.Style.GetValue(StyleType.border_color), tr.Style.GetValue(StyleType.border_style)));
            }
            else if (Rd == SWDraw.Record.Last)
            {
                // Last cell: top, right and bottom come from the row's outer edges.
                td.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", tr.Style.GetValue(StyleType.border_top_width), tr.Style.GetValue(StyleType.border_top_color), tr.Style.GetValue(StyleType.border_top_style)));
                td.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", tr.Style.GetValue(StyleType.border_right_width), tr.Style.GetValue(StyleType.border_right_color), tr.Style.GetValue(StyleType.border_right_style)));
                td.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", tr.Style.GetValue(StyleType.border_bottom_width), tr.Style.GetValue(StyleType.border_bottom_color), tr.Style.GetValue(StyleType.border_bottom_style)));
                // Last cell takes the row's outer right edge and the general border on the left.
                td.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", tr.Style.GetValue(StyleType.border), tr.Style.GetValue(StyleType.border_color), tr.Style.GetValue(StyleType.border_style)));
            }
            else if(Rd==SWDraw.Record.Middle)
            {
                // Middle cell: row top and bottom, with the general border on both sides, so the
                // line between two cells is drawn by each neighbour.
                td.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", tr.Style.GetValue(StyleType.border_top_width), tr.Style.GetValue(StyleType.border_top_color), tr.Style.GetValue(StyleType.border_top_style)));
                td.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", tr.Style.GetValue(StyleType.border_bottom_width), tr.Style.GetValue(StyleType.border_bottom_color), tr.Style.GetValue(StyleType.border_bottom_style)));
                td.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", tr.Style.GetValue(StyleType.border), tr.Style.GetValue(StyleType.border_color), tr.Style.GetValue(StyleType.border_style)));
                td.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", tr.Style.GetValue(StyleType.border), tr.Style.GetValue(StyleType.border_color), tr.Style.GetValue(StyleType.border_style)));
            }
            else
            {
                // One, a row's only cell, takes all four edges from the row.
                td.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", tr.Style.GetValue(StyleType.border_top_width), tr.Style.GetValue(StyleType.border_top_color), tr.Style.GetValue(StyleType.border_top_style)));
                td.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", tr.Style.GetValue(StyleType.border_bottom_width), tr.Style.GetValue(StyleType.border_bottom_color), tr.Style.GetValue(StyleType.border_bottom_style)));
                td.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", tr.Style.GetValue(StyleType.border_right_width), tr.Style.GetValue(StyleType.border_right_color), tr.Style.GetValue(StyleType.border_right_style)));
                td.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", tr.Style.GetValue(StyleType.border_left_width), tr.Style.GetValue(StyleType.border_left_color), tr.Style.GetValue(StyleType.border_left_style)));
            }
            // The cell style is processed after its edges are set; SetPens and the width and
            // height reads below use the result.
            td.accSelf();

            // Returned to DrawTR to advance x to the next cell.
            float width = td.Style.width;
            float height = td.Style.height;

            // The side pens take the widths, dash styles and colors of the edges chosen above.
            SetPens(pens, td);

            // Background and borders are drawn before the text so the text lies on top.
            using (Brush back = new SolidBrush(td.Style.background_color)) SWDraw.Table.TD(g, pens, td.OriginalRegion, back);
            // Each side pen is released once the cell box is painted.
            pens.TopPen.Dispose();
            pens.RightPen.Dispose();
            pens.BottomPen.Dispose();
            pens.LeftPen.Dispose();
           
            #region set text
            // A cell with no child nodes draws only its background and border box.
            if (tdNode.HasChildNodes)
            {
                // The format attribute picks the renderer; an unknown value falls to default and
                // draws plain centered text.
                if (tdNode.Attributes["format"] != null)
                {
                    // Trimmed and lower-cased, so values such as " Auto " or "TEXT" match the
                    // cases below.
                    string format = tdNode.Attributes["format"].Value.Trim().ToLower();
                    switch (format)
                    {
                        // "text" and any unrecognised format share this branch.
                        case "text":
                        default:
                            Text text = new Text(tdNode, td, false, true);
                            // Centres the content; the cell background has already been painted by
                            // SWDraw.Table.TD.
                            text.Style.Add("text-align:center;text-valign:middle;background-color:null");
                            text.accSelf();
                            // Removed after accSelf, so these keys are absent when Draw runs.
                            text.Style.Remove(StyleType.background_color);
                            text.Style.Remove(StyleType.padding);
                            text.Draw(g);
                            break;
                        case "child":
                            // Each child node becomes an element through Parser.CreateElement with
                            // the cell as parent and is drawn in document order.
                            foreach (XmlNode element in tdNode.ChildNodes)
                            {
                                Element child = Parser.CreateElement(element, td);
                                child.Draw(g);
                            }
                            break;
                        case "p":
                            // The whole cell node is laid out as one paragraph inside the cell.
                            Paragraph pp = new Paragraph(tdNode, td, true);
                            pp.Draw(g);
                            break;
                        case "auto":
                            // "auto" draws a single text child as centered Text and anything else
                            // as a Paragraph.
                            if (tdNode.ChildNodes.Count == 1 && tdNode.FirstChild.Name.Trim().ToLower() == "#text")
                            {
                                // Unlike the "text" case, only padding is removed here, so the
                                // background_color key stays on the text style.
                                Text textc = new Text(tdNode, td, false, true);
                                textc.Style.Add("text-align:center;text-valign:middle;background-color:null");
                                textc.accSelf();
                                textc.Style.Remove(StyleType.padding);
                                textc.Draw(g);

                            }
                            else
                            {
                                // Mixed or element content in "auto" mode is laid out as a
                                // paragraph.
                                Paragraph pa = new Paragraph(tdNode, td, true);
                                pa.Draw(g);
                            }

                            break;
                    }
                }
                else
                {
                    // No format attribute: drawn exactly as the "text" case.
                    Text text = new Text(tdNode, td, false, true);
                    text.Style.Add("text-align:center;text-valign:middle;background-color:null");
                    text.accSelf();
                    text.Style.Remove(StyleType.background_color);
                    text.Style.Remove(StyleType.padding);
                    text.Draw(g);
                }
            }

            #endregion
            x += td.X;
            y += td.Y;


            // Only the cell width is returned; the caller adds it to x to place the next cell.
            return width;
        }

        /// <summary>
        /// Copies each side's width, dash style and color from the cell style onto the matching
        /// pen.
        /// </summary>
        private void SetPens(SWDraw.Pens pens, Element element)
        {
            // Called after td.accSelf, so these per-side values are the edges chosen in DrawTD for
            // this cell position.
            pens.TopPen.Width = element.Style.border_top_width;
            pens.RightPen.Width = element.Style.border_right_width;
            pens.BottomPen.Width = element.Style.border_bottom_width;
            pens.LeftPen.Width = element.Style.border_left_width;

            // Each side keeps its own dash style, so a row or cell can mix solid outer edges with
            // different inner lines.
            pens.TopPen.DashStyle = element.Style.border_top_style;
            pens.RightPen.DashStyle = element.Style.border_right_style;
            pens.BottomPen.DashStyle = element.Style.border_bottom_style;
            pens.LeftPen.DashStyle = element.Style.border_left_style;

            // Colors are set last; each pen's width, dash style and color come from the same side
            // of the cell style.
            pens.TopPen.Color = element.Style.border_top_color;
            pens.RightPen.Color = element.Style.border_right_color;
            pens.BottomPen.Color = element.Style.border_bottom_color;
            pens.LeftPen.Color = element.Style.border_left_color;

        }

        /// <summary>
        /// Position by index: count 1 gives One, index 0 First, index count-1 Last, anything else
        /// Middle.
        /// </summary>
        private SWDraw.Record Record(int i, int count)
        {
            // Middle is the default for any index strictly between the first and the last.
            SWDraw.Record Rd = SWDraw.Record.Middle;
            // Count 1 is tested first, so a lone item is One even though its index is also 0.
            if (count == 1)
            {
                Rd = SWDraw.Record.One;
            }
            else
            {
                // For count 2 the items are First then Last, and no Middle occurs.
                if (i == 0)
                {
                    Rd = SWDraw.Record.First;
                }
                else if (i == count - 1)
                {
                    Rd = SWDraw.Record.Last;
                }
            }
            // Example: count 3 gives 0 First, 1 Middle, 2 Last.
            return Rd;
        }
    }
}

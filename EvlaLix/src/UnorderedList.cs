/*
 * Draws an XML list node by turning each child node into a bordered cell, placing cells side by
 * side or stacked according to the list's "rep" attribute. Draw walks the children, asks Record
 * for each child's position (only one, first, middle or last), and hands it to DrawLI. DrawLI
 * builds an Element for the item, rebuilds its borders from the list's style based on that
 * position, draws the cell, then draws the item's content according to its "format" attribute.
 * DrawLI returns the item's width or height, which Draw adds to its cursor to place the next item.
 * SetPens copies the item's resolved border values into the pens used for the cell.
 */
namespace EvlaLix {
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using System.Drawing;
	
	/// <summary>
	/// Draws an unordered list whose items are laid out horizontally or vertically.
	/// </summary>
	public class UnorderedList: Element {
		/// <summary>
		/// The list's XML node, stored by both constructors; Draw reads its "rep" attribute and
		/// child nodes.
		/// </summary>
		private XmlNode uiNode = null;
		/// <summary>
		/// Set only by the four-argument constructor; the two-argument constructor leaves it false.
		/// </summary>
		private bool _partOf = false;


		/// <summary>
		/// Adds default border, alignment and padding values to Style and always calls accSelf.
		/// </summary>
		public UnorderedList(XmlNode node, Element parent) : base(node, parent) {
			this.Style.Add("border:0;text-align:left;text-valign:top;padding:null");
			accSelf();
			uiNode = node;
		}

		/// <summary>
		/// Same defaults as the two-argument constructor, but accSelf runs only when self is true.
		/// </summary>
		public UnorderedList(XmlNode node, Element parent, bool self, bool partOf) : base(node, parent) {
			this.Style.Add("border:0;text-align:left;text-valign:top;padding:null");
			if (self) {
				accSelf();
			}
			uiNode = node;
			_partOf = partOf;
		}

		public override bool Draw(Graphics g) {
			
			float liX = CurrentX;
			float liY = CurrentY;

			// _x and _y are the cursors for the next item, starting at the list's current
			// position.
			float _x = liX;
			float _y = liY;

			Pen pen = this.Pen;

			int index = 0;
			int count = uiNode.ChildNodes.Count;

			// A missing "rep" means "h"; the value is trimmed and lower-cased, so " H " is
			// horizontal, and any other value, such as "v" or "x", stacks the items vertically.
			string rep = XmlHelper.GetAttText(uiNode, "rep");
			rep = rep == null ? "h" : rep;
			rep = rep.Trim().ToLower();

			// Each child node, whatever its node type, is counted and drawn as an item.
			// Horizontally the returned width moves _x: two items 40 and 60 wide starting at x=10
			// are drawn at 10 and 50, leaving _x at 110.
			if (rep == "h") {
				foreach (XmlNode liNode in uiNode.ChildNodes) {
					SWDraw.Record record = Record(index, count);
					_x += DrawLI(g, this, _x, _y, liNode, record, true);
					index++;
				}
			} else {
				foreach (XmlNode liNode in uiNode.ChildNodes) {
					SWDraw.Record record = Record(index, count);
					_y += DrawLI(g, this, _x, _y, liNode, record, false);
					index++;
				}
			}
			// Always returns false, in both layouts.
			return false;
		}

		/// <summary>
		/// Draws one item at (x, y) inside tr and returns its width when getWidth is true,
		/// otherwise its height.
		/// </summary>
		private float DrawLI(Graphics g, Element tr, float x, float y, XmlNode tdNode, SWDraw.Record Rd, bool getWidth) {
			// Cloning keeps the square caps off the list's own pen; the clone is disposed once
			// SWDraw.Pens has been built from it.
			Pen itemPen = (Pen)tr.Pen.Clone();
			itemPen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
			itemPen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
			SWDraw.Pens pens = new SWDraw.Pens(itemPen);
			itemPen.Dispose();

			Element td = new Element(tdNode, tr);
			td.CurrentX = x;
			td.CurrentY = y;

			// All twelve border values of the item are cleared, so the branch below decides every
			// side from the list's style.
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

			// The first item takes the list's top, left and bottom borders and uses the list's
			// general border, border_color and border_style on its right side as the separator.
			// Last mirrors this with the list's right side and a general left side; Middle uses
			// general values on both left and right. In a three-item row, only the first item gets
			// the list's left edge and only the last gets its right edge.
			if (Rd == SWDraw.Record.First) {
				td.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", tr.Style.GetValue(StyleType.border_top_width), tr.Style.GetValue(StyleType.border_top_color), tr.Style.GetValue(StyleType.border_top_style)));
				td.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", tr.Style.GetValue(StyleType.border_left_width), tr.Style.GetValue(StyleType.border_left_color), tr.Style.GetValue(StyleType.border_left_style)));
				td.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", tr.Style.GetValue(StyleType.border_bottom_width), tr.Style.GetValue(StyleType.border_bottom_color), tr.Style.GetValue(StyleType.border_bottom_style)));
				td.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", tr.Style.GetValue(StyleType.border), tr.Style.GetValue(StyleType.border_color), tr.Style.GetValue(StyleType.border_style)));
			} else if (Rd == SWDraw.Record.Last) {
				td.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", tr.Style.GetValue(StyleType.border_top_width), tr.Style.GetValue(StyleType.border_top_color), tr.Style.GetValue(StyleType.border_top_style)));
				td.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", tr.Style.GetValue(StyleType.border_right_width), tr.Style.GetValue(StyleType.border_right_color), tr.Style.GetValue(StyleType.border_right_style)));
				td.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", tr.Style.GetValue(StyleType.border_bottom_width), tr.Style.GetValue(StyleType.border_bottom_color), tr.Style.GetValue(StyleType.border_bottom_style)));
				td.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", tr.Style.GetValue(StyleType.border), tr.Style.GetValue(StyleType.border_color), tr.Style.GetValue(StyleType.border_style)));
			} else if (Rd == SWDraw.Record.Middle) {
				td.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", tr.Style.GetValue(StyleType.border_top_width), tr.Style.GetValue(StyleType.border_top_color), tr.Style.GetValue(StyleType.border_top_style)));
				td.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", tr.Style.GetValue(StyleType.border_bottom_width), tr.Style.GetValue(StyleType.border_bottom_color), tr.Style.GetValue(StyleType.border_bottom_style)));
				td.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", tr.Style.GetValue(StyleType.border), tr.Style.GetValue(StyleType.border_color), tr.Style.GetValue(StyleType.border_style)));
				td.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", tr.Style.GetValue(StyleType.border), tr.Style.GetValue(StyleType.border_color), tr.Style.GetValue(StyleType.border_style)));
			} else {
				td.Style.Add(string.Format("border-top-width:{0};border-top-color:{1};border-top-style:{2};", tr.Style.GetValue(StyleType.border_top_width), tr.Style.GetValue(StyleType.border_top_color), tr.Style.GetValue(StyleType.border_top_style)));
				td.Style.Add(string.Format("border-bottom-width:{0};border-bottom-color:{1};border-bottom-style:{2};", tr.Style.GetValue(StyleType.border_bottom_width), tr.Style.GetValue(StyleType.border_bottom_color), tr.Style.GetValue(StyleType.border_bottom_style)));
				td.Style.Add(string.Format("border-right-width:{0};border-right-color:{1};border-right-style:{2};", tr.Style.GetValue(StyleType.border_right_width), tr.Style.GetValue(StyleType.border_right_color), tr.Style.GetValue(StyleType.border_right_style)));
				td.Style.Add(string.Format("border-left-width:{0};border-left-color:{1};border-left-style:{2};", tr.Style.GetValue(StyleType.border_left_width), tr.Style.GetValue(StyleType.border_left_color), tr.Style.GetValue(StyleType.border_left_style)));
			}

			// accSelf runs after the borders are set; width, height and the pens below are read
			// from the style it leaves.
			td.accSelf();
			float width = td.Style.width;
			float height = td.Style.height;

			SetPens(pens, td);
			// The brush is disposed as soon as SWDraw.Table.TD returns, and the four pens right
			// after.
			using (Brush back = new SolidBrush(td.Style.background_color)) SWDraw.Table.TD(g, pens, td.OriginalRegion, back);
			pens.TopPen.Dispose();
			pens.RightPen.Dispose();
			pens.BottomPen.Dispose();
			pens.LeftPen.Dispose();

			// An item with no child nodes gets only its cell, with no content drawn.
			if (tdNode.HasChildNodes) {
				// Without a format attribute, the item is drawn as text, the same as the "text"
				// value and any unrecognised value.
				if (tdNode.Attributes["format"] != null) {
					string format = tdNode.Attributes["format"].Value.Trim().ToLower();
					switch (format) {
                        case "text":
                            {
                                Text tdText = new Text(tdNode, td, false, true);
                                tdText.Style.Add("text-align:left;text-valign:top;background-color:null");
                                tdText.accSelf();
                                tdText.Style.Remove(StyleType.background_color);
                                tdText.Style.Remove(StyleType.padding);
                                tdText.Draw(g);
                                break;
                            }
						// Each child node is turned into an Element by Parser.CreateElement with
						// the cell as its parent, then drawn.
						case "child": {
								foreach (XmlNode liChildNode in tdNode.ChildNodes) {
									Element liElement = Parser.CreateElement(liChildNode, td);
									liElement.Draw(g);
								}
								break;
							}
						case "p": {
								Paragraph tdP = new Paragraph(tdNode, td, true);
								tdP.Draw(g);
								break;
							}
						case "auto": {
								// Text is used only when the item's sole child is a text node;
								// anything else, including several children, goes to Paragraph.
								if (tdNode.ChildNodes.Count == 1 && tdNode.FirstChild.Name.Trim().ToLower() == "#text") {
									Text tdText = new Text(tdNode, td, false, true);
									tdText.Style.Add("text-align:left;text-valign:top;background-color:null");
									tdText.accSelf();
									tdText.Style.Remove(StyleType.padding);
									tdText.Draw(g);
								} else {
									Paragraph tdP = new Paragraph(tdNode, td, true);
									tdP.Draw(g);
								}
								break;
							}
						default: {
								Text tdText = new Text(tdNode, td, false, true);
								tdText.Style.Add("text-align:left;text-valign:top;background-color:null");
								tdText.accSelf();
								tdText.Style.Remove(StyleType.background_color);
								tdText.Style.Remove(StyleType.padding);
								tdText.Draw(g);
								break;
							}

					}
				} else {
					Text tdText = new Text(tdNode, td, false, true);
					tdText.Style.Add("text-align:left;text-valign:top;background-color:null");
					tdText.accSelf();
					tdText.Style.Remove(StyleType.background_color);
					tdText.Style.Remove(StyleType.padding);
					tdText.Draw(g);
				}
			}
			x += td.X;
			y += td.Y;
			// Horizontal layout passes getWidth true and vertical passes false, so the caller gets
			// the size along its own direction of travel.
			if (getWidth) return width; else return height;
		}

		/// <summary>
		/// Sets width, dash style and colour on each of the four pens from the item's style.
		/// </summary>
		private void SetPens(SWDraw.Pens pens, Element element) {
			pens.TopPen.Width = element.Style.border_top_width;
			pens.RightPen.Width = element.Style.border_right_width;
			pens.BottomPen.Width = element.Style.border_bottom_width;
			pens.LeftPen.Width = element.Style.border_left_width;
			pens.TopPen.DashStyle = element.Style.border_top_style;
			pens.RightPen.DashStyle = element.Style.border_right_style;
			pens.BottomPen.DashStyle = element.Style.border_bottom_style;
			pens.LeftPen.DashStyle = element.Style.border_left_style;
			pens.TopPen.Color = element.Style.border_top_color;
			pens.RightPen.Color = element.Style.border_right_color;
			pens.BottomPen.Color = element.Style.border_bottom_color;
			pens.LeftPen.Color = element.Style.border_left_color;
		}

		/// <summary>
		/// Classifies the item at index i out of count items. A count of 1 gives One for any index;
		/// otherwise index 0 is First, index count-1 is Last and the rest are Middle. Count 3 gives
		/// First, Middle, Last; count 2 gives First, Last.
		/// </summary>
		private SWDraw.Record Record(int i, int count) {
			SWDraw.Record record = SWDraw.Record.Middle;
			if (count == 1) {
				record = SWDraw.Record.One;
			} else {
				if (i == 0) {
					record = SWDraw.Record.First;
				} else if (i == count - 1) {
					record = SWDraw.Record.Last;
				}
			}
			return record;
		}
	}
}

using System.Drawing;

namespace SWDraw
{
    /// <summary>A row's or cell's place in its run: first, between, last, or the only one.</summary>
    public enum Record
    {
        First,
        Middle,
        Last,
        One
    }

    /// <summary>One pen per side of a cell, each a copy of the given pen.</summary>
    public class Pens
    {
        private Pen topPen;
        private Pen rightPen;
        private Pen bottomPen;
        private Pen leftPen;

        public Pens(Pen pen)
        {
            TopPen = (Pen)pen.Clone();
            RightPen = (Pen)pen.Clone();
            BottomPen = (Pen)pen.Clone();
            LeftPen = (Pen)pen.Clone();
        }
        public Pen TopPen
        {
            get { return topPen; }
            set { topPen = value; }
        }
        public Pen RightPen
        {
            get { return rightPen; }
            set { rightPen = value; }
        }
        public Pen BottomPen
        {
            get { return bottomPen; }
            set { bottomPen = value; }
        }
        public Pen LeftPen
        {
            get { return leftPen; }
            set { leftPen = value; }
        }
    }

    public class Table
    {
        /// <summary>Fills the cell, then draws each side whose pen is wider than 0.</summary>
        public static void TD(Graphics g, Pens pens, RectangleF rect, Brush brush)
        {
            g.FillRectangle(brush, rect);
            if (pens.TopPen.Width > 0) g.DrawLine(pens.TopPen, rect.Left, rect.Top, rect.Right, rect.Top);
            if (pens.RightPen.Width > 0) g.DrawLine(pens.RightPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
            if (pens.BottomPen.Width > 0) g.DrawLine(pens.BottomPen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
            if (pens.LeftPen.Width > 0) g.DrawLine(pens.LeftPen, rect.Left, rect.Top, rect.Left, rect.Bottom);
        }
    }
}

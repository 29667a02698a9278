using System;
using System.Drawing;

namespace EvlaLix
{
    public class Tools
    {
        /// <summary>A margin in whole units, as PageSettings.Margins holds it.</summary>
        public static int MarginValue(float value)
        {
            return (int)Math.Round(value);
        }

        public static void DrawRectangleF(Graphics g, Pen pen, RectangleF rect)
        {
            g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}

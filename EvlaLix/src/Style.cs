using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvlaLix
{
    /// <summary>
    /// 样式：an element's CSS as StyleType/value pairs. Add takes "name:value;" text, later values
    /// win; "null" or an empty value removes the entry. Shorthands set their per-side entries too:
    /// padding and margin (1 to 4 values), border (a width, as in "border:0.3") sets border_width
    /// and the four side widths, border_width, border_color and border_style set the four sides.
    /// Lengths are millimetres (or cm), font sizes points.
    /// </summary>
    public class Style
    {
        /// <summary>
        /// Keys are whole property names; shorthand entries sit beside the per-side entries they
        /// expanded into.
        /// </summary>
        private Dictionary<StyleType, string> values = new Dictionary<StyleType, string>();

        public void Add(string css)
        {
            // Pieces without a colon, such as the empty piece after a trailing ';', are skipped,
            // and unknown names are ignored.
            foreach (string item in css.Split(';'))
            {
                int i = item.IndexOf(':');
                if (i < 0) continue;
                // "border-top-width" becomes border_top_width, matching the StyleType names.
                string name = item.Substring(0, i).Trim().ToLower().Replace('-', '_');
                StyleType type;
                // Enum.TryParse is case-sensitive here, so the lower-cased "float" has to be
                // mapped to the Float member by hand.
                if (name == "float") name = "Float";
                // Enum.TryParse also accepts numeric text such as "3", which would pick a member
                // by its number; requiring a leading letter stops that.
                if (name.Length > 0 && char.IsLetter(name[0]) && Enum.TryParse(name, out type))
                {
                    SetValue(type, item.Substring(i + 1).Trim());
                }
            }
        }

        public Style Copy()
        {
            Style s = new Style();
            s.values = new Dictionary<StyleType, string>(values);
            return s;
        }

        public string GetValue(StyleType type)
        {
            string v;
            return values.TryGetValue(type, out v) ? v : null;
        }

        public void SetValue(StyleType type, string value)
        {
            // Removal still falls through to the switch, so clearing a shorthand also clears every
            // per-side entry it set.
            if (value == null || value == "" || value.ToLower() == "null")
                values.Remove(type);
            else
                values[type] = value;
            switch (type)
            {
                case StyleType.padding:
                    Sides(value, StyleType.padding_top, StyleType.padding_right, StyleType.padding_bottom, StyleType.padding_left);
                    break;
                case StyleType.margin:
                    Sides(value, StyleType.margin_top, StyleType.margin_right, StyleType.margin_bottom, StyleType.margin_left);
                    break;
                case StyleType.border:
                    // A border value only reaches the widths; its colour and style entries are
                    // left alone.
                    SetValue(StyleType.border_width, value);
                    break;
                case StyleType.border_width:
                    Sides(value, StyleType.border_top_width, StyleType.border_right_width, StyleType.border_bottom_width, StyleType.border_left_width);
                    break;
                case StyleType.border_color:
                    Sides(value, StyleType.border_top_color, StyleType.border_right_color, StyleType.border_bottom_color, StyleType.border_left_color);
                    break;
                case StyleType.border_style:
                    Sides(value, StyleType.border_top_style, StyleType.border_right_style, StyleType.border_bottom_style, StyleType.border_left_style);
                    break;
            }
        }

        /// <summary>CSS order: one value for all sides, two for top/bottom and right/left, and so on.</summary>
        private void Sides(string value, StyleType top, StyleType right, StyleType bottom, StyleType left)
        {
            // Null or blank text gives no parts, and one null part then removes all four sides.
            string[] v = (value != null ? value : "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (v.Length == 0) v = new string[] { null };
            SetValue(top, v[0]);
            // Example: "1 2 3" sets top 1, right 2, bottom 3 and left 2; "1 2" sets top and bottom
            // to 1, right and left to 2.
            SetValue(right, v.Length > 1 ? v[1] : v[0]);
            SetValue(bottom, v.Length > 2 ? v[2] : v[0]);
            SetValue(left, v.Length > 3 ? v[3] : (v.Length > 1 ? v[1] : v[0]));
        }

        public void Remove(StyleType type)
        {
            SetValue(type, null);
        }

        public bool Contains(StyleType type)
        {
            return values.ContainsKey(type);
        }

        /// <summary>
        /// A missing or unparsable value reads as 0. "cm" is turned into millimetres ("1.5cm" gives
        /// 15), and "mm" and "pt" are only stripped, so "12pt" gives 12.
        /// </summary>
        private float Length(StyleType type)
        {
            string v = GetValue(type);
            float f;
            if (v == null) return 0;
            v = v.ToLower();
            if (v.EndsWith("cm")) return float.TryParse(v.Replace("cm", ""), out f) ? f * 10 : 0;
            return float.TryParse(v.Replace("mm", "").Replace("pt", ""), out f) ? f : 0;
        }

        private Color ColorOf(StyleType type, Color missing)
        {
            string v = GetValue(type);
            if (v == null) return missing;
            // Unparsable colour text falls back to the given default instead of throwing.
            try { return ColorTranslator.FromHtml(v); } catch (Exception) { return missing; }
        }

        /// <summary>The value in lower case, or "" when there is none.</summary>
        private string Lower(StyleType type)
        {
            string v = GetValue(type);
            return v != null ? v.ToLower() : "";
        }

        private DashStyle DashOf(StyleType type)
        {
            switch (Lower(type))
            {
                case "dashed": case "dash": return DashStyle.Dash;
                case "dotted": case "dot": return DashStyle.Dot;
                case "dashdot": return DashStyle.DashDot;
                case "dashdotdot": return DashStyle.DashDotDot;
                default: return DashStyle.Solid;
            }
        }

        private StringAlignment AlignOf(StyleType type)
        {
            switch (Lower(type))
            {
                case "center": case "middle": return StringAlignment.Center;
                case "right": case "bottom": return StringAlignment.Far;
                default: return StringAlignment.Near;
            }
        }

        public float width { get { return Length(StyleType.width); } }
        public float height { get { return Length(StyleType.height); } }
        public float padding_top { get { return Length(StyleType.padding_top); } }
        public float padding_right { get { return Length(StyleType.padding_right); } }
        public float padding_bottom { get { return Length(StyleType.padding_bottom); } }
        public float padding_left { get { return Length(StyleType.padding_left); } }

        /// <summary>
        /// This reads the border entry itself, not the side widths; Text draws its frame only when
        /// it is above 0.
        /// </summary>
        public float border { get { return Length(StyleType.border); } }
        public Color border_color { get { return ColorOf(StyleType.border_color, Color.Black); } }
        public DashStyle border_style { get { return DashOf(StyleType.border_style); } }
        public float border_top_width { get { return Length(StyleType.border_top_width); } }
        public float border_right_width { get { return Length(StyleType.border_right_width); } }
        public float border_bottom_width { get { return Length(StyleType.border_bottom_width); } }
        public float border_left_width { get { return Length(StyleType.border_left_width); } }
        public Color border_top_color { get { return ColorOf(StyleType.border_top_color, Color.Black); } }
        public Color border_right_color { get { return ColorOf(StyleType.border_right_color, Color.Black); } }
        public Color border_bottom_color { get { return ColorOf(StyleType.border_bottom_color, Color.Black); } }
        public Color border_left_color { get { return ColorOf(StyleType.border_left_color, Color.Black); } }
        public DashStyle border_top_style { get { return DashOf(StyleType.border_top_style); } }
        public DashStyle border_right_style { get { return DashOf(StyleType.border_right_style); } }
        public DashStyle border_bottom_style { get { return DashOf(StyleType.border_bottom_style); } }
        public DashStyle border_left_style { get { return DashOf(StyleType.border_left_style); } }

        /// <summary>Font family, size and colour default to XmlHelper's (pagesetting fontname, fontsize, fontcolor).</summary>
        public string font_family
        {
            get { return Contains(StyleType.font_family) ? GetValue(StyleType.font_family).Trim('"', '\'') : XmlHelper.FontName; }
        }

        public float font_size
        {
            // A font size that is 0 or unparsable also falls back to XmlHelper.FontSize.
            get { return Contains(StyleType.font_size) && Length(StyleType.font_size) > 0 ? Length(StyleType.font_size) : XmlHelper.FontSize; }
        }

        /// <summary>font-weight bold (or 600 and up), font-style italic, text-decoration underline/line-through.</summary>
        public FontStyle font_style
        {
            get
            {
                FontStyle fs = FontStyle.Regular;
                string w = Lower(StyleType.font_weight);
                int n;
                // Numeric weights count as bold from 600 up, so "500" stays regular.
                if (w == "bold" || w == "bolder" || (int.TryParse(w, out n) && n >= 600)) fs |= FontStyle.Bold;
                string s = Lower(StyleType.font_style);
                if (s == "italic" || s == "oblique") fs |= FontStyle.Italic;
                string d = Lower(StyleType.text_decoration);
                // Substring tests, so "underline line-through" sets both flags.
                if (d.Contains("underline")) fs |= FontStyle.Underline;
                if (d.Contains("line-through")) fs |= FontStyle.Strikeout;
                return fs;
            }
        }

        public Color color { get { return ColorOf(StyleType.color, ColorTranslator.FromHtml(XmlHelper.FontColor)); } }
        public Color background_color { get { return ColorOf(StyleType.background_color, Color.Transparent); } }
        public StringAlignment text_align { get { return AlignOf(StyleType.text_align); } }
        public StringAlignment text_valign { get { return AlignOf(StyleType.text_valign); } }
    }
}

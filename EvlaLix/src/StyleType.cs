/*
 * Enumerates style properties named after CSS properties, with underscores in place of hyphens so
 * each name is a valid identifier.
 */
namespace EvlaLix
{
    /// <summary>
    /// 样式类型
    /// </summary>

    public enum StyleType
    {
        /// <summary>
        /// Values run from zero in declared order, so inserting a member renumbers every member
        /// after it.
        /// </summary>
        font_family,
        font_style,
        font_variant,
        font_weight,
        font_size,
        color,
        background_color,
        background_image,
        background_repeat,
        background_attachment,
        background_position,
        word_spacing,
        letter_spacing,
        text_decoration,
        vertical_align,
        text_transform,
        text_align,
        text_valign,
        text_indent,
        line_height,
        /// <summary>
        /// The shorthand precedes its four sides here, while the border group lists its sides
        /// before the shorthand.
        /// </summary>
        margin,
        margin_top,
        margin_right,
        margin_bottom,
        margin_left,
        padding,
        padding_top,
        padding_right,
        padding_bottom,
        padding_left,
        border_top,
        border_right,
        border_bottom,
        border_left,
        border,
        border_width,
        border_color,
        border_style,
        border_top_width,
        border_right_width,
        border_bottom_width,
        border_left_width,
        border_top_color,
        border_right_color,
        border_bottom_color,
        border_left_color,
        border_top_style,
        border_right_style,
        border_bottom_style,
        border_left_style,
        width,
        height,
        /// <summary>
        /// Capitalized because float is a C# keyword.
        /// </summary>
        Float,
        clear,
        display,
        white_space,
        list_style_type,
        list_style_image,
        list_style_position,
        /// <summary>
        /// Shorthand placed after its three parts.
        /// </summary>
        list_style
    }
}

/*
 * Enumerates image formats, and every member after None carries a Description attribute holding
 * its display text.
 */
using System.ComponentModel;

namespace DatabaseViewer.Core
{
    public enum ImageType
    {
        /// <summary>
        /// None is the only member without a Description attribute.
        /// </summary>
        None,
        [Description("Bitmap")]
        Bitmap,
        [Description("GIF")]
        Gif,
        [Description("PNG")]
        Png,
        [Description("JPEG")]
        Jpeg,
        [Description("Icon")]
        Icon,
        [Description("SVG")]
        Svg,
    }
}

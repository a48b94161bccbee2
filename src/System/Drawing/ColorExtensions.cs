/*
 * Converts between Color and Win32 COLORREF values (0x00BBGGRR) and replaces a color's alpha. For
 * example, R=0x12, G=0x34, B=0x56 packs to 0x563412.
 */
using System.Drawing;

namespace System.Drawing
{
    public static class ColorExtensions
    {
        public static uint ToColorRef(this Color c)
        {
            return (uint)((c.R) + (c.G << 8) + (c.B << 16));
        }

        public static Color ToColor(this uint c)
        {
            return Color.FromArgb((int)c & 0xff, ((int)c & 0xff00) >> 8, ((int)c & 0xff0000) >> 16);
        }

        public static Color WithAlpha(this Color c, int alpha)
        {
            // The byte cast keeps only the low 8 bits of alpha, so 300 becomes 44.
            return Color.FromArgb((c.ToArgb() & 0x00ffffff) + ((byte)alpha << 24));
        }

        public static Color Opaque(this Color c)
        {
            return c.WithAlpha(0xff);
        }
    }
}

/*
 * Draws a full-width 56-high button: a grey fill while pressed, an icon square at the left, and
 * two text lines beside it. Draw paints the fill and icon and DrawText the captions, both shifted
 * down by MouseMoveTop.
 */
using System;
using System.Drawing;
using GapiDrawNet;

namespace ACtrls
{
    /// <summary>
    /// Full-width button with an icon at the left and two lines of text beside it.
    /// </summary>
    public class AIconButton : AControl
    {
        public string FirstLine = "";
        public string SecondLine = "";
        public Font FirstFont = new Font("Tahoma", 10, FontStyle.Bold);
        public Font SecondFont = new Font("Tahoma", 10, FontStyle.Regular);
        /// <summary>
        /// A GapiRgbaSurface, typed object as AButton.Image is.
        /// </summary>
        public object Icon;

        public AIconButton()
        {
            Width = AScale.FullWidth();
            Height = 56;
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            if (!Visible)
                return;
            if (Pressed)
                Surface.FillRect(new Rectangle(Left, Top + MouseMoveTop, Width, Height), Color.FromArgb(135, 135, 135));
            // The icon square runs from 4 to 52 scaled pixels, a 48 square in the 56 row with 4
            // left above and below.
            GDRect rr = new GDRect(Left + AScale.Scale(4), Top + MouseMoveTop + AScale.Scale(4), Left + AScale.Scale(52), Top + MouseMoveTop + AScale.Scale(52));
            // An Icon of any other type becomes null through the as cast instead of throwing.
            Surface.AlphaBlt(ref rr, Icon as GapiRgbaSurface);
        }

        public override void DrawText(Graphics bGraphics, int MouseMoveTop)
        {
            if (!Visible)
                return;
            int x = Left + AScale.Scale(58);
            StringFormat strf = new StringFormat();
            // Far puts the first line at the bottom of the upper half and Near the second at the
            // top of the lower half, so the two meet at the row's middle.
            strf.LineAlignment = StringAlignment.Far;
            bGraphics.DrawString(FirstLine, FirstFont, ASkin.ForeColor, new Rectangle(x, Top + MouseMoveTop, Width - x, Height / 2), strf);
            strf.LineAlignment = StringAlignment.Near;
            bGraphics.DrawString(SecondLine, SecondFont, ASkin.ForeColor, new Rectangle(x, Top + MouseMoveTop + Height / 2, Width - x, Height / 2), strf);
        }
    }
}

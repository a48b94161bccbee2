/*
 * Draws a list row with one bold, auto-sized line of text and a remove icon at its right end. The
 * icon is loaded into a static field on the first draw and shared by every row.
 */
using System;
using System.Drawing;
using ACtrls;
using GapiDrawNet;

namespace GProfile
{
    public class ACellIDItem : AControl
    {
        static Font Font1Orig = new Font("Tahoma", 9, FontStyle.Bold);
        Font fntFirstLine = (Font)Font1Orig.Clone();
      
        string _FirstLine = "";
        public bool Selected = false;

        static GapiRgbaSurface Remove = null;

        /// <summary>
        /// Only non-blank text with an Owner set is stored; it refits the font to Width minus 6
        /// pixels and one line of "Ag". Any other value clears the text and keeps the previous
        /// font.
        /// </summary>
        public string FirstLine
        {
            get { return _FirstLine; }
            set
            {
                if (value != null && value.Trim().Length > 0 && Owner != null)
                {
                    _FirstLine = value;
                    Graphics g = Owner.CreateGraphics();
                    int maxHeight = ACtrlsFunctions.GetTextHeight(g, "Ag", Font1Orig, 100);
                    g.Dispose();

                    fntFirstLine = ACtrlsFunctions.GetFontSize(new Size(Width - AScale.Scale(6), maxHeight), _FirstLine, Font1Orig, Owner);
                }
                else
                {
                    _FirstLine = "";
                }
            }
        }
   
   
        public ACellIDItem()
        {
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            if (Remove == null) Remove = ASkin.PNGFromFile(@"add\cell_remove");
            // The icon fills a 30-by-30 scaled box that ends 4 pixels from the row's right edge.
            GDRect rr = new GDRect(this.Left + this.Width - AScale.Scale(34), Top + MouseMoveTop, Left + Width - AScale.Scale(4), Top + MouseMoveTop + AScale.Scale(30));
            Surface.AlphaBlt(ref rr, Remove);
        }

        public override void DrawText(Graphics gx, int MouseMoveTop)
        {
            Rectangle cr = new Rectangle(Left, Top + MouseMoveTop, Width, Height);
            // This gives 7 pixels of inset on each side: X moves right by 7 and the width shrinks
            // by 14.
            cr.X += AScale.Scale(7);
            cr.Width -= AScale.Scale(14);

            StringFormat strf = new StringFormat();
            strf.LineAlignment = StringAlignment.Center;
            strf.Alignment = StringAlignment.Near;
            using (SolidBrush b = new SolidBrush(Color.Black)) gx.DrawString(FirstLine, fntFirstLine, b, cr, strf);
        }
    }
}

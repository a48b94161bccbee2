/*
 * Draws an "add" cell: a white text field framed by edge images, an add button image at its right
 * end, and grey text fitted into the field. The button images are loaded into static fields on the
 * first construction and reused by every instance, and the edge images are the statics shared with
 * ATxtBox. Draw paints the frame and the button on the GapiDraw surface, then DrawText writes the
 * text through GDI, and both shift by the same MouseMoveTop scroll offset.
 */
using System.Drawing;
using ACtrls;
using GapiDrawNet;


namespace GProfile
{
    public class ACellAdd : AControl
    {  
        static GapiRgbaSurface ImgRight = null;
        static GapiRgbaSurface ImgRight_p = null;

        public static int ObenUnten = 40;
        static Font origFnt = new Font("Tahoma", 10, FontStyle.Regular);
        Font fnt;
        public GapiSurface Background;

        string text = "";
        public ASubPage SubTemp;
        /// <summary>
        /// Setting non-null text picks a font from origFnt that fits Width and the height of one
        /// line of "Lg", so Owner must be set first; null keeps the previous font.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                if (text == null) return;
                int maxHeigth = ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), "Lg", origFnt, Width);
                fnt = ACtrlsFunctions.GetFontSize(new Size(Width, maxHeigth), text, origFnt, Owner);
            }
        }

        

        public ACellAdd()
        {
            // Each cell gets its own copy, so the font chosen by Text can differ per instance
            // without changing origFnt.
            fnt = (Font)origFnt.Clone();

            if (ImgRight == null) ImgRight = ASkin.PNGFromFile(@"add\cell_add");
            if (ImgRight_p == null) ImgRight_p = ASkin.PNGFromFile(@"add\cell_add_p");
            if (ATxtBox.Oben == null) ATxtBox.Oben = ASkin.PNGFromFile(@"common\txt_t");
            if (ATxtBox.Unten == null) ATxtBox.Unten = ASkin.PNGFromFile(@"common\txt_b");
            if (ATxtBox.Links == null) ATxtBox.Links = ASkin.PNGFromFile(@"common\txt_l");
        }


       public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            if (!Visible) return;

            if (ATxtBox.Oben != null && ATxtBox.Unten != null && ATxtBox.Links != null)
            {
                Rectangle r = Rectangle;
                // The field is inset 4 scaled pixels at top and bottom, and the white fill stops
                // 10 pixels short of the right edge, under the button.
                Rectangle rr = new Rectangle(r.Left, Rectangle.Top + AScale.Scale(4) + MouseMoveTop, Rectangle.Width, Rectangle.Height - AScale.Scale(8));
                Surface.FillRect(new Rectangle(rr.Left, rr.Top, rr.Width - AScale.Scale(10), rr.Height), Color.White);


                // The edge strips reach 2 pixels past the field above and below, and the left
                // strip sits 4 pixels outside it.
                GDRect left = new GDRect(rr.Left - AScale.Scale(4), rr.Top - AScale.Scale(2), rr.Left, rr.Bottom + AScale.Scale(2));
                Surface.AlphaBlt(ref left, ATxtBox.Links);

                GDRect top = new GDRect(rr.Left, rr.Top - AScale.Scale(2), rr.Right - AScale.Scale(10), rr.Top);
                Surface.AlphaBlt(ref top, ATxtBox.Oben);


                GDRect bottom = new GDRect(rr.Left, rr.Bottom - AScale.Scale(1), rr.Right - AScale.Scale(10), rr.Bottom + AScale.Scale(2));
                Surface.AlphaBlt(ref bottom, ATxtBox.Unten);


                // The button covers the rightmost 28 scaled pixels. If the cell is not pressed, or
                // no pressed image exists, the normal image is drawn and the method returns, so a
                // pressed cell with ImgRight_p missing still shows the normal button.
                GDRect button = new GDRect(rr.Right - AScale.Scale(28), rr.Top - AScale.Scale(2), rr.Right, rr.Bottom + AScale.Scale(2));
                if (!Pressed || ImgRight_p == null)
                {
                    if (ImgRight != null)
                    {
                        Surface.AlphaBlt(ref button, ImgRight);
                        return;
                    }
                }
                if (Pressed)
                {
                    if (ImgRight_p != null) Surface.AlphaBlt(ref button, ImgRight_p);
                }
            }
        }
      
      

        
        public override void DrawText(Graphics myBackBufferGraphics, int MouseMoveTop)
        {
            Rectangle r = Rectangle;
            // Text starts 2 pixels in and stops 32 pixels short of the right edge, so it does not
            // run under the button.
            Rectangle rr = new Rectangle(r.Left + AScale.Scale(2), Rectangle.Top + MouseMoveTop, Rectangle.Width - AScale.Scale(32), Rectangle.Height);

            StringFormat strf = new StringFormat();
            strf.Alignment = StringAlignment.Near;
            strf.LineAlignment = StringAlignment.Center;

            if (Text != null) using (SolidBrush b = new SolidBrush(Color.FromArgb(100, 100, 100))) myBackBufferGraphics.DrawString(Text, fnt, b, rr, strf);
        }
    }
}

/*
 * Checkbox variant that draws its state image in a 36-pixel square at the top and centres its
 * caption beneath it. Draw picks one of the AChkBox state images from the checked, enabled and
 * pressed state. When the matching image is missing, it falls back to the plain checked or
 * unchecked image.
 */
using System.Drawing;
using ACtrls;
using GapiDrawNet;

namespace GProfile
{
    public class ASmallChkBox : AChkBox
    {
        public ASmallChkBox()
        {
            // These are unscaled sizes, while the drawing code uses scaled offsets.
            Width = 34;
            Height = 52;
        }       
        
               
        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            // The square runs from 1 pixel left of Left to Left+35 and is 36 scaled pixels high.
            GDRect rr = new GDRect(Left - AScale.Scale(1), Top + MouseMoveTop, Left + AScale.Scale(35), Top + AScale.Scale(36) + MouseMoveTop);
            // The six exact state combinations are tried first. For example, a checked and
            // disabled box with ImgChecked_d missing passes all six and draws ImgChecked in the
            // fallback below.
            if (IsChecked && IsEnabled && !Pressed && AChkBox.ImgChecked != null)
            {
                Surface.AlphaBlt(ref rr, ImgChecked);
                return;
            }
            if (IsChecked && IsEnabled && Pressed && AChkBox.ImgChecked_p != null)
            {
                Surface.AlphaBlt(ref rr, ImgChecked_p);
                return;
            }
            if (IsChecked && !IsEnabled && AChkBox.ImgChecked_d != null)
            {
                Surface.AlphaBlt(ref rr, ImgChecked_d);
                return;
            }
            if (!IsChecked && !IsEnabled && AChkBox.ImgNChecked_d != null)
            {
                Surface.AlphaBlt(ref rr, ImgNChecked_d);
                return;
            }
            if (!IsChecked && IsEnabled && Pressed && AChkBox.ImgNChecked_p != null)
            {
                Surface.AlphaBlt(ref rr, ImgNChecked_p);
                return;
            }
            if (!IsChecked && IsEnabled && !Pressed && AChkBox.ImgNChecked != null)
            {
                Surface.AlphaBlt(ref rr, ImgNChecked);
                return;
            }
            if (IsChecked && AChkBox.ImgChecked != null)
            {
                Surface.AlphaBlt(ref rr, ImgChecked);
                return;
            }
            if (AChkBox.ImgNChecked != null)
            {
                Surface.AlphaBlt(ref rr, ImgNChecked);
                return;
            }
        }


        public override void DrawText(Graphics myBackBufferGraphics, int MouseMoveTop)
        {
            // The caption gets the control's rectangle minus the top 36 scaled pixels, which the
            // image takes.
            Rectangle rr = new Rectangle(Left, Top + AScale.Scale(36) + MouseMoveTop, Rectangle.Width, Rectangle.Height - AScale.Scale(36));

            StringFormat strf = new StringFormat();
            strf.Alignment = StringAlignment.Center;
            strf.LineAlignment = StringAlignment.Center;

            myBackBufferGraphics.DrawString(Text, fnt, ASkin.ForeColor, rr, strf);
        }
    }
}

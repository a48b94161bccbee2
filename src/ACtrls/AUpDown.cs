/*
 * Draws a pair of arrow buttons, down on the left and up on the right, showing a pressed image for
 * whichever of PressedDown and PressedUp is set. The code here holds no value and handles no
 * input; the flags are public so other code can set them. Both Draw overloads rebuild the arrow
 * layout from the current Rectangle before drawing, one through GDI IImage objects and one onto a
 * GapiSurface.
 */
using System;
using System.Drawing;
using GapiDrawNet;

namespace ACtrls
{
    public class AUpDown : AControl
    {
        public bool PressedDown = false;
        public bool PressedUp = false;
        bool pressed = false;

        Rectangle DownRect = new Rectangle();
        Rectangle UpRect = new Rectangle();

        /// <summary>
        /// Static and shared by every AUpDown. They are separate from ANumeric's fields of the same
        /// names, though both classes load from the same skin paths.
        /// </summary>
        public static GapiRgbaSurface ImgDown = null;
        public static GapiRgbaSurface ImgDown_p = null;
        public static GapiRgbaSurface ImgUp = null;
        public static GapiRgbaSurface ImgUp_p = null;

        /// <summary>
        /// Read only by the GDI Draw overload, which skips any that are null.
        /// </summary>
        public static IImage iImgDown = null;
        public static IImage iImgDown_p = null;
        public static IImage iImgUp = null;
        public static IImage iImgUp_p = null;

        public bool Pressed
        {
            get
            {
                // True while either arrow is held; setting Pressed writes both flags, so true
                // shows both arrows pressed at once.
                if (this.PressedDown || this.PressedUp) return true;
                return false;
            }
            set
            {
                this.PressedDown = value;
                this.PressedUp = value;
                pressed = value;
            }
        }

        public AUpDown()
        {
            // Each image loads only while its field is still null, so the first AUpDown loads them
            // for every later one.
            if (ImgDown == null) ImgDown = ASkin.PNGFromFile("common\\down");
            if (ImgDown_p == null) ImgDown_p = ASkin.PNGFromFile("common\\down_p");
            if (ImgUp == null) ImgUp = ASkin.PNGFromFile("common\\up");
            if (ImgUp_p == null) ImgUp_p = ASkin.PNGFromFile("common\\up_p");

            // Default bounds of 94 by 44, given without AScale.Scale, unlike the arrow layout in
            // Draw.
            this.Rectangle = new Rectangle(0, 0, 94, 44);
        }

        public override void Draw(System.Drawing.Graphics bGraphics, IntPtr hdc, int MouseMoveTop)
        {
            // Arrows are AScale.Scale(43) wide and AScale.Scale(36) high, inset AScale.Scale(4)
            // from the top and from their side; the up arrow starts at the control width less
            // AScale.Scale(47).
            DownRect = new Rectangle(AScale.Scale(4), AScale.Scale(4), AScale.Scale(43), AScale.Scale(36));
            UpRect = new Rectangle(this.Rectangle.Width - AScale.Scale(47), AScale.Scale(4), AScale.Scale(43), AScale.Scale(36));

            Rectangle rec = this.Rectangle;
            Rectangle recDwn = new Rectangle(rec.Left + DownRect.Left,
                                             this.Rectangle.Top + DownRect.Top + MouseMoveTop,
                                             this.Rectangle.Left + DownRect.Left + DownRect.Width,
                                             this.Rectangle.Top + DownRect.Top + DownRect.Height + MouseMoveTop);

            rec = this.Rectangle;
            Rectangle recUp = new Rectangle(rec.Left + UpRect.Left,
                                             this.Rectangle.Top + UpRect.Top + MouseMoveTop,
                                             this.Rectangle.Left + UpRect.Left + UpRect.Width,
                                             this.Rectangle.Top + UpRect.Top + UpRect.Height + MouseMoveTop);

            // A pressed image is used only when its flag is set and the image exists; otherwise
            // the normal image is drawn.
            if (this.PressedDown == false || iImgDown_p == null)
            {
                if (iImgDown != null) iImgDown.Draw(hdc, ref recDwn, null);
            }
            else if (this.PressedDown == true && iImgDown_p != null)
            {
                if (iImgDown_p != null) iImgDown_p.Draw(hdc, ref recDwn, null);
            }

            if (this.PressedUp == false || iImgUp_p == null)
            {
                if (iImgUp != null) iImgUp.Draw(hdc, ref recUp, null);
            }
            else if (this.PressedUp == true && iImgUp_p != null)
            {
                if (iImgUp_p != null) iImgUp_p.Draw(hdc, ref recUp, null);
            }
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            DownRect = new System.Drawing.Rectangle(AScale.Scale(4), AScale.Scale(4), AScale.Scale(43), AScale.Scale(36));
            UpRect = new System.Drawing.Rectangle(Rectangle.Width - AScale.Scale(47), AScale.Scale(4), AScale.Scale(43), AScale.Scale(36));

            Rectangle rec = this.Rectangle;
            GDRect recDwn = new GDRect(rec.Left + DownRect.Left,
                                             this.Rectangle.Top + DownRect.Top + MouseMoveTop,
                                             this.Rectangle.Left + DownRect.Left + DownRect.Width,
                                             this.Rectangle.Top + DownRect.Top + DownRect.Height + MouseMoveTop);

            rec = this.Rectangle;
            GDRect recUp = new GDRect(rec.Left + UpRect.Left,
                                            this.Rectangle.Top + UpRect.Top + MouseMoveTop,
                                            this.Rectangle.Left + UpRect.Left + UpRect.Width,
                                            this.Rectangle.Top + UpRect.Top + UpRect.Height + MouseMoveTop);

            // Same image choice as the GDI overload, applied to the GapiSurface images.
            if (this.PressedDown == false || ImgDown_p == null)
            {
                Surface.AlphaBlt(ref recDwn, ImgDown);
            }
            else if (this.PressedDown == true && ImgDown_p != null)
            {
                Surface.AlphaBlt(ref recDwn, ImgDown_p);
            }

            if (this.PressedUp == false || ImgUp_p == null)
            {
                Surface.AlphaBlt(ref recUp, ImgUp);
            }
            else if (this.PressedUp == true && ImgUp_p != null)
            {
                Surface.AlphaBlt(ref recUp, ImgUp_p);
            }
        }
    }
}

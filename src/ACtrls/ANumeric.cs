/*
 * Implements a numeric spin control: a value kept between MinValue and MaxValue, shown as text
 * between a down arrow and an up arrow. A tap on an arrow changes Value by Step through the Value
 * setter, which clamps the value, formats the text, raises ValueChanged and picks a fitting font.
 * The draw methods compute the arrow and text layout (DownRect, UpRect, TextRect), which the mouse
 * handlers and DrawText read later, so hit testing and text placement follow the most recent draw.
 * Releasing a tap clears both pressed flags and gives focus when it lands on the text strip. The
 * arrow and strip images are static and shared by every instance.
 */
using System;
using System.Drawing;
using GapiDrawNet;

namespace ACtrls
{
    public class ANumeric : AControl
    {
        /// <summary>
        /// minValue starts at 0 and maxValue at 100; the MinValue and MaxValue setters keep
        /// minValue strictly below maxValue.
        /// </summary>
        int minValue;
        int maxValue = 100;
        public int Step = 1;

        /// <summary>
        /// ivalue and text are kept in step only by the Value setter; text is the formatted form
        /// that the draw methods paint.
        /// </summary>
        int ivalue = 0;
        String text = "0";

        /// <summary>
        /// Writing this public field directly skips GotFocus and LostFocus, which only the Focused
        /// setter raises.
        /// </summary>
        public bool focused;

        public Color BackgroundColor = Color.White;
        public Color ForegroundColor = Color.Black;
        public Color FocusedColor = Color.LightSteelBlue;

        /// <summary>
        /// fnt is the font used to draw the text and is replaced on each Value or Text assignment;
        /// origFnt is an unchanged copy passed to GetFontSize each time as the starting font.
        /// </summary>
        System.Drawing.Font fnt;
        System.Drawing.Font origFnt;

        /// <summary>
        /// Set by the mouse handlers while an arrow is held; the draw methods swap in the pressed
        /// image for the arrow whose flag is set.
        /// </summary>
        public bool PressedDown = false;
        public bool PressedUp = false;
        bool pressed = false;

        /// <summary>
        /// DownRect and UpRect are relative to the control's own origin; TextRect is offset by the
        /// control's position and MouseMoveTop. The draw methods rebuild all three, and they are
        /// empty before the first draw.
        /// </summary>
        Rectangle DownRect = new Rectangle();
        Rectangle UpRect = new Rectangle();
        Rectangle TextRect = new Rectangle();

        /// <summary>
        /// Each of these is loaded by the first constructor call that finds it null and is then
        /// shared by every ANumeric; ImgTop and ImgBottom are blitted as strips along the top and
        /// bottom edges between the arrows.
        /// </summary>
        public static GapiRgbaSurface ImgDown = null;
        public static GapiRgbaSurface ImgDown_p = null;
        public static GapiRgbaSurface ImgUp = null;
        public static GapiRgbaSurface ImgUp_p = null;
        public static GapiRgbaSurface ImgTop = null;
        public static GapiRgbaSurface ImgBottom = null;

        /// <summary>
        /// Read only by the GDI Draw overload, which skips any that are null.
        /// </summary>
        public static IImage iImgDown = null;
        public static IImage iImgDown_p = null;
        public static IImage iImgUp = null;
        public static IImage iImgUp_p = null;
        public static IImage iImgTop = null;
        public static IImage iImgBottom = null;

        /// <summary>
        /// Holds the Movable flag from the last mouse handler call.
        /// </summary>
        bool movable = false;

        public int Value
        {
            get
            {
                return ivalue;
            }
            set
            {
                // Clamps into [minValue, maxValue]; with the range 0..100, assigning 150 stores
                // 100 and assigning -3 stores 0.
                ivalue = value;
                if (ivalue < minValue) ivalue = minValue;
                else if (ivalue > maxValue) ivalue = maxValue;

                text = ivalue.ToString();
                // A plus sign marks positive values only when the range reaches below zero: with
                // MinValue -10, 7 shows as "+7", while with MinValue 0 it shows as "7". Zero never
                // gets a sign.
                if (minValue < 0 && ivalue > 0) text = "+" + text;

                // Raised on every assignment, including one that leaves the value unchanged or is
                // clamped back to a bound, and before fnt is updated below.
                if (ValueChanged != null)
                {
                    ValueChanged(this);
                }

                // Picks a font for the new text from origFnt and the control size, less
                // AScale.Scale(4) in width and AScale.Scale(12) in height.
                fnt = ACtrlsFunctions.GetFontSize(new Size(this.Rectangle.Width - AScale.Scale(4), this.Rectangle.Height - AScale.Scale(12)), text, origFnt, this.Owner);

                Rectangle rec = this.Rectangle;
                Rectangle recTxt = new Rectangle(rec.Left + TextRect.Left, this.Rectangle.Top + TextRect.Top, TextRect.Width, TextRect.Height);
                if (movable) recTxt.Y += AForm.MouseMoveTop;
            }
        }

        public int MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
                // This goes through the MaxValue setter, whose own check cannot call back here
                // because maxValue is now greater than minValue. The range is widened first, so
                // the value is clamped into the new one.
                if (maxValue <= minValue)
                {
                    this.MaxValue = minValue + 1;
                }
                // Example: with the range 0..100 and value 5, setting MinValue to 100 makes
                // MaxValue 101, whose own checks pass, and then raises Value to 100.
                if (ivalue < minValue)
                {
                    this.Value = minValue;
                }
            }
        }

        public int MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
                // Mirrors MinValue. Example: with the range 0..100 and value 50, setting MaxValue
                // to -5 makes MinValue -6 without coming back here, and then lowers Value to -5.
                if (minValue >= maxValue)
                {
                    this.MinValue = maxValue - 1;
                }
                if (ivalue > maxValue)
                {
                    this.Value = maxValue;
                }
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                string newText = value;
                int newValue;

                // Convert.ToInt32 turns null into 0 and throws for text that is not a whole number
                // or that lies outside the int range. Any such failure sets the value to MinValue,
                // so "abc" with MinValue -5 gives -5.
                try
                {
                    newValue = Convert.ToInt32(newText);
                }
                catch
                {
                    newText = this.MinValue.ToString();
                    newValue = this.MinValue;
                }
                // The stored text is always the one the Value setter formats, so "007" reads back
                // as "7", or as "+7" when MinValue is negative.
                this.Value = newValue;

                // Recomputes the font for the formatted text, which the Value setter has already
                // done once.
                fnt = ACtrlsFunctions.GetFontSize(new Size(this.Rectangle.Width - AScale.Scale(4), this.Rectangle.Height - AScale.Scale(12)), text, origFnt, this.Owner);
            }
        }

        public bool Focused
        {
            get
            {
                return focused;
            }
            set
            {
                // Handlers run before focused is written at the end, so inside GotFocus or
                // LostFocus the Focused getter still returns the old state. Assigning the current
                // state raises neither event.
                if (focused && !value)
                {
                    if (LostFocus != null)
                    {
                        LostFocus(this);
                    }
                }
                else if (!focused)
                {
                    if (value)
                    {
                        if (GotFocus != null)
                        {
                            GotFocus(this);
                        }
                    }
                }
                focused = value;
            }
        }

        public bool Pressed
        {
            get
            {
                // True while either arrow is held; setting Pressed writes the same value to both
                // flags.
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

        public delegate void ValueChangedHandler(Object sender);
        public event ValueChangedHandler ValueChanged;
        public delegate void GotFocusHandler(Object sender);
        public event GotFocusHandler GotFocus;
        public delegate void LostFocusHandler(Object sender);
        public event LostFocusHandler LostFocus;

        public ANumeric()
        {
            fnt = new System.Drawing.Font("Tahoma", 10, FontStyle.Regular);
            origFnt = (System.Drawing.Font)fnt.Clone();

            // Each image is loaded only while its static field is still null, so only the first
            // ANumeric loads them.
            if (ImgDown == null) ImgDown = ASkin.PNGFromFile("common\\down");
            if (ImgDown_p == null) ImgDown_p = ASkin.PNGFromFile("common\\down_p");
            if (ImgUp == null) ImgUp = ASkin.PNGFromFile("common\\up");
            if (ImgUp_p == null) ImgUp_p = ASkin.PNGFromFile("common\\up_p");
            if (ImgTop == null) ImgTop = ASkin.PNGFromFile("common\\updown_top");
            if (ImgBottom == null) ImgBottom = ASkin.PNGFromFile("common\\updown_bottom");

            this.MouseDown += new MouseDownHandler(ANumeric_MouseDown);
            this.MouseUp += new MouseUpHandler(ANumeric_MouseUp);
        }

        void ANumeric_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e, bool Movable)
        {
            movable = Movable;

            // The tap becomes a box AScale.Scale(12) wide and high that starts AScale.Scale(3)
            // left of and above the touch point, so a touch just outside an arrow's edge still
            // counts.
            Rectangle rec = new Rectangle(e.X - AScale.Scale(3), e.Y - AScale.Scale(3), AScale.Scale(12), AScale.Scale(12));

            // DownRect is tested first, so a box touching both arrows steps down. Here the
            // decrement runs before PressedDown is set, while the up branch sets PressedUp first,
            // so ValueChanged handlers see PressedUp already true but PressedDown not yet. At a
            // bound the clamp keeps the value, but ValueChanged still fires.
            if (rec.IntersectsWith(DownRect))
            {
                this.Value -= this.Step;
                PressedDown = true;
            }
            else if (rec.IntersectsWith(UpRect))
            {
                PressedUp = true;
                this.Value += this.Step;
            }
        }

        void ANumeric_MouseUp(Object sender, System.Windows.Forms.MouseEventArgs e, bool Movable)
        {
            movable = Movable;

            // Both flags clear on any release, wherever it lands, so the pressed image does not
            // outlast the tap.
            PressedUp = false;
            PressedDown = false;
            Rectangle rec = new Rectangle(e.X - AScale.Scale(3), e.Y - AScale.Scale(3), AScale.Scale(12), AScale.Scale(12));

            // The tap is in control coordinates, so the text area between the arrows is too.
            if (rec.IntersectsWith(new Rectangle(DownRect.Right, DownRect.Top + AScale.Scale(7), UpRect.Left - DownRect.Right, DownRect.Height - AScale.Scale(14))))
            {
                // Only gives focus; nothing in this class sets Focused back to false.
                this.Focused = true;
            }
        }

        public override void Draw(System.Drawing.Graphics myBackBufferGraphics, IntPtr hdc, int MouseMoveTop)
        {
            // Each arrow is AScale.Scale(43) wide and AScale.Scale(39) high, inset AScale.Scale(4)
            // from its side, so the up arrow starts at the control width less AScale.Scale(47). If
            // AScale.Scale returned its argument, a control 200 wide would put UpRect at x 153,
            // and TextRect would be 106 wide (153 - 4 - 43) and 25 high (39 - 14).
            DownRect = new Rectangle(AScale.Scale(4), AScale.Scale(1), AScale.Scale(43), AScale.Scale(39));
            UpRect = new Rectangle(this.Rectangle.Width - AScale.Scale(47), AScale.Scale(1), AScale.Scale(43), AScale.Scale(39));
            TextRect = new Rectangle(this.Rectangle.Left + DownRect.Left + DownRect.Width,
                                   this.Rectangle.Top + MouseMoveTop + DownRect.Top + AScale.Scale(7),
                                   UpRect.Left - DownRect.Left - DownRect.Width,
                                   DownRect.Height - AScale.Scale(14));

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

            Rectangle recMiddle = new Rectangle(recDwn.Width, recDwn.Top,
                                                recUp.Left, recDwn.Top + AScale.Scale(7));

            Rectangle recBottom = new Rectangle(recDwn.Width, recDwn.Height - AScale.Scale(7),
                                                recUp.Left, recDwn.Height);

            if (iImgBottom != null) iImgBottom.Draw(hdc, ref recBottom, null);
            if (iImgTop != null) iImgTop.Draw(hdc, ref recMiddle, null);

            // The pressed image is used only when the flag is set and that image exists; a missing
            // pressed image falls back to the normal one.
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

            //Text
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            // Fills TextRect with BackgroundColor before drawing, so the previous text is covered.
            myBackBufferGraphics.FillRectangle(new System.Drawing.SolidBrush(this.BackgroundColor), TextRect);
            myBackBufferGraphics.DrawString(text, fnt, new SolidBrush(this.ForegroundColor), TextRect, sf);
        }

        /// <summary>
        /// Paints only the images onto the GapiSurface; the value text is drawn afterwards by
        /// DrawText, which reads the DownRect and UpRect set here.
        /// </summary>
        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            DownRect = new System.Drawing.Rectangle(AScale.Scale(4), AScale.Scale(1), AScale.Scale(43), AScale.Scale(39));
            UpRect = new System.Drawing.Rectangle(Rectangle.Width - AScale.Scale(47), AScale.Scale(1), AScale.Scale(43), AScale.Scale(39));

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

            // The top and bottom strips are AScale.Scale(7) high and span from recDwn.Right to
            // recUp.Left along the top and bottom edges of the arrows.
            GDRect recMiddle = new GDRect(recDwn.Right, recDwn.Top,
                                                recUp.Left, recDwn.Top + AScale.Scale(7));

            GDRect recBottom = new GDRect(recDwn.Right, recDwn.Bottom - AScale.Scale(7),
                                                recUp.Left, recDwn.Bottom);
            if (ImgBottom != null) Surface.AlphaBlt(ref recBottom, ImgBottom);
            if (ImgTop != null) Surface.AlphaBlt(ref recMiddle, ImgTop);

            // Same image choice as the GDI overload: the pressed image only when the flag is set
            // and the image exists.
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

        public override void DrawText(System.Drawing.Graphics myBackBufferGraphics, int MouseMoveTop)
        {
            // Needs DownRect and UpRect from an earlier Draw call; before the first one both are
            // empty and this rectangle has no width. The strip runs between the arrows and is
            // trimmed by AScale.Scale(7) at the top and bottom.
            TextRect = new Rectangle(this.Rectangle.Left + DownRect.Left + DownRect.Width,
                                   this.Rectangle.Top + MouseMoveTop + DownRect.Top + AScale.Scale(7),
                                   UpRect.Left - DownRect.Left - DownRect.Width,
                                   DownRect.Height - AScale.Scale(14));

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            myBackBufferGraphics.FillRectangle(new System.Drawing.SolidBrush(this.BackgroundColor), TextRect);
            myBackBufferGraphics.DrawString(text, fnt, new SolidBrush(this.ForegroundColor), TextRect, sf);
        }
    }
}

/*
 * Implements a single-line text box drawn in two passes. Draw fills the background and blits four
 * border images onto a GapiSurface, but only when all four are loaded. DrawText then draws the
 * text or a masked copy of it, plus the caret, and paints its own fill and outline when any border
 * image is missing. A tap released on the box gives it focus; the Focused setter raises GotFocus
 * or LostFocus, and losing focus also raises TextChanged and hides the caret. The border images
 * are static and shared by every instance.
 */
using System;
using System.Drawing;
using GapiDrawNet;

namespace ACtrls
{
    public class ATxtBox : AControl
    {
        /// <summary>
        /// Starts empty; only the Text setter changes it, and that setter raises TextChanged.
        /// </summary>
        String text = "";

        /// <summary>
        /// Writing this public field directly skips the events that the Focused setter raises.
        /// </summary>
        public Boolean focused;

        public Color BackgroundColor = Color.White;
        public Color ForegroundColor = Color.Black;
        public Color FocusedColor = Color.LightSteelBlue;

        /// <summary>
        /// fnt is replaced on each Text assignment by a font chosen from origFnt, an unchanged copy
        /// of the initial Tahoma 10 font.
        /// </summary>
        public System.Drawing.Font fnt;
        System.Drawing.Font origFnt;

        bool movable = false;

        /// <summary>
        /// An empty or whitespace-only value turns masking off; otherwise every character of the
        /// text is drawn as this whole string, so "*" shows "abc" as "***" and "ab" shows it as
        /// "ababab".
        /// </summary>
        public string PasswortChar = "";

        public static GapiRgbaSurface Oben;
        public static GapiRgbaSurface Links;
        public static GapiRgbaSurface Rechts;
        public static GapiRgbaSurface Unten;

        /// <summary>
        /// Index of the caret in the text: -1 hides it, 0 puts it at the left edge, and n puts it
        /// after the first n characters. It is drawn only while focused.
        /// </summary>
        public int CursorPos = -1;

        public ATxtBox()
        {
            fnt = new System.Drawing.Font("Tahoma", 10, FontStyle.Regular);
            origFnt = (System.Drawing.Font)fnt.Clone();

            this.MouseUp += new MouseUpHandler(ATxtBox_MouseUp);

            // Each image loads only while its static field is null, so the first ATxtBox loads
            // them for all later ones.
            if (Oben == null) Oben = ASkin.PNGFromFile("common\\txt_t");
            if (Unten == null) Unten = ASkin.PNGFromFile("common\\txt_b");
            if (Links == null) Links = ASkin.PNGFromFile("common\\txt_l");
            if (Rechts == null) Rechts = ASkin.PNGFromFile("common\\txt_r");
        }

        void ATxtBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e, bool Movable)
        {
            movable = Movable;
            // Any release on the control focuses it; nothing in this class sets Focused to false.
            this.Focused = true;
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;

                // The size passed here (width less AScale.Scale(4), height less AScale.Scale(12))
                // matches recText in DrawText, the area the text is drawn into.
                fnt = ACtrlsFunctions.GetFontSize(new Size(this.Rectangle.Width - AScale.Scale(4), this.Rectangle.Height - AScale.Scale(12)), text, origFnt, this.Owner);

                Rectangle rec = this.Rectangle;
                if (movable) rec.Y += AForm.MouseMoveTop;

                // Raised on every assignment, even one that leaves the text unchanged, and after
                // fnt has been updated.
                if (TextChanged != null)
                {
                    TextChanged(this);
                }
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
                // Losing focus raises TextChanged and resets the caret to -1, with or without a
                // LostFocus handler.
                if (focused && !value)
                {
                    // Handlers run before focused changes, so they still see the old state;
                    // assigning the current state raises nothing.
                    if (LostFocus != null)
                    {
                        LostFocus(this);
                    }
                    if (TextChanged != null)
                    {
                        TextChanged(this);
                    }
                    this.CursorPos = -1;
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

        public delegate void GotFocusHandler(Object sender);
        public event GotFocusHandler GotFocus;
        public delegate void LostFocusHandler(Object sender);
        public event LostFocusHandler LostFocus;
        public delegate void TextChangedHandler(Object sender);
        public event TextChangedHandler TextChanged;


        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            // When any border image is missing nothing is painted here, and DrawText draws a plain
            // fill and outline instead.
            if (Oben != null && Unten != null && Rechts != null && Links != null)
            {
                Rectangle rec = this.Rectangle;
                // The fill is inset AScale.Scale(4) from the top and bottom of the control,
                // leaving room for the border pieces.
                Rectangle recBack = new Rectangle(rec.Left, this.Rectangle.Top + AScale.Scale(4) + MouseMoveTop,
                                                this.Rectangle.Width, this.Rectangle.Height - AScale.Scale(8));

                Surface.FillRect(recBack, this.BackgroundColor);

                // The left and right pieces are AScale.Scale(4) wide, lie outside the fill and
                // reach AScale.Scale(2) above and below it. The top piece sits AScale.Scale(2)
                // above the fill; the bottom piece overlaps it by AScale.Scale(1) and reaches
                // AScale.Scale(2) below.
                GDRect recLinks = new GDRect(recBack.Left - AScale.Scale(4), recBack.Top - AScale.Scale(2),
                                              recBack.Left, recBack.Bottom + AScale.Scale(2));

                GDRect recOben = new GDRect(recBack.Left, recBack.Top - AScale.Scale(2),
                                            recBack.Right, recBack.Top);

                GDRect recUnten = new GDRect(recBack.Left, recBack.Bottom - AScale.Scale(1),
                                              recBack.Right, recBack.Bottom + AScale.Scale(2));

                GDRect recRechts = new GDRect(recBack.Right, recBack.Top - AScale.Scale(2),
                                              recBack.Right + AScale.Scale(4), recBack.Bottom + AScale.Scale(2));

                Surface.AlphaBlt(ref recLinks, Links);
                Surface.AlphaBlt(ref recOben, Oben);
                Surface.AlphaBlt(ref recUnten, Unten);
                Surface.AlphaBlt(ref recRechts, Rechts);
            }
        }

        public override void DrawText(Graphics myBackBufferGraphics, int MouseMoveTop)
        {
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;

            Rectangle rec = this.Rectangle;

            Rectangle recText = new Rectangle(rec.Left + AScale.Scale(2), this.Rectangle.Top + AScale.Scale(6) + MouseMoveTop,
                                              this.Rectangle.Width - AScale.Scale(4), this.Rectangle.Height - AScale.Scale(12));

            rec = this.Rectangle;
            Rectangle recBack = new Rectangle(rec.Left, this.Rectangle.Top + AScale.Scale(4) + MouseMoveTop,
                                                this.Rectangle.Width, this.Rectangle.Height - AScale.Scale(8));

            // The fallback fill shows focus through FocusedColor; with skins, focus shows only in
            // the text color.
            if (Oben == null || Unten == null || Rechts == null || Links == null)
            {
                if (focused)
                {
                    using (SolidBrush b = new System.Drawing.SolidBrush(this.FocusedColor)) myBackBufferGraphics.FillRectangle(b, recBack);
                }
                else
                {
                    using (SolidBrush b = new System.Drawing.SolidBrush(this.BackgroundColor)) myBackBufferGraphics.FillRectangle(b, recBack);
                }
                // ForegroundColor is overwritten on every call (black, or grey 100, 100, 100 when
                // skinned and unfocused), so a color set from outside lasts only until the next
                // DrawText.
                this.ForegroundColor = Color.Black;
            }
            else if (focused)
            {
                this.ForegroundColor = Color.Black;
            }
            else
            {
                this.ForegroundColor = Color.FromArgb(100, 100, 100);
            }

            //Text
            if (PasswortChar.Trim().Length < 1)
            {
                using (SolidBrush b = new SolidBrush(this.ForegroundColor)) myBackBufferGraphics.DrawString(text, fnt, b, recText, sf);
            }
            else
            {
                String passTxt = "";
                for (int i = 0; i < text.Length; i++)
                {
                    passTxt += PasswortChar;
                }

                using (SolidBrush b = new SolidBrush(this.ForegroundColor)) myBackBufferGraphics.DrawString(passTxt, fnt, b, recText, sf);
            }

            sf.Dispose();

            // The caret is a vertical line that starts AScale.Scale(7) below the control top and
            // is Rectangle.Height less AScale.Scale(13) long, placed at AScale.Scale(2) plus the
            // measured width of the text before it.
            if (Focused && CursorPos >= 0)
            {
                if (CursorPos == 0)
                {
                    using (Pen p = new Pen(ForegroundColor)) myBackBufferGraphics.DrawLine(p,
                                                  this.Left + AScale.Scale(2), this.Top + AScale.Scale(7) + MouseMoveTop,
                                                  this.Left + AScale.Scale(2), this.Top + AScale.Scale(7) + MouseMoveTop + this.Rectangle.Height - AScale.Scale(13));
                }
                else
                {
                    try
                    {
                        string max = "";
                        if (PasswortChar.Trim().Length < 1)
                        {
                            // Substring throws when CursorPos is beyond the text length. The
                            // empty catch then skips drawing the caret for that frame.
                            max = text.Substring(0, CursorPos);
                        }
                        else
                        {
                            // In masked mode the width is measured from CursorPos copies of the
                            // mask, not from the text, so a CursorPos past the end of the text
                            // still draws a caret.
                            for (int i = 0; i < CursorPos; i++)
                            {
                                max += PasswortChar;
                            }
                        }

                        int maxwidth = (int)myBackBufferGraphics.MeasureString(max, fnt).Width;
                        using (Pen p = new Pen(ForegroundColor)) myBackBufferGraphics.DrawLine(p,
                                                      this.Left + AScale.Scale(2) + maxwidth, this.Top + AScale.Scale(7) + MouseMoveTop,
                                                      this.Left + AScale.Scale(2) + maxwidth, this.Top + AScale.Scale(7) + MouseMoveTop + this.Rectangle.Height - AScale.Scale(13));
                    }
                    catch { }
                }
            }

            // Drawn last so the outline lies over the fallback fill and over any text at its
            // edges.
            if (Oben == null || Unten == null || Rechts == null || Links == null)
            {
                using (Pen p = new Pen(ForegroundColor)) myBackBufferGraphics.DrawRectangle(p, recBack);
            }
        }
    }
}

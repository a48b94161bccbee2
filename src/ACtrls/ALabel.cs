/*
 * Draws one text string inside the control's rectangle with a StringFormat whose alignment is set
 * through VAlign and HAlign, using Color or else the skin's foreground brush. When AutoSize is on,
 * each text or size change derives fnt from origFnt so the text fits the control. TooLong and
 * TrimLeft measure the text against one line's height to detect or shorten overflow. All measuring
 * goes through Owner's graphics, so Owner must be set before these members are used.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using GapiDrawNet;

namespace ACtrls
{
    public class ALabel : AControl
    {
        

        /// <summary>
        /// Checked only when Text or the size changes. Turning it on later does not refit the font
        /// until one of those happens.
        /// </summary>
        public bool AutoSize = false;

        /// <summary>
        /// Optional brush. When it is null, DrawText uses ASkin.ForeColor.
        /// </summary>
        public Brush Color;

        private Font fnt;
        private Font origFnt;
        /// <summary>
        /// Write-only. Stores a copy as both the drawn font and the base for auto-fitting,
        /// replacing any earlier fit.
        /// </summary>
        public Font Font
        {
            set
            {
                fnt = (Font)value.Clone();
                origFnt = (Font)fnt.Clone();
            }
        }

        public ALabel()
        {
            fnt = new Font("Tahoma", 10*1, FontStyle.Bold);
            origFnt = (Font)fnt.Clone();
            SizeChanged += new SizeChangedHandler(ALabel_SizeChanged);
        }

        void ALabel_SizeChanged(object sender)
        {
            // Exceptions from measuring, such as a null Owner, are swallowed, and the previous fnt
            // stays in use.
            try
            {
                // Blank or whitespace-only text skips fitting and keeps the previous font.
                if (AutoSize && text.Trim().Length > 0)
                {
                    // Middle alignment fits the text into one line's height, capped at the control
                    // height. Other alignments may use the whole box. A new StringFormat is
                    // Near/Near, so until VAlign is set to Middle the second branch is taken.
                    if (sf.LineAlignment == StringAlignment.Center)
                    {
                        Int32 th = ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), "Lg", origFnt, this.Width);
                        if (th > this.Height)
                        {
                            th = this.Height;
                        }
                        fnt = ACtrlsFunctions.GetFontSize(new Size(this.Width, th), text, origFnt, Owner);
                    }
                    else
                    {
                        fnt = ACtrlsFunctions.GetFontSize(new Size(this.Width, this.Height), text, origFnt, Owner);
                    }
                }
            }
            catch
            {
            }
        }

        private String text = "";

        public String Text
        {
            get { return text; }
            set
            {
                try
                {
                    // Assigning the same string does nothing, so no refit happens.
                    if (text != value)
                    {
                        text = value;
                        if (AutoSize && text.Trim().Length > 0)
                        {
                            if (sf.LineAlignment == StringAlignment.Center)
                            {
                                Int32 th = ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), "Lg", origFnt, this.Width);
                                if (th > this.Height)
                                {
                                    th = this.Height;
                                }
                                fnt = ACtrlsFunctions.GetFontSize(new Size(this.Width, th), text, origFnt, Owner);
                            }
                            else
                            {
                                fnt = ACtrlsFunctions.GetFontSize(new Size(this.Width, this.Height), text, origFnt, Owner);
                            }
                        }                     
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Shared by DrawText and the auto-fit code. Its LineAlignment decides which fitting rule
        /// applies.
        /// </summary>
        StringFormat sf = new StringFormat();
        public TextVAlignment VAlign
        {
            set
            {
                // Write-only. Values outside the three cases leave the format unchanged.
                switch (value)
                {                    
                    case TextVAlignment.Bottom:
                    {
                        sf.LineAlignment = System.Drawing.StringAlignment.Far;
                        break;
                    }
                    case TextVAlignment.Middle:
                    {
                        sf.LineAlignment = System.Drawing.StringAlignment.Center;
                        break;
                    }
                    case TextVAlignment.Top:
                    {
                        sf.LineAlignment = System.Drawing.StringAlignment.Near;
                        break;
                    }
                    default:
                    {
                        break;
                    }
                }
            }
        }
        public TextHAlignment HAlign
        {
            set
            {
                switch (value)
                {
                    case TextHAlignment.Right:
                    {
                        sf.Alignment = StringAlignment.Far;
                        break;
                    }
                    case TextHAlignment.Center:
                    {
                        sf.Alignment = StringAlignment.Center;
                        break;
                    }
                    case TextHAlignment.Left:
                    {
                        sf.Alignment = StringAlignment.Near;
                        break;
                    }
                    default:
                    {
                        break;
                    }
                }
            }
        }

        public override void DrawText(Graphics myBackBufferGraphics, int MouseMoveTop)
        {
            if (!Visible) return;
            Rectangle rt = this.Rectangle;
            // Shifts only the local copy of the rectangle by MouseMoveTop, leaving the control's
            // own position untouched.
            rt.Y += MouseMoveTop;
            if (Color == null)
            {
                myBackBufferGraphics.DrawString(text, fnt, ASkin.ForeColor, rt, sf);
            }
            else
            {
                myBackBufferGraphics.DrawString(text, fnt, Color, rt, sf);
            }
        }

        public bool TooLong()
        {
            // True when the text, wrapped at the control width in the current fnt, measures taller
            // than the one-line sample "Lg", meaning it needs more than one line.
            if (ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), text, fnt, this.Width) > 
                ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), "Lg", fnt, this.Width))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops leading characters until the text fits on one line, then removes four more and
        /// prefixes "...", so the end of the text stays visible. Text shorter than four characters
        /// after the loop is dropped whole.
        /// </summary>
        public void TrimLeft()
        {
            // Measures with the current fnt, the same font DrawText uses. Edits the text field
            // directly, so the Text setter's auto-fit does not run.
            Int32 cVHSize = ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), "Lg", fnt, this.Width);
            while (ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), text, fnt, this.Width) > cVHSize)
            {
                text = text.Remove(0, 1);
            }
            text = text.Remove(0, Math.Min(4, text.Length));
            text = String.Format("...{0}", text);
        }

    }
}

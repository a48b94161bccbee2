/*
 * Implements a skinned toggle that shows one string from Items with a button image at the right
 * edge. Every release anywhere on the control advances to the next item, wrapping from the last
 * item back to the first. Pressed is set on mouse down and cleared on release, so the Draw
 * overloads can show the pressed image. Each selection or size change refits fnt from origFnt into
 * a one-line box as wide as the text area. The surface Draw overload blits only the button and
 * DrawText adds the string, while the hdc overload paints both.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using GapiDrawNet;

namespace ACtrls
{
    public class AToggleBox : AControl
    {
                
        /// <summary>
        /// Button images shared by all instances. They are loaded once, by the first constructor
        /// call that finds them null.
        /// </summary>
        public static GapiRgbaSurface ImgRight;
        public static GapiRgbaSurface ImgRight_p;

        /// <summary>
        /// Images for the hdc Draw overload. A null pressed image falls back to the normal one.
        /// </summary>
        public static IImage iImgRight;
        public static IImage iImgRight_p;
        
        public ArrayList Items = new ArrayList();
        /// <summary>
        /// -1 until a value is assigned. Once Items has entries, the first release selects item 0.
        /// </summary>
        private Int32 selIndex = -1;

        private Font fnt;
        /// <summary>
        /// Base font that each refit starts from, so fitting never builds on an earlier result.
        /// </summary>
        private Font origFnt;

        Boolean movable = true;

        /// <summary>
        /// Создает ToggleBox
        /// </summary>
        public AToggleBox()
        {
            fnt = new Font("Tahoma", 10 * 1, FontStyle.Regular);
            origFnt = (Font)fnt.Clone();
            Width = AScale.FullWidth();
            Height = 40;
            Left = 0;
            if (ImgRight == null)
            {
                ImgRight = ASkin.PNGFromFile(@"common\toggle");
            }
            if (ImgRight_p == null)
            {
                ImgRight_p = ASkin.PNGFromFile(@"common\toggle_p");
            }
            RightRect = new Rectangle(this.Rectangle.Width - AScale.Scale(40), AScale.Scale(4), AScale.Scale(36), AScale.Scale(36));
            // The text area runs from the left margin up to RightRect.Left. If AScale.Scale
            // returned its argument, a 240-wide control would give TextRect x 4 with width 196,
            // ending at 200 where RightRect starts, over the full 40-unit height.
            TextRect = new Rectangle(AScale.Scale(4), 0, this.Rectangle.Width - AScale.Scale(44), AScale.Scale(40));
            MouseDown += new MouseDownHandler(ACmbBox_MouseDown);
            MouseUp += new MouseUpHandler(ACmbBox_MouseUp);
            SizeChanged += new SizeChangedHandler(ACmbBox_SizeChanged);
        }

        /// <summary>
        /// Информация о выбраном пункте меню
        /// </summary>
        public Int32 SelectedIndex
        {
            get { return selIndex; }
            set
            {
                // Ignored when Items is empty.
                if (Items.Count < 1)
                {
                    return;
                }
                selIndex = value;
                // Wraps by a single step: with 2 items, 2 becomes 0 and -1 becomes 1.
                if (selIndex < 0)
                {
                    selIndex = Items.Count - 1;
                }
                else if (selIndex > Items.Count - 1)
                {
                    selIndex = 0;
                }
                // Raised on every assignment, before the font is refitted below.
                if (SelectedIndexChanged != null)
                {
                    SelectedIndexChanged(this);
                }
                // Fits the selected string into a box one "Lg" line high at the text width,
                // starting from origFnt.
                Int32 th = ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), "Lg", origFnt, TextRect.Width);
                fnt = ACtrlsFunctions.GetFontSize(new Size(TextRect.Width, th), (String)Items[selIndex], origFnt, Owner);
            }
        }

        private void ACmbBox_SizeChanged(object sender)
        {
            // Rebuilt from the new width so the refit uses it. The refit is skipped when no valid
            // item is selected.
            TextRect = new Rectangle(AScale.Scale(4), 0, this.Rectangle.Width - AScale.Scale(44), AScale.Scale(40));

            if (selIndex < 0 || selIndex >= Items.Count)
            {
                return;
            }
            Int32 th = ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), "Lg", origFnt, TextRect.Width);
            fnt = ACtrlsFunctions.GetFontSize(new Size(TextRect.Width, th), (String)Items[selIndex], origFnt, Owner);
        }

        private void ACmbBox_MouseDown(object sender, MouseEventArgs e, Boolean Movable)
        {
            // The press covers the whole control, so there is no hit-testing of the button.
            Pressed = true;
            movable = Movable;
        }

        private void ACmbBox_MouseUp(object sender, MouseEventArgs e, Boolean Movable)
        {
            movable = Movable;
            // Every release advances the selection, even one outside the button, and the index
            // changes before Pressed is cleared.
            SelectedIndex++;
            Pressed = false;
        }

        public event SelectedIndexChangedHandler SelectedIndexChanged;
        public delegate void SelectedIndexChangedHandler(object sender);

        Rectangle RightRect;
        Rectangle TextRect;

        /// <summary>
        /// Drawing picture and text for native GDI
        /// </summary>
        /// <param name="myBackBufferGraphics">
        /// Target graphics for the text
        /// </param>
        /// <param name="hdc">
        /// Target context for native function
        /// </param>
        /// <param name="MouseMoveTop">
        /// Moved Top
        /// </param>
        public override void Draw(Graphics myBackBufferGraphics, IntPtr hdc, Int32 MouseMoveTop)
        {
            if(!Visible)return;
            RightRect = new Rectangle(this.Rectangle.Width - AScale.Scale(40), AScale.Scale(4), AScale.Scale(36), AScale.Scale(36));
            TextRect = new Rectangle(AScale.Scale(4), 0, this.Rectangle.Width - AScale.Scale(44), AScale.Scale(40));
            // The third and fourth values are the right and bottom edges, matching the GDRect
            // layout in the surface overload. MouseMoveTop shifts everything vertically.
            Rectangle rrRight = new Rectangle(
                    Rectangle.Left + RightRect.Left,
                    Rectangle.Top + RightRect.Top + MouseMoveTop,
                    Rectangle.Left + RightRect.Left + RightRect.Width,
                    Rectangle.Top + RightRect.Top + RightRect.Height + MouseMoveTop);
            // The text box uses a real width and height, because DrawString takes a normal
            // Rectangle.
            Rectangle rrText = new Rectangle(
                    Rectangle.Left + TextRect.Left,
                    Rectangle.Top + TextRect.Top + MouseMoveTop,
                    TextRect.Width,
                    TextRect.Height);
            // Shows the pressed image only while Pressed is set and that image exists, otherwise
            // the normal one.
            if (!Pressed || iImgRight_p == null)
            {
                iImgRight.Draw(hdc, ref rrRight, null);
            }
            else if (Pressed && iImgRight_p != null)
            {
                iImgRight_p.Draw(hdc, ref rrRight, null);
            }
            StringFormat dSF = new StringFormat();
            dSF.Alignment = StringAlignment.Center;
            dSF.LineAlignment = StringAlignment.Center;
            // Draws nothing for an empty list or before any item is selected.
            if (Items.Count > 0 && selIndex > -1)
            {
                myBackBufferGraphics.DrawString((String)Items[selIndex], fnt, ASkin.ForeColor, rrText, dSF);
            }
        }
        /// <summary>
        /// Drawing picture on a GapiDraw surface
        /// </summary>
        /// <param name="Surface">
        /// Target surface
        /// </param>
        /// <param name="MouseMoveTop">
        /// Moved Top
        /// </param>
        public override void Draw(GapiSurface Surface, Int32 MouseMoveTop)
        {
            if(!Visible)return;
            RightRect = new Rectangle(this.Rectangle.Width - AScale.Scale(40), AScale.Scale(4), AScale.Scale(36), AScale.Scale(36));

            GDRect gdrRight = new GDRect(
                    Rectangle.Left + RightRect.Left,
                    Rectangle.Top + RightRect.Top + MouseMoveTop,
                    Rectangle.Left + RightRect.Left + RightRect.Width,
                    Rectangle.Top + RightRect.Top + RightRect.Height + MouseMoveTop);
            // Falls back to the normal image when the pressed one did not load, and draws nothing
            // when both are missing.
            if (!Pressed || ImgRight_p == null)
            {
                if (ImgRight != null)
                {
                    Surface.AlphaBlt(ref gdrRight, ImgRight);
                }
            }
            else if (Pressed && ImgRight_p != null)
            {
                Surface.AlphaBlt(ref gdrRight, ImgRight_p);
            }

        }

        public override void DrawText(Graphics myBackBufferGraphics, Int32 MouseMoveTop)
        {
            // Rebuilt here, so the text area tracks the current width even when the hdc Draw
            // overload has not run.
            TextRect = new Rectangle(AScale.Scale(4), 0, this.Rectangle.Width - AScale.Scale(44), AScale.Scale(40));
            Rectangle rrText = new Rectangle(
                    Rectangle.Left + TextRect.Left,
                    Rectangle.Top + TextRect.Top + MouseMoveTop,
                    TextRect.Width,
                    TextRect.Height);
            StringFormat dSF = new StringFormat();
            dSF.Alignment = StringAlignment.Center;
            dSF.LineAlignment = StringAlignment.Center;
            if (Items.Count > 0 && selIndex > -1)
            {
                myBackBufferGraphics.DrawString((String)Items[selIndex], fnt, ASkin.ForeColor, rrText, dSF);
            }
        }
    }
}

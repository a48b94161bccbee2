/*
 * Implements a skinned selector that shows one string from Items between a left and a right arrow
 * image. Releasing on the left arrow steps the selection back, and releasing on the right arrow or
 * the text steps it forward, wrapping at both ends. The mouse handlers record which arrow is held,
 * so both Draw overloads can pick the pressed image. Every selection or size change refits fnt
 * from origFnt to the one-line text area. The surface Draw overload blits only the arrows and
 * DrawText adds the string, while the hdc overload paints arrows and string in one pass.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using GapiDrawNet;

namespace ACtrls
{
    public class ACmbBox : AControl
    {

        /// <summary>
        /// Arrow images shared by every instance. The constructor loads each one from the skin only
        /// while it is still null, so later instances reuse the first load. The _p variants are the
        /// pressed states.
        /// </summary>
        public static GapiRgbaSurface ImgLeft;
        public static GapiRgbaSurface ImgLeft_p;
        public static GapiRgbaSurface ImgRight;
        public static GapiRgbaSurface ImgRight_p;

        /// <summary>
        /// Images used by the hdc Draw overload. When a pressed variant is null, the normal image
        /// is drawn instead.
        /// </summary>
        public static IImage iImgLeft;
        public static IImage iImgLeft_p;
        public static IImage iImgRight;
        public static IImage iImgRight_p;
        
        /// <summary>
        /// Entries are cast to String both when drawn and when the font is fitted, so they are
        /// expected to hold strings.
        /// </summary>
        public ArrayList Items = new ArrayList();

        Boolean movable;

        /// <summary>
        /// -1 means nothing is selected and no text is drawn. SelectedIndex++ from this state
        /// yields 0.
        /// </summary>
        private Int32 selIndex = -1;

        private Font fnt;

        /// <summary>
        /// Unchanged base font passed to every refit, so each fit starts from the same font rather
        /// than from the previous result.
        /// </summary>
        private Font origFnt;

        private Boolean PressedLeft;

        private Boolean PressedRight;

        private Boolean pressed = false;

        /// <summary>
        /// True while either arrow is held. Setting it forces both arrows into the same state.
        /// </summary>
        public Boolean Pressed
        {
            get { return PressedRight || PressedLeft ? true : false; }
            set 
            {
                PressedRight = value;
                PressedLeft = value;
                pressed = value;
            }
        }


        /// <summary>
        /// Создает ComboBox
        /// </summary>
        public ACmbBox()
        {
            fnt = new Font("Tahoma", 10 * 1, FontStyle.Regular);
            origFnt = (Font)fnt.Clone();
            Width = AScale.FullWidth();
            Height = 44;
            Left = 0;
            if (ImgLeft == null)
            {
                ImgLeft = ASkin.PNGFromFile(@"common\cmb_left");
            }
            if (ImgLeft_p == null)
            {
                ImgLeft_p = ASkin.PNGFromFile(@"common\cmb_left_p");
            }
            if (ImgRight == null)
            {
                ImgRight = ASkin.PNGFromFile(@"common\cmb_right");
            }
            if (ImgRight_p == null)
            {
                ImgRight_p = ASkin.PNGFromFile(@"common\cmb_right_p");
            }
            // Layout in control-relative coordinates. If AScale.Scale returned its argument, a
            // 240-wide control would give LeftRect x 4..40, RightRect x 200..236, and TextRect
            // starting at 44 with width 240-4-36-44 = 156. The text then fills exactly the gap
            // between the arrows.
            LeftRect = new Rectangle(AScale.Scale(4), AScale.Scale(4), AScale.Scale(36), AScale.Scale(36));
            RightRect = new Rectangle(this.Rectangle.Width - AScale.Scale(40), AScale.Scale(4), AScale.Scale(36), AScale.Scale(36));
            TextRect = new Rectangle(LeftRect.Left + LeftRect.Width + AScale.Scale(4), AScale.Scale(4), this.Rectangle.Width - LeftRect.Left - LeftRect.Width - AScale.Scale(44), AScale.Scale(36));
            // MouseUp raises TextClicked for releases away from both arrows. The control
            // subscribes to its own event, so tapping the text advances the selection just like
            // the right arrow.
            MouseDown += new MouseDownHandler(ACmbBox_MouseDown);
            MouseUp += new MouseUpHandler(ACmbBox_MouseUp);
            TextClicked += new TextClickedHandler(ACmbBox_TextClicked);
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
                // With no items the assignment is ignored and selIndex keeps its old value.
                if (Items.Count < 1)
                {
                    return;
                }
                selIndex = value;
                // Out-of-range values wrap by one step, not by modulo. With 3 items, -1 becomes 2
                // and 3 becomes 0, but -5 also becomes 2 and 7 also becomes 0.
                if (selIndex < 0)
                {
                    selIndex = Items.Count - 1;
                }
                else if (selIndex > Items.Count - 1)
                {
                    selIndex = 0;
                }
                // The event fires on every assignment, even one to the same index, and before fnt
                // is refitted below.
                if (SelectedIndexChanged != null)
                {
                    SelectedIndexChanged(this);
                }
                // Measures the height of the sample "Lg" in origFnt at the text width, which gives
                // one line's height. It then has GetFontSize fit the selected string into that
                // single-line box. Owner must be set for this to work.
                Int32 th = ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), "Lg", origFnt, TextRect.Width);
                fnt = ACtrlsFunctions.GetFontSize(new Size(TextRect.Width, th), (String)Items[selIndex], origFnt, Owner);
            }
        }

        private void ACmbBox_TextClicked(object sender)
        {
            SelectedIndex++;
        }

        private void ACmbBox_SizeChanged(object sender)
        {
            // TextRect is rebuilt from the new width so the refit below uses it.
            TextRect = new Rectangle(LeftRect.Left + LeftRect.Width + AScale.Scale(4), AScale.Scale(4), this.Rectangle.Width - LeftRect.Left - LeftRect.Width - AScale.Scale(44), AScale.Scale(36));

            // No refit happens without a valid selection, which also covers an empty Items list.
            if (selIndex < 0 || selIndex >= Items.Count)
            {
                return;
            }
            Int32 th = ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), "Lg", origFnt, TextRect.Width);
            fnt = ACtrlsFunctions.GetFontSize(new Size(TextRect.Width, th), (String)Items[selIndex], origFnt, Owner);
        }

        private void ACmbBox_MouseDown(object sender, MouseEventArgs e, Boolean Movable)
        {
            movable = Movable;
            // The press side is chosen by X alone. Anything up to the right edge of LeftRect holds
            // the left arrow, anything from RightRect.Left onward holds the right arrow, and the
            // middle holds neither.
            if (e.X <= LeftRect.Left + LeftRect.Width)
            {
                PressedLeft = true;
            }
            else if (e.X >= RightRect.Left)
            {
                PressedRight = true;
            }
        }

        private void ACmbBox_MouseUp(object sender, MouseEventArgs e, Boolean Movable)
        {
            movable = Movable;
            PressedLeft = false;
            PressedRight = false;
            // The hit box is placed 3 scaled units up and left of the touch point and reaches 9
            // past it. At unit scale, a release at X=45 spans 42..54 and misses LeftRect (4..40),
            // while X=42 spans 39..51 and hits it. The left arrow wins if both overlap.
            Rectangle rtPressed = new Rectangle(e.X - AScale.Scale(3), e.Y - AScale.Scale(3),
                                    AScale.Scale(12), AScale.Scale(12));
            if (rtPressed.IntersectsWith(LeftRect))
            {
                SelectedIndex--;
                return;
            }
            else if (rtPressed.IntersectsWith(RightRect))
            {
                SelectedIndex++;
                return;
            }
            // A release that hits neither arrow counts as a text click.
            if (TextClicked != null)
            {
                TextClicked(this);
            }
        }

        public event SelectedIndexChangedHandler SelectedIndexChanged;
        public delegate void SelectedIndexChangedHandler(object sender);

        public event TextClickedHandler TextClicked;
        public delegate void TextClickedHandler(object sender);

        /// <summary>
        /// Control-relative layout and hit areas. The Draw methods rebuild them from the current
        /// width.
        /// </summary>
        Rectangle LeftRect;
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
            // Rebuilt on every frame, so a width change is picked up even without SizeChanged.
            LeftRect = new Rectangle(AScale.Scale(4), AScale.Scale(4), AScale.Scale(36), AScale.Scale(36));
            RightRect = new Rectangle(this.Rectangle.Width - AScale.Scale(40), AScale.Scale(4), AScale.Scale(36), AScale.Scale(36));
            TextRect = new Rectangle(LeftRect.Left + LeftRect.Width + AScale.Scale(4), AScale.Scale(4), this.Rectangle.Width - LeftRect.Left - LeftRect.Width - AScale.Scale(44), AScale.Scale(36));
            // For the images, the third and fourth values are the right and bottom edges, not
            // width and height, matching the edge layout of the GDRects in the surface overload.
            // MouseMoveTop shifts everything vertically.
            Rectangle rrLeft = new Rectangle(
                    Rectangle.Left + LeftRect.Left,
                    Rectangle.Top + LeftRect.Top + MouseMoveTop,
                    Rectangle.Left + LeftRect.Left + LeftRect.Width,
                    Rectangle.Top + LeftRect.Top + LeftRect.Height + MouseMoveTop);
            Rectangle rrRight = new Rectangle(
                    Rectangle.Left + RightRect.Left,
                    Rectangle.Top + RightRect.Top + MouseMoveTop,
                    Rectangle.Left + RightRect.Left + RightRect.Width,
                    Rectangle.Top + RightRect.Top + RightRect.Height + MouseMoveTop);
            // The text box, by contrast, uses a true width and height, because DrawString takes a
            // normal Rectangle.
            Rectangle rrText = new Rectangle(
                    Rectangle.Left + TextRect.Left,
                    Rectangle.Top + TextRect.Top + MouseMoveTop,
                    TextRect.Width,
                    TextRect.Height);
            if (!PressedLeft || iImgLeft_p == null)
            {
                iImgLeft.Draw(hdc, ref rrLeft, null);
            }
            else if (PressedLeft && iImgLeft_p != null)
            {
                iImgLeft_p.Draw(hdc, ref rrLeft, null);
            }
            if (!PressedRight || iImgRight_p == null)
            {
                iImgRight.Draw(hdc, ref rrRight, null);
            }
            else if (PressedRight && iImgRight_p != null)
            {
                iImgRight_p.Draw(hdc, ref rrRight, null);
            }
            StringFormat dSF = new StringFormat();
            dSF.Alignment = StringAlignment.Center;
            dSF.LineAlignment = StringAlignment.Center;
            // Nothing is drawn for an empty list or while no item is selected.
            if (Items.Count > 0 && selIndex > -1)
            {
                myBackBufferGraphics.DrawString((String)Items[selIndex], fnt, ASkin.ForeColor, rrText, dSF);
            }
        }
        /// <summary>
        /// Drawing pictures on a GapiDraw surface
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
            LeftRect = new Rectangle(AScale.Scale(4), AScale.Scale(4), AScale.Scale(36), AScale.Scale(36));
            RightRect = new Rectangle(this.Rectangle.Width - AScale.Scale(40), AScale.Scale(4), AScale.Scale(36), AScale.Scale(36));
            GDRect gdrLeft = new GDRect(
                    Rectangle.Left + LeftRect.Left,
                    Rectangle.Top + LeftRect.Top + MouseMoveTop,
                    Rectangle.Left + LeftRect.Left + LeftRect.Width,
                    Rectangle.Top + LeftRect.Top + LeftRect.Height + MouseMoveTop);
            GDRect gdrRight = new GDRect(
                    Rectangle.Left + RightRect.Left,
                    Rectangle.Top + RightRect.Top + MouseMoveTop,
                    Rectangle.Left + RightRect.Left + RightRect.Width,
                    Rectangle.Top + RightRect.Top + RightRect.Height + MouseMoveTop);
            // Falls back to the normal image when the pressed one did not load, and skips the
            // arrow when neither image is present. This overload draws no text.
            if (!PressedLeft || ImgLeft_p == null)
            {
                if (ImgLeft != null)
                {
                    Surface.AlphaBlt(ref gdrLeft, ImgLeft);
                }
            }
            else if (PressedLeft && ImgLeft_p != null)
            {
                Surface.AlphaBlt(ref gdrLeft, ImgLeft_p);
            }
            if (!PressedRight || ImgRight_p == null)
            {
                if (ImgRight != null)
                {
                    Surface.AlphaBlt(ref gdrRight, ImgRight);
                }
            }
            else if (PressedRight && ImgRight_p != null)
            {
                Surface.AlphaBlt(ref gdrRight, ImgRight_p);
            }

        }

        public override void DrawText(Graphics myBackBufferGraphics, int MouseMoveTop)
        {
            // Uses LeftRect as last set by a Draw call or the constructor, so the text sits
            // between the arrows drawn in the same frame.
            TextRect = new Rectangle(LeftRect.Left + LeftRect.Width + AScale.Scale(4), AScale.Scale(4), this.Rectangle.Width - LeftRect.Left - LeftRect.Width - AScale.Scale(44), AScale.Scale(36));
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

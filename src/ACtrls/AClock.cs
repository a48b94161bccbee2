/*
 * Holds a time of day and edits it in two modes. A tap on the small row sets IsBig and asks the
 * owner to redraw; the owner then draws the editor through DrawBig and DrawBigText and passes
 * presses to Click. The pressed field is the state they share: Click sets it before its first
 * ChangeValue step, ChangeValue and DrawBig read it, and ClickUp clears it. Every position in the
 * big editor comes from Panel and Part, so drawing and hit testing always agree.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GapiDrawNet;

namespace ACtrls
{
    /// <summary>
    /// A time of day: small, it shows HH:mm in its row and opens a big editor on a tap. Big, it
    /// takes every press through Click: the arrows step hour or minute (wrapping), OK or a press
    /// outside the panel closes it.
    /// </summary>
    public class AClock : AControl
    {
        /// <summary>
        /// Loaded once by the first instance, when ImgUp is still null. DrawBig falls back to the
        /// plain arrow when a pressed image is missing.
        /// </summary>
        static GapiRgbaSurface ImgUp, ImgUp_p, ImgDown, ImgDown_p, ImgOk;
        static Font fnt = new Font("Tahoma", 10, FontStyle.Bold);
        static Font bigFnt = new Font("Tahoma", 20, FontStyle.Bold);

        /// <summary>
        /// The 0-23 value behind Hour.
        /// </summary>
        public int _Hour;
        public int Minute;
        public bool IsBig;

        /// <summary>
        /// The arrow pressed last: 1 hour up, 2 hour down, 3 minute up, 4 minute down, 0 none.
        /// </summary>
        int pressed;

        public AClock()
        {
            Width = 50;
            Height = 30;
            if (ImgUp == null)
            {
                ImgUp = ASkin.PNGFromFile(@"common\up");
                ImgUp_p = ASkin.PNGFromFile(@"common\up_p");
                ImgDown = ASkin.PNGFromFile(@"common\down");
                ImgDown_p = ASkin.PNGFromFile(@"common\down_p");
                ImgOk = ASkin.PNGFromFile(@"common\ok");
            }
            MouseUp += new MouseUpHandler(AClock_MouseUp);
        }

        public int Hour
        {
            get { return _Hour; }
            // Stores the value as given; only ChangeValue wraps it into 0-23.
            set { _Hour = value; }
        }

        void AClock_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            // Any release on the small row opens the editor. Invalidating the owner makes it draw
            // the big panel.
            IsBig = true;
            if (Owner != null)
                Owner.Invalidate();
        }

        #region big editor layout (screen pixels)
        static Rectangle Panel
        {
            // Centred 200x200 panel. With a full width of 240, X is Scale((240 - 200) / 2) =
            // Scale(20).
            get { return new Rectangle(AScale.Scale((AScale.FullWidth() - 200) / 2), AScale.Scale(20), AScale.Scale(200), AScale.Scale(200)); }
        }

        /// <summary>
        /// Part 1-4 are the arrows, 5 the hour and 6 the minute digits, 7 the OK button.
        /// </summary>
        static Rectangle Part(int part)
        {
            Rectangle p = Panel;
            if (part == 7)
                return new Rectangle(p.X + AScale.Scale(60), p.Y + AScale.Scale(152), AScale.Scale(80), AScale.Scale(40));
            // Hour parts (1, 2, 5) sit in the left column at 20, minute parts (3, 4, 6) in the
            // right column at 120.
            int col = part == 1 || part == 2 || part == 5 ? 20 : 120;
            // Up arrows (odd) at row 8, down arrows at 104, digits at 56. Each part is 40 high, so
            // the gaps of 8 separate them.
            int row = part <= 4 ? (part % 2 == 1 ? 8 : 104) : 56;
            return new Rectangle(p.X + AScale.Scale(col), p.Y + AScale.Scale(row), AScale.Scale(60), AScale.Scale(40));
        }
        #endregion

        /// <summary>
        /// True for a press on an arrow, which steps at once; the form repeats the step through
        /// ChangeValue while the press lasts.
        /// </summary>
        public bool Click(int x, int y)
        {
            // Arrows are tested first, so a press on one steps the value and never closes the
            // editor.
            for (int part = 1; part <= 4; part++)
                if (Part(part).Contains(x, y))
                {
                    pressed = part;
                    ChangeValue();
                    return true;
                }
            // A press on the digits or the panel background leaves the editor open and returns
            // false.
            if (Part(7).Contains(x, y) || !Panel.Contains(x, y))
                IsBig = false;
            return false;
        }

        public void ClickUp()
        {
            // With pressed at 0, later ChangeValue calls change nothing and DrawBig shows the
            // arrows unpressed.
            pressed = 0;
        }

        public void ChangeValue()
        {
            if (pressed == 1 || pressed == 2)
                _Hour = (_Hour + (pressed == 1 ? 1 : 23)) % 24;
            else if (pressed == 3 || pressed == 4)
                Minute = (Minute + (pressed == 3 ? 1 : 59)) % 60;
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            if (!Visible)
                return;
            // Only the background is drawn here; the digits come later from DrawText.
            Surface.FillRect(new Rectangle(Left, Top + MouseMoveTop, Width, Height), Pressed ? Color.LightGray : Color.White);
        }

        public override void DrawText(Graphics bGraphics, int MouseMoveTop)
        {
            if (!Visible)
                return;
            StringFormat strf = new StringFormat();
            strf.Alignment = StringAlignment.Center;
            strf.LineAlignment = StringAlignment.Center;
            // The "00" format pads both fields, so 9 hours 5 minutes shows as 09:05.
            bGraphics.DrawString(_Hour.ToString("00") + ":" + Minute.ToString("00"), fnt, Brushes.Black, new Rectangle(Left, Top + MouseMoveTop, Width, Height), strf);
        }

        public void DrawBig(GapiSurface Surface)
        {
            Surface.FillRect(Panel, Color.FromArgb(40, 40, 40));
            Surface.FillRect(Part(5), Color.White);
            Surface.FillRect(Part(6), Color.White);
            for (int part = 1; part <= 4; part++)
            {
                Rectangle r = Part(part);
                GDRect rr = new GDRect(r.Left, r.Top, r.Right, r.Bottom);
                // Only the arrow being held gets its pressed image.
                Surface.AlphaBlt(ref rr, part % 2 == 1 ? (pressed == part && ImgUp_p != null ? ImgUp_p : ImgUp) : (pressed == part && ImgDown_p != null ? ImgDown_p : ImgDown));
            }
            Rectangle ok = Part(7);
            GDRect okr = new GDRect(ok.Left, ok.Top, ok.Right, ok.Bottom);
            Surface.AlphaBlt(ref okr, ImgOk);
        }

        public void DrawBigText(Graphics bGraphics)
        {
            StringFormat strf = new StringFormat();
            strf.Alignment = StringAlignment.Center;
            strf.LineAlignment = StringAlignment.Center;
            bGraphics.DrawString(_Hour.ToString("00"), bigFnt, Brushes.Black, Part(5), strf);
            bGraphics.DrawString(Minute.ToString("00"), bigFnt, Brushes.Black, Part(6), strf);
            Rectangle p = Panel;
            // The colon box spans the whole panel width on the digits' row, so the colon is
            // centred between the two digit boxes.
            bGraphics.DrawString(":", bigFnt, ASkin.ForeColor, new Rectangle(p.X, Part(5).Y, p.Width, Part(5).Height), strf);
            bGraphics.DrawString("OK", fnt, ASkin.ForeColor, Part(7), strf);
        }
    }
}

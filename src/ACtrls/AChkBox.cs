using System;
using System.Drawing;
using System.Windows.Forms;
using GapiDrawNet;

namespace ACtrls
{
    /// <summary>
    /// Full-width row with a box image and a caption; a tap toggles Checked. Setting Checked
    /// raises CheckedChanged once the new value is stored.
    /// </summary>
    public class AChkBox : AControl
    {
        public delegate void CheckedChangedHandler(object sender);
        public event CheckedChangedHandler CheckedChanged;

        /// <summary>
        /// Images are static and loaded by the first instance, as AToggleBox does.
        /// </summary>
        public static GapiRgbaSurface ImgChecked, ImgChecked_p, ImgChecked_d;
        public static GapiRgbaSurface ImgNChecked, ImgNChecked_p, ImgNChecked_d;

        protected bool IsChecked;
        protected Font fnt = new Font("Tahoma", 10, FontStyle.Regular);
        static Font small = new Font("Tahoma", 8, FontStyle.Regular);

        /// <summary>
        /// The caption is data too (category names are matched by it), so it comes back as set.
        /// </summary>
        public string Text = "";

        public AChkBox()
        {
            Width = AScale.FullWidth();
            Height = 44;
            if (ImgChecked == null)
            {
                ImgChecked = ASkin.PNGFromFile(@"common\checked");
                ImgChecked_p = ASkin.PNGFromFile(@"common\checked_p");
                ImgChecked_d = ASkin.PNGFromFile(@"common\checked_d");
                ImgNChecked = ASkin.PNGFromFile(@"common\nchecked");
                ImgNChecked_p = ASkin.PNGFromFile(@"common\nchecked_p");
                ImgNChecked_d = ASkin.PNGFromFile(@"common\nchecked_d");
            }
            MouseUp += new MouseUpHandler(AChkBox_MouseUp);
        }

        protected bool IsEnabled
        {
            get { return !Disabled; }
        }

        public bool Checked
        {
            get { return IsChecked; }
            set
            {
                if (IsChecked == value)
                    return;
                IsChecked = value;
                if (CheckedChanged != null)
                    CheckedChanged(this);
            }
        }

        /// <summary>
        /// A tap toggles; a radio button only sets.
        /// </summary>
        protected virtual void Tap()
        {
            Checked = !Checked;
        }

        void AChkBox_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            Tap();
        }

        /// <summary>
        /// The image for the current state: disabled before pressed, falling back to the plain
        /// checked or unchecked image.
        /// </summary>
        protected virtual GapiRgbaSurface StateImage()
        {
            GapiRgbaSurface img = IsChecked ? (!IsEnabled ? ImgChecked_d : Pressed ? ImgChecked_p : ImgChecked)
                : (!IsEnabled ? ImgNChecked_d : Pressed ? ImgNChecked_p : ImgNChecked);
            return img != null ? img : IsChecked ? ImgChecked : ImgNChecked;
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            if (!Visible)
                return;
            // A 36x36 box 4 scaled pixels in from the top left of the 44 high row.
            GDRect rr = new GDRect(Left + AScale.Scale(4), Top + MouseMoveTop + AScale.Scale(4), Left + AScale.Scale(40), Top + MouseMoveTop + AScale.Scale(40));
            Surface.AlphaBlt(ref rr, StateImage());
        }

        public override void DrawText(Graphics bGraphics, int MouseMoveTop)
        {
            if (!Visible || Text == null)
                return;
            Rectangle rr = new Rectangle(Left + AScale.Scale(44), Top + MouseMoveTop, Width - AScale.Scale(44), Height);
            StringFormat strf = new StringFormat();
            strf.LineAlignment = StringAlignment.Center;
            // A caption that does not fit the row is drawn a size smaller.
            Font f = bGraphics.MeasureString(Text, fnt, rr.Width).Height > rr.Height ? small : fnt;
            bGraphics.DrawString(Text, f, IsEnabled ? ASkin.ForeColor : Brushes.Gray, rr, strf);
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using GapiDrawNet;

namespace ACtrls
{
    /// <summary>
    /// Horizontal slider from Min to Max. A press or a move sets the value under the finger,
    /// snapped to Min + k*Step; the value is drawn to the right of the track, inside the control.
    /// </summary>
    public class ASlider : AControl
    {
        static GapiRgbaSurface ImgTrack, ImgKnob, ImgKnob_p, ImgKnob_d;
        static Font fnt = new Font("Tahoma", 9, FontStyle.Regular);

        public int Min = 0;
        public int Max = 100;
        public int Step = 1;
        public bool ShowPercent = false;
        int value = 0;

        public ASlider()
        {
            Width = 167;
            Height = 31;
            if (ImgTrack == null)
            {
                ImgTrack = ASkin.PNGFromFile(@"common\slider");
                ImgKnob = ASkin.PNGFromFile(@"common\slider_knob");
                ImgKnob_p = ASkin.PNGFromFile(@"common\slider_knob_p");
                ImgKnob_d = ASkin.PNGFromFile(@"common\slider_knob_d");
            }
            MouseDown += new MouseDownHandler(ASlider_MouseDown);
        }

        /// <summary>
        /// Always within Min..Max.
        /// </summary>
        public int Value
        {
            get { return value; }
            set { this.value = Math.Max(Min, Math.Min(Max, value)); }
        }

        int KnobWidth { get { return AScale.Scale(20); } }
        int TrackWidth { get { return Width - AScale.Scale(40); } }

        /// <summary>
        /// Takes an x relative to the control: the knob's centre follows the finger along the
        /// track.
        /// </summary>
        void SetFromX(int x)
        {
            int track = TrackWidth - KnobWidth;
            if (track <= 0 || Max <= Min)
                return;
            double v = (double)(x - KnobWidth / 2) * (Max - Min) / track;
            int step = Step > 0 ? Step : 1;
            Value = Min + (int)Math.Round(v / step) * step;
        }

        void ASlider_MouseDown(object sender, MouseEventArgs e, bool Movable)
        {
            SetFromX(e.X);
        }

        /// <summary>
        /// Called by the form with its own coordinates while the slider is pressed.
        /// </summary>
        public void MouseMove(MouseEventArgs e)
        {
            SetFromX(e.X - Left);
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            if (!Visible)
                return;
            int y = Top + MouseMoveTop;
            GDRect track = new GDRect(Left, y + Height / 2 - AScale.Scale(3), Left + TrackWidth, y + Height / 2 + AScale.Scale(3));
            Surface.AlphaBlt(ref track, ImgTrack);
            int x = Left + (Max > Min ? (value - Min) * (TrackWidth - KnobWidth) / (Max - Min) : 0);
            GDRect knob = new GDRect(x, y, x + KnobWidth, y + Height);
            Surface.AlphaBlt(ref knob, Disabled && ImgKnob_d != null ? ImgKnob_d : Pressed && ImgKnob_p != null ? ImgKnob_p : ImgKnob);
        }

        public override void DrawText(Graphics bGraphics, int MouseMoveTop)
        {
            if (!Visible)
                return;
            string s = ShowPercent && Max > Min ? (int)Math.Round((value - Min) * 100.0 / (Max - Min)) + "%" : value.ToString();
            Rectangle rr = new Rectangle(Left + TrackWidth + AScale.Scale(4), Top + MouseMoveTop, Width - TrackWidth - AScale.Scale(4), Height);
            StringFormat strf = new StringFormat();
            strf.LineAlignment = StringAlignment.Center;
            strf.FormatFlags = StringFormatFlags.NoWrap;
            bGraphics.DrawString(s, fnt, Disabled ? Brushes.Gray : ASkin.ForeColor, rr, strf);
        }
    }
}

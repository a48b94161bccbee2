/*
 * Draws an on/off switch image that a tap flips. Setting Checked, whether by code or by MouseUp,
 * raises CheckedChanged only when the value actually changes and only after it is stored, so
 * handlers read the new state.
 */
using System;
using System.Windows.Forms;
using GapiDrawNet;

namespace ACtrls
{
    /// <summary>
    /// An on/off switch beside a checkbox; a tap flips it and raises CheckedChanged with the new
    /// value.
    /// </summary>
    public class ASwitch : AControl
    {
        public delegate void CheckedChangedHandler(object sender);
        public event CheckedChangedHandler CheckedChanged;

        static GapiRgbaSurface ImgOn, ImgOn_p, ImgOff, ImgOff_p;

        bool isChecked;

        public ASwitch()
        {
            Width = 45;
            Height = 44;
            // The images are static, so only the first instance loads them and later ones share
            // them.
            if (ImgOn == null)
            {
                ImgOn = ASkin.PNGFromFile(@"common\switch_on");
                ImgOn_p = ASkin.PNGFromFile(@"common\switch_on_p");
                ImgOff = ASkin.PNGFromFile(@"common\switch_off");
                ImgOff_p = ASkin.PNGFromFile(@"common\switch_off_p");
            }
            MouseUp += new MouseUpHandler(ASwitch_MouseUp);
        }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                if (CheckedChanged != null)
                    CheckedChanged(this);
            }
        }

        void ASwitch_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            Checked = !Checked;
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            if (!Visible)
                return;
            // While pressed, the pressed image is used if it loaded; otherwise the plain on or off
            // image.
            GapiRgbaSurface img = isChecked ? (Pressed && ImgOn_p != null ? ImgOn_p : ImgOn) : (Pressed && ImgOff_p != null ? ImgOff_p : ImgOff);
            // The image spans the control's width and is inset 4 scaled pixels at top and bottom.
            GDRect rr = new GDRect(Left, Top + MouseMoveTop + AScale.Scale(4), Left + Width, Top + MouseMoveTop + Height - AScale.Scale(4));
            Surface.AlphaBlt(ref rr, img);
        }
    }
}

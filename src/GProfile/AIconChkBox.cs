using System;
using System.Drawing;
using ACtrls;
using GapiDrawNet;

namespace GProfile
{
    /// <summary>
    /// A big icon above a checkbox image (80x98); _Checked sets the state without raising
    /// CheckedChanged, so the form can clear the other boxes of a group.
    /// </summary>
    public class AIconChkBox : AChkBox
    {
        public GapiRgbaSurface Icon;

        public AIconChkBox()
        {
            Width = 80;
            Height = 98;
        }

        public bool _Checked
        {
            get { return IsChecked; }
            set { IsChecked = value; }
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            if (!Visible)
                return;
            int y = Top + MouseMoveTop;
            if (IsChecked)
                Surface.FillRect(new Rectangle(Left, y, Width, Height), Color.FromArgb(155, 155, 155));
            int x = Left + (Width - AScale.Scale(48)) / 2;
            GDRect icon = new GDRect(x, y + AScale.Scale(4), x + AScale.Scale(48), y + AScale.Scale(52));
            Surface.AlphaBlt(ref icon, Icon);
            x = Left + (Width - AScale.Scale(36)) / 2;
            GDRect box = new GDRect(x, y + AScale.Scale(58), x + AScale.Scale(36), y + AScale.Scale(94));
            Surface.AlphaBlt(ref box, StateImage());
        }

        public override void DrawText(Graphics bGraphics, int MouseMoveTop)
        {
        }
    }
}

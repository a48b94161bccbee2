using System;
using System.Drawing;
using System.Windows.Forms;
using ACtrls;
using GapiDrawNet;

namespace GProfile
{
    /// <summary>
    /// One profile in the main list: the left 52 pixels show whether it is enabled, or in edit
    /// mode a delete mark (none for the base profile 999); then its icon, name and second line.
    /// In edit mode a press outside the left zone starts moving the row. Rows sort by Top.
    /// </summary>
    public class AProfileItem : AListItem, IComparable
    {
        static GapiRgbaSurface ImgEnabled, ImgDisabled, ImgDelete;

        public static bool EditMode = false;
        public AProfile Profile;
        public bool Moving = false;

        GapiRgbaSurface icon;
        string iconName;

        public AProfileItem() : base(50)
        {
            if (ImgEnabled == null)
            {
                ImgEnabled = ASkin.PNGFromFile(@"main\enabled");
                ImgDisabled = ASkin.PNGFromFile(@"main\disabled");
                ImgDelete = ASkin.PNGFromFile(@"main\delete");
            }
            TextLeft = 98;
            MouseDown += new MouseDownHandler(AProfileItem_MouseDown);
        }

        void AProfileItem_MouseDown(object sender, MouseEventArgs e, bool Movable)
        {
            Moving = EditMode && e.X >= AScale.Scale(52);
        }

        protected override string Line1 { get { return Profile.Name; } }
        protected override string Line2 { get { return Profile.SecondLine(); } }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            base.Draw(Surface, MouseMoveTop);
            if (!Visible)
                return;
            if (Moving)
                Surface.FillRect(new Rectangle(Left, Top + MouseMoveTop, Width, Height), Color.FromArgb(84, 89, 84));
            if (Profile.ID != 999)
                DrawLeft(Surface, MouseMoveTop, 36, EditMode ? ImgDelete : Profile.Enabled ? ImgEnabled : ImgDisabled);
            if (iconName != Profile.Icon)
            {
                if (icon != null)
                    icon.Dispose();
                iconName = Profile.Icon;
                icon = ASkin.PNGFromFile(Functions.StartupPath + "\\icons\\" + iconName + ".png");
            }
            GDRect rr = new GDRect(Left + AScale.Scale(52), Top + MouseMoveTop + AScale.Scale(5), Left + AScale.Scale(92), Top + MouseMoveTop + AScale.Scale(45));
            Surface.AlphaBlt(ref rr, icon);
        }

        public int CompareTo(object obj)
        {
            return Top.CompareTo(((AProfileItem)obj).Top);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (icon != null)
            {
                icon.Dispose();
                icon = null;
            }
        }
    }
}

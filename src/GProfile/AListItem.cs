using System;
using System.Drawing;
using ACtrls;
using GapiDrawNet;

namespace GProfile
{
    /// <summary>
    /// A full-width list row with two lines of text, drawn selected or pressed; the rows of the
    /// profile pages derive from it. The lines are data and come back exactly as set.
    /// </summary>
    public class AListItem : AControl
    {
        static Font Font1 = new Font("Tahoma", 9, FontStyle.Bold);
        static Font Font2 = new Font("Tahoma", 8, FontStyle.Regular);

        public string FirstLine = "";
        public string SecondLine = "";
        public bool Selected = false;
        /// <summary>
        /// Logical units left free for an image at the left of the text.
        /// </summary>
        protected int TextLeft = 7;

        public AListItem(int height)
        {
            Width = AScale.FullWidth();
            Height = height;
        }

        protected virtual string Line1 { get { return FirstLine; } }
        protected virtual string Line2 { get { return SecondLine; } }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            if (!Visible)
                return;
            if (Pressed || Selected)
                Surface.FillRect(new Rectangle(Left, Top + MouseMoveTop, Width, Height), Pressed ? Color.FromArgb(84, 89, 84) : Color.FromArgb(54, 116, 139));
            Surface.FillRect(new Rectangle(Left, Top + MouseMoveTop + Height - 1, Width, 1), Color.DimGray);
        }

        /// <summary>
        /// Draws an image into the square at the left of the row.
        /// </summary>
        protected void DrawLeft(GapiSurface Surface, int MouseMoveTop, int size, GapiRgbaSurface img)
        {
            int inset = (Height - AScale.Scale(size)) / 2;
            GDRect rr = new GDRect(Left + inset, Top + MouseMoveTop + inset, Left + inset + AScale.Scale(size), Top + MouseMoveTop + inset + AScale.Scale(size));
            Surface.AlphaBlt(ref rr, img);
        }

        public override void DrawText(Graphics gx, int MouseMoveTop)
        {
            if (!Visible)
                return;
            int x = Left + AScale.Scale(TextLeft);
            StringFormat strf = new StringFormat(StringFormatFlags.NoWrap);
            strf.Trimming = StringTrimming.EllipsisCharacter;
            strf.LineAlignment = Line2.Length > 0 ? StringAlignment.Far : StringAlignment.Center;
            gx.DrawString(Line1, Font1, ASkin.ForeColor, new Rectangle(x, Top + MouseMoveTop, Width - x - AScale.Scale(4), Line2.Length > 0 ? Height / 2 : Height), strf);
            strf.LineAlignment = StringAlignment.Near;
            if (Line2.Length > 0)
                gx.DrawString(Line2, Font2, ASkin.ForeColor, new Rectangle(x, Top + MouseMoveTop + Height / 2, Width - x - AScale.Scale(4), Height / 2), strf);
        }
    }

    /// <summary>
    /// An entry of the "add condition" list; ID is the condition's type code.
    /// </summary>
    public class AAddConditionItem : AListItem
    {
        public AAddConditionItem() : base(48) { }
    }

    /// <summary>
    /// A program or window to close (sClose), or to watch for (sCondProgram).
    /// </summary>
    public class ACloseItem : AListItem
    {
        public bool IsWindowName = false;
        public bool MustBeForeground = false;

        public ACloseItem() : base(35) { }
    }

    /// <summary>
    /// A program to launch: Path and Arguments are stored, the lines only shown.
    /// </summary>
    public class ALaunchItem : AListItem
    {
        public string Path = "";
        public string Arguments = "";

        public ALaunchItem() : base(35) { }
    }

    /// <summary>
    /// A call-filter entry: the contact's name, and the number it stands for.
    /// </summary>
    public class AContactItem : AListItem
    {
        public string Number = "";

        public AContactItem() : base(35) { }
    }

    /// <summary>
    /// An open window in the window browser, with its icon or a default one.
    /// </summary>
    public class AWindowName : AListItem
    {
        static GapiRgbaSurface DefaultIcon;
        public GapiRgbaSurface Icon;

        public AWindowName() : base(35)
        {
            if (DefaultIcon == null)
                DefaultIcon = ASkin.PNGFromFile(@"browser\file");
            Icon = DefaultIcon;
            TextLeft = 38;
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            base.Draw(Surface, MouseMoveTop);
            if (Visible)
                DrawLeft(Surface, MouseMoveTop, 32, Icon);
        }
    }

    /// <summary>
    /// One condition of a profile. Its text and the must-be-met mark in the left 48 pixels are
    /// read from Condition when drawn, since the form changes the condition in place.
    /// </summary>
    public class AConditionItem : AListItem
    {
        static GapiRgbaSurface ImgMet, ImgNotMet;
        public AConditions Condition;

        public AConditionItem() : base(48)
        {
            if (ImgMet == null)
            {
                ImgMet = ASkin.PNGFromFile(@"add\mustbemet");
                ImgNotMet = ASkin.PNGFromFile(@"add\mustnotbemet");
            }
            TextLeft = 52;
        }

        protected override string Line1 { get { return Condition == null ? "" : Condition.ToString(); } }
        protected override string Line2
        {
            get
            {
                if (Condition == null)
                    return "";
                string s = Condition.SecondLine();
                return s.Length > 0 ? s : Variables.Languages[Condition.MustBeMet ? 67 : 68];
            }
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            base.Draw(Surface, MouseMoveTop);
            if (Visible && Condition != null)
                DrawLeft(Surface, MouseMoveTop, 36, Condition.MustBeMet ? ImgMet : ImgNotMet);
        }
    }
}

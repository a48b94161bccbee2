using System;
using System.Drawing;
using GapiDrawNet;

namespace ACtrls
{
    /// <summary>
    /// Page indicator in the band above the bottom button bar: one mark a subpage, the current
    /// one (1-based CurPage) lit. It places itself on every draw.
    /// </summary>
    public class APages : AControl
    {
        public int Pages;
        public int CurPage;

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            Rectangle = new Rectangle(0, AScale.FullHeight() - 55, AScale.FullWidth(), 15);
            if (!Visible || Pages < 2)
                return;
            int size = AScale.Scale(8), gap = AScale.Scale(14);
            int x = (Width - (Pages - 1) * gap - size) / 2;
            for (int i = 1; i <= Pages; i++, x += gap)
                Surface.FillRect(new Rectangle(x, Top + (Height - size) / 2, size, size), i == CurPage ? Color.WhiteSmoke : Color.DimGray);
        }
    }
}

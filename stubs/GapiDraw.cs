// Stand-in for the GapiDraw graphics library (GapiDrawNet): the phone's renderer can't be had
// here, so each surface is a 32-bit System.Drawing Bitmap and every blit is drawn with GDI+.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace GapiDrawNet
{
    public struct GDRect
    {
        public int Left, Top, Right, Bottom;

        public GDRect(int left, int top, int right, int bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        internal Rectangle ToRectangle()
        {
            return Rectangle.FromLTRB(Left, Top, Right, Bottom);
        }
    }

    public class GapiSurface : IDisposable
    {
        internal Bitmap Bmp;
        Graphics dcGraphics;

        public Color ColorKey { get; set; }

        public GapiSurface(int w, int h)
        {
            Bmp = new Bitmap(Math.Max(1, w), Math.Max(1, h), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            FillRect(Color.Black);
        }

        public GapiSurface(string file)
            : this(Image.FromStream(new MemoryStream(File.ReadAllBytes(file.Replace('\\', '/')))))
        {
        }

        public GapiSurface(byte[] image)
            : this(Image.FromStream(new MemoryStream(image)))
        {
        }

        public GapiSurface(GapiSurface copy)
            : this(copy.Bmp)
        {
        }

        GapiSurface(Image img)
        {
            Bmp = new Bitmap(img.Width, img.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(Bmp))
                g.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height));
        }

        public int Width { get { return Bmp.Width; } }
        public int Height { get { return Bmp.Height; } }

        Graphics Open(bool copy)
        {
            Graphics g = Graphics.FromImage(Bmp);
            g.CompositingMode = copy ? CompositingMode.SourceCopy : CompositingMode.SourceOver;
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            return g;
        }

        public void FillRect(Color c)
        {
            FillRect(new Rectangle(0, 0, Width, Height), c);
        }

        public void FillRect(Rectangle r, Color c)
        {
            using (Graphics g = Open(true))
            using (SolidBrush b = new SolidBrush(c))
                g.FillRectangle(b, r);
        }

        /// <summary>
        /// Draws and disposes attr; copy replaces the pixels unless attr keys or blends them.
        /// </summary>
        void Draw(Rectangle dest, Image src, Rectangle srcRect, ImageAttributes attr, bool copy)
        {
            if (src == null || dest.Width <= 0 || dest.Height <= 0 || srcRect.Width <= 0 || srcRect.Height <= 0)
                return;
            using (Graphics g = Open(copy && attr == null))
            {
                // libgdiplus leaves the height unscaled when a blit keeps the width, so such a
                // stretch is drawn as 1:1 rows.
                if (dest.Width == srcRect.Width && dest.Height != srcRect.Height)
                    for (int y = 0; y < dest.Height; y++)
                        g.DrawImage(src, new Rectangle(dest.X, dest.Y + y, dest.Width, 1), srcRect.X, srcRect.Y + y * srcRect.Height / dest.Height, srcRect.Width, 1, GraphicsUnit.Pixel, attr);
                else
                    g.DrawImage(src, dest, srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, GraphicsUnit.Pixel, attr);
            }
            if (attr != null)
                attr.Dispose();
        }

        static ImageAttributes Key(Color key)
        {
            ImageAttributes attr = new ImageAttributes();
            attr.SetColorKey(key, key);
            return attr;
        }

        public void Blt(GDRect dest, GapiSurface src)
        {
            Draw(dest.ToRectangle(), src.Bmp, new Rectangle(0, 0, src.Width, src.Height), null, true);
        }

        public void Blt(GDRect dest, GapiSurface src, GDRect srcRect)
        {
            Draw(dest.ToRectangle(), src.Bmp, srcRect.ToRectangle(), null, true);
        }

        /// <summary>
        /// fx is ignored, and of options only KeySource has an effect here, unlike GapiDraw, which
        /// applies the effects that options selects using the values in fx.
        /// </summary>
        public void Blt(GDRect dest, GapiSurface src, GDRect srcRect, BltOptions options, ref BltFX fx)
        {
            Draw(dest.ToRectangle(), src.Bmp, srcRect.ToRectangle(), (options & BltOptions.KeySource) != 0 ? Key(src.ColorKey) : null, true);
        }

        public void BltFast(int x, int y, GapiSurface src)
        {
            BltFast(x, y, src, new GDRect(0, 0, src.Width, src.Height));
        }

        public void BltFast(int x, int y, GapiSurface src, GDRect srcRect)
        {
            Rectangle s = srcRect.ToRectangle();
            Draw(new Rectangle(x, y, s.Width, s.Height), src.Bmp, s, null, true);
        }

        /// <summary>
        /// options is ignored and the source's ColorKey is always keyed out, unlike GapiDraw, where
        /// keying follows the key-source flag in options.
        /// </summary>
        public void BltFast(int x, int y, GapiSurface src, BltFastOptions options)
        {
            Draw(new Rectangle(x, y, src.Width, src.Height), src.Bmp, new Rectangle(0, 0, src.Width, src.Height), Key(src.ColorKey), true);
        }

        /// <summary>
        /// Of options only Opacity is read, so any keying flag gives no keying here, unlike
        /// GapiDraw, which keys out the source's color key when asked to.
        /// </summary>
        public void BltFast(int x, int y, GapiSurface src, GDRect srcRect, BltFastOptions options, ref BltFastFX fx)
        {
            Rectangle s = srcRect.ToRectangle();
            ImageAttributes attr = null;
            if ((options & BltFastOptions.Opacity) != 0 && fx.Opacity < 255)
            {
                attr = new ImageAttributes();
                attr.SetColorMatrix(new ColorMatrix { Matrix33 = fx.Opacity / 255f });
            }
            Draw(new Rectangle(x, y, s.Width, s.Height), src.Bmp, s, attr, true);
        }

        public void AlphaBlt(ref GDRect dest, GapiRgbaSurface src)
        {
            if (src != null)
                Draw(dest.ToRectangle(), src.Bmp, new Rectangle(0, 0, src.Width, src.Height), null, false);
        }

        public IntPtr GetDC()
        {
            if (dcGraphics == null)
                dcGraphics = Graphics.FromImage(Bmp);
            return dcGraphics.GetHdc();
        }

        public void ReleaseDC(IntPtr hdc)
        {
            if (dcGraphics == null)
                return;
            dcGraphics.ReleaseHdc(hdc);
            dcGraphics.Dispose();
            dcGraphics = null;
        }

        public void Dispose()
        {
            if (dcGraphics != null)
                dcGraphics.Dispose();
            dcGraphics = null;
            Bmp.Dispose();
        }
    }

    public class GapiRgbaSurface : IDisposable
    {
        internal Bitmap Bmp;

        public GapiRgbaSurface(string file, RgbaSurfaceOptions options)
        {
            using (Image img = Image.FromStream(new MemoryStream(File.ReadAllBytes(file.Replace('\\', '/')))))
                Bmp = new Bitmap(img);
        }

        public GapiRgbaSurface(byte[] png)
        {
            using (Image img = Image.FromStream(new MemoryStream(png)))
                Bmp = new Bitmap(img);
        }

        public int Width { get { return Bmp.Width; } }
        public int Height { get { return Bmp.Height; } }

        public void Dispose()
        {
            Bmp.Dispose();
        }
    }

    public class GapiDisplay : IDisposable
    {
        GapiSurface backBuffer;

        public void CreateOffscreenDisplay(int width, int height)
        {
            backBuffer = new GapiSurface(width, height);
        }

        public void CloseDisplay()
        {
            if (backBuffer != null)
                backBuffer.Dispose();
            backBuffer = null;
        }

        public GapiSurface BackBuffer { get { return backBuffer; } }

        public int Width { get { return backBuffer == null ? 0 : backBuffer.Width; } }

        public void Dispose()
        {
            CloseDisplay();
        }
    }

    public static class GapiDraw
    {
        public static void Dispose()
        {
        }
    }
}

/*
 * Checks what the app uses from the phone's drawing library and OS calls. A button is drawn on a
 * GapiSurface and copied with BitBlt into a bitmap, and a process walk looks a process up by its
 * exe name. Skin loads button images from the skins folder beside the test binaries. Drawn returns
 * the colour at the button's centre after checking that a corner outside the button stayed black.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using ACtrls;
using GapiDrawNet;
using Xunit;

namespace GProfile.Tests
{
    /// <summary>
    /// What the app takes from the phone: its drawing library and its OS calls.
    /// </summary>
    public class HostTests
    {
        [DllImport("libcoredll.so")]
        static extern bool BitBlt(IntPtr hdc, int x, int y, int w, int h, IntPtr hdcSrc, int xSrc, int ySrc, uint rop);

        static GapiRgbaSurface Skin(string name)
        {
            return new GapiRgbaSurface(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "skins", "default", "add", name + ".png"), RgbaSurfaceOptions.Surface32Bit);
        }

        /// <summary>
        /// Draws the button on a back buffer and copies that to a bitmap as the form's paint does.
        /// </summary>
        static Color Drawn(AButton button)
        {
            using (GapiSurface back = new GapiSurface(240, 320))
            using (Bitmap screen = new Bitmap(240, 320))
            using (Graphics g = Graphics.FromImage(screen))
            {
                button.Draw(back, 0);
                IntPtr src = back.GetDC(), dst = g.GetHdc();
                // Copies the whole 240 by 320 back buffer. Both device contexts are released right
                // after, the bitmap's first.
                BitBlt(dst, 0, 0, 240, 320, src, 0, 0, 0x00CC0020);
                g.ReleaseHdc(dst);
                back.ReleaseDC(src);
                // Pixel (5,5) lies outside the button at (100,200), so it stays black only if the
                // draw touched nothing else.
                Assert.Equal(Color.Black.ToArgb(), screen.GetPixel(5, 5).ToArgb());
                return screen.GetPixel(button.Left + button.Width / 2, button.Top + button.Height / 2);
            }
        }

        [Fact]
        public void ButtonShowsItsNormalPressedAndDisabledImages()
        {
            AButton button = new AButton { Image = Skin("edit"), Image_p = Skin("edit_p"), Image_d = Skin("edit_d"), Rectangle = new Rectangle(100, 200, 36, 36) };
            Assert.Equal(Color.FromArgb(0x60, 0x70, 0x80), Drawn(button));
            button.Pressed = true;
            Assert.Equal(Color.FromArgb(0x30, 0x38, 0x40), Drawn(button));
            // Pressed is still set here, so this checks that the disabled image takes over from
            // the pressed one.
            button.Disabled = true;
            Assert.Equal(Color.FromArgb(0x40, 0x40, 0x40), Drawn(button));
        }

        [Fact]
        public void ProcessWalkFindsTheServiceByItsExeName()
        {
            Device.Start();
            // Runs after Device.Start. The walk must find GProfileSvc.exe and must not report a
            // name with no process.
            Assert.True(AProcess.IsRunning("GProfileSvc.exe"));
            Assert.False(AProcess.IsRunning("nothing.exe"));
        }
    }
}

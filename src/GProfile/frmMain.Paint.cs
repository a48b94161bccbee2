/*
 * Paints the main form by building each frame in an offscreen GapiDisplay back buffer and copying
 * the whole buffer to the screen with BitBlt. Surface blits for the wallpaper and controls come
 * first, then GDI text drawn through the buffer's device context, then the big clock and the menu.
 * DoFadeOut snapshots the outgoing and incoming sub-pages into FadeOutImage and FadeInImage and
 * switches the current page; each later OnPaint slides the two snapshots until FadeOut is cleared.
 * Two worker threads change the shared scroll offset AForm.MouseMoveTop and repaint through
 * Invoke(OnRefresh). ContinueScrollingThread coasts after a fling and then starts
 * RestoreMovableThread, which pulls the offset back into range.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Diagnostics;

using ACtrls;
using ABmp;

using GapiDrawNet;

namespace GProfile
{
	public partial class frmMain : System.Windows.Forms.Form
	{
        #region For Fade In\Out
        /// <summary>
        /// There are two paths. While FadeOut is set and the clip touches ToPaint, one transition
        /// frame is drawn and ToPaint is invalidated again to ask for the next frame. Otherwise the
        /// current sub-page is rendered normally.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // With no pages or no sub-pages, the whole primary screen is filled black directly on
            // the form's Graphics, without using the back buffer.
            if (frmM.Pages.Count < 1 || frmM.CurrentPage == null || frmM.CurrentPage.SubPages.Count < 1)
            {
                e.Graphics.FillRectangle(new SolidBrush(Color.Black), Screen.PrimaryScreen.Bounds);
                return;
            }
            // An empty clip or a closing form draws nothing.
            if (e.ClipRectangle.Width == 0 || e.ClipRectangle.Height == 0 || IsClosing) return;

            if (Display == null)
            {
                e.Graphics.FillRectangle(new SolidBrush(Color.Black), Screen.PrimaryScreen.Bounds);
                return;
            }

            // The offscreen display is rebuilt at the form's size when its width differs from the
            // working area's width, so later blits use a buffer that matches the screen.
            if (Screen.PrimaryScreen.WorkingArea.Width != Display.Width)
            {
                Display.CloseDisplay();
                Display.CreateOffscreenDisplay(Width, Height);
            }
            
            // The wallpaper is reloaded in the same way when its width no longer matches the
            // display.
            if (Wallpaper != null && Wallpaper.Width != Display.Width)
            {
                Wallpaper.Dispose();
                Wallpaper = ASkin.InitWallpaper(Variables.Wallpaper, false);
            }

            // A paint whose clip misses ToPaint falls through to normal rendering, and the check
            // at the end of the method queues ToPaint again so the slide keeps going.
            if (FadeOut && ToPaint.IntersectsWith(e.ClipRectangle))
            {
                // The step shrinks by one scaled unit per frame, never below 1, so the slide slows
                // down. Example: with a 240-pixel-wide working area DoFadeOut sets the speed to
                // 30; if Scale(1) is 1 the frames move 29, 28, 27 and so on. After nine frames the
                // total is 225, and the tenth frame reaches 245, which is clamped to -240 and ends
                // the transition.
                FadeOutSpeed -= AScale.Scale(1);
                if (FadeOutSpeed < 1)
                {
                    FadeOutSpeed = 1;
                }
                // The outgoing image moves left from x = 0 and the incoming image is drawn flush
                // against its right edge, so both scroll together.
                if (FadeDirection == AFadeDirection.RightToLeft)
                {
                    FadeOutLeft -= FadeOutSpeed;
                    // The clamp makes the last frame place the incoming image exactly at x = 0.
                    if (FadeOutLeft < -FadeOutImage.Width)
                    {
                        FadeOutLeft = -FadeOutImage.Width;
                    }
                    Display.BackBuffer.BltFast(FadeOutLeft, 0, FadeOutImage);
                    Display.BackBuffer.BltFast(FadeOutLeft + FadeOutImage.Width, 0, FadeInImage);

                    // Once the outgoing image is fully off screen, the transition ends and the
                    // offset is reset for the next DoFadeOut.
                    if (FadeOutLeft <= -FadeOutImage.Width)
                    {
                        FadeOut = false;
                        FadeOutLeft = 0;
                    }
                }
                else if (FadeDirection == AFadeDirection.LeftToRight)
                {
                    // This mirrors RightToLeft. The outgoing image moves right and the incoming
                    // image sits on its left at FadeOutLeft minus its width.
                    FadeOutLeft += FadeOutSpeed;
                    if (FadeOutLeft > FadeOutImage.Width)
                    {
                        FadeOutLeft = FadeOutImage.Width;
                    }
                    Display.BackBuffer.BltFast(FadeOutLeft, 0, FadeOutImage);
                    Display.BackBuffer.BltFast(FadeOutLeft - FadeInImage.Width, 0, FadeInImage);

                    if (FadeOutLeft >= FadeOutImage.Width)
                    {
                        FadeOut = false;
                        FadeOutLeft = 0;
                    }
                }
                else if (FadeDirection == AFadeDirection.BottomToTop)
                {
                    // This is the vertical form of RightToLeft, with FadeOutLeft reused as a y
                    // offset.
                    FadeOutLeft -= FadeOutSpeed;
                    if (FadeOutLeft < -FadeOutImage.Height)
                    {
                        FadeOutLeft = -FadeOutImage.Height;
                    }
                    Display.BackBuffer.BltFast(0,FadeOutLeft, FadeOutImage);
                    Display.BackBuffer.BltFast(0,FadeOutLeft + FadeOutImage.Height, FadeInImage);

                    if (FadeOutLeft <= -FadeOutImage.Height)
                    {
                        FadeOut = false;
                        FadeOutLeft = 0;
                    }
                }
                else if (FadeDirection == AFadeDirection.TopToBottom)
                {
                    // This is the vertical mirror of BottomToTop: the outgoing image moves down
                    // and the incoming image sits above it.
                    FadeOutLeft += FadeOutSpeed;
                    if (FadeOutLeft > FadeOutImage.Height)
                    {
                        FadeOutLeft = FadeOutImage.Height;
                    }
                    Display.BackBuffer.BltFast(0,FadeOutLeft, FadeOutImage);
                    Display.BackBuffer.BltFast(0,FadeOutLeft - FadeInImage.Height, FadeInImage);

                    if (FadeOutLeft >= FadeOutImage.Height)
                    {
                        FadeOut = false;
                        FadeOutLeft = 0;
                    }
                }
                else if (FadeDirection == AFadeDirection.Blend)
                {
                    // A blend has no snapshot of the outgoing page: the incoming one is shown in
                    // one frame.
                    Display.BackBuffer.BltFast(0, 0, FadeInImage);
                    FadeOut = false;
                }


                // The finished frame is copied from the back buffer's DC to the form's DC over the
                // full form size. Both DCs are released afterwards.
                IntPtr hdcF = Display.BackBuffer.GetDC();
                IntPtr hdcS = e.Graphics.GetHdc();

                const uint SRCCOPY = 0x00CC0020;

                BitBlt(hdcS, 0, 0, Width, Height, hdcF, 0, 0, SRCCOPY);
                Display.BackBuffer.ReleaseDC(hdcF);
                e.Graphics.ReleaseHdc(hdcS);
                // ToPaint is always invalidated to drive the next frame. When the slide has just
                // ended, the whole form is also invalidated so the normal path repaints
                // everything.
                Invalidate(ToPaint);
                if (!FadeOut)
                {
                    Invalidate();
                }

                return;
            }

            // Only the clip region of the wallpaper is restored into the back buffer. Without a
            // wallpaper, the whole buffer is cleared to black.
            if (Wallpaper != null)
            {
                Display.BackBuffer.BltFast(e.ClipRectangle.Left, e.ClipRectangle.Top, Wallpaper, new GDRect(e.ClipRectangle.Left, e.ClipRectangle.Top, e.ClipRectangle.Right, e.ClipRectangle.Bottom));
            }
            else
            {
                Display.BackBuffer.FillRect(Color.Black);
            }

            // Surface drawing runs first and the GDI text layer second, so text lands on top of
            // the blitted control images.
            DoOnPaint(e.ClipRectangle, frmM.CurrentSubpage);
            IntPtr hdc = Display.BackBuffer.GetDC();

            using (Graphics bGraphics = Graphics.FromHdc(hdc))
            {
                DoGraphicsOnPaint(bGraphics, frmM.CurrentSubpage, e.ClipRectangle);
            }


            // The DC is released around the surface-based DrawBig call and taken again for
            // DrawBigText. Because of the break, only the first big clock in Movable is drawn.
            foreach (AControl ctrl in frmM.CurrentSubpage.Movable)
            {
                if (ctrl is AClock && ((AClock)ctrl).IsBig)
                {
                    Display.BackBuffer.ReleaseDC(hdc);
                    ((AClock)ctrl).DrawBig(Display.BackBuffer);
                    hdc = Display.BackBuffer.GetDC();

                    using (Graphics bGraphics = Graphics.FromHdc(hdc))
                    {
                        ((AClock)ctrl).DrawBigText(bGraphics);
                    }
                    break;
                }

            }

            // The menu is drawn only when it is visible and the clip spans the full working-area
            // width. The DC is again released around its surface drawing.
            if (mnuMenu != null && mnuMenu.Visible && e.ClipRectangle.Width == Screen.PrimaryScreen.WorkingArea.Width)
            {
                Display.BackBuffer.ReleaseDC(hdc);
                mnuMenu.Draw(Display.BackBuffer,0);
				hdc = Display.BackBuffer.GetDC();

                using (Graphics bGraphics = Graphics.FromHdc(hdc))
                {
                    mnuMenu.DrawText(bGraphics,0);
                }
            }




            // The whole back buffer goes to the screen regardless of how small the clip is.
            IntPtr hdcFront = e.Graphics.GetHdc();
            const uint SRCCOPYFRONT = 0x00CC0020;

            BitBlt(hdcFront, 0, 0, Width, Height, hdc, 0, 0, SRCCOPYFRONT);
            Display.BackBuffer.ReleaseDC(hdc);
            e.Graphics.ReleaseHdc(hdcFront);
            // A normal paint during a transition that did not touch ToPaint queues the transition
            // area again, so the slide is not stalled.
            if (FadeOut && !ToPaint.IntersectsWith(e.ClipRectangle))
            {
                Invalidate(ToPaint);
            }
        }

        /// <summary>
        /// Draws the GDI text layer. Movable text is offset by MouseMoveTop and can spill outside
        /// MovableRect. For that reason, the strips above and below MovableRect are first copied
        /// from the target DC into temporary bitmaps and pasted back afterwards. The scrollbar is
        /// drawn before the paste-back and the sticky text after it.
        /// </summary>
        void DoGraphicsOnPaint(Graphics bGraphics, ASubPage thisS, Rectangle DrawRect)
        {
            // toPaint is the part of the request inside the movable area. Movable text is drawn
            // only when it is not empty.
            Rectangle toPaint = DrawRect;
            toPaint.Intersect(thisS.MovableRect);

            Bitmap bTop = null;
            Bitmap bBottom = null;

            Rectangle MovRectTop = new Rectangle();
            Rectangle MovRectBottom = new Rectangle();

            // The top strip runs from y = 0 down to MovableRect.Top across the working-area width.
            // It is saved only if the request touches it.
            if (thisS.MovableRect.Top > 0)
            {
                MovRectTop = new Rectangle(0, 0, Screen.PrimaryScreen.WorkingArea.Width, thisS.MovableRect.Top);

                if (DrawRect.IntersectsWith(MovRectTop))
                {
                    bTop = ABitmap.Bmp(MovRectTop.Width, MovRectTop.Height);

                    using (Graphics bG = Graphics.FromImage(bTop))
                    {
                        IntPtr hdc = bGraphics.GetHdc();
                        IntPtr bdc = bG.GetHdc();

                        const uint SRCCOPY = 0x00CC0020;

                        BitBlt(bdc, 0, 0, bTop.Width, bTop.Height, hdc, MovRectTop.Left, MovRectTop.Top, SRCCOPY);
                        bG.ReleaseHdc(bdc);
                        bGraphics.ReleaseHdc(hdc);
                    }
                }
            }

            // The bottom strip exists only when the movable area ends above the working-area
            // bottom. Example: a height of 294, Top 40 and Height 200 give a strip at y = 240 that
            // is 54 high.
            if (thisS.MovableRect.Height > 0 && (thisS.MovableRect.Top + thisS.MovableRect.Height) < Screen.PrimaryScreen.WorkingArea.Height)
            {
                MovRectBottom = new Rectangle(0, thisS.MovableRect.Top + thisS.MovableRect.Height, Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height - thisS.MovableRect.Top - thisS.MovableRect.Height);

                if (DrawRect.IntersectsWith(MovRectBottom))
                {
                    bBottom = ABitmap.Bmp(MovRectBottom.Width, MovRectBottom.Height);

                    using (Graphics bG = Graphics.FromImage(bBottom))
                    {
                        IntPtr hdc = bGraphics.GetHdc();
                        IntPtr bdc = bG.GetHdc();

                        const uint SRCCOPY = 0x00CC0020;

                        BitBlt(bdc, 0, 0, bBottom.Width, bBottom.Height, hdc, MovRectBottom.Left, MovRectBottom.Top, SRCCOPY);
                        bG.ReleaseHdc(bdc);
                        bGraphics.ReleaseHdc(hdc);
                    }
                }
            }

            if (toPaint.Width > 0 && toPaint.Height > 0)
            {
                if (thisS.Name != "sDropDown")
                {
                    foreach (AControl ctrl in thisS.Movable)
                    {
                        if (ctrl.Visible)
                        {
                            ctrl.DrawText(bGraphics, AForm.MouseMoveTop);
                        }
                    }
                }
                else
                {
                    // For dropdowns, only draw items that are in the viewport
                    int iMin = AForm.MouseMoveTop * -1 / AScale.Scale(30) - 10;
                    int iMax = AForm.MouseMoveTop * -1 / AScale.Scale(30) + 10;

                    // The window assumes 30 scaled pixels per item. Example: MouseMoveTop -600
                    // with Scale(30) = 30 centres on item 20 and draws items 10 to 30. The range
                    // is then clamped to 0 and to the last item index.
                    if (iMin < 0)
                    {
                        iMin = 0;
                    }
                    if (iMax >= droppedDown.Items.Count)
                    {
                        iMax = droppedDown.Items.Count - 1;
                    }

                    for (int ii = iMin; ii <= iMax; ii++)
                    {
                        ((AControl)thisS.Movable[ii]).DrawText(bGraphics, AForm.MouseMoveTop);
                    }
                }
            }
            // A scrollbar is drawn only when the content height exceeds the visible height.
            // Content height is GetNextMovableY(true) minus MovableRect.Top. The track is a
            // 4-scaled-pixel strip at the right edge of the movable area, moved 2 further left for
            // the two named sub-pages.
            if (thisS.GetNextMovableY(true) - thisS.MovableRect.Top > thisS.MovableRect.Height)
            {
                Rectangle backRect = new Rectangle(thisS.MovableRect.Width + thisS.MovableRect.Left - AScale.Scale(4), thisS.MovableRect.Top, AScale.Scale(4), thisS.MovableRect.Height);
                if (thisS.Name == "sDropDown" || thisS.Name == "sCondCell")
                {
                    backRect.X -= AScale.Scale(2);
                }

                Rectangle barRect = backRect;
                
                int barm = thisS.GetNextMovableY(true) - thisS.MovableRect.Top;
                // Thumb length is the visible share of the content times the track length, and
                // thumb position is the scrolled share. Example: visible 200, content 800 and
                // track 200 give a thumb of 50. With MouseMoveTop -300 the thumb top is
                // (int)(300/800*200+0.5) = 75 below the track top.
                barRect.Height = (int)((double)thisS.MovableRect.Height / barm * backRect.Height + .5);
                barRect.Y = (int)((double)(AForm.MouseMoveTop *-1)/barm * backRect.Height + .5) + backRect.Top;

                using (SolidBrush b = new SolidBrush(Color.LightGray)) bGraphics.FillRectangle(b, backRect);
                using (SolidBrush b = new SolidBrush(Color.Gray)) bGraphics.FillRectangle(b, barRect);

            }

            // The saved strips are pasted back after the movable text and scrollbar, covering any
            // spill. Sticky text follows so it stays on top.
            if (bTop != null)
            {
                bGraphics.DrawImage(bTop, MovRectTop.Left, MovRectTop.Top);
                bTop.Dispose();
                bTop = null;
            }

            if (bBottom != null)
            {
                bGraphics.DrawImage(bBottom, MovRectBottom.Left, MovRectBottom.Top);

                bBottom.Dispose();
                bBottom = null;
            }

            foreach (AControl ctrl in thisS.Sticky)
            {
                if (ctrl.Visible)
                {
                    ctrl.DrawText(bGraphics, 0);
                }
            }
        }

        /// <summary>
        /// This is the GDI-only variant. It draws movable controls and the scrollbar, then covers
        /// the strips above and below the movable area with iWallpaper, then draws sticky controls.
        /// All of this goes through one hdc taken at the start and released at the end.
        /// </summary>
        void DoOnPaint(Graphics myGfx, Rectangle DrawRect, ASubPage thisS)
        {
            IntPtr hdc = myGfx.GetHdc();

            Rectangle toPaint = DrawRect;
            toPaint.Intersect(thisS.MovableRect);

            if (toPaint.Width > 0 && toPaint.Height > 0)
            {
                foreach (AControl ctrl in thisS.Movable)
                {
                    if (ctrl.Visible)
                    {
                        ctrl.Draw(myGfx, hdc, AForm.MouseMoveTop);                        
                    }
                }
            }
            if (thisS.GetNextMovableY(true) - thisS.MovableRect.Top > thisS.MovableRect.Height)
            {
                Rectangle backRect = new Rectangle(thisS.MovableRect.Width + thisS.MovableRect.Left - AScale.Scale(4), thisS.MovableRect.Top, AScale.Scale(4), thisS.MovableRect.Height);
                Rectangle barRect = backRect;

                int barm = thisS.GetNextMovableY(true) - thisS.MovableRect.Top;
                barRect.Height = (int)((double)thisS.MovableRect.Height / barm * backRect.Height + .5);
                barRect.Y = (int)((double)(AForm.MouseMoveTop * -1) / barm * backRect.Height + .5) + backRect.Top;

                myGfx.FillRectangle(new SolidBrush(Color.LightGray), backRect);
                myGfx.FillRectangle(new SolidBrush(Color.Gray), barRect);
            }

            if (thisS.MovableRect.Top > 0)
            {
                Rectangle MovRect = new Rectangle(0, 0, Screen.PrimaryScreen.WorkingArea.Width, thisS.MovableRect.Top);

                MovRect.Intersect(DrawRect);
                // Using the same rectangle as source and destination copies the matching wallpaper
                // area pixel for pixel.
                if (MovRect.Height > 0 && MovRect.Width > 0 && iWallpaper != null)
                {
                    myGfx.DrawImage(iWallpaper, MovRect, MovRect, GraphicsUnit.Pixel);
                }
            }

            if (thisS.MovableRect.Height > 0 && (thisS.MovableRect.Top + thisS.MovableRect.Height) < Screen.PrimaryScreen.WorkingArea.Height)
            {
                Rectangle MovRect = new Rectangle(0, thisS.MovableRect.Top+thisS.MovableRect.Height, Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height - thisS.MovableRect.Top - thisS.MovableRect.Height);
                MovRect.Intersect(DrawRect);

                if (MovRect.Height > 0 && MovRect.Width > 0 && iWallpaper != null)
                {
                    myGfx.DrawImage(iWallpaper, MovRect, MovRect, GraphicsUnit.Pixel);
                }
            }
            
            foreach (AControl ctrl in thisS.Sticky)
            {
                if (ctrl.Visible)
                {
                    ctrl.Draw(myGfx, hdc, 0);
                }
            }

            myGfx.ReleaseHdc(hdc);
        }

        /// <summary>
        /// This is the surface variant. For sDropDown it draws sticky controls first
        /// (ADropDown.AFillRect always, others only when DrawRect is full width), then only the
        /// visible window of items, with no strip restore and no later sticky pass. Other sub-pages
        /// get movable controls, then strips restored from Wallpaper, then sticky controls on top.
        /// </summary>
        void DoOnPaint(Rectangle DrawRect, ASubPage thisS, GapiSurface Surface)
        {
            if (thisS.Name == "sDropDown")
            {
                foreach (AControl ctrl in thisS.Sticky)
                {
                    if (ctrl is ADropDown.AFillRect || DrawRect.Width == AScale.Scale(AScale.FullWidth()))
                        if (ctrl.Visible)
                        {
                            ctrl.Draw(Surface, 0);
                        }
                }
            }



            Rectangle toPaint = DrawRect;
            toPaint.Intersect(thisS.MovableRect);

            if (toPaint.Width > 0 && toPaint.Height > 0)
            {
                if (thisS.Name != "sDropDown")
                {
                    foreach (AControl ctrl in thisS.Movable)
                    {
                        if (ctrl.Visible)
                        {
                            ctrl.Draw(Surface, AForm.MouseMoveTop);
                        }
                    }
                }
                else
                {
                    // For dropdowns, only draw items that are in the viewport
                    int iMin = AForm.MouseMoveTop * -1 / AScale.Scale(30) - 10;
                    int iMax = AForm.MouseMoveTop * -1 / AScale.Scale(30) + 10;

                    if (iMin < 0)
                    {
                        iMin = 0;
                    }
                    if (iMax >= droppedDown.Items.Count)
                    {
                        iMax = droppedDown.Items.Count - 1;
                    }

                    for (int ii = iMin; ii <= iMax; ii++)
                    {
                        ((AControl)thisS.Movable[ii]).Draw(Surface, AForm.MouseMoveTop);
                    }
                }
            }
            // Restoring the strips from Wallpaper erases movable drawing that overflowed
            // MovableRect before the sticky controls are drawn.
            if (thisS.Name != "sDropDown")
            {
                if (thisS.MovableRect.Top > 0)
                {
                    Rectangle MovRect = new Rectangle(0, 0, Screen.PrimaryScreen.WorkingArea.Width, thisS.MovableRect.Top);

                    MovRect.Intersect(DrawRect);
                    if (MovRect.Height > 0 && MovRect.Width > 0 && Wallpaper != null)
                    {
                        Surface.BltFast(MovRect.Left, MovRect.Top, Wallpaper, new GDRect(MovRect.Left, MovRect.Top, MovRect.Right, MovRect.Bottom));
                    }
                }

                if (thisS.MovableRect.Height > 0 && (thisS.MovableRect.Top + thisS.MovableRect.Height) < Screen.PrimaryScreen.WorkingArea.Height)
                {
                    Rectangle MovRect = new Rectangle(0, thisS.MovableRect.Top + thisS.MovableRect.Height, Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height - thisS.MovableRect.Top - thisS.MovableRect.Height);
                    MovRect.Intersect(DrawRect);

                    if (MovRect.Height > 0 && MovRect.Width > 0 && Wallpaper != null)
                    {
                        Surface.BltFast(MovRect.Left, MovRect.Top, Wallpaper, new GDRect(MovRect.Left, MovRect.Top, MovRect.Right, MovRect.Bottom));
                    }
                }

                foreach (AControl ctrl in thisS.Sticky)
                {
                    if (ctrl.Visible)
                    {
                        ctrl.Draw(Surface, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Renders into the display's back buffer; OnPaint uses this.
        /// </summary>
        void DoOnPaint(Rectangle DrawRect, ASubPage thisS)
        {
            DoOnPaint(DrawRect, thisS, Display.BackBuffer);
        }

        /// <summary>
        /// Left empty so no background erase happens between frames; every pixel comes from
        /// OnPaint's full-buffer blit.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs paintg)
        {
        }

        #region Palm Back Buffer

        /// <summary>
        /// Creates the working-area-sized 16-bit RGB565 bitmap and its Graphics only once, and
        /// clears it to black on every call.
        /// </summary>
        void PrepareBackBuffer()
        {
            if (myBackBuffer == null)
            {
                myBackBuffer = ABitmap.Bmp(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height, System.Drawing.Imaging.PixelFormat.Format16bppRgb565);
            }
            if (myBackBufferGraphics == null)
            {
                myBackBufferGraphics = Graphics.FromImage(myBackBuffer);
            }

            myBackBufferGraphics.Clear(Color.Black);
        }

        void DisposeBackBuffer()
        {
        }
        #endregion

        /// <summary>
        /// Runs a transition over the full working area.
        /// </summary>
        void DoFadeOut(AFadeDirection aDir)
        {
            DoFadeOut(aDir, new Rectangle(0, 0, Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height));
        }

        /// <summary>
        /// Prepares a page transition. It stops scrolling, discards the old snapshots, renders the
        /// current sub-page into FadeOutImage, switches to PageAfterFade and SubPageAfterFade, and
        /// fills FadeInImage. The outgoing snapshot must be taken before the switch, because both
        /// renders read frmM.CurrentSubpage.
        /// </summary>
        void DoFadeOut(AFadeDirection aDir, Rectangle PaintRect)
        {
            // Zeroing the speed ends the coasting loop, and both scroll threads are aborted so
            // nothing changes MouseMoveTop during the transition.
            speedContScr = 0;

            if (ThContinueScroll != null)
            {
                ThContinueScroll.Abort();
                ThContinueScroll = null;
            }

            if (RestoreMovable != null)
            {
                RestoreMovable.Abort();
                RestoreMovable = null;
            }

            FadeDirection = aDir;
            if (FadeInImage != null)
            {
                FadeInImage.Dispose();
                FadeInImage = null;
            }
            if (FadeOutImage != null)
            {
                FadeOutImage.Dispose();
                FadeOutImage = null;
            }
            if (bFadeInImage != null)
            {
                bFadeInImage.Dispose();
                bFadeInImage = null;
            }
            if (bFadeOutImage != null)
            {
                bFadeOutImage.Dispose();
                bFadeOutImage = null;
            }

            if (aDir == AFadeDirection.LeftToRight || aDir == AFadeDirection.RightToLeft)
            {    
                // The first step is an eighth of the axis length. Example: a width of 320 gives
                // (int)(40 + 0.5) = 40 pixels.
                FadeOutSpeed = (int)(.125 * Screen.PrimaryScreen.WorkingArea.Width + .5);
            }
            else if (aDir == AFadeDirection.TopToBottom || aDir == AFadeDirection.BottomToTop)
            {
                FadeOutSpeed = (int)(.125 * Screen.PrimaryScreen.WorkingArea.Height + .5);
            }
            FadeOut = true;

            // A blend always covers the whole working area and builds no outgoing snapshot.
            if (aDir == AFadeDirection.Blend)
            {
                PaintRect = new Rectangle(0, 0, Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);
            }
            ToPaint = PaintRect;

            FadeInImage = new GapiSurface(PaintRect.Width, PaintRect.Height);
            if (aDir != AFadeDirection.Blend)
            {
                FadeOutImage = new GapiSurface(PaintRect.Width, PaintRect.Height);
                ASubPage currentS = frmM.CurrentSubpage;
                if (Wallpaper != null)
                {
                    FadeOutImage.BltFast(0, 0, Wallpaper);
                }
                DoOnPaint(PaintRect, currentS, FadeOutImage);
                IntPtr hdc = FadeOutImage.GetDC();
                using (Graphics bGraphics = Graphics.FromHdc(hdc))
                {
                    DoGraphicsOnPaint(bGraphics, currentS, PaintRect);
                }
                FadeOutImage.ReleaseDC(hdc);
            }

            frmM.CurPage = PageAfterFade;
            ((APage)frmM.Pages[PageAfterFade]).CurSPage = SubPageAfterFade;
            AnythingSelected();

            // The page indicator is 1-based, so it shows SubPageAfterFade + 1.
            if (pgsPages != null)
            {
                pgsPages.Pages = frmM.CurrentPage.SubPages.Count;
                pgsPages.CurPage = SubPageAfterFade + 1;
            }

            ASubPage thisS = frmM.CurrentSubpage;

            // The incoming page is always shown scrolled to its top.
            AForm.MouseMoveTop = 0;

            // The incoming page is rendered into FadeInImage only when it has no cached bitmap of
            // the transition size; otherwise the cached bitmap is copied in.
            if (thisS.CachedBmp == null || !(thisS.CachedBmp.Size == PaintRect.Size))
            {
                if (Wallpaper != null)
                {
                    FadeInImage.BltFast(0, 0, Wallpaper);
                }
                DoOnPaint(PaintRect, thisS, FadeInImage);

                IntPtr hdc = FadeInImage.GetDC();
                using (Graphics bGraphics = Graphics.FromHdc(hdc))
                {
                    DoGraphicsOnPaint(bGraphics, thisS, PaintRect);
                }
                FadeInImage.ReleaseDC(hdc);
            }
            else
            {
                IntPtr hdc = FadeInImage.GetDC();
                using (Graphics bGraphics = Graphics.FromHdc(hdc))
                {
                    bGraphics.DrawImage(thisS.CachedBmp, 0, 0);
                }
                FadeInImage.ReleaseDC(hdc);
            }

            // Invalidating PaintRect makes OnPaint draw the first transition frame.
            this.Invalidate(PaintRect);
        }

        /// <summary>
        /// Keeps a flung list moving on a worker thread. Each tick adds the decaying speed to
        /// MouseMoveTop and repaints. It stops early before a step would pull the content's top
        /// below one third of the movable area, or its end above two thirds. Afterwards
        /// RestoreMovableThread is started to pull the offset back into range.
        /// </summary>
        private void ContinueScrollingThread()
        {
            bThContinueScroll = true;

            if (RestoreMovable != null)
            {
                ThreadScroll = false;
                RestoreMovable.Abort();
                RestoreMovable = null;
            }

            // The decay step starts at 5% of the initial speed and grows 0.8% per tick. Because it
            // has the same sign as the speed, subtracting it moves toward zero in both directions.
            // Example: speed 20 gives 19, then 17.992, and so on.
            double dThro = .05 * speedContScr;
            ASubPage ass = frmM.CurrentSubpage;
            while (speedContScr != 0)
            {
                int spd = (int)speedContScr;

                if (ass.GetTopMost() + spd + AForm.MouseMoveTop > ass.MovableRect.Top + ass.MovableRect.Height / 3) break;
                if (ass.GetNextMovableY(true) + spd + AForm.MouseMoveTop < ass.MovableRect.Top + 2*ass.MovableRect.Height / 3) break;

           

                if (speedContScr > 0)
                {
                    speedContScr -= dThro;
                    if (speedContScr <= 0)
                    {
                        speedContScr = 0;
                    }
                }
                else
                {
                    speedContScr -= dThro;
                    if (speedContScr >= 0)
                    {
                        speedContScr = 0;
                    }
                }
                dThro += .008 * dThro;
                // The speed is truncated when applied, so a remaining speed below 1 in size moves
                // nothing until it is clamped to zero.
                AForm.MouseMoveTop += (int)speedContScr;


                try
                {
                    // Invoke runs OnRefresh on the UI thread and waits for it to finish. Any
                    // exception from the call is ignored.
                    this.Invoke(OnRefresh);  
                }
                catch { }


                Thread.Sleep(Variables.RefreshRate);
            }
            bThContinueScroll = false;
            RestoreMovable = new Thread(RestoreMovableThread);
            RestoreMovable.Start();
        }

       

        /// <summary>
        /// Moves MouseMoveTop back into range in steps of 8 scaled pixels per tick, with
        /// ThreadScroll true while it runs. If the content fits, the offset is reset to 0 at once.
        /// A positive offset steps down to 0. A negative offset that leaves the content's end above
        /// the movable bottom steps up until the end meets that bottom.
        /// </summary>
        void RestoreMovableThread()
        {
            ThreadScroll = true;
            APage thisp = ((APage)frmM.Pages[frmM.CurPage]);
            ASubPage thiss = ((ASubPage)(thisp.SubPages[thisp.CurSPage]));
            
            if (thiss.GetNextMovableY() < thiss.MovableRect.Top + thiss.MovableRect.Height)
            {
                AForm.MouseMoveTop = 0;                
                try
                {
                    this.Invoke(OnRefresh);
                }
                catch { }
                ThreadScroll = false;
                return;
            }

            if (thiss.Movable.Count < 1)
            {
                ThreadScroll = false;
                return;
            }
            
            if (AForm.MouseMoveTop == 0)
            {
                ThreadScroll = false;
                return;
            }

            // Example: with an offset of 20 and Scale(8) = 8, the frames go 12, 4, 0, and the loop
            // ends at 0.
            if (AForm.MouseMoveTop > 0)
            {
                bool bDone = false;
                while (!bDone)
                {
                    int i = AForm.MouseMoveTop - AScale.Scale(8);
                    if (i < 0) i = 0;

                    AForm.MouseMoveTop = i;
                    if (AForm.MouseMoveTop <= 0)
                    {
                        bDone = true;
                    }
                    try
                    {
                        this.Invoke(OnRefresh);
                    }
                    catch { }
                    Thread.Sleep(Variables.RefreshRate);
                }
            }
            else
            {
                // Example: movable bottom 240, content end 500, offset -275. The target is 240 -
                // 500 = -260. The first step gives -267; the next step would give -259, which is
                // clamped to -260 and ends the loop.
                if (AForm.MouseMoveTop + thiss.GetNextMovableY() < thiss.MovableRect.Top + thiss.MovableRect.Height)
                {
                    bool bDone = false;
                    while (!bDone)
                    {
                        int i = AForm.MouseMoveTop + AScale.Scale(8);

                        if (i + thiss.GetNextMovableY() > thiss.MovableRect.Top + thiss.MovableRect.Height)
                        {
                            i = thiss.MovableRect.Top + thiss.MovableRect.Height - thiss.GetNextMovableY();
                        }

                        AForm.MouseMoveTop = i;
                        if (AForm.MouseMoveTop >= (thiss.MovableRect.Top + thiss.MovableRect.Height - thiss.GetNextMovableY()))
                        {
                            bDone = true;
                        }
                        try
                        {
                            this.Invoke(OnRefresh);
                        }
                        catch { }
                        Thread.Sleep(Variables.RefreshRate);
                    }
                }

            }
            try
            {
                this.Invoke(OnRefresh);
            }
            catch { }

            ThreadScroll = false;
        }
        #endregion

        /// <summary>
        /// While the form is not in the foreground, the interval is set to one second and the tick
        /// does nothing. On the pCondCell page the cell ID is read at most every 5 seconds, and the
        /// text box is repainted only when the ID has changed.
        /// </summary>
        private void tmrInvalidate_Tick(object sender, System.EventArgs e)
        {
            if (!Functions.IsForeground(this.Handle))
            {
                tmrInvalidate.Interval = 1000;
                return;
            }

            if (frmM.Pages.Count < 1) return;

            if (frmM.CurrentPage.Name == "pCondCell" && Environment.TickCount - LastCellUpdate > 5000)
            {
                string cId = "";
                ACellID.GetCellID(ref cId);
                if (cId != txtCurCell.Text)
                {
                    txtCurCell.Text = cId;
                    this.Invalidate(txtCurCell.Rectangle);
                }

                LastCellUpdate = Environment.TickCount;
            }
        }

        /// <summary>
        /// Runs once, because it disables itself first. It creates the offscreen display at the
        /// form size, loads the wallpaper and the main page, then starts the profile and invalidate
        /// timers. It launches the helper service executable if that is not running and the file
        /// exists.
        /// </summary>
        private void tmrStart_Tick(object sender, System.EventArgs e)
        {
            tmrStart.Enabled = false;

            Display = new GapiDisplay();
            Display.CreateOffscreenDisplay(Width, Height);

            Wallpaper = ASkin.InitWallpaper(Variables.Wallpaper, false, false);

            LoadMain();
            FadeOut = false;

            tmrLoadProfiles.Enabled = true;
            Invalidate();
            tmrInvalidate.Enabled = true;

            if (!AProcess.IsRunning("gprofilesvc.exe") && File.Exists("\\Application Data\\syvarel\\G-Profile\\GProfileSvc.exe"))
            {
                Process.Start("\\Application Data\\syvarel\\G-Profile\\GProfileSvc.exe", "");
            }
        }

        private void nmr_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            tmrUpDown.Enabled = false;
            ANmrMouseDown = null;
        }

        /// <summary>
        /// Remembers the pressed numeric control and starts tmrUpDown with a 600 ms first delay.
        /// MouseUp stops the timer and clears the reference.
        /// </summary>
        private void nmr_MouseDown(object sender, MouseEventArgs e, bool Movable)
        {
            ANmrMouseDown = (ANumeric)sender;
            tmrUpDown.Interval = 600;
            tmrUpDown.Enabled = true;
        }

   

    }
}

/*
 * Drives a custom-drawn, page-based touch UI: the fields hold every screen as an APage with its
 * ASubPages inside the AForm frmM, and the handlers route taps, drags and releases to the current
 * subpage's scrolling (Movable) and fixed (Sticky) controls. A press in MouseDown records
 * MouseDownCtrl and a scroll anchor. MouseMove then either drags a slider or profile item or, past
 * a threshold, scrolls by changing AForm.MouseMoveTop. MouseUp ends with a swipe to another
 * subpage, an inertia-scroll thread, or a click sent to the pressed control. Navigation sets
 * PageAfterFade and SubPageAfterFade before calling DoFadeOut, and commands from the network
 * server refresh the active-profile label on the UI thread.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using ACtrls;
using System.Drawing;
using GProfileSvc;
using System.Threading;
using Microsoft.Win32;
using GapiDrawNet;

namespace GProfile
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Each APage is a screen, and its ASubPages are the panes that swipes and the left button
        /// cycle through; names such as "pAddEdit" and "sConditions" are later looked up with
        /// PageID and SubpageID.
        /// </summary>
        APage pMain = new APage();
        ASubPage sMain = new ASubPage();
        APage pAddEdit = new APage();
        ASubPage sConditions = new ASubPage();
        ASubPage sName = new ASubPage();
        ASubPage sVolume = new ASubPage();
        ASubPage sConnectivity = new ASubPage();
        ASubPage sProgram = new ASubPage();
        ASubPage sClose = new ASubPage();
        ASubPage sReminders = new ASubPage();
        ASubPage sNotifications = new ASubPage();
        ASubPage sCallFilter = new ASubPage();
        ASubPage sScreen = new ASubPage();
        APage pAddProfile = new APage();
        ASubPage sAddProfile = new ASubPage();
        APage pAddNumber = new APage();
        ASubPage sAddNumber = new ASubPage();
        APage pAddCondition = new APage();
        ASubPage sAddCondition = new ASubPage();
        int condID = -1;
        APage pCondTime = new APage();
        ASubPage sCondTime = new ASubPage();
        APage pCondAppt = new APage();
        ASubPage sCondApptStatus = new ASubPage();
        ASubPage sCondApptSens = new ASubPage();
        ASubPage sCondApptCat = new ASubPage();
        ASubPage sCondApptTimes = new ASubPage();
        APage pCondCell = new APage();
        ASubPage sCondCell = new ASubPage();
        APage pCondProgram = new APage();
        ASubPage sCondProgram = new ASubPage();
        APage pLaunchWindow = new APage();
        ASubPage sLaunchWindow = new ASubPage();
        APage pCloseWindow = new APage();
        ASubPage sCloseWindow = new ASubPage();
        APage pCondProgramWindow = new APage();
        ASubPage sCondProgramWindow = new ASubPage();
        APage pBrowseWindow = new APage();
        ASubPage sBrowseWindow = new ASubPage();
        APage pActivate = new APage();
        ASubPage sActivate = new ASubPage();
        APage pOptions = new APage();
        ASubPage sSettings = new ASubPage();
        System.Collections.ArrayList Translators = new System.Collections.ArrayList();
        System.Collections.ArrayList Languages = new System.Collections.ArrayList();
        ASubPage sImport = new ASubPage();
        ASubPage sAbout = new ASubPage();

        /// <summary>
        /// Holds the page list and current page and subpage; all input routing reads the target
        /// subpage from here.
        /// </summary>
        AForm frmM = new AForm();

        int FadeOutSpeed = 1;

        /// <summary>
        /// The point where a press landed in content coordinates, meaning its Y has the scroll
        /// offset in effect at press time subtracted; MouseMove measures drag distance from it.
        /// </summary>
        private Point IsInMovablePoint = new Point(0, 0);
        /// <summary>
        /// Sample point and time for estimating fling speed; MouseDown resets them and MouseMove
        /// re-samples them after more than 200 ms.
        /// </summary>
        private Point ptContScr = new Point(0, 0);
        private int tickContScr = Environment.TickCount;
        /// <summary>
        /// Press and release points; MouseUp compares their X values to detect a horizontal swipe.
        /// </summary>
        private Point SlideStart = new Point(0, 0);
        private Point SlideEnd = new Point(0, 0);
        private Font stdFont = new Font("Tahoma", 10, FontStyle.Bold);
        private Font smlFont = new Font("Tahoma", 10, FontStyle.Regular);
        /// <summary>
        /// Last screen size seen by Resize; it starts at 0x0, so the first real resize always
        /// triggers a relayout.
        /// </summary>
        private Size WindowSize = new Size(0, 0);

        private Rectangle ToPaint = new Rectangle();

        public frmMain()
        {
            InitializeComponent();

            // The server raises OnCommandReceived off the UI thread; the handler marshals the call
            // itself.
            Server = new GProfileSvc.ANetworkServer(19848);
            Server.OnCommandReceived += new CommandReceived(Server_OnCommandReceived);
            OnRefresh += new EventHandler(frmMain_OnRefresh);
            OnAllRefresh += new EventHandler(frmMain_OnAllRefresh);
            // The remaining start-up work runs from the tmrStart tick, after the constructor
            // returns.
            tmrStart.Enabled = true;
        }

        /// <summary>
        /// Repaints the whole form, unlike OnRefresh, which repaints only the scrolling area.
        /// </summary>
        private void frmMain_OnAllRefresh(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void Server_OnCommandReceived(string text)
        {
            // The command arrives on a network thread, while the profile list and the label
            // belong to the UI thread. Errors during shutdown are swallowed.
            if (InvokeRequired)
            {
                try
                {
                    // Re-enters this method on the UI thread, where InvokeRequired is false and
                    // the real work below runs.
                    Invoke(new CommandReceived(Server_OnCommandReceived), text);
                }
                catch { }
                // Stops the network-thread call from going on to touch controls directly.
                return;
            }

            // Commands are ignored while FirstRun is set.
            if (FirstRun)
                return;

            // Only the "activate" command is acted on; any other text is dropped.
            if (text == "activate")
            {
                // The key is opened read-only; if it is absent nothing changes.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1", false);
                if (rk != null)
                {
                    // GetValue returns the given default when the value is missing, so the lookup
                    // below then matches no profile unless one has that ID.
                    int curID = (int)rk.GetValue("CurrentProfile", 999);
                    rk.Close();

                    bool found = false;
                    // The first profile item on the main list whose ID matches supplies the label
                    // text; if no item matches, the label is cleared.
                    foreach(AProfileItem pi in sMain.Movable)
                    {
                        if (pi.Profile.ID == curID)
                        {
                            found = true;
                            lblActiveProfile.Text = pi.Profile.Name;
                            break;
                        }
                    }
                    if (!found)
                        lblActiveProfile.Text = "";

                    // The repaint goes through Invoke. Errors during shutdown are swallowed.
                    try
                    {
                        Invoke(OnAllRefresh);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Display and GapiDraw are released together, and only when a display was created, before
        /// the designer components and the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Display != null)
            {
                Display.Dispose();
                GapiDraw.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Limits the repaint to the current subpage's scrolling rectangle.
        /// </summary>
        private void frmMain_OnRefresh(object sender, EventArgs e)
        {
            Invalidate(frmM.CurrentSubpage.MovableRect);
        }

        /// <summary>
        /// The hidden txtInput box takes the real keystrokes; its text and caret are copied into
        /// whichever custom control has the focus, and only that control's area is redrawn.
        /// </summary>
        private void txtInput_TextChanged(object sender, EventArgs e)
        {
            if (FocusedControl == null)
                return;

            if (FocusedControl is ATxtBox)
            {
                ((ATxtBox)FocusedControl).Text = txtInput.Text;
                ((ATxtBox)FocusedControl).CursorPos = txtInput.SelectionStart;

                // txtName and txtCurCell are redrawn at their plain Rectangle, while other
                // controls are shifted by MouseMoveTop because they sit in the scrolling area.
                if (FocusedControl == txtName)
                    this.Invalidate(txtName.Rectangle);
                else if (FocusedControl == txtCurCell)
                    this.Invalidate(txtCurCell.Rectangle);
                else
                    this.Invalidate(new Rectangle(FocusedControl.Left, FocusedControl.Top + AForm.MouseMoveTop, FocusedControl.Width, FocusedControl.Height));
            }
            else if (FocusedControl is ANumeric)
            {
                ((ANumeric)FocusedControl).Text = txtInput.Text;
                // Numeric controls take only the text; no caret position is copied.
                this.Invalidate(new Rectangle(FocusedControl.Left, FocusedControl.Top + AForm.MouseMoveTop, FocusedControl.Width, FocusedControl.Height));
            }
        }

        /// <summary>
        /// Before any page exists, CurrentSubpage cannot be read, so the handler returns early.
        /// </summary>
        private void txtInput_Validated(object sender, EventArgs e)
        {
            if (frmM.Pages.Count < 1)
                return;

            if (FocusedControl != null && FocusedControl is ATxtBox)
            {
                ATxtBox atb = (ATxtBox)FocusedControl;
                ((ATxtBox)FocusedControl).CursorPos = txtInput.SelectionStart;
                this.Invalidate(new Rectangle(atb.Left, atb.Top + AForm.MouseMoveTop, atb.Width, atb.Height));
            }

            // Also copies the caret into any focused text box on the current subpage, stopping at
            // the first one found.
            foreach (AControl atb in frmM.CurrentSubpage.Movable)
                if (atb is ATxtBox && ((ATxtBox)atb).Focused)
                {
                    ((ATxtBox)atb).CursorPos = txtInput.SelectionStart;
                    break;
                }
        }

        /// <summary>
        /// Pulls the focus back so that keystrokes keep reaching the hidden input box.
        /// </summary>
        private void txtInput_LostFocus(object sender, EventArgs e)
        {
            txtInput.Focus();
        }

        /// <summary>
        /// Relays out every page when the screen size changes, for example after a rotation from
        /// 240x320 to 320x240; a resize to the same size returns early.
        /// </summary>
        private void frmMain_Resize(object sender, EventArgs e)
        {
            if (Display == null || IsClosing)
                return;

            if (WindowSize.Height == Screen.PrimaryScreen.Bounds.Height)
                if (WindowSize.Width == Screen.PrimaryScreen.Bounds.Width)
                    return;

            WindowSize = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);

            // The old wallpaper is disposed and a collection is forced before the new one is
            // built, so both bitmaps are not held in memory at once.
            if (Wallpaper != null)
            {
                Wallpaper.Dispose();
                Wallpaper = null;
            }
            GC.Collect();
            Wallpaper = ASkin.InitWallpaper(Variables.Wallpaper, false, false);
            // Scroll offset goes back to zero, so every list shows from the top after the
            // relayout.
            AForm.MouseMoveTop = 0;

            PosMain();
            PosOptions();
            PosLaunchWindow();
            PosCondTime();
            PosCondProgramWindow();
            PosCondProgram();
            PosCondCell();
            // Each subpage has its Positioned flag cleared first, so PosCondAppt lays it out again
            // instead of skipping it.
            foreach (ASubPage sp in pCondAppt.SubPages)
            {
                sp.Positioned = false;
                PosCondAppt(pCondAppt.SubpageID(sp.Name));
            }
            PosCloseWindow();
            PosBrowseWindow();
            PosAddCondition();
            PosAddNumber();
            PosActivate();
            // Same clearing of Positioned for every add/edit subpage before it is positioned
            // again.
            foreach (ASubPage sp in pAddEdit.SubPages)
            {
                sp.Positioned = false;
                PosAddEdit(pAddEdit.SubpageID(sp.Name));
            }
            if (pgsPages != null)
            {
                pgsPages.Pages = frmM.CurrentPage.SubPages.Count;
                // The page indicator is 1-based, while SubPageAfterFade is 0-based.
                pgsPages.CurPage = SubPageAfterFade + 1;
            }
            Invalidate();
        }

        /// <summary>
        /// IsClosing is set first so that Resize ignores events during shutdown. Then the repaint
        /// timer, the scroll threads and the server are stopped; server errors at this point are
        /// ignored.
        /// </summary>
        private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IsClosing = true;
            tmrInvalidate.Enabled = false;
            if (ThContinueScroll != null)
            {
                bThContinueScroll = false;
                ThContinueScroll.Abort();
                ThContinueScroll = null;
            }
            if (RestoreMovable != null)
            {
                RestoreMovable.Abort();
                RestoreMovable = null;
            }
            try
            {
                // Removing a newly built delegate works because delegates compare equal by target
                // and method.
                Server.OnCommandReceived -= new CommandReceived(Server_OnCommandReceived);
                Server.Close();
            }
            catch { }
        }

        /// <summary>
        /// Ignored while a fade-out is running.
        /// </summary>
        private void frmMain_MouseDown(object sender, MouseEventArgs e)
        {
            if (FadeOut)
                return;

            // The LostFocus handler cannot refocus the hidden input box while a dialog is up, and
            // no window manager hands the focus back when it closes; the next tap does.
            txtInput.Focus();

            // Cleared so that a press on empty space leaves MouseUp with no control to click.
            MouseDownCtrl = null;

            // A big clock takes over the screen: every press goes to it, a hit starts tmrUpDown
            // (MouseUp stops it), and normal hit-testing is skipped.
            foreach (AControl act in frmM.CurrentSubpage.Movable)
            {
                if (act is AClock)
                    if (((AClock)act).IsBig)
                    {
                        if (((AClock)act).Click(e.X, e.Y))
                        {
                            MouseDownCtrl = act;
                            tmrUpDown.Enabled = true;
                        }
                        this.Invalidate();
                        return;
                    }
            }

            ASubPage sp = frmM.CurrentSubpage;

            // While the input panel is off, a new press clears the focus of every text and numeric
            // control in the scrolling area.
            if (!sip.Enabled)
                foreach (AControl act in sp.Movable)
                    if (act is ATxtBox && ((ATxtBox)act).Focused)
                        ((ATxtBox)act).Focused = false;
                    else if (act is ANumeric && ((ANumeric)act).Focused)
                        ((ANumeric)act).Focused = false;
            SlideStart = new Point(e.X, e.Y);

            // Hit area for taps, offset toward the bottom right. At scale 1, a tap at (100,200)
            // covers X 97–109 and Y 197–209.
            Rectangle mouse = new Rectangle(e.X - AScale.Scale(3), e.Y - AScale.Scale(3), AScale.Scale(12), AScale.Scale(12));

            // The scrolling branch is taken only when the subpage has scrolling controls, the tap
            // touches their area and the menu is hidden.
            if (sp.Movable.Count > 0 && mouse.IntersectsWith(sp.MovableRect) && !mnuMenu.Visible)
            {
                ptContScr = new Point(e.X, e.Y);
                tickContScr = Environment.TickCount;
                bChangedContScr = false;
                // A new press stops any inertia scroll still running and any thread restoring the
                // list.
                if (ThContinueScroll != null)
                {
                    bThContinueScroll = false;
                    ThContinueScroll.Abort();
                    ThContinueScroll = null;
                }
                IsMoving = false;
                if (RestoreMovable != null)
                {
                    RestoreMovable.Abort();
                    RestoreMovable = null;
                    ThreadScroll = false;
                }

                // Scrolling is enabled below only when this Y lies past the bottom edge of the
                // scrolling area, meaning the content does not fit.
                int topMost = sp.GetNextMovableY(true);

                foreach (AControl act in sp.Movable)
                    if (act.Visible && !act.Disabled)
                        if (mouse.IntersectsWith(new Rectangle(act.Left, act.Top + AForm.MouseMoveTop, act.Width, act.Height)))
                        {
                            // The control receives Y in content coordinates (screen Y minus the
                            // scroll offset); true marks it as a scrolling control.
                            MouseEventArgs me = new MouseEventArgs(e.Button, 1, e.X, e.Y - AForm.MouseMoveTop, 0);
                            act.OnMouseDown(me, true);
                            // Only the part of the control inside the scrolling area is redrawn,
                            // and nothing is redrawn if that part is empty.
                            Rectangle ar = new Rectangle(act.Left, act.Top + AForm.MouseMoveTop, act.Width, act.Height);
                            ar.Intersect(sp.MovableRect);
                            if (ar.Width > 0 && ar.Height > 0)
                                Invalidate(ar);
                            MouseDownCtrl = act;
                            break;
                        }

                IsInMovablePoint = new Point(e.X, e.Y - AForm.MouseMoveTop);
                if (topMost > sp.MovableRect.Height + sp.MovableRect.Top)
                    IsInMovable = true; 
            }
            else
            {
                // Fixed controls are not scrolled, so they are hit-tested against their Rectangle
                // and get the raw event.
                IsInMovable = false;
                foreach (AControl act in sp.Sticky)
                    if (act.Visible && !act.Disabled)
                        if (mouse.IntersectsWith(act.Rectangle))
                        {
                            act.OnMouseDown(e, false);
                            this.Invalidate(act.Rectangle);
                            MouseDownCtrl = act;
                            break;
                        }
            }

            // A press on anything other than a text or numeric control takes the focus from all of
            // them, txtName included.
            if (!(MouseDownCtrl is ATxtBox) && !(MouseDownCtrl is ANumeric))
            {
                foreach (AControl act in sp.Movable)
                    if (act != sender)
                        if (act is ATxtBox && ((ATxtBox)act).Focused)
                            ((ATxtBox)act).Focused = false;
                        else if (act is ANumeric && ((ANumeric)act).Focused)
                            ((ANumeric)act).Focused = false;
                if (txtName != null && txtName.Focused && sender != txtName)
                    txtName.Focused = false;
            }
        }

        /// <summary>
        /// Mouse moves are ignored during a fade or while the menu is shown.
        /// </summary>
        private void frmMain_MouseMove(object sender, MouseEventArgs e)
        {
            if (FadeOut || (mnuMenu != null && mnuMenu.Visible))
                return;

            // A mouse also moves with no button held; a slider follows only a pressed one.
            if (MouseDownCtrl is ASlider && e.Button != MouseButtons.None)
            {
                ((ASlider)MouseDownCtrl).MouseMove(e);
                // Redraws the slider's full-width row at its scrolled position.
                this.Invalidate(new Rectangle(0, MouseDownCtrl.Top + AForm.MouseMoveTop, AScale.Scale(AScale.FullWidth()), MouseDownCtrl.Height));
                return;
            }
            else if (MouseDownCtrl is AProfileItem && AProfileItem.EditMode && ((AProfileItem)MouseDownCtrl).Moving)
            {
                // In edit mode a dragged profile item follows the finger, centred on it. With
                // Ratio 2, content y 300 and Height 100, Top becomes (300-50)/2 = 125.
                int y = e.Y - AForm.MouseMoveTop;
                ((AProfileItem)MouseDownCtrl).Top = (y - ((AProfileItem)MouseDownCtrl).Height / 2) / AScale.Ratio;
                Invalidate(sMain.MovableRect);
                return;
            }
            // List scrolling happens only if MouseDown found content taller than its area.
            if (!IsInMovable)
                return;

            APage p = (APage)frmM.Pages[frmM.CurPage];
            ASubPage sp = (ASubPage)p.SubPages[p.CurSPage];
            if (sp.Movable.Count < 1)
                return;

            // Distance moved since the offset last applied. With offset 0 at press Y 200, a move
            // to 150 gives -50; a later move to 140, with the offset now at -50, gives 140-200+50
            // = -10.
            int change = e.Y - IsInMovablePoint.Y - AForm.MouseMoveTop;
            // Scrolling starts only after the finger moves more than 5% of the working height,
            // rounded. A 320-pixel-high area needs more than 16 pixels.
            if (!IsMoving)
                if ((change >= 0 && change > (int)(0.05 * Screen.PrimaryScreen.WorkingArea.Height + 0.5)) ||
                    (change < 0 && -change > (int)(0.05 * Screen.PrimaryScreen.WorkingArea.Height + 0.5)))
                    IsMoving = true;
            if (!IsMoving)
                return;

            // Once scrolling starts, all press states are cleared and MouseDownCtrl is dropped, so
            // the release does not click anything.
            if (MouseDownCtrl != null)
            {
                foreach (AControl act in sp.Movable)
                    act.Pressed = false;
                MouseDownCtrl = null;
            }

            // A move is dropped, leaving the offset unchanged, if the content top would come below
            // the top third of the area or the value from GetNextMovableY would rise above its
            // lower third. For an area at top 40 that is 240 high, the limits are 120 and 200.
            if (sp.GetTopMost() + change + AForm.MouseMoveTop > sp.MovableRect.Top + sp.MovableRect.Height / 3)
                return;
            if (sp.GetNextMovableY(true) + change + AForm.MouseMoveTop < sp.MovableRect.Top + 2 * sp.MovableRect.Height / 3)
                return;

            // Fling speed is re-sampled at most every 200 ms. A 60-pixel upward move over 250 ms
            // gives -60/10*200/250*1.3 = -6.24.
            if ((Environment.TickCount - tickContScr) > 200 && ptContScr.X != 0 && ptContScr.Y != 0)
            {
                bChangedContScr = true;
                speedContScr = (e.Y - ptContScr.Y) / 10.0 * 200.0 / (Environment.TickCount - tickContScr) * 1.3;
                ptContScr = new Point(e.X, e.Y);
                tickContScr = Environment.TickCount;
            }

            // Turns the change into an absolute offset, so the content keeps following the finger
            // from where the press began.
            change += AForm.MouseMoveTop;
            AForm.MouseMoveTop = change;
            this.Invalidate(sp.MovableRect);
        }

        /// <summary>
        /// Ignored while a fade-out is running.
        /// </summary>
        private void frmMain_MouseUp(object sender, MouseEventArgs e)
        {
            if (FadeOut)
                return;

            // Releasing a big clock stops the repeat timer and resets its interval to 600 for the
            // next press.
            if (MouseDownCtrl is AClock)
            {
                if (((AClock)MouseDownCtrl).IsBig)
                {
                    tmrUpDown.Enabled = false;
                    tmrUpDown.Interval = 600;
                    ((AClock)MouseDownCtrl).ClickUp();
                    this.Invalidate();
                    return;
                }
            }

            // A dropped profile item sets the new order. The list is sorted by the items' own
            // comparison, each profile gets OrderBy 0..n-1 and saves it, and the items are
            // restacked 50 units apart. The third item, for example, gets OrderBy 2 and sits 100
            // units below the area top.
            if (MouseDownCtrl is AProfileItem && AProfileItem.EditMode && ((AProfileItem)MouseDownCtrl).Moving)
            {
                ((AProfileItem)MouseDownCtrl).Moving = false;
                ((AProfileItem)MouseDownCtrl).Selected = false;
                ((AProfileItem)MouseDownCtrl).Pressed = false;

                int y = e.Y - AForm.MouseMoveTop;

                ((AProfileItem)MouseDownCtrl).Top = (y - ((AProfileItem)MouseDownCtrl).Height / 2) / AScale.Ratio;
                sMain.Movable.Sort();
                int i = 0;
                foreach (AProfileItem pi in sMain.Movable)
                {
                    pi.Profile.OrderBy = i;
                    pi.Profile.SaveOrder();
                    pi.Top = sMain.MovableRect.Top / AScale.Ratio + i * 50;
                    i++;
                }
                Invalidate(sMain.MovableRect);
                return;
            }

            // Swipes are checked before scroll and click handling, so a swipe wins. They need more
            // than one subpage, AllowSlide, no visible menu and no slider drag.
            SlideEnd = new Point(e.X, e.Y);

            APage p = (APage)frmM.Pages[frmM.CurPage];
            if (p.SubPages.Count > 1 && p.AllowSlide)
            {
                if (mnuMenu == null || !mnuMenu.Visible)
                {
                    if (!(MouseDownCtrl is ASlider))
                    {
                        // A rightward swipe longer than a sixth of the scaled width goes to the
                        // previous subpage, wrapping from the first to the last. With width 240
                        // and Ratio 1, that means more than 40 pixels.
                        if (SlideEnd.X > SlideStart.X + ((AScale.FullWidth() * AScale.Ratio) / 6))
                        {
                            int sc = 0;
                            if (p.CurSPage - 1 < 0)
                                sc = p.SubPages.Count - 1;
                            else
                                sc = p.CurSPage - 1;
                            PageAfterFade = frmM.CurPage;
                            SubPageAfterFade = sc;
                            // The fade covers the screen except a band 40 units high at the
                            // bottom.
                            DoFadeOut(AFadeDirection.LeftToRight, new Rectangle(0, 0, AScale.Scale(AScale.FullWidth()), AScale.Scale(AScale.FullHeight() - 40)));

                            return;
                        }
                        else if (SlideStart.X > SlideEnd.X + ((AScale.FullWidth() * AScale.Ratio) / 6))
                        {
                            // A leftward swipe goes to the next subpage, wrapping from the last
                            // back to the first.
                            int sc = 0;
                            if (p.CurSPage + 1 > p.SubPages.Count - 1)
                                sc = 0;
                            else
                                sc = p.CurSPage + 1;
                            PageAfterFade = frmM.CurPage;
                            SubPageAfterFade = sc;
                            DoFadeOut(AFadeDirection.RightToLeft, new Rectangle(0, 0, AScale.Scale(AScale.FullWidth()), AScale.Scale(AScale.FullHeight() - 40)));

                            return;
                        }
                    }
                }
            }

            ASubPage sp = (ASubPage)p.SubPages[p.CurSPage];
            Rectangle mouse = new Rectangle(e.X - AScale.Scale(3), e.Y - AScale.Scale(3), AScale.Scale(12), AScale.Scale(12));

            // End of a drag scroll: the controls' Top values are normalised and a fresh inertia
            // thread carries the scroll on.
            if (IsInMovable && IsMoving)
            {
                IsInMovable = false;
                IsMoving = false;
                foreach (AControl act in sp.Movable)
                    act.Top = act.Top / AScale.Ratio;

                // A drag too short to be re-sampled in MouseMove still gets a speed, taken from
                // the press point.
                if (!bChangedContScr && ptContScr.X != 0 && ptContScr.Y != 0)
                {
                    speedContScr = (e.Y - ptContScr.Y) / 10.0 * 200.0 / (Environment.TickCount - tickContScr) * 1.3;
                    tickContScr = Environment.TickCount;
                }

                // Only one inertia thread runs at a time; any earlier one is stopped first.
                if (ThContinueScroll != null)
                {
                    bThContinueScroll = false;
                    ThContinueScroll.Abort();
                    ThContinueScroll = null;
                }

                ThContinueScroll = new Thread(new ThreadStart(ContinueScrollingThread));
                ThContinueScroll.Start();
                return;
            }

            // Plain tap path: the scroll flags are cleared before the release is delivered.
            IsInMovable = false;
            IsMoving = false;

            // Only the control that took the press and is still under the finger gets OnMouseUp;
            // every other control just loses its pressed look.
            if (mnuMenu == null || !mnuMenu.Visible)
                foreach (AControl act in sp.Movable)
                {
                    MouseEventArgs me = new MouseEventArgs(e.Button, 1, e.X, e.Y - AForm.MouseMoveTop, 0);
                    if (act.Visible && !act.Disabled)
                        if (mouse.IntersectsWith(new Rectangle(act.Left, act.Top + AForm.MouseMoveTop, act.Width, act.Height)) && MouseDownCtrl == act)
                        {
                            act.OnMouseUp(me, true);
                            // A drop-down returns straight after its release without redrawing,
                            // and fixed controls are then left untouched.
                            if (act is ADropDown)
                            {
                                act.Pressed = false;
                                return;
                            }
                            else
                            {
                                Rectangle actR = new Rectangle(act.Left, act.Top + AForm.MouseMoveTop, act.Width, act.Height);
                                actR.Intersect(sp.MovableRect);
                                if (actR.Height > 0 && actR.Width > 0)
                                    this.Invalidate(actR);
                                break;
                            }
                        }
                        else if (MouseDownCtrl == act)
                        {
                            // The finger slid off the pressed control, so it is only unpressed and
                            // redrawn; an up-down control also gets its release.
                            if (act is ANumeric)
                            {
                                ((ANumeric)act).Pressed = false;
                            }
                            else if (act is ACmbBox)
                            {
                                ((ACmbBox)act).Pressed = false;
                            }
                            else if (act is AUpDown)
                            {
                                ((AUpDown)act).Pressed = false;
                                act.OnMouseUp(me, true);
                            }
                            else
                                act.Pressed = false;
                            this.Invalidate(new Rectangle(act.Left, act.Top + AForm.MouseMoveTop, act.Width, act.Height));
                        }
                        else if (act is ANumeric)
                        {
                            ((ANumeric)act).Pressed = false;
                        }
                        else if (act is ACmbBox)
                        {
                            ((ACmbBox)act).Pressed = false;
                        }
                        else
                            act.Pressed = false;
                }
            // Fixed controls follow the same rule with unshifted rectangles and the raw event.
            foreach (AControl act in sp.Sticky)
                if (act.Visible && !act.Disabled)
                {
                    if (mouse.IntersectsWith(act.Rectangle) && MouseDownCtrl == act)
                    {
                        act.OnMouseUp(e, false);
                        this.Invalidate(act.Rectangle);
                        break;
                    }
                    else if (MouseDownCtrl == act)
                    {
                        if (act is ANumeric)
                        {
                            ((ANumeric)act).Pressed = false;
                        }
                        else if (act is ACmbBox)
                        {
                            ((ACmbBox)act).Pressed = false;
                        }
                        else
                            act.Pressed = false;
                        this.Invalidate(act.Rectangle);
                    }
                    else if (act is ANumeric)
                    {
                        ((ANumeric)act).Pressed = false;
                    }
                    else if (act is ACmbBox)
                    {
                        ((ACmbBox)act).Pressed = false;
                    }
                    else
                        act.Pressed = false;
                }
        }

        /// <summary>
        /// Selects only the tapped launch item and enables Edit and Remove for it.
        /// </summary>
        private void LaunchItem_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            foreach(ALaunchItem li in sProgram.Movable)
                li.Selected = (sender == li);

            btnEdit.Disabled = false;
            btnRemove.Disabled = false;
            Invalidate();
        }

        /// <summary>
        /// The list of close items is chosen by the current page, since the same handler serves
        /// both the condition-program page and the close subpage.
        /// </summary>
        private void CloseItem_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            if (frmM.CurrentPage.Name == "pCondProgram")
            {
                foreach (ACloseItem ci in sCondProgram.Movable)
                    ci.Selected = (ci == sender);
            }
            else
            {
                foreach (ACloseItem ci in sClose.Movable)
                    ci.Selected = (ci == sender);
            }

            btnEdit.Disabled = false;
            btnRemove.Disabled = false;
            Invalidate();
        }

        /// <summary>
        /// Maps each sub-screen to the screen it came from, then fades upward.
        /// </summary>
        private void btnCancel_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            if (frmM.CurrentPage.Name == "pAddNumber")
            {
                PageAfterFade = frmM.PageID("pAddEdit");
                SubPageAfterFade = pAddEdit.SubpageID("sCallFilter");
            }
            else if (frmM.CurrentPage.Name == "pAddCondition")
            {
                PageAfterFade = frmM.PageID("pAddEdit");
                SubPageAfterFade = pAddEdit.SubpageID("sConditions");
            }
            else if (frmM.CurrentPage.Name == "pCloseWindow")
            {
                PageAfterFade = frmM.PageID("pAddEdit");
                SubPageAfterFade = pAddEdit.SubpageID("sClose");
            }
            else if (frmM.CurrentPage.Name == "pCondProgramWindow")
            {
                PageAfterFade = frmM.PageID("pCondProgram");
                SubPageAfterFade = 0;
            }
            else if (frmM.CurrentPage.Name.StartsWith("pCond"))
            {
                if (frmM.CurrentPage.Name == "pCondCell")
                {
                    // Restores the standard centred row of three 56x40 buttons 100 units above the
                    // bottom. At width 240, X is 36, 92 and 148.
                    btnAdd.Rectangle = new Rectangle((AScale.FullWidth() / 2) - 28 - 56, AScale.FullHeight() - 100, 56, 40);
                    btnEdit.Rectangle = new Rectangle((AScale.FullWidth() / 2) - 28, AScale.FullHeight() - 100, 56, 40);
                    btnRemove.Rectangle = new Rectangle((AScale.FullWidth() / 2) + 28, AScale.FullHeight() - 100, 56, 40);
                }
                PageAfterFade = frmM.PageID("pAddEdit");
                SubPageAfterFade = pAddEdit.SubpageID("sConditions");
            }
            else if (frmM.CurrentPage.Name == "pBrowseWindow")
            {
                // The browse window returns to whichever window opened it, as recorded in
                // isCondProgram.
                if (isCondProgram)
                    PageAfterFade = frmM.PageID("pCondProgramWindow");
                else
                    PageAfterFade = frmM.PageID("pCloseWindow");
                SubPageAfterFade = 0;
            }
            else if (frmM.CurrentPage.Name == "pLaunchWindow")
            {
                PageAfterFade = frmM.PageID("pAddEdit");
                SubPageAfterFade = pAddEdit.SubpageID("sProgram");
            }
            else
            {
                // Any other page falls back to the first subpage of the main page.
                PageAfterFade = frmM.PageID("pMain");
                SubPageAfterFade = 0;
            }

            DoFadeOut(AFadeDirection.BottomToTop);
        }

        /// <summary>
        /// Moves to the previous subpage, wrapping from the first to the last. Only the add/edit,
        /// appointment-condition and options pages respond; on any other page the button does
        /// nothing.
        /// </summary>
        private void btnLeft_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            if (frmM.CurrentPage.Name == "pAddEdit")
            {
                PageAfterFade = frmM.CurPage;
                SubPageAfterFade = pAddEdit.CurSPage - 1;
                if (SubPageAfterFade < 0)
                    SubPageAfterFade = pAddEdit.SubPages.Count - 1;
                // The target subpage's data is loaded before the fade starts.
                LoadAddEdit(SubPageAfterFade);

                DoFadeOut(AFadeDirection.LeftToRight, new Rectangle(0, 0, AScale.Scale(AScale.FullWidth()), AScale.Scale(AScale.FullHeight() - 40)));
            }
            else if (frmM.CurrentPage.Name == "pCondAppt")
            {
                PageAfterFade = frmM.CurPage;
                SubPageAfterFade = pCondAppt.CurSPage - 1;
                if (SubPageAfterFade < 0)
                    SubPageAfterFade = pCondAppt.SubPages.Count - 1;
                LoadCondAppt(SubPageAfterFade);

                DoFadeOut(AFadeDirection.LeftToRight, new Rectangle(0, 0, AScale.Scale(AScale.FullWidth()), AScale.Scale(AScale.FullHeight() - 40)));
            }
            else if (frmM.CurrentPage.Name == "pOptions")
            {
                // Options subpages need no loading before they are shown.
                PageAfterFade = frmM.CurPage;
                SubPageAfterFade = pOptions.CurSPage - 1;
                if (SubPageAfterFade < 0)
                    SubPageAfterFade = pOptions.SubPages.Count - 1;

                DoFadeOut(AFadeDirection.LeftToRight, new Rectangle(0, 0, AScale.Scale(AScale.FullWidth()), AScale.Scale(AScale.FullHeight() - 40)));
            }
        }
    }
}

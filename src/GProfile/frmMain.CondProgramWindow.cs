/*
 * Builds and lays out the screen for a program-window condition: a window-name box and a
 * process-name box, each with a browse button, and a foreground checkbox. LoadCondProgramWindow
 * attaches the subpage and page only when they are absent. It creates the controls once, guarded
 * by the subpage's Loaded flag, and fills them from closeEditID. It then calls
 * PosCondProgramWindow. That method stacks the controls top to bottom with GetNextMovableY and
 * pins the big cancel and OK buttons and the spacer to a 40-pixel bottom bar as sticky controls.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.WindowsCE.Forms;
using ACtrls;

namespace GProfile
{
    /// <summary>
    /// Main application window
    /// </summary>
    public partial class frmMain : Form
    {
        #region Load & Position

        /// <summary>
        /// Loads the controls and sets the props on the program window condition screen
        /// </summary>
        private void LoadCondProgramWindow()
        {
            // The names are set before the Contains checks below, which look the subpage and page
            // up by these strings.
            this.pCondProgramWindow.Name = "pCondProgramWindow";
            this.sCondProgramWindow.Name = "sCondProgramWindow";

            if (!(this.pCondProgramWindow.Contains("sCondProgramWindow")))
            {
                this.pCondProgramWindow.SubPages.Add(sCondProgramWindow);
            }

            if (!(this.frmM.Contains("pCondProgramWindow")))
            {
                this.frmM.Pages.Add(pCondProgramWindow);
            }

            if (!(sCondProgramWindow.Loaded))
            {
                // Only btnCancelBig is tested, but both big buttons are built here, so an existing
                // btnCancelBig means btnOKBig is reused as well and gets no second MouseUp
                // handler.
                if (btnCancelBig == null)
                {
                    this.btnCancelBig = new AButton();
                    this.btnCancelBig.Image = ASkin.XPNGFromFile("common\\cancel_big");
                    this.btnCancelBig.Image_p = ASkin.XPNGFromFile("common\\cancel_big_p");
                    this.btnCancelBig.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnCancel_MouseUp);


                    this.btnOKBig = new AButton();
                    this.btnOKBig.Image = ASkin.XPNGFromFile("common\\ok_big");
                    this.btnOKBig.Image_p = ASkin.XPNGFromFile("common\\ok_big_p");
                    this.btnOKBig.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnOK_MouseUp);
                }

                lblCondProgramWindow = new ALabel();
                lblCondProgramWindow.Owner = this;
                lblCondProgramWindow.AutoSize = true;
                lblCondProgramWindow.Font = stdFont;
                lblCondProgramWindow.Text = Variables.Languages[87];

                txtCondProgramWindow = new ATxtBox();
                txtCondProgramWindow.Owner = this;

                // When editing, closeEditID.Name goes into this box only if it is a window name;
                // the process box below takes the opposite case, so at most one of the two boxes
                // is filled.
                if (closeEditID == null || !(closeEditID.IsWindowName))
                {
                    txtCondProgramWindow.Text = "";
                }
                else
                {
                    txtCondProgramWindow.Text = closeEditID.Name;
                }

                txtCondProgramWindow.GotFocus += new ACtrls.ATxtBox.GotFocusHandler(this.txtBox_GotFocus);
                txtCondProgramWindow.LostFocus += new ACtrls.ATxtBox.LostFocusHandler(this.txtBox_LostFocus);
                txtCondProgramWindow.MouseDown += new ACtrls.AControl.MouseDownHandler(this.txtBox_MouseDown);

                btnCondProgramWindowBrowseWindow = new AButton();
                btnCondProgramWindowBrowseWindow.Image = ASkin.XPNGFromFile("add\\browse");
                btnCondProgramWindowBrowseWindow.Image_p = ASkin.XPNGFromFile("add\\browse_p");
                btnCondProgramWindowBrowseWindow.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnBrowseWindow_MouseUp);

                btnCondProgramWindowBrowseProc = new AButton();
                btnCondProgramWindowBrowseProc.Image = ASkin.XPNGFromFile("add\\browse");
                btnCondProgramWindowBrowseProc.Image_p = ASkin.XPNGFromFile("add\\browse_p");
                btnCondProgramWindowBrowseProc.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnBrowseProc_MouseUp);

                lblCondProgramWindowKillProc = new ALabel();
                lblCondProgramWindowKillProc.Owner = this;
                lblCondProgramWindowKillProc.AutoSize = true;
                lblCondProgramWindowKillProc.Font = stdFont;
                lblCondProgramWindowKillProc.Text = Variables.Languages[88];

                txtCondProgramWindowKillProc = new ATxtBox();
                txtCondProgramWindowKillProc.Owner = this;

                // Mirror of the window-name test: a non-window name is shown here as a process
                // name, and a new condition (null closeEditID) leaves both boxes blank.
                if (closeEditID == null || closeEditID.IsWindowName)
                {
                    txtCondProgramWindowKillProc.Text = "";
                }
                else
                {
                    txtCondProgramWindowKillProc.Text = closeEditID.Name;
                }

                txtCondProgramWindowKillProc.GotFocus += new ACtrls.ATxtBox.GotFocusHandler(this.txtBox_GotFocus);
                txtCondProgramWindowKillProc.LostFocus += new ACtrls.ATxtBox.LostFocusHandler(this.txtBox_LostFocus);
                txtCondProgramWindowKillProc.MouseDown += new ACtrls.AControl.MouseDownHandler(this.txtBox_MouseDown);

                chkCondProgramWindow = new ACtrls.AChkBox();
                chkCondProgramWindow.Owner = this;
                chkCondProgramWindow.Text = Variables.Languages[89];

                // A new condition defaults to requiring the program in the foreground, and an
                // edited one restores its stored setting.
                if (closeEditID == null)
                {
                    chkCondProgramWindow.Checked = true;
                }
                else
                {
                    chkCondProgramWindow.Checked = closeEditID.MustBeForeground;
                }

                // Setting Loaded after all controls exist means a later call skips creation and
                // keeps what the user typed, and it lets PosCondProgramWindow run.
                sCondProgramWindow.Loaded = true;
            }

            // Layout is recomputed on every call, including when the controls already existed,
            // using the current AScale values.
            PosCondProgramWindow();
        }

        /// <summary>
        /// Positions the controls on the program window condition screen
        /// </summary>
        private void PosCondProgramWindow()
        {
            if (!(sCondProgramWindow.Loaded))
            {
                return;
            }

            // Cancel sits at the bottom left and OK at the bottom right, each 120 by 40.
            this.btnCancelBig.Rectangle = new Rectangle(0, ACtrls.AScale.FullHeight() - 40, 120, 40);
            this.btnOKBig.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 120, ACtrls.AScale.FullHeight() - 40, 120, 40);
            // The spacer starts where cancel ends, converted with AScale.Ratio to the units the
            // other rectangles use, and is FullWidth minus both 120-wide buttons.
            this.btnCommonSpacer.Rectangle = new Rectangle((btnCancelBig.Left + btnCancelBig.Width) / AScale.Ratio, ACtrls.AScale.FullHeight() - 40, AScale.FullWidth() - 240, 40);

            // With a full width of 240, cancel ends exactly where OK begins and the spacer has
            // zero width, so it is hidden.
            if ((btnCancelBig.Left + btnCancelBig.Width) >= this.btnOKBig.Left)
            {
                this.btnCommonSpacer.Visible = false;
            }
            else
            {
                this.btnCommonSpacer.Visible = true;
            }

            // Both lists are cleared first so that repeated positioning does not add the same
            // controls twice.
            sCondProgramWindow.Movable.Clear();
            sCondProgramWindow.Sticky.Clear();

            // Movable controls live in the area above the 40-pixel button bar.
            sCondProgramWindow.MovableRect = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 40);
            sCondProgramWindow.Sticky.Add(btnCancelBig);
            sCondProgramWindow.Sticky.Add(btnOKBig);
            sCondProgramWindow.Sticky.Add(btnCommonSpacer);

            lblCondProgramWindow.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 14, 25);
            sCondProgramWindow.Movable.Add(this.lblCondProgramWindow);
            // Both the text box and its browse button read GetNextMovableY before either is added,
            // so they share one row. The box spans x 14 to FullWidth-56 and the 45-wide button
            // spans FullWidth-52 to FullWidth-7.
            txtCondProgramWindow.Rectangle = new Rectangle(14, (sCondProgramWindow.GetNextMovableY() / AScale.Ratio) + 10, AScale.FullWidth() - 70, 30);
            btnCondProgramWindowBrowseWindow.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 52, (sCondProgramWindow.GetNextMovableY() / AScale.Ratio) + 10, 45, 30);
            sCondProgramWindow.Movable.Add(this.txtCondProgramWindow);
            sCondProgramWindow.Movable.Add(this.btnCondProgramWindowBrowseWindow);

            // A 20-pixel gap, against 10 within a group, separates the window-name group from the
            // process-name group.
            lblCondProgramWindowKillProc.Rectangle = new Rectangle(7, (sCondProgramWindow.GetNextMovableY() / AScale.Ratio) + 20, AScale.FullWidth () - 14, 25);
            sCondProgramWindow.Movable.Add(lblCondProgramWindowKillProc);

            // The same one-row pattern as the window-name box, placed below the kill-process
            // label.
            txtCondProgramWindowKillProc.Rectangle = new Rectangle(14, (sCondProgramWindow.GetNextMovableY() / AScale.Ratio) + 10, AScale.FullWidth() - 70, 30);
            btnCondProgramWindowBrowseProc.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 52, (sCondProgramWindow.GetNextMovableY() / AScale.Ratio) + 10, 45, 30);
            sCondProgramWindow.Movable.Add(this.txtCondProgramWindowKillProc);
            sCondProgramWindow.Movable.Add(this.btnCondProgramWindowBrowseProc);

            // Only the top and width are set for the checkbox, leaving its height to the control,
            // and the 20-pixel gap separates it from the process row.
            chkCondProgramWindow.Top = (sCondProgramWindow.GetNextMovableY() / AScale.Ratio) + 20;
            chkCondProgramWindow.Width = ACtrls.AScale.FullWidth();
            sCondProgramWindow.Movable.Add(chkCondProgramWindow);

            // Marks the layout done; it is set again on each call.
            sCondProgramWindow.Positioned = true;
        }
        #endregion
    }
}

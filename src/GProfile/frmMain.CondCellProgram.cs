/*
 * Builds, lays out and refreshes the pages of the condition editor: four appointment pages
 * (status, sensitivity, categories, times), a cell ID page, a program list page and a window
 * browser page. Each Load method registers its page and subpage with frmM by name, builds the
 * subpage's controls once behind its Loaded flag, then calls the matching Pos method. The Pos
 * methods place fixed Sticky controls and scrolling Movable controls inside MovableRect from
 * AScale's full width and height. The big OK and Cancel buttons are created by whichever Load
 * method runs first and are then shared, as is btnCommonSpacer. condAddEdit is cast to the
 * condition type each page edits.
 */
namespace GProfile
{
    using ACtrls;
    using static ACtrls.ADropDown;
    using Microsoft.WindowsMobile.Forms;
    using Microsoft.WindowsMobile.PocketOutlook;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Media;
    using System.Windows.Forms;

    public partial class frmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Lays out appointment condition page sP, where 0 is status, 1 is sensitivity, 2 is
        /// categories and 3 is times. The shared bottom bar is placed on every call. A page's own
        /// controls are laid out only until its Positioned flag is set, so a later call for that
        /// page only moves the bar.
        /// </summary>
        private void PosCondAppt(int sP)
        {
            // Nothing is placed for a page whose subpage is not loaded yet, and that includes the
            // shared buttons. An sP outside 0 to 3 passes this check, moves the bar and then
            // matches no branch below.
            if ((((sP == 0) && !sCondApptStatus.Loaded) || ((sP == 1) && !sCondApptSens.Loaded)) || (((sP == 2) && !sCondApptCat.Loaded) || ((sP == 3) && !sCondApptTimes.Loaded)))
            {
                return;
            }
            // The bar holds four 60-wide buttons, 40 high on the bottom edge: left and cancel at
            // the left end, OK and right at the right end.
            this.btnLeft.Rectangle = new Rectangle(0, AScale.FullHeight() - 40, 60, 40);
            this.btnCancel.Rectangle = new Rectangle(60, AScale.FullHeight() - 40, 60, 40);
            this.btnOK.Rectangle = new Rectangle(AScale.FullWidth() - 120, AScale.FullHeight() - 40, 60, 40);
            this.btnRight.Rectangle = new Rectangle(AScale.FullWidth() - 60, AScale.FullHeight() - 40, 60, 40);
            // Positions read back from controls (Left, Width, GetNextMovableY) are divided by
            // AScale.Ratio before they go into a new Rectangle. Values read back are compared only
            // with each other.
            this.btnCommonSpacer.Rectangle = new Rectangle((this.btnCancel.Left + this.btnCancel.Width) / AScale.Ratio, AScale.FullHeight() - 40, AScale.FullWidth() - 240, 40);
            // The spacer fills the gap between cancel and OK. At a width of 240 it gets width 0
            // and the two buttons meet at 120, so it is hidden. At 320 it spans the 80 between
            // them.
            if ((this.btnCancel.Left + this.btnCancel.Width) >= this.btnOK.Left)
            {
                this.btnCommonSpacer.Visible = false;
            }
            else
            {
                this.btnCommonSpacer.Visible = true;
            }
            // Status page: four option rows, each a check box with a switch at its right.
            if ((sP == 0) && !sCondApptStatus.Positioned)
            {
                // Both lists are emptied first, so laying the page out again cannot add a control
                // twice.
                sCondApptStatus.Sticky.Clear();
                sCondApptStatus.Movable.Clear();
                // The scrolling area starts at 32 below the title label and stops above the
                // 40-high button bar. That gives a height of full height minus 72.
                sCondApptStatus.MovableRect = new Rectangle(0, 32, AScale.FullWidth(), AScale.FullHeight() - 72);
                sCondApptStatus.Sticky.Add(this.btnLeft);
                sCondApptStatus.Sticky.Add(this.btnCancel);
                sCondApptStatus.Sticky.Add(this.btnOK);
                sCondApptStatus.Sticky.Add(this.btnRight);
                sCondApptStatus.Sticky.Add(this.btnCommonSpacer);
                this.lblCondApptStatus.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 14, 25);
                sCondApptStatus.Sticky.Add(this.lblCondApptStatus);
                // Both halves of a row read GetNextMovableY before either is added to Movable, so
                // the box and its switch share one Y. The row starts 2 above that Y and is 44
                // high.
                this.chkStatFree.Rectangle = new Rectangle(14, (sCondApptStatus.GetNextMovableY() / AScale.Ratio) - 2, (2 * AScale.FullWidth()) / 3 - 5, 44);
                this.tglStatFree.Rectangle = new Rectangle(AScale.FullWidth() - 55, (sCondApptStatus.GetNextMovableY() / AScale.Ratio) - 2, 45, 44);
                sCondApptStatus.Movable.Add(this.chkStatFree);
                sCondApptStatus.Movable.Add(this.tglStatFree);
                this.chkStatTentative.Rectangle = new Rectangle(14, (sCondApptStatus.GetNextMovableY() / AScale.Ratio) - 2, (2 * AScale.FullWidth()) / 3 - 5, 44);
                this.tglStatTentative.Rectangle = new Rectangle(AScale.FullWidth() - 55, (sCondApptStatus.GetNextMovableY() / AScale.Ratio) - 2, 45, 44);
                sCondApptStatus.Movable.Add(this.chkStatTentative);
                sCondApptStatus.Movable.Add(this.tglStatTentative);
                this.chkStatBusy.Rectangle = new Rectangle(14, (sCondApptStatus.GetNextMovableY() / AScale.Ratio) - 2, (2 * AScale.FullWidth()) / 3 - 5, 44);
                this.tglStatBusy.Rectangle = new Rectangle(AScale.FullWidth() - 55, (sCondApptStatus.GetNextMovableY() / AScale.Ratio) - 2, 45, 44);
                sCondApptStatus.Movable.Add(this.chkStatBusy);
                sCondApptStatus.Movable.Add(this.tglStatBusy);
                this.chkStatOOF.Rectangle = new Rectangle(14, (sCondApptStatus.GetNextMovableY() / AScale.Ratio) - 2, (2 * AScale.FullWidth()) / 3 - 5, 44);
                this.tglStatOOF.Rectangle = new Rectangle(AScale.FullWidth() - 55, (sCondApptStatus.GetNextMovableY() / AScale.Ratio) - 2, 45, 44);
                sCondApptStatus.Movable.Add(this.chkStatOOF);
                sCondApptStatus.Movable.Add(this.tglStatOOF);
                // pgsPages is added to Sticky after the other controls.
                sCondApptStatus.Sticky.Add(this.pgsPages);
                // Once this flag is set, later calls skip the page until something clears it.
                sCondApptStatus.Positioned = true;
            }
            else if ((sP == 1) && !sCondApptSens.Positioned)
            {
                // Sensitivity page, built row by row in the same way as the status page.
                sCondApptSens.Sticky.Clear();
                sCondApptSens.Movable.Clear();
                sCondApptSens.MovableRect = new Rectangle(0, 32, AScale.FullWidth(), AScale.FullHeight() - 72);
                sCondApptSens.Sticky.Add(this.btnLeft);
                sCondApptSens.Sticky.Add(this.btnCancel);
                sCondApptSens.Sticky.Add(this.btnOK);
                sCondApptSens.Sticky.Add(this.btnRight);
                sCondApptSens.Sticky.Add(this.btnCommonSpacer);
                this.lblCondApptSens.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 14, 25);
                sCondApptSens.Sticky.Add(this.lblCondApptSens);
                this.chkSensNormal.Rectangle = new Rectangle(14, (sCondApptSens.GetNextMovableY() / AScale.Ratio) - 2, (2 * AScale.FullWidth()) / 3 - 5, 44);
                this.tglSensNormal.Rectangle = new Rectangle(AScale.FullWidth() - 55, (sCondApptSens.GetNextMovableY() / AScale.Ratio) - 2, 45, 44);
                sCondApptSens.Movable.Add(this.chkSensNormal);
                sCondApptSens.Movable.Add(this.tglSensNormal);
                this.chkSensPersonal.Rectangle = new Rectangle(14, (sCondApptSens.GetNextMovableY() / AScale.Ratio) - 2, (2 * AScale.FullWidth()) / 3 - 5, 44);
                this.tglSensPersonal.Rectangle = new Rectangle(AScale.FullWidth() - 55, (sCondApptSens.GetNextMovableY() / AScale.Ratio) - 2, 45, 44);
                sCondApptSens.Movable.Add(this.chkSensPersonal);
                sCondApptSens.Movable.Add(this.tglSensPersonal);
                this.chkSensPrivate.Rectangle = new Rectangle(14, (sCondApptSens.GetNextMovableY() / AScale.Ratio) - 2, (2 * AScale.FullWidth()) / 3 - 5, 44);
                this.tglSensPrivate.Rectangle = new Rectangle(AScale.FullWidth() - 55, (sCondApptSens.GetNextMovableY() / AScale.Ratio) - 2, 45, 44);
                sCondApptSens.Movable.Add(this.chkSensPrivate);
                sCondApptSens.Movable.Add(this.tglSensPrivate);
                this.chkSensConfidential.Rectangle = new Rectangle(14, (sCondApptSens.GetNextMovableY() / AScale.Ratio) - 2, (2 * AScale.FullWidth()) / 3 - 5, 44);
                this.tglSensConfidential.Rectangle = new Rectangle(AScale.FullWidth() - 55, (sCondApptSens.GetNextMovableY() / AScale.Ratio) - 2, 45, 44);
                sCondApptSens.Movable.Add(this.chkSensConfidential);
                sCondApptSens.Movable.Add(this.tglSensConfidential);
                sCondApptSens.Sticky.Add(this.pgsPages);
                sCondApptSens.Positioned = true;
            }
            else if ((sP == 2) && !sCondApptCat.Positioned)
            {
                // Categories page. Its rows come from the categories found on the device's Outlook
                // appointments, so the list is read only when the page is laid out.
                sCondApptCat.Sticky.Clear();
                sCondApptCat.Movable.Clear();
                sCondApptCat.MovableRect = new Rectangle(0, 32, AScale.FullWidth(), AScale.FullHeight() - 72);
                sCondApptCat.Sticky.Add(this.btnLeft);
                sCondApptCat.Sticky.Add(this.btnCancel);
                sCondApptCat.Sticky.Add(this.btnOK);
                sCondApptCat.Sticky.Add(this.btnRight);
                sCondApptCat.Sticky.Add(this.btnCommonSpacer);
                this.lblCondApptCat.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 14, 25);
                sCondApptCat.Sticky.Add(this.lblCondApptCat);
                OutlookSession session = new OutlookSession();
                // Only appointments whose Categories field is not empty are enumerated.
                AppointmentCollection appointments = session.Appointments.Items.Restrict("[Categories] <> \"\"");
                ArrayList categories = new ArrayList();
                foreach (Appointment appointment in appointments)
                {
                    // A field of only spaces adds nothing.
                    if (appointment.Categories.Trim().Length > 0)
                    {
                        // The field is a comma-separated list. Every name is trimmed before it is
                        // compared or stored.
                        string[] names = appointment.Categories.Split(new char[] { ',' });
                        // Names are matched exactly, so case differences count as different
                        // categories. For example, "Work, Home" then "Home,Gym" gives Work, Home,
                        // Gym.
                        if (categories.Count > 0)
                        {
                            // Names not yet known are gathered here and appended only after the
                            // whole field has been checked.
                            ArrayList newCategories = new ArrayList();
                            for (int i = 0; i < names.Length; i++)
                            {
                                bool exists = false;
                                foreach (string known in categories)
                                {
                                    if ((names[i].Trim().Length > 0) && (known == names[i].Trim()))
                                    {
                                        exists = true;
                                        break;
                                    }
                                }
                                if (!exists && (names[i].Trim().Length > 0))
                                {
                                    newCategories.Add(names[i].Trim());
                                }
                            }
                            if (newCategories.Count > 0)
                            {
                                foreach (string added in newCategories)
                                {
                                    categories.Add(added);
                                }
                            }
                            newCategories.Clear();
                        }
                        else
                        {
                            // The first field with any names fills the empty list directly,
                            // skipping the duplicate check.
                            for (int j = 0; j < names.Length; j++)
                            {
                                if (names[j].Trim().Length > 0)
                                {
                                    categories.Add(names[j].Trim());
                                }
                            }
                        }
                    }
                }
                // The appointment collection and the session are released before any controls are
                // built.
                appointments.Dispose();
                session.Dispose();
                // With no categories found, a single message label (text 80) takes the place of
                // the rows.
                if (categories.Count < 1)
                {
                    ALabel lblNoCategories = new ALabel();
                    lblNoCategories.Owner = this;
                    lblNoCategories.AutoSize = true;
                    lblNoCategories.Font = smlFont;
                    // The label sits 5 below the next free Y.
                    lblNoCategories.Rectangle = new Rectangle(7, (sCondApptCat.GetNextMovableY() / AScale.Ratio) + 5, AScale.FullWidth() - 14, 50);
                    lblNoCategories.Text = Variables.Languages[80];
                    sCondApptCat.Movable.Add(lblNoCategories);
                }
                else
                {
                    // Each category gets a check box and a switch. Any categories the condition
                    // holds that were not found on the device get no row.
                    foreach (string str in categories)
                    {
                        bool known = false;
                        bool enabled = false;
                        // The condition's own category list decides the initial state. Its entry
                        // is matched by exact name.
                        foreach (AConditions.CAppt.CApptCat cat in ((AConditions.CAppt)this.condAddEdit).Categories)
                        {
                            if (cat.Name == str)
                            {
                                known = true;
                                enabled = cat.Enabled;
                                break;
                            }
                        }
                        AChkBox box = new AChkBox();
                        box.Owner = this;
                        box.Rectangle = new Rectangle(14, (sCondApptCat.GetNextMovableY() / AScale.Ratio) - 2, (2 * AScale.FullWidth()) / 3 - 5, 44);
                        box.Text = str;
                        // The box is ticked when the condition already names the category. The
                        // switch shows that category's Enabled value.
                        box.Checked = known;
                        // Ticking or unticking a box shows or hides the switch that has the same
                        // name.
                        box.CheckedChanged += new AChkBox.CheckedChangedHandler(this.chkCategory_CheckedChanged);
                        ASwitch tgl = new ASwitch();
                        // The switch's Name is the category text. chkCategory_CheckedChanged uses
                        // it to find the switch that belongs to a box.
                        tgl.Name = str;
                        tgl.Rectangle = new Rectangle(AScale.FullWidth() - 55, (sCondApptCat.GetNextMovableY() / AScale.Ratio) - 2, 45, 44);
                        // The switch is shown only while its box is ticked.
                        tgl.Visible = box.Checked;
                        tgl.Checked = enabled;
                        sCondApptCat.Movable.Add(box);
                        sCondApptCat.Movable.Add(tgl);
                    }
                }
                sCondApptCat.Sticky.Add(this.pgsPages);
                sCondApptCat.Positioned = true;
            }
            else if ((sP == 3) && !sCondApptTimes.Positioned)
            {
                sCondApptTimes.Sticky.Clear();
                sCondApptTimes.Movable.Clear();
                // Times page: there is no fixed title here, so the scrolling area starts at 0 and
                // reaches down to the 40-high button bar.
                sCondApptTimes.MovableRect = new Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight() - 40);
                sCondApptTimes.Sticky.Add(this.btnLeft);
                sCondApptTimes.Sticky.Add(this.btnCancel);
                sCondApptTimes.Sticky.Add(this.btnOK);
                sCondApptTimes.Sticky.Add(this.btnRight);
                sCondApptTimes.Sticky.Add(this.btnCommonSpacer);
                this.lblStartBefore.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 14, 25);
                // This title is Movable, unlike the other pages' titles, so it scrolls with the
                // fields.
                sCondApptTimes.Movable.Add(this.lblStartBefore);
                // The 126-wide field is centred: half the width minus 63.
                this.nmrStartBefore.Rectangle = new Rectangle((AScale.FullWidth() / 2) - 63, sCondApptTimes.GetNextMovableY() / AScale.Ratio, 126, 40);
                sCondApptTimes.Movable.Add(this.nmrStartBefore);
                // A 15 gap separates the first field from the second label.
                this.lblEndAfter.Rectangle = new Rectangle(7, (sCondApptTimes.GetNextMovableY() / AScale.Ratio) + 15, AScale.FullWidth() - 14, 25);
                sCondApptTimes.Movable.Add(this.lblEndAfter);
                this.nmrEndAfter.Rectangle = new Rectangle((AScale.FullWidth() / 2) - 63, sCondApptTimes.GetNextMovableY() / AScale.Ratio, 126, 40);
                sCondApptTimes.Movable.Add(this.nmrEndAfter);
                sCondApptTimes.Sticky.Add(this.pgsPages);
                sCondApptTimes.Positioned = true;
            }
        }

        /// <summary>
        /// Keeps a category's switch visible exactly while its check box is ticked. The box's Text
        /// is matched against each switch's Name.
        /// </summary>
        private void chkCategory_CheckedChanged(object sender)
        {
            foreach (AControl control in sCondApptCat.Movable)
            {
                // Only ASwitch controls are tested. The boxes and any message label are skipped.
                if ((control is ASwitch) && (control.Name == ((AChkBox) sender).Text))
                {
                    control.Visible = ((AChkBox) sender).Checked;
                }
            }
            // Only the scrolling area is redrawn, since only switches in it change.
            this.Invalidate(sCondApptCat.MovableRect);
        }

        /// <summary>
        /// Opens the cell ID condition page. It returns false, with no page added, when the current
        /// cell ID cannot be read. Otherwise it registers the page, builds its controls on first
        /// use and lays them out.
        /// </summary>
        private bool LoadCondCell()
        {
            string cellID = "";
            if (!ACellID.GetCellID(ref cellID))
            {
                return false;
            }
            // Records when the cell ID was last read.
            this.LastCellUpdate = Environment.TickCount;
            // The names are set before the Contains checks, which look pages up by name, so repeat
            // calls do not add a page twice.
            this.pCondCell.Name = "pCondCell";
            this.sCondCell.Name = "sCondCell";
            if (!this.pCondCell.Contains("sCondCell"))
            {
                this.pCondCell.SubPages.Add(this.sCondCell);
            }
            if (!this.frmM.Contains("pCondCell"))
            {
                this.frmM.Pages.Add(this.pCondCell);
            }
            if (!this.sCondCell.Loaded)
            {
                // The big buttons are created only once and shared with the program and window
                // pages. Each Load method that uses them checks for null first.
                if (this.btnCancelBig == null)
                {
                    this.btnCancelBig = new AButton();
                    this.btnCancelBig.Image = ASkin.XPNGFromFile(@"common\cancel_big");
                    this.btnCancelBig.Image_p = ASkin.XPNGFromFile(@"common\cancel_big_p");
                    this.btnCancelBig.MouseUp += new AControl.MouseUpHandler(this.btnCancel_MouseUp);
                    this.btnOKBig = new AButton();
                    this.btnOKBig.Image = ASkin.XPNGFromFile(@"common\ok_big");
                    this.btnOKBig.Image_p = ASkin.XPNGFromFile(@"common\ok_big_p");
                    this.btnOKBig.MouseUp += new AControl.MouseUpHandler(this.btnOK_MouseUp);
                }
                this.lblCondCell = new ALabel();
                this.lblCondCell.Owner = this;
                this.lblCondCell.AutoSize = true;
                this.lblCondCell.Font = this.stdFont;
                this.lblCondCell.Text = Variables.Languages[85];
                this.txtCurCell = new ACellAdd();
                this.txtCurCell.Owner = this;
                // The current cell ID is written only when the subpage is first loaded.
                this.txtCurCell.Text = cellID;
                // Tapping the current cell field runs btnAdd_MouseUp.
                this.txtCurCell.MouseUp += new AControl.MouseUpHandler(this.btnAdd_MouseUp);
                this.lblCondCellList = new ALabel();
                this.lblCondCellList.Owner = this;
                this.lblCondCellList.AutoSize = true;
                this.lblCondCellList.Font = this.stdFont;
                this.lblCondCellList.Text = Variables.Languages[133];
                this.filCellRect = new AFillRect();
                this.filCellRect.Owner = this;
                // The fill rect is a disabled backdrop behind the list.
                this.filCellRect.Disabled = true;
                this.sCondCell.Movable.Clear();
                // The fill rect goes in first, so Movable.Count - 1 below equals the number of
                // cell items already added.
                this.sCondCell.Movable.Add(this.filCellRect);
                this.sCondCell.MovableRect = new Rectangle((AScale.FullWidth() / 2) - 100, 100, 200, AScale.FullHeight() - 150);
                foreach (string str in ((AConditions.CCellID)this.condAddEdit).CellIDs)
                {
                    ACellIDItem cellItem = new ACellIDItem();
                    cellItem.Owner = this;
                    // The first item gets Count - 1 = 0 and sits at the area's top. The second
                    // gets 1 and sits 30 lower, and so on in 30-high rows.
                    cellItem.Rectangle = new Rectangle(this.sCondCell.MovableRect.Left / AScale.Ratio, (this.sCondCell.MovableRect.Top / AScale.Ratio) + ((this.sCondCell.Movable.Count - 1) * 30), this.sCondCell.MovableRect.Width / AScale.Ratio, 30);
                    cellItem.FirstLine = str;
                    cellItem.MouseUp += new AControl.MouseUpHandler(this.ACellIDItem_MouseUp);
                    this.sCondCell.Movable.Add(cellItem);
                }
                this.sCondCell.Loaded = true;
            }
            // Layout runs on every call, including when the subpage was already loaded.
            this.PosCondCell();
            return true;
        }

        /// <summary>
        /// Lays out the cell ID page once it is loaded. Unlike the appointment pages, it lays the
        /// page out again on every call, because it sets no Positioned flag and does not check one.
        /// </summary>
        private void PosCondCell()
        {
            if (this.sCondCell.Loaded)
            {
                // Cancel and OK are each 120 wide at the two bottom corners, with the spacer
                // between them shown only when there is a gap.
                this.btnCancelBig.Rectangle = new Rectangle(0, AScale.FullHeight() - 40, 120, 40);
                this.btnOKBig.Rectangle = new Rectangle(AScale.FullWidth() - 120, AScale.FullHeight() - 40, 120, 40);
                this.btnCommonSpacer.Rectangle = new Rectangle((this.btnCancelBig.Left + this.btnCancelBig.Width) / AScale.Ratio, AScale.FullHeight() - 40, AScale.FullWidth() - 240, 40);
                if ((this.btnCancelBig.Left + this.btnCancelBig.Width) >= this.btnOKBig.Left)
                {
                    this.btnCommonSpacer.Visible = false;
                }
                else
                {
                    this.btnCommonSpacer.Visible = true;
                }
                // Only Sticky is rebuilt. Movable keeps the fill rect and the items created at
                // load.
                this.sCondCell.Sticky.Clear();
                // This area differs from the one set at load, 105 against 100 at the top. The
                // item rows are placed again below to match it.
                this.sCondCell.MovableRect = new Rectangle((AScale.FullWidth() / 2) - 100, 105, 200, AScale.FullHeight() - 155);
                this.sCondCell.Sticky.Add(this.btnCancelBig);
                this.sCondCell.Sticky.Add(this.btnOKBig);
                this.sCondCell.Sticky.Add(this.btnCommonSpacer);
                this.lblCondCell.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 14, 25);
                this.sCondCell.Sticky.Add(this.lblCondCell);
                // The current cell field has a fixed place under the title.
                this.txtCurCell.Rectangle = new Rectangle(24, 32, 158, 30);
                this.sCondCell.Sticky.Add(this.txtCurCell);
                this.lblCondCellList.Rectangle = new Rectangle(7, 75, AScale.FullWidth() - 14, 25);
                this.sCondCell.Sticky.Add(this.lblCondCellList);
                // The backdrop is inset 5 at top and bottom inside the list area.
                this.filCellRect.Rectangle = new Rectangle(this.sCondCell.MovableRect.Left / AScale.Ratio, (this.sCondCell.MovableRect.Top / AScale.Ratio) + 5, this.sCondCell.MovableRect.Width / AScale.Ratio, (this.sCondCell.MovableRect.Height / AScale.Ratio) - 10);
                // The row counter counts only cell items, so the fill rect takes no row. The first
                // item gets row 0 at the area's top.
                int row = 0;
                foreach (AControl control in this.sCondCell.Movable)
                {
                    if (control is ACellIDItem)
                    {
                        control.Rectangle = new Rectangle(this.sCondCell.MovableRect.Left / AScale.Ratio, (this.sCondCell.MovableRect.Top / AScale.Ratio) + (row * 30), this.sCondCell.MovableRect.Width / AScale.Ratio, 30);
                        row++;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the program condition page: it registers the page, builds one row per program of
        /// the condition on first use and lays the rows out.
        /// </summary>
        private void LoadCondProgram()
        {
            this.pCondProgram.Name = "pCondProgram";
            this.sCondProgram.Name = "sCondProgram";
            if (!this.pCondProgram.Contains("sCondProgram"))
            {
                this.pCondProgram.SubPages.Add(this.sCondProgram);
            }
            if (!this.frmM.Contains("pCondProgram"))
            {
                this.frmM.Pages.Add(this.pCondProgram);
            }
            if (!this.sCondProgram.Loaded)
            {
                if (this.btnCancelBig == null)
                {
                    this.btnCancelBig = new AButton();
                    this.btnCancelBig.Image = ASkin.XPNGFromFile(@"common\cancel_big");
                    this.btnCancelBig.Image_p = ASkin.XPNGFromFile(@"common\cancel_big_p");
                    this.btnCancelBig.MouseUp += new AControl.MouseUpHandler(this.btnCancel_MouseUp);
                    this.btnOKBig = new AButton();
                    this.btnOKBig.Image = ASkin.XPNGFromFile(@"common\ok_big");
                    this.btnOKBig.Image_p = ASkin.XPNGFromFile(@"common\ok_big_p");
                    this.btnOKBig.MouseUp += new AControl.MouseUpHandler(this.btnOK_MouseUp);
                }
                this.lblCondProgram = new ALabel();
                this.lblCondProgram.Owner = this;
                this.lblCondProgram.AutoSize = true;
                this.lblCondProgram.Font = this.stdFont;
                this.lblCondProgram.Text = Variables.Languages[55];
                // Movable is emptied before the rows are built, so it holds only ACloseItem rows.
                this.sCondProgram.Movable.Clear();
                foreach (AConditions.CProgram.CProgramProgram program in ((AConditions.CProgram) this.condAddEdit).Programs)
                {
                    ACloseItem item = new ACloseItem();
                    item.Owner = this;
                    item.MustBeForeground = program.MustBeForeground;
                    // The second line (text 36 or 37) shows whether the entry is a window name or
                    // a program.
                    if (program.IsWindowName)
                    {
                        item.FirstLine = program.Name;
                        item.SecondLine = Variables.Languages[36];
                        item.IsWindowName = true;
                    }
                    else
                    {
                        item.FirstLine = program.Name;
                        item.SecondLine = Variables.Languages[37];
                        item.IsWindowName = false;
                    }
                    // An entry with a null or empty name gets no row and no tap handler.
                    if ((item.FirstLine != null) && (item.FirstLine.Length > 0))
                    {
                        item.MouseUp += new AControl.MouseUpHandler(this.CloseItem_MouseUp);
                        // Top is set from the next free Y here, and PosCondProgram then places the
                        // rows again.
                        item.Top = this.sCondProgram.GetNextMovableY() / AScale.Ratio;
                        this.sCondProgram.Movable.Add(item);
                    }
                }
                this.sCondProgram.Loaded = true;
            }
            // Layout runs on every call.
            this.PosCondProgram();
        }

        /// <summary>
        /// Lays out the program page once it is loaded: the bottom bar, the title, the add, edit
        /// and remove buttons above the bar, and the rows of the scrolling list.
        /// </summary>
        private void PosCondProgram()
        {
            if (this.sCondProgram.Loaded)
            {
                this.btnCancelBig.Rectangle = new Rectangle(0, AScale.FullHeight() - 40, 120, 40);
                this.btnOKBig.Rectangle = new Rectangle(AScale.FullWidth() - 120, AScale.FullHeight() - 40, 120, 40);
                this.btnCommonSpacer.Rectangle = new Rectangle((this.btnCancelBig.Left + this.btnCancelBig.Width) / AScale.Ratio, AScale.FullHeight() - 40, AScale.FullWidth() - 240, 40);
                if ((this.btnCancelBig.Left + this.btnCancelBig.Width) >= this.btnOKBig.Left)
                {
                    this.btnCommonSpacer.Visible = false;
                }
                else
                {
                    this.btnCommonSpacer.Visible = true;
                }
                // Only Sticky is rebuilt. The program rows in Movable stay.
                this.sCondProgram.Sticky.Clear();
                // The list stops above both the add/edit/remove row and the button bar, 132 in
                // all.
                this.sCondProgram.MovableRect = new Rectangle(0, 32, AScale.FullWidth(), AScale.FullHeight() - 132);
                this.sCondProgram.Sticky.Add(this.btnCancelBig);
                this.sCondProgram.Sticky.Add(this.btnOKBig);
                this.sCondProgram.Sticky.Add(this.btnCommonSpacer);
                // The title takes only the left half of the width.
                this.lblCondProgram.Rectangle = new Rectangle(7, 7, (AScale.FullWidth() / 2) - 7, 25);
                this.sCondProgram.Sticky.Add(this.lblCondProgram);
                // Three 56-wide buttons are centred as a group around the middle of the screen,
                // 100 above the bottom.
                this.btnAdd.Rectangle = new Rectangle(((AScale.FullWidth() / 2) - 28) - 56, AScale.FullHeight() - 100, 56, 40);
                this.btnEdit.Rectangle = new Rectangle((AScale.FullWidth() / 2) - 28, AScale.FullHeight() - 100, 56, 40);
                // At a width of 240 the three buttons start at 36, 92 and 148, so the group runs
                // from 36 to 204.
                this.btnRemove.Rectangle = new Rectangle((AScale.FullWidth() / 2) + 28, AScale.FullHeight() - 100, 56, 40);
                this.sCondProgram.Sticky.Add(this.btnAdd);
                this.sCondProgram.Sticky.Add(this.btnEdit);
                this.sCondProgram.Sticky.Add(this.btnRemove);
                int row = 0;
                // The loop casts every Movable entry to ACloseItem. It depends on LoadCondProgram
                // putting nothing else in the list, since any other control would throw
                // InvalidCastException here.
                foreach (ACloseItem item in this.sCondProgram.Movable)
                {
                    // Rows are 35 high and stacked from the top of the scrolling area.
                    item.Rectangle = new Rectangle(0, (this.sCondProgram.MovableRect.Top / AScale.Ratio) + (row * 35), AScale.FullWidth(), 35);
                    row++;
                }
                // Unlike the cell page, this page sets its Positioned flag.
                this.sCondProgram.Positioned = true;
            }
        }

        /// <summary>
        /// Opens the window browser page. Loading only registers the page and makes sure the big
        /// buttons exist. The window list itself is built in PosBrowseWindow.
        /// </summary>
        private void LoadBrowseWindow()
        {
            this.pBrowseWindow.Name = "pBrowseWindow";
            this.sBrowseWindow.Name = "sBrowseWindow";
            if (!this.pBrowseWindow.Contains("sBrowseWindow"))
            {
                this.pBrowseWindow.SubPages.Add(this.sBrowseWindow);
            }
            if (!this.frmM.Contains("pBrowseWindow"))
            {
                this.frmM.Pages.Add(this.pBrowseWindow);
            }
            if (!this.sBrowseWindow.Loaded)
            {
                if (this.btnCancelBig == null)
                {
                    this.btnCancelBig = new AButton();
                    this.btnCancelBig.Image = ASkin.XPNGFromFile(@"common\cancel_big");
                    this.btnCancelBig.Image_p = ASkin.XPNGFromFile(@"common\cancel_big_p");
                    this.btnCancelBig.MouseUp += new AControl.MouseUpHandler(this.btnCancel_MouseUp);
                    this.btnOKBig = new AButton();
                    this.btnOKBig.Image = ASkin.XPNGFromFile(@"common\ok_big");
                    this.btnOKBig.Image_p = ASkin.XPNGFromFile(@"common\ok_big_p");
                    this.btnOKBig.MouseUp += new AControl.MouseUpHandler(this.btnOK_MouseUp);
                }
                // No rows are made here, so the list is empty until PosBrowseWindow runs.
                this.sBrowseWindow.Loaded = true;
            }
            this.PosBrowseWindow();
        }

        /// <summary>
        /// Rebuilds the window browser page on every call once it is loaded. The current list of
        /// windows is read again each time, so the rows match the windows open at that moment.
        /// </summary>
        private void PosBrowseWindow()
        {
            if (this.sBrowseWindow.Loaded)
            {
                this.btnCancelBig.Rectangle = new Rectangle(0, AScale.FullHeight() - 40, 120, 40);
                this.btnOKBig.Rectangle = new Rectangle(AScale.FullWidth() - 120, AScale.FullHeight() - 40, 120, 40);
                this.btnCommonSpacer.Rectangle = new Rectangle((this.btnCancelBig.Left + this.btnCancelBig.Width) / AScale.Ratio, AScale.FullHeight() - 40, AScale.FullWidth() - 240, 40);
                if ((this.btnCancelBig.Left + this.btnCancelBig.Width) >= this.btnOKBig.Left)
                {
                    this.btnCommonSpacer.Visible = false;
                }
                else
                {
                    this.btnCommonSpacer.Visible = true;
                }
                // Both lists are emptied first. Rows from an earlier call are dropped, and with
                // them any selection.
                this.sBrowseWindow.Movable.Clear();
                this.sBrowseWindow.Sticky.Clear();
                this.sBrowseWindow.MovableRect = new Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight() - 40);
                this.sBrowseWindow.Sticky.Add(this.btnCancelBig);
                this.sBrowseWindow.Sticky.Add(this.btnOKBig);
                this.sBrowseWindow.Sticky.Add(this.btnCommonSpacer);
                // Each window becomes a 35-high row, stacked from the top of the scrolling area.
                foreach (AWindowIconText text in AListWindows.GetWindows())
                {
                    AWindowName window = new AWindowName();
                    window.Owner = this;
                    window.Width = AScale.FullWidth();
                    window.FirstLine = text.Name;
                    // A window without an icon keeps the row's default icon.
                    if (text.Icon != null)
                    {
                        window.Icon = text.Icon;
                    }
                    window.Rectangle = new Rectangle(0, this.sBrowseWindow.GetNextMovableY() / AScale.Ratio, AScale.FullWidth(), 35);
                    // Tapping a row runs wndName_MouseUp, which selects that row.
                    window.MouseUp += new AControl.MouseUpHandler(this.wndName_MouseUp);
                    this.sBrowseWindow.Movable.Add(window);
                }
                this.sCloseWindow.Positioned = true;
            }
        }

        /// <summary>
        /// Allows one selected window at a time: every row is cleared and then the tapped one is
        /// marked. Every Movable entry must be an AWindowName, which holds as long as
        /// PosBrowseWindow is the only code filling the list.
        /// </summary>
        private void wndName_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            foreach (AWindowName name in this.sBrowseWindow.Movable)
            {
                name.Selected = false;
            }
            ((AWindowName) sender).Selected = true;
            // Only the list area is redrawn, since only the rows' selection changes.
            this.Invalidate(this.sBrowseWindow.MovableRect);
        }
    }
}

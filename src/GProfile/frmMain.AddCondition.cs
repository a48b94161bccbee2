/*
 * Builds and lays out three screens: a picker for the kind of condition to add, an editor for time
 * conditions and a multi-tab editor for appointment conditions. Each Load method registers its
 * page and subpages with frmM by name, builds its controls once (guarded by the subpage's Loaded
 * flag) and then always calls the matching Pos method. Each Pos method clears the subpage's Sticky
 * and Movable lists and refills them with rectangles computed from AScale. The big OK and Cancel
 * buttons are shared fields that whichever screen loads first creates. The editors read their
 * starting values from condAddEdit, and the checkbox handlers keep each switch's visibility in
 * step with its checkbox.
 */
#region using
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using Microsoft.WindowsCE.Forms;
using ACtrls;
#endregion

namespace GProfile
{
    public partial class frmMain : System.Windows.Forms.Form
	{
        #region Methods

        #region frmAddCondition
        /// <summary>
        /// The names are assigned before the Contains checks because those checks look up the same
        /// strings. The checks make registration idempotent, so calling this method again never
        /// adds the page or subpage twice.
        /// </summary>
        private void LoadAddCondition()
        {
            this.pAddCondition.Name = "pAddCondition";
            this.sAddCondition.Name = "sAddCondition";
            
            if (!this.pAddCondition.Contains("sAddCondition"))
            {
                this.pAddCondition.SubPages.Add(this.sAddCondition);
            }
            if (!this.frmM.Contains("pAddCondition"))
            {
                this.frmM.Pages.Add(this.pAddCondition);
            }

            if (!this.sAddCondition.Loaded)
            {
                // btnCancelBig and btnOKBig are shared with LoadCondTime. Only btnCancelBig is
                // tested, because both buttons are always created together here. Creating them
                // once also keeps their MouseUp handlers from being subscribed twice, which would
                // make them fire twice.
                if(btnCancelBig == null)
                {
                    btnCancelBig = new AButton();
                    btnCancelBig.Image = ASkin.XPNGFromFile("common\\cancel_big");
                    btnCancelBig.Image_p = ASkin.XPNGFromFile("common\\cancel_big_p");
                    btnCancelBig.MouseUp += new AControl.MouseUpHandler(btnCancel_MouseUp);

                    btnOKBig = new AButton();
                    btnOKBig.Image = ASkin.XPNGFromFile("common\\ok_big");
                    btnOKBig.Image_p = ASkin.XPNGFromFile("common\\ok_big_p");
                    btnOKBig.MouseUp += new AControl.MouseUpHandler(btnOK_MouseUp);
                }
                
                // The drop-down is rebuilt only while the subpage is unloaded. Its two entries
                // come from language entries 67 and 68, and the first entry starts selected.
                this.drpCondition = new ADropDown();
                this.drpCondition.Owner = this;
                this.drpCondition.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[67]));
                this.drpCondition.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[68]));
                this.drpCondition.SelectedIndex = 0;
                this.drpCondition.MouseUp += new AControl.MouseUpHandler(this.drp_MouseUp);
                
                this.sAddCondition.Loaded = true;
            }

            // Layout runs on every call, even when the controls already exist, so the screen is
            // repositioned for the current screen size each time it is shown.
            this.PosAddCondition();
        }
        /// <summary>
        /// Does nothing until LoadAddCondition has built the controls. Otherwise it lays out a
        /// bottom bar 40 high, a drop-down strip 40 high at the top and a scrolling list of
        /// condition kinds between them. btnCommonSpacer is dereferenced here and must already be
        /// non-null.
        /// </summary>
        private void PosAddCondition()
        {
            if (!this.sAddCondition.Loaded) { return; }

            // The bottom bar puts Cancel at the left, 120 wide, and OK at the right, 120 wide. The
            // spacer fills the gap between them, which is FullWidth - 240 wide.
            this.btnCancelBig.Rectangle = new Rectangle(0, AScale.FullHeight() - 40, 120, 40);
            this.btnOKBig.Rectangle = new Rectangle(AScale.FullWidth() - 120, AScale.FullHeight() - 40, 120, 40);
            this.btnCommonSpacer.Rectangle = new Rectangle((this.btnCancelBig.Left + this.btnCancelBig.Width) / AScale.Ratio, AScale.FullHeight() - 40, AScale.FullWidth() - 240, 40);
            // The spacer is shown only when a gap exists. With FullWidth 320, Cancel ends at 120
            // and OK starts at 200, so the spacer is visible and 80 wide. With FullWidth 240,
            // Cancel ends exactly where OK begins, so the test fails and the spacer is hidden.
            if ((this.btnCancelBig.Left + this.btnCancelBig.Width) < this.btnOKBig.Left)
            {
                this.btnCommonSpacer.Visible = true;
            }
            else
            {
                this.btnCommonSpacer.Visible = false;
            }

            // Both lists are emptied before they are refilled, because this method runs on every
            // load. Without the clears, each visit would add the same sticky controls and another
            // nine list items again.
            this.sAddCondition.Movable.Clear();
            this.sAddCondition.Sticky.Clear();

            // The scrolling area starts below the 40-high drop-down strip and stops above the
            // 40-high button bar, so its height is FullHeight - 80.
            this.sAddCondition.MovableRect = new Rectangle(0, 40, AScale.FullWidth(), AScale.FullHeight() - 80);
            this.sAddCondition.Sticky.Add(this.btnCancelBig);
            this.sAddCondition.Sticky.Add(this.btnOKBig);
            this.sAddCondition.Sticky.Add(this.btnCommonSpacer);

            // The drop-down sits in the top strip with a 15-pixel margin on each side.
            this.drpCondition.Rectangle = new Rectangle(15, 5, AScale.FullWidth() - 30, 30);
            this.drpCondition.SelectedIndex = this.drpCondition.SelectedIndex;
            this.sAddCondition.Sticky.Add(this.drpCondition);
            // Nine fresh list items are created on every layout, so any selection held by the
            // previous items is discarded. Item i takes language entries 2i+49 and 2i+50: item 0
            // uses 49 and 50, and item 8 uses 65 and 66. The block 49 to 66 ends just before the
            // drop-down's entries, 67 and 68.
            for(int i=0; i<9; ++i)
            {
                AAddConditionItem L = new AAddConditionItem();
                L.ID = i;
                L.Owner = this;
                L.FirstLine = Variables.Languages[(i * 2) + 49];
                L.SecondLine = Variables.Languages[(i * 2) + 50];
                // GetNextMovableY is read before the item is added, so each item is placed below
                // those already in Movable. The division by AScale.Ratio matches how every
                // read-back position in this file is turned into a coordinate.
                L.Top = this.sAddCondition.GetNextMovableY() / AScale.Ratio;
                L.MouseUp += new AControl.MouseUpHandler(this.AAddConditionItem_MouseUp);
                this.sAddCondition.Movable.Add(L);
            }

            this.sAddCondition.Positioned = true;
        }
        /// <summary>
        /// Works like a radio group: only the item that raised the event is marked selected, and
        /// every other item is cleared. The comparison is by reference. Only the scrolling area is
        /// repainted, because that is all the change affects.
        /// </summary>
        private void AAddConditionItem_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            foreach (AAddConditionItem L in this.sAddCondition.Movable)
            {
                L.Selected = (L == sender);
            }
            this.Invalidate(this.sAddCondition.MovableRect);
        }
        #region Time
        /// <summary>
        /// Follows the same pattern as LoadAddCondition: register the page and subpage by name,
        /// build the controls once, then lay them out.
        /// </summary>
        private void LoadCondTime()
        {
            this.pCondTime.Name = "pCondTime";
            this.sCondTime.Name = "sCondTime";

            if (!this.pCondTime.Contains("sCondTime"))
            {
                this.pCondTime.SubPages.Add(this.sCondTime);
            }
            if (!this.frmM.Contains("pCondTime"))
            {
                this.frmM.Pages.Add(this.pCondTime);
            }

            if (!this.sCondTime.Loaded)
            {
                // Whichever of this screen and the add-condition screen loads first creates the
                // shared buttons, and the other reuses them.
                if (btnCancelBig == null)
                {
                    btnCancelBig = new AButton();
                    btnCancelBig.Image = ASkin.XPNGFromFile("common\\cancel_big");
                    btnCancelBig.Image_p = ASkin.XPNGFromFile("common\\cancel_big_p");
                    btnCancelBig.MouseUp += new AControl.MouseUpHandler(btnCancel_MouseUp);

                    btnOKBig = new AButton();
                    btnOKBig.Image = ASkin.XPNGFromFile("common\\ok_big");
                    btnOKBig.Image_p = ASkin.XPNGFromFile("common\\ok_big_p");
                    btnOKBig.MouseUp += new AControl.MouseUpHandler(btnOK_MouseUp);
                }

                #region lblCondTimeStart, lblCondTimeEnd, clkStart, clkEnd
                this.lblCondTimeStart = new ALabel();
                this.lblCondTimeStart.Owner = this;
                this.lblCondTimeStart.AutoSize = true;
                this.lblCondTimeStart.Font = stdFont;
                this.lblCondTimeStart.VAlign = TextVAlignment.Middle;
                this.lblCondTimeStart.Text = Variables.Languages[83];

                // The start clock is filled from the start hour and minute of the time rule.
                this.clkStart = new AClock();
                this.clkStart.Owner = this;
                // The cast throws InvalidCastException unless condAddEdit is
                // a time rule. Set condAddEdit to the rule being added or edited before this
                // screen loads.
                this.clkStart.Hour = ((AConditions.CTime)this.condAddEdit).StartHour;
                this.clkStart.Minute = ((AConditions.CTime)this.condAddEdit).StartMinute;

                this.lblCondTimeEnd = new ALabel();
                this.lblCondTimeEnd.Owner = this;
                this.lblCondTimeEnd.AutoSize = true;
                this.lblCondTimeEnd.Font = stdFont;
                this.lblCondTimeEnd.VAlign = TextVAlignment.Middle;
                this.lblCondTimeEnd.Text = Variables.Languages[84];

                // The end clock is filled from the rule's end hour and minute in the same way.
                this.clkEnd = new AClock();
                this.clkEnd.Owner = this;
                this.clkEnd.Hour = ((AConditions.CTime)this.condAddEdit).EndHour;
                this.clkEnd.Minute = ((AConditions.CTime)this.condAddEdit).EndMinute;
                #endregion

                #region chkMo, chkTu, chkWe, chkTh, chkFr, chkSa, chkSu
                // The fixed date is a Monday. Adding 0 to 6 days and formatting with "ddd" gives
                // the current culture's short day names from Monday to Sunday, in the same order
                // as chkMo to chkSu.
                DateTime dt = new DateTime(2009, 10, 19);
                
                this.chkMo = new ASmallChkBox();
                this.chkMo.Text = dt.ToString("ddd");
                this.chkMo.Checked = ((AConditions.CTime)this.condAddEdit).Mo;

                this.chkTu = new ASmallChkBox();
                this.chkTu.Text = dt.AddDays(1).ToString("ddd");
                this.chkTu.Checked = ((AConditions.CTime)this.condAddEdit).Tu;

                this.chkWe = new ASmallChkBox();
                this.chkWe.Text = dt.AddDays(2).ToString("ddd");
                this.chkWe.Checked = ((AConditions.CTime)this.condAddEdit).We;

                this.chkTh = new ASmallChkBox();
                this.chkTh.Text = dt.AddDays(3).ToString("ddd");
                this.chkTh.Checked = ((AConditions.CTime)this.condAddEdit).Th;

                this.chkFr = new ASmallChkBox();
                this.chkFr.Text = dt.AddDays(4).ToString("ddd");
                this.chkFr.Checked = ((AConditions.CTime)this.condAddEdit).Fr;

                this.chkSa = new ASmallChkBox();
                this.chkSa.Text = dt.AddDays(5).ToString("ddd");
                this.chkSa.Checked = ((AConditions.CTime)this.condAddEdit).Sa;
                
                this.chkSu = new ASmallChkBox();
                this.chkSu.Text = dt.AddDays(6).ToString("ddd");
                this.chkSu.Checked = ((AConditions.CTime)this.condAddEdit).Su;
                #endregion

                // Loaded is set only after every control has been built. If a cast above throws,
                // the flag stays false and the next call builds the controls again from the start.
                this.sCondTime.Loaded = true;
            }
            this.PosCondTime();
        }
        /// <summary>
        /// Does nothing until LoadCondTime has run. It lays out the start row, the end row and a
        /// centred row of seven day boxes, with the shared button bar at the bottom.
        /// </summary>
        private void PosCondTime()
        {
            if (!this.sCondTime.Loaded) { return; }

            this.btnCancelBig.Rectangle = new Rectangle(0, AScale.FullHeight() - 40, 120, 40);
            this.btnOKBig.Rectangle = new Rectangle(AScale.FullWidth() - 120, AScale.FullHeight() - 40, 120, 40);
            this.btnCommonSpacer.Rectangle = new Rectangle((this.btnCancelBig.Left + this.btnCancelBig.Width) / AScale.Ratio, AScale.FullHeight() - 40, AScale.FullWidth() - 240, 40);
            if ((this.btnCancelBig.Left + this.btnCancelBig.Width) < this.btnOKBig.Left)
            {
                this.btnCommonSpacer.Visible = true;
            }
            else
            {
                this.btnCommonSpacer.Visible = false;
            }

            this.sCondTime.Movable.Clear();
            this.sCondTime.Sticky.Clear();

            // This screen has no top strip, so the scrolling area starts at 0 and stops only above
            // the 40-high button bar.
            this.sCondTime.MovableRect = new Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight() - 40);
            this.sCondTime.Sticky.Add(this.btnCancelBig);
            this.sCondTime.Sticky.Add(this.btnOKBig);
            this.sCondTime.Sticky.Add(this.btnCommonSpacer);

            #region lblCondTimeStart, lblCondTimeEnd, clkStart, clkEnd
            // The label's width of FullWidth - 114 leaves room for the clock, which starts at
            // FullWidth - 100 and is 50 wide. With FullWidth 240, the label spans 7 to 133 and the
            // clock spans 140 to 190.
            this.lblCondTimeStart.Rectangle = new Rectangle(7, 10, AScale.FullWidth() - 114, 30);
            this.clkStart.Rectangle = new Rectangle(AScale.FullWidth() - 100, 10, 50, 30);
            this.sCondTime.Movable.Add(this.lblCondTimeStart);
            this.sCondTime.Movable.Add(this.clkStart);

            // The start row is already in Movable at this point, so the end row lands 12 below it.
            // The label and the clock read the same Y because nothing is added between the two
            // reads.
            this.lblCondTimeEnd.Rectangle = new Rectangle(7, (this.sCondTime.GetNextMovableY() / AScale.Ratio) + 12, AScale.FullWidth() - 114, 30);
            this.clkEnd.Rectangle = new Rectangle(AScale.FullWidth() - 100, (this.sCondTime.GetNextMovableY() / AScale.Ratio) + 12, 50, 30);
            this.sCondTime.Movable.Add(this.lblCondTimeEnd);
            this.sCondTime.Movable.Add(this.clkEnd);
            #endregion

            #region chkMo, chkTu, chkWe, chkTh, chkFr, chkSa, chkSu
            // Seven boxes 34 wide take 238 pixels, and half of that is 119, so subtracting 119
            // from the centre centres the row. With FullWidth 240, iTmp is 1 and the boxes run
            // from 1 to 239.
            int iTmp = (AScale.FullWidth() / 2) - 119;
            // All seven rectangles are set before any box is added to Movable. Every box therefore
            // reads the same next Y and sits on one row 15 below the end row.
            this.chkMo.Rectangle = new Rectangle(iTmp, (this.sCondTime.GetNextMovableY() / AScale.Ratio) + 15, 34, 52);
            this.chkTu.Rectangle = new Rectangle(iTmp + 34, (this.sCondTime.GetNextMovableY() / AScale.Ratio) + 15, 34, 52);
            this.chkWe.Rectangle = new Rectangle(iTmp + 68, (this.sCondTime.GetNextMovableY() / AScale.Ratio) + 15, 34, 52);
            this.chkTh.Rectangle = new Rectangle(iTmp + 102, (this.sCondTime.GetNextMovableY() / AScale.Ratio) + 15, 34, 52);
            this.chkFr.Rectangle = new Rectangle(iTmp + 136, (this.sCondTime.GetNextMovableY() / AScale.Ratio) + 15, 34, 52);
            this.chkSa.Rectangle = new Rectangle(iTmp + 170, (this.sCondTime.GetNextMovableY() / AScale.Ratio) + 15, 34, 52);
            this.chkSu.Rectangle = new Rectangle(iTmp + 204, (this.sCondTime.GetNextMovableY() / AScale.Ratio) + 15, 34, 52);
            this.sCondTime.Movable.Add(this.chkMo);
            this.sCondTime.Movable.Add(this.chkTu);
            this.sCondTime.Movable.Add(this.chkWe);
            this.sCondTime.Movable.Add(this.chkTh);
            this.sCondTime.Movable.Add(this.chkFr);
            this.sCondTime.Movable.Add(this.chkSa);
            this.sCondTime.Movable.Add(this.chkSu);
            #endregion

            this.sCondTime.Positioned = true;
        }
        #endregion Time
        #region Appointment
        /// <summary>
        /// sP chooses which of the four tabs to build: 0 is status, 1 is sensitivity, 2 is
        /// categories and 3 is start and end minutes. All four subpages are registered on every
        /// call, whatever sP is. A value outside 0 to 3 builds nothing but still reaches
        /// PosCondAppt.
        /// </summary>
        private void LoadCondAppt(int sP)
        {
            this.pCondAppt.Name = "pCondAppt";
            // Sliding is turned off for this page. The subpages are reached by choosing a tab
            // through sP rather than by sliding.
            this.pCondAppt.AllowSlide = false;
            this.sCondApptStatus.Name = "sCondApptStatus";
            this.sCondApptSens.Name = "sCondApptSens";
            this.sCondApptCat.Name = "sCondApptCat";
            this.sCondApptTimes.Name = "sCondApptTimes";

            if (!this.pCondAppt.Contains("sCondApptStatus"))
            {
                this.pCondAppt.SubPages.Add(this.sCondApptStatus);
            }
            if (!this.pCondAppt.Contains("sCondApptSens"))
            {
                this.pCondAppt.SubPages.Add(this.sCondApptSens);
            }
            if (!this.pCondAppt.Contains("sCondApptCat"))
            {
                this.pCondAppt.SubPages.Add(this.sCondApptCat);
            }
            if (!this.pCondAppt.Contains("sCondApptTimes"))
            {
                this.pCondAppt.SubPages.Add(this.sCondApptTimes);
            }
            if (!this.frmM.Contains("pCondAppt"))
            {
                this.frmM.Pages.Add(this.pCondAppt);
            }
            
            // Each tab is built independently, the first time it is asked for. Opening one tab
            // leaves the others unbuilt until they are requested.
            if (sP == 0)
            {
                if (!this.sCondApptStatus.Loaded)
                {
                    #region Status
                    this.lblCondApptStatus = new ALabel();
                    this.lblCondApptStatus.Owner = this;
                    this.lblCondApptStatus.AutoSize = true;
                    this.lblCondApptStatus.Font = stdFont;
                    this.lblCondApptStatus.Text = Variables.Languages[69];

                    this.chkStatFree = new AChkBox();
                    this.chkStatFree.Owner = this;
                    this.chkStatFree.Text = Variables.Languages[70];
                    // The status checkboxes cast condAddEdit to an appointment rule. The cast
                    // throws if condAddEdit holds another kind of condition.
                    this.chkStatFree.Checked = ((AConditions.CAppt)this.condAddEdit).StatusFree;
                    this.chkStatFree.CheckedChanged += new AChkBox.CheckedChangedHandler(this.chkStatFree_CheckedChanged);

                    this.chkStatTentative = new AChkBox();
                    this.chkStatTentative.Owner = this;
                    this.chkStatTentative.Text = Variables.Languages[71];
                    this.chkStatTentative.Checked = ((AConditions.CAppt)this.condAddEdit).StatusTentative;
                    this.chkStatTentative.CheckedChanged += new AChkBox.CheckedChangedHandler(this.chkStatTentative_CheckedChanged);

                    this.chkStatBusy = new AChkBox();
                    this.chkStatBusy.Owner = this;
                    this.chkStatBusy.Text = Variables.Languages[72];
                    this.chkStatBusy.Checked = ((AConditions.CAppt)this.condAddEdit).StatusBusy;
                    this.chkStatBusy.CheckedChanged += new AChkBox.CheckedChangedHandler(this.chkStatBusy_CheckedChanged);

                    this.chkStatOOF = new AChkBox();
                    this.chkStatOOF.Owner = this;
                    this.chkStatOOF.Text = Variables.Languages[73];
                    this.chkStatOOF.Checked = ((AConditions.CAppt)this.condAddEdit).StatusOOF;
                    this.chkStatOOF.CheckedChanged += new AChkBox.CheckedChangedHandler(this.chkStatOOF_CheckedChanged);

                    // Each switch is visible only while its checkbox is checked, which matches
                    // what the CheckedChanged handlers below do later. The switch's own state is
                    // read from the t-prefixed field of the same name.
                    this.tglStatFree = new ASwitch();
                    this.tglStatFree.Visible = this.chkStatFree.Checked;
                    this.tglStatFree.Checked = ((AConditions.CAppt)this.condAddEdit).tStatusFree;
                    this.tglStatTentative = new ASwitch();
                    this.tglStatTentative.Visible = this.chkStatTentative.Checked;
                    this.tglStatTentative.Checked = ((AConditions.CAppt)this.condAddEdit).tStatusTentative;
                    this.tglStatBusy = new ASwitch();
                    this.tglStatBusy.Visible = this.chkStatBusy.Checked;
                    this.tglStatBusy.Checked = ((AConditions.CAppt)this.condAddEdit).tStatusBusy;
                    this.tglStatOOF = new ASwitch();
                    this.tglStatOOF.Visible = this.chkStatOOF.Checked;
                    this.tglStatOOF.Checked = ((AConditions.CAppt)this.condAddEdit).tStatusOOF;

                    this.sCondApptStatus.Loaded = true;
                    #endregion Status
                }
            }
            else if (sP == 1)
            {
                // The sensitivity tab follows the same checkbox-and-switch pattern as the status
                // tab, using language entries 74 to 78.
                if (!this.sCondApptSens.Loaded)
                {
                    #region Sensitivity
                    this.lblCondApptSens = new ALabel();
                    this.lblCondApptSens.Owner = this;
                    this.lblCondApptSens.AutoSize = true;
                    this.lblCondApptSens.Font = stdFont;
                    this.lblCondApptSens.Text = Variables.Languages[74];

                    this.chkSensNormal = new AChkBox();
                    this.chkSensNormal.Owner = this;
                    this.chkSensNormal.Text = Variables.Languages[75];
                    this.chkSensNormal.Checked = ((AConditions.CAppt)this.condAddEdit).SensNormal;
                    this.chkSensNormal.CheckedChanged += new AChkBox.CheckedChangedHandler(this.chkSensNormal_CheckedChanged);

                    this.chkSensPersonal = new AChkBox();
                    this.chkSensPersonal.Owner = this;
                    this.chkSensPersonal.Text = Variables.Languages[76];
                    this.chkSensPersonal.Checked = ((AConditions.CAppt)this.condAddEdit).SensPersonal;
                    this.chkSensPersonal.CheckedChanged += new AChkBox.CheckedChangedHandler(this.chkSensPersonal_CheckedChanged);

                    this.chkSensPrivate = new AChkBox();
                    this.chkSensPrivate.Owner = this;
                    this.chkSensPrivate.Text = Variables.Languages[77];
                    this.chkSensPrivate.Checked = ((AConditions.CAppt)this.condAddEdit).SensPrivate;
                    this.chkSensPrivate.CheckedChanged += new AChkBox.CheckedChangedHandler(this.chkSensPrivate_CheckedChanged);

                    this.chkSensConfidential = new AChkBox();
                    this.chkSensConfidential.Owner = this;
                    this.chkSensConfidential.Text = Variables.Languages[78];
                    this.chkSensConfidential.Checked = ((AConditions.CAppt)this.condAddEdit).SensConfidential;
                    this.chkSensConfidential.CheckedChanged += new AChkBox.CheckedChangedHandler(this.chkSensConfidential_CheckedChanged);

                    // The same visibility rule applies here: each sensitivity switch starts hidden
                    // unless its checkbox is checked.
                    this.tglSensNormal = new ASwitch();
                    this.tglSensNormal.Visible = this.chkSensNormal.Checked;
                    this.tglSensNormal.Checked = ((AConditions.CAppt)this.condAddEdit).tSensNormal;
                    this.tglSensPersonal = new ASwitch();
                    this.tglSensPersonal.Visible = this.chkSensPersonal.Checked;
                    this.tglSensPersonal.Checked = ((AConditions.CAppt)this.condAddEdit).tSensPersonal;
                    this.tglSensPrivate = new ASwitch();
                    this.tglSensPrivate.Visible = this.chkSensPrivate.Checked;
                    this.tglSensPrivate.Checked = ((AConditions.CAppt)this.condAddEdit).tSensPrivate;
                    this.tglSensConfidential = new ASwitch();
                    this.tglSensConfidential.Visible = this.chkSensConfidential.Checked;
                    this.tglSensConfidential.Checked = ((AConditions.CAppt)this.condAddEdit).tSensConfidential;

                    this.sCondApptSens.Loaded = true;
                    #endregion Sensitivity
                }
            }
            else if (sP == 2)
            {
                // The categories tab creates only its heading label. It has no checkboxes or
                // switches to fill from the rule.
                if (!this.sCondApptCat.Loaded)
                {
                    #region Categories
                    this.lblCondApptCat = new ALabel();
                    this.lblCondApptCat.Owner = this;
                    this.lblCondApptCat.AutoSize = true;
                    this.lblCondApptCat.Font = stdFont;
                    this.lblCondApptCat.Text = Variables.Languages[79];

                    this.sCondApptCat.Loaded = true;
                    #endregion Categories
                }
            }
            else if (sP == 3)
            {
                if (!this.sCondApptTimes.Loaded)
                {
                    #region Start and End
                    this.lblStartBefore = new ALabel();
                    this.lblStartBefore.Owner = this;
                    this.lblStartBefore.AutoSize = true;
                    this.lblStartBefore.Font = stdFont;
                    this.lblStartBefore.Text = Variables.Languages[81];

                    // Both numerics use the range 0 to 999 minutes and start from the rule's
                    // StartMinutes or EndMinutes.
                    this.nmrStartBefore = new ANumeric();
                    this.nmrStartBefore.Owner = this;
                    this.nmrStartBefore.MinValue = 0;
                    this.nmrStartBefore.MaxValue = 999;
                    this.nmrStartBefore.Value = ((AConditions.CAppt)this.condAddEdit).StartMinutes;
                    // Both numerics subscribe to the same shared handlers, so any handler that
                    // needs to know which field changed must tell them apart by sender.
                    this.nmrStartBefore.MouseDown += new AControl.MouseDownHandler(this.nmr_MouseDown);
                    this.nmrStartBefore.MouseUp += new AControl.MouseUpHandler(this.nmr_MouseUp);
                    this.nmrStartBefore.GotFocus += new ANumeric.GotFocusHandler(this.txtBox_GotFocus);
                    this.nmrStartBefore.LostFocus += new ANumeric.LostFocusHandler(this.txtBox_LostFocus);
                    this.nmrStartBefore.ValueChanged += new ANumeric.ValueChangedHandler(this.nmr_ValueChanged);

                    this.lblEndAfter = new ALabel();
                    this.lblEndAfter.Owner = this;
                    this.lblEndAfter.AutoSize = true;
                    this.lblEndAfter.Font = stdFont;
                    this.lblEndAfter.Text = Variables.Languages[82];

                    this.nmrEndAfter = new ANumeric();
                    this.nmrEndAfter.Owner = this;
                    this.nmrEndAfter.MinValue = 0;
                    this.nmrEndAfter.MaxValue = 999;
                    this.nmrEndAfter.Value = ((AConditions.CAppt)this.condAddEdit).EndMinutes;
                    this.nmrEndAfter.MouseDown += new AControl.MouseDownHandler(this.nmr_MouseDown);
                    this.nmrEndAfter.MouseUp += new AControl.MouseUpHandler(this.nmr_MouseUp);
                    this.nmrEndAfter.GotFocus += new ANumeric.GotFocusHandler(this.txtBox_GotFocus);
                    this.nmrEndAfter.LostFocus += new ANumeric.LostFocusHandler(this.txtBox_LostFocus);
                    this.nmrEndAfter.ValueChanged += new ANumeric.ValueChangedHandler(this.nmr_ValueChanged);

                    this.sCondApptTimes.Loaded = true;
                    #endregion Start and End
                }
            }

            // The same sP is passed on, so only the tab that was just prepared is laid out.
            this.PosCondAppt(sP);
        }

        /// <summary>
        /// This handler and the seven after it use one pattern. Each shows or hides the switch
        /// paired with its checkbox, then repaints only that tab's scrolling area.
        /// </summary>
        private void chkSensConfidential_CheckedChanged(object sender)
        {
            this.tglSensConfidential.Visible = this.chkSensConfidential.Checked;
            this.Invalidate(this.sCondApptSens.MovableRect);
        }
        private void chkSensPrivate_CheckedChanged(object sender)
        {
            this.tglSensPrivate.Visible = this.chkSensPrivate.Checked;
            this.Invalidate(this.sCondApptSens.MovableRect);
        }
        private void chkSensPersonal_CheckedChanged(object sender)
        {
            this.tglSensPersonal.Visible = this.chkSensPersonal.Checked;
            this.Invalidate(this.sCondApptSens.MovableRect);
        }
        private void chkSensNormal_CheckedChanged(object sender)
        {
            this.tglSensNormal.Visible = this.chkSensNormal.Checked;
            this.Invalidate(this.sCondApptSens.MovableRect);
        }
        
        /// <summary>
        /// The status handlers repaint sCondApptStatus's area, and the sensitivity handlers above
        /// repaint sCondApptSens's area.
        /// </summary>
        private void chkStatOOF_CheckedChanged(object sender)
        {
            this.tglStatOOF.Visible = this.chkStatOOF.Checked;
            this.Invalidate(this.sCondApptStatus.MovableRect);
        }
        private void chkStatBusy_CheckedChanged(object sender)
        {
            this.tglStatBusy.Visible = this.chkStatBusy.Checked;
            this.Invalidate(this.sCondApptStatus.MovableRect);
        }
        private void chkStatTentative_CheckedChanged(object sender)
        {
            this.tglStatTentative.Visible = this.chkStatTentative.Checked;
            this.Invalidate(this.sCondApptStatus.MovableRect);
        }
        private void chkStatFree_CheckedChanged(object sender)
        {
            this.tglStatFree.Visible = this.chkStatFree.Checked;
            this.Invalidate(this.sCondApptStatus.MovableRect);
        }
        #endregion Appointment
        #endregion frmAddCondition
        #endregion
	}
}

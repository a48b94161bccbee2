/*
 * Lays out one sub-page of the profile add/edit pager, chosen by its index, in screen units that
 * AScale converts. The bottom button bar is placed again on every call. Each sub-page's own
 * controls are placed only while that sub-page's Positioned flag is false, and the flag is set
 * once the call ends. Controls are split into Sticky ones, which stay put, and Movable ones, which
 * sit inside the sub-page's MovableRect. Many rows take their top from GetNextMovableY, so a row
 * appears below whatever was added to Movable before it. That makes the order of Rectangle
 * assignments and Add calls part of the layout.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using ACtrls;
using Microsoft.WindowsMobile.PocketOutlook;
using System.IO;
using Microsoft.Win32;
namespace GProfile
{
	public partial class frmMain : System.Windows.Forms.Form
	{
        /// <summary>
        /// Places the controls of sub-page sP in pAddEdit. It does nothing until that sub-page is
        /// Loaded. Each branch below runs only for the matching SubpageID and only while that
        /// page's Positioned is false. After the call, Positioned is true for sP whether or not a
        /// branch ran, so later calls for that page only move the shared bottom bar. To lay out a
        /// page again, its Positioned flag must be cleared first.
        /// </summary>
        private void PosAddEdit(int sP) {
            // Returning here skips the final step as well, so a page that is not yet loaded stays
            // unpositioned and is laid out on a later call.
            if (!((ASubPage)pAddEdit.SubPages[sP]).Loaded) {
                return;
            }

            // The big buttons are only placed on first run. btnRightBig and btnOKBig get the same
            // rectangle in the right-hand corner, so a page shows one or the other, and
            // btnCancelBig takes the left corner.
            if (this.FirstRun) {
                btnRightBig.Rectangle = new Rectangle(AScale.FullWidth() - 120, AScale.FullHeight() - 40, 120, 40);
                btnCancelBig.Rectangle = new Rectangle(0, AScale.FullHeight() - 40, 120, 40);
                btnOKBig.Rectangle = new Rectangle(AScale.FullWidth() - 120, AScale.FullHeight() - 40, 120, 40);
            }

            // The normal bar is four 60-wide buttons, 40 high, along the bottom edge. Left and
            // Cancel sit at 0 and 60, and OK and Right sit at width-120 and width-60. These are
            // reset on every call because they are shared by all sub-pages.
            btnLeft.Rectangle = new Rectangle(0, AScale.FullHeight() - 40, 60, 40);
            btnCancel.Rectangle = new Rectangle(60, AScale.FullHeight() - 40, 60, 40);
            btnOK.Rectangle = new Rectangle(AScale.FullWidth() - 120, AScale.FullHeight() - 40, 60, 40);
            btnRight.Rectangle = new Rectangle(AScale.FullWidth() - 60, AScale.FullHeight() - 40, 60, 40);
            // The spacer fills the gap between Cancel's right edge and OK's left edge, which is
            // FullWidth-240 wide. Cancel's right edge is read back from a control in scaled units,
            // so it is divided by AScale.Ratio before it is passed in as an unscaled rectangle
            // value. For a width of 320, the spacer runs from 120 and is 80 wide.
            btnCommonSpacer.Rectangle = new Rectangle((btnCancel.Left + btnCancel.Width) / AScale.Ratio, AScale.FullHeight() - 40, AScale.FullWidth() - 240, 40);

            // Both sides of this test are scaled control coordinates. When the screen is 240 or
            // narrower, Cancel's right edge (120) reaches OK's left edge (width-120), the spacer
            // has no room, and it is hidden.
            if (btnCancel.Left + btnCancel.Width >= btnOK.Left) {
                btnCommonSpacer.Visible = false;
            } else {
                btnCommonSpacer.Visible = true;
            }

           

            // The conditions page keeps its existing Movable items, which are AConditionItem rows.
            // Only the Sticky list is rebuilt, and the rows are restacked, so the conditions
            // already added survive the layout.
            if (sP == pAddEdit.SubpageID("sConditions") && !sConditions.Positioned) {
                this.sConditions.Sticky.Clear();
                // MovableRect runs from just under the title label at 32 down to FullHeight-100.
                // The Add/Edit/Remove row sits there, above the 40-high bottom bar. This page adds
                // the four small bottom buttons even on first run.
                this.sConditions.MovableRect = new Rectangle(0, 32, AScale.FullWidth(), AScale.FullHeight() - 132);

                this.sConditions.Sticky.Add(this.btnLeft);
                this.sConditions.Sticky.Add(this.btnCancel);
                this.sConditions.Sticky.Add(this.btnOK);
                this.sConditions.Sticky.Add(this.btnRight);
                this.sConditions.Sticky.Add(this.btnCommonSpacer);

                // Add, Edit and Remove are each 56 wide and are centred as a group from width/2-84
                // to width/2+84. For a width of 240 they start at 36, 92 and 148. The same three
                // buttons are shared with the program, close and call-filter pages, which set
                // identical rectangles.
                this.btnAdd.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 28 - 56, AScale.FullHeight() - 100, 56, 40);
                this.btnEdit.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 28, AScale.FullHeight() - 100, 56, 40);
                this.btnRemove.Rectangle = new Rectangle(AScale.FullWidth() / 2 + 28, AScale.FullHeight() - 100, 56, 40);

                this.sConditions.Sticky.Add(this.btnAdd);
                this.sConditions.Sticky.Add(this.btnEdit);
                this.sConditions.Sticky.Add(this.btnRemove);

                this.lblConditions.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 7, 25);

                this.sConditions.Sticky.Add(this.lblConditions);

                // Each condition row is 48 high and stacked from MovableRect.Top. With Top at 32,
                // the rows start at 32, 80, 128 and so on. The foreach casts every Movable entry
                // to AConditionItem, so nothing else may be put in this list.
                int i = 0;
                foreach (AConditionItem c in this.sConditions.Movable) {
                    c.Rectangle = new Rectangle(0, this.sConditions.MovableRect.Top / AScale.Ratio + i * 48, AScale.FullWidth(), 48);
                    i++;
                }

                this.sConditions.Sticky.Add(this.pgsPages);
            } else if (sP == pAddEdit.SubpageID("sName") && !sName.Positioned) {
                // The icon grid is rebuilt from disk each time this page is laid out. The old
                // AIcon objects are disposed before the lists are cleared, so their resources are
                // released rather than left to the list.
                foreach (AIcon i in this.sName.Movable) {
                    i.Dispose();
                }
                this.sName.Movable.Clear();
                this.sName.Sticky.Clear();

                // On first run, this page shows only the big Right and Cancel buttons. Otherwise
                // it shows the four-button bar. The spacer and page indicator are added in both
                // cases.
                if (this.FirstRun) {
                    this.sName.Sticky.Add(this.btnRightBig);
                    this.sName.Sticky.Add(this.btnCancelBig);
                } else {
                    this.sName.Sticky.Add(this.btnLeft);
                    this.sName.Sticky.Add(this.btnCancel);
                    this.sName.Sticky.Add(this.btnOK);
                    this.sName.Sticky.Add(this.btnRight);
                }

                this.sName.Sticky.Add(this.btnCommonSpacer);
                this.sName.Sticky.Add(this.pgsPages);

                this.lblName.Rectangle = new System.Drawing.Rectangle(7, 7, AScale.FullWidth() - 7, 25);
                this.sName.Sticky.Add(this.lblName);

                this.txtName.Rectangle = new Rectangle(28, 32, AScale.FullWidth() - 56, 30);
                this.sName.Sticky.Add(this.txtName);

                this.lblIcon.Rectangle = new System.Drawing.Rectangle(7, 68, AScale.FullWidth() - 7, 25);
                this.sName.Sticky.Add(this.lblIcon);

                // The icon grid area starts at 93, under the "icon" label, and leaves 55 at the
                // bottom for the button bar.
                this.sName.MovableRect = new Rectangle(0, 93, AScale.FullWidth(), AScale.FullHeight() - 93 - 55);

                // The file names are copied into an ArrayList so they can be sorted. If the sort
                // throws, the catch keeps the unsorted order.
                ArrayList xx = new ArrayList();

                foreach (string bb in Functions.GetFiles(Functions.StartupPath + "\\icons", "*.png")) {
                    xx.Add(bb);
                }
                try {
                    xx.Sort();
                } catch {}
                

                // Each file is loaded inside its own try. A file whose name lacks a dot after the
                // last backslash, or whose PNG fails to load, is skipped without stopping the
                // others.
                foreach (string bb in xx) {
                    try {
                        // The icon's Name is the file name, lower-cased, up to its first dot. For
                        // "\icons\Home.png" the name is "home"; a dot in a folder name is not
                        // counted.
                        AIcon a = new AIcon(bb.Remove(0, bb.LastIndexOf("\\") + 1));
                        a.Name = bb.ToLower().Substring(bb.LastIndexOf("\\") + 1, bb.IndexOf(".", bb.LastIndexOf("\\")) - bb.LastIndexOf("\\") - 1);
                        a.Icon = ASkin.PNGFromFile(bb);

                        // Icons flow left to right. Each one starts at the previous icon's right
                        // edge and top, both converted back to unscaled units.
                        if (sName.Movable.Count > 0) {
                            a.Left = (((AIcon)sName.Movable[sName.Movable.Count - 1]).Left + ((AIcon)sName.Movable[sName.Movable.Count - 1]).Width) / AScale.Ratio;
                            a.Top = ((AIcon)sName.Movable[sName.Movable.Count - 1]).Top / AScale.Ratio;

                            // The overflow test compares scaled values, hence AScale.Scale on
                            // FullWidth. An icon that would pass the right edge wraps to x 0 on
                            // the next free row below the icons already added.
                            if (a.Left + a.Width > AScale.Scale(AScale.FullWidth())) {
                                a.Left = 0;
                                a.Top = this.sName.GetNextMovableY() / AScale.Ratio;
                            }
                        } else {
                            // The first icon starts at the left edge of the first free row in
                            // MovableRect.
                            a.Left = 0;
                            a.Top = this.sName.GetNextMovableY() / AScale.Ratio;
                        }

                        // Tapping an icon goes to AIcon_MouseUp. The handler is attached again for
                        // each icon created, so each is wired once, because the old icons were
                        // disposed.
                        a.MouseUp += new AControl.MouseUpHandler(AIcon_MouseUp);

                        // The icon whose name matches the profile's Icon, ignoring case, starts
                        // selected. If nothing matches, no icon is selected.
                        if (a.Name.ToLower() == this.profAddEdit.Icon.ToLower())
                            a.Selected = true;

                        sName.Movable.Add(a);
                    } catch {}
                }


            } else if (sP == pAddEdit.SubpageID("sVolume") && !this.sVolume.Positioned) {
                // Unlike the list pages, the volume page clears both lists and re-adds its fixed
                // controls in order. The order of the Add calls sets the vertical order of the
                // rows.
                this.sVolume.Movable.Clear();
                this.sVolume.Sticky.Clear();

                this.sVolume.MovableRect = new Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight() - 55);

                if (this.FirstRun) {
                    this.sVolume.Sticky.Add(this.btnRightBig);
                    this.sVolume.Sticky.Add(this.btnCancelBig);
                } else {
                    this.sVolume.Sticky.Add(this.btnLeft);
                    this.sVolume.Sticky.Add(this.btnCancel);
                    this.sVolume.Sticky.Add(this.btnOK);
                    this.sVolume.Sticky.Add(this.btnRight);
                }

                this.sVolume.Sticky.Add(this.btnCommonSpacer);
                this.sVolume.Sticky.Add(this.pgsPages);

                this.lblVolume.Rectangle = new System.Drawing.Rectangle(7, 7, AScale.FullWidth() - 7, 22);
                this.sVolume.Movable.Add(this.lblVolume);

                // The three mode checkboxes, each 80 wide, form one row centred at width/2, from
                // width/2-120 to width/2+120. All three read GetNextMovableY before any of them is
                // added, so they share one top. Adding one before placing the next would push the
                // rest down a row.
                this.chkNormal.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 40 - 80, this.sVolume.GetNextMovableY() / AScale.Ratio, 80, 98);
                this.chkMute.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 40, this.sVolume.GetNextMovableY() / AScale.Ratio, 80, 98);
                this.chkVibration.Rectangle = new Rectangle(AScale.FullWidth() / 2 + 40, this.sVolume.GetNextMovableY() / AScale.Ratio, 80, 98);
                this.sVolume.Movable.Add(this.chkNormal);
                this.sVolume.Movable.Add(this.chkMute);
                this.sVolume.Movable.Add(this.chkVibration);

                // Small offsets such as +3 and -3 nudge each row against the row above. That row
                // is found through GetNextMovableY after the previous control was added.
                this.lblSystemVolume.Rectangle = new Rectangle(7, this.sVolume.GetNextMovableY() / AScale.Ratio + 3, AScale.FullWidth() - 28, 22);
                this.sVolume.Movable.Add(this.lblSystemVolume);

                // The two sliders are 167 wide and start at width/2-73, so both sit at the same
                // horizontal position.
                this.sldVolume.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 73, this.sVolume.GetNextMovableY() / AScale.Ratio - 3, 167, 31);
                this.sVolume.Movable.Add(this.sldVolume);

                this.lblRingerVolume.Rectangle = new Rectangle(7, this.sVolume.GetNextMovableY() / AScale.Ratio + 6, AScale.FullWidth() - 28, 22);
                this.sVolume.Movable.Add(this.lblRingerVolume);

                this.sldRinger.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 73, this.sVolume.GetNextMovableY() / AScale.Ratio - 3, 167, 31);
                this.sVolume.Movable.Add(this.sldRinger);


            } else if (sP == pAddEdit.SubpageID("sConnectivity") && !this.sConnectivity.Positioned) {
                // The connectivity page is rebuilt from scratch. Each row pairs a checkbox
                // covering about two thirds of the width with a 45-wide toggle at width-55.
                this.sConnectivity.Movable.Clear();
                this.sConnectivity.Sticky.Clear();

                this.sConnectivity.MovableRect = new Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight() - 55);

                if (this.FirstRun) {
                    this.sConnectivity.Sticky.Add(this.btnRightBig);
                    this.sConnectivity.Sticky.Add(this.btnCancelBig);
                } else {
                    this.sConnectivity.Sticky.Add(this.btnLeft);
                    this.sConnectivity.Sticky.Add(this.btnCancel);
                    this.sConnectivity.Sticky.Add(this.btnOK);
                    this.sConnectivity.Sticky.Add(this.btnRight);
                }

                this.sConnectivity.Sticky.Add(this.btnCommonSpacer);
                this.sConnectivity.Sticky.Add(this.pgsPages);

                this.lblConnectivity.Rectangle = new System.Drawing.Rectangle(7, 7, AScale.FullWidth() - 7, 25);

                this.sConnectivity.Movable.Add(this.lblConnectivity);

                // The checkbox and toggle of a row both read GetNextMovableY before either is
                // added, so they share one top. The same holds for the Bluetooth, phone and data
                // rows below.
                this.chkWifi.Rectangle = new Rectangle(14, this.sConnectivity.GetNextMovableY() / AScale.Ratio - 2, 2 * AScale.FullWidth() / 3 - 5, 44);
                this.tglWifi.Rectangle = new Rectangle(AScale.FullWidth() - 55, this.sConnectivity.GetNextMovableY() / AScale.Ratio - 2, 45, 44);
                
                this.sConnectivity.Movable.Add(this.chkWifi);
                this.sConnectivity.Movable.Add(this.tglWifi);


                this.chkBT.Rectangle = new Rectangle(14, this.sConnectivity.GetNextMovableY() / AScale.Ratio - 2, 2 * AScale.FullWidth() / 3 - 5, 44);
                this.tglBT.Rectangle = new Rectangle(AScale.FullWidth() - 55, this.sConnectivity.GetNextMovableY() / AScale.Ratio - 2, 45, 44);

                this.sConnectivity.Movable.Add(this.chkBT);
                this.sConnectivity.Movable.Add(this.tglBT);

                // The Bluetooth visibility row is added only when one of its two buttons is
                // visible. Otherwise none of its three controls enter Movable, and the phone row
                // moves up into that space.
                if (this.btnBTInvisible.Visible || this.btnBTVisible.Visible) {
                    this.lblBTVisible.Rectangle = new Rectangle(59, this.sConnectivity.GetNextMovableY() / AScale.Ratio + 2, AScale.FullWidth() - 114, 36);
                    // The visible and invisible buttons get the same rectangle and are both added,
                    // so whichever one is shown takes that slot.
                    this.btnBTVisible.Rectangle = new Rectangle(AScale.FullWidth() - 55, this.sConnectivity.GetNextMovableY() / AScale.Ratio + 2, 45, 36);
                    this.btnBTInvisible.Rectangle = new Rectangle(AScale.FullWidth() - 55, this.sConnectivity.GetNextMovableY() / AScale.Ratio + 2, 45, 36);

                    this.sConnectivity.Movable.Add(this.lblBTVisible);
                    this.sConnectivity.Movable.Add(this.btnBTVisible);
                    this.sConnectivity.Movable.Add(this.btnBTInvisible);
                }

                this.chkPhone.Rectangle = new Rectangle(14, this.sConnectivity.GetNextMovableY() / AScale.Ratio - 2, 2 * AScale.FullWidth() / 3 - 5, 44);
                this.tglPhone.Rectangle = new Rectangle(AScale.FullWidth() - 55, this.sConnectivity.GetNextMovableY() / AScale.Ratio - 2, 45, 44);

                this.sConnectivity.Movable.Add(this.chkPhone);
                this.sConnectivity.Movable.Add(this.tglPhone);

                this.chkData.Rectangle = new Rectangle(14, this.sConnectivity.GetNextMovableY() / AScale.Ratio - 2, 2 * AScale.FullWidth() / 3 - 5, 44);
                this.tglData.Rectangle = new Rectangle(AScale.FullWidth() - 55, this.sConnectivity.GetNextMovableY() / AScale.Ratio - 2, 45, 44);

                this.sConnectivity.Movable.Add(this.chkData);
                this.sConnectivity.Movable.Add(this.tglData);

            } else if (sP == pAddEdit.SubpageID("sProgram") && !this.sProgram.Positioned) {
                // Like the conditions page, this keeps the existing ALaunchItem rows in Movable
                // and rebuilds only the Sticky controls.
                this.sProgram.Sticky.Clear();
                this.sProgram.MovableRect = new Rectangle(0, 32, AScale.FullWidth(), AScale.FullHeight() - 132);

                if (this.FirstRun) {
                    this.sProgram.Sticky.Add(this.btnRightBig);
                    this.sProgram.Sticky.Add(this.btnCancelBig);
                } else {
                    this.sProgram.Sticky.Add(this.btnLeft);
                    this.sProgram.Sticky.Add(this.btnCancel);
                    this.sProgram.Sticky.Add(this.btnOK);
                    this.sProgram.Sticky.Add(this.btnRight);
                }

                this.sProgram.Sticky.Add(this.btnCommonSpacer);

                this.btnAdd.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 28 - 56, AScale.FullHeight() - 100, 56, 40);
                this.btnEdit.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 28, AScale.FullHeight() - 100, 56, 40);
                this.btnRemove.Rectangle = new Rectangle(AScale.FullWidth() / 2 + 28, AScale.FullHeight() - 100, 56, 40);

                this.sProgram.Sticky.Add(this.btnAdd);
                this.sProgram.Sticky.Add(this.btnEdit);
                this.sProgram.Sticky.Add(this.btnRemove);

                this.sProgram.Sticky.Add(this.pgsPages);

                this.lblProgram.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 7, 25);

                this.sProgram.Sticky.Add(this.lblProgram);

                // Launch rows are 35 high and stacked from MovableRect.Top at 32, so they start at
                // 32, 67, 102 and so on. Every Movable entry must be an ALaunchItem for this cast
                // to succeed.
                int i = 0;
                foreach (ALaunchItem l in this.sProgram.Movable) {
                    l.Rectangle = new Rectangle(0, this.sProgram.MovableRect.Top / AScale.Ratio + i * 35, AScale.FullWidth(), 35);
                    i++;
                }
            } else if (sP == pAddEdit.SubpageID("sClose") && !this.sClose.Positioned) {
                // The close-list page follows the same pattern as the program page. The existing
                // ACloseItem rows are kept, the Sticky controls and the shared Add/Edit/Remove row
                // are rebuilt, and the rows are restacked.
                this.sClose.Sticky.Clear();
                this.sClose.MovableRect = new System.Drawing.Rectangle(0, 32, AScale.FullWidth(), AScale.FullHeight() - 132);

                if (this.FirstRun) {
                    this.sClose.Sticky.Add(this.btnRightBig);
                    this.sClose.Sticky.Add(this.btnCancelBig);
                } else {
                    this.sClose.Sticky.Add(this.btnLeft);
                    this.sClose.Sticky.Add(this.btnCancel);
                    this.sClose.Sticky.Add(this.btnOK);
                    this.sClose.Sticky.Add(this.btnRight);
                }

                this.sClose.Sticky.Add(this.btnCommonSpacer);

                this.btnAdd.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 28 - 56, AScale.FullHeight() - 100, 56, 40);
                this.btnEdit.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 28, AScale.FullHeight() - 100, 56, 40);
                this.btnRemove.Rectangle = new Rectangle(AScale.FullWidth() / 2 + 28, AScale.FullHeight() - 100, 56, 40);

                this.sClose.Sticky.Add(this.btnAdd);
                this.sClose.Sticky.Add(this.btnEdit);
                this.sClose.Sticky.Add(this.btnRemove);
                this.sClose.Sticky.Add(this.pgsPages);
                this.lblClose.Rectangle = new System.Drawing.Rectangle(7, 7, AScale.FullWidth() - 7, 25);

                this.sClose.Sticky.Add(this.lblClose);

                // Close rows are restacked 35 high from the top of MovableRect, in the order they
                // sit in Movable.
                int i = 0;

                foreach (ACloseItem l in this.sClose.Movable) {
                    l.Rectangle = new System.Drawing.Rectangle(0, this.sClose.MovableRect.Top / AScale.Ratio + i * 35, AScale.FullWidth(), 35);
                    i++;
                }
            } else if (sP == pAddEdit.SubpageID("sReminders") && !sReminders.Positioned) {
                // The reminders page is rebuilt from scratch with two-column rows. Each checkbox
                // in a row is half the screen wide, and both halves read GetNextMovableY before
                // either is added.
                this.sReminders.Movable.Clear();
                this.sReminders.Sticky.Clear();

                this.sReminders.MovableRect = new System.Drawing.Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight() - 55);

                if (this.FirstRun) {
                    this.sReminders.Sticky.Add(this.btnRightBig);
                    this.sReminders.Sticky.Add(this.btnCancelBig);
                } else {
                    this.sReminders.Sticky.Add(this.btnLeft);
                    this.sReminders.Sticky.Add(this.btnCancel);
                    this.sReminders.Sticky.Add(this.btnOK);
                    this.sReminders.Sticky.Add(this.btnRight);
                }

                this.sReminders.Sticky.Add(this.btnCommonSpacer);
                this.sReminders.Sticky.Add(this.pgsPages);

                this.lblReminders.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 14, 25);

                this.sReminders.Movable.Add(this.lblReminders);

                this.chkSMS.Rectangle = new Rectangle(0, this.sReminders.GetNextMovableY() / AScale.Ratio - 8, AScale.FullWidth() / 2, 44);
                this.chkMMS.Rectangle = new Rectangle(AScale.FullWidth() / 2, this.sReminders.GetNextMovableY() / AScale.Ratio - 8, AScale.FullWidth() / 2, 44);

                this.sReminders.Movable.Add(this.chkSMS);
                this.sReminders.Movable.Add(this.chkMMS);

                this.chkEMails.Rectangle = new Rectangle(0, this.sReminders.GetNextMovableY() / AScale.Ratio - 8, AScale.FullWidth() / 2, 44);
                this.chkCalls.Rectangle = new Rectangle(AScale.FullWidth() / 2, this.sReminders.GetNextMovableY() / AScale.Ratio - 8, AScale.FullWidth() / 2, 44);

                this.sReminders.Movable.Add(this.chkEMails);
                this.sReminders.Movable.Add(this.chkCalls);

                // The interval selector is inset 15 on each side and is 30 high, a shorter row
                // than the 44-high checkboxes around it.
                this.tglRemindersEvery.Rectangle = new Rectangle(15, this.sReminders.GetNextMovableY() / AScale.Ratio - 5, AScale.FullWidth() - 30, 30);
                // The index is written back to itself, which runs the SelectedIndex setter again
                // now that the control has its new rectangle. The selection itself does not
                // change.
                this.tglRemindersEvery.SelectedIndex = this.tglRemindersEvery.SelectedIndex;

                this.sReminders.Movable.Add(this.tglRemindersEvery);

                this.chkVibrate.Rectangle = new Rectangle(0, this.sReminders.GetNextMovableY() / AScale.Ratio - 3, AScale.FullWidth(), 44);

                this.sReminders.Movable.Add(this.chkVibrate);

                this.chkSoundfile.Rectangle = new Rectangle(0, this.sReminders.GetNextMovableY() / AScale.Ratio - 4, AScale.FullWidth(), 44);

                this.sReminders.Movable.Add(this.chkSoundfile);

                // The sound-file box and its 45-wide browse button share one row. The box ends at
                // width-56 and the button starts at width-52.
                this.txtSoundfile.Rectangle = new Rectangle(14, this.sReminders.GetNextMovableY() / AScale.Ratio - 3, AScale.FullWidth() - 70, 30);
                this.btnBrowseSoundfile.Rectangle = new Rectangle(AScale.FullWidth() - 52, this.sReminders.GetNextMovableY() / AScale.Ratio - 3, 45, 30);

                this.sReminders.Movable.Add(this.txtSoundfile);
                this.sReminders.Movable.Add(this.btnBrowseSoundfile);


            } else if (sP == pAddEdit.SubpageID("sNotifications") && !sNotifications.Positioned) {
                // The notifications page is rebuilt from scratch. Which controls pick the ring
                // tone and the play sound depends on Variables.NotificationBrowser: a drop-down
                // when it is false, or a text box with a browse button when it is true.
                this.sNotifications.Movable.Clear();
                this.sNotifications.Sticky.Clear();

                this.sNotifications.MovableRect = new System.Drawing.Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight() - 55);

                if (this.FirstRun) {
                    this.sNotifications.Sticky.Add(this.btnRightBig);
                    this.sNotifications.Sticky.Add(this.btnCancelBig);
                } else {
                    this.sNotifications.Sticky.Add(this.btnLeft);
                    this.sNotifications.Sticky.Add(this.btnCancel);
                    this.sNotifications.Sticky.Add(this.btnOK);
                    this.sNotifications.Sticky.Add(this.btnRight);
                }

                this.sNotifications.Sticky.Add(this.btnCommonSpacer);
                this.sNotifications.Sticky.Add(this.pgsPages);

                this.lblNotifications.Rectangle = new System.Drawing.Rectangle(7, 7, AScale.FullWidth() - 7, 25);

                this.sNotifications.Movable.Add(this.lblNotifications);

                this.chkChangeEvent.Rectangle = new System.Drawing.Rectangle(14, this.sNotifications.GetNextMovableY() / AScale.Ratio, AScale.FullWidth() - 16, 44);
                this.sNotifications.Movable.Add(this.chkChangeEvent);

                this.drpNotifications.Rectangle = new System.Drawing.Rectangle(28, this.sNotifications.GetNextMovableY() / AScale.Ratio, AScale.FullWidth() - 56, 30);
                this.sNotifications.Movable.Add(this.drpNotifications);

                // The ring-type label, ring-type drop-down, ring-tone label and tone picker are
                // chained by each control's Bottom rather than by GetNextMovableY. None of them is
                // added to Movable until further down.
                this.lblRingType.Rectangle = new System.Drawing.Rectangle(28, this.sNotifications.GetNextMovableY() / AScale.Ratio + 5, AScale.FullWidth() - 56, 20);

                this.drpRingType.Rectangle = new System.Drawing.Rectangle(28, this.lblRingType.Bottom / AScale.Ratio, AScale.FullWidth() - 56, 30);

                this.lblRingTone.Rectangle = new System.Drawing.Rectangle(28, this.drpRingType.Bottom / AScale.Ratio + 5, AScale.FullWidth() - 56, 20);

                // With the browser option, the text box is width-105 wide from 28, and the 45-wide
                // button starts at width-73. Both end at width-28, the same right edge as the
                // drop-down. For a width of 240, the box spans 28 to 163 and the button spans 167
                // to 212.
                if (!Variables.NotificationBrowser) {
                    this.drpRingTone.Rectangle = new System.Drawing.Rectangle(28, this.lblRingTone.Bottom / AScale.Ratio, AScale.FullWidth() - 56, 30);
                } else {
                    this.txtNotRingTone.Rectangle = new System.Drawing.Rectangle(28, this.lblRingTone.Bottom / AScale.Ratio, AScale.FullWidth() - 60 - 45, 30);
                    this.btnNotBrowseRingTone.Rectangle = new System.Drawing.Rectangle(AScale.FullWidth() - 28 - 45, this.lblRingTone.Bottom / AScale.Ratio, 45, 30);
                }

                // This reads GetNextMovableY while Movable still holds only the title,
                // chkChangeEvent and drpNotifications. That is the same value lblRingType's top
                // was taken from.
                this.chkEventPlaySound.Rectangle = new System.Drawing.Rectangle(14, this.sNotifications.GetNextMovableY() / AScale.Ratio + 5, AScale.FullWidth() - 28, 44);

                // The vibrate checkbox goes under whichever play-sound control is in use, the
                // drop-down or the text box, because the two have different rectangles.
                if (!Variables.NotificationBrowser) {
                    this.drpPlaySound.Rectangle = new System.Drawing.Rectangle(28, this.chkEventPlaySound.Bottom / AScale.Ratio, AScale.FullWidth() - 56, 30);
                    this.chkEventVibrate.Rectangle = new System.Drawing.Rectangle(14, this.drpPlaySound.Bottom / AScale.Ratio + 5, AScale.FullWidth() - 28, 44);
                } else {
                    this.txtNotPlaySound.Rectangle = new System.Drawing.Rectangle(28, this.chkEventPlaySound.Bottom / AScale.Ratio, AScale.FullWidth() - 60 - 45, 30);
                    this.btnNotBrowsePlaySound.Rectangle = new System.Drawing.Rectangle(AScale.FullWidth() - 28 - 45, this.chkEventPlaySound.Bottom / AScale.Ratio, 45, 30);
                    this.chkEventVibrate.Rectangle = new System.Drawing.Rectangle(14, this.txtNotPlaySound.Bottom / AScale.Ratio + 5, AScale.FullWidth() - 28, 44);
                }

                // The Add order here sets the order in Movable. Only the controls for the active
                // NotificationBrowser mode are added, so the unused picker controls are left out
                // of this page.
                this.sNotifications.Movable.Add(this.lblRingType);
                this.sNotifications.Movable.Add(this.drpRingType);
                this.sNotifications.Movable.Add(this.lblRingTone);
                if (!Variables.NotificationBrowser) {
                    this.sNotifications.Movable.Add(this.drpRingTone);
                } else {
                    this.sNotifications.Movable.Add(this.txtNotRingTone);
                    this.sNotifications.Movable.Add(this.btnNotBrowseRingTone);
                }
                this.sNotifications.Movable.Add(this.chkEventPlaySound);
                if (!Variables.NotificationBrowser) {
                    this.sNotifications.Movable.Add(this.drpPlaySound);
                } else {
                    this.sNotifications.Movable.Add(this.txtNotPlaySound);
                    this.sNotifications.Movable.Add(this.btnNotBrowsePlaySound);
                }
                this.sNotifications.Movable.Add(this.chkEventVibrate);
                // As on the reminders page, each SelectedIndex is assigned to itself after the
                // resize, so the setter runs again without changing the value. The drop-downs that
                // are not added in browser mode are skipped.
                if (!Variables.NotificationBrowser) {
                    this.drpPlaySound.SelectedIndex = this.drpPlaySound.SelectedIndex;
                }
                if (!Variables.NotificationBrowser) {
                    this.drpRingTone.SelectedIndex = this.drpRingTone.SelectedIndex;
                }
                this.drpRingType.SelectedIndex = this.drpRingType.SelectedIndex;
                this.drpNotifications.SelectedIndex = this.drpNotifications.SelectedIndex;
            } else if (sP == pAddEdit.SubpageID("sCallFilter") && !sCallFilter.Positioned) {
                // The call-filter page keeps its existing AContactItem rows and rebuilds only the
                // Sticky controls. Its MovableRect starts at 67, leaving room for the title label
                // and the 30-high filter drop-down at 32.
                this.sCallFilter.Sticky.Clear();

                this.sCallFilter.MovableRect = new System.Drawing.Rectangle(0, 67, AScale.FullWidth(), AScale.FullHeight() - 167);

                // On first run, the right-hand big button depends on ABacklight.Supported():
                // btnRightBig when it returns true, btnOKBig when it returns false. Both share one
                // rectangle, so the layout does not change, only which button is shown.
                if (this.FirstRun) {
                    if (ABacklight.Supported()) {
                        this.sCallFilter.Sticky.Add(this.btnRightBig);
                        this.sCallFilter.Sticky.Add(this.btnCancelBig);
                    } else {
                        this.sCallFilter.Sticky.Add(this.btnOKBig);
                        this.sCallFilter.Sticky.Add(this.btnCancelBig);
                    }
                } else {
                    this.sCallFilter.Sticky.Add(this.btnLeft);
                    this.sCallFilter.Sticky.Add(this.btnCancel);
                    this.sCallFilter.Sticky.Add(this.btnOK);
                    this.sCallFilter.Sticky.Add(this.btnRight);
                }

                this.sCallFilter.Sticky.Add(this.btnCommonSpacer);

                this.btnAdd.Rectangle = new System.Drawing.Rectangle(AScale.FullWidth() / 2 - 28 - 56, AScale.FullHeight() - 100, 56, 40);
                this.btnEdit.Rectangle = new System.Drawing.Rectangle(AScale.FullWidth() / 2 - 28, AScale.FullHeight() - 100, 56, 40);
                this.btnRemove.Rectangle = new System.Drawing.Rectangle(AScale.FullWidth() / 2 + 28, AScale.FullHeight() - 100, 56, 40);

                this.sCallFilter.Sticky.Add(this.btnAdd);
                this.sCallFilter.Sticky.Add(this.btnEdit);
                this.sCallFilter.Sticky.Add(this.btnRemove);

                this.sCallFilter.Sticky.Add(this.pgsPages);

                this.lblCallFilter.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 7, 25);

                this.sCallFilter.Sticky.Add(this.lblCallFilter);

                this.drpCallFilter.Rectangle = new Rectangle(14, 32, AScale.FullWidth() - 28, 30);
                this.sCallFilter.Sticky.Add(this.drpCallFilter);

                // Self-assignment runs the drop-down's SelectedIndex setter again after it is
                // placed, leaving the value as it was.
                this.drpCallFilter.SelectedIndex = this.drpCallFilter.SelectedIndex;

                // Contact rows are 35 high and start at MovableRect.Top of 67, so they sit at 67,
                // 102, 137 and so on. Every Movable entry must be an AContactItem.
                int i = 0;
                foreach (AContactItem x in this.sCallFilter.Movable) {
                    x.Rectangle = new Rectangle(0, this.sCallFilter.MovableRect.Top / AScale.Ratio + i * 35, AScale.FullWidth(), 35);
                    i++;
                }
            } else if (sP == pAddEdit.SubpageID("sScreen") && !this.sScreen.Positioned) {
                // The screen page is rebuilt from scratch. On first run it shows btnOKBig and
                // btnCancelBig.
                this.sScreen.Movable.Clear();
                this.sScreen.Sticky.Clear();

                this.sScreen.MovableRect = new System.Drawing.Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight() - 55);

                if (this.FirstRun) {
                    this.sScreen.Sticky.Add(this.btnOKBig);
                    this.sScreen.Sticky.Add(this.btnCancelBig);
                } else {
                    this.sScreen.Sticky.Add(this.btnLeft);
                    this.sScreen.Sticky.Add(this.btnCancel);
                    this.sScreen.Sticky.Add(this.btnOK);
                    this.sScreen.Sticky.Add(this.btnRight);
                }

                this.sScreen.Sticky.Add(this.btnCommonSpacer);
                this.sScreen.Sticky.Add(this.pgsPages);

                this.lblScreen.Rectangle = new Rectangle(7, 7, AScale.FullWidth() - 7, 25);

                this.sScreen.Movable.Add(this.lblScreen);

                this.chkBacklight.Rectangle = new Rectangle(14, this.sScreen.GetNextMovableY() / AScale.Ratio, AScale.FullWidth() - 16, 44);

                this.sScreen.Movable.Add(this.chkBacklight);

                // The battery and AC backlight rows are each a label followed by a 167-wide slider
                // starting at width/2-58. Each control is placed after the previous one is added,
                // so they stack one under the next.
                this.lblBatBacklight.Rectangle = new Rectangle(20, this.sScreen.GetNextMovableY() / AScale.Ratio + 5, AScale.FullWidth() - 27, 22);

                this.sScreen.Movable.Add(this.lblBatBacklight);

                this.sldBatBacklight.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 58, this.sScreen.GetNextMovableY() / AScale.Ratio, 167, 31);

                this.sScreen.Movable.Add(this.sldBatBacklight);

                this.lblACBacklight.Rectangle = new Rectangle(20, this.sScreen.GetNextMovableY() / AScale.Ratio + 5, AScale.FullWidth() - 27, 22);

                this.sScreen.Movable.Add(this.lblACBacklight);

                this.sldACBacklight.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 58, this.sScreen.GetNextMovableY() / AScale.Ratio, 167, 31);

                this.sScreen.Movable.Add(this.sldACBacklight);

                // The auto-backlight checkbox is added only when ABacklight.AutoCapable() returns
                // true.
                if (ABacklight.AutoCapable()) {
                    chkAutoBacklight.Rectangle = new Rectangle(14, this.sScreen.GetNextMovableY() / AScale.Ratio + 3, AScale.FullWidth() - 16, 44);
                    this.sScreen.Movable.Add(chkAutoBacklight);
                } else {
                    // When auto backlight is not available, the checkbox is left off the page and
                    // forced unchecked. So its Checked value is false whenever it cannot be seen.
                    chkAutoBacklight.Checked = false;
                }
            }
            ((ASubPage)pAddEdit.SubPages[sP]).Positioned = true;
        }
	}
}

/*
 * Builds the add/edit screen for the profile held in profAddEdit, one subpage at a time. Each call
 * first makes sure pAddEdit holds its subpages in a fixed order and that pAddEdit is on frmM. The
 * conditions subpage is present only when the profile ID is not 999, and the screen subpage only
 * when ABacklight.Supported() is true. Shared toolbar buttons are created when their fields are
 * still null. The controls for subpage sP are then built from profAddEdit fields and
 * Variables.Languages strings unless that subpage is already marked Loaded. Finally the subpage is
 * flagged Loaded and PosAddEdit(sP) is called.
 */
using System;
using Microsoft.WindowsMobile.PocketOutlook;
using System.IO;

using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using ACtrls;
using Microsoft.WindowsMobile.Forms;

namespace GProfile
{
    public partial class frmMain : Form
    {
		/// <summary>
		/// sP is a subpage index into pAddEdit.SubPages, and each branch below matches it through
		/// SubpageID(name). Indices shift by one depending on whether sConditions is present, so
		/// comparing against fixed numbers would pick the wrong subpage.
		/// </summary>
		private void LoadAddEdit(int sP)
		{
			// The Contains checks below look subpages up by these same name strings, so the names
			// must be assigned before any of those checks run.
			pAddEdit.Name = "pAddEdit";
			pAddEdit.AllowSlide = false;
			sConditions.Name = "sConditions";
			sName.Name = "sName";
			sVolume.Name = "sVolume";
			sConnectivity.Name = "sConnectivity";
			sProgram.Name = "sProgram";
			sClose.Name = "sClose";
			sReminders.Name = "sReminders";
			sNotifications.Name = "sNotifications";
			sCallFilter.Name = "sCallFilter";
			sScreen.Name = "sScreen";
			
			// When sConditions is present it is inserted at index 0, so it stays first and the
			// other subpages follow it. Reopening the screen for a profile whose ID is 999 removes
			// sConditions again if an earlier profile had added it.
			if (profAddEdit.ID != 999)
			{
				if (!pAddEdit.Contains("sConditions")) { pAddEdit.SubPages.Insert(0, sConditions); }
			}
			else
			{
				if (pAddEdit.Contains("sConditions")) { pAddEdit.SubPages.Remove(sConditions); }
			}
			// Each subpage is appended only if missing, so repeated calls never create duplicates.
			// On a first build the order after conditions is Name, Volume, Connectivity, Program,
			// Close, Reminders, Notifications, CallFilter, Screen.
			if (!pAddEdit.Contains("sName")) { pAddEdit.SubPages.Add(sName); }
			if (!pAddEdit.Contains("sVolume")) { pAddEdit.SubPages.Add(sVolume); }
			if (!pAddEdit.Contains("sConnectivity")) { pAddEdit.SubPages.Add(sConnectivity); }
			if (!pAddEdit.Contains("sProgram")) { pAddEdit.SubPages.Add(sProgram); }
			if (!pAddEdit.Contains("sClose")) { pAddEdit.SubPages.Add(sClose); }
			if (!pAddEdit.Contains("sReminders")) { pAddEdit.SubPages.Add(sReminders); }
			if (!pAddEdit.Contains("sNotifications")) { pAddEdit.SubPages.Add(sNotifications); }
			if (!pAddEdit.Contains("sCallFilter")) { pAddEdit.SubPages.Add(sCallFilter); }
			// The screen subpage is only ever added here and never removed, and only when
			// backlight control reports support.
			if (!pAddEdit.Contains("sScreen") && ABacklight.Supported()) { pAddEdit.SubPages.Add(sScreen); }
			// pAddEdit is added to the form's pages only once, no matter how many subpages are
			// loaded later.
			if (!frmM.Contains("pAddEdit")) { frmM.Pages.Add(pAddEdit); }

			// The large button variants exist only on the FirstRun path. The big right button
			// shares btnRight_MouseUp with the normal right button, so both navigate the same way.
			if (FirstRun)
			{
				if (btnRightBig == null)
				{
					btnRightBig = new AButton();
					btnRightBig.Image = ASkin.XPNGFromFile("common\\right_big");
					btnRightBig.Image_p = ASkin.XPNGFromFile("common\\right_big_p");
					btnRightBig.MouseUp += new AControl.MouseUpHandler(btnRight_MouseUp);
				}
				// btnOKBig has no null check of its own. It is created together with btnCancelBig,
				// so the single check on btnCancelBig covers both.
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
			}

			// The five common buttons are always created together, so checking btnLeft alone
			// decides for all of them. btnCommonSpacer gets no pressed image and no handler.
			if (btnLeft == null)
			{
				btnLeft = new AButton();
				btnLeft.Image = ASkin.XPNGFromFile("common\\left");
				btnLeft.Image_p = ASkin.XPNGFromFile("common\\left_p");
				btnLeft.MouseUp += new AControl.MouseUpHandler(btnLeft_MouseUp);

				btnCancel = new AButton();
				btnCancel.Image = ASkin.XPNGFromFile("common\\cancel");
				btnCancel.Image_p = ASkin.XPNGFromFile("common\\cancel_p");
				btnCancel.MouseUp += new AControl.MouseUpHandler(btnCancel_MouseUp);

				btnOK = new AButton();
				btnOK.Image = ASkin.XPNGFromFile("common\\ok");
				btnOK.Image_p = ASkin.XPNGFromFile("common\\ok_p");
				btnOK.MouseUp += new AControl.MouseUpHandler(btnOK_MouseUp);

				btnRight = new AButton();
				btnRight.Image = ASkin.XPNGFromFile("common\\right");
				btnRight.Image_p = ASkin.XPNGFromFile("common\\right_p");
				btnRight.MouseUp += new AControl.MouseUpHandler(btnRight_MouseUp);

				btnCommonSpacer = new AButton();
				btnCommonSpacer.Image = ASkin.XPNGFromFile("common\\spacer");
			}
			// btnAdd also guards btnEdit and btnRemove. Only those two get a disabled image
			// (Image_d), because they are the ones that can be shown as unavailable.
			if (btnAdd == null)
			{
				btnAdd = new AButton();
				btnAdd.Image = ASkin.XPNGFromFile("add\\add");
				btnAdd.Image_p = ASkin.XPNGFromFile("add\\add_p");
				btnAdd.MouseUp += new AControl.MouseUpHandler(btnAdd_MouseUp);

				btnEdit = new AButton();
				btnEdit.Image = ASkin.XPNGFromFile("add\\edit");
				btnEdit.Image_p = ASkin.XPNGFromFile("add\\edit_p");
				btnEdit.Image_d = ASkin.XPNGFromFile("add\\edit_d");
				btnEdit.MouseUp += new AControl.MouseUpHandler(btnEdit_MouseUp);

				btnRemove = new AButton();
				btnRemove.Image = ASkin.XPNGFromFile("add\\remove");
				btnRemove.Image_p = ASkin.XPNGFromFile("add\\remove_p");
				btnRemove.Image_d = ASkin.XPNGFromFile("add\\remove_d");
				btnRemove.MouseUp += new AControl.MouseUpHandler(btnRemove_MouseUp);

			}

			if (pgsPages == null) { pgsPages = new APages(); }
			// Every branch in this chain runs only while its subpage's Loaded flag is false. The
			// flag is set at the end of the method, so a later call for the same sP skips
			// construction and goes straight to positioning. The volume subpage is the one
			// exception, handled by its second branch.
			if (sP == pAddEdit.SubpageID("sConditions") && !sConditions.Loaded)
			{
				lblConditions = new ALabel();
				lblConditions.Owner = this;
				lblConditions.AutoSize = true;
				lblConditions.Font = stdFont;
				lblConditions.Text = Variables.Languages[5];

				// Movable is cleared before it is refilled, so rebuilding the list never
				// duplicates items. Each condition of the profile becomes one AConditionItem, and
				// all of them share AConditionItem_MouseUp.
				sConditions.Movable.Clear();
				foreach (AConditions tC in profAddEdit.Conditions)
				{
					AConditionItem conditionItem = new AConditionItem();
					conditionItem.Owner = this;
					conditionItem.Condition = tC;
					conditionItem.MouseUp += new AControl.MouseUpHandler(AConditionItem_MouseUp);
					sConditions.Movable.Add(conditionItem);
				}
			}
			else if (sP == pAddEdit.SubpageID("sName") && !sName.Loaded)
			{
				lblName = new ALabel();
				lblName.Owner = this;
				lblName.AutoSize = true;
				lblName.Font = stdFont;
				lblName.Text = Variables.Languages[6];

				// The name box starts with the profile's current name. Like the other text boxes
				// in this method, it uses the shared txtBox focus and mouse-down handlers.
				txtName = new ATxtBox();
				txtName.Owner = this;
				txtName.Text = profAddEdit.Name;
				txtName.GotFocus += new ATxtBox.GotFocusHandler(txtBox_GotFocus);
				txtName.LostFocus += new ATxtBox.LostFocusHandler(txtBox_LostFocus);
				txtName.MouseDown += new AControl.MouseDownHandler(txtBox_MouseDown);

				lblIcon = new ALabel();
				lblIcon.Owner = this;
				lblIcon.AutoSize = true;
				lblIcon.Font = stdFont;
				lblIcon.Text = Variables.Languages[14];
			}
			else if (sP == pAddEdit.SubpageID("sVolume") && !sVolume.Loaded)
			{
				lblVolume = new ALabel();
				lblVolume.Owner = this;
				lblVolume.AutoSize = true;
				lblVolume.Font = stdFont;
				lblVolume.Text = Variables.Languages[7];

				// The three icon boxes act as a choice between the volume modes. Each one is
				// checked only when profAddEdit.Volume equals its enum value, and if Volume
				// matches none of them, all three start unchecked. All three share
				// chkVolume_CheckedChanged.
				chkNormal = new AIconChkBox();
				chkNormal.Icon = ASkin.PNGFromFile("add\\normal");
				chkNormal.Checked = profAddEdit.Volume == (int)AProfile.EVolume.Normal;
				chkNormal.CheckedChanged += new AIconChkBox.CheckedChangedHandler(chkVolume_CheckedChanged);
				chkMute = new AIconChkBox();
				chkMute.Icon = ASkin.PNGFromFile("add\\mute");
				chkMute.Checked = profAddEdit.Volume == (int)AProfile.EVolume.Muted;
				chkMute.CheckedChanged += new AIconChkBox.CheckedChangedHandler(chkVolume_CheckedChanged);
				chkVibration = new AIconChkBox();
				chkVibration.Icon = ASkin.PNGFromFile("add\\vibration");
				chkVibration.Checked = profAddEdit.Volume == (int)AProfile.EVolume.Vibration;
				chkVibration.CheckedChanged += new AIconChkBox.CheckedChangedHandler(chkVolume_CheckedChanged);

				// The system and ringer volume labels and sliders start visible only when the
				// Normal mode is checked.
				lblSystemVolume = new ALabel();
				lblSystemVolume.Owner = this;
				lblSystemVolume.AutoSize = true;
				lblSystemVolume.Font = smlFont;
				lblSystemVolume.Text = Variables.Languages[20];
				lblSystemVolume.Visible = chkNormal.Checked;
				// The system slider runs from 0 to 100 in steps of 5. The ringer slider runs from
				// 0 to 5 in steps of 1, with ShowPercent set. Their values come straight from
				// SysVolume and RingVolume.
				sldVolume = new ASlider();
				sldVolume.Max = 100;
				sldVolume.Step = 5;
				sldVolume.Value = profAddEdit.SysVolume;
				sldVolume.Visible = chkNormal.Checked;

				lblRingerVolume = new ALabel();
				lblRingerVolume.Owner = this;
				lblRingerVolume.AutoSize = true;
				lblRingerVolume.Font = smlFont;
				lblRingerVolume.Text = Variables.Languages[21];
				lblRingerVolume.Visible = chkNormal.Checked;
				sldRinger = new ASlider();
				sldRinger.Max = 5;
				sldRinger.Step = 1;
				sldRinger.ShowPercent = true;
				sldRinger.Value = profAddEdit.RingVolume;
				sldRinger.Visible = chkNormal.Checked;
				// This runs the shared volume handler once with a placeholder sender, so whatever
				// it derives from the three boxes is applied to the freshly built controls.
				chkVolume_CheckedChanged(new object());
			}
			else if (sP == pAddEdit.SubpageID("sVolume"))
			{
				chkVolume_CheckedChanged(new object());
			}
			else if (sP == pAddEdit.SubpageID("sConnectivity") && !sConnectivity.Loaded)
			{
				lblConnectivity = new ALabel();
				lblConnectivity.Owner = this;
				lblConnectivity.AutoSize = true;
				lblConnectivity.Font = stdFont;
				lblConnectivity.Text = Variables.Languages[8];

				// Each connectivity check box sets Checked from the profile before its handler is
				// attached, so the initial value does not fire the handler. The check box decides
				// whether the matching switch is visible.
				chkWifi = new AChkBox();
				chkWifi.Owner = this;
				chkWifi.Text = Variables.Languages[25];
				chkWifi.Checked = profAddEdit.Wifi;
				chkWifi.CheckedChanged += new AChkBox.CheckedChangedHandler(chkWifi_CheckedChanged);
				chkBT = new AChkBox();
				chkBT.Owner = this;
				chkBT.Text = Variables.Languages[26];
				chkBT.Checked = profAddEdit.Bluetooth;
				chkBT.CheckedChanged += new AChkBox.CheckedChangedHandler(chkBT_CheckedChanged);
				chkPhone = new AChkBox();
				chkPhone.Owner = this;
				chkPhone.Text = Variables.Languages[27];
				chkPhone.Checked = profAddEdit.Phone;
				chkPhone.CheckedChanged += new AChkBox.CheckedChangedHandler(chkPhone_CheckedChanged);
				chkData = new AChkBox();
				chkData.Owner = this;
				chkData.Text = Variables.Languages[28];
				chkData.Checked = profAddEdit.Data;
				chkData.CheckedChanged += new AChkBox.CheckedChangedHandler(chkData_CheckedChanged);

				// Each switch holds the on/off target state from the profile's t-prefixed field.
				// It is visible only when its check box is checked.
				tglWifi = new ASwitch();
				tglWifi.Owner = this;
				tglWifi.Visible = chkWifi.Checked;
				tglWifi.Checked = profAddEdit.tWifi;
				// tglBT shares chkBT_CheckedChanged with chkBT because both states feed the
				// visibility rule of the two Bluetooth visibility buttons below.
				tglBT = new ASwitch();
				tglBT.Owner = this;
				tglBT.Checked = profAddEdit.tBluetooth;
				tglBT.CheckedChanged += new ASwitch.CheckedChangedHandler(chkBT_CheckedChanged);
				tglBT.Visible = chkBT.Checked;
				// At most one of btnBTVisible and btnBTInvisible is shown. Both need chkBT and
				// tglBT checked, and BTVisible then picks between them. For example, chkBT true,
				// tglBT true and BTVisible false shows only btnBTInvisible. Both buttons and the
				// label route to btnBTVisible_MouseUp.
				BTVisible = profAddEdit.BluetoothVisible;
				btnBTVisible = new AButton();
				btnBTVisible.Owner = this;
				btnBTVisible.Image = ASkin.XPNGFromFile("add\\visible");
				btnBTVisible.Visible = (chkBT.Checked && tglBT.Checked && BTVisible);
				btnBTVisible.MouseUp += new AControl.MouseUpHandler(btnBTVisible_MouseUp);
				btnBTInvisible = new AButton();
				btnBTInvisible.Owner = this;
				btnBTInvisible.Image = ASkin.XPNGFromFile("add\\invisible");
				btnBTInvisible.Visible = (chkBT.Checked && tglBT.Checked && !BTVisible);
				btnBTInvisible.MouseUp += new AControl.MouseUpHandler(btnBTVisible_MouseUp);
				lblBTVisible = new ALabel();
				lblBTVisible.Owner = this;
				lblBTVisible.AutoSize = true;
				lblBTVisible.Font = smlFont;
				// The label text follows the same BTVisible state, using string 18 when visible
				// and string 19 otherwise.
				if (BTVisible)
				{
					lblBTVisible.Text = Variables.Languages[18];
				}
				else
				{
					lblBTVisible.Text = Variables.Languages[19];
				}
				lblBTVisible.VAlign = TextVAlignment.Middle;
				lblBTVisible.MouseUp += new AControl.MouseUpHandler(btnBTVisible_MouseUp);

				tglPhone = new ASwitch();
				tglPhone.Owner = this;
				tglPhone.Visible = chkPhone.Checked;
				tglPhone.Checked = profAddEdit.tPhone;
				tglData = new ASwitch();
				tglData.Owner = this;
				tglData.Visible = chkData.Checked;
				tglData.Checked = profAddEdit.tData;
			}
			else if (sP == pAddEdit.SubpageID("sProgram") && !sProgram.Loaded)
			{
				lblProgram = new ALabel();
				lblProgram.Owner = this;
				lblProgram.AutoSize = true;
				lblProgram.Font = stdFont;
				lblProgram.Text = Variables.Languages[9];

				sProgram.Movable.Clear();
				// Each program entry is shown with its file name plus arguments on the first line
				// and its folder on the second. For example, a name of "\Windows\calc.exe " with
				// arguments "-x" is trimmed, and LastIndexOf finds the last backslash at 8. That
				// gives FirstLine "calc.exe -x" and SecondLine "\Windows". With no backslash,
				// LastIndexOf returns -1, so FirstLine keeps the whole name and Math.Max turns the
				// second line into Substring(0, 0), an empty string.
				foreach (AProfile.EProgram eP in profAddEdit.Programs)
				{
					ALaunchItem lItem = new ALaunchItem();
					lItem.Owner = this;
					lItem.Path = eP.Name;
					lItem.Arguments = eP.Arguments;
					lItem.FirstLine = eP.Name.Trim().Substring(eP.Name.Trim().LastIndexOf("\\") + 1) + " " + eP.Arguments;
					lItem.SecondLine = eP.Name.Trim().Substring( 0, Math.Max(0, eP.Name.Trim().LastIndexOf("\\")));
					if (lItem.FirstLine != null && lItem.FirstLine.Length > 0)
					{
						lItem.MouseUp += new AControl.MouseUpHandler(LaunchItem_MouseUp);
						sProgram.Movable.Add(lItem);
					}
				}
			}
			else if (sP == pAddEdit.SubpageID("sClose") && !sClose.Loaded)
			{
				lblClose = new ALabel();
				lblClose.Owner = this;
				lblClose.AutoSize = true;
				lblClose.Font = stdFont;
				lblClose.Text = Variables.Languages[17];

				sClose.Movable.Clear();
				// Close entries show the trimmed name on the first line. IsWindowName chooses
				// between string 36 and string 37 for the second line. An entry whose name is
				// empty or only whitespace trims to length 0 and is left out of the list.
				foreach (AProfile.EClose eC in profAddEdit.Close)
				{
					ACloseItem lItem = new ACloseItem();
					lItem.Owner = this;
					lItem.IsWindowName = eC.IsWindowName;
					lItem.FirstLine = eC.Name.Trim();
					if (lItem.IsWindowName)
					{
						lItem.SecondLine = Variables.Languages[36];
					}
					else
					{
						lItem.SecondLine = Variables.Languages[37];
					}
					if (lItem.FirstLine != null && lItem.FirstLine.Length > 0)
					{
						lItem.MouseUp += new AControl.MouseUpHandler(CloseItem_MouseUp);
						sClose.Movable.Add(lItem);
					}
				}
			}
			else if (sP == pAddEdit.SubpageID("sReminders") && !sReminders.Loaded)
			{
				lblReminders = new ALabel();
				lblReminders.Owner = this;
				lblReminders.AutoSize = true;
				lblReminders.Font = stdFont;
				lblReminders.Text = Variables.Languages[10];
				// The four reminder check boxes share chkReminders_CheckedChanged, and each sets
				// its initial value before the handler is attached.
				chkSMS = new AChkBox();
				chkSMS.Owner = this;
				chkSMS.Checked = profAddEdit.SMS;
				chkSMS.Text = Variables.Languages[40];
				chkSMS.CheckedChanged += new AChkBox.CheckedChangedHandler(chkReminders_CheckedChanged);
				chkMMS = new AChkBox();
				chkMMS.Owner = this;
				chkMMS.Checked = profAddEdit.MMS;
				chkMMS.Text = Variables.Languages[41];
				chkMMS.CheckedChanged += new AChkBox.CheckedChangedHandler(chkReminders_CheckedChanged);
				chkEMails = new AChkBox();
				chkEMails.Owner = this;
				chkEMails.Checked = profAddEdit.EMails;
				chkEMails.Text = Variables.Languages[42];
				chkEMails.CheckedChanged += new AChkBox.CheckedChangedHandler(chkReminders_CheckedChanged);
				chkCalls = new AChkBox();
				chkCalls.Owner = this;
				chkCalls.Checked = profAddEdit.Calls;
				chkCalls.Text = Variables.Languages[43];
				chkCalls.CheckedChanged += new AChkBox.CheckedChangedHandler(chkReminders_CheckedChanged);

				// There are twelve fixed entries, and profAddEdit.RemindEvery is used directly as
				// the index into them. For example, 0 selects the "10" entry built with string 47,
				// and 2 selects the "1" entry built with string 48. Reordering or inserting
				// entries changes what every stored RemindEvery value means.
				tglRemindersEvery = new ADropDown();
				tglRemindersEvery.Owner = this;
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 10 " + Variables.Languages[47]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 30 " + Variables.Languages[47]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 1 " + Variables.Languages[48]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 2 " + Variables.Languages[48]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 3 " + Variables.Languages[48]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 5 " + Variables.Languages[48]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 10 " + Variables.Languages[48]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 15 " + Variables.Languages[48]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 30 " + Variables.Languages[48]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 45 " + Variables.Languages[48]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 60 " + Variables.Languages[48]));
				tglRemindersEvery.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[45] + " 120 " + Variables.Languages[48]));
				tglRemindersEvery.MouseUp += new AControl.MouseUpHandler(drp_MouseUp);
				tglRemindersEvery.SelectedIndex = profAddEdit.RemindEvery;
				// The interval, sound and vibrate controls are visible only when at least one of
				// the four reminder types is checked. The sound text box and its browse button
				// also require chkSoundfile to be checked.
				tglRemindersEvery.Visible = (chkSMS.Checked || chkMMS.Checked || chkEMails.Checked || chkCalls.Checked);

				chkSoundfile = new AChkBox();
				chkSoundfile.Owner = this;
				chkSoundfile.Checked = profAddEdit.RemindSound;
				chkSoundfile.Text = Variables.Languages[44];
				chkSoundfile.Visible = (chkSMS.Checked || chkMMS.Checked || chkEMails.Checked || chkCalls.Checked);
				chkSoundfile.CheckedChanged += new AChkBox.CheckedChangedHandler(chkReminders_CheckedChanged);

				txtSoundfile = new ATxtBox();
				txtSoundfile.Owner = this;
				txtSoundfile.Text = profAddEdit.RemindSoundFile;
				txtSoundfile.GotFocus += new ATxtBox.GotFocusHandler(txtBox_GotFocus);
				txtSoundfile.LostFocus += new ATxtBox.LostFocusHandler(txtBox_LostFocus);
				txtSoundfile.MouseDown += new AControl.MouseDownHandler(txtBox_MouseDown);
				txtSoundfile.Visible = ((chkSMS.Checked || chkMMS.Checked || chkEMails.Checked || chkCalls.Checked) && chkSoundfile.Checked);
				btnBrowseSoundfile = new AButton();
				btnBrowseSoundfile.Image = ASkin.XPNGFromFile("add\\browse");
				btnBrowseSoundfile.Image_p = ASkin.XPNGFromFile("add\\browse_p");
				btnBrowseSoundfile.MouseUp += new AControl.MouseUpHandler(btnBrowseSoundfile_MouseUp);
				btnBrowseSoundfile.Visible = ((chkSMS.Checked || chkMMS.Checked || chkEMails.Checked || chkCalls.Checked) && chkSoundfile.Checked);

				chkVibrate = new AChkBox();
				chkVibrate.Owner = this;
				chkVibrate.Checked = profAddEdit.RemindVibrate;
				chkVibrate.Text = Variables.Languages[46];
				chkVibrate.Visible = (chkSMS.Checked || chkMMS.Checked || chkEMails.Checked || chkCalls.Checked);
			}
			else if (sP == pAddEdit.SubpageID("sNotifications") && !sNotifications.Loaded)
			{
                lblNotifications = new ALabel();
                lblNotifications.Owner = this;
                lblNotifications.AutoSize = true;
                lblNotifications.Font = stdFont;
                lblNotifications.Text = Variables.Languages[116];

                // The change-event box always starts unchecked, whatever the profile holds.
                chkChangeEvent = new AChkBox();
                chkChangeEvent.Owner = this;
                chkChangeEvent.Checked = false;
                chkChangeEvent.Text = Variables.Languages[117];
                chkChangeEvent.CheckedChanged += new AChkBox.CheckedChangedHandler(chkChangeEvent_CheckedChanged);
                drpNotifications = new ADropDown();
                drpNotifications.Owner = this;
				// iND records whether the profile already contains a notification with the item's
				// ID, and it is passed as the third argument of each dropdown item. It is reset
				// before every registry entry, so a match on one entry cannot carry over to the
				// next.
				bool iND = false;
				foreach (AProfile.ENotification nO in profAddEdit.Notifications)
				{
					if (nO.ID == "RingTone0")
					{
						iND = true;
						break;
					}
				}
                drpNotifications.Items.Add(new ADropDown.ADropDownItem("RingTone0", Variables.Languages[118], iND));
                drpNotifications.MouseUp += new AControl.MouseUpHandler(drp_MouseUp);
                // This reads the per-user notification list read-only. Only subkey names wrapped
                // in braces are used. The display text is each subkey's default value, read
                // through GetValue(null, ""), and entries whose default value is blank after
                // trimming are skipped. If the key is missing, the dropdown holds only the
                // RingTone0 entry.
                RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("ControlPanel\\Notifications", false);
                if (rk != null) 
                {
                    foreach (string sNotificationID in rk.GetSubKeyNames())
                    {
                        if (sNotificationID.StartsWith("{") && sNotificationID.EndsWith("}"))
                        {
                            RegistryKey tRK = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(String.Format("ControlPanel\\Notifications\\{0}", sNotificationID), false);
                            if (tRK != null)
                            {
                                string strAppID = (string)tRK.GetValue(null, "");
                                if (strAppID.Trim().Length > 0)
                                {
									iND = false;
									foreach (AProfile.ENotification nO in profAddEdit.Notifications)
									{
										if (nO.ID == sNotificationID)
										{
											iND = true;
											break;
										}
									}
                                    drpNotifications.Items.Add(new ADropDown.ADropDownItem(sNotificationID, strAppID, iND));
                                }
                                // Each subkey handle is closed right after its item is added, and
                                // the parent key is closed after the loop.
                                tRK.Close();
                            }
                        }
                    }
                    rk.Close();
                }
                // The initial selection is made before SelectedIndexChanged is attached, so no
                // handler is subscribed when index 0 is set.
                drpNotifications.SelectedIndex = 0;
                drpNotifications.SelectedIndexChanged += new ADropDown.SelectedIndexChangedHandler(drpNotifications_SelectedIndexChanged);
                drpPlaySound = new ADropDown();
                drpPlaySound.Owner = this;
                // For the play-sound and ring-tone dropdowns the handlers are attached before
                // SelectedIndex is set further down, so those initial selections can reach the
                // handlers if the setter raises the event.
                drpPlaySound.MouseUp += new AControl.MouseUpHandler(drp_MouseUp);
                drpPlaySound.SelectedIndexChanged += new ADropDown.SelectedIndexChangedHandler(drpPlaySound_SelectedIndexChanged);
                drpRingTone = new ADropDown();
                drpRingTone.Owner = this;
                drpRingTone.MouseUp += new AControl.MouseUpHandler(drp_MouseUp);
                drpRingTone.SelectedIndexChanged += new ADropDown.SelectedIndexChangedHandler(drpRingTone_SelectedIndexChanged);
                // The "*.w*" pattern is narrowed to .wav and .wma with a case-insensitive test.
                // Both dropdowns receive identical items, with the full path as the value. The
                // display text strips the folder prefix and the extension through case-sensitive
                // Replace calls. So a path returned as "\Windows\Alarm1.wav" shows "Alarm1", while
                // an upper-case ".WAV" would stay in the text.
                string[] fFiles = Functions.GetFiles("\\Windows", "*.w*");
                foreach (string sFile in fFiles)
                {
                    if (sFile.ToLower().EndsWith(".wav") || sFile.ToLower().EndsWith(".wma"))
                    {
                        drpPlaySound.Items.Add(new ADropDown.ADropDownItem(sFile, sFile.Replace("\\Windows\\", "").Replace(".wav", "").Replace(".wma", "")));
                        drpRingTone.Items.Add(new ADropDown.ADropDownItem(sFile, sFile.Replace("\\Windows\\", "").Replace(".wav", "").Replace(".wma", "")));
                    }
                }
                // The Rings folder is scanned only if it exists. Its files are appended after the
                // ones from the top-level folder, with that longer prefix stripped instead.
                if (System.IO.Directory.Exists("\\Windows\\Rings"))
                {
                    fFiles = Functions.GetFiles("\\Windows\\Rings", "*.w*");
                    foreach (string sFile in fFiles)
                    {
                        if (sFile.ToLower().EndsWith(".wav") || sFile.ToLower().EndsWith(".wma"))
                        {
                            drpPlaySound.Items.Add(new ADropDown.ADropDownItem(sFile, sFile.Replace("\\Windows\\Rings\\", "").Replace(".wav", "").Replace(".wma", "")));
                            drpRingTone.Items.Add(new ADropDown.ADropDownItem(sFile, sFile.Replace("\\Windows\\Rings\\", "").Replace(".wav", "").Replace(".wma", "")));
                        }
                    }
                }
                drpPlaySound.SelectedIndex = 0;
                drpRingTone.SelectedIndex = 0;
                drpRingType = new ADropDown();
                drpRingType.Owner = this;
                drpRingType.MouseUp += new AControl.MouseUpHandler(drp_MouseUp);
                // The ring-type entries carry fixed value strings that are passed on as they
                // stand. The last entry has an empty value and is the default selection at index
                // 6. Its handler is attached only after that selection is made.
                drpRingType.Items.Add(new ADropDown.ADropDownItem("apw3r", Variables.Languages[119]));
                drpRingType.Items.Add(new ADropDown.ADropDownItem("c50apw3c150r", Variables.Languages[120]));
                drpRingType.Items.Add(new ADropDown.ADropDownItem("p", Variables.Languages[121]));
                drpRingType.Items.Add(new ADropDown.ADropDownItem("av3w3r", Variables.Languages[122]));
                drpRingType.Items.Add(new ADropDown.ADropDownItem("av0pw3r", Variables.Languages[123]));
                drpRingType.Items.Add(new ADropDown.ADropDownItem("v3w3apw3r", Variables.Languages[124]));
                drpRingType.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[125]));
                drpRingType.SelectedIndex = 6;
                drpRingType.SelectedIndexChanged += new ADropDown.SelectedIndexChangedHandler(drpRingType_SelectedIndexChanged);
                lblRingTone = new ALabel();
                lblRingTone.Owner = this;
                lblRingTone.AutoSize = true;
                lblRingTone.Font = smlFont;
                lblRingTone.Text = Variables.Languages[127];
                lblRingType = new ALabel();
                lblRingType.Owner = this;
                lblRingType.AutoSize = true;
                lblRingType.Font = smlFont;
                lblRingType.Text = Variables.Languages[126];
                chkEventPlaySound = new AChkBox();
                chkEventPlaySound.Owner = this;
                chkEventPlaySound.Text = Variables.Languages[128];
                chkEventPlaySound.CheckedChanged += new AChkBox.CheckedChangedHandler(chkEventPlaySound_CheckedChanged);
                chkEventVibrate = new AChkBox();
                chkEventVibrate.Owner = this;
                chkEventVibrate.Text = Variables.Languages[129];
                chkEventVibrate.CheckedChanged += new AChkBox.CheckedChangedHandler(chkEventVibrate_CheckedChanged);
                chkEventMessage = new AChkBox();
                chkEventFlashlight = new AChkBox();
				// The event duration numeric is limited to the range 0 to 1000.
				nmrEventDuration = new ANumeric();
				nmrEventDuration.MinValue = 0;
				nmrEventDuration.MaxValue = 1000;
				// The extra text boxes and browse buttons exist only when
				// Variables.NotificationBrowser is set. Otherwise this method leaves those fields
				// unassigned. Each text box forwards edits through its own TextChanged handler.
				if (Variables.NotificationBrowser)
				{
					txtNotPlaySound = new ATxtBox();
					txtNotPlaySound.Owner = this;
					txtNotPlaySound.GotFocus += new ATxtBox.GotFocusHandler(txtBox_GotFocus);
					txtNotPlaySound.LostFocus += new ATxtBox.LostFocusHandler(txtBox_LostFocus);
					txtNotPlaySound.MouseDown += new AControl.MouseDownHandler(txtBox_MouseDown);
					txtNotPlaySound.TextChanged += new ATxtBox.TextChangedHandler(txtNotPlaySound_TextChanged);
					btnNotBrowsePlaySound = new AButton();
					btnNotBrowsePlaySound.Image = ASkin.XPNGFromFile("add\\browse");
					btnNotBrowsePlaySound.Image_p = ASkin.XPNGFromFile("add\\browse_p");
					btnNotBrowsePlaySound.MouseUp += new AControl.MouseUpHandler(btnNotBrowsePlaySound_MouseUp);
					btnNotBrowseRingTone = new AButton();
					btnNotBrowseRingTone.Image = ASkin.XPNGFromFile("add\\browse");
					btnNotBrowseRingTone.Image_p = ASkin.XPNGFromFile("add\\browse_p");
					btnNotBrowseRingTone.MouseUp += new AControl.MouseUpHandler(btnNotBrowseRingType_MouseUp);
					txtNotRingTone = new ATxtBox();
					txtNotRingTone.Owner = this;
					txtNotRingTone.GotFocus += new ATxtBox.GotFocusHandler(txtBox_GotFocus);
					txtNotRingTone.LostFocus += new ATxtBox.LostFocusHandler(txtBox_LostFocus);
					txtNotRingTone.MouseDown += new AControl.MouseDownHandler(txtBox_MouseDown);
					txtNotRingTone.TextChanged += new ATxtBox.TextChangedHandler(txtNotRingTone_TextChanged);
				}
			}
            else if (sP == pAddEdit.SubpageID("sCallFilter") && !sCallFilter.Loaded)
            {
                lblCallFilter = new ALabel();
                lblCallFilter.Owner = this;
                lblCallFilter.AutoSize = true;
                lblCallFilter.Font = stdFont;
                lblCallFilter.Text = Variables.Languages[148];
                // The four call-filter options are fixed, and profAddEdit.CallFilter is used
                // directly as the selected index, so stored values 0 to 3 map to these entries in
                // this order.
                drpCallFilter = new ADropDown();
                drpCallFilter.Owner = this;
                drpCallFilter.MouseUp += new AControl.MouseUpHandler(drp_MouseUp);
                drpCallFilter.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[149]));
                drpCallFilter.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[150]));
                drpCallFilter.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[151]));
                drpCallFilter.Items.Add(new ADropDown.ADropDownItem("", Variables.Languages[152]));
                drpCallFilter.SelectedIndex = profAddEdit.CallFilter;
                // The list is cleared before it is refilled, as with the other movable lists.
                sCallFilter.Movable.Clear();
                foreach (AProfile.EContact eC in profAddEdit.CallFilterListNr)
                {
                    AContactItem lItem = new AContactItem();
                    lItem.Owner = this;
                    lItem.FirstLine = eC.Name;
                    lItem.Number = eC.Number;
                    // When a contact's name equals its number, the second line shows string 155
                    // instead of repeating the number. For example, name "12345" with number
                    // "12345" gets that string, while name "Home" with number "12345" shows
                    // "12345".
                    if (lItem.Number == lItem.FirstLine)
                    {
                        lItem.SecondLine = Variables.Languages[155];
                    }
                    else
                    {
                        lItem.SecondLine = lItem.Number;
                    }
                    lItem.MouseUp += new AControl.MouseUpHandler(AContactItem_MouseUp);
                    sCallFilter.Movable.Add(lItem);
                }
            }
			else if (sP == pAddEdit.SubpageID("sScreen") && !sScreen.Loaded)
			{
                lblScreen = new ALabel();
                lblScreen.Owner = this;
                lblScreen.AutoSize = true;
                lblScreen.Font = stdFont;
                lblScreen.Text = Variables.Languages[11];
                chkBacklight = new AChkBox();
                chkBacklight.Owner = this;
                chkBacklight.Checked = profAddEdit.PowerManagement;
                chkBacklight.Text = Variables.Languages[30];
                chkBacklight.CheckedChanged += new AChkBox.CheckedChangedHandler(chkBacklight_CheckedChanged);
                lblBatBacklight = new ALabel();
                lblBatBacklight.Owner = this;
                lblBatBacklight.AutoSize = true;
                lblBatBacklight.Font = smlFont;
                lblBatBacklight.Text = Variables.Languages[31];
                lblBatBacklight.Visible = chkBacklight.Checked;
                // The brightness sliders work in an offset from the device minimum. Max is max
                // minus min, and Value is the stored level minus min. For example, min 1, max 10
                // and OnBattery 7 give a slider from 0 to 9 with value 6. The AC slider copies the
                // same range.
                int minBright = ABacklight.GetMinBright();
                sldBatBacklight = new ASlider();
                sldBatBacklight.Max = (ABacklight.GetMaxBright() - minBright);
                sldBatBacklight.Min = 0;
                sldBatBacklight.Step = 1;
                sldBatBacklight.ShowPercent = false;
                sldBatBacklight.Value = profAddEdit.OnBattery - minBright;
                sldBatBacklight.Visible = chkBacklight.Checked;
                lblACBacklight = new ALabel();
                lblACBacklight.Owner = this;
                lblACBacklight.AutoSize = true;
                lblACBacklight.Font = smlFont;
                lblACBacklight.Text = Variables.Languages[32];
                lblACBacklight.Visible = chkBacklight.Checked;
                sldACBacklight = new ASlider();
                sldACBacklight.Max = sldBatBacklight.Max;
                sldACBacklight.Min = sldBatBacklight.Min;
                sldACBacklight.Step = 1;
                sldACBacklight.ShowPercent = false;
                sldACBacklight.Value = profAddEdit.OnAC - minBright;
                sldACBacklight.Visible = chkBacklight.Checked;
                // Unlike the other check boxes, this handler is attached before Checked is set
                // from the profile, so loading a true AutoBacklight value can run
                // chkAutoBacklight_CheckedChanged during construction.
                chkAutoBacklight = new AChkBox();
                chkAutoBacklight.Owner = this;
                chkAutoBacklight.Text = Variables.Languages[33];
                chkAutoBacklight.Visible = chkBacklight.Checked;
                chkAutoBacklight.CheckedChanged += new AChkBox.CheckedChangedHandler(chkAutoBacklight_CheckedChanged);
                chkAutoBacklight.Checked = profAddEdit.AutoBacklight;
            }
			((ASubPage)pAddEdit.SubPages[sP]).Loaded = true;
			PosAddEdit(sP);
		}
    }
}

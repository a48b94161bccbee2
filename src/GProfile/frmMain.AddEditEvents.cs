/*
 * Event handlers for the profile add/edit screen of the main form. They copy control values into
 * the ENotification entries of profAddEdit, load the settings of the event chosen in
 * drpNotifications, open and close the custom drop-down popup, and show or hide dependent
 * controls. The per-event handlers write only while chkChangeEvent is checked. They find their
 * entry by comparing its ID, ignoring case, with the DName of the selected drpNotifications item.
 * drpNotifications_SelectedIndexChanged holds drpNotChanging true while it refills the controls,
 * so chkChangeEvent_CheckedChanged neither adds nor removes entries during that refill.
 * drp_MouseUp replaces the current subpage with the drop-down's subpage, and drp_End puts it back.
 */
using System;

using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Drawing;
using System.Threading;

using GapiDrawNet;
using ACtrls;
using Microsoft.Win32;

namespace GProfile
{
	/// <summary>
	/// Main form of the application.
	/// </summary>
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Copies the typed play-sound path into Wave of the matching entry. When the event is not
		/// overridden (chkChangeEvent unchecked), nothing is written.
		/// </summary>
		private void txtNotPlaySound_TextChanged(object sender)
		{
			if (!chkChangeEvent.Checked)
				return;
			// Only the first entry whose ID matches is updated; the break stops the search there.
			foreach (AProfile.ENotification not in profAddEdit.Notifications)
				if (not.ID.ToLower() == ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName.ToLower())
				{
					not.Wave = txtNotPlaySound.Text;
					break;
				}
		}

		/// <summary>
		/// Same pattern as the play-sound box, but writes Sound, which the ring tone entry uses.
		/// </summary>
		private void txtNotRingTone_TextChanged(object sender)
		{
			if (!chkChangeEvent.Checked)
				return;
			foreach (AProfile.ENotification not in profAddEdit.Notifications)
				if (not.ID.ToLower() == ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName.ToLower())
				{
					not.Sound = txtNotRingTone.Text;
					break;
				}
		}

		private void btnNotBrowseRingType_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			// The two browse handlers differ only in this flag value, which is set before the
			// modal dialog opens. The using block disposes the dialog once ShowDialog returns.
			// With SoundPlayer.WinMo6 six file types are offered; otherwise only wav.
			BrowseRingTone = true;
			using (frmOpen frmO = new frmOpen("Select a file", Wallpaper, Display, this, SoundPlayer.WinMo6 ? new string[6] { "wav", "mp3", "wma", "ogg", "aac", "mp4" } : new string[1] { "wav" }, false, false, false, "")) frmO.ShowDialog();
		}

		private void btnNotBrowsePlaySound_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			BrowseRingTone = false;
			using (frmOpen frmO = new frmOpen("Select a file", Wallpaper, Display, this, SoundPlayer.WinMo6 ? new string[6] { "wav", "mp3", "wma", "ogg", "aac", "mp4" } : new string[1] { "wav" }, false, false, false, "")) frmO.ShowDialog();
		}

		private void chkReminders_CheckedChanged(object sender)
		{
			// Reminder options appear only when at least one of SMS, MMS, e-mail or calls is
			// checked. The sound-file box and its browse button also need chkSoundfile. Only the
			// reminders subpage area is repainted.
			tglRemindersEvery.Visible = chkSMS.Checked || chkMMS.Checked || chkEMails.Checked || chkCalls.Checked;
			chkSoundfile.Visible = chkSMS.Checked || chkMMS.Checked || chkEMails.Checked || chkCalls.Checked;
			txtSoundfile.Visible = (chkSMS.Checked || chkMMS.Checked || chkEMails.Checked || chkCalls.Checked) && chkSoundfile.Checked;
			btnBrowseSoundfile.Visible = (chkSMS.Checked || chkMMS.Checked || chkEMails.Checked || chkCalls.Checked) && chkSoundfile.Checked;
			chkVibrate.Visible = chkSMS.Checked || chkMMS.Checked || chkEMails.Checked || chkCalls.Checked;
			Invalidate(sReminders.MovableRect);
		}

		private void chkEventVibrate_CheckedChanged(object sender)
		{
			if (!chkChangeEvent.Checked)
				return;
			foreach (AProfile.ENotification not in profAddEdit.Notifications)
				if (not.ID.ToLower() == ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName.ToLower())
				{
					// Options is a bit set in which 2 is vibrate (see
					// chkChangeEvent_CheckedChanged). The add or subtract happens only when
					// Vibration differs from the box, so repeated events cannot apply 2 twice.
					// Example: Options 1 plus checking gives 3; unchecking gives 1 again.
					if (chkEventVibrate.Checked && !not.Vibration)
						not.Options += 2;
					else if (!chkEventVibrate.Checked && not.Vibration)
						not.Options -= 2;
					break;
				}
		}

		private void chkEventPlaySound_CheckedChanged(object sender)
		{
			if (!chkChangeEvent.Checked)
				return;
			foreach (AProfile.ENotification not in profAddEdit.Notifications)
				if (not.ID.ToLower() == ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName.ToLower())
				{
					// Same guard for bit 1 (play sound). Example: Options 10 becomes 11 when
					// checked.
					if (chkEventPlaySound.Checked && !not.PlaySound)
						not.Options += 1;
					else if (!chkEventPlaySound.Checked && not.PlaySound)
						not.Options -= 1;
					break;
				}
		}

		private void drpRingType_SelectedIndexChanged(object sender)
		{
			if (!chkChangeEvent.Checked)
				return;
			foreach (AProfile.ENotification not in profAddEdit.Notifications)
				if (not.ID.ToLower() == ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName.ToLower())
				{
					// Script is stored as the DName of the chosen ring type; it belongs to the
					// ring tone entry (index 0).
					not.Script = ((ADropDown.ADropDownItem)drpRingType.Items[drpRingType.SelectedIndex]).DName;
					break;
				}
		}

		private void drpRingTone_SelectedIndexChanged(object sender)
		{
			if (!chkChangeEvent.Checked)
				return;
			foreach (AProfile.ENotification not in profAddEdit.Notifications)
				if (not.ID.ToLower() == ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName.ToLower())
				{
					// The ring tone entry keeps the item's DName, not its display text.
					not.Sound = ((ADropDown.ADropDownItem)drpRingTone.Items[drpRingTone.SelectedIndex]).DName;
					break;
				}
		}

		private void drpPlaySound_SelectedIndexChanged(object sender)
		{
			if (!chkChangeEvent.Checked)
				return;
			foreach (AProfile.ENotification not in profAddEdit.Notifications)
				if (not.ID.ToLower() == ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName.ToLower())
				{
					// Notification entries keep the item's DName in Wave.
					not.Wave = ((ADropDown.ADropDownItem)drpPlaySound.Items[drpPlaySound.SelectedIndex]).DName;
					break;
				}
		}

		/// <summary>
		/// Index 0 stands for the ring tone entry (IsNotification false). Every other index is a
		/// notification keyed by the item's DName.
		/// </summary>
		private void drpNotifications_SelectedIndexChanged(object sender)
		{
			// Set before chkChangeEvent is unchecked, so that handler returns early instead of
			// deleting the profile's entry. It is cleared again at the end.
			drpNotChanging = true;
			// Starts unchecked and is checked only when the profile holds an entry for this event.
			// While it stays unchecked, the value handlers above return early, so values shown
			// from the registry are not written to the profile.
			chkChangeEvent.Checked = false;
			lblRingType.Visible = drpNotifications.SelectedIndex == 0;
			lblRingTone.Visible = drpNotifications.SelectedIndex == 0;
			drpRingType.Visible = drpNotifications.SelectedIndex == 0;
			drpRingTone.Visible = drpNotifications.SelectedIndex == 0;
			chkEventPlaySound.Visible = drpNotifications.SelectedIndex != 0;
			drpPlaySound.Visible = drpNotifications.SelectedIndex != 0;
			chkEventVibrate.Visible = drpNotifications.SelectedIndex != 0;

			// With NotificationBrowser on, sounds are shown as editable paths in text boxes
			// instead of drop-down selections.
			if (Variables.NotificationBrowser)
			{
				txtNotPlaySound.Visible = drpNotifications.SelectedIndex != 0;
				btnNotBrowsePlaySound.Visible = drpNotifications.SelectedIndex != 0;
				txtNotRingTone.Visible = drpNotifications.SelectedIndex == 0;
				btnNotBrowseRingTone.Visible = drpNotifications.SelectedIndex == 0;
			}

			if (drpNotifications.SelectedIndex == 0)
			{
				// The first non-notification entry in the profile is taken as the ring tone
				// override.
				foreach (AProfile.ENotification ren in profAddEdit.Notifications)
					if (!ren.IsNotification)
					{
						chkChangeEvent.Checked = true;
						drpRingType.SelectedIndex = ren.ScriptInt;
						if (!Variables.NotificationBrowser)
						{
							// i counts the items so far. A match on DName or DText, ignoring case,
							// selects that index. If nothing matches, the previous selection
							// stays.
							int i = 0;
							foreach (ADropDown.ADropDownItem item in drpRingTone.Items)
								if (item.DName.ToLower() == ren.Sound.ToLower() || item.DText.ToLower() == ren.Sound.ToLower())
								{
									drpRingTone.SelectedIndex = i;
									break;
								}
								else
									i++;
						}
						else
							txtNotRingTone.Text = ren.Sound;
						break;
					}
				// No override in the profile: the current system ring tone is read from the
				// registry key to show it. Rt0 is only a holder and is never added to the profile.
				// A missing key leaves the controls as they were, and missing values default to
				// empty strings.
				if (!chkChangeEvent.Checked)
				{
					RegistryKey rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Sounds\\RingTone0", false);
					if (rk != null)
					{
						AProfile.ENotification Rt0 = new AProfile.ENotification();
						Rt0.ID = "RingTone0";
						Rt0.Script = (string)rk.GetValue("Script", "");
						Rt0.Sound = (string)rk.GetValue("Sound", "");
						Rt0.IsNotification = false;
						rk.Close();
						drpRingType.SelectedIndex = Rt0.ScriptInt;
						if (!Variables.NotificationBrowser)
						{
							int i = 0;
							// Unlike the profile case, registry values are matched against DName
							// only.
							foreach (ADropDown.ADropDownItem item in drpRingTone.Items)
								if (item.DName.ToLower() == Rt0.Sound.ToLower())
								{
									drpRingTone.SelectedIndex = i;
									break;
								}
								else
									i++;
						}
						else
							txtNotRingTone.Text = Rt0.Sound;
					}
				}
			}
			else
			{
				// Notification entries must have IsNotification set and an ID equal to the
				// selected item's DName.
				foreach (AProfile.ENotification pty in profAddEdit.Notifications)
					if (pty.IsNotification && pty.ID.ToLower() == ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName.ToLower())
					{
						chkChangeEvent.Checked = true;
						chkEventVibrate.Checked = pty.Vibration;
						chkEventPlaySound.Checked = pty.PlaySound;
						chkEventFlashlight.Checked = pty.Flashlight;
						chkEventMessage.Checked = pty.Message;
						nmrEventDuration.Value = pty.Duration;
						if (!Variables.NotificationBrowser)
						{
							int i = 0;
							foreach (ADropDown.ADropDownItem item in drpPlaySound.Items)
								if (item.DName.ToLower() == pty.Wave.ToLower() || item.DText.ToLower() == pty.Wave.ToLower())
								{
									drpPlaySound.SelectedIndex = i;
									break;
								}
								else
									i++;
						}
						else
							txtNotPlaySound.Text = pty.Wave;
						break;
					}
				if (!chkChangeEvent.Checked)
				{
					// Fallback to the system settings under ControlPanel\Notifications for the
					// selected event; Options and Duration default to 0 when absent.
					RegistryKey rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Notifications\\" + ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName, false);
					if (rk != null)
					{
						AProfile.ENotification not = new AProfile.ENotification();
						not.ID = ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName;
						not.IsNotification = true;
						not.Wave = (string)rk.GetValue("Wave", "");
						not.Options = (int)rk.GetValue("Options", 0);
						not.Duration = (int)rk.GetValue("Duration", 0);
						if (!Variables.NotificationBrowser)
						{
							int i = 0;
							foreach (ADropDown.ADropDownItem item in drpPlaySound.Items)
								if (item.DName.ToLower() == not.Wave.ToLower())
								{
									drpPlaySound.SelectedIndex = i;
									break;
								}
								else
									i++;
						}
						else
							txtNotPlaySound.Text = not.Wave;
						// The check boxes come from the flags derived from Options. For example,
						// Options 0 from a missing value clears all four.
						chkEventFlashlight.Checked = not.Flashlight;
						chkEventMessage.Checked = not.Message;
						chkEventPlaySound.Checked = not.PlaySound;
						chkEventVibrate.Checked = not.Vibration;
						nmrEventDuration.Value = not.Duration;
						rk.Close();
					}
				}
			}
			// Only after this do chkChangeEvent changes add or remove entries again.
			drpNotChanging = false;
		}

		/// <summary>
		/// Opens a drop-down as a full-screen subpage and wires every tap on it to drp_End.
		/// </summary>
		private void drp_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			ADropDown froo = (ADropDown)sender;
			// Empty lists do not open.
			if (froo.Items.Count < 1)
				return;
			// Saves the page scroll offset so drp_End can restore it after the list's own
			// scrolling.
			ADropDown.MemMMT = AForm.MouseMoveTop;
			droppedDown = froo;
			if (froo.Background != null)
			{
				froo.Background.Dispose();
				froo.Background = null;
			}
			// Builds a snapshot of the current page (wallpaper, then GapiDraw and GDI painting)
			// that the popup draws over. Any earlier surface is disposed first.
			froo.Background = new GapiSurface(AScale.Scale(AScale.FullWidth()), AScale.Scale(AScale.FullHeight()));
			Rectangle rcsrc = new Rectangle(0, 0, froo.Background.Width, froo.Background.Height);
			if (Wallpaper != null)
				froo.Background.BltFast(0, 0, Wallpaper);
			DoOnPaint(rcsrc, frmM.CurrentSubpage, froo.Background);
			IntPtr ptr = froo.Background.GetDC();
			using (Graphics g = Graphics.FromHdc(ptr))
			{
				DoGraphicsOnPaint(g, frmM.CurrentSubpage, rcsrc);
			}
			froo.Background.ReleaseDC(ptr);
			// SubTemp keeps the page to return to; drp_End restores it from here.
			froo.SubTemp = frmM.CurrentSubpage;
			frmM.CurrentSubpage = froo.CreateSubpage();
			foreach (AControl ctrl in frmM.CurrentSubpage.Sticky)
				ctrl.MouseUp += new AControl.MouseUpHandler(drp_End);

			int i = 0;
			int selectedBottom = 0;
			int bottom = 0;
			// Marks the selected item and records its bottom edge, plus the bottom edge of the
			// last item.
			foreach (ADropDown.ADropDownItem item in frmM.CurrentSubpage.Movable)
			{
				item.MouseUp += new AControl.MouseUpHandler(drp_End);

				if (i == froo.SelectedIndex)
				{
					item.Selected = true;
					selectedBottom = item.Top + item.Height;
				}
				bottom = item.Top + item.Height;

				i++;
			}
			// Scrolls only when the selected item lies below the visible area. Example: top 40,
			// height 200, scaled margin 60, selectedBottom 300 gives an offset of -(300-60-40) =
			// -200. If bottom is 320, then 20 < 240 and the offset becomes -(320-200-40) = -80.
			if(selectedBottom > frmM.CurrentSubpage.MovableRect.Height + frmM.CurrentSubpage.MovableRect.Top)
			{
				AForm.MouseMoveTop = (selectedBottom - AScale.Scale(60)  - frmM.CurrentSubpage.MovableRect.Top) * -1;
				if (bottom - selectedBottom < frmM.CurrentSubpage.MovableRect.Height + frmM.CurrentSubpage.MovableRect.Top)
					AForm.MouseMoveTop = (bottom - frmM.CurrentSubpage.MovableRect.Height - frmM.CurrentSubpage.MovableRect.Top) * -1;
			}
			else
				AForm.MouseMoveTop = 0;

			Invalidate();
		}

		/// <summary>
		/// Closes the open drop-down. It runs on a tap on any item or any sticky control of the
		/// popup.
		/// </summary>
		private void drp_End(object sender, MouseEventArgs e, bool Movable)
		{
			speedContScr = 0;
			AForm.MouseMoveTop = 0;
			// Running scroll threads are aborted so they stop moving the popup before the page is
			// swapped back.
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
			if (droppedDown != null)
			{
				ADropDown froo = droppedDown;
				// A tapped item sets SelectedIndex to its position in Movable. A sticky control
				// closes the list without changing the selection.
				if (sender is ADropDown.ADropDownItem)
				{
					int i = 0;
					foreach (ADropDown.ADropDownItem item in frmM.CurrentSubpage.Movable)
						if (item == sender)
						{
							froo.SelectedIndex = i;
							break;
						}
						else
							i++;
				}
				if (froo.Background != null)
				{
					froo.Background.Dispose();
					froo.Background = null;
				}
				frmM.CurrentSubpage = froo.SubTemp;
				froo.SubTemp = null;
				droppedDown = null;
			}
			// Restores the offset saved in drp_MouseUp.
			AForm.MouseMoveTop = ADropDown.MemMMT;
			Invalidate();
			// A new scrolling thread is started with speedContScr reset to 0.
			ThContinueScroll = new Thread(new ThreadStart(ContinueScrollingThread));
			ThContinueScroll.Start();
		}

		/// <summary>
		/// Checking adds an override entry built from the current controls; unchecking removes it.
		/// The Marked flag on the list item follows the same state.
		/// </summary>
		private void chkChangeEvent_CheckedChanged(object sender)
		{
			if (drpNotChanging)
				return;
			if (chkChangeEvent.Checked)
			{
				AProfile.ENotification not = new AProfile.ENotification();
				((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).Marked = true;
				not.ID = ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName;
				not.IsNotification = drpNotifications.SelectedIndex != 0;
				not.Name = ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DText;
				if (not.IsNotification)
				{
					not.Wave = ((ADropDown.ADropDownItem)drpPlaySound.Items[drpPlaySound.SelectedIndex]).DName;
					not.Options = 0;
					// Options bits: 8 message, 4 flashlight, 2 vibrate, 1 play sound. Example:
					// message and vibrate give 10.
					if (chkEventMessage.Checked) not.Options += 8;
					if (chkEventFlashlight.Checked) not.Options += 4;
					if (chkEventVibrate.Checked) not.Options += 2;
					if (chkEventPlaySound.Checked) not.Options += 1;
					not.Duration = nmrEventDuration.Value;
				}
				else
				{
					// The ring tone entry stores Sound and Script instead of Options and Duration.
					not.Sound = ((ADropDown.ADropDownItem)drpRingTone.Items[drpRingTone.SelectedIndex]).DName;
					not.Script = ((ADropDown.ADropDownItem)drpRingType.Items[drpRingType.SelectedIndex]).DName;
				}
				profAddEdit.Notifications.Add(not);
			}
			else
			{
				((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).Marked = false;
				// i holds the index of the first matching entry. found guards the case with no
				// match, where i would equal the list count.
				int i = 0;
				bool found = false;
				foreach (AProfile.ENotification not in profAddEdit.Notifications)
					if (not.ID.ToLower() == ((ADropDown.ADropDownItem)drpNotifications.Items[drpNotifications.SelectedIndex]).DName.ToLower())
					{
						found = true;
						break;
					}
					else
						i++;
				if (found)
					profAddEdit.Notifications.RemoveAt(i);
			}
		}

		/// <summary>
		/// The three check boxes act as one choice. _Checked is set on the other two, and the label
		/// is rebuilt from Languages[7] plus the mode text.
		/// </summary>
		private void chkVolume_CheckedChanged(object sender)
		{
			lblVolume.Text = Variables.Languages[7] + " ";
			if (sender == chkNormal && chkNormal.Checked)
			{
				chkVibration._Checked = false;
				chkMute._Checked = false;
				lblVolume.Text += Variables.Languages[92];
			}
			else if (sender == chkMute && chkMute.Checked)
			{
				chkVibration._Checked = false;
				chkNormal._Checked = false;
				lblVolume.Text += Variables.Languages[93];
			}
			else if (sender == chkVibration && chkVibration.Checked)
			{
				chkMute._Checked = false;
				chkNormal._Checked = false;
				lblVolume.Text += Variables.Languages[94];
			}
			// With none checked, the label shows the Languages[91] text instead.
			if (!chkVibration.Checked && !chkNormal.Checked && !chkMute.Checked)
				lblVolume.Text = Variables.Languages[7] + " " + Variables.Languages[91];

			// The volume sliders appear only in normal mode.
			lblSystemVolume.Visible = chkNormal.Checked;
			sldVolume.Visible = chkNormal.Checked;
			lblRingerVolume.Visible = chkNormal.Checked;
			sldRinger.Visible = chkNormal.Checked;

			Invalidate(sVolume.MovableRect);
		}

		private void chkData_CheckedChanged(object sender)
		{
			tglData.Visible = chkData.Checked;
			Invalidate(sConnectivity.MovableRect);
		}

		private void chkPhone_CheckedChanged(object sender)
		{
			tglPhone.Visible = chkPhone.Checked;
			Invalidate(sConnectivity.MovableRect);
		}

		private void chkBT_CheckedChanged(object sender)
		{
			tglBT.Visible = chkBT.Checked;
			// Each button shows only when Bluetooth is managed, its toggle is on and BTVisible
			// matches. Layout is recomputed, by clearing Positioned and repositioning the
			// connectivity subpage, only when a button's visibility actually changes.
			if(btnBTVisible.Visible != (chkBT.Checked && tglBT.Checked && BTVisible))
			{
				btnBTVisible.Visible = chkBT.Checked && tglBT.Checked && BTVisible;
				sConnectivity.Positioned = false;
				PosAddEdit(pAddEdit.SubpageID("sConnectivity"));
			}
			if(btnBTInvisible.Visible != (chkBT.Checked && tglBT.Checked && !BTVisible))
			{
				btnBTInvisible.Visible = chkBT.Checked && tglBT.Checked && !BTVisible;
				sConnectivity.Positioned = false;
				PosAddEdit(pAddEdit.SubpageID("sConnectivity"));
			}
			if (BTVisible)
				lblBTVisible.Text = Variables.Languages[18];
			else
				lblBTVisible.Text = Variables.Languages[19];
			Invalidate(sConnectivity.MovableRect);
		}

		private void chkWifi_CheckedChanged(object sender)
		{
			tglWifi.Visible = chkWifi.Checked;
			Invalidate(sConnectivity.MovableRect);
		}

		private void btnBTVisible_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			// Flips the visibility setting and swaps which of the two buttons is shown.
			BTVisible = !BTVisible;
			btnBTVisible.Visible = BTVisible;
			btnBTInvisible.Visible = !BTVisible;
			if (BTVisible)
				lblBTVisible.Text = Variables.Languages[18];
			else
				lblBTVisible.Text = Variables.Languages[19];
			Invalidate(sConnectivity.MovableRect);
		}

		private void chkBacklight_CheckedChanged(object sender)
		{
			lblACBacklight.Visible = chkBacklight.Checked;
			lblBatBacklight.Visible = chkBacklight.Checked;
			sldACBacklight.Visible = chkBacklight.Checked;
			sldBatBacklight.Visible = chkBacklight.Checked;
			chkAutoBacklight.Visible = chkBacklight.Checked;
			Invalidate(sScreen.MovableRect);
		}

		private void chkAutoBacklight_CheckedChanged(object sender)
		{
			// Automatic backlight greys out both manual sliders without hiding them.
			sldACBacklight.Disabled = chkAutoBacklight.Checked;
			sldBatBacklight.Disabled = chkAutoBacklight.Checked;
		}

		private void btnBrowseSoundfile_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			// Unlike the event browse buttons, this offers three types on WinMo6 and leaves
			// BrowseRingTone unchanged.
			using (frmOpen frmO = new frmOpen("Select a file", Wallpaper, Display, this, SoundPlayer.WinMo6 ? new string[3] { "wav", "mp3", "wma" } : new string[1] { "wav" }, false, false, false, "")) frmO.ShowDialog();
		}
	}
}

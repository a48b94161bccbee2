/*
 * Handles the main form's text input, numeric spinners, timers and chooser callbacks. The focused
 * ATxtBox or ANumeric mirrors its text into the off-screen txtInput box, which, together with the
 * soft input panel, takes the actual typing; FocusedControl records which control that is. A
 * one-shot timer builds the profile list from the numbered subkeys of the application's registry
 * key. Subkey 999 is the required first profile, and when it is absent a first-run screen is shown
 * instead. Import and export move that registry tree to and from a text file of "d," or "s,"
 * prefixed name=value lines.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using ACtrls;
using GapiDrawNet;

namespace GProfile
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Only the focused spinner's text is copied into txtInput, with the caret at the end so
		/// further typing appends to it.
		/// </summary>
		private void nmr_ValueChanged(object sender)
		{
			if(((ANumeric)sender).Focused)
			{
				txtInput.Text = ((ANumeric)sender).Text;
				txtInput.SelectionLength = 0;
				txtInput.SelectionStart = txtInput.Text.Length;
			}
			if(sender == nmrActivate || sender == nmrActivateMinute)
			{
				// A zero-length activation is not allowed, so when both spinners are zero the
				// minute spinner is bumped to 1 and the handler leaves without updating the label.
				if(nmrActivate.Value == 0 && nmrActivateMinute.Value == 0)
				{
					nmrActivateMinute.Value = 1;
					return;
				}

				string format = "";
				try
				{
					// Removes the seconds from the culture's long time pattern, so "HH:mm:ss"
					// becomes "HH:mm"; any failure falls back to "HH:mm".
					format = System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.LongTimePattern.Replace(":ss", string.Empty).Replace(".ss", string.Empty);
				}
				catch
				{
					format = "HH:mm";
				}

				try
				{
					// Shows the end time as now plus hours and minutes, so 1 h 30 min at 14:00
					// gives "15:30" after Languages[102].
					lblActivateUntil.Text = Variables.Languages[102] + " " + DateTime.Now.AddHours(nmrActivate.Value).AddMinutes(nmrActivateMinute.Value).ToString(format);
				}
				catch
				{
					// Used when formatting throws; hour and minute are joined without zero
					// padding, so 9:05 appears as "9:5".
					DateTime AddTime = DateTime.Now.AddHours(nmrActivate.Value).AddMinutes(nmrActivateMinute.Value);
					lblActivateUntil.Text = Variables.Languages[102] + " " + AddTime.Hour + ":" + AddTime.Minute;
				}

				Invalidate(sActivate.MovableRect);
			}
		}

		private void txtBox_LostFocus(object sender)
		{
			// Puts back the placeholder Languages[15] when the name box is left empty;
			// txtBox_GotFocus clears it again.
			if(sender == txtName && txtName.Text == "")
				txtName.Text = Variables.Languages[15];

			FocusedControl = null;
			// The handler is called directly after the change, and it also clears FocusedControl
			// and restarts the scroll thread.
			sip.Enabled = false;
			sip_EnabledChanged(sip, new EventArgs());
		}

		private void txtBox_GotFocus(object sender)
		{
			if(sender == txtName && txtName.Text == Variables.Languages[15])
				txtName.Text = "";

			// Clears the flag on the previously focused control so only one control draws as
			// focused.
			if(FocusedControl != sender)
			{
				if(FocusedControl is ATxtBox)
					((ATxtBox)FocusedControl).focused = false;
				else if(FocusedControl is ANumeric)
					((ANumeric)FocusedControl).focused = false;
			}
			FocusedControl = (AControl)sender;

			// Seeds the hidden box with the control's current text so typing continues from the
			// existing value.
			if(sender is ATxtBox)
				txtInput.Text = ((ATxtBox)sender).Text;
			else if(sender is ANumeric)
				txtInput.Text = ((ANumeric)sender).Text;

			txtInput.SelectionLength = 0;
			txtInput.SelectionStart = txtInput.Text.Length;
			if(Variables.ShowSIP)
			{
				sip.Enabled = true;
				sip_EnabledChanged(sip, new EventArgs());
			}

			Invalidate();
		}
		
		private void txtBox_MouseDown(object sender, MouseEventArgs e, bool Movable)
		{
			// For empty text the caret is left unchanged.
			if(((ATxtBox)sender).Text.Length < 1)
				return;

			using (Graphics g = this.CreateGraphics())
			{
				bool set = false;
				string curstr = "";
				// Finds the caret by measuring ever-longer prefixes until one is at least as wide
				// as the click X. With widths of 6 for "a" and 12 for "ab", a click at X=8 stops
				// at i=1, placing the caret before "b".
				for (int i = 0; i < ((ATxtBox)sender).Text.Length; i++)
				{
					curstr += ((ATxtBox)sender).Text.Substring(i, 1);
					int width = (int)g.MeasureString(curstr, ((ATxtBox)sender).fnt).Width;
					if (width >= e.X)
					{
						txtInput.SelectionStart = i;
						((ATxtBox)sender).CursorPos = i;
						set = true;
						break;
					}
				}
				// A click beyond the end of the text puts the caret after the last character.
				if(!set)
				{
					txtInput.SelectionStart = ((ATxtBox)sender).Text.Length;
					((ATxtBox)sender).CursorPos = ((ATxtBox)sender).Text.Length;
				}
			}
		}
	
		private void sip_EnabledChanged(object sender, EventArgs e)
		{
			if(sip.Enabled)
			{
				// txtName and txtCurCell never scroll. For any other control whose bottom, after
				// the scroll offset, falls below the panel's top, the view scrolls so the
				// control's top sits 20 scaled units from the form's top.
				if(FocusedControl != null && FocusedControl != txtName && FocusedControl != txtCurCell)
				{
					if(FocusedControl.Top + FocusedControl.Height + AForm.MouseMoveTop > sip.Bounds.Top)
						AForm.MouseMoveTop = -(FocusedControl.Top) + AScale.Scale(20);
				}
			}
			else
			{
				// When the panel closes, focus is dropped and ContinueScrollingThread starts on a
				// new thread. Any previous thread is first flagged through bThContinueScroll and
				// then aborted.
				FocusedControl = null;
				if(ThContinueScroll != null)
				{
					bThContinueScroll = false;
					ThContinueScroll.Abort();
					ThContinueScroll = null;
				}
				ThContinueScroll = new System.Threading.Thread(new System.Threading.ThreadStart(ContinueScrollingThread));
				ThContinueScroll.Start();
			}
			Invalidate();
		}

		/// <summary>
		/// Receives the chooser result and does nothing on cancel; Items[0] is read as one path
		/// string. Subpage names are checked before page names, and the first matching branch wins.
		/// </summary>
		public void OpenReturn(ArrayList Items, bool OK)
		{
			if(!OK)
				return;

			// Register Sound in Notifications
			if(frmM.CurrentSubpage.Name == "sNotifications")
			{
				if(BrowseRingTone)
				{
					txtNotRingTone.Text = (string)Items[0];
				}
				else
				{
					txtNotPlaySound.Text = (string)Items[0];
				}
			}

			// Register close Process in CloseWindow
			else if(frmM.CurrentPage.Name == "pCloseWindow")
			{
				// Keeps only the text after the last backslash, so "\Windows\app.exe" becomes
				// "app.exe", and empties the window-title field.
				txtKillProc.Text = ((string)Items[0]).Substring(((string)Items[0]).LastIndexOf("\\") + 1);
				txtCloseWindow.Text = "";
			}

			// Register launch Process in LaunchWindow
			else if(frmM.CurrentPage.Name == "pLaunchWindow")
			{
				txtChooseProgram.Text = (string)Items[0];
			}

			// Register close Process in CondProgramWindow too
			else if(frmM.CurrentPage.Name == "pCondProgramWindow")
			{
				txtCondProgramWindowKillProc.Text = ((string)Items[0]).Substring(((string)Items[0]).LastIndexOf("\\") + 1);
				txtCondProgramWindow.Text = "";
			}

			// Reminders
			else if(frmM.CurrentSubpage.Name == "sReminders")
			{
				txtSoundfile.Text = (string)Items[0];
			}

			// Import / export settings
			else if(frmM.CurrentSubpage.Name == "sImport")
			{
				if(IsImport)
				{
					// Import config
					Cursor.Current = Cursors.WaitCursor;
					System.IO.StreamReader sr = null;
					try
					{
						// Each line loses its first two characters, the type flag and comma, and
						// the rest is split at the first "=". "d" lines are written as integers
						// and all others as strings. A line without "=", or a "d" value that is
						// not a number, throws and ends the import in the catch block.
						sr = new System.IO.StreamReader((string)Items[0], System.Text.Encoding.Default);
						string ln = "";
						while((ln = sr.ReadLine()) != null)
						{
							if(ln.Length > 0)
							{
								bool isint = ln.StartsWith("d");
								ln = ln.Substring(2);
								string key = ln.Substring(0, ln.IndexOf("="));
								string val = ln.Substring(ln.IndexOf("=")+1);
								// A name without a backslash goes straight into the root key, and
								// a value named "key" in any letter case is skipped.
								if(key.Replace(@"\", "") == key)
								{
									Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1", true);
									if(k != null)
									{
										if(key.ToLower() != "key")
										{
											if(isint)
												k.SetValue(key, Convert.ToInt32(val));
											else
												k.SetValue(key, val);
											k.Flush();
										}
										k.Close();
									}
								}
								else
								{
									// For "1\Actions\Sound" the loop ensures "\1" and then
									// "\1\Actions" under the root key, then writes "Sound" into
									// the deepest one. Each missing key is created from the parent
									// ensured in the round before it.
									string[] src = key.Split('\\');
									string cur = "";
									string last = "";
									for(int i = 0; i < src.Length; i++)
									{
										if(i == src.Length-1)
										{
											Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1" + cur, true);
											if(k != null)
											{
												if(isint)
													k.SetValue(src[i], Convert.ToInt32(val));
												else
													k.SetValue(src[i], val);
												k.Flush();
												k.Close();
											}
										}
										else
										{
											cur += "\\" + src[i];
											Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1" + cur, true);
											if(k == null)
											{
												k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1" + last, true);
												if(k != null)
												{
													// cur minus last and its "\" leaves "Sub", the new child path
													// relative to the parent key just opened.
													if(last.Length > 0)
														k.CreateSubKey(cur.Remove(0, last.Length + 1)).Close();
													else
														k.CreateSubKey(cur.Replace(@"\","")).Close();
													k.Flush();
													k.Close();
												}
											}
											else
												k.Close();
											// The key just ensured becomes the parent for the next
											// part.
											last = cur;
										}
									}
								}
							}
						}
						sr.Close();

						// After the success message, the form asks for a reload, polls
						// ReloadSending every 100 ms until it clears, cancels the current page and
						// starts tmrExit, whose tick closes the form.
						Cursor.Current = Cursors.Default;
						MessageBox.Show(Variables.Languages[138], "G-Profile");
						Cursor.Current = Cursors.WaitCursor;
						SendReload();
						while(ReloadSending)
							System.Threading.Thread.Sleep(100);
						btnCancel_MouseUp(new object(), new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0), false);
						// Close App
						tmrExit.Enabled = true;
						Cursor.Current = Cursors.Default;
					}
					catch(Exception ex)
					{
						if(sr != null)
							sr.Close();
						Cursor.Current = Cursors.Default;
						// The reader is closed and the error is shown; values written before the
						// failure stay in the registry.
						MessageBox.Show(Variables.Languages[139] + "\r\n" + ex.InnerException + "\r\n" + ex.Message, "G-Alarm");
					}
				}

				// Export config
				else
				{
					try
					{
						string sPath = (string)Items[0];
						// A chosen root folder "\" becomes "" so the name does not begin with two
						// backslashes. The file is GProfile_ plus a yyyyMMdd_HHmm timestamp with
						// the .agi extension.
						if(sPath == @"\")
							sPath = "";
						string fn = sPath + @"\GProfile_" + DateTime.Now.ToString("yyyyMMdd_HHmm") + ".agi";
						System.IO.StreamWriter sw = new System.IO.StreamWriter(fn, false, System.Text.Encoding.Default);

						// Walks the root key and at most three levels of subkeys. Each value is
						// written as "d," for DWORD or "s," for any other kind, followed by its
						// path relative to the root, "=", and the value as text; the import reads
						// this format back.
						Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1", false);
						if(key != null)
						{
							// Fetch values
							foreach(string sVal in key.GetValueNames())
							{
								string sLine = "";
								Microsoft.Win32.RegistryValueKind rKind = key.GetValueKind(sVal);
								if(rKind == Microsoft.Win32.RegistryValueKind.DWord)
									sLine = "d,";
								else
									sLine = "s,";
								sLine += sVal + "=";
								sLine += Convert.ToString(key.GetValue(sVal));
								// The root value "key" is left out, matching the import, which
								// skips it.
								if(sVal.ToLower() != "key")
									sw.WriteLine(sLine);
							}
							// Fetch subkeys and values
							foreach(string sSubKey in key.GetSubKeyNames())
							{
								// Fetch subkey values
								Microsoft.Win32.RegistryKey subkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1\\" + sSubKey, false);
								if(subkey != null)
								{
									foreach(string sVal in subkey.GetValueNames())
									{
										string sLine = "";
										Microsoft.Win32.RegistryValueKind rKind = subkey.GetValueKind(sVal);
										if(rKind == Microsoft.Win32.RegistryValueKind.DWord)
											sLine = "d,";
										else
											sLine = "s,";
										sLine += sSubKey+@"\" + sVal + "=";
										sLine += Convert.ToString(subkey.GetValue(sVal));
										sw.WriteLine(sLine);
									}
									// Fetch sub-subkeys and values
									foreach(string sSubSubKey in subkey.GetSubKeyNames())
									{
										Microsoft.Win32.RegistryKey subsubkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1\\" + sSubKey + @"\" + sSubSubKey, false);
										if(subsubkey != null)
										{
											foreach(string sVal in subsubkey.GetValueNames())
											{
												string sLine = "";
												Microsoft.Win32.RegistryValueKind rKind = subsubkey.GetValueKind(sVal);
												if(rKind == Microsoft.Win32.RegistryValueKind.DWord)
													sLine = "d,";
												else
													sLine = "s,";
												sLine += sSubKey+@"\"+sSubSubKey+@"\" + sVal + "=";
												sLine += Convert.ToString(subsubkey.GetValue(sVal));
												sw.WriteLine(sLine);
											}
											// Fetch sub-sub-subkeys and values
											foreach(string sSubSubSubKey in subsubkey.GetSubKeyNames())
											{
												Microsoft.Win32.RegistryKey subsubsubkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1\\" + sSubKey + @"\" + sSubSubKey + @"\" + sSubSubSubKey, false);
												if(subsubsubkey != null)
												{
													foreach(string sVal in subsubsubkey.GetValueNames())
													{
														string sLine = "";
														Microsoft.Win32.RegistryValueKind rKind = subsubsubkey.GetValueKind(sVal);
														if(rKind == Microsoft.Win32.RegistryValueKind.DWord)
															sLine = "d,";
														else
															sLine = "s,";
														sLine += sSubKey+@"\"+sSubSubKey+@"\"+sSubSubSubKey+@"\" + sVal + "=";
														sLine += Convert.ToString(subsubsubkey.GetValue(sVal));
														sw.WriteLine(sLine);
													}
													subsubsubkey.Close();
												}
											}
											subsubkey.Close();
										}
									}
									subkey.Close();
								}
							}
							key.Close();
						}
						sw.Close();
						MessageBox.Show(Variables.Languages[140] + "\r\n" + fn, "G-Profile");
					}
					catch(Exception ex)
					{
						MessageBox.Show("Export failed:\r\n" + ex.InnerException + "\r\n" + ex.Message, "G-Profile");
					}
				}
			}
		}

		/// <summary>
		/// Auto-repeat while a spinner button or big clock is held. The interval starts at 600 ms,
		/// and each tick subtracts 7 and clamps to 20..100. So 600 becomes 593, which clamps to
		/// 100, then 93, 86 and on down to 20, speeding up the repeat.
		/// </summary>
		private void tmrUpDown_Tick(object sender, EventArgs e)
		{
			// Accelerate tick
			tmrUpDown.Interval -= 7;
			if(tmrUpDown.Interval < 20)
				tmrUpDown.Interval = 20;
			if(tmrUpDown.Interval > 100)
				tmrUpDown.Interval = 100;

			// A clock that is not in big mode is released, and then the check below stops the
			// timer unless a spinner is still pressed.
			if(MouseDownCtrl is AClock)
			{
				if(((AClock)MouseDownCtrl).IsBig)
				{
					((AClock)MouseDownCtrl).ChangeValue();
					Invalidate(frmM.CurrentSubpage.MovableRect);
				}
				else
					MouseDownCtrl = null;
			}
			if(ANmrMouseDown != null)
			{
				if(ANmrMouseDown.PressedUp)
				{
					ANmrMouseDown.Value = ANmrMouseDown.Value + ANmrMouseDown.Step;
				}
				else if(ANmrMouseDown.PressedDown)
				{
					ANmrMouseDown.Value = ANmrMouseDown.Value - ANmrMouseDown.Step;
				}
				// Only the spinner's own rectangle, shifted by the scroll offset, is redrawn.
				Invalidate(new Rectangle(ANmrMouseDown.Left, ANmrMouseDown.Top + AForm.MouseMoveTop, ANmrMouseDown.Width, ANmrMouseDown.Height));
			}
			// The timer stops once no clock is held and no spinner button is pressed.
			if(!(MouseDownCtrl is AClock))
			{
				if(ANmrMouseDown == null || (!ANmrMouseDown.PressedDown && !ANmrMouseDown.PressedUp))
					tmrUpDown.Enabled = false;
			}
		}

		/// <summary>
		/// Disabling the timer first makes it one-shot. Existing items are disposed, with errors
		/// ignored, and the list is rebuilt from the registry.
		/// </summary>
		private void tmrLoadProfiles_Tick(object sender, EventArgs e)
		{
			tmrLoadProfiles.Enabled = false;

			try
			{
				foreach(AProfileItem i in sMain.Movable)
					i.Dispose();
			}
			catch{}
			sMain.Movable.Clear();
			ArrayList ProfIDs = new ArrayList();
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1", false);
			bool RKeyUsedOnFirstRun = false;
			if(key != null)
			{
				// Only subkey names that parse as integers become profiles. Any other name throws
				// in Convert.ToInt32 and is skipped with intID still -1.
				foreach(string sSubKey in key.GetSubKeyNames())
				{
					int intID = -1;
					try
					{
						intID = Convert.ToInt32(sSubKey);
					}
					catch{}
					if(intID > -1)
					{
						AProfile prof = new AProfile();
						prof.Load(sSubKey);
						ProfIDs.Add(prof);
						if(intID == 999)
							RKeyUsedOnFirstRun = true;
					}
				}
				key.Close();
			}
			
			// First run
			if(!RKeyUsedOnFirstRun)
			{
				// Without profile 999, the list is replaced by a centred 160×95 button with labels
				// above and below, and all three open the add/edit page. They are created once and
				// repositioned on every load.
				FirstRun = true;
				sMain.MovableRect = new Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight() - 40);
				if(btnFirstRun == null)
				{
					btnFirstRun = new AButton();
					btnFirstRun.Owner = this;
					btnFirstRun.Image = ASkin.PNGFromFile(@"main\firstrun");
					btnFirstRun.Image_p = ASkin.PNGFromFile(@"main\firstrun_p");
					btnFirstRun.MouseUp+=new AControl.MouseUpHandler(btnFirstRun_MouseUp);
					lblFirstRunTop = new ALabel();
					lblFirstRunTop.Owner = this;
					lblFirstRunTop.Font = new Font("Tahoma", 9, FontStyle.Regular);
					lblFirstRunTop.HAlign = TextHAlignment.Center;
					lblFirstRunTop.MouseUp+=new AControl.MouseUpHandler(btnFirstRun_MouseUp);
					lblFirstRunBottom = new ALabel();
					lblFirstRunBottom.Owner = this;
					lblFirstRunBottom.Font = new Font("Tahoma", 9, FontStyle.Regular);
					lblFirstRunBottom.VAlign = TextVAlignment.Top;
					lblFirstRunBottom.HAlign = TextHAlignment.Center;
					lblFirstRunBottom.MouseUp+=new AControl.MouseUpHandler(btnFirstRun_MouseUp);
				}
				btnFirstRun.Rectangle = new Rectangle(AScale.FullWidth() / 2 - 80, sMain.MovableRect.Height / AScale.Ratio / 2 - 43, 160, 95);
				lblFirstRunTop.Rectangle = new Rectangle(0, btnFirstRun.Top / AScale.Ratio - 40, AScale.FullWidth(), 40);
				lblFirstRunTop.Text = Variables.Languages[131];
				lblFirstRunBottom.Rectangle = new Rectangle(0, btnFirstRun.Bottom / AScale.Ratio, AScale.FullWidth(), (sMain.MovableRect.Height - btnFirstRun.Bottom) / AScale.Ratio);
				lblFirstRunBottom.Text = Variables.Languages[132];
				sMain.Movable.Add(btnFirstRun);
				sMain.Movable.Add(lblFirstRunBottom);
				sMain.Movable.Add(lblFirstRunTop);
				sMain.Sticky.Clear();
				sMain.Sticky.Add(mnuMenu);
				sMain.Sticky.Add(btnMenu);
				Invalidate();
			}
			
			// Show profiles
			else if(ProfIDs.Count > 0)
			{
				// Sorted with AProfile's own comparison, then stacked using the next free Y of the
				// movable area.
				ProfIDs.Sort();
				foreach(AProfile p in ProfIDs)
				{
					AProfileItem pi = new AProfileItem();
					pi.Owner = this;
					pi.Profile = p;
					pi.Top = sMain.GetNextMovableY() / AScale.Ratio;
					pi.MouseUp += new AControl.MouseUpHandler(AProfileItem_MouseUp);
					sMain.Movable.Add(pi);
					Invalidate(sMain.MovableRect);
				}
			}
			
			// Set current profile
			if(!FirstRun)
			{
				// CurrentProfile defaults to 999. The matching item's name is shown as active, or
				// the label is blanked when no loaded item has that ID.
				key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1", false);
				if(key != null)
				{
					// Current profile
					int prid = (int)key.GetValue("CurrentProfile", 999);
					key.Close();
					bool hide = false;
					foreach(AProfileItem i in sMain.Movable)
					{
						if(i.Profile.ID == prid)
						{
							hide = true;
							lblActiveProfile.Text = i.Profile.Name;
							break;
						}
					}
					if(!hide)
						lblActiveProfile.Text = "";
					try
					{
						Invalidate(lblActiveProfile.Rectangle);
					}
					catch{}
				}
			}
		}

		/// <summary>
		/// Marks every add/edit subpage unloaded and unpositioned so they rebuild. It then edits a
		/// new profile with ID 999, name Languages[105] and icon "0", reached by fading to
		/// pAddEdit.
		/// </summary>
		private void btnFirstRun_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			// default Add / Edit
			foreach(ASubPage s in pAddEdit.SubPages)
			{
				s.Loaded = false;
				s.Positioned = false;
			}
			// default profAddEdit
			profAddEdit = new AProfile();
			profAddEdit.Name = Variables.Languages[105];
			profAddEdit.ID = 999;
			profAddEdit.Icon = "0";

			LoadAddEdit(0);

			PageAfterFade = frmM.PageID("pAddEdit");
			SubPageAfterFade = 0;
			DoFadeOut(AFadeDirection.TopToBottom);
		}

		private void AProfileItem_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			// Select clicked item
			foreach(AProfileItem i in sMain.Movable)
				i.Selected = (i == sender);

			// Protect first profile - it is always required
			if(((AProfileItem)sender).Profile.ID != 999)
			{

				// Delete profile and reload profiles
				if(AProfileItem.EditMode && e.X < AScale.Scale(52))
				{
					// In edit mode, a tap in the leftmost 52 scaled units deletes after
					// confirmation, where No is the default button. It then reloads the list
					// through tmrLoadProfiles with the scroll reset to the top.
					if(MessageBox.Show(Variables.Languages[98], "G-Profile", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
					{
						((AProfileItem)sender).Profile.Delete();
						sMain.Movable.Clear();
						tmrLoadProfiles.Enabled = true;
						AForm.MouseMoveTop = 0;
					}
				}

				// Set profile on/off and send reload
				else if(!AProfileItem.EditMode && e.X < AScale.Scale(52))
				{
					((AProfileItem)sender).Profile.Enabled = !((AProfileItem)sender).Profile.Enabled;
					((AProfileItem)sender).Profile.SaveEnabled();
					// Outside edit mode the same area toggles the profile, saves only that flag
					// and requests a reload.
					SendReload();
				}

			}

			Invalidate(sMain.MovableRect);
		}

		/// <summary>
		/// One-shot; closing from a tick runs after the import handler that enabled it has
		/// returned.
		/// </summary>
		private void tmrExit_Tick(object sender, EventArgs e)
		{
			tmrExit.Enabled = false;
			Close();
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtInput = new System.Windows.Forms.TextBox();
			this.sip = new Microsoft.WindowsCE.Forms.InputPanel();
			this.tmrInvalidate = new System.Windows.Forms.Timer();
			this.tmrStart = new System.Windows.Forms.Timer();
			this.tmrUpDown = new System.Windows.Forms.Timer();
			this.tmrLoadProfiles = new System.Windows.Forms.Timer();
			this.tmrExit = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// txtInput
			// 
			this.txtInput.Location = new System.Drawing.Point(0, -100);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(100, 21);
			this.txtInput.TabIndex = 0;
			this.txtInput.TextChanged += new System.EventHandler(this.txtInput_TextChanged);
			this.txtInput.Validated += new System.EventHandler(this.txtInput_Validated);
			this.txtInput.LostFocus += new System.EventHandler(this.txtInput_LostFocus);
			// 
			// sip
			// 
			this.sip.EnabledChanged += new System.EventHandler(this.sip_EnabledChanged);
			// 
			// tmrInvalidate
			// 
			this.tmrInvalidate.Interval = 20;
			this.tmrInvalidate.Tick += new System.EventHandler(this.tmrInvalidate_Tick);
			// 
			// tmrStart
			// 
			this.tmrStart.Interval = 50;
			this.tmrStart.Tick += new System.EventHandler(this.tmrStart_Tick);
			// 
			// tmrUpDown
			// 
			this.tmrUpDown.Interval = 600;
			this.tmrUpDown.Tick += new System.EventHandler(this.tmrUpDown_Tick);
			// 
			// tmrLoadProfiles
			// 
			this.tmrLoadProfiles.Interval = 10;
			this.tmrLoadProfiles.Tick += new System.EventHandler(this.tmrLoadProfiles_Tick);
			// 
			// tmrExit
			// 
			this.tmrExit.Tick += new System.EventHandler(this.tmrExit_Tick);
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.txtInput);
			this.Name = "frmMain";
			this.Text = "G-Profile";
			this.MouseUp += new MouseEventHandler(this.frmMain_MouseUp);
			this.Resize += new System.EventHandler(this.frmMain_Resize);
			this.MouseDown += new MouseEventHandler(this.frmMain_MouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.MouseMove += new MouseEventHandler(this.frmMain_MouseMove);
			this.ResumeLayout(false);
		}
		#endregion

	}
}

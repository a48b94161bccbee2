/*
 * Commits the OK button for the main form's pages. btnOK_MouseUp reads frmM.CurrentPage.Name and
 * copies that page's controls into shared form state: profAddEdit, condAddEdit, the options in
 * Variables, or the Movable lists of subpages such as sConditions, sClose, sProgram and
 * sCallFilter. Branches that lead on to another editor prepare it, set PageAfterFade and
 * SubPageAfterFade, start DoFadeOut and return; every other path ends in btnCancel_MouseUp. Saving
 * or activating a profile sends text commands over TCP to loopback ports. SendReload hands that
 * work to a worker thread guarded by the ReloadSending flag.
 */
using System;
using System.Drawing;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Text;
using GProfile;
using ACtrls;
using static ACtrls.ADropDown;

namespace GProfile
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		#region Implementation for page specific functions
		/// <summary>
		/// Chooses its work from the current page name. The add-profile branch, and the
		/// add-condition choices with ID 0 to 3, return early after starting a fade; a failed
		/// cell-condition load also returns early. Every other case, including one whose input
		/// check fails, falls through to btnCancel_MouseUp at the end with the same arguments.
		/// </summary>
		private void btnOK_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			#region pProfileList
			if (frmM.CurrentPage.Name=="pAddProfile")
			{
				// Clears Loaded and Positioned on every edit subpage so LoadAddEdit rebuilds them
				// for the new profile rather than showing the previous one's controls.
				foreach (ASubPage s in pAddEdit.SubPages)
				{
					s.Loaded=false;
					s.Positioned=false;
				}
				if (chkCopyProfile.Checked)
				{
					profAddEdit=new AProfile();
					// Copies the profile named by the selected drop-down item's DName. The loaded
					// ID and OrderBy are then overwritten, and the name is replaced by
					// Languages[15], the same text used as the fallback name when a profile is
					// saved with an empty name.
					profAddEdit.Load(((ADropDownItem) drpAddProfile.Items[drpAddProfile.SelectedIndex]).DName);
					profAddEdit.ID=-1;
					profAddEdit.OrderBy=999;
					profAddEdit.Name=Variables.Languages[15];
				}
				else profAddEdit=new AProfile();
				LoadAddEdit(0);
				PageAfterFade=frmM.PageID("pAddEdit");
				SubPageAfterFade=0;
				DoFadeOut(AFadeDirection.TopToBottom);
				return;
			}
				#endregion
				#region pOptions
			else if (frmM.CurrentPage.Name=="pOptions")
			{
				// Options are split in two groups. PIN, ActivateDefault, SetOperator and Debug
				// mark svcChanged; the QS flags mark qsChanged. Each group triggers its own
				// SendSvc call below, and only when a value actually differs from the stored one.
				bool svcChanged=false;
				bool qsChanged=false;
				if (Variables.PIN!=txtPIN.Text)
				{
					Variables.PIN=txtPIN.Text;
					svcChanged=true;
				}
				if (Variables.ActivateDefault!=chkActivateDefault.Checked)
				{
					Variables.ActivateDefault=chkActivateDefault.Checked;
					svcChanged=true;
				}
				if (Variables.QSHide!=chkQSHide.Checked)
				{
					Variables.QSHide=chkQSHide.Checked;
					qsChanged=true;
				}
				if (Variables.SetOperator!=chkSetOperator.Checked)
				{
					Variables.SetOperator=chkSetOperator.Checked;
					svcChanged=true;
				}
				if (Variables.Debug!=chkDebugMode.Checked)
				{
					Variables.Debug=chkDebugMode.Checked;
					svcChanged=true;
				}
				if (Variables.QSPhone!=chkQSPhone.Checked)
				{
					Variables.QSPhone=chkQSPhone.Checked;
					qsChanged=true;
				}
				if (Variables.QSWifi!=chkQSWifi.Checked)
				{
					Variables.QSWifi=chkQSWifi.Checked;
					qsChanged=true;
				}
				if (Variables.QSData!=chkQSData.Checked)
				{
					Variables.QSData=chkQSData.Checked;
					qsChanged=true;
				}
				if (Variables.QSBT!=chkQSBT.Checked)
				{
					Variables.QSBT=chkQSBT.Checked;
					qsChanged=true;
				}
				// A language change is stored and only announced with a restart message; nothing
				// is sent to the service for it.
				if (Variables.Language!=(string) Languages[cmbLang.SelectedIndex])
				{
					Variables.Language=(string) Languages[cmbLang.SelectedIndex];
					System.Windows.Forms.MessageBox.Show("You have to restart G-Profile to apply your changes!","G-Profile");
				}
				// The key is trimmed before comparing, so adding spaces around an unchanged key
				// does not count as a change.
				if (Variables.RegKey!=txtRegKey.Text.Trim())
				{
					Variables.RegKey=txtRegKey.Text.Trim();
					System.Windows.Forms.MessageBox.Show("You have to restart G-Profile to apply your changes!","G-Profile");
				}
				// Options are saved on every OK from this page, even when nothing changed, and
				// before either SendSvc call.
				Functions.SaveOptions();
				if (svcChanged) SendSvc("options",19846,true);
				if (qsChanged) SendSvc("options",19847,false);
			}
				#endregion
				#region PAddCondition
			else if (frmM.CurrentPage.Name=="pAddCondition")
			{
				// Each selected item acts on its own. IDs 0 to 3 open a dedicated editor and
				// return at once, so only the first such item counts. IDs 4 to 8 add a finished
				// condition and let the loop continue, so several of them can be added in one
				// click.
				foreach (AControl c in sAddCondition.Movable)
				{
					if (((AAddConditionItem) c).Selected)
					{
						if (((AAddConditionItem) c).ID==0)
						{
							// Resets the time subpage so LoadCondTime fills it freshly for the new
							// CTime held in condAddEdit.
							sCondTime.Positioned=false;
							sCondTime.Loaded=false;
							condAddEdit=new AConditions.CTime();
							LoadCondTime();
							PageAfterFade=frmM.PageID("pCondTime");
							SubPageAfterFade=0;
							DoFadeOut(AFadeDirection.TopToBottom);
							return;
						}
						else if (((AAddConditionItem) c).ID==1)
						{
							foreach (ASubPage s in pCondAppt.SubPages)
							{
								s.Loaded=false;
								s.Positioned=false;
							}
							condAddEdit=new AConditions.CAppt();
							LoadCondAppt(0);
							PageAfterFade=frmM.PageID("pCondAppt");
							SubPageAfterFade=0;
							DoFadeOut(AFadeDirection.TopToBottom);
							return;
						}
						else if  (((AAddConditionItem) c).ID==2)
						{
							sCondCell.Positioned=false;
							sCondCell.Loaded=false;
							condAddEdit=new AConditions.CCellID();
							// When LoadCondCell reports failure, the user sees Languages[86] and
							// the method returns before the fade and before btnCancel_MouseUp, so
							// the current page stays open.
							if (!LoadCondCell())
							{
								System.Windows.Forms.MessageBox.Show(Variables.Languages[86],"G-Profile");
								return;
							}
							else
							{
								PageAfterFade=frmM.PageID("pCondCell");
								SubPageAfterFade=0;
								DoFadeOut(AFadeDirection.TopToBottom);
								return;
							}
						}
						else if (((AAddConditionItem) c).ID==3)
						{
							sCondProgram.Loaded=false;
							sCondProgram.Positioned=false;
							condAddEdit=new AConditions.CProgram();
							LoadCondProgram();
							// closeEditID is cleared so the program-window page opened next takes
							// the add branch instead of editing an existing entry.
							closeEditID=null;
							sCondProgramWindow.Loaded=false;
							sCondProgramWindow.Positioned=false;
							LoadCondProgramWindow();
							SubPageAfterFade=0;
							PageAfterFade=frmM.PageID("pCondProgramWindow");
							DoFadeOut(AFadeDirection.TopToBottom);
							return;
						}
						else if (((AAddConditionItem) c).ID==4)
						{
							AConditions.CActiveSync c1=new AConditions.CActiveSync();
							// Conditions without their own editor take MustBeMet from the
							// drop-down: index 0 means must be met, any other index means it must
							// not.
							c1.MustBeMet=(drpCondition.SelectedIndex==0);
							AConditionItem c2=new AConditionItem();
							c2.Owner=this;
							c2.Condition=c1;
							// The next free Y of the list is divided by AScale.Ratio to give the
							// unscaled value stored in Top. For example, with a ratio of 2 and a
							// next Y of 140, Top becomes 70.
							c2.Top=(sConditions.GetNextMovableY()/AScale.Ratio);
							c2.MouseUp+=new AControl.MouseUpHandler(AConditionItem_MouseUp);
							sConditions.Movable.Add(c2);
						}
						else if (((AAddConditionItem) c).ID==5)
						{
							AConditions.CACDC c1=new AConditions.CACDC();
							c1.MustBeMet=(drpCondition.SelectedIndex==0);
							AConditionItem c2=new AConditionItem();
							c2.Owner=this;
							c2.Condition=c1;
							c2.Top=(sConditions.GetNextMovableY()/AScale.Ratio);
							c2.MouseUp+=new AControl.MouseUpHandler(AConditionItem_MouseUp);
							sConditions.Movable.Add(c2);
						}
						else if (((AAddConditionItem) c).ID==6)
						{
							AConditions.CHeadset c1=new AConditions.CHeadset();
							c1.MustBeMet=(drpCondition.SelectedIndex==0);
							AConditionItem c2=new AConditionItem();
							c2.Owner=this;
							c2.Condition=c1;
							c2.Top=(sConditions.GetNextMovableY()/AScale.Ratio);
							c2.MouseUp+=new AControl.MouseUpHandler(AConditionItem_MouseUp);
							sConditions.Movable.Add(c2);
						}
						else if (((AAddConditionItem) c).ID==7)
						{
							AConditions.CHandsfree c1=new AConditions.CHandsfree();
							c1.MustBeMet=(drpCondition.SelectedIndex==0);
							AConditionItem c2=new AConditionItem();
							c2.Owner=this;
							c2.Condition=c1;
							c2.Top=(sConditions.GetNextMovableY()/AScale.Ratio);
							c2.MouseUp+=new AControl.MouseUpHandler(AConditionItem_MouseUp);
							sConditions.Movable.Add(c2);
						}
						else if (((AAddConditionItem) c).ID==8)
						{
							AConditions.CCall c1=new AConditions.CCall();
							c1.MustBeMet=(drpCondition.SelectedIndex==0);
							AConditionItem c2=new AConditionItem();
							c2.Owner=this;
							c2.Condition=c1;
							c2.Top=(sConditions.GetNextMovableY()/AScale.Ratio);
							c2.MouseUp+=new AControl.MouseUpHandler(AConditionItem_MouseUp);
							sConditions.Movable.Add(c2);
						}
					}
				}
			}
				#endregion
				#region PActivate
			else if (frmM.CurrentPage.Name=="pActivate")
			{
				// Sends the service a switch command for profAddEdit. Any exception from
				// connecting, sending or the registry write is caught and reported with the same
				// message.
				bool bSuccess=false;
				Socket s=new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
				try
				{
					s.Connect(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 19846));
					// The duration is sent in minutes: hours times 60 plus minutes. For example, 2
					// and 15 with ID 3 gives "switch 3 135\n". Forever overrides this with a
					// duration of 0.
					string sBuffer="switch " + profAddEdit.ID.ToString() + " " + ((nmrActivate.Value*60)+nmrActivateMinute.Value) + "\n";
					if (chkForever.Checked) sBuffer="switch " + profAddEdit.ID.ToString() + " 0\n";
					byte[] bBuffer=System.Text.Encoding.UTF8.GetBytes(sBuffer);
					s.Send(bBuffer,bBuffer.Length,SocketFlags.None);
					bSuccess=true;
					// The subkey name is the ID padded to three digits, so ID 7 opens "007".
					// ActivateFor stores hours and minutes joined by a dot, such as "2.15". The
					// subkey is only opened, never created, so nothing is written when it is
					// missing.
					RegistryKey rk=Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1\\" + profAddEdit.ID.ToString("000"),true);
					if (rk!=null)
					{
						rk.SetValue("ActivateFor",nmrActivate.Value.ToString() + "." + nmrActivateMinute.Value.ToString());
						rk.Flush();
						rk.Close();
						rk=null;
					}
				}
				catch
				{
					bSuccess=false;
				}
				// The socket is closed whether or not the try block finished.
				s.Close();
				if (!bSuccess)
					System.Windows.Forms.MessageBox.Show("Can't reach G-Profile service!","G-Profile");
			}
				#endregion
				#region pCondTime
			else if (frmM.CurrentPage.Name=="pCondTime")
			{
				// At least one weekday must be ticked. Otherwise no condition is built and the
				// method just falls through to btnCancel_MouseUp.
				if (chkMo.Checked || chkTu.Checked || chkWe.Checked ||
					chkTh.Checked || chkFr.Checked || chkSa.Checked ||
					chkSu.Checked)
				{
					AConditions.CTime t1=new AConditions.CTime();
					// A negative condID means a new condition, whose MustBeMet comes from the
					// drop-down. When editing, the earlier condMBM value is kept and SetCondition
					// replaces the existing entry instead of adding one.
					if (condID<0) t1.MustBeMet=(drpCondition.SelectedIndex==0);
					else t1.MustBeMet=condMBM;
					t1.Mo=chkMo.Checked;
					t1.Tu=chkTu.Checked;
					t1.We=chkWe.Checked;
					t1.Th=chkTh.Checked;
					t1.Fr=chkFr.Checked;
					t1.Sa=chkSa.Checked;
					t1.Su=chkSu.Checked;
					t1.StartMinute=clkStart.Minute;
					t1.StartHour=clkStart._Hour;
					t1.EndMinute=clkEnd.Minute;
					t1.EndHour=clkEnd._Hour;
					if (condID<0)
					{
						AConditionItem c2=new AConditionItem();
						c2.Owner=this;
						c2.Condition=t1;
						c2.Top=(sConditions.GetNextMovableY()/AScale.Ratio);
						c2.MouseUp+=new AControl.MouseUpHandler(AConditionItem_MouseUp);
						sConditions.Movable.Add(c2);
					}
					else SetCondition(t1);
				}
			}
				#endregion
				#region pCondAppt
			else if (frmM.CurrentPage.Name=="pCondAppt")
			{
				// The appointment condition is kept only if at least one checkbox on any loaded
				// subpage is ticked. Both loops stop at the first ticked box.
				bool washere=false;
				foreach (ASubPage s in pCondAppt.SubPages)
				{
					if (s.Loaded)
					{
						foreach (AControl c in s.Movable)
						{
							if (c is AChkBox)
							{
								if (((AChkBox) c).Checked)
								{
									washere=true;
									break;
								}
							}
						}
					}
					if (washere) break;
				}
				if (washere)
				{
					// Unlike the other condition pages, this one updates the CAppt object already
					// held in condAddEdit rather than building a new one.
					AConditions.CAppt t=(AConditions.CAppt) condAddEdit;
					if (condID<0) t.MustBeMet=(drpCondition.SelectedIndex==0);
					else t.MustBeMet=condMBM;
					// Unloaded subpages are skipped, so those fields keep the condition's values.
					if (sCondApptStatus.Loaded)
					{
						t.StatusFree=chkStatFree.Checked;
						t.tStatusFree=tglStatFree.Checked;
						t.StatusTentative=chkStatTentative.Checked;
						t.tStatusTentative=tglStatTentative.Checked;
						t.StatusBusy=chkStatBusy.Checked;
						t.tStatusBusy=tglStatBusy.Checked;
						t.StatusOOF=chkStatOOF.Checked;
						t.tStatusOOF=tglStatOOF.Checked;
					}
					if (sCondApptSens.Loaded)
					{
						t.SensNormal=chkSensNormal.Checked;
						t.tSensNormal=tglSensNormal.Checked;
						t.SensPersonal=chkSensPersonal.Checked;
						t.tSensPersonal=tglSensPersonal.Checked;
						t.SensPrivate=chkSensPrivate.Checked;
						t.tSensPrivate=tglSensPrivate.Checked;
						t.SensConfidential=chkSensConfidential.Checked;
						t.tSensConfidential=tglSensConfidential.Checked;
					}
					if (sCondApptTimes.Loaded)
					{
						t.StartMinutes=nmrStartBefore.Value;
						t.EndMinutes=nmrEndAfter.Value;
					}
					if (sCondApptCat.Loaded)
					{
						// Categories are rebuilt from scratch. Each ticked checkbox is matched to
						// every switch whose Name equals the checkbox Text, and each match adds
						// one CApptCat whose Enabled copies that switch.
						t.Categories.Clear();
						foreach (AControl cx in sCondApptCat.Movable)
						{
							if (cx is AChkBox)
							{
								if (((AChkBox) cx).Checked)
								{
									foreach (AControl c in sCondApptCat.Movable)
									{
										if (c is ASwitch && c.Name==((AChkBox) cx).Text)
										{
											AConditions.CAppt.CApptCat t2=new AConditions.CAppt.CApptCat();
											t2.Enabled=(((ASwitch) c).Checked);
											t2.Name=c.Name;
											t.Categories.Add(t2);
										}
									}
								}
							}
						}
					}
					if (condID<0)
					{
						AConditionItem c2=new AConditionItem();
						c2.Owner=this;
						c2.Condition=t;
						c2.Top=(sConditions.GetNextMovableY()/AScale.Ratio);
						c2.MouseUp+=new AControl.MouseUpHandler(AConditionItem_MouseUp);
						sConditions.Movable.Add(c2);
					}
					else SetCondition(t);
				}
			}
				#endregion
				#region pCondCell
			else if (frmM.CurrentPage.Name=="pCondCell")
			{
				// The condition is saved only when the subpage holds more than one control. Only
				// ACellIDItem controls add entries, each contributing its FirstLine as a cell ID.
				if (sCondCell.Movable.Count>1)
				{
					AConditions.CCellID c=new AConditions.CCellID();
					if (condID<0) c.MustBeMet=(drpCondition.SelectedIndex==0);
					else c.MustBeMet=condMBM;
					foreach (AControl c1 in sCondCell.Movable)
					{
						if (c1 is ACellIDItem)
							c.CellIDs.Add(((ACellIDItem) c1).FirstLine);
					}
					if (condID<0)
					{
						AConditionItem c2=new AConditionItem();
						c2.Owner=this;
						c2.Condition=c;
						c2.Top=(sConditions.GetNextMovableY()/AScale.Ratio);
						c2.MouseUp+=new AControl.MouseUpHandler(AConditionItem_MouseUp);
						sConditions.Movable.Add(c2);
					}
					else SetCondition(c);
				}
			}
				#endregion
				#region pCondProgram
			else if (frmM.CurrentPage.Name=="pCondProgram")
			{
				if (sCondProgram.Movable.Count>0)
				{
					AConditions.CProgram t=new AConditions.CProgram();
					if (condID<0) t.MustBeMet=(drpCondition.SelectedIndex==0);
					else t.MustBeMet=condMBM;
					// Every control in sCondProgram.Movable is handled as an ACloseItem. Each
					// becomes one program entry carrying its name, foreground rule and
					// window-or-process flag.
					foreach (ACloseItem c in sCondProgram.Movable)
					{
						AConditions.CProgram.CProgramProgram r=new AConditions.CProgram.CProgramProgram();
						r.Name=c.FirstLine;
						r.MustBeForeground=c.MustBeForeground;
						r.IsWindowName=c.IsWindowName;
						t.Programs.Add(r);
					}
					if (condID<0)
					{
						AConditionItem c2=new AConditionItem();
						c2.Owner=this;
						c2.Condition=t;
						c2.Top=(sConditions.GetNextMovableY()/AScale.Ratio);
						c2.MouseUp+=new AControl.MouseUpHandler(AConditionItem_MouseUp);
						sConditions.Movable.Add(c2);
					}
					else SetCondition(t);
				}
			}
			else if (frmM.CurrentPage.Name=="pCloseWindow")
			{
				// A null closeEditID or an index of -1 means add a new entry; otherwise the entry
				// at that position in sClose is edited.
				if (closeEditID==null || closeEditID.Index==-1)
				{
					ACloseItem au=new ACloseItem();
					au.Owner=this;
					// The window name wins when both boxes have text. With both empty, FirstLine
					// stays unset and the check below adds nothing.
					if (txtCloseWindow.Text.Trim().Length>0)
					{
						au.FirstLine=txtCloseWindow.Text.Trim();
						au.SecondLine=Variables.Languages[36];
						au.IsWindowName=true;
					}
					else if (txtKillProc.Text.Trim().Length>0)
					{
						au.FirstLine=txtKillProc.Text.Trim();
						au.SecondLine=Variables.Languages[37];
						au.IsWindowName=false;
					}
					if (au.FirstLine!=null && au.FirstLine.Length>0)
					{
						au.MouseUp+=new AControl.MouseUpHandler(CloseItem_MouseUp);
						au.Top=(sClose.GetNextMovableY()/AScale.Ratio);
						sClose.Movable.Add(au);
					}
				}
				else
				{
					// Items are counted in list order until the count reaches closeEditID.Index.
					// If both text boxes are empty, the item keeps its old text.
					int cnt=0;
					foreach (ACloseItem item in sClose.Movable)
					{
						if (cnt==closeEditID.Index)
						{
							if (txtCloseWindow.Text.Trim().Length>0)
							{
								item.FirstLine=txtCloseWindow.Text.Trim();
								item.SecondLine=Variables.Languages[36];
								item.IsWindowName=true;
							}
							else if (txtKillProc.Text.Trim().Length>0)
							{
								item.FirstLine=txtKillProc.Text.Trim();
								item.SecondLine=Variables.Languages[37];
								item.IsWindowName=false;
							}
						}
						cnt++;
					}
				}
			}
			else if (frmM.CurrentPage.Name=="pCondProgramWindow")
			{
				if (closeEditID==null || closeEditID.Index==-1)
				{
					ACloseItem au=new ACloseItem();
					au.Owner=this;
					// Same add-or-edit scheme as the close-window page, but entries go to
					// sCondProgram and also carry the MustBeForeground checkbox.
					au.MustBeForeground=chkCondProgramWindow.Checked;
					if (txtCondProgramWindow.Text.Trim().Length>0)
					{
						au.FirstLine=txtCondProgramWindow.Text.Trim();
						au.SecondLine=Variables.Languages[36];
						au.IsWindowName=true;
					}
					else if (txtCondProgramWindowKillProc.Text.Trim().Length>0)
					{
						au.FirstLine=txtCondProgramWindowKillProc.Text.Trim();
						au.SecondLine=Variables.Languages[37];
						au.IsWindowName=false;
					}
					if (au.FirstLine!=null && au.FirstLine.Length>0)
					{
						au.MouseUp+=new AControl.MouseUpHandler(CloseItem_MouseUp);
						au.Top=(sCondProgram.GetNextMovableY()/AScale.Ratio);
						sCondProgram.Movable.Add(au);
					}
				}
				else
				{
					int cnt=0;
					foreach (ACloseItem item in sCondProgram.Movable)
					{
						if (cnt==closeEditID.Index)
						{
							// When editing, the foreground flag is updated even if both text boxes
							// are empty and the name stays unchanged.
							item.MustBeForeground=chkCondProgramWindow.Checked;
							if (txtCondProgramWindow.Text.Trim().Length>0)
							{
								item.FirstLine=txtCondProgramWindow.Text.Trim();
								item.SecondLine=Variables.Languages[36];
								item.IsWindowName=true;
							}
							else if (txtCondProgramWindowKillProc.Text.Trim().Length>0)
							{
								item.FirstLine=txtCondProgramWindowKillProc.Text.Trim();
								item.SecondLine=Variables.Languages[37];
								item.IsWindowName=false;
							}
						}
						cnt++;
					}
				}
			}
			else if (frmM.CurrentPage.Name=="pLaunchWindow" && txtChooseProgram.Text.Trim().Length>0)
			{
				if (launchEditID==null || launchEditID.Index==-1)
				{
					ALaunchItem au=new ALaunchItem();
					au.Owner=this;
					// The first line is the part after the last backslash plus a space and the
					// arguments; the second line is everything before that backslash. For example,
					// "\Windows\calc.exe" with "-x" gives "calc.exe -x" and "\Windows". With no
					// backslash, the whole text is the file name and the second line is empty.
					au.FirstLine=txtChooseProgram.Text.Trim().Substring(txtChooseProgram.Text.Trim().LastIndexOf("\\")+1) + " " + txtArguments.Text;
					au.SecondLine=txtChooseProgram.Text.Trim().Substring(0,Math.Max(0,txtChooseProgram.Text.Trim().LastIndexOf("\\")));
					au.Arguments=txtArguments.Text;
					// Path keeps the untrimmed text, while the displayed lines use the trimmed
					// one.
					au.Path=txtChooseProgram.Text;
					if (au.FirstLine!=null && au.FirstLine.Length>0)
					{
						au.MouseUp+=new AControl.MouseUpHandler(LaunchItem_MouseUp);
						au.Top=(sProgram.GetNextMovableY()/AScale.Ratio);
						sProgram.Movable.Add(au);
					}
				}
				else
				{
					int cnt=0;
					foreach (ALaunchItem item in sProgram.Movable)
					{
						if (cnt==launchEditID.Index)
						{
							item.FirstLine=txtChooseProgram.Text.Trim().Substring(txtChooseProgram.Text.Trim().LastIndexOf("\\")+1) + " " + txtArguments.Text;
							item.SecondLine=txtChooseProgram.Text.Trim().Substring(0,Math.Max(0,txtChooseProgram.Text.Trim().LastIndexOf("\\")));
							item.Arguments=txtArguments.Text;
							item.Path=txtChooseProgram.Text;
							break;
						}
						cnt++;
					}
				}
			}
			else if (frmM.CurrentPage.Name=="pBrowseWindow")
			{
				// Takes the FirstLine of the first selected window name. When none is selected, an
				// empty string is written.
				string s="";
				foreach (AWindowName item in sBrowseWindow.Movable)
				{
					if (item.Selected)
					{
						s=item.FirstLine;
						break;
					}
				}
				// Fills the window box of whichever page opened the browser and empties its
				// process box, since the window name takes priority when both are set.
				if (isCondProgram)
				{
					txtCondProgramWindow.Text=s;
					txtCondProgramWindowKillProc.Text="";
				}
				else
				{
					txtCloseWindow.Text=s;
					txtKillProc.Text="";
				}
			}
				#endregion
				#region pAddEdit
			else if (frmM.CurrentPage.Name=="pAddEdit")
			{
				// Each section is copied only if its subpage was loaded. Subpages the user never
				// opened keep the values profAddEdit already had.
				if (sConditions.Loaded)
				{
					profAddEdit.Conditions.Clear();
					foreach (AConditionItem c1 in sConditions.Movable)
						profAddEdit.Conditions.Add(c1.Condition);
				}
				if (sName.Loaded)
				{
					profAddEdit.Name=txtName.Text;
					// A name that is empty or all spaces falls back to Languages[15]. The icon
					// falls back to "0" when no icon is selected.
					if (profAddEdit.Name.Trim().Length<1) profAddEdit.Name=Variables.Languages[15];
					profAddEdit.Icon="0";
					foreach (AIcon item in sName.Movable)
						if (item.Selected)
						{
							profAddEdit.Icon=item.Name;
							break;
						}
				}
				if (sVolume.Loaded)
				{
					// Maps the radio-style checkboxes to a code: normal 0, mute 1, vibration 2,
					// and 3 when none of the three is ticked.
					if (chkNormal.Checked) profAddEdit.Volume=0;
					else if (chkMute.Checked) profAddEdit.Volume=1;
					else if (chkVibration.Checked) profAddEdit.Volume=2;
					else profAddEdit.Volume=3;
					profAddEdit.SysVolume=sldVolume.Value;
					profAddEdit.RingVolume=sldRinger.Value;
				}
				if (sConnectivity.Loaded)
				{
					profAddEdit.Wifi=chkWifi.Checked;
					profAddEdit.tWifi=tglWifi.Checked;
					profAddEdit.Bluetooth=chkBT.Checked;
					profAddEdit.tBluetooth=tglBT.Checked;
					profAddEdit.BluetoothVisible=BTVisible;
					profAddEdit.Phone=chkPhone.Checked;
					profAddEdit.tPhone=tglPhone.Checked;
					profAddEdit.Data=chkData.Checked;
					profAddEdit.tData=tglData.Checked;
				}
				if (sProgram.Loaded)
				{
					profAddEdit.Programs.Clear();
					foreach (ALaunchItem item in sProgram.Movable)
					{
						AProfile.EProgram sp=new GProfile.AProfile.EProgram();
						sp.Arguments=item.Arguments;
						sp.Name=item.Path;
						profAddEdit.Programs.Add(sp);
					}
				}
				if (sClose.Loaded)
				{
					profAddEdit.Close.Clear();
					foreach (ACloseItem item in sClose.Movable)
					{
						AProfile.EClose sp=new GProfile.AProfile.EClose();
						sp.Name=item.FirstLine;
						sp.IsWindowName=item.IsWindowName;
						profAddEdit.Close.Add(sp);
					}
				}
				if (sReminders.Loaded)
				{
					profAddEdit.SMS=chkSMS.Checked;
					profAddEdit.MMS=chkMMS.Checked;
					profAddEdit.EMails=chkEMails.Checked;
					profAddEdit.Calls=chkCalls.Checked;
					profAddEdit.RemindEvery=tglRemindersEvery.SelectedIndex;
					profAddEdit.RemindSound=chkSoundfile.Checked;
					profAddEdit.RemindSoundFile=txtSoundfile.Text;
					profAddEdit.RemindVibrate=chkVibrate.Checked;
				}
				if (sCallFilter.Loaded)
				{
					profAddEdit.CallFilter=drpCallFilter.SelectedIndex;
					profAddEdit.CallFilterListNr.Clear();
					foreach (AContactItem contact in sCallFilter.Movable)
					{
						AProfile.EContact sp=new GProfile.AProfile.EContact();
						sp.Name=contact.FirstLine;
						sp.Number=contact.SecondLine;
						// Reverses the pAddNumber rule. An entry whose second line shows the
						// Languages[155] label stores its name as the number.
						if (contact.SecondLine==Variables.Languages[155]) sp.Number=sp.Name;
						profAddEdit.CallFilterListNr.Add(sp);
					}
				}
				if (sScreen.Loaded)
				{
					if (ABacklight.Supported())
					{
						int mb=ABacklight.GetMinBright();
						profAddEdit.PowerManagement=chkBacklight.Checked;
						// The sliders hold values above the device minimum, so the minimum is
						// added back. For example, a minimum of 10 and a slider at 40 stores 50.
						profAddEdit.OnBattery=(sldBatBacklight.Value+mb);
						profAddEdit.OnAC=(sldACBacklight.Value+mb);
						profAddEdit.AutoBacklight=chkAutoBacklight.Checked;
					}
				}
				// Saves the profile first, then asks the service to reload, so the reload picks up
				// the saved profile.
				profAddEdit.Save();
				SendReload();

				// On first run, the flag is cleared and PosMain is called once after the first
				// save.
				if (FirstRun)
				{
					FirstRun=false;
						PosMain();
				}
				tmrLoadProfiles.Enabled=true;
			}
			else if (frmM.CurrentPage.Name=="pAddNumber")
			{
				// Without an edit index, a new contact is added to sCallFilter, named from
				// addnumberEditID.Name when one was given and from Languages[153] otherwise.
				if (addnumberEditID==null || addnumberEditID.Index<0)
				{
					AContactItem c=new AContactItem();
					c.Owner=this;
					if (addnumberEditID!=null && addnumberEditID.Name!=null) c.FirstLine=addnumberEditID.Name;
					if (c.FirstLine.Length<1) c.FirstLine=Variables.Languages[153];
					c.Number=txtAddNumber.Text;
					// When the number equals the name, the second line shows the Languages[155]
					// label instead of repeating the number.
					if (c.Number==c.FirstLine) c.SecondLine=Variables.Languages[155];
					else c.SecondLine=txtAddNumber.Text;
					c.MouseUp+=new AControl.MouseUpHandler(AContactItem_MouseUp);
					// The item is placed at the list's next free Y, unscaled by AScale.Ratio, with
					// full width and a height of 35.
					c.Rectangle=new Rectangle(0,sCallFilter.GetNextMovableY()/AScale.Ratio,AScale.FullWidth(),35);
					sCallFilter.Movable.Add(c);
				}
				else //Edit!!!
				{
					int cnt=0;
					foreach (AContactItem item in sCallFilter.Movable)
					{
						if (cnt==addnumberEditID.Index)
						{
							// In edit mode, both the name and the number of the item at the edit
							// index are overwritten, and the same label rule is applied.
							item.FirstLine=addnumberEditID.Name;
							item.Number=txtAddNumber.Text;
							if (item.Number==item.FirstLine) item.SecondLine=Variables.Languages[155];
							else item.SecondLine=txtAddNumber.Text;
							break;
						}
						cnt++;
					}
				}
			}
			#endregion
			// Reached by every branch that did not return early.
			btnCancel_MouseUp(sender,e,Movable);
		}
		#endregion
		#region MouseDown Functions
		private void AContactItem_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			foreach (AContactItem c in sCallFilter.Movable)
			{
				// Keeps a single selection: only the clicked contact stays selected. Edit and
				// Remove are enabled and the form is repainted.
				c.Selected=(c==sender);
			}
			btnEdit.Disabled=false;
			btnRemove.Disabled=false;
			Invalidate();
		}
		#endregion

		#region Misc functions
		private void SendReload()
		{
			// Polls ReloadSending every 100 ms on the calling thread, showing a wait cursor, until
			// any earlier reload has finished. It then sets the flag before starting the worker,
			// so the next call waits for this one.
			System.Windows.Forms.Cursor.Current=System.Windows.Forms.Cursors.WaitCursor;
			while (ReloadSending) Thread.Sleep(100);		
			System.Windows.Forms.Cursor.Current=System.Windows.Forms.Cursors.Default;
			ReloadSending=true;
			System.Threading.Thread t=new System.Threading.Thread(new ThreadStart(DoSendReload));
			t.Start();
		}

		/// <summary>
		/// Sends "reload\n" to port 19846 and reports a failure with a message box. It then sends
		/// the same line to port 19847 and ignores any failure there.
		/// </summary>
		private void DoSendReload()
		{
			Debug.W("UI","Sending: reload");
			bool bSuccess=false;
			Socket s=new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
			try
			{
				s.Connect(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 19846));
				byte[] bBuffer=System.Text.Encoding.UTF8.GetBytes("reload\n");
				s.Send(bBuffer,bBuffer.Length,SocketFlags.None);
				bSuccess=true;
			}
			catch
			{
				bSuccess=false;
			}
			s.Close();
			if (!bSuccess)
				System.Windows.Forms.MessageBox.Show("Can't reach G-Profile service!","G-Profile");
			s=new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
			try
			{
				s.Connect(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 19847));
				byte[] bBuffer=System.Text.Encoding.UTF8.GetBytes("reload\n");
				s.Send(bBuffer,bBuffer.Length,SocketFlags.None);
			}
			catch {}
			s.Close();
			// The flag is cleared only after a further 500 ms pause, so back-to-back SendReload
			// calls are spaced at least that far apart.
			Thread.Sleep(500);
			ReloadSending=false;
		}

		private void AConditionItem_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			foreach (AConditionItem c in sConditions.Movable)
			{
				// A click on the sender less than AScale.Scale(48) pixels from its left edge
				// toggles that condition's MustBeMet and leaves its own selection unchanged. Every
				// other item goes to the else branch and is deselected. For example, a click at X
				// 20 on item B of three toggles B and clears A and C.
				if (e.X<AScale.Scale(48) && c==sender)
				{
					c.Condition.MustBeMet=(!c.Condition.MustBeMet);
				}
				else 
				{
					// Any item reaching this branch enables Remove and Edit, even when it is being
					// deselected.
					c.Selected=(c==sender);
					btnRemove.Disabled=false;
					btnEdit.Disabled=false;
				}
			}
			Invalidate();
		}
		#endregion
	}
}

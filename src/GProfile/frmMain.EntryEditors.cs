/*
 * Builds and lays out four entry editor screens of the main form: a phone number, a profile with
 * an optional source profile, a program with arguments, and a window or process entry. Each Load
 * method registers its page and subpage with frmM by name, creates the subpage's controls while
 * its Loaded flag is false, and then calls the matching Pos method. Each Pos method rebuilds the
 * subpage's Sticky list from the shared cancel, OK and spacer buttons along the bottom 40 pixels.
 * It also rebuilds the Movable list, stacking the content top-down with GetNextMovableY. The big
 * cancel and OK buttons are fields shared by all four screens, created by whichever Load method
 * runs while btnCancelBig is still null. Browse buttons use the Pocket Outlook contact chooser,
 * open frmOpen, or fade to the browse-window page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
namespace GProfile
{
	public partial class frmMain : Form
	{
		/// <summary>
		/// Page and subpage names are set on every call because Contains looks them up by name,
		/// which keeps the two Add calls from adding them again when this method runs a second
		/// time.
		/// </summary>
		private void LoadAddNumber()
		{
			this.pAddNumber.Name = "pAddNumber";
			this.sAddNumber.Name = "sAddNumber";
			if (!this.pAddNumber.Contains("sAddNumber"))
			{
				this.pAddNumber.SubPages.Add(this.sAddNumber);
			}
			if (!this.frmM.Contains("pAddNumber"))
			{
				this.frmM.Pages.Add(this.pAddNumber);
			}
			// Controls are built only while Loaded is false. A later call with Loaded still true
			// just repositions, so the text box keeps what it holds and is not refilled from
			// addnumberEditID.
			if (!this.sAddNumber.Loaded)
			{
				// A null btnCancelBig stands for both big buttons, since in each Load method here
				// btnOKBig is created in the same block. Their MouseUp handlers are therefore
				// attached once, not once per screen.
				if (this.btnCancelBig == null)
				{
					this.btnCancelBig = new ACtrls.AButton();
					this.btnCancelBig.Image = ACtrls.ASkin.XPNGFromFile("common\\cancel_big");
					this.btnCancelBig.Image_p = ACtrls.ASkin.XPNGFromFile("common\\cancel_big_p");
					this.btnCancelBig.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnCancel_MouseUp);
					this.btnOKBig = new ACtrls.AButton();
					this.btnOKBig.Image = ACtrls.ASkin.XPNGFromFile("common\\ok_big");
					this.btnOKBig.Image_p = ACtrls.ASkin.XPNGFromFile("common\\ok_big_p");
					this.btnOKBig.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnOK_MouseUp);
				}
				this.lblAddNumber = new ACtrls.ALabel();
                this.lblAddNumber.Owner = this;
                this.lblAddNumber.AutoSize = true;
                this.lblAddNumber.Font = this.stdFont;
                this.lblAddNumber.Text = Variables.Languages[154];
				this.txtAddNumber = new ACtrls.ATxtBox();
				this.txtAddNumber.Owner = this;
				if (this.addnumberEditID == null)
				{
					this.txtAddNumber.Text = "";
				}
				else
				{
					this.txtAddNumber.Text = this.addnumberEditID.Number;
				}
				// The text is set before TextChanged is hooked, so filling in the stored number
				// cannot reach txtAddNumber_TextChanged and rename the entry.
				this.txtAddNumber.GotFocus += new ACtrls.ATxtBox.GotFocusHandler(this.txtBox_GotFocus);
				this.txtAddNumber.LostFocus += new ACtrls.ATxtBox.LostFocusHandler(this.txtBox_LostFocus);
				this.txtAddNumber.MouseDown += new ACtrls.AControl.MouseDownHandler(this.txtBox_MouseDown);
				this.txtAddNumber.TextChanged += new ACtrls.ATxtBox.TextChangedHandler(this.txtAddNumber_TextChanged);
				this.btnBrowseNumber = new ACtrls.AButton();
				this.btnBrowseNumber.Image = ACtrls.ASkin.XPNGFromFile("add\\browse");
				this.btnBrowseNumber.Image_p = ACtrls.ASkin.XPNGFromFile("add\\browse_p");
				this.btnBrowseNumber.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnBrowseNumber_MouseUp);
				// Loaded is set last. PosAddNumber returns early while it is false, so the call
				// just below lays out the new controls.
				this.sAddNumber.Loaded = true;
			}
			this.PosAddNumber();
		}

		private void txtAddNumber_TextChanged(object sender)
		{
			// A changed number while editing an entry replaces its stored name with a fixed
			// language string, so a contact name from the browse button no longer matches the
			// typed number. Focus echoes the same text back and renames nothing.
			if (this.addnumberEditID != null && this.txtAddNumber.Text != this.addnumberEditID.Number)
			{
				this.addnumberEditID.Name = Variables.Languages[153];
			}
		}

		/// <summary>
		/// Takes a number from a contact in up to two steps: pick a contact, then either use the
		/// contact's own string or pick one of its phone properties in a second dialog. If the
		/// first dialog is not confirmed, contact stays null and only the dispose and repaint at
		/// the end run.
		/// </summary>
		private void btnBrowseNumber_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			Contact contact = null;
			ChooseContactDialog chooseContactDialog = new ChooseContactDialog();
			chooseContactDialog.Owner = this;
			chooseContactDialog.ChooseContactOnly = true;
			if (chooseContactDialog.ShowDialog() == DialogResult.OK)
			{
				contact = chooseContactDialog.SelectedContact;
				// The question defaults to Button2, so No is preselected. Only an explicit Yes
				// uses the contact's ToString value as both number and name.
				if (MessageBox.Show(Variables.Languages[156], "G-Profile", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					// Text is set before Number and Name. If txtAddNumber_TextChanged renames an
					// existing entry here, the Name assignment below overwrites that with the
					// contact's string.
					this.txtAddNumber.Text = contact.ToString();
					if (this.addnumberEditID == null)
					{
						// A new EContact is created when the screen was opened without an entry,
						// so the chosen values have somewhere to be stored.
						this.addnumberEditID = new AProfile.EContact();
					}
					this.addnumberEditID.Number = contact.ToString();
					this.addnumberEditID.Name = contact.ToString();
				}
				else
				{
					// The first dialog is disposed and a second one opened in property-only mode.
					// It is limited to phone properties and preset to the chosen contact, so only
					// that contact's numbers are offered.
					chooseContactDialog.Dispose();
					chooseContactDialog = new ChooseContactDialog();
					chooseContactDialog.Owner = this;
					chooseContactDialog.ChoosePropertyOnly = true;
					chooseContactDialog.RequiredProperties = new ContactProperty[] { ContactProperty.AllPhone };
					chooseContactDialog.SelectedContact = contact;
					if (chooseContactDialog.ShowDialog() == DialogResult.OK)
					{
						this.txtAddNumber.Text = chooseContactDialog.SelectedPropertyValue;
						if (this.addnumberEditID == null)
						{
							this.addnumberEditID = new AProfile.EContact();
						}
						this.addnumberEditID.Number = chooseContactDialog.SelectedPropertyValue;
						// Here the number is the picked phone value while the name is the
						// contact's string, unlike the Yes branch where both are the same.
						this.addnumberEditID.Name = contact.ToString();
					}
				}
			}
			// Disposes whichever dialog is current, which after the other branch is the second
			// one. Invalidating MovableRect repaints the content area above the button bar so the
			// new text shows.
			chooseContactDialog.Dispose();
			this.Invalidate(this.sAddNumber.MovableRect);
		}

		/// <summary>
		/// Returns early until LoadAddNumber has created the controls that are positioned below.
		/// </summary>
		private void PosAddNumber()
		{
			if (!this.sAddNumber.Loaded)
			{
				return;
			}
			// The bottom bar is 40 high. Cancel is 120 wide at the left edge and OK is 120 wide at
			// the right edge. The spacer fills the FullWidth - 240 between them, starting where
			// cancel ends.
			this.btnCancelBig.Rectangle = new Rectangle(0, ACtrls.AScale.FullHeight() - 40, 120, 40);
			this.btnOKBig.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 120, ACtrls.AScale.FullHeight() - 40, 120, 40);
			// The cancel button's right edge is read back from the control and divided by
			// AScale.Ratio, as GetNextMovableY is below, before it goes into a new Rectangle.
			this.btnCommonSpacer.Rectangle = new Rectangle((this.btnCancelBig.Left + this.btnCancelBig.Width) / ACtrls.AScale.Ratio, ACtrls.AScale.FullHeight() - 40, ACtrls.AScale.FullWidth() - 240, 40);
			// With FullWidth 240, cancel ends at 120 and OK starts at 120, so the test holds and
			// the zero-width spacer is hidden. With FullWidth 320 the spacer is 80 wide and shown.
			if (this.btnCancelBig.Left + this.btnCancelBig.Width >= this.btnOKBig.Left)
			{
				this.btnCommonSpacer.Visible = false;
			}
			else
			{
				this.btnCommonSpacer.Visible = true;
			}
			// Both lists are cleared first, so calling this again rebuilds them instead of adding
			// each control a second time.
			this.sAddNumber.Movable.Clear();
			this.sAddNumber.Sticky.Clear();
			// MovableRect spans the full width and everything above the 40-pixel bar, keeping the
			// scrolling content clear of the sticky buttons.
			this.sAddNumber.MovableRect = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 40);
			this.sAddNumber.Sticky.Add(this.btnCancelBig);
			this.sAddNumber.Sticky.Add(this.btnOKBig);
			this.sAddNumber.Sticky.Add(this.btnCommonSpacer);
			// The label is inset 7 on each side, which is why its width is FullWidth - 14.
			this.lblAddNumber.Rectangle = new Rectangle(7, 7, ACtrls.AScale.FullWidth() - 14, 25);
			this.sAddNumber.Movable.Add(this.lblAddNumber);
			// The text box and browse button both read GetNextMovableY before either is added, so
			// they get the same Y and share one row 10 below the label. With FullWidth 240 the box
			// runs from 14 to 184 and the button from 188 to 233.
			this.txtAddNumber.Rectangle = new Rectangle(14, this.sAddNumber.GetNextMovableY() / ACtrls.AScale.Ratio + 10, ACtrls.AScale.FullWidth() - 70, 30);
			this.btnBrowseNumber.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 52, this.sAddNumber.GetNextMovableY() / ACtrls.AScale.Ratio + 10, 45, 30);
			this.sAddNumber.Movable.Add(this.txtAddNumber);
			this.sAddNumber.Movable.Add(this.btnBrowseNumber);
			this.sAddNumber.Positioned = true;
		}

		/// <summary>
		/// Builds the profile screen: two radio buttons and a drop-down of the profiles on sMain
		/// that is shown only while chkCopyProfile is checked.
		/// </summary>
		private void LoadAddProfile()
		{
			this.pAddProfile.Name = "pAddProfile";
			this.sAddProfile.Name = "sAddProfile";
			if (!this.pAddProfile.Contains("sAddProfile"))
			{
				this.pAddProfile.SubPages.Add(this.sAddProfile);
			}
			if (!this.frmM.Contains("pAddProfile"))
			{
				this.frmM.Pages.Add(this.pAddProfile);
			}
			if (!this.sAddProfile.Loaded)
			{
				if (this.btnCancelBig == null)
				{
					this.btnCancelBig = new ACtrls.AButton();
					this.btnCancelBig.Image = ACtrls.ASkin.XPNGFromFile("common\\cancel_big");
					this.btnCancelBig.Image_p = ACtrls.ASkin.XPNGFromFile("common\\cancel_big_p");
					this.btnCancelBig.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnCancel_MouseUp);
					this.btnOKBig = new ACtrls.AButton();
					this.btnOKBig.Image = ACtrls.ASkin.XPNGFromFile("common\\ok_big");
					this.btnOKBig.Image_p = ACtrls.ASkin.XPNGFromFile("common\\ok_big_p");
					this.btnOKBig.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnOK_MouseUp);
				}
				// The shared spacer is created here when null. It has only an image and no MouseUp
				// handler.
				if (this.btnCommonSpacer == null)
				{
					this.btnCommonSpacer = new ACtrls.AButton();
					this.btnCommonSpacer.Image = ACtrls.ASkin.XPNGFromFile("common\\spacer");
				}
				this.chkAddProfile = new ACtrls.ARadio();
                this.chkAddProfile.Owner = this;
                // chkAddProfile starts checked and chkCopyProfile unchecked, matching the hidden
                // drop-down set below.
                this.chkAddProfile.Checked = true;
                this.chkAddProfile.Text = Variables.Languages[159];
				// Both radios share one handler, which keeps them mutually exclusive.
				this.chkAddProfile.CheckedChanged += new ACtrls.ARadio.CheckedChangedHandler(this.chkAddProfile_CheckedChanged);
				this.chkCopyProfile = new ACtrls.ARadio();
				this.chkCopyProfile.Owner = this;
                this.chkCopyProfile.Checked = false;
                this.chkCopyProfile.Text = Variables.Languages[158];
				this.chkCopyProfile.CheckedChanged += new ACtrls.ARadio.CheckedChangedHandler(this.chkAddProfile_CheckedChanged);
				this.drpAddProfile = new ACtrls.ADropDown();
				this.drpAddProfile.Owner = this;
				// selected keeps the index of the profile with ID 999, or stays 0 so the first item
				// is selected when no such profile exists.
				int selected = 0, Count = 0;
				// Every entry of sMain.Movable is cast to AProfileItem. Each item's key is the
				// profile ID padded to three digits, so 7 becomes 007, and its text is the profile
				// name. If several profiles have ID 999, the last one found is selected.
				foreach (AProfileItem current in this.sMain.Movable)
				{
					this.drpAddProfile.Items.Add(new ACtrls.ADropDown.ADropDownItem(current.Profile.ID.ToString("000"), current.Profile.Name));
                    if (current.Profile.ID == 999)
                    {
                        selected = Count;
                    }
                    Count++;
				}
				this.drpAddProfile.SelectedIndex = selected;
				this.drpAddProfile.Visible = this.chkCopyProfile.Checked;
				this.drpAddProfile.MouseUp += new ACtrls.AControl.MouseUpHandler(this.drp_MouseUp);
				this.sAddProfile.Loaded = true;
			}
			this.PosAddProfile();
		}

		/// <summary>
		/// Setting the other radio's Checked inside this handler can raise CheckedChanged again.
		/// RadioChanging makes that nested call return at once, so the pair is set only once per
		/// change. Example: unchecking chkAddProfile sets chkCopyProfile to true, the nested call
		/// is ignored, and the drop-down becomes visible.
		/// </summary>
		private void chkAddProfile_CheckedChanged(object sender)
		{
			if (this.RadioChanging)
			{
				return;
			}
			this.RadioChanging = true;
			// A sender that is neither radio changes no check state but still refreshes the
			// drop-down's visibility and repaints.
			if (sender == this.chkAddProfile)
			{
				this.chkCopyProfile.Checked = !this.chkAddProfile.Checked;
			}
			else
			{
				if (sender == this.chkCopyProfile)
				{
					this.chkAddProfile.Checked = !this.chkCopyProfile.Checked;
				}
			}
			this.drpAddProfile.Visible = this.chkCopyProfile.Checked;
			this.Invalidate(this.sAddProfile.MovableRect);
			this.RadioChanging = false;
		}

		/// <summary>
		/// Uses the same bottom bar as PosAddNumber. The content is the two radios at full width
		/// and the drop-down inset 14 on each side.
		/// </summary>
		private void PosAddProfile()
		{
			if (!this.sAddProfile.Loaded)
			{
				return;
			}
			this.btnCancelBig.Rectangle = new Rectangle(0, ACtrls.AScale.FullHeight() - 40, 120, 40);
            this.btnOKBig.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 120, ACtrls.AScale.FullHeight() - 40, 120, 40);
            this.btnCommonSpacer.Rectangle = new Rectangle((this.btnCancelBig.Left + this.btnCancelBig.Width) / ACtrls.AScale.Ratio, ACtrls.AScale.FullHeight() - 40, ACtrls.AScale.FullWidth() - 240, 40);
			if (this.btnCancelBig.Left + this.btnCancelBig.Width >= this.btnOKBig.Left)
			{
				this.btnCommonSpacer.Visible = false;
			}
			else
			{
				this.btnCommonSpacer.Visible = true;
			}
			this.sAddProfile.Movable.Clear();
			this.sAddProfile.Sticky.Clear();
			this.sAddProfile.MovableRect = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 40);
			this.sAddProfile.Sticky.Add(this.btnCancelBig);
			this.sAddProfile.Sticky.Add(this.btnOKBig);
			this.sAddProfile.Sticky.Add(this.btnCommonSpacer);
            // Only Top and Width are set on the radios; their Left and Height are left as the
            // control has them.
            this.chkAddProfile.Top = 7;
			this.chkAddProfile.Width = ACtrls.AScale.FullWidth();
			this.sAddProfile.Movable.Add(this.chkAddProfile);
			// chkCopyProfile sits directly under chkAddProfile with no added gap, while the
			// drop-down gets 10 more below it.
			this.chkCopyProfile.Top = this.sAddProfile.GetNextMovableY() / ACtrls.AScale.Ratio;
			this.chkCopyProfile.Width = ACtrls.AScale.FullWidth();
			this.sAddProfile.Movable.Add(this.chkCopyProfile);
			this.drpAddProfile.Rectangle = new Rectangle(14, this.sAddProfile.GetNextMovableY() / ACtrls.AScale.Ratio + 10, ACtrls.AScale.FullWidth() - 28, 30);
			// The current SelectedIndex is assigned again after the new Rectangle, running its
			// setter with the same value.
			this.drpAddProfile.SelectedIndex = this.drpAddProfile.SelectedIndex;
			this.sAddProfile.Movable.Add(this.drpAddProfile);
			this.sAddProfile.Positioned = true;
		}

		/// <summary>
		/// Builds the launch screen: a program box with a browse button, and an arguments box. When
		/// editing, they are filled from launchEditID's Name and Arguments; for a new entry, both
		/// start empty.
		/// </summary>
		private void LoadLaunchWindow()
		{
			this.pLaunchWindow.Name = "pLaunchWindow";
			this.sLaunchWindow.Name = "sLaunchWindow";
			if (!this.pLaunchWindow.Contains("sLaunchWindow"))
			{
				this.pLaunchWindow.SubPages.Add(this.sLaunchWindow);
			}
			if (!this.frmM.Contains("pLaunchWindow"))
			{
				this.frmM.Pages.Add(this.pLaunchWindow);
			}
			if (!this.sLaunchWindow.Loaded)
			{
				if (this.btnCancelBig == null)
				{
					this.btnCancelBig = new ACtrls.AButton();
					this.btnCancelBig.Image = ACtrls.ASkin.XPNGFromFile("common\\cancel_big");
					this.btnCancelBig.Image_p = ACtrls.ASkin.XPNGFromFile("common\\cancel_big_p");
					this.btnCancelBig.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnCancel_MouseUp);
					this.btnOKBig = new ACtrls.AButton();
					this.btnOKBig.Image = ACtrls.ASkin.XPNGFromFile("common\\ok_big");
					this.btnOKBig.Image_p = ACtrls.ASkin.XPNGFromFile("common\\ok_big_p");
					this.btnOKBig.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnOK_MouseUp);
				}
				this.lblChooseProgram = new ACtrls.ALabel();
                this.lblChooseProgram.Owner = this;
                this.lblChooseProgram.AutoSize = true;
                this.lblChooseProgram.Font = this.stdFont;
                this.lblChooseProgram.Text = Variables.Languages[38];
				this.txtChooseProgram = new ACtrls.ATxtBox();
				this.txtChooseProgram.Owner = this;
				if (this.launchEditID == null)
				{
					this.txtChooseProgram.Text = "";
				}
				else
				{
					this.txtChooseProgram.Text = this.launchEditID.Name;
				}
				this.txtChooseProgram.GotFocus += new ACtrls.ATxtBox.GotFocusHandler(this.txtBox_GotFocus);
				this.txtChooseProgram.LostFocus += new ACtrls.ATxtBox.LostFocusHandler(this.txtBox_LostFocus);
				this.txtChooseProgram.MouseDown += new ACtrls.AControl.MouseDownHandler(this.txtBox_MouseDown);
				this.btnBrowseLaunch = new ACtrls.AButton();
				this.btnBrowseLaunch.Image = ACtrls.ASkin.XPNGFromFile("add\\browse");
				this.btnBrowseLaunch.Image_p = ACtrls.ASkin.XPNGFromFile("add\\browse_p");
				this.btnBrowseLaunch.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnBrowseLaunch_MouseUp);
				this.lblArguments = new ACtrls.ALabel();
				this.lblArguments.Owner = this;
				this.lblArguments.AutoSize = true;
				this.lblArguments.Font = this.stdFont;
                this.lblArguments.Text = Variables.Languages[39];
				this.txtArguments = new ACtrls.ATxtBox();
				this.txtArguments.Owner = this;
				if (this.launchEditID == null)
				{
					this.txtArguments.Text = "";
				}
				else
				{
					this.txtArguments.Text = this.launchEditID.Arguments;
				}
				this.txtArguments.GotFocus += new ACtrls.ATxtBox.GotFocusHandler(this.txtBox_GotFocus);
				this.txtArguments.LostFocus += new ACtrls.ATxtBox.LostFocusHandler(this.txtBox_LostFocus);
				this.txtArguments.MouseDown += new ACtrls.AControl.MouseDownHandler(this.txtBox_MouseDown);
				this.sLaunchWindow.Loaded = true;
			}
			this.PosLaunchWindow();
		}

		/// <summary>
		/// Shows frmOpen modally with a * filter and this form passed in, then disposes it. This
		/// handler reads no result from the dialog.
		/// </summary>
		private void btnBrowseLaunch_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			frmOpen frmO = new frmOpen("Select a file", Wallpaper, Display, this, new string[] { "*" }, false, false, false, "");
			frmO.ShowDialog();
			frmO.Dispose();
		}

		private void PosLaunchWindow()
		{
			if (!this.sLaunchWindow.Loaded)
			{
				return;
			}
			this.btnCancelBig.Rectangle = new Rectangle(0, ACtrls.AScale.FullHeight() - 40, 120, 40);
            this.btnOKBig.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 120, ACtrls.AScale.FullHeight() - 40, 120, 40);
			this.btnCommonSpacer.Rectangle = new Rectangle((this.btnCancelBig.Left + this.btnCancelBig.Width) / ACtrls.AScale.Ratio, ACtrls.AScale.FullHeight() - 40, ACtrls.AScale.FullWidth() - 240, 40);
			if (this.btnCancelBig.Left + this.btnCancelBig.Width >= this.btnOKBig.Left)
			{
				this.btnCommonSpacer.Visible = false;
			}
			else
			{
				this.btnCommonSpacer.Visible = true;
			}
			this.sLaunchWindow.Movable.Clear();
			this.sLaunchWindow.Sticky.Clear();
			this.sLaunchWindow.MovableRect = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 40);
			this.sLaunchWindow.Sticky.Add(this.btnCancelBig);
			this.sLaunchWindow.Sticky.Add(this.btnOKBig);
			this.sLaunchWindow.Sticky.Add(this.btnCommonSpacer);
			this.lblChooseProgram.Rectangle = new Rectangle(7, 7, ACtrls.AScale.FullWidth() - 14, 25);
			this.sLaunchWindow.Movable.Add(this.lblChooseProgram);
			this.txtChooseProgram.Rectangle = new Rectangle(14, this.sLaunchWindow.GetNextMovableY() / ACtrls.AScale.Ratio + 10, ACtrls.AScale.FullWidth() - 70, 30);
			this.btnBrowseLaunch.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 52, this.sLaunchWindow.GetNextMovableY() / ACtrls.AScale.Ratio + 10, 45, 30);
			this.sLaunchWindow.Movable.Add(this.txtChooseProgram);
			this.sLaunchWindow.Movable.Add(this.btnBrowseLaunch);
			// A gap of 20 before the arguments label separates the two groups, against 10 between
			// each label and its box. The arguments box keeps FullWidth - 70 although no button
			// sits beside it.
			this.lblArguments.Rectangle = new Rectangle(7, this.sLaunchWindow.GetNextMovableY() / ACtrls.AScale.Ratio + 20, ACtrls.AScale.FullWidth() - 14, 25);
			this.sLaunchWindow.Movable.Add(this.lblArguments);
			this.txtArguments.Rectangle = new Rectangle(14, this.sLaunchWindow.GetNextMovableY() / ACtrls.AScale.Ratio + 10, ACtrls.AScale.FullWidth() - 70, 30);
			this.sLaunchWindow.Movable.Add(this.txtArguments);
			this.sLaunchWindow.Positioned = true;
		}

		/// <summary>
		/// Builds the close screen with two boxes. The first has a browse button that moves to the
		/// browse-window page. The second has a browse button that opens frmOpen filtered to exe.
		/// </summary>
		private void LoadCloseWindow()
		{
			this.pCloseWindow.Name = "pCloseWindow";
			this.sCloseWindow.Name = "sCloseWindow";
			if (!this.pCloseWindow.Contains("sCloseWindow"))
			{
				this.pCloseWindow.SubPages.Add(this.sCloseWindow);
			}
			if (!this.frmM.Contains("pCloseWindow"))
			{
				this.frmM.Pages.Add(this.pCloseWindow);
			}
			if (!this.sCloseWindow.Loaded)
			{
				if (this.btnCancelBig == null)
				{
					this.btnCancelBig = new ACtrls.AButton();
					this.btnCancelBig.Image = ACtrls.ASkin.XPNGFromFile("common\\cancel_big");
					this.btnCancelBig.Image_p = ACtrls.ASkin.XPNGFromFile("common\\cancel_big_p");
					this.btnCancelBig.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnCancel_MouseUp);
					this.btnOKBig = new ACtrls.AButton();
					this.btnOKBig.Image = ACtrls.ASkin.XPNGFromFile("common\\ok_big");
					this.btnOKBig.Image_p = ACtrls.ASkin.XPNGFromFile("common\\ok_big_p");
					this.btnOKBig.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnOK_MouseUp);
				}
				this.lblCloseWindow = new ACtrls.ALabel();
                this.lblCloseWindow.Owner = this;
                this.lblCloseWindow.AutoSize = true;
                this.lblCloseWindow.Font = this.stdFont;
                this.lblCloseWindow.Text = Variables.Languages[34];
				this.txtCloseWindow = new ACtrls.ATxtBox();
				this.txtCloseWindow.Owner = this;
				// closeEditID.IsWindowName decides which box gets the stored Name. True fills
				// txtCloseWindow and blanks txtKillProc, false does the reverse, and a null entry
				// leaves both empty.
				if (this.closeEditID == null || !this.closeEditID.IsWindowName)
				{
					this.txtCloseWindow.Text = "";
				}
				else
				{
					this.txtCloseWindow.Text = this.closeEditID.Name;
				}
				this.txtCloseWindow.GotFocus += new ACtrls.ATxtBox.GotFocusHandler(this.txtBox_GotFocus);
				this.txtCloseWindow.LostFocus += new ACtrls.ATxtBox.LostFocusHandler(this.txtBox_LostFocus);
				this.txtCloseWindow.MouseDown += new ACtrls.AControl.MouseDownHandler(this.txtBox_MouseDown);
				this.btnBrowseWindow = new ACtrls.AButton();
				this.btnBrowseWindow.Image = ACtrls.ASkin.XPNGFromFile("add\\browse");
				this.btnBrowseWindow.Image_p = ACtrls.ASkin.XPNGFromFile("add\\browse_p");
				this.btnBrowseWindow.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnBrowseWindow_MouseUp);
				this.btnBrowseProc = new ACtrls.AButton();
				this.btnBrowseProc.Image = ACtrls.ASkin.XPNGFromFile("add\\browse");
				this.btnBrowseProc.Image_p = ACtrls.ASkin.XPNGFromFile("add\\browse_p");
				this.btnBrowseProc.MouseUp += new ACtrls.AControl.MouseUpHandler(this.btnBrowseProc_MouseUp);
				this.lblKillProc = new ACtrls.ALabel();
				this.lblKillProc.Owner = this;
				this.lblKillProc.AutoSize = true;
				this.lblKillProc.Font = this.stdFont;
                this.lblKillProc.Text = Variables.Languages[35];
				this.txtKillProc = new ACtrls.ATxtBox();
				this.txtKillProc.Owner = this;
				if (this.closeEditID == null || this.closeEditID.IsWindowName)
				{
					this.txtKillProc.Text = "";
				}
				else
				{
					this.txtKillProc.Text = this.closeEditID.Name;
				}
				this.txtKillProc.GotFocus += new ACtrls.ATxtBox.GotFocusHandler(this.txtBox_GotFocus);
				this.txtKillProc.LostFocus += new ACtrls.ATxtBox.LostFocusHandler(this.txtBox_LostFocus);
				this.txtKillProc.MouseDown += new ACtrls.AControl.MouseDownHandler(this.txtBox_MouseDown);
				this.sCloseWindow.Loaded = true;
			}
			this.PosCloseWindow();
		}

		/// <summary>
		/// Matches btnBrowseLaunch_MouseUp except that the filter is exe instead of *.
		/// </summary>
		private void btnBrowseProc_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			frmOpen frmO = new frmOpen("Select a file", Wallpaper, Display, this, new string[] { "exe" }, false, false, false, "");
			frmO.ShowDialog();
			frmO.Dispose();
		}

		private void btnBrowseWindow_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			// isCondProgram records whether the current page is the one named pCondProgramWindow
			// at the moment the browse page is opened.
			this.isCondProgram = (this.frmM.CurrentPage.Name == "pCondProgramWindow");
			// Clearing Loaded and Positioned makes LoadBrowseWindow build and lay out that subpage
			// afresh on each visit instead of reusing the previous controls.
			this.sBrowseWindow.Loaded = false;
			this.sBrowseWindow.Positioned = false;
			this.LoadBrowseWindow();
			// The target page ID from frmM.PageID and subpage 0 are stored before DoFadeOut starts
			// the top-to-bottom fade.
			this.SubPageAfterFade = 0;
			this.PageAfterFade = this.frmM.PageID("pBrowseWindow");
            this.DoFadeOut(ACtrls.AFadeDirection.TopToBottom);
		}

		/// <summary>
		/// Returns early until LoadCloseWindow has created the controls. The bottom bar and first
		/// row follow the same layout as PosAddNumber.
		/// </summary>
		private void PosCloseWindow()
		{
			if (!this.sCloseWindow.Loaded)
			{
				return;
			}
			this.btnCancelBig.Rectangle = new Rectangle(0, ACtrls.AScale.FullHeight() - 40, 120, 40);
            this.btnOKBig.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 120, ACtrls.AScale.FullHeight() - 40, 120, 40);
			this.btnCommonSpacer.Rectangle = new Rectangle((this.btnCancelBig.Left + this.btnCancelBig.Width) / ACtrls.AScale.Ratio, ACtrls.AScale.FullHeight() - 40, ACtrls.AScale.FullWidth() - 240, 40);
			if (this.btnCancelBig.Left + this.btnCancelBig.Width >= this.btnOKBig.Left)
			{
				this.btnCommonSpacer.Visible = false;
			}
			else
			{
				this.btnCommonSpacer.Visible = true;
			}
			this.sCloseWindow.Movable.Clear();
			this.sCloseWindow.Sticky.Clear();
			this.sCloseWindow.MovableRect = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 40);
			this.sCloseWindow.Sticky.Add(this.btnCancelBig);
			this.sCloseWindow.Sticky.Add(this.btnOKBig);
			this.sCloseWindow.Sticky.Add(this.btnCommonSpacer);
			this.lblCloseWindow.Rectangle = new Rectangle(7, 7, ACtrls.AScale.FullWidth() - 14, 25);
			this.sCloseWindow.Movable.Add(this.lblCloseWindow);
			this.txtCloseWindow.Rectangle = new Rectangle(14, this.sCloseWindow.GetNextMovableY() / ACtrls.AScale.Ratio + 10, ACtrls.AScale.FullWidth() - 70, 30);
			this.btnBrowseWindow.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 52, this.sCloseWindow.GetNextMovableY() / ACtrls.AScale.Ratio + 10, 45, 30);
			this.sCloseWindow.Movable.Add(this.txtCloseWindow);
			this.sCloseWindow.Movable.Add(this.btnBrowseWindow);
			// The second group sits 20 below the first row. Its box and browse button again read
			// the same GetNextMovableY before either is added, so they share one row.
			this.lblKillProc.Rectangle = new Rectangle(7, this.sCloseWindow.GetNextMovableY() / ACtrls.AScale.Ratio + 20, ACtrls.AScale.FullWidth() - 14, 25);
			this.sCloseWindow.Movable.Add(this.lblKillProc);
			this.txtKillProc.Rectangle = new Rectangle(14, this.sCloseWindow.GetNextMovableY() / ACtrls.AScale.Ratio + 10, ACtrls.AScale.FullWidth() - 70, 30);
			this.btnBrowseProc.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 52, this.sCloseWindow.GetNextMovableY() / ACtrls.AScale.Ratio + 10, 45, 30);
			this.sCloseWindow.Movable.Add(this.txtKillProc);
			this.sCloseWindow.Movable.Add(this.btnBrowseProc);
            this.sCloseWindow.Positioned = true;
		}
	}
}

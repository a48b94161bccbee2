/*
 * Builds, lays out and handles the options pages of the custom-drawn main form: settings,
 * import/export and about. LoadOptions creates the shared bottom-bar buttons and each page's
 * controls, fills the language drop-down from the .txt files in the lang folder, adds the subpages
 * to the form once, and then calls PosOptions. PosOptions stacks each subpage's controls top to
 * bottom from the subpage's next free Y, so the order in which controls are added is their order
 * on screen. The remaining handlers keep at most three quick-settings items checked, show a
 * language's translators, and manage selection and removal of items on the list subpages.
 */
#region Using Directivess

using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
#endregion


namespace GProfile
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Can run more than once: lists are cleared, the shared buttons are made only once, and
        /// subpages are added only when they are missing by name. PosOptions at the end does
        /// nothing until sSettings.Loaded has been set further down.
        /// </summary>
        public void LoadOptions()
        {
            // pages
            pOptions.Name = "pOptions";
            pOptions.AllowSlide = false;

            sSettings.Name = "sSettings";
            sAbout.Name = "sAbout";
            sImport.Name = "sImport";
            // Clearing the Sticky lists here keeps a repeated call from adding the shared buttons
            // to each subpage a second time.
            sSettings.Sticky.Clear();
            sSettings.Movable.Clear();
            sAbout.Movable.Clear();
            sAbout.Sticky.Clear();
            sImport.Sticky.Clear();

            // The navigation buttons and the pager are created once and then shared. The same
            // instances go into the Sticky lists of all three subpages below, so they show on
            // every options subpage.
            if (btnLeft == null)
            {
                btnLeft = new ACtrls.AButton();
                btnLeft.Image = ACtrls.ASkin.XPNGFromFile("common\\left");
                btnLeft.Image_p = ACtrls.ASkin.XPNGFromFile("common\\left_p");
                btnLeft.MouseUp += new ACtrls.AControl.MouseUpHandler(btnLeft_MouseUp);
				
                btnCancel = new ACtrls.AButton();
                btnCancel.Image = ACtrls.ASkin.XPNGFromFile("common\\cancel");
                btnCancel.Image_p = ACtrls.ASkin.XPNGFromFile("common\\cancel_p");
                btnCancel.MouseUp += new ACtrls.AControl.MouseUpHandler(btnCancel_MouseUp);
				
                btnOK = new ACtrls.AButton();
                btnOK.Image = ACtrls.ASkin.XPNGFromFile("common\\ok");
                btnOK.Image_p = ACtrls.ASkin.XPNGFromFile("common\\ok_p");
                btnOK.MouseUp += new ACtrls.AControl.MouseUpHandler(btnOK_MouseUp);

                btnRight = new ACtrls.AButton();
                btnRight.Image = ACtrls.ASkin.XPNGFromFile("common\\right");
                btnRight.Image_p = ACtrls.ASkin.XPNGFromFile("common\\right_p");
                btnRight.MouseUp += new ACtrls.AControl.MouseUpHandler(btnRight_MouseUp);
				
                btnCommonSpacer = new ACtrls.AButton();
                btnCommonSpacer.Image = ACtrls.ASkin.XPNGFromFile("common\\spacer");

            }
            if (pgsPages == null)
            {
				pgsPages = new ACtrls.APages();
            }
			
			sSettings.Sticky.Add(btnLeft);
			sSettings.Sticky.Add(btnCancel);
			sSettings.Sticky.Add(btnOK);
			sSettings.Sticky.Add(btnRight);
			sSettings.Sticky.Add(btnCommonSpacer);
			sSettings.Sticky.Add(pgsPages);

			sImport.Sticky.Add(btnLeft);
			sImport.Sticky.Add(btnCancel);
			sImport.Sticky.Add(btnOK);
			sImport.Sticky.Add(btnRight);
			sImport.Sticky.Add(btnCommonSpacer);
			sImport.Sticky.Add(pgsPages);

			sAbout.Sticky.Add(btnLeft);
			sAbout.Sticky.Add(btnCancel);
			sAbout.Sticky.Add(btnOK);
			sAbout.Sticky.Add(btnRight);
			sAbout.Sticky.Add(btnCommonSpacer);
			sAbout.Sticky.Add(pgsPages);
			
			// options
            lblSettings = new ACtrls.ALabel();
            lblSettings.Owner = this;
            lblSettings.AutoSize = true;
            lblSettings.Font = stdFont;
            lblSettings.Text = Variables.Languages[107];

            lblPIN = new ACtrls.ALabel();
            lblPIN.Owner = this;
            lblPIN.AutoSize = true;
            lblPIN.Font = smlFont;
            lblPIN.VAlign = ACtrls.TextVAlignment.Middle;
            lblPIN.Text = Variables.Languages[108];

            txtPIN = new ACtrls.ATxtBox();
            txtPIN.Owner = this;
            txtPIN.PasswortChar = "*";
            txtPIN.GotFocus += new ACtrls.ATxtBox.GotFocusHandler(txtBox_GotFocus);
            txtPIN.LostFocus += new ACtrls.ATxtBox.LostFocusHandler(txtBox_LostFocus);
            txtPIN.MouseDown += new ACtrls.AControl.MouseDownHandler(txtBox_MouseDown);

			// Each checkbox starts from its current value in Variables.
			chkActivateDefault = new ACtrls.AChkBox();
			chkActivateDefault.Owner = this;
			chkActivateDefault.Text = Variables.Languages[114];
			chkActivateDefault.Checked = Variables.ActivateDefault;
			
			chkDebugMode = new ACtrls.AChkBox();
			chkDebugMode.Owner = this;
			chkDebugMode.Text = Variables.Languages[145];
			chkDebugMode.Checked = Variables.Debug;
			
			chkQSHide = new ACtrls.AChkBox();
			chkQSHide.Owner = this;
			chkQSHide.Text = Variables.Languages[146];
			chkQSHide.Checked = Variables.QSHide;
			
			chkSetOperator = new ACtrls.AChkBox();
			chkSetOperator.Owner = this;
			chkSetOperator.Text = Variables.Languages[147];
			chkSetOperator.Checked = Variables.SetOperator;
			
			lblItemsOnQS = new ACtrls.ALabel();
			lblItemsOnQS.Owner = this;
			lblItemsOnQS.AutoSize = true;
			lblItemsOnQS.Font = stdFont;
			lblItemsOnQS.VAlign = ACtrls.TextVAlignment.Middle;
            lblItemsOnQS.Text = Variables.Languages[115];
            
            // All four quick-settings checkboxes share one handler, which keeps at most three of
            // them checked.
            chkQSBT = new ACtrls.AChkBox();
            chkQSBT.Owner = this;
            chkQSBT.Text = Variables.Languages[26];
            chkQSBT.Checked = Variables.QSBT;
            chkQSBT.CheckedChanged += new ACtrls.AChkBox.CheckedChangedHandler(chkQSItems_CheckedChanged);
			
			chkQSWifi = new ACtrls.AChkBox();
            chkQSWifi.Owner = this;
            chkQSWifi.Text = Variables.Languages[25];
            chkQSWifi.Checked = Variables.QSWifi;
            chkQSWifi.CheckedChanged += new ACtrls.AChkBox.CheckedChangedHandler(chkQSItems_CheckedChanged);
			
			chkQSData = new ACtrls.AChkBox();
            chkQSData.Owner = this;
            chkQSData.Text = Variables.Languages[28];
            chkQSData.Checked = Variables.QSData;
			chkQSData.CheckedChanged+=new ACtrls.AChkBox.CheckedChangedHandler(chkQSItems_CheckedChanged);
			
            chkQSPhone = new ACtrls.AChkBox();
            chkQSPhone.Owner = this;
            chkQSPhone.Text = Variables.Languages[27];
            chkQSPhone.Checked = Variables.QSPhone;
            chkQSPhone.CheckedChanged += new ACtrls.AChkBox.CheckedChangedHandler(chkQSItems_CheckedChanged);
            
            // PosOptions returns early until this flag is set. It is set before the language and
            // about controls exist, so PosOptions must not run before the end of this method.
            sSettings.Loaded = true;

			lblLang = new ACtrls.ALabel();
			lblLang.Owner = this;
			lblLang.Font = stdFont;
			lblLang.AutoSize = true;
            lblLang.Text = Variables.Languages[109];
            
            cmbLang = new ACtrls.ADropDown();
			cmbLang.Owner = this;
			
			// read in languages
			// paths
            string[] Files = Functions.GetFiles(Functions.StartupPath + "\\lang\\");
            // Languages and Translators are filled in step with cmbLang's items, so one index
            // finds the same language in all three.
            Languages.Clear();
            Translators.Clear();
            
            // vars
			string Name = "";
			string Creator = "";
			int Index = 0;
			int oInd = 0;
			string[] split;
			string[] parts;
			
			// Only names whose second dot-separated part is "txt" are read. Each line is split on
			// '=' and only the text up to a second '=' is kept. If a key appears twice, the later
			// value wins.
			foreach (string path in Files)
			{
				Name = "";
				Creator = "";
                string lang = path.Replace(Functions.StartupPath + "\\lang\\", "");
				split = lang.Split('.');
                if (split[1] == "txt")
                {
                    System.IO.StreamReader sr = new StreamReader(path, Encoding.Default);
					string line = "";
					while ((line = sr.ReadLine()) != null)
					{
						if (line.Length > 0)
						{
							parts = line.Split('=');
                            if (parts[0] == "Creator")
                            {
								// A literal backslash-r-backslash-n or backslash-n in the file
								// becomes a real newline. For example, "Creator=A\nB" gives "A"
								// and "B" on two lines.
								Creator = (parts[1].Replace("\\r\\n", "\n").Replace("\\n", "\n"));
                            }
                            if (parts[0] == "LanguageLocalName")
                            {
                                Name = parts[1];
                            }
                        }
                    }
                    sr.Close();
                    // Files with no LanguageLocalName are skipped and take no index, so oInd
                    // counts only the languages that were listed. If the current language is not
                    // among them, Index stays 0 and the first entry is selected.
                    if (Name.Length > 0)
                    {
						cmbLang.Items.Add(new ACtrls.ADropDown.ADropDownItem(lang.Replace(".txt", ""), Name));
						if (lang.Replace(".txt", "") == Variables.Language)
						{
							Index = oInd;
						}
						oInd++;
						Languages.Add(lang.Replace(".txt", ""));
						if (Creator.Length > 0)
						{
							Translators.Add(Creator);
						}
						else
						{
							// A language file without a Creator line still gets an entry here, so
							// Translators stays aligned with the drop-down items.
							Translators.Add("-none-");
						}
                    }
                }
            }
			cmbLang.SelectedIndexChanged+=new ACtrls.ADropDown.SelectedIndexChangedHandler(cmbLang_SelectedIndexChanged);
			cmbLang.MouseUp += new ACtrls.AControl.MouseUpHandler(drp_MouseUp);

            lblLangDesc = new ACtrls.ALabel();
			lblLangDesc.Owner = this;
			lblLangDesc.AutoSize = true;
			lblLangDesc.HAlign = ACtrls.TextHAlignment.Left;
			lblLangDesc.Font = smlFont;
            lblLangDesc.Text = Variables.Languages[110] + (":");
            
            // The selection handler attached above writes to lblLangDesc, so lblLangDesc is
            // created before the index is set.
            cmbLang.SelectedIndex = Index;

            
            // import
			lblImport = new ACtrls.ALabel();
			lblImport.Owner = this;
			lblImport.AutoSize = true;
			lblImport.Font = stdFont;
            lblImport.Text = Variables.Languages[134];
            
            btnImport = new ACtrls.AIconButton();
			btnImport.Owner = this;
			btnImport.FirstLine = Variables.Languages[136];
			btnImport.SecondLine = Variables.Languages[137];
			// Each button gets its own copies of the shared fonts rather than the stdFont and
			// smlFont instances themselves.
			btnImport.FirstFont = (Font)stdFont.Clone();
			btnImport.SecondFont = (Font)smlFont.Clone();
			btnImport.Icon = ACtrls.ASkin.XPNGFromFile("options\\icon_import");
			btnImport.MouseUp+=new ACtrls.AControl.MouseUpHandler(btnImport_MouseUp);
			
			btnExport = new ACtrls.AIconButton();
			btnExport.Owner = this;
			btnExport.FirstLine = Variables.Languages[135];
			btnExport.SecondLine = Variables.Languages[137];
			btnExport.FirstFont = (Font)stdFont.Clone();
			btnExport.SecondFont = (Font)smlFont.Clone();
			btnExport.Icon = ACtrls.ASkin.XPNGFromFile("options\\icon_export");
            btnExport.LangIDs = new int[] { 197, 199 };
			btnExport.MouseUp+=new ACtrls.AControl.MouseUpHandler(btnExport_MouseUp);
			
			// about
            btnLogo = new ACtrls.AButton();
            btnLogo.Owner = this;
            btnLogo.Image = ACtrls.ASkin.PNGFromEmbedded("GProfile.Gfx.logo.png");
            
            lblUrl = new ACtrls.ALabel();
            lblUrl.Owner = this;
            lblUrl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            lblUrl.VAlign = ACtrls.TextVAlignment.Top;
            lblUrl.HAlign = ACtrls.TextHAlignment.Center;

            lblUrl.Text = "www.profile-tool.example";
            
            lblVersion = new ACtrls.ALabel();
            lblVersion.Owner = this;
            lblVersion.AutoSize = true;
            lblVersion.Font = stdFont;
            lblVersion.Text = ("G-Profile v" + Variables.Version);

            lblRegFor = new ACtrls.ALabel();
            lblRegFor.Owner = this;
            lblRegFor.AutoSize = true;
            lblRegFor.HAlign = ACtrls.TextHAlignment.Center;
            lblRegFor.VAlign = ACtrls.TextVAlignment.Middle;
            lblRegFor.Font = smlFont;
            // An empty key shows one text. Otherwise the text is followed by the owner name from
            // Functions.GetOwner.
            if (Variables.RegKey.Length == 0)
            {
                lblRegFor.Text = Variables.Languages[112];
            }
            else
            {
                string owner = Functions.GetOwner();
                lblRegFor.Text = Variables.Languages[111] + " " + owner;
            }

            lblRegKey = new ACtrls.ALabel();
            lblRegKey.Owner = this;
            lblRegKey.AutoSize = true;
            lblRegKey.Font = stdFont;
            lblRegKey.Text = (Variables.Languages[113]);

            txtRegKey = new ACtrls.ATxtBox();
            txtRegKey.Owner = this;
            txtRegKey.GotFocus += new ACtrls.ATxtBox.GotFocusHandler(txtBox_GotFocus);
            txtRegKey.LostFocus += new ACtrls.ATxtBox.LostFocusHandler(txtBox_LostFocus);
            txtRegKey.MouseDown +=new ACtrls.AControl.MouseDownHandler(txtBox_MouseDown);

            // Subpages and the page are looked up by name, which is why each Name is assigned at
            // the top. This keeps a second call from adding duplicates.
            if (!pOptions.Contains("sSettings"))
            {
                pOptions.SubPages.Add(sSettings);
            }
            if (!pOptions.Contains("sImport"))
            {
                pOptions.SubPages.Add(sImport);
            }
            if (!pOptions.Contains("sAbout"))
            {
                pOptions.SubPages.Add(sAbout);
            }
            if (!frmM.Contains("pOptions"))
            {
                frmM.Pages.Add(pOptions);
            }
            txtPIN.Text = Variables.PIN;
            txtRegKey.Text = Variables.RegKey;
            // A key that is already stored is masked. An empty or whitespace-only key stays
            // readable while it is typed.
            if (Variables.RegKey.Trim().Length > 0)
            {
                this.txtRegKey.PasswortChar = "*";
            }
            PosOptions();
        }
        /// <summary>
        /// The same frmOpen form serves both the import and the export button. IsImport records
        /// which of them opened it. The form is disposed after ShowDialog returns, because a form
        /// shown with ShowDialog is not disposed when it closes.
        /// </summary>
        private void btnImport_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
            IsImport = true;
            frmOpen frmO = new frmOpen("Select a file", Wallpaper, Display, this, new string[] { "agi" }, false, false, false, "");
            frmO.ShowDialog();
            frmO.Dispose();
        }
        private void btnExport_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            IsImport = false;
            frmOpen frmO = new frmOpen("Export to", Wallpaper, Display, this, new string[] { "blub" }, false, false, true, "");
            frmO.ShowDialog();
            frmO.Dispose();
        }

        /// <summary>
        /// Allows at most three of the four items. If one of Bluetooth, data or Wi-Fi is checked
        /// while the other three are already checked, phone is unchecked. If phone is checked last,
        /// Bluetooth is unchecked. If that change raises CheckedChanged again, the all-four test
        /// fails and nothing more happens.
        /// </summary>
        private void chkQSItems_CheckedChanged(object sender)
        {
            if (chkQSBT.Checked && chkQSData.Checked && chkQSWifi.Checked && chkQSPhone.Checked)
            {
                if (sender == chkQSBT || sender == chkQSData || sender == chkQSWifi)
                {
                    chkQSPhone.Checked = false;
                }
                else if (sender == chkQSPhone)
                {
                    chkQSBT.Checked = false;
                }
                this.Invalidate(sSettings.MovableRect);
            }
        }

        private void cmbLang_SelectedIndexChanged(object sender)
        {
			// The selected index also indexes Translators, because both were filled in the same
			// order. Newlines in the translator text become ", ", so "A\nB" is shown as "A, B".
			lblLangDesc.Text = Variables.Languages[110] + ":\n"+((string)Translators[cmbLang.SelectedIndex]).Replace("\r\n",", ").Replace("\n",", ");
			this.Invalidate(sSettings.MovableRect);
		}
		
        /// <summary>
        /// Recomputes every options position from the current screen size. It does nothing before
        /// LoadOptions has created the buttons and set sSettings.Loaded.
        /// </summary>
        private void PosOptions()
        {
            if (btnLeft == null || !sSettings.Loaded)
            {
                return;
            }


            // The scrolling area ends 55 units above the bottom: 40 for the button bar and 15 of
            // spacing.
            sSettings.MovableRect = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 55);
            sAbout.MovableRect = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 55);
            sSettings.Movable.Clear();
            sAbout.Movable.Clear();
            // The button bar is 40 high and each button is 60 wide. Left and Cancel sit at the
            // left edge, and OK and Right sit at the right edge.
            btnLeft.Rectangle = new System.Drawing.Rectangle(0, ACtrls.AScale.FullHeight() - 40, 60, 40);
            btnCancel.Rectangle = new System.Drawing.Rectangle(60, ACtrls.AScale.FullHeight() - 40, 60, 40);
            btnOK.Rectangle = new System.Drawing.Rectangle(ACtrls.AScale.FullWidth() - 120, ACtrls.AScale.FullHeight() - 40, 60, 40);
            btnRight.Rectangle = new System.Drawing.Rectangle(ACtrls.AScale.FullWidth() - 60, ACtrls.AScale.FullHeight() - 40, 60, 40);

            // The spacer fills the gap from the end of Cancel to the start of OK, which is
            // FullWidth minus 240 wide. Positions read back from controls are divided by
            // AScale.Ratio before they go into a Rectangle, as with every GetNextMovableY call
            // below.
            btnCommonSpacer.Rectangle = new Rectangle( (this.btnCancel.Left + this.btnCancel.Width) / ACtrls.AScale.Ratio, ACtrls.AScale.FullHeight() - 40, ACtrls.AScale.FullWidth() - 240, 40);
			// At a FullWidth of 240, Cancel ends at 120 and OK starts at 120, so the spacer has no
			// room and is hidden.
			if (this.btnCancel.Left + this.btnCancel.Width >= this.btnOK.Left)
            {
                btnCommonSpacer.Visible = false;
            }
            else
            {
                btnCommonSpacer.Visible = true;
            }

			// options
            lblSettings.Rectangle = new System.Drawing.Rectangle(7, 7, ACtrls.AScale.FullWidth() - 14, 20);
            lblSettings.Text = (lblSettings.Text);
            sSettings.Movable.Add(lblSettings);

            // The label and the text box read the next free Y before either is added, so they
            // share one row. The label takes the left half and the box the right half.
            lblPIN.Rectangle = new System.Drawing.Rectangle(14, sSettings.GetNextMovableY() / ACtrls.AScale.Ratio + 2, ACtrls.AScale.FullWidth() / 2 - 4, 30);
            lblPIN.Text = (lblPIN.Text);
            txtPIN.Rectangle = new System.Drawing.Rectangle(ACtrls.AScale.FullWidth() / 2, sSettings.GetNextMovableY() / ACtrls.AScale.Ratio + 2, ACtrls.AScale.FullWidth() / 2 - 14, 30);
            sSettings.Movable.Add(lblPIN);
            sSettings.Movable.Add(txtPIN);

            // Checkboxes get only Top and Width. Their height is left to the control, and
            // GetNextMovableY then uses it for the next row.
            chkActivateDefault.Top = sSettings.GetNextMovableY() / ACtrls.AScale.Ratio + 7;
            chkActivateDefault.Width = ACtrls.AScale.FullWidth();
            sSettings.Movable.Add(chkActivateDefault);

			chkQSHide.Top = sSettings.GetNextMovableY() / ACtrls.AScale.Ratio;
            chkQSHide.Width = ACtrls.AScale.FullWidth();
            sSettings.Movable.Add(chkQSHide);
            
			chkSetOperator.Top = sSettings.GetNextMovableY() / ACtrls.AScale.Ratio;
            chkSetOperator.Width = ACtrls.AScale.FullWidth();
            sSettings.Movable.Add(chkSetOperator);
            
			chkDebugMode.Top = sSettings.GetNextMovableY() / ACtrls.AScale.Ratio;
            chkDebugMode.Width = ACtrls.AScale.FullWidth();
            sSettings.Movable.Add(chkDebugMode);

            // The extra 7 separates the quick-settings heading from the debug checkbox above it.
            lblItemsOnQS.Rectangle = new System.Drawing.Rectangle(7, sSettings.GetNextMovableY() / ACtrls.AScale.Ratio + 7, ACtrls.AScale.FullWidth() - 14, 25);
            sSettings.Movable.Add(lblItemsOnQS);

            chkQSBT.Top = sSettings.GetNextMovableY() / ACtrls.AScale.Ratio;
            chkQSBT.Width = ACtrls.AScale.FullWidth();
            sSettings.Movable.Add(chkQSBT);

            chkQSWifi.Top = sSettings.GetNextMovableY() / ACtrls.AScale.Ratio;
            chkQSWifi.Width = ACtrls.AScale.FullWidth();
            sSettings.Movable.Add(chkQSWifi);

            chkQSData.Top = sSettings.GetNextMovableY() / ACtrls.AScale.Ratio;
            chkQSData.Width = ACtrls.AScale.FullWidth();
            sSettings.Movable.Add(chkQSData);
			
            chkQSPhone.Top = sSettings.GetNextMovableY() / ACtrls.AScale.Ratio;
            chkQSPhone.Width = ACtrls.AScale.FullWidth();
            sSettings.Movable.Add(chkQSPhone);

            lblLang.Rectangle = new Rectangle(7,sSettings.GetNextMovableY()/ ACtrls.AScale.Ratio+7,ACtrls.AScale.FullWidth()-14,20);
			sSettings.Movable.Add(lblLang);
			
			// The drop-down is inset 28 on each side and its description 30, which indents them
			// under the language heading.
			cmbLang.Rectangle = new Rectangle(28,sSettings.GetNextMovableY()/ ACtrls.AScale.Ratio+7,ACtrls.AScale.FullWidth()-56,30);
			sSettings.Movable.Add(cmbLang);

			lblLangDesc.Rectangle = new Rectangle(30,sSettings.GetNextMovableY()/ ACtrls.AScale.Ratio+7,ACtrls.AScale.FullWidth()-60,50);
			sSettings.Movable.Add(lblLangDesc);
			
			// import
			sImport.Movable.Clear();

            sImport.MovableRect = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 40 - 15);
            lblImport.Rectangle = new Rectangle(7,7,ACtrls.AScale.FullWidth()-14,30);
			sImport.Movable.Add(lblImport);
			btnExport.Top=sImport.GetNextMovableY()/ ACtrls.AScale.Ratio;
			btnExport.Width = ACtrls.AScale.FullWidth();
			sImport.Movable.Add(btnExport);
			// Import is placed 10 units below export.
			btnImport.Top=sImport.GetNextMovableY()/ ACtrls.AScale.Ratio+10;
			btnImport.Width = ACtrls.AScale.FullWidth();
            sImport.Movable.Add(btnImport);
            
            // about
            btnLogo.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() / 2 - 52, 7, 104, 42);
            sAbout.Movable.Add(btnLogo);

            lblVersion.Rectangle = new Rectangle(7, sAbout.GetNextMovableY() / ACtrls.AScale.Ratio + 7, ACtrls.AScale.FullWidth() - 14, 25 + 2);
            sAbout.Movable.Add(lblVersion);

            // This row takes no extra gap, so it sits directly under the version line.
            lblRegFor.Rectangle = new Rectangle(0, sAbout.GetNextMovableY() / ACtrls.AScale.Ratio, ACtrls.AScale.FullWidth() - 14, 30);
            sAbout.Movable.Add(lblRegFor);
            lblRegKey.Rectangle = new Rectangle(7, sAbout.GetNextMovableY() / ACtrls.AScale.Ratio + 7, ACtrls.AScale.FullWidth() - 14, 25);
            sAbout.Movable.Add(lblRegKey);

            txtRegKey.Rectangle = new Rectangle(14, sAbout.GetNextMovableY() / ACtrls.AScale.Ratio, ACtrls.AScale.FullWidth() - 28, 30);
            sAbout.Movable.Add(txtRegKey);

            // A height of three 15-unit rows for the centred text.
            lblUrl.Rectangle = new Rectangle(0, sAbout.GetNextMovableY() / ACtrls.AScale.Ratio+4, ACtrls.AScale.FullWidth(), 3 * 15);
			sAbout.Movable.Add(lblUrl);
		}
		
		/// <summary>
		/// Single selection: the foreach casts every entry of sName.Movable to AIcon, deselects
		/// them all, selects the clicked icon, and then repaints only the scrolling area.
		/// </summary>
		private void AIcon_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			foreach (AIcon i in sName.Movable)
			{
				i.Selected=false;
			}
			((AIcon)sender).Selected=true;
			this.Invalidate(sName.MovableRect);
		}
		
		/// <summary>
		/// Enables Edit and Remove only when the current subpage has a selected item. It returns
		/// early before those buttons exist. On any subpage not named here, both buttons are
		/// disabled.
		/// </summary>
		private void AnythingSelected()
		{
            if (btnEdit == null || btnRemove == null)
            {
                return;
            }

			bool Selected = false;
            // Each branch stops at the first selected item, since one is enough to enable the
            // buttons.
            if (frmM.CurrentSubpage.Name == "sConditions")
            {
				foreach (AConditionItem ACI in sConditions.Movable)
				{
					if (ACI.Selected)
					{
						Selected = true;
						break;
					}
				}
			}
			else if (frmM.CurrentSubpage.Name == "sProgram")
			{
				foreach (ALaunchItem ALI in sProgram.Movable)
				{
					if (ALI.Selected)
					{
						Selected = true;
						break;
					}
				}
			}
			else if (frmM.CurrentSubpage.Name == "sClose")
			{
				foreach (ACloseItem ACI in sClose.Movable)
				{
					if (ACI.Selected)
					{
						Selected = true;
						break;
					}
				}
			}
			else if (frmM.CurrentSubpage.Name == "sCondProgram")
			{
				foreach (ACloseItem ACI in sCondProgram.Movable)
				{
					if (ACI.Selected)
					{
						Selected = true;
						break;
					}
				}
			}
			else if (frmM.CurrentSubpage.Name == "sCallFilter")
			{
				foreach (AContactItem ACI in sCallFilter.Movable)
				{
					if (ACI.Selected)
					{
						Selected = true;
						break;
					}
				}
			}
			btnEdit.Disabled = !Selected;
			btnRemove.Disabled = !Selected;
		}
		
		/// <summary>
		/// Removes the selected item from the current list subpage, marks that subpage as not
		/// positioned and lays it out again. Only the conditions list asks for confirmation before
		/// it removes an item.
		/// </summary>
		private void btnRemove_MouseUp(object sender, MouseEventArgs e, bool Movable)
		{
			if (frmM.CurrentSubpage.Name == "sConditions")
			{
				AConditionItem ACIToDelete = null;
				// you can only select one item!
				foreach (AConditionItem ACI in sConditions.Movable)
				{
					// The message box is shown only for a selected item, because the && stops
					// before it on unselected ones. If the user answers No, the loop goes on to
					// any later selected item.
					if (ACI.Selected && MessageBox.Show(Variables.Languages[104],"G-Profile",MessageBoxButtons.YesNo,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1) == DialogResult.Yes)
					{
						ACIToDelete=ACI;
						break;
					}
				}
				
				if (ACIToDelete != null)
                    sConditions.Movable.Remove(ACIToDelete);

                // Positioned = false makes the list lay out again, so the rows close the gap left
                // by the removed item.
                sConditions.Positioned = false;
                PosAddEdit(0);
			}
			else if (frmM.CurrentSubpage.Name == "sProgram")
			{
                ALaunchItem ACIToDelete = null;
                // you can only select one item!
				foreach (ALaunchItem ALI in sProgram.Movable)
				{
					if (ALI.Selected)
					{
						ACIToDelete=ALI;
						break;
					}
				}
				
				if (ACIToDelete != null)
                    sProgram.Movable.Remove(ACIToDelete);

                sProgram.Positioned = false;
                // The subpage's index within pAddEdit, found by name, tells PosAddEdit which
                // subpage to lay out. The conditions branch passes 0 directly.
                PosAddEdit(pAddEdit.SubpageID("sProgram"));
            }
			else if (frmM.CurrentSubpage.Name == "sClose")
			{
                ACloseItem ACIToDelete = null;
                // you can only select one item!
				foreach (ACloseItem ACI in sClose.Movable)
				{
					if (ACI.Selected)
					{
						ACIToDelete=ACI;
						break;
					}
				}
				
				if (ACIToDelete != null)
                    sClose.Movable.Remove(ACIToDelete);

                sClose.Positioned = false;
                PosAddEdit(pAddEdit.SubpageID("sClose"));
            }
			else if (frmM.CurrentSubpage.Name == "sCondProgram")
			{
                ACloseItem ACIToDelete = null;
                // you can only select one item!
				foreach (ACloseItem ACI in sCondProgram.Movable)
				{
					if (ACI.Selected)
					{
						ACIToDelete=ACI;
						break;
					}
				}
				
				if (ACIToDelete != null)
                    sCondProgram.Movable.Remove(ACIToDelete);

                sCondProgram.Positioned = false;
                // This list has its own layout method rather than PosAddEdit.
                PosCondProgram();
            }
			else if (frmM.CurrentSubpage.Name == "sCallFilter")
			{
                AContactItem ACIToDelete = null;
                // you can only select one item!
				foreach (AContactItem ACI in sCallFilter.Movable)
				{
					if (ACI.Selected){
						ACIToDelete=ACI;
						break;
					}
				}

                if (ACIToDelete != null)
                    sCallFilter.Movable.Remove(ACIToDelete);

                sCallFilter.Positioned = false;
                PosAddEdit(pAddEdit.SubpageID("sCallFilter"));
            }
            
			// Nothing is selected after a removal, so both buttons are disabled; after a "No" the
			// item stays selected, and AnythingSelected enables them again.
			btnEdit.Disabled = true;
			btnRemove.Disabled = true;
			AnythingSelected();
            this.Invalidate();
        }
	}
}

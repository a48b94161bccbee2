/*
 * Holds part of the main form of a Windows Mobile profile application, whose screens are pages and
 * subpages of frmM filled with custom ACtrls controls rather than standard WinForms controls. Each
 * screen follows a Load/Pos pair. LoadX registers its subpage and page with frmM and builds the
 * controls once, guarded by the subpage's Loaded flag. PosX clears the subpage's Sticky list
 * (fixed controls such as bottom buttons) and its Movable list (the scrolling content), refills
 * them and sets their rectangles. The popup menu's handler prepares the target screen, stores its
 * page and subpage in PageAfterFade and SubPageAfterFade, then calls DoFadeOut. While FirstRun is
 * set the main screen shows only a first-run prompt. Per-profile settings are read from registry
 * keys named by the three-digit profile ID.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using GapiDrawNet;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.Forms;

namespace GProfile
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        #region vars

        private GProfileSvc.ANetworkServer Server;

        private bool FadeOut = true;
        private int FadeOutLeft = 0;
        private ACtrls.AFadeDirection FadeDirection = ACtrls.AFadeDirection.BottomToTop;
        private GapiSurface FadeOutImage;
        private GapiSurface FadeInImage;
        private Bitmap bFadeOutImage;
        private Bitmap bFadeInImage;
        /// <summary>
        /// Target of the transition, as a page index from frmM.PageID plus a subpage index. Each
        /// menu branch that fades sets both immediately before DoFadeOut, so a new caller must do
        /// the same.
        /// </summary>
        private int PageAfterFade = 0;
        private int SubPageAfterFade = 0;

        // restore function
        private bool IsInMovable = false;
        private bool IsMoving = false;

        private static bool ThreadScroll = false;
        private Thread RestoreMovable;
        private Thread ThContinueScroll;
        private bool bThContinueScroll;
        private bool bChangedContScr;
        private double speedContScr;

        // delegate events
        public event EventHandler OnRefresh;
        public event EventHandler OnAllRefresh;

        // programm
        private ACtrls.AControl MouseDownCtrl = null;
        private ACtrls.ANumeric ANmrMouseDown = null;
        private ACtrls.AControl FocusedControl = null;
        private ACtrls.ADropDown droppedDown = null;

        public GapiDisplay Display;
        private GapiSurface Wallpaper;
        private Bitmap iWallpaper;
        private Bitmap myBackBuffer;
        private Graphics myBackBufferGraphics;

        private bool IsClosing = false;
        /// <summary>
        /// While true, the main subpage holds only the first-run prompt, and the menu sends add,
        /// edit, list and activate to btnFirstRun_MouseUp instead.
        /// </summary>
        private bool FirstRun;
        private ACtrls.AButton btnMenu;
        private ACtrls.AButton btnOKSBig;
        private ACtrls.AButton btnFirstRun;
        private ACtrls.ALabel lblFirstRunTop;
        private ACtrls.ALabel lblFirstRunBottom;

        private ACtrls.AMenu mnuMenu;

        private ACtrls.ALabel lblActiveProfile;
        private ACtrls.AButton btnActiveProfile;

        /// <summary>
        /// Polled by the exit command, which sleeps in 100 ms steps until this is false before
        /// closing the form.
        /// </summary>
        private bool ReloadSending = false;

        /// <summary>
        /// Profile the add, edit and activate screens work on. Edit fills it with a fresh copy
        /// loaded from the registry, while activate points it at the very object shown in the list.
        /// </summary>
        private AProfile profAddEdit;

        private ACtrls.AButton btnLeft;
        private ACtrls.AButton btnCancel;
        private ACtrls.AButton btnOK;
        private ACtrls.AButton btnRight;
        private ACtrls.AButton btnCommonSpacer;

        private ACtrls.AButton btnRightBig;

        private ACtrls.APages pgsPages;

        // add/edit general
        private ACtrls.ALabel lblConditions;
        private ACtrls.AButton btnAdd;
        private ACtrls.AButton btnEdit;
        private ACtrls.AButton btnRemove;

        // add/edit profile
        private ACtrls.ALabel lblName;
        private ACtrls.ATxtBox txtName;

        private ACtrls.ALabel lblIcon;
        private ACtrls.ALabel lblVolume;
        private AIconChkBox chkNormal;
        private AIconChkBox chkMute;
        private AIconChkBox chkVibration;

        private ACtrls.ALabel lblSystemVolume;
        private ACtrls.ASlider sldVolume;
        private ACtrls.ALabel lblRingerVolume;
        private ACtrls.ASlider sldRinger;

        private ACtrls.ALabel lblConnectivity;
        private ACtrls.AChkBox chkWifi;
        private ACtrls.AChkBox chkBT;
        private ACtrls.AChkBox chkPhone;
        private ACtrls.AChkBox chkData;
        private ACtrls.ASwitch tglWifi;
        private ACtrls.ASwitch tglBT;
        private ACtrls.ASwitch tglPhone;
        private ACtrls.ASwitch tglData;

        private bool BTVisible = false;
        private ACtrls.AButton btnBTVisible;
        private ACtrls.AButton btnBTInvisible;
        private ACtrls.ALabel lblBTVisible;

        private ACtrls.ALabel lblProgram;
        private ACtrls.ALabel lblClose;

        private ACtrls.ALabel lblReminders;
        private ACtrls.AChkBox chkSMS;
        private ACtrls.AChkBox chkMMS;
        private ACtrls.AChkBox chkEMails;
        private ACtrls.AChkBox chkCalls;
        private ACtrls.AChkBox chkVibrate;
        private ACtrls.AChkBox chkSoundfile;
        private ACtrls.ADropDown tglRemindersEvery;
        private ACtrls.ATxtBox txtSoundfile;
        private ACtrls.AButton btnBrowseSoundfile;

        private ACtrls.ALabel lblNotifications;
        private ACtrls.ALabel lblRingType;
        private ACtrls.ALabel lblRingTone;
        private bool drpNotChanging = false;
        private ACtrls.AChkBox chkChangeEvent;
        private ACtrls.AChkBox chkEventVibrate;
        private ACtrls.AChkBox chkEventPlaySound;
        private ACtrls.AChkBox chkEventMessage;
        private ACtrls.AChkBox chkEventFlashlight;
        private ACtrls.ANumeric nmrEventDuration;
        private ACtrls.ADropDown drpNotifications;
        private ACtrls.ADropDown drpRingType;
        private ACtrls.ADropDown drpRingTone;
        private ACtrls.ADropDown drpPlaySound;
        private ACtrls.ATxtBox txtNotPlaySound;
        private ACtrls.ATxtBox txtNotRingTone; 
        private bool BrowseRingTone;
        private ACtrls.AButton btnNotBrowsePlaySound;
        private ACtrls.AButton btnNotBrowseRingTone;

        private ACtrls.ALabel lblCallFilter;
        private ACtrls.ADropDown drpCallFilter;

        private ACtrls.ALabel lblScreen;
        private ACtrls.AChkBox chkBacklight;
        private ACtrls.ALabel lblBatBacklight;
        private ACtrls.ALabel lblACBacklight;
        private ACtrls.ASlider sldBatBacklight;
        private ACtrls.ASlider sldACBacklight;
        private ACtrls.AChkBox chkAutoBacklight;

        // add profile
        private ACtrls.ARadio chkAddProfile;
        private ACtrls.ARadio chkCopyProfile;
        private ACtrls.ADropDown drpAddProfile;

        // conditions
        private ACtrls.ALabel lblAddNumber;
        private ACtrls.ATxtBox txtAddNumber;
        private AProfile.EContact addnumberEditID = null;
        private ACtrls.AButton btnBrowseNumber;
        private ACtrls.ADropDown drpCondition;
        private AConditions condAddEdit;
        private bool condMBM;
        private ACtrls.ALabel lblCondTimeStart;
        private ACtrls.ALabel lblCondTimeEnd;
        private ACtrls.AClock clkStart;
        private ACtrls.AClock clkEnd;
        private ASmallChkBox chkMo;
        private ASmallChkBox chkTu;
        private ASmallChkBox chkWe;
        private ASmallChkBox chkTh;
        private ASmallChkBox chkFr;
        private ASmallChkBox chkSa;
        private ASmallChkBox chkSu;
        private ACtrls.ALabel lblCondApptStatus;
        private ACtrls.AChkBox chkStatFree;
        private ACtrls.AChkBox chkStatTentative;
        private ACtrls.AChkBox chkStatBusy;
        private ACtrls.AChkBox chkStatOOF;
        private ACtrls.ASwitch tglStatFree;
        private ACtrls.ASwitch tglStatTentative;
        private ACtrls.ASwitch tglStatBusy;
        private ACtrls.ASwitch tglStatOOF;
        private ACtrls.ALabel lblCondApptSens;
        private ACtrls.AChkBox chkSensNormal;
        private ACtrls.AChkBox chkSensPersonal;
        private ACtrls.AChkBox chkSensPrivate;
        private ACtrls.AChkBox chkSensConfidential;
        private ACtrls.ASwitch tglSensNormal;
        private ACtrls.ASwitch tglSensPersonal;
        private ACtrls.ASwitch tglSensPrivate;
        private ACtrls.ASwitch tglSensConfidential;
        private ACtrls.ALabel lblCondApptCat;
        private ACtrls.ALabel lblStartBefore;
        private ACtrls.ALabel lblEndAfter;
        private ACtrls.ANumeric nmrStartBefore;
        private ACtrls.ANumeric nmrEndAfter;
        private ACtrls.ALabel lblCondCell;
        private ACtrls.ALabel lblCondCellList;
        private ACellAdd txtCurCell;
        private ACtrls.ADropDown.AFillRect filCellRect;
        private int LastCellUpdate;
        private ACtrls.ALabel lblCondProgram;
        private bool isCondProgram;

        private ACtrls.ALabel lblChooseProgram;
        private ACtrls.ATxtBox txtChooseProgram;
        private ACtrls.ALabel lblArguments;
        private ACtrls.ATxtBox txtArguments;
        private ACtrls.AButton btnBrowseLaunch;
        private AProfile.EProgram launchEditID = null;

        private ACtrls.AButton btnOKBig;
        private ACtrls.AButton btnCancelBig;

        private ACtrls.ALabel lblCloseWindow;
        private ACtrls.ATxtBox txtCloseWindow;
        private ACtrls.ALabel lblKillProc;
        private ACtrls.ATxtBox txtKillProc;
        private ACtrls.AButton btnBrowseWindow;
        private ACtrls.AButton btnBrowseProc;
        private AProfile.EClose closeEditID = null;

        private ACtrls.ALabel lblCondProgramWindow;
        private ACtrls.ATxtBox txtCondProgramWindow;
        private ACtrls.ALabel lblCondProgramWindowKillProc;
        private ACtrls.ATxtBox txtCondProgramWindowKillProc;
        private ACtrls.AButton btnCondProgramWindowBrowseWindow;
        private ACtrls.AButton btnCondProgramWindowBrowseProc;
        private ACtrls.AChkBox chkCondProgramWindow;

        // activate
        private ACtrls.ARadio chkForever;
        private ACtrls.ARadio chkTimeLimited;
        private ACtrls.ALabel lblActivateUntil;
        private ACtrls.ALabel lblHour;
        private ACtrls.ALabel lblMinute;
        private ACtrls.ANumeric nmrActivate;
        private ACtrls.ANumeric nmrActivateMinute;

        // settings
        private ACtrls.ALabel lblSettings;
        private ACtrls.ALabel lblPIN;
        private ACtrls.ATxtBox txtPIN;
        private ACtrls.AChkBox chkActivateDefault;
        private ACtrls.AChkBox chkDebugMode;
        private ACtrls.AChkBox chkQSHide;
        private ACtrls.AChkBox chkSetOperator;
        private ACtrls.ALabel lblItemsOnQS;
        private ACtrls.AChkBox chkQSBT;
        private ACtrls.AChkBox chkQSWifi;
        private ACtrls.AChkBox chkQSPhone;
        private ACtrls.AChkBox chkQSData;
        private ACtrls.ALabel lblLang;
        private ACtrls.ALabel lblLangDesc;
        private ACtrls.ADropDown cmbLang;

        private ACtrls.ALabel lblImport;
        private ACtrls.AIconButton btnImport;
        private ACtrls.AIconButton btnExport;
        private bool IsImport;

        // about
        private ACtrls.AButton btnLogo;

        private ACtrls.ALabel lblVersion;
        private ACtrls.ALabel lblRegFor;
        private ACtrls.ALabel lblRegKey;
        private ACtrls.ALabel lblUrl;
        private ACtrls.ATxtBox txtRegKey;

        /// <summary>
        /// Re-entry guard for chkForever_CheckedChanged, because setting one radio's Checked from
        /// inside that handler raises it again for the other radio.
        /// </summary>
        private bool RadioChanging;        

        #endregion

        #region declarations

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        // on form
        private System.Windows.Forms.TextBox txtInput;                
        
        private Microsoft.WindowsCE.Forms.InputPanel sip;
        
        private System.Windows.Forms.Timer tmrInvalidate;        
        private System.Windows.Forms.Timer tmrStart;
        private System.Windows.Forms.Timer tmrUpDown;
        private System.Windows.Forms.Timer tmrLoadProfiles;
        private System.Windows.Forms.Timer tmrExit;
        
        /// <summary>
        /// Windows CE GDI block copy from coredll.dll. It copies an nWidth by nHeight area from
        /// hdcSrc at (nXSrc, nYSrc) to hdc at (nXDest, nYDest) using raster operation dwRop, and
        /// returns false on failure.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);

        #endregion

        #region main functions

        /// <summary>
        /// Builds the main screen's controls once; later calls only re-run PosMain. Each menu entry
        /// is localized text from Variables.Languages, then '|', then a command word, and the word
        /// after '|' must match one of the strings mnuMenu_ItemClicked tests for.
        /// </summary>
        private void LoadMain()
        {
            if (sMain.Loaded)
            {
                PosMain();
                return;
            }

            pMain.Name = "pMain";            
            sMain.Name = "sMain";            

            // create button
            btnMenu = new ACtrls.AButton();
            btnMenu.Image = ACtrls.ASkin.XPNGFromFile("common\\popup");
            btnMenu.Image_p = ACtrls.ASkin.XPNGFromFile("common\\popup_p");
            btnMenu.MouseUp += new ACtrls.AControl.MouseUpHandler(btnMenu_MouseUp);

            mnuMenu = new ACtrls.AMenu();

            mnuMenu.Owner = this;
            mnuMenu.Items.Add(Variables.Languages[0] + "|add");
            mnuMenu.Items.Add(Variables.Languages[1] + "|edit");
            mnuMenu.Items.Add(Variables.Languages[2] + "|activate");
            mnuMenu.Items.Add(Variables.Languages[3] + "|list");
            mnuMenu.Items.Add(Variables.Languages[4] + "|options");
            mnuMenu.Items.Add(Variables.Languages[13] + "|exit");
            mnuMenu.ItemClicked += new ACtrls.AMenu.ItemClickedHandler(mnuMenu_ItemClicked);
            mnuMenu.Visible = false;

            btnActiveProfile = new ACtrls.AButton();
            btnActiveProfile.Owner = this;
            btnActiveProfile.Image = ACtrls.ASkin.PNGFromFile("common\\active");

            lblActiveProfile = new ACtrls.ALabel();
            lblActiveProfile.Owner = this;
            lblActiveProfile.AutoSize = true;
            lblActiveProfile.VAlign = ACtrls.TextVAlignment.Middle;
            lblActiveProfile.Font = smlFont;
            lblActiveProfile.Text = "";

            // Contains is given the same strings assigned to Name above. The guards keep a
            // repeated load from adding the subpage or the page a second time.
            if (!pMain.Contains("sMain"))
            {
                pMain.SubPages.Add(sMain);
            }

            if (!frmM.Contains("pMain"))
            {
                frmM.Pages.Add(pMain);
            }

            // Set before PosMain, so a second LoadMain skips construction and only repositions.
            sMain.Loaded = true;

            PosMain();
        }

        /// <summary>
        /// Dispatches a menu command after hiding the menu. While FirstRun is set, add, edit, list
        /// and activate are redirected to btnFirstRun_MouseUp with a synthetic left click; options
        /// and exit are not redirected.
        /// </summary>
        private void mnuMenu_ItemClicked(object sender, string item)
        {
            mnuMenu.Visible = false;

            if (item == "add")
            {
                if (FirstRun)
                {
                    btnFirstRun_MouseUp(sender, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0), true);
                    return;
                }

                // prepare add page, its copy list filled anew from the saved profiles
                sAddProfile.Loaded = false;
                LoadAddProfile();

                SubPageAfterFade = 0;
                PageAfterFade = frmM.PageID("pAddProfile");

                DoFadeOut(ACtrls.AFadeDirection.TopToBottom);
            }
            else if (item == "edit")
            {
                if (FirstRun)
                {
                    btnFirstRun_MouseUp(sender, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0), true);
                    return;
                }
                
                // edit selected profile
                profAddEdit = null;

                // The loop has no break, so if several items are Selected the last one in Movable
                // is edited. If none is, profAddEdit stays null and only the Invalidate at the end
                // runs.
                foreach (AProfileItem aitem in sMain.Movable)
                {
                    if (aitem.Selected)
                    {
                        // A copy read from the registry, so Cancel leaves the listed profile as saved.
                        profAddEdit = new AProfile();
                        // ToString("000") pads the ID to three digits; for example, ID 7 loads key
                        // 007.
                        profAddEdit.Load(aitem.Profile.ID.ToString("000"));
                    }
                }                

                if (profAddEdit != null)
                {
                    // Every subpage of the edit page is marked unloaded and unpositioned, so
                    // LoadAddEdit rebuilds them all for the new profAddEdit instead of reusing
                    // controls built for the previous profile.
                    foreach (ACtrls.ASubPage sp in pAddEdit.SubPages)
                    {
                        sp.Loaded = false;
                        sp.Positioned = false;
                    }
                        
                    LoadAddEdit(0);

                    PageAfterFade = frmM.PageID("pAddEdit");
                    SubPageAfterFade = 0;

                    DoFadeOut(ACtrls.AFadeDirection.TopToBottom);
                }                
            }
            else if (item == "list")
            {
                if (FirstRun)
                {
                    btnFirstRun_MouseUp(sender, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0), true);
                    return;
                }

                // start edit mode
                AProfileItem.EditMode = true;                

                // The big OK button is created once and kept in sMain.Sticky. PosMain adds it
                // again after clearing Sticky whenever it exists, so it survives relayout.
                if (btnOKSBig == null)
                {
                    btnOKSBig = new ACtrls.AButton();
                    btnOKSBig.Owner = this;
                    btnOKSBig.Image = ACtrls.ASkin.PNGFromFile("common\\ok_sbig");
                    btnOKSBig.Image_p = ACtrls.ASkin.PNGFromFile("common\\ok_sbig_p");
                    btnOKSBig.Rectangle = new Rectangle(0, ACtrls.AScale.FullHeight() - 40, ACtrls.AScale.FullWidth(), 40);
                    btnOKSBig.MouseUp += new ACtrls.AControl.MouseUpHandler(btnOKSBig_MouseUp);
                    sMain.Sticky.Add(btnOKSBig); 
                }

                // Edit mode swaps the menu button for the full-width OK button; btnOKSBig_MouseUp
                // swaps them back.
                mnuMenu.Visible = false;
                btnMenu.Visible = false;
                btnOKSBig.Visible = true;                
            }            
            else if (item == "activate")
            {
                if (FirstRun)
                {
                    btnFirstRun_MouseUp(sender, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0), true);
                    return;
                }

                // activate selected profile
                foreach (AProfileItem curitem in sMain.Movable)
                {
                    if (curitem.Selected)
                    {
                        profAddEdit = curitem.Profile;

                        LoadActivate();
                        // LoadActivate has already called PosActivate; this call repeats the same
                        // layout.
                        PosActivate();

                        // ActivateFor is stored as text "hours.minutes", default "2.0", so "3.15"
                        // gives 3 hours and 15 minutes. The key is opened read-only and closed
                        // before parsing. If the key is missing, the numerics keep whatever values
                        // they already hold.
                        RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1\\" + curitem.Profile.ID.ToString("000"), false);    
                        if (rk != null)
                        {
                            string nmrValue = (string)rk.GetValue("ActivateFor", "2.0");
                            rk.Close();
                            
                            // A value with no '.', such as "4", sets hours to 4 and then throws on
                            // eHours[1], so minutes keep their old value. The catch discards the
                            // error, and non-numeric text is likewise ignored.
                            try
                            {
                                string[] eHours = nmrValue.Split('.');
                                nmrActivate.Value = Convert.ToInt32(eHours[0]);
                                nmrActivateMinute.Value = Convert.ToInt32(eHours[1]);
                            }
                            catch
                            {

                            }
                        }

                        PageAfterFade = frmM.PageID("pActivate");
                        SubPageAfterFade = 0;

                        DoFadeOut(ACtrls.AFadeDirection.TopToBottom);
                        break;
                    }
                }
            }
            else if (item == "options")
            {
                // prepare, from the saved options each time; LoadOptions lays the page out too
                LoadOptions();

                PageAfterFade = frmM.PageID("pOptions");
                SubPageAfterFade = 0;

                DoFadeOut(ACtrls.AFadeDirection.TopToBottom);
            }
            else if (item == "exit")
            {
                // Leaving while still in list edit mode sends the reload that btnOKSBig_MouseUp
                // would otherwise have sent.
                if (AProfileItem.EditMode)
                {
                    SendReload();
                }

                // Blocks the calling thread, checking every 100 ms, until ReloadSending is false,
                // so Close is not reached while the flag is set.
                while (ReloadSending)
                {
                    Thread.Sleep(100);
                }
                Close();
                return;
            }

            // Repaints the whole form after any command except exit, which returns above.
            this.Invalidate();
        }

        /// <summary>
        /// Ends list edit mode: restores the menu button in place of the OK button and calls
        /// SendReload, the same call exit makes when leaving edit mode.
        /// </summary>
        private void btnOKSBig_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            AProfileItem.EditMode = false;

            btnOKSBig.Visible = false;
            btnMenu.Visible = true;
            SendReload();

            this.Invalidate();
        }

        /// <summary>
        /// Toggles the popup menu, which PosMain sizes to cover the whole screen.
        /// </summary>
        private void btnMenu_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            if (mnuMenu == null) return;

            mnuMenu.Visible = !mnuMenu.Visible;
            
            this.Invalidate();
        }

        /// <summary>
        /// Lays out the main subpage unless it is marked Positioned. Sticky is rebuilt on every
        /// run. Movable is cleared and refilled only in first-run mode, so otherwise the profile
        /// items already in it are kept.
        /// </summary>
        private void PosMain()
        {
            if (sMain.Positioned)
            {
                return;
            }            

            sMain.Sticky.Clear();

            // First run uses the full height above the 40-unit bottom bar. Otherwise the list
            // starts at y 26, below the active-profile line, and is 66 shorter: 26 at the top plus
            // 40 at the bottom. For example, FullHeight 320 gives a list 254 tall.
            if (FirstRun)
            {
                sMain.MovableRect = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 40);
            }
            else
            {
                sMain.MovableRect = new Rectangle(0, 26, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 66);
            }

            btnMenu.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 40, ACtrls.AScale.FullHeight() - 40, 40, 40);  
            mnuMenu.Rectangle = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight());
            
            sMain.Sticky.Add(mnuMenu);
            sMain.Sticky.Add(btnMenu);            

            if (!FirstRun)
            {
                btnActiveProfile.Rectangle = new Rectangle(6, 6, 14, 14);
                lblActiveProfile.Rectangle = new Rectangle(22, 6, ACtrls.AScale.FullWidth() - 22, 14);

                // btnOKSBig exists only after the list command has been used once.
                if (btnOKSBig != null)
                {
                    btnOKSBig.Rectangle = new Rectangle(0, ACtrls.AScale.FullHeight() - 40, ACtrls.AScale.FullWidth(), 40);  
                    sMain.Sticky.Add(btnOKSBig);
                }
                  
                sMain.Sticky.Add(btnActiveProfile);
                sMain.Sticky.Add(lblActiveProfile);

                return;                
            }

            // In first-run mode only the prompt button and its two labels go into Movable.
            sMain.Movable.Clear();

            // only necessary in first run
            if (btnFirstRun == null)
            {
                btnFirstRun = new ACtrls.AButton();
                btnFirstRun.Owner = this;
                btnFirstRun.Image = ACtrls.ASkin.PNGFromFile("main\\firstrun");
                btnFirstRun.Image_p = ACtrls.ASkin.PNGFromFile("main\\firstrun_p");
                btnFirstRun.MouseUp += new ACtrls.AControl.MouseUpHandler(btnFirstRun_MouseUp);

                lblFirstRunTop = new ACtrls.ALabel();
                lblFirstRunTop.Owner = this;
                lblFirstRunTop.Font = new Font("Tahoma", 9f, FontStyle.Regular);
                lblFirstRunTop.HAlign = ACtrls.TextHAlignment.Center;
                // Both labels share the button's handler, so a tap on the text also starts the
                // first-run flow.
                lblFirstRunTop.MouseUp += new ACtrls.AControl.MouseUpHandler(btnFirstRun_MouseUp);

                lblFirstRunBottom = new ACtrls.ALabel();
                lblFirstRunBottom.Owner = this;
                lblFirstRunBottom.Font = new Font("Tahoma", 9f, FontStyle.Regular);
                lblFirstRunBottom.VAlign = ACtrls.TextVAlignment.Top;
                lblFirstRunBottom.HAlign = ACtrls.TextHAlignment.Center;
                lblFirstRunBottom.MouseUp += new ACtrls.AControl.MouseUpHandler(btnFirstRun_MouseUp);
            }

            // Centres the 160x95 button: x is half the width minus 80, y is half the list height
            // minus 43. MovableRect.Height, like the Top and Bottom values below, is divided by
            // ACtrls.AScale.Ratio before use in a new Rectangle. With width 240, list height 280
            // and Ratio 1, x is 40 and y is 97.
            btnFirstRun.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() / 2 - 80, sMain.MovableRect.Height / ACtrls.AScale.Ratio / 2 - 43, 160, 95);
            // The top label takes the 40 units just above the button. The bottom label runs from
            // the button's bottom edge to the bottom of the list area.
            lblFirstRunTop.Rectangle = new Rectangle(0, btnFirstRun.Top / ACtrls.AScale.Ratio - 40, ACtrls.AScale.FullWidth(), 40);
            lblFirstRunTop.Text = Variables.Languages[131];

            lblFirstRunBottom.Rectangle = new Rectangle(0, btnFirstRun.Bottom / ACtrls.AScale.Ratio, ACtrls.AScale.FullWidth(), (sMain.MovableRect.Height - btnFirstRun.Bottom) / ACtrls.AScale.Ratio);
            lblFirstRunBottom.Text = Variables.Languages[132];

            sMain.Movable.Add(btnFirstRun);                        
            sMain.Movable.Add(lblFirstRunBottom);
            sMain.Movable.Add(lblFirstRunTop);
        }

        /// <summary>
        /// Builds the activation screen. The page and subpage are registered on every call, but
        /// controls are built only while sActivate is not Loaded, so later calls keep the previous
        /// values of the numerics and radios.
        /// </summary>
        private void LoadActivate()
        {
            pActivate.Name = "pActivate";
            sActivate.Name = "sActivate";

            if (!pActivate.Contains("sActivate"))
            {
                pActivate.SubPages.Add(sActivate);
            }

            if (!frmM.Contains("pActivate"))
            {
                frmM.Pages.Add(pActivate);
            }            

            if (!sActivate.Loaded)
            {
                // The three bottom-bar buttons are created together and shared, so btnCancelBig
                // alone stands for all three. Cancel and OK reuse btnCancel_MouseUp and
                // btnOK_MouseUp.
                if (btnCancelBig == null)
                {
                    btnCancelBig = new ACtrls.AButton();
                    btnCancelBig.Image = ACtrls.ASkin.XPNGFromFile("common\\cancel_big");
                    btnCancelBig.Image_p = ACtrls.ASkin.XPNGFromFile("common\\cancel_big_p");
                    btnCancelBig.MouseUp += new ACtrls.AControl.MouseUpHandler(btnCancel_MouseUp);

                    btnCommonSpacer = new ACtrls.AButton();
                    btnCommonSpacer.Image = ACtrls.ASkin.XPNGFromFile("common\\spacer");

                    btnOKBig = new ACtrls.AButton();
                    btnOKBig.Image = ACtrls.ASkin.XPNGFromFile("common\\ok_big");
                    btnOKBig.Image_p = ACtrls.ASkin.XPNGFromFile("common\\ok_big_p");
                    btnOKBig.MouseUp += new ACtrls.AControl.MouseUpHandler(btnOK_MouseUp);                    
                }               

                // Both radios use chkForever_CheckedChanged, which keeps them opposite; Forever
                // starts checked.
                chkTimeLimited = new ACtrls.ARadio();
                chkTimeLimited.Owner = this;
                chkTimeLimited.Text = Variables.Languages[99];
                chkTimeLimited.Checked = false;
                chkTimeLimited.CheckedChanged += new ACtrls.ARadio.CheckedChangedHandler(chkForever_CheckedChanged);

                chkForever = new ACtrls.ARadio();
                chkForever.Owner = this;
                chkForever.Checked = true;
                chkForever.Text = Variables.Languages[160];
                chkForever.CheckedChanged += new ACtrls.ARadio.CheckedChangedHandler(chkForever_CheckedChanged);

                // Hour count from 0 to 999, default 2, matching the "2.0" default the menu handler
                // reads from the registry. The minute control below runs from 0 to 59, and both
                // share the numeric handlers for pressing, focus and value changes.
                nmrActivate = new ACtrls.ANumeric();
                nmrActivate.Owner = this;
                nmrActivate.MinValue = 0;
                nmrActivate.MaxValue = 999;
                nmrActivate.Value = 2;
                nmrActivate.MouseDown += new ACtrls.AControl.MouseDownHandler(nmr_MouseDown);
                nmrActivate.MouseUp += new ACtrls.AControl.MouseUpHandler(nmr_MouseUp);
                nmrActivate.GotFocus += new ACtrls.ANumeric.GotFocusHandler(txtBox_GotFocus);
                nmrActivate.LostFocus += new ACtrls.ANumeric.LostFocusHandler(txtBox_LostFocus);
                nmrActivate.ValueChanged += new ACtrls.ANumeric.ValueChangedHandler(nmr_ValueChanged);

                nmrActivateMinute = new ACtrls.ANumeric();
                nmrActivateMinute.Owner = this;
                nmrActivateMinute.MinValue = 0;
                nmrActivateMinute.MaxValue = 59;
                nmrActivateMinute.Value = 0;
                nmrActivateMinute.MouseDown += new ACtrls.AControl.MouseDownHandler(nmr_MouseDown);
                nmrActivateMinute.MouseUp += new ACtrls.AControl.MouseUpHandler(nmr_MouseUp);
                nmrActivateMinute.GotFocus += new ACtrls.ANumeric.GotFocusHandler(txtBox_GotFocus);
                nmrActivateMinute.LostFocus += new ACtrls.ANumeric.LostFocusHandler(txtBox_LostFocus);
                nmrActivateMinute.ValueChanged += new ACtrls.ANumeric.ValueChangedHandler(nmr_ValueChanged);

                lblHour = new ACtrls.ALabel();
                lblHour.Owner = this;
                lblHour.AutoSize = true;
                lblHour.Font = smlFont;
                lblHour.VAlign = ACtrls.TextVAlignment.Middle;
                lblHour.Text = Variables.Languages[100];

                lblMinute = new ACtrls.ALabel();
                lblMinute.Owner = this;
                lblMinute.AutoSize = true;
                lblMinute.Font = smlFont;
                lblMinute.VAlign = ACtrls.TextVAlignment.Middle;
                lblMinute.Text = Variables.Languages[101];

                lblActivateUntil = new ACtrls.ALabel();
                lblActivateUntil.Owner = this;
                lblActivateUntil.AutoSize = true;
                lblActivateUntil.Font = stdFont;
                lblActivateUntil.Text = Variables.Languages[102];
                lblActivateUntil.HAlign = ACtrls.TextHAlignment.Center;

                sActivate.Loaded = true;
            }

            PosActivate();

            // Calls the hour control's value-change handler directly, after layout, as if its
            // value had just changed.
            nmr_ValueChanged(nmrActivate);
        }

        /// <summary>
        /// Keeps the two radios opposite. RadioChanging is set before touching the other radio
        /// because that assignment raises this handler again, and the nested call must return at
        /// once. Only the movable area of sActivate is invalidated.
        /// </summary>
        void chkForever_CheckedChanged(object sender)
        {
            if (RadioChanging)
            {
                return;
            }

            RadioChanging = true;

            if (sender == chkForever)
            {
                chkTimeLimited.Checked = !chkForever.Checked;
            }
            else if (sender == chkTimeLimited)
            {
                chkForever.Checked = !chkTimeLimited.Checked;
            }

            this.Invalidate(sActivate.MovableRect); 
            RadioChanging = false;
        }

        /// <summary>
        /// Ignores its sender and reruns the value-change handler for the hour control.
        /// </summary>
        private void tglActivate_SelectedIndexChanged(object sender)
        {
            nmr_ValueChanged(nmrActivate);
        }

        /// <summary>
        /// Rebuilds the activation layout from scratch. It needs LoadActivate to have created the
        /// controls, and returns without doing anything otherwise.
        /// </summary>
        private void PosActivate()
        {
            if (!sActivate.Loaded)
            {
                return;
            }

            // Cancel takes 120 units at the left, OK 120 at the right, and the spacer fills the
            // gap of FullWidth minus 240. At width 240 the gap is 0, Cancel's right edge meets
            // OK's left edge and the spacer is hidden. At width 320 the spacer is 80 units wide,
            // starting at 120.
            btnCancelBig.Rectangle = new Rectangle(0, ACtrls.AScale.FullHeight() - 40, 120, 40);
            btnOKBig.Rectangle = new Rectangle(ACtrls.AScale.FullWidth() - 120, ACtrls.AScale.FullHeight() - 40, 120, 40);
            btnCommonSpacer.Rectangle = new Rectangle((btnCancelBig.Left + btnCancelBig.Width) / ACtrls.AScale.Ratio, ACtrls.AScale.FullHeight() - 40, ACtrls.AScale.FullWidth() - 240, 40);

            // hide spacer?
            if (btnCancelBig.Left + btnCancelBig.Width >= btnOKBig.Left)
            {
                btnCommonSpacer.Visible = false;
            }
            else
            {
                btnCommonSpacer.Visible = true;
            }

            sActivate.Movable.Clear();
            sActivate.Sticky.Clear();

            // The content area stops above the 40-unit bottom bar.
            sActivate.MovableRect = new Rectangle(0, 0, ACtrls.AScale.FullWidth(), ACtrls.AScale.FullHeight() - 40);

            sActivate.Sticky.Add(btnCancelBig);
            sActivate.Sticky.Add(btnOKBig);
            sActivate.Sticky.Add(btnCommonSpacer);
            
            chkForever.Top = 7;
            chkForever.Width = ACtrls.AScale.FullWidth();
            sActivate.Movable.Add(chkForever);

            // Each Top comes from GetNextMovableY, read after the previous Add, so the order of
            // the Add calls sets the vertical order.
            chkTimeLimited.Top = sActivate.GetNextMovableY() / ACtrls.AScale.Ratio;
            chkTimeLimited.Width = ACtrls.AScale.FullWidth();
            sActivate.Movable.Add(chkTimeLimited);

            // The hour control and its label both read GetNextMovableY before either is added, so
            // they share one row. The minute row below does the same with a 10-unit gap, and the
            // until-label follows 20 units lower.
            nmrActivate.Rectangle = new Rectangle(4, sActivate.GetNextMovableY() / ACtrls.AScale.Ratio, 126, 40);
            lblHour.Rectangle = new Rectangle(130, sActivate.GetNextMovableY() / ACtrls.AScale.Ratio, ACtrls.AScale.FullWidth() - 130, 40);

            sActivate.Movable.Add(nmrActivate);
            sActivate.Movable.Add(lblHour);

            nmrActivateMinute.Rectangle = new Rectangle(4, sActivate.GetNextMovableY() / ACtrls.AScale.Ratio + 10, 126, 40);
            lblMinute.Rectangle = new Rectangle(130, (sActivate.GetNextMovableY() / ACtrls.AScale.Ratio) + 10, ACtrls.AScale.FullWidth() - 130, 40);

            sActivate.Movable.Add(nmrActivateMinute);
            sActivate.Movable.Add(lblMinute);

            lblActivateUntil.Rectangle = new Rectangle(7, (sActivate.GetNextMovableY() / ACtrls.AScale.Ratio) + 20, ACtrls.AScale.FullWidth() - 14, 35);
            sActivate.Movable.Add(lblActivateUntil);

            sActivate.Positioned = true;
        }

        #endregion
    }
}

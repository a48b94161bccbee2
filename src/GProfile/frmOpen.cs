/*
 * Runs a touch-driven file and folder picker: it lists one folder at a time as scrollable rows,
 * lets the user tick files or whole folders, and on close reports the selection with an
 * OK-or-cancel flag to frmMain through OpenReturn. ScanDir fills the Movable collection of the
 * form's single sub-page with rows, and PosStuff fills its Sticky collection with labels and
 * buttons. Mouse handlers turn taps into row or button actions and drags into the shared scroll
 * offset AForm.MouseMoveTop. Background threads carry that offset on with momentum and then ease
 * it back into range, repainting through Invoke(OnRefresh). Selected paths build up in Checked
 * across folder changes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;
using System.Drawing.Imaging;
using ACtrls;

namespace GProfile
{
	public class frmOpen : System.Windows.Forms.Form
	{
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Timer tmrStart;

    /// <summary>
    /// Caller that receives the result in frmOpen_Closing through OpenReturn(Checked, ok).
    /// </summary>
    private frmMain StartMother = null;

    /// <summary>
    /// Starts true and only btnOK_MouseDown clears it, so closing the form any other way reports a
    /// cancel.
    /// </summary>
    private bool Cancel = true;
    /// <summary>
    /// Full paths of the selected files; in DirOnly mode OK replaces them with CurrentDir, and the
    /// default button replaces them with Default.
    /// </summary>
    private System.Collections.ArrayList Checked = new System.Collections.ArrayList();
    /// <summary>
    /// Paths of folders whose checkbox is on, kept so ScanDir can show the tick again after the
    /// user leaves and returns to the parent folder.
    /// </summary>
    private System.Collections.ArrayList CheckedFolders = new System.Collections.ArrayList();

    private bool Preview = false;
    private bool DirOnly = false;

    /// <summary>
    /// A "*" in the first slot admits every file; otherwise each entry is matched as a lowercase
    /// extension without its dot, e.g. "mp3".
    /// </summary>
    private string[] FileTypes = new string[] { "*" };

    private bool Multi = true;
    private string Default = "";
    /// <summary>
    /// Thumbnail thread running LoadThumbs; ScanDir, Resize and Closing abort it before the row
    /// list changes.
    /// </summary>
    private Thread thr;

    private AButton btnCancel;
    private AButton btnOK;
    private AButton btnCommonSpacer;

    /// <summary>
    /// One 36-pixel-high row of the list: a folder, a file, or the ".." entry that leads to the
    /// parent folder. Images are drawn on a GAPI surface and the name is drawn separately with GDI
    /// in DrawText.
    /// </summary>
    internal class AOpenItem : AControl
    {
      /// <summary>
      /// Image holds a per-item icon or thumbnail and overrides the type icon; Checked marks
      /// selection; Playing and IsSound drive the play/stop icon of sound files.
      /// </summary>
      public object Image;
      public bool Directory;
      public bool Checked;
      public bool Playing;
      public bool IsSound;
      public string Text = "Item";

      public static Color ForegroundColor = Color.White;
      public static Color BackgroundColor = Color.Magenta;
      public static Color ForegroundColorPressed = Color.White;
      public static Color BackgroundColorPressed = Color.FromArgb(84, 89, 84);
      /// <summary>
      /// Fill used behind ticked files; ticked folders show the checkbox image instead of this
      /// fill.
      /// </summary>
      public static Color BackgroundColorSelected = Color.FromArgb(54, 116, 139);

      public static Font fnt = new Font("Tahoma", 9f, FontStyle.Bold);
      
      /// <summary>
      /// Icon surfaces shared by every row and built once by the first row created; each stays null
      /// if its image could not be loaded, and drawing then skips it.
      /// </summary>
      public static GapiDrawNet.GapiSurface ImageFolder = null;
      public static GapiDrawNet.GapiSurface ImageFile = null;
      public static GapiDrawNet.GapiSurface ImagePic = null;
      public static GapiDrawNet.GapiSurface ImageSoundPlay = null;
      public static GapiDrawNet.GapiSurface ImageSoundStop = null;
      public static GapiDrawNet.GapiSurface ImageSelAll = null;
      public static GapiDrawNet.GapiSurface ImageSelNone = null;

      public static Bitmap iImageFolder = null;
      public static Bitmap iImageFile = null;
      public static Bitmap iImagePic = null;
      public static Bitmap iImageSoundPlay = null;
      public static Bitmap iImageSoundStop = null;
      public static Bitmap iImageSelAll = null;
      public static Bitmap iImageSelNone = null;

      /// <summary>
      /// Copied from the form's Multi flag by SetOptions before any row exists, because the
      /// constructor only loads the checkbox images when it is true.
      /// </summary>
      public static bool Multiple = false;

      /// <summary>
      /// Each icon is rendered onto a magenta-filled surface and given magenta as colour key, so
      /// with KeySource blits the PNG's transparent parts show the row background. Any exception is
      /// swallowed, which leaves the remaining surfaces null.
      /// </summary>
      public AOpenItem()
      {
        try
        {
          // Rows span the full scaled width; the 36 here is the row height also used for layout in
          // ScanDir.
          Rectangle = new Rectangle(0, 0, AScale.FullWidth(), 36);

          if (ImageFolder == null)
          {
            using (GapiDrawNet.GapiRgbaSurface imgMask = ASkin.PNGFromFile("browser\\folder"))
            {
              ImageFolder = new GapiDrawNet.GapiSurface(AScale.Scale(32), AScale.Scale(32));
              GapiDrawNet.GDRect r = new GapiDrawNet.GDRect(0, 0, AScale.Scale(32), AScale.Scale(32));
              ImageFolder.FillRect(Color.Magenta);
              ImageFolder.AlphaBlt(ref r, imgMask);
              ImageFolder.ColorKey = Color.Magenta;
            }
          }

          if (ImageFile == null)
          {
            using (GapiDrawNet.GapiRgbaSurface imgMask = ASkin.PNGFromFile("browser\\file"))
            {
              ImageFile = new GapiDrawNet.GapiSurface(AScale.Scale(32), AScale.Scale(32));
              GapiDrawNet.GDRect r = new GapiDrawNet.GDRect(0, 0, AScale.Scale(32), AScale.Scale(32));
              ImageFile.FillRect(Color.Magenta);
              ImageFile.AlphaBlt(ref r, imgMask);
              ImageFile.ColorKey = Color.Magenta;
            }
          }

          if (ImagePic == null)
          {
            using (GapiDrawNet.GapiRgbaSurface imgMask = ASkin.PNGFromFile("browser\\image"))
            {
              ImagePic = new GapiDrawNet.GapiSurface(AScale.Scale(32), AScale.Scale(32));
              GapiDrawNet.GDRect r = new GapiDrawNet.GDRect(0, 0, AScale.Scale(32), AScale.Scale(32));
              ImagePic.FillRect(Color.Magenta);
              ImagePic.AlphaBlt(ref r, imgMask);
              ImagePic.ColorKey = Color.Magenta;
            }
          }

          if (ImageSoundPlay == null)
          {
            using (GapiDrawNet.GapiRgbaSurface imgMask = ASkin.PNGFromFile("browser\\play"))
            {
              ImageSoundPlay = new GapiDrawNet.GapiSurface(AScale.Scale(32), AScale.Scale(32));
              GapiDrawNet.GDRect r = new GapiDrawNet.GDRect(0, 0, AScale.Scale(32), AScale.Scale(32));
              ImageSoundPlay.FillRect(Color.Magenta);
              ImageSoundPlay.AlphaBlt(ref r, imgMask);
              ImageSoundPlay.ColorKey = Color.Magenta;
            }
          }

          if (ImageSoundStop == null)
          {
            using (GapiDrawNet.GapiRgbaSurface imgMask = ASkin.PNGFromFile("browser\\stop"))
            {
              ImageSoundStop = new GapiDrawNet.GapiSurface(AScale.Scale(32), AScale.Scale(32));
              GapiDrawNet.GDRect r = new GapiDrawNet.GDRect(0, 0, AScale.Scale(32), AScale.Scale(32));
              ImageSoundStop.FillRect(Color.Magenta);
              ImageSoundStop.AlphaBlt(ref r, imgMask);
              ImageSoundStop.ColorKey = Color.Magenta;
            }
          }

          // The tick/untick images are needed only for folder checkboxes, which exist only in
          // multi-select mode.
          if (Multiple)
          {
            if (ImageSelAll == null)
            {
              using (GapiDrawNet.GapiRgbaSurface imgMask = ASkin.PNGFromFile("browser\\selectall"))
              {
                ImageSelAll = new GapiDrawNet.GapiSurface(AScale.Scale(32), AScale.Scale(32));
                GapiDrawNet.GDRect r = new GapiDrawNet.GDRect(0, 0, AScale.Scale(32), AScale.Scale(32));
                ImageSelAll.FillRect(Color.Magenta);
                ImageSelAll.AlphaBlt(ref r, imgMask);
                ImageSelAll.ColorKey = Color.Magenta;
              }
            }

            if (ImageSelNone == null)
            {
              using (GapiDrawNet.GapiRgbaSurface imgMask = ASkin.PNGFromFile("browser\\selectempty"))
              {
                ImageSelNone = new GapiDrawNet.GapiSurface(AScale.Scale(32), AScale.Scale(32));
                GapiDrawNet.GDRect r = new GapiDrawNet.GDRect(0, 0, AScale.Scale(32), AScale.Scale(32));
                ImageSelNone.FillRect(Color.Magenta);
                ImageSelNone.AlphaBlt(ref r, imgMask);
                ImageSelNone.ColorKey = Color.Magenta;
              }
            }
          }
        }
        catch { }
      }

      /// <summary>
      /// Turns a system icon into a colour-keyed GAPI surface for this row: the icon is drawn over
      /// magenta, saved as BMP bytes in memory and loaded from those bytes, so its transparent
      /// areas become the key colour.
      /// </summary>
      public void TransformIcon(Icon ico)
      {
        try
        {
          using (Bitmap b = ABmp.ABitmap.Bmp(ico.Width, ico.Height))
          {
            using (Graphics g = Graphics.FromImage(b))
            {
              g.Clear(Color.Magenta);
              g.DrawIcon(ico, 0, 0);
            }

            MemoryStream ms = new MemoryStream();
            b.Save(ms, ImageFormat.Bmp);
            byte[] imageBytes = ms.ToArray();

            Image = new GapiDrawNet.GapiSurface(imageBytes);
            ((GapiDrawNet.GapiSurface)Image).ColorKey = Color.Magenta;

            ms.Close();
          }
        }
        catch { }
      }

      private static ImageAttributes ia = null;

      /// <summary>
      /// GDI+ variant of the surface Draw below. It uses the Bitmap copies of the icons and also
      /// draws the name, placing the 32-pixel icon box 2 pixels in from the row's left and top and
      /// the text 2 pixels right of it.
      /// </summary>
      public override void Draw(Graphics myGraphics, IntPtr hdc, int MouseMoveTop)
      {
        Rectangle rIco = new Rectangle(Rectangle.Left + AScale.Scale(2), (MouseMoveTop + Rectangle.Top) + AScale.Scale(2), AScale.Scale(32), AScale.Scale(32));
        Rectangle textRect = new Rectangle(rIco.Left + rIco.Width + AScale.Scale(2), MouseMoveTop + Rectangle.Top, Screen.PrimaryScreen.WorkingArea.Width - (rIco.Left + rIco.Width + AScale.Scale(2)), Rectangle.Height);
        Rectangle BackgrRect = Rectangle;
        BackgrRect.Y += MouseMoveTop;

        // Ticked files get the selection fill, and any other pressed row gets the pressed fill.
        if (Checked && !Directory)
          myGraphics.FillRectangle(new SolidBrush(BackgroundColorSelected), BackgrRect);
        else if (Pressed)
          myGraphics.FillRectangle(new SolidBrush(BackgroundColorPressed), BackgrRect);

        try
        {
          if (Image != null)
            myGraphics.DrawImage((Bitmap)Image, rIco, 0, 0, ((Bitmap)Image).Width, ((Bitmap)Image).Height, GraphicsUnit.Pixel, ia);
          else if (Directory && iImageFolder != null)
          {
            myGraphics.DrawImage(iImageFolder, rIco, 0, 0, AScale.Scale(32), AScale.Scale(32), GraphicsUnit.Pixel, ia);
          }
          else if (!Directory)
          {
            // Same extension rule as the surface Draw: the text after the last dot, lower-cased.
            string type = Text.ToLower().Substring(Text.LastIndexOf(".") + 1);
            if ((type == "jpg" || type == "jpeg" || type == "png" || type == "bmp" || type == "gif") && iImagePic != null)
            {
              myGraphics.DrawImage(iImagePic, rIco, 0, 0, AScale.Scale(32), AScale.Scale(32), GraphicsUnit.Pixel, ia);
            }
            else if ((type == "wav" || type == "mp3" || type == "wma" || type == "mid" || type == "midi") && iImageSoundPlay != null && iImageSoundStop != null)
            {
              IsSound = true;
              if (!Playing)
                myGraphics.DrawImage(iImageSoundPlay, rIco, 0, 0, AScale.Scale(32), AScale.Scale(32), GraphicsUnit.Pixel, ia);
              else
                myGraphics.DrawImage(iImageSoundStop, rIco, 0, 0, AScale.Scale(32), AScale.Scale(32), GraphicsUnit.Pixel, ia);
            }
            else
            {
              if (iImageFile != null)
                myGraphics.DrawImage(iImageFile, rIco, 0, 0, AScale.Scale(32), AScale.Scale(32), GraphicsUnit.Pixel, ia);
            }
          }

          // The ".." row never gets a checkbox, because it only navigates.
          if (Multiple && Directory && iImageSelAll != null && iImageSelNone != null && Text != "..")
          {
            Rectangle rCheck = new Rectangle(Left + Width - AScale.Scale(34), rIco.Top, AScale.Scale(32), AScale.Scale(32));

            if (Checked)
              myGraphics.DrawImage(iImageSelAll, rCheck, 0, 0, AScale.Scale(32), AScale.Scale(32), GraphicsUnit.Pixel, ia);
            else
              myGraphics.DrawImage(iImageSelNone, rCheck, 0, 0, AScale.Scale(32), AScale.Scale(32), GraphicsUnit.Pixel, ia);
          }
        }
        catch { }

        // Leaves 40 scaled pixels at the right for the folder checkbox so a long name does not run
        // under it.
        if (Directory && Multiple)
          textRect.Width -= AScale.Scale(40);
        
        try
        {
          StringFormat f = new StringFormat();
          f.Alignment = StringAlignment.Near;
          f.LineAlignment = StringAlignment.Center;
          myGraphics.DrawString(Text, fnt, new SolidBrush(ForegroundColor), textRect, f);
        }
        catch { }
      }

      /// <summary>
      /// Text-only pass, called after the surface pass has drawn the images, so the name lands over
      /// the row background. The icon box is recomputed only to place the text beside it.
      /// </summary>
      public override void DrawText(Graphics myBackBufferGraphics, int MouseMoveTop)
      {
        Rectangle rIco = new Rectangle(Rectangle.Left + AScale.Scale(2), (MouseMoveTop + Rectangle.Top) + AScale.Scale(2), AScale.Scale(32), AScale.Scale(32));
        Rectangle textRect = new Rectangle(rIco.Left + rIco.Width + AScale.Scale(2), MouseMoveTop + Rectangle.Top, Screen.PrimaryScreen.WorkingArea.Width - (rIco.Left + rIco.Width + AScale.Scale(2)), Rectangle.Height);

        if (Directory && Multiple)
          textRect.Width -= AScale.Scale(40);
        
        try
        {
          StringFormat f = new StringFormat();
          f.Alignment = StringAlignment.Near;
          f.LineAlignment = StringAlignment.Center;
          myBackBufferGraphics.DrawString(Text, fnt, new SolidBrush(ForegroundColor), textRect, f);
        }
        catch { }
      }

      /// <summary>
      /// Surface pass: background fill, then one icon chosen in priority order (own Image, folder
      /// icon, icon by extension), then the checkbox for folders in multi mode. All positions add
      /// MouseMoveTop to turn list coordinates into screen coordinates.
      /// </summary>
      public override void Draw(GapiDrawNet.GapiSurface Surface, int MouseMoveTop)
      {
        try
        {
          Rectangle BackgrRect = Rectangle;
          BackgrRect.Y += MouseMoveTop;

          if (Checked && !Directory)
            Surface.FillRect(BackgrRect, BackgroundColorSelected);
          else if (Pressed)
            Surface.FillRect(BackgrRect, BackgroundColorPressed);
        }
        catch { }

        Rectangle rIco = new Rectangle(Rectangle.Left + AScale.Scale(2), (MouseMoveTop + Rectangle.Top) + AScale.Scale(2), AScale.Scale(32), AScale.Scale(32));
        try
        {
          if (Image != null)
          {
            // GDRect is given left, top, right and bottom, so the item's own image, whatever its
            // size, is stretched into the 32-pixel box, while the shared icons use BltFast at
            // their fixed size.
            GapiDrawNet.GDRect r = new GapiDrawNet.GDRect(Rectangle.Left + AScale.Scale(2), (MouseMoveTop + Rectangle.Top) + AScale.Scale(2), (AScale.Scale(32) + Rectangle.Left + AScale.Scale(2)), AScale.Scale(32) + (MouseMoveTop + Rectangle.Top) + AScale.Scale(2));
            GapiDrawNet.BltFX fx = new GapiDrawNet.BltFX();
            Surface.Blt(r, (GapiDrawNet.GapiSurface)Image, new GapiDrawNet.GDRect(0, 0, ((GapiDrawNet.GapiSurface)Image).Width, ((GapiDrawNet.GapiSurface)Image).Height), GapiDrawNet.BltOptions.KeySource, ref fx);
          }
          else if (Directory && ImageFolder != null)
          {
            Surface.BltFast(rIco.Left, rIco.Top, ImageFolder, GapiDrawNet.BltFastOptions.KeySource);
          }
          else if (!Directory)
          {
            // A name with no dot yields the whole lower-cased name, which matches no type and
            // falls to the plain file icon; "Song.MP3" gives "mp3" and gets the play icon.
            string type = Text.ToLower().Substring(Text.LastIndexOf(".") + 1);
            if ((type == "jpg" || type == "jpeg" || type == "png" || type == "bmp" || type == "gif") && ImagePic != null)
            {
              Surface.BltFast(rIco.Left, rIco.Top, ImagePic, GapiDrawNet.BltFastOptions.KeySource);
            }
            else if ((type == "wav" || type == "mp3" || type == "wma" || type == "mid" || type == "midi") && ImageSoundPlay != null && ImageSoundStop != null)
            {
              // IsSound is only ever set here while drawing, so aoFile_MouseUp treats a row as
              // playable once it has been drawn.
              IsSound = true;
              if (!Playing)
                Surface.BltFast(rIco.Left, rIco.Top, ImageSoundPlay, GapiDrawNet.BltFastOptions.KeySource);
              else
                Surface.BltFast(rIco.Left, rIco.Top, ImageSoundStop, GapiDrawNet.BltFastOptions.KeySource);
            }
            else
            {
              if (ImageFile != null)
                Surface.BltFast(rIco.Left, rIco.Top, ImageFile, GapiDrawNet.BltFastOptions.KeySource);
            }
          }
          
          if (Multiple && Directory && ImageSelAll != null && ImageSelNone != null && Text != "..")
          {
            // The checkbox sits 34 scaled pixels in from the row's right edge, inside the 40-pixel
            // zone ao_MouseUp treats as the checkbox hit area.
            if (Checked)
              Surface.BltFast(Left + Width - AScale.Scale(34), rIco.Top, ImageSelAll, GapiDrawNet.BltFastOptions.KeySource);
            else
              Surface.BltFast(Left + Width - AScale.Scale(34), rIco.Top, ImageSelNone, GapiDrawNet.BltFastOptions.KeySource);
          }
        }
        catch { }
      }
    }

    /// <summary>
    /// ThumbsReceiving is true while LoadThumbs works, which makes the timer repaint the list;
    /// IsClosing stops painting and mouse-up handling once closing begins.
    /// </summary>
    private bool ThumbsReceiving = false;
    private bool IsClosing = false;

    private Bitmap EmptyBmp = ABmp.ABitmap.Bmp(AScale.Scale(32), AScale.Scale(32));
    /// <summary>
    /// Folder being shown: @"\" for the root, otherwise a path such as "\My Documents" with no
    /// trailing backslash.
    /// </summary>
    private string CurrentDir = "";

    /// <summary>
    /// Sets options first, then builds the one page and one sub-page, creates the labels and
    /// buttons, and lays them out. The folder scan itself is deferred to tmrStart so it runs after
    /// the form is up.
    /// </summary>
    public frmOpen(string Title, object wallpaper, object _Display, frmMain Mother, string[] fileTypes, bool multiple, bool preview, bool dironly, string def)
    {
      StartMother = Mother;

      // The display passed in is used for all off-screen drawing; the wallpaper surface is copied,
      // and frmOpen_Closing disposes that copy.
      Display = (GapiDrawNet.GapiDisplay)_Display;
      if (wallpaper != null)
        Wallpaper = new GapiDrawNet.GapiSurface((GapiDrawNet.GapiSurface)wallpaper);

      // Must come before the controls are built, because Default and Multi decide below which
      // buttons and labels exist.
      SetOptions(fileTypes, multiple, preview, dironly, def);
      InitializeComponent();
      Program.FullScreen(this);

      this.Text = Title;

      frmM = new AForm();
      APage pMain = new APage();
      pMain.Name = "pMain";
      sPage.Name = "sMain";

      lblCurrent = new ALabel();
      lblCurrent.Name = "lblCurrent";
      lblCurrent.Font = new Font("Tahoma", 9f, FontStyle.Regular);
      lblCurrent.Owner = this;
      lblCurrent.Text = @"\";
      // Created even in single mode, because tmrInvalidate_Tick reads and writes its text on every
      // tick.
      lblSelected = new ALabel();
      if (multiple)
      {
        lblSelected.Rectangle = new Rectangle(0, 20, AScale.FullWidth() - 40, 15);
        lblSelected.Font = new Font("Tahoma", 9f, FontStyle.Regular);
        lblSelected.Owner = this;
        lblSelected.Text = "File(s) selected: 0";
        sPage.Sticky.Add(lblSelected);

        btnSelectAll = new AButton();
        btnSelectAll.Rectangle = new Rectangle(AScale.FullWidth() - 36, 4, 32, 32);
        btnSelectAll.Owner = this;
        btnSelectAll.Image = ASkin.XPNGFromFile("browser\\selectempty");
        btnSelectAll.Image_p = ASkin.XPNGFromFile("browser\\selectempty_p");
        btnSelectAll.MouseUp += new AControl.MouseUpHandler(btnSelectAll_MouseUp);
        sPage.Sticky.Add(btnSelectAll);

        // Shares its rectangle with btnSelectAll; exactly one of the two is visible, swapped by
        // ScanDir and the two select handlers according to IsAllSelected.
        btnSelectNone = new AButton();
        btnSelectNone.Rectangle = new Rectangle(AScale.FullWidth() - 36, 4, 32, 32);
        btnSelectNone.Visible = false;
        btnSelectNone.Owner = this;
        btnSelectNone.Image = ASkin.XPNGFromFile("browser\\selectall");
        btnSelectNone.Image_p = ASkin.XPNGFromFile("browser\\selectall_p");
        btnSelectNone.MouseUp += new AControl.MouseUpHandler(btnSelectNone_MouseUp);
        sPage.Sticky.Add(btnSelectNone);
      }
      
      if (Default.Length > 0)
      {
        btnDefault = new AButton();
        btnDefault.Owner = this;
        btnDefault.Rectangle = new Rectangle(4, 4, 32, 32);
        btnDefault.Image = ASkin.XPNGFromFile("browser\\default");
        btnDefault.Image_p = ASkin.XPNGFromFile("browser\\default_p");
        btnDefault.MouseUp += new AControl.MouseUpHandler(btnDefault_MouseUp);
        sPage.Sticky.Add(btnDefault);

        lblDefault = new ALabel();
        lblDefault.Owner = this;
        lblDefault.AutoSize = true;
        lblDefault.Rectangle = new Rectangle(40, 4, AScale.FullWidth() - 44, 32);
        lblDefault.VAlign = TextVAlignment.Middle;
        lblDefault.Text = "Default file";
        // Tapping the label acts like the default button.
        lblDefault.MouseUp += new AControl.MouseUpHandler(btnDefault_MouseUp);
        sPage.Sticky.Add(lblDefault);
      }

      btnCancel = new AButton();
      btnCancel.Image = ASkin.XPNGFromFile("common\\cancel_big");
      btnCancel.Image_p = ASkin.XPNGFromFile("common\\cancel_big_p");
      btnCancel.Owner = this;
      // OK and Cancel act on release even though their handlers are named for the press.
      btnCancel.MouseUp += new AControl.MouseUpHandler(btnCancel_MouseDown);

      btnOK = new AButton();
      btnOK.Image = ASkin.XPNGFromFile("common\\ok_big");
      btnOK.Image_p = ASkin.XPNGFromFile("common\\ok_big_p");
      btnOK.Owner = this;
      btnOK.MouseUp += new AControl.MouseUpHandler(btnOK_MouseDown);

      // Filler drawn between Cancel and OK when the screen is wider than the two buttons; see
      // PosStuff.
      btnCommonSpacer = new AButton();
      btnCommonSpacer.Image = ASkin.XPNGFromFile("common\\spacer");
      
      pMain.SubPages.Add(sPage);
      frmM.Pages.Add(pMain);

      // Background scroll threads raise OnRefresh through Invoke, so this handler runs on the UI
      // thread.
      this.OnRefresh += new System.EventHandler(this.frmOpen_OnRefresh);

      PosStuff();
      this.Invalidate();

      // The timer first runs at the configured refresh rate; its first tick switches it to 20 ms
      // or 1000 ms.
      tmrInvalidate.Interval = Variables.RefreshRate;
      tmrInvalidate.Enabled = true;
    }

    public event System.EventHandler OnRefresh;

    /// <summary>
    /// Repaints only the scrolling list area, which is all the scroll threads change.
    /// </summary>
    private void frmOpen_OnRefresh(object sender, System.EventArgs e)
    {
      this.Invalidate(this.sPage.MovableRect);
    }

    private AForm frmM;
    private ASubPage sPage = new ASubPage();

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// tmrStart fires once after 10 ms and starts the first ScanDir. tmrInvalidate stays off until
    /// the constructor enables it.
    /// </summary>
    private void InitializeComponent()
    {
      this.tmrStart = new System.Windows.Forms.Timer();
      this.tmrInvalidate = new System.Windows.Forms.Timer();
      this.SuspendLayout();
      // 
      // tmrStart
      // 
      this.tmrStart.Enabled = true;
      this.tmrStart.Interval = 10;
      this.tmrStart.Tick += new System.EventHandler(this.tmrStart_Tick);
      // 
      // tmrInvalidate
      // 
      this.tmrInvalidate.Interval = 40;
      this.tmrInvalidate.Tick += new System.EventHandler(this.tmrInvalidate_Tick);
      // 
      // frmOpen
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(240, 294);
      this.MinimizeBox = false;
      this.Name = "frmOpen";
      this.Text = "Open Files";
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.frmOpen_MouseUp);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmOpen_MouseDown);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.frmOpen_Closing);
      this.Resize += new System.EventHandler(this.frmOpen_Resize);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmOpen_MouseMove);
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Overrides the defaults (multi on, preview and folder-only off, no default file) only where
    /// the arguments differ. It also publishes Multi to AOpenItem.Multiple, which all rows share.
    /// </summary>
    private void SetOptions(string[] fileTypes, bool multiple, bool preview, bool dironly, string def)
    {
      if (!multiple)
        Multi = false;
      if (preview)
        Preview = true;
      if (dironly)
        DirOnly = true;
      if (def.Length > 0)
        Default = def;

      AOpenItem.Multiple = Multi;
      FileTypes = fileTypes;
    }

    [DllImport("coredll.dll")]
    private static extern int ExtractIconEx(string szFileName, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);

    [DllImport("coredll.dll", SetLastError = true)]
    private static extern int DestroyIcon(IntPtr hIcon);

    /// <summary>
    /// Reads the first icon (index 0) of a file through ExtractIconEx, large or small, into
    /// hIconEx. It returns a managed copy, or null when no icon was read or anything failed.
    /// </summary>
    public static Icon ExtractIconFromExe(string file, bool large)
    {
      int readIconCount = 0;
      IntPtr[] hDummy = new IntPtr[1] { IntPtr.Zero };
      IntPtr[] hIconEx = new IntPtr[1] { IntPtr.Zero };

      try
      {
        if (large)
          readIconCount = frmOpen.ExtractIconEx(file, 0, hIconEx, hDummy, 1);
        else
          readIconCount = frmOpen.ExtractIconEx(file, 0, hDummy, hIconEx, 1);

        // Both a positive count and a non-zero handle are required before the handle is wrapped.
        if (readIconCount > 0 && hIconEx[0] != IntPtr.Zero)
        {
          // Cloned so the returned Icon does not depend on the native handle that the finally
          // block destroys.
          Icon extractedIcon = (Icon)Icon.FromHandle(hIconEx[0]).Clone();
          return extractedIcon;
        }
        else
          return null;
      }
      catch (Exception)
      {
      }
      finally
      {
        // Release resources
        foreach (IntPtr ptr in hIconEx)
          if (ptr != IntPtr.Zero)
            DestroyIcon(ptr);

        // The slot that was not requested is also released if the call filled it.
        foreach (IntPtr ptr in hDummy)
          if (ptr != IntPtr.Zero)
            DestroyIcon(ptr);
      }

      // Extract icon error!
      return null;
    }

    /// <summary>
    /// Returns a sorted copy using the default string comparison and leaves the caller's array
    /// unchanged.
    /// </summary>
    public static string[] SortArray(string[] array)
    {
      string[] Ret = (string[])array.Clone();
      Array.Sort(Ret);
      return Ret;
    }

    /// <summary>
    /// Rebuilds the list for CurDir: it stops sound and thumbnail loading, adds "..", the sorted
    /// subfolders and the sorted matching files, then updates the path label, resets scrolling and
    /// the select buttons, and restarts thumbnails. Any exception while listing ends the list with
    /// the rows added so far.
    /// </summary>
    private void ScanDir(string CurDir)
    {
      System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

      // The thumbnail thread writes into the rows being cleared below, so it is aborted before
      // Movable.Clear.
      SoundPlayer.Stop();
      if (thr != null)
      {
        thr.Abort();
        thr = null;
      }
      ThumbsReceiving = false;

      ASubPage thisS = frmM.CurrentSubpage;
      thisS.Movable.Clear();

      // The root has no parent, so only non-root folders get a ".." row.
      if (CurDir != @"\")
      {
        AOpenItem ao = new AOpenItem();
        ao.Owner = this;
        ao.Top = thisS.GetNextMovableY() / AScale.Ratio;
        ao.Text = "..";
        ao.Directory = true;
        ao.MouseUp += new AControl.MouseUpHandler(this.ao_MouseUp);
        thisS.Movable.Add(ao);
      }

      try
      {
        string[] Dirs = Functions.GetDirectories(CurDir);
        Dirs = SortArray(Dirs);
        foreach (string ss in Dirs)
        {
          AOpenItem ao = new AOpenItem();
          ao.Owner = this;
          ao.Directory = true;
          ao.Top = thisS.GetNextMovableY() / AScale.Ratio;
          // The item text is the name after the path's last backslash. For example, "\My
          // Documents\a.wav" in "\My Documents" becomes "a.wav".
          ao.Text = ss.Substring(ss.LastIndexOf(@"\") + 1);
          ao.MouseUp += new AControl.MouseUpHandler(this.ao_MouseUp);
          // CheckedFolders holds full paths, so a folder ticked earlier shows its tick again when
          // its parent is rescanned.
          if (CheckedFolders.Contains(ss))
            ao.Checked = true;
          thisS.Movable.Add(ao);
        }

        // In folder-only mode files are never listed, since OK returns CurrentDir itself.
        if (!DirOnly)
        {
          string[] Files = Functions.GetFiles(CurDir);
          Files = SortArray(Files);
          foreach (string ss in Files)
          {
            bool Add = false;
            // Only FileTypes[0] is checked for "*", so a wildcard anywhere else is treated as the
            // extension "*".
            if (FileTypes[0] == "*")
              Add = true;
            else
            {
              for (int i = 0; i < FileTypes.Length; i++)
              {
                // The path is lower-cased but the type is not, so types must be given in lower
                // case; "mp3" matches "\Music\Song.MP3".
                if (ss.ToLower().EndsWith("." + FileTypes[i]))
                {
                  Add = true;
                  break;
                }
              }
            }

            if (Add)
            {
              AOpenItem ao = new AOpenItem();
              ao.Owner = this;
              ao.Top = thisS.GetNextMovableY() / AScale.Ratio;
              ao.Text = ss.Substring(ss.LastIndexOf(@"\") + 1);
              ao.MouseUp += new AControl.MouseUpHandler(this.aoFile_MouseUp);

              // System icons are extracted only without preview; with preview LoadThumbs supplies
              // thumbnails into Image later.
              if (!Preview)
              {
                Icon ico = frmOpen.ExtractIconFromExe(ss, true);
                if (ico != null)
                  using (ico) ao.TransformIcon(ico);
              }

              // Checked holds full paths, so ss (already a full path) is compared directly to
              // restore the highlight of files selected earlier.
              foreach (string ss2 in Checked)
              {
                if (ss2 == ss)
                  ao.Checked = true;
              }

              thisS.Movable.Add(ao);
            }
          }
        }
      }
      catch (Exception)
      {
      }

      // CurrentDir is kept unshortened because the label may trim the path from the left to fit.
      CurrentDir = CurDir;
      this.lblCurrent.Text = CurDir;
      if (lblCurrent.TooLong())
        lblCurrent.TrimLeft();
      this.Invalidate(this.lblCurrent.Rectangle);

      // A new list always starts scrolled to the top.
      AForm.MouseMoveTop = 0;
      this.Invalidate(sPage.MovableRect);

      // After a rescan, Select All shows while any listed file is unticked, and Select None shows
      // once all of them are ticked.
      if (Multi)
      {
        bool IsAll = IsAllSelected();
        btnSelectAll.Visible = !IsAll;
        btnSelectNone.Visible = IsAll;
        this.Invalidate(this.btnSelectNone.Rectangle);
      }

      // Starting the thread only when thr is null relies on the abort above having cleared it.
      if (Preview)
      {
        if (thr == null)
        {
          thr = new Thread(new ThreadStart(LoadThumbs));
          thr.Start();
        }
      }

      System.Windows.Forms.Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// True only when at least one file row exists and every file row is ticked; folders are
    /// ignored, so a list of folders alone counts as not all selected.
    /// </summary>
    private bool IsAllSelected()
    {
      int cnt = 0;
      foreach (AOpenItem ao in this.sPage.Movable)
      {
        if (!ao.Directory)
        {
          cnt++;
          if (!ao.Checked)
            return false;
        }
      }
      
      if (cnt < 1)
        return false;

      return true;
    }

    /// <summary>
    /// Unticks every ticked file in the current folder through aoFile_MouseUp, so Checked stays in
    /// step with the rows. Selections in other folders are kept.
    /// </summary>
    private void btnSelectNone_MouseUp(object sender, MouseEventArgs e, bool Movable)
    {
      if (this.sPage.Movable.Count < 1)
        return;

      foreach (AOpenItem ao in this.sPage.Movable)
      {
        if (!ao.Directory)
          if (ao.Checked)
            aoFile_MouseUp(ao, new MouseEventArgs(MouseButtons.Left, 1, ao.Width - 5, 5, 0), true);
      }

      this.Invalidate(this.sPage.MovableRect);
      btnSelectNone.Visible = false;
      btnSelectAll.Visible = true;
      this.Invalidate(this.btnSelectAll.Rectangle);
    }

    /// <summary>
    /// Replaces the whole selection with the default path and then closes exactly as OK does.
    /// </summary>
    private void btnDefault_MouseUp(object sender, MouseEventArgs e, bool Movable)
    {
      Checked.Clear();
      Checked.Add(Default);

      btnOK_MouseDown(sender, e, false);
    }

    /// <summary>
    /// Mirror of btnSelectNone_MouseUp: ticks each unticked file in view, with the same right-edge
    /// synthetic tap.
    /// </summary>
    private void btnSelectAll_MouseUp(object sender, MouseEventArgs e, bool Movable)
    {
      if (this.sPage.Movable.Count < 1)
        return;

      foreach (AOpenItem ao in this.sPage.Movable)
      {
        if (!ao.Directory)
          if (!ao.Checked)
            aoFile_MouseUp(ao, new MouseEventArgs(MouseButtons.Left, 1, ao.Width - 5, 5, 0), true);
      }

      this.Invalidate(this.sPage.MovableRect);
      btnSelectNone.Visible = true;
      btnSelectAll.Visible = false;
      this.Invalidate(this.btnSelectAll.Rectangle);
    }

    /// <summary>
    /// In folder-only mode the returned selection is the folder being shown, whatever was ticked.
    /// </summary>
    private void btnOK_MouseDown(object sender, MouseEventArgs e, bool Movable)
    {
      if (DirOnly)
      {
        Checked.Clear();
        Checked.Add(CurrentDir);
      }

      Cancel = false;
      this.Close();
    }

    private void btnCancel_MouseDown(object sender, MouseEventArgs e, bool Movable)
    {
      Cancel = true;
      this.Close();
    }

    /// <summary>
    /// Tap on a file row. The left 40 scaled pixels of a sound row toggle playback; anywhere else
    /// toggles the file's full path in Checked. At the root, directory becomes "" so paths come out
    /// as "\name", and the Replace collapses any doubled backslash.
    /// </summary>
    private void aoFile_MouseUp(object sender, MouseEventArgs e, bool Movable)
    {
      string directory = CurrentDir;
      if (directory == @"\")
        directory = "";

      AOpenItem v = (AOpenItem)sender;

      // Playback needs IsSound, which only the Draw methods set.
      if ((v.IsSound) && e.X <= AScale.Scale(40))
      {
        if (v.Playing)
        {
          SoundPlayer.Stop();
          v.Playing = false;
        }
        else if (!v.Playing)
        {
          // Only one row may show the stop icon, so every other row is reset before the new sound
          // starts.
          foreach (AOpenItem vv in frmM.CurrentSubpage.Movable)
            vv.Playing = false;

          SoundPlayer.Stop();
          SoundPlayer.Play((directory + @"\" + v.Text).Replace(@"\\", @"\"));
          v.Playing = true;
        }

        this.Invalidate(this.sPage.MovableRect);
        return;
      }
      
      // In single mode the previous choice and every highlight are cleared first, so the tapped
      // file ends up ticked; tapping the chosen file again keeps it chosen.
      if (!Multi)
      {
        Checked.Clear();
        foreach (AOpenItem vv in frmM.CurrentSubpage.Movable)
          vv.Checked = false;
      }

      if (v.Checked)
      {
        // Removes by the same path string that was added in the else branch below, so both
        // branches must build the path the same way.
        Checked.Remove((directory + @"\" + v.Text).Replace(@"\\", @"\"));
        v.Checked = false;
      }
      else
      {
        Checked.Add((directory + @"\" + v.Text).Replace(@"\\", @"\"));
        v.Checked = true;
      }

      this.Invalidate(this.sPage.MovableRect);
    }

    /// <summary>
    /// Recursively adds every matching file under Dir to Checked, skipping paths already present,
    /// and then descends into each sorted subfolder. Subfolders are not added to CheckedFolders, so
    /// only the folder the user ticked shows a tick.
    /// </summary>
    private void AddDir(string Dir)
    {
      if (!System.IO.Directory.Exists(Dir))
        return;

      {
        string[] Files = Functions.GetFiles(Dir);
        Files = SortArray(Files);
        foreach (string ss in Files)
        {
          bool Add = false;
          if (FileTypes[0] == "*")
            Add = true;
          else
          {
            for (int i = 0; i < FileTypes.Length; i++)
            {
              // The type is matched as a ".ext" suffix, as in ScanDir.
              if (ss.ToLower().EndsWith("." + FileTypes[i]))
              {
                Add = true;
                break;
              }
            }
          }
          if (Add && !Checked.Contains(ss))
            Checked.Add(ss);
        }
      }

      {
        string[] Dirs = Functions.GetDirectories(Dir);
        Dirs = SortArray(Dirs);
        foreach (string ss in Dirs)
        {
          AddDir(ss);
        }
      }
    }

    /// <summary>
    /// Tap on a folder row or "..". In multi mode a tap in the right 40 scaled pixels toggles the
    /// folder's recursive selection; any other tap opens the folder or goes to the parent.
    /// </summary>
    private void ao_MouseUp(object sender, MouseEventArgs e, bool Movable)
    {
      AOpenItem v = (AOpenItem)sender;
      string directory = CurrentDir;
      if (directory == @"\")
        directory = "";

      // ".." is excluded, so its right edge navigates like the rest of the row.
      if (Multi && v.Text != ".." && e.X >= ((AOpenItem)sender).Width - AScale.Scale(40))
      {
        if (v.Checked)
        {
          // The survivors are collected into a new list first, because Checked cannot be changed
          // while it is being enumerated.
          System.Collections.ArrayList newChecked = new System.Collections.ArrayList();
          foreach (string ss in Checked)
          {
            // Unchecking a folder removes every selected path inside that folder, including files
            // added by AddDir from its subfolders, but none of a sibling that shares its prefix.
            if (!ss.StartsWith(directory + @"\" + v.Text + @"\"))
              newChecked.Add(ss);
          }

          Checked.Clear();
          foreach (string ss in newChecked)
            Checked.Add(ss);

          CheckedFolders.Remove(directory + @"\" + v.Text);

          v.Checked = false;
          this.Invalidate(this.sPage.MovableRect);
        }
        else
        {
          System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
          // The recursive walk can take a while on large trees, so the wait cursor is shown during
          // it.
          AddDir(directory + @"\" + v.Text);
          System.Windows.Forms.Cursor.Current = Cursors.Default;

          v.Checked = true;
          CheckedFolders.Add(directory + @"\" + v.Text);

          this.Invalidate(this.sPage.MovableRect);
        }
      }
      else
      {
        // At the root directory is "", so opening "Docs" scans "\Docs".
        if (v.Text != "..")
        {
          ScanDir(directory + @"\" + v.Text);
        }
        else
        {
          string newdir = "";

          {
            // The last segment is dropped and empty ones are skipped: "\A\B" splits into "", "A",
            // "B" and gives "\A", while "\A" gives "" and becomes the root @"\".
            string[] ss = directory.Split(new char[] { '\\' });
            for (int i = 0; i < ss.Length - 1; i++)
            {
              if (ss[i].Trim().Length > 0)
                newdir = newdir + @"\" + ss[i];
            }
            if (newdir.Trim().Length < 1)
              newdir = @"\";
          }

          ScanDir(newdir);
        }
      }
    }

    /// <summary>
    /// Fires once and opens the folder remembered in Variables.LastFolder.
    /// </summary>
    private void tmrStart_Tick(object sender, System.EventArgs e)
    {
      tmrStart.Enabled = false;
      ScanDir(Variables.LastFolder);
    }

    /// <summary>
    /// Stops sound and every worker thread, then reports to the caller. OK with nothing selected is
    /// turned into a cancel except in folder-only mode, and only an OK saves the current folder as
    /// the next starting folder.
    /// </summary>
    private void frmOpen_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Set first so OnPaint and frmOpen_MouseUp ignore events that arrive while closing.
      IsClosing = true;

      AForm.MouseMoveTop = 0;
      SoundPlayer.Stop();

      if (!Cancel)
      {
        if (Checked.Count < 1 && !DirOnly)
          Cancel = true;
      }
      // Each thread touches the rows or the scroll offset, so all are stopped before the caller is
      // notified.
      if (thr != null)
      {
        thr.Abort();
        thr = null;
      }
      if (ThContinueScroll != null)
      {
        bThContinueScroll = false;
        ThContinueScroll.Abort();
        ThContinueScroll = null;
      }
      if (RestoreMovable != null)
      {
        RestoreMovable.Abort();
        RestoreMovable = null;
      }
      ThumbsReceiving = false;

      tmrInvalidate.Enabled = false;
      tmrStart.Enabled = false;

      if (!Cancel)
      {
        Variables.LastFolder = CurrentDir;
        Functions.SaveOptions();

        if (StartMother != null)
          StartMother.OpenReturn(Checked, true);
      }
      else
      {
        StartMother.OpenReturn(Checked, false);
      }

      // Only resources this form made are released here: the two buttons and the wallpaper copy
      // made in the constructor.
      btnOK.Dispose();
      btnCancel.Dispose();

      if (Wallpaper != null)
      {
        Wallpaper.Dispose();
        Wallpaper = null;
      }

      if (iWallpaper != null)
      {
        iWallpaper.Dispose();
        iWallpaper = null;
      }
    }

    public delegate void StatusEventHandler(GapiDrawNet.GapiSurface bmp, int Index);

    /// <summary>
    /// Worker thread that replaces each file row's Image with a thumbnail scaled to the 32-pixel
    /// icon box. The short sleeps yield between files, and ThumbsReceiving keeps tmrInvalidate
    /// repainting the list while this runs.
    /// </summary>
    private void LoadThumbs()
    {
      ThumbsReceiving = true;
      System.Windows.Forms.Application.DoEvents();
      StatusEventHandler e = new StatusEventHandler(UpdateStatus);
      int BmpSize = AScale.Scale(32);

      string directory = CurrentDir;
      if (directory == @"\")
        directory = "";

      foreach (AOpenItem ao in frmM.CurrentSubpage.Movable)
      {
        if (ao.Directory)
          continue;

        // At the root directory is "", so the thumbnail path is "\" plus the file name.
        ao.Image = ASkin.Resize(directory + @"\" + ao.Text, new System.Drawing.Rectangle(0, 0, BmpSize, BmpSize));

        System.Threading.Thread.Sleep(10);
      }
      System.Threading.Thread.Sleep(50);
      
      ThumbsReceiving = false;
    }

    private void UpdateStatus(GapiDrawNet.GapiSurface bmp, int Index)
    {
      try
      {
        int cnt = 0;

        foreach (AOpenItem ao in frmM.CurrentSubpage.Movable)
        {
          if (Index == cnt)
          {
            ao.Image = bmp;
            return;
          }
          cnt++;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// True while the momentum thread runs; tmrInvalidate skips its repaint then, since the thread
    /// repaints itself.
    /// </summary>
    private bool bThContinueScroll = false;

    private System.Threading.Thread ThContinueScroll;

    /// <summary>
    /// Momentum state: bChangedContScr records that MouseMove already sampled a speed, speedContScr
    /// is pixels per frame (positive moves the list down), and ptContScr and tickContScr are the
    /// last sample point and time.
    /// </summary>
    private bool bChangedContScr = false;
    private double speedContScr = 0;
    private Point ptContScr = new Point(0, 0);
    private int tickContScr = Environment.TickCount;

    /// <summary>
    /// Keeps the list moving after a flick. Each frame it adds the decaying speed to MouseMoveTop
    /// and repaints, and it stops when the speed reaches zero or the list passes its limits; then
    /// it starts RestoreMovableThread to ease the list back into range.
    /// </summary>
    private void ContinueScrollingThread()
    {
      bThContinueScroll = true;

      if (RestoreMovable != null)
      {
        ThreadScroll = false;
        RestoreMovable.Abort();
        RestoreMovable = null;
      }

      // The step is fixed from the start speed and grows by 0.8% per frame: speed 20 gives dec
      // 1.0, so the frames run 19, about 17.99, about 16.98 and so on. A negative speed gives a
      // negative dec, which moves the speed up toward zero.
      double dec = 0.05d * speedContScr;
      ASubPage thisS = frmM.CurrentSubpage;

      while (speedContScr != 0)
      {
        int speedT = (int)speedContScr;

        // Give a little bounce
        if (thisS.GetTopMost() + speedT + AForm.MouseMoveTop > thisS.MovableRect.Top + thisS.MovableRect.Height / 3)
          break;

        // Stops when the list's bottom would rise above two thirds of the area, the same limit
        // MouseMove uses.
        if (thisS.GetNextMovableY(true) + speedT + AForm.MouseMoveTop < thisS.MovableRect.Top + (2 * thisS.MovableRect.Height) / 3)
          break;

        if (speedContScr > 0)
        {
          speedContScr = speedContScr - dec;
          if (speedContScr <= 0)
            speedContScr = 0;
        }
        else
        {
          speedContScr = speedContScr - dec;
          if (speedContScr >= 0)
            speedContScr = 0;
        }

        // The growing step makes the slowdown speed up, so the glide ends sooner than with a
        // linear decay.
        dec = dec + (0.008d * dec);

        AForm.MouseMoveTop += (int)speedContScr;

        try
        {
          // Invoke runs OnRefresh on the UI thread, which invalidates the list area; failures,
          // such as a form being torn down, are ignored.
          this.Invoke(OnRefresh);
        }
        catch { }

        Thread.Sleep(Variables.RefreshRate);
      }
      bThContinueScroll = false;

      // Started last so the spring-back begins from wherever the glide stopped.
      RestoreMovable = new Thread(new ThreadStart(RestoreMovableThread));
      RestoreMovable.Start();
    }

    /// <summary>
    /// RestoreMovable eases the list back into range after scrolling; ThreadScroll is true while it
    /// runs and is shared by every instance because it is static.
    /// </summary>
    private Thread RestoreMovable;
    private static bool ThreadScroll;

    /// <summary>
    /// Moves MouseMoveTop back into range in steps of 8 scaled pixels per frame. A list shorter
    /// than the area snaps to the top; a list pulled down past its start eases up to 0; a list
    /// whose end has risen inside the area eases down until the end meets the area's bottom.
    /// </summary>
    private void RestoreMovableThread()
    {
      ThreadScroll = true;

      APage thisP = (APage)frmM.Pages[frmM.CurPage];
      ASubPage thisS = (ASubPage)thisP.SubPages[thisP.CurSPage];

      // Content that fits within the area never scrolls, so the offset is reset.
      if ((thisS.GetNextMovableY()) < thisS.MovableRect.Top + thisS.MovableRect.Height)
      {
        AForm.MouseMoveTop = 0;

        try
        {
          this.Invoke(OnRefresh);
        }
        catch { }

        ThreadScroll = false;

        return;
      }

      if (thisS.Movable.Count < 1)
      {
        ThreadScroll = false;
        return;
      }

      if (AForm.MouseMoveTop == 0)
      {
        ThreadScroll = false;
        return;
      }

      // A positive offset means the first row sits below its resting place, so the offset steps
      // down to 0, e.g. 20 goes 12, 4, 0 with a step of 8.
      if (AForm.MouseMoveTop > 0)
      {
        bool Done = false;

        while (!Done)
        {
          int dTemp = AForm.MouseMoveTop - AScale.Scale(8);
          if (dTemp < 0)
            dTemp = 0;
          AForm.MouseMoveTop = dTemp;
          if (AForm.MouseMoveTop <= 0)
            Done = true;

          try
          {
            this.Invoke(OnRefresh);
          }
          catch { }

          Thread.Sleep(Variables.RefreshRate);
        }
      }
      else if (AForm.MouseMoveTop + thisS.GetNextMovableY() < thisS.MovableRect.Top + thisS.MovableRect.Height)
      {
        // Example: area top 40, height 240 (bottom 280), list end 500 and offset -260; the end
        // would sit at 240, so the offset rises by 8 per frame until it is clamped at 280 - 500 =
        // -220.
        bool Done = false;

        while (!Done)
        {
          int dTemp = AForm.MouseMoveTop + AScale.Scale(8);
          if (dTemp + thisS.GetNextMovableY() > thisS.MovableRect.Top + thisS.MovableRect.Height)
            dTemp = thisS.MovableRect.Top + thisS.MovableRect.Height - thisS.GetNextMovableY();
          AForm.MouseMoveTop = dTemp;

          if (AForm.MouseMoveTop >= thisS.MovableRect.Top + thisS.MovableRect.Height - thisS.GetNextMovableY())
            Done = true;

          try
          {
            this.Invoke(OnRefresh);
          }
          catch { }

          Thread.Sleep(Variables.RefreshRate);
        }
      }

      try
      {
        this.Invoke(OnRefresh);
      }
      catch { }

      ThreadScroll = false;
    }

    /// <summary>
    /// Starts a tap or a drag. A touch inside the list stops momentum and spring-back, presses the
    /// row under the finger, and arms dragging when the list is taller than the area. A touch
    /// elsewhere presses the first visible sticky control under it.
    /// </summary>
    private void frmOpen_MouseDown(object sender, MouseEventArgs e)
    {
      APage thisP = (APage)frmM.Pages[frmM.CurPage];
      ASubPage thisS = (ASubPage)thisP.SubPages[thisP.CurSPage];

      foreach (AControl cc in thisS.Movable)
      {
        if (cc is ATxtBox)
        {
          if (((ATxtBox)cc).Focused)
            ((ATxtBox)cc).Focused = false;
        }
        else if (cc is ANumeric)
        {
          if (((ANumeric)cc).Focused)
            ((ANumeric)cc).Focused = false;
        }
      }

      // The hit box is 12 scaled pixels square, starting 3 pixels above and left of the touch, to
      // make small targets easier to hit.
      Rectangle myRect = new Rectangle(e.X - AScale.Scale(3), e.Y - AScale.Scale(3), AScale.Scale(12), AScale.Scale(12));

      if (thisS.Movable.Count > 0 && myRect.IntersectsWith(thisS.MovableRect))
      {
        ptContScr = new Point(e.X, e.Y);
        tickContScr = Environment.TickCount;
        bChangedContScr = false;

        // A new touch cancels any running glide or spring-back, so the list stops under the
        // finger.
        if (ThContinueScroll != null)
        {
          bThContinueScroll = false;
          ThContinueScroll.Abort();
          ThContinueScroll = null;
        }

        IsMoving = false;
        if (RestoreMovable != null)
        {
          RestoreMovable.Abort();
          RestoreMovable = null;
          ThreadScroll = false;
        }

        int LastY = thisS.GetNextMovableY(true);

        foreach (AControl c in thisS.Movable)
        {
          if (c.Visible && myRect.IntersectsWith(new Rectangle(c.Left, c.Top + AForm.MouseMoveTop, c.Width, c.Height)))
          {
            // Make the absolute and relative positions available
            MouseEventArgs ee = new MouseEventArgs(e.Button, 1, e.X, e.Y - AForm.MouseMoveTop, 0);
            // The row receives Y in list coordinates, i.e. the touch Y minus the scroll offset.
            c.OnMouseDown(ee, true);

            Rectangle InvRect = new Rectangle(c.Left, c.Top + AForm.MouseMoveTop, c.Width, c.Height);
            InvRect.Intersect(thisS.MovableRect);

            if (InvRect.Width > 0 && InvRect.Height > 0)
              this.Invalidate(InvRect);

            // Remembered so MouseUp only delivers a tap to the control that was pressed, and
            // MouseMove can cancel the press once a drag begins.
            MouseDownCtrl = c;
            break;
          }
        }

        // Dragging is armed only when the list ends below the area; the start point is stored in
        // list coordinates for MouseMove.
        if (LastY > thisS.MovableRect.Height + thisS.MovableRect.Top)
        {
          IsInMovablePoint = new Point(e.X, e.Y - AForm.MouseMoveTop);
          IsInMovable = true;
        }
      }
      else
      {
        // Sticky controls do not scroll, so they are hit-tested against their own rectangles
        // without the offset.
        IsInMovable = false;

        foreach (AControl c in thisS.Sticky)
        {
          if (c.Visible && myRect.IntersectsWith(c.Rectangle))
          {
            c.OnMouseDown(e, false);
            this.Invalidate(c.Rectangle);
            MouseDownCtrl = c;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Ends a drag by starting the momentum thread, or completes a tap by sending OnMouseUp to the
    /// pressed control under the finger. Every other control is released and repainted.
    /// </summary>
    private void frmOpen_MouseUp(object sender, MouseEventArgs e)
    {
      if (this.IsClosing)
        return;

      APage thisP = (APage)frmM.Pages[frmM.CurPage];
      ASubPage thisS = (ASubPage)thisP.SubPages[thisP.CurSPage];

      Rectangle myRect = new Rectangle(e.X - AScale.Scale(3), e.Y - AScale.Scale(3), AScale.Scale(12), AScale.Scale(12));

      if (IsInMovable && IsMoving)
      {
        IsInMovable = false;
        IsMoving = false;

        foreach (AControl c in thisS.Movable)
        {
          c.Top = c.Top / AScale.Ratio;
        }

        // When MouseMove has not sampled a speed, it is taken from the whole gesture; see the
        // formula in frmOpen_MouseMove. A (0,0) sample point means no press was recorded.
        if (!bChangedContScr && ptContScr.X != 0 && ptContScr.Y != 0)
        {
          speedContScr = ((e.Y - ptContScr.Y) / 10d) * 200d / (Environment.TickCount - tickContScr);
          speedContScr *= 1.3;
          tickContScr = Environment.TickCount;
        }

        if (ThContinueScroll != null)
        {
          bThContinueScroll = false;
          ThContinueScroll.Abort();
          ThContinueScroll = null;
        }

        // Any older momentum thread is stopped first so only one thread writes MouseMoveTop.
        ThContinueScroll = new Thread(new ThreadStart(ContinueScrollingThread));
        ThContinueScroll.Start();
      }
      else
      {
        IsInMovable = false;
        IsMoving = false;

        foreach (AControl c in thisS.Movable)
        {
          if (c.Visible && myRect.IntersectsWith(new Rectangle(c.Left, c.Top + AForm.MouseMoveTop, c.Width, c.Height)) && (MouseDownCtrl == c))
          {
            MouseEventArgs ee = new MouseEventArgs(e.Button, 1, e.X, e.Y - AForm.MouseMoveTop, 0);
            c.OnMouseUp(ee, true);

            // Returning also matters because a row's handler can call ScanDir, which clears
            // Movable while this loop enumerates it.
            if (c is AOpenItem)
              return; // We don't want to process other items or controls
          }
          else if (MouseDownCtrl == c)
          {
            // ANumeric and ACmbBox are cast before setting Pressed, so their own Pressed member is
            // the one reset.
            if (c is ANumeric)
              ((ANumeric)c).Pressed = false;
            else if (c is ACmbBox)
              ((ACmbBox)c).Pressed = false;
            else
              c.Pressed = false;

            Rectangle InvRect = new Rectangle(c.Left, c.Top + AForm.MouseMoveTop, c.Width, c.Height);
            InvRect.Intersect(thisS.MovableRect);

            if (InvRect.Width > 0 && InvRect.Height > 0)
              this.Invalidate(InvRect);
          }
          else
          {
            if (c is ANumeric)
              ((ANumeric)c).Pressed = false;
            else if (c is ACmbBox)
              ((ACmbBox)c).Pressed = false;
            else
              c.Pressed = false;
          }
        }

        // Sticky controls get the untranslated event, because they are laid out in screen
        // coordinates.
        foreach (AControl c in thisS.Sticky)
        {
          if (c.Visible && myRect.IntersectsWith(c.Rectangle) && (MouseDownCtrl == c))
          {
            c.OnMouseUp(e, false);
          }
          else if (MouseDownCtrl == c)
          {
            if (c is ANumeric)
              ((ANumeric)c).Pressed = false;
            else if (c is ACmbBox)
              ((ACmbBox)c).Pressed = false;
            else
              c.Pressed = false;

            if (c.Owner != null)
              c.Owner.Invalidate(c.Rectangle);
          }
          else
          {
            if (c is ANumeric)
              ((ANumeric)c).Pressed = false;
            else if (c is ACmbBox)
              ((ACmbBox)c).Pressed = false;
            else
              c.Pressed = false;
          }
        }
      }
    }

    private ALabel lblSelected;
    private ALabel lblDefault;
    private ALabel lblCurrent;
    private AButton btnSelectAll;
    private AButton btnSelectNone;
    private AButton btnDefault;

    /// <summary>
    /// Drag state: IsInMovablePoint is the touch point in list coordinates, IsInMovable means a
    /// drag is armed, IsMoving means it has passed the start threshold, and MouseDownCtrl is the
    /// pressed control.
    /// </summary>
    private System.Drawing.Point IsInMovablePoint = new Point(0, 0);
    private bool IsInMovable = false;
    private bool IsMoving = false;
    private AControl MouseDownCtrl = null;

    /// <summary>
    /// Runs every 20 ms while the form is in the foreground and slows to once a second otherwise.
    /// It repaints the list while thumbnails arrive and keeps the selection count label current.
    /// </summary>
    private void tmrInvalidate_Tick(object sender, System.EventArgs e)
    {
      if (!Functions.IsForeground(this.Handle))
      {
        tmrInvalidate.Interval = 1000;
        return;
      }
      tmrInvalidate.Interval = 20;

      // Repaints only while thumbnails load and no scroll thread is repainting already.
      if (!bThContinueScroll && !ThreadScroll && ThumbsReceiving)
        this.Invalidate(this.sPage.MovableRect);

      // The text is compared first so the label is invalidated only when the count changes.
      if (this.lblSelected.Text != "File(s) selected: " + this.Checked.Count)
      {
        this.lblSelected.Text = "File(s) selected: " + this.Checked.Count;
        this.Invalidate(this.lblSelected.Rectangle);
      }
    }

    /// <summary>
    /// Left empty so the window is not erased before OnPaint, which covers the area with wallpaper
    /// or black in the back buffer.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs paintg)
    {
    }

    private Bitmap myBackBuffer;
    private Graphics myBackBufferGraphics;

    private void PrepareBackBuffer()
    {
      myBackBuffer = ABmp.ABitmap.Bmp(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height, PixelFormat.Format16bppRgb565);
      myBackBufferGraphics = Graphics.FromImage(myBackBuffer);
    }

    private void DisposeBackBuffer()
    {
      if (myBackBuffer != null)
      {
        myBackBuffer.Dispose();
        myBackBuffer = null;
      }

      if (myBackBufferGraphics != null)
      {
        myBackBufferGraphics.Dispose();
        myBackBufferGraphics = null;
      }
    }

    System.Windows.Forms.Timer tmrInvalidate;
    /// <summary>
    /// Display is the off-screen GAPI display that every paint composes into; Wallpaper is this
    /// form's copy of the background surface.
    /// </summary>
    private GapiDrawNet.GapiDisplay Display;
    private GapiDrawNet.GapiSurface Wallpaper;
    private Bitmap iWallpaper = null;

    /// <summary>
    /// Paints the clip area off-screen in this order: wallpaper or black, row images and sticky
    /// buttons through GAPI, then all text through GDI on the back buffer's device context. The
    /// whole back buffer is then copied to the window.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      if (e.ClipRectangle.Width == 0 || e.ClipRectangle.Height == 0 || IsClosing)
        return;

      // A change in working-area width means the off-screen display no longer matches, so it is
      // recreated at the form's size.
      if (Screen.PrimaryScreen.WorkingArea.Width != Display.Width)
      {
        Display.CloseDisplay();
        Display.CreateOffscreenDisplay(this.Width, this.Height);
      }

      // A wallpaper of the wrong width is reloaded at the current display size.
      if (Wallpaper != null && Wallpaper.Width != Display.Width)
      {
        // Update wallpaper!
        Wallpaper.Dispose();
        Wallpaper = ASkin.InitWallpaper(Variables.Wallpaper, false);
      }

      // Only the clip area of the wallpaper is copied, so partial repaints stay cheap.
      if (Wallpaper != null)
        Display.BackBuffer.BltFast(e.ClipRectangle.Left, e.ClipRectangle.Top, Wallpaper, new GapiDrawNet.GDRect(e.ClipRectangle.Left, e.ClipRectangle.Top, e.ClipRectangle.Right, e.ClipRectangle.Bottom));
      else
        Display.BackBuffer.FillRect(Color.Black);

      DoOnPaint(e.ClipRectangle, frmM.CurrentSubpage);

      // The back buffer's device context is released only after the final copy below, which also
      // reads from it.
      IntPtr bbhdc = Display.BackBuffer.GetDC();
      Graphics gfxb = Graphics.FromHdc(bbhdc);
      try
      {
        DoGraphicsOnPaint(gfxb, frmM.CurrentSubpage, e.ClipRectangle);
      }
      finally
      {
        if (gfxb != null)
          gfxb.Dispose();
      }

      // The copy covers the whole form, not only the clip rectangle.
      IntPtr hdc = e.Graphics.GetHdc();
      BitBlt(hdc, 0, 0, this.Width, this.Height, bbhdc, 0, 0, 0x00CC0020);
      Display.BackBuffer.ReleaseDC(bbhdc);
      e.Graphics.ReleaseHdc(hdc);
    }

    [DllImport("coredll.dll")]
    private static extern bool BitBlt(System.IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight, System.IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);

    /// <summary>
    /// Draws all text over the back buffer. Row names can spill above or below the list area when
    /// scrolled, so the bands above and below the list are first saved as bitmaps and redrawn after
    /// the row text, covering any spill. The sticky controls' text is drawn last.
    /// </summary>
    private void DoGraphicsOnPaint(Graphics bGraphics, ASubPage thisS, Rectangle DrawRect)
    {
      Rectangle MovableRect = DrawRect;
      MovableRect.Intersect(thisS.MovableRect);

      Bitmap bmpUpper = null;
      Bitmap bmpLower = null;

      Rectangle upperRect = new Rectangle();
      Rectangle lowerRect = new Rectangle();

      // The upper band (header and labels) is saved only when the repaint touches it.
      if (thisS.MovableRect.Top > 0)
      {
        upperRect = new Rectangle(0, 0, Screen.PrimaryScreen.WorkingArea.Width, thisS.MovableRect.Top);
        if (DrawRect.IntersectsWith(upperRect))
        {
          // Create buffer
          bmpUpper = ABmp.ABitmap.Bmp(upperRect.Width, upperRect.Height);

          using (Graphics gfxUpper = Graphics.FromImage(bmpUpper))
          {
			IntPtr hdc1 = bGraphics.GetHdc();
			IntPtr hdc2 = gfxUpper.GetHdc();
			BitBlt(hdc2, 0, 0, bmpUpper.Width, bmpUpper.Height, hdc1, upperRect.Left, upperRect.Top, 0x00CC0020);
			gfxUpper.ReleaseHdc(hdc2);
			bGraphics.ReleaseHdc(hdc1);
          }
        }
      }

      if (thisS.MovableRect.Height > 0)
      {
        if (thisS.MovableRect.Top + thisS.MovableRect.Height < Screen.PrimaryScreen.WorkingArea.Height)
        {
          lowerRect = new Rectangle(0, thisS.MovableRect.Top + thisS.MovableRect.Height, Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height - (thisS.MovableRect.Top + thisS.MovableRect.Height));
          if (DrawRect.IntersectsWith(lowerRect))
          {
            // Create buffer
            bmpLower = ABmp.ABitmap.Bmp(lowerRect.Width, lowerRect.Height);

            using (Graphics gfxLower = Graphics.FromImage(bmpLower))
            {
				IntPtr hdc1 = bGraphics.GetHdc();
				IntPtr hdc2 = gfxLower.GetHdc();
				BitBlt(hdc2, 0, 0, bmpLower.Width, bmpLower.Height, hdc1, lowerRect.Left, lowerRect.Top, 0x00CC0020);
				gfxLower.ReleaseHdc(hdc2);
				bGraphics.ReleaseHdc(hdc1);
            }
          }
        }
      }

      // Row text is drawn only when the repaint touches the list area.
      if (MovableRect.Width > 0 && MovableRect.Height > 0)
      {
        foreach (AControl c in thisS.Movable)
        {
          if (c.Visible)
            c.DrawText(bGraphics, AForm.MouseMoveTop);
        }
      }

      // Shows a 4-pixel scroll bar when the content is taller than the area. Example: area top 40,
      // height 200, content end 840 gives listH 800, a thumb 200/800 * 200 = 50 high, and with
      // offset -400 the thumb top at 400/800 * 200 + 40 = 140.
      if (thisS.GetNextMovableY(true) - thisS.MovableRect.Top > thisS.MovableRect.Height)
      {
        Rectangle rScr = new Rectangle(thisS.MovableRect.Width + thisS.MovableRect.Left - AScale.Scale(4), thisS.MovableRect.Top, AScale.Scale(4), thisS.MovableRect.Height);
        Rectangle runScr = rScr;

        int listH = thisS.GetNextMovableY(true) - thisS.MovableRect.Top;
        runScr.Height = (int)(((double)thisS.MovableRect.Height / listH) * rScr.Height + 0.5);
        runScr.Y = (int)(((double)(-AForm.MouseMoveTop) / listH) * rScr.Height + 0.5) + rScr.Top;

        bGraphics.FillRectangle(new SolidBrush(Color.LightGray), rScr);
        bGraphics.FillRectangle(new SolidBrush(Color.Gray), runScr);
      }

      // Draw all the buffers
      if (bmpUpper != null)
      {
        // Restoring the saved bands here hides row text that spilled outside the list area.
        bGraphics.DrawImage(bmpUpper, upperRect.Left, upperRect.Top);
        bmpUpper.Dispose();
        bmpUpper = null;
      }
      if (bmpLower != null)
      {
        bGraphics.DrawImage(bmpLower, lowerRect.Left, lowerRect.Top);
        bmpLower.Dispose();
        bmpLower = null;
      }

      // Sticky text comes last, so it is never covered.
      foreach (AControl c in thisS.Sticky)
      {
        if (c.Visible)
          c.DrawText(bGraphics, AForm.MouseMoveTop);
      }
    }

    private void DoOnPaint(Graphics myGfx, Rectangle DrawRect, ASubPage thisS)
    {
      IntPtr hdc = myGfx.GetHdc();

      Rectangle MovableRect = DrawRect;
      MovableRect.Intersect(thisS.MovableRect);

      if (MovableRect.Width > 0 && MovableRect.Height > 0)
      {
        foreach (AControl c in thisS.Movable)
        {
          if (c.Visible)
            c.Draw(myGfx, hdc, AForm.MouseMoveTop);
        }
      }

      if (thisS.GetNextMovableY(true) - thisS.MovableRect.Top > thisS.MovableRect.Height)
      {
        Rectangle rScr = new Rectangle(thisS.MovableRect.Width + thisS.MovableRect.Left - AScale.Scale(4), thisS.MovableRect.Top, AScale.Scale(4), thisS.MovableRect.Height);
        Rectangle runScr = rScr;

        int listH = thisS.GetNextMovableY(true) - thisS.MovableRect.Top;
        runScr.Height = (int)(((double)thisS.MovableRect.Height / listH) * rScr.Height + 0.5);
        runScr.Y = (int)(((double)(-AForm.MouseMoveTop) / listH) * rScr.Height + 0.5) + rScr.Top;

        myGfx.FillRectangle(new SolidBrush(Color.LightGray), rScr);
        myGfx.FillRectangle(new SolidBrush(Color.Gray), runScr);
      }

      if (thisS.MovableRect.Top > 0)
      {
        Rectangle rwp = new Rectangle(0, 0, Screen.PrimaryScreen.WorkingArea.Width, thisS.MovableRect.Top);
        rwp.Intersect(DrawRect);
        if (rwp.Height > 0 && rwp.Width > 0 && this.iWallpaper != null)
          myGfx.DrawImage(this.iWallpaper, rwp, rwp, GraphicsUnit.Pixel);
      }

      if (thisS.MovableRect.Height > 0)
      {
        if (thisS.MovableRect.Top + thisS.MovableRect.Height < Screen.PrimaryScreen.WorkingArea.Height)
        {
          Rectangle rwp = new Rectangle(0, thisS.MovableRect.Top + thisS.MovableRect.Height, Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height - (thisS.MovableRect.Top + thisS.MovableRect.Height));
          rwp.Intersect(DrawRect);
          if (rwp.Height > 0 && rwp.Width > 0 && this.iWallpaper != null)
            myGfx.DrawImage(this.iWallpaper, rwp, rwp, GraphicsUnit.Pixel);
        }
      }

      foreach (AControl c in thisS.Sticky)
      {
        if (c.Visible)
          c.Draw(myGfx, hdc, AForm.MouseMoveTop);
      }

      myGfx.ReleaseHdc(hdc);
    }

    /// <summary>
    /// GAPI image pass: visible rows are drawn first, then the wallpaper is copied back over the
    /// bands above and below the list to hide rows scrolled outside it. Visible sticky buttons are
    /// drawn last with no scroll offset.
    /// </summary>
    private void DoOnPaint(System.Drawing.Rectangle DrawRect, ASubPage thisS)
    {
      foreach (AControl c in thisS.Movable)
      {
        // Rows outside the repaint rectangle, using their scrolled screen position, are skipped.
        if (c is AOpenItem)
          if (DrawRect.IntersectsWith(new Rectangle(c.Left, c.Top + AForm.MouseMoveTop, c.Width, c.Height)))
            ((AOpenItem)c).Draw(Display.BackBuffer, AForm.MouseMoveTop);
      }

      if (thisS.MovableRect.Top > 0)
      {
        Rectangle rwp = new Rectangle(0, 0, Screen.PrimaryScreen.WorkingArea.Width, thisS.MovableRect.Top);
        rwp.Intersect(DrawRect);
        if (rwp.Height > 0 && rwp.Width > 0 && this.Wallpaper != null)
          Display.BackBuffer.BltFast(rwp.Left, rwp.Top, this.Wallpaper, new GapiDrawNet.GDRect(rwp.Left, rwp.Top, rwp.Right, rwp.Bottom));
      }

      if (thisS.MovableRect.Height > 0)
      {
        if (thisS.MovableRect.Top + thisS.MovableRect.Height < Screen.PrimaryScreen.WorkingArea.Height)
        {
          Rectangle rwp = new Rectangle(0, thisS.MovableRect.Top + thisS.MovableRect.Height, Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height - (thisS.MovableRect.Top + thisS.MovableRect.Height));
          rwp.Intersect(DrawRect);
          if (rwp.Height > 0 && rwp.Width > 0 && this.Wallpaper != null)
            Display.BackBuffer.BltFast(rwp.Left, rwp.Top, this.Wallpaper, new GapiDrawNet.GDRect(rwp.Left, rwp.Top, rwp.Right, rwp.Bottom));
        }
      }

      foreach (AControl c in thisS.Sticky)
      {
        if (c is AButton && c.Visible)
          if (c.Rectangle.IntersectsWith(DrawRect) && ((AButton)c).Image != null)
            ((AButton)c).Draw(Display.BackBuffer, 0);
      }
    }

    /// <summary>
    /// Drags the list. Once the finger has moved more than 5% of the screen height from the press
    /// point, the offset becomes the press-time offset plus the total finger travel, limited so the
    /// list cannot pull too far past either end. It also samples a flick speed about every 200 ms.
    /// </summary>
    private void frmOpen_MouseMove(object sender, MouseEventArgs e)
    {
      if (!IsInMovable)
        return;

      APage thisP = (APage)frmM.Pages[frmM.CurPage];
      ASubPage thisS = (ASubPage)thisP.SubPages[thisP.CurSPage];

      if (thisS.Movable.Count < 1)
        return;

      // The press point is stored as e0.Y - M0, so this equals the finger travel (e.Y - e0.Y) plus
      // M0 minus the current offset, i.e. the change to apply.
      int yMouse = e.Y - IsInMovablePoint.Y - AForm.MouseMoveTop;

      if (!IsMoving) // Check if moving is about to start
      {
        // The threshold is 5% of the working-area height rounded, e.g. 320 pixels gives 16, so the
        // finger must move more than 16 pixels before the list moves.
        if (yMouse >= 0 && yMouse > (int)(0.05 * Screen.PrimaryScreen.WorkingArea.Height + 0.5) || yMouse < 0 && -yMouse > (int)(0.05 * Screen.PrimaryScreen.WorkingArea.Height + 0.5))
          IsMoving = true;
      }

      if (!IsMoving)
        return;

      // A drag cancels the pending tap: presses are cleared and MouseUp will find no pressed
      // control.
      if (MouseDownCtrl != null)
      {
        foreach (AControl c in thisS.Movable)
          c.Pressed = false;
        MouseDownCtrl = null;
      }

      // The first row may come down at most to a third of the area's height, and the last row may
      // rise at most to two thirds; a move past either limit is ignored.
      if (((AControl)thisS.Movable[0]).Top + yMouse + AForm.MouseMoveTop > thisS.MovableRect.Top + thisS.MovableRect.Height / 3)
        return; // Limit upper scroll

      if (((AControl)thisS.Movable[thisS.Movable.Count - 1]).Top + ((AControl)thisS.Movable[thisS.Movable.Count - 1]).Height + yMouse + AForm.MouseMoveTop < thisS.MovableRect.Top + (2 * thisS.MovableRect.Height) / 3)
        return; // Limit lower scroll

      // Speed is (move / 10) * 200 / elapsed ms, scaled by 1.3: 100 pixels in 200 ms gives 10 *
      // 1.3 = 13 pixels per frame for ContinueScrollingThread.
      if (Environment.TickCount - tickContScr > 200 && ptContScr.X != 0 && ptContScr.Y != 0)
      {
        bChangedContScr = true;
        speedContScr = ((e.Y - ptContScr.Y) / 10d) * 200d / (Environment.TickCount - tickContScr);
        speedContScr *= 1.3;
        ptContScr = new Point(e.X, e.Y);
        tickContScr = Environment.TickCount;
      }

      // Example: offset -100 at a press at Y 150; moving to Y 130 sets the offset to -120.
      yMouse += AForm.MouseMoveTop;

      {
        AForm.MouseMoveTop = yMouse;
        this.Invalidate(this.sPage.MovableRect);
      }
    }

    /// <summary>
    /// Re-lays out the controls, then, once the constructor has built them, rebuilds the list at
    /// the new size.
    /// </summary>
    private void frmOpen_Resize(object sender, System.EventArgs e)
    {
      if (!IsClosing)
      {
        PosStuff();

        if (lblCurrent != null)
        {
          // A resize clears the list and rescans, so rows are rebuilt at the new width. The
          // thumbnail thread walks the list, so it is stopped first; the label may hold a
          // shortened path, so the folder comes from CurrentDir.
          if (thr != null) thr.Abort();
          this.sPage.Movable.Clear();
          ScanDir(CurrentDir);
        }
      }
    }

    /// <summary>
    /// Clears and rebuilds the sticky controls for the current size. The list area starts below the
    /// header (40 pixels in multi mode, 60 with a default file, 20 otherwise) and stops 40 pixels
    /// above the bottom, leaving room for OK and Cancel. Returns early for a resize that arrives
    /// before the constructor has created lblCurrent.
    /// </summary>
    private void PosStuff()
    {
      // fix position
      if (lblCurrent == null)
        return;

      // Sticky is rebuilt from scratch on every call, so repeated resizes never add duplicates.
      this.sPage.Sticky.Clear();

      // Multi mode needs two label lines and the select button in the header; with a default file
      // the path label moves below the default button row.
      if (Multi)
        sPage.MovableRect = new Rectangle(0, 40, AScale.FullWidth(), AScale.FullHeight() - 80);
      else
      {
        if (Default.Length > 0)
          sPage.MovableRect = new Rectangle(0, 60, AScale.FullWidth(), AScale.FullHeight() - 100);
        else
          sPage.MovableRect = new Rectangle(0, 20, AScale.FullWidth(), AScale.FullHeight() - 60);
      }

      if (Multi)
        lblCurrent.Rectangle = new Rectangle(0, 0, AScale.FullWidth() - 40, 15);
      else
      {
        if (Default.Length > 0)
          lblCurrent.Rectangle = new Rectangle(0, 40, AScale.FullWidth(), 15);
        else
          lblCurrent.Rectangle = new Rectangle(0, 0, AScale.FullWidth(), 15);
      }
      sPage.Sticky.Add(lblCurrent);

      if (Multi)
      {
        lblSelected.Rectangle = new Rectangle(0, 20, AScale.FullWidth() - 40, 15);
        sPage.Sticky.Add(lblSelected);

        btnSelectAll.Rectangle = new Rectangle(AScale.FullWidth() - 36, 4, 32, 32);
        sPage.Sticky.Add(btnSelectAll);

        btnSelectNone.Rectangle = new Rectangle(AScale.FullWidth() - 36, 4, 32, 32);
        sPage.Sticky.Add(btnSelectNone);
      }
      
      if (Default.Length > 0)
      {
        btnDefault.Rectangle = new Rectangle(4, 4, 32, 32);
        sPage.Sticky.Add(btnDefault);

        lblDefault.Rectangle = new Rectangle(40, 4, AScale.FullWidth() - 44, 32);
        sPage.Sticky.Add(lblDefault);
      }

      // Cancel sits bottom-left and OK bottom-right, each 120 pixels wide and 40 high.
      btnCancel.Rectangle = new Rectangle(0, AScale.FullHeight() - 40, 120, 40);
      sPage.Sticky.Add(btnCancel);

      btnOK.Rectangle = new Rectangle(AScale.FullWidth() - 120, AScale.FullHeight() - 40, 120, 40);
      sPage.Sticky.Add(btnOK);
      
      // The spacer fills the gap between the two buttons and is added only when there is a gap,
      // e.g. on a screen wider than 240 pixels.
      btnCommonSpacer.Rectangle = new Rectangle((btnCancel.Left + btnCancel.Width) / AScale.Ratio, AScale.FullHeight() - 40, AScale.FullWidth() - 240, 40);
      if (btnCancel.Left + btnCancel.Width < btnOK.Left)
        sPage.Sticky.Add(btnCommonSpacer);
    }
  }
}

/*
 * Models a paged touch UI: an AForm holds APage objects, each APage holds ASubPage objects, and
 * each subpage keeps its controls in Movable and Sticky lists. CurPage and the page's CurSPage
 * together select the live subpage. Positions and sizes are written in logical units and stored
 * multiplied by AScale.Ratio. Controls take input through OnMouseDown and OnMouseUp and paint
 * through the virtual Draw overloads, which take a vertical scroll offset.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GapiDrawNet;
using System.Collections;

namespace ACtrls
{	
	public class AForm
	{
		public static int MouseMoveTop;
		public int CurPage = 0;
		/// <summary>
		/// Indexes Pages by CurPage, then that page's SubPages by its CurSPage. An index outside
		/// either list makes ArrayList throw, and an entry of another type fails the cast.
		/// </summary>
		public ASubPage CurrentSubpage
		{
			get
			{
				APage ApPage = (APage)Pages[CurPage];
				return (ASubPage)ApPage.SubPages[ApPage.CurSPage];
			}
			set
			{
				APage ApPage = (APage)Pages[CurPage];
				ApPage.SubPages[ApPage.CurSPage] = value;

			}
		}
		public APage CurrentPage
		{
			get
			{
				return (APage)Pages[CurPage];

			}
		}
		/// <summary>
		/// Returns the zero-based position of the first page with this name. With no match it
		/// returns Pages.Count rather than -1 as SubpageID does, so callers must compare the result
		/// against the count.
		/// </summary>
		public int PageID(string Name)
		{
			int i = 0;
			foreach(APage Ps in Pages)
			{
				if(Ps.Name == Name)
					return i;
				else
					i++;
			}
			return i;
		}
		public ArrayList Pages = new ArrayList();
		public bool Contains(string nm)
		{
			foreach(APage sp in Pages)
			{
				if(sp.Name == nm)
					return true;
			}
			return false;
		}
	}
	public class APage
	{
		public string Name = "";
		public int CurSPage=0;
		public ArrayList SubPages = new ArrayList();
		public bool AllowSlide = true;

		public bool Contains(string nm)
		{
			foreach(ASubPage sp in SubPages)
			{
				if(sp.Name == nm)
					return true;
			}
			return false;
		}
		public int SubpageID(string Name)
		{
			int i=0;
			foreach(ASubPage Ps in SubPages)
			{
				if(Ps.Name == Name)
					return i;
				else
					i++;
			}
			return -1;
		}

	}
	public class ASubPage
	{
		public string Name="";
		public int RefreshRate=20;
		public ArrayList Movable = new ArrayList();
		public ArrayList Sticky = new ArrayList();
		public bool Loaded;
		public bool Positioned;
		public int Left=0;
		public Bitmap CachedBmp;

		private Rectangle movablerect = new Rectangle(0,0,0,0);
		public Rectangle MovableRect
		{
			get
			{
				return movablerect;
			}
			// Each coordinate is scaled on write, so assigning (0, 40, 240, 200) with Ratio 2
			// stores (0, 80, 480, 400). Reading the value back and assigning it again doubles it
			// once more.
			set
			{	
				movablerect = new Rectangle(AScale.Scale(value.X),
					AScale.Scale(value.Y),
					AScale.Scale(value.Width),
					AScale.Scale(value.Height));
			}
		}
		
		/// <summary>
		/// Finds the lowest bottom edge among the Movable controls, never above MovableRect.Top.
		/// With Visible true, hidden controls are skipped. For Top 40, controls at Top 40 Height 30
		/// and Top 70 Height 20 give 90.
		/// </summary>
		public int GetNextMovableY(bool Visible)
		{
			int y = MovableRect.Top;
			foreach(AControl item in Movable)
			{
				if(item.Top+item.Height > y)
				{
					if(!Visible || item.Visible)
					{
						y = item.Top + item.Height;
					}
				}
			}
			return y;
		}
		public int GetNextMovableY()
		{
			return GetNextMovableY(false);
		}
		/// <summary>
		/// Finds the smallest Top of any visible movable control, starting from MovableRect.Bottom.
		/// When no control is visible, the bottom edge itself is returned.
		/// </summary>
		public int GetTopMost()
		{
			int y = MovableRect.Bottom;
			foreach(AControl item in Movable)
			{
				if(item.Top < y && item.Visible)
				{
					y = item.Top;
				}
			}
			return y;
		}
	}

	public class AControl : IDisposable
	{
		public delegate void MouseDownHandler(object sender, MouseEventArgs e, bool Movable);
		public delegate void MouseUpHandler(object sender, MouseEventArgs e, bool Movable);
		public delegate void SizeChangedHandler(object sender);

		public int ID = -1;
		public int RefreshRate=20;
		public string Name = "";
		public bool Pressed;
		public Form Owner;
		private int left;
		private int top;
		private int width;
		private int height;

		public void Dispose()
		{
			DoDispose(true);
		}
		private void DoDispose(bool disposing)
		{
			Dispose(disposing);
		}
		protected virtual void Dispose(bool disposing)
		{ 
		}
		~AControl()
		{
			DoDispose(false);
		}
		
		private bool visible = true;
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				if(visible != value)
				{
					visible = value;
				}
			}
		}
		
		public bool Disabled;
		public int[] LangIDs;
		public int LangID = -1;

		public event SizeChangedHandler SizeChanged;

		/// <summary>
		/// The setters of Left, Top, Width and Height take logical units and store them scaled by
		/// AScale.Scale, while the getters return the stored device value. Copying one control's
		/// Left into another's therefore scales it twice.
		/// </summary>
		public int Left
		{
			get
			{
				return left;
			}
			set
			{
				left = AScale.Scale(value);
			}
		}
		
		public int Bottom
		{
			get
			{
				return Top + Height;
			}
		}
		public int Top
		{
			get
			{
				return top;
			}
			set
			{
				top = AScale.Scale(value);
			}
		}

		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				if(width != AScale.Scale(value))
				{
					width = AScale.Scale(value);
					if(SizeChanged != null)
					{
						SizeChanged(this);
					}
				}
			}
		}
		public int Height
		{
			get
			{
				return height;
			}
			set
			{
				if(height != AScale.Scale(value))
				{
					height = AScale.Scale(value);
					if(SizeChanged != null)
					{
						SizeChanged(this);
					}
				}
			}
		}

		public Rectangle Rectangle
		{
			set
			{
				// All four values are replaced together, and SizeChanged fires on any difference,
				// including a pure move with the size unchanged.
				if( left != AScale.Scale(value.X) ||
					top != AScale.Scale(value.Y) ||
					width != AScale.Scale(value.Width) ||
					height != AScale.Scale(value.Height))
				{
					left = AScale.Scale(value.X);
					top = AScale.Scale(value.Y);
					width = AScale.Scale(value.Width);
					height = AScale.Scale(value.Height);
					if(SizeChanged != null)
					{
						SizeChanged(this);
					}
				}
			}
			get
			{
				return new Rectangle(Left,Top,Width,Height);
			}
		}

		public event MouseDownHandler MouseDown;
		public event MouseUpHandler MouseUp;
		public virtual void OnMouseDown(MouseEventArgs e, bool Movable)
		{
			MouseEventArgs me;
			// Rebases the event onto the control: a tap at X 25 on a control whose Left is 20
			// reaches the handlers as X 5. The click count is fixed at 1 and the wheel delta at 0.
			me = new MouseEventArgs(e.Button, 1,  e.X-this.Rectangle.Left, e.Y-this.Rectangle.Top, 0);

			Pressed = true;
			if(MouseDown != null)
			{
				MouseDown(this, me, Movable);
			}
			Rectangle rcOwner;
			if(Owner != null)
			{
				rcOwner = this.Rectangle;

				if(Movable)
				{
					rcOwner.Y+= ACtrls.AForm.MouseMoveTop;
				}
			}
		}
		public virtual void OnMouseUp(MouseEventArgs e, bool Movable)
		{
			MouseEventArgs me;
			me = new MouseEventArgs(e.Button, 1,  e.X-this.Rectangle.Left, e.Y-this.Rectangle.Top, 0);

			Pressed = false;
			if(MouseUp != null)
			{
				MouseUp(this, me, Movable);
			}

			// The haptic pulse fires only when haptics are enabled and the control has a MouseUp
			// or MouseDown handler, so controls without handlers stay silent.
			if(ACtrls.AHaptic.Enabled)
			{
                if ((MouseUp != null) || (MouseDown != null))
                    ACtrls.AHaptic.ClickVibrate();
			}

			Rectangle rcOwner;
			if(Owner != null)
			{
				rcOwner = this.Rectangle;

				if(Movable)
				{
					rcOwner.Y+= ACtrls.AForm.MouseMoveTop;
				}
			}

		}
		
		public virtual void Draw(GapiSurface Surface, int MouseMoveTop)
		{
		}
		public virtual void DrawText(Graphics bGraphics, int MouseMoveTop)
		{
		}
		public virtual void Draw(Graphics bGraphics, IntPtr hdc, int MouseMoveTop)
		{
		}
	}

	public class AButton : AControl
	{
		public object Image;
		public object Image_p; 
		public object Image_d;
		
		public IImage iImage;
		public IImage iImage_p;
		public IImage iImage_d;

		/// <summary>
		/// Uses the disabled image when Disabled is set and Image_d exists, otherwise the pressed
		/// image when Pressed is set and Image_p exists, otherwise Image. The chosen object must be
		/// a GapiRgbaSurface for this overload, and MouseMoveTop shifts it vertically.
		/// </summary>
		public override void Draw(GapiSurface Surface, int MouseMoveTop)
		{
			if(Image==null)
				return;
			GDRect rDest;
			rDest = new GDRect(Left, Top + MouseMoveTop, Left+Width, Height + Top + MouseMoveTop);
			if(this.Disabled && Image_d!=null)
			{
				Surface.AlphaBlt(ref rDest, (GapiRgbaSurface)Image_d);
			}
			else if(this.Pressed && Image_p != null)
			{
				Surface.AlphaBlt(ref rDest, (GapiRgbaSurface)Image_p);
			}
			else
			{
				Surface.AlphaBlt(ref rDest, (GapiRgbaSurface)Image);
			}
		}
		public override void Draw(Graphics bGraphics, IntPtr hdc, int MouseMoveTop)
		{
			if(Image==null)
				return;
			Rectangle rDest;
			rDest = new Rectangle(Left, Top + MouseMoveTop, Left+Width, Height + Top + MouseMoveTop);
			if(this.Disabled && Image_d!=null)
			{
				((IImage)Image_d).Draw(hdc, ref rDest, null);
			}
			else if(this.Pressed && Image_p != null)
			{
				((IImage)Image_p).Draw(hdc, ref rDest, null);
			}
			else
			{
				((IImage)Image).Draw(hdc, ref rDest, null);
			}
		}
	}
}

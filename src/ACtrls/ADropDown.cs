/*
 * Implements a skinned drop-down. The closed control paints a text-box frame with an arrow button
 * and shows the selected item's text in gray. CreateSubpage builds a popup ASubPage: optional
 * full-screen image, a shared half-transparent black overlay and a framed panel as sticky layers,
 * then each ADropDownItem as a movable 30-unit row. Skin images sit in static fields, loaded once
 * on first use and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GapiDrawNet;
using System.Collections;

namespace ACtrls
{
	public class ADropDown : AControl
	{
		private static GapiRgbaSurface ImgRight = null;
		private static GapiRgbaSurface ImgRight_p = null;
		public static int MemMMT = 0;
		private static Font origFnt = new Font("Tahoma", 10.0f, FontStyle.Regular);
		/// <summary>
		/// Margin in unscaled units kept clear at the top and bottom of the screen; the popup stays
		/// inside it, and rows draw separators and marks only within the band it leaves.
		/// </summary>
		public static int ObenUnten = 40;

		/// <summary>
		/// Panel frame behind the popup rows: a top cap 5 scaled pixels above the rectangle, a
		/// bottom cap 5 below it, and a middle image stretched over the rectangle itself.
		/// </summary>
		public class AFillRect : AControl
		{
			private static GapiRgbaSurface iMid;
			private static GapiRgbaSurface iTop;
			private static GapiRgbaSurface iBottom;

			public Color col = Color.White;

			public AFillRect()
			{
				if (iMid == null)
				{
					iMid = ASkin.PNGFromFile("common\\dropdown_mid");
				}
				if (iTop == null)
				{
					iTop = ASkin.PNGFromFile("common\\dropdown_top");
				}
				if (iBottom == null)
				{
					iBottom = ASkin.PNGFromFile("common\\dropdown_bottom");
				}
			}

			public override void Draw(GapiSurface Surface, int MouseMoveTop)
			{
				if (iTop != null)
				{
					GDRect r = new GDRect(Left, Top - AScale.Scale(5), Width + Left, Top);
					Surface.AlphaBlt(ref r, iTop);
				}

				if (iBottom != null)
				{
					GDRect r = new GDRect(Left, Bottom, Width + Left, Bottom + AScale.Scale(5));
					Surface.AlphaBlt(ref r, iBottom);
				}

				if (iMid != null)
				{
					GDRect r = new GDRect(Left, Top, Width + Left, Bottom);
					Surface.AlphaBlt(ref r, iMid);
				}
			}
		}

		/// <summary>
		/// Image layer blitted from its top-left corner at Transparency opacity, where 255 is
		/// opaque and 128 lets half of what lies below show through.
		/// </summary>
		public class ABackground : AControl
		{
			public GapiSurface Image;
			public uint Transparency = 255;

			public override void Draw(GapiDrawNet.GapiSurface Surface, int MouseMoveTop)
			{
				if (Image == null)
					return;
				BltFastFX fx = new BltFastFX();
				fx.Opacity = Transparency;
				Surface.BltFast(Left, Top, Image,
					new GDRect(0, 0, Image.Width, Image.Height),
					  BltFastOptions.Opacity, ref fx);

			}
		}

		public class ADropDownItem : AControl
		{
			private static Font origFnt = new Font("Tahoma", 10.0f, FontStyle.Regular);

			public string DName = "";
			public string DText = "";

			public bool Selected;
			public bool Marked;

			public bool First;

			private static GapiSurface PressedBG = null;
			private static GapiSurface Sep = null;
			private Font fnt;

			private static GapiRgbaSurface Mark = null;

			public ADropDownItem(string name, string text)
			{
				DName = name;
				DText = text;
				fnt = (Font)origFnt.Clone();
			}
			public ADropDownItem(string name, string text, bool marked)
			{
				DName = name;
				DText = text;
				Marked = marked;
				fnt = (Font)origFnt.Clone();
			}

			/// <summary>
			/// Images load on the first draw and are cached statically for all rows; MouseMoveTop
			/// is the scroll offset added to every vertical position.
			/// </summary>
			public override void Draw(GapiSurface Surface, int MouseMoveTop)
			{
				if (PressedBG == null)
				{
					PressedBG = ASkin.PNG8FromFile("common\\dropdown_p");
				}
				if (Sep == null)
				{
					Sep = ASkin.PNG8FromFile("common\\dropdown_sep");
				}
				if (Marked)
				{
					if (Mark == null)
					{
						Mark = ASkin.PNGFromFile("common\\active");
					}
				}

				if (Selected || Pressed)
				{
					// The skin image is copied as is when it already matches the row width,
					// otherwise stretched to the row.
					if (PressedBG.Width == Width)
					{
						Surface.BltFast(Left, Top + MouseMoveTop, PressedBG);
					}
					else
					{
						GDRect r = new GDRect(Left, Top + MouseMoveTop, Left + Width, Top + MouseMoveTop + Height);
						Surface.Blt(r, PressedBG);
					}
				}
				// No separator on the first row, nor on rows whose scrolled top lies outside the
				// band between the two ObenUnten margins.
				if (!First && Top + MouseMoveTop > AScale.Scale(ADropDown.ObenUnten) && Top + MouseMoveTop < AScale.Scale(AScale.FullHeight() - ADropDown.ObenUnten))
				{
					if (Sep.Width == Width)
					{
						Surface.BltFast(Left, Top + MouseMoveTop, Sep);
					}
					else
					{
						GDRect r = new GDRect(Left, Top + MouseMoveTop, Left + Width, Top + MouseMoveTop + Sep.Height);
						Surface.Blt(r, Sep);
					}
				}
				// The 14-pixel mark, 8 below the row top, appears only when the whole 30-pixel row
				// fits in the band; with ObenUnten 40, a row at scrolled top 35 gets none.
				if (Top + MouseMoveTop >= AScale.Scale(ADropDown.ObenUnten) && Top + MouseMoveTop + AScale.Scale(30) < AScale.Scale(AScale.FullHeight() - ADropDown.ObenUnten) && Marked && Mark != null)
				{
					GDRect r = new GDRect(Left, Top + MouseMoveTop + AScale.Scale(8), Left + AScale.Scale(14), Top + MouseMoveTop + AScale.Scale(22));
					Surface.AlphaBlt(ref r, Mark);
				}

			}

			/// <summary>
			/// Text starts 16 scaled pixels in, clear of the mark, vertically centered, white on a
			/// selected or pressed row and black otherwise.
			/// </summary>
			public override void DrawText(Graphics bGraphics, int MouseMoveTop)
			{
				StringFormat format = new StringFormat();
				format.LineAlignment = StringAlignment.Center;
				SolidBrush b;
				if (Selected || Pressed)
				{
					b = new SolidBrush(Color.White);
				}
				else
				{
					b = new SolidBrush(Color.Black);
				}
				bGraphics.DrawString(DText, fnt, b, new Rectangle(Left + AScale.Scale(16), Top + MouseMoveTop, Width - AScale.Scale(26), Height), format);
				b.Dispose();
				format.Dispose();
			}
		}

		public delegate void SelectedIndexChangedHandler(object sender);
		public event SelectedIndexChangedHandler SelectedIndexChanged;

		public GapiSurface Background;
		private Font fnt;

		public ADropDown()
		{
			// A clone, because SelectedIndex disposes the current font when replacing it.
			fnt = (Font)origFnt.Clone();
			if (ImgRight == null)
			{
				ImgRight = ASkin.PNGFromFile("common\\dropdown");
			}
			if (ImgRight_p == null)
			{
				ImgRight_p = ASkin.PNGFromFile("common\\dropdown_r");
			}
			// These frame images live in ATxtBox's static fields and load here if no control has
			// loaded them; Draw paints the frame only when all three exist.
			if (ATxtBox.Oben == null)
			{
				ATxtBox.Oben = ASkin.PNGFromFile("common\\txt_t");
			}
			if (ATxtBox.Unten == null)
			{
				ATxtBox.Unten = ASkin.PNGFromFile("common\\txt_b");
			}
			if (ATxtBox.Links == null)
			{
				ATxtBox.Links = ASkin.PNGFromFile("common\\txt_l");
			}

		}
		public ArrayList Items = new ArrayList();
		private int selIndex = -1;
		public int SelectedIndex
		{
			get { return selIndex; }
			// Does nothing while the list is empty. Out-of-range values wrap one step only: with 3
			// items, -1 becomes 2, while 3 or 7 both become 0. Handlers run before the font is
			// refitted.
			set
			{
				if (Items.Count < 1)
					return;
				selIndex = value;
				if (selIndex < 0)
					selIndex = Items.Count - 1;
				else if (selIndex > Items.Count - 1)
					selIndex = 0;
				if (SelectedIndexChanged != null)
					SelectedIndexChanged(this);
                                // The height of "Lg" in the base font gives one line's height;
                                // GetFontSize fits the selected text into the control width and
                                // that height.
                                int h = ACtrlsFunctions.GetTextHeight(Owner.CreateGraphics(), "Lg", origFnt, Width);
                                Font old = fnt;
                                fnt = ACtrlsFunctions.GetFontSize(new Size(Width, h), ((ADropDownItem)Items[selIndex]).DText, origFnt, Owner);
                                old.Dispose();
			}
		}
		public override void Draw(GapiSurface Surface, int MouseMoveTop)
		{
			if (!Visible)
				return;
			if (ATxtBox.Oben != null && ATxtBox.Unten != null && ATxtBox.Links != null)
			{
				Rectangle r = Rectangle;
				// The frame is inset 4 scaled pixels top and bottom; the white fill stops 10 short
				// of the right edge, where the arrow image covers it.
				Rectangle rTxt = new Rectangle(r.Left, Rectangle.Top + AScale.Scale(4) + MouseMoveTop, Rectangle.Width, Rectangle.Height - AScale.Scale(8));
				Surface.FillRect(new Rectangle(rTxt.Left, rTxt.Top, rTxt.Width -AScale.Scale(10), rTxt.Height), Color.White);
				GDRect l = new GDRect(rTxt.Left - AScale.Scale(4), rTxt.Top - AScale.Scale(2), rTxt.Left, rTxt.Bottom + AScale.Scale(2));
				Surface.AlphaBlt(ref l, ATxtBox.Links);
				GDRect o = new GDRect(rTxt.Left, rTxt.Top - AScale.Scale(2), rTxt.Right - AScale.Scale(10), rTxt.Top);
				Surface.AlphaBlt(ref o, ATxtBox.Oben);
				GDRect u = new GDRect(rTxt.Left, rTxt.Bottom - AScale.Scale(1), rTxt.Right - AScale.Scale(10), rTxt.Bottom + AScale.Scale(2));
				Surface.AlphaBlt(ref u, ATxtBox.Unten);
				// The arrow covers the rightmost 28 scaled pixels; the pressed image is used only
				// when pressed and loaded, otherwise the normal one if loaded.
				GDRect rblt = new GDRect(rTxt.Right - AScale.Scale(28), rTxt.Top - AScale.Scale(2), rTxt.Right, rTxt.Bottom + AScale.Scale(2));
				if (!Pressed || ImgRight_p == null)
				{
					if (ImgRight != null)
					{
						Surface.AlphaBlt(ref rblt, ImgRight);
					}
				}
				else if (Pressed && ImgRight_p != null)
				{
					Surface.AlphaBlt(ref rblt, ImgRight_p);
				}
			}
		}
		public override void DrawText(Graphics myBackBufferGraphics, int MouseMoveTop)
		{
			Rectangle r = Rectangle;
			// Leaves 32 scaled pixels on the right for the arrow.
			Rectangle rTxt = new Rectangle(r.Left + AScale.Scale(2), Rectangle.Top + MouseMoveTop, Rectangle.Width - AScale.Scale(32), Rectangle.Height);
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Center;
			if (Items.Count > 0 && selIndex > -1)
			{
				using (SolidBrush b = new SolidBrush(Color.FromArgb(100, 100, 100))) myBackBufferGraphics.DrawString(((ADropDownItem)Items[selIndex]).DText, fnt, b, rTxt, format);
			}
			format.Dispose();
		}

		public ASubPage SubTemp;

		/// <summary>
		/// Builds a new page on each call but reuses the items, overwriting their First and
		/// Selected flags and rectangles.
		/// </summary>
		public ASubPage CreateSubpage()
		{
			ASubPage sp = new ASubPage();
			sp.Name = "sDropDown";
			int top = ObenUnten;
			int height =  AScale.FullHeight() - ObenUnten - ObenUnten;
			// The panel shrinks to its rows and centers when they fit: with FullHeight 320 and
			// ObenUnten 40 the limit is 240, so 5 items give height 150 at top 85, while 10 items
			// (300) keep 240 at top 40 and scroll.
			if ((Items.Count * 30) < height)
			{
				height = (Items.Count * 30);
				top = (AScale.FullHeight() / 2) - (height / 2);
			}
			sp.MovableRect = new Rectangle(
			AScale.FullWidth() / 2 - 100,
			top,
			200,
			height);
			if (Background != null)
			{
				ABackground bg = new ABackground();
				bg.Image = Background;
				bg.Rectangle = new Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight());
				sp.Sticky.Add(bg);
			}
			// The dimming overlay is built once, black at opacity 128, and shared by every
			// drop-down; only its rectangle is reset per popup.
			if (bckBlack == null)
			{
				bckBlack = new ABackground();
				bckBlack.Image = new GapiSurface(AScale.Scale(AScale.FullWidth()), AScale.Scale(AScale.FullHeight()));
				bckBlack.Image.FillRect(Color.Black);
				bckBlack.Transparency = 128;
			}
			bckBlack.Rectangle = new Rectangle(0, 0, AScale.FullWidth(), AScale.FullHeight());
			sp.Sticky.Add(bckBlack);
			AFillRect fr = new AFillRect();
			fr.Rectangle = new Rectangle(
				AScale.FullWidth() / 2 - 100,
				top,
				200,
				height);
			sp.Sticky.Add(fr);
			int i = 0;
			foreach (ADropDownItem it in Items)
			{
				if (i == 0)
				{
					it.First = true;
				}
				else
					it.First = false;

				it.Selected = false;
				// Rows stack below the previous movable entry; the subpage's next Y is divided by
				// AScale.Ratio before use.
				it.Rectangle = new Rectangle(
					AScale.FullWidth() / 2 - 100,
					sp.GetNextMovableY() / AScale.Ratio,
					200,
					30);
				sp.Movable.Add(it);
				i++;
			}
			return sp;
		}
		private static ABackground bckBlack;
	}
}

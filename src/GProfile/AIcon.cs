/*
 * Draws a 48×48 selectable icon cell through one of two paths: a GapiDraw surface using Icon, or
 * GDI Graphics/HDC using IIcon. Each path draws nothing until its own image field is set. Pressed
 * or selected cells get a grey background first, and MouseMoveTop shifts every rectangle down by
 * the caller's scroll offset.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GapiDrawNet;
using ACtrls;

namespace GProfile
{
	public class AIcon : ACtrls.AControl
	{
		public GapiRgbaSurface Icon = null;
		public IImage IIcon = null;
		public string FileName = "";
		public bool Selected = false;
		
		private static System.Drawing.Color SelectedBrush = Color.FromArgb(155, 155, 155);
		private static System.Drawing.Color PressedBrush = Color.FromArgb(135, 135, 135);

		public AIcon(string fn)
		{
			FileName = fn;
			this.Height = 48;
			this.Width = 48;
		}

		/// <summary>
		/// Pressed takes precedence over Selected. GDRect takes left, top, right and bottom, so the
		/// icon fills a scaled 44-unit square inset 2 units from each edge of the cell.
		/// </summary>
		public override void Draw(GapiSurface Surface, int MouseMoveTop)
		{
			if(Icon == null)
				return;
			if(Pressed)
			{
				Surface.FillRect(new Rectangle(this.Left, this.Top + MouseMoveTop, this.Width, this.Height), PressedBrush);
			}
			else if(Selected)
				Surface.FillRect(new Rectangle(this.Left, this.Top + MouseMoveTop, this.Width, this.Height), SelectedBrush);
			GDRect src = new GDRect(Left + AScale.Scale(2),  Top + MouseMoveTop + AScale.Scale(2), Left + AScale.Scale(46), Top + MouseMoveTop + AScale.Scale(46));
			Surface.AlphaBlt(ref src, Icon);
		}

		public override void Draw(Graphics bGraphics, IntPtr hdc, int MouseMoveTop)
		{
			if(IIcon == null)
				return;
			if(Pressed)
			{
				using (SolidBrush b = new SolidBrush(PressedBrush)) bGraphics.FillRectangle(b, new Rectangle(this.Left, this.Top + MouseMoveTop, this.Width, this.Height));
			}
			else if(Selected)
				using (SolidBrush b = new SolidBrush(SelectedBrush)) bGraphics.FillRectangle(b, new Rectangle(this.Left, this.Top + MouseMoveTop, this.Width, this.Height));
			Rectangle dest = new Rectangle(Left + AScale.Scale(2),  Top + MouseMoveTop + AScale.Scale(2), Left + AScale.Scale(46), Top + MouseMoveTop + AScale.Scale(46));
			IIcon.Draw(hdc, ref dest, null);
		}

		/// <summary>
		/// Only the GapiDraw surface is disposed; the IImage reference is only dropped.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			if(IIcon != null)
			{
				IIcon = null;
			}
			if(Icon != null)
			{
				Icon.Dispose();
				Icon = null;
			}
		}
	}
}

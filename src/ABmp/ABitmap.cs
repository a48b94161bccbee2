/*
 * Creates GDI+ bitmaps, and converts two other image types, while riding out transient memory
 * pressure. Each allocating overload makes up to MaxIterations attempts. After an
 * OutOfMemoryException it forces a full collection and waits for finalizers, so bitmaps that are
 * no longer referenced give back their native memory, then it tries again. Once every attempt has
 * failed it throws InvalidOperationException. The IImage overload allocates through the
 * width-and-height overload, so it gets the same retries.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ABmp
{
	/// <summary>
	/// Avoid out of memory exception
	/// </summary>
	internal class ABitmap
	{
		/// <summary>
		/// Caps the attempts per call. Because ite is counted up before each attempt, the loop ends
		/// after the fiftieth failure.
		/// </summary>
		private static int MaxIterations = 50;
		public static Bitmap Bmp(int width, int height, PixelFormat pf)
		{
			int ite = 0;			
			while (ite < MaxIterations)
			{
				try
				{
					++ite;
					return new Bitmap(width, height, pf);
				}
				catch(System.OutOfMemoryException)
				{
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
			}
			throw new InvalidOperationException("Giving up");
		}

		public static Bitmap Bmp(int width, int height)
		{
			int ite = 0;			
			while (ite < MaxIterations)
			{
				try
				{
					++ite;
					return new Bitmap(width, height);
				}
				catch(System.OutOfMemoryException)
				{
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
			}
			throw new InvalidOperationException("Giving up");
		}

		public static Bitmap Bmp(Bitmap bmp)
		{
			int ite = 0;			
			while (ite < MaxIterations)
			{
				try
				{
					++ite;
					return (Bitmap)bmp.Clone();
				}
				catch(System.OutOfMemoryException)
				{
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
			}
			throw new InvalidOperationException("Giving up");
		}

		public static Bitmap Bmp(string fn)
		{
			int ite = 0;			
			while (ite < MaxIterations)
			{
				try
				{
					++ite;
					return new Bitmap(fn);
				}
				catch(System.OutOfMemoryException)
				{
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
			}
			throw new InvalidOperationException("Giving up");
		}

		public static Bitmap Bmp(System.IO.Stream str)
		{
			int ite = 0;			
			// Seeking back needs a seekable stream, because Position is read here and set again on
			// each retry.
			long start = str.Position;
			while (ite < MaxIterations)
			{
				try
				{
					++ite;
					// After a partial read fails, the stream position may have moved, so a retry
					// starts again from where the first attempt did.
					return new Bitmap(str);
				}
				catch(System.OutOfMemoryException)
				{
					str.Position = start;
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
			}
			throw new InvalidOperationException("Giving up");
		}
		public static Bitmap Bmp(Image img)
		{
			int ite = 0;			
			while (ite < MaxIterations)
			{
				try
				{
					++ite;
					return new Bitmap(img);
				}
				catch(System.OutOfMemoryException)
				{
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
			}
			throw new InvalidOperationException("Giving up");
		}

		public static Bitmap Bmp(ACtrls.IImage png)
		{
			ACtrls.ImageInfo info;
			png.GetImageInfo(out info);
			Bitmap bmp = ABitmap.Bmp((int)info.Width, (int)info.Height);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				// The image is drawn through a device context. It must be released before the
				// Graphics object is disposed, and g cannot be used for other drawing while it is
				// held.
				IntPtr hdc = g.GetHdc();
				Rectangle r1 = new Rectangle(0, 0, bmp.Width, bmp.Height);
				png.Draw(hdc, ref r1, null);
				g.ReleaseHdc(hdc);
			}
			return bmp;
		}

		public static GapiDrawNet.GapiSurface Bmp(GapiDrawNet.GapiRgbaSurface png)
		{
			GapiDrawNet.GDRect r1 =  new GapiDrawNet.GDRect(0, 0, png.Width, png.Height);
			GapiDrawNet.GapiSurface surf = new GapiDrawNet.GapiSurface(png.Width, png.Height);
			surf.AlphaBlt(ref r1, png);
			// The source surface is disposed here, so the caller hands over ownership and must not
			// use png after this call.
			png.Dispose();
			return surf;
		}
	}
}

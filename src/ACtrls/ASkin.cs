/*
 * Loads skin images from files or embedded resources, either as GapiDraw surfaces or as
 * imaging-factory IImage objects and bitmaps, and builds screen-sized wallpapers from them. File
 * loaders resolve a name in a fixed order: the path as given, then the current skin folder, then
 * the default skin folder. The wallpaper builders size their output from AScale and cut the part
 * of the screen outside the working area off the top of the image. Many loaders return null or a
 * blank image on failure instead of throwing.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using GapiDrawNet;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Cryptography;	

namespace ACtrls
{
	internal class ASkin
	{
		public const bool GapiDraw = true;
		public static string Skin = "default";
		public static Brush ForeColor = new SolidBrush(Color.WhiteSmoke);
		/// <summary>
		/// Directory of the assembly that invoked this getter, as Assembly.GetCallingAssembly
		/// reports it.
		/// </summary>
		public static string StartupPath
		{
			get
			{
				return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location );
			}
		}
		
		public static Bitmap IPNG8FromFile(string File)
		{
			try
			{
				string Fl="";
				// A name that is not an existing path is tried as skins\<Skin>\<name>.png and then
				// as skins\default\<name>.png under StartupPath. If neither exists, null is
				// returned.
				if(System.IO.File.Exists(File))
					Fl = File;
				else
				{
					Fl = StartupPath + "\\skins\\" + Skin + "\\" + File + ".png";
					if(!System.IO.File.Exists(Fl))
					{
						Fl = StartupPath + "\\skins\\default\\" + File + ".png";
						if(!System.IO.File.Exists(Fl))
							return null;
					}
				}
                return ABmp.ABitmap.Bmp(Fl);
			}
			catch
			{
				return null;
			}
		}
		public static IImage IPNGFromFile(string File)
		{
			try
			{
				string Fl="";
				if(System.IO.File.Exists(File))
					Fl = File;
				else
				{
					Fl = StartupPath + "\\skins\\" + Skin + "\\" + File + ".png";
					if(!System.IO.File.Exists(Fl))
					{
						Fl = StartupPath + "\\skins\\default\\" + File + ".png";
						if(!System.IO.File.Exists(Fl))
							return null;
					}
				}
				// Creates the COM imaging factory from its class ID and decodes the file into an
				// IImage.
				System.Guid clsid = new System.Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E");
				Type imagingFactoryType = Type.GetTypeFromCLSID(clsid);
				IImagingFactory imagingFactory = (IImagingFactory)Activator.CreateInstance(imagingFactoryType);

				IImage image;
				imagingFactory.CreateImageFromFile(Fl, out image);

				return image;
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Draws the decoded file into a new bitmap of dstRect's size. The name is used as a path
		/// without skin lookup, and any failure yields a blank bitmap of that size rather than
		/// null.
		/// </summary>
		public static Bitmap IResize(string File, Rectangle dstRect)
		{
			try
			{
				System.Guid clsid = new System.Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E");
				Type imagingFactoryType = Type.GetTypeFromCLSID(clsid);
				IImagingFactory imagingFactory = (IImagingFactory)Activator.CreateInstance(imagingFactoryType);

				IImage srcImage;
				imagingFactory.CreateImageFromFile(File, out srcImage);

				Bitmap FBmp = ABmp.ABitmap.Bmp(dstRect.Width,dstRect.Height);

				using(Graphics g = Graphics.FromImage(FBmp))
				{
					IntPtr hdc = g.GetHdc();
					srcImage.Draw(hdc,ref dstRect,null);
					g.ReleaseHdc(hdc);
				}
				return FBmp;
			}
			catch
			{
				return ABmp.ABitmap.Bmp(dstRect.Width,dstRect.Height);
			}
		}
		/// <summary>
		/// Has no try block, so a missing resource or a decode error propagates to the caller.
		/// </summary>
		public static Bitmap IDrawFromEmbedded(string Resource, Bitmap Background, Rectangle dstRect)
		{

			Bitmap FBmp = ABmp.ABitmap.Bmp(dstRect.Width,dstRect.Height);

			string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
			Type imagingFactoryType = Type.GetTypeFromCLSID(new System.Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E"));
			IImagingFactory imagingFactory = (IImagingFactory)Activator.CreateInstance(imagingFactoryType);

			System.IO.MemoryStream mstream = (System.IO.MemoryStream)Assembly.GetExecutingAssembly().GetManifestResourceStream(Resource);
			byte[] buf = mstream.GetBuffer();
			uint cb_uint = (uint)mstream.Length;
			IImage image;
			imagingFactory.CreateImageFromBuffer(buf, cb_uint, BufferDisposalFlag.BufferDisposalFlagNone, out image);

			using(Graphics g = Graphics.FromImage(FBmp))
			{
				IntPtr hdc = g.GetHdc();
				g.DrawImage(Background, 0,0, dstRect, GraphicsUnit.Pixel);

				image.Draw(hdc,ref dstRect,null);
				g.ReleaseHdc(hdc);
			}
			return FBmp;
		}
		public static IImage IPNGFromEmbedded(string Resource)
		{
			try
			{
				Type imagingFactoryType = Type.GetTypeFromCLSID(new System.Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E"));
				IImagingFactory imagingFactory = (IImagingFactory)Activator.CreateInstance(imagingFactoryType);
		

				System.IO.MemoryStream mstream = (System.IO.MemoryStream)Assembly.GetExecutingAssembly().GetManifestResourceStream(Resource);
				byte[] buf = mstream.GetBuffer();
				uint cb_uint = (uint)mstream.Length;
				IImage image;
				imagingFactory.CreateImageFromBuffer(buf, cb_uint, BufferDisposalFlag.BufferDisposalFlagNone, out image);
				mstream.Close();

				return image;
			}
			catch(Exception Aey)
			{
				string Err = Aey.InnerException + "|" + Aey.Message;
				Err += " ";
				return null;
			}
		}

		public static Bitmap IInitWallpaper(string fn, bool FullScreen)
		{
			try
			{
				// Decodes the image at the full screen bounds in device pixels, for example
				// 480x640 when Ratio is 2 and the bounds are 240x320 logical.
				Bitmap btmp = IResize(fn, new Rectangle(0,0,AScale.FullWidth()*AScale.Ratio,AScale.FullHeight(true)*AScale.Ratio));
				
				double Faktor = (Convert.ToDouble(btmp.Height)) / (Convert.ToDouble(AScale.FullHeight(true)*AScale.Ratio));
				// Cuts off the top band covered by the screen area outside the working area. With
				// bounds of 320 and a working height of 294 logical at Ratio 2, the gap is 52
				// pixels; because the decoded image is 640 tall, Faktor is 1 and TopOffset is 52.
				int TopOffset = (int)((Faktor * Convert.ToDouble((AScale.FullHeight(true)-AScale.FullHeight(false))*AScale.Ratio)) + 0.5);

				int yy = AScale.FullHeight(FullScreen) * AScale.Ratio;

				Bitmap FBmp = ABmp.ABitmap.Bmp(AScale.FullWidth()*AScale.Ratio,yy);
				
				using(Graphics g = Graphics.FromImage(FBmp))
				{
					IntPtr hdc = g.GetHdc();

					// The rest of the image, from TopOffset down, is stretched over the whole
					// output. The output height is the working area, or the full bounds when
					// FullScreen is set.
					g.DrawImage(btmp, new Rectangle(0,0,FBmp.Width,FBmp.Height),
						new Rectangle(0,TopOffset,btmp.Width,btmp.Height-TopOffset),GraphicsUnit.Pixel);

					g.ReleaseHdc(hdc);
				}
				btmp.Dispose();
				return FBmp;
			}
			catch
			{
				return null;
			}
		}

		public static Bitmap IInitWallpaper(string fn)
		{
			return IInitWallpaper(fn, false);
		}
		/// <summary>
		/// Returns the surface as object to match AButton's Image fields, which AButton's surface
		/// Draw casts back to GapiRgbaSurface.
		/// </summary>
		public static object XPNGFromFile(string File)
		{
			return PNGFromFile(File);
		}
		public static GapiSurface PNG8FromFile(string File)
		{
			string Fl="";
			if(System.IO.File.Exists(File))
				Fl = File;
			else
			{
				Fl = StartupPath + "\\skins\\" + Skin + "\\" + File + ".png";
				if(!System.IO.File.Exists(Fl))
				{
					Fl = StartupPath + "\\skins\\default\\" + File + ".png";
					if(!System.IO.File.Exists(Fl))
						return null;
				}
			}
			return new GapiSurface(Fl);
		}

		public static GapiRgbaSurface PNGFromFile(string File)
		{
            string Fl = "";
            if (System.IO.File.Exists(File))
                Fl = File;
            else
            {
                Fl = StartupPath + "\\skins\\" + Skin + "\\" + File + ".png";
                if (!System.IO.File.Exists(Fl))
                {
                    Fl = StartupPath + "\\skins\\default\\" + File + ".png";
                    if (!System.IO.File.Exists(Fl))
                        return null;
                }
            }
            // Loads the file as a 32-bit RGBA surface, the type AButton's surface Draw expects.
            return new GapiRgbaSurface(Fl, RgbaSurfaceOptions.Surface32Bit);
		}

		public static GapiSurface Resize(string File, Rectangle dstRect)
		{
			try
			{
				// The source surface is disposed when the block exits, while the returned copy is
				// owned by the caller. On failure a blank surface of the target size is returned.
				using(GapiSurface src = new GapiSurface(File))
				{
					GapiSurface slave = new GapiSurface(dstRect.Width,dstRect.Height);
					slave.Blt(new GDRect(0, 0, dstRect.Width, dstRect.Height), src );
					return slave;
				}
			}
			catch
			{
				return new GapiSurface(dstRect.Width,dstRect.Height);
			}
		}
		
		public static GapiRgbaSurface PNGFromEmbedded(string Resource)
		{
			try
			{
				System.IO.MemoryStream mstream = new System.IO.MemoryStream();
				// Copies the resource into a MemoryStream so that ToArray yields exactly its
				// bytes. A missing resource makes GetManifestResourceStream return null, which
				// lands in the catch and gives a null result.
				Assembly.GetExecutingAssembly().GetManifestResourceStream(Resource).CopyTo(mstream);
				
				byte[] buf = mstream.ToArray();
					
				GapiRgbaSurface btmp = new GapiRgbaSurface(buf);
				mstream.Close();

				return btmp;
			}
			catch
			{
				return null;
			}
		}
		public static GapiSurface InitWallpaper(string fn, bool FullScreen, bool DoResize)
		{
			try
			{
                // With resizing, the image is scaled to the screen bounds and cropped the same way
                // as in IInitWallpaper.
                if (DoResize)
                {
                    GapiSurface btmp = Resize(fn, new Rectangle(0, 0, AScale.FullWidth() * AScale.Ratio, AScale.FullHeight(true) * AScale.Ratio));

                    double Faktor = (Convert.ToDouble(btmp.Height)) / (Convert.ToDouble(AScale.FullHeight(true) * AScale.Ratio));
                    int TopOffset = (int)((Faktor * Convert.ToDouble((AScale.FullHeight(true) - AScale.FullHeight(false)) * AScale.Ratio)) + 0.5);

                    int yy = AScale.FullHeight(FullScreen) * AScale.Ratio;

                    GapiSurface FBmp = new GapiSurface(AScale.FullWidth() * AScale.Ratio, yy);

                    GDRect FRect = new GDRect(0, 0, FBmp.Width, FBmp.Height);
                    GDRect BRect = new GDRect(0, TopOffset, btmp.Width, btmp.Height);
                    FBmp.Blt(FRect, btmp, BRect);
                    btmp.Dispose();
                    return FBmp;
                }
                else
                {
                    GapiSurface FBmp = new GapiSurface(fn);
                    // Without resizing, an image smaller than the target in either direction is
                    // disposed and reloaded through the resizing branch. That branch never
                    // recurses, so this happens at most once.
                    if (FBmp.Width < AScale.Scale(AScale.FullWidth()) || FBmp.Height < AScale.Scale(AScale.FullHeight(FullScreen)))
                    {
                        FBmp.Dispose();
                        return InitWallpaper(fn, FullScreen, true);
                    }
                    int yy = AScale.FullHeight(FullScreen) * AScale.Ratio;

                    GapiSurface FullBmp = new GapiSurface(AScale.FullWidth() * AScale.Ratio, yy);

                    // Images that are large enough are copied unscaled from their top-left corner,
                    // with no top crop.
                    FullBmp.BltFast(0, 0, FBmp);
                    FBmp.Dispose();
                    return FullBmp;
                }
			}
			catch
			{
				return null;
			}
		}

		public static GapiSurface InitWallpaper(string fn, bool FullScreen)
		{
			// The two-argument form always takes the resizing branch; the one-argument form also
			// passes FullScreen false, sizing the output to the working area.
			return InitWallpaper(fn, FullScreen, true);
		}

		public static GapiSurface InitWallpaper(string fn)
		{
			return InitWallpaper(fn, false);
		}
		
	}
}

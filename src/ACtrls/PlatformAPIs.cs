/*
 * Declares a P/Invoke binding to the native AlphaBlend in coredll.dll, which blends one device
 * context's region onto another.
 */
namespace ACtrls
{
	using System;
	using System.Runtime.InteropServices;

	public class PlatformAPIs
	{
		[DllImport("coredll.dll")]
		public static extern int AlphaBlend ( IntPtr hdcDest, int xDest, int yDest, int cxDest, int cyDest, IntPtr hdcSrc, int xSrc, int ySrc, int cxSrc, int cySrc, BlendFunction blendFunction );
	}
}

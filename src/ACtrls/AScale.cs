/*
 * Converts between logical layout units and device pixels using a single integer Ratio, and
 * reports screen size in logical units, swapping width and height when Winkel is 90 or 270.
 * SetRatio has to run before controls are positioned, because setters scale with whatever Ratio
 * holds at that moment.
 */
using System.Drawing; 
using System.Windows.Forms;

namespace ACtrls
{
	public class AScale
	{
		public static int Winkel = 0;
		public static int Ratio = 1;


		public static void SetRatio()
		{
			// Ratio is 2 for screens at least 480 pixels wide and 1 otherwise; for example,
			// 480x640 gives 2 and 240x320 gives 1.
			int iRatio = 1;
			if(Screen.PrimaryScreen.Bounds.Width >= 480)
				iRatio = 2;

			Ratio = iRatio;
		}

		public static bool IsVGA
		{
			get
			{
				Rectangle r = Screen.PrimaryScreen.Bounds;
				if(r.Width >= 480 || Screen.PrimaryScreen.Bounds.Height >= 480)
					return true;
				else
					return false;
			}
		}
		public static bool IsWideScreen
		{
			get
			{
				Rectangle r = Screen.PrimaryScreen.Bounds;
				// Only portrait screens can qualify: a height of 800 gives true, while a height of
				// exactly 640 or of at most 320 gives false.
				if(r.Width >= Screen.PrimaryScreen.Bounds.Height) 
				{
					return false;
				} 
				else if (Screen.PrimaryScreen.Bounds.Height > 320 && Screen.PrimaryScreen.Bounds.Height < 640) 
				{
					return true;
				} 
				else if(Screen.PrimaryScreen.Bounds.Height > 640) 
				{
					return true;
				}
				else
					return false;
			}
		}

		public static int Scale(int i)
		{
			return i * Ratio;
		}

		public static int FullWidth()
		{
			if(AScale.Winkel == 270 || AScale.Winkel == 90)
				return Screen.PrimaryScreen.Bounds.Height/Ratio;
			else
				return Screen.PrimaryScreen.Bounds.Width/Ratio;
		}
		public static int FullHeight()
		{
			return FullHeight(false);
		}
		public static int FullHeight(bool Bounds)
		{
			if(AScale.Winkel == 270 || AScale.Winkel == 90)
				return Bounds ? Screen.PrimaryScreen.Bounds.Width/Ratio : Screen.PrimaryScreen.WorkingArea.Width/Ratio;
			else
				return Bounds ? Screen.PrimaryScreen.Bounds.Height/Ratio : Screen.PrimaryScreen.WorkingArea.Height/Ratio;
		}


	}
}

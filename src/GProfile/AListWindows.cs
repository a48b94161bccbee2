using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using GapiDrawNet;

namespace GProfile
{
    /// <summary>
    /// A window of the window browser: its title and its icon (null when it has none).
    /// </summary>
    public class AWindowIconText
    {
        public string Name = "";
        public GapiRgbaSurface Icon;
    }

    /// <summary>
    /// Lists the visible top-level windows that have a title, read through coredll at the time of
    /// the call.
    /// </summary>
    public class AListWindows
    {
        delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("coredll.dll")]
        static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("coredll.dll")]
        static extern bool IsWindowVisible(IntPtr hWnd);

        public static ArrayList GetWindows()
        {
            ArrayList windows = new ArrayList();
            EnumWindows(delegate (IntPtr hWnd, IntPtr lParam)
            {
                StringBuilder title = new StringBuilder(256);
                if (IsWindowVisible(hWnd) && GetWindowText(hWnd, title, title.Capacity) > 0)
                    windows.Add(new AWindowIconText { Name = title.ToString() });
                return true;
            }, IntPtr.Zero);
            return windows;
        }
    }
}

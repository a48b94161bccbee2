using System;
using System.Runtime.InteropServices;
using HmWnd = System.IntPtr;

namespace GProfile
{
    class ACloseWindow
    {  [DllImport("Coredll.dll", SetLastError = true)]
        public static extern HmWnd DestroyWindow(HmWnd hWnd);  

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern HmWnd FindWindow(string lpClassName, string lpWindowName); 
 
        /// <summary>
        /// Matches the exact window title with any class. True only when a window is found and
        /// DestroyWindow returns nonzero.
        /// </summary>
        public static bool Close(string Title)
        {
            IntPtr hwnd = FindWindow(null, Title);//Window title yazılıyor
            if (hwnd != IntPtr.Zero)
            { if (DestroyWindow(hwnd) != IntPtr.Zero) { return true; }
                return false;}
            return false;     
        }
    }
}

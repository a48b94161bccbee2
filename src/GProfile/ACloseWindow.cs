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

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool PostMessage(HmWnd hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        const uint WM_CLOSE = 0x0010;
 
        /// <summary>
        /// Matches the exact window title with any class. True only when a window is found and
        /// WM_CLOSE is posted to it, which also reaches windows of other threads and processes.
        /// </summary>
        public static bool Close(string Title)
        {
            IntPtr hwnd = FindWindow(null, Title);//Window title yazılıyor
            if (hwnd != IntPtr.Zero)
            { if (PostMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero)) { return true; }
                return false;}
            return false;     
        }
    }
}

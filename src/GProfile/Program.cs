using System;
using System.Windows.Forms;
using ACtrls;

namespace GProfile
{
    public static class Program
    {
        /// <summary>
        /// Loads the settings and the texts, then runs the main window over the whole screen, as
        /// the phone's loader did.
        /// </summary>
        [STAThread]
        static void Main()
        {
            AScale.SetRatio();
            Functions.LoadOptions();
            Functions.LoadLanguage(Variables.Language);
            frmMain main = new frmMain();
            FullScreen(main);
            Application.Run(main);
        }

        /// <summary>
        /// The phone shows every window over the whole screen, without a frame.
        /// </summary>
        public static void FullScreen(Form form)
        {
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = Screen.PrimaryScreen.WorkingArea;
        }
    }
}

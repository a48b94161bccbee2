using System;
using System.Windows.Forms;
using ACtrls;

namespace GProfile
{
    static class Program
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
            main.FormBorderStyle = FormBorderStyle.None;
            main.StartPosition = FormStartPosition.Manual;
            main.Bounds = Screen.PrimaryScreen.WorkingArea;
            Application.Run(main);
        }
    }
}

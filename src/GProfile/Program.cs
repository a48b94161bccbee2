using System;
using System.Windows.Forms;
using ACtrls;

namespace GProfile
{
    static class Program
    {
        /// <summary>
        /// Loads the settings and the texts, then runs the main window, as the phone's loader did.
        /// </summary>
        [STAThread]
        static void Main()
        {
            AScale.SetRatio();
            Functions.LoadOptions();
            Functions.LoadLanguage(Variables.Language);
            Application.Run(new frmMain());
        }
    }
}

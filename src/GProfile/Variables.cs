using System;

namespace GProfile
{
    /// <summary>
    /// The settings every page reads; Functions.LoadOptions and SaveOptions keep them in the
    /// registry, Functions.LoadLanguage fills the text table.
    /// </summary>
    public static class Variables
    {
        /// <summary>
        /// The text table, indexed by the numbers of the language file's "N=text" lines.
        /// </summary>
        public static string[] Languages = NewLanguages();
        public static string Language = "en";
        public static string LangCreator = "";

        public static string RegKey = "";
        public static bool ShowSIP = true;
        public static string LastFolder = "\\";
        public static string PIN = "";

        public static bool ActivateDefault = false;
        public static bool QSBT = false;
        public static bool QSData = false;
        public static bool QSPhone = false;
        public static bool QSWifi = false;
        public static bool QSHide = false;
        public static bool SetOperator = false;
        public static bool Debug = false;
        public static bool NotificationBrowser = false;

        public static readonly string Version = "1.0";
        public static readonly string Wallpaper = Functions.StartupPath + "\\skins\\default\\wallpaper.png";
        /// <summary>
        /// Milliseconds between two frames of a scroll or a slide.
        /// </summary>
        public static readonly int RefreshRate = 20;

        static string[] NewLanguages()
        {
            string[] l = new string[256];
            for (int i = 0; i < l.Length; i++)
                l[i] = "";
            return l;
        }
    }
}

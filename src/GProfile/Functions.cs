/*
 * Helper routines for the phone app. They read the device owner name from the registry, find the
 * calling assembly's folder, and list files and folders with backslash paths. They load and save
 * the options kept in the shared Variables class under one registry key, and fill the Variables
 * language table from a key=value text file. SaveOptions writes every value LoadOptions reads,
 * under the same names: booleans as their ToString text and the PIN through encrypt3des, so
 * LoadOptions can undo it with decrypt3des and the same seed. IsForeground compares a window
 * handle with the native foreground window.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.WindowsMobile;
using System.Security.Cryptography;

using Microsoft.Win32;

namespace GProfile
{
    public class Functions
    {
        /// <summary>
        /// Native call from coredll.dll that returns the handle of the window now in the
        /// foreground; only IsForeground uses it here.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        static extern IntPtr GetForegroundWindow();

        public static string GetOwner()
        {
            string strRes = "";
            RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("ControlPanel\\Owner", false);
            try
            {
                if (rk != null)
                {
                    byte[] bdata = (byte[])rk.GetValue("Owner");
                    // The Owner value is read as raw bytes, decoded as UTF-16 text and cut at the
                    // first NUL, so "Name\0rest\0\0" trims to "Name\0rest" and then becomes
                    // "Name".
                    string s = Encoding.Unicode.GetString(bdata, 0, bdata.Length);
                    strRes = s.TrimEnd(new char[] { '\0' });
                    // Replacing NULs changes the string only if one is left after the trim, so
                    // this test means "still contains a NUL".
                    if (strRes.Replace('\0', 'a') != strRes)
                    {
                        strRes = strRes.Substring(0, strRes.IndexOf('\0'));
                    }
                }
            }
            catch
            {
                // Any failure, such as an absent Owner value (null bytes) or one that is not
                // binary, yields an empty name.
                strRes = "";
            }
            finally 
            {
                // The key is closed on every path, including after a caught failure.
                if (rk != null)
                    rk.Close();
            }
            return strRes;
        }

        public static string StartupPath
        {
            get
            {
                // Takes the location of the assembly that called this getter, keeps its folder and
                // turns forward slashes into backslashes; LoadLanguage builds the lang folder path
                // from it.
                return Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().Location).Replace('/', '\\');
            }
        }
        /// <summary>
        /// Lists a folder by the phone's path rules: "\" is the root and the names come back
        /// joined with backslashes, whatever the file system joins them with.
        /// </summary>
        public static string[] GetFiles(string dir, string pattern = "*")
        {
            // The phone root "\" is handed to Directory as "/", and each returned name then goes
            // through PhonePath.
            return Array.ConvertAll(Directory.GetFiles(dir == "\\" ? "/" : dir, pattern), PhonePath);
        }

        public static string[] GetDirectories(string dir)
        {
            return Array.ConvertAll(Directory.GetDirectories(dir == "\\" ? "/" : dir), PhonePath);
        }

        static string PhonePath(string path)
        {
            // A name such as "\/a.txt", from joining a root with a slash, first loses the
            // backslash before the slash and then becomes "\a.txt"; every other slash simply turns
            // into a backslash.
            return path.Replace("\\/", "/").Replace('/', '\\');
        }

        #region EnDecrypt

        static string encrypt3des(string input, string key_seed)
        {
            // The key text is the first 24 of the 32 lowercase hex digits of the seed's MD5, and
            // its 24 ASCII bytes form a three-key TripleDES key; decrypt3des derives the key the
            // same way.
            string strKey = MD5SUM(ASCIIEncoding.ASCII.GetBytes(key_seed)).Substring(0, 24);
            input = input.Trim();
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            TripleDES TD = TripleDES.Create();
            // The input is trimmed and taken as ASCII, then zero-padded to whole 8-byte blocks in
            // ECB mode, so a 5-character PIN gives one 8-byte block and 12 Base64 characters.
            TD.Padding = PaddingMode.Zeros;
            TD.Mode = CipherMode.ECB;
            TD.Key = asciiEncoding.GetBytes(strKey);
            TD.GenerateIV();
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream s = new CryptoStream(memoryStream, TD.CreateEncryptor(), CryptoStreamMode.Write);
            s.Write(asciiEncoding.GetBytes(input), 0, asciiEncoding.GetByteCount(input));
            // FlushFinalBlock writes the padded last block into the memory stream before its bytes
            // are taken.
            s.FlushFinalBlock();
            byte[] bys = memoryStream.ToArray();
            memoryStream.Close();
            s.Close();
            return Convert.ToBase64String(bys, 0, bys.GetLength(0)).Trim();
        }

        static string decrypt3des(string input, string key_seed)
        {
            // Empty input returns an empty string without touching the cipher.
            if (input.Length < 1)
                return "";
            string strKey = MD5SUM(ASCIIEncoding.ASCII.GetBytes(key_seed)).Substring(0, 24);
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            TripleDES TD = TripleDES.Create();
            TD.Padding = PaddingMode.Zeros;
            TD.Mode = CipherMode.ECB;
            TD.Key = asciiEncoding.GetBytes(strKey);
            // A malformed Base64 string throws here; LoadOptions catches that and clears the PIN.
            byte[] bys = Convert.FromBase64String(input);

            MemoryStream memoryStream = new MemoryStream(bys, 0, bys.Length);
            ICryptoTransform encryptor = TD.CreateDecryptor();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Read);
            StreamReader streamReader = new StreamReader(cryptoStream);
            // Removing every NUL strips the zero padding added by encrypt3des, and with it any NUL
            // the plain text itself held.
            return streamReader.ReadToEnd().Replace("\0", "");
        }

        static string MD5SUM(byte[] FileOrText)
        {
            // The 16 hash bytes become 32 lowercase hex digits, with the dashes BitConverter puts
            // between bytes removed.
            return BitConverter.ToString((new MD5CryptoServiceProvider()).ComputeHash(FileOrText)).Replace("-", "").ToLower();
        }

        #endregion

        #region Options and Language

        public static void LoadOptions()
        {
            // If the options key is absent, nothing changes and every setting keeps its current
            // value.
            RegistryKey k = Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1", false);

            if (k != null)
            {
                // Each read passes the current Variables value as the default, so an absent
                // registry value leaves that setting untouched.
                Variables.RegKey = (string)k.GetValue("Key", Variables.RegKey);
                // Booleans are stored as text such as "True" or "False" and parsed back with
                // Convert.ToBoolean.
                Variables.ShowSIP = Convert.ToBoolean((string)k.GetValue("ShowSIP", Variables.ShowSIP.ToString()));
                Variables.LastFolder = (string)k.GetValue("LastFolder", Variables.LastFolder);
                Variables.Language = (string)k.GetValue("Language", Variables.Language);
                // Unlike the other settings, the PIN defaults to empty rather than to its current
                // value.
                Variables.PIN = (string)k.GetValue("PIN", "");

                if (Variables.PIN.Trim().Length > 0)
                {
                    try
                    {
                        Variables.PIN = decrypt3des(Variables.PIN.Trim(), "PIN_KEY_SEED_PLACEHOLDER");
                    }
                    catch
                    {
                        // A stored PIN that cannot be decoded is dropped instead of stopping the
                        // load.
                        Variables.PIN = "";
                    }
                }
                
                Variables.ActivateDefault = Convert.ToBoolean((string)k.GetValue("ActivateDefault", Variables.ActivateDefault.ToString()));
                Variables.QSBT = Convert.ToBoolean((string)k.GetValue("QSBT", Variables.QSBT.ToString()));
                Variables.QSData = Convert.ToBoolean((string)k.GetValue("QSData", Variables.QSData.ToString()));
                Variables.QSPhone = Convert.ToBoolean((string)k.GetValue("QSPhone", Variables.QSPhone.ToString()));
                Variables.QSWifi = Convert.ToBoolean((string)k.GetValue("QSWifi", Variables.QSWifi.ToString()));
                Variables.QSHide = Convert.ToBoolean((string)k.GetValue("QSHide", Variables.QSHide.ToString()));
                Variables.SetOperator = Convert.ToBoolean((string)k.GetValue("SetOperator", Variables.SetOperator.ToString()));
                Variables.Debug = Convert.ToBoolean((string)k.GetValue("Debug", Variables.Debug.ToString()));
                Variables.NotificationBrowser = Convert.ToBoolean((string)k.GetValue("NotificationBrowser", Variables.NotificationBrowser.ToString()));
                k.Close();
            }
        }

        public static void SaveOptions()
        {
            RegistryKey k = Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1", true);

            // Missing keys are created one level at a time, with the parent reopened writable
            // after each CreateSubKey, so the last open finds the options key.
            if (k == null)
            {
                k = Registry.CurrentUser.OpenSubKey("Software\\syvarel", true);
                if (k == null)
                {
                    k = Registry.CurrentUser.OpenSubKey("Software", true);
                    k.CreateSubKey("syvarel");
                    k.Flush();
                    k.Close();
                    k = Registry.CurrentUser.OpenSubKey("Software\\syvarel", true);
                }
                k.CreateSubKey("G-Profile_v1");
                k.Flush();
                k.Close();
                k = Registry.CurrentUser.OpenSubKey("Software\\syvarel\\G-Profile_v1", true);
            }

            if (k != null)
            {
                k.SetValue("ShowSIP", Variables.ShowSIP.ToString());

                k.SetValue("LastFolder", Variables.LastFolder);
                k.SetValue("Key", Variables.RegKey);
                k.SetValue("Language", Variables.Language);

                string save_pin = Variables.PIN;

                // A blank PIN is saved as it is; any other PIN is encrypted with the seed
                // LoadOptions decrypts with, and if encryption fails an empty PIN is saved.
                if (save_pin.Trim().Length > 0)
                {
                    try
                    {
                        save_pin = encrypt3des(save_pin, "PIN_KEY_SEED_PLACEHOLDER");
                    }
                    catch
                    {
                        save_pin = "";
                    }
                }

                k.SetValue("PIN", save_pin);

                k.SetValue("ActivateDefault", Variables.ActivateDefault.ToString());
                k.SetValue("QSBT", Variables.QSBT.ToString());
                k.SetValue("QSData", Variables.QSData.ToString());
                k.SetValue("QSPhone", Variables.QSPhone.ToString());
                k.SetValue("QSWifi", Variables.QSWifi.ToString());
                k.SetValue("QSHide", Variables.QSHide.ToString());
                k.SetValue("SetOperator", Variables.SetOperator.ToString());
                k.SetValue("Debug", Variables.Debug.ToString());
                k.SetValue("NotificationBrowser", Variables.NotificationBrowser.ToString());
                k.Flush();
                k.Close();
            }
        }

        public static void LoadLanguage(string lang)
        {
            string path = "";

            // The argument may be a full path to a language file; otherwise it is taken as a name
            // and looked up as lang\<name>.txt beside the program.
            if (File.Exists(lang))
                path = lang;
            else
                path = StartupPath + "\\lang\\" + lang + ".txt";

            if (File.Exists(path))
            {
                int pos = -1;
                StreamReader sr = new StreamReader(path, Encoding.Default);
                string line = "";
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        pos = -1;
                        // Lines have the form key=value; only the text between the first and
                        // second '=' is kept as the value.
                        string[] tmp = line.Split('=');
                        if (tmp[0] == "Creator")
                        {
                            // Written "\r\n" sequences become real line breaks, so
                            // "Creator=A\r\nB" gives a two-line creator text.
                            Variables.LangCreator = tmp[1].Replace("\\r\\n", "\r\n");
                            continue;
                        }

                        bool error = false;

                        // Only keys made wholly of digits are used; lines with any other key are
                        // skipped.
                        foreach (char c in tmp[0])
                        {
                            if (!char.IsDigit(c))
                                error = true;
                        }

                        if (!error)
                        {
                            // The number indexes Variables.Languages, so the line "12=Cancel"
                            // stores "Cancel" at index 12.
                            pos = Convert.ToInt32(tmp[0]);
                            if (pos >= 0)
                                Variables.Languages[pos] = tmp[1].Replace("\\r\\n", "\r\n");
                        }
                    }
                }
                sr.Close();
            }
        }

        #endregion

        #region Form Fore/White

        public static bool IsForeground(IntPtr thisHandle)
        {
            // gets a handle of the window which currently has focus
            // note, this may well be a child window of the application
            if (thisHandle == IntPtr.Zero)
            {
                // A zero handle never counts as foreground.
                return false;
            }

            IntPtr focusedHandle = GetForegroundWindow();

            // Only exact equality counts, so a foreground handle that is a child of this window,
            // or belongs to another window, gives false.
            if (focusedHandle != thisHandle)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}

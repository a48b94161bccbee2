/*
 * Reads and sets display backlight levels through native HTCUtil calls, and switches automatic
 * light-sensor brightness through a registry value. Each native wrapper starts from -1, and if the
 * call throws it returns -1 or false, so callers treat -1 as "unknown". Supported relies on this
 * and treats any negative minimum or maximum as unavailable. Every automatic-brightness method
 * calls AutoCapable first, so each acts only when the LightDetectOn value already exists under
 * HKCU\ControlPanel\Backlight.
 */
using System.Runtime.InteropServices;

namespace GProfile
{
    class ABacklight
    {
        #region DLL Imports

        [DllImport("HTCUtil.dll", SetLastError = true)]
        extern static int HTCUtilGetOnPowerBrightnessLevel(ref int pValue);

        [DllImport("HTCUtil.dll", SetLastError = true)]
        extern static int HTCUtilGetOnBatteryBrightnessLevel(ref int pValue);

        [DllImport("HTCUtil.dll", SetLastError = true)]
        extern static int HTCUtilSetOnPowerBrightnessLevel(ref int pValue);

        [DllImport("HTCUtil.dll", SetLastError = true)]
        extern static int HTCUtilSetOnBatteryBrightnessLevel(ref int pValue);

        [DllImport("HTCUtil.dll", SetLastError = true)]
        extern static int HTCUtilGetBacklightMinBrightness(ref int pValue);

        [DllImport("HTCUtil.dll", SetLastError = true)]
        extern static int HTCUtilGetBacklightMaxBrightness(ref int pValue);

        #endregion


        public static bool Supported()
        {
            // A negative bound means the call threw or left the -1 preset untouched, so a device
            // that cannot load HTCUtil reports unsupported.
            if (GetMinBright() < 0 || GetMaxBright() < 0) return false;
            return true;
        }

        public static int GetMinBright()
        {
            // The -1 preset means a call that throws, or that writes nothing, still yields the
            // sentinel; only the value written through the reference is used, not the native
            // return code.
            int tmp = -1;
            try { HTCUtilGetBacklightMinBrightness(ref tmp); }
            catch { return -1; }

            return tmp;
        }

        public static int GetMaxBright()
        {
            int tmp = -1;
            try { HTCUtilGetBacklightMaxBrightness(ref tmp); }
            catch { return -1;}

            return tmp;
        }

        /// <summary>
        /// The on-power level is stored separately from the on-battery level read by
        /// GetCurBatBright.
        /// </summary>
        public static int GetCurACBright()
        {
            int tmp = -1;
            try { HTCUtilGetOnPowerBrightnessLevel(ref tmp); }
            catch { return -1; }
            return tmp;
        }

        public static int GetCurBatBright()
        {
            int tmp = -1;
            try { HTCUtilGetOnBatteryBrightnessLevel(ref tmp); }
            catch { return -1; }
            return tmp;
        }

        public static bool SetACBright(int i)
        {
            // Returns true whenever the call completes without an exception, whatever the native
            // function returns.
            try { HTCUtilSetOnPowerBrightnessLevel(ref i); return true; }
            catch { return false; }
        }

        public static bool SetBatBright(int i)
        {
            try { HTCUtilSetOnBatteryBrightnessLevel(ref i); return true; }
            catch { return false; }
        }

        /// <summary>
        /// Capability means only that the LightDetectOn value name exists, whatever its setting; a
        /// missing key or value gives false. The key is opened read-only.
        /// </summary>
        public static bool AutoCapable()
        {
            Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"ControlPanel\Backlight", false);
            if (reg != null)
            {
                bool iret = false;
                foreach (string s in reg.GetValueNames())
                {
                    if (s == "LightDetectOn") { iret = true; break; }
                }
                reg.Close();
                return iret;
            }
            return false;
        }

        public static void EnableAuto()
        {
            // Nothing is written unless the value already exists, so this never creates
            // LightDetectOn.
            if (!AutoCapable()) return;
            Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"ControlPanel\Backlight", true);
            if (reg != null)
            {
                reg.SetValue("LightDetectOn", 1);

                // Flush commits the new value to the registry store before the key is closed.
                reg.Flush();
                reg.Close();
            }
        }

        public static void DisableAuto()
        {
            if (!AutoCapable()) return;
            Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"ControlPanel\Backlight", true);
            if (reg != null)
            {
                reg.SetValue("LightDetectOn", 0);

                reg.Flush();
                reg.Close();
            }
        }

        public static bool IsAuto()
        {
            if (!AutoCapable()) return false;

            Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"ControlPanel\Backlight", true);
            if (reg != null)
            {
                // A missing value reads as 0, and any stored number other than 0 or 1 falls
                // through to false.
                int ii = (int)reg.GetValue("LightDetectOn", 0);
                reg.Close();
                if (ii == 0) return false;
                if (ii == 1) return true;
            }
            return false;
        }
    }
}

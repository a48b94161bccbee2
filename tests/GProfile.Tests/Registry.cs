using System;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GProfile.Tests
{
    /// <summary>
    /// The app's own registry key, cleared before and after each test that uses it.
    /// </summary>
    public class AppKey : IDisposable
    {
        public const string Path = @"Software\syvarel\G-Profile_v1";

        public AppKey()
        {
            Clear();
            Registry.CurrentUser.CreateSubKey(Path).Close();
        }

        public static void Clear()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Path, false);
        }

        public static RegistryKey Open(string sub = "")
        {
            return Registry.CurrentUser.OpenSubKey(Path + (sub.Length > 0 ? "\\" + sub : ""), true);
        }

        public void Dispose()
        {
            Clear();
        }
    }
}

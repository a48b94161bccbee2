// Stand-in for the phone around the app: its background service on loopback port 19846 and
// the phone's own settings that the app reads (HKCU\ControlPanel, the Pocket Outlook store of
// stubs/WindowsMobile.cs, the \Windows folder with ring tones, which is Windows/ next to this
// program). Each command is printed as it is handled.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace GProfileSvc
{
    static class Device
    {
        const string AppKey = @"Software\syvarel\G-Profile_v1";
        const int BaseProfile = 999;

        static Timer revert;

        static void Main()
        {
            PutSettings();
            TcpListener listener = new TcpListener(IPAddress.Loopback, 19846);
            listener.Start();
            Console.WriteLine("listening on 19846");
            while (true)
                using (TcpClient c = listener.AcceptTcpClient())
                {
                    c.ReceiveTimeout = 5000;
                    try
                    {
                        Handle(ReadLine(c.GetStream()));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error: " + ex.Message);
                    }
                }
        }

        /// <summary>
        /// The sender writes one line and does not close.
        /// </summary>
        static string ReadLine(Stream s)
        {
            MemoryStream line = new MemoryStream();
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '\n')
                line.WriteByte((byte)b);
            return Encoding.UTF8.GetString(line.ToArray()).Trim();
        }

        static void Handle(string command)
        {
            Console.WriteLine(command);
            string[] words = command.Split(' ');
            if (words[0] == "switch" && words.Length == 3)
            {
                int previous = CurrentProfile();
                int minutes = int.Parse(words[2]);
                Activate(int.Parse(words[1]));
                if (revert != null)
                    revert.Dispose();
                // For a time: afterwards the profile that was current comes back.
                revert = minutes > 0 ? new Timer(delegate { Activate(previous); }, null, minutes * 60000L, Timeout.Infinite) : null;
            }
            else if (words[0] == "reload" || words[0] == "options")
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(AppKey))
                    Console.WriteLine(k == null ? "no settings" : k.GetSubKeyNames().Length + " keys, " + k.GetValueNames().Length + " values read");
        }

        static int CurrentProfile()
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(AppKey))
                return k == null ? BaseProfile : (int)k.GetValue("CurrentProfile", BaseProfile);
        }

        /// <summary>
        /// Makes the profile current and tells the app on its port.
        /// </summary>
        static void Activate(int id)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(AppKey))
                k.SetValue("CurrentProfile", id);
            Console.WriteLine("current profile " + id);
            try
            {
                using (TcpClient c = new TcpClient())
                {
                    c.Connect(IPAddress.Loopback, 19848);
                    byte[] b = Encoding.UTF8.GetBytes("activate\n");
                    c.GetStream().Write(b, 0, b.Length);
                }
            }
            catch (SocketException)
            {
                Console.WriteLine("the app is not listening");
            }
        }

        static void Put(string key, string name, object value, RegistryValueKind kind = RegistryValueKind.Unknown)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                if (k.GetValue(name) == null)
                    if (kind == RegistryValueKind.Unknown)
                        k.SetValue(name, value);
                    else
                        k.SetValue(name, value, kind);
        }

        /// <summary>
        /// The phone's own settings, where they are missing.
        /// </summary>
        static void PutSettings()
        {
            string[,] events = {
                { "{00000001-0000-4000-8000-000000000001}", "SMS", @"\Windows\alarm.wav", "3" },
                { "{00000001-0000-4000-8000-000000000002}", "E-mail", @"\Windows\alarm.wav", "1" },
                { "{00000001-0000-4000-8000-000000000003}", "Reminders", @"\Windows\Rings\chime.wav", "9" },
                { "{00000001-0000-4000-8000-000000000004}", "Missed call", @"\Windows\ring1.wav", "2" },
            };
            for (int i = 0; i < events.GetLength(0); i++)
            {
                string key = @"ControlPanel\Notifications\" + events[i, 0];
                Put(key, "", events[i, 1]);
                Put(key, "Wave", events[i, 2]);
                Put(key, "Options", int.Parse(events[i, 3]));
                Put(key, "Duration", 10);
            }
            Put(@"ControlPanel\Sounds\RingTone0", "Script", "apw3r");
            Put(@"ControlPanel\Sounds\RingTone0", "Sound", @"\Windows\ring1.wav");
            Put(@"ControlPanel\Owner", "Owner", Encoding.Unicode.GetBytes("Phone Owner\0"), RegistryValueKind.Binary);
            Put(@"ControlPanel\Backlight", "LightDetectOn", 0);

            Put(@"Software\PocketOutlook\Contacts\000", "Name", "Ann Archer");
            Put(@"Software\PocketOutlook\Contacts\000", "Mobile", "+49 170 1234567");
            Put(@"Software\PocketOutlook\Contacts\000", "Work", "+49 30 7654321");
            Put(@"Software\PocketOutlook\Contacts\001", "Name", "Bob Baker");
            Put(@"Software\PocketOutlook\Contacts\001", "Home", "+44 20 5550100");
            Put(@"Software\PocketOutlook\Appointments\000", "Subject", "Team meeting");
            Put(@"Software\PocketOutlook\Appointments\000", "Categories", "Work, Meetings");
            Put(@"Software\PocketOutlook\Appointments\001", "Subject", "Dentist");
            Put(@"Software\PocketOutlook\Appointments\001", "Categories", "Personal");
            Console.WriteLine("phone settings ready; ring tones in " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Windows"));
        }
    }
}

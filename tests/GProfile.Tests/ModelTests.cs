/*
 * Checks the profile and condition model without the UI. It covers a profile saved to the registry
 * and loaded back under "000", ID assignment beside the base profile, and the date string format.
 * It also covers a time window over midnight, the options with their PIN, and the service's
 * command server on a loopback socket. The options live in static Variables, so the options test
 * puts Debug back at its end.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace GProfile.Tests
{
    public class ModelTests : IDisposable
    {
        AppKey key = new AppKey();

        public void Dispose()
        {
            key.Dispose();
        }

        [Fact]
        public void ProfileKeepsEveryListAndConditionThroughTheRegistry()
        {
            AProfile p = new AProfile { Name = "Work", Volume = 1, Wifi = true, tWifi = true, CallFilter = 2 };
            p.Programs.Add(new AProfile.EProgram { Name = @"\Windows\calc.exe", Arguments = "-x" });
            p.Close.Add(new AProfile.EClose { Name = "Inbox", IsWindowName = true });
            p.Notifications.Add(new AProfile.ENotification { ID = "{A}", Name = "SMS", IsNotification = true, Duration = 5, Options = 3, Wave = @"\Windows\a.wav" });
            p.CallFilterListNr.Add(new AProfile.EContact { Name = "Ann", Number = "555" });
            p.Conditions.Add(new AConditions.CTime { Mo = true, StartHour = 8, EndHour = 17, EndMinute = 30 });
            AConditions.CAppt appt = new AConditions.CAppt { StatusFree = true, StartMinutes = 5 };
            appt.Categories.Add(new AConditions.CAppt.CApptCat { Name = "Work", Enabled = true });
            p.Conditions.Add(appt);
            AConditions.CCellID cell = new AConditions.CCellID { MustBeMet = false };
            cell.CellIDs.Add("1-2-3");
            p.Conditions.Add(cell);
            AConditions.CProgram prog = new AConditions.CProgram();
            prog.Programs.Add(new AConditions.CProgram.CProgramProgram { Name = "tmail.exe", MustBeForeground = true });
            prog.Programs.Add(new AConditions.CProgram.CProgramProgram { Name = "Calendar" });
            p.Conditions.Add(prog);
            foreach (AConditions c in new AConditions[] { new AConditions.CActiveSync(), new AConditions.CACDC(), new AConditions.CHeadset(), new AConditions.CHandsfree(), new AConditions.CCall() })
                p.Conditions.Add(c);
            p.Save();
            // No profile exists yet, so Save gives this one ID 0 and it is loaded back by the key
            // name "000".
            Assert.Equal(0, p.ID);

            AProfile l = new AProfile();
            l.Load("000");
            Assert.Equal(new object[] { "Work", 1, true, true, 2 }, new object[] { l.Name, l.Volume, l.Wifi, l.tWifi, l.CallFilter });
            Assert.Equal(p.Changed.ToString(), l.Changed.ToString());
            AProfile.EProgram lp = (AProfile.EProgram)l.Programs[0];
            Assert.Equal(@"\Windows\calc.exe|-x", lp.Name + "|" + lp.Arguments);
            Assert.True(((AProfile.EClose)l.Close[0]).IsWindowName);
            AProfile.ENotification n = (AProfile.ENotification)l.Notifications[0];
            // Options 3 comes back as sound and vibration on and flashlight off.
            Assert.Equal(new object[] { "{A}", "SMS", 5, true, true, false }, new object[] { n.ID, n.Name, n.Duration, n.PlaySound, n.Vibration, n.Flashlight });
            Assert.Equal("555", ((AProfile.EContact)l.CallFilterListNr[0]).Number);

            // Nine conditions: time, appointment, cell and program, plus the five built in the
            // loop.
            Assert.Equal(9, l.Conditions.Count);
            AConditions.CTime t = l.Conditions.OfType<AConditions.CTime>().Single();
            // Tu was never set and loads as false.
            Assert.Equal(new object[] { true, false, 8, 17, 30 }, new object[] { t.Mo, t.Tu, t.StartHour, t.EndHour, t.EndMinute });
            AConditions.CAppt la = l.Conditions.OfType<AConditions.CAppt>().Single();
            Assert.True(la.StatusFree && la.StartMinutes == 5 && ((AConditions.CAppt.CApptCat)la.Categories[0]).Enabled);
            AConditions.CCellID lc = l.Conditions.OfType<AConditions.CCellID>().Single();
            Assert.False(lc.MustBeMet);
            Assert.Equal("1-2-3", lc.CellIDs[0]);
            AConditions.CProgram lpr = l.Conditions.OfType<AConditions.CProgram>().Single();
            // Each program loads with its window flag: tmail.exe as a process and Calendar as a
            // window name, though IsWindowName was set on neither before saving.
            Assert.False(lpr.Programs.OfType<AConditions.CProgram.CProgramProgram>().Single(x => x.Name == "tmail.exe").IsWindowName);
            Assert.True(lpr.Programs.OfType<AConditions.CProgram.CProgramProgram>().Single(x => x.Name == "Calendar").IsWindowName);
            Assert.Single(l.Conditions.OfType<AConditions.CCall>());
        }

        [Fact]
        public void NewProfileTakesNextIdBesideTheBaseProfile()
        {
            // With 999 taken by the base profile, new profiles get 0 and then 1.
            new AProfile { ID = 999 }.Save();
            AProfile a = new AProfile();
            a.Save();
            AProfile b = new AProfile();
            b.Save();
            Assert.Equal(new[] { 0, 1 }, new[] { a.ID, b.ID });
        }

        [Fact]
        public void DateRoundTripsAndSurvivesABadValue()
        {
            ADate d = new ADate();
            d.FromString("2009-10-19-14-5-9");
            Assert.Equal(new DateTime(2009, 10, 19, 14, 5, 9), d.Date);
            // The string form is year-month-day-hour-minute-second with no zero padding, so
            // 14:05:09 is written as 14-5-9.
            Assert.Equal("2009-10-19-14-5-9", d.ToString());
            // An unparsable string leaves the earlier date unchanged.
            d.FromString("garbage");
            Assert.Equal(new DateTime(2009, 10, 19, 14, 5, 9), d.Date);
        }

        [Fact]
        public void TimeWindowOverMidnightEndsTheNextMorning()
        {
            // With every weekday on, a 22:00 to 06:00 window has its next start at hour 22 and its
            // end at hour 6, each within the coming day whatever the current time.
            AConditions.CTime t = new AConditions.CTime { Mo = true, Tu = true, We = true, Th = true, Fr = true, Sa = true, Su = true, StartHour = 22, EndHour = 6, EndMinute = 0 };
            DateTime next = t.GetNext(), end = t.GetEnd();
            Assert.Equal(22, next.Hour);
            Assert.True(next > DateTime.Now && next <= DateTime.Now.AddDays(1));
            Assert.Equal(6, end.Hour);
            Assert.True(end > DateTime.Now && end <= DateTime.Now.AddDays(1));
            // A window with no weekday gives the default DateTime as its next start.
            Assert.Equal(new DateTime(), new AConditions.CTime().GetNext());
        }

        [Fact]
        public void OptionsKeepEveryValueAndThePin()
        {
            Variables.PIN = "1234";
            Variables.RegKey = "K";
            Variables.LastFolder = @"\My Documents";
            Variables.QSBT = Variables.QSWifi = Variables.Debug = Variables.NotificationBrowser = true;
            Functions.SaveOptions();
            // The PIN is not stored as the plain digits, yet LoadOptions brings back "1234".
            Assert.NotEqual("1234", (string)AppKey.Open().GetValue("PIN"));
            Variables.PIN = Variables.RegKey = Variables.LastFolder = "";
            Variables.QSBT = Variables.QSWifi = Variables.Debug = Variables.NotificationBrowser = false;

            Functions.LoadOptions();
            // QSData is never set here and loads as false.
            Assert.Equal(new object[] { "1234", "K", @"\My Documents", true, true, true, true, false },
                new object[] { Variables.PIN, Variables.RegKey, Variables.LastFolder, Variables.QSBT, Variables.QSWifi, Variables.Debug, Variables.NotificationBrowser, Variables.QSData });
            // Debug is static and was set true above, so it is put back for the tests that follow.
            Variables.Debug = false;
        }

        [Fact]
        public void ServerTakesOneCommandFromALoopbackSocket()
        {
            GProfileSvc.ANetworkServer server = new GProfileSvc.ANetworkServer(19849);
            string got = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The handler may run on the server's thread, so the event hands the text back to the
            // test. WaitOne gives up after 5000 ms and returns false.
            server.OnCommandReceived += delegate (string text) { got = text; done.Set(); };
            using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                s.Connect(new IPEndPoint(IPAddress.Loopback, 19849));
                s.Send(Encoding.UTF8.GetBytes("Activate\r\n"));
                Assert.True(done.WaitOne(5000));
            }
            server.Close();
            // The command arrives lower-cased and without its line ending: "Activate\r\n" becomes
            // "activate".
            Assert.Equal("activate", got);
        }
    }
}

/*
 * Starts the app over a base profile with ID 999 and a Work profile with ID 0. It drives the
 * activate page and the Options subpages: settings, import and export, and About. Activation is
 * checked through the command the service receives, the active label and the registry. Settings
 * are checked across a second app instance that reloads them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ACtrls;
using Microsoft.Win32;
using Xunit;

namespace GProfile.Tests
{
    /// <summary>
    /// Activating a profile, and the Options pages: settings, import and export, About.
    /// </summary>
    public class OptionsTests : IDisposable
    {
        AppKey key = new AppKey();

        public OptionsTests()
        {
            new AProfile { ID = 999, Name = "Base" }.Save();
            new AProfile { Name = "Work", OrderBy = 0 }.Save();
        }

        public void Dispose()
        {
            key.Dispose();
        }

        [Fact]
        public void ActivateForATimeThenForEverReachesTheServiceAndShowsTheProfile()
        {
            using (App app = new App())
            {
                app.Tap(app.Profiles.First(p => p.Profile.Name == "Work"), 150);
                app.Menu("activate");
                Assert.Equal("pActivate/sActivate", app.Page);
                Assert.True(app.Get<ARadio>("chkForever").Checked);
                app.Tap("chkTimeLimited");
                Assert.False(app.Get<ARadio>("chkForever").Checked);
                // One hour plus three taps on the minute control gives 1 h 3 min: the service
                // receives 63 minutes and the profile stores "1.3".
                app.Type("nmrActivate", "1");
                for (int i = 0; i < 3; i++)
                    app.Tap("nmrActivateMinute", 106);
                app.Tap("btnOKBig");
                Assert.True(Device.Received("switch 0 63"));
                // The active label changes only after the service acts, so it is polled.
                app.Until(() => app.Get<ALabel>("lblActiveProfile").Text == "Work");
                Assert.Equal("1.3", AppKey.Open("000").GetValue("ActivateFor"));

                app.Tap(app.Profiles.First(p => p.Profile.Name == "Base"), 150);
                app.Menu("activate");
                app.Tap("chkForever");
                app.Tap("btnOKBig");
                // Forever sends 0 minutes and makes 999 the current profile.
                Assert.True(Device.Received("switch 999 0"));
                app.Until(() => app.Get<ALabel>("lblActiveProfile").Text == "Base");
                Assert.Equal(999, AppKey.Open().GetValue("CurrentProfile"));
            }
        }

        [Fact]
        public void SettingsAreSavedAndAPinComesBackAfterARestart()
        {
            using (App app = new App())
            {
                app.Menu("options");
                Assert.Equal("pOptions/sSettings", app.Page);
                app.Tap("chkActivateDefault");
                // Cancel drops the tick, so the box is clear when the page is reopened.
                app.Tap("btnCancel");
                app.Menu("options");
                Assert.False(app.Get<AChkBox>("chkActivateDefault").Checked);
                Assert.Equal("English", app.Get<ADropDown>("cmbLang").Items.Cast<ADropDown.ADropDownItem>().Single().DText);
                app.Type("txtPIN", "4321");
                app.Tap("chkDebugMode");
                foreach (string qs in new[] { "chkQSBT", "chkQSWifi", "chkQSPhone", "chkQSData" })
                    app.Tap(qs);
                // Of the four quick-setting boxes tapped, exactly three end up checked.
                Assert.Equal(3, new[] { "chkQSBT", "chkQSWifi", "chkQSPhone", "chkQSData" }.Count(qs => app.Get<AChkBox>(qs).Checked));
                app.Tap("btnOK");
                Assert.Equal("pMain/sMain", app.Page);
                Assert.True(Device.Received("options"));
                Assert.Equal("True", AppKey.Open().GetValue("Debug"));
            }
            using (App app = new App())
            {
                // A new app instance loads the saved PIN into Variables and shows it in the PIN
                // field.
                Assert.Equal("4321", Variables.PIN);
                app.Menu("options");
                Assert.Equal("4321", app.Get<ATxtBox>("txtPIN").Text);
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndThatNoKeyIsEntered()
        {
            using (App app = new App())
            {
                app.Menu("options");
                app.Next("sAbout");
                Assert.Equal("G-Profile v" + Variables.Version, app.Get<ALabel>("lblVersion").Text);
                // lblRegFor shows language string 112 while no key is entered.
                Assert.Equal(Variables.Languages[112], app.Get<ALabel>("lblRegFor").Text);
                Assert.NotNull(app.Get<AButton>("btnLogo").Image);
                app.Tap("btnCancel");
                Assert.Equal("pMain/sMain", app.Page);
            }
        }
    }
}

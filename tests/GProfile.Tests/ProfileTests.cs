/*
 * Drives the profile editor end to end through the App harness and checks what each page writes to
 * the registry. Each test runs in a fresh instance, so the AppKey field first wipes and recreates
 * the app's registry key. The constructor then saves a base profile with ID 999, which the editing
 * tests open by name. Saving goes through btnOK, and the assertions read raw registry values back
 * through AppKey.Open. Strings and DWORDs are compared as objects, so "2" and 2 are different.
 * Parallel runs are disabled for the assembly because every test shares this one key.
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
    /// Creating a profile and editing each page of it, saved through OK.
    /// </summary>
    public class ProfileTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the key is cleared before the
        /// base profile is saved. Without this order, the clear would delete that profile.
        /// </summary>
        AppKey key = new AppKey();

        public ProfileTests()
        {
            // Gives the editing tests a known profile: ID 999, named "Base", Volume 2 and Wifi on.
            // The copy test reads these values back from its copy.
            new AProfile { ID = 999, Name = "Base", Volume = 2, Wifi = true }.Save();
        }

        public void Dispose()
        {
            // Deletes the whole key tree again, so nothing a test saved leaks into the next one.
            key.Dispose();
        }

        [Fact]
        public void NewProfileIsNamedAndSavedUnderTheNextId()
        {
            using (App app = new App())
            {
                app.Menu("add");
                Assert.Equal("pAddProfile/sAddProfile", app.Page);
                app.Tap("btnOKBig");
                Assert.Equal("pAddEdit/sConditions", app.Page);
                // Skips ahead from the conditions subpage to the name subpage, where the name and
                // icon are set.
                app.Next("sName");
                app.Type("txtName", "Work");
                app.Tap(app.Pages.CurrentSubpage.Movable.OfType<AIcon>().First(i => i.Name == "2"));
                app.Tap("btnOK");
                Assert.Equal("pMain/sMain", app.Page);
                // The base profile sits under "999", yet the new one is expected under "000".
                RegistryKey k = AppKey.Open("000");
                // Icon is stored as the string "2" while Volume is a DWORD 3. Object equality
                // would fail if either type changed.
                Assert.Equal(new object[] { "Work", "2", 3 }, new[] { k.GetValue("Name"), k.GetValue("Icon"), k.GetValue("Volume") });
                Assert.True(Device.Received("reload"));
                // Waits until the list holds the base profile plus the new one.
                app.Until(() => app.Profiles.Length == 2);
            }
        }

        [Fact]
        public void CopyTakesTheChosenProfilesSettings()
        {
            using (App app = new App())
            {
                app.Menu("add");
                app.Tap("btnOKBig");
                app.Tap("btnOK");
                app.Until(() => app.Profiles.Length == 2);
                app.Menu("add");
                // The copy dropdown lists both existing profiles: the base and the one just added.
                Assert.Equal(2, app.Get<ADropDown>("drpAddProfile").Items.Count);
                // The two radios exclude each other: checking one clears the other, in both
                // directions.
                app.Tap("chkCopyProfile");
                Assert.False(app.Get<ARadio>("chkAddProfile").Checked);
                app.Tap("chkAddProfile");
                Assert.False(app.Get<ARadio>("chkCopyProfile").Checked);
                app.Tap("chkCopyProfile");
                // Looks up the index of the item whose DName is "999", the base profile, and
                // chooses it by that index.
                app.Choose("drpAddProfile", app.Get<ADropDown>("drpAddProfile").Items.Cast<ADropDown.ADropDownItem>().ToList().FindIndex(i => i.DName == "999"));
                app.Tap("btnOKBig");
                app.Tap("btnOK");
                // "000" is taken by the first added profile, so the copy is expected under "001".
                RegistryKey k = AppKey.Open("001");
                // Volume 2 and Wifi "True" come from the base profile. The name comes from
                // language table entry 15, not from "Base".
                Assert.Equal(new object[] { Variables.Languages[15], 2, "True" }, new[] { k.GetValue("Name"), k.GetValue("Volume"), k.GetValue("Wifi") });
            }
        }

        [Fact]
        public void VolumeModesExcludeEachOtherAndTheSliderStepsByFive()
        {
            using (App app = new App())
            {
                app.Edit("Base");
                app.Next("sVolume");
                Assert.True(app.Get<AIconChkBox>("chkVibration").Checked);
                app.Tap("chkNormal");
                Assert.False(app.Get<AIconChkBox>("chkVibration").Checked);
                ASlider volume = app.Get<ASlider>("sldVolume");
                Assert.True(volume.Visible);
                // Drags to about 37% of the slider width. The value must snap to a multiple of 5
                // and lie between 30 and 50, which allows for pixel rounding.
                app.Drag(volume.Left + 5, volume.Top + 10, volume.Left + volume.Width * 37 / 100, volume.Top + 10);
                Assert.Equal(0, volume.Value % 5);
                Assert.InRange(volume.Value, 30, 50);
                // Dragging 50 pixels past the right edge clamps the value at 100.
                app.Drag(volume.Left + 5, volume.Top + 10, volume.Left + volume.Width + 50, volume.Top + 10);
                Assert.Equal(100, volume.Value);
                // Tapping chkNormal a second time turns it off and hides the slider again.
                app.Tap("chkNormal");
                Assert.False(volume.Visible);
                app.Tap("chkMute");
                app.Tap("btnOK");
                // Choosing mute is what the test expects to save Volume as DWORD 1.
                Assert.Equal(1, AppKey.Open("999").GetValue("Volume"));
            }
        }

        [Fact]
        public void ConnectivitySwitchShowsWithItsBoxAndIsSaved()
        {
            using (App app = new App())
            {
                app.Edit("Base");
                app.Next("sConnectivity");
                Assert.True(app.Get<ASwitch>("tglWifi").Visible);
                app.Tap("tglWifi");
                // The Bluetooth switch stays hidden until its checkbox is ticked.
                Assert.False(app.Get<ASwitch>("tglBT").Visible);
                app.Tap("chkBT");
                Assert.True(app.Get<ASwitch>("tglBT").Visible);
                app.Tap("tglBT");
                // After the switch is toggled, either visibility button may be shown, so both are
                // accepted.
                Assert.True(app.Get<AButton>("btnBTVisible").Visible || app.Get<AButton>("btnBTInvisible").Visible);
                app.Tap("btnBTInvisible");
                app.Tap("chkBT");
                // Unticking chkBT removes the visibility label from the movable controls entirely,
                // rather than only hiding it.
                Assert.DoesNotContain(app.Get<ALabel>("lblBTVisible"), app.Get<ASubPage>("sConnectivity").Movable.Cast<AControl>());
                app.Tap("chkBT");
                app.Tap("btnOK");
                RegistryKey k = AppKey.Open("999");
                // Each checkbox and its toggle are stored as separate string values, such as Wifi
                // and tWifi.
                Assert.Equal(new object[] { "True", "True", "True", "True" }, new[] { k.GetValue("Wifi"), k.GetValue("tWifi"), k.GetValue("Bluetooth"), k.GetValue("tBluetooth") });
            }
        }

        [Fact]
        public void ProgramToLaunchIsAddedEditedAndRemoved()
        {
            using (App app = new App())
            {
                app.Edit("Base");
                app.Next("sProgram");
                app.Tap("btnAdd");
                Assert.Equal("pLaunchWindow/sLaunchWindow", app.Page);
                // The launch page takes a path and arguments, and the list item shows the path.
                app.Type("txtChooseProgram", @"\Windows\calc.exe");
                app.Type("txtArguments", "-x");
                app.Tap("btnOKBig");
                Assert.Equal("pAddEdit/sProgram", app.Page);
                ALaunchItem item = app.Pages.CurrentSubpage.Movable.OfType<ALaunchItem>().Single();
                Assert.Equal(@"\Windows\calc.exe", item.Path);
                app.Tap(item);
                // btnEdit acts on the tapped item, so the argument change to "-y" replaces that
                // item and adds no new one.
                app.Tap("btnEdit");
                app.Type("txtArguments", "-y");
                app.Tap("btnOKBig");
                string[] order = { @"\Windows\calc.exe", @"\Windows\b.exe", "a.exe" };
                // Skip(1) because calc.exe is already in the list; the loop adds the other two
                // paths in order.
                foreach (string path in order.Skip(1))
                {
                    app.Tap("btnAdd");
                    app.Type("txtChooseProgram", path);
                    app.Tap("btnOKBig");
                }
                app.Tap("btnOK");
                // Programs are stored in list order under numbered value names, as
                // "path|arguments".
                Assert.Equal(@"\Windows\calc.exe|-y", AppKey.Open(@"999\Programs").GetValue("000"));

                app.Edit("Base");
                app.Next("sProgram");
                // Reopening the profile must give back the paths in the order they were added.
                Assert.Equal(order, app.Pages.CurrentSubpage.Movable.OfType<ALaunchItem>().Select(x => x.Path));
                // ToArray takes a snapshot, because each removal changes the Movable collection
                // being walked.
                foreach (ALaunchItem launch in app.Pages.CurrentSubpage.Movable.OfType<ALaunchItem>().ToArray())
                {
                    app.Tap(launch);
                    app.Tap("btnRemove");
                }
                Assert.Empty(app.Pages.CurrentSubpage.Movable.OfType<ALaunchItem>());
                app.Tap("btnOK");
                // Removing every program deletes the Programs subkey, so OpenSubKey returns null.
                Assert.Null(AppKey.Open(@"999\Programs"));
            }
        }

        [Fact]
        public void WindowToCloseComesFromTheWindowBrowser()
        {
            using (App app = new App())
            {
                app.Edit("Base");
                app.Next("sClose");
                app.Tap("btnAdd");
                Assert.Equal("pCloseWindow/sCloseWindow", app.Page);
                app.Tap("btnBrowseWindow");
                Assert.Equal("pBrowseWindow/sBrowseWindow", app.Page);
                // The window browser must list the app's own window, found by matching the form's
                // title.
                AWindowName own = app.Pages.CurrentSubpage.Movable.OfType<AWindowName>().Single(w => w.FirstLine == app.Form.Text);
                app.Tap(own);
                app.Tap("btnOKBig");
                // Confirming in the browser copies the chosen window title into the close dialog's
                // text box.
                Assert.Equal(app.Form.Text, app.Get<ATxtBox>("txtCloseWindow").Text);
                app.Tap("btnOKBig");
                app.Tap("btnAdd");
                app.Type("txtKillProc", "tmail.exe");
                app.Tap("btnOKBig");
                // The window entry and the process entry carry different second lines, language
                // entries 36 and 37, in the order they were added.
                Assert.Equal(new[] { Variables.Languages[36], Variables.Languages[37] }, app.Pages.CurrentSubpage.Movable.OfType<ACloseItem>().Select(c => c.SecondLine));
                app.Tap(app.Pages.CurrentSubpage.Movable.OfType<ACloseItem>().Last());
                app.Tap("btnEdit");
                Assert.Equal("tmail.exe", app.Get<ATxtBox>("txtKillProc").Text);
                app.Type("txtKillProc", "poutlook.exe");
                app.Tap("btnOKBig");
                app.Tap(app.Pages.CurrentSubpage.Movable.OfType<ACloseItem>().First());
                app.Tap("btnRemove");
                // After the first entry is removed, only the edited process remains.
                Assert.Equal("poutlook.exe", app.Pages.CurrentSubpage.Movable.OfType<ACloseItem>().Single().FirstLine);
                app.Tap("btnOK");
                // Each entry is stored under a value named after the process, with the string
                // "False".
                Assert.Equal("False", AppKey.Open(@"999\Close").GetValue("poutlook.exe"));
            }
        }

        [Fact]
        public void RemindersAndScreenAreSaved()
        {
            using (App app = new App())
            {
                app.Edit("Base");
                app.Next("sReminders");
                app.Tap("chkSMS");
                // Choosing index 3 is expected to save RemindEvery as DWORD 3.
                app.Choose("tglRemindersEvery", 3);
                app.Next("sScreen");
                app.Tap("chkBacklight");
                ASlider battery = app.Get<ASlider>("sldBatBacklight");
                Assert.True(battery.Visible);
                // Dragging past the battery slider's right edge is expected to save OnBattery as
                // 10.
                app.Drag(battery.Left + 5, battery.Top + 10, battery.Left + battery.Width + 20, battery.Top + 10);
                app.Tap("btnOK");
                RegistryKey k = AppKey.Open("999");
                Assert.Equal(new object[] { "True", 3, "True", 10 }, new[] { k.GetValue("SMS"), k.GetValue("RemindEvery"), k.GetValue("PowerManagement"), k.GetValue("OnBattery") });
            }
        }

        [Fact]
        public void NotificationPageListsEventsAndRingTonesAndSavesAChange()
        {
            using (App app = new App())
            {
                app.Edit("Base");
                app.Next("sNotifications");
                ADropDown events = app.Get<ADropDown>("drpNotifications");
                Assert.Contains(events.Items.Cast<ADropDown.ADropDownItem>(), i => i.DText == "SMS");
                Assert.Contains(app.Get<ADropDown>("drpRingTone").Items.Cast<ADropDown.ADropDownItem>(), i => i.DName.EndsWith("chime.wav"));
                int sms = events.Items.Cast<ADropDown.ADropDownItem>().ToList().FindIndex(i => i.DText == "SMS");
                app.Choose("drpNotifications", sms);
                app.Tap("chkChangeEvent");
                // Cancel must discard the ticked chkChangeEvent. The checks after reopening prove
                // it.
                app.Tap("btnCancel");
                app.Edit("Base");
                app.Next("sNotifications");
                app.Choose("drpNotifications", sms);
                Assert.False(app.Get<AChkBox>("chkChangeEvent").Checked);
                Assert.True(app.Get<AChkBox>("chkEventVibrate").Checked);
                app.Tap("chkChangeEvent");
                app.Tap("chkEventVibrate");
                app.Tap("btnOK");
                // Only one changed event is stored, so the single value name identifies it.
                string id = AppKey.Open(@"999\Notifications").GetValueNames().Single();
                // ParseReg turns the value name and its string back into a notification, so Name,
                // PlaySound and Vibration can be checked.
                AProfile.ENotification n = AProfile.ENotification.ParseReg(id, (string)AppKey.Open(@"999\Notifications").GetValue(id));
                Assert.Equal(new object[] { "SMS", true, false }, new object[] { n.Name, n.PlaySound, n.Vibration });
            }
        }

        /// <summary>
        /// Selects an entry in a modal dialog's ListBox named "list" by the item's ToString text.
        /// An unknown item gives index -1, which clears the selection.
        /// </summary>
        static void Pick(Form dialog, string item)
        {
            ListBox list = (ListBox)dialog.Controls["list"];
            list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == item);
        }

        [Fact]
        public void CallFilterNumberIsTypedOrPickedFromTheContacts()
        {
            using (App app = new App())
            {
                app.Edit("Base");
                app.Next("sCallFilter");
                app.Choose("drpCallFilter", 2);
                app.Tap("btnAdd");
                Assert.Equal("pAddNumber/sAddNumber", app.Page);
                app.Type("txtAddNumber", "555 123");
                app.Tap("btnOKBig");
                app.Tap("btnAdd");
                // These replies are registered before the tap that opens the dialogs. They answer,
                // in turn, a contact pick, a No, and a pick of that contact's number.
                App.Answer(DialogResult.OK, f => Pick(f, "Ann Archer"));
                App.Answer(DialogResult.No);
                App.Answer(DialogResult.OK, f => Pick(f, "Work: +49 30 7654321"));
                app.Tap("btnBrowseNumber");
                Assert.Equal("+49 30 7654321", app.Get<ATxtBox>("txtAddNumber").Text);
                // Taps the text box before confirming, after the browse button has filled it.
                app.Tap("txtAddNumber");
                app.Tap("btnOKBig");
                app.Tap("btnAdd");
                app.Type("txtAddNumber", "555 125");
                app.Tap("btnOKBig");
                app.Tap(app.Pages.CurrentSubpage.Movable.OfType<AContactItem>().First());
                app.Tap("btnEdit");
                app.Type("txtAddNumber", "555 124");
                app.Tap("btnOKBig");
                // Editing the first entry keeps its position in the list.
                Assert.Equal(new[] { "555 124", "+49 30 7654321", "555 125" }, app.Pages.CurrentSubpage.Movable.OfType<AContactItem>().Select(c => c.Number));
                app.Tap("btnOK");
                RegistryKey k = AppKey.Open(@"999\CallFilterList");
                Assert.Equal(2, AppKey.Open("999").GetValue("CallFilter"));
                // Typed numbers are stored under language entry 153, and the second one gets the
                // suffix " 2". The picked number is stored under the contact's name.
                Assert.Equal(new object[] { "555 124", "+49 30 7654321", "555 125" }, new[] { k.GetValue(Variables.Languages[153]), k.GetValue("Ann Archer"), k.GetValue(Variables.Languages[153] + " 2") });
            }
        }
    }
}

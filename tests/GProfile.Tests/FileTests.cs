/*
 * Builds a temporary folder holding Programs\calc.exe and notes.txt, points the stored LastFolder
 * at it, and drives the file browser that the app opens as a separate dialog. App.Answer receives
 * a callback that gets the dialog form and taps through it with its own App, while the outer app
 * taps the button that opens the dialog. Item finds entries by their Text field. The export test
 * writes a .agi file into the folder, clears the app's registry, and imports the file with a
 * second app.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ACtrls;
using Microsoft.Win32;
using Xunit;

namespace GProfile.Tests
{
    /// <summary>
    /// The file browser, and the settings exported to a file and imported from it.
    /// </summary>
    public class FileTests : IDisposable
    {
        AppKey key = new AppKey();
        string folder = Path.Combine(Path.GetTempPath(), "gprofile-files");

        public FileTests()
        {
            // Deleted first so that files left by an earlier run do not show in the browser.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(Path.Combine(folder, "Programs"));
            File.WriteAllText(Path.Combine(folder, "Programs", "calc.exe"), "");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "");
            new AProfile { ID = 999, Name = "Base" }.Save();
            AppKey.Open().SetValue("LastFolder", folder.Replace('/', '\\'));
        }

        public void Dispose()
        {
            key.Dispose();
            Directory.Delete(folder, true);
        }

        static AControl Item(App open, string text)
        {
            // Reads each movable control's public Text field by reflection, so every control on
            // the page must have one. Single throws unless exactly one control matches.
            return open.Pages.CurrentSubpage.Movable.Cast<AControl>().Single(i => (string)i.GetType().GetField("Text").GetValue(i) == text);
        }

        [Fact]
        public void BrowserOpensFoldersGoesUpAndReturnsTheChosenFile()
        {
            using (App app = new App())
            {
                app.Edit("Base");
                app.Next("sProgram");
                app.Tap("btnAdd");
                App.Answer(null, f =>
                {
                    App open = new App(f);
                    Assert.True(Functions.IsForeground(f.Handle));
                    // Going into Programs, up through "..", and back in checks both directions
                    // before calc.exe is chosen.
                    open.Tap(Item(open, "Programs"));
                    open.Tap(Item(open, ".."));
                    open.Tap(Item(open, "Programs"));
                    open.Tap(Item(open, "calc.exe"));
                    open.Tap("btnOK");
                });
                app.Tap("btnBrowseLaunch");
                string path = (folder + "/Programs/calc.exe").Replace('/', '\\');
                Assert.Equal(path, app.Get<ATxtBox>("txtChooseProgram").Text);
                // LastFolder keeps the folder of the chosen file: dropping the 9 characters of
                // "\calc.exe" leaves the Programs folder with no trailing backslash.
                Assert.Equal(path.Substring(0, path.Length - 9), AppKey.Open().GetValue("LastFolder"));
                Assert.True(Functions.IsForeground(app.Form.Handle));
            }
        }

        [Fact]
        public void BrowserShowsAFolderNamedLikeItsParentWhole()
        {
            AppKey.Open().SetValue("LastFolder", @"\Windows");
            using (App app = new App())
            {
                Directory.CreateDirectory("/Windows/WindowsSounds");
                try
                {
                    app.Edit("Base");
                    app.Next("sProgram");
                    app.Tap("btnAdd");
                    // Item throws unless an entry named exactly WindowsSounds is listed, so a name
                    // cut short beside its parent \Windows fails the test. Cancel then closes the
                    // dialog.
                    App.Answer(DialogResult.Cancel, f => Item(new App(f), "WindowsSounds"));
                    app.Tap("btnBrowseLaunch");
                }
                finally
                {
                    // Deleted in finally so that a failed lookup does not leave the folder behind.
                    Directory.Delete("/Windows/WindowsSounds");
                }
            }
        }

        [Fact]
        public void ExportedSettingsComeBackOnImport()
        {
            AppKey.Open("999").CreateSubKey("Programs").SetValue("0", "calc.exe|");
            using (App app = new App())
            {
                app.Menu("options");
                app.Next("sImport");
                App.Answer(null, f => new App(f).Tap("btnOK"));
                App.Answer(DialogResult.OK);
                app.Tap("btnExport");
                string file = Directory.GetFiles(folder, "*.agi").Single();
                Assert.Contains("Name=Base", File.ReadAllText(file));
                app.Tap("btnCancel");
            }
            AppKey.Clear();
            // After the clear, LastFolder is written directly under AppKey.Path so that the import
            // browser opens on the folder holding the export.
            Registry.CurrentUser.CreateSubKey(AppKey.Path).SetValue("LastFolder", folder.Replace('/', '\\'));
            using (App app = new App())
            {
                app.Menu("options");
                app.Next("sImport");
                App.Answer(null, f =>
                {
                    App open = new App(f);
                    open.Tap(open.Pages.CurrentSubpage.Movable.Cast<AControl>().Single(i => ((string)i.GetType().GetField("Text").GetValue(i)).EndsWith(".agi")));
                    open.Tap("btnOK");
                });
                App.Answer(DialogResult.OK);
                app.Tap("btnImport");
                Assert.True(Device.Received("reload"));
                Assert.Equal("Base", AppKey.Open("999").GetValue("Name"));
                Assert.Equal("calc.exe|", AppKey.Open(@"999\Programs").GetValue("0"));
                // After the import, the main form closes or hides, so this condition is polled
                // rather than checked once.
                app.Until(() => app.Form.IsDisposed || !app.Form.Visible);
            }
        }
    }
}

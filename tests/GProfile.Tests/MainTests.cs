/*
 * Starts the app over profiles saved straight to the registry and checks the main page. Saved
 * stores a profile with a given OrderBy and lets Save pick its ID, so the first profile beside the
 * base gets 0 and the next gets 1; the base profile is saved with ID 999. Tests tap items at x 20
 * for the left zone and at x 150 to select, and check the service side through Device.Received.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using ACtrls;
using Xunit;

namespace GProfile.Tests
{
    /// <summary>
    /// The main page: first run, the profile list, enabling, reordering, deleting, the remote
    /// activate and exit.
    /// </summary>
    public class MainTests : IDisposable
    {
        AppKey key = new AppKey();

        public void Dispose()
        {
            key.Dispose();
        }

        static AProfile Saved(string name, int order = 999)
        {
            AProfile p = new AProfile { Name = name, OrderBy = order };
            p.Save();
            return p;
        }

        [Fact]
        public void FirstRunBuildsTheBaseProfileThroughItsPages()
        {
            using (App app = new App())
            {
                Assert.Equal(Variables.Languages[131], app.Get<ALabel>("lblFirstRunTop").Text);
                Assert.Empty(app.Profiles);
                app.Tap("btnFirstRun");
                Assert.Equal("pAddEdit/sName", app.Page);
                app.Type("txtName", "Home");
                // Taps the right arrow up to ten times, stopping once the OK button is among the
                // subpage's sticky controls. The cap ends the loop if the button never appears.
                for (int i = 0; i < 10 && !app.Pages.CurrentSubpage.Sticky.Contains(app.Get<AButton>("btnOKBig")); i++)
                    app.Tap("btnRightBig");
                app.Tap("btnOKBig");
                Assert.Equal("pMain/sMain", app.Page);
                Assert.True(Device.Received("reload"));
                // The list fills after the reload, so its length is polled.
                app.Until(() => app.Profiles.Length == 1);
                Assert.Equal("Home", app.Profiles[0].Profile.Name);
                // The first-run profile is stored as the base profile, under key 999.
                Assert.Equal("Home", (string)AppKey.Open("999").GetValue("Name"));
            }
        }

        [Fact]
        public void ListShowsProfilesInOrderAndTheActiveOne()
        {
            new AProfile { ID = 999, Name = "Base", OrderBy = 2 }.Save();
            Saved("Work", 1);
            Saved("Night", 0);
            // Work was saved first and got ID 0, so CurrentProfile 0 names Work. The list follows
            // OrderBy: Night 0, Work 1, Base 2.
            AppKey.Open().SetValue("CurrentProfile", 0);
            using (App app = new App())
            {
                Assert.Equal(new[] { "Night", "Work", "Base" }, app.Profiles.Select(p => p.Profile.Name));
                Assert.Equal("Work", app.Get<ALabel>("lblActiveProfile").Text);
            }
        }

        [Fact]
        public void LeftZoneEnablesAndDisablesButNotTheBaseProfile()
        {
            new AProfile { ID = 999, Name = "Base" }.Save();
            Saved("Work", 0);
            using (App app = new App())
            {
                AProfileItem work = app.Profiles.First(p => p.Profile.ID == 0);
                app.Tap(work, 20);
                Assert.Equal("False", AppKey.Open("000").GetValue("Enabled"));
                Assert.True(Device.Received("reload"));
                // A tap at 150 selects the item and leaves Enabled as it was.
                app.Tap(work, 150);
                Assert.Equal("False", AppKey.Open("000").GetValue("Enabled"));
                Assert.True(work.Selected);
                // A tap on the left zone of the base profile leaves it enabled.
                app.Tap(app.Profiles.First(p => p.Profile.ID == 999), 20);
                Assert.Equal("True", AppKey.Open("999").GetValue("Enabled"));
            }
        }

        [Fact]
        public void ListModeReordersByDragAndDeletesAfterAsking()
        {
            new AProfile { ID = 999, Name = "Base", OrderBy = 0 }.Save();
            Saved("Work", 1);
            Saved("Night", 2);
            using (App app = new App())
            {
                app.Menu("list");
                // EditMode is static, so its value outlives this app instance until the OK button
                // below clears it.
                Assert.True(AProfileItem.EditMode);
                AProfileItem night = app.Profiles.First(p => p.Profile.Name == "Night");
                // Night, with ID 1, is dragged from its middle to just below the top of the first
                // item. Its key "001" then holds OrderBy 0, and the items read Night, Base, Work
                // from top to bottom.
                app.Drag(AScale.Scale(150), night.Top + night.Height / 2, AScale.Scale(150), app.Profiles[0].Top + 5);
                Assert.Equal(0, AppKey.Open("001").GetValue("OrderBy"));
                Assert.Equal(new[] { "Night", "Base", "Work" }, app.Profiles.OrderBy(p => p.Top).Select(p => p.Profile.Name));

                App.Answer(DialogResult.No);
                // In list mode the left zone deletes. Answered No, Work's key "000" stays;
                // answered Yes, the key is gone and the list drops to two items.
                app.Tap(app.Profiles.First(p => p.Profile.Name == "Work"), 20);
                Assert.NotNull(AppKey.Open("000"));
                App.Answer(DialogResult.Yes);
                app.Tap(app.Profiles.First(p => p.Profile.Name == "Work"), 20);
                Assert.Null(AppKey.Open("000"));
                app.Until(() => app.Profiles.Length == 2);

                app.Tap("btnOKSBig");
                Assert.False(AProfileItem.EditMode);
                Assert.True(Device.Received("reload"));
            }
        }

        [Fact]
        public void RemoteActivateShowsTheProfileTheServiceMadeCurrent()
        {
            new AProfile { ID = 999, Name = "Base" }.Save();
            Saved("Work", 0);
            using (App app = new App())
            {
                Assert.Equal("Base", app.Get<ALabel>("lblActiveProfile").Text);
                // The current profile is changed in the registry first, so the activate line sent
                // to loopback port 19848 then makes the label show Work.
                AppKey.Open().SetValue("CurrentProfile", 0);
                using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    s.Connect(IPAddress.Loopback, 19848);
                    s.Send(Encoding.UTF8.GetBytes("activate\n"));
                    app.Until(() => app.Get<ALabel>("lblActiveProfile").Text == "Work");
                }
            }
        }

        [Fact]
        public void MenuClosesOnATapBesideItsItemsAndExitClosesTheWindow()
        {
            using (App app = new App())
            {
                app.Tap("btnMenu");
                Assert.True(app.Get<AMenu>("mnuMenu").Visible);
                // A tap at (20,20), beside the menu items, hides the menu without leaving the main
                // page.
                app.Tap(AScale.Scale(20), AScale.Scale(20));
                Assert.False(app.Get<AMenu>("mnuMenu").Visible);
                Assert.Equal("pMain/sMain", app.Page);
                app.Menu("exit");
                Assert.True(app.Form.IsDisposed || !app.Form.Visible);
            }
        }
    }
}

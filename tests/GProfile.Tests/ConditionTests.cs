/*
 * Drives one profile's conditions page through the app's tap and type helpers, then checks both
 * the items on screen and what is written to the registry. The constructor saves a base profile
 * with ID 999 and a profile named Work, then opens Work on its conditions subpage, where every
 * test starts. Add picks a condition kind by its type code in the chooser. SavedCondition taps OK
 * to save the profile and returns the single condition key stored under "000". Dispose closes the
 * app before the key holder and clears RIL_CELL.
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
    /// The conditions page of a profile and the editor of each kind of condition.
    /// </summary>
    public class ConditionTests : IDisposable
    {
        AppKey key = new AppKey();
        App app;

        public ConditionTests()
        {
            new AProfile { ID = 999, Name = "Base" }.Save();
            new AProfile { Name = "Work" }.Save();
            app = new App();
            app.Edit("Work");
            Assert.Equal("pAddEdit/sConditions", app.Page);
        }

        public void Dispose()
        {
            app.Dispose();
            key.Dispose();
            // The cell test sets this variable for the whole process, so it is cleared here to
            // keep it from reaching later tests.
            Environment.SetEnvironmentVariable("RIL_CELL", null);
        }

        AConditionItem[] Items
        {
            // Read again on each access, so it reflects items added or removed since the last
            // read.
            get { return app.Get<ASubPage>("sConditions").Movable.OfType<AConditionItem>().ToArray(); }
        }

        /// <summary>
        /// Opens the chooser and takes the kind of condition with this type code.
        /// </summary>
        void Add(int type)
        {
            app.Tap("btnAdd");
            Assert.Equal("pAddCondition/sAddCondition", app.Page);
            // Single throws unless exactly one item on the current chooser subpage carries this
            // ID.
            app.Tap(app.Pages.CurrentSubpage.Movable.OfType<AAddConditionItem>().Single(i => i.ID == type));
            app.Tap("btnOKBig");
        }

        RegistryKey SavedCondition()
        {
            app.Tap("btnOK");
            // Tapping OK stores the profile under "000". Single requires that key to hold exactly
            // one subkey, so a test must leave just one condition before calling this.
            return AppKey.Open(@"000\" + AppKey.Open("000").GetSubKeyNames().Single());
        }

        [Fact]
        public void ListAddsTogglesMustBeMetAndRemovesAfterAsking()
        {
            app.Tap("btnAdd");
            // Unlike Add, this picks entry 1 of the drop-down before taking item 5, which the next
            // asserts show to be a CACDC condition.
            app.Choose("drpCondition", 1);
            app.Tap(app.Pages.CurrentSubpage.Movable.OfType<AAddConditionItem>().Single(i => i.ID == 5));
            app.Tap("btnOKBig");
            AConditionItem item = Items.Single();
            Assert.IsType<AConditions.CACDC>(item.Condition);
            Assert.False(item.Condition.MustBeMet);
            // A tap 20 pixels into the item toggles MustBeMet without selecting the item; a tap at
            // 150 selects it.
            app.Tap(item, 20);
            Assert.True(item.Condition.MustBeMet);
            Assert.False(item.Selected);
            app.Tap(item, 150);
            Assert.True(item.Selected);

            // When the removal question is answered No, the item stays; with Yes, the retry
            // removes it.
            App.Answer(DialogResult.No);
            app.Tap("btnRemove");
            Assert.Single(Items);
            App.Answer(DialogResult.Yes);
            app.Tap(item, 150);
            app.Tap("btnRemove");
            Assert.Empty(Items);

            // Type 8, saved without changes, keeps MustBeMet off, which is stored as the string
            // "False".
            Add(8);
            RegistryKey k = SavedCondition();
            Assert.Equal(new object[] { 8, "False" }, new[] { k.GetValue("Type"), k.GetValue("MustBeMet") });
        }

        [Fact]
        public void TimeIsSetOnTheBigClockAndNeedsAWeekday()
        {
            Add(0);
            Assert.Equal("pCondTime/sCondTime", app.Page);
            AClock start = app.Get<AClock>("clkStart");
            app.Tap(start);
            Assert.True(start.IsBig);
            // On the big clock, the lower point of the hour column takes the hour to 23 and the
            // upper point takes it from 23 back to 0, so the hour wraps both ways. The upper point
            // of the minute column then raises the minute to 1.
            app.Tap(AScale.Scale(70), AScale.Scale(144));
            Assert.Equal(23, start._Hour);
            app.Tap(AScale.Scale(70), AScale.Scale(48));
            Assert.Equal(0, start._Hour);
            app.Tap(AScale.Scale(70), AScale.Scale(144));
            app.Tap(AScale.Scale(170), AScale.Scale(48));
            Assert.Equal(1, start.Minute);
            // This tap closes the big clock.
            app.Tap(AScale.Scale(120), AScale.Scale(192));
            Assert.False(start.IsBig);

            // With no weekday ticked, OK adds no condition.
            app.Tap("btnOKBig");
            Assert.Empty(Items);
            Add(0);
            app.Tap(start);
            app.Tap(AScale.Scale(70), AScale.Scale(48));
            // A tap at the corner, outside the big clock, also closes it and keeps hour 1 from the
            // raise just before.
            app.Tap(AScale.Scale(5), AScale.Scale(5));
            Assert.False(start.IsBig);
            app.Tap("chkMo");
            app.Tap("btnOKBig");
            app.Tap(Items.Single(), 150);
            app.Tap("btnEdit");
            Assert.Equal("pCondTime/sCondTime", app.Page);
            Assert.Equal(1, app.Get<AClock>("clkStart")._Hour);
            app.Tap("chkTu");
            app.Tap("btnOKBig");
            Assert.True(((AConditions.CTime)Items.Single().Condition).Tu);
            RegistryKey k = SavedCondition();
            // Expected values: type 0, start 1:00, end hour 23, Monday on and Wednesday off.
            // Tuesday is checked on the loaded item above rather than here.
            Assert.Equal(new object[] { 0, 1, 0, 23, "True", "False" }, new[] { k.GetValue("Type"), k.GetValue("StartHour"), k.GetValue("StartMinute"), k.GetValue("EndHour"), k.GetValue("Mo"), k.GetValue("We") });
        }

        [Fact]
        public void AppointmentCategoriesComeFromTheCalendar()
        {
            Add(1);
            Assert.Equal("pCondAppt/sCondApptStatus", app.Page);
            app.Tap("chkStatFree");
            app.Next("sCondApptCat");
            // The category check boxes come from the calendar: exactly Meetings, Personal and
            // Work, compared in sorted order.
            AChkBox[] categories = app.Pages.CurrentSubpage.Movable.OfType<AChkBox>().ToArray();
            Assert.Equal(new[] { "Meetings", "Personal", "Work" }, categories.Select(c => c.Text).OrderBy(t => t));
            app.Tap(categories.Single(c => c.Text == "Work"));
            // Checking Work makes its switch visible, and the switch is then tapped.
            ASwitch work = app.Pages.CurrentSubpage.Movable.OfType<ASwitch>().Single(c => c.Name == "Work");
            Assert.True(work.Visible);
            app.Tap(work);
            app.Tap("btnOKBig");
            app.Tap(Items.Single(), 150);
            app.Tap("btnEdit");
            app.Tap("chkStatBusy");
            app.Tap("btnOKBig");
            RegistryKey k = SavedCondition();
            // StatusFree stays "True" after Busy is also ticked in the edit.
            Assert.Equal(new object[] { 1, "True" }, new[] { k.GetValue("Type"), k.GetValue("StatusFree") });
            Assert.Equal("True", k.OpenSubKey("Categories").GetValue("Work"));
        }

        [Fact]
        public void CellIdIsTheCellTheRadioIsOn()
        {
            // The OK answer is for the question raised by the first OK while RIL_CELL is unset;
            // the page stays on the chooser.
            App.Answer(DialogResult.OK);
            Add(2);
            Assert.Equal("pAddCondition/sAddCondition", app.Page);

            // With RIL_CELL set, the cell page opens and shows this value as the current cell.
            Environment.SetEnvironmentVariable("RIL_CELL", "1234-567-262");
            app.Tap("btnOKBig");
            Assert.Equal("pCondCell/sCondCell", app.Page);
            Assert.Equal("1234-567-262", app.Get<ACellAdd>("txtCurCell").Text);
            // Two taps on the current cell leave exactly one cell item in the list.
            app.Tap("txtCurCell");
            app.Tap("txtCurCell");
            Assert.Single(app.Pages.CurrentSubpage.Movable.OfType<ACellIDItem>());
            app.Tap("btnOKBig");
            RegistryKey k = SavedCondition();
            // The cell is stored as value "000" under CellIDs.
            Assert.Equal("1234-567-262", k.OpenSubKey("CellIDs").GetValue("000"));
        }

        [Fact]
        public void ProgramConditionTakesAProcessOrAWindow()
        {
            Add(3);
            Assert.Equal("pCondProgramWindow/sCondProgramWindow", app.Page);
            // A process name typed on the program-window page comes back as the only item on the
            // program page and is stored under Programs as "True".
            app.Type("txtCondProgramWindowKillProc", "tmail.exe");
            app.Tap("btnOKBig");
            Assert.Equal("pCondProgram/sCondProgram", app.Page);
            Assert.Equal("tmail.exe", app.Pages.CurrentSubpage.Movable.OfType<ACloseItem>().Single().FirstLine);
            app.Tap("btnOKBig");
            RegistryKey k = SavedCondition();
            Assert.Equal("True", k.OpenSubKey("Programs").GetValue("tmail.exe"));
        }
    }
}

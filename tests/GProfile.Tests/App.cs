using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ACtrls;

namespace GProfile.Tests
{
    /// <summary>
    /// The device stand-in (stubs/Device), started once for the test run; it keeps what it
    /// prints.
    /// </summary>
    public static class Device
    {
        static Process process;
        static BlockingCollection<string> lines = new BlockingCollection<string>();

        public static void Start()
        {
            if (process != null)
                return;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "GProfileSvc.exe") + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            // The tests run in their own domain, which is unloaded when the run ends.
            AppDomain.CurrentDomain.DomainUnload += delegate { process.Kill(); };
            Assert(Received("listening on 19846"));
            if (!Directory.Exists("/Windows"))
                Process.Start("ln", "-sfn \"" + Path.Combine(dir, "Windows") + "\" /Windows").WaitForExit();
        }

        static void Assert(bool ok)
        {
            if (!ok)
                throw new Exception("the device stand-in did not start");
        }

        /// <summary>
        /// Waits for a line, dropping the lines before it.
        /// </summary>
        public static bool Received(string line, int ms = 5000)
        {
            string l;
            while (lines.TryTake(out l, ms))
                if (l == line)
                    return true;
            return false;
        }

        public static void Forget()
        {
            string l;
            while (lines.TryTake(out l)) { }
        }
    }

    /// <summary>
    /// The program as Program.Main joins it, driven the way a finger does: taps go through the
    /// form's own mouse handlers, text through its hidden txtInput.
    /// </summary>
    public class App : IDisposable
    {
        public Form Form;
        bool started;
        static BindingFlags all = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public App()
        {
            Device.Start();
            Device.Forget();
            // A new start: the settings as the program has them before it loads any.
            typeof(Variables).TypeInitializer.Invoke(null, null);
            AScale.SetRatio();
            Functions.LoadOptions();
            Functions.LoadLanguage(Variables.Language);
            Form = new frmMain();
            started = true;
            Program.FullScreen(Form);
            Form.Show();
            Until(() => Get<object>("Display") != null && !Get<System.Windows.Forms.Timer>("tmrLoadProfiles").Enabled);
            Settle();
        }

        /// <summary>
        /// Drives another of the program's windows, such as the file browser.
        /// </summary>
        public App(Form form)
        {
            Form = form;
            Until(() => Pages.CurrentSubpage.Movable.Count > 0);
        }

        public T Get<T>(string field)
        {
            return (T)Form.GetType().GetField(field, all).GetValue(Form);
        }

        public AForm Pages { get { return Get<AForm>("frmM"); } }
        public string Page { get { return Pages.CurrentPage.Name + "/" + Pages.CurrentSubpage.Name; } }

        public void Until(Func<bool> done, int ms = 5000)
        {
            Stopwatch w = Stopwatch.StartNew();
            while (!done())
            {
                if (w.ElapsedMilliseconds > ms)
                    throw new TimeoutException("the form did not get there");
                Pump(10);
            }
        }

        public void Pump(int ms)
        {
            Stopwatch w = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(2);
            } while (w.ElapsedMilliseconds < ms);
        }

        /// <summary>
        /// Lets a page slide finish.
        /// </summary>
        public void Settle()
        {
            Pump(30);
            if (started)
                Until(() => !Get<bool>("FadeOut"));
            Pump(30);
        }

        void Mouse(string on, int x, int y)
        {
            typeof(Control).GetMethod(on, all).Invoke(Form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>
        /// Presses and releases a finger on the control, at its centre or at x from its left.
        /// </summary>
        public void Tap(AControl c, int x = -1)
        {
            ScrollTo(c);
            int top = c.Top + (Pages.CurrentSubpage.Movable.Contains(c) ? AForm.MouseMoveTop : 0);
            Tap(c.Left + (x < 0 ? c.Width / 2 : AScale.Scale(x)), top + c.Height / 2);
        }

        public void Tap(string control, int x = -1)
        {
            Tap(Get<AControl>(control), x);
        }

        public void Tap(int x, int y)
        {
            Mouse("OnMouseDown", x, y);
            Pump(10);
            Mouse("OnMouseUp", x, y);
            Settle();
        }

        /// <summary>
        /// Drags a list until the control shows whole in it.
        /// </summary>
        void ScrollTo(AControl c)
        {
            Rectangle area = Pages.CurrentSubpage.MovableRect;
            for (int i = 0; i < 5 && Pages.CurrentSubpage.Movable.Contains(c); i++)
            {
                int top = c.Top + AForm.MouseMoveTop;
                int by = top < area.Top ? area.Top - top : top + c.Height > area.Bottom ? area.Bottom - top - c.Height : 0;
                if (by == 0)
                    return;
                int from = by < 0 ? area.Bottom - 5 : area.Top + 5;
                Drag(area.Right - 5, from, area.Right - 5, from + by);
                Pump(500);
            }
        }

        /// <summary>
        /// Drags the finger from one point to another.
        /// </summary>
        public void Drag(int x, int y, int x2, int y2)
        {
            Mouse("OnMouseDown", x, y);
            for (int i = 1; i <= 5; i++)
            {
                Pump(10);
                Mouse("OnMouseMove", x + (x2 - x) * i / 5, y + (y2 - y) * i / 5);
            }
            Mouse("OnMouseUp", x2, y2);
            Settle();
        }

        /// <summary>
        /// Taps a text field, then types into it.
        /// </summary>
        public void Type(string field, string text)
        {
            Tap(field);
            Get<TextBox>("txtInput").Text = text;
            Pump(20);
        }

        /// <summary>
        /// Opens a drop-down list and taps its item at this index.
        /// </summary>
        public void Choose(string dropDown, int index)
        {
            Tap(dropDown);
            Assert("sDropDown");
            Tap((AControl)Pages.CurrentSubpage.Movable[index]);
        }

        /// <summary>
        /// Goes right through the subpages until this one shows.
        /// </summary>
        public void Next(string subpage)
        {
            for (int i = 0; i < 12 && Pages.CurrentSubpage.Name != subpage; i++)
                Tap(Pages.CurrentSubpage.Sticky.Contains(Get<AControl>("btnRight")) ? "btnRight" : "btnRightBig");
            Assert(subpage);
        }

        void Assert(string subpage)
        {
            if (Pages.CurrentSubpage.Name != subpage)
                throw new Exception("on " + Page + ", not on " + subpage);
        }

        /// <summary>
        /// Selects the profile and opens it from the menu.
        /// </summary>
        public void Edit(string name)
        {
            Tap(Profiles.First(p => p.Profile.Name == name), 150);
            Menu("edit");
        }

        /// <summary>
        /// Opens the main menu and taps the item with this key.
        /// </summary>
        public void Menu(string key)
        {
            Tap("btnMenu");
            AMenu menu = Get<AMenu>("mnuMenu");
            int i = menu.Items.Cast<string>().ToList().FindIndex(s => s.EndsWith("|" + key));
            Tap(AScale.Scale(AScale.FullWidth() - 80), AScale.Scale(AScale.FullHeight() - 44 - (menu.Items.Count - i) * 30 + 15));
        }

        static System.Collections.Generic.Queue<Tuple<DialogResult?, Action<Form>>> answers = new System.Collections.Generic.Queue<Tuple<DialogResult?, Action<Form>>>();
        static System.Windows.Forms.Timer answering;
        static Form answered;

        /// <summary>
        /// Answers the next message box or dialog (a form shown modally) with this result,
        /// after letting the test look at it; answers are given in the order they are queued.
        /// </summary>
        public static void Answer(DialogResult? result, Action<Form> look = null)
        {
            answers.Enqueue(Tuple.Create(result, look));
            StartAnswering();
        }

        /// <summary>
        /// A timer busy with one answer does not tick again, so each answer gets a new one: a
        /// dialog opened from within an answer is answered too.
        /// </summary>
        static void StartAnswering()
        {
            if (answering != null || answers.Count == 0)
                return;
            answering = new System.Windows.Forms.Timer { Interval = 100 };
            answering.Tick += delegate (object sender, EventArgs e)
            {
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
                if (f == null || f == answered)
                    return;
                answered = f;
                Tuple<DialogResult?, Action<Form>> a = answers.Dequeue();
                ((System.Windows.Forms.Timer)sender).Dispose();
                answering = null;
                StartAnswering();
                if (a.Item2 != null)
                    a.Item2(f);
                if (a.Item1 != null)
                    f.DialogResult = a.Item1.Value;
            };
            answering.Start();
        }

        /// <summary>
        /// The profile items of the main list.
        /// </summary>
        public AProfileItem[] Profiles
        {
            get { return Get<ASubPage>("sMain").Movable.OfType<AProfileItem>().ToArray(); }
        }

        public void Dispose()
        {
            if (!started)
                return;
            answers.Clear();
            if (answering != null)
                answering.Dispose();
            answering = null;
            foreach (System.Reflection.FieldInfo f in typeof(frmMain).GetFields(all).Where(f => f.FieldType == typeof(System.Windows.Forms.Timer)))
                ((System.Windows.Forms.Timer)f.GetValue(Form)).Enabled = false;
            Get<GProfileSvc.ANetworkServer>("Server").Close();
            Form.Close();
            Pump(50);
            Form.Dispose();
            AProfileItem.EditMode = false;
            AForm.MouseMoveTop = 0;
        }
    }
}

// Stand-ins for the Windows Mobile managed libraries (Microsoft.WindowsCE.Forms,
// Microsoft.WindowsMobile.PocketOutlook, Microsoft.WindowsMobile.Forms): the soft keyboard, the
// Pocket Outlook store and its contact chooser. The store lives in the registry under
// HKCU\Software\PocketOutlook: Contacts\<n> holds Name and one value a phone number (value name =
// kind), Appointments\<n> holds Subject and Categories.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Microsoft.WindowsCE.Forms
{
    /// <summary>
    /// The soft keyboard: it covers the foot of the screen while enabled.
    /// </summary>
    public class InputPanel
    {
        bool enabled;

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Always a fixed 80-pixel strip across the foot of the primary screen, enabled or not,
        /// unlike the Windows Mobile InputPanel, whose Bounds follow the keyboard actually in use.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                Rectangle s = Screen.PrimaryScreen.Bounds;
                return new Rectangle(0, s.Height - 80, s.Width, 80);
            }
        }
    }
}

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public enum ContactProperty
    {
        AllPhone = 0x1800001F
    }

    public class Contact
    {
        public string Name;
        /// <summary>
        /// "kind: number" for each of the contact's phone numbers.
        /// </summary>
        public string[] Numbers;

        public override string ToString()
        {
            return Name;
        }

        public static Contact[] All()
        {
            ArrayList l = new ArrayList();
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\PocketOutlook\Contacts"))
            {
                if (k != null)
                    foreach (string id in k.GetSubKeyNames())
                        using (RegistryKey c = k.OpenSubKey(id))
                        {
                            ArrayList n = new ArrayList();
                            foreach (string kind in c.GetValueNames())
                                if (kind != "Name")
                                    n.Add(kind + ": " + c.GetValue(kind));
                            l.Add(new Contact { Name = (string)c.GetValue("Name", id), Numbers = (string[])n.ToArray(typeof(string)) });
                        }
            }
            return (Contact[])l.ToArray(typeof(Contact));
        }
    }

    public class Appointment
    {
        public string Subject = "";
        public string Categories = "";
    }

    public class PimItemCollection : IEnumerable, IDisposable
    {
        protected ArrayList items = new ArrayList();

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
            items.Clear();
        }
    }

    public class AppointmentCollection : PimItemCollection
    {
        /// <summary>
        /// The stand-in keeps every appointment; its callers check the items themselves.
        /// </summary>
        public AppointmentCollection Restrict(string restriction)
        {
            AppointmentCollection c = new AppointmentCollection();
            c.items.AddRange(items);
            return c;
        }

        internal static AppointmentCollection Load()
        {
            AppointmentCollection c = new AppointmentCollection();
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\PocketOutlook\Appointments"))
            {
                if (k != null)
                    foreach (string n in k.GetSubKeyNames())
                        using (RegistryKey a = k.OpenSubKey(n))
                            c.items.Add(new Appointment { Subject = (string)a.GetValue("Subject", ""), Categories = (string)a.GetValue("Categories", "") });
            }
            return c;
        }
    }

    public class AppointmentFolder
    {
        public AppointmentCollection Items = AppointmentCollection.Load();
    }

    public class OutlookSession : IDisposable
    {
        public AppointmentFolder Appointments = new AppointmentFolder();

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.WindowsMobile.Forms
{
    using Microsoft.WindowsMobile.PocketOutlook;

    /// <summary>
    /// Lists the contacts, or with ChoosePropertyOnly the phone numbers of SelectedContact, and
    /// gives back the one the user picks.
    /// </summary>
    public class ChooseContactDialog
    {
        public Form Owner;
        /// <summary>
        /// Never read: when ChoosePropertyOnly is false the dialog stops at the contact whether or
        /// not this is set, unlike Windows Mobile, where without it the user goes on to pick one of
        /// the contact's properties.
        /// </summary>
        public bool ChooseContactOnly;
        public bool ChoosePropertyOnly;
        /// <summary>
        /// Ignored, so every stored contact is listed, unlike the Windows Mobile dialog, which
        /// leaves out contacts that lack the required properties.
        /// </summary>
        public ContactProperty[] RequiredProperties;
        public Contact SelectedContact;
        public string SelectedPropertyValue;

        public DialogResult ShowDialog()
        {
            Form f = new Form { Text = ChoosePropertyOnly ? "Choose a number" : "Choose a contact", Name = "ChooseContactDialog", StartPosition = FormStartPosition.Manual };
            ListBox list = new ListBox { Dock = DockStyle.Fill, Name = "list" };
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK, Name = "ok" };
            Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel, Name = "cancel" };
            if (ChoosePropertyOnly)
                list.Items.AddRange(SelectedContact == null ? new string[0] : SelectedContact.Numbers);
            else
                list.Items.AddRange(Contact.All());
            f.Controls.Add(list);
            f.Controls.Add(ok);
            f.Controls.Add(cancel);
            f.AcceptButton = ok;
            f.CancelButton = cancel;
            list.DoubleClick += delegate { f.DialogResult = DialogResult.OK; };
            if (Owner != null)
                f.Bounds = Owner.Bounds;
            DialogResult r = f.ShowDialog(Owner);
            if (r == DialogResult.OK && list.SelectedItem == null)
                r = DialogResult.Cancel;
            if (r == DialogResult.OK)
            {
                if (ChoosePropertyOnly)
                {
                    string s = (string)list.SelectedItem;
                    SelectedPropertyValue = s.Substring(s.IndexOf(": ") + 2);
                }
                else
                    SelectedContact = (Contact)list.SelectedItem;
            }
            f.Dispose();
            return r;
        }

        /// <summary>
        /// Each ShowDialog disposes its own form, so nothing is held here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

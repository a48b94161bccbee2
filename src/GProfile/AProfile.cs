/*
 * Holds one profile's settings and stores them in the current user's registry, in a subkey named
 * by the profile ID as three digits. Load reads that subkey back. Booleans are stored as
 * "True"/"False" strings and integers as numbers. The Programs, Close, Notifications and
 * CallFilterList subkeys hold lists, and any other subkey goes to AConditions.Load. Save assigns
 * an ID when it is negative, deletes the profile's subkeys, rewrites every value and list, then
 * has each condition save itself under the same ID. SaveEnabled and SaveOrder rewrite single
 * values of a profile that is already saved, and CompareTo sorts profiles by OrderBy.
 */
using System;
using System.Collections;
using Microsoft.Win32;

namespace GProfile	{
	public class AProfile: IComparable {
		#region properties
		public override string ToString() {return this.Name;}

		/// <summary>
		/// -1 marks a profile that was never saved; Save replaces it with the next free number. 999
		/// is skipped when numbers are assigned, and SecondLine shows its own text for it.
		/// </summary>
		public int	ID = -1;
		public string PINOverride = "";
		public ADate Changed = new ADate();
		/// <summary>
		/// Only used for sorting through CompareTo; a profile with the default sorts after any
		/// profile with a lower value.
		/// </summary>
		public int OrderBy = 999;
		public bool Enabled = true;
		public ArrayList Conditions = new ArrayList();
		public string	Name = Variables.Languages[15];
		public string	Icon = "0";
		public int	Volume = 3;
		public int	SysVolume = 60;
		public int	RingVolume = 3;
		public bool	CallFilteringActive = false;

		public bool	Wifi = false;
		public bool	tWifi = false;
		public bool	Bluetooth = false;
		public bool	tBluetooth = false;
		public bool	BluetoothVisible = false;
		public bool	Phone = false;
		public bool	tPhone = false;
		public bool	Data = false;
		public bool	tData = false;

		#region program object
		public class EProgram {
			public int Index = -1;
			public string Name = "";
			public string Arguments = "";
		}
		#endregion
		public ArrayList Programs = new ArrayList();

		#region close object
		public  class EClose {
			public int Index = -1;
			public string Name = "";
			public bool MustBeForeground = true;
			public bool IsWindowName = false;
		}
		#endregion
		public ArrayList Close = new ArrayList();

		public bool SMS = false;
		public bool MMS = false;
		public bool EMails = false;
		public bool Calls = false;
		public int RemindEvery = 0;
		public bool RemindSound = false;
		public string RemindSoundFile = "";
		public bool RemindVibrate = false;
		/// <summary>
		/// Maps the stored choice index to seconds, for example RemindEvery 4 gives 180. An index
		/// outside 0 to 11 falls back to 60.
		/// </summary>
		public int RemindEverySecs {
			get {
				if (this.RemindEvery == 0) return 10;
				else if (this.RemindEvery == 1) return 30;
				else if (this.RemindEvery == 2) return 60;
				else if (this.RemindEvery == 3) return 120;
				else if (this.RemindEvery == 4) return 180;
				else if (this.RemindEvery == 5) return 300;
				else if (this.RemindEvery == 6) return 600;
				else if (this.RemindEvery == 7) return 900;
				else if (this.RemindEvery == 8) return 1800;
				else if (this.RemindEvery == 9) return 2700;
				else if (this.RemindEvery == 10) return 3600;
				else if (this.RemindEvery == 11) return 7200;
				return 60;
			}
		}

		public ArrayList Notifications = new ArrayList();

		public class ENotification {
			public bool Valid = false;
			public string ID = "";
			public string Name = "";
			public bool IsNotification = false;
			public int Duration = 0;
			public string Wave = "";
			public string Script = "";
			public string Sound = "";
			/// <summary>
			/// A bit set from 0 to 15, clamped to that range by GetReg and ParseReg: 1 play sound,
			/// 2 vibration, 4 flashlight, 8 message.
			/// </summary>
			public int Options = 0;

			#region parsing options
			/// <summary>
			/// Removes the higher bits by subtraction, then tests bit 2. For example, Options 6
			/// becomes 6-4=2, so this is true; PlaySound gives 0 (false), Flashlight true and
			/// Message false.
			/// </summary>
			public bool Vibration {
				get {
					int i = this.Options;
					if (i >= 8) i-=8;
					if (i >= 4) i-=4;
					if (i >= 2) return true;
					return false;
				}
			}
			public bool PlaySound {
				get {
					int i = this.Options;
					if (i >= 8) i-=8;
					if (i >= 4) i-=4;
					if (i >= 2) i-=2;
					if (i >= 1) return true;
					return false;
				}
			}
			public bool Flashlight {
				get {
					int i = this.Options;
					if (i >= 8) i-=8;
					if (i >= 4) return true;
					return false;
				}
			}
			public bool Message {
				get {
					if (this.Options >= 8) return true;
					return false;
				}
			}
			#endregion
			/// <summary>
			/// Any Script text not in the list gives 6.
			/// </summary>
			public int ScriptInt {
				get {
					if (this.Script=="apw3r") return 0;
					else if (this.Script == "c50apw3c150r") return 1;
					else if (this.Script == "p") return 2;
					else if (this.Script == "av3w3r") return 3;
					else if (this.Script == "av0pw3r") return 4;
					else if (this.Script == "v3w3apw3r") return 5;
					else return 6;
				}
			}
			/// <summary>
			/// Joins the fields with NUL characters in the order ParseReg reads them. ID is left
			/// out because Save uses it as the registry value name. This call also clamps Options
			/// in place.
			/// </summary>
			public string GetReg() {
				if (this.Options > 15) this.Options = 15;
				else if (this.Options < 0) this.Options = 0;
				string o = "{0}\0{1}\0{2}\0{3}\0{4}\0{5}\0{6}";
				return string.Format(o,
					this.Name,
					this.IsNotification.ToString(),
					this.Duration.ToString(),
					this.Options.ToString(),
					this.Wave,
					this.Script,
					this.Sound);
			}
			/// <summary>
			/// Blank input returns an object whose Valid is false, which Load skips. Other input
			/// must have at least seven NUL-separated fields, with a boolean text second and
			/// integers third and fourth, or the conversion or indexing throws.
			/// </summary>
			public static ENotification ParseReg(string ID, string s) {
				ENotification e = new ENotification();
				if (s.Trim().Length < 1) return e;
				string [] o = s.Split('\0');
				e.ID = ID;
				e.Name = o[0];
				e.IsNotification = Convert.ToBoolean(o[1]);
				e.Duration = Convert.ToInt32(o[2]);
				e.Options = Convert.ToInt32(o[3]);
				if (e.Options > 15) e.Options = 15;
				else if (e.Options < 0) e.Options = 0;
				e.Wave = o[4];
				e.Script = o[5];
				e.Sound = o[6];
				e.Valid = true;
				return e;
			}
		}
		#region CallFilter List Object
		public class EContact {
			public int Index = -1;
			public string Number = "";
			public string Name = "";
			/// <summary>
			/// True only when Number is not empty and matches Name, such as an entry saved under
			/// its own number.
			/// </summary>
			public bool AllNumbers {
				get {
					return (this.Number.Length > 0 && this.Number == this.Name);
				}
			}
		}
		#endregion
		public int CallFilter = 0;
		public ArrayList CallFilterListNr = new ArrayList();

		public bool PowerManagement = false;
		public int OnBattery = 0;
		public int OnAC = 0;
		public bool AutoBacklight = false;
		#endregion

		#region methods
		/// <summary>
		/// Builds the list subtitle: a fixed text for ID 999, another for no conditions, and a
		/// count substituted into "|CONDITIONS|" when there are several. A single condition shows
		/// its own text.
		/// </summary>
		public string SecondLine() {
			if (this.ID == 999) return Variables.Languages[106];
			if (this.Conditions.Count < 1) return Variables.Languages[95];
			if (this.Conditions.Count > 1)
				return Variables.Languages[96].Replace("|CONDITIONS|", this.Conditions.Count.ToString());
			return ((AConditions)this.Conditions[0]).ToString();
		}
		/// <summary>
		/// Removes the whole profile subkey, including conditions and lists. For example, ID 7
		/// deletes "007". Nothing happens when the parent key is missing.
		/// </summary>
		public void Delete() {
			RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\syvarel\G-Profile_v1", true);
			if(	k != null ) {
				k.DeleteSubKeyTree(this.ID.ToString("000"));
				k.Flush();
				k.Close();
			}
		}
		/// <summary>
		/// Path is the profile subkey name and also becomes ID, so it must be numeric. Conditions
		/// and lists are appended, so this expects a fresh object. If the key is missing, every
		/// field keeps its default.
		/// </summary>
		public virtual void Load(string Path) {
			RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\syvarel\G-Profile_v1\" + Path, false);
			if(	k != null ) {
				// Names are sorted, so conditions come back in the order they were saved.
				string[] names = k.GetSubKeyNames();
				Array.Sort(names);
				foreach (string s in names) {
					if (s.ToLower() != "programs" &&
						s.ToLower() != "close" &&
						s.ToLower() != "notifications" &&
						s.ToLower() != "callfilterlist"
						)
						this.Conditions.Add(AConditions.Load(Path + @"\" + s));
				}

				// The integer casts below need DWORD values, which Save writes through SetValue
				// with an int.
				this.ID = Convert.ToInt32(Path);
				this.Changed.FromString((string) k.GetValue("Changed", "1970-1-1-0-0-0"));
				this.OrderBy = (int) k.GetValue("OrderBy", this.OrderBy);
				this.Enabled = Convert.ToBoolean( (string)k.GetValue("Enabled", this.Enabled.ToString()));
				this.Name = (string) k.GetValue("Name", this.Name);
				this.Icon = (string) k.GetValue("Icon", this.Icon);
				this.Volume = (int) k.GetValue("Volume", this.Volume);
				this.SysVolume = (int) k.GetValue("SysVolume", this.SysVolume);
				this.RingVolume = (int) k.GetValue("RingVolume", this.RingVolume);

				this.Wifi = Convert.ToBoolean( (string)k.GetValue("Wifi", this.Wifi.ToString()));
				this.tWifi = Convert.ToBoolean( (string)k.GetValue("tWifi", this.tWifi.ToString()));
				this.Bluetooth = Convert.ToBoolean( (string)k.GetValue("Bluetooth", this.Bluetooth.ToString()));
				this.tBluetooth = Convert.ToBoolean( (string)k.GetValue("tBluetooth", this.tBluetooth.ToString()));
				this.BluetoothVisible = Convert.ToBoolean( (string)k.GetValue("BluetoothVisible", this.BluetoothVisible.ToString()));
				this.Phone = Convert.ToBoolean( (string)k.GetValue("Phone", this.Phone.ToString()));
				this.tPhone = Convert.ToBoolean( (string)k.GetValue("tPhone", this.tPhone.ToString()));
				this.Data = Convert.ToBoolean( (string)k.GetValue("Data", this.Data.ToString()));
				this.tData = Convert.ToBoolean( (string)k.GetValue("tData", this.tData.ToString()));

				RegistryKey k2 = k.OpenSubKey(@"Programs", false);
				if(k2 != null) {
					// Value names "000", "001" and so on come from Save, so sorting restores the
					// saved order.
					string[] programs = k2.GetValueNames();
					Array.Sort(programs);
					foreach (string s in programs) {
						string s1 = (string)k2.GetValue(s, "");
						if (s1.Trim().Length > 0) {
							EProgram p = new EProgram();
							// The text must contain the "|" that Save writes. Arguments stay empty
							// when nothing follows it.
							p.Name = s1.Substring(0, s1.IndexOf("|"));
							if (s1.IndexOf("|") + 1 < s1.Length)
								p.Arguments = s1.Substring(s1.IndexOf("|") + 1);
							this.Programs.Add(p);
						}
					}
					k2.Close();
				}
				k2 = k.OpenSubKey(@"Close", false);
				if(k2 != null) {
					// Each value name is the process or window name, and its data holds
					// IsWindowName.
					foreach (string s1 in k2.GetValueNames()) {
						EClose c = new EClose();
						c.Name = s1;
						c.IsWindowName = Convert.ToBoolean((string)k2.GetValue(s1, "False"));
						this.Close.Add(c);
					}
					k2.Close();
				}
				this.SMS = Convert.ToBoolean( (string)k.GetValue("SMS", this.SMS.ToString()));
				this.MMS = Convert.ToBoolean( (string)k.GetValue("MMS", this.MMS.ToString()));
				this.EMails = Convert.ToBoolean( (string)k.GetValue("EMails", this.EMails.ToString()));
				this.Calls = Convert.ToBoolean( (string)k.GetValue("Calls", this.Calls.ToString()));
				this.RemindEvery = (int) k.GetValue("RemindEvery", this.RemindEvery);
				this.RemindSound = Convert.ToBoolean( (string)k.GetValue("RemindSound", this.RemindSound.ToString()));
				this.RemindSoundFile = (string)k.GetValue("RemindSoundFile", this.RemindSoundFile);
				this.RemindVibrate = Convert.ToBoolean( (string)k.GetValue("RemindVibrate", this.RemindVibrate.ToString()));
				k2 = k.OpenSubKey("Notifications", false);
				if(k2 != null) {
					foreach (string s1 in k2.GetValueNames()) {
						ENotification n = ENotification.ParseReg(s1, (string)k2.GetValue(s1, ""));
						if (n.Valid) this.Notifications.Add(n);
					}
					k2.Close();
				}
				// CallFilter is read before the list; entries with an empty number are dropped.
				this.CallFilter = (int) k.GetValue("CallFilter", this.CallFilter);
				k2 = k.OpenSubKey("CallFilterList", false);
				if(k2 != null) {
					foreach (string s1 in k2.GetValueNames()) {
						EContact cf = new EContact();
						cf.Number = (string)k2.GetValue(s1, "");
						// The value name becomes the contact name, so a name that Save numbered,
						// such as "Mom 2", comes back with the number.
						cf.Name = s1;
						if (cf.Number.Length > 0)
							this.CallFilterListNr.Add(cf);
					}
					k2.Close();
				}
				this.PowerManagement = Convert.ToBoolean( (string)k.GetValue("PowerManagement", this.PowerManagement.ToString()));
				this.OnBattery = (int)k.GetValue("OnBattery", this.OnBattery);
				this.OnAC = (int)k.GetValue("OnAC", this.OnAC);
				this.AutoBacklight = Convert.ToBoolean( (string)k.GetValue("AutoBacklight", this.AutoBacklight.ToString()));
				k.Close();


			}
		}
		/// <summary>
		/// Only updates a profile whose subkey exists, and stamps Changed. SaveOrder below writes
		/// only OrderBy and leaves Changed alone.
		/// </summary>
		public void SaveEnabled() {
			RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\syvarel\G-Profile_v1\" + this.ID.ToString("000"), true);
			if(	k != null ) {
				this.Changed.Date = System.DateTime.Now;
				k.SetValue("Changed", this.Changed.ToString());
				k.SetValue("Enabled", this.Enabled.ToString());
				k.Flush();
				k.Close();
			}
		}
		public void SaveOrder() {
			RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\syvarel\G-Profile_v1\" + this.ID.ToString("000"), true);
			if(	k != null ) {
				k.SetValue("OrderBy", this.OrderBy);
				k.Flush();
				k.Close();
			}
		}
		public void Save() {
			// If the key path is missing, each level is created in turn before the key is reopened
			// for writing.
			RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\syvarel\G-Profile_v1", true);
			if(k == null) {
				k = Registry.CurrentUser.OpenSubKey(@"Software", true);
				k.CreateSubKey("syvarel").Close();
				k.Flush();
				k.Close();
				k = Registry.CurrentUser.OpenSubKey(@"Software\syvarel", true);
				k.CreateSubKey("G-Profile_v1").Close();
				k.Flush();
				k.Close();
				k = Registry.CurrentUser.OpenSubKey(@"Software\syvarel\G-Profile_v1", true);
			}
			if(	k != null ) {
				// Takes the largest numeric subkey name other than 999 and adds one. Non-numeric
				// names count as -1. For example, "000", "003" and "999" give ID 4, and an empty
				// key gives 0.
				if (this.ID < 0) {
					int i = -1;
					foreach (string s in k.GetSubKeyNames()) {
						int j = -1;
						try {
							j = Convert.ToInt32(s);
						} catch {
							j = -1;
						}

						if (j != 999 && j > i) i = j;
					}
					this.ID = i + 1;
				}
				// Opens the profile subkey, or creates it if it does not exist yet.
				RegistryKey k2 = k.CreateSubKey(this.ID.ToString("000"));
				k.Flush();
				k.Close();
				if (k2 != null) {
					// All subkeys are deleted first, so removed conditions and list items do not
					// come back on Load. A list with no entries then leaves no subkey, which Load
					// treats as empty.
					foreach (string s in k2.GetSubKeyNames()) {
						try {
							k2.DeleteSubKeyTree(s);
						} catch {
						}
					}
					this.Changed.Date = System.DateTime.Now;
					k2.SetValue("Changed", this.Changed.ToString());
					k2.SetValue("OrderBy", this.OrderBy);
					k2.SetValue("Enabled", this.Enabled.ToString());

					k2.SetValue("Name", this.Name);
					k2.SetValue("Icon", this.Icon);
					k2.SetValue("Volume", this.Volume);
					k2.SetValue("SysVolume", this.SysVolume);
					k2.SetValue("RingVolume", this.RingVolume);

					k2.SetValue("Wifi", this.Wifi.ToString());
					k2.SetValue("tWifi", this.tWifi.ToString());
					k2.SetValue("Bluetooth", this.Bluetooth.ToString());
					k2.SetValue("tBluetooth", this.tBluetooth.ToString());
					k2.SetValue("BluetoothVisible", this.BluetoothVisible.ToString());
					k2.SetValue("Phone", this.Phone.ToString());
					k2.SetValue("tPhone", this.tPhone.ToString());
					k2.SetValue("Data", this.Data.ToString());
					k2.SetValue("tData", this.tData.ToString());

					if (this.Programs.Count > 0) {
						RegistryKey k3 = k2.CreateSubKey("Programs");
						if (k3 != null) {
							int i = 0;
							// The zero-padded counter keeps string sorting in list order for up to
							// 1000 entries.
							foreach (EProgram p in this.Programs) {
								k3.SetValue(i.ToString("000"), p.Name.Trim() + "|" + p.Arguments.Trim());
								i++;
							}
							k3.Flush();
							k3.Close();
						}
					}

					if (this.Close.Count > 0) {
						RegistryKey k3 = k2.CreateSubKey("Close");
						if (k3 != null) {
							foreach (EClose c in this.Close) {
								k3.SetValue(c.Name, c.IsWindowName.ToString());
							}
							k3.Flush();
							k3.Close();
						}
					}
					k2.SetValue("SMS", this.SMS.ToString());
					k2.SetValue("MMS", this.MMS.ToString());
					k2.SetValue("EMails", this.EMails.ToString());
					k2.SetValue("Calls", this.Calls.ToString());
					k2.SetValue("RemindEvery", this.RemindEvery);
					k2.SetValue("RemindSound", this.RemindSound.ToString());
					k2.SetValue("RemindSoundFile", this.RemindSoundFile);
					k2.SetValue("RemindVibrate", this.RemindVibrate.ToString());

					if (this.Notifications.Count > 0) {
						RegistryKey k3 = k2.CreateSubKey("Notifications");
						if (k3 != null) {
							foreach (ENotification n in this.Notifications) {
								// Notifications are keyed by their ID, so two entries with the
								// same ID leave only the last one.
								k3.SetValue(n.ID, n.GetReg());
							}
							k3.Flush();
							k3.Close();
						}
					}
					k2.SetValue("CallFilter", this.CallFilter);
					if (this.CallFilterListNr.Count > 0) {
						RegistryKey k3 = k2.CreateSubKey("CallFilterList");
						if (k3 != null) {
							foreach (EContact c in this.CallFilterListNr) {
								// The name is the value name: a repeated name gets a number, so no entry overwrites another.
								string n = c.Name;
								// For example, a third "A" checks "A" and "A 2" before it is
								// stored as "A 3".
								for (int i = 2; k3.GetValue(n) != null; i++) n = c.Name + " " + i;
								k3.SetValue(n, c.Number);
							}
							k3.Flush();
							k3.Close();
						}
					}
					k2.SetValue("PowerManagement", this.PowerManagement.ToString());
					k2.SetValue("OnBattery", this.OnBattery);
					k2.SetValue("OnAC", this.OnAC);
					k2.SetValue("AutoBacklight", this.AutoBacklight.ToString());
					
					k2.Flush();
					k2.Close();

					// Conditions are written after the profile values, into subkeys of the same
					// three-digit ID.
					if (this.Conditions.Count > 0) {
						foreach (AConditions c in this.Conditions) {
							c.Save(this.ID.ToString("000"));
						}
					}
				}
			}
		}

		#region implement IComparable
		/// <summary>
		/// Orders by OrderBy alone, so equal values compare as 0. Anything that is not an AProfile,
		/// including null, throws.
		/// </summary>
		public int CompareTo(object obj) {
			if(obj is AProfile) {
				AProfile temp = (AProfile)obj;
				return this.OrderBy.CompareTo(temp.OrderBy);
			}
			throw new ArgumentException("object is not valid");
		}
		#endregion

		public enum EVolume {
			Normal,		// 0
			Muted,		// 1
			Vibration,	// 2
			NoChange	// 3
		}
		#endregion
	}
}

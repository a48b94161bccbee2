/*
 * Defines condition types that are persisted as numbered registry subkeys under the current user's
 * application key. AConditions is the base class, and its nested subclasses each add their own
 * settings. Save writes the shared MustBeMet flag, an integer Type code and any subclass fields.
 * Load reads the Type code back and rebuilds the matching subclass. Booleans travel as
 * "True"/"False" strings and numbers as DWORDs, so the two methods must stay in step on value
 * names, kinds and type codes. CTime also works out the next start and end times of its weekly
 * window from the current clock.
 */
namespace GProfile
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using Microsoft.Win32;

	/// <summary>
	/// Base condition; a plain instance also stands for a key that was missing or had an unknown
	/// Type code when loaded.
	/// </summary>
	public class AConditions
	{
		/// <summary>
		/// Written as a string by Save. Load falls back to true when the value is absent.
		/// </summary>
		public bool MustBeMet = true;

		/// <summary>
		/// Base default gives no extra line of text; none of the subclasses here override it.
		/// </summary>
		public virtual string SecondLine()
		{
			return "";
		}

		/// <summary>
		/// Base default never fires; none of the subclasses here override it.
		/// </summary>
		public virtual bool ConditionFires()
		{
			return false;
		}

		/// <summary>
		/// Path is a profile key relative to the application key. Each call appends a new condition
		/// subkey rather than updating an existing one, and nothing is written if the profile key
		/// does not exist.
		/// </summary>
		public void Save ( string Path )
		{
			RegistryKey profile_key;
			RegistryKey condition_key;
			RegistryKey names_key;

			// Opened writable because a child key is created under it.
			profile_key = Registry.CurrentUser.OpenSubKey ( "Software\\syvarel\\G-Profile_v1\\" + Path, true );

			if (profile_key != null)
			{
				int i_var;

				// Starting at -1 makes an empty profile yield id 0.
				int highest_id = -1;

				foreach ( string key_name in profile_key.GetSubKeyNames() )
				{
					i_var = -1;

					// Subkey names that are not integers map to -1, so they never raise the
					// maximum.
					try 
					{
						i_var = Convert.ToInt32 ( key_name );
					} 
					catch 
					{
						i_var = -1;
					}

					if (i_var > highest_id)
						highest_id = i_var;
				}

				// With subkeys "000", "001" and "005", the highest is 5 and the new key is "006".
				highest_id++;

				// The three-digit padding keeps the names in order when sorted as text; ids of
				// 1000 and up simply grow longer.
				condition_key = profile_key.CreateSubKey ( highest_id.ToString ("000") );
				// Stored as a string so that Load can parse it with Convert.ToBoolean.
				condition_key.SetValue ("MustBeMet", MustBeMet.ToString() );

				// The parent key is closed here, but condition_key is its own handle and is
				// written to and closed below.
				profile_key.Flush ();
				profile_key.Close ();

				if (condition_key != null)
				{
					// The Type codes 0–8 chosen here must match the ctype branches in Load. A
					// plain AConditions writes no Type, and Load's default of 0 then rebuilds it
					// as a CTime.
					if (this is CTime)
					{
						condition_key.SetValue ( "Type", 0 );
						condition_key.SetValue ( "StartHour", ((CTime)this).StartHour );
						condition_key.SetValue ( "StartMinute", ((CTime)this).StartMinute );
						condition_key.SetValue ( "EndHour", ((CTime)this).EndHour );
						condition_key.SetValue ( "EndMinute", ((CTime)this).EndMinute );
						condition_key.SetValue ( "Mo", ((CTime)this).Mo.ToString() );
						condition_key.SetValue ( "Tu", ((CTime)this).Tu.ToString() );
						condition_key.SetValue ( "We", ((CTime)this).We.ToString() );
						condition_key.SetValue ( "Th", ((CTime)this).Th.ToString() );
						condition_key.SetValue ( "Fr", ((CTime)this).Fr.ToString() );
						condition_key.SetValue ( "Sa", ((CTime)this).Sa.ToString() );
						condition_key.SetValue ( "Su", ((CTime)this).Su.ToString() );
					}
					else if (this is CAppt)
					{
						condition_key.SetValue ( "Type", 1 );
						condition_key.SetValue ( "StartMinutes", ((CAppt)this).StartMinutes );
						condition_key.SetValue ( "EndMinutes", ((CAppt)this).EndMinutes );

						condition_key.SetValue ( "StatusFree", ((CAppt)this).StatusFree.ToString() );
						condition_key.SetValue ( "StatusTentative", ((CAppt)this).StatusTentative.ToString() );
						condition_key.SetValue ( "StatusBusy", ((CAppt)this).StatusBusy.ToString() );
						condition_key.SetValue ( "StatusOOF", ((CAppt)this).StatusOOF.ToString() );
						condition_key.SetValue ( "tStatusFree", ((CAppt)this).tStatusFree.ToString() );
						condition_key.SetValue ( "tStatusTentative", ((CAppt)this).tStatusTentative.ToString() );
						condition_key.SetValue ( "tStatusBusy", ((CAppt)this).tStatusBusy.ToString() );
						condition_key.SetValue ( "tStatusOOF", ((CAppt)this).tStatusOOF.ToString() );

						condition_key.SetValue ( "SensNormal", ((CAppt)this).SensNormal.ToString() );
						condition_key.SetValue ( "SensPersonal", ((CAppt)this).SensPersonal.ToString() );
						condition_key.SetValue ( "SensPrivate", ((CAppt)this).SensPrivate.ToString() );
						condition_key.SetValue ( "SensConfidential", ((CAppt)this).SensConfidential.ToString() );
						condition_key.SetValue ( "tSensNormal", ((CAppt)this).tSensNormal.ToString() );
						condition_key.SetValue ( "tSensPersonal", ((CAppt)this).tSensPersonal.ToString() );
						condition_key.SetValue ( "tSensPrivate", ((CAppt)this).tSensPrivate.ToString() );
						condition_key.SetValue ( "tSensConfidential", ((CAppt)this).tSensConfidential.ToString() );

						// CreateSubKey also opens an existing key, so the loop below first clears
						// any values already there.
						names_key = condition_key.CreateSubKey ( "Categories" );
						if (names_key != null)
						{
							// Failed deletions are swallowed so that one stuck value does not stop
							// the save.
							foreach ( string key_name in names_key.GetValueNames () )
							{
								try 
								{
									names_key.DeleteValue ( key_name, false );
								}
								catch 
								{
								}
							}

							// The category name becomes the value name, so two categories with the
							// same name collapse into one entry, and the last Enabled wins.
							foreach ( CAppt.CApptCat category in ((CAppt)this).Categories )
							{
								names_key.SetValue ( category.Name, category.Enabled.ToString() );
							}

							names_key.Flush ();
							names_key.Close ();
						}
					}
					else if (this is CCellID)
					{
						condition_key.SetValue ( "Type", 2 );

						names_key = condition_key.CreateSubKey ( "CellIDs" );
						if (names_key != null)
						{
							foreach ( string key_name in names_key.GetValueNames () )
							{
								try 
								{
									names_key.DeleteValue ( key_name, false );
								}
								catch 
								{
								}
							}

							// Cell IDs are stored as data under generated names "000", "001", …,
							// so duplicate IDs are kept.
							i_var = 0;
							foreach ( string cid in ((CCellID)this).CellIDs )
							{
								names_key.SetValue ( i_var.ToString ( "000" ), cid );
								i_var++;
							}

							names_key.Flush ();
							names_key.Close ();
						}
					}
					else if (this is CProgram)
					{
						condition_key.SetValue ( "Type", 3 );

						names_key = condition_key.CreateSubKey ( "Programs" );
						if (names_key != null)
						{
							foreach ( string key_name in names_key.GetValueNames () )
							{
								try 
								{
									names_key.DeleteValue ( key_name, false );
								}
								catch 
								{
								}
							}

							// Program names become value names holding the MustBeForeground flag.
							// IsWindowName is not stored, because Load derives it again from the
							// name.
							foreach ( CProgram.CProgramProgram prog in ((CProgram)this).Programs )
							{
								names_key.SetValue ( prog.Name, prog.MustBeForeground.ToString() );
							}

							names_key.Flush ();
							names_key.Close ();
						}
					}
					else if (this is CActiveSync)
						condition_key.SetValue ( "Type", 4 );
					else if (this is CACDC)
						condition_key.SetValue ( "Type", 5 );
					else if (this is CHeadset)
						condition_key.SetValue ( "Type", 6 );
					else if (this is CHandsfree)
						condition_key.SetValue ( "Type", 7 );
					else if (this is CCall)
						condition_key.SetValue ( "Type", 8 );

					// Reached for every subclass. Types 4–8 carry nothing beyond MustBeMet and
					// Type.
					condition_key.Flush ();
					condition_key.Close ();
				}
			}
		}

		/// <summary>
		/// Path is the full path of one condition subkey relative to the application key. A missing
		/// key returns a plain AConditions with MustBeMet true.
		/// </summary>
		public static AConditions Load ( string Path )
		{
			AConditions result = new AConditions ();

			RegistryKey profile_key;
			RegistryKey names_key;

			// Opened read-only, since Load only reads.
			profile_key = Registry.CurrentUser.OpenSubKey ( "Software\\syvarel\\G-Profile_v1\\" + Path, false );

			if (profile_key != null)
			{
				// The (int) casts here and below expect DWORD values as Save writes them. A value
				// of another kind would make the cast throw.
				int ctype = (int)profile_key.GetValue ( "Type", 0 );

				if (ctype == 0)	// CTime
				{
					// The fallbacks give a window from 00:00 to 23:59 with no weekdays enabled.
					result = new CTime();
					((CTime)result).StartHour = (int)profile_key.GetValue ( "StartHour", 0 );
					((CTime)result).StartMinute = (int)profile_key.GetValue ( "StartMinute", 0 );
					((CTime)result).EndHour = (int)profile_key.GetValue ( "EndHour", 23 );
					((CTime)result).EndMinute = (int)profile_key.GetValue ( "EndMinute", 59 );
					((CTime)result).Mo = Convert.ToBoolean ( (string)profile_key.GetValue ( "Mo", "False" ) );
					((CTime)result).Tu = Convert.ToBoolean ( (string)profile_key.GetValue ( "Tu", "False" ) );
					((CTime)result).We = Convert.ToBoolean ( (string)profile_key.GetValue ( "We", "False" ) );
					((CTime)result).Th = Convert.ToBoolean ( (string)profile_key.GetValue ( "Th", "False" ) );
					((CTime)result).Fr = Convert.ToBoolean ( (string)profile_key.GetValue ( "Fr", "False" ) );
					((CTime)result).Sa = Convert.ToBoolean ( (string)profile_key.GetValue ( "Sa", "False" ) );
					((CTime)result).Su = Convert.ToBoolean ( (string)profile_key.GetValue ( "Su", "False" ) );
				}
				else if (ctype == 1)	// CAppt
				{
					// These registry defaults replace the field initialisers. A missing StatusBusy
					// loads as false even though a new CAppt starts with it true.
					result = new CAppt();
					((CAppt)result).StatusFree = Convert.ToBoolean ( (string)profile_key.GetValue ( "StatusFree", "False" ) );
					((CAppt)result).StatusTentative = Convert.ToBoolean ( (string)profile_key.GetValue ( "StatusTentative", "False" ) );
					((CAppt)result).StatusBusy = Convert.ToBoolean ( (string)profile_key.GetValue ( "StatusBusy", "False" ) );
					((CAppt)result).StatusOOF = Convert.ToBoolean ( (string)profile_key.GetValue ( "StatusOOF", "False" ) );
					((CAppt)result).tStatusFree = Convert.ToBoolean ( (string)profile_key.GetValue ( "tStatusFree", "True" ) );
					((CAppt)result).tStatusTentative = Convert.ToBoolean ( (string)profile_key.GetValue ( "tStatusTentative", "True" ) );
					((CAppt)result).tStatusBusy = Convert.ToBoolean ( (string)profile_key.GetValue ( "tStatusBusy", "True" ) );
					((CAppt)result).tStatusOOF = Convert.ToBoolean ( (string)profile_key.GetValue ( "tStatusOOF", "True" ) );
					((CAppt)result).SensNormal = Convert.ToBoolean ( (string)profile_key.GetValue ( "SensNormal", "False" ) );
					((CAppt)result).SensPersonal = Convert.ToBoolean ( (string)profile_key.GetValue ( "SensPersonal", "False" ) );
					((CAppt)result).SensPrivate = Convert.ToBoolean ( (string)profile_key.GetValue ( "SensPrivate", "False" ) );
					((CAppt)result).SensConfidential = Convert.ToBoolean ( (string)profile_key.GetValue ( "SensConfidential", "False" ) );
					((CAppt)result).tSensNormal = Convert.ToBoolean ( (string)profile_key.GetValue ( "tSensNormal", "True" ) );
					((CAppt)result).tSensPersonal = Convert.ToBoolean ( (string)profile_key.GetValue ( "tSensPersonal", "True" ) );
					((CAppt)result).tSensPrivate = Convert.ToBoolean ( (string)profile_key.GetValue ( "tSensPrivate", "True" ) );
					((CAppt)result).tSensConfidential = Convert.ToBoolean ( (string)profile_key.GetValue ( "tSensConfidential", "True" ) );
					((CAppt)result).StartMinutes = (int)profile_key.GetValue ( "StartMinutes", 0 );
					((CAppt)result).EndMinutes = (int)profile_key.GetValue ( "EndMinutes", 0 );

					// Each value name becomes a category, and data that is missing counts as
					// enabled.
					names_key = profile_key.OpenSubKey ( "Categories", false );
					if (names_key != null)
					{
						foreach ( string key_name in names_key.GetValueNames() )
						{
							CAppt.CApptCat category = new CAppt.CApptCat();
							category.Name = key_name;
							category.Enabled = Convert.ToBoolean ( (string)names_key.GetValue ( key_name, "True" ) );
							((CAppt)result).Categories.Add ( category );
						}

						names_key.Close ();
					}
				}
				else if (ctype == 2)	// CCellID
				{
					// A missing CellIDs subkey leaves the list empty.
					result = new CCellID();

					// IDs are added in the order GetValueNames returns them.
					names_key = profile_key.OpenSubKey ( "CellIDs", false );
					if (names_key != null)
					{
						foreach ( string key_name in names_key.GetValueNames() )
						{
							((CCellID)result).CellIDs.Add ( (string)names_key.GetValue ( key_name, "" ) );
						}

						names_key.Close ();
					}
				}
				else if (ctype == 3)	// CProgram
				{
					result = new CProgram();

					names_key = profile_key.OpenSubKey ( "Programs", false );
					if (names_key != null)
					{
						foreach ( string key_name in names_key.GetValueNames() )
						{
							CProgram.CProgramProgram program = new CProgram.CProgramProgram();
							// For example, "Calc.EXE" gives false and "Inbox" gives true, because
							// the check is case-insensitive on the extension.
							program.IsWindowName = (!key_name.ToLower().EndsWith ( ".exe" ));
							program.Name = key_name;
							program.MustBeForeground = Convert.ToBoolean ( (string)names_key.GetValue ( key_name, "False" ) );
							((CProgram)result).Programs.Add ( program );
						}

						names_key.Close ();
					}
				}
				else if (ctype == 4)	// ActiveSync
					result = new CActiveSync();
				else if (ctype == 5)	// ACDC
					result = new CACDC();
				else if (ctype == 6)	// Headset
					result = new CHeadset();
				else if (ctype == 7)	// Handsfree
					result = new CHandsfree();
				else if (ctype == 8)	// Call
					result = new CCall();

				// Applied to every result, including the plain base object produced by an unknown
				// Type code.
				result.MustBeMet = Convert.ToBoolean ( (string)profile_key.GetValue ( "MustBeMet", "True" ) );

				profile_key.Close ();
			}

			return result;
		}

		public AConditions ()
		{
		}

		/// <summary>
		/// A weekly time window: seven weekday flags plus start and end clock times.
		/// </summary>
		public class CTime : AConditions
		{
			public bool Mo;
			public bool Tu;
			public bool We;
			public bool Th;
			public bool Fr;
			public bool Sa;
			public bool Su;
			/// <summary>
			/// The hour and minute fields must be valid clock values, or the DateTime constructors
			/// in StartDate and EndDate throw ArgumentOutOfRangeException.
			/// </summary>
			public int StartHour;
			public int StartMinute;
			/// <summary>
			/// The default end of 23:59 pairs with a start of 00:00 to cover the whole day.
			/// </summary>
			public int EndHour = 23;
			public int EndMinute = 59;

			/// <summary>
			/// Today's date at StartHour:StartMinute with seconds at 0. Each read uses the current
			/// clock.
			/// </summary>
			public DateTime StartDate
			{
				get
				{
					DateTime start = DateTime.Now;
					return new DateTime ( start.Year, DateTime.Now.Month, DateTime.Now.Day, StartHour, StartMinute, 0 );
				}
			}

			/// <summary>
			/// Seconds are fixed at 59 so the end minute is included. A start and end of 10:00
			/// therefore still gives start &lt; end.
			/// </summary>
			public DateTime EndDate
			{
				get
				{
					DateTime end = DateTime.Now;
					return new DateTime ( end.Year, DateTime.Now.Month, DateTime.Now.Day, EndHour, EndMinute, 59 );
				}
			}

			/// <summary>
			/// Display text is looked up in Variables.Languages, and each subclass uses a different
			/// index.
			/// </summary>
			public override string ToString()
			{
				return Variables.Languages[49];
			}

			/// <summary>
			/// Returns the first enabled weekday start that lies strictly after now. If no weekday
			/// flag is set, it returns default(DateTime).
			/// </summary>
			public DateTime GetNext ()
			{
				DateTime x = DateTime.Now;

				// Eight passes cover today through the same weekday next week. For example, with
				// Mo on, a start of 09:00 and a time of Monday 10:00, days 0–6 fail and day 7
				// returns next Monday at 09:00.
				for ( int i_var = 0; i_var <= 7; i_var++ )
				{
					DateTime dtm = DateTime.Now;
					x = dtm.AddDays(i_var);
					// Only the weekday of this midnight is used. The returned time is StartDate
					// shifted by the same number of days.
					x = new DateTime ( x.Year, x.Month, x.Day, 0, 0, 0 );

					if (x.DayOfWeek == DayOfWeek.Monday && Mo && StartDate.AddDays ( i_var ) > DateTime.Now)
						return StartDate.AddDays ( i_var );

					if (x.DayOfWeek == DayOfWeek.Tuesday && Tu && StartDate.AddDays ( i_var ) > DateTime.Now)
						return StartDate.AddDays ( i_var );

					if (x.DayOfWeek == DayOfWeek.Wednesday && We && StartDate.AddDays ( i_var ) > DateTime.Now)
						return StartDate.AddDays ( i_var );

					if (x.DayOfWeek == DayOfWeek.Thursday && Th && StartDate.AddDays ( i_var ) > DateTime.Now)
						return StartDate.AddDays ( i_var );

					if (x.DayOfWeek == DayOfWeek.Friday && Fr && StartDate.AddDays ( i_var ) > DateTime.Now)
						return StartDate.AddDays ( i_var );

					if (x.DayOfWeek == DayOfWeek.Saturday && Sa && StartDate.AddDays ( i_var ) > DateTime.Now)
						return StartDate.AddDays ( i_var );

					if (x.DayOfWeek == DayOfWeek.Sunday && Su && StartDate.AddDays ( i_var ) > DateTime.Now)
						return StartDate.AddDays ( i_var );
				}
					
				// default(DateTime), that is 0001-01-01, signals that nothing was found.
				return new DateTime();
			}

			/// <summary>
			/// Returns the next end time after now that belongs to an enabled day, or
			/// default(DateTime) if none is found.
			/// </summary>
			public DateTime GetEnd ()
			{
				DateTime x = DateTime.Now;

				for ( int i_var = 0; i_var <= 7; i_var++ )
				{
					DateTime dtm = DateTime.Now;
					x = dtm.AddDays(i_var);
					x = new DateTime ( x.Year, x.Month, x.Day, 0, 0, 0 );

					// When the end is later than the start on the same day, the end falls on the
					// enabled day itself.
					if (StartDate < EndDate)
					{
						if (x.DayOfWeek == DayOfWeek.Monday && Mo && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Tuesday && Tu && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Wednesday && We && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Thursday && Th && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Friday && Fr && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Saturday && Sa && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Sunday && Su && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );
					}
					else
					{
						// Otherwise the window crosses midnight, so each day checks the previous
						// day's flag. With Fr on and a window of 22:00–06:00, the end returned is
						// Saturday at 06:00:59.
						if (x.DayOfWeek == DayOfWeek.Monday && Su && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Tuesday && Mo && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Wednesday && Tu && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Thursday && We && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Friday && Th && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Saturday && Fr && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );

						if (x.DayOfWeek == DayOfWeek.Sunday && Sa && EndDate.AddDays ( i_var ) > DateTime.Now)
							return EndDate.AddDays ( i_var );
					}
				}
					
				// Same sentinel as GetNext.
				return new DateTime();
			}
		}

		/// <summary>
		/// A condition with status and sensitivity flags, a pair of minute offsets and a list of
		/// named categories.
		/// </summary>
		public class CAppt : AConditions
		{
			public override string ToString()
			{
				return Variables.Languages[51];
			}

			/// <summary>
			/// Holds CApptCat items. Save writes one registry value per item.
			/// </summary>
			public ArrayList Categories = new ArrayList ();
			public bool StatusFree;
			public bool StatusTentative;
			/// <summary>
			/// This initialiser applies only to objects created in code, because Load overwrites
			/// it.
			/// </summary>
			public bool StatusBusy = true;
			public bool StatusOOF;
			public bool tStatusFree = true;
			public bool tStatusTentative = true;
			public bool tStatusBusy = true;
			public bool tStatusOOF = true;
			public bool SensNormal;
			public bool SensPersonal;
			public bool SensPrivate;
			public bool SensConfidential;
			public bool tSensNormal = true;
			public bool tSensPersonal = true;
			public bool tSensPrivate = true;
			public bool tSensConfidential = true;
			public int StartMinutes;
			public int EndMinutes;

			public class CApptCat
			{
				public string Name = "";
				public bool Enabled;
			}
		}

		/// <summary>
		/// A condition holding a list of cell ID strings.
		/// </summary>
		public class CCellID : AConditions
		{
			public override string ToString()
			{
				return Variables.Languages[53];
			}

			/// <summary>
			/// Holds strings. Save writes them under numbered value names.
			/// </summary>
			public ArrayList CellIDs = new ArrayList ();
		}

		/// <summary>
		/// A condition holding a list of programs. Each entry is matched by executable name or by
		/// window name.
		/// </summary>
		public class CProgram : AConditions
		{
			public override string ToString()
			{
				return Variables.Languages[55];
			}

			public ArrayList Programs = new ArrayList ();

			/// <summary>
			/// One list entry. Name alone is the registry value name.
			/// </summary>
			public class CProgramProgram
			{
				public string Name = "";
				public bool MustBeForeground;
				/// <summary>
				/// Set by Load when Name does not end in ".exe".
				/// </summary>
				public bool IsWindowName;
			}
		}

		/// <summary>
		/// Types 4–8 have no settings of their own. Only their Type code and MustBeMet are saved.
		/// </summary>
		public class CActiveSync : AConditions
		{
			public override string ToString()
			{
				return Variables.Languages[57];
			}
		}

		public class CACDC : AConditions
		{
			public override string ToString()
			{
				return Variables.Languages[59];
			}
		}

		public class CHeadset : AConditions
		{
			public override string ToString()
			{
				return Variables.Languages[61];
			}
		}

		public class CHandsfree : AConditions
		{
			public override string ToString()
			{
				return Variables.Languages[63];
			}
		}

		public class CCall : AConditions
		{
			public override string ToString()
			{
				return Variables.Languages[65];
			}
		}
	}
}

/*
 * Drives a haptic motor that is exposed as the last notification LED through coredll's NLed
 * functions: switching that LED on starts vibration and switching it off stops it. Single pulses
 * run on short-lived background threads, while a repeating pattern runs on one stored thread
 * controlled by the TimerVibrate flag. Each on or off call builds a new Led, which queries the LED
 * count from the driver, and any failure there is swallowed.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

namespace ACtrls
{
	/// <summary>
	/// Provides functionality to use the Haptic Motors in a HTC Advantage devices.
	/// </summary>
	public partial class AHaptic 
	{
		/// <summary>
		/// Read by AControl.OnMouseUp to decide whether taps produce a ClickVibrate pulse.
		/// </summary>
		public static bool Enabled = false;
		private static bool TimerVibrate=false;
		public static bool PatternActive = false;

		/// <summary>
		/// Blocks the caller for about 600 ms: on for 200 ms, off for 200 ms, on for 200 ms, then
		/// off.
		/// </summary>
		public static void VibrateOnce()
		{
			VibrateStart();
			System.Threading.Thread.Sleep(200);
			VibrateStop();
			System.Threading.Thread.Sleep(200);
			VibrateStart();
			System.Threading.Thread.Sleep(200);
			VibrateStop();
		}

		public static void VibrateStart()
		{
			try
			{
				Led led = new Led();
				// The motor is taken to be the highest-numbered LED. If the driver reports zero
				// LEDs, this index is -1.
				int LedNum=led.Count-1;
				
				led.SetLedStatus(LedNum,AHaptic.Led.LedState.On);
			}
			catch
			{
			}
		}
		public static void VibrateStop()
		{
			try
			{
				Led led = new Led();
				int LedNum=led.Count-1;
				
				led.SetLedStatus(LedNum,AHaptic.Led.LedState.Off);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Runs a 25 ms pulse on a background thread so that the UI thread handling a tap isn't
		/// held up.
		/// </summary>
		public static void ClickVibrate()
		{
			Thread loaderthread = new Thread(new ThreadStart(ClickVibrateThread));
			loaderthread.IsBackground = true;
			loaderthread.Priority = ThreadPriority.Highest;
			loaderthread.Start();
		}
		private static void ClickVibrateThread()
		{
			VibrateStart();
			System.Threading.Thread.Sleep(25);
			VibrateStop();
		}
		private static Thread PatternThread;
		/// <summary>
		/// Starting again while a pattern runs stops the old pattern first.
		/// </summary>
		public static void VibratePatternStart()
		{
			VibratePatternStop();
			PatternActive = true;
			TimerVibrate=true;
			PatternThread = new Thread(new ThreadStart(VibratePatternThread));
			PatternThread.IsBackground = true;
			PatternThread.Priority = ThreadPriority.Highest;
			PatternThread.Start();
		}
		/// <summary>
		/// Clears the flag, aborts the pattern thread and then forces the motor off, because the
		/// abort can land between a start and its stop.
		/// </summary>
		public static void VibratePatternStop()
		{
			if(PatternThread != null)
			{
				TimerVibrate = false;
				PatternThread.Abort();
				PatternThread = null;
			}
			VibrateStop();
			PatternActive = false;
		}

		private static void VibratePatternThread()
		{
			// Each cycle is three 200 ms pulses separated by 200 ms pauses, followed by a 2 s
			// rest. The flag is rechecked after every sleep so that a stop request ends the cycle
			// early.
			while(TimerVibrate)
			{
				VibrateStart();
				System.Threading.Thread.Sleep(200);
				if(!TimerVibrate)
				{
					return;
				}
				VibrateStop();
				System.Threading.Thread.Sleep(200);
				if(!TimerVibrate)
				{
					return;
				}
				VibrateStart();
				System.Threading.Thread.Sleep(200);
				if(!TimerVibrate)
				{
					return;
				}
				VibrateStop();
				System.Threading.Thread.Sleep(200);
				if(!TimerVibrate)
				{
					return;
				}
				VibrateStart();
				System.Threading.Thread.Sleep(200);
				if(!TimerVibrate)
				{
					return;
				}
				VibrateStop();
				System.Threading.Thread.Sleep(2000);
			}
		}
		internal partial class Led
		{
			private const int NLED_COUNT_INFO_ID        = 0;
			private const int NLED_SUPPORTS_INFO_ID     = 1;
			private const int NLED_SETTINGS_INFO_ID     = 2;

			// P/Invoke to coredll's NLed methods
			[DllImport("coredll.dll", EntryPoint="NLedGetDeviceInfo", SetLastError=true)]
			private static extern bool NLedGetDeviceCount(Int16 nID, ref NLED_COUNT_INFO pOutput);

			[DllImport("coredll.dll", EntryPoint="NLedGetDeviceInfo", SetLastError=true)]
			private static extern bool NLedGetDeviceSupports(Int16 nID, ref NLED_SUPPORTS_INFO pOutput);

			[DllImport("coredll.dll", EntryPoint="NLedSetDevice", SetLastError=true)]
			private static extern bool NLedSetDevice(Int16 nID, ref NLED_SETTINGS_INFO pOutput);

			#region Settings
			// LED information structure
			internal struct NLED_COUNT_INFO
			{
				public uint cLeds;
			}

			// Supports structure
			internal struct NLED_SUPPORTS_INFO
			{
				public uint LedNum;
				public Int32 lCycleAdjust;
				public bool fAdjustTotalCycleTime;
				public bool fAdjustOnTime;
				public bool fAdjustOffTime;
				public bool fMetaCycleOn;
				public bool fMetaCycleOff;
			}

			// Settings structure
			internal struct NLED_SETTINGS_INFO
			{
				/// <summary>
				/// This struct is passed by reference to native code, so the field order and sizes
				/// here define the layout the driver reads. Only LedNum and OffOnBlink are filled
				/// in; the rest stay zero.
				/// </summary>
				public Int32    LedNum;
				public Int32    OffOnBlink;
				public Int32    TotalCycleTime;
				public Int32    OnTime;
				public Int32    OffTime;
				public Int32    MetaCycleOn;
				public Int32    MetaCycleOff;
			}
			#endregion
			#region Constructor

			// Class instance data
			private int     m_count;

			public Led()
			{
				NLED_COUNT_INFO nci;

				nci = new NLED_COUNT_INFO();

				// A failure throws Win32Exception carrying the last native error; VibrateStart and
				// VibrateStop catch it.
				if (!NLedGetDeviceCount(NLED_COUNT_INFO_ID, ref nci))
				{
					// something went wrong, throw an exception
					throw new Win32Exception(Marshal.GetLastWin32Error(), "Error Initialising LED's");
				}

				m_count = (int)nci.cLeds;
			}

			#endregion

			#region Helpers

			// Access the led count property
			public int Count
			{
				get
				{
					return m_count;
				}
			}

			// Enumerated type and mapping method for setting an led status
			public enum LedState
			{
				Off=0,
				On=1,
				Blink=2
			}

			// Turn the specified led to the specified state
			public void SetLedStatus(int led, LedState newState)
			{
				// setup the led settings structure
				NLED_SETTINGS_INFO nsi;

				nsi = new NLED_SETTINGS_INFO();

				nsi.LedNum = led;
				nsi.OffOnBlink = (int)newState;

				// pass to native method
				NLedSetDevice(NLED_SETTINGS_INFO_ID, ref nsi);
			}
			#endregion

		}

	}
}

/*
 * Plays a sound file on a background thread, using the synchronous player that fits the OS
 * version: SndPlaySync when WinMo6 is true, PlaySound otherwise. Play first stops any sound
 * already playing. The static IsPlaying flag is set when a playback thread starts, and it is
 * cleared by Stop or when playback ends.
 */
using System;
using System.Runtime.InteropServices;

namespace GProfile
{
	public class SoundPlayer
	{
		[DllImport("aygshell.dll", EntryPoint = "SndPlaySync")]
		static extern uint SndPlaySync(String pszSoundFile, uint dwFlags);	

		[DllImport("aygshell.dll", EntryPoint="SndStop")]
		static extern UInt32 SndStop(Int32 SoundScope, IntPtr hSound); 
		[DllImport("coredll.dll")]
		static extern int PlaySound(string szSound, IntPtr hModule, int flags);

		const int SND_SCOPE_PROCESS = 0x00000001;

		private enum PlaySoundFlags : int
		{
			SND_SYNC = 0x0000,
			SND_ASYNC = 0x0001,
			SND_NODEFAULT = 0x0002,
			SND_MEMORY = 0x0004,
			SND_LOOP = 0x0008,
			SND_NOSTOP = 0x0010,
			SND_NOWAIT = 0x00002000,
			SND_ALIAS = 0x00010000,
			SND_ALIAS_ID = 0x00110000,
			SND_FILENAME = 0x00020000,
			SND_RESOURCE = 0x00040004
		}

		public static bool WinMo6
		{
			get
			{
				// True only when the major version is at least 5 and the minor version is at least
				// 2. For example, 5.2 gives true and 5.1 gives false.
				return 
					Environment.OSVersion.Version.Major >= 5 && Environment.OSVersion.Version.Minor >= 2;
			}
		}

		static string File2Play = "";
		static System.Threading.Thread thr = null;

        public static bool IsPlaying = false;

		public static void Play(string File)
		{
			Stop();

			// A missing file plays nothing, and IsPlaying stays false from the Stop call above.
			if (System.IO.File.Exists(File))
			{
				File2Play = File;

                IsPlaying = true;

				if (WinMo6)
				{
					thr = new System.Threading.Thread(Play6x);
					thr.Start();
				}
				else
				{
					thr = new System.Threading.Thread(Play5x);
					thr.Start();
				}
			}
		}

		public static void Stop()
		{
			if (thr != null)
			{
				// Aborting cannot interrupt the blocking native call, so the sound is stopped
				// there first.
				if (WinMo6) SndStop(SND_SCOPE_PROCESS, IntPtr.Zero); else PlaySound(null, IntPtr.Zero, 0);
                thr.Abort();
				thr = null;
			}

            IsPlaying = false;
		}

		static void Play6x()
		{
			try
			{
				// Blocks this thread until the sound ends, which is why it runs off the calling
				// thread. Stop ends it with SndStop.
				SndPlaySync(File2Play, 0);
			}
			catch {}

            IsPlaying = false;
		}

		static void Play5x()
		{
			try
			{
				// Without SND_ASYNC this call blocks until the sound finishes. Calling PlaySound
				// with a null name in Stop ends it.
				PlaySound(File2Play, IntPtr.Zero, (int)PlaySoundFlags.SND_FILENAME);
			}
			catch { }

            IsPlaying = false;
		}
	}
}

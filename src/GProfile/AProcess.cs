/*
 * Finds processes by executable name in a toolhelp process snapshot. It can end every match, or
 * report whether one is running, optionally only when that process owns the foreground window.
 * Both searches build a PROCESSENTRY32 byte buffer with only its size set and pass it to
 * Process32First and Process32Next. Each filled buffer is decoded into a PROCESSENTRY32 object by
 * fixed byte offsets. Names are compared case-insensitively, and the snapshot handle is closed
 * after the walk.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace GProfile
{
    class AProcess
    {
        [DllImport("toolhelp.DLL", SetLastError = true)]
        private static extern IntPtr CreateToolhelp32Snapshot(SnapshotFlags dwFlags, uint processid);
        #region Helper: Win32

        [DllImport("toolhelp.DLL", SetLastError = true)]
        private static extern bool CloseToolhelp32Snapshot(IntPtr hSnapshot);

        [DllImport("Coredll.DLL")]
        private static extern IntPtr OpenProcess(uint flags, bool fInherit, uint PID);

        [DllImport("Coredll.DLL", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hHandle);
        #endregion

        #region P/Invoke methods

        /// <summary>
        /// Full access rights let the same handle be used both to read the exit code and to
        /// terminate the process.
        /// </summary>
        const uint PROCESS_ALL_ACCESS = 0x1F0FFF;

        [DllImport("toolhelp.DLL", SetLastError = true)]
        private static extern int Process32First(IntPtr handle, byte[] pe);

        [DllImport("toolhelp.DLL", SetLastError = true)]
        private static extern int Process32Next(IntPtr handle, byte[] pe);
        #endregion

        /// <summary>
        /// SnapshotFlags
        /// </summary>
        [Flags]
        private enum SnapshotFlags : uint
        {
            TH32CS_INHERIT = 0x80000000,
            TH32CS_SNAPALL = 0x0000001F,
            TH32CS_SNAPHEAPLIST = 0x00000001,
            TH32CS_SNAPMODULE = 0x00000008,
            TH32CS_SNAPMODULE32 = 0x00000010,
            TH32CS_SNAPPROCESS = 0x00000002,
            TH32CS_SNAPTHREAD = 0x00000004,
            TH32CS_SNAPNOHEAPS = 0x40000000,
        }

        /// <summary>
        /// Managed mirror of the native process entry. The byte-array constructor decodes a buffer
        /// the toolhelp functions filled, and ToByteArray produces the empty buffer they fill.
        /// </summary>
        private class PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public uint th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public long pcPriClassBase;
            public uint dwFlags;
            //TCHAR szExeFile[MAX_PATH];
            public string szExeFile;
            public uint th32MemoryBase;
            public uint th32AccessKey;

            /// <summary>
            /// The offsets follow the native layout. Nine 4-byte fields fill bytes 0 to 35, and the
            /// name takes 260 two-byte characters (520 bytes) from 36 to 555. Two more 4-byte
            /// fields sit at 556 and 560, for a total of 564.
            /// </summary>
            private const int SizeOffset = 0;
            private const int UsageOffset = 4;
            private const int ProcessIDOffset = 8;
            private const int DefaultHeapIDOffset = 12;
            private const int ModuleIDOffset = 16;
            private const int ThreadsOffset = 20;
            private const int ParentProcessIDOffset = 24;
            private const int PriClassBaseOffset = 28;
            private const int dwFlagsOffset = 32;
            private const int ExeFileOffset = 36;
            private const int MemoryBaseOffset = 556;
            private const int AccessKeyOffset = 560;
            private const int Size = 564;
            private const int MAX_PATH = 260;
            public string ExeFile { get { return this.szExeFile; } }
            public ulong ProcessID { get { return this.th32ProcessID; } }
            public uint BaseAddress { get { return this.th32MemoryBase; } }
            public ulong ThreadCount { get { return this.cntThreads; } }

            public PROCESSENTRY32() { }

            public PROCESSENTRY32(byte[] aData)
            {
                this.dwSize = Util.GetUInt(aData, SizeOffset);
                this.cntUsage = Util.GetUInt(aData, UsageOffset);
                this.th32ProcessID = Util.GetUInt(aData, ProcessIDOffset);
                this.th32DefaultHeapID = Util.GetUInt(aData, DefaultHeapIDOffset);
                this.th32ModuleID = Util.GetUInt(aData, ModuleIDOffset);
                this.cntThreads = Util.GetUInt(aData, ThreadsOffset);
                this.th32ParentProcessID = Util.GetUInt(aData, ParentProcessIDOffset);
                // Only 4 bytes are read, matching the gap up to dwFlagsOffset, even though the
                // field is a long.
                this.pcPriClassBase = Util.GetUInt(aData, PriClassBaseOffset);
                this.dwFlags = Util.GetUInt(aData, dwFlagsOffset);
                // The name ends at its first NUL, so what an earlier, longer name left in the
                // buffer is dropped and the name compares equal to a plain string. MAX_PATH
                // characters take two bytes each.
                this.szExeFile = Util.GetString(aData, ExeFileOffset, MAX_PATH * 2).Split('\0')[0];
                this.th32MemoryBase = Util.GetUInt(aData, MemoryBaseOffset);
                this.th32AccessKey = Util.GetUInt(aData, AccessKeyOffset);
            }

            /// <summary>
            /// Only dwSize is written, as 564; the toolhelp functions need it set before they fill
            /// the entry, and every other byte stays zero.
            /// </summary>
            public byte[] ToByteArray()
            {
                byte[] aData = new byte[Size];

                Util.SetUInt(aData, SizeOffset, Size);

                return aData;
            }
        }

        internal class Util
        {
            /// <summary>
            /// BitConverter reads in the platform's byte order, the same order the native structure
            /// was written in.
            /// </summary>
            internal static UInt32 GetUInt(byte[] aData, int Offset) { return BitConverter.ToUInt32(aData, Offset); }

            internal static void SetUInt(byte[] aData, int Offset, int Value)
            {
                byte[] Tmp = BitConverter.GetBytes(Value);
                Buffer.BlockCopy(Tmp, 0, aData, Offset, Tmp.Length);
            }

            internal static String GetString(byte[] aData, int Offset, int Length)
            {
                // Decodes UTF-16 text; Length counts bytes, not characters.
                string s = System.Text.Encoding.Unicode.GetString(aData, Offset, Length);
                return s;
            }

        }
        [DllImport("coredll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint lpdwProcessId);

        [DllImport("CoreDLL.DLL", SetLastError = true)]
        extern static bool GetExitCodeProcess(IntPtr Handle, out IntPtr Wait);

        [DllImport("CoreDll.dll", SetLastError = true)]
        private static extern int TerminateProcess(IntPtr processIdOrHandle, IntPtr exitCode);

        [DllImport("coredll.dll", SetLastError = true)]
        extern static IntPtr GetForegroundWindow();

        public static bool Kill(string pName)
        {
            bool iret = false;

            // TH32CS_SNAPNOHEAPS leaves heap lists out of the snapshot, since only process entries
            // are read.
            IntPtr m_SnapPtr = CreateToolhelp32Snapshot(SnapshotFlags.TH32CS_SNAPPROCESS | SnapshotFlags.TH32CS_SNAPNOHEAPS, 0);

            IntPtr ptrClose;

            PROCESSENTRY32 p = new PROCESSENTRY32();
            PROCESSENTRY32 pe32 = null;
            byte[] aData = p.ToByteArray();
            pe32 = new PROCESSENTRY32(aData);

            int retval = Process32First(m_SnapPtr, aData);
            // Process32First and Process32Next return 1 while they copied an entry into aData; any
            // other value ends the walk.
            while (retval == 1)
            {
                // Each pass decodes the same buffer again, which the last call overwrote.
                pe32 = new PROCESSENTRY32(aData);

                // Every matching process is ended, not just the first, and the result is true once
                // any name matched.
                if (pe32.szExeFile.ToLower() == pName.ToLower())
                {
                    ptrClose = OpenProcess(PROCESS_ALL_ACCESS, false, pe32.th32ProcessID);
                    IntPtr ptra;
                    // The process's current exit code is passed as the code it ends with.
                    GetExitCodeProcess(ptrClose, out ptra);
                    TerminateProcess(ptrClose, ptra);
                    CloseHandle(ptrClose);
                    iret = true;
                }

                retval = Process32Next(m_SnapPtr, aData);
            }
            CloseToolhelp32Snapshot(m_SnapPtr);
            return iret;
        }

        public static bool IsRunning(string pName)
        {
            return IsRunning(pName, false);
        }

        public static bool IsRunning(string pName, bool Foreground)
        {
            IntPtr m_SnapPtr = CreateToolhelp32Snapshot(SnapshotFlags.TH32CS_SNAPPROCESS | SnapshotFlags.TH32CS_SNAPNOHEAPS, 0);

            PROCESSENTRY32 p = new PROCESSENTRY32();
            PROCESSENTRY32 pe32 = null;
            byte[] aData = p.ToByteArray();
            pe32 = new PROCESSENTRY32(aData);

            int retval = Process32First(m_SnapPtr, aData);
            int ifound = 0;
            while (retval == 1)
            {
                pe32 = new PROCESSENTRY32(aData);
                if (pe32.szExeFile.ToLower() == pName.ToLower())
                {
                    // With Foreground set, a name match counts only if the foreground window
                    // belongs to that process; without it, the first name match ends the search.
                    // For example, with two instances where only the second is in front, the first
                    // fails the check, the walk goes on, and the second counts.
                    if (Foreground == true)
                    {
                        IntPtr hWnd = GetForegroundWindow();
                        if (hWnd != IntPtr.Zero)
                        {
                            uint processId;
                            GetWindowThreadProcessId(hWnd, out processId);
                            if (processId == pe32.ProcessID)
                            {
                                ifound += 1;
                                break;
                            }
                        }
                    }
                    else
                    {
                        ifound += 1;
                        break;
                    }
                }

                retval = Process32Next(m_SnapPtr, aData);
            }
            CloseToolhelp32Snapshot(m_SnapPtr);

            // ifound is never more than 1, because each increment is followed by break.
            if (ifound >= 1) return true;
            return false;
        }
    }
}

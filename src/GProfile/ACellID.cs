/*
 * Reads the serving cell's identity from the phone's radio interface layer and returns it as a
 * dash-joined string. GetCellID runs the lookup on a worker thread and polls the shared static
 * fields CellID and ThreadFinished for about four seconds at most, then aborts the worker. The
 * worker's GetCellTowerInfo opens a RIL handle, asks for tower information and blocks on an
 * AutoResetEvent. It waits until rilResultCallback, called by the radio, stores the marshalled
 * structure and signals. Any failure along the way ends as an empty CellID and a false return.
 */
using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.Threading;

namespace GProfile
{
	internal class ACellID
	{
		[DllImport("ril.dll")]
		static extern IntPtr RIL_Initialize(uint dwIndex, RILRESULTCALLBACK pfnResult, RILNOTIFYCALLBACK pfnNotify, uint dwNotificationClasses, uint dwParam, out IntPtr lphRil);
		[DllImport("ril.dll")]
		static extern IntPtr RIL_GetCellTowerInfo(IntPtr hRil);
		[DllImport("ril.dll")]
		static extern IntPtr RIL_Deinitialize(IntPtr hRil);

        public static bool GetCellID(ref string cCellID)
        {
            // Only one lookup runs at a time, so a worker left over from an earlier call is
            // aborted before the shared fields are reset.
            if (DoThread != null)
            {
                DoThread.Abort();
                DoThread = null;
            }

            CellID = "";
            ThreadFinished = false;

            DoThread = new System.Threading.Thread(Work);
            DoThread.Start();

            int start = Environment.TickCount;

            // Waits until the worker reports completion or 4000 ms pass, checking every 100 ms. A
            // radio that never answers delays the caller by about four seconds at most.
            while (!ThreadFinished && (Environment.TickCount - start) < 4000)
            {
                Thread.Sleep(100);
            }

            if (DoThread != null)
            {
                DoThread.Abort();
                DoThread = null;
            }

            // A successful reading has two dashes between three numbers, so it is at least five
            // characters long. The length test therefore tells it apart from the empty string left
            // by a failure or a timeout.
            if (CellID.Length > 1)
            {
                cCellID = CellID;
                return true;
            }

            cCellID = "";
            return false;
        }

        static Thread DoThread = null;
        static string CellID = "";
        static bool ThreadFinished = false;

        static void Work()
        {
            try
            {
                CELLINFO info = GetCellTowerInfo();

                // A cell ID of "0" is treated as no reading, so CellID stays empty.
                if (info.CellID == "Timeout" || info.CellID == "ERROR" || info.CellID == "0")
                {
                    CellID = "";
                    ThreadFinished = true;
                    return;
                }

                // Joins the cell ID, location area code and mobile country code in that order. For
                // example, 1234, 56 and 262 give "1234-56-262". The network code and signal values
                // are not used.
                CellID = string.Format("{0}-{1}-{2}", info.CellID, info.LocationAreaCode, info.MobileCountryCode);
                ThreadFinished = true;                
            }
            catch { CellID = ""; }

            // This line is also reached after an exception, so the caller stops waiting instead of
            // running out the full timeout.
            ThreadFinished = true;
        }

        class CELLINFO
        {
            public CELLINFO(string MobileCountryCode, string MobileNetworkCode, string LocationAreaCode, string CellID, string RxLevel, string RxQuality)
            {
                this.MobileCountryCode = MobileCountryCode;
                this.MobileNetworkCode = MobileNetworkCode;
                this.LocationAreaCode = LocationAreaCode;
                this.CellID = CellID;
                this.RxLevel = RxLevel;
                this.RxQuality = RxQuality;
            }
            public string MobileCountryCode;
            public string MobileNetworkCode;
            public string LocationAreaCode;
            public string CellID;
            public string RxLevel;
            public string RxQuality;
        }

		private static CELLINFO GetCellTowerInfo()
		{
			IntPtr hRil = IntPtr.Zero;
			IntPtr hr = IntPtr.Zero;

			// Cleared first so that a stale reading or signal from an earlier call can never be
			// reported.
			_cellTowerInfo = null;
			waithandle.Reset();

			hr = RIL_Initialize(1, resultCallback, null, 0, 0, out hRil);
			// Any nonzero result from RIL_Initialize counts as a failure. The exception is caught
			// in Work.
			if( hr != IntPtr.Zero )
			{
				throw new Exception("Failed to initialize RIL");
			}

			try
			{
				//Get the tower information
				hr = RIL_GetCellTowerInfo(hRil);

				//Wait for the callback
				waithandle.WaitOne();
			}
			finally
			{
				//Cleanup, also when the worker is aborted in the wait
				RIL_Deinitialize(hRil);
			}

			// The field stays null when the callback reported a code other than RIL_RESULT_OK,
			// because it then signals without storing any data.
			if (_cellTowerInfo == null)
			{
				throw new Exception("RIL returned an error");
			}

			//Create the cell info
			CELLINFO cellInfo = new CELLINFO(
				_cellTowerInfo.dwMobileCountryCode.ToString(),
				_cellTowerInfo.dwMobileNetworkCode.ToString(),
				_cellTowerInfo.dwLocationAreaCode.ToString(),
				_cellTowerInfo.dwCellID.ToString(),
				_cellTowerInfo.dwRxLevel.ToString(),
				_cellTowerInfo.dwRxQuality.ToString()
				);

			// The callback only runs after RIL_GetCellTowerInfo, and WaitOne blocks until it
			// signals, so _cellTowerInfo is set by the time it is read here unless the radio
			// answered with an error.
			return cellInfo;
		}

		static void rilResultCallback(uint dwCode, IntPtr hrCmdID, IntPtr lpData, uint cbData, uint dwParam)
		{
			if (dwCode != RIL_RESULT_OK)
			{
				waithandle.Set();
				return;
			}
			RILCELLTOWERINFO rilCellTowerInfo = new RILCELLTOWERINFO();
			// This overload fills the existing class instance field by field, so the field order
			// and sizes of RILCELLTOWERINFO must match the native structure.
			Marshal.PtrToStructure(lpData, rilCellTowerInfo);

			_cellTowerInfo = rilCellTowerInfo;
			waithandle.Set();
		} 

		[StructLayout(LayoutKind.Sequential)]
		class RILCELLTOWERINFO
		{
			public uint cbSize;
			public uint dwParams;
			public uint dwMobileCountryCode;
			public uint dwMobileNetworkCode;
			public uint dwLocationAreaCode;
			public uint dwCellID;
			public uint dwBaseStationID;
			public uint dwBroadcastControlChannel;
			public uint dwRxLevel;
			public uint dwRxLevelFull;
			public uint dwRxLevelSub;
			public uint dwRxQuality;
			public uint dwRxQualityFull;
			public uint dwRxQualitySub;
			public uint dwIdleTimeSlot;
			public uint dwTimingAdvance;
			public uint dwGPRSCellID;
			public uint dwGPRSBaseStationID;
			public uint dwNumBCCH;
			public RILCELLTOWERINFO()
			{
			}
		}

		delegate void RILNOTIFYCALLBACK(
			uint dwCode, 
			IntPtr lpData, 
			uint cbData, 
			uint dwParam);

		delegate void RILRESULTCALLBACK(
			uint dwCode, 
			IntPtr hrCmdID, 
			IntPtr lpData, 
			uint cbData, 
			uint dwParam);

		const uint RIL_RESULT_OK = 1;
		/// <summary>
		/// Held here so the collector cannot free the callback while the radio may still call it.
		/// </summary>
		static RILRESULTCALLBACK resultCallback = new RILRESULTCALLBACK(rilResultCallback);
		static RILCELLTOWERINFO _cellTowerInfo = null;
		/// <summary>
		/// Starts unsignalled. Each Set releases one waiting thread and then resets the event.
		/// </summary>
		static AutoResetEvent waithandle = new AutoResetEvent(false);
	}
}

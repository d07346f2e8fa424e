/*
 * Wraps a native driver for the measuring programme slots of a logger device. MeasProg reads the
 * device's list of programme IDs, filters it to the visible programmes and caches it per CAN ID,
 * then maps between indexes into that list and the byte IDs the driver expects. GetLoggerPgm and
 * SetLoggerPgm translate between the driver's TMEASPROGSETTINGS struct and LoggerProgramme2010.
 * Active reads or switches the running programme, and SetActiveAction starts or stops it, on
 * several boxes when the programme is flagged for all. Driver calls run under a lock on the shared
 * device object, with the driver timeout raised around slow calls, while LocationDescr2010,
 * Messbox and Messboxes hold location records and boxes keyed by CAN ID.
 */
namespace ElnoRex.Obbera350_2010
{
    using NValidate.Framework;
	using System;
	using Log = SydaTia.Log;
    using System.Threading;
    using ElnoRex.Obbera350;
    using SydaTia;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    /// <summary>
    /// predefined measuring programme slot
    /// </summary>
	internal class MeasProg
	{
        /// <summary>
        /// Bit mask tested against dwFlags: when bit 0 is set the programme is marked for all
        /// boxes, which SetActiveAction uses to start or stop it on several boxes at once.
        /// </summary>
        private const int INT_FOR_ALL_FLAG_SET = 1;
        private Settings m_settings;

		/// <summary>
		/// The ID cache starts empty and is filled lazily by GetProgIds the first time each CAN ID
		/// is used; all device access goes through the given settings object.
		/// </summary>
		public MeasProg(Settings settings)
		{
			m_settings = settings;
            m_ProgIdCache = new Dictionary<int, int[]>();
		}

		/// <summary>
		/// Counts only visible programmes, so valid indexes elsewhere run from 0 to this count
		/// minus 1; the first call for the current CAN ID reads the list from the device.
		/// </summary>
		public int GetNumberOfVisibleLoggerPgms() { return GetProgIds().Length; }

        /// <summary>
        /// Reads the settings of the programme at a visible index and converts them to a
        /// LoggerProgramme2010. The index is mapped through GetProgIds to the device's byte ID;
        /// e.g. with visible IDs {3, 5, 9}, index 2 reads programme 9.
        /// </summary>
        public LoggerProgramme2010 GetLoggerPgm(int iPgmIndex)
        {
            LetOnlyAllowedDevicesPass(m_settings.DeviceType);
            int[] vecIds = GetProgIds();
            Demand.That(iPgmIndex, "iPgmIndex").IsInRange(0, vecIds.Length - 1);
            m_settings.CheckConnection();

            TMEASPROGSETTINGS stMpl;
            int iErr;
            // The lock on the device object serializes driver calls with the other methods; C#
            // locks are reentrant, so nested calls such as Active inside this block take it again
            // without blocking.
            lock (m_settings.Device)
            {
                stMpl = new TMEASPROGSETTINGS();
                iErr = DriverObbera350_2010.OBBERA350SPI_GetMeasProgSettings(m_settings.DeviceID, (byte)vecIds[iPgmIndex], ref stMpl);
                // With an analog box attached, a failed read is retried up to two more times, each
                // retry preceded by an IsAlive call on the device; without one, the first error
                // goes straight to HandleError.
                if (m_settings.HasAnalogBox)
                {
                    if (iErr < 0)
                    {
                        m_settings.Device.IsAlive();
                        iErr = DriverObbera350_2010.OBBERA350SPI_GetMeasProgSettings(m_settings.DeviceID, (byte)vecIds[iPgmIndex], ref stMpl);
                        if (iErr < 0)
                        {
                            m_settings.Device.IsAlive();
                            iErr = DriverObbera350_2010.OBBERA350SPI_GetMeasProgSettings(m_settings.DeviceID, (byte)vecIds[iPgmIndex], ref stMpl);
                        }
                    }
                }
                Helper2010.HandleError(iErr, "GetMeasProgSettings", m_settings.Device);

                LoggerProgramme2010 loggerPgm = new LoggerProgramme2010();
                loggerPgm.iIndexOnDevice = iPgmIndex;
                loggerPgm.SubMeasType = new MeasType(stMpl.byProgSubType);
                loggerPgm.strName = stMpl.szProgName;
                loggerPgm.CanID = m_settings.CanID;

                // Start type bytes 0, 1 and 2 map to direct, time and trigger; any other value is
                // logged with the programme name and reported through ThrowError.
                switch (stMpl.byStartType)
                {
                    case 0:
                        loggerPgm.startCondition = StartCondition.START_DIRECTLY;
                        break;
                    case 1:
                        loggerPgm.startCondition = StartCondition.START_TIME;
                        break;
                    case 2:
                        loggerPgm.startCondition = StartCondition.START_TRIGGER;
                        break;
                    default:
                        m_settings.Device.OnLogMessage(Log.LogType.ERROR, 0, "unknown start condition: " + stMpl.byStartType + " at " + stMpl.szProgName);
                        m_settings.Device.ThrowError(DeviceError.ERROR_UNKNOWN, "unknown start condition: " + stMpl.byStartType);
                        break;
                }
                // The start time is decoded only for a time start and the trigger mode only for a
                // trigger start; the other field keeps its LoggerProgramme2010 default.
                if (loggerPgm.startCondition == StartCondition.START_TIME)
                    loggerPgm.startTime = Helper2010.DateTimeFromFileTime(stMpl.tStart.StartTime);
                if (loggerPgm.startCondition == StartCondition.START_TRIGGER)
                    loggerPgm.TriggerStartMode = stMpl.tStart.tTriggerInfo.Mode;

                // The cycle count defaults to 1 and is replaced by byMaxCycles only when the end
                // type is cycles. End types 0 and 4 both map to STOP_MANUAL, and SetLoggerPgm
                // writes STOP_MANUAL back as 0, so a stored 4 becomes 0 after a round trip.
                loggerPgm.byCycles = 1;
                switch (stMpl.byEndType)
                {
                    case 0:
                        loggerPgm.stopCondition = StopCondition.STOP_MANUAL;
                        break;
                    case 1:
                        loggerPgm.stopCondition = StopCondition.STOP_TIME;
                        break;
                    case 2:
                        loggerPgm.stopCondition = StopCondition.STOP_TRIGGER;
                        break;
                    case 3:
                        loggerPgm.stopCondition = StopCondition.STOP_CYCLES;
                        break;
                    case 4:
                        loggerPgm.stopCondition = StopCondition.STOP_MANUAL;
                        break;
                    default:
                        m_settings.Device.ThrowError(DeviceError.ERROR_UNKNOWN, "unknown stop condition");
                        break;
                }
                switch (loggerPgm.stopCondition)
                {
                    case StopCondition.STOP_TIME:
                        loggerPgm.stopTime = Helper2010.DateTimeFromFileTime(stMpl.tEnd.EndTime);
                        break;
                    case StopCondition.STOP_TRIGGER:
                        loggerPgm.TriggerStopMode = stMpl.tEnd.tTriggerInfo.Mode;
                        break;
                    case StopCondition.STOP_CYCLES:
                        loggerPgm.byCycles = stMpl.tEnd.byMaxCycles;
                        break;
                }

                // Device phases are in seconds while the object holds minutes; integer division
                // truncates, e.g. a dwTestDataPhase of 150 s becomes iGastime 2. The data rate
                // stays in seconds unchanged.
                loggerPgm.iCycle = (int)stMpl.dwTestDataRate;
                loggerPgm.iGastime = (int)(stMpl.dwTestDataPhase / 60);
                loggerPgm.iFreshAir = (int)(stMpl.dwRinsePhase / 60);
                loggerPgm.MeanValue = stMpl.bAverage == 0 ? false : true;
                loggerPgm.Pellistor = stMpl.bPellistor == 0 ? false : true;
                loggerPgm.dwRampUpPhase = stMpl.dwRampUpPhase;
                loggerPgm.dwRampUpDataRate = stMpl.dwRampUpDataRate;
                loggerPgm.dwRiseDataRate = stMpl.dwRinseDataRate;
                loggerPgm.Flags = stMpl.dwFlags;

                // Active queries the device again for the running programme and compares its
                // visible index with this one.
                if (iPgmIndex == Active)
                {
                    loggerPgm.bIsActive = true;
                }
                else
                {
                    loggerPgm.bIsActive = false;
                }
                // dwFlags is copied whole into Flags, while bForAllBoxes comes from bit 0 alone,
                // e.g. dwFlags 3 gives true and dwFlags 2 gives false.
                loggerPgm.bForAllBoxes = ((stMpl.dwFlags & INT_FOR_ALL_FLAG_SET) == INT_FOR_ALL_FLAG_SET);

                return loggerPgm;
            }
        }


        /// <summary>
        /// Each read of UpperBounds or LowerBounds overwrites these static fields with a newly
        /// built object, so a caller changing the returned limits affects no later read.
        /// </summary>
        private static LoggerProgramme2010 max;
        private static LoggerProgramme2010 min;
        /// <summary>
        /// Maximum values that SetLoggerPgm enforces; units follow the trailing comments, minutes
        /// for gas, fresh air and ramp-up phase, seconds for the rates and the cycle.
        /// </summary>
        public static LoggerProgramme2010 UpperBounds
        {
            get
            {
                max = new LoggerProgramme2010();
                max.iGastime = 240; // [min]
                max.iFreshAir = 1440; // [min]
                max.iCycle = 3600; // [s], prinzipiell geht auch mehr, allerdings im DevManBox gibt es keine Eingabe über einer gewissen Zeit oberhalb von 3600s...
                max.dwRampUpPhase = 480; // [min]
                max.dwRampUpDataRate = 480; // [s]
                max.dwRiseDataRate = 480; // [s]
                max.byCycles = 200;
                return max;
            }    
        }

        /// <summary>
        /// Minimum values that SetLoggerPgm enforces through IsInRange; together with UpperBounds
        /// they give, e.g., iFreshAir from 5 to 1440 minutes and byCycles from 1 to 200.
        /// </summary>
        public static LoggerProgramme2010 LowerBounds
        {
            get
            {
                min = new LoggerProgramme2010();
                min.iGastime = 1; // [min]
                min.iFreshAir = 5; // [min]
                min.iCycle = 1; // [s]
                min.dwRampUpPhase = 120; // [min]
                min.dwRampUpDataRate = 0; // [s]
                min.dwRiseDataRate = 0; // [s]
                min.byCycles = 1;
                return min;
            }
        }
        /// <summary>
        /// Visible programme IDs per CAN ID. SetActiveAction switches m_settings.CanID between
        /// boxes, so each box keeps its own entry, and entries persist until Reset clears them all.
        /// </summary>
        private Dictionary<int, int[]> m_ProgIdCache;

        /// <summary>
        /// Returns the device's programme IDs that are neither flagged invisible nor of the
        /// excluded sub type, in the order the device lists them. The first call per CAN ID reads
        /// the list from the device and caches it; later calls return the cached array without
        /// device traffic.
        /// </summary>
        private int[] GetProgIds()
        {
            m_settings.CheckConnection();
            LetOnlyAllowedDevicesPass(m_settings.Device.DeviceType); // otherwise BIMMODE GetActiveMeasProg errors

            lock (m_settings.Device)
            {
                if (!m_ProgIdCache.ContainsKey(m_settings.CanID))
                {
                    // The timeout is raised to 5000 for the list read and the per-programme reads,
                    // then set back to 0 after the loop.
                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000); // 390_2010 needs this. 332_12 doesn't return stuff if it isn't present

                    byte byNum = 0;
                    // The buffer holds up to 255 one-byte IDs; the driver reports how many it
                    // filled in byNum.
                    uint len = (uint)(byte.MaxValue * Marshal.SizeOf(typeof(byte)));
                    IntPtr ptr = Marshal.AllocHGlobal((int)len);
                    int iErr = DriverObbera350_2010.OBBERA350SPI_GetMeasprogIDList(m_settings.DeviceID, ref byNum, ptr, len);
                    Helper2010.HandleError(iErr, "GetMeasprogIDList", m_settings.Device, ptr);
                    // An empty list is reported through ThrowError rather than being cached as an
                    // empty array.
                    if (byNum < 1)
                    {
                        m_settings.Device.ThrowError(DeviceError.ERROR_UNKNOWN, "no measprogs on device " + m_settings.CanID);
                    }

                    List<int> vecIds = new List<int>();
                    // Each ID needs a settings read only to test it: bit 1 of dwFlags marks a
                    // programme invisible and logs it, and a sub type byte of -101 when read as
                    // signed is also left out, without a log message.
                    for (int iTest = 0; iTest < byNum; ++iTest)
                    {
                        int iTemp = Marshal.ReadByte(ptr, iTest * Marshal.SizeOf(typeof(byte)));
                        TMEASPROGSETTINGS stMpl = new TMEASPROGSETTINGS();
                        iErr = DriverObbera350_2010.OBBERA350SPI_GetMeasProgSettings(m_settings.DeviceID, (byte)iTemp, ref stMpl);
                        Helper2010.HandleError(iErr, "GetMeasProgSettings", m_settings.Device);
                        if ((stMpl.dwFlags & 2u) != 2u) // invisible flag
                        {
                            if ((sbyte)stMpl.byProgSubType != -101)
                            {// measp31 klappt das nicht
                                vecIds.Add(iTemp);
                            }
                        }
                        else
                        {
                            m_settings.Device.OnLogMessage(Log.LogType.INFO, 0, "programme #" + iTemp + " was invisible: " + stMpl.szProgName);
                        }
                    }

                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0); // set timeout zero at the end

                    // Only the filtered IDs are stored, so indexes used by callers are positions
                    // in this array, not device IDs.
                    m_ProgIdCache[m_settings.CanID] = vecIds.ToArray();
                }
                return m_ProgIdCache[m_settings.CanID];
            }
        }

      
		/// <summary>
		/// gets/sets activities concerning the progID
		/// when the amount of regular MP exceeds 27 (due to DevManBox memory shortage),
		/// the active MP will be the first service MP in the device memory
		/// -> don't know how to tackle this right, yet
		/// </summary>
		public int Active
		{
			// Maps the device's active programme ID to its index in the visible list. An ID of
			// 0xFF, or one not in the list such as an invisible programme, yields
			// INACTIVE_MEASPROG_ID; e.g. visible IDs {3, 5, 9} and device ID 9 give index 2.
			get
			{
                m_settings.CheckConnection();
                lock (m_settings.Device)
                {
                    int iIndex = Constants350.INACTIVE_MEASPROG_ID;
                    byte byActiveId = GetActiveMeasProgIdFromDevice();
                    int[] progIds = GetProgIds();
                    if (byActiveId != 0xFF)
                    {
                        for (int i = 0; i < progIds.Length; ++i)
                        {
                            if (progIds[i] == byActiveId)
                            {
                                iIndex = i;
                                break;
                            }
                        }
                    }
                    return iIndex;
                }
			}
			// Switches the active programme by index and sends nothing when it already matches.
			// Otherwise any running programme is first deactivated by sending
			// INACTIVE_MEASPROG_ID, then the new one is activated by its device ID, with a one
			// second pause after each call before its error is checked.
			set
			{
                Demand.That(value, "value for active").IsLessThan(GetNumberOfVisibleLoggerPgms());
                LetOnlyAllowedDevicesPass(m_settings.DeviceType);
				int[] progIds = GetProgIds();
				m_settings.CheckConnection();
				// Active reads the device on every access, so this check and the one inside the
				// lock each query it again.
				if (Active != value)
				{
                    lock (m_settings.Device)
                    {
                        if (Active != Constants350.INACTIVE_MEASPROG_ID) // deactivate, only when there is really something to deactivate
                        {
                            m_settings.Device.OnLogMessage(Log.LogType.VERBOSE, 0, "trying to deactivate measprog");
                            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000); // measp44 needs this OFTEN when the power was turned off; let's just use 5s everywhere
                            int deactivate = DriverObbera350_2010.OBBERA350SPI_SetActiveMeasProg(m_settings.DeviceID, (byte)Constants350.INACTIVE_MEASPROG_ID);
                            Thread.Sleep(1000); // Some settings take some time to initialize, noticeable by freshair twinkling still afterwards.
                            Helper2010.HandleError(deactivate, "SetActiveMeasProg", m_settings.Device);
                        }
                        // Passing INACTIVE_MEASPROG_ID as the value only deactivates; no programme
                        // is activated afterwards.
                        if (value != Constants350.INACTIVE_MEASPROG_ID)
                        {
                            m_settings.Device.OnLogMessage(Log.LogType.VERBOSE, 0, "trying to set active measprog=" + value + " (index) / " + progIds[value] + " (i)d");
                            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000); // measp44 needs this OFTEN when the power was turned off; let's just use 5s everywhere
                            int iErr = DriverObbera350_2010.OBBERA350SPI_SetActiveMeasProg(m_settings.DeviceID, (byte)progIds[value]);
                            Thread.Sleep(1000); // Some settings take some time to initialize, noticeable by freshair twinkling still afterwards.
                            Helper2010.HandleError(iErr, "SetActiveMeasProg", m_settings.Device);
                        }
                        DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0); // set timeout zero at the end
                    }
				}
				   
			}
		}

        /// <summary>
        /// Asks the driver which programme ID is running, with an 8000 timeout for the call. The
        /// timeout is reset to 0 before HandleError, so it is restored whatever the result; the raw
        /// byte ID is returned and Active converts it to an index.
        /// </summary>
        public byte GetActiveMeasProgIdFromDevice()
        {
            byte byActiveId = 0;
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 8000); // 4000 is a little bit hard when analogbox is attached
            int iErr = DriverObbera350_2010.OBBERA350SPI_GetActiveMeasProg(m_settings.DeviceID, ref byActiveId);
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0); // set timeout zero at the end
            Helper2010.HandleError(iErr, "GetActiveMeasProg", m_settings.Device);
            m_settings.Device.OnLogMessage(Log.LogType.INFO, 0, "active meas prog is " + byActiveId);
            return byActiveId;
        }

        /// <summary>
        /// Writes a LoggerProgramme2010 into the slot at a visible index. The object's runtime type
        /// must be exactly LoggerProgramme2010, not a subclass, and each numeric field is range
        /// checked against LowerBounds and UpperBounds before any device call.
        /// </summary>
        public void SetLoggerPgm(int iPgmIndex, LoggerProgramme loggerPgm)
        {
            m_settings.CheckConnection();
            int[] progIds = GetProgIds();

			Demand.That(loggerPgm.GetType(), "type of loggerPgm").IsEqualTo(typeof(LoggerProgramme2010));
			LoggerProgramme2010 loggerPgm2010 = (LoggerProgramme2010)loggerPgm;

            Demand.That(iPgmIndex, "iPgmIndex").IsInRange(0, progIds.Length - 1);
            Demand.That(loggerPgm2010, "loggerPgm").IsNotNull();

            Demand.That(loggerPgm2010.byCycles, "iCycles").IsInRange(LowerBounds.byCycles, UpperBounds.byCycles);
            // Names longer than 20 characters are rejected, and start and stop times, when used,
            // must not lie before the current local time.
            Demand.That(loggerPgm2010.strName.Length, "strName.Length").IsLessThanOrEqualTo(20);
            Demand.That(loggerPgm2010.iGastime, "iGastime").IsInRange(LowerBounds.iGastime, UpperBounds.iGastime);
            Demand.That(loggerPgm2010.iFreshAir, "iFreshAir").IsInRange(LowerBounds.iFreshAir, UpperBounds.iFreshAir);
            if (loggerPgm2010.startCondition == StartCondition.START_TIME)
                Demand.That(loggerPgm2010.startTime, "startTime").IsGreaterThanOrEqualTo(DateTime.Now);

            if (loggerPgm2010.stopCondition == StopCondition.STOP_TIME)
                Demand.That(loggerPgm2010.stopTime, "stopTime").IsGreaterThanOrEqualTo(DateTime.Now);
            // STOP_SAME_RUN_TIME has no device end type in the switch below, so it is rejected
            // here.
            Demand.That(loggerPgm.stopCondition, "stopCondition").IsNotEqualTo(StopCondition.STOP_SAME_RUN_TIME);
            Demand.That(loggerPgm2010.dwRampUpPhase, "dwRampUpPhase").IsInRange(LowerBounds.dwRampUpPhase, UpperBounds.dwRampUpPhase);
            Demand.That(loggerPgm2010.dwRampUpDataRate, "dwRampUpDataRate").IsInRange(LowerBounds.dwRampUpDataRate, UpperBounds.dwRampUpDataRate);
            Demand.That(loggerPgm2010.dwRiseDataRate, "dwRiseDataRate").IsInRange(LowerBounds.dwRiseDataRate, UpperBounds.dwRiseDataRate);

            lock (m_settings.Device)
            {
                // The current settings are read first, so fields this method does not set, such as
                // the flags, keep their device values when written back.
                TMEASPROGSETTINGS stMpl= new TMEASPROGSETTINGS();
                int iErr = DriverObbera350_2010.OBBERA350SPI_GetMeasProgSettings(m_settings.DeviceID, (byte)progIds[iPgmIndex], ref stMpl);
                // The slot currently running on the device may not be overwritten; this is checked
                // before the read error is handled.
                if (this.Active == iPgmIndex)
                {
                    m_settings.Device.ThrowError(DeviceError.ERROR_HARDWARE, "tried to overwrite active measprog");
                }
                Helper2010.HandleError(iErr, "GetMeasProgSettings", m_settings.Device);

                // Averaging cycle, programme type and average sample count are always written as
                // 0, whatever the device held.
                stMpl.dwMeanValueCycle = 0;
                stMpl.byProgType = 0; // (byte)TMEASPROGSETTINGS.PROGRAM_TYPE.FLOPPY_LOGGER
                stMpl.wAverageSamples = 0;

                stMpl.byProgSubType = (loggerPgm2010.SubMeasType).ToByte();
                stMpl.szProgName = loggerPgm2010.strName;

                // Enum values map back to the same bytes GetLoggerPgm reads, and only the time or
                // trigger field matching the chosen type is set; the other keeps the value read
                // from the device.
                switch (loggerPgm2010.startCondition)
                {
                    case StartCondition.START_DIRECTLY:
                        stMpl.byStartType = 0; // TSTART_TYPE.START_MANUAL
                        break;
                    case StartCondition.START_TIME:
                        stMpl.byStartType = 1; // TSTART_TYPE.START_TIME
                        stMpl.tStart.StartTime = Helper2010.FileTimeFromDateTime(loggerPgm2010.startTime);
                        break;
                    case StartCondition.START_TRIGGER:
                        stMpl.byStartType = 2; // TSTART_TYPE.START_TRIGGER
                        stMpl.tStart.tTriggerInfo.Mode = loggerPgm2010.TriggerStartMode;
                        break;
                }

                switch (loggerPgm2010.stopCondition)
                {
                    case StopCondition.STOP_TIME:
                        stMpl.byEndType = 1; // TEND_TYPE.END_TIME
                        stMpl.tEnd.EndTime = Helper2010.FileTimeFromDateTime(loggerPgm2010.stopTime);
                        break;
                    case StopCondition.STOP_TRIGGER:
                        stMpl.byEndType = 2; // TEND_TYPE.END_TRIGGER
                        stMpl.tEnd.tTriggerInfo.Mode = loggerPgm2010.TriggerStopMode;
                        break;
                    case StopCondition.STOP_CYCLES:
                        stMpl.byEndType = 3; // TEND_TYPE.END_#CYCLE
                        stMpl.tEnd.byMaxCycles = loggerPgm2010.byCycles;
                        break;
                    case StopCondition.STOP_MANUAL:
                        stMpl.byEndType = 0; // TEND_TYPE.END_MANUAL
                        break;
                }
                
                // Minutes are converted to the device's seconds, e.g. iGastime 3 is stored as 180
                // and iFreshAir 5 as 300; the data rate is already in seconds.
                stMpl.dwTestDataPhase = (uint)(loggerPgm2010.iGastime * 60); // sec
                stMpl.dwTestDataRate = (uint)loggerPgm2010.iCycle; // sec
                stMpl.dwRinsePhase = (uint)(loggerPgm2010.iFreshAir * 60); // sec

                stMpl.dwRampUpDataRate = loggerPgm2010.dwRampUpDataRate; // sec
                stMpl.dwRampUpPhase = loggerPgm2010.dwRampUpPhase; // min
                stMpl.dwRinseDataRate = loggerPgm2010.dwRiseDataRate; // min

                // byNumCycles takes the cycle count for every stop condition, while
                // tEnd.byMaxCycles is set only for STOP_CYCLES.
                stMpl.byNumCycles = loggerPgm2010.byCycles;

                if (loggerPgm2010.MeanValue)
                {
                    stMpl.bAverage = 1;// TRUE;
                }
                else
                {
                    stMpl.bAverage = 0;// FALSE;
                }
                
                // bZeroAfterProgram is written from the object but is not read back by
                // GetLoggerPgm.
                if (loggerPgm2010.bZeroSensorAfterProgramme)
                {
                    stMpl.bZeroAfterProgram = 1; //TRUE;
                }
                else
                {
                    stMpl.bZeroAfterProgram = 0; //FALSE;
                }

                if (loggerPgm2010.Pellistor)
                {
                    stMpl.bPellistor = 1;
                }
                else
                {
                    stMpl.bPellistor = 0;
                }

                iErr = DriverObbera350_2010.OBBERA350SPI_SetMeasProgSettings(m_settings.DeviceID, stMpl);
                Helper2010.HandleError(iErr, "SetMeasProgSettings", m_settings.Device);
            }
        }

		/// <summary>
		/// Starts or stops the active programme. When it is flagged for all boxes and the device
		/// type is neither 330_2L nor 350_2Plus, the action goes to every 352 logger box whose
		/// active index equals the current box's; otherwise only the current box is addressed.
		/// </summary>
		public void SetActiveAction(ProgAction350 action)
        {
            m_settings.CheckConnection();
            lock (m_settings.Device)
            {
                int iActProgId = Active;
                if (m_settings.DeviceType != DeviceType.Obbera330_2LLogger
                    && m_settings.DeviceType != DeviceType.Obbera350_2PlusLogger
                    && Active != Constants350.INACTIVE_MEASPROG_ID
                    && GetLoggerPgm(iActProgId).bForAllBoxes == true
                    )
                {
                    // m_settings.CanID selects the box that every driver call and the ID cache
                    // refer to, so it is swapped per box and restored in finally even if a call
                    // fails.
                    int actualCanID = m_settings.CanID;
                    try
                    {
                    foreach (Messbox measBox in m_settings.Messboxes.Values)
                    {
                        if (measBox.DeviceType == DeviceType.Obbera352Logger)
                        {
                            m_settings.CanID = measBox.CanID;
                            int iActProg = Active;
                            // Indexes are compared, and each box's index comes from its own cached
                            // visible list.
                            if (iActProg == iActProgId) // If already active measprog not active, start could create unknown behaviour
                            {
                                StartStopOne(action);
                            }

                        }
                    }
                    }
                    finally
                    {
                        m_settings.CanID = actualCanID;
                    }
                }
                else
                {
                    StartStopOne(action);
                }
                // The timeout is left at 5000 after the action, whereas most other methods reset
                // it to 0.
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000);
            }
		}


        /// <summary>
        /// Dispatches on the action after the device type check; any action other than Start or
        /// Stop is reported as a usage error.
        /// </summary>
        private void StartStopOne(ProgAction350 action)
        {
			LetOnlyAllowedDevicesPass(m_settings.DeviceType);
            switch (action)
            {
                case ProgAction350.Start:
					StartOne();
					break;
                case ProgAction350.Stop:
					StopOne();
					break;
                default:
                    m_settings.Device.ThrowError(DeviceError.ERROR_USAGE);
                    break;
            }

        }


        /// <summary>
        /// Sends the user go-on command to the selected box; unlike most methods here, the
        /// connection check runs inside the lock.
        /// </summary>
        public void SetUserGoOn()
        {
            lock (m_settings.Device)
            {
                m_settings.CheckConnection();
                int iErr = DriverObbera350_2010.OBBERA350SPI_SetMeasProgUserGoOn(m_settings.DeviceID);
                Helper2010.HandleError(iErr, "SetMeasProgUserGoOn", m_settings.Device);
            }
            
        }


		/// <summary>
		/// Start and stop commands use a 5000 timeout and leave it set; they act on whatever
		/// programme is active on the box selected by CanID.
		/// </summary>
		private void  StartOne()
		{
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000);
            int iErr = DriverObbera350_2010.OBBERA350SPI_SetStartMeasProg(m_settings.DeviceID);
            Helper2010.HandleError(iErr, "SET_START_MEASPROG", m_settings.Device);
		}


		private void  StopOne()
		{
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000);
            int iErr = DriverObbera350_2010.OBBERA350SPI_SetStopMeasProg(m_settings.DeviceID);
            Helper2010.HandleError(iErr, "SET_STOP_MEASPROG", m_settings.Device);
		}

		/// <summary>
		/// Resets ID list of measurement programmes. Needed if programms of a device were changed.
		/// </summary>
		public void Reset()
		{
            // Clears the lists of all boxes, not only the current CAN ID, so the next GetProgIds
            // call for any box reads the device again.
            m_ProgIdCache.Clear();
		}
        
        /// <summary>
        /// Checks if type is DeviceManBoxB or BasicBoxA or FloppyLogger2L
        /// </summary>
        private void LetOnlyAllowedDevicesPass(DeviceType type)
        {
            // Only the three logger types pass, and any other type is reported as
            // ERROR_DEVICE_WRONG_TYPE; callers pass either m_settings.DeviceType or
            // m_settings.Device.DeviceType.
            if (type != DeviceType.Obbera352Logger && type != DeviceType.Obbera330_2LLogger && type != DeviceType.Obbera350_2PlusLogger)
            {
                m_settings.Device.ThrowError(DeviceError.ERROR_DEVICE_WRONG_TYPE);
            }
        }
	}
    /// <summary>
    /// Extends a plain location with the folder and measuring-place records the driver uses,
    /// identified by folder and place numbers.
    /// </summary>
    internal class LocationDescr2010 : LocationDescr
    {
        public MEASPLACEINFO MeasPlace;
        public FOLDERINFO Folder;

        public LocationDescr2010()
        { }
        /// <summary>
        /// Copies every plain field from locPlain and creates empty records that carry only the
        /// numbers; the folder number is stored both in the place header and in the folder record.
        /// </summary>
        public LocationDescr2010(LocationDescr locPlain, uint uFolder, uint uMeasPlace)
        {
            CanID = locPlain.CanID;
            strFolder = locPlain.strFolder;
            strLocation = locPlain.strLocation;
            strName = locPlain.strName;
            strRoad = locPlain.strRoad;
            strZIP = locPlain.strZIP;
            strCity = locPlain.strCity;
            CrossSectionType = locPlain.CrossSectionType;
            CrossDimA = locPlain.CrossDimA;
            CrossDimB = locPlain.CrossDimB;
            PitotFactor = locPlain.PitotFactor;
            TempAmbAir = locPlain.TempAmbAir;
            HumAmbAir = locPlain.HumAmbAir;
            DewpAmbAir = locPlain.DewpAmbAir;
            AbsPressure = locPlain.AbsPressure;
            TelltaleNumber = locPlain.TelltaleNumber;
            Altitude = locPlain.Altitude;
            Refrigerant = locPlain.Refrigerant;
            Fuel = locPlain.Fuel;
            IsActiveMeasurePlace = locPlain.IsActiveMeasurePlace;

            MeasPlace = new MEASPLACEINFO();
            MeasPlace.stMeasPlaceHeader = new MEASPLACEHEADER();
            MeasPlace.stMeasPlaceHeader.dwMeasPlaceNr = uMeasPlace;
            MeasPlace.stMeasPlaceHeader.dwFolderNr = uFolder;
            Folder = new FOLDERINFO();
            Folder.dwFolderNr = uFolder;        
        }
        public bool FolderContainsIdenticalData(FOLDERINFO folderGiven)
        {
            return DoFoldersContainIdenticalData(Folder, folderGiven);
        }


        /// <summary>
        /// Only dimensions, measuring parameters, application and name are compared; other header
        /// fields such as the place and folder numbers are ignored.
        /// </summary>
        public bool MeasplaceContainsIdenticalData(MEASPLACEINFO measPlaceGiven)
        {
            bool bFlag = false;
            if (MeasPlace.stDimensions.Equals(measPlaceGiven.stDimensions) &&
                MeasPlace.stMeasParams.Equals(measPlaceGiven.stMeasParams) &&
                MeasPlace.stMeasPlaceHeader.eApplication == measPlaceGiven.stMeasPlaceHeader.eApplication
                && MeasPlace.stMeasPlaceHeader.ecName == measPlaceGiven.stMeasPlaceHeader.ecName
                )
            {
                bFlag = true;
            }
            return bFlag;
        }

        /// <summary>
        /// Two folders match when folder name, contact, street, ZIP code and city are all equal.
        /// </summary>
        public static bool DoFoldersContainIdenticalData(FOLDERINFO folderOne, FOLDERINFO folderTwo)
        {
            bool bFlag = false;
            if (folderOne.ecFolderName == folderTwo.ecFolderName && folderOne.ecContactName == folderTwo.ecContactName && folderOne.ecStreet == folderTwo.ecStreet && folderOne.ecZIPCode == folderTwo.ecZIPCode && folderOne.ecCity == folderTwo.ecCity)
            {
                bFlag = true;
            }
            return bFlag;
        }

        /// <summary>
        /// Overwrites the compared fields of mpl with this location's values when any of them
        /// differ and returns the result; the place and folder numbers in mpl stay as given.
        /// </summary>
        public MEASPLACEINFO CopyToMeasPlace(MEASPLACEINFO mpl)
        {
            if (!MeasplaceContainsIdenticalData(mpl))
            {
                mpl.stDimensions = MeasPlace.stDimensions;
                mpl.stMeasParams = MeasPlace.stMeasParams;
                mpl.stMeasPlaceHeader.eApplication = MeasPlace.stMeasPlaceHeader.eApplication;
                mpl.stMeasPlaceHeader.ecName = MeasPlace.stMeasPlaceHeader.ecName;
            }

            return mpl;
        }

        /// <summary>
        /// Copies city, contact, street and ZIP code when the folders differ; the folder name takes
        /// part in the comparison but is left as given.
        /// </summary>
        public FOLDERINFO CopyToFolder(FOLDERINFO fld)
        {
            if (!FolderContainsIdenticalData(fld))
            {
                fld.ecCity = Folder.ecCity;
                fld.ecContactName = Folder.ecContactName;
                fld.ecStreet = Folder.ecStreet;
                fld.ecZIPCode = Folder.ecZIPCode;
            }

            return fld;
        }
    }
    
    public class Messbox
    {
        /// <summary>Box types of the 350 2010 system: T350 is the analyser box.</summary>
        public static class Type { public const DeviceType T350 = DeviceType.DT_obbera350_M_USB; }
        public enum TypeEnum { Obbera350Top = (int)DeviceType.DT_obbera350_M_USB }

        private int m_iCanID;
        private int m_iNumOnlineChannels;
        private DeviceType m_deviceType;
        private string m_iSerialNumber;
        private string m_strDeviceName;
        private int m_iCodepage;
        private bool m_bHasMultiplePrograms;
        private bool m_bIsUnicode;
        private string m_strFuel;
        /// <summary>
        /// Defaults mark an unset box: CAN ID and channel count -1, type Unknown, empty strings,
        /// code page 437 and both flags false.
        /// </summary>
        public Messbox()
        {
            m_iCanID = -1;
            m_iNumOnlineChannels = -1;
            m_deviceType = DeviceType.Unknown;
            m_iSerialNumber = String.Empty;
            m_strDeviceName = String.Empty;
            m_iCodepage = 437;
            m_bHasMultiplePrograms = false;
            m_bIsUnicode = false;
            m_strFuel = String.Empty;
        }

        public int CanID
        {
            get { return m_iCanID; }
            set { m_iCanID = value; }
        }
        public int NumOnlineChannels
        {
            get { return m_iNumOnlineChannels; }
            set { m_iNumOnlineChannels = value; }
        }
        public DeviceType DeviceType
        {
            get { return m_deviceType; }
            set { m_deviceType = value; }
        }
        public string SerialNumber
        {
            get { return m_iSerialNumber; }
            set { m_iSerialNumber = value; }
        }
        public string DeviceName
        {
            get { return m_strDeviceName; }
            set { m_strDeviceName = value; }
        }
        public int Codepage
        {
            get { return m_iCodepage; }
            set { m_iCodepage = value; }
        }
        public bool HasMultiplePrograms
        {
            get { return m_bHasMultiplePrograms; }
            set { m_bHasMultiplePrograms = value; }
        }
        public bool IsUnicode
        {
            get { return m_bIsUnicode; }
            set { m_bIsUnicode = value; }
        }
    }
    /// <summary>
    /// Boxes kept in CAN ID order, the key SortedList sorts by.
    /// </summary>
    public class Messboxes : SortedList<int, Messbox>
    {
        private Device m_obbera350_2010;

        public Messboxes(Device obbera350)
        {
            Demand.That(obbera350,"obbera350").IsNotNull();
            m_obbera350_2010 = obbera350;
        }

        /// <summary>
        /// Creates a box with code page 437 and adds it under its CAN ID; as with SortedList.Add,
        /// adding an existing key throws ArgumentException.
        /// </summary>
        public Messbox Add(int iCanID, DeviceType deviceType, string instrumentNo, string deviceName)
        {
            Messbox messbox = new Messbox();
            messbox.CanID = iCanID;
            messbox.DeviceType = deviceType;
            messbox.SerialNumber = instrumentNo;
            messbox.DeviceName = deviceName;
            messbox.Codepage = 437;
            base.Add(iCanID, messbox);
            return messbox;
        }
    }

}

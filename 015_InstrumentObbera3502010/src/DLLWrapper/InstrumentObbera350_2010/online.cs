/*
 * Drives online measurement across every measurement box in the shared settings, and reads and
 * writes the device's print text lines. Each Online method walks the boxes and points the settings
 * at one box by setting CanID (and usually DeviceType) before calling into settings or the driver.
 * Most methods hold a lock on the settings' Device object while doing so. ReadOnlineConfiguration
 * and ReadOnlineValues build lists in the same box and value order and append the same calculated
 * channels after each box. Start switches boxes into measurement, IsOnlineReady reports readiness
 * and zeroing progress through PercentZeroingPassed, and Stop ends it. Printer checks the line
 * index, text and device type before passing print text to the driver under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SydaTia.Log;

using ElnoRex.Obbera330General;
using System.Globalization;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>
    /// Holds online-measurement state for one settings object; the selected box in m_settings is
    /// shared mutable state, so each method reselects the box before every per-box call.
    /// </summary>
    class Online
    {
        /// <summary>
        /// Its CanID and DeviceType act as a cursor that the loops below move from box to box, so
        /// anything read from it depends on the last box selected.
        /// </summary>
        protected Settings m_settings;
        private int m_iAdditionalOnlineDigits;
        private bool m_bOnlineActive;
        private bool m_bOnlineValuesFreshAir;
        /// <summary>
        /// Durations in milliseconds of each GetCurrentValues call made by ReadOnlineValues; kept
        /// at no more than 20 entries, passed to ComputeConnectionQuality, and emptied by
        /// ReadOnlineConfiguration.
        /// </summary>
        private List<double> _onlineReadingTimes;

        /// <summary>
        /// Extra digits ReadOnlineValues asks for beyond each value's own exponent: it subtracts
        /// this from byExp, so byExp 2 with 1 extra digit is formatted with exponent 1.
        /// </summary>
        public int AdditionalOnlineDigits
        {
            get
            {
                return m_iAdditionalOnlineDigits;
            }
            set
            {
                // Negative values are reported through the device's ThrowError before the
                // assignment.
                if (value < 0)
                {
                    m_settings.Device.ThrowError(DeviceError.invalid_value);
                }
                m_iAdditionalOnlineDigits = value;
            }
        }

        public Online(Settings settings)
        {
            m_settings = settings;

            IsActive = false;
            // Goes through the property so the same non-negative check runs; 0 passes it.
            AdditionalOnlineDigits = 0;
            m_bOnlineValuesFreshAir = false;
            _onlineReadingTimes = new List<double>();
        }

        /// <summary>
        /// Smallest online cycle allowed for the number of connected boxes. One box, or none, gives
        /// 1. Via CanCaseXL the cycle grows in steps: 2 boxes give 1, 3-4 give 2, 5-8 give 3, and 9
        /// or more give 5. Via CAN cable it grows linearly, e.g. 4 boxes give 5 * (4 - 1) = 15.
        /// </summary>
        public int GetMinOnlineCycle()
        {
            int iMinCycle = 1;
            int iMessboxCount = m_settings.Messboxes.Count;

            if (iMessboxCount > 1)
            {
                if (m_settings.IsConnectedViaCanCaseXL)
                {
                    if (iMessboxCount < 9)
                    {
                        if (iMessboxCount < 5)
                        {
                            if (iMessboxCount < 3)
                            {
                                iMinCycle = 1;
                            }
                            else // 3-4 boxes
                            {
                                iMinCycle = 2;
                            }
                        }
                        else // 5-8 boxes
                        {
                            iMinCycle = 3;
                        }
                    }
                    else // 9 or more boxes
                    {
                        iMinCycle = 5;
                    }
                }
                else // connected via CAN cable
                {
                    iMinCycle = 5 * (iMessboxCount - 1);
                }
            }

            return iMinCycle;
        }

        /// <summary>
        /// Returns one label per online value, in the order ReadOnlineValues produces them: for
        /// each measurement box, unit and ident plus the CAN suffix of the selected box, followed
        /// by that box's calculated channels.
        /// </summary>
        public virtual string[] ReadOnlineConfiguration()
        {
            m_settings.Device.OnLogMessage(LogType.Detail, 0, "Entering ReadOnlineConfiguration");
            m_settings.CheckConnection();

            // Discards earlier timing samples, so connection quality is computed only from
            // readings made after this configuration was read.
            _onlineReadingTimes.Clear();

            List<string> alChannel = new List<string>();

            // The lock keeps CanID and DeviceType pointing at this box while its values are read;
            // other methods switch the same fields.
            lock (m_settings.Device)
            {
                foreach (Messbox messbox in m_settings.Messboxes.Values)
                {
                    if (m_settings.IsBoxWithMeasurement(messbox.DeviceType))
                    {
                        // Selects the box before SetOnlineMeasType and GetCurrentValues run, so
                        // both act with this box's settings in effect.
                        m_settings.CanID = messbox.CanID;
                        m_settings.DeviceType = messbox.DeviceType;

                        // May switch the box to flue gas mode, so the values read next come from
                        // the mode used online.
                        SetOnlineMeasType();

                        TVIEWVALUE[] tValues;
                        tValues = m_settings.GetCurrentValues();

                        foreach (TVIEWVALUE tValue in tValues)
                        {
                            String sUnit = IdToString.GetUnit(m_settings.DeviceType, tValue.tMeasValue.wUnit);
                            String sIdent = IdToString.GetIdent(m_settings.DeviceType, tValue.tChannelInfo.dwIdent);

                            // Label is unit, a space, then ident directly followed by the CAN
                            // suffix, e.g. unit "ppm" and ident "CO" give "ppm CO" plus the
                            // suffix.
                            alChannel.Add(sUnit + " " + sIdent + m_settings.GetCurrentCanSuffix());
                        }
                        // Appended after each box's measured channels, matching the values
                        // AddCalculatedOnlineValues appends in ReadOnlineValues.
                        AddCalculatedChannelsToOnlineConfiguration(alChannel);
                    }
                }

                m_settings.Device.OnLogMessage(LogType.Detail, 0, "Leaving  " + alChannel.Count + "ReadOnlineConfiguration");
                return alChannel.ToArray();
            }
        }

        /// <summary>
        /// Forces flue gas mode when the box's current measurement type is not usable online;
        /// otherwise leaves the mode unchanged.
        /// </summary>
        protected virtual void SetOnlineMeasType()
        {
            if (IsWrongMeasurementTypeForOnlineMeasurement())
            {
                m_settings.MeasMode = MeasMode.Fluegas;
            }
        }

        /// <summary>
        /// IGas350 boxes get a dilution factor channel before the fuel channel, and every other box
        /// gets only the fuel channel. Overrides must keep this in step with
        /// AddCalculatedOnlineValues so labels and values line up.
        /// </summary>
        protected virtual void AddCalculatedChannelsToOnlineConfiguration(List<string> channelList)
        {
            if (m_settings.DeviceType == DeviceType.IGas350)
            {
                channelList.Add(m_settings.Device.GetChannelIdent("DilutionFactor") + m_settings.GetCurrentCanSuffix());
            }

            channelList.Add(m_settings.Device.GetChannelIdent("Fuel") + m_settings.GetCurrentCanSuffix());
        }

        /// <summary>
        /// Returns one norm ID per measured value, in the same box and value order as the values
        /// read, without the calculated channels. The ID depends on both the channel ident and the
        /// unit; any pair not listed, such as ident 257 with unit 3, yields 0.
        /// </summary>
        public int[] ReadOnlineNormIDs()
        {
            m_settings.CheckConnection();

            List<int> alNormIDs = new List<int>();

            lock (m_settings.Device)
            {
                foreach (Messbox messbox in m_settings.Messboxes.Values)
                {
                    if (m_settings.IsBoxWithMeasurement(messbox.DeviceType))
                    {
                        m_settings.CanID = messbox.CanID;
                        m_settings.DeviceType = messbox.DeviceType;

                        TVIEWVALUE[] tValues;
                        tValues = m_settings.GetCurrentValues();

                        foreach (TVIEWVALUE tValue in tValues)
                        {
                            // Stays 0 when the ident or its unit has no mapping below.
                            int iNormID = 0;
                            uint dwIdent = tValue.tChannelInfo.dwIdent;
                            int wUnit = tValue.tMeasValue.wUnit;

                            // IDs are chosen by exact ident and unit pairs, e.g. ident 2306 with
                            // unit 131 gives 2304.
                            switch (dwIdent)
                            {
                                #region O2 Messkanal 1-3

                                case 257:
                                    if (wUnit == 1) iNormID = 1101;
                                    if (wUnit == 2) iNormID = 1102;
                                    break;
                                case 258:
                                    if (wUnit == 1) iNormID = 1001;
                                    if (wUnit == 2) iNormID = 1002;
                                    break;
                                case 263:
                                    if (wUnit == 1) iNormID = 1301;
                                    if (wUnit == 2) iNormID = 1302;
                                    break;

                                #endregion O2 Messkanal 1-3

                                #region CO, CO2, NO, NO2, SO2

                                case 769:
                                    if (wUnit == 23) iNormID = 4010;
                                    if (wUnit == 24) iNormID = 4011;
                                    if (wUnit == 25) iNormID = 4012;
                                    break;
                                case 1281:
                                    if (wUnit == 73) iNormID = 4999;
                                    break;
                                case 2305:
                                    if (wUnit == 130) iNormID = 2003;
                                    break;
                                case 2306:
                                    if (wUnit == 130) iNormID = 2303;
                                    if (wUnit == 131) iNormID = 2304;
                                    break;
                                case 2307:
                                    if (wUnit == 130) iNormID = 2703;
                                    if (wUnit == 131) iNormID = 2704;
                                    break;
                                case 2310:
                                    if (wUnit == 130) iNormID = 2103;
                                    if (wUnit == 131) iNormID = 2104;
                                    break;
                                case 2311:
                                    if (wUnit == 130) iNormID = 2403;
                                    if (wUnit == 131) iNormID = 2404;
                                    break;
                                case 2313:
                                    if (wUnit == 130) iNormID = 2603;
                                    if (wUnit == 131) iNormID = 2604;
                                    break;
                                // From here some idents map to a single ID whatever their unit.
                                case 2316:
                                    iNormID = 5121;
                                    break;
                                case 2317:
                                    if (wUnit == 130) iNormID = 3603;
                                    if (wUnit == 131) iNormID = 3604;
                                    break;
                                case 2318:
                                    if (wUnit == 130) iNormID = 2503;
                                    if (wUnit == 131) iNormID = 2504;
                                    break;
                                case 2326:
                                    iNormID = 5020;
                                    break;
                                case 2329:
                                    if (wUnit == 130) iNormID = 3803;
                                    if (wUnit == 131) iNormID = 3804;
                                    break;
                                case 2330:
                                    if (wUnit == 130) iNormID = 3503;
                                    break;
                                case 2817:
                                    iNormID = 5321;
                                    break;
                                case 2818:
                                    iNormID = 5521;
                                    break;
                                case 2819:
                                    iNormID = 5421;
                                    break;
                                case 2823:
                                    iNormID = 5221;
                                    break;
                                case 2824:
                                    iNormID = 5621;
                                    break;

                                #endregion CO, CO2, NO, NO2, SO2
                                #region Luftdruck Messkanal 1-3, etc

                                case 16777476:
                                    if (wUnit == 1) iNormID = 1201;
                                    if (wUnit == 2) iNormID = 1202;
                                    break;
                            #endregion Luftdruck Messkanal 1-3, etc
                            }
                            // Added even when 0, so positions stay aligned with the value list.
                            alNormIDs.Add(iNormID);
                        }
                    }
                }

                return alNormIDs.ToArray();
            }
        }

        /// <summary>
        /// Collects every value a box has: for each measurement box, first the averaged values held
        /// in each of the device's measurement caches, then the current live values. Later entries
        /// with the same Name, Unit and NameZIV replace earlier ones, so a live value wins over a
        /// cached one for the same channel.
        /// </summary>
        public ActualMeasurementValue[] GetActualMeasurement()
        {
            List<ActualMeasurementValue> actualValue = new List<ActualMeasurementValue>();
            lock (m_settings.Device)
            {
                foreach (Messbox messbox in m_settings.Messboxes.Values)
                {
                    if (m_settings.IsBoxWithMeasurement(messbox.DeviceType))
                    {
                        m_settings.CanID = messbox.CanID;
                        m_settings.DeviceType = messbox.DeviceType;

                        TVIEWVALUE[] tValues;

                        byte byNumMeasAverageCaches = 0;
                        // Number of measurement caches on the selected box; 0 skips the cache
                        // loop, and only live values are added.
                        Int32 iRetVal = DriverObbera350_2010.OBBERA350SPI_GetMeasCacheCounter(m_settings.DeviceID, ref byNumMeasAverageCaches);
                        Helper2010.HandleError(iRetVal, "GetMeasCacheCounter", m_settings.Device);

                        for (byte byCacheIdx = 0; byCacheIdx < byNumMeasAverageCaches; ++byCacheIdx)
                        {
                            byte byNumValues = 0;
                            iRetVal = DriverObbera350_2010.OBBERA350SPI_GetMeasCacheNumberOfValues(m_settings.DeviceID, byCacheIdx, ref byNumValues);
                            Helper2010.HandleError(iRetVal, "GetMeasCacheNumberOfValues", m_settings.Device);

                            tValues = new TVIEWVALUE[byNumValues];
                            TMEASCACHE_VALUES tMeasType = new TMEASCACHE_VALUES();

                            // Unmanaged buffer sized for byNumValues structs, e.g. 4 values of a
                            // 40-byte struct need 160 bytes; the driver fills it and it is freed
                            // once copied.
                            IntPtr pwStructs = System.Runtime.InteropServices.Marshal.AllocHGlobal(byNumValues * System.Runtime.InteropServices.Marshal.SizeOf(typeof(TVIEWVALUE)));

                            iRetVal = DriverObbera350_2010.OBBERA350SPI_GetMeasCacheValues(m_settings.DeviceID, byCacheIdx, ref tMeasType, pwStructs, (uint)byNumValues);
                            Helper2010.HandleError(iRetVal, "GetMeasCacheValues", m_settings.Device, pwStructs);

                            for (int i = 0; i < byNumValues; i++)
                            {
                                // Address of element i is the buffer start plus i times the struct
                                // size, so the structs are read back as a contiguous array.
                                IntPtr ptrField = new IntPtr(pwStructs.ToInt64() + i * System.Runtime.InteropServices.Marshal.SizeOf(typeof(TVIEWVALUE)));
                                tValues[i] = (TVIEWVALUE)System.Runtime.InteropServices.Marshal.PtrToStructure(ptrField, typeof(TVIEWVALUE));
                            }
                            // Freed only after every struct has been copied into the managed
                            // array.
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(pwStructs);

                            // The cache's own measurement type is passed, so draught filtering and
                            // ZIV naming follow the type stored with the cache rather than the
                            // current one.
                            AddActualValuesToList(ref actualValue, tValues, (E_MEAS_TYPE)tMeasType.byMeasType);
                        }

                        // Live values come last so they replace cached entries with the same
                        // identity.
                        AddActualValuesToList(ref actualValue, m_settings.GetCurrentValues(), m_settings.GetCurrentMeasType());
                    }
                }
            }

            return actualValue.ToArray();
        }

        /// <summary>
        /// Converts raw values into ActualMeasurementValue entries and merges them into the list.
        /// Ident 257 is skipped for draught measurements, and channels whose display name is empty
        /// are dropped. An existing entry with equal Name, Unit and NameZIV is removed first, so
        /// the list holds at most one entry per identity and the latest one wins.
        /// </summary>
        private void AddActualValuesToList(ref List<ActualMeasurementValue> actualValue, TVIEWVALUE[] tValues, E_MEAS_TYPE eMeasType)
        {
            foreach (TVIEWVALUE tValue in tValues)
            {
                if((eMeasType != E_MEAS_TYPE.MEAS_DRAUGHT) || (tValue.tChannelInfo.dwIdent != 257u))
                {
                    ActualMeasurementValue a = new ActualMeasurementValue();

                    string avgType = "AVG_NONE";
                    string unit = ZIV.GetUnitNameZIV2013(tValue.tMeasValue.wUnit);
                    // Unit and average type are passed by ref so the ZIV lookup can change them;
                    // avgType starts as AVG_NONE and ends up in Average. The last argument flags
                    // the CO_UND measurement type.
                    string ident = ZIV.GetIdentNameZIV2013(tValue.tChannelInfo.dwIdent, ref unit, ref avgType, eMeasType == E_MEAS_TYPE.MEAS_CO_UND);

                    a.Name = IdToString.GetIdent(m_settings.DeviceType, tValue.tChannelInfo.dwIdent);

                    if (a.Name.Length > 0)
                    {
                        a.NameZIV = ident;
                        a.Unit = IdToString.GetUnit(m_settings.DeviceType, tValue.tMeasValue.wUnit);
                        a.UnitZIV = unit;

                        // Uses the value's own exponent with no extra digits, unlike
                        // ReadOnlineValues.
                        string valueAsString = m_settings.Device.ConvertValueToString(
                            tValue.tMeasValue.Value.fValue, (int)tValue.tMeasValue.Value.dwError,
                            (int)tValue.tMeasValue.byExp,
                                                    tValue.fDilutionFactor, NumberFormatInfo.InvariantInfo); // always in invariant format

                        // A "-" result is turned into "0" plus ERR_NOT_VALID, so consumers always
                        // get a numeric string and must check Error.
                        if (valueAsString.Equals("-"))
                        {
                            a.ValueAsString = "0";
                            a.Error = "ERR_NOT_VALID";
                        }
                        else
                        {
                            a.ValueAsString = valueAsString;
                            a.Error = "ERR_NONE";
                        }

                        a.Average = avgType;
                        for (int i = 0; i < actualValue.Count; i++)
                        {
                            if (actualValue[i].Name.Equals(a.Name) && actualValue[i].Unit.Equals(a.Unit) && actualValue[i].NameZIV.Equals(a.NameZIV))
                            {
                                actualValue.RemoveAt(i);
                                break;
                            }
                        }
                        actualValue.Add(a);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the current online values as strings, aligned with ReadOnlineConfiguration: per
        /// measurement box, one entry per measured value followed by the calculated values. The
        /// device is put into slave mode first, and each read is timed to feed connection quality.
        /// </summary>
        public string[] ReadOnlineValues()
        {
            m_settings.Device.OnLogMessage(LogType.None, 0, "Entering ReadOnlineValues");

            m_settings.CheckConnection();
            lock (m_settings.Device)
            {
                m_settings.SetDeviceMode(E_DEVICE_MODE.SLAVE);

                List<string> alValue = new List<string>(0);

                foreach (Messbox messbox in m_settings.Messboxes.Values)
                {
                    if (m_settings.IsBoxWithMeasurement(messbox.DeviceType))
                    {
                        m_settings.CanID = messbox.CanID;
                        m_settings.DeviceType = messbox.DeviceType;

                        // Only the GetCurrentValues call is timed, e.g. a 120 ms read adds 120 to
                        // the history.
                        DateTime start = DateTime.Now;
                        TVIEWVALUE[] tValues = m_settings.GetCurrentValues();
                        StoreTimeConsumedForReadingTheValues(start);

                        MEAS_STATUS tStatus = m_settings.Status;
                        // Default label when no value carries a dilution factor other than 1;
                        // reset for each box.
                        string strDilutionFactor = "x1";

                        foreach (TVIEWVALUE tValue in tValues)
                        {
                            // While the box's measuring state is not 2, every value is shown as
                            // "-", unless OnlineValuesFreshAir is set. The calculated values are
                            // still appended, so the count still matches the configuration.
                            if ((tStatus.byMeasState != 2) && (!m_bOnlineValuesFreshAir))
                            {
                                alValue.Add("-");
                                continue;
                            }

                            // The sign is ignored, and the last value with a factor other than 1
                            // decides the label, e.g. -5 gives "x5".
                            if (Math.Abs(tValue.fDilutionFactor) != 1)
                            {
                                strDilutionFactor = "x" + Math.Abs(tValue.fDilutionFactor);
                            }

                            Int32 iExp = tValue.tMeasValue.byExp - m_iAdditionalOnlineDigits;
                            // Values that ContainsFloatValues accepts are formatted numerically in
                            // the current culture, unlike GetActualMeasurement's invariant format;
                            // the others are turned into text by NoFloat itself.
                            if (NoFloat.ContainsFloatValues(tValue.tChannelInfo.dwIdent))
                            {

                                alValue.Add(m_settings.Device.ConvertValueToString(
                                    tValue.tMeasValue.Value.fValue, (int)tValue.tMeasValue.Value.dwError, iExp,
                                    tValue.fDilutionFactor, NumberFormatInfo.CurrentInfo));
                            }
                            else
                            {
                                alValue.Add((new NoFloat(tValue, m_settings.DeviceType)).ToString());
                            }
                        }

                        AddCalculatedOnlineValues(alValue, strDilutionFactor);
                    }
                }

                m_settings.Device.OnLogMessage(LogType.None, 0, "Leaving " + alValue.Count + "ReadOnlineValues");

                return alValue.ToArray();
            }
        }

        /// <summary>
        /// Must add exactly the entries AddCalculatedChannelsToOnlineConfiguration adds, in the
        /// same order: the dilution label for IGas350, then the current fuel name.
        /// </summary>
        protected virtual void AddCalculatedOnlineValues(List<string> channelList, string strDilutionFactor)
        {
            if (m_settings.DeviceType == DeviceType.IGas350)
            {
                channelList.Add(strDilutionFactor);
            }
            channelList.Add(m_settings.Fuel.GetCurrentFuelName());
        }

        /// <summary>
        /// Records how long one value read took and passes the whole history to
        /// ComputeConnectionQuality. When a 21st sample arrives, the larger of the first two
        /// samples is dropped, keeping 20; e.g. with 30 ms and 45 ms at the front, the 45 ms entry
        /// goes.
        /// </summary>
        private void StoreTimeConsumedForReadingTheValues(DateTime start)
        {
            TimeSpan timeConsumed = DateTime.Now - start;
            _onlineReadingTimes.Add(timeConsumed.TotalMilliseconds);
            if (_onlineReadingTimes.Count > 20)
            {
                // replace the least probable value
                // since measuring was going smoothly at the beginning, we replace the slowest one if it is greater than the fastest one:
                if (_onlineReadingTimes[0] < _onlineReadingTimes[1])
                {
                    _onlineReadingTimes.RemoveAt(1);
                }
                else
                {
                    _onlineReadingTimes.RemoveAt(0);
                }
            }
            m_settings.ComputeConnectionQuality(_onlineReadingTimes);
        }

        /// <summary>
        /// Set true by Start and false by Stop; the setter does nothing else.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return m_bOnlineActive;
            }
            set
            {
                m_bOnlineActive = value;
            }
        }

        public bool HasOnlineOptions()
        {
            return true;
        }

        public System.Windows.Forms.Panel CreateOnlineOptionsPanel()
        {
            return (System.Windows.Forms.Panel)Helper2010.NotImplementedYet(m_settings.Device);
        }

        /// <summary>
        /// Returns true only when no measurement box is zeroing or in any state other than
        /// measuring or fresh air. A box in another state is sent MEAS_START, so polling this
        /// method also asks those boxes to start. The zeroing progress of every zeroing box is
        /// gathered and passed to SetMinimumProgress.
        /// </summary>
        public virtual bool IsOnlineReady()
        {
            DateTime start = DateTime.Now;
            m_settings.Device.OnLogMessage(LogType.Debug, 0, "entering IsOnlineReady at " + start);
            bool OnlineReady = true;

            m_settings.CheckConnection();

            lock (m_settings.Device)
            {
                List<float> percents = new List<float>(m_settings.Messboxes.Count);
                MEAS_STATUS tStatus;
                foreach (Messbox messbox in m_settings.Messboxes.Values)
                {
                    // Slave mode is set on each pass, including for boxes without measurement,
                    // before any status is read.
                    m_settings.SetDeviceMode(E_DEVICE_MODE.SLAVE);
                    if (m_settings.IsBoxWithMeasurement(messbox.DeviceType))
                    {
                        m_settings.CanID = messbox.CanID;
                        // Only CanID is switched here; DeviceType stays as last set.
                        tStatus = m_settings.Status;

                        StatusBox eBoxStatus = Settings.GetStatusBoxFrom(tStatus);

                        if (eBoxStatus == StatusBox.Zeroing)
                        {
                            OnlineReady = false;

                            m_settings.Device.OnLogMessage(LogType.Debug, 0, "passed: " + tStatus.dwCurrentValue);
                            // Guards the division. Progress is the share already done, e.g. max 60
                            // and current 15 give (60 - 15) * 100 / 60 = 75.
                            if (tStatus.dwMaxValue > 0)
                            {
                                percents.Add((float)((tStatus.dwMaxValue - tStatus.dwCurrentValue) * 100 / tStatus.dwMaxValue));
                            }
                        }
                        else if (eBoxStatus == StatusBox.FreshAir)
                        {
                            // box is ready; keep the state reported for the other boxes
                        }
                        else if (eBoxStatus != StatusBox.Measuring)
                        {
                            OnlineReady = false;

                            // Asks the box to start measuring; the caller keeps getting false
                            // until a later poll finds it measuring or in fresh air.
                            m_settings.Action = E_MEAS_ACTION.MEAS_START;
                        }
                    }

                    m_settings.Device.OnLogMessage(LogType.Debug, 0, "Is online ready after box " + messbox.CanID + "=" + OnlineReady);
                }
                SetMinimumProgress(percents);
                m_settings.Device.OnLogMessage(LogType.Debug, 0, "leaving IsOnlineReady from " + start + " and returning " + OnlineReady);

                return OnlineReady;
            }
        }

        /// <summary>
        /// Sets progress to the slowest zeroing box but never lets it fall: e.g. boxes at 40 and 70
        /// give 40, and if 55 was already reported it stays 55. An empty list leaves the value
        /// unchanged.
        /// </summary>
        private void SetMinimumProgress(List<float> passedPercentages)
        {
            if (passedPercentages.Count > 0)
            {
                float percent = passedPercentages[0];
                foreach (var p in passedPercentages)
                {
                    percent = Math.Min(percent, p);
                }
                PercentZeroingPassed = Math.Max(percent, PercentZeroingPassed);
                m_settings.Device.OnLogMessage(LogType.Debug, 0, "Setting progress to " + PercentZeroingPassed);
            }
        }

        /// <summary>
        /// Starts online measurement on every measurement box. A box whose measurement type is
        /// unusable online is cancelled first when not idle, given 50 ms, then switched to flue gas
        /// before MEAS_START is sent. If all this took under one second, a further full second is
        /// waited while the lock is held, e.g. 300 ms of work ends after about 1300 ms.
        /// </summary>
        public virtual void Start()
        {
            DateTime start = DateTime.Now;
            m_settings.Device.OnLogMessage(LogType.Detail, 0, "entering StartOnline");

            m_settings.CheckConnection();

            lock (m_settings.Device)
            {
                foreach (Messbox messbox in m_settings.Messboxes.Values)
                {
                    if (m_settings.IsBoxWithMeasurement(messbox.DeviceType))
                    {
                        m_settings.CanID = messbox.CanID;
                        m_settings.DeviceType = messbox.DeviceType;

                        if (IsWrongMeasurementTypeForOnlineMeasurement())
                        {
                            if (m_settings.GetStatusBox(m_settings.CanID) != StatusBox.Idle)
                            {
                                m_settings.Action = E_MEAS_ACTION.MEAS_CANCEL;
                                System.Threading.Thread.Sleep(50);
                            }
                            m_settings.MeasMode = MeasMode.Fluegas;
                        }
                        m_settings.Action = E_MEAS_ACTION.MEAS_START;
                    }
                }
                TimeSpan consumedTime = DateTime.Now - start;
                if (consumedTime.TotalSeconds < 1) System.Threading.Thread.Sleep(1000);

                IsActive = true;

                // set initial value so that client applications can meaningfully evaluate it
                PercentZeroingPassed = 1.0f;
                m_settings.Device.OnLogMessage(LogType.Detail, 0, "leaving StartOnline");
            }
        }

        /// <summary>
        /// Decides whether the selected box must change mode before online use; a true result leads
        /// to flue gas mode. Industrial350 and OemMeasurec350 need flue gas mode,
        /// OemMeasurec350_Home always counts as fine, and any other type is fine only when its
        /// current measurement type is among those offered for online use.
        /// </summary>
        protected virtual bool IsWrongMeasurementTypeForOnlineMeasurement()
        {
            bool wrongMeasMode = true;

            switch (m_settings.DeviceType)
            {
                case DeviceType.Industrial350:
                case DeviceType.OemMeasurec350:
                    wrongMeasMode = (m_settings.MeasMode != MeasMode.Fluegas);
                    break;
                case DeviceType.OemMeasurec350_Home:
                    wrongMeasMode = false;
                    break;

                default:
                    var current = m_settings.GetCurrentMeasType();
                    foreach (var mt in Obbera350_2010.GetAvailableOnlineMeasTypes())
                        if (mt.eMeasType == current)
                        {
                            wrongMeasMode = false;
                            break;
                        }
                    break;
            }

            return wrongMeasMode;
        }

        /// <summary>
        /// Sends MEAS_STOP to every measurement box and then clears IsActive.
        /// </summary>
        public virtual void Stop()
        {
            m_settings.CheckConnection();

            foreach (Messbox messbox in m_settings.Messboxes.Values)
            {
                if (m_settings.IsBoxWithMeasurement(messbox.DeviceType))
                {
                    m_settings.CanID = messbox.CanID;
                    m_settings.DeviceType = messbox.DeviceType;

                    m_settings.Action = E_MEAS_ACTION.MEAS_STOP;
                }
            }

            IsActive = false;
        }

        /// <summary>
        /// Online Mode: only for iGas duct diameter
        /// 0 for measure and 1 for purge
        /// For the other devices this is irrelevant
        /// </summary>
        /// <param name="iPhase"></param>
        internal void SetOnlinePhase(int iPhase)
        {
            // Only IGas350 boxes are touched. A non-idle box is cancelled first; then phase 0
            // starts measurement and phase 1 forces rinsing, while any other phase value only
            // leaves the cancel in effect.
            foreach (Messbox messbox in m_settings.Messboxes.Values)
            {
                if (messbox.DeviceType == DeviceType.IGas350)
                {
                    m_settings.CanID = messbox.CanID;

                    if (m_settings.GetStatusBox(m_settings.CanID) != StatusBox.Idle)
                    {
                        m_settings.Action = E_MEAS_ACTION.MEAS_CANCEL;
                    }

                    switch (iPhase)
                    {
                        // Online Mode
                        case 0:
                            m_settings.Action = E_MEAS_ACTION.MEAS_START;
                            break;
                        // Purge 
                        case 1:
                            m_settings.Action = E_MEAS_ACTION.MEAS_RINSE_FORCE;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// When true, ReadOnlineValues reports real values instead of "-" even while the measuring
        /// state is not 2.
        /// </summary>
        public bool OnlineValuesFreshAir
        {
            get
            {
                return m_bOnlineValuesFreshAir;
            }
            set
            {
                m_bOnlineValuesFreshAir = value;
            }
        }

        /// <summary>
        /// comes in the range of 0.0 .. 100.0 and is used to
        /// provide online information about missing values that are still needed for noiseless readouts
        /// </summary>
        public Single PercentZeroingPassed { get; internal set; }
    }

    /// <summary>
    /// Reads and writes the device's print text lines, indexed 0 to 3, only for the four device
    /// types listed in each method.
    /// </summary>
    class Printer : IPrinter
    {
        private Settings m_settings;

        public Printer(Settings settings)
        {
            m_settings = settings;
        }

        /// <summary>
        /// Count of print text lines; the index checks below allow 0 up to this minus 1.
        /// </summary>
        public int GetPrintTextNumber()
        {
            return 4;
        }

        public void SetPrintText(int iLine, String strText)
        {
            // Arguments are checked before the device type check and before the lock, so invalid
            // input never reaches the driver.
            NValidate.Framework.Demand.That(iLine, "iLine").IsInRange(0, GetPrintTextNumber() - 1);
            NValidate.Framework.Demand.That(strText, "strText").IsNotNull();
            NValidate.Framework.Demand.That(strText.Length, "length of strText").IsLessThanOrEqualTo(Constants350.MAX_PRINT_TEXT_LENGTH);

            // Any device type outside these four is reported as function_not_supported.
            if (m_settings.DeviceType != DeviceType.ObberaXL350 &&
                m_settings.DeviceType != DeviceType.Industrial350 &&
                m_settings.DeviceType != DeviceType.OemMeasurec350 &&
                m_settings.DeviceType != DeviceType.OemMeasurec350_Home)
            {
                m_settings.Device.ThrowError(DeviceError.function_not_supported);
            }

            lock (m_settings.Device)
            {
                m_settings.CheckConnection();

                // The timeout is set to 5000 only for this call and reset to 0 before the result
                // is handled, so an error still leaves it reset.
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000);
                // Length + 1 counts the terminating null of the string handed to the driver.
                Int32 iRetVal = DriverObbera350_2010.OBBERA350SPI_SetLoadPrintText(m_settings.DeviceID, (E_PRINTTEXT)iLine, (uint)strText.Length + 1, strText);
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
                Helper2010.HandleError(iRetVal, "SetLoadPrintText", m_settings.Device);
            }
        }

        public String GetPrintText(int iLine)
        {
            NValidate.Framework.Demand.That(iLine, "iLine").IsInRange(0, GetPrintTextNumber() - 1);

            if (m_settings.DeviceType != DeviceType.ObberaXL350 &&
                m_settings.DeviceType != DeviceType.Industrial350 &&
                m_settings.DeviceType != DeviceType.OemMeasurec350 &&
                m_settings.DeviceType != DeviceType.OemMeasurec350_Home)
            {
                m_settings.Device.ThrowError(DeviceError.function_not_supported);
            }

            // The driver writes into this 256-character builder; dwBufferSize carries the maximum
            // text length plus terminator and is passed by ref.
            StringBuilder sbText = new StringBuilder(256);
            uint dwBufferSize = (uint)(Constants350.MAX_PRINT_TEXT_LENGTH + 1);

            lock (m_settings.Device)
            {
                m_settings.CheckConnection();

                // Same timeout pattern as SetPrintText, with 3000 for the read.
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 3000);
                Int32 iRetVal = DriverObbera350_2010.OBBERA350SPI_GetLoadPrintText(m_settings.DeviceID, (E_PRINTTEXT)iLine, ref dwBufferSize, sbText, 256);
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
                Helper2010.HandleError(iRetVal, "GetLoadPrintText", m_settings.Device);
            }
            return sbText.ToString();
        }
    }
}

/*
 * Wraps the device driver's SPI calls for reading and changing sensor settings of a connected
 * analyser: the oxygen reference and NO2 addition values, per-cell recalibration values and
 * history, cut-off levels, filter resets, the negative-value flag, and a multi-step cross
 * adjustment that writes raw structures into a sensor module's internal memory. All state comes
 * from the Settings object passed in. Its Device serves as the lock, logger and error reporter,
 * and its DeviceID addresses every driver call. GetSensorData is the hub: FindSensor, SetCutOff,
 * ResetFilter and IsNO2AdditionUsefull all re-read the whole cell list from the device through it.
 * Cross adjustment runs SetModusGasabgl, SetExternVals, StartCrossAdjustment, an align-set write,
 * SaveCrossAdjustment and SetModusMeasure in that order, and each memory write goes through
 * SetSensData.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using SydaTia.Log;
using ElnoRex.Obbera330General;
using NValidate.Framework;

namespace ElnoRex.Obbera350_2010
{
    ///<summary>
    /// OBBERA 350 SPI Module
    /// Features:
    /// + SPI read and write sensor parameters
    /// + SPI calibration and adjustment
    ///</summary>
    internal class Sensor
    {
        /// <summary>
        /// Memory area code passed as dwMemArea to every SetSensData call in this class. It is
        /// shifted into the upper bits of the sensor address, above the register offsets below.
        /// </summary>
        const UInt32 REQUEST_INTERNAL_MEM = 2;
        /// <summary>
        /// Number of float slots written to the extern-values register. Ten 4-byte floats make 40
        /// bytes, which fits under BLOCKSIZE_SENS.
        /// </summary>
        const int GS_MAX_EXTERNVALUES = 10;
        /// <summary>
        /// Register offsets inside the sensor's internal memory area. SetSensData ORs them with the
        /// shifted area code, so they must stay below 1 &lt;&lt; BIT_POS_MEMORY_AREA to keep the
        /// two parts apart.
        /// </summary>
        const UInt32 GSREG_EXTERNVALUES = 0x3100; /*R/W*/
        const UInt32 GSREG_ALIGNINIT = 0x5000;    /*R/W*/
        const UInt32 GSREG_ALIGNSET = 0x5100;     /*R/W*/
        const UInt32 GSREG_ALIGNSAVE = 0x5200;    /*R/W*/

        /// <summary>
        /// Alignment type codes written into the align structures. StartCrossAdjustment uses
        /// GSALIGNTYPE_CRECAL and SaveCrossAdjustment uses GSALIGNTYPE_EALIGN.
        /// </summary>
        const byte GSALIGNTYPE_NONE = 0;		/* no alignment valid*/
        const byte GSALIGNTYPE_EALIGN = 1;	/* e-alignment valid*/
        const byte GSALIGNTYPE_GALIGN = 2;	/* g-alignment valid*/
        const byte GSALIGNTYPE_GRECAL = 3;	/* gas recalibration valid*/
        const byte GSALIGNTYPE_CRECAL = 4;	/* sensor recalibration valid*/
        const byte GSALIGNTYPE_LAST = 4;	/* maximal type; for range checking */

        /// <summary>
        /// Largest payload in bytes that SetSensData accepts for one write. Larger sizes are
        /// reported as ValueOutOfRange before any driver call.
        /// </summary>
        const UInt32 BLOCKSIZE_SENS = 48;
        const int BIT_POS_MEMORY_AREA = 22;
        const byte MEM_WRITE = 1;

        /// <summary>
        /// Shared source of DeviceID, DeviceType, CheckConnection, current values and the Device
        /// object that every method locks on, logs to and reports errors through.
        /// </summary>
        Settings m_settings;

        public Sensor(Settings settings)
        {
            m_settings = settings;
        }

        /// <summary>
        /// Returns only the float part of the measurement structure the driver reports. Its unit
        /// and exponent fields are not passed on.
        /// </summary>
        internal float O2Reference
        {
            get
            {
                lock (m_settings.Device)
                {
                    m_settings.CheckConnection();

                    TMEASVALUE tMeasValue = new TMEASVALUE();
                    int retVal = DriverObbera350_2010.OBBERA350SPI_GetO2Ref(m_settings.DeviceID, out tMeasValue);
                    Helper2010.HandleError(retVal, "GetO2Ref", m_settings.Device);

                    return tMeasValue.Value.fValue;
                }
            }
            set
            {
                // Accepted range is greater than 0 up to and including 25, so 0 is rejected and 25
                // passes. The check runs before the lock and before any driver call.
                if (value <= 0 || value > 25)
                {
                    m_settings.Device.ThrowError(DeviceError.ValueOutOfRange);
                }

                lock (m_settings.Device)
                {
                    m_settings.CheckConnection();
                    //First we must read the original value with the desired unit 
                    TMEASVALUE tMeasValue = new TMEASVALUE();
                    int retVal = DriverObbera350_2010.OBBERA350SPI_GetO2Ref(m_settings.DeviceID, out tMeasValue);
                    Helper2010.HandleError(retVal, "GetO2Ref", m_settings.Device);

                    // Only fValue is replaced, so the write sends back the unit and other fields
                    // exactly as the preceding read returned them.
                    tMeasValue.Value.fValue = value;
                    retVal = DriverObbera350_2010.OBBERA350SPI_SetO2Ref(m_settings.DeviceID, tMeasValue);
                    Helper2010.HandleError(retVal, "SetO2Ref", m_settings.Device);
                }
            }
        }

        /// <summary>
        /// Same read-modify-write pattern as O2Reference, but on the NO2 addition value.
        /// </summary>
        internal float NO2Add
        {
            get
            {
                lock (m_settings.Device)
                {
                    m_settings.CheckConnection();

                    TMEASVALUE tMeasValue = new TMEASVALUE();
                    int retVal = DriverObbera350_2010.OBBERA350SPI_GetNO2Addition(m_settings.DeviceID, out tMeasValue);
                    Helper2010.HandleError(retVal, "GetO2Ref", m_settings.Device);

                    return tMeasValue.Value.fValue;
                }
            }
            set
            {
                // Unlike O2Reference, 0 is allowed here. The range is 0 to 99 inclusive at both
                // ends.
                if (value < 0 || value > 99)
                {
                    m_settings.Device.ThrowError(DeviceError.ValueOutOfRange);
                }


                lock (m_settings.Device)
                {
                    m_settings.CheckConnection();

                    TMEASVALUE tMeasValue = new TMEASVALUE();
                    int retVal = DriverObbera350_2010.OBBERA350SPI_GetNO2Addition(m_settings.DeviceID, out tMeasValue);
                    Helper2010.HandleError(retVal, "GetNO2Addition", m_settings.Device);

                    tMeasValue.Value.fValue = value;
                    retVal = DriverObbera350_2010.OBBERA350SPI_SetNO2Addition(m_settings.DeviceID, tMeasValue);
                    Helper2010.HandleError(retVal, "SetNO2Addition", m_settings.Device);
                }
            }
        }


        /// <summary>
        /// Asks the driver for the recalibration output channel of one cell, with the dilution flag
        /// sent as byte 1 or 0. It then pairs the channel value with the live view value for the
        /// same channel ident and unit. Both values come back in one SensorRecalValue.
        /// </summary>
        internal SensorRecalValue GetSensorRecalValue(CellTypes cellType, bool dilutionFlag, Einheit unitSensor)
        { 
            SensorRecalValue ret = new SensorRecalValue();
            m_settings.CheckConnection();

            // The device type check runs after CheckConnection and outside the lock. A device
            // without measurement is reported as WrongDeviceType.
            if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
                m_settings.Device.ThrowError(DeviceError.WrongDeviceType);

            lock (m_settings.Device)
            {
                m_settings.Device.OnLogMessage (LogType.Debug, 0, "in GetSensorRecalValue " + cellType);
                TOUTCHANNEL outChannel = new TOUTCHANNEL();
                int retVal = DriverObbera350_2010.OBBERA350SPI_GetSensorRecalValue(m_settings.DeviceID, dilutionFlag ? (byte)1 : (byte)0, (UInt32)cellType, out outChannel);
                Helper2010.HandleError(retVal, "GetSensorRecalValue", m_settings.Device);
                // The reply must already be in the unit the caller asked for. A mismatch is
                // reported as ValueOutOfRange rather than converted.
                if (outChannel.MeasValue.wUnit != (ushort)unitSensor)
                {
                    m_settings.Device.ThrowError(DeviceError.ValueOutOfRange);
                }

                m_settings.Device.OnLogMessage (LogType.Debug, 0, outChannel.MeasValue.Value.fValue + " " + outChannel.MeasValue.wUnit + " " + outChannel.MeasValue.byExp + " " + outChannel.ChannelInfo.byCon);

                ret.fOutChannel = outChannel.MeasValue.Value.fValue;
                // The channel ident from the recalibration reply selects which live value is used,
                // so both numbers refer to the same measuring channel.
                ret.fViewValue = GetViewValue(outChannel.ChannelInfo.dwIdent, unitSensor);
                m_settings.Device.OnLogMessage(LogType.Debug, 0, "OutChannel:" + ret.fOutChannel + " fViewValue:" + ret.fViewValue);

                return ret;
            }
        }

        /// <summary>
        /// Scans the current values for an entry whose channel ident and unit both match. -1 marks
        /// that nothing matched, which logs the ident as text and reports ValueOutOfRange.
        /// </summary>
        private float GetViewValue(UInt32 dwIdent, Einheit unitSensor)
        {
            float fVal = -1;

            foreach (TVIEWVALUE temp in m_settings.GetCurrentValues())
            {
                // The loop does not stop at the first hit, so if several entries match, the last
                // one in the list wins.
                if (temp.tChannelInfo.dwIdent == dwIdent && temp.tMeasValue.wUnit == (ushort)unitSensor)
                    fVal = temp.tMeasValue.Value.fValue;
            }
            if (fVal == -1)
            {
                m_settings.Device.OnLogMessage(LogType.Exception, 0, "view ident for " + IdToString.GetIdent(DeviceType.Obbera350_2010, dwIdent));
                m_settings.Device.ThrowError(DeviceError.ValueOutOfRange);
            }
            return fVal;
        }

        /// <summary>
        /// Sends one recalibration record for a cell, holding the mode, target (fSoll), actual
        /// (fIst) and today's date. The return code is passed to HandleError only for modes 0 and
        /// 1. For mode 2 and above it is not examined.
        /// </summary>
        internal void SetSensorRecalData(CellTypes cellType, float fSoll, float fIst, byte byMode)
        {
            m_settings.CheckConnection();

            if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
                m_settings.Device.ThrowError(DeviceError.WrongDeviceType);

            lock (m_settings.Device)
            {
                // The timeout is raised to 10 s only for this call and set back to 0 right after
                // it, before the return code is looked at.
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 10000); // [ms]

                TSENSORRECALDATA tSensorRecalData = new TSENSORRECALDATA();
                tSensorRecalData.byCalMode = (E_RECAL)byMode; //z.B.RECAL_VIEWVALUE
                tSensorRecalData.dwCellID = (UInt32)cellType; //z.B.CO_LTC
                // DateTime.Today gives the local date; only year, month and day are stored,
                // narrowed to ushort and byte fields.
                DateTime dt = DateTime.Today;
                tSensorRecalData.tCalData.fCalibrDate.wYear = (ushort)dt.Year;
                tSensorRecalData.tCalData.fCalibrDate.byMonth = (byte)dt.Month;
                tSensorRecalData.tCalData.fCalibrDate.byDay = (byte)dt.Day;
                tSensorRecalData.tCalData.fCalibrSoll = fSoll;//z.B 500
                tSensorRecalData.tCalData.fCalibrIst = fIst;//z.B. 500

                int retVal = DriverObbera350_2010.OBBERA350SPI_SetSensorRecalData(m_settings.DeviceID, tSensorRecalData);
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
                if (byMode < 2)
                    Helper2010.HandleError(retVal, "SetSensorRecalData", m_settings.Device);
            }
        }

        /// <summary>
        /// Reads the device's dirty bit word and returns true when any bit of the
        /// DIRTY_CO_IRD_COANDCO2 mask is set.
        /// </summary>
        internal bool IsCO2IRDirty()
        {
            m_settings.CheckConnection();

            if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
                m_settings.Device.ThrowError(DeviceError.WrongDeviceType);

            lock (m_settings.Device)
            {
                UInt32 dwDirtyBits = 0;
                int retVal = DriverObbera350_2010.OBBERA350SPI_GetDirtyBits(m_settings.DeviceID, out dwDirtyBits);
                Helper2010.HandleError(retVal, "GetDirtyBits", m_settings.Device);

                // Any overlap with the mask counts, so a word that has other bits set besides this
                // one still returns true.
                if ((dwDirtyBits & (UInt32)DriverObbera350_2010.E_DIRTY.DIRTY_CO_IRD_COANDCO2) != 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// First reads the number of connected cells, then reads each cell by index into a
        /// Sensor350_2010. Each entry gets its gas family, cross gases, cut-off limits and filter
        /// information. Driver timeouts change per step: 10 s for the count, 5 s per cell read, 8 s
        /// for filter info, and 0 again at the end.
        /// </summary>
        internal virtual Sensor350_2010[] GetSensorData()
        {
            Sensor350_2010[] sensor350 = null;

            if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
                m_settings.Device.ThrowError(DeviceError.WrongDeviceType);

            lock (m_settings.Device)
            {
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 10000); // [ms]


                m_settings.CheckConnection();

                byte byCount = 0;
                int retVal = DriverObbera350_2010.OBBERA350SPI_GetNumConnectedCells(m_settings.DeviceID, out byCount);
                Helper2010.HandleError(retVal, "GetNumConnectedCells", m_settings.Device);

                // The count arrives as a byte, so at most 255 cells. A count of zero yields an
                // empty array and skips the loop.
                sensor350 = new Sensor350_2010[byCount];

                for (int byCellIndex = 0; byCellIndex < byCount; byCellIndex++)
                {
                    TCELLDATA tCellData = new TCELLDATA();
                    // Set again on every pass because the filter call below raises it to 8 s. The
                    // cell read and the cut-off read therefore run under 5 s.
                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000); // [ms]
                    retVal = DriverObbera350_2010.OBBERA350SPI_GetSensorDatabyIndex(m_settings.DeviceID, (byte)byCellIndex, out tCellData);
                    Helper2010.HandleError(retVal, "GetSensorDatabyIndex", m_settings.Device);

                    Sensor350_2010 actSensor = new Sensor350_2010();

                    // The serial number is cast from the driver's unsigned field to int.
                    actSensor.SerialNumber = (int)tCellData.dwSerialNr;
                    actSensor.CellType = (CellTypes)tCellData.dwCellType;
                    actSensor.Number = tCellData.bySlotNr;
                    actSensor.Precision = tCellData.byExp;
                    actSensor.Unit = (Einheit)tCellData.wUnit;
                    actSensor.Name = IdToString.GetSensor (tCellData.dwCellType);
                    actSensor.CrossGasses = new List<SensorType2010>();


                    m_settings.Device.OnLogMessage(LogType.Information, 0, "Sensor " + actSensor.Name + " " + actSensor.CellType);
                    // Masking with SensorMask compares only the gas family part of the cell type.
                    // Each comparison is independent, so a later match would overwrite an earlier
                    // one. If none match, SensorType keeps the value the new object started with.
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.O2)
                    {
                        actSensor.SensorType = SensorType2010.O2;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.CO)
                    {
                        actSensor.SensorType = SensorType2010.CO;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.COH2)
                    {
                        actSensor.SensorType = SensorType2010.COH2;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.COH2_LOW)
                    {
                        actSensor.SensorType = SensorType2010.COH2_LOW;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.NO)
                    {
                        actSensor.SensorType = SensorType2010.NO;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.NO_LOW)
                    {
                        actSensor.SensorType = SensorType2010.NO_LOW;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.NO2)
                    {
                        actSensor.SensorType = SensorType2010.NO2;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.SO2)
                    {
                        actSensor.SensorType = SensorType2010.SO2;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.SO2_LOW)
                    {
                        actSensor.SensorType = SensorType2010.SO2_LOW;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.CO2)
                    {
                        actSensor.SensorType = SensorType2010.CO2;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.CXHY)
                    {
                        actSensor.SensorType = SensorType2010.CXHY;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.H2S)
                    {
                        actSensor.SensorType = SensorType2010.H2S;
                    }
                    if ((actSensor.CellType & CellTypes.SensorMask) == CellTypes.NO_NO2)
                    {
                        actSensor.SensorType = SensorType2010.NO_NO2;
                    }

                    // The switch tests the full, unmasked cell type, so cross gases depend on the
                    // exact variant. Any type not listed keeps an empty CrossGasses list.
                    switch (actSensor.CellType)
                    {
                        case CellTypes.NO_LNO5i:
                        case CellTypes.NO_LNO5:
                            actSensor.CrossGasses.Add(SensorType2010.NO2);
                            break;
                        case CellTypes.NO2_Digital:
                            actSensor.CrossGasses.Add(SensorType2010.H2S);
                            break;
                        case CellTypes.SO2_TSF:
                            actSensor.CrossGasses.Add(SensorType2010.NO2);
                            actSensor.CrossGasses.Add(SensorType2010.CO);
                            break;
                        case CellTypes.H2S_Digital:
                            actSensor.CrossGasses.Add(SensorType2010.CO);
                            actSensor.CrossGasses.Add(SensorType2010.SO2);
                            actSensor.CrossGasses.Add(SensorType2010.NO);
                            actSensor.CrossGasses.Add(SensorType2010.NO2);
                            break;
                        case CellTypes.NO_TNFxi:
                            actSensor.CrossGasses.Add(SensorType2010.NO2);
                            break;
                        case CellTypes.SO2_LOW:
                            actSensor.CrossGasses.Add(SensorType2010.NO2);
                            actSensor.CrossGasses.Add(SensorType2010.CO);
                            break;
                        case CellTypes.CXHY_Digital:
                            actSensor.CrossGasses.Add(SensorType2010.CO);
                            break;
                    }



                    TCUTOFFLEVELDATA tCutOffLevelData = new TCUTOFFLEVELDATA();
                    // Cut-off limits are read for every cell, including those marked below as
                    // having no cut-off level. SetCutOff later checks its new value against
                    // MinValue and MaxValue.
                    retVal = DriverObbera350_2010.OBBERA350SPI_GetSensorCutoffLevel(m_settings.DeviceID, tCellData.dwCellType, out tCutOffLevelData);
                    Helper2010.HandleError(retVal, "GetSensorCutoffLevel", m_settings.Device);
                    actSensor.ActualValue = tCutOffLevelData.fAct;
                    actSensor.MaxValue = tCutOffLevelData.fMax;
                    actSensor.MinValue = tCutOffLevelData.fMin;

                    // CO2 cells and cells whose type mapped to NONE are flagged as having no
                    // cut-off level. SetCutOff refuses to write for them.
                    if (actSensor.SensorType == ElnoRex.Obbera350_2010.SensorType2010.CO2 || actSensor.SensorType == ElnoRex.Obbera350_2010.SensorType2010.NONE)
                        actSensor.HasCutOffLevel = false;
                    else
                        actSensor.HasCutOffLevel = true;

                    // These defaults are overwritten by the filter info call below. Out arguments
                    // can only bind to fields or variables, so FilterLifeTime and FilterRemaining
                    // are written in place.
                    actSensor.HasFilterTimeToBeReset = true;
                    actSensor.FilterLifeTime = 0;
                    actSensor.FilterRemaining = 0;
                    byte resetAllowed = 0;
                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 8000); // [ms]
                    retVal = DriverObbera350_2010.OBBERA350SPI_GetSensorFilterInfo(m_settings.DeviceID, (UInt32)actSensor.CellType, out actSensor.FilterLifeTime, out actSensor.FilterRemaining, out resetAllowed);
                    Helper2010.HandleError(retVal, "GetSensorFilterInfo", m_settings.Device);
                    // Only a reset byte of exactly 1 allows a filter reset. Any other value, such
                    // as 0 or 2, gives false.
                    actSensor.HasFilterTimeToBeReset = resetAllowed == 1;

                    sensor350[byCellIndex] = actSensor;
                }
                // Restores the driver's timeout to 0 once all cells are read.
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
            }
            return sensor350;
        }

        /// <summary>
        /// Returns true only for the three listed device types when an NO cell is present and no
        /// NO2 cell is. A combined NO_NO2 cell counts as both. Examples: cells NO and O2 give true,
        /// NO and NO2 give false, NO_NO2 alone gives false, and NO2 alone gives false.
        /// </summary>
        internal bool IsNO2AdditionUsefull()
        {
            bool bResult = false;
            if (m_settings.DeviceType == DeviceType.Obbera350_2010 ||
                m_settings.DeviceType == DeviceType.Obbera330_2010 ||
                m_settings.DeviceType == DeviceType.ObberaPGA)
            {
                bool bNOCell = false;
                bool bNO2Cell = false;
                // Any exception from GetSensorData is swallowed. It would occur before the loop
                // starts, so both flags stay false and the result is false.
                try
                {
                    // lesen alle Sensoren im Gerät

                    foreach (Sensor350_2010 sensorData in this.GetSensorData())
                    {
                        if ((sensorData.CellType & CellTypes.SensorMask) == CellTypes.NO2)
                        {
                            bNO2Cell = true;
                        }
                        if ((sensorData.CellType & CellTypes.SensorMask) == CellTypes.NO_NO2)
                        {
                            bNOCell = true;
                            bNO2Cell = true;
                        }
                        if ((sensorData.CellType & CellTypes.SensorMask) == CellTypes.NO)
                        {
                            bNOCell = true;
                        }
                        if ((sensorData.CellType & CellTypes.SensorMask) == CellTypes.NO_LOW)
                        {
                            bNOCell = true;
                        }
                    }
                }
                catch
                {
                    // nothing to do
                }
                if (bNOCell)
                {
                    if (bNO2Cell)
                    {
                        // wenn NO und NO2
                        bResult = false;
                    }
                    else
                    {
                        // wenn nur NO
                        bResult = true;
                    }
                }
                else
                {
                    // wenn KEIN NO
                    bResult = false;
                }

            }

            return bResult;
        }


        /// <summary>
        /// Allocates unmanaged room for up to 0x40 calibration records and lets the driver fill it
        /// and report the count. Each record is then copied into a CalData350 with its date,
        /// target, actual value and percentage factor. The buffer is released after the loop.
        /// Devices without measurement get WrongDeviceType.
        /// </summary>
        internal SensorCalData350 GetCalibrationData(CellTypes cellType)
        {
            SensorCalData350 sensorCalROData = new SensorCalData350();

            lock (m_settings.Device)
            {
                if (m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
                {
                    m_settings.CheckConnection();

                    ushort byCountRecals = 0;
                    UInt32 maxStructs = 0x40;
                    IntPtr pRecalData = new IntPtr();
                    // The size is computed in UInt64, then cast to int. With a 16-byte record, for
                    // example, the buffer is 64 × 16 = 1024 bytes.
                    pRecalData = Marshal.AllocHGlobal((int)((UInt64)maxStructs * (UInt64)Marshal.SizeOf(typeof(TCALIBRATIONDATA))));

                    int retVal = DriverObbera350_2010.OBBERA350SPI_GetSensorRecalDatalist(m_settings.DeviceID, (UInt32)cellType, out byCountRecals, pRecalData, maxStructs);
                    Helper2010.HandleError(retVal, "GetSensorRecalDatalist", m_settings.Device, pRecalData);

                    sensorCalROData.CountRecal = (ushort)byCountRecals;
                    // The array is sized by the count the driver reports, so zero records give an
                    // empty array.
                    sensorCalROData.Calibrations = new CalData350[byCountRecals];

                    for (int i = 0; i < byCountRecals; i++)
                    {
                        // Each record is found by byte offset from the buffer start. With a
                        // 16-byte record, entry 3 starts at offset 48.
                        IntPtr pRecalDataTmp = new IntPtr(pRecalData.ToInt64() + i * Marshal.SizeOf(typeof(TCALIBRATIONDATA)));
                        TCALIBRATIONDATA tRecalData = (TCALIBRATIONDATA)Marshal.PtrToStructure(pRecalDataTmp, typeof(TCALIBRATIONDATA));

                        sensorCalROData.Calibrations[i] = new CalData350();
                        // A stored date the DateTime constructor rejects, such as month 0, throws
                        // and is replaced by a fixed fallback date instead of failing the whole
                        // list.
                        try
                        {
                            sensorCalROData.Calibrations[i].Date = new DateTime(tRecalData.fCalibrDate.wYear, tRecalData.fCalibrDate.byMonth, tRecalData.fCalibrDate.byDay);
                        }
                        catch
                        {
                            sensorCalROData.Calibrations[i].Date = new DateTime(2010, 1, 1);
                        }
                        sensorCalROData.Calibrations[i].Ist = tRecalData.fCalibrIst;
                        sensorCalROData.Calibrations[i].Soll = tRecalData.fCalibrSoll;
                        // Percentage of actual over target, for example Ist 480 and Soll 500 give
                        // 96. With float division, a Soll of 0 yields infinity or NaN instead of
                        // an exception.
                        sensorCalROData.Calibrations[i].NachKalfaktor = 100 * tRecalData.fCalibrIst / tRecalData.fCalibrSoll;
                    }
                    Marshal.FreeHGlobal(pRecalData);
                }
                else
                {
                    m_settings.Device.ThrowError(DeviceError.WrongDeviceType);
                }
            }

            return sensorCalROData;
        }

        /// <summary>
        /// Validates the index, looks up the sensor by slot number with a fresh device read, and
        /// checks the new value against that sensor's MinValue and MaxValue. It writes the cut-off
        /// only if HasCutOffLevel is set.
        /// </summary>
        internal void SetCutOff(int iSensor, float fNewValue)
        {
            Demand.That(iSensor, "iSensor").IsGreaterThanOrEqualTo(0);
            m_settings.CheckConnection();
            lock (m_settings.Device)
            {
                // FindSensor matches on the slot Number from the device, not on the position in
                // the array.
                Sensor350_2010 sensor350Data = FindSensor(iSensor);

                Demand.That(fNewValue, "fNewValue").IsLessThanOrEqualTo(sensor350Data.MaxValue);
                Demand.That(fNewValue, "fNewValue").IsGreaterThanOrEqualTo(sensor350Data.MinValue);

                if (sensor350Data.HasCutOffLevel)
                {
                    int retVal = DriverObbera350_2010.OBBERA350SPI_SetSensorCutoffLevel(m_settings.DeviceID, (UInt32)sensor350Data.CellType, fNewValue);
                    Helper2010.HandleError(retVal, "SetSensorCutoffLevel", m_settings.Device);
                }
                else
                {
                    m_settings.Device.ThrowError(DeviceError.ValueOutOfRange, "sensor of type " + sensor350Data.CellType + " has no cut-off level");
                }
            }
        }

        /// <summary>
        /// Re-reads the full cell list on every call and returns the first entry whose Number
        /// equals iSensor. Both a null list and no match are reported as CommunicationFailed.
        /// Callers already hold the same lock, which is reentrant for the owning thread.
        /// </summary>
        private Sensor350_2010 FindSensor(int iSensor)
        {
            m_settings.CheckConnection();
            lock (m_settings.Device)
            {
                Sensor350_2010 sensor350Data = new Sensor350_2010();
                // -1 marks "not found" until a matching entry replaces this placeholder.
                sensor350Data.Number = -1;

                Sensor350_2010[] sensor350 = GetSensorData();

                if (sensor350 == null)
                {
                    m_settings.Device.ThrowError(DeviceError.CommunicationFailed, "wrong device type");
                }

                foreach (Sensor350_2010 sensor in sensor350)
                {
                    if (sensor.Number == iSensor)
                    {
                        sensor350Data = sensor;
                        break;
                    }
                }

                if (sensor350Data.Number == -1)
                {
                    m_settings.Device.ThrowError(DeviceError.CommunicationFailed, "sensor not found");
                }

                return sensor350Data;
            }
        }

        /// <summary>
        /// Looks the sensor up by slot number and demands that the device allows a filter reset for
        /// it. It then issues SetSensorPPMHour for that sensor's cell type.
        /// </summary>
        internal void ResetFilter(int iSensor)
        {
            m_settings.CheckConnection();
            lock (m_settings.Device)
            {
                Sensor350_2010 sensor350Data = FindSensor(iSensor);

                Demand.That(sensor350Data.HasFilterTimeToBeReset, "filter can be reset").IsTrue();
                int retVal = DriverObbera350_2010.OBBERA350SPI_SetSensorPPMHour(m_settings.DeviceID, (UInt32)sensor350Data.CellType);
                Helper2010.HandleError(retVal, "SetSensorFilterInfoReset", m_settings.Device);
            }
        }


        /// <summary>
        /// Builds an align-init record of type GSALIGNTYPE_CRECAL and copies it into unmanaged
        /// memory. It writes the record to the ALIGNINIT register of module iPosition, logs the
        /// device error state, and frees the buffer.
        /// </summary>
        private void StartCrossAdjustment(int iPosition)
        {
            GSREG_ALIGNINIT_REG tStartAlign = new GSREG_ALIGNINIT_REG();
            tStartAlign.byType = GSALIGNTYPE_CRECAL;
            


            m_settings.Device.OnLogMessage(LogType.Debug, 1, "GSREG_ALIGNINIT_REG byType:           " + tStartAlign.byType);

            IntPtr ptrMemData = Marshal.AllocHGlobal(Marshal.SizeOf(tStartAlign));
            // fDeleteOld is false because the buffer was just allocated and holds no earlier
            // structure to release.
            Marshal.StructureToPtr(tStartAlign, ptrMemData, false);

            m_settings.Device.OnLogMessage(LogType.Debug, 0, "Sizeof(AlignInit) " + Marshal.SizeOf(tStartAlign));

            SetSensData((byte)iPosition, REQUEST_INTERNAL_MEM, GSREG_ALIGNINIT, ptrMemData, (uint)Marshal.SizeOf(tStartAlign));
            LogErrorState();

            Marshal.FreeHGlobal(ptrMemData);
        }

        /// <summary>
        /// Checks the coefficient index (0 to 4) and module position (0 to 5, six values). Under
        /// the device lock it switches to calibration state and writes the extern value,
        /// align-init, align-set and align-save records in that order, then returns to measure
        /// state. Four one-second pauses keep the lock held for at least 4 s.
        /// </summary>
        internal void DoCrossAdjustement(int iPosition, int nCoeffIndex, float fValue)
        {
            m_settings.CheckConnection();

            LogErrorState();
            m_settings.Device.OnLogMessage(LogType.Debug, 0, "DoCrossAdjustment: Position " + iPosition + " CoeffIndex " + nCoeffIndex + " Value  " + fValue);

            if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
                m_settings.Device.ThrowError(DeviceError.WrongDeviceType);

            // Only the first five of the ten extern-value slots can be targeted through this
            // method.
            if (nCoeffIndex < 0 || nCoeffIndex >= 5)
            {
                m_settings.Device.ThrowError(DeviceError.ValueOutOfRange);
            }

            if (iPosition < 0 || iPosition > 5)
            {
                m_settings.Device.ThrowError(DeviceError.ValueOutOfRange);
            }

            lock (m_settings.Device)
            {
                // Puts the device into MEAS_IA measurement and calibration state before any sensor
                // memory write. SetModusMeasure at the end leaves calibration state again.
                SetModusGasabgl();
                // The sleep runs while the lock is held, so other callers on the same device wait
                // for it to finish.
                Thread.Sleep(1000);

                m_settings.Device.OnLogMessage(LogType.Debug, 0, "SetExternVals ");
                SetExternVals(nCoeffIndex, iPosition, fValue);
                m_settings.Device.OnLogMessage(LogType.Debug, 0, "StartCrossAdjustment ");
                StartCrossAdjustment(iPosition);
                Thread.Sleep(1000);
                // Align-set record for channel 0, with the selected coefficient index and both
                // target values zero.
                GSREG_ALIGNSET_REG tSetAlign = new GSREG_ALIGNSET_REG();
                tSetAlign.byChan = 0;
                tSetAlign.byIndex = (byte)nCoeffIndex;
                tSetAlign.fRawTgtVal = 0;
                tSetAlign.fNormTgtVal = 0;

                m_settings.Device.OnLogMessage(LogType.Debug, 1, "GSREG_ALIGNSET_REG byChan:      " + tSetAlign.byChan);
                m_settings.Device.OnLogMessage(LogType.Debug, 1, "GSREG_ALIGNSET_REG byIndex:     " + tSetAlign.byIndex);
                m_settings.Device.OnLogMessage(LogType.Debug, 1, "GSREG_ALIGNSET_REG fRawTgtVal:  " + tSetAlign.fRawTgtVal);
                m_settings.Device.OnLogMessage(LogType.Debug, 1, "GSREG_ALIGNSET_REG fNormTgtVal: " + tSetAlign.fNormTgtVal);
                
                IntPtr ptrMemAlign = Marshal.AllocHGlobal(Marshal.SizeOf(tSetAlign));
                Marshal.StructureToPtr(tSetAlign, ptrMemAlign, false);

                m_settings.Device.OnLogMessage(LogType.Debug, 0, "SetSensData ");
                m_settings.Device.OnLogMessage(LogType.Debug, 0, "Sizeof(AlignSet) " + Marshal.SizeOf(tSetAlign));
                SetSensData((byte)iPosition, REQUEST_INTERNAL_MEM, GSREG_ALIGNSET, ptrMemAlign, (uint)Marshal.SizeOf(tSetAlign));
                Marshal.FreeHGlobal(ptrMemAlign);
                Thread.Sleep(1000);
                LogErrorState();

                m_settings.Device.OnLogMessage(LogType.Debug, 0, "SaveCrossAdjustment ");
                // Saves with serial number 0.
                SaveCrossAdjustment(iPosition, 0);
                m_settings.Device.OnLogMessage(LogType.Debug, 0, "SetModusMeasure ");
                SetModusMeasure();
                Thread.Sleep(1000);

                m_settings.Device.OnLogMessage(LogType.Debug, 0, "DoCrossAdjustment finished");
            }
        }

        /// <summary>
        /// Ensures MEAS_IA is the current measurement, switching only if it is not, then sets the
        /// calibration measuring state.
        /// </summary>
        private void SetModusGasabgl()
        {
            byte byMeas = 0;
            int retVal = DriverObbera350_2010.OBBERA350SPI_GetCurrentMeasurement(m_settings.DeviceID, out byMeas);
            Helper2010.HandleError(retVal, "GetCurrentMeasurement", m_settings.Device);

            if (byMeas != (byte)T330Types.MEAS_IA)
            {
                retVal = DriverObbera350_2010.OBBERA350SPI_SetCurrentMeasurement(m_settings.DeviceID, (byte)T330Types.MEAS_IA);
                Helper2010.HandleError(retVal, "SetCurrentMeasurement", m_settings.Device);
            }

            retVal = DriverObbera350_2010.OBBERA350SPI_SetActMeasState(m_settings.DeviceID, E_MEAS_STATES.MEAS_STATE_CALIBRATION);

            Helper2010.HandleError(retVal, "SetActMeasState", m_settings.Device);
        }

        /// <summary>
        /// Same measurement check as SetModusGasabgl, but ends in the normal measuring state.
        /// </summary>
        private void SetModusMeasure()
        {
            byte byMeas = 0;
            int retVal = DriverObbera350_2010.OBBERA350SPI_GetCurrentMeasurement(m_settings.DeviceID, out byMeas);
            Helper2010.HandleError(retVal, "GetCurrentMeasurement", m_settings.Device);

            if (byMeas != (byte)T330Types.MEAS_IA)
            {
                retVal = DriverObbera350_2010.OBBERA350SPI_SetCurrentMeasurement(m_settings.DeviceID, (byte)T330Types.MEAS_IA);
                Helper2010.HandleError(retVal, "SetCurrentMeasurement", m_settings.Device);
            }

            retVal = DriverObbera350_2010.OBBERA350SPI_SetActMeasState(m_settings.DeviceID, E_MEAS_STATES.MEAS_STATE_MEASURE);

            Helper2010.HandleError(retVal, "SetActMeasState", m_settings.Device);
        }

        /// <summary>
        /// Builds a ten-float block with fValue at nCoeffIndex and zeros elsewhere. For example,
        /// index 2 and 1.5 give [0, 0, 1.5, 0, …]. It copies the 40 bytes to unmanaged memory and
        /// writes them to the extern-values register. An index outside 0 to 9 would leave every
        /// slot zero.
        /// </summary>
        private void SetExternVals(int nCoeffIndex, int iPosition, float fValue)
        {
            float[] fExtValue = new float[GS_MAX_EXTERNVALUES];
            
            for (int i = 0; i < fExtValue.Length; i++)
            {
                if (i == nCoeffIndex)
                {
                    fExtValue[i] = fValue;
                }
                else
                {
                    fExtValue[i] = 0;
                }
            }

            IntPtr ptrMemExt = Marshal.AllocHGlobal(sizeof(float) * GS_MAX_EXTERNVALUES);
            Marshal.Copy(fExtValue, 0, ptrMemExt, GS_MAX_EXTERNVALUES);

            SetSensData((byte)iPosition, REQUEST_INTERNAL_MEM, GSREG_EXTERNVALUES, ptrMemExt, sizeof(float) * GS_MAX_EXTERNVALUES);
            LogErrorState();
            Marshal.FreeHGlobal(ptrMemExt);
        }

        /// <summary>
        /// Fills an align-save record with class GSALIGNTYPE_EALIGN, the current local date, a
        /// fixed device id value, the given serial number, flow 1 and pressure 0. It marshals the
        /// record and writes it to the ALIGNSAVE register of the module.
        /// </summary>
        private void SaveCrossAdjustment(int iPosition, UInt32 dwSerialNumber)
        {
            // // Daten zum Obbera-Sensor schreiben.
            GSREG_ALIGNSAVE_REG tSaveAlign = new GSREG_ALIGNSAVE_REG();
            tSaveAlign.byClass = GSALIGNTYPE_EALIGN;
            // Only year, month and day of DateTime.Now are stored; the time of day is dropped.
            DateTime date = DateTime.Now;
            tSaveAlign.wYear = (ushort)date.Year;
            tSaveAlign.byMonth = (byte)date.Month;
            tSaveAlign.byDay = (byte)date.Day;
            tSaveAlign.dwDeviceID = 350;
            tSaveAlign.dwDeviceSN = dwSerialNumber;
            tSaveAlign.fFlow = 1;
            tSaveAlign.fPressure = 0;
            


            m_settings.Device.OnLogMessage(LogType.Debug, 1, "GSREG_ALIGNSAVE_REG byClass:         " + tSaveAlign.byClass);
            m_settings.Device.OnLogMessage(LogType.Debug, 1, "GSREG_ALIGNSAVE_REG dwDeviceID:      " + tSaveAlign.dwDeviceID);
            m_settings.Device.OnLogMessage(LogType.Debug, 1, "GSREG_ALIGNSAVE_REG dwDeviceSN:      " + tSaveAlign.dwDeviceSN);
            m_settings.Device.OnLogMessage(LogType.Debug, 1, "GSREG_ALIGNSAVE_REG fFlow:           " + tSaveAlign.fFlow);

            IntPtr ptrMemSave = Marshal.AllocHGlobal(Marshal.SizeOf(tSaveAlign));
            Marshal.StructureToPtr(tSaveAlign, ptrMemSave, false);

            m_settings.Device.OnLogMessage(LogType.Debug, 0, "Sizeof(AlignSave) " + Marshal.SizeOf(tSaveAlign));
            SetSensData((byte)iPosition, REQUEST_INTERNAL_MEM, GSREG_ALIGNSAVE, ptrMemSave, (uint)Marshal.SizeOf(tSaveAlign));
            LogErrorState();
            Marshal.FreeHGlobal(ptrMemSave);
        }


        /// <summary>
        /// Writes a block of unmanaged memory into a sensor module's memory. It rejects sizes above
        /// BLOCKSIZE_SENS, builds the full address from area and register, and runs the driver
        /// write under a 5 s timeout. dwSize is passed both as the write length and as the buffer
        /// size.
        /// </summary>
        private void SetSensData(byte byModulNr, UInt32 dwMemArea, UInt32 dwAdresse, IntPtr ptrData, UInt32 dwSize)
        {
            m_settings.Device.OnLogMessage(LogType.Debug, 0, "Sensor::SetSensData ModulNr " + byModulNr);
            m_settings.Device.OnLogMessage(LogType.Debug, 0, "Sensor::SetSensData MemArea " + dwMemArea);
            m_settings.Device.OnLogMessage(LogType.Debug, 0, "Sensor::SetSensData Adresse " + dwAdresse);
            m_settings.Device.OnLogMessage(LogType.Debug, 0, "Sensor::SetSensData Size    " + dwSize);

            if (dwSize > BLOCKSIZE_SENS)
            {
                m_settings.Device.OnLogMessage(LogType.Debug, 0, "Sensor::SetSensData invalid value");
                m_settings.Device.ThrowError(DeviceError.ValueOutOfRange);
            }

            // Area bits sit at position 22 and above. For example, REQUEST_INTERNAL_MEM 2 gives 2
            // << 22 = 0x800000, and OR with GSREG_ALIGNSET 0x5100 gives 0x805100.
            UInt32 dwNewAlignAdr = (dwMemArea << BIT_POS_MEMORY_AREA) | dwAdresse;
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000); // [ms]
            int retVal = DriverObbera350_2010.OBBERA350SPI_SetSensorMemoryContent(m_settings.DeviceID, MEM_WRITE, byModulNr, dwNewAlignAdr, dwSize, ptrData, dwSize);
            
            m_settings.Device.OnLogMessage(LogType.Debug, 0, "Sensor::SetSensData SetSensorMemoryContent: return code " + retVal);
            
            // The timeout goes back to 0 before the return code is examined, so it is restored
            // whatever HandleError does with it.
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
            Helper2010.HandleError(retVal, "SetSensorMemoryContent", m_settings.Device);
            
            m_settings.Device.OnLogMessage(LogType.Debug, 0, "Sensor::SetSensData finished");
        }


        /// <summary>
        /// Logs each entry the device reports as an error state, or "no error" when the list is
        /// null or empty.
        /// </summary>
        private void LogErrorState()
        {
            bool bLogged = false;

            ErrorState[] errState = m_settings.Device.GetErrorState();
            if (errState != null)
            {
                for (int i = 0; i < errState.Length; i++)
                {
                    m_settings.Device.OnLogMessage(LogType.Debug, 0, "ErrorState " + errState[i].Number);
                    bLogged = true;
                }
            }
            if (!bLogged)
            {
                m_settings.Device.OnLogMessage(LogType.Debug, 0, "no error");
            }
        }

        /// <summary>
        /// Gets/sets the value of the sensors flag for negative values.
        /// </summary>
        /// <value>True if sensors flag is set (negative values can be measured).</value>
        public bool GetSensorNegativeValues
        {
            // Any nonzero status byte reads as true, so both 1 and 2 mean negative values are
            // allowed.
            get
            {
                byte status = 0;

                 DriverObbera350_2010.OBBERA350SPI_GetSensorNegativeValues(m_settings.DeviceID, out status);
                return !(status == 0);
            }
            set
            {
                 // true is sent to the driver as 1 and false as 0.
                 byte status = 0;
                 if (value == true)
                 {
                     status = 1;
                 }

                 DriverObbera350_2010.OBBERA350SPI_SetSensorNegativeValues(m_settings.DeviceID, status);
            }
        }
    }

}

/*
 * Reads and writes the fuel definitions of a measuring device through the native OBBERA350SPI
 * driver functions, and maps between numeric fuel ids and display names. Every device access goes
 * through m_settings, which supplies the device handle, the CAN id and the Device object whose
 * monitor is locked to serialise driver calls. That lock is re-entrant, so nested calls between
 * these methods on one thread do not block each other. Two dictionaries keyed by CAN id cache the
 * current fuel name and the raw fuel id list until Reset clears them or a write drops the name
 * entry. Reading goes from the id list to per-id details; writing stores each changed entry, then
 * makes one O2 reference write for the last changed entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using NValidate.Framework;
using SydaTia.Log;
using ElnoRex.Obbera330General;
using ElnoRex;
namespace ElnoRex.Obbera350_2010
{
    /// <summary>
    /// Keeps per-CAN-id caches and leaves connection checks, device type tests, logging and error
    /// reporting to the shared Settings object passed to the constructor.
    /// </summary>
    internal class Fuel
    {
        /// <summary>
        /// Fuel ids below this value are treated as user fuels, whose names are read from the
        /// device with GetFuelText. Ids from 90 upward are standard fuels named by IdToString. For
        /// example, id 12 is looked up on the device and id 120 in the table.
        /// </summary>
        private const int CUSTOM_FUEL_LIMIT = 90;
        /// <summary>
        /// Holds the name of the active fuel for each CAN id. GetCurrentFuelName fills it on a
        /// miss, and the entry is dropped whenever the active fuel or a user fuel text is written,
        /// so the next read goes back to the device.
        /// </summary>
        private Dictionary<int, string> m_strCurrentFuelsCache;
        /// <summary>
        /// Holds the raw fuel id array for each CAN id as built by GetFuelIdList, zero slots
        /// included. Only Reset clears it, so later changes to the fuel list on the device are not
        /// seen until then.
        /// </summary>
        private Dictionary<int, ushort[]> m_strFuelIdListCache;
        private Settings m_settings;
        /// <summary>
        /// Demand rejects a null settings object before anything is stored; both caches start
        /// empty.
        /// </summary>
        public Fuel(Settings settings)
        {
            Demand.That(settings, "settings").IsNotNull();
            m_settings = settings;
            // The capacity is only an initial size hint for one entry per box; the dictionary
            // grows if more CAN ids appear.
            m_strCurrentFuelsCache = new Dictionary<int, string>((int)
                                                Constants350.MAX_NUM_BOXES);
            m_strFuelIdListCache = new Dictionary<int, ushort[]>(1);
        }
        #region Properties
        /// <summary>
        /// Returns the details of every fuel known to the device, and on assignment writes back the
        /// entries flagged as changed. Both directions need a connected device that
        /// IsBoxWithMeasurement accepts; otherwise BurnerboxOnly is raised through the device.
        /// </summary>
        virtual public FuelData350_2010[] FuelList
        {
            get
            {
                m_settings.CheckConnection();
                if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
                {
                    m_settings.Device.ThrowError(DeviceError.BurnerboxOnly);
                }

                lock (m_settings.Device)
                {
                    // The id list comes from the per-CAN-id cache, so after the first call only
                    // the active id and the per-fuel details are read from the device.
                    ushort[] wFuelIdListArr = GetFuelIdList();
                    ushort wActFuelID = GetCurrentFuelId();

                    List<FuelData350_2010> fuelArr = new List<FuelData350_2010>();

                    foreach (ushort usReadValue in wFuelIdListArr)
                    {
                        // Zero slots in the cached list carry no fuel and are skipped. For
                        // example, a list of 5, 120, 0 yields two entries.
                        if (usReadValue != 0)
                        {
                            // get fuel information
                            try
                            {
                                m_settings.Device.OnLogMessage(LogType.COError,
                                    0,
                                    "Getting fuel details for " + usReadValue);
                                // IsActive of each entry comes from comparing its id with
                                // wActFuelID, which is read once before the loop.
                                FuelData350_2010 fuel = GetFuelDetails(wActFuelID, usReadValue);
                                fuelArr.Add(fuel);
                            }
                            catch (DeviceException e)
                            {
                                // A DeviceException for one fuel is logged and that fuel is left
                                // out, so the result can be shorter than the number of non-zero
                                // ids. Other exception types propagate out of the getter.
                                m_settings.Device.OnLogMessage(LogType.Error,
                                                0,
                                                SydaTia.Format.Exception(e));
                            }
                            // switch back to the default timeout
                            DriverObbera350_2010.OBBERA350SPI_SetTimeout(
                                        m_settings.DeviceID, 0);
                        }
                    }
                    // The order of the result follows the device's id list.
                    return fuelArr.ToArray();
                }
            }
            // The whole write runs under the device lock, so no other locked reader sees a
            // half-written set of fuels.
            set
            {
                m_settings.CheckConnection();
                if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
                {
                    m_settings.Device.ThrowError(DeviceError.BurnerboxOnly);
                }
                lock (m_settings.Device)
                {
                    // indexChanged remembers only the last changed entry, and eCoeffType the loss
                    // coefficient type the device reported for it. A value of -1 means nothing was
                    // written.
                    int indexChanged                = -1;
                    E_LOSSCOEFF_BASE eCoeffType     = E_LOSSCOEFF_BASE.D;
                    for (int i = 0; i < value.Length; i++)
                    {
                        FuelData350_2010 fuelToSet = value[i];
                        // Validation and writing happen element by element. When a later entry
                        // fails a Demand check, the changed entries before it have already been
                        // written to the device.
                        Demand.That(fuelToSet, "fuelToSet").IsNotNull();
                        Demand.That(fuelToSet.Name, "fuelToSet.Name").IsNotNullOrEmpty();
                        Demand.That(fuelToSet.Name.Length, "fuelToSet.Name.Length").
                                            IsLessThanOrEqualTo(Constants350.MAX_LENGTH_OF_FUEL_NAMES);
                        // Entries with Changed false are validated but not sent to the device.
                        if (fuelToSet.Changed)
                        {
                            indexChanged  = i;
                            eCoeffType    = SetFuelDataWithoutO2RefForUSA(fuelToSet);
                        }
                    }
                    // If entries 1 and 3 are flagged, both are written in order, and then the O2
                    // reference step runs once with entry 3 and the type returned for it. Nothing
                    // runs when no entry is flagged.
                    if (indexChanged > -1)
                    {
                        SetO2RefForUSAOn350(value[indexChanged], eCoeffType);
                    }
                }
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// returns the currently set fuel name
        /// </summary>
        /// <returns></returns>
        internal string GetCurrentFuelName()
        {
            // On a cache hit the name is returned without any device access or connection check;
            // only this device type test runs first.
            if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
            {
                m_settings.Device.ThrowError(DeviceError.BurnerboxOnly);
            }
            lock (m_settings.Device)
            {
                string strFuelName;
                if (m_strCurrentFuelsCache.ContainsKey(m_settings.CanID))
                {
                    strFuelName = m_strCurrentFuelsCache[m_settings.CanID];
                }
                else
                {
                    m_settings.Device.OnLogMessage(LogType.COError, 0,
                                            "entering GetCurrentFuelName");
                    m_settings.CheckConnection();
                    // On a miss the active id is read and translated. The fresh name can therefore
                    // be one of TranslateFuel's fallbacks, such as "Fuel_7" or "UserFuel#_7", and
                    // that fallback is cached too.
                    strFuelName = TranslateFuel(GetCurrentFuelId());
                    m_strCurrentFuelsCache.Add(m_settings.CanID, strFuelName);
                }

                m_settings.Device.OnLogMessage(LogType.COError, 0,
                                        "leaving GetCurrentFuelName and returning " + strFuelName);
                return strFuelName;
            }
        }
        /// <summary>
        /// returns the actual fuel on device
        /// </summary>
        /// <returns></returns>
        public ushort GetCurrentFuelId()
        {
            // Here the connection is checked before the device type on every call, unlike
            // GetCurrentFuelName, which checks it only on a cache miss.
            m_settings.CheckConnection();
            if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
            {
                m_settings.Device.ThrowError(DeviceError.BurnerboxOnly);
            }
            lock (m_settings.Device)
            {
                ushort ushActiveFuel = 0;
                // The current application is queried before the active fuel id is read; its return
                // value is not used here.
                m_settings.GetCurrentApplication();
                // ushActiveFuel starts at 0 and keeps that value unless the driver fills it.
                // TranslateFuel reports 0 as "no possible fuel".
                int nRet = DriverObbera350_2010.OBBERA350SPI_GetActiveFuelID(m_settings.DeviceID, ref ushActiveFuel);
                Helper2010.HandleError(nRet, "GetActiveFuelID", m_settings.Device);
                m_settings.Device.OnLogMessage(LogType.Information, 0, "Current fuel ID is " + ushActiveFuel);
                return ushActiveFuel;
            }
        }
        /// <summary>
        /// Translates a Obbera350 DLL fuel number to a C# fuel name string
        /// </summary>
        /// <param name="usFuelId">the fuel id to be translated</param>
        /// <returns>C# string that contains the fuel name</returns>
        internal string TranslateFuel(ushort usFuelId)
        {
            // Id 0 returns a fixed text without any device access.
            if (usFuelId == 0)
            {
                return "no possible fuel";
            }
            string strFuelName  = "";
            // Id 12 asks the device for the user fuel text, 65535 yields an empty string, and 120
            // is looked up by device type in IdToString. An empty result from any of these
            // branches is replaced below.
            if (usFuelId <       CUSTOM_FUEL_LIMIT)
            {
                strFuelName     = GetUserFuelName(usFuelId);
            }
            else if (usFuelId == ushort.MaxValue)
            {
                //leerer WERT
                strFuelName     = string.Empty;
            }
            else
            {
                strFuelName     = IdToString.GetFuel(m_settings.DeviceType, usFuelId);
            }
            // For example, 65535 ends as "Fuel_65535". A user fuel whose device text is empty ends
            // the same way, e.g. "Fuel_12".
            if (strFuelName == "")
            {
                strFuelName     = "Fuel_" + usFuelId;
            }
            return strFuelName;
        }

        /// <summary>
        /// Asks the device for the fuel name of the user fuel id
        /// see also TRANSLATEFUEL
        /// </summary>
        /// <param name="usFuelId">the fuel id to retrieve the name of</param>
        /// <returns>the fuel name string or a generated name on error</returns>
        private string GetUserFuelName(ushort usFuelId)
        {
            // Takes the device lock itself, because GetNumber and GetFuelNames reach this method
            // without holding it.
            lock (m_settings.Device)
            {
                string strFuelName = "";
                m_settings.Device.OnLogMessage(LogType.Information, 0,
                    "User fuel detected with id=" + usFuelId);
                // The builder receives the text from the driver. uiBuiLen is passed by reference
                // for the driver to fill and is not read afterwards.
                StringBuilder strBuilder = new StringBuilder(20);
                uint uiBuiLen = 0;
                try
                {
                    int nRet = DriverObbera350_2010.OBBERA350SPI_GetFuelText(
                                    m_settings.DeviceID, usFuelId,
                                        ref uiBuiLen, strBuilder, 21);
                    Helper2010.HandleError(nRet, "GetFuelText", m_settings.Device);
                    strFuelName = strBuilder.ToString();
                }
                catch (DeviceException)
                {
                    // Only DeviceException is mapped to a generated name, e.g. id 7 gives
                    // "UserFuel#_7"; any other exception propagates.
                    strFuelName = "UserFuel#_" + usFuelId;
                }
                return strFuelName;
            }
        }

        /// <summary>
        /// translates a C# string with a fuel name to the number representing the fuel
        /// </summary>
        /// <param name="strFuelToFind">the C# fuel name</param>
        /// <returns>the fuel number</returns>
        public int GetNumber(string strFuelToFind)
        {
            // Null or empty names are rejected before the device is queried.
            Demand.That(strFuelToFind, "strFuelToFind").IsNotNullOrEmpty();
            int intFuelNumber = 0;
            // The ids come from GetFuelIds, which reads the device on every call and never returns
            // 0. That is why 0 can serve as the not-found marker below.
            IList<ushort> fuelIDs = GetFuelIds();
            // User fuels are compared with their device text and standard fuels with their
            // IdToString name. The comparison is case-sensitive under the invariant culture, and
            // the first match ends the search. Each user fuel tested costs one GetFuelText call.
            foreach (ushort fuelID in fuelIDs)
            {
                // user fuels have their number < CUSTOM_FUEL_LIMIT
                if (fuelID < CUSTOM_FUEL_LIMIT)
                {
                    // user fuel
                    if (strFuelToFind.Equals(GetUserFuelName(fuelID), System.StringComparison.InvariantCulture))
                    {
                        m_settings.Device.OnLogMessage(LogType.Information, 0,
                                                        strFuelToFind + " was fuel #" + fuelID);
                        intFuelNumber = fuelID;
                        break;
                    }
                }
                else
                {
                    // standard fuel
                    string logMessage = IdToString.GetFuel(m_settings.DeviceType, fuelID);
                    m_settings.Device.OnLogMessage(LogType.Information, 0,
                                                    "fuel #" + fuelID + " was " + logMessage);
                    if (logMessage.Equals(strFuelToFind,System.StringComparison.InvariantCulture))
                    {
                        m_settings.Device.OnLogMessage(LogType.Information, 0,
                                                        strFuelToFind + " was fuel #" + fuelID);
                        intFuelNumber = fuelID;
                        break;
                    }
                }
            }
            // When no id matched, the failure is logged and FuelNotFound is raised through the
            // device.
            if (intFuelNumber == 0)
            {
                m_settings.Device.OnLogMessage(LogType.Error, 0, "fuel " + strFuelToFind + " not found on device");
                m_settings.Device.ThrowError(DeviceError.FuelNotFound);
            }
            return intFuelNumber;
        }
        /// <summary>
        /// reads the ids of all fuels from the device
        /// </summary>
        /// <returns>list with the fuel numbers</returns>
        private IList<ushort> GetFuelIds()
        {
            // Unlike GetFuelIdList, this reads the device on every call and does not touch
            // m_strFuelIdListCache.
            m_settings.CheckConnection();
            if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
            {
                m_settings.Device.ThrowError(DeviceError.BurnerboxOnly);
            }
            IList<ushort> fuelArray = new List<ushort>();
            lock (m_settings.Device)
            {
                E_APPLICATION eApplication = E_APPLICATION.APPLICATION_NONE;
                byte byFuelNum = 0;
                int nRet;
                // get number of fuels
                nRet = DriverObbera350_2010.OBBERA350SPI_GetNumAppFuels(
                                m_settings.DeviceID, eApplication, ref byFuelNum);
                // The first driver call only counts the fuels; that count sizes the buffer for the
                // list query.
                Helper2010.HandleError(nRet, "GetNumAppFuels", m_settings.Device);
                m_settings.Device.OnLogMessage(LogType.Information,
                    0,
                    (int)byFuelNum + " possible fuels retrieved");
                // get list of all fuels
                if (byFuelNum > 0)
                {
                    IntPtr fuelArr = new IntPtr();
                    uint fuelCount = 0;
                    // Each id takes two bytes, so 12 fuels give a 24-byte buffer, and the same 24
                    // is passed as the buffer size. Because byFuelNum is a byte, the buffer is at
                    // most 510 bytes.
                    int fuelArrCount = byFuelNum * 2;
                    try
                    {
                        fuelArr = Marshal.AllocHGlobal(fuelArrCount);
                        nRet = DriverObbera350_2010.OBBERA350SPI_GetFuelList(
                                            m_settings.DeviceID, eApplication,
                                                ref fuelCount, fuelArr,
                                                    (ushort)fuelArrCount);
                        // The buffer pointer is handed to HandleError along with the return code.
                        Helper2010.HandleError(nRet, "GetFuelList", m_settings.Device, fuelArr);
                        m_settings.Device.OnLogMessage(LogType.Information,
                            0, "getting fuel ids");
                        // Only the fuelCount entries reported by the driver are read, not
                        // byFuelNum.
                        for (int i = 0; i < fuelCount; i++)
                        {
                            // ReadInt16 returns a signed value, and the cast to ushort keeps the
                            // bit pattern. So 0xFFFF comes out as 65535, not -1.
                            ushort fuelID = (ushort)Marshal.ReadInt16(fuelArr, i * 2);
                            m_settings.Device.OnLogMessage(LogType.Information,
                                0,
                                "fuel #" + fuelID + " found:" + IdToString.GetFuel(m_settings.DeviceType, fuelID));
                            // 0 has no meaning in this context
                            if (fuelID != 0)
                            {
                                fuelArray.Add(fuelID);
                            }
                        }

                    }
                    catch (DeviceException e)
                    {
                        // On a DeviceException the unmanaged buffer is freed before the exception
                        // is rethrown; on success it is freed after the loop.
                        Marshal.FreeHGlobal(fuelArr);
                        throw e;
                    }
                    Marshal.FreeHGlobal(fuelArr);
                }
                // Returns an empty list when the device reports no fuels.
                return fuelArray;
            }
        }
        // gets the names of all fuels
        public string[] GetFuelNames()
        {
            // Calls TranslateFuel once per id, in device order. Each user fuel id costs a separate
            // GetFuelText call, and the names can include generated fallbacks.
            IList<ushort> fuelIDs = GetFuelIds();
            string[] fuelNames = new string[fuelIDs.Count];
            for(int i = 0; i < fuelIDs.Count; i++)
            {
                fuelNames[i] = TranslateFuel(fuelIDs[i]);
            }
            return fuelNames;
        }
        /// <summary>
        /// Resets the cache
        /// </summary>
        public void Reset()
        {
            // Clears the entries for every CAN id, not just the current one, so the next name and
            // id-list reads go to the device again.
            m_strCurrentFuelsCache.Clear();
            m_strFuelIdListCache.Clear();
        }
        #endregion

        #region non public methods
                /// <summary>
        /// Method to get the details of the fuel.
        /// </summary>
        /// <param name="wActFuelID">The active fuel.</param>
        /// <param name="usReadValue">fuel ID</param>
        /// <returns>FuelData350_2010 item.</returns>
        internal FuelData350_2010 GetFuelDetails(ushort wActFuelID, ushort usReadValue)
        {
            // Takes no device lock itself; the FuelList getter calls it while holding that lock.
            FuelData350_2010 fuelItem = new FuelData350_2010();
            fuelItem.ID = usReadValue;
            fuelItem.Name = TranslateFuel(usReadValue);
            TFUELFIX actFuel = new TFUELFIX();
            // actFuel holds the fuel's current parameters and defFuel its defaults. Together they
            // give CO2Max and O2Bezug and their Def counterparts.
            int nRet = DriverObbera350_2010.OBBERA350SPI_GetAppFuelData(
                                    m_settings.DeviceID, usReadValue, ref actFuel);
            Helper2010.HandleError(nRet, "GetAppFuelData", m_settings.Device);
            TFUELFIX defFuel = new TFUELFIX();
            DriverObbera350_2010.OBBERA350SPI_GetDefaultFuelCoeffs(
                                    m_settings.DeviceID, usReadValue, ref defFuel);
            Helper2010.HandleError(nRet, "GetDefaultFuelCoeffs", m_settings.Device);
            fuelItem.CO2Max = actFuel.tFuelParameter.tO2RefCO2Max.fCO2Max;
            fuelItem.O2Bezug = actFuel.tFuelParameter.tO2RefCO2Max.fO2Ref;
            fuelItem.CO2MaxDef = defFuel.tFuelParameter.tO2RefCO2Max.fCO2Max;
            fuelItem.O2BezugDef = defFuel.tFuelParameter.tO2RefCO2Max.fO2Ref;

            fuelItem.Changed = false;
            // Id 99 is flagged as test gas; every other id is not.
            fuelItem.IsTestgas = (fuelItem.ID == 99);
            fuelItem.LossCoeffType = TLossCoeffType.None;
            fuelItem.IsActive = wActFuelID == fuelItem.ID;
            // The flag bits read here are 0x08 for particle fuel, 0x04 for wood, 0x01 for coal and
            // 0x80 for user fuel. Coal is tested after wood, so with both bits set the type is
            // Coal. For example, flags 0x85 give UserFuel true, FuelType Coal and IsParticleFuel
            // false.
            fuelItem.IsParticleFuel = (actFuel.tFuelParameter.byFuelFlags & 0x08) == 0x08;

            fuelItem.FuelType = (byte)FuelTypeEnum.Standard;
            if ((actFuel.tFuelParameter.byFuelFlags & 0x04) != 0)
            {
                fuelItem.FuelType = (byte)FuelTypeEnum.Wood;
            }
            if ((actFuel.tFuelParameter.byFuelFlags & 1) != 0)
            {
                fuelItem.FuelType = (byte)FuelTypeEnum.Coal;
            }

            // Thirteen slots cover the largest layout. Indices 0 to 4 hold the standard
            // coefficients, and from index 5 on come eight loss coefficients for GB, seven for USA
            // and six for D.
            fuelItem.CoeffName = new string[13];
            fuelItem.Coeff = new float[13];
            if ((actFuel.tFuelParameter.byFuelFlags & 0x80) != 0)
            {
                fuelItem.UserFuel = true;
            }
            else
            {
                fuelItem.UserFuel = false;
            }
            // init the array members
            for (int i = 0; i < fuelItem.CoeffName.Length; i++)
            {
                // Slots a layout does not use keep an empty name and NaN, e.g. 11 and 12 for D, so
                // a missing value reads as NaN rather than 0.
                fuelItem.CoeffName[i] = string.Empty;
            }
            for (int i = 0; i < fuelItem.Coeff.Length; i++)
            {
                fuelItem.Coeff[i] = float.NaN;
            }
            // standard fuel coeff
            fuelItem.CoeffName[0] = "VAG";
            fuelItem.Coeff[0] = actFuel.tFuelParameter.tFuelStdCoeff.fVAGtrMin;
            fuelItem.CoeffName[1] = "Hu";
            fuelItem.Coeff[1] = actFuel.tFuelParameter.tFuelStdCoeff.fHu;
            fuelItem.CoeffName[2] = "VLMin";
            fuelItem.Coeff[2] = actFuel.tFuelParameter.tFuelStdCoeff.fVLMin;
            fuelItem.CoeffName[3] = "H2Omax";
            fuelItem.Coeff[3] = actFuel.tFuelParameter.tFuelStdCoeff.H2OMax;
            fuelItem.CoeffName[4] = "SO2max";
            fuelItem.Coeff[4] = actFuel.tFuelParameter.tFuelStdCoeff.fSO2Max;
            // The loss layout follows the type stored on the device. Any other type leaves
            // LossCoeffType as None and slots 5 to 12 unset. D and USA share the names for slots 5
            // to 10, and USA adds FD at 11.
            switch (actFuel.tFuelParameter.tLossCoeff.byLossCoeffType)
            {
                case E_LOSSCOEFF_BASE.D:
                    {
                        fuelItem.LossCoeffType                  = TLossCoeffType.Standard;
                        fuelItem.CoeffName          [5]         = "A2";
                        fuelItem.Coeff              [5]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff1;
                        fuelItem.CoeffName          [6]         = "B";
                        fuelItem.Coeff              [6]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff2;
                        fuelItem.CoeffName          [7]         = "C1";
                        fuelItem.Coeff              [7]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff3;
                        fuelItem.CoeffName          [8]         = "C2";
                        fuelItem.Coeff              [8]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff4;
                        fuelItem.CoeffName          [9]         = "Cwd";
                        fuelItem.Coeff              [9]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff5;
                        fuelItem.CoeffName          [10]        = "Dqi";
                        fuelItem.Coeff              [10]        = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff6;
                        break;
                    }
                case E_LOSSCOEFF_BASE.GB:
                    {
                        fuelItem.LossCoeffType                  = TLossCoeffType.BerechnetWargenstein;
                        fuelItem.CoeffName          [5]         = "Kgr";
                        fuelItem.Coeff              [5]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff1;
                        fuelItem.CoeffName          [6]         = "Knet";
                        fuelItem.Coeff              [6]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff2;
                        fuelItem.CoeffName          [7]         = "Qgr";
                        fuelItem.Coeff              [7]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff3;
                        fuelItem.CoeffName          [8]         = "Qnet";
                        fuelItem.Coeff              [8]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff4;
                        fuelItem.CoeffName          [9]         = "K1";
                        fuelItem.Coeff              [9]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff5;
                        fuelItem.CoeffName          [10]        = "H";
                        fuelItem.Coeff              [10]        = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff6;
                        fuelItem.CoeffName          [11]        = "MH2O";
                        fuelItem.Coeff              [11]        = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff7;
                        fuelItem.CoeffName          [12]        = "rho";
                        fuelItem.Coeff              [12]        = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff8;
                        break;
                    }
                case E_LOSSCOEFF_BASE.USA:
                    {
                        fuelItem.LossCoeffType                  = TLossCoeffType.USA;
                        fuelItem.CoeffName          [5]         = "A2";
                        fuelItem.Coeff              [5]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff1;
                        fuelItem.CoeffName          [6]         = "B";
                        fuelItem.Coeff              [6]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff2;
                        fuelItem.CoeffName          [7]         = "C1";
                        fuelItem.Coeff              [7]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff3;
                        fuelItem.CoeffName          [8]         = "C2";
                        fuelItem.Coeff              [8]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff4;
                        fuelItem.CoeffName          [9]         = "Cwd";
                        fuelItem.Coeff              [9]         = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff5;
                        fuelItem.CoeffName          [10]        = "Dqi";
                        fuelItem.Coeff              [10]        = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff6;
                        fuelItem.CoeffName          [11]        = "FD";
                        fuelItem.Coeff              [11]        = actFuel.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff7;
                        // For USA fuels, O2Bezug is replaced by the value O2RefUSA reads without a
                        // fuel id, so it can differ from the fuel's own fO2Ref read above.
                        fuelItem.O2Bezug                        = O2RefUSA();
                        break;
                    }
            }
            return fuelItem;
        }


        /// <summary>
        /// Method to get O2RefValue
        /// </summary>
        private float O2RefUSA()
        {
            // The query takes only the device id, with no fuel id, and only the float part of the
            // returned measurement value is used.
            TMEASVALUE tstO2RefUSA = new TMEASVALUE();
            int nRet = DriverObbera350_2010.OBBERA350SPI_GetFuelCoeffO2Ref350(
                        m_settings.DeviceID,
                        ref tstO2RefUSA);
            Helper2010.HandleError(nRet, "GetFuelCoeffO2Ref350", m_settings.Device);
            return tstO2RefUSA.Value.fValue;
        }
        private void SetO2RefForUSAOn350(FuelData350_2010 fuel, E_LOSSCOEFF_BASE coeffType)
        {
            // Does nothing unless the device reported the USA loss type for the fuel just written.
            if (coeffType == E_LOSSCOEFF_BASE.USA)
            {
                // We need to set the special O2Ref cause of us bacharach standard
                // Important for 350XL
                if ((int)m_settings.DeviceType == 356 ||
                    (int)m_settings.DeviceType == 320 ||
                    ((int)m_settings.DeviceType == 331
                    && ((Obbera330_2010)m_settings.Device).UsesGlobalO2RefValue))
                {
                    // This branch is reached for device type 356 or 320, or for 331 when the
                    // Device object, cast to Obbera330_2010, reports UsesGlobalO2RefValue. Because
                    // of the &&, the cast is only evaluated for 331.
                    m_settings.Device.OnLogMessage(LogType.Information, 0,
                                    "US version found. setting o2 ref to " + fuel.O2Bezug);
                    TMEASVALUE tstCoeff = new TMEASVALUE();
                    // Only fValue comes from the fuel; the exponent and unit code set below are
                    // fixed.
                    tstCoeff.Value.fValue = fuel.O2Bezug;
                    tstCoeff.byExp = -1;
                    tstCoeff.wUnit = 130;
                    int nRet = DriverObbera350_2010.OBBERA350SPI_SetFuelCoeffO2Ref350(m_settings.DeviceID, tstCoeff);
                    // A return of -205 is not passed to HandleError, so it raises no error; every
                    // other code is checked.
                    if (nRet != -205)
                        Helper2010.HandleError(nRet, "SetFuelCoeffO2Ref", m_settings.Device);
                }
            }
        }
        /// <summary>
        /// Set the Fuel Data without using O2Ref
        /// </summary>
        /// <param name="fuelData"></param>
        /// <returns></returns>        
        private E_LOSSCOEFF_BASE SetFuelDataWithoutO2RefForUSA(FuelData350_2010 fuelData)
        {
            // Runs without its own lock; the FuelList setter holds it. The order is: switch the
            // active fuel, write the user fuel text, read-modify-write the fuel record, then
            // restore the timeout.
            E_APPLICATION eApplication;
            if (fuelData.IsActive)
            {
                // The application is read before the fuel is switched, and later written into the
                // measurement place record.
                eApplication = m_settings.GetCurrentApplication();
                // set the fuel. The fuel has to be set in the DLL in order to apply the
                // other fuel changes (I don't know why ...)
                int nRet = DriverObbera350_2010.OBBERA350SPI_SetActiveFuelID(
                                                        m_settings.DeviceID,
                                                        fuelData.ID);
                // The cached name is dropped before the result is checked. Even a failed switch
                // therefore makes the next GetCurrentFuelName ask the device.
                m_strCurrentFuelsCache.Remove(m_settings.CanID);
                Helper2010.HandleError(nRet, "SetActiveFuelID", m_settings.Device);
                // Also points the active measurement place at this fuel when it names a different
                // one.
                UpdateActiveMeasPlace(fuelData, eApplication);

                m_settings.Device.OnLogMessage(LogType.Information, 0,
                                                "Set Actual FuelID to " + fuelData.ID);
            }
            // set the fuel name
            if (fuelData.UserFuel)
            {
                IntPtr fuelNamePtr = new IntPtr();
                // Allocates a UTF-16 buffer with two extra zero bytes as terminator. For "Oil"
                // that is 8 bytes: characters at offsets 0, 2 and 4, zeros at 6 and 7.
                fuelNamePtr = Marshal.AllocHGlobal((2 * fuelData.Name.Length) + 2);
                for (int i = 0; i < ((2 * fuelData.Name.Length) + 2); i++)
                {
                    // Zeroing the whole buffer first guarantees the terminator, since the copy
                    // loop writes only the characters.
                    Marshal.WriteByte(fuelNamePtr, i, 0);
                }
                // copy the string to the allocated memory
                for (int i = 0; i < fuelData.Name.Length; i++)
                {
                    // Each char is written as its 16-bit code unit.
                    Marshal.WriteInt16(fuelNamePtr, 2 * i, fuelData.Name[i]);
                }
                // mass storage device writes take a while, so use a longer timeout temporarily
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(
                            m_settings.DeviceID, 5000);
                // Both length arguments are the character count plus the terminator, 4 for "Oil",
                // not the byte count.
                int retVal = DriverObbera350_2010.OBBERA350SPI_SetFuelText(
                                                        m_settings.DeviceID,
                                                        fuelData.ID,
                                                        (uint)fuelData.Name.Length + 1,
                                                        fuelNamePtr,
                                                        (uint)fuelData.Name.Length + 1);
                Helper2010.HandleError(retVal, "SetFuelText", m_settings.Device);
                // A renamed fuel can be the active one, so its cached name is dropped.
                m_strCurrentFuelsCache.Remove(m_settings.CanID);
                Marshal.FreeHGlobal(fuelNamePtr);
            }
            // read back fuel data
            TFUELFIX FuelDataFix = new TFUELFIX();
            // The current record is read first, so fields not taken from fuelData, including the
            // loss coefficient type, keep their device values.
            int nRetVar = DriverObbera350_2010.OBBERA350SPI_GetAppFuelData(
                                                m_settings.DeviceID,
                                                fuelData.ID,
                                                ref FuelDataFix);
            Helper2010.HandleError(nRetVar, "GetAppFuelData", m_settings.Device);          
            // Masking with 0xF8 clears the type bits 0x01, 0x02 and 0x04 and keeps the rest, such
            // as 0x08, 0x40 and 0x80. One type bit is then set for each of the three known types.
            // For example, 0x85 with FuelType Standard becomes 0x80, then 0x82. Any other FuelType
            // leaves all three bits cleared.
            FuelDataFix.tFuelParameter.byFuelFlags &= 0xF8;
            switch ((FuelTypeEnum)fuelData.FuelType)
            {
                case FuelTypeEnum.Standard:
                    FuelDataFix.tFuelParameter.byFuelFlags |= 0x02;
                    break;
                case FuelTypeEnum.Wood:
                    FuelDataFix.tFuelParameter.byFuelFlags |= 0x04;
                    break;
                case FuelTypeEnum.Coal:
                    FuelDataFix.tFuelParameter.byFuelFlags |= 0x01;
                    break;
            }
            // CO2Max and O2Bezug are written for every fuel, standard or user.
            FuelDataFix.tFuelParameter.tO2RefCO2Max.fCO2Max = fuelData.CO2Max;
            FuelDataFix.tFuelParameter.tO2RefCO2Max.fO2Ref = fuelData.O2Bezug;
            // Coefficients are written only for user fuels; standard fuels keep the device's
            // values even if Coeff was edited.
            if (fuelData.UserFuel)
            {
                FuelDataFix.tFuelParameter.tFuelStdCoeff.fVAGtrMin = fuelData.Coeff[0];
                FuelDataFix.tFuelParameter.tFuelStdCoeff.fHu = fuelData.Coeff[1];
                FuelDataFix.tFuelParameter.tFuelStdCoeff.fVLMin = fuelData.Coeff[2];
                FuelDataFix.tFuelParameter.tFuelStdCoeff.H2OMax = fuelData.Coeff[3];
                FuelDataFix.tFuelParameter.tFuelStdCoeff.fSO2Max = fuelData.Coeff[4];
                // The slot layout is chosen by the loss type in the device record, not by
                // fuelData.LossCoeffType, so Coeff must be indexed as GetFuelDetails built it. The
                // GB branch reads up to index 12, so Coeff needs 13 entries.
                switch (FuelDataFix.tFuelParameter.tLossCoeff.byLossCoeffType)
                {
                    case E_LOSSCOEFF_BASE.D:
                        {
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff1 = fuelData.Coeff[5];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff2 = fuelData.Coeff[6];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff3 = fuelData.Coeff[7];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff4 = fuelData.Coeff[8];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff5 = fuelData.Coeff[9];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff6 = fuelData.Coeff[10];
                        }
                        break;
                    case E_LOSSCOEFF_BASE.GB:
                        {
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff1 = fuelData.Coeff[5];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff2 = fuelData.Coeff[6];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff3 = fuelData.Coeff[7];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff4 = fuelData.Coeff[8];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff5 = fuelData.Coeff[9];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff6 = fuelData.Coeff[10];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff7 = fuelData.Coeff[11];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff8 = fuelData.Coeff[12];
                        }
                        break;
                    case E_LOSSCOEFF_BASE.USA:
                        {
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff1 = fuelData.Coeff[5];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff2 = fuelData.Coeff[6];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff3 = fuelData.Coeff[7];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff4 = fuelData.Coeff[8];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff5 = fuelData.Coeff[9];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff6 = fuelData.Coeff[10];
                            FuelDataFix.tFuelParameter.tLossCoeff.tLossCoeffCommon.fKoeff7 = fuelData.Coeff[11];
                        }
                        break;
                    // Other loss types leave the loss coefficients of the record untouched.
                    default:
                        break;
                }
            }
            // set fuel data, mass storage device writes take a while, so use a longer timeout temporarily
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(
                        m_settings.DeviceID, 15000);
            // This has to be done after setting the fuel name!
            nRetVar = DriverObbera350_2010.OBBERA350SPI_SetAppFuelData(
                                                m_settings.DeviceID,
                                                FuelDataFix);
            Helper2010.HandleError(nRetVar, "SetAppFuelData", m_settings.Device);
            // switch back to default value
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(
                        m_settings.DeviceID, 0);
            // The device's loss type is returned so the setter can decide whether the O2 reference
            // must be written separately.
            return FuelDataFix.tFuelParameter.tLossCoeff.byLossCoeffType;
        }
        /// <summary>
        /// Sets the fuel of the active measurement place
        /// </summary>
        /// <param name="fuelData"></param>
        /// <param name="eApplication"></param>
        private void UpdateActiveMeasPlace(FuelData350_2010 fuelData, E_APPLICATION eApplication)
        {
            // Finds the folder and place numbers of the active measurement place, then reads that
            // place's record.
            FILEPOSINFO actMeasPlace = m_settings.GetActiveMeasPlace();
            uint dwFolderNr = actMeasPlace.dwFolderNr;
            uint dwMeasPlaceNr = actMeasPlace.dwMeasPlaceNr;

            MEASPLACEINFO measPlaceInfo = new MEASPLACEINFO();
            int nRetVar = DriverObbera350_2010.OBBERA350SPI_GetMeasPlace(
                                                    m_settings.DeviceID,
                                                    dwFolderNr, 
                                                    dwMeasPlaceNr,
                                                    ref measPlaceInfo);
            Helper2010.HandleError(nRetVar, "GetMeasPlace", m_settings.Device);
            // Writes back only when the stored fuel differs, so selecting the fuel already
            // assigned costs no SetMeasPlace call. The application is updated in the same write.
            if (measPlaceInfo.stMeasParams.fuelID != fuelData.ID)
            {
                measPlaceInfo.stMeasParams.fuelID = fuelData.ID;
                measPlaceInfo.stMeasPlaceHeader.eApplication = eApplication;
                nRetVar = DriverObbera350_2010.OBBERA350SPI_SetMeasPlace(
                                                            m_settings.DeviceID,
                                                                measPlaceInfo);
                Helper2010.HandleError(nRetVar, "SetMeasPlace", m_settings.Device);
            }
        }
        public bool IsFuelAvailable(ushort wFuelId)
        {
            // Uses the cached raw id list instead of GetFuelIds, so the answer reflects the device
            // list as of the first read after construction or Reset. Zero slots in that array are
            // compared like any other id.
            lock (m_settings.Device)
            {
                foreach (ushort id in GetFuelIdList())
                {
                    if (wFuelId == id)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Needed by IsFuelAvailable(), that shall not rely on GetFuelIds().
        /// </summary>
        /// <returns></returns>
        private ushort[] GetFuelIdList()
        {
            // Fills the entry for the current CAN id only on a miss; every later call returns the
            // same array instance.
            if (!m_strFuelIdListCache.ContainsKey(m_settings.CanID))
            {
                ushort[] fuelArray;
                E_APPLICATION eApplication      = E_APPLICATION.APPLICATION_NONE;
                byte byFuelNum                  = 0;
                uint fuelCount                  = 0;

                // The current application is queried, but the queries below pass the local
                // APPLICATION_NONE value.
                m_settings.GetCurrentApplication();
                int nRet                        = DriverObbera350_2010.
                                                    OBBERA350SPI_GetNumAppFuels(
                                                    m_settings.DeviceID,
                                                    eApplication,
                                                    ref byFuelNum);
                Helper2010.HandleError(nRet,"GetNumAppFuels",m_settings.Device);
                m_settings.Device.OnLogMessage(LogType.Information,
                                            0,
                                            byFuelNum + " possible fuels retrieved");
                // get list with fuel ids. this will fill the array up to it's maximal size
                // (means null elements at the back)
                fuelArray = new ushort[byFuelNum];
                // With zero fuels an empty array is cached, and later calls return it without
                // asking the device.
                if (byFuelNum > 0)
                {
                    IntPtr fuelArr              =new IntPtr();
                    int fuelArrCount            = byFuelNum * 2;
                    try
                    {
                        fuelArr = Marshal.AllocHGlobal(fuelArrCount);
                        nRet    = DriverObbera350_2010.
                                    OBBERA350SPI_GetFuelList(
                                        m_settings.DeviceID, eApplication,
                                        ref fuelCount, fuelArr,
                                        (ushort)fuelArrCount);
                        Helper2010.HandleError(nRet, "GetFuelList", m_settings.Device, fuelArr);
                        m_settings.Device.OnLogMessage(LogType.Information,
                                        0,
                                        "getting fuel ids");
                        for (int i = 0; i < fuelCount; i++)
                        {
                            // Ids are stored unfiltered, zeros included, unlike GetFuelIds.
                            fuelArray[i] = (ushort)Marshal.
                                            ReadInt16(fuelArr, i * 2);
                            m_settings.Device.OnLogMessage(LogType.Information,
                                                0,
                                                "fuel #" + fuelArray[i] + " found");
                        }
                    }
                    catch (DeviceException e)
                    {
                        throw e;
                    }
                    Marshal.FreeHGlobal(fuelArr);
                }
                // Assigns through the indexer rather than Add.
                m_strFuelIdListCache[m_settings.CanID] = fuelArray;
            }
            return m_strFuelIdListCache[m_settings.CanID];
        }
        /// <summary>
        /// returns true if the current fuel is an oil fuel
        /// </summary>
        internal bool IsOil
        {
            get
            {
                m_settings.CheckConnection();
                bool bRetVal = false;
                // Only device type 356 is queried. For every other type the result is false
                // without a device read, though the connection is still checked first.
                if ((int)m_settings.DeviceType == 356)
                {
                    lock (m_settings.Device)
                    {
                        TFUELFIX tstFueldata = new TFUELFIX();
                        int nRet = DriverObbera350_2010.OBBERA350SPI_GetAppFuelData(
                                    m_settings.DeviceID, GetCurrentFuelId(), ref tstFueldata);
                        Helper2010.HandleError(nRet, "GetAppFuelData", m_settings.Device);
                        // Bit 0x40 of the current fuel's flags decides the result.
                        bRetVal = (tstFueldata.tFuelParameter.byFuelFlags & 0x40) == 0x40;
                    }
                }
                return bRetVal;
            }
        }
        #endregion
    }
}

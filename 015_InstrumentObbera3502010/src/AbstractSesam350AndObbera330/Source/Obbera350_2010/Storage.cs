/*
 * Manages the instrument's stored folders, measuring places and protocols through the native
 * driver, and turns them into location descriptions and XML protocol text. Reads walk the device
 * with first/next loads: folders, then the measplaces of each folder, then the protocol headers of
 * each measplace. Write operations (upload, change, remove, wipe) run under a lock on the shared
 * device object, switch to slave mode, raise the driver timeout and reset it to zero afterwards. A
 * per-CAN-ID location cache and a lazily built protocol collection are cleared after writes. On
 * the MODBUS variant a stored box must be selected before reading or deleting, and cached folder
 * names carry that box's serial as a prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElnoRex;
using NValidate.Framework;
using System.Runtime.InteropServices;
using ElnoRex.Obbera330General;

namespace ElnoRex.Obbera350_2010
{
    internal class Storage
    {

        #region private fields
        /// <summary>
        /// Shared settings object that carries the device handle, device type and current CAN ID.
        /// Many methods here assign m_settings.CanID as a side effect, so every later driver call
        /// targets that box.
        /// </summary>
        private Settings m_settings;
        /// <summary>
        /// Default measplace read from the device. It serves as the unit and exponent template when
        /// new measplaces are built, and is filled lazily by GetDefaultMeasPlace.
        /// </summary>
        private MEASPLACEINFO m_defaultMeasPlace;
        /// <summary>
        /// Tells GetDefaultMeasPlace whether m_defaultMeasPlace holds device data. Reset clears it,
        /// so the next use reads the template again.
        /// </summary>
        private bool m_defaultMeasPlaceCacheIsGood = false;
        /// <summary>
        /// Lazily built protocol collection. Null means the next Protocols access rebuilds it from
        /// every box; deletions and Reset set it back to null.
        /// </summary>
        private Protocols m_protocols;
        private const sbyte byPrecisionTempAndPressure = -2;
        private const sbyte byPrecisionLength = -2;
        private const byte m_byActualOrGiven = 0;
        /// <summary>
        /// Location cache keyed by CAN ID. An empty list means "not read yet": GetLocations and
        /// FillCachedLocations reload any box whose list has Count 0, so clearing a list is how an
        /// entry is invalidated.
        /// </summary>
        private IDictionary<int, IList<LocationDescr2010>> m_locations;
        /// <summary>
        /// Null until the first ReadProtocol on a FREEWAY_M_USB device records whether its firmware
        /// is at least 1.07. For every other device type it stays null, which sends ReadProtocol
        /// down the fragment-read path.
        /// </summary>
        private Boolean? m_bSpecialReadMethodSupported = null;
        #endregion

        #region public properties
        public IEnumerable<IList<LocationDescr2010>> locsOnAllBoxes { get; set; }
        #endregion

        #region constructor

        /// <summary>
        /// Only stores the settings and sets up empty caches. No driver call is made here, so the
        /// first device access happens on the first read.
        /// </summary>
        internal Storage(Settings settings)
        {
            m_settings = settings;
            m_protocols = null;
            m_locations = new Dictionary<int, IList<LocationDescr2010>>();

            m_defaultMeasPlace = new MEASPLACEINFO();
            m_defaultMeasPlaceCacheIsGood = false;
        }
        #endregion

        #region public methods
        /// <summary>
        /// The log line reports the number of cached boxes before FillCachedLocations reads the
        /// missing ones. The result is every cached location of every box flattened into one array.
        /// </summary>
        public LocationDescr[] GetAllLocations()
        {
            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Locations cache contains locations from " + m_locations.Count + " boxes");
            FillCachedLocations();
            return CachedLocationsToArray();
        }

        /// <summary>
        /// Upper-cases the caller's folder and location names in place, then scans the cached list
        /// of the current CAN ID for a case-insensitive match. If the list is empty, it is read
        /// from the device first.
        /// </summary>
        public LocationDescr2010 FindLocation(LocationDescr locationSource)
        {
            Demand.That(locationSource, "location").IsNotNull();
            Demand.That(locationSource.strLocation, "strLocation").IsNotNullOrEmpty();
            Demand.That(locationSource.strFolder, "strFolder").IsNotNullOrEmpty();
            locationSource.strFolder = locationSource.strFolder.ToUpperInvariant();
            locationSource.strLocation = locationSource.strLocation.ToUpperInvariant();
            Demand.That(SydaTia.CharsetChecker.IsValidCode93(locationSource.strFolder, false), "strFolder: " + locationSource.strFolder).IsTrue();
            Demand.That(SydaTia.CharsetChecker.IsValidCode93(locationSource.strLocation, false), "strLocation: " + locationSource.strLocation).IsTrue();
            // Stays null unless both the folder name and the measplace name match.
            var locationFixed = (LocationDescr2010)null;
            // UInt32.MaxValue is the "no folder matched" marker. It lets the not-found branch tell
            // a missing folder from a missing measplace.
            LastFolderIdFound = UInt32.MaxValue;
            m_settings.CheckConnection();

            // The connection is checked again inside the lock, because another thread may have
            // used the device between the first check and acquiring the lock.
            lock (m_settings.Device)
            {
                m_settings.CheckConnection();
                var locationsOnBox = GetLocations(m_settings.CanID);
                foreach (var location_i in locationsOnBox)
                {
                    if (location_i.strFolder.ToUpperInvariant() == locationSource.strFolder)
                    {
                        // Set on every folder-name hit, even when the measplace name differs.
                        // Example: folder "A" exists but has no measplace "X", so the property
                        // holds A's number and the "measplace not found" message is chosen.
                        LastFolderIdFound = location_i.Folder.dwFolderNr;
                        if (location_i.strLocation.ToUpperInvariant() == locationSource.strLocation)
                        {
                            locationFixed = location_i;
                            // Stops at the first full match; entries later in the cached list are
                            // not examined.
                            break;
                        }
                    }
                }

                if (locationFixed == null)
                {
                    //location was not found
                    if (LastFolderIdFound == UInt32.MaxValue)
                    {
                        m_settings.Device.ThrowError(DeviceError.NotFoundInStorage, "folder not found: " + locationSource.strFolder);
                    }
                    else
                    {
                        m_settings.Device.ThrowError(DeviceError.NotFoundInStorage, "measplace not found: " + locationSource.strLocation);
                    }
                }

                // Logs the device numbers of the folder and measplace that were matched.
                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "found location " + locationSource.strFolder + "/" + locationSource.strLocation + " in measplace " + locationFixed.MeasPlace.stMeasPlaceHeader.dwMeasPlaceNr + " at folder " + locationFixed.Folder.dwFolderNr);
            }

            return locationFixed;
        }

        /// <summary>
        /// Asks the driver to create the measplace and returns the number the device assigned.
        /// HandleError runs first, so a failing status is reported before the number is checked.
        /// </summary>
        internal uint CreateMeasPlace(MEASPLACEINFO measPlace)
        {
            var retCreateNr = (UInt32)0;
            var err = DriverObbera350_2010.OBBERA350SPI_GetCreateMeasPlace(m_settings.DeviceID, measPlace, ref retCreateNr);
            Helper2010.HandleError(err, "GetCreateMeasPlace", m_settings.Device);
            // MaxValue and MaxValue-1 are rejected as new numbers, because this class uses them as
            // markers: MaxValue ends list walks and means "not found", and MaxValue-1 is the
            // number sent when a folder is requested to be created.
            if (retCreateNr >= UInt32.MaxValue - 1)
            {
                m_settings.Device.ThrowError(DeviceError.WriteError, "create measplace returned " + retCreateNr.ToString("X") + " as new measplace number");
            }
            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Created measplace #" + retCreateNr);

            return retCreateNr;
        }

        /// <summary>
        /// Builds the protocol collection on first access by walking every box, then serves the
        /// cached instance until it is set back to null.
        /// </summary>
        public Protocols Protocols
        {
            get
            {
                if (m_protocols == null)
                {
                    m_protocols = GetProtocols();
                }
                return m_protocols;
            }
        }

        /// <summary>
        /// Walks the protocol headers of one measplace and wraps each one as a Protocol. Any
        /// exception thrown inside the walk ends it, and the headers gathered up to that point are
        /// returned, so a failing box yields a shorter or empty list rather than an error.
        /// </summary>
        internal IList<Protocol> GetProtocolHeaders(LocationDescr2010 location)
        {

            //keine abfrage nach Device.mode, denn protokolle koennen sowohl im master als auch im slave modus abgerufen werden

            IList<Protocol> returnValue;
            lock (m_settings.Device)
            {
                returnValue = new List<Protocol>();

                try
                {

                    //Protokollabruf vorbereiten
                    var eLoadFile = E_LOADFILE.FIRST;

                    // The position names the measplace; byType FIRST makes the first load start at
                    // that measplace's first protocol.
                    var fpai = new FILEPOSINFOADD();
                    fpai.stFilePosInfo.dwFolderNr = location.Folder.dwFolderNr;
                    fpai.stFilePosInfo.dwMeasPlaceNr = location.MeasPlace.stMeasPlaceHeader.dwMeasPlaceNr;
                    fpai.byType = (byte)eLoadFile;

                    var tmp = TryGetTMemProt(fpai);

                    // The driver signals the end of the list with a protocol number of
                    // UInt32.MaxValue.
                    while (tmp.stFilePosInfo.dwProtNr != UInt32.MaxValue)
                    {

                        //Protokollheaderdaten (Adresse, Start- und Endzeit) abrufen

                        fpai.byType = (byte)E_LOADFILE.NEXT;

                        // Start and end times come from the header as file times and are converted
                        // to DateTime values.
                        var protocol = new Protocol(location, Helper2010.DateTimeFromFileTime(tmp.StartTime), Helper2010.DateTimeFromFileTime(tmp.EndTime));

                        // Copying this header's protocol number into the request makes the
                        // following NEXT load continue after it. The same position is also stored
                        // as the protocol's ID below.
                        fpai.stFilePosInfo.dwProtNr = tmp.stFilePosInfo.dwProtNr;


                        // ProtPosInfo is what RemoveProtocol and ReadProtocol later cast
                        // protocol.ID back to, so it must carry the full folder, measplace and
                        // protocol position.
                        var hlp = new ProtPosInfo();
                        hlp.FilePos = fpai.stFilePosInfo;

                        // On the MODBUS variant, the serial of the currently selected stored box
                        // is recorded with the position, so a later read or delete can select the
                        // same box again.
                        if (m_settings.DeviceType == DeviceType.DT_obbera350_M_MODBUS)
                        {

                            var rc = DriverObbera350_2010.OBBERA350SPI_GetSelectedStoredBox(m_settings.DeviceID, ref hlp.uSerialNumberStoredBox);

                            Helper2010.HandleError(rc, "GetSelectedStoredBox", m_settings.Device);
                        }

                        //Protoyp holen
                        protocol.Type = GetProtocolSubType(tmp);

                        // The CAN ID is stored with the protocol, so later calls can switch
                        // m_settings.CanID back to the box it came from.
                        protocol.ID = hlp;
                        protocol.CanID = m_settings.CanID;
                        returnValue.Add(protocol);


                        //versuchen ob es naechstes Protokoll gibt
                        tmp = TryGetTMemProt(fpai);

                        // Slave mode is set again after each header load, before the next round
                        // trip.
                        m_settings.SetDeviceMode(E_DEVICE_MODE.SLAVE);
                    }

                    m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogDebug, 0, "done with protocols. found " + returnValue.Count);

                }
                catch
                {
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Sets the CAN ID first so FindLocation searches the right box. The caller's location data
        /// is then written over the matched folder and measplace, and Reset drops all caches,
        /// including the default measplace.
        /// </summary>
        public void ChangeLocation(LocationDescr locationSource)
        {
            Demand.That(locationSource, "location").IsNotNull();

            m_settings.CanID = locationSource.CanID;
            LocationDescr2010 locationDestination = FindLocation(locationSource);
            ChangeOneLocation(locationSource, locationDestination);

            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Resetting the caches");
            Reset();
        }

        /// <summary>
        /// Returns the cached list for the given CAN ID, adding an empty entry if none exists. The
        /// box is read from the device whenever its list is empty, so a box without measplaces is
        /// re-read on every call.
        /// </summary>
        private IList<LocationDescr2010> GetLocations(int iCanId)
        {
            if (!m_locations.Keys.Contains(iCanId))
            {
                m_locations.Add(iCanId, new List<LocationDescr2010>());
            }

            if (m_locations[iCanId].Count == 0)
            {
                m_locations[iCanId] = ReadAllLocationsFromOneBox();
            }
            return m_locations[iCanId];
        }

        /// <summary>
        /// Clears the location cache of every box, the protocol collection and the
        /// default-measplace flag. The next access to each reads from the device again.
        /// </summary>
        public void Reset()
        {
            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogDebug, 0, "resetting whole storage cache (protocols and locations) ");
            m_locations.Clear();
            m_protocols = null;
            m_defaultMeasPlaceCacheIsGood = false;
        }

        /// <summary>
        /// Reads all folders from the device on every call and compares names case-insensitively
        /// through upper-casing. UInt32.MaxValue means no folder has that name. A null name throws
        /// NullReferenceException as soon as one folder is compared.
        /// </summary>
        public uint GetFolderID(string strFolderName)
        {
            foreach (var folder in GetAllFolders())
            {
                if (folder.ecFolderName.ToUpperInvariant() == strFolderName.ToUpperInvariant())
                {
                    return folder.dwFolderNr;
                }
            }
            return UInt32.MaxValue;
        }

        /// <summary>
        /// Uploads locations to one box. Each location is validated and upper-cased in place, the
        /// locations are grouped by folder, each missing folder is created or an existing one
        /// updated, and a measplace is created per location.
        /// </summary>
        public void LoadLocations(LocationDescr[] locations)
        {

            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Starting to upload " + locations.Length + " locations");

            Demand.That<LocationDescr[]>(locations, "locations").IsNotNullOrEmpty();

            //Check sanity
            int iCanIdDesired = -1;
            // Every folder and location name must be non-empty and valid Code93 after
            // upper-casing. Every location must carry the same CAN ID as the first one, so one
            // call never spans two boxes.
            for (int iLoc = 0; iLoc < locations.Length; ++iLoc)
            {
                Demand.That(locations[iLoc].strFolder, "name of folder #" + iLoc).IsNotNullOrEmpty();
                Demand.That(locations[iLoc].strLocation, "name of location #" + iLoc).IsNotNullOrEmpty();
                locations[iLoc].strFolder = locations[iLoc].strFolder.ToUpperInvariant();
                locations[iLoc].strLocation = locations[iLoc].strLocation.ToUpperInvariant();
                if (!SydaTia.CharsetChecker.IsValidCode93(locations[iLoc].strFolder, false))
                    m_settings.Device.ThrowError(DeviceError.ContainsIllegalCharacters);
                if (!SydaTia.CharsetChecker.IsValidCode93(locations[iLoc].strLocation, false))
                    m_settings.Device.ThrowError(DeviceError.ContainsIllegalCharacters);
                if (iLoc == 0)
                {
                    iCanIdDesired = locations[iLoc].CanID;
                }
                else
                {
                    Demand.That(locations[iLoc].CanID, "can ID of location #" + iLoc + " does not differ from #0").IsEqualTo(iCanIdDesired);
                }
            }

            //Check if correct can id
            m_settings.CheckConnection();
            // Switching the CAN ID here makes GetFolderID, the create calls and the box-type check
            // below all address the requested box.
            m_settings.CanID = iCanIdDesired;
            if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
            {
                m_settings.Device.ThrowError(DeviceError.UnsupportedOperation);
            }

            // Groups by the upper-cased folder name. Example: A/1, B/2, A/3 gives A with [1, 3]
            // and B with [2], so folder A is created or updated only once.
            var locationSets = SortLocationsByFolder(locations);

            // The current application is read once and stamped into every new measplace header
            // below.
            lock (m_settings.Device)
            {

                //Check if values can be translated by current instrument
                var app = m_settings.GetCurrentApplication();

                //Go into slave mode
                m_settings.SetDeviceMode(E_DEVICE_MODE.SLAVE);

                //Don't add anything when iCanId is not present
                var addToCache = m_locations.ContainsKey(iCanIdDesired) && m_locations[iCanIdDesired].Count != 0;

                // New locations are only appended to a box's cache when its list is already
                // filled. An empty list will be re-read in full later, whereas appending to it
                // would make a partial list look complete to GetLocations.
                foreach (var strFolder in locationSets.Keys)
                {

                    //check if folder already exists
                    var iFolderID = GetFolderID(strFolder);
                    // No folder with this name exists on the box, so it is created from the
                    // address data of the first location in its group.
                    if (iFolderID == UInt32.MaxValue)
                    {
                        //create folder
                        var newFolder = GetFolderFromLocation(locationSets[strFolder][0]);
                        // MaxValue-1 is the folder number sent with the create request;
                        // CreateMeasPlace treats the same value as an invalid result.
                        newFolder.dwFolderNr = UInt32.MaxValue - 1;

                        m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Creating folder " + strFolder);
                        SetStorageTimeOut();
                        var err = DriverObbera350_2010.OBBERA350SPI_GetCreateFolder(m_settings.DeviceID, newFolder, ref iFolderID);
                        // If the driver reports success but returns MaxValue-1 or MaxValue as the
                        // new number, the box's cache is cleared and the folder is looked up again
                        // by name. If it still cannot be found, the status is forced to
                        // Int32.MinValue so HandleError reports a failure.
                        if (err >= 0 && iFolderID >= UInt32.MaxValue - 1)
                        {
                            m_locations[iCanIdDesired].Clear();
                            iFolderID = GetFolderID(strFolder);
                            if (iFolderID == UInt32.MaxValue)
                            {
                                err = Int32.MinValue;
                            }
                        }

                        Helper2010.HandleError(err, "GetCreateFolder", m_settings.Device);
                    }
                    else
                    {
                        // An existing folder keeps its number, but its contact and address fields
                        // are overwritten with those of the group's first location through
                        // SetFolder, under a 5000 ms timeout.
                        m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Folder " + strFolder + " already existed");
                        //use existing folder
                        var existingFolder = GetFolderFromLocation(locationSets[strFolder][0]);
                        existingFolder.dwFolderNr = iFolderID;

                        //handle all measplaces in that folder
                        DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000);
                        var err = DriverObbera350_2010.OBBERA350SPI_SetFolder(m_settings.DeviceID, existingFolder);
                        Helper2010.HandleError(err, "SetFolder", m_settings.Device);
                    }

                    //Create measplaces
                    foreach (var location in locationSets[strFolder])
                    {

                        // Slave mode is set before each measplace, because the previous
                        // iteration's driver calls may have changed the mode.
                        m_settings.SetDeviceMode(E_DEVICE_MODE.SLAVE);


                        var measNrReturn = (UInt32)0;
                        var newMp = GetMeasPlaceFromLocation(location);
                        // The new measplace gets the box's current application and the folder
                        // number found or created above.
                        newMp.stMeasPlaceHeader.eApplication = app;
                        newMp.stMeasPlaceHeader.dwFolderNr = iFolderID;
                        m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Creating measplace " + location.strLocation);

                        SetStorageTimeOut();
                        measNrReturn = CreateMeasPlace(newMp);

                        // The number assigned by the device is stored back into the header.
                        // SetEquipmentExtraData locates the measplace by that number.
                        newMp.stMeasPlaceHeader.dwMeasPlaceNr = measNrReturn;

                        //device-specific extra data
                        if (m_settings.DeviceType == DeviceType.DT_obbera324_MULTI_1000)
                        {
                            // Only the MULTI_1000 device gets its telltale number written, and
                            // this can only happen after the measplace exists.
                            SetEquipmentExtraData(location, newMp);
                        }

                        if (addToCache)
                        {
                            var loc = new LocationDescr2010(location, iFolderID, measNrReturn);
                            m_locations[iCanIdDesired].Add(loc);
                        }
                        // Waits 50 ms between measplace creations.
                        System.Threading.Thread.Sleep(50);
                    }

                    // The timeout is reset to 0 after every folder, whichever of the create or
                    // update branches ran.
                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
                }
            }
        }

        /// <summary>
        /// Writes the location's telltale number into the measplace's equipment extras. The
        /// existing extras record is read first, so only the counter number field changes.
        /// </summary>
        private void SetEquipmentExtraData(LocationDescr locationSource, MEASPLACEINFO measPlace)
        {
            // Longer values are cut to their first 12 characters in the caller's object. Example:
            // a 15-character number keeps characters 0 to 11.
            if (locationSource.TelltaleNumber.Length > 12)
            {
                //Truncate telltale number
                locationSource.TelltaleNumber = locationSource.TelltaleNumber.Substring(0, 12);
            }

            // Only the MULTI_1000 device type is accepted for this write.
            if (m_settings.DeviceType != DeviceType.DT_obbera324_MULTI_1000)
            {
                m_settings.Device.ThrowError(DeviceError.UnsupportedOperation);
            }

            m_settings.CheckConnection();
            lock (m_settings.Device)
            {
                System.Threading.Thread.Sleep(50);
                // The equipment extras are read by the folder and measplace numbers in measPlace's
                // header, so those must already be the device's numbers.
                var mpExtra = GetEquipmentExtraData(measPlace);

                mpExtra.stEquipmentDataExtras.ecCounterNr = locationSource.TelltaleNumber;

                var err = DriverObbera350_2010.OBBERA350SPI_SetMeasplaceEquipmentExtras(m_settings.DeviceID, mpExtra);
                Helper2010.HandleError(err, "SetMeasplaceEquipmentExtras", m_settings.Device);
            }
        }

        /// <summary>
        /// The getter reads the active measplace from the device on every access. The setter
        /// switches to the location's box, requires the box to be idle, resolves the names to
        /// device numbers and activates that measplace.
        /// </summary>
        internal LocationDescr ActiveLocation
        {
            get
            {
                return GetActiveLocation();
            }
            set
            {
                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Trying to activate measplace " + value.strFolder + "/" + value.strLocation + " on box " + value.CanID);
                Demand.That(value, "location").IsNotNull();

                if (!m_settings.IsBoxWithMeasurement(m_settings.DeviceType))
                {
                    m_settings.Device.ThrowError(DeviceError.UnsupportedOperation);
                }
                lock (m_settings.Device)
                {
                    // The CAN ID is assigned before CheckConnection and CheckIfIdle, so both
                    // checks apply to the target box.
                    m_settings.CanID = value.CanID;
                    m_settings.CheckConnection();
                    m_settings.CheckIfIdle();
                    //search for measplace;
                    var locationDescr = FindLocation(value);

                    SetStorageTimeOut();

                    // Activation addresses the measplace by the folder and measplace numbers
                    // stored in its header.
                    var err = DriverObbera350_2010.OBBERA350SPI_SetActiveMeasplace(m_settings.DeviceID, locationDescr.MeasPlace.stMeasPlaceHeader.dwFolderNr, locationDescr.MeasPlace.stMeasPlaceHeader.dwMeasPlaceNr);
                    Helper2010.HandleError(err, "SetActiveMeasplace", m_settings.Device);
                    m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Set active measplace to " + locationDescr.MeasPlace.stMeasPlaceHeader.dwMeasPlaceNr);
                    //we have to update location cache since this information is stored there
                    m_locations[value.CanID].Clear();
                }
            }
        }

        /// <summary>
        /// Gets the active position from the settings, loads its folder and measplace by number,
        /// and converts them to a location description that carries the current CAN ID. Unlike the
        /// setter, no device lock is taken here.
        /// </summary>
        internal LocationDescr2010 GetActiveLocation()
        {
            var m = m_settings.GetActiveMeasPlace();
            var f = new FOLDERINFO();
            var err = DriverObbera350_2010.OBBERA350SPI_GetFolder(m_settings.DeviceID, m.dwFolderNr, ref f);
            Helper2010.HandleError(err, "GetFolder", m_settings.Device);
            var mid = new MEASPLACEINFO();
            err = DriverObbera350_2010.OBBERA350SPI_GetMeasPlace(m_settings.DeviceID, m.dwFolderNr, m.dwMeasPlaceNr, ref mid);
            Helper2010.HandleError(err, "GetMeasPlace", m_settings.Device);
            return GetLocationDescrFromMeasPlace(f, mid);
        }



        /// <summary>
        /// Each entry must be a path containing a backslash, "FOLDER\LOCATION", or
        /// "SERIAL\FOLDER\LOCATION" on the MODBUS variant. Matching is case-insensitive, and
        /// afterwards the current box's location list and the protocol collection are cleared.
        /// </summary>
        public void RemoveLocations(string[] strLocsToKill)
        {
            Demand.That(strLocsToKill, "strLocsToKill").IsNotNullOrEmpty();
            for (var i = 0; i < strLocsToKill.Length; i++)
            {
                Demand.That(strLocsToKill[i], "strLocsToKill[" + i + "]").IsNotNullOrEmpty();
                Demand.That(strLocsToKill[i], "strLocsToKill[" + i + "]").Contains(@"\");
            }

            lock (m_settings.Device)
            {

                m_settings.CheckConnection();

                // Sorts the caller's array in place, so deletions run in invariant-culture order.
                Array.Sort(strLocsToKill, StringComparer.InvariantCulture);

                // On the MODBUS variant, each path is handled on its own: its serial selects the
                // stored box before the delete.
                if (m_settings.DeviceType == DeviceType.DT_obbera350_M_MODBUS)
                {
                    //switch to each stored box and delete there
                    var activeMeasPlace = new FILEPOSINFO();
                    // All-MaxValue fields match no real measplace. RemoveLocationsOnOneBox also
                    // skips the active-measplace check for this device type.
                    activeMeasPlace.dwFolderNr = UInt32.MaxValue;
                    activeMeasPlace.dwMeasPlaceNr = UInt32.MaxValue;
                    activeMeasPlace.dwProtNr = UInt32.MaxValue;
                    foreach (var strPathToDelete in strLocsToKill)
                    {
                        RemoveAndSetStoredBoxSerialNumber(strPathToDelete);


                        // The full path, serial included, is matched. This agrees with the cache
                        // built by FillCachedLocations, whose MODBUS folder names carry the
                        // "serial\" prefix.
                        RemoveLocationsOnOneBox(new string[] { strPathToDelete }, activeMeasPlace);

                    }

                }
                else
                {
                    // On other devices, the active measplace is passed so it can be protected from
                    // deletion.
                    RemoveLocationsOnOneBox(strLocsToKill, m_settings.GetActiveMeasPlace());
                }
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);

                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Resetting the caches");
                // Only the current CAN ID's list is cleared. Its next use reads the box again and
                // picks up the deletions.
                m_locations[m_settings.CanID].Clear();
                m_protocols = null;
            }
        }

        /// <summary>
        /// Compares every cached location of the current box against every requested path, ignoring
        /// case, and deletes each matching measplace by its folder and measplace numbers.
        /// </summary>
        private void RemoveLocationsOnOneBox(string[] strLocsToKill, FILEPOSINFO activeMeasPlace)
        {
            var locationsOnBox = GetLocations(m_settings.CanID);

            foreach (var loc in locationsOnBox)
            {
                var path = loc.strFolder + @"\" + loc.strLocation;
                for (var i = 0; i < strLocsToKill.Length; i++)
                {
                    var toKill = strLocsToKill[i];
                    if (toKill.Equals(path, StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "trying to delete " + toKill);

                        // Outside the MODBUS variant, deleting the active measplace is reported as
                        // ProcotolWritingError and that location is skipped.
                        if (m_settings.DeviceType != DeviceType.DT_obbera350_M_MODBUS &&
                            (loc.MeasPlace.stMeasPlaceHeader.dwMeasPlaceNr == activeMeasPlace.dwMeasPlaceNr &&
                            loc.Folder.dwFolderNr == activeMeasPlace.dwFolderNr))
                        {
                            m_settings.Device.ThrowError(DeviceError.ProcotolWritingError, "tried to delete the active measplace");
                            continue;
                        }
                        // Each delete runs in slave mode with the 45 s storage timeout, followed
                        // by a 100 ms pause.
                        m_settings.SetDeviceMode(E_DEVICE_MODE.SLAVE);

                        SetStorageTimeOut();

                        var err = DriverObbera350_2010.OBBERA350SPI_SetRemoveMeasplace(m_settings.DeviceID, E_REMOVEOPERATION.REMOVE_SINGLE, loc.Folder.dwFolderNr, loc.MeasPlace.stMeasPlaceHeader.dwMeasPlaceNr);
                        Helper2010.HandleError(err, "SetRemoveMeasPlace", m_settings.Device);
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
        }

        /// <summary>
        /// Example: "12345\A\B" splits into three parts. 12345 selects the stored box, and "A\B" is
        /// returned. A path with another part count, or a first part that is not a uint, is
        /// reported as UnsupportedOperation. On non-MODBUS devices the path is returned unchanged.
        /// </summary>
        private string RemoveAndSetStoredBoxSerialNumber(string strPathToDelete)
        {
            if (m_settings.DeviceType == DeviceType.DT_obbera350_M_MODBUS)
            {
                var pathParts = strPathToDelete.Split(new[] { '\\' });
                if (pathParts.Length != 3)
                {
                    m_settings.Device.ThrowError(DeviceError.UnsupportedOperation, "path didn't contain two backslashes");
                }
                else
                {
                    var serial = (uint)0;
                    if (!UInt32.TryParse(pathParts[0], out serial))
                    {
                        m_settings.Device.ThrowError(DeviceError.UnsupportedOperation, "serial number doesn't exist");
                    }
                    else
                    {
                        SetStoredBox(serial);
                        strPathToDelete = pathParts[1] + "\\" + pathParts[2];
                    }
                }
            }
            return strPathToDelete;
        }

        /// <summary>
        /// Deletes a single protocol at the position stored in its ID. The ID must be a
        /// ProtPosInfo. On the obbera805 type the method returns without deleting anything.
        /// </summary>
        public void RemoveProtocol(Protocol p)
        {
            Demand.That(p, "p").IsNotNull();
            Demand.That(p.ID.GetType(), "type of ID").IsEqualTo(typeof(ProtPosInfo));

            // The CAN ID is switched before the active-measplace lookup, so the comparison uses
            // the protocol's own box.
            m_settings.CanID = p.CanID;

            if (m_settings.DeviceType == DeviceType.DT_obbera805)
            {
                return;
            }

            // GetProtPosInfo also selects the stored box when the position came from one.
            var positionInfo = GetProtPosInfo(p);

            var protHeaderPos = positionInfo.FilePos;

            var mpActiveNow = m_settings.GetActiveMeasPlace();

            // A protocol whose folder, measplace and protocol numbers equal the active position is
            // rejected twice over: by this check and by the explicit field comparison below.
            Demand.That(protHeaderPos, "p.ID").IsNotEqualTo(mpActiveNow);

            if (mpActiveNow.dwFolderNr == protHeaderPos.dwFolderNr &&
                mpActiveNow.dwMeasPlaceNr == protHeaderPos.dwMeasPlaceNr &&
                mpActiveNow.dwProtNr == protHeaderPos.dwProtNr)
            {
                m_settings.Device.ThrowError(DeviceError.ProcotolWritingError);
            }

            m_settings.CheckConnection();

            lock (m_settings.Device)
            {
                // The stored box is selected again inside the lock, just before the delete, under
                // a 10 s timeout.
                if (positionInfo.IsFromStoredBox)
                {
                    var rc = DriverObbera350_2010.OBBERA350SPI_SetSelectedStoredBox(m_settings.DeviceID, positionInfo.uSerialNumberStoredBox);

                    Helper2010.HandleError(rc, "SetSelectedStoredBox", m_settings.Device);
                }

                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 10000);
                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "trying to delete protocol#" + protHeaderPos.dwProtNr + " from measplace #" + protHeaderPos.dwMeasPlaceNr + " at folder#" + protHeaderPos.dwFolderNr + " on can id " + p.CanID);
                var err = DriverObbera350_2010.OBBERA350SPI_SetRemoveProtocol(m_settings.DeviceID, protHeaderPos);
                Helper2010.HandleError(err, "SetRemoveProtocol", m_settings.Device);
            }
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
            //need to clear protocol cache

            m_protocols = null;
        }

        /// <summary>
        /// Reads one protocol into XML text. The header and extra data give the header fields, and
        /// the measured rows are read in slices into unmanaged memory, formatted column by column
        /// and added with timestamps.
        /// </summary>
        public string ReadProtocol(Protocol protocol)
        {
            Demand.That<Protocol>(protocol, "procotol").IsNotNull();
            m_settings.CheckConnection();

            lock (m_settings.Device)
            {

                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 8000);

                // The protocol's CAN ID and stored box are selected before the header is read from
                // its exact position.
                m_settings.CanID = protocol.CanID;
                var posInfo = GetProtPosInfo(protocol);
                var fpi = new FILEPOSINFOEXTRA();
                fpi.stFilePosInfo = posInfo.FilePos;

                //get protocol header
                var protHeader = TryGetTMemProt(fpi);

                //Get Extra Data
                var ed = new ExtraData(m_settings);
                ed.ExtractAll(fpi, protHeader);

                // The header dictionary includes the serial text built by
                // GetSerialNumberForProtocol.
                var xmlProtHeader = ed.ToDictionary(protocol, protHeader, GetSerialNumberForProtocol(posInfo));

                //Get protocol start and endtime to check for srv-measurement
                var startTime = Helper2010.DateTimeFromFileTime(protHeader.StartTime);
                var endTime = Helper2010.DateTimeFromFileTime(protHeader.EndTime);
                // When start and end times are equal, every row is stamped with the start time
                // instead of its own timestamp.
                var hasJustOneTime = (startTime == endTime);
                // A mean protocol is recognised when the sub-type byte, read as signed, equals
                // -95. Its rows are added with an end time and a 1-based row number.
                var isMean = ((sbyte)protHeader.bySubProtType) == -95;

                if (m_settings.DeviceType == DeviceType.DT_obbera330_FREEWAY_M_USB && m_bSpecialReadMethodSupported == null)
                {
                    // The firmware query runs only once per Storage instance; the result is reused
                    // for later protocols.
                    m_bSpecialReadMethodSupported = (m_settings.Device as Obbera330_2010).IsFirmwareVersionEqualToOrGreaterThan(1.07f);
                }

                var xmlprot = new XmlProtocol(GetDeviceName(protHeader), startTime, endTime, xmlProtHeader);

                //read first values (measured data!)
                var numChannels = protHeader.byNumChannels;
                var numReadings = (int)protHeader.dwNumVal;

                // With zero channels or zero readings there is no value table. Any additional
                // non-numeric values from the extra data are appended instead.
                if (numChannels != 0 && numReadings != 0)
                {

                    var channels = new Channels(protHeader, fpi, ref xmlprot, m_settings);

                    //read complete measurements now
                    if (numReadings > 0)
                    {
                        // Each row holds one 4-byte float per channel. Example: 6 channels give
                        // 24-byte rows.
                        int rowLength = numChannels * Marshal.SizeOf(typeof(Single));

                        //Number of left rows to read
                        int rowsToRead = numReadings;

                        //Number of rows to read in this slice
                        int numReadingsInSlice = Math.Min(rowsToRead, Constants350.PROTOCOL_SLICE_SIZE);


                        if (m_settings.DeviceType == DeviceType.DT_obbera330_FREEWAY_M_USB || m_settings.DeviceType == DeviceType.DT_obbera330_2000)
                        {
                            //330 needs no slices
                            numReadingsInSlice = numReadings;
                        }

                        while (numReadingsInSlice > 0)
                        {
                            // Each slice gets its own zero-filled buffer of rows times channels
                            // times 4 bytes.
                            var pSliceBlock = Marshal.AllocHGlobal(numReadingsInSlice * numChannels * Marshal.SizeOf(typeof(Single)));
                            for (int i = 0; i < numReadingsInSlice * numChannels * Marshal.SizeOf(typeof(Single)); i++)
                            {
                                Marshal.WriteByte(pSliceBlock, i, 0);
                            }

                            //we need to set an increased timeout here
                            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, (uint)(numReadingsInSlice * 100 + 2000));

                            //setting device mode is obligatory for every command querying the device and needs to be done here since in getTMemProtHeader, it will switch to muster
                            m_settings.SetDeviceMode(E_DEVICE_MODE.SLAVE);

                            // The standard call is only used when the firmware check returned
                            // false. That happens only on FREEWAY_M_USB, which reads everything in
                            // one slice, so this call needs no offset.
                            if (m_bSpecialReadMethodSupported.HasValue && !m_bSpecialReadMethodSupported.Value)
                            {
                                //read with standard API call 
                                var status = DriverObbera350_2010.OBBERA350SPI_GetProtocolMeasVals(m_settings.DeviceID, fpi.stFilePosInfo, pSliceBlock, (UInt32)(numReadingsInSlice * numChannels * Marshal.SizeOf(typeof(Single))));
                                Helper2010.HandleError(status, "GetProtocolMeasVals", m_settings.Device);
                            }
                            else
                            {
                                //read with special fragment API call 


                                var spiContext = new TMEASVALSREAD();
                                spiContext.dwStepSize = 1;
                                spiContext.dwNumMeasurements = (UInt32)numReadingsInSlice;
                                // The offset is the number of rows already read. For 250 readings
                                // and a slice size of 100, the offsets are 0, 100 and 200.
                                spiContext.dwOffset = (UInt32)(numReadings - rowsToRead);
                                spiContext.tFilePosInfo = fpi.stFilePosInfo;

                                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogDebug, 0, "Reading " + spiContext.dwNumMeasurements + " lines of " + numReadings + " starting at " + spiContext.dwOffset);

                                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, (uint)(numReadingsInSlice * 100 + 4000));
                                // The buffer size is passed as a count of 4-byte values rather
                                // than bytes, with a larger base timeout of 4000 ms.
                                var status = DriverObbera350_2010.OBBERA350SPI_GetProtocolMeasValsSpecial(m_settings.DeviceID, spiContext, pSliceBlock, (UInt32)(numReadingsInSlice * numChannels * Marshal.SizeOf(typeof(Single))) / 4);
                                // With an analog box, a failed read is tried up to three times in
                                // total, with an IsAlive call before each retry. The final status
                                // goes to HandleError.
                                if (m_settings.HasAnalogBox && status < 0)
                                {
                                    //second try
                                    m_settings.Device.IsAlive();
                                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, (uint)(numReadingsInSlice * 100 + 4000));
                                    status = DriverObbera350_2010.OBBERA350SPI_GetProtocolMeasValsSpecial(m_settings.DeviceID, spiContext, pSliceBlock, (UInt32)(numReadingsInSlice * numChannels * Marshal.SizeOf(typeof(Single))) / 4);
                                    if (status < 0)
                                    {
                                        //third try
                                        m_settings.Device.IsAlive();
                                        DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, (uint)(numReadingsInSlice * 100 + 4000));
                                        status = DriverObbera350_2010.OBBERA350SPI_GetProtocolMeasValsSpecial(m_settings.DeviceID, spiContext, pSliceBlock, (UInt32)(numReadingsInSlice * numChannels * Marshal.SizeOf(typeof(Single))) / 4);
                                    }

                                }
                                Helper2010.HandleError(status, "GetProtocolMeasValsSpecial", m_settings.Device);
                                // Slave mode and the CAN ID are restored after the special read,
                                // before the rows are processed.
                                m_settings.SetDeviceMode(E_DEVICE_MODE.SLAVE);
                                m_settings.CanID = protocol.CanID;
                            }

                            for (int i = 0; i < numReadingsInSlice; i++)
                            {

                                // Row i starts i × rowLength bytes after the start of the slice
                                // buffer.
                                var pCurrent = new IntPtr(pSliceBlock.ToInt64() + i * rowLength);

                                var rowData = new float[numChannels];
                                var rowInts = new Int32[numChannels];

                                Marshal.Copy(pCurrent, rowData, 0, numChannels);
                                // The same bytes are copied once as floats and once as integers,
                                // so ConvertValueToString receives both views of each value.
                                Marshal.Copy(pCurrent, rowInts, 0, numChannels);
                                var stLines = new string[channels.Count];

                                // Dilution state is updated from the raw row before any column is
                                // formatted, so the dilution factor and the per-row flags reflect
                                // this row.
                                channels.UpdateDilutionBools(rowData);

                                for (int iCol = 0; iCol < numChannels; ++iCol)
                                {
                                    //Necessary to prevent adding not-existing dilution factor columns (and adapting the vector size)
                                    if (channels.ContainsColumn(iCol))
                                    {
                                        var s = "";
                                        if (channels.IsDilutionFactorColumn(iCol))
                                        {
                                            s = channels.GetDilutionFactor(rowData);
                                        }
                                        else
                                        {
                                            var channelEasy = channels.GetChannel(iCol);
                                            if (channelEasy.bIsFloat) // f*
                                            {
                                                s = m_settings.Device.ConvertValueToString
                                                    (rowData[iCol], rowInts[iCol], channelEasy.byExponent, System.Globalization.NumberFormatInfo.InvariantInfo);
                                            }
                                            else // z*
                                            {
                                                s = GetNoFloatValue(rowData, iCol, channelEasy);
                                            }
                                        }
                                        // Values are placed by the channel's iIndex rather than by
                                        // column number, so the output order can differ from the
                                        // order stored on the device.
                                        stLines[channels.GetChannel(iCol).iIndex] = s;
                                    }
                                }

                                //Add value data rows to protocol
                                if (hasJustOneTime)
                                {
                                    xmlprot.AddValues(startTime, stLines, channels.GetAreDiluted());
                                }
                                else
                                {
                                    // The row's own timestamp is read from the slice buffer at row
                                    // i.
                                    var timestamp = channels.GetTimeStampValue(rowLength, pSliceBlock, i);
                                    if (!isMean)
                                    {
                                        xmlprot.AddValues(timestamp, stLines, channels.GetAreDiluted());
                                    }
                                    else
                                    {
                                        var endTimeValue = channels.GetEndTimeValue(rowLength, pSliceBlock, i);
                                        xmlprot.AddValuesMean(endTimeValue, timestamp, (i + 1), stLines, channels.GetAreDiluted());
                                    }
                                }
                            }

                            // The buffer is freed after all rows of the slice have been turned
                            // into strings.
                            Marshal.FreeHGlobal(pSliceBlock);

                            //Compute progress
                            rowsToRead -= numReadingsInSlice;
                            // Example: 250 readings with 150 left give 100 / 250 × 100 = 40
                            // percent.
                            var progress = (float)(numReadings - rowsToRead) / (float)numReadings * 100;
                            var progressArgs = new ProgressEventArgs((int)progress);
                            m_settings.Device.OnProgress(this, progressArgs);
                            // When no rows remain the slice size becomes 0, which ends the loop.
                            numReadingsInSlice = Math.Min(rowsToRead, Constants350.PROTOCOL_SLICE_SIZE); //Shift read rows
                        }

                    }
                }
                //Special Non-Numeric Parameters
                else if (ed.HasAdditionalValues)
                {
                    ed.AddAdditionalValues(xmlprot);
                }

                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
                var output = xmlprot.FinalizeString();
                return output;
            }
        }
        #endregion

        #region private properties/methdods

        /// <summary>
        /// Maps a header's device sub-type to the global measurement type ID. A few sub-types are
        /// resolved from extra data or fuel details instead.
        /// </summary>
        private int GetProtocolSubType(TMEMPROT protocol)
        {

            //ret-Werte
            var returnType = (int)0;
            var readSubtype = (E_MEAS_TYPE)protocol.bySubProtType;

            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogDebug, 0, "SubProttype " + readSubtype);

            var transl = new MeasTypeTranslator();

            returnType = transl.GetGlobalMeasTypeId(readSubtype);

            var ed = new ExtraData(m_settings);
            switch (readSubtype)
            {
                //Sonderfaelle
                case E_MEAS_TYPE.MEAS_PROG_REGULATOR:
                case E_MEAS_TYPE.MEAS_PROG_LIQUIDGAS_TIGHTNESS:
                case E_MEAS_TYPE.MEAS_PROG_LIQUIDGAS_PRESS:
                    //MeasType is E_MEASPROG_PRINT_ID, Extra data T324
                    var measType = (E_MEASPROG_PRINT_ID)ed.GetMarshalled<TPROTOEXTRA_T324>(E_MEMEXTRAID.T324, protocol).wMeasType;
                    returnType = transl.GetGlobalMeasTypeId(measType);
                    break;
                case E_MEAS_TYPE.MEAS_HZG_CHK_FRANCE:
                    var fuelProxy = new Fuel(m_settings);
                    // If the fuel details cannot be read, the DeviceException is caught and the
                    // default mapping from the sub-type is kept.
                    try
                    {
                        var fuel = fuelProxy.GetFuelDetails(0, protocol.fuelID);
                        returnType = transl.GetGlobalMeasTypeId((FuelType)fuel.FuelType);
                    }
                    catch (DeviceException)
                    {
                    }
                    break;
                case E_MEAS_TYPE.MEAS_PROG_PARTICLE:
                    //MEAS_PROG_PARTICLE values are converted per user. What we see on the device is a result of custom user settings
                    var uv = ed.GetUserView(0x84050000u, protocol);
                    returnType = transl.GetGlobalMeasTypeId(new NoFloat(uv, m_settings.DeviceType));
                    break;
            }


            return returnType;
        }

        /// <summary>
        /// Reads every folder and measplace of the currently selected box and flags the active
        /// measplace. Each entry takes the current CAN ID, and the obbera805 type is reported as
        /// UnsupportedOperation.
        /// </summary>
        private IList<LocationDescr2010> ReadAllLocationsFromOneBox()
        {
            if (m_settings.DeviceType == DeviceType.DT_obbera805)
            {
                m_settings.Device.ThrowError(DeviceError.UnsupportedOperation);
            }
            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogDebug, 0, "Reading all measplaces from device #" + m_settings.CanID);
            var returnLocs = new List<LocationDescr2010>();
            m_settings.CheckConnection();
            lock (m_settings.Device)
            {
                // The active position is read once up front, so each measplace in the walk can be
                // compared against it.
                var pActiveMeasPlace = m_settings.GetActiveMeasPlace();
                {
                    //Get measplaces related to folder
                    foreach (var folderInfo in GetAllFolders())
                    {
                        var locationsInFolder = GetMeasPlaces(folderInfo, pActiveMeasPlace);
                        m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogDebug, 0, "done with measure places. found " + locationsInFolder.Count + " in folder " + folderInfo.dwFolderNr);
                        foreach (var loc in locationsInFolder)
                        {
                            returnLocs.Add(loc);
                        }
                    }
                }
                // The timeout raised by the folder and measplace loads is reset to 0.
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
            }
            return returnLocs;

        }

        #region static getter functions for obtaining (lost case) structs of API
        /// <summary>
        /// The first call loads the first folder and each following call loads the next one, until
        /// a folder number of UInt32.MaxValue marks the end. The 45 s storage timeout is set before
        /// every load.
        /// </summary>
        private IList<FOLDERINFO> GetAllFolders()
        {
            IList<FOLDERINFO> folders = new List<FOLDERINFO>(0);

            SetStorageTimeOut();

            for (FOLDERINFO tmp = TryGetLoadFolder(E_LOADFILE.FIRST); tmp.dwFolderNr != UInt32.MaxValue; tmp = TryGetLoadFolder(E_LOADFILE.NEXT))
            {
                //Add folder
                folders.Add(tmp);
                SetStorageTimeOut();
                //try next
            }

            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogDebug, 0, "done with folders");

            return folders;
        }

        /// <summary>
        /// Loads the first or next folder. With an analog box, a failed load is tried up to three
        /// times in total, with IsAlive before each retry. Otherwise one failure goes straight to
        /// HandleError.
        /// </summary>
        private FOLDERINFO TryGetLoadFolder(E_LOADFILE firstOrNext)
        {
            var retFolder = new FOLDERINFO();
            var tmpRet = DriverObbera350_2010.OBBERA350SPI_GetLoadFolder(m_settings.DeviceID, firstOrNext, ref retFolder);

            if (m_settings.HasAnalogBox && tmpRet < 0)
            {
                //first try
                m_settings.Device.IsAlive();
                tmpRet = DriverObbera350_2010.OBBERA350SPI_GetLoadFolder(m_settings.DeviceID, firstOrNext, ref retFolder);
                if (tmpRet < 0)
                {
                    //second try
                    m_settings.Device.IsAlive();
                    tmpRet = DriverObbera350_2010.OBBERA350SPI_GetLoadFolder(m_settings.DeviceID, firstOrNext, ref retFolder);
                }
            }
            Helper2010.HandleError(tmpRet, "GetLoadFolder", m_settings.Device);
            return retFolder;
        }

        /// <summary>
        /// Walks all measplaces of one folder until a measplace number of uint.MaxValue is
        /// returned. The NEXT load passes only the folder number, so the position lives in the
        /// driver and the walk runs under the device lock. The obbera805 type returns an empty
        /// list.
        /// </summary>
        private IList<LocationDescr2010> GetMeasPlaces(FOLDERINFO folderInfo, FILEPOSINFO activeMeasPlace)
        {
            lock (m_settings.Device)
            {
                var returnValue = new List<LocationDescr2010>();

                if (m_settings.DeviceType == DeviceType.DT_obbera805)
                {
                    //no measplaces on sonde
                    return returnValue;
                }

                m_settings.SetDeviceMode(E_DEVICE_MODE.SLAVE);

                const E_LOADFILE op = E_LOADFILE.FIRST;

                SetStorageTimeOut();

                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "current folder is " + folderInfo.ecFolderName + " with ID=" + folderInfo.dwFolderNr);

                for (var mp = TryGetMeasPlaceInfo(folderInfo, op); mp.stMeasPlaceHeader.dwMeasPlaceNr != uint.MaxValue; )
                // für alle Messorte in diesem Ordner
                {
                    // measure places

                    m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "current measplace is " + mp.stMeasPlaceHeader.ecName + " with ID=" + mp.stMeasPlaceHeader.dwMeasPlaceNr);

                    var loc = GetLocationDescrFromMeasPlace(folderInfo, mp);

                    // An entry is marked active only when both its folder number and its measplace
                    // number equal the active position.
                    if (activeMeasPlace.dwMeasPlaceNr == mp.stMeasPlaceHeader.dwMeasPlaceNr && activeMeasPlace.dwFolderNr == mp.stMeasPlaceHeader.dwFolderNr)
                    {
                        loc.IsActiveMeasurePlace = true;
                        m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, activeMeasPlace.dwFolderNr + "/" + activeMeasPlace.dwMeasPlaceNr + " is active measplace");
                    }

                    returnValue.Add(loc);

                    // versuchen ob es naechsten Messplatz in diesem Ordner gibt
                    mp = TryGetMeasPlaceInfo(folderInfo, E_LOADFILE.NEXT);
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Same three-attempt retry pattern as TryGetLoadFolder, but each failed attempt is logged
        /// as an error.
        /// </summary>
        private MEASPLACEINFO TryGetMeasPlaceInfo(FOLDERINFO folderInfo, E_LOADFILE firstOrLast)
        {
            var retMeasPlaceInfo = new MEASPLACEINFO();
            var retGetMeasPlace = DriverObbera350_2010.OBBERA350SPI_GetLoadMeasplace(m_settings.DeviceID, firstOrLast, folderInfo.dwFolderNr, ref retMeasPlaceInfo);
            if (m_settings.HasAnalogBox && retGetMeasPlace < 0)
            {
                //first try
                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogError, 0, "load measplace failed with first attempt. retrying");
                m_settings.Device.IsAlive();
                retGetMeasPlace = DriverObbera350_2010.OBBERA350SPI_GetLoadMeasplace(m_settings.DeviceID, firstOrLast, folderInfo.dwFolderNr, ref retMeasPlaceInfo);
                if (retGetMeasPlace < 0)
                {
                    //second try
                    m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogError, 0, "load measplace failed with second attempt. retrying");
                    m_settings.Device.IsAlive();
                    retGetMeasPlace = DriverObbera350_2010.OBBERA350SPI_GetLoadMeasplace(m_settings.DeviceID, firstOrLast, folderInfo.dwFolderNr, ref retMeasPlaceInfo);
                }
            }
            Helper2010.HandleError(retGetMeasPlace, "GetLoadMeasplace", m_settings.Device);

            return retMeasPlaceInfo;
        }

        #endregion

        /// <summary>
        /// Loads a protocol header by FIRST/NEXT position under the 45 s storage timeout, retrying
        /// up to three times with an analog box. The timeout is reset to 0 afterwards, so callers
        /// that need a longer timeout must set it again.
        /// </summary>
        private TMEMPROT TryGetTMemProt(FILEPOSINFOADD filePosInfoAdd)
        {
            var retMemProt = new TMEMPROT();
            SetStorageTimeOut();
            var tmpRet = DriverObbera350_2010.OBBERA350SPI_GetLoadProtHeader(
                m_settings.DeviceID,
                filePosInfoAdd,
                ref retMemProt);

            if (m_settings.HasAnalogBox && tmpRet < 0)
            {
                //first try
                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogError, 0, "load prot header failed with first attempt. retrying");
                m_settings.Device.IsAlive();
                tmpRet = DriverObbera350_2010.OBBERA350SPI_GetLoadProtHeader(
                m_settings.DeviceID,
                filePosInfoAdd,
                ref retMemProt);
                if (tmpRet < 0)
                {
                    //second try
                    m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogError, 0, "load prot header failed with second attempt. retrying");
                    m_settings.Device.IsAlive();
                    tmpRet = DriverObbera350_2010.OBBERA350SPI_GetLoadProtHeader(
                m_settings.DeviceID,
                filePosInfoAdd,
                ref retMemProt);
                }

            }
            Helper2010.HandleError(tmpRet, "GetLoadProtHeader", m_settings.Device);
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);

            return retMemProt;
        }

        /// <summary>
        /// Fetches the header at an exact protocol position, with the same retry pattern. The
        /// timeout is not changed here, so ReadProtocol's 8000 ms setting applies.
        /// </summary>
        internal TMEMPROT TryGetTMemProt(FILEPOSINFOEXTRA fpe)
        {
            var retMemProt = new TMEMPROT();
            var tmpRet = DriverObbera350_2010.OBBERA350SPI_GetProtocolHeader(m_settings.DeviceID, fpe.stFilePosInfo, ref retMemProt);
            if (m_settings.HasAnalogBox && tmpRet < 0)
            {
                //first try
                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogError, 0, "get prot header failed with first attempt. retrying");
                m_settings.Device.IsAlive();
                tmpRet = DriverObbera350_2010.OBBERA350SPI_GetProtocolHeader(m_settings.DeviceID, fpe.stFilePosInfo, ref retMemProt);
                if (tmpRet < 0)
                {
                    //second try
                    m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogError, 0, "get prot header failed with second attempt. retrying");
                    m_settings.Device.IsAlive();
                    tmpRet = DriverObbera350_2010.OBBERA350SPI_GetProtocolHeader(m_settings.DeviceID, fpe.stFilePosInfo, ref retMemProt);
                }
            }
            Helper2010.HandleError(tmpRet, "GetProtocolData", m_settings.Device);

            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogError, 0, "Channels " + retMemProt.byNumChannels + ",Rows " + retMemProt.dwNumVal);

            return retMemProt;
        }

        /// <summary>
        /// Particle protocols get the suffix " + obbera 380" appended to the device name.
        /// </summary>
        private string GetDeviceName(TMEMPROT protHeader)
        {

            var returnValue = m_settings.Device.Name;
            switch ((E_MEAS_TYPE)protHeader.bySubProtType)
            {
                case E_MEAS_TYPE.MEAS_PROG_PARTICLE:
                case E_MEAS_TYPE.MEAS_PROG_PARTICLE_TEST:
                    returnValue += " + obbera 380";
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Builds a view value from the raw float, the channel's exponent and its ident, and lets
        /// NoFloat format it for this device type.
        /// </summary>
        private string GetNoFloatValue(float[] floats, int iCol, ProtocolChannel channelEasy)
        {
            //No float values (all the Z-values) only rely on floats provided by API stored back in the pointers
            //Neat switches (using substrings, for example) are only possible through Text, but API will
            //return a cast float value in those cases

            var m = new TMEASVALUE();
            m.byExp = channelEasy.byExponent;
            m.Value.fValue = floats[iCol];

            var val = new TVIEWVALUE();
            val.tMeasValue = m;
            val.tChannelInfo.dwIdent = channelEasy.dwIdent;
            var noFloatVal = new NoFloat(val, m_settings.DeviceType);
            var antiStupidString = noFloatVal.ToString();

            return antiStupidString;
        }

        /// <summary>
        /// Uses the device serial by default. The 350_M_USB type uses the actual serial followed by
        /// the CAN ID in parentheses. Stored-box protocols use the formatted stored-box serial,
        /// with a CAN ID appended only when the lookup returns a value above 0.
        /// </summary>
        private string GetSerialNumberForProtocol(ProtPosInfo protPos)
        {
            string serialNo = m_settings.Device.SerialNumber;

            if (m_settings.DeviceType == DeviceType.DT_obbera350_M_USB)
            {
                var device = (Obbera350_2010)m_settings.Device;
                serialNo = device.ActualSerialNumber + " (" + m_settings.CanID + ")";
            }
            if (protPos.IsFromStoredBox)
            {
                serialNo = m_settings.Device.FormatSerialNumber(protPos.uSerialNumberStoredBox);
                var ca = m_settings.GetCanIdFromSerialNumber(serialNo);
                if (ca > 0)
                {
                    serialNo += " (" + ca + ")";
                }
            }
            return serialNo;
        }

        /// <summary>
        /// Casts the protocol's ID back to the position stored by GetProtocolHeaders and selects
        /// its stored box when the position came from one. An ID of another type is logged and
        /// reported as InvalidProtocol.
        /// </summary>
        private ProtPosInfo GetProtPosInfo(Protocol protocol)
        {
            var returnValue = new ProtPosInfo();
            try
            {
                returnValue = (ProtPosInfo)protocol.ID;
                if (returnValue.IsFromStoredBox)
                {
                    // store box selected is really needed here as this values were generated with GetAllLocations
                    var x = DriverObbera350_2010.OBBERA350SPI_SetSelectedStoredBox(m_settings.DeviceID, returnValue.uSerialNumberStoredBox);
                    Helper2010.HandleError(x, "SetSelectedStoredBox", m_settings.Device);
                }
            }
            catch (InvalidCastException)
            {
                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogError, 0, "this protocol header was not read via this.Protocols");
                m_settings.Device.ThrowError(DeviceError.InvalidProtocol);
            }
            return returnValue;
        }

        /// <summary>
        /// Removes all folders on the current box under a 120 s timeout, then drops that box's
        /// cache entry. The next GetLocations re-creates the entry and reads the box again, and a
        /// 500 ms pause precedes the timeout reset.
        /// </summary>
        internal void Wipe()
        {
            m_settings.CheckConnection();
            lock (m_settings.Device)
            {
                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "wiping storage");
                var err = DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 120000);
                Helper2010.HandleError(err, "SetTimeout", m_settings.Device);

                err = DriverObbera350_2010.OBBERA350SPI_SetRemoveFolder(m_settings.DeviceID, E_REMOVEOPERATION.REMOVE_ALL, 1);
                Helper2010.HandleError(err, "SetRemoveFolderALL", m_settings.Device);
                m_locations.Remove(m_settings.CanID);

                System.Threading.Thread.Sleep(500);
                err = DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
                Helper2010.HandleError(err, "SetTimeout", m_settings.Device);
            }
        }

        /// <summary>
        /// Makes the driver's USB MSD call with the arguments 1 and 0, under the device lock.
        /// </summary>
        public void EnableMSD()
        {
            lock (m_settings.Device)
            {
                m_settings.CheckConnection();
                var err = DriverObbera350_2010.OBBERA350SPI_SetUSB_MSD(m_settings.DeviceID, 1, 0);
                Helper2010.HandleError(err, "SetUSB_MSD1", m_settings.Device);
            }
        }
        #endregion

        #region getter/setter meth
        /// <summary>
        /// Copies only the name and address fields. dwFolderNr keeps its default value, so every
        /// caller sets the folder number itself.
        /// </summary>
        private FOLDERINFO GetFolderFromLocation(LocationDescr location)
        {
            var folderInfo = new FOLDERINFO();

            folderInfo.ecFolderName = location.strFolder;
            folderInfo.ecContactName = location.strName;
            folderInfo.ecCity = location.strCity;
            folderInfo.ecZIPCode = location.strZIP;
            folderInfo.ecStreet = location.strRoad;

            return folderInfo;
        }

        /// <summary>
        /// Converts a location description into a device measplace record. Unit, exponent and unit
        /// templates come from the device's default measplace. Header numbers are left for the
        /// caller to set.
        /// </summary>
        private MEASPLACEINFO GetMeasPlaceFromLocation(LocationDescr location)
        {

            Demand.That<LocationDescr>(location, "location").IsNotNull();

            var mp = new MEASPLACEINFO();
            // A non-empty fuel name sets fuelID. MULTI_1000 always gets the fixed ID 104, and
            // other devices look up the name's number.
            if (location.Fuel != null && !location.Fuel.Equals(string.Empty))
            {
                if (m_settings.DeviceType == DeviceType.DT_obbera324_MULTI_1000)
                {
                    mp.stMeasParams.fuelID = 104; //Raumabfrage
                }
                else
                {
                    mp.stMeasParams.fuelID = (ushort)m_settings.Fuel.GetNumber(location.Fuel);
                }
            }

            // The application is copied only when the object is exactly a LocationDescr2010.
            // LoadLocations overwrites it afterwards with the current application.
            if (location.GetType() == typeof(LocationDescr2010))
            {
                mp.stMeasPlaceHeader.eApplication = ((LocationDescr2010)location).MeasPlace.stMeasPlaceHeader.eApplication;
            }
            mp.stMeasPlaceHeader.ecName = location.strLocation;

            var conv = new UnitConverter3502010(m_settings);

            mp.stDimensions.byTubeType = (byte)location.CrossSectionType;

            // A square cross-section stores an area. The template is the default's second
            // dimension, with its unit replaced by the base unit the driver reports for that
            // physical value.
            if (location.CrossSectionType == DeviceInterface.CrossSection.SQUARE)
            {
                //Area in base units (!)
                var area2Unit = GetDefaultMeasPlace().stDimensions.tVal2;
                DriverObbera350_2010.OBBERA350SPI_GetPhysvalBaseunitsInfo(m_settings.DeviceID, 0x80010E00u, ref area2Unit.wUnit);
                mp.stDimensions.tVal1 = conv.GetCustomArea(location.CrossDimA, area2Unit);
            }
            else
            {
                // Round and rectangular sections store lengths, using the default's first
                // dimension as the template. Only a rectangular section fills the second
                // dimension.
                mp.stDimensions.tVal1 = conv.GetCustomLength(location.CrossDimA, GetDefaultMeasPlace().stDimensions.tVal1);
                if (location.CrossSectionType == DeviceInterface.CrossSection.RECTANGULAR)
                {
                    mp.stDimensions.tVal2 = conv.GetCustomLength(location.CrossDimB, GetDefaultMeasPlace().stDimensions.tVal1);
                }
            }

            // An offset factor of 0 or below is written as NaN. GetLocationDescrFromMeasPlace
            // turns NaN back into -1, so the value survives a read and write round trip.
            if (location.OffsetFactor > 0)
            {
                mp.stMeasParams.fKFactor = location.OffsetFactor;
            }
            else
            {
                mp.stMeasParams.fKFactor = float.NaN;
            }
            mp.stMeasParams.tPitotTubeFactor.Value.fValue = location.PitotFactor;
            mp.stMeasParams.tPitotTubeFactor.byExp = GetDefaultMeasPlace().stMeasParams.tPitotTubeFactor.byExp;
            // The pitot factor and humidity take their exponents from the default measplace; their
            // units are the fixed values 99 and 4.
            mp.stMeasParams.tPitotTubeFactor.wUnit = 99;
            mp.stMeasParams.tVLTemp = conv.GetCustomTemperature(location.TempAmbAir, GetDefaultMeasPlace().stMeasParams.tVLTemp);
            mp.stMeasParams.tVLHumidity.Value.fValue = location.HumAmbAir;
            mp.stMeasParams.tVLHumidity.wUnit = 4;
            mp.stMeasParams.tVLHumidity.byExp = GetDefaultMeasPlace().stMeasParams.tVLHumidity.byExp;
            mp.stMeasParams.tVLDewPoint = conv.GetCustomTemperature(location.DewpAmbAir, GetDefaultMeasPlace().stMeasParams.tVLDewPoint);
            mp.stMeasParams.tPressureAbs = conv.GetCustomPressure(location.AbsPressure, GetDefaultMeasPlace().stMeasParams.tPressureAbs);
            // Barometric and differential pressure are written as NaN, in the unit of the absolute
            // pressure. Altitude is converted from NaN through the default altitude template.
            var dummyPressure = float.NaN;
            mp.stMeasParams.tPressureBarom.wUnit = mp.stMeasParams.tPressureAbs.wUnit;
            mp.stMeasParams.tPressureBarom.Value.fValue = dummyPressure;
            mp.stMeasParams.tPressureDiff.wUnit = mp.stMeasParams.tPressureAbs.wUnit;
            mp.stMeasParams.tPressureDiff.Value.fValue = dummyPressure;
            mp.stMeasParams.tAltitude = conv.GetCustomLength(dummyPressure, GetDefaultMeasPlace().stMeasParams.tAltitude);

            return mp;
        }

        /// <summary>
        /// Reads the default measplace on first use, with the timeout set to 0, and reuses the
        /// cached record until Reset clears the flag.
        /// </summary>
        private MEASPLACEINFO GetDefaultMeasPlace()
        {
            if (!m_defaultMeasPlaceCacheIsGood)
            {
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
                DriverObbera350_2010.OBBERA350SPI_GetDefaultMeasPlace(m_settings.DeviceID, ref m_defaultMeasPlace);
                m_defaultMeasPlaceCacheIsGood = true;
            }
            return m_defaultMeasPlace;
        }

        /// <summary>
        /// Converts a device folder and measplace into a location description, the inverse of
        /// GetMeasPlaceFromLocation. Dimensions are converted to meters or square meters,
        /// temperatures to Celsius and pressure to hectopascal.
        /// </summary>
        private LocationDescr2010 GetLocationDescrFromMeasPlace(FOLDERINFO folderInfo, MEASPLACEINFO measPlaceInfo)
        {

            var locDescr2010 = new LocationDescr2010();
            locDescr2010.Folder = folderInfo;
            locDescr2010.MeasPlace = measPlaceInfo;
            locDescr2010.CanID = m_settings.CanID;


            locDescr2010.strFolder = folderInfo.ecFolderName;
            locDescr2010.strLocation = measPlaceInfo.stMeasPlaceHeader.ecName;
            locDescr2010.strName = folderInfo.ecContactName;
            locDescr2010.strRoad = folderInfo.ecStreet;
            locDescr2010.strZIP = folderInfo.ecZIPCode;
            locDescr2010.strCity = folderInfo.ecCity;

            locDescr2010.CrossSectionType = measPlaceInfo.stDimensions.byTubeType;
            var conv = new UnitConverter3502010(m_settings);
            if (locDescr2010.CrossSectionType == DeviceInterface.CrossSection.SQUARE)
            {
                // A square section holds an area in the first value, so CrossDimB is 0. Round
                // sections also get a CrossDimB of 0.
                locDescr2010.CrossDimA = conv.GetSquareMeterValue(measPlaceInfo.stDimensions.tVal1);
                locDescr2010.CrossDimB = 0.0F;
            }
            else
            {
                locDescr2010.CrossDimA = conv.GetMeterValue(measPlaceInfo.stDimensions.tVal1);
                if (locDescr2010.CrossSectionType == DeviceInterface.CrossSection.RECTANGULAR)
                {
                    locDescr2010.CrossDimB = conv.GetMeterValue(measPlaceInfo.stDimensions.tVal2);
                }
                else
                {
                    locDescr2010.CrossDimB = 0.0F;
                }
            }

            locDescr2010.OffsetFactor = measPlaceInfo.stMeasParams.fKFactor;
            if (Single.IsNaN(locDescr2010.OffsetFactor))
            {
                locDescr2010.OffsetFactor = -1.0F; //signals not set
            }
            locDescr2010.PitotFactor = measPlaceInfo.stMeasParams.tPitotTubeFactor.Value.fValue;
            locDescr2010.TempAmbAir = conv.GetCelsiusValue(measPlaceInfo.stMeasParams.tVLTemp);
            locDescr2010.DewpAmbAir = conv.GetCelsiusValue(measPlaceInfo.stMeasParams.tVLDewPoint);
            locDescr2010.HumAmbAir = measPlaceInfo.stMeasParams.tVLHumidity.Value.fValue;
            if (m_settings.DeviceType == DeviceType.DT_obbera324_MULTI_1000)
            {
                // MULTI_1000 always reports 920 as absolute pressure instead of converting the
                // stored value.
                locDescr2010.AbsPressure = 920.0f;
            }
            else
            {
                locDescr2010.AbsPressure = conv.GetHectoPascalValue(measPlaceInfo.stMeasParams.tPressureAbs);
            }
            locDescr2010.Altitude = conv.GetMeterValue(measPlaceInfo.stMeasParams.tAltitude);
            locDescr2010.Fuel = m_settings.Fuel.TranslateFuel(measPlaceInfo.stMeasParams.fuelID);

            //device specific extra info
            if (m_settings.DeviceType == DeviceType.DT_obbera324_MULTI_1000)
            {
                // For MULTI_1000, every converted measplace costs one more driver call to read its
                // telltale number.
                var mpExtra = GetEquipmentExtraData(measPlaceInfo);

                locDescr2010.TelltaleNumber = mpExtra.stEquipmentDataExtras.ecCounterNr;
                m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "retrieved teltale number " + mpExtra.stEquipmentDataExtras.ecCounterNr);
            }

            return locDescr2010;
        }

        /// <summary>
        /// Reads the equipment extras addressed by the folder and measplace numbers in the record's
        /// header.
        /// </summary>
        private DP_MEASPLACE_EXTRAS_EQUIPMENT GetEquipmentExtraData(MEASPLACEINFO measPlaceInfo)
        {
            var measPos = new MEASPLACEPOS();
            measPos.dwFolderNr = measPlaceInfo.stMeasPlaceHeader.dwFolderNr;
            measPos.dwMeasPlaceNr = measPlaceInfo.stMeasPlaceHeader.dwMeasPlaceNr;

            var returnValue = new DP_MEASPLACE_EXTRAS_EQUIPMENT();
            var err = DriverObbera350_2010.OBBERA350SPI_GetMeasplaceEquipmentExtras(m_settings.DeviceID, measPos, ref returnValue);
            Helper2010.HandleError(err, "GetMeasplaceEquipmentExtras", m_settings.Device);
            return returnValue;
        }

        /// <summary>
        /// Go through array of locations - and sort them into folders (as the API needs this)
        /// </summary>
        /// <param name="locations">array of locations</param>
        /// <returns>sorted location sets</returns>
        private IDictionary<string, IList<LocationDescr>> SortLocationsByFolder(LocationDescr[] locations)
        {
            var locationSets = new Dictionary<string, IList<LocationDescr>>(0);
            for (int iLoc = 0; iLoc < locations.Length; ++iLoc)
            {
                // Keys are compared exactly, but LoadLocations upper-cases the names before this
                // call, so "a" and "A" end up in one group.
                if (!locationSets.Keys.Contains(locations[iLoc].strFolder))
                {
                    locationSets.Add(locations[iLoc].strFolder, new List<LocationDescr>());
                }
                locationSets[locations[iLoc].strFolder].Add(locations[iLoc]);
            }
            return locationSets;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Overwrites the address fields of an existing folder and the parameters of an existing
        /// measplace with the source's values. The destination's header is kept, so the measplace's
        /// numbers, name and application do not change.
        /// </summary>
        private void ChangeOneLocation(LocationDescr locationSource, LocationDescr2010 locationDestination)
        {
            Demand.That(locationSource, "locationSource").IsNotNull();
            Demand.That(locationDestination, "locationDestination").IsNotNull();
            Demand.That(locationSource.strFolder, "locationSource.strFolder").IsNotNullOrEmpty();
            Demand.That(locationDestination.strFolder, "locationDestination.strFolder").IsNotNullOrEmpty();
            Demand.That(locationSource.strLocation, "locationSource.strLocation").IsNotNullOrEmpty();
            Demand.That(locationDestination.strLocation, "locationDestination.strLocation").IsNotNullOrEmpty();

            var folder = GetFolderFromLocation(locationSource);

            folder.dwFolderNr = locationDestination.Folder.dwFolderNr;
            lock (m_settings.Device)
            {
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000);
                var err = DriverObbera350_2010.OBBERA350SPI_SetFolder(m_settings.DeviceID, folder);
                Helper2010.HandleError(err, "SetFolder", m_settings.Device);

                var mp = GetMeasPlaceFromLocation(locationSource);
                // Replacing the header after the build keeps the destination's folder and
                // measplace numbers, which SetMeasPlace and the extras write need.
                mp.stMeasPlaceHeader = locationDestination.MeasPlace.stMeasPlaceHeader;

                var err2 = DriverObbera350_2010.OBBERA350SPI_SetMeasPlace(m_settings.DeviceID, mp);
                Helper2010.HandleError(err2, "SetMeasPlace", m_settings.Device);

                if (m_settings.DeviceType == DeviceType.DT_obbera324_MULTI_1000)
                {
                    SetEquipmentExtraData(locationSource, mp);
                }
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
            }

        }

        /// <summary>
        /// Reads the locations of each box that is not of the obbera805 type and whose cache list
        /// is missing or empty. The CAN ID is switched to each box in turn and stays on the last
        /// box read.
        /// </summary>
        private void FillCachedLocations()
        {
            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogInfo, 0, "Starting to fill CachedLocations");
            lock (m_settings.Device)
            {
                m_settings.CheckConnection();
                foreach (var box in m_settings.Messboxes.Values)
                {
                    //Only handle devices which provide measurements
                    if (box.DeviceType != DeviceType.DT_obbera805)
                    {
                        if (!m_locations.ContainsKey(box.CanID))
                        {
                            m_locations.Add(box.CanID, new List<LocationDescr2010>());
                        }
                        if (m_locations[box.CanID].Count == 0)
                        {
                            m_settings.CanID = box.CanID;

                            // The device type is checked after the CAN ID switch, so it applies to
                            // the box being read.
                            if (m_settings.DeviceType == DeviceType.DT_obbera350_M_MODBUS)
                            {

                                //loop through storedboxes and use measplaces from there
                                var serialNos = GetStoredBoxSerials();

                                // On the MODBUS variant, each stored box is selected and read in
                                // turn, and its folder names get the prefix "serial\". Example:
                                // folder A on stored box 7 becomes "7\A".
                                foreach (var serialNo in serialNos)
                                {
                                    SetStoredBox(serialNo);
                                    var locs = ReadAllLocationsFromOneBox();
                                    foreach (var loc in locs)
                                    {
                                        loc.strFolder = serialNo + @"\" + loc.strFolder;
                                        m_locations[box.CanID].Add(loc);
                                    }
                                }
                            }
                            else
                            {
                                m_locations[box.CanID] = ReadAllLocationsFromOneBox();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the cached lists of all boxes in dictionary order, without reading from the
        /// device.
        /// </summary>
        private LocationDescr[] CachedLocationsToArray()
        {
            var locs = new List<LocationDescr2010>();
            foreach (var camp in m_locations.Values)
            {
                foreach (var loc in camp)
                {
                    locs.Add(loc);
                }
            }
            return locs.ToArray();
        }

        /// <summary>
        /// Builds a fresh collection from every box. Single-device types are read directly, and the
        /// MODBUS variant reads each stored box after selecting it. Other device types add nothing,
        /// and the CAN ID stays on the last box.
        /// </summary>
        private Protocols GetProtocols()
        {
            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogDebug, 0, "entering getProtocols");
            m_settings.CheckConnection();
            var protocols = new Protocols(m_settings.Device);

            lock (m_settings.Device)
            {
                // A 5000 ms timeout is set for the whole walk, although the inner header loads set
                // and reset their own timeouts.
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000);
                foreach (var mb in m_settings.Messboxes.Values)
                {
                    m_settings.CanID = mb.CanID;
                    if (m_settings.DeviceType == DeviceType.DT_obbera350_M_USB || m_settings.DeviceType == DeviceType.DT_obbera330_FREEWAY_M_USB || m_settings.DeviceType == DeviceType.DT_obbera330_2000 || m_settings.DeviceType == DeviceType.DT_obbera324_MULTI_1000)
                    {
                        // simple case: read protocols from the single device
                        AddAllProtocolsFromOneBox(protocols);
                    }
                    else if (m_settings.DeviceType == DeviceType.DT_obbera350_M_MODBUS)
                    {
                        var serials = GetStoredBoxSerials();
                        foreach (var serial in serials)
                        {
                            SetStoredBox(serial);
                            AddAllProtocolsFromOneBox(protocols);
                        }
                    }
                }
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 0);
                return protocols;
            }
        }

        /// <summary>
        /// Returns the serial of each stored box. The count comes back as a byte, so there are at
        /// most 255. With a count of 0 the list call is skipped and an empty array is returned.
        /// </summary>
        private uint[] GetStoredBoxSerials()
        {
            if (m_settings.DeviceType != DeviceType.DT_obbera350_M_MODBUS)
            {
                m_settings.Device.ThrowError(DeviceError.UnsupportedOperation);
            }


            var serials = new uint[0];

            byte ucNumStoredBoxes = 0;

            var err = DriverObbera350_2010.OBBERA350SPI_GetNumStoredBoxes(m_settings.DeviceID, ref ucNumStoredBoxes);
            Helper2010.HandleError(err, "GetNumStoredBoxes", m_settings.Device);

            if (ucNumStoredBoxes > 0)
            {
                //Values of the buffer will be setter further down
                var uBufferSize = ucNumStoredBoxes * (UInt32)Marshal.SizeOf(typeof(UInt32));

                var uBuffer = Marshal.AllocHGlobal((int)uBufferSize);

                serials = new uint[ucNumStoredBoxes];
                err = DriverObbera350_2010.OBBERA350SPI_GetStoredBoxesList(m_settings.DeviceID, uBuffer, uBufferSize);

                Helper2010.HandleError(err, "GetStoredBoxesList", m_settings.Device, uBuffer);

                for (var k = 0; k < ucNumStoredBoxes; k++)
                {

                    // Each 4-byte entry is read as Int32 and reinterpreted as an unsigned serial.
                    serials[k] = (UInt32)Marshal.ReadInt32(uBuffer, (int)(k * Marshal.SizeOf(typeof(UInt32))));
                }
                Marshal.FreeHGlobal(uBuffer);
            }
            return serials;
        }


        /// <summary>
        /// Selects a stored box for the following driver calls and waits 200 ms after the
        /// selection. Other device types are reported as UnsupportedOperation.
        /// </summary>
        private void SetStoredBox(uint uStoredBoxSerial)
        {
            if (m_settings.DeviceType != DeviceType.DT_obbera350_M_MODBUS)
            {
                m_settings.Device.ThrowError(DeviceError.UnsupportedOperation);
            }


            var err = DriverObbera350_2010.OBBERA350SPI_SetSelectedStoredBox(m_settings.DeviceID, uStoredBoxSerial);
            m_settings.Device.OnLogMessage(SydaTia.Log.LogType.LogDebug, 0, "Set selected stored box to " + uStoredBoxSerial);
            Helper2010.HandleError(err, "SetSelectedStoredBox", m_settings.Device);

            System.Threading.Thread.Sleep(200);
            

        }

        /// <summary>
        /// Reads every measplace of the selected box and adds each protocol header found under it
        /// to the collection.
        /// </summary>
        private void AddAllProtocolsFromOneBox(Protocols protocols)
        {
            var locs = ReadAllLocationsFromOneBox();
            foreach (var loc in locs)
            {
                // probe locations for protocols
                var prots = GetProtocolHeaders(loc);
                foreach (var prot in prots)
                {
                    // add all protocol headers found
                    protocols.Add(prot);
                }
            }
        }

        /// <summary>
        /// Sets a 45 s driver timeout for storage operations. Callers reset it to 0 when they are
        /// done.
        /// </summary>
        private void SetStorageTimeOut()
        {
            const uint timeout = 45000;
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, timeout);
        }
        #endregion

        #region props

        /// <summary>
        /// Last folder ID the user parsed
        /// </summary>
        public UInt32 LastFolderIdFound { get; private set; }
        #endregion
    }
}

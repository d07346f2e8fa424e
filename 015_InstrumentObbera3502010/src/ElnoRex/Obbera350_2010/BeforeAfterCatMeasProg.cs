/*
 * Pairs two measuring boxes on one CAN bus so they record a linked before/after catalyst
 * measurement. Every Storage, MeasProg, Configuration and Fuel call goes to whichever box
 * Settings.CanID names at that moment, so each step sets CanID before talking to a box and usually
 * sets it back afterwards. Activate copies the active location, fuel, user views and logger
 * program from this box to the other box. It then activates the program on both boxes to learn
 * where each new protocol lands, and writes a record into each box that points to its partner.
 * Later, SetAction and CanBeStarted read that record back from the active protocol to find the
 * partner box by serial number, and then start or stop both boxes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using NValidate.Framework;
using SydaTia;
using SydaTia.Log;

#endregion

namespace ElnoRex.Obbera350_2010
{
	using System.Diagnostics.CodeAnalysis;
	using System.Threading;

	/// <summary>
	/// Keeps no state besides the shared helpers, so the current Settings.CanID is the only context
	/// carried between calls.
	/// </summary>
	internal class BeforeAfterCatMeasProg
	{
		/// <summary>
		/// These helpers are shared with other code, and each one reads or writes the box selected
		/// by m_settings.CanID at call time.
		/// </summary>
		Storage m_storage;
		Settings m_settings;
		MeasProg m_measprog;
		Configuration m_config;
		Fuel m_fuel;

		public BeforeAfterCatMeasProg(Settings settings, Storage storage, MeasProg measprog, Configuration config, Fuel fuel)
		{
			m_settings = settings;
			m_storage = storage;
			m_measprog = measprog;
			m_config = config;
			m_fuel = fuel;
		}

		/// <summary>
		/// Pairs this box (the current CanID) with the box at iCanIdOtherBox for logger slot
		/// iProgramIndex. thisBeforeAfter is this box's role, and the other box gets the opposite
		/// role. The device-type and slot checks run before anything is written to either box.
		/// </summary>
		public void Activate(int iProgramIndex, BeforeAfterCat thisBeforeAfter, int iCanIdOtherBox)
		{
			// pre checks
			m_settings.CheckConnection();
			if (m_settings.DeviceType != DeviceType.Obbera350Winter)
			{
				m_settings.Device.ThrowError(DeviceError.InvalidConfiguration);
			}

			// internal checks
			Demand.That(iProgramIndex, "iProgramIndex").IsLessThan(m_measprog.GetNumberOfVisibleLoggerPgms());
			Demand.That(iCanIdOtherBox, "iOtherCanId").IsNotEqualTo(m_settings.CanID);
			// The keys of Messboxes are CAN ids, so this requires the other box to be registered
			// before its device type is read on the next line.
			Demand.That(m_settings.Messboxes.Keys.Contains(iCanIdOtherBox), "iCanId is present in system");
			Demand.That(m_settings.Messboxes[iCanIdOtherBox].DeviceType, "DeviceType other box at CAN id " + iCanIdOtherBox).IsEqualTo(DeviceType.Obbera350Winter);

			// Locking the device object keeps other code that locks the same object from running
			// between the many CanID switches below.
			lock (m_settings.Device)
			{
				int iCanIdThisBox = m_settings.CanID;
				m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "starting with activation of before after cat measurement from " + iCanIdThisBox + " to " + iCanIdOtherBox);

				// START prepare others datalogger
				m_settings.CanID = iCanIdOtherBox;
				// CanID now names the other box, so this count is that box's count; a count no
				// greater than iProgramIndex means the slot used on this box has no counterpart
				// there.
				if (m_measprog.GetNumberOfVisibleLoggerPgms() <= iProgramIndex)
				{
					m_settings.Device.ThrowError(DeviceError.InvalidConfiguration, "slave box " + iCanIdOtherBox + " doesn't have measprog slot " + iProgramIndex + " which is active on " + iCanIdThisBox);
				}

				m_settings.CanID = iCanIdThisBox;
				// The program is read from this box before anything changes; it is written
				// unchanged into the same slot on the other box further down.
				LoggerProgramme ldrpgm = m_measprog.GetLoggerPgm(iProgramIndex);
				m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "started synchronising locations");
				// Returns with CanID set back to this box.
				this.SynchronizeActiveLocations(iCanIdThisBox, iCanIdOtherBox);
				
				m_settings.CanID = iCanIdThisBox;
				// Both boxes get the catalyst flue gas measurement type; the one second pause
				// follows the write to the other box, before the fuel is copied.
				m_settings.SetMeasType(E_MEAS_TYPE.MEAS_FLUEGAS_CAT);
				m_settings.CanID = iCanIdOtherBox;
				m_settings.SetMeasType(E_MEAS_TYPE.MEAS_FLUEGAS_CAT);
				Thread.Sleep(1000);
				
				m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "started synchronising fuels");
				this.SynchronizeActiveFuel(iCanIdThisBox, iCanIdOtherBox);

				// SynchronizeActiveFuel leaves CanID on the other box, so it is set back here
				// before the user views are compared.
				m_settings.CanID = iCanIdThisBox;

				m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "started synchronising user views");
				this.SynchronizeUserViews(iCanIdThisBox, iCanIdOtherBox);

				// get position of protocol this box would start after activation
				m_settings.CanID = iCanIdThisBox;
				m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "getting protocol position from master " + iCanIdThisBox);
				// Activating the program on this box creates a new protocol, and its file position
				// becomes the reference stored on the other box.
				FILEPOSINFO protPositionThisBox = this.GetProtocolLocationAfterActivation(iProgramIndex);
				
				m_settings.CanID = iCanIdOtherBox;
				m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "setting program on slave " + iCanIdOtherBox);
				// The other box gets the program before it is activated there, so its new protocol
				// comes from the same program settings.
				m_measprog.SetLoggerPgm(iProgramIndex, ldrpgm);
				m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "getting protocol position from slave " + iCanIdOtherBox);
				FILEPOSINFO protPositionOtherBox = this.GetProtocolLocationAfterActivation(iProgramIndex);

				// done action
				// END prepare others datalogger
				// START create mutual extras

				this.SetBeforeAfterCatExtraData(iCanIdThisBox, thisBeforeAfter, iCanIdOtherBox, protPositionThisBox, protPositionOtherBox);
				// Storage is reset as the last step, after SetBeforeAfterCatExtraData has already
				// reset the measprog.
				m_storage.Reset();
			}
		}

		/// <summary>
		/// Builds one record per box, each describing the partner. Example: with thisBeforeAfter =
		/// Before, the slave stores (Before, master serial, master position) and the master stores
		/// (After, slave serial, slave position). The same memory descriptor is used for both
		/// writes, and CanID is set just before each write to pick the target box.
		/// </summary>
		private void SetBeforeAfterCatExtraData(int iMasterCanId, BeforeAfterCat thisBeforeAfter, int iCanIdOtherBox, FILEPOSINFO protPositionMaster, FILEPOSINFO protPositionSlave)
		{
			m_settings.CanID = iMasterCanId;
			m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "creating extra data for slave");
			TPROTOEXTRA_BEFOREAFTERCAT protExtraOtherBox = this.ExtraDataOtherBox(thisBeforeAfter, iMasterCanId, protPositionMaster);
			m_settings.CanID = iCanIdOtherBox;

			m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "creating extra data for master");
			TPROTOEXTRA_BEFOREAFTERCAT protExtraThisBox = new TPROTOEXTRA_BEFOREAFTERCAT();
			// Only After maps to Before; any other value maps to After.
			if (thisBeforeAfter == BeforeAfterCat.After)
			{
				protExtraThisBox = this.ExtraDataOtherBox(BeforeAfterCat.Before, iCanIdOtherBox, protPositionSlave);
			}
			else
			{
				protExtraThisBox = this.ExtraDataOtherBox(BeforeAfterCat.After, iCanIdOtherBox, protPositionSlave);
			}

			TMEASEXTRAS memExtras = CreateMeasExtras();

			m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "setting extra data on slave");
			m_settings.CanID = iCanIdOtherBox;
			int iResult = DriverObbera350_2010.OBBERA350SPI_SetBeforeAfterCatExtras(m_settings.DeviceID, memExtras, protExtraOtherBox);
			Helper2010.HandleError(iResult, "SetBeforeAfterCatExtras", m_settings.Device);

			m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "setting extra data on master");
			m_settings.CanID = iMasterCanId;
			iResult = DriverObbera350_2010.OBBERA350SPI_SetBeforeAfterCatExtras(m_settings.DeviceID, memExtras, protExtraThisBox);
			Helper2010.HandleError(iResult, "SetBeforeAfterCatExtras", m_settings.Device);

			m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "done with activating before after cat measurement, now resetting storage and measprogs");
			// Returns with CanID on the master; Activate then resets storage.
			m_measprog.Reset();
		}

		/// <summary>
		/// Reads the current fuel's details on the master and makes them the only entry of the
		/// other box's fuel list, with Changed set before the list is assigned. Returns with CanID
		/// left on the other box.
		/// </summary>
		internal void SynchronizeActiveFuel(int iMasterCanId, int iCanIdOtherBox)
		{
			m_settings.CheckConnection();

			lock (m_settings.Device)
			{
				m_settings.CanID = iMasterCanId;
				ushort usFuelID = m_fuel.GetCurrentFuelId();
				FuelData350_2010 myFuel = m_fuel.GetFuelDetails(usFuelID, usFuelID);

				m_settings.CanID = iCanIdOtherBox;
				myFuel.Changed = true;	
				
				// fuel now defined on slave, the one which will not be activated
				m_fuel.FuelList = new FuelData350_2010[] { myFuel };
			}
		}

		/// <summary>
		/// Fixed descriptor passed with every SetBeforeAfterCatExtras call in this class.
		/// </summary>
		private static TMEASEXTRAS CreateMeasExtras()
		{
			return new TMEASEXTRAS() { dwMemId = 20u, wItemSize = 28 };
		}

		/// <summary>
		/// Acts only when the configured country ID equals 0xb. It reads the master measplace's
		/// position, switches to the slave, and copies burner or engine extras according to the
		/// slave's current application. Other applications get no write. Returns with CanID on the
		/// slave.
		/// </summary>
		private void SynchronizeMeasPlaceExtraData(int iMasterCanId, FILEPOSINFO protPositionMaster, int iCanIdOtherBox, FILEPOSINFO protPositionSlave)
		{
			if (this.m_config.Country.ID == 0xb)
			{
				m_settings.CanID = iMasterCanId;
				m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "synchronising measplace extra data");
				MEASPLACEPOS mplMaster = GetMeasPlacePosition(protPositionMaster);
				m_settings.CanID = iCanIdOtherBox;

				// Reads both kinds of extras for the slave's own measplace before the master's
				// extras are written to it.
				this.CreateExtraDataOnSlave(protPositionSlave);
				switch (this.m_settings.GetCurrentApplication())
				{
					case E_APPLICATION.APPLICATION_BURNER:
						DP_MEASPLACE_EXTRAS_BURNER burnerExtras = this.GetBurnerExtras(mplMaster);
						int iResult = DriverObbera350_2010.OBBERA350SPI_SetMeasplaceBurnerExtras(m_settings.DeviceID, burnerExtras);
						Helper2010.HandleError(iResult, "SetMeasplaceBurnerExtras", m_settings.Device);
						break;

					case E_APPLICATION.APPLICATION_ENGINE_1:
					case E_APPLICATION.APPLICATION_ENGINE_2:
						DP_MEASPLACE_EXTRAS_ENGINE engineExtras = this.GetEngineExtras(mplMaster);
						int iResult1 = DriverObbera350_2010.OBBERA350SPI_SetMeasplaceEngineExtras(m_settings.DeviceID, engineExtras);
						Helper2010.HandleError(iResult1, "SetMeasplaceEngineExtras", m_settings.Device);
						break;
				}			
			}
		}

		/// <summary>
		/// Reads burner and then engine extras for the measplace named by the slave protocol
		/// position; each driver result goes through HandleError.
		/// </summary>
		private void CreateExtraDataOnSlave(FILEPOSINFO protPositionSlave)
		{
			MEASPLACEPOS mplSlave = GetMeasPlacePosition(protPositionSlave);
			this.GetBurnerExtras(mplSlave);
			this.GetEngineExtras(mplSlave);
		}

		/// <summary>
		/// Reads from the box that CanID currently selects, starting from a default-constructed
		/// struct passed by ref; the result code goes to HandleError with the call name.
		/// </summary>
		private DP_MEASPLACE_EXTRAS_BURNER GetBurnerExtras(MEASPLACEPOS mplMaster)
		{
			DP_MEASPLACE_EXTRAS_BURNER burnerExtras = new DP_MEASPLACE_EXTRAS_BURNER();
			int iResult = DriverObbera350_2010.OBBERA350SPI_GetMeasplaceBurnerExtras(m_settings.DeviceID, mplMaster, ref burnerExtras);
			Helper2010.HandleError(iResult, "GetMeasplaceBurnerExtras", m_settings.Device);
			return burnerExtras;
		}

		/// <summary>
		/// Copies only the folder and measplace numbers; the protocol number in the file position
		/// is dropped.
		/// </summary>
		private static MEASPLACEPOS GetMeasPlacePosition(FILEPOSINFO protPositionMaster)
		{
			return new MEASPLACEPOS()
			{
				dwFolderNr = protPositionMaster.dwFolderNr,
				dwMeasPlaceNr = protPositionMaster.dwMeasPlaceNr
			};
		}

		private DP_MEASPLACE_EXTRAS_ENGINE GetEngineExtras(MEASPLACEPOS mplMaster)
		{
			DP_MEASPLACE_EXTRAS_ENGINE engineExtras = new DP_MEASPLACE_EXTRAS_ENGINE();
			int iResult = DriverObbera350_2010.OBBERA350SPI_GetMeasplaceEngineExtras(m_settings.DeviceID, mplMaster, ref engineExtras);
			Helper2010.HandleError(iResult, "GetMeasplaceEngineExtras", m_settings.Device);
			return engineExtras;
		}

		/// <summary>
		/// Makes the slave's active measplace match the master's active location. If FindLocation
		/// on the slave succeeds, the slave's folder and measplace are overwritten with the
		/// master's data. On LocationNotFound, a folder that matched during the search is reused,
		/// or a new folder is created, and a new measplace is created in it. Either way, that
		/// measplace is then activated and CanID is set back to the master.
		/// </summary>
		public void SynchronizeActiveLocations(int iCanIdMaster, int iCanIdSlave)
		{
			m_settings.CheckConnection();
			AllowOnlyExistingBoxes(iCanIdMaster, iCanIdSlave);

			m_settings.CanID = iCanIdMaster;
			LocationDescr2010 locationOnMaster = m_storage.GetActiveLocation();

			// Both stay zero unless one of the branches below assigns them.
			uint dwFolderNumberOnSlave = 0;
			uint dwMeasPlaceNumberOnSlave = 0;

			m_settings.CanID = iCanIdSlave;
			
			// unconditionaly set either folder, measplace or both on slave
			// first try to find, then to create
			// the whol means we need to perform a find, and in error handler, possibly a create
			try
			{
				LocationDescr2010 locationOnSlave = m_storage.FindLocation(locationOnMaster);

				dwFolderNumberOnSlave = locationOnSlave.Folder.dwFolderNr;
				dwMeasPlaceNumberOnSlave = locationOnSlave.MeasPlace.stMeasPlaceHeader.dwMeasPlaceNr;

				SynchronizeFolders(locationOnMaster, dwFolderNumberOnSlave);

				// The master's measplace data is copied into the slave's own measplace record, and
				// that record is written to the slave.
				int iResult = DriverObbera350_2010.OBBERA350SPI_SetMeasPlace(m_settings.DeviceID, locationOnMaster.CopyToMeasPlace(locationOnSlave.MeasPlace));
				Helper2010.HandleError(iResult, "SetMeasPlace", m_settings.Device);
			}
			catch (DeviceException devExcept)
			{
				// Only LocationNotFound is handled; any other device error is rethrown, and
				// non-device exceptions are not caught here.
				if (devExcept.DeviceError == DeviceError.LocationNotFound)
				{
					m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "Location was not found on other box");
					// uint.MaxValue is treated as "no folder found during the search"; any other
					// value is taken as the slave's folder number.
					if (m_storage.LastFolderIdFound != uint.MaxValue)
					{
						m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "But folder was");
						dwFolderNumberOnSlave = m_storage.LastFolderIdFound;
						SynchronizeFolders(locationOnMaster, dwFolderNumberOnSlave);
					}
					else
					{
						// The folder number on the slave comes back through the ref argument.
						int iResult = DriverObbera350_2010.OBBERA350SPI_GetCreateFolder(m_settings.DeviceID, locationOnMaster.Folder, ref dwFolderNumberOnSlave);
						Helper2010.HandleError(iResult, "GetCreateFolder", m_settings.Device);
						m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "Created folder #" + dwFolderNumberOnSlave);
					}

					m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "folder is " + dwFolderNumberOnSlave);
					// will create measplace with #1 in created folder and active it

					MEASPLACEINFO newMeasPlaceInfo = locationOnMaster.MeasPlace;
					// The master's measplace info is reused as the template with its folder number
					// set to the slave's folder; CreateMeasPlace returns the new measplace number.
					newMeasPlaceInfo.stMeasPlaceHeader.dwFolderNr = dwFolderNumberOnSlave;
					dwMeasPlaceNumberOnSlave = m_storage.CreateMeasPlace(newMeasPlaceInfo);
				}
				else
				{
					throw devExcept;
				}

			}

			// Activates the folder and measplace numbers set by whichever branch ran.
			int iResult1 = DriverObbera350_2010.OBBERA350SPI_SetActiveMeasplace(m_settings.DeviceID, dwFolderNumberOnSlave, dwMeasPlaceNumberOnSlave);
			Helper2010.HandleError(iResult1, "SetActiveMeasplace", m_settings.Device);
			m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "Activated measplace " + dwFolderNumberOnSlave + "/" + dwMeasPlaceNumberOnSlave);

			m_settings.CanID = iCanIdMaster;
		}

		/// <summary>
		/// Reads the slave folder by number, sets the driver timeout to 5000, then writes the slave
		/// folder back with the master folder's data copied into it.
		/// </summary>
		private void SynchronizeFolders(LocationDescr2010 locMaster, uint dwFolderNumberSlave)
		{
			FOLDERINFO folderInfoSlave = new FOLDERINFO();
			int iResult = DriverObbera350_2010.OBBERA350SPI_GetFolder(m_settings.DeviceID, dwFolderNumberSlave, ref folderInfoSlave);
			Helper2010.HandleError(iResult, "GetFolder", m_settings.Device);
			DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 5000);

			iResult = DriverObbera350_2010.OBBERA350SPI_SetFolder(m_settings.DeviceID, locMaster.CopyToFolder(folderInfoSlave));
			Helper2010.HandleError(iResult, "SetFolder", m_settings.Device);
		}

		/// <summary>
		/// Both CAN ids must be registered in Messboxes, and both boxes must be of the winter
		/// device type.
		/// </summary>
		private void AllowOnlyExistingBoxes(int iCanIdMaster, int iCanIdSlave)
		{
			Demand.That(this.m_settings.Messboxes.ContainsKey(iCanIdMaster), "Box with CAN id " + iCanIdMaster + " found");
			Demand.That(this.m_settings.Messboxes.ContainsKey(iCanIdSlave), "Box with CAN id " + iCanIdSlave + " found");
			Demand.That(this.m_settings.Messboxes[iCanIdMaster].DeviceType, "type of device #" + iCanIdMaster).IsEqualTo(DeviceType.Obbera350Winter);
			Demand.That(this.m_settings.Messboxes[iCanIdSlave].DeviceType, "type of device #" + iCanIdSlave).IsEqualTo(DeviceType.Obbera350Winter);
		}

		/// <summary>
		/// Builds the record stored on one box to describe its partner: the role, the serial number
		/// of the box at iThisCanId, and that box's protocol position. A serial that does not parse
		/// as an unsigned 32-bit number is logged, and TryParse then leaves dwSerialNumber at zero.
		/// </summary>
		private TPROTOEXTRA_BEFOREAFTERCAT ExtraDataOtherBox(BeforeAfterCat thisBeforeAfter, int iThisCanId, FILEPOSINFO thisProtPosition)
		{
			TPROTOEXTRA_BEFOREAFTERCAT protextra = new TPROTOEXTRA_BEFOREAFTERCAT();
			protextra.byBeforeAfterCat = (byte)thisBeforeAfter;
			if (!UInt32.TryParse(m_settings.Messboxes[iThisCanId].SerialNumber, out protextra.dwSerialNumber))
			{
				m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "serial number could not be parsed: " + m_settings.Messboxes[iThisCanId].SerialNumber);
			}
			protextra.protoID = thisProtPosition;

			m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "extradata: before" + (BeforeAfterCat)protextra.byBeforeAfterCat + " serial: " + protextra.dwSerialNumber + " prot nr: " + protextra.protoID.dwProtNr);
			return protextra;
		}

		/// <summary>
		/// Finds the protocol created by activating program iProgramIndex on the box that CanID
		/// selects. Protocol headers of the active measplace are listed once before setting Active
		/// and again 300 ms after it; an ID found only in the second list is the new protocol. If
		/// several IDs are new, the last one in the list wins, and if none is new an error is
		/// raised.
		/// </summary>
		private FILEPOSINFO GetProtocolLocationAfterActivation(int iProgramIndex)
		{
			FILEPOSINFO thisLocationProt = m_settings.GetActiveMeasPlace();

			IList<Protocol> protocols1 = m_storage.GetProtocolHeaders(new LocationDescr2010(new LocationDescr(), thisLocationProt.dwFolderNr, thisLocationProt.dwMeasPlaceNr));
			m_measprog.Active = iProgramIndex;
			Thread.Sleep(300);
			IList<Protocol> protocols2 = m_storage.GetProtocolHeaders(new LocationDescr2010(new LocationDescr(), thisLocationProt.dwFolderNr, thisLocationProt.dwMeasPlaceNr));
			FILEPOSINFO protPosition = new FILEPOSINFO();

			bool bFoundNewProtocol = false;
			foreach (Protocol prot2 in protocols2)
			{
				bool bIsKnown = false;
				foreach (Protocol prot1 in protocols1)
				{
					if (prot1.ID == prot2.ID)
					{
						bIsKnown = true;
						break;
					}
				}
				if (!bIsKnown)
				{
					// The protocol ID holds a ProtPosInfo, whose file position identifies where
					// the protocol is stored.
					protPosition = ((ProtPosInfo)prot2.ID).FilePos;
					bFoundNewProtocol = true;
				}
			}

			if (!bFoundNewProtocol)
			{
				m_settings.Device.ThrowError(DeviceError.MielisseClientCorruptStruct, "no new protocol found");
			}
			else
			{
				m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "new procotol was created at " + protPosition.dwFolderNr + "/" + protPosition.dwMeasPlaceNr + "/" + protPosition.dwProtNr);
			}
			return protPosition;
		}

		/// <summary>
		/// Writes the master's user views to the slave only when they differ. Example: three views
		/// on each box with all pairs equal means nothing is written; three against four means the
		/// views are written without comparing any elements. Returns with CanID on the master.
		/// </summary>
		public void SynchronizeUserViews(int iCanIdMaster, int iCanIdSlave)
		{
			m_settings.CheckConnection();
			AllowOnlyExistingBoxes(iCanIdMaster, iCanIdSlave);

			m_settings.CanID = iCanIdMaster;
			UserView350[] displayScreensMaster = m_config.UserView;

			m_settings.CanID = iCanIdSlave;
			UserView350[] displayScreensSlave = m_config.UserView;
			bool bSame = (displayScreensMaster.Length == displayScreensSlave.Length);
			if (bSame)
			{
				for (int i = 0; i < displayScreensSlave.Length; i++)
				{
					// The comparison is by position, so the same views in a different order count
					// as different.
					if (!displayScreensMaster[i].Equals(displayScreensSlave[i]))
					{
						bSame = false;
						break;
					}
				}
			}
			m_settings.Device.OnLogMessage(LogType.Messagebox, 0, "user views equal: " + bSame);
			if (!bSame)
			{
				m_config.UserView = displayScreensMaster;
			}

			m_settings.CanID = iCanIdMaster;
		}

		/// <summary>
		/// The partner is found from this box's active protocol record before either start. The
		/// finally block restores CanID even if the partner's start throws.
		/// </summary>
		private void StartBoth()
		{
			int thisCanID = m_settings.CanID;
			int otherCanID = this.GetCanIdOfOtherBox();

			// first seems to be reliable way to have both start in sync, reduces time delay significantly
			this.m_measprog.SetActiveAction(ProgAction350.Start);
			try
			{
				m_settings.CanID = otherCanID;
				this.m_measprog.SetActiveAction(ProgAction350.Start);
			}
			finally
			{
				m_settings.CanID = thisCanID;
			}
		}

		/// <summary>
		/// Reads the partner record from this box's active protocol extras, formats its serial
		/// number, and scans every registered box for a match. If several boxes match, the last one
		/// wins. No match leaves -1, and StartingBeforeAfterCatFailed is raised.
		/// </summary>
		private int GetCanIdOfOtherBox()
		{
			m_settings.Device.OnLogMessage(LogType.Verbose, 0, "Trying to retrieve other box ID");
			int otherBoxCanID = -1;
			FILEPOSINFOEXTRA extraElement = this.GetActiveElements();

			ExtraData extra = new ExtraData(m_settings);
			TPROTOEXTRA_BEFOREAFTERCAT protExtraThis = extra.GetMarshalled<TPROTOEXTRA_BEFOREAFTERCAT>(E_MEMEXTRAID.OTHERBOX_INFO, this.m_storage.TryGetTMemProt(extraElement));
			string serNo = m_settings.Device.FormatSerialNumber(protExtraThis.dwSerialNumber);

			foreach (Messbox box in m_settings.Messboxes.Values)
			{
				if (box.SerialNumber == serNo)
				{
					otherBoxCanID = box.CanID;
				}
			}
			m_settings.Device.OnLogMessage(LogType.Verbose, 0, "other box was " + otherBoxCanID);

			if (otherBoxCanID == -1)
			{
				m_settings.Device.ThrowError(DeviceError.StartingBeforeAfterCatFailed);
			}
			return otherBoxCanID;
		}

		/// <summary>
		/// Only stFilePosInfo is filled by the driver; the other fields keep their defaults.
		/// </summary>
		private FILEPOSINFOEXTRA GetActiveElements()
		{
			FILEPOSINFOEXTRA extraElement = new FILEPOSINFOEXTRA();
			int iResult = DriverObbera350_2010.OBBERA350SPI_GetActiveElements(m_settings.DeviceID, ref extraElement.stFilePosInfo);
			Helper2010.HandleError(iResult, "GetActiveElements", m_settings.Device);
			return extraElement;
		}

		/// <summary>
		/// The partner is looked up first, before this box's program is stopped and deactivated.
		/// This box is then stopped, given three seconds, and marked inactive. The partner gets the
		/// same steps only if it still shows an active program. CanID is restored in finally.
		/// </summary>
		private void StopBoth()
		{
			int thisCanID = m_settings.CanID;
			int otherCanID = this.GetCanIdOfOtherBox();

			this.m_measprog.SetActiveAction(ProgAction350.Stop);
			Thread.Sleep(3000);
			this.m_measprog.Active = Constants350.INACTIVE_MEASPROG_ID;
			try
			{
				m_settings.CanID = otherCanID;
				if (this.m_measprog.Active != Constants350.INACTIVE_MEASPROG_ID)
				{
					this.m_measprog.SetActiveAction(ProgAction350.Stop);
					Thread.Sleep(3000);
					this.m_measprog.Active = Constants350.INACTIVE_MEASPROG_ID;
				}
			}
			finally
			{
				m_settings.CanID = thisCanID;
			}
		}

		/// <summary>
		/// Accepts only Start and Stop; any other action raises InvalidArgument.
		/// </summary>
		public void SetAction(ProgAction350 action)
		{
			switch (action)
			{
				case ProgAction350.Start:
					this.StartBoth();
					break;
				
				case ProgAction350.Stop:
					this.StopBoth();
					break;

				default:
					m_settings.Device.ThrowError(DeviceError.InvalidArgument);
					break;
			}
		}

		/// <summary>
		/// Returns true only when this box's active protocol has a partner record whose serial maps
		/// to a CAN id present in Messboxes. A DeviceException while reading the record is logged
		/// and gives false. Connection and device-type errors are raised before the try, so they
		/// reach the caller.
		/// </summary>
		internal bool CanBeStarted()
		{
			ExtraData extra = new ExtraData(m_settings);
			this.m_settings.CheckConnection();
			if (m_settings.DeviceType != DeviceType.Obbera350Winter)
			{
				m_settings.Device.ThrowError(DeviceError.InvalidConfiguration);
			}

			this.m_settings.Device.OnLogMessage(LogType.Verbose, 0, "Checking state of before after cat program");
			bool result = false;
			try
			{
				lock (this.m_settings.Device)
				{
					FILEPOSINFOEXTRA extraElement = this.GetActiveElements();
					TMEMPROT memThisMeas = m_storage.TryGetTMemProt(extraElement);

					TPROTOEXTRA_BEFOREAFTERCAT protExtraThis = extra.GetMarshalled<TPROTOEXTRA_BEFOREAFTERCAT>(E_MEMEXTRAID.OTHERBOX_INFO, memThisMeas);
					int iCanIdOfOtherBox = this.m_settings.GetCanIdFromSerialNumber(m_settings.Device.FormatSerialNumber(protExtraThis.dwSerialNumber));
					m_settings.Device.OnLogMessage(LogType.Verbose, 0, "Serial number and bus adress of other box found: " + protExtraThis.dwSerialNumber + "/" + iCanIdOfOtherBox);
					if (m_settings.Messboxes.Keys.Contains(iCanIdOfOtherBox))
					{
						m_settings.Device.OnLogMessage(LogType.Verbose, 0, "CAN id exists, starting before after cat is possible");
						result = true;
					}
				}
			}
			catch (DeviceException de)
			{
				m_settings.Device.OnLogMessage(LogType.Error, 0, "Error while retrieving extra data (otherboxinfo):" + de.Message);
			}

			
			return result;
		}
	}
}

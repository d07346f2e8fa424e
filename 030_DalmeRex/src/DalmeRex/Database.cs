/*
 * Declares the shared enumerations and a small struct used by the data layer: database kinds,
 * error outcomes, backup kinds, fuel kinds and the rules for settling synchronisation conflicts.
 * Several members are aliases that share another member's value, so they compare equal and cannot
 * be used as separate case labels in one switch.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;
using SydaTia;
using SydaTia.Log;

namespace DalmeRex {
	#region Enumerations
	// types of databases
	public enum DatabaseType {
		JET,
		SQLServer
	}
	// basic error conditions
	public enum DatabaseError {
		NoError,
		NotConnected,
		AlreadyConnected,
		CannotOpen,
		DuplicateKey,
		MaxRowsInDemo,
		GeneralError,
		FileError,
		ForeignKey,
		NoAdminRights,
		ErrowSpecialChars,
		MANDATORY_FIELDS,
		NEW_ID,
		WRONG_HIERARCHY,
		/// <summary>
		/// Every name on this line equals NoError (0), and each following alias line maps to the
		/// named member's value; members added above shift the implicit numbers of all later ones.
		/// </summary>
		OK = NoError, None = NoError, NONE = NoError, NO_ERROR = NoError, NoErrow = NoError, EOk = NoError, Successful = NoError, JobCompleted = NoError,
		Duplicate = DuplicateKey, DuplicateData = DuplicateKey, Exists = DuplicateKey, ALREADY_EXISTS = DuplicateKey, ENTRY_EXIST = DuplicateKey, ErrowDuplicateCustomer = DuplicateKey,
		DBError = GeneralError, SQL_ERROR = GeneralError, FailureWithoutError = GeneralError,
		DiskFull = FileError, CUSTOMER_EXIST = ForeignKey
	}
	// the type of backup requested
	internal enum BackupType {
		Full,
		Incremental,
		None
	}
	// Types of fuel for burners
	public enum FuelType {
		Unknown,
		Solid,
		Oil,
		Gas,
		Wood = Solid
	}
	#endregion
	
	#region Structs for obbera 350 connections
	// struct to manage all possible obbera 350 connections
	public struct Obbera350Connection {
		public Obbera350ConnectionType Type;
		public int Port;
		public int Address;
	}
	#endregion
	
	// Constants for synchronisation
	public enum SyncConflict {
		PDA,
		PC,
		Time,
		Master = PC,
		Slave = PDA,
		HigherTime = Time
	}

}

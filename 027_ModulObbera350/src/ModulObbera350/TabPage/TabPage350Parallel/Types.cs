/*
 * Declares the shared vocabulary for the parallel tab page code: the phase, CO sensor,
 * finish-condition and log-level enums, plus two event delegate types for protocol entries and new
 * actual values. Every enum member has an explicit integer value.
 */
using System.Windows.Forms;

using Obbera.UI.Controls;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
	#region Enums

	
	/// <summary>Welche Phase ist gerade aktiv?</summary>
	public enum ParallelPhases
	{
		/// <summary>Messen</summary>
		Measuring1			= 0,
		
		/// <summary>Nullen 1</summary>
		Zeroing1			= 1,
		
		/// <summary>Restart1</summary>
		Restart1			= 2,
		
		/// <summary>Vergleich 1</summary>
		Compare1			= 3,
		
		/// <summary>Messen 2</summary>
		Measuring2			= 4,
		
		/// <summary>Nullen 2</summary>
		Zeroing2			= 5,
		
		/// <summary>Restart2</summary>
		Restart2			= 6,
		
		/// <summary>Vergleich 2</summary>
		Compare2			= 7,

		/// <summary>Erstes Nullen</summary>
		InitialZeroing      = 99

	}
	/// <summary>
	/// Declaration order does not match numeric order: Low (500) comes after Standard (10000), so
	/// sorting or comparing by value reverses them.
	/// </summary>
	public enum COSensor
	{
		None				= 0,
		
		Standard			= 10000,
		
		Low					= 500
	}
	
	/// <summary>
	/// Without an access modifier, this enum is internal to the assembly, unlike the two public
	/// enums above.
	/// </summary>
	enum FinishCondition
	{
		Duration		= 0,
		Zeroing1Finished = 1,
		Zeroing2Finished = 2,
		Immediate		= 3
	}

	
	enum LogState
	{
		Information				= 0,
		Warning					= 1,
		Error					= 2
	}
	
	#endregion

	#region Events

	/// <summary>
	/// This handler and the one below are internal delegates, so only this assembly can declare
	/// events with them.
	/// </summary>
	delegate void ProtocolEventHandler(object sender, ProtocolEventArgs e);

	
	delegate void NewActualValueEventHandler(object sender, NewActualValueEventArgs e);
	#endregion
}

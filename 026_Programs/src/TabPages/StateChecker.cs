using ElnoRex.Obbera330General;

namespace Obbera.Modul.Obbera330
{
	/// <summary>
	/// Member order sets the underlying values, with Off as 0; inserting a member shifts all later
	/// ones.
	/// </summary>
	internal enum State
	{
		Off,			// Device is off
		PowerDown,		// device is power down
		InvalidState,	// can't this state
		Active,			//  active instrument
		NotSupported,	// The current value for the start limit is
						// not supported by the used instrument
		Charging		// Needed to check the instrument after charging
	}
}

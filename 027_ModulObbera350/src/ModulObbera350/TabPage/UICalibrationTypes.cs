namespace ElnoRex.Obbera350
{
	/// <summary>Art der Kalibrierung</summary>
	public enum UICalibrationMode
	{
		/// <summary>Nullpunkt</summary>
		Zero				= 0,
		
		/// <summary>Steigung</summary>
		Gradient			= 1
	}
	
	/// <summary>Schritt der Kalibrierung</summary>
	public enum UICalibrationState
	{
		/// <summary>
		/// Values rise by one in listed order, from 0 to 5.
		/// </summary>
		Beginning				= 0,
		WaitingForFilterOrGas	= 1,
		SettingGas				= 2,
		Stabilization			= 3,
		Measurement				= 4,
		Aplliance				= 5
	}
}

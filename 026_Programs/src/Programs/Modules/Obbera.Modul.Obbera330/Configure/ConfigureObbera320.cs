using System;
using System.Drawing;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera330General;
using ElnoRex.Obbera330Factory;

namespace Obbera.Modul.Obbera330
{
	/// <summary>
	/// ConfigureObbera320 implement a modul to configure 320 instruments
	/// </summary>
	public class ConfigureObbera320 : ConfigureObbera330
	{
		#region Member
		// Config Program Type
		private ProgramType _programType;

		#endregion // Member

		#region Construction

		public ConfigureObbera320()
		{
		}

		#endregion // Construction

		#region Interface
		/// <summary>
		/// Check if the modul show application
		/// </summary>
		override public Boolean ShowModul( ProgramType programType, UserRights userRights, Config config )
		{
			// GetName reads this value, so it returns an empty string until ShowModul has been
			// called with tmh.
			_programType = programType;
			if ( programType == ProgramType.tmh ) 
			{
				// The module is shown only for tmh, with the 320 config flag set and the Config
				// right present; every other case returns false.
				if ( !config.IsObbera320 )
					return false;
				if ( ( userRights & UserRights.Config ) == UserRights.Config )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the Category string for the modul
		/// </summary>
		/// <returns></returns>
		override public String GetCategory()
		{
			return Localize.GetText( m_rm , "CategoryObbera320");
		}

		/// <summary>
		/// Gets the Name string for the modul
		/// </summary>
		/// <returns></returns>
		override public String GetName()
		{
			String text = String.Empty;
			// Check the Prog Type and Base Intsrument type
			switch( _programType )
			{
				// Any program type other than tmh leaves the name empty.
				case ProgramType.tmh: 
					text = Localize.GetText( m_rm , "NameConfigure320");
					break;
			}
			return text;
		}

		/// <summary>
		/// Gets the index of the modul
		/// </summary>
		/// <returns></returns>
		override public Int32 GetIndex()
		{
			return 3163;
		}

		/// <summary>
		/// Returns the bitmap for in the selector bar
		/// </summary>
		/// <returns></returns>
		public override Bitmap GetBitmap()
		{
			return (Bitmap) m_rm.GetObject("Obbera320Configure");
		}

		/// <summary>
		/// Test if object is Obbera320
		/// </summary>
		/// <returns></returns>
		protected override Boolean IsConnectionAllowed()
		{
			// Only connect if Obbera320
			return ( (Int32) m_device.DeviceType == 320 );
		}

		/// <summary>
		/// Returns the instrument for the right type when 
		/// no base instrument
		/// </summary>
		/// <returns></returns>
		protected override Obbera330General CreateDevice(Config config)
		{
			// A missing "Obbera320.Connection" entry falls back to "0"; a stored non-numeric value
			// makes Convert.ToInt32 throw FormatException.
			Obbera320Connection con = (Obbera320Connection) Convert.ToInt32( config.getValue( "Obbera320.Connection", "0" ) );
			return FactoryObbera320.CreateInstance(m_programType, con, config.LogCommunication, 0 );
		}
		#endregion // Interface
	}
}

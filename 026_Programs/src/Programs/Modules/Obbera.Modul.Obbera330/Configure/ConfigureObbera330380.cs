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
	/// ConfigureObbera330380 implement a modul to configure 330 instruments
	/// </summary>
	public class ConfigureObbera330380 : ConfigureObbera330
	{
		#region Construction

		public ConfigureObbera330380()
		{
		}

		#endregion // Construction

		#region Interface
		/// <summary>
		/// Check if the modul show application
		/// </summary>
		override public Boolean ShowModul( ProgramType programType, UserRights userRights, Config config )
		{
			// All four conditions must hold; because && short-circuits, ShowModulParent runs only
			// for tmh with both 330-380 config flags set.
			return ( programType == ProgramType.tmh ) &&
				( config.IsObbera330_380_Allowed ) &&
				( config.IsObbera330_380 ) &&
				( ShowModulParent( programType, userRights, config ) );
		}

		/// <summary>
		/// Gets the Category string for the modul
		/// </summary>
		/// <returns></returns>
		override public String GetCategory()
		{
			return Localize.GetText( m_rm , "CategoryObbera330380");
		}

		/// <summary>
		/// Gets the index of the modul
		/// </summary>
		/// <returns></returns>
		override public Int32 GetIndex()
		{
			return 3384;
		}

		/// <summary>
		/// Returns the bitmap for in the selector bar
		/// </summary>
		/// <returns></returns>
		public override Bitmap GetBitmap()
		{
			return (Bitmap) m_rm.GetObject("Obbera330380Configure");
		}

		/// <summary>
		/// 330-3 now supports particle measurement.
		/// </summary>
		/// <returns></returns>
		public override Boolean UsesParticleMeasurement
		{
			// This overrides the base value, so this module always reports particle measurement.
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The connection rule is the base rule unchanged.
		/// </summary>
		protected override Boolean IsConnectionAllowed()
		{
			// Check for 330-3 or 350-2/-3 instrument
			return base.IsConnectionAllowed();
		}
		#endregion // Interface
	}
}

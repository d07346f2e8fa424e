using ElnoRex;
using ElnoRex.Obbera350;
using DalmeRex;
using Obbera.UI.Controls;
using System.Resources;
using BrateVan;
using Obbera.Modul;
using System.Security.Principal;
using System.Windows.Forms;
using Infragistics.Documents.Excel;


namespace Obbera.Modul.Obbera350
{
	/// <summary>
	/// Definiert den Event-Handler für die MessboxChangedEvents
	/// </summary>
	public delegate void MessboxChangedEventHandler(object sender, MessboxChangedEventArgs e);

	/// <summary>
	/// Definiert den Event-Handler für die DeviceNameChangedEvents
	/// </summary>
	public delegate void DeviceNameChangedEventHandler(object sender, DeviceNameChangedEventArgs e);
	

}

using ElnoRex;
using ElnoRex.Obbera350;
using DalmeRex;
using Obbera.UI.Controls;
using System.Resources;
using BrateVan.Datasource;
using BrateVan;
using Obbera.Modul;
using System.Security.Principal;
using ElnoRex.Feature;
using ElnoRex.Obbera350.Exceptions;
using System.Windows.Forms;
using Obbera.Log.Enum;
using Infragistics.Documents.Excel;

using Obbera.Modul.Exception;
using Obbera.Common.Enums;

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

using System;

using ObberaUI = Obbera.UI;

namespace Obbera.Modul.Obbera350.TabPages
{
	/// <summary>
	/// Verwaltung der Musterkonfigurationsseite.
	/// </summary>
	internal abstract class TabPageConfig : Infragistics.Win.UltraWinTabControl.UltraTab
	{
		#region Attribute

		private bool m_bIsUpdating;

		#endregion

		#region Öffentliche Methoden

		/// <summary>
		/// Initialisierung der Konfigurationsseite
		/// </summary>
		public abstract void Init ();

		#endregion
	
		#region Öffentliche Eigenschaften

		/// <summary>
		/// Zugriff auf das Gerät
		/// </summary>
		public virtual ElnoRex.Obbera350.Obbera350 Device
		{
			// The base Device getter always returns null and the setter discards the value, so a
			// page that needs the device must override both.
			get { return null; }
			set {;}
		}
		
		/// <summary>
		/// Gibt an, ob die Seite ein Gerät darstellt oder nicht 
		/// </summary>
		public virtual bool IsDevice
		{
			// Defaults to false. Only pages that represent a device override this to return true.
			get { return false; }
		}

		/// <summary>
		/// Gibt an, ob das Gerät verbunden ist.
		/// </summary>
		public virtual bool Connected
		{
			// The base class ignores the value, so pages whose content does not depend on the
			// connection need not override this.
			set {;}
		}
		
		/// <summary>
		/// Gibt an, ob die Seite gerade ausgelesen wird.
		/// </summary>
		public virtual bool IsUpdating
		{
			// This is a plain flag with no side effect. Derived pages read it to skip reading from
			// the device while an update is running.
			get  { return m_bIsUpdating; }
			set  { m_bIsUpdating = value; }
		}

		#endregion

		#region Öffentliche Events

		/// <summary>
		/// Wird ausgelöst wenn die Werte auf der Seite geändert wurden.
		/// </summary>
		public virtual event EventHandler ValuesChanged = null;

		/// <summary>
		/// Wird ausgelöst wenn die ausgewählte Messstelle geändert wurde.
		/// </summary>
		public virtual event MessboxChangedEventHandler MessboxChanged = null;
		
		/// <summary>
		/// Wird ausgelöst wenn der Name einer Messstelle geändert wurde.
		/// </summary>
		public virtual event DeviceNameChangedEventHandler DeviceNameChanged = null;

		#endregion
		
		#region Geschützte Methoden

		/// <summary>
		/// Nachrichtenweiterleitung
		/// </summary>
		protected virtual void OnValuesChanged ()
		{
			// The check is needed because the events start as null, and raising one with no
			// subscriber would throw.
			if (ValuesChanged != null)
			{
				ValuesChanged (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Nachrichtenweiterleitung
		/// </summary>
		protected virtual void OnMessboxChanged (ElnoRex.Obbera350.Messbox messbox)
		{
			if (MessboxChanged != null)
			{
				// messbox may be null. TabPageBus passes null when no single row is selected.
				MessboxChanged (this, new MessboxChangedEventArgs (messbox));
			}
		}

		/// <summary>
		/// Nachrichtenweiterleitung
		/// </summary>
		protected virtual void OnDeviceNameChanged (int CanID, string Name)
		{
			if (DeviceNameChanged != null)
			{
				DeviceNameChanged (this, new DeviceNameChangedEventArgs (CanID, Name));
			}
		}

		#endregion
		
		#region Öffentliche Methoden
		
		/// <summary>
		/// Gibt an, ob die Seite die aktuelle Messstelle unterstützt, wenn nicht wird dies
		/// in der Mitteilung klar gestellt.
		/// </summary>
		/// <param name="messbox">Aktuelle Messstelle</param>
		public virtual void SetActualMessbox (ElnoRex.Obbera350.Messbox messbox)
		{
		}
		
		/// <summary>
		/// Änderung des Gerätenamens anzeigen
		/// </summary>
		/// <param name="CanID">Messstelle</param>
		/// <param name="Name">Gerätename</param>
		public virtual void ChangeDeviceName (int CanID, string Name)
		{
		}

		/// <summary>
		/// Musterkonfiguration ins Gerät übernehmen
		/// </summary>
		/// <returns>True wenn kein Fehler aufgtreten ist.</returns>
		public virtual bool Apply ()
		{
			// By default the page reports success, so pages that write nothing never block
			// applying.
			return true;
		}

		#endregion
	}
}

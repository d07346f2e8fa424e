#region ================================== USINGs ==================================
using SydaTia;
using DalmeRex;
using ElnoRex;
using Infragistics.Win.UltraWinTabControl;
using ElnoRex.Obbera560;
using System;
using System.Resources;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using System.Windows.Forms;
using System.Drawing;
#endregion

namespace Obbera.Modul.Obbera560.TabPages
{
	/// <summary>
	/// Tab PrintText
	/// </summary>
	internal class TabPagePrintText : TabPageConfig
	{
		private ResourceManager m_rm;
		private Database m_database;
		private ElnoRex.Obbera560.Obbera560 m_device;

		private TButtonX m_buttonOwner;
		private TEntryMask m_entryPrint;

		private bool m_bConnected;

		public TabPagePrintText(ResourceManager rm, Database database)
		{
			// Parameter

			m_rm = rm;
			m_database = database;
			// Starts true, so the first selection of this tab reads from the device unless
			// Connected was set to false before.
			m_bConnected = true;
			
			// Titel festlegen
			Text = Localize.GetText(m_rm, "Tab.PrintText.Text");
		}

		/// <summary>
		/// Seite erstellen
		/// </summary>
		public override void Init()
		{
			// Eigentümer-Button
			m_buttonOwner = new TButtonX(m_rm, "Owner");
			// The Enabled state of this button also marks "data already read":
			// OnSelectedTabChanged only reads while it is disabled.
			m_buttonOwner.Enabled = false;
			m_buttonOwner.Click += new EventHandler(OnButtonOwnerClicked);
			TabPage.Controls.Add(m_buttonOwner);

			// Textzeilen
			m_entryPrint = new TEntryMask();
			m_entryPrint.Hide();
			TabPage.Controls.Add(m_entryPrint);
					
			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
			TabPage.Resize += new System.EventHandler(OnResizePage);
			OnResizePage(this, EventArgs.Empty);
		}

		/// <summary>
		/// Setzt die zu bearbeitenden Geräteobjekte.
		/// </summary>
		public override ElnoRex.Obbera560.Obbera560 Device
		{
			get
			{
				return m_device;
			}
			set
			{
				m_device = value;
			}
		}
		
		/// <summary>
		/// Connect-Flag setzen
		/// </summary>
		public override bool Connected
		{
			set
			{
				m_bConnected = value;
				
				if (!value) // ausschalten
				{
					m_entryPrint.Clear();
					m_entryPrint.Hide();
					m_buttonOwner.Enabled = false;
				}
				else
				{
					// When not visible, the read is deferred until the next tab selection.
					if (Selected)
					{
						ReadActualData();
					}
				}
			}
		}
		
		/// <summary>
		/// Formatierung der Seite beim Resize
		/// </summary>
		private void OnResizePage(object sender, EventArgs e)
		{
			// Anzeigegröße anpassen
			m_entryPrint.Location = new Point(10, 20);
			m_buttonOwner.Location = new Point(10, TabPage.Height - 10 - m_buttonOwner.Height);
		}
		
		/// <summary>
		/// PrintText vom Gerät lesen
		/// </summary>
		private void ReadActualData()
		{
			try
			{
				int lineCount = m_device.GetPrintTextNumber();
							
				// With no lines the page stays hidden and the owner button disabled, so the next
				// selection tries again.
				if (lineCount < 1)
				{
					Error.showError(m_rm, 24015);
					return;
				}
				
				// PrintText-Eingabezeilen aufbauen
				m_entryPrint.Clear();
				m_entryPrint.Show();
				
				FieldList fields = new FieldList();

				for (int i = 0; i < lineCount; i++)
				{
					string labelFormat = m_rm.GetString("Label.Line.Text");
					int number = i + 1;

					// Textzeile
					fields.AddField(number.ToString(), m_device.GetPrintText(i));

					if (i < lineCount - 1)
					{
						m_entryPrint.AddLineText(labelFormat + " " + number.ToString(), number.ToString(), 200, 24);
					}
					else
					{
						m_entryPrint.AddLineText(m_rm.GetString("Label.Footer.Text"), number.ToString(), 200, 24);
					}
				}
					
				// Daten in Felder füllen
				m_entryPrint.Fill(fields);

				// Änderungs-Handler setzen
				m_entryPrint.TextChanged += new EventHandler(OnTextChanged);
				
				// Eigentümer-Button aktivieren
				m_buttonOwner.Enabled = true;
			
				// Cursor in die erste Zeile setzen
				m_entryPrint.Focus();
			}
			catch (DeviceException ex)
			{
				Error.showErrorText(m_rm, 24016, ex.Message);
			}
		}
				
		/// <summary>
		/// Eigentümer-Button geklickt
		/// </summary>
		private void OnButtonOwnerClicked(object sender, EventArgs e)
		{
			Config config = new Config(m_database);
			FieldList fields = new FieldList();

			// Owner data goes to the fields named "1" to "4".
			fields.AddField("1", config.OwnerCompany);
			fields.AddField("2", config.OwnerStreet);
			fields.AddField("3", config.OwnerCity);
			fields.AddField("4", config.OwnerHomepage);
		
			m_entryPrint.Fill(fields);
		}
		
		/// <summary>
		/// Alle Zeilen in's Gerät schreiben
		/// </summary>
		public override bool Apply()
		{
			bool bOK = true;
			FieldList fields = new FieldList();

			// Werte aus Masken in Felder kopieren
			m_entryPrint.Read(fields);
				
			try
			{
				for (int i = 0; i < fields.Count; i++)
				{
					// Zeilennummer
					string str = fields.GetFieldName(i);
					
					m_device.SetPrintText(Convert.ToInt32(str) - 1, fields.GetField(i));
				}
			}
			catch (DeviceException ex)
			{
				// A DeviceException stops the loop; lines before it have already been written to
				// the device.
				bOK = false;
				Error.showErrorText(m_rm, 24017, ex.Message);
			}

			return bOK;
		}
		
		/// <summary>
		/// EventHandler bei einer Änderung der Daten
		/// </summary>
		private void OnTextChanged(object sender, EventArgs e)
		{
			OnValuesChanged();
		}

		/// <summary>
		/// EventHandler beim Wechsel der Seite
		/// </summary>
		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
		   if (e.Tab == this) // selektiert
		   {
				// A disconnect disables the owner button again, so the first selection after a
				// reconnect reads fresh data.
				if ( m_bConnected 
				  && !m_buttonOwner.Enabled) // und noch nicht initialisert
				{
					ReadActualData();
			   }
			}
		}
	}
} // namespace Obbera.Modul.Obbera560.TabPages

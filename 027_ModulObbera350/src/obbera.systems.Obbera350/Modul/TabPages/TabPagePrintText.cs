/*
 * Shows and edits the printer text lines stored on a connected Obbera350 measuring box, for the
 * MXL and S device types only. Connecting or handing over a new messbox calls ReadActualData. It
 * sets the device CAN id from the messbox, asks how many print lines the box holds, and builds one
 * entry line per text. Apply writes every line back by index. The owner button overwrites the
 * first four lines with owner data from the database configuration. It stays disabled until a read
 * succeeds, and the tab switch handler uses that to decide whether to read again.
 */
#region

using System;
using Base = SydaTia;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

#endregion

namespace Obbera.Modul.Obbera350.TabPages {
	/// <summary>
	/// Konfiguration für die Druckersteuerung
	/// </summary>
	internal class TabPagePrintText : TabPageConfig {
		private ResourceManager			m_rm;
		private Database				m_database;
		private ElnoRex.Obbera350.Obbera350			m_device;
		private TInfoBox				m_infoBox;
		private bool					m_bConnected;
		private Messbox					m_messbox;
		private TButtonX				m_buttonOwner;
		private TEntryMask				m_entryPrint;
		/// <summary>
		/// Set while ReadActualData fills the mask, so that OnTextChanged does not report loaded
		/// device text as a user change.
		/// </summary>
		private bool					m_bFillingText;

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="rm">Resource-Manager für die Sprachunterstützung</param>
		/// <param name="database">Datenbank</param>
		public TabPagePrintText(ResourceManager rm, Database database){
			m_rm = rm;
			m_database = database;
			m_messbox = null;
			m_bFillingText = false;
			this.Text = Base.Localize.GetText(m_rm, "Tab.PrintText.Text");
		}

		/// <summary>
		/// Initialisierung
		/// </summary>
		public override void Init() {
			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
			TabPage.AutoScroll = true;

			// Info-Box für die Meldung das das Gerät diese Einstellung nicht unterstützt
			m_infoBox = new TInfoBox();
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			m_infoBox.Top = 10;
			m_infoBox.Text = Base.Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
			m_infoBox.Hide();
			TabPage.Controls.Add(m_infoBox);

			m_buttonOwner = new TButtonX(m_rm, "Owner");
			m_buttonOwner.Enabled = false;
			m_buttonOwner.Click += new EventHandler(this.OnButtonOwnerClicked);
			TabPage.Controls.Add(m_buttonOwner);

			m_entryPrint = new TEntryMask();
			m_entryPrint.Hide();
			m_entryPrint.TextChanged += new EventHandler(this.OnTextChanged);
			TabPage.Controls.Add(m_entryPrint);

			TabPage.Resize += new EventHandler(OnResizePage);
			m_bConnected = false;
		}

		/// <summary>
		/// Die Fenstergröße ist geändert worden.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnResizePage(object sender, System.EventArgs e){
			m_infoBox.Width = TabPage.Width - 30;
			m_entryPrint.Location = new System.Drawing.Point(10, 20);
			// Keeps the owner button pinned to the bottom edge, 10 pixels above it.
			m_buttonOwner.Location = new System.Drawing.Point(10, TabPage.Height - 10 - m_buttonOwner.Height);
		}

		/// <summary>
		/// Messgerät wird gesetzt
		/// </summary>
		public override ElnoRex.Obbera350.Obbera350 Device {
			get {
				return m_device;
			}
			set {
				m_device = value;
			}
		}

		/// <summary>
		/// Anzeige erfolgt bei Verbindung
		/// </summary>
		public override bool Connected {
			set {
				m_bConnected = value;
				// Every change of the connection state reloads the page, which also hides it or
				// clears the mask when disconnected.
				ReadActualData();
			}
		}

		/// <summary>
		/// Messbox setzen
		/// </summary>
		/// <param name="messbox">Messbox mit den aktuellen Daten.</param>
		public override void SetActualMessbox(ElnoRex.Obbera350.Messbox messbox) {
			m_messbox = messbox;
			ReadActualData();
		}

		/// <summary>
		/// Konfiguration einlesen
		/// </summary>
		private void ReadActualData() {
			if (m_messbox != null && m_bConnected) {
				switch (m_messbox.DeviceType) {
					case ElnoRex.DeviceType.Obbera350_MXL:
					case ElnoRex.DeviceType.Obbera350_S:
						Visible = true;
						break;
					default:
						Visible = false;
						break;
				}
			} else {
				Visible = false;
			}
			// Without a connection or messbox nothing can be read, so the mask is emptied and the
			// owner button locked.
			if (!m_bConnected || m_messbox == null) {
				m_entryPrint.Clear();
				m_buttonOwner.Enabled = false;
				return;
			}
			try {
				m_device.CanID = m_messbox.CanID;
				int nNumber = m_device.GetPrintTextNumber();
				// A count below 1 means the box has no printable text, so the not-supported info
				// box replaces the mask.
				if (nNumber < 1) {
					m_entryPrint.Hide();
					m_infoBox.Show();
				} else {
					m_infoBox.Hide();
					m_bFillingText = true;
					m_entryPrint.Clear();
					m_entryPrint.Show();
					FieldList fields = new FieldList();
					for (int i = 0; i < nNumber; ++i) {
						string strLabel = m_rm.GetString("Label.Line.Text");
						int nLine = i + 1;
						// Field names are 1-based line numbers while GetPrintText takes a 0-based
						// index; with nNumber = 4 the fields are "1" to "4" read from indices 0 to
						// 3.
						fields.AddField(nLine.ToString(), m_device.GetPrintText(i));
						if (i < (nNumber - 1)) {
							m_entryPrint.AddLineText(strLabel + " " + nLine.ToString(), nLine.ToString(), 200, 20);
						}
						else {
							m_entryPrint.AddLineText(m_rm.GetString("Label.Footer.Text"), nLine.ToString(), 200, 20);
						}
					}
					m_entryPrint.Fill(fields);
					m_buttonOwner.Enabled = true;
					m_entryPrint.Focus();
				}
			} catch (DeviceException ex) {
				// A device error leaves the owner button state as it was before the read and shows
				// error 22002 with the device message.
				Error.showErrorText(m_rm, 22002, ex.Message);
			}
			m_bFillingText = false;
		}

		/// <summary>
		/// Texte sind geändert worden
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTextChanged(object sender, EventArgs e){
			if (!m_bFillingText) {
				OnValuesChanged();
			}
		}

		/// <summary>
		/// Einstellungen zum Messgerät senden
		/// </summary>
		/// <returns>true = Erfolg</returns>
		public override bool Apply() {
			bool bRet = true;

			FieldList fields = new FieldList();
			m_entryPrint.Read(fields);
			try {
				for (int i = 0; i < fields.Count; ++i) {
					string strInd = fields.GetFieldName(i);
					// Converts the 1-based field name back to the device index, so field "3" is
					// written to print text 2; the first DeviceException stops the loop, leaving
					// earlier lines already written, and makes Apply return false.
					m_device.SetPrintText(Convert.ToInt32(strInd) - 1, fields.GetField(i));
				}
			}
			catch (DeviceException ex) {
				bRet = false;
				Error.showErrorText(m_rm, 21003, ex.Message);
			}
			return bRet;
		}

		/// <summary>
		/// Daten vom Eigentümer holen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnButtonOwnerClicked(object sender, EventArgs e){
			Config config = new Config(m_database);
			FieldList fields = new FieldList();
			// m_bFillingText is not set here, so the Fill raises TextChanged and the owner data
			// counts as a change to be applied.
			fields.AddField("1", config.OwnerCompany);
			fields.AddField("2", config.OwnerStreet);
			fields.AddField("3", config.OwnerCity);
			fields.AddField("4", config.OwnerHomepage);
			m_entryPrint.Fill(fields);
		}

		/// <summary>
		/// Tab-Seite wurde gewechselt
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e) {
			if (e.Tab == this && m_bConnected) {
				// A disabled owner button means no read has succeeded yet, so the texts are read
				// only then and not on every return to this tab.
				if (!m_buttonOwner.Enabled) {
					if (!IsUpdating) {
						ReadActualData();
					}
				}
			}
		}
	}
}

/*
 * Shows and edits the smoke numbers, the HCT value and the oil derivative flag of a connected
 * Obbera350 box. The tab is visible only for the STD_2000, PLUS_2000, SO2 and XL types. FillList
 * runs on connect, on a new messbox and on tab selection. It reads only while the tab is selected
 * and loads the device values into m_russOel. OnSmokenumberChanged recalculates the mean after
 * each edit and marks the page dirty. Apply copies the mask back into that same object and writes
 * it to the device only when something changed.
 */
#region

using System;
using Base = SydaTia;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using ElnoRex;
using ElnoRex.Obbera350;
using Obbera.UI.Controls;

#endregion

namespace Obbera.Modul.Obbera350.TabPages {
	/// <summary>
	/// Konfiguration für die Messboxen
	/// </summary>
	internal class TabPageRusszahl : TabPageConfig{
		private ResourceManager			m_rm;
		private DalmeRex.Database				m_database;
		private ElnoRex.Obbera350.Obbera350			m_device;
		private bool					m_bConnected;
		private Messbox					m_messbox;
		private TInfoBox				m_infoBox;
		private TEntryMask				m_entryMask;
		/// <summary>
		/// Object read from the device in FillList; Apply changes its properties and sends it back,
		/// so values that fail to convert keep what the device reported.
		/// </summary>
		private RusszOelWTT350			m_russOel;
		/// <summary>
		/// True after any edit; FillList clears it again after its own mean calculation, so a plain
		/// load is never written back.
		/// </summary>
		private bool					m_bDirty;

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="rm">Resource-Manager für die Sprachunterstützung</param>
		/// <param name="database">Datenbank</param>
		public TabPageRusszahl(ResourceManager rm, DalmeRex.Database database){
			m_rm = rm;
			m_database = database;
			m_messbox = null;
			m_bDirty = false;
			this.Text = Base.Localize.GetText(m_rm, "Tab.SmokenumberHCT.Text");
		}

		/// <summary>
		/// Initialisierung
		/// </summary>
		public override void Init() {
			TabPage.AutoScroll = true;

			// Info-Box für die Meldung das das Gerät diese Einstellung nicht unterstützt
			m_infoBox = new TInfoBox();
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			m_infoBox.Top = 10;
			m_infoBox.Text = Base.Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
			TabPage.Controls.Add(m_infoBox);

			m_entryMask = new TEntryMask();
			m_entryMask.Left = 10;
			m_entryMask.Top = 10;
			m_entryMask.TextChanged += new System.EventHandler(OnSmokenumberChanged);
			TabPage.Controls.Add(m_entryMask);

			m_bConnected = false;
			TabPage.Resize += new System.EventHandler(OnResizePage);
			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(this.OnSelectedTabChanged);

		}

		/// <summary>
		/// Die Fenstergröße ist geändert worden.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnResizePage(object sender, System.EventArgs e){
			m_infoBox.Width = TabPage.Width - 30;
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
				FillList();
			}
		}

		/// <summary>
		/// Messbox setzen
		/// </summary>
		/// <param name="messbox">Messbox mit den aktuellen Daten.</param>
		public override void SetActualMessbox(Messbox messbox) {
			m_messbox = messbox;
			FillList();
		}

		/// <summary>
		/// Daten in Liste einfügen
		/// </summary>
		private void FillList() {
			// The mask is cleared on every call, so when the tab is not selected it stays empty
			// until the next selection reads the device.
			m_entryMask.Clear();
			if(m_messbox != null && m_bConnected) {
				switch (m_messbox.DeviceType) {
					case ElnoRex.DeviceType.Obbera350_STD_2000:
					case ElnoRex.DeviceType.Obbera350_PLUS_2000:
					case ElnoRex.DeviceType.Obbera350_SO2:
					case ElnoRex.DeviceType.Obbera350_XL:
						Visible = true;
						break;
					default:
						Visible = false;
						break;
				}
			} else {
				Visible = false;
			}
			if(m_bConnected && m_messbox != null && Selected) {
				if (m_messbox.DeviceType != ElnoRex.DeviceType.Obbera350_SO2
					&& m_messbox.DeviceType != ElnoRex.DeviceType.Obbera350_STD_2000
					&& m_messbox.DeviceType != ElnoRex.DeviceType.Obbera350_XL
					&& m_messbox.DeviceType != ElnoRex.DeviceType.Obbera350_PLUS_2000) {
					m_entryMask.Clear();
					m_infoBox.Show();
				} else {
					try {
						m_device.CanID = m_messbox.CanID;
						// The HCT line is always built; the three smoke number spinners (range 0
						// to 9), the mean and the oil derivative check box only when the device
						// has the smoke/oil feature enabled.
						m_entryMask.AddLineTextLabel(Localize.GetText(m_rm, "Label.HCT.Text"), "HCT", 60, 64, TEntryMaskFilter.Floats, true, "UnitHCT", 100);
						if(m_device.EnableRussOel) {
							m_entryMask.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.Smokenumber1.Text"), "Smokenumber1", 60, 0, 9);
							m_entryMask.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.Smokenumber2.Text"), "Smokenumber2", 60, 0, 9);
							m_entryMask.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.Smokenumber3.Text"), "Smokenumber3", 60, 0, 9);
							m_entryMask.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.SmokenumberMean.Text"), "SmokenumberMean", 60, 0, 9, false);
							m_entryMask.AddLineCheckBox(Localize.GetText(m_rm, "Label.Oilderivat.Text"), "Oilderivat", 60, null, false);
						}
						m_russOel = m_device.RusszOelWTT;
						FieldList fields = new FieldList();
						fields.AddField("Smokenumber1", m_russOel.SmokeNumber1.ToString());
						fields.AddField("Smokenumber2", m_russOel.SmokeNumber2.ToString());
						fields.AddField("Smokenumber3", m_russOel.SmokeNumber3.ToString());
						// HCT is shown with one decimal place.
						fields.AddField("HCT", m_russOel.WTT.ToString("F1"));
						fields.AddField("UnitHCT", m_russOel.UnitWTT);
						fields.AddField("Oilderivat", m_russOel.OilDerivate ? "1" : "0");
						// The handler is detached during Fill and called once by hand so the mean
						// is computed once from the loaded values, then reattached for user edits.
						m_entryMask.TextChanged -= OnSmokenumberChanged;
						m_entryMask.Fill(fields);
						OnSmokenumberChanged(this, EventArgs.Empty);
						m_entryMask.TextChanged += new System.EventHandler(OnSmokenumberChanged);
						// Resets the dirty flag that the manual handler call just set.
						m_bDirty = false;
						m_infoBox.Hide();
					}
					catch(Exception) {
						// Any failure while building or reading drops the mask and shows the info
						// box instead.
						m_entryMask.Clear();
						m_infoBox.Show();
					}
				}
			}
		}

		/// <summary>
		/// Tab-Seite wurde gewechselt
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e) {

			if(e.Tab == this && m_bConnected) {
				if (!IsUpdating) {
					// The wait cursor and the info text are painted before FillList, because the
					// device read blocks the UI thread.
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					m_infoBox.Text = Localize.GetText(m_rm, "Infobox.WaitReading.Text");
					this.TabPage.Refresh();
					FillList();
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Russzahl wird verändert
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSmokenumberChanged(object sender, EventArgs e) {
			FieldList fields = new FieldList();
			m_entryMask.Read(fields);
			int sn1 = 0;
			int sn2 = 0;
			int sn3 = 0;
			// A field that does not convert leaves its own and all later smoke numbers at 0 for
			// the mean.
			try {
				sn1 = Convert.ToInt32(fields.GetField("Smokenumber1"));
				sn2 = Convert.ToInt32(fields.GetField("Smokenumber2"));
				sn3 = Convert.ToInt32(fields.GetField("Smokenumber3"));
			} catch {}
			// Rounds the average half up: 3, 4 and 4 give 11 / 3 = 3.67, plus 0.5 is 4.17,
			// truncated to 4; 1, 1 and 2 give 1.33 + 0.5, truncated to 1.
			int meanField = (int) ((sn1 + sn2 + sn3) / 3.0 + 0.5);
			FieldList fieldsMean = new FieldList();
			fieldsMean.AddField("SmokenumberMean", meanField.ToString());
			m_entryMask.Fill(fieldsMean);
			OnValuesChanged();
			m_bDirty = true;
		}

		/// <summary>
		/// Russzahl/HCT im Messgerät speichern
		/// </summary>
		/// <returns>true = Erfolg</returns>
		public override bool Apply() {
			if (m_bDirty) {
				FieldList fields = new FieldList();
				m_entryMask.Read(fields);
				// Properties are assigned in order, so a failed conversion keeps the ones already
				// set and leaves the rest at the device values.
				try {
					m_russOel.SmokeNumber1 = Convert.ToInt32(fields.GetField("Smokenumber1"));
					m_russOel.SmokeNumber2 = Convert.ToInt32(fields.GetField("Smokenumber2"));
					m_russOel.SmokeNumber3 = Convert.ToInt32(fields.GetField("Smokenumber3"));
					m_russOel.SmokeNumberMean = Convert.ToInt32(fields.GetField("SmokenumberMean"));
					m_russOel.OilDerivate = fields.GetField("Oilderivat") == "1";
					m_russOel.WTT = Convert.ToSingle(fields.GetField("HCT"));
				} catch{
					// konvertiuerung ging schief, Felder bleiben auf den defaults enthalten
				}
				m_device.CanID = m_messbox.CanID;
				m_device.RusszOelWTT = m_russOel;
			}
			m_bDirty = false;
			// Always reports success; conversion errors are swallowed and no device error is
			// caught here.
			return true;
		}
	}
}

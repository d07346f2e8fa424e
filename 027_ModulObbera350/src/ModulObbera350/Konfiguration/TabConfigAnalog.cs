/*
 * Shows and edits the analog output channels of the selected messbox: each of up to six rows pairs
 * a source messbox, one of its input channels and an input range. Connected and SetActualMessbox
 * both call FillList, which hides the page unless a connected ANALOG messbox is set and, only
 * while the tab is selected, reads the source list and the channels from the device. Picking a
 * source in a row fills that row's channel combo and range fields through OnSelectedCanIDChanged.
 * m_bDirty is shared by loading, editing and Apply: it mutes ValuesChanged during loading, lets
 * the first edit raise it once, and makes Apply write m_channels back to the device.
 */
using System;
using System.Windows.Forms;

using ObberaUI = Obbera.UI;

namespace Obbera.Modul.Obbera350.TabPages
{
	/// <summary>
	/// Verwaltung der Seite für Analogs.
	/// </summary>
	internal class TabPageAnalog : TabPageConfig
	{
		#region Konstanten
		
		/// <summary>
		/// Minimum- und Maximum-Wert des Eingangsbereichs.
		/// </summary>
		private const float fMin = -50000.0f;
		/// <summary>
		/// The pair is the fallback range: Apply uses it for rows without a source or with
		/// unparsable text, and OnSelectedCanIDChanged stores it when a row is set to unused.
		/// </summary>
		private const float fMax = 50000.0f;
		
		/// <summary>
		/// Maximale Anzahl der Analog-Eingänge.
		/// </summary>
		private const int MaxChannels = 6;

		#endregion

		#region Attribute

		/// <summary>
		/// Resource-Manager
		/// </summary>
		private System.Resources.ResourceManager m_rm;

		/// <summary>
		/// Datenbank
		/// </summary>
		private DalmeRex.Database m_database;

		/// <summary>
		/// Gerät
		/// </summary>
		private ElnoRex.Obbera350.Obbera350 m_device;

		/// <summary>
		/// Gerät verbunden
		/// </summary>
		private bool m_bConnected;

		/// <summary>
		/// Messstelle
		/// </summary>
		private ElnoRex.Obbera350.Messbox m_messbox;

		/// <summary>
		/// Mitteilungstext
		/// </summary>
		private ObberaUI.Controls.TInfoBox m_infoBox;

		/// <summary>
		/// Labels
		/// </summary>
		private System.Windows.Forms.Label m_labelCanID;
		private System.Windows.Forms.Label m_labelChannel;
		private System.Windows.Forms.Label m_labelMin;
		private System.Windows.Forms.Label m_labelMax;
		
		/// <summary>
		/// Messstellen
		/// </summary>
		private System.Windows.Forms.ComboBox[] m_comboCanID;
		
		/// <summary>
		/// Analogeingang
		/// </summary>
		private System.Windows.Forms.ComboBox[] m_comboChannel;
		
		/// <summary>
		/// Eingabe Eingangsbereich Minimum
		/// </summary>
		private ObberaUI.Controls.TTextBox[] m_textMin;
		
		/// <summary>
		/// Eingabe Eingangsbereich Maximum
		/// </summary>
		private ObberaUI.Controls.TTextBox[] m_textMax;

		/// <summary>
		/// One entry of the source list; its position in m_sourceDevices equals the item index in
		/// every CanID combo, so a combo selection maps straight back to it.
		/// </summary>
		private struct SourceDevice
		{
			public int							CanID;
			public string						Name;
			/// <summary>
			/// Null only for the "unused" entry at index 0, which OnSelectedCanIDChanged uses to
			/// clear and disable the row.
			/// </summary>
			public ElnoRex.Obbera350.OnlineChannel[]	Channels;
		}

		/// <summary>
		/// Datenliste
		/// </summary>
		private ElnoRex.Obbera350.AnalogChannel[] m_channels;
		/// <summary>
		/// Holds boxed SourceDevice values rebuilt by each FillList; Apply and
		/// OnSelectedCanIDChanged index it with a combo SelectedIndex, so it must stay in step with
		/// the combo items.
		/// </summary>
		private System.Collections.ArrayList m_sourceDevices;

		// True, wenn Werte geändert wurden.
		private bool m_bDirty;

		#endregion

		#region Konstruktor

		/// <summary>
		/// Konstruktor
		/// </summary>
		public TabPageAnalog (
			System.Resources.ResourceManager rm, 
			DalmeRex.Database					database
			)
			: base ()
		{
			m_rm		= rm;
			m_database	= database;

			m_messbox	= null;
			m_bDirty	= false;
			
			// Created here so FillList can clear it even on the first load.
			m_sourceDevices = new System.Collections.ArrayList();

			this.Text = SydaTia.Localize.GetText (m_rm, "Tab.Analog.Text");
		}

		#endregion

		#region Öffentliche Methoden

		/// <summary>
		/// Seite initialisieren
		/// </summary>
		public override void Init ()
		{
			int					iWidth;
			int					iLeft;
			int 				i;

			// Scrolling lets the six rows of controls stay reachable when the page is smaller than
			// the layout.
			TabPage.AutoScroll = true;

			// InfoBox für Mitteilungen erstellen
			m_infoBox = new ObberaUI.Controls.TInfoBox ();
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			m_infoBox.Top = 10;
			// FillList shows this box when reading from the device fails and hides it after a
			// successful load.
			m_infoBox.Text = SydaTia.Localize.GetText (m_rm, "Infobox.NotSupportedByBox.Text");
			this.TabPage.Controls.Add (m_infoBox);

			// Feld Messstelle
			m_labelCanID = new ObberaUI.Controls.TLabel ();
			m_labelCanID.Left = 10;
			m_labelCanID.Top = 10;
			m_labelCanID.Text = SydaTia.Localize.GetText (m_rm, "Label.SourceDevice.Text");
			this.TabPage.Controls.Add (m_labelCanID);
			
			m_comboCanID = new System.Windows.Forms.ComboBox[MaxChannels];
			for (i = 0; i < MaxChannels; i++)
			{
				m_comboCanID [i] = new ComboBox ();
				m_comboCanID [i].DropDownStyle = ComboBoxStyle.DropDownList;
				m_comboCanID [i].Left = 10;
				// Rows are stacked below the label with a 6-pixel gap; e.g. with a label bottom of
				// 30 and a combo height of 21, row 0 sits at 40 and row 1 at 67.
				m_comboCanID [i].Top = m_labelCanID.Bottom + i * (m_comboCanID [i].Height + 6) + 10;
				m_comboCanID [i].Width = 200;
				// Both handlers fire in the order they are added: the row's channel combo and
				// range fields are filled first, then OnChanged marks the page as changed.
				m_comboCanID [i].SelectedIndexChanged += new EventHandler (this.OnSelectedCanIDChanged);
				m_comboCanID [i].SelectedIndexChanged += new EventHandler (this.OnChanged);
				this.TabPage.Controls.Add (m_comboCanID [i]);
			}
			// Each next column starts 15 pixels right of the previous one; iWidth only carries
			// that value into iLeft.
			iWidth = m_comboCanID [0].Right + 15;
			iLeft = iWidth;
			
			// Feld Kanal
			m_labelChannel = new ObberaUI.Controls.TLabel ();
			m_labelChannel.Left = iLeft;
			m_labelChannel.Top = 10;
			m_labelChannel.Text = SydaTia.Localize.GetText (m_rm, "Label.Channel.Text");
			this.TabPage.Controls.Add (m_labelChannel);

			m_comboChannel = new System.Windows.Forms.ComboBox[MaxChannels];
			for (i = 0; i < MaxChannels; i++)
			{
				m_comboChannel [i] = new ComboBox ();
				m_comboChannel [i].DropDownStyle = ComboBoxStyle.DropDownList;
				m_comboChannel [i].Left = iLeft;
				m_comboChannel [i].Top = m_comboCanID [i].Top;
				m_comboChannel [i].Width = 100;
				m_comboChannel [i].SelectedIndexChanged += new EventHandler (this.OnChanged);
				// These placeholder entries 1 to 3 stay only until a source is picked, because
				// OnSelectedCanIDChanged clears the items and adds the source's channel names.
				for (int j = 1; j < 4; j++)
				{
					m_comboChannel [i].Items.Add (j.ToString ());
				}
				this.TabPage.Controls.Add (m_comboChannel [i]);
			}
			iWidth = m_comboChannel [0].Right + 15;
			iLeft = iWidth;
			
			// Feld Minimum
			m_labelMin = new ObberaUI.Controls.TLabel ();
			m_labelMin.Left = iLeft;
			m_labelMin.Top = 10;
			m_labelMin.Text = SydaTia.Localize.GetText (m_rm, "Label.MinValue.Text");
			this.TabPage.Controls.Add (m_labelMin);

			m_textMin = new ObberaUI.Controls.TTextBox [MaxChannels];
			for (i = 0; i < MaxChannels; i++)
			{
				m_textMin [i] = new ObberaUI.Controls.TTextBox ();
				m_textMin [i].Left = iLeft;
				m_textMin [i].Top = m_comboChannel [i].Top;
				m_textMin [i].Width = 100;
				m_textMin [i].Masked = ObberaUI.Controls.TTextBox.Mask.Float_0_9;
				m_textMin [i].TextChanged += new EventHandler (this.OnChanged);
				this.TabPage.Controls.Add (m_textMin [i]);
			}
			iWidth = m_textMin [0].Right + 15;
			iLeft = iWidth;
			
			// Feld Maximum
			m_labelMax = new ObberaUI.Controls.TLabel ();
			m_labelMax.Left = iLeft;
			m_labelMax.Top = 10;
			m_labelMax.Text = SydaTia.Localize.GetText (m_rm, "Label.MaxValue.Text");
			this.TabPage.Controls.Add (m_labelMax);

			m_textMax = new ObberaUI.Controls.TTextBox [MaxChannels];
			for (i = 0; i < MaxChannels; i++)
			{
				m_textMax [i] = new ObberaUI.Controls.TTextBox ();
				// Equals iLeft, since every minimum box is 100 wide at the same left, so the
				// maximum column lines up with its label.
				m_textMax [i].Left = m_textMin [i].Right + 15;
				m_textMax [i].Top = m_comboChannel [i].Top;
				m_textMax [i].Width = 100;
				m_textMax [i].Masked = ObberaUI.Controls.TTextBox.Mask.Float_0_9;
				m_textMax [i].TextChanged += new EventHandler (this.OnChanged);
				this.TabPage.Controls.Add (m_textMax [i]);
			}
			
			// Verbunden?
			m_bConnected = false;

			this.TabPage.Resize += new EventHandler (this.OnResizePage);
			// Needs the tab to belong to a tab control when Init runs, as this.TabControl is used
			// directly.
			this.TabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler (this.OnSelectedTabChanged);
		}

		/// <summary>
		/// Größe des Tabs ändern
		/// </summary>
		private void OnResizePage (object sender, EventArgs e)
		{
			m_infoBox.Width = this.TabPage.Width - 30;
		}

		#endregion

		#region Öffentliche Eigenschaften

		/// <summary>
		/// Zugriff auf das Gerät
		/// </summary>
		public override ElnoRex.Obbera350.Obbera350 Device
		{
			get { return m_device; }
			set { m_device = value; }
		}
		
		/// <summary>
		/// Gibt an, ob das Gerät verbunden ist.
		/// </summary>
		public override bool Connected
		{
			set
			{
				// Storing the flag before FillList matters, because FillList decides visibility
				// and loading from it.
				m_bConnected = value;
				this.FillList ();
			}
		}

		#endregion
	
		#region Öffentliche Methoden

		/// <summary>
		/// Gibt an, ob die Seite die aktuelle Messstelle unterstützt, wenn nicht wird dies
		/// in der Mitteilung klar gestellt.
		/// </summary>
		/// <param name="messbox">Aktuelle Messstelle</param>
		public override void SetActualMessbox (ElnoRex.Obbera350.Messbox messbox)
		{
			m_messbox = messbox;
			this.FillList ();
		}
		
		#endregion
	
		#region Private Methoden

		/// <summary>
		/// Zulässige Messstellen in Liste eintragen
		/// </summary>
		private void FillList ()
		{
			// The page is visible only for a connected ANALOG messbox; any other type, no messbox
			// or no connection hides it.
			if (m_messbox != null && m_bConnected)
			{
				switch (m_messbox.DeviceType)
				{
				case ElnoRex.DeviceType.ANALOG:
					this.Visible = true;
					break;

				default:
					this.Visible = false;
					break;
				}
			}
			else
			{
				this.Visible = false;
			}

			// Device data is read only while this tab is selected; otherwise OnSelectedTabChanged
			// triggers the load later.
			if (!m_bConnected || m_messbox == null || !this.Selected)
				return;

			// Kein Reload bei Refresh auslösen
			try
			{
				// Set during loading so that the SelectedIndexChanged and TextChanged events
				// raised below do not reach OnChanged's ValuesChanged.
				m_bDirty = true;

				// The device object answers for whichever messbox its CanID names, so CanID is
				// switched before each query and restored afterwards.
				m_device.CanID = m_messbox.CanID;

				// Liste mit möglichen Quellen aufbauen
				m_sourceDevices.Clear();
				
				// 0 = freie Auswahl
				SourceDevice device;
				// Entry 0 means unused: CanID 0 with no channels; Apply writes CanID 0 and the
				// default range for rows that pick it.
				device.CanID				= 0;
				device.Name					= SydaTia.Localize.GetText (m_rm, "Combo.Unused.Text");
				device.Channels				= null;
				m_sourceDevices.Add (device);

				// Liste der Messstellen holen...
				ElnoRex.Obbera350.Messboxes messboxes = m_device.Messboxes;
				for (int i = 0; i < messboxes.Count; i++)
				{
					ElnoRex.Obbera350.Messbox messbox = messboxes.GetByIndex (i) as ElnoRex.Obbera350.Messbox;

					// Messstellen, die als Quellen dienen können
					switch (messbox.DeviceType)
					{
					// Only these five device types are offered as sources; every other messbox is
					// skipped.
					case ElnoRex.DeviceType.ANALOG_STANDARD:
					case ElnoRex.DeviceType.POWER_STANDARD:
					case ElnoRex.DeviceType.POWER_PHASE:
					case ElnoRex.DeviceType.POWER_PHASE_SPLIT:
					case ElnoRex.DeviceType.DALI_VALUE:
						// Reads each source's analog input channels by pointing the device at that
						// messbox first.
						m_device.CanID = messbox.CanID;
						device.CanID	= messbox.CanID;
						device.Name		= messbox.CanID.ToString () + " " + SydaTia.Localize.GetText (m_rm, "Device." + messbox.DeviceType.ToString ());
						device.Channels	= m_device.GetAnalogInChannels();
						// SourceDevice is a struct, so each Add stores a separate copy and reusing
						// the same local is harmless.
						m_sourceDevices.Add (device);
						break;
					}
				}
				// Points the device back at the edited messbox before reading its analog channels.
				m_device.CanID = m_messbox.CanID;
				m_channels = m_device.AnalogChannels;

				// Kanäle eintragen
				int iChannels = m_channels.Length;
				// Only the first six channels get rows; with four channels, rows 4 and 5 are left
				// as they are.
				if (iChannels > MaxChannels)
				{
					iChannels = MaxChannels;
				}

				// Kanäle holen
				for (int i = 0; i < iChannels; i++)
				{
					// Messstellenliste
					m_comboCanID [i].Items.Clear ();
					// Defaults to the unused entry when no source matches the channel's CanID;
					// with duplicate CanIDs the last match wins.
					int iDevice = 0;
					for (int j = 0; j < m_sourceDevices.Count; j++)
					{
						SourceDevice sourceDevice = (SourceDevice) m_sourceDevices [j];
						m_comboCanID [i].Items.Add (sourceDevice.Name);
						if (sourceDevice.CanID == m_channels [i].CanID)
						{
							iDevice = j;
						}
					}
					// Changing the selection raises SelectedIndexChanged, so
					// OnSelectedCanIDChanged fills this row's channel combo and range texts.
					m_comboCanID [i].SelectedIndex = iDevice;
				}
				
				// Cleared after loading so the user's next edit raises ValuesChanged exactly once.
				m_bDirty = false;

				// Infobox ausblednen
				m_infoBox.Hide ();
			}
			catch
			{
				// On any failure the page is left unchanged-marked and the info box is shown with
				// whatever text it holds at that moment.
				m_bDirty = false;
				m_infoBox.Show();
			}
		}

		/// <summary>
		/// Seite angewählt oder nicht
		/// </summary>
		private void OnSelectedTabChanged (object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
		{
			// Loads only when this tab becomes the selected one, the device is connected and the
			// page is not flagged as updating.
			if (e.Tab == this && m_bConnected && !this.IsUpdating)
			{
				// Kurze Mitteilung
				Cursor.Current = Cursors.WaitCursor;
				m_infoBox.Text = SydaTia.Localize.GetText (m_rm, "Infobox.WaitReading.Text");
				// Repainting now shows the waiting message before FillList blocks on the device
				// reads.
				this.TabPage.Refresh ();

				// Liste füllen
				this.FillList ();

				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Es wurde ein Analogkanal geändert
		/// </summary>
		private void OnChanged (object sender, EventArgs e)
		{
			// ValuesChanged fires only on the first change; later changes stay silent until Apply
			// or a reload clears m_bDirty.
			if (!m_bDirty)
			{
				this.OnValuesChanged ();
				m_bDirty = true;
			}
		}
		
		/// <summary>
		/// Messumformerwerte ins Gerät schreiben
		/// </summary>
		public override bool Apply ()
		{
			// Writes nothing unless something changed since the last load or Apply.
			if (m_bDirty)
			{
				int iChannels = m_channels.Length;
				if (iChannels > MaxChannels)
				{
					iChannels = MaxChannels;
				}

				for (int i = 0; i < iChannels; i++)
				{
					// Quelldevice
					int iSelectedDevice = m_comboCanID [i].SelectedIndex;
					// The combo index selects the matching source entry, since both lists are
					// built in the same order.
					SourceDevice sourceDevice = (SourceDevice) m_sourceDevices [iSelectedDevice];
					m_channels [i].CanID = sourceDevice.CanID;

					// Analogkanal
					if (m_comboChannel [i].Items.Count > 0)
					{
						// Stores the position in the channel combo; an empty combo, left by the
						// unused source, stores -1.
						m_channels [i].Channel = m_comboChannel [i].SelectedIndex;
					}
					else
					{
						m_channels [i].Channel = -1;
					}

					// Eingangsbereich Minimum und Maximum
				    float min = fMin;
				    float max = fMax;
			        // Texts are parsed only for rows with a source; Convert.ToSingle uses the
			        // current culture, and a failed parse keeps the default, e.g. an empty box
			        // leaves -50000.
			        if (m_channels [i].CanID != 0)
			        {
				        try
				        {
				            min = Convert.ToSingle (m_textMin [i].Text);
				        }
				        catch {}

				        try
				        {
				            max = Convert.ToSingle (m_textMax [i].Text);
				        }
				        catch {}
			        }

					m_channels [i].InMin = min;
					m_channels [i].InMax = max;
				}
				
				// Messumformerwerte ins Gerät schreiben
				m_device.CanID = m_messbox.CanID;
				// The whole channel array is written for the edited messbox, including any
				// channels beyond the six shown rows, which keep their read values.
				m_device.AnalogChannels = m_channels;
			}
			// Cleared and true returned in every case, even when nothing was written.
			m_bDirty = false;
			return true;
		}
	
		/// <summary>
		/// Quelldevice für Analog-Eingänge geändert
		/// </summary>
		private void OnSelectedCanIDChanged (object sender, System.EventArgs e)
		{
			for (int i = 0; i < m_comboCanID.Length; i++)
			{
				// Finds the row whose combo raised the event by comparing with the sender.
				if (m_comboCanID [i].Equals (sender))
				{
					int selectedDevice = m_comboCanID [i].SelectedIndex;
					// A combo with no selection, for example right after its items are cleared,
					// gives -1 and is ignored.
					if (selectedDevice < 0)
						break;
					SourceDevice sourceDevice = (SourceDevice) m_sourceDevices [selectedDevice];

					// Solle kein Quelldevice vorgegeben werden ...
					if (sourceDevice.Channels == null)
					{
						// ... ggf. die Einträge in den anderen Kombos löschen
						m_comboChannel [i].Items.Clear ();
						// Clearing the texts raises TextChanged and so OnChanged; the stored range
						// is reset to the defaults at once, not only in Apply.
						m_textMin [i].Text = string.Empty; 
						m_textMax [i].Text = string.Empty;
						m_comboChannel [i].Enabled = false;
						m_textMin [i].Enabled = false;
						m_textMax [i].Enabled = false;
						m_channels [i].InMin = fMin;
						m_channels [i].InMax = fMax;
					}
					else
					{
						m_comboChannel [i].Items.Clear ();
						int actDisplayMode = 0;
						for (int j = 0; j < sourceDevice.Channels.Length;j++)
						{
							m_comboChannel [i].Items.Add (sourceDevice.Channels[j].Name);

							// Preselects the source channel whose AnalogOuts list contains this
							// row's index; with no match index 0 is used, and the last match wins.
							int cnt = sourceDevice.Channels[j].AnalogOuts.Count;
							for (int n = 0; n < cnt; n++)
							{
								int analogOut = (int) sourceDevice.Channels[j].AnalogOuts [n];
								if (analogOut == i)
								{
									actDisplayMode = j;
								}
							}
						}
						// Only a source with at least one channel gets a selection, since setting
						// index 0 on an empty combo would fail.
						if (sourceDevice.Channels.Length > 0)
						{
							m_comboChannel [i].SelectedIndex = actDisplayMode;
						}
						m_comboChannel [i].Enabled = true;
						m_textMin [i].Enabled = true;
						m_textMax [i].Enabled = true;
						// Shows the stored range with one decimal, e.g. -50000 appears as
						// "-50000.0" with the culture's decimal separator.
						m_textMin [i].Text = m_channels [i].InMin.ToString ("F1");
						m_textMax [i].Text = m_channels [i].InMax.ToString ("F1");
					}
					break;
				}
			}
		}

		#endregion
	}
}

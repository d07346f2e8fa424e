/*
 * Edits the device's list of display lines (UserView350 entries), each line being a channel
 * identifier plus a unit. FillList reads the lines and the available channels from the device and
 * fills the list view and the channel combo. Selecting a row syncs both combos to that row.
 * Changing the channel or unit writes straight into the in-memory m_userViews array, and user
 * changes set IsDirty. Apply writes the whole array back to the device, but only while the device
 * status is ReadyToMeasure. The m_bSelectionChanges flag keeps the selection handler from
 * re-entering itself while it sets the combos programmatically.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.Modul.Obbera350_2010;
using ElnoRex.Obbera350_2010;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;


namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
	/// <summary>
	/// TabPage für die Ziffernanzeige.
	/// </summary>
	internal class TabPageDisplay2010 : TabPageConfig2010
	{
		#region Instanzvariablen

		private ResourceManager m_rm;
		private Database m_database;
		/// <summary>
		/// The editable copy of the display lines. Insert and delete replace this array but keep
		/// its length unchanged.
		/// </summary>
		private UserView350[] m_userViews;
		/// <summary>
		/// The channels the device offers. Entry k belongs to channel-combo index k+1, because
		/// combo index 0 is the empty "blank line" choice.
		/// </summary>
		private IdentInfo350_2010[] m_identInfos;
		/// <summary>
		/// The row being edited, or -1 when none. Every edit handler returns early on -1.
		/// </summary>
		private int m_selectedIndex;
		private ListView m_listDisplay;
		private ComboBox m_comboChannel;
		private ComboBox m_comboUnit;
		private TButtonX m_buttonDelete;
		private TButtonX m_buttonInsert;

		IDictionary<uint,uint[]> m_RelatedIdents;

		bool m_bSelectionChanges;

		#endregion

		#region Konstruktoren

		public TabPageDisplay2010(ResourceManager rm,
								  Database database)
		{
			m_rm = rm;
			m_database = database;

			Text = Localize.GetText(m_rm, "Tab.Display.Text");

			m_RelatedIdents = new Dictionary<uint,uint[]>();
		}

		#endregion
		#region Methoden


		public override void Init()
		{
			base.Init();
			Visible = false;

			m_identInfos = null;
			m_selectedIndex = -1;
			m_bSelectionChanges = false;

			m_listDisplay = new ListView();
			m_listDisplay.View = View.Details;
			m_listDisplay.FullRowSelect = true;
			m_listDisplay.GridLines = true;
			m_listDisplay.HideSelection = false;
			m_listDisplay.Activation = System.Windows.Forms.ItemActivation.Standard;
			m_listDisplay.LabelEdit = false;
			m_listDisplay.MultiSelect = false;
			m_listDisplay.AllowColumnReorder = false;
			m_listDisplay.Font = UIDefaults.DialogFont;
			m_listDisplay.Columns.Add(Localize.GetText(m_rm, "Header.Channel.Text"), 55, HorizontalAlignment.Left);
			m_listDisplay.Columns.Add(Localize.GetText(m_rm, "Header.Value.Text"), 95, HorizontalAlignment.Left);
			m_listDisplay.Columns.Add(Localize.GetText(m_rm, "Header.Unit.Text"), 95, HorizontalAlignment.Left);
			m_listDisplay.Left = 10;
			m_listDisplay.Top = 10;
			m_listDisplay.Width = 300;
			m_listDisplay.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
			TabPage.Controls.Add(m_listDisplay);

			m_comboChannel = new TComboBox();
			m_comboChannel.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboChannel.SelectedIndexChanged += new EventHandler(OnChannelChanged);
			m_comboChannel.SelectionChangeCommitted += new EventHandler(OnSelectionChangeCommitted);
			TabPage.Controls.Add(m_comboChannel);

			m_comboUnit = new TComboBox();
			m_comboUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboUnit.SelectedIndexChanged += new EventHandler(OnUnitChanged);
			m_comboUnit.SelectionChangeCommitted += new EventHandler(OnSelectionChangeCommitted);
			TabPage.Controls.Add(m_comboUnit);

			m_buttonDelete = new TButtonX(m_rm, "DeleteLine");
			m_buttonDelete.Click += new EventHandler(OnDeleteLineClicked);
			TabPage.Controls.Add(m_buttonDelete);

			m_buttonInsert = new TButtonX(m_rm, "InsertLine");
			m_buttonInsert.Click += new EventHandler(OnInsertLineClicked);
			TabPage.Controls.Add(m_buttonInsert);

			TabPage.Resize += new EventHandler(OnResizePage);
			// Called once by hand so the initial layout is set before any resize happens.
			OnResizePage(this, EventArgs.Empty);

			InfoBox.Text = Localize.GetText(m_rm, "Infobox.Display.Text");
		}

		protected override void FillList()
		{
			// Abhaengig vom Device Visibility einschalten / ausschalten
			if (Messbox != null && Connected)
			{
				DeviceType deviceType = Messbox.DeviceType;
				if(deviceType == DeviceType.obbera350_2010)
				{
					Visible = true;
				}
				else
				{
					Visible = false;
				}
			}
			else
			{
				Visible = false;
			}
			// Data is loaded only for the selected tab of a connected box; otherwise only the
			// visibility above is updated.
			if (! Connected || Messbox == null || !Selected)
			{
				return;
			}
			
			try
			{
				// Resetting to -1 makes UpdateListDisplay select the first row after a reload.
				m_selectedIndex = -1;

				Device.CanID = Messbox.CanID;

				// For a before/after measurement type, the mode is switched only when no measuring
				// program is active. Otherwise the page shows a notice and hides its controls
				// instead of loading lines.
				if (m_device.CurrentMeasType.IsBeforeAfterCat == true)
				{
					if (m_device.ActivePrograme == Constants350.INACTIVE_MEASPROG_ID)
					{
						m_device.MeasMode = MeasMode.CATBeforeAfter;
					}
					else
					{
						InfoBox.Text = Localize.GetText(m_rm, "Infobox.NotVKNK.Text");
						HideControls();
						TabPage.Show();
						return;
					}
				}

				m_userViews = Device.UserView;
				if (m_userViews == null)
				{
					HideControls();
					return;
				}

				m_comboChannel.Items.Clear();

				m_listDisplay.Show();
				m_comboChannel.Show();
				m_comboUnit.Show();
				m_buttonInsert.Show();
				m_buttonDelete.Show();

				UpdateListDisplay();

				m_identInfos = Device.GetIdentInfo();
				// This empty first entry stands for a blank line, which is why the combo indexes
				// sit one above the m_identInfos indexes.
				m_comboChannel.Items.Add(String.Empty);
				for (int n = 0; n < m_identInfos.Length; n++)
				{
					m_comboChannel.Items.Add(Unicode.VisibleChars(m_identInfos[n].strViewIdent));
				}

				// Called directly so the combos match the selected row now that the channel combo
				// has items.
				OnSelectedIndexChanged(this, EventArgs.Empty);

				m_listDisplay.Focus();
			}
			catch
			{
				// Any failure during loading marks the box as disconnected and shows an info
				// message.
				Connected = false;
				Error.showInfo(m_rm, 28009);
				return;
			}
		}

		private void HideControls()
		{
			m_listDisplay.Hide();
			m_comboChannel.Hide();
			m_comboUnit.Hide();
			m_buttonInsert.Hide();
			m_buttonDelete.Hide();
		}

		#region Event Handling

		private void OnResizePage(object sender, EventArgs e)
		{
			Resize();

			m_buttonInsert.Left = 10;
			// The buttons sit at the bottom left, the combos 15 px above them with matching left
			// edges and widths, and the list fills the space above the combos.
			m_buttonInsert.Top = BottomUserArea - 10 - m_buttonInsert.Height;

			m_buttonDelete.Left = m_buttonInsert.Right + 15;
			m_buttonDelete.Top = m_buttonInsert.Top;

			m_comboChannel.Top = m_buttonInsert.Top - m_comboChannel.Height - 15;
			m_comboChannel.Left = m_buttonInsert.Left;
			m_comboChannel.Width = m_buttonInsert.Width;

			m_comboUnit.Top = m_comboChannel.Top;
			m_comboUnit.Left = m_buttonDelete.Left;
			m_comboUnit.Width = m_buttonDelete.Width;

			m_listDisplay.Width = m_buttonDelete.Right - m_listDisplay.Left;
			m_listDisplay.Height = m_comboChannel.Top - 15 - m_listDisplay.Top;
		}

		#endregion

		/// <summary>
		/// Returns MeasurementRunning without writing when the device is not ReadyToMeasure. If the
		/// write throws, the result is Failed and IsDirty stays set, so the edits remain pending.
		/// </summary>
		public override ApplyStatus Apply()
		{
			ApplyStatus status = ApplyStatus.OK;

			if (IsDirty)
			{
				if (Device.StatusBox != StatusBox.ReadyToMeasure)
				{
					status = ApplyStatus.MeasurementRunning;
				}
				else
				{
					try
					{
						Device.UserView = m_userViews;
						IsDirty = false;
					}
					catch
					{
						status = ApplyStatus.Failed;
					}
				}
			}

			return status;
		}

		/// <summary>
		/// Rebuilds the rows from m_userViews, numbering them from 1. Blank lines get empty channel
		/// and unit cells. The previous selection is restored, or row 0 when there was none.
		/// </summary>
		private void UpdateListDisplay()
		{
			int nSelectedItem = m_selectedIndex;
			if(nSelectedItem < 0)
			{
				nSelectedItem = 0;
			}
			m_listDisplay.Items.Clear();
			if (m_userViews == null)
			{
				return;
			}

			for (int n = 0; n < m_userViews.Length; n++)
			{
				int n1 = n + 1;
				ListViewItem item = new ListViewItem();

				item.Text = n1.ToString();
				item.Selected = false;
				if (m_userViews[n].dwIdent == Constants350.IDENT_OF_BLANK_LINE)
				{
					item.SubItems.Add(String.Empty);
					item.SubItems.Add(String.Empty);
				}
				else
				{
					string strViewIdent = m_userViews[n].strViewIdent;
					item.SubItems.Add(Unicode.VisibleChars(strViewIdent));
					item.SubItems.Add(Device.GetUnitName350((int)m_userViews[n].unit));

				}
				m_listDisplay.Items.Add(item);
			}

			// Only selects a row when one exists at that index. For an empty array,
			// m_selectedIndex is left as it was.
			if((m_userViews.Length > nSelectedItem))
			{
				m_listDisplay.Items[nSelectedItem].Selected = true;
				m_selectedIndex = nSelectedItem;
			}
		}

		/// <summary>
		/// Inserts a blank line at the selected row and shifts later lines down. Because the length
		/// is fixed, the last line is dropped: [A,B,C,D] with row 1 selected becomes [A,blank,B,C].
		/// </summary>
		private void OnInsertLineClicked(object sender, EventArgs e)
		{
			if (m_selectedIndex < 0)
			{
				return;
			}

			int length = m_userViews.Length;
			UserView350[] newUserViews = new UserView350[length];

			for (int n = 0; n < m_selectedIndex; n++)
			{
				newUserViews[n] = m_userViews[n];
			}

			newUserViews[m_selectedIndex] = new UserView350();
			newUserViews[m_selectedIndex].dwIdent = Constants350.IDENT_OF_BLANK_LINE;
			newUserViews[m_selectedIndex].strViewIdent = String.Empty;
			newUserViews[m_selectedIndex].unit = 0;
			newUserViews[m_selectedIndex].strUnit = String.Empty;

			for (int n = m_selectedIndex + 1; n < length; n++)
			{
				newUserViews[n] = m_userViews[n-1];
			}

			m_userViews = newUserViews;
			UpdateListDisplay();
			IsDirty = true;
			this.m_listDisplay.Focus();
		}

		/// <summary>
		/// Removes the selected line, moves later lines up and fills the end with a blank line.
		/// [A,B,C,D] with row 1 selected becomes [A,C,D,blank].
		/// </summary>
		private void OnDeleteLineClicked(object sender, EventArgs e)
		{
			if (m_selectedIndex < 0)
			{
				return;
			}

			int length = m_userViews.Length;
			UserView350[] newUserViews = new UserView350[length];

			for (int n = 0; n < m_selectedIndex; n++)
			{
				newUserViews[n] = m_userViews[n];
			}

			for (int n = m_selectedIndex; n < length - 1; n++)
			{
				newUserViews[n] = m_userViews[n + 1];
			}

			newUserViews[length - 1] = new UserView350();
			newUserViews[length - 1].dwIdent = Constants350.IDENT_OF_BLANK_LINE;
			newUserViews[length - 1].strViewIdent = String.Empty;
			newUserViews[length - 1].unit = 0;
			newUserViews[length - 1].strUnit = String.Empty;

			m_userViews = newUserViews;
			UpdateListDisplay();
			IsDirty = true;
			this.m_listDisplay.Focus();
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if(m_comboChannel == null)
			{
				return;
			}
			// Before FillList has filled the channel combo there is nothing to sync, so the
			// handler does nothing.
			if(m_comboChannel.Items.Count == 0)
			{
				return;
			}
			// avoid recursive calls
			if (m_bSelectionChanges)
			{
				return;
			}
			m_bSelectionChanges = true;

			m_selectedIndex = -1;
		
			// Scanning from the last row down leaves the lowest selected index in m_selectedIndex.
			for (int n = m_listDisplay.Items.Count - 1; n >= 0; n--)
			{
				if (m_listDisplay.Items[n].Selected == true)
				{
					m_selectedIndex = n;
				}
			}

			if (m_selectedIndex != -1)
			{
				int oldComboChannel = m_comboChannel.SelectedIndex;
				m_buttonDelete.Enabled = true;

				string line = m_listDisplay.Items[m_selectedIndex].SubItems[1].Text;
				if (line.Length > 0)
				{
					// If the row's channel text is not among the device's channels, the combo
					// falls back to the blank entry. This turns the row blank through
					// OnChannelChanged and marks the page dirty.
					int n = m_comboChannel.FindStringExact(line);
					if (n < 0)
					{
						IsDirty = true;
						n = 0;
					}

					m_comboChannel.SelectedIndex = n;
				}
				else
				{
					m_comboChannel.SelectedIndex = 0;
				}

				// Wenn sich die Auswahl nicht aendert, dann wird auch der Event nicht ausgeloest
				// und der Inhalt der Combobox Unit wird nicht korrekt gefuellt.
				if (oldComboChannel == m_comboChannel.SelectedIndex)
				{
					OnChannelChanged(this, EventArgs.Empty);
				}
			}
			else
			{
				m_buttonDelete.Enabled = false;
				m_comboChannel.SelectedIndex = 0;
			}
			m_bSelectionChanges = false;
		}

		/// <summary>
		/// This event fires only for user choices, not for SelectedIndex changes made in code, so
		/// only user edits set IsDirty here.
		/// </summary>
		private void OnSelectionChangeCommitted(object sender, EventArgs e)
		{
			IsDirty = true;
		}

		private void OnUnitChanged(object sender, EventArgs e)
		{
			if (m_selectedIndex < 0)
			{
				return;
			}

			int selectedComboChannel = m_comboChannel.SelectedIndex;

			// The blank channel entry carries no unit, so the row's unit is cleared.
			if(selectedComboChannel == 0)
			{
				m_listDisplay.Items[m_selectedIndex].SubItems[2].Text = String.Empty;
				m_userViews[m_selectedIndex].unit = (Einheit)0;
				return;
			}

			Einheit[] units = m_identInfos[selectedComboChannel-1].units;
			if (units == null)
			{
				return;
			}
			
			int selectedComboUnit = m_comboUnit.SelectedIndex;

			if (units.Length > selectedComboUnit)
			{
				m_listDisplay.Items[m_selectedIndex].SubItems[2].Text = (String) m_comboUnit.Items[selectedComboUnit];
				// The unit combo lists the channel's units in the same order, so the combo index
				// picks the matching unit.
				m_userViews[m_selectedIndex].unit = units[selectedComboUnit];

				// Taupunkt und relative Luftfeuchte gekoppelt
				uint[] relatedIdents = Device.GetRelatedIdents(m_identInfos[selectedComboChannel-1].dwIdent);
				// Every line whose ident appears in the related list gets the same unit, both in
				// the data and in the list cell.
				foreach (uint dwIdent in relatedIdents)
				{
					for (int n = 0; n < m_listDisplay.Items.Count; n++)
					{
						if(dwIdent == m_userViews[n].dwIdent)
						{
							m_userViews[n].unit = units[selectedComboUnit];
							this.m_listDisplay.Items[n].SubItems[2].Text = (String) m_comboUnit.Items[selectedComboUnit];
						}
					}
				}
			}
		}

		private void OnChannelChanged(object sender, EventArgs e)
		{
			if (m_selectedIndex < 0)
			{
				return;
			}

			int selectedComboChannel = m_comboChannel.SelectedIndex;

			// The device target is set before the unit names are looked up through Device.
			Device.CanID = Messbox.CanID;

			// Choosing the blank entry turns the row into a blank line and empties and disables
			// the unit combo.
			if (selectedComboChannel == 0)
			{
				m_userViews[m_selectedIndex].dwIdent = Constants350.IDENT_OF_BLANK_LINE;
				m_userViews[m_selectedIndex].unit = (Einheit)0;

				m_listDisplay.Items[m_selectedIndex].SubItems[1].Text = String.Empty;
				m_listDisplay.Items[m_selectedIndex].SubItems[2].Text = String.Empty;

				m_comboUnit.Items.Clear();
				m_comboUnit.Enabled = false;
				return;
			}

			m_userViews[m_selectedIndex].dwIdent = m_identInfos[selectedComboChannel - 1].dwIdent;
			m_userViews[m_selectedIndex].strViewIdent = m_identInfos[selectedComboChannel - 1].strViewIdent;
			string strViewIdent = m_userViews[m_selectedIndex].strViewIdent;
			m_listDisplay.Items[m_selectedIndex].SubItems[1].Text = Unicode.VisibleChars(strViewIdent);

			m_comboUnit.Items.Clear();
			for (int n = 0; n < m_identInfos[selectedComboChannel - 1].units.Length; n++)
			{
				m_comboUnit.Items.Add(Device.GetUnitName350((int)m_identInfos[selectedComboChannel - 1].units[n]));
			}

			// With no units the unit combo stays disabled. With one unit, it is preselected and
			// locked. With several, the row's current unit is kept if it is offered; otherwise the
			// first unit is chosen and the page is marked dirty.
			switch (m_identInfos[selectedComboChannel-1].units.Length)
			{
				case 0:
					m_comboUnit.Enabled = false;
					break;
				case 1:
					m_comboUnit.SelectedIndex = 0;
					m_comboUnit.Enabled = false;
					break;
				default:
					m_comboUnit.Enabled = true;

					string line = m_listDisplay.Items[m_selectedIndex].SubItems[2].Text;
					int n = m_comboUnit.FindStringExact(line);

					if (n < 0)
					{
						IsDirty = true;
						n = 0;
					}

					m_comboUnit.SelectedIndex = n;
					break;
			}
		}

		#endregion
	}
}

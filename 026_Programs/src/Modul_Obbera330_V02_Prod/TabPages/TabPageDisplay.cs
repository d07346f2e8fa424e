/*
 * Shows the device's display slots as a three-column list (slot number, channel, unit) with a
 * channel combo, a unit combo, and insert/delete buttons for editing the selected slot. The
 * device's slot array and its channel list are loaded when the page is visible while connected.
 * Edits change only the local m_userViews copy and set m_bDirty. Apply writes the whole array
 * back. Dew point and °C share one temperature unit, held in m_unitTemp. A unit choice is copied
 * to every slot whose channel the device reports as related.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Infragistics.Win.Misc;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using MVCore = Infragistics.Win;

using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Dialogs;
using Obbera.UI.Errors;
using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera330General;




namespace Obbera.Modul.Obbera330.TabPages
{
	internal class TabPageDisplay : TabPageConfig
	{
		private ResourceManager m_rm;
		private Database m_database;
		/// <summary>
		/// Set from outside through Device. It must be assigned before Connected becomes true,
		/// because loading and every unit-name lookup go through it.
		/// </summary>
		private Obbera330General m_device;
		private bool m_bConnected;

		/// <summary>
		/// Local working copy of the device's slots, and null while not loaded. The array length
		/// stays fixed: insert and delete shift entries but never resize it.
		/// </summary>
		private UserView[] m_userViews;
		/// <summary>
		/// Channels offered by the device. Entry k appears at m_comboChannel index k+1, because
		/// index 0 is the blank "no channel" entry. Its units arrays are filled lazily and cached
		/// here.
		/// </summary>
		private IdentInfo[] m_identInfos;
		/// <summary>
		/// Row of the list being edited, or -1 when no row is selected.
		/// </summary>
		private int m_selectedIndex;
		/// <summary>
		/// The temperature unit (dew point or °C) applied to every temperature slot.
		/// UpdateListDisplay sets it, defaulting to DEG_C when no slot uses one.
		/// </summary>
		private ElnoRex.Einheit m_unitTemp;

		private ListView m_listDisplay;
		private ComboBox m_comboChannel;
		private ComboBox m_comboUnit;
		private TButtonX m_buttonDelete;
		private TButtonX m_buttonInsert;
		/// <summary>
		/// True once the user has edited something. Apply skips the device write while this is
		/// false.
		/// </summary>
		private bool m_bDirty;




		public TabPageDisplay(ResourceManager rm, Database database):
			base()
		{
			m_rm = rm;
			m_database = database;

			m_bConnected = false;
			m_bDirty = false;

			m_unitTemp = ElnoRex.Einheit.NODEF;

		    Text = Localize.GetText(m_rm, "Tab.Display.Text");

			m_userViews = null;
			m_identInfos = null;
			m_selectedIndex = -1;
		}




		public override void Init()
		{
			m_listDisplay = new ListView();
			m_listDisplay.View = View.Details;
			m_listDisplay.FullRowSelect = true;
			m_listDisplay.GridLines = true;
			m_listDisplay.HideSelection = false;
			m_listDisplay.Activation = ItemActivation.Standard;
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
			// The list must be created before the combos and buttons are used in handlers.
			// OnResizePage lays out all five controls, so it can only run after they all exist.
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

			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
			// Lays out the controls once for the current size, then keeps the layout in step with
			// later resizes.
			OnResizePage(this, EventArgs.Empty);
			TabPage.Resize += new EventHandler(OnResizePage);
		}




		public override Obbera330General Device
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




		public override bool Connected
		{
			// Going offline hides the editor and drops the loaded data. Going online loads at once
			// only if this tab is showing; otherwise OnSelectedTabChanged loads it later, because
			// m_userViews is still null.
			set
			{
				m_bConnected = value;

				m_bDirty = false;

				if (!value)
				{
					m_listDisplay.Hide();
					m_comboChannel.Hide();
					m_comboUnit.Hide();
					m_buttonInsert.Hide();
					m_buttonDelete.Hide();

					m_userViews = null;
					m_identInfos = null;
				}
				else
				{
					if (Selected)
						GetActualDisplayOrder();
				}
			}
		}




		private void GetActualDisplayOrder()
		{
			// Clearing the combo and showing the controls first means the list can be painted
			// before GetIdentInfo is called. The top-level Refresh forces that paint.
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				m_selectedIndex = -1;

				m_userViews = m_device.UserView;
				m_comboChannel.Items.Clear();

				m_listDisplay.Show();
				m_comboChannel.Show();
				m_comboUnit.Show();
			    m_buttonInsert.Show();
				m_buttonDelete.Show();

				UpdateListDisplay();

				TabPage.TopLevelControl.Refresh();

				m_identInfos = m_device.GetIdentInfo();

				m_comboChannel.Items.Add(string.Empty);

				for (int i = 0; i < m_identInfos.Length; i++)
					m_comboChannel.Items.Add(Unicode.VisibleChars(m_identInfos[i].strViewIdent));
			}
			catch
			{
				// Any failure while loading runs the Connected setter with false. That hides the
				// editor and clears both arrays, then message 21009 is shown.
				Cursor.Current = Cursors.Default;
				Connected = false;
				Error.showInfo(m_rm, 21009);
			}

			Cursor.Current = Cursors.Default;
		}




		// Refresh alle Anzeigeelemente
		private void OnResizePage(object sender, EventArgs e)
		{
			// Controls are stacked from the bottom up. For example, with a page height of 300 and
			// a button height of 25, the buttons sit at Top 265, and the combos sit at 265 minus
			// the combo height minus 15. The list fills the space from Top 10 down to 15 above the
			// combos.
			m_buttonInsert.Left = 10;
			m_buttonInsert.Top = TabPage.Height - 10 - m_buttonInsert.Height;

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




		public override bool Apply()
		{
			if (!m_bDirty)
				return true;

			bool boOk = true;

			try
			{
				// The whole slot array is written back in one assignment. On an exception, message
				// 21008 is shown and false is returned.
				m_device.UserView = m_userViews;
			}
			catch
			{
				Error.showInfo(m_rm, 21008);
				boOk = false;
			}

			return boOk;
		}




		private void UpdateListDisplay()
		{
			// Rebuilds every row from m_userViews. Afterwards it reselects the previous row, or
			// row 0 when nothing was selected.
			int intIndex = m_selectedIndex;

			if (intIndex < 0)
				intIndex = 0;

			m_unitTemp = ElnoRex.Einheit.NODEF;

			m_listDisplay.Items.Clear();

			if (m_userViews == null)
				return;

			for (int i = 0; i < m_userViews.Length; i++)
			{
				string strNumber = (i+1).ToString();
				ListViewItem item = new ListViewItem();
				item.Text = strNumber;
				item.Selected = false;

				if (m_userViews[i].viewIdent == ElnoRex.Obbera330General.ViewIdent.VI_NODEF)
				{
					item.SubItems.Add(string.Empty);
					item.SubItems.Add(string.Empty);
				}
				else
				{
					// Makes all temperature slots agree: the first dew-point or °C slot sets
					// m_unitTemp, and later ones are overwritten to it. For example, if row 1 is
					// DEG_C and row 3 is DEW_PNT, row 3 becomes DEG_C in m_userViews.
					if (m_userViews[i].unit == ElnoRex.Einheit.DEW_PNT || 
						m_userViews[i].unit == ElnoRex.Einheit.DEG_C)
					{
						if (m_unitTemp == ElnoRex.Einheit.NODEF)
							m_unitTemp = m_userViews[i].unit;
						else
							m_userViews[i].unit = m_unitTemp;
					}

					string str = m_userViews[i].strViewIdent;
					item.SubItems.Add(Unicode.VisibleChars(str));
					item.SubItems.Add(m_device.GetUnitName330((int)m_userViews[i].unit));
				}

				m_listDisplay.Items.Add(item);
			}

			if (m_unitTemp == ElnoRex.Einheit.NODEF)
				m_unitTemp = ElnoRex.Einheit.DEG_C;

			if (m_userViews.Length > intIndex)
			{
				// Selecting the item can raise the list's SelectedIndexChanged event, which syncs
				// the combos to this row.
				m_listDisplay.Items[intIndex].Selected = true;
				m_selectedIndex = intIndex;
			}
		}




		private void OnInsertLineClicked(object sender, EventArgs e)
		{
			if (m_selectedIndex < 0)
				return;

			// Insert shifts the selected slot and everything after it down by one and puts an
			// empty slot at the selection. Because the length is fixed, the last slot is dropped.
			// For example, with slots [A,B,C,D] and row 1 selected, the result is [A,empty,B,C].
			int intCount = m_userViews.Length;
			UserView[] userViews = new UserView[intCount];

			for (int i = 0; i < m_selectedIndex; i++)
				userViews[i] = m_userViews[i];

			userViews[m_selectedIndex] = new UserView();
			userViews[m_selectedIndex].viewIdent = ViewIdent.VI_NODEF;
			userViews[m_selectedIndex].unit = 0;
			userViews[m_selectedIndex].byIdent = 0;

			for (int i = m_selectedIndex + 1; i < intCount; i++)
				userViews[i] = m_userViews[i-1];

			m_userViews = userViews;

			UpdateListDisplay();
			OnValuesChanged();
			m_bDirty = true;

			m_listDisplay.Focus();
		}




		private void OnDeleteLineClicked(object sender, EventArgs e)
		{
			if (m_selectedIndex < 0)
				return;

			// Delete shifts every slot after the selection up by one and fills the freed last slot
			// with an empty one. For example, [A,B,C,D] with row 1 selected becomes [A,C,D,empty].
			int intCount = m_userViews.Length;
			UserView[] userViews = new UserView[intCount];

			for (int i = 0; i < m_selectedIndex; i++)
				userViews[i] = m_userViews[i];

			for (int i = m_selectedIndex; i < intCount-1; i++)
				userViews[i] = m_userViews[i+1];

			userViews[intCount-1] = new UserView();
			userViews[intCount-1].viewIdent = ViewIdent.VI_NODEF;
			userViews[intCount-1].unit = 0;
			userViews[intCount-1].byIdent = 0;

			m_userViews = userViews;

			UpdateListDisplay();
			OnValuesChanged();
			m_bDirty = true;

			m_listDisplay.Focus();
		}




		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			lock(this)
			{
				int i;
				m_selectedIndex = -1;

				// Scanning downward leaves m_selectedIndex at the lowest selected row, or -1 if
				// none; MultiSelect is off, so at most one row is selected.
				for (i = m_listDisplay.Items.Count-1; i >= 0 ; i--)
				if (m_listDisplay.Items[i].Selected)
					m_selectedIndex = i;

				// An empty channel combo means the channel list is not loaded yet, so there is
				// nothing to sync.
				if (m_comboChannel.Items.Count == 0)
					return;

				if (m_selectedIndex != -1)
				{
					int intIdent = m_comboChannel.SelectedIndex;
					m_buttonDelete.Enabled = true;

					string strViewIdent = m_listDisplay.Items[m_selectedIndex].SubItems[1].Text;

					if (strViewIdent.Length > 0)
					{
						// A channel name that is not in the combo falls back to the blank entry,
						// and OnValuesChanged is called.
						int intIndex = m_comboChannel.FindStringExact(strViewIdent);

						if (intIndex < 0)
						{
							OnValuesChanged();
							intIndex = 0;
						}

						m_comboChannel.SelectedIndex = intIndex;
					}
					else
					{
						m_comboChannel.SelectedIndex = 0;
					}

					// Setting SelectedIndex to its current value raises no change event. In that
					// case OnChannelChanged is called directly so the unit combo still follows the
					// new row.
					if (intIdent == m_comboChannel.SelectedIndex)
						OnChannelChanged(this, EventArgs.Empty);
				}
				else
				{
					m_buttonDelete.Enabled = false;
					m_comboChannel.SelectedIndex = 0;
				}
			}
		}




		private void OnSelectionChangeCommitted(object sender, EventArgs e)
		{
			OnValuesChanged();
			m_bDirty = true;
		}




		private void OnChannelChanged(object sender, EventArgs e)
		{
			lock(this)
			{
				if (m_selectedIndex < 0)
					return;

				int intIndex = m_comboChannel.SelectedIndex;

				// Combo index 0 is the blank entry and clears the slot. Any other index n refers
				// to m_identInfos[n-1].
				if (intIndex == 0)
				{
					m_userViews[m_selectedIndex].viewIdent = ViewIdent.VI_NODEF;
					m_userViews[m_selectedIndex].unit = 0;

					m_listDisplay.Items[m_selectedIndex].SubItems[1].Text = string.Empty;
					m_listDisplay.Items[m_selectedIndex].SubItems[2].Text = string.Empty;

					m_comboUnit.Items.Clear();
					m_comboUnit.Enabled = false;
				}
				else
				{
					m_userViews[m_selectedIndex].viewIdent = m_identInfos[intIndex-1].viewIdent;
					m_userViews[m_selectedIndex].strViewIdent = m_identInfos[intIndex-1].strViewIdent;

					string str = m_userViews[m_selectedIndex].strViewIdent;
					m_listDisplay.Items[m_selectedIndex].SubItems[1].Text = Unicode.VisibleChars(str);

					if (m_identInfos[intIndex-1].units == null)
					{
						// A channel's unit list is asked from the device only the first time it is
						// picked, then cached in m_identInfos.
						m_identInfos[intIndex-1].units = m_device.GetViewUnits(m_identInfos[intIndex-1].viewIdent);
					}

					m_comboUnit.Items.Clear();
					bool boDewDegC = false;

					for (int i = 0; i < m_identInfos[intIndex-1].units.Length; i++)
					{
						m_comboUnit.Items.Add(m_device.GetUnitName330((int)m_identInfos[intIndex-1].units[i]));

						if (m_identInfos[intIndex-1].units[i] == ElnoRex.Einheit.DEG_C ||
							m_identInfos[intIndex-1].units[i] == ElnoRex.Einheit.DEW_PNT)
						{
							boDewDegC = true;
						}
					}

					// With no units the unit combo stays disabled. With one unit it is preselected
					// and locked. With several, the row's current unit is kept; if the channel
					// offers a temperature unit, m_unitTemp is used instead. A unit not found
					// falls back to the first entry, and OnValuesChanged is called.
					switch (m_identInfos[intIndex-1].units.Length)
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
							string strUnit = m_listDisplay.Items[m_selectedIndex].SubItems[2].Text;

							if (boDewDegC)
								strUnit = m_device.GetUnitName330((int)m_unitTemp);

							int intUnitIndex = m_comboUnit.FindStringExact(strUnit);

							if (intUnitIndex < 0)
							{
								OnValuesChanged();
								intUnitIndex = 0;
							}

							m_comboUnit.SelectedIndex = intUnitIndex;
							break;
					}
				}
			}
		}




		private void OnUnitChanged(object sender, EventArgs e)
		{
			if (m_selectedIndex < 0)
				return;

			int intIndex = m_comboChannel.SelectedIndex;

			if (intIndex == 0)
			{
				m_listDisplay.Items[m_selectedIndex].SubItems[2].Text = string.Empty;
				m_userViews[m_selectedIndex].unit = 0;
			}
			else
			{
				// units is still null if this channel's units were never loaded; no unit can be
				// stored then.
				Einheit[] units = m_identInfos[intIndex-1].units;

				if (units == null)
					return;

				int intUnitIndex = m_comboUnit.SelectedIndex;

				if (units.Length > intUnitIndex)
				{
					m_listDisplay.Items[m_selectedIndex].SubItems[2].Text = (string)m_comboUnit.Items[intUnitIndex];
					m_userViews[m_selectedIndex].unit = units[intUnitIndex];

					// Copies the chosen unit to every slot whose channel the device reports as
					// related. The list row count equals m_userViews.Length after
					// UpdateListDisplay.
					uint[] identRelated = Device.GetRelatedIdents((uint)m_identInfos[intIndex-1].viewIdent);

					foreach (uint ident in identRelated)
					{
						for (int i = 0; i < m_listDisplay.Items.Count; i++)
						{
							if (ident == (uint)m_userViews[i].viewIdent)
							{
								m_userViews[i].unit = units[intUnitIndex];
								m_listDisplay.Items[i].SubItems[2].Text = (string)m_comboUnit.Items[intUnitIndex];
							}
						}
					}
				}
			}
		}




	#region Tab event handling methods

		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			if (e.Tab == this)
			{
				// Loads only on the first visit while connected. A later visit keeps the edited,
				// unapplied copy.
				if (m_bConnected && m_userViews == null)
					GetActualDisplayOrder();
				
				m_listDisplay.Focus();
			}
		}

	#endregion

	}
}

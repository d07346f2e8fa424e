/*
 * Builds a settings tab where the user picks up to eight start-page favorites from the module
 * list, puts them in order and gives each a description, all stored as numbered config slots. Init
 * creates both list views from the module list and the config, wires the buttons and the selection
 * handlers, and then lays out the controls. The selection handlers keep the button states and the
 * description box in step, and each edit sets the dirty flag and calls OnDirty. Apply writes the
 * favorites back only when dirty, numbering the slots from one and deleting leftover higher slots.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;

using DalmeRex;
using SydaTia;
using Obbera.UI.Controls;

namespace Obbera.Modul.Service
{
	internal class TabPageInitialPage : TabPageConfigure
	{
		//
		// fields
		//

		private Database				m_database					= null;
		private ResourceManager			m_rm						= null;
		private ProgramType				m_programType				= ProgramType.COMBISOFT;
		private ListView				m_listAvailable				= null;
		private ListView				m_listFavorites				= null;
		private TButtonX				m_buttonAddOne				= null;
		private TButtonX				m_buttonDeleteOne			= null;
		private TButtonX				m_buttonDefault				= null;
		private TButtonX				m_buttonUp					= null;
		private TButtonX				m_buttonDown				= null;
		private Label					m_labelDescription			= null;
		private TextBox				    m_textDescription			= null;
		private TInfoBox				m_infoBox					= null;
		/// <summary>
		/// Set by every edit handler and by the default button, and cleared only in Apply after
		/// writing; while it is false, Apply writes nothing.
		/// </summary>
		private bool					m_bDirty					= false;
		/// <summary>
		/// ModulInfo entries; their order fixes each module's image index, because Init adds one
		/// image per entry in this order and FillFavorites counts the same positions.
		/// </summary>
		private System.Collections.ArrayList	m_arrayModuls			= null;
		//
		// construction
		//
		public TabPageInitialPage(ResourceManager rm, Database database, System.Collections.ArrayList arrayModuls, ProgramType programType)
		{
			m_rm = rm;
			m_database = database;
			m_programType = programType;
			m_arrayModuls = arrayModuls;
			Text = Localize.GetText(m_rm, "Tab.InitialPage.Text");
		}
		//
		// initialization
		//
		public override void Init()
		{
			// available
			m_listAvailable					= new ListView();
			m_listAvailable.Top				= 10;
			m_listAvailable.Left			= 10;
			m_listAvailable.Width			= 200;
			m_listAvailable.View			= System.Windows.Forms.View.Details;
			m_listAvailable.FullRowSelect	= true;
			m_listAvailable.GridLines		= true;
			m_listAvailable.HideSelection	= false;
			m_listAvailable.Activation		= System.Windows.Forms.ItemActivation.Standard;
			m_listAvailable.LabelEdit		= false;
			m_listAvailable.MultiSelect		= false;
			m_listAvailable.AllowColumnReorder = false;
			// Width -2 lets the single column take the width of the list.
			m_listAvailable.Columns.Add(Localize.GetText(m_rm, "Column.AllModuls.Text"), -2, HorizontalAlignment.Left);
			((Control)TabPage).Controls.Add(m_listAvailable);
			// images
			ImageList imageListSmall				= new ImageList();
			imageListSmall.ColorDepth				= ColorDepth.Depth32Bit;
			imageListSmall.ImageSize				= new System.Drawing.Size(32, 32);
			imageListSmall.TransparentColor			= System.Drawing.Color.FromArgb(0, 128, 128);
			m_listAvailable.SmallImageList			= imageListSmall;
			// Each module gets an item whose Tag holds its Index and whose image is the bitmap
			// just added, so item n and image n belong to the same module.
			foreach (ModulInfo modulinfo in m_arrayModuls)
			{
				imageListSmall.Images.Add(modulinfo.Bitmap);
				ListViewItem item = new ListViewItem();
				item.Text = modulinfo.Name;
				item.Tag = modulinfo.Index;
				item.ImageIndex = imageListSmall.Images.Count - 1;
				m_listAvailable.Items.Add(item);
			}

			// favoriten
			m_listFavorites					= new ListView();
			m_listFavorites.Top				= 10;
			m_listFavorites.View			= System.Windows.Forms.View.Details;
			m_listFavorites.FullRowSelect	= true;
			m_listFavorites.GridLines		= true;
			m_listFavorites.HideSelection	= false;
			m_listFavorites.Activation		= System.Windows.Forms.ItemActivation.Standard;
			m_listFavorites.LabelEdit		= false;
			m_listFavorites.MultiSelect		= false;
			m_listFavorites.AllowColumnReorder = false;
			m_listFavorites.Columns.Add(Localize.GetText(m_rm, "Column.Favorites.Text"),
				196, HorizontalAlignment.Left);
			m_listFavorites.Columns.Add(Localize.GetText(m_rm, "Column.Description.Text"),
				-2, HorizontalAlignment.Left);
			// Shares the image list with the available list, so an ImageIndex copied from an
			// available item is valid here too.
			m_listFavorites.SmallImageList = imageListSmall;

			// Filled before the selection handlers are attached further down, so loading the rows
			// does not run them.
			FillFavorites();
			((Control)TabPage).Controls.Add(m_listFavorites);

			// add one
			m_buttonAddOne					= new TButtonX(m_rm, "AddOne");
			m_buttonAddOne.Click			+= OnButtonAddOne;
			((Control)TabPage).Controls.Add(m_buttonAddOne);

			// delete one
			m_buttonDeleteOne				= new TButtonX(m_rm, "DeleteOne");
			m_buttonDeleteOne.Click			+= OnButtonDelete;
			((Control)TabPage).Controls.Add(m_buttonDeleteOne);

			// default
			m_buttonDefault					= new TButtonX(m_rm, "Default");
			m_buttonDefault.Click			+= OnButtonDefault;
			((Control)TabPage).Controls.Add(m_buttonDefault);

			// up
			m_buttonUp						= new TButtonX(m_rm, "Up");
			m_buttonUp.Click				+= OnUpClick;
			((Control)TabPage).Controls.Add(m_buttonUp);

			// down
			m_buttonDown					= new TButtonX(m_rm, "Down");
			m_buttonDown.Click				+= OnDownClick;
			((Control)TabPage).Controls.Add(m_buttonDown);

			// description label
			m_labelDescription				= new TLabel();
			m_labelDescription.Text			= Localize.GetText(m_rm, "Column.Description.Text");
			((Control)TabPage).Controls.Add(m_labelDescription);

			// description textbox
			m_textDescription				= new TTextBox();
			((Control)TabPage).Controls.Add(m_textDescription);

			// infobox
			m_infoBox						= new TInfoBox(Localize.GetText(m_rm, "Infobox.InitialPage.Text"),
				10, 100, 100, 100);
			((Control)TabPage).Controls.Add(m_infoBox);

			// events
			m_listAvailable.SelectedIndexChanged += OnAvailableIndexChanged;
			m_listFavorites.SelectedIndexChanged += OnFavoritesIndexChanged;
			// select first
			if (m_listAvailable.Items.Count > 0)
			{
				m_listAvailable.Items[0].Selected = true;
			}
			if (m_listFavorites.Items.Count > 0)
			{
				m_listFavorites.Items[0].Selected = true;
			}
			// Attached only after the first selection has copied its description into the box, so
			// that copy does not mark the page dirty.
			m_textDescription.TextChanged		+= OnDescriptionChanged;
			SetGrayAvailable();
			((Control)TabPage).Resize			+= OnResize;
			// Runs once for the starting layout; later sizes come through the Resize event.
			OnResize(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// resize controls
		/// </summary>
		private void OnResize(System.Object sender, System.EventArgs e)
		{
			// Each control is placed relative to the one before it, so the order of these
			// assignments matters. Example: on a tab 700 wide the favorites list starts 15 right
			// of the add button and is 700 - Left - 20 wide.
			m_listAvailable.Height = ((Control)TabPage).Height - 100;
			m_buttonAddOne.Location = new System.Drawing.Point(m_listAvailable.Right + 15, 80);

			m_buttonDeleteOne.Left = m_buttonAddOne.Left;
			m_buttonDeleteOne.Top = m_buttonAddOne.Bottom + 10;
			m_buttonDefault.Left = m_buttonAddOne.Left;
			m_buttonDefault.Top = m_buttonDeleteOne.Bottom + 10;

			m_listFavorites.Left = m_buttonAddOne.Right + 15;
			m_listFavorites.Width = ((Control)TabPage).Width - m_listFavorites.Left - 20;
			m_listFavorites.Height = ((Control)TabPage).Height - 100;

			m_buttonUp.Left = m_listFavorites.Left;
			m_buttonUp.Top = m_listFavorites.Bottom + 16;

			m_buttonDown.Left = m_listFavorites.Left;
			m_buttonDown.Top = m_buttonUp.Bottom + 10;

			m_labelDescription.Left = m_buttonUp.Right + 15;
			m_labelDescription.Top = m_buttonUp.Top + 2;

			m_textDescription.Top = m_buttonDown.Top;
			m_textDescription.Left = m_buttonDown.Right + 15;
			m_textDescription.Width = ((Control)TabPage).Width - m_textDescription.Left - 20;

			// The info box spans from the top of Up to the bottom of Down and keeps the Left it
			// got in Init.
			m_infoBox.Top = m_buttonUp.Top;
			m_infoBox.Height = m_buttonDown.Bottom - m_infoBox.Top;
			m_infoBox.Width = m_buttonDeleteOne.Right - m_infoBox.Left;
		}
		/// <summary>
		/// check if favorites possible
		/// </summary>
		private void OnAvailableIndexChanged(System.Object sender, System.EventArgs e)
		{
			// Adding is enabled only when an available item is selected, the favorites list has
			// fewer than eight entries and the selected module is not yet a favorite.
			if (m_listAvailable.SelectedItems.Count == 0)
			{
				m_buttonAddOne.Enabled = false;
				return;
			}
			if (m_listFavorites.Items.Count >= 8)
			{
				m_buttonAddOne.Enabled = false;
				return;
			}
			ListViewItem	item	= m_listAvailable.SelectedItems[0];
			int				index	= (int)item.Tag;
			// Tags hold module indices on both lists, so a duplicate is found by comparing Tags.
			for (int i = 0; i < m_listFavorites.Items.Count; i++)
			{
				int favIndex = (int)m_listFavorites.Items[i].Tag;
				if (favIndex == index)
				{
					m_buttonAddOne.Enabled = false;
					return;
				}
			}
			m_buttonAddOne.Enabled = true;
		}
		/// <summary>
		/// check delete allowed, up, down
		/// </summary>
		private void OnFavoritesIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (m_listFavorites.SelectedItems.Count == 0)
			{
				m_buttonDeleteOne.Enabled = false;
				m_buttonUp.Enabled = false;
				m_buttonDown.Enabled = false;
				m_textDescription.Text = string.Empty;
				m_textDescription.Enabled = false;
				return;
			}
			m_textDescription.Enabled = true;
			// Each favorite keeps its description in the second column, subitem 1.
			m_textDescription.Text = m_listFavorites.SelectedItems[0].SubItems[1].Text;

			m_buttonDeleteOne.Enabled = true;
			// Up is enabled for every row but the first and Down for every row but the last; with
			// a single entry both stay disabled.
			int iSel = m_listFavorites.SelectedIndices[0];
			if (iSel > 0)
			{
				m_buttonUp.Enabled = true;
			}
			else
			{
				m_buttonUp.Enabled = false;
			}
			if (iSel < m_listFavorites.Items.Count - 1)
			{
				m_buttonDown.Enabled = true;
			}
			else
			{
				m_buttonDown.Enabled = false;
			}
		}
		/// <summary>
		/// fill favorites
		/// </summary>
		private void FillFavorites()
		{
			m_listFavorites.Items.Clear();
			Config config = new Config(m_database);
			// Reads slots 1 to 32; a slot value of 0 is empty and skipped, and an index not found
			// in m_arrayModuls adds no row. Gaps close up, so slots 1, 3 and 4 give three rows.
			for (int i = 1; i <= 32; i++)
			{
				int favIndex = System.Convert.ToInt32(config.getValue("FavoriteIndex" + i.ToString(), "0"));
				if (favIndex != 0)
				{
					int modIndex = 0;
					foreach (ModulInfo info in m_arrayModuls)
					{
						if (favIndex == info.Index)
						{
							ListViewItem item	= new ListViewItem();
							item.Text			= info.Name;
							item.SubItems.Add(config.getValue("FavoriteDescription" + i.ToString(), string.Empty));
							// modIndex counts positions in m_arrayModuls, which is the image index
							// Init gave that module.
							item.ImageIndex		= modIndex;
							item.Tag			= favIndex;
							m_listFavorites.Items.Add(item);
							break;
						}
						modIndex++;
					}
				}
			}
		}
		/// <summary>
		/// delete one
		/// </summary>
		private void OnButtonDelete(System.Object sender, System.EventArgs e)
		{
			if (m_listFavorites.SelectedItems.Count == 0)
			{
				return;
			}
			m_listFavorites.Items.Remove(m_listFavorites.SelectedItems[0]);
			// The removed module is drawn in the normal color again in the available list.
			SetGrayAvailable();
			m_bDirty = true;
			OnDirty();
		}
		/// <summary>
		/// add one
		/// </summary>
		private void OnButtonAddOne(System.Object sender, System.EventArgs e)
		{
			if (m_listAvailable.SelectedItems.Count == 0)
			{
				return;
			}
			ListViewItem item	= new ListViewItem();
			item.Text			= m_listAvailable.SelectedItems[0].Text;
			item.ImageIndex		= m_listAvailable.SelectedItems[0].ImageIndex;
			int index			= (int)m_listAvailable.SelectedItems[0].Tag;
			item.Tag			= index;
			// A new favorite's description starts out as the module name.
			item.SubItems.Add(item.Text);
			m_listFavorites.Items.Add(item);
			// Running the check again disables AddOne now that the selected module is a favorite.
			OnAvailableIndexChanged(sender, e);
			SetGrayAvailable();
			m_bDirty = true;
			OnDirty();
		}
		/// <summary>
		/// default
		/// </summary>
		private void OnButtonDefault(System.Object sender, System.EventArgs e)
		{
			// The favorites are then reloaded from the config, so the list shows whatever
			// SetDefault left there; the dirty flag makes the next Apply write this list back.
			InitStartPage.SetDefault(m_programType, m_database, m_rm);
			FillFavorites();
			SetGrayAvailable();
			m_bDirty = true;
			OnDirty();
		}
		/// <summary>
		/// ein eintrag nach oben
		/// </summary>
		private void OnUpClick(System.Object sender, System.EventArgs e)
		{
			if (m_listFavorites.SelectedItems.Count == 1)
			{
				int iSel = m_listFavorites.SelectedIndices[0];
				if (iSel > 0)
				{
					// The clone keeps text, description, Tag and image; it is inserted one place
					// higher and marked selected so the selection follows the moved row, for
					// example from index 2 to 1.
					ListViewItem item = (ListViewItem)m_listFavorites.SelectedItems[0].Clone();
					m_listFavorites.Items.RemoveAt(iSel);
					item.Selected = true;
					m_listFavorites.Items.Insert(iSel - 1, item);
					m_bDirty = true;
					OnDirty();
				}
				m_listFavorites.Focus();
			}
		}
		/// <summary>
		/// ein eintrag nach unten
		/// </summary>
		private void OnDownClick(System.Object sender, System.EventArgs e)
		{
			if (m_listFavorites.SelectedItems.Count == 1)
			{
				int iSel = m_listFavorites.SelectedIndices[0];
				if (iSel < m_listFavorites.Items.Count - 1)
				{
					// After RemoveAt the list is one shorter, so inserting at iSel + 1 puts the
					// row just below its old neighbour: [A,B,C] with A selected becomes [B,A,C].
					ListViewItem item = (ListViewItem)m_listFavorites.SelectedItems[0].Clone();
					m_listFavorites.Items.RemoveAt(iSel);
					item.Selected = true;
					m_listFavorites.Items.Insert(iSel + 1, item);
					m_bDirty = true;
					OnDirty();
				}
				m_listFavorites.Focus();
			}
		}
		/// <summary>
		/// set gray
		/// </summary>
		private void SetGrayAvailable()
		{
			// Every available module that is already a favorite is drawn in GrayText and all
			// others in WindowText; called whenever favorites are added, removed or reloaded.
			for (int iAvail = 0; iAvail < m_listAvailable.Items.Count; iAvail++)
			{
				int indexAvail = (int)m_listAvailable.Items[iAvail].Tag;
				bool bFound = false;
				for (int iFav = 0; iFav < m_listFavorites.Items.Count; iFav++)
				{
					int indexFav = (int)m_listFavorites.Items[iFav].Tag;
					if (indexAvail == indexFav)
					{
						bFound = true;
						break;
					}
				}
				if (bFound)
				{
					m_listAvailable.Items[iAvail].ForeColor = System.Drawing.SystemColors.GrayText;
				}
				else
				{
					m_listAvailable.Items[iAvail].ForeColor = System.Drawing.SystemColors.WindowText;
				}
			}
		}
		/// <summary>
		/// description changed
		/// </summary>
		private void OnDescriptionChanged(System.Object sender, System.EventArgs e)
		{
			// Writes back and marks the page dirty only when the box differs from the stored
			// subitem, so copying in the same text changes nothing.
			if (m_listFavorites.SelectedItems.Count == 1)
			{
				string text = m_listFavorites.SelectedItems[0].SubItems[1].Text;
				if (!text.Equals(m_textDescription.Text))
				{
					m_listFavorites.SelectedItems[0].SubItems[1].Text = m_textDescription.Text;
					m_bDirty = true;
					OnDirty();
				}
			}
		}
		//
		// public functions
		//

		/// <summary>
		/// apply to database
		/// </summary>
		/// <returns></returns>
		public override ApplyResult Apply()
		{
			if (m_bDirty)
			{
				Config config = new Config(m_database);
				int iCount = m_listFavorites.Items.Count;
				int iItem;
				// Slots are numbered from 1 in list order, so the stored order is the display
				// order.
				for (iItem = 0; iItem < iCount; iItem++)
				{
					int index = (int)m_listFavorites.Items[iItem].Tag;
					config.setValue("FavoriteIndex" + (iItem + 1).ToString(), index.ToString());
					config.setValue("FavoriteDescription" + (iItem + 1).ToString(), m_listFavorites.Items[iItem].SubItems[1].Text);
				}
				// other favorites in database?
				for (iItem = iCount; iItem < 32; iItem++)
				{
					// Slots past the last favorite that still hold a nonzero index are removed.
					// Example: with five stored and three kept, slots 4 and 5 are deleted.
					int index = System.Convert.ToInt32(config.getValue("FavoriteIndex" + (iItem + 1).ToString(), "0"));
					if (index != 0)
					{
						// Each leftover slot is deleted under its plain key and under the same key
						// prefixed with computer name and user name, joined by dots.
						string subString = System.Windows.Forms.SystemInformation.ComputerName + "." + System.Windows.Forms.SystemInformation.UserName + ".";
						m_database.Delete("Config", "ConfigKey", "FavoriteIndex" + (iItem + 1).ToString());
						m_database.Delete("Config", "ConfigKey", "FavoriteDescription" + (iItem + 1).ToString());
						m_database.Delete("Config", "ConfigKey", subString + "FavoriteIndex" + (iItem + 1).ToString());
						m_database.Delete("Config", "ConfigKey", subString + "FavoriteDescription" + (iItem + 1).ToString());
					}
				}
				m_bDirty = false;
			}
			// Returns OK whether or not anything was written.
			return ApplyResult.OK;
		}
	}
}

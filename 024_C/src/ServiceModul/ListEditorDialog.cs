/*
 * A fixed-size modal dialog edits an ordered list of strings stored as one string with '$' between
 * the entries. The constructor splits the input into a ListBox, and the List property joins the
 * current items back in order. Add, delete, up and down change the items, and the enabled state of
 * the buttons follows the selection and the new-text box. DialogResult becomes OK only through the
 * OK button; every other way of closing leaves Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

using Obbera.UI.Controls;
using SydaTia;

namespace Obbera.Modul.Service
{
	class ListEditorDialog : Form
	{
		private Panel m_panel;
		private ListBox m_listBox;
		private TTextBox m_textNew;
		private TButtonX m_buttonAdd;
		private TButtonX m_buttonDelete;
		private TButtonX m_buttonUp;
		private TButtonX m_buttonDown;

		public ListEditorDialog(ResourceManager rm, string strList)
		{
			this.SuspendLayout();

			// UltrWinToolbars
			UltraToolbarsManager manager = new UltraToolbarsManager();
			manager.Office2007UICompatibility = true;
			// Einstellungsdialog formatieren
			manager.FormDisplayStyle = FormDisplayStyle.Office2007;
			manager.DockWithinContainer = this;

			// Set before anything else, so closing through the title bar also reports Cancel.
			this.DialogResult = DialogResult.Cancel;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Text = Localize.GetText (rm, "Header.ListEditor.Text");
			this.ShowInTaskbar = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Location = new Point (0, 0);
			this.StartPosition = FormStartPosition.CenterParent;
			
			m_panel = new Panel();
			m_panel.Dock = DockStyle.Fill;
			m_panel.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add (m_panel);

			m_listBox = new ListBox();
			m_listBox.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
			// Without this, the ListBox would round its height to whole item rows instead of
			// keeping exactly 250.
			m_listBox.IntegralHeight = false;
			m_listBox.Top = 10;
			m_listBox.Left = 10;
			m_listBox.Width = 250;
			m_listBox.Height = 250;
			m_panel.Controls.Add (m_listBox);

			m_textNew = new TTextBox();
			m_textNew.Left = m_listBox.Left;
			m_textNew.Width = m_listBox.Width;
			m_textNew.Top = m_listBox.Bottom + 15;
			m_panel.Controls.Add (m_textNew);

			m_buttonUp = new TButtonX (rm, "Up");
			m_buttonUp.Enabled = false;
			m_buttonUp.Left = m_listBox.Right + 15;
			m_buttonUp.Click += new EventHandler(OnUpButton);
			m_panel.Controls.Add(m_buttonUp);

			// Starts enabled, unlike Up and Delete, and is only adjusted once SelectedIndexChanged
			// runs; OnDownButton guards the case where nothing is selected.
			m_buttonDown = new TButtonX (rm, "Down");
			m_buttonDown.Left = m_listBox.Right + 15;
			m_buttonDown.Click += new EventHandler(OnDownButton);
			m_panel.Controls.Add(m_buttonDown);

			m_buttonDelete = new TButtonX (rm, "Delete");
			m_buttonDelete.Enabled = false;
			m_buttonDelete.Left = m_listBox.Right + 15;
			m_buttonDelete.Top = m_listBox.Bottom - m_buttonDelete.Height;
			m_buttonDelete.Click += new EventHandler(OnDeleteButton);
			m_panel.Controls.Add(m_buttonDelete);

			// Down and Up are stacked upward from Delete with 10-pixel gaps, so the column of
			// buttons ends level with the bottom of the list box.
			m_buttonDown.Top = m_buttonDelete.Top - 10 - m_buttonDown.Height;
			m_buttonUp.Top = m_buttonDown.Top - 10 - m_buttonUp.Height;

			m_buttonAdd = new TButtonX (rm, "Add");
			m_buttonAdd.Enabled = false;
			m_buttonAdd.Enabled = false;
			m_buttonAdd.Left = m_listBox.Right + 15;
			m_buttonAdd.Top = m_textNew.Top;
			m_buttonAdd.Click += new EventHandler(OnAddButton);
			m_panel.Controls.Add (m_buttonAdd);

			TButtonX okButton = new TButtonX (rm, "OK");
			okButton.Location = new Point (10, m_textNew.Bottom + 25);
			okButton.Click += new EventHandler(OnOKButtonClick);
			m_panel.Controls.Add (okButton);

			TButtonX cancelButton = new TButtonX (rm, "Cancel");
			cancelButton.Location = new Point (okButton.Width+25, okButton.Top);
			cancelButton.Click += new EventHandler(OnCancelButtonClick);
			m_panel.Controls.Add (cancelButton);

			this.Height = okButton.Bottom + 75;
			this.Width = m_buttonAdd.Right+24;

			// Element hinzufügen
			if (strList.Length > 0)
			{
				// An empty input is skipped because Split would turn it into one empty entry.
				// "a$b" gives two items, while "a$$b" keeps an empty middle item, since Split
				// without options keeps empty parts.
				string[] parts = strList.Split ('$');
				for (int i=0 ; i<parts.Length ; i++)
				{
					m_listBox.Items.Add (parts[i]);
				}
				if (m_listBox.Items.Count > 0)
				{
					// Selecting the first item raises SelectedIndexChanged, which enables Delete,
					// and enables Down when there are two or more items.
					m_listBox.SelectedIndex = 0;
				}
			}
			
			m_textNew.TextChanged += new EventHandler(OnTextChanged);
			this.ResumeLayout();
		}

		/// <summary>
		/// Joins the items with '$' between them and none at the end; items "a" and "b" give "a$b",
		/// and an empty list gives an empty string.
		/// </summary>
		public string List
		{
			get
			{
				string strList=string.Empty;
				for (int i=0; i<m_listBox.Items.Count ; i++)
				{
					if (i > 0)
					{
						strList += "$";
					}
					strList += m_listBox.Items[i] as string;
				}
				return strList;
			}
		}

		private void OnOKButtonClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Up is enabled only when an item above exists, Down only when one below exists, and
		/// Delete whenever something is selected. With no selection, all three are disabled.
		/// </summary>
		private void OnSelectedIndexChanged (object sender, EventArgs e)
		{
			int index = m_listBox.SelectedIndex;
			if (index < 0)
			{
				m_buttonUp.Enabled = false;
				m_buttonDown.Enabled = false;
				m_buttonDelete.Enabled = false;
			}
			else
			{
				m_buttonDelete.Enabled = true;
				m_buttonUp.Enabled = (index > 0);
				m_buttonDown.Enabled = (index < m_listBox.Items.Count-1);
			}
		}

		private void OnTextChanged (object sender, EventArgs e)
		{
			if (m_textNew.Text.Length > 0)
			{
				m_buttonAdd.Enabled = true;
			}
			else
			{
				m_buttonAdd.Enabled = false;
			}
		}

		/// <summary>
		/// Moves the selected item up one place by removing it and inserting it one position
		/// higher. Reselecting it raises SelectedIndexChanged, which updates the Up and Down
		/// buttons.
		/// </summary>
		private void OnUpButton (object sender, EventArgs e)
		{
			int index = m_listBox.SelectedIndex;
			if (index < 1)
			{
				return;
			}
			string thisString = m_listBox.Items[index] as string;
			
			m_listBox.Items.RemoveAt (index);
			
			m_listBox.Items.Insert (index-1, thisString);
			m_listBox.SelectedIndex = index-1;
		}

		private void OnDownButton (object sender, EventArgs e)
		{
			int index = m_listBox.SelectedIndex;
			// Also returns when the last item or nothing is selected, which covers Down being
			// enabled on an empty list.
			if (index < 0 || index >= m_listBox.Items.Count-1)
			{
				return;
			}
			string thisString = m_listBox.Items[index] as string;
			
			m_listBox.Items.RemoveAt (index);
			
			m_listBox.Items.Insert (index+1, thisString);
			m_listBox.SelectedIndex = index+1;
		}

		private void OnDeleteButton (object sender, EventArgs e)
		{
			int index = m_listBox.SelectedIndex;
			if (index < 0)
			{
				return;
			}
			m_listBox.Items.RemoveAt(index);
			// After a delete, the selection moves to the first item, not to the neighbour. When
			// the list becomes empty, nothing is selected.
			if (m_listBox.Items.Count > 0)
			{
				m_listBox.SelectedIndex = 0;
			}
		}

		private void OnAddButton (object sender, EventArgs e)
		{
			string newString = m_textNew.Text;
			if (newString.Length == 0)
			{
				return;
			}
			
			// New text is appended at the end and selected. Clearing the text box then fires
			// OnTextChanged, which disables Add again.
			m_listBox.Items.Add (newString);
			m_listBox.SelectedIndex = m_listBox.Items.Count-1;
			
			m_textNew.Text = string.Empty;
		}
	}
}

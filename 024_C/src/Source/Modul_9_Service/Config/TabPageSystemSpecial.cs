/*
 * Edits ten special system fields. Each field holds a text value and an optional list, stored in
 * Config under System.Special01 to System.Special10 and the same keys with a List suffix. Every
 * row has an Entry/List radio pair and a button that opens ListEditorDialog for that row's list.
 * The handlers find the row by comparing the sender against the arrays. Lists are kept in m_list
 * between edits. When anything has changed, Apply writes text and list for all rows, storing an
 * empty list for rows in entry mode, and an empty stored list is what makes a row start in entry
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;

using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Service
{
	internal class TabPageSystemSpecial : TabPageConfigure
	{
		Database m_database;
		ResourceManager m_rm;

		/// <summary>
		/// Row count used to size every array and to bound every loop.
		/// </summary>
		int m_iMaxFields = 10;

		TLabel[] m_labelField;
		TTextBox[] m_textField;
		TRadioButton[] m_radioEntry;
		TRadioButton[] m_radioList;
		TButtonX[] m_buttonList;

		/// <summary>
		/// Per-row list text as loaded or as last confirmed in the editor. It is kept while the row
		/// is in entry mode, so switching back to List before Apply restores it.
		/// </summary>
		String[] m_list;
		
		bool m_bDirty;

		TInfoBox m_infoBox;

		public TabPageSystemSpecial(ResourceManager rm, Database database)
		{
			m_bDirty = false;

			m_rm = rm;
			m_database = database;
			Text = Localize.GetText(m_rm, "Tab.SpecialSystem.Text");
		}

		public override void Init()
		{
			Config config = new Config(m_database);

			TabPage.AutoScroll = true;

			m_list = new String[m_iMaxFields];

			m_labelField = new TLabel[m_iMaxFields];
			for (int i = 0; i < m_iMaxFields; i++)
			{
				// First pass places rows 24 px apart; the loop after the buttons repositions every
				// row once the button height is known.
				m_labelField[i] = new TLabel(Localize.GetText(m_rm, "Label.Field.Text") + " " + (i+1), 10, 10+24*i);
				TabPage.Controls.Add(m_labelField[i]);
			}

			int left = m_labelField[m_iMaxFields-1].Right + 10;

			m_textField = new TTextBox[m_iMaxFields];
			for (int i = 0; i < m_iMaxFields; i++)
			{
				// Key for row i is System.Special plus the two-digit row number. For example, i =
				// 0 gives System.Special01 and System.Special01List, each read with an empty
				// string as the default.
				m_list[i] = config.getValueLong("System.Special" + (i+1).ToString().PadLeft(2,'0') + "List", "");
				m_textField[i] = new TTextBox();
				m_textField[i].Text = config.getValue("System.Special" + (i+1).ToString().PadLeft(2,'0'), "");
				m_textField[i].Left = left;
				m_textField[i].Top = 10+24*i;
				m_textField[i].Width = 150;
				TabPage.Controls.Add(m_textField[i]);
			}

			// Created only to measure the localized caption and never added to the tab; the radio
			// width is that width plus 30 px.
			TLabel radioEntry = new TLabel(Localize.GetText(m_rm, "Radio.Entry.Text"), 50, 50);
			int radioWidth = radioEntry.Width + 30;
			left = m_textField[0].Right + 20;

			m_radioEntry = new TRadioButton[m_iMaxFields];
			for (int i = 0; i < m_iMaxFields; i++)
			{
				m_radioEntry[i] = new TRadioButton();
				m_radioEntry[i].Text = Localize.GetText(m_rm, "Radio.Entry.Text");
				m_radioEntry[i].Left = left;
				m_radioEntry[i].Width = radioWidth;
				m_radioEntry[i].Top = 10+24*i;
				// AutoCheck is off so that a click does not uncheck radios in other rows; the
				// Click handlers set each row's pair by hand.
				m_radioEntry[i].AutoCheck = false;
				TabPage.Controls.Add(m_radioEntry[i]);
			}

			left += radioWidth;

			TLabel radioList = new TLabel(Localize.GetText(m_rm, "Radio.List.Text"), 100, 100);
			radioWidth = radioList.Width + 30;

			m_radioList = new TRadioButton[m_iMaxFields];
			for (int i = 0; i < m_iMaxFields; i++)
			{
				m_radioList[i] = new TRadioButton();
				m_radioList[i].Text = Localize.GetText(m_rm, "Radio.List.Text");
				m_radioList[i].Left = left;
				m_radioList[i].Width = radioWidth;
				m_radioList[i].Top = 10+24*i;
				m_radioList[i].AutoCheck = false;
				TabPage.Controls.Add(m_radioList[i]);
			}

			left += radioWidth;

			m_buttonList = new TButtonX[m_iMaxFields];
			for (int i = 0; i < m_iMaxFields; i++)
			{
				m_buttonList[i] = new TButtonX(m_rm, "SystemList");
				m_buttonList[i].Left = left;
				m_buttonList[i].Top = 10+24*i;
				TabPage.Controls.Add(m_buttonList[i]);
			}

			// Row pitch is the button height plus 8 px, and labels sit 2 px lower than the other
			// controls in the row.
			int dist = m_buttonList[0].Height + 8;
			for (int i = 0; i < m_iMaxFields; i++)
			{
				m_labelField[i].Top = 12 + i * dist;
				m_textField[i].Top = 10 + i * dist;
				m_radioEntry[i].Top = 10 + i * dist;
				m_radioList[i].Top = 10 + i * dist;
				m_buttonList[i].Top = 10 + i * dist;
			}

			String text = Localize.GetText(m_rm, "Infobox.SystemSpecial1.Text") + " " + 
						  Localize.GetText(m_rm, "Infobox.SystemSpecial2.Text") + " " + 
						  Localize.GetText(m_rm, "Infobox.SystemSpecial3.Text");

			m_infoBox = new TInfoBox(text, 10, 20, 500, 80);
            TabPage.Controls.Add(m_infoBox);

			for (int i = 0; i < m_iMaxFields; i++)
			{
				// A row with no stored list starts in entry mode with its list button disabled.
				if (m_list[i].Length == 0)
				{
					m_radioEntry[i].Checked = true;
					m_radioList[i].Checked = false;
					m_buttonList[i].Enabled = false;
				}
				else
				{
					m_radioEntry[i].Checked = false;
					m_radioList[i].Checked = true;
					m_buttonList[i].Enabled = true;
				}
				// Handlers are attached only after the text boxes are filled and the radios set,
				// so loading does not mark the page dirty.
				m_textField[i].TextChanged += new EventHandler(this.OnTextChanged);
				m_radioEntry[i].Click += new EventHandler(this.OnRadioEntryClicked);
				m_radioList[i].Click += new EventHandler(this.OnRadioListClicked);
				m_buttonList[i].Click += new EventHandler(this.OnButtonListClicked);
			}

			TabPage.Resize += new EventHandler(this.OnResize);
			OnResize(this, EventArgs.Empty);
		}

		void OnResize(object sender, EventArgs e)
		{
			// Places the info box 90 px above the tab bottom but no higher than 20 px below the
			// last text field; AutoScroll keeps the rows reachable when the tab is small.
			int top = m_textField[m_iMaxFields-1].Bottom + 20;
			if (TabPage.Height - 90 > top)
				top = TabPage.Height - 90;

			m_infoBox.Top = top;
			m_infoBox.Width = TabPage.Width - 30;
		}

		void OnTextChanged(object sender, EventArgs e)
		{
			m_bDirty = true;
			OnDirty();
		}
		
		public override ApplyResult Apply()
		{
			if (m_bDirty)
			{
				Config config = new Config(m_database);
				for (int i = 0; i < m_iMaxFields; i++)
				{
					config.setValue("System.Special" + (i+1).ToString().PadLeft(2,'0'), m_textField[i].Text);
					String v = m_list[i];
					// Entry rows store an empty list, which Init later reads back as entry mode.
					if (!m_radioList[i].Checked)
						v = "";
					config.setValueLong("System.Special" + (i+1).ToString().PadLeft(2,'0') + "List", v);

				}

				m_bDirty = false;
			}
			return ApplyResult.OK;
		}

		void OnRadioEntryClicked(object sender, EventArgs e)
		{
			for (int i = 0; i < m_iMaxFields; i++)
			{
				// Finds the row of the clicked radio; clicking a radio that is already checked
				// still marks the page dirty.
				if ((RadioButton)sender == m_radioEntry[i])
				{
					m_radioEntry[i].Checked = true;
					m_radioList[i].Checked = false;
					m_buttonList[i].Enabled = false;
					OnTextChanged(sender, e);
					return;
				}
			}
		}

		void OnRadioListClicked(object sender, EventArgs e)
		{
			for (int i = 0; i < m_iMaxFields; i++)
			{
				if ((RadioButton)sender == m_radioList[i])
				{
					m_radioEntry[i].Checked = false;
					m_radioList[i].Checked = true;
					m_buttonList[i].Enabled = true;
					OnTextChanged(sender, e);
					return;
				}
			}
		}

		void OnButtonListClicked(object sender, EventArgs e)
		{
			for (int i = 0; i < m_iMaxFields; i++)
			{
				if ((TButtonX)sender == m_buttonList[i])
				{
					ListEditorDialog listEditorDialog = new ListEditorDialog(m_rm, m_list[i]);
					// Cancelling leaves the row's list and the dirty flag unchanged.
					if (listEditorDialog.ShowDialog() != DialogResult.OK)
						return;

					m_list[i] = listEditorDialog.List;
					OnTextChanged(sender, e);

					return;
				}
			}
		}
	}
}

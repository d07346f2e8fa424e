/*
 * Shows the device's free memory as a percentage and offers a button that clears that memory. Init
 * creates the labels and button and must run before Connected is set, because the setter uses
 * those controls. Setting Connected shows or hides the page, enables or disables the button, and
 * either clears the value or reads it once. After that, OnTimerTick refreshes the value only while
 * the page is connected and selected. The button stays pinned to the bottom-left corner as the
 * page resizes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using ElnoRex.Obbera312;
using ElnoRex;
using Interface = Obbera.Modul.Interface;

namespace Obbera.Modul.Obbera312.TabPagesConfig
{
	internal class TabPageMemory : TabPageConfig
	{

		#region Membervariables

		private ResourceManager m_rm;
		private Database m_database;
		private ElnoRex.Obbera312.Obbera312 m_obbera312;

		private Label		m_labelAvailMemText;
		private Label		m_labelAvailMemValue;
		private TButtonX	m_buttonClearMemory;
		/// <summary>
		/// Set by Connected; OnTimerTick polls the device only while this is true.
		/// </summary>
		bool m_bConnected;

		#endregion

		#region Constructor
		public TabPageMemory(ResourceManager rm, Database database)
			: base()
		{
			m_rm = rm;
			m_database = database;
            Text = Localize.GetText(m_rm, "Tab.Memory.Text");
		}

		#endregion

		#region Public Functions
		public override void Init(ElnoRex.Obbera312.Obbera312 obbera312)
		{
			m_obbera312 = obbera312;
			
			// Avail Memory 
			m_labelAvailMemText = new TLabel(Localize.GetText(m_rm, "Label.AvailMem.Text"), 10, 10);
            TabPage.Controls.Add(m_labelAvailMemText);
			// The value label sits 15 pixels past the right edge of the text label, so it follows
			// the width of the localized text.
			int x = m_labelAvailMemText.Right +15;
			m_labelAvailMemValue = new TLabel(String.Empty, x, 10);
			TabPage.Controls.Add(m_labelAvailMemValue);

			m_buttonClearMemory = new TButtonX(m_rm, "ClearMemory");
			m_buttonClearMemory.Click += new EventHandler(OnClearMemoryClick);
			TabPage.Controls.Add(m_buttonClearMemory);

			// Starts disconnected: the page is hidden, the button disabled and the value blank.
			Connected = false;

			// Called once directly so the button is placed before any Resize event fires.
			OnResizePage(this, EventArgs.Empty);
			TabPage.Resize += new EventHandler(OnResizePage);
		}

		public override bool Connected
		{
			set
			{
				m_bConnected = value;
				Visible = value;
				m_buttonClearMemory.Enabled = value;

				if (value == false)
				{
					m_labelAvailMemValue.Text = String.Empty;
				}
				else
				{
					try
					{
						Config Config = new Config(m_database);
						// One decimal place, e.g. 57.26 becomes "57.3 %"; if the read throws, the
						// label keeps its previous text.
						m_labelAvailMemValue.Text = m_obbera312.FreeMemory.ToString("F1") + " %";
					}
					catch
					{						
					}

				}
			}
		}


		private void OnResizePage(object sender, EventArgs e)
		{
			// Keeps the button 10 pixels from the left and bottom edges, e.g. page height 300 and
			// button height 23 give y = 267.
			m_buttonClearMemory.Location = new Point(10, TabPage.Height - 10 - m_buttonClearMemory.Height);
		}

		#endregion Form Events

		#region Data

		public override void OnTimerTick()
		{
			if (m_bConnected)
			{
				if (Selected)
				{
					try {
						m_labelAvailMemValue.Text = m_obbera312.FreeMemory.ToString("F1") + " %";
					} 
					catch (Exception ex)
					{
						// A failed read puts the exception message in place of the value; the next
						// successful tick overwrites it.
						m_labelAvailMemValue.Text = ex.Message;
					}
				}
			}
		}

		#endregion Data

		#region Button Clicks
		private void OnClearMemoryClick(object sender, EventArgs e)
		{
            try
            {
                m_obbera312.ClearMemory();
            }
            catch (Exception ex)
            {
                // Device errors are reported to the user as error 26010 instead of being
                // propagated.
                Obbera.UI.Errors.Error.showErrorText(m_rm, 26010, ex.Message);
            }
		}

		#endregion Button Clicks
	}
}

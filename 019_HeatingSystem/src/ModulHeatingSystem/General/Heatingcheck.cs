/*
 * Adds a heating-check module to the host program. ShowModul decides visibility from edit rights
 * and configuration, and Activate builds an Infragistics tab control with eight check pages in a
 * fixed order plus shared Back and Next buttons. The system id and system data id are kept in step
 * across all pages: the location page and the history page are the sources, and anonymous handlers
 * push their values to every page when they change. Page state events feed OnStateChanged, which
 * combines all page states and picks the green or red Next button for the selected page.
 * Deactivate saves each page's configuration and tears everything down, so Activate must have run
 * first.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI;
using Obbera.UI.Controls;

namespace Obbera.Modul.HeatingSystem
{
	/// <summary>
	/// Modul heating system
	/// </summary>
	public class Heatingcheck : Interface
	{
		#region Datamember
		private ResourceManager m_rm;				// resource manager
		private Database m_database;				// database
		private Panel m_modulPanel;					// tab panel
		private ProgramType m_programType;			// programm type
		/// <summary>
		/// Seeds the pages when Activate creates them, then is overwritten by the location page's
		/// SystemID, so a value passed to SetActualSystem is only a starting point.
		/// </summary>
		private string m_strActualSystemID;			// actual system id
		private UltraTabControl m_tabControl;		// tab control
		/// <summary>
		/// Kept in the same order as the tabs, so a page's position here equals its tab index;
		/// OnStateChanged and Deactivate walk this list.
		/// </summary>
		private List<TabPageHeatingcheck> m_tabPages;	// tab pages
		private TButtonX m_buttonBack;				// button back
		private TButtonEx m_buttonNextGreen;		// next green without error
		private TButtonEx m_buttonNextRed;			// next red with error
		#endregion

		#region Modul construction / destruction
		public Heatingcheck()
		{
			m_rm = new ResourceManager("Obbera.Modul.HeatingSystem.ModulHeatingSystem", this.GetType().Assembly);
			m_strActualSystemID = string.Empty;
		}
		#endregion

		#region Virtual method from Interface to overwrite
		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			// Without the Edit flag in the rights bit mask the module is hidden whatever the
			// configuration says; the program type is stored only when edit rights exist.
			if ((userRights & UserRights.Edit) == 0)
			{
				return false;
			}

			m_programType = programType;

			return config.HasHeizungscheck;
		}

		public override string GetCategory()
		{
			return m_rm.GetString("CategorySystem");
		}

		public override string GetName()
		{
			return Localize.GetText(m_rm, "Modul.Heatingcheck.Text");
		}

		public override int GetIndex()
		{
			// sort at the end of system modules, because of label read
			return 150;
		}

		public override Bitmap GetBitmap()
		{
			return (Bitmap)m_rm.GetObject("Modul.Heatingcheck.Bitmap32");
		}

		public override void SetActualSystem(string actualSystemID)
		{
			m_strActualSystemID = actualSystemID;
		}

		public override bool IsEnabled()
		{
			return true;
		}

		public override int Activate(Panel panel, Database dataBase)
		{
			m_database = dataBase;
			// Layout stays suspended while all controls are built and is resumed just before the
			// return at the end.
			panel.SuspendLayout();
			m_modulPanel = panel;
			OnModulHeader(Localize.GetText(m_rm, "Modul.Heatingcheck.Text"));

			// add tabs
			m_tabControl = new UltraTabControl();
			m_tabControl.Dock = DockStyle.Fill;
			// Kept hidden until pages and buttons are in place, then shown in one step.
			m_tabControl.Hide();
			m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
			m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowSizeToFit;
			m_modulPanel.Controls.Add(m_tabControl);

			// create tab pages and add to tab control
			m_tabPages = new List<TabPageHeatingcheck>();

			TabPageLocation tabLocation = new TabPageLocation(m_database, m_rm, m_strActualSystemID, m_programType);
			TabPageHistory tabHistory = new TabPageHistory(m_database, m_rm, m_strActualSystemID, m_programType);
			TabPageBuilding tabBuilding = new TabPageBuilding(m_database, m_rm, m_strActualSystemID, m_programType);

			m_tabPages.Add(tabLocation);					// tab1
			m_tabPages.Add(tabHistory);						// tab2
			m_tabPages.Add(tabBuilding);					// tab3
			m_tabPages.Add(new TabPageHeatgenerator(m_database, m_rm, m_strActualSystemID, m_programType));		// tab4
			m_tabPages.Add(new TabPageHeatdistribution(m_database, m_rm, m_strActualSystemID, m_programType));	// tab5
			m_tabPages.Add(new TabPageHeattransfer(m_database, m_rm, m_strActualSystemID, m_programType));		// tab6
			m_tabPages.Add(new TabPageRemarks(m_database, m_rm, m_strActualSystemID, m_programType));			// tab7
			m_tabPages.Add(new TabPageReport(m_database, m_rm, m_strActualSystemID, m_programType));			// tab8

			foreach (TabPageHeatingcheck tabPage in m_tabPages)
			{
				//Add and init tab page
				m_tabControl.Tabs.Add(tabPage);
				// The resource key is built from the page's Tag: a Tag value T reads the key
				// Tab.T.Text.
				tabPage.Text = Localize.GetText(m_rm, "Tab." + (string)tabPage.Tag + ".Text");
				// Init runs after the page has been added and named; the location page's SystemID
				// is read only after every page has been initialised.
				tabPage.Init();

				// register events
				tabPage.StateChanged += new EventHandler(OnStateChanged);
				// A page can request going back itself, which is routed through the same handler
				// as the Back button.
				tabPage.Back += new EventHandler(OnButtonBack);
			}
			m_tabControl.Tabs[0].Selected = true;

			// check which system id is within the local database
			m_strActualSystemID = tabLocation.SystemID;

			// Every page gets the id resolved by the location page, replacing the one passed to
			// its constructor.
			foreach (TabPageHeatingcheck tabPage in m_tabPages)
			{
				tabPage.SystemID = m_strActualSystemID;
			}

			// show actual system id in window and check whether data for this system id exist
			// in the local database
			OnSystemChanged(m_strActualSystemID);

			// add buttons
			m_buttonBack = new TButtonX(m_rm, "Back");
			m_buttonBack.Enabled = false;
			m_buttonBack.Click += new EventHandler(OnButtonBack);
			// Added to SharedControls rather than to one page, so a single button set serves all
			// tabs; OnResize positions it relative to the selected page.
			m_tabControl.SharedControls.Add(m_buttonBack);

			m_buttonNextRed = new TButtonEx(m_rm, "NextRed", TButtonEx.Schemes.Red19);
			m_buttonNextRed.Click += new EventHandler(OnButtonNext);
			m_tabControl.SharedControls.Add(m_buttonNextRed);

			m_buttonNextGreen = new TButtonEx(m_rm, "NextGreen", TButtonEx.Schemes.Green19);
			m_buttonNextGreen.Click += new EventHandler(OnButtonNext);
			// Only one Next button is visible at a time; the red one starts shown and
			// OnStateChanged swaps them once the page states are known.
			m_buttonNextGreen.Hide();
			m_tabControl.SharedControls.Add(m_buttonNextGreen);

			// show tab control
			m_tabControl.Show();

			// register events
			tabLocation.SystemIDChanged += delegate(object sender, EventArgs e)
			{
				// Repeats the start-up propagation whenever the location page reports a new system
				// id.
				m_strActualSystemID = tabLocation.SystemID;
				foreach (TabPageHeatingcheck tabPage in m_tabPages)
				{
					tabPage.SystemID = m_strActualSystemID;
				}
				OnSystemChanged(m_strActualSystemID);
			};
			tabHistory.SystsmDataIDChanged += delegate(object sender, EventArgs e)
			{
				string strSystemDataID = tabHistory.SystemDataID;
				foreach (TabPageHeatingcheck tabPage in m_tabPages)
				{
					tabPage.SystemDataID = strSystemDataID;
				}
			};
			tabHistory.EmptyHistory += delegate(object sender, EventArgs e)
			{
				// With no history entries the user is sent back to the location page.
				tabLocation.Selected = true;
			};
			// These handlers move the user through the tabs: a double-click in history jumps to
			// the building page, and showing a system id on the location page moves to history.
			tabHistory.DoubleClicked += delegate(object sender, EventArgs e)
			{
				tabBuilding.Selected = true;
			};
			tabLocation.ShowSystemID += delegate(object sender, EventArgs e)
			{
				tabHistory.Selected = true;
			};

			// check which systemdata id are is within the local database
			{
				string strSystemDataID = tabHistory.SystemDataID;
				foreach (TabPageHeatingcheck tabPage in m_tabPages)
				{
					tabPage.SystemDataID = strSystemDataID;
				}

				// Subscribed only after pages and buttons exist; the direct call that follows sets
				// the button states for the first tab without waiting for a change.
				m_tabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
				OnSelectedTabChanged(this, new SelectedTabChangedEventArgs(m_tabControl.Tabs[0], null));
				OnStateChanged(this, EventArgs.Empty);

				//Resize all objects on the panel
				OnResize(this, null);

				// add the event for Resize of panel
				m_modulPanel.Resize += new EventHandler(OnResize);

				panel.ResumeLayout();

				return 0;
			}
		}

		public override bool Deactivate()
		{
			// Removing a newly created delegate works because delegate equality compares target
			// and method, so this detaches the handler added in Activate.
			m_modulPanel.Resize -= new EventHandler(OnResize);

			// save confoguration
			foreach (TabPageHeatingcheck tabPage in m_tabPages)
			{
				// Runs while the pages are still alive, before the tab control is disposed below.
				tabPage.SaveConfig();
			}

			// remove OK button form obbera main panel
			Form form = (Form)m_modulPanel.TopLevelControl;
			// The cast requires the panel to sit on a Form; its AcceptButton is cleared so it no
			// longer points at this module.
			form.AcceptButton = null;

			// remove all tabs
			m_tabPages.Clear();
			m_tabPages = null;
			m_tabControl.Dispose();
			m_tabControl = null;
			m_modulPanel.Controls.Clear();

			return true;
		}
		#endregion

		#region Eventhandler
		private void OnResize(object sender, EventArgs e)
		{
			// resize tab control
			m_tabControl.Left = 0;
			m_tabControl.Top = 0;
			m_tabControl.Width = m_modulPanel.Width;
			m_tabControl.Height = m_modulPanel.Height;

			// reposition buttons
			int iIndex = m_tabControl.SelectedTab.Index;

			// Next buttons sit 15 px from the right edge and 10 px above the bottom of the
			// selected page, and Back stacks 10 px above them. Example: tab width 800, button
			// width 100 and height 30, page height 500 give Left 685, Next Top 460 and, for a 30
			// px Back button, Back Top 420.
			m_buttonNextGreen.Left = m_tabControl.Width - m_buttonNextGreen.Width - 15;
			m_buttonNextGreen.Top = m_tabControl.Tabs[iIndex].TabPage.Height - 10 - m_buttonNextGreen.Height;
			m_buttonNextRed.Left = m_buttonNextGreen.Left;
			m_buttonNextRed.Top = m_buttonNextGreen.Top;
			m_buttonBack.Left = m_buttonNextGreen.Left;
			m_buttonBack.Top = m_buttonNextGreen.Top - m_buttonBack.Height - 10;
		}

		/// <summary>
		/// Select next tab
		/// </summary>
		private void OnButtonNext(object sender, EventArgs e)
		{
			// find next visble tab
			for (int i = m_tabControl.SelectedTab.Index + 1; i < m_tabControl.Tabs.Count; i++)
			{
				// Invisible tabs are skipped; if no visible tab follows, the selection stays where
				// it is.
				if (m_tabControl.Tabs[i].Visible)
				{
					m_tabControl.Tabs[i].Selected = true;
					return;
				}
			}
		}

		/// <summary>
		/// Select back tab
		/// </summary>
		private void OnButtonBack(object sender, EventArgs e)
		{
			// find back visible tab
			for (int i = m_tabControl.SelectedTab.Index - 1; i >= 0; i--)
			{
				// Mirror of OnButtonNext, scanning towards tab 0.
				if (m_tabControl.Tabs[i].Visible)
				{
					m_tabControl.Tabs[i].Selected = true;
					return;
				}
			}
		}

		/// <summary>
		/// Select actual tab
		/// </summary>
		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			int iIndex = m_tabControl.SelectedTab.Index;

			// enable buttons
			m_buttonBack.Enabled = iIndex > 0;
			m_buttonBack.Show();

			// Next is disabled only on the last tab and Back only on the first; with eight tabs,
			// index 7 disables both Next buttons.
			if (iIndex < m_tabControl.Tabs.Count - 1)
			{
				m_buttonNextGreen.Enabled = true;
				m_buttonNextRed.Enabled = true;
			}
			else
			{
				m_buttonNextGreen.Enabled = false;
				m_buttonNextRed.Enabled = false;
			}

			// check visibility of buttons
			OnStateChanged(this, EventArgs.Empty);

			// This check must come after OnStateChanged, because that call shows one Next button
			// again; on the last tab, the report page, all navigation buttons end up hidden.
			if (iIndex == m_tabControl.Tabs.Count - 1)
			{
				m_buttonBack.Hide();
				m_buttonNextGreen.Hide();
				m_buttonNextRed.Hide();
			}
		}

		private void OnStateChanged(object sender, EventArgs e)
		{
			// The combined state is Error as soon as any page is not OK; seven OK pages and one
			// failing remarks page give Error for all.
			HeatingcheckState state = HeatingcheckState.OK;

			foreach (TabPageHeatingcheck tabPage in m_tabPages)
			{
				if (tabPage.State != HeatingcheckState.OK)
				{
					state = HeatingcheckState.Error;
				}

				// The pages are the tab objects themselves, so reference equality finds the
				// selected one; its own state, not the combined one, chooses green or red.
				if (tabPage == m_tabControl.SelectedTab)
				{
					if (tabPage.State == HeatingcheckState.OK)
					{
						m_buttonNextGreen.Show();
						m_buttonNextRed.Hide();
					}
					else
					{
						m_buttonNextRed.Show();
						m_buttonNextGreen.Hide();

					}
				}
			}

			foreach (TabPageHeatingcheck tabPage in m_tabPages)
			{
				// Every page receives the combined state, so each one sees whether the check as a
				// whole still has errors.
				tabPage.SetState(state);
			}
		}
		#endregion
	}
}

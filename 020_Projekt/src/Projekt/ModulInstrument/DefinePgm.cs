/*
 * Lets the user define logger programs for the currently selected measure type, and keeps the
 * module enabled only for measure type codes of 10000 and above. Activate looks up the display
 * name of the measure type and builds a tab control with one logger tab per configured device
 * family. It then adds Ready and Cancel buttons and passes the measure type name to every tab. Any
 * tab's Dirty event enables Ready, so Ready doubles as the unsaved-changes flag. Ready and a
 * confirmed Deactivate both save by calling Apply on every tab. Deactivate uses the buttons
 * created by Activate, so Activate must run first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using SydaTia;
using DalmeRex;
using DB = DalmeRex;
using Obbera.UI;
using Obbera.UI.Errors;
using Obbera.UI.Basic;
using Obbera.UI.Controls;
using ElnoRex;

namespace Obbera.Modul.Instrument
{
	/// <summary>
	/// Summary description for LoggerPgm.
	/// </summary>
	public class DefinePgm : Interface
	{
		// System
		private ResourceManager m_rm;							// ResourceManager
		/// <summary>
		/// Measure type code set by SetActualMeasureType; Activate matches its decimal text against
		/// the translated name list.
		/// </summary>
		private int m_iMeasureType;
		private ProgramType m_programType;
		private UserRights m_userRights;

		// GUI-componnets
		private Panel m_modulPanel;										// calling window calculating form
		private Database m_database;
		private TButtonX m_buttonReady;
		private TButtonX m_buttonCancel;
		/// <summary>
		/// Display name found for m_iMeasureType, or empty when no name matched; it is shown in the
		/// header and handed to every tab page.
		/// </summary>
		private string m_strMeasureType;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabControl;
		/// <summary>
		/// Tab pages are rebuilt on each Activate and emptied on Deactivate; SaveMask and
		/// SetMeasureType walk them in insertion order.
		/// </summary>
		private ArrayList m_tabPages;

		public DefinePgm()
		{
			m_rm = new ResourceManager("Obbera.Modul.Instrument.ModulInstrument", this.GetType().Assembly);
			m_strMeasureType = string.Empty;
			m_tabPages = new ArrayList();
			m_iMeasureType = 0;
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			m_programType = programType;
			m_userRights = userRights;
			// Without the Instruments right the module stays hidden, whatever the program type or
			// configuration.
			if ((userRights & UserRights.Instruments) == 0)
				return false;
			return programType == ProgramType.Materialflow && (config.IsObbera350 || config.IsObbera330 || config.IsObbera350_2010);
		}


		public override String GetCategory()
		{	
			return Localize.GetText(m_rm, "CategoryMeasureTypes"); 
		}	

		public override String GetName()
		{	
			return Localize.GetText(m_rm, "NameDefineLoggerPgm"); 
		}

		public override int GetIndex()
		{	
			return 2010; 
		}

		public override Bitmap GetBitmap()
		{				
			return (Bitmap)(m_rm.GetObject("LoggerPgm32"));
		}

		public override void SetActualMeasureType(int iMeasureType)
		{
			bool wasEnabled = IsEnabled();
			// Example: 9999 gives false and 10000 gives true; OnModulStateChanged fires only on a
			// transition, so a change from 10500 to 10700 raises nothing.
			bool shouldBeEnabled = (iMeasureType >= 10000);

			m_iMeasureType = iMeasureType;
			if (wasEnabled != shouldBeEnabled)
                OnModulStateChanged(shouldBeEnabled);
		}

        public override bool IsEnabled()
        {
            return m_iMeasureType >= 10000;
        }
		
		public override int Activate(Panel panel, Database database)
		{
			FieldList fieldsMeas;
			m_database = database;
			m_strMeasureType = string.Empty;
			fieldsMeas = MeasureTypes.TranslateNames(m_database, m_programType);
			// Linear search where field names hold codes as text, so code 10500 matches the name
			// "10500"; the first match wins.
			for (int i = 0; i < fieldsMeas.Count; i++)
			{
				if (fieldsMeas.GetFieldName(i) == m_iMeasureType.ToString())
				{
					m_strMeasureType = fieldsMeas.GetField(i);
					break;
				}
			}

			m_modulPanel = panel;

			// Header
			OnModulHeader(Localize.GetText(m_rm, "HeaderDefineLoggerPgm") + " (" + m_strMeasureType + ")");

			// Layout
			m_modulPanel.SuspendLayout();
			m_tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio2005;
			m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowFixed;
			m_modulPanel.Controls.Add(m_tabControl);
			m_tabControl.Hide();

			m_tabPages.Clear();
			// Tabs follow the database configuration, not the config given to ShowModul; with both
			// the 350 and 350_2010 flags set, both logger tabs appear, but TabOnline is added
			// once.
			DalmeRex.Config config = new DB.Config(m_database);
			if (config.IsObbera330)
				m_tabPages.Add(new TabLogger335(m_rm, m_database));
			if (config.IsObbera350)
			{
				m_tabPages.Add(new TabLogger350(m_rm, m_database));
			}
            if (config.IsObbera350_2010)
            {
                m_tabPages.Add(new TabLogger350_2010(m_rm, m_database));
            }
			if (config.IsObbera350 || config.IsObbera350_2010)
			{
				m_tabPages.Add(new TabOnline(m_rm, m_database));
			}

			bool first = true;
			foreach (TabPageLoggerPgm tabPage in m_tabPages)
			{
				// Init runs after the page is in the tab control, and only the first page added
				// becomes the selected tab.
				tabPage.Dirty +=new EventHandler(OnDirty);
				m_tabControl.Tabs.Add(tabPage);
				tabPage.Init();
				if (first)
					m_tabControl.SelectedTab = tabPage;
				first = false;
			}

			m_buttonReady = new TButtonX (m_rm, "Ready");
			m_buttonReady.Hide();
			m_buttonReady.Click += new System.EventHandler(OnButtonReady);
			m_buttonReady.Enabled = false;
			m_modulPanel.Controls.Add(m_buttonReady);

			m_buttonCancel = new TButtonX (m_rm, "Cancel");
			m_buttonCancel.Hide();
			m_buttonCancel.Click += new System.EventHandler(OnButtonCancel);
			m_modulPanel.Controls.Add(m_buttonCancel);

			m_buttonReady.Enabled = false;

			// Lays out once now, then follows panel resizes; Deactivate detaches this handler.
			OnResize(this, null);
			m_modulPanel.Resize +=new System.EventHandler(OnResize);

			// SetMeasureType disables Ready after updating the pages, so edits raised during Init
			// or SetMeasureType do not count as unsaved.
			SetMeasureType();

			m_tabControl.Show();
			m_buttonReady.Show();
			m_buttonCancel.Show();
			m_modulPanel.ResumeLayout();

			
			return 0;
		}
		
		public override bool Deactivate()
		{
			// Yes saves and keeps the module active if any tab rejects Apply; No discards the
			// edits; any other answer cancels deactivation.
			if (m_buttonReady.Enabled)
			{
				switch (Obbera.UI.Errors.Error.showYesNoCancel(m_rm, 17021))
				{
					case DialogResult.Yes:
						if (!SaveMask())
							return false;
						break;
					case DialogResult.No:
						break;
					default:
						return false;
				}
			}

			m_modulPanel.Resize -=new System.EventHandler(OnResize);

			m_modulPanel.Controls.Clear();
			m_tabPages.Clear();

			m_buttonCancel = null;
			m_buttonReady = null;

			return true;
		}

		private void OnResize(Object sender, EventArgs e)
		{
			m_tabControl.Left = 5;
			m_tabControl.Top = 10;
			// Example: an 800x600 panel gives a tab control 784 wide and 530 high (600-60-10),
			// with the buttons at y 555.
			m_tabControl.Size = new System.Drawing.Size(m_modulPanel.Width - 16, m_modulPanel.Height - 60 - m_tabControl.Top);
			m_buttonReady.Location = new Point (10, m_modulPanel.Height - 45);
			m_buttonCancel.Left = m_buttonReady.Right + 15;
			m_buttonCancel.Top = m_buttonReady.Top;
		}

		private void OnDirty(Object sender, EventArgs e)
		{
			m_buttonReady.Enabled = true;
		}

		private void SetMeasureType()
		{
			foreach (TabPageLoggerPgm tabPage in m_tabPages)
			{
				tabPage.SetMeasureType(m_strMeasureType);
			}

			m_buttonReady.Enabled = false;
		}

		private void OnButtonReady(Object sender, EventArgs e)
		{
			if (!SaveMask())
				return;
			OnLinkModul(ModulIndex.Close);
		}

		private void OnButtonCancel(Object sender, EventArgs e)
		{
			m_buttonReady.Enabled = false;
			OnLinkModul(ModulIndex.Close);
		}

		/// <summary>
		/// Stops at the first tab whose Apply fails, leaving earlier tabs applied; Ready is cleared
		/// only when every tab succeeds.
		/// </summary>
		private bool SaveMask()
		{
			foreach (TabPageLoggerPgm tabPage in m_tabPages)
			{
				if (!tabPage.Apply())
					return false;
			}

			m_buttonReady.Enabled = false;
			return true;
		}
	}
}

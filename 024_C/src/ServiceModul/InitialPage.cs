/*
 * Shows a home page inside the panel that the host hands to Activate, with a list of favorite
 * modules read from config slots FavoriteIndex1 to FavoriteIndex32. Each slot holds a module
 * index, which is matched against the list that AllAvailableModuls stored earlier. Clicking an
 * entry opens that module through OnLinkModul. When favorites were never set up, when the stored
 * language differs, or for the Vision360 and Thermal300 program types, InitStartPage.SetDefault
 * first rewrites the slots with a default set for the program type and the detected devices.
 * Activate also ensures a NONAME customer when config has no folder, opens the online module for
 * users with the clip right, and on first use schedules a question about opening the settings. The
 * host must call ShowModul and AllAvailableModuls before Activate; Deactivate undoes the handlers
 * and controls.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;

using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using ModulInterface = Obbera.Modul;

namespace Obbera.Modul.Service
{
	public class InitialPage : ModulInterface.Interface
	{
		/// <summary>
		/// Set by ShowModul; Activate uses it to decide whether the defaults are rewritten, and
		/// SetDefault uses it to pick which defaults to write.
		/// </summary>
		ProgramType m_programType;
		/// <summary>
		/// Bit flags set by ShowModul; Activate tests UserRightClip with a bitwise AND.
		/// </summary>
		private UserRights m_userRights;

		private System.Windows.Forms.Panel m_modulPanel;
		private ResourceManager	m_rm;

		private Obbera.UI.Favorites.TFavorites m_favorites;
		/// <summary>
		/// Reference stored by AllAvailableModuls; Activate loops over it with foreach, so it must
		/// be set before Activate runs, or the loop throws NullReferenceException.
		/// </summary>
		private System.Collections.ArrayList m_arrayModuls;
		private Infragistics.Win.Misc.UltraGroupBox m_groupControl;
		private System.Windows.Forms.Panel m_panelGroup;
		/// <summary>
		/// Created only on the first-use path of Activate; OnTimerTick reads it, so it is otherwise
		/// null.
		/// </summary>
		private System.Windows.Forms.Timer m_timer;

		public InitialPage()
		{
			// Texts, the category name and the home bitmap all come from this one resource set,
			// which is embedded in this module's own assembly.
			m_rm = new ResourceManager ("Obbera.Modul.Service.ModulService", this.GetType().Assembly);
		}

        /// <summary>
        /// Only records the program type and rights for later use by Activate; the config argument
        /// is not kept, and the call returns true.
        /// </summary>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			m_userRights = userRights;
			m_programType = programType;
			return true;
		}

		public override string GetCategory()
		{
			return Localize.GetText (m_rm, "CategoryHome");
		}

		public override string GetName()
		{
			return Localize.GetText (m_rm, "NameHome");
		}

		public override int GetIndex()
		{
			return 1;
		}

		public override Bitmap GetBitmap()
		{
			return (Bitmap)m_rm.GetObject ("HomeBitmap");
		}
		
		/// <summary>
		/// Keeps the caller's list object itself, so later changes the caller makes to that list
		/// are seen by Activate.
		/// </summary>
		public override void AllAvailableModuls (ArrayList arrayModuls)
		{
			m_arrayModuls = arrayModuls;
		}

		/// <summary>
		/// Builds the page in the given panel: a group box that fills the panel, a scrolling inner
		/// panel, and the favorites control. It then runs the start-up actions and returns 0 on
		/// both exits.
		/// </summary>
		public override int Activate(System.Windows.Forms.Panel panel, Database database)
		{ 
			// Paired with ResumeLayout further down, so the panel lays out once after all controls
			// are added rather than once for each control.
			panel.SuspendLayout();

			m_modulPanel = panel;

			// Header anzeigen
			base.OnModulHeader(Localize.GetText(m_rm, "HomePage"));

			m_groupControl = new Infragistics.Win.Misc.UltraGroupBox();
			m_groupControl.Text = Localize.GetText(m_rm, "Column.Favorites.Text");
			m_groupControl.Left = 5;
			m_groupControl.Top = 10;
			// Same formula as ResizeHandler: an 8-pixel-wide panel margin is kept on both sides,
			// and 10 pixels at top and bottom.
			m_groupControl.Width = m_modulPanel.Width - 16;
			m_groupControl.Height = m_modulPanel.Height - m_groupControl.Top - 10;
			m_groupControl.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2007;
			m_modulPanel.Controls.Add(m_groupControl);

			// Docked to fill the group box with AutoScroll, so a favorites list taller than the
			// box can be scrolled.
			m_panelGroup = new Panel();
			m_panelGroup.BackColor = Color.Transparent;
			m_panelGroup.Dock = DockStyle.Fill;
			m_panelGroup.AutoScroll = true;
			m_groupControl.Controls.Add(m_panelGroup);

			// The left offset of 100 together with the width of group width minus 216 in
			// ResizeHandler leaves a fixed margin on each side of the list.
			m_favorites = new Obbera.UI.Favorites.TFavorites();
			m_favorites.Left = 100;
			m_favorites.Top = 30;
			// SetDefault runs when the Favorites flag is still "0", when the stored
			// FavoritesLanguage LCID differs from the current UI language, or when the program
			// type is Vision360 or Thermal300. For the last two, the slots are therefore rewritten
			// on every activation.
			Config config = new Config(database);
			// Favoriten
			if (config.getValue("Favorites", "0") == "0" ||
                (config.getValue("FavoritesLanguage", "0") != Localize.Language.LCID.ToString()) ||
				m_programType == ProgramType.Vision360 ||
				m_programType == ProgramType.Thermal300)
			{
				InitStartPage.SetDefault(m_programType, database, m_rm);
			}
            // Stores the current LCID so that the next activation in the same language passes the
            // language test and keeps the stored slots.
            config.setValue("FavoritesLanguage", Localize.Language.LCID.ToString());

            // Slots are numbered 1 to 32. A slot with no value or the value "0" is skipped. A
            // non-numeric value makes Convert.ToInt32 throw FormatException.
            for (int i = 1; i <= 32; i++)
            {
                int index = Convert.ToInt32(config.getValue("FavoriteIndex" + i.ToString(), "0"));
                if (index == 0)
                {
                    continue;
                }

                // Linear search; the first module whose Index matches is added and the search
                // stops. An index with no available module gives no entry, so the list can be
                // shorter than the number of filled slots.
                foreach (ModulInfo info in m_arrayModuls)
                {
                    if ((int)info.Index == index)
                    {
                        m_favorites.Items.Add(
                            info.Bitmap,
                            config.getValue("FavoriteDescription" + i.ToString(), string.Empty),
                            (ModulIndex)info.Index);
                        break;
                    }
                }
            }

            // Ende Favoriten
            m_favorites.ItemClicked += new Obbera.UI.Favorites.TFavoritesClickedEventHandler (this.OnFavoriteSelected);
			// The click handler is attached before the control is added. ResizeHandler then sizes
			// everything once, and only after that is the panel's Resize event hooked so that
			// later size changes repeat the layout.
			m_panelGroup.Controls.Add(m_favorites);

			// anpassen
			ResizeHandler();

			// nach Resize Ereignis zuweisen
			m_modulPanel.Resize += new System.EventHandler(this.OnResize);

			panel.ResumeLayout();

			// Without a folder in config, a placeholder customer with ID and last name NONAME is
			// looked up, created when missing, and then passed to OnCustomerChanged.
			if (!config.HasFolder)
			{
				DalmeRex.Customer customer = new DalmeRex.Customer(database);
				string strCustomerID = customer.GetCustomerID("NONAME");
				// An empty ID means no NONAME customer exists. After Insert, the ID is read again,
				// because Insert itself returns nothing used here.
				if (strCustomerID.Length == 0)
				{
					// Muster-Kunde anlegen (Lastschrift muss auch initial ausgeführt werden)
					FieldList list = new FieldList();
					list.AddField("CustomerID", "NONAME");
					list.AddField("LastName", "NONAME");
					customer.Insert(m_programType, list);
					strCustomerID = customer.GetCustomerID("NONAME");
				}
				// Ordneransicht zeigen
				OnCustomerChanged(strCustomerID, "NONAME");
			}

			// Autostart kappa+c
			if ((m_userRights & UserRights.UserRightClip) != UserRights.UserRightNone)
			{
				// Online-Modul öffnen
				OnLinkModul(ModulIndex.EditLoggerModulOnlineObbera350);
				// Users with the clip right go straight to the online module, and this early
				// return skips the first-use question below.
				return 0;
			}

			// UsageCount "0" (or missing) from the machine-wide settings marks first use. The
			// question is delayed by a 1000 ms timer so that it appears after the page is shown,
			// not during Activate.
			if (config.getValueMachine("UsageCount", "0") == "0")
			{
				// Einstellungen anzeigen (Hinweis Bluetooth)
				m_timer = new Timer();
				m_timer.Enabled = true;
				m_timer.Interval = 1000;
				m_timer.Tick += new EventHandler(this.OnTimerTick);
			}

			return 0;
		}

		/// <summary>
		/// The timer is disabled before the question is asked. A Windows Forms timer can tick again
		/// while the modal question pumps messages, and disabling it first keeps the question to a
		/// single showing.
		/// </summary>
		void OnTimerTick(object sender, EventArgs e)
		{
			m_timer.Enabled = false;
			// The configuration module is opened only when showQuestion returns true for message
			// 19005.
			if (Obbera.UI.Errors.Error.showQuestion (m_rm, 19005))
			{
				// Einstellungen des EM öffnen
				OnLinkModul(ModulIndex.EditServiceModulConfigureEM);
			}
		}

		/// <summary>
		/// Removing a newly created delegate works because delegates with the same target and
		/// method compare equal, so this detaches the handler added in Activate. Clearing the
		/// panel's controls also removes the group box and the controls nested in it. Returns true.
		/// </summary>
		public override bool Deactivate()
		{ 
			// Ereignis nach Resize wieder wegnehmen
			m_modulPanel.Resize -= new System.EventHandler(this.OnResize);

			// alle berechneten Elemente entfernen
			m_modulPanel.Controls.Clear();	// m_panel wird auch hier rausgenommen
			m_favorites.Items.Clear();
	
			// alle Klassenelement rausnehmen oder auf null setzen
			m_favorites = null;
			m_modulPanel = null;

			return true;
		}
	
		/// <summary>
		/// Lays out the page from the current panel size. Example: for an 800 x 600 panel, the
		/// group box becomes 784 wide and 580 high and the favorites 568 wide. With 3 items, the
		/// favorites become 60 * 3 + 4 = 184 high and the inner panel 30 + 184 + 5 = 219 high.
		/// </summary>
		private void ResizeHandler()
		{
			m_groupControl.Left = 5;
			m_groupControl.Top = 10;
			m_groupControl.Width = m_modulPanel.Width - 16;
			m_groupControl.Height = m_modulPanel.Height - m_groupControl.Top - 10;
			m_favorites.Width = m_groupControl.Width - 216;
			// Each entry gets a 60-pixel row, plus 4 pixels in total; an empty list is 4 pixels
			// high.
			m_favorites.Height = 60 * m_favorites.Items.Count + 4;
			m_panelGroup.Height = m_favorites.Bottom + 5;
		}
		
		private void OnResize(object sender, System.EventArgs e)
		{
			ResizeHandler();
		}

		/// <summary>
		/// e.Index is the ModulIndex that Activate passed when it added the item, so the click
		/// opens exactly that module.
		/// </summary>
		private void OnFavoriteSelected(object sender, Obbera.UI.Favorites.TFavoritesClickedEventArgs e)
		{
			OnLinkModul(e.Index);
		}
	}


	/// <summary>
	/// Writes default favorites into the config slots FavoriteIndexN and FavoriteDescriptionN for
	/// the given program type, then sets the Favorites flag. Slots that are not written keep
	/// whatever they held before. A program type with no case here writes no slots and only sets
	/// the flag.
	/// </summary>
	internal class InitStartPage
	{
		public static void SetDefault(ProgramType programType, Database database, ResourceManager rm)
		{
			Config config = new Config(database);
			// Standard-Favoriten einrichten
			switch (programType)
			{
				// With a logger configured, slots 1 to 5 are written; otherwise only slots 1 and
				// 2.
				case ProgramType.Thermal300:
				{
					if (config.IsLogger)
					{
						AddFavoriteConfig(config, 1, (int)ModulIndex.EditLoggerModulReadLogger, rm.GetString ("Modul.ReadLogger.Text"));
						AddFavoriteConfig(config, 2, (int)ModulIndex.EditServiceModulSearchCustomer, Localize.GetText(rm, "Modul.SearchCustomer.Text"));
						AddFavoriteConfig(config, 3, (int)ModulIndex.EditServiceModulManageForms, Localize.GetText(rm, "Modul.ManageForms.Text"));
						AddFavoriteConfig(config, 4, (int)ModulIndex.EditServiceModulSearchMeasurement, rm.GetString ("Modul.SearchMeasurement.Text"));
						AddFavoriteConfig(config, 5, (int)ModulIndex.EditServiceModulConfigureEM, rm.GetString ("Modul.ConfigureEM.Text"));
					}
					else
					{
						AddFavoriteConfig(config, 1, (int)ModulIndex.EditServiceModulSearchMeasurement, rm.GetString ("Modul.SearchMeasurement.Text"));
						AddFavoriteConfig(config, 2, (int)ModulIndex.EditServiceModulConfigureEM, rm.GetString ("Modul.ConfigureEM.Text"));
					}
				}
					break;

				// Slots 1 and 2 are fixed. Slots 3 and 4 depend on which of the 312, 314 and 324
				// flags are set, and slots 5 and 6 on the 320, 330_380 and 330 flags. Slot 7 is
				// sync and slot 8 is either the heating check or the configuration module.
				case ProgramType.Vision360:
				{
					AddFavoriteConfig(config, 1, (int)ModulIndex.EditServiceModulSearchCustomer,	Localize.GetText(rm, "Modul.SearchCustomer.Text"));
					AddFavoriteConfig(config, 2, (int)ModulIndex.EditServiceModulSearchMeasurement, Localize.GetText(rm, "Modul.SearchMeasurement.Text"));

					// Worked cases: only 312 gives read and configure 312; only 314 gives read and
					// configure 314; 312 with 314 gives read 312 and read 314; all three give read
					// 314 and read 324. When no branch matches, slots 3 and 4 are not written.
					if (!config.IsObbera314 && !config.IsObbera324 && config.IsObbera312)
					{
                        AddFavoriteConfig(config, 3, (int)ModulIndex.EditLoggerModulReadObbera312, Localize.GetText(rm, "Modul.ReadObbera312.Text"));
                        AddFavoriteConfig(config, 4, (int)ModulIndex.EditLoggerModulConfigureObbera312, Localize.GetText(rm, "Modul.ConfigureObbera312.Text"));
					}//314
					else if (!config.IsObbera312 && !config.IsObbera324 && config.IsObbera314)
					{
                        AddFavoriteConfig(config, 3, (int)ModulIndex.EditLoggerModulReadObbera314, Localize.GetText(rm, "Modul.ReadObbera314.Text"));
                        AddFavoriteConfig(config, 4, (int)ModulIndex.EditLoggerModulConfigureObbera314, Localize.GetText(rm, "Modul.ConfigureObbera314.Text"));
					}//324
					else if (!config.IsObbera312 && !config.IsObbera314)
					{
                        // Taken whenever neither 312 nor 314 is set, whatever IsObbera324 returns.
                        AddFavoriteConfig(config, 3, (int)ModulIndex.EditLoggerModulReadObbera324, Localize.GetText(rm, "Modul.ReadObbera324.Text"));
                        AddFavoriteConfig(config, 4, (int)ModulIndex.EditLoggerModulConfigureObbera324, Localize.GetText(rm, "Modul.ConfigureObbera324.Text"));
					}
					else if (config.IsObbera312 && config.IsObbera314 && !config.IsObbera324)
					{
                        AddFavoriteConfig(config, 3, (int)ModulIndex.EditLoggerModulReadObbera312, Localize.GetText(rm, "Modul.ReadObbera312.Text"));
                        AddFavoriteConfig(config, 4, (int)ModulIndex.EditLoggerModulReadObbera314, Localize.GetText(rm, "Modul.ReadObbera314.Text"));
					}
					else if (config.IsObbera312 && config.IsObbera324 && !config.IsObbera314)
					{
                        AddFavoriteConfig(config, 3, (int)ModulIndex.EditLoggerModulReadObbera312, Localize.GetText(rm, "Modul.ReadObbera312.Text"));
                        AddFavoriteConfig(config, 4, (int)ModulIndex.EditLoggerModulReadObbera324, Localize.GetText(rm, "Modul.ReadObbera324.Text"));
					}
					else if (config.IsObbera314 && config.IsObbera324 && !config.IsObbera312)
					{
                        AddFavoriteConfig(config, 3, (int)ModulIndex.EditLoggerModulReadObbera314, Localize.GetText(rm, "Modul.ReadObbera314.Text"));
                        AddFavoriteConfig(config, 4, (int)ModulIndex.EditLoggerModulReadObbera324, Localize.GetText(rm, "Modul.ReadObbera324.Text"));
					}
					else if (config.IsObbera314 && config.IsObbera324 && config.IsObbera312)
					{
                        AddFavoriteConfig(config, 3, (int)ModulIndex.EditLoggerModulReadObbera314, Localize.GetText(rm, "Modul.ReadObbera314.Text"));
                        AddFavoriteConfig(config, 4, (int)ModulIndex.EditLoggerModulReadObbera324, Localize.GetText(rm, "Modul.ReadObbera324.Text"));
					}

					// Favoriten Verfahren 320
					if (config.IsObbera320)
					{
                        // 320 is checked first, then 330_380, and any other case falls back to the
                        // 330 modules.
                        AddFavoriteConfig(config, 5, (int)ModulIndex.EditLoggerModulReadObbera320, Localize.GetText(rm, "Modul.ReadObbera320.Text"));
                        AddFavoriteConfig(config, 6, (int)ModulIndex.EditLoggerModulConfigureObbera320, Localize.GetText(rm, "Modul.ConfigureObbera320.Text"));
					}
					// Favoriten Verfahren 330-380
					else if (config.IsObbera330_380)
					{
                        AddFavoriteConfig(config, 5, (int)ModulIndex.EditLoggerModulReadObbera330_380, Localize.GetText(rm, "Modul.ReadObbera330_380.Text"));
                        AddFavoriteConfig(config, 6, (int)ModulIndex.EditLoggerModulOnlineObbera330_380, Localize.GetText(rm, "Modul.ConfigureObbera330.Text"));
					}

					// Favoriten Verfahren 330
					else
					{
                        AddFavoriteConfig(config, 5, (int)ModulIndex.EditLoggerModulReadObbera330, Localize.GetText(rm, "Modul.ReadObbera330.Text"));
                        AddFavoriteConfig(config, 6, (int)ModulIndex.EditLoggerModulConfigureObbera330, Localize.GetText(rm, "Modul.ConfigureObbera330.Text"));
					}

					// 320 eher Fließ 330 eher Feucht
					if (config.IsObbera320 && config.IsObbera330)
					{
                        // Overwrites slots 5 and 6 written just above. Example: with 320 and 330
                        // set and 330_380 not set, the slots first get read and configure 320,
                        // then slot 5 is read 320 again and slot 6 becomes read 330.
                        AddFavoriteConfig(config, 5, (int)ModulIndex.EditLoggerModulReadObbera320, Localize.GetText(rm, "Modul.ReadObbera320.Text"));

                        if (config.IsObbera330_380)
                        {
                            AddFavoriteConfig(config, 6, (int)ModulIndex.EditLoggerModulReadObbera330_380, Localize.GetText(rm, "Modul.ReadObbera330_380.Text"));
                        }
                        else
                        {
                            AddFavoriteConfig(config, 6, (int)ModulIndex.EditLoggerModulReadObbera330, Localize.GetText(rm, "Modul.ReadObbera330.Text"));
                        }
					}

					// Written for every Vision360 setup, whatever devices were found.
					AddFavoriteConfig(config, 7, (int)ModulIndex.EditPocketPCModulSynchronisePocketPC, Localize.GetText(rm, "Modul.SyncPocketPC.Text"));

					if (config.HasHeizungscheck)
					{
						AddFavoriteConfig(config, 8, (int)ModulIndex.EditServiceModulHeatingCheck, Localize.GetText(rm, "Modul.Heatingcheck.Text"));
					}
					else
					{
						AddFavoriteConfig(config, 8, (int)ModulIndex.EditServiceModulConfigureEM, Localize.GetText(rm, "Modul.Configure.Text"));
					}
				}
					break;

				// Fixed set of eight slots that does not depend on any device flag.
				case ProgramType.Clip:
				{
					AddFavoriteConfig(config, 1, (int)ModulIndex.EditServiceModulSearchCustomer, Localize.GetText(rm, "Modul.SearchCustomer.Text"));
					AddFavoriteConfig(config, 2, (int)ModulIndex.EditServiceModulSearchMeasurement, Localize.GetText(rm, "Modul.SearchMeasurement.Text"));
					AddFavoriteConfig(config, 3, (int)ModulIndex.EditLoggerModulReadObbera560, Localize.GetText(rm, "Modul.ReadObbera560.Text"));
					AddFavoriteConfig(config, 4, (int)ModulIndex.EditLoggerModulOnlineObbera560, Localize.GetText(rm, "Modul.OnlineObbera560.Text"));
					AddFavoriteConfig(config, 5, (int)ModulIndex.EditLoggerModulConfigureObbera560, Localize.GetText(rm, "Modul.ConfigureObbera560.Text"));
					AddFavoriteConfig(config, 6, (int)ModulIndex.EditRefrigerantLogModulRefrigerantStock, Localize.GetText(rm, "Modul.RefrigerantStock.Text"));
					AddFavoriteConfig(config, 7, (int)ModulIndex.EditRefrigerantLogModulRefrigerantConsumption, Localize.GetText(rm, "Modul.RefrigerantConsumption.Text"));
					AddFavoriteConfig(config, 8, (int)ModulIndex.EditServiceModulConfigureEM, Localize.GetText(rm, "Modul.Configure.Text"));
				}
					break;

				// Slots are numbered through iNummer++, so the written slots are contiguous with
				// no gaps. Example: with only 350 set, slots 1 to 5 are search customer, search
				// measurement, read, online and configure 350. With all three set, bOnlyOne drops
				// the 330 online and configure entries and all configure entries, which gives 7
				// slots.
				case ProgramType.KappaSmartClip:
				{
					bool bOnlyOne = false;
					//nur Online möglich...
					if (config.IsObbera330 && config.IsObbera350 && config.IsObbera350_2010)
					{
						bOnlyOne = true;
					}

					int iNummer = 1;
					AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditServiceModulSearchCustomer,Localize.GetText(rm, "Modul.SearchCustomerSS.Text"));
					AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditServiceModulSearchMeasurement,Localize.GetText(rm, "Modul.SearchMeasurement.Text"));

					if (config.IsObbera330)
                    {
                        AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditLoggerModulReadObbera330, Localize.GetText(rm, "Modul.ReadObbera335.Text"));

                        if (!bOnlyOne)
						{
                            AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditLoggerModulOnlineObbera330, Localize.GetText(rm, "Modul.OnlineObbera335.Text"));
                            AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditLoggerModulConfigureObbera330, Localize.GetText(rm, "Modul.ConfigureObbera335.Text"));
						}
					}

					if (config.IsObbera350)
					{
                        AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditLoggerModulReadObbera350,Localize.GetText(rm, "Modul.ReadObbera350.Text"));
                        AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditLoggerModulOnlineObbera350, Localize.GetText(rm, "Modul.OnlineObbera350.Text"));

                        if (!bOnlyOne)
						{
                            AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditLoggerModulConfigureObbera350, Localize.GetText(rm, "Modul.ConfigureObbera350.Text"));
						}
					}

					if (config.IsObbera350_2010)
 	               {
                        AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditLoggerModulReadObbera350_2010, Localize.GetText(rm, "Modul.ReadObbera350_2010.Text"));
                        AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditLoggerModulOnlineObbera350_2010, Localize.GetText(rm, "Modul.OnlineObbera350_2010.Text"));

                        if (!bOnlyOne)
						{
                            AddFavoriteConfig(config, iNummer++, (int)ModulIndex.EditLoggerModulConfigureObbera350_2010, Localize.GetText(rm, "Modul.ConfigureObbera350_2010.Text"));
						}
					}
				}
					break;

			}
            // Marks the defaults as written, so the "Favorites" test in Activate no longer
            // triggers a rewrite by itself.
            config.setValue("Favorites", "1");
		}

		/// <summary>
		/// One slot is two keys. The module index is stored as a decimal string, which Activate
		/// parses back with Convert.ToInt32.
		/// </summary>
		static void AddFavoriteConfig(Config config, int iIndex, int iModulIndex, string strDescription)
		{
            config.setValue("FavoriteIndex" + iIndex.ToString(), iModulIndex.ToString());
            config.setValue("FavoriteDescription" + iIndex.ToString(), strDescription);
		}
	}
}

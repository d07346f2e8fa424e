using System;
using Log = SydaTia.Log;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win.UltraWinListView;
using SydaTia;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI;
using NValidate.Framework;

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
    /// <summary>
    /// This class creates the tab page and controls to select the country.
    /// </summary>
    class TabPageCountry2010 : TabPageConfig2010
    {
        private System.Resources.ResourceManager		m_rm;                    // local copy of resource image manager instance
        private Database								m_database;

        private UltraListView							m_listCountries;        
        private UltraListView							m_listLanguages;     
        

        private Country350_2010						    m_currentCountry;
        private Country350_2010						    m_selectedCountry;
        private Language350_2010						m_currentLanguage;

        /// <summary>
        /// This guard is set while the lists are filled or settings applied, so selection events
        /// raised by code are ignored and leave IsDirty alone.
        /// </summary>
        private bool									m_bIsFilling;

        public bool bIsFilling
        {
            get { return m_bIsFilling; }
            set { m_bIsFilling = value; }
        }

        /// <summary>
        /// standard constructor
        /// </summary>
        /// <param name="rm">resource manager</param>
        /// <param name="database">database</param>
        public TabPageCountry2010(ResourceManager rm, Database database) {
            m_rm = rm;
            m_database = database;

            Bitmap	image = (Bitmap)m_rm.GetObject("Flag.World");
            image.MakeTransparent(image.GetPixel(0, 0));

            Text = Localize.GetText(m_rm, "Tab.Country.Text");
			bIsFilling = false;
        }

        /// <summary>
        /// initialisation routine.
        /// </summary>
        public override void Init() {
			base.Init();
			// The page stays hidden until FillList decides from the connected device whether it
			// applies.
			Visible = false;

			m_listCountries = new UltraListView();
			m_listCountries.Left = 10;
			m_listCountries.Top  = 10;
			m_listCountries.Width  = 200;
			m_listCountries.Height = 300;
			
			m_listCountries.View = UltraListViewStyle.Details;
			m_listCountries.ViewSettingsDetails.CheckBoxStyle = CheckBoxStyle.None;
			m_listCountries.ViewSettingsDetails.ImageSize = new Size(16, 16);
			m_listCountries.AllowDrop = false;
			m_listCountries.ItemSettings.SelectionType = SelectionType.Single;
			// Both lists share one handler, which tells them apart by sender.
			m_listCountries.ItemSelectionChanged += new ItemSelectionChangedEventHandler(SelectedValuesChanged);
			m_listCountries.MainColumn.Text = Localize.GetText(m_rm, "Column.Country.Text");
            // With HideSelection off, the selection stays visible when the list loses focus.
            m_listCountries.ItemSettings.HideSelection = false;
			TabPage.Controls.Add(m_listCountries);

			m_listLanguages = new UltraListView();
			m_listLanguages.Left = m_listCountries.Right + 10;
			m_listLanguages.Top  = 10;
			m_listLanguages.Width  = 200;
			m_listLanguages.Height = 300;

			m_listLanguages.View = UltraListViewStyle.Details;
			m_listLanguages.ViewSettingsDetails.CheckBoxStyle = CheckBoxStyle.None;
			// Language items have no icons, unlike the 16x16 country flags.
			m_listLanguages.ViewSettingsDetails.ImageSize = Size.Empty;
			m_listLanguages.AllowDrop = false;
			m_listLanguages.ItemSettings.SelectionType = SelectionType.Single;
			m_listLanguages.ItemSelectionChanged += new ItemSelectionChangedEventHandler(SelectedValuesChanged);
			m_listLanguages.MainColumn.Text = Localize.GetText(m_rm, "Column.Language.Text");
            m_listLanguages.ItemSettings.HideSelection = false;
			TabPage.Controls.Add(m_listLanguages);

			TabPage.Resize += new EventHandler(OnResizePage);

			bIsFilling = false;
            InfoBox.Text = Localize.GetText(m_rm, "Infobox.CountryCU.Text");
            RequiresPassword = true;
        }

		/// <summary>
		/// A new item was selected (country, or language), remember the new selection
		/// </summary>
		/// <param name="sender">sender of the command, either country or language list</param>
		/// <param name="e">event arguments</param>
		private void SelectedValuesChanged(object sender, ItemSelectionChangedEventArgs e) {
			// Re-entry is blocked while the guard is set. FillLanguages below rebuilds the
			// language list, which would otherwise raise this handler again.
			if (bIsFilling == false) {
				bIsFilling = true;
				// country
				if (sender == m_listCountries) {
					// select a country only if it at least one is selected, if onyl the language is toggled, do nothing
					if (m_listCountries.SelectedItems.Count > 0) {
						// check if the selected country is another, but the current one, if so set the IsDirty flag
                        if ((ushort)m_listCountries.SelectedItems[0].Tag != m_currentCountry.ID) {
							IsDirty = true;
						}
                        // Item tags hold IDs as boxed ushort; a tag of any other type makes this
                        // cast throw.
                        Country350_2010 newCountry = new Country350_2010(Device.DeviceType, (ushort)m_listCountries.SelectedItems[0].Tag);
						// The language list is refilled only when the selected country really
						// changes, so clicking the same country again keeps the chosen language.
						if (m_selectedCountry.ID != newCountry.ID) {
							m_selectedCountry = newCountry;
							FillLanguages(newCountry);
						}
					}
				}

                // On a 350CU, IsDirty is recomputed here. A language selection sets it if the
                // country or language differs from the device; every other event, including a
                // country click, clears it. A country change therefore counts only once a language
                // is picked.
                if (Device.DeviceType == DeviceType.Obbera_350CU) {
                    // language, only if at least one is selected
                    if (sender == m_listLanguages && m_listLanguages.SelectedItems.Count > 0) {
                        // check if the selected country or language is another, but the current one, if so set the IsDirty flag
                        bool bCountryChanged = m_selectedCountry.ID != m_currentCountry.ID;
                        bool bLanguageChanged = (ushort)m_listLanguages.SelectedItems[0].Tag != m_currentLanguage.ID;

                        IsDirty = bCountryChanged || bLanguageChanged;
                    }
                    else IsDirty = false;
                }
                bIsFilling = false;
			}
        }

        /// <summary>
        /// handle resizing of tabpage
        /// </summary>
        /// <param name="sender">Calling instance</param>
        /// <param name="e">Event arguments</param>
        private void OnResizePage(object sender, System.EventArgs e) {
            Resize();

			m_listCountries.Height = BottomUserArea - m_listCountries.Top;
			m_listLanguages.Height = BottomUserArea - m_listLanguages.Top;
		}

        /// <summary>
        /// fills the country and language lists
        /// </summary>
        protected override void FillList() {
            // The page is hidden when there is no connected device of known type, or when the
            // device country is Swiss or maritime. On an Obbera_350 it is also hidden when a
            // messbox with key 1 exists, and it gets a country-only title.
            if (Messbox != null && Connected == true &&
                Messbox.DeviceType != ElnoRex.DeviceType.Unknown) {
                Country350_2010 _Country = Device.Country;
                bool bSwitzerland = _Country.IsSwitzerland() || Device.Country.IsMaritime();

                switch (Messbox.DeviceType) {
                    case DeviceType.Obbera_350:
                        bool bMathesMessBox_exists = Device.Messboxes.Keys.Contains(1);
                        Visible = (!bSwitzerland && !bMathesMessBox_exists);
                        InfoBox.Text = Localize.GetText(m_rm, "Infobox.CountryBox.Text");
                        base.Text = Localize.GetText(m_rm, "Tab.CountryOnly.Text");
                        break;
                    case DeviceType.Obbera_350CU:
                        Visible = (!bSwitzerland);
                        InfoBox.Text = Localize.GetText(m_rm, "Infobox.CountryCU.Text");
                        base.Text = Localize.GetText(m_rm, "Tab.Country.Text");
                        break;
                    default:
                        Visible = false;
                        break;
                }
            } else {
                this.Visible = false;
            }

			// The lists are refilled only while this page is selected and no fill is in progress.
			if (Connected == false || Messbox == null ||
                Device.DeviceType == DeviceType.Unknown || Selected == false || bIsFilling == true)
				return;

			bIsFilling = true;
			m_listCountries.Items.Clear();
            m_listLanguages.Items.Clear();

			try	{
				Country350_2010[]	countries = Device.GetPossibleCountries();
				if (countries == null)
                    return;
                FillCountries(countries);
                m_listCountries.Visible = true;
				
                m_listLanguages.Left = m_listCountries.Right + 10;
				// FillCountries sets m_selectedCountry only if the device country appears in the
				// list. A null country is rejected by the check in FillLanguages, and the
				// resulting error is logged.
				FillLanguages(m_selectedCountry);
              } catch (Exception ex) {
				// Errors are logged, not shown, and the lists may be left partly filled.
				Device.OnLogMessage(Log.LogType.Error, 0, Format.Exception(ex));
            }

			bIsFilling = false;
		}

		/// <summary>
		/// Fill languages for a country, the language list is hidden if the device is a obbera 350 box
		/// </summary>
		/// <param name="country">current country</param>
		private void FillLanguages(Country350_2010 country) {
            Demand.That(country, "country").IsNotNull();
			// The Obbera_350 box has no language choice, so the list is hidden and left as it is.
			m_listLanguages.Visible = !(Device.DeviceType == DeviceType.Obbera_350);
            if (m_listLanguages.Visible == true)
			{
                Language350_2010[] languages = Device.GetPossibleLanguages(country);
				m_listLanguages.Items.Clear();
				m_currentLanguage = m_device.Language;
			   for (int i = 0; i < (int)languages.Length; i++)
				{
					UltraListViewItem item = new UltraListViewItem();
                    item.Key = "LanguageItem" + languages[i].ID;
                    item.Tag = languages[i].ID;
					item.Value = languages[i].strDisplayName;
					m_listLanguages.Items.Add(item);
                    item.Appearance.Image = null;

					// select language only, if we deal with the same country
					if (languages[i].ID == m_currentLanguage.ID && m_currentCountry.ID == country.ID)
                    {
						// A language is preselected only for the device's own country. After
						// switching country, no language is selected until the user picks one.
						m_listLanguages.SelectedItems.Add(item, true);
						m_listLanguages.ActiveItem = item;
					}
				}
			}
		}

		/// <summary>
		/// Fill the country list, excl. switzerland, neutral country and maritim country, but select the current country
		/// </summary>
		/// <param name="countries">current device countries</param>
        private void FillCountries(Country350_2010[] countries) {
            // This snapshot of the device country is what the selection handler and Apply compare
            // against.
            m_currentCountry = Device.Country;

			for(int j = 0; j<(int)countries.Length; j++)
            {
	            UltraListViewItem item = new UltraListViewItem();
                item.Key = "CountryItem" + countries[j].ID;
                item.Tag = countries[j].ID;
                item.Value = countries[j].strLongName;

                string s = countries[j].strLongName;
                if(s != null && s.Length > 0){
                    item.Value = s;
                }

				// Flags are looked up as "Flag." plus the enum-based name, with the world flag as
				// the fallback.
				Bitmap	flag = (Bitmap)m_rm.GetObject("Flag." + countries[j].strCountryNameFromEnum);
				if (flag == null)
                    flag = (Bitmap)m_rm.GetObject("Flag.World");
                flag.MakeTransparent(flag.GetPixel(0, 0));
				item.Appearance.Image = flag;

				// only show countries that are NOT neutral countries, switzerland or maritim country
				item.Visible = !countries[j].IsNeutralCountry() && !countries[j].IsSwitzerland() && !countries[j].IsMaritime();
				// Hidden entries stay in the list, so the device's current country is still found
				// and selected even when it is one of them.
				m_listCountries.Items.Add(item);

				// select current country
				if (countries[j].ID == m_currentCountry.ID) {
					m_listCountries.SelectedItems.Add(item, true);
					m_listCountries.ActiveItem = item;
					m_selectedCountry = countries[j];
				}
			}
			m_listCountries.Focus();
		}


		/// <summary>
		/// applies changes to the device
		/// </summary>
		/// <returns></returns>
		override public ApplyStatus Apply()	{
			// The guard stays set during Apply so selection events triggered by device updates are
			// ignored.
			bIsFilling = true;
			ApplyStatus status = ApplyStatus.OK;

			// IsDirty is true if the country has been changed
			if (IsDirty == true) {
				int	canID = Device.CanID;
				// Each messbox is checked by switching the device CanID to it. On an Obbera_350,
				// any box that is not a MathesSonde, or a running measurement, blocks the change.
				// The original CanID is restored afterwards, also after the early break.
				foreach (Messbox messbox in Device.Messboxes.Values) {
					// switch CanID
					Device.CanID = messbox.CanID;
					if (Device.DeviceType == DeviceType.Obbera_350) {
						if (Device.StatusBox != StatusBox.MathesSonde || Device.ProgramState == ProgramState.Measurement) {
							status = ApplyStatus.MeasurementRunning;
							break;
						}
					}
				}

				// restore current CAN ID
				Device.CanID = canID;

				if (status == ApplyStatus.OK) {
					try {
						Config	        config = new Config(m_database);
                        // The stored fuel setting is cleared on every applied change, including a
                        // language-only one.
                        config.setValueMachine("Fuels.Obbera350_2010", string.Empty);

						// Country
                        Boolean newCountry = false;
						if (m_listCountries.SelectedItems.Count > 0 && m_currentCountry.ID != (ushort)m_listCountries.SelectedItems[0].Tag) {
							// A country change needs a reboot; a language change alone keeps the
							// status OK.
							status = ApplyStatus.RebootRequired;
                            ((Object)m_listCountries.SelectedItems[0].Tag).GetType().ToString();
                            Device.Country = new Country350_2010(Device.DeviceType, (ushort)m_listCountries.SelectedItems[0].Tag);
                            newCountry = true;
						}

						// Language
                        if (Device.DeviceType == DeviceType.Obbera_350CU) {
                            // This expects a selected language item. The language is rewritten
                            // whenever the country changed, even if its ID is the same.
                            if (m_currentLanguage.ID != (ushort)m_listLanguages.SelectedItems[0].Tag || newCountry == true) {
                                Device.Language = new Language350_2010(Device.DeviceType, (ushort)m_listLanguages.SelectedItems[0].Tag);
							}
						}

						IsDirty = false;
					}
					catch (DeviceException) {
						// A device error leaves IsDirty set, so the change stays pending.
						status = ApplyStatus.Failed;
					}
				}
			}

			bIsFilling = false;

			return status;
		}
    }
}

using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;

using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Infragistics.Win.UltraWinGrid;

using NValidate;

using SydaTia;
using SydaTia.Controls;
using DalmeRex;
using ElnoRex;
using ElnoRex.UnitConversion;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using BrateVan;

using PE = Obbera.UI.Errors.ProgramError;

namespace Obbera.Modul.HeatingSystem
{
	using Customer = DalmeRex.Customer;
	using Measurement = DalmeRex.Measurement;
	/// <summary>
	/// Systemdetails
	/// </summary>
	public class DetailsSystem : Interface
	{
		/// <summary>
		/// Resource manager for every label, tab text, bitmap and localized value this module uses;
		/// it is created once in the constructor and never replaced.
		/// </summary>
		private ResourceManager				m_rm;
		/// <summary>
		/// Database handed to Activate; every event handler and ShowReport use it afterwards, so
		/// none of them may run before Activate has been called.
		/// </summary>
		private DalmeRex.Database			m_database;
		/// <summary>
		/// Program type stored by ShowModul; it selects the module name and bitmap, which tabs are
		/// visible, which buttons are placed, and the measurement type written by OnConnectClick.
		/// </summary>
		private ProgramType					m_programType;
		private TButtonX					m_buttonShowCustomer;
		private TButtonX					m_buttonChangeSystem;
		private TButtonX					m_buttonDataSheet;
		private Panel						m_modulPanel;

		/// <summary>
		/// Customer ID and name set by SetActualCustomer; the name becomes the module header in
		/// Activate, and the ID is what ShowReport uses to fill customer data for printing.
		/// </summary>
		private string						m_strActualCustomerID;
		private string						m_strActualCustomerName;
		/// <summary>
		/// ID of the displayed system; an empty string means no system is selected, which IsEnabled
		/// and SetActualSystem test through its length, so it must never be null.
		/// </summary>
		private string						m_strActualSystemID;
		/// <summary>
		/// Last task chosen in the task list; OnTaskSelectionChanged only overwrites it with
		/// non-empty IDs, so after a deselection it still holds the previous task, which
		/// OnDeleteTaskButtonClick then deletes.
		/// </summary>
		private string						m_strActualTaskID;
		/// <summary>
		/// Measurement ID pushed in from outside through SetActualMeasurement; OnCopyFormButton
		/// reads the formular from this ID rather than from the selected list row.
		/// </summary>
		private string						m_strActualMeasurementID;
		/// <summary>
		/// Upper tab control with the detail pages and the three shared buttons; it is null before
		/// the first Activate and after Deactivate, which is how Deactivate knows whether a view
		/// was built.
		/// </summary>
		private UltraTabControl				m_tabControl;
		/// <summary>
		/// Lower tab control with the measurement, measurement print and task pages; OnResize
		/// places it directly under m_tabControl and lets it fill the rest of the panel.
		/// </summary>
		private UltraTabControl				m_tabControlData;
		private TDataList					m_dataListTask;
		private TDataList					m_dataListMeasurement;
		/// <summary>
		/// Print list that mirrors the measurement list row by row, with a ComboBox embedded in
		/// column 3 of each row; that combo's selected index chooses the protocol type ShowReport
		/// prints for the row.
		/// </summary>
		private ListViewEx					m_dataListMeasPrint;
		private TButtonX					m_buttonDisplayTask;
		private TButtonX					m_buttonNewTask;
		private TButtonX					m_buttonDeleteTask;
		/// <summary>
		/// Height in pixels taken by the tallest detail list plus the remark and margins; computed
		/// in Activate and read by OnResize to size the upper tab control and place its buttons.
		/// </summary>
		private int							m_iHeightTabControl;
		/// <summary>
		/// Detail list on the base (location) tab; Activate keeps it as a field, while the other
		/// tabs' lists are local variables.
		/// </summary>
		private TDisplayList				m_displayLocation;
		private TButtonX					m_buttonViewMeasurement;
		private TButtonX					m_buttonDeleteMeasurement;
		private TButtonX					m_buttonConnect;
		private TButtonX					m_buttonCopyFormular;
		private TButtonX					m_buttonDeleteMeasPrint;
		private TButtonX					m_buttonDisplayMeasPrint;
		private TButtonX					m_buttonPrintMeasPrint;
		private TButtonX					m_buttonPreviewMeasPrint;
		private TButtonX					m_buttonPDFMeasPrint;
		/// <summary>
		/// Table of one measurement's protocol built by FillDataTable: column 0 holds the time, and
		/// each later column's caption is "unit name". ShowReport rebuilds it for each printed
		/// measurement, then reads it through ExtractData and ExtractUnit.
		/// </summary>
		private DataTable					m_dataTable;
		/// <summary>
		/// Display units chosen in Activate from the configuration's preferred-unit codes; values
		/// from the database are converted from ISO units into these units before they are shown.
		/// </summary>
		private Units						m_unitsTemp;
		private Units						m_unitsLength;
		private Units						m_unitsArea;
		private Units						m_unitsPressure;

		#region Interface implementation

		//---------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		//---------------------------------------------------------------------
		public DetailsSystem()
		{
			// All IDs start as empty strings rather than null, because SetActualSystem, IsEnabled
			// and Activate call Length on them without null checks.
			m_rm = new ResourceManager("Obbera.Modul.HeatingSystem.ModulHeatingSystem", GetType().Assembly);
			m_strActualCustomerID = string.Empty;
			m_strActualCustomerName = string.Empty;
			m_strActualSystemID = string.Empty;
			m_strActualTaskID = string.Empty;
			m_strActualMeasurementID = string.Empty;
			m_iHeightTabControl = 0;
        }


		//---------------------------------------------------------------------
		/// <summary>
		/// Show modul?
		/// </summary>
		//---------------------------------------------------------------------
		public override bool ShowModul(ProgramType programType, UserRights userRights, DalmeRex.Config config)
		{
			// Hides the module unless the user's rights include the ReadOnly bit; on that path the
			// program type is not stored either.
			if ((userRights & UserRights.ReadOnly) == 0)
				return false;

            // Stored before the licence check, so GetName and GetBitmap see the right type even
            // when the module is then hidden for lack of customer management.
            m_programType = programType;

			// Lizenz für Kundenverwaltung vorhanden?
            if (config.IsCustomerManagement == false)
                return false;

			// Shown only when both the rights test and the customer-management licence pass.
			return true;
        }
	
        //---------------------------------------------------------------------
		/// <summary>
		/// Modulkategorie
		/// </summary>
		/// <returns></returns>
        //---------------------------------------------------------------------
        public override string GetCategory()
		{
			// Category text comes straight from the resources, so it follows the resource culture
			// and not the program type.
			return m_rm.GetString("CategorySystem");
        }

		//---------------------------------------------------------------------
		/// <summary>
		/// Modulname
		/// </summary>
		/// <returns></returns>
		//---------------------------------------------------------------------
		public override string GetName()
		{
            // Programtyp EasyKool?
            if (m_programType == ProgramType.EasyKool)
                return SydaTia.Localize.GetText(m_rm, "NameDetailsSystemEasyKool");
			else
				return SydaTia.Localize.GetText(m_rm, "NameDetailsSystem");
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Modul-Index
		/// </summary>
		/// <returns></returns>
		//---------------------------------------------------------------------
		public override int GetIndex()
		{
			// Fixed index by which the host identifies this module, for example in OnLinkModul
			// calls from other modules.
			return (int)ModulIndex.Details_System;
        }

		//---------------------------------------------------------------------
		/// <summary>
		/// Bitmap-Handle
		/// </summary>
		/// <returns></returns>
		//---------------------------------------------------------------------
		public override Bitmap GetBitmap()
		{
			// Programtyp EasyKool?
			switch (m_programType)
			{
				// EasyKool gets the cooling bitmap; TowerProject and every other type fall through
				// to the system bitmap.
				case ProgramType.EasyKool:
					return (Bitmap)m_rm.GetObject("DetailsCoolingBitmap");
				case ProgramType.TowerProject:
				default:
					return (Bitmap)m_rm.GetObject("DetailsSystemBitmap");
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Setzen der aktuellen Kundendaten
		/// </summary>
		//---------------------------------------------------------------------
		public override void SetActualCustomer(string actualID, string actualName)
		{
			// Only stores the values; nothing is redrawn until the next Activate.
			m_strActualCustomerID = actualID;
			m_strActualCustomerName = actualName;
		}
	
		//---------------------------------------------------------------------
		/// <summary>
		/// Setzen der aktuellen Systemdaten
		/// </summary>
		//---------------------------------------------------------------------
		public override void SetActualSystem(string actualID)
		{
			// Sind wir bislang einem System zugeordnet?
			bool bOpenedBefore = m_strActualSystemID.Length > 0;
			// Sind wir einem System zugeordnet?
			bool bOpen = actualID.Length > 0;

			// OnModulStateChanged fires only on a change between "no system" and "some system".
			// Going from "" to "17" raises it with true, from "17" to "" with false, and from "17"
			// to "23" raises nothing.
			m_strActualSystemID = actualID;

			// Hat sich etwas geändert?
			if (bOpenedBefore != bOpen)
				OnModulStateChanged(bOpen);
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Setzen der aktuellen Messungsdaten
		/// </summary>
		//---------------------------------------------------------------------
		public override void SetActualMeasurement(string actualID)
		{
			// Only stored; OnCopyFormButton reads it later.
			m_strActualMeasurementID = actualID;
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Kundendaten verfügbar?
		/// </summary>
		//---------------------------------------------------------------------
		public override bool IsEnabled()
		{
			// The module can be opened only while a system is selected.
			return (m_strActualSystemID.Length > 0);
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Modul aktivieren
		/// </summary>
		/// <param name="panel"></param>
		/// <param name="dataBase"></param>
		/// <returns></returns>
		//---------------------------------------------------------------------
		public override int Activate(Panel panel, DalmeRex.Database dataBase)
		{
			// Kept for the handlers that run after Activate returns.
			m_database = dataBase;
			DalmeRex.HeatingSystem system = new DalmeRex.HeatingSystem(dataBase);
			// Nicht ausgeblendete Daten des Systems holen
			FieldList fieldsSystem = system.GetSystemDetails(m_strActualSystemID, false);
			// The customer is looked up through the CustomerID stored on the system, not through
			// m_strActualCustomerID.
			Customer customer = new Customer(dataBase);
			// Nicht ausgeblendete Daten des Kunden holen
			FieldList fieldsCustomer = customer.GetCustomerDetails(fieldsSystem.GetField("CustomerID"), false);
			
			// A fresh configuration object supplies the preferred units, licence flags, custom
			// field labels and list preferences for this activation.
			Config config = new Config(m_database); // Config-Daten

			// Temperatureinheiten
			string prefer = config.PreferedTemperature;
			// Code "1" means Fahrenheit; every other value, including an empty one, gives Celsius.
			if (prefer == "1")
				m_unitsTemp = Units.DegFahrenheit;
			else
				m_unitsTemp = Units.DegCelsius;

			// Längeneinheiten
			prefer = config.PreferedLength;
			// Length and area units are chosen together, so flow areas always use the square of
			// the length unit: "1" gives inch, "2" gives foot, anything else gives meter.
			if (prefer == "1")
			{
				m_unitsLength = Units.Inch;
				m_unitsArea = Units.InchQuadrat;
			}
			else if (prefer == "2")
			{
				m_unitsLength = Units.Foot;
				m_unitsArea = Units.FootQuadrat;
			}
			else
			{
				m_unitsLength = Units.Meter;
				m_unitsArea = Units.MeterQuadrat;
			}

			// Druckeinheiten
			prefer = config.PreferedPressure;
			// Pressure codes "1" to "7" map to the listed units in order; an unknown or empty code
			// falls back to Pa.
			if (prefer == "1")
				m_unitsPressure = Units.InchWG;
			else if (prefer == "2")
				m_unitsPressure = Units.mBar;
			else if (prefer == "3")
				m_unitsPressure = Units.mmHg;
			else if (prefer == "4")
				m_unitsPressure = Units.Torr;
			else if (prefer == "5")
				m_unitsPressure = Units.MPa;
			else if (prefer == "6")
				m_unitsPressure = Units.bar;
			else if (prefer == "7")
				m_unitsPressure = Units.mmWG;
			else
				m_unitsPressure = Units.Pa;

			// Compliance data exists only for the Emission program with the compliance option;
			// this flag controls four tabs and two extra lines on the base tab.
			bool bComplianceTest = ((m_programType == ProgramType.Emission) && (config.HasComplianceTest));

			// Ergebnis testen
			if (fieldsSystem.Count == 0)
			{
				// With no system data only the header is set and no controls are built;
				// m_tabControl keeps its earlier value, and the panel's Resize event is not
				// subscribed.
				OnModulHeader(Localize.GetText(m_rm,"ShowDetailsSystemEmpty"));
				return (int)NV.NVE_OK;
			}

			// Adresse holen
			if (fieldsSystem.GetField("OwnerAddress").Equals("1"))
			{
				// When OwnerAddress is "1", the system's address and contact fields are
				// overwritten with the customer's. The base tab then shows the owner's address,
				// and the customer's AddName fills ContactPerson.
				fieldsSystem.SetField("Street",			fieldsCustomer.GetField("Street"));
				fieldsSystem.SetField("City",			fieldsCustomer.GetField("City"));
				fieldsSystem.SetField("ZIPCode",		fieldsCustomer.GetField("ZIPCode"));
				fieldsSystem.SetField("ContactPerson",	fieldsCustomer.GetField("AddName"));
				fieldsSystem.SetField("Phone",			fieldsCustomer.GetField("Phone"));
				fieldsSystem.SetField("Fax",			fieldsCustomer.GetField("Fax"));
				fieldsSystem.SetField("Mobile",			fieldsCustomer.GetField("Mobile"));
				fieldsSystem.SetField("EMail",			fieldsCustomer.GetField("EMail"));

			}
				
			// Ansicht aufbauen
			panel.SuspendLayout();

			// Kundendaten
			string strAdress = m_strActualCustomerName;
			// Header is the customer name, followed by ": " and the system identifier when one
			// exists; for example, name "Miller" and identifier "Boiler 2" give "Miller: Boiler
			// 2".
			if (fieldsSystem.GetField("Identifier").Length > 0)
				strAdress += ": " + fieldsSystem.GetField("Identifier");
			// Stored here so that OnResize, the dialogs and Deactivate can reach the host panel
			// later.
			m_modulPanel = panel;
			// The header is raised before any controls exist, so the host shows it even while the
			// view is being built.
			OnModulHeader(strAdress);

			#region Tabs
            // TabControl erstellen
            m_tabControl = new UltraTabControl();
			// Single fixed row of tabs; OnResize sets only the outer size, and the tab strip does
			// not wrap.
			m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio2005;
			m_tabControl.TabLayoutStyle = TabLayoutStyle.SingleRowFixed;
			m_modulPanel.Controls.Add(m_tabControl);
			// Kept hidden during construction and shown only after ResumeLayout at the end of
			// Activate, so partly built pages never appear.
			m_tabControl.Hide();

			// Button erstellen
			m_buttonShowCustomer = new TButtonX(m_rm, (m_programType == ProgramType.Emission) ? "FolderData" : "Other");
			// Shared controls appear on every page of the tab control, so these buttons stay
			// visible whichever detail tab is selected.
			m_buttonShowCustomer.Click += new EventHandler(OnOtherSystemButtonClick);
			m_tabControl.SharedControls.Add(m_buttonShowCustomer);

			// Button erstellen
			m_buttonChangeSystem = new TButtonX(m_rm, "Change");
			// Opens the edit module for the current system through OnLinkModul.
			m_buttonChangeSystem.Click += new EventHandler(OnChangeSystemButtonClick);
			m_tabControl.SharedControls.Add(m_buttonChangeSystem);

			// Datenblatt bearbeiten
			m_buttonDataSheet = new TButtonX(m_rm, "DataSheet");
			// The data sheet button is always created and wired but added only when the data sheet
			// option is licensed, so OnResize and Deactivate can still use it unconditionally.
			m_buttonDataSheet.Click += new EventHandler(OnDataSheet);
            // When IsDataSheet is false the button is positioned in OnResize but has no parent, so
            // it never appears.
            if (config.IsDataSheet)
				m_tabControl.SharedControls.Add(m_buttonDataSheet);

			// TabPages erstellen
			UltraTabPageControl tabPageBase = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Location.Text", "Tab.Address.Image");
			// Emission uses a different owner tab text; the page content differs further down.
			UltraTabPageControl tabPageCustomer = UTTabPage.AddPage(m_rm, m_tabControl, (m_programType == ProgramType.Emission) ? "Tab.OwnerSS.Text" : "Tab.Owner.Text", "Tab.Customer.Image");

			// Installation data applies to every type except EasyKool.
			UltraTabPageControl tabPageInstall = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Installation.Text", String.Empty);
			// EasyKool shows the cooling device tab instead of the installation tab.
			tabPageInstall.Tab.Visible = (m_programType != ProgramType.EasyKool);

			UltraTabPageControl tabPageCoolingDevice = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.CoolingDevice.Text", "Tab.KlimaAnlage.Image");
			// Only EasyKool shows the cooling device page.
			tabPageCoolingDevice.Tab.Visible = (m_programType == ProgramType.EasyKool);

			UltraTabPageControl tabPageBoiler = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Boiler.Text", String.Empty);
			// Boiler and furnace tabs are shown only for Combustion and TowerProject.
			tabPageBoiler.Tab.Visible = (m_programType == ProgramType.Combustion || m_programType == ProgramType.TowerProject);
			UltraTabPageControl tabPageFurnace = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Furnace.Text", String.Empty);
			tabPageFurnace.Tab.Visible = (m_programType == ProgramType.Combustion || m_programType == ProgramType.TowerProject);
			UltraTabPageControl tabPageMaintenance = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Maintenance.Text", String.Empty);
			// The maintenance page is always built but its tab is never shown.
			tabPageMaintenance.Tab.Visible = false;
			UltraTabPageControl tabPageCompliance = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Compliance.EquipmentData.Text", String.Empty);
			// The four compliance-related tabs share the same flag computed above.
			tabPageCompliance.Tab.Visible = bComplianceTest;
			UltraTabPageControl tabPageThirdParty = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Compliance.3rdPartyTester.Text", String.Empty);
			tabPageThirdParty.Tab.Visible = bComplianceTest;
			UltraTabPageControl tabPageTestData = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Compliance.TestData.Text", String.Empty);
			tabPageTestData.Tab.Visible = bComplianceTest;
			UltraTabPageControl tabPageFuel = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Compliance.Fuel.Text", String.Empty);
			tabPageFuel.Tab.Visible = bComplianceTest;
			UltraTabPageControl tabPageFlow = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Flow.Text", String.Empty);
			// The flow page is for Emission only.
			tabPageFlow.Tab.Visible = (m_programType == ProgramType.Emission);


			// Basisdaten anlegen
			m_displayLocation = new TDisplayList();
			// Every detail list starts at (10, 10) inside its own page.
			m_displayLocation.Location = new System.Drawing.Point(10, 10);
			tabPageBase.Controls.Add(m_displayLocation);
			// Emission shows only the identifier; other types also show the SystemIDShown value
			// before it.
			if (m_programType == ProgramType.Emission)
				m_displayLocation.AddLine(m_rm.GetString("Label.Identifier.Text"), fieldsSystem.GetField("Identifier"));
			else
			{
				m_displayLocation.AddLine(m_rm.GetString("Label.SystemID.Text"), fieldsSystem.GetField("SystemIDShown"));
				m_displayLocation.AddLine(m_rm.GetString("Label.Identifier.Text"), fieldsSystem.GetField("Identifier"));
			}

			m_displayLocation.AddLine(m_rm.GetString("Label.Street.Text"), fieldsSystem.GetField("Street"));
			string strHelp1;
			// The locale decides whether the postcode comes before or after the city; Trim removes
			// the stray space when one of the two parts is empty.
			if (Address.IsZIPBeforeCity())
			{
				strHelp1 = fieldsSystem.GetField("ZIPCode") + " " + fieldsSystem.GetField("City");
				m_displayLocation.AddLine(m_rm.GetString("Label.City.Text"), strHelp1.Trim());
			}
			else
			{
				strHelp1 = fieldsSystem.GetField("City") + " " + fieldsSystem.GetField("ZIPCode");
				m_displayLocation.AddLine(m_rm.GetString("Label.City.Text"), strHelp1.Trim());
			}
			m_displayLocation.AddLine(m_rm.GetString("Label.ContactPerson.Text"),	fieldsSystem.GetField("ContactPerson"));
			m_displayLocation.AddLine(m_rm.GetString("Label.Phone.Text"),			fieldsSystem.GetField("Phone"));
			m_displayLocation.AddLine(m_rm.GetString("Label.Mobile.Text"),			fieldsSystem.GetField("Mobile"));
			m_displayLocation.AddLine(m_rm.GetString("Label.Fax.Text"),				fieldsSystem.GetField("Fax"));
			m_displayLocation.AddLine(m_rm.GetString("Label.EMail.Text"),			fieldsSystem.GetField("EMail"));

			// Compliance descriptions are appended to the base list only when compliance testing
			// is active.
			if (bComplianceTest)
            {
           		m_displayLocation.AddLine(m_rm.GetString("Label.Compliance.SicNaics.Text"),			fieldsSystem.GetField("ComplSicNaics"));
           		m_displayLocation.AddLine(m_rm.GetString("Label.Compliance.Description.Text"),			fieldsSystem.GetField("ComplDescription"));
            }

			// Daten des Kunden
			TDisplayList displayCustomer = new TDisplayList();
			displayCustomer.Location = new System.Drawing.Point(10, 10);
			tabPageCustomer.Controls.Add(displayCustomer);
			// Label key differs for Emission; the value is the customer's displayed ID in both
			// cases.
			displayCustomer.AddLine(Localize.GetText(m_rm, (m_programType == ProgramType.Emission) ? "Label.CustomerIDSS.Text" : "Label.CustomerID.Text"),	fieldsCustomer.GetField("CustomerIDShown"));
			// Title and full name are shown only for non-Emission types; the name is "First Last",
			// or only the last name when the first name is empty.
			if (m_programType != ProgramType.Emission)
			{
				displayCustomer.AddLine(m_rm.GetString("Label.Title.Text"),	fieldsCustomer.GetField("Title"));
				string strFirstName = fieldsCustomer.GetField("FirstName");
				string strLastName = fieldsCustomer.GetField("LastName");
				if (strFirstName.Length > 0)
					strLastName = strFirstName + " " + strLastName;
				displayCustomer.AddLine(m_rm.GetString("Label.Name.Text"), strLastName);
			}
			displayCustomer.AddLine(m_rm.GetString("Label.AddName.Text"),	fieldsCustomer.GetField("AddName"));
			displayCustomer.AddLine(m_rm.GetString("Label.Street.Text"),	fieldsCustomer.GetField("Street"));
			// CompleteCity combines the postcode and city for the customer's street address.
			displayCustomer.AddLine(m_rm.GetString("Label.City.Text"),		SydaTia.Address.CompleteCity(fieldsCustomer.GetField("ZIPCode"), fieldsCustomer.GetField("City")));
			string strPostBox = fieldsCustomer.GetField("PostBox");
			// The PO box lines appear only when a PO box number exists. Its postcode and city fall
			// back to the street address values when empty, and the combined text follows the
			// locale's postcode order.
			if (strPostBox.Length > 0)
			{
				strPostBox = m_rm.GetString("POBox") + " " + strPostBox;
				displayCustomer.AddLine(m_rm.GetString("Label.POBox.Text"),		strPostBox);

				// Example: with PBZIPCode empty and ZIPCode "10115", the street postcode is used.
				string strHelp2 = fieldsCustomer.GetField("PBZIPCode");
				if (strHelp2.Length == 0)
					strHelp2 = fieldsCustomer.GetField("ZIPCode");
				string strHelp3 = fieldsCustomer.GetField("PBCity");
				if (strHelp3.Length == 0)
					strHelp3 = fieldsCustomer.GetField("City");
				// Without any postcode only the city is shown; Trim then removes leftover spaces.
				if (strHelp2.Length > 0)
				{
					if (SydaTia.Address.IsZIPBeforeCity())
						strHelp2 = strHelp2 + " " + strHelp3;
					else
						strHelp2 = strHelp3 + " " + strHelp2;
				}
				else
					strHelp2 = strHelp3;

				displayCustomer.AddLine(m_rm.GetString("Label.PBZIPCode.Text"), strHelp2.Trim());
			}

			// Second customer column for phone and mail data.
			TDisplayList displayCustomer2 = new TDisplayList();
			// Placed 50 pixels right of the first column's measured width, so the first list must
			// be filled before this line runs.
			displayCustomer2.Location = new System.Drawing.Point(displayCustomer.Width + 50, 10);
			tabPageCustomer.Controls.Add(displayCustomer2);
			displayCustomer2.AddLine(m_rm.GetString("Label.Phone.Text"),	fieldsCustomer.GetField("Phone"));
			displayCustomer2.AddLine(m_rm.GetString("Label.Phone2.Text"),	fieldsCustomer.GetField("Phone2"));
			displayCustomer2.AddLine(m_rm.GetString("Label.Mobile.Text"),	fieldsCustomer.GetField("Mobile"));
			displayCustomer2.AddLine(m_rm.GetString("Label.Fax.Text"),		fieldsCustomer.GetField("Fax"));
			displayCustomer2.AddLine(m_rm.GetString("Label.EMail.Text"),	fieldsCustomer.GetField("Email"));

			// Installationsdaten
			TDisplayList displayInstall = new TDisplayList();
			displayInstall.Location = new System.Drawing.Point(10, 10);
			tabPageInstall.Controls.Add(displayInstall);
			displayInstall.AddLine(m_rm.GetString("Label.TelltaleNumber.Text"),			fieldsSystem.GetField("TelltaleNumber"));
			displayInstall.AddLine(m_rm.GetString("Label.FactoryNumber.Text"),			fieldsSystem.GetField("FactoryNumber"));
			displayInstall.AddLine(m_rm.GetString("Label.FurnaceFuel.Text"),			fieldsSystem.GetField("FurnaceFuel"));
			// Nozzle, oil and pipe data are shown only for the Combustion program.
			if (m_programType == ProgramType.Combustion)
			{
				displayInstall.AddLine(m_rm.GetString("Label.NozzleSize.Text"),			fieldsSystem.GetField("NozzleSize"));
				displayInstall.AddLine(m_rm.GetString("Label.SprayAngle.Text"),			fieldsSystem.GetField("SprayAngle"));
				displayInstall.AddLine(m_rm.GetString("Label.OilPressure.Text"),		fieldsSystem.GetField("OilPressure"));
				displayInstall.AddLine(m_rm.GetString("Label.PipeType.Text"),			fieldsSystem.GetField("PipeType"));
				displayInstall.AddLine(m_rm.GetString("Label.PipeVolume.Text"),			fieldsSystem.GetField("PipeVolume"));
				displayInstall.AddLine(m_rm.GetString("Label.OperatingPressure.Text"),	fieldsSystem.GetField("OperatingPressure"));
			}

			TDisplayList displayInstall2 = new TDisplayList();
			// Custom fields start at x = 10, or at 40 pixels right of the first list when it has a
			// width; a first list 300 wide puts them at 350.
			int iInstall = 10;
			if (displayInstall.Width > 0)
				iInstall += displayInstall.Width + 40;
			displayInstall2.Location = new System.Drawing.Point(iInstall, 10);
			tabPageInstall.Controls.Add(displayInstall2);
			string strHelp;
			// Up to 16 custom fields with two-digit suffixes: i = 0 gives "01", i = 15 gives "16".
			// A field is shown only if the configuration gives it a label under
			// "System.SpecialNN".
			for (int i = 0; i < 16; i++)
			{
				// PadLeft keeps the two-digit form the configuration keys and field names use.
				strHelp = (i + 1).ToString().PadLeft(2,'0');
				// Namen einer CustomField holen
				string strDesc = config.getValue("System.Special" + strHelp, String.Empty);
				// Name vorhanden?
				if (strDesc.Length > 0)
				{
					// The configured label is shown as written, and the value comes from the
					// matching SpecialNN field of the system.
					displayInstall2.AddLine(strDesc, fieldsSystem.GetField("Special" + strHelp));
				}
			}

			// CoolingDevice
			TDisplayList displayDevice = new TDisplayList();
			displayDevice.Location = new System.Drawing.Point(10, 10);
			tabPageCoolingDevice.Controls.Add(displayDevice);
			displayDevice.AddLine(Localize.GetText(m_rm, "Label.BoilerManufacturer.Text"),	fieldsSystem.GetField("BoilerManufacturer"));
			displayDevice.AddLine(Localize.GetText(m_rm, "Label.BoilerType.Text"),			fieldsSystem.GetField("BoilerType"));
			displayDevice.AddLine(Localize.GetText(m_rm, "Label.SerialNumber.Text"),		fieldsSystem.GetField("TelltaleNumber"));
			displayDevice.AddLine(Localize.GetText(m_rm, "Label.BoilerYear.Text"),			fieldsSystem.GetField("BoilerYear"));

			// Refrigerant fill unit by configuration code: "1", "2" and "3" pick the scaled
			// variants, and anything else keeps the default.
			Units unitRefrigerant = Units.KelvinDiff;
			string strRefrigerantType = config.PreferedRefrigerant;
			if (strRefrigerantType == "1")
				unitRefrigerant = Units.KelvinDiff100;
			if (strRefrigerantType == "2")
				unitRefrigerant = Units.KelvinDiff1000;
			if (strRefrigerantType == "3")
				unitRefrigerant = Units.KelvinDiff10;
			// Oil fill defaults to ounces; code "1" switches to millilitres.
			Units unitOilAmount = Units.oz;
			string strOilAmountType = config.PreferedOilAmount;
			if (strOilAmountType == "1")
				unitOilAmount = Units.ml;
			displayDevice.AddLine(Localize.GetText(m_rm, "Label.Refrigerant.Text"),			fieldsSystem.GetField("Refrigerant"));
			
			// Kühlerfüllmenge
			float fHelp = 0.0F;
			// Stored values use the invariant number format; each one is converted from ISO units
			// to the chosen unit and shown with one decimal in the current culture. A missing or
			// unparsable value is shown as 0.0 instead of failing.
			try
			{
				// Example: the stored text "1.5" parses as 1.5 whatever the user's decimal
				// separator is.
				fHelp = UnitConv.ISOToUser(float.Parse(fieldsSystem.GetField("FillupRefrigerant"), NumberFormatInfo.InvariantInfo), unitRefrigerant);
			}
			catch
			{}
			displayDevice.AddLine(Localize.GetText(m_rm, "Label.FillupRefrigerant.Text"),	fHelp.ToString("F1", NumberFormatInfo.CurrentInfo) + " " + UnitConv.GetName(unitRefrigerant));
			// Ölfüllmenge
			fHelp = 0.0F;
			try
			{
				fHelp = UnitConv.ISOToUser(float.Parse(fieldsSystem.GetField("FillupOil"), NumberFormatInfo.InvariantInfo), unitOilAmount);
			}
			catch
			{}
			displayDevice.AddLine(Localize.GetText(m_rm, "Label.FillupOil.Text"),			fHelp.ToString("F1", NumberFormatInfo.CurrentInfo) + " " + UnitConv.GetName(unitOilAmount));
			fHelp = 0.0F;
			try
			{
				// The maximum low and high pressures use the same pressure unit as the rest of the
				// module.
				fHelp = UnitConv.ISOToUser(float.Parse(fieldsSystem.GetField("MaxPressLow"), System.Globalization.NumberFormatInfo.InvariantInfo), m_unitsPressure);
			}
			catch
			{}
			displayDevice.AddLine(Localize.GetText(m_rm, "Label.MaxPressLow.Text"),			fHelp.ToString("F1", NumberFormatInfo.CurrentInfo) + " " + UnitConv.GetName(m_unitsPressure));
			fHelp = 0.0F;
			try
			{
				fHelp = UnitConv.ISOToUser(float.Parse(fieldsSystem.GetField("MaxPressHigh"), NumberFormatInfo.InvariantInfo), m_unitsPressure);
			}
			catch
			{}
			displayDevice.AddLine(Localize.GetText(m_rm, "Label.MaxPressHigh.Text"),		fHelp.ToString("F1", NumberFormatInfo.CurrentInfo) + " " + UnitConv.GetName(m_unitsPressure));
			Units unitAltitude = Units.Meter;
			if (config.PreferedAltitude == "1")
				unitAltitude = Units.Foot;
			fHelp = 0.0F;
			try
			{
				// Altitude is parsed with the current culture rather than the invariant format
				// used above, converted to metres or feet, and shown without decimals.
				fHelp = UnitConv.ISOToUser(System.Convert.ToSingle(fieldsSystem.GetField("Altitude")), unitAltitude);
			}
			catch
			{}
			displayDevice.AddLine(Localize.GetText(m_rm, "Label.Altitude.Text"), fHelp.ToString("F0") + " " + UnitConv.GetName(unitAltitude));

			TDisplayList displayBoiler = new TDisplayList();
			displayBoiler.Location = new System.Drawing.Point(10, 10);
			tabPageBoiler.Controls.Add(displayBoiler);
			// A free-text power entry replaces the numeric one; the unit defaults to kW and is
			// appended only when a value exists. For example, "24" with no unit gives "24 kW", and
			// an empty power stays empty.
			string strBoilerPower = fieldsSystem.GetField("BoilerPower");
			string strBoilerPowerText = fieldsSystem.GetField("BoilerPowerText");
			if (strBoilerPowerText.Length > 0)
				strBoilerPower = strBoilerPowerText;
			string strBoilerPowerUnit = "kW";
			if (fieldsSystem.GetField("BoilerPowerUnit").Length > 0)
				strBoilerPowerUnit = fieldsSystem.GetField("BoilerPowerUnit");
			if (strBoilerPower.Length > 0)
				strBoilerPower += " " + strBoilerPowerUnit;
			displayBoiler.AddLine(Localize.GetText(m_rm, "Label.BoilerManufacturer.Text"),	fieldsSystem.GetField("BoilerManufacturer"));
			displayBoiler.AddLine(Localize.GetText(m_rm, "Label.BoilerType.Text"),			fieldsSystem.GetField("BoilerType"));
			displayBoiler.AddLine(Localize.GetText(m_rm, "Label.BoilerPower.Text"), strBoilerPower);
			displayBoiler.AddLine(Localize.GetText(m_rm, "Label.BoilerYear.Text"),			fieldsSystem.GetField("BoilerYear"));

			TDisplayList displayFurnace = new TDisplayList();
			displayFurnace.Location = new System.Drawing.Point(10, 10);
			tabPageFurnace.Controls.Add(displayFurnace);
			// Furnace power follows the same text-over-number and default-unit rule as the boiler
			// power.
			string strFurnacePower = fieldsSystem.GetField("FurnacePower");
			string strFurnacePowerText = fieldsSystem.GetField("FurnacePowerText");
			if (strFurnacePowerText.Length > 0)
				strFurnacePower = strFurnacePowerText;
			string strFurnacePowerUnit = "kW";
			if (fieldsSystem.GetField("FurnacePowerUnit").Length > 0)
				strFurnacePowerUnit = fieldsSystem.GetField("FurnacePowerUnit");
			if (strFurnacePower.Length > 0)
				strFurnacePower += " " + strFurnacePowerUnit;
			displayFurnace.AddLine(Localize.GetText(m_rm, "Label.FurnaceManufacturer.Text"),	fieldsSystem.GetField("FurnaceManufacturer"));
			displayFurnace.AddLine(Localize.GetText(m_rm, "Label.FurnaceType.Text"),			fieldsSystem.GetField("FurnaceType"));
			displayFurnace.AddLine(Localize.GetText(m_rm, "Label.FurnacePower.Text"), strFurnacePower);
			displayFurnace.AddLine(Localize.GetText(m_rm, "Label.FurnaceYear.Text"),			fieldsSystem.GetField("FurnaceYear"));
			displayFurnace.AddLine(Localize.GetText(m_rm, "Label.FurnaceSerialNumber.Text"), fieldsSystem.GetField("FurnaceserialNumber"));
			displayFurnace.AddLine(Localize.GetText(m_rm, "Label.FurnaceOrderNumber.Text"), fieldsSystem.GetField("FurnaceOrderNumber"));

			TDisplayList displayMaintenance = new TDisplayList();
			displayMaintenance.Location = new System.Drawing.Point(10, 10);
			tabPageMaintenance.Controls.Add(displayMaintenance);
			// Dates are parsed and shown as short dates in the current culture; an empty or
			// unparsable date throws, and its line is left out.
			try
			{
				displayMaintenance.AddLine(m_rm.GetString("Label.InstallDate.Text"),			DateTime.Parse(fieldsSystem.GetField("InstallDate"), System.Globalization.CultureInfo.CurrentCulture).ToString("d", System.Globalization.CultureInfo.CurrentCulture));
			}
			catch
			{
			}
			displayMaintenance.AddLine(m_rm.GetString("Label.MaintenanceInterval.Text"),	fieldsSystem.GetField("MaintenanceInterval"));
			try
			{
				displayMaintenance.AddLine(m_rm.GetString("Label.LastMaintenance.Text"),		DateTime.Parse(fieldsSystem.GetField("LastMaintenance"), System.Globalization.CultureInfo.CurrentCulture).ToString("d", System.Globalization.CultureInfo.CurrentCulture));
			}
			catch
			{
			}

			try
			{
				displayMaintenance.AddLine(m_rm.GetString("Label.NextMaintenance.Text"),		DateTime.Parse(fieldsSystem.GetField("NextMaintenance"), System.Globalization.CultureInfo.CurrentCulture).ToString("d", System.Globalization.CultureInfo.CurrentCulture));
			}
			catch
			{
			}

			// Compliance-Equipmentdaten
			TDisplayList displayCompliance = new TDisplayList();
			displayCompliance.Location = new System.Drawing.Point(10, 10);
			tabPageCompliance.Controls.Add(displayCompliance);
			// All compliance lines are in one try block, so a non-integer ComplEquipment value
			// leaves the whole page empty.
			try
			{
				// The equipment type number is cast to the enum, and its name builds the resource
				// key "Equipment.<name>.Text" for the display text.
				ElnoRex.EquipmentType et = (EquipmentType)int.Parse(fieldsSystem.GetField("ComplEquipment"));
                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipment.Text"),
					(Localize.GetText(m_rm, "Equipment." + et.ToString() + ".Text")));

                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentId.Text"),
					fieldsSystem.GetField("ComplEquipmentId"));
                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentManufacturer.Text"),
					fieldsSystem.GetField("ComplEquipmentManufacturer"));
                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentModel.Text"),
					fieldsSystem.GetField("ComplEquipmentModel"));

				displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentSerial.Text"),
					fieldsSystem.GetField("ComplEquipmentSerial"));
                // The third AddLine argument is a unit suffix shown with the value.
                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentSiteRated.Text"),
					fieldsSystem.GetField("ComplEquipmentSiteRated"), "HP");

                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentSiteRpm.Text"),
					fieldsSystem.GetField("ComplEquipmentSiteRpm"));
                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentPermitNo.Text"),
					fieldsSystem.GetField("ComplEquipmentPermitNo"));
                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentPermitNOx.Text"),
					fieldsSystem.GetField("ComplEquipmentPermitNOX"), fieldsSystem.GetField("ComplEquipmentPermitUnit"));

                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentPermitCo.Text"),
					fieldsSystem.GetField("ComplEquipmentPermitCo"), fieldsSystem.GetField("ComplEquipmentPermitUnit"));

                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentPermitLoad.Text"),
					fieldsSystem.GetField("ComplEquipmentPermitload"), "%");
                displayCompliance.AddLine(Localize.GetText(m_rm, "Label.Compliance.ComplEquipmentO2Correct.Text"),
					fieldsSystem.GetField("ComplEquipmentO2Correct"), "%");
			}
			catch
			{}

			// ThirdpartyTester-Daten
			TDisplayList displayThirdPartyTester = new TDisplayList();
			// Third-party tester data is read directly from system fields, with no fallback to the
			// customer address.
			displayThirdPartyTester.Location = new System.Drawing.Point(10, 10);
			tabPageThirdParty.Controls.Add(displayThirdPartyTester);
			displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.Company.Text"),
				fieldsSystem.GetField("ComplThirdPCompanyName"));
			displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.ContactPerson.Text"),
				fieldsSystem.GetField("ComplThirdPPerson"));
			displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.Street.Text"),
				fieldsSystem.GetField("ComplThirdPStreet"));
			if (SydaTia.Address.IsZIPBeforeCity())
            {
			    displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.City.Text"),
				    fieldsSystem.GetField("ComplThirdPZipcode") + " " + fieldsSystem.GetField("ComplThirdPCity"));
            }
            else
            {
			    displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.City.Text"),
				    fieldsSystem.GetField("ComplThirdPCity") + " " + fieldsSystem.GetField("ComplThirdPZipcode"));
            }

            displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.PostBox.Text"),
				fieldsSystem.GetField("ComplThirdPPoBox"));
			if (SydaTia.Address.IsZIPBeforeCity())
            {
			    displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.CityZIP.Text"),
				    fieldsSystem.GetField("ComplThirdPPoZipcode") + " " + fieldsSystem.GetField("ComplThirdPPoCity"));
            }
            else
            {
			    displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.CityZIP.Text"),
				    fieldsSystem.GetField("ComplThirdPPoCity") + " " + fieldsSystem.GetField("ComplThirdPPoZipcode"));
            }

            displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.Phone.Text"),
				fieldsSystem.GetField("ComplThirdPPhone"));
			displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.EMail.Text"),
				fieldsSystem.GetField("ComplThirdPEmail"));
			displayThirdPartyTester.AddLine(Localize.GetText(m_rm, "Label.Remark.Text"),
				fieldsSystem.GetField("ComplThirdPRemark"));

			// TestData-Daten
			TDisplayList displayTestData = new TDisplayList();
			displayTestData.Location = new System.Drawing.Point(10, 10);
			tabPageTestData.Controls.Add(displayTestData);
			displayTestData.AddLine(Localize.GetText(m_rm, "Label.Compliance.TestDataType.Text"),
				fieldsSystem.GetField("ComplTestDataType"));
			displayTestData.AddLine(Localize.GetText(m_rm, "Label.Compliance.TestDataPoint.Text"),
				fieldsSystem.GetField("ComplTestDataPoint"));
			displayTestData.AddLine(Localize.GetText(m_rm, "Label.Compliance.TestDataHourOperated.Text"),
				fieldsSystem.GetField("ComplTestDataHourOperated"));

			// Fuel-Data
			TDisplayList displayFuel = new TDisplayList();
			displayFuel.Location = new System.Drawing.Point(10, 10);
			tabPageFuel.Controls.Add(displayFuel);
			// The fuel type picks the units for usage and heat content; for a type outside Gas,
			// Oil and Solid both units stay empty. A non-integer fuel type skips the whole page.
			try
			{
				DalmeRex.FuelType iFuelType = (FuelType)int.Parse(fieldsSystem.GetField("ComplFuelType"));
                string strUnitFuelUsage = string.Empty;
				string strUnitHeatContent = string.Empty;
				switch (iFuelType)
				{
					case FuelType.Gas:
						strUnitFuelUsage = "scf/hr";
						break;
					case FuelType.Oil:
						strUnitFuelUsage = "gal/hr";
						break;
					case FuelType.Solid:
						strUnitFuelUsage = "lb/hr";
						break;
				}
				switch (iFuelType)
				{
					case FuelType.Gas:
						strUnitHeatContent = "Btu/scf";
						break;
					case FuelType.Oil:
						strUnitHeatContent = "Btu/gal";
						break;
					case FuelType.Solid:
						strUnitHeatContent = "Btu/lb";
						break;
				}

                displayFuel.AddLine(Localize.GetText(m_rm, "Label.Fuel.Text"),
					fieldsSystem.GetField("ComplFuelName"));

				displayFuel.AddLine(Localize.GetText(m_rm, "Label.FuelConsumption.Text"),
					fieldsSystem.GetField("ComplTestDataFuelUsage"), strUnitFuelUsage);

				displayFuel.AddLine(Localize.GetText(m_rm, "Column.Compliance.FuelHhv.Text"),
					fieldsSystem.GetField("ComplTestDataFuelHeatContent"), strUnitHeatContent);

				displayFuel.AddLine(Localize.GetText(m_rm, "Label.HeatInput.Text"),
					fieldsSystem.GetField("ComplFuelHeatInput"), "Btu/hr");

				displayFuel.AddLine(Localize.GetText(m_rm, "Label.SpecificFuelConsumption.Text"),
					fieldsSystem.GetField("ComplFuelEnginePowerUnit"), "Btu/bhp-hr");

				displayFuel.AddLine(Localize.GetText(m_rm, "Label.SpecificFuelConsumption.Text"),
					fieldsSystem.GetField("ComplFuelSpecificFuelComsumption"), "Btu/bhp-hr");

				displayFuel.AddLine(Localize.GetText(m_rm, "Label.EnginePower.Text"),
					fieldsSystem.GetField("ComplFuelEngineHorsepower"), "hp");
			}
			catch
			{}

			// Flow-Data
			TDisplayList displayFlow = new TDisplayList();
			displayFlow.Location = new System.Drawing.Point(10, 10);
			tabPageFlow.Controls.Add(displayFlow);

			// Both dimensions are parsed before the switch, so an unparsable CrossDimB also
			// removes the lines for a circle or square.
			try
			{
				// Cross-section codes: 0 circle, 1 square, 2 rectangle, 3 free area; other codes
				// add nothing. Lengths and areas are shown with two decimals in the chosen units.
				int iType = System.Convert.ToInt32(fieldsSystem.GetField("CrossSectionType"));
				float fA = System.Convert.ToSingle(fieldsSystem.GetField("CrossDimA"));
				float fB = System.Convert.ToSingle(fieldsSystem.GetField("CrossDimB"));
				switch (iType)
				{
					case 0:	// Kreis
						displayFlow.AddLine(Localize.GetText(m_rm, "Label.CrossSection.Text"), Localize.GetText(m_rm, "Label.Circle.Text"));
						displayFlow.AddLine(Localize.GetText(m_rm, "Label.Diameter.Text"), ElnoRex.UnitConversion.UnitConv.ISOToUser(fA, this.m_unitsLength).ToString("F2") + " " + ElnoRex.UnitConversion.UnitConv.GetName(this.m_unitsLength));
						break;
					case 1:	// Quadrat
						displayFlow.AddLine(Localize.GetText(m_rm, "Label.CrossSection.Text"), Localize.GetText(m_rm, "Label.Square.Text"));
						displayFlow.AddLine(Localize.GetText(m_rm, "Label.Border.Text"), ElnoRex.UnitConversion.UnitConv.ISOToUser(fA, this.m_unitsLength).ToString("F2") + " " + ElnoRex.UnitConversion.UnitConv.GetName(this.m_unitsLength));
						break;
					case 2:	// Rechteck
						displayFlow.AddLine(Localize.GetText(m_rm, "Label.CrossSection.Text"),	Localize.GetText(m_rm, "Label.Rectangle.Text"));
						displayFlow.AddLine(Localize.GetText(m_rm, "Label.Border.Text") + " 1",	ElnoRex.UnitConversion.UnitConv.ISOToUser(fA, this.m_unitsLength).ToString("F2") + " " + ElnoRex.UnitConversion.UnitConv.GetName(this.m_unitsLength));
						displayFlow.AddLine(Localize.GetText(m_rm, "Label.Border.Text") + " 2",	ElnoRex.UnitConversion.UnitConv.ISOToUser(fB, this.m_unitsLength).ToString("F2") + " " + ElnoRex.UnitConversion.UnitConv.GetName(this.m_unitsLength));
						break;
					case 3:	// Fläche
						displayFlow.AddLine(Localize.GetText(m_rm, "Label.CrossSection.Text"), Localize.GetText(m_rm, "Label.Area.Text"));
						displayFlow.AddLine(Localize.GetText(m_rm, "Label.AreaSize.Text"), ElnoRex.UnitConversion.UnitConv.ISOToUser(fA, this.m_unitsArea).ToString("F2") + " " + ElnoRex.UnitConversion.UnitConv.GetName(this.m_unitsArea));
						break;
				}
			}
			catch
			{}

			try
			{
				// The Pitot factor line appears only when the stored value parses.
				float fHelp2 = System.Convert.ToSingle(fieldsSystem.GetField("PitotFactor"));
				displayFlow.AddLine(Localize.GetText(m_rm, "Label.PitotFactor.Text"), fHelp2.ToString("F2"));
			}
			catch
			{}
			// Offset-Faktor nur anzeigen, wenn selbst aktiviert wurde
			if (config.ShowOffsetFactor)
			{
				// The offset factor line appears only when the configuration enables it.
				try
				{
					float fHelp2 = System.Convert.ToSingle(fieldsSystem.GetField("OffsetFactor"));
					displayFlow.AddLine(Localize.GetText(m_rm, "Label.OffsetFactor.Text"), fHelp2.ToString("F2"));
				}
				catch
				{}
			}

			try
			{
				// Ambient temperature and dew point are converted into the chosen temperature unit
				// with one decimal.
				float fHelp2 = System.Convert.ToSingle(fieldsSystem.GetField("TempAmbAir"));
				displayFlow.AddLine(Localize.GetText(m_rm, "Label.TempAmbAir.Text"), ElnoRex.UnitConversion.UnitConv.ISOToUser(fHelp2, this.m_unitsTemp).ToString("F1") + " " + ElnoRex.UnitConversion.UnitConv.GetName(this.m_unitsTemp));
			}
			catch
			{}
			try
			{
				// Humidity is shown unconverted as a percentage with one decimal.
				float fHelp2 = System.Convert.ToSingle(fieldsSystem.GetField("HumAmbAir"));
				displayFlow.AddLine(Localize.GetText(m_rm, "Label.HumAmbAir.Text"), fHelp2.ToString("F1") + " %");
			}
			catch
			{}
			try
			{
				float fHelp2 = System.Convert.ToSingle(fieldsSystem.GetField("DewpAmbAir"));
				displayFlow.AddLine(Localize.GetText(m_rm, "Label.DewpAmbAir.Text"), ElnoRex.UnitConversion.UnitConv.ISOToUser(fHelp2, this.m_unitsTemp).ToString("F1") + " " + ElnoRex.UnitConversion.UnitConv.GetName(this.m_unitsTemp));
			}
			catch
			{}
			try
			{
				// Absolute pressure is shown in the chosen pressure unit without decimals.
				float fHelp2 = System.Convert.ToSingle(fieldsSystem.GetField("AbsPressure"));
				displayFlow.AddLine(Localize.GetText(m_rm, "Label.AbsPressure.Text"), ElnoRex.UnitConversion.UnitConv.ISOToUser(fHelp2, this.m_unitsPressure).ToString("F0") + " " + ElnoRex.UnitConversion.UnitConv.GetName(this.m_unitsPressure));
			}
			catch
			{}


			// Tabpage-Höhe ermitteln
			m_iHeightTabControl = 0;
			// The upper tab control's height follows the tallest list on any page, hidden pages
			// included, so every page fits without scrolling.
			if (m_displayLocation.Height > m_iHeightTabControl)
				m_iHeightTabControl = m_displayLocation.Height;
			if (displayCustomer.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayCustomer.Height;
			if (displayCustomer2.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayCustomer2.Height;
			if (displayDevice.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayDevice.Height;
			if (displayInstall.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayInstall.Height;
			if (displayInstall2.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayInstall2.Height;
			if (displayBoiler.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayBoiler.Height;
			if (displayFurnace.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayFurnace.Height;
			if (displayMaintenance.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayMaintenance.Height;
			if (displayCompliance.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayCompliance.Height;
			if (displayThirdPartyTester.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayThirdPartyTester.Height;
			if (displayTestData.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayTestData.Height;
			if (displayFuel.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayFuel.Height;
			if (displayFlow.Height > m_iHeightTabControl)
				m_iHeightTabControl = displayFlow.Height;
			// Adds a 20-pixel margin below the tallest list.
			m_iHeightTabControl += 20;

			// A remark is placed on the base tab below the tallest list and reserves twice its
			// label height. For example, lists up to 200 give 220, a 15-pixel label sits at y =
			// 220, and the result grows to 250, then to 270.
			string strRemark = fieldsSystem.GetField("Remark");
			if (strRemark.Length > 0)
			{
				// TLabel takes the text and its x and y position.
				TLabel labelRemark = new TLabel(
					strRemark,
					10,
					m_iHeightTabControl);
				tabPageBase.Controls.Add(labelRemark);
				m_iHeightTabControl += 2 * labelRemark.Height;
			}
			// Final margin; OnResize uses this value to place the shared buttons and size the tab
			// control.
			m_iHeightTabControl += 20;
			#endregion Tabs

            // Datenseite
            #region Datenseite / Data Page
            //---------------------------------------------------------------------
            // TabControl erstellen
            //---------------------------------------------------------------------
            m_tabControlData = new UltraTabControl();
			// The lower tab control uses the same style as the upper one.
			m_tabControlData.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio2005;
			m_tabControlData.TabLayoutStyle = TabLayoutStyle.SingleRowFixed;

            m_modulPanel.Controls.Add(m_tabControlData);
            m_tabControl.Hide();

            //---------------------------------------------------------------------
            // TabPages erstellen
            //---------------------------------------------------------------------
            UltraTabPageControl tabPageMeasure = UTTabPage.AddPage(m_rm, m_tabControlData, "Tab.Measure.Text", "Tab.Measurement.Image");
			// Measurement tab for every type except EasyKool, which uses the print tab instead.
			tabPageMeasure.Tab.Visible = (m_programType != ProgramType.EasyKool);

			#region Form View
			// Measurement buttons start disabled; OnMeasurementSelectionChanged enables them
			// according to the selection count.
			m_buttonViewMeasurement = new TButtonX(m_rm, "ViewMeasurement");
			m_buttonViewMeasurement.Enabled = false;
			m_buttonViewMeasurement.Click += new EventHandler(OnViewMeasurementButtonClick);
			tabPageMeasure.Controls.Add(m_buttonViewMeasurement);

			m_buttonDeleteMeasurement = new TButtonX(m_rm, "DeleteMeasurement");
			m_buttonDeleteMeasurement.Enabled = false;
			m_buttonDeleteMeasurement.Click += new EventHandler(OnDeleteMeasurementButtonClick);
			tabPageMeasure.Controls.Add(m_buttonDeleteMeasurement);

			m_buttonConnect = new TButtonX(m_rm, "Connect");
			m_buttonConnect.Enabled = false;
			// The connect button is created and wired for every type but placed only outside
			// TowerProject. The copy-formular button is placed only inside TowerProject, and
			// OnResize puts both at the same spot.
			m_buttonConnect.Click += new EventHandler(OnConnectClick);
			// Nicht auf Tower!
			if (m_programType != ProgramType.TowerProject)
				tabPageMeasure.Controls.Add(m_buttonConnect);

			// OnResize and Deactivate use the copy button on every type, so it is always created.
			m_buttonCopyFormular = new TButtonX(m_rm, "CopyFormular");
			m_buttonCopyFormular.Enabled = false;
			m_buttonCopyFormular.Click += new EventHandler(OnCopyFormButton);
			if (m_programType == ProgramType.TowerProject)
				tabPageMeasure.Controls.Add(m_buttonCopyFormular);

			ListViewItem mi;
			// Mapping from measurement type codes to display names; it translates the Type column
			// of the measurement list.
			SydaTia.FieldList fieldsMeasurement = MeasureTypes.TranslateNames(m_database, m_programType);
			// Nur Tower:
			int iFormElement = 0;
			// TowerProject passes -15 as the formular column width; other types pass 0.
			if (m_programType == ProgramType.TowerProject)
				iFormElement = -15;

            // Multi-selection allows several measurements to be deleted or combined at once.
            m_dataListMeasurement = new TDataList();
			m_dataListMeasurement.MultiSelect = true;
			// Column preferences are restored from the configuration key that Deactivate writes
			// back.
			m_dataListMeasurement.Preferences = config.getValueLong("TDataList.DetailsSystemMeasurement", string.Empty);
			m_dataListMeasurement.AddColumn(m_rm, "MeasurementID", -15,	"MeasurementID", TColumnOrder.loNumber);
			m_dataListMeasurement.AddColumn(m_rm, "MeasureTime", -25,	"MeasureTime", TColumnOrder.loDate, TDateFormat.GER);
			m_dataListMeasurement.AddColumn(m_rm, "Type", -25,			"Type", TColumnOrder.loNone, fieldsMeasurement);
			// The FormularID column is rewritten to a localized yes or no after loading, and the
			// selection handler compares against that text.
			m_dataListMeasurement.AddColumn(m_rm, "EntryFormular", iFormElement,	"FormularID", TColumnOrder.loNone);
			// Ordered by measurement time, matching the ascending ORDER BY of the load query.
			m_dataListMeasurement.OrderColumn = "MeasureTime";
			// Double-click and delete key events of the list reuse the button handlers.
			m_dataListMeasurement.selectionEvent += new TDataListSelectionEventHandler(OnMeasurementSelectionChanged);
			m_dataListMeasurement.viewEvent += new EventHandler(OnViewMeasurementButtonClick);
			m_dataListMeasurement.deleteEvent += new EventHandler(OnDeleteMeasurementButtonClick);

			#endregion Form View

			#region Measurement Print
            //---------------------------------------------
            // Der Reiter zum Drucken der Messprotokolle
            //---------------------------------------------
			UltraTabPageControl tabPageMeasurePrint = UTTabPage.AddPage(m_rm, m_tabControlData, "Tab.Measure.Text", "Tab.Measurement.Image");
			// EasyKool shows the print tab and selects it, since its measurement tab is hidden;
			// other types hide the print tab.
			if (m_programType == ProgramType.EasyKool)
			{
				tabPageMeasurePrint.Tab.Visible = true;
				m_tabControlData.SelectedTab = tabPageMeasurePrint.Tab;
			}
			else
				tabPageMeasurePrint.Tab.Visible = false;

			// The throwaway ComboBox supplies the height of a combo, and a 1-pixel-wide image list
			// of that height makes the list's detail rows tall enough for the embedded combos.
			ComboBox test = new ComboBox();
			ImageList imagelist = new ImageList();
			imagelist.ImageSize = new Size(1, test.Height);

			m_dataListMeasPrint = new ListViewEx();
            m_dataListMeasPrint = new Obbera.UI.Controls.ListViewEx();
            // Detail view with full-row selection and multi-select, matching the measurement list.
            m_dataListMeasPrint.View = View.Details;
            m_dataListMeasPrint.FullRowSelect = true;
            m_dataListMeasPrint.GridLines = true;
            m_dataListMeasPrint.CheckBoxes = false;
            m_dataListMeasPrint.HideSelection = false;
            m_dataListMeasPrint.Activation = ItemActivation.Standard;
            m_dataListMeasPrint.LabelEdit = false;
            m_dataListMeasPrint.MultiSelect = true;
            m_dataListMeasPrint.AllowColumnReorder = false;
			m_dataListMeasPrint.Font = UIDefaults.DialogFont;
			// Selecting rows updates the print buttons, and double-clicking opens the selected
			// measurement.
			m_dataListMeasPrint.SelectedIndexChanged += new EventHandler(OnMeasPrintSelectionChanged);
			m_dataListMeasPrint.DoubleClick += new EventHandler(OnViewMeasurementButtonClick);
			m_dataListMeasPrint.SmallImageList = imagelist;

			// Columns 0 to 2 copy ID, time and type from the measurement list; column 3 stays
			// empty and hosts the per-row print combo.
			m_dataListMeasPrint.Columns.Add(Localize.GetText(m_rm, "Column.MeasurementID.Text"),150);
			m_dataListMeasPrint.Columns.Add(Localize.GetText(m_rm, "Column.MeasureTime.Text"),150);
			m_dataListMeasPrint.Columns.Add(Localize.GetText(m_rm, "Column.Type.Text"),200);
			m_dataListMeasPrint.Columns.Add(Localize.GetText(m_rm, "Column.Print.Text"),200);
			tabPageMeasurePrint.Controls.Add(m_dataListMeasPrint);

			// Unlike the measurement tab, the print buttons start enabled; the print list's
			// selection handler changes only the view and delete buttons.
			m_buttonDisplayMeasPrint = new TButtonX(m_rm, "ViewMeasurement");
			m_buttonDisplayMeasPrint.Click += new EventHandler(OnViewMeasurementButtonClick);
			tabPageMeasurePrint.Controls.Add(m_buttonDisplayMeasPrint);

			m_buttonDeleteMeasPrint = new TButtonX(m_rm, "DeleteMeasurement");
			m_buttonDeleteMeasPrint.Click += new EventHandler(OnDeleteMeasPrintButtonClick);
			tabPageMeasurePrint.Controls.Add(m_buttonDeleteMeasPrint);

			m_buttonPrintMeasPrint = new TButtonX(m_rm, "PrintMeasurement");
			m_buttonPrintMeasPrint.Click += new EventHandler(OnPrintMeasProtocol);
			tabPageMeasurePrint.Controls.Add(m_buttonPrintMeasPrint);

			m_buttonPreviewMeasPrint = new TButtonX(m_rm, "Preview");
			m_buttonPreviewMeasPrint.Click += new EventHandler(OnPreviewMeasProtocol);
			tabPageMeasurePrint.Controls.Add(m_buttonPreviewMeasPrint);

			m_buttonPDFMeasPrint = new TButtonX(m_rm, "PDF");
			m_buttonPDFMeasPrint.Click += new EventHandler(OnPDFMeasProtocol);
			tabPageMeasurePrint.Controls.Add(m_buttonPDFMeasPrint);
			#endregion Measurement Print

			#region Task View
			UltraTabPageControl tabPageTask = UTTabPage.AddPage(m_rm, m_tabControlData, "Tab.Task.Text", "Tab.Task.Image");
			// The task tab is visible only with the task management option.
			tabPageTask.Tab.Visible = config.IsTaskManagement;

			// Viewing and deleting wait for a task selection; creating a task is always possible.
			m_buttonDisplayTask = new TButtonX(m_rm, "ViewTask");
			m_buttonDisplayTask.Enabled = false;
			m_buttonDisplayTask.Click += new EventHandler(OnDisplayTaskButtonClick);
			tabPageTask.Controls.Add(m_buttonDisplayTask);

			m_buttonNewTask = new TButtonX(m_rm, "NewTask");
			m_buttonNewTask.Click += new EventHandler(OnNewTaskButtonClick);
			tabPageTask.Controls.Add(m_buttonNewTask);

			m_buttonDeleteTask = new TButtonX(m_rm, "DeleteTask");
			m_buttonDeleteTask.Enabled = false;
			m_buttonDeleteTask.Click += new EventHandler(OnDeleteTaskButtonClick);
			tabPageTask.Controls.Add(m_buttonDeleteTask);

			// Code-to-text maps for the task type and state columns; codes outside these keys are
			// not translated.
			FieldList fieldsTaskType = new FieldList();
			fieldsTaskType.AddField("100", m_rm.GetString("Translate.TaskType.100"));
			fieldsTaskType.AddField("200", m_rm.GetString("Translate.TaskType.200"));
			fieldsTaskType.AddField("300", m_rm.GetString("Translate.TaskType.300"));
			FieldList fieldsTaskState = new FieldList();
			fieldsTaskState.AddField("100", m_rm.GetString("Translate.TaskState.100"));
			fieldsTaskState.AddField("200", m_rm.GetString("Translate.TaskState.200"));
			fieldsTaskState.AddField("300", m_rm.GetString("Translate.TaskState.300"));
			fieldsTaskState.AddField("400", m_rm.GetString("Translate.TaskState.400"));
			fieldsTaskState.AddField("500", m_rm.GetString("Translate.TaskState.500"));
			// Task list preferences use their own configuration key, saved again in Deactivate.
			m_dataListTask = new TDataList();
			m_dataListTask.Preferences = config.getValueLong("TDataList.DetailsSystemTask", string.Empty);
			m_dataListTask.AddColumn(m_rm, "TaskID", -8, "TaskID", TColumnOrder.loNumber);
			m_dataListTask.AddColumn(m_rm, "InitialTime", -10, "InitialTime", TColumnOrder.loDate, TDateFormat.DE);
			m_dataListTask.AddColumn(m_rm, "StartTime", -15, "StartTime", TColumnOrder.loDate, TDateFormat.EN);
			m_dataListTask.AddColumn(m_rm, "Employee1", -17, "Employee1", TColumnOrder.loNone);
			m_dataListTask.AddColumn(m_rm, "Description", -20, "Description", TColumnOrder.loNone);
			m_dataListTask.AddColumn(m_rm, "TaskType", -15, "TaskType", TColumnOrder.loNone, fieldsTaskType);
			m_dataListTask.AddColumn(m_rm, "TaskState", -15, "TaskState", TColumnOrder.loNone, fieldsTaskState);
			// Tasks are ordered by start time.
			m_dataListTask.OrderColumn = "StartTime";
			m_dataListTask.selectionEvent += new TDataListSelectionEventHandler(OnTaskSelectionChanged);
			m_dataListTask.viewEvent += new EventHandler(OnDisplayTaskButtonClick);
			m_dataListTask.newEvent += new EventHandler(OnNewTaskButtonClick);
			m_dataListTask.deleteEvent += new EventHandler(OnDeleteTaskButtonClick);

			#endregion TaskView

			// Ansicht anzeigen
			OnResize(this, null);

			// Liste der Einsätze anzeigen
			m_dataListTask.DataSet = dataBase.FillDataSet("SELECT * FROM TASK WHERE SystemID = '" + fieldsSystem.GetField("SystemID").Replace("'", "''") + "'");
			// Data is loaded after the first layout pass; measurements come sorted by time. Single
			// quotes in the system ID are doubled inside the SQL text.
			m_dataListMeasurement.DataSet = dataBase.FillDataSet("SELECT MeasurementID, MeasureTime, Type, FormularID FROM Measurement WHERE SystemID = '" + fieldsSystem.GetField("SystemID").Replace("'", "''") + "' ORDER BY MeasureTime ASC");

			// For each measurement row, the formular column becomes yes or no and a matching print
			// row with its own combo is added. Both lists share the row index i, which
			// AddEmbeddedControl and ShowReport rely on.
			for(int i = 0; i < m_dataListMeasurement.Items.Count; i++)
			{
				// Sub-item 3 is the FormularID column, the fourth column added to the list.
				string strFormular = m_dataListMeasurement.Items[i].SubItems[3].Text;

				// Überprüfe ob diese Messung ein Formular gehört
				if (strFormular.Length == 0)
					m_dataListMeasurement.Items[i].SubItems[3].Text = Localize.GetText(m_rm, "no");
				else
					m_dataListMeasurement.Items[i].SubItems[3].Text	= Localize.GetText(m_rm, "yes");

				// Keeps the source row, whose ID, time and translated type are copied into the
				// print row.
				mi						= m_dataListMeasurement.Items[i];

				// Form view
				ComboBox combo = new ComboBox();
				// Seven choices: index 0 means no printing, and 1 to 6 are the protocol kinds that
				// ShowReport's switch handles in this order.
				combo.Items.Add(Localize.GetText(m_rm, "Print.NoPrinting.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.LeakTest.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.Evacuation.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.Pressures.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.Superheating.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.Subcooling.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.Temperatures.Text"));
				// Every row starts on "no printing", so ShowReport skips it until the user chooses
				// a protocol.
				combo.SelectedIndex = 0;
				
                // Only three sub-items are filled; the fourth cell is covered by the embedded
                // combo.
                ListViewItem printmi = new ListViewItem();
				printmi.Text = mi.Text;
				printmi.SubItems.Add(mi.SubItems[1].Text);
				printmi.SubItems.Add(mi.SubItems[2].Text);

				m_dataListMeasPrint.Items.Add(printmi);
				// Embeds the combo in column 3 of row i, filling the cell.
				m_dataListMeasPrint.AddEmbeddedControl(combo, 3, i, System.Windows.Forms.DockStyle.Fill);
			}


			// Listen einfügen
            tabPageTask.Controls.Add(m_dataListTask);
			// Lists are added to their pages after loading, and the measurement list then receives
			// the focus.
			tabPageMeasure.Controls.Add(m_dataListMeasurement);
			// Focus setzen
			m_dataListMeasurement.Focus();

            // Resize-Event anmelden
			m_modulPanel.Resize += new EventHandler(OnResize);

            #endregion Datenseite / Data page

			// Layout resumes before both tab controls are shown, then the panel's Resize event
			// keeps them sized.
			panel.ResumeLayout();
			m_tabControl.Show();
            m_tabControlData.Show();
			// An empty system returns the same success code earlier, without building a view.
			return (int)NV.NVE_OK;
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Modul deaktivieren
		/// </summary>
		/// <returns></returns>
		//---------------------------------------------------------------------
		public override bool Deactivate()
		{
			// Ansicht wurde nicht aufgebaut
			if (m_tabControl == null)
				return true;

			// Resize-Event abmelden
			m_modulPanel.Resize -= new EventHandler(OnResize);

			// Clears any cancel button the main form holds, since the module's controls are about
			// to be removed.
			Form mainForm = (System.Windows.Forms.Form)m_modulPanel.TopLevelControl;
			mainForm.CancelButton = null;

			// Einstellungen holen
			DalmeRex.Config config = new DalmeRex.Config(m_database);
			// Column preferences go back under the same keys Activate read them from.
			config.setValueLong("TDataList.DetailsSystemTask",			m_dataListTask.Preferences);
			config.setValueLong("TDataList.DetailsSystemMeasurement",	m_dataListMeasurement.Preferences);

			// Tab controls are disposed first, then the panel is emptied, and the remaining
			// buttons are disposed one by one, including buttons that were never placed.
			m_tabControl.Dispose();
			m_tabControlData.Dispose();
			m_modulPanel.Controls.Clear();
			m_tabControl				= null;
			m_tabControlData			= null;
			m_dataListTask				= null;
			m_dataListMeasurement		= null;
			m_buttonCopyFormular.Dispose();
			m_buttonCopyFormular		= null;
			m_buttonDisplayTask.Dispose();
			m_buttonDisplayTask			= null;
			m_buttonNewTask.Dispose();
			m_buttonNewTask				= null;
			m_buttonDeleteTask.Dispose();
			m_buttonDeleteTask			= null;
			m_buttonViewMeasurement.Dispose();
			m_buttonViewMeasurement		= null;
			m_buttonDeleteMeasurement.Dispose();
			m_buttonDeleteMeasurement	= null;
			m_buttonConnect.Dispose();
			m_buttonConnect				= null;
			m_buttonShowCustomer.Dispose();
			m_buttonShowCustomer		= null;
			m_buttonChangeSystem.Dispose();
			m_buttonChangeSystem		= null;
			m_buttonDataSheet.Dispose();
			m_buttonDataSheet			= null;
			m_displayLocation			= null;
			
			// Always reports success, including when no view was built.
			return true;
		}

		#endregion Interface implementation

		//---------------------------------------------------------------------
		/// <summary>
		/// Größe der Elemente anpassen
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="e"></param>
		//---------------------------------------------------------------------
		private void OnResize(object sender, EventArgs e)
		{
			// The upper tab control is 16 pixels narrower than the panel and m_iHeightTabControl +
			// 50 tall; with 270 that is 320 pixels.
			m_tabControl.Left	= 5;
			m_tabControl.Top	= 10;
			m_tabControl.Size	= new Size(m_modulPanel.Width - 16, m_iHeightTabControl + 50);

			// Shared buttons sit 10 pixels above m_iHeightTabControl; with 270 they are at y =
			// 260, in a row spaced 15 pixels apart.
			m_buttonShowCustomer.Left = 10;
			m_buttonShowCustomer.Top = m_iHeightTabControl - 10;
			m_buttonChangeSystem.Left = m_buttonShowCustomer.Right + 15;
			m_buttonChangeSystem.Top  = m_buttonShowCustomer.Top;
			m_buttonDataSheet.Left = m_buttonChangeSystem.Right + 15;
			m_buttonDataSheet.Top  = m_buttonShowCustomer.Top;

			// The lower tab control starts 10 pixels below the upper one and fills the panel's
			// height down to a 10-pixel bottom margin.
			m_tabControlData.Left	= m_tabControl.Left;
			m_tabControlData.Top	= m_tabControl.Bottom + 10;
			m_tabControlData.Width	= m_tabControl.Width;
			m_tabControlData.Height	= m_modulPanel.Height - m_tabControlData.Top - 10;

			// Lists leave 70 pixels at the bottom of their page for the button row placed 60
			// pixels above the page bottom.
			m_dataListTask.Top		= 5;
			m_dataListTask.Left		= 10;
			m_dataListTask.Width	= m_tabControlData.Width - 26;
			m_dataListTask.Height	= m_tabControlData.Height - m_dataListTask.Top - 70;

			m_dataListMeasurement.Top		= 5;
			m_dataListMeasurement.Left		= 10;
			m_dataListMeasurement.Width		= m_tabControlData.Width - 26;
			m_dataListMeasurement.Height	= m_tabControlData.Height - m_dataListMeasurement.Top - 70;

			// The print list takes exactly the measurement list's bounds, so switching tabs shows
			// the same frame.
			m_dataListMeasPrint.Bounds = m_dataListMeasurement.Bounds;

			int iYLevel = m_tabControlData.Height - 60;

			// The delete-measurement button's x is 10 + 15 + the width of the NewTask button.
			int iOffsetBetweenControls = 15 + m_buttonNewTask.Width;

			m_buttonDisplayTask.Top				= iYLevel;
			m_buttonDisplayTask.Left			= 10;
			m_buttonNewTask.Top					= m_buttonDisplayTask.Top;
			m_buttonNewTask.Left				= m_buttonDisplayTask.Right + 15;
			m_buttonDeleteTask.Top				= m_buttonDisplayTask.Top;
			m_buttonDeleteTask.Left				= m_buttonNewTask.Right + 15;

			m_buttonViewMeasurement.Location	= new Point(10, iYLevel);
			m_buttonDeleteMeasurement.Location	= new Point(10 + iOffsetBetweenControls, iYLevel);
			// Copy-formular and connect share one position; Activate places at most one of them,
			// depending on TowerProject.
			m_buttonCopyFormular.Left			= m_buttonDeleteMeasurement.Right + 15;
			m_buttonCopyFormular.Top			= m_buttonViewMeasurement.Top;
			m_buttonConnect.Left				= m_buttonDeleteMeasurement.Right + 15;
			m_buttonConnect.Top					= m_buttonViewMeasurement.Top;

			// The print buttons start at the view button's bounds and continue rightward with
			// 15-pixel gaps.
			m_buttonDisplayMeasPrint.Bounds		= m_buttonViewMeasurement.Bounds;
			m_buttonDeleteMeasPrint.Top			= m_buttonDisplayMeasPrint.Top;
			m_buttonDeleteMeasPrint.Left		= m_buttonDisplayMeasPrint.Right + 15;
			m_buttonPrintMeasPrint.Top			= m_buttonDisplayMeasPrint.Top;
			m_buttonPrintMeasPrint.Left			= m_buttonDeleteMeasPrint.Right + 15;
			m_buttonPreviewMeasPrint.Top		= m_buttonDisplayMeasPrint.Top;
			m_buttonPreviewMeasPrint.Left		= m_buttonPrintMeasPrint.Right + 15;
			m_buttonPDFMeasPrint.Top			= m_buttonDisplayMeasPrint.Top;
			m_buttonPDFMeasPrint.Left			= m_buttonPreviewMeasPrint.Right + 15;
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Anzeige ändern
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="e"></param>
		//---------------------------------------------------------------------
		private void OnChangeSystemButtonClick(object sender, EventArgs e)
		{
			// Asks the host to switch to the system edit module.
			OnLinkModul(ModulIndex.System_Edit);
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Anzeige ändern
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="e"></param>
		//---------------------------------------------------------------------
		private void OnOtherSystemButtonClick(object sender, EventArgs e)
		{
			// Asks the host to switch to the system list module.
			OnLinkModul(ModulIndex.System_List);
		}

        //---------------------------------------------------------------------
        /// <summary>
        /// Datenblattbearbeitung
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------------------------------------------
		private void OnDataSheet(object sender, EventArgs e)
		{
			// Opens the data sheet editor for the current system as a modal dialog owned by the
			// panel.
			DataSheetEditDialog edit = new DataSheetEditDialog(
                m_database,
				m_strActualSystemID,
                m_programType);
            edit.ShowDialog(m_modulPanel);
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Besitzer ändern
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="e"></param>
		//---------------------------------------------------------------------
		private void OnChangeOwnerButtonClick(object sender, EventArgs e)
		{
			// Asks the host to switch to the customer list module.
			OnLinkModul(ModulIndex.Customer_List);
		}

        #region Data page
        //---------------------------------------------------------------------
        /// <summary>
        /// Aktuell angewählter Auftrag wurde geändert
        /// </summary>
        /// <param name="Sender">Unbenutzt</param>
        /// <param name="e">Neue Auftragsnummer</param>
        //---------------------------------------------------------------------
		private void OnTaskSelectionChanged(object sender, TDataListSelectionEventArgs e)
		{
			// A non-empty TaskID is stored and enables view and delete; an empty one only disables
			// the buttons. OnTaskChanged receives the ID either way, even an empty one.
			SydaTia.FieldList args = e.FieldList;
			string strTaskID = args.GetField("TaskID");
			if (strTaskID.Length > 0)
			{
				m_strActualTaskID = strTaskID;
				m_buttonDisplayTask.Enabled = true;
				m_buttonDeleteTask.Enabled = true;
			}
			else
			{
				m_buttonDisplayTask.Enabled = false;
				m_buttonDeleteTask.Enabled = false;
			}
			OnTaskChanged(strTaskID);
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// neuer Auftrag
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="e"></param>
		//---------------------------------------------------------------------
		private void OnNewTaskButtonClick(object sender, EventArgs e)
		{
			OnLinkModul(ModulIndex.Details_Task_Create);
		}

        //---------------------------------------------------------------------
        /// <summary>
        /// Auftrag darstellen
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="e"></param>
        //---------------------------------------------------------------------
        private void OnDisplayTaskButtonClick(object sender, EventArgs e)
		{
            OnLinkModul(ModulIndex.Details_Task_View);
		}

        //---------------------------------------------------------------------
        /// <summary>
        /// Aufgabe löschen
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="e"></param>
        //---------------------------------------------------------------------
        private void OnDeleteTaskButtonClick(object sender, EventArgs e)
		{
			// Deletes the task in m_strActualTaskID after confirmation, then reloads the list for
			// the current system.
			if (!Error.showQuestion( m_rm, (int)PE.ASK_DELETE_TASK))
				return;

			m_database.Delete("Task", "TaskID", m_strActualTaskID);
			// Liste der Einsätze anzeigen
			m_dataListTask.DataSet = m_database.FillDataSet("SELECT * FROM TASK WHERE SystemID = '" + m_strActualSystemID.Replace("'", "''") + "'");
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Aktuell angewählte Messung in der Druckliste wurde geändert
		/// </summary>
		/// <param name="Sender">Unbenutzt</param>
		/// <param name="e">Unbenutzt</param>
		//---------------------------------------------------------------------
		private void OnMeasPrintSelectionChanged(object sender, EventArgs e)
		{
			string strMeasureID = string.Empty;
			// With no selection both buttons are disabled; with one, its ID is reported and both
			// are enabled. With several, only delete stays enabled and an empty ID is reported.
			switch (m_dataListMeasPrint.SelectedItems.Count)
			{
				case 0: 
					m_buttonDisplayMeasPrint.Enabled = false;
					m_buttonDeleteMeasPrint.Enabled = false;
					break;
				case 1:
					strMeasureID = m_dataListMeasPrint.SelectedItems[0].Text;
					m_buttonDisplayMeasPrint.Enabled = true;
					m_buttonDeleteMeasPrint.Enabled = true;
					break;
				default:
					m_buttonDisplayMeasPrint.Enabled = false;
					m_buttonDeleteMeasPrint.Enabled = true;
					break;
			}
			OnMeasurementChanged(strMeasureID);
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Aktuell angewählte Messung wurde geändert
		/// </summary>
		/// <param name="Sender">Unbenutzt</param>
		/// <param name="e">Neue Messungsnummer</param>
		//---------------------------------------------------------------------
		private void OnMeasurementSelectionChanged(object sender, TDataListSelectionEventArgs e)
		{
			SydaTia.FieldList args = e.FieldList;
			// The FormularID value seen here is the localized yes or no that Activate wrote into
			// the list, hence the text comparison below.
			string strMeasureID = args.GetField("MeasurementID");
			string strFormular = args.GetField("FormularID");
			// Copying needs exactly one selection that has a formular; connect is enabled for any
			// selection of one or more, and view only for a single one.
			switch (m_dataListMeasurement.SelectedItems.Count)
			{
				case 0: 
					m_buttonViewMeasurement.Enabled = false;
					m_buttonDeleteMeasurement.Enabled = false;
					m_buttonCopyFormular.Enabled = false;
					m_buttonConnect.Enabled = false;
					break;
				case 1:
					m_buttonViewMeasurement.Enabled = true;
					m_buttonDeleteMeasurement.Enabled = true;

					if (strFormular == Localize.GetText(m_rm, "yes"))
						m_buttonCopyFormular.Enabled = true;
					else
						m_buttonCopyFormular.Enabled = false;

					m_buttonConnect.Enabled = true;
					break;
				default:
					m_buttonViewMeasurement.Enabled = false;
					m_buttonDeleteMeasurement.Enabled = true;
					m_buttonCopyFormular.Enabled = false;
					m_buttonConnect.Enabled = true;
					break;
			}
			OnMeasurementChanged(strMeasureID);
		}

		//---------------------------------------------------------------------
        /// <summary>
        /// Messung darstellen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------------------------------------------
		private void OnViewMeasurementButtonClick(object sender, EventArgs e)
		{
            // Opens the measurement view module; the host decides which measurement from the ID
            // reported earlier.
            OnLinkModul(ModulIndex.Details_Measurement_View);
		}

        //---------------------------------------------------------------------
        /// <summary>
        /// Messung löschen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------------------------------------------
		private void OnDeleteMeasurementButtonClick(object sender, EventArgs e)
		{
			// Sicherheitsfrage abfragen
			if (m_dataListMeasurement.SelectedItems.Count > 1)
			{
				// Uses the "delete all" question for several selected rows and the single question
				// otherwise.
				if (!Obbera.UI.Errors.Error.showQuestion(m_modulPanel, m_rm, (int)PE.ASK_DELETE_MEASUREMENT_ALL))
					return;
			}
			else
			{
				if (!Obbera.UI.Errors.Error.showQuestion(m_modulPanel, m_rm, (int)PE.ASK_DELETE_MEASUREMENT))
					return;
			}

			// Deletes each selected measurement; a failed delete shows an error but the loop goes
			// on.
			for (int i = 0; i < m_dataListMeasurement.SelectedItems.Count; i++)
			{
				string strMeasurementID = m_dataListMeasurement.SelectedItems[i].Text;

				// Messung löschen
				Measurement measurement = new Measurement(m_database);
				// A new Measurement object is made for each row.
				if (!measurement.Delete(strMeasurementID))
					Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, (int)PE.DELETE_MEASUREMENT_FAILED);
			}
			// Liste der Messungen anzeigen
			m_dataListMeasurement.DataSet = m_database.FillDataSet("SELECT MeasurementID, MeasureTime, Type FROM Measurement WHERE SystemID = '" + m_strActualSystemID.Replace("'", "''") + "'");
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Copy
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		//---------------------------------------------------------------------
		private void OnCopyFormButton(object sender, EventArgs e)
		{
			// Copying works only with exactly one selected row.
			if (m_dataListMeasurement.SelectedItems.Count != 1)
				return;

			// Formular zur Messung holen
			DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
			// The formular is looked up from the measurement ID set through SetActualMeasurement.
			string strFormular = measurement.GetFormularID(m_strActualMeasurementID);
			// Kopie des Formulars erzeugen
			DalmeRex.Formular form = new DalmeRex.Formular(m_database);

			// GetFormularDetails fills allData and returns the formular's own fields; only allData
			// is written to the copy.
			SydaTia.FieldList allData = new FieldList();
			SydaTia.FieldList allDataActual = form.GetFormularDetails(strFormular, false, allData);
			// Zu kopierende Daten herausfinden
			BrateVan.TReport report = new BrateVan.TReport(m_database);
			// The formular's template is read to learn which text box fields are marked not to be
			// copied; those fields are removed from allData.
			report.ReadTemplate(allDataActual.GetField("Template"), BrateVan.ReportType.SaveToDatabase, m_programType);
			foreach (BrateVan.TReportField repField in report.ReportFields)
			{
				if (repField.Type == BrateVan.TReportFieldType.TRFT_NewTextBox || repField.Type == BrateVan.TReportFieldType.TRFT_TextBox)
				{
					// Soll nicht kopiert werden?
					if (repField.Copy == false)
					{
						// Dieses Feld aus den Daten entfernen
						allData.RemoveField(repField.FieldID);
					}
				}
			}

			// The dialog picks the target formular for the template; cancelling returns before
			// anything is written.
			CopyFormDialog dialog = new CopyFormDialog(m_database);
			dialog.Template = allDataActual.GetField("Template");
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			// The returned ID receives the filtered data.
			string strFormularIDPaste = dialog.FormularID;

			// Daten anlegen
			form.WriteData(strFormularIDPaste, allData);

			string strDir = m_database.Directory;
			// Side files are named "T" plus the formular ID padded to 8 digits; ID 42 gives
			// T00000042.xml and T00000042.bmp in the database directory.
			string strFileDataActual = strDir + Path.DirectorySeparatorChar + "T" + strFormular.PadLeft(8,'0') + ".xml";
			string strFileImageActual = strDir + Path.DirectorySeparatorChar + "T" + strFormular.PadLeft(8,'0') + ".bmp";

			string strFileDataPaste = strDir + Path.DirectorySeparatorChar + "T" + strFormularIDPaste.PadLeft(8,'0') + ".xml";
			string strFileImagePaste = strDir + Path.DirectorySeparatorChar + "T" + strFormularIDPaste.PadLeft(8,'0') + ".bmp";

			// Zusatzdatei aktualisieren
			try
			{
				// Copies each side file only if it exists, overwriting the target; a failed copy
				// shows the paths in a message box but does not stop the copy.
				if (System.IO.File.Exists(strFileDataActual))
					System.IO.File.Copy(strFileDataActual, strFileDataPaste, true);
			}
			catch
			{
				MessageBox.Show("copy failed " + strFileDataActual + " " + strFileDataPaste);
			}
			try
			{
				if (System.IO.File.Exists(strFileImageActual))
					System.IO.File.Copy(strFileImageActual, strFileImagePaste, true);
			}
			catch
			{
				MessageBox.Show("copy failed " + strFileImageActual + " " + strFileImagePaste);
			}


			// Gleich editieren?
			if (Obbera.UI.Errors.Error.showQuestion(m_rm, (int)PE.ASK_EDIT_FORMULAR))
			{
				// If the user agrees, the new formular opens in the form editor.
				BrateVan.FormEditDialog edit = new BrateVan.FormEditDialog(m_database, strFormularIDPaste, m_programType);
				edit.ShowDialog(m_modulPanel);
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Verbund anlegen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		//---------------------------------------------------------------------
		private void OnConnectClick(object sender, EventArgs e)
		{
			// Combines all selected measurements into one new measurement whose protocol holds the
			// rows of every source protocol.
			Cursor.Current = Cursors.WaitCursor;
			Config config = new Config(m_database);
			
			CombineProtocol combine = new CombineProtocol();
			DataTable dataTable = new DataTable("Combine");
			dataTable.Columns.Add("DateTime", typeof(DateTime));
			dataTable.Columns[0].Caption	= "DateTime";
			// Neue ID holen
			Measurement measurement			= new Measurement(m_database);
			// The new ID is fetched before any source is read; it names both the database record
			// and the combined protocol file.
			string strMeasurementID			= measurement.GetNextMeasurementID();
			// System ist nicht notwendig, wir prüfen auch nicht, ob Messungen divers sind
			DalmeRex.HeatingSystem system	= new DalmeRex.HeatingSystem(m_database);
			// Start values for the earliest start and latest end. Sources 10:00 to 10:30 and 11:00
			// to 11:45 give 10:00 to 11:45; if no time parses, the extreme DateTime values are
			// written.
			DateTime mtmin					= DateTime.MaxValue;
			DateTime mtmax					= DateTime.MinValue;
			int iMeasType					= 3000;
			for(int i = 0; i < m_dataListMeasurement.SelectedItems.Count; i++)
			{
				string strID				= m_dataListMeasurement.SelectedItems[i].Text;
				FieldList fields			= measurement.GetMeasurementDetails(strID, config.CheckMeasurementSignature, false);
				// MeasureTime und EndTime auswerten
				DateTime mt					= DateTime.MaxValue;
				DateTime et					= DateTime.MinValue;
				try
				{
					mt						= DateTime.Parse(fields.GetField("MeasureTime"), System.Globalization.DateTimeFormatInfo.CurrentInfo);
					if (mt < mtmin)
						mtmin				= mt;
				}
				catch
				{
				}
				try
				{
					et						= DateTime.Parse(fields.GetField("EndTime"), System.Globalization.DateTimeFormatInfo.CurrentInfo);
					if (et > mtmax)
						mtmax				= et;
				}
				catch
				{
				}

				try
				{
					// The type of the last selected measurement whose type parses wins; with none,
					// 3000 is used.
					iMeasType				= System.Convert.ToInt32(fields.GetField("Type"));
				}
				catch
				{
				}
			}
			// Messung anlegen
			FieldList data					= new FieldList();
			// The start and end times are stored in the general "G" format of the current culture.
			data.AddField("MeasurementID",	strMeasurementID);
			data.AddField("SystemID",		m_strActualSystemID);
			data.AddField("MeasureTime",	mtmin.ToString("G"));
			data.AddField("EndTime",		mtmax.ToString("G"));

			// EasyKool always records type 5000, whatever the sources' types.
			if (m_programType == ProgramType.EasyKool)
				data.AddField("Type", "5000");
			else
				data.AddField("Type", iMeasType.ToString());

			// The record is inserted before the protocol file is written; on failure the raw error
			// and a general error are shown and nothing else is done.
			DatabaseError error = measurement.Insert(data, string.Empty);
			if (error != DatabaseError.NoError)
			{
				System.Windows.Forms.MessageBox.Show(error.ToString());
				Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, (int)Obbera.UI.Errors.ProgramError.UNKNOWN_ERROR);
				return;
			}

			// Messarten der Messungen holen
			FieldList fieldsMeasurementTypes			= MeasureTypes.TranslateNames(m_database, m_programType);

			// Über alle Messungen gehen
			for(int i = 0; i < m_dataListMeasurement.SelectedItems.Count; i++)
			{
				// The second pass over the selection merges each source's protocol into the
				// combined table.
				string strID						= m_dataListMeasurement.SelectedItems[i].Text;
				FieldList fields					= measurement.GetMeasurementDetails(strID, config.CheckMeasurementSignature, false);
				string strMeasType					= fields.GetField("Type");
				// Protokoll der Messung holen
				string strFilename					= m_database.Directory + Path.DirectorySeparatorChar + "M" + strID.PadLeft(8,'0') + ".XML";
				// The protocol is read together with the display name of its measurement type.
				DataTable dataTableAppend			= combine.ReadProtocol(strFilename, string.Empty, fieldsMeasurementTypes.GetField(strMeasType));
				// Spaltennamen der Variablen überschreiben
				for (int iCol = 1; iCol < dataTableAppend.Columns.Count; iCol++)
				{
					// Bei AirSys-Spezialwerten holen wir sie aus dem Einsatz
					string strCaption = dataTableAppend.Columns[iCol].Caption;
					// Columns whose caption contains "$special" are added in a first pass over
					// each source, before its other new columns in the second pass.
					if (strCaption.Contains("$special"))
					{
						// Spalte suchen
						bool bFound = false;
						// Columns are matched by caption, not by name; a missing one is added as
						// "Column<n>" with the source caption as its caption.
						for (int iColAct = 1; iColAct < dataTable.Columns.Count; iColAct++)
						{
							string strCaptionAct		= dataTable.Columns[iColAct].Caption;
							if (strCaptionAct == strCaption)
							{
								bFound = true;
								break;
							}
						}
						// Spalte hinzufügen
						if (!bFound)
						{
							int iNum = dataTable.Columns.Count;
							dataTable.Columns.Add("Column" + iNum.ToString(),	typeof(string));
							dataTable.Columns[iNum].Caption = strCaption;
						}
					}
				}
				for (int iCol = 1; iCol < dataTableAppend.Columns.Count; iCol++)
				{
					// AirSys-Spezialwerten in der Messung überspringen wir an dieser Stelle!
					string strCaption	= dataTableAppend.Columns[iCol].Caption;
					if (strCaption.Contains("$special") == false)
					{
						// Spalte suchen
						bool bFound = false;
						for (int iColAct = 1; iColAct < dataTable.Columns.Count; iColAct++)
						{
							string strCaptionAct		= dataTable.Columns[iColAct].Caption;
							if (strCaptionAct == strCaption)
							{
								bFound = true;
								break;
							}
						}
						// Spalte hinzufügen
						if (!bFound)
						{
							int iNum = dataTable.Columns.Count;
							dataTable.Columns.Add("Column" + iNum.ToString(),	typeof(string));
							dataTable.Columns[iNum].Caption = strCaption;
						}
					}
				}
				// Each source row becomes a new combined row: the time goes to column 0, and each
				// value goes to the column with the same caption. Rows are appended in selection
				// order without sorting by time.
				for (int iRow = 0; iRow < dataTableAppend.Rows.Count; iRow++)
				{
					// Neue Zeile
					DataRow rowDisplay	= dataTable.NewRow();
					// Aktuelle Zeile
					DataRow rowAppend	= dataTableAppend.Rows[iRow];
					// Zeitwert
					rowDisplay[0]		= rowAppend[0];
					// Nächste Spalte mit Daten
					for (int iCol = 1; iCol < dataTableAppend.Columns.Count; iCol++)
					{
						// Spaltenname holen
						string strCaption = dataTableAppend.Columns[iCol].Caption;
						// Spalte suchen
						for (int iColDis = 0; iColDis < dataTable.Columns.Count; iColDis++)
						{
							if (dataTable.Columns[iColDis].Caption == strCaption)
							{
								// Wert kopieren
								rowDisplay[iColDis] = rowAppend[iCol];
								// Spalte verlassen
								break;
							}
						}
					}
					// Und in Tabelle anhängen
					dataTable.Rows.Add(rowDisplay);
				}
			}
			
			// The combined protocol is written to the new measurement's file name.
			string strFilenameOut	= m_database.Directory + Path.DirectorySeparatorChar + "M" + strMeasurementID.PadLeft(8,'0') + ".XML";
			combine.WriteProtocol(m_database, dataTable, strFilenameOut, strMeasurementID, true);

			// Messungen anzeigen mit Markierung auf letzte Messung
			OnMeasurementChanged(strMeasurementID);
			// Reports the new ID, then reloads the measurement list for the current system.
			m_dataListMeasurement.DataSet = m_database.FillDataSet("SELECT MeasurementID, MeasureTime, Type, FormularID FROM Measurement WHERE SystemID = '" + m_strActualSystemID.Replace("'", "''") + "'");
			Cursor.Current = Cursors.Default;
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Messung löschen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		//---------------------------------------------------------------------
		private void OnDeleteMeasPrintButtonClick(object sender, EventArgs e)
		{
			// Sicherheitsfrage abfragen
			if (m_dataListMeasPrint.SelectedItems.Count > 1)
			{
				// Same confirmation rule as the measurement list: a different question for several
				// rows.
				if (!Obbera.UI.Errors.Error.showQuestion(m_modulPanel, m_rm, (int)PE.ASK_DELETE_MEASUREMENT_ALL))
					return;
			}
			else
			{
				if (!Obbera.UI.Errors.Error.showQuestion(m_modulPanel, m_rm, (int)PE.ASK_DELETE_MEASUREMENT))
					return;
			}

			// Deletes by the ID in the print row's first column; failures are reported and the
			// loop continues.
			for (int i = 0; i < m_dataListMeasPrint.SelectedItems.Count; i++)
			{
				string strMeasurementID = m_dataListMeasPrint.SelectedItems[i].Text;

				// Messung löschen
				Measurement measurement = new Measurement(m_database);
				if (!measurement.Delete(strMeasurementID))
					Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, (int)PE.DELETE_MEASUREMENT_FAILED);
			}
			// Liste der Messungen anzeigen
			m_dataListMeasurement.DataSet = m_database.FillDataSet("SELECT MeasurementID, MeasureTime, Type FROM Measurement WHERE SystemID = '" + m_strActualSystemID.Replace("'", "''") + "' ORDER BY MeasureTime ASC");			
			// clear list
			m_dataListMeasPrint.Items.Clear();
			// go through all measurements
			for (int iCnt = 0; iCnt < m_dataListMeasurement.Items.Count; iCnt++)
			{
				// The print list is rebuilt from the reloaded measurement list with matching row
				// indexes, so every combo returns to "no printing".
				ListViewItem mi						= m_dataListMeasurement.Items[iCnt];

				// Print view
				ComboBox combo = new ComboBox();
				combo.Items.Add(Localize.GetText(m_rm, "Print.NoPrinting.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.LeakTest.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.Evacuation.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.Pressures.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.Superheating.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.Subcooling.Text"));
				combo.Items.Add(Localize.GetText(m_rm, "Print.Temperatures.Text"));
				combo.SelectedIndex = 0;
				
				// build item
				ListViewItem printmi = new ListViewItem();
				printmi.Text = mi.Text;
				printmi.SubItems.Add(mi.SubItems[1].Text);
				printmi.SubItems.Add(mi.SubItems[2].Text);
                // insert item
				m_dataListMeasPrint.Items.Add(printmi);
				m_dataListMeasPrint.AddEmbeddedControl(combo, 3, iCnt, System.Windows.Forms.DockStyle.Fill);
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Print Measurement protocols
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		//---------------------------------------------------------------------
		private void OnPreviewMeasProtocol(object sender, EventArgs e)
		{
			// The report modes are 0 print, 1 preview and 2 PDF; ShowReport selects the output
			// from them.
			ShowReport(1);
		}
		private void OnPDFMeasProtocol(object sender, EventArgs e)
		{
			ShowReport(2);
		}
		private void OnPrintMeasProtocol(object sender, EventArgs e)
		{
			ShowReport(0);
		}
		private void ShowReport(int iType)
		{
			// Data arrays
			FieldList[] fieldsArrayData		= new FieldList[1];
			// A single field list collects everything for the report: owner, system, customer,
			// date, fixed texts and the values of every measurement chosen for printing.
			fieldsArrayData[0]				= new FieldList();

			Config config = new Config(m_database);
			// Owner data comes from the configuration, then system and customer data are added.
			config.FillOwnerData(fieldsArrayData[0]);

			DalmeRex.HeatingSystem system = new DalmeRex.HeatingSystem(m_database);
			system.FillSystemData(m_strActualSystemID, fieldsArrayData[0], false);

			// Same refrigerant unit mapping as in Activate; only the unit name reaches the report.
			Units unitRefrigerant = Units.KelvinDiff;
			string strRefrigerantType = config.PreferedRefrigerant;
			if (strRefrigerantType == "1")
				unitRefrigerant = Units.KelvinDiff100;
			if (strRefrigerantType == "2")
				unitRefrigerant = Units.KelvinDiff1000;
			if (strRefrigerantType == "3")
				unitRefrigerant = Units.KelvinDiff10;
			fieldsArrayData[0].AddField("UnitRefrigerant",	UnitConv.GetName(unitRefrigerant));

			Customer customer = new Customer(m_database);
			// Uses the customer ID set through SetActualCustomer.
			customer.FillCustomerData(m_strActualCustomerID, fieldsArrayData[0], false);

			// Actual date
			fieldsArrayData[0].AddField("ActualDate",	DateTime.Now.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo));

			#region Translations
			// static localized texts for the print report
			fieldsArrayData[0].AddField("Print.MeasurementProtocol", Localize.GetText(m_rm, "Print.MeasurementProtocol"));
			// Localized fixed texts are passed as fields so the print template needs no resources
			// of its own.
			fieldsArrayData[0].AddField("Print.TestingCompany", Localize.GetText(m_rm, "Print.TestingCompany"));
			fieldsArrayData[0].AddField("Print.Operator", Localize.GetText(m_rm, "Print.Operator"));
			fieldsArrayData[0].AddField("Print.Plant", Localize.GetText(m_rm, "Print.Plant"));
			fieldsArrayData[0].AddField("Print.Comment", Localize.GetText(m_rm, "Print.Comment"));
			fieldsArrayData[0].AddField("Print.TheExpert", Localize.GetText(m_rm, "Print.TheExpert"));
			fieldsArrayData[0].AddField("Print.TheOperator", Localize.GetText(m_rm, "Print.TheOperator"));
			fieldsArrayData[0].AddField("Print.Date", Localize.GetText(m_rm, "Print.Date"));
			fieldsArrayData[0].AddField("Print.Signature", Localize.GetText(m_rm, "Print.Signature"));
			fieldsArrayData[0].AddField("Print.Temperatures", Localize.GetText(m_rm, "Print.Temperatures"));
			fieldsArrayData[0].AddField("Print.DateTime", Localize.GetText(m_rm, "Print.DateTime"));
			fieldsArrayData[0].AddField("Print.MeasurementLocation", Localize.GetText(m_rm, "Print.MeasurementLocation"));
			fieldsArrayData[0].AddField("Print.Comment", Localize.GetText(m_rm, "Print.Comment"));
			fieldsArrayData[0].AddField("Print.ProbeType", Localize.GetText(m_rm, "Print.ProbeType"));
			fieldsArrayData[0].AddField("Print.Temperature", Localize.GetText(m_rm, "Print.Temperature"));
			fieldsArrayData[0].AddField("Print.LeakTest", Localize.GetText(m_rm, "Print.LeakTest"));
			fieldsArrayData[0].AddField("Print.Medium", Localize.GetText(m_rm, "Print.Medium"));
			fieldsArrayData[0].AddField("Print.PressurePabs", Localize.GetText(m_rm, "Print.PressurePabs"));
			fieldsArrayData[0].AddField("Print.AmbientTemperature", Localize.GetText(m_rm, "Print.AmbientTemperature"));
			fieldsArrayData[0].AddField("Print.Evacuation", Localize.GetText(m_rm, "Print.Evacuation"));
			fieldsArrayData[0].AddField("Print.Target", Localize.GetText(m_rm, "Print.Target"));
			fieldsArrayData[0].AddField("Print.toWater", Localize.GetText(m_rm, "Print.toWater"));
			fieldsArrayData[0].AddField("Print.Pressures", Localize.GetText(m_rm, "Print.Pressures"));
			fieldsArrayData[0].AddField("Print.MeasurePointBlue", Localize.GetText(m_rm, "Print.MeasurePointBlue"));
			fieldsArrayData[0].AddField("Print.MeasurePointRed", Localize.GetText(m_rm, "Print.MeasurePointRed"));
			fieldsArrayData[0].AddField("Print.Superheating", Localize.GetText(m_rm, "Print.Superheating"));
			fieldsArrayData[0].AddField("Print.Subcooling", Localize.GetText(m_rm, "Print.Subcooling"));
			fieldsArrayData[0].AddField("Print.Allocation", Localize.GetText(m_rm, "Print.Allocation"));
			fieldsArrayData[0].AddField("Print.ActualTemperature", Localize.GetText(m_rm, "Print.ActualTemperature"));
			fieldsArrayData[0].AddField("Print.Difference", Localize.GetText(m_rm, "Print.Difference"));
			#endregion

			#region DataFields
			// Static fields for the data table
			string strPLiquifier = Localize.GetText(m_rm, "IDS_PRESS_LIQUEFIER");
			// Localized channel names; ExtractData matches them against the second word of each
			// protocol column caption, so they must match the names written in the protocol.
			string strPVaporizer = Localize.GetText(m_rm, "IDS_PRESS_VAPORIZER");
			string strPEvac = Localize.GetText(m_rm, "IDS_PRESS_EVACUATION");
			string strTLiquifier = Localize.GetText(m_rm, "IDS_TEMP_LIQUEFIER");
			string strTDewpoint = Localize.GetText(m_rm, "IDS_TEMP_DEWPOINT");
			string strTBublepoint = Localize.GetText(m_rm, "IDS_TEMP_BUBBLEPOINT");
			string strTVaporizer = Localize.GetText(m_rm, "IDS_TEMP_VAPORIZER");
			string strTOverheating = Localize.GetText(m_rm, "IDS_TEMP_SUPERHEATING");
			string strTSubcooling = Localize.GetText(m_rm, "IDS_TEMP_SUPERCOOLING");
			#endregion

			// Go through all measurements marked for printing
			Measurement measurement = new Measurement(m_database);
			// Walks every print row; rows whose combo still shows "no printing" are skipped.
			for (int iCnt = 0; iCnt < m_dataListMeasPrint.Items.Count; iCnt++)
			{
				// The row's combo is fetched from column 3 by row index.
				ComboBox combo = (ComboBox)m_dataListMeasPrint.GetEmbeddedControl(3, iCnt);
				if (combo.SelectedIndex == 0) // no print active
					continue;
				// Get selected measurement id
				string strID = m_dataListMeasPrint.Items[iCnt].Text;
				// Get additional measurement fields
				FieldList fields = measurement.GetMeasurementDetails(strID, config.CheckMeasurementSignature, false);
				// fill datatable with protocol data
				FillDataTable(fields.GetField("Protocol"));
				// fill additional fields to report
				if (m_dataTable.Rows.Count == 0)	// no data?
					continue;

				// Set the cycle index
                int iActRow = 0;	// first cycle
				// The report shows three cycles: the first, middle and last rows. Seven rows give
				// 0, 3 and 6; two rows give 0, 0 and 1; one row gives 0 three times. A protocol
				// with no rows is skipped.
				int iLastRow = m_dataTable.Rows.Count - 1; // last cycle
				int iMiddleRow = iLastRow / 2;	// the middle one

				// Get the date of the cycles				
				string strDate1 = m_dataTable.Rows[iActRow][0] as string; // first
				// Column 0 holds the formatted time of each row.
				string strDate2 = m_dataTable.Rows[iMiddleRow][0] as string; // second
				string strDate3 = m_dataTable.Rows[iLastRow][0] as string; // third

				// What kind of protocol must be created ?
				switch (combo.SelectedIndex)
				{
					// Leak test: the liquefier pressure and temperature at three cycles, plus
					// first-minus-last differences formatted by GetDifference.
					case 1:	// Leaktest protocol
						// ExtractData from datatable
						string strVal1 = ExtractData(iActRow, strPLiquifier); // first cycle
						// Example: first "12.50" and last "12.20" give the difference "0.30".
						string strVal4 = ExtractData(iLastRow, strPLiquifier); // last cycle
						string strVal7 = ExtractData(iActRow, strTLiquifier);
						string strVal10 = ExtractData(iLastRow, strTLiquifier);
						// Pressure and temperature values
						fieldsArrayData[0].AddField("LeakTestDate1", strDate1);
						fieldsArrayData[0].AddField("LeakTestDate2", strDate2);
						fieldsArrayData[0].AddField("LeakTestDate3", strDate3);
						fieldsArrayData[0].AddField("LeakTestPressureVal1", ExtractData(iActRow, strPLiquifier)); // first cycle
						fieldsArrayData[0].AddField("LeakTestPressureVal2", ExtractData(iMiddleRow, strPLiquifier)); // second cycle
						fieldsArrayData[0].AddField("LeakTestPressureVal3", ExtractData(iLastRow, strPLiquifier)); // last cycle						
						fieldsArrayData[0].AddField("LeakTestPressureDiff", this.GetDifference(strVal1, strVal4));	// difference
						fieldsArrayData[0].AddField("LeakTestPressureUnit", ExtractUnit(strPLiquifier)); // unit

						fieldsArrayData[0].AddField("LeakTestTempVal1", ExtractData(iActRow, strTLiquifier)); // first cycle
						fieldsArrayData[0].AddField("LeakTestTempVal2", ExtractData(iMiddleRow, strTLiquifier)); // second cycle
						fieldsArrayData[0].AddField("LeakTestTempVal3", ExtractData(iLastRow, strTLiquifier)); // last cycle
						fieldsArrayData[0].AddField("LeakTestTempDiff", this.GetDifference(strVal7, strVal10));
						fieldsArrayData[0].AddField("LeakTestTempUnit", ExtractUnit(strTLiquifier));
						break;
					case 2: // Evacuation
						// Pressure and temperature values
						fieldsArrayData[0].AddField("EvacuationDate1", strDate1);
						// Evacuation: the evacuation pressure, the channel named "t2" as
						// temperature, and the dew point temperature, each at the three cycles.
						fieldsArrayData[0].AddField("EvacuationDate2", strDate2);
						fieldsArrayData[0].AddField("EvacuationDate3", strDate3);
						fieldsArrayData[0].AddField("EvacuationPressureVal1", ExtractData(iActRow, strPEvac));
						fieldsArrayData[0].AddField("EvacuationPressureVal2", ExtractData(iMiddleRow, strPEvac));						
						fieldsArrayData[0].AddField("EvacuationPressureVal3", ExtractData(iLastRow, strPEvac));
						fieldsArrayData[0].AddField("EvacuationTemperatureVal1", ExtractData(iActRow, "t2"));
						fieldsArrayData[0].AddField("EvacuationTemperatureVal2", ExtractData(iMiddleRow, "t2"));
						fieldsArrayData[0].AddField("EvacuationTemperatureVal3", ExtractData(iLastRow, "t2"));
						fieldsArrayData[0].AddField("EvacuationTempH2OVal1", ExtractData(iActRow, strTDewpoint));
						fieldsArrayData[0].AddField("EvacuationTempH2OVal2", ExtractData(iMiddleRow, strTDewpoint));
						fieldsArrayData[0].AddField("EvacuationTempH2OVal3", ExtractData(iLastRow, strTDewpoint));
						fieldsArrayData[0].AddField("EvacuationPressureUnit", ExtractUnit(strPEvac)); // unit
						fieldsArrayData[0].AddField("EvacuationTemperatureUnit", ExtractUnit("t2")); // unit						
						fieldsArrayData[0].AddField("EvacuationTempH2OUnit", ExtractUnit(strTDewpoint)); // unit
						break;
					case 3: // Pressures
						// Pressure and temperature values
						fieldsArrayData[0].AddField("PressuresDate1", strDate1);
						fieldsArrayData[0].AddField("PressuresDate2", strDate2);
						fieldsArrayData[0].AddField("PressuresDate3", strDate3);
						// Pressures: evaporator and liquefier pressures with the dew and bubble
						// point temperatures.
						fieldsArrayData[0].AddField("PressuresPoVal1", ExtractData(iActRow, strPVaporizer));
						fieldsArrayData[0].AddField("PressuresPoVal2", ExtractData(iMiddleRow, strPVaporizer));
						fieldsArrayData[0].AddField("PressuresPoVal3", ExtractData(iLastRow, strPVaporizer));
						fieldsArrayData[0].AddField("PressuresPcVal1", ExtractData(iActRow, strPLiquifier));
						fieldsArrayData[0].AddField("PressuresPcVal2", ExtractData(iMiddleRow, strPLiquifier));
						fieldsArrayData[0].AddField("PressuresPcVal3", ExtractData(iLastRow, strPLiquifier));
						fieldsArrayData[0].AddField("PressuresToVal1", ExtractData(iActRow, strTDewpoint));
						fieldsArrayData[0].AddField("PressuresToVal2", ExtractData(iMiddleRow, strTDewpoint));
						fieldsArrayData[0].AddField("PressuresToVal3", ExtractData(iLastRow, strTDewpoint));
						fieldsArrayData[0].AddField("PressuresTcVal1", ExtractData(iActRow, strTBublepoint));
						fieldsArrayData[0].AddField("PressuresTcVal2", ExtractData(iMiddleRow, strTBublepoint));
						fieldsArrayData[0].AddField("PressuresTcVal3", ExtractData(iLastRow, strTBublepoint));
						fieldsArrayData[0].AddField("PressuresPoUnit", ExtractUnit(strPVaporizer)); // unit
						fieldsArrayData[0].AddField("PressuresPcUnit", ExtractUnit(strPLiquifier)); // unit
						fieldsArrayData[0].AddField("PressuresToUnit", ExtractUnit(strTDewpoint)); // unit
						fieldsArrayData[0].AddField("PressuresTcUnit", ExtractUnit(strTBublepoint)); // unit						
						break;
					case 4: // Superheating
						// Pressure and temperature values
						fieldsArrayData[0].AddField("SuperheatingDate1", strDate1);
						// Superheating: evaporator pressure with the dew point, evaporator and
						// superheat temperatures.
						fieldsArrayData[0].AddField("SuperheatingDate2", strDate2);
						fieldsArrayData[0].AddField("SuperheatingDate3", strDate3);
						fieldsArrayData[0].AddField("SuperheatingPressureVal1", ExtractData(iActRow, strPVaporizer));
						fieldsArrayData[0].AddField("SuperheatingPressureVal2", ExtractData(iMiddleRow, strPVaporizer));
						fieldsArrayData[0].AddField("SuperheatingPressureVal3", ExtractData(iLastRow, strPVaporizer));
						fieldsArrayData[0].AddField("SuperheatingPressureUnit", ExtractUnit(strPVaporizer)); // unit						
						fieldsArrayData[0].AddField("SuperheatingTemp1Val1", ExtractData(iActRow, strTDewpoint));
						fieldsArrayData[0].AddField("SuperheatingTemp1Val2", ExtractData(iMiddleRow, strTDewpoint));
						fieldsArrayData[0].AddField("SuperheatingTemp1Val3", ExtractData(iLastRow, strTDewpoint));
						fieldsArrayData[0].AddField("SuperheatingTemp1Unit", ExtractUnit(strTDewpoint)); // unit						
						fieldsArrayData[0].AddField("SuperheatingTemp2Val1", ExtractData(iActRow, strTVaporizer));
						fieldsArrayData[0].AddField("SuperheatingTemp2Val2", ExtractData(iMiddleRow, strTVaporizer));
						fieldsArrayData[0].AddField("SuperheatingTemp2Val3", ExtractData(iLastRow, strTVaporizer));
						fieldsArrayData[0].AddField("SuperheatingTemp2Unit", ExtractUnit(strTVaporizer)); // unit						
						fieldsArrayData[0].AddField("SuperheatingTemp3Val1", ExtractData(iActRow, strTOverheating));
						fieldsArrayData[0].AddField("SuperheatingTemp3Val2", ExtractData(iMiddleRow, strTOverheating));
						fieldsArrayData[0].AddField("SuperheatingTemp3Val3", ExtractData(iLastRow, strTOverheating));
						fieldsArrayData[0].AddField("SuperheatingTemp3Unit", ExtractUnit(strTOverheating)); // unit						
						break;
					case 5: // Subcooling
						// Pressure and temperature values
						fieldsArrayData[0].AddField("SubcoolingDate1", strDate1);
						// Subcooling: liquefier pressure with the bubble point, liquefier and
						// subcooling temperatures.
						fieldsArrayData[0].AddField("SubcoolingDate2", strDate2);
						fieldsArrayData[0].AddField("SubcoolingDate3", strDate3);
						fieldsArrayData[0].AddField("SubcoolingPressureVal1", ExtractData(iActRow, strPLiquifier));
						fieldsArrayData[0].AddField("SubcoolingPressureVal2", ExtractData(iMiddleRow, strPLiquifier));
						fieldsArrayData[0].AddField("SubcoolingPressureVal3", ExtractData(iLastRow, strPLiquifier));
						fieldsArrayData[0].AddField("SubcoolingPressureUnit", ExtractUnit(strPLiquifier)); // unit						
						fieldsArrayData[0].AddField("SubcoolingTemp1Val1", ExtractData(iActRow, strTBublepoint));
						fieldsArrayData[0].AddField("SubcoolingTemp1Val2", ExtractData(iMiddleRow, strTBublepoint));
						fieldsArrayData[0].AddField("SubcoolingTemp1Val3", ExtractData(iLastRow, strTBublepoint));
						fieldsArrayData[0].AddField("SubcoolingTemp1Unit", ExtractUnit(strTBublepoint)); // unit						
						fieldsArrayData[0].AddField("SubcoolingTemp2Val1", ExtractData(iActRow, strTLiquifier));
						fieldsArrayData[0].AddField("SubcoolingTemp2Val2", ExtractData(iMiddleRow, strTLiquifier));
						fieldsArrayData[0].AddField("SubcoolingTemp2Val3", ExtractData(iLastRow, strTLiquifier));
						fieldsArrayData[0].AddField("SubcoolingTemp2Unit", ExtractUnit(strTLiquifier)); // unit						
						fieldsArrayData[0].AddField("SubcoolingTemp3Val1", ExtractData(iActRow, strTSubcooling));
						fieldsArrayData[0].AddField("SubcoolingTemp3Val2", ExtractData(iMiddleRow, strTSubcooling));
						fieldsArrayData[0].AddField("SubcoolingTemp3Val3", ExtractData(iLastRow, strTSubcooling));
						fieldsArrayData[0].AddField("SubcoolingTemp3Unit", ExtractUnit(strTSubcooling)); // unit						
						break;
					case 6: // Temperatures
						// Temperatures: uses the first of t1, t2 and t3 that has a unit in the
						// protocol; if none does, t3 is used anyway and its values come back
						// empty.
						string strExtractField = "t1";
						string strUnit = ExtractUnit(strExtractField); 
						if (strUnit.Length == 0)
						{
							strExtractField = "t2";
							strUnit = ExtractUnit(strExtractField);
						}
						if (strUnit.Length == 0)
						{
							strExtractField = "t3";
							strUnit = ExtractUnit(strExtractField);
						}
						// Temperature values
						fieldsArrayData[0].AddField("TemperaturesDate1", strDate1);
						fieldsArrayData[0].AddField("TemperaturesDate2", strDate2);
						fieldsArrayData[0].AddField("TemperaturesDate3", strDate3);
						fieldsArrayData[0].AddField("TemperaturesVal1", ExtractData(iActRow, strExtractField));
						fieldsArrayData[0].AddField("TemperaturesVal2", ExtractData(iMiddleRow, strExtractField));
						fieldsArrayData[0].AddField("TemperaturesVal3", ExtractData(iLastRow, strExtractField));
						fieldsArrayData[0].AddField("TemperaturesUnit", ExtractUnit(strExtractField)); // unit						
						break;
					default:
						break;
				}
			}

			// Only PDF output asks for a file name; cancelling the dialog ends the method before
			// the report is built.
			string strFilename = string.Empty;
			if (iType == 2)
			{
				// PDF file name
				SaveFileDialog filedialog = new SaveFileDialog();
				// The filter shows only .pdf files, and the extension is added automatically.
				filedialog.AddExtension				= true;
				filedialog.CheckPathExists			= true;
				filedialog.ValidateNames			= true;
				filedialog.Filter					= Localize.GetText(m_rm, "PDFFile") + " (*.pdf) | *.pdf";
				if (filedialog.ShowDialog() != DialogResult.OK)
					return;

				strFilename = filedialog.FileName;
			}

			#region Select Reports
			// The template is read as a print report; if reading fails, a message is shown and
			// nothing is output.
			BrateVan.TReport report = new BrateVan.TReport(m_database); // make an instance of our report
			if (report.ReadTemplate("MeasureData.5998", BrateVan.ReportType.Print, m_programType) == false)
			{
				System.Windows.Forms.MessageBox.Show("Fehler im Report");
				return;
			}
			// No ranges are set; all data comes from the single field list.
			report.Ranges = null;

			switch (iType)
			{
				// Direct print, preview and PDF all receive the same field list.
				case 0: // Print
					report.Print(fieldsArrayData, null, false); // print our report
					break;

				case 1:	// Print preview
					report.PreviewDialog(fieldsArrayData, null);
					break;

				case 2: // PDF report
					BrateVan.PDFWriter pdfWriter = new BrateVan.PDFWriter(report);
					pdfWriter.SavePDF(fieldsArrayData, null, strFilename);
					break;
				default:
					break;
			}
			#endregion

			// When the report met fields its template lacked, the template is saved back.
			if (report.NewFieldsFound)
				report.SaveTemplate(BrateVan.ReportType.Print, null); // if new Fields, save the Template back
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// ExtractData from datatable
		/// </summary>
		/// <param name="iRow">Row which should be extracted</param>
		/// <param name="strIdent">Extract column with this identifier</param>
		/// <returns></returns>
		//---------------------------------------------------------------------
		private string ExtractData(int iRow, string strIdent)
		{
			// Returns the value in row iRow of the first column whose caption, after
			// VisibleCharsAlways, splits at spaces into exactly "unit ident" with ident equal to
			// strIdent; otherwise it returns an empty string.
			for (int iCnt = 0; iCnt < m_dataTable.Columns.Count; iCnt++)
			{
				// Remove chars and split
				string strColumnCaption = SydaTia.Unicode.VisibleCharsAlways(m_dataTable.Columns[iCnt].Caption);
				// A caption such as "bar p1" gives ["bar", "p1"]; a caption with one word or more
				// than two words never matches.
				string[] strColArray = strColumnCaption.Split(new Char[] {' '});
				// Check if valid caption (at lease 2 array pos)
				// Pos 1 is the unit string, pos 2 the ident for the actual value
				if (strColArray.Length == 2)
				{
					// The cell is read as a string; a non-string cell gives null.
					if (strColArray[1] == strIdent)
					{
						string strResult = m_dataTable.Rows[iRow][iCnt] as string;
						return strResult;
					}
				}
			}
			return string.Empty;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Extract Unit from datatable
		/// </summary>
		/// <param name="strIdent">Extract column with this identifier</param>
		/// <returns></returns>
		//---------------------------------------------------------------------
		private string ExtractUnit(string strIdent)
		{
			// Uses the same caption rule as ExtractData but returns the unit part; "bar p1" gives
			// "bar" for "p1".
			for (int iCnt = 0; iCnt < m_dataTable.Columns.Count; iCnt++)
			{
				// Remove chars and split
				string strColumnCaption = SydaTia.Unicode.VisibleCharsAlways(m_dataTable.Columns[iCnt].Caption);
				string[] strColArray = strColumnCaption.Split(new Char[] {' '});
				// Check if valid caption (at lease 2 array pos)
				// Pos 1 is the unit string, pos 2 the ident for the actual value
				if (strColArray.Length == 2)
				{
					// Check
					if (strColArray[1] == strIdent)
						return strColArray[0];
				}
			}
			return string.Empty;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Calulate the difference between two strings
		/// </summary>
		/// <param name="strVal1">String one</param>
		/// <param name="strVal2">String two</param>
		/// <returns></returns>
		//---------------------------------------------------------------------
		private string GetDifference(string strVal1, string strVal2)
		{
			// The result keeps as many decimals as the first value has after the current decimal
			// separator; a value that does not parse, or a missing one, gives an empty string.
			try
			{
				int iDec = 0;
				// For "3.125" with "." as separator: position 1, length 5, so 5 - 1 - 1 = 3
				// decimals; without a separator 0 decimals are used.
				int iPos = strVal1.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
				if (iPos >= 0)
					iDec = -iPos + strVal1.Length - 1;

				// Both values are parsed with the current culture, the same culture FillDataTable
				// used to format them.
				float fVal1 = System.Convert.ToSingle(strVal1);
				float fVal2 = System.Convert.ToSingle(strVal2);
				float fDiff = fVal1 - fVal2;
				return fDiff.ToString("F"+iDec.ToString());
			}
			catch
			{}
			return string.Empty;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Create datatable on; based on protocol text
		/// </summary>
		/// <param name="strProtocol">Protocol data</param>
		/// <returns></returns>
		//---------------------------------------------------------------------
		private void FillDataTable(string strProtocol)
		{
            // fill m_dataTable
            m_dataTable = new DataTable();
            // Column 0 holds the row time; channel columns are added when the Channels element
            // closes.
            m_dataTable.Columns.Add(m_rm.GetString("Column.DateTime.Text"), typeof(System.String));

			// Counters: the next expected row element (M1, M2, ...), the next cell within the row
			// (Ch1, Ch2, ...), and the next column caption (ChannelInfo1, ...).
			int iElementIndex			= 1;
			int iColIndex				= 1;
			int iLabelIndex				= 1;

			// Set when the element being read carries Diluted="1"; it marks that channel's value
			// with a leading "*".
			bool bDiluted				= false;
			// XML parser
			string strText				= string.Empty;
			// The names of the next expected elements; each one advances once its element closes.
			string strMagnitude			= "M1";
			string strChannelCaption	= string.Empty;
			string strChannelInfo		= "ChannelInfo1";
			string strCaptionPart1		= string.Empty;
			string strCaptionPart2		= string.Empty;
			DataRow dr					= null;

			// Reads the protocol text, passed in from the measurement's "Protocol" field, as XML.
			StringReader txtreader		= new StringReader(strProtocol);
			try
			{
				XmlTextReader xmlReader = new XmlTextReader(txtreader);
				// The reader resolves no external resources.
				xmlReader.XmlResolver = null;
				while (xmlReader.Read())
				{

					// Text nodes only store their value; the closing tag of each element decides
					// where that value goes.
					switch (xmlReader.NodeType)
					{
						// Each opening element resets the diluted flag and sets it again only from
						// its own attributes.
						case XmlNodeType.Element:
							bDiluted = false;
							if (xmlReader.HasAttributes)
							{
								// Attributes are scanned, then the reader returns to the element,
								// so its name can be compared below.
								for (int i = 0; i < xmlReader.AttributeCount; i++)
								{
									xmlReader.MoveToAttribute(i);
									if (xmlReader.Name == "Diluted" && xmlReader.Value == "1")
										bDiluted	= true;
								}
								xmlReader.MoveToElement();
							}

							// The opening of the expected Mn element starts a new row, restarting
							// at column 1 with "Ch1" expected.
							if (xmlReader.Name.Equals(strMagnitude))
							{
								dr = m_dataTable.NewRow();
								iColIndex = 1;
								strChannelCaption = "Ch1";
							}
							break;
						case XmlNodeType.EndElement:
							// The closing Channels element gives the channel count in its text;
							// "3" adds "Channel 1" to "Channel 3". A non-number throws and ends
							// the parse through the catch below.
							if (xmlReader.Name.Equals("Channels"))
							{
								// Letzten Wert als Int32 wandeln
								int iCountMeasures = System.Convert.ToInt32(strText);
								// These columns must exist before any ChannelInfo or Ch value is
								// stored, since both index them directly.
								for (int i = 0; i < iCountMeasures; i++)
									m_dataTable.Columns.Add("Channel " + (i+1).ToString(), typeof(System.String));
							}
							else if (xmlReader.Name.Equals(strMagnitude))
							{
								// Zeile an Tabelle anhängen
								m_dataTable.Rows.Add(dr);
								// After the row is added, the next expected element becomes M2, M3
								// and so on.
								iElementIndex++;
								strMagnitude = "M" + iElementIndex.ToString();
							}
							else if (xmlReader.Name.Equals(strChannelCaption))
							{
								// A channel value containing ":" after its first character is
								// tried as an invariant date and shown in the current culture's
								// "G" format; if that fails, the number rule below applies.
								bool bDone = false;
								int iPos = strText.IndexOf(":");
								if (iPos > 0)
								{
									try
									{
										// On success the date is stored, and the number and
										// raw-text rules are skipped.
										DateTime dt = DateTime.Parse(strText, System.Globalization.DateTimeFormatInfo.InvariantInfo);
										dr[iColIndex]	= dt.ToString("G", System.Globalization.DateTimeFormatInfo.CurrentInfo);
										bDone = true;
									}
									catch
									{}
								}

								if (!bDone)
								{
									// A value with "." after its first character is parsed as an
									// invariant decimal and shown with the same number of decimals
									// in the current culture. For example, "12.50" is shown as
									// 12.50 or 12,50, with group separators for large numbers.
									iPos = strText.IndexOf(".");
									if (iPos > 0)
									{
										try
										{
											// Decimals after the point: for "12.50", 5 - 2 - 1 =
											// 2.
											int iTagesStellen = strText.Length - iPos - 1;
											decimal dhelper			= decimal.Parse(strText, System.Globalization.NumberFormatInfo.InvariantInfo);
											if (bDiluted)
												dr[iColIndex]	= "*" + dhelper.ToString("N" + iTagesStellen.ToString(), System.Globalization.NumberFormatInfo.CurrentInfo);
											else
												dr[iColIndex]	= dhelper.ToString("N" + iTagesStellen.ToString(), System.Globalization.NumberFormatInfo.CurrentInfo);
										}
										catch
										{
											dr[iColIndex]			= '-';
										}
										bDone = true;
									}
								}

								if (!bDone)
								{
									// Any other text is stored as it stands, with "*" first when
									// the channel is diluted.
									if (bDiluted)
										strText					= "*" + strText;

									dr[iColIndex]					= strText;
								}
								bDiluted						= false;
								// The next channel element expected is Ch2, Ch3 and so on.
								iColIndex++;
								strChannelCaption = "Ch" + iColIndex.ToString();
							}
							else if (xmlReader.Name.Equals(strChannelInfo))
							{
								// A ChannelInfo caption is built as "unit name" from the preceding
								// Unit and Name texts, for example "bar" and "p1" give "bar p1".
								// The name "Endtime" replaces the whole caption with a localized
								// end label.
								if (strCaptionPart2 == "Endtime")
									strCaptionPart1 = Localize.GetText(m_rm, "Label.End.Text");
								else if (strCaptionPart2.Length > 0)
									strCaptionPart1 += " " + strCaptionPart2;
								m_dataTable.Columns[iLabelIndex].Caption = strCaptionPart1.Trim();
								strCaptionPart2 = string.Empty;
								strCaptionPart1 = string.Empty;
								iLabelIndex++;
								strChannelInfo = "ChannelInfo" + iLabelIndex.ToString();
							}
							else if (xmlReader.Name.Equals("Time"))
							{
								// The row's Time text is parsed as an invariant date and written
								// to column 0 in the current culture's "G" format.
								DateTime dt = DateTime.Parse(strText, System.Globalization.DateTimeFormatInfo.InvariantInfo);
								dr[0] = dt.ToString("G", System.Globalization.DateTimeFormatInfo.CurrentInfo);
								strText = string.Empty;
							}
							else if (xmlReader.Name.Equals("Unit"))
							{
								// The unit becomes the first word of the next caption.
								strCaptionPart1 = strText;
								strText = string.Empty;
							}
							else if (xmlReader.Name.Equals("Name"))
							{
								// The name becomes the second word of the next caption, which
								// ExtractData and ExtractUnit match against.
								strCaptionPart2 = strText;
								strText = string.Empty;
							}
						break;
					case XmlNodeType.Text:
						// Only the latest text is kept; the closing tag that follows consumes it.
						strText = xmlReader.Value;
						break;
					case XmlNodeType.Attribute:
						break;
				}
			}
				// The reader is closed only when the parse completes without an exception.
				xmlReader.Close();
			}
			catch (Exception e)
			{
				// On any parse error the error text is shown, and m_dataTable keeps the rows and
				// columns read so far; ShowReport goes on with that partial table.
				txtreader.Close();
				Error.showErrorText(m_rm, (int)ProgramError.PROGRAM_ERROR, e.Message);
				return;
			}
			// The string reader is closed on the normal path as well.
			txtreader.Close();
		}
		#endregion Data page
	}
}

/*
 * Builds a tabbed entry panel for one system record and shows only the tabs that suit the program
 * type. It loads either the stored record or, for a new record, customer defaults into its entry
 * masks, and writes the result back to the database in SaveData. Stored values are in ISO units.
 * The constructor and SetCrossSectionDataOnUI convert them to the user's preferred units for
 * display, and SaveData's helpers convert and range-check them back before StoreInDatabase inserts
 * or updates the row. Every edit passes through OnTextChanged, which enables the shared Apply
 * button that IsDirty reads. Extra tab pages in m_arrayTabPages are filled along with the masks
 * and receive Apply with the final system ID after the main record is stored.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using DalmeRex;
using ElnoRex;
using ElnoRex.UnitConversion;
using Obbera.Modul.HeatingSystem;

namespace Obbera.Modul.HeatingSystem
{
    using Customer = DalmeRex.Customer;
    using UnitConversion = ElnoRex.UnitConversion;
    /// <summary>
    /// Owns the tab control and all entry masks. The Apply and Copy From buttons are handed in by
    /// the caller, so this panel changes their state and subscribes to them but does not create or
    /// place them.
    /// </summary>
    internal class SystemMask : Panel
    {
        #region Member
        /// <summary>
        /// Resource manager used for every label, tab title and message lookup below.
        /// </summary>
        private ResourceManager m_rm;
        /// <summary>
        /// Decides which tabs are visible, which masks GetFieldListFromEntryMasks reads, and which
        /// validation steps SaveData runs.
        /// </summary>
        private ProgramType m_programType;
        /// <summary>
        /// True when an existing record is being edited. It makes the SystemIDShown filter
        /// alphanumeric, runs SetCrossSectionDataOnUI at construction, and makes StoreInDatabase
        /// call Update instead of Insert.
        /// </summary>
        private Boolean m_fUpdate;
        /// <summary>
        /// ID of the record being edited. In update mode StoreInDatabase forces it into the saved
        /// fields. For a new record it is set to empty in the constructor.
        /// </summary>
        private string m_strActualSystemID;
        /// <summary>
        /// Customer whose address and compliance data fill the owner address and third-party fields
        /// when their flags are "1".
        /// </summary>
        private string m_strActualCustomerID;
        /// <summary>
        /// SystemIDShown as it was when first loaded. StoreInDatabase compares against it to decide
        /// whether the burner uniqueness check is needed.
        /// </summary>
        private string m_strSystemIdShownOld;
        /// <summary>
        /// Database handed to Config, Customer, Refrigerants, the compliance tabs and
        /// DalmeRex.HeatingSystem.
        /// </summary>
        private DalmeRex.Database m_database;

        private TEntryMask m_entryMaskLocation;
        private TEntryMask m_entryMaskInstallation;
        private TEntryMask m_entryMaskCoolingDevice;
        private TEntryMask m_entryMaskBoiler;
        private TEntryMask m_entryMaskFurnace;
        private TEntryMask m_entryMaskMaintenance;
        /// <summary>
        /// Flow-tab mask holding the pitot factor, offset factor, ambient air and absolute pressure
        /// lines together with their Limit* labels.
        /// </summary>
        private TEntryMask m_entryCrossData;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabControl;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageInstallation;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageCoolingDevice;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageLocation;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageBoiler;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageFurnace;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageMaintenance;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageFlow;
        /// <summary>
        /// The four compliance fields are created only for the flow program when compliance tests
        /// are configured. Otherwise they stay null, which SetCustomerComplianceAddress and
        /// UpdateEquipmentTypeAndSiteRatedFuel check before use.
        /// </summary>
        private ComplianceTabEquipmentData m_complianceEquipmentDataTab;
        private ComplianceThirdPartyTesterMask m_complianceTesterTab;
        private TabPageSystem m_complianceTestDataTab;
        private ComplianceTabFuelData m_complianceFuelTab;
        /// <summary>
        /// Extra pages that receive FillEntryMask on Copy From and Apply with the system ID after a
        /// successful save, in the order they were added.
        /// </summary>
        private List<TabPageSystem> m_arrayTabPages;
        private TInfoBox m_infoLocation;
        private TInfoBox m_infoFlow;
        /// <summary>
        /// Cross-section shape selectors. Each one's CheckedChanged handler enables only the text
        /// boxes that belong to its shape.
        /// </summary>
        private TRadioButton m_radioCircle;
        private TRadioButton m_radioSquare;
        private TRadioButton m_radioRectangle;
        private TRadioButton m_radioArea;
        /// <summary>
        /// Dimension inputs in the user's length unit. The area box uses the area unit.
        /// IsCrossSectionDataValid converts all five to ISO.
        /// </summary>
        private TTextBox m_textDiameter;
        private TTextBox m_textBorder;
        private TTextBox m_textBorder1;
        private TTextBox m_textBorder2;
        private TTextBox m_textAreaSize;

        /// <summary>
        /// Offset factor presets, in the same order as the combo entries built by
        /// GenerateOffsetFactorDefaults. The last entry also serves as the fallback selection
        /// whenever the typed offset factor matches no preset.
        /// </summary>
        private float[] m_fOffsetFactorDefaultValues =
        {
            (float)1.4,
            (float)1.8,
            (float)1.7,
            (float)1.2,
            (float)3.5,
            (float)1,
        };

        /// <summary>
        /// Raised at the end of a successful SaveData with the saved record's SystemID.
        /// </summary>
        public event SystemFinishedEventHandler finished;
        /// <summary>
        /// Combo key ("1.80" style) last copied into or matched from OffsetFactor.
        /// UpdateOffsetFactor compares against it to tell a new combo choice from a typed value.
        /// </summary>
        private string m_strlastSelectedOffsetFactorDefault;
        /// <summary>
        /// Set only after a successful save, so that IsDirty returns false from then on.
        /// </summary>
        private Boolean m_bFinished;
        /// <summary>
        /// Copy of config.ShowOffsetFactor. When false, IsCrossSectionDataValid ignores the
        /// OffsetFactor field and checks the last preset instead.
        /// </summary>
        private Boolean m_bHasOffsetFactor;

        private TButtonX m_buttonApply;
        private TButtonX m_buttonCopyFrom;

        /// <summary>
        /// Display units chosen from the config preferences in the constructor. Conversions to and
        /// from ISO units go through UnitConv with these.
        /// </summary>
        private UnitConversion.Units m_unitsTemp;
        private UnitConversion.Units m_unitsLength;
        private UnitConversion.Units m_unitsArea;
        private UnitConversion.Units m_unitsPressure;
        private UnitConversion.Units m_unitsAltitude;
        private UnitConversion.Units m_unitsRefrigerant;
        private UnitConversion.Units m_unitsOilAmount;

        /// <summary>
        /// Cross-section dimension limits in ISO length units. Area uses fMaxDimArea as its upper
        /// limit and fMinDim as its lower one. Every box is checked after conversion.
        /// </summary>
        private float fMinDim;
        private float fMaxDim = (float)99.99;
        private float fMaxDimArea = (float)99.9999;
        private float fDefDim;
        private float fDefAreaDim;

        /// <summary>
        /// Pitot factor limits and default are unitless and are never converted.
        /// </summary>
        private float fMinPitotFactor = (float)0.01;
        private float fMaxPitotFactor = (float)2.0;
        private float fDefPitotFactor = (float)1.0;

        /// <summary>
        /// Offset factor limits. They apply to the typed value whether it came from a preset or
        /// from free input.
        /// </summary>
        private float fMinOffsetFactor = (float)0.0;
        private float fMaxOffsetFactor = (float)10.0;
        private float fDefOffsetFactor = (float)1.0;

        /// <summary>
        /// Ambient temperature limits in ISO units. They are converted for the Limit label and
        /// compared after UserToISO on save.
        /// </summary>
        private float fMinTempAmbAir = (float)-50.0;
        private float fMaxTempAmbAir = (float)999.9;
        private float fDefTempAmbAir = (float)20.0;

        /// <summary>
        /// Humidity is a plain percentage and is never converted.
        /// </summary>
        private float fMinHumAmbAir = (float)0.0;
        private float fMaxHumAmbAir = (float)100.0;
        private float fDefHumAmbAir = (float)80.0;

        /// <summary>
        /// Dew point limits in ISO temperature units, handled like the ambient temperature.
        /// </summary>
        private float fMinDewpAmbAir = (float)0.0;
        private float fMaxDewpAmbAir = (float)100.0;
        private float fDefDewpAmbAir = (float)20.0;

        /// <summary>
        /// Absolute pressure limits in ISO pressure units. Both SetAbsolutePressure and the
        /// LimitAbsPressure label use them.
        /// </summary>
        private float fMinAbsPressure = (float)590;
        private float fMaxAbsPressure = (float)1100;
        #endregion Member

        #region Constructors
        /// <summary>
        /// In update mode systemFieldList must already hold the stored record, including SystemID.
        /// In insert mode it gets the customer address and default values added here. The
        /// constructor also adds unit names and limit texts and rewrites converted values in this
        /// list before filling every mask from it.
        /// </summary>
        public SystemMask(ResourceManager rm, ProgramType programType, Boolean fUpdate, DalmeRex.Database database, FieldList systemFieldList, string actualCustomerID, TButtonX buttonApply, TButtonX buttonCopyFrom)
        {
            m_rm = rm;
            m_programType = programType;
            m_fUpdate = fUpdate;
            m_database = database;
            m_bFinished = false;
            m_strActualCustomerID = actualCustomerID;
            m_buttonApply = buttonApply;
            m_buttonCopyFrom = buttonCopyFrom;

            // The handler is attached to the caller's Copy From button. Each SystemMask instance
            // built on the same button therefore adds its own subscription.
            m_buttonCopyFrom.Click += new EventHandler(OnButtonCopyFromClicked);

            m_arrayTabPages = new List<TabPageSystem>();

            // Read before any tab is built because the compliance tabs are constructed with this
            // ID. Update mode reads it again later, and insert mode blanks it.
            m_strActualSystemID = systemFieldList.GetField("SystemID");

            AutoScroll = true;
            BackColor = Color.Transparent;

            // One Config instance supplies the unit preferences below and the switches for
            // optional lines and tabs (offset factor, compliance, data sheet, numeric system IDs).
            Config config = new Config(m_database);
            m_bHasOffsetFactor = config.ShowOffsetFactor;

            // Each preference is a code string. Any code other than the listed ones falls to the
            // last branch, so a missing or unknown temperature code gives TemperatureC.
            String strTemp = config.PreferedTemperature;
            if (strTemp == "1")
            {
                m_unitsTemp = UnitConversion.Units.TemperatureF;
            }
            else
            {
                m_unitsTemp = UnitConversion.Units.TemperatureC;
            }

            String strAltitude = config.PreferedAltitude;
            if (strAltitude == "1")
            {
                m_unitsAltitude = UnitConversion.Units.AltitudeFt;
            }
            else
            {
                m_unitsAltitude = UnitConversion.Units.AltitudeM;
            }

            String strRefrigerant = config.PreferedRefrigerant;
            // Pound is the default. Codes "1", "2" and "3" each override it through separate ifs,
            // and a code matches at most one of them.
            m_unitsRefrigerant = UnitConversion.Units.KoolRefrigerantPound;
            if (strRefrigerant == "1")
            {
                m_unitsRefrigerant = UnitConversion.Units.KoolRefrigerantKilogram;
            }
            if (strRefrigerant == "2")
            {
                m_unitsRefrigerant = UnitConversion.Units.KoolRefrigerantOunces;
            }
            if (strRefrigerant == "3")
            {
                m_unitsRefrigerant = UnitConversion.Units.KoolRefrigerantGram;
            }

            String strOilAmount = config.PreferedOilAmount;
            if (strOilAmount == "1")
            {
                m_unitsOilAmount = UnitConversion.Units.KoolOilAmount;
            }
            else
            {
                m_unitsOilAmount = UnitConversion.Units.KoolOilAmountPound;
            }

            // Length and area units are chosen as a pair so the dimension boxes and the area box
            // use matching systems. Code "1" pairs LengthIN with AreaYD, code "2" pairs the inch
            // units, and anything else gives millimetres and square centimetres.
            String strLength = config.PreferedLength;
            if (strLength == "1")
            {
                m_unitsLength = UnitConversion.Units.LengthIN;
                m_unitsArea = UnitConversion.Units.AreaYD;
            }
            else if (strLength == "2")
            {
                m_unitsLength = UnitConversion.Units.LengthInch;
                m_unitsArea = UnitConversion.Units.AreaInch;
            }
            else
            {
                m_unitsLength = UnitConversion.Units.LengthMM;
                m_unitsArea = UnitConversion.Units.AreaCM;
            }

            // Codes "1" to "7" select a pressure unit and anything else gives kPa. This unit
            // serves the absolute pressure lines and both cooling device pressure limits.
            String strPressure = config.PreferedPressure;
            if (strPressure == "1")
            {
                m_unitsPressure = UnitConversion.Units.PressureHPa;
            }
            else if (strPressure == "2")
            {
                m_unitsPressure = UnitConversion.Units.PressureMBar;
            }
            else if (strPressure == "3")
            {
                m_unitsPressure = UnitConversion.Units.PressureOzPerSqIn;
            }
            else if (strPressure == "4")
            {
                m_unitsPressure = UnitConversion.Units.PressurePsi;
            }
            else if (strPressure == "5")
            {
                m_unitsPressure = UnitConversion.Units.PressureHg;
            }
            else if (strPressure == "6")
            {
                m_unitsPressure = UnitConversion.Units.PressureHgInch;
            }
            else if (strPressure == "7")
            {
                m_unitsPressure = UnitConversion.Units.PressureAtm;
            }
            else
            {
                m_unitsPressure = UnitConversion.Units.PressureKPa;
            }

            // The tab control starts hidden. All pages are added below, and it is shown once the
            // layout is complete.
            CreateTabControl();

            m_tabPageLocation = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Location.Text");
            m_tabPageLocation.AutoScroll = true;

            m_infoLocation = new TInfoBox();
            // The flow program shows a different character hint on the Location tab.
            if (m_programType == ProgramType.PRFLOW)
            {
                m_infoLocation.Text = Localize.GetText(m_rm, "Info.CharactersEE.Text");
            }
            else
            {
                m_infoLocation.Text = Localize.GetText(m_rm, "Info.Characters.Text");
            }
            m_tabPageLocation.Controls.Add(m_infoLocation);

            m_entryMaskLocation = new TEntryMask();
            m_entryMaskLocation.Location = new Point(10, 10);
            m_tabPageLocation.Controls.Add(m_entryMaskLocation);

            // Editing always accepts alphanumeric IDs. For a new record, config.IsSystemIDNumeric
            // decides whether only digits may be typed.
            TEntryMaskFilter filterSysId;
            if (fUpdate)
            {
                filterSysId = TEntryMaskFilter.ALPHA_NUMERIC;
            }
            else
            {
                if (config.IsSystemIDNumeric)
                {
                    filterSysId = TEntryMaskFilter.NUMERIC;
                }
                else
                {
                    filterSysId = TEntryMaskFilter.ALPHA_NUMERIC;
                }
            }

            // For flow, Identifier is the only ID line on this tab. Other programs get
            // SystemIDShown with a 20-character limit and the filter chosen above, followed by an
            // Identifier line.
            if (m_programType == ProgramType.PRFLOW)
            {
                m_entryMaskLocation.AddLineText(Localize.GetText(m_rm, "Label.Identifier.Text"),
                                                "Identifier", 200, 255, TEntryMaskFilter.UNPRINTABLE_ASCII, true);
            }
            else
            {
                m_entryMaskLocation.AddLineText(Localize.GetText(m_rm, "Label.SystemID.Text"),
                                                "SystemIDShown", 200, 20, filterSysId, true);
                m_entryMaskLocation.AddLineText(Localize.GetText(m_rm, "Label.Identifier.Text"),
                                                "Identifier", 200, 255);
            }

            // The checkbox is tied to the eight address fields listed in the array. When its value
            // is "1", UseOwnerAddressIfNeeded replaces those fields with the customer's data at
            // save time.
            m_entryMaskLocation.AddLineCheckBox(Localize.GetText(m_rm, m_programType == ProgramType.PRFLOW ? "Label.PlantAddress.Text" : "Label.OwnerAddress.Text"),
                "OwnerAddress",
                200, new String[] { "Street", "ZIPCode", "City", "ContactPerson", "Phone", "Mobile", "Fax", "EMail" }, true);

            m_entryMaskLocation.AddLineText(m_rm.GetString("Label.Street.Text"),
                "Street", 200, 64);
            // Only the order of the two inputs changes. Both branches bind the same field names
            // ZIPCode and City.
            if (Address.IsZIPBeforeCity())
            {
                m_entryMaskLocation.AddLineText2(m_rm.GetString("Label.ZIPCity.Text"),
                                        "ZIPCode", 50, 10, TEntryMaskFilter.UNPRINTABLE_ASCII, false,
                                        "City", 150, 64, TEntryMaskFilter.UNPRINTABLE_ASCII, false);
            }
            else
            {
                m_entryMaskLocation.AddLineText2(m_rm.GetString("Label.CityZIP.Text"),
                                        "City", 150, 64, TEntryMaskFilter.UNPRINTABLE_ASCII, false,
                                        "ZIPCode", 50, 10, TEntryMaskFilter.UNPRINTABLE_ASCII, false);
            }
            m_entryMaskLocation.AddLineText(m_rm.GetString("Label.ContactPerson.Text"),
                   "ContactPerson", 200, 64);
            m_entryMaskLocation.AddLineText(m_rm.GetString("Label.Phone.Text"),
                    "Phone", 200, 64, TEntryMaskFilter.PHONE, false);
            m_entryMaskLocation.AddLineText(m_rm.GetString("Label.Mobile.Text"),
                    "Mobile", 200, 64, TEntryMaskFilter.PHONE, false);
            m_entryMaskLocation.AddLineText(m_rm.GetString("Label.Fax.Text"),
                    "Fax", 200, 64, TEntryMaskFilter.PHONE, false);
            m_entryMaskLocation.AddLineText(m_rm.GetString("Label.EMail.Text"),
                    "EMail", 200, 64, TEntryMaskFilter.EMAIL, false);
            m_entryMaskLocation.AddLineMulti(m_rm.GetString("Label.Remark.Text"),
                    "Remark", 200, 255, 60);
            // These two lines exist only with compliance tests enabled. Otherwise those fields are
            // never read from this mask.
            if (config.HasComplianceTest)
            {
                m_entryMaskLocation.AddLineText(m_rm.GetString("Label.Compliance.SicNaics.Text"),
                    "ComplSicNaics", 200, 64);
                m_entryMaskLocation.AddLineText(m_rm.GetString("Label.Compliance.Description.Text"),
                    "ComplDescription", 200, 64);
            }

            m_tabPageInstallation = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Installation.Text");
            // The cooling device program hides this tab because GetFieldListFromEntryMasks reads
            // the cooling device mask instead.
            m_tabPageInstallation.Tab.Visible = (m_programType != ProgramType.PRCOOLINGDEVICE);

            m_arrayTabPages.Clear();

            // Each compliance page is added to the tab control before Init runs. All except the
            // tester page route ValuesChanged into OnTextChanged, so edits there enable Apply.
            if (m_programType == ProgramType.PRFLOW && config.HasComplianceTest)
            {
                m_complianceEquipmentDataTab = new ComplianceTabEquipmentData(database, m_rm, m_programType, m_strActualSystemID);
                m_tabControl.Tabs.Add(m_complianceEquipmentDataTab);
                m_complianceEquipmentDataTab.Init();
                m_complianceEquipmentDataTab.ValuesChanged += new EventHandler(OnTextChanged);
                m_arrayTabPages.Add(m_complianceEquipmentDataTab);

                m_complianceTesterTab = new ComplianceThirdPartyTesterMask(m_rm, m_programType, database, ref systemFieldList, m_buttonApply);
                m_complianceTesterTab.Text = Localize.GetText(m_rm, "Tab.Compliance.3rdPartyTester.Text");
                m_tabControl.Tabs.Add(m_complianceTesterTab);
                m_complianceTesterTab.Init();
                m_arrayTabPages.Add(m_complianceTesterTab);

                m_complianceTestDataTab = new ComplianceTabPageTestData(database, m_rm, m_programType, m_strActualSystemID);
                m_tabControl.Tabs.Add(m_complianceTestDataTab);
                m_complianceTestDataTab.Init();
                m_complianceTestDataTab.ValuesChanged += new EventHandler(OnTextChanged);
                m_arrayTabPages.Add(m_complianceTestDataTab);

                m_complianceFuelTab = new ComplianceTabFuelData(database, m_rm, m_programType, m_strActualSystemID);
                m_tabControl.Tabs.Add(m_complianceFuelTab);
                m_complianceFuelTab.Init();
                m_arrayTabPages.Add(m_complianceFuelTab);
                // The fuel page is seeded once with the equipment page's current type. Later
                // changes reach it through OnTextChanged and UpdateEquipmentTypeAndSiteRatedFuel.
                m_complianceFuelTab.SetEquipmentType(
                    m_complianceEquipmentDataTab.GetEquipmentTypeString(),
                    m_complianceEquipmentDataTab.GetEquipmentType()
                    );
                m_complianceFuelTab.ValuesChanged += new EventHandler(OnTextChanged);
            }

            // Fuel choices for the FurnaceFuel combo on the installation tab.
            string[] arFuels = DefaultFuels.GetAny(config, m_rm);

            // Localized pipe volume and pipe type choices. Only the burner-only combos below use
            // them.
            string[] arPipeVolume = { Localize.GetText(m_rm, "PipelineVolume.100L"), Localize.GetText(m_rm, "PipelineVolume.200L"), Localize.GetText(m_rm, "PipelineVolume.300L"), Localize.GetText(m_rm, "PipelineVolume.400L"), Localize.GetText(m_rm, "PipelineVolume.500L"), Localize.GetText(m_rm, "PipelineVolume.50L"), Localize.GetText(m_rm, "PipelineVolume.Above500L") };
            string[] arPipeType = { Localize.GetText(m_rm, "PipelineType.Anschluss"), Localize.GetText(m_rm, "PipelineType.Steig"), Localize.GetText(m_rm, "PipelineType.Verbrauch"), Localize.GetText(m_rm, "PipelineType.Verteil") };

            m_entryMaskInstallation = new TEntryMask();
            m_entryMaskInstallation.Location = new Point(10, 10);
            m_tabPageInstallation.Controls.Add(m_entryMaskInstallation);

            m_entryMaskInstallation.AddLineText(m_rm.GetString("Label.TelltaleNumber.Text"),
                                                "TelltaleNumber", 200, 255);
            m_entryMaskInstallation.AddLineText(m_rm.GetString("Label.FactoryNumber.Text"),
                                                "FactoryNumber", 200, 255);
            m_entryMaskInstallation.AddLineCombo(Localize.GetText(m_rm, "Label.FurnaceFuel.Text"),
                                                 "FurnaceFuel", 200, 255, arFuels, true);

            // These lines appear for the burner program only. Its AbsPressure line shares its
            // field name with the Flow tab's line, but burner saves read only this mask and flow
            // saves read only the cross data mask.
            if (m_programType == ProgramType.PRBURNER)
            {
                m_entryMaskInstallation.AddLineText(m_rm.GetString("Label.NozzleSize.Text"),
                                                    "NozzleSize", 200, 255);
                m_entryMaskInstallation.AddLineText(m_rm.GetString("Label.SprayAngle.Text"),
                                                    "SprayAngle", 200, 255);
                m_entryMaskInstallation.AddLineText(m_rm.GetString("Label.OilPressure.Text"),
                                                    "OilPressure", 200, 255);
                m_entryMaskInstallation.AddLineCombo(m_rm.GetString("Label.PipeType.Text"),
                                                     "PipeType", 200, 255, arPipeType, true);
                m_entryMaskInstallation.AddLineCombo(m_rm.GetString("Label.PipeVolume.Text"),
                                                     "PipeVolume", 200, 255, arPipeVolume, true);
                m_entryMaskInstallation.AddLineText(m_rm.GetString("Label.OperatingPressure.Text"),
                                                    "OperatingPressure", 200, 255);
                m_entryMaskInstallation.AddLineTextLabel(m_rm.GetString("Label.AbsPressure.Text"),
                                                    "AbsPressure", 60, 20, TEntryMaskFilter.NUMERIC, false,
                                                    "LimitAbsPressure", 200);
            }

            // Up to ten optional lines come from config keys "System.Special01" to
            // "System.Special10". A non-empty value becomes the caption of field "Special01" and
            // so on. If the matching "...List" key is empty, the line is free text. Otherwise it
            // is split at '$', so "A$B$C" gives a combo with three entries.
            for (int i = 0; i < 10; i++)
            {
                String s = (i + 1).ToString().PadLeft(2, '0');
                String special = config.getValue("System.Special" + s, "");
                if (special.Length != 0)
                {
                    String special1 = config.getValueLong("System.Special" + s + "List", "");
                    if (special1.Length == 0)
                    {
                        m_entryMaskInstallation.AddLineText(special, "Special" + s, 200, 255);
                    }
                    else
                    {
                        String[] aSpecial = special1.Split(new Char[] { '$' });
                        m_entryMaskInstallation.AddLineCombo(special, "Special" + s, 200, 255,
                                                             aSpecial, true);
                    }
                }
            }

            // Only the cooling device program loads the refrigerant list from the database. Other
            // programs get a one-entry list and a hidden tab.
            string[] refrigerantTypes = { "unknown" };
            m_tabPageCoolingDevice = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.CoolingDevice.Text");
            if (m_programType == ProgramType.PRCOOLINGDEVICE)
            {
                Refrigerants refrigerants = new Refrigerants(m_database);
                refrigerantTypes = refrigerants.GetAllKnownRefrigerants();
            }
            else
            {
                m_tabPageCoolingDevice.Tab.Visible = false;
            }

            m_entryMaskCoolingDevice = new TEntryMask();
            m_entryMaskCoolingDevice.Location = new Point(10, 10);
            m_tabPageCoolingDevice.Controls.Add(m_entryMaskCoolingDevice);

            m_entryMaskCoolingDevice.AddLineText(m_rm.GetString("Label.BoilerManufacturer.Text"),
                                                 "BoilerManufacturer", 200, 255);
            m_entryMaskCoolingDevice.AddLineText(m_rm.GetString("Label.BoilerType.Text"),
                                                 "BoilerType", 200, 255);
            // The serial number is bound to TelltaleNumber, the same field name as the
            // installation mask's line. Cooling device saves read only this mask, so no clash
            // arises there.
            m_entryMaskCoolingDevice.AddLineText(m_rm.GetString("Label.SerialNumber.Text"),
                                                 "TelltaleNumber", 200, 255);
            // Year inputs are limited to 1900 to 2100 by the up-down control. IsBoilerYearValid
            // additionally rejects years after the current one.
            m_entryMaskCoolingDevice.AddLineNumericUpDown(m_rm.GetString("Label.BoilerYear.Text"),
                                                          "BoilerYear", 100, 1900, 2100);
            m_entryMaskCoolingDevice.AddLineCombo(m_rm.GetString("Label.Refrigerant.Text"),
                                                  "Refrigerant", 100, 255, refrigerantTypes, true);
            // Each value line carries a label bound to a *Unit field. The constructor fills those
            // fields with the unit names of the chosen preferences.
            m_entryMaskCoolingDevice.AddLineTextLabel(m_rm.GetString("Label.FillupRefrigerant.Text"),
                                                       "FillupRefrigerant", 100, 255,
                                                       TEntryMaskFilter.FLOAT, false, "RefrigerantUnit", 100);
            m_entryMaskCoolingDevice.AddLineTextLabel(m_rm.GetString("Label.FillupOil.Text"),
                                                       "FillupOil", 100, 255,
                                                       TEntryMaskFilter.FLOAT, false, "OilAmountUnit", 100);
            m_entryMaskCoolingDevice.AddLineTextLabel(m_rm.GetString("Label.MaxPressLow.Text"),
                                                       "MaxPressLow", 100, 255,
                                                       TEntryMaskFilter.FLOAT, false, "PressureUnit", 100);
            m_entryMaskCoolingDevice.AddLineTextLabel(m_rm.GetString("Label.MaxPressHigh.Text"),
                                                       "MaxPressHigh", 100, 255,
                                                       TEntryMaskFilter.FLOAT, false, "PressureUnit", 100);
            m_entryMaskCoolingDevice.AddLineTextLabel(m_rm.GetString("Label.Altitude.Text"),
                                                       "Altitude", 100, 255,
                                                       TEntryMaskFilter.FLOAT, true, "AltitudeUnit", 100);

            m_tabPageBoiler = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Boiler.Text");
            // The boiler and furnace tabs are shown only for the burner and heating system
            // programs, which are also the only ones whose saves read these masks.
            m_tabPageBoiler.Tab.Visible = (m_programType == ProgramType.PRBURNER || m_programType == ProgramType.PRHEATINGSYSTEM);

            m_entryMaskBoiler = new TEntryMask();
            m_entryMaskBoiler.Location = new Point(10, 10);
            m_tabPageBoiler.Controls.Add(m_entryMaskBoiler);

            // Key and display text are the same for each power unit. The one list serves both the
            // boiler and the furnace combo, and an empty stored unit is replaced by "kW" further
            // down.
            FieldList powerUnit = new FieldList();
            powerUnit.AddField("kW", "kW");
            powerUnit.AddField("l/h", "l/h");
            powerUnit.AddField("kg/h", "kg/h");
            powerUnit.AddField("m³/h", "m³/h");
            powerUnit.AddField("kcal", "kcal");

            m_entryMaskBoiler.AddLineText(m_rm.GetString("Label.BoilerManufacturer.Text"),
                                          "BoilerManufacturer", 200, 255);
            m_entryMaskBoiler.AddLineText(m_rm.GetString("Label.BoilerType.Text"),
                                          "BoilerType", 200, 255);
            // Power is entered as free text. SaveData moves it into BoilerPowerText and stores "0"
            // in BoilerPower.
            m_entryMaskBoiler.AddLineTextCombo(Localize.GetText(m_rm, "Label.BoilerPower.Text"),
                                               "BoilerPower", 200, 255, TEntryMaskFilter.UNPRINTABLE_ASCII, false,
                                               "BoilerPowerUnit", 100, 255, powerUnit);
            m_entryMaskBoiler.AddLineNumericUpDown(m_rm.GetString("Label.BoilerYear.Text"),
                                                          "BoilerYear", 200, 1900, 2100);

            m_tabPageFurnace = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Furnace.Text");
            m_tabPageFurnace.Tab.Visible = (m_programType == ProgramType.PRBURNER || m_programType == ProgramType.PRHEATINGSYSTEM);

            m_entryMaskFurnace = new TEntryMask();
            m_entryMaskFurnace.Location = new Point(10, 10);
            m_tabPageFurnace.Controls.Add(m_entryMaskFurnace);

            m_entryMaskFurnace.AddLineText(Localize.GetText(m_rm, "Label.FurnaceManufacturer.Text"),
                                           "FurnaceManufacturer", 200, 255);
            m_entryMaskFurnace.AddLineText(Localize.GetText(m_rm, "Label.FurnaceType.Text"),
                                           "FurnaceType", 200, 255);
            m_entryMaskFurnace.AddLineTextCombo(Localize.GetText(m_rm, "Label.FurnacePower.Text"),
                                                "FurnacePower", 200, 255, TEntryMaskFilter.UNPRINTABLE_ASCII, false,
                                                "FurnacePowerUnit", 100, 255, powerUnit);
            m_entryMaskFurnace.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.FurnaceYear.Text"),
                                                          "FurnaceYear", 200, 1900, 2100);
            m_entryMaskFurnace.AddLineText(Localize.GetText(m_rm, "Label.FurnaceSerialNumber.Text"),
                                            "FurnaceSerialNumber", 200, 255);
            m_entryMaskFurnace.AddLineText(Localize.GetText(m_rm, "Label.FurnaceOrderNumber.Text"),
                                           "FurnaceOrderNumber", 200, 255);

            m_tabPageMaintenance = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Maintenance.Text");
            // The Maintenance tab is always hidden. Its mask is still filled and checked by
            // AreEntryMasksValid, but GetFieldListFromEntryMasks does not read it for any program.
            m_tabPageMaintenance.Tab.Visible = false;

            m_entryMaskMaintenance = new TEntryMask();
            m_entryMaskMaintenance.Location = new Point(10, 10);
            m_tabPageMaintenance.Controls.Add(m_entryMaskMaintenance);

            m_entryMaskMaintenance.AddLineDate(m_rm.GetString("Label.InstallDate.Text"),
                                               "InstallDate", 200);
            // Months field with a range of 0 to 120. New records start at "12".
            m_entryMaskMaintenance.AddLineNumericUpDown(m_rm.GetString("Label.MaintenanceInterval.Text"),
                                                          "MaintenanceInterval", 200, 0, 120);
            m_entryMaskMaintenance.AddLineDate(m_rm.GetString("Label.LastMaintenance.Text"),
                                               "LastMaintenance", 200);
            m_entryMaskMaintenance.AddLineDate(m_rm.GetString("Label.NextMaintenance.Text"),
                                               "NextMaintenance", 200);

            m_tabPageFlow = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Flow.Text");
            m_tabPageFlow.Tab.Visible = (m_programType == ProgramType.PRFLOW);
            m_tabPageFlow.AutoScroll = true;

            // The four radios are first stacked at fixed tops. They are realigned to their text
            // boxes once those boxes are placed.
            m_radioCircle = new TRadioButton();
            m_radioCircle.Text = Localize.GetText(m_rm, "Label.Circle.Text");
            m_radioCircle.Width = 100;
            m_radioCircle.Left = 10;
            m_radioCircle.Top = 10;
            m_radioCircle.CheckedChanged += new System.EventHandler(OnRadioCircleChecked);
            m_tabPageFlow.Controls.Add(m_radioCircle);
            m_radioSquare = new TRadioButton();
            m_radioSquare.Text = Localize.GetText(m_rm, "Label.Square.Text");
            m_radioSquare.Width = 100;
            m_radioSquare.Left = 10;
            m_radioSquare.Top = 40;
            m_radioSquare.CheckedChanged += new System.EventHandler(OnRadioSquareChecked);
            m_tabPageFlow.Controls.Add(m_radioSquare);
            m_radioRectangle = new TRadioButton();
            m_radioRectangle.Text = Localize.GetText(m_rm, "Label.Rectangle.Text");
            m_radioRectangle.Width = 100;
            m_radioRectangle.Left = 10;
            m_radioRectangle.Top = 70;
            m_radioRectangle.CheckedChanged += new System.EventHandler(OnRadioRectangleChecked);
            m_tabPageFlow.Controls.Add(m_radioRectangle);
            m_radioArea = new TRadioButton();
            m_radioArea.Text = Localize.GetText(m_rm, "Label.Area.Text");
            m_radioArea.Width = 100;
            m_radioArea.Left = 10;
            m_radioArea.Top = 100;
            m_radioArea.CheckedChanged += new System.EventHandler(OnRadioAreaChecked);
            m_tabPageFlow.Controls.Add(m_radioArea);

            // All captions start just right of the circle radio. The checks below find the widest
            // caption so that every text box starts in one column.
            TLabel lDia = new TLabel(Localize.GetText(m_rm, "Label.Diameter.Text"), m_radioCircle.Right + 1, 10);
            m_tabPageFlow.Controls.Add(lDia);
            TLabel lBor = new TLabel(Localize.GetText(m_rm, "Label.Border.Text"), m_radioCircle.Right + 1, 30);
            m_tabPageFlow.Controls.Add(lBor);
            TLabel lBor1 = new TLabel(Localize.GetText(m_rm, "Label.Border.Text") + " 1", m_radioCircle.Right + 1, 50);
            m_tabPageFlow.Controls.Add(lBor1);
            TLabel lBor2 = new TLabel(Localize.GetText(m_rm, "Label.Border.Text") + " 2", m_radioCircle.Right + 1, 70);
            m_tabPageFlow.Controls.Add(lBor2);
            TLabel lAre = new TLabel(Localize.GetText(m_rm, "Label.AreaSize.Text"), m_radioCircle.Right + 1, 90);
            m_tabPageFlow.Controls.Add(lAre);
            // Takes the largest Right of the five labels. With Rights of 150, 160, 170, 170 and
            // 140, x becomes 170 and then 175 after the 5-pixel gap.
            int x = lDia.Right;
            if (lBor.Right > x)
            {
                x = lBor.Right;
            }
            if (lBor1.Right > x)
            {
                x = lBor1.Right;
            }
            if (lBor2.Right > x)
            {
                x = lBor2.Right;
            }
            if (lAre.Right > x)
            {
                x = lAre.Right;
            }
            x += 5;

            // Boxes start with the default dimension converted to the user unit (F2 for lengths,
            // F4 for area). In update mode SetCrossSectionDataOnUI overwrites the box of the
            // stored shape.
            m_textDiameter = new TTextBox();
            m_textDiameter.Text = UnitConv.ISOToUser(fDefDim, m_unitsLength).ToString("F2");
            m_textDiameter.Top = 10;
            m_textDiameter.Left = x;
            m_textDiameter.Width = 60;
            m_tabPageFlow.Controls.Add(m_textDiameter);
            m_textBorder = new TTextBox();
            m_textBorder.Text = UnitConv.ISOToUser(fDefDim, m_unitsLength).ToString("F2");
            // Each box sits 4 pixels below the previous one, so its Top depends on the box above
            // having been placed first.
            m_textBorder.Top = m_textDiameter.Bottom + 4;
            m_textBorder.Left = x;
            m_textBorder.Width = 60;
            m_tabPageFlow.Controls.Add(m_textBorder);
            m_textBorder1 = new TTextBox();
            m_textBorder1.Text = UnitConv.ISOToUser(fDefDim, m_unitsLength).ToString("F2");
            m_textBorder1.Top = m_textBorder.Bottom + 4;
            m_textBorder1.Left = x;
            m_textBorder1.Width = 60;
            m_tabPageFlow.Controls.Add(m_textBorder1);
            m_textBorder2 = new TTextBox();
            m_textBorder2.Text = UnitConv.ISOToUser(fDefDim, m_unitsLength).ToString("F2");
            m_textBorder2.Top = m_textBorder1.Bottom + 4;
            m_textBorder2.Left = x;
            m_textBorder2.Width = 60;
            m_tabPageFlow.Controls.Add(m_textBorder2);
            m_textAreaSize = new TTextBox();
            m_textAreaSize.Text = UnitConv.ISOToUser(fDefAreaDim, m_unitsArea).ToString("F4");
            m_textAreaSize.Top = m_textBorder2.Bottom + 4;
            m_textAreaSize.Left = x;
            m_textAreaSize.Width = 60;
            m_tabPageFlow.Controls.Add(m_textAreaSize);

            // Radios move to their box's row. Square aligns with Border and Rectangle with
            // Border1, while Border2 sits under Rectangle without a radio of its own. Captions
            // drop 4 pixels so their text lines up with the box text.
            m_radioCircle.Top = m_textDiameter.Top;
            m_radioSquare.Top = m_textBorder.Top;
            m_radioRectangle.Top = m_textBorder1.Top;
            m_radioArea.Top = m_textAreaSize.Top;
            lDia.Top = m_textDiameter.Top + 4;
            lBor.Top = m_textBorder.Top + 4;
            lBor1.Top = m_textBorder1.Top + 4;
            lBor2.Top = m_textBorder2.Top + 4;
            lAre.Top = m_textAreaSize.Top + 4;

            x = m_textDiameter.Right + 5;
            // The hint reads "unit (min ... max)" with both limits converted from ISO. The area
            // hint uses the area unit, four decimals and fMaxDimArea.
            String strHint = UnitConv.GetName(m_unitsLength) + " (" + UnitConv.ISOToUser(fMinDim, m_unitsLength).ToString("F2") + " ... " + UnitConv.ISOToUser(fMaxDim, m_unitsLength).ToString("F2") + ")";
            String strHintArea = UnitConv.GetName(m_unitsArea) + " (" + UnitConv.ISOToUser(fMinDim, m_unitsArea).ToString("F4") + " ... " + UnitConv.ISOToUser(fMaxDimArea, m_unitsArea).ToString("F4") + ")";
            TLabel lDiaHint = new TLabel(strHint, x, lDia.Top);
            m_tabPageFlow.Controls.Add(lDiaHint);
            TLabel lBorHint = new TLabel(strHint, x, lBor.Top);
            m_tabPageFlow.Controls.Add(lBorHint);
            TLabel lBor1Hint = new TLabel(strHint, x, lBor1.Top);
            m_tabPageFlow.Controls.Add(lBor1Hint);
            TLabel lBor2Hint = new TLabel(strHint, x, lBor2.Top);
            m_tabPageFlow.Controls.Add(lBor2Hint);
            TLabel lAreHint = new TLabel(strHintArea, x, lAre.Top);
            m_tabPageFlow.Controls.Add(lAreHint);

            // The mask is placed 30 pixels below the area box. Each line's Limit* label shows the
            // range text that the constructor adds to the field list.
            m_entryCrossData = new TEntryMask();
            m_entryCrossData.Left = 10;
            m_entryCrossData.Top = m_textAreaSize.Bottom + 30;
            m_entryCrossData.AddLineTextLabel(m_rm.GetString("Label.PitotFactor.Text"),
                                               "PitotFactor", 60, 20,
                                               TEntryMaskFilter.FLOAT, false,
                                               "LimitPitotFactor", 200);
            // The preset combo and its free value line exist only with ShowOffsetFactor. The combo
            // keys are the preset values formatted F2, so picking an entry writes a key such as
            // "1.80" into OffsetFactorDefault.
            if (config.ShowOffsetFactor)
            {
                m_entryCrossData.AddLineComboTranslate(m_rm.GetString("Label.OffsetFactor.Text"), "OffsetFactorDefault", 200, 200, GenerateOffsetFactorDefaults());
                m_entryCrossData.AddLineTextLabel("",
                                                   "OffsetFactor", 60, 20,
                                                   TEntryMaskFilter.FLOAT, false,
                                                   "LimitOffsetFactor", 200);
            }
            m_entryCrossData.AddLineTextLabel(m_rm.GetString("Label.TempAmbAir.Text"),
                                               "TempAmbAir", 60, 20,
                                               TEntryMaskFilter.FLOAT, false,
                                               "LimitTempAmbAir", 200);
            m_entryCrossData.AddLineTextLabel(m_rm.GetString("Label.HumAmbAir.Text"),
                                               "HumAmbAir", 60, 20,
                                               TEntryMaskFilter.FLOAT, false,
                                               "LimitHumAmbAir", 200);
            m_entryCrossData.AddLineTextLabel(m_rm.GetString("Label.DewpAmbAir.Text"),
                                               "DewpAmbAir", 60, 20,
                                               TEntryMaskFilter.FLOAT, false,
                                               "LimitDewpAmbAir", 200);
            m_entryCrossData.AddLineTextLabel(m_rm.GetString("Label.AbsPressure.Text"),
                                               "AbsPressure", 60, 20,
                                               TEntryMaskFilter.NUMERIC, false,
                                               "LimitAbsPressure", 200);
            m_tabPageFlow.Controls.Add(m_entryCrossData);

            m_infoFlow = new TInfoBox();
            m_infoFlow.Text = Localize.GetText(m_rm, "Info.Flow.Text");
            m_tabPageFlow.Controls.Add(m_infoFlow);

            // The optional data sheet page is added after any compliance pages, so it comes last
            // in m_arrayTabPages and receives Apply last.
            if (config.IsDataSheet)
            {
                TabPageDataSheet tabDataSheet = new TabPageDataSheet(m_database, m_rm, m_programType, systemFieldList.GetField("SystemID"));
                m_tabControl.Tabs.Add(tabDataSheet);
                tabDataSheet.Init();
                tabDataSheet.ValuesChanged += new EventHandler(OnTextChanged);
                m_arrayTabPages.Add(tabDataSheet);
            }

            // Update mode converts the stored ISO values in the list to user units and sets the
            // shape radio. This has to happen before the Fill calls below so the masks show
            // converted values.
            if (fUpdate)
            {
                m_strActualSystemID = systemFieldList.GetField("SystemID");
                SetCrossSectionDataOnUI(systemFieldList);
            }
            else
            {
                // A new record starts with the owner address flag set to "1" and the customer's
                // address copied in. The customer's AddName becomes ContactPerson.
                Customer customer = new Customer(m_database);
                FieldList customerFieldList = customer.GetCustomerDetails(m_strActualCustomerID, false);
                systemFieldList.AddField("OwnerAddress", "1");
                systemFieldList.AddField("Street", customerFieldList.GetField("Street"));
                systemFieldList.AddField("ZIPCode", customerFieldList.GetField("ZIPcode"));
                systemFieldList.AddField("City", customerFieldList.GetField("City"));
                systemFieldList.AddField("ContactPerson", customerFieldList.GetField("AddName"));
                systemFieldList.AddField("Phone", customerFieldList.GetField("Phone"));
                systemFieldList.AddField("Fax", customerFieldList.GetField("Fax"));
                systemFieldList.AddField("Mobile", customerFieldList.GetField("Mobile"));
                systemFieldList.AddField("Email", customerFieldList.GetField("Email"));
                // New records default both years to the current year and the maintenance interval
                // to 12.
                DateTime dt = DateTime.Now;
                Int32 iYear = dt.Year;
                String strYear = iYear.ToString();
                systemFieldList.AddField("BoilerYear", strYear);
                systemFieldList.AddField("FurnaceYear", strYear);
                systemFieldList.AddField("MaintenanceInterval", "12");

                // A new record has no SystemID yet. For the flow program StoreInDatabase assigns
                // one at insert.
                m_strActualSystemID = "";
                // Defaults are kept in ISO units and converted for display. Temperatures use F1
                // and pressure F0, so the fixed 920 shows as a whole number. Pitot, offset and
                // humidity are unitless and written as they are.
                systemFieldList.AddField("PitotFactor", fDefPitotFactor.ToString("F2"));
                systemFieldList.AddField("OffsetFactor", fDefOffsetFactor.ToString("F2"));
                systemFieldList.AddField("TempAmbAir", UnitConv.ISOToUser(fDefTempAmbAir, m_unitsTemp).ToString("F1"));
                systemFieldList.AddField("HumAmbAir", fDefHumAmbAir.ToString("F1"));
                systemFieldList.AddField("DewpAmbAir", UnitConv.ISOToUser(fDefDewpAmbAir, m_unitsTemp).ToString("F1"));
                systemFieldList.AddField("AbsPressure", UnitConv.ISOToUser((float)920, m_unitsPressure).ToString("F0"));
                systemFieldList.AddField("Altitude", "0");
                // Selecting the circle runs OnRadioCircleChecked, which leaves only the diameter
                // box enabled.
                m_radioCircle.Checked = true;
            }
            // Added in both modes. Pitot shows "(0.01 ... 2.00)", offset shows "(0.00 ... 10.00)"
            // and humidity "% (0.0 ... 100.0)". Temperatures and pressure show converted limits
            // prefixed with the unit name.
            systemFieldList.AddField("LimitPitotFactor", "(" + fMinPitotFactor.ToString("F2") + " ... " + fMaxPitotFactor.ToString("F2") + ")");
            systemFieldList.AddField("LimitOffsetFactor", "(" + fMinOffsetFactor.ToString("F2") + " ... " + fMaxOffsetFactor.ToString("F2") + ")");
            systemFieldList.AddField("LimitTempAmbAir", UnitConv.GetName(m_unitsTemp) + " (" + UnitConv.ISOToUser(fMinTempAmbAir, m_unitsTemp).ToString("F1") + " ... " + UnitConv.ISOToUser(fMaxTempAmbAir, m_unitsTemp).ToString("F1") + ")");
            systemFieldList.AddField("LimitHumAmbAir", "% (" + fMinHumAmbAir.ToString("F1") + " ... " + fMaxHumAmbAir.ToString("F1") + ")");
            systemFieldList.AddField("LimitDewpAmbAir", UnitConv.GetName(m_unitsTemp) + " (" + UnitConv.ISOToUser(fMinDewpAmbAir, m_unitsTemp).ToString("F1") + " ... " + UnitConv.ISOToUser(fMaxDewpAmbAir, m_unitsTemp).ToString("F1") + ")");
            systemFieldList.AddField("LimitAbsPressure", UnitConv.GetName(m_unitsPressure) + " (" + UnitConv.ISOToUser(fMinAbsPressure, m_unitsPressure).ToString("F0") + " ... " + UnitConv.ISOToUser(fMaxAbsPressure, m_unitsPressure).ToString("F0") + ")");

            // Unit names for the labels next to the cooling device values and the altitude.
            systemFieldList.AddField("AltitudeUnit", UnitConv.GetName(m_unitsAltitude));
            systemFieldList.AddField("RefrigerantUnit", UnitConv.GetName(m_unitsRefrigerant));
            systemFieldList.AddField("OilAmountUnit", UnitConv.GetName(m_unitsOilAmount));
            systemFieldList.AddField("PressureUnit", UnitConv.GetName(m_unitsPressure));

            // An empty stored power unit falls back to "kW" so the combo has a selection.
            if (systemFieldList.GetField("FurnacePowerUnit").Length == 0)
            {
                systemFieldList.SetField("FurnacePowerUnit", "kW");
            }
            if (systemFieldList.GetField("BoilerPowerUnit").Length == 0)
            {
                systemFieldList.SetField("BoilerPowerUnit", "kW");
            }
            // The typed power text lives in *PowerText because SaveData stores "0" in the power
            // columns. Copying it back here shows the user's original text in the power box.
            String strTemp1 = systemFieldList.GetField("FurnacePowerText");
            if (strTemp1.Length > 0)
            {
                systemFieldList.SetField("FurnacePower", strTemp1);
            }
            strTemp1 = systemFieldList.GetField("BoilerPowerText");
            if (strTemp1.Length > 0)
            {
                systemFieldList.SetField("BoilerPower", strTemp1);
            }

            // Every mask is filled from the same list, including masks on hidden tabs.
            m_entryMaskLocation.Fill(systemFieldList);
            m_entryMaskInstallation.Fill(systemFieldList);
            m_entryMaskCoolingDevice.Fill(systemFieldList);
            m_entryMaskBoiler.Fill(systemFieldList);
            m_entryMaskFurnace.Fill(systemFieldList);
            m_entryMaskMaintenance.Fill(systemFieldList);
            m_entryCrossData.Fill(systemFieldList);

            // Runs after the cross data mask is filled because it reads that mask and writes the
            // combo selection back into it.
            SetOffsetFactorDefault(systemFieldList);

            // Change handlers are attached only after all the programmatic filling above, so that
            // setup is not routed through OnTextChanged.
            m_entryMaskLocation.TextChanged += new EventHandler(OnTextChanged);
            m_entryMaskInstallation.TextChanged += new EventHandler(OnTextChanged);
            m_entryMaskCoolingDevice.TextChanged += new EventHandler(OnTextChanged);
            m_entryMaskBoiler.TextChanged += new EventHandler(OnTextChanged);
            m_entryMaskFurnace.TextChanged += new EventHandler(OnTextChanged);
            m_entryMaskMaintenance.TextChanged += new EventHandler(OnTextChanged);
            m_entryCrossData.TextChanged += new EventHandler(OnTextChanged);
            m_textDiameter.TextChanged += new EventHandler(OnTextChanged);
            m_textBorder.TextChanged += new EventHandler(OnTextChanged);
            m_textBorder1.TextChanged += new EventHandler(OnTextChanged);
            m_textBorder2.TextChanged += new EventHandler(OnTextChanged);
            m_textAreaSize.TextChanged += new EventHandler(OnTextChanged);
            // Each radio now has two CheckedChanged handlers: the one attached earlier that
            // enables its boxes, and this one that marks the form as edited.
            m_radioCircle.CheckedChanged += new EventHandler(OnTextChanged);
            m_radioSquare.CheckedChanged += new EventHandler(OnTextChanged);
            m_radioRectangle.CheckedChanged += new EventHandler(OnTextChanged);
            m_radioArea.CheckedChanged += new EventHandler(OnTextChanged);

            // Apply starts disabled when editing or when no SystemID was passed in. It starts
            // enabled only for a new record that arrives with a SystemID, which can then be saved
            // without any edit.
            if (fUpdate || systemFieldList.GetField("SystemID").Length == 0)
            {
                m_buttonApply.Enabled = false;
            }
            else
            {
                m_buttonApply.Enabled = true;
            }

            // Shown only after every page exists. OnResize then places the two info boxes against
            // the current sizes once.
            m_tabControl.Show();

            OnResize(EventArgs.Empty);

            // Attached last, so tab selection changes made during construction do not trigger a
            // layout pass.
            m_tabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.OnSelectedTabChanged);

            m_entryMaskLocation.Focus();
        }

        /// <summary>
        /// Converts the stored ISO values in systemFieldList to user units in place and selects the
        /// shape radio with its dimension box. The constructor calls it before the masks are
        /// filled, and Copy From calls it after filling.
        /// </summary>
        private void SetCrossSectionDataOnUI(FieldList systemFieldList)
        {
            String strCrossSectionType = systemFieldList.GetField("CrossSectionType");

            // Only the first call records the old SystemIDShown, so later calls such as Copy From
            // do not replace the value StoreInDatabase compares against.
            if (m_strSystemIdShownOld == null)
            {
                m_strSystemIdShownOld = systemFieldList.GetField("SystemIDShown");
            }

            float fDim = (float)0.5;
            float fDim2 = (float)0.5;
            float fTempAmbAir = (float)0.0;
            float fDewpAmbAir = (float)0.0;
            float fAbsPressure = (float)0.0;

            // These parse with the current culture. An empty field yields 0 for that value.
            float.TryParse(systemFieldList.GetField("CrossDimA"), out fDim);
            float.TryParse(systemFieldList.GetField("CrossDimB"), out fDim2);
            float.TryParse(systemFieldList.GetField("TempAmbAir"), out fTempAmbAir);
            float.TryParse(systemFieldList.GetField("DewpAmbAir"), out fDewpAmbAir);
            float.TryParse(systemFieldList.GetField("AbsPressure"), out fAbsPressure);

            // Shape codes: "1" is a square with its side in CrossDimA, "2" a rectangle with sides
            // A and B, and "3" an area in CrossDimA. Any other value, including empty, is treated
            // as a circle with its diameter in A. IsCrossSectionDataValid writes the same codes.
            if (strCrossSectionType == "1")
            {
                m_radioSquare.Checked = true;
                m_textBorder.Text = UnitConv.ISOToUser(fDim, m_unitsLength).ToString("F2");
            }
            else if (strCrossSectionType == "2")
            {
                m_radioRectangle.Checked = true;
                m_textBorder1.Text = UnitConv.ISOToUser(fDim, m_unitsLength).ToString("F2");
                m_textBorder2.Text = UnitConv.ISOToUser(fDim2, m_unitsLength).ToString("F2");
            }
            else if (strCrossSectionType == "3")
            {
                m_radioArea.Checked = true;
                m_textAreaSize.Text = UnitConv.ISOToUser(fDim, m_unitsArea).ToString("F4");
            }
            else
            {
                m_radioCircle.Checked = true;
                m_textDiameter.Text = UnitConv.ISOToUser(fDim, m_unitsLength).ToString("F2");
            }

            // Convert temperature and pressure
            systemFieldList.SetField("TempAmbAir", UnitConv.ISOToUser(fTempAmbAir, m_unitsTemp).ToString("F1"));
            // Temperatures are shown with one decimal in the user unit, for example an ISO value
            // of 20 becomes "20.0" when the unit is TemperatureC.
            systemFieldList.SetField("DewpAmbAir", UnitConv.ISOToUser(fDewpAmbAir, m_unitsTemp).ToString("F1"));
            // Zero or missing pressure is shown blank. SetAbsolutePressure then leaves a blank
            // pressure unchanged on save.
            if (fAbsPressure > 0)
            {
                systemFieldList.SetField("AbsPressure", UnitConv.ISOToUser(fAbsPressure, m_unitsPressure).ToString("F0"));
            }
            else
            {
                systemFieldList.SetField("AbsPressure", String.Empty);
            }

            float fAltitude = (float)0.0;
            try
            {
                // Altitude parses with the current culture, while the cooling device values below
                // parse with the invariant culture. Any parse failure leaves 0, which is then
                // shown converted.
                fAltitude = Convert.ToSingle(systemFieldList.GetField("Altitude"));
            }
            catch
            {
            }
            systemFieldList.SetField("Altitude", UnitConv.ISOToUser(fAltitude, m_unitsAltitude).ToString("F0"));

            float fFillupOil = (float)0.0;
            try
            {
                // Stored cooling values use '.' as decimal separator regardless of culture,
                // matching how SetKoolStuff writes them.
                fFillupOil = float.Parse(systemFieldList.GetField("FillupOil"), System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            catch
            {
            }
            systemFieldList.SetField("FillupOil", UnitConv.ISOToUser(fFillupOil, m_unitsOilAmount).ToString("F1"));

            float fFillupRefrigerant = (float)0.0;
            try
            {
                fFillupRefrigerant = float.Parse(systemFieldList.GetField("FillupRefrigerant"), System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            catch
            {
            }
            systemFieldList.SetField("FillupRefrigerant", UnitConv.ISOToUser(fFillupRefrigerant, m_unitsRefrigerant).ToString("F1"));

            float fMaxPressLow = (float)0.0;
            try
            {
                fMaxPressLow = float.Parse(systemFieldList.GetField("MaxPressLow"), System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            catch
            {
            }
            systemFieldList.SetField("MaxPressLow", UnitConv.ISOToUser(fMaxPressLow, m_unitsPressure).ToString("F1"));

            float fMaxPressHigh = (float)0.0;
            try
            {
                fMaxPressHigh = float.Parse(systemFieldList.GetField("MaxPressHigh"), System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            catch
            {
            }
            systemFieldList.SetField("MaxPressHigh", UnitConv.ISOToUser(fMaxPressHigh, m_unitsPressure).ToString("F1"));
        }


        /// <summary>
        /// Loads another system's details into this panel's masks as a template. Nothing is stored
        /// until SaveData.
        /// </summary>
        private void OnButtonCopyFromClicked(object sender, EventArgs e)
        {
            // The dialog is modal. Only an OK result continues.
            SearchLocationDialog dialog = new SearchLocationDialog(m_database, m_programType, false, SearchLocationType.SYSTEM, false);
            dialog.ShowDialog();
            if (dialog.DialogResult == DialogResult.OK)
            {
                // An enabled Apply button means unsaved edits, so only then does the user get the
                // question. If Apply is disabled, the copy proceeds without asking.
                Boolean fComplain = m_buttonApply.Enabled;
                string selectedSystemID = dialog.SelectedSystemID;
                DalmeRex.HeatingSystem heatingSystem = new DalmeRex.HeatingSystem(m_database);
                // Details are fetched before the question is asked, so the lookup happens even if
                // the user then declines.
                FieldList systemFieldList = heatingSystem.GetSystemDetails(selectedSystemID, false);

                if (!fComplain || Error.showQuestion(m_rm, 11078))
                {
                    // Identity and bookkeeping fields are removed so they are not copied from the
                    // chosen system into this record.
                    systemFieldList.RemoveField("SystemID");
                    systemFieldList.RemoveField("SystemIDShown");
                    systemFieldList.RemoveField("CustomerID");
                    systemFieldList.RemoveField("Identifier");
                    systemFieldList.RemoveField("LastChange");
                    systemFieldList.RemoveField("ReplikID");

                    // If the copied record's owner address flag is "1", its address is replaced by
                    // the current customer's.
                    UseOwnerAddressIfNeeded(ref systemFieldList);

                    m_entryMaskLocation.Fill(systemFieldList);
                    m_entryMaskInstallation.Fill(systemFieldList);
                    m_entryMaskCoolingDevice.Fill(systemFieldList);
                    m_entryMaskBoiler.Fill(systemFieldList);
                    m_entryMaskFurnace.Fill(systemFieldList);
                    m_entryMaskMaintenance.Fill(systemFieldList);
                    m_entryCrossData.Fill(systemFieldList);

                    // Updates the offset combo and, through SetCrossSectionDataOnUI, the shape
                    // radio, dimension box and converted values from the copied list.
                    SetOffsetFactorDefault(systemFieldList);
                    SetCrossSectionDataOnUI(systemFieldList);

                    // Every extra page receives the same copied list.
                    foreach (TabPageSystem tab in m_arrayTabPages)
                    {
                        tab.FillEntryMask(systemFieldList);
                    }
                }
            }
        }

        private void CreateTabControl()
        {
            // The control is docked to fill the panel and stays hidden until the constructor
            // finishes, with scroll buttons when tabs overflow.
            m_tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();

            m_tabControl.Dock = DockStyle.Fill;
            m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio2005;
            m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.ScrollingWithEndButtons;
            m_tabControl.Hide();
            this.Controls.Add(m_tabControl);
        }

        /// <summary>
        /// Selects the offset combo entry that matches the stored OffsetFactor and records that
        /// value as the last selection for UpdateOffsetFactor.
        /// </summary>
        private void SetOffsetFactorDefault(FieldList systemFieldList)
        {
            m_strlastSelectedOffsetFactorDefault = systemFieldList.GetField("OffsetFactor");
            float fOffsetFactor = (float)1.0;
            try
            {
                // If the field is empty or unparsable, the factor stays 1.0.
                fOffsetFactor = (float)Convert.ToSingle(m_strlastSelectedOffsetFactorDefault);
            }
            catch
            {
            }

            FieldList f = new FieldList();
            // Reads all current cross data values first so that the Fill below writes them back
            // unchanged apart from the combo.
            m_entryCrossData.Read(f);
            // Starts with the last preset as the fallback. The loop then replaces it with the
            // first preset within 0.001, which tolerates float rounding. For example, "1.80"
            // parses to about 1.8 and matches index 1, selecting "1.80", while "2.50" matches
            // nothing and keeps the last preset "1.00".
            f.SetField("OffsetFactorDefault", m_fOffsetFactorDefaultValues[m_fOffsetFactorDefaultValues.Length - 1].ToString("F2"));
            for (int i = 0; i < m_fOffsetFactorDefaultValues.Length; i++)
            {
                if (Math.Abs(fOffsetFactor - m_fOffsetFactorDefaultValues[i]) < 0.001)
                {
                    f.SetField("OffsetFactorDefault", m_fOffsetFactorDefaultValues[i].ToString("F2"));
                    break;
                }
            }
            m_entryCrossData.Fill(f);
        }

        /// <summary>
        /// Builds the combo entries with the preset value formatted F2 as key and a localized
        /// caption as text, in array order, so the keys match the strings written by
        /// SetOffsetFactorDefault and UpdateOffsetFactor.
        /// </summary>
        private FieldList GenerateOffsetFactorDefaults()
        {
            FieldList fieldList = new FieldList();
            fieldList.AddField(m_fOffsetFactorDefaultValues[0].ToString("F2"), Localize.GetText(m_rm, "Combo.KFactorPowerPlant.Text"));
            fieldList.AddField(m_fOffsetFactorDefaultValues[1].ToString("F2"), Localize.GetText(m_rm, "Combo.KFactorNormalIndustrial.Text"));
            fieldList.AddField(m_fOffsetFactorDefaultValues[2].ToString("F2"), Localize.GetText(m_rm, "Combo.KFactorIndustrialBefore.Text"));
            fieldList.AddField(m_fOffsetFactorDefaultValues[3].ToString("F2"), Localize.GetText(m_rm, "Combo.KFactorOilGasBurner.Text"));
            fieldList.AddField(m_fOffsetFactorDefaultValues[4].ToString("F2"), Localize.GetText(m_rm, "Combo.KFactorTurbine.Text"));
            fieldList.AddField(m_fOffsetFactorDefaultValues[5].ToString("F2"), Localize.GetText(m_rm, "Combo.KFactorUserDefined.Text"));
            return fieldList;
        }

        #endregion Constructors

        #region Public

        /// <summary>
        /// Empties the six main masks. The cross data mask, the flow text boxes, the radios and the
        /// extra tab pages keep their values.
        /// </summary>
        public void Clear()
        {
            m_entryMaskLocation.Clear();
            m_entryMaskInstallation.Clear();
            m_entryMaskCoolingDevice.Clear();
            m_entryMaskBoiler.Clear();
            m_entryMaskFurnace.Clear();
            m_entryMaskMaintenance.Clear();
        }
        /// <summary>
        /// True while Apply is enabled and no save has succeeded. After SaveData succeeds it stays
        /// false even if a later edit re-enables Apply.
        /// </summary>
        public Boolean IsDirty()
        {
            return m_buttonApply.Enabled && !m_bFinished;
        }

        #endregion Public

        #region Protected

        /// <summary>
        /// Places the tab control over the whole panel and keeps each info box near the bottom of
        /// its page without letting it overlap the mask above.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            m_tabControl.Left = 0;
            m_tabControl.Top = 0;
            m_tabControl.Width = Width;
            m_tabControl.Height = Height;

            m_infoLocation.Left = m_entryMaskLocation.Left;
            m_infoLocation.Width = m_tabPageLocation.Width - 30;
            m_infoLocation.Height = 80;

            m_infoFlow.Left = m_entryCrossData.Left;
            m_infoFlow.Width = m_tabPageFlow.Width - 30;
            m_infoFlow.Height = 80;
            // The box Top is the larger of "10 below the mask" and "page height minus 90". With a
            // page height of 500 and a mask bottom of 300 the candidates are 310 and 410, so the
            // 80-pixel box starts at 410 and ends 10 pixels above the page bottom.
            int iTop = m_entryCrossData.Bottom + 10;
            if (m_tabPageFlow.Height - 90 > iTop)
            {
                iTop = m_tabPageFlow.Height - 90;
            }
            m_infoFlow.Top = iTop;

            // The Location box follows the same rule against the location mask's bottom edge.
            iTop = m_entryMaskLocation.Bottom + 10;
            if (m_tabPageLocation.Height - 90 > iTop)
            {
                iTop = m_tabPageLocation.Height - 90;
            }
            m_infoLocation.Top = iTop;
        }
        #endregion Protected

        #region Private

        /// <summary>
        /// Re-runs the resize layout on every tab switch so the info boxes use the sizes of the
        /// pages as they now stand.
        /// </summary>
        private void OnSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            OnResize(EventArgs.Empty);
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, which has already shown
        /// a message or switched tabs. Nothing is written to the database before StoreInDatabase.
        /// The extra pages are applied only after the main record has been stored.
        /// </summary>
        public Boolean SaveData()
        {
            if (!AreEntryMasksValid())
            {
                return false;
            }

            // Which masks are read depends on the program type, so fields on hidden tabs are not
            // saved.
            FieldList fields = GetFieldListFromEntryMasks();

            // Keeps the typed power text in *PowerText and stores "0" in the power columns. The
            // constructor reverses this when loading.
            fields.SetField("FurnacePowerText", fields.GetField("FurnacePower"));
            fields.SetField("BoilerPowerText", fields.GetField("BoilerPower"));
            fields.SetField("FurnacePower", "0");
            fields.SetField("BoilerPower", "0");

            // Cooling Device
            if (m_programType == ProgramType.PRCOOLINGDEVICE)
            {
                // Converts cooling device values to ISO units and checks the altitude. Only that
                // program shows these inputs.
                if (!SetKoolStuff(ref fields))
                {
                    return false;
                }
            }

            // Absolute pressure
            if (!SetAbsolutePressure(ref fields))
            {
                return false;
            }

            // Flow
            if (m_programType == ProgramType.PRFLOW)
            {
                // For flow, checks the shape dimensions and ambient values and adds the
                // CrossSection* fields.
                if (!IsCrossSectionDataValid(ref fields))
                {
                    return false;
                }
            }

            // Validate boiler year
            if (!IsBoilerYearValid(ref fields))
            {
                return false;
            }

            // The ID taken from the masks may not exceed 20 characters or contain a space. The
            // message number depends on whether the program is flow.
            string strSystemID = fields.GetField("SystemID");
            if (strSystemID.Length > 20 || strSystemID.IndexOf(" ") >= 0)
            {
                Error.showInfo(m_rm, m_programType == ProgramType.PRFLOW ? 11016 : 11015);
                return false;
            }

            // The owner address is substituted after validation, so customer data copied in here
            // is not checked by the masks.
            UseOwnerAddressIfNeeded(ref fields);

            // Reads the compliance tester page, if present, and may copy the customer's
            // third-party data. A failed read stops the save.
            if (!SetCustomerComplianceAddress(ref fields))
            {
                return false;
            }

            if (!StoreInDatabase(fields, strSystemID))
            {
                return false;
            }

            // StoreInDatabase receives strSystemID by value, so an ID it assigns (flow inserts)
            // reaches this method only through fields. An empty or whitespace local ID is
            // therefore replaced by the stored one.
            if (String.IsNullOrWhiteSpace(strSystemID))
            {
                strSystemID = fields.GetField("SystemID");
            }

            // Each extra page writes its own data for the saved system, in list order.
            foreach (TabPageSystem tab in m_arrayTabPages)
            {
                tab.Apply(strSystemID);
            }

            // Set before the event is raised, so handlers already see IsDirty return false.
            m_bFinished = true;
            // Notify about finished saving
            if (finished != null)
            {
                SystemFinishedEventArgs args = new SystemFinishedEventArgs(fields.GetField("SystemID"));
                finished(this, args);
            }

            return true;
        }

        /// <summary>
        /// Converts a typed absolute pressure to ISO units and checks it against 590 to 1100. An
        /// empty value is left as it is, and an unparsable value is replaced by 920 without a range
        /// check.
        /// </summary>
        private bool SetAbsolutePressure(ref FieldList fields)
        {
            string absPressure = fields.GetField("AbsPressure");
            if (absPressure != String.Empty)
            {
                float fAbsPressure = 0.0F;
                // The value parses with the current culture. On success it is converted, so an ISO
                // result of 1013 passes and is stored as "1013.0000".
                if (float.TryParse(absPressure, out fAbsPressure))
                {
                    float fAbsPressureIso = 0.0F;
                    fAbsPressureIso = UnitConv.UserToISO(fAbsPressure, m_unitsPressure);
                    if (fAbsPressureIso < fMinAbsPressure || fAbsPressureIso > fMaxAbsPressure)
                    {
                        // On a range error the tab holding this program's pressure line is
                        // selected: Flow for the flow program, Installation otherwise.
                        if (m_programType == ProgramType.PRFLOW)
                        {
                            m_tabControl.SelectedTab = m_tabPageFlow.Tab;
                        }
                        else
                        {
                            m_tabControl.SelectedTab = m_tabPageInstallation.Tab;
                        }

                        Error.showErrorText(m_rm, 11017, Localize.GetText(m_rm, "Label.AbsPressure.Text"));
                        return false;
                    }

                    fields.SetField("AbsPressure", fAbsPressureIso.ToString("F4"));
                }
                else
                {
                    fields.SetField("AbsPressure", ((float)920).ToString("F4"));
                }
            }
            return true;
        }

        private FieldList GetFieldListFromEntryMasks()
        {
            // Programs without their own case read only the location and installation masks.
            FieldList fields = new FieldList();
            switch (m_programType)
            {
                case ProgramType.PRFLOW:
                    m_entryMaskLocation.Read(fields);
                    m_entryMaskInstallation.Read(fields);
                    // Flow reads the cross data mask as well, which supplies AbsPressure and the
                    // ambient values for the later checks.
                    m_entryCrossData.Read(fields);
                    break;

                case ProgramType.PRBURNER:
                    m_entryMaskLocation.Read(fields);
                    m_entryMaskInstallation.Read(fields);
                    m_entryMaskBoiler.Read(fields);
                    m_entryMaskFurnace.Read(fields);
                    break;

                case ProgramType.PRHEATINGSYSTEM:
                    m_entryMaskLocation.Read(fields);
                    m_entryMaskInstallation.Read(fields);
                    m_entryMaskBoiler.Read(fields);
                    m_entryMaskFurnace.Read(fields);
                    break;

                case ProgramType.PRCOOLINGDEVICE:
                    m_entryMaskLocation.Read(fields);
                    m_entryMaskCoolingDevice.Read(fields);
                    break;

                default:
                    m_entryMaskLocation.Read(fields);
                    m_entryMaskInstallation.Read(fields);
                    break;
            }
            return fields;
        }

        /// <summary>
        /// Checks every mask in a fixed order, including masks on hidden tabs, and selects the tab
        /// of the first mask that fails. That mask's Check is assumed to have shown its own
        /// message.
        /// </summary>
        private Boolean AreEntryMasksValid()
        {
            if (!m_entryMaskLocation.Check())
            {
                m_tabControl.SelectedTab = m_tabPageLocation.Tab;
                return false;
            }
            if (!m_entryMaskInstallation.Check())
            {
                m_tabControl.SelectedTab = m_tabPageInstallation.Tab;
                return false;
            }
            if (!m_entryMaskCoolingDevice.Check())
            {
                m_tabControl.SelectedTab = m_tabPageCoolingDevice.Tab;
                return false;
            }
            if (!m_entryMaskBoiler.Check())
            {
                m_tabControl.SelectedTab = m_tabPageBoiler.Tab;
                return false;
            }
            if (!m_entryMaskFurnace.Check())
            {
                m_tabControl.SelectedTab = m_tabPageFurnace.Tab;
                return false;
            }
            if (!m_entryMaskMaintenance.Check())
            {
                m_tabControl.SelectedTab = m_tabPageMaintenance.Tab;
                return false;
            }
            if (!m_entryCrossData.Check())
            {
                m_tabControl.SelectedTab = m_tabPageFlow.Tab;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Converts the cooling device values from user units to ISO units and writes them back
        /// with the invariant culture. Only the altitude is range-checked, from -500 to 5000 in ISO
        /// units.
        /// </summary>
        private bool SetKoolStuff(ref FieldList fields)
        {
            float fAltitude = 0.0F;
            try
            {
                // Parses with the current culture. An empty or unparsable altitude stays 0, which
                // lies inside the range and is saved as "0".
                fAltitude = UnitConv.UserToISO(Convert.ToSingle(fields.GetField("Altitude")), m_unitsAltitude);
            }
            catch
            {
            }
            if (fAltitude < -500 || fAltitude > 5000)
            {
                m_tabControl.SelectedTab = m_tabPageCoolingDevice.Tab;
                Error.showError(this, m_rm, 11024);
                return false;
            }
            // Altitude is stored rounded to a whole number (F0).
            fields.SetField("Altitude", fAltitude.ToString("F0"));

            float fFillupRefrigerant = 0.0F;
            try
            {
                // Each remaining value falls back to 0 on a parse failure and is stored with one
                // decimal and '.' as separator, which is the form SetCrossSectionDataOnUI parses
                // on load.
                fFillupRefrigerant = UnitConv.UserToISO(Convert.ToSingle(fields.GetField("FillupRefrigerant")), m_unitsRefrigerant);
            }
            catch
            {
            }
            fields.SetField("FillupRefrigerant", fFillupRefrigerant.ToString("F1", System.Globalization.NumberFormatInfo.InvariantInfo));

            float fFillupOil = 0.0F;
            try
            {
                fFillupOil = UnitConv.UserToISO(Convert.ToSingle(fields.GetField("FillupOil")), m_unitsOilAmount);
            }
            catch
            {
            }
            fields.SetField("FillupOil", fFillupOil.ToString("F1", System.Globalization.NumberFormatInfo.InvariantInfo));

            float fMaxPressLow = 0.0F;
            try
            {
                fMaxPressLow = UnitConv.UserToISO(Convert.ToSingle(fields.GetField("MaxPressLow")), m_unitsPressure);
            }
            catch
            {
            }
            fields.SetField("MaxPressLow", fMaxPressLow.ToString("F1", System.Globalization.NumberFormatInfo.InvariantInfo));

            float fMaxPressHigh = 0.0F;
            try
            {
                fMaxPressHigh = UnitConv.UserToISO(Convert.ToSingle(fields.GetField("MaxPressHigh")), m_unitsPressure);
            }
            catch
            {
            }
            fields.SetField("MaxPressHigh", fMaxPressHigh.ToString("F1", System.Globalization.NumberFormatInfo.InvariantInfo));
            return true;
        }

        /// <summary>
        /// Rejects a boiler year after the current year. An empty or non-numeric year throws inside
        /// the try and is let through.
        /// </summary>
        private bool IsBoilerYearValid(ref FieldList fields)
        {
            String strBoilerYear = fields.GetField("BoilerYear");
            try
            {
                if (Convert.ToInt32(strBoilerYear) > DateTime.Now.Year)
                {
                    Error.showInfo(m_rm, 11025);
                    return false;
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Parses all five dimension boxes and the cross data values, range-checks them in ISO
        /// units, and on success writes the converted temperatures and the cross-section fields of
        /// the selected shape into fields.
        /// </summary>
        private bool IsCrossSectionDataValid(ref FieldList fields)
        {
            float dim = (float)0.5;
            float dim1 = (float)0.5;
            float dim2 = (float)0.5;
            float dim3 = (float)0.5;
            float fAreaSize = (float)0.0;
            float fTempAmbAir = (float)0.0;
            float fHumAmbAir = (float)0.0;
            float fDewpAmbAir = (float)0.0;
            float fPitotFactor = (float)0.0;
            // When the offset factor feature is off, the last preset is checked instead of a typed
            // value, and it lies inside 0 to 10.
            float fOffsetFactor = m_fOffsetFactorDefaultValues[m_fOffsetFactorDefaultValues.Length - 1];

            try
            {
                // All five boxes are parsed and checked whatever shape is selected, so a disabled
                // box still has to hold a number within range.
                dim = UnitConv.UserToISO(Convert.ToSingle(m_textDiameter.Text), m_unitsLength);
                dim1 = UnitConv.UserToISO(Convert.ToSingle(m_textBorder.Text), m_unitsLength);
                dim2 = UnitConv.UserToISO(Convert.ToSingle(m_textBorder1.Text), m_unitsLength);
                dim3 = UnitConv.UserToISO(Convert.ToSingle(m_textBorder2.Text), m_unitsLength);
                fAreaSize = UnitConv.UserToISO(Convert.ToSingle(m_textAreaSize.Text), m_unitsArea);
                // Each length must lie between fMinDim and 99.99 and the area between fMinDim and
                // 99.9999, all in ISO units after conversion.
                if (dim < fMinDim || dim > fMaxDim ||
                    dim1 < fMinDim || dim1 > fMaxDim ||
                    dim2 < fMinDim || dim2 > fMaxDim ||
                    dim3 < fMinDim || dim3 > fMaxDim ||
                    fAreaSize < fMinDim || fAreaSize > fMaxDimArea)
                {
                    m_tabControl.SelectedTab = m_tabPageFlow.Tab;
                    Error.showError(this, m_rm, 11019);
                    return false;
                }
                // The pitot factor and humidity are unitless and compared without conversion. The
                // temperatures are converted to ISO before their checks.
                fPitotFactor = Convert.ToSingle(fields.GetField("PitotFactor"));
                if (m_bHasOffsetFactor)
                {
                    fOffsetFactor = Convert.ToSingle(fields.GetField("OffsetFactor"));
                }
                fTempAmbAir = UnitConv.UserToISO(Convert.ToSingle(fields.GetField("TempAmbAir")), m_unitsTemp);
                fHumAmbAir = Convert.ToSingle(fields.GetField("HumAmbAir"));
                fDewpAmbAir = UnitConv.UserToISO(Convert.ToSingle(fields.GetField("DewpAmbAir")), m_unitsTemp);
                if (fPitotFactor < fMinPitotFactor || fPitotFactor > fMaxPitotFactor)
                {
                    m_tabControl.SelectedTab = m_tabPageFlow.Tab;
                    Error.showErrorText(m_rm, 11017, Localize.GetText(m_rm, "Label.PitotFactor.Text"));
                    return false;
                }
                if (fOffsetFactor < fMinOffsetFactor || fOffsetFactor > fMaxOffsetFactor)
                {
                    m_tabControl.SelectedTab = m_tabPageFlow.Tab;
                    Error.showErrorText(m_rm, 11017, Localize.GetText(m_rm, "Label.OffsetFactor.Text"));
                    return false;
                }
                if (fTempAmbAir < fMinTempAmbAir || fTempAmbAir > fMaxTempAmbAir)
                {
                    m_tabControl.SelectedTab = m_tabPageFlow.Tab;
                    Error.showErrorText(m_rm, 11017, Localize.GetText(m_rm, "Label.TempAmbAir.Text"));
                    return false;
                }
                if (fHumAmbAir < fMinHumAmbAir || fHumAmbAir > fMaxHumAmbAir)
                {
                    m_tabControl.SelectedTab = m_tabPageFlow.Tab;
                    Error.showErrorText(m_rm, 11017, Localize.GetText(m_rm, "Label.HumAmbAir.Text"));
                    return false;
                }
                if (fDewpAmbAir < fMinDewpAmbAir || fDewpAmbAir > fMaxDewpAmbAir)
                {
                    m_tabControl.SelectedTab = m_tabPageFlow.Tab;
                    Error.showErrorText(m_rm, 11017, Localize.GetText(m_rm, "Label.DewpAmbAir.Text"));
                    return false;
                }
            }
            catch
            {
                Error.showError(this, m_rm, 11018);
                m_tabControl.SelectedTab = m_tabPageFlow.Tab;
                return false;
            }

            // Temperatures are stored in ISO units with four decimals. Pitot, offset and humidity
            // keep the text the user typed.
            fields.SetField("TempAmbAir", fTempAmbAir.ToString("F4"));
            fields.SetField("DewpAmbAir", fDewpAmbAir.ToString("F4"));

            // The checked radio decides the shape code and dimensions. For a circle of 0.2 in ISO
            // units the result is type "0", A "0.2000" and B "0". If no radio is checked, no
            // cross-section fields are added.
            if (m_radioCircle.Checked)
            {
                fields.AddField("CrossSectionType", "0");
                fields.AddField("CrossDimA", dim.ToString("F4"));
                fields.AddField("CrossDimB", "0");
            }

            if (m_radioSquare.Checked)
            {
                fields.AddField("CrossSectionType", "1");
                fields.AddField("CrossDimA", dim1.ToString("F4"));
                fields.AddField("CrossDimB", "0");
            }

            if (m_radioRectangle.Checked)
            {
                fields.AddField("CrossSectionType", "2");
                fields.AddField("CrossDimA", dim2.ToString("F4"));
                fields.AddField("CrossDimB", dim3.ToString("F4"));
            }

            if (m_radioArea.Checked)
            {
                fields.AddField("CrossSectionType", "3");
                fields.AddField("CrossDimA", fAreaSize.ToString("F4"));
                fields.AddField("CrossDimB", "0");
            }

            return true;
        }
            
        /// <summary>
        /// When the owner address flag is "1", overwrites the eight address fields with the current
        /// customer's record. The customer's AddName becomes ContactPerson.
        /// </summary>
        private void UseOwnerAddressIfNeeded(ref FieldList fields)
        {
            if (fields.GetField("OwnerAddress").Equals("1"))
            {
                Customer customer = new Customer(m_database);
                FieldList customerFieldList = customer.GetCustomerDetails(m_strActualCustomerID, false);
                fields.SetField("Street", customerFieldList.GetField("Street"));
                fields.SetField("City", customerFieldList.GetField("City"));
                fields.SetField("ZIPCode", customerFieldList.GetField("ZIPCode"));
                fields.SetField("ContactPerson", customerFieldList.GetField("AddName"));
                fields.SetField("Phone", customerFieldList.GetField("Phone"));
                fields.SetField("Fax", customerFieldList.GetField("Fax"));
                fields.SetField("Mobile", customerFieldList.GetField("Mobile"));
                fields.SetField("EMail", customerFieldList.GetField("EMail"));
            }
        }

        /// <summary>
        /// Lets the tester page add its fields first, then fills the third-party fields from the
        /// customer record if ComplThirdPSameasFolder is "1".
        /// </summary>
        private bool SetCustomerComplianceAddress(ref FieldList fields)
        {
            if (m_complianceTesterTab != null)
            {
                // A false result from the tester page aborts the save.
                if (!m_complianceTesterTab.ReadData(ref fields))
                {
                    return false;
                }
            }

            if (fields.GetField("ComplThirdPSameasFolder").Equals("1"))
            {
                Customer customer = new Customer(m_database);
                FieldList customerFieldList = customer.GetCustomerDetails(m_strActualCustomerID, false);
                fields.SetField("ComplThirdPCompanyName", customerFieldList.GetField("ComplThirdPCompanyName"));
                fields.SetField("ComplThirdPPerson", customerFieldList.GetField("ComplThirdPPerson"));
                fields.SetField("ComplThirdPStreet", customerFieldList.GetField("ComplThirdPStreet"));
                fields.SetField("ComplThirdPCity", customerFieldList.GetField("ComplThirdPCity"));
                fields.SetField("ComplThirdPZipcode", customerFieldList.GetField("ComplThirdPZipcode"));
                fields.SetField("ComplThirdPPoBox", customerFieldList.GetField("ComplThirdPPoBox"));
                fields.SetField("ComplThirdPPoZipCode", customerFieldList.GetField("ComplThirdPPoZipCode"));
                fields.SetField("ComplThirdPPhone", customerFieldList.GetField("ComplThirdPPhone"));
                fields.SetField("ComplThirdPEmail", customerFieldList.GetField("ComplThirdPEmail"));
                fields.SetField("ComplThirdPPoCity", customerFieldList.GetField("ComplThirdPPoCity"));
            }

            return true;
        }

        /// <summary>
        /// Inserts or updates the main record and shows a message on any failure. Only flow inserts
        /// choose a new SystemID here, and they do so by writing it into fields.
        /// </summary>
        private bool StoreInDatabase(FieldList fields, string strSystemID)
        {
            DalmeRex.HeatingSystem heatingSystem = new DalmeRex.HeatingSystem(m_database);

            // On program BURNER the SystemIDShown is filled with the customer number,
            // check if the customer number is used in other system entries.
            if (m_programType == ProgramType.PRBURNER)
            {
                // Set up a system if: 1) The system id changed
                //                     2) By data adjusting in rare cases, e.g. equal following numbers in one equipment owner,
                //                        the SystemIDShown becomes a duplicated id.
                string systemIdShown = fields.GetField("SystemIDShown");
                // A new record always gets the uniqueness check. An edited record gets it only
                // when SystemIDShown changed: an unchanged "123" skips the check, while a change
                // to "124" triggers it.
                bool bSetUpSystem = !m_fUpdate || m_strSystemIdShownOld != systemIdShown;

                if (bSetUpSystem && heatingSystem.IsSystemIDShownUsed(systemIdShown))
                {
                    // Update aborted
                    Error.showError(this, m_rm, 11014);
                    return false;
                }
            }

            // Updates always save under the ID loaded at construction, whatever SystemID the masks
            // produced. The assignment to the local strSystemID does not reach the caller.
            if (m_fUpdate)
            {
                strSystemID = m_strActualSystemID;
                fields.SetField("SystemID", m_strActualSystemID);
                if (!heatingSystem.Update(fields))
                {
                    Error.showError(this, m_rm, 11001);
                    return false;
                }
            }
            else
            {
                // store the customer id in the field entry
                fields.AddField("CustomerID", m_strActualCustomerID);

                if (m_programType == ProgramType.PRFLOW)
                {
                    // The flow identifier must be unique for this customer before a new ID is
                    // taken.
                    if (heatingSystem.IsSystemIDFolderUsed(m_strActualCustomerID, fields.GetField("Identifier")))
                    {
                        // Project identifier already in use, ask for another Projekt ID
                        Error.showError(this, m_rm, 11021);
                        return false;
                    }
                    // System identifier automatish ermitteln
                    strSystemID = heatingSystem.GetNextSystemID();
                    fields.AddField("SystemID", strSystemID);
                }

                // Only the three listed error results stop the save. Any other result counts as
                // success.
                switch (heatingSystem.Insert(fields))
                {
                    case DatabaseError.SQL_ERROR:
                        Error.showError(this, m_rm, 11001);
                        return false;

                    case DatabaseError.CUSTOMER_EXIST:
                        Error.showInfo(this, m_rm, 11013);
                        return false;

                    case DatabaseError.ENTRY_EXIST:
                        // System No. in use, ask for another System ID
                        Error.showInfo(this, m_rm, 11014);
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Single handler for all edits. It syncs the offset combo with its value, refreshes the
        /// fuel page when the equipment page changed, and enables Apply.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            UpdateOffsetFactor();

            // The sender is compared by reference, so only the equipment page's ValuesChanged
            // pushes its type and horsepower into the fuel page.
            if (sender == m_complianceEquipmentDataTab)
            {
                UpdateEquipmentTypeAndSiteRatedFuel();
            }

            m_buttonApply.Enabled = true;
        }

        /// <summary>
        /// Copies the equipment type and site-rated horsepower from the equipment page into the
        /// fuel page. The config check runs on every call because a new Config is read each time.
        /// </summary>
        private void UpdateEquipmentTypeAndSiteRatedFuel()
        {
            Config config = new Config(m_database);
            if (config.HasComplianceTest && m_complianceEquipmentDataTab != null && m_complianceFuelTab != null)
            {
                string equipmentTypeAsString = m_complianceEquipmentDataTab.GetEquipmentTypeString();
                EquipmentType equipmentType = m_complianceEquipmentDataTab.GetEquipmentType();
                string siteRatedHorsepower = m_complianceEquipmentDataTab.GetSiteRatedHorsePower();
                m_complianceFuelTab.SetEquipmentType(equipmentTypeAsString, equipmentType);
                m_complianceFuelTab.UpdateSiteRatedHorsePower(siteRatedHorsepower);
            }
        }

        /// <summary>
        /// Keeps the offset combo and the OffsetFactor value consistent. A new combo choice is
        /// copied into the value, and a value that differs from the last choice moves the combo to
        /// the last preset.
        /// </summary>
        private void UpdateOffsetFactor()
        {
            FieldList f = new FieldList();
            m_entryCrossData.Read(f);
            String strTemp = f.GetField("OffsetFactorDefault");
            // Picking "1.80" while the last choice was "1.00" records "1.80" and writes "1.80"
            // into OffsetFactor, so both strings match and the combo stays.
            if (m_strlastSelectedOffsetFactorDefault != strTemp)
            {
                m_strlastSelectedOffsetFactorDefault = strTemp;
                f.SetField("OffsetFactor", strTemp);
            }
            // Typing "2.5" with "1.80" recorded leaves the combo key unchanged, but the value
            // differs from "1.80", so the combo moves to the last preset key "1.00".
            if (f.GetField("OffsetFactor") != m_strlastSelectedOffsetFactorDefault)
            {
                f.SetField("OffsetFactorDefault", m_fOffsetFactorDefaultValues[m_fOffsetFactorDefaultValues.Length - 1].ToString("F2"));
            }
            // The whole cross data mask is written back from the read copy, with only the two
            // offset fields possibly changed.
            m_entryCrossData.Fill(f);
        }

        /// <summary>
        /// Each of the four radio handlers acts only when its radio becomes checked, so the
        /// unchecking event of the previous radio does not change any box.
        /// </summary>
        void OnRadioCircleChecked(object sender, EventArgs e)
        {
            if (m_radioCircle.Checked)
            {
                m_textDiameter.Enabled = true;
                m_textBorder.Enabled = false;
                m_textBorder1.Enabled = false;
                m_textBorder2.Enabled = false;
                m_textAreaSize.Enabled = false;
            }
        }

        void OnRadioSquareChecked(object sender, EventArgs e)
        {
            if (m_radioSquare.Checked)
            {
                m_textDiameter.Enabled = false;
                m_textBorder.Enabled = true;
                m_textBorder1.Enabled = false;
                m_textBorder2.Enabled = false;
                m_textAreaSize.Enabled = false;
            }
        }

        /// <summary>
        /// The rectangle is the only shape with two active inputs, Border1 and Border2, matching
        /// CrossDimA and CrossDimB in IsCrossSectionDataValid.
        /// </summary>
        void OnRadioRectangleChecked(object sender, EventArgs e)
        {
            if (m_radioRectangle.Checked)
            {
                m_textDiameter.Enabled = false;
                m_textBorder.Enabled = false;
                m_textBorder1.Enabled = true;
                m_textBorder2.Enabled = true;
                m_textAreaSize.Enabled = false;
            }
        }

        /// <summary>
        /// Only the area box stays enabled, and it is entered in the area unit rather than the
        /// length unit.
        /// </summary>
        void OnRadioAreaChecked(object sender, EventArgs e)
        {
            if (m_radioArea.Checked)
            {
                m_textDiameter.Enabled = false;
                m_textBorder.Enabled = false;
                m_textBorder1.Enabled = false;
                m_textBorder2.Enabled = false;
                m_textAreaSize.Enabled = true;
            }
        }
#endregion Private
    }
}

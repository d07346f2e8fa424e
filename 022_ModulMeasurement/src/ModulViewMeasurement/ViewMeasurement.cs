/*
 * Implements a measurement view module. It gives its localized category and name, a fixed sort
 * index and an icon, decides from the user's rights whether it may be shown, and tracks the
 * currently selected measurement ID. ShowModul checks the rights and stores the program type.
 * SetDatabaseFacades injects the measurement, heating-system and customer database objects.
 * SetActualMeasurement and IsEnabled share m_strActualMeasurementID, which the constructor sets to
 * empty, so the module starts disabled until an ID is set. The remaining fields hold measurement,
 * device, boiler and attestation values, precision data and the controls of this view.
 */
using System;
using System.Data;
using System.Resources;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win.UltraWinTabControl;

using SydaTia;
using DalmeRex;
using ElnoRex;
using BrateVan;
using BrateVan.Printing;
using Obbera.UI.Controls;
using Obbera.UI.Graph;



namespace Obbera.Modul.Measurement
{
	public partial class ViewMeasurement : Interface
	{
		#region SetPageSize DPI
		/// <summary>
		/// Imports the Win32 GetDeviceCaps function from gdi32, which returns one capability of a
		/// device context chosen by an index; the constants below are standard Win32 index values
		/// for that call.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		static extern int GetDeviceCaps(int hdc, int capindex);
		/// <summary>
		/// Width of the device's printable area in pixels.
		/// </summary>
		private const int HORZRES = 8;
		/// <summary>
		/// Height of the device's printable area in pixels.
		/// </summary>
		private const int VERTRES = 10;
		/// <summary>
		/// Horizontal distance, in device units, from the physical page edge to the start of the
		/// printable area.
		/// </summary>
		private const int PHYSICALOFFSETX = 112;
		/// <summary>
		/// Vertical distance, in device units, from the physical page edge to the start of the
		/// printable area.
		/// </summary>
		private const int PHYSICALOFFSETY = 113; 
		#endregion
	
		/// <summary>
		/// Assigned only when ShowModul accepts the user's rights; until then it keeps the enum's
		/// default value.
		/// </summary>
		private SydaTia.ProgramType m_programType;
		private DalmeRex.Database m_database = null;

		/// <summary>
		/// Created in the constructor, so GetCategory, GetName and GetBitmap can rely on it being
		/// non-null.
		/// </summary>
		private ResourceManager m_rm = null;

		private System.Windows.Forms.Panel m_modulPanel = null;

		/// <summary>
		/// The constructor sets this to an empty string and SetActualMeasurement stores its
		/// argument, so it is non-null unless a null is passed in. Empty means no measurement is
		/// selected, and IsEnabled and SetActualMeasurement both test its Length.
		/// </summary>
		private string m_strActualMeasurementID;
		/// <summary>
		/// Kept apart from the actual measurement ID; the constructor also starts it as empty.
		/// </summary>
		private string m_strUsedMeasurementID;

		/// <summary>
		/// Starts as an empty string from the constructor.
		/// </summary>
		private string m_strSystemID;

		private System.Windows.Forms.Panel m_panelInfo = null;

		private Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabControlData = null; 

		// data for the measurement
		private System.Data.DataTable m_dataTable = null;
		private System.Data.DataSet m_dataSet = null;
		private System.Data.DataTable m_dataResults = null;
		private TDisplayList m_listSingle = null;
		private TDataList m_dataParent = null;

		private System.Windows.Forms.Panel m_scrollPanel = null;
		private TEntryMask m_entryInputFields = null;

		private System.Windows.Forms.Panel m_panelData = null;
		private TDataList m_listData = null;
		/// <summary>
		/// The constructor sets this to true.
		/// </summary>
		private bool m_bSetWidth;
		private System.Windows.Forms.Splitter m_splitterData = null;
		private TDataList m_listResults = null;		
		/// <summary>
		/// Starts at 0.
		/// </summary>
		private int m_splitPos = 0;

		private Obbera.UI.Graph.TGraph m_graph = null;

		/// <summary>
		/// Start and end times stay at DateTime.MinValue until they are assigned.
		/// </summary>
		private DateTime m_timeStart = DateTime.MinValue;
		private DateTime m_timeEnd = DateTime.MinValue;
		private string m_strInstrument;
		private string m_strSerialNumber;

		private Obbera.UI.Controls.TTextBox m_textRemark = null;
		private Obbera.UI.Controls.TButtonX m_buttonPrintInfo = null;
		private Obbera.UI.Controls.TButtonX m_buttonPrintGraphics = null;
		private Obbera.UI.Controls.TButtonX m_buttonPrintTable = null;
		private Obbera.UI.Controls.TButtonX m_buttonPreviewInfo = null;
		private Obbera.UI.Controls.TButtonX m_buttonPreviewTable = null;
		private Obbera.UI.Controls.TButtonX m_buttonPreviewGraphics = null;
		private Obbera.UI.Controls.TButtonX m_buttonPDFInfo = null;
		private Obbera.UI.Controls.TButtonX m_buttonPDFGraphics = null;
		private Obbera.UI.Controls.TButtonX m_buttonPDFTable = null;
		private Obbera.UI.Controls.TButtonX m_buttonExportGraphics = null;
		private Obbera.UI.Controls.TButtonX m_buttonDirectPrintGraphics = null;
		private Obbera.UI.Controls.TButtonX m_buttonExportInfo = null;
		private Obbera.UI.Controls.TButtonX m_buttonExportTable = null;
		private Obbera.UI.Controls.TButtonX m_buttonExportExcel = null;
		private Obbera.UI.Controls.TButtonX m_buttonExportClipboard = null;
		private Obbera.UI.Controls.TButtonX m_buttonGraphDialog = null;
		private Obbera.UI.Controls.TButtonX m_buttonSaveBitmap = null;
		private Obbera.UI.Controls.TButtonX m_buttonReportingTable = null;
		private Obbera.UI.Controls.TButtonX m_buttonReorder = null;

		// data for the measurement
		private int m_iType = 0;
		/// <summary>
		/// Serviceability and visual inspection are kept as ElnoRex enum values; their text forms
		/// are kept separately in m_strServiceability and m_strVisualInspection.
		/// </summary>
		private ElnoRex.Serviceability m_iServiceability;
		private ElnoRex.VisualInspection m_iVisualInspection;
		private int m_iRequiredPeriod = 0;
		private float m_fCheckPressure = 0;
		private string m_strCheckPressureUnit;
		private int m_iGasType;
		private ElnoRex.PipelineType m_iPipelineType;
		/// <summary>
		/// Pipeline volume is kept as an int here and as a float in litres in the next field, plus
		/// a string form in m_strPipelineVolume.
		/// </summary>
		private int m_iPipelineVolume = 0;            // IV
		private float m_fPipelineVolumeLit = 0;       // IV in Liter
		private int m_iStabilizationTime = 0;
		private int m_iStabilizationTimeRequired = 0;
		private int m_iMeasureTime = 0;
		private float m_fAbsolutePressure = 0;
		private float m_fReferencePressure = 0;
		private float m_fVolume = 0;
		/// <summary>
		/// The start of stabilization, start of measurement and stop of measurement all default to
		/// DateTime.MinValue until assigned.
		/// </summary>
		private DateTime m_dateStartStab = DateTime.MinValue;
		private DateTime m_dateStartMeas = DateTime.MinValue;
		private DateTime m_dateStopMeas = DateTime.MinValue;
		private string m_strPressurePrecision;
		private string m_strAbsolutePressureUnit;
		private string m_strPressureUnit;
		private string m_strPressureTestUnit;
		private float m_fPressure1 = 0;
		private float m_fPressure2 = 0;
		private float m_fPressureDiff = 0;
		private float m_fTolerance;
		private float m_fWorkingPressure = 0;
		private float m_fLeakageRate = 0;  // QL
		private float m_fTemperatureChange = 0;
		private int m_iPipelineCompressionConnectors = 0;
		private string m_strPipelineNominalDiameter;
		private string m_strPipelineMaterial;
		private string m_strTestMedium;
		private int m_iTestPassed = 0;
		private string m_strConnectionToPipeline;
		private string m_strTestType;
		private float m_fPressureDiffAllowed;
		private float m_fLeakageRateUncorrected = 0;
		private string m_strCheckPressure;
		private string m_strGasType;
		private string m_strPipelineVolume;
		private string m_strPipelineType;
		private string m_strVisualInspection;
		private string m_strServiceability;
		private string m_strTelltaleCount;
		private string m_strTelltaleNumber;
		private string m_strTesterName;
		private string m_strFuel;
		private float m_fCO2max = 0;
		private float m_fO2Ref = 0;
		private int m_iOilDerivate = 0;
		private int m_iUserFuel = 0;
		private int m_iFuelIsGas = 0;
		private float m_fHCT = 0;
		private string m_strHCTUnit;
		private float m_fSmokeNumber1;
		private float m_fSmokeNumber2;
		private float m_fSmokeNumber3;
		private float m_fSmokeNumberMean;
		private string m_strSmokePumpNr;
		private string m_strRefrigerant;
		private int m_iPressureMode = 0;
		private float m_fAltitude = 0;
		private int m_iCOLessThan = 0;
		private int m_iLegalRegulation = 0;
		private int m_iIsolation = 0;
		private int m_iController = 0;
		private int m_iCirculationOfAir = 0;

		//test-properties for CA330 view order
		private string[] m_strViewIdentsObbera330;
		private string[] m_strUnitsObbera330;

		// assigned TestSystemData
		private float m_fFuelHumidity = 0;
		private string m_strLoadRange;
		private float m_fNominalPower = 0;
		private float m_fParticleRaw = 0;

		// assigned device info
		private string m_strFirmwareVersionProbe;
		private string m_strFirmwareVersionBox;
		private DateTime m_dateLastServiceProbe = DateTime.MinValue;
		private DateTime m_dateLastServiceBox = DateTime.MinValue;
		private string m_strSerialNumberProbe;
		private string m_strSerialNumberBox;
		private float m_fCOUncertainty95;
		private float m_fMassUncertainty95;
		private float m_fMassUncertainty75;
		private string m_strFirmwareVersion;

		//Attestation property
		private string m_strSystemType;
		private float m_fAmbientTemperature = 0;
		private string m_strAmbientTemperatureUnit;
		private float m_fAmbientHumidity = 0;
		private float m_fParticleLimit = 0.0f;

		//SystemData117
		private string m_strBoilerBrand;
		private string m_strBoilerModel;
		private string m_strBurnerBrand;
		private string m_strBurnerModel;
		private string m_strInjectorType;
		private string m_strSerialNumberBoiler;
		private string m_strBoilerModelType;
		private string m_strSmokeOutletType;
		private string m_strBoilerType;
		private string m_strNoxEmissionClass;
		private string m_strNoxEmissionClassGasOther;
		private DateTime m_dateBoilerInitiation = DateTime.MinValue;
		private DateTime m_dateBurnerInitiation = DateTime.MinValue;
		private DateTime m_dateLastServiceHeatingSystem = DateTime.MinValue;
		private DateTime m_dateLastVisitChimneySweeper = DateTime.MinValue;
		private float m_fActualPower = 0.0f;
		private float m_fReferencePower = 0.0f;
		private float m_fPressureInjection = 0.0f;
		private float m_fCOAmb = 0.0f;  
		private float m_fDraft = 0.0f; 
		private string m_strC3H8;
		private string m_strParticleText;


		//Attestation-DataBase-Variables
 		private int m_iAttestationVentilationOK = 0;             //Attestation 1 Lüftung OK
 		private int m_iAttestationBoilerCleaned = 0;             //Attestation 2 kessel gereinigt
 		private int m_iAttestationChimneyIsolationOK = 0;        //Attestation 3 Schornsteindäm. OK
 		private int m_iAttestationHotWaterSettingOK = 0;         //Attestation 4 Warmwass.-Temp. OK
 		private int m_iAttestationTempAndTimeOK = 0;             //Attestation 5 Temp.- und.ZeitPro. OK
 		private int m_iAttestationHeaterUseThermostates = 0;     //Attestation 6 Heizkörper msThermo.
 		private int m_iAttestationHouseIsolationChecked = 0;     //Attestation 7 Hausdämmung geprüf
 		private int m_iAttestationHeatingIsolationChecked = 0;   //Attestation 8 Heizungsdämmng gepr.
 		private int m_iAttestationCentralControlActive = 0;      //Attestation 9 ZentrSteuerung akt
 		private int m_iAttestationControlTerminalUsed = 0;       //Attestation 10 SteuerTerm. eing.
		private int m_iAttestationRoomThermostatesUsed = 0;      //Attestation 11 Raumthermos. eing.  
		private int m_iAttestationRoomTemperatureEqual = 0;      //Attestation 12 RaumTemp. gleich   
		private int m_iAttestationTubesClean = 0;                //Attestation 13 Leitungen sauber   
		private int m_iAttestationSystemWellDimensioned = 0;     //Attestation 14 System wohl dim    
 		private int m_iAttestationTipCondensingBoiler = 0;       //Attestation 15 Tipp ZK-Kessel Kond
		private int m_iAttestationTipBlueFlameBurner = 0;        //Attestation 16 Tipp BF-Brenner Blau
		private int m_iAttestationTipHeatPump = 0;               //Attestation 17 Tipp Wärmepumpe  
		private int m_iAttestationTipSolarThermalEnergy = 0;     //Attestation 18 Tipp Solar Heizen
		private int m_iAttestationTipBiomassIntegration = 0;     //Attestation 19 Tipp Biomas.Heizen
		private int m_iAttestationPilotLightOk = 0;              //Attestation 20 Zündflamme OK      
		private int m_iAttestationExtraktorOk = 0;               //Attestation 21 Strömung OK          
		private int m_iAttestationConnectingPipeOk = 0;          //Attestation 22 Verbindungsl.OK      
		private int m_iAttestationSafetyCheck = 0;               //Attestation 23 Sich.Messung OK      
		private int m_iAttestationFlowOk = 0;                    //Attestation 24 Strömung OK        
		private int m_iAttestationExhaustSystemCleaned = 0;      //Attestation 25 Abgassyst.gereinigt
		private int m_iAttestationBurnerCleaned = 0;             //Attestation 26 Brenner gereinigt  
		private int m_iAttestationFiltersCleaned = 0;            //Attestation 27 Filter gereinigt   
		private int m_iAttestationHeatingCleaned = 0;            //Attestation 28 Heizfläche gereinigt
		private int m_iAttestationPumpChecked = 0;               //Attestation 29 Pumpe überprüft      
		private int m_iAttestationGrateCleaned = 0;              //Attestation 30 Rost gereinigt       
		private int m_iAttestationCompleteSystemChecked = 0;     //Attestation 31 Gesamtsyst überpr.   
		private int m_iAttestationRegulationChecked = 0;         //Attestation 32 Regelung überpr.     
		private int m_iAttestationConnectionDistractionChecked = 0; 	//Attestation 33 Verbund.+Ableit.OK   
		private int m_iAttestationSealingOk = 0;                 //Attestation 34 Abdichtung OK        
		private int m_iAttestationVentilationCleaned = 0;        //Attestation 35 Lüftung gereinigt    
		private int m_iAttestationSupplySystemOk = 0;            //Attestation 36 Zufuhrsystem OK      
		private int m_iAttestationAshesCompletelyRemoved = 0; 	 //Attestation 37 Asche entfernt       

		/// <summary>
		/// Each measured value is stored as a float, together with a unit string and a precision
		/// string used when it is shown.
		/// </summary>
		private float m_fAT = 0.0f;
		private string m_strUnitAT;
		private string m_strPrecisionAT;
		private float m_fCO = 0.0f;
		private string m_strUnitCO;
		private string m_strPrecisionCO;
		private float m_fNOX = 0.0f;
		private string m_strUnitNOX;
		private string m_strPrecisionNOX;
		private string m_strCOAmbResult;

		private float m_fCO2meas = 0.0f;
		private string m_strUnitCO2meas;
		private string m_strPrecisionCO2meas;
		private float m_fO2meas = 0.0f;
		private string m_strUnitO2meas;
		private string m_strPrecisionO2meas;

		private string m_strCycle;
		private string m_strType;

		/// <summary>
		/// Created empty in the constructor.
		/// </summary>
		private SydaTia.FieldList m_fieldPrecision;

		private Obbera.UI.Controls.TDisplayList m_displayInfo = null;

		private BrateVan.Printing.DataTablePrinter m_dataTablePrinter = null;
		/// <summary>
		/// Set to false both here and again in the constructor.
		/// </summary>
		private bool m_bPrintFirstPage = false;

		/// <summary>
		/// All range statistic arrays start as null; the constructor sets m_iRanges to null again.
		/// </summary>
		private int[] m_iRanges = null;
		private float[] m_fRangesMin = null;
		private float[] m_fRangesMax = null;
		private float[] m_fRangesMean = null;
		private float[] m_fRangesStdDev = null;
		private int[] m_iRangesCount = null;
		private int[] m_iPrecision = null;

		/// <summary>
		/// Both time spans start at zero length.
		/// </summary>
		private TimeSpan m_duration = new TimeSpan(0);
		private TimeSpan m_requiredPeriod = new TimeSpan(0);
		private bool m_bShowParent = false; // flag for approved results

		// change fields in summary for iController
		private bool m_bActualizingFields = false;

		// NewView Fields in summary
		private SydaTia.FieldList m_fieldsSummary;
		// TempView Fields in summary
		private ArrayList m_arrayTabPages;

		private BrateVan.ReportPluginManager m_reportPluginManager = null;

		private SydaTia.FieldList m_fieldsData = null;

		/// <summary>
		/// These three database objects stay null until SetDatabaseFacades is called.
		/// </summary>
		private DalmeRex.Measurement m_measurement = null;
		private DalmeRex.HeatingSystem m_heatingSystem = null;
		private DalmeRex.Customer m_customer = null;

		#region public ViewMeasurement( )
		/// <summary>
		/// Puts the view into its "no measurement selected" state and pre-creates the collections
		/// and lookup arrays. After this runs, the string IDs are empty rather than null, and the
		/// field lists and tab-page list exist.
		/// </summary>
		public ViewMeasurement()
		{
			// Looks up resources under the given base name in the assembly that defines this
			// runtime type; every localized text and the icon come from this manager.
			m_rm = new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement", GetType().Assembly);

			m_strActualMeasurementID = string.Empty;
			m_strUsedMeasurementID = string.Empty;
			m_strCycle = String.Empty;

			m_strSystemID = string.Empty;

			m_bPrintFirstPage = false;
			m_iRanges = null;

			m_bSetWidth = true;

			// Allocates the two 1024-slot arrays; the loops below replace their null entries with
			// empty strings.
			m_strViewIdentsObbera330 = new string[1024];
			m_strUnitsObbera330 = new string[1024];
            
            for (int i = 0; i < m_strViewIdentsObbera330.Length; i++)
                m_strViewIdentsObbera330[i] = String.Empty;

            for (int j = 0; j < m_strUnitsObbera330.Length; j++ )
                m_strUnitsObbera330[j] = String.Empty;

			m_bActualizingFields = false;
			// Creates empty summary and precision field lists and an empty tab-page list, so later
			// code can add to them without null checks.
			m_fieldsSummary = new SydaTia.FieldList();
			m_fieldPrecision = new SydaTia.FieldList();
			m_arrayTabPages = new ArrayList();

            
		}
		#endregion

		#region public override bool ShowModul(SydaTia.ProgramType programType, UserRights userRights, DalmeRex.Config config)
		/// <summary>
		/// Tests the View bit of the rights flags. If that bit is clear, it returns false at once
		/// and leaves m_programType unchanged; otherwise it stores the program type and returns
		/// true. For example, rights that hold View together with other bits pass, because the
		/// masked result is non-zero.
		/// </summary>
		public override bool ShowModul(SydaTia.ProgramType programType, UserRights userRights, DalmeRex.Config config)
		{
			if ((userRights & UserRights.View) == 0)
				return false;

			m_programType = programType;

			return true;
		}
		#endregion

		#region Member: GetCategory
		/// <summary>
		/// Gets the category.
		/// </summary>
		/// <returns></returns>
		public override string GetCategory()
		{
			// Returns the localized text stored under the "CategoryMeasurements" key through m_rm.
			return SydaTia.Localize.GetText(m_rm, "CategoryMeasurements");
		}
		#endregion

		#region Member: GetName
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <returns></returns>
		public override string GetName()
		{
			// Returns the localized text stored under the "NameViewMeasurement" key.
			return SydaTia.Localize.GetText(m_rm, "NameViewMeasurement");
		}
		#endregion

		#region Member: GetIndex
		/// <summary>
		/// Gets the index.
		/// </summary>
		/// <returns></returns>
		public override int GetIndex()
		{
			// The value is a constant, so this view reports the same index on every call.
			return 230;
		}
		#endregion

		#region Member: GetBitmap
		/// <summary>
		/// Gets the bitmap.
		/// </summary>
		/// <returns></returns>
		public override Bitmap GetBitmap()
		{
			// ResourceManager.GetObject returns an object, so it is cast to Bitmap. A missing
			// resource gives null, and a resource of another type makes the cast throw
			// InvalidCastException.
			return (Bitmap)m_rm.GetObject("ViewMeasurement32");
		}


        /// <summary>
        /// Stores the three database objects as given, with no null checks, so passing null simply
        /// clears the stored reference.
        /// </summary>
        public void SetDatabaseFacades( DalmeRex.Measurement meas, DalmeRex.HeatingSystem heat, DalmeRex.Customer cust ) {
            m_measurement = meas;
            m_customer = cust;
            m_heatingSystem = heat;
        }


		/// <summary>
		/// Replaces the current measurement ID and raises OnModulStateChanged only when the
		/// selection switches between none and some. For example, "" to "7" raises it with true,
		/// "7" to "8" raises nothing, and "8" to "" raises it with false. A null actualID throws at
		/// actualID.Length before the field is changed.
		/// </summary>
		public override void SetActualMeasurement(string actualID)
		{
			// Read before the field is overwritten; reading it after the assignment would always
			// match bNewID, and no state change would ever be raised.
			bool bOldID = m_strActualMeasurementID.Length > 0;
			bool bNewID = actualID.Length > 0;

			m_strActualMeasurementID = actualID;

			if (bOldID != bNewID)
				OnModulStateChanged(bNewID);
		}


		public override bool IsEnabled()
		{
			// Enabled exactly when an ID is set, the same test SetActualMeasurement uses to detect
			// state changes.
			return m_strActualMeasurementID.Length > 0;
		}

        
        #endregion
	}
}

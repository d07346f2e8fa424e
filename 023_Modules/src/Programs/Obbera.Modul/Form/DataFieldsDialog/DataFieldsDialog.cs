/*
 * Builds a modal picker that lets the user choose one report data field from a categorized tree
 * and returns the choice through InternationalName and LocalizedName. The constructor merges three
 * sources into one working field list: the report's own fields, the built-in catalog tables, and
 * extra tables switched on by program type, locale and a compliance-test flag. It then files each
 * name under a category and an optional subcategory, parsed from a "Category$Subcategory" string,
 * and drops every field that resolves to "Hide". Data entry template fields are added as a
 * separate branch. Selecting a field enables OK, and OK captures the chosen node before the form
 * closes.
 */
using System;
using System.Data;
using System.Linq;
using EBase = SydaTia;
using EDB = DalmeRex;
using EReport = BrateVan;
using EUI = Obbera.UI;
using Infragistics.Win.UltraWinToolbars;
using ControlDrawing = System.Drawing;
using Bitmap = Obbera.Modul.ReportDesign.DataFieldImage;
using System.Windows.Forms;
namespace Obbera.Modul.ReportDesign
{
    /// <summary>
    /// Liefert einen Dialog zur Auswahl eines Datenfelds aus den hinterlegten Feldern.
    /// </summary>
    internal class DataFieldsDialog : Form
    {
        /// <summary>
        /// Alle Datenfelder mit ihrer Kategorie und Unterkategorie (getrennt durch '$').
        /// </summary>
        private readonly DataFieldCategory[] m_dataFieldCategories = 
        {
            new DataFieldCategory( "CustomerCustomerID",                        "Hide" ),
            new DataFieldCategory( "CustomerCustomerIDShown",                   "Customer" ),
            new DataFieldCategory( "CustomerLastname",                          "Customer" ),
            new DataFieldCategory( "CustomerTitle",                             "Customer" ),
            new DataFieldCategory( "CustomerFirstName",                         "Customer" ),
            new DataFieldCategory( "CustomerAddName",                           "Customer" ),
            new DataFieldCategory( "CustomerLastName",                          "Customer" ),
            new DataFieldCategory( "CustomerNameComplete",                      "Customer" ),
            new DataFieldCategory( "CustomerStreet",                            "Customer" ),
            new DataFieldCategory( "CustomerCity",                              "Customer" ),
            new DataFieldCategory( "CustomerZIPCode",                           "Customer" ),
            new DataFieldCategory( "CustomerPostBox",                           "Customer" ),
            new DataFieldCategory( "CustomerPBZIPCode",                         "Customer" ),
            new DataFieldCategory( "CustomerPBCity",                            "Customer" ),
            new DataFieldCategory( "CustomerCountry",                           "Customer" ),
            new DataFieldCategory( "CustomerPhone",                             "Customer" ),
            new DataFieldCategory( "CustomerPhone2",                            "Customer" ),
            new DataFieldCategory( "CustomerMobile",                            "Customer" ),
            new DataFieldCategory( "CustomerFax",                               "Customer" ),
            new DataFieldCategory( "CustomerEmail",                             "Customer" ),
            new DataFieldCategory( "CustomerRemark",                            "Customer" ),
			new DataFieldCategory( "CustomerCityComplete",                        "Customer" ),
            new DataFieldCategory( "MeasurementStartTime",                      "Measurement" ),
            new DataFieldCategory( "MeasurementEndTime",                        "Measurement" ),
            new DataFieldCategory( "MeasurementDuration",     					"Measurement" ),
            new DataFieldCategory( "MeasurementInstrument",						"Measurement" ),
            new DataFieldCategory( "MeasurementSerialNumber",					"Measurement" ),
            new DataFieldCategory( "MeasurementCheckPressure",                  "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementGasType",                        "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementPipelineVolume",                 "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementVisualInspection",               "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementPipelineType",                   "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementServiceability",                 "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementTestType",                       "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementConnectionTypeToPipe",           "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementPipelineMaterial",               "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementPipelineCompressionConnectors",  "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementPipelineNominalDiameter",        "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementPressureDiffAllowed",            "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementTelltaleCount",                  "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementTelltaleNumber",                 "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementLeakageRateUncorrected",         "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementRemark",                         "Measurement" ),
			new DataFieldCategory( "MeasurementFuel",         					"Measurement$Fluegas" ),
			new DataFieldCategory( "MeasurementCO2max",         				"Measurement$Fluegas" ),
			new DataFieldCategory( "MeasurementO2Ref",         					"Measurement$Fluegas" ),
			new DataFieldCategory( "MeasurementOilDerivat",        				"Measurement$Fluegas" ),
			new DataFieldCategory( "MeasurementSmokeNumber1",         			"Measurement$Fluegas" ),
			new DataFieldCategory( "MeasurementSmokeNumber2",         			"Measurement$Fluegas" ),
			new DataFieldCategory( "MeasurementSmokeNumber3",         			"Measurement$Fluegas" ),
			new DataFieldCategory( "MeasurementSmokeNumberMean",         		"Measurement$Fluegas" ),
			new DataFieldCategory( "MeasurementSmokePumpNr",         			"Measurement$Fluegas" ),
			new DataFieldCategory( "MeasurementHCT",         					"Measurement$Fluegas" ),
			new DataFieldCategory( "MeasurementID",         					"Measurement" ),
			new DataFieldCategory( "MeasurementStabilizationTime",              "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementStabilizationTimeActual",        "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementStabilizationTimeRequired",      "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementMeasureTime",                    "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementAbsolutePressure",               "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementReferencePressure",              "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementVolume",                         "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementStartStabilization",             "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementStartMeasurement",               "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementStopMeasurement",                "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementPressure1",                      "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementPressure2",                      "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementPressureDiff",                   "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementTolerance",                      "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementLeakageRate",                    "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementTemperatureChange",              "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementRequiredPeriod",                 "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementTestMedium",                     "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementTestPassed",                     "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementTestFailed",                     "Measurement$Pressure" ),
            new DataFieldCategory( "MeasurementTesterName",                     "Measurement" ),
            new DataFieldCategory( "MeasurementAltitude",                       "Measurement$Refrigeration" ),
            new DataFieldCategory( "MeasurementPressureMode",                   "Measurement$Refrigeration" ),
            new DataFieldCategory( "MeasurementRefrigerant",                    "Measurement$Refrigeration" ),
	        new DataFieldCategory( "MeasurementFuelHumidity",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementLoadRange",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementNominalPower",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementFirmwareVersionProbe",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementFirmwareVersionBox",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementSerialNumberProbe",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementSerialNumberBox",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementLastServiceBox",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementLastServiceProbe",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementCOUncertainty95",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementMassUncertainty95",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementMassUncertainty75",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementFirmwareVersion",                    "Measurement" ),
	        new DataFieldCategory( "MeasurementSystemType",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementAmbientTemperature",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementAmbientHumidity",                    "Measurement$Particle" ),
	        new DataFieldCategory( "MeasurementParticleLimit",                    "Measurement$Particle" ),
			new DataFieldCategory("Print.MeasureType", "Measurement"),
            new DataFieldCategory( "OwnerCompany",                              "Owner" ),
            new DataFieldCategory( "OwnerStreet",                               "Owner" ),
            new DataFieldCategory( "OwnerCity",                                 "Owner" ),
            new DataFieldCategory( "OwnerPhone",                                "Owner" ),
            new DataFieldCategory( "OwnerFax",                                  "Owner" ),
            new DataFieldCategory( "OwnerMobile",                               "Owner" ),
            new DataFieldCategory( "OwnerEmail",                                "Owner" ),
            new DataFieldCategory( "OwnerHomepage",                             "Owner" ),
			new DataFieldCategory( "Print.Phone",                             	"Print" ),
			new DataFieldCategory( "Print.Fax",                             	"Print" ),
			new DataFieldCategory( "Print.Mobile",                           	"Print" ),
			new DataFieldCategory( "Print.Email",                           	"Print" ),
			new DataFieldCategory( "Print.Homepage",                        	"Print" ),
			new DataFieldCategory( "Print.Proprietor",                      	"Print" ),
			new DataFieldCategory( "Print.Operator",                       		"Print" ),
			new DataFieldCategory( "Print.Plant",                           	"Print" ),
			new DataFieldCategory( "Print.Measurement",                     	"Print" ),
			new DataFieldCategory( "Print.MeasureTypePrint",               		"Print" ),
			new DataFieldCategory( "Print.Start",                              	"Print" ),
			new DataFieldCategory( "Print.End",                                	"Print" ),
			new DataFieldCategory( "Print.Device",                         		"Print" ),
			new DataFieldCategory( "Print.SerialNumber",                        "Print" ),
			new DataFieldCategory( "Print.StabilizationTime",            		"Print" ),
			new DataFieldCategory( "Print.MeasureTime",                     	"Print" ),
			new DataFieldCategory( "Print.AbsolutePressure",              		"Print" ),
			new DataFieldCategory( "Print.ReferencePressure",              		"Print" ),
			new DataFieldCategory( "Print.StartStabilization",             		"Print" ),
			new DataFieldCategory( "Print.StartMeasurement",               		"Print" ),
			new DataFieldCategory( "Print.StopMeasurement",                		"Print" ),
			new DataFieldCategory( "Print.Volume",                              "Print" ),
			new DataFieldCategory( "Print.Pressure1",                           "Print" ),
			new DataFieldCategory( "Print.Pressure2",                           "Print" ),
			new DataFieldCategory( "Print.PressureDiff",                    	"Print" ),
			new DataFieldCategory( "Print.Tolerance",                      		"Print" ),
			new DataFieldCategory( "Print.LeakageRate",                     	"Print" ),
			new DataFieldCategory( "Print.TemperatureChange",              		"Print" ),
			new DataFieldCategory( "Print.Gastype",                         	"Print" ),
			new DataFieldCategory( "Print.Seconds",                        		"Print" ),
			new DataFieldCategory( "Print.Liter",                               "Print" ),
			new DataFieldCategory( "Print.Refrigerant",                    		"Print" ),
			new DataFieldCategory( "Print.MeasureTemplate",                		"Print" ),
			new DataFieldCategory( "Print.DurationActual",                 		"Print" ),
			new DataFieldCategory( "Print.DurationExpected",              		"Print" ),
			new DataFieldCategory( "Print.FirmwareVersion",                 	"Print" ),
			new DataFieldCategory( "Print.Types",                           	"Print" ),
			new DataFieldCategory( "Print.LastService",                      	"Print" ),
			new DataFieldCategory( "Print.ExtendedUncertainties",           	"Print" ),
			new DataFieldCategory( "Print.ParticleConcentration",           	"Print" ),
			new DataFieldCategory( "Print.COConcentration",                 	"Print" ),
			new DataFieldCategory( "Print.Fuel",                               	"Print" ),
			new DataFieldCategory( "Print.O2base",                           	"Print" ),
			new DataFieldCategory( "Print.CO2max",                           	"Print" ),
			new DataFieldCategory( "Print.FuelHumidity",                     	"Print" ),
			new DataFieldCategory( "Print.ParticleLimit",                  		"Print" ),
			new DataFieldCategory( "Print.AmbientTemperature",             		"Print" ),
			new DataFieldCategory( "Print.AmbientHumidity",                 	"Print" ),
			new DataFieldCategory( "Print.HeatCarrierTemperature",         		"Print" ),
			new DataFieldCategory( "Print.NominalPower",                   		"Print" ),
			new DataFieldCategory( "Print.LoadRange",                       	"Print" ),
			new DataFieldCategory( "Print.Confidenceinterval95",           		"Print" ),
			new DataFieldCategory( "Print.Signature",                       	"Print" ),
			new DataFieldCategory( "Print.Date",                           		"Print" ),
			new DataFieldCategory( "Print.ParticleBox",                     	"Print" ),
			new DataFieldCategory( "Print.Probe",                           	"Print" ),
			new DataFieldCategory( "Print.Place",                           	"Print" ),
			new DataFieldCategory( "Print.Analyzer",                         	"Print" ),
			new DataFieldCategory( "Print.AmbientTemperature",         			"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Allocation",       					"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Comment",       						"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Date",       							"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.DateTime",       						"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Difference",       					"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Evacuation",    	 					"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.LeakTest",       						"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.MeasurementLocation",       			"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.MeasurementProtocol",       			"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.MeasurePointBlue",       				"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.MeasurePointRed",       				"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Medium",       						"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.PressurePabs",       					"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Pressures",       					"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.ProbeType",      						"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Signature",      						"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Subcooling",      					"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Superheating",      					"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Target",      						"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Temperature",      					"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.Temperatures",      					"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.TestingCompany",      				"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.TheExpert",      						"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.TheOperator",      					"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.toWater",      						"Print$CoolingProtocol" ),
		    new DataFieldCategory( "Print.ActualTemperature",      				"Print$CoolingProtocol" ),
            new DataFieldCategory( "SystemSystemIDShown",                       "System" ),
            new DataFieldCategory( "SystemCity",                                "System$Address" ),
			new DataFieldCategory( "SystemStreet",                              "System$Address" ),
            new DataFieldCategory( "SystemSystemID",        					"Hide" ),
            new DataFieldCategory( "SystemOwnerAddress",        				"System$Address" ),
			new DataFieldCategory( "SystemZIPCode",            					"System$Address" ),
			new DataFieldCategory( "SystemPhone",                               "System$Address" ),
			new DataFieldCategory( "SystemMobile",        				    	"System$Address" ),
			new DataFieldCategory( "SystemFax",            						"System$Address" ),
			new DataFieldCategory( "SystemEMail",                               "System$Address" ),
		    new DataFieldCategory( "SystemBoilerManufacturer",  				"System$Boiler" ),
			new DataFieldCategory( "SystemBoilerType",         					"System$Boiler" ),
			new DataFieldCategory( "SystemBoilerPower",        					"System$Boiler" ),
			new DataFieldCategory( "SystemBoilerYear",         					"System$Boiler" ),
            new DataFieldCategory( "SystemFurnaceYear",                         "System$Furnace" ),
            new DataFieldCategory( "SystemPipeType",       					    "System$Installation" ),
            new DataFieldCategory( "SystemPipeLength",                          "System$Installation" ),
            new DataFieldCategory( "SystemPipeWidth",                           "System$Installation" ),
            new DataFieldCategory( "SystemPipeVolume",                          "System$Installation" ),
            new DataFieldCategory( "SystemTelltaleNumber",       				"System$Installation" ),
            new DataFieldCategory( "SystemCustomerID",                          "System" ),
			new DataFieldCategory( "SystemContactPerson",      					"System$Address" ),
			new DataFieldCategory( "SystemOperatingPressure",          			"System$Installation" ),
			new DataFieldCategory( "SystemFactoryNumber",          				"System$Installation" ),
			new DataFieldCategory( "SystemTelltaleNumber$01",        			"System$InstallationEE" ),
			new DataFieldCategory( "SystemFactoryNumber$01",        			"System$InstallationEE" ),
			new DataFieldCategory( "SystemFurnaceFuel$01",        				"System$InstallationEE" ),
			new DataFieldCategory( "SystemSpecial01",        					"System$SpecialData" ),
			new DataFieldCategory( "SystemSpecial02",        					"System$SpecialData" ),
			new DataFieldCategory( "SystemSpecial03",        					"System$SpecialData" ),
			new DataFieldCategory( "SystemSpecial04",        					"System$SpecialData" ),
			new DataFieldCategory( "SystemSpecial05",        					"System$SpecialData" ),
			new DataFieldCategory( "SystemSpecial06",        					"System$SpecialData" ),
			new DataFieldCategory( "SystemSpecial07",        					"System$SpecialData" ),
			new DataFieldCategory( "SystemSpecial08",        					"System$SpecialData" ),
			new DataFieldCategory( "SystemSpecial09",        					"System$SpecialData" ),
			new DataFieldCategory( "SystemSpecial10",        					"System$SpecialData" ),
			new DataFieldCategory( "VAR0",        								"System$InputFields" ),
			new DataFieldCategory( "VAR1",        								"System$InputFields" ),
			new DataFieldCategory( "VAR2",        								"System$InputFields" ),
			new DataFieldCategory( "VAR3",        								"System$InputFields" ),
			new DataFieldCategory( "VAR4",        								"System$InputFields" ),
			new DataFieldCategory( "VAR5",        								"System$InputFields" ),
			new DataFieldCategory( "VAR6",        								"System$InputFields" ),
			new DataFieldCategory( "VAR7",        								"System$InputFields" ),
			new DataFieldCategory( "VAR8",        								"System$InputFields" ),
			new DataFieldCategory( "VAR9",        								"System$InputFields" ),
			new DataFieldCategory( "VAR10",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR11",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR12",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR13",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR14",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR15",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR16",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR17",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR18",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR19",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR20",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR21",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR22",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR23",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR24",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR25",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR26",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR27",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR28",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR29",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR30",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR31",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR32",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR33",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR34",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR35",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR36",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR37",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR38",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR39",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR40",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR41",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR42",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR43",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR44",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR45",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR46",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR47",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR48",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR49",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR50",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR51",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR52",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR53",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR54",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR55",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR56",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR57",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR58",        								"System$InputFields16" ),
			new DataFieldCategory( "VAR59",        								"System$InputFields16" ),
			new DataFieldCategory( "SystemPitotFactor",        					"System$Flow" ),
			new DataFieldCategory( "SystemCrossDimA",        					"System$Flow" ),
			new DataFieldCategory( "SystemCrossDimB",        					"System$Flow" ),
			new DataFieldCategory( "SystemDewpAmbAir",        					"System$Flow" ),
			new DataFieldCategory( "SystemHumAmbAir",        					"System$Flow" ),
			new DataFieldCategory( "SystemAbsPressure",        					"System$Flow" ),
			new DataFieldCategory( "SystemCrossSectionType",        			"System$Flow" ),
			new DataFieldCategory( "SystemOffsetFactor",        				"System$Flow" ),
			new DataFieldCategory( "SystemTempAmbAir",        					"System$Flow" ),
			new DataFieldCategory( "SystemInstallDate",            				"Hide" ),
			new DataFieldCategory( "SystemMaintenanceInterval",            		"Hide" ),
			new DataFieldCategory( "SystemLastMaintenance",            			"Hide" ),
			new DataFieldCategory( "SystemNextMaintenance",            			"Hide" ),
			new DataFieldCategory( "SystemSelection",            				"Hide" ),
			new DataFieldCategory( "SystemNozzleSize",      					"System$Installation" ),
			new DataFieldCategory( "SystemSprayAngle",      					"System$Installation" ),
			new DataFieldCategory( "SystemOilPressure",      					"System$Installation" ),
			new DataFieldCategory( "SystemRemark",            					"System" ), 
			new DataFieldCategory( "SystemCityComplete",                        "System$Address" ),
			new DataFieldCategory( "SystemIdentifier",            				"System" ),
			new DataFieldCategory( "SystemDataSheet",            				"Hide" ),
			new DataFieldCategory( "SystemBoilerPowerText",            			"System$Boiler" ),
			new DataFieldCategory( "SystemBoilerPowerUnit",            			"System$Boiler" ),
			new DataFieldCategory( "SystemRefrigerant",            				"System$CoolingDevice" ),
			new DataFieldCategory( "SystemAltitude",            				"System$CoolingDevice" ),
			new DataFieldCategory( "SystemFillUpRefrigerant",            		"System$CoolingDevice" ),
			new DataFieldCategory( "SystemFillupOil",            				"System$CoolingDevice" ),
			new DataFieldCategory( "SystemMaxPressLow",            				"System$CoolingDevice" ),
			new DataFieldCategory( "SystemMaxPressHigh",            			"System$CoolingDevice" ),
			new DataFieldCategory( "SystemFurnaceManufacturer",            		"System$Furnace" ),
			new DataFieldCategory( "SystemFurnaceType",            				"System$Furnace" ),
			new DataFieldCategory( "SystemFurnacePower",            			"System$Furnace" ),
			new DataFieldCategory( "SystemFurnaceFuel",            				"System$Furnace" ),
			new DataFieldCategory( "SystemFurnacePowerText",            		"System$Furnace" ),
			new DataFieldCategory( "SystemFurnaceSerialNumber",            		"System$Furnace" ),
			new DataFieldCategory( "SystemFurnaceOrderNumber",            		"System$Furnace" ),
			new DataFieldCategory( "SystemFurnacePowerUnit",            		"System$Furnace" ),
			new DataFieldCategory( "ApplicationData",            				"Hide" ),
			new DataFieldCategory( "AllRequiredFields",            				"Hide" ),
			new DataFieldCategory( "Abgasverlust",								"HeatingCheck$Input" ),
			new DataFieldCategory( "AbgasverlustGeraet",						"HeatingCheck$Input" ),
			new DataFieldCategory( "AbgasverlustManuell",						"HeatingCheck$Input" ),
			new DataFieldCategory( "Anlagenart",								"HeatingCheck$Input" ),
			new DataFieldCategory( "AutoBemerkungen",							"HeatingCheck$Input" ),
			new DataFieldCategory( "Baujahr",									"HeatingCheck$Input" ),
			new DataFieldCategory( "Bemerkungen",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Betriebsweise",								"HeatingCheck$Input" ),
			new DataFieldCategory( "BetriebsweiseRaumluftabhängig",				"HeatingCheck$Input" ),
			new DataFieldCategory( "BetriebsweiseRaumluftunabhaengig",			"HeatingCheck$Input" ),
			new DataFieldCategory( "BetriebsweiseSonstiges",					"HeatingCheck$Input" ),
			new DataFieldCategory( "BetriebsweiseSonstigesText",				"HeatingCheck$Input" ),
			new DataFieldCategory( "DataSheet",									"Hide"	),
			new DataFieldCategory( "FeuerstaetteEinzelgeraet",					"HeatingCheck$Input" ),
			new DataFieldCategory( "FeuerstaetteSonstiges",						"HeatingCheck$Input" ),
			new DataFieldCategory( "FeuerstaetteSonstigeText",					"HeatingCheck$Input" ),
			new DataFieldCategory( "FeuerstaetteZentralheizkessel",				"HeatingCheck$Input" ),
			new DataFieldCategory( "Gebaeudeart",								"HeatingCheck$Input" ),
			new DataFieldCategory( "HeizlastBekannt",							"HeatingCheck$Input" ),
			new DataFieldCategory( "BrauchwasserJa",							"HeatingCheck$Input" ),
			new DataFieldCategory( "BrauchwasserNein",							"HeatingCheck$Input" ),
			new DataFieldCategory( "Breite",									"HeatingCheck$Input" ),
			new DataFieldCategory( "BreiteDeckel",								"HeatingCheck$Input" ),
			new DataFieldCategory( "BreiteFront",								"HeatingCheck$Input" ),
			new DataFieldCategory( "BreiteLinks",								"HeatingCheck$Input" ),
			new DataFieldCategory( "BreiteRechts",								"HeatingCheck$Input" ),
			new DataFieldCategory( "BreiteRects",								"HeatingCheck$Input" ),
			new DataFieldCategory( "BreiteRueck",								"HeatingCheck$Input" ),
			new DataFieldCategory( "BreiteUnten",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Brennstoff",								"HeatingCheck$Input" ),
			new DataFieldCategory( "BrennstoffErdgas",							"HeatingCheck$Input" ),
			new DataFieldCategory( "BrennstoffFluessiggas",						"HeatingCheck$Input" ),
			new DataFieldCategory( "BrennstoffHeizoel",							"HeatingCheck$Input" ),
			new DataFieldCategory( "BrennstoffPellets",							"HeatingCheck$Input" ),
			new DataFieldCategory( "BrennstoffSonstiger",						"HeatingCheck$Input" ),
			new DataFieldCategory( "BrennstoffSonstigerText",					"HeatingCheck$Input" ),
			new DataFieldCategory( "BrennwertJa",								"HeatingCheck$Input" ),
			new DataFieldCategory( "BrennwertNein",								"HeatingCheck$Input" ),
			new DataFieldCategory( "DaemmungSonstigerWert",						"HeatingCheck$Input" ),
			new DataFieldCategory( "Errichtung",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Feuerstättenart",							"HeatingCheck$Input" ),
			new DataFieldCategory( "FussbodenEinzel",							"HeatingCheck$Input" ),
			new DataFieldCategory( "FussbodenHand",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Fußbodenheizung",							"HeatingCheck$Input" ),
			new DataFieldCategory( "FussbodenZeit",								"HeatingCheck$Input" ),
			new DataFieldCategory( "GebaeudeEFH",								"HeatingCheck$Input" ),
			new DataFieldCategory( "GebaeudeMFH",								"HeatingCheck$Input" ),
			new DataFieldCategory( "GebaeudeNWG",								"HeatingCheck$Input" ),
			new DataFieldCategory( "GebaeudeREH",								"HeatingCheck$Input" ),
			new DataFieldCategory( "GebaeudeRH",								"HeatingCheck$Input" ),
			new DataFieldCategory( "GebaeudeartSonstiges",						"HeatingCheck$Input" ),
			new DataFieldCategory( "Geschosshoehe",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Geschosszahl",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Heizkoerper",								"HeatingCheck$Input" ),
			new DataFieldCategory( "HeizkoerperHand",							"HeatingCheck$Input" ),
			new DataFieldCategory( "HeizkoerperOhneCENCER",						"HeatingCheck$Input" ),
			new DataFieldCategory( "HeizkoerperRegler",							"HeatingCheck$Input" ),
			new DataFieldCategory( "HeizkoerperThermoAlt",						"HeatingCheck$Input" ),
			new DataFieldCategory( "HeizkoerperThermoNeu",						"HeatingCheck$Input" ),
			new DataFieldCategory( "HeizkoerperUnguenstig",						"HeatingCheck$Input" ),
			new DataFieldCategory( "Heizlast",									"HeatingCheck$Input" ),
			new DataFieldCategory( "Hersteller",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Hoehe",										"HeatingCheck$Input" ),
			new DataFieldCategory( "HoeheDeckel",								"HeatingCheck$Input" ),
			new DataFieldCategory( "HoeheFront",								"HeatingCheck$Input" ),
			new DataFieldCategory( "HoeheLinks",								"HeatingCheck$Input" ),	
			new DataFieldCategory( "HoeheRechts",								"HeatingCheck$Input" ),
			new DataFieldCategory( "HoeheUnten",								"HeatingCheck$Input" ),
			new DataFieldCategory( "HoeheRueck",								"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleichJa",								"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleichNein",							"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleichTeil",							"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleich1PumpeJa",						"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleich1PumpeNein",						"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleichEinrohrJa",						"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleichEinrohrNein",					"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleichUber500Ja",						"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleichUber500Nein",					"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleichUnter500Ja",						"HeatingCheck$Input" ),
			new DataFieldCategory( "HydAbgleichUnter500Nein",					"HeatingCheck$Input" ),
		    new DataFieldCategory( "SystemPipeType",							"HeatingCheck$Input" ),	
			new DataFieldCategory( "TempRueckOben",								"HeatingCheck$Input" ),
			new DataFieldCategory( "TempRueckUnten",							"HeatingCheck$Input" ),
			new DataFieldCategory( "Kesselleistung",							"HeatingCheck$Input" ),
			new DataFieldCategory( "Nennwärmeleistung",							"HeatingCheck$Input" ),
			new DataFieldCategory( "Nutzflaeche",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Oberflaechenverlust",						"HeatingCheck$Input" ),
			new DataFieldCategory( "OberflaechenverlustAusTemp",				"HeatingCheck$Input" ),
			new DataFieldCategory( "OberflaechenverlustGemessen",				"HeatingCheck$Input" ),
			new DataFieldCategory( "PumpeDim",									"HeatingCheck$Input" ),
			new DataFieldCategory( "PumpeHoch",									"HeatingCheck$Input" ),
			new DataFieldCategory( "PumpeKorrekt",								"HeatingCheck$Input" ),
			new DataFieldCategory( "PumpeUeberdim",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Raumtemperatur",							"HeatingCheck$Input" ),
			new DataFieldCategory( "RegelungFalsch",							"HeatingCheck$Input" ),
			new DataFieldCategory( "RegelungKeine",								"HeatingCheck$Input" ),
			new DataFieldCategory( "RegelungRaum",								"HeatingCheck$Input" ),
			new DataFieldCategory( "RegelungWitterung",							"HeatingCheck$Input" ),
			new DataFieldCategory( "RohrDaemmungEnEV",							"HeatingCheck$Input" ),
			new DataFieldCategory( "RohrDaemmungMaessig",						"HeatingCheck$Input" ),
			new DataFieldCategory( "RohrDaemmungOhne",							"HeatingCheck$Input" ),
			new DataFieldCategory( "RohrDaemmungSonst",							"HeatingCheck$Input" ),
			new DataFieldCategory( "Schlussformel",								"HeatingCheck$Input" ),
			new DataFieldCategory( "TagInspektion",								"HeatingCheck$Input" ),	
			new DataFieldCategory( "TempDeckel",								"HeatingCheck$Input" ),
			new DataFieldCategory( "TempFront",									"HeatingCheck$Input" ),
			new DataFieldCategory( "TempLinks",									"HeatingCheck$Input" ),
			new DataFieldCategory( "TempRechts",								"HeatingCheck$Input" ),
			new DataFieldCategory( "TempRueck",									"HeatingCheck$Input" ),
			new DataFieldCategory( "TempUnten",									"HeatingCheck$Input" ),
			new DataFieldCategory( "TempVorneOben",								"HeatingCheck$Input" ),
			new DataFieldCategory( "TempVorneUnten",							"HeatingCheck$Input" ),
			new DataFieldCategory( "Tiefe",										"HeatingCheck$Input" ),
			new DataFieldCategory( "Ventilationsverluste",						"HeatingCheck$Input" ),
			new DataFieldCategory( "VentilationsverlusteGeraet",				"HeatingCheck$Input" ),
			new DataFieldCategory( "VentilationsverlusteManuell",				"HeatingCheck$Input" ),
			new DataFieldCategory( "Waermeschutzstandard",						"HeatingCheck$Input" ),
			new DataFieldCategory( "Waermeschutzstandard1977",					"HeatingCheck$Input" ),
			new DataFieldCategory( "Waermeschutzstandard1978",					"HeatingCheck$Input" ),
			new DataFieldCategory( "Waermeschutzstandard1984",					"HeatingCheck$Input" ),
			new DataFieldCategory( "Waermeschutzstandard1995",					"HeatingCheck$Input" ),
			new DataFieldCategory( "Waermeschutzstandard2002",					"HeatingCheck$Input" ),
			new DataFieldCategory( "Wohneinheiten",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Zeitsteuerung",								"HeatingCheck$Input" ),
			new DataFieldCategory( "Heizungscheck.Abgasverlust",				"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Anlagenart",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Baujahr",						"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Betriebsweise",				"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Brennstoff",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Brennwert",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Empfehlung",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.FussEinzel",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Gebaeudeart",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Heizlast",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.HeizlastText",				"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.HerstellerTyp",				"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Feuerstaettenart",			"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.FussHand",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.FussZeit",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Handrad",						"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.HydraulischerAbgleich",		"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Kesselueberdimensionierung",	"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Nutzflaeche",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Oberflaechenverlust",			"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.OhneCencer",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Pumpe",						"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Punkte",						"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.PunkteSumme",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.PunkteSummeText",				"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.PunkteWaermeerzeuger",		"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.PunkteWaermeerzeugerText",	"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.PunkteWaermeuebergabe",		"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.PunkteWaermeuebergabeText",	"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.PunkteWaermeverteilung",		"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.PunkteWaermeverteilungText",	"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Regelung",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Regler",						"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Rohrleitungsdaemmung",		"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.TextSeite3",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.ThermoAlt",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.ThermoNeu",					"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Ventilationsverlust",			"HeatingCheck$Output" ),
			new DataFieldCategory( "Heizungscheck.Waermeschutzstandard",		"HeatingCheck$Output" )
        };

        /// <summary>
        /// Additional datafield, which are only available in pressure austrian versions of Obbera350 and Obbera454
        /// </summary>
        private readonly DataFieldCategory[] m_dataFieldCategoriesPressureAustria =
        {
            new DataFieldCategory( "LeakageLiterPerHourSupplyLine",                 "Measurement$Pressure"),
            new DataFieldCategory( "LeakageLiterPerHourDistributionLine",           "Measurement$Pressure"),
            new DataFieldCategory( "LeakageLiterPerHourBothLines",                  "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityFullSupplyLine",                  "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityFullDistributionLine",            "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityFullBothLines",                   "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityFourWeeksSupplyLine",             "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityFourWeeksDistributionLine",       "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityFourWeeksBothLines",              "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityTwelveMonthsSupplyLine",          "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityTwelveMonthsDistributionLine",    "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityTwelveMonthsBothLines",           "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityNoneSupplyLine",                  "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityNoneDistributionLine",            "Measurement$Pressure"),
            new DataFieldCategory( "ServiceabilityNoneBothLines",                   "Measurement$Pressure"),
        };

        /// <summary>
        /// Additional datafield, which are only available in attestation versions of Obbera330
        /// </summary>
        private readonly DataFieldCategory[] m_dataFieldCategoriesAttestation =
        {
		    new DataFieldCategory("MeasurementBoilerBrand",        				"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementBoilerModel",        				"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementBurnerBrand",        				"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementBurnerModel",        				"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementInjectorType",        			"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementSerialNumberBoiler",        		"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementBoilerModelType",        			"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementSmokeOutletType",        			"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementBoilerType",        				"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementNoxEmissionClass",        		"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementNoxEmissionClassGasOther",        "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementParticleText",        			"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementC3H8",        					"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementBoilerInitiation",        		"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementBurnerInitiation",        		"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementLastServiceHeatingSystem",        "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementLastVisitChimneySweeper",        	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementActualPower",        				"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementReferencePower",        			"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementPressureInjection",        		"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementCOAmb",        					"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementDraft",        					"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationVentilationOK",        "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationBoilerCleaned",        "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationChimneyIsolationOK",   "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationHotWaterSettingOK",    "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationTempAndTimeOK",        "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationHeaterUseThermostates","Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationHouseIsolationChecked","Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationHeatingIsolationChecked","Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationCentralControlActive",       "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationControlTerminalUsed",        "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationRoomThermostatesUsed",       "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationRoomTemperatureEqual",       "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationTubesClean",       	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationSystemWellDimensioned","Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationTipCondensingBoiler",  "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationTipBlueFlameBurner",   "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationTipHeatPump",        	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationTipSolarThermalEnergy","Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationTipBiomassIntegration","Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationPilotLightOk",       	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationExtraktorOk",       	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationConnectingPipeOk",     "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationSafetyCheck",       	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationFlowOk",               "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationExhaustSystemCleaned", "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationBurnerCleaned",       	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationFiltersCleaned",       "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationHeatingCleaned",       "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationPumpChecked",       	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationGrateCleaned",         "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationCompleteSystemChecked","Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationRegulationChecked",    "Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationConnectionDistractionChecked","Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationSealingOk",			"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationVentilationCleaned",	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationSupplySystemOk",      	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAttestationAshesCompletelyRemoved","Measurement$Attestation" ),	
		    new DataFieldCategory("MeasurementAttestationCOResult",          	"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementAT",        						"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementCO",        						"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementNOX",        						"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementCO2",        						"Measurement$Attestation" ),
		    new DataFieldCategory("MeasurementO2",        						"Measurement$Attestation" )
        };

        /// <summary>
        /// Zusätzliche Datenfelder, die nur bei Boilern für die Ecuadro-Version benötigt werden
        /// </summary>
        private readonly DataFieldCategory[] m_dataFieldCategoriesEK =
        {
            new DataFieldCategory("SystemBoilerManufacturer",  "System$CoolingDevice"),
            new DataFieldCategory("SystemBoilerType",         "System$CoolingDevice"),
            new DataFieldCategory("SystemBoilerYear",         "System$CoolingDevice"),
            new DataFieldCategory("SystemTelltaleNumber",       "System$CoolingDevice")
        };
        
		/// <summary>
		/// Additional datafield, which are only available if the current instrument has a compliance test option
		/// </summary>
		private readonly DataFieldCategory[] m_dataFieldCategoriesCT =
        {
            new DataFieldCategory("CustomerComplThirdPCompanyName", "Folder$ComplianceTest"),
            new DataFieldCategory("CustomerComplThirdPPerson", "Folder$ComplianceTest"),
            new DataFieldCategory("CustomerComplThirdPStreet", "Folder$ComplianceTest"),
            new DataFieldCategory("CustomerComplThirdPCity", "Folder$ComplianceTest"),
            new DataFieldCategory("CustomerComplThirdPZipcode", "Folder$ComplianceTest"),
            new DataFieldCategory("CustomerComplThirdPPoBox", "Folder$ComplianceTest"),
            new DataFieldCategory("CustomerComplThirdPPoZipCode", "Folder$ComplianceTest"),
            new DataFieldCategory("CustomerComplThirdPPhone", "Folder$ComplianceTest"),
            new DataFieldCategory("CustomerComplThirdPEmail", "Folder$ComplianceTest"),
            new DataFieldCategory("CustomerComplThirdPPoCity", "Folder$ComplianceTest"),

            new DataFieldCategory("SystemComplThirdPCompanyName", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPPerson", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPStreet", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPCity", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPZipcode", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPPoBox", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPPoZipCode", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPPhone", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPEmail", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPPoCity", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPRemark", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplThirdPSameasFolder", "System$ComplianceTest"),
            new DataFieldCategory("SystemComplDescription", "System"),
            new DataFieldCategory("SystemComplSicNaics", "System"),

            new DataFieldCategory("SystemComplTestDataDate", "System$ComplianceTestData"),
            new DataFieldCategory("SystemComplTestDataType", "System$ComplianceTestData"),
            new DataFieldCategory("SystemComplTestDataPoint", "System$ComplianceTestData"),
            new DataFieldCategory("SystemComplTestDataMmBtu", "System$ComplianceTestData"),
            new DataFieldCategory("SystemComplTestDataPsig", "System$ComplianceTestData"),
            new DataFieldCategory("SystemComplTestDataPermittedLoad", "System$ComplianceTestData"),
            new DataFieldCategory("SystemComplTestDataFuelUsage", "System$ComplianceTestData"),
            new DataFieldCategory("SystemComplTestDataFuelFrom", "System$ComplianceTestData"),
            new DataFieldCategory("SystemComplTestDataHourOperated", "System$ComplianceTestData"),
            new DataFieldCategory("SystemComplTestDataFuelHeatContent", "System$ComplianceTestData"),

            new DataFieldCategory("SystemComplEquipment", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentId", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentManufacturer", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentModel", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentSerial", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentSiteRated", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentSiteRpm", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentPermitNo", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentPermitNOx", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentPermitCo", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentPermitUnit", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentPermitLoad", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentO2Correct", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentText", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplEquipmentType", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplFuelConsumptionUnit", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplFuelEngineHorsepower", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplFuelFFactor", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplFuelHeatInput", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplFuelHeatContentUnit", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplFuelName", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplFuelSpecificFuelComsumption", "System$ComplianceEquipmentType"),
            new DataFieldCategory("SystemComplFuelType", "System$ComplianceEquipmentType"),

            new DataFieldCategory("Compliance.Above90Percent", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.CO_GM_HP_HRS", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.CO_LB_HR", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.CO_LB_MMBTU", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.CorrCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.CorrNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.CorrNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.CorrNOx", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.CorrO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DecisionCellTemp", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DecisionCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DecisionFlow", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DecisionNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DecisionNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DecisionO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DevCellTemp", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DevCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DevFlow", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DevNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DevNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.DevO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.EngineHorsepower", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.MeanCellTemp", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.MeanCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.MeanFlow", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.MeanNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.MeanNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.MeanO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.NOX_GM_HP_HRS", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.NOX_LB_HR", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.NOX_LB_MMBTU", "Measurement$ComplianceTesting"),

            new DataFieldCategory("Compliance.PostCheck.SpanTestCalibrationGasCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.SpanTestCalibrationGasNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.SpanTestCalibrationGasNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.SpanTestCalibrationGasO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.SpanTestMeasuredCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.SpanTestMeasuredNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.SpanTestMeasuredNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.SpanTestMeasuredO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.InterferenceTestMeasuredCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.InterferenceTestMeasuredNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.InterferenceTestMeasuredNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.InterferenceTestMeasuredO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.ZeroTestMeasuredCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.ZeroTestMeasuredNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.ZeroTestMeasuredNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.ZeroTestMeasuredO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheck.GasNames", "Measurement$ComplianceTesting"),
            
            new DataFieldCategory("Compliance.PreCheck.SpanTestCalibrationGasCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.SpanTestCalibrationGasNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.SpanTestCalibrationGasNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.SpanTestCalibrationGasO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.SpanTestMeasuredCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.SpanTestMeasuredNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.SpanTestMeasuredNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.SpanTestMeasuredO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.InterferenceTestMeasuredCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.InterferenceTestMeasuredNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.InterferenceTestMeasuredNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.InterferenceTestMeasuredO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.ZeroTestMeasuredCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.ZeroTestMeasuredNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.ZeroTestMeasuredNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.ZeroTestMeasuredO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheck.GasNames", "Measurement$ComplianceTesting"),

            new DataFieldCategory("Compliance.StabilityCheck.SpanTestCalibrationGasCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StabilityCheck.SpanTestCalibrationGasNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StabilityCheck.SpanTestCalibrationGasNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StabilityCheck.SpanTestCalibrationGasO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StabilityCheck.SpanTestMeasuredCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StabilityCheck.SpanTestMeasuredNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StabilityCheck.SpanTestMeasuredNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StabilityCheck.SpanTestMeasuredO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StabilityCheck.GasNames", "Measurement$ComplianceTesting"),

            new DataFieldCategory("Compliance.RepeatabilityCheck.SpanTestCalibrationGasCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.RepeatabilityCheck.SpanTestCalibrationGasNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.RepeatabilityCheck.SpanTestCalibrationGasNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.RepeatabilityCheck.SpanTestCalibrationGasO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.RepeatabilityCheck.SpanTestMeasuredCO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.RepeatabilityCheck.SpanTestMeasuredNO", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.RepeatabilityCheck.SpanTestMeasuredNO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.RepeatabilityCheck.SpanTestMeasuredO2", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.RepeatabilityCheck.GasNames", "Measurement$ComplianceTesting"),

            new DataFieldCategory("Compliance.RepeatabilityCheckDate", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StabilityCheckDate", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PostCheckDate", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.PreCheckDate", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StartDate", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StartTime", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StopDate", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.StopTime", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.TestDate", "Measurement$ComplianceTesting"),
            new DataFieldCategory("Compliance.Today", "Measurement$ComplianceTesting"),

            new DataFieldCategory("0:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("0:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("0:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("0:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("0:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("0:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("1:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("1:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("1:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("1:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("1:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("1:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("2:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("2:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("2:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("2:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("2:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("2:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("3:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("3:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("3:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("3:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("3:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("3:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("4:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("4:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("4:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("4:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("4:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("4:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:15_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:15_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:15_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:15_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:15_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:15_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:30_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:30_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:30_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:30_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:30_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:30_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:45_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:45_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:45_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:45_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:45_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("5:45_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:15_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:15_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:15_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:15_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:15_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:15_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:30_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:30_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:30_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:30_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:30_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:30_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:45_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:45_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:45_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:45_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:45_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("6:45_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("7:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("7:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("7:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("7:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("7:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("7:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("8:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("8:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("8:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("8:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("8:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("8:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("9:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("9:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("9:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("9:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("9:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("9:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("10:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("10:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("10:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("10:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("10:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("10:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("11:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("11:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("11:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("11:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("11:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("11:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("12:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("12:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("12:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("12:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("12:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("12:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("13:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("13:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("13:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("13:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("13:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("13:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("14:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("14:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("14:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("14:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("14:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("14:00_ppm_NO2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("15:00_%_O2", "Measurement$CTMeasureValues"),
            new DataFieldCategory("15:00_°F_CellTemp", "Measurement$CTMeasureValues"),
            new DataFieldCategory("15:00_l/min_Flow", "Measurement$CTMeasureValues"),
            new DataFieldCategory("15:00_ppm_CO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("15:00_ppm_NO", "Measurement$CTMeasureValues"),
            new DataFieldCategory("15:00_ppm_NO2", "Measurement$CTMeasureValues"),
        };

        /// <summary>
        /// Der vorbelegende Baumknoten der Datenfeldliste
        /// </summary>
        private TreeNode       m_nodeDataEntryField;

        /// <summary>
        /// Resource manager for this module's embedded resources. It supplies the window icon, the
        /// folder and text bitmaps, and every localized caption read through
        /// EBase.Localize.GetText. It therefore has to exist before any of those lookups run, and
        /// it is kept as a field so that OnTreeViewClick can still read the default info text after
        /// construction.
        /// </summary>
        private System.Resources.ResourceManager    m_rm;
        /// <summary>
        /// Fill-docked container for the tree, the info box and both buttons. All fixed pixel
        /// positions set in the constructor are relative to this panel, not to the form's client
        /// area.
        /// </summary>
        private Panel               m_panel;
        /// <summary>
        /// Working field list keyed by internal field name, with the display text as the value. It
        /// starts as a copy of the report's fields and is then extended with every catalog entry
        /// through AddDataFieldCategory. The tree is built from it, and LocalizedName reads from it
        /// again after the dialog closes.
        /// </summary>
        private EBase.FieldList     m_fieldsReport;
        /// <summary>
        /// Category tree. Root nodes are category folders. Second-level nodes are subcategory
        /// folders, field leaves, or data entry template folders. Third-level nodes are field
        /// leaves below a subcategory or a template. Only field leaves carry a Tag, which holds the
        /// internal name the dialog hands back.
        /// </summary>
        private TreeView            m_treeView;
        /// <summary>
        /// Shows the help text of the selected field, or the localized "no field info" text when
        /// the lookup returns nothing. It is placed directly under the tree.
        /// </summary>
        private EUI.Controls.TInfoBox         m_infoField;
        /// <summary>
        /// Starts disabled. OnTreeViewClick enables it only while a node with a non-null Tag is
        /// selected, and it is also the form's AcceptButton.
        /// </summary>
        private EUI.Controls.TButtonX         m_buttonOK;
        /// <summary>
        /// Node captured when OK is pressed; nothing else writes it. It stays null after Cancel or
        /// any other way of closing, and in that case InternationalName and LocalizedName both
        /// return null.
        /// </summary>
        private TreeNode m_nodeChosen;
        /// <summary>
        /// Cancel button and the form's CancelButton. Pressing it sets DialogResult.Cancel,
        /// detaches the handlers and closes the form without touching m_nodeChosen.
        /// </summary>
        private EUI.Controls.TButtonX         m_buttonCancel;

        /// <summary>
        /// Konstruktor des Dialogs. Zusammenstellung der Datenfelder in einer Baumstruktur
        /// sowie Anlegen der Buttons.
        /// </summary>
        public DataFieldsDialog( EBase.ProgramType programType, EReport.TReport report , EDB.Database database)
        {
            // A Config is opened on the same database only to read the compliance-test option.
            // That flag decides whether the compliance-test table is merged into the working list,
            // and whether it is searched for a category when a field is filed into the tree.
            EDB.Config config = new EDB.Config( database );

            bool ct = config.HasComplianceTest;

            // The report's current data fields are the starting point. Names that appear in no
            // catalog table keep the default category "User" in the build loop, so they end up in
            // a "User" folder instead of being dropped.
            EBase.FieldList dataFields = report.DataFields;

            // TopMost keeps the picker above other non-topmost windows while it is open.
            TopMost = true;

            // Layout is suspended while the controls and tree nodes are created. It is resumed
            // once at the end of the constructor, so the positions and sizes set in between are
            // applied together.
            SuspendLayout();

            // Kopiere die Datenfelder des Berichts in die FieldListe
            m_fieldsReport = new EBase.FieldList();
            // i holds the count and j walks from 0 to count-1. Each name and value pair is copied
            // into a fresh list, so the catalog merge below writes into m_fieldsReport and leaves
            // report.DataFields as it was. An empty report list skips the loop, and the tree is
            // then built from catalog entries only.
            for (int i = dataFields.Count, j = 0; j < i; j++)
            {
                m_fieldsReport.AddField(
                    dataFields.GetFieldName(j),
                    dataFields.GetField(j)
                    );
            }

            // Every entry of the main catalog is set on the working list, including the ones filed
            // under "Hide". Hidden entries are filtered out later, when nodes are created, not
            // here. This is why they still exist in m_fieldsReport afterwards.
            AddDataFieldCategory(m_dataFieldCategories);

            // Zusätzliche Datenfelder hinzunehmen, die nur bei Boilern benötigt werden
            // Datenfelder der Ecuadro-Version hinzunehmen, die dort nur bei Boilern mit angezeigt werden sollen.
            if (programType == EBase.ProgramType.ecuador)
                AddDataFieldCategory(m_dataFieldCategoriesEK);

            // For oilExpert, at most one extra table is merged, chosen by locale ID. 1036 (French,
            // France) adds the attestation fields and 3079 (German, Austria) adds the Austrian
            // pressure fields. Any other locale ID adds neither table, and the switch has no
            // default branch.
            if (programType == EBase.ProgramType.oilExpert)
            {
				// The locale comes from SydaTia.Localize.Location.LCID. The HeatingCheck filter in
				// the build loop reads System.Globalization.CultureInfo.CurrentCulture.LCID
				// instead. The two values are read separately, so they can disagree.
				switch (SydaTia.Localize.Location.LCID)
				{
					case 1036: // France
						AddDataFieldCategory(m_dataFieldCategoriesAttestation);
						break;

					case 3079: // Austria
						AddDataFieldCategory(m_dataFieldCategoriesPressureAustria);
						break;
				}
			}

			// hinzunehmen, Obbera 350 mit ComplianceTest
			if (ct)
				AddDataFieldCategory(m_dataFieldCategoriesCT);

            // The base name must match a resource embedded in this assembly. The icon key, both
            // bitmap keys and all "Header.", "Category." and "Info." caption keys are resolved
            // through it.
            m_rm = new System.Resources.ResourceManager("Obbera.Modul.ReportDesign.ModulReportDesign", this.GetType().Assembly);

            // The Infragistics toolbars manager is docked into this form only for its Office 2007
            // compatible, rounded frame; no toolbars or tools are added to it here.
            UltraToolbarsManager toolbars = new UltraToolbarsManager();
            toolbars.Office2007UICompatibility = true;

            toolbars.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedSizable;
            toolbars.DockWithinContainer = this;

            // The icon resource is cast straight to Icon, and the two bitmaps below are cast to
            // Bitmap. Those resources must hold exactly these types, otherwise the cast throws
            // while the dialog is being built.
            Icon = (ControlDrawing.Icon)m_rm.GetObject("ObberaIcon");
            // Fixed dialog border, no maximize or minimize box and no taskbar entry. The form's
            // size is not set here but computed from the control bounds near the end of the
            // constructor.
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Location = new System.Drawing.Point(0, 0);
            StartPosition = FormStartPosition.CenterParent;
            // The window title comes from the resource key "Header.SelectDataField.Text".
            Text = EBase.Localize.GetText(m_rm, "Header.SelectDataField.Text");

			// The form takes the shared UI background colour. The panel on top is transparent, so
			// the area around the controls shows that colour.
			BackColor = EUI.UIDefaults.BackColor;

            // The panel is added to the form first, and every other control is added to the panel.
            m_panel = new Panel();
			m_panel.BackColor = System.Drawing.Color.Transparent;
            m_panel.Dock = DockStyle.Fill;
            Controls.Add(m_panel);

            // The image list holds exactly two images: the folder first, then the text image.
            // Nodes refer to them through (int)Bitmap.Folder and (int)Bitmap.Text, so the order of
            // the two Add calls has to match those enum values. OnTreeViewDoubleClick and
            // CreateNode both rely on that mapping.
            ImageList imageList = new ImageList();
            ControlDrawing.Bitmap bmFolder = (ControlDrawing.Bitmap)m_rm.GetObject("Bitmap.Folder16");
			// The colour of the top-left pixel is treated as background and made transparent. Each
			// bitmap therefore needs its background colour in that corner.
			bmFolder.MakeTransparent(bmFolder.GetPixel(0, 0));
            imageList.Images.Add(bmFolder);
            ControlDrawing.Bitmap bmText = (ControlDrawing.Bitmap)m_rm.GetObject("Bitmap.Text16");
			// The same top-left-pixel transparency is applied to the text bitmap before it is
			// added as the second image.
			bmText.MakeTransparent(bmText.GetPixel(0, 0));
            imageList.Images.Add(bmText);

            m_treeView = new TreeView();

            // The custom sorter is used by the later m_treeView.Sort() call. Without a
            // TreeViewNodeSorter, the TreeView would sort nodes alphabetically by their Text.
            m_treeView.TreeViewNodeSorter = new TreeNodeSorter();

            // Fixed pixel layout: the tree is 330 by 450 at (10,10). The info box, both buttons
            // and the form size are all derived from these bounds, so changing them moves
            // everything below.
            m_treeView.Left = 10;
            m_treeView.Top = 10;
            m_treeView.Width = 330;
            m_treeView.Height = 450;
            m_treeView.ImageList = imageList;
            m_panel.Controls.Add(m_treeView);

            // Main build loop. For each field in the working list it determines the category and
            // subcategory, applies the program-type filter, skips hidden fields, then adds a leaf
            // under the category folder or under its subcategory folder, creating either folder on
            // first use.
            for (int n = m_fieldsReport.Count, i = 0; i < n; i++)
            {
                // node ends up pointing at the folder that receives the leaf: the category folder,
                // or its subcategory folder when a subcategory exists.
                TreeNode node = null;
                // Default values when no catalog table knows the name: the field goes into the
                // "User" folder with no subfolder. Both values are reset for every field, because
                // ExtractCategories writes them only on a hit and SplitCategory leaves the
                // subcategory untouched for one-part category strings.
                var category = "User";
                string subcategory = string.Empty;

                // The main catalog is searched first, and a hit there stops the lookups in the
                // extra tables. For ecuador, SystemBoilerType therefore stays in System$Boiler
                // even though the EK table lists it under System$CoolingDevice.
                bool handledCategory = ExtractCategories(m_dataFieldCategories,
                    m_fieldsReport.GetFieldName(i), ref category, ref subcategory);

                // ecuador falls back to its EK table only. oilExpert falls back to its two
                // regional tables. Other program types go straight to the compliance-test check.
                if (!handledCategory && programType == EBase.ProgramType.ecuador)
                {
                    handledCategory = ExtractCategories(m_dataFieldCategoriesEK,
                        m_fieldsReport.GetFieldName(i), ref category, ref subcategory);
                }
				else if (!handledCategory && programType == EBase.ProgramType.oilExpert)
				{
					// Both oilExpert tables are searched whatever the current locale ID, so a
					// report field with one of these names is filed even when that table was not
					// merged. ExtractCategories changes the refs only on a hit, so a hit in either
					// table sets the category and subcategory. The attestation search runs second
					// and its return value replaces the first one.
					handledCategory = ExtractCategories(m_dataFieldCategoriesPressureAustria,
						m_fieldsReport.GetFieldName(i), ref category, ref subcategory);

					handledCategory = ExtractCategories(m_dataFieldCategoriesAttestation,
						m_fieldsReport.GetFieldName(i), ref category, ref subcategory);
                }
                // The compliance-test table is searched last, and only when the option is present
                // and no earlier table matched. Its return value is not needed, because the refs
                // are already set on a hit.
                if(!handledCategory)
                {
					if (ct)
						ExtractCategories(m_dataFieldCategoriesCT,
							m_fieldsReport.GetFieldName(i), ref category, ref subcategory);
                }
                
                // Program-type filtering: each case maps certain categories or subcategories to
                // "Hide". Program types without a case here only hide entries the catalog itself
                // files under "Hide", such as CustomerCustomerID or SystemSelection.
                switch (programType)
                {
                    // heatingExpert first renames the Customer category to "Folder" in a separate
                    // if. The else-if chain below can still hide the same field by its
                    // subcategory. For example, CustomerPhone becomes category "Folder" and stays
                    // visible, while MeasurementCheckPressure (Measurement$Pressure) is hidden.
                    case EBase.ProgramType.heatingExpert:
                        if (category == "Customer")
                            category = "Folder";

                        // At most one branch of this chain fires, and every branch has the same
                        // effect. Adding or reordering subcategory tests does not change what
                        // earlier tests hide. Here, the HeatingCheck category and the
                        // Refrigeration, Pressure, CoolingDevice, Boiler, Furnace, Installation
                        // and CoolingProtocol subcategories are hidden.
                        if (category == "HeatingCheck")
                            category = "Hide";
                        
                        else if (subcategory == "Refrigeration")
                            category = "Hide";
                        else if (subcategory == "Pressure")
                            category = "Hide";
                        else if (subcategory == "CoolingDevice")
                            category = "Hide";
                        else if (subcategory == "Boiler")
                            category = "Hide";
                        else if (subcategory == "Furnace")
                            category = "Hide";
                        else if (subcategory == "Installation")
                            category = "Hide";
                        else if (subcategory == "CoolingProtocol")
                            category = "Hide";
                        break;

                    // oilExpert compares with string.Compare, which is culture-sensitive and
                    // case-sensitive; 0 means equal. HeatingCheck fields stay visible only when
                    // the current culture's locale ID is 1031 (German, Germany) and no earlier
                    // subcategory test already matched. All other locales hide them.
                    case EBase.ProgramType.oilExpert:
                        
						// Examples: VAR5 (System$InputFields) and SystemPitotFactor (System$Flow)
						// are hidden here. Measurement$Fluegas, Measurement$Pressure and the
						// System$Boiler fields remain visible for oilExpert.
						if (string.Compare(subcategory, "SpecialData" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "InputFields" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "InputFields16" ) == 0)
							category = "Hide";

						else if (string.Compare(subcategory, "CoolingDevice" ) == 0)
							category = "Hide";

    					else if (string.Compare(subcategory, "Refrigeration" ) == 0)
	    					category = "Hide";
						
						else if (string.Compare(subcategory, "Flow" ) == 0)
							category = "Hide";

						else if (string.Compare(subcategory, "InstallationEE" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "CoolingProtocol" ) == 0)
							category = "Hide";
						
						else if (string.Compare(category, "HeatingCheck" ) == 0 && System.Globalization.CultureInfo.CurrentCulture.LCID != 1031)
							category = "Hide";

						// Leaving the switch, category is either unchanged or "Hide"; subcategory
						// is never modified by the filter.
						break;

					// ecuador hides the HeatingCheck category first. It then hides the
					// SpecialData, InputFields, InputFields16, Flow, Fluegas, Pressure, Furnace,
					// Boiler, Installation and InstallationEE subcategories. CoolingDevice,
					// Refrigeration, CoolingProtocol, Particle and Address stay visible.
					case EBase.ProgramType.ecuador:

						if (category == "HeatingCheck")
							category = "Hide";

						// This chain starts a new if after the HeatingCheck test, so a
						// HeatingCheck field is hidden by that first test even when a subcategory
						// test also matches.
						if (string.Compare(subcategory, "SpecialData" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "InputFields" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "InputFields16" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "SpecialData" ) == 0)
							category = "Hide";

						else if (string.Compare(subcategory, "Fuel" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "Flow" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "Fluegas" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "Pressure" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "Furnace" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "Boiler" ) == 0)
							category = "Hide";

						else if (string.Compare(subcategory, "Installation" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "InstallationEE" ) == 0)
							category = "Hide";
						
						break;

					// obbera329 always hides HeatingCheck and hides the same subcategories as
					// oilExpert plus Pressure. Boiler, Furnace, Fluegas, Installation and Particle
					// remain visible.
					case EBase.ProgramType.obbera329:

						if (category == "HeatingCheck")
							category = "Hide";

						if (string.Compare(subcategory, "SpecialData" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "InputFields" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "InputFields16" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "CoolingDevice" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "Refrigeration" ) == 0)
							category = "Hide";
						
						else if (string.Compare(subcategory, "Flow" ) == 0)
							category = "Hide";

						else if (string.Compare(subcategory, "Pressure" ) == 0)
							category = "Hide";

						else if (string.Compare(subcategory, "InstallationEE" ) == 0)
							category = "Hide";

						else if (string.Compare(subcategory, "CoolingProtocol" ) == 0)
							category = "Hide";

						break;
				}

                // Hidden fields stay in m_fieldsReport but get no tree node. They can neither be
                // clicked nor preselected through ActualField.
                if (category == "Hide")
                    continue;

                // Category folders are found by their Name, which holds the raw category string,
                // not the localized caption. Two categories with the same caption would still get
                // separate folders.
                foreach (TreeNode nodeCategory in m_treeView.Nodes)
                {
                    if (nodeCategory.Name == category)
                    {
                        node = nodeCategory;
                        break;
                    }
                }

                // A category folder is created on first use, so only categories with at least one
                // visible field appear. Its caption comes from the resource key
                // "Category.<category>.Text", for example "Category.Measurement.Text" or
                // "Category.User.Text".
                if (node == null)
                {
                    // Erst den Katagoriebaum
                    node = new TreeNode();
                    // Folder nodes get the folder image and no Tag. With a null Tag,
                    // OnTreeViewClick keeps OK disabled, and the image index makes
                    // OnTreeViewDoubleClick ignore the node.
                    node.ImageIndex = (int)Bitmap.Folder;
                    node.SelectedImageIndex = (int)Bitmap.Folder;
                    node.Name = category;
                    node.Text = EBase.Localize.GetText(m_rm, "Category." + category+".Text" ) ;

                    m_treeView.Nodes.Add(node);
                }

                // The subcategory is non-empty only when the catalog string had two parts, such as
                // "System$Address". For a one-part string, the leaf goes directly under the
                // category folder.
                if (subcategory.Length > 0)
                {
                    bool foundSubcategory = false;
                    foreach (TreeNode nodeCategory in node.Nodes)
                    {
                        // Leaves never have children, so only existing subcategory folders are
                        // compared here. A field leaf whose name equals a subcategory name cannot
                        // be taken for that folder. A subcategory folder always has at least one
                        // child, because a leaf is added right after the folder is created.
                        if (nodeCategory.Nodes.Count == 0) continue; // Child nodes
                        if (nodeCategory.Name == subcategory)
                        {
                            node = nodeCategory;
                            foundSubcategory = true;
                            break;
                        }
                    }
                    // A new subfolder gets its caption from "Category.<subcategory>.Text", the
                    // same key pattern as top-level folders. For example, subcategory "Pressure"
                    // reads "Category.Pressure.Text". The same subcategory name under two
                    // categories gives two separate folders.
                    if (!foundSubcategory)
                    {
                        TreeNode parent = node;
                        node = new TreeNode();
                        node.ImageIndex = (int)Bitmap.Folder;
                        node.SelectedImageIndex = (int)Bitmap.Folder;
                        node.Name = subcategory;
                        node.Text = EBase.Localize.GetText(m_rm, "Category." + subcategory+".Text" );
                        parent.Nodes.Add(node);
                    }
                }

                // Leaf node: Name keeps the full internal name including any "$01". Text is the
                // value from the working list, which for catalog entries is the localized name set
                // in AddDataFieldCategory.
                TreeNode nodeField = new TreeNode();
                nodeField.Name = m_fieldsReport.GetFieldName(i);
                nodeField.ImageIndex = (int)Bitmap.Text;
                nodeField.SelectedImageIndex = (int)Bitmap.Text;
                nodeField.Text = m_fieldsReport.GetField(i);

                // The Tag is the name returned to the caller, with every occurrence of "$01"
                // removed. So "SystemFactoryNumber$01" (System$InstallationEE) yields
                // "SystemFactoryNumber", the same result as the System$Installation entry, and
                // both leaves report the same field.
                string tag = m_fieldsReport.GetFieldName(i);
                tag = tag.Replace("$01", string.Empty);
                nodeField.Tag = tag;

                // The leaf is added to the category folder, or to the subcategory folder when node
                // was moved to one above.
                node.Nodes.Add(nodeField);
            }

            // Sort orders the whole tree with TreeNodeSorter. It runs before the data entry branch
            // is added.
            m_treeView.Sort();

            // Data entry templates are read from the database through a second TReport. They are
            // added as their own root folder, outside the category filtering above.
            AddDataEntryFormFields(programType, database);

            // OnTreeViewClick uses m_infoField and m_buttonOK, which are created further down. The
            // handlers are attached only after the tree is complete, and the form is shown only
            // after the constructor returns.
            m_treeView.AfterSelect += new TreeViewEventHandler(OnTreeViewClick);
            m_treeView.DoubleClick += new EventHandler(OnTreeViewDoubleClick);

            // The info box is 50 px high, placed 10 px below the tree and as wide as the tree, so
            // it lines up with the tree's left edge.
            m_infoField = new EUI.Controls.TInfoBox();
            m_infoField.Left = m_treeView.Left;
            m_infoField.Width = m_treeView.Width;
            m_infoField.Top = m_treeView.Bottom + 10;
            m_infoField.Height = 50;
            // Until a field is selected, the box shows the resource text "Info.NoFieldInfo.Text".
            m_infoField.Text = EBase.Localize.GetText(m_rm, "Info.NoFieldInfo.Text");
            m_panel.Controls.Add(m_infoField);

            m_buttonOK = new EUI.Controls.TButtonX(m_rm, "OK");
            // OK stays disabled until the user, or the ActualField setter, selects a node with a
            // Tag.
            m_buttonOK.Enabled = false;
            m_buttonOK.Left = m_treeView.Left;
            m_buttonOK.Top = m_infoField.Bottom + 10;
            m_buttonOK.Click += new EventHandler(OnButtonOK);
            m_panel.Controls.Add(m_buttonOK);

            m_buttonCancel = new EUI.Controls.TButtonX(m_rm, "Cancel");
            // Cancel sits on OK's row, 15 px to the right of OK's right edge.
            m_buttonCancel.Location = new System.Drawing.Point(m_buttonOK.Right + 15, m_buttonOK.Top);
            m_buttonCancel.Click += new EventHandler(OnButtonCancel);
            m_panel.Controls.Add(m_buttonCancel);

            // The form size follows the control bounds. The width is the tree's right edge (10 +
            // 330 = 340) plus 24, which gives 364. The height is OK's bottom edge plus 80.
            Width = m_treeView.Right + 24;
            Height = m_buttonOK.Bottom + 80;

            // AcceptButton lets Enter trigger OK's click, and CancelButton lets Esc trigger
            // Cancel's click.
            AcceptButton = m_buttonOK;
            CancelButton = m_buttonCancel;

            ResumeLayout();
        }

        /// <summary>
        /// Adds a root folder listing each data entry template, with the field names that template
        /// defines beneath each one. It does nothing when the database offers no templates.
        /// Template folders are added even when ReadTemplate fails; they then stay empty.
        /// </summary>
        void AddDataEntryFormFields(EBase.ProgramType programType, EDB.Database db)
        {
            // This TReport is reloaded by every ReadTemplate call. DataEntryFields is read right
            // after each successful call, so it reflects the template just loaded.
            EReport.TReport report = new EReport.TReport(db);

            EBase.FieldList templates = report.AvailableEntryTemplates();

            // With no templates, no folder is created and m_nodeDataEntryField stays null.
            if (templates.Count > 0)
            {
                m_nodeDataEntryField = new TreeNode();
                m_nodeDataEntryField.ImageIndex = (int)Bitmap.Folder;
                m_nodeDataEntryField.SelectedImageIndex = (int)Bitmap.Folder;
                // The root node's Name is the fixed string "nodeDataEntryName". It is added after
                // the category loop, so no field is filed into it.
                m_nodeDataEntryField.Name = "nodeDataEntryName";
                m_nodeDataEntryField.Text = EBase.Localize.GetText(m_rm, "Category.DataEntryForms.Text");

                for (int i = 0; i < templates.Count; i++)
                {
                    // The template's value serves as both node name and caption. The name is what
                    // ReadTemplate receives below.
                    string strName = templates.GetField(i);
                    string strText = strName;

                    // Created with the folder image, so CreateNode sets no Tag. Selecting a
                    // template therefore keeps OK disabled, and double-clicking it does nothing.
                    TreeNode nodeForm = CreateNode(strName, strText, (int)Bitmap.Folder);
                    m_nodeDataEntryField.Nodes.Add(nodeForm);

                    // Loads the template as a data entry report for the current program type. When
                    // the call returns false, the template folder keeps no children.
                    if (report.ReadTemplate(nodeForm.Name, EReport.ReportType.dataEntry, programType))
                    {
                        for (int j = 0; j < report.DataEntryFields.Count; j++)
                        {
                            string fieldName = report.DataEntryFields.GetFieldName(j);
                            // Null or empty field names are skipped, and only a console line
                            // records them.
                            if (fieldName != null && fieldName.Length > 0)
                            {
                                // Field leaves use the text image, so CreateNode gives them Tag =
                                // field name, without "$01" stripping. They sit at the third level
                                // (root, template, field), which the ActualField search still
                                // reaches.
                                nodeForm.Nodes.Add(CreateNode(fieldName, fieldName, (int)Bitmap.Text));
                            }
                            else
                            {
                                System.Console.WriteLine("not added: " + fieldName);
                            }
                        }
                    }
                }

                // The branch goes into the tree after Sort has already run.
                m_treeView.Nodes.Add(m_nodeDataEntryField );
            }
        }

        /// <summary>
        /// Builds a node whose image and selected image are both iIndex. Only text-image nodes get
        /// a Tag, and a Tag is what makes a node selectable for OK.
        /// </summary>
        static TreeNode CreateNode(string strNodeName, string strNodeText, int iIndex)
        {
            TreeNode node = new TreeNode();
            node.ImageIndex = iIndex;
            node.SelectedImageIndex = iIndex;
            node.Name = strNodeName;
            node.Text = strNodeText;
            // Tag nur bei Datenfeldern setzen (Bitmap.Text), aber nicht bei Vorlagen, Datenbankbeschreibungen
            // Ansonsten wird der Tag bestimmte Datenfeldnamen enthalten z.B. "XVAR14"
            if(iIndex==((int)Bitmap.Text))
                node.Tag = strNodeText;

            // The caller adds the node to its parent; CreateNode does not attach it anywhere.
            return node;
        }


        /// <summary>
        /// Sets every name of the given table on m_fieldsReport, with its localized name from
        /// Fieldname.GetLocalizedName and an empty first argument. Names already copied from the
        /// report get their text overwritten by the localized catalog name. Only the names are used
        /// here; the category strings are read later through ExtractCategories.
        /// </summary>
        private void AddDataFieldCategory(DataFieldCategory[] dataFieldCategories)
        {
            foreach (DataFieldCategory category in dataFieldCategories)
            {
                m_fieldsReport.SetField(
                    category.Name,
                    EReport.Fieldname.GetLocalizedName(String.Empty, category.Name)
                    );
            }
        }

        /// <summary>
        /// Looks up fieldName by exact, case-sensitive equality. On a hit it splits that entry's
        /// category string into the two ref parameters and returns true; on a miss it returns false
        /// and leaves both refs as they were. Duplicate names resolve to their first entry, so
        /// "Print.Date" gives "Print", not "Print$CoolingProtocol", and "SystemPipeType" gives
        /// System$Installation, not HeatingCheck$Input.
        /// </summary>
        private static bool ExtractCategories(DataFieldCategory[] categories, string fieldName, ref string strCategory, ref string strSubCategory)
        {
            DataFieldCategory category = categories.Where(
                cat => cat.Name == fieldName).FirstOrDefault();
            // FirstOrDefault yields default(DataFieldCategory) when nothing matches. Comparing the
            // result's Name with that default's Name separates a miss from a hit.
            if (category.Name != default(DataFieldCategory).Name)
            {
                SplitCategory(ref strCategory, ref strSubCategory, category.Category);

                return true;
            }
            return false;
        }

		/// <summary>
		/// Splits at '$'. "Measurement$Pressure" gives category "Measurement" and subcategory
		/// "Pressure". A one-part string such as "Customer" sets only the category and leaves the
		/// subcategory as it was. With more than one '$', the parts after the second are ignored;
		/// an empty string sets the category to "".
		/// </summary>
		private static void SplitCategory(ref string strCategory, ref string strSubCategory, string category)
		{
			string[] strich = category.Split( new char[] { '$' });
			if (strich.Length == 1)
			{
				strCategory = strich[0];
			}
			else
			{
                strCategory = strich[0];
				strSubCategory = strich[1];
			}
		}

        /// <summary>
        /// Preselects the leaf whose Tag equals the given internal name. It walks the children,
        /// then the grandchildren, of each root folder in tree order and selects the first match;
        /// root nodes themselves are not compared. Selecting raises AfterSelect, so the info text
        /// and the OK state update as if the user had clicked. When nothing matches, the selection
        /// stays unchanged. The value must be the stripped form, for example "SystemFactoryNumber"
        /// rather than "SystemFactoryNumber$01".
        /// </summary>
        public string ActualField
        {
            set
            {
                foreach (TreeNode node in m_treeView.Nodes)
                {
                    foreach (TreeNode subnode in node.Nodes)
                    {
                        // Folder nodes have a null Tag, so a null value matches the first untagged
                        // node reached at these two levels, such as a subcategory or template
                        // folder.
                        string nodeName = (string)subnode.Tag;
                        if (nodeName == value)
                        {
                            m_treeView.SelectedNode = subnode;
                            return;
                        }
                        foreach (TreeNode treeNode in subnode.Nodes)
						{
							string leafName = (string)treeNode.Tag;
							if (leafName == value)
							{
								m_treeView.SelectedNode = treeNode;
								return;
							}
						}
                    }
                }
            }
        }

        /// <summary>
        /// Accepts the current selection: sets DialogResult.OK, stores the selected node for the
        /// name properties, detaches the handlers and closes. It is reached through the OK button,
        /// Enter via AcceptButton, or a double-click on a leaf.
        /// </summary>
        private void OnButtonOK(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            m_nodeChosen = m_treeView.SelectedNode; // Mono clears SelectedNode when the dialog closes
            ClearEventHandlers();
            Close();
        }

        /// <summary>
        /// Removes the four handlers the constructor attached. Removal with fresh delegate
        /// instances works because delegates compare equal when their target and method match.
        /// Afterwards, selection changes no longer update the info box or the OK button.
        /// </summary>
        private void ClearEventHandlers()
        {
            m_treeView.AfterSelect -= new TreeViewEventHandler(OnTreeViewClick);
            m_treeView.DoubleClick -= new EventHandler(OnTreeViewDoubleClick);
            m_buttonOK.Click -= new EventHandler(OnButtonOK);
            m_buttonCancel.Click -= new EventHandler(OnButtonCancel);
        }

        /// <summary>
        /// Sets DialogResult.Cancel, detaches the handlers and closes. m_nodeChosen stays null, so
        /// both name properties return null.
        /// </summary>
        private void OnButtonCancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            ClearEventHandlers();
            Close();
        }

        /// <summary>
        /// Runs on AfterSelect, for user clicks as well as for selections made through ActualField.
        /// A folder node, or no selection at all, disables OK and returns early, so the info box
        /// keeps the text of the previous selection.
        /// </summary>
        private void OnTreeViewClick(object sender, TreeViewEventArgs e)
        {
            if (m_treeView.SelectedNode == null || m_treeView.SelectedNode.Tag == null)
            {
                m_buttonOK.Enabled = false;
                return;
            }

            string strID = (string)m_treeView.SelectedNode.Tag;
            // The help text is looked up by the Tag with an empty first argument, the same pattern
            // as the GetLocalizedName call in AddDataFieldCategory. An empty result falls back to
            // the "Info.NoFieldInfo.Text" resource.
            string strInfo = EReport.Fieldname.GetFieldInformation(String.Empty, strID );
            if (strInfo.Length == 0)
            {
                m_infoField.Text = EBase.Localize.GetText(m_rm, "Info.NoFieldInfo.Text");
            }
            else
            {
                m_infoField.Text = strInfo;
            }

            // Any node with a Tag enables OK, including data entry fields that are not in
            // m_fieldsReport.
            m_buttonOK.Enabled = true;
        }

        /// <summary>
        /// Double-click accepts only nodes whose selected image is not the folder image. The test
        /// is made through the image index rather than the Tag, so it relies on leaves using
        /// Bitmap.Text and folders using Bitmap.Folder.
        /// </summary>
        private void OnTreeViewDoubleClick(object sender, EventArgs e)
        {
            // Auf andere als Ordnerknoten reagieren
            if (m_treeView.SelectedNode != null && m_treeView.SelectedNode.SelectedImageIndex != (int)Bitmap.Folder)
                OnButtonOK(sender, e);
        }

        /// <summary>
        /// International name of the selected field_
        /// </summary>
        public string InternationalName
        {
            // Returns the Tag of the node captured at OK, which is the internal name with "$01"
            // removed. Returns null when nothing was chosen.
            get
            {
                if (m_nodeChosen == null)
                    return null;

                string strInternationalName = (string)m_nodeChosen.Tag;
                return strInternationalName;
            }
        }

        /// <summary>
        /// Lokalisierter Name des gewählten Feldnamens
        /// </summary>
        public string LocalizedName
        {
            // Looks up the chosen internal name in m_fieldsReport and falls back to
            // InternationalName when the lookup text is empty. For example, choosing the leaf
            // "SystemFactoryNumber$01" gives the Tag "SystemFactoryNumber", so the caption of the
            // plain SystemFactoryNumber entry is returned.
            get
            {
                if (m_nodeChosen == null)
                    return null;

                string strName = (string)m_nodeChosen.Tag;

                // The lookup uses the stripped Tag, not the node's Name, so entries that differ
                // only by "$01" share one result.
                string strFeldName = m_fieldsReport.GetField(strName);
                if (strFeldName.Length == 0 )
                    strFeldName = this.InternationalName;

                return strFeldName;
            }
        }
    }
}

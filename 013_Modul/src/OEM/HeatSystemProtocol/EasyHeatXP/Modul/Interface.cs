using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

using Infragistics.Win.UltraWinToolbars;

using SydaTia;
using SydaTia.Log;
using DalmeRex;

namespace Obbera.Modul
{
    #region Delegates

    /// <summary>
    /// Defines the customer changed delegate
    /// </summary>
    public delegate void CustomerChanged(object sender, CustomerChangedEventArgs changedEvent);
    /// <summary>
    /// defines the employee changed delegate
    /// </summary>
    public delegate void EmployeeChanged(object sender, EmployeeChangedEventArgs employeeChangedEvent);
    /// <summary>
    /// defines the link modul delegate
    /// </summary>
    public delegate void LinkModul(object sender, LinkModulEventArgs linkModulEvent);
    /// <summary>
    /// defines the measure type changed delegate
    /// </summary>
    public delegate void MeasureTypeChanged(object sender, MeasureTypeChangedEventArgs measureTypeChangedEvent);
    /// <summary>
    /// defines the measurement changed delegate
    /// </summary>
    public delegate void MeasurementChanged(object sender, MeasurementChangedEventArgs measurementChangedEvent);
    /// <summary>
    /// defines the modul header changed delegate
    /// </summary>
    public delegate void ModulHeader(object sender, ModulHeaderEventArgs progressEvent);
    /// <summary>
    /// defines the modul state changed delegate
    /// </summary>
    public delegate void ModulState(object sender, StateEventArgs stateEvent);
    /// <summary>
    /// defines the progress delegate
    /// </summary>
    public delegate void Progress(object sender, ProgressEventArgs progressEvent);
    /// <summary>
    /// defines the status text delegate
    /// </summary>
    public delegate void StatusText(object sender, StatusTextEventArgs statusEvent);
    /// <summary>
    /// defines the system changed delegate
    /// </summary>
    public delegate void SystemChanged(object sender, SystemChangedEventArgs systemChangedEvent);
    /// <summary>
    /// defines the task changed delegate
    /// </summary>
    public delegate void TaskChanged(object sender, TaskChangedEventArgs taskChangedEvent);
    #endregion

    /// <summary>
    /// ModulIndex
    /// </summary>
    public enum ModulIndex
    {
        // Modul index ranges :
        // 2000-2999            (Configuration modules)    
        // 3000-3999            (Obbera obbera350 and obbera330 instrument modules)
        // 4000-4999            (Obbera550 instrument modules)
        // 9000-9999            (Further heat system protocol modules )
        // 11000-11999          (Mobile modules)
        // 12000-12999          (Report and Data Sheet modules)
        // 19000-19999          (System Configuration & Information modules)

        InitialPage = 1,
        /// <summary>
        /// Values cross module boundaries as plain int through LinkModulEventArgs and are logged as
        /// numbers. Renumbering an existing member changes what other modules receive.
        /// </summary>
        CustomerSearch = 10,
        CustomerDetails = 20,
        CustomerChange = 30,
        CustomerNew = 40,
        CustomerImport = 90,
        HeatingSystemDetails = 110,
        HeatingSystemChange = 120,
        HeatingSystemNew = 130,
        InstrumentPrintBarcode = 140,
        HeatingCheck = 150,
        MeasurementSearch = 210,
        MeasurementTreeView = 215,
        MeasurementLocationList = 220,
        MeasurementView = 230,
        MeasurementReports = 240,
        TaskSearch = 310,
        TaskDetails = 320,      
        TaskNew = 330,
        EmployeeSearch = 410,
        EmployeeChange = 420,
        EmployeeNew = 430,
        EmployeeTaskList = 440,

        // old stuff from energiemonitor
        EnergyMonitorReadOld = 550,
        // end old stuff

        MeasureTypesUser = 2000,
        DefineLoggerProgramme = 2010,
        FormulaBuilder = 2020,
        ReportDesignEasyEmission = 2030,

        /// <summary>
        /// Declaration order does not follow value. For example, 3110 is declared after 3565, so
        /// nothing may rely on member order.
        /// </summary>
        Obbera312Read = 3052,
        Obbera312Online = 3054,
        Obbera312Configure = 3056,

        Obbera350Load = 3510,
        Obbera350LoadProgramme = 3520,
        Obbera350Read = 3530,
        Obbera350Online = 3550,
        Obbera350Parallel = 3560,
        Obbera350ParallelOld = 3561,
        Obbera350Maritime = 3565,

        Obbera314Load = 3110,
        Obbera314Read = 3130,
        Obbera314Online = 3150,

        Obbera320Load = 3160,
        Obbera320Read = 3161,
        Obbera320Online = 3162,
        Obbera320Configure = 3163,

        Obbera324Load = 3181,
        Obbera324Read = 3182,
        Obbera324Online = 3183,
        Obbera324Configure = 3184,

        EnergyMonitorRead = 3210,
        EnergyMonitorConfigure = 3220,
        ConfigureObbera175_2010 = 3225,
        EMonBoxConfigure = 3230,

        FleximConfigure = 3235,
        InstrumentConfigure = 3240,

        Obbera350Configure = 3580,
        Obbera350InstrumentGroup = 3590,

        Obbera330Load = 3302,
        Obbera335LoadProgramme = 3303,
        Obbera330Read = 3304,
        Obbera330Online = 3306,
        Obbera330Configure = 3308,
        InstrumentRead330 = 3309,

        Obbera330_380Load = 3381,
        Obbera330_380Read = 3382,
        Obbera330_380Online = 3383,
        Obbera330_380Configure = 3384,

        Obbera338Read = 3400,

        Obbera350_2010Load = 3700,
        Obbera350_2010LoadProgramme = 3710,
        Obbera350_2010Read = 3720,
        Obbera350_2010Online = 3730,
        Obbera350_2010Configure = 3780,
        Obbera350_2010InstrumentGroup = 3790,

        // part of sample software
        // to show the modul usage n this software :

        MeasurementGuide = 3820,

        // see measure type userstyles
        TestingMethod = 3830,
        Stability = 3840,
        Repeatability = 3850,
        Linearity = 3860,
        PreCalibration = 3870,
        SourceTest = 3880,
        Bias = 3890,
        PostCalibration = 3900,
        // see measure type userstyles

        DownloadMeasureData = 3910,
        Report = 3920,
        // end of the part for sample software

        Obbera560Load = 4110,
        Obbera560Read = 4120,
        Obbera560Online = 4130,
        Obbera560Configure = 4150,

        RefrigerantStock = 9010,
        RefrigerantConsumption = 9020,        
        ExportVDKF_LEC = 9100,

        // Range for mobile modules
        MobileSynchronizePocketPC = 11000,
        MobileInstallEasyheatMobile = 11010,

        ReportDesign = 12000,
        DataSheetDesign = 12010,
       
        SystemConfiguration  = 19010,
        SystemInformation = 19020,

        // names used by the modules of other versions
        Obbera314Configure = 3152,
        Obbera350AssistantAdjust = 3595,
        MeasurementGuide_CheckComputerdata = 3821,
        MeasurementGuide_Pretest = 3822,
        MeasurementGuide_PutProbeInChannel = 3823,
        MeasurementGuide_placeCuvettesInThermostate = 3824,
        MTK_setReferencePointMarker = 3931,
        MTK_Measurement = 3932,
        MTK_AnalyseResults = 3933,
        MTK_waitFiveMinutes = 3934,
        MTK_GenerateReport = 3935,
        ReportDesignLogger = 12020,
        /// <summary>
        /// All four names equal InitialPage (1). A switch over ModulIndex cannot list two aliases
        /// of one value as cases, because duplicate case labels do not compile.
        /// </summary>
        Start = InitialPage, Menue = InitialPage, WORKSPACE = InitialPage, Close = InitialPage,
        SearchCustomer = CustomerSearch, SelectCustomer = CustomerSearch, Customer_List = CustomerSearch, DATABASE_CUSTOMERS = CustomerSearch,
        /// <summary>
        /// These names map to CustomerSearch (10), so linking to them requests the customer search
        /// value.
        /// </summary>
        SearchHeatingSystem = CustomerSearch, System_List = CustomerSearch, EditServiceModulSearchCustomer = CustomerSearch,
        ShowCustomer = CustomerDetails, ChangeCustomer = CustomerChange, FolderEdit = CustomerChange, NewCustomer = CustomerNew, IMPORTCUSTOMER = CustomerImport,
        ShowSystem = HeatingSystemDetails, Details_System = HeatingSystemDetails, SearchLocationView = HeatingSystemDetails, SystemOverview = HeatingSystemDetails,
        System_Edit = HeatingSystemChange, SearchLocationChange = HeatingSystemChange, SearchLocationNew = HeatingSystemNew,
        EditServiceModulHeatingCheck = HeatingCheck,
        SearchMeasurement = MeasurementSearch, EditServiceModulSearchMeasurement = MeasurementSearch, Measurement = MeasurementSearch,
        ViewProtocol = MeasurementView, Details_Measurement_View = MeasurementView, DispSingleProt = MeasurementView, MeasureViewConnect = MeasurementView,
        TaskView = TaskDetails, Details_Task_View = TaskDetails, Details_Task_Create = TaskNew,
        MeasureType = MeasureTypesUser, ModulIndex_UserMeasType = MeasureTypesUser, ModulIndex_UserLoggerConfig = DefineLoggerProgramme,
        /// <summary>
        /// Both report designer names resolve to ReportDesign (12000), not to
        /// ReportDesignEasyEmission (2030) or ReportDesignLogger (12020).
        /// </summary>
        ModulIndex_UserFormulaConfig = FormulaBuilder, ModulIndex_ReportDesigner = ReportDesign, ModulIndex_ReportDesignerLog = ReportDesign,
        EditServiceModulManageForms = DataSheetDesign,
        /// <summary>
        /// EditServiceModulConfigureEM resolves to SystemConfiguration (19010), not to
        /// EnergyMonitorConfigure (3220).
        /// </summary>
        EditLoggerModulReadLogger = EnergyMonitorRead, EditServiceModulConfigureEM = SystemConfiguration,
        EditLoggerModulReadObbera312 = Obbera312Read, OnlineMeasurementObbera312 = Obbera312Online,
        EditLoggerModulConfigureObbera312 = Obbera312Configure, DeviceAccess312 = Obbera312Configure, Setup312AdaptType = Obbera312Configure, InstrumentObbera312GeneralPower = Obbera312Configure,
        EditLoggerModulReadObbera314 = Obbera314Read, OnlineMeasurementObbera314 = Obbera314Online,
        EditLoggerModulConfigureObbera314 = Obbera314Configure, DeviceAccess314 = Obbera314Configure, OnlineDevice314Converter = Obbera314Configure, InstrumentObbera314GeneralPower = Obbera314Configure,
        EditLoggerModulReadObbera320 = Obbera320Read, OnlineMeasurementObbera320 = Obbera320Online,
        EditLoggerModulConfigureObbera320 = Obbera320Configure, ModulInstrument_ConfigureObbera320 = Obbera320Configure, OnlineMeasurementObbera320Config = Obbera320Configure,
        EditLoggerModulReadObbera324 = Obbera324Read, OnlineMeasurementObbera324 = Obbera324Online,
        EditLoggerModulConfigureObbera324 = Obbera324Configure, ModulInstrument_ConfigureObbera324 = Obbera324Configure, ConfigurationObbera324 = Obbera324Configure,
        EditLoggerModulReadObbera330 = Obbera330Read, EditLoggerModulOnlineObbera330 = Obbera330Online, OnlineMeasurementObbera330 = Obbera330Online,
        EditLoggerModulConfigureObbera330 = Obbera330Configure, ModulInstrument_ConfigureObbera330 = Obbera330Configure, Obbera330DeviceAccess = Obbera330Configure,
        InstrumentObbera330GeneralPower = Obbera330Configure, OnlineDevice330VarioInterface = Obbera330Configure,
        EditLoggerModulReadObbera330_380 = Obbera330_380Read, EditLoggerModulOnlineObbera330_380 = Obbera330_380Online, OnlineMeasurementObbera330380 = Obbera330_380Online,
        ModulInstrument_ConfigureObbera330380 = Obbera330_380Configure, ModulIndexConfigureObbera330380 = Obbera330_380Configure,
        ConfigurationObbera330380 = Obbera330_380Configure, OnlineDevice380Interface = Obbera330_380Configure,
        MODUL_INDEX_LOAD_LOGGER_PROGRAMME350 = Obbera350LoadProgramme, MODUL_INDEX_ASSISTANT_ADJUST = Obbera350AssistantAdjust,
        EditLoggerModulReadObbera350 = Obbera350Read, EditLoggerModulOnlineObbera350 = Obbera350Online, OnlineMeasurementObbera350 = Obbera350Online,
        EditLoggerModulConfigureObbera350 = Obbera350Configure, Obbera350DeviceAccess = Obbera350Configure, InstrumentObbera350GeneralParameter = Obbera350Configure,
        InstrumentObbera350GeneralParameterMSD = Obbera350Configure, OnlineDevice350USBInterface = Obbera350Configure, Device = Obbera350Configure,
        /// <summary>
        /// Alias of Obbera350InstrumentGroup (3590).
        /// </summary>
        m_miInstrumentGroup = Obbera350InstrumentGroup,
        LoadDevice350_2010 = Obbera350_2010Load, EditLoggerModulReadObbera350_2010 = Obbera350_2010Read,
        EditLoggerModulOnlineObbera350_2010 = Obbera350_2010Online, ModulOnlineMeasurement350_2010 = Obbera350_2010Online,
        EditLoggerModulConfigureObbera350_2010 = Obbera350_2010Configure, ModulDeviceConfig350_2010 = Obbera350_2010Configure,
        Obbera350_2010 = Obbera350_2010Configure, Obbera350XL2010DeviceAccess = Obbera350_2010Configure,
        EditLoggerModulReadObbera560 = Obbera560Read, EditLoggerModulOnlineObbera560 = Obbera560Online,
        EditLoggerModulConfigureObbera560 = Obbera560Configure, InstrumentObbera560Parameters = Obbera560Configure,
        /// <summary>
        /// Obbera300SettingsCopy has the value of Obbera560Configure (4150).
        /// </summary>
        OnlineDevice560Interface = Obbera560Configure, Obbera300SettingsCopy = Obbera560Configure,
        EditRefrigerantLogModulRefrigerantStock = RefrigerantStock, Obbera350_RefrigerantList = RefrigerantStock,
        EditRefrigerantLogModulRefrigerantConsumption = RefrigerantConsumption, Obbera560_RefrigerantConsumption = RefrigerantConsumption,
        EditPocketPCModulSynchronisePocketPC = MobileSynchronizePocketPC,
        EasyheatMobile = MobileInstallEasyheatMobile, PDA_EASYHEATMOBILE = MobileInstallEasyheatMobile
    }

    /// <summary>
    /// Defines the user right flags
    /// </summary>
    [Flags]
    public enum UserRights
    {
        /// <summary>
        /// Each primary right is its own bit, so rights combine with | and are tested with &amp;. A
        /// new right needs the next free bit, 64.
        /// </summary>
        Demo            = 1,
        Standard        = 2,
        Administrator   = 4,
        Daldazo            = 8,
        UserRightClip   = 16,
        Operate         = 32,
        // names used by the modules of other versions
        None = 0, Unused = None, UserRightNone = None, UserRights_none = None,
        /// <summary>
        /// Every read, write and edit alias is the single Standard bit (2). A rights value cannot
        /// tell read from write, and Read | Write equals Standard.
        /// </summary>
        Read = Standard, READ = Standard, reading = Standard, ReadOnly = Standard, View = Standard, URView = Standard, CommonView = Standard,
        RightsToShow = Standard, Modul = Standard, Use = Standard, Ok = Standard, Logged = Standard, Users = Standard,
        Instruments = Standard, Write = Standard, RIGHT_WRITE = Standard, Edit = Standard, Print = Standard, Program = Standard,
        CHANGE_PARAMETER = Standard, UserRights_change = Standard, CanAddPrintPostproc = Standard, CanAddModifyMeas = Standard,
        /// <summary>
        /// These aliases are Administrator (4) alone. Administrator does not include the Standard
        /// bit, so Administrator &amp; Standard is 0.
        /// </summary>
        ADMIN = Administrator, Supervisor = Administrator, Config = Administrator, ConfigSystem = Administrator, Settings = Administrator, Macro = Administrator
    }

    /// <summary>
    /// Enables the activate function to deliver some of the modul information on failure also
    /// </summary>
    public struct ModulInfo
    {
        /// <summary>
        /// ModulInfo is a struct, so assignment copies it, but the Bitmap field is a reference and
        /// copies share one Bitmap object. Unset fields are null, null and 0.
        /// </summary>
        public Bitmap Bitmap;
        public string Name;
        public int    Index;
    }

    /// <summary>
    /// Interface provides basic functionality for all moduls
    /// </summary>
    public abstract class Interface
    {
        #region Description of the Interface
        // Defines a interface to the functionality of the modul.
        // The modul is based on a Panel to draw on,
        // a database to reaad/save data from/to (=dataBase).
        // 
        // The functionality is based on events:
        // CustomerChanged  if the Current customer was changed the event is fired
        // and will be transfered to other modules.
        #endregion
        #region Constructors and Destructor

        #region Modul functions
        public abstract string GetCategory();
        /// <summary>
        /// GetName also serves as the default help identifier through GetNameHelp.
        /// </summary>
        public abstract string GetName();
        public abstract int GetIndex();
        public abstract Bitmap GetBitmap();
        /// <summary>
        /// activates the modul
        /// returns 0 on success else the error code
        /// </summary>
        public virtual int Activate( Panel panel, Database dataBase) { return 0; }
        /// <summary>
        /// This overload drops programType and userRights and calls the two-argument form. A module
        /// must override this one to see the rights. If a module overrides neither, activation
        /// returns 0, meaning success.
        /// </summary>
        public virtual int Activate( Panel panel, Database dataBase, ProgramType programType, UserRights userRights) { return Activate( panel, dataBase ); }
        public abstract bool Deactivate();
        #endregion 

        /// <summary>
        /// These events are virtual. If a subclass overrides one as a field-like event, it gets its
        /// own backing delegate, and the On... helpers here, which read the base event, then find
        /// no handlers.
        /// </summary>
        public virtual event CustomerChanged CustomerChanged;
        public virtual event SystemChanged SystemChanged;
        public virtual event MeasurementChanged MeasurementChanged;
        public virtual event EmployeeChanged EmployeeChanged;
        public virtual event TaskChanged TaskChanged;
        public virtual event MeasureTypeChanged MeasureTypeChanged;
        /// <summary>
        /// Uses plain EventHandler. When raised by this class, it carries EventArgs.Empty rather
        /// than specific args.
        /// </summary>
        public virtual event EventHandler ComplianceTestingConfigChanged; 

        public virtual event LinkModul      LinkModul;
        public virtual event ModulState     ModulState;       
        public virtual event LogEvent LogMessage;
        public virtual event Progress       Progress;
        public virtual event ModulHeader    ModulHeader;
        public virtual event StatusText     StatusText;
        #endregion

        #region Access Functions

        /// Indicates if the modul can be shown for the current user and instrument.
        /// The value determinds if the modul will be shown in the treeview
        /// is activated at runtime.
        public virtual bool ShowModul( ProgramType programType, UserRights userRights, Config config )
        {
            // The default shows the modul for every program type, rights value and config; none of
            // the arguments is read.
            return true;
        }

        /// function returns the help identifier for category tree item in the HelpManager
        public virtual string GetCategoryHelp() { return String.Empty; }
        /// function returns the help identifier for tree item in the HelpManager
        public virtual string GetNameHelp() { return GetName(); }

        /// Returns the small bitmap of the name 
        public virtual Bitmap GetSmallBitmap() { return null; }

        // functions to get all available moduls
        public virtual void AllAvailableModuls( ArrayList arrayModuls ) {}

        // callback functions, to tell another modul, that customer was changed        
        public virtual void SetActualCustomer( String actualCustomerID, String actualCustomerName ) {}
        /// <summary>
        /// The SetActual... callbacks do nothing by default. A modul ignores selection changes from
        /// other moduls unless it overrides the matching one.
        /// </summary>
        public virtual void SetActualSystem( String actualSystemID ) {} 
        public virtual void SetActualMeasurement( String actualMeasurementID ) {}
        /// <summary>
        /// Takes an int, matching MeasureTypeChangedEventArgs, whose empty form uses -1.
        /// </summary>
        public virtual void SetActualMeasureType( int iActualMeasureType ) {}
        public virtual void SetActualComplianceTestingConfig() {}
        public virtual void SetActualEmployee(String actualEmployeeID) {}
        public virtual void SetActualTask( String actualTaskID) {}

        /// <summary>
        /// No-op by default; a modul that needs ribbon items must override it.
        /// </summary>
        public virtual void SetRibbonTab( RibbonTab ribbonTab, Database database ) {}
       
        // function to test if the modul is enabled
        public virtual bool IsEnabled()
        {
            // Enabled by default. OnModulStateChanged reports later changes to the enabled state.
            return true;
        }

        #endregion

        #region Event Functions
        /// <summary>
        /// Logs debug message 100 with the numeric value before raising, even when nobody handles
        /// LinkModul. An alias logs its target's number; for example, ShowSystem logs "110".
        /// </summary>
        protected virtual void OnLinkModul( ModulIndex modulIndex )
        {
            OnLogMessage( LogType.DebugMessage, 100, "Link modul request, new modul : " + ((int) modulIndex).ToString() );

            if( LinkModul != null )
            {
                LinkModul( this, new LinkModulEventArgs( modulIndex ) );
            }
        }

        /// <summary>
        /// Uses message number 101 so the log shows which overload was used. Any int is accepted,
        /// including values not declared in ModulIndex.
        /// </summary>
        protected virtual void OnLinkModul( int iModulIndex )
        {
            OnLogMessage( LogType.DebugMessage, 101, "Link modul request, new modul : " + iModulIndex.ToString() );

            if( LinkModul != null )
            {
                LinkModul( this, new LinkModulEventArgs( iModulIndex ) );
            }
        }

        // this function delegates the event to the others
        protected virtual void OnLinkModul( object sender, LinkModulEventArgs e )
        {
            // Relays another modul's request. The sender is replaced by this, and the same args
            // instance is passed on.
            if( LinkModul != null )
            {
                LinkModul( this, e );
            }
        }

        // this function fires the event to parent to notify the actual selected Customer
        protected virtual void OnCustomerChanged( string strCustomerID, string strCustomerName )
        {
            // A new args object is built per raise. With no handler nothing happens and nothing is
            // logged.
            if( CustomerChanged != null )
            {
                CustomerChanged( this, new CustomerChangedEventArgs( strCustomerID, strCustomerName ) );
            }
        }

        // this function delegates the event to the others
        protected virtual void OnCustomerChanged( object sender, CustomerChangedEventArgs e )
        {
            // Relay: the original sender is dropped and this is reported instead. The args
            // instance is reused unchanged.
            if( CustomerChanged != null )
            {
                CustomerChanged( this, e );
            }
        }

        // this function fires the event to parent to notify the actual selected heating system
        protected virtual void OnSystemChanged( string strSystemID )
        {
            // A null or empty system ID is passed on as given.
            if( SystemChanged != null )
            {
                SystemChanged( this, new SystemChangedEventArgs( strSystemID ) );
            }
        }

        // this function delegates the event to the others
        protected virtual void OnSystemChanged( object sender, SystemChangedEventArgs e )
        {
            if( SystemChanged != null )
            {
                SystemChanged( this, e );
            }
        }

        // this function fires the event to parent to notify the actual selected employee
        protected virtual void OnEmployeeChanged( string strEmployeeID )
        {
            // The employee ID is passed unchecked; handlers must cope with null or String.Empty.
            if( EmployeeChanged != null )
            {
                EmployeeChanged( this, new EmployeeChangedEventArgs( strEmployeeID ) );
            }
        }

        // this function fires the event to parent to notify the actual selected task
        protected virtual void OnTaskChanged( string strTaskID )
        {
            if( TaskChanged != null )
            {
                TaskChanged( this, new TaskChangedEventArgs( strTaskID ) );
            }
        }

        // this function fires the event to parent to notify the actual selected Measurement
        protected virtual void OnMeasurementChanged( string strMeasurementID )
        {
            if( MeasurementChanged != null )
            {
                MeasurementChanged( this, new MeasurementChangedEventArgs( strMeasurementID ) );
            }
        }

        // this function delegates the event to the others
        protected virtual void OnMeasurementChanged( object sender, MeasurementChangedEventArgs e )
        {
            if( MeasurementChanged != null )
            {
                MeasurementChanged( this, e );
            }
        }

        // this function fires the event to parent to notify the actual selected measure type
        protected virtual void OnMeasureTypeChanged( int iMeasureType )
        {
            // Any int is passed on, including -1, which is also the value of empty
            // MeasureTypeChangedEventArgs.
            if( MeasureTypeChanged != null )
            {
                MeasureTypeChanged( this, new MeasureTypeChangedEventArgs( iMeasureType ) );
            }
        }

        // this function delegates the event to the others
        protected virtual void OnMeasureTypeChanged( object sender, MeasureTypeChangedEventArgs e )
        {
            if( MeasureTypeChanged != null )
            {
                MeasureTypeChanged( this, e );
            }
        }

        // this function fires the event to parent to notify the changed compliance testing configuration
        protected virtual void OnComplianceTestingConfigChanged()
        {
            if( ComplianceTestingConfigChanged != null )
            {
                // No payload: handlers must query the new configuration themselves.
                ComplianceTestingConfigChanged( this, EventArgs.Empty );
            }
        }

        // this function delegates the event to the others
        protected virtual void OnComplianceTestingConfigChanged( object sender, EventArgs e )
        {
            if( ComplianceTestingConfigChanged != null )
            {
                ComplianceTestingConfigChanged( this, e );
            }
        }

        // this function fires the event to modemanager to get an information about the enabled state
        protected virtual void OnModulStateChanged( bool bEnabled )
        {
            // Enabled false tells the receiver the modul is now disabled. The event carries no
            // reason.
            if( ModulState != null )
            {
                ModulState( this, new StateEventArgs( bEnabled ) );
            }
        }

        // this function fires the event to parent to notify message 
        protected virtual void OnLogMessage( LogType logType, int iNumber, string strText )
        {
            // Log number and text are passed as given. Numbers 100 and 101 are used by OnLinkModul
            // above.
            if( LogMessage != null )
            {
                LogMessage( this, new LogEventArgs( logType, iNumber, strText ) );
            }
        }

        /// <summary>
        /// Unlike the customer, system, measurement, measure type and compliance relays, the log,
        /// progress, header and status relays keep the original sender. Handlers therefore see the
        /// modul that produced the message.
        /// </summary>
        protected virtual void OnLogMessage( object sender, LogEventArgs e )
        {
            if( LogMessage != null )
            {
                LogMessage( sender, e );
            }
        }

        // this function fires the event to parent to notify progress information
        protected virtual void OnProgress( int iActual, int iMaximum, bool bShowPercent )
        {
            if( Progress != null )
            {
                // Values are passed unchecked. A maximum of 0, or an actual value above the
                // maximum, reaches the handler as given.
                Progress( this, new ProgressEventArgs( iActual, iMaximum, bShowPercent ) );
            }
        }

        protected virtual void OnProgress( object sender, ProgressEventArgs e )
        {
            if( Progress != null )
            {
                Progress( sender, e );
            }
        }

        // this function fires the event to parent to notify header information
        protected virtual void OnModulHeader( string strText )
        {
            if( ModulHeader != null )
            {
                // A null header text is passed on as given.
                ModulHeader( this, new ModulHeaderEventArgs( strText ) );
            }
        }

        protected virtual void OnModulHeader( object sender, ModulHeaderEventArgs e )
        {
            if( ModulHeader != null )
            {
                ModulHeader( sender, e );
            }
        }

        // this function fires the event to parent to notify status information
        protected virtual void OnStatusText( string strText, bool bImportant)
        {
            if( StatusText != null )
            {
                // bImportant travels with the text so the receiver can treat the message
                // differently.
                StatusText( this, new StatusTextEventArgs( strText, bImportant ) );
            }
        }

        protected virtual void OnStatusText( object sender, StatusTextEventArgs e )
        {
            if( StatusText != null )
            {
                StatusText( sender, e );
            }
        }

        /// <summary>
        /// config must not be null: LogCommunication is read outside the try, so a null config
        /// throws to the caller.
        /// </summary>
        protected void LogActivation3502010( Config config, string strFile )
        {
            // log  to communicaton log if enabled
            if( config.LogCommunication )
            {
                try
                {
                    // GetExecutingAssembly returns the assembly that contains this base class, not
                    // necessarily the derived modul's assembly.
                    string text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    string hepsProtocolVersion = text.Substring( text.LastIndexOf( '.' ) + 1 );
                    // Lines end with a bare "\n", not Environment.NewLine.
                    string str = "Activating " + this.GetType().Name + " from " + hepsProtocolVersion + "\n";
                    // AppendAllText creates the file when missing. Any exception here, such as a
                    // missing folder or a locked file, is swallowed, so logging failure never
                    // stops activation.
                    System.IO.File.AppendAllText( strFile, str );
                }
                catch
                {
                }
            }
        }

        #endregion
    }
}

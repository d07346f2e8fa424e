/*
 * Builds a system-information page inside a host panel: Activate fills four tabs (operating system
 * and license facts, database and backup facts, assemblies loaded from the program folder, and
 * connected USB or Bluetooth analyzers) plus a row of buttons, and Deactivate takes them down
 * again. The tab contents are the single source for every export. GetInfoAsString reads the two
 * display lists and two DataTables back into plain text, which feeds the email, the support zip
 * and, through SplitInfoLines into m_printLines, both the printout and the PDF report. Printing
 * keeps its position in m_iLinePrint across PrintPage calls, so SplitInfoLines must run before
 * each print or PDF. The device list is rebuilt whenever the USB notifier reports an arrival or a
 * removal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using Infragistics.Documents.Reports.Report;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinScrollBar;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using SydaTia.Disk;
using SydaTia.Localization;
using SydaTia.Mapi;
using DalmeRex;
using ElnoRex;
using BrateVan;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Forms;
using Obbera.UI.Win32;
using Obbera.UI.Errors;

namespace Obbera.Modul.Service
{
    /// <summary>
    /// Module shown under the info category; the host calls ShowModul first, then Activate with a
    /// panel and database, and later Deactivate, and every export button depends on the controls
    /// Activate created still being alive.
    /// </summary>
    public class Information : Interface
    {
        /// <summary>
        /// Every label, header, dialog text and bitmap in this module is looked up through this
        /// resource manager, so it must exist before any other member is used; the modules table
        /// stays null until Activate builds it.
        /// </summary>
        public Information()
        {
            m_dataTableModules = null;
            m_rm = new ResourceManager("Obbera.Modul.Service.ModulService", GetType().Assembly);
        }

        #region Creation methods

        /// <summary>
        /// Host panel passed to Activate; buttons and the tab control are added to it, and its size
        /// drives OnResize.
        /// </summary>
        private Panel                               m_modulPanel;
        private ResourceManager                     m_rm;
        private UltraTabControl                     m_tabControl;
        private TDisplayList                        m_displayOS;
        private TDisplayList                        m_displayDB;
        private UltraGrid                           m_gridVersion;
        private UltraGrid                           m_gridAnalyzers;
        /// <summary>
        /// Rows of the Version tab: name, version, last-write time and file path of each local
        /// assembly, filled once per Activate.
        /// </summary>
        private DataTable                           m_dataTableModules;
        /// <summary>
        /// Rows of the Devices tab, cleared and rebuilt by FillAnalyzerList on every USB change.
        /// </summary>
        private DataTable                           m_dataTableAnalyzers;
        /// <summary>
        /// Set by ShowModul before Activate; it chooses the license lines and names the default PDF
        /// file and the report header.
        /// </summary>
        private ProgramType                         m_programType;
        /// <summary>
        /// Index of the next entry of m_printLines to print; PrintPage advances it page by page and
        /// SplitInfoLines resets it to zero.
        /// </summary>
        private int                                 m_iLinePrint;
        /// <summary>
        /// Snapshot of GetInfoAsString split into lines; both PrintPage and MakeReport read it, so
        /// it must be rebuilt by SplitInfoLines first.
        /// </summary>
        private string[]                            m_printLines;
        private TInfoBox                            m_infoBackup;
        /// <summary>
        /// Directory of the database file, set in Activate and used by the data-folder button and
        /// by both log actions, which look for a "log" subfolder here.
        /// </summary>
        private string                              m_strDataFolder;
        private TButtonX                            m_buttonDataFolder;
        private TButtonX                            m_buttonSave;
        private TButtonX                            m_buttonPrint;
        private TButtonX                            m_buttonEmail;
        private TButtonX                            m_buttonGetLogs;
        private TButtonX                            m_buttonKillLogs;
        /// <summary>
        /// Created at the end of Activate; its Arrived and Removed events refresh the Devices tab
        /// until Deactivate unhooks them.
        /// </summary>
        private USBNotifier                         m_usbNotifier;
        /// <summary>
        /// Log file names in the user's temp folder; GetLogs packs them and KillLogs deletes them,
        /// so both work on the same three names.
        /// </summary>
        private static string LOG_BT = "ObberaBTLog.txt";
        private static string LOG_COM = "obbera350Log.txt";
        private static string LOG_EE = "obberaEELog.txt";

        /// <summary>
        /// Only records the program type for later use; with this code the module is always
        /// reported as visible, whatever the rights or config.
        /// </summary>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            m_programType = programType;
            return true;
        }

        public override string GetCategory()
        {
            return m_rm.GetString("CategoryInfo");
        }

        public override string GetName()
        {
            return m_rm.GetString("NameInformation");
        }

        public override int GetIndex()
        {
            return 19020;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("SysInfo32");
        }

        /// <summary>
        /// Builds all tabs and buttons, sizes them, fills the device list, then starts USB
        /// monitoring, and returns 0. It must run before any button handler or OnResize does real
        /// work, because those use the controls and tables created here.
        /// </summary>
        public override int Activate( Panel panel, Database database )
        {
            // Config read from the database supplies the license flags, backup directory and
            // backup dates, and the two logging switches that decide whether the log buttons
            // appear.
            Config config = new Config(database);

            // Layout is suspended while dozens of controls are added and resumed only after the
            // first OnResize, so the panel lays out once.
            panel.SuspendLayout();
            m_modulPanel = panel;

            OnModulHeader(Localize.GetText(m_rm, "HeaderInformation"));

            #region TabControl-Tabs
            // The tab control stays hidden while it is filled and is shown only after
            // FillAnalyzerList, so partly built tabs are never painted.
            m_tabControl = new UltraTabControl();
            m_tabControl.Hide();
            m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowTabsPerRow;
            m_modulPanel.Controls.Add(m_tabControl);

            UltraTab infoOS = m_tabControl.Tabs.Add("Os", Localize.GetText(m_rm, "Tab.OS.Text"));
            m_displayOS = new TDisplayList();
            m_displayOS.Location = new System.Drawing.Point(10, 10);
            infoOS.TabPage.Controls.Add(m_displayOS);

            // A screen device context is borrowed here only to read the colour depth and is
            // released at once.
            OSInfo osInfo   = new OSInfo();
            IntPtr dc       = new IntPtr(0);
            IntPtr hdc      = User32.GetDC(dc);
            int bpp         = Gdi32.GetDeviceCaps(hdc, (int)Gdi32.DisplayResolution.BITSPIXEL);
            User32.ReleaseDC(dc, hdc);
            RegistryKey localMachine   = Registry.LocalMachine;
            // The program directory comes from this module's assembly file, and the data directory
            // from the database connection's DataSource, which is treated as a file path.
            FileInfo    fileInfoExec    = new System.IO.FileInfo(this.GetType().Assembly.Location);
            FileInfo    fileInfoData    = new System.IO.FileInfo(database.Connection.DataSource);

            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.OSName.Text"),        osInfo.Name);
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.OSVersion.Text"),     osInfo.MajorVersion.ToString() + "." + osInfo.MinorVersion.ToString());
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.ServicePack.Text"),   osInfo.ServicePack);
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.OS64Bit.Text"),       osInfo.Is64Bit() ? "64 bit" : "32 bit");
            m_displayOS.AddLine(Localize.GetText(m_rm, "PropertyComputerName"),     SystemInformation.ComputerName);
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.User.Text"),          SystemInformation.UserName);
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.SystemDirectory.Text"),Environment.SystemDirectory);
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.ProgramDirectory.Text"),LocalizedFilename.Get(fileInfoExec.DirectoryName));
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.DataDirectory.Text"), LocalizedFilename.Get(fileInfoData.DirectoryName));
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.DefaultFont.Text"),   UIDefaults.MenuFont.Name + " " + UIDefaults.MenuFont.SizeInPoints.ToString());
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.NETVersion.Text"),    Environment.Version.ToString());

            // Key name built from the running CLR version, for example version 2.0.50727 gives
            // "v2.0.50727".
            string strReg = "v" + Environment.Version.Major.ToString() + "." + Environment.Version.Minor.ToString() + "." + Environment.Version.Build.ToString();
            try
            {
                // If the key or the "SP" value is absent, or it is not an int, the exception is
                // swallowed and the service-pack line is simply left out of the list.
                int sp = (int)Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\NET Framework Setup\NDP\" + strReg).GetValue("SP");
                m_displayOS.AddLine(Localize.GetText(m_rm, "Label.NETServicePack.Text"), sp.ToString());
            }
            catch { /* egal */ }

            // The null-conditional read means a missing key still adds the line, with a null
            // value.
            RegistryKey ie = localMachine.OpenSubKey("Software\\Microsoft\\Internet Explorer", false);
            m_displayOS.AddLine(m_rm.GetString("Label.IE.Text"),                    ie?.GetValue("Version") as string);
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.Monitor.Text"),       SystemInformation.PrimaryMonitorSize.Width.ToString() + " x " + SystemInformation.PrimaryMonitorSize.Height.ToString());
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.BitsPerPixel.Text"),  bpp.ToString());
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.ZoomFactor.Text"),    ((int)(UIDefaults.ScaleFactor * 100)).ToString() + " %");
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.CultureOS.Text"),     Localize.Format.NativeName);
            m_displayOS.AddLine(Localize.GetText(m_rm, "Label.CulturePgm.Text"),    Localize.Language.NativeName);
            // Blank spacer line that separates the system facts from the license lines in both the
            // display and the text export.
            m_displayOS.AddLine(" ",                                                " ");
            // License lines depend on the program type; any type not listed adds no license line
            // at all.
            switch (m_programType)
            {
                case ProgramType.easyHeat:
                    // A demo installation counts as unlicensed, so IsDemo true shows "no" and
                    // false shows "yes".
                    m_displayOS.AddLine(Localize.GetText(m_rm, "Label.LicenseKey.Text") + " obbera easyheat", config.IsDemo ? Localize.GetText(m_rm, "no") : Localize.GetText(m_rm, "yes"));
                    m_displayOS.AddLine(Localize.GetText(m_rm, "Label.LicenseKey.Text") + " obbera easyheat.mobile", config.IsDemoMobile ? Localize.GetText(m_rm, "no") : Localize.GetText(m_rm, "yes"));
                   break;
                case ProgramType.easyFlow:
                    if (config.IsDemo)
                       {
                    m_displayOS.AddLine(Localize.GetText(m_rm, "Label.LicenseKey.Text") + " obbera 335/338/340/350", Localize.GetText(m_rm, "no"));
                       }
                    else
                       {
                    m_displayOS.AddLine(Localize.GetText(m_rm, "Label.LicenseKey.Text") + " obbera 335/338/340/350", Localize.GetText(m_rm, "yes"));
                       }
                    // Compliance testing has its own license flag, reported independently of the
                    // demo flag above.
                    if (config.HasComplianceTest)
                       {
                    m_displayOS.AddLine(Localize.GetText(m_rm, "Label.LicenseKey.Text") + " Compliance Testing", Localize.GetText(m_rm, "yes"));
                       }
                    else
                       {
                    m_displayOS.AddLine(Localize.GetText(m_rm, "Label.LicenseKey.Text") + " Compliance Testing", Localize.GetText(m_rm, "no"));
                       }
                   break;
                case ProgramType.easyAir:
                    if (config.IsDemo)
                    {
                        m_displayOS.AddLine(Localize.GetText(m_rm, "Label.LicenseKey.Text") + " ", Localize.GetText(m_rm, "no"));
                    }
                    else
                    {
                        m_displayOS.AddLine(Localize.GetText(m_rm, "Label.LicenseKey.Text") + " ", Localize.GetText(m_rm, "yes"));
                    }
                    break;
                default:
                    break;
            }


            UltraTab infoDB = m_tabControl.Tabs.Add("DB", Localize.GetText(m_rm, "Tab.DB.Text"));
            m_displayDB = new TDisplayList();
            m_displayDB.Location    = new System.Drawing.Point(10, 10);
            infoDB.TabPage.Controls.Add(m_displayDB);

            // The first database line shows the full database path; the Data directory line on the
            // OS tab shows only its folder.
            m_displayDB.AddLine(m_rm.GetString("Label.Database.Text"),              LocalizedFilename.Get(database.Connection.DataSource));

            RegistryKey key = localMachine.OpenSubKey("Software\\Microsoft\\DataAccess", false);
            m_displayDB.AddLine(Localize.GetText(m_rm, "Label.MDAC.Text"), key?.GetValue("Version") as string);

            m_displayDB.AddLine(Localize.GetText(m_rm, "Label.BackupDirectory.Text"),   LocalizedFilename.Get(config.BackupDirectory));
            // The three counters start at zero and are filled by reference; only the bytes
            // available to the caller are shown.
            ulong FreeBytesAvailable, Capacity, FreeBytesOnDevice;
            FreeBytesAvailable = 0;
            Capacity = 0;
            FreeBytesOnDevice = 0;
            DiskSpace.GetDiskSpace(config.BackupDirectory, ref FreeBytesAvailable, ref Capacity, ref FreeBytesOnDevice);
            // Integer division turns bytes into KiB, for example 5,368,709,120 bytes becomes
            // 5,242,880.
            FreeBytesAvailable /= 1024;
            m_displayDB.AddLine(Localize.GetText(m_rm, "Label.FreeDiskSpace.Text"),     FreeBytesAvailable.ToString());

            DateTime lastFullBackup         = config.LastFullBackup;
            DateTime lastIncrementalBackup  = config.LastIncrementalBackup;
            // Dates not later than 1 January 2004 are treated as no backup made and shown as "-".
            if (lastFullBackup > new System.DateTime(2004,1,1))
                m_displayDB.AddLine(Localize.GetText(m_rm, "Label.LastFull.Text"), lastFullBackup.ToString("G"));
            else
                m_displayDB.AddLine(Localize.GetText(m_rm, "Label.LastFull.Text"), "-");
            if (lastIncrementalBackup > new System.DateTime(2004, 1, 1))
                m_displayDB.AddLine(Localize.GetText(m_rm, "Label.LastIncremental.Text"),lastIncrementalBackup.ToString("G"));
            else
                m_displayDB.AddLine(Localize.GetText(m_rm, "Label.LastIncremental.Text"), "-");

            // The info box text has its "#" placeholder replaced by the data directory; OnResize
            // later pins the box to the bottom of the tab.
            m_infoBackup = new TInfoBox();
            FileInfo dataFolder = new System.IO.FileInfo(database.Connection.DataSource);
            m_infoBackup.Text = Localize.GetText(m_rm, "Info.Backup1.Text").Replace("#", LocalizedFilename.Get(dataFolder.DirectoryName))
                                + " " + Localize.GetText(m_rm, "Info.Backup2.Text");
            infoDB.TabPage.Controls.Add(m_infoBackup);
            m_strDataFolder = dataFolder.DirectoryName;

            UltraTab infoVersion = m_tabControl.Tabs.Add("Version", Localize.GetText(m_rm, "Tab.Version.Text"));

            // The Version grid is configured as a read-only, single-band list with row selection
            // and single-column sorting.
            m_gridVersion = new UltraGrid();
            m_gridVersion.Dock = DockStyle.Fill;

            m_gridVersion.DisplayLayout.Appearance.BackColor = System.Drawing.Color.Transparent;
            m_gridVersion.DisplayLayout.ScrollBarLook.ViewStyle = ScrollBarViewStyle.Office2007;
            m_gridVersion.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            m_gridVersion.DisplayLayout.BorderStyle = UIElementBorderStyle.Rounded1;
            m_gridVersion.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
            m_gridVersion.DisplayLayout.MaxColScrollRegions = 1;
            m_gridVersion.DisplayLayout.MaxRowScrollRegions = 1;
            m_gridVersion.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;

            m_gridVersion.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
            m_gridVersion.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;

            Infragistics.Win.Appearance cellAppearance = new Infragistics.Win.Appearance();
            cellAppearance.BorderColor = System.Drawing.Color.Silver;
            cellAppearance.TextTrimming = TextTrimming.EllipsisCharacter;
            m_gridVersion.DisplayLayout.Override.CellAppearance = cellAppearance;
            m_gridVersion.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            m_gridVersion.DisplayLayout.Override.CellPadding = 0;

            ColorScheme colorScheme = ColorScheme.Instance;
            Infragistics.Win.Appearance headerAppearance = new Infragistics.Win.Appearance();
            headerAppearance.BackColor          = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            headerAppearance.BackColor2         = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            headerAppearance.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            headerAppearance.BackGradientStyle  = GradientStyle.GlassReflection;
            headerAppearance.ForeColor          = System.Drawing.Color.Black;
            headerAppearance.TextHAlign         = HAlign.Center;
            headerAppearance.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            m_gridVersion.DisplayLayout.Override.HeaderAppearance = headerAppearance;
            m_gridVersion.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            m_gridVersion.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;

            m_gridVersion.DisplayLayout.AutoFitStyle = AutoFitStyle.ExtendLastColumn;
            // Cancelling every delete request keeps the user from removing rows with the keyboard.
            m_gridVersion.BeforeRowsDeleted += delegate(object sender, BeforeRowsDeletedEventArgs e) { e.Cancel = true; };

            // Create a simple data table and add it to the grid.
            m_dataTableModules = new DataTable("Modules");
            // Column captions are localized, so code elsewhere reaches these columns by index,
            // never by name.
            m_dataTableModules.Columns.Add(Localize.GetText(m_rm, "Column.Module"), typeof(string));
            m_dataTableModules.Columns.Add(Localize.GetText(m_rm, "Column.Version"), typeof(string));
            m_dataTableModules.Columns.Add(Localize.GetText(m_rm, "Column.Date"), typeof(string));
            m_dataTableModules.Columns.Add(Localize.GetText(m_rm, "Column.File"), typeof(string));

            m_gridVersion.DataSource = m_dataTableModules;

            FileInfo exeInfo    = new FileInfo(Application.ExecutablePath);
            string   strExeDir  = exeInfo.DirectoryName.ToUpper();

            // Only assemblies already loaded at this moment are listed; ones loaded later appear
            // only after the page is activated again.
            Assembly[] ass = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < ass.Length; i ++ )
            {
                // GAC and dynamic assemblies are skipped, since they do not live in the program
                // folder.
                if (!ass[i].GlobalAssemblyCache && !ass[i].IsDynamic )
                {
                    // Upper-casing both sides makes the program-folder prefix check
                    // case-insensitive.
                    if ( ass[i].Location.ToUpper().StartsWith(strExeDir) )
                    {
                        DataRow dataRow = m_dataTableModules.NewRow();

                        dataRow[0] = ass[i].GetName().Name;
                        dataRow[1] = ass[i].GetName().Version.ToString();
                        // The date column shows the file's last-write time, not a build or version
                        // date.
                        System.DateTime dateTime = System.IO.File.GetLastWriteTime(ass[i].Location);
                        string strTime = dateTime.ToString("G");
                        dataRow[2] = strTime;
                        dataRow[3] = LocalizedFilename.Get(ass[i].Location);

                        m_dataTableModules.Rows.Add(dataRow);
                    }
                }
            }
            m_gridVersion.DataSource = m_dataTableModules;

            infoVersion.TabPage.Controls.Add(m_gridVersion);

            // Column widths can only be set once a data source has created band 0; the last column
            // takes the rest of the width.
            m_gridVersion.DisplayLayout.Bands[0].Columns[0].Width = 150;
            m_gridVersion.DisplayLayout.Bands[0].Columns[1].Width = 100;
            m_gridVersion.DisplayLayout.Bands[0].Columns[2].Width = 150;
            m_gridVersion.DisplayLayout.Bands[0].Columns[0].SortIndicator = SortIndicator.Ascending;

            // The Devices grid repeats the Version grid's look and read-only behaviour.
            UltraTab infoDevices = m_tabControl.Tabs.Add("Devices", Localize.GetText(m_rm, "Tab.Devices.Text"));

            m_gridAnalyzers = new UltraGrid();
            m_gridAnalyzers.Dock = DockStyle.Fill;

            m_gridAnalyzers.DisplayLayout.Appearance.BackColor = System.Drawing.Color.Transparent;
            m_gridAnalyzers.DisplayLayout.ScrollBarLook.ViewStyle = ScrollBarViewStyle.Office2007;
            m_gridAnalyzers.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            m_gridAnalyzers.DisplayLayout.BorderStyle = UIElementBorderStyle.Rounded1;
            m_gridAnalyzers.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
            m_gridAnalyzers.DisplayLayout.MaxColScrollRegions = 1;
            m_gridAnalyzers.DisplayLayout.MaxRowScrollRegions = 1;
            m_gridAnalyzers.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;

            m_gridAnalyzers.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
            m_gridAnalyzers.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;

            Infragistics.Win.Appearance cellAnalyzersAppearance = new Infragistics.Win.Appearance();
            cellAnalyzersAppearance.BorderColor = System.Drawing.Color.Silver;
            cellAnalyzersAppearance.TextTrimming = TextTrimming.EllipsisCharacter;
            m_gridAnalyzers.DisplayLayout.Override.CellAppearance = cellAnalyzersAppearance;
            m_gridAnalyzers.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            m_gridAnalyzers.DisplayLayout.Override.CellPadding = 0;

            Infragistics.Win.Appearance headerAnalyzersAppearance = new Infragistics.Win.Appearance();
            headerAnalyzersAppearance.BackColor = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            headerAnalyzersAppearance.BackColor2 = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            headerAnalyzersAppearance.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            headerAnalyzersAppearance.BackGradientStyle = GradientStyle.GlassReflection;
            headerAnalyzersAppearance.ForeColor = System.Drawing.Color.Black;
            headerAnalyzersAppearance.TextHAlign = HAlign.Center;
            headerAnalyzersAppearance.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            m_gridAnalyzers.DisplayLayout.Override.HeaderAppearance = headerAnalyzersAppearance;
            m_gridAnalyzers.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            m_gridAnalyzers.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;

            m_gridAnalyzers.DisplayLayout.AutoFitStyle = AutoFitStyle.ExtendLastColumn;
            m_gridAnalyzers.BeforeRowsDeleted += delegate(object sender, BeforeRowsDeletedEventArgs e) { e.Cancel = true; };

            // Create a simple data table and add it to the grid.
            m_dataTableAnalyzers = new DataTable("Analyzers");
            // Three columns: connection kind, device type and serial number.
            m_dataTableAnalyzers.Columns.Add(Localize.GetText(m_rm, "Column.Connection"), typeof(string));
            m_dataTableAnalyzers.Columns.Add(Localize.GetText(m_rm, "Column.DeviceType"), typeof(string));
            m_dataTableAnalyzers.Columns.Add(Localize.GetText(m_rm, "Column.SerialNumber"), typeof(string));

            m_gridAnalyzers.DataSource = m_dataTableAnalyzers;

            infoDevices.TabPage.Controls.Add(m_gridAnalyzers);

            m_gridAnalyzers.DisplayLayout.Bands[0].Columns[0].Width = 150;
            m_gridAnalyzers.DisplayLayout.Bands[0].Columns[1].Width = 200;
            m_gridAnalyzers.DisplayLayout.Bands[0].Columns[2].Width = 150;

            #endregion
            #region Create the actions on the DataFolder

            // Each button gets its text from the resource manager by key and is wired to its
            // handler here; OnResize places them in a row.
            m_buttonDataFolder = new TButtonX(m_rm, "DataFolder");
            m_buttonDataFolder.Click += new EventHandler(OnOpenDataFolder);
            m_modulPanel.Controls.Add(m_buttonDataFolder);

            #endregion
            #region Create the actions on the Save button

            m_buttonSave = new TButtonX(m_rm, "Save");
            m_buttonSave.Click += new EventHandler(OnSaveClick);
            m_modulPanel.Controls.Add(m_buttonSave);

            #endregion
            #region Create the actions on the Print button

            m_buttonPrint = new TButtonX(m_rm, "Print");
            m_buttonPrint.Click += new EventHandler(OnPrintClick);
            m_modulPanel.Controls.Add(m_buttonPrint);

            #endregion
            #region Create the actions on the Email button

            m_buttonEmail = new TButtonX(m_rm, "Email");
            m_buttonEmail.Click += new EventHandler(OnEmailClick);
            m_modulPanel.Controls.Add(m_buttonEmail);

            #endregion
            #region Create the actions on the GetLogs button

            // Both log buttons are always created, so OnResize can position them, but they are
            // added to the panel only when communication or application logging is switched on.
            m_buttonGetLogs = new TButtonX(m_rm, "GetLogs");
            m_buttonGetLogs.Click += new EventHandler(GetLogs);

            m_buttonKillLogs = new TButtonX(m_rm, "KillLogs");
            m_buttonKillLogs.Click += new EventHandler(KillLogs);

            if (config.LogCommunication || config.LogApplication)
            {
                m_modulPanel.Controls.Add(m_buttonKillLogs);
                m_modulPanel.Controls.Add(m_buttonGetLogs);
            }

            #endregion

            // Called once directly for the first layout, then on every panel resize until
            // Deactivate removes the handler.
            OnResize(this, EventArgs.Empty);
            m_modulPanel.Resize += new EventHandler(OnResize);

            // Fills the Devices tab once before the tab control is shown; later refreshes come
            // from the USB notifier.
            FillAnalyzerList(this, EventArgs.Empty);
            m_tabControl.Show();

            panel.ResumeLayout();

            // Created last, after all controls exist, because its events call FillAnalyzerList,
            // which writes into the Devices table and grid.
            m_usbNotifier = new USBNotifier();
            m_usbNotifier.Arrived += new EventHandler(FillAnalyzerList);
            m_usbNotifier.Removed += new EventHandler(FillAnalyzerList);

            return 0;
        }

       /// <summary>
       /// Writes a zip chosen by the user holding their note, the system report and every log
       /// found; cancelling either dialog returns before any file is created.
       /// </summary>
       private void GetLogs(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.AddExtension = true;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.ValidateNames = true;
            saveFileDialog.FileName = "";
            saveFileDialog.Filter = Localize.GetText(m_rm, "ZIPFile") + " (*.zip) | *.zip";

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            // The text the user enters here becomes the info.txt entry, letting them describe the
            // problem alongside the logs.
            TextEnterDialog dlg = new TextEnterDialog(Localize.GetText(m_rm, "Header.AdditionalInformation.Text"),
                    Localize.GetText(m_rm, "Label.AdditionalInformation.Text"), string.Empty);

            if (dlg.ShowDialog() != DialogResult.OK)
                return;

            string strHeader = dlg.TextEntered;

            // File.Create replaces an existing file of the same name; disposing the zip at the end
            // of the block finishes the archive.
            using (ZipStorer zip = new ZipStorer(File.Create(saveFileDialog.FileName)))
            {
                zip.AddFile(strHeader, "info.txt");
                zip.AddFile(GetInfoAsString(), "system.txt");
                               
                // Each temp-folder log is packed under its own name, only when it exists.
                string strTemp = Path.GetTempPath();
                string strLogCOM = Path.Combine(strTemp, LOG_COM);
                if (File.Exists(strLogCOM))
                    zip.AddFile(File.ReadAllText(strLogCOM), LOG_COM);
                string strLogBT = Path.Combine(strTemp, LOG_BT);
                if (File.Exists(strLogBT))
                    zip.AddFile(File.ReadAllText(strLogBT), LOG_BT);
                string strLogEE = Path.Combine(strTemp, LOG_EE);
                if (File.Exists(strLogEE))
                    zip.AddFile(File.ReadAllText(strLogEE), LOG_EE);

                // Adds the whole "log" folder next to the database, with subfolders.
                string strLogFolder = Path.Combine(m_strDataFolder, "log");
                AddDirectoryToZip(zip, strLogFolder);

                // Also collects a "MEAS" folder from the root of each logical drive that has one,
                // for example C:\MEAS.
                foreach (string sDrive in Directory.GetLogicalDrives())
                {
                    string sMEASFolder = Path.Combine(sDrive, "MEAS");
                    if (Directory.Exists(sMEASFolder))
                        AddDirectoryToZip(zip, sMEASFolder);
                }
            }
        }

        /// <summary>
        /// Adds every file below the folder, recursively, naming each entry by its path relative to
        /// the folder's parent so the entry keeps the folder name; a missing folder adds nothing.
        /// </summary>
        static void AddDirectoryToZip(ZipStorer zip, string strDirectory)
        {
            // Worked example: for C:\MEAS the parent is C:\, so C:\MEAS\run1\a.txt is stored as
            // "MEAS\run1\a.txt".
            DirectoryInfo dirIn = Directory.GetParent(strDirectory);
            if (Directory.Exists(strDirectory))
            {
                foreach (string filename in Directory.GetFiles(strDirectory, "*", System.IO.SearchOption.AllDirectories))
                {
                    zip.AddFile(File.ReadAllBytes(filename), filename.Replace(dirIn.FullName, ""));
                }
            }
        }

        /// <summary>
        /// Two independent confirmations: the first deletes the three temp-folder logs, and the
        /// second, asked only when the data folder's "log" directory exists, deletes that directory
        /// with all its content.
        /// </summary>
        private void KillLogs(object sender, EventArgs e)
        {
            if (Error.showQuestion(m_rm, 19008))
            {
                string sTempPath = Path.GetTempPath();
                string sLogPath;
                // The temp path ends with a separator, so plain concatenation gives a valid file
                // path.
                sLogPath = sTempPath + LOG_COM;
                if (File.Exists(sLogPath))
                    File.Delete(sLogPath);

                sLogPath = sTempPath + LOG_BT;
                if (File.Exists(sLogPath))
                    File.Delete(sLogPath);

                sLogPath = sTempPath + LOG_EE;
                if (File.Exists(sLogPath))
                    File.Delete(sLogPath);
            }

            string strLogFolder = Path.Combine(m_strDataFolder, "log");
            if (Directory.Exists(strLogFolder) && Error.showQuestion(m_rm, 19009))
                Directory.Delete(strLogFolder, true);            
   
        }

        /// <summary>
        /// Undoes Activate: unhooks events, clears the form's default buttons, disposes controls
        /// and nulls the fields, which makes OnResize a no-op afterwards.
        /// </summary>
        public override bool Deactivate()
        {
            // A new delegate for the same instance method compares equal to the one added, so
            // these lines remove the original subscriptions.
            m_usbNotifier.Arrived -= new EventHandler(FillAnalyzerList);
            m_usbNotifier.Removed -= new EventHandler(FillAnalyzerList);

            m_modulPanel.Resize -= new EventHandler(OnResize);
            // The panel's top-level control is cast to a Form, so the panel must still be hosted
            // in a form when Deactivate is called.
            Form form = (Form)m_modulPanel.TopLevelControl;
            form.AcceptButton = null;
            form.CancelButton = null;

            // Disposing the tab control also takes down the controls on its pages; the panel's
            // remaining children are then cleared.
            m_tabControl.Dispose();
            if (m_gridVersion != null)
                m_gridVersion.Dispose();
            m_displayOS.Dispose();
            m_displayDB.Dispose();
            m_modulPanel.Controls.Clear();

            if (m_buttonDataFolder != null)
                m_buttonDataFolder.Dispose();
            if (m_buttonSave != null)
                m_buttonSave.Dispose();
            if (m_buttonPrint != null)
                m_buttonPrint.Dispose();
            if (m_buttonEmail != null)
                m_buttonEmail.Dispose();
            if (m_buttonKillLogs != null)
                m_buttonKillLogs.Dispose();
            if (m_buttonGetLogs != null)
                m_buttonGetLogs.Dispose();
            m_buttonDataFolder  = null;
            m_buttonSave        = null;
            m_buttonPrint       = null;
            m_buttonEmail       = null;
            m_buttonGetLogs     = null;
            m_buttonKillLogs    = null;

            m_displayOS         = null;
            m_displayDB         = null;
            m_gridVersion       = null;
            m_tabControl        = null;
            m_usbNotifier       = null;
            return true;
        }

        /// <summary>
        /// Lays the buttons out left to right along the bottom edge with 15-pixel gaps and lets the
        /// tab control fill the space above them.
        /// </summary>
        private void OnResize( object sender, System.EventArgs e )
        {
            // Skipped before Activate and after Deactivate, when the tab control field is null.
            if (m_tabControl != null)
            {
                m_buttonDataFolder.Left = 10;
                // Example: panel height 600 and button height 30 put the buttons at top 560, and
                // the tab control then gets height 560 - 10 - 10 = 540.
                m_buttonDataFolder.Top = m_modulPanel.Height - m_buttonSave.Height - 10;
                m_buttonSave.Left = m_buttonDataFolder.Right + 15;
                m_buttonSave.Top = m_buttonDataFolder.Top;
                m_buttonPrint.Left = m_buttonSave.Right + 15;
                m_buttonPrint.Top = m_buttonSave.Top;
                m_buttonEmail.Left = m_buttonPrint.Right + 15;
                m_buttonEmail.Top = m_buttonSave.Top;
                // The log buttons are positioned even when they were not added to the panel, so a
                // hidden pair leaves no gap in the row.
                m_buttonGetLogs.Left = m_buttonEmail.Right + 15;
                m_buttonGetLogs.Top = m_buttonSave.Top;
                m_buttonKillLogs.Left = m_buttonGetLogs.Right + 15;
                m_buttonKillLogs.Top = m_buttonSave.Top;
                m_tabControl.Left = 10;
                m_tabControl.Top = 10;
                m_tabControl.Width = m_modulPanel.Width - 24;
                m_tabControl.Height = m_buttonSave.Top - m_tabControl.Top - 10;

                m_infoBackup.Left       = 10;
                m_infoBackup.Height     = 80;
                // Tabs[0].TabControl is the tab control itself; with height 540 the 80-pixel info
                // box sits at top 540 - 80 - 40 = 420.
                m_infoBackup.Top        = m_tabControl.Tabs[0].TabControl.Height - m_infoBackup.Height - 40;
                m_infoBackup.Width      = m_tabControl.Tabs[0].TabControl.Width - m_infoBackup.Left - 20;
            }
        }

        /// <summary>
        /// Opens Explorer on the database's folder.
        /// </summary>
        private void OnOpenDataFolder(object sender, System.EventArgs e)
        {
            Process.Start("explorer.exe", m_strDataFolder);
        }

        /// <summary>
        /// Exports the report as a PDF, suggesting the program type as file name in the user's
        /// documents folder, for example "easyHeat.pdf"; cancelling writes nothing.
        /// </summary>
        private void OnSaveClick(object sender, System.EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.AddExtension = true;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.ValidateNames = true;
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFileDialog.FileName = m_programType.ToString() + ".pdf";
            saveFileDialog.Filter = Localize.GetText(m_rm, "PDFFile") + "(*.pdf) | *.pdf";

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            // Refreshes m_printLines from the current tab contents, which MakeReport reads.
            SplitInfoLines();

            Infragistics.Documents.Reports.Report.Report report = MakeReport();

            report.Publish(saveFileDialog.FileName, FileFormat.PDF);
        }

        /// <summary>
        /// Rebuilds the print lines before the dialog so every print job starts from the first
        /// line; print failures show error 19007 with the exception message.
        /// </summary>
        private void OnPrintClick(object sender, System.EventArgs e)
        {
            SplitInfoLines();

            PrintDocument printDoc  = new PrintDocument();
            printDoc.PrintPage      += new PrintPageEventHandler(PrintPage);

            PrintDialog printDialog = new PrintDialog();
            printDialog.Document = printDoc;
            if (printDialog.ShowDialog() != DialogResult.OK)
                return;

            try
            {
                printDoc.Print();
            }
            catch (Exception ex)
            {
                Error.showErrorText(m_rm, 19007, ex.Message);
            }
        }

        /// <summary>
        /// Called once per page; each page starts with the header row and a blank row, then prints
        /// lines from m_iLinePrint onward until the page is full or the lines run out.
        /// </summary>
        private void PrintPage(object sender, PrintPageEventArgs ev)
        {
            Font printFont = new Font(FontFamily.GenericMonospace, 10.0F);

            float x = 0;
            float y = 0;
            int count = 0;
            // Average character width in the monospaced font; the left margin is five characters
            // wide and the top margin two line heights.
            float widthChar = ev.Graphics.MeasureString("ABCDEFGHIJ", printFont).Width / 10;
            float left_margin = 5 * widthChar;
            float upper_margin = 2 * printFont.GetHeight(ev.Graphics);
            // Number of line slots that fit in the margin height; for example, a ratio of 60 gives
            // the header, one blank row and 58 report lines per page.
            x = ev.MarginBounds.Height / printFont.GetHeight(ev.Graphics);
            while (count < x && m_iLinePrint < m_printLines.Length)
            {
                y = upper_margin + (float)count * printFont.GetHeight(ev.Graphics);
                // Slots 0 and 1 use no report line, so m_iLinePrint advances only on the default
                // branch.
                switch (count)
                {
                    case 0:
                        ev.Graphics.DrawString(Localize.GetText(m_rm, "Header.InfoPrint.Text"),
                            printFont, Brushes.Black, left_margin, y, new StringFormat());
                        break;
                    case 1:
                        break;
                    default:
                        ev.Graphics.DrawString(m_printLines[m_iLinePrint], printFont, Brushes.Black, left_margin, y, new StringFormat());
                        m_iLinePrint++;
                        break;
                }
                count++;
            }
            printFont.Dispose();
            // Another page is requested while any line is left, and the next call continues from
            // the saved index.
            if (m_iLinePrint < m_printLines.Length)
                ev.HasMorePages = true;
            else
                ev.HasMorePages = false;
        }

        /// <summary>
        /// Sends the text report through the mail wrapper to the receiver and subject from
        /// resources; return values 0 and 1 pass silently, any other shows error 19003.
        /// </summary>
        private void OnEmailClick(object sender, System.EventArgs e)
        {
            int iReturnValue = Mapi.SendSimpleMail(m_modulPanel.Handle,
                Localize.GetText(m_rm, "Email.InfoReceiver"),
                Localize.GetText(m_rm, "Email.InfoSubject"),
                GetInfoAsString());

            switch (iReturnValue)
            {
                case 0:
                case 1:
                    break;
                default:
                    Error.showError(m_rm, 19003);
                    break;
            }
        }

        /// <summary>
        /// Takes a fresh text report and splits it into m_printLines in two passes over the same
        /// string: one counts the lines, the second fills an array of exactly that size.
        /// </summary>
        private void SplitInfoLines()
        {
            m_iLinePrint = 0;
            int line_count = 0;
            string printString = GetInfoAsString();
            StringReader reader = new StringReader(printString);
            while (reader.ReadLine() != null)
                line_count += 1;
            reader.Close();

            int      count  = 0;
            m_printLines    = new string[line_count];
            reader          = new StringReader(printString);

            for (; count < line_count; count++)
                m_printLines[count] = reader.ReadLine();

            reader.Close();
        }

        /// <summary>
        /// Rebuilds the plain-text report from the live controls: each tab title, a blank line,
        /// then its lines, with a blank line between sections. It needs Activate to have run, since
        /// it reads the display lists and both tables.
        /// </summary>
        private string GetInfoAsString()
        {
            StringWriter infoWriter = new StringWriter();

            infoWriter.WriteLine(Localize.GetText(m_rm, "Tab.OS.Text"));
            infoWriter.WriteLine();
            string[] displayOS = m_displayOS.GetLines();
            for (int i = 0; i < displayOS.Length; i++)
                infoWriter.WriteLine(displayOS[i]);

            infoWriter.WriteLine(string.Empty);
            infoWriter.WriteLine(Localize.GetText(m_rm, "Tab.Database.Text"));
            infoWriter.WriteLine();
            string[] displayDB = m_displayDB.GetLines();
            for (int i = 0; i < displayDB.Length; i++)
                infoWriter.WriteLine(displayDB[i]);

            infoWriter.WriteLine(string.Empty);
            infoWriter.WriteLine(Localize.GetText(m_rm, "Tab.Version.Text"));
            infoWriter.WriteLine();
            // Module rows are laid out in fixed columns: name padded to 40, version padded to
            // position 64, then the date; the file column is not exported.
            int iRows = m_dataTableModules.Rows.Count;
            for (int i = 0; i < iRows; i++)
            {
                DataRow dataRow = m_dataTableModules.Rows[i];
                String strText = dataRow[0] as string;
                strText = strText.PadRight(40, ' ');
                strText += dataRow[1] as string;
                strText = strText.PadRight(64, ' ');
                strText += dataRow[2] as string;
                infoWriter.WriteLine(strText);
            }

            infoWriter.WriteLine(string.Empty);
            infoWriter.WriteLine(Localize.GetText(m_rm, "Tab.Devices.Text"));
            infoWriter.WriteLine();
            // Device rows use the same 40 and 64 column layout as the module rows.
            iRows = m_dataTableAnalyzers.Rows.Count;
            for (int i = 0; i < iRows; i++)
            {
                DataRow dataRow = m_dataTableAnalyzers.Rows[i];
                String strText = dataRow[0] as string;
                strText = strText.PadRight(40, ' ');
                strText += dataRow[1] as string;
                strText = strText.PadRight(64, ' ');
                strText += dataRow[2] as string;
                infoWriter.WriteLine(strText);
            }

            string strInfo = infoWriter.ToString();
            infoWriter.Close();
            return strInfo;
        }

        /// <summary>
        /// Rebuilds the Devices table from scratch: one row per detected USB analyzer, plus one for
        /// the Bluetooth connection when it is connected; also the handler for the USB notifier's
        /// events.
        /// </summary>
        private void FillAnalyzerList(object sender, EventArgs e)
        {
            // Clearing first keeps repeated notifications from duplicating rows.
            m_dataTableAnalyzers.Clear();
            List<Analyzer> analyzerList = USBDetector.USBAnalyzers();

            foreach (var analyzer in analyzerList)
                {
                    DataRow dataRow = m_dataTableAnalyzers.NewRow();
                    dataRow[0] = Localize.GetText(m_rm, "Label.USB.Text");
                    // The device type is looked up in the resources using the product ID's text as
                    // the key.
                    dataRow[1] = Localize.GetText(m_rm, analyzer.ProductID.ToString());
                    dataRow[2] = analyzer.SerialNumber;
                    m_dataTableAnalyzers.Rows.Add(dataRow);
                }
            SydaTia.Communication.Bluetooth bluetooth = SydaTia.Communication.Bluetooth.Instance;
            {
                if (bluetooth.IsConnected())
                {
                    DataRow BTdataRow = m_dataTableAnalyzers.NewRow();
                    BTdataRow[0] = Localize.GetText(m_rm, "Label.Bluetooth.Text");
                    BTdataRow[1] = Localize.GetText(m_rm, bluetooth.ProductID.ToString());
                    BTdataRow[2] = bluetooth.SerialNumber;
                    m_dataTableAnalyzers.Rows.Add(BTdataRow);
                }
                // Rebinding the table lets the grid pick up the rebuilt rows.
                m_gridAnalyzers.DataSource = m_dataTableAnalyzers;
            }
        }

        /// <summary>
        /// Builds an A4 portrait report with 25-point margins: a bold header with "easysoft"
        /// replaced by the program type, a blank line, then one text element per entry of
        /// m_printLines in order.
        /// </summary>
        private Infragistics.Documents.Reports.Report.Report MakeReport()
        {
            Infragistics.Documents.Reports.Report.Report report = new Infragistics.Documents.Reports.Report.Report();

            Infragistics.Documents.Reports.Report.Section.ISection page = report.AddSection();
            page.PageSize = PageSizes.A4;
            page.PageOrientation = PageOrientation.Portrait;
            page.PageMargins.All = 25F;

            float fX = 2f;
            float fY = PageSizes.A4.Height - 40f;

            string strHeader = Localize.GetText(m_rm, "Header.InfoPrint.Text").Replace("easysoft", m_programType.ToString());

            AddHeader(page, strHeader, 0f, fX, fY);
            AddText(page, " ", 0f, fX, fY);
            fX += 40f;

            for (int i = 0; i < m_printLines.Length; i++)
            {
                fX += 14f;
                AddText(page, m_printLines[i], 0f, fX, fY);
            }
            return report;
        }

        /// <summary>
        /// Adds one line of text with a fixed 14-point height in 10-point Courier New; the last
        /// argument sets its width.
        /// </summary>
        private void AddText(Infragistics.Documents.Reports.Report.Section.ISection page, string strText, float fX, float fY, float fWidth)
        {
            Infragistics.Documents.Reports.Report.Text.IText  txt;
            txt = page.AddText();
            txt.Width       = new Infragistics.Documents.Reports.Report.FixedWidth(fWidth);

            txt.Height      = new Infragistics.Documents.Reports.Report.FixedHeight(14.0F);
            txt.Style       = new Infragistics.Documents.Reports.Report.Text.Style(
                new Infragistics.Documents.Reports.Graphics.Font(PDFWriter.GetEasternFontName("Courier New"), 10.0F,Infragistics.Documents.Reports.Graphics.FontStyle.Regular),
                Infragistics.Documents.Reports.Graphics.Brushes.Black);
            txt.AddContent(strText);
        }

        /// <summary>
        /// Adds a centred, bold 20-point Arial heading with a fixed 24-point height; the last
        /// argument sets its width.
        /// </summary>
        private void AddHeader(Infragistics.Documents.Reports.Report.Section.ISection page, string strText, float fX, float fY, float fWidth)
        {
            Infragistics.Documents.Reports.Report.Text.IText  txt;

            txt = page.AddText();
            txt.Width = new Infragistics.Documents.Reports.Report.FixedWidth(fWidth);
            txt.Height = new Infragistics.Documents.Reports.Report.FixedHeight(24F);
            txt.Style = new Infragistics.Documents.Reports.Report.Text.Style(new Infragistics.Documents.Reports.Graphics.Font(PDFWriter.GetEasternFontName("Arial"),
                20F, Infragistics.Documents.Reports.Graphics.FontStyle.Bold), Infragistics.Documents.Reports.Graphics.Brushes.Black);

            txt.Alignment.Horizontal = Infragistics.Documents.Reports.Report.Alignment.Center;
            txt.AddContent(strText);
        }
        #endregion

    }
}

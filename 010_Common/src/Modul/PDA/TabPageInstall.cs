/*
 * Shows a tab that inspects a device attached through RAPI and installs missing or outdated mobile
 * components onto it with the desktop application manager. Init builds the layout and loads
 * config.xml from beside the assembly. It then starts a one-second timer whose handler tracks
 * connects and disconnects and runs CheckPDA on each change. CheckPDA reads the OS and processor
 * and rejects platforms with m_os below 4. Each Get* check then fills a status box and, when work
 * is needed, writes the component's .ini name into its install box and sets m_bInstall. The
 * install button feeds each non-empty install box to InstallOneComponent, waits on device-side
 * marker files, then checks the device again.
 */
using SydaTia;
using Obbera.Mobile;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Diagnostics;
using System.Globalization;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.PDA
{
	/// <summary>
	/// The four install boxes double as the work list: a non-empty one holds the .ini file name
	/// that OnButtonInstall passes to InstallOneComponent, and an empty one means nothing to do for
	/// that component.
	/// </summary>
	internal class TabPageInstall : UltraTab
	{
		/// <summary>
		/// Raised after an install run when the recheck finds easyheat.exe present but no
		/// obbera.sdf beside it, asking the host to switch to the EasyheatMobile module.
		/// </summary>
		public event LinkModul LinkModul;
		/// <summary>
		/// During the device-side wait this is raised once a second with an index cycling 0 to 29
		/// out of 30; after the wait, once more with -1 out of 100.
		/// </summary>
		public virtual event Progress Progress;

		public TabPageInstall(ResourceManager rm)
			: base()
		{
			// CheckPDA treats any value below 4 as unsupported, so installation stays blocked
			// until GetOS stores a real major version.
			m_os = 0; // unknown
			m_bInstall = false;
			m_bConnected = false;
			m_bEasyheatMobileInstalledFirst = false;
			m_bTProcessMobileStarted = false;
			m_rm = rm;
			this.Text = Localize.GetText(m_rm, "Tab.InstallEasyheatMobile.Text");
		}

		/// <summary>
		/// Must run once before anything else, since every other method uses the controls, config
		/// and RAPI session created here.
		/// </summary>
		public void Init()
		{
			int iWidth = 250;

			m_infoBox = new TInfoBox();
			m_infoBox.Text = Localize.GetText(m_rm, "Info.NoActiveSync.Text");
			m_infoBox.Left = 10;
			m_infoBox.Top = 10;
			m_infoBox.Height = 80;
			this.TabPage.Controls.Add(m_infoBox);

			m_labelOS = new TLabel(Localize.GetText(m_rm, "Label.OS.Text"),
				10, m_infoBox.Bottom + 20);
			m_labelProcessor = new TLabel(Localize.GetText(m_rm, "Label.Processor.Text"),
				10, m_labelOS.Bottom + 6);
			TLabel labelComponent = new TLabel(Localize.GetText(m_rm, "Label.Component.Text"),
				10, m_labelProcessor.Bottom + 20);
			TLabel labelState = new TLabel(Localize.GetText(m_rm, "Label.State.Text"),
				10, labelComponent.Top);
			m_labelNETCF = new TLabel(Localize.GetText(m_rm, "Label.NETCF.Text"),
				10, labelComponent.Bottom + 6);
			m_labelSQLCE = new TLabel(Localize.GetText(m_rm, "Label.SQLCE.Text"),
				10, m_labelNETCF.Bottom + 6);
			m_labelObbera330 = new TLabel(Localize.GetText(m_rm, "Label.Obbera330.Text"),
				10, m_labelSQLCE.Bottom + 6);
			m_labelEasyheatMobile = new TLabel(Localize.GetText(m_rm, "Label.EasyheatMobile.Text"),
				10, m_labelObbera330.Bottom + 6);

			this.TabPage.Controls.Add(m_labelOS);
			this.TabPage.Controls.Add(m_labelProcessor);
			this.TabPage.Controls.Add(labelComponent);
			this.TabPage.Controls.Add(labelState);
			this.TabPage.Controls.Add(m_labelNETCF);
			this.TabPage.Controls.Add(m_labelSQLCE);
			this.TabPage.Controls.Add(m_labelObbera330);
			this.TabPage.Controls.Add(m_labelEasyheatMobile);

			// Text boxes start 10 pixels right of the widest of the six row labels, so all value
			// columns line up whatever the localized label lengths are.
			int iLeft = m_labelOS.Right;
			if (m_labelProcessor.Right > iLeft)
			{
				iLeft = m_labelProcessor.Right;
			}
			if (m_labelSQLCE.Right > iLeft)
			{
				iLeft = m_labelSQLCE.Right;
			}
			if (m_labelNETCF.Right > iLeft)
			{
				iLeft = m_labelNETCF.Right;
			}
			if (m_labelObbera330.Right > iLeft)
			{
				iLeft = m_labelObbera330.Right;
			}
			if (m_labelEasyheatMobile.Right > iLeft)
			{
				iLeft = m_labelEasyheatMobile.Right;
			}
			iLeft = iLeft + 10;

			m_textOS = new TTextBox();
			m_textOS.Left = iLeft;
			m_textOS.Top = m_labelOS.Top - 2;
			m_textOS.Width = iWidth;
			m_textOS.ReadOnly = true;
			this.TabPage.Controls.Add(m_textOS);

			m_textProcessor = new TTextBox();
			m_textProcessor.Left = iLeft;
			m_textProcessor.Top = m_labelProcessor.Top - 2;
			m_textProcessor.Width = iWidth;
			m_textProcessor.ReadOnly = true;
			this.TabPage.Controls.Add(m_textProcessor);

			m_textNETCF = new TTextBox();
			m_textNETCF.Left = iLeft;
			m_textNETCF.Top = m_labelNETCF.Top - 2;
			m_textNETCF.Width = iWidth;
			m_textNETCF.ReadOnly = true;
			this.TabPage.Controls.Add(m_textNETCF);

			// The install boxes are never added to the page's Controls; they only carry state for
			// OnButtonInstall.
			m_textNETCFInstall = new TTextBox();
			m_textNETCFInstall.Left = m_textNETCF.Right + 15;
			m_textNETCFInstall.Top = m_textNETCF.Top;
			m_textNETCFInstall.Width = iWidth;
			m_textNETCFInstall.ReadOnly = true;

			m_textSQLCE = new TTextBox();
			m_textSQLCE.Left = iLeft;
			m_textSQLCE.Top = m_labelSQLCE.Top - 2;
			m_textSQLCE.Width = iWidth;
			m_textSQLCE.ReadOnly = true;
			this.TabPage.Controls.Add(m_textSQLCE);

			m_textSQLCEInstall = new TTextBox();
			m_textSQLCEInstall.Left = m_textSQLCE.Right + 15;
			m_textSQLCEInstall.Top = m_textSQLCE.Top;
			m_textSQLCEInstall.Width = iWidth;
			m_textSQLCEInstall.ReadOnly = true;

			// labelState shares labelComponent's row and is moved over the status column as its
			// heading.
			labelState.Left = iLeft;

			m_textObbera330 = new TTextBox();
			m_textObbera330.Left = iLeft;
			m_textObbera330.Top = m_labelObbera330.Top - 2;
			m_textObbera330.Width = iWidth;
			m_textObbera330.ReadOnly = true;
			this.TabPage.Controls.Add(m_textObbera330);

			m_textObbera330Install = new TTextBox();
			m_textObbera330Install.Left = m_textObbera330.Right + 15;
			m_textObbera330Install.Top = m_textObbera330.Top;
			m_textObbera330Install.Width = iWidth;
			m_textObbera330Install.ReadOnly = true;

			m_textEasyheatMobile = new TTextBox();
			m_textEasyheatMobile.Left = iLeft;
			m_textEasyheatMobile.Top = m_labelEasyheatMobile.Top - 2;
			m_textEasyheatMobile.Width = iWidth;
			m_textEasyheatMobile.ReadOnly = true;
			this.TabPage.Controls.Add(m_textEasyheatMobile);

			m_textEasyheatMobileInstall = new TTextBox();
			m_textEasyheatMobileInstall.Left = m_textEasyheatMobile.Right + 15;
			m_textEasyheatMobileInstall.Top = m_textEasyheatMobile.Top;
			m_textEasyheatMobileInstall.Width = iWidth;
			m_textEasyheatMobileInstall.ReadOnly = true;

			m_buttonInstall = new TButtonX(m_rm, "Install");
			m_buttonInstall.Left = 10;
			m_buttonInstall.Top = m_labelEasyheatMobile.Bottom + 20;
			m_buttonInstall.Click += new EventHandler(OnButtonInstall);
			this.TabPage.Controls.Add(m_buttonInstall);

			// Called once by hand so the info box gets its width before the first Resize event
			// fires.
			OnResizePage(this, EventArgs.Empty);
			this.TabPage.Resize += new EventHandler(OnResizePage);

			FileInfo fi = new FileInfo(this.GetType().Assembly.Location);
			DirectoryInfo di = new DirectoryInfo(fi.DirectoryName);
			// The same easyheat.mobile folder under the assembly directory is where
			// InstallOneComponent looks for the .ini files.
			string strConfigFile = Path.Combine(di.FullName, "easyheat.mobile", "config.xml");
			m_xmlConfig = new XmlDocument();
			try
			{
				m_xmlConfig.Load(strConfigFile);
			}
			catch
			{
				// A null config keeps the install button disabled in OnTimerConnection and makes
				// OnButtonInstall return at once.
				m_xmlConfig = null;
				Error.showError(this.TabPage, m_rm, 25011);
			}

			try
			{
				// Without rapi.dll in the system directory no RAPI object is created; the catch
				// disables installation and keeps the no-ActiveSync message.
				if (File.Exists(Path.Combine(System.Environment.SystemDirectory, "rapi.dll")) == false)
				{
					throw new Exception("No RAPI");
				}
				m_rapi = new RAPI();

				m_infoBox.Text = Localize.GetText(m_rm, "Info.NoConnection.Text");
				// Run once straight away so a device that is already attached is picked up without
				// waiting for the first tick.
				OnTimerConnection(this, EventArgs.Empty);
				m_timerConnect = new System.Windows.Forms.Timer();
				m_timerConnect.Interval = 1000;
				m_timerConnect.Enabled = true;
				m_timerConnect.Tick += new EventHandler(OnTimerConnection);
			}
			catch
			{
				m_rapi = null;
				m_timerConnect = null;
				m_buttonInstall.Enabled = false;
				m_infoBox.Text = Localize.GetText(m_rm, "Info.NoActiveSync.Text");
			}
		}

		/// <summary>
		/// Calling this again does nothing, because both fields are set to null after release.
		/// </summary>
		public void Disconnect()
		{
			if (m_timerConnect != null)
			{
				m_timerConnect.Enabled = false;
				m_timerConnect = null;
			}
			if (m_rapi != null)
			{
				// Disconnect is only sent after a Connect, which m_bConnected records.
				if (m_bConnected)
				{
					m_rapi.Disconnect();
				}
				m_rapi.Dispose();
				m_rapi = null;
			}
		}

		/// <summary>
		/// Acts only when DevicePresent differs from m_bConnected, so a tick with no change does
		/// nothing more. On a change it clears every box, enables the button only when connected
		/// with a loaded config, then runs CheckPDA, which may disable it again.
		/// </summary>
		private void OnTimerConnection(object sender, EventArgs e)
		{
			if (m_rapi == null)
			{
				return;
			}

			bool bConnected = m_rapi.DevicePresent;
			if (bConnected != m_bConnected)
			{
				if (m_rapi.DevicePresent)
				{
					m_rapi.Connect();
					m_buttonInstall.Enabled = true;
					m_infoBox.Text = Localize.GetText(m_rm, "Info.Connected.Text").Replace("#", GetDeviceName());
				}
				else
				{
					m_rapi.Disconnect();
					m_buttonInstall.Enabled = false;
					m_infoBox.Text = Localize.GetText(m_rm, "Info.NoConnection.Text");
				}

				m_textOS.Text = String.Empty;
				m_textProcessor.Text = String.Empty;
				m_textSQLCE.Text = String.Empty;
				m_textSQLCEInstall.Text = String.Empty;
				m_textNETCF.Text = String.Empty;
				m_textNETCFInstall.Text = String.Empty;
				m_textObbera330.Text = String.Empty;
				m_textObbera330Install.Text = String.Empty;
				m_textEasyheatMobile.Text = String.Empty;
				m_textEasyheatMobileInstall.Text = String.Empty;

				m_bConnected = bConnected;
				// Overrides the Enabled = true set above when config.xml failed to load.
				m_buttonInstall.Enabled = m_bConnected && m_xmlConfig != null;
				this.TabPage.Refresh();

				if (m_buttonInstall.Enabled)
				{
					CheckPDA();
				}
			}
		}

		private void OnResizePage(object sender, EventArgs e)
		{
			m_infoBox.Width = this.TabPage.Width - 24;
		}

		/// <summary>
		/// If the XPath matches nothing, SelectSingleNode returns null and the call throws; in
		/// GetObbera330 and GetEasyheatMobile that lands in the catch and the component is shown as
		/// not installed.
		/// </summary>
		private string ReadConfig(string strKey)
		{
			return m_xmlConfig.SelectSingleNode(strKey).InnerXml;
		}
		#region check Os
		///*** CheckPDA ********************************************************/
		#region Win32 API calls
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct CEOSVERSIONINFO
		{
			/// <summary>
			/// Must hold the marshalled size of the struct before CeGetVersionEx is called, as
			/// GetOS does.
			/// </summary>
			internal int dwOSVersionInfoSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public PlatformType dwPlatformId;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)] public string szCSDVersion;
		}

		[DllImport("rapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern int CeGetVersionEx(ref CEOSVERSIONINFO lpVersionInformation);
		#endregion

		/// <summary>
		/// A device without the Drivers\BuiltIn\SIP key gets the SmartPhone suffix, and m_os is
		/// forced to 0 so CheckPDA rejects it. Example: major 5, minor 2, SIP key present gives
		/// "Windows Mobile 6" and m_os 5. A major version above 5 shows the unknown text but still
		/// sets m_os and passes the below-4 check.
		/// </summary>
		private void GetOS()
		{
			string strOSPostfix = "";

			CERegistryKey regSIP = CERegistry.LocalMachine.OpenSubKey("Drivers\\BuiltIn\\SIP");
			if (regSIP == null)
			{
				strOSPostfix = " (SmartPhone)";
			}

			CEOSVERSIONINFO versionInfo = new CEOSVERSIONINFO();
			versionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(CEOSVERSIONINFO));
			// The return value is not checked; only the filled fields are used.
			CeGetVersionEx(ref versionInfo);

			switch (versionInfo.dwMajorVersion)
			{
				case 3:
					if (versionInfo.dwBuildNumber == 11171)
					{
						m_textOS.Text = "Microsoft Pocket PC 2002" + strOSPostfix;
					}
					else
					{
						m_textOS.Text = "Microsoft Pocket PC" + strOSPostfix;
					}
					break;
				case 4:
					if (versionInfo.dwMinorVersion == 21)
					{
						m_textOS.Text = "Microsoft Pocket PC 2003 SE" + strOSPostfix;
					}
					else
					{
						m_textOS.Text = "Microsoft Pocket PC 2003" + strOSPostfix;
					}
					break;
				case 5:
					if (versionInfo.dwMinorVersion == 2)
					{
						m_textOS.Text = "Microsoft Windows Mobile 6" + strOSPostfix;
					}
					else
					{
						m_textOS.Text = "Microsoft Windows Mobile 5" + strOSPostfix;
					}
					break;
				default:
					m_textOS.Text = Localize.GetText(m_rm, "Label.Unknown.Text");
					break;
			}
			// Example: major 4 with the SIP key present leaves m_os at 4, which CheckPDA accepts.
			if (strOSPostfix.Length != 0)
			{
				m_os = 0; // unknown
			}
			else
			{
				m_os = versionInfo.dwMajorVersion;
			}
		}

		/// <summary>
		/// Only processor type 2577 is accepted; any other type also zeroes m_os. Because CheckPDA
		/// calls this after GetOS, a non-ARM device is then rejected.
		/// </summary>
		private void GetProcessor()
		{
			RAPI.SYSTEM_INFO info = new RAPI.SYSTEM_INFO();
			m_rapi.GetDeviceSystemInfo(ref info);

			if (info.dwProcessorType == 2577) // ARM
			{
				m_textProcessor.Text = "ARM " + info.wProcessorLevel;
			}
			else
			{
				m_textProcessor.Text = Localize.GetText(m_rm, "Label.Unknown.Text");
				m_os = 0; // unknown
			}
		}

		/// <summary>
		/// Presence check only: an exception from GetDeviceFileAttributes is read as not installed,
		/// and no version is compared.
		/// </summary>
		private void GetSQLCE30()
		{
			string strINIFile = "sqlce30.ini";
			try
			{
				string strDLLFile = "\\windows\\sqlceme30.dll";
				m_rapi.GetDeviceFileAttributes(strDLLFile);
				m_textSQLCE.Text = Localize.GetText(m_rm, "Label.Installed.Text");
				m_textSQLCEInstall.Text = String.Empty;
			}
			catch
			{
				m_textSQLCE.Text = Localize.GetText(m_rm, "Label.NotInstalled.Text");
				m_bInstall = true;
				m_textSQLCEInstall.Text = strINIFile;
			}
		}

		/// <summary>
		/// The version is the device file's modification date as yyyy-MM-dd in invariant culture,
		/// so config Version entries must use that exact form to compare equal.
		/// </summary>
		private string GetFileVersion(string strFile)
		{
			return m_rapi.GetDeviceFileTime(strFile,
				RAPI.RAPIFileTime.RAPI_FILETIME_MODIFICATION).ToString("yyyy-MM-dd",
				DateTimeFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Both boxes are cleared first so a value from an earlier check never survives.
		/// </summary>
		private void GetNETCF20()
		{
			m_textNETCF.Text = String.Empty;
			m_textNETCFInstall.Text = String.Empty;

			string strINIFile = "netcf2.ini";
			try
			{
				string strDLLFile = "\\windows\\MSCOREE2_0.dll";
				m_rapi.GetDeviceFileAttributes(strDLLFile);
				m_textNETCF.Text = Localize.GetText(m_rm, "Label.Installed.Text");
			}
			catch
			{
				m_textNETCF.Text = Localize.GetText(m_rm, "Label.NotInstalled.Text");
				m_bInstall = true;
				m_textNETCFInstall.Text = strINIFile;
			}
		}

		/// <summary>
		/// Three outcomes: a missing DLL or failed lookup gives NotInstalled, a date that differs
		/// from /Install/Obbera330/Version gives OldVersion, and an equal date gives ActualVersion.
		/// Any difference, older or newer, counts as old and queues obbera330.ini.
		/// </summary>
		private void GetObbera330()
		{
			m_textObbera330.Text = String.Empty;
			m_textObbera330Install.Text = String.Empty;

			string strINIFile = "obbera330.ini";
			try
			{
				string strDLLFile = "\\windows\\T330Communicator.dll";
				m_rapi.GetDeviceFileAttributes(strDLLFile);

				string strDate = GetFileVersion(strDLLFile);

				if (strDate != ReadConfig("/Install/Obbera330/Version"))
				{
					m_bInstall = true;
					m_textObbera330.Text = Localize.GetText(m_rm, "Label.OldVersion.Text");
					m_textObbera330Install.Text = strINIFile;
				}
				else
				{
					m_textObbera330.Text = Localize.GetText(m_rm, "Label.ActualVersion.Text");
				}
			}
			catch
			{
				m_bInstall = true;
				m_textObbera330.Text = Localize.GetText(m_rm, "Label.NotInstalled.Text");
				m_textObbera330Install.Text = strINIFile;
			}
		}

		/// <summary>
		/// Finds the program through InstallDir in the device registry. A missing key, a missing or
		/// empty value, or a missing easyheat.exe each throw into the outer catch and mark the
		/// component not installed.
		/// </summary>
		private void GetEasyheatMobile()
		{
			m_textEasyheatMobile.Text = String.Empty;
			m_textEasyheatMobileInstall.Text = String.Empty;

			string strINIFile = "EasyheatMobile.ini";
			try
			{
				CERegistryKey regApps = CERegistry.LocalMachine.OpenSubKey("SOFTWARE\\Apps\\Obbera easyheat.mobile");
				if (regApps == null)
				{
					throw new Exception();
				}
				string strPath = (string)regApps.GetValue("InstallDir");
				if (strPath == null)
				{
					throw new Exception();
				}

				if (strPath.Length == 0)
				{
					throw new Exception();
				}

				string strFile = strPath + "\\easyheat.exe";
				m_rapi.GetDeviceFileAttributes(strFile);

				string strDate = GetFileVersion(strFile);

				if (strDate != ReadConfig("/Install/EasyheatMobile/Version"))
				{
					m_bInstall = true;
					m_textEasyheatMobile.Text = Localize.GetText(m_rm, "Label.OldVersion.Text");
					m_textEasyheatMobileInstall.Text = strINIFile;
				}
				else
				{
					m_textEasyheatMobile.Text = Localize.GetText(m_rm, "Label.ActualVersion.Text");
				}

				// The flag stays true only when obbera.sdf is absent from the install directory; a
				// found file clears it, and a failed lookup is swallowed on purpose.
				m_bEasyheatMobileInstalledFirst = true;
				try
				{
					m_rapi.GetDeviceFileAttributes(strPath + "\\obbera.sdf");
					m_bEasyheatMobileInstalledFirst = false;
				}
				catch
				{
				}
			}
			catch
			{
				m_bInstall = true;
				m_textEasyheatMobile.Text = Localize.GetText(m_rm, "Label.NotInstalled.Text");
				m_textEasyheatMobileInstall.Text = strINIFile;
			}
		}

		/// <summary>
		/// Returns true only when every check ran. The checks only ever set m_bInstall to true, so
		/// callers reset it first. GetOS must run before GetProcessor, because the processor check
		/// can only lower m_os.
		/// </summary>
		private bool CheckPDA()
		{
			if (!m_bConnected)
			{
				return false;
			}

			try
			{
				GetOS();
				GetProcessor();
				// Example: major version 3, or 0 from a SmartPhone or non-ARM device, stops here
				// before any component is checked.
				if (m_os < 4)
				{
					m_infoBox.Text = Localize.GetText(m_rm, "Info.WrongPlatform.Text");
					m_buttonInstall.Enabled = false;
					return false;
				}
				GetSQLCE30();
				GetNETCF20();
				GetObbera330();
				GetEasyheatMobile();
				return true;
			}
			catch (Exception exc)
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Info.InstallError.Text") + " (" + exc.Message + ")";
			}
			// Reached only through the catch; each successful path has already returned.
			m_buttonInstall.Enabled = false;
			return false;
		}
		#endregion

		#region install
		///*** Install *********************************************************/
		private void OnButtonInstall(object sender, EventArgs e)
		{
			// Runs the whole install: a registry write test, a fresh CheckPDA, a user question,
			// lookup of the application manager, one InstallOneComponent call per queued
			// component, and a final recheck. The install order is fixed.
			if (m_xmlConfig == null || m_rapi == null)
			{
				return;
			}

			try
			{
				// Creates and deletes a throwaway key under HKLM to learn whether this process may
				// write there; on failure error 25018 is shown and nothing is installed.
				RegistryKey regTest;
				regTest = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(
					"Software\\Microsoft\\Windows CE Services\\AppMgr\\Apps\\EasyHeatInstallTest");
				if (regTest == null)
				{
					throw new Exception();
				}
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKey(
					"Software\\Microsoft\\Windows CE Services\\AppMgr\\Apps\\EasyHeatInstallTest");
			}
			catch
			{
				Error.showError(this.TabPage, m_rm, 25018);
				return;
			}

			// State is reset because CheckPDA and the Get* checks only ever set these flags, and
			// IsWceloadRunning must start in its first phase.
			m_bTProcessMobileStarted = false;
			m_bEasyheatMobileInstalledFirst = false;
			m_buttonInstall.Enabled = false;
			m_bInstall = false;
			if (CheckPDA() == false)
			{
				return;
			}

			if (m_bInstall == false)
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Info.NothingToInstall.Text");
				return;
			}

			if (Error.showQuestion(this.TabPage, m_rm, 25008) == false)
			{
				// Declining re-enables the button so the user can try again.
				m_buttonInstall.Enabled = true;
				return;
			}

			string strAppMgr = String.Empty;
			try
			{
				RegistryKey regAppMgr = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
					"Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\CEAppMgr.exe");
				if (regAppMgr == null)
				{
					throw new Exception();
				}
				// The App Paths key's default value holds the application manager's executable
				// path.
				strAppMgr = (string)regAppMgr.GetValue(String.Empty);
				if (strAppMgr == null)
				{
					throw new Exception();
				}
				if (strAppMgr.Length == 0)
				{
					throw new Exception();
				}
			}
			catch
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Info.CEAppMgr.Text");
				return;
			}

			try
			{
				// Removes a stale load marker so IsWceloadRunning cannot mistake a leftover for a
				// running install; a missing file is ignored.
				m_rapi.DeleteDeviceFile("\\TProcessLoad.txt");
			}
			catch
			{
			}

			try
			{
				// m_textEasyheatMobileInstall must be before other components
				if (InstallOneComponent(strAppMgr, m_textEasyheatMobileInstall.Text) == true)
				{
					m_textEasyheatMobile.Text = Localize.GetText(m_rm, "Label.HasBeenInstalled.Text");
					m_textEasyheatMobileInstall.Text = String.Empty;
				}
				// When m_os is 4 the run goes on; otherwise info 25010 is shown and the method
				// returns, which skips the later components, the recheck and the marker clean-up
				// and leaves the button disabled.
				if (InstallOneComponent(strAppMgr, m_textNETCFInstall.Text) == true)
				{
					if (m_os == 4) // Pocket PC 2003 can also use NETCF 1.0. 
					{
						m_textNETCF.Text = Localize.GetText(m_rm, "Label.HasBeenInstalled.Text");
						m_textNETCFInstall.Text = String.Empty;
					}
					else
					{
						m_textNETCF.Text = Localize.GetText(m_rm, "Label.HasBeenInstalled.Text");
						m_textNETCFInstall.Text = String.Empty;
						Error.showInfo(this.TabPage, m_rm, 25010);
						return;
					}
				}
				if (InstallOneComponent(strAppMgr, m_textSQLCEInstall.Text) == true)
				{
					m_textSQLCE.Text = Localize.GetText(m_rm, "Label.HasBeenInstalled.Text");
					m_textSQLCEInstall.Text = String.Empty;
				}
				if (InstallOneComponent(strAppMgr, m_textObbera330Install.Text) == true)
				{
					m_textObbera330.Text = Localize.GetText(m_rm, "Label.HasBeenInstalled.Text");
					m_textObbera330Install.Text = String.Empty;
				}

				// check once more
				m_bInstall = false;
				// Recheck with m_bInstall reset; the button is re-enabled only if some component
				// still needs work.
				CheckPDA();
				if (m_bInstall == false)
				{
					m_infoBox.Text = Localize.GetText(m_rm, "Info.NothingToInstall.Text");
					m_buttonInstall.Enabled = false;
				}
				else
				{
					m_infoBox.Text = Localize.GetText(m_rm, "Info.Connected.Text").Replace("#", GetDeviceName());
					m_buttonInstall.Enabled = true;
				}

				try
				{
					// Removes the run marker so the next wait in IsWceloadRunning starts by
					// looking for a fresh one.
					m_rapi.DeleteDeviceFile("\\TProcessRun.txt");
				}
				catch
				{
				}

				// link to easyheat.mobile
				if (m_bEasyheatMobileInstalledFirst && LinkModul != null)
				{
					// The flag comes from the recheck's GetEasyheatMobile, so it is true only when
					// the program now exists without obbera.sdf.
					LinkModul(this, new LinkModulEventArgs(ModulIndex.EasyheatMobile));
				}
			}
			catch
			{
				// Also reached from the "component not found" throw in InstallOneComponent, which
				// aborts the remaining components.
				try
				{
					m_rapi.DeleteDeviceFile("\\TProcessRun.txt");
				}
				catch
				{
				}
				m_infoBox.Text = Localize.GetText(m_rm, "Info.InstallError.Text");
			}
		}

		/// <summary>
		/// An empty name returns false, meaning nothing was queued. Otherwise it blocks the UI
		/// thread: it starts the application manager with the .ini path, polls each second until
		/// that process exits, then polls IsWceloadRunning each second. A missing .ini file shows
		/// error 25009 and throws.
		/// </summary>
		private bool InstallOneComponent(string strAppMgr, string strINIFile)
		{
			if (strINIFile.Length == 0)
			{
				return false;
			}
			m_infoBox.Text = "Install Component";
			m_infoBox.Refresh();

			FileInfo fi = new FileInfo(this.GetType().Assembly.Location);
			DirectoryInfo di = new DirectoryInfo(fi.DirectoryName);
			string strINIPathFile = Path.Combine(di.FullName, "easyheat.mobile", strINIFile);

			if (File.Exists(strINIPathFile) == false)
			{
				Error.showErrorText(this.TabPage, m_rm, 25009, strINIFile);
				throw new Exception("component not found");
			}

			// appmgr exe needs ".." around the ini file path or it doesn't work
			Process pro = Process.Start(strAppMgr, "\"" + strINIPathFile + "\"");
			while (pro.HasExited == false)
			{
				Thread.Sleep(1000);
			}

			Cursor.Current = Cursors.WaitCursor;
			string strInfoText = m_infoBox.Text;
			bool bWaitPocketPC = true;
			int nProcessIndex = 0;
			while (IsWceloadRunning())
			{
				if (bWaitPocketPC)
				{
					m_infoBox.Text = Localize.GetText(m_rm, "Info.WaitPocketPC.Text");
					m_infoBox.Refresh();
					this.TabPage.Refresh();
					bWaitPocketPC = false;
				}
				if (Progress != null)
				{
					Progress(this, new ProgressEventArgs(nProcessIndex, 30, false));
				}
				nProcessIndex++;
				// Wraps the index back to 0 after 29, so the progress display cycles for as long
				// as the device stays busy.
				if (nProcessIndex == 30)
				{
					nProcessIndex = 0;
				}
				Thread.Sleep(1000);
			}
			if (Progress != null)
			{
				Progress(this, new ProgressEventArgs(-1, 100, false));
			}
			Cursor.Current = Cursors.Default;
			m_infoBox.Text = strInfoText;
			this.TabPage.Refresh();
			return true;
		}

		/// <summary>
		/// Two phases, tracked by m_bTProcessMobileStarted. Until TProcessRun.txt appears on the
		/// device it returns true, so the caller keeps waiting. Once the run marker is seen, it
		/// returns true while TProcessLoad.txt exists and false when it is gone. A CreateProcess
		/// failure is ignored after the helper has started.
		/// </summary>
		private bool IsWceloadRunning()
		{
			try
			{
				// starting process when it is already started doesn't has an effect
				m_rapi.CreateProcess("\\Windows\\TProcessMobile.exe");
			}
			catch
			{
				// without the helper on the device its run marker never comes: nothing to wait for
				if (!m_bTProcessMobileStarted)
					return false;
			}

			if (m_bTProcessMobileStarted)
			{
				try
				{
					m_rapi.GetDeviceFileAttributes("\\TProcessLoad.txt");
					return true;
				}
				catch
				{
				}
				return false;
			}
			else
			{
				try
				{
					m_rapi.GetDeviceFileAttributes("\\TProcessRun.txt");
					m_bTProcessMobileStarted = true;
					return true;
				}
				catch
				{
				}
				return true;
			}
		}
		#endregion

		/// <summary>
		/// Reads Ident\Name from the device registry to fill the "#" placeholder of
		/// Info.Connected.Text; a missing key or any exception gives "unknown".
		/// </summary>
		private string GetDeviceName()
		{
			string strName = "unknown";
			try
			{
				CERegistryKey key = CERegistry.LocalMachine.OpenSubKey("Ident");
				if (key == null)
				{
					return strName;
				}
				strName = (string)key.GetValue("Name");
				return strName;
			}
			catch
			{
			}
			return strName;
		}

		#region members
		private Obbera.UI.Controls.TInfoBox m_infoBox;
		private ResourceManager m_rm;
		private Label m_labelOS, m_labelProcessor, m_labelSQLCE, m_labelNETCF, m_labelObbera330,
			m_labelEasyheatMobile;
		private TextBox m_textOS, m_textProcessor, m_textSQLCE, m_textNETCF, m_textObbera330,
			m_textEasyheatMobile, m_textSQLCEInstall, m_textNETCFInstall, m_textObbera330Install,
			m_textEasyheatMobileInstall;
		private TButtonX m_buttonInstall;
		private XmlDocument m_xmlConfig;
		private RAPI m_rapi;
		private System.Windows.Forms.Timer m_timerConnect;
		/// <summary>
		/// 0 means unknown or rejected; otherwise the device's major OS version from GetOS.
		/// </summary>
		private int m_os;
		/// <summary>
		/// m_bInstall is set by any Get* check that queued a component; m_bTProcessMobileStarted
		/// records that the device helper's run marker has been seen.
		/// </summary>
		private bool m_bInstall, m_bConnected, m_bEasyheatMobileInstalledFirst, m_bTProcessMobileStarted;
		#endregion
	}
}

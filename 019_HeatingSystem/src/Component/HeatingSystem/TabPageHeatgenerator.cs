/*
 * Fills the heat-generator inspection form from stored measurements or from a connected measuring
 * device. Form button clicks open a selection dialog, which returns measurement IDs.
 * ReadMesurementsIntoForm saves the form and loads the current system-data record. It then parses
 * each measurement's XML protocol and passes every channel to SetOneField, which maps the value
 * onto a field name chosen by measurement type and view ident. Finally it writes the record back
 * once and refreshes the form and state. Imports go to the record named by m_strSystemDataID,
 * which stays empty until the SystemDataID setter is called.
 */
using System;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTabControl;
using System.Resources;
using DalmeRex;
using BrateVan;
using System.Reflection;
using SydaTia;
using Obbera.Const;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Obbera.UI.Errors;
using ElnoRex.Obbera330General;
using ElnoRex.Obbera330Factory;
using ElnoRex;
using Modultypes.HeatingSystem;

namespace Obbera.Modul.HeatingSystem
{
	using Measurement = DalmeRex.Measurement;
	/// <summary>
	/// Data-entry tab page bound to form 2010; all reading of measurements and devices is routed
	/// through the form's buttons.
	/// </summary>
	class TabPageHeatgenerator : TabPageDataEntry
	{
		Database m_database;
		ResourceManager m_rm;
		ProgramType m_programType;
		/// <summary>
		/// Starts empty and changes only through the SystemDataID setter; names the system-data
		/// record that imports read from and write to.
		/// </summary>
		string m_strSystemDataID;
		string m_strSystemID;
	
		public TabPageHeatgenerator(Database database, ResourceManager rm, string strSystemID, ProgramType programType) : base( database, rm, strSystemID, programType )
		{
			m_database	= database;
			m_rm		= rm;
			m_strSystemID		= strSystemID;
			m_strSystemDataID	= string.Empty;
			m_programType = programType;
			Tag				= "HeatgeneratorHeatingcheck";
			FormularID = 2010;

		}

		public override void Init()
		{
			base.Init();

            // Only the button IDs "ButtonDevice" and "ButtonMeasurement" are acted on; clicks on
            // any other form button are ignored.
            m_formEditControl.FormButtonClicked += new FormButtonEventHandler(OnFormButtonClicked);

			TabPage.Resize		+= new EventHandler(OnResizePage);
			// Runs the resize handler once so the initial layout does not wait for the first
			// Resize event.
			OnResizePage( this, EventArgs.Empty );
		}

		private void OnResizePage(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Passes the base state through unchanged.
		/// </summary>
		public override HeatingcheckState State
		{
			get
			{
				return base.State;
			}
		}


		/// <summary>
		/// Keeps the local copy, which the measurement and device dialogs receive, in step with the
		/// base value.
		/// </summary>
		public override string SystemID
		{
			set
			{
				base.SystemID		= value;
				m_strSystemID		= value;
			}
		}
		/// <summary>
		/// Keeps the local copy used by ReadMesurementsIntoForm in step with the base value.
		/// </summary>
		public override string SystemDataID
		{
			set
			{
				base.SystemDataID	= value;
				m_strSystemDataID	= value;
			}
		}


        void OnFormButtonClicked(object sender, FormButtonEventArgs e)
        {
            if (e.ButtonID == "ButtonDevice")
            {
                ReadDevice();
            }
            else if (e.ButtonID == "ButtonMeasurement")
            {
                ReadMeasurement();
            }
        }

		void ReadMeasurement()
		{
            // The dialog lists measurements for the current system; the selected IDs are imported
            // only when it closes with OK.
            Form dlg = new SelectMeasurementDialog( m_rm, m_database, m_programType, m_strSystemID );
			if (dlg.ShowDialog() == DialogResult.OK)
			{
                ReadMesurementsIntoForm(((SelectMeasurementDialog)dlg).MeasurementIDs);
			}
		}

		void ReadMesurementsIntoForm(List<string> strMeasurementIDs)
		{
			//Formulardaten speichern
			SaveConfig();

			//Gewählte Messungen holen
            int iCount = strMeasurementIDs.Count;
			// The existing record is read into the field list first, so fields no measurement sets
			// keep their values when the list is written back.
			Measurement measurement = new Measurement(m_database);
			FieldList updateFieldsSystemData = new FieldList();
			SystemData systemData = new SystemData(m_database);
			systemData.GetSystemData(m_strSystemDataID, updateFieldsSystemData);
			//Gewählte Messungen holen
			for (int i = 0; i < iCount; i++)
			{
				// Any failure in one measurement (missing field, unparsable time, bad XML, missing
				// Channels node) skips the rest of that measurement; fields already set for it
				// stay in the list.
				try
				{
					string strMeasurementID = strMeasurementIDs[i];
					Config config = new Config(m_database);
					// A new Config is created for each measurement to supply the signature-check
					// setting for loading the measurement details.
					FieldList fieldList = measurement.GetMeasurementDetails(strMeasurementID, config.CheckMeasurementSignature, false);
					string strProtocol = fieldList.GetField("Protocol");
					string strType = fieldList.GetField("Type");
					string strTime = fieldList.GetField("MeasureTime");
					// MeasureTime is parsed with the current culture and stored as a short date;
					// with several measurements, the last one processed sets TagInspektion.
					DateTime time = DateTime.Parse(strTime);
					updateFieldsSystemData.SetField("TagInspektion", time.ToString("d"));
					XmlDocument document = new XmlDocument();
					using (StringReader readerProtocol = new StringReader(strProtocol))
					{
						document.Load(readerProtocol);
						readerProtocol.Close();
					}
					{
						// Channels holds the channel count, e.g. "3" reads channels 1 to 3; a
						// missing node throws here and drops the whole measurement.
						XmlNode node = document.SelectSingleNode( "/MeasProtocol/Channels" );
						int iChannels = int.Parse( node.InnerText );
						for (int iChannel = 0; iChannel < iChannels; iChannel++)
						{
							// A failing channel is skipped on its own, so the remaining channels
							// of the same measurement are still read.
							try
							{
								// Channel numbers in the XPath are 1-based, e.g. channel index 0
								// reads ChannelInfo1/ViewIdentObbera330 and M1/Ch1; only the M1
								// block is read.
								XmlNode nodeIdent = document.SelectSingleNode("/MeasProtocol/ChannelInfo" + (iChannel + 1).ToString() + "/ViewIdentObbera330" );
								XmlNode nodeValue = document.SelectSingleNode("/MeasProtocol/M1/Ch"+(iChannel+1).ToString());
								SetOneField( updateFieldsSystemData, strType, nodeIdent.InnerText, nodeValue.InnerText );
							}
							catch
							{
							}
						}
					}
				}
				catch
				{
				}
			}
			// The record is written once, after all measurements, even if every measurement
			// failed.
			systemData.SetSystemData(m_strSystemDataID, updateFieldsSystemData);

			//Formular mit Standardwerten füllen
			SetFormular();

			//AnzeigeFormular mit Daten füllen
			ShowState();
		}

		/// <summary>
		/// Converts the invariant decimal separator to the current one, e.g. "12.5" becomes "12,5"
		/// under a comma culture, then maps the value by type and ident; unknown types or idents
		/// change nothing, and a non-numeric ident throws to the caller's per-channel catch.
		/// </summary>
		private void SetOneField(FieldList fieldsData, string strType, string strID, string strValue)
		{
			strValue = strValue.Replace(System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator, System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
			ViewIdent ident = (ViewIdent)int.Parse(strID);
			// For type 3011 all three idents write Abgasverlust, so if several such channels
			// exist, the last one in channel order wins.
			if (strType == "3011")
			{
				switch (ident)
				{
					case ViewIdent.Effective:
						fieldsData.SetField("Abgasverlust", strValue);
						break;
					case ViewIdent.Gross:
						fieldsData.SetField("Abgasverlust", strValue);
					    break;
					case ViewIdent.Hand:
						fieldsData.SetField("Abgasverlust", strValue);
					    break;
				}
			}
			if (strType == "3012")
			{
				switch (ident)
				{
					// A measured single loss also sets the flags that mark the value as measured
					// rather than derived from temperatures.
					case ViewIdent.Einzelverlust:
						fieldsData.SetField("Oberflaechenverlust", strValue);
						fieldsData.SetField("OberflaechenverlustGemessen", "1");
						fieldsData.SetField("OberflaechenverlustAusTemp", "0");
						break;
					case ViewIdent.RESIDUAL_HEIGHT:
						fieldsData.SetField("Tiefe", strValue);
						break;
					case ViewIdent.RESIDUAL_LENGTH:
						fieldsData.SetField("Hoehe", strValue);
						break;
					case ViewIdent.RESIDUAL_WIDTH:
						fieldsData.SetField("Breite", strValue);
						break;
					case ViewIdent.ROOM_TEMP:
						fieldsData.SetField("Raumtemperatur", strValue);
						break;
					case ViewIdent.TEMP_LEFT:
						fieldsData.SetField("TempLinks", strValue);
						break;
					case ViewIdent.TEMP_FRONT_UP:
						fieldsData.SetField("TempVorneOben", strValue);
						break;
					case ViewIdent.TEMP_FRONT_DOWN:
						fieldsData.SetField("TempVorneUnten", strValue);
						break;
					case ViewIdent.TEMP_RIGHT:
						fieldsData.SetField("TempRechts", strValue);
						break;
					case ViewIdent.TEMP_BACK_UP:
						fieldsData.SetField("TempRueckOben", strValue);
						break;
					case ViewIdent.TEMP_BACK_DOWN:
						fieldsData.SetField("TempRueckUnten", strValue);
						break;
					case ViewIdent.TEMP_LID:
						fieldsData.SetField("TempDeckel", strValue);
						break;
					case ViewIdent.TEMP_GROUND:
						fieldsData.SetField("TempBoden", strValue);
						break;
					// The value is parsed as a float in the current culture and written back
					// through ToString; if parsing fails, Nennwärmeleistung is left unchanged.
					case ViewIdent.TEMP_BOILER:
						try
						{
							float fValue = float.Parse(strValue);
							fieldsData.SetField("Nennwärmeleistung", fValue.ToString());
						}
						catch
						{
						}	
						break;
				}
			}

			// For type 3013 only POWERTYPE_KAP is used; other idents are ignored.
			if (strType == "3013")
			{
				switch (ident)
				{
					case ViewIdent.POWERTYPE_KAP:
						fieldsData.SetField("Ventilationsverluste", strValue);
						break;
				}
			}



		}
		/// <summary>
		/// Tries the 330 device type first and falls back to the 320 type. If neither can be
		/// created, it shows error 11070 and returns. Otherwise it connects, lets the user pick
		/// readings in ReadDeviceDialog, imports them on OK, and finally disconnects and disposes
		/// the device.
		/// </summary>
		private void ReadDevice()
		{
			Config config = new Config( m_database );
            //Anzeigegerät
			Obbera330Connection connection = (Obbera330Connection)Convert.ToInt32( config.getValue( "Obbera330.Connection", "0" ) );
			Obbera330General deviceView = FactoryObbera330.CreateInstance( m_programType, connection, config.LogCommunication, ProtocolLoggerID.StateMachineView );
			try
			{
				//Im 330 nichts angeschlossen?
				if (deviceView == null)
				{
					//Anzeigegerät instanzieren
					Obbera320Connection connection320 = (Obbera320Connection)Convert.ToInt32( config.getValue( "Obbera320.Connection", "0" ) );
					deviceView = FactoryObbera320.CreateInstance( m_programType, connection320, config.LogCommunication, ProtocolLoggerID.StateMachineView );
					if (deviceView == null)
					{
						Error.showErrorText( m_rm, 11070, Localize.GetText( m_rm, "Error.NoConnection" ));
						return;
					}
				}
				//Gerät initialisieren
				deviceView.Connect();
				ReadDeviceDialog dialog = new ReadDeviceDialog( m_rm, m_database, m_programType, m_strSystemID, deviceView );
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					//Benutzer hat auf OK geklickt
					ReadMesurementsIntoForm(dialog.MeasurementIDs);
				}
			}
			catch (DeviceException ex)
			{
				// Device errors are shown under the same error number as a missing connection;
				// execution continues to the disconnect below.
				Error.showErrorText( m_rm, 11070, ex.Message );
			}
			//Gerät deinitialisieren
			if (deviceView != null)
			{
				// Disconnect runs before Dispose for whichever device was created.
				deviceView.Disconnect();
				deviceView.Dispose();
			}
		}
	}
}

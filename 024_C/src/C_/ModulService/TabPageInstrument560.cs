/*
 * Builds a settings tab for choosing how the 560 instrument connects (USB, IrDA or one of the
 * serial ports found on the machine) and at which baud rate. Init reads the serial port names,
 * adds the COM choices to the page only when the owner email in the config contains a fixed
 * substring, lays them out in columns and selects the stored choice. Apply packs the choice into
 * one integer config value, stores the baud rate and reports that a restart is required.
 */
using System;
using System.Resources;
using System.Windows.Forms;

using SydaTia;
using SydaTia.Communication;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Service
{
	internal class TabPageInstrument560 : TabPageConfigure
	{
		//
		// fields
		//
		private Database						m_database					= null;
		private ResourceManager					m_rm						= null;
		/// <summary>
		/// Set through OnTextChanged by any radio click or baud selection, and cleared in Apply.
		/// </summary>
		private bool							m_bDirty					= false;
		private TRadioButton					m_radioUSB					= null;
		private TRadioButton					m_radioIrDA					= null;
		/// <summary>
		/// One radio button per COM number 1 to 32; Tag 1 marks those placed on the page, Tag 0 the
		/// rest.
		/// </summary>
		private TRadioButton[]					m_radioCOM					= null;
		private TInfoBox						m_infoNextStart				= null;
		private TComboBox						m_comboBaudrate				= null;
		//
		// construction
		//
		public TabPageInstrument560(ResourceManager rm, Database database)
		{
			m_rm = rm;
			m_database = database;
			Text = Localize.GetText(m_rm, "Tab.Instrument560.Text");
		}
		//
		// initialization
		//
		public override void Init()
		{
			Config config = new Config(m_database);
			// COM ports only for company addresses
			bool bIsObberaEmail = config.OwnerEmail.Contains("@example.");

			// USB
			m_radioUSB					= new TRadioButton();
			m_radioUSB.AutoSize			= true;
			m_radioUSB.Left				= 10;
			m_radioUSB.Top				= 10;
			m_radioUSB.Text				= Localize.GetText(m_rm, "Label.USB.Text");
			m_radioUSB.Click			+= OnTextChanged;
			((Control)TabPage).Controls.Add(m_radioUSB);

			// IrDA
			m_radioIrDA					= new TRadioButton();
			m_radioIrDA.AutoSize		= true;
			m_radioIrDA.Left			= 10;
			m_radioIrDA.Top				= 40;
			m_radioIrDA.Text			= Localize.GetText(m_rm, "Label.IrDA.Text");
			m_radioIrDA.Click			+= OnTextChanged;
			((Control)TabPage).Controls.Add(m_radioIrDA);

			// COMs
			m_radioCOM					= new TRadioButton[32];
			int				dev_cnt			= 0;
			SerialDeviceInfo	serialInfo	= new SerialDeviceInfo();
			int				maxWidth		= 0;
			for (int i = 0; i < m_radioCOM.Length; i++)
			{
				int comNr = i + 1;
				m_radioCOM[i]				= new TRadioButton();
				m_radioCOM[i].AutoSize		= true;
				m_radioCOM[i].Tag			= 0; // not visible
				// A port with an empty friendly name gets empty text and is neither counted nor
				// laid out.
				string friendlyPortName		= serialInfo.GetFriendlyName(i + 1);
				if (friendlyPortName.Length > 0)
				{
					m_radioCOM[i].Text			= "COM " + comNr.ToString()
													+ " [" + friendlyPortName + "]";
					m_radioCOM[i].Click			+= OnTextChanged;
					if (bIsObberaEmail)
					{
						((Control)TabPage).Controls.Add(m_radioCOM[i]);
						m_radioCOM[i].Tag			= 1; // show
					}
					dev_cnt++;
				}
				else
				{
					m_radioCOM[i].Text			= string.Empty;
				}
				if (maxWidth < m_radioCOM[i].Width)
				{
					maxWidth = m_radioCOM[i].Width;
				}
			}
			// maxWidth becomes the column width: the widest port button plus 15.
			maxWidth += 15;
			dev_cnt = 0;
			for (int i = 0; i < m_radioCOM.Length; i++)
			{
				if (m_radioCOM[i].Text.Length > 0)
				{
					// Named ports fill columns of eight, 30 pixels apart. Example: the ninth one,
					// dev_cnt 8, goes to column 1 at Top 70.
					m_radioCOM[i].Left	= 10 + maxWidth * (dev_cnt / 8);
					m_radioCOM[i].Top	= 70 + 30 * (dev_cnt % 8);
					dev_cnt++;
				}
			}

			// Baudrate Label
			TLabel		label			= new TLabel();
			label.Text					= Localize.GetText(m_rm, "Label.Baudrate.Text");
			label.Top					= 10;
			// The label sits right of the last port column: 9 ports give (8/8 + 1) = 2 columns;
			// with no ports, -1/8 truncates to 0, so one column width is still reserved.
			label.Left					= 10 + maxWidth * ((dev_cnt - 1) / 8 + 1);
			((Control)TabPage).Controls.Add(label);

			m_comboBaudrate				= new TComboBox();
			m_comboBaudrate.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboBaudrate.Width		= 100;
			m_comboBaudrate.Top			= 10;
			m_comboBaudrate.Left		= label.Right + 10;
			m_comboBaudrate.Items.Add("9600");
			m_comboBaudrate.Items.Add("19200");
			m_comboBaudrate.Items.Add("38400");
			m_comboBaudrate.Items.Add("57600");
			m_comboBaudrate.Items.Add("115200");
			m_comboBaudrate.Items.Add("921600");
			m_comboBaudrate.SelectedIndexChanged += OnTextChanged;
			((Control)TabPage).Controls.Add(m_comboBaudrate);

			// Infobox
			m_infoNextStart				= new TInfoBox();
			m_infoNextStart.Text		= Localize.GetText(m_rm, "Info.Connection560.Text");
			m_infoNextStart.Left		= 10;
			m_infoNextStart.Top			= 200;
			m_infoNextStart.Height		= 80;
			((Control)TabPage).Controls.Add(m_infoNextStart);

			// Low byte 0 is USB, 1 is IrDA and 2 is COM with the array index in the next byte.
			// Example: 514 has low byte 2 and index 2, which is COM 3.
			int iVal					= System.Convert.ToInt32(config.getValue("Obbera560.Connection", "0"));
			bool bNotFound				= true;
			switch (iVal & 0xFF)
			{
				case 0:
					bNotFound = false;
					m_radioUSB.Checked = true;
					break;
				case 1:
					m_radioIrDA.Checked = true;
					bNotFound = false;
					break;
				case 2:
					int iCOM = (iVal >> 8) & 0xFF;
					// A COM choice is restored only when that port is on the page; otherwise, and
					// for any unknown type, USB is selected.
					if (iCOM < m_radioCOM.Length && (int)m_radioCOM[iCOM].Tag == 1)
					{
						m_radioCOM[iCOM].Checked = true;
						bNotFound = false;
					}
					break;
				default:
					break;
			}
			if (bNotFound)
			{
				m_radioUSB.Checked = true;
			}
			// The baud combo is a drop-down list, so setting Text selects the matching entry.
			m_comboBaudrate.Text		= config.Baudrate560.ToString();
			((Control)TabPage).Resize	+= OnResizePage;
			OnResizePage(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// resize controls
		/// </summary>
		private void OnResizePage(System.Object sender, System.EventArgs e)
		{
			// The info box stays 90 pixels above the bottom edge and spans the tab width minus 24.
			m_infoNextStart.Top			= ((Control)TabPage).Height - 90;
			m_infoNextStart.Width		= ((Control)TabPage).Width - 24;
		}

		/// <summary>
		/// text changed
		/// </summary>
		private void OnTextChanged(System.Object sender, System.EventArgs e)
		{
			m_bDirty = true;
			OnDirty();
		}

		//
		// public functions
		//

		/// <summary>
		/// apply to database
		/// </summary>
		/// <returns></returns>
		public override ApplyResult Apply()
		{
			if (m_bDirty)
			{
				Config config		= new Config(m_database);
				int iVal			= 0;
				if (m_radioUSB.Checked)
				{
					iVal			= 0;
				}
				if (m_radioIrDA.Checked)
				{
					iVal			= 1;
				}
				// A checked COM button overrides the earlier values; index i is COM i + 1, so COM
				// 3 is stored as (2 << 8) + 2 = 514.
				for (int i = 0; i < m_radioCOM.Length; i++)
				{
					if (m_radioCOM[i].Checked)
					{
						iVal		= (i << 8) + 2;
					}
				}
				config.setValue("Obbera560.Connection", iVal.ToString());
				config.Baudrate560	= System.Convert.ToUInt32(m_comboBaudrate.Text);
				m_bDirty = false;
				// A saved change reports RestartRequired; an unchanged page returns OK.
				return ApplyResult.RestartRequired;
			}
			return ApplyResult.OK;
		}
	}
}

/*
 * Builds and runs the analog-channel configuration page. The page has up to six rows, and each row
 * pairs a source device, one of that device's analog-out channels and a min/max input range. Init
 * creates the row controls once. When the page shows a connected ANALOG box, FillList builds the
 * source list and reads the channel array from the device; choosing a source in a row then refills
 * that row through OnSelectedCanIDChanged. Any edit marks the page dirty, and Apply writes the
 * rows into the channel array and the device, then forces the next FillList to reload.
 */
using System;
using Log = SydaTia.Log;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Resources;

using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using Obbera.UI.Controls;

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
	/// <summary>
	/// Summary for TabPageAnalog2010.
	/// </summary>
	///
	/// Chapter: Device selection, Obbera-Instrument
	///
	internal class TabPageAnalog2010 : TabPageConfig2010
	{
		#region Constants
		/// <summary>
		/// Default lower input bound; a row with CanID 0 keeps it, and so does a row whose text
		/// fails to parse.
		/// </summary>
		private const float fMin = -50000f;
		/// <summary>
		/// Default upper input bound, used in the same cases as fMin.
		/// </summary>
		private const float fMax = 50000f;
		/// <summary>
		/// Row count built in Init; FillList and Apply also cap the device's channel array to it.
		/// </summary>
		private const int MaxChannels = 6;
		#endregion Constants
		
		#region Member variables
		private ResourceManager		m_rm;
		private Database			m_database;
		private Label				m_labelCanID;
		private Label				m_labelChannel;
		private Label				m_labelMin;
		private Label				m_labelMax;
		private ComboBox[]	        m_comboCanID;
		private ComboBox[]			m_comboChannel;
		private TTextBox[]			m_textMin;
		private TTextBox[]			m_textMax;
		/// <summary>
		/// Channel array read from the device in FillList; row i of the grid edits element i.
		/// </summary>
		AnalogChannel[]				m_channels;
		/// <summary>
		/// Index j matches item j of every source combo. Index 0 is always the Unused entry, which
		/// has CanID 0 and null Channels.
		/// </summary>
		IList<SourceDevice>			m_sourceDevices;
		/// <summary>
		/// CanID of the box whose data was last loaded. -1 makes the next FillList rebuild
		/// everything.
		/// </summary>
		int							m_iCanIdlastMessbox;			
		#endregion
	
		/// <summary>
		/// One entry of the source combos, holding the box's CanID, display name and analog-out
		/// channels.
		/// </summary>
		struct SourceDevice
		{
			public int CanID;
			public string Name;
			public OnlineChannel[] Channels;
		}

		public TabPageAnalog2010(ResourceManager rm, Database database): base()
		{
			m_rm			= rm;
			m_database      = database;
			m_sourceDevices = new List<SourceDevice>();
	
			Text = Localize.GetText(m_rm, "Tab.Analog.Text");
			// Starts at -1 so that the first FillList for any box always loads.
			m_iCanIdlastMessbox = -1;
		}
		
		#region Init
		public override void Init()
		{	
			//--- Init -----------------------------------

			base.Init();
			Visible					= false;

			base.TabPage.AutoScroll = true;

			//--- Channel assignment ----------------------------

			m_labelCanID = new TLabel();
			m_labelCanID.Left		= 22;
			m_labelCanID.Top		= 10;
			m_labelCanID.Text		= Localize.GetText(m_rm, "Label.SourceDevice.Text");
			base.TabPage.Controls.Add(m_labelCanID);

			m_comboCanID = new ComboBox[Constants350.NUMBER_OF_ANALOG_CHANNELS];
			for (int i=0; i < MaxChannels; i++)
			{
				m_comboCanID[i] = new ComboBox();
				m_comboCanID[i].DropDownStyle	= ComboBoxStyle.DropDownList;
				m_comboCanID[i].Left			= m_labelCanID.Left;
				// Rows stack under the header label. For example, with a combo height of 21, row i
				// sits 10 + 27*i pixels below the label.
				m_comboCanID[i].Top				= m_labelCanID.Bottom + i*(m_comboCanID[i].Height + 6) + 10;
				m_comboCanID[i].Width			= 200;
				// OnSelectedCanIDChanged is registered before OnChanged, so the row is refilled
				// first and then the page is marked dirty.
				m_comboCanID[i].SelectedIndexChanged += new EventHandler(OnSelectedCanIDChanged);
				m_comboCanID[i].SelectedIndexChanged += new EventHandler(OnChanged);

				// Row numbers shown to the user start at 1.
				TLabel labelIndex = new TLabel((i+1).ToString() + " ", 10, m_comboCanID[i].Top + 2);

				base.TabPage.Controls.Add(m_comboCanID[i]);
				base.TabPage.Controls.Add(labelIndex);
			}
			int Left = m_comboCanID[0].Right+15;
			
			m_labelChannel		= new TLabel();
			m_labelChannel.Left	= Left;
			m_labelChannel.Top	= 10;
			m_labelChannel.Text	= Localize.GetText(m_rm, "Label.Channel.Text");
			base.TabPage.Controls.Add(m_labelChannel);

			m_comboChannel = new ComboBox[MaxChannels];
			for (int i=0; i < MaxChannels; i++)
			{
				m_comboChannel[i] = new ComboBox();
				m_comboChannel[i].DropDownStyle	= ComboBoxStyle.DropDownList;
				m_comboChannel[i].Left			= Left;
				m_comboChannel[i].Top			= m_comboCanID[i].Top;
				m_comboChannel[i].Width			= 100;
				m_comboChannel[i].SelectedIndexChanged += new EventHandler(OnChanged);
			
				// Placeholder items "1" to "3"; OnSelectedCanIDChanged replaces them with the
				// source device's channel names.
				for (int j=1; j < 4; j++)
					m_comboChannel[i].Items.Add(j.ToString());

				base.TabPage.Controls.Add(m_comboChannel[i]);
			}
			Left = m_comboChannel[0].Right+15;
			
			m_labelMin		= new TLabel();
			m_labelMin.Left = Left;
			m_labelMin.Top	= 10;
			m_labelMin.Text	= Localize.GetText(m_rm, "Label.MinValue.Text");
			TabPage.Controls.Add(m_labelMin);

			m_textMin = new TTextBox[MaxChannels];
			for (int i=0; i < MaxChannels; i++)
			{
				m_textMin[i] = new TTextBox();
				m_textMin[i].Left = Left;
				m_textMin[i].Top = m_comboChannel[i].Top;
				m_textMin[i].Width = 100;
				m_textMin[i].Masked = TTextBox.Mask.FixedPoint;
				m_textMin[i].TextChanged += new EventHandler(OnChanged);
				TabPage.Controls.Add(m_textMin[i]);
			}
			Left = m_textMin[0].Right+15;

			m_labelMax		= new TLabel();
			m_labelMax.Left = Left;
			m_labelMax.Top	= 10;
			m_labelMax.Text	= Localize.GetText(m_rm, "Label.MaxValue.Text");
			TabPage.Controls.Add(m_labelMax);

			m_textMax = new TTextBox[MaxChannels];
			for (int i=0; i < MaxChannels; i++)
			{
				m_textMax[i] = new TTextBox();
				m_textMax[i].Left = m_textMin[i].Right+15;
				m_textMax[i].Top = m_comboChannel[i].Top;
				m_textMax[i].Width = 100;
				m_textMax[i].Masked = TTextBox.Mask.FixedPoint;
				m_textMax[i].TextChanged += new EventHandler(OnChanged);
				TabPage.Controls.Add(m_textMax[i]);
			}

			//--- Events ---	
			
			TabPage.Resize += new EventHandler(OnResizePage);
		}
	
		#endregion
		
		#region Resize
		
		private void OnResizePage(object sender, EventArgs e)
		{
			Resize();
		}
		
		#endregion
		#region FillList

		protected override void FillList()
		{
			// The page is visible only when it is connected, a Messbox is set, its type is ANALOG
			// and the page is selected; in every other case it is hidden and nothing is loaded.
			if(null != Messbox && Connected)
			{
				DeviceType deviceType = Messbox.DeviceType;
				if(deviceType == DeviceType.ANALOG)
				{
					Visible = true;
				}
				else
				{
					Visible = false;
				}
			}
			else
			{
				Visible = false;
			}
			if(!Connected || null == Messbox || false == this.Selected)
			{
				Visible = false;
				return;
			}
			// create list für CAN-IDs from instrument

			try
			{
				// The data reloads only when the box differs from the last loaded one, so repeated
				// calls for the same box leave the user's edits alone.
				if(Messbox.CanID != m_iCanIdlastMessbox )
				{
					// Switches to the shown box's CanID before its channels are read.
					IsDirty		= false;
					m_device.CanID = Messbox.CanID;

					// create list für CAN-IDs from instrument

					m_sourceDevices.Clear();

					// Unused

				SourceDevice unused = new SourceDevice();
				// The Unused entry has no channels, which makes OnSelectedCanIDChanged disable the
				// row.
				unused.CanID		= 0;
				unused.Name			= Localize.GetText(m_rm, "Combo.Unused.Text");
				unused.Channels		= null;
				m_sourceDevices.Add(unused);

				// Look up all connected devices for emulated analog out loggers
				
				foreach (Messbox messbox in m_device.Messboxes.Values)
				{
					// Only T350_2010_MB boxes are offered as sources, and each is listed with its
					// analog-out channels.
					DeviceType deviceType = messbox.DeviceType;
   
					if (deviceType == DeviceType.T350_2010_MB)
					{
						SourceDevice sourceDevice	= new SourceDevice(); 
						sourceDevice.CanID			= messbox.CanID;
						sourceDevice.Name			= messbox.CanID.ToString() + " " + Localize.GetText(m_rm, "Device." + messbox.DeviceType.ToString());
						sourceDevice.Channels		= m_device.GetAnalogOutChannels(messbox);
						m_sourceDevices.Add(sourceDevice);
					}
				}

				//--- Read analog channels ---------------------------------
				
				m_channels = m_device.AnalogChannels;
				
				// Extra channels beyond MaxChannels are ignored. The loop below reads m_channels,
				// so it has to be assigned first.
				int iChannelNumber = m_channels.Length;
				if (iChannelNumber > MaxChannels)
				{
					iChannelNumber = MaxChannels;
				}
				for (int i=0; i < iChannelNumber; i++)
				{
					m_comboCanID[i].Items.Clear();
					
					int index = 0;
					for (int j = 0; j < m_sourceDevices.Count; j++)
					{
						SourceDevice sourceDevice= m_sourceDevices[j];
						m_comboCanID[i].Items.Add(sourceDevice.Name);
						// A row selects the source whose CanID matches its channel; if more than
						// one matches, the last one wins, and a channel with no match falls back
						// to index 0 (Unused). Example: sources [Unused(0), 5, 7] and channel
						// CanID 7 give index 2.
						if (sourceDevice.CanID == m_channels[i].CanID)
							index = j;
					}
					// Setting the index raises the row's handlers, which fill the channel combo
					// and the min/max boxes and also mark the page dirty.
					m_comboCanID[i].SelectedIndex = index;
				}
				// Clears the dirty flag that the programmatic selections above set.
				IsDirty = false;
				InfoBox.Text = Localize.GetText(m_rm, "Infobox.Analog.Text");

					// Set only after a load succeeds, so a DeviceException leaves the old value in
					// place and the next call tries again.
					m_iCanIdlastMessbox = Messbox.CanID;
				}
			}
			catch (DeviceException e)
			{
				//---NotSupportedByInstrument---
				if(e.DeviceError == DeviceError.NotSupportedByInstrument)
				{
					InfoBox.Text	= Localize.GetText
										(m_rm,
											"Infobox.NotSupportedByBox.Text");
				}
				else
				{
					InfoBox.Text	= Localize.GetText
										(m_rm,
											"Infobox.AnalogFailed.Text");
				}
			}
		}

		#endregion
		
		#region GUI-events

		/// <summary>
		/// Shared change handler for all row controls; it only marks the page dirty.
		/// </summary>
		private void OnChanged(object sender, EventArgs e)
		{
			if (IsDirty == false)
			{
				IsDirty     = true;
			}
		}
		
		#endregion
		#region Apply

		/// <summary>
		/// Returns OK without writing anything when nothing is dirty. Parse errors give Failed but
		/// still write the device, with the default bound kept for the bad value.
		/// </summary>
		public override ApplyStatus Apply()
		{
			ApplyStatus result = ApplyStatus.OK;

			if (IsDirty == true)
			{
				int iChannelNumber = 0;
				if (m_channels != null)
				{
					 iChannelNumber = m_channels.Length;
				}
				if (iChannelNumber > MaxChannels)
				{
					iChannelNumber = MaxChannels;
				}
				for (int i=0; i < iChannelNumber; i++)
				{
					int sourceIndex = m_comboCanID[i].SelectedIndex;
					// The combo index maps straight into m_sourceDevices because both lists are
					// built in the same order.
					SourceDevice sourceDevice = m_sourceDevices[sourceIndex];

					m_channels[i].CanID = sourceDevice.CanID;

					// The channel combo is empty only after an Unused source cleared it; such rows
					// get ChannelIndex -1 and keep their old Ident.
					if (m_comboChannel[i].Items.Count > 0)
					{
						m_channels[i].ChannelIndex = m_comboChannel[i].SelectedIndex;
						m_channels[i].Ident = sourceDevice.Channels[m_channels[i].ChannelIndex].dwIdent;
					}
					else
					{
						m_channels[i].ChannelIndex = -1;
					}
					
					float fmin = fMin;
					float fmax = fMax;

					// Rows set to Unused (CanID 0) skip parsing and store the default ±50000
					// range.
					if (m_channels[i].CanID != 0)
					{
						try
						{
							fmin = Convert.ToSingle(m_textMin[i].Text);
						}
						catch
						{
							result = ApplyStatus.Failed;
						}
						try
						{
							fmax = Convert.ToSingle(m_textMax[i].Text);
						}
						catch
						{
							result = ApplyStatus.Failed;
						}
					}

					m_channels[i].InMin = fmin;
					m_channels[i].InMax = fmax;
				}

				try
				{
					// The box's CanID is set before the channel array is written.
					m_device.CanID			= Messbox.CanID;
					m_device.AnalogChannels = m_channels;
					
					// Forces the next FillList to reread what the device now holds.
					m_iCanIdlastMessbox = -1;

					IsDirty = false;
				}
				catch (DeviceException e)
				{
					// On failure the page stays dirty, so the user's edits are kept for another
					// Apply.
					Device.OnLogMessage(Log.LogType.Error, 0, Format.Exception(e));
					result = ApplyStatus.Failed;
				}
			}
			return result;
		}
		#endregion
		#region OnSelectedCanIDChanged

		private void OnSelectedCanIDChanged(object sender, EventArgs args)
		{
			for (int i=0; i < m_comboCanID.Length; i++)
			{
				// Finds which row raised the event by matching the sender against the source
				// combos.
				if (m_comboCanID[i].Equals(sender))
				{
					int sourceIndex	= m_comboCanID[i].SelectedIndex;
					SourceDevice sourceDevice = m_sourceDevices[sourceIndex];

					// A source with null Channels is the Unused entry: the row is cleared and
					// disabled, and its stored range is reset to the defaults.
					if (sourceDevice.Channels == null)
					{
						// No channel selected

						m_comboChannel[i].Items.Clear();

						m_textMin[i].Text = string.Empty;
						m_textMax[i].Text = string.Empty;
						m_comboChannel[i].Enabled	= false;
						m_textMin[i].Enabled		= false;
						m_textMax[i].Enabled		= false;

						m_channels[i].InMin		= fMin;
						m_channels[i].InMax		= fMax;
					}
					else
					{
						// Fill channel list

						m_comboChannel[i].Items.Clear();

						int channelIndex = 0;
						for (int j = 0; j < sourceDevice.Channels.Length; j++)
						{
							m_comboChannel[i].Items.Add(sourceDevice.Channels[j].Name);

							OnlineChannel channel = sourceDevice.Channels[j];
							int channelCount = channel.AnalogChannelIndexes.Count;
							for (int k = 0; k < channelCount; k++)
							{
								int index = channel.AnalogChannelIndexes[k];
								// Preselects the source channel whose AnalogChannelIndexes lists
								// this row; if several do, the last wins, and none gives channel
								// 0.
								if (index == i)
									channelIndex = j;
							}
						}
						if (sourceDevice.Channels.Length > 0)
							m_comboChannel[i].SelectedIndex = channelIndex;

						m_comboChannel[i].Enabled	= true;
						m_textMin[i].Enabled		= true;
						m_textMax[i].Enabled		= true;

						// Shows the stored bounds with one decimal in the current culture, the
						// same culture Convert.ToSingle uses when Apply parses them back.
						m_textMin[i].Text			= m_channels[i].InMin.ToString("F1");
						m_textMax[i].Text			= m_channels[i].InMax.ToString("F1");
					}
				}
			}
		}
		#endregion
	}
}

/*
 * Edits a logger programme of two integer settings, a cycle and a gas time, for one user-defined
 * measure type, on a tab page built around a TEntryMask. SetMeasureType finds the config slot
 * whose stored name equals the measure type, reads the XML kept under UserMeasPgm.<slot> and fills
 * the mask through FillFromXML. Apply reads the mask back, checks the cycle against the gas time,
 * writes a small LoggerProgramme XML document and stores it under the same slot key. Init has to
 * run before SetMeasureType or Apply, since both use the mask it creates.
 */
using System;
using System.Resources;
using System.Windows.Forms;

using Interface = Obbera.Modul.Interface;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Wizards;
using DalmeRex;
using SydaTia;

using System.IO;
using System.Xml;

namespace Obbera.Modul.Instrument
{
	internal class TabLogger335 : TabPageLoggerPgm
	{
		private ResourceManager m_rm;
		private Database m_database;

		private TEntryMask m_entryMask;
		/// <summary>
		/// Measure type last passed to SetMeasureType; Apply looks for a slot with this name, so it
		/// stays empty and matches no slot until SetMeasureType has run.
		/// </summary>
		private string m_strMeasureType;

		public TabLogger335(ResourceManager rm, Database database)
		{
			m_database = database;
			m_rm = rm;
			m_strMeasureType = string.Empty;

			Text = Localize.GetText(m_rm, "CategoryObbera335");
		}

		public override void Init()
		{
			TabPage.AutoScroll = true;

			m_entryMask = new TEntryMask();
			m_entryMask.Left = 10;
			m_entryMask.Top = 10;
			m_entryMask.TextChanged += new  EventHandler(OnMaskChanged);

			// The keys Cycle, Gastime, LimitsCycle and LimitsGastime are the same ones FillFromXML
			// fills and Apply reads back.
			m_entryMask.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.Cycle.Text"),"Cycle",  200, 1, 3600, "LimitsCycle", 200);
			m_entryMask.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.Gastime.Text"), "Gastime", 200, 1, 120, "LimitsGastime", 200);

			TabPage.Controls.Add(m_entryMask);
		}

		private void OnMaskChanged(object sender, System.EventArgs e)
		{
			OnDirty();
		}

		public override void SetMeasureType(string strMeasureType)
		{
			m_strMeasureType = strMeasureType;
			
			Config config = new Config(m_database);
			//Prüfen, wieviele Maßarten augelegt sind
			String strCount = config.getValueMachine("UserMeasType.NextNumber", "10000");
			int iCount = System.Convert.ToInt32(strCount);

			// Slots run from 10000 up to NextNumber minus one: with NextNumber 10003 the slots
			// 10000, 10001 and 10002 are checked, with the default 10000 none are and the mask is
			// left unfilled.
			for (int i = 10000;i < iCount;i++)
			{
				String strMeasType = config.getValueMachine("UserMeasType." + i, String.Empty);
				if (strMeasType == strMeasureType)
				{
					//Maßart gefunden
					String strXML = config.getValueLongMachine("UserMeasPgm." + i, String.Empty);
					FillFromXML(strMeasType, strXML);
					break;
				}
			}//for
		}

		void FillFromXML(string strMeasureType, string strXML)
		{	
			string strLastTag = string.Empty;
			FieldList list = new FieldList();

			list.AddField("MeasureType", strMeasureType);

			// Defaults used when the XML is empty or lacks a tag; an element that is present but
			// empty overwrites them with an empty string.
			list.AddField("Cycle", "1");//Default
			list.AddField("Gastime", "1");

			if(strXML.Length > 0)
			{
				StringReader stringReader = new StringReader(strXML);
				XmlTextReader reader = new XmlTextReader(stringReader);
				// With no resolver set, the reader fetches no external DTDs or entities referenced
				// by the stored XML.
				reader.XmlResolver = null;
				while(reader.Read())
				{
					switch(reader.NodeType)
					{
						case XmlNodeType.Element: // The node is an Element.
							// Cleared at each start tag so an element without text yields an empty
							// value instead of the text of the element before it.
							strLastTag = string.Empty;//No Text value
							break;
						case XmlNodeType.Text:
							strLastTag = reader.Value;
							break;
						case XmlNodeType.EndElement:
							if(reader.Name.Equals("Cycle"))
							{
								list.SetField("Cycle",strLastTag);
								strLastTag = string.Empty;
							}
							else if(reader.Name.Equals("Gastime"))
							{
								list.SetField("Gastime",strLastTag);
								strLastTag = string.Empty;
							}
							break;
					} //switch
				}//while
				reader.Close();
				stringReader.Close();
			}

			list.AddField("LimitsCycle", Localize.GetText(m_rm, "Label.LimitsCycle335.Text"));
			list.AddField("LimitsGastime", Localize.GetText(m_rm, "Label.LimitsGastime335.Text"));
			m_entryMask.Fill(list);
		}

		public override bool Apply()
		{
			// When the base-class Selected flag is false, nothing is read, checked or stored and
			// success is returned.
			if(!Selected) 
				return true;
			
			FieldList list = new FieldList();
			m_entryMask.Read(list);

			int cycle = System.Convert.ToInt32(list.GetField("Cycle"));
			int gastime = System.Convert.ToInt32(list.GetField("Gastime"));
			// Example: a gas time of 2 allows a cycle up to 120; a cycle of 121 shows the error
			// and nothing is stored.
			if(cycle > 60*gastime)
			{
				Error.showError(m_rm, 17022);
				return false;
			}

			StringWriter stringWriter = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(stringWriter);
			writer.Formatting = Formatting.Indented;

			writer.WriteStartDocument();
			writer.WriteStartElement("LoggerProgramme");
			writer.WriteElementString("Cycle",list.GetField("Cycle"));
			writer.WriteElementString("Gastime",list.GetField("Gastime"));
			writer.WriteEndElement();
			
			writer.WriteEndDocument();				
			writer.Close();

			Config config = new Config(m_database);
			//Prüfen, wieviele Maßarten augelegt sind
			String strCount = config.getValueMachine("UserMeasType.NextNumber", "10000");
			int iCount = System.Convert.ToInt32(strCount);

			// If no slot name matches, the XML built above is dropped while Apply still returns
			// true.
			for (int i = 10000;i < iCount;i++)
			{
				String strMeasType = config.getValueMachine("UserMeasType." + i, String.Empty);
				if (strMeasType == m_strMeasureType)
				{
					//Maßart gefunden
					config.setValueLongMachine("UserMeasPgm." + i, stringWriter.ToString());
					break;
				}
			}//for

			return true;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;

namespace DalmeRex
{
	/// <summary>
	/// Joins measurement protocols (M########.XML: MeasProtocol with ChannelInfoN Unit/Name and rows M1.. of Time, Ch1..):
	/// a protocol as a table (column 0 the time, then one text column per channel captioned "unit name"), and back.
	/// </summary>
	public class CombineProtocol
	{
		private DateTime m_endTime = DateTime.MinValue;

		// time of the last row written
		public DateTime EndTime { get { return m_endTime; } }

		private static string LocalPath(string strFile)
		{
			return strFile.Replace('\\', Path.DirectorySeparatorChar);
		}

		// the suffix is appended to each channel's name (as the instruments do for a second device); the table is named after the measure type
		public DataTable ReadProtocol(string strFile, string strSuffix, string strMeasureType)
		{
			XmlDocument document = new XmlDocument();
			// external DTDs and entities are not fetched while loading
			document.XmlResolver = null;
			// as text, like every reader of the stored protocols (their declaration names the encoding of the string they were written to)
			document.Load(new StringReader(File.ReadAllText(LocalPath(strFile))));
			DataTable table = new DataTable(strMeasureType);
			table.Columns.Add("DateTime", typeof(DateTime));
			table.Columns[0].Caption = "DateTime";
			// a missing Channels element throws NullReferenceException; a non-number throws
			// FormatException
			int iChannels = Convert.ToInt32(document.DocumentElement["Channels"].InnerText);
			for (int i = 1; i <= iChannels; i++)
			{
				XmlElement info = document.DocumentElement["ChannelInfo" + i];
				// a missing ChannelInfo gives an empty unit and name, so after Trim the caption is
				// the suffix alone
				string strUnit = info != null && info["Unit"] != null ? info["Unit"].InnerText : string.Empty;
				string strName = info != null && info["Name"] != null ? info["Name"].InnerText : string.Empty;
				table.Columns.Add("Column" + i, typeof(string)).Caption = (strUnit + " " + strName + strSuffix).Trim();
			}
			// reading stops at the first missing number: with M1, M2 and M4 only two rows are read
			for (int iRow = 1; document.DocumentElement["M" + iRow] != null; iRow++)
			{
				XmlElement values = document.DocumentElement["M" + iRow];
				DataRow row = table.NewRow();
				// invariant, matching the "G" invariant format WriteProtocol uses for Time
				row[0] = DateTime.Parse(values["Time"].InnerText, DateTimeFormatInfo.InvariantInfo);
				for (int i = 1; i <= iChannels; i++)
					if (values["Ch" + i] != null)
						row[i] = values["Ch" + i].InnerText;
				table.Rows.Add(row);
			}
			return table;
		}

		// writes the table as the protocol of the measurement (rows in time order when bSort) and renews the measurement's signature
		public void WriteProtocol(Database database, DataTable table, string strFile, string strMeasurementID, bool bSort)
		{
			DataRow[] rows = bSort ? table.Select(string.Empty, table.Columns[0].ColumnName + " ASC") : table.Select();
			StringWriter text = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(text);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteStartElement("MeasProtocol");
			writer.WriteElementString("Channels", (table.Columns.Count - 1).ToString());
			writer.WriteElementString("Values", rows.Length.ToString());
			// reset first, so after an empty table EndTime is MinValue and StartTime/EndTime are
			// left out
			m_endTime = DateTime.MinValue;
			if (rows.Length > 0)
			{
				writer.WriteElementString("StartTime", ((DateTime)rows[0][0]).ToString("G", DateTimeFormatInfo.InvariantInfo));
				m_endTime = (DateTime)rows[rows.Length - 1][0];
				writer.WriteElementString("EndTime", m_endTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
			}
			for (int i = 1; i < table.Columns.Count; i++)
			{
				// the caption is "unit name"
				string strCaption = table.Columns[i].Caption;
				// split at the first space: "°C Temp 2" gives Unit "°C" and Name "Temp 2"; with no
				// space there is only Unit
				int iSpace = strCaption.IndexOf(' ');
				writer.WriteStartElement("ChannelInfo" + i);
				writer.WriteElementString("Unit", iSpace < 0 ? strCaption : strCaption.Substring(0, iSpace));
				if (iSpace >= 0)
					writer.WriteElementString("Name", strCaption.Substring(iSpace + 1));
				writer.WriteEndElement();
			}
			for (int iRow = 0; iRow < rows.Length; iRow++)
			{
				writer.WriteStartElement("M" + (iRow + 1));
				writer.WriteElementString("Time", ((DateTime)rows[iRow][0]).ToString("G", DateTimeFormatInfo.InvariantInfo));
				for (int i = 1; i < table.Columns.Count; i++)
					writer.WriteElementString("Ch" + i, rows[iRow][i] == DBNull.Value ? "-" : Convert.ToString(rows[iRow][i], CultureInfo.InvariantCulture));
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Close();
			File.WriteAllText(LocalPath(strFile), text.ToString());
			// the signature is made from the same text that went to the file
			new Measurement(database).UpdateSignature(strMeasurementID, text.ToString());
		}

		// joins the protocols of two measurements (rows of the same time side by side) from start to end into the protocol of the new measurement
		public void Connect(Database database, string strID1, string strSuffix1, string strID2, string strSuffix2, string strNewID, DateTime timeStart, DateTime timeEnd)
		{
			DataTable combine = new DataTable("Combine");
			combine.Columns.Add("DateTime", typeof(DateTime));
			Dictionary<DateTime, DataRow> rows = new Dictionary<DateTime, DataRow>();
			foreach (DataTable table in new DataTable[] { ReadProtocol(FileOf(database, strID1), strSuffix1, string.Empty), ReadProtocol(FileOf(database, strID2), strSuffix2, string.Empty) })
			{
				int[] aColumn = new int[table.Columns.Count];
				for (int i = 1; i < table.Columns.Count; i++)
				{
					// columns match by caption, so the suffixes keep two devices' equal channels
					// apart; equal captions share one column
					for (aColumn[i] = 1; aColumn[i] < combine.Columns.Count && combine.Columns[aColumn[i]].Caption != table.Columns[i].Caption; aColumn[i]++)
						;
					if (aColumn[i] == combine.Columns.Count)
						combine.Columns.Add("Column" + aColumn[i], typeof(string)).Caption = table.Columns[i].Caption;
				}
				foreach (DataRow row in table.Rows)
				{
					DateTime time = (DateTime)row[0];
					// both bounds are inclusive
					if (time < timeStart || time > timeEnd)
						continue;
					DataRow rowCombine;
					// rows of the same time share one combined row; a repeated time overwrites the
					// earlier values
					if (!rows.TryGetValue(time, out rowCombine))
					{
						rowCombine = combine.NewRow();
						rowCombine[0] = time;
						combine.Rows.Add(rowCombine);
						rows[time] = rowCombine;
					}
					for (int i = 1; i < table.Columns.Count; i++)
						rowCombine[aColumn[i]] = row[i];
				}
			}
			WriteProtocol(database, combine, FileOf(database, strNewID), strNewID, true);
		}

		private static string FileOf(Database database, string strMeasurementID)
		{
			// the ID is padded to 8 digits: "42" gives "M00000042.XML"; longer IDs are kept whole
			return Path.Combine(database.Directory, "M" + strMeasurementID.PadLeft(8, '0') + ".XML");
		}
	}
}

/*
 * Keeps dated data sets per system in the SystemData table. Create inserts an empty row and
 * returns its new ID, and that ID then addresses the row for reading, writing and deleting. Fields
 * travel as a FieldList: WriteXml turns them into XML for the Data column, and ReadXml parses that
 * XML back into the list.
 */
using System;
using System.Globalization;
using System.Xml;
using SydaTia;

namespace DalmeRex
{
	/// <summary>
	/// Dated data sets of a system (table SystemData), their fields kept as XML in the row.
	/// </summary>
	public class SystemData
	{
		private Database m_database;

		public SystemData(Database database)
		{
			m_database = database;
		}

		// new empty data set of the system; returns its ID
		public string Create(string strSystemID, DateTime date)
		{
			string strID = Customer.NextID(m_database, "SystemData", "SystemDataID");
			FieldList fields = new FieldList();
			fields.AddField("SystemDataID", strID);
			fields.AddField("SystemID", strSystemID);
			// The date is written in Database.DateFormat with the invariant culture, so the stored
			// text does not depend on the user's regional settings.
			fields.AddField("Datum", date.ToString(Database.DateFormat, CultureInfo.InvariantCulture));
			fields.AddField("LastChange", m_database.CurrentTimestamp);
			m_database.CreateDbCommand(m_database.MakeInsert("SystemData", fields)).ExecuteNonQuery();
			return strID;
		}

		public void GetSystemData(string strSystemDataID, FieldList fields)
		{
			// The parsed fields are merged into the caller's list with SetField, so fields of the
			// same name are overwritten and all other fields in the list are kept.
			ReadXml(Customer.Scalar(m_database, "SELECT Data FROM SystemData WHERE SystemDataID = '" + Customer.Text(strSystemDataID) + "'"), fields);
		}

		public void SetSystemData(string strSystemDataID, FieldList fields)
		{
			m_database.CreateDbCommand("UPDATE SystemData SET Data = '" + Customer.Text(WriteXml("SystemData", fields)) + "', LastChange = '" + m_database.CurrentTimestamp
				+ "' WHERE SystemDataID = '" + Customer.Text(strSystemDataID) + "'").ExecuteNonQuery();
		}

		// fields kept as the child elements of one XML element
		internal static void ReadXml(string strXml, FieldList fields)
		{
			// An empty Data value leaves the list unchanged instead of reaching LoadXml, which
			// would fail on it.
			if (strXml.Length == 0)
				return;
			XmlDocument document = new XmlDocument();
			document.LoadXml(strXml);
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
				fields.SetField(XmlConvert.DecodeName(node.Name), node.InnerText);
		}

		internal static string WriteXml(string strRoot, FieldList fields)
		{
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.CreateElement(strRoot));
			for (int i = 0; i < fields.Count; i++)
				document.DocumentElement.AppendChild(document.CreateElement(XmlConvert.EncodeLocalName(fields.GetFieldName(i)))).InnerText = fields.GetField(i);
			return document.OuterXml;
		}

		public bool Delete(string strSystemDataID)
		{
			return m_database.Delete("SystemData", "SystemDataID", strSystemDataID) == DatabaseError.NoError;
		}
	}
}

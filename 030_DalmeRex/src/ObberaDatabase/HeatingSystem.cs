/*
 * Reads and writes rows of the System table through Customer's static helpers, so quoting, error
 * handling and the stamping of LastChange and ReplikID work the same for both tables. A system is
 * found by its key, by its shown number alone or together with its customer's shown number, or by
 * its Identifier; the lookups that return an ID give the key. The data sheet is XML text in the
 * DataSheet column, converted to and from fields by SystemData. Deleting a system deletes its
 * measurements first.
 */
using System;
using SydaTia;

namespace DalmeRex
{
	/// <summary>
	/// Rows of the table System (a customer's heating system / location); SystemID is the key,
	/// SystemIDShown the number the user sees; the data sheet is an XML text in the row.
	/// </summary>
	public class HeatingSystem
	{
		private Database m_database;

		public HeatingSystem(Database database)
		{
			m_database = database;
		}

		private string Scalar(string strSQL)
		{
			return Customer.Scalar(m_database, strSQL);
		}

		private static string Text(string strValue)
		{
			return Customer.Text(strValue);
		}

		public FieldList GetSystemDetails(string strSystemID, bool bInvariant)
		{
			return Customer.Details(m_database, "SELECT * FROM System WHERE SystemID = '" + Text(strSystemID) + "'", bInvariant);
		}

		public void FillSystemData(string strSystemID, FieldList fields, bool bInvariant)
		{
			FieldList details = GetSystemDetails(strSystemID, bInvariant);
			// Each field is copied with the prefix System, e.g. Name becomes SystemName,
			// overwriting what the target holds.
			for (int i = 0; i < details.Count; i++)
				fields.SetField("System" + details.GetFieldName(i), details.GetField(i));
		}

		public DatabaseError Insert(FieldList fields)
		{
			// Unlike Customer.Insert, a given SystemID is kept without checking whether the key
			// exists; an empty shown number defaults to the key.
			if (fields.GetField("SystemID").Length == 0)
				fields.SetField("SystemID", GetNextSystemID());
			if (fields.GetField("SystemIDShown").Length == 0)
				fields.SetField("SystemIDShown", fields.GetField("SystemID"));
			return Customer.Insert(m_database, "System", fields);
		}

		public bool Update(FieldList fields)
		{
			return Customer.Update(m_database, "System", "SystemID", fields);
		}

		// the system with its measurements
		public bool Delete(string strSystemID)
		{
			Measurement measurement = new Measurement(m_database);
			// Each measurement is deleted before the system row; the result reflects only the
			// system row's deletion.
			foreach (System.Data.DataRow row in m_database.FillDataSet("SELECT MeasurementID FROM Measurement WHERE SystemID = '" + Text(strSystemID) + "'").Tables[0].Rows)
				measurement.Delete((string)row[0]);
			return m_database.Delete("System", "SystemID", strSystemID) == DatabaseError.NoError;
		}

		public string GetNextSystemID()
		{
			return Customer.NextID(m_database, "System", "SystemID");
		}

		public bool AllSystemIDNumeric()
		{
			return Customer.AllNumeric(m_database, "System", "SystemIDShown");
		}

		public DateTime GetLastChange(string strSystemID)
		{
			return Customer.LastChange(m_database, "SELECT LastChange FROM System WHERE SystemID = '" + Text(strSystemID) + "'");
		}

		public bool IsSystemIDUsed(string strSystemID)
		{
			// Checks the key, while IsSystemIDShownUsed checks the shown number.
			return Scalar("SELECT COUNT(*) FROM System WHERE SystemID = '" + Text(strSystemID) + "'") != "0";
		}

		public bool IsSystemIDShownUsed(string strSystemIDShown)
		{
			return Scalar("SELECT COUNT(*) FROM System WHERE SystemIDShown = '" + Text(strSystemIDShown) + "'") != "0";
		}

		public bool IsSystemIdentifierUsed(string strIdentifier)
		{
			return Scalar("SELECT COUNT(*) FROM System WHERE Identifier = '" + Text(strIdentifier) + "'") != "0";
		}

		// a system of this customer with this identifier
		public bool IsSystemIDFolderUsed(string strCustomerID, string strIdentifier)
		{
			return Scalar("SELECT COUNT(*) FROM System WHERE CustomerID = '" + Text(strCustomerID) + "' AND Identifier = '" + Text(strIdentifier) + "'") != "0";
		}

		// folder = the customer's shown number, location = the system's shown number
		public bool IsSystemIDFolderIDUsed(string strFolder, string strLocation)
		{
			// Joins each system to its customer, so the same shown number under different
			// customers is told apart.
			return Scalar("SELECT COUNT(*) FROM System, Customer WHERE System.CustomerID = Customer.CustomerID AND Customer.CustomerIDShown = '"
				+ Text(strFolder) + "' AND System.SystemIDShown = '" + Text(strLocation) + "'") != "0";
		}

		// no such system: the name itself (ReadDevice creates the system under it)
		public string GetSystemID(string strFolder, string strLocation)
		{
			string strSystemID = Scalar("SELECT System.SystemID FROM System, Customer WHERE System.CustomerID = Customer.CustomerID AND Customer.CustomerIDShown = '"
				+ Text(strFolder) + "' AND System.SystemIDShown = '" + Text(strLocation) + "'");
			// No match, or a database error, returns the location text itself.
			return strSystemID.Length > 0 ? strSystemID : strLocation;
		}

		public string GetSystemIDFolderLocation(string strFolder, string strLocation)
		{
			return GetSystemID(strFolder, strLocation);
		}

		// the system with this shown number, when only one has it; none has it: the name itself (ReadDevice creates the system under it)
		public string GetSystemIDSingle(string strLocation)
		{
			string strCount = Scalar("SELECT COUNT(*) FROM System WHERE SystemIDShown = '" + Text(strLocation) + "'");
			// A count of 0 gives the name and 2 or more gives an empty string; an error also gives
			// an empty string, since its count is neither "1" nor "0".
			if (strCount != "1")
				return strCount == "0" ? strLocation : string.Empty;
			return Scalar("SELECT SystemID FROM System WHERE SystemIDShown = '" + Text(strLocation) + "'");
		}

		public string GetSystemIDFromFolder(string strIdentifier)
		{
			// Several systems with this Identifier give the first row's key; none gives an empty
			// string.
			return Scalar("SELECT SystemID FROM System WHERE Identifier = '" + Text(strIdentifier) + "'");
		}

		public string GetSystemIDShown(string strSystemID)
		{
			return Scalar("SELECT SystemIDShown FROM System WHERE SystemID = '" + Text(strSystemID) + "'");
		}

		// systems that do not belong to the customer NONAME
		public int GetNumberOfSystemsWithoutNoname()
		{
			// A system whose CustomerID matches no customer row is counted as well.
			return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM System WHERE CustomerID NOT IN (SELECT CustomerID FROM Customer WHERE CustomerIDShown = 'NONAME')"));
		}

		public void GetDataSheet(string strSystemID, FieldList fields)
		{
			// A missing system hands an empty text to SystemData.ReadXml.
			SystemData.ReadXml(Scalar("SELECT DataSheet FROM System WHERE SystemID = '" + Text(strSystemID) + "'"), fields);
		}

		public void SetDataSheet(string strSystemID, FieldList fields)
		{
			// The whole sheet is rewritten from the fields, with its apostrophes doubled, and
			// LastChange is stamped; database errors are not caught here.
			m_database.CreateDbCommand("UPDATE System SET DataSheet = '" + Text(SystemData.WriteXml("DataSheet", fields)) + "', LastChange = '" + m_database.CurrentTimestamp
				+ "' WHERE SystemID = '" + Text(strSystemID) + "'").ExecuteNonQuery();
		}
	}
}

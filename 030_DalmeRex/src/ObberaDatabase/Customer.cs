/*
 * Reads and writes customer rows by building SQL text, and holds the static helpers that
 * HeatingSystem reuses for its own table: quoting, single-value queries, the next free ID,
 * column-filtered insert and update, and reading one row as fields. Most helpers catch
 * DbException, show it through Database.ShowDBError, and return an empty string, an empty field
 * list, false or an error code instead. Deleting a customer deletes its systems first, through
 * HeatingSystem.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;
using SydaTia;

namespace DalmeRex
{
	/// <summary>
	/// Rows of the table Customer; CustomerID is the key, CustomerIDShown the number the user sees.
	/// </summary>
	public class Customer
	{
		private Database m_database;

		public Customer(Database database)
		{
			m_database = database;
		}

		/// <summary>
		/// Doubles single quotes so the value fits inside a '...' SQL literal, e.g. it's becomes
		/// it''s; null becomes an empty string.
		/// </summary>
		internal static string Text(string strValue)
		{
			return (strValue ?? string.Empty).Replace("'", "''");
		}

		internal static string Scalar(Database database, string strSQL)
		{
			try
			{
				object value = database.CreateDbCommand(strSQL).ExecuteScalar();
				// No row and a NULL value both give an empty string, which callers treat as not
				// found.
				return value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value);
			}
			catch (DbException e)
			{
				database.ShowDBError(e);
				return string.Empty;
			}
		}

		// highest numeric ID of the column + 1
		internal static string NextID(Database database, string strTable, string strColumn)
		{
			// Scalar reads only the first row of the descending order. int() is the SQLite
			// function registered in Database, so '10' sorts above '9'. Example: IDs 3, 9 and 10
			// give 11; an empty table gives 1.
			string strID = Scalar(database, "SELECT " + strColumn + " FROM " + strTable + " ORDER BY int(" + strColumn + ") DESC");
			int iID;
			return (int.TryParse(strID, out iID) ? iID + 1 : 1).ToString();
		}

		internal static bool AllNumeric(Database database, string strTable, string strColumn)
		{
			// Counts values that are empty or do not read back unchanged as an integer, e.g. '007'
			// or 'A1'. The result is true only when that count is 0, and an error gives an empty
			// string and so false.
			return Scalar(database, "SELECT COUNT(*) FROM " + strTable + " WHERE " + strColumn + " = '' OR CAST(int(" + strColumn + ") AS TEXT) <> " + strColumn) == "0";
		}

		// the table's column names (the masks' field lists also carry shown values of other tables)
		internal static HashSet<string> Columns(Database database, string strTable)
		{
			// Case-insensitive, so field names that differ from the column names only in case
			// still match.
			HashSet<string> columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			// WHERE 1 = 0 returns no rows, but the reader still reports the columns.
			using (DbDataReader reader = database.CreateDbCommand("SELECT * FROM " + strTable + " WHERE 1 = 0").ExecuteReader())
				for (int i = 0; i < reader.FieldCount; i++)
					columns.Add(reader.GetName(i));
			return columns;
		}

		internal static DatabaseError Insert(Database database, string strTable, FieldList fields)
		{
			// LastChange is always stamped with the current time, and a ReplikID is added when
			// missing, before the fields are filtered to the table's columns.
			fields.SetField("LastChange", database.CurrentTimestamp);
			if (!fields.IsAvailable("ReplikID"))
				fields.AddField("ReplikID", Replication.NextReplikID());
			try
			{
				HashSet<string> columns = Columns(database, strTable);
				FieldList row = new FieldList();
				// Fields that are not columns of the table are dropped, so the INSERT names only
				// existing columns.
				for (int i = 0; i < fields.Count; i++)
					if (columns.Contains(fields.GetFieldName(i)))
						row.AddField(fields.GetFieldName(i), fields.GetField(i));
				database.CreateDbCommand(database.MakeInsert(strTable, row)).ExecuteNonQuery();
			}
			catch (SqliteException e) when (e.ErrorCode == SQLiteErrorCode.Constraint)
			{
				// A constraint violation, such as a duplicate key, is reported as DuplicateKey
				// without a message; other database errors are shown.
				return DatabaseError.DuplicateKey;
			}
			catch (DbException e)
			{
				database.ShowDBError(e);
				return DatabaseError.GeneralError;
			}
			return DatabaseError.NoError;
		}

		internal static bool Update(Database database, string strTable, string strKey, FieldList fields)
		{
			// LastChange is set to now. The key, any given LastChange and unknown columns are
			// skipped, and date columns are converted from the current culture to the stored
			// format.
			string strSQL = "UPDATE " + strTable + " SET LastChange = '" + database.CurrentTimestamp + "'";
			try
			{
				HashSet<string> columns = Columns(database, strTable);
				HashSet<string> dates = database.DateColumns(strTable);
				for (int i = 0; i < fields.Count; i++)
					if (fields.GetFieldName(i) != strKey && fields.GetFieldName(i) != "LastChange" && columns.Contains(fields.GetFieldName(i)))
						strSQL += ", [" + fields.GetFieldName(i) + "] = '" + Text(dates.Contains(fields.GetFieldName(i)) ? Database.DateValue(fields.GetField(i)) : fields.GetField(i)) + "'";
				// True only when exactly one row with that key changed; a key that is not present
				// gives false.
				return database.CreateDbCommand(strSQL + " WHERE " + strKey + " = '" + Text(fields.GetField(strKey)) + "'").ExecuteNonQuery() == 1;
			}
			catch (DbException e)
			{
				database.ShowDBError(e);
				return false;
			}
		}

		internal static FieldList Details(Database database, string strSQL, bool bInvariant)
		{
			try
			{
				// Only the first row of the result is used; no row gives an empty field list.
				using (DbDataReader reader = database.CreateDbCommand(strSQL).ExecuteReader())
					return reader.Read() ? database.FillFromDataReader(reader, bInvariant) : new FieldList();
			}
			catch (DbException e)
			{
				database.ShowDBError(e);
				return new FieldList();
			}
		}

		internal static DateTime LastChange(Database database, string strSQL)
		{
			string strDate = Scalar(database, strSQL);
			// No row, or a NULL value, gives DateTime.MinValue.
			return strDate.Length == 0 ? DateTime.MinValue : Database.ParseDate(strDate);
		}

		public FieldList GetCustomerDetails(string strCustomerID, bool bInvariant)
		{
			return Details(m_database, "SELECT * FROM Customer WHERE CustomerID = '" + Text(strCustomerID) + "'", bInvariant);
		}

		public void FillCustomerData(string strCustomerID, FieldList fields, bool bInvariant)
		{
			FieldList details = GetCustomerDetails(strCustomerID, bInvariant);
			// Each field is copied with the prefix Customer, e.g. Name becomes CustomerName,
			// overwriting what the target already holds.
			for (int i = 0; i < details.Count; i++)
				fields.SetField("Customer" + details.GetFieldName(i), details.GetField(i));
		}

		public DatabaseError Insert(ProgramType programType, FieldList fields)
		{
			string strCustomerID = fields.GetField("CustomerID");
			// Example: given CustomerID 5 where key 5 exists and the highest key is 12, CustomerID
			// becomes 13 and an empty CustomerIDShown becomes 5. The insert is then refused as
			// DuplicateKey if another customer already shows 5.
			if (strCustomerID.Length == 0 || IsCustomerIDOriginUsed(strCustomerID)) // a given number that is another customer's key stays the shown one
				fields.SetField("CustomerID", GetNextCustomerID());
			if (fields.GetField("CustomerIDShown").Length == 0)
				fields.SetField("CustomerIDShown", strCustomerID.Length > 0 ? strCustomerID : fields.GetField("CustomerID"));
			if (IsCustomerIDUsed(fields.GetField("CustomerIDShown")))
				return DatabaseError.DuplicateKey;
			return Insert(m_database, "Customer", fields);
		}

		public bool Update(FieldList fields)
		{
			return Update(m_database, "Customer", "CustomerID", fields);
		}

		// the customer with its systems
		public bool Delete(string strCustomerID)
		{
			HeatingSystem system = new HeatingSystem(m_database);
			// Each system is deleted, with its measurements, before the customer row; the result
			// reflects only the customer row's deletion.
			foreach (System.Data.DataRow row in m_database.FillDataSet("SELECT SystemID FROM System WHERE CustomerID = '" + Text(strCustomerID) + "'").Tables[0].Rows)
				system.Delete((string)row[0]);
			return m_database.Delete("Customer", "CustomerID", strCustomerID) == DatabaseError.NoError;
		}

		public string GetNextCustomerID()
		{
			return NextID(m_database, "Customer", "CustomerID");
		}

		// CustomerID of the customer shown with this number
		public string GetCustomerID(string strCustomerIDShown)
		{
			// When several customers share the shown number, the first row's key is returned; none
			// gives an empty string.
			return Scalar(m_database, "SELECT CustomerID FROM Customer WHERE CustomerIDShown = '" + Text(strCustomerIDShown) + "'");
		}

		public string GetCustomerIDFromShowID(string strCustomerIDShown)
		{
			return GetCustomerID(strCustomerIDShown);
		}

		public bool IsCustomerIDUsed(string strCustomerIDShown)
		{
			return GetCustomerID(strCustomerIDShown).Length > 0;
		}

		public bool IsCustomerIDOriginUsed(string strCustomerID)
		{
			// Checks the key column, while IsCustomerIDUsed checks the shown number.
			return Scalar(m_database, "SELECT COUNT(*) FROM Customer WHERE CustomerID = '" + Text(strCustomerID) + "'") != "0";
		}

		public DateTime GetLastChange(string strCustomerID)
		{
			return LastChange(m_database, "SELECT LastChange FROM Customer WHERE CustomerID = '" + Text(strCustomerID) + "'");
		}

		public bool AllCustomerIDNumeric()
		{
			// Checks the shown numbers, not the keys.
			return AllNumeric(m_database, "Customer", "CustomerIDShown");
		}
	}
}

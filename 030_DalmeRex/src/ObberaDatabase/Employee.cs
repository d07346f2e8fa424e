/*
 * Reads and writes rows of the EMPLOYEE table through the connection of a shared Database object.
 * GetNextEmployeeID proposes an ID one above the highest numeric ID. GetEmployeeDetails loads one
 * row into a FieldList. Insert and Update build SQL from a FieldList, and Update uses BuildUpdate
 * for its optional name columns. Provider errors go to the database's ShowDBError, except that
 * Insert returns DuplicateKey for key clashes reported by SQLite, OleDb or SQL Server.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using SydaTia;
using SydaTia.Log;

namespace DalmeRex
{
	/// <summary>
	///	Datenbankzugriffsklasse für Mitarbeiter.
	///	</summary>
	public class Employee
	{
		// ---------------------------------------
		// Constructors
		// ---------------------------------------

		/// <summary>
		///	Konstruktor
		/// </summary>
		public Employee(DalmeRex.Database database)
		{
			// Every command is created on this database's Connection, and no method here opens or
			// closes it.
			m_database = database;
		}

		private Database m_database;

        public string GetNextEmployeeID()
        {
            // This starting value means an empty table, or a failed query, yields "1" (0 + 1).
            String sEmployeeID = "0";
            string strSql;

            // Sorting on the integer cast puts the largest number first, so only one row needs
            // reading; IDs "9" and "10" come back as 10, 9 rather than in text order.
            strSql = "SELECT EmployeeID FROM EMPLOYEE ORDER BY int(EmployeeID) DESC";

            try
            {
                DbCommand command = m_database.Connection.CreateCommand();
                command.CommandText = strSql;
                DbDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    sEmployeeID = reader.GetString(0);
                }
                reader.Close();
            }
            catch (DbException e)
            {
                // After a failure sEmployeeID is still "0", so the method still returns "1".
                m_database.ShowDBError(e);
            }

            try
            {
                // For example, a highest ID of "41" gives "42"; a non-numeric top ID throws here
                // and falls through.
                return Convert.ToString(Convert.ToInt32(sEmployeeID) + 1);
            }
            catch
            {
            }

            // Reached only when the top ID is not a 32-bit integer, and that ID is then returned
            // unchanged.
            return sEmployeeID;
        }

        /// <summary>
        /// Returns an empty FieldList, never null, when no row matches or the query fails.
        /// </summary>
        public FieldList GetEmployeeDetails(string strEmployeeID, bool bInvariant)
        {
            FieldList fields = new FieldList();
            string strSql;

            // Doubling single quotes keeps the ID inside the quoted literal; a null ID throws
            // here, before the try.
            strSql = "SELECT * FROM EMPLOYEE WHERE EmployeeID = '" + strEmployeeID.Replace("'", "''") + "'";

            DbCommand command = m_database.Connection.CreateCommand();
            command.CommandText = strSql;

            try
            {
                DbDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    // Only the first matching row is used.
                    fields = m_database.FillFromDataReader(reader, bInvariant);
                    reader.Close();
                    return fields;
                }
                else
                {
                    reader.Close();
                    return fields;
                }
            }
            catch (DbException e)
            {
                m_database.ShowDBError(e);
            }

            return fields;
        }

 

		/// <summary>
		/// Appends "Field = 'value', " only when the field is present, so the trailing comma needs
		/// the caller to add a further assignment, as Update does with LastChange.
		/// </summary>
		private string BuildUpdate(string strUpdate, FieldList fields, string strField)
		{
			if (fields.IsAvailable(strField) == true)
				strUpdate = strUpdate + strField + " = '" + fields.GetField(strField).Replace("'", "''") + "', ";

			return strUpdate;
		}


        /// <summary>
        /// The statement is logged at debug level with id 9100 before it runs.
        /// </summary>
        public DatabaseError Insert(FieldList fields)
        {
            String strSql;

            strSql = m_database.MakeInsert("Employee", fields);
            m_database.OnLogMessage(this, new LogEventArgs(LogType.Debug, 9100, strSql));

            DbCommand command = m_database.Connection.CreateCommand();

            command.CommandText = strSql;

            try
            {
                // A SQLite constraint error, an OleDb SQLState of 3022 or a SQL Server error 2627
                // returns DuplicateKey without ShowDBError; other OleDb and SqlException errors
                // are shown and give GeneralError, and other exception types reach the caller.
                command.ExecuteNonQuery();
            }
            catch(Mono.Data.Sqlite.SqliteException sqliteE) when (sqliteE.ErrorCode == Mono.Data.Sqlite.SQLiteErrorCode.Constraint) { return DatabaseError.DuplicateKey; }
            catch (OleDbException e)
            {
                // 9999 remains when the first error has no numeric SQLState, which leads to
                // GeneralError.
                int nErrorCode = 9999;
                try
                {
                    nErrorCode = Convert.ToInt32(e.Errors[0].SQLState);
                }
                catch
                {
                }

                // Check for existing index (ODBC)
                if (nErrorCode == 3022)
                    return DatabaseError.DuplicateKey;

                m_database.ShowDBError(e);
                return DatabaseError.GeneralError;
            }

            catch (SqlException e)
            {
                if (e.Errors[0].Number == 2627)
                    return DatabaseError.DuplicateKey;
                
                m_database.ShowDBError(e);
                return DatabaseError.GeneralError;
            }

            return DatabaseError.NoError;
        }

 

        /// <summary>
        /// Example: only LastName "A'B" present gives "UPDATE Employee SET LastName = 'A''B',
        /// LastChange = '…' WHERE EmployeeID = '…'". LastChange is always set, so the SET clause is
        /// never empty.
        /// </summary>
        public bool Update(FieldList fields)
        {
            String strSql;

            strSql = "UPDATE Employee SET ";
            strSql = BuildUpdate(strSql, fields, "FirstName");
            strSql = BuildUpdate(strSql, fields, "LastName");
            strSql = strSql + "LastChange = '" + m_database.CurrentTimestamp + "' WHERE EmployeeID = '" +
                     (fields.GetField("EmployeeID") ?? string.Empty).Replace("'", "''") + "'";
            m_database.OnLogMessage(this, new LogEventArgs(LogType.Debug, 9101, strSql));

            DbCommand command = m_database.Connection.CreateCommand();

            command.CommandText = strSql;

            try
            {
                command.ExecuteNonQuery();
            }
            catch (DbException e)
            {
                m_database.ShowDBError(e);
                return false;
            }

            // True means the statement ran, not that a row changed, because the row count from
            // ExecuteNonQuery is ignored.
            return true;
        }


	}
}

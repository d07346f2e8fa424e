/*
 * Adds rows to the RefrigerantStock table, computes the next EntryID, and reports whether the
 * table is empty. Insert builds its SQL with m_database.MakeInsert and maps duplicate-key errors
 * from the SQLite, OLE DB and SQL Server providers to DatabaseError.DuplicateKey. Any other insert
 * failure from those providers is shown and returned as GeneralError.
 */
using System;
using System.Data;
using System.Data.Common;

using SydaTia;
using Log = SydaTia.Log;

namespace DalmeRex
{
	/// <summary>
	/// Summary description for Refrigerant.
	/// </summary>
	public class RefrigerantStock
	{
		/// <summary>
		/// Supplies the connection, MakeInsert, logging and row counting used by every method here.
		/// </summary>
		private Database m_database = null;
		// -------------------------------------------------------------------------
		// Constructor
		// -------------------------------------------------------------------------
		public RefrigerantStock( Database db )
		{
			m_database = db;
		}

		// ---------------------------------------------------------------------
		// Get next EntryID
		// ---------------------------------------------------------------------
		public string GetNextEntryID()
		{
			string strID = "0";
			string strSQL = "SELECT EntryID FROM RefrigerantStock";
			// Orders by the ID read as an integer; unlike Measurement, the int() form is used for
			// every database type.
			strSQL += " ORDER BY int(EntryID) DESC";

			try 
			{   
				IDbCommand command = m_database.Connection.CreateCommand();
				command.CommandText = strSQL;
				IDataReader reader = command.ExecuteReader();

				if (reader.Read())
					strID = Convert.ToString( reader.GetValue( 0 ) );

				reader.Close();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
			}

			try 
			{   
				// The highest ID plus one, e.g. 41 gives "42", and an empty table gives "1"; a top
				// value that is not an int is returned as is.
				return Convert.ToString( Convert.ToInt32(strID) + 1 );
			}
			catch
			{
			}
			return strID;
		}

		// ---------------------------------------------------------------------
		// public insert methods
		// ---------------------------------------------------------------------
		public DatabaseError Insert( FieldList fields	)
		{
			string strSQL = m_database.MakeInsert( "RefrigerantStock", fields );
            // The insert SQL is logged with code 9100 before it runs.
            m_database.OnLogMessage(this, new Log.LogEventArgs(Log.LogType.Transfer, 9100, strSQL));
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{
				// SQLite constraint errors return DuplicateKey without a dialog. Exceptions of
				// types other than the three caught below are not handled and reach the caller.
				command.ExecuteNonQuery();
			}
			catch(Mono.Data.Sqlite.SqliteException sqliteE) when (sqliteE.ErrorCode == Mono.Data.Sqlite.SQLiteErrorCode.Constraint) { return DatabaseError.DuplicateKey; }
			catch(System.Data.OleDb.OleDbException e)
			{
				int iCode = 9999;
                try
				{
			        // If the first error's SQLState cannot be parsed, 9999 is kept and the error
			        // is treated as general.
			        iCode = Convert.ToInt32( e.Errors[0].SQLState );
				}
				catch{}

				// Only state 3022 is treated as a duplicate key.
				if( iCode == 3022 )
					return DatabaseError.DuplicateKey;
				else
				{
					m_database.ShowDBError( e );
					return DatabaseError.GeneralError;
				}
			}
            catch (System.Data.SqlClient.SqlException e)
            {
				// Only SQL Server error number 2627 is treated as a duplicate key.
				if( e.Errors[0].Number == 2627 )
					return DatabaseError.DuplicateKey;
				else
				{
					m_database.ShowDBError( e );
					return DatabaseError.GeneralError;
				}
			}
			return DatabaseError.NoError;
		}
		// ---------------------------------------------------------------------
		// is refrigerant stock table empty?
		// ---------------------------------------------------------------------
		public bool IsEmpty()
		{
			// Only an exact count of zero counts as empty.
			return m_database.GetNumberOfRows( "RefrigerantStock" ) == 0;			
		}
	}
}

/*
 * Owns the one connection, either to the SQLite file ComSoft.db3 in a data folder (type JET) or to
 * a SQL Server. On that connection it builds commands, adapters, and insert and delete statements
 * for the table classes. A new local file is created from the embedded schema, and the embedded
 * forms are copied beside it. Dates are kept as yyyy-MM-dd HH:mm:ss text: MakeInsert and
 * ConvertLocalization turn current-culture dates into that form, and ParseDate reads both forms.
 * Errors go to the LogMessage event and a message box, and the SQLite functions int and DATEDIFF
 * let JET-style SQL run on SQLite.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using SydaTia;
using SydaTia.Log;

namespace DalmeRex
{
	/// <summary>
	/// The program's database: a local SQLite file in the data folder (JET) or a SQL Server.
	/// </summary>
	public class Database
	{
		public const string FileName = "ComSoft.db3";
		internal const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		private DbConnection m_connection = null;
		private string m_strDirectory = string.Empty;
		private DatabaseType m_type = DatabaseType.JET;

		public event LogEvent LogMessage;

		public DbConnection Connection { get { return m_connection; } }
		public string Directory { get { return m_strDirectory; } }
		public DatabaseType Type { get { return m_type; } }
		public string CurrentTimestamp { get { return DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture); } }

		/// <summary>
		/// Runs once, before the type is first used, so the functions are registered before any
		/// connection of this class is opened.
		/// </summary>
		static Database()
		{
			SqliteFunction.RegisterFunction(typeof(JetInt));
			SqliteFunction.RegisterFunction(typeof(JetDateDiff));
		}

		// opens the local database in the folder (or beside the given file); a new file gets the schema
		public DatabaseError connectJET(string strPath)
		{
			// A second connectJET while connected is refused, so disconnect must come first;
			// connectSQLServer has no such check.
			if (m_connection != null)
				return DatabaseError.AlreadyConnected;
			// A folder, or a path with no extension, is taken as the folder; otherwise the file's
			// folder is used, e.g. Data\x.db3 gives Data.
			m_strDirectory = System.IO.Directory.Exists(strPath) || Path.GetExtension(strPath).Length == 0 ? strPath : Path.GetDirectoryName(strPath);
			bool bNew = false;
			try
			{
				System.IO.Directory.CreateDirectory(m_strDirectory);
				string strFile = Path.Combine(m_strDirectory, FileName);
				// Checked before opening, since SQLite creates a missing file when it opens it.
				bNew = !File.Exists(strFile);
				m_connection = new FileConnection(Path.GetFullPath(strFile));
				m_connection.Open();
				m_type = DatabaseType.JET;
				if (bNew)
				{
					// The whole schema script runs as one command. Then each resource under
					// DalmeRex.Forms. is written beside the database with that prefix removed from
					// its name, replacing any file of that name.
					using (Stream stream = typeof(Database).Assembly.GetManifestResourceStream("DalmeRex.Schema.sql"))
					using (DbCommand command = CreateDbCommand(new StreamReader(stream).ReadToEnd()))
						command.ExecuteNonQuery();
					// the data-entry forms (D<LCID><id>.xml) beside the database, as the schema's templates in it
					foreach (string strName in typeof(Database).Assembly.GetManifestResourceNames())
						if (strName.StartsWith("DalmeRex.Forms."))
							using (Stream stream = typeof(Database).Assembly.GetManifestResourceStream(strName))
							using (FileStream file = File.Create(Path.Combine(m_strDirectory, strName.Substring("DalmeRex.Forms.".Length))))
								stream.CopyTo(file);
				}
			}
			catch (Exception e)
			{
				// The error is logged with code 9000 and the connection is dropped. A file this
				// call created is deleted, so the next attempt starts again with the schema.
				OnLogMessage(this, new LogEventArgs(LogType.Error, 9000, e.Message));
				if (m_connection != null)
					m_connection.Close();
				m_connection = null;
				if (bNew)
				{
					try { File.Delete(Path.Combine(m_strDirectory, FileName)); }
					catch (Exception) { }
				}
				return DatabaseError.CannotOpen;
			}
			return DatabaseError.NoError;
		}

		public DatabaseError connectSQLServer(string strConnection, string strDirectory)
		{
			// Failures to open are not caught here, so their exceptions reach the caller.
			m_strDirectory = strDirectory;
			m_connection = new SqlConnection(strConnection);
			m_connection.Open();
			m_type = DatabaseType.SQLServer;
			return DatabaseError.NoError;
		}

		public void disconnect()
		{
			if (m_connection != null)
				m_connection.Close();
			m_connection = null;
		}

		public DbCommand CreateDbCommand(string strSQL)
		{
			// Needs a connection; before a connect call, m_connection is null.
			DbCommand command = m_connection.CreateCommand();
			command.CommandText = strSQL;
			return command;
		}

		public DbDataAdapter CreateDbDataAdapter()
		{
			if (m_type == DatabaseType.SQLServer)
				return new SqlDataAdapter();
			return new SqliteDataAdapter();
		}

		public DataSet FillDataSet(string strSQL)
		{
			DataSet data = new DataSet();
			// The adapter class follows the connection type.
			DbDataAdapter adapter = CreateDbDataAdapter();
			adapter.SelectCommand = CreateDbCommand(strSQL);
			try
			{
				adapter.Fill(data);
			}
			catch (DbException e)
			{
				// After the message, the DataSet is returned without tables.
				ShowDBError(e);
			}
			return data;
		}

		// all rows of a table whose fields match the given values (empty = any), ordered by the fields
		public DataSet FillDataSet(string strTable, FieldList fields, bool bExact, bool bAny)
		{
			string strWhere = string.Empty;
			string strOrder = string.Empty;
			for (int i = 0; i < fields.Count; i++)
			{
				string strName = fields.GetFieldName(i);
				// Every field orders the result, even those with empty values, which add no
				// condition.
				strOrder += (strOrder.Length > 0 ? ", " : " ORDER BY ") + strName;
				if (fields.GetField(i).Length == 0)
					continue;
				string strValue = fields.GetField(i).Replace("'", "''");
				// bAny joins the conditions with OR, otherwise AND; bExact compares with =,
				// otherwise with LIKE '%value%'. Example: Name 'Ab' and an empty City with bExact
				// false give WHERE Name LIKE '%Ab%' ORDER BY Name, City.
				strWhere += (strWhere.Length > 0 ? (bAny ? " OR " : " AND ") : " WHERE ") + strName
					+ (bExact ? " = '" + strValue + "'" : " LIKE '%" + strValue + "%'");
			}
			return FillDataSet("SELECT * FROM " + strTable + strWhere + strOrder);
		}

		// the current row as fields; dates in the invariant or the current culture's format
		public FieldList FillFromDataReader(DbDataReader reader, bool bInvariant)
		{
			FieldList fields = new FieldList();
			IFormatProvider format = bInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
			for (int i = 0; i < reader.FieldCount; i++)
			{
				object value;
				try
				{
					// A value the provider cannot convert, such as date text it cannot read, is
					// taken as the raw string instead.
					value = reader.GetValue(i);
				}
				catch (FormatException)
				{
					value = reader.GetString(i);
				}
				// Dates and other formattable values use the chosen culture; DBNull becomes an
				// empty string.
				if (value is DateTime)
					fields.AddField(reader.GetName(i), ((DateTime)value).ToString("G", format));
				else if (value is IFormattable)
					fields.AddField(reader.GetName(i), ((IFormattable)value).ToString(null, format));
				else
					fields.AddField(reader.GetName(i), value == DBNull.Value ? string.Empty : value);
			}
			return fields;
		}

		// the DATETIME columns of the table
		internal System.Collections.Generic.HashSet<string> DateColumns(string strTable)
		{
			System.Collections.Generic.HashSet<string> columns = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
			// Reads the declared type names of an empty result, so no rows are loaded.
			using (DbDataReader reader = CreateDbCommand("SELECT * FROM " + strTable + " WHERE 1 = 0").ExecuteReader())
				for (int i = 0; i < reader.FieldCount; i++)
					if (reader.GetDataTypeName(i).Equals("DATETIME", StringComparison.OrdinalIgnoreCase))
						columns.Add(reader.GetName(i));
			return columns;
		}

		// a date given in the current culture's format as the database keeps it (others as they are)
		internal static string DateValue(string strValue)
		{
			DateTime date;
			// Text that is not a date in the current culture, such as an empty string, is kept
			// unchanged.
			return DateTime.TryParse(strValue, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) ? date.ToString(DateFormat, CultureInfo.InvariantCulture) : strValue;
		}

		public string MakeInsert(string strTable, FieldList fields)
		{
			System.Collections.Generic.HashSet<string> dates = DateColumns(strTable);
			string strNames = string.Empty;
			string strValues = string.Empty;
			for (int i = 0; i < fields.Count; i++)
			{
				if (i > 0)
				{
					strNames += ", ";
					strValues += ", ";
				}
				strNames += "[" + fields.GetFieldName(i) + "]";
				// Names are bracketed and values quoted with doubled apostrophes; date columns are
				// converted before quoting.
				strValues += "'" + (dates.Contains(fields.GetFieldName(i)) ? DateValue(fields.GetField(i)) : fields.GetField(i)).Replace("'", "''") + "'";
			}
			return "INSERT INTO " + strTable + " (" + strNames + ") VALUES (" + strValues + ")";
		}

		public DatabaseError Delete(string strTable, string strKey, string strValue)
		{
			string strSQL = "DELETE FROM " + strTable + " WHERE " + strKey + " = '" + strValue.Replace("'", "''") + "'";
			// The statement is logged with code 9102 before it runs.
			OnLogMessage(this, new LogEventArgs(LogType.Transfer, 9102, strSQL));
			try
			{
				CreateDbCommand(strSQL).ExecuteNonQuery();
				// The deletion is recorded in DeletedID with table, key and time, even when no row
				// matched; if the DELETE fails, nothing is recorded.
				CreateDbCommand("INSERT INTO DeletedID (TableName, DeletedKey, DeleteTime) VALUES ('" + strTable + "', '"
					+ strValue.Replace("'", "''") + "', '" + CurrentTimestamp + "')").ExecuteNonQuery();
			}
			catch (DbException e)
			{
				ShowDBError(e);
				return DatabaseError.GeneralError;
			}
			return DatabaseError.NoError;
		}

		public int GetNumberOfRows(string strTable)
		{
			try
			{
				// An error gives 0, the same as an empty table.
				return Convert.ToInt32(CreateDbCommand("SELECT COUNT(*) FROM " + strTable).ExecuteScalar());
			}
			catch (DbException e)
			{
				ShowDBError(e);
				return 0;
			}
		}

		// date fields given in the culture (null = current) are turned into the database's format
		public void ConvertLocalization(FieldList fields, CultureInfo culture, params string[] astrDateFields)
		{
			foreach (string strName in astrDateFields)
			{
				DateTime date;
				// Fields that are absent, or not parsable in the culture, stay as they are.
				if (fields.IsAvailable(strName) && DateTime.TryParse(fields.GetField(strName), culture ?? CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
					fields.SetField(strName, date.ToString(DateFormat, CultureInfo.InvariantCulture));
			}
		}

		public void ShowDBError(DbException e)
		{
			OnLogMessage(this, new LogEventArgs(LogType.Error, e.ErrorCode, e.Message));
			// The message box waits until the user closes it.
			MessageBox.Show(e.Message, "Database", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public void OnLogMessage(object sender, LogEventArgs e)
		{
			if (LogMessage != null)
				LogMessage(sender, e);
		}

		internal static DateTime ParseDate(object value)
		{
			if (value is DateTime)
				return (DateTime)value;
			DateTime date;
			string strDate = Convert.ToString(value, CultureInfo.InvariantCulture);
			// The stored format is tried first; anything else is parsed in the current culture and
			// throws if that fails too.
			if (DateTime.TryParseExact(strDate, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return date;
			return DateTime.Parse(strDate, CultureInfo.CurrentCulture);
		}

		// the local database file; its DataSource is the file's full path (as with JET)
		private class FileConnection : DbConnection
		{
			private readonly SqliteConnection m_sqlite;
			private readonly string m_strFile;

			public FileConnection(string strFile)
			{
				m_strFile = strFile;
				m_sqlite = new SqliteConnection("Data Source=" + strFile);
			}

			public override string ConnectionString { get { return m_sqlite.ConnectionString; } set { m_sqlite.ConnectionString = value; } }
			public override string Database { get { return m_sqlite.Database; } }
			/// <summary>
			/// Returns the path given to the constructor, not the provider's own value.
			/// </summary>
			public override string DataSource { get { return m_strFile; } }
			public override string ServerVersion { get { return m_sqlite.ServerVersion; } }
			public override ConnectionState State { get { return m_sqlite.State; } }
			public override void ChangeDatabase(string strDatabase) { m_sqlite.ChangeDatabase(strDatabase); }
			public override void Open() { m_sqlite.Open(); }
			public override void Close() { m_sqlite.Close(); }
			protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return m_sqlite.BeginTransaction(isolationLevel); }
			protected override DbCommand CreateDbCommand() { return m_sqlite.CreateCommand(); }
		}

		// JET's int(x)
		[SqliteFunction(Name = "int", Arguments = 1, FuncType = FunctionType.Scalar)]
		private class JetInt : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				double dValue;
				// Floors rather than truncates: 2.7 gives 2 and -2.5 gives -3; text that is not a
				// number gives 0.
				return double.TryParse(Convert.ToString(args[0], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue) ? (object)(long)Math.Floor(dValue) : 0L;
			}
		}

		// JET's DATEDIFF(interval, date1, date2) for the intervals 'd' (days) and 's' (seconds)
		[SqliteFunction(Name = "DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
		private class JetDateDiff : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				// A NULL date on either side gives NULL.
				if (args[1] == null || args[1] == DBNull.Value || args[2] == null || args[2] == DBNull.Value)
					return DBNull.Value;
				DateTime date1 = ParseDate(args[1]);
				DateTime date2 = ParseDate(args[2]);
				// 'd' counts the midnights between the two dates, so 23:59 to 00:01 the next day
				// gives 1. Any other interval gives whole seconds, truncated.
				if (Convert.ToString(args[0]) == "d")
					return (long)(date2.Date - date1.Date).TotalDays;
				return (long)(date2 - date1).TotalSeconds;
			}
		}
	}
}

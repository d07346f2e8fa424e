/*
 * Reads and writes rows of the Task table through a shared Database object, whose connection, SQL
 * helpers and error display every method uses. Lookups walk each row's columns by name, so column
 * order does not matter and NULL columns keep their empty or sentinel defaults. GetTaskList and
 * FillTaskItems filter by whole days relative to today, and FillTaskItems then runs extra lookups
 * per item to build scheduler descriptions. Updates add only the fields present in the FieldList
 * and always stamp LastChange; failures are shown through the Database object, returned as error
 * values or swallowed, depending on the method.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows.Forms;
using SydaTia;
using SydaTia.Log;
using Obbera.UI.Scheduling;				// needed for scheduler

namespace DalmeRex
{
	public class Task {
		// members
		private Database m_database;
		
		public Task(Database db)
		{
			m_database = db;
		}
		
		// adds a parameter to a command, null values are passed as empty string
		private void AddParameter(DbCommand cmd, string strName, string strValue)
		{
			DbParameter param = cmd.CreateParameter();
			param.ParameterName = strName;
			// A null value becomes an empty string; otherwise, if the name without its leading '@'
			// is one of the Task table's date columns, the value goes through Database.DateValue,
			// e.g. "@StartTime" is converted but "@Employee1" is passed as is.
			param.Value = (strValue != null) ? (m_database.DateColumns("Task").Contains(strName.TrimStart('@')) ? Database.DateValue(strValue) : strValue) : string.Empty;
			cmd.Parameters.Add(param);
		}
		
		public FieldList GetEmployees()
		{
			FieldList fields = new FieldList();
			string strSQL = "SELECT * FROM EMPLOYEE ORDER BY LastName";
			DbCommand cmd = m_database.Connection.CreateCommand();
			cmd.CommandText = strSQL;
			try {
				DbDataReader dr = cmd.ExecuteReader();
				while(dr.Read()) {
					string strEmpID = string.Empty;
					string strName = string.Empty;
					string strFirst = string.Empty;
					for(int i=0; i < dr.FieldCount; i++) {
						if(!dr.IsDBNull(i)) {
							if(dr.GetName(i).Equals("EmployeeID")) {
								strEmpID = dr.GetString(i);
							}
							if(dr.GetName(i).Equals("FirstName")) {
								strFirst = dr.GetString(i);
							}
							if(dr.GetName(i).Equals("LastName")) {
								strName = dr.GetString(i);
							}
						}
					}
					// Display name is "LastName, FirstName", or just the last name when the first
					// name is empty or NULL; the entry is keyed by EmployeeID.
					if(strFirst.Length > 0) {
						strName = strName + ", " + strFirst;						
					}
					fields.AddField(strEmpID, strName);
				}
				dr.Close();
			} catch(DbException dbe) {
				m_database.ShowDBError(dbe);
			}
			return fields;
		}
		
		// returns next free TaskID in GUI sense: highest TaskID incremented
		public string GetNextTaskID()
		{
			string strTaskID = "0";
			// The numeric cast makes "10" sort above "9", so the first row read holds the highest
			// ID.
			string strSQL = "SELECT TaskID FROM TASK ORDER BY int(TaskID) DESC";
			try {
				DbCommand cmd = m_database.Connection.CreateCommand();
				cmd.CommandText = strSQL;
				DbDataReader dr = cmd.ExecuteReader();
				if(dr.Read()) {
					strTaskID = dr.GetString(0);
				}
				dr.Close();
			} catch(DbException dbe) {
				m_database.ShowDBError(dbe);
			}
			try {
				// With no rows the start value "0" yields "1"; if the stored ID is not an integer
				// the conversion throws and that ID is returned unchanged.
				return Convert.ToString(Convert.ToInt32(strTaskID) + 1);
			} catch {}
			return strTaskID;
		}

		// Add Task to database with FieldList
		public DatabaseError Insert(FieldList fields)
		{
			string strSQL = m_database.MakeInsert("Task", fields);

			m_database.OnLogMessage(
				this, new LogEventArgs(LogType.Message, 9100, strSQL));
			DbCommand cmd = m_database.Connection.CreateCommand();
			cmd.CommandText = strSQL;
			try {
				cmd.ExecuteNonQuery();
			} catch(Mono.Data.Sqlite.SqliteException sqliteE) when (sqliteE.ErrorCode == Mono.Data.Sqlite.SQLiteErrorCode.Constraint) {
				return DatabaseError.DuplicateKey;
			} catch(System.Data.OleDb.OleDbException oleDBe) {
				int iErrCode = 9999;
				try {
					iErrCode = Convert.ToInt32(oleDBe.Errors[0].SQLState);
				} catch {}				
				if(iErrCode == 3022) {
					return DatabaseError.DuplicateKey;
				}
				m_database.ShowDBError(oleDBe);
				return DatabaseError.GeneralError;
			} catch(System.Data.SqlClient.SqlException sqlDBe) {
				if(sqlDBe.Errors[0].Number == 2627) {
					return DatabaseError.DuplicateKey;
				}				
				m_database.ShowDBError(sqlDBe);
				return DatabaseError.GeneralError;
			}
			return DatabaseError.NoError;
		}
		
		// fills the taskItems for the scheduler
		public void FillTaskItems(TTaskItems taskItems,
			DateTime dateFirst, DateTime dateLast)
		{
			DateTime dateFirstOnly = dateFirst.Date;
			// Offsets are whole days from today, e.g. today the 10th and dateFirst the 8th gives
			// -2; the query then keeps tasks ending no earlier than that day and starting no later
			// than dateLast's offset, so any task overlapping the range is returned.
			TimeSpan tsFirstDay  = dateFirstOnly - DateTime.Today.Date;
			TimeSpan tsLastDay   = dateLast.Date - DateTime.Today.Date;
			string strSQL = "SELECT SystemID, "
				+ "Employee1, "
				+ "Employee2, "
				+ "Employee3, "
				+ "Employee4, "
				+ "StartTime, "
				+ "EndTime FROM "
				+ "Task WHERE "
				+ "DATEDIFF( 'd', Date(), EndTime"
					+ " ) >= " + tsFirstDay.Days.ToString() + " AND "
				+ "DATEDIFF( 'd', Date(), StartTime"
					+ " ) <= " + tsLastDay.Days.ToString()
				+ " ORDER BY StartTime";
			try {
				DbCommand cmd = m_database.Connection.CreateCommand();
				cmd.CommandText = strSQL;
				DbDataReader dr = cmd.ExecuteReader();
				while(dr.Read()) {
					DateTime dateStart = DateTime.MinValue;
					DateTime dateEnd   = DateTime.MaxValue;
					string strSystemID = string.Empty;
					string strEmployee1 = string.Empty;
					string strEmployee2 = string.Empty;
					string strEmployee3 = string.Empty;
					string strEmployee4 = string.Empty;

					for(int i = 0; i < dr.FieldCount; i++) {
						if(!dr.IsDBNull(i)) {
							if(dr.GetName(i).Equals("SystemID")) {
								strSystemID = dr.GetString(i);
							}
							if(dr.GetName(i).Equals("Employee1")) {
								strEmployee1 = dr.GetString(i);
							}
							if(dr.GetName(i).Equals("Employee2")) {
								strEmployee2 = dr.GetString(i);
							}
							if(dr.GetName(i).Equals("Employee3")) {
								strEmployee3 = dr.GetString(i);
							}
							if(dr.GetName(i).Equals("Employee4")) {
								strEmployee4 = dr.GetString(i);
							}
							if(dr.GetName(i).Equals("StartTime")) {
								dateStart = dr.GetDateTime(i);
							}
							if(dr.GetName(i).Equals("EndTime")) {
								dateEnd = dr.GetDateTime(i);
							}
						}
					}

					// as long as no real parse methode for string
					if(dateStart.Year > 1900 && dateEnd.Year > 1900) {
						// One scheduler item is added per non-empty employee slot, so a task with
						// three employees shows up three times with the same SystemID and times.
						if(strEmployee1.Length > 0) {
							taskItems.Add(strSystemID, dateStart, dateEnd, strEmployee1);
						}
						if(strEmployee2.Length > 0) {
							taskItems.Add(strSystemID, dateStart, dateEnd, strEmployee2);
						}
						if(strEmployee3.Length > 0) {
							taskItems.Add(strSystemID, dateStart, dateEnd, strEmployee3);
						}
						if(strEmployee4.Length > 0) {
							taskItems.Add(strSystemID, dateStart, dateEnd, strEmployee4);
						}
					}
				}
				// The reader is closed before the per-item lookups below run their own commands on
				// the same connection.
				dr.Close();
				// generate descriptions of tasks
				// 1. lookup system
				// 2. lookup customer
				foreach(TTaskItem taskItem in taskItems) {
					string strCustomer  = string.Empty;
					string strFirstName = string.Empty;
					string strStreet    = string.Empty;
					string strCustomerID = string.Empty;
					string strCity      = string.Empty;				
					
					strSQL = "SELECT CustomerID, "
						+ "Street, "
						+ "City"
						+ " FROM SYSTEM where "
						+ "SystemID = @SystemID";
					DbCommand command   = m_database.Connection.CreateCommand();
					command.CommandText = strSQL;
					AddParameter(command, "@SystemID", taskItem.SystemID);
					DbDataReader drSys  = command.ExecuteReader();
					if(drSys.Read()) {
						for(int i = 0; i < drSys.FieldCount; i++) {
							if(!drSys.IsDBNull(i)) {
								if(drSys.GetName(i).Equals("CustomerID")) {
									strCustomerID = drSys.GetString(i);
								}
								if(drSys.GetName(i).Equals("Street")) {
									strStreet = drSys.GetString(i);
								}
								if(drSys.GetName(i).Equals("City")) {
									strCity = drSys.GetString(i);
								}
							}
						}
					}
					drSys.Close();
					
					strSQL = "SELECT LastName, "
						+ "FirstName"
						+ " FROM CUSTOMER where "
						+ "CustomerID = @CustomerID";				
					DbCommand com = m_database.Connection.CreateCommand();
					com.CommandText = strSQL;
					AddParameter(com, "@CustomerID", strCustomerID);
					DbDataReader drCust = com.ExecuteReader();
					if(drCust.Read()) {
						for(int i = 0; i < drCust.FieldCount; i++) {
							if(!drCust.IsDBNull(i)) {
								if(drCust.GetName(i).Equals("LastName")) {
									strCustomer = drCust.GetString(i);
								}
								if(drCust.GetName(i).Equals("FirstName")) {
									strFirstName = drCust.GetString(i);
								}
							}
						}
					}
					drCust.Close();
					
					if(strFirstName.Length > 0) {
						strCustomer = strCustomer + ", " + strFirstName;
					}				
					// Description has three lines, e.g. "Smith, Anna", the street, then the city.
					taskItem.Description = strCustomer + System.Environment.NewLine + strStreet + System.Environment.NewLine + strCity;			
				}
			} catch(DbException dbe) {
				m_database.ShowDBError(dbe);
			}
		}
		
		// delete task with given TaskID
		public bool Delete(string strTaskID)
		{
			// The Database helper's result is treated as success only when it is 0.
			if(m_database.Delete("Task", "TaskID", strTaskID) != 0) {
				return false;
			}
			return true;
		}
		
		// reads a list of tasks from dateStart to DateEnd for strEmployee
		public FieldList[] GetTaskList(DateTime dateStart, DateTime dateEnd,
			string strEmployee, bool bInvariant)
		{
			DateTime dateStartOnly 	    = dateStart.Date;
			TimeSpan tsStartDay         = dateStartOnly - DateTime.Today.Date;
			TimeSpan tsEndDay           = dateEnd.Date - DateTime.Today.Date;
			
			// The count uses the same filter and joins as the main query below so the array can be
			// sized first; the employee is bound four times, once per placeholder.
			string strSQLCount =
				"SELECT COUNT(*) FROM Task, System, Customer WHERE "
				+"( Task.Employee1 = @Employee1 OR "
				+      "Task.Employee2 = @Employee2 OR "
				+      "Task.Employee3 = @Employee3 OR "
				+      "Task.Employee4 = @Employee4) "
				+"AND DATEDIFF( 'd', Date(), Task.EndTime ) >= "
				+      tsStartDay.Days.ToString() + " AND "
				+      "DATEDIFF( 'd', Date(), Task.StartTime ) <= "
				+      tsEndDay.Days.ToString()
				+" AND Task.SystemID = System.SystemID"
				+" AND System.CustomerID = Customer.CustomerID";
			int iNoRecords = 0;
			// get the number of records
			try {
				DbCommand cmd = m_database.Connection.CreateCommand();
				cmd.CommandText = strSQLCount;
				AddParameter(cmd, "@Employee1", strEmployee);
				AddParameter(cmd, "@Employee2", strEmployee);
				AddParameter(cmd, "@Employee3", strEmployee);
				AddParameter(cmd, "@Employee4", strEmployee);
				iNoRecords = Convert.ToInt32(cmd.ExecuteScalar());
			} catch(DbException dbe) {
				m_database.ShowDBError(dbe);
				// Returns null on a database error, unlike the other readers here, which return
				// empty results.
				return null;
			}
			
			FieldList[] taskList = new FieldList[iNoRecords];
			
			string strSQL =
				"SELECT * FROM Task, System, Customer"+
				" WHERE "
				+"( Task.Employee1 = @Employee1 OR "
				+      "Task.Employee2 = @Employee2 OR "
				+      "Task.Employee3 = @Employee3 OR "
				+      "Task.Employee4 = @Employee4) "
				+"AND DATEDIFF( 'd', Date(), Task.EndTime ) >= "
				+      tsStartDay.Days.ToString() + " AND "
				+      "DATEDIFF( 'd', Date(), Task.StartTime ) <= "
				+      tsEndDay.Days.ToString()
				+" AND Task.SystemID = "
				+        "System.SystemID"
				+" AND System.CustomerID = "
				+        "Customer.CustomerID"
				+" ORDER BY Task.StartTime";				
			int i = 0;
			try {
				DbCommand cmd = m_database.Connection.CreateCommand();
				cmd.CommandText = strSQL;
				AddParameter(cmd, "@Employee1", strEmployee);
				AddParameter(cmd, "@Employee2", strEmployee);
				AddParameter(cmd, "@Employee3", strEmployee);
				AddParameter(cmd, "@Employee4", strEmployee);
				DbDataReader dr = cmd.ExecuteReader();
				// The count limit stops rows added between the two queries from overrunning the
				// array; if fewer rows arrive, the remaining entries stay null.
				while(dr.Read() && i < iNoRecords) {
					taskList[i] = OptimizeTaskList(m_database.FillFromDataReader(dr, bInvariant));
					i++;
				}
				dr.Close();
			} catch(DbException dbe) {
				m_database.ShowDBError(dbe);
				return null;
			}
			return taskList;
		}
		
		/// <summary>
		/// Converts one joined row into display fields: drops change-tracking columns, reformats
		/// dates, removes the dots from table-qualified names (e.g. "Customer.City" becomes
		/// "CustomerCity") and adds combined ZIP/city and customer name fields.
		/// </summary>
		private FieldList OptimizeTaskList(FieldList taskList)
		{
			// erase DB-indexes from fieldnames and add additional fields
			FieldList fields = new FieldList();
			
			for(int i = 0; i < taskList.Count; i++) {
				string strName  = taskList.GetFieldName(i);
				string strValue = taskList.GetField(i);
				// don't take certain fields
				if(strName.IndexOf("LastChange") < 0
				   && strName.IndexOf("ReplikID") < 0) {
					// convert date fields
					if(strName.Equals("StartTime") || strName.Equals("EndTime")) {
						// StartTime and EndTime must hold text DateTime.Parse accepts, as it
						// throws otherwise; "g" gives the short date plus short time of the
						// current culture.
						DateTime dt = DateTime.Parse(strValue);
						strValue = dt.ToString("g");
					}
					if(strName.Equals("InstallDate")
					   || strName.Equals("LastMaintenance")
					   || strName.Equals("NextMaintenance")) {
						// These maintenance dates must also parse and are reduced to the short
						// date pattern.
						strValue = DateTime.Parse(strValue).ToString("d");
					}
					fields.AddField(strName.Replace(".", ""), strValue);
				}
			}
			// Uses the qualified source names because both Customer and System rows carry ZIPCode
			// and City.
			fields.AddField("CustomerZIPCity",
				taskList.GetField("Customer.ZIPCode") + " " + taskList.GetField("Customer.City"));
			fields.AddField("SystemZIPCity",
				taskList.GetField("System.ZIPCode") + " " + taskList.GetField("System.City"));

			// compile customer name
			string strFirstName = taskList.GetField("FirstName");
			string strCustomer  = taskList.GetField("LastName");
			if(strFirstName.Length > 0) {
				// Here the order is "FirstName LastName", not the "LastName, FirstName" form used
				// for employee and scheduler names.
				strCustomer = strFirstName + " " + strCustomer;
			}
			fields.AddField("CustomerName", strCustomer);
			return fields;			
		}		
		
		// determines all details for a task
		public FieldList GetTaskDetails(string strTaskID, bool bInvariant)
		{
			// Returns an empty FieldList when no task has this ID or when the query fails.
			FieldList fields = new FieldList();
			string strSQL = "SELECT * FROM TASK WHERE "
				+ "TaskID = @TaskID";
			DbCommand cmd = m_database.Connection.CreateCommand();
			cmd.CommandText = strSQL;
			AddParameter(cmd, "@TaskID", strTaskID);
			try {
				DbDataReader dr = cmd.ExecuteReader();
				if(dr.Read()) {
					fields = m_database.FillFromDataReader(dr, bInvariant);
					dr.Close();
					return fields;
				}
				dr.Close();
				return fields;
			} catch(DbException dbe) {
				m_database.ShowDBError(dbe);
			}
			return fields;
		}
		
		public bool IsTaskIDUsed(string strTaskID)
		{
			string strSQL = "SELECT COUNT(*) FROM TASK WHERE TaskID = @TaskID";
			try {
				DbCommand cmd = m_database.Connection.CreateCommand();
				cmd.CommandText = strSQL;
				AddParameter(cmd, "@TaskID", strTaskID);
				int iCount = Convert.ToInt32(cmd.ExecuteScalar());
				// Only a count of exactly 1 counts as used; zero, several matches or any exception
				// give false.
				if(iCount == 1) {
					return true;
				}
			} catch {}
			return false;
		}
		
		public DateTime GetLastChange(string strTaskID)
		{
			// MinValue is returned when the task does not exist, LastChange is NULL or any error
			// occurs.
			DateTime dateLastChange = DateTime.MinValue;
			try {
				DbCommand cmd = m_database.Connection.CreateCommand();
				cmd.CommandText = "SELECT LastChange FROM TASK WHERE TaskID = @TaskID";
				AddParameter(cmd, "@TaskID", strTaskID);
				DbDataReader dr = cmd.ExecuteReader();
				if(dr.Read()) {
					dateLastChange = dr.GetDateTime(0);
				}
				dr.Close();
			} catch {}
			return dateLastChange;
		}
		
		private string BuildUpdate(string strUpdate, FieldList fields, string strField)
		{
			if(fields.IsAvailable(strField)) {
				// Writes the value inline with single quotes doubled, e.g. O'Neil becomes
				// 'O''Neil'; a field missing from the list adds nothing, so its column keeps its
				// current value.
				strUpdate = strUpdate + strField + " = '" + fields.GetField(strField).Replace("'", "''") + "', ";
			}
			return strUpdate;
		}
		
		private string BuildUpdate(string strUpdate, FieldList fields, string strField, string strDefault)
		{
			if(fields.IsAvailable(strField)) {
				string strField2 = fields.GetField(strField);
				// An empty value is replaced by the default before quoting, e.g. an empty Price is
				// written as '0'.
				if(strField2.Length == 0) {
					strField2 = strDefault;
				}
				strUpdate = strUpdate + strField + " = '" + strField2.Replace("'", "''") + "', ";
			}
			return strUpdate;
		}
		
		// appends "field = @field, " and binds the field value as parameter
		private string BuildUpdate(DbCommand cmd, string strUpdate, FieldList fields, string strField)
		{
			if(fields.IsAvailable(strField)) {
				// Every fragment ends in ", " so the caller can append a final assignment without
				// trimming a trailing comma.
				strUpdate = strUpdate + strField + " = @" + strField + ", ";
				AddParameter(cmd, "@" + strField, fields.GetField(strField));
			}
			return strUpdate;
		}
		
		private string BuildUpdate(DbCommand cmd, string strUpdate, FieldList fields, string strField, string strDefault)
		{
			if(fields.IsAvailable(strField)) {
				string strField2 = fields.GetField(strField);
				// As with the inline overload, an empty value is replaced by strDefault, but here
				// the result is bound as a parameter.
				if(strField2.Length == 0) {
					strField2 = strDefault;
				}
				strUpdate = strUpdate + strField + " = @" + strField + ", ";
				AddParameter(cmd, "@" + strField, strField2);
			}
			return strUpdate;
		}

		// update an existing task in database		
		public bool Update(FieldList fields)
		{
			// Today at midnight, not the current time, fills empty time fields below.
			string strNow = DateTime.Today.ToString();
			DbCommand cmd = m_database.Connection.CreateCommand();
			string strUpdate = "UPDATE Task SET ";
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "SystemID");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Employee1");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Employee2");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Employee3");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Employee4");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Instrument1");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Instrument2");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Instrument3");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Instrument4");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "InitialTime",	strNow);
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "StartTime",	strNow);
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "EndTime", 	strNow);
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "TimeBefore", 	"0");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "TimeAfter", 	"0");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Price", 	"0");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Description");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "TaskType",	"0");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "TaskState",	"0");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Rapport");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Special01");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Special02");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Special03");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Remark");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "StartExecution",	strNow);
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "EndExecution",	strNow);
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "Signature");
			strUpdate = this.BuildUpdate(cmd, strUpdate, fields, "TaskZone");
			// LastChange is always set and closes the list of SET fields; its value is written
			// into the text, while @TaskID is bound after the field parameters, matching its place
			// at the end of the statement.
			strUpdate = strUpdate + "LastChange = '"
				+ m_database.CurrentTimestamp
				+ "' WHERE TaskID = @TaskID";
			m_database.OnLogMessage(this, new LogEventArgs(LogType.Message, 9101, strUpdate));
			cmd.CommandText = strUpdate;
			// If the list has no TaskID, the parameter value comes from
			// FieldList.GetField("TaskID").
			AddParameter(cmd, "@TaskID", fields.GetField("TaskID"));
			try {
				cmd.ExecuteNonQuery();
				return true;
			} catch {}
			return false;
		}
	}
}

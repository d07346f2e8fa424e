/*
 * Stores and loads logo bitmaps and manages measurement records, each made of a row in the
 * Measurement table plus an XML protocol file in the database directory. Logo keeps a user bitmap
 * as a hex string under the config key "Logo.Bitmap" and falls back to ObberaLogo whenever none is
 * stored or it cannot be read. Measurement links the row and the file through an MD5 signature of
 * the protocol text, kept in the Signature column. Insert uses that signature to detect
 * duplicates, and GetMeasurementDetails uses it to check the file on read. SQL is built as text,
 * with SqlText doubling quotes in string literals and SqlNumber normalizing numeric literals. Most
 * database errors are passed to m_database.ShowDBError and reported as DatabaseError codes, null
 * or empty values.
 */
using System;
using System.Data;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using System.Resources;
using System.Collections;
using System.Windows.Forms;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Imaging; // Imaging

using SydaTia;
using Log = SydaTia.Log;

namespace DalmeRex
{
	/// <summary>
	/// Summary description for Logo.
	/// </summary>
	public partial class Logo
	{
		/// <summary>
		/// The database is kept only so UserLogo can create a Config on it when reading or writing
		/// the stored bitmap.
		/// </summary>
		public Logo(Database database)
		{
			m_database = database;
		}

		public static Bitmap ObberaLogo
		{
			get
			{  
				// Every two hex characters become one byte, so "1F0A" yields the two bytes 0x1F
				// and 0x0A; integer division drops an odd trailing character.
				int iLength = m_strObberaLogo.Length/2;
				byte[] aBinary = new byte[iLength];          	
				for( int i=0; i<iLength; i++ )
				{
					string strHex = m_strObberaLogo.Substring( 2*i, 2 );
					aBinary[i] = byte.Parse( strHex, System.Globalization.NumberStyles.HexNumber );
				}
				// The bytes must form a complete image file that Bitmap can decode; each get
				// decodes the string again and returns a new Bitmap.
				MemoryStream input = new MemoryStream( aBinary );
				return new Bitmap(input);
			}
		}

		public Bitmap UserLogo
		{
			get 
			{
                try
                {
                    Config config = new Config(m_database);
                    // Reads the same key the setter writes; the empty-string default marks "no
                    // user logo stored".
                    String strBitmap = config.getValueLong("Logo.Bitmap", String.Empty);

                    if (strBitmap.Length == 0)
                        return ObberaLogo;

                    // Same two-characters-per-byte decoding as ObberaLogo.
                    int iLength = strBitmap.Length / 2;
                    byte[] aBinary = new byte[iLength];
                    for (int i = 0; i < iLength; i++)
                    {
                        string strHex = strBitmap.Substring(2 * i, 2);
                        aBinary[i] = byte.Parse(strHex, System.Globalization.NumberStyles.HexNumber);
                    }
                    MemoryStream input = new MemoryStream(aBinary);
                    return new Bitmap(input);
                }
                catch
                {
                    // Any failure falls back to the built-in logo instead of reaching the caller,
                    // whether reading the config, parsing hex or decoding the image.
                    return ObberaLogo;
                }
			}

			set
			{
				// The image is saved in BMP format to a fixed temp path to get its bytes; each set
				// overwrites that file.
				String strTempFile = Path.Combine(Path.GetTempPath(), "UserLogo.bmp");
				value.Save(strTempFile, ImageFormat.Bmp);

				StringBuilder output = new StringBuilder();
				using (BinaryReader reader = new BinaryReader(File.Open(strTempFile, FileMode.Open)))
				{
					// Bytes are read until ReadByte throws at end of stream, which ends the loop.
					// Each byte becomes two uppercase hex digits, so 0x0A is appended as "0A" and
					// the string is twice the file length.
					while(true) 
					{ 
						try
						{
							byte bData = reader.ReadByte();
							output.Append(String.Format("{0:X02}", bData));
						}
						catch
						{
							break;
						}
					}

				}
				Config config = new Config(m_database);
				// The hex text stored here is exactly what the getter decodes back into a Bitmap.
				config.setValueLong("Logo.Bitmap", output.ToString());
			}  
		}
	}

	/// <summary>
	/// Summary description for Measurement.
	/// </summary>
	public class Measurement
	{
		// ---------------------------------------------------------------------
		// private get helper methods
		// ---------------------------------------------------------------------
	#region Private Methods

		private string GetXMLFile( string strMeasurementID )
		{
			// The path is the database directory plus "M" plus the ID plus ".XML". An ID that
			// Convert.ToInt32 accepts is padded to eight characters, so "42" becomes
			// M00000042.XML. A non-numeric or out-of-range ID such as "A7" throws there and is
			// used as is, giving MA7.XML.
			string strFile = m_database.Directory + Path.DirectorySeparatorChar + "M";
			try
			{
				Convert.ToInt32( strMeasurementID );
				strFile += strMeasurementID.PadLeft( 8, '0' ) + ".XML";
			}
			catch
				{
					strFile += strMeasurementID + ".XML";
				}
			return strFile;
		}

		// -------------------------------------------------------------------------
		// Check Protocol Signature
		// -------------------------------------------------------------------------
		private string GetSignature( string strProtocol ) 
		{
			// Each character becomes one byte. Convert.ToByte throws for code points above 255,
			// and the fallback then keeps the low eight bits, so U+20AC (8364) becomes 8364 % 256
			// = 172.
			byte[] aData = new byte[ strProtocol.Length ];
			for( int i=0; i<strProtocol.Length; i++ )
			{
				try 
				{
					aData[i] = Convert.ToByte(strProtocol[i]); 
				}
				catch
				{
					aData[i] = (byte) (Convert.ToInt32(strProtocol[i])%256);
				}
			}
			System.Security.Cryptography.MD5CryptoServiceProvider myMD5CryptoServiceProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();  
			// MD5 yields 16 bytes regardless of input length, including an empty protocol.
			byte[] aHash = myMD5CryptoServiceProvider.ComputeHash(aData);
			string strHash = string.Empty;
			// Each byte becomes two uppercase hex digits, so the signature is always 32 characters
			// and holds only 0-9 and A-F.
			for( int i=0; i<aHash.Length; i++ )
			{
				strHash += String.Format("{0:X02}", aHash[i] );
			}
			return strHash;
		}

		// -------------------------------------------------------------------------
		// Escape a value for use inside a quoted SQL literal
		// -------------------------------------------------------------------------
		private static string SqlText( string strValue )
		{
			// Doubles single quotes so the value can sit inside '...' in SQL, e.g. it's becomes
			// it''s; null stays null and adds nothing when concatenated.
			return strValue == null ? null : strValue.Replace( "'", "''" );
		}

		// -------------------------------------------------------------------------
		// Format an integer value for use as a numeric SQL literal (null if not numeric)
		// -------------------------------------------------------------------------
		private static string SqlNumber( string strValue )
		{
			long lValue;
			// Integer style allows surrounding whitespace and a leading sign, so " 7 " gives "7"
			// and "+3" gives "3". "7.0", an empty string and null give null, which callers treat
			// as a rejected value.
			if( !long.TryParse( strValue, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out lValue ) )
				return null;
			return lValue.ToString( System.Globalization.CultureInfo.InvariantCulture );
		}

	#endregion


		/// <summary>
		/// Connection, dialect and helpers used by every query in this class.
		/// </summary>
		private Database		m_database = null;

		public Measurement(Database database)
		{
			m_database = database;
		}
		// ---------------------------------------------------------------------
		// public get methods
		// ---------------------------------------------------------------------
		public virtual FieldList GetMeasurementDetails( string measurementID, bool bCheckSignature, bool bInvariant )
		{
			// read fields
			FieldList fieldsMachine = new FieldList();
			string strSQL;

			// Selects all columns of the one row; bInvariant is passed through to
			// FillFromDataReader.
			strSQL = "SELECT * FROM Measurement WHERE MeasurementID = '" + SqlText(measurementID) + "'";

			DbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			DbDataReader reader;
			try 
			{   
				reader = command.ExecuteReader();
				// A missing row returns an empty FieldList with no Protocol field. A database
				// error returns null after showing the error, so callers can tell the two apart.
				if (reader.Read())
				{
					fieldsMachine = m_database.FillFromDataReader( reader, bInvariant );
                    reader.Close();
				}
                else
                {
                    reader.Close();
                    return fieldsMachine;
                }
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return null;
			}

			// open xml data
			StreamReader stream;
			string strProtocol;
			ResourceManager resources;
			try 
			{
				// The whole protocol file is read into the "Protocol" field, on top of the row's
				// columns.
				stream = new StreamReader( this.GetXMLFile(measurementID) );
				strProtocol = stream.ReadToEnd();
				fieldsMachine.SetField( "Protocol", strProtocol );
				stream.Close();
                // With bCheckSignature, the hash of the file text must equal the stored Signature
                // column. A mismatch shows resource error 3030 and returns null, and any file
                // error such as a missing file also returns null, silently.
                if (bCheckSignature && !GetSignature(strProtocol).Equals(fieldsMachine.GetField("Signature")))
				{
					resources = new ResourceManager("DalmeRex.DalmeRex", GetType().Assembly);
					Obbera.UI.Errors.Error.showError(resources, 3030 );
					return null;
				}
			}
			catch
			{
				return null;
			}

			return fieldsMachine;
		}

		public string GetNextMeasurementID()
		{
			string strID = "0";
			// Orders by the ID read as an integer, so "10" sorts above "9". SQL Server needs
			// CONVERT where the other dialect uses int().
			string strSQL = "SELECT MeasurementID FROM Measurement ORDER BY int (MeasurementID) DESC";
			if(m_database.Type == DatabaseType.SQLServer)
				strSQL = "SELECT MeasurementID FROM Measurement ORDER BY CONVERT( int, MeasurementID, 10) DESC";

			try 
			{   
				IDbCommand command = m_database.Connection.CreateCommand();
				command.CommandText = strSQL;
				IDataReader reader = command.ExecuteReader();
				if (reader.Read())
					strID = reader.GetString( 0 );

				reader.Close();
			}
			catch(DbException e)
				{
				m_database.ShowDBError( e );
				}

			try 
			{   
				// The result is the highest ID plus one, e.g. "41" gives "42" and an empty table
				// gives "1". A top ID that is not an int is returned unchanged.
				return Convert.ToString( Convert.ToInt32(strID) + 1 );
			}
			catch
				{
				}

			return strID;
		}

		public string GetID( string strType, string strStartTime )
		{
			try 
			{   
				// A non-numeric type returns empty without running a query.
				string strTypeNumber = SqlNumber( strType );
				if( strTypeNumber == null )
					return string.Empty;

				string strSQL = "SELECT MeasurementID FROM MEASUREMENT";
				// LIKE is used, so % or _ in strStartTime act as wildcards rather than literal
				// characters.
				strSQL += " WHERE MeasureTime LIKE '" + SqlText(strStartTime) + "'";
				strSQL += " AND Type = " + strTypeNumber;

				IDbCommand command = m_database.Connection.CreateCommand();
				command.CommandText = strSQL;
                // With no matching row ExecuteScalar yields null, and the method returns that null
                // rather than empty; only exceptions end in string.Empty.
                string strResult = (string)command.ExecuteScalar();

                return strResult;
			}
			catch
			{
			}
			return string.Empty;
		}

		public bool IsReplikIDUsed( string strReplikID )
		{
			try 
			{   
				// Counts rows whose ReplikID matches by LIKE.
				string strSQL = "SELECT COUNT(*) FROM MEASUREMENT";
                strSQL += " WHERE ReplikID LIKE '" + SqlText(strReplikID) + "'";

				IDbCommand command = m_database.Connection.CreateCommand();
				command.CommandText = strSQL;
				int iResult = Convert.ToInt32(command.ExecuteScalar());
				// Only exactly one match counts as used; zero, more than one, or any error returns
				// false.
				if( iResult == 1 )
					return true;
			}
			catch
			{
			}
			return false;
		}
		// ---------------------------------------------------------------------
		// public insert methods
		// ---------------------------------------------------------------------
		public DatabaseError Insert( FieldList fields, string strProtocol )
		{
            // MeasureTime and EndTime are converted in place before the fields are used for the
            // insert below.
            m_database.ConvertLocalization(fields, null, "MeasureTime", "EndTime");

			// ----------------------------------------
			// check if same measurement already exists
			// ----------------------------------------
			string strSignature = GetSignature( strProtocol );
			// The signature is added to the fields so MakeInsert stores it. Since it holds only
			// hex digits, it is concatenated into the query below without escaping.
			fields.AddField( "Signature", strSignature );
			try 
			{
				// A non-numeric Type throws here, is logged with code 9112 in the catch below, and
				// skips the duplicate check; the insert then still goes ahead.
				string strTypeNumber = SqlNumber( fields.GetField("Type") );
				if( strTypeNumber == null )
					throw new FormatException( "Type " + fields.GetField("Type") );

				string strSQL = "SELECT MeasurementID FROM MEASUREMENT";
				strSQL += " WHERE SystemID = '" + SqlText(fields.GetField("SystemID")) + "'";
				strSQL += " AND Type = " + strTypeNumber;
				strSQL += " AND Signature = '" + strSignature + "'";

				IDbCommand command = m_database.Connection.CreateCommand();
				command.CommandText = strSQL;
				string strResult = (string)command.ExecuteScalar();

				// A measurement with the same SystemID, Type and protocol hash counts as already
				// stored. Its ID is written back into the fields and DuplicateKey is returned
				// before any file or row is written.
				if( strResult != null && strResult.Length > 0 )
				{
					m_database.OnLogMessage( this, new Log.LogEventArgs( Log.LogType.Transfer, 9100, "MeasurementID " + strResult ) );
					fields.SetField( "MeasurementID", strResult );
					return DatabaseError.DuplicateKey;
				}
			}
			catch (Exception e)
			{
				m_database.OnLogMessage( this, new Log.LogEventArgs( Log.LogType.Transfer, 9112, "Im catch " + e.Message ) );
			}

			// ----------------------------------------
			// insert machine file
			// ----------------------------------------
			try 
			{
				StreamWriter stream;
				// The file name comes from the caller's MeasurementID field, so it must be set
				// first, e.g. from GetNextMeasurementID. StreamWriter overwrites an existing file
				// of that name, and a write failure returns GeneralError before the row insert.
				stream = new StreamWriter( this.GetXMLFile(fields.GetField("MeasurementID")) );
				stream.Write( strProtocol );
				stream.Close();
			}
			catch
			{
				return DatabaseError.GeneralError;
			}

			// ----------------------------------------
			// insert measurement
			// ----------------------------------------
			string strSQL2 = m_database.MakeInsert( "Measurement", fields );
			IDbCommand command2 = m_database.Connection.CreateCommand();
			command2.CommandText = strSQL2;
			try 
			{   
				command2.ExecuteNonQuery();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				// Clearing MeasurementID tells the caller that no row was stored under that ID.
				fields.SetField( "MeasurementID", string.Empty );
				return DatabaseError.GeneralError;
			}
			
			return DatabaseError.NoError;
		}

		/// <summary>
		/// Steps run in order: clear the formular link, delete the row, then delete the XML file.
		/// If the row delete fails, the file is left and false is returned. File.Delete does not
		/// fail on a missing file, but other file errors return false after the row is already
		/// gone. RemoveFormularID's result is ignored.
		/// </summary>
		public bool Delete( string strMeasurementID )
		{
			// delete entry from formular table
			RemoveFormularID( strMeasurementID );

			// delete entry in measurement table
			if( m_database.Delete( "Measurement", "MeasurementID", strMeasurementID ) != DatabaseError.NoError )
				return false;

			// delete xml file
			try 
			{
				File.Delete( this.GetXMLFile( strMeasurementID ) );
			}
			catch
			{
				return false;
			}

			return true;
		}

        /// <summary>
        /// Inner join through Measurement.SystemID and System.CustomerID, so no row is read unless
        /// the measurement, its system and that system's customer all exist.
        /// </summary>
        public FieldList GetDetailsData(string strMeasurementID)
        {
            // read fields
            string strSQL = "SELECT Customer.CustomerID, Customer.CustomerIDShown, Customer.FirstName, Customer.LastName, System.SystemIDShown, System.Identifier, Measurement.SystemID " +
                            "FROM Customer, System, Measurement " +
                            "WHERE Measurement.MeasurementID = '" + SqlText(strMeasurementID) + "' " +
                            " AND System.SystemID = Measurement.SystemID " +
                            " AND Customer.CustomerID = System.CustomerID ";

            string value;
            FieldList fields = new FieldList();
            try
            {
                IDbCommand command = m_database.Connection.CreateCommand();
                command.CommandText = strSQL;
                IDataReader reader = command.ExecuteReader();

                if (reader.Read())
                {
                    // The "as string" cast gives null for DBNull and for non-string column types,
                    // so such fields are left out of the result rather than added empty.
                    value = reader["CustomerID"] as string;
                    if (value != null)
                        fields.AddField("CustomerID", value);

                    value = reader["CustomerIDShown"] as string;
                    if (value != null)
                        fields.AddField("CustomerIDShown", value);

                    value = reader["FirstName"] as string;
                    if (value != null)
                        fields.AddField("FirstName", value);

                    value = reader["LastName"] as string;
                    if (value != null)
                        fields.AddField("LastName", value);

                    value = reader["SystemID"] as string;
                    if (value != null)
                        fields.AddField("SystemID", value);

                    value = reader["SystemIDShown"] as string;
                    if (value != null)
                        fields.AddField("SystemIDShown", value);

                    value = reader["Identifier"] as string;
                    if (value != null)
                        fields.AddField("Identifier", value);
                }

                reader.Close();
            }
            catch (DbException e)
            {
                m_database.ShowDBError(e);
                return null;
            }

            // No matching row gives an empty list; a database error gives null.
            return fields;
        }

		/// <summary>
		/// Like the other single-column updates, this also sets LastChange to the database's
		/// current timestamp and logs the full SQL with code 9112 before running it; only
		/// DbException is caught.
		/// </summary>
		public DatabaseError UpdateSystemID( string strMeasurementID, string strSystemID )
		{
			string strSQL  = "UPDATE Measurement SET SystemID = '" + SqlText(strSystemID) + "'";
			strSQL += ", LastChange = '" + m_database.CurrentTimestamp + "'";
            strSQL += " WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
            
            m_database.OnLogMessage(this, new Log.LogEventArgs(Log.LogType.Transfer, 9112, strSQL));
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{   
				command.ExecuteNonQuery();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return DatabaseError.GeneralError;
			}

			return DatabaseError.NoError;
		}

		public DatabaseError UpdateParentID( string strMeasurementID, string strParentID )
		{
			// The parent ID is stored as a quoted string literal.
			string strSQL  = "UPDATE Measurement SET ParentID = '" + SqlText(strParentID) + "'";
			strSQL += ", LastChange = '" + m_database.CurrentTimestamp + "'";
            strSQL += " WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";

            m_database.OnLogMessage(this, new Log.LogEventArgs(Log.LogType.Transfer, 9112, strSQL));
            IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{   
				command.ExecuteNonQuery();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return DatabaseError.GeneralError;
			}

			return DatabaseError.NoError;
		}

		protected  DatabaseError UpdateFieldsInMeasurement( string measurementId, string fieldName1, string fieldValue1, string fieldName2, string fieldValue2 )
		{
			// Column names are inserted verbatim while values are quoted, so callers must pass
			// real column names. This yields e.g. UPDATE Measurement SET ComplPreCheckID='5',
			// ComplPostCheckID='6', LastChange='...' WHERE MeasurementID = '42'.
			string strSQL = "UPDATE Measurement SET {0}='{1}', {2}='{3}', LastChange='{4}' WHERE MeasurementID = '{5}'";
			strSQL = string.Format( strSQL, fieldName1, SqlText(fieldValue1), fieldName2, SqlText(fieldValue2), m_database.CurrentTimestamp, SqlText(measurementId) );

            m_database.OnLogMessage(this, new Log.LogEventArgs(Log.LogType.Transfer, 9112, strSQL));
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			
			try 
			{   
				command.ExecuteNonQuery();
			}
			catch
			{
				// Any exception here, not only DbException, returns GeneralError without showing
				// an error dialog.
				return DatabaseError.GeneralError;
			}

			return DatabaseError.NoError;
		}

		public DatabaseError UpdatePrePostCheckID( string strMeasurementID, string strPrecheckID, string strPostcheckID )
		{
			// Both check IDs are written in one statement, so passing one leaves the other
			// overwritten with the value given.
			return UpdateFieldsInMeasurement( strMeasurementID, "ComplPreCheckID", strPrecheckID, 
														  "ComplPostCheckID", strPostcheckID );
		}

		public DatabaseError UpdateStabilityRepeatabilityIds( string measurementId, string repeatabilityCheckId, string stabilityCheckId )
		{
			return UpdateFieldsInMeasurement( measurementId,  
				"ComplRepeatabilityCheckID", repeatabilityCheckId, "ComplStabilityCheckID", stabilityCheckId );
		}

		protected string GetSingleFieldFromMeasurement( string fieldName, string measurementId)
		{
			string singleValue = String.Empty;
			// The column name is inserted verbatim; only the ID is escaped.
			string strSQL = string.Format( "SELECT {0} FROM Measurement WHERE MeasurementID = '{1}'", fieldName, SqlText(measurementId) );
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{   
				// A missing row, a NULL, or a non-string value all end up as an empty string.
				singleValue = command.ExecuteScalar() as string;
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return String.Empty;
			}
            if( singleValue == null)
            {
                singleValue = String.Empty;
            }

			return singleValue;
		}
		public string GetPreCheckID( string strMeasurementID )
		{
			// Empty when the measurement has no pre-check ID stored.
			return GetSingleFieldFromMeasurement( "ComplPreCheckID", strMeasurementID );		
		}

		public string GetPostCheckID( string strMeasurementID )
		{
			return GetSingleFieldFromMeasurement( "ComplPostCheckID", strMeasurementID );		
		}

		public string GetRepeatabilityCheckID( string strMeasurementID )
		{
			return GetSingleFieldFromMeasurement( "ComplRepeatabilityCheckID", strMeasurementID );		
		}

		public string GetStabilityCheckID( string strMeasurementID )
		{
			return GetSingleFieldFromMeasurement( "ComplStabilityCheckID", strMeasurementID );		
		}

		public DateTime GetMeasureTime( string strMeasurementID )
		{
			// DateTime.MinValue stands for "no time": it is returned for a missing row, NULL, a
			// value that is not a DateTime, or a database error.
			DateTime date = DateTime.MinValue;
			string strSQL = "SELECT MeasureTime FROM Measurement WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{   
				object value = command.ExecuteScalar();
				if( value is DateTime )
					date = (DateTime)value;
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return DateTime.MinValue;
			}

			return date;
		}

		public string GetRemark( string strMeasurementID )
		{
			string strRemark = string.Empty;
			string strSQL = "SELECT Remark FROM Measurement WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;

            //Hack: after migration existing measurements have System.DBNull values 
            //this could cause an exception while executing "command.ExecuteScalar()"
            try
            {
                // With no row, ExecuteScalar returns null and GetType throws, which the catch
                // turns into an empty string; a DBNull remark also returns empty.
                object value = command.ExecuteScalar();
                if (value.GetType().Equals(typeof(System.DBNull)))
                {
                    return string.Empty;
                }
                // The query is executed a second time here, and a non-string value fails the cast
                // and also returns empty.
                strRemark = (string)command.ExecuteScalar();
            }
            catch
            {
                return String.Empty;
            }
			return strRemark;
		}
		// ---------------------------------------------------------------------
		// public set methods
		// ---------------------------------------------------------------------
		public DatabaseError UpdateType( string strMeasurementID, string strType )
		{ 
			// Type is written as an unquoted number, so non-numeric input returns GeneralError
			// without touching the database.
			string strTypeNumber = SqlNumber( strType );
			if( strTypeNumber == null )
				return DatabaseError.GeneralError;

			string strSQL  = "UPDATE Measurement SET Type = ";
			strSQL += strTypeNumber;
			strSQL += ", LastChange = '" + m_database.CurrentTimestamp + "'";
			strSQL += " WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
            
            m_database.OnLogMessage(this, new Log.LogEventArgs(Log.LogType.Transfer, 9112, strSQL));
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{
				command.ExecuteNonQuery();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return DatabaseError.GeneralError;
			}

			return DatabaseError.NoError;
		}

		public DatabaseError UpdateRemark( string strMeasurementID, string strRemark )
		{ 
			string strSQL  = "UPDATE Measurement SET Remark = '";
			// strRemark must not be null, since Replace is called on it outside any try block.
			strSQL += strRemark.Replace( "'", "''" );
			strSQL += "', LastChange = '" + m_database.CurrentTimestamp + "'";
			strSQL += " WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
            
            // The remark, end time and ranges updates log with code 9113, unlike the 9112 used by
            // the ID updates.
            m_database.OnLogMessage(this, new Log.LogEventArgs(Log.LogType.Transfer, 9113, strSQL));
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;	
			try 
			{
				command.ExecuteNonQuery();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return DatabaseError.GeneralError;
			}

			return DatabaseError.NoError;		
		}

		public DatabaseError UpdateEndTime( string strMeasurementID, DateTime timeEnd )
		{
			// The end time is formatted with Database.DateFormat and the invariant culture, so the
			// SQL text does not depend on the user's locale.
			string strSQL  = "UPDATE Measurement SET EndTime = '" + timeEnd.ToString( Database.DateFormat, System.Globalization.CultureInfo.InvariantCulture ) + "'";
			strSQL += ", LastChange = '" + m_database.CurrentTimestamp + "'";
			strSQL += " WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
            
            m_database.OnLogMessage(this, new Log.LogEventArgs(Log.LogType.Transfer, 9113, strSQL));
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{
				command.ExecuteNonQuery();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return DatabaseError.GeneralError;
			}

			return DatabaseError.NoError;
		}

		public DatabaseError UpdateRanges( string strMeasurementID, string strRanges )
		{
			string strSQL  = "UPDATE Measurement SET Ranges = '" + SqlText(strRanges) + "'";
			strSQL += ", LastChange = '" + m_database.CurrentTimestamp + "'";
			strSQL += " WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";

            m_database.OnLogMessage(this, new Log.LogEventArgs(Log.LogType.Transfer, 9113, strSQL));
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{
				command.ExecuteNonQuery();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return DatabaseError.GeneralError;
			}

			return DatabaseError.NoError;		
		}
		public DatabaseError UpdateSignature( string strMeasurementID, string strProtocol )
		{
			// The signature is recomputed from the given text, which must match the XML file's
			// content for the check in GetMeasurementDetails to pass later; logged with code 9111.
			string strSQL  = "UPDATE Measurement SET Signature = '" + this.GetSignature(strProtocol) + "'";
			strSQL += ", LastChange = '" + m_database.CurrentTimestamp + "'";
			strSQL += " WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
            
            m_database.OnLogMessage(this, new Log.LogEventArgs(Log.LogType.Transfer, 9111, strSQL));
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{
				command.ExecuteNonQuery();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return DatabaseError.GeneralError;
			}

			return DatabaseError.NoError;		
		}

		// ---------------------------------------------------------------------
		// public set methods
		// ---------------------------------------------------------------------
		public DatabaseError SetApplicationData( string strMeasurementID, FieldList fieldsData  )
		{
			System.IO.StringWriter stringWriter  = new System.IO.StringWriter();
			// Writing to a StringWriter makes the XML declaration name UTF-16, since that is the
			// encoding a StringWriter reports.
			XmlTextWriter documentWriter  = new XmlTextWriter( stringWriter );
        
			// set up document format
			documentWriter.Formatting = Formatting.Indented;

			// write new contents to document
			documentWriter.WriteStartDocument();
			documentWriter.WriteStartElement("ApplicationData");
			// Each field becomes a child element named after the field, in list order;
			// XmlTextWriter escapes characters such as < and & in the values.
			for( int i=0; i<fieldsData.Count; i++ )
				documentWriter.WriteElementString(fieldsData.GetFieldName(i), fieldsData[i] );
			documentWriter.WriteEndElement();
			documentWriter.WriteEndDocument();

			documentWriter.Close();

			string strProtocol = stringWriter.ToString();
			// Unlike the other updates, this one is not logged.
			string strSQL  = "UPDATE Measurement SET ApplicationData = '" + strProtocol.Replace("'", "''") + "'";
			strSQL += ", LastChange = '" + m_database.CurrentTimestamp + "'";
			strSQL += " WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
            
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{
				command.ExecuteNonQuery();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return DatabaseError.GeneralError;
			}

			return DatabaseError.NoError;
		}

		// -------------------------------------------------------------------------
		// Get Data of a measurement
		// -------------------------------------------------------------------------
		public void GetApplicationData( string strMeasurementID, FieldList fieldsData  )
		{
			// check if measurement id is valid
			if (strMeasurementID == null || strMeasurementID.Length == 0)
				return;
            
			string strProtocol = string.Empty;
			// A null or empty ID returns early, and a null or empty column below does too, leaving
			// fieldsData unchanged in both cases.
			string strSQL = "SELECT ApplicationData FROM Measurement WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";

			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{   
				// get data
				strProtocol = command.ExecuteScalar() as string;
 			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return;
			}

			if( strProtocol == null )
				return;
            if (strProtocol.Length == 0)
                return;

			// Do manually scan of the fields
			string strValue = string.Empty;
			System.IO.StringReader stringReader = new System.IO.StringReader(strProtocol);
			XmlTextReader documentReader = new XmlTextReader(stringReader);
			// Without a resolver, external references in the stored XML are not fetched.
			documentReader.XmlResolver = null;

			// Each Text node's value is held until the next EndElement and then added under that
			// element's name. For a document written by SetApplicationData with A=1, this adds
			// A="1" and then ApplicationData="" for the closing root tag. An element written empty
			// as <B /> has no EndElement and adds nothing.
			while (documentReader.Read())
			{
				switch (documentReader.NodeType)
				{
					case XmlNodeType.Text:
						strValue = documentReader.Value;
						break;

					case XmlNodeType.EndElement:	
						fieldsData.AddField( documentReader.Name, strValue );
						strValue = string.Empty;
						break;
				}			
			}

			documentReader.Close();
			stringReader.Close();
		}

		// ----------------------------------------------------------------------
		// get and set formular
		// ----------------------------------------------------------------------
		public string GetFormularID( string strMeasurementID )
		{ 
			string strFormularID = string.Empty;
			string strSQL = "SELECT FormularID FROM Measurement WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{   
				// A NULL or non-string value becomes an empty string below.
				strFormularID = command.ExecuteScalar() as string;
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return string.Empty;
			}
            if( strFormularID == null )
            {
                strFormularID = string.Empty;
            }

			return strFormularID;
		}

		public DatabaseError UpdateFormularID( string strMeasurementID, string strFormularID )
		{ 
			// The ID is written as an unquoted number, e.g. "12" gives FormularID = 12;
			// non-numeric input returns GeneralError without a query.
			string strFormularNumber = SqlNumber( strFormularID );
			if( strFormularNumber == null )
				return DatabaseError.GeneralError;

			string strSQL  = "UPDATE Measurement SET FormularID = " + strFormularNumber;
			strSQL += ", LastChange = '" + m_database.CurrentTimestamp + "'";
			strSQL += " WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
            
			IDbCommand command = m_database.Connection.CreateCommand();
			command.CommandText = strSQL;
			try 
			{
				command.ExecuteNonQuery();
			}
			catch(DbException e)
			{
				m_database.ShowDBError( e );
				return DatabaseError.GeneralError;
			}

			return DatabaseError.NoError;
		}

		public DatabaseError RemoveFormularID( string strMeasurementID )
		{ 
			string strFormularID = this.GetFormularID( strMeasurementID );
			// The update runs only when a formular ID is set. Otherwise NoError is returned and
			// LastChange is left as it was.
			if( strFormularID != null && strFormularID.Length > 0 )
			{
				// The link is cleared by writing an empty string, which GetFormularID then reports
				// as empty.
				string strSQL  = "UPDATE Measurement SET FormularID = ''";
				strSQL += ", LastChange = '" + m_database.CurrentTimestamp + "'";
				strSQL += " WHERE MeasurementID = '" + SqlText(strMeasurementID) + "'";
				IDbCommand command = m_database.Connection.CreateCommand();
				command.CommandText = strSQL;
				try 
				{
					command.ExecuteNonQuery();
				}
				catch(DbException e)
				{
					m_database.ShowDBError( e );
					return DatabaseError.GeneralError;
				}
			}
			return DatabaseError.NoError;
		}

        public string[] GetAllMeasurementsWithThisForm(string strFormularId)
        {
            ArrayList saIDs = new ArrayList();

            // FormularID is compared as a quoted string here, while UpdateFormularID writes it as
            // a number.
            string strSQL = "SELECT MeasurementID FROM Measurement WHERE FormularID= '" + SqlText(strFormularId) + "'";
            IDbCommand command = m_database.Connection.CreateCommand();
            command.CommandText = strSQL;
            // Database exceptions are not caught here and reach the caller; an empty result gives
            // an empty array.
            IDataReader reader = command.ExecuteReader();

            while (reader.Read())
            {
                saIDs.Add(reader.GetString(0));
            }
            reader.Close();

            return (string[])saIDs.ToArray(typeof(string));
        }

		// ---------------------------------------------------------------------
		// Check if measurement already availabe?
		// ---------------------------------------------------------------------
		public bool IsMeasurementAvailable( int iType, DateTime dateMin, DateTime dateMax, string strRemark )
		{
			try 
			{   
				// Counts measurements of the given type whose remark matches by LIKE and whose
				// MeasureTime lies between dateMin and dateMax, both bounds inclusive in whole
				// seconds.
				string strSQL = "SELECT COUNT(*) FROM MEASUREMENT";
				strSQL += " WHERE Type = " + iType.ToString();
				strSQL += " AND Remark LIKE '" + SqlText(strRemark) + "'";
				// The bounds use the "G" format of the current culture, so the database must parse
				// dates in that format.
				strSQL += " AND DATEDIFF( 's', '" + dateMin.ToString( "G" ) + "', Measurement.MeasureTime ) >= 0";
				strSQL += " AND DATEDIFF( 's', '" + dateMax.ToString( "G" ) + "', Measurement.MeasureTime ) <= 0";

				IDbCommand command = m_database.Connection.CreateCommand();
				command.CommandText = strSQL;
				int iResult = Convert.ToInt32(command.ExecuteScalar());
				// Any matching row counts as available, while an error returns false, the same as
				// no match.
				if( iResult >= 1 )
					return true;
			}
			catch
			{
			}
			return false;
		}

	}
}

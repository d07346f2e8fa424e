/*
 * Keeps each form in two places: a row in the Formular table holding ID, template, name and date,
 * and an XML data file in the database directory whose name comes from the ID. Create allocates
 * the next numeric ID, writes an empty data file and then inserts the row. Delete removes the row
 * and then the file. GetFormularDetails reads the row and can also flatten the file's elements
 * into a FieldList supplied by the caller, and WriteData rewrites that file. Every file path comes
 * from GetXMLFile, so all these methods agree on it.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Xml;
using SydaTia;


namespace DalmeRex
{
	/// <summary>
	///	Datenbankzugriffsklasse für Formulare.
	///	</summary>
	public class Formular
	{
		// ---------------------------------------
		// Constructors
		// ---------------------------------------

		/// <summary>
		///	Konstruktor
		/// </summary>
		public Formular(Database database)
		{
			m_database = database;
		}

		private Database m_database;

        /// <summary>
        /// Numeric IDs are padded to eight digits and others are used as they stand: "42" gives
        /// "F00000042.XML" and "abc" gives "Fabc.XML". Convert.ToInt32 only tests the ID and its
        /// result is discarded; a null ID gives "F.XML", because PadLeft throws and the null is
        /// joined as empty.
        /// </summary>
        private string GetXMLFile(string strFormularID)
        {
            string strFile = m_database.Directory + Path.DirectorySeparatorChar + "F";
            try
            {
                Convert.ToInt32(strFormularID);
                strFile = strFile + strFormularID.PadLeft(8, '0') + ".XML";
            }
            catch
            {
                strFile = strFile + strFormularID + ".XML";
            }

            return strFile;
        }

        /// <summary>
        /// Returns the new ID, or null when no ID could be read or the insert failed. The empty
        /// data file is written before the row exists, and the result of WriteData is not checked.
        /// </summary>
        public string Create(string strTemplate, string strName, DateTime date)
        {
            string strFormularID = GetNextFormularID();
            if (strFormularID == null)
                return null;

            FieldList fieldsData = new FieldList();
            WriteData(strFormularID, fieldsData);

            FieldList fields = new FieldList();
            fields.AddField("FormularID", strFormularID);
            fields.AddField("Template", strTemplate);
            fields.AddField("Name", strName);
            // "d" is the short date pattern of the current culture, so the stored text depends on
            // the locale.
            fields.AddField("Datum", date.ToString("d"));

            string strSql = m_database.MakeInsert("Formular", fields);

            DbCommand command = m_database.Connection.CreateCommand();
            command.CommandText = strSql;

            try
            {
                command.ExecuteNonQuery();
            }
            catch (DbException e)
            {
                m_database.ShowDBError(e);
                return null;
            }

            return strFormularID;
        }

        /// <summary>
        /// Works like the employee ID lookup, except that a failed query returns null here, which
        /// makes Create stop. An empty table gives "1", and a non-numeric top ID is returned
        /// unchanged.
        /// </summary>
        private string GetNextFormularID()
        {
            String sFormularID = "0";
            string strSql;

            strSql = "SELECT FormularID FROM Formular ORDER BY int (FormularID) DESC";

            try
            {
                DbCommand command = m_database.Connection.CreateCommand();
                command.CommandText = strSql;
                DbDataReader reader = command.ExecuteReader();

                if (reader.Read())
                {
                    sFormularID = reader.GetString(0);
                }
                reader.Close();
            }
            catch (DbException e)
            {
                m_database.ShowDBError(e);
                return null;
            }

            try
            {
                return Convert.ToString(Convert.ToInt32(sFormularID) + 1);
            }
            catch
            {
            }

            return sFormularID;
        }

        /// <summary>
        /// The file is removed only when m_database.Delete returns 0. If the file cannot be
        /// deleted, the result is false even though the row is already gone. File.Delete does not
        /// throw for a missing file, so a form without a file still returns true.
        /// </summary>
        public bool Delete(string strFormularID)
        {
            if (m_database.Delete("Formular", "FormularID", strFormularID) == 0)
            {
                try
                {
                    File.Delete(GetXMLFile(strFormularID));
                }
                catch
                {
                    return false;
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns an empty FieldList when no row matches, and null on a database error or on any
        /// failure reading or parsing the data file. If fieldsData is null, the file is not read.
        /// </summary>
        public FieldList GetFormularDetails(string strFormularID, bool bInvariant, FieldList fieldsData)
        {
            FieldList fields = new FieldList();
            string strSql;

            strSql = "SELECT * FROM Formular WHERE FormularID = '" + (strFormularID ?? string.Empty).Replace("'", "''") + "'";

            DbCommand command = m_database.Connection.CreateCommand();
            command.CommandText = strSql;

            try
            {
                DbDataReader reader = command.ExecuteReader();

                if (reader.Read())
                {
                    fields = m_database.FillFromDataReader(reader, bInvariant);
                    reader.Close();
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
                return null;
            }

            if (fieldsData == null)
                return fields;

            // Jetzt noch die Felder des Data-Files auslesen

            try
            {
                // File reader
                StreamReader stream = new StreamReader(GetXMLFile(strFormularID));
                // The whole file is read into a string before parsing, so the stream is closed
                // before the XML reader is used.
                String strXML = stream.ReadToEnd();
                stream.Close();

                String strValue = string.Empty;
                StringReader stringReader = new StringReader(strXML);
                XmlTextReader xmlReader = new XmlTextReader(stringReader);
                // With no resolver, external references in the file are not fetched.
                xmlReader.XmlResolver = null;

                // Each end tag records the last text seen and then clears it. For example,
                // "<FormData><Name>X</Name></FormData>" adds Name = "X" and then FormData = "",
                // and an element with no text gets "".
                while (xmlReader.Read())
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Text:
                            strValue = xmlReader.Value;
                            break;
                        case XmlNodeType.EndElement:
                            fieldsData.AddField(xmlReader.Name, strValue);
                            strValue = string.Empty;
                            break;
                    }
                }

                xmlReader.Close();
                stringReader.Close();
            }
            catch
            {
                return null;
            }


            return fields;
        }

        /// <summary>
        /// The document is built fully in memory first, so the file is opened only once the XML
        /// text is complete. It returns false only when writing the file fails.
        /// </summary>
        public bool WriteData(string strFormularID, FieldList fields)
        {
            // Erstmal das Gesamtdokument generieren

            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);

            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("FormData");

            // Fields are written in index order as children of FormData, which is the shape
            // GetFormularDetails reads back.
            for (int i = 0; i < fields.Count; i++)
            {
                xmlWriter.WriteElementString(fields.GetFieldName(i), fields.GetField(i));
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();

            // Jetzt speichern
            try
            {
                // This StreamWriter constructor replaces any existing file rather than appending
                // to it.
                StreamWriter streamWriter = new StreamWriter(GetXMLFile(strFormularID));
                streamWriter.Write(stringWriter.ToString());
                streamWriter.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

    }
}

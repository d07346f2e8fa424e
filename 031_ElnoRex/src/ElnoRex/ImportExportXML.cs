/*
 * Moves one measurement between a database and an XML file. Read fetches the measurement's fields
 * and, when asked, its form data; ImportExportXLS uses it too. Export writes them as MeasureData
 * with Header, optional FormData and the protocol text. Import parses such a file, copies only the
 * ImportedFields header elements under a new MeasurementID and the given system, and inserts them
 * with the protocol.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Xml;
using DalmeRex;
using SydaTia;

namespace ElnoRex
{
    /// <summary>
    /// A measurement as one XML file: &lt;MeasureData&gt; with the measurement's fields (and extra header fields),
    /// optionally its form data, and its protocol.
    /// </summary>
    public static class ImportExportXML
    {
        /// <summary>The measurement columns that travel to another database (ids, signature and links are made anew).</summary>
        internal static readonly string[] ImportedFields = { "Type", "MeasureTime", "EndTime", "Remark", "Ranges", "ApplicationData" };

        /// <summary>Reads the measurement (invariant), its protocol and, when asked, its form data; null if missing or the signature is wrong.</summary>
        internal static FieldList Read(Database database, string strMeasurementID, bool bCheckSignature, bool bWithFormData, out FieldList formData)
        {
            // formData stays null unless form data is requested and a FormularID exists.
            formData = null;
            FieldList fields = new Measurement(database).GetMeasurementDetails(strMeasurementID, bCheckSignature, true);
            // A measurement without a Protocol field is treated like a missing one.
            if (fields == null || !fields.IsAvailable("Protocol"))
                return null;
            string strFormularID = fields.GetField("FormularID");
            if (bWithFormData && strFormularID.Length > 0)
            {
                // The list is handed to GetFormularDetails, and the formular's own fields are then
                // appended with a "Header_" prefix, so a field "Title" becomes "Header_Title". The
                // list stays non-null even when no formular comes back, which gives an empty
                // FormData element on export.
                formData = new FieldList();
                FieldList formular = new Formular(database).GetFormularDetails(strFormularID, true, formData);
                if (formular != null)
                    for (int i = 0; i < formular.Count; i++)
                        formData.AddField("Header_" + formular.GetFieldName(i), formular.GetField(i));
            }
            return fields;
        }

        public static bool Export(Database database, string strFile, string strMeasurementID, bool bCheckSignature, bool bWithFormData, FieldList extraFields)
        {
            FieldList formData;
            FieldList fields = Read(database, strMeasurementID, bCheckSignature, bWithFormData, out formData);
            if (fields == null)
                return false;
            try
            {
                // Any exception while opening or writing the file is logged and turns into false.
                using (XmlTextWriter writer = new XmlTextWriter(strFile, Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement("MeasureData");
                    writer.WriteStartElement("Header");
                    // The protocol is skipped here and written last as its own element.
                    for (int i = 0; i < fields.Count; i++)
                        if (fields.GetFieldName(i) != "Protocol")
                            writer.WriteElementString(fields.GetFieldName(i), fields.GetField(i));
                    // Extra fields join the Header element, so Import sees them as header entries
                    // too, though it keeps only the ImportedFields names.
                    if (extraFields != null)
                        for (int i = 0; i < extraFields.Count; i++)
                            writer.WriteElementString(extraFields.GetFieldName(i), extraFields.GetField(i));
                    writer.WriteEndElement();
                    if (formData != null)
                    {
                        writer.WriteStartElement("FormData");
                        for (int i = 0; i < formData.Count; i++)
                            writer.WriteElementString(formData.GetFieldName(i), formData.GetField(i));
                        writer.WriteEndElement();
                    }
                    // The protocol XML goes in as escaped text, not as child elements; Import gets
                    // the text back through InnerText.
                    writer.WriteElementString("Protocol", fields.GetField("Protocol"));
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception e)
            {
                database.OnLogMessage(null, new SydaTia.Log.LogEventArgs(SydaTia.Log.LogType.Error, 9120, "Export " + strFile + ": " + e.Message));
                return false;
            }
            return true;
        }

        /// <summary>Stores the file's measurement under strSystemID; returns its MeasurementID (the existing one if it is there already), null on failure.</summary>
        public static string Import(Database database, ResourceManager rm, string strFile, string strSystemID)
        {
            XmlDocument doc = new XmlDocument();
            // No DTD or external resource is resolved while the file loads.
            doc.XmlResolver = null;
            try
            {
                doc.Load(strFile);
            }
            catch (Exception e)
            {
                database.OnLogMessage(null, new SydaTia.Log.LogEventArgs(SydaTia.Log.LogType.Error, 9121, "Import " + strFile + ": " + e.Message));
                return null;
            }
            XmlNode protocol = doc.SelectSingleNode("/MeasureData/Protocol");
            if (protocol == null)
                return null;
            Measurement measurement = new Measurement(database);
            FieldList fields = new FieldList();
            // The measurement always gets a fresh ID from this database; the file's own
            // MeasurementID is not read.
            fields.AddField("MeasurementID", measurement.GetNextMeasurementID());
            fields.AddField("SystemID", strSystemID);
            foreach (string strName in ImportedFields)
            {
                XmlNode node = doc.SelectSingleNode("/MeasureData/Header/" + strName);
                // Missing or empty header elements are left out of the fields.
                if (node != null && node.InnerText.Length > 0)
                    fields.AddField(strName, node.InnerText);
            }
            // Without a Type the file is rejected and nothing is inserted.
            if (!fields.IsAvailable("Type"))
                return null;
            database.ConvertLocalization(fields, CultureInfo.InvariantCulture, "MeasureTime", "EndTime");
            DatabaseError error = measurement.Insert(fields, protocol.InnerText);
            // A DuplicateKey result counts as success and the ID held in the fields is returned;
            // any other error gives null.
            if (error != DatabaseError.NoError && error != DatabaseError.DuplicateKey)
                return null;
            return fields.GetField("MeasurementID");
        }
    }
}

/*
 * Converts objects of one reference type to and from XML text with XmlSerializer, catching every
 * exception. A failed serialization returns an empty string and a failed deserialization returns
 * null, so callers must check for those values instead of catching errors.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SydaTia
{
    public class SerializationHelper<objectType>
            where objectType : class
    {
        public static string SerializeXml(objectType obj)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                XmlSerializer ser = new XmlSerializer(typeof(objectType));
                using (TextWriter writer = new StringWriter(sb))
                {
                    ser.Serialize(writer, obj);
                }
                return sb.ToString();
            }
            catch (Exception)
            {
                // Successful serialization always writes at least the XML declaration, so an empty
                // string here signals failure.
                return string.Empty;
            }
        }

        public static objectType DeserializeXml(string xmlString)
        {
            try
            {
                XmlSerializer sr = new XmlSerializer(typeof(objectType));
                using (TextReader reader = new StringReader(xmlString))
                using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    // DTDs are prohibited and no resolver is set, so input containing a DTD throws
                    // and ends in the null return below; the as cast also yields null if the
                    // result is not objectType.
                    objectType obj = sr.Deserialize(xmlReader) as objectType;
                    reader.Close();
                    return obj;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

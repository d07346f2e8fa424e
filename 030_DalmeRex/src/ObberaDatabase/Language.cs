/*
 * Reads and writes a single LCID number kept in Language.xml, in the database's directory or in
 * the folder of a given database file path.
 */
using System.IO;
using System.Xml;

namespace DalmeRex
{
    public class Language
    {
        private string m_strDirectory;

        public Language(Database database)
        {
            m_strDirectory = database.Directory;
        }

        public Language(string strDBFile)
        {
            FileInfo file = new FileInfo(strDBFile);
            // Only the path's directory is taken, and the file itself need not exist.
            m_strDirectory = file.DirectoryName;
        }

        public int LCID
        {
            get
            {
                // Stays 0 when the file is missing or unreadable, when the LCID node is absent
                // (the null node throws and is caught) or when its text is not an integer.
                int result = 0;
                try
                {
                    string strXMLFile = Path.Combine(m_strDirectory, "Language.xml");

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(strXMLFile);

                    XmlNode node = doc.SelectSingleNode("/Language/LCID");

                    result = int.Parse(node.InnerText);
                }
                catch
                {
                }
                return result;
            }
            // The whole file is replaced with "<Language><LCID>n</LCID></Language>". Unlike the
            // getter, this setter lets I/O errors reach the caller.
            set
            {
                string strXMLFile = Path.Combine(m_strDirectory, "Language.xml");

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(strXMLFile, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("Language");
                    writer.WriteElementString("LCID", value.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
        }
    }
}

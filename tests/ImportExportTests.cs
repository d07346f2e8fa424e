/*
 * Each test starts from a new data folder holding measurement 7 on system S1. It has one O2
 * channel with 3.4 %vol at 10:00:30 and the remark "boiler". One test exports the measurement to
 * XML and imports it under S2; the other exports to XLSX and reads the sheets back with the
 * Infragistics Workbook.
 */
using System;
using System.IO;
using DalmeRex;
using ElnoRex;
using Infragistics.Documents.Excel;
using NUnit.Framework;
using SydaTia;

namespace Tests
{
    /// <summary>A measurement exported to XML/XLS and imported again (search measurement's export and import).</summary>
    [TestFixture]
    public class ImportExportTests
    {
        private string m_strFolder;
        private Database m_database;

        [SetUp]
        public void Open()
        {
            m_strFolder = Path.Combine(Path.GetTempPath(), "impexp-" + Guid.NewGuid().ToString("N"));
            m_database = new Database();
            Assert.AreEqual(DatabaseError.NoError, m_database.connectJET(m_strFolder));
            // Protocol from 10:00 to 10:01. The null last argument is passed as it stands.
            XmlProtocol protocol = new XmlProtocol("obbera 350", new DateTime(2026, 1, 15, 10, 0, 0), new DateTime(2026, 1, 15, 10, 1, 0), null);
            protocol.AddChannel("O2", "%vol", -1);
            protocol.AddValues(new DateTime(2026, 1, 15, 10, 0, 30), new[] { 3.4f });
            FieldList fields = new FieldList();
            fields.AddField("MeasurementID", "7");
            fields.AddField("SystemID", "S1");
            fields.AddField("Type", "1");
            fields.AddField("MeasureTime", "2026-01-15 10:00:00");
            fields.AddField("Remark", "boiler");
            // FinalizeString turns the built protocol into the XML text that Insert stores with
            // the row.
            Assert.AreEqual(DatabaseError.NoError, new Measurement(m_database).Insert(fields, protocol.FinalizeString()));
        }

        [TearDown]
        public void Close()
        {
            m_database.disconnect();
            Directory.Delete(m_strFolder, true);
        }

        [Test]
        public void XmlExportImportsUnderAnotherSystem()
        {
            string strFile = Path.Combine(m_strFolder, "export.xml");
            Assert.IsTrue(ImportExportXML.Export(m_database, strFile, "7", true, false, null));
            // Exporting ID 99, which does not exist, returns false.
            Assert.IsFalse(ImportExportXML.Export(m_database, strFile, "99", true, false, null));
            // The import returns the new measurement's ID; "8" follows the only stored ID, 7.
            string strID = ImportExportXML.Import(m_database, null, strFile, "S2");
            Assert.AreEqual("8", strID);
            Measurement measurement = new Measurement(m_database);
            FieldList original = measurement.GetMeasurementDetails("7", true, true);
            FieldList copy = measurement.GetMeasurementDetails(strID, true, true);
            Assert.AreEqual("S2", copy.GetField("SystemID"));
            // The copy keeps the original's measure time and protocol text; only SystemID changes.
            Assert.AreEqual(original.GetField("MeasureTime"), copy.GetField("MeasureTime"));
            Assert.AreEqual(original.GetField("Protocol"), copy.GetField("Protocol"));
            Assert.AreEqual(strID, ImportExportXML.Import(m_database, null, strFile, "S2"), "same measurement twice: the stored one");
        }

        [Test]
        public void XlsExportHoldsHeaderAndValues()
        {
            string strFile = Path.Combine(m_strFolder, "export.xlsx");
            Assert.IsTrue(ImportExportXLS.Export(ProgramType.ObberaComSoft, m_database, strFile, "7", true, false, null));
            Workbook book = Workbook.Load(strFile);
            // Row 0 of "Values" holds the header "name [unit]" and row 1 the first value, both in
            // column 1.
            Assert.AreEqual("O2 [%vol]", book.Worksheets["Values"].Rows[0].Cells[1].Value);
            Assert.AreEqual(3.4, book.Worksheets["Values"].Rows[1].Cells[1].Value);
            Worksheet header = book.Worksheets["Measurement"];
            int iRow = 0;
            // Scans column 0 of at most 30 rows for the "Remark" label. If it is absent, iRow ends
            // at 30.
            while (iRow < 30 && !"Remark".Equals(header.Rows[iRow].Cells[0].Value))
                iRow++;
            Assert.AreEqual("boiler", header.Rows[iRow].Cells[1].Value);
        }
    }
}

/*
 * Exercises the database layer on a new JET data folder for each test. SetUp connects and TearDown
 * disconnects, then removes the folder with everything the tests wrote. The tests insert a
 * measurement twice with the same protocol, build the measure-type name table from a report
 * template and machine config keys, and join the protocols of two measurements into a third one.
 * MeasurementFields and Protocol build the field lists and protocol XML that the tests feed in.
 */
using System;
using System.IO;
using DalmeRex;
using NUnit.Framework;
using SydaTia;

namespace Tests
{
	[TestFixture]
	public class DalmeRexTests
	{
		/// <summary>
		/// Path of this test's data folder. Open sets it and Close deletes it; database files and
		/// the joined protocol XML are written here.
		/// </summary>
		private string m_strFolder;
		private Database m_database;

		[SetUp]
		public void Open()
		{
			// The "N" format gives 32 hex digits with no dashes, so each test gets a folder name
			// no earlier run has used.
			m_strFolder = Path.Combine(Path.GetTempPath(), "dalmerex-" + Guid.NewGuid().ToString("N"));
			m_database = new Database();
			Assert.AreEqual(DatabaseError.NoError, m_database.connectJET(m_strFolder));
		}

		[TearDown]
		public void Close()
		{
			// Disconnects before the recursive delete so the connection is closed before its
			// folder goes away.
			m_database.disconnect();
			Directory.Delete(m_strFolder, true);
		}

		[Test]
		public void MeasurementInsertFindsDuplicate()
		{
			Measurement measurement = new Measurement(m_database);
			// The second insert carries the same protocol text under the new ID "2"; the test
			// expects DuplicateKey.
			Assert.AreEqual(DatabaseError.NoError, measurement.Insert(MeasurementFields("1"), "<Protocol>1</Protocol>"));
			FieldList again = MeasurementFields("2");
			Assert.AreEqual(DatabaseError.DuplicateKey, measurement.Insert(again, "<Protocol>1</Protocol>"));
			// The duplicate check writes the stored measurement's ID back into the caller's field
			// list, so "2" becomes "1" there.
			Assert.AreEqual("1", again.GetField("MeasurementID"));
			// The next ID is still "2" because the duplicate was not stored.
			Assert.AreEqual("2", measurement.GetNextMeasurementID());
			// MeasureTime was written with the "G" pattern of the current culture and is expected
			// to read back as the same DateTime.
			Assert.AreEqual(DateTime.Today.AddHours(10), measurement.GetMeasureTime("1"));
		}

		[TestCase(ProgramType.ObberaComSoft)]
		public void MeasureTypeNamesFromTemplatesAndUserTypes(ProgramType programType)
		{
			FieldList template = new FieldList();
			template.AddField("TemplateName", "MeasureData.3040");
			template.AddField("Description", "Compliance test");
			Assert.AreEqual(DatabaseError.NoError, new Report(m_database).InsertUpdate(template));
			Assert.IsNull(new Report(m_database).GetTemplate("MeasureData.1"), "no such template");
			Config config = new Config(m_database);
			config.setValueMachine("UserMeasType.10001", "My test");
			config.setValueMachine("UserMeasType.NextNumber", "10002");
			config.setValueMachine("UserMeasType.10000.old", "Old name");
			FieldList names = MeasureTypes.TranslateNames(m_database, programType);
			Assert.AreEqual("Compliance test", names.GetField("3040"));
			Assert.AreEqual("My test", names.GetField("10001"));
			Assert.AreEqual(17, names.Count, "only numeric user type keys (and the online, generic, heating-check, compliance and cooling print types of the schema)");
			// With false as the third argument the test expects one name fewer, 16 instead of 17.
			Assert.AreEqual(16, MeasureTypes.TranslateNames(m_database, programType, false).Count);
		}

		private static FieldList MeasurementFields(string strID)
		{
			// The rows differ only in MeasurementID, so two calls give two rows with the same
			// system, type and time.
			FieldList fields = new FieldList();
			fields.AddField("MeasurementID", strID);
			fields.AddField("SystemID", "S1");
			fields.AddField("Type", "3");
			fields.AddField("MeasureTime", DateTime.Today.AddHours(10).ToString("G"));
			return fields;
		}

		private static string Protocol(string strName, params string[] astrTimeValue)
		{
			// Builds a one-channel MeasProtocol document. astrTimeValue holds time and value in
			// turn, so the pair at index i becomes element M(i/2+1). For example
			// ("t1","5","t2","6") gives M1 with Ch1 5 and M2 with Ch1 6. An odd count of strings
			// reads past the end of the array.
			string strXml = "<MeasProtocol><Channels>1</Channels><ChannelInfo1><Unit>ppm</Unit><Name>" + strName + "</Name></ChannelInfo1>";
			for (int i = 0; i < astrTimeValue.Length; i += 2)
				strXml += "<M" + (i / 2 + 1) + "><Time>" + astrTimeValue[i] + "</Time><Ch1>" + astrTimeValue[i + 1] + "</Ch1></M" + (i / 2 + 1) + ">";
			return strXml + "</MeasProtocol>";
		}

		[Test]
		public void ConnectJoinsProtocolsByTimeWithinTheWindow()
		{
			Measurement measurement = new Measurement(m_database);
			// Measurement 1 holds 10:00 and 10:01, measurement 2 holds 10:01 and 11:00, and
			// measurement 3 has an empty protocol and becomes the target of the join.
			foreach (string[] m in new[] { new[] { "1", Protocol("CO", "01/02/2020 10:00:00", "5", "01/02/2020 10:01:00", "6") },
				new[] { "2", Protocol("CO", "01/02/2020 10:01:00", "7", "01/02/2020 11:00:00", "8") }, new[] { "3", string.Empty } })
			{
				FieldList fields = new FieldList();
				fields.AddField("MeasurementID", m[0]);
				fields.AddField("SystemID", "S" + m[0]);
				fields.AddField("Type", "922");
				Assert.AreEqual(DatabaseError.NoError, measurement.Insert(fields, m[1]));
			}
			CombineProtocol combine = new CombineProtocol();
			// The window 10:00 to 10:30 drops measurement 2's 11:00 value. The " (2)" suffix tells
			// the second CO channel apart from the first in the captions.
			combine.Connect(m_database, "1", string.Empty, "2", " (2)", "3", new DateTime(2020, 1, 2, 10, 0, 0), new DateTime(2020, 1, 2, 10, 30, 0));
			// The joined protocol is read back from the target measurement's XML file in the data
			// folder.
			System.Data.DataTable table = combine.ReadProtocol(Path.Combine(m_strFolder, "M00000003.XML"), string.Empty, "922");
			Assert.AreEqual(new[] { "ppm CO", "ppm CO (2)" }, new[] { table.Columns[1].Caption, table.Columns[2].Caption });
			Assert.AreEqual(2, table.Rows.Count);
			// Rows are matched by time: at 10:01 both measurements have a value, so 6 and 7 share
			// one row.
			Assert.AreEqual(new object[] { new DateTime(2020, 1, 2, 10, 1, 0), "6", "7" }, table.Rows[1].ItemArray);
			// At 10:00 only measurement 1 has a value, so the second column shows "-".
			Assert.AreEqual("-", table.Rows[0][2]);
			// EndTime is the last joined time (10:01), not the end of the window (10:30).
			Assert.AreEqual(new DateTime(2020, 1, 2, 10, 1, 0), combine.EndTime);
			Assert.IsNotNull(measurement.GetMeasurementDetails("3", true, true), "signature follows the joined protocol");
		}
	}
}

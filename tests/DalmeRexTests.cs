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
		private string m_strFolder;
		private Database m_database;

		[SetUp]
		public void Open()
		{
			m_strFolder = Path.Combine(Path.GetTempPath(), "dalmerex-" + Guid.NewGuid().ToString("N"));
			m_database = new Database();
			Assert.AreEqual(DatabaseError.NoError, m_database.connectJET(m_strFolder));
		}

		[TearDown]
		public void Close()
		{
			m_database.disconnect();
			Directory.Delete(m_strFolder, true);
		}

		[Test]
		public void NewFolderGetsSchema()
		{
			Assert.IsTrue(File.Exists(Path.Combine(m_strFolder, Database.FileName)));
			foreach (string strTable in new[] { "Config", "ConfigLong", "Customer", "System", "Measurement", "Task", "Employee", "Formular", "SystemData", "RefrigerantStock", "Report", "DeletedID" })
				Assert.AreEqual(strTable == "Report" ? 2 : 0, m_database.GetNumberOfRows(strTable), strTable); // the online and the generic template
			Assert.AreEqual("Measurement", new Report(m_database).GetDescription("MeasureData.0"), "the generic measurement template");
		}

		[Test]
		public void ConfigValuesRoundTrip()
		{
			Config config = new Config(m_database);
			Assert.AreEqual("dflt", config.getValue("Key", "dflt"));
			Assert.AreEqual(0, config.setValue("Key", "plain"));
			config.setValue("Key", "it's new");
			config.setValueLong("Key", new string('x', 5000));
			config.setValueMachine("Key", "machine");
			config.setValueLongMachine("Key", "machine long");
			config = new Config(m_database);
			Assert.AreEqual("it's new", config.getValue("Key", "dflt"));
			Assert.AreEqual(5000, config.getValueLong("Key", "").Length);
			Assert.AreEqual("machine", config.getValueMachine("Key", "dflt"));
			Assert.AreEqual("machine long", config.getValueLongMachine("Key", "dflt"));
			Assert.AreEqual("dflt", config.getValueMachine("Other", "dflt"));
		}

		[Test]
		public void TypedConfigDefaultsAndValues()
		{
			Config config = new Config(m_database);
			Assert.IsTrue(config.CheckMeasurementSignature);
			Assert.AreEqual(Obbera350ConnectionType.USB, config.Connection350.Type);
			Assert.AreEqual(Obbera350ConnectionType.IRDA, config.Connection324.Type);
			Assert.AreEqual(new object[] { 9600u, 12, SyncConflict.HigherTime, 1 }, new object[] { config.Baudrate560, config.LoggerIntervall, config.SyncStrategie, config.SerialPortLogger });
			config.SerialPortLogger = 3;
			Assert.AreEqual("3", config.getValueMachine("SerialPortLogger", ""), "a machine key");
			Assert.AreEqual("", config.getValue("SerialPortLogger", ""));
			config.IsObbera350 = true;
			Obbera350Connection connection = new Obbera350Connection();
			connection.Type = Obbera350ConnectionType.BLUETOOTH;
			connection.Port = 4;
			config.Connection350 = connection;
			config.setValueLongMachine("Formula.7.Ratio", "a/b;2");
			Assert.IsTrue(new Config(m_database).IsObbera350);
			Assert.AreEqual(Obbera350ConnectionType.Bluetooth, new Config(m_database).Connection350.Type);
			Assert.AreEqual(4, new Config(m_database).Connection350.Port);
			CollectionAssert.AreEqual(new[] { "Ratio" }, config.GetAdditionalColumns(7));
		}

		[Test]
		public void MakeInsertAndDelete()
		{
			FieldList fields = new FieldList();
			fields.AddField("CustomerID", "1");
			fields.AddField("LastName", "O'Neill");
			m_database.CreateDbCommand(m_database.MakeInsert("Customer", fields)).ExecuteNonQuery();
			Assert.AreEqual(1, m_database.GetNumberOfRows("Customer"));
			Assert.AreEqual("O'Neill", m_database.FillDataSet("SELECT LastName FROM Customer").Tables[0].Rows[0][0]);
			Assert.AreEqual(DatabaseError.NoError, m_database.Delete("Customer", "CustomerID", "1"));
			Assert.AreEqual(0, m_database.GetNumberOfRows("Customer"));
			Assert.AreEqual(1, m_database.GetNumberOfRows("DeletedID"));
		}

		[Test]
		public void MeasurementInsertFindsDuplicate()
		{
			Measurement measurement = new Measurement(m_database);
			Assert.AreEqual(DatabaseError.NoError, measurement.Insert(MeasurementFields("1"), "<Protocol>1</Protocol>"));
			FieldList again = MeasurementFields("2");
			Assert.AreEqual(DatabaseError.DuplicateKey, measurement.Insert(again, "<Protocol>1</Protocol>"));
			Assert.AreEqual("1", again.GetField("MeasurementID"));
			Assert.AreEqual("2", measurement.GetNextMeasurementID());
			Assert.AreEqual(DateTime.Today.AddHours(10), measurement.GetMeasureTime("1"));
		}

		[Test]
		public void DuplicateKeyFromSqlite()
		{
			FieldList fields = new FieldList();
			fields.AddField("EntryID", "1");
			fields.AddField("Refrigerant", "R404A");
			RefrigerantStock stock = new RefrigerantStock(m_database);
			Assert.AreEqual(DatabaseError.NoError, stock.Insert(fields));
			Assert.AreEqual(DatabaseError.DuplicateKey, stock.Insert(fields));
			Assert.AreEqual("2", stock.GetNextEntryID());
		}

		[Test]
		public void CustomerAndSystemIDs()
		{
			Customer customer = new Customer(m_database);
			HeatingSystem system = new HeatingSystem(m_database);
			Assert.AreEqual("1", customer.GetNextCustomerID());
			FieldList fields = new FieldList();
			fields.AddField("CustomerIDShown", "K-7");
			fields.AddField("LastName", "Meyer");
			Assert.AreEqual(DatabaseError.NoError, customer.Insert(ProgramType.ObberaComSoft, fields));
			Assert.AreEqual("1", customer.GetCustomerID("K-7"));
			Assert.IsTrue(customer.IsCustomerIDUsed("K-7") && customer.IsCustomerIDOriginUsed("1") && !customer.IsCustomerIDOriginUsed("K-7"));
			Assert.IsFalse(customer.AllCustomerIDNumeric());
			foreach (string strID in new[] { "9", "10" })
			{
				fields = new FieldList();
				fields.AddField("CustomerID", strID);
				Assert.AreEqual(DatabaseError.NoError, customer.Insert(ProgramType.ObberaComSoft, fields));
			}
			Assert.AreEqual("11", customer.GetNextCustomerID(), "IDs count as numbers");
			Assert.IsTrue(customer.IsCustomerIDUsed("9"), "the shown ID defaults to the ID");
			customer.Delete("9");
			customer.Delete("10");
			fields = new FieldList();
			fields.AddField("CustomerIDShown", "K-7");
			Assert.AreEqual(DatabaseError.DuplicateKey, customer.Insert(ProgramType.ObberaComSoft, fields));
			fields = new FieldList();
			fields.AddField("CustomerID", "1");
			fields.AddField("SystemIDShown", "12");
			fields.AddField("LastName", "Meyer");
			Assert.AreEqual(DatabaseError.NoError, system.Insert(fields), "names the table lacks are left out");
			fields.SetField("TelltaleNumber", "T1");
			fields.SetField("InstallDate", new DateTime(2020, 3, 4).ToString("d"));
			Assert.IsTrue(system.Update(fields));
			Assert.AreEqual(new DateTime(2020, 3, 4), m_database.FillDataSet("SELECT InstallDate FROM System").Tables[0].Rows[0][0], "dates in the current culture are kept as dates");
			Assert.AreEqual("2", system.GetNextSystemID());
			Assert.AreEqual("1", system.GetSystemID("K-7", "12"));
			Assert.IsTrue(system.AllSystemIDNumeric());
			Assert.IsTrue(system.IsSystemIDUsed("1"));
			Assert.IsTrue(customer.Delete("1"));
			Assert.IsFalse(system.IsSystemIDUsed("1"));
		}

		[TestCase(ProgramType.ObberaComSoft)]
		[TestCase(ProgramType.Compliance)]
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
			Assert.AreEqual(4, names.Count, "only numeric user type keys (and the online and generic types of the schema)");
			Assert.AreEqual(3, MeasureTypes.TranslateNames(m_database, programType, false).Count);
		}

		private static FieldList MeasurementFields(string strID)
		{
			FieldList fields = new FieldList();
			fields.AddField("MeasurementID", strID);
			fields.AddField("SystemID", "S1");
			fields.AddField("Type", "3");
			fields.AddField("MeasureTime", DateTime.Today.AddHours(10).ToString("G"));
			return fields;
		}

		private static string Protocol(string strName, params string[] astrTimeValue)
		{
			string strXml = "<MeasProtocol><Channels>1</Channels><ChannelInfo1><Unit>ppm</Unit><Name>" + strName + "</Name></ChannelInfo1>";
			for (int i = 0; i < astrTimeValue.Length; i += 2)
				strXml += "<M" + (i / 2 + 1) + "><Time>" + astrTimeValue[i] + "</Time><Ch1>" + astrTimeValue[i + 1] + "</Ch1></M" + (i / 2 + 1) + ">";
			return strXml + "</MeasProtocol>";
		}

		[Test]
		public void ConnectJoinsProtocolsByTimeWithinTheWindow()
		{
			Measurement measurement = new Measurement(m_database);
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
			combine.Connect(m_database, "1", string.Empty, "2", " (2)", "3", new DateTime(2020, 1, 2, 10, 0, 0), new DateTime(2020, 1, 2, 10, 30, 0));
			System.Data.DataTable table = combine.ReadProtocol(Path.Combine(m_strFolder, "M00000003.XML"), string.Empty, "922");
			Assert.AreEqual(new[] { "ppm CO", "ppm CO (2)" }, new[] { table.Columns[1].Caption, table.Columns[2].Caption });
			Assert.AreEqual(2, table.Rows.Count);
			Assert.AreEqual(new object[] { new DateTime(2020, 1, 2, 10, 1, 0), "6", "7" }, table.Rows[1].ItemArray);
			Assert.AreEqual("-", table.Rows[0][2]);
			Assert.AreEqual(new DateTime(2020, 1, 2, 10, 1, 0), combine.EndTime);
			Assert.IsNotNull(measurement.GetMeasurementDetails("3", true, true), "signature follows the joined protocol");
		}
	}
}

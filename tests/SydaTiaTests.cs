using NUnit.Framework;
using SydaTia;

namespace Tests
{
    [TestFixture]
    public class SydaTiaTests
    {
        [Test]
        public void FieldList_KeepsOrderAndStoresValuesAsText()
        {
            FieldList fields = new FieldList();
            fields.AddField("CustomerID", 17);
            fields.AddField("LastName", "Miller");
            Assert.AreEqual(2, fields.Count);
            Assert.AreEqual("CustomerID", fields.GetFieldName(0));
            Assert.AreEqual("17", fields.GetField("CustomerID"));
            Assert.AreEqual("Miller", fields[1]);
            Assert.AreEqual(string.Empty, fields.GetField("City"));
        }

        [Test]
        public void FieldList_SetFieldReplacesOrAdds()
        {
            FieldList fields = new FieldList();
            fields.AddField("City", "Berlin");
            fields.SetField("City", "Paris");
            fields.SetField("ZIPCode", "75001");
            Assert.AreEqual(2, fields.Count);
            Assert.AreEqual("Paris", fields.GetField("City"));
            fields.RemoveField("City");
            Assert.IsFalse(fields.IsAvailable("City"));
            Assert.AreEqual("ZIPCode", fields.GetFieldName(0));
        }

        [Test]
        public void FieldList_CopyOrCreateTakesValueOrCreatesEmpty()
        {
            FieldList from = new FieldList();
            from.AddField("ComplFuelHeatInput", "12.5");
            FieldList fields = new FieldList();
            fields.CopyOrCreate("ComplFuelHeatInput", from);
            fields.CopyOrCreate("ComplTestDataFuelUsage", from);
            Assert.AreEqual("12.5", fields.GetField("ComplFuelHeatInput"));
            Assert.IsTrue(fields.IsAvailable("ComplTestDataFuelUsage"));
            Assert.AreEqual(string.Empty, fields.GetField("ComplTestDataFuelUsage"));
        }

        [Test]
        public void FieldList_BarcodeTableOfTheProgram()
        {
            FieldList codes = Barcode.GetCodes39();
            Assert.IsTrue(codes.IsAvailable("A"));
            Assert.AreEqual(10, codes.GetField("*").Length);
        }
    }
}

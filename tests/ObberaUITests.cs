using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Resources;
using Infragistics.Documents.Excel;
using NUnit.Framework;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Graph;
using SydaTia;

namespace Tests
{
    [TestFixture]
    public class ObberaUITests
    {
        private class Texts : ResourceManager
        {
            public override string GetString(string name, CultureInfo culture) { return name == "Error.1020" ? "Unknown error" : null; }
        }

        [Test]
        public void EntryMask_FillReadCheck()
        {
            TEntryMask mask = new TEntryMask();
            mask.AddLineText("Name", "LastName", 100, 30, TEntryMaskFilter.None, true);
            mask.AddLineText("Count", "Count", 50, 5, TEntryMaskFilter.Integer, false);
            Assert.IsFalse(mask.Check(), "required field empty");
            FieldList fields = new FieldList();
            fields.AddField("LastName", "Miller");
            fields.AddField("Count", "x1");
            mask.Fill(fields);
            Assert.IsFalse(mask.Check(), "not an integer");
            fields.SetField("Count", "12");
            mask.Fill(fields);
            Assert.IsTrue(mask.Check());
            FieldList read = new FieldList();
            mask.Read(read);
            Assert.AreEqual("Miller", read.GetField("LastName"));
            Assert.AreEqual("12", read.GetField("Count"));
        }

        private static TDataList MakeList(TColumnOrder order, params object[] values)
        {
            TDataList list = new TDataList { Sortable = true, Width = 300 };
            list.AddColumn(null, "Value", 100, "Value", order);
            list.AddColumn(null, "ID", 0, "ID");
            DataSet ds = new DataSet();
            DataTable table = ds.Tables.Add();
            table.Columns.Add("Value", values[0].GetType());
            table.Columns.Add("ID");
            for (int i = 0; i < values.Length; i++) table.Rows.Add(values[i], "ID" + i);
            list.OrderColumn = "Value";
            list.DataSet = ds;
            return list;
        }

        private static string Order(TDataList list)
        {
            string ids = string.Empty;
            foreach (System.Windows.Forms.ListViewItem item in list.Items) ids += list.GetFields(item).GetField("ID").Substring(2);
            return ids;
        }

        [Test]
        public void DataList_SortsByEachColumnOrder()
        {
            Assert.AreEqual("102", Order(MakeList(TColumnOrder.Ascending, "b", "a", "c")));
            Assert.AreEqual("201", Order(MakeList(TColumnOrder.Descending, "b", "a", "c")));
            Assert.AreEqual("102", Order(MakeList(TColumnOrder.Numeric, "10", "9", "100")));
            DateTime d = new DateTime(2020, 5, 1);
            Assert.AreEqual("120", Order(MakeList(TColumnOrder.Date, d, d.AddDays(-2), d.AddDays(-1))));
            Assert.AreEqual("021", Order(MakeList(TColumnOrder.Latest, d, d.AddDays(-2), d.AddDays(-1))));
            Assert.AreEqual("012", Order(MakeList(TColumnOrder.None, "b", "a", "c")));
        }

        [Test]
        public void DataList_SelectionEventAndExportOfSelectedRows()
        {
            TDataList list = MakeList(TColumnOrder.Ascending, "b", "a");
            TDataListSelectionEventArgs args = null;
            list.selectionEvent += (s, e) => args = e;
            list.CreateControl();
            list.Items[1].Selected = true;
            Assert.AreEqual(1, args.Index);
            Assert.AreEqual("ID0", args.FieldList.GetField("ID"));
            Workbook book = new Workbook();
            book.Worksheets.Add("obbera");
            list.ExportVisibleEntries(book, "ID", RowExportType.SelectedRow);
            Assert.AreEqual("ID0", book.Worksheets[0].Rows[1].Cells[0].Value);
            Assert.AreEqual("b", book.Worksheets[0].Rows[1].Cells[1].Value);
            Assert.IsNull(book.Worksheets[0].Rows[2].Cells[0].Value);
        }

        [Test]
        public void Error_TextFromResources()
        {
            Assert.AreEqual("Unknown error", Error.GetText(new Texts(), 1020));
            Assert.AreEqual("Error.1021", Error.GetText(new Texts(), 1021));
        }

        [Test]
        public void Graph_SettingsApplyToCurvesAddedLater()
        {
            TGraph graph = new TGraph();
            graph.Settings = "<TGraphSettings><XAxis>Clock</XAxis><Channel><Number>2</Number><AutoScale>0</AutoScale><Curve>0</Curve>"
                + "<Legend>CO</Legend><Color>255,0,0,255</Color><Min>0</Min><Max>500</Max></Channel></TGraphSettings>";
            TGraphItem o2 = graph.Items.Add(new ArrayList(), "O2");
            TGraphItem co = graph.Items.Add(new ArrayList(), "ppm CO");
            Assert.IsTrue(graph.ShowAbsoluteTime);
            Assert.AreEqual(1, o2.Curve);
            Assert.AreEqual(0, co.Curve, "hidden by the settings");
            Assert.AreEqual("CO", co.Legend);
            Assert.IsFalse(co.Autoscale);
            Assert.AreEqual(500, co.MaxValue);
            StringAssert.Contains("<Number>2</Number><AutoScale>0</AutoScale><Curve>0</Curve><Legend>CO</Legend>", graph.Settings);
        }
    }
}

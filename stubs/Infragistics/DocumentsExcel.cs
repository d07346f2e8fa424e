// Stands in for Infragistics.Documents.Excel: a workbook model written to and read from real .xls/.xlsx files through NPOI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Infragistics.Documents.Excel
{
    public enum ExcelDefaultableBoolean { Default, True, False }

    public enum WorkbookFormat { Excel97To2003, Excel2007 }

    public class WorkbookFont { public ExcelDefaultableBoolean Bold { get; set; } }

    public class WorksheetCellFormat
    {
        public WorkbookFont Font { get; } = new WorkbookFont();
        public string FormatString { get; set; }
    }

    public class WorksheetCell
    {
        public object Value { get; set; }
        public WorksheetCellFormat CellFormat { get; } = new WorksheetCellFormat();
    }

    public class WorksheetCellCollection
    {
        internal readonly SortedDictionary<int, WorksheetCell> Map = new SortedDictionary<int, WorksheetCell>();
        public WorksheetCell this[int index] { get { if (!Map.TryGetValue(index, out var c)) Map[index] = c = new WorksheetCell(); return c; } }
    }

    public class WorksheetRow
    {
        public WorksheetCellCollection Cells { get; } = new WorksheetCellCollection();
        public WorksheetCellFormat CellFormat { get; } = new WorksheetCellFormat();
    }

    public class WorksheetRowCollection
    {
        internal readonly SortedDictionary<int, WorksheetRow> Map = new SortedDictionary<int, WorksheetRow>();
        public WorksheetRow this[int index] { get { if (!Map.TryGetValue(index, out var r)) Map[index] = r = new WorksheetRow(); return r; } }
    }

    public class WorksheetColumn
    {
        /// <summary>Width in 1/256 of a character.</summary>
        public int Width { get; set; } = -1;
        public WorksheetCellFormat CellFormat { get; } = new WorksheetCellFormat();
    }

    public class WorksheetColumnCollection
    {
        internal readonly SortedDictionary<int, WorksheetColumn> Map = new SortedDictionary<int, WorksheetColumn>();
        public WorksheetColumn this[int index] { get { if (!Map.TryGetValue(index, out var c)) Map[index] = c = new WorksheetColumn(); return c; } }
    }

    public class Worksheet
    {
        internal Worksheet(string name) { Name = name; }
        public string Name { get; set; }
        public WorksheetRowCollection Rows { get; } = new WorksheetRowCollection();
        public WorksheetColumnCollection Columns { get; } = new WorksheetColumnCollection();
    }

    public class WorksheetCollection : List<Worksheet>
    {
        public Worksheet Add(string name) { var w = new Worksheet(name); Add(w); return w; }
        public Worksheet this[string name] => this.First(w => w.Name == name);
    }

    public class Workbook
    {
        private readonly WorkbookFormat? format;

        public Workbook() { }

        /// <summary>A workbook that is saved in the given format whatever the file name.</summary>
        public Workbook(WorkbookFormat format) { this.format = format; }

        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        /// <summary>Writes the workbook in its given format, else by the file name: .xlsx as Office Open XML, anything else as Excel 97-2003 (.xls).</summary>
        public void Save(string fileName)
        {
            bool xlsx = format.HasValue ? format == WorkbookFormat.Excel2007 : fileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase);
            IWorkbook wb = xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            var styles = new Dictionary<string, ICellStyle>();
            ICellStyle StyleOf(string format, bool bold, bool isDate)
            {
                if (format == null && isDate) format = "dd.mm.yyyy hh:mm:ss";
                var key = format + "|" + bold;
                if (styles.TryGetValue(key, out var st)) return st;
                st = wb.CreateCellStyle();
                if (format != null) st.DataFormat = wb.CreateDataFormat().GetFormat(format);
                if (bold) { var f = wb.CreateFont(); f.IsBold = true; st.SetFont(f); }
                return styles[key] = st;
            }
            foreach (var ws in Worksheets)
            {
                var sheet = wb.CreateSheet(ws.Name);
                foreach (var col in ws.Columns.Map.Where(c => c.Value.Width >= 0)) sheet.SetColumnWidth(col.Key, Math.Min(col.Value.Width, 255 * 256));
                foreach (var r in ws.Rows.Map)
                {
                    var row = sheet.CreateRow(r.Key);
                    foreach (var c in r.Value.Cells.Map)
                    {
                        var cell = row.CreateCell(c.Key);
                        var v = c.Value.Value;
                        switch (v)
                        {
                            case null: break;
                            case string s: cell.SetCellValue(s); break;
                            case bool b: cell.SetCellValue(b); break;
                            case DateTime d: cell.SetCellValue(d); break;
                            case IConvertible n when !(v is char): cell.SetCellValue(n.ToDouble(null)); break;
                            default: cell.SetCellValue(v.ToString()); break;
                        }
                        ws.Columns.Map.TryGetValue(c.Key, out var column);
                        var format = c.Value.CellFormat.FormatString ?? r.Value.CellFormat.FormatString ?? column?.CellFormat.FormatString;
                        bool bold = c.Value.CellFormat.Font.Bold == ExcelDefaultableBoolean.True || r.Value.CellFormat.Font.Bold == ExcelDefaultableBoolean.True
                            || column?.CellFormat.Font.Bold == ExcelDefaultableBoolean.True;
                        if (format != null || bold || v is DateTime) cell.CellStyle = StyleOf(format, bold, v is DateTime);
                    }
                }
            }
            using (var fs = File.Create(fileName)) wb.Write(fs);
        }

        /// <summary>Reads every sheet's cell values (numbers as double, texts, booleans) from an .xls or .xlsx file.</summary>
        public static Workbook Load(string fileName)
        {
            var book = new Workbook();
            IWorkbook wb;
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) wb = WorkbookFactory.Create(fs);
            for (int i = 0; i < wb.NumberOfSheets; i++)
            {
                var sheet = wb.GetSheetAt(i);
                var ws = book.Worksheets.Add(sheet.SheetName);
                foreach (IRow row in sheet)
                    foreach (var cell in row.Cells)
                    {
                        // Formulas keep only their cached result, and blank and error cells stay
                        // unset. Formats, fonts and column widths are not read at all, whereas the
                        // Infragistics library loads the whole workbook with its formatting and
                        // formulas.
                        var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                        object v = type == CellType.Numeric ? cell.NumericCellValue : type == CellType.Boolean ? cell.BooleanCellValue
                            : type == CellType.String ? cell.StringCellValue : (object)null;
                        if (v != null) ws.Rows[row.RowNum].Cells[cell.ColumnIndex].Value = v;
                    }
            }
            return book;
        }
    }
}

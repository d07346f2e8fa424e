/*
 * Writes a measurement, or the online list view, to an Excel workbook. Export gets the measurement
 * from ImportExportXML.Read and parses its Protocol text. It then fills two sheets: name/value
 * rows on "Measurement", and a grid on "Values" where ChannelInfoN and ChN elements land in column
 * N and Time in column 0. ExportOnline copies a list view's headers and cells into one sheet.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DalmeRex;
using Infragistics.Documents.Excel;
using SydaTia;

namespace ElnoRex
{
    /// <summary>Measurements and online tables as Excel workbooks (.xls, .xlsx by the file name).</summary>
    public static class ImportExportXLS
    {
        /// <summary>
        /// Sheet "Measurement": customer/system, measurement fields, extra fields, form data and the protocol's header;
        /// sheet "Values": one column per protocol channel ("Name [Unit]"), one row per reading.
        /// </summary>
        public static bool Export(ProgramType programType, Database database, string strFile, string strMeasurementID, bool bCheckSignature, bool bWithFormData, FieldList extraFields)
        {
            FieldList formData;
            FieldList fields = ImportExportXML.Read(database, strMeasurementID, bCheckSignature, bWithFormData, out formData);
            if (fields == null)
                return false;
            XmlDocument protocol = new XmlDocument();
            // No DTD or external resource is resolved while the protocol text is parsed.
            protocol.XmlResolver = null;
            try
            {
                protocol.LoadXml(fields.GetField("Protocol"));
            }
            catch (XmlException)
            {
                return false;
            }
            fields.RemoveField("Protocol");

            // The format follows only the extension: "a.XLSX" gives Excel 2007, while "a.xls" or
            // any other name gives Excel 97-2003.
            Workbook workbook = new Workbook(strFile.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) ? WorkbookFormat.Excel2007 : WorkbookFormat.Excel97To2003);
            Worksheet header = workbook.Worksheets.Add("Measurement");
            header.Columns[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
            int iRow = 0;
            // Rows go in this order: details, fields, extra fields, form data. A null list adds
            // nothing, and iRow keeps counting so protocol header elements append below.
            foreach (FieldList list in new FieldList[] { new Measurement(database).GetDetailsData(strMeasurementID), fields, extraFields, formData })
                if (list != null)
                    for (int i = 0; i < list.Count; i++)
                        AddLine(header, iRow++, list.GetFieldName(i), list.GetField(i));

            Worksheet values = workbook.Worksheets.Add("Values");
            values.Rows[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
            values.Rows[0].Cells[0].Value = "Time";
            int iValueRow = 1;
            foreach (XmlNode node in protocol.DocumentElement.ChildNodes)
            {
                if (!(node is XmlElement))
                    continue;
                Match channel = Regex.Match(node.Name, @"^ChannelInfo(\d+)$");
                // ChannelInfo2 fills row 0, column 2, e.g. "Temperature [°C]"; a missing Name or
                // Unit leaves that part empty, as in " []".
                if (channel.Success)
                {
                    values.Rows[0].Cells[int.Parse(channel.Groups[1].Value)].Value = Text(node, "Name") + " [" + Text(node, "Unit") + "]";
                }
                else if (Regex.IsMatch(node.Name, @"^M\d+$"))
                {
                    // Each M element is one sheet row from row 1 on; the order of the elements
                    // chooses the row, not the number in the name.
                    foreach (XmlNode value in node.ChildNodes)
                    {
                        Match column = Regex.Match(value.Name, @"^Ch(\d+)$");
                        // Values are parsed with the invariant culture, so "12.5" becomes the
                        // number 12.5 in column N; text that is no number stays text.
                        if (column.Success)
                            values.Rows[iValueRow].Cells[int.Parse(column.Groups[1].Value)].Value = Number(value.InnerText, NumberFormatInfo.InvariantInfo);
                        else if (value.Name == "Time")
                            values.Rows[iValueRow].Cells[0].Value = value.InnerText;
                    }
                    iValueRow++;
                }
                else if (node.ChildNodes.Count == 1 && node.FirstChild is XmlText)
                {
                    // Any other element with exactly one text child becomes one more name/value
                    // row on the header sheet; elements with child elements are skipped.
                    AddLine(header, iRow++, node.Name, node.InnerText);
                }
            }
            workbook.Save(strFile);
            return true;
        }

        /// <summary>The online table as shown: extra fields first, then the column headers and every line.</summary>
        public static void ExportOnline(Database database, ListView table, FieldList extraFields, string strFile)
        {
            Workbook workbook = new Workbook();
            Worksheet sheet = workbook.Worksheets.Add("Online");
            int iRow = 0;
            if (extraFields != null)
            {
                for (int i = 0; i < extraFields.Count; i++)
                    AddLine(sheet, iRow++, extraFields.GetFieldName(i), extraFields.GetField(i));
                // One empty row separates the extra fields from the table headers.
                iRow++;
            }
            sheet.Rows[iRow].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
            for (int i = 0; i < table.Columns.Count; i++)
                sheet.Rows[iRow].Cells[i].Value = table.Columns[i].Text;
            foreach (ListViewItem item in table.Items)
            {
                iRow++;
                // Cells are parsed with the current culture, as the list view shows them; under a
                // culture with a decimal comma "1,5" becomes 1.5.
                for (int i = 0; i < item.SubItems.Count; i++)
                    sheet.Rows[iRow].Cells[i].Value = Number(item.SubItems[i].Text, NumberFormatInfo.CurrentInfo);
            }
            workbook.Save(strFile);
        }

        private static void AddLine(Worksheet sheet, int iRow, string strName, string strValue)
        {
            sheet.Rows[iRow].Cells[0].Value = strName;
            sheet.Rows[iRow].Cells[1].Value = strValue;
        }

        private static string Text(XmlNode node, string strChild)
        {
            XmlNode child = node.SelectSingleNode(strChild);
            // A missing child gives an empty string rather than null.
            return child == null ? string.Empty : child.InnerText;
        }

        /// <summary>A number stays a number in the sheet; any other text stays text.</summary>
        private static object Number(string strText, NumberFormatInfo format)
        {
            double dValue;
            // NumberStyles.Float takes signs, a decimal point and exponents but no thousands
            // separators, so "1e3" becomes 1000 while "1,000" under the invariant culture stays
            // text.
            if (double.TryParse(strText, NumberStyles.Float, format, out dValue))
                return dValue;
            return strText;
        }
    }
}

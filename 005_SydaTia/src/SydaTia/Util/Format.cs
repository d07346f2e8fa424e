/*
 * Builds texts for logging: an exception with all its inner exceptions, and every column of a data
 * row.
 */
using System;
using System.Data;
using System.Text;

namespace SydaTia
{
    /// <summary>Texts of exceptions and data rows for log files.</summary>
    public static class Format
    {
        public static string Exception(Exception ex)
        {
            StringBuilder text = new StringBuilder();
            // Exceptions run from outer to inner, joined by " ---> ", as in "System.Exception: a
            // ---> System.IO.IOException: b"; only the outermost exception's stack trace follows.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e != ex)
                    text.Append(" ---> ");
                text.Append(e.GetType().FullName).Append(": ").Append(e.Message);
            }
            return text.Append(Environment.NewLine).Append(ex.StackTrace).ToString();
        }

        public static string DataRow(DataRow row)
        {
            StringBuilder text = new StringBuilder();
            // Each column is written as name=value, and every pair, the last included, ends in ";
            // ".
            foreach (DataColumn column in row.Table.Columns)
                text.Append(column.ColumnName).Append('=').Append(row[column]).Append("; ");
            return text.ToString();
        }
    }
}

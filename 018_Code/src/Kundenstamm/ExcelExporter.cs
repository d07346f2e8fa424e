using System;
using System.Windows.Forms;
using Infragistics.Documents.Excel;
using Microsoft.Win32;

namespace Obbera.Modul.Customer
{
    /// <summary>
    /// Exports list entries into an Excel file: Init asks for the file, CreateWorkbook gives the book to fill, SaveWorkbook writes it.
    /// </summary>
    class ExcelExporter
    {
        private string m_strFileName;
        private Workbook m_workbook;

        /// <summary>
        /// The file name is stored whatever the dialog returns, so callers should go on only when
        /// the result is OK.
        /// </summary>
        public DialogResult Init()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Excel files (*.xlsx)|*.xlsx|Excel 97-2003 files (*.xls)|*.xls";
                dialog.DefaultExt = "xlsx";
                dialog.OverwritePrompt = true;
                DialogResult result = dialog.ShowDialog();
                m_strFileName = dialog.FileName;
                return result;
            }
        }

        /// <summary>
        /// Each call replaces the book that SaveWorkbook writes.
        /// </summary>
        public Workbook CreateWorkbook()
        {
            m_workbook = new Workbook();
            return m_workbook;
        }

        /// <summary>
        /// Init and CreateWorkbook must have run before this.
        /// </summary>
        public void SaveWorkbook()
        {
            m_workbook.Save(m_strFileName);
        }

        /// <summary>
        /// Main version of the installed Excel (e.g. 12 for Excel 2007), 0 when there is none.
        /// </summary>
        public static int GetExcelVersionFromRegistry()
        {
            // The default value of CurVer has the form "Excel.Application.12"; the part after the
            // last dot is the version, here 12.
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"Excel.Application\CurVer"))
            {
                string strValue = key == null ? null : key.GetValue(null) as string;
                int iVersion;
                // A missing key, a missing value or a non-numeric tail all give 0; a value without
                // a dot is parsed whole, since LastIndexOf then gives -1 and Substring starts at
                // 0.
                if (strValue == null || !int.TryParse(strValue.Substring(strValue.LastIndexOf('.') + 1), out iVersion))
                    return 0;
                return iVersion;
            }
        }
    }
}

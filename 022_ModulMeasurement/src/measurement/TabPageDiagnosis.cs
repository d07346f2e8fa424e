/*
 * Provides a tab page with an info text and one button that packs a measurement's diagnosis data
 * into a ZIP archive at a path the user picks. The button handler reads the measurement's form
 * fields to get the building post code for the suggested file name. It then exports the
 * measurement to a temporary XML file and writes that file into the archive. Next it adds, when
 * present, the system image, the non-empty form fields as XML and the system schema XML, found
 * through the formular ID. Each entry is read fully into memory so that its size and CRC can be
 * set before it is written.
 */
using System;
using System.Drawing;
using Obbera.Modul;
using DalmeRex;
using Obbera.UI.Errors;
using Infragistics.Win;
using Appearance = Infragistics.Win.Appearance;
using Infragistics.Win.UltraWinTabControl;
using Obbera.UI.Controls;
using System.Resources;
using SydaTia;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace Obbera.Modul.Measurement
{
	using ImportExportXML = ElnoRex.ImportExportXML;
    /// <summary>
    /// Diagnosis tab for one measurement; the constructor stores the measurement ID, serial number
    /// and start time used for the archive name, and Init creates the controls.
    /// </summary>
    class TabPageDiagnosis : TabPageView
    {
        private Database m_database;
        private ResourceManager m_rm;
        private string m_strMeasurementID;
        private string m_strSerialNumber;
        private int m_iType;
        private DateTime m_startTime;

        private TInfoBox m_infoBox;
        private TButtonX m_buttonAnalysis;

        public TabPageDiagnosis(Database database, ResourceManager rm, string strMeasurementID, int iType, string strSerialNumber, DateTime startTime)
        {
            m_database = database;
            m_rm = rm;
            m_strMeasurementID = strMeasurementID;
            m_iType = iType;
            m_strSerialNumber = strSerialNumber;
            m_startTime = startTime;

            this.Text = Localize.GetText(m_rm, "Tab.Diagnosis.Text");

            // The colour of the top-left pixel becomes transparent, so the tab icon shows without
            // its box.
            Bitmap bmp = (Bitmap)m_rm.GetObject("Tab.EnergyMonitor.Image");
            bmp.MakeTransparent(bmp.GetPixel(0, 0));
            Appearance app = new Appearance();
            app.Image = bmp;
            this.Appearance = app;
        }

        // ***********************************************************************
        // Public methods
        // ***********************************************************************

        public override void Init()
        {
            m_infoBox = new TInfoBox();
            m_infoBox.Text = Localize.GetText(m_rm, "Infobox.PrepareDiagnosis.Text");

            this.TabPage.Controls.Add(m_infoBox);

            this.m_buttonAnalysis = new TButtonX(m_rm, "Export");
            this.m_buttonAnalysis.Click += new EventHandler(OnButtonAnalysis);
            this.TabPage.Controls.Add(this.m_buttonAnalysis);

            // Event: Resize
            OnResizePage(this, EventArgs.Empty);
            this.TabPage.Resize += new EventHandler(OnResizePage);
        }

        // ***********************************************************************
        // Private methods
        // ***********************************************************************

        /// <summary>
        /// Die Grösse der Controls wird an die Grösse der TabPage angepasst
        /// </summary>
        private void OnResizePage(Object sender, EventArgs e)
        {
            this.m_infoBox.Left = 10;
            this.m_infoBox.Top = 10;
            // The info box spans the page minus 10 px on the left and 14 px on the right, at a
            // fixed 80 px height; the button sits 30 px below it.
            this.m_infoBox.Width = this.TabPage.Width - 24;
            this.m_infoBox.Height = 80;

            m_buttonAnalysis.Left = m_infoBox.Left;
            m_buttonAnalysis.Top = m_infoBox.Bottom + 30;
        }


        /// <summary>
        /// Erzeuge eine ZIP-Datei zur Analyse / Diagnose
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonAnalysis(Object sender, EventArgs e)
        {
            // PLZ in Dateiname
            DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
            // The formular ID links the measurement to its form fields and to the T-prefixed
            // system files that are added further down.
            string strFormularID = measurement.GetFormularID(m_strMeasurementID);
            FieldList fields = new FieldList();
            Formular formular = new Formular(m_database);
            formular.GetFormularDetails(strFormularID, false, fields);
            string strPostCode = fields.GetField("BuildingPostCode");

            // Prepare save zip dialog
            String title =
                // Serialnummer (8 stellig mit führenden Nullen)
                m_strSerialNumber.PadLeft(8, '0') +
                // Datum
                "-" + m_startTime.ToString("yyMMdd") +
                // Plz (50xx)
                "-" + (strPostCode.Length == 0 ? "00000" : strPostCode);

            String fName = title + ".zip";
            // Every character that is not a word character, dot or hyphen becomes an underscore,
            // for example a space in the post code; the ZIP entry name below uses the unaltered
            // title.
            fName = System.Text.RegularExpressions.Regex.Replace(fName, @"[^\w\.-]", "_"); // Remove unwanted characters in filename
            SaveFileDialog dlgSave = new SaveFileDialog();
            dlgSave.AddExtension = true;
            dlgSave.CheckPathExists = true;
            dlgSave.ValidateNames = true;
            dlgSave.FileName = fName;
            dlgSave.Filter = Localize.GetText(m_rm, "ZIPFile") + " (*.zip) | *.zip";
            DialogResult result = dlgSave.ShowDialog();

            // Cancelling the dialog creates no archive.
            if (result != DialogResult.OK)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            // XML for diagnosis
            String tempFile = Path.GetTempPath() + "EMonAnalysis.xml";
            Config config = new Config(m_database);
            if (!ImportExportXML.Export(m_database, tempFile, this.m_strMeasurementID, config.CheckMeasurementSignature, true, null))
            {
                return;
            }

            // Create zip
            ICSharpCode.SharpZipLib.Checksums.Crc32 crc = 
                new ICSharpCode.SharpZipLib.Checksums.Crc32();
            ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipFile = 
                new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(dlgSave.FileName));
            zipFile.SetLevel(9);    // 0 - store only to 9 - compression
            
            // XML-Datei
            FileStream stream = File.OpenRead(tempFile);
            // The whole file is read into memory so that Size and Crc can be set on the entry
            // before PutNextEntry.
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            ICSharpCode.SharpZipLib.Zip.ZipEntry entry = 
                new ICSharpCode.SharpZipLib.Zip.ZipEntry(title + ".xml");
            entry.DateTime = DateTime.Now;
            entry.Size = stream.Length;
            stream.Close();
            crc.Reset();
            crc.Update(buffer);
            entry.Crc = crc.Value;
            zipFile.PutNextEntry(entry);
            zipFile.Write(buffer, 0, buffer.Length);

            // Hydraulische Anlage (Bild)
            string systemImagePath = m_database.Directory + Path.DirectorySeparatorChar + "T" + strFormularID.PadLeft(8, '0') + ".bmp";
            if (File.Exists(systemImagePath))
            {
                stream = File.OpenRead(systemImagePath);
                buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry("HydraSystem.bmp");
                entry.DateTime = DateTime.Now;
                entry.Size = stream.Length;
                stream.Close();
                crc.Reset();
                crc.Update(buffer);
                entry.Crc = crc.Value;
                zipFile.PutNextEntry(entry);
                zipFile.Write(buffer, 0, buffer.Length);
            }

            // Beschreibung der Anlage
            if (fields.Count > 0)
            {
                // create xml-string
                StringWriter t = new StringWriter();
                XmlTextWriter sw = new XmlTextWriter(t);
                sw.Formatting = Formatting.Indented;
                sw.WriteStartDocument();
                sw.WriteStartElement("FormData");

                for (int i = 0; i < fields.Count; i++)
                {
                    string val = fields.GetField(i);
                    if (val.Length > 0)
                    {
                        sw.WriteElementString(fields.GetFieldName(i), val);
                    }
                }

                sw.WriteEndElement();
                sw.WriteEndDocument();
                sw.Close();
                // The XML goes through a temp file and is read back like the other entries; if
                // writing that file throws, the handler returns without adding this entry or any
                // later one.
                string strPath = Path.GetTempPath() + "$Formular$.xml";
                try
                {
                    StreamWriter file = new StreamWriter(strPath);
                    file.Write(t.ToString());
                    file.Close();

                }
                catch
                {
                    return;
                }

                stream = File.OpenRead(strPath);
                buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry("Formular.xml");
                entry.DateTime = DateTime.Now;
                entry.Size = stream.Length;
                stream.Close();
                crc.Reset();
                crc.Update(buffer);
                entry.Crc = crc.Value;
                zipFile.PutNextEntry(entry);
                zipFile.Write(buffer, 0, buffer.Length);
                // The temp file is deleted once its content is in the archive.
                File.Delete(strPath);
            }


            // Hydraulische Anlage (schematisch)
            string systemPath = m_database.Directory + Path.DirectorySeparatorChar + "T" + strFormularID.PadLeft(8, '0') + ".xml";
            if (File.Exists(systemPath))
            {
                stream = File.OpenRead(systemPath);
                buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry("HydraSystem.xml");
                entry.DateTime = DateTime.Now;
                entry.Size = stream.Length;
                stream.Close();
                crc.Reset();
                crc.Update(buffer);
                entry.Crc = crc.Value;
                zipFile.PutNextEntry(entry);
                zipFile.Write(buffer, 0, buffer.Length);
            }

            // Finish writes the archive's central directory; the info message 18048 follows only
            // after the stream is closed.
            zipFile.Finish();
            zipFile.Close();

            Error.showInfo(m_rm, 18048);
        }
    }
}

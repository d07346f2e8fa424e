/*
 * Provides a form-filling tab for the heating check. Init creates the zoom buttons, a hints
 * checkbox, a status info box and a FormEditControl, then resets SystemDataID to empty, which
 * disables the tab and loads a blank form until a caller assigns a real ID. SetFormular loads the
 * XML template chosen by language and FormularID and fills it with the stored system data.
 * ShowState rates the form as Empty, Error or OK, updates the tab image and raises StateChanged.
 * Edits set a dirty flag, and SaveData merges the changed fields into the stored record when the
 * tab is left or SaveConfig is called. Subclasses set FormularID in their constructor, before Init
 * loads the form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using System.Resources;

using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Obbera;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.ToolPackage;
using Obbera.UI.Errors;
using BrateVan;
using ElnoRex;

namespace Obbera.Modul.HeatingSystem
{
    class TabPageDataEntry : TabPageHeatingcheck
    {
        /// <summary>
        /// Form template number: SetFormular builds the file name from it, the value 2000 makes
        /// zoom changes persist, and 2020 turns on the automatic note and the storing of the
        /// Schlussformel setting.
        /// </summary>
        protected int FormularID
        {
            get { return m_iFormularID;  }
            set { m_iFormularID = value; }
        }
    
    
        //Variablen
        private Database m_database;
        private ResourceManager m_rm;
        private ProgramType m_programType;
        private string m_strSystemDataID;

        private TReport m_report;
        protected FormEditControl m_formEditControl;
        /// <summary>
        /// Becomes true when the form control reports an edit; SaveData writes only while it is
        /// set, and both SetFormular and a completed save clear it.
        /// </summary>
        private bool m_bDirty;

        private TInfoBox m_infoBoxState;

        /// <summary>
        /// Last result of ShowState, exposed through State; it is Empty until the first check.
        /// </summary>
        private HeatingcheckState m_state;

        ReportPluginManager m_reportPluginManager;

        private int m_iFormularID;

        private TButtonX m_buttonZoomOut;
        private TButtonX m_buttonZoomIn;

        private TCheckBox m_checkHint;


        public TabPageDataEntry(Database database, ResourceManager rm, string strSystemID, ProgramType programType)
        {
            // Default template number; subclass constructors overwrite it after this constructor
            // has run.
            m_iFormularID = 1000;

            m_database = database;
            m_rm = rm;
            m_strSystemDataID = strSystemID;
            m_programType = programType;
            m_bDirty = false;
            Tag = "DataEntryHeatingcheck";

            Bitmap image = (Bitmap)m_rm.GetObject("Question.Bitmap16");
            // MakeTransparent treats the top-left pixel's colour as the background. ShowState
            // later swaps this question-mark image for the pencil, OK or error image.
            image.MakeTransparent(image.GetPixel(0, 0));
            Appearance.Image = image;

            m_state = HeatingcheckState.Empty;
        }

        /// <summary>
        /// Needs the tab to be attached to its TabControl already, because it adds controls to
        /// TabPage and subscribes to TabControl.SelectedTabChanged.
        /// </summary>
        public override void Init()
        {
            m_reportPluginManager = new ReportPluginManager();

            // zoom in button
            m_buttonZoomIn = new TButtonX(m_rm, "ZoomIn");
            m_buttonZoomIn.Click += this.OnZoomIn;
            TabPage.Controls.Add(m_buttonZoomIn);

            // zoom out button
            m_buttonZoomOut = new TButtonX(m_rm, "ZoomOut");
            m_buttonZoomOut.Click += this.OnZoomOut;
            TabPage.Controls.Add(m_buttonZoomOut);

            // Hint checkbox
            m_checkHint = new TCheckBox();
            m_checkHint.AutoSize = true;
            m_checkHint.Text = Localize.GetText(m_rm, "Label.ShowHints.Text");
            m_checkHint.CheckedChanged += this.OnHintChanged;
            TabPage.Controls.Add(m_checkHint);

            // info box
            m_infoBoxState = new TInfoBox();
            m_infoBoxState.ImageTop = true;
            TabPage.Controls.Add(m_infoBoxState);

            // form
            Config m_config = new Config(m_database);

            m_formEditControl = new FormEditControl(m_database);
            m_formEditControl.EntryFieldChanged += this.OnEntryFieldChanged;
            m_formEditControl.Dirty += this.OnDirty;
            // When the config key is missing, the default "1" means hints are shown.
            m_formEditControl.ShowHints = m_config.getValue("Heatingcheck.ShowHints", "1") == "1";

            TabPage.Controls.Add(m_formEditControl);
            

            // Uses the setter rather than the field, so the tab is disabled, an empty form is
            // loaded and a first state is computed; this needs m_formEditControl and
            // m_infoBoxState to exist already.
            SystemDataID = string.Empty;


            // Events
            TabControl.SelectedTabChanged += this.OnSelectedTabChanged;

            // Form resizing
            TabPage.Resize += this.OnResizePage;

            OnResizePage(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each assignment reloads the form and re-evaluates the state, and an empty ID disables
        /// the tab. A null value would throw at the Length check.
        /// </summary>
        public override string SystemDataID
        {
            set
            {
                m_strSystemDataID = value;
                Enabled = m_strSystemDataID.Length > 0;
                SetFormular();
                ShowState();
            }
        }

        /// <summary>
        /// The form control gets the page width minus 174 px (two 22 px margins and a 130 px side
        /// column); the zoom buttons, hint checkbox and the 130×150 state box sit in that column.
        /// Example: an 800×600 page gives a 626×580 form, the side column starts at x 651, and the
        /// state box top is 590 − 150 − 70 = 370.
        /// </summary>
        private void OnResizePage(object sender, EventArgs e)
        {
            m_formEditControl.Left = 10;
            m_formEditControl.Top = 10;
            m_formEditControl.Width = TabPage.Width - 2*22 - 130;
            m_formEditControl.Height = TabPage.Height - 20;

            m_buttonZoomIn.Left = m_formEditControl.Right + 15;
            m_buttonZoomIn.Top = 10;

            m_buttonZoomOut.Left = m_formEditControl.Right + 15;
            m_buttonZoomOut.Top = m_buttonZoomIn.Bottom + 10;

            m_checkHint.Top = m_buttonZoomOut.Bottom + 20;
            m_checkHint.Left = m_buttonZoomIn.Left;

            m_infoBoxState.Left = m_formEditControl.Right + 15;
            m_infoBoxState.Height = 150;
            m_infoBoxState.Width = 130;
            m_infoBoxState.Top = m_formEditControl.Bottom - m_infoBoxState.Height - 70;
    }

        /// <summary>
        /// The template path is the database directory plus "D", the LCID of the current location
        /// padded to six digits, and the form number. If that file does not exist, the all-zero
        /// variant is used instead. Example: LCID 1031 with form 2000 gives D0010312000.xml,
        /// falling back to D0000002000.xml.
        /// </summary>
        protected virtual void SetFormular()
        {
            string strIDFormularID = m_iFormularID.ToString();

            // read report
            m_report = new TReport(m_database);
            string strFileName = m_database.Directory + Path.DirectorySeparatorChar + "D" + Localize.Location.LCID.ToString().PadLeft(6, '0') + strIDFormularID + ".xml";
            if (!File.Exists(strFileName))
                strFileName = m_database.Directory + Path.DirectorySeparatorChar + "D000000" + strIDFormularID + ".xml";
            m_report.ReadTemplate(strFileName, ReportType.DataInput, m_programType);  

            // set report to form
            Config m_config = new Config(m_database);
            // Zoom is read from config with 150 as the default; a non-numeric stored value makes
            // Convert.ToInt32 throw.
            m_report.Zoom = Convert.ToInt32(m_config.getValue("Heatingcheck.DataEntry.Zoom", "150"));
            m_formEditControl.Report = m_report;

            // fill form
            SystemData m_systemData = new SystemData(m_database);
            FieldList m_dataFields = new FieldList();
            
            if (m_strSystemDataID.Length > 0)
            {
                // Read errors are swallowed, so a missing or unreadable record leaves the form
                // unfilled instead of stopping the tab.
                try
                {
                    m_systemData.GetSystemData(m_strSystemDataID, m_dataFields);
                }
                catch { };
            }

            // autonote
            if ((m_iFormularID == 2020) && (Selected))
            {
                m_reportPluginManager.GetDataFromPlugin(3010, m_dataFields);
                string strAuto = m_dataFields.GetField("AutoBemerkungen");
                string strEmpf = m_dataFields.GetField("Heizungscheck.Empfehlung");
                if (strAuto != strEmpf)
                {
                    bool question = true;
                    if (strAuto.Length > 0)
                        question = Error.showQuestion(m_rm , 11072);
                    if (question)
                    {
                        m_dataFields.SetField("AutoBemerkungen", m_dataFields.GetField("Heizungscheck.Empfehlung"));
                        m_dataFields.SetField("Bemerkungen" , m_dataFields.GetField("Heizungscheck.Empfehlung"));
                        m_systemData.SetSystemData(m_strSystemDataID, m_dataFields);
                    }
                }
            }

            // Schlussformel
            m_dataFields.SetField("Schlussformel", m_config.getValueLong("Heatingcheck.Schlussformel", string.Empty));

            // Bindungen befüllen
            m_formEditControl.FieldsData = m_dataFields;
            
            // Cleared after loading, so only edits made after this point cause SaveData to write.
            m_bDirty = false;
        }
        
        #region navigate in list
        private void OnNextPage(object sender, EventArgs e)
        {
            m_report.ActualPage = m_report.ActualPage  + 1;
            m_formEditControl.FindTopLeftField();
            m_formEditControl.Invalidate();
        }

        private void OnPreviousPage(object sender, EventArgs e)
        {
           m_report.ActualPage = m_report.ActualPage - 1;
           m_formEditControl.FindTopLeftField();
           m_formEditControl.Invalidate();
        }

        /// <summary>
        /// Each step multiplies by 1.1 and truncates, with a cap of 500; for example 150 becomes
        /// 165, then 181. Only form 2000 stores the new value in config.
        /// </summary>
        private void OnZoomIn(object sender, EventArgs e)
        {
            int iZoom = (int)(m_report.Zoom * 1.1);
            if (iZoom > 500)
                iZoom = 500;
            m_report.Zoom = iZoom;
            m_formEditControl.Invalidate();
            if (m_iFormularID == 2000)
            {
                Config config = new Config(m_database);
                config.setValue("Heatingcheck.DataEntry.Zoom", iZoom.ToString());
            }
        }

        /// <summary>
        /// Divides by 1.1 and truncates, with a floor of 20; for example 150 becomes 136. Only form
        /// 2000 stores the new value in config.
        /// </summary>
        private void OnZoomOut(object sender, EventArgs e)
        {
         int iZoom = (int)(m_report.Zoom / 1.1);
            if (iZoom < 20)
                iZoom = 20;
            m_report.Zoom = iZoom;
            m_formEditControl.Invalidate();
            if (m_iFormularID == 2000)
            {
                Config config = new Config(m_database);
                config.setValue("Heatingcheck.DataEntry.Zoom", iZoom.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Re-evaluates the state on every edit, so the tab image follows the input.
        /// </summary>
        private void OnDirty(object sender, EventArgs e)
        {
            m_bDirty = true;
            ShowState();
        }

        /// <summary>
        /// The order matters: leaving this tab saves its edits before another tab loads. Entering
        /// it reloads the hint setting and the form from storage, so changes made on other tabs
        /// show up. Changing the checkbox value here also raises OnHintChanged, which writes the
        /// same value back to config.
        /// </summary>
        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {            
            // save data
            if (e.PreviousSelectedTab == this)
                 SaveData();
            
            // refill data and show
            if (e.Tab == this)
            {
                Config m_config = new Config(m_database);
                m_checkHint.Checked = m_config.getValue("Heatingcheck.ShowHints", "1") == "1";
                m_formEditControl.ShowHints = m_checkHint.Checked;
                SetFormular();
                ShowState();
                m_formEditControl.Invalidate();
                m_formEditControl.Focus();
            }
        }

        /// <summary>
        /// Goes through the same checks as SaveData, so an unchanged form writes nothing.
        /// </summary>
        public override void SaveConfig()
        {
            SaveData();
        }

        /// <summary>
        /// Writes only when an ID is set and edits are pending. It re-reads the stored record, lays
        /// the form's changed fields over it and writes the whole record back, so fields that are
        /// not on this form are kept.
        /// </summary>
        private void SaveData()
        {
            if (m_strSystemDataID.Length == 0)
                return;

            if (!m_bDirty)
                return;

            ShowState();

            SystemData m_systemData = new SystemData(m_database);

            FieldList m_dataFields = new FieldList();

            try
            {
                // If the read fails, the record is written with only the form's changed fields.
                m_systemData.GetSystemData(m_strSystemDataID , m_dataFields);
            }
            catch { };

            // Bearbeitete Daten abholen
            m_formEditControl.SetChangedFieldsData(m_dataFields);

            m_systemData.SetSystemData(m_strSystemDataID, m_dataFields);

            m_bDirty = false;

            // Schlussformel setzen
            if (m_iFormularID == 2020)
            {
                Config m_config = new Config(m_database);
                m_config.setValueLong("Heatingcheck.Schlussformel", m_dataFields.GetField("Schlussformel"));
            }
        }

        public override HeatingcheckState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// An empty form goes straight to the Empty state with the pencil image. Otherwise the
        /// required check runs before the limits check, so when both fail the info box shows the
        /// out-of-limits text. Every path ends in OnStateChanged, so listeners are told about each
        /// evaluation, even when the state has not changed.
        /// </summary>
        protected void ShowState()
        {
            bool bOK = true;

            if (m_formEditControl.CheckEmpty())
            {
                Bitmap image = (Bitmap)m_rm.GetObject("Pencil.Bitmap16");
                image.MakeTransparent(image.GetPixel(0, 0));
                Appearance.Image = image;
                
                m_infoBoxState.Text = Localize.GetText(m_rm , "Info.FormEmpty.Text");
                m_infoBoxState.Icon = (Icon)m_rm.GetObject("Pencil.Icon");
                m_state = HeatingcheckState.Empty;
                OnStateChanged();
                return;
            }

            // Pflicht nicht gefüllt
            if (!m_formEditControl.CheckRequired())
            {
                bOK = false;
                m_infoBoxState.Text = Localize.GetText(m_rm , "Info.RequiredMissing.Text");
            }

            // Außerhalb Grenzwerte
            if (!m_formEditControl.CheckLimits())
            {
                bOK = false;
                m_infoBoxState.Text = Localize.GetText(m_rm , "Info.OutOfLimits.Text");
            }

            if (bOK)
            {
                Bitmap image = (Bitmap)m_rm.GetObject("OK.Bitmap16");
                image.MakeTransparent(image.GetPixel(0, 0));
                Appearance.Image = image;

                m_infoBoxState.Text = Localize.GetText(m_rm , "Info.FormularOK.Text");
                m_infoBoxState.Icon = (Icon)m_rm.GetObject("OK.Icon");
                m_state = HeatingcheckState.OK;
                OnStateChanged();
            }
            else
            {
                Bitmap image = (Bitmap)m_rm.GetObject("Error.Bitmap16");
                image.MakeTransparent(image.GetPixel(0, 0));
                Appearance.Image = image;

                m_infoBoxState.Icon = (Icon)m_rm.GetObject("Error.Icon");
                m_state = HeatingcheckState.Error;
                OnStateChanged();
            }
        }

        private void OnEntryFieldChanged(object sender, EntryFieldChangedEventArgs e)
        {
            string strHint = string.Empty;
            if (e.Required)
                strHint = Localize.GetText(m_rm, "Label.MandatoryField.Text");
            if (!float.IsNaN(e.MinValue))
            {
                if (strHint.Length > 0)
                    strHint = strHint + System.Environment.NewLine;
                strHint = strHint + Localize.GetText(m_rm, "Label.Min.Text") + ": " + e.MinValue.ToString();
            }

            if (!float.IsNaN(e.MaxValue))
            {
                if (strHint.Length > 0)
                    strHint = strHint + System.Environment.NewLine;
                strHint = strHint + Localize.GetText(m_rm, "Label.Max.Text") + ": " + e.MaxValue.ToString();
            }

            if (strHint.Length == 0)
                strHint = Localize.GetText(m_rm, "Label.EnterValue.Text");
        }

        /// <summary>
        /// The checkbox is stored as "1" or "0", and the control then reads the value back from
        /// config, so it follows the stored setting.
        /// </summary>
        private void OnHintChanged(object sender, EventArgs e)
        {
            Config m_config = new Config(m_database);
            m_config.setValue("Heatingcheck.ShowHints",m_checkHint.Checked ? "1" : "0");
            m_formEditControl.ShowHints = m_config.getValue("Heatingcheck.ShowHints", "1") == "1";
        }
    }
}

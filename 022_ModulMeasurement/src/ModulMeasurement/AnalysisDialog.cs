/*
 * Lets the user choose, for one measure type, which of five analysis checkboxes (min, max, mean,
 * standard deviation, ranges) are set, and keeps the choice in the database-backed Config. The
 * constructor builds the whole layout in code, then loads five flags stored under keys made of a
 * fixed prefix plus the measure type number. OnButtonOK writes the same five keys back and closes
 * with DialogResult.OK. OnButtonCancel closes with DialogResult.Cancel and writes nothing. A flag
 * counts as set only when its stored text is exactly "1".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Resources = System.Resources;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Infragistics.Win.UltraWinTabControl;
using ElnoRex;
using Infragistics.Win.UltraWinToolbars;

namespace Obbera.Modul.Measurement
{
    /// <summary>
    /// Dialog to change the analysis values
    /// </summary>
    public class AnalysisDialog : Form
    {
        private Resources.ResourceManager m_rm;
        Database m_database;
        /// <summary>
        /// Appended to every config key, so each measure type keeps its own five flags; for type 3
        /// the keys are MeasureMin.3, MeasureMax.3 and so on.
        /// </summary>
        private int m_iMeasureType;
        TCheckBox m_checkMin;
        TCheckBox m_checkMax;
        TCheckBox m_checkMean;
        TCheckBox m_checkStdDev;
        TCheckBox m_checkRanges;

        /// <summary>
        /// Constructor of the dialog
        /// </summary>
        public AnalysisDialog(Resources.ResourceManager rm, Database database, int iMeasureType)
        {
            // Only the tab control uses this offset, so its top ends up at 45 pixels.
            int iTop = 25;

            SuspendLayout();

            // add ultra tool bar manager to maintain right proportions
            UltraToolbarsManager manager = new UltraToolbarsManager();
            manager.Office2007UICompatibility = true;
            manager.FormDisplayStyle = FormDisplayStyle.RoundedSizable;
            manager.DockWithinContainer = this;

            m_iMeasureType = iMeasureType;
            // set database
            this.m_database = database;

            // hold language resources
            this.m_rm = rm;

            // change window proportions
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)m_rm.GetObject("ObberaIcon");
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Location = new Point(0, 0);
            StartPosition = FormStartPosition.CenterParent;
            Width = 400;
            Height = 400;
            Text = Localize.GetText(m_rm, "Header.ReportingDialog.Text");
            BackColor = UIDefaults.BackColor;

            // add tab
            UltraTabControl tabControlAnalysis = new UltraTabControl();
            tabControlAnalysis.ViewStyle = ViewStyle.Office2007;

            tabControlAnalysis.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowCompressed;
            tabControlAnalysis.Left = 10;
            tabControlAnalysis.Top = 20 + iTop;
            // With Width already set to 400 this gives 376 pixels; the height of 150 is replaced
            // once the checkboxes are placed.
            tabControlAnalysis.Size = new Size(Width - 24, 150);
            this.Controls.Add(tabControlAnalysis);

            // add page "Analyse"
            UltraTabPageControl pageAnalysis;
            pageAnalysis = UTTabPage.AddPage(m_rm, tabControlAnalysis,
                "Tab.Functions.Text", String.Empty);

            m_checkMin = new TCheckBox();
            m_checkMin.Text = Localize.GetText(m_rm, "Check.Min.Text");
            m_checkMin.Left = 10;
            m_checkMin.Top = 10;
            m_checkMin.Width = 200;
            pageAnalysis.Controls.Add(m_checkMin);
            m_checkMax = new TCheckBox();
            m_checkMax.Text = Localize.GetText(m_rm, "Check.Max.Text");
            m_checkMax.Left = 10;
            // Each checkbox is placed 4 pixels below the Bottom of the one before, so the creation
            // order fixes the stacking, and moving one shifts all that follow.
            m_checkMax.Top = m_checkMin.Bottom + 4;
            m_checkMax.Width = 200;
            pageAnalysis.Controls.Add(m_checkMax);
            m_checkMean = new TCheckBox();
            m_checkMean.Text = Localize.GetText(m_rm, "Check.Mean.Text");
            m_checkMean.Left = 10;
            m_checkMean.Top = m_checkMax.Bottom + 4;
            m_checkMean.Width = 200;
            pageAnalysis.Controls.Add(m_checkMean);
            m_checkStdDev = new TCheckBox();
            m_checkStdDev.Text = Localize.GetText(m_rm, "Check.StdDev.Text");
            m_checkStdDev.Left = 10;
            m_checkStdDev.Top = m_checkMean.Bottom + 4;
            m_checkStdDev.Width = 200;
            pageAnalysis.Controls.Add(m_checkStdDev);
            m_checkRanges = new TCheckBox();
            m_checkRanges.Text = Localize.GetText(m_rm, "Check.Ranges.Text");
            m_checkRanges.Left = 10;
            m_checkRanges.Top = m_checkStdDev.Bottom + 4;
            m_checkRanges.Width = 200;
            pageAnalysis.Controls.Add(m_checkRanges);

            // adapt heigth of the analysis tab
            tabControlAnalysis.Height = m_checkRanges.Bottom + 30;

            // OK button
            TButtonX buttonOk = new TButtonX(m_rm, "OK");
            // The buttons are placed after the tab height is final, because their top is derived
            // from tabControlAnalysis.Bottom.
            buttonOk.Location = new Point(10, tabControlAnalysis.Bottom + 20);
            buttonOk.Click += new EventHandler(OnButtonOK);
            Controls.Add(buttonOk);

            // cancel button
            TButtonX buttonCancel = new TButtonX(m_rm, "Cancel");
            buttonCancel.Left = buttonOk.Right + 20;
            buttonCancel.Top = buttonOk.Top;
            buttonCancel.Click += new EventHandler(OnButtonCancel);
            Controls.Add(buttonCancel);

            // calculate heigth of the dialog
            Height = buttonOk.Bottom + 44;

            // add ok and cancel buttons
            AcceptButton = buttonOk;
            // With AcceptButton and CancelButton set, Enter runs OnButtonOK and Esc runs
            // OnButtonCancel.
            CancelButton = buttonCancel;

            // load initialization information
            Config config = new Config(m_database);
            // A missing key falls back to "0", so a measure type with nothing stored opens with
            // every box cleared; any stored text other than "1" also reads as unchecked.
            m_checkMin.Checked = config.getValue("MeasureMin." + m_iMeasureType.ToString(), "0") == "1";
            m_checkMax.Checked = config.getValue("MeasureMax." + m_iMeasureType.ToString(), "0") == "1";
            m_checkMean.Checked = config.getValue("MeasureMean." + m_iMeasureType.ToString(), "0") == "1";
            m_checkStdDev.Checked = config.getValue("MeasureStdDev." + m_iMeasureType.ToString(), "0") == "1";
            m_checkRanges.Checked = config.getValue("MeasureRanges." + m_iMeasureType.ToString(), "0") == "1";

            ResumeLayout();
        }

        private void OnButtonOK(Object sender, EventArgs e)
        {
            Config config = new Config(m_database);
            // Uses the same key scheme the constructor reads, so the next dialog opened for this
            // measure type shows these states.
            config.setValue("MeasureMin." + m_iMeasureType.ToString(), m_checkMin.Checked ? "1" : "0");
            config.setValue("MeasureMax." + m_iMeasureType.ToString(), m_checkMax.Checked ? "1" : "0");
            config.setValue("MeasureMean." + m_iMeasureType.ToString(), m_checkMean.Checked ? "1" : "0");
            config.setValue("MeasureStdDev." + m_iMeasureType.ToString(), m_checkStdDev.Checked ? "1" : "0");
            config.setValue("MeasureRanges." + m_iMeasureType.ToString(), m_checkRanges.Checked ? "1" : "0");
            // Setting DialogResult before Close lets a caller using ShowDialog tell a saved change
            // from a cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnButtonCancel(Object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}

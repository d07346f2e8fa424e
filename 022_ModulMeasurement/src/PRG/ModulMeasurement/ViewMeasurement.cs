/*
 * Builds the default graph-settings XML for three EMON measurement types, tests for EMON types,
 * tears the module down on deactivation and lays out its controls on resize.
 * GetEmonDefaultGraphSettings reads m_iType and the captions of m_dataTable's columns to give each
 * column a curve number, legend and color, and returns the incoming template unchanged for any
 * other type. Deactivate writes the remark, editable fields, list preferences and graph settings
 * to m_database first, because the same method then disposes and nulls the objects those values
 * come from. OnResize is attached to m_modulPanel.Resize and detached in Deactivate. It sizes the
 * tab control, parent list, graph and data panel, lays the button-bar buttons out in one row, and
 * calls RepairBrokenDisplayOfListResults when a data list exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using Obbera.Modul;
using BrateVan;
using BrateVan.Printing;
using Obbera.UI.Controls;
using Obbera.UI.Graph;

namespace Obbera.Modul.Measurement
{
    public partial class ViewMeasurement : Interface
    {
        /// <summary>Returns parameter-string for an EMON graph</summary>
        /// <param name="strGraphSettings">XML-Template of graphsettings</param>
        /// <returns>string with parameter-string for EMON graph</returns>
        private string GetEmonDefaultGraphSettings(string strGraphSettings)
        {
            // The three type checks are separate ifs, not an else-if chain, but m_iType can equal
            // only one of 922, 923 or 932, so at most one block rebuilds the string. For any other
            // value the parameter passes through to the return untouched.
            if (m_iType == 922)
            {                                                       // EMON Function Heating
                // Plain assignment, not +=, so the caller's template is thrown away and replaced
                // by a complete document.
                strGraphSettings = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";
                strGraphSettings += "<TGraphSettings>";
                strGraphSettings += "<XAxis>Clock</XAxis>";

                // curves are assigned by comparing the column captions
                string sTe = "°C " + SydaTia.Localize.GetText(m_rm, "Label.FT.Text");
                // A column is matched only when its caption equals one of these strings exactly,
                // including the "°C " unit prefix and its space. A caption that differs in any
                // character falls through to Curve 0.
                string sTa = "°C " + SydaTia.Localize.GetText(m_rm, "Label.TeAu.Text");
                string sTfe = "°C " + SydaTia.Localize.GetText(m_rm, "Label.VoKe.Text");
                string sTfa = "°C " + SydaTia.Localize.GetText(m_rm, "Label.RuKe.Text");
                // Column 0 is skipped and gets no Channel element; each later column gets one
                // whose Number equals its column index. A table with 5 columns yields channels 1
                // to 4.
                for (int i = 1; i < m_dataTable.Columns.Count; i++)
                {
                    strGraphSettings += "<Channel>";
                    strGraphSettings += "<Number>" + i.ToString() + "</Number>";
                    strGraphSettings += "<AutoScale>1</AutoScale>";

                    string sTitle = m_dataTable.Columns[i].Caption;
                    // The else-if chain means the first matching label wins, so each channel
                    // receives at most one curve assignment.
                    if (sTitle == sTe)
                    {
                        strGraphSettings += "<Curve>1</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.FluegasTemp.Text") + "</Legend>";
                        // Each color is written as four comma-separated integers, and the first is
                        // 255 in every entry of this method.
                        strGraphSettings += "<Color>255,0,192,0</Color>";
                    }
                    else if (sTitle == sTa)
                    {
                        strGraphSettings += "<Curve>2</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.OutsideTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,255,0,255</Color>";
                    }
                    else if (sTitle == sTfe)
                    {
                        strGraphSettings += "<Curve>3</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.FlowTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,255,0,0</Color>";
                    }
                    else if (sTitle == sTfa)
                    {
                        strGraphSettings += "<Curve>4</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.ReturnTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,0,255</Color>";
                    }
                    else
                    {
                        // Unmatched columns still get a Channel with Number and AutoScale, but
                        // Curve 0 and no Legend or Color.
                        strGraphSettings += "<Curve>0</Curve>";
                    }
                    strGraphSettings += "</Channel>";
                }
                strGraphSettings += "</TGraphSettings>";
            }

            // The Marine layout follows the same pattern with different labels. The flue-gas
            // column is matched here too but gets a different color than in the Heating layout.
            if (m_iType == 923)
            {	// EMON Function Marine
                strGraphSettings = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";
                strGraphSettings += "<TGraphSettings>";
                strGraphSettings += "<XAxis>Clock</XAxis>";

                // curves are assigned by comparing the column captions
                string sTe = "°C " + SydaTia.Localize.GetText(m_rm, "Label.FT.Text");
                // Curves 2 and 3 are matched against the VoSp and RuSp labels, not the VoKe and
                // RuKe labels used for Heating.
                string sVl = "°C " + SydaTia.Localize.GetText(m_rm, "Label.VoSp.Text");
                string sRl = "°C " + SydaTia.Localize.GetText(m_rm, "Label.RuSp.Text");
                string sTf = "°C " + SydaTia.Localize.GetText(m_rm, "Label.VoKe.Text");
                for (int i = 1; i < m_dataTable.Columns.Count; i++)
                {
                    strGraphSettings += "<Channel>";
                    strGraphSettings += "<Number>" + i.ToString() + "</Number>";
                    strGraphSettings += "<AutoScale>1</AutoScale>";

                    string sTitle = m_dataTable.Columns[i].Caption;
                    if (sTitle == sTe)
                    {
                        strGraphSettings += "<Curve>1</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.FluegasTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,255,153,0</Color>";
                    }
                    else if (sTitle == sVl)
                    {
                        strGraphSettings += "<Curve>2</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.FlowStorage.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,200,0</Color>";
                    }
                    else if (sTitle == sRl)
                    {
                        strGraphSettings += "<Curve>3</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.ReturnStorage.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,255,0,0</Color>";
                    }
                    else if (sTitle == sTf)
                    {
                        strGraphSettings += "<Curve>4</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.FlowTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,0,255</Color>";
                    }
                    else
                    {
                        strGraphSettings += "<Curve>0</Curve>";
                    }
                    strGraphSettings += "</Channel>";
                }
                strGraphSettings += "</TGraphSettings>";
            }

            if (m_iType == 932)
            {	// EMON Function Heating Exchanger
                strGraphSettings = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";
                strGraphSettings += "<TGraphSettings>";
                strGraphSettings += "<XAxis>Clock</XAxis>";

                // curves are assigned by comparing the column captions
                string sVl = "°C " + SydaTia.Localize.GetText(m_rm, "Label.VoSy.Text");
                string sRl = "°C " + SydaTia.Localize.GetText(m_rm, "Label.RuSy.Text");
                // Unlike the other captions, this one is matched with a "kW " prefix, so a flow
                // column captioned with °C would not match.
                string sFl = "kW " + SydaTia.Localize.GetText(m_rm, "Label.Flow.Text");
                for (int i = 1; i < m_dataTable.Columns.Count; i++)
                {
                    strGraphSettings += "<Channel>";
                    strGraphSettings += "<Number>" + i.ToString() + "</Number>";
                    strGraphSettings += "<AutoScale>1</AutoScale>";

                    string sTitle = m_dataTable.Columns[i].Caption;
                    if (sTitle == sVl)
                    {
                        // In this layout curve numbers do not follow column order: flow is curve
                        // 1, supply is 2 and return is 4, and no column is given curve 3.
                        strGraphSettings += "<Curve>2</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.VoSy.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,255,153,0</Color>";
                    }
                    else if (sTitle == sRl)
                    {
                        strGraphSettings += "<Curve>4</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.RuSy.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,255,0</Color>";
                    }
                    else if (sTitle == sFl)
                    {
                        strGraphSettings += "<Curve>1</Curve>";
                        strGraphSettings += "<Legend>" + SydaTia.Localize.GetText(m_rm, "Legend.Flow.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,0,255</Color>";
                    }
                    else
                    {
                        strGraphSettings += "<Curve>0</Curve>";
                    }
                    strGraphSettings += "</Channel>";
                }
                strGraphSettings += "</TGraphSettings>";
            }
            // Returns either the rebuilt XML or, for types other than the three above, exactly
            // what was passed in.
            return strGraphSettings;
        }

        /// <summary>Checks whether the current measurement type is an EMON type of the flue gas program</summary>
        private bool IsEmonType()
        {
            // Both conditions must hold: flue-gas program and a type from 910 through 999
            // inclusive. The three types handled by GetEmonDefaultGraphSettings lie in this range,
            // but other types in it get no default layout there.
            return (m_programType == ProgramType.ptFlueGas && m_iType >= 910 && m_iType < 1000);
        }

        /// <summary>Deactivation of modul</summary>
        /// <returns>always true</returns>
        public override bool Deactivate()
        {
            // Write remark, if available
            if (m_textRemark != null)
            {
                // The remark is written only when the control reports a change, keyed by
                // m_strUsedMeasurementID.
                if (m_textRemark.IsDirty())
                {
                    DalmeRex.Measurement tSet = new DalmeRex.Measurement(m_database);
                    tSet.UpdateRemark(m_strUsedMeasurementID, m_textRemark.Text);
                }
            }

            // Write editable fields if available
            if (m_entryInputFields != null)
            {
                // The editable fields are read into a fresh FieldList and stored with no change
                // check, so every deactivation writes them.
                SydaTia.FieldList fieldElements = new SydaTia.FieldList();
                m_entryInputFields.Read(fieldElements);
                DalmeRex.Measurement tRecords = new DalmeRex.Measurement(m_database);
                tRecords.SetApplicationData(m_strUsedMeasurementID, fieldElements);
            }

            if (m_modulPanel != null)
            {
                // The handler is detached before the controls are disposed and nulled below.
                // OnResize dereferences m_tabControlData, m_dataParent and m_buttonPrintInfo
                // without null checks, so a resize arriving after teardown would throw.
                m_modulPanel.Resize -= new EventHandler(OnResize);
                if (m_modulPanel.TopLevelControl != null)
                {
                    // clear buttons to latch RETURN and ESC from inputs
                    Form frm = (Form)m_modulPanel.TopLevelControl;
                    // Clearing both properties stops the form's RETURN and ESC handling from still
                    // pointing at this module's buttons after it is gone.
                    frm.AcceptButton = null;
                    frm.CancelButton = null;
                }
            }

            if (m_listData != null && m_dataParent != null)
            {
                // List preferences are stored per measurement type; for type 922 the key is
                // "TDataList.ViewMeasurement.922". The parent list's preferences share the single
                // key "TDataList.SingleMeas" across all types.
                Config settings = new Config(m_database);
                settings.setValueLong("TDataList.ViewMeasurement." + m_iType.ToString(), m_listData.Preferences);
                settings.setValueLong("TDataList.SingleMeas", m_dataParent.Preferences);
            }

            if (m_graph != null)
            {
                Config settings = new Config(m_database);
                // The key combines the type with the current localization location name, so each
                // type and language pair keeps its own graph settings. This must run before
                // m_graph is nulled further down.
                String strKey = "TGraphSettings." + m_iType.ToString() + "." + SydaTia.Localize.Location.Name;
                settings.setValueLong(strKey, m_graph.Settings);
            }


            if (m_tabControlData != null)
            {
                // Only disposed here; the field is set to null a few lines later, after the
                // panel's controls are cleared.
                m_tabControlData.Dispose();
            }

            // Removes every child control from the module panel, so the panel is empty for
            // whichever module is shown next.
            m_modulPanel.Controls.Clear();
            if (m_graph != null)
                m_graph.Items.Clear();
            m_fieldsSummary.Clear();
            m_graph = null;
            m_tabControlData = null;
            // The data list, data table and result data are disposed first and their fields nulled
            // afterwards, so later code cannot reach a disposed object through these fields.
            if (m_listData != null)
            {
                m_listData.Dispose();
            }
            if (m_dataTable != null)
            {
                m_dataTable.Dispose();
            }
            if (m_dataResults != null)
            {
                m_dataResults.Dispose();
            }

            // release report plugin manager
            m_reportPluginManager = null;

            m_iRanges = null;

            m_dataTable = null;
            m_dataResults = null;
            m_listData = null;
            m_displayInfo = null;
            m_dataTablePrinter = null;

            m_entryInputFields = null;

            m_dataParent = null;
            m_listSingle = null;
            m_scrollPanel = null;
            m_splitterData = null;

            // The precision list is emptied, while the range arrays below are only released by
            // setting them to null.
            if(m_fieldPrecision != null)
	            m_fieldPrecision.Clear();
            m_iRanges = null;
            m_fRangesMin = null;
            m_fRangesMax = null;
            m_fRangesMean = null;
            m_iRangesCount = null;
            m_iPrecision = null;

            // delete ButtonBar buttons
            if (m_buttonSaveBitmap != null)
                m_buttonSaveBitmap.Dispose();
            if (m_buttonPrintInfo != null)
                m_buttonPrintInfo.Dispose();
            if (m_buttonPreviewInfo != null)
                m_buttonPreviewInfo.Dispose();
            if (m_buttonGraphDialog != null)
                m_buttonGraphDialog.Dispose();
            if (m_buttonPrintGraphics != null)
                m_buttonPrintGraphics.Dispose();
            if (m_buttonPreviewGraphics != null)
                m_buttonPreviewGraphics.Dispose();
            if (m_buttonPrintTable != null)
                m_buttonPrintTable.Dispose();
            if (m_buttonPreviewTable != null)
                m_buttonPreviewTable.Dispose();

            if (m_buttonExportGraphics != null)
                m_buttonExportGraphics.Dispose();
            if (m_buttonDirectPrintGraphics != null)
            	m_buttonDirectPrintGraphics.Dispose();
            if (m_buttonExportInfo != null)
                m_buttonExportInfo.Dispose();
            if (m_buttonExportTable != null)
                m_buttonExportTable.Dispose();
            if (m_buttonExportExcel != null)
                m_buttonExportExcel.Dispose();
            if (m_buttonExportClipboard != null)
                m_buttonExportClipboard.Dispose();
            if (m_buttonPDFInfo != null)
                m_buttonPDFInfo.Dispose();
            if (m_buttonPDFGraphics != null)
                m_buttonPDFGraphics.Dispose();
            if (m_buttonPDFTable != null)
                m_buttonPDFTable.Dispose();

            if (m_buttonReportingTable != null)
                m_buttonReportingTable.Dispose();
            if (m_buttonReorder != null)
                m_buttonReorder.Dispose();

            m_buttonSaveBitmap = null;
            m_buttonPrintInfo = null;
            m_buttonPreviewInfo = null;
            m_buttonGraphDialog = null;
            m_buttonPrintGraphics = null;
            m_buttonPreviewGraphics = null;
            m_buttonPrintTable = null;
            m_buttonPreviewTable = null;
            m_buttonExportGraphics = null;
            m_buttonDirectPrintGraphics = null;
            m_buttonExportInfo = null;
            m_buttonExportTable = null;
            m_buttonExportExcel = null;
            m_buttonExportClipboard = null;
            m_buttonPDFInfo = null;
            m_buttonPDFGraphics = null;
            m_buttonPDFTable = null;
            m_buttonReportingTable = null;
            m_buttonReorder = null;

            m_textRemark = null;

            // No path returns false, so callers cannot use the result to veto deactivation.
            return true;
        }

        /// <summary>Adapt the resizing of the screen elements to the new screen size</summary>
        private void OnResize(object sender, System.EventArgs e)
        {
            // The tab control is pinned near the top-left and fills the panel minus 16 pixels of
            // width and 20 of height.
            m_tabControlData.Location = new Point(5, VERTRES);
            m_tabControlData.Size = new Size(m_modulPanel.Width - 16, m_modulPanel.Height - 20);

            // The parent list's width follows the panel but is capped at 500: a 400-pixel panel
            // gives 360, and an 800-pixel panel gives 500.
            int iTempWidth = (m_modulPanel.Width - 40);
            if (iTempWidth > 500)
                iTempWidth = 500;
            m_dataParent.Width = iTempWidth;
            if (m_bShowParent)
            {
                // The remark box gets the same width only when the parent section is shown.
                m_textRemark.Width = iTempWidth;
            }

            // The height is the space below the parent list minus a 70-pixel margin, capped at
            // 200: a 600-pixel panel with the list at top 100 gives 430, which is cut to 200.
            int iHeight = m_modulPanel.Height - m_dataParent.Top - 70;
            if (iHeight > 200)
                iHeight = 200;
            m_dataParent.Height = iHeight;

            if (m_graph != null)
            {
                m_graph.Location = new Point(VERTRES, VERTRES);
                m_graph.Size = new Size(m_modulPanel.Width - 40, m_modulPanel.Height - 110);
            }

            if (m_listData != null)
            {
                // This block runs only when a data list exists, since it uses m_scrollPanel,
                // m_listSingle and m_panelData, which accompany it.
                m_scrollPanel.Height = m_modulPanel.Height - m_scrollPanel.Top - 110;

                // scrollpanel shouldn't be displayed too wide
                int iNewWidth = m_listSingle.Width + 20;
                if (iNewWidth > m_modulPanel.Width - 30)
                	iNewWidth = m_modulPanel.Width - 30;
                m_scrollPanel.Width = iNewWidth;

                m_panelData.Location = new Point(VERTRES, VERTRES);
                m_panelData.Size = new Size(m_modulPanel.Width - 40, m_modulPanel.Height - 110);

                // The data list takes the data panel's height minus the splitter position, leaving
                // m_splitPos pixels above it.
                m_listData.Height = m_panelData.Height - m_splitPos;
                RepairBrokenDisplayOfListResults();
            }

            // iTop is the y-position of the single button row, the tab height minus 37 minus one
            // button height. iDI is the horizontal step between slots, the button width plus a
            // 15-pixel gap. With a 500-pixel tab and 80 by 30 buttons, iTop is 433 and the step is
            // 95.
            int iTop = m_tabControlData.Height - 37 - m_buttonPrintInfo.Height;
            int iDI = m_buttonPrintInfo.Width + 15;


            // The info panel stretches from its own top to VERTRES above the button row.
            m_panelInfo.Height = iTop - m_panelInfo.Top - VERTRES;
            m_panelInfo.Width = m_tabControlData.Width;
            // Print and export info both go to the first slot; preview uses the second and PDF the
            // third, whether or not earlier buttons exist.
            m_buttonPrintInfo.Location = new Point(VERTRES, iTop);
            if (m_buttonExportInfo != null)
                m_buttonExportInfo.Location = new Point(VERTRES, iTop);
            if (m_buttonPreviewInfo != null)
                m_buttonPreviewInfo.Location = new Point(VERTRES + iDI, iTop);
            if (m_buttonPDFInfo != null)
                m_buttonPDFInfo.Location = new Point(VERTRES + 2 * iDI, iTop);

            // Graphik-Buttons
            int iLeftI = VERTRES;
            if (m_buttonPrintGraphics != null)
            {
                m_buttonPrintGraphics.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonPreviewGraphics != null)
            {
                m_buttonPreviewGraphics.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonPDFGraphics != null)
            {
                m_buttonPDFGraphics.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonExportGraphics != null)
            {
                m_buttonExportGraphics.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonDirectPrintGraphics != null)
            {
            	m_buttonDirectPrintGraphics.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonSaveBitmap != null)
            {
                m_buttonSaveBitmap.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonGraphDialog != null)
            {
                m_buttonGraphDialog.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }

            // Table-Buttons
            iLeftI = VERTRES;
            if (m_buttonPrintTable != null)
            {
                m_buttonPrintTable.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonPreviewTable != null)
            {
                m_buttonPreviewTable.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonPDFTable != null)
            {
                m_buttonPDFTable.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonExportTable != null)
            {
                m_buttonExportTable.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonExportExcel != null)
            {
                m_buttonExportExcel.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonExportClipboard != null)
            {
                m_buttonExportClipboard.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonReportingTable != null)
            {
                m_buttonReportingTable.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }
            if (m_buttonReorder != null)
            {
                m_buttonReorder.Location = new Point(iLeftI, iTop);
                iLeftI += iDI;
            }


        }

        /// <summary>Repair display of listbox after moving</summary>
        private void RepairBrokenDisplayOfListResults()
        {
            // Focus comes first because SendKeys delivers its keystrokes to the control that
            // currently has focus.
            m_listResults.Focus();
            // Nothing happens when no item is selected; otherwise item 0 is selected and End then
            // Home are sent, each followed by Flush so the key messages are handled before
            // continuing.
            if (m_listResults.SelectedItems != null && m_listResults.SelectedItems.Count > 0)
            {
                m_listResults.Items[0].Selected = true;
                System.Windows.Forms.SendKeys.Send("{END}");
                System.Windows.Forms.SendKeys.Flush();
                System.Windows.Forms.SendKeys.Send("{HOME}");
                System.Windows.Forms.SendKeys.Flush();
            }
        }

    }
}

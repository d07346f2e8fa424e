/*
 * Shows and edits the compliance test data of one heating system on a tab page. Init loads the
 * system's stored details, builds an entry mask with a test-type combo, a data-point line and an
 * hours-operated line, adds fixed unit fields, fills the mask and hooks the resize and text-change
 * handlers. Any edit sets a dirty flag. Apply then checks the mask, reads it into a new field list
 * keyed by the given system ID, adds a newly typed test type to the '$'-joined list kept in
 * configuration, and writes the fields back. Init must run before the mask is used, which is why
 * FillEntryMask checks for a null mask.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using ModulInterface = Obbera.Modul;
using Infragistics.Win.UltraWinGrid;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.HeatingSystem
{
    internal class ComplianceTabPageTestData : TabPageSystem
    {
        /// <summary>
        /// Configuration key whose long value holds the known test types joined with '$'. Init
        /// reads it into the combo and Apply writes it back when a new type is entered.
        /// </summary>
        private static string TEST_TYPE_CONFIG = "ComplianceTestType";
        private static string TEST_TYPE_FUELFROM = "ComplianceTestFuelFrom";

        private Database m_database = null;
        private ResourceManager m_rm = null;
        private ProgramType m_programType;
        private TEntryMask m_entryMask = null;
        private TInfoBox m_infoBox = null;
        private string m_strSystemID;
        /// <summary>
        /// OnTextChanged sets this and a successful Apply clears it. While it is false, Apply
        /// returns true without reading or writing anything.
        /// </summary>
        private bool m_bDirty;
        private Config m_config = null;
        private List<string> m_TestTypes = null;
        private List<string> m_FuelFroms = null;
        public ComplianceTabPageTestData(Database database,
                                         ResourceManager rm,
                                         ProgramType programType,
                                         string strSystemID)
        {
            m_database = database;
            m_config = new Config(database);
            m_rm = rm;
            m_programType = programType;
            m_strSystemID = strSystemID;
            m_bDirty = false;
            this.Text = Localize.GetText(m_rm, "Tab.Compliance.TestData.Text");
        }

        public override void Init()
        {
            // read system details for entry mask
            DalmeRex.HeatingSystem systemData = new DalmeRex.HeatingSystem(m_database);
            SydaTia.FieldList details = systemData.GetSystemDetails(m_strSystemID, false);

            // create entry mask
            m_entryMask = new TEntryMask();
            m_entryMask.Location = new System.Drawing.Point(10, 10);
            m_entryMask.Width = 300;

            // With the empty default, Split yields a single empty entry. The next line removes the
            // first empty entry so the combo gets no blank choice.
            m_TestTypes = new List<string>(GetConfigSelection(TEST_TYPE_CONFIG));
            m_TestTypes.Remove("");
            // The combo is bound to field ComplTestDataType. Apply treats any value read from it
            // that is not in m_TestTypes as a new type to store.
            m_entryMask.AddLineCombo(m_rm.GetString("Label.Compliance.TestDataType.Text"), "ComplTestDataType", 200,
                                     60, m_TestTypes.ToArray(), true);
            m_entryMask.AddLineText(m_rm.GetString("Label.Compliance.TestDataPoint.Text"), "ComplTestDataPoint",
                                    200, 60);
            // These unit fields are set on the loaded details so they are present in the list
            // passed to Fill below.
            details.SetField("PowerUnit", "MMBtu/hr");
            details.SetField("TestDataPSigUnit", m_rm.GetString("Label.Compliance.TestDataPSigUnit.Text"));
            details.SetField("FuelUsageUnit", m_rm.GetString("Label.Compliance.TestDataFuelUsageUnit.Text"));
            m_FuelFroms = new List<string>(GetConfigSelection(TEST_TYPE_FUELFROM));
            // One entry or none falls back to the single "Fuel Meter" choice. An unset key splits
            // into one empty string, giving a count of 1, and a lone stored value such as "Gas" is
            // replaced too.
            if (m_FuelFroms.Count <= 1)
            {
                m_FuelFroms.Clear();
                m_FuelFroms.Add("Fuel Meter");
            }
            // The POSITIVE_INTEGER filter limits hours operated to positive whole numbers.
            m_entryMask.AddLineText(m_rm.GetString("Label.Compliance.TestDataHourOperated.Text"),
                                    "ComplTestDataHourOperated", 200, 60, TEntryMaskFilter.POSITIVE_INTEGER, false);

            details.SetField("TestDataFuelHeatCUnit", m_rm.GetString("Label.Compliance.TestDataFuelHeatCUnit.Text"));

            m_entryMask.Fill(details);
            this.TabPage.Controls.Add(m_entryMask);
            // The resize handler lays out the mask, and every text change in the mask marks the
            // page dirty.
            this.TabPage.Resize += new EventHandler(OnResize);
            m_entryMask.TextChanged += new System.EventHandler(OnTextChanged);
            m_entryMask.Focus();
        }

        /// <summary>
        /// Splits the config value on '$'. For example "A$B" gives {"A","B"} and the empty default
        /// gives {""}.
        /// </summary>
        private string[] GetConfigSelection(string key)
        {
            string strVals = m_config.getValueLong(key, string.Empty);
            string[] testTypes = strVals.Split(new char[] { '$' });
            if (testTypes == null)
            {
                testTypes = new string[] { string.Empty };
            }
            return testTypes;
        }


        private void CreateInfoBox()
        {
            m_infoBox = new TInfoBox();
            // Fill text
            m_infoBox.Text = Localize.GetText(m_rm, "Label.Compliance.3rdPartyTester.InfoText");

            this.TabPage.Controls.Add(m_infoBox);
        }

        /// <summary>
        /// Returns true when nothing changed or the save succeeded. Returns false when the mask
        /// check fails, and in that case nothing is written and the dirty flag stays set.
        /// </summary>
        public override bool Apply(string strSystemID)
        {
            if (m_bDirty)
            {
                if (m_entryMask.Check())
                {
                    SydaTia.FieldList details = new SydaTia.FieldList();
                    // The system ID passed to Apply, not the one given to the constructor,
                    // identifies the system that Update writes.
                    details.AddField("SystemID", strSystemID);
                    // Read entry mask in details fielslist
                    m_entryMask.Read(details);
                    string entryTestType = details.GetField("ComplTestDataType");
                    // A type not yet known is appended and the whole list is re-joined. For
                    // example {"A","B"} plus "C" is stored as "A$B$C".
                    if (!m_TestTypes.Contains(entryTestType))
                    {
                        m_TestTypes.Add(entryTestType);
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        bool first = true;
                        foreach (string myTestType in m_TestTypes)
                        {
                            if (!first) sb.Append('$');
                            sb.Append(myTestType);
                            first = false;
                        }
                        m_config.setValueLong(TEST_TYPE_CONFIG, sb.ToString());
                    }

                    
                    DalmeRex.HeatingSystem systemData = new DalmeRex.HeatingSystem(m_database);
                    systemData.Update(details);
                    // The flag is cleared only after Update, so a later Apply does nothing until
                    // the next edit.
                    m_bDirty = false;
                    return true;
                }
                else
                    // User input error.
                    return false;
            }
            else
                return true;
        }

        private void OnResize(object sender, EventArgs e)
        {
            int buttonHeight = 80;
            int margin = 10;
            // Tabpage area
            m_entryMask.Top = this.TabPage.Top;
            m_entryMask.Left = this.TabPage.Left;
            m_entryMask.Width = this.TabPage.Width;
            // Leaves 80 px for the info box and two 10 px margins below the mask. For example, a
            // tab 500 high at top 20 gives 500-20-80-20 = 380.
            m_entryMask.Height = this.TabPage.Height - this.TabPage.Top - buttonHeight - 2 * margin;
            // Info Box
            if (m_infoBox != null)
            {
                // The info box sits one margin below the mask, 80 high, inset by the margin on
                // each side.
                m_infoBox.Top = m_entryMask.Bottom + margin;
                m_infoBox.Left = this.TabPage.Left + margin;
                m_infoBox.Height = buttonHeight;
                m_infoBox.Width = this.TabPage.Width - 2 * margin;
            }
        }

        private void OnTextChanged(object sender,System.EventArgs e)
        {
            this.m_bDirty = true;
            // Besides the local flag, OnValuesChanged passes the change on to the base page.
            OnValuesChanged();
        }

        /// <summary>
        /// Fills the entry mask.
        /// </summary>
        /// <param name="fields">Filelist to fill entry mask.</param>
        public override void FillEntryMask(SydaTia.FieldList fields)
        {
            // If Init has not yet built the mask, the fields are ignored.
            if (m_entryMask != null)
            {
                m_entryMask.Fill(fields);
            }
        }

    }
}

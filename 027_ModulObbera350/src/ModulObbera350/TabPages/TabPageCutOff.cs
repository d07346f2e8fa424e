/*
 * Shows and edits a cut-off value for each sensor of the current measuring box. FillList runs from
 * the Connected setter, from SetActualMessbox and when this tab is selected. It sets the page's
 * visibility by device type and, when connected and selected, reads all sensor data under the
 * box's CAN id. It then rebuilds the entry mask with one numeric line per sensor, leaving out two
 * cell types. Edits in the mask set m_bDirty only after a fill has finished. Apply parses the
 * entered values back into m_sensors and writes each cut-off to the device.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using System.Resources;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using ElnoRex.Obbera350;
using ElnoRex;
using SydaTia;

namespace Obbera.Modul.Obbera350.TabPages
{
    class TabPageCutOff : TabPageConfig
    {
        // resourcemanager
        private System.Resources.ResourceManager m_rm;
        // database
        private DalmeRex.Database m_database;
        // device
        private ElnoRex.Obbera350.Obbera350 m_device;
        // fÃ¼r connection status
        private bool m_bConnected;
        // Actual messbox
        private ElnoRex.Obbera350.Messbox m_messbox;

        // Infobox
        private TInfoBox m_infoBox;

        // Rechnernamen
        private Sensor350[] m_sensors;

        // entrymask
        private TEntryMask m_entryMask;
        // dirty
        private bool m_bDirty;
        // fillist
        private bool m_bUpdateList;
        public TabPageCutOff(System.Resources.ResourceManager rm, DalmeRex.Database database)
        {
            // resourcemanager
            m_rm = rm;
            // database
            m_database = database;

            // m_bUpdateList starts true, so text changes before the first full read are not
            // counted as edits.
            m_messbox = null;
            m_sensors = null;
            m_bDirty = false;
            m_bUpdateList = true;
            this.Text = SydaTia.Localize.GetText(m_rm, "Tab.CutOff.Text");
        }

        public override void Init()
        {
            // it is important to call init
            // since this is called also the OnResize event is called soit is imortand that this routine,
            // has no graphical element or only graphic elements who are created in this routine

            // allow scrolling
            TabPage.AutoScroll = true;

            // Infobox allways create it, maybe it must be shown
            m_infoBox = new TInfoBox();
            // The info box stays visible at the start, while the entry mask below starts hidden.
            // FillList decides later which of the two is shown.
            m_infoBox.Left = 10;
            m_infoBox.Height = 80;
            m_infoBox.Top = 10;
            m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
            TabPage.Controls.Add(m_infoBox);


            // create entry mask
            m_entryMask = new TEntryMask();
            // tabpage can not scroled jet so here is a hint that the box is not new fittet
            m_entryMask.Left = 10;
            m_entryMask.Top = 10;
            m_entryMask.Hide();
            // Each change in the mask goes to OnTextChanged. Changes raised by Fill and Clear
            // arrive while m_bUpdateList is true.
            m_entryMask.TextChanged += new System.EventHandler(this.OnTextChanged);
            TabPage.Controls.Add(m_entryMask);

            // not connected
            m_bConnected = false;

            TabPage.Resize += new System.EventHandler(this.OnResizePage);

            // Reading the sensors is tied to the tab control's selection, so the device is queried
            // when the user opens this tab.
            this.TabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.OnSelectedTabChanged);
        }


        private void OnResizePage(object sender, System.EventArgs e)
        {
            m_infoBox.Width = TabPage.Width - 30;
        }

        public override ElnoRex.Obbera350.Obbera350 Device
        {
            set
            {
                m_device = value;
            }
            get
            {
                return m_device;
            }
        }
        public override bool Connected
        {
            set
            {
                m_bConnected = value;
                FillList();
            }
        }

        public override void SetActualMessbox(ElnoRex.Obbera350.Messbox messbox)
        {
            m_messbox = messbox;
            FillList();
        }

        // fill the list
        private void FillList()
        {
            // update Bit zurÃ¼cksetzen 
            m_bDirty = false;
            // Stays true on every early return, including the unsupported case, so edits are
            // ignored until a full read succeeds.
            m_bUpdateList = true;

            // The page is visible only while connected to a box of one of the four listed types.
            if (m_messbox != null && m_bConnected)
            {
                switch (m_messbox.DeviceType)
                {
                    case ElnoRex.DeviceType.OBBERA349:
                    case ElnoRex.DeviceType.OBBERA350:
                    case ElnoRex.DeviceType.OBBERA351:
                    case ElnoRex.DeviceType.OBBERA352:
                        this.Visible = true;
                        break;
                    default:
                        this.Visible = false;
                        break;
                }
            }
            else
            {
                this.Visible = false;
            }

            if (m_bConnected == false || m_messbox == null || base.Selected == false)
            {
                return;
            }

            // Any exception while reading is swallowed. The mask keeps its previous content, and
            // m_bUpdateList is still cleared.
            try
            {
                // set can id
                m_device.CanID = m_messbox.CanID;
                // alle sensorwerte holen
                m_sensors = m_device.GetSensorData();
                // Null sensor data is treated as not supported: the info box is shown instead of
                // the mask.
                if (m_sensors == null)
                {
                    m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
                    m_infoBox.Show();
                    m_entryMask.Hide();
                    return;
                }
                m_infoBox.Hide();
                m_entryMask.Show();

                // update Liste
                UpdateSensorList();
            }
            catch
            { }
            // updatebit
            m_bUpdateList = false;
        }

        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            // Reads only when this tab becomes the selected one, the page is connected and
            // IsUpdating is false.
            if (e.Tab == this && m_bConnected && IsUpdating == false)
            {
                // The wait text is set and painted before the read, because the read blocks the UI
                // thread.
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                // hinweistext Ã¤ndern
                m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Infobox.WaitReading.Text");
                // und malen
                TabPage.Refresh();

                // und werte holen
                FillList();
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        // update list
        private void UpdateSensorList()
        {
            m_entryMask.Clear();


            SydaTia.FieldList values = new SydaTia.FieldList();
            // alle sensoren mit verschiedenen cutoffs
            for (int i = 0; i < m_sensors.Length; i++)
            {
                // Sensors of the HOTWIRE and IEE2 cell types get no line, so the mask can have
                // fewer lines than m_sensors.
                if (m_sensors[i].CellType != CellTypes.HOTWIRE && m_sensors[i].CellType != CellTypes.IEE2)
                {
                    // The field name is the sensor name, and its upper limit is MaxValue truncated
                    // to an int. The companion label field is named "Max" plus the sensor name.
                    m_entryMask.AddLineNumericUpDownLabel(m_sensors[i].Name, m_sensors[i].Name, 100, 0, (int)m_sensors[i].MaxValue, "Max" + m_sensors[i].Name, 300);
                    values.AddField(m_sensors[i].Name, m_sensors[i].ActualValue.ToString());
                    string szMaxV = SydaTia.Localize.GetText(m_rm, "Label.MaxCutOff.Text");
                    // Builds the label text from the unit name, the localized caption and the
                    // maximum. With unit "%", caption "Max" and MaxValue 20, the label reads "%
                    // (Max: 20 %)".
                    values.AddField("Max" + m_sensors[i].Name, m_device.GetUnitName350((int)m_sensors[i].Unit) + " (" + szMaxV + ": " + m_sensors[i].MaxValue.ToString() + " " + m_device.GetUnitName350((int)m_sensors[i].Unit) + ")");
                }
            }
            // fill
            m_entryMask.Fill(values);
            // dirty bit 
            m_bDirty = false;
        }
        // on text changed
        private void OnTextChanged(object sender, System.EventArgs e)
        {
            if (m_bUpdateList == false)
            {
                // Reports the change through OnValuesChanged and marks the page dirty, but only
                // outside a fill.
                OnValuesChanged();
                m_bDirty = true;
            }
        }



        public override bool Apply()
        {
            if (m_bDirty == false)
            {
                return true;
            }

            // Any failure, such as text that Convert.ToSingle cannot parse or an error from the
            // device, shows info 22016 and returns false.
            bool bRetVal = true;


            try
            {
                SydaTia.FieldList values = new SydaTia.FieldList();
                m_entryMask.Read(values);

                // werte Ã¼bernehmen
                for (int i = 0; i < values.Count; i++)
                {
                    // Each field name is matched against the sensor names. A name that matches no
                    // sensor is skipped.
                    string szParameter = values.GetFieldName(i);
                    for (int j = 0; j < m_sensors.Length; j++)
                    {
                        if (m_sensors[j].Name == szParameter)
                        {
                            m_sensors[j].ActualValue = Convert.ToSingle(values.GetField(i));
                        }
                    }
                }

                // cutoff schreiben
                for (int i = 0; i < m_sensors.Length; i++)
                {
                    // Writes every sensor except HOTWIRE. IEE2 sensors are included even though
                    // they have no line in the mask, so their ActualValue comes from the last
                    // read.
                    if (m_sensors[i].CellType != CellTypes.HOTWIRE)
                    {
                        m_device.SetSensorCutOff(m_sensors[i].Number, m_sensors[i].ActualValue);
                    }
                }

            }
            catch
            {
                // Fehler
                Error.showInfo(m_rm, 22016);
                bRetVal = false;
            }
            return bRetVal;
        }
    }
}

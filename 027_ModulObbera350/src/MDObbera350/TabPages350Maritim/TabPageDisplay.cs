/*
 * Shows live measurement values as large display fields on a tab page, with a combo box for the
 * value type (actual, mean, min, max), a reset button and a zoom track bar. Init builds the
 * controls and hooks Resize. SetNewActualValue creates the fields the first time values arrive,
 * and again whenever the number of values changes. On every call it then pushes the type, value
 * and unit into each field. Field size is derived from the config's DisplayZoom, which the track
 * bar writes back. SetDisplayPanelSize lays the fields out left to right and wraps them into rows.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI;

namespace Obbera.Modul.Obbera350.TabPages350Maritime
{
    /// <summary>
    /// Großanzeige der Messwerte
    /// </summary>
    class TabPageDisplay : TabPageObbera350Maritime
    {
        /// <summary>
        /// Recource-Manager
        /// </summary>
        private ResourceManager m_rm;
        /// <summary>
        /// Config
        /// </summary>
        private ConfigObbera350Maritime m_configObbera350Maritime;

        /// <summary>
        /// Panel für Felder
        /// </summary>
        private System.Windows.Forms.Panel m_panelFields;

        /// <summary>
        /// Felderliste
        /// </summary>
        public TDisplayField[] m_displayFields;

        /// <summary>
        /// Schaltfläche Zurücksetzen
        /// </summary>
        private TButtonX m_buttonReset;
        /// <summary>
        /// DisplayType-Combobox
        /// </summary>
        private TComboBox m_comboDisplayType;
        /// <summary>
        /// Anzeigegrößenauswahl
        /// </summary>
        private TTrackBar m_trackBarSize;
        /// <summary>
        /// Anzeigegrößenbeschriftung
        /// </summary>
        private TLabel m_labelSize;

        public TabPageDisplay(System.Resources.ResourceManager rm)
        {
            m_rm = rm;
            Tag = "LargeDisplay";
        }

        public override void Init(ConfigObbera350Maritime configObbera350Maritime)
        {
            m_configObbera350Maritime = configObbera350Maritime;
            TabPage.AutoScroll = true;

            //panel display fields
            m_panelFields = new System.Windows.Forms.Panel();
            m_panelFields.BackColor = Color.Transparent;
            // AutoScroll lets rows of fields that run past the panel's height be scrolled rather
            // than cut off.
            m_panelFields.AutoScroll = true;
            TabPage.Controls.Add(m_panelFields);

            //combo display type
            m_comboDisplayType = new TComboBox();
            m_comboDisplayType.FlatStyle = FlatStyle.System;
            m_comboDisplayType.DropDownStyle = ComboBoxStyle.DropDownList;
            m_comboDisplayType.Width = 130;
            m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Actual.Text"));
            m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Mean.Text"));
            m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Min.Text"));
            m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Max.Text"));
            // The item order fixes the number each field receives as Type in SetNewActualValue: 0
            // actual, 1 mean, 2 min, 3 max.
            m_comboDisplayType.SelectedIndex = 0;
            TabPage.Controls.Add(m_comboDisplayType);

            //button reset
            m_buttonReset = new TButtonX(m_rm, "Reset");
            m_buttonReset.Click += new EventHandler(OnButtonResetClicked);
            TabPage.Controls.Add(m_buttonReset);

            //display zoom
            m_trackBarSize = new TTrackBar();
            m_trackBarSize.BackColor = Color.Transparent;
            m_trackBarSize.Width = 200;
            m_trackBarSize.Minimum = 50;
            m_trackBarSize.Maximum = 500;
            // The stored zoom is loaded before ValueChanged is hooked, so setting it here neither
            // writes back to the config nor triggers a relayout.
            m_trackBarSize.Value = m_configObbera350Maritime.DisplayZoom;
            m_trackBarSize.TickFrequency = 50;
            m_trackBarSize.ValueChanged += new EventHandler(OnOnlineDisplayZoomChanged);
            TabPage.Controls.Add(m_trackBarSize);
            m_labelSize = new TLabel();
            m_labelSize.Text = Localize.GetText(m_rm, "Label.DisplayZoom.Text");
            TabPage.Controls.Add(m_labelSize);

            TabPage.Resize += new EventHandler(OnResize);
            // Called once directly so that the controls are positioned for the current size before
            // the first Resize event.
            OnResize(this, EventArgs.Empty);
        }

        /// <summary>
        /// Die GUI-Elemente passen sich bei der größenänderung an
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">ignoriert</param>
        private void OnResize(object sender, EventArgs e)
        {
            m_panelFields.Left = 0;
            m_panelFields.Top = 0;
            m_panelFields.Width = TabPage.Width;
            // The panel takes the full width and all but a 55 px strip at the bottom, which holds
            // the row of combo, button, track bar and label.
            m_panelFields.Height = TabPage.Height - 55;
            m_comboDisplayType.Left = 10;
            m_comboDisplayType.Top = m_panelFields.Bottom + 10;
            m_buttonReset.Left = m_comboDisplayType.Right + 15;
            m_buttonReset.Top = m_comboDisplayType.Top;
            m_trackBarSize.Left= m_buttonReset.Right + 15;
            m_trackBarSize.Top = m_buttonReset.Top;
            m_labelSize.Left = m_trackBarSize.Right+10;
            // The 2 px offset lines the label text up with the track bar beside it.
            m_labelSize.Top= m_trackBarSize.Top+ 2;
            // A width change alters how many fields fit per row, so the fields are laid out again.
            SetDisplayPanelSize();
        }

        /// <summary>
        /// Setzt die Größe des Displays entsprechend der Größe
        /// </summary>
        private void SetDisplayPanelSize()
        {
            // The fields stay null until the first SetNewActualValue, so resizing or zooming
            // before any data arrives does nothing.
            if (m_displayFields == null)
            {
                return;
            }
            // Both sizes grow linearly with zoom. At 100 a cell is 150 x 150, at 50 it is 25 wide
            // and 120 high, and at 500 it is 1150 wide and 390 high.
            int displayFieldHeight = (int)(90 + 0.6 * m_configObbera350Maritime.DisplayZoom);

            int displayFieldWidth = (int)(-100 + 2.5 * m_configObbera350Maritime.DisplayZoom);
            int displayFieldLeft = 10;
            int displayFieldTop = 10;
            for (int i = 0; i < m_displayFields.Length; i++)
            {
                m_displayFields[i].Left = displayFieldLeft;
                m_displayFields[i].Top = displayFieldTop;
                // Each field is drawn 5 px smaller than its cell, which leaves a gap between
                // neighbours.
                m_displayFields[i].Width = displayFieldWidth - 5;
                m_displayFields[i].Height = displayFieldHeight - 5;

                displayFieldLeft += displayFieldWidth;
                // The wrap test runs after advancing. With width 150 and a panel 400 wide, fields
                // sit at 10 and 160; the next left of 310 plus 150 exceeds 400, so a new row
                // starts. A cell wider than the panel still gets placed, one per row.
                if (displayFieldLeft + displayFieldWidth > m_panelFields.Width)
                {
                    displayFieldLeft = 10;
                    displayFieldTop += displayFieldHeight;
                }
            }

        }

        /// <summary>
        /// Setzen des TabPage Status abhängig von der Verbindung
        /// </summary>
        /// <param name="bConnected">ja/nein verbunden</param>
        public override void SetConnection(bool bConnected)
        {
            base.SetConnection(bConnected);
            // The whole page is disabled while there is no connection.
            Enabled = bConnected;
        }

        /// <summary>
        /// Neue Istwerte anzeigen
        /// </summary>
        /// <param name="actualValues">Istwerte</param>
        public override void SetNewActualValue(Obbera.Modul.Obbera350.TabPages350Parallel.ActualValues actualValues)
        {
            bool bCreateDisplay = false;
            // The fields are rebuilt when none exist yet or when the count of values differs from
            // the count of fields. Otherwise the existing fields are reused.
            if (m_displayFields == null)
            {
                m_displayFields = new TDisplayField[actualValues.Count];
                bCreateDisplay = true;
            }
            if (m_displayFields.Length != actualValues.Count)
            {
                m_displayFields = new TDisplayField[actualValues.Count];
                bCreateDisplay = true;
            }

            if (bCreateDisplay == true)
            {
                // Removes the old fields from the panel before the new set is added.
                m_panelFields.Controls.Clear();
                for (int i = 0; i < m_displayFields.Length; i++)
                {
                    m_displayFields[i] = new TDisplayField();
                    m_panelFields.Controls.Add(m_displayFields[i]);
                }
                SetDisplayPanelSize();
            }

            for (int i = 0; i < m_displayFields.Length; i++)
            {
                // Type is read from the combo on every update, so a new selection shows with the
                // next values. Field i always shows actualValues[i].
                m_displayFields[i].Type = m_comboDisplayType.SelectedIndex;
                m_displayFields[i].Value = actualValues[i].Value;
                m_displayFields[i].Unit = actualValues[i].Unit;
            }
        }


        /// <summary>
        /// Zurücksetzen Click-Event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">ignoriert</param>
        private void OnButtonResetClicked(object sender, EventArgs e)
        {
            // Before the first values arrive there are no fields, and the click does nothing.
            if (m_displayFields != null)
            {
                for (int i = 0; i < m_displayFields.Length; i++)
                {
                    m_displayFields[i].Reset();
                }
            }
        }

        /// <summary>
        /// Online-Bereich-Anzeigegröße geändert
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">ignoriert</param>
        private void OnOnlineDisplayZoomChanged(object sender, EventArgs e)
        {
            // Writes the zoom into the shared config object and then resizes the existing fields
            // to match.
            m_configObbera350Maritime.DisplayZoom = m_trackBarSize.Value;
            SetDisplayPanelSize();
        }

    }
}

/*
 * Edits the serial Modbus settings and runs a test read. Init builds an entry mask for port, baud
 * rate, data bits, parity, stop bits, slave ID, start register and register count, and fills it
 * from the config. After that, every text change in the mask is parsed back into the config by
 * OnEntryChanged. The Test button reads holding registers with those config values and shows
 * either the result or the status text in a message box. Below the mask sits a grid bound to a
 * two-column table.
 */
using System;
using System.Drawing;
using System.Resources;
using System.IO.Ports;

using Infragistics.Win.UltraWinGrid;

using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Obbera350.TabPages350Maritime
{
    /// <summary>
    /// Tab page for the Modbus connection settings; the config passed to Init is both read and
    /// written.
    /// </summary>
    class TabPageModbus : TabPageObbera350Maritime
    {
        private ResourceManager m_rm;
        private ProgramType m_programType;
        private Database m_database;

        /// <summary>
        /// Config
        /// </summary>
        private ConfigObbera350Maritime m_configObbera350Maritime;

        /// <summary>
        /// Schaltfläche Testen
        /// </summary>
        private TButtonX m_buttonTest;
        /// <summary>
        /// Modbus-Entry-Mask
        /// </summary>
        private TEntryMask m_entryModbus;
        
        /// <summary>
        /// Testergebnis-Grid
        /// </summary>
        private UltraGrid m_ultraGrid;
        /// <summary>
        /// Datentabelle der Messpunkte
        /// </summary>
        private System.Data.DataTable m_dataTableMeasurePoints;

        public TabPageModbus(System.Resources.ResourceManager rm, ProgramType programType, Database database)
        {
            m_rm = rm;
            m_programType = programType;
            m_database = database;
            Tag = "Modbus";
        }

        public override void Init(ConfigObbera350Maritime configObbera350Maritime)
        {
            m_configObbera350Maritime = configObbera350Maritime  ;
            TabPage.AutoScroll = true;

            // The baud rates are offered as strings. OnEntryChanged converts the chosen one back
            // with Convert.ToInt32.
            string[] sBaudrates = new string[]{"300","600","1200","2400","4800","9600","14400","19200","38400","56000","57600","115200"};
            // Parity is shown through codes "0", "1" and "2". Init writes these same codes and
            // OnEntryChanged parses them, so the three places must agree.
            FieldList fieldListParity = new FieldList();
            fieldListParity.AddField("0", "none");
            fieldListParity.AddField("1", "odd");
            fieldListParity.AddField("2", "even");

            m_entryModbus = new TEntryMask();
            m_entryModbus.Left = 10;
            m_entryModbus.Top = 10;
            // The key string given to each line ("Port", "Baudrate", and so on) is the name that
            // Fill and Read use to match values to lines.
            m_entryModbus.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.SerialPort.Text"), "Port", 80, 1, 255);
            m_entryModbus.AddLineCombo( Localize.GetText(m_rm, "Label.Baudrate.Text"), "Baudrate", 80, 16, sBaudrates, false );
            m_entryModbus.AddLineNumericUpDown( Localize.GetText(m_rm, "Label.DataBits.Text"),  "DataBits", 80, 1, 16 );
            m_entryModbus.AddLineComboTranslate( Localize.GetText(m_rm, "Label.Parity.Text") , "Parity", 80, 64, fieldListParity );
            m_entryModbus.AddLineNumericUpDown( Localize.GetText(m_rm, "Label.StopBits.Text"), "StopBits", 80, 1, 2);
            m_entryModbus.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.ModbusID.Text"), "ModbusID", 80, 1, 255);
            m_entryModbus.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.ModbusStartAddress.Text"), "ModbusStartAddress", 80, 0, 255);
            m_entryModbus.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.ModbusNumberOfRegisters.Text"), "ModbusNumberOfRegisters", 80, 1, 255);

            FieldList fieldList = new FieldList();
            // Each key here must equal one given to an AddLine call above, or that value will not
            // reach its line.
            fieldList.AddField("Port", m_configObbera350Maritime.Port.ToString());
            fieldList.AddField("Baudrate", m_configObbera350Maritime.Baudrate.ToString());
            fieldList.AddField("DataBits", m_configObbera350Maritime.DataBits.ToString());
            // Only Odd and Even get their own code. Mark and Space fall to "0", so they show as
            // none, and the next edit saves them as None.
            switch (m_configObbera350Maritime.Parity)
            {
                case System.IO.Ports.Parity.Odd:
                    fieldList.AddField("Parity", "1");
                    break;
                case System.IO.Ports.Parity.Even:
                    fieldList.AddField("Parity", "2");
                    break;
                default:
                    fieldList.AddField("Parity", "0");
                    break;
            }

            // Any value other than One is shown as "2", including OnePointFive; saving then turns
            // "2" into Two.
            if (m_configObbera350Maritime.StopBits != StopBits.One)
            {
                fieldList.AddField("StopBits", "2");
            }
            else
            {
                fieldList.AddField("StopBits", "1");
            }

            fieldList.AddField("ModbusID", m_configObbera350Maritime.ModbusID.ToString());
            // The entry key ModbusStartAddress is stored in the config as ModbusStartRegister, and
            // ModbusNumberOfRegisters as ModbusNumberOfRegister.
            fieldList.AddField("ModbusStartAddress", m_configObbera350Maritime.ModbusStartRegister.ToString());
            fieldList.AddField("ModbusNumberOfRegisters", m_configObbera350Maritime.ModbusNumberOfRegister.ToString());

            m_entryModbus.Fill(fieldList);
            // The handler is attached after Fill, so filling the mask from the config does not run
            // OnEntryChanged through this handler.
            m_entryModbus.TextChanged += new EventHandler(OnEntryChanged);

            TabPage.Controls.Add(m_entryModbus);

            m_ultraGrid = MakeGrid();
            TabPage.Controls.Add(m_ultraGrid);

            m_buttonTest = new TButtonX(m_rm, "Test");
            // The mask must already hold its lines, because its Right edge decides where the
            // button goes.
            m_buttonTest.Left = m_entryModbus.Right + 20;
            m_buttonTest.Top = 10;
            m_buttonTest.Click += new EventHandler(OnButtonTest);
            TabPage.Controls.Add(m_buttonTest);

            // OnResize needs both the mask and the grid to exist, so it runs only after both have
            // been created.
            OnResize(this, EventArgs.Empty);
            TabPage.Resize += new EventHandler(OnResize);
        }

        /// <summary>
        /// Die GUI-Elemente passen sich bei der größenänderung an
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">ignoriert</param>
        private void OnResize(object sender, EventArgs e)
        {
            m_ultraGrid.Left = m_entryModbus.Left;
            // The grid fills the area below the mask with margins of 14 px right and 15 px bottom.
            // For a 600 x 400 page with the mask at left 10 and bottom 200, the grid is 576 wide,
            // starts at 215 and is 170 high.
            m_ultraGrid.Top = m_entryModbus.Bottom + 15;
            m_ultraGrid.Width = TabPage.Width - m_ultraGrid.Left - 14;
            m_ultraGrid.Height = TabPage.Height - m_ultraGrid.Top - 15;
        }

        private void OnButtonTest(object sender, EventArgs e)
        {
            // In the default unchecked context these casts keep only the low bits. An ID of 256,
            // for example, would be sent as 0.
            ushort numberOfRegister = (ushort)m_configObbera350Maritime.ModbusNumberOfRegister;
            byte slaveID = (byte)m_configObbera350Maritime.ModbusID;
            ushort startAddress = (ushort)m_configObbera350Maritime.ModbusStartRegister;

            Modbus modbus = new Modbus();
            // The port name is "COM" plus the number, e.g. port 3 becomes "COM3". OnEntryChanged
            // keeps these config values in step with the mask.
            modbus.Open("COM" + m_configObbera350Maritime.Port.ToString(), m_configObbera350Maritime.Baudrate, m_configObbera350Maritime.DataBits, m_configObbera350Maritime.Parity, m_configObbera350Maritime.StopBits);
            // Function code 3 is the Modbus read of holding registers. A null result is treated as
            // failure, and the connection's status text is shown instead.
            short[] aValues = modbus.SendFc3(slaveID, startAddress, numberOfRegister);
            if (aValues != null)
            {
                string sTemp = string.Empty;
                for (int i = 0; i < aValues.Length; i++)
                {
                    // Each signed 16-bit value gets a leading space, so {5, -2} displays as " 5
                    // -2".
                    sTemp += " " + aValues[i].ToString();
                }
                System.Windows.Forms.MessageBox.Show(sTemp);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(modbus.modbusStatus);
            }
            modbus.Close();


        }


        /// <summary>
        /// machen des Grids
        /// </summary>
        private UltraGrid MakeGrid()
        {
            UltraGrid tempUltraGrid = new UltraGrid();
            tempUltraGrid.DisplayLayout.Appearance.BackColor = Color.Transparent;
            tempUltraGrid.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
            tempUltraGrid.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            tempUltraGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            tempUltraGrid.DisplayLayout.MaxColScrollRegions = 1;
            tempUltraGrid.DisplayLayout.MaxRowScrollRegions = 1;
            tempUltraGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            tempUltraGrid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            tempUltraGrid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.None;
            Infragistics.Win.Appearance appearanceCell = new Infragistics.Win.Appearance();
            appearanceCell.BorderColor = Color.Silver;
            appearanceCell.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            tempUltraGrid.DisplayLayout.Override.CellAppearance = appearanceCell;
            tempUltraGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.Edit;
            tempUltraGrid.DisplayLayout.Override.CellPadding = 0;
            Infragistics.Win.Appearance appearanceHeader = new Infragistics.Win.Appearance();
            appearanceHeader.BackColor = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            appearanceHeader.BackColor2 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            appearanceHeader.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearanceHeader.BackGradientStyle = Infragistics.Win.GradientStyle.GlassTop37;
            appearanceHeader.ForeColor = Color.Black;
            appearanceHeader.TextHAlign = Infragistics.Win.HAlign.Left;
            appearanceHeader.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            tempUltraGrid.DisplayLayout.Override.HeaderAppearance = appearanceHeader;
            tempUltraGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            Infragistics.Win.Appearance appearanceRowSelectorHeader = new Infragistics.Win.Appearance();
            appearanceRowSelectorHeader.BackColor = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            appearanceRowSelectorHeader.BackColor2 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            appearanceRowSelectorHeader.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearanceRowSelectorHeader.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearanceRowSelectorHeader.ForeColor = Color.Black;
            appearanceRowSelectorHeader.TextHAlign = Infragistics.Win.HAlign.Left;
            appearanceRowSelectorHeader.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            tempUltraGrid.DisplayLayout.Override.RowSelectorHeaderStyle = Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.SeparateElement;
            tempUltraGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
            tempUltraGrid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinBand;

            //Alle Bereiche die man auf Design ändern kann
            tempUltraGrid.DisplayLayout.Override.RowSelectorHeaderAppearance = appearanceRowSelectorHeader;
            // One appearance object serves the row selector header, the row selectors and the
            // filter clear button, so a change to it affects all three.
            tempUltraGrid.DisplayLayout.Override.RowSelectorAppearance = appearanceRowSelectorHeader;
            tempUltraGrid.DisplayLayout.Override.FilterClearButtonAppearance = appearanceRowSelectorHeader;

            tempUltraGrid.DisplayLayout.Override.CellMultiLine = Infragistics.Win.DefaultableBoolean.True;
            tempUltraGrid.DisplayLayout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
            tempUltraGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;

            // The last column stretches to fill the remaining grid width.
            tempUltraGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            FillData( tempUltraGrid );
            
            return tempUltraGrid;
        }

        /// <summary>
        /// Daten des Grids füllen
        /// </summary>
        private void FillData( UltraGrid ultraGrid )
        {
            // The grid is bound to this table with two string columns, ID and Kennung. Rows added
            // to m_dataTableMeasurePoints appear in the grid.
            m_dataTableMeasurePoints = new System.Data.DataTable("MeasurePoints");

            m_dataTableMeasurePoints.Columns.Add("ID", typeof(string));
            m_dataTableMeasurePoints.Columns.Add("Kennung", typeof(string));
            
            ultraGrid.DataSource = m_dataTableMeasurePoints;
        }

        private void OnEntryChanged(object sender, EventArgs e)
        {
            FieldList fieldList = new FieldList();
            // Read copies the mask's current texts back into the list under the same keys that
            // were used in Init.
            m_entryModbus.Read(fieldList);
            // Each number is converted in its own try block. A field that fails to parse, such as
            // empty text, leaves that config value unchanged while the other fields still update.
            try
            {
                m_configObbera350Maritime.Port = Convert.ToInt32(fieldList.GetField("Port"));
            }
            catch
            {
            }
            try
            {
                m_configObbera350Maritime.Baudrate = Convert.ToInt32(fieldList.GetField("Baudrate"));
            }
            catch
            {
            }

            try
            {
                m_configObbera350Maritime.DataBits = Convert.ToInt32(fieldList.GetField("DataBits"));
            }
            catch
            {
            }

            try
            {
                m_configObbera350Maritime.ModbusID = Convert.ToInt32(fieldList.GetField("ModbusID"));
            }
            catch
            {
            }
            try
            {
                m_configObbera350Maritime.ModbusStartRegister = Convert.ToInt32(fieldList.GetField("ModbusStartAddress"));
            }
            catch
            {
            }
            try
            {
                m_configObbera350Maritime.ModbusNumberOfRegister = Convert.ToInt32(fieldList.GetField("ModbusNumberOfRegisters"));
            }
            catch
            {
            }

            // Any text other than "1" or "2" ends up as Parity.None.
            switch( fieldList.GetField("Parity") )
            {
                case "1":
                    m_configObbera350Maritime.Parity = Parity.Odd;
                    break;
                case "2":
                    m_configObbera350Maritime.Parity = Parity.Even;
                    break;
                default :
                    m_configObbera350Maritime.Parity = Parity.None;
                    break;
            }

            // Only "2" gives two stop bits; every other text stores One.
            if (fieldList.GetField("StopBits") == "2")
            {
                m_configObbera350Maritime.StopBits = StopBits.Two;
            }
            else
            {
                m_configObbera350Maritime.StopBits = StopBits.One;
            }
        }
    }
}

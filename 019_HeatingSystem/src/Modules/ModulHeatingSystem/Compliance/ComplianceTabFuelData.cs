/*
 * Builds a tab page for one heating system that shows a list of compliance test fuels and three
 * fuel parameters: heat input, specific fuel consumption and engine power. Init loads the system's
 * stored details into OrigFields and creates the controls. Every edit is written into
 * ChangedFields, whether it comes from an edit dialog, a text box change or a fuel selection, and
 * GetFieldValue reads a field from ChangedFields first and OrigFields second. The calculation
 * labels are refreshed after each change, and OnResize lays the page out again because those
 * auto-sized labels move the buttons. Apply saves ChangedFields and the fuel list, and
 * FillEntryMask copies fields from another record and rebuilds the grid. Init has to run before
 * any member other than the constructor, since the controls and both field lists are created
 * there.
 */
using System;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.HeatingSystem
{
    /// <summary>
    /// Tab page for the fuel part of the compliance data. It overrides Init, Apply, FillEntryMask
    /// and OnDispose from TabPageSystem, and it takes equipment-type and site-rated power updates
    /// through public methods.
    /// </summary>
    class ComplianceTabFuelData : TabPageSystem
    {
        /// <summary>
        /// Upper group box: the fuel grid, its info box and the new, edit and delete buttons.
        /// OnResize sizes it to fill the space above m_groupParams.
        /// </summary>
        private UltraGroupBox m_groupFuels;
        private TInfoBox m_infoFuels;
        /// <summary>
        /// Lower group box: the three parameter rows, each with a label, a read-only text box, a
        /// unit label and a change button. OnResize keeps it at the bottom of the tab page.
        /// </summary>
        private UltraGroupBox m_groupParams;
        private TInfoBox m_infoParams;

        /// <summary>
        /// Fuel grid. It is replaced by a new instance in FillEntryMask, so code must not keep its
        /// own reference to it.
        /// </summary>
        private ComplianceFuelGridView m_complianceFuelGrid;

        private TButtonX m_buttonNewFuel;
        private TButtonX m_buttonEditFuel;
        private TButtonX m_buttonDeleteFuel;

        /// <summary>
        /// Shows the formula behind the heat input when that value equals fuel usage times heat
        /// content; otherwise it is empty. Set by SetHeatInputCalculationLabelText.
        /// </summary>
        private TLabel m_labelHeatInputCalculation;
        /// <summary>
        /// Shows whether the engine power comes from the site-rated equipment value or from heat
        /// input divided by specific fuel consumption. Set by SetHorsePowerCalculationInfoText.
        /// </summary>
        private TLabel m_labelEnginePowerCalculation;

        private TLabel m_labelEnergyConsumption;
        private TLabel m_labelEnergyConsumptionUnit;
        private TLabel m_labelFuelConsumption;
        private TLabel m_labelFuelConsumptionUnit;
        private TLabel m_labelEnginePower;
        private TLabel m_labelEnginePowerUnit;

        private TButtonX m_buttonHeatInput;
        private TButtonX m_buttonFuelConsumption;
        private TButtonX m_buttonEnginePower;

        private TTextBox m_textBoxHeatInput;
        private TTextBox m_textBoxFuelConsumption;
        private TTextBox m_textBoxEnginePower;

        /// <summary>
        /// True only when EnableControls has enabled both the heat input and fuel consumption
        /// buttons. It is passed to the engine power dialog and is false until an equipment type is
        /// set.
        /// </summary>
        private Boolean _enableEnginePowerCalculated;

        private Database Database { get; set; }

        private ResourceManager ResourceManager { get; set; }

        private ProgramType ProgramType { get; set; }

        private string SystemID { get; set; }

        private Config Config { get; set; }

        /// <summary>
        /// System details as loaded from the database in Init; this list is never written to here.
        /// </summary>
        private FieldList OrigFields { get; set; }

        /// <summary>
        /// Edits made on this page that are not yet saved. A null or empty entry here makes
        /// GetFieldValue fall back to OrigFields, and a non-empty list is what makes Apply write to
        /// the database.
        /// </summary>
        private FieldList ChangedFields { get; set; }

        /// <summary>
        /// Only the database and resource manager are checked for null; the system ID is stored as
        /// given and is first used in Init.
        /// </summary>
        public ComplianceTabFuelData(Database database, ResourceManager rm, ProgramType programType, string strSystemID)
        {
            NValidate.Framework.Demand.That(database, "Database").IsNotNull();
            NValidate.Framework.Demand.That(rm, "ResourceManager").IsNotNull();

            Database = database;
            // The Config built here supplies the compliance fuel list to InitFuelGrid and receives
            // it back in Apply.
            Config = new Config(database);
            ResourceManager = rm;
            ProgramType = programType;

            SystemID = strSystemID;
            _enableEnginePowerCalculated = false;

            Text = Localize.GetText(ResourceManager, "Tab.Compliance.Fuel.Text");
        }

        /// <summary>
        /// Creates all controls and loads the data. Every value in this method is taken from
        /// OrigFields, because ChangedFields is still empty at this point.
        /// </summary>
        public override void Init()
        {
            DalmeRex.HeatingSystem hs = new DalmeRex.HeatingSystem(Database);
            // Loads the stored details for SystemID. They must be loaded before the grid and text
            // boxes below, which take their start values from them.
            OrigFields = hs.GetSystemDetails(SystemID, false);
            ChangedFields = new FieldList();

            // Brennstoff-GroupBox
            m_groupFuels = new UltraGroupBox();
            m_groupFuels.ViewStyle = GroupBoxViewStyle.Office2007;
            m_groupFuels.Text = Localize.GetText(ResourceManager, "Tab.Compliance.Fuel.Text");
            TabPage.Controls.Add(m_groupFuels);

            m_infoFuels = new TInfoBox();
            m_infoFuels.Text = Localize.GetText(ResourceManager, "Info.CTFuelList1.Text") + Environment.NewLine + Localize.GetText(ResourceManager, "Info.CTFuelList2.Text");
            m_groupFuels.Controls.Add(m_infoFuels);

            // The stored fuel name is passed to the grid so that it can preselect that fuel.
            String fuel = OrigFields.GetField("ComplFuelName");

            InitFuelGrid(fuel);

            m_buttonNewFuel = new TButtonX(ResourceManager, "NewFuel");
            m_groupFuels.Controls.Add(m_buttonNewFuel);

            m_buttonEditFuel = new TButtonX(ResourceManager, "ChangeFuel");
            m_groupFuels.Controls.Add(m_buttonEditFuel);

            m_buttonDeleteFuel = new TButtonX(ResourceManager, "DeleteFuel");
            m_groupFuels.Controls.Add(m_buttonDeleteFuel);

            // Brennstoffparameter-GroupBox
            m_groupParams = new UltraGroupBox();
            m_groupParams.ViewStyle = GroupBoxViewStyle.Office2007;
            m_groupParams.Text = Localize.GetText(ResourceManager, "Label.FuelHeader.Text");
            // This position is only provisional: OnResize, called at the end of Init, sets the
            // final left, top and size.
            m_groupParams.Left = 10;
            m_groupParams.Top = 100;
            TabPage.Controls.Add(m_groupParams);

            m_infoParams = new TInfoBox();
            m_infoParams.Text = Localize.GetText(ResourceManager, "Info.CTFuelParams1.Text");
            m_groupParams.Controls.Add(m_infoParams);

            // Wärmeleistung
            m_labelEnergyConsumption = new TLabel();
            m_labelEnergyConsumption.AutoSize = true;
            m_labelEnergyConsumption.Text = ResourceManager.GetString("Label.HeatInput.Text");
            m_groupParams.Controls.Add(m_labelEnergyConsumption);

            m_textBoxHeatInput = new TTextBox();
            m_textBoxHeatInput.Enabled = false;
            m_textBoxHeatInput.Text = OrigFields.GetField("ComplFuelHeatInput");
            m_textBoxHeatInput.Width = 100;
            m_groupParams.Controls.Add(m_textBoxHeatInput);

            m_labelEnergyConsumptionUnit = new TLabel();
            m_labelEnergyConsumptionUnit.AutoSize = true;
            m_labelEnergyConsumptionUnit.Text = ResourceManager.GetString("Label.HeatInputUnit.Text");
            m_groupParams.Controls.Add(m_labelEnergyConsumptionUnit);

            m_labelHeatInputCalculation = new TLabel();
            m_labelHeatInputCalculation.AutoSize = true;
            // This can run before the event handlers exist, because it only reads fields and sets
            // label text.
            SetHeatInputCalculationLabelText();
            m_groupParams.Controls.Add(m_labelHeatInputCalculation);

            m_buttonHeatInput = new TButtonX(ResourceManager, "ChangeHeatInput");
            m_buttonHeatInput.Width = 250;
            m_groupParams.Controls.Add(m_buttonHeatInput);

            // Spezifischer Brennstoffverbrauch
            m_labelFuelConsumption = new TLabel();
            m_labelFuelConsumption.AutoSize = true;
            m_labelFuelConsumption.Text = ResourceManager.GetString("Label.SpecificFuelConsumption.Text");
            m_groupParams.Controls.Add(m_labelFuelConsumption);

            m_textBoxFuelConsumption = new TTextBox();
            m_textBoxFuelConsumption.Enabled = false;
            m_textBoxFuelConsumption.Text = OrigFields.GetField("ComplFuelSpecificFuelComsumption");
            m_textBoxFuelConsumption.Width = 100;
            m_groupParams.Controls.Add(m_textBoxFuelConsumption);

            m_labelFuelConsumptionUnit = new TLabel();
            m_labelFuelConsumptionUnit.AutoSize = true;
            m_labelFuelConsumptionUnit.Text = ResourceManager.GetString("Label.FuelConsumptionUnit.Text");
            m_groupParams.Controls.Add(m_labelFuelConsumptionUnit);

            m_buttonFuelConsumption = new TButtonX(ResourceManager, "ChangeFuelConsumption");
            m_buttonFuelConsumption.Width = 250;
            m_groupParams.Controls.Add(m_buttonFuelConsumption);

            // Motorleistung
            m_labelEnginePower = new TLabel();
            m_labelEnginePower.AutoSize = true;
            m_labelEnginePower.Text = ResourceManager.GetString("Label.EnginePower.Text");
            m_groupParams.Controls.Add(m_labelEnginePower);

            m_textBoxEnginePower = new TTextBox();
            m_textBoxEnginePower.Enabled = false;
            m_textBoxEnginePower.Text = OrigFields.GetField("ComplFuelEngineHorsepower");
            m_textBoxEnginePower.Width = 100;
            m_groupParams.Controls.Add(m_textBoxEnginePower);

            m_labelEnginePowerUnit = new TLabel();
            m_labelEnginePowerUnit.AutoSize = true;
            m_labelEnginePowerUnit.Text = ResourceManager.GetString("Label.EnginePowerUnit.Text");
            m_groupParams.Controls.Add(m_labelEnginePowerUnit);

            m_labelEnginePowerCalculation = new TLabel();
            m_labelEnginePowerCalculation.AutoSize = true;
            SetHorsePowerCalculationInfoText();
            m_groupParams.Controls.Add(m_labelEnginePowerCalculation);

            m_buttonEnginePower = new TButtonX(ResourceManager, "ChangeEnginePower");
            m_buttonEnginePower.Width = 250;
            m_groupParams.Controls.Add(m_buttonEnginePower);

            // Vom Benutzer nicht änderbar.
            m_textBoxEnginePower.Enabled = false;
            m_textBoxFuelConsumption.Enabled = false;
            m_textBoxHeatInput.Enabled = false;

            // The handlers are attached only after the initial Text assignments above. Otherwise
            // those assignments would raise TextChanged and copy the unchanged stored values into
            // ChangedFields as if they had been edited.
            InitEventHandlers();

            // One layout pass now, and again whenever the tab page is resized.
            OnResize(this, EventArgs.Empty);
            TabPage.Resize += new EventHandler(OnResize);
        }

        /// <summary>
        /// Builds the grid from the fuel list held in Config and preselects currentFuel. It is used
        /// by Init and again by FillEntryMask when the grid is rebuilt.
        /// </summary>
        private void InitFuelGrid(String currentFuel)
        {
            ComplianceTestingFuelList ctFuelList = Config.ComplianceTestFuelList;
            m_complianceFuelGrid = new ComplianceFuelGridView(ResourceManager, ctFuelList, currentFuel);
            m_complianceFuelGrid.Init();
            m_groupFuels.Controls.Add(m_complianceFuelGrid);
        }

        /// <summary>
        /// Lays out both group boxes from the tab page size. Columns are placed left to right, each
        /// starting 10 pixels after the widest control in the column before it, so a longer
        /// calculation label pushes the buttons to the right.
        /// </summary>
        private void OnResize(System.Object sender, System.EventArgs e)
        {
            // Wir Layouten ein first.
            m_groupParams.Left = 10;
            // The top is computed from the group's current height, and the height is set again
            // further down from the label positions. For example, with a tab page 600 high and a
            // group 150 high, Top becomes 430.
            m_groupParams.Width = TabPage.Width - 24;
            m_groupParams.Top = TabPage.Height - m_groupParams.Height - 20;

            // Links die drei Labels.
            m_labelEnergyConsumption.Left = 10;
            m_labelEnergyConsumption.Top = 35;

            m_labelFuelConsumption.Left = m_labelEnergyConsumption.Left;
            m_labelFuelConsumption.Top = m_labelEnergyConsumption.Bottom + 12;

            m_labelEnginePower.Left = m_labelEnergyConsumption.Left;
            m_labelEnginePower.Top = m_labelFuelConsumption.Bottom + 12;

            // The group height follows the last label row: 30 pixels below the engine power label.
            m_groupParams.Height = m_labelEnginePower.Bottom + 30;

            // Dann die drei TextBoxen.
            int labelRight = m_labelEnergyConsumption.Right;
            if (m_labelFuelConsumption.Right > labelRight)
                labelRight = m_labelFuelConsumption.Right;
            if (m_labelEnginePower.Right > labelRight)
                labelRight = m_labelEnginePower.Right;
            labelRight += 10;

            m_textBoxHeatInput.Left = labelRight;
            m_textBoxHeatInput.Top = m_labelEnergyConsumption.Top - 2;
            m_textBoxFuelConsumption.Left = labelRight;
            m_textBoxFuelConsumption.Top = m_labelFuelConsumption.Top - 2;
            m_textBoxEnginePower.Left = labelRight;
            m_textBoxEnginePower.Top = m_labelEnginePower.Top - 2;

            // Die drei Units rechts neben den entsprechenden Textboxen.
            m_labelEnergyConsumptionUnit.Left = m_textBoxHeatInput.Right + 10;
            m_labelEnergyConsumptionUnit.Top = m_labelEnergyConsumption.Top;
            m_labelFuelConsumptionUnit.Left = m_textBoxFuelConsumption.Right + 10;
            m_labelFuelConsumptionUnit.Top = m_labelFuelConsumption.Top;
            m_labelEnginePowerUnit.Left = m_textBoxEnginePower.Right + 10;
            m_labelEnginePowerUnit.Top = m_labelEnginePower.Top;

            // Rechts von den Einheiten folgt die Berechnung.
            int textBoxRight = m_labelEnergyConsumptionUnit.Right;
            if (m_labelFuelConsumptionUnit.Right > textBoxRight)
                textBoxRight = m_labelFuelConsumptionUnit.Right;
            if (m_labelEnginePowerUnit.Right > textBoxRight)
                textBoxRight = m_labelEnginePowerUnit.Right;
            textBoxRight += 10;

            // Fuel consumption has no calculation label, so only the heat input and engine power
            // rows get one; the buttons are aligned after the wider of these two.
            m_labelHeatInputCalculation.Left = textBoxRight;
            m_labelHeatInputCalculation.Top = m_labelEnergyConsumptionUnit.Top;
            m_labelEnginePowerCalculation.Left = textBoxRight;
            m_labelEnginePowerCalculation.Top = m_labelEnginePowerUnit.Top;

            // Am rechten Ende der Berechnungen sitzen die drei Buttons.
            int calcLabelRight = m_labelHeatInputCalculation.Right;
            if (m_labelEnginePowerCalculation.Right > calcLabelRight)
                calcLabelRight = m_labelEnginePowerCalculation.Right;
            calcLabelRight += 10;
            m_buttonHeatInput.Left = calcLabelRight;
            m_buttonHeatInput.Top = m_textBoxHeatInput.Top;
            m_buttonFuelConsumption.Left = calcLabelRight;
            m_buttonFuelConsumption.Top = m_textBoxFuelConsumption.Top;
            m_buttonEnginePower.Left = calcLabelRight;
            m_buttonEnginePower.Top = m_textBoxEnginePower.Top;

            //
            // Und jetzt die Brennstoffauswahl-GroundBox.
            //
            m_groupFuels.Left = m_groupParams.Left;
            m_groupFuels.Width = m_groupParams.Width;
            // The fuel group fills the space from y = 10 down to 20 pixels above the parameter
            // group. With the top of 430 from the example above, its height is 410.
            m_groupFuels.Height = m_groupParams.Top - 20;
            m_groupFuels.Top = 10;

            // Die Buttons unten links in der GroupBox.
            m_buttonNewFuel.Left = 10;
            m_buttonNewFuel.Top = m_groupFuels.Height - m_buttonNewFuel.Height - 10;
            m_buttonEditFuel.Left = m_buttonNewFuel.Right + 15;
            m_buttonEditFuel.Top = m_buttonNewFuel.Top;
            m_buttonDeleteFuel.Left = m_buttonEditFuel.Right + 15;
            m_buttonDeleteFuel.Top = m_buttonEditFuel.Top;

            // Nun wird die Liste verschönert.
            m_complianceFuelGrid.Left = 1;
            m_complianceFuelGrid.Top = 20;
            // The grid stretches from y = 20 down to 10 pixels above the button row.
            m_complianceFuelGrid.Height = m_buttonNewFuel.Top - 10 - m_complianceFuelGrid.Top;

            // Wide layout: above 1000 pixels the grid is held at 800 pixels and both info boxes
            // fill the strip to its right. For a group 1076 wide, the info box starts at 1 + 800 +
            // 15 = 816 and is 1076 - 816 - 15 = 245 wide.
            if (m_groupFuels.Width > 1000)
            {
                m_complianceFuelGrid.Width = 800;

                m_infoFuels.Show();
                m_infoParams.Show();

                m_infoFuels.Left = m_complianceFuelGrid.Right + 15;
                m_infoFuels.Top = 25;
                m_infoFuels.Height = m_complianceFuelGrid.Bottom - m_infoFuels.Top;
                m_infoFuels.Width = m_groupFuels.Width - m_infoFuels.Left - 15;

                m_infoParams.Left = m_infoFuels.Left;
                m_infoParams.Top = m_buttonHeatInput.Top;
                m_infoParams.Height = m_buttonEnginePower.Bottom - m_infoParams.Top;
                m_infoParams.Width = m_groupParams.Width - m_infoParams.Left - 15;
            }
            else
            {
                // Narrow layout: the grid takes the whole width and both info boxes are hidden.
                m_complianceFuelGrid.Width = m_groupFuels.Width - 2;

                m_infoFuels.Hide();
                m_infoParams.Hide();
            }
        }

        protected override void OnDispose()
        {
            // The handlers are detached from the current controls, including a grid that
            // FillEntryMask rebuilt, before the base class disposes the page.
            ReleaseEventHandlers();
            base.OnDispose();
        }

        private void InitEventHandlers()
        {
            m_buttonHeatInput.Click += new EventHandler(OnButtonHeatInputClicked);
            m_buttonFuelConsumption.Click += new EventHandler(FuelConsumptionButton_Click);
            m_buttonEnginePower.Click += new EventHandler(OnButtonEnginePowerClicked);
            m_buttonNewFuel.Click += new EventHandler(NewFuelbutton_Click);
            m_buttonEditFuel.Click += new EventHandler(EditFuelbutton_Click);
            m_buttonDeleteFuel.Click += new EventHandler(DeleteFuelbutton_Click);
            m_complianceFuelGrid.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(FuelList_AfterSelectChange);
            m_textBoxHeatInput.TextChanged += new EventHandler(HeatInputBox_TextChanged);
            m_textBoxFuelConsumption.TextChanged += new EventHandler(FuelConsumptionBox_TextChanged);
            m_textBoxEnginePower.TextChanged += new EventHandler(EnginePowerBox_TextChanged);
        }

        /// <summary>
        /// Mirrors InitEventHandlers one to one; any handler added there needs a matching line
        /// here.
        /// </summary>
        private void ReleaseEventHandlers()
        {
            m_buttonHeatInput.Click -= new EventHandler(OnButtonHeatInputClicked);
            m_buttonFuelConsumption.Click -= new EventHandler(FuelConsumptionButton_Click);
            m_buttonEnginePower.Click -= new EventHandler(OnButtonEnginePowerClicked);
            m_buttonNewFuel.Click -= new EventHandler(NewFuelbutton_Click);
            m_buttonEditFuel.Click -= new EventHandler(EditFuelbutton_Click);
            m_buttonDeleteFuel.Click -= new EventHandler(DeleteFuelbutton_Click);
            m_complianceFuelGrid.AfterSelectChange -= new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(FuelList_AfterSelectChange);
            m_textBoxHeatInput.TextChanged -= new EventHandler(HeatInputBox_TextChanged);
            m_textBoxFuelConsumption.TextChanged -= new EventHandler(FuelConsumptionBox_TextChanged);
            m_textBoxEnginePower.TextChanged -= new EventHandler(EnginePowerBox_TextChanged);
        }

        /// <summary>
        /// Returns the edited value if there is one, otherwise the stored one. An empty string in
        /// ChangedFields therefore counts as not edited, and the stored value shows through.
        /// </summary>
        private String GetFieldValue(String fieldName)
        {
            String v = ChangedFields.GetField(fieldName);
            if (String.IsNullOrEmpty(v))
                v = OrigFields.GetField(fieldName);
            return v;
        }

        /// <summary>
        /// Only the enum value is used; it decides which parameter buttons are enabled.
        /// </summary>
        public void SetEquipmentType(String equipmentTypeString, ElnoRex.EquipmentType equipmentType)
        {
            EnableControls(equipmentType);
        }

        /// <summary>
        /// Records the new site-rated power. The engine power follows it only if the current engine
        /// power still equals the previous site value (within 0.01). Example: old site 200, box
        /// 200, new value 220 gives a box of 220; with a box of 180 only the site value is stored.
        /// </summary>
        public void UpdateSiteRatedHorsePower(String siteRatedHorsePower)
        {
            // Schauen wir mal, ob die Aenderung den Site-Wert oder
            // den manuellen Wert tangiert;

            String v = m_textBoxEnginePower.Text;
            float currentHorsePower = 0;
            // A value that cannot be parsed leaves 0, so an empty box compares as 0.
            Single.TryParse(v, out currentHorsePower);

            v = GetFieldValue("ComplEquipmentSiteRated");
            float siteValue = 0;
            Single.TryParse(v, out siteValue);

            ChangedFields.SetField("ComplEquipmentSiteRated", siteRatedHorsePower);

            if (Math.Abs(siteValue - currentHorsePower) < 0.01)
            {
                ChangedFields.SetField("ComplEquipmentEngineHorsePower", siteRatedHorsePower);
                // Setting the text also raises EnginePowerBox_TextChanged, which records the value
                // under its own field name and raises OnValuesChanged.
                m_textBoxEnginePower.Text = siteRatedHorsePower;
                SetHorsePowerCalculationInfoText();
            }
        }

        /// <summary>
        /// Saves the page and returns whatever hs.Update returns. When nothing was edited, the
        /// database is not touched and the result is false.
        /// </summary>
        public override Boolean Apply(String strSystemID)
        {
            Boolean anyChanged = false;

            if (ChangedFields.Count > 0)
            {
                // The target system ID is added to the change set just before saving, because the
                // update is keyed by it.
                ChangedFields.SetField("SystemID", strSystemID);

                DalmeRex.HeatingSystem hs = new DalmeRex.HeatingSystem(Database);
                anyChanged = hs.Update(ChangedFields);
            }

            // Die Brennstoffliste muss immer gespeichert werden. Aenderungen
            // an weiteren Eintraegen bliebe ohnehin unbemerkt.
            Config.ComplianceTestFuelList = m_complianceFuelGrid.Fuels;

            return anyChanged;
        }

        /// <summary>
        /// Enables the heat input and fuel consumption buttons by equipment type. Types not listed
        /// here leave both disabled. The engine power button is not affected; only the flag it
        /// passes to its dialog changes.
        /// </summary>
        private void EnableControls(ElnoRex.EquipmentType equipmentType)
        {
            Boolean bParam1 = false;            // für HeatInput
            Boolean bParam2 = false;            // für FuelConsumption

            _enableEnginePowerCalculated = false;

            switch (equipmentType)
            {
                case ElnoRex.EquipmentType.Boiler:
                case ElnoRex.EquipmentType.ImmersionHeater:
                case ElnoRex.EquipmentType.CirculatingHeater:
                case ElnoRex.EquipmentType.SafetyValve:
                    bParam1 = true;
                    bParam2 = false;
                    break;
                case ElnoRex.EquipmentType.ForcedAirWarmer:
                case ElnoRex.EquipmentType.Dryer:
                    bParam1 = false;
                    bParam2 = true;
                    break;
                case ElnoRex.EquipmentType.Unknown:
                case ElnoRex.EquipmentType.RadiantHeater:
                case ElnoRex.EquipmentType.BoilerWithIdleLoss:
                    bParam1 = true;
                    bParam2 = true;
                    break;
            }

            // The flag is true only when both buttons are enabled, which happens for Unknown,
            // RadiantHeater and BoilerWithIdleLoss.
            _enableEnginePowerCalculated = (bParam2 == true) ? bParam1 : false;
            m_buttonHeatInput.Enabled = bParam1;
            m_buttonFuelConsumption.Enabled = bParam2;
        }

        /// <summary>
        /// Heat input counts as entered by hand when it differs from fuel usage times heat content
        /// by more than 0.1. Example: usage 2.5 and content 1000 give 2500, so a heat input of 2500
        /// is calculated and 2500.5 is manual. All zeros count as calculated.
        /// </summary>
        private Boolean IsManualHeatInput(float testDataFuelUsage, float testDataHeatContent, float heatInput)
        {
            return Math.Abs(testDataFuelUsage * testDataHeatContent - heatInput) > 0.1;
        }

        /// <summary>
        /// Opens the heat input dialog with the current values and the selected fuel's data. On OK
        /// it stores the heat input together with the usage and heat content it came from.
        /// </summary>
        private void OnButtonHeatInputClicked(System.Object sender, System.EventArgs e)
        {
            //
            // Nach dem Aufruf des Edit-Dialogs müssen alle Werte
            // aktualisiert werden.
            //

            String v = GetFieldValue("ComplFuelHeatInput");
            float originalHeatInput = 0;
            Single.TryParse(v, out originalHeatInput);

            v = GetFieldValue("ComplTestDataFuelUsage");
            float testDataFuelUsage = 0;
            Single.TryParse(v, out testDataFuelUsage);

            v = GetFieldValue("ComplTestDataFuelHeatContent");
            float testDataHeatContent = 0;
            Single.TryParse(v, out testDataHeatContent);

            v = GetFieldValue("ComplFuelSpecificFuelComsumption");
            float specificFuelConsumption = 0;
            Single.TryParse(v, out specificFuelConsumption);

            Single hhv = 0;
            String fuelName = String.Empty;
            FuelType fuelType = FuelType.Gas;

            // A selected fuel is required, because its heating value, type and name are passed to
            // the dialog. Without one, message 11077 is shown and nothing changes.
            ComplianceTestingFuel fuel = m_complianceFuelGrid.SelectedFuel;
            if (fuel != null)
            {
                hhv = fuel.HHV;
                fuelType = fuel.FuelType;
                fuelName = fuel.Name;
            }
            else
            {
                Obbera.UI.Errors.Error.showError(ResourceManager, 11077);
                return;
            }

            Boolean manualHeatInput = IsManualHeatInput(testDataFuelUsage, testDataHeatContent, originalHeatInput);
            Obbera.Modul.HeatingSystem.ComplianceDialogs.EditHeatInputDialog dlg = new Obbera.Modul.HeatingSystem.ComplianceDialogs.EditHeatInputDialog(ResourceManager, manualHeatInput, testDataFuelUsage, testDataHeatContent, hhv, fuelName, fuelType, originalHeatInput);
            DialogResult res = dlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                // Setting the text raises HeatInputBox_TextChanged, which records the heat input
                // and refreshes the engine power label. The explicit SetField on the next line
                // stores the same value.
                m_textBoxHeatInput.Text = dlg.HeatInput.ToString();
                ChangedFields.SetField("ComplFuelHeatInput", dlg.HeatInput.ToString());
                ChangedFields.SetField("ComplTestDataFuelUsage", dlg.FuelConsumption.ToString());
                ChangedFields.SetField("ComplTestDataFuelHeatContent", dlg.HeatContent.ToString());
                // This runs after all three fields are recorded, so the label reads the new usage
                // and heat content through GetFieldValue. The layout pass follows because the
                // auto-sized label may have changed width.
                SetHeatInputCalculationLabelText();
                OnResize(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows "= usage * content" only when the heat input matches that product. For example,
        /// usage 2.5 and content 1000 with heat input 2500 give "= 2.5 * 1000"; a manual heat input
        /// leaves the label empty.
        /// </summary>
        private void SetHeatInputCalculationLabelText()
        {
            float testDataFuelUsage = 0;
            float testDataHeatContent = 0;
            float heatInput = 0;
            String v = GetFieldValue("ComplTestDataFuelUsage");
            Single.TryParse(v, out testDataFuelUsage);
            v = GetFieldValue("ComplTestDataFuelHeatContent");
            Single.TryParse(v, out testDataHeatContent);
            v = GetFieldValue("ComplFuelHeatInput");
            Single.TryParse(v, out heatInput);

            v = String.Empty;
            if (IsManualHeatInput(testDataFuelUsage, testDataHeatContent, heatInput) == false)
            {
                v = String.Format("= {0} * {1}", testDataFuelUsage, testDataHeatContent);
            }
            m_labelHeatInputCalculation.Text = v;
        }

        /// <summary>
        /// On OK only the text box is updated. Its TextChanged handler stores the value and
        /// refreshes the engine power label.
        /// </summary>
        private void FuelConsumptionButton_Click(System.Object sender, System.EventArgs e)
        {
            String v = GetFieldValue("ComplFuelSpecificFuelComsumption");
            float specificFuelConsumption = 0;
            Single.TryParse(v, out specificFuelConsumption);

            Obbera.Modul.HeatingSystem.ComplianceDialogs.EditSpecificFuelConsumption dlg =
                new Obbera.Modul.HeatingSystem.ComplianceDialogs.EditSpecificFuelConsumption(ResourceManager, specificFuelConsumption);

            // Aufruf des Edit-Dialogs.
            DialogResult res = dlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                m_textBoxFuelConsumption.Text = dlg.Edit.ToString();
            }
        }

        /// <summary>
        /// Offers the engine power dialog three candidate values: the site-rated power, the
        /// calculated value heat input / specific consumption, and the current power. Whether the
        /// calculated value can be chosen is decided by _enableEnginePowerCalculated.
        /// </summary>
        private void OnButtonEnginePowerClicked(System.Object sender, System.EventArgs e)
        {
            String v = GetFieldValue("ComplFuelHeatInput");
            float heatInput = 0;
            Single.TryParse(v, out heatInput);

            v = GetFieldValue("ComplFuelSpecificFuelComsumption");
            float sfc = 0;
            Single.TryParse(v, out sfc);

            v = GetFieldValue("ComplFuelEngineHorsePower");
            float horsePower = 0;
            Single.TryParse(v, out horsePower);

            v = GetFieldValue("ComplEquipmentSiteRated");
            float siteRatedValue = 0;
            Single.TryParse(v, out siteRatedValue);

            // A specific consumption of 0 yields 0 instead of a division by zero. Example: heat
            // input 2500 and consumption 10 give 250.
            float calculatedValue = sfc == 0 ? 0 : heatInput / sfc;

            Obbera.Modul.HeatingSystem.ComplianceDialogs.EditEnginePowerDialog dlg =
                new Obbera.Modul.HeatingSystem.ComplianceDialogs.EditEnginePowerDialog(ResourceManager, siteRatedValue, calculatedValue, horsePower, _enableEnginePowerCalculated);

            // Aufruf des Edit-Dialogs.
            DialogResult res = dlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                // The new text goes through EnginePowerBox_TextChanged. The layout pass is needed
                // because the calculation label beside it may change length.
                m_textBoxEnginePower.Text = dlg.Edit.ToString();
                OnResize(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Explains where the engine power comes from, checking the site-rated value first.
        /// Example: site 250, heat input 2500 and consumption 10 with power 250 show the site text,
        /// even though 2500 / 10 also gives 250.
        /// </summary>
        private void SetHorsePowerCalculationInfoText()
        {
            String v = GetFieldValue("ComplFuelHeatInput");
            float heatInput = 0;
            Single.TryParse(v, out heatInput);

            v = GetFieldValue("ComplFuelSpecificFuelComsumption");
            float sfc = 0;
            Single.TryParse(v, out sfc);

            v = GetFieldValue("ComplFuelEngineHorsePower");
            float horsePower = 0;
            Single.TryParse(v, out horsePower);

            v = GetFieldValue("ComplEquipmentSiteRated");
            float siteValue = 0;
            Single.TryParse(v, out siteValue);

            float calculatedValue = sfc == 0 ? 0 : heatInput / sfc;

            if (Math.Abs(siteValue - horsePower) < 0.01)
                m_labelEnginePowerCalculation.Text = ResourceManager.GetString("Label.EnginePowerFromEquipmentDate.Text");
            else if (Math.Abs(calculatedValue - horsePower) < 0.01)
                m_labelEnginePowerCalculation.Text = String.Format("= {0} / {1}", heatInput, sfc);
            else
                m_labelEnginePowerCalculation.Text = String.Empty;
        }

        /// <summary>
        /// The three TextChanged handlers share one pattern: record the box text, refresh the
        /// engine power label, then raise OnValuesChanged so the owner knows about the edit.
        /// </summary>
        private void EnginePowerBox_TextChanged(System.Object sender, System.EventArgs e)
        {
            ChangedFields.SetField("ComplFuelEngineHorsepower", m_textBoxEnginePower.Text);
            SetHorsePowerCalculationInfoText();
            OnValuesChanged();
        }

        private void FuelConsumptionBox_TextChanged(System.Object sender, System.EventArgs e)
        {
            ChangedFields.SetField("ComplFuelSpecificFuelComsumption", m_textBoxFuelConsumption.Text);
            SetHorsePowerCalculationInfoText();
             OnValuesChanged();
        }

        private void HeatInputBox_TextChanged(System.Object sender, System.EventArgs e)
        {
            ChangedFields.SetField("ComplFuelHeatInput", m_textBoxHeatInput.Text);
            SetHorsePowerCalculationInfoText();
            OnValuesChanged();
        }

        /// <summary>
        /// Only fuels that are not EPA norm entries can be deleted, and only after the user
        /// confirms question 11075, which names the fuel. Without a selection nothing happens.
        /// </summary>
        private void DeleteFuelbutton_Click(System.Object sender, System.EventArgs e)
        {
            ComplianceTestingFuel fuel = m_complianceFuelGrid.SelectedFuel;
            if (fuel != null)
            {
                if (!fuel.IsEpaNorm)
                {
                    if (Obbera.UI.Errors.Error.showQuestionText(ResourceManager, 11075, fuel.Name))
                    {
                        m_complianceFuelGrid.DeleteFuel(fuel);
                        OnValuesChanged();
                    }
                }
            }
        }

        private void EditFuelbutton_Click(System.Object sender, System.EventArgs e)
        {
            ComplianceTestingFuel fuel = m_complianceFuelGrid.SelectedFuel;
            if (fuel != null)
            {
                if (!fuel.IsEpaNorm)
                {
                    // The original name is kept because the dialog may rename the fuel; ChangeFuel
                    // uses the old name to find the entry to replace.
                    String orgName = fuel.Name;

                    // The dialog edits a copy, so cancelling leaves the fuel in the grid
                    // unchanged.
                    ComplianceTestingFuel newFuel = new ComplianceTestingFuel(fuel);
                    Obbera.Modul.HeatingSystem.ComplianceDialogs.FuelComplianceDialog dlg =
                        new Obbera.Modul.HeatingSystem.ComplianceDialogs.FuelComplianceDialog(ResourceManager,
                                                                               newFuel,
                                                                               "Button.ChangeFuel.Text");
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        m_complianceFuelGrid.ChangeFuel(orgName, newFuel);
                        OnValuesChanged();
                    }
                }
            }
        }

        private void NewFuelbutton_Click(System.Object sender, System.EventArgs e)
        {
            // A blank gas fuel with zero values is the starting point for the dialog.
            ComplianceTestingFuel newFuel = new ComplianceTestingFuel(FuelType.Gas, String.Empty, false, 0f, 0f);
            Obbera.Modul.HeatingSystem.ComplianceDialogs.FuelComplianceDialog dlg =
                new Obbera.Modul.HeatingSystem.ComplianceDialogs.FuelComplianceDialog(ResourceManager,
                                                                       newFuel,
                                                                       "Button.NewFuel.Text");
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // If the grid refuses the new fuel, message 11076 is shown. OnValuesChanged is
                // still raised after any OK.
                if (!m_complianceFuelGrid.AddFuel(dlg.Fuel, true))
                {
                    Obbera.UI.Errors.Error.showError(ResourceManager, 11076);
                }
                OnValuesChanged();
            }
        }

        private void FuelList_AfterSelectChange(System.Object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
        {
            RetrieveFieldListDataForSelectedFuel();
        }

        /// <summary>
        /// Runs on every selection change. It enables editing only for a selected fuel that is not
        /// an EPA norm entry, and it copies the fuel's name, type and F factor into ChangedFields.
        /// </summary>
        private void RetrieveFieldListDataForSelectedFuel()
        {
            // Manche Einträge können nicht geändert werden.
            Boolean enableButton = true;

            if (m_complianceFuelGrid.SelectedFuel == null || m_complianceFuelGrid.SelectedFuel.IsEpaNorm)
                enableButton = false;

            m_buttonEditFuel.Enabled = enableButton;
            m_buttonDeleteFuel.Enabled = enableButton;

            ComplianceTestingFuel fuel = m_complianceFuelGrid.SelectedFuel;
            // While the grid is still initializing, its preselection of the stored fuel is not
            // written as an edit.
            if (fuel != null && !m_complianceFuelGrid.IsInitializing)
            {
                String name = fuel.Name;
                FuelType fuelType = fuel.FuelType;
                int iFuelType = (int)fuelType;
                // For EPA norm fuels the stored name is looked up in the resource manager, and the
                // localized text is what gets saved.
                if (fuel.IsEpaNorm)
                    name = ResourceManager.GetString(name);

                ChangedFields.SetField("ComplFuelName", name);
                // The fuel type is saved as its integer enum value in text form.
                ChangedFields.SetField("ComplFuelType", iFuelType.ToString());
                ChangedFields.SetField("ComplFuelFFactor", System.Convert.ToString(fuel.FFactor));
                OnValuesChanged();
            }
        }

        /// <summary>
        /// Copies values from another record into this page's edits, then rebuilds the fuel grid
        /// with that record's fuel.
        /// </summary>
        public override void FillEntryMask(FieldList fieldsToCopyFrom)
        {
            // Hier geschieht einiges besondere.
            if (ChangedFields != null)
            {

                // Wir kopieren erst mal alle Felder.
                ChangedFields.Update(fieldsToCopyFrom);

                // Dann setzen wir einige Werte im Compliance-Tab, die nicht ueberschrieben
                // werden sollen.
                ChangedFields.CopyOrCreate("ComplEquipmentSiteRated", fieldsToCopyFrom);
                ChangedFields.CopyOrCreate("ComplEquipmentEngineHorsePower", fieldsToCopyFrom);
                ChangedFields.CopyOrCreate("ComplFuelHeatInput", fieldsToCopyFrom);
                ChangedFields.CopyOrCreate("ComplTestDataFuelUsage", fieldsToCopyFrom);
                ChangedFields.CopyOrCreate("ComplTestDataFuelHeatContent", fieldsToCopyFrom);
                ChangedFields.CopyOrCreate("ComplFuelEngineHorsepower", fieldsToCopyFrom);
                ChangedFields.CopyOrCreate("ComplFuelSpecificFuelComsumption", fieldsToCopyFrom);
                ChangedFields.CopyOrCreate("ComplFuelHeatInput", fieldsToCopyFrom);
                ChangedFields.CopyOrCreate("ComplFuelName", fieldsToCopyFrom);
                ChangedFields.CopyOrCreate("ComplFuelType", fieldsToCopyFrom);
                ChangedFields.CopyOrCreate("ComplFuelFFactor", fieldsToCopyFrom);
            }

            // Nicht vergessen, den Grid neu aufzubauen.
            m_complianceFuelGrid.AfterSelectChange -= new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(FuelList_AfterSelectChange);
            m_groupFuels.Controls.Remove(m_complianceFuelGrid);
            m_complianceFuelGrid.Dispose();
            // The new grid preselects the source record's fuel name. Its IsInitializing flag keeps
            // that preselection from counting as a user selection.
            InitFuelGrid(fieldsToCopyFrom.GetField("ComplFuelName"));
            m_complianceFuelGrid.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(FuelList_AfterSelectChange);
            // The new grid has no position or size yet, so a layout pass places it.
            OnResize(this, EventArgs.Empty);
        }
    }
}

/*
 * Provides a tab page with four radio buttons for choosing the compliance test method. Init builds
 * the buttons, checks the one that matches the method stored in the config table, and only then
 * hooks their Click events, which raise IsDirty. Save writes the selected method back to config,
 * and CurrentTestMethod reads it from the buttons. Init must run before Save or CurrentTestMethod,
 * because the radio fields are null until Init creates them. All four buttons share the page's
 * container, so WinForms lets only one of them be checked at a time.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Compliance
{
    internal class TabPageTestingMethod : UltraTab
    {
    
        private DalmeRex.Database _database;
        private ResourceManager _rm;

        private RadioButton _radioCTM034;
        private RadioButton _radioEPA;
        private RadioButton _radioASTM6522;
        private RadioButton _radioUserDefined;
    
        public event EventHandler IsDirty;

        /// <summary>
        /// Only loads resources and keeps the database; no controls exist until Init is called.
        /// </summary>
        public TabPageTestingMethod(DalmeRex.Database database) : base()
        {
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
            _database = database;
        }
    
        public void Init()
        {
            base.Text = Localize.GetText(_rm, "Tab.TestingMethod.Text");

            // create CTM 034 option
            _radioCTM034 = new RadioButton();
            _radioCTM034.AutoSize = true;
            _radioCTM034.Text = Localize.GetText(_rm, "Radio.CTM034.Text");
            _radioCTM034.Left = 10;
            _radioCTM034.Top = 10;
            TabPage.Controls.Add(_radioCTM034);

            // create EPA option
            _radioEPA = new RadioButton();
            _radioEPA.AutoSize = true;
            _radioEPA.Text = Localize.GetText(_rm, "Radio.EPA.Text");
            _radioEPA.Left = _radioCTM034.Left;
            // Each button is placed 8 pixels below the Bottom of the one before it, so the buttons
            // must be created in this order.
            _radioEPA.Top = _radioCTM034.Bottom + 8;
            TabPage.Controls.Add(_radioEPA);

            // create ASTM6522 option
            _radioASTM6522 = new RadioButton();
            _radioASTM6522.AutoSize = true;
            _radioASTM6522.Text = Localize.GetText(_rm, "Radio.ASTM6522.Text");
            _radioASTM6522.Left = _radioCTM034.Left;
            _radioASTM6522.Top = _radioEPA.Bottom + 8;
            TabPage.Controls.Add(_radioASTM6522);

            // create User Defined option
            _radioUserDefined = new RadioButton();
            _radioUserDefined.AutoSize = true;
            _radioUserDefined.Enabled = true;
            _radioUserDefined.Text = Localize.GetText(_rm, "Radio.UserDefined.Text");
            _radioUserDefined.Left = _radioCTM034.Left;
            _radioUserDefined.Top = _radioASTM6522.Bottom + 8;
            TabPage.Controls.Add(_radioUserDefined);

            // set radio button according to the entry in the config table
            Config config = new Config(_database);
            // The stored int is cast through uint to TestMethod; Off, Unknown, Automatic, Manual3
            // and any unrecognised number fall through to CTM034, so a stored 100 shows CTM034
            // checked.
            switch ((TestMethod) (uint) config.ComplianceTestingMethod) {
                case TestMethod.EPA:
                    _radioEPA.Checked = true;
                    break;
                case TestMethod.ASTM6522:
                    _radioASTM6522.Checked = true;
                    break;
                case TestMethod.UserDefined:
                    _radioUserDefined.Checked = true;
                    break;
                case TestMethod.CTM034 :
                default:
                    _radioCTM034.Checked = true;
                    break;
            }
            
            // Handlers are attached after the initial selection, and they listen to Click rather
            // than CheckedChanged, so the programmatic check above never raises IsDirty.
            _radioCTM034.Click += OnRadioClicked;
            _radioEPA.Click += OnRadioClicked;
            _radioASTM6522.Click += OnRadioClicked;
            _radioUserDefined.Click += OnRadioClicked;

        }

        private void OnRadioClicked(object sender, EventArgs e)
        {

            // There may be no subscriber; IsDirty is also raised when the user clicks the button
            // that is already checked.
            if (IsDirty != null)
            {
                IsDirty(this, EventArgs.Empty);
            }

        }

        public void Save()
        {
            TestMethod testMethod = CurrentTestMethod;

            Config config = new Config(_database);
            // The enum is stored as its numeric value, so UserDefined is saved as 99.
            config.ComplianceTestingMethod = (int) (uint) testMethod;
        }

        /// <summary>
        /// Each button is tested in turn and a later match overrides an earlier one; if no button
        /// is checked the result is CTM034.
        /// </summary>
        public TestMethod CurrentTestMethod
        {
            get {
                TestMethod testMethod = TestMethod.CTM034;
                if (_radioCTM034.Checked)
                {
                    testMethod = TestMethod.CTM034;
                }
                if (_radioEPA.Checked)
                {
                    testMethod = TestMethod.EPA;
                }
                if (_radioASTM6522.Checked)
                {
                    testMethod = TestMethod.ASTM6522;
                }
                if (_radioUserDefined.Checked)
                {
                    testMethod = TestMethod.UserDefined;
                }
                return testMethod;
            }
        }

    }

}

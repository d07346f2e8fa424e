/*
 * Provides a data-entry screen for booking one refrigerant movement: date, recipient, refrigerant,
 * booking type, amount and short name. The screen is offered only to users with write rights in
 * the CO2toRefrigerant program type, and Activate builds all of its controls on the host panel.
 * Every input change enables the Save button, which doubles as the unsaved-changes flag that
 * Deactivate checks before the module may be left. OnLocation fills the recipient and the hidden
 * system ID from a chosen heating system, and OnFileClick imports refrigerant names from a ZIP
 * file. SaveData validates the inputs, inserts one row through RefrigerantStock, and on success
 * OnSave jumps to the refrigerant list module.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Globalization;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Vista;
using ElnoRex;
using ElnoRex.UnitConversion;
using Obbera.Modul.Obbera350;

namespace Obbera.Modul.Obbera350
{       
    using Customer = DalmeRex.Customer;
    using HeatingSystem = DalmeRex.HeatingSystem;
    /// <summary>
    /// Kältemittelverbrauch
    /// </summary>
    public class RefrigerantConsumption : Interface
    {
        // Globals
        private Database          m_database   = null;
        /// <summary>
        /// Created in the constructor and used for all localized texts, the module bitmap, button
        /// resources and numbered error messages.
        /// </summary>
        private ResourceManager   m_rm         = null;  
        /// <summary>
        /// Set in ShowModul and later passed on to the location search dialog.
        /// </summary>
        private ProgramType       m_programType;
        private Panel             m_modulPanel = null;  // Panel
        private DateTimePicker    m_datePicker = null;  // Auswahl Datum
        private TButtonX          m_buttonSave = null;	// Button "Speichern"
        private TComboBox         m_comboRefrigerant = null; // Combo Refrigerant
        /// <summary>
        /// Refrigerant names shown in the combo box; reloaded after a file import in OnFileClick.
        /// </summary>
        private string[]          m_strRefrigerants;
        /// <summary>
        /// The four booking types; SaveData turns the checked one into a Type value from 1 to 4.
        /// </summary>
        private TRadioButton      m_radioInitial   = null;
        private TRadioButton      m_radioLoading   = null;
        private TRadioButton      m_radioUnloading = null;
        private TRadioButton      m_radioCorrection = null;
        private TTextBox          m_textAmount = null;
        private TTextBox          m_textRecipient = null;
        private TButtonX          m_buttonLocation = null;
        private TButtonX          m_buttonFile = null;
        /// <summary>
        /// Receives the system ID chosen in OnLocation and is saved as SystemID; it stays empty if
        /// no location was picked.
        /// </summary>
        private TTextBox          m_textSystemID = null;
        private TTextBox          m_textShortName;

        /// <summary>
        /// Resources are loaded from the Obbera560 resource set even though the class lives in the
        /// Obbera350 namespace.
        /// </summary>
        public RefrigerantConsumption()
        {
            m_rm = new ResourceManager("Obbera.Modul.Obbera560.ModulObbera560", GetType().Assembly);  
        }

        /// <summary>
        /// Returns true only when the Write bit is set and the program type is CO2toRefrigerant;
        /// the program type is stored even if the rights check would reject it.
        /// </summary>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            if ((userRights & UserRights.Write) == 0)
                return false;
            m_programType = programType;
            if (m_programType != ProgramType.CO2toRefrigerant)
                return false;
            return true;
        }
        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryRefrigerant");
        }
        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameRefrigerantConsumption");
        }
        public override int GetIndex()
        {
            return (int)ModulIndex.Obbera560_RefrigerantConsumption;
        }
        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("RefrigerantConsumption32");
        }
        /// <summary>
        /// Stacks labels down the left side 10 px apart, places the inputs in one column to their
        /// right, wires every input to OnTextChanged and returns 0; controls must exist before
        /// OnResize runs at the end.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            m_database = database;
            // Layout is suspended while the many controls are added and resumed at the very end.
            panel.SuspendLayout();
            m_modulPanel = panel;
            OnModulHeader(Localize.GetText(m_rm, "HeaderRefrigerantConsumption"));
            Config config = new Config(m_database);
            Refrigerants refs = new Refrigerants(m_database);
            // The names must be loaded before FillRefrigerants copies them into the combo box.
            m_strRefrigerants = refs.GetAllKnownRefrigerants();
            TLabel labelDate = new TLabel();
            labelDate.Left = 10; labelDate.Top = 10;
            labelDate.Text = Localize.GetText(m_rm, "Label.Date.Text");
            m_modulPanel.Controls.Add(labelDate);
            TLabel labelRecipient = new TLabel();
            labelRecipient.Left = 10; labelRecipient.Top = labelDate.Bottom + 10;
            labelRecipient.Text = Localize.GetText(m_rm, "Label.Recipient.Text");
            m_modulPanel.Controls.Add(labelRecipient);
            TLabel labelRefrigerant = new TLabel();
            labelRefrigerant.Left = 10; labelRefrigerant.Top = labelRecipient.Bottom + 10;
            labelRefrigerant.Text = Localize.GetText(m_rm, "Tab.Refrigerant.Text");
            m_modulPanel.Controls.Add(labelRefrigerant);
            TLabel labelInitial = new TLabel();
            labelInitial.Left = 10; labelInitial.Top = labelRefrigerant.Bottom + 10;
            labelInitial.Text = Localize.GetText(m_rm, "Label.Initial.Text");
            m_modulPanel.Controls.Add(labelInitial);
            TLabel labelLoading = new TLabel();
            labelLoading.Left = 10; labelLoading.Top = labelInitial.Bottom + 10;
            labelLoading.Text = Localize.GetText(m_rm, "Label.Loading.Text");
            m_modulPanel.Controls.Add(labelLoading);
            TLabel labelUnloading = new TLabel();
            labelUnloading.Left = 10; labelUnloading.Top = labelLoading.Bottom + 10;
            labelUnloading.Text = Localize.GetText(m_rm, "Label.Unloading.Text");
            m_modulPanel.Controls.Add(labelUnloading);
            TLabel labelCorrection = new TLabel();
            labelCorrection.Left = 10; labelCorrection.Top = labelUnloading.Bottom + 10;
            labelCorrection.Text = Localize.GetText(m_rm, "Label.Correction.Text");
            m_modulPanel.Controls.Add(labelCorrection);
            TLabel labelAmount = new TLabel();
            labelAmount.Left = 10; labelAmount.Top = labelCorrection.Bottom + 10;
            labelAmount.Text = Localize.GetText(m_rm, "Label.Amount.Text");
            m_modulPanel.Controls.Add(labelAmount);
            TLabel labelShortName = new TLabel();
            labelShortName.Left = 10; labelShortName.Top = labelAmount.Bottom + 10;
            labelShortName.Text = Localize.GetText(m_rm, "Label.ShortName.Text");
            m_modulPanel.Controls.Add(labelShortName);
            // The input column starts 10 px right of the widest of these labels, e.g. label right
            // edges of 90, 120 and 105 give left = 130.
            int left = labelRefrigerant.Right;
            if (left < labelDate.Right) left = labelDate.Right;
            if (left < labelLoading.Right) left = labelLoading.Right;
            if (left < labelUnloading.Right) left = labelUnloading.Right;
            if (left < labelAmount.Right) left = labelAmount.Right;
            if (left < labelRecipient.Right) left = labelRecipient.Right;
            if (left < labelShortName.Right) left = labelShortName.Right;
            left += 10;
            m_datePicker = new DateTimePicker();
            m_datePicker.Left = left;
            // Each input sits 2 px above its label's Top so the two line up on the same row.
            m_datePicker.Top = labelDate.Top - 2;
            m_datePicker.Width = 200;
            m_datePicker.Format = DateTimePickerFormat.Short;
            m_datePicker.Value = DateTime.Today;
            // The date and every input below share this handler, so any edit marks the screen as
            // changed.
            m_datePicker.ValueChanged += new EventHandler(this.OnTextChanged);
            m_modulPanel.Controls.Add(m_datePicker);
            m_textRecipient = new TTextBox();
            m_textRecipient.Left = left;
            m_textRecipient.Top = labelRecipient.Top - 2;
            m_textRecipient.TextChanged += new EventHandler(OnTextChanged);
            m_modulPanel.Controls.Add(m_textRecipient);
            // Used only to carry the value set by OnLocation into SaveData.
            m_textSystemID = new TTextBox(); // SystemID wird nicht angezeigt
            m_buttonLocation = new TButtonX(m_rm, "Location");            
            // Left = 400 is provisional; OnResize right-aligns the button to the panel.
            m_buttonLocation.Left = 400; m_buttonLocation.Top = m_textRecipient.Top;
            m_buttonLocation.Click += new EventHandler(this.OnLocation);
            m_modulPanel.Controls.Add(m_buttonLocation);
            m_comboRefrigerant = new TComboBox();
            // DropDown style lets the user type a name not in the list; the combo's Text, typed or
            // selected, is what gets saved.
            m_comboRefrigerant.DropDownStyle = ComboBoxStyle.DropDown;
            m_comboRefrigerant.Left = left;
            m_comboRefrigerant.Top = labelRefrigerant.Top - 2;
            m_comboRefrigerant.Width = 200;
            m_comboRefrigerant.SelectedValueChanged += new EventHandler(OnTextChanged);
            m_modulPanel.Controls.Add(m_comboRefrigerant);
            m_radioInitial = new TRadioButton();
            m_radioInitial.Left = left;
            m_radioInitial.Top = labelInitial.Top - 2;
            m_radioInitial.CheckedChanged += new EventHandler(OnTextChanged);
            m_modulPanel.Controls.Add(m_radioInitial);
            m_radioLoading = new TRadioButton();
            m_radioLoading.Left = left;
            m_radioLoading.Top = labelLoading.Top - 2;
            m_radioLoading.CheckedChanged += new EventHandler(OnTextChanged);
            m_modulPanel.Controls.Add(m_radioLoading);
            m_radioUnloading = new TRadioButton();
            m_radioUnloading.Left = left;
            m_radioUnloading.Top = labelUnloading.Top - 2;
            m_radioUnloading.CheckedChanged += new EventHandler(OnTextChanged);
            m_modulPanel.Controls.Add(m_radioUnloading);
            m_radioCorrection = new TRadioButton();
            m_radioCorrection.Left = left;
            m_radioCorrection.Top = labelCorrection.Top - 2;
            m_radioCorrection.CheckedChanged += new EventHandler(OnTextChanged);
            m_modulPanel.Controls.Add(m_radioCorrection);
            // Unloading is the default type; the CheckedChanged this fires reaches OnTextChanged
            // while m_buttonSave is still null, so it does not enable Save.
            m_radioUnloading.Checked = true;
            m_textAmount = new TTextBox();
            m_textAmount.Masked = TTextBox.Mask.UnsignedFloat; // nur positive Zahlen
            m_textAmount.Left = left;
            m_textAmount.Top = labelAmount.Top - 2;
            m_textAmount.Width = 200;
            m_textAmount.TextChanged += new EventHandler(OnTextChanged);
            m_modulPanel.Controls.Add(m_textAmount);
            // Picks the unit label from the preferred-refrigerant setting: "1", "2" or "3" select
            // a unit, any other value keeps RefrigerantNone. The unit is only displayed; the
            // amount is saved as entered text.
            Units unit = Units.RefrigerantNone;
            string strRefrigerant = config.PreferedRefrigerant; 
            if (strRefrigerant == "1")
                unit = Units.Refrigerant1;
            else if (strRefrigerant == "2")
                unit = Units.Refrigerant2;
            else if (strRefrigerant == "3")
                unit = Units.Refrigerant3;
            TLabel labelUnit = new TLabel();
            labelUnit.Left = m_textAmount.Right + 5; labelUnit.Top = m_textAmount.Top + 2;
            labelUnit.Text = UnitConv.GetName(unit);
            m_modulPanel.Controls.Add(labelUnit);
            m_textShortName = new TTextBox();
            m_textShortName.Left = left;
            m_textShortName.Top = labelShortName.Top - 2;
            m_textShortName.Width = 200;
            m_textShortName.TextChanged += new EventHandler(OnTextChanged);
            m_modulPanel.Controls.Add(m_textShortName);
            // The Save and File buttons get their positions only in OnResize.
            m_buttonSave = new TButtonX(m_rm, "Save");
            m_buttonSave.Click += new EventHandler(this.OnSave);
            m_modulPanel.Controls.Add(m_buttonSave);
            m_buttonFile = new TButtonX(m_rm, "File");
            m_buttonFile.Click += new EventHandler(this.OnFileClick);
            m_modulPanel.Controls.Add(m_buttonFile);
            
            FillRefrigerants();
            // Called once directly to place the location, Save and File buttons and size the
            // recipient box for the current panel size, then subscribed for later resizes.
            OnResize(this, null);
            m_modulPanel.Refresh();
            m_modulPanel.Resize += new EventHandler(this.OnResize);
            // Save starts disabled so Deactivate sees no unsaved changes until the user edits
            // something.
            m_buttonSave.Enabled = false;
            panel.ResumeLayout();
            return 0;
        }

        /// <summary>
        /// Modul wechseln wollen
        /// Ungesicherte Änderungen müssen geprüft und gespeichert werden
        /// </summary>
        public override bool Deactivate()
        {
            // Unsaved changes: Yes saves and stays on this module if saving fails, No discards,
            // and Cancel or any other answer keeps the module active.
            if (m_buttonSave.Enabled == true)
            {
                switch (Error.showYesNoCancel(m_rm, 24003))
                {   
                    case DialogResult.Yes:
                        if (SaveData() == false)		// Frage "Daten speichern ?"
                        {
                            Error.showInfo(m_rm, 24011);
                            return false;
                        }
                        break;
                    case DialogResult.No:
                        break;
                    default:
                        return false;
                }
            }
            // Assumes the panel's top-level control is a Form; its AcceptButton is reset before
            // the controls go away.
            Form form = (Form)m_modulPanel.TopLevelControl;
            form.AcceptButton = null;
            // Removing a newly created delegate works because delegates compare by target and
            // method, so the panel stops calling OnResize on this instance.
            m_modulPanel.Resize -= new EventHandler(this.OnResize);
            // After clearing, the button fields are set to null; OnTextChanged checks m_buttonSave
            // for null.
            m_modulPanel.Controls.Clear();
            m_buttonLocation.Dispose();
            m_buttonSave.Dispose();
            m_comboRefrigerant.Dispose();
            m_buttonLocation = null;
            m_buttonSave = null;
            m_buttonFile = null;
            return true;
        }

        /// <summary>
        /// Keeps the location button 15 px from the panel's right edge and stretches the recipient
        /// box up to 15 px before it. With panel width 600, button width 80 and recipient Left 130,
        /// the button Left is 505 and the recipient width is 360; Save sits 45 px above the panel
        /// bottom.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            m_buttonLocation.Left = m_modulPanel.Width - m_buttonLocation.Width - 15;
            m_textRecipient.Width = m_buttonLocation.Left - m_textRecipient.Left - 15;
            m_buttonSave.Left = 10;
            m_buttonSave.Top = m_modulPanel.Height - 45;
            m_buttonFile.Left = m_buttonSave.Right + 15;
            m_buttonFile.Top = m_buttonSave.Top;
        }

        /// <summary>
        /// Rebuilds the combo list from m_strRefrigerants; an empty array leaves the list empty.
        /// </summary>
        private void FillRefrigerants()
        {
            int i;
            m_comboRefrigerant.Items.Clear();
            for (i = 0; i < m_strRefrigerants.Length; i++)
                m_comboRefrigerant.Items.Add(m_strRefrigerants[i]);
        }
         
        /// <summary>
        /// The null check covers events raised during Activate before the Save button exists.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            if (m_buttonSave != null)
                m_buttonSave.Enabled = true;
        }

        /// <summary>
        /// Checks the required fields in order: amount, short name, and the recipient only for
        /// loading or unloading. The first empty one gets error 24002 with its label text and
        /// focus, and the method returns false. Otherwise one stock row is inserted.
        /// </summary>
        private bool SaveData()
        {
            if (m_textAmount.Text.Length == 0)
            {
                Error.showErrorText(m_modulPanel, m_rm, 24002, Localize.GetText(m_rm, "Label.Amount.Text"));
                m_textAmount.Focus();
                return false;
            }
            if (m_textShortName.Text.Length == 0)
            {
                Error.showErrorText(m_modulPanel, m_rm, 24002, Localize.GetText(m_rm, "Label.ShortName.Text"));
                m_textShortName.Focus();
                return false;
            }
            if (m_radioLoading.Checked || m_radioUnloading.Checked)
            {
                if (m_textRecipient.Text.Length == 0)
                {
                    Error.showErrorText(m_modulPanel, m_rm, 24002, Localize.GetText(m_rm, "Label.Recipient.Text"));
                    m_textRecipient.Focus();
                    return false;
                }
            }
            RefrigerantStock stock = new RefrigerantStock(m_database);
            FieldList fields = new FieldList();
            // Each booking gets the next entry ID from the stock table.
            fields.AddField("EntryID", stock.GetNextEntryID());
            fields.AddField("SystemID", m_textSystemID.Text);
            // Both dates are stored as text in the current culture's general date/long time format
            // ("G").
            fields.AddField("ExecutionDate", m_datePicker.Value.ToString("G"));
            fields.AddField("Refrigerant", m_comboRefrigerant.Text);
            fields.AddField("Amount", m_textAmount.Text);
            fields.AddField("Recipient", m_textRecipient.Text);
            fields.AddField("ShortName", m_textShortName.Text);
            fields.AddField("BookingDate", DateTime.Now.ToString("G"));
            Config config = new Config(m_database);
            // Remembers the chosen refrigerant name as the configured default.
            config.RefrigerantDefault = m_comboRefrigerant.Text;
            // Type codes: 1 initial, 2 loading, 3 unloading, 4 correction; 0 only if no radio
            // button is checked.
            int type = 0;
            if (m_radioInitial.Checked) type = 1;
            if (m_radioLoading.Checked) type = 2;
            if (m_radioUnloading.Checked) type = 3;
            if (m_radioCorrection.Checked) type = 4;
            fields.AddField("Type", type.ToString());
            // A successful insert clears the unsaved-changes flag; on failure error 24001 is shown
            // and the flag stays set.
            if (stock.Insert(fields) == DatabaseError.NoError)
            {
                m_buttonSave.Enabled = false;
                return true;
            }
            Error.showError(m_modulPanel, m_rm, 24001);
            return false;
        }
        /// <summary>
        /// After a successful save the view switches to the refrigerant list; on failure the user
        /// stays on this screen.
        /// </summary>
        private void OnSave(object sender, EventArgs e)
        {
            if (SaveData() == false)
                return;
            OnLinkModul(ModulIndex.Obbera350_RefrigerantList);
        }

        /// <summary>
        /// Lets the user pick a heater location, then loads that system's details and its
        /// customer's details to build the recipient text. The result is last name, street, then
        /// ZIP and city in the order Address.IsZIPBeforeCity gives; empty street, ZIP or city parts
        /// are left out.
        /// </summary>
        private void OnLocation(object sender, EventArgs e)
        {
            SearchLocationDialog dlg = new SearchLocationDialog(m_database, m_programType,
                                          true, SearchLocationType.Heater, false);
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            string systemID = dlg.SelectedSystemID;
            HeatingSystem heat       = new HeatingSystem(m_database);
            FieldList     systemList = heat.GetSystemDetails(systemID, false);
            string        customerID = systemList.GetField("CustomerID");
            Customer      customer   = new Customer(m_database);
            FieldList     customList = customer.GetCustomerDetails(customerID, false);
            string        systemIdentifier = systemList.GetField("Identifier");
            string        systemStreet     = systemList.GetField("Street");
            string        systemCity       = systemList.GetField("City");
            string        systemZIP        = systemList.GetField("ZIPCode");
            string        systemRefrigerant = systemList.GetBestField("Refrigerant");

            // Separator between parts comes from the UI culture; with "," a last name "Name",
            // street "Road 1", ZIP "12345" and city "Town" with ZIP first give "Name, Road 1,
            // 12345 Town".
            string        comma = CultureInfo.CurrentUICulture.TextInfo.ListSeparator;
            string        recipient = customList.GetField("LastName");
            if (systemStreet.Length > 0)
                recipient += comma + " " + systemStreet; 
            // ZIP and city are joined by a space; the separator goes only before the first of the
            // two, and a missing first part drops that separator too.
            if (Address.IsZIPBeforeCity())
            {
                if (systemZIP.Length > 0)
                    recipient += comma + " " + systemZIP;
                if (systemCity.Length > 0)
                    recipient += " " + systemCity;
            }
            else
            {
                if (systemCity.Length > 0)
                    recipient += comma + " " + systemCity;
                if (systemZIP.Length > 0)
                    recipient += " " + systemZIP;
            }
            m_textRecipient.Text = recipient;
            m_textSystemID.Text = systemID;
            // The system's refrigerant replaces the combo text only when the system has one.
            if (systemRefrigerant.Length > 0)
                m_comboRefrigerant.Text = systemRefrigerant;
        }

        /// <summary>
        /// Lets the user pick a ZIP file, imports it through Refrigerants.ReadRefrigerantFile, then
        /// reloads the known names into the combo. If the reloaded list is not empty, the first
        /// entry is selected as it is added; that change reaches OnTextChanged and enables Save.
        /// </summary>
        private void OnFileClick(object sender, EventArgs e)
        {
            VOpenFileDialog vopenRef = new VOpenFileDialog();
            vopenRef.Filter = Localize.GetText(m_rm, "ZIPFile") + " (*.zip)|*.zip";
            if (vopenRef.ShowDialog() != DialogResult.OK)
                return;
            Refrigerants refrigerants = new Refrigerants(m_database);
            refrigerants.ReadRefrigerantFile(vopenRef.FileName);
            m_strRefrigerants = refrigerants.GetAllKnownRefrigerants();
            m_comboRefrigerant.Items.Clear();
            for (int i = 0; i < m_strRefrigerants.Length; i++)
            {
                m_comboRefrigerant.Items.Add(m_strRefrigerants[i]);
                if (i == 0)
                    m_comboRefrigerant.SelectedIndex = 0;
            }
        }
    }
}

/*
 * Configures a data logger attached over USB, as a module that a host shows inside a panel it
 * supplies. The host asks ShowModul whether to list the module and reads its category, name, sort
 * index and bitmap through the resource manager. Activate must run before the other instance
 * methods: it builds a status group and a channel group in the panel, hooks panel resizing and USB
 * arrive/remove events, and reads the device once. OnShowDeviceData opens a new device connection
 * on each call, fills the status list and the channel combos, and switches between the device
 * controls and the info box. OnRestart opens its own connection and sends the chosen cycle and
 * channel texts to the device; Deactivate detaches the resize handler and disposes the USB
 * notifier.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using SydaTia;
using DalmeRex;
using ElnoRex.Obbera175_176;
using LoggerMode = ElnoRex.LoggerMode;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Infragistics.Win.Misc;

namespace Obbera.Modul.Logger
{
    // ********************************************************************************************************
    // ********************************************************************************************************
    /// <summary>
    ///     Klasse zur Konfiguration des Loggers
    /// </summary>
    public class ConfigureObbera1752010 : Interface
    {
        #region private vars

        // Controls

        /// <summary>
        /// Resource
        /// </summary>
        private readonly ResourceManager _rm;

        /// <summary>
        /// Database session 
        /// </summary>
        private Database _database;

        /// <summary>
        /// Panel handed over by Activate; every size and position in OnResize is computed from its
        /// Width and Height, so it must be set before the first layout pass.
        /// </summary>
        private Panel _modulPanel;

        /// <summary>
        /// Control zur Anzeige der DisplayList
        /// </summary>
        private TDisplayList _displayList;

        /// <summary>
        /// Control zur Anzeige der Infobox
        /// </summary>
        private TInfoBox _infoBox;

        /// <summary>
        /// Control zur Anzeige von Meldungenzum Zyklus
        /// </summary>
        private TLabel _labelCycle;

        /// <summary>
        /// Control zur Anzeige der Zyklusänderung
        /// </summary>
        private TNumericUpDown _upDownCycle;

        /// <summary>
        /// Control zur Anzeige des Kanals 1
        /// </summary>
        private TLabel _labelChannel1;

        /// <summary>
        /// Control zur Anzeige des Kanals 2
        /// </summary>
        private TLabel _labelChannel2;

        /// <summary>
        /// Control zur Anzeige der Kanäle 1
        /// </summary>
        private TComboBox _comboChannel1;

        /// <summary>
        /// Control zur Anzeige der Kanäle 2
        /// </summary>
        private TComboBox _comboChannel2;

        /// <summary>
        /// Created in Activate with both its Arrived and Removed events wired to OnShowDeviceData;
        /// disposed and set to null in Deactivate.
        /// </summary>
        private USBNotifier _usbNotifier;

        /// <summary>
        /// Control für den Status des Loggers
        /// </summary>
        private UltraGroupBox _groupStatus;

        /// <summary>
        /// Control für die Kanalkonfiguration
        /// </summary>
        private UltraGroupBox _groupChannels;

        /// <summary>
        /// Control Neustart des Loggers
        /// </summary>
        private TButtonX _buttonRestart;

        #endregion

        // ****************************************************************************************************
        // ****************************************************************************************************
        #region Construktor

        public ConfigureObbera1752010()
        {
            // All texts, the button captions and the module bitmap are loaded through this
            // manager, from the named resource set inside this class's own assembly.
            _rm = new ResourceManager("Obbera.Modul.Logger.ModulLogger", GetType().Assembly);
        }

        #endregion

        // ****************************************************************************************************
        // ****************************************************************************************************
        # region overrides of Interface

        /// <summary>
        ///     Prüft, ob das Modul eingeblendet werden soll.
        /// </summary>
        /// <param name="programType">Prüfung gegen das Programm-Typ</param>
        /// <param name="userRights">Userrights des Kunden</param>
        /// <param name="config">Konfiguration</param>
        /// <returns>
        ///     return == <c>true</c> vorhanden  ; 
        ///     return == <c>false</c> nicht vorhanden
        /// </returns>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // The module is listed only when both conditions hold; userRights is not consulted.
            return programType == ProgramType.Obbera400 && config.IsLogger;
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        ///     Gibt den Bezeichner der Kategorie zurück unter dem dei Modulbetrachtung aufgerufen wird.
        /// </summary>
        /// <returns>
        ///     Kategorie in der die Modulanzeige erfolgen soll.
        /// </returns>
        public override string GetCategory()
        {
            return Localize.GetText(_rm, "CategoryInstrument");
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        ///     Gibt den Bezeichner des Modules zurück.
        /// </summary>
        /// <returns>
        ///     String mit dem Bezeichner des Modules
        /// </returns>
        public override string GetName()
        {
            return Localize.GetText(_rm, "NameLoggerConfigure175_2010");
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        ///     Gibt die Sortierreihenfolge innerhalb der Liste der Module zurück.
        /// </summary>
        /// <returns>
        ///     Wert gibt die Position innerhalb der Liste an
        /// </returns>
        public override int GetIndex()
        {
            // Fixed sort key; the host places this module among the others by comparing this
            // number.
            return 3225;
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        ///     Gibt die Bilddaten (Bitmap) für die Modulanzeige zurück.
        /// </summary>
        /// <returns>
        ///     Bitmap für die Moduloberfläche
        /// </returns>
        public override Bitmap GetBitmap()
        {
            // GetObject returns object, so the cast is needed; a resource of another type would
            // raise InvalidCastException at this cast.
            return (Bitmap) _rm.GetObject("LoggerConfigure175_176");
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        ///     Initialisiert und startet das Modul.
        /// </summary>
        /// <param name="panel">
        ///     Panel der Modulanzeige
        /// </param>
        /// <param name="database">
        ///     Datenbankverbindung
        /// </param>
        /// <returns>
        ///     return == 0 OK ;
        ///     return == 1 Modul zeigt eine eigenen pop-up Dialog
        /// </returns>
        public override int Activate(Panel panel, Database database)
        {
            // Layout is suspended while the controls are created and added, so the panel lays out
            // once at ResumeLayout rather than after each addition.
            panel.SuspendLayout();

            // Both fields are stored first because OnResize, OnShowDeviceData and OnRestart read
            // them later.
            _modulPanel = panel;
            _database = database;

            OnModulHeader(Localize.GetText(_rm, "HeaderLoggerConfigure"));

            _groupStatus = new UltraGroupBox
                              {
                                  Text = Localize.GetText(_rm, "Tab.Status.Text"),
                                  ViewStyle = GroupBoxViewStyle.Office2007
                              };

            _modulPanel.Controls.Add(_groupStatus);

            _groupChannels = new UltraGroupBox {ViewStyle = GroupBoxViewStyle.Office2007};
            _groupChannels.Text = Localize.GetText(_rm, "Tab.Channels.Text");
            _modulPanel.Controls.Add(_groupChannels);


            // The info box and the display list sit at the same spot (10, 30) in the status group;
            // OnShowDeviceData keeps only one of them visible, the info box on failure and the
            // list on success.
            _infoBox = new TInfoBox { Left = 10, Top = 30, Height = 100, Text = Localize.GetText(_rm, "Info.NoLoggerFound.Text") };
            _groupStatus.Controls.Add(_infoBox);
            _displayList = new TDisplayList {Left = 10, Top = 30};
            _groupStatus.Controls.Add(_displayList);

            _labelCycle = new TLabel { Text = Localize.GetText(_rm, "Label.MeasureCycle.Text") };

            _groupChannels.Controls.Add(_labelCycle);
            // The user can only choose a measuring cycle from 10 to 3600; the value read from the
            // device is assigned in OnShowDeviceData, with a fallback if that assignment throws.
            _upDownCycle = new TNumericUpDown {Minimum = 10, Maximum = 3600};
            _groupChannels.Controls.Add(_upDownCycle);

            _labelChannel1 = new TLabel { Text = Localize.GetText(_rm, "Label.Channel1.Text") };

            _groupChannels.Controls.Add(_labelChannel1);
            _comboChannel1 = new TComboBox {Width = 80};
            _groupChannels.Controls.Add(_comboChannel1);

            _labelChannel2 = new TLabel { Text = Localize.GetText(_rm, "Label.Channel2.Text") };

            _groupChannels.Controls.Add(_labelChannel2);
            _comboChannel2 = new TComboBox {Width = 80};
            _groupChannels.Controls.Add(_comboChannel2);

            _buttonRestart = new TButtonX(_rm, "Restart");
            // The button's only action is OnRestart, which opens a separate device connection.
            _buttonRestart.Click += OnRestart;
            _groupChannels.Controls.Add(_buttonRestart);

            // Arrival and removal both run the same handler, so plugging the logger in or pulling
            // it out redraws the status and channel controls from a new connection attempt.
            _usbNotifier = new USBNotifier();
            _usbNotifier.Arrived += OnShowDeviceData;
            _usbNotifier.Removed += OnShowDeviceData;

            // First layout pass before the resize handler is attached; OnResize ignores both
            // arguments, so passing null is fine.
            OnResize(this, null);
            _modulPanel.Resize += OnResize;

            panel.ResumeLayout();
            // The device is read only after layout has resumed; if no logger answers, the handler
            // shows a message box and leaves only the info box visible.
            OnShowDeviceData(this, EventArgs.Empty);

            return 0;
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        ///     Schließt das Modul.
        ///     Eventuelle Freigaben, Dispose, ... etc. anstoßen.
        ///     Kann leer bleiben, wenn das Modul bei Umschaltung der Module erhalten bleiben kann.
        /// </summary>
        public override bool Deactivate()
        {
            // Deactivate expects a preceding Activate: it uses the panel and the notifier stored
            // there, and sets the notifier to null so no more USB events reach OnShowDeviceData.
            _modulPanel.Resize -= OnResize;
            _usbNotifier.Dispose();
            _usbNotifier = null;

            return true;
        }

        #endregion

        #region private functions

        /// <summary>
        ///     Ereignis-Methode: Größenänderung
        /// </summary>
        /// <param name="sender">Objektverweis (der Auslöser)</param>
        /// <param name="e">EventArgs</param>
        private void OnResize(object sender, EventArgs e)
        {
            // The group boxes are checked for null, but the controls below are used unchecked, so
            // this handler needs Activate to have created them all.
            if (_groupStatus != null)
            {
                _groupStatus.Left = 5;
                _groupStatus.Top = 10;
                // Example: a panel 800 wide and 600 high gives a status group 784 wide and 275
                // high at top 10 (bottom 285); the channel group then starts at 305 and is 600 -
                // 305 - 10 = 285 high.
                _groupStatus.Width = _modulPanel.Width - 16;
                _groupStatus.Height = (_modulPanel.Height/2) - 25;
                if (_groupChannels != null)
                {
                    _groupChannels.Left = _groupStatus.Left;
                    _groupChannels.Top = _groupStatus.Bottom + 20;
                    _groupChannels.Width = _groupStatus.Width;
                    _groupChannels.Height = _modulPanel.Height- _groupChannels.Top -10; 
                }
            }

            // The info box is 8 pixels narrower than the status group, leaving a margin inside the
            // group border.
            _infoBox.Width = _modulPanel.Width - 24;

            // The three labels stack down the channel group at left 10 (the display list's left),
            // each 8 pixels below the previous label's bottom.
            _labelCycle.Left = _displayList.Left;
            _labelCycle.Top = 30;
            _labelChannel1.Left = 10;
            _labelChannel1.Top = _labelCycle.Bottom + 8;
            _labelChannel2.Left = 10;
            _labelChannel2.Top = _labelChannel1.Bottom + 8;

            // The input column starts 5 pixels right of the widest label, so localized label texts
            // of any length don't overlap it; e.g. label right edges of 90, 110 and 100 put every
            // input at 115.
            var maxWidth = _labelCycle.Right;
            if (_labelChannel1.Right > maxWidth)
            {
                maxWidth = _labelChannel1.Right;
            }
            if (_labelChannel2.Right > maxWidth)
            {
                maxWidth = _labelChannel2.Right;
            }

            _upDownCycle.Left = maxWidth + 5;
            // Each input sits 2 pixels above its label so the label text lines up with the text
            // inside the input box.
            _upDownCycle.Top = _labelCycle.Top - 2;
            _upDownCycle.Width = 80;

            _comboChannel1.Left = maxWidth + 5;
            _comboChannel2.Left = maxWidth + 5;
            _comboChannel1.Top = _labelChannel1.Top - 2;
            _comboChannel2.Top = _labelChannel2.Top - 2;

            if (_groupChannels != null)
            {
                _buttonRestart.Left = 10;
                // The restart button is kept at the bottom of the channel group, 25 pixels above
                // its lower edge, and moves whenever the group's height changes.
                _buttonRestart.Top = _groupChannels.Height - _buttonRestart.Height - 25;
            }
        }

        /// <summary>
        /// Called from Activate and from every USB arrive or remove event; each call creates and
        /// disposes its own device object, so no connection outlives the call.
        /// </summary>
        private void OnShowDeviceData(object sender, EventArgs e)
        {
            // Items are cleared first so that repeated calls don't pile up duplicates; this
            // happens before Connect, so after a failed connection both lists stay empty.
            _comboChannel1.Items.Clear();
            _comboChannel2.Items.Clear();

            using (var device = new Obbera175_176())
            {
                try
                {
                    device.Connect();
                    _displayList.Clear();
                    _displayList.AddLine(Localize.GetText(_rm, "Label.Device.Text"),device.Name);
                    _displayList.AddLine(Localize.GetText(_rm, "Label.SerialNumber.Text"),device.SerialNumber);
                    _displayList.AddLine(Localize.GetText(_rm, "Label.FirmwareVersion.Text"), device.FirmwareVersion);
                    _displayList.AddLine(Localize.GetText(_rm, "Label.NumberChannels.Text"), device.NumberOfChannels.ToString());
                    // With 1 channel only the first combo gets the name of channel 0 and the
                    // second row is hidden; with 0 nothing changes, so the combos keep whatever
                    // text they had; with 2 or more both rows show channels 0 and 1.
                    switch (device.NumberOfChannels)
                    {
                        case 1:
                            _comboChannel1.Text = device.GetChannelName(0);
                            _labelChannel2.Hide();
                            _comboChannel2.Hide();
                            break;
                        case 0:
                            break;
                        default:
                            _comboChannel1.Text = device.GetChannelName(0);
                            _comboChannel2.Text = device.GetChannelName(1);
                            _labelChannel2.Show();
                            _comboChannel2.Show();
                            break;
                    }
                    // The capacity is shown as a percentage by appending " %" to the value.
                    _displayList.AddLine(Localize.GetText(_rm,"BatteryCapacity"),device.BatteryCapacity+" %");

                    var mode = device.Mode;
                    var modeText = mode.ToString();
                    // Start and Wait share one localized text; any mode not listed keeps the enum
                    // name from ToString as its display text.
                    switch (mode)
                    {
                        case LoggerMode.Start:
                            modeText = Localize.GetText(_rm, "Mode.Wait.Text");
                            break;
                        case LoggerMode.Measure:
                            modeText = Localize.GetText(_rm, "Mode.Record.Text");
                            break;
                        case LoggerMode.Wait:
                            modeText = Localize.GetText(_rm, "Mode.Wait.Text");
                            break;
                        case LoggerMode.Battery:
                            modeText = Localize.GetText(_rm, "Mode.LowBattery.Text");
                            break;
                    }
                    _displayList.AddLine(Localize.GetText(_rm, "Label.LoggerMode.Text"), modeText);
                    _displayList.AddLine(Localize.GetText(_rm, "Label.MaxNumberValues.Text"), device.MaxNumberOfValues.ToString());

                    // A negative count leaves out the line for new values entirely.
                    var countRec = device.GetCountNewValues();
                    if (countRec >= 0)
                    {
                        _displayList.AddLine(Localize.GetText(_rm, "Label.NumberValues.Text"), device.GetCountNewValues().ToString());
                    }

                    // Any exception from reading the cycle or assigning it to the control, for
                    // example a value outside 10..3600 on a control that rejects it, falls back to
                    // a cycle of 12.
                    try
                    {
                        _upDownCycle.Value = device.MeasureCycle;
                    }
                    catch
                    {
                        _upDownCycle.Value = 12;
                    }

                    // The device name is compared in upper case, so differences in letter case
                    // still match; three names have fixed lists, and any other device gets its own
                    // name as the only entry in the first combo.
                    switch (device.Name.ToUpper())
                    {
                        case "OBBERA 175 H1":
                            // Each list begins with one localized entry followed by fixed codes;
                            // the item lists are filled after the combo texts were set from the
                            // device, and whatever is in Text is what OnRestart sends.
                            _comboChannel1.Items.Add(Localize.GetText(_rm, "Channel7.Text"));
                            _comboChannel1.Items.Add("FRA1");
                            _comboChannel1.Items.Add("FRA2");
                            _comboChannel1.Items.Add("FRA3");
                            _comboChannel1.Items.Add("FRA4");
                            _comboChannel1.Items.Add("FRA5");
                            _comboChannel1.Items.Add("FRA6");
                            _comboChannel1.Items.Add("FRA7");
                            _comboChannel1.Items.Add("FRA8");
                            _comboChannel2.Items.Add(Localize.GetText(_rm, "Channel8.Text"));
                            _comboChannel2.Items.Add("TRA1");
                            _comboChannel2.Items.Add("TRA2");
                            _comboChannel2.Items.Add("TRA3");
                            _comboChannel2.Items.Add("TRA4");
                            _comboChannel2.Items.Add("TRA5");
                            _comboChannel2.Items.Add("TRA6");
                            _comboChannel2.Items.Add("TRA7");
                            _comboChannel2.Items.Add("TRA8");
                            break;
                        case "OBBERA 175 T1":
                            _comboChannel1.Items.Add(Localize.GetText(_rm, "Channel9.Text"));
                            break;
                        case "OBBERA 175 T3":
                            _comboChannel1.Items.Add(Localize.GetText(_rm, "Channel1.Text"));
                            _comboChannel1.Items.Add(Localize.GetText(_rm, "Channel3.Text"));
                            _comboChannel1.Items.Add(Localize.GetText(_rm, "Channel5.Text"));
                            _comboChannel1.Items.Add("VK1");
                            _comboChannel1.Items.Add("VK2");
                            _comboChannel1.Items.Add("VK3");
                            _comboChannel1.Items.Add("VK4");
                            _comboChannel1.Items.Add("VH1");
                            _comboChannel1.Items.Add("VH2");
                            _comboChannel1.Items.Add("VH3");
                            _comboChannel1.Items.Add("VH4");
                            _comboChannel1.Items.Add("VS1");
                            _comboChannel1.Items.Add("VS2");
                            _comboChannel1.Items.Add("VS3");
                            _comboChannel1.Items.Add("VS4");
                            _comboChannel1.Items.Add("VV1");
                            _comboChannel1.Items.Add("VV2");
                            _comboChannel1.Items.Add("VV3");
                            _comboChannel1.Items.Add("VV4");
                            _comboChannel1.Items.Add("VE1");
                            _comboChannel1.Items.Add("VE2");
                            _comboChannel1.Items.Add("VE3");
                            _comboChannel1.Items.Add("VE4");
                            _comboChannel1.Items.Add("VS1");
                            _comboChannel1.Items.Add("VS2");
                            _comboChannel1.Items.Add("VS3");
                            _comboChannel1.Items.Add("VS4");
                            _comboChannel1.Items.Add("VUS1");
                            _comboChannel1.Items.Add("VUS2");
                            _comboChannel1.Items.Add("VUS3");
                            _comboChannel1.Items.Add("VUS4");

                            _comboChannel2.Items.Add(Localize.GetText(_rm, "Channel2.Text"));
                            _comboChannel2.Items.Add(Localize.GetText(_rm, "Channel4.Text"));
                            _comboChannel2.Items.Add(Localize.GetText(_rm, "Channel6.Text"));
                            _comboChannel2.Items.Add("RK1");
                            _comboChannel2.Items.Add("RK2");
                            _comboChannel2.Items.Add("RK3");
                            _comboChannel2.Items.Add("RK4");
                            _comboChannel2.Items.Add("RH1");
                            _comboChannel2.Items.Add("RH2");
                            _comboChannel2.Items.Add("RH3");
                            _comboChannel2.Items.Add("RH4");
                            _comboChannel2.Items.Add("RS1");
                            _comboChannel2.Items.Add("RS2");
                            _comboChannel2.Items.Add("RS3");
                            _comboChannel2.Items.Add("RS4");
                            _comboChannel2.Items.Add("RV1");
                            _comboChannel2.Items.Add("RV2");
                            _comboChannel2.Items.Add("RV3");
                            _comboChannel2.Items.Add("RV4");
                            _comboChannel2.Items.Add("RE1");
                            _comboChannel2.Items.Add("RE2");
                            _comboChannel2.Items.Add("RE3");
                            _comboChannel2.Items.Add("RE4");
                            _comboChannel2.Items.Add("RS1");
                            _comboChannel2.Items.Add("RS2");
                            _comboChannel2.Items.Add("RS3");
                            _comboChannel2.Items.Add("RS4");
                            _comboChannel2.Items.Add("RUS1");
                            _comboChannel2.Items.Add("RUS2");
                            _comboChannel2.Items.Add("RUS3");
                            _comboChannel2.Items.Add("RUS4");
                            break;
                        default:
                            _comboChannel1.Items.Add(device.Name);
                            break;
                    }

                    // Reached only when every read above succeeded; the second channel row is not
                    // shown here, because its visibility comes from the channel-count switch.
                    _displayList.Show();

                    _labelCycle.Show();
                    _upDownCycle.Show();
                    _labelChannel1.Show();
                    _comboChannel1.Show();
                    _buttonRestart.Show();
                    _infoBox.Hide();
                    // Layout runs again so the controls are positioned from their current sizes
                    // now that they are visible.
                    OnResize(this, EventArgs.Empty);

                }
                catch (Exception ex)
                {
                    // Any exception from Connect or from reading the device ends up here: the
                    // message is shown, all device controls are hidden, and the info box with its
                    // no-logger text takes their place.
                    MessageBox.Show(ex.Message);
                    _displayList.Hide();
                    _labelCycle.Hide();
                    _upDownCycle.Hide();
                    _buttonRestart.Hide();
                    _labelChannel1.Hide();
                    _labelChannel2.Hide();
                    _comboChannel1.Hide();
                    _comboChannel2.Hide();

                    _infoBox.Show();
                }
            }
        }

        /// <summary>
        /// Restart aufrufen.
        /// </summary>
        private void OnRestart(object sender, EventArgs e)
        {
            // A new connection is opened for the restart, independent of the one used to fill the
            // display, and disposed by the using block on every path.
            using (var device = new Obbera175_176())
            {
                try
                {
                    device.Connect();
                    // If the logger is not in Start mode the user must confirm first; declining
                    // returns early, and the using block still disposes the device.
                    if ((device.Mode != LoggerMode.Start) && (!Error.showQuestion(_rm, 20040))) return;
                    Cursor.Current = Cursors.WaitCursor;
                    // The cycle is converted from the control's decimal to int; the channel texts
                    // are sent as they stand, whether picked from the list or typed, including the
                    // text of a hidden second combo.
                    var result = device.RestartLogger((int) _upDownCycle.Value, _comboChannel1.Text, _comboChannel2.Text);
                    Cursor.Current = Cursors.Default;
                    // A result of 0 means success and gets an info message; any other result is
                    // passed as text into an error message.
                    if (result == 0)
                    {
                        Error.showInfo(_rm, 20041);
                    }
                    else
                    {
                        Error.showErrorText(_rm, 20042, result.ToString());
                    }

                    var config = new Config(_database) { SerialPortLogger = 64 };
                }
                catch (Exception ex)
                {
                    // Exceptions from connecting or restarting are shown as a plain message box,
                    // and the module stays active.
                    MessageBox.Show(ex.Message);
                }
            }
        }

        #endregion

    }
}

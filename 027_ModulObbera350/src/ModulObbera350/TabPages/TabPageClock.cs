/*
 * Shows the clock of the current measuring box and lets the user set that clock from the PC. Init
 * builds the date labels, a hidden info box, the synchronize button and a one-second timer.
 * SetActualMessbox then shows either the date display or the info box, depending on the box's
 * device type, and enables the button only for the two types listed in its switch. The Connected
 * setter, SetActualMessbox and every timer tick all end in FillList. FillList sets the page's
 * visibility and, when the conditions allow, reads the device time under the box's CAN id. Init
 * must run before any of these, because they all use the controls it creates.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using System.Resources;
using ElnoRex.Obbera350;
using ElnoRex;
using SydaTia;

namespace Obbera.Modul.Obbera350.TabPages
{
    class TabPageClock : TabPageConfig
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
        // Label
        private Label m_labelDateTimeText;
        private Label m_labelDateTimeValue;
        // Button
        private Obbera.UI.Controls.TButtonX m_buttonSynchronize;
        // Infobox
        private TInfoBox m_infoBox;

        public TabPageClock(System.Resources.ResourceManager rm, DalmeRex.Database database)
        {
            // resourcemanager
            m_rm = rm;
            // database
            m_database = database;

            // FillList and SetActualMessbox do nothing useful until a box is set, because a null
            // box makes them return early.
            m_messbox = null;
            this.Text = SydaTia.Localize.GetText(m_rm, "Tab.Clock.Text");
        }

        public override void Init()
        {
            // it is important to call init
            // since this is called also the OnResize event is called soit is imortand that this routine,
            // has no graphical element or only graphic elements who are created in this routine

            // Datestamp static Text
            m_labelDateTimeText = new TLabel(SydaTia.Localize.GetText(m_rm, "Label.DateTime.Text"), 10, 10);
            TabPage.Controls.Add(m_labelDateTimeText);

            // The value label sits 15 pixels to the right of the text label's right edge, so its
            // position follows the length of the localized caption.
            int nLeft = m_labelDateTimeText.Right;
            nLeft += 15;
            // Datestamp
            m_labelDateTimeValue = new TLabel("", nLeft, 10);
            TabPage.Controls.Add(m_labelDateTimeValue);

            // Infobox
            m_infoBox = new TInfoBox();
            // The info box takes the same spot as the labels. SetActualMessbox shows either the
            // box or the labels, never both.
            m_infoBox.Left = 10;
            m_infoBox.Height = 80;
            m_infoBox.Top = 10;
            m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
            m_infoBox.Hide();
            TabPage.Controls.Add(m_infoBox);

            // Synchronize Button
            m_buttonSynchronize = new TButtonX(m_rm, "Synchronize");
            // The button starts enabled. SetActualMessbox disables it for unsupported device
            // types, and FillList reads that Enabled state as its supported-type flag.
            m_buttonSynchronize.Click += new EventHandler(OnSynchronizeClick);
            TabPage.Controls.Add(m_buttonSynchronize);

            // not connected
            m_bConnected = false;

            TabPage.Resize += new System.EventHandler(this.OnResizePage);

            // The timer is only a local variable. Once enabled, it calls FillList every 1000 ms,
            // so the displayed time refreshes about once a second while the page is selected.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 1000;
            timer.Enabled = true;
            timer.Tick += new System.EventHandler(this.OnTimerTick);
        }


        private void OnResizePage(object sender, System.EventArgs e)
        {
            m_infoBox.Width = TabPage.Width - 30;
            // Keeps the button at the bottom left with a 10-pixel margin. For example, a page 300
            // high with a button 25 high puts the button's top at 265.
            m_buttonSynchronize.Location = new Point(10, TabPage.Height - 10 - m_buttonSynchronize.Height);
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
                // Stores the state first, because FillList checks m_bConnected both for visibility
                // and for the early return.
                m_bConnected = value;
                FillList();
            }
        }

        private void OnTimerTick(object sender, System.EventArgs e)
        {
            FillList();
        }

        public override void SetActualMessbox(ElnoRex.Obbera350.Messbox messbox)
        {
            m_messbox = messbox;
            // A null box returns before the switch, so the controls keep their last shown or
            // hidden state and FillList is not called.
            if (m_messbox == null)
            {
                return;
            }
            switch (m_messbox.DeviceType)
            {
                case ElnoRex.DeviceType.OBBERA350NEW:
                case ElnoRex.DeviceType.OBBERA350MARITIME:
                    m_infoBox.Hide();
                    m_labelDateTimeText.Show();
                    m_labelDateTimeValue.Show();
                    m_buttonSynchronize.Enabled = true;
                    break;
                default:
                    m_infoBox.Show();
                    m_labelDateTimeText.Hide();
                    m_labelDateTimeValue.Hide();
                    m_buttonSynchronize.Enabled = false;
                    break;
            }
            FillList();

        }

      


        // fill the list
        private void FillList()
        {
            // The page is visible only while connected to a box of one of the two listed types. In
            // every other case it is hidden.
            if (m_messbox != null && m_bConnected)
            {
                switch (m_messbox.DeviceType)
                {
                    case ElnoRex.DeviceType.OBBERA350NEW:
                    case ElnoRex.DeviceType.OBBERA350MARITIME:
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

            // The device is read only when connected, a box is set, this page is selected and the
            // button is enabled. The button is enabled only for supported types.
            if (m_bConnected == false || m_messbox == null || base.Selected == false || m_buttonSynchronize.Enabled == false)
            {
                return;
            }

            // Any exception while reading is swallowed, so the label keeps the last time it
            // showed.
            try
            {
                // set can id
                m_device.CanID = m_messbox.CanID;
                // werte holen
                m_labelDateTimeValue.Text = m_device.DateTime.ToString("G");
            }
            catch
            { }
        }

        private void OnSynchronizeClick(object sender, System.EventArgs e)
        {
            try
            {
                // set can id
                m_device.CanID = m_messbox.CanID;
                // The CAN id is set first so that the synchronize call goes to the selected box.
                // Any exception is shown as error 22015 together with its message.
                m_device.SynchronizeTime();
            }
            catch (Exception ex)
            {
                Error.showErrorText(m_rm,  22015, ex.Message);
            }
        
        }


    }
}

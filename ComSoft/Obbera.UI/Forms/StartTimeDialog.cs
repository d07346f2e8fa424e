/*
 * A modal dialog for a new start time. A positive duration locks the stop picker to start +
 * duration; a zero or negative duration lets the user set the stop too. OnOK keeps the dialog open
 * until the start lies after the current time and before the stop.
 */
using System;
using System.Windows.Forms;

namespace Obbera.UI.Forms
{
    /// <summary>Asks for a new start time of a logger programme whose start lies in the past; the stop time keeps the duration
    /// (a zero duration: the stop time is entered too).</summary>
    public class StartTimeDialog : DialogForm
    {
        private readonly DateTimePicker m_pickerStart = new DateTimePicker();
        private readonly DateTimePicker m_pickerStop = new DateTimePicker();
        private readonly TimeSpan m_duration;

        public StartTimeDialog(TimeSpan duration) : base("Start time", 320, 130, true)
        {
            m_duration = duration;
            AddLabel("Start", 10, 14, 80, 20);
            AddLabel("Stop", 10, 46, 80, 20);
            foreach (DateTimePicker picker in new[] { m_pickerStart, m_pickerStop })
            {
                picker.Format = DateTimePickerFormat.Custom;
                // Shows the culture's short date plus hours and minutes, so seconds are never
                // shown or edited.
                picker.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " HH:mm";
                Controls.Add(picker);
            }
            m_pickerStart.SetBounds(100, 10, 200, 22);
            m_pickerStop.SetBounds(100, 42, 200, 22);
            // Defaults five minutes ahead so the preset passes the check in OnOK. Example: at
            // 10:02:37 the start becomes 10:07 with the seconds field dropped.
            DateTime start = DateTime.Now.AddMinutes(5);
            m_pickerStart.Value = start.AddSeconds(-start.Second);
            // Without a positive duration, the stop is preset to one hour after the start, and the
            // stop picker stays enabled.
            m_pickerStop.Value = m_pickerStart.Value + (duration > TimeSpan.Zero ? duration : TimeSpan.FromHours(1));
            m_pickerStop.Enabled = duration <= TimeSpan.Zero;
            // Only when the stop picker is disabled (positive duration) does the stop follow the
            // start; for example, with a 2 h duration, a start of 14:00 gives a stop of 16:00.
            m_pickerStart.ValueChanged += delegate { if (!m_pickerStop.Enabled) m_pickerStop.Value = m_pickerStart.Value + m_duration; };
            m_buttonOK.Click += OnOK;
        }

        public DateTime StartTime { get { return m_pickerStart.Value; } }
        public DateTime StopTime { get { return m_pickerStop.Value; } }

        private void OnOK(object sender, EventArgs e)
        {
            // Checked against the clock at the moment OK is clicked, and the stop must lie
            // strictly after the start.
            if (StartTime < DateTime.Now || StopTime <= StartTime)
            {
                MessageBox.Show(this, "The start must lie in the future and before the stop.", Text);
                DialogResult = DialogResult.None;
            }
        }
    }
}

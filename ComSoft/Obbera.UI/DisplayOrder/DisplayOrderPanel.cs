/*
 * Builds a two-list channel picker. Channels move from the available list to the shown list and
 * back by buttons or double-click, and Up and Down reorder the shown list. FillAvailable rebuilds
 * the available list from AvailableChannels, leaving out channels already shown. When the
 * preferred instrument group is present in InstrumentGroups, it also keeps only channels whose
 * name contains one of that group's selected IDs. Selecting a shown channel loads its AlarmLimits
 * entry into the limit controls, and editing them writes the entry back. User changes to the order
 * or to limits raise OrderChanged; setting properties by code does not.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using SydaTia;

namespace Obbera.UI.DisplayOrder
{
    /// <summary>Chooses and orders the online channels shown (available list on the left, shown list on the right),
    /// optionally with an alarm limit per channel ("#" before the value: lower limit) and a sort of the available list.
    /// An instrument group (XML of channel IDs, "Selected" 1) narrows the available channels to those naming a selected ID.</summary>
    public class DisplayOrderPanel : Panel
    {
        private readonly ListBox m_listAvailable = new ListBox();
        private readonly ListBox m_listShown = new ListBox();
        /// <summary>
        /// Buttons by index are 0 add, 1 remove, 2 up, 3 down and 4 sort; the constructor pairs
        /// texts and handlers by that same index.
        /// </summary>
        private readonly Button[] m_buttons = new Button[5];
        private readonly TextBox m_textLimit = new TextBox();
        private readonly CheckBox m_checkLower = new CheckBox();
        private readonly Label m_labelLimit = new Label();
        private readonly bool m_alarmLimits;
        /// <summary>
        /// The full channel set as given; the available list box shows only the filtered part of
        /// it.
        /// </summary>
        private string[] m_available = new string[0];
        private string m_group = string.Empty;
        /// <summary>
        /// Set while OnShownSelected fills the limit controls, so their change events neither write
        /// the loaded value back nor raise OrderChanged.
        /// </summary>
        private bool m_filling;

        /// <summary>
        /// Maps a channel name to its limit text, where a leading "#" marks a lower limit.
        /// </summary>
        public FieldList AlarmLimits = new FieldList();
        /// <summary>
        /// Read only when the available list is refilled, so a change here shows after one of the
        /// properties is set again or a channel is removed.
        /// </summary>
        public FieldList InstrumentGroups = new FieldList();
        public event EventHandler OrderChanged;

        public DisplayOrderPanel(bool alarmLimits, bool showSort)
        {
            m_alarmLimits = alarmLimits;
            Font = UIDefaults.DialogFont;
            string[] texts = { ">", "<", "Up", "Down", "Sort" };
            EventHandler[] handlers = { OnAdd, OnRemove, OnUp, OnDown, OnSort };
            for (int i = 0; i < m_buttons.Length; i++)
            {
                m_buttons[i] = new Button { Text = texts[i], Size = new Size(70, 26) };
                m_buttons[i].Click += handlers[i];
                Controls.Add(m_buttons[i]);
            }
            // A hidden Sort button still gets a place in the layout.
            m_buttons[4].Visible = showSort;
            m_listAvailable.DoubleClick += OnAdd;
            m_listShown.DoubleClick += OnRemove;
            m_listShown.SelectedIndexChanged += OnShownSelected;
            m_labelLimit.Text = "Alarm limit";
            m_checkLower.Text = "Lower limit";
            m_textLimit.TextChanged += OnLimitChanged;
            m_checkLower.CheckedChanged += OnLimitChanged;
            foreach (Control c in new Control[] { m_labelLimit, m_textLimit, m_checkLower })
                c.Visible = alarmLimits;
            Controls.AddRange(new Control[] { m_listAvailable, m_listShown, m_labelLimit, m_textLimit, m_checkLower });
            Size = new Size(600, 400);
            LayoutControls();
        }

        public string[] AvailableChannels
        {
            get { return m_available; }
            // Null becomes an empty array, so FillAvailable can always loop over it.
            set { m_available = value ?? new string[0]; FillAvailable(); }
        }

        public string[] DisplayChannels
        {
            get
            {
                string[] channels = new string[m_listShown.Items.Count];
                m_listShown.Items.CopyTo(channels, 0);
                return channels;
            }
            // Null input and empty names are skipped; the refill afterwards drops the shown
            // channels from the available list.
            set
            {
                m_listShown.Items.Clear();
                if (value != null)
                    foreach (string channel in value)
                        if (!string.IsNullOrEmpty(channel))
                            m_listShown.Items.Add(channel);
                FillAvailable();
            }
        }

        public string PreferedInstrumentGroup
        {
            get { return m_group; }
            set { m_group = value ?? string.Empty; FillAvailable(); }
        }

        private void FillAvailable()
        {
            List<string> ids = new List<string>();
            // Group filtering applies only when a group is named and InstrumentGroups has an entry
            // for it.
            if (m_group.Length > 0 && InstrumentGroups.IsAvailable(m_group))
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.LoadXml(InstrumentGroups.GetField(m_group));
                    foreach (XmlElement channel in doc.SelectNodes("//Channel[Selected='1']"))
                        ids.Add(channel.SelectSingleNode("ID").InnerText);
                }
                catch (XmlException)
                {
                }
            }
            m_listAvailable.Items.Clear();
            // Matching is by substring: with the selected ID "T1", both "T1 Temp" and "T12 Temp"
            // stay available.
            foreach (string channel in m_available)
                if (!m_listShown.Items.Contains(channel) && (ids.Count == 0 || ids.Exists(delegate(string id) { return channel.Contains(id); })))
                    m_listAvailable.Items.Add(channel);
        }

        private void Changed()
        {
            if (OrderChanged != null)
                OrderChanged(this, EventArgs.Empty);
        }

        private void OnAdd(object sender, EventArgs e)
        {
            object item = m_listAvailable.SelectedItem;
            if (item == null)
                return;
            // The item moves directly without a refill, so the available list keeps its current
            // order.
            m_listShown.Items.Add(item);
            m_listAvailable.Items.Remove(item);
            Changed();
        }

        private void OnRemove(object sender, EventArgs e)
        {
            if (m_listShown.SelectedItem == null)
                return;
            m_listShown.Items.Remove(m_listShown.SelectedItem);
            // A refill, rather than an insert, puts the removed channel back in AvailableChannels
            // order and under the group filter.
            FillAvailable();
            Changed();
        }

        private void MoveSelected(int delta)
        {
            int index = m_listShown.SelectedIndex;
            // Moves stay inside the list, so Up on the first item or Down on the last does
            // nothing.
            if (index < 0 || index + delta < 0 || index + delta >= m_listShown.Items.Count)
                return;
            object item = m_listShown.Items[index];
            m_listShown.Items.RemoveAt(index);
            m_listShown.Items.Insert(index + delta, item);
            // Reselecting lets repeated clicks keep moving the same channel; it also fires
            // OnShownSelected, which reloads that channel's limit.
            m_listShown.SelectedIndex = index + delta;
            Changed();
        }

        private void OnUp(object sender, EventArgs e) { MoveSelected(-1); }
        private void OnDown(object sender, EventArgs e) { MoveSelected(1); }

        private void OnSort(object sender, EventArgs e)
        {
            // Setting Sorted to true sorts the items once, and setting it back to false keeps that
            // order while letting later adds append; the next refill restores AvailableChannels
            // order.
            m_listAvailable.Sorted = true;
            m_listAvailable.Sorted = false;
        }

        private void OnShownSelected(object sender, EventArgs e)
        {
            string limit = m_listShown.SelectedItem == null ? string.Empty : AlarmLimits.GetField((string)m_listShown.SelectedItem);
            m_filling = true;
            // A stored "#12.5" checks Lower limit and shows 12.5.
            m_checkLower.Checked = limit.StartsWith("#");
            m_textLimit.Text = limit.Replace("#", string.Empty);
            m_filling = false;
        }

        private void OnLimitChanged(object sender, EventArgs e)
        {
            if (m_filling || m_listShown.SelectedItem == null)
                return;
            string channel = (string)m_listShown.SelectedItem;
            // A blank limit removes the channel's entry; otherwise the trimmed text is stored, so
            // " 5 " with Lower limit checked becomes "#5".
            if (m_textLimit.Text.Trim().Length == 0)
                AlarmLimits.RemoveField(channel);
            else
                AlarmLimits.SetField(channel, (m_checkLower.Checked ? "#" : string.Empty) + m_textLimit.Text.Trim());
            Changed();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutControls();
        }

        private void LayoutControls()
        {
            // Returns until the constructor has created every button, because a resize can arrive
            // earlier and the loop below reads each button.
            if (m_buttons[m_buttons.Length - 1] == null)
                return;
            // Each list gets half of the width left after 110 px of margins and the button column,
            // with a minimum of 100: a 600 px client gives 245. The height leaves 60 px for the
            // limit row when alarm limits are used, otherwise 20.
            int listWidth = Math.Max(100, (ClientSize.Width - 110) / 2);
            int listHeight = Math.Max(100, ClientSize.Height - (m_alarmLimits ? 60 : 20));
            m_listAvailable.SetBounds(10, 10, listWidth, listHeight);
            for (int i = 0; i < m_buttons.Length; i++)
                m_buttons[i].Location = new Point(m_listAvailable.Right + 10, 10 + i * 34);
            // The shown list starts 90 px right of the available list, which leaves room for the
            // 70 px buttons with 10 px on each side.
            m_listShown.SetBounds(m_listAvailable.Right + 90, 10, listWidth, listHeight);
            m_labelLimit.SetBounds(m_listShown.Left, m_listShown.Bottom + 12, 80, 20);
            m_textLimit.SetBounds(m_labelLimit.Right, m_listShown.Bottom + 10, 80, 20);
            m_checkLower.SetBounds(m_textLimit.Right + 10, m_listShown.Bottom + 10, 120, 22);
        }
    }
}

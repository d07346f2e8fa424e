/*
 * Lays out description and value labels in two columns, stacking each new line below the previous
 * one. AddLine and UpdateLine change the labels and then call Arrange, which moves every value
 * just right of the widest description and grows the control to fit. Lines are matched by their
 * description text with a trailing colon, and GetLines and FieldList read them back in order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Read-only list of lines "description: value" in two columns; grows in height with its lines.</summary>
    public class TDisplayList : UserControl
    {
        private readonly List<Label> m_descriptions = new List<Label>();
        private readonly List<Label> m_values = new List<Label>();

        public TDisplayList()
        {
            Font = UIDefaults.DialogFont;
            Height = 0;
        }

        /// <summary>Left of the value column.</summary>
        public int SecondColumn { get; private set; }

        /// <summary>Line whose value is followed by a unit.</summary>
        public void AddLine(string description, string value, string unit)
        {
            // An empty value gets no unit, so the line stays blank instead of showing the unit
            // alone.
            AddLine(description, value.Length > 0 ? value + " " + unit : value);
        }

        public void AddLine(string description, string value)
        {
            // Lines stack 2 scaled pixels apart, below the previous description label.
            int top = m_descriptions.Count == 0 ? 0 : m_descriptions[m_descriptions.Count - 1].Bottom + UIDefaults.Scale(2);
            TLabel label = new TLabel(description + ":", 0, top);
            // The value starts at left 0; Arrange moves it to the value column.
            TLabel text = new TLabel(value, 0, top);
            m_descriptions.Add(label);
            m_values.Add(text);
            Controls.Add(label);
            Controls.Add(text);
            Arrange();
        }

        /// <summary>Changes the value of the line with that description (adds the line when missing).</summary>
        public void UpdateLine(string description, string value)
        {
            // Matched on the label text including its colon; only the first match changes.
            int index = m_descriptions.FindIndex(l => l.Text == description + ":");
            if (index < 0) AddLine(description, value);
            else { m_values[index].Text = value; Arrange(); }
        }

        /// <summary>Lines as "description value" texts (e.g. for a report file).</summary>
        public string[] GetLines()
        {
            string[] lines = new string[m_descriptions.Count];
            for (int i = 0; i < lines.Length; i++)
                lines[i] = m_descriptions[i].Text + " " + m_values[i].Text;
            return lines;
        }

        /// <summary>The lines as description -> value.</summary>
        public SydaTia.FieldList FieldList
        {
            get
            {
                SydaTia.FieldList fields = new SydaTia.FieldList();
                for (int i = 0; i < m_descriptions.Count; i++)
                    fields.AddField(m_descriptions[i].Text.TrimEnd(':'), m_values[i].Text);
                return fields;
            }
        }

        public void Clear()
        {
            while (Controls.Count > 0) Controls[0].Dispose();
            m_descriptions.Clear();
            m_values.Clear();
            // Only the height is reset; the width Arrange reached stays.
            Height = 0;
        }

        private void Arrange()
        {
            int width = 0;
            foreach (Label label in m_descriptions) width = System.Math.Max(width, label.PreferredWidth);
            // The value column starts Scale(10) past the widest description; a widest width of 120
            // gives 120 + Scale(10).
            SecondColumn = width + UIDefaults.Scale(10);
            int right = SecondColumn;
            foreach (Label value in m_values)
            {
                value.Left = SecondColumn;
                right = System.Math.Max(right, value.Right);
            }
            // The width never shrinks. The height is the bottom of the last value label, and
            // Arrange runs only after a line exists.
            Size = new Size(System.Math.Max(Width, right), m_values[m_values.Count - 1].Bottom);
        }
    }
}

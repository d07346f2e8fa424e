/*
 * Builds a data entry form line by line. Each AddLine method places a label in column 1 and one or
 * two entry controls in column 2 at the running top m_top, records them as Field entries, and
 * advances m_top through NextLine. Fill pushes a FieldList's values into the controls by field
 * name, Read collects them back as strings, and Check tests them against Required and the filter.
 * GetValue and SetValue convert between control state and stored text for each control type, and
 * translation lists map stored field names to shown texts. Any entry change raises TextChanged,
 * except while Fill runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SydaTia;

namespace Obbera.UI.Controls
{
    /// <summary>Data entry form: one line per field (label in column 1, entry controls in column 2),
    /// filled from and read into a FieldList by field name; Check tests the required fields and the filters.</summary>
    public class TEntryMask : UserControl
    {
        /// <summary>
        /// Label is an optional trailing label whose Name is the FieldList key it shows; Translate
        /// maps stored field names to the texts shown in a combo.
        /// </summary>
        private class Field
        {
            public string Name;
            public Control Control;
            public TEntryMaskFilter Filter;
            public bool Required;
            public TLabel Label;
            public FieldList Translate;
        }

        /// <summary>
        /// Fields in the order they were added; Fill, Read and Check visit them in that order, so
        /// Check reports the earliest added wrong field.
        /// </summary>
        private readonly List<Field> m_fields = new List<Field>();
        /// <summary>
        /// Counts lines, not fields: a line with two controls adds a single label.
        /// </summary>
        private readonly List<TLabel> m_labels = new List<TLabel>();
        /// <summary>
        /// Top of the next line; only NextLine advances it, and Clear resets it.
        /// </summary>
        private int m_top;
        /// <summary>
        /// True while Fill runs, so changes made by code do not raise TextChanged.
        /// </summary>
        private bool m_filling;

        /// <summary>
        /// Hides Control.TextChanged; OnControlChanged raises both this event and the base event.
        /// </summary>
        public new event EventHandler TextChanged;

        public TEntryMask()
        {
            Font = UIDefaults.DialogFont;
            AutoSize = true;
        }

        /// <summary>Number of lines.</summary>
        public int Count { get { return m_labels.Count; } }

        /// <summary>Width of the label column.</summary>
        public int WidthColumn1 { get; set; } = UIDefaults.Scale(150);

        /// <summary>
        /// Scaled spacing between controls on a line and between lines.
        /// </summary>
        private int Gap { get { return UIDefaults.Scale(6); } }

        private TLabel AddLabel(string text)
        {
            // Labels sit 3 scaled pixels below the top of their line.
            TLabel label = new TLabel(text, 0, m_top + UIDefaults.Scale(3));
            label.AutoSize = false;
            label.AutoEllipsis = true;
            // Fixed width with an ellipsis, so long texts are cut instead of running into column
            // 2. WidthColumn1 is read here, so it must be set before lines are added.
            label.Width = WidthColumn1 - Gap;
            m_labels.Add(label);
            Controls.Add(label);
            return label;
        }

        private Field AddField(string name, Control control, int left, int width, TEntryMaskFilter filter, bool required)
        {
            control.Name = name;
            control.Location = new Point(left, m_top);
            // The width is scaled here, so callers pass unscaled widths, while left is already in
            // pixels.
            control.Width = UIDefaults.Scale(width);
            Field field = new Field { Name = name, Control = control, Filter = filter, Required = required };
            m_fields.Add(field);
            Controls.Add(control);
            // Every control's TextChanged, plus the type-specific change events below, route to
            // OnControlChanged.
            control.TextChanged += OnControlChanged;
            if (control is CheckBox) ((CheckBox)control).CheckedChanged += OnControlChanged;
            if (control is ComboBox) ((ComboBox)control).SelectedIndexChanged += OnControlChanged; // Mono raises no TextChanged on a pick
            if (control is NumericUpDown) ((NumericUpDown)control).ValueChanged += OnControlChanged;
            return field;
        }

        private void NextLine(Control control)
        {
            // The next line starts one Gap below this control, so a tall control such as a
            // multi-line box pushes later lines down.
            m_top = control.Bottom + Gap;
            // grown at once: callers place their controls below the mask (Bottom) while their own layout is suspended
            Size = new Size(Math.Max(Width, PreferredSize.Width), Math.Max(Height, PreferredSize.Height));
        }

        private TTextBox NewTextBox(int maxLength, TEntryMaskFilter filter)
        {
            TTextBox text = new TTextBox();
            text.MaxLength = maxLength;
            // ReadOnly becomes a read-only box. Filters without a TTextBox mask are enforced only
            // by Check.
            text.ReadOnly = filter == TEntryMaskFilter.ReadOnly;
            switch (filter)
            {
                case TEntryMaskFilter.Integer: text.Masked = TTextBox.Mask.Integer; break;
                case TEntryMaskFilter.SignedInteger: text.Masked = TTextBox.Mask.Signed; break;
                case TEntryMaskFilter.Float: text.Masked = TTextBox.Mask.Float; break;
                case TEntryMaskFilter.Positive: text.Masked = TTextBox.Mask.UnsignedFloat; break;
            }
            return text;
        }

        public void AddLineText(string label, string name, int width, int maxLength)
        {
            AddLineText(label, name, width, maxLength, TEntryMaskFilter.None, false);
        }

        public void AddLineText(string label, string name, int width, int maxLength, TEntryMaskFilter filter)
        {
            AddLineText(label, name, width, maxLength, filter, false);
        }

        public void AddLineText(string label, string name, int width, int maxLength, TEntryMaskFilter filter, bool required)
        {
            AddLabel(label);
            TTextBox text = NewTextBox(maxLength, filter);
            // The entry control starts at WidthColumn1, right after the label column.
            AddField(name, text, WidthColumn1, width, filter, required);
            NextLine(text);
        }

        /// <summary>Two text fields on one line.</summary>
        public void AddLineText2(string label, string name1, int width1, int maxLength1, TEntryMaskFilter filter1, bool required1,
            string name2, int width2, int maxLength2, TEntryMaskFilter filter2, bool required2)
        {
            AddLabel(label);
            TTextBox text1 = NewTextBox(maxLength1, filter1);
            AddField(name1, text1, WidthColumn1, width1, filter1, required1);
            TTextBox text2 = NewTextBox(maxLength2, filter2);
            // The second field follows the first one Gap to the right, on the same top.
            AddField(name2, text2, text1.Right + Gap, width2, filter2, required2);
            // The next line is measured from the first field only.
            NextLine(text1);
        }

        /// <summary>Text field followed by a label (e.g. a unit); the label shows the field of that name when the FieldList holds it.</summary>
        public void AddLineTextLabel(string label, string name, int width, int maxLength, TEntryMaskFilter filter, bool required,
            string labelText, int labelWidth)
        {
            AddLabel(label);
            TTextBox text = NewTextBox(maxLength, filter);
            Field field = AddField(name, text, WidthColumn1, width, filter, required);
            field.Label = AddUnitLabel(labelText, text.Right + Gap, labelWidth);
            NextLine(text);
        }

        private TLabel AddUnitLabel(string text, int left, int width)
        {
            // The text passed in is never shown directly: it becomes the Name, the FieldList key,
            // and only Fill sets the Text.
            TLabel unit = new TLabel(string.Empty, left, m_top + UIDefaults.Scale(3));
            unit.Name = text;
            unit.AutoSize = false;
            unit.Width = UIDefaults.Scale(width);
            Controls.Add(unit);
            return unit;
        }

        public void AddLineMulti(string label, string name, int width, int maxLength, int height)
        {
            AddLabel(label);
            TTextBox text = NewTextBox(maxLength, TEntryMaskFilter.None);
            text.Multiline = true;
            text.ScrollBars = ScrollBars.Vertical;
            AddField(name, text, WidthColumn1, width, TEntryMaskFilter.None, false);
            // The height is set after AddField but before NextLine, so the next line starts below
            // the full multi-line box.
            text.Height = UIDefaults.Scale(height);
            NextLine(text);
        }

        private TComboBox NewCombo(int maxLength, string[] items, bool editable)
        {
            TComboBox combo = new TComboBox();
            combo.MaxLength = maxLength;
            // Editable combos accept free text; DropDownList combos allow only items, which
            // SetValue handles in its own branch.
            combo.DropDownStyle = editable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            if (items != null) combo.Items.AddRange(items);
            return combo;
        }

        public void AddLineCombo(string label, string name, int width, int maxLength, string[] items, bool editable)
        {
            AddLabel(label);
            TComboBox combo = NewCombo(maxLength, items, editable);
            AddField(name, combo, WidthColumn1, width, TEntryMaskFilter.None, false);
            NextLine(combo);
        }

        public void AddLineComboTranslate(string label, string name, int width, int maxLength, FieldList translate)
        {
            AddLineComboTranslate(label, name, width, maxLength, translate, TEntryMaskFilter.None);
        }

        /// <summary>Combo that shows the texts of the translation list (value = text) and keeps the field names as values;
        /// with ShowCurrent a stored value the list lacks is shown as it is.</summary>
        public void AddLineComboTranslate(string label, string name, int width, int maxLength, FieldList translate, TEntryMaskFilter filter)
        {
            AddLabel(label);
            TComboBox combo = NewCombo(maxLength, null, false);
            for (int i = 0; i < translate.Count; i++)
                combo.Items.Add(translate.GetField(i));
            // The filter is kept for SetValue's ShowCurrent rule; Fits has no case for
            // ShowCurrent, so Check lets it pass.
            Field field = AddField(name, combo, WidthColumn1, width, filter, false);
            field.Translate = translate;
            NextLine(combo);
        }

        public void AddLineTextCombo(string label, string name, int width, int maxLength, TEntryMaskFilter filter, bool required,
            string comboName, int comboWidth, int comboMaxLength, string[] items)
        {
            AddLabel(label);
            TTextBox text = NewTextBox(maxLength, filter);
            AddField(name, text, WidthColumn1, width, filter, required);
            TComboBox combo = NewCombo(comboMaxLength, items, true);
            AddField(comboName, combo, text.Right + Gap, comboWidth, TEntryMaskFilter.None, false);
            NextLine(text);
        }

        /// <summary>The combo shows the texts of the translation list and keeps the field names as values.</summary>
        public void AddLineTextCombo(string label, string name, int width, int maxLength, TEntryMaskFilter filter, bool required,
            string comboName, int comboWidth, int comboMaxLength, SydaTia.FieldList translate)
        {
            string[] values = new string[translate.Count];
            for (int i = 0; i < translate.Count; i++) values[i] = translate.GetField(i);
            AddLineTextCombo(label, name, width, maxLength, filter, required, comboName, comboWidth, comboMaxLength, values);
            // Translate goes to the last added field, the combo, so the text field keeps plain
            // text.
            m_fields[m_fields.Count - 1].Translate = translate;
        }

        /// <summary>Check box; while it is checked (or unchecked when enableWhenChecked) the dependent fields are disabled.</summary>
        public void AddLineCheckBox(string label, string name, int width, string[] dependentFields, bool disableWhenChecked)
        {
            AddLabel(label);
            TCheckBox check = new TCheckBox();
            check.AutoSize = false;
            AddField(name, check, WidthColumn1, width, TEntryMaskFilter.None, false);
            if (dependentFields != null)
            {
                // Dependents are enabled when Checked differs from disableWhenChecked, so with
                // true, checking disables them. It runs at once, on every change and on Load, so
                // dependents added after this line are handled from Load on.
                EventHandler apply = delegate
                {
                    foreach (string dependent in dependentFields)
                    {
                        Control control = GetControl1ByName1(dependent);
                        // Names with no field are skipped.
                        if (control != null) control.Enabled = check.Checked != disableWhenChecked;
                    }
                };
                check.CheckedChanged += apply;
                Load += apply;
                apply(check, EventArgs.Empty);
            }
            NextLine(check);
        }

        public void AddLineNumericUpDown(string label, string name, int width, int minimum, int maximum)
        {
            AddLineNumericUpDown(label, name, width, minimum, maximum, false);
        }

        public void AddLineNumericUpDown(string label, string name, int width, int minimum, int maximum, bool readOnly)
        {
            AddLabel(label);
            NextLine(AddNumeric(name, width, minimum, maximum, readOnly));
        }

        private TNumericUpDown AddNumeric(string name, int width, int minimum, int maximum, bool readOnly)
        {
            TNumericUpDown numeric = new TNumericUpDown();
            numeric.Minimum = minimum;
            numeric.Maximum = maximum;
            numeric.ReadOnly = readOnly;
            // Read-only also disables the control.
            numeric.Enabled = !readOnly;
            // The filter follows the range, so Check accepts negative values only when the minimum
            // is below 0.
            AddField(name, numeric, WidthColumn1, width, minimum < 0 ? TEntryMaskFilter.SignedInteger : TEntryMaskFilter.Integer, false);
            return numeric;
        }

        public void AddLineNumericUpDownLabel(string label, string name, int width, int minimum, int maximum, string labelText, int labelWidth)
        {
            AddLabel(label);
            TNumericUpDown numeric = AddNumeric(name, width, minimum, maximum, false);
            // The unit label belongs to the numeric field just added.
            m_fields[m_fields.Count - 1].Label = AddUnitLabel(labelText, numeric.Right + Gap, labelWidth);
            NextLine(numeric);
        }

        public void AddLineDate(string label, string name, int width)
        {
            AddLabel(label);
            DateTimePicker date = new DateTimePicker();
            date.Format = DateTimePickerFormat.Short;
            date.ShowCheckBox = true;
            // The check box makes the date optional; it starts unchecked, which GetValue reads as
            // empty.
            date.Checked = false;
            AddField(name, date, WidthColumn1, width, TEntryMaskFilter.None, false);
            // ValueChanged is hooked in addition to the TextChanged hooked by AddField.
            date.ValueChanged += OnControlChanged;
            NextLine(date);
        }

        /// <summary>The entry control of the field with that name, or null.</summary>
        public Control GetControl1ByName1(string name)
        {
            Field field = Find(name);
            return field == null ? null : field.Control;
        }

        private Field Find(string name)
        {
            // If names repeat, the first field with that name wins.
            return m_fields.Find(f => f.Name == name);
        }

        /// <summary>Shows the values of the fields the list holds; the others keep their value.</summary>
        public void Fill(FieldList fields)
        {
            // The flag is reset in finally even when a setter throws, so later edits still raise
            // TextChanged.
            m_filling = true;
            try
            {
                foreach (Field field in m_fields)
                {
                    // The unit label changes only when the list holds its key.
                    if (field.Label != null && fields.IsAvailable(field.Label.Name))
                        field.Label.Text = fields.GetField(field.Label.Name);
                    // Fields the list lacks keep their current value.
                    if (fields.IsAvailable(field.Name))
                        SetValue(field, fields.GetField(field.Name));
                }
            }
            finally { m_filling = false; }
        }

        /// <summary>Writes the value of every field into the list (adding the fields it lacks).</summary>
        public void Read(FieldList fields)
        {
            // Values are the strings GetValue forms, for example "1" or "0" for check boxes and
            // yyyy-MM-dd for dates.
            foreach (Field field in m_fields)
                fields.SetField(field.Name, GetValue(field));
        }

        /// <summary>True when every required field is filled and every value fits its filter; else marks the first wrong field and says why.</summary>
        public bool Check()
        {
            foreach (Field field in m_fields)
            {
                string value = GetValue(field);
                string error = null;
                // Whitespace-only input counts as empty for required fields. Only non-empty values
                // are tested against the filter, so an empty optional field passes.
                if (field.Required && value.Trim().Length == 0)
                    error = "Please fill in this field.";
                else if (value.Length > 0 && !Fits(field.Filter, value))
                    error = "The value is not valid.";
                // Text boxes get an ErrorString for every field visited, which clears earlier
                // errors on fields that now pass; other controls only receive focus.
                if (field.Control is TTextBox) ((TTextBox)field.Control).ErrorString = error ?? string.Empty;
                if (error != null)
                {
                    // Checking stops at the first error, so fields after it keep their previous
                    // error state.
                    field.Control.Focus();
                    return false;
                }
            }
            return true;
        }

        public static bool Fits(TEntryMaskFilter filter, string value)
        {
            switch (filter)
            {
                // Integer accepts only whole numbers in the ulong range: "12" passes, while "-1"
                // and "1.5" fail.
                case TEntryMaskFilter.Integer: return ulong.TryParse(value, out _);
                case TEntryMaskFilter.SignedInteger: return long.TryParse(value, out _);
                case TEntryMaskFilter.Float: return double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out _);
                case TEntryMaskFilter.Positive:
                    return double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double d) && d >= 0;
                case TEntryMaskFilter.EMail:
                    int at = value.IndexOf('@');
                    return at > 0 && value.IndexOf('.', at) > at + 1 && !value.EndsWith(".");
                case TEntryMaskFilter.Phone:
                    // Phone allows digits, spaces and the characters + - / ( ).
                    foreach (char c in value) if (!char.IsDigit(c) && " +-/()".IndexOf(c) < 0) return false;
                    return true;
                case TEntryMaskFilter.AlphaNumeric:
                    foreach (char c in value) if (!char.IsLetterOrDigit(c) && c != ' ') return false;
                    return true;
                case TEntryMaskFilter.Printable:
                    // Control characters other than CR and LF fail, so multi-line text passes.
                    foreach (char c in value) if (char.IsControl(c) && c != '\r' && c != '\n') return false;
                    return true;
                // Filters without a case here, such as None, ReadOnly and ShowCurrent, always
                // pass.
                default: return true;
            }
        }

        private static string GetValue(Field field)
        {
            Control control = field.Control;
            if (control is CheckBox) return ((CheckBox)control).Checked ? "1" : "0";
            if (control is NumericUpDown) return ((NumericUpDown)control).Value.ToString(CultureInfo.InvariantCulture);
            if (control is DateTimePicker)
                return ((DateTimePicker)control).Checked ? ((DateTimePicker)control).Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty;
            if (field.Translate != null)
            {
                // Shown text maps back to its field name; text not in the list, such as additions
                // for ShowCurrent, is returned as shown.
                for (int i = 0; i < field.Translate.Count; i++)
                    if (field.Translate.GetField(i) == control.Text) return field.Translate.GetFieldName(i);
            }
            return control.Text;
        }

        private static void SetValue(Field field, string value)
        {
            Control control = field.Control;
            if (control is CheckBox)
                ((CheckBox)control).Checked = value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            else if (control is NumericUpDown)
            {
                NumericUpDown numeric = (NumericUpDown)control;
                decimal d;
                // Tries the invariant culture first, then the current culture. Unparsable text
                // leaves the value unchanged, and parsed values are clamped, so 150 with a maximum
                // of 100 gives 100.
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out d) || decimal.TryParse(value, out d))
                    numeric.Value = Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, d));
            }
            else if (control is DateTimePicker)
            {
                DateTime date;
                DateTimePicker picker = (DateTimePicker)control;
                // Tries the invariant culture first, matching GetValue's yyyy-MM-dd, then the
                // current culture. A failure unchecks the picker and leaves its date unchanged.
                picker.Checked = DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || DateTime.TryParse(value, out date);
                if (picker.Checked) picker.Value = date;
            }
            else if (field.Translate != null)
            {
                ComboBox combo = (ComboBox)control;
                // A stored name becomes its text, and an unknown value stays as it is.
                string text = field.Translate.IsAvailable(value) ? field.Translate.GetField(value) : value;
                // An unknown text is added only with ShowCurrent; otherwise it is not in the
                // items, and the combo ends with no selection.
                if (!combo.Items.Contains(text) && field.Filter == TEntryMaskFilter.ShowCurrent && text.Length > 0)
                    combo.Items.Add(text);
                combo.SelectedItem = combo.Items.Contains(text) ? text : null;
            }
            else if (control is ComboBox && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDownList)
            {
                ComboBox combo = (ComboBox)control;
                // An unknown non-empty value is added so it can be selected; an empty value clears
                // the selection.
                if (!combo.Items.Contains(value) && value.Length > 0) combo.Items.Add(value);
                combo.SelectedItem = value.Length > 0 ? value : null;
            }
            else
                control.Text = value;
        }

        /// <summary>Removes all lines.</summary>
        public void Clear()
        {
            // Disposing a child removes it from Controls, so this loop empties the mask.
            while (Controls.Count > 0)
                Controls[0].Dispose();
            m_fields.Clear();
            m_labels.Clear();
            // New lines start at the top again.
            m_top = 0;
        }

        private void OnControlChanged(object sender, EventArgs e)
        {
            // Changes made by Fill are ignored.
            if (m_filling) return;
            TextChanged?.Invoke(this, EventArgs.Empty);
            OnTextChanged(EventArgs.Empty); // callers that subscribe through the base class
        }
    }
}

/*
 * Builds an editing form for a CalibrationGas instance. The form is a two-column table with eight
 * localized labels on the left, eight input controls on the right, and OK and Cancel buttons in
 * the last row. Each input control is named after a public property of CalibrationGas, and its
 * TextChanged handler uses reflection to copy the typed value straight into that property, so the
 * instance is updated while the user types. After every such write the OK button is enabled only
 * while Name holds non-whitespace text. Closing the form detaches all of these handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using NValidate.Framework;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Compliance
{
    internal class CalibrationGasDialog : Form
    {
        /// <summary>
        /// Edited in place: the constructor keeps the caller's reference and txt_TextChanged writes
        /// into it, so the caller sees every change through its own reference whichever button
        /// closes the form.
        /// </summary>
        public CalibrationGas CalibrationGas { get; set; }        
        /// <summary>
        /// Input controls in display order, where a control's index is also its table row, so this
        /// order must stay in step with the label order built in CreateContentControls. It is also
        /// walked at closing to detach TextChanged.
        /// </summary>
        private List<Control> InputCollection { get; set; }

        public CalibrationGasDialog(ResourceManager rm, CalibrationGas calibrationGas)
        {
            Demand.That(calibrationGas, "calibrationGas").IsNotNull();
            Demand.That(rm, "ResourceManager").IsNotNull();

            this.CalibrationGas = calibrationGas;

            TableLayoutPanel tableLayoutPanel1 = new TableLayoutPanel();
            this.SuspendLayout();           

            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";

            // Nine auto-sized rows: rows 0 to 7 hold the label and input pairs, and row 8
            // (RowCount - 1) holds the two buttons.
            tableLayoutPanel1.RowCount = 9;
            for (int idx = 0; idx < tableLayoutPanel1.RowCount; idx++)
            {
                tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            this.CreateContentControls(rm, tableLayoutPanel1);

            TButtonX okBtn = new TButtonX(rm, "OK");
            okBtn.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            tableLayoutPanel1.Controls.Add(okBtn, 0, tableLayoutPanel1.RowCount - 1);
            okBtn.DialogResult = DialogResult.OK;
            // AcceptButton must be assigned before OkButtonEnabled runs, because that method reads
            // it back and casts it to TButtonX.
            this.AcceptButton = okBtn;

            TButtonX cancelBtn = new TButtonX(rm, "Cancel");
            cancelBtn.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            tableLayoutPanel1.Controls.Add(cancelBtn, 1, tableLayoutPanel1.RowCount - 1);
            cancelBtn.DialogResult = DialogResult.Cancel;
            this.CancelButton = cancelBtn;

            this.FormClosing += new FormClosingEventHandler(CalibrationGasDialog_FormClosing);

            // Sets the initial OK state from the Name passed in; for example, an empty or blank
            // Name opens the form with OK disabled.
            this.OkButtonEnabled();

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 300);                       
            this.Controls.Add(tableLayoutPanel1);
            this.Name = rm.GetString("Label.CalibrationGas.Text");
            this.Text = rm.GetString("Label.CalibrationGas.Text");

            this.ResumeLayout(false);            
        }

        void CalibrationGasDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The close is never vetoed. The handler only unsubscribes itself and the TextChanged
            // handler of every input, so no further writes reach CalibrationGas.
            e.Cancel = false;
            this.FormClosing -= new FormClosingEventHandler(CalibrationGasDialog_FormClosing);

            foreach (Control ct in this.InputCollection)
            {
                ct.TextChanged -= new EventHandler(txt_TextChanged);
            }
        }

        private void CreateContentControls(ResourceManager rm, TableLayoutPanel tableLayoutPanel1)
        {
            // Labels are collected in the same order as the inputs below: field name,
            // manufacturer, cylinder ID and expiry date, then O2 with the EINHEIT_PROZENT_VOL unit
            // name and CO, NO and NO2 with the EINHEIT_PPM unit name. Label n and input n share
            // row n.
            Collection<TLabel> labelCollection = new Collection<TLabel>();
            TLabel tableLabel = new TLabel(rm.GetString("Column.FieldName.Text"), 0, 0);
            labelCollection.Add(tableLabel);

            tableLabel = new TLabel(rm.GetString("Label.Manufacturer.Text"), 0, 0);
            labelCollection.Add(tableLabel);

            tableLabel = new TLabel(rm.GetString("Label.ZylinderID.Text"), 0, 0);
            labelCollection.Add(tableLabel);

            tableLabel = new TLabel(rm.GetString("Label.ExpiryDate.Text"), 0, 0);
            labelCollection.Add(tableLabel);

            tableLabel = new TLabel(string.Format("{0} ({1})", rm.GetString("Label.O2.Text"), Unit.GetUnitName(Einheit.EINHEIT_PROZENT_VOL)), 0, 0);
            labelCollection.Add(tableLabel);

            tableLabel = new TLabel(string.Format("{0} ({1})", rm.GetString("Label.CO.Text"), Unit.GetUnitName(Einheit.EINHEIT_PPM)), 0, 0);
            labelCollection.Add(tableLabel);

            tableLabel = new TLabel(string.Format("{0} ({1})", rm.GetString("Label.NO.Text"), Unit.GetUnitName(Einheit.EINHEIT_PPM)), 0, 0);
            labelCollection.Add(tableLabel);

            tableLabel = new TLabel(string.Format("{0} ({1})", rm.GetString("Label.NO2.Text"), Unit.GetUnitName(Einheit.EINHEIT_PPM)), 0, 0);
            labelCollection.Add(tableLabel);

            int col = 0;
            int row = 0;
            // Labels fill column 0, with the row counting up from 0.
            foreach (TLabel label in labelCollection)
            {
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Anchor = AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Top;
                tableLayoutPanel1.Controls.Add(label, col, row++);
            }

            this.InputCollection = new List<Control>();

            // Each name argument must match a writable public property of CalibrationGas exactly,
            // since txt_TextChanged looks the property up by control name. A control whose name
            // matches no property is shown but never written back.
            this.AddTextBox(this.InputCollection, this.CalibrationGas.Name, "Name", TTextBox.Mask.None);
            this.AddTextBox(this.InputCollection, this.CalibrationGas.Manufacturer, "Manufacturer", TTextBox.Mask.None);
            this.AddTextBox(this.InputCollection, this.CalibrationGas.CylinderID, "CylinderID", TTextBox.Mask.None);

            // The expiry date uses a picker instead of a text box, and its Value is set before
            // TextChanged is attached, so loading the date does not trigger a write-back.
            DateTimePicker dtp = new DateTimePicker();
            dtp.Format = DateTimePickerFormat.Short;
            dtp.Value = this.CalibrationGas.ExpiryDate;
            this.InputCollection.Add(dtp);
            dtp.TextChanged += new EventHandler(txt_TextChanged);
            dtp.Name = "ExpiryDate";

            // Float values are turned into text with Convert.ToString in the current culture, the
            // same culture float.TryParse uses in txt_TextChanged, so a value such as 20.5 reads
            // back the same way.
            this.AddTextBox(this.InputCollection, Convert.ToString(this.CalibrationGas.O2), "O2", TTextBox.Mask.OneDecimalPlace);
            this.AddTextBox(this.InputCollection, Convert.ToString(this.CalibrationGas.CO), "CO", TTextBox.Mask.OneDecimalPlace);
            this.AddTextBox(this.InputCollection, Convert.ToString(this.CalibrationGas.NO), "NO", TTextBox.Mask.OneDecimalPlace);
            this.AddTextBox(this.InputCollection, Convert.ToString(this.CalibrationGas.NO2), "NO2", TTextBox.Mask.OneDecimalPlace);

            // Inputs go into column 1, restarting at row 0 so each one sits beside its label.
            col = 1;
            row = 0;
            foreach (Control ct in InputCollection)
            {
                ct.Dock = DockStyle.Fill;
                tableLayoutPanel1.Controls.Add(ct, col, row++);
            }
        }

        private void AddTextBox(List<Control> controlCollection, string value, string name, TTextBox.Mask msk)
        {
            TTextBox textBox = new TTextBox();
            textBox.Masked = msk;
            // Text is assigned before the handler is attached, so loading the current value does
            // not raise txt_TextChanged, and therefore does not reach OkButtonEnabled before the
            // buttons exist.
            textBox.Text = value;
            controlCollection.Add(textBox);
            textBox.TextChanged += new EventHandler(txt_TextChanged);
            textBox.Name = name;
        }

        /// <summary>
        /// Maps the sender's Name to a public instance property of CalibrationGas and converts the
        /// control's text according to that property's type. A string is copied as is. A float is
        /// parsed: "12.5" stores 12.5, while "abc" or an empty box stores 0. A DateTime is taken
        /// from the picker's Value. Read-only properties, other property types and unmatched names
        /// are ignored and do not refresh the OK button.
        /// </summary>
        private void txt_TextChanged(object sender, EventArgs e)
        {
            Control ct = sender as Control;
            string ctname = ct.Name;

            Type catType = typeof(CalibrationGas);
            System.Reflection.PropertyInfo catInfo = catType.GetProperty(ctname, (System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.SetProperty));

            if (catInfo != null)
            {
                if (catInfo.CanWrite)
                {
                    if (catInfo.PropertyType == typeof(string))
                    {
                        catInfo.SetValue(CalibrationGas, ct.Text, null);
                    }
                    else if (catInfo.PropertyType == typeof(float))
                    {
                        float value = 0;
                        if (!float.TryParse(ct.Text, out value))
                        {
                            value = 0;
                        }
                        catInfo.SetValue(CalibrationGas, value, null);
                    }
                    else if (catInfo.PropertyType == typeof(DateTime))
                    {
                        // Only the ExpiryDate picker maps to a DateTime property, so the sender
                        // here is expected to be a DateTimePicker.
                        DateTimePicker dtp = sender as DateTimePicker;
                        catInfo.SetValue(CalibrationGas, dtp.Value, null);
                    }
                    this.OkButtonEnabled();
                }
            }
        }

        /// <summary>
        /// Reads Name as it stands after the latest write: typing only a space into an empty Name
        /// box leaves OK disabled, while typing "A" enables it.
        /// </summary>
        private void OkButtonEnabled()
        {
            if (!string.IsNullOrWhiteSpace(this.CalibrationGas.Name))
            {
                ((TButtonX)this.AcceptButton).Enabled = true;
            }
            else
            {
                ((TButtonX)this.AcceptButton).Enabled = false;
            }
        }        
    }
}

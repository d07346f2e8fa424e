/*
 * Modal dialog for editing a formula text and its number of decimal places. The constructor builds
 * every control in code and places each one relative to the one before it. It then sizes the form
 * to the wider of the text box and the button row. OK stays disabled until the user changes the
 * text or the precision. Callers read Formula and Precision after the dialog returns
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Obbera.UI;
using Obbera.UI.Controls;
using SydaTia;

namespace Obbera.Modul.ReportDesign
{
	internal class FormulaDialog : Form
	{
		private ResourceManager m_rm;

		private TextBox m_textFormula;
		private Panel m_panel;
		private NumericUpDown m_upDownPrecision;
		private TButtonX m_buttonOK;
		private TButtonX m_buttonCancel;
		private TButtonX m_buttonHelp;

		public FormulaDialog(ResourceManager rm, string strFormula, int iPrecision)
		{
            m_rm =rm;
			SuspendLayout();

			// The toolbars manager is docked into this form only to give the frame its display
			// style; no toolbars are added.
			UltraToolbarsManager toolbarManager = new UltraToolbarsManager();
			toolbarManager.Office2007UICompatibility = true;
			toolbarManager.FormDisplayStyle = FormDisplayStyle.RoundedSizable;
			toolbarManager.DockWithinContainer = this;

			Icon = (Icon)m_rm.GetObject("ObberaIcon");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			Location = new Point(0, 0);
			StartPosition = FormStartPosition.CenterParent;
			Text = Localize.GetText(m_rm, "Header.FormulaDialog.Text");

			BackColor = UIDefaults.BackColor;

			m_panel = new Panel();
			m_panel.Dock = DockStyle.Fill;
			m_panel.BackColor = Color.Transparent;
			Controls.Add(m_panel);

			TLabel label = new TLabel(Localize.GetText(m_rm, "Label.Formula.Text"), 10, 10);
			m_panel.Controls.Add(label);

			m_textFormula = new TextBox();
			m_textFormula.Left = 10;
			m_textFormula.Height = 80;
			m_textFormula.Multiline = true;
			m_textFormula.Top = label.Bottom + 10;
			m_textFormula.Width = 500;
			// A formula can be at most 1024 characters long.
			m_textFormula.MaxLength = 1024;
			m_textFormula.Text = strFormula;
			// The handler is attached after the initial text is set. Loading strFormula therefore
			// does not enable OK.
			m_textFormula.TextChanged += OnFormulaChanged;
			m_panel.Controls.Add(m_textFormula);

			TLabel labelDigits = new TLabel(Localize.GetText(m_rm, "Label.Precision.Text"), 10, m_textFormula.Bottom + 20);
			m_panel.Controls.Add(labelDigits);

			m_upDownPrecision = new NumericUpDown();
			m_upDownPrecision.Left = labelDigits.Right + 10;
			m_upDownPrecision.Top = labelDigits.Top - 2;
			m_upDownPrecision.Width = 80;
			m_upDownPrecision.Minimum = 0;
			m_upDownPrecision.Maximum = 10;
			// NumericUpDown throws ArgumentOutOfRangeException for values outside
			// Minimum..Maximum, so iPrecision must be between 0 and 10.
			m_upDownPrecision.Value = iPrecision;
			m_upDownPrecision.ValueChanged += OnFormulaChanged;
			m_panel.Controls.Add(m_upDownPrecision);

			TLabel label2 = new TLabel(Localize.GetText(m_rm, "Label.Digits.Text"), m_upDownPrecision.Right + 10, labelDigits.Top);
			m_panel.Controls.Add(label2);

			m_buttonOK = new TButtonX(m_rm, "OK");
			m_buttonOK.Enabled = false;
			m_buttonOK.Left = 10;
			m_buttonOK.Top = m_upDownPrecision.Bottom + 20;
			m_buttonOK.Click += OnButtonOK;
			m_panel.Controls.Add(m_buttonOK);

			m_buttonCancel = new TButtonX(m_rm, "Cancel");
			m_buttonCancel.Location = new Point(m_buttonOK.Right + 15, m_buttonOK.Top);
			m_buttonCancel.Click += OnButtonCancel;
			m_panel.Controls.Add(m_buttonCancel);

			m_buttonHelp = new TButtonX(m_rm, "Help");
			m_buttonHelp.Location = new Point(m_buttonCancel.Right + 15, m_buttonOK.Top);
			m_buttonHelp.Click += OnHelpClicked;
			m_panel.Controls.Add(m_buttonHelp);

			// Enter maps to OK and Escape to Cancel.
			AcceptButton = m_buttonOK;
			CancelButton = m_buttonCancel;

			// The text box's right edge is 10 + 500 = 510. If the button row reaches further, the
			// form is sized to the help button instead. A margin of 24 scaled pixels is added, for
			// example 36 at a scale of 1.5.
			if (m_textFormula.Right < m_buttonHelp.Right)
			{
				Width = m_buttonHelp.Right + (int)(24 * UIDefaults.ScaleFactor);
			}
			else
			{
				Width = m_textFormula.Right + (int)(24 * UIDefaults.ScaleFactor);
			}

			// At a scale factor of 1, the form ends 80 pixels below the buttons.
			Height = m_buttonOK.Bottom + 40 + (int)(40 * UIDefaults.ScaleFactor);

			ResumeLayout();
		}

		public string Formula
		{
			get
			{
				return m_textFormula.Text;
			}
		}

		public int Precision
		{
			get
			{
				return (int)m_upDownPrecision.Value;
			}
		}

		private void OnButtonOK(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void OnButtonCancel(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void OnHelpClicked(object sender, System.EventArgs e)
		{
			FileInfo fileInfo = new FileInfo(GetType().Assembly.Location);
			DirectoryInfo directory = new DirectoryInfo(fileInfo.DirectoryName);
			// The help file name comes from the resources and is looked up in the assembly's
			// folder. It opens at the topic InputFieldsSyntax.htm.
			string path = directory.FullName + "\\" + Localize.GetText(m_rm, "File.FormulaBuilder.Help");
			Help.ShowHelp(this, path, "InputFieldsSyntax.htm");
		}

		private void OnFormulaChanged(object sender, EventArgs e)
		{
			// Both the formula text and the precision control route their changes here. OK is
			// never disabled again once enabled.
			m_buttonOK.Enabled = true;
		}
	}
}

/*
 * Entry-program module that lists the entry forms of the Formular table. From the list the user
 * can edit, delete, create or copy a form, or print a template. Activate builds the list and
 * buttons inside the host panel, restores the list preferences from the configuration and hooks
 * resizing. Deactivate saves the preferences, unhooks resizing and releases the controls, so the
 * two calls come in pairs. Deleting, creating and copying finish with Fill, which reloads the
 * whole table. Button states follow the selection count.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using BrateVan;
using Obbera.UI;
using Obbera.UI.Controls;

namespace Obbera.Modul.ReportDesign
{
	using Measurement = DalmeRex.Measurement;
	public class ManageEntryReports : Interface
	{
		private ResourceManager m_rm;

		private Panel m_modulPanel;

		private Database m_database;
		private ProgramType m_programType;

		private TDataList m_dataList;
		private TButtonX m_buttonChange;
		private TButtonX m_buttonDelete;
		private TButtonX m_buttonNew;
		private TButtonX m_buttonCopyForm;
		private TButtonX m_buttonPrintTemplate;

		public ManageEntryReports()
		{
			// The resource manager is created in the constructor, so names, bitmaps and the
			// category work before ShowModul is called.
			m_rm = new System.Resources.ResourceManager("Obbera.Modul.ReportDesign.ModulReportDesign", GetType().Assembly);
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			// The program type is kept for the dialogs and templates opened later. The user rights
			// and the configuration are not consulted.
			m_programType = programType;

            if (m_programType != ProgramType.EntryCC) return false;

			return true;
		}

		public override string GetCategory()
		{
			return Localize.GetText(m_rm, "CategoryMeasurements");
		}

		public override string GetName()
		{
			return Localize.GetText(m_rm, "NameManageEntryReports");
		}

		public override int GetIndex()
		{
			return 240;
		}

		public override Bitmap GetSmallBitmap()
		{
			return (Bitmap)m_rm.GetObject("ReportEntry16");
		}

		public override Bitmap GetBitmap()
		{
			return (Bitmap)m_rm.GetObject("ReportEntry32");
		}

		public override int Activate(Panel panel, Database database)
		{
			panel.SuspendLayout();

			m_modulPanel = panel;
			OnModulHeader(Localize.GetText(m_rm, "HeaderEntryReports"));

			m_database = database;

			Config config = new Config(m_database);
			m_dataList = new TDataList();
			m_dataList.Preferences = config.getValueLong("TDataList.ManageEntryReports", string.Empty);
			m_dataList.Location = new Point(10, 10);
			m_dataList.MultiSelect = true;

            // FormularID is the first column. The edit, delete and copy handlers read a row's ID
            // from its first cell.
            m_dataList.AddColumn(m_rm, "FormularID", 0, "FormularID", TColumnOrder.Asc);
            m_dataList.AddColumn(m_rm, "Template", -20, "Template", TColumnOrder.None);
            m_dataList.AddColumn(m_rm, "Date", -20, "Datum", TColumnOrder.Desc, TDateFormat.Date);
            m_dataList.AddColumn(m_rm, "Name", -60, "Name", TColumnOrder.None);


			// Sorting uses the database field name "Datum" of the Date column.
			m_dataList.OrderColumn = "Datum";

			// The list's view, delete and new events share the handlers of the matching buttons.
			m_dataList.viewEvent += OnChangeFormButton;
			m_dataList.deleteEvent += OnDeleteFormButton;
			m_dataList.newEvent += OnNewFormButton;

			Fill();

			// The list stays hidden while the buttons are built and laid out. It is shown once
			// OnResize has sized it.
			m_dataList.Hide();
			m_modulPanel.Controls.Add(m_dataList);

			m_buttonChange = new TButtonX(m_rm, "ChangeReport");
			m_buttonChange.Click += OnChangeFormButton;
			m_modulPanel.Controls.Add(m_buttonChange);

			m_buttonDelete = new TButtonX(m_rm, "DeleteReport");
			m_buttonDelete.Click += OnDeleteFormButton;
			m_modulPanel.Controls.Add(m_buttonDelete);

			m_buttonNew = new TButtonX(m_rm, "NewReport");
			m_buttonNew.Click += OnNewFormButton;
			m_modulPanel.Controls.Add(m_buttonNew);

			m_buttonCopyForm = new TButtonX(m_rm, "CopyFormular");
			m_buttonCopyForm.Click += OnCopyFormButton;
			m_modulPanel.Controls.Add(m_buttonCopyForm);

			m_buttonPrintTemplate = new TButtonX(m_rm, "PrintTemplate");
			m_buttonPrintTemplate.Click += OnPrintTemplateButton;
			m_modulPanel.Controls.Add(m_buttonPrintTemplate);

			m_dataList.SelectedIndexChanged += OnSelectionChanged;

			// Both calls need every button to exist already. The first sets the initial button
			// states. The second lays out the controls before Resize is subscribed.
			OnSelectionChanged(this, EventArgs.Empty);
			OnResize(this, null);
			m_modulPanel.Resize += OnResize;
			
			m_dataList.Show();

			panel.ResumeLayout();
			return 0;
		}

		public override bool Deactivate()
		{
			m_modulPanel.Resize -= OnResize;

			// The panel's top-level control must be a Form; otherwise this cast throws. Its accept
			// and cancel buttons are cleared.
			Form form = (Form)m_modulPanel.TopLevelControl;
			form.AcceptButton = null;
			form.CancelButton = null;

			Config config = new Config(m_database);
			config.setValueLong("TDataList.ManageEntryReports", m_dataList.Preferences);

			m_modulPanel.Controls.Clear();

			m_dataList.Dispose();
			m_dataList = null;
			m_buttonCopyForm.Dispose();
			m_buttonChange.Dispose();
			m_buttonNew.Dispose();
			m_buttonDelete.Dispose();
			m_buttonCopyForm = null;
			m_buttonChange = null;
			m_buttonNew = null;
			m_buttonDelete = null;

			return true;
		}

		private void OnResize(object sender, EventArgs e)
		{
			// For an 800×600 panel, the list is 776 wide and 600 − 60 − 10 = 530 high. The buttons
			// sit at top 555, spaced 15 pixels apart from left 10.
			m_dataList.Width = m_modulPanel.Width - 2 * 12;
			m_dataList.Height = m_modulPanel.Height - 60 - m_dataList.Top;

			m_buttonChange.Left = 10;
			m_buttonChange.Top = m_modulPanel.Height - 45;

			m_buttonDelete.Left = m_buttonChange.Right + 15;
			m_buttonDelete.Top = m_buttonChange.Top;

			m_buttonNew.Left = m_buttonDelete.Right + 15;
			m_buttonNew.Top = m_buttonChange.Top;

			m_buttonCopyForm.Left = m_buttonNew.Right + 15;
			m_buttonCopyForm.Top = m_buttonChange.Top;

			m_buttonPrintTemplate.Left = m_buttonCopyForm.Right + 15;
			m_buttonPrintTemplate.Top = m_buttonChange.Top;
		}

		private void Fill()
		{
			m_dataList.DataSet = m_database.FillDataSet("SELECT * FROM Formular");
		}

		private void OnChangeFormButton(object sender, EventArgs e)
		{
			// Editing needs exactly one selected row.
			if (m_dataList.SelectedItems.Count != 1)
				return;

			FormEditDialog dialog = new FormEditDialog(m_database, m_dataList.SelectedItems[0].Text, m_programType);
			dialog.ShowDialog(m_modulPanel);
		}

		private void OnDeleteFormButton(object sender, EventArgs e)
		{
			if (m_dataList.SelectedItems.Count == 0)
				return;

		// Deletion asks first, using message 14010. It then deletes every selected ID and reloads
		// the list.
		if (!Obbera.UI.Errors.Error.showQuestion(m_rm, 14010))
			return;

		Formular formular = new Formular(m_database);
		for (int i = 0; i < m_dataList.SelectedItems.Count; i++)
		{
			formular.Delete(m_dataList.SelectedItems[i].Text);
		}

		Fill();
		}

		private void OnNewFormButton(object sender, EventArgs e)
		{
			NewFormDialog dialog = new NewFormDialog(m_database, false, string.Empty);

			// The list is reloaded before the editor opens, so the new form is already shown. The
			// editor then opens on the FormularID chosen in the dialog.
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			Fill();

			FormEditDialog editDialog = new FormEditDialog(m_database, dialog.FormularID, m_programType);
			editDialog.ShowDialog(m_modulPanel);
		}

		private void OnPrintTemplateButton(object sender, EventArgs e)
		{
			NewFormDialog dialog = new NewFormDialog(m_database, true, string.Empty);

			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			TReport report = new TReport(m_database);

			// The chosen template is read as an entry report for the current program type. It is
			// printed only if the read succeeds.
			if (!report.ReadTemplate(dialog.Template, ReportType.Entry, m_programType))
				return;

			report.PrintTemplate();
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			// With no selection, delete, change and copy are off. With one row selected, all three
			// are on. With several rows, only delete is on.
			switch (m_dataList.SelectedIndices.Count)
			{
				case 0:
					m_buttonDelete.Enabled = false;
					m_buttonChange.Enabled = false;
					m_buttonCopyForm.Enabled = false;
					break;
				case 1:
					m_buttonDelete.Enabled = true;
					m_buttonChange.Enabled = true;
					m_buttonCopyForm.Enabled = true;
					break;
				default:
					m_buttonDelete.Enabled = true;
					m_buttonChange.Enabled = false;
					m_buttonCopyForm.Enabled = false;
					break;
			}
		}

		private void OnCopyFormButton(object sender, System.EventArgs e)
		{
			if (m_dataList.SelectedItems.Count != 1)
				return;

			Measurement measurement = new Measurement(m_database);
			string strOldID = m_dataList.SelectedItems[0].SubItems[0].Text;

			Formular formular = new Formular(m_database);
			FieldList list = new FieldList();
			// GetFormularDetails returns null when it cannot load the form, and the copy stops
			// with error 14016. Otherwise the list passed in is the one written under the new ID
			// later, and details supplies the template.
			FieldList details = formular.GetFormularDetails(strOldID, false, list);
			if (details == null)
			{
				Obbera.UI.Errors.Error.showError(m_rm, 14016);
				return;
			}

			TReport report = new TReport(m_database);
			report.ReadTemplate(details.GetField("Template"), ReportType.Entry, m_programType);

			for (int i = 0; i < report.ReportFields.Count; i++)
			{
				TReportField field = report.ReportFields[i];
				// Input and formula fields whose Copy flag is false are removed, so the new form
				// does not take over their values.
				if (field.Type == TReportFieldType.InputField || field.Type == TReportFieldType.Formula)
				{
					if (!field.Copy)
					{
						list.RemoveField(field.FieldID);
					}
				}
			}

			CopyFormDialog dialog = new CopyFormDialog(m_database);
			dialog.Template = details.GetField("Template");
			// If the dialog is cancelled, nothing has been written yet, so the copy is abandoned
			// without changes.
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			string strNewID = dialog.FormularID;
			formular.WriteData(strNewID, list);

			string directory = this.m_database.Directory;
			// Template files are named "T" plus the ID padded with zeros to 8 digits. For example,
			// ID "42" gives T00000042.xml and T00000042.bmp in the database folder.
			string source = directory + System.IO.Path.DirectorySeparatorChar + "T" + strOldID.PadLeft(8, '0') + ".xml";
			string source1 = directory + System.IO.Path.DirectorySeparatorChar + "T" + strOldID.PadLeft(8, '0') + ".bmp";
			string dest = directory + System.IO.Path.DirectorySeparatorChar + "T" + strNewID.PadLeft(8, '0') + ".xml";
			string dest1 = directory + System.IO.Path.DirectorySeparatorChar + "T" + strNewID.PadLeft(8, '0') + ".bmp";
			try
			{
				// A missing source file is skipped, and an existing target is overwritten. A
				// failed copy only shows a message, and the method goes on to the next file.
				if (System.IO.File.Exists(source))
				{
					System.IO.File.Copy(source, dest, true);
				}
			}
			catch
			{
				MessageBox.Show("copy failed " + source + " " + dest);
			}

			try
			{
				if (System.IO.File.Exists(source1))
				{
					System.IO.File.Copy(source1, dest1, true);
				}
			}
			catch
			{
				MessageBox.Show("copy failed " + source1 + " " + dest1);
			}

			Fill();
		}
	}
}

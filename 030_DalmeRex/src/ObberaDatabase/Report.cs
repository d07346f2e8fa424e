using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
using SydaTia;

namespace DalmeRex
{
	/// <summary>
	/// Report templates (table Report): "MeasureData.&lt;type&gt;" for measure types, "Entry." for data entry forms,
	/// "DataSheet." for data sheets and "Backup." for saved copies; each with description, culture and XML.
	/// </summary>
	public class Report
	{
		private Database m_database;

		public Report(Database database)
		{
			m_database = database;
		}

		/// <summary>
		/// The clause starts with " FROM Report", and the name goes through Customer.Text before it
		/// is placed between the quotes.
		/// </summary>
		private string Where(string strTemplateName)
		{
			return " FROM Report WHERE TemplateName = '" + Customer.Text(strTemplateName) + "'";
		}

		// template name -> description of the templates whose name starts so
		private FieldList Templates(string strPrefix)
		{
			FieldList fields = new FieldList();
			// The trailing "%" makes LIKE a starts-with match, and the rows come back sorted by
			// template name.
			foreach (DataRow row in m_database.FillDataSet("SELECT TemplateName, Description FROM Report WHERE TemplateName LIKE '" + strPrefix + "%' ORDER BY TemplateName").Tables[0].Rows)
				fields.AddField((string)row[0], row[1]);
			return fields;
		}

		public FieldList AvailableTemplates() { return Templates("MeasureData."); }
		public FieldList AvailableEntryTemplates() { return Templates("Entry."); }
		public FieldList AvailableDataSheets() { return Templates("DataSheet."); }
		public FieldList SavedTemplates() { return Templates("Backup."); }

		public bool IsTemplateAvailable(string strTemplateName)
		{
			return Customer.Scalar(m_database, "SELECT COUNT(*)" + Where(strTemplateName)) != "0";
		}

		// null when there is no such template
		public string GetTemplate(string strTemplateName)
		{
			// The count comes first so that a missing template gives null instead of whatever
			// Scalar returns for an empty result.
			return Customer.Scalar(m_database, "SELECT COUNT(*)" + Where(strTemplateName)) == "0" ? null : Customer.Scalar(m_database, "SELECT TemplateXML" + Where(strTemplateName));
		}

		public string GetDescription(string strTemplateName)
		{
			return Customer.Scalar(m_database, "SELECT Description" + Where(strTemplateName));
		}

		public void UpdateDescription(string strTemplateName, string strDescription)
		{
			// Removing " FROM Report" turns the shared clause into the bare WHERE of this UPDATE.
			m_database.CreateDbCommand("UPDATE Report SET Description = '" + Customer.Text(strDescription) + "', LastChange = '" + m_database.CurrentTimestamp + "'" + Where(strTemplateName).Replace(" FROM Report", string.Empty)).ExecuteNonQuery();
		}

		// fields TemplateName, Description, Culture, TemplateXML: a new template or the new version of one
		public DatabaseError InsertUpdate(FieldList fields)
		{
			// Deleting any row of that name first makes the insert a replace; a new name is simply
			// inserted.
			m_database.Delete("Report", "TemplateName", fields.GetField("TemplateName"));
			return Customer.Insert(m_database, "Report", fields);
		}

		public bool Delete(string strTemplateName)
		{
			return m_database.Delete("Report", "TemplateName", strTemplateName) == DatabaseError.NoError;
		}

		public void DeleteSavedTemplate(string strDescription)
		{
			FieldList saved = SavedTemplates();
			// Backups are matched by description, so every saved template with that text is
			// deleted.
			for (int i = 0; i < saved.Count; i++)
				if (saved.GetField(i) == strDescription)
					Delete(saved.GetFieldName(i));
		}

		// IDs of the forms filled in with this template
		public string[] GetAllFormsWithThisTemplate(string strTemplateName)
		{
			List<string> ids = new List<string>();
			foreach (DataRow row in m_database.FillDataSet("SELECT FormularID FROM Formular WHERE Template = '" + Customer.Text(strTemplateName) + "'").Tables[0].Rows)
				ids.Add(row[0].ToString());
			return ids.ToArray();
		}
	}
}

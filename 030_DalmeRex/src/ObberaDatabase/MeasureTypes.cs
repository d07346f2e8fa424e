using System.Data;
using SydaTia;

namespace DalmeRex
{
	/// <summary>
	/// Names of the measure types: the descriptions of their report templates and the user's own types
	/// (machine keys "UserMeasType.&lt;type&gt;" in Config).
	/// </summary>
	public static class MeasureTypes
	{
		private const string TemplatePrefix = "MeasureData.";

		// type number -> name
		public static FieldList TranslateNames(Database database, ProgramType programType)
		{
			return TranslateNames(database, programType, true);
		}

		// type number -> name, with or without the user's own types
		public static FieldList TranslateNames(Database database, ProgramType programType, bool bUserTypes)
		{
			FieldList names = new FieldList();
			FieldList templates = new Report(database).AvailableTemplates();
			for (int i = 0; i < templates.Count; i++)
				names.SetField(templates.GetFieldName(i).Substring(TemplatePrefix.Length), templates.GetField(i));
			if (!bUserTypes)
				return names;
			string strPrefix = Config.MachinePrefix + "UserMeasType.";
			int iType;
			// the user's types are the numeric keys (beside them are e.g. NextNumber and <type>.old)
			foreach (DataRow row in database.FillDataSet("SELECT ConfigKey, ConfigValue FROM Config WHERE ConfigKey LIKE '" + Customer.Text(strPrefix) + "%'").Tables[0].Rows)
				if (int.TryParse(((string)row[0]).Substring(strPrefix.Length), out iType))
					names.SetField(((string)row[0]).Substring(strPrefix.Length), row[1]);
			return names;
		}

		// template name -> name of its measure type
		public static FieldList ChangeToString(FieldList templates, Database database, ProgramType programType)
		{
			FieldList names = TranslateNames(database, programType);
			FieldList fields = new FieldList();
			for (int i = 0; i < templates.Count; i++)
			{
				// Replace removes the prefix wherever it occurs.
				string strType = templates.GetFieldName(i).Replace(TemplatePrefix, string.Empty);
				// A type with no name keeps the template's own value.
				fields.AddField(templates.GetFieldName(i), names.IsAvailable(strType) ? names.GetField(strType) : templates.GetField(i));
			}
			return fields;
		}

		// heating check protocols have the types of the protocol modules, 9000 to 9999
		public static bool IsHeatingCheckType(string strType)
		{
			int iType;
			// 9000 to 9999 inclusive.
			return int.TryParse(strType, out iType) && iType >= 9000 && iType < 10000;
		}
	}
}

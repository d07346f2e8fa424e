/*
 * Moves one measure type's definition between the configuration database and a zip archive. Export
 * reads the report template of section "MeasureData.<id>", four scripting values, the measure
 * ranges and input fields, and the formulas of the additional columns, and stores each one as a
 * named entry. Import walks the archive's entries and decodes each entry that starts with a
 * byte-order mark. It writes each such entry back under the same key Export read it from, chosen
 * by the upper-cased entry name. Only Import uses strMeasureType, as the report description.
 */
using System;
using System.IO;
using SydaTia;
using DalmeRex;
using Obbera.UI.Errors;
using ICSharpCode.SharpZipLib.Zip;

namespace Obbera.Modul.ReportDesign
{
	internal class ExportImportMeasureType
	{
	    /// <summary>
	    /// These names are the entry names in the archive. Import matches them after upper-casing,
	    /// so they link the two directions.
	    /// </summary>
	    private static string FILENAME_LOGGER_350 = "Logger350_.xml";
        private static string FILENAME_LOGGER_350_OLD = "Logger350.xml";
	    private static string FILENAME_LOGGER_335 = "Logger335.xml";
        private static string FILENAME_ONLINE_350 = "Online350.xml";

		public static void Export(Database database, string strMeasureType, int iID, string strFile)
		{
			Config config = new Config(database);

			using (ZipStorer storer = new ZipStorer(strFile))
			{
				string strSection = "MeasureData." + iID;
				DalmeRex.Report report = new DalmeRex.Report(database);
				string strTemplate = report.GetTemplate(strSection);
				storer.AddFile(strTemplate, "Report.xml");

				string strScripting335 = config.getValueLongMachine("UserMeasPgm." + iID, string.Empty);
				storer.AddFile(strScripting335, FILENAME_LOGGER_335);

				string strScripting350Old = config.getValueLongMachine("UserMeasPgm.350." + iID, string.Empty);
                storer.AddFile(strScripting350Old, FILENAME_LOGGER_350_OLD);

				string strScripting350 = config.getValueLongMachine("UserMeasPgm.350_2010." + iID, string.Empty);
                storer.AddFile(strScripting350, FILENAME_LOGGER_350);

				string strScriptingOnline350 = config.getValueLongMachine("UserMeasPgm.Online." + iID, string.Empty);
				storer.AddFile(strScriptingOnline350, FILENAME_ONLINE_350);

				string strMeasureRanges = "MeasureRanges." + iID;
				string strRanges = config.getValueLongMachine(strMeasureRanges, string.Empty);
				// Ranges and input fields are added only when they are non-empty. The four
				// scripting entries are written even when they are empty.
				if (strRanges.Length > 0)
				{
					storer.AddFile(strRanges, "MeasureRanges.txt");
				}

				string strInputFields = "InputFields." + iID;
				string strInput = config.getValueLongMachine(strInputFields, string.Empty);
				if (strInput.Length > 0)
				{
					storer.AddFile(strInput, "InputFields.txt");
				}

				// Formulas are packed as name$definition$ pairs. For columns A and B this gives
				// "A$d1$B$d2$", so no name or definition may contain '$'.
				string strFormulas = string.Empty;
				string[] names = config.GetAdditionalColumns(iID);
				if (names.Length > 0)
				{
					for (int i = 0; i < names.Length; i++)
					{
						string name = "Formula." + iID + "." + names[i];
						string definition = config.getValueLongMachine(name, string.Empty);
						strFormulas = strFormulas + names[i] + "$" + definition + "$";
					}
				}
				storer.AddFile(strFormulas, "Formula.txt");
			}
		}


		public static void Import(Database database, string strMeasureType, int iID, string strFile)
		{
			Config config = new Config(database);

			ZipInputStream stream = new ZipInputStream((Stream)File.OpenRead(strFile));
			for (ZipEntry entry; (entry = stream.GetNextEntry()) != null;)
			{
				// Only the file-name part is compared, in upper case. Folders inside the archive
				// and letter case therefore do not affect the match.
				string strName = System.IO.Path.GetFileName(entry.Name).ToUpper();
				byte[] breads;

				int num = 2048;
				var buf = new byte[2048];
				using (MemoryStream content = new MemoryStream())
				{
					for (; ; )
					{
						num = stream.Read(buf, 0, buf.Length);
						if (num <= 0)
						{
							break;
						}
						content.Write(buf, 0, num);
					}
					breads = content.ToArray();
				}
				int iLength = breads.Length;

				// Only entries that begin with bytes FE FF are decoded; other entries are read and
				// skipped. Each later byte pair becomes one char, high byte first, so 0x00 0x41
				// gives 'A'. With 5 bytes, one char is built from bytes 2 and 3, and the odd last
				// byte is dropped.
				if (iLength >= 2 && breads[0] == 254 && breads[1] == 255)
				{
					// Unicode
					char[] chars = new char[iLength / 2 - 1];
				    int i;
				    for (i = 1; i < iLength / 2; i++)
					{
						chars[i - 1] = (char)(256 * breads[2 * i] + breads[2 * i + 1]);
					}
					string s = new string(chars);

					if (strName == "REPORT.XML")
					{
						// The template is stored as "MeasureData.<id>", tagged with the current
						// culture's LCID.
						DalmeRex.Report report = new DalmeRex.Report(database);
						FieldList list = new FieldList();
						list.AddField("TemplateName", "MeasureData." + iID);
						list.AddField("Description", strMeasureType);
						list.AddField("Culture", Localize.Location.LCID.ToString());
						list.AddField("TemplateXML", s);
						report.InsertUpdate(list);
					}

					if (strName == "FORMULA.TXT")
					{
						string[] names = s.Split('$');
						// Splitting "A$d1$B$d2$" gives 5 parts, the last one empty. So count = 5/2
						// = 2 pairs, and the empty tail is ignored.
						int count = names.Length / 2;
						if (count > 0)
						{
							for (i = 0; i < count; i++)
							{
								string xx = "Formula." + iID + "." + names[2 * i];
								config.setValueLongMachine(xx, names[2 * i + 1]);
							}
						}
					}

					if (strName == "MEASURERANGES.TXT")
					{
						config.setValueLongMachine("MeasureRanges." + iID, s);
					}

					if (strName == "INPUTFIELDS.TXT")
					{
						config.setValueLongMachine("InputFields." + iID, s);
					}

					if (strName == FILENAME_LOGGER_335.ToUpperInvariant())
					{
						config.setValueLongMachine("UserMeasPgm." + iID, s);
					}

                    if (strName == FILENAME_LOGGER_350_OLD.ToUpperInvariant())
					{
						config.setValueLongMachine("UserMeasPgm.350." + iID, s);
					}

					if (strName == FILENAME_LOGGER_350.ToUpperInvariant())
					{
						config.setValueLongMachine("UserMeasPgm.350_2010." + iID, s);
					}

				    if (strName == FILENAME_ONLINE_350.ToUpperInvariant())
				    {
                        config.setValueLongMachine("UserMeasPgm.Online." + iID, s);
				    }
				}
			}
			stream.Close();
		}
	}
}

/*
 * Looks up localized field captions and hint texts in the BrateVan.BrateVan resources of this
 * assembly, building each key as "Field." + category + name + ".Text" or ".Info".
 */
using System;
using System.Reflection;
using System.Resources;
using SydaTia;

namespace BrateVan
{
	/// <summary> provides functions to get fieldnames from resources</summary> 
	public class Fieldname
	{
		public static string GetLocalizedName(string strCategory, string strName)
		{
			Assembly asm = Assembly.GetAssembly(Type.GetType("BrateVan.Fieldname"));
			System.Resources.ResourceManager rm = new ResourceManager("BrateVan.BrateVan", asm);
			// "$01" is stripped only here, not in GetFieldInformation, so category "Heat" with
			// name "Load$01" looks up "Field.HeatLoad.Text".
			strName = strName.Replace( "$01", string.Empty );
			string strResult = rm.GetString("Field." + strCategory + strName + ".Text");
			// A missing or empty caption falls back to the joined key part, "HeatLoad" in that
			// example.
			if (strResult == null || strResult.Length == 0) return strCategory + strName;
			return strResult;
		}

		public static string GetFieldInformation(string strCategory, string strName)
		{
			Assembly asm = Assembly.GetAssembly(Type.GetType("BrateVan.Fieldname"));
			System.Resources.ResourceManager rm = new ResourceManager("BrateVan.BrateVan", asm);
			string result = rm.GetString("Field." + strCategory + strName + ".Info");
			// A missing hint gives an empty string, never null.
			if (result == null || result.Length == 0) return string.Empty;
			return result;
		}
	}
}

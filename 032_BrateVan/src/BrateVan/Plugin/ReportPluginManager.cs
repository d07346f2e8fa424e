using System;
using System.Collections.Generic;
using BrateVan.Plugin;
using SydaTia;

namespace BrateVan
{
    /// <summary>
    /// Finds the report plugins (BrateVanPlugin classes) of the program and lets the one for a measure type
    /// compute its values from the report fields.
    /// </summary>
    public class ReportPluginManager
    {
        private Dictionary<int, BrateVanPlugin> m_plugins = new Dictionary<int, BrateVanPlugin>();

        public ReportPluginManager()
        {
            // Only the assembly that holds BrateVanPlugin is searched. Each concrete subclass
            // needs a parameterless constructor, or Activator throws and the manager is not built.
            foreach (Type type in typeof(BrateVanPlugin).Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(BrateVanPlugin)) && !type.IsAbstract)
                {
                    BrateVanPlugin plugin = (BrateVanPlugin)Activator.CreateInstance(type);
                    // If two plugins report the same MeasureType, the later one in GetTypes order
                    // replaces the earlier.
                    m_plugins[plugin.MeasureType] = plugin;
                }
            }
        }

        /// <summary>
        /// Hands all fields to the plugin of the measure type and writes the values it returns back into the fields.
        /// </summary>
        public void GetDataFromPlugin(int iMeasureType, FieldList fields)
        {
            BrateVanPlugin plugin;
            // With no plugin for the type the fields stay unchanged.
            if (!m_plugins.TryGetValue(iMeasureType, out plugin))
                return;

            Dictionary<string, string> dictInput = new Dictionary<string, string>();
            for (int i = 0; i < fields.Count; i++)
                dictInput[fields.GetFieldName(i)] = fields.GetField(i);

            Dictionary<string, string> dictOutput = plugin.GetValues(dictInput);
            // A null result leaves the fields unchanged.
            if (dictOutput == null)
                return;
            foreach (KeyValuePair<string, string> pair in dictOutput)
                fields.SetField(pair.Key, pair.Value);
        }
    }
}

/*
 * Base class for plugins: subclasses must supply MeasureType, and GetValues returns an empty
 * dictionary unless overridden.
 */
using System;
using System.Collections.Generic;

namespace BrateVan.Plugin
{
    public abstract class BrateVanPlugin
    {
        public virtual Dictionary<String, String> GetValues(Dictionary<String, String> dictInput)
        {
            return new Dictionary<string, string>();
        }

        public abstract int MeasureType
        {
           get;
        }
    }
}

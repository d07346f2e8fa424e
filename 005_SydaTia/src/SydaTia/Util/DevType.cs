namespace SydaTia
{
    /// <summary>Instrument numbers as the online modules keep them.</summary>
    public static class DevType
    {
        /// <summary>
        /// Const values are compiled into the callers, so rebuild them after changing one.
        /// </summary>
        public const int IsObbera324 = 324;
        public const int IsObbera330 = 330;
    }
}

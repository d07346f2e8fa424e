namespace ElnoRex.Obbera350_2010
{
    /// <summary>Values of the device interface kept in a location: the cross section kinds of its duct (LocationDescr.CrossSectionType).</summary>
    public static class DeviceInterface
    {
        /// <summary>
        /// These are const, so callers compile the values in, and changing one means rebuilding
        /// them.
        /// </summary>
        public static class CrossSection
        {
            public const int CIRCLE = 0;
            public const int SQUARE = 1;
            public const int RECTANGULAR = 2;
            public const int AREA = 3;
        }
    }
}

namespace ElnoRex
{
    /// <summary>Instrument numbers the user fuel dialog knows (UserFuelDialog(int, ...)).</summary>
    public static class TMemDeviceType
    {
        /// <summary>
        /// Obbera350_2010 shares 350 here, unlike TypeDevice.Obbera350XL2010.
        /// </summary>
        public const int Obbera330 = 330, Obbera350 = 350, Obbera350_2010 = Obbera350;
    }
}

namespace Obbera.UI.Forms
{
    /// <summary>A logger programme value that differs between PC and instrument but may not be changed on the instrument.</summary>
    public struct LockedValue
    {
        public string Name;
        /// <summary>
        /// PC and Device hold the two differing settings as display text, shown side by side.
        /// </summary>
        public string PC;
        public string Device;
    }
}

namespace ElnoRex.Obbera350_2010
{
    /// <summary>A display language of the instrument: its id and its name from the instrument's text tables.</summary>
    public class Language350_2010
    {
        public ushort ID;
        public string strDisplayName;

        public Language350_2010(DeviceType deviceType, ushort usId)
        {
            ID = usId;
            // The display name is the short language name from the text tables.
            strDisplayName = IdToString.GetLanguageShort(deviceType, usId);
        }

        public override string ToString() { return strDisplayName; }
    }
}

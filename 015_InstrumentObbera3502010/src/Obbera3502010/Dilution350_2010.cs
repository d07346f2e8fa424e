/*
 * Reports the instrument's fixed dilution factors and keeps the chosen factor in memory only.
 * Setting CurrentFactor is not checked against AvailableFactors and sends nothing to the
 * instrument; the factor starts at 1.
 */
namespace ElnoRex.Obbera350_2010
{
    /// <summary>Dilution of the 350 (2010): the instrument dilutes automatically; factor 1 is no dilution.</summary>
    internal class Dilution350_2010 : IDilutive
    {
        private readonly Settings m_settings;
        private int m_iCurrentFactor = 1;

        public Dilution350_2010(Settings settings)
        {
            m_settings = settings;
        }

        public int[] AvailableFactors
        {
            // Returns a new array on each read, so a caller that changes it does not affect later
            // reads.
            get { return new int[] { 1, 2, 5, 10, 20, 40 }; }
        }

        public int CurrentFactor
        {
            get { return m_iCurrentFactor; }
            set { m_iCurrentFactor = value; }
        }

        public int Auto
        {
            get { return 0; }
        }

        public int OverAll
        {
            get { return -1; }
        }

        public bool OnlyHasDilutionOverAll
        {
            get { return false; }
        }
    }
}

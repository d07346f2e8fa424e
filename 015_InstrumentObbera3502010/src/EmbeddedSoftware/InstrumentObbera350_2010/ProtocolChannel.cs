using System;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>
    /// A representation of <see cref="TMEMCHAN"/> with useful methods and properties.
    /// </summary>
    internal class ProtocolChannel
    {
        private TMEMCHAN m_memChannel;

        internal E_CHAN_FLAGS Flags
        {
            // The byte passes through sbyte first, so stored values above 127 become negative enum
            // values.
            get { return (E_CHAN_FLAGS)(sbyte)m_memChannel.byFlags; }
   }

        internal SByte byExponent
        {
            get { return m_memChannel.byExp; }
        }

        public bool bIsFloat
        {
            get { return NoFloat.ContainsFloatValues(m_memChannel.dwIdent); }
        }

        public UInt32 dwIdent
        {
            get { return m_memChannel.dwIdent; }
        }

        public Int32 iIndex;

        /// <summary>
        /// Instanciate the channel based on the given data.
        /// </summary>
        /// <param name="chan">The channel on what is to be based.</param>
        public ProtocolChannel(TMEMCHAN chan)
        {
            m_memChannel = chan;
        }

        /// <summary>
        /// Creates the channel which belongs to a dilution factor
        /// </summary>
        public static ProtocolChannel CreateDilutionChannel()
        {
            TMEMCHAN diltchannel = new TMEMCHAN();
            diltchannel.byFlags = (Byte) E_CHAN_FLAGS.DILUTION_ON;
            diltchannel.byExp = 1;

            return new ProtocolChannel(diltchannel);
        }

        /// <summary>
        /// Is the value of the channel diluted.
        /// </summary>
        /// <param name="fDilutionFactor">The dilution factor of the corresponding h1.</param>
        /// <returns>True if the value is diluted, otherwise false.</returns>
        public bool IsValueDiluted(float fDilutionFactor)
        {
            switch (Flags)
            {
                case E_CHAN_FLAGS.DILUTION_ON:
                    // Both 1 and -1 count as undiluted. For example, 2 or -0.5 returns true, and
                    // -1 returns false.
                    return Math.Abs(fDilutionFactor) != 1;
                case E_CHAN_FLAGS.DILUTION_ALL:
                    // Here only a negative factor counts as diluted, whatever its size.
                    return fDilutionFactor < 0;
            }
            // Any other flag value, including combinations, never counts as diluted.
            return false;
        }
    }
}

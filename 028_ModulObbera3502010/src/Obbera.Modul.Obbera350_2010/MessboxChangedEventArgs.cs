/*
 * Carries a Messbox reference as event data; the parameterless constructor leaves it null, and the
 * settable property lets a handler replace it.
 */
using System;

namespace Obbera.Modul.Obbera350_2010
{
    public class MessboxChangedEventArgs : EventArgs
    {
        ElnoRex.Obbera350_2010.Messbox m_messbox;

        public MessboxChangedEventArgs()
        {
            this.m_messbox = null;
        }

        public MessboxChangedEventArgs(ElnoRex.Obbera350_2010.Messbox messbox)
        {
            this.m_messbox = messbox;
        }

        public ElnoRex.Obbera350_2010.Messbox Messbox
        {
            get
            {
                return m_messbox;
            }
            set
            {
                this.m_messbox = value;
            }
        }
    }
}

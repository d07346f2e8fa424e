using System;

namespace ElnoRex
{
    /// <summary>
    /// Argumente für die Event-Behandlungsroutine für das Fortschrittereignis.
    /// </summary>
    public class ProgressEventArgs : System.EventArgs
    {
        #region Member Variables

            /// <summary>
            /// Fortschritt in Prozent.
            /// </summary>
            private int m_iPercent;

        #endregion Member Variables

            /// <summary>
            /// Standardinitialisierung der einzelnen Membervariablen.
            /// </summary>
            public ProgressEventArgs ()
            {
                // Progress starts at 0 percent.
                m_iPercent = 0;
            }
            /// <summary>
            /// Streckenzuweisung der einzelnen Membervariablen.
            /// </summary>
            /// <param name="iPercent">Fortschritt in Prozent.</param>
            public ProgressEventArgs (int iPercent)
            {
                // The value is stored unchecked, so nothing limits it to the range 0 to 100.
                m_iPercent = iPercent;
            }

        #region Properties

            /// <summary>
            /// Fortschritt.
            /// </summary>
            public int Percent
            {
                get            { return (m_iPercent); }
                set            { m_iPercent = value; }
            }

        #endregion Properties
     }
}

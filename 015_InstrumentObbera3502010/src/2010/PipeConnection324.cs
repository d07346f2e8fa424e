/*
 * Combines a GasBubble reading and a TestGas reading, each given as a NoFloat text value, into one
 * ConnectionToPipeline state. The setters store only booleans taken from AssociateText. Value
 * reads them and returns the cast value -1 until GasBubble has been set.
 */
namespace ElnoRex.Obbera350_2010
{
    class PipeConnection324
    {
        bool m_bIsTestGasAir;
        /// <summary>
        /// Null means GasBubble has not been assigned yet, which makes Value return -1.
        /// </summary>
        bool? m_bIsGasBubble = null;

        public PipeConnection324()
        {
        }

        #region ConnectionToPipeLine
        public ConnectionToPipeline Value
        {
            get
            {
                ConnectionToPipeline vReturnVal = (ConnectionToPipeline)(-1);

                if (m_bIsGasBubble != null)
                {
                    if ((bool)m_bIsGasBubble)
                    {
                        // A YES_VALUE bubble reading wins regardless of the test-gas flag.
                        vReturnVal = ConnectionToPipeline.Closed;
                    }
                    else
                    {
                        // The flag defaults to false, so an unset TestGas counts as Connected.
                        if (m_bIsTestGasAir == true)
                        {
                            vReturnVal = ConnectionToPipeline.Connected_To_Air;
                        }
                        else
                        {
                            vReturnVal = ConnectionToPipeline.Connected;

                        }
                    }
                }

                return vReturnVal;
            }
        }
        #endregion

        #region TestGas and GasBubble
        /// <summary>Set whether the test gas is air</summary>
        internal NoFloat TestGas
        {
            set
            {
                m_bIsTestGasAir =
                        value.AssociateText == E_ASSOCIATE_TXT.TESTGAS_AIR;
            }
        }

        #region GasBubble

        internal NoFloat GasBubble
        {
            set {
                m_bIsGasBubble =
                        value.AssociateText == E_ASSOCIATE_TXT.YES_VALUE;
            }
        }
        #endregion

        #endregion
    }
}

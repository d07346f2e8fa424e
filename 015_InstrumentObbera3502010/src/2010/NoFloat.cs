using System;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>
    /// Wraps a measured value whose ident carries the no-float flag and whose interpreter is Text;
    /// any other value makes the constructor throw NotImplementedException.
    /// </summary>
    class NoFloat
    {
        TMEASVALUE m_tm;
        DeviceType m_deviceType;

        public NoFloat(TVIEWVALUE tv, DeviceType deviceType )
        {
            Validate(tv.tMeasValue, tv.tChannelInfo.dwIdent);
            m_deviceType = deviceType;
        }

        /// <summary>
        /// check if an nofloat object can be created
        /// </summary>
        private void Validate(TMEASVALUE tm, uint dwIdent )
        {
            // check that the ident contains no float values
            if (ContainsFloatValues(dwIdent))
            {
                throw new NotImplementedException("ident " + dwIdent + " (" + dwIdent.ToString("X") + " ) contains float values");
            }

            // check that value is text 
            if (IsText(tm))
            {
                // m_tm is set only after both checks pass, so a NoFloat object never holds a
                // rejected value.
                m_tm = tm;
            }
            else
            {
                throw new NotImplementedException("this no-float type is not supported, yet");
            }
        }

        #region ToString

        /// return the text version of the measVal
        /// 
        public override string ToString()
        {
            // The text code is carried in the float field; the cast truncates toward zero, so 3.0
            // becomes 3.
            string s = IdToString.GetAssociate(m_deviceType, (sbyte)m_tm.Value.fValue);
            return s;
        }
        #endregion

        #region AssociateText

        /// get the Associate Text of this no-float
        /// 
        internal E_ASSOCIATE_TXT AssociateText
        {
            get
            {
                E_ASSOCIATE_TXT est = (E_ASSOCIATE_TXT)(sbyte)m_tm.Value.fValue;
                return est;
            }
        }

        #endregion

        /// <summary>
        /// is this a text type
        /// </summary>
        public static bool IsText(TMEASVALUE tm)
        {
            E_INTERPRETER interpreter = (E_INTERPRETER)tm.byExp;
            return interpreter == E_INTERPRETER.Text;
        }

        /// <summary>
        /// returns true if the ident contains float values
        /// </summary>
        public static bool ContainsFloatValues(uint ident)
        {
            // The flag marks the absence of floats: if bit 0x40000 is set, the ident has no float
            // values.
            const uint NO_FLOAT = 0x40000;

            if ((ident & NO_FLOAT) == NO_FLOAT)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

    }
}

/*
 * Holds one user view's identifier, name and unit, as enum and text.
 */
using System;

namespace ElnoRex.Obbera350_2010
{
    public struct UserView350
    {
        public UInt32 dwIdent;
        public string strViewIdent;
        public Einheit unit;
        public string strUnit;
    }
}

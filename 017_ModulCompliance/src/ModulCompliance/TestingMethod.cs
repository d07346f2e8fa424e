/*
 * Numeric codes for compliance test methods as stored in config; only four have radio buttons.
 */
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;

namespace Obbera.Modul.Compliance
{
    internal enum TestMethod : uint
    {
        CTM034     = 0,
        EPA        = 1,
        ASTM6522   = 2,
        UserDefined = 99,
        Off         = 100,
        Unknown     = 101,
        Automatic   = 102,
        Manual3     = 103,
    }

}

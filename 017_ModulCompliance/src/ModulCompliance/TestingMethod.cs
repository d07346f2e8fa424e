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
    }

}

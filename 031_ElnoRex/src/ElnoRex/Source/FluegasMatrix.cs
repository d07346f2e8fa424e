using System.Drawing.Imaging;
using SydaTia;
using NValidate;

namespace ElnoRex.FluegasMatrix
{
    /// <summary>
    /// the possible display values on control in the top left corner
    /// </summary>
    internal enum FluegasDisplayMode
    {
        /// <summary>
        /// Only two modes exist, and O2_CO is the default value (0) of an unset field.
        /// </summary>
        O2_CO,
        CO2_CO
    }
}

using ElnoRex.Obbera330General;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>
    /// Implconstion of a obbera 320 instrument.
    /// The obbera 320 inherits from the obbera 330. However, the device family
    /// is a obbera 350_2010 family device.
    /// </summary>
    public class Obbera320 : Obbera330_2010
    {
        #region Construction

        /// <summary>
        /// Creates a new obbera 320 object
        /// </summary>
        /// <param name="connection330">connection</param>
        /// <param name="bLogCommunication">true if communication should be logged</param>
        /// <param name="iSerialNumber">serial number as specified in planned object</param>
        public Obbera320(Obbera330Connection connection330, bool bLogCommunication, int iSerialNumber)
            : base(connection330, bLogCommunication, iSerialNumber)
        {
        }

        #endregion Construction


        #region Device

        /// <summary>
        /// Name of instrument.
        /// </summary>
        public override string Name
        {
            get { return "obbera 320"; }
        }

        /// <summary>
        /// obbera 320 should be identified as obbera 320 even though it
        /// inherits functions from the obbera 330.
        /// </summary>
        public override DeviceType DeviceType
        {
            // This has to override the inherited value, or the device reports the type of its base
            // class.
            get { return DeviceType.obbera320; }
        }

        /// <summary>
        /// The result is read from HasUsFuel each time rather than fixed per model, so it follows
        /// the current fuel data and should not be cached.
        /// </summary>
        public override bool UsesGlobalO2RefValue
        {
            get { return HasUsFuel(); }
        }

        /// <summary>
        /// Returns the product number of the illustration object.
        /// </summary>
        public override string OrderNumber
        {
            get { return "0632 3220"; }
        }

        #endregion Device
    }
}

/*
 * Wraps one E_MEAS_TYPE value that the instrument stores as a signed byte. The byte constructor
 * and ToByte reinterpret its bits unchecked, so byte 255 and sbyte -1 give the same type.
 */
namespace ElnoRex.Obbera350_2010
{
    /// <summary>A measurement type (programme sub type) of the instrument.</summary>
    public class MeasType
    {
        internal E_MEAS_TYPE eMeasType;

        internal MeasType(E_MEAS_TYPE measType) { eMeasType = measType; }

        public MeasType(sbyte sbyId) { eMeasType = (E_MEAS_TYPE)sbyId; }

        public MeasType(byte byId) { eMeasType = (E_MEAS_TYPE)unchecked((sbyte)byId); }

        public sbyte sbyId { get { return (sbyte)eMeasType; } }

        public bool IsBeforeAfterCat { get { return eMeasType == E_MEAS_TYPE.MEAS_FLUEGAS_CAT; } }

        public byte ToByte() { return unchecked((byte)eMeasType); }

        public override string ToString() { return IdToString.GetMeasType(true, eMeasType); }
    }
}

namespace Instruments
{
}

/*
 * A protocol file position followed by the dwOffset, dwNumMeasurements and dwStepSize counters, 24
 * bytes packed.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TMEASVALSREAD
    {
        public FILEPOSINFO tFilePosInfo;
        public uint dwOffset;
        public uint dwNumMeasurements;
        public uint dwStepSize;
    }
}

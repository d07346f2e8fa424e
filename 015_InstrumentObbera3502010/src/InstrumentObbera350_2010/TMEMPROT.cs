/*
 * Header of a stored protocol: position, start and end FILETIMEs, type bytes, channel count, value
 * count and fuel id. Channels derives its row cycle from the two times and dwNumVal.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TMEMPROT
    {
        public FILEPOSINFO stFilePosInfo;
        public FILETIME StartTime;
        public FILETIME EndTime;
        public byte byProtType;
        public byte bySubProtType;
        public byte byNumChannels;
        public uint dwNumVal;
        public ushort fuelID;
    }
}

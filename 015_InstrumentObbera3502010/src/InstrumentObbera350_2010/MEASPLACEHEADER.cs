/*
 * Folder and place numbers, the one-byte application kind, then a fixed inline UTF-16 name buffer.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct MEASPLACEHEADER
    {
        public uint dwFolderNr;
        public uint dwMeasPlaceNr;
        public E_APPLICATION eApplication;
        /// <summary>
        /// ByValTStr keeps at most 20 characters plus a terminator in the 21-character slot, so
        /// longer names are cut.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ecName;
    }
}

/*
 * Fixed binary layout of a folder record: a uint followed by five inline UTF-16 strings, packed
 * without padding into 4 + 95 × 2 = 194 bytes.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct FOLDERINFO
    {
        public uint dwFolderNr;

        /// <summary>
        /// ByValTStr keeps the terminating null inside SizeConst, so 21 chars hold at most 20
        /// characters of text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ecFolderName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ecContactName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ecStreet;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string ecZIPCode;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ecCity;
    }
}

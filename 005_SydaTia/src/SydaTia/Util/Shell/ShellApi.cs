/*
 * Shell constants, the STRRET union, and the shlwapi call that converts a STRRET to a string.
 */
using System;
using System.Runtime.InteropServices;

namespace SydaTia.Shell
{
    public static class ShellApi
    {
        public enum HResult
        {
            S_OK = 0,
            S_FALSE = 1,
        }

        /// <summary>
        /// The flags combine: Folders | NonFolders | IncludeHidden is 0xE0.
        /// </summary>
        [Flags]
        public enum ItemEnumerationFlags : uint
        {
            Folders = 0x20,
            NonFolders = 0x40,
            IncludeHidden = 0x80,
        }

        /// <summary>
        /// Explicit layout makes a union: pOleStr and uOffset share offset 4, and uType tells which
        /// of them is valid.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 264)]
        public struct STRRET
        {
            [FieldOffset(0)]
            public uint uType;
            [FieldOffset(4)]
            public IntPtr pOleStr;
            [FieldOffset(4)]
            public uint uOffset;
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrRetToBSTR(ref STRRET pstr, IntPtr pidl, [MarshalAs(UnmanagedType.BStr)] out string pbstr);
    }
}

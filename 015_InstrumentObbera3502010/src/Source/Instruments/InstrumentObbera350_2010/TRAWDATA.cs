/*
 * Overlays raw device values: every field of each struct starts at offset zero, so writing one
 * field changes how the others read.
 */
using System;
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Explicit)]
    internal struct TRAWDATA
    {
        [FieldOffset(0)]
        public Int32 lVal;
        [FieldOffset(0)]
        public Single fFrequency;
        [FieldOffset(0)]
        public TRAWEXTRA Extra;
    }

    [StructLayout(LayoutKind.Explicit)]
    internal struct UFLOATINT
    {
        [FieldOffset(0)]
        public Single fValue;
        /// <summary>
        /// Same bits as fValue, read as an error code.
        /// </summary>
        [FieldOffset(0)]
        public UInt32 dwError;
    }
}

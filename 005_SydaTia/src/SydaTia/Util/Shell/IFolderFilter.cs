/*
 * COM declaration of the shell's IFolderFilter; the GUID and the method order must match the
 * native interface.
 */
using System;
using System.Runtime.InteropServices;

namespace SydaTia.Shell
{
    [ComImport, Guid("9CC22886-DC8E-11d2-B1D0-00C04F8EEB3E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFolderFilter
    {
        /// <summary>
        /// PreserveSig returns the HRESULT unchanged instead of raising an exception.
        /// </summary>
        [PreserveSig]
        int ShouldShow([MarshalAs(UnmanagedType.Interface)] object psf, IntPtr pidlFolder, IntPtr pidlItem);

        [PreserveSig]
        int GetEnumFlags([MarshalAs(UnmanagedType.Interface)] object psf, IntPtr pidlFolder, IntPtr phwnd, out uint pgrfFlags);
    }
}

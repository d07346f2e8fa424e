/*
 * Filters the items that a shell enumeration shows, keeping every folder plus files whose parsing
 * name ends in a dot and one of the listed extensions. The shell first calls GetEnumFlags to
 * request both folders and non-folders, then calls ShouldShow for each item, which returns S_OK to
 * show the item and S_FALSE to hide it.
 */
using System;
using System.Runtime.InteropServices;

namespace SydaTia.Shell
{
    [Guid("3766C955-DA6F-4fbc-AD36-311E342EF180"), ComVisible(true)]
    public class FilterByExtension : IFolderFilter
    {
        /// <summary>
        /// Extensions are given without the leading dot and compared case-insensitively; this must
        /// be set before ShouldShow runs.
        /// </summary>
        public string[] ValidExtension;

        #region Implementation of IFolderFilter

        public int ShouldShow(object psf, IntPtr pidlFolder, IntPtr pidlItem)
        {
            IShellFolder oIShellFolder = (IShellFolder)psf;
            ShellApi.STRRET strFileName;

            // 0x8000 requests the parsing name, so the extension test sees the full file name.
            oIShellFolder.GetDisplayNameOf(pidlItem, 0x8000, out strFileName); //SHGNO.FORPARSING
            string fileName;
            ShellApi.StrRetToBSTR(ref strFileName, IntPtr.Zero, out fileName);

            IntPtr[] IDListArray = new IntPtr[1] { pidlItem };
            uint attr = 0x20000000; //SFGAO.ISFOLDER
            oIShellFolder.GetAttributesOf(1, IDListArray, ref attr);
            //Make sure we include folders no matter what extension was specified.
            //This enables us to enumerate subfolders as well.
            if ((attr & 0x20000000) == 0x20000000)
            {
                return (int)ShellApi.HResult.S_OK;
            }

            foreach (var extension in ValidExtension)
            {
                // Example: with "txt" listed, "C:\Notes.txt" upper-cases to end in ".TXT" and is
                // shown, while "C:\txt" lacks the dot and is hidden.
                if (fileName.ToUpper().EndsWith("." + extension.ToUpper()))
                {
                    return (int)ShellApi.HResult.S_OK;
                }
            }

            return (int)ShellApi.HResult.S_FALSE;
        }

        public int GetEnumFlags(object psf, IntPtr pidlFolder, IntPtr phwnd, out uint pgrfFlags)
        {
            pgrfFlags = (uint)(ShellApi.ItemEnumerationFlags.Folders | ShellApi.ItemEnumerationFlags.NonFolders);
            return (int)ShellApi.HResult.S_OK;
        }

        #endregion
    }
}

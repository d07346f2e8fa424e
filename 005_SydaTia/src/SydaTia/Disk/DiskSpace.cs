using System.IO;

namespace SydaTia.Disk
{
    public static class DiskSpace
    {
        /// <summary>Free bytes for the user, capacity and free bytes of the drive that holds the folder.</summary>
        public static bool GetDiskSpace(string folder, ref ulong freeBytesAvailable, ref ulong capacity, ref ulong freeBytesOnDevice)
        {
            DriveInfo drive;
            try
            {
                // A relative folder is resolved against the current directory before its drive
                // root is taken.
                drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder)));
            }
            catch (System.ArgumentException)
            {
                // no folder name (e.g. empty): the query fails and the values stay as they are
                return false;
            }
            // AvailableFreeSpace honours the user's disk quota, so it can be less than
            // TotalFreeSpace.
            freeBytesAvailable = (ulong)drive.AvailableFreeSpace;
            capacity = (ulong)drive.TotalSize;
            freeBytesOnDevice = (ulong)drive.TotalFreeSpace;
            return true;
        }
    }
}

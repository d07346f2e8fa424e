using System.IO;

namespace SydaTia.Disk
{
    public static class DiskSpace
    {
        /// <summary>Free bytes for the user, capacity and free bytes of the drive that holds the folder.</summary>
        public static bool GetDiskSpace(string folder, ref ulong freeBytesAvailable, ref ulong capacity, ref ulong freeBytesOnDevice)
        {
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder)));
            freeBytesAvailable = (ulong)drive.AvailableFreeSpace;
            capacity = (ulong)drive.TotalSize;
            freeBytesOnDevice = (ulong)drive.TotalFreeSpace;
            return true;
        }
    }
}

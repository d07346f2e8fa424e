/*
 * Static helpers used by the driver classes. HandleError turns a negative driver result into a
 * logged DeviceError. The conversion methods move between the instrument's FILETIME and TDATE
 * records and DateTime, and the rest check values or name the calling method for an error text.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>Small helpers shared by the 350 (2010) driver classes: driver results to DeviceErrors, the instrument's date types.</summary>
    internal static class Helper2010
    {
        /// <summary>Throws the device error for a failed driver call (result &lt; 0).</summary>
        public static void HandleError(int iResult, string strFunction, Device device)
        {
            // Zero and positive results pass; only negative results count as failures.
            if (iResult >= 0)
                return;
            device.OnLogMessage(SydaTia.Log.LogType.Error, iResult, strFunction + " failed with " + iResult);
            // RES_NOT_CONNECTED maps to NoConnection, and every other negative result maps to
            // CommandFailed; the error is logged before it is thrown.
            device.ThrowError(iResult == DriverObbera350_2010.RES_NOT_CONNECTED ? DeviceError.NoConnection : DeviceError.CommandFailed, strFunction + ": " + iResult);
        }

        /// <summary>As HandleError; frees the unmanaged buffer of the call first when it failed.</summary>
        public static void HandleError(int iResult, string strFunction, Device device, IntPtr pBuffer)
        {
            // Freed here because the throw that follows skips the caller's own FreeHGlobal after
            // the driver call.
            if (iResult < 0 && pBuffer != IntPtr.Zero)
                Marshal.FreeHGlobal(pBuffer);
            HandleError(iResult, strFunction, device);
        }

        public static DateTime DateTimeFromFileTime(FILETIME fileTime)
        {
            // The two 32-bit halves form one 64-bit tick count; 0 is treated as no time and maps
            // to DateTime.MinValue.
            long lTicks = ((long)fileTime.dwHighDateTime << 32) | fileTime.dwLowDateTime;
            return lTicks == 0 ? DateTime.MinValue : DateTime.FromFileTimeUtc(lTicks);
        }

        public static FILETIME FileTimeFromDateTime(DateTime dateTime)
        {
            // Mirrors DateTimeFromFileTime: MinValue goes back to 0, and any other value is taken
            // as UTC as it stands, since SpecifyKind does not convert local time.
            long lTicks = dateTime == DateTime.MinValue ? 0 : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).ToFileTimeUtc();
            FILETIME fileTime = new FILETIME();
            fileTime.dwLowDateTime = (uint)(lTicks & 0xFFFFFFFF);
            fileTime.dwHighDateTime = (uint)(lTicks >> 32);
            return fileTime;
        }

        public static DateTime DateTimeFromTDate(TDATE tDate)
        {
            // The DateTime constructor throws ArgumentOutOfRangeException for an all-zero or
            // impossible date.
            return new DateTime(tDate.wYear, tDate.byMonth, tDate.byDay);
        }

        /// <summary>A measuring value the instrument has not filled (error bits set instead of a float).</summary>
        public static bool IsEmptyMeasValue(TMEASVALUE tValue)
        {
            // Either all error bits set or a NaN float marks the value as empty.
            return tValue.Value.dwError == 0xFFFFFFFF || float.IsNaN(tValue.Value.fValue);
        }

        public static bool IsValidCanId(int iCanId)
        {
            // Valid range is 1 to MAX_CAN_ID inclusive, so 0 is rejected.
            return iCanId >= 1 && iCanId <= Constants350.MAX_CAN_ID;
        }

        public static ushort MakeWord(byte byLow, byte byHigh)
        {
            // For example, low 0x34 and high 0x12 give 0x1234.
            return (ushort)(byLow | (byHigh << 8));
        }

        public static object NotImplementedYet(Device device)
        {
            device.ThrowError(DeviceError.NotImplemented, GetCallingMethodName());
            return null;
        }

        public static string GetCallingMethodName()
        {
            // Frame 0 is the overload below and frame 1 is this method, so frame 2 is the method
            // that called this one.
            return GetCallingMethodName(2);
        }

        public static string GetCallingMethodName(int iFrames)
        {
            StackFrame frame = new StackTrace().GetFrame(iFrames);
            // Returns an empty string when the stack is not that deep.
            return frame == null ? string.Empty : frame.GetMethod().Name;
        }
    }
}

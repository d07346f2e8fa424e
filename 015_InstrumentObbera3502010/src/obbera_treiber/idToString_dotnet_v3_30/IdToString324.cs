// P/Invoke wrapper of the obbera 324 text table DLL (IDTOSTRCONVERTER_t324.dll), same entry points as the 330 one.
using System;
using System.Text;
using System.Runtime.InteropServices;

using ElnoRex.Obbera330General;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>
    /// Holds only extern declarations, so each call goes straight into IDTOSTRCONVERTER_t324.dll.
    /// The runtime loads that DLL on the first call and throws DllNotFoundException or
    /// EntryPointNotFoundException then if the library or a name is missing. With no access
    /// modifier, the class is internal. Every entry point takes a UTF-16 culture string, an input,
    /// a StringBuilder for the text, an in/out size and the buffer size, and the int result comes
    /// back unchecked.
    /// </summary>
    class IdToString324
    {
        // Idtostringconverter
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetFuelString([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    UInt32 dwCode,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        // Idtostringconverter
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetUnitsString([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    UInt32 dwCode,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        // Idtostringconverter
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetSensString([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    UInt32 dwCode,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        // Idtostringconverter
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetViewString([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                            UInt32 dwCode,
                            StringBuilder strTranslated,
                            [In, Out]ref UInt32 dwSizeResult,
                            [In] UInt32 dwBuffSize);

        // Idtostringconverter
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetMeasErrorHeader1([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                        UInt32 dwCode,
                        StringBuilder strTranslated,
                        [In, Out]ref UInt32 dwSizeResult,
                        [In] UInt32 dwBuffSize);

        /// <summary>
        /// Takes a numeric code like the entry points above; dwBuffSize should not exceed the
        /// StringBuilder's capacity, since the marshaller gives the native side a buffer of that
        /// capacity only.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetServErrorHeader1([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                        UInt32 dwCode,
                        StringBuilder strTranslated,
                        [In, Out]ref UInt32 dwSizeResult,
                        [In] UInt32 dwBuffSize);

        /// <summary>
        /// Paired with GetMeasTypeString below: both take the same code and parameters and differ
        /// only in the export they bind to.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetMeasTypeStringLng([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                        UInt32 dwCode,
                        StringBuilder strTranslated,
                        [In, Out]ref UInt32 dwSizeResult,
                        [In] UInt32 dwBuffSize);

        /// <summary>
        /// Counterpart of GetMeasTypeStringLng without the Lng suffix; with CharSet.Unicode, the
        /// culture and the output text stay UTF-16 on both sides, so no ANSI conversion happens.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetMeasTypeString([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                        UInt32 dwCode,
                        StringBuilder strTranslated,
                        [In, Out]ref UInt32 dwSizeResult,
                        [In] UInt32 dwBuffSize);

        /// <summary>
        /// Takes a whole LOGENTRY instead of a numeric code; GetErrorHeader2 and GetErrorBody take
        /// the same record, so one log entry can be passed to all three calls.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetErrorHeader1([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    LOGENTRY tLogEntry,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Second of the three LOGENTRY calls; dwSizeResult is passed by reference, so the caller's
        /// variable holds whatever the native side wrote once the call returns.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetErrorHeader2([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    LOGENTRY tLogEntry,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Last of the LOGENTRY calls; nothing in this class reads its int result, so any check of
        /// it, and of the text in the StringBuilder, is left to the caller.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetErrorBody([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    LOGENTRY tLogEntry,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Follows the same two-headers-and-body pattern as the LOGENTRY calls, but takes a
        /// LOGENTRYSET record; this call and the two below share that input.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetLogEntrySetHeader1([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    LOGENTRYSET tLogEntrySet,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Second LOGENTRYSET call; its buffer size and size result parameters are marshalled as
        /// everywhere else in this class.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetLogEntrySetHeader2([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    LOGENTRYSET tLogEntrySet,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Body call for a LOGENTRYSET. Cdecl means the caller clears the arguments from the stack,
        /// which must match how the DLL exports the function, or the stack is left unbalanced.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetLogEntrySetBody([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    LOGENTRYSET tLogEntrySet,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Back to a numeric code; GetAssocPrintString below takes the same parameters but binds to
        /// a separate export.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetAssocString([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    UInt32 dwCode,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Shares its signature with GetAssocString; only the export name differs, so the two can
        /// be swapped at a call site without changing arguments.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetAssocPrintString([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    UInt32 dwCode,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Paired with GetCtryString below: same code and parameters, with the Lng suffix marking
        /// the separate export.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetCtryStringLng([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    UInt32 dwCode,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Counterpart of GetCtryStringLng; both are called with the same culture string and buffer
        /// arrangement.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetCtryString([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    UInt32 dwCode,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Paired with GetLangStringService below; both take the same code and parameters.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetLangString([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    UInt32 dwCode,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

        /// <summary>
        /// Same signature as GetLangString but bound to its own export, so callers choose between
        /// the two by name alone.
        /// </summary>
        [DllImport("IDTOSTRCONVERTER_t324.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetLangStringService([MarshalAs(UnmanagedType.LPWStr)] string strCulture,
                    UInt32 dwCode,
                    StringBuilder strTranslated,
                    [In, Out]ref UInt32 dwSizeResult,
                    [In] UInt32 dwBuffSize);

    }
}

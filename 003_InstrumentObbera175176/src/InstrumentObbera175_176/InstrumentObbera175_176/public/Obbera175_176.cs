/*
 * Helpers for releasing COM objects: ComCleanup releases a runtime-callable wrapper and nulls the
 * caller's reference. Collect forces a garbage collection, waits for finalizers and frees unused
 * COM libraries, the sequence Disconnect runs after releasing its toolbox objects.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera175_176
{
    internal static class InteropHelper
    {
        #region ..P/Invoke..

        [DllImport("ole32.dll", EntryPoint = "CoFreeUnusedLibraries")]
        public static extern void CoFreeUnusedLibraries();

        [DllImport("kernel32.dll", EntryPoint = "IsDebuggerPresent")]
        public static extern bool IsDebuggerPresent();

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this are dropped unless DEBUG is defined.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "DebugBreak")]
        [System.Diagnostics.Conditional("DEBUG")]
        public static extern void DebugBreak();

        #endregion

        #region ..Helper..

        public static void Collect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            CoFreeUnusedLibraries();
        }

        /// <summary>
        /// Does nothing for null, and a non-COM object is only nulled. ReleaseComObject drops one
        /// reference per call, and the ref parameter nulls the caller's field itself.
        /// </summary>
        public static void ComCleanup<T>(ref T cleanMe) where T : class
        {
            if (cleanMe != null)
            {
                if (Marshal.IsComObject(cleanMe)) Marshal.ReleaseComObject(cleanMe);
                cleanMe = null;
            }
        }

        /// <summary>
        /// Unlike the generic overload, this releases the COM object behind an adapter but leaves
        /// the caller's reference set.
        /// </summary>
        public static void ComCleanup(ref IEnumerator cleanMe)
        {
            if (cleanMe != null)
            {
                ICustomAdapter ad = cleanMe as ICustomAdapter;
                if (ad != null)
                {
                    Marshal.ReleaseComObject(ad.GetUnderlyingObject());
                }
            }
        }

        #endregion
    }
}

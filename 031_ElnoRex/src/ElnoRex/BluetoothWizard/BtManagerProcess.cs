/*
 * Finds, starts and stops the external BTManager executable, and manages a temporary connection
 * file and an environment flag. Start resolves BTManager.exe next to this assembly and passes it a
 * fixed first argument, the instrument's numeric value and the quoted connection-file path in the
 * roaming application data folder. FindAndKill and IsRunning look processes up by name. The flag
 * lives in this process's environment, so processes started after it is set inherit it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ElnoRex
{
    /// <summary>
    /// Represents the BTManager process and .NET object.
    /// </summary>
    internal class BtManagerProcess
    {
        internal const string PROCESS_NAME = "BTManager";

        /// <summary>
        /// Finds and kills all BTManager processes.
        /// </summary>
        /// <param name="bWaitForExit">Wait for normal exit first.</param>
        public static void FindAndKill(Boolean bWaitForExit)
        {
            Process[] processes = Process.GetProcessesByName(PROCESS_NAME);
            foreach (Process process in processes)
            {
                // With waiting on, each process gets up to 5000 ms to exit by itself; the waits
                // run one after another, so three processes can take up to 15 s.
                if (bWaitForExit)
                    process.WaitForExit(5000);
                if (!process.HasExited)
                {
                    // Kill errors are ignored, for example when the process exits between the
                    // check and the call.
                    try { process.Kill(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Returns true if the BTManager process is already running.
        /// </summary>
        internal static bool IsRunning()
        {
            foreach (Process process in Process.GetProcessesByName(PROCESS_NAME))
            {
                // The first match returns true, so any process with this name counts as running.
                return true;
            }
            return false;
        }

        internal static Process Start(BluetoothInstrument bluetoothInstrument)
        {
            // get the BTManager.exe file name
            FileInfo fileInfoAssembly = new FileInfo(Assembly.GetAssembly(typeof(BtManagerProcess)).Location);
            string fileNameBtManagerExe = Path.Combine(fileInfoAssembly.DirectoryName, "BTManager.exe");

            // For an instrument value of 3 the arguments read: 4712 3 "<connection file path>".
            string processArgs = "4712 " + ((uint)bluetoothInstrument).ToString() + " \"" + ConnectionFileName + "\"";

            // start the process
            Process process = Process.Start(fileNameBtManagerExe, processArgs);
            return process;
        }

        #region Connection file

        protected static string ConnectionFileName
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EasySoft2.BtManager.Connection.tmp");
            }
        }

        internal static void DeleteConnectionFile()
        {
            if (File.Exists(ConnectionFileName))
            {
                // Only IOException is ignored; other exceptions, such as access being denied,
                // propagate to the caller.
                try { File.Delete(ConnectionFileName); }
                catch (IOException) { }
            }
        }

        #endregion
    }

    /// <summary>
    /// Collection of helper functions
    /// </summary>
    public static class BtManagerReconnect
    {
        public static bool UseMoreRetriesOnStartup
        {
            get
            {
                return ("1" == Environment.GetEnvironmentVariable("OBBERA_BTMANAGER_RESTART"));
            }
            set
            {
                // Assigning false does nothing, so once set the flag stays "1" for the rest of
                // this process.
                if (value == true)
                    Environment.SetEnvironmentVariable("OBBERA_BTMANAGER_RESTART", "1");
            }
        }
    }
}

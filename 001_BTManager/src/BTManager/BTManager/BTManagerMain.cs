using System;
using System.IO;
using System.Windows.Forms;
using SydaTia;
using SydaTia.Log;

namespace Obbera.Bluetooth
{
    using Instrument = SydaTia.Communication;
    /// <summary>
    /// Class containing the Main method
    /// </summary>
    internal static class BTManagerMain
    {
        /// <summary>
        /// The main function
        /// </summary>
        [STAThread]
        private static int Main()
        {
            TextLogger.InitInstance("ObberaBTLog.txt", Instrument.Bluetooth.LoggingEnabled);
            TextLogger.LogInfo("------------------------------------------------------------------------");

            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            TextLogger.LogInfo("Starting BTManager Version " + version + " in main");

            Application.ThreadException += Application_ThreadException;
            // Must run before any window is created, since WinForms rejects a mode change after
            // that; CatchException sends UI-thread exceptions to Application_ThreadException
            // instead of ending the process.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ApplicationExit += Application_ApplicationExit;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // it seems that under some circumstances a new instance of the BTManager
            // is created before the cancel of the bluetooth dialog has been recognized (see Bug 5951)
            // To workaround this problem, we save the timestamp when the user pressed cancel in a file
            // for the next 10 seconds after that the BTManager quits with StartupCancel immediatly
            TextLogger.LogInfo("BTManagerMain: Reading CancelFileTime");
            // The cancel file lives in the roaming application data folder, so every instance run
            // by the same user reads and writes the same file.
            string workingDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string cancelFile = Path.Combine(workingDir, "Obbera.BtManager.CancelTime.tmp");
            var cancelFileTmpInfo = new PersistentInformation<DateTime>(cancelFile);
            var cancelFileDateInfo = cancelFileTmpInfo.GetInformation();
            var now = DateTime.Now;
            TextLogger.LogInfo("BTManagerMain: Evaluating CancelFileTime");
            // A missing or unreadable file gives DateTime.MinValue, so the difference is huge and
            // startup goes on. A saved time later than now gives a negative difference and also
            // counts as inside the 10-second window.
            if ((now.Subtract(cancelFileDateInfo)).TotalMilliseconds < 10000)
            {
                TextLogger.LogInfo("BTManagerMain: Returning 1");
                // Same exit code as a closed dialog, so the caller sees this start as another
                // cancel.
                return 1;
            }

            // Exit codes: 0 normal end, 1 cancelled, 2 other Bluetooth error, 3 any other
            // exception, 4 BluetoothError.None, 8 pipe failure.
            int retvalue = 0;
            // Both calls must happen before the first window is created;
            // SetCompatibleTextRenderingDefault throws once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                TextLogger.LogInfo("BTManagerMain: Trying Application.Run");
                Application.Run(new BTManager());
                TextLogger.LogInfo("BTManagerMain: Done With Application.Run");
            }
            catch (BluetoothException BTEx)
            {
                TextLogger.LogInfo("BTManagerMain: Caught BluetoothException: " + Format.Exception(BTEx));

                switch (BTEx.BluetoothError)
                {
                    case BluetoothError.CreateNamedPipeFailed:
                    case BluetoothError.ConnectNamedPipeFailed:
                        // exit code 8 denotes the detection that another instance of the BTManager did hinder the
                        // normal startup of this instance.
                        retvalue = 8;
                        break;
                    case BluetoothError.None:
                        retvalue = 4;
                        break;
                    case BluetoothError.DialogClosed:
                        // Stores the cancel time so that any start within the next 10 seconds
                        // quits at once with 1.
                        cancelFileTmpInfo.SaveInformation(DateTime.Now);
                        retvalue = 1;
                        break;
                    default:
                        // Blocks until the user closes the box, so the exit code is returned only
                        // after that.
                        MessageBox.Show(BTEx.Message, BTEx.BluetoothError.ToString());
                        retvalue = 2;
                        break;
                }
            }
            catch (Exception ex)
            {
                TextLogger.LogInfo("BTManagerMain: Caught other Exception: " + Format.Exception(ex));
                MessageBox.Show(Format.Exception(ex));
                retvalue = 3;
            }

            TextLogger.LogInfo("BTManagerMain: Leaving Main with retval=" + retvalue);
            return retvalue;
        }

        /// <summary>
        /// Handles the ApplicationExit event of the Application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            TextLogger.LogInfo("BTManagerMain: ApplicationExit");
        }

        /// <summary>
        /// Handles the UnhandledException event of the CurrentDomain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="UnhandledExceptionEventArgs"/> instance containing the event data.</param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception object need not be an Exception, in which case ex is null.
            var ex = e.ExceptionObject as Exception;
            TextLogger.LogInfo("BTManagerMain: Caught *UnhandledException*: " + Format.Exception(ex));
            MessageBox.Show("UnhandledException: " + Format.Exception(ex));
        }

        /// <summary>
        /// Handles the ThreadException event of the Application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Threading.ThreadExceptionEventArgs"/> instance containing the event data.</param>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            var ex = e.Exception;
            TextLogger.LogInfo("BTManagerMain: Caught *ThreadException*: " + Format.Exception(ex));
            MessageBox.Show("Thread Exception: " + Format.Exception(ex));
        }
    }
}

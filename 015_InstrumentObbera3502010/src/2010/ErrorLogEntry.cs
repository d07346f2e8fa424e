/*
 * Reads the device's pending log entries through the native driver, turns them into ErrorState
 * records, and acknowledges entries back to the device. GetErrorState and ConfirmLogMessages both
 * lock the shared Device object and then call GetNewLogEntries. GetNewLogEntries copies entries
 * out of an unmanaged buffer and acknowledges AVERAGE_CALC/BUFFER_FUNCTION entries on the spot
 * instead of returning them. ConfirmOneLogEntry packs category and section into a 16-bit code for
 * SetLogEntry. It swallows DeviceException, so one failed acknowledgement never stops the others.
 */
using System;
using System.Collections.Generic;

using SydaTia;
using SydaTia.Log;

using ElnoRex.Obbera330General;

using System.Windows.Forms;

using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    internal class ErrorLogEntry
    {
        #region private fields

        /// max log entries to read from device
        const Byte MAX_LOG_ENTRIES = 70;
        /// <summary>
        /// Passed unchanged as the filter argument on every OBBERA350SPI_GetLogEntries call.
        /// </summary>
        const Byte FILTER_FOR_WARNINGS = 15;

        /// <summary>
        /// Supplies DeviceID, DeviceType, CanID and Messboxes, and the Device object that serves as
        /// both lock and log sink.
        /// </summary>
        Settings m_settings;
        #endregion

        public ErrorLogEntry( Settings settings )
        {
            this.m_settings = settings;
        }

        /// return an error list, null if there are no entries
        /// 
        public ErrorState[] GetErrorState()
        {
            // Runs before the device-type test, so multi-channel devices are checked too even
            // though they always get null.
            m_settings.CheckConnection();
         

            ErrorState[] error = null;
            if (m_settings.DeviceType != DeviceType.MultiChannel)
            {
                // Locking on Device serialises this read with ConfirmLogMessages and with any
                // other code that locks the same object.
                lock (m_settings.Device)
                {
                    // Filtered entries are already gone here, so the array may be empty; an empty
                    // array skips the NO_ERROR test and yields a zero-length result, not null.
                    LOGENTRYSET[] logEntrySets = GetNewLogEntries();

                    // suppress display of 'NO_ENTRY' entries. (Category and section = 0)
                    if (logEntrySets.Length == 1 &&
                        logEntrySets[0].logEntry.bySection == (byte)E_SECTION.NO_ERROR &&
                        logEntrySets[0].logEntry.byCategory == (byte)E_CATEGORY.NO_ERROR &&
                        logEntrySets[0].logEntry.byNumber == (byte)0)
                    {
                        error = null;
                    }
                    else
                    {
                        // create a list of error states
                        error = new ErrorState[logEntrySets.Length];

                        // convert all logEntrySets to our ErrorState array
                        for (int i = 0; i < logEntrySets.Length; i++)
                        {
                            // Number is section * 100 + category, e.g. section 18, category 1
                            // gives 1801.
                            error[i] = new ErrorState();

                            // build the error number i.e.  1801
                            error[i].Number = logEntrySets[i].logEntry.bySection * 100 + logEntrySets[i].logEntry.byCategory;

                            // put the CAN id into the error state, if there is more than one
                            // messbox connected to the device (necessary in UI)
                            if (m_settings.Messboxes.Count > 1)
                            {
                                // With one or no messbox, SubSystemID keeps its default.
                                error[i].SubSystemID = m_settings.CanID;
                            }

                            // a human readable version of the error
                            error[i].Text = IdToString.GetLogEntryText(m_settings.DeviceType, logEntrySets[i]);
                        }
                    }
                }
            }

            return error;
        }

        /// <summary>
        /// Returns the entries the driver reports, minus those confirmed on the spot; returns an
        /// empty array when the driver reports zero.
        /// </summary>
        private LOGENTRYSET[] GetNewLogEntries( )
        {
            int NUM_ENTRIES = Constants350.MAX_NUM_LOG_ENTRIES;
           
            byte byNumLogEntries = 0;
            // Total byte size handed to the driver, e.g. 70 entries of an 8-byte struct would be
            // 560 bytes.
            int logentryset_length = NUM_ENTRIES * Marshal.SizeOf(typeof(LOGENTRYSET));

            // Unmanaged memory outside the garbage collector; the finally block is its only
            // release.
            IntPtr lpLogEntryBuffer = Marshal.AllocHGlobal(logentryset_length);

            List<LOGENTRYSET> logEntrySetList = new List<LOGENTRYSET>();

            try
            {
                DriverObbera350_2010.OBBERA350SPI_GetLogEntries( m_settings.DeviceID, FILTER_FOR_WARNINGS, ref byNumLogEntries,
                                      lpLogEntryBuffer, (uint)logentryset_length);

                if (byNumLogEntries > 0)
                {   
                    IntPtr pTemp;
                    // Entry i starts at base + i * struct size, e.g. entry 2 of an 8-byte struct
                    // at offset 16; ToInt64 keeps the sum valid for 64-bit addresses.
                    LOGENTRYSET logEntrySet;

                    // Retrieve the log error entries from pointer
                    for (int i = 0; i < byNumLogEntries; i++)
                    {
                        // the current lpentry
                        pTemp = new IntPtr(lpLogEntryBuffer.ToInt64() + i * Marshal.SizeOf(typeof(LOGENTRYSET)));

                        // convert
                        logEntrySet = (LOGENTRYSET)(Marshal.PtrToStructure(pTemp, typeof(LOGENTRYSET)));

                        // Category is logged in decimal and binary, e.g. 5 prints as "5(101)".
                        m_settings.Device.OnLogMessage(LogType.LowLevel, 0, "Log entry #" + i + "= category " 
                            + logEntrySet.logEntry.byCategory + "(" + Convert.ToString(logEntrySet.logEntry.byCategory, 2) + ")" + " section " + logEntrySet.logEntry.bySection );

                        
                        // don't add this to output, because it isn't an error
                        if (logEntrySet.logEntry.byCategory == (byte) E_CATEGORY.AVERAGE_CALC &&
                            logEntrySet.logEntry.bySection == (byte) E_SECTION.BUFFER_FUNCTION)
                        {
                            // Because it is acknowledged here and left out of the list, neither
                            // GetErrorState nor ConfirmLogMessages ever sees it.
                            ConfirmOneLogEntry(logEntrySet.logEntry);
                        }
                        else
                        {
                            logEntrySetList.Add(logEntrySet);
                        }

                    }
                }
            }
            finally
            {
                // Runs even when the driver call or marshaling throws.
                Marshal.FreeHGlobal(lpLogEntryBuffer);
            }
            return logEntrySetList.ToArray();
        }

        /// <summary>
        /// confirm all log messages by calling OBBERA350SPI_SetLogEntry
        /// </summary>
        public void ConfirmLogMessages()
        {
            // Logged before taking the lock, so it appears even while another caller holds Device.
            m_settings.Device.OnLogMessage(LogType.Info, 0, "starting to confirm log entries");

            lock (m_settings.Device)
            {
                LOGENTRYSET[] entrySet = GetNewLogEntries();

                foreach (LOGENTRYSET logEntrySet in entrySet)
                {
                    ConfirmOneLogEntry(logEntrySet.logEntry);
                }
            }
        }

        /// <summary>
        /// Acknowledges one entry by its category and section.
        /// </summary>
        private void ConfirmOneLogEntry(LOGENTRY logEntry)
        {
            m_settings.Device.OnLogMessage(LogType.LowLevel, 0, "confirming category" + logEntry.byCategory + " section "
                + logEntry.bySection);
            // Category goes in the high byte and section in the low byte, e.g. category 3, section
            // 18 gives 3 * 256 + 18 = 786 (0x0312).
            ushort wSerr = (UInt16)( (logEntry.byCategory << 8) + logEntry.bySection );

            byte byErrorID=0;

            // A DeviceException from the driver call or from HandleError is dropped, so the loops
            // in both callers carry on to the next entry.
            try
            {
                int iErr = DriverObbera350_2010.OBBERA350SPI_SetLogEntry(m_settings.DeviceID, wSerr, 2, byErrorID);
                Helper2010.HandleError(iErr, "SetLogEntry", m_settings.Device);
            }
            catch (DeviceException)
            {
            }
        }
    }
}

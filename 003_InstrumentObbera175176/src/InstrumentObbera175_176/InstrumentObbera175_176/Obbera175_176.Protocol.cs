/*
 * Describes and reads the one protocol held in the 175/176 memory. LoadProtocolInfo adds at most
 * one entry to m_protocols per recording, built from the memory count, the recording start and
 * MeasureCycle. ReadProtocol turns the socket values into MeasProtocol XML and reports progress
 * after each row. RestartLogger reprograms the logger, empties the list and clears the loaded
 * flag, so the next LoadProtocolInfo reads the new recording.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using T17CALib;

namespace ElnoRex.Obbera175_176
{
    /// <summary>The memory of the 175/176 (2010): one protocol with the values recorded since the last start.</summary>
    public partial class Obbera175_176
    {
        private void LoadProtocolInfo()
        {
            if (m_bProtocolIsLoaded || Instrument == null)
                return;
            // The flag is set before the count check, so an empty memory is not queried again
            // until RestartLogger clears it.
            m_bProtocolIsLoaded = true;
            int iCount = Instrument.ActMemCount;
            if (iCount <= 0)
                return;
            LocationDescr location = new LocationDescr();
            location.strLocation = GetChannelLabel();
            DateTime start = Instrument.RecStart;
            // The end is the time of the last value: a cycle of 60 s and 10 values give start +
            // 540 s.
            m_protocols.Add(location, start, start.AddSeconds((double)MeasureCycle * (iCount - 1)), DeviceType, 0, (object)iCount, 0, string.Empty);
        }

        private string GetChannelLabel()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < NumberOfChannels; i++)
                names.Add(GetChannelName(i));
            // The channel names are joined by commas, so two channels give "A,B" and no channels
            // give an empty string.
            return string.Join(",", names.ToArray());
        }

        /// <summary>The recorded values as MeasProtocol XML; raises Protocol with it.</summary>
        public override string ReadProtocol(Protocol protocol)
        {
            if (Instrument == null)
                ThrowError(DeviceError.NotConnected);
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("SerialNumber", SerialNumber);
            // The cycle is written in milliseconds: MeasureCycle 60 gives "60000".
            header.Add("Cycle", (1000L * MeasureCycle).ToString());
            XmlProtocol xmlProtocol = new XmlProtocol(Name, protocol.StartTime, protocol.EndTime, header);
            double[][] values = new double[NumberOfChannels][];
            for (int i = 0; i < NumberOfChannels; i++)
            {
                IT17caSocket socket = SocketColl[i];
                xmlProtocol.AddChannel(socket.Name, socket.Unit, -socket.Decimals);
                values[i] = (double[])socket.Values;
            }
            // The row count comes from the first channel; with no channels, no rows are written.
            int iCount = values.Length == 0 ? 0 : values[0].Length;
            for (int iRow = 0; iRow < iCount; iRow++)
            {
                string[] astrRow = new string[values.Length];
                for (int i = 0; i < values.Length; i++)
                    astrRow[i] = values[i][iRow].ToString("F" + SocketColl[i].Decimals, NumberFormatInfo.InvariantInfo);
                xmlProtocol.AddValues(protocol.StartTime.AddSeconds((double)MeasureCycle * iRow), astrRow, null);
                // Progress is in whole percent after each row, so 3 rows give 33, 66 and 100; for
                // 0 rows the loop is never entered, so there is no division by zero.
                OnProgress(this, new ProgressEventArgs((iRow + 1) * 100 / iCount));
            }
            string strProtocol = xmlProtocol.FinalizeString();
            OnProtocol(GetChannelLabel(), protocol.StartTime, protocol.EndTime, NumberOfChannels, (int)DeviceType.Ident175, strProtocol);
            return strProtocol;
        }

        /// <summary>Programs cycle (s) and channel names and starts a new recording; 0 when the logger accepted it.</summary>
        public int RestartLogger(int iCycle, string strChannel1, string strChannel2)
        {
            if (Instrument == null)
                ThrowError(DeviceError.NotConnected);
            Prog.MeasInterval = iCycle;
            if (NumberOfChannels > 0 && strChannel1.Length > 0)
                SocketColl[0].Name = strChannel1;
            if (NumberOfChannels > 1 && strChannel2.Length > 0)
                SocketColl[1].Name = strChannel2;
            int iResult = Prog.Start();
            ((System.Collections.ArrayList)m_protocols).Clear();
            // The list is emptied and the flag cleared whatever Start returned.
            m_bProtocolIsLoaded = false;
            return iResult;
        }
    }
}

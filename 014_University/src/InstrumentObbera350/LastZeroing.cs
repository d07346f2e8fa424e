/*
 * Keeps one process-wide, eagerly created instance that maps serial numbers to the local time of
 * their last zeroing. A null serial number is stored under the same key as an empty one.
 */
using System;
using System.Collections.Generic;

namespace ElnoRex.Obbera350
{
    /// <summary>When each 350 box (by serial number) was last zeroed during this program run.</summary>
    public class LastZeroing
    {
        private static readonly LastZeroing s_instance = new LastZeroing();
        private readonly Dictionary<string, DateTime> m_times = new Dictionary<string, DateTime>();

        public static LastZeroing GetInstance()
        {
            return s_instance;
        }

        public DateTime Get(string strSerialNumber)
        {
            DateTime time;
            // An unknown serial gives DateTime.MinValue, so callers can treat "never zeroed" as
            // the oldest possible time.
            return m_times.TryGetValue(strSerialNumber ?? string.Empty, out time) ? time : DateTime.MinValue;
        }

        public void Set(string strSerialNumber)
        {
            m_times[strSerialNumber ?? string.Empty] = DateTime.Now;
        }
    }
}

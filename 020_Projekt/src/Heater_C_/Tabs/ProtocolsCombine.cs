/*
 * Plain data holder whose public fields describe one protocol for combining; it has no behaviour
 * of its own.
 */
using System;
using System.Resources;

namespace Obbera.Modul.Instrument
{
    internal class ProtocolsCombine
    {
        public DateTime StartTime;
        public DateTime EndTime;
        public string CanID;
        public string ID;
        public string SystemID;
        public bool Connected;
        public string NewID;
        public int Type;
    }
}

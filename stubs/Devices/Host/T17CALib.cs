// Stand-in for the 175/176 (2010) COM toolbox (type libraries Tcddka and T17CALib, DeviceServer): a logger "obbera 176 T2"
// that keeps its programme (cycle, channel names) and holds the values recorded since its start.
using System;

namespace Tcddka
{
    public class tcddk
    {
        public object Instrument { get; private set; }

        public bool InitSerial(int iSerialNumber, string strFamily, int iTimeout)
        {
            Instrument = new T17CALib.StandInLogger();
            return true;
        }

        public void Exit()
        {
            Instrument = null;
        }
    }
}

namespace T17CALib
{
    public enum _T17cMode { _MOD_WAIT, _MOD_REC, _MOD_MEASURE, _MOD_END, _MOD_LOBAT, _MOD_RESET }

    public interface It17caimp
    {
        string Type { get; }
        string VerFw { get; }
        int MemMax { get; }
        int ActMemCount { get; }
        DateTime RecStart { get; }
        _T17cMode Mode { get; }
        int BatRemaining { get; }
        object Program { get; }
        object Configuration { get; }
        object Sockets { get; }
    }

    public interface t17caimp : It17caimp { }

    public interface It17caprg
    {
        int MeasInterval { get; set; }
        int Start();
    }

    public interface t17caprg : It17caprg { }

    public interface IT17cacfg { }

    public interface T17cacfg : IT17cacfg { }

    public interface IT17caSocket
    {
        string Name { get; set; }
        string Unit { get; }
        int Decimals { get; }
        object Values { get; }
    }

    public interface IT17caSocketCollection
    {
        int Count { get; }
        IT17caSocket this[int iIndex] { get; }
    }

    public class StandInLogger : t17caimp, t17caprg, T17cacfg, IT17caSocketCollection
    {
        private static readonly Socket[] s_sockets = { new Socket("Temperature 1", "°C", new double[] { 21.5, 21.7, 21.9 }), new Socket("Temperature 2", "°C", new double[] { 45.0, 45.4, 45.8 }) };
        private static DateTime s_recStart = new DateTime(2026, 1, 15, 8, 0, 0);
        private static int s_iInterval = 60;

        private class Socket : IT17caSocket
        {
            public Socket(string strName, string strUnit, double[] values) { Name = strName; Unit = strUnit; Values = values; }
            public string Name { get; set; }
            public string Unit { get; private set; }
            public int Decimals { get { return 1; } }
            public object Values { get; set; }
        }

        public string Type { get { return "obbera 176 T2"; } }
        public string VerFw { get { return "1.20"; } }
        public int MemMax { get { return 48768; } }
        public int ActMemCount { get { return ((double[])s_sockets[0].Values).Length; } }
        public DateTime RecStart { get { return s_recStart; } }
        public _T17cMode Mode { get { return ActMemCount > 0 ? _T17cMode._MOD_REC : _T17cMode._MOD_WAIT; } }
        public int BatRemaining { get { return 80; } }
        public object Program { get { return this; } }
        public object Configuration { get { return this; } }
        public object Sockets { get { return this; } }
        public int MeasInterval { get { return s_iInterval; } set { s_iInterval = value; } }
        public int Count { get { return s_sockets.Length; } }
        public IT17caSocket this[int iIndex] { get { return s_sockets[iIndex]; } }

        /// <summary>Starts a new recording: the memory is empty.</summary>
        public int Start()
        {
            s_recStart = DateTime.Now;
            foreach (Socket socket in s_sockets)
                socket.Values = new double[0];
            return 0;
        }
    }
}

// Stand-in for the 175/176 (2010) COM toolbox (type libraries Tcddka and T17CALib, DeviceServer): without the toolbox and a
// logger on USB, InitSerial finds no logger and the instrument objects stay empty.
namespace Tcddka
{
    public class tcddk
    {
        public object Instrument { get; private set; }

        public bool InitSerial(int iSerialNumber, string strFamily, int iTimeout)
        {
            return false;
        }

        public void Exit()
        {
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
    }

    public interface t17caprg : It17caprg { }

    public interface IT17cacfg { }

    public interface T17cacfg : IT17cacfg { }

    public interface IT17caSocket
    {
        string Name { get; }
    }

    public interface IT17caSocketCollection
    {
        int Count { get; }
        IT17caSocket this[int iIndex] { get; }
    }
}

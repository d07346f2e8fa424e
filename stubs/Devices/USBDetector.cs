// Stand-in for the USB device enumeration of obbera analysers (SetupAPI, VID 0x128D): no analyser is attached to this
// machine's USB, so the list is empty.
using System.Collections.Generic;

namespace ElnoRex
{
    public class Analyzer
    {
        public ProductID ProductID { get; set; }
        public string SerialNumber { get; set; }
    }

    public static class USBDetector
    {
        public static List<Analyzer> USBAnalyzers()
        {
            return new List<Analyzer>();
        }
    }
}

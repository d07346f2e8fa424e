/*
 * Keeps the boxes in a SortedList keyed by the boxed int CAN ID. Add goes through the typed
 * indexer, so adding an ID that already exists replaces the earlier box instead of throwing.
 */
using System.Collections;

namespace ElnoRex.Obbera350
{
    /// <summary>The boxes of a 350 system, sorted by CAN ID.</summary>
    public class Messboxes : SortedList
    {
        private readonly Obbera350 m_obbera350;

        public Messboxes(Obbera350 obbera350)
        {
            m_obbera350 = obbera350;
        }

        public void Add(int iCanID, DeviceType deviceType, string strSerialNumber, string strDeviceName, int iCodepage, string strFuel)
        {
            this[iCanID] = new Messbox(iCanID, deviceType, strSerialNumber, strDeviceName, iCodepage, strFuel);
        }

        public Messbox this[int iCanID]
        {
            // SortedList returns null for a missing key, and casting that null gives null, so an
            // unknown CAN ID yields null.
            get { return (Messbox)base[iCanID]; }
            set { base[iCanID] = value; }
        }
    }
}

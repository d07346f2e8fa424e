using System.Collections;
using System.Xml;

namespace Obbera.Mobile
{
    /// <summary>Exchanges the synchronisation data with a mobile device.</summary>
    public interface ISynchronizer
    {
        event ProgressEventHandler SynchProgress;

        /// <summary>
        /// Both arguments are ref, so the implementation may replace the caller's document and
        /// table.
        /// </summary>
        void GetSyncData(ref XmlDocument xmlData, ref Hashtable htSignatures);

        void SendSyncData(XmlDocument xmlData, Hashtable htSignatures);
    }
}

using System.Xml;

namespace ElnoRex
{
    /// <summary>
    /// Klasse für xml Fehler in einem obbera Protokoll
    /// </summary>
    public class XmlProtocolException : XmlException
    {
        /// <summary>
        /// Takes only a message, so no line number or position is attached to the error.
        /// </summary>
        public XmlProtocolException(string message)
            : base(message)
        {
        }
    }
}

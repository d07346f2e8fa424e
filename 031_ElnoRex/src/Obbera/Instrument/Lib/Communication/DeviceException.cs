using System;

namespace ElnoRex
{
    /// <summary>
    /// Exception-Klasse für Gerätefehler
    /// </summary>
    public class DeviceException : ApplicationException
    {
        /// <summary>
        /// Can be replaced after construction through the setter, while the message text stays as
        /// passed to the base class.
        /// </summary>
        private DeviceError m_deviceError;
        /// <summary>
        /// Initialisiert die Klasse DeviceException
        /// </summary>
        /// <param name="deviceError">Gerätefehler</param>
        /// <param name="strText">Text</param>
        public DeviceException(DeviceError deviceError, string strText) : base(strText)
        {
            m_deviceError = deviceError;
        }
        /// <summary>
        /// Gerätefehler
        /// </summary>
        public DeviceError DeviceError
        {
            get { return m_deviceError; }
            set { m_deviceError = value; }
        }
    }
}

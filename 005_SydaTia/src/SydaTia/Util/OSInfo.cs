/*
 * Environment.OSVersion is read once, when the object is built, and the name, version parts and
 * service pack come from that snapshot. Is64Bit asks the environment on each call.
 */
using System;

namespace SydaTia
{
    /// <summary>Name and version of the operating system.</summary>
    public class OSInfo
    {
        private readonly OperatingSystem m_os = Environment.OSVersion;

        public string Name
        {
            get { return m_os.VersionString; }
        }

        public string MajorVersion
        {
            get { return m_os.Version.Major.ToString(); }
        }

        public string MinorVersion
        {
            get { return m_os.Version.Minor.ToString(); }
        }

        public string ServicePack
        {
            get { return m_os.ServicePack; }
        }

        public bool Is64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}

namespace ElnoRex.Obbera350_2010
{
    /// <summary>Where a protocol read through Protocols lies: its file position, and the stored box it came from (0: this box).</summary>
    internal class ProtPosInfo
    {
        public FILEPOSINFO FilePos;
        /// <summary>
        /// Zero is reserved: a stored box with serial 0 would read as this box.
        /// </summary>
        public uint uSerialNumberStoredBox;

        public bool IsFromStoredBox
        {
            get { return uSerialNumberStoredBox != 0; }
        }
    }
}

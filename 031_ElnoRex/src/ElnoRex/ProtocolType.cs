namespace ElnoRex
{
    /// <summary>Form of a protocol's data as a driver reads it: the MeasProtocol XML, or comma separated values.</summary>
    public enum ProtocolType
    {
        /// <summary>
        /// Values are explicit; XML is also default(ProtocolType).
        /// </summary>
        XML = 0,
        CSV = 1,
    }
}

namespace SydaTia.Communication
{
    /// <summary>Sends a request to an instrument and returns its answer (null when none came).</summary>
    public interface ITransactor
    {
        /// <summary>Milliseconds to wait for the first byte of an answer.</summary>
        int InitialTimeout { get; set; }

        /// <summary>Milliseconds of silence that end an answer.</summary>
        int ReceiveTimeout { get; set; }

        /// <summary>
        /// Sends the request and returns the whole answer, or null when none came in time.
        /// </summary>
        byte[] Transact(byte[] bytesToSend);
    }
}

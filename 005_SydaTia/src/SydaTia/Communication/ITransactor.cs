namespace SydaTia.Communication
{
    /// <summary>Sends a request to an instrument and returns its answer (null when none came).</summary>
    public interface ITransactor
    {
        byte[] Transact(byte[] bytesToSend);
    }
}

using System;
using System.Runtime.Serialization;
using ElnoRex;

namespace Obbera.Bluetooth
{
    /// <summary>
    /// transfer-object that contains all information, needed
    /// to establish a connection between the client and the
    /// BTManager.
    /// </summary>
    [Serializable, KnownType(typeof(BluetoothInstrument))]
    public class ConnectInfo : ISerializable
    {
        /// <summary>
        /// gets or sets the address of the blutooth instrument.
        /// </summary>
        public string BTAddress { get; set; }

        /// <summary>
        /// gets or sets the guid of the bluetooth service.
        /// </summary>
        public Guid Service { get; set; }

        /// <summary>
        /// gets or sets the friendly name of the radio.
        /// </summary>
        public string RadioName { get; set; }

        /// <summary>
        /// gets or sets the bluetooth instrument.
        /// </summary>
        public BluetoothInstrument BTInstrument { get; set; }

        /// <summary>
        /// gets or sets the creation time of this object,
        /// used to check if the BTManager is able to process the
        /// request.
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectInfo"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="service">The service.</param>
        /// <param name="instrument">The instrument.</param>
        /// <param name="radioName">Name of the radio.</param>
        public ConnectInfo(string address, Guid service,
            BluetoothInstrument instrument, string radioName)
        {
            BTAddress = address;
            Service = service;
            BTInstrument = instrument;
            RadioName = radioName;
            // Stamped at construction and carried through serialization, so the receiver sees the
            // sender's creation time rather than its own.
            CreationTime = DateTime.Now;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectInfo"/> class
        /// using the serialized data.
        /// </summary>
        /// <param name="info">The serialized information.</param>
        /// <param name="ctxt">The serialization context.</param>
        public ConnectInfo(SerializationInfo info, StreamingContext ctxt)
        {
            // Keys must match GetObjectData exactly, including the "Radioname" spelling; a renamed
            // key fails when reading data written by the other side.
            BTAddress = info.GetString("Address");
            Service = (Guid)info.GetValue("Service", typeof(Guid));
            RadioName = info.GetString("Radioname");
            // The instrument is written as a nested object and must itself be serializable;
            // KnownType lets a DataContractSerializer accept it.
            BTInstrument = (BluetoothInstrument)info.GetValue("Instrument", typeof(BluetoothInstrument));
            CreationTime = (DateTime)info.GetValue("CreationTime", typeof(DateTime));
        }

        #region ISerializable Members

        /// <summary>
        /// Gets the object data.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Any key changed here must also change in the deserializing constructor.
            info.AddValue("Address", BTAddress);
            info.AddValue("Service", Service);
            info.AddValue("Radioname", RadioName);
            info.AddValue("Instrument", BTInstrument);
            info.AddValue("CreationTime", CreationTime);
        }

        #endregion
    }
}

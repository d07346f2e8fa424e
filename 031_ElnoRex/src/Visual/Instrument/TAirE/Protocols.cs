/*
 * Keeps a list of Protocol entries for one device, built on ArrayList. Add creates each entry from
 * its values and appends it, and the indexer casts the items back to Protocol.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using DalmeRex;

namespace ElnoRex
{
    public class Protocols : ArrayList
    {
        private Device   m_device;

        public Protocols (Device device)
        {
            m_device = device;
        }

        /// <summary>
        /// Returns the appended instance, so later changes made through it also show in the list.
        /// </summary>
        public Protocol Add (LocationDescr locationDescr,
                             DateTime      timeStart,
                             DateTime      timeEnd,
                             DeviceType    deviceType,
                             int           iCanID,
                             object        id,
                             int           iType,
                             string        strLoggerPgm)
        {
            Protocol protocol = new Protocol(locationDescr, timeStart, timeEnd);
            protocol.DeviceType   = deviceType;
            protocol.CanID        = iCanID;
            protocol.ID           = id;
            protocol.Type         = iType;
            protocol.LoggerPgm    = strLoggerPgm;
            base.Add(protocol);

            return (protocol);
        }

        public new Protocol this[int iIndex]
        {
            // The cast expects a Protocol; an item of another type added through the base
            // Add(object) makes it throw InvalidCastException.
            get { return ((Protocol) base[iIndex]); }
        }
    }
}

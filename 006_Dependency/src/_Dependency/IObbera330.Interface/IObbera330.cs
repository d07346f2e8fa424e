/*
 * Declares what a device object exposes through this interface: a readable and writable array of
 * UserView entries and Password, a lookup of related idents by uint, and a call that clears the
 * Bluetooth connection cache.
 */
using System;
using System.IO.Ports;
using ElnoRex;

namespace ElnoRex.Obbera330General
{
    public interface IObbera330
    {
        // ---------------------------------------------------------------
        // Properties
        // ---------------------------------------------------------------

        UserView[] UserView { get; set; }
        // ---------------------------------------------------------------
        // Methods
        // ---------------------------------------------------------------


        uint[] GetRelatedIdents(uint iIdent);


        String Password { get; set; }

        void ClearBluetoothConnectionCache();

    }
}

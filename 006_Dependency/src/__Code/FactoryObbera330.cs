/*
 * Both overloads return an Obbera330StandIn typed as Obbera330General; the three-argument one
 * forwards with ProtocolLoggerID.Default.
 */
using SydaTia;
using ElnoRex.Obbera330General;

namespace ElnoRex.Obbera330Factory
{
    /// <summary>Creates the driver of the obbera 330/335/340 family for a connection.</summary>
    public static class FactoryObbera330
    {
        public static Obbera330General.Obbera330General CreateInstance(ProgramType programType, Obbera330Connection connection, bool bLogCommunication)
        {
            return CreateInstance(programType, connection, bLogCommunication, ProtocolLoggerID.Default);
        }

        public static Obbera330General.Obbera330General CreateInstance(ProgramType programType, Obbera330Connection connection, bool bLogCommunication, ProtocolLoggerID loggerID)
        {
            // The device type is fixed to Obbera330 for every connection, which enters only as its
            // ToString() text.
            return new Obbera330StandIn(DeviceType.Obbera330, connection.ToString(), bLogCommunication);
        }
    }
}

using DalmeRex;
using SydaTia;

namespace Tests
{
    static class Quiet
    {
        /// <summary>The main window on a data folder that is not new to this machine: the start page asks no welcome
        /// question (its timer would show it during a later test). The 350-2010 stand-in's instruments, which keep what they
        /// are sent for the life of the process, are attached afresh, as at a program start.</summary>
        internal static ComSoft.MainForm MainForm(Database database, ProgramType programType)
        {
            // Cleared before the window is built, so the new window attaches the instruments
            // itself.
            ElnoRex.Obbera350_2010.DriverObbera350_2010.Attached.Clear();
            new Config(database).setValueMachine("UsageCount", "1");
            ElnoRex.InstrumentMemory.ReplaceAll();   // the in-memory instruments as delivered
            return new ComSoft.MainForm(database, programType);
        }
    }
}

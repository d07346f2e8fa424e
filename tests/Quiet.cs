using DalmeRex;
using SydaTia;

namespace Tests
{
    static class Quiet
    {
        /// <summary>The main window on a data folder that is not new to this machine: the start page asks no welcome
        /// question (its timer would show it during a later test).</summary>
        internal static ComSoft.MainForm MainForm(Database database, ProgramType programType)
        {
            new Config(database).setValueMachine("UsageCount", "1");
            ElnoRex.InstrumentMemory.ReplaceAll();   // the in-memory instruments as delivered
            return new ComSoft.MainForm(database, programType);
        }
    }
}

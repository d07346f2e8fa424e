using DalmeRex;
using SydaTia;

namespace Tests
{
    static class Quiet
    {
        /// <summary>The main window on a data folder that is not new to this machine: the start page asks no welcome
        /// question (its timer would show it during a later test). The stand-in instruments are as delivered.</summary>
        internal static ComSoft.MainForm MainForm(Database database, ProgramType programType)
        {
            ElnoRex.InstrumentMemory.ReplaceAll();
            new Config(database).setValueMachine("UsageCount", "1");
            return new ComSoft.MainForm(database, programType);
        }
    }
}

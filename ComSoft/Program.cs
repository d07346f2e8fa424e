using System;
using System.IO;
using System.Windows.Forms;
using DalmeRex;
using SydaTia;

// the tests check rules of internal classes of the parts
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace ComSoft
{
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for dialogs and the clipboard.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The first argument is the data folder; otherwise Obbera/ComSoft under the roaming
            // application data.
            string folder = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obbera", "ComSoft");
            // Ignores case. An unknown name throws before any window opens.
            ProgramType programType = args.Length > 1 ? (ProgramType)Enum.Parse(typeof(ProgramType), args[1], true) : ProgramType.ObberaComSoft;
            // Windows finds a started program (explorer.exe's stand-in) in the program's folder first; Mono searches only PATH
            Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // Must come before any control is created, or the controls keep the classic look.
            Application.EnableVisualStyles();
            // names of one program type share its value: the title shows the one it was started with
            Application.Run(new MainForm(OpenDatabase(folder), programType) { Text = "Obbera " + (args.Length > 1 ? args[1] : nameof(ProgramType.ObberaComSoft)) });
        }

        // opens the database in the data folder; a new folder gets the schema
        public static Database OpenDatabase(string folder)
        {
            // Does nothing when the folder exists.
            Directory.CreateDirectory(folder);
            Database database = new Database();
            database.connectJET(folder);
            return database;
        }
    }
}

using System.IO;

namespace Obbera.UI
{
    /// <summary>File name helpers.</summary>
    public static class TFile
    {
        /// <summary>A file name in the temp folder from the pattern, "#" replaced by the first number whose file does not exist.</summary>
        public static string GetTempFileName(string pattern)
        {
            string folder = Path.GetTempPath();
            // Without "#" the name is returned even when that file exists.
            if (pattern.IndexOf('#') < 0) return Path.Combine(folder, pattern);
            // There is no upper bound: the loop ends at the first number with no file. Nothing is
            // created, so the name is free only when checked.
            for (int i = 1; ; i++)
            {
                // Every "#" takes the number, so "log#.txt" gives log1.txt, log2.txt, ...
                string file = Path.Combine(folder, pattern.Replace("#", i.ToString()));
                if (!File.Exists(file)) return file;
            }
        }

        /// <summary>The file name, or when that file exists the first free "name (n).ext".</summary>
        public static string AddNumberBracketsToFileName(string fileName)
        {
            string folder = Path.GetDirectoryName(fileName) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName);
            string result = fileName;
            // Each try starts from the original name: "a.txt" gives "a (1).txt", then "a (2).txt",
            // never "a (1) (1).txt".
            for (int i = 1; File.Exists(result); i++)
                result = Path.Combine(folder, name + " (" + i + ")" + ext);
            return result;
        }
    }
}

using System;
using System.IO;

namespace CalnoTro
{
    /// <summary>
    /// Appends lines to the saving log (Desktop/BrimeRel/MBOXConverter/SavingLog.txt, the file
    /// that View Report opens) and to the error log beside it.
    /// </summary>
    public static class Log
    {
        static readonly object gate = new object();

        static void Append(string fileName, string line)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "BrimeRel", "MBOXConverter");
            lock (gate)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, fileName), line + Environment.NewLine);
            }
        }

        public static void WriteLog(string line)
        {
            Append("SavingLog.txt", line);
        }

        public static void WriteErrorLog(string line)
        {
            Append("ErrorLog.txt", line);
        }
    }
}

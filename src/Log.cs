/*
 * Appends lines to two text logs in a folder on the Desktop, with one lock making writers take
 * turns.
 */
using System;
using System.IO;

namespace OLMWizardforMac
{
    /// <summary>
    /// Appends to SavingLog.txt, the log that the wizard opens, and to ErrorLog.txt beside it, in
    /// Desktop/BelvoTo/OLMWizard.
    /// </summary>
    public static class Log
    {
        private static readonly object sync = new object();

        public static void WriteLog(string text)
        {
            Append("SavingLog.txt", text);
        }

        public static void WriteErrorLog(string text)
        {
            // The timestamp is joined straight onto the text with no separator, so any space must
            // come from the caller.
            Append("ErrorLog.txt", DateTime.Now + text);
        }

        private static void Append(string name, string text)
        {
            lock (sync)
            {
                // Any error in creating the folder or writing is swallowed, so a failed log write
                // never reaches the caller.
                try
                {
                    string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "BelvoTo", "OLMWizard");
                    Directory.CreateDirectory(path);
                    File.AppendAllText(Path.Combine(path, name), text + Environment.NewLine);
                }
                catch
                {
                }
            }
        }
    }
}

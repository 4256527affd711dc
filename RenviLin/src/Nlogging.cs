using System;
using System.IO;

namespace RenviLin.Nlog
{
    public static class Nlogging
    {
        public static void console(string tag, string text)
        {
            Console.WriteLine("[" + tag + "] " + text);
        }

        /// <summary>
        /// Appends a dated entry with the exception's type, message and stack trace to the file,
        /// making it, and returns the entry; toConsole also writes it to the console.
        /// </summary>
        public static string CreateExceptionString(Exception exception, string file, bool toConsole)
        {
            string entry = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {exception.GetType().FullName}: {exception.Message}{Environment.NewLine}{exception.StackTrace}{Environment.NewLine}";
            File.AppendAllText(file, entry);
            if (toConsole)
            {
                Console.WriteLine(entry);
            }
            return entry;
        }
    }
}

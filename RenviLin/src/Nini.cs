using System.Collections.Generic;
using System.IO;

namespace RenviLin
{
    /// <summary>
    /// The .nini settings format: one key=value pair a line.
    /// </summary>
    public static class Nini
    {
        /// <summary>
        /// Throws FileNotFoundException for a missing file and KeyNotFoundException for a missing
        /// key, so callers give their defaults from the catch.
        /// </summary>
        public static string LoadConfig(string key, string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.StartsWith(key + "="))
                {
                    return line.Substring(key.Length + 1);
                }
            }
            throw new KeyNotFoundException(key + " is not in " + file);
        }

        /// <summary>
        /// Replaces the key's line, or appends one; a missing file is made.
        /// </summary>
        public static void SaveCFG(string key, string value, string file)
        {
            var lines = new List<string>(File.Exists(file) ? File.ReadAllLines(file) : new string[0]);
            int index = lines.FindIndex(line => line.StartsWith(key + "="));
            if (index == -1)
            {
                lines.Add(key + "=" + value);
            }
            else
            {
                lines[index] = key + "=" + value;
            }
            File.WriteAllLines(file, lines);
        }
    }
}

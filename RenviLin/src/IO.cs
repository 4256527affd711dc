/*
 * File utilities that create a Windows .lnk shortcut through the Windows Script Host COM object,
 * move a file with overwrite, and compute a file's SHA-256 as lowercase hex, synchronously or on
 * the thread pool.
 */
using IWshRuntimeLibrary;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace RenviLin
{
    public class IO
    {
        public static void CreateShortcut(string shortcutName, string targetFileLocation, string shortcutPath,
    string Description = "")
        {
            string shortcutLocation = Path.Combine(shortcutPath, shortcutName + ".lnk");
            WshShell shell = new WshShell();
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutLocation);

            shortcut.Description = Description;
            shortcut.TargetPath = targetFileLocation;
            shortcut.Save();
        }

        public static void RenameFile(string CurrentFileLocation, string NewFileLocation)
        {
            if (File.Exists(NewFileLocation))
            {
                // File.Move throws if the target exists, so the target is deleted first. If the
                // move then fails, the old target is already gone.
                File.Delete(NewFileLocation);
            }
            File.Move(CurrentFileLocation, NewFileLocation);
        }

        public static string GetHashSha256(string filename)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                using (FileStream fileStream = File.OpenRead(filename))
                {
                    // The 32-byte digest becomes 64 lowercase hex characters once the dashes are
                    // removed.
                    return BitConverter.ToString(sha256.ComputeHash(fileStream)).Replace("-", string.Empty).ToLowerInvariant();
                }
            }
        }

        public static async Task<string> GetHashSha256Async(string filename)
        {
            // The blocking read and hash run on the thread pool. Exceptions such as a missing file
            // surface when the task is awaited.
            return await Task.Run(()=> GetHashSha256(filename));
        }
    }
}

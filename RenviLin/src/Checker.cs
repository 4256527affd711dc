/*
 * Static, stateless helpers that ensure a file or directory exists, probe connectivity with a
 * single ping, reset file attributes in a folder and format byte counts as readable sizes.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace RenviLin
{
    public class Checker
    {
        public static string CheckFile(string dir)
        {
            if (!File.Exists(dir))
            {
                // The returned stream is disposed at once so the new empty file isn't left open.
                // The path is returned for inline use.
                File.Create(dir).Dispose();
            }
            return dir;
        }
        
        public static string CheckDir(string dir)
        {
            if (!Directory.Exists(dir))
            {
                _ = Directory.CreateDirectory(dir);
            }
            return dir;
        }

        public static bool CheckInternet(string host = "1.1.1.1")
        {
            try
            {
                using (Ping myPing = new Ping())
                {
                    byte[] buffer = new byte[32];
                    int timeout = 1000;
                    PingOptions pingOptions = new PingOptions();
                    // One ICMP echo with a 32-byte payload and a one-second timeout. Any
                    // exception, such as an unresolvable host, yields false.
                    PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
                    return reply.Status == IPStatus.Success;
                }
            }
            catch
            {
                return false;
            }
        }

        public static void SetMapFilesAttributes(string path)
        {
            try
            {
                // Only top-level files are visited, not subdirectories. The first failure ends the
                // loop silently.
                foreach (var file in Directory.GetFiles(path))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
            }
            catch (Exception) { }
        }

        public static string CalcMemoryMensurableUnit(double bytes)
        {
            double kb = bytes / 1024;
            double mb = kb / 1024;
            double gb = mb / 1024;
            double tb = gb / 1024;

            // The checks use a strict ">", so exactly 1024 bytes gives kb = 1 and prints "1024B".
            // 1536 bytes gives kb = 1.5 and prints "1.5KB".
            string result =
                tb > 1 ? $"{tb:0.##}TB" :
                gb > 1 ? $"{gb:0.##}GB" :
                mb > 1 ? $"{mb:0.##}MB" :
                kb > 1 ? $"{kb:0.##}KB" :
                $"{bytes:0.##}B";

            // The number is formatted with the current culture, and any "/" in the result becomes
            // ".".
            return result.Replace("/",".");
        }

        // Unliable
        [Obsolete("Unreliable Consider using CheckInternet()")]
        public static bool CheckInternetV1()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}

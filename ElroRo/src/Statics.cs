/*
 * Gives static access to launcher settings stored in Settings.nini next to the executable, read
 * and written by key through Nini. Each numeric getter parses the stored value and falls back to a
 * default when loading or parsing throws. The setters ignore any failure, so a failed save leaves
 * the old value in place without notice.
 */
using System;
using System.IO;
using RenviLin;

namespace ElroRo
{
    public class Statics
    {

        public static bool GetSideLoadStatus 
        {
            get
            {
                // A missing settings file means sideloading is off.
                if (!File.Exists(SettingsFile))
                {
                    return false;
                }

                return Nstring.ToNonNullBoolean(Nini.LoadConfig("SideLoad", SettingsFile));
            }
        }

        /// <summary>
        /// Returns 10 when reading or parsing MaxDownload throws. The value is written through the
        /// separate write-only SetMaxDownload, since this property has no setter.
        /// </summary>
        public static int GetMaxDownload
        {
            get
            {
                try
                {
                    return Nstring.ToInt32(Nini.LoadConfig("MaxDownload", SettingsFile));
                }
                catch
                {
                    return 10;
                }
            }
        }

        public static int SetMaxDownload
        {
            set
            {
                try
                {
                    Nini.SaveCFG("MaxDownload", value.ToString(), SettingsFile);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Returns 1 when reading or parsing DownloadChunk throws.
        /// </summary>
        public static int DownloadChunk
        {
            get
            {
                try
                {
                    return Nstring.ToInt32(Nini.LoadConfig("DownloadChunk", SettingsFile));
                }
                catch
                {
                    return 1;
                }

            }

            set
            {
                try
                {
                    Nini.SaveCFG("DownloadChunk", value.ToString(), SettingsFile);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Returns 1000 when reading or parsing TimeOut throws.
        /// </summary>
        public static int TimeOut
        {
            get
            {
                try
                {
                    return Nstring.ToInt32(Nini.LoadConfig("TimeOut", SettingsFile));
                }
                catch
                {
                    return 1000;
                }
            }
            set
            {
                try
                {
                    Nini.SaveCFG("TimeOut", value.ToString(), SettingsFile);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Public and writable: changing it redirects every getter and setter in this class. It is
        /// built from the application base directory, so it does not depend on the working
        /// directory.
        /// </summary>
        public static string SettingsFile = AppDomain.CurrentDomain.BaseDirectory + "\\Settings.nini";

        public static string LogsFile = NLocations.GaltarelStoreLogs + "\\Launcher.logs";
    }
}

using System;
using System.IO;

namespace RenviLin
{
    /// <summary>
    /// The launcher's folders. The store's folders sit in the launcher's own folder and are made
    /// when they are read, because their callers write into them straight away.
    /// </summary>
    public static class NLocations
    {
        public static string GaltarelFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Galtarel");

        public static string GaltarelStorefolder => AppDomain.CurrentDomain.BaseDirectory;

        public static string GaltarelStoreApps => Checker.CheckDir(Path.Combine(GaltarelStorefolder, "Apps"));

        public static string GaltarelStoreTempFolder => Checker.CheckDir(Path.Combine(GaltarelStorefolder, "Temp"));

        public static string GaltarelStoreIconsFolder => Checker.CheckDir(Path.Combine(GaltarelStorefolder, "Icons"));

        public static string GaltarelStoreReceipt => Checker.CheckDir(Path.Combine(GaltarelStorefolder, "Receipts"));

        public static string GaltarelStoreLogs => Checker.CheckDir(Path.Combine(GaltarelStorefolder, "Logs"));
    }
}

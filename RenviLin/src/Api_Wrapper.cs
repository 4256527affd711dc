using System.Collections.Generic;

namespace RenviLin.Api_Wrapper
{
    /// <summary>
    /// One app of the store, as meta/Update lists it. Icon and InstallerUrl are paths under the
    /// server's base URL.
    /// </summary>
    public class App
    {
        public string Name { get; set; }
        public string RetailName { get; set; }
        public string Desc { get; set; }
        public string RetailVersion { get; set; }
        public string Icon { get; set; }
        public string IconVersion { get; set; }
        public string ExeName { get; set; }
        public string ExeVersion { get; set; }
        public string Hash { get; set; }
        public string InstallerUrl { get; set; }
    }

    public class UpdateJson
    {
        public List<App> Apps { get; set; } = new List<App>();
    }

    public static class Api_Statics
    {
        /// <summary>
        /// The last meta/Update fetched by FetchAppInfo.
        /// </summary>
        public static UpdateJson updateJsons = new UpdateJson();

        public static List<App> AppsList => updateJsons.Apps;
    }

    /// <summary>
    /// What an app card's button does.
    /// </summary>
    public enum State
    {
        Download,
        Open,
        Update,
        Install,
        Buy,
        Installed,
        Downloading
    }
}

/*
 * Sends requests to a remote server whose base URL comes from the FENRELIN_SERVER environment
 * variable, with a fallback. FetchAppInfo downloads update metadata into the shared static
 * Api_Statics.updateJsons. GetFatchAppData then looks an app up by name in Api_Statics.AppsList,
 * so callers fetch first and look up second. Telegram and CheckForUpdates are async void and
 * swallow their exceptions, so callers can neither await them nor see them fail.
 */
using Newtonsoft.Json;
using RenviLin.Api_Wrapper;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace RenviLin
{
    public class Api_Calls
    {
        /// <summary>
        /// Read once when the type initializes. Paths are appended directly, so a value set in the
        /// environment must end with "/".
        /// </summary>
        protected static readonly string BaseUrl = Environment.GetEnvironmentVariable("FENRELIN_SERVER") ?? "https://api.example/";

        public static async void Telegram(string text)
        {
            try
            {
                // Escaping stops spaces, "&" or "=" in the text from breaking the query string.
                await GaltarelHttp.GetHtmlAsync(BaseUrl + "Telegram.php?text=" + Uri.EscapeDataString(text));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns (true, the listed ExeVersion) once the update metadata is fetched and lists
        /// AppName, otherwise (false, "").
        /// </summary>
        public static async Task<(bool, string)> CheckIfAppIsUptoDate(string AppName)
        {
            if (await FetchAppInfo())
            {
                App app = GetFatchAppData(AppName);
                return app != null ? (true, app.ExeVersion) : (false, "");
            }
            else
            {
                return (false, "");
            }
        }

        public static async void CheckForUpdates(string AppName,string AppVersion)
        {
            try
            {
                if (await FetchAppInfo())
                {
                    App app = GetFatchAppData(AppName);
                    // Versions are compared as exact strings, so "1.2" and "1.2.0" count as
                    // different and the dialog is shown.
                    if (!(app.ExeVersion == AppVersion))
                    {
                        MessageBox.Show("Please Launch the ElroRo To Update Your App", AppName + " IS OUTDATED",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
            catch
            {
                return;
            }
        }

        public static async Task<bool> FetchAppInfo()
        {
            // A failed request or a null response returns false and leaves the previous
            // Api_Statics.updateJsons unchanged.
            string responce;
            try
            {
                // Only HttpRequestException is caught here. Other request errors and JSON
                // deserialization errors propagate to the caller.
                responce = await GaltarelHttp.GetHtmlAsync(BaseUrl + "meta/Update");
            }
            catch (System.Net.Http.HttpRequestException)
            {
                responce = null;
            }
            if (responce != null)
            {
                Api_Statics.updateJsons = JsonConvert.DeserializeObject<UpdateJson>(responce);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Linear scan with case-sensitive equality. The first match wins, and null is returned
        /// when no item matches.
        /// </summary>
        public static App GetFatchAppData(string AppName)
        {
            foreach (App appitm in Api_Statics.AppsList)
            {
                if (appitm.Name == AppName)
                {
                    return appitm;
                }
            }
            return null;
        }
    }
}

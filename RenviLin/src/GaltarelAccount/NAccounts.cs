/*
 * Signs in by posting the username and password as a form to Account/Login.php under BaseUrl and
 * reads the JSON reply into an NSession. It writes that session to Session.json in GaltarelFolder,
 * where GetSesh reads it back on a later start and Logout deletes it. No server call is made
 * except by LoginAsync.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace RenviLin.GaltarelAccount
{
    public class GaltarelApp
    {
        public string Appname { get; set; }
        public bool IsLicenced { get; set; }
        public bool IsPaid { get; set; }
    }

    public class NSession
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsActive { get; set; }
        public List<GaltarelApp> GaltarelApps { get; set; }
    }

    /// <summary>
    /// Signs in at the server and keeps the signed-in account in GaltarelFolder, where GetSesh
    /// finds it for the next start.
    /// </summary>
    public class NAccounts : Api_Calls
    {
        /// <summary>
        /// The path is computed on every read, from GaltarelFolder.
        /// </summary>
        private static string SessionFile => Path.Combine(NLocations.GaltarelFolder, "Session.json");

        /// <summary>
        /// (null, false) when the server answers "Error" or the request fails.
        /// </summary>
        public static async Task<(NSession sesh, bool isSuccess)> LoginAsync(string username, string password)
        {
            // A null argument is sent as an empty field.
            var form = new Dictionary<string, string>
            {
                { "username", username ?? "" },
                { "password", password ?? "" }
            };
            try
            {
                var response = await GaltarelHttp.httpClient.PostAsync(BaseUrl + "Account/Login.php", new FormUrlEncodedContent(form));
                string body = await response.Content.ReadAsStringAsync();
                // The server reports rejected credentials with the literal body "Error", which can
                // come with a success status, so both checks are needed.
                if (!response.IsSuccessStatusCode || body == "Error")
                {
                    return (null, false);
                }

                var sesh = JsonConvert.DeserializeObject<NSession>(body);
                // Makes GaltarelFolder if it is missing, since File.WriteAllText does not create
                // folders.
                Checker.CheckDir(NLocations.GaltarelFolder);
                // The parsed object is serialized again rather than saving the raw body, so only
                // NSession's properties reach the file.
                File.WriteAllText(SessionFile, JsonConvert.SerializeObject(sesh));
                return (sesh, true);
            }
            catch (HttpRequestException)
            {
                return (null, false);
            }
        }

        public static (NSession sesh, bool IsAccountSessionAvailable) GetSesh()
        {
            if (!File.Exists(SessionFile))
            {
                return (null, false);
            }
            // True means only that the file exists; the stored session is not checked against the
            // server.
            return (JsonConvert.DeserializeObject<NSession>(File.ReadAllText(SessionFile)), true);
        }

        /// <summary>
        /// Deletes the stored account; false when there was none.
        /// </summary>
        public static bool Logout()
        {
            if (!File.Exists(SessionFile))
            {
                return false;
            }
            File.Delete(SessionFile);
            return true;
        }
    }
}

/*
 * Holds the server helpers. FetchAppInfo loads meta/Update into Api_Statics, and GetImage supplies
 * a local icon path for each app. Icons are cached in the icons folder under their server file
 * name, with the app's icon version stored in the file's title tag through TagLib. GetImage reuses
 * a file whose tag equals app.IconVersion, and otherwise downloads the icon and writes the tag.
 */
using RenviLin;
using RenviLin.Api_Wrapper;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace ElroRo.Wrapper
{
    public static class GaltarelApi
    {

        /// <summary>
        /// The FENRELIN_SERVER environment variable overrides the server root. Paths such as
        /// "meta/Update" are appended directly, so the value needs a trailing slash.
        /// </summary>
        public static string BaseUrl = Environment.GetEnvironmentVariable("FENRELIN_SERVER") ?? "https://fenrelin.example/";

        /// <summary>
        /// Returns false only for a null response; a response that is not valid JSON makes
        /// DeserializeObject throw to the caller.
        /// </summary>
        public static async Task<bool> FetchAppInfo()
        {
            var updatejson = await GaltarelHttp.GetHtmlAsync(BaseUrl + "meta/Update");


            if (updatejson != null)
            {
                Api_Statics.updateJsons = JsonConvert.DeserializeObject<UpdateJson>(updatejson);
                return true;
            }
            return false;
        }

        public static async Task<(bool, string)> GetImage(App app)
        {
            var FinalPath = Path.Combine(NLocations.GaltarelStoreIconsFolder, Path.GetFileName(app.Icon));

            // If the cached file is missing or tagged with another version, the icon is downloaded
            // again.
            if (GetIconVersion(FinalPath) == app.IconVersion)
            {
                return (true, FinalPath);
            }
            
            return await DownloadImage(app, FinalPath);
        }

        /// <summary>
        /// Overwrites FinalPath with the downloaded bytes and tags it with app.IconVersion. Any
        /// exception from the download or from TagLib returns (false, "").
        /// </summary>
        public static async Task<(bool, string)> DownloadImage(App app, string FinalPath)
        {
            Console.WriteLine("DownloadImage : Downloading images");
            var url = BaseUrl + app.Icon;
            try
            {
                using (var client = new WebClient())
                {
                    var bytes = await  client.DownloadDataTaskAsync(url);

                    if (bytes != null && bytes.Length > 0)
                    {
                        // Writes the bytes to a file
                        BinaryWriter Writer = new BinaryWriter(new FileStream(FinalPath, FileMode.Create));
                        Writer.Write(bytes);
                        Writer.Close();
                    }
                }

                SetIconVersion(app.IconVersion, FinalPath);

                return (true, FinalPath);


            }
            catch
            {
                return (false, "");
            }

        }

        private static void SetIconVersion(string version, string path)
        {
            // Stores the version in the image's title metadata and saves it back to the same file.
            using (var file = TagLib.File.Create(path))
            {
                file.Tag.Title = version;
                file.Save();
            }
        }

        public static string GetIconVersion(string path)
        {
            string result = "";

            
            // A file that does not exist reads as "" without opening anything.
            if (File.Exists(path))
            {
               using (var file = TagLib.File.Create(path))
                {
                    result = file.Tag.Title;
                }
            }


            return result;
        }

    }
}

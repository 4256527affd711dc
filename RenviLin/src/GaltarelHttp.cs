/*
 * Fetches web pages as strings and saves remote images to files. Page text comes either from the
 * shared static HttpClient with an async GET or from a synchronous HttpWebRequest sent as POST.
 * Images are read fully into memory before being written out, so file writes start only after the
 * whole download has finished.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace RenviLin
{
    public class GaltarelHttp
    {
        //makes possible pooling connections
        public static readonly HttpClient httpClient = new HttpClient();


        /// <summary>
        /// Because the error flag is true, any call to CrawlAsync fails at compile time rather than
        /// giving a warning.
        /// </summary>
        [Obsolete("Replaced with GetHtmlAsync", true)]
        public static async Task<string> CrawlAsync(string url)
        {
            string html = await httpClient.GetStringAsync(url); // async operation

            Console.WriteLine("returning html");
            return html;
        }

        public static async Task<string> GetHtmlAsync(string url)
        {
            return await httpClient.GetStringAsync(url);
        }


        public static string GetHtml(string url)
        {
            var _Request = (HttpWebRequest)WebRequest.Create(url);
            // Unlike GetHtmlAsync, this sends a POST with no request body and an empty user agent,
            // so the server may answer differently than to a GET.
            _Request.Method = "POST";
            _Request.UserAgent = "";

            var _Response = (HttpWebResponse)_Request.GetResponse();

            using (StreamReader sr = new StreamReader(_Response.GetResponseStream()))
            {
                return sr.ReadToEnd();
            }
        }


        public string ImageDownload(string imageUrl, string saveLocation)
        {
            FileStream _FileStream;
            BinaryWriter _BinaryWriter;

            var _WebResponse = ((HttpWebRequest)WebRequest.Create(imageUrl)).GetResponse();
            Stream _WebStream = _WebResponse.GetResponseStream();
            string _Filename = Path.GetFileName(imageUrl.Split('?', '#')[0]);

            byte[] imageBytes;

            using (MemoryStream _MemoryStream = new MemoryStream())
            {
                // The whole response is buffered in memory, so large images cost their full size
                // in RAM.
                _WebStream.CopyTo(_MemoryStream);
                imageBytes = _MemoryStream.ToArray();
            }

            _WebStream.Close();
            _WebResponse.Close();

            var filepath = Path.Combine(saveLocation, _Filename);

            // FileMode.Create overwrites any existing file with the same name in saveLocation.
            _FileStream = new FileStream(filepath, FileMode.Create);
            _BinaryWriter = new BinaryWriter(_FileStream);
            _BinaryWriter.Write(imageBytes);
            _FileStream.Close();
            _BinaryWriter.Close();

            return filepath;
        }

        /// <summary>
        /// 입력 받은 경로에 이미지를 저장하는 함수입니다.
        /// </summary>
        /// <param name="Url">이미지를 가져올 Url 경로</param>
        /// <param name="SavePath">이미지를 저장할 경로</param>
        public static async Task DownloadImage(string Url, string SavePath)
        {
            using (var webClient = new WebClient())
            {
                // download image data
                byte[] ImageByteData = await webClient.DownloadDataTaskAsync(Url);
                // An empty download returns before the file is opened, so an existing file at
                // SavePath is left untouched.
                if (ImageByteData == null || ImageByteData.Length == 0)
                {
                    return;
                }

                // create image file
                BinaryWriter writer = new BinaryWriter(new FileStream(SavePath, FileMode.Create));

                // write image data
                writer.Write(ImageByteData);
                writer.Close();
            }
        }

       
    }
}

/*
 * Fetches the user's latest invoice and saves it as a JPEG in the receipts folder, then opens that
 * folder. Both requests send the session username and password as form fields. SaveInvoice(Root)
 * draws the invoice with the NML renderer, using the InvoiceCss resource for styling.
 * SaveInvoice(Root, string) fills a server HTML template with invoice fields, renders it in a
 * headless browser through PuppeteerSharp, and layers the screenshot over a background image.
 */
using RenviLin;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using Point = System.Drawing.Point;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using PuppeteerSharp;
using System.Drawing.Imaging;
using GaltarelRendering;
using GaltarelRendering.Modifier;
using System.Text;
using GaltarelRendering.Nml;
using static GaltarelRendering.Modifier.NImage;
using System.Resources;
using ElroRo.Properties;
using System.Windows.Forms;

namespace ElroRo.Wrapper
{
    public static class GaltarelPay
    {

        /// <summary>
        /// Shared between calls: each SaveInvoice(Root) replaces its Css and parses new markup into
        /// it, so two renders must not overlap.
        /// </summary>
        public static NMLData DATA = new NMLData();

        public static WebBrowser webBrowser = new WebBrowser();


        public static async Task<(Root, bool)> GetLatestInvoiceAsync(Root billdetails)
        {
            return await FetchLatestInvoice(billdetails);
        }

        /// <summary>
        /// Returns (null, false) only when the body is exactly "Error"; any other body is parsed as
        /// a Root. The billdetails argument is only replaced locally and never read.
        /// </summary>
        private static async Task<(Root, bool)> FetchLatestInvoice(Root billdetails)
        {
            var dic = new Dictionary<string, string>
        {
            { "username", NAcSession.session.Username??"" },
            { "password", NAcSession.session.Password??"" }
        };

            var response_invoice = await GaltarelHttp.httpClient.PostAsync(GaltarelApi.BaseUrl + "Payment/GetLatestBill_V2.php", new FormUrlEncodedContent(dic));
            string responseString_invoice = await response_invoice.Content.ReadAsStringAsync();

            if (responseString_invoice != "Error")
            {
                billdetails = JsonConvert.DeserializeObject<Root>(responseString_invoice);
                return (billdetails, true);
            }
            return (null, false);

        }

        public static void SaveInvoice(Root billdetails)
        {
            string render = GetRenderString(billdetails);

            // Named after the invoice number, so saving the same invoice again overwrites the
            // earlier file.
            var SavePath = $"{NLocations.GaltarelStoreReceipt}/{billdetails.InvoiceNumber}.jpg";

            NMLPhaser2 p = new NMLPhaser2();
            DATA.Css = DATA.Parser.Parse(Properties.Resources.InvoiceCss);
            p.StringReader(render, DATA);
            // The canvas takes its background colour, height and width from the parsed base style,
            // so the CSS resource fixes the image size.
            NRender.Render(DATA, CreateImage(NColor.HexToColor(DATA.BaseData.BaseCss.Style.BackgroundColor, 255), NCss.IntCleaner(DATA.BaseData.BaseCss.Style.Height), NCss.IntCleaner(DATA.BaseData.BaseCss.Style.Width))).Save(SavePath, ImageFormat.Jpeg);
            System.Diagnostics.Process.Start(NLocations.GaltarelStoreReceipt);

        }

        private static string GetRenderString(Root billdetails)
        {
            NML_String nML_String = new NML_String();
            // Image paths use the current working directory, not the install folder, so launching
            // from elsewhere changes which files are found.
            nML_String.DRAWIMG($@"{Directory.GetCurrentDirectory()}\Resources\Cross.png", 31);
            nML_String.DRAWBOX(1);
            nML_String.DRAWBOX(2);
            nML_String.DRAWTXT("FENRELIN", 3);
            nML_String.DRAWTXT($"INVOICE NUMBER {billdetails.InvoiceNumber}", 4);
            nML_String.DRAWTXT($"{billdetails.Date}", 5);
            nML_String.DRAWTXT("OVERVIEW", 6);
            nML_String.DRAWTXT("Dear User Your Payment Has Been Confirmed", 7);
            nML_String.DRAWTXT("SERVICES", 8);
            nML_String.DRAWTXT("Telvovex 3", 9);
            // Label and value pairs are emitted value first with the lower number; for example Ref
            // is 18 and its "REF" label is 19.
            nML_String.DRAWTXT(billdetails.Amount, 10);
            nML_String.DRAWTXT("Basic Package - 3x Account", 11);
            nML_String.DRAWTXT("VibeCheck 3.1", 12);
            nML_String.DRAWTXT("Free Version", 13);
            nML_String.DRAWTXT("Free", 14);
            nML_String.DRAWTXT("PAID", 15);
            nML_String.DRAWTXT(billdetails.Amount, 16);
            nML_String.DRAWTXT("Amount", 17);
            nML_String.DRAWTXT(billdetails.Ref, 18);
            nML_String.DRAWTXT("REF", 19);
            nML_String.DRAWTXT(billdetails.Method, 20);
            nML_String.DRAWTXT("PAYMENT METHOD", 21);
            nML_String.DRAWTXT("PAYABLE TO", 22);
            nML_String.DRAWTXT("FenreLin                BML: 0000000000000", 23);
            nML_String.DRAWTXT("USER", 24);
            nML_String.DRAWTXT($"{NAcSession.session.Username}                                 TIN: {billdetails.Tin}", 25);
            nML_String.DRAWBOX(26);
            nML_String.DRAWTXT("TOTAL", 27);
            nML_String.DRAWTXT(billdetails.Total, 28);
            nML_String.DRAWIMG($@"{Directory.GetCurrentDirectory()}\Resources\galtarel.png", 29);
            nML_String.DRAWIMG($@"{Directory.GetCurrentDirectory()}\Resources\galtarel.png", 30);
            return nML_String.String;
        }
        /// <summary>
        /// Sends the same request as FetchLatestInvoice to the render endpoint. It returns the body
        /// as the HTML template, or "" when the body is exactly "Error".
        /// </summary>
        public static async Task<string> GetInvoiceHTML()
        {
            var dic = new Dictionary<string, string>
        {
            { "username", NAcSession.session.Username??"" },
            { "password", NAcSession.session.Password??"" }
        };

            var response_invoice = await GaltarelHttp.httpClient.PostAsync(GaltarelApi.BaseUrl + "Payment/GetLatestBill2Render.php", new FormUrlEncodedContent(dic));
            string responseString_invoice = await response_invoice.Content.ReadAsStringAsync();

            if (responseString_invoice != "Error")
            {
                return responseString_invoice;
            }
            return "";

        }

        /// <summary>
        /// The template marks fields as [a] to [j]. For example, [a] and [c] both become the
        /// invoice number, while [b] and [d] become image paths under the current directory.
        /// </summary>
        public static async Task SaveInvoice(Root billdetails, string source)
        {
            var SavePath = $"{NLocations.GaltarelStoreReceipt}/{billdetails.InvoiceNumber}.jpeg";

            var html = DoTemplate(new { a = billdetails.InvoiceNumber, b = $@"{Directory.GetCurrentDirectory()}\Resources\galtarel.png", d = $@"{Directory.GetCurrentDirectory()}\Resources\Cross.png", c = billdetails.InvoiceNumber, e = billdetails.Date, f = billdetails.Ref, g = billdetails.Method, h = NAcSession.session.Username, i = billdetails.Tin, j = billdetails.Total }, source);
            Bitmap screenshot;

            // The browser profile lives in the store temp folder.
            string[] Args = new string[] { 
                "--hide-scrollbars",
                "--no-first-run",
                "--disable-translate",
                "--disable-extensions ",
                "--disable-background-networking",
                "--safebrowsing-disable-auto-update",
                "--no-sandbox",
                "--disable-notifications",
                "--disable-logging",
                "--user-data-dir=" + NLocations.GaltarelStoreTempFolder

            };

            // Uses the browser executable inside the store apps folder. The screenshot is captured
            // before the browser and page are disposed at the end of the block.
            using (var browser = await Puppeteer.LaunchAsync(new LaunchOptions { Args = Args , DefaultViewport = null, ExecutablePath = Path.Combine(NLocations.GaltarelStoreApps, "Telvovex Juice", "chrome.exe"), Headless = true}))
            using (var page = await browser.NewPageAsync())
            {
                // Renders the page in a 1414 by 2000 viewport.
                await page.SetViewportAsync(new ViewPortOptions
                {
                    Height = 2000,
                    Width = 1414
                });

                await page.SetContentAsync(html);
                // With the background omitted, the page's blank areas come out transparent in the
                // PNG.
                var opts = new ScreenshotOptions() { OmitBackground = true, Type = ScreenshotType.Png};
                screenshot = (Bitmap)System.Drawing.Image.FromStream(await page.ScreenshotStreamAsync(opts));
            }

            var codecInfo = Base.GetEncoder(ImageFormat.Jpeg);
            var encoder = System.Drawing.Imaging.Encoder.Quality;
            var encoderParameters = new EncoderParameters(1);
            // JPEG quality 50.
            var encoderParameter = new EncoderParameter(encoder, 50L);
            encoderParameters.Param[0] = encoderParameter;

            // Get the Bitmap, and draw on graphics
            var newBitmapWithCorrectSize = Base.CreateBitmap(System.Drawing.Color.Transparent, 2000, 1414);
            using (var g = Graphics.FromImage(newBitmapWithCorrectSize))
            {
                // BG.jpg is drawn first and the screenshot over it at the origin, so the
                // screenshot's transparent areas show the background.
                g.DrawImage(System.Drawing.Image.FromFile(Path.Combine(NLocations.GaltarelStorefolder, "Resources", "BG.jpg")), new Point(0, 0));
                g.DrawImage(screenshot, new Point(0, 0));
            }

            // Saved with a .jpeg extension, unlike the .jpg of the NML path, so the two methods do
            // not overwrite each other's file.
            newBitmapWithCorrectSize.Save(SavePath, codecInfo, encoderParameters);
            screenshot.Dispose();
            newBitmapWithCorrectSize.Dispose();
            System.Diagnostics.Process.Start(NLocations.GaltarelStoreReceipt);
        }

        /// <summary>
        /// Replaces each [Name] token with the value of the object's property of that name.
        /// Non-string and null values become empty, and tokens with no matching property stay in
        /// the text. With a = "17", "No [a]" becomes "No 17".
        /// </summary>
        private static string DoTemplate(object values, string html)
        {
            string temp = html;
            foreach (var p in values.GetType().GetProperties())
            {
                temp = temp.Replace(@"[" + p.Name + "]", p.GetValue(values, null) as string ?? string.Empty);
            }
                
                

            return temp;
        }

        /// <summary>
        /// Holds the invoice fields under the server's JSON names. All of them are strings, Amount
        /// and Total included, and they go into the output text as received.
        /// </summary>
        public class Root
        {
            [JsonProperty("invoice_number")]
            public string InvoiceNumber { get; set; }

            [JsonProperty("date")]
            public string Date { get; set; }

            [JsonProperty("amount")]
            public string Amount { get; set; }

            [JsonProperty("ref")]
            public string Ref { get; set; }

            [JsonProperty("method")]
            public string Method { get; set; }

            [JsonProperty("total")]
            public string Total { get; set; }

            [JsonProperty("tin")]
            public string Tin { get; set; }
        }





    }
}

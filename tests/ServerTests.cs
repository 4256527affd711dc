/*
 * Exercises the account, store, download, invoice, messaging and HTTP helpers against the stub
 * server at GaltarelApi.BaseUrl. Each account test signs in a freshly generated user, whose first
 * sign-in succeeds unpaid. The test then marks that user paid through the stub's activate
 * endpoint. The tests share static state: NAcSession.session, Api_Statics.AppsList and, for a
 * while, a private base URL swapped by reflection. For that reason the account tests sign out at
 * the end and the URL swap is undone in finally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ElroRo.Windows;
using ElroRo.Wrapper;
using RenviLin;
using RenviLin.Api_Wrapper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The calls that talk to the server, against the stand-in that test.sh starts and names in
    /// FENRELIN_SERVER.
    /// </summary>
    public class ServerTests
    {
        /// <summary>
        /// Eight hex characters of a new GUID give each test an account the stub has not seen.
        /// </summary>
        private static string NewUser() => "user-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Records a payment of the given amount and method for the user through the stub, which
        /// answers the literal "ok".
        /// </summary>
        private static async Task Activate(string username, string amount, string method)
        {
            var form = new Dictionary<string, string> { { "username", username }, { "amount", amount }, { "method", method } };
            var response = await GaltarelHttp.httpClient.PostAsync(GaltarelApi.BaseUrl + "stub/activate", new FormUrlEncodedContent(form));
            Assert.Equal("ok", await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Loads the app catalogue into Api_Statics.AppsList and returns its first entry, the same
        /// instance the list holds.
        /// </summary>
        private static async Task<App> FirstApp()
        {
            Assert.True(await GaltarelApi.FetchAppInfo());
            return Api_Statics.AppsList[0];
        }

        [Fact]
        public async Task Account_SignsInUnpaid_AutoLogsIn_AndSignsOut()
        {
            string user = NewUser();
            // A username the stub has not seen signs in successfully but unpaid, and no app in its
            // session is licensed.
            Assert.True(await NAcSession.TryLogin(user, "secret"));
            Assert.False(NAcSession.IsPaid);
            Assert.Equal("Inactive Account", NAcSession.GetPaidStatus());
            Assert.All(NAcSession.session.GaltarelApps, app => Assert.False(app.IsLicenced));

            // A wrong password fails and clears the session; an empty username fails too.
            Assert.False(await NAcSession.TryLogin(user, "wrong"));
            Assert.Null(NAcSession.session);
            Assert.False(await NAcSession.TryLogin("", "secret"));

            // Auto-login still restores the earlier successful user, so the failed attempts left
            // the remembered credentials in place, while signing out removes them.
            Assert.True(await NAcSession.TryAutoLogin());
            Assert.Equal(user, NAcSession.session.Username);

            Assert.True(NAcSession.LogoutSession());
            Assert.False(await NAcSession.TryAutoLogin());
        }

        [Fact]
        public async Task Account_IsActiveWithEveryAppLicensedAfterPaying()
        {
            string user = NewUser();
            Assert.True(await NAcSession.TryLogin(user, "secret"));
            await Activate(user, "300", "Card");

            // The paid state is read at sign-in, so the user signs in again after the stub records
            // the payment.
            Assert.True(await NAcSession.TryLogin(user, "secret"));
            Assert.True(NAcSession.IsPaid);
            Assert.Equal("Active Account", NAcSession.GetPaidStatus());
            // Paying licenses every app in the session, not just one.
            Assert.True(NAcSession.session.GaltarelApps.Count >= 2);
            Assert.All(NAcSession.session.GaltarelApps, app => Assert.True(app.IsLicenced && app.IsPaid));
            NAcSession.LogoutSession();
        }

        [Fact]
        public async Task Store_ListsTheApps_AndTellsWhetherOneIsUpToDate()
        {
            App first = await FirstApp();
            Assert.True(Api_Statics.AppsList.Count >= 2);
            // Lookup by name returns the very instance held in AppsList, and null for an unknown
            // name.
            Assert.Same(first, Api_Calls.GetFatchAppData(first.Name));
            Assert.Null(Api_Calls.GetFatchAppData("NoSuchApp"));

            // A known app reports up to date together with its ExeVersion; an unknown one gives
            // false and an empty version.
            Assert.Equal((true, first.ExeVersion), await Api_Calls.CheckIfAppIsUptoDate(first.Name));
            Assert.Equal((false, ""), await Api_Calls.CheckIfAppIsUptoDate("NoSuchApp"));

            // A server that answers 404 for the metadata.
            FieldInfo baseUrl = typeof(Api_Calls).GetField("BaseUrl", BindingFlags.NonPublic | BindingFlags.Static);
            object served = baseUrl.GetValue(null);
            // Appending none/ sends the metadata request to a path the stub does not serve. The
            // original value is put back in finally because the field is static and other tests
            // read it.
            baseUrl.SetValue(null, served + "none/");
            try
            {
                Assert.Equal((false, ""), await Api_Calls.CheckIfAppIsUptoDate(first.Name));
            }
            finally
            {
                baseUrl.SetValue(null, served);
            }
        }

        [Fact]
        public async Task GetImage_CachesTheIconByItsVersion()
        {
            App app = await FirstApp();
            // The cache file is named after the last segment of the icon URL and is deleted first,
            // so the next call has to download it.
            string icon = Path.Combine(NLocations.GaltarelStoreIconsFolder, Path.GetFileName(app.Icon));
            File.Delete(icon);

            Assert.Equal((true, icon), await GaltarelApi.GetImage(app));
            // The cached file carries the version it was fetched for, and GetIconVersion reads
            // that version back.
            Assert.Equal(app.IconVersion, GaltarelApi.GetIconVersion(icon));

            var old = new DateTime(2020, 1, 1);
            // An unchanged modification time after the second call shows that a matching version
            // skips the download.
            File.SetLastWriteTime(icon, old);
            await GaltarelApi.GetImage(app);
            Assert.Equal(old, File.GetLastWriteTime(icon));

            // Changing the version on the app instance forces a fresh download, which stamps the
            // new version on the file.
            app.IconVersion += "1";
            await GaltarelApi.GetImage(app);
            Assert.NotEqual(old, File.GetLastWriteTime(icon));
            Assert.Equal(app.IconVersion, GaltarelApi.GetIconVersion(icon));
        }

        [Fact]
        public async Task Download_FetchesThePackageWithProgress()
        {
            App app = await FirstApp();
            string file = Path.Combine(NLocations.GaltarelStoreTempFolder, app.RetailName + ".npkg");
            // Collects size, bytes so far and percent from each progress event; only the last
            // report is checked.
            var reports = new List<(long? size, long bytes, double? percent)>();

            using (var download = new HttpClientWithProgress(GaltarelApi.BaseUrl + app.InstallerUrl, file, NLocations.GaltarelStoreTempFolder, CancellationToken.None))
            {
                download.ProgressChanged += (size, bytes, percent, average, speed) => reports.Add((size, bytes, percent));
                await download.StartDownloadAsync();
                // Cancelling and disposing after a finished transfer, then disposing again at the
                // end of using, is tolerated.
                download.CancelPendingRequests();
                download.Dispose();

                var last = reports.Last();
                // The final report has a total equal to the file's length, every byte counted and
                // 100 percent; the file's SHA-256 matches the catalogue hash.
                Assert.Equal(new FileInfo(file).Length, last.size);
                Assert.Equal(last.size, last.bytes);
                Assert.Equal(100, last.percent);
                Assert.Equal(app.Hash, IO.GetHashSha256(file));

                // CleanUnfinishedDownload deletes the target file even after a complete transfer.
                download.CleanUnfinishedDownload();
                Assert.False(File.Exists(file));
            }

            using (var closed = new HttpClientWithProgress(GaltarelApi.BaseUrl + app.InstallerUrl, file, NLocations.GaltarelStoreTempFolder, CancellationToken.None))
            {
                // As DownloadWindow.Window_Closing does mid-transfer.
                closed.ProgressChanged += (size, bytes, percent, average, speed) =>
                {
                    closed.CancelPendingRequests();
                    closed.Dispose();
                };
                // Cancelling from inside the first progress callback surfaces as a
                // TaskCanceledException from StartDownloadAsync.
                await Assert.ThrowsAsync<TaskCanceledException>(() => closed.StartDownloadAsync());
            }

            using (var missing = new HttpClientWithProgress(GaltarelApi.BaseUrl + "apps/none.npkg", file, NLocations.GaltarelStoreTempFolder, CancellationToken.None))
            {
                // A package URL the stub does not serve raises HttpRequestException.
                await Assert.ThrowsAsync<HttpRequestException>(() => missing.StartDownloadAsync());
            }
        }

        [Fact]
        public async Task Invoice_IsRefusedUnpaid_AndExportedOncePaid()
        {
            // Under Mono, making GaltarelPay's WebBrowser puts a WinForms synchronization context on
            // that thread, which no message loop serves: make it on a thread of its own.
            var init = new Thread(() => RuntimeHelpers.RunClassConstructor(typeof(GaltarelPay).TypeHandle));
            init.Start();
            init.Join();
            string user = NewUser();
            Assert.True(await NAcSession.TryLogin(user, "secret"));
            // Before payment there is no invoice: the lookup gives (null, false) and the invoice
            // HTML is empty.
            Assert.Equal((null, false), await GaltarelPay.GetLatestInvoiceAsync(null));
            Assert.Equal("", await GaltarelPay.GetInvoiceHTML());

            await Activate(user, "450", "Bank Transfer");
            (GaltarelPay.Root invoice, bool found) = await GaltarelPay.GetLatestInvoiceAsync(null);
            Assert.True(found);
            Assert.Equal("450", invoice.Amount);
            Assert.Equal("Bank Transfer", invoice.Method);

            // Places chrome.exe inside the Telvovex Juice app folder as a symbolic link to
            // Chromium; -f replaces a link left by an earlier run.
            string browser = Path.Combine(Checker.CheckDir(Path.Combine(NLocations.GaltarelStoreApps, "Telvovex Juice")), "chrome.exe");
            System.Diagnostics.Process.Start("ln", $"-sf /usr/bin/chromium \"{browser}\"").WaitForExit();
            // The receipt is expected in the receipts folder, named by invoice number with a .jpeg
            // extension.
            string export = Path.Combine(NLocations.GaltarelStoreReceipt, invoice.InvoiceNumber + ".jpeg");
            try
            {
                await GaltarelPay.SaveInvoice(invoice, await GaltarelPay.GetInvoiceHTML());
            }
            catch (Win32Exception)
            {
                // The last step opens the receipts folder through the desktop shell, which Mono
                // cannot do here.
            }
            // The export is checked outside try, so it is still verified after a Win32Exception;
            // disposing the image releases the file.
            using (var image = Image.FromFile(export))
            {
                Assert.Equal(new Size(1414, 2000), image.Size);
            }
            NAcSession.LogoutSession();
        }

        [Fact]
        public async Task Telegram_ReachesTheVendor()
        {
            string text = "note " + Guid.NewGuid().ToString("N");
            // Telegram is called without awaiting, so the test polls the stub's record up to 50
            // times at 100 ms, about five seconds, before the final check.
            Api_Calls.Telegram(text);
            for (int i = 0; i < 50 && !(await GaltarelHttp.GetHtmlAsync(GaltarelApi.BaseUrl + "stub/telegram")).Contains(text); i++)
            {
                await Task.Delay(100);
            }
            Assert.Contains(text, await GaltarelHttp.GetHtmlAsync(GaltarelApi.BaseUrl + "stub/telegram"));
        }

        [Fact]
        public async Task GaltarelHttp_ReadsPages_AndSavesFiles()
        {
            // The stub serves a version string for meta/Launcher, while an unknown meta name
            // throws HttpRequestException.
            Assert.Equal("1.0.0.0", await GaltarelHttp.GetHtmlAsync(GaltarelApi.BaseUrl + "meta/Launcher"));
            await Assert.ThrowsAsync<HttpRequestException>(() => GaltarelHttp.GetHtmlAsync(GaltarelApi.BaseUrl + "meta/None"));

            string saved = Path.GetTempFileName();
            // DownloadImage writes the response body to the given path, and the saved text reads
            // back unchanged.
            await GaltarelHttp.DownloadImage(GaltarelApi.BaseUrl + "meta/Launcher", saved);
            Assert.Equal("1.0.0.0", File.ReadAllText(saved));
            File.Delete(saved);

            string folder = Path.GetTempPath();
            // ImageDownload names the saved file after the last path segment without the query, so
            // meta/Launcher?v=2 becomes folder/Launcher, the path the method returns.
            string image = new GaltarelHttp().ImageDownload(GaltarelApi.BaseUrl + "meta/Launcher?v=2", folder);
            Assert.Equal(Path.Combine(folder, "Launcher"), image);
            Assert.Equal("1.0.0.0", File.ReadAllText(image));
            File.Delete(image);
        }
    }
}

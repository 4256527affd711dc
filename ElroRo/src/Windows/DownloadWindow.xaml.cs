/*
 * Downloads an app's installer package into the store temp folder as soon as the dialog loads,
 * showing speed, average speed, time left and byte counts, and sets DialogResult to true when the
 * download completes without cancellation. The caller must set app before the window loads,
 * because StartDownload reads its RetailName and InstallerUrl. Progress events update the UI
 * through the Dispatcher. The download field is shared with Window_Closing, which aborts the
 * request. TokenSource is created per download; cancelling it aborts the request, and once the
 * awaited download returns the partial file is cleaned up.
 */
using ElroRo.Wrapper;
using RenviLin;
using RenviLin.GaltarelAccount;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace ElroRo.Windows
{
    /// <summary>
    /// Interaction logic for DownloadWindow.xaml
    /// </summary>
    public partial class DownloadWindow : Window
    {

        private RenviLin.Api_Wrapper.App _app;
        public RenviLin.Api_Wrapper.App app
        {
            get
            {

                return _app;
            }
            set { _app = value; }
        }
        private string _Icon;
        [CategoryAttribute("Settings")]
        public string Icons
        {
            get
            {
                return _Icon;
            }
            set
            {
                // Setting Icons loads the image at once; a path that does not exist leaves the
                // current Icon image unchanged.
                _Icon = value;
                SetImage(value);
            }
        }
        private void SetImage(string path)
        {
            if (System.IO.File.Exists(path))
            {
                Uri myUri = new Uri(path);
                BitmapImage myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                // OnLoad reads the whole file at EndInit, and DecodePixelWidth 150 decodes a
                // smaller bitmap instead of the full-size image.
                myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                myBitmapImage.UriSource = myUri;
                myBitmapImage.DecodePixelWidth = 150;
                myBitmapImage.EndInit();
                Icon.Source = myBitmapImage;
            }

        }
        public CancellationTokenSource TokenSource { get; set; }
        private GaltarelApp galtarelApp = new GaltarelApp();
        public DownloadWindow()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            StartDownload();
        }
        string FilePath;
        HttpClientWithProgress download;
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Aborts the in-flight request of the running download when the user closes the
            // dialog.
            download.CancelPendingRequests();
            download.Dispose();
        }

        async void StartDownload()
        {
            // For example, RetailName "Foo" gives the temp folder path followed by \Foo.npkg.
            FilePath = NLocations.GaltarelStoreTempFolder + "\\" + app.RetailName + ".npkg";
            string DownloadUrl = GaltarelApi.BaseUrl + app.InstallerUrl;
            TokenSource = new CancellationTokenSource();
            using (download = new HttpClientWithProgress(DownloadUrl, FilePath, NLocations.GaltarelStoreTempFolder, TokenSource.Token))
            {

                // Ties token cancellation to aborting the HTTP request, so cancelling TokenSource
                // stops the transfer.
                TokenSource.Token.Register(() =>
                {
                    download.CancelPendingRequests();
                });
                try
                {
                    download.ProgressChanged += (totalFileSize, totalBytesDownloaded, progressPercentage, AverageSpeed, Speed) =>
                    {
                        string speed; string avgSpeed; int estimateTime; string timeLeftUnit; string bytesReceived; string totalBytesToReceive;
                        // Events without a percentage change nothing on screen.
                        if (progressPercentage != null)
                        {
                            // Adding 0.0001 avoids dividing by zero when Speed is 0. For example,
                            // 10,000,000 bytes left at 500,000 bytes/s gives 20 seconds.
                            // 30,000,000 bytes left gives 60 seconds, which shows as 1 minutes
                            // because the division by 60 is integer division.
                            estimateTime = (int)((totalFileSize - totalBytesDownloaded) / (Speed + 0.0001)); // in seconds
                            bool timeLeftMinutes = estimateTime >= 60;
                            timeLeftUnit = "seconds";
                            if (timeLeftMinutes)
                            {
                                timeLeftUnit = "minutes";
                                estimateTime = estimateTime / 60;
                            }
                            // A negative estimate is shown as 0 unknown.
                            if (estimateTime < 0)
                            {
                                estimateTime = 0;
                                timeLeftUnit = "unknown";
                            }
                            avgSpeed = Checker.CalcMemoryMensurableUnit(AverageSpeed);
                            speed = Checker.CalcMemoryMensurableUnit(Speed);
                            bytesReceived = Checker.CalcMemoryMensurableUnit(totalBytesDownloaded);
                            totalBytesToReceive = Checker.CalcMemoryMensurableUnit((double)totalFileSize);
                            // Invoke runs the control updates on the UI thread.
                            this.Dispatcher.Invoke(() =>
                            {
                                DLprogress.Value = (double)progressPercentage;
                                desc.Text = $"{speed}/s (avg: {avgSpeed}/s) - " +
                                    $"{estimateTime} {timeLeftUnit} left\n[{bytesReceived} of {totalBytesToReceive}]";
                            });
                        }
                    };
                    await download.StartDownloadAsync();
                    // If cancellation was requested but no exception was thrown, the partial file
                    // is removed and DialogResult stays unset. Otherwise, setting DialogResult
                    // closes the dialog with success.
                    if (!TokenSource.IsCancellationRequested)
                    {
                        DialogResult = true;
                    }
                    else
                    {
                        download.CleanUnfinishedDownload();

                    }
                }
                catch (System.Net.Http.HttpRequestException httpRequestException)
                {
                    // Any failure is shown in a message box and leaves DialogResult unset.
                    MessageBox.Show(httpRequestException.Message);
                }
                catch (TaskCanceledException)
                {
                    MessageBox.Show("Downloading was canceled");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    // The token source is disposed whether the download succeeded, was cancelled
                    // or failed.
                    TokenSource.Dispose();
                }
            }
        }
    }
}

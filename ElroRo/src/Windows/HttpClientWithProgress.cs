/*
 * Streams one HTTP download into a file in 8 KB chunks and raises ProgressChanged after each chunk
 * with the size, bytes so far, percentage and two speeds. A linked token source lets either the
 * caller's token or CancelPendingRequests stop the transfer. The expected order is
 * StartDownloadAsync, then CancelPendingRequests and CleanUnfinishedDownload if the download is to
 * be dropped, then Dispose to release the client and the token source.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ElroRo.Windows
{
    /// <summary>
    /// Downloads one file and reports its progress through ProgressChanged.
    /// </summary>
    public class HttpClientWithProgress : IDisposable
    {
        private readonly string _downloadUrl;
        private readonly string _destinationFilePath;
        private readonly string _folder;
        private readonly CancellationTokenSource _cancellation;
        private readonly HttpClient _httpClient = new HttpClient();

        public event ProgressChangedHandler ProgressChanged;

        public HttpClientWithProgress(string downloadUrl, string destinationFilePath, string folder, CancellationToken cancellationToken)
        {
            _downloadUrl = downloadUrl;
            _destinationFilePath = destinationFilePath;
            _folder = folder;
            // Linked so that cancelling this object's own source and cancelling the caller's token
            // both end up in the same token.
            _cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        }

        /// <summary>
        /// Throws HttpRequestException for a failed status. Any cancellation, through
        /// CancelPendingRequests (with or without Dispose after it) or the caller's token, stops
        /// the transfer and throws TaskCanceledException, leaving the unfinished file for
        /// CleanUnfinishedDownload.
        /// </summary>
        public async Task StartDownloadAsync()
        {
            // Taken once: the window may dispose this object while the download still runs.
            CancellationToken token = _cancellation.Token;
            // Makes the folder and any missing parents, and does nothing if it already exists, so
            // the FileStream below can be opened.
            Directory.CreateDirectory(_folder);
            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is read
                // as a stream instead of being buffered whole; that is what allows progress to be
                // reported while it arrives.
                using (var response = await _httpClient.GetAsync(_downloadUrl, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    response.EnsureSuccessStatusCode();
                    // Null when the server sends no Content-Length; the percentage passed to
                    // ProgressChanged is then null too.
                    long? totalSize = response.Content.Headers.ContentLength;
                    using (var contentStream = await response.Content.ReadAsStreamAsync())
                    using (var fileStream = new FileStream(_destinationFilePath, FileMode.Create, FileAccess.Write))
                    {
                        await CopyWithProgressAsync(totalSize, contentStream, fileStream, token);
                    }
                }
                // The copy loop ends quietly when the token is cancelled, so this line turns a
                // stopped copy into an exception instead of returning as if the file were
                // complete.
                token.ThrowIfCancellationRequested();
            }
            catch (Exception e) when (token.IsCancellationRequested && !(e is TaskCanceledException))
            {
                // Any other error raised after cancellation, such as a failed read from a stream
                // the cancelled client tore down, is reported as a cancellation. A
                // TaskCanceledException passes through as it is.
                throw new TaskCanceledException("The download was cancelled.", e);
            }
        }

        private async Task CopyWithProgressAsync(long? totalSize, Stream contentStream, Stream fileStream, CancellationToken token)
        {
            var buffer = new byte[8192];
            long totalRead = 0;
            long stretchRead = 0;
            var sinceStart = Stopwatch.StartNew();
            var sinceStretch = Stopwatch.StartNew();
            int read;
            while (!token.IsCancellationRequested && (read = await contentStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                await fileStream.WriteAsync(buffer, 0, read);
                totalRead += read;
                stretchRead += read;

                // For example, 4096 bytes read of 8192 gives 50; the value is null when the size
                // is unknown.
                double? percentage = totalSize.HasValue ? (double)totalRead / totalSize.Value * 100 : (double?)null;
                // Both speeds are in bytes per second. The 1 ms floor keeps the division finite on
                // the first chunk: 8192 bytes after 0 s gives 8,192,000.
                double averageSpeed = totalRead / Math.Max(sinceStart.Elapsed.TotalSeconds, 0.001);
                // Counts only the bytes read since the last restart of sinceStretch, so the value
                // follows recent throughput rather than the whole run.
                double speed = stretchRead / Math.Max(sinceStretch.Elapsed.TotalSeconds, 0.001);
                ProgressChanged?.Invoke(totalSize, totalRead, percentage, averageSpeed, speed);

                // The current speed covers the latest second or so of the transfer.
                if (sinceStretch.ElapsedMilliseconds >= 1000)
                {
                    // Restarting after at least 1000 ms keeps each window at about one second.
                    sinceStretch.Restart();
                    stretchRead = 0;
                }
            }
        }

        public void CancelPendingRequests()
        {
            // The token is cancelled first, so the copy loop and the catch filter already see
            // cancellation when the client then aborts the request in flight.
            _cancellation.Cancel();
            _httpClient.CancelPendingRequests();
        }

        public void CleanUnfinishedDownload()
        {
            // File.Delete raises no error when the file is missing, so this can be called even if
            // the transfer never created the file.
            File.Delete(_destinationFilePath);
        }

        public void Dispose()
        {
            _httpClient.Dispose();
            _cancellation.Dispose();
        }
    }
}

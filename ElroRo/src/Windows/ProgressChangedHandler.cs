/*
 * Defines the callback shape for reporting download progress, sizes and speeds.
 */
namespace ElroRo.Windows
{

    public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage, double AverageSpeed, double Speed);

}

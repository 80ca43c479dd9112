/*
 * Outcome codes for a download.
 */
namespace SylaLix.Desktop.Core.Services.Utils.Download;

public enum DownloadStatus
{
    Ok,
    BadUri,
    ConnectionError,
    UnknownError
}

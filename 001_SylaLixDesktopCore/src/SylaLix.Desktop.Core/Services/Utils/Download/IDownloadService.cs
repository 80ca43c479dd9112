/*
 * Declares a download of a URI to a local path.
 */
namespace SylaLix.Desktop.Core.Services.Utils.Download;

public interface IDownloadService
{
    Task<DownloadResult> DownloadAsync(Uri uri, string path);
}

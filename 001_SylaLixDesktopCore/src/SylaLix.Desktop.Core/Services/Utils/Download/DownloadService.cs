/*
 * Downloads a remote resource with HTTP GET and streams its body into a local file. It reports the
 * outcome as a DownloadResult rather than throwing. The file is opened through the injected file
 * service after its parent directory is created. Exceptions are mapped to result statuses by their
 * type, and each failure is logged.
 */
using SylaLix.Desktop.Core.Extensions;
using SylaLix.Desktop.Core.Services.Utils.Files;
using Microsoft.Extensions.Logging;

namespace SylaLix.Desktop.Core.Services.Utils.Download;

public class DownloadService : IDownloadService
{
    private readonly ILogger<DownloadService> _log;
    private readonly IFileService _fileService;

    public DownloadService(
        ILogger<DownloadService> log,
        IFileService fileService
    )
    {
        _log = log;
        _fileService = fileService;
    }

    public async Task<DownloadResult> DownloadAsync(
        Uri uri,
        string path
    )
    {
        _log.LogInformation("Downloading file from URI: {Uri}", uri.AbsoluteUri);

        try
        {
            // A new client is created for each call and disposed on exit. When the timeout
            // expires, the resulting TaskCanceledException is not an HttpRequestException, so it
            // falls to the general catch as UnknownError.
            using var httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromMinutes(30)
            };
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            // ResponseHeadersRead returns as soon as the headers arrive, so the body is not
            // buffered in memory and is read later as a stream.
            var response = await httpClient.SendAsync(
                request,
                HttpCompletionOption.ResponseHeadersRead
            );
            // A non-success status returns before any file is created or truncated.
            if (!response.IsSuccessStatusCode)
            {
                _log.LogError("Failed to download file. Status code: {StatusCode}", response.StatusCode);
                return new DownloadResult(uri, path, DownloadStatus.ConnectionError);
            }

            _log.LogInformation("Opening file: {Path}", path);

            string? directory = Path.GetDirectoryName(path);
            // A bare file name such as "data.zip" has no directory part, so it is rejected here,
            // and the ArgumentException is reported as BadUri.
            if (string.IsNullOrEmpty(directory))
            {
                throw new ArgumentException("Invalid path");
            }

            Directory.CreateDirectory(directory);

            // FileMode.Create truncates any existing file at this path.
            var streamFileResult = _fileService.OpenFileStream(path, FileMode.Create);
            if (streamFileResult.Status != FileOperationStatus.Ok)
            {
                throw new Exception("Couldn't open file " + path);
            }

            await using var fileStream = streamFileResult.Stream!;
            await using var responseStream = await response.Content.ReadAsStreamAsync();
            
            _log.LogInformation("Streaming remote content into a file (buffered)");
            
            var buffer = new byte[81920];
            int bytesReceived;
            // Copies in 80 KiB chunks until ReadAsync returns 0 at the end of the stream.
            while ((bytesReceived = await responseStream.ReadAsync(buffer)) > 0)
            {
                await fileStream.WriteAsync(buffer.AsMemory(0, bytesReceived));
            }
            
            _log.LogInformation("Successfully downloaded a file");
            return new DownloadResult(uri, path, DownloadStatus.Ok);
        }
        catch (ArgumentException e)
        {
            _log.LogError("Couldn't download a file: bad URI");
            _log.TraceException(e);
            return new DownloadResult(uri, path, DownloadStatus.BadUri);
        }
        catch (HttpRequestException e)
        {
            _log.LogError("Couldn't download a file: connection error");
            _log.TraceException(e);
            return new DownloadResult(uri, path, DownloadStatus.ConnectionError);
        }
        catch (Exception e)
        {
            _log.LogError("Couldn't download a file: unknown error");
            _log.TraceException(e);
            return new DownloadResult(uri, path, DownloadStatus.UnknownError);
        }
    }
}

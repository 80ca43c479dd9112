/*
 * Immutable record of one download, holding the source URI, the local path and the resulting
 * status, all fixed when it is constructed.
 */
using System;

namespace SylaLix.Desktop.Core.Services.Utils.Download
{
    public class DownloadResult
    {
        public Uri Uri { get; }
        public DownloadStatus Status { get; }
        public String Path { get; }
        
        public DownloadResult(Uri uri, string path, DownloadStatus status)
        {
            Uri = uri;
            Status = status;
            Path = path;
        }
    }
}

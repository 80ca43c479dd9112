/*
 * Holds an opened FileStream that the caller must dispose; FileService passes null when opening
 * fails.
 */
using System.IO;

namespace SylaLix.Desktop.Core.Services.Utils.Files.Results
{
    public class StreamFileResult : FileResult
    {
        public FileStream Stream { get; }
        public StreamFileResult(FileStream stream, string sourcePath, FileOperationStatus status) : base(sourcePath, status)
        {
            Stream = stream;
        }
    }
}

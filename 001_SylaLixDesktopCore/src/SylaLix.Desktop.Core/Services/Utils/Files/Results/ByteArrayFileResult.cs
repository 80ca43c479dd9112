/*
 * Result of a whole-file binary read; FileService sets Content to null whenever Status is not Ok.
 */
namespace SylaLix.Desktop.Core.Services.Utils.Files.Results
{
    public class ByteArrayFileResult : FileResult
    {
        public Byte[] Content { get; }
        public ByteArrayFileResult(byte[] content, string sourcePath, FileOperationStatus status) : base(sourcePath, status)
        {
            Content = content;
        }
    }
}
